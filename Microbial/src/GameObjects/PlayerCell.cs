/*
 * Builds the player's cell: a model with a pulsing pre-transform, a physics sphere of radius 1 and
 * mass 1 added to the nearest physics space, and a plane slider joint that holds it in the XZ
 * playfield. Each input pass turns held directions into fixed impulses on the sphere and drives
 * the movement sound volume and bubble particles. Each update animates the scale and picks the
 * material from the shared game state. The GameStateComponent fetched at the end of the
 * constructor is read by both handlers, and hard first contacts play a wall sound.
 */
using System;
using BEPUphysics;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.Constraints.SolverGroups;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Microbial.GameObjects
{
    /// <summary>
    /// Player cell.
    /// </summary>
    class PlayerCell : GameObject
    {
        /// <summary>
        /// This impulse is applied once per held direction on each input pass. Holding two
        /// perpendicular directions gives a combined push of about 0.283, since sqrt(0.2² + 0.2²) ≈
        /// 0.283.
        /// </summary>
        private const float             MOVEMENT_IMPULSE = 0.2f;

        private Sphere                  m_CellSphere;
        private GameStateComponent      m_GameState;
        private PreTransformComponent   m_PreTransform;

        public PlayerCell( PartSettings partSettings, GameObject parent ) : 
            base( "PlayerCell", parent )
        {
            // Model.
            ModelComponent model = new ModelComponent();
            model.Model = GetContentManager().Load<Model>( "Content/Models/PlayerCell" );
            model.Material = Nearest<MaterialSetComponent>()[ "PlayerCell" ];
            AddComponent( model );

            // Pretransform component for animation.
            m_PreTransform = new PreTransformComponent( Matrix.Identity );
            AddComponent( m_PreTransform );

            // Sphere definition.
            m_CellSphere = new Sphere( partSettings.Position, 1f, mass: 1f );
            
            m_CellSphere.Orientation = partSettings.Orientation;
            m_CellSphere.LinearDamping = 0.6f;
            m_CellSphere.AngularDamping = 0.6f;
            // The tag flags this collidable as the player and carries a back-reference to this
            // object for any code that reads the collision information.
            m_CellSphere.CollisionInformation.Tag = new CollideableTag() { IsPlayer = true, Owner = this };
            // The sphere goes into the same space as the joint added below, which links it to the
            // reference entity.
            Nearest<PhysicsSpaceComponent>().Space.Add( m_CellSphere );

            // Entity component.
            EntityComponent entity = new EntityComponent();
            entity.Entity = m_CellSphere;
            AddComponent( entity );

            // Ball-in-plane contraints keep the player cell in the XZ playfield.
            Entity referenceEntity = Nearest<PlaneReferenceComponent>().ReferenceEntity;
            // The plane passes through the reference entity's position with a UnitY normal, and
            // the slider axes are X and Z, anchored at the sphere's starting position. The sphere
            // can therefore travel in X and Z while its Y stays on the plane.
            PlaneSliderJoint ballInPlane = new PlaneSliderJoint( referenceEntity,
                entity.Entity, referenceEntity.Position, Vector3.UnitY,
                Vector3.UnitX, Vector3.UnitZ, entity.Entity.Position );
            Nearest<PhysicsSpaceComponent>().Space.Add( ballInPlane );

            // Handle input.
            AddComponent( new InputHandlerComponent( HandleInput ) );
            AddComponent( new UpdateableComponent( OnUpdate ) );

            // Hook movement noise on collision.
            m_CellSphere.CollisionInformation.Events.InitialCollisionDetected +=
                InitialCollisionDetected;

            // The game state is only read from the input, update and collision handlers, so it is
            // fetched here once and kept.
            m_GameState = Nearest<GameStateComponent>();
        }

        private void InitialCollisionDetected( EntityCollidable sender, Collidable other,
            BEPUphysics.NarrowPhaseSystems.Pairs.CollidablePairHandler pair )
        {
            // Only the first contact of the pair is checked. A normal force at or below 0.05 is
            // treated as a graze and stays silent.
            if ( pair.Contacts[ 0 ].NormalForce > 0.05f )
            {
                Nearest<SoundBankComponent>().Play( "WallCollision" );
            }
        }

        private void HandleInput( InputContext inputContext )
        {
            // Do nothing if we're in debug camera mode.
            if ( Game.RenderManager.ActiveCamera.GetType() == typeof( DebugCamera ) )
            {
                return;
            }

            bool providedImpulse = false;
            // rollDirection collects the opposite of each pushed direction, so bubbles trail
            // behind the motion. For example, W alone gives -Forward = (0,0,1), and W+D gives
            // (-1,0,1). The sum is not normalized, so diagonal bubbles spawn about 0.64 away
            // instead of 0.45.
            Vector3 rollDirection = Vector3.Zero;

            // Compute impulses.
            if ( inputContext.IsDown( Keys.W ) || inputContext.IsDown( Keys.Up ) ||
                inputContext.IsDown( Buttons.LeftThumbstickUp, Game.PrimaryPlayer ) ||
                inputContext.IsDown( Buttons.DPadUp, Game.PrimaryPlayer ) )
            {
                // The impulse is applied at the sphere's position, which is its center, so it adds
                // linear momentum without spinning it.
                m_CellSphere.ApplyImpulse( m_CellSphere.Position, Vector3.Forward * 
                    MOVEMENT_IMPULSE );
                rollDirection -= Vector3.Forward;
                providedImpulse = true;
            }

            if ( inputContext.IsDown( Keys.A ) || inputContext.IsDown( Keys.Left ) ||
                inputContext.IsDown( Buttons.LeftThumbstickLeft, Game.PrimaryPlayer ) ||
                inputContext.IsDown( Buttons.DPadLeft, Game.PrimaryPlayer ) )
            {
                m_CellSphere.ApplyImpulse( m_CellSphere.Position, Vector3.Left * MOVEMENT_IMPULSE );
                rollDirection -= Vector3.Left;
                providedImpulse = true;
            }

            if ( inputContext.IsDown( Keys.S ) || inputContext.IsDown( Keys.Down ) ||
                inputContext.IsDown( Buttons.LeftThumbstickDown, Game.PrimaryPlayer ) ||
                inputContext.IsDown( Buttons.DPadDown, Game.PrimaryPlayer ) )
            {
                m_CellSphere.ApplyImpulse( m_CellSphere.Position, Vector3.Backward * 
                    MOVEMENT_IMPULSE );
                rollDirection -= Vector3.Backward;
                providedImpulse = true;
            }

            if ( inputContext.IsDown( Keys.D ) || inputContext.IsDown( Keys.Right ) ||
                inputContext.IsDown( Buttons.LeftThumbstickRight, Game.PrimaryPlayer ) ||
                inputContext.IsDown( Buttons.DPadRight, Game.PrimaryPlayer ) )
            {
                m_CellSphere.ApplyImpulse( m_CellSphere.Position, Vector3.Right * MOVEMENT_IMPULSE );
                rollDirection -= Vector3.Right;
                providedImpulse = true;
            }

            // Flutter bubbles.
            if ( providedImpulse && m_GameState.PlayerKilled == false && 
                m_GameState.ReceptorDocked == false )
            {
                Nearest<SoundBankComponent>().SetVolume( "MovementNoise", 
                    m_GameState.MovementSoundVolume );

                // Each bubble spawns 0.45 along rollDirection and 1 unit above the center, and
                // moves at rollDirection times 5.
                Nearest<ParticleBankComponent>()[ "MovementBubble" ].Do( 
                    m_CellSphere.Position + rollDirection * 0.45f + new Vector3( 0, 1f, 0 ),
                    rollDirection * 5f );
            }
            else
            {
                Nearest<SoundBankComponent>().SetVolume( "MovementNoise", 0 );
            }
        }

        private void OnUpdate( GameTime gameTime )
        {
            // A cell with no parent skips animation and material changes.
            if (Parent == null)
            {
                return;
            }
            // Pulsing animation.
            float phase = ( float )gameTime.TotalGameTime.TotalSeconds;
            // The scale oscillates between 0.965 and 1.035. With sin(12t), one pulse lasts 2π/12 ≈
            // 0.52 seconds.
            float movementScale = ( float )Math.Sin( phase * 12f ) * 0.035f + 1;
            m_PreTransform.World = Matrix.CreateScale( movementScale );

            // The material is reassigned every frame, so it follows RedProteins as soon as the
            // count changes.
            if ( m_GameState.RedProteins > 0 )
            {
                SetRedColor();
            }
            else
            {
                SetNormalColor();
            }

            // Is the player magnetized by the receptor?
            if ( m_GameState.ReceptorDocked )
            {
                // This runs after the red/normal choice, so glowing wins while docked. Becoming
                // kinematic and zeroing the velocity stop the cell in place; this is repeated
                // every frame while ReceptorDocked stays true.
                SetGlowingColor();
                m_CellSphere.BecomeKinematic();
                m_CellSphere.LinearVelocity = Vector3.Zero;
            }
        }

        /// <summary>
        /// Find returns the ModelComponent added in the constructor. These three setters differ
        /// only in the material key they look up.
        /// </summary>
        private void SetNormalColor()
        {
            Find<ModelComponent>().Material = Nearest<MaterialSetComponent>()[ "PlayerCell" ];
        }

        private void SetRedColor()
        {
            Find<ModelComponent>().Material = Nearest<MaterialSetComponent>()[ "PlayerCellRed" ];
        }

        private void SetGlowingColor()
        {
            Find<ModelComponent>().Material = Nearest<MaterialSetComponent>()[ "PlayerCellGlowing" ];
        }
    }
}
