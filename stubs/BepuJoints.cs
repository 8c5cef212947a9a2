// Stands in for BEPUphysics v1's PlaneSliderJoint: only its plane part acts (the slider's limits and motors are
// never switched on by the game), handed to Jitter2's PointOnPlane constraint.
using Jitter2;
using Jitter2.Dynamics.Constraints;
using Microsoft.Xna.Framework;
using BEPUphysics.Entities;

namespace BEPUphysics.Constraints.SolverGroups
{
    /// <summary>
    /// Keeps connectionB's point anchor on the plane through planeAnchor with normal planeNormal, fixed to
    /// connectionA (or to the world when connectionA is not in the space).
    /// </summary>
    public class PlaneSliderJoint : ISpaceObject
    {
        private readonly Entity m_ConnectionA;
        private readonly Entity m_ConnectionB;
        private readonly Vector3 m_PlaneAnchor;
        private readonly Vector3 m_PlaneNormal;
        private readonly Vector3 m_PointAnchor;
        private PointOnPlane m_Constraint;

        public PlaneSliderJoint( Entity connectionA, Entity connectionB, Vector3 planeAnchor, Vector3 planeNormal,
            Vector3 xAxis, Vector3 yAxis, Vector3 pointAnchor )
        {
            m_ConnectionA = connectionA;
            m_ConnectionB = connectionB;
            m_PlaneAnchor = planeAnchor;
            m_PlaneNormal = planeNormal;
            m_PointAnchor = pointAnchor;
        }

        internal void AddTo( World world )
        {
            m_Constraint = world.CreateConstraint<PointOnPlane>( m_ConnectionA.Body ?? world.NullBody, m_ConnectionB.Body );
            m_Constraint.Initialize( JitterMath.ToJ( m_PlaneNormal ), JitterMath.ToJ( m_PlaneAnchor ),
                JitterMath.ToJ( m_PointAnchor ) );
        }

        /// <summary>
        /// Jitter drops the constraint by itself when one of its bodies leaves the world.
        /// </summary>
        internal void RemoveFrom( World world )
        {
            if ( m_Constraint.IsValid )
            {
                world.Remove( m_Constraint );
            }
        }
    }
}
