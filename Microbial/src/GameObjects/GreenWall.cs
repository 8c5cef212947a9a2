/*
 * Builds a wall piece that draws a model, owns a box physics body in the nearest physics space,
 * and pulses its drawn scale every update. The constructor creates the pre-transform that OnUpdate
 * writes the pulse into each frame. When a virus-tagged collidable first touches the body, the
 * wall plays a sound and emits a particle burst. It then takes its body out of the space and
 * detaches itself from its parent.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Microbial.GameObjects
{
    class GreenWall : GameObject
    {
        PreTransformComponent m_PreTransform;

        float m_PulseOffset;

        public GreenWall(PartSettings partSettings, GameObject parent)
            : base("GreenWall", parent)
        {
            // The debug flag picks an instanced or a plain model component, and both get the same
            // mesh and material.
            if (!DebugSettings.DisableInstancing)
            {
                InstancedModelComponent model = new InstancedModelComponent();
                model.Model = this.GetContentManager().Load<Model>("Content/Models/RedWall1");
                model.Material = this.Nearest<MaterialSetComponent>()["GreenWall"];
                AddComponent(model);
            }
            else
            {
                ModelComponent model = new ModelComponent();
                model.Model = this.GetContentManager().Load<Model>("Content/Models/RedWall1");
                model.Material = this.Nearest<MaterialSetComponent>()["GreenWall"];
                AddComponent(model);
            }

                EntityComponent entityComponent = new EntityComponent();
            // The box is 1 by 1 by 2 units, centred on the part's position.
            entityComponent.Entity = new BEPUphysics.Entities.Prefabs.Box(partSettings.Position, 1, 1, 2);
            entityComponent.Entity.Orientation = partSettings.Orientation;

            // The body goes into the same space it is later removed from in the collision handler.
            this.Nearest<PhysicsSpaceComponent>().Space.Add(entityComponent.Entity);
            AddComponent(entityComponent);

            m_PreTransform = new PreTransformComponent(Matrix.Identity);
            AddComponent(m_PreTransform);

            entityComponent.Entity.CollisionInformation.Events.InitialCollisionDetected += InitialCollisionDetected;

            AddComponent(new UpdateableComponent(OnUpdate));

            // This phase is added inside both sines, so walls built at different times are out of
            // step rather than pulsing in lockstep.
            m_PulseOffset = RandomUtilities.Between(0, 10);
        }

        void InitialCollisionDetected(BEPUphysics.Collidables.MobileCollidables.EntityCollidable sender, BEPUphysics.Collidables.Collidable other, BEPUphysics.NarrowPhaseSystems.Pairs.CollidablePairHandler pair)
        {
            CollideableTag t = other.Tag as CollideableTag;
            // The Parent check keeps the removal from running when the wall has no parent.
            if (t != null && t.IsVirus && Parent != null)
            {
                this.Nearest<SoundBankComponent>().Play("ProteinDissolve");
                // The burst appears one unit above the wall body's position.
                this.Nearest<ParticleBankComponent>()["GreenWallBurst"].Do(sender.Entity.Position + new Vector3(0, 1, 0));
                // The body leaves the physics space before the object is detached, so the space
                // stops reporting contacts for it.
                this.Nearest<PhysicsSpaceComponent>().Space.Remove(this.Find<EntityComponent>().Entity);
                Parent.Remove(this);
            }
        }

        void OnUpdate(GameTime gameTime)
        {
            float time = (float)gameTime.TotalGameTime.TotalSeconds;

            // Each axis swings between 0.95 and 1.05. For example, with offset 0 at t = 0.5 s,
            // sin(1.5) ≈ 0.997 gives pulseX ≈ 1.05, while pulseZ uses sin(2.5) ≈ 0.598 to give ≈
            // 1.03.
            float pulseX = (float)(Math.Sin(time * 3 + m_PulseOffset) * 0.05f) + 1;
            float pulseZ = (float)(Math.Sin(time * 5 + m_PulseOffset) * 0.05f) + 1;

            // Y stays at 1, so only the footprint breathes and the height does not.
            m_PreTransform.World = Matrix.CreateScale(new Vector3(pulseX, 1.0f, pulseZ));
        }
    }
}
