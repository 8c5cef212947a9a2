using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A free-flying camera for looking around a scene. It does nothing until it is made the
    /// render manager's active camera; then W/S/A/D fly forward, back and sideways, Q/E down and
    /// up, and the arrow keys turn and tilt the view.
    /// </summary>
    public class DebugCamera : GameObject
    {
        #region Declarations
        private const float MOVE_SPEED = 0.3f;
        private const float TURN_SPEED = 0.03f;

        private CameraComponent m_Camera;
        private Vector3 m_Position;
        private float m_Yaw;
        private float m_Pitch;
        #endregion

        #region Constructor
        /// <summary>
        /// Starts 20 units up and 20 back from the origin, looking down at it.
        /// </summary>
        public DebugCamera( GameObject parent ) : base( "DebugCamera", parent )
        {
            m_Position = new Vector3( 0, 20, 20 );
            m_Pitch = -MathHelper.PiOver4;

            m_Camera = new CameraComponent( );
            m_Camera.Projection = Matrix.CreatePerspectiveFieldOfView( MathHelper.PiOver4, 16f / 9f, 0.01f, 100f );
            AddComponent( m_Camera );
            UpdateView( );

            AddComponent( new InputHandlerComponent( HandleInput ) );
        }
        #endregion

        #region Private Functions
        private void HandleInput( InputContext inputContext )
        {
            if( Game.RenderManager.ActiveCamera != this )
            {
                return;
            }

            if( inputContext.IsDown( Keys.Left ) ) m_Yaw += TURN_SPEED;
            if( inputContext.IsDown( Keys.Right ) ) m_Yaw -= TURN_SPEED;
            if( inputContext.IsDown( Keys.Up ) ) m_Pitch += TURN_SPEED;
            if( inputContext.IsDown( Keys.Down ) ) m_Pitch -= TURN_SPEED;
            m_Pitch = MathHelper.Clamp( m_Pitch, -1.5f, 1.5f );

            Matrix rotation = Matrix.CreateFromYawPitchRoll( m_Yaw, m_Pitch, 0 );
            Vector3 move = Vector3.Zero;
            if( inputContext.IsDown( Keys.W ) ) move += rotation.Forward;
            if( inputContext.IsDown( Keys.S ) ) move -= rotation.Forward;
            if( inputContext.IsDown( Keys.D ) ) move += rotation.Right;
            if( inputContext.IsDown( Keys.A ) ) move -= rotation.Right;
            if( inputContext.IsDown( Keys.E ) ) move += Vector3.Up;
            if( inputContext.IsDown( Keys.Q ) ) move -= Vector3.Up;
            m_Position += move * MOVE_SPEED;

            UpdateView( );
        }

        private void UpdateView( )
        {
            Matrix rotation = Matrix.CreateFromYawPitchRoll( m_Yaw, m_Pitch, 0 );
            m_Camera.View = Matrix.CreateLookAt( m_Position, m_Position + rotation.Forward, Vector3.Up );
            m_Camera.ViewInverse = Matrix.Invert( m_Camera.View );
        }
        #endregion
    }
}
