using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Draws a model with a material at its owner's transform, one draw call per mesh part.
    /// </summary>
    public class ModelComponent : FrameworkComponent
    {
        #region Declarations
        public Model Model { get; set; }
        public Material Material { get; set; }

        /// <summary>
        /// Mesh names read through MeshFilterMode; null or empty shows every mesh.
        /// </summary>
        public string[] MeshFilter;
        public MeshFilterMode MeshFilterMode;
        #endregion
    }
}
