// Stands in for BEPUphysics v1 (Space, ISpaceObject): the members the game calls, handing the simulation to
// Jitter2. Collision events are gathered after each Jitter step and raised once the step is over, so handlers
// may add and remove space objects.
using System;
using System.Collections.Generic;
using Jitter2;
using Jitter2.Collision;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Jitter2.LinearMath;
using Microsoft.Xna.Framework;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Constraints.SolverGroups;
using BEPUphysics.Entities;
using BEPUphysics.NarrowPhaseSystems.Pairs;

namespace BEPUphysics
{
    /// <summary>
    /// Anything a Space can hold: entities, static meshes and joints.
    /// </summary>
    public interface ISpaceObject
    {
    }

    /// <summary>
    /// The physics world. Starts without gravity, as BEPU's does; Update steps it in slices of at most 1/60 s.
    /// </summary>
    public class Space
    {
        private const float TIME_STEP = 1f / 60f;
        private const int MAX_STEPS_PER_UPDATE = 3;

        internal readonly World World = new World();
        private readonly List<Entity> m_Entities = new List<Entity>();
        private HashSet<(Collidable, Collidable)> m_Touching = new HashSet<(Collidable, Collidable)>();

        public Space()
        {
            World.Gravity = JVector.Zero;
            World.AllowDeactivation = false;
            World.NarrowPhaseFilter = new RuleFilter();
        }

        public void Add( ISpaceObject spaceObject )
        {
            switch ( spaceObject )
            {
                case Entity entity: entity.AddTo( World ); m_Entities.Add( entity ); break;
                case StaticMesh mesh: mesh.AddTo( World ); break;
                case PlaneSliderJoint joint: joint.AddTo( World ); break;
            }
        }

        public void Remove( ISpaceObject spaceObject )
        {
            switch ( spaceObject )
            {
                case Entity entity: entity.RemoveFrom( World ); m_Entities.Remove( entity ); break;
                case StaticMesh mesh: World.Remove( mesh.Body ); mesh.Body = null; break;
                case PlaneSliderJoint joint: joint.RemoveFrom( World ); break;
            }
        }

        /// <summary>
        /// Advances the simulation by dt seconds, split into equal steps no longer than 1/60 s (at most three;
        /// time beyond that is dropped, as BEPU does).
        /// </summary>
        public void Update( float dt )
        {
            int steps = Math.Min( (int)Math.Ceiling( dt / TIME_STEP - 0.01f ), MAX_STEPS_PER_UPDATE );
            for ( int i = 0; i < steps; i++ )
            {
                Step( Math.Min( dt / steps, TIME_STEP ) );
            }
        }

        private void Step( float dt )
        {
            // Damping is lost per second in BEPU and per step in Jitter; contacts that the collision rules
            // now forbid (a polyp that has opened) are dropped before they can push again.
            var forbidden = new HashSet<Arbiter>();
            foreach ( Entity entity in m_Entities )
            {
                entity.Body.Damping = ( 1f - MathF.Pow( 1f - entity.LinearDamping, dt ),
                    1f - MathF.Pow( 1f - entity.AngularDamping, dt ) );
                foreach ( Arbiter arbiter in entity.Body.Contacts )
                {
                    if ( !CanTouch( (Collidable)arbiter.Body1.Tag, (Collidable)arbiter.Body2.Tag ) )
                    {
                        forbidden.Add( arbiter );
                    }
                }
            }
            foreach ( Arbiter arbiter in forbidden )
            {
                World.Remove( arbiter );
            }

            World.Step( dt, false );

            // Pairs touching now; the ones that were not touching after the last step start a contact.
            var touching = new Dictionary<(Collidable, Collidable), CollidablePairHandler>();
            var visited = new HashSet<Arbiter>();
            foreach ( Entity entity in m_Entities )
            {
                foreach ( Arbiter arbiter in entity.Body.Contacts )
                {
                    ref ContactData data = ref arbiter.Handle.Data;
                    if ( !visited.Add( arbiter ) || ( data.UsageMask & ContactData.MaskContactAll ) == 0 )
                    {
                        continue;
                    }
                    var a = (Collidable)arbiter.Body1.Tag;
                    var b = (Collidable)arbiter.Body2.Tag;
                    var key = a.Id < b.Id ? ( a, b ) : ( b, a );
                    if ( !touching.TryGetValue( key, out CollidablePairHandler pair ) )
                    {
                        touching.Add( key, pair = new CollidablePairHandler() );
                    }
                    for ( int i = 0; i < 4; i++ )
                    {
                        if ( ( data.UsageMask & ( 1u << i ) ) != 0 )
                        {
                            pair.Contacts.Add( new ContactInformation { NormalForce = GetContact( ref data, i ).Impulse } );
                        }
                    }
                }
            }

            var started = new List<KeyValuePair<(Collidable, Collidable), CollidablePairHandler>>();
            foreach ( var entry in touching )
            {
                if ( !m_Touching.Contains( entry.Key ) )
                {
                    started.Add( entry );
                }
            }
            m_Touching = new HashSet<(Collidable, Collidable)>( touching.Keys );

            foreach ( var entry in started )
            {
                Raise( entry.Key.Item1, entry.Key.Item2, entry.Value );
                Raise( entry.Key.Item2, entry.Key.Item1, entry.Value );
            }
        }

        /// <summary>
        /// A handler may have taken either side out of the space; its pairs are gone then, as in BEPU.
        /// </summary>
        private static void Raise( Collidable sender, Collidable other, CollidablePairHandler pair )
        {
            if ( sender is EntityCollidable entityCollidable && sender.IsInSpace && other.IsInSpace )
            {
                entityCollidable.Events.Raise( entityCollidable, other, pair );
            }
        }

        private static ref ContactData.Contact GetContact( ref ContactData data, int index )
        {
            switch ( index )
            {
                case 0: return ref data.Contact0;
                case 1: return ref data.Contact1;
                case 2: return ref data.Contact2;
                default: return ref data.Contact3;
            }
        }

        /// <summary>
        /// Two collidables touch when their collision rules allow it and at least one of them is dynamic
        /// (BEPU makes no pairs between kinematic or static objects).
        /// </summary>
        internal static bool CanTouch( Collidable a, Collidable b )
        {
            return ( a.IsDynamic || b.IsDynamic ) && CollisionRules.AllowsContact( a.CollisionRules, b.CollisionRules );
        }

        /// <summary>
        /// Keeps Jitter from making contacts the collision rules forbid. Triangles collide on both sides, like
        /// BEPU's default static mesh.
        /// </summary>
        private class RuleFilter : INarrowPhaseFilter
        {
            public bool Filter( RigidBodyShape shapeA, RigidBodyShape shapeB, ref JVector pointA, ref JVector pointB,
                ref JVector normal, ref float penetration )
            {
                return CanTouch( (Collidable)shapeA.RigidBody.Tag, (Collidable)shapeB.RigidBody.Tag );
            }
        }
    }

    /// <summary>
    /// Conversions between XNA and Jitter math types.
    /// </summary>
    internal static class JitterMath
    {
        public static JVector ToJ( Vector3 v ) { return new JVector( v.X, v.Y, v.Z ); }
        public static Vector3 ToX( JVector v ) { return new Vector3( v.X, v.Y, v.Z ); }
        public static JQuaternion ToJ( Quaternion q ) { return new JQuaternion( q.X, q.Y, q.Z, q.W ); }
        public static Quaternion ToX( JQuaternion q ) { return new Quaternion( q.X, q.Y, q.Z, q.W ); }
    }
}
