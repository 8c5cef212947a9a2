/*
 * Runs level files from the tests' Levels folder in one game, which all these tests share through
 * the SharedGame fixture, then steps frames and checks positions, counts and game state. Ball adds
 * a plain sphere straight into the level's physics space to probe which walls and polyps stop it.
 * Because the game is shared, each test loads its own level before checking anything.
 */
using System;
using System.Linq;
using BEPUphysics;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using Xunit;

namespace Microbial.Tests
{
    /// <summary>Level loading and the rules of the level parts, in a running level.</summary>
    public class LevelTests : IClassFixture<SharedGame>
    {
        private readonly GameHarness h;

        public LevelTests( SharedGame game )
        {
            h = game.H;
        }

        private static Sphere Ball( Space space, float z, float speed = 6 )
        {
            // The sphere has radius 0.5 and mass 1, and starts at x = -8 moving along +x.
            // Space.Step turns damping 0.6 into losing 60% of the speed each second, so from speed
            // 6 a free ball coasts at most about 6 / ln 2.5 ≈ 6.5 units, stopping short of x ≈
            // -1.5.
            var ball = new Sphere( new Vector3( -8, 0, z ), 0.5f, 1 ) { LinearVelocity = new Vector3( speed, 0, 0 ), LinearDamping = 0.6f };
            space.Add( ball );
            return ball;
        }

        [Fact]
        public void SceneLoaderPlacesKnownPartsAndSkipsOthers( )
        {
            GameObject scene = TestKit.Level( h, "parts-with-flags.xml" );
            string[] parts = { "Banana", "Receptor", "SceneryMesh", "GrayWall" };
            // Banana is unknown and skipped; the known parts keep their file order.
            Assert.Equal( parts.Skip( 1 ), scene.Children.Select( c => c.Name ).Where( parts.Contains ) );

            // Scale 2, a quarter turn about Y and a translation, written row by row.
            Entity receptor = TestKit.Body( h.Parts( "Receptor" )[0] );
            Assert.Equal( 0, Vector3.Distance( new Vector3( -6, 0, 3 ), receptor.Position ), 4 );
            Quaternion turn = Quaternion.CreateFromAxisAngle( Vector3.UnitY, MathHelper.PiOver2 );
            // The check uses the absolute dot product because q and -q are the same rotation.
            Assert.Equal( 1, Math.Abs( Quaternion.Dot( turn, receptor.Orientation ) ), 3 );
            Assert.Equal( -6, TestKit.Body( h.Parts( "GrayWall" )[0] ).Position.Z, 4 );

            // The mesh's two triangles make a wall across x = 5; the ball meets the second one.
            Sphere ball = Ball( scene.Parent.Find<PhysicsSpaceComponent>( ).Space, 1 );
            ball.Position = new Vector3( 2, 0, 1 );
            ball.LinearDamping = 0;
            h.Frames( 90 );
            // Without damping the ball would run on past x = 5; staying below 4.6 means the
            // triangle stopped it about one radius before the wall.
            Assert.InRange( ball.Position.X, -10, 4.6f );
        }

        [Fact]
        public void PolypsLetBodiesThroughByTheirRules( )
        {
            GameObject scene = TestKit.Level( h, "polyps-and-virus.xml" );
            Space space = scene.Parent.Find<PhysicsSpaceComponent>( ).Space;
            h.Frames( 2 );
            Entity player = TestKit.Body( h.Parts( "PlayerCell" )[0] );
            Entity virus = TestKit.Body( h.Parts( "SeekerVirus" )[0] );
            virus.AngularVelocity = Vector3.Zero;
            player.LinearVelocity = new Vector3( 6, 0, 0 );
            Sphere nearClosed = Ball( space, -5 ), nearOpen = Ball( space, 5 );
            h.Frames( 90 );

            // The orange polyps let the cell through and hold the virus back.
            Assert.InRange( player.Position.X, -5, 0 );
            Assert.InRange( virus.Position.X, 5.8f, 7 );
            Assert.InRange( nearClosed.Position.X, -10, -5.9f );
            Assert.InRange( nearOpen.Position.X, -5, 0 );

            // The toggle opens the closed polyp and closes the open one.
            h.State.PolypToggleState = true;
            // Two frames let the polyps take on their new rules. Space.Step then drops the contact
            // holding nearClosed against its polyp, which would otherwise keep pushing.
            h.Frames( 2 );
            nearClosed.LinearVelocity = new Vector3( 6, 0, 0 );
            // nearOpen is sent back to its start to try the polyp that is now closed.
            nearOpen.Position = new Vector3( -8, 0, 5 );
            nearOpen.LinearVelocity = new Vector3( 6, 0, 0 );
            h.Frames( 90 );
            Assert.InRange( nearClosed.Position.X, -5, 0 );
            Assert.InRange( nearOpen.Position.X, -10, -5.9f );
            Assert.False( h.State.PlayerKilled );
        }

        [Fact]
        public void TumorColonySplitsOnceAPeriodAndSpeedsUp( )
        {
            GameObject scene = TestKit.Level( h, "three-tumors.xml" );
            GameStateComponent state = h.State;
            Func<int> tumors = ( ) => scene.Children.Count( c => c.Name == "TumorCell" );
            var clock = new UpdateProbe( new GameObject( "Clock", scene ) );
            state.TumorMultiplyPeriod = 1000;
            state.TumorMultiplyTimer = 0;
            h.Frames( 30 );
            // Three tumors, one shared clock.
            Assert.InRange( clock.Seconds, 0.3f, 10 );
            // The timer grew by exactly the clock's time, not three times that, so the three
            // tumors share a single timer.
            Assert.InRange( state.TumorMultiplyTimer, clock.Seconds - 0.001f, clock.Seconds + 0.001f );

            state.TumorMultiplyPeriod = 2;
            state.TumorMultiplyTimer = 1.999f;
            h.Until( ( ) => tumors( ) > 3 );
            Assert.Equal( 4, tumors( ) );
            // One split multiplies the period by 0.83: 2 × 0.83 = 1.66.
            Assert.Equal( 1.66f, state.TumorMultiplyPeriod, 4 );
            Assert.InRange( state.TumorMultiplyTimer, -0.84f, 0.9f );

            state.TumorMultiplyPeriod = 0.35f;
            state.TumorMultiplyTimer = 0.35f;
            h.Until( ( ) => tumors( ) > 4 );
            Assert.Equal( 5, tumors( ) );
            // 0.35 × 0.83 = 0.2905 would go below 0.3, so the period stops at 0.3.
            Assert.Equal( 0.3f, state.TumorMultiplyPeriod, 5 );
        }

        [Theory]
        [InlineData( "tumor-beside-cell.xml" )]
        [InlineData( "virus-beside-cell.xml" )]
        public void APartMadeBesideTheCellKillsItBeforeItsFirstUpdate( string part )
        {
            GameObject scene = TestKit.Level( h, "cell-and-receptor.xml" );
            // Made in the update pass, as a split tumor is, the part meets the cell in that frame's step.
            var maker = new GameObject( "Maker", scene );
            // The maker removes itself first, so the part is loaded only once, during the update
            // pass.
            maker.AddComponent( new UpdateableComponent( t =>
            {
                scene.Remove( maker );
                SceneLoader.LoadScene( System.IO.Path.Combine( AppContext.BaseDirectory, "Levels", part ), "Microbial.GameObjects", scene );
            } ) );
            h.Frames( 1 );
            // This is checked after a single frame, so the kill cannot wait for the new part's own
            // update.
            Assert.True( h.State.PlayerKilled );
            Assert.Empty( h.Parts( "PlayerCell" ) );
        }
    }
}
