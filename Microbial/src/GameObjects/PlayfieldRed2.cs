namespace Microbial.GameObjects
{
    using TalneTix.GameFramework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// second red corpuscle
    /// </summary>
    class PlayfieldRed2 : GameObject
    {
        /// <summary>
        /// constructor
        /// </summary>
        public PlayfieldRed2(PartSettings partSettings, GameObject parent)
            : base("PlayfieldRed2", parent)
        {
            // assign a model
            var model = new ModelComponent();
            model.Model = GetContentManager().Load<Model>("Content/Models/Playfield");
            // assign a material that draws the dynamic playfield texture
            var dynamicMaterial = Nearest<MaterialSetComponent>()["PlayfieldDynamic"] as TexShad;
            // The dynamic material always draws the shared render target; only the source texture
            // and material settings change per playfield.
            dynamicMaterial.ColorTexture = RenderTargets.PlayfieldDynamicTexture;
            model.Material = dynamicMaterial;
            AddComponent(model);

            // account for a drifting texture
            var preTransform = new PreTransformComponent(Matrix.CreateScale(1.03f, 1.0f, 1.06f));
            AddComponent(preTransform);

            // between screen transitions, take over the source texture and material settings
            Game.ScreenManager.BetweenTransitionActionQueue.Enqueue(new System.Action(() =>
            {
                // Reads settings from the material named for this playfield and copies them onto
                // the shared dynamic material.
                var sourceMaterial = Nearest<MaterialSetComponent>()["PlayfieldRed2"] as TexShad;
                RenderTargets.PlayfieldSourceTexture = sourceMaterial.ColorTexture;
                dynamicMaterial.SpecularAmount = sourceMaterial.SpecularAmount;
                dynamicMaterial.SpecularPower = sourceMaterial.SpecularPower;
                dynamicMaterial.Tint = sourceMaterial.Tint;
            }));
        }
    }
}
