using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// An avatar drawn at its owner's transform. The render manager creates the Renderer on the
    /// first draw and poses it with CustomPose, or with the shared adjusted bind pose.
    /// </summary>
    public class AvatarComponent : FrameworkComponent
    {
        #region Declarations
        public static Matrix[] AdjustedBindPose;
        public Matrix[] CustomPose;
        #endregion

        #region Constructor
        public AvatarComponent( AvatarDescription description )
        {
            Description = description;
        }
        #endregion

        #region Public Functions
        public AvatarRenderer Renderer { get; set; }
        public AvatarDescription Description { get; private set; }
        #endregion
    }
}
