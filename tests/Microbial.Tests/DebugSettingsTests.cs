/*
 * Starts the real game twice with different DebugSettings switches and checks what each one does.
 * The finally block puts every switch back to its default, because the switches are static and the
 * next harness would read them.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using Xunit;

namespace Microbial.Tests
{
    /// <summary>The DebugSettings switches a developer sets before building.</summary>
    public class DebugSettingsTests
    {
        [Fact]
        public void DebugSwitchesDoWhatTheirReadersSay( )
        {
            try
            {
                // With both switches set, the test screen is shown rather than gameplay.
                DebugSettings.LoadTestScreen = true;
                DebugSettings.LoadGameplay = true;
                using( var harness = new GameHarness( ) )
                {
                    harness.WaitForScreen<TestScreen>( );
                }

                // LoadGameplay is still true from above, so this game goes straight into level 2.
                DebugSettings.LoadTestScreen = false;
                DebugSettings.LevelToLoad = 2;
                DebugSettings.CheatsEnabled = true;
                DebugSettings.DisableInstancing = true;
                DebugSettings.ReduceTo30Fps = true;
                DebugSettings.ForceToReach = true;
                using( var harness = new GameHarness( ) )
                {
                    GameplayScreen level = harness.WaitForScreen<GameplayScreen>( );
                    Assert.Contains( "Level 2: Red Proteins Dissolve Things", harness.Shown );
                    // DisableInstancing gives the wall a plain ModelComponent and no
                    // InstancedModelComponent.
                    Assert.NotNull( harness.Parts( "RedWall1" )[0].Find<ModelComponent>( ) );
                    Assert.Null( harness.Parts( "RedWall1" )[0].Find<InstancedModelComponent>( ) );
                    Assert.Equal( TimeSpan.FromSeconds( 1 / 30.0 ), harness.Game.TargetElapsedTime );
                    Assert.Equal( GraphicsProfile.Reach, harness.Game.GraphicsDevice.GraphicsProfile );

                    // With cheats on, C switches to the debug camera and PageDown skips to the
                    // next level. The skip shows up as a new top screen showing a Level 3 title
                    // within 120 frames.
                    harness.Press( Keys.C, 1 );
                    Assert.IsType<DebugCamera>( harness.Game.RenderManager.ActiveCamera );
                    harness.Press( Keys.PageDown, 0 );
                    harness.Until( ( ) => harness.TopScreen != level && harness.Shown.Contains( "Level 3:" ), 120 );
                }
            }
            finally
            {
                DebugSettings.LoadTestScreen = false;
                DebugSettings.LoadGameplay = false;
                DebugSettings.LevelToLoad = 40;
                DebugSettings.CheatsEnabled = false;
                DebugSettings.DisableInstancing = false;
                DebugSettings.ReduceTo30Fps = false;
                DebugSettings.ForceToReach = false;
            }
        }
    }
}
