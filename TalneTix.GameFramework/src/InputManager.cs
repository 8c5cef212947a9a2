using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Keeps this frame's and last frame's keyboard and gamepad states. Thumbstick directions and
    /// triggers count as pressed buttons once they pass StickToButtonCustomThreshold.
    /// </summary>
    public class InputManager
    {
        #region Declarations
        public float StickToButtonCustomThreshold;
        public KeyboardState CurrentKeyboardState;
        public KeyboardState PreviousKeyboardState;
        public GamePadState[] CurrentGamePadStates;
        public GamePadState[] PreviousGamePadStates;
        #endregion

        #region Constructor
        public InputManager( )
        {
            StickToButtonCustomThreshold = 0.5f;
            CurrentGamePadStates = new GamePadState[4];
            PreviousGamePadStates = new GamePadState[4];
        }
        #endregion

        #region Public Functions
        public void Update( )
        {
            PreviousKeyboardState = CurrentKeyboardState;
            CurrentKeyboardState = Keyboard.GetState( );

            for( int i = 0; i < 4; i++ )
            {
                PreviousGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState( (PlayerIndex)i );
            }
        }

        public bool IsButtonDown( GamePadState state, Buttons button )
        {
            float threshold = StickToButtonCustomThreshold;

            switch( button )
            {
                case Buttons.LeftThumbstickUp:
                    return state.ThumbSticks.Left.Y > threshold;
                case Buttons.LeftThumbstickDown:
                    return state.ThumbSticks.Left.Y < -threshold;
                case Buttons.LeftThumbstickLeft:
                    return state.ThumbSticks.Left.X < -threshold;
                case Buttons.LeftThumbstickRight:
                    return state.ThumbSticks.Left.X > threshold;
                case Buttons.RightThumbstickUp:
                    return state.ThumbSticks.Right.Y > threshold;
                case Buttons.RightThumbstickDown:
                    return state.ThumbSticks.Right.Y < -threshold;
                case Buttons.RightThumbstickLeft:
                    return state.ThumbSticks.Right.X < -threshold;
                case Buttons.RightThumbstickRight:
                    return state.ThumbSticks.Right.X > threshold;
                case Buttons.LeftTrigger:
                    return state.Triggers.Left > threshold;
                case Buttons.RightTrigger:
                    return state.Triggers.Right > threshold;
                default:
                    return state.IsButtonDown( button );
            }
        }
        #endregion
    }
}
