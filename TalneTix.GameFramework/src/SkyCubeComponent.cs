using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A cube texture drawn around the camera behind everything else, turned by Orientation and
    /// multiplied by Tint.
    /// </summary>
    public class SkyCubeComponent : FrameworkComponent
    {
        #region Declarations
        public Matrix Orientation;
        public TextureCube CubeTexture;
        public Vector4 Tint;
        #endregion

        #region Constructor
        public SkyCubeComponent( )
        {
            Orientation = Matrix.Identity;
            Tint = Vector4.One;
        }
        #endregion
    }
}
