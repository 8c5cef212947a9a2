using BEPUphysics.Entities;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Ties a physics entity to its object; the object's transform follows the entity's pose.
    /// </summary>
    public class EntityComponent : FrameworkComponent
    {
        #region Declarations
        public Entity Entity;
        #endregion
    }
}
