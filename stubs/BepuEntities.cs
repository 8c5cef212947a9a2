// Stands in for BEPUphysics v1 entities (Entity, Sphere, Box): the members the game calls. While an entity is in
// a Space its state lives in a Jitter2 rigid body; outside one, in the entity itself.
using Jitter2;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Microsoft.Xna.Framework;
using BEPUphysics.Collidables.MobileCollidables;

namespace BEPUphysics.Entities
{
    /// <summary>
    /// A body with one convex shape. Built without a mass it is kinematic (contacts don't move it), with a mass
    /// it is dynamic.
    /// </summary>
    public abstract class Entity : ISpaceObject
    {
        internal RigidBody Body;
        private Vector3 m_Position;
        private Quaternion m_Orientation = Quaternion.Identity;
        private Vector3 m_LinearVelocity;
        private Vector3 m_AngularVelocity;
        private readonly float m_Mass;
        private bool m_IsDynamic;

        /// <summary>
        /// Fractions of velocity lost per second (BEPU's defaults).
        /// </summary>
        public float LinearDamping { get; set; } = 0.03f;
        public float AngularDamping { get; set; } = 0.15f;

        public EntityCollidable CollisionInformation { get; }

        internal Entity( Vector3 position, float mass, bool isDynamic )
        {
            m_Position = position;
            m_Mass = mass;
            m_IsDynamic = isDynamic;
            CollisionInformation = new EntityCollidable( this );
        }

        internal bool IsDynamic { get { return m_IsDynamic; } }

        public Vector3 Position
        {
            get { return Body != null ? JitterMath.ToX( Body.Position ) : m_Position; }
            set { m_Position = value; if ( Body != null ) Body.Position = JitterMath.ToJ( value ); }
        }

        public Quaternion Orientation
        {
            get { return Body != null ? JitterMath.ToX( Body.Orientation ) : m_Orientation; }
            set { m_Orientation = value; if ( Body != null ) Body.Orientation = JitterMath.ToJ( value ); }
        }

        public Vector3 LinearVelocity
        {
            get { return Body != null ? JitterMath.ToX( Body.Velocity ) : m_LinearVelocity; }
            set { m_LinearVelocity = value; if ( Body != null ) Body.Velocity = JitterMath.ToJ( value ); }
        }

        public Vector3 AngularVelocity
        {
            get { return Body != null ? JitterMath.ToX( Body.AngularVelocity ) : m_AngularVelocity; }
            set { m_AngularVelocity = value; if ( Body != null ) Body.AngularVelocity = JitterMath.ToJ( value ); }
        }

        /// <summary>
        /// Changes the velocity of a dynamic entity as an impulse at a world location would; kinematic entities
        /// ignore impulses.
        /// </summary>
        public void ApplyImpulse( Vector3 location, Vector3 impulse )
        {
            if ( Body != null )
            {
                Body.ApplyImpulse( JitterMath.ToJ( impulse ), JitterMath.ToJ( location ) );
            }
            else if ( m_IsDynamic )
            {
                m_LinearVelocity += impulse / m_Mass;
            }
        }

        /// <summary>
        /// From now on the entity has infinite mass: it keeps its velocity and contacts no longer move it.
        /// </summary>
        public void BecomeKinematic()
        {
            m_IsDynamic = false;
            if ( Body != null )
            {
                Body.MotionType = MotionType.Kinematic;
            }
        }

        internal abstract RigidBodyShape CreateShape();

        internal void AddTo( World world )
        {
            Body = world.CreateRigidBody();
            Body.AddShape( CreateShape() );
            Body.Tag = CollisionInformation;
            if ( m_IsDynamic )
            {
                Body.SetMassInertia( m_Mass );
            }
            else
            {
                Body.MotionType = MotionType.Kinematic;
            }
            Body.Position = JitterMath.ToJ( m_Position );
            Body.Orientation = JitterMath.ToJ( m_Orientation );
            Body.Velocity = JitterMath.ToJ( m_LinearVelocity );
            Body.AngularVelocity = JitterMath.ToJ( m_AngularVelocity );
        }

        internal void RemoveFrom( World world )
        {
            m_Position = Position;
            m_Orientation = Orientation;
            m_LinearVelocity = LinearVelocity;
            m_AngularVelocity = AngularVelocity;
            world.Remove( Body );
            Body = null;
        }
    }
}

namespace BEPUphysics.Entities.Prefabs
{
    using BEPUphysics.Entities;

    public class Sphere : Entity
    {
        private readonly float m_Radius;

        /// <summary>
        /// A kinematic sphere.
        /// </summary>
        public Sphere( Vector3 position, float radius ) : base( position, 0f, false )
        {
            m_Radius = radius;
        }

        /// <summary>
        /// A dynamic sphere.
        /// </summary>
        public Sphere( Vector3 position, float radius, float mass ) : base( position, mass, true )
        {
            m_Radius = radius;
        }

        internal override RigidBodyShape CreateShape()
        {
            return new SphereShape( m_Radius );
        }
    }

    /// <summary>
    /// A kinematic box; width, height and length run along X, Y and Z.
    /// </summary>
    public class Box : Entity
    {
        private readonly Vector3 m_Size;

        public Box( Vector3 position, float width, float height, float length ) : base( position, 0f, false )
        {
            m_Size = new Vector3( width, height, length );
        }

        internal override RigidBodyShape CreateShape()
        {
            return new BoxShape( m_Size.X, m_Size.Y, m_Size.Z );
        }
    }
}
