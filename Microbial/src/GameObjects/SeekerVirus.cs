namespace Microbial.GameObjects
{
    using BEPUphysics.CollisionShapes.ConvexShapes;
    using BEPUphysics.Collidables.MobileCollidables;
    using BEPUphysics.Collidables;
    using BEPUphysics.Entities.Prefabs;
    using BEPUphysics.NarrowPhaseSystems.Pairs;
    using BEPUphysics.Entities;
    using TalneTix.GameFramework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    using System;

    /// <summary>
    /// A virus that seeks the player
    /// </summary>
    class SeekerVirus : GameObject
    {
        /// <summary>
        /// Size of the impulse applied every update toward the player, before damping; with a mass
        /// of 0.5 each push changes speed by about 0.12 units.
        /// </summary>
        private const float MOVEMENT_IMPULSE = 0.06f;
        private Sphere m_CellSphere;
        private PlayerCell m_PlayerCell;

        /// <summary>
        /// constructor
        /// </summary>
        public SeekerVirus(PartSettings partSettings, GameObject parent)
            : base("SeekerVirus", parent)
        {
            // Both branches load the same model and material and differ only in the component that
            // draws it.
            if (!DebugSettings.DisableInstancing)
            {
                var model = new InstancedModelComponent();
                model.Model = GetContentManager().Load<Model>("Content/Models/SeekerVirus");
                model.Material = Nearest<MaterialSetComponent>()["SeekerVirus"];
                AddComponent(model);
            }
            else
            {
                var model = new ModelComponent();
                model.Model = GetContentManager().Load<Model>("Content/Models/SeekerVirus");
                model.Material = Nearest<MaterialSetComponent>()["SeekerVirus"];
                AddComponent(model);
            }

            // create the physical entity for the cell (a sphere)
            m_CellSphere = new Sphere(partSettings.Position, 0.5f, 0.5f);
            // Orientation and position come from the part settings, so spawned viruses built from
            // a bare PartSettings keep its defaults.
            m_CellSphere.Orientation = partSettings.Orientation;
            // move linear velocity toward 0 over time
            m_CellSphere.LinearDamping = 0.6f;
            // move angular velocity toward 0 over time
            m_CellSphere.AngularDamping = 0.3f;
            // A starting spin so the virus tumbles from the first frame; angular damping then
            // slows it.
            m_CellSphere.AngularVelocity = new Vector3(1, 1, 1);
            // create a collidable tag that tells the physics engine to do certain things when this entity is hit
            m_CellSphere.CollisionInformation.Tag = new CollideableTag() { IsVirus = true };

            // this method tells the physics engine to handle an entity from now on
            Nearest<PhysicsSpaceComponent>().Space.Add(m_CellSphere);

            // create a component to tell this object about the physical entity that exists in the physics engine
            var sphere = new EntityComponent();
            sphere.Entity = m_CellSphere;
            AddComponent(sphere);

            // create a slider joint using the plane reference as the base, and the new cell as the mover
            var plane = Nearest<PlaneReferenceComponent>().ReferenceEntity;
            // Pins the sphere to a plane with normal UnitY through the reference entity, so
            // impulses only move it in X and Z and the Y component of the seek vector has no
            // effect.
            var joint = new BEPUphysics.Constraints.SolverGroups.PlaneSliderJoint(plane, sphere.Entity, plane.Position, Vector3.UnitY, Vector3.UnitX, Vector3.UnitZ, sphere.Entity.Position);
            // add the new slider joint
            Nearest<PhysicsSpaceComponent>().Space.Add(joint);

            // handle update logic when updated
            AddComponent(new UpdateableComponent(OnUpdate));

            // tell the object what to do when its sphere collides with another sphere
            m_CellSphere.CollisionInformation.Events.InitialCollisionDetected += this.InitialCollisionDetected;
        }

        /// <summary>
        /// Runs only when a new contact pair starts, not on every frame of contact, so one touch
        /// kills or destroys once.
        /// </summary>
        void InitialCollisionDetected(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {
            GameStateComponent gameState = Nearest<GameStateComponent>();
            // Once the receptor has docked the level is over, and collisions no longer kill
            // anything.
            if (gameState.ReceptorDocked)
                return;

            // check what we hit
            CollideableTag collideableTag = other.Tag as CollideableTag;
            // if it was the player and we haven't already killed the player, then kill the player
            if (collideableTag != null && collideableTag.IsPlayer && !gameState.PlayerKilled)
            {
                Nearest<SoundBankComponent>().Play("VirusAttack");
                gameState.PlayerKilled = true;
                // The burst is raised 0.3 above the player's centre so it shows above the field
                // surface.
                Nearest<ParticleBankComponent>()["VirusBurst"].Do(((EntityCollidable)other).Entity.Position + new Vector3(0.0f, 0.3f, 0.0f));

                // The player is the one touched, so a virus made since its last update still finds it.
                m_PlayerCell = (PlayerCell)collideableTag.Owner;
                // The position is read before the player's entity leaves the space, because the
                // new viruses are placed around it.
                var position = m_PlayerCell.Find<EntityComponent>().Entity.Position;

                // The entity is removed from the physics space as well as the object tree, or the
                // invisible sphere would keep colliding.
                Nearest<PhysicsSpaceComponent>().Space.Remove(m_PlayerCell.Find<EntityComponent>().Entity);
                m_PlayerCell.Parent.Remove(m_PlayerCell);

                // spawn some viruses
                new SeekerVirus(new PartSettings("") { Position = position + new Vector3(0.0f, 0.0f, -0.5f) }, Parent);
                // The three viruses sit about 0.5 to 0.57 from the dead player's centre, in a
                // triangle, so their 0.5 radius spheres start apart.
                new SeekerVirus(new PartSettings("") { Position = position + new Vector3(-0.4f, 0.0f, 0.4f) }, Parent);
                new SeekerVirus(new PartSettings("") { Position = position + new Vector3(0.4f, 0.0f, 0.4f) }, Parent);
            }
            else if (collideableTag != null && collideableTag.IsTumor && collideableTag.Owner.Parent != null)
            {
                // The Parent check excludes a tumor already removed by an earlier collision in the
                // same step, so it is not removed twice.
                Nearest<SoundBankComponent>().Play("VirusAttack");
                var tumorCell = collideableTag.Owner as TumorCell;
                Vector3 position = tumorCell.Find<EntityComponent>().Entity.Position;

                Nearest<PhysicsSpaceComponent>().Space.Remove(tumorCell.Find<EntityComponent>().Entity);
                tumorCell.Parent.Remove(tumorCell);
                Nearest<ParticleBankComponent>()["VirusBurst"].Do(((EntityCollidable)other).Entity.Position + new Vector3(0.0f, 0.55f, 0.0f));

                // sometimes spawn a virus when the tumor is destroyed
                if (RandomUtilities.Between(0.0f, 1.0f) < 0.3f)
                    new SeekerVirus(new PartSettings("") { Position = position + new Vector3(0.0f, 0.0f, 0.0f) }, Parent);

                // try to find any tumorcells left, if none found then spawn in a receptor after a short delay
                bool foundTumorCell = false;
                // Scans only this virus's siblings; a tumor is counted by type, so any TumorCell
                // still in the list stops the receptor.
                for (int i = 0; i < this.Parent.Children.Count; i++)
                {
                    TumorCell aTumorCell = Parent.Children[i] as TumorCell;
                    if (aTumorCell != null)
                    {
                        foundTumorCell = true;
                        break;
                    }
                }
                if (!foundTumorCell)
                {
                    // The timer is parented to this level, so the receptor spawns 1.5 seconds
                    // later in the same level, at the field centre.
                    var eventTimer = new EventTimer(Parent);
                    eventTimer.At(1.5f, new System.Action(() =>
                    {
                        new Receptor(new PartSettings("") { Position = Vector3.Zero }, Parent);
                        Nearest<SoundBankComponent>().Play("ReceptorSpawn");
                    }));
                    eventTimer.Start();
                }
            }
        }

        void OnUpdate(GameTime gameTime)
        {
            GameStateComponent gameState = Nearest<GameStateComponent>();
            if (gameState.ReceptorDocked)
                return;

            // find the player cell in the list of our siblings if we don't have a reference to it yet
            if (m_PlayerCell == null)
            {
                for (int i = 0; i < Parent.Children.Count; i++)
                {
                    // An exact type match, so a subclass of PlayerCell would not be found.
                    if (Parent.Children[i].GetType() == typeof(PlayerCell))
                    {
                        m_PlayerCell = Parent.Children[i] as PlayerCell;
                        break;
                    }
                }
            }

            // Stays null while no player sibling exists, and then the virus drifts on damping
            // alone.
            if (m_PlayerCell != null)
            {
                // create an impulse toward the player
                Vector3 impulseVector = m_PlayerCell.Find<EntityComponent>().Entity.Position - m_CellSphere.Position;
                impulseVector.Normalize();
                // Normalizing a zero vector gives NaN when the virus sits exactly on the player; a
                // zero impulse is used instead.
                if (float.IsNaN(impulseVector.X))
                    impulseVector = Vector3.Zero;
                m_CellSphere.ApplyImpulse(m_CellSphere.Position, impulseVector * MOVEMENT_IMPULSE);
            }
        }
    }
}
