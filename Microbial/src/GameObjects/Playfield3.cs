/*
 * Sets up the playfield model with the "PlayfieldDynamic" material, whose colour texture is a
 * render target. The model is scaled 3% wider on x and 6% on z. Applying the "Playfield3" look is
 * deferred to the screen manager's between-transition queue.
 */
namespace Microbial.GameObjects
{
    using BEPUphysics.Constraints.SingleEntity;
    using BEPUphysics.Constraints.TwoEntity;
    using BEPUphysics.Constraints.TwoEntity.Joints;
    using BEPUphysics.Entities.Prefabs;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using TalneTix.GameFramework;

    internal class Playfield3 : GameObject
    {
        public Playfield3(PartSettings partSettings, GameObject parent)
            : base("Playfield3", parent)
        {
            // Model
            ModelComponent modelComponent = new ModelComponent();
            modelComponent.Model = GetContentManager().Load<Model>("Content/Models/Playfield");
            TexShad dynamicMaterial = Nearest<MaterialSetComponent>()["PlayfieldDynamic"] as TexShad;
            // The model samples the render target rather than a fixed texture, so whatever is
            // drawn into PlayfieldDynamicTexture appears on the playfield.
            dynamicMaterial.ColorTexture = RenderTargets.PlayfieldDynamicTexture;
            modelComponent.Material = dynamicMaterial;
            AddComponent(modelComponent);

            // Pre Transform
            PreTransformComponent preTransform = new PreTransformComponent(Matrix.CreateScale(1.03f, 1, 1.06f));
            AddComponent(preTransform);

            // The delegate runs later, when the screen manager drains this queue between
            // transitions, not during construction.
            Game.ScreenManager.BetweenTransitionActionQueue.Enqueue(
                delegate
                    {
                        TexShad p = Nearest<MaterialSetComponent>()["Playfield3"] as TexShad;
                        // Hands the level's texture to RenderTargets as the source, and copies its
                        // specular settings and tint onto the dynamic material.
                        RenderTargets.PlayfieldSourceTexture = p.ColorTexture;
                        dynamicMaterial.SpecularAmount = p.SpecularAmount;
                        dynamicMaterial.SpecularPower = p.SpecularPower;
                        dynamicMaterial.Tint = p.Tint;
                    });
        }
    }
}
