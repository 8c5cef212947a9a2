using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A view and projection; the render manager uses the one on its ActiveCamera object.
    /// </summary>
    public class CameraComponent : FrameworkComponent
    {
        #region Declarations
        public Matrix View;
        public Matrix ViewInverse;
        public Matrix Projection;
        public BoundingFrustum Frustum;
        #endregion

        #region Constructor
        public CameraComponent( )
        {
            View = Matrix.Identity;
            ViewInverse = Matrix.Identity;
            Projection = Matrix.Identity;
            Frustum = new BoundingFrustum( Matrix.Identity );
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Brings ViewInverse and the frustum planes up to date with View and Projection.
        /// </summary>
        public void UpdateViewPlanes( )
        {
            ViewInverse = Matrix.Invert( View );
            Frustum.Matrix = View * Projection;
        }
        #endregion
    }
}
