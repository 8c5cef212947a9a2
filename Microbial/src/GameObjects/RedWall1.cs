/*
 * Builds a red wall block that draws a pulsing model and fills a 1×1×2 physics box, and that
 * dissolves when the player touches it while holding a red protein. The constructor picks an
 * instanced or a plain model component, adds the box to the nearest physics space and hooks the
 * collision event. OnUpdate then rescales the model every frame through the pre-transform. A
 * collision that succeeds spends one protein, plays a sound and a particle burst, and removes the
 * box from the space before detaching the object from its parent.
 */
using BEPUphysics;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.BroadPhaseSystems;
using BEPUphysics.Materials;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Microbial.GameObjects
{
    internal class RedWall1 : GameObject
    {
        PreTransformComponent m_PreTransform;

        float m_PulseOffset;

        public RedWall1(PartSettings partSettings, GameObject parent)
            : base("RedWall1", parent)
        {
            if (!DebugSettings.DisableInstancing)
            {
                var modelComponent = new InstancedModelComponent();
                modelComponent.Model = GetContentManager().Load<Model>(@"Content/Models/RedWall1");
                modelComponent.Material = Nearest<MaterialSetComponent>()["RedWall"];
                AddComponent(modelComponent);
            }
            else
            {
                var modelComponent = new ModelComponent();
                modelComponent.Model = GetContentManager().Load<Model>(@"Content/Models/RedWall1");
                modelComponent.Material = Nearest<MaterialSetComponent>()["RedWall"];
                AddComponent(modelComponent);
            }

            var entityComponent = new EntityComponent();
            // The box is created with sizes 1, 1 and 2 along its local axes, and the part's
            // orientation is applied afterwards so the box turns with the placed part.
            entityComponent.Entity = new Box(partSettings.Position, 1, 1, 2); 
            entityComponent.Entity.Orientation = partSettings.Orientation; 
            Nearest<PhysicsSpaceComponent>().Space.Add(entityComponent.Entity);
            AddComponent(entityComponent);

            // Starts as identity; OnUpdate overwrites it each frame with the squash-and-stretch
            // scale.
            m_PreTransform = new PreTransformComponent(Matrix.Identity);
            AddComponent(m_PreTransform);

            entityComponent.Entity.CollisionInformation.Events.InitialCollisionDetected += InitialCollisionDetected;

            AddComponent(new UpdateableComponent(OnUpdate));

            // A random phase between 0 and 10 keeps neighbouring walls from pulsing in step.
            m_PulseOffset = RandomUtilities.Between(0, 10);
        }

        private void InitialCollisionDetected(BEPUphysics.Collidables.MobileCollidables.EntityCollidable sender, BEPUphysics.Collidables.Collidable other, CollidablePairHandler pair)
        {
            CollideableTag tag = other.BroadPhaseEntry.Tag as CollideableTag;
            // A parent is required here because the handler removes this object from it.
            if (tag != null && tag.IsPlayer && Parent != null)
            {
                var gameState = Nearest<GameStateComponent>();
                // With no protein, nothing is consumed and the box stays solid.
                if (gameState.RedProteins > 0)
                {
                    gameState.RedProteins -= 1;
                    Nearest<SoundBankComponent>().Play("ProteinDissolve");
                    Nearest<ParticleBankComponent>()["RedWallBurst"].Do(sender.Entity.Position + new Vector3(0f, 1.6f, 0f));
                    // The entity leaves the physics space before the object is detached, so the
                    // box stops colliding once the wall is gone.
                    Nearest<PhysicsSpaceComponent>().Space.Remove(Find<EntityComponent>().Entity);
                    Parent.Remove(this);
                }
            }
        }

        private void OnUpdate(GameTime gameTime)
        {
            float totalSeconds = (float)gameTime.TotalGameTime.TotalSeconds;

            // Two sines at 3 and 5 radians per second scale X and Z between 0.95 and 1.05, while Y
            // stays at 1; for example, sin = 1 gives 1 + 0.05 = 1.05.
            var squashAndStretchFactor = ((float)System.Math.Sin(totalSeconds * 3f + m_PulseOffset) * 0.05f) + 1f;
            var squashAndStretchFactor2 = ((float)System.Math.Sin(totalSeconds * 5f + m_PulseOffset) * 0.05f) + 1f;

            m_PreTransform.World = Matrix.CreateScale(new Vector3(squashAndStretchFactor, 1f, squashAndStretchFactor2));
        }
    }
}
