/*
 * Component that holds one world matrix, set to identity unless a matrix is passed to the
 * constructor.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class PreTransformComponent : FrameworkComponent
    {
        #region Declarations
        public Matrix World;
        #endregion

        #region Constructor
        public PreTransformComponent( )
        {
            World = Matrix.Identity;
        }

        public PreTransformComponent( Matrix world ) : this( )
        {
            World = world;
        }
        #endregion
    }
}
