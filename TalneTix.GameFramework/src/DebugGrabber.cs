using System.Collections.Generic;
using BEPUphysics.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// While active, the left mouse button picks the physics entity under the cursor and drags it
    /// across the horizontal plane at its height; releasing the button lets it go.
    /// </summary>
    public class DebugGrabber : GameObject
    {
        #region Declarations
        private const float PICK_RADIUS = 1f;
        private const float DRAG_STIFFNESS = 10f;

        private bool m_IsActive;
        private Entity m_Grabbed;
        #endregion

        #region Properties
        public bool IsActive
        {
            get { return m_IsActive; }
            set
            {
                m_IsActive = value;

                if( !value )
                {
                    Release( );
                }
            }
        }
        #endregion

        #region Constructor
        public DebugGrabber( GameObject parent ) : base( "DebugGrabber", parent )
        {
            AddComponent( new UpdateableComponent( OnUpdate ) );
        }
        #endregion

        #region Private Functions
        private void OnUpdate( GameTime gameTime )
        {
            if( !m_IsActive || Mouse.GetState( ).LeftButton == ButtonState.Released )
            {
                Release( );
                return;
            }

            Ray ray = GetMouseRay( );

            if( m_Grabbed == null )
            {
                m_Grabbed = Pick( ray );
                return;
            }

            // Pull the entity toward the point under the cursor at its own height.
            Vector3 position = m_Grabbed.Position;
            float? distance = ray.Intersects( new Plane( Vector3.Up, -position.Y ) );

            if( distance != null )
            {
                Vector3 target = ray.Position + ray.Direction * distance.Value;
                m_Grabbed.LinearVelocity = ( target - position ) * DRAG_STIFFNESS;
            }
        }

        /// <summary>
        /// The nearest entity in the scene whose position lies within PICK_RADIUS of the ray.
        /// </summary>
        private Entity Pick( Ray ray )
        {
            Entity nearest = null;
            float nearestDistance = float.MaxValue;
            List<FrameworkComponent> entities = Game.Locator.GetComponents( typeof( EntityComponent ) );

            for( int i = 0; i < entities.Count; i++ )
            {
                Entity entity = ( (EntityComponent)entities[i] ).Entity;
                float? distance = ray.Intersects( new BoundingSphere( entity.Position, PICK_RADIUS ) );

                if( distance != null && distance.Value < nearestDistance )
                {
                    nearest = entity;
                    nearestDistance = distance.Value;
                }
            }

            return nearest;
        }

        private Ray GetMouseRay( )
        {
            CameraComponent camera = Game.RenderManager.ActiveCamera.Find<CameraComponent>( );
            MouseState mouse = Mouse.GetState( );
            Vector3 near = Game.GraphicsDevice.Viewport.Unproject( new Vector3( mouse.X, mouse.Y, 0 ),
                camera.Projection, camera.View, Matrix.Identity );
            Vector3 far = Game.GraphicsDevice.Viewport.Unproject( new Vector3( mouse.X, mouse.Y, 1 ),
                camera.Projection, camera.View, Matrix.Identity );

            return new Ray( near, Vector3.Normalize( far - near ) );
        }

        private void Release( )
        {
            if( m_Grabbed != null )
            {
                m_Grabbed.LinearVelocity = Vector3.Zero;
                m_Grabbed = null;
            }
        }
        #endregion
    }
}
