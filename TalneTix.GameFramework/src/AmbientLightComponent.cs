using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Light that reaches every surface equally.
    /// </summary>
    public class AmbientLightComponent : FrameworkComponent
    {
        public Vector4 Color;
    }
}
