/*
 * Drives the game through a GameHarness from its logo to the title, then checks five things: the
 * title menu, the option volumes, the exit confirmation, the level select and how saved progress
 * unlocks levels. Each test builds its own harness in a using block, so every test starts from a
 * new game that is disposed at the end. Assertions read the harness's Shown string, which the
 * checks treat as on-screen texts joined by '|'. A Contains on "A|B" therefore needs both labels
 * next to each other and in that order.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalneTix.GameFramework;
using Xunit;

namespace Microbial.Tests
{
    /// <summary>The title, its menus and popups, the level select, progress read at the title.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Counts the lock icons: sprite components, found through the game's Locator, whose
        /// texture has the lock path. The count falls as levels unlock.
        /// </summary>
        private static int LocksShown( GameHarness harness ) =>
            harness.Game.Locator.GetComponents( typeof( SpriteComponent ) ).Cast<SpriteComponent>( )
                .Count( s => s.Texture.Name == "Content/Textures/LockIcon" );

        [Fact]
        public void TitleShowsTheMainMenuWithMusicAndDownMovesTheSelection( )
        {
            using( var harness = new GameHarness( ) )
            {
                TitleScreen title = harness.ToMainMenu( );
                Assert.Contains( "Start Game|Options|Exit Game", harness.Shown );
                // Once the main menu is reached, the water loop must be the media player's active
                // song, compared by reference.
                Assert.Same( harness.Game.RootGameObject.Find<MediaPlayerComponent>( ).WaterLoop, MediaPlayer.Queue.ActiveSong );

                ListMenu menu = title.Children.OfType<ListMenu>( ).First( );
                // From Start Game at index 0, one Down selects Options at index 1, and that item
                // alone reports IsSelected.
                harness.Press( Keys.Down, 1 );
                Assert.Equal( 1, menu.SelectedIndex );
                Assert.True( ( (MenuItem)menu.ItemRoot.Children[1] ).IsSelected );
            }
        }

        [Fact]
        public void OptionsStepMusicAndSoundVolumeByTenPercentAndEscReturns( )
        {
            using( var harness = new GameHarness( ) )
            {
                harness.ToMainMenu( );
                harness.Press( Keys.Down, 1 );
                // Down and then Enter open Options, where the music volume starts at 100%.
                harness.Press( Keys.Enter, 15 );
                Assert.Contains( "Ambience / Music Volume: 100%", harness.Shown );

                // Left lowers the music by one tenth, so 100% becomes 0.9 on MediaPlayer.Volume.
                harness.Press( Keys.Left, 1 );
                Assert.Equal( 0.9f, MediaPlayer.Volume, 3 );
                harness.Press( Keys.Down, 1 );
                // Two Lefts and one Right take the sound volume from 1.0 to 0.8 and back to 0.9,
                // so both labels end at 90%.
                harness.Press( Keys.Left, 1 );
                harness.Press( Keys.Left, 1 );
                harness.Press( Keys.Right, 1 );
                Assert.Equal( 0.9f, harness.Game.RootGameObject.Find<SoundBankComponent>( ).MasterVolume, 3 );
                Assert.Contains( "Ambience / Music Volume: 90%|Sound Volume: 90%", harness.Shown );

                // Esc leaves Options without a popup: the volume labels go and the main menu's
                // labels come back.
                harness.Press( Keys.Escape );
                Assert.DoesNotContain( "Sound Volume", harness.Shown );
                Assert.Contains( "Start Game", harness.Shown );
            }
        }

        [Fact]
        public void EscOrExitGameAsksAndEnterQuits( )
        {
            using( var harness = new GameHarness( ) )
            {
                harness.ToMainMenu( );
                // Esc on the main menu opens the exit question, and a second Esc closes it without
                // quitting.
                harness.Press( Keys.Escape, 15 );
                Assert.Contains( "Exit the game?", harness.Shown );
                harness.Press( Keys.Escape, 15 );
                Assert.Null( harness.TopPopup );

                // Up from Start Game wraps to the last item, Exit Game, which asks the same
                // question. Only Enter inside that popup sets Exited.
                harness.Press( Keys.Up, 1 );
                harness.Press( Keys.Enter, 15 );
                Assert.Contains( "Exit the game?", harness.Shown );
                Assert.False( harness.Exited );
                harness.Press( Keys.Enter, 0 );
                Assert.True( harness.Exited );
            }
        }

        [Fact]
        public void LevelSelectShowsTitlesAndLocksAndRefusesALockedLevel( )
        {
            using( var harness = new GameHarness( ) )
            {
                harness.ToMainMenu( );
                harness.Press( Keys.Enter, 0 );
                harness.WaitForScreen<LevelSelectScreen>( );
                Assert.Contains( "Level 1: Cells Love the Receptor", harness.Shown );
                // With no saved progress, 39 level tiles show a lock.
                Assert.Equal( 39, LocksShown( harness ) );

                // Right moves to level 2, whose label carries no title while it is locked. Enter
                // on it opens a message popup, but the level select stays the top screen.
                harness.Press( Keys.Right, 1 );
                Assert.Contains( "Level 2: (locked)", harness.Shown );
                harness.Press( Keys.Enter, 15 );
                Assert.Contains( "Beat earlier levels to unlock this one.", harness.Shown );
                Assert.IsType<LevelSelectScreen>( harness.TopScreen );
                harness.Press( Keys.Enter, 15 );
                Assert.Null( harness.TopPopup );

                // Esc on the level select goes back to the title.
                harness.Press( Keys.Escape, 0 );
                harness.WaitForScreen<TitleScreen>( );
            }
        }

        [Fact]
        public void SavedProgressUnlocksLevelsAfterARestart( )
        {
            // This harness starts from the saved text "7\n".
            using( var harness = new GameHarness( "7\n" ) )
            {
                harness.ToMainMenu( );
                harness.Press( Keys.Enter, 0 );
                harness.WaitForScreen<LevelSelectScreen>( );
                // 33 locks is six fewer than the 39 of a fresh start, so the levels up to 7 are
                // open.
                Assert.Equal( 33, LocksShown( harness ) );
                // Splitting on '|' compares whole labels, so "17" or "27" cannot match "7". The
                // bare number 7 is shown, while 8 is not.
                string[] shown = harness.Shown.Split( '|' );
                Assert.Contains( "7", shown );
                Assert.DoesNotContain( "8", shown );
            }
        }
    }
}
