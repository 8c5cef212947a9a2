using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A light at Position whose strength falls off linearly to nothing at Radius.
    /// </summary>
    public class PointLightComponent : FrameworkComponent
    {
        #region Declarations
        public Vector4 Color;
        public Vector3 Position;
        public float Radius;
        #endregion

        #region Constructor
        public PointLightComponent( )
        {
            Radius = 1f;
        }
        #endregion
    }
}
