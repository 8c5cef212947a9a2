/*
 * Builds a receptor piece with a model, a radius-1 sphere body in the nearest physics space, and a
 * pre-transform whose scale pulses every update. When a player-tagged collidable first touches it,
 * the receptor swaps to the glowing material and sets the game state's ReceptorDocked flag. It
 * stays in the scene after docking. Its pulse has no per-instance phase, so all receptors scale in
 * step.
 */
using System;
using BEPUphysics.Constraints.TwoEntity.Motors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Microbial.GameObjects
{
    class Receptor : GameObject
    {
        /// <summary>
        /// OnUpdate writes the pulse into this component each frame.
        /// </summary>
        PreTransformComponent m_PreTransform;

        public Receptor(PartSettings partSettings, GameObject parent)
            : base("Receptor", parent)
        {
            if (!DebugSettings.DisableInstancing)
            {
                InstancedModelComponent model = new InstancedModelComponent();
                model.Model = this.GetContentManager().Load<Model>("Content/Models/Receptor");
                model.Material = this.Nearest<MaterialSetComponent>()["Receptor"];
                AddComponent(model);
            }
            else
            {
                ModelComponent model = new ModelComponent();
                model.Model = this.GetContentManager().Load<Model>("Content/Models/Receptor");
                model.Material = this.Nearest<MaterialSetComponent>()["Receptor"];
                AddComponent(model);
            }

            EntityComponent entityComponent = new EntityComponent();
            // A sphere of radius 1 sits at the part's position.
            entityComponent.Entity = new BEPUphysics.Entities.Prefabs.Sphere(partSettings.Position, 1);
            entityComponent.Entity.Orientation = partSettings.Orientation;

            this.Nearest<PhysicsSpaceComponent>().Space.Add(entityComponent.Entity);
            AddComponent(entityComponent);

            m_PreTransform = new PreTransformComponent();
            AddComponent(m_PreTransform);

            AddComponent(new UpdateableComponent(OnUpdate));

            entityComponent.Entity.CollisionInformation.Events.InitialCollisionDetected += InitialCollisionDetected;
        }

        void InitialCollisionDetected(BEPUphysics.Collidables.MobileCollidables.EntityCollidable sender, BEPUphysics.Collidables.Collidable other, BEPUphysics.NarrowPhaseSystems.Pairs.CollidablePairHandler pair)
        {
            CollideableTag t = other.Tag as CollideableTag;
            // This runs on each new contact with the player; a later dock sets the same material
            // and true again.
            if (t != null && t.IsPlayer)
            {
                SetGlowingColor();
                // Nothing here clears the flag; it only ever becomes true.
                this.Nearest<GameStateComponent>().ReceptorDocked = true;
            }
        }

        void OnUpdate(GameTime gameTime)
        {
            float time = (float)gameTime.TotalGameTime.TotalSeconds;

            // At t = 0 both scales are 1, and each axis ranges from 0.95 to 1.05. Because X and Z
            // use different frequencies, the two axes drift apart over time.
            float pulseX = (float)(Math.Sin(time * 3) * 0.05f) + 1;
            float pulseZ = (float)(Math.Sin(time * 5) * 0.05f) + 1;

            m_PreTransform.World = Matrix.CreateScale(new Vector3(pulseX, 1, pulseZ));
        }

        /// <summary>
        /// The material goes on whichever model component the constructor added, chosen by the same
        /// debug flag.
        /// </summary>
        void SetGlowingColor()
        {
            if (!DebugSettings.DisableInstancing)
            {
                this.Find<InstancedModelComponent>().Material = this.Nearest<MaterialSetComponent>()["ReceptorGlowing"];
            }
            else
            {
                this.Find<ModelComponent>().Material = this.Nearest<MaterialSetComponent>()["ReceptorGlowing"];
            }
        }
    }
}
