/*
 * Plays levels through a GameHarness, mostly from small test level files passed to StartLevel. The
 * tests cover docking with the receptor, the protein, wall and polyp rules, a virus death and its
 * delayed restart, Backspace restart, the Esc pause menu, the one-time story, the victory after
 * level 40, and which music and ambient light each level range gets. Helpers read the single
 * PlayerCell object, its physics position and its material, and fetch named materials so tests can
 * compare them by reference. Both a restart and a new level are detected the same way, as a
 * different GameplayScreen object reaching the On state, so both go through NextLevel.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalneTix.GameFramework;
using Xunit;

namespace Microbial.Tests
{
    /// <summary>Playing levels, their rules, restart and pause, the story, victory, music.</summary>
    public class PlayTests
    {
        /// <summary>
        /// Single throws unless exactly one PlayerCell exists, so every use also checks that the
        /// cell is not duplicated or missing.
        /// </summary>
        private static GameObject Cell( GameHarness harness ) => harness.Parts( "PlayerCell" ).Single( );

        /// <summary>
        /// X of the cell's physics body; after a restart it reads 0.
        /// </summary>
        private static float CellX( GameHarness harness ) => TestKit.Body( Cell( harness ) ).Position.X;

        private static Material CellMaterial( GameHarness harness ) => Cell( harness ).Find<ModelComponent>( ).Material;

        /// <summary>
        /// Looks up a material by name in the game's MaterialSetComponent, so tests can check the
        /// cell's material with Assert.Same.
        /// </summary>
        private static Material Named( GameHarness harness, string name ) =>
            harness.Game.RootGameObject.Find<MaterialSetComponent>( )[name];

        /// <summary>Waits for a gameplay screen other than previous to be fully on.</summary>
        private static GameplayScreen NextLevel( GameHarness harness, GameObject previous, int maxFrames = 200 )
        {
            // A restart and a next level both put a new GameplayScreen object on top. Comparing
            // against previous tells the new screen from the old one while the old one fades.
            // Waiting for On avoids reading a level that is still transitioning in.
            harness.Until( ( ) => harness.TopScreen != previous && harness.TopScreen is GameplayScreen &&
                harness.TopScreen.Find<GameScreenComponent>( ).TransitionState == ScreenTransitionState.On, maxFrames );
            return (GameplayScreen)harness.TopScreen;
        }

        [Fact]
        public void SteeringIntoTheReceptorDocksAndStartsTheNextLevelAndSaves( )
        {
            using( var harness = new GameHarness( ) )
            {
                // The HUD title follows the level number passed in, 2 here, and not the test file.
                GameplayScreen level = harness.StartLevel( 2, "cell-and-receptor.xml" );
                Assert.Contains( "Level 2: Red Proteins Dissolve Things", harness.Shown );
                Assert.Contains( "WASD: Move", harness.Shown );

                // Holding Right steers the cell into the receptor. Two more frames pass before the
                // glowing material is checked.
                harness.HoldUntil( Keys.Right, ( ) => harness.State.ReceptorDocked );
                harness.Frames( 2 );
                Assert.Same( Named( harness, "PlayerCellGlowing" ), CellMaterial( harness ) );

                // Docking leads to level 3, and afterwards the save file holds "3", the level now
                // reached.
                NextLevel( harness, level );
                Assert.Contains( "Level 3: It's OK to be a Hoarder", harness.Shown );
                Assert.Equal( "3", File.ReadAllText( harness.SavePath ).Trim( ) );
            }
        }

        [Fact]
        public void RedProteinDissolvesARedWallAndYellowProteinOpensPolyps( )
        {
            using( var harness = new GameHarness( ) )
            {
                harness.StartLevel( 2, "proteins-wall-polyp.xml" );
                // Moving right picks up the red protein: the counter becomes 1, the cell's
                // material turns red and the protein object is gone.
                harness.HoldUntil( Keys.D, ( ) => harness.State.RedProteins == 1 );
                harness.Frames( 1 );
                Assert.Same( Named( harness, "PlayerCellRed" ), CellMaterial( harness ) );
                Assert.Empty( harness.Parts( "RedProtein" ) );

                // Reaching the red wall removes it and uses up the protein, so the counter drops
                // back to 0.
                harness.HoldUntil( Keys.D, ( ) => harness.Parts( "RedWall1" ).Count == 0 );
                Assert.Equal( 0, harness.State.RedProteins );

                // Collecting the yellow protein swaps the polyp's instanced model for the open
                // one. The check compares against the model the content manager returns for that
                // asset.
                harness.HoldUntil( Keys.D, ( ) => harness.Parts( "YellowProtein" ).Count == 0 );
                harness.Frames( 1 );
                Assert.Same( harness.Game.Content.Load<Model>( "Content/Models/PolypOpen" ),
                    harness.Parts( "Polyp" ).Single( ).Find<InstancedModelComponent>( ).Model );
                // Getting past x 6 shows that the opened polyp no longer blocks the way.
                harness.HoldUntil( Keys.D, ( ) => CellX( harness ) > 6f );
            }
        }

        [Fact]
        public void AVirusKillsTheCellSpawnsThreeMoreAndTheLevelRestarts( )
        {
            using( var harness = new GameHarness( ) )
            {
                GameplayScreen level = harness.StartLevel( 2, "cell-and-virus.xml" );
                // The test waits up to 300 frames for the virus to kill the cell.
                harness.Until( ( ) => harness.Parts( "PlayerCell" ).Count == 0, 300 );
                // Four viruses: the level's one plus three spawned at the death.
                Assert.Equal( 4, harness.Parts( "SeekerVirus" ).Count );

                // Thirty frames later the same screen is still on top, so the restart waits before
                // replacing it.
                harness.Frames( 30 );
                Assert.Same( level, harness.TopScreen );
                // The restarted level rebuilds from the file, with one cell and one virus again.
                NextLevel( harness, level, 120 );
                Assert.Single( harness.Parts( "PlayerCell" ) );
                Assert.Single( harness.Parts( "SeekerVirus" ) );
            }
        }

        [Fact]
        public void BackspaceRestartsAndEscPausesWithContinueAndBackToMenu( )
        {
            using( var harness = new GameHarness( ) )
            {
                GameplayScreen level = harness.StartLevel( 2, "cell-and-receptor.xml" );
                harness.Hold( Keys.Right, 15 );
                Assert.True( CellX( harness ) > 0.1f );
                // Backspace restarts the level on a new screen, with the cell back at x 0.
                harness.Press( Keys.Back, 0 );
                level = NextLevel( harness, level );
                Assert.Equal( 0f, CellX( harness ), 2 );

                // Esc opens the pause popup with Continue first and Back to Menu second; Esc again
                // closes it.
                harness.Press( Keys.Escape, 12 );
                Assert.Contains( "Paused|Continue|Back to Menu", harness.Shown );
                harness.Press( Keys.Escape, 12 );
                Assert.Null( harness.TopPopup );
                // Esc then Enter picks Continue, which closes the popup and keeps the same level
                // screen.
                harness.Press( Keys.Escape, 12 );
                harness.Press( Keys.Enter, 12 );
                Assert.Null( harness.TopPopup );
                Assert.Same( level, harness.TopScreen );

                // Back to Menu, the second item, leads to the level select, not the title.
                harness.Press( Keys.Escape, 12 );
                harness.Press( Keys.Down, 1 );
                harness.Press( Keys.Enter, 0 );
                harness.WaitForScreen<LevelSelectScreen>( );
            }
        }

        [Fact]
        public void TheStoryShowsTheFirstTimeLevelOneStarts( )
        {
            using( var harness = new GameHarness( ) )
            {
                harness.ToMainMenu( );
                harness.Press( Keys.Enter, 0 );
                harness.WaitForScreen<LevelSelectScreen>( );
                // Enter on the level select starts level 1, and the story popup then appears over
                // it.
                harness.Press( Keys.Enter, 0 );
                GameplayScreen level = harness.WaitForScreen<GameplayScreen>( );
                harness.Until( ( ) => harness.TopPopup is StoryPopup );
                harness.Frames( 20 );
                Assert.Contains( "The Story", harness.Shown );
                harness.Press( Keys.Enter, 20 );
                Assert.Null( harness.TopPopup );

                // Restarting level 1 does not bring the story back, even 30 frames after the new
                // screen is on.
                harness.Press( Keys.Back, 0 );
                NextLevel( harness, level );
                harness.Frames( 30 );
                Assert.Null( harness.TopPopup );
            }
        }

        [Fact]
        public void AfterLevelFortyVictoryShowsAndEnterReturnsToTheTitleAtLevelOne( )
        {
            using( var harness = new GameHarness( ) )
            {
                // Level 40 is the last level: docking there opens a Victory popup instead of a
                // next level.
                harness.StartLevel( 40, "cell-and-receptor.xml" );
                harness.HoldUntil( Keys.Right, ( ) => harness.State.ReceptorDocked );
                harness.Until( ( ) => harness.TopPopup is VictoryPopup &&
                    harness.TopPopup.Find<GameScreenComponent>( ).TransitionState == ScreenTransitionState.On, 200 );
                Assert.Contains( "Victory!", harness.Shown );

                // Enter returns to the title and resets the current level to 1.
                harness.Press( Keys.Enter, 0 );
                harness.WaitForScreen<TitleScreen>( );
                Assert.Equal( 1, harness.State.CurrentLevel );
                Assert.Contains( "Start Game", harness.Shown );
            }
        }

        [Fact]
        public void MusicAndAmbientLightFollowTheLevelRange( )
        {
            using( var harness = new GameHarness( ) )
            {
                MediaPlayerComponent music = harness.Game.RootGameObject.Find<MediaPlayerComponent>( );
                harness.StartLevel( 27, "cell-and-receptor.xml" );
                // The ambient color at level 27 is kept so level 40 can be compared with it.
                Vector4 ambient = harness.Game.RenderManager.Lights.Ambient.Color;
                Assert.Same( music.WaterLoop, MediaPlayer.Queue.ActiveSong );

                // Level 28 switches to the first music loop and a brighter ambient of 1.1 on each
                // color channel.
                harness.StartLevel( 28, "cell-and-receptor.xml" );
                Assert.Same( music.MusicLoop1, MediaPlayer.Queue.ActiveSong );
                Assert.Equal( new Vector4( 1.1f, 1.1f, 1.1f, 1f ), harness.Game.RenderManager.Lights.Ambient.Color );

                // Level 40 plays the second loop with the ambient back at level 27's value, so the
                // brighter light does not last through every later level.
                harness.StartLevel( 40, "cell-and-receptor.xml" );
                Assert.Same( music.MusicLoop2, MediaPlayer.Queue.ActiveSong );
                Assert.Equal( ambient, harness.Game.RenderManager.Lights.Ambient.Color );
            }
        }
    }
}
