/*
 * Builds a polyp piece drawn with an open or a closed mesh, chosen once from the part settings,
 * with a sphere body in the nearest physics space. Each update copies a pulsation transform from
 * the nearest game state into this polyp's pre-transform, so every polyp shows that same shared
 * transform. On its first update, the polyp looks among its siblings for a PlayerCell and caches
 * that body. It then adds a NoBroadPhase rule between the two bodies, which keeps them from
 * forming a collision pair.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Microbial.GameObjects
{
    class OrgPolyp : GameObject
    {
        /// <summary>
        /// Both meshes are loaded up front, but only the one picked from IsOpen is assigned here.
        /// </summary>
        Model m_ClosedModel;
        Model m_OpenModel;

        /// <summary>
        /// Only one of these two is created, depending on DebugSettings.DisableInstancing. Code
        /// that touches them must test the same flag.
        /// </summary>
        InstancedModelComponent m_InstancedModelComponent;
        ModelComponent m_ModelComponent;

        BEPUphysics.Entities.Prefabs.Sphere m_Entity;
        /// <summary>
        /// This stays null until an update finds the player sibling, and is cached after that.
        /// </summary>
        BEPUphysics.Entities.Entity m_PlayerEntity;

        PreTransformComponent m_PreTransform;

        public OrgPolyp(PartSettings partSettings, GameObject parent)
            : base("OrgPolyp", parent)
        {
            if (!DebugSettings.DisableInstancing)
            {
                m_InstancedModelComponent = new InstancedModelComponent();
                m_InstancedModelComponent.Material = this.Nearest<MaterialSetComponent>()["OrgPolyp"];
                AddComponent(m_InstancedModelComponent);
            }
            else
            {
                m_ModelComponent = new ModelComponent();
                m_ModelComponent.Material = this.Nearest<MaterialSetComponent>()["OrgPolyp"];
                AddComponent(m_ModelComponent);
            }

            m_OpenModel = this.GetContentManager().Load<Model>("Content/Models/PolypOpen");
            m_ClosedModel = this.GetContentManager().Load<Model>("Content/Models/PolypClosed");

            Model usedModel;
            if (partSettings.IsOpen)
            {
                usedModel = m_OpenModel;
            }
            else
            {
                usedModel = m_ClosedModel;
            }

            // The same flag as above is tested, so the model goes to the component that was
            // actually created.
            if (!DebugSettings.DisableInstancing)
            {
                m_InstancedModelComponent.Model = usedModel;
            }
            else
            {
                m_ModelComponent.Model = usedModel;
            }

            EntityComponent entityComponent = new EntityComponent();
            entityComponent.Entity = new BEPUphysics.Entities.Prefabs.Sphere(partSettings.Position, 0.5f);
            // A typed reference is kept so that OnUpdate can reach the sphere's collision rules.
            m_Entity = (BEPUphysics.Entities.Prefabs.Sphere)entityComponent.Entity;
            entityComponent.Entity.Orientation = partSettings.Orientation;

            this.Nearest<PhysicsSpaceComponent>().Space.Add(entityComponent.Entity);
            AddComponent(entityComponent);

            AddComponent(new UpdateableComponent(OnUpdate));

            // This starts as a default transform and is overwritten on every update.
            m_PreTransform = new PreTransformComponent();
            AddComponent(m_PreTransform);

            entityComponent.Entity.CollisionInformation.Events.InitialCollisionDetected += InitialCollisionDetected;
        }

        void InitialCollisionDetected(BEPUphysics.Collidables.MobileCollidables.EntityCollidable sender, BEPUphysics.Collidables.Collidable other, BEPUphysics.NarrowPhaseSystems.Pairs.CollidablePairHandler pair)
        {
        }

        void OnUpdate(GameTime gameTime)
        {
            GameStateComponent gameState = this.Nearest<GameStateComponent>();
            
            // Every polyp reads one shared transform, so they pulse in unison rather than each
            // keeping its own phase.
            m_PreTransform.World = gameState.PolypPulsationTransform;

            // This block runs only while no player body is cached; later updates skip it.
            if (m_PlayerEntity == null)
            {
                // Grab the player cell's entity from among the siblings.
                for (int i = 0; i < Parent.Children.Count; i++)
                {
                    if (Parent.Children[i].GetType() == typeof(PlayerCell))
                    {
                        m_PlayerEntity = Parent.Children[i].Find<EntityComponent>().Entity;
                        break;
                    }
                }

                // The rule is keyed by the player's collision rules. With NoBroadPhase, the broad
                // phase creates no pair for these two bodies, so they neither collide nor raise
                // collision events with each other.
                m_Entity.CollisionInformation.CollisionRules.Specific.Add(
                    m_PlayerEntity.CollisionInformation.CollisionRules, BEPUphysics.CollisionRuleManagement.CollisionRule.NoBroadPhase);
            }
        }
    }
}
