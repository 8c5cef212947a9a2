using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A model drawn with the skinned technique and a set of bone transforms. It holds a fixed pose
    /// (one identity bone unless the owner sets SkinTransforms); there are no clips to play.
    /// </summary>
    public class SkinnedModelComponent : ModelComponent
    {
        #region Declarations
        public Matrix[] SkinTransforms;
        #endregion

        #region Constructor
        public SkinnedModelComponent( )
        {
            SkinTransforms = new Matrix[] { Matrix.Identity };
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Called once per frame before sorting; the fixed pose does not change with time.
        /// </summary>
        public void AdvanceAnimation( GameTime gameTime )
        {
        }

        public Matrix[] GetSkinTransforms( )
        {
            return SkinTransforms;
        }
        #endregion
    }
}
