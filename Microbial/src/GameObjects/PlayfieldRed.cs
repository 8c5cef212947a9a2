/*
 * Same setup as Playfield3, with the same model, dynamic render-target material and 1.03 × 1.06
 * scale. The only difference is that the deferred step takes its look from the "RedPlayfield"
 * material. That step sets the source texture, specular amount and power, and tint once the screen
 * manager reaches its between-transition queue.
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

    internal class PlayfieldRed : GameObject
    {
        public PlayfieldRed(PartSettings partSettings, GameObject parent)
            : base("PlayfieldRed", parent)
        {
            // Model
            ModelComponent modelComponent = new ModelComponent();
            modelComponent.Model = GetContentManager().Load<Model>("Content/Models/Playfield");
            TexShad dynamicMaterial = Nearest<MaterialSetComponent>()["PlayfieldDynamic"] as TexShad;
            dynamicMaterial.ColorTexture = RenderTargets.PlayfieldDynamicTexture;
            modelComponent.Material = dynamicMaterial;
            AddComponent(modelComponent);

            // Pre Transform
            PreTransformComponent preTransform = new PreTransformComponent(Matrix.CreateScale(1.03f, 1, 1.06f));
            AddComponent(preTransform);

            Game.ScreenManager.BetweenTransitionActionQueue.Enqueue(
                delegate
                {
                    // Only this material name differs from Playfield3, so a new playfield colour
                    // needs its own entry in the material set.
                    TexShad p = Nearest<MaterialSetComponent>()["RedPlayfield"] as TexShad;
                    RenderTargets.PlayfieldSourceTexture = p.ColorTexture;
                    dynamicMaterial.SpecularAmount = p.SpecularAmount;
                    dynamicMaterial.SpecularPower = p.SpecularPower;
                    dynamicMaterial.Tint = p.Tint;
                });
        }
    }
}
