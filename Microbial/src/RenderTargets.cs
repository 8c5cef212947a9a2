/*
 * Holds the game's shared render targets as static fields that Initialize creates from the
 * graphics device, so Initialize has to run before any stage reads them. The three scene targets
 * take the back buffer's width and height at the moment of the call, while the playfield target is
 * a fixed 1024×1024 square. Initialize does not assign PlayfieldSourceTexture.
 */
using TalneTix.GameFramework;
using Microsoft.Xna.Framework.Graphics;

namespace Microbial
{
    public static class RenderTargets
    {
        public static RenderTarget2D Scene3d;
        public static RenderTarget2D SceneTemp;
        public static RenderTarget2D SceneTemp2;
        public static Texture2D PlayfieldSourceTexture;
        public static RenderTarget2D PlayfieldDynamicTexture;

        public static void Initialize(GraphicsDevice graphics)
        {
            // HiDef gets an HDR-capable target with 4x multisampling; Reach gets a plain colour
            // target with no multisampling (count 0: MonoGame GL draws a count of 1 into a
            // renderbuffer that it never resolves into the texture).
            if (graphics.GraphicsProfile == GraphicsProfile.HiDef)
            {
                Scene3d = new RenderTarget2D(graphics, graphics.PresentationParameters.BackBufferWidth, graphics.PresentationParameters.BackBufferHeight, false, SurfaceFormat.HdrBlendable, DepthFormat.Depth24, 4, RenderTargetUsage.DiscardContents);
            }
            else
            {
                Scene3d = new RenderTarget2D(graphics, graphics.PresentationParameters.BackBufferWidth, graphics.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.Depth24, 0, RenderTargetUsage.DiscardContents);
            }
            // The two temporary targets match the back buffer's size and colour format but have no
            // depth buffer.
            SceneTemp = new RenderTarget2D(graphics, graphics.PresentationParameters.BackBufferWidth, graphics.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.DiscardContents);
            SceneTemp2 = new RenderTarget2D(graphics, graphics.PresentationParameters.BackBufferWidth, graphics.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.DiscardContents);

            // A mipmapped 1024×1024 target in Dxt5 format with no depth buffer.
            PlayfieldDynamicTexture = new RenderTarget2D(graphics, 1024, 1024, true, SurfaceFormat.Dxt5, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
        }
    }
}
