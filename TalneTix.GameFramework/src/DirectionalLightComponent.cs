using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A light infinitely far away. Direction points from the scene toward the light; it is the
    /// light that casts shadows.
    /// </summary>
    public class DirectionalLightComponent : FrameworkComponent
    {
        #region Declarations
        public Vector4 Color;
        public Vector3 Direction;
        #endregion

        #region Constructor
        public DirectionalLightComponent( )
        {
            Direction = Vector3.Up;
        }
        #endregion
    }
}
