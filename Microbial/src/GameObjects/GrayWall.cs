/*
 * Builds one pulsing wall from part settings. A model with the "GrayWall" material is drawn
 * instanced unless a debug flag disables instancing. A 1×1×2 physics box is placed at the part's
 * position and orientation and added to the nearest physics space. Each update, only the
 * pre-transform matrix is rescaled to animate the model. The box's dimensions stay as built here.
 */
using System;
using BEPUphysics.Constraints.SingleEntity;
using BEPUphysics.Constraints.TwoEntity;
using BEPUphysics.Constraints.TwoEntity.Joints;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Microbial.GameObjects
{
    class GrayWall : GameObject
    {
        private PreTransformComponent m_PreTransform;
        /// <summary>
        /// Random phase, so that neighbouring walls do not pulse in step.
        /// </summary>
        private float m_PulseOffset;

        public GrayWall (PartSettings partSettings, GameObject parent)
            : base("GrayWall", parent)
        {
            // Model
            if (!DebugSettings.DisableInstancing)
            {
                InstancedModelComponent modelComponent = new InstancedModelComponent();
                modelComponent.Model = GetContentManager().Load<Model>("Content/Models/RedWall1");
                modelComponent.Material = Nearest<MaterialSetComponent>()["GrayWall"];
                AddComponent(modelComponent);
            }
            else
            {
                ModelComponent modelComponent = new ModelComponent();
                modelComponent.Model = GetContentManager().Load<Model>("Content/Models/RedWall1");
                modelComponent.Material = Nearest<MaterialSetComponent>()["GrayWall"];
                AddComponent(modelComponent);
            }

            // Entity
            EntityComponent entComponent = new EntityComponent();
            entComponent.Entity = new Box(partSettings.Position, 1, 1, 2);
            entComponent.Entity.Orientation = partSettings.Orientation;
            // Registering the box with the physics space found through Nearest is what lets other
            // bodies collide with the wall.
            Nearest<PhysicsSpaceComponent>().Space.Add(entComponent.Entity);
            AddComponent(entComponent);

            // Pre Transform
            m_PreTransform = new PreTransformComponent(Matrix.Identity);
            AddComponent(m_PreTransform);

            AddComponent(new UpdateableComponent(OnUpdate));

            // The offset is added to the sine argument, so values from 0 to 10 cover more than one
            // full cycle of both waves.
            m_PulseOffset = RandomUtilities.Between(0f, 10f);
        }

        private void OnUpdate(GameTime gameTime)
        {
            float time = (float)gameTime.TotalGameTime.TotalSeconds;
            // The sine lies in -1..1, so x stays within 0.95..1.05. With time 0 and offset 0, x is
            // exactly 1. The x wave repeats about every 2.09 s (2π/3) and the z wave about every
            // 1.26 s (2π/5), so the two axes drift apart.
            float x = (float)Math.Sin(time * 3 + m_PulseOffset) * 0.05f + 1f;
            float z = (float)Math.Sin(time * 5 + m_PulseOffset) * 0.05f + 1f;
            m_PreTransform.World = Matrix.CreateScale(new Vector3(x, 1, z));
        }
    }
}
