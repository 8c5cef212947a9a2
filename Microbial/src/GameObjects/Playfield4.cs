namespace Microbial.GameObjects
{
    using TalneTix.GameFramework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// fourth part of the playfield
    /// </summary>
    class Playfield4 : GameObject
    {
        /// <summary>
        /// constructor
        /// </summary>
        public Playfield4(PartSettings partSettings, GameObject parent)
            : base("Playfield4", parent)
        {
            // assign a model
            var model = new ModelComponent();
            model.Model = GetContentManager().Load<Model>("Content/Models/Playfield");
            // assign a material that draws the dynamic playfield texture
            var dynamicMaterial = Nearest<MaterialSetComponent>()["Playfield4Dynamic"] as FlatTex;
            // Same shared render target as the other playfields; here the dynamic material is flat
            // textured.
            dynamicMaterial.ColorTexture = RenderTargets.PlayfieldDynamicTexture;
            model.Material = dynamicMaterial;
            AddComponent(model);

            // account for a drifting texture
            var preTransform = new PreTransformComponent(Matrix.CreateScale(1.03f, 1.0f, 1.06f));
            AddComponent(preTransform);

            // between screen transitions, take over the source texture and tint
            Game.ScreenManager.BetweenTransitionActionQueue.Enqueue(new System.Action(() =>
            {
                // Only the texture and tint are taken over, since this material has no specular
                // settings.
                var sourceMaterial = Nearest<MaterialSetComponent>()["Playfield4"] as FlatTex;
                RenderTargets.PlayfieldSourceTexture = sourceMaterial.ColorTexture;
                dynamicMaterial.Tint = sourceMaterial.Tint;
            }));
        }
    }
}
