/*
 * Builds a pickup protein drawn with the RedProtein mesh under the YellowProtein material, with a
 * radius-0.5 sphere body in the nearest physics space. When a player-tagged collidable first
 * touches it, the protein flips the game state's PolypToggleState and plays a pickup sound. It
 * then takes its body out of the space and detaches itself from its parent.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Microbial.GameObjects
{
    class YellowProtein : GameObject
    {
        public YellowProtein(PartSettings partSettings, GameObject parent)
            : base("YellowProtein", parent)
        {
            // The debug flag picks an instanced or a plain model component, and both get the same
            // mesh and material.
            if (!DebugSettings.DisableInstancing)
            {
                InstancedModelComponent model = new InstancedModelComponent();
                model.Model = this.GetContentManager().Load<Model>("Content/Models/RedProtein");
                model.Material = this.Nearest<MaterialSetComponent>()["YellowProtein"];
                AddComponent(model);
            }
            else
            {
                ModelComponent model = new ModelComponent();
                model.Model = this.GetContentManager().Load<Model>("Content/Models/RedProtein");
                model.Material = this.Nearest<MaterialSetComponent>()["YellowProtein"];
                AddComponent(model);
            }

            EntityComponent entityComponent = new EntityComponent();
            entityComponent.Entity = new BEPUphysics.Entities.Prefabs.Sphere(partSettings.Position, 0.5f);
            entityComponent.Entity.Orientation = partSettings.Orientation;

            this.Nearest<PhysicsSpaceComponent>().Space.Add(entityComponent.Entity);
            AddComponent(entityComponent);

            entityComponent.Entity.CollisionInformation.Events.InitialCollisionDetected += InitialCollisionDetected;
        }

        void InitialCollisionDetected(BEPUphysics.Collidables.MobileCollidables.EntityCollidable sender, BEPUphysics.Collidables.Collidable other, BEPUphysics.NarrowPhaseSystems.Pairs.CollidablePairHandler pair)
        {
            CollideableTag t = other.Tag as CollideableTag;
            // The Parent check keeps the pickup from running when the protein has no parent.
            if (t != null && t.IsPlayer && Parent != null)
            {
                GameStateComponent gameState = this.Nearest<GameStateComponent>();
                // Each pickup inverts the flag instead of setting it. For example, false becomes
                // true after one pickup, and a second pickup restores false.
                gameState.PolypToggleState = !gameState.PolypToggleState;
                this.Nearest<SoundBankComponent>().Play("ProteinPickup");
                // The body leaves the physics space before the object is detached, so no further
                // contacts reach this handler.
                this.Nearest<PhysicsSpaceComponent>().Space.Remove(this.Find<EntityComponent>().Entity);
                Parent.Remove(this);
            }
        }
    }
}
