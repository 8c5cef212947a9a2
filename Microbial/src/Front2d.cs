/*
 * Hands the frame's 2D components to the render manager in its Draw, but skips them entirely while
 * the debug setting that disables 2D is on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Microbial
{
    public class Front2d : RenderingStage
    {
        public Front2d(RenderManager renderManager) : base(renderManager)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            if (!DebugSettings.Disable2d)
            {
                m_RenderManager.Draw2dComponents(gameTime); 
            }
        }
    }
}
