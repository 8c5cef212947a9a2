using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A model drawn by hardware instancing together with every other component that shares its
    /// model and material. InstanceTint multiplies the material's tint for this instance only.
    /// </summary>
    public class InstancedModelComponent : FrameworkComponent
    {
        #region Declarations
        public Model Model { get; set; }
        public Material Material { get; set; }
        public Vector4 InstanceTint { get; set; }
        #endregion

        #region Constructor
        public InstancedModelComponent( )
        {
            InstanceTint = Vector4.One;
        }
        #endregion
    }
}
