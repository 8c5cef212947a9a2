/*
 * A render stage that first draws the shadow maps and then renders into the Scene3d target. In
 * that target it clears to white and draws the sky cube without depth. It then draws model group 0
 * opaque and model group 1 with non-premultiplied blending. Last come the particle systems of
 * group 0, which read depth but do not write it.
 */
using System.Timers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Microbial {
	public class Scene3d : RenderingStage {
		public Scene3d(RenderManager renderManager)
			: base(renderManager) {
		}

		public override void Draw(GameTime gameTime) {
			m_Graphics.DepthStencilState = DepthStencilState.Default;
			// Shadow maps are drawn before the Scene3d target is bound, so the scene passes below
			// all render into that target.
			m_RenderManager.ShadowManager.DrawShadowMaps();
			m_Graphics.SetRenderTarget(RenderTargets.Scene3d);
			m_Graphics.Clear(new Color(1f, 1f, 1f, 1f));
			m_Graphics.BlendState = BlendState.Opaque;
			// With depth off, the sky cube writes no depth, so every model drawn afterwards lands
			// in front of it.
			m_Graphics.DepthStencilState = DepthStencilState.None;
			m_RenderManager.DrawSkyCube();
			m_Graphics.DepthStencilState = DepthStencilState.Default;
			m_RenderManager.DrawModelsByGroup(0);
			m_Graphics.BlendState = BlendState.NonPremultiplied;
			m_RenderManager.DrawModelsByGroup(1);
			m_Graphics.DepthStencilState = DepthStencilState.DepthRead;
			m_RenderManager.DrawParticleSystems(gameTime, 0);
		}
	}
}
