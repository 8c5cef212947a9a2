using System.Collections.Generic;
using System.Linq;
using BEPUphysics;
using BEPUphysics.Collidables;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Xunit;

namespace Microbial.Tests
{
    /// <summary>The physics stand-in on its own: contact events and collision rules.</summary>
    public class RulePhysicsTests
    {
        private static void Run( Space space, int steps, Entity pushed = null )
        {
            for( int i = 0; i < steps; i++ )
            {
                pushed?.ApplyImpulse( pushed.Position, new Vector3( 0.05f, 0, 0 ) );
                space.Update( 1 / 60f );
            }
        }

        [Fact]
        public void ContactEventsFireOncePerTouchOnBothSides( )
        {
            var space = new Space( );
            var wall = new Sphere( Vector3.Zero, 1 );
            var ball = new Sphere( new Vector3( -3, 0, 0 ), 0.5f, 1 ) { LinearVelocity = new Vector3( 4, 0, 0 ) };
            space.Add( wall );
            space.Add( ball );
            var seen = new List<string>( );
            wall.CollisionInformation.Events.InitialCollisionDetected += ( s, o, p ) => seen.Add( "wall:" + ( o == ball.CollisionInformation ) );
            ball.CollisionInformation.Events.InitialCollisionDetected += ( s, o, p ) => seen.Add( "ball:" + ( o == wall.CollisionInformation ) + ( s == ball.CollisionInformation ) );

            // Pressed against the wall for two seconds: still one touch.
            Run( space, 120, ball );
            Assert.Equal( new[] { "ball:TrueTrue", "wall:True" }, seen.OrderBy( x => x ) );
            ball.Position = new Vector3( -3, 0, 0 );
            ball.LinearVelocity = new Vector3( 4, 0, 0 );
            Run( space, 60 );
            Assert.Equal( 4, seen.Count );

            // A handler may take the other body out of the space and put a new one in.
            var late = new Sphere( new Vector3( 3, 0, 0 ), 0.5f );
            int lateHits = 0;
            late.CollisionInformation.Events.InitialCollisionDetected += ( s, o, p ) => lateHits++;
            ball.CollisionInformation.Events.InitialCollisionDetected += ( s, o, p ) =>
            {
                if( o == wall.CollisionInformation )
                {
                    space.Remove( wall );
                    space.Add( late );
                }
            };
            ball.Position = new Vector3( -3, 0, 0 );
            ball.LinearVelocity = new Vector3( 4, 0, 0 );
            Run( space, 120, ball );
            Assert.InRange( ball.Position.X, 1.5f, 2.1f );
            Assert.Equal( 1, lateHits );
        }

        [Theory]
        [InlineData( "", false )]
        [InlineData( "personal moving", true )]
        [InlineData( "personal still", true )]
        [InlineData( "specific moving", true )]
        [InlineData( "specific still", true )]
        [InlineData( "specific other", false )]
        public void CollisionRulesLetABodyPass( string rule, bool passes )
        {
            var space = new Space( );
            var still = new Sphere( Vector3.Zero, 1 );
            var moving = new Sphere( new Vector3( -3, 0, 0 ), 0.5f, 1 ) { LinearVelocity = new Vector3( 5, 0, 0 ) };
            var other = new Sphere( new Vector3( 0, 0, 10 ), 0.5f, 1 );
            CollisionRules a = ( rule.EndsWith( "still" ) ? still : moving ).CollisionInformation.CollisionRules;
            CollisionRules b = ( rule.EndsWith( "still" ) ? moving : rule.EndsWith( "other" ) ? other : still ).CollisionInformation.CollisionRules;
            if( rule.StartsWith( "personal" ) ) a.Personal = CollisionRule.NoBroadPhase;
            if( rule.StartsWith( "specific" ) ) a.Specific.Add( b, CollisionRule.NoBroadPhase );
            space.Add( still );
            space.Add( moving );
            space.Add( other );
            int touches = 0;
            moving.CollisionInformation.Events.InitialCollisionDetected += ( s, o, p ) => touches++;

            Run( space, 60 );
            Assert.Equal( passes, moving.Position.X > 1.5f );
            Assert.Equal( passes ? 0 : 1, touches );
        }
    }
}
