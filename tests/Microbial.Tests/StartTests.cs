/*
 * Checks the start sequence: the logo screen is on top at launch, then the title screen follows
 * with a 1024 by 576 viewport.
 */
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Microbial.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheLogoThenTheTitleScreen( )
        {
            using( var harness = new GameHarness( ) )
            {
                Assert.IsType<LogoScreen>( harness.TopScreen );
                harness.WaitForScreen<TitleScreen>( );
                Assert.Equal( 1024, harness.Game.GraphicsDevice.Viewport.Width );
                Assert.Equal( 576, harness.Game.GraphicsDevice.Viewport.Height );
            }
        }
    }
}
