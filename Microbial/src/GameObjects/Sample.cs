/*
 * Creates a small red ball from a sphere model with the nearest material set's "Red" material,
 * plus a sphere entity of radius 0.25 and mass 1. The entity is added to the nearest physics space
 * at the part's position and orientation.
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
    internal class Sample : GameObject
    {
        public Sample(PartSettings partSettings, GameObject parent)
            : base("Ball", parent)
        {
            var modelComponent = new ModelComponent();
            modelComponent.Model = GetContentManager().Load<Model>(@"Content/Models/UnitSphere");
            modelComponent.Material = Nearest<MaterialSetComponent>()["Red"];

            var entityComponent = new EntityComponent();
            entityComponent.Entity = new Sphere(partSettings.Position, 0.25f, 1f);
            entityComponent.Entity.Orientation = partSettings.Orientation;
            Nearest<PhysicsSpaceComponent>().Space.Add(entityComponent.Entity);

            AddComponent(modelComponent);
            AddComponent(entityComponent);
            // The model is scaled by 0.25, the same figure as the physics radius, so the drawn
            // sphere matches the collision shape if the model has a radius of 1.
            AddComponent(new PreTransformComponent(Matrix.CreateScale(0.25f)));
        }
    }
}
