namespace Microbial.GameObjects
{
    using BEPUphysics.CollisionShapes.ConvexShapes;
    using BEPUphysics.Collidables;
    using BEPUphysics.Collidables.MobileCollidables;
    using BEPUphysics.Entities.Prefabs;
    using BEPUphysics.NarrowPhaseSystems.Pairs;
    using BEPUphysics.Entities;
    using TalneTix.GameFramework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    using System;

    public class TumorCell : GameObject
    {
        /// <summary>
        /// Larger than the virus impulse, but the tumor is 2.0 mass, so each push changes speed by
        /// about 0.05.
        /// </summary>
        private const float MOVEMENT_IMPULSE = 0.1f;
        private const float RANDOM_MOVEMENT_CHANGE_INTERVAL = 1.0f;
        private Sphere m_CellSphere;
        private PlayerCell m_PlayerCell;
        /// <summary>
        /// A random phase from 0 to 10 so neighbouring tumors do not pulse in step.
        /// </summary>
        private float m_PulseOffset;
        private float m_RandomMovementCounter;
        private Vector3 m_RandomVector = Vector3.Zero;
        /// <summary>
        /// Kept so the pulse can rewrite the draw scale each frame.
        /// </summary>
        private PreTransformComponent m_PreTransform;

        /// <summary>
        /// constructor
        /// </summary>
        public TumorCell(PartSettings partSettings, GameObject parent)
            : base("TumorCell", parent)
        {
            if (!DebugSettings.DisableInstancing)
            {
                var model = new InstancedModelComponent();
                model.Model = GetContentManager().Load<Model>("Content/Models/SeekerVirus");
                model.Material = Nearest<MaterialSetComponent>()["TumorCell"];
                AddComponent(model);
            }
            else
            {
                var model = new ModelComponent();
                model.Model = GetContentManager().Load<Model>("Content/Models/SeekerVirus");
                model.Material = Nearest<MaterialSetComponent>()["TumorCell"];
                AddComponent(model);
            }

            // Draws the virus model 1.5 times larger, matching a 0.75 radius sphere against the
            // virus's 0.5.
            m_PreTransform = new PreTransformComponent(Matrix.CreateScale(1.5f));
            AddComponent(m_PreTransform);

            m_PulseOffset = RandomUtilities.Between(0.0f, 10.0f);

            // create the physical entity for the cell (a sphere)
            m_CellSphere = new Sphere(partSettings.Position, 0.75f, 2.0f);
            m_CellSphere.Orientation = partSettings.Orientation;
            // move linear velocity toward 0 over time
            m_CellSphere.LinearDamping = 0.6f;
            // move angular velocity toward 0 over time
            m_CellSphere.AngularDamping = 0.3f;
            m_CellSphere.AngularVelocity = new Vector3(1, 1, 1);
            // create a collidable tag that tells the physics engine to do certain things when this entity is hit
            m_CellSphere.CollisionInformation.Tag = new CollideableTag() { IsTumor = true, Owner = this };

            // this method tells the physics engine to handle an entity from now on
            Nearest<PhysicsSpaceComponent>().Space.Add(m_CellSphere);

            // create a component to tell this object about the physical entity that exists in the physics engine
            var sphere = new EntityComponent();
            sphere.Entity = m_CellSphere;
            AddComponent(sphere);

            // create a slider joint using the plane reference as the base, and the new cell as the mover
            var plane = Nearest<PlaneReferenceComponent>().ReferenceEntity;
            var joint = new BEPUphysics.Constraints.SolverGroups.PlaneSliderJoint(plane, sphere.Entity, plane.Position, Vector3.UnitY, Vector3.UnitX, Vector3.UnitZ, sphere.Entity.Position);
            // add the new slider joint
            Nearest<PhysicsSpaceComponent>().Space.Add(joint);

            // handle update logic when updated
            AddComponent(new UpdateableComponent(OnUpdate));

            // tell the object what to do when its sphere collides with another sphere
            m_CellSphere.CollisionInformation.Events.InitialCollisionDetected += this.InitialCollisionDetected;
        }

        /// <summary>
        /// Splits in twain
        /// </summary>
        public void Split()
        {
            // Each offset component lies in -1 to 1, so the new cell starts within 1.42 of this
            // one in X and Z.
            Vector3 offset = new Vector3(RandomUtilities.Between(-1.0f, 1.0f), 0.0f, RandomUtilities.Between(-1.0f, 1.0f));
            new TumorCell(new PartSettings("") { Position = m_CellSphere.Position + offset }, Parent);
            Nearest<SoundBankComponent>().Play("TumorMultiply");
        }

        void InitialCollisionDetected(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {
            GameStateComponent gameState = Nearest<GameStateComponent>();
            if (gameState.ReceptorDocked)
                return;

            // check what we hit
            CollideableTag collideableTag = other.Tag as CollideableTag;
            // if it was the player and we haven't already killed the player, then kill the player
            if (collideableTag != null && collideableTag.IsPlayer && !gameState.PlayerKilled)
            {
                Nearest<SoundBankComponent>().Play("VirusAttack");
                gameState.PlayerKilled = true;
                Nearest<ParticleBankComponent>()["PlayerCellBurst"].Do(((EntityCollidable)other).Entity.Position);
                // The player is the one touched, so a tumor split since its last update still finds it.
                m_PlayerCell = (PlayerCell)collideableTag.Owner;
                Nearest<PhysicsSpaceComponent>().Space.Remove(m_PlayerCell.Find<EntityComponent>().Entity);
                m_PlayerCell.Parent.Remove(m_PlayerCell);
            }
        }

        void OnUpdate(GameTime gameTime)
        {
            // A tumor removed by a virus may still receive one update; with no parent there is no
            // state or siblings to use.
            if (Parent == null)
                return;

            GameStateComponent gameState = Nearest<GameStateComponent>();
            float time = (float)gameTime.TotalGameTime.TotalSeconds;
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Only the first tumor updated since the flag was cleared advances the shared timer,
            // so the colony splits once per period, not once per tumor.
            if (!gameState.TumorMultiplicationHandled)
            {
                gameState.TumorMultiplyTimer += elapsedTime;
                if (gameState.TumorMultiplyTimer > gameState.TumorMultiplyPeriod)
                {
                    Split();
                    // Each split shortens the period by 17 percent down to 0.3 seconds; from 2.0
                    // it goes 1.66, 1.38, 1.14 and so on.
                    gameState.TumorMultiplyPeriod *= 0.83f;
                    gameState.TumorMultiplyPeriod = MathHelper.Max(gameState.TumorMultiplyPeriod, 0.3f);
                    gameState.TumorMultiplyTimer = 0.0f;
                    // The timer restarts at up to half a period early or late, so splits do not
                    // fall at a steady rhythm.
                    gameState.TumorMultiplyTimer += RandomUtilities.Between(-0.5f, 0.5f) * gameState.TumorMultiplyPeriod;
                }
                gameState.TumorMultiplicationHandled = true;
            }

            // find the player cell in the list of our siblings if we don't have a reference to it yet
            if (m_PlayerCell == null)
            {
                for (int i = 0; i < Parent.Children.Count; i++)
                {
                    if (Parent.Children[i].GetType() == typeof(PlayerCell))
                    {
                        m_PlayerCell = Parent.Children[i] as PlayerCell;
                        break;
                    }
                }
            }

            // pulse tumor cell fatter and skinnier
            float pulseX = (float)Math.Sin(time * 3.0f + m_PulseOffset) * 0.05f + 1.0f;
            float pulseZ = (float)Math.Sin(time * 5.0f + m_PulseOffset) * 0.05f + 1.0f;
            // X and Z scales wobble between 0.95 and 1.05 at different rates on top of the fixed
            // 1.5.
            m_PreTransform.World = Matrix.CreateScale(1.5f)  * Matrix.CreateScale(new Vector3(pulseX, 1.0f, pulseZ));

            // create an impulse toward the center
            Vector3 impulseVector = -m_CellSphere.Position;
            impulseVector.Normalize();
            if (float.IsNaN(impulseVector.X))
                impulseVector = Vector3.Zero;

            // update random movement
            m_RandomMovementCounter += elapsedTime;
            // A new random drift is chosen once per second and held between changes.
            if (m_RandomMovementCounter > RANDOM_MOVEMENT_CHANGE_INTERVAL)
            {
                m_RandomMovementCounter = 0.0f;
                // Drift is only ever positive in X and Z, from 0 to 0.25 each, added to the unit
                // vector toward the centre.
                m_RandomVector.X = RandomUtilities.Between(0.0f, 0.25f);
                m_RandomVector.Z = RandomUtilities.Between(0.0f, 0.25f);
            }
            impulseVector += m_RandomVector;
            
            m_CellSphere.ApplyImpulse(m_CellSphere.Position, impulseVector * MOVEMENT_IMPULSE);
        }
    }
}
