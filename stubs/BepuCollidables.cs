// Stands in for BEPUphysics v1 collidables, collision rules and contact events: the members the game calls.
// Contacts are detected by Jitter2 (see Space); these types carry tags, rules and the events raised from them.
using System.Collections.Generic;
using Jitter2;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Jitter2.LinearMath;
using Microsoft.Xna.Framework;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Entities;
using BEPUphysics.NarrowPhaseSystems.Pairs;

namespace BEPUphysics.BroadPhaseSystems
{
    public abstract class BroadPhaseEntry
    {
        public object Tag { get; set; }

        public CollisionRules CollisionRules { get; } = new CollisionRules();
    }
}

namespace BEPUphysics.Collidables
{
    using BEPUphysics.BroadPhaseSystems;

    public abstract class Collidable : BroadPhaseEntry
    {
        private static int s_NextId;

        /// <summary>
        /// Orders the two sides of a contact pair.
        /// </summary>
        internal readonly int Id = ++s_NextId;

        /// <summary>
        /// A collidable is its own broad phase entry.
        /// </summary>
        public BroadPhaseEntry BroadPhaseEntry { get { return this; } }

        internal virtual bool IsDynamic { get { return false; } }

        internal abstract bool IsInSpace { get; }
    }

    /// <summary>
    /// Fixed triangle geometry. Both sides of each triangle collide.
    /// </summary>
    public class StaticMesh : Collidable, ISpaceObject
    {
        private readonly TriangleMesh m_Mesh;
        internal RigidBody Body;

        public StaticMesh( Vector3[] vertices, int[] indices )
        {
            var points = new JVector[vertices.Length];
            for ( int i = 0; i < vertices.Length; i++ )
            {
                points[i] = JitterMath.ToJ( vertices[i] );
            }
            m_Mesh = new TriangleMesh( points, indices, true );
        }

        internal override bool IsInSpace { get { return Body != null; } }

        internal void AddTo( World world )
        {
            Body = world.CreateRigidBody();
            Body.MotionType = MotionType.Static;
            Body.AddShapes( TriangleShape.CreateAllShapes( m_Mesh ), MassInertiaUpdateMode.Preserve );
            Body.Tag = this;
        }
    }
}

namespace BEPUphysics.Collidables.MobileCollidables
{
    using BEPUphysics.Collidables.Events;

    /// <summary>
    /// The collision side of an entity.
    /// </summary>
    public class EntityCollidable : Collidable
    {
        internal EntityCollidable( Entity entity )
        {
            Entity = entity;
        }

        public Entity Entity { get; }

        public ContactEventManager<EntityCollidable> Events { get; } = new ContactEventManager<EntityCollidable>();

        internal override bool IsDynamic { get { return Entity.IsDynamic; } }

        internal override bool IsInSpace { get { return Entity.Body != null; } }
    }
}

namespace BEPUphysics.Collidables.Events
{
    public delegate void InitialCollisionDetectedEventHandler<T>( T sender, Collidable other, CollidablePairHandler pair );

    public class ContactEventManager<T> where T : Collidable
    {
        /// <summary>
        /// Raised after a space step in which this collidable started touching another.
        /// </summary>
        public event InitialCollisionDetectedEventHandler<T> InitialCollisionDetected;

        internal void Raise( T sender, Collidable other, CollidablePairHandler pair )
        {
            InitialCollisionDetected?.Invoke( sender, other, pair );
        }
    }
}

namespace BEPUphysics.NarrowPhaseSystems.Pairs
{
    /// <summary>
    /// A touching pair, with the contacts of the step in which it started.
    /// </summary>
    public class CollidablePairHandler
    {
        internal CollidablePairHandler()
        {
        }

        public ContactCollection Contacts { get; } = new ContactCollection();
    }

    public class ContactCollection
    {
        private readonly List<ContactInformation> m_Contacts = new List<ContactInformation>();

        public ContactInformation this[int index] { get { return m_Contacts[index]; } }

        internal void Add( ContactInformation contact )
        {
            m_Contacts.Add( contact );
        }
    }

    public struct ContactInformation
    {
        /// <summary>
        /// The normal impulse the solver applied at the contact in the step.
        /// </summary>
        public float NormalForce;
    }
}

namespace BEPUphysics.CollisionRuleManagement
{
    public enum CollisionRule
    {
        Normal,
        NoBroadPhase
    }

    /// <summary>
    /// A specific rule against another object's rules wins; otherwise the stricter personal rule of the two.
    /// </summary>
    public class CollisionRules
    {
        public CollisionRule Personal { get; set; } = CollisionRule.Normal;

        public Dictionary<CollisionRules, CollisionRule> Specific { get; } = new Dictionary<CollisionRules, CollisionRule>();

        internal static bool AllowsContact( CollisionRules a, CollisionRules b )
        {
            CollisionRule rule;
            if ( !a.Specific.TryGetValue( b, out rule ) && !b.Specific.TryGetValue( a, out rule ) )
            {
                rule = a.Personal > b.Personal ? a.Personal : b.Personal;
            }
            return rule == CollisionRule.Normal;
        }
    }
}
