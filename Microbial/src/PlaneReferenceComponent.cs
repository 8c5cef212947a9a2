namespace Microbial
{
    using TalneTix.GameFramework;
    using BEPUphysics.Entities.Prefabs;
    using Microsoft.Xna.Framework;
    using BEPUphysics.CollisionRuleManagement;

    /// <summary>
    /// A helper component for all ents attached to a GameObject 
    /// </summary>
    public class PlaneReferenceComponent : FrameworkComponent
    {
        /// <summary>
        /// A sphere of radius 0.1 at the origin that serves as a physics reference point.
        /// </summary>
        public Sphere ReferenceEntity;

        public PlaneReferenceComponent()
        {
            ReferenceEntity = new Sphere(Vector3.Zero, .1f);
            // NoBroadPhase keeps this sphere out of broad-phase collision, so it never collides
            // with other entities.
            ReferenceEntity.CollisionInformation.CollisionRules.Personal = CollisionRule.NoBroadPhase;
        }
    }
}
