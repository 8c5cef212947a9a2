using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The frame's input as handlers see it. A single press is down this frame and up the last
    /// one. Without a player index, any of the four gamepads counts.
    /// </summary>
    public class InputContext
    {
        #region Declarations
        private InputManager m_InputManager;
        #endregion

        #region Constructor
        public InputContext( InputManager inputManager )
        {
            m_InputManager = inputManager;
        }
        #endregion

        #region Public Functions
        public bool IsDown( Keys key )
        {
            return m_InputManager.CurrentKeyboardState.IsKeyDown( key );
        }

        public bool IsSinglePress( Keys key )
        {
            return m_InputManager.CurrentKeyboardState.IsKeyDown( key ) &&
                m_InputManager.PreviousKeyboardState.IsKeyUp( key );
        }

        public bool IsDown( Buttons button, PlayerIndex? player )
        {
            for( int i = 0; i < 4; i++ )
            {
                if( ( player == null || (int)player.Value == i ) &&
                    m_InputManager.IsButtonDown( m_InputManager.CurrentGamePadStates[i], button ) )
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsSinglePress( Buttons button, PlayerIndex? player = null )
        {
            for( int i = 0; i < 4; i++ )
            {
                if( ( player == null || (int)player.Value == i ) && IsPadSinglePress( button, i ) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The first gamepad that has just pressed the button, or null when none has.
        /// </summary>
        public PlayerIndex? WhosPressing( Buttons button )
        {
            for( int i = 0; i < 4; i++ )
            {
                if( IsPadSinglePress( button, i ) )
                {
                    return (PlayerIndex)i;
                }
            }

            return null;
        }
        #endregion

        #region Private Functions
        private bool IsPadSinglePress( Buttons button, int padIndex )
        {
            return m_InputManager.IsButtonDown( m_InputManager.CurrentGamePadStates[padIndex], button ) &&
                !m_InputManager.IsButtonDown( m_InputManager.PreviousGamePadStates[padIndex], button );
        }
        #endregion
    }
}
