/*
 * Builds the playfield background: a playfield model drawn with the shared "PlayfieldDynamic"
 * material, whose color texture is set to the dynamic playfield render target. A pre-transform
 * scales the model slightly. A queued action later copies the source texture, specular values and
 * tint over from the "BluePlayfield" material.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Microbial.GameObjects {
	class Playfield : GameObject {
		public Playfield(PartSettings partSettings, GameObject parent)
			: base("Playfield", parent) {

			ModelComponent model = new ModelComponent();
			model.Model = GetContentManager().Load<Model>("Content/Models/Playfield");
			TexShad dynamicMaterial = Nearest<MaterialSetComponent>()["PlayfieldDynamic"] as TexShad;
			dynamicMaterial.ColorTexture = RenderTargets.PlayfieldDynamicTexture;
			model.Material = dynamicMaterial;
			AddComponent(model);

			// The model is stretched 3% along X and 6% along Z, with Y unchanged.
			PreTransformComponent preTransform = new PreTransformComponent(Matrix.CreateScale(1.03f, 1, 1.06f));
			AddComponent(preTransform);

			// Deferred to the screen manager's between-transition queue, so these copies run when
			// that queue is processed rather than during construction.
			this.Game.ScreenManager.BetweenTransitionActionQueue.Enqueue(() => {
				TexShad pristineMaterial = Nearest<MaterialSetComponent>()["BluePlayfield"] as TexShad;
				RenderTargets.PlayfieldSourceTexture = pristineMaterial.ColorTexture;
				dynamicMaterial.SpecularAmount = pristineMaterial.SpecularAmount;
				dynamicMaterial.SpecularPower = pristineMaterial.SpecularPower;
				dynamicMaterial.Tint = pristineMaterial.Tint;
			});
		}
	}
}
