/*
 * Final stage for the 3D scene. It runs HDR post-processing on the Scene3d target when the device
 * is HiDef and HDR is not disabled; otherwise it copies Scene3d directly.
 */
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Microbial
{
    public class Scene3dPost : RenderingStage
    {
        public Scene3dPost(RenderManager renderManager)
            : base(renderManager)
        {
        }
        public override void Draw(GameTime gameTime)
        {
            if (m_Graphics.GraphicsProfile == GraphicsProfile.HiDef && 
                !DebugSettings.DisableHdr)
            {
                // Both branches use a null destination; the HDR path also receives the frame's
                // elapsed seconds.
                m_RenderManager.HdrPostProcess.Process(RenderTargets.Scene3d, null,
                    (float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            else
            {
                m_RenderManager.CopyRenderTarget(RenderTargets.Scene3d, null, true);
            }
        }
    }
}
