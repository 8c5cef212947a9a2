/*
 * A collectible red protein made of a model (instanced or plain, according to
 * DebugSettings.DisableInstancing) and a physics sphere of radius 0.5. When the sphere first
 * touches a collidable tagged as the player, the game state's RedProteins count goes up by one and
 * a pickup sound plays. The object then takes its body out of the physics space and removes itself
 * from its parent.
 */
using System.Collections.Generic;
using BEPUphysics;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.Paths.PathFollowing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;


namespace Microbial.GameObjects {
	class RedProtein : GameObject {
		public RedProtein(PartSettings partSettings, GameObject parent)
			: base("RedProtein", parent) {
			
			if (!DebugSettings.DisableInstancing) {
				InstancedModelComponent model = new InstancedModelComponent();
				model.Model = GetContentManager().Load<Model>("Content/Models/RedProtein");
				model.Material = Nearest<MaterialSetComponent>()["RedProtein"];
				AddComponent(model);
			} else {
				ModelComponent model = new ModelComponent();
				model.Model = GetContentManager().Load<Model>("Content/Models/RedProtein");
				model.Material = Nearest<MaterialSetComponent>()["RedProtein"];
				AddComponent(model);
			}

			EntityComponent entityComponent = new EntityComponent();
			entityComponent.Entity = new Sphere(partSettings.Position, 0.5f);
			entityComponent.Entity.Orientation = partSettings.Orientation;
			Nearest<PhysicsSpaceComponent>().Space.Add(entityComponent.Entity);
			AddComponent(entityComponent);
			// The handler is attached after the entity has been added to the space and to this
			// object, because it later looks the entity up again through Find.
			entityComponent.Entity.CollisionInformation.Events.InitialCollisionDetected += new BEPUphysics.Collidables.Events.InitialCollisionDetectedEventHandler<EntityCollidable>(InitialCollisionDetected);
		}

		void InitialCollisionDetected(EntityCollidable sender, BEPUphysics.Collidables.Collidable other, BEPUphysics.NarrowPhaseSystems.Pairs.CollidablePairHandler pair) {
			// A collidable with no tag, or with a tag of another type, is ignored.
			CollideableTag tag = other.Tag as CollideableTag;
			if (tag != null) {
				// Parent must be non-null, because the object removes itself through it below.
				if (tag.IsPlayer && Parent != null) {
					Nearest<GameStateComponent>().RedProteins++;
					Nearest<SoundBankComponent>().Play("ProteinPickup");
					// The body is removed from the physics space first, so it takes part in no
					// further contacts once the object is detached from its parent.
					Nearest<PhysicsSpaceComponent>().Space.Remove(Find<EntityComponent>().Entity);
					Parent.Remove(this);
				}
			}
		}
	}
}
