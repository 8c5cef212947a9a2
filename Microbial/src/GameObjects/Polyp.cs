/*
 * A level part that switches between an open model and a closed model whenever the shared game
 * state's PolypToggleState flips. The constructor picks an instanced or a plain model component
 * according to DebugSettings.DisableInstancing. It takes the starting model from
 * PartSettings.IsOpen and adds a physics sphere of radius 0.5. Each update copies the shared
 * pulsation transform into the pre-transform and swaps the model when the toggle changes. It then
 * refreshes the tint or material and sets the sphere's collision rule, so that only a closed polyp
 * takes part in collisions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Entities.Prefabs;


namespace Microbial.GameObjects {
	class Polyp : GameObject {
		Model m_ClosedModel;
		Model m_OpenModel;
		InstancedModelComponent m_InstancedModelComponent;
		ModelComponent m_ModelComponent;
		Sphere m_Entity;
		/// <summary>
		/// The last PolypToggleState this polyp has seen; comparing it on each update means one
		/// change in state causes one model swap.
		/// </summary>
		bool m_LastToggleState;
		/// <summary>
		/// Both tints are read once at construction and are used only on the instanced path.
		/// </summary>
		Vector4 m_OpenTint;
		Vector4 m_ClosedTint;
		PreTransformComponent m_PreTransform;

		public Polyp(PartSettings partSettings, GameObject parent)
			: base("Polyp", parent) {

			m_OpenTint = Nearest<MaterialSetComponent>()["PolypOpen"].GetTint();
			m_ClosedTint = Nearest<MaterialSetComponent>()["Polyp"].GetTint();

			// Only one of the two model component fields is assigned here; later code tests the
			// same flag to decide which one to use.
			if (!DebugSettings.DisableInstancing) {
				m_InstancedModelComponent = new InstancedModelComponent();
				m_InstancedModelComponent.Material = Nearest<MaterialSetComponent>()["Polyp"];
				AddComponent(m_InstancedModelComponent);
			} else {
				m_ModelComponent = new ModelComponent();
				m_ModelComponent.Material = Nearest<MaterialSetComponent>()["Polyp"];
				AddComponent(m_ModelComponent);
			}

			m_OpenModel = GetContentManager().Load<Model>("Content/Models/PolypOpen");
			m_ClosedModel = GetContentManager().Load<Model>("Content/Models/PolypClosed");
			Model initialModel;
			if (partSettings.IsOpen) {
				initialModel = m_OpenModel;
			} else {
				initialModel = m_ClosedModel;
			}

			if (!DebugSettings.DisableInstancing) {
				m_InstancedModelComponent.Model = initialModel;
			} else {
				m_ModelComponent.Model = initialModel;
			}
			UpdateTint();

			EntityComponent entityComponent = new EntityComponent();
			entityComponent.Entity = new Sphere(partSettings.Position, 0.5f);
			m_Entity = (Sphere)entityComponent.Entity;
			entityComponent.Entity.Orientation = partSettings.Orientation;
			Nearest<PhysicsSpaceComponent>().Space.Add(entityComponent.Entity);
			AddComponent(entityComponent);

			m_PreTransform = new PreTransformComponent();
			AddComponent(m_PreTransform);
			
			// Seeded from the current state, so a polyp created after earlier toggles does not
			// flip on its first update.
			m_LastToggleState = Nearest<GameStateComponent>().PolypToggleState;

			AddComponent(new UpdateableComponent(OnUpdate));
		}

		void InitialCollisionDetected(BEPUphysics.Collidables.MobileCollidables.EntityCollidable sender, BEPUphysics.Collidables.Collidable other, BEPUphysics.NarrowPhaseSystems.Pairs.CollidablePairHandler pair) {
		}

		void OnUpdate(GameTime gameTime) {
			GameStateComponent gsc = Nearest<GameStateComponent>();
			m_PreTransform.World = gsc.PolypPulsationTransform;
			// The swap is relative to the current model, not to IsOpen: a polyp built open becomes
			// closed on the first flip, and open again on the next.
			if (m_LastToggleState != Nearest<GameStateComponent>().PolypToggleState) {
				m_LastToggleState = !m_LastToggleState;
				if (!DebugSettings.DisableInstancing) {
					if (m_InstancedModelComponent.Model == m_ClosedModel)
						m_InstancedModelComponent.Model = m_OpenModel;
					else
						m_InstancedModelComponent.Model = m_ClosedModel;
				} else {
					if (m_ModelComponent.Model == m_ClosedModel)
						m_ModelComponent.Model = m_OpenModel;
					else
						m_ModelComponent.Model = m_ClosedModel;
				}
				UpdateTint();
			}

			// A closed polyp uses Normal collision, while an open one gets NoBroadPhase, which
			// keeps its sphere out of broad-phase pairing so no contacts are generated with it.
			if ((!DebugSettings.DisableInstancing && m_InstancedModelComponent.Model == m_ClosedModel) ||
				(DebugSettings.DisableInstancing && m_ModelComponent.Model == m_ClosedModel))
				m_Entity.CollisionInformation.CollisionRules.Personal = CollisionRule.Normal;
			else
				m_Entity.CollisionInformation.CollisionRules.Personal = CollisionRule.NoBroadPhase;
		}

		/// <summary>
		/// On the instanced path only the per-instance tint changes, because instances share one
		/// material; the plain path swaps the whole material instead.
		/// </summary>
		void UpdateTint() {
			if (!DebugSettings.DisableInstancing) {
				if (m_InstancedModelComponent.Model == m_ClosedModel)
					m_InstancedModelComponent.InstanceTint = m_ClosedTint;
				else
					m_InstancedModelComponent.InstanceTint = m_OpenTint;
			} else {
				if (m_ModelComponent.Model == m_ClosedModel)
					m_ModelComponent.Material = Nearest<MaterialSetComponent>()["Polyp"];
				else
					m_ModelComponent.Material = Nearest<MaterialSetComponent>()["PolypOpen"];
			}
		}
	}
}
