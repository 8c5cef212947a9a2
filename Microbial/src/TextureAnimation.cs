/*
 * A rendering stage that, on every Draw, sets fixed amplitude, repeat and speed values on the
 * render manager's wiggle post-process and applies it from PlayfieldSourceTexture into
 * PlayfieldDynamicTexture.
 */
using Microsoft.Xna.Framework;

namespace Microbial
{
    public class TextureAnimation : TalneTix.GameFramework.RenderingStage
    {
        public TextureAnimation(TalneTix.GameFramework.RenderManager renderManager) : base(renderManager)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            m_RenderManager.WigglePostProcess.Amplitude = 0.5f;
            m_RenderManager.WigglePostProcess.RepeatFactor = new Vector2(53.333333333333332f, 30f);
            m_RenderManager.WigglePostProcess.Speed = new Vector2(3f, 3f);
            m_RenderManager.WigglePostProcess.Apply(RenderTargets.PlayfieldSourceTexture, RenderTargets.PlayfieldDynamicTexture);
        }
    }
}
