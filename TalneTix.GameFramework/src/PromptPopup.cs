using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A message over a dimmed screen with a line of button hints. It waits in InactiveScreens
    /// until shown with ScreenManager.TransitionPopupOn; Enter or A confirms, Escape or B cancels.
    /// </summary>
    public class PromptPopup : GameObject
    {
        #region Declarations
        public Action OnConfirm { get; set; }
        public Action OnCancel { get; set; }

        private GameScreenComponent m_Screen;
        private SpriteComponent m_Background;
        private TextComponent m_Text;
        private ButtonText m_ButtonText;

        /// <summary>
        /// Setting a font resizes its text to the font's natural size.
        /// </summary>
        public SpriteFont Font
        {
            get
            {
                return m_Text.Font;
            }
            set
            {
                m_Text.Font = value;
                m_Text.SetNaturalSize( Game.GraphicsDevice );
            }
        }

        public SpriteFont ButtonsFont
        {
            get
            {
                return m_ButtonText.TextFont;
            }
            set
            {
                m_ButtonText.TextFont = value;
                m_ButtonText.SetNaturalSize( );
                // The rebuilt pieces start opaque; they take the popup's current fade.
                m_ButtonText.Alpha = m_Text.Alpha;
            }
        }
        #endregion

        #region Constructor
        public PromptPopup( ScreenManager screenManager, string message, Action onConfirm, Action onCancel, string buttonsText )
            : base( "PromptPopup" )
        {
            screenManager.InactiveScreens.Add( this );
            OnConfirm = onConfirm;
            OnCancel = onCancel;

            m_Screen = new GameScreenComponent( );
            m_Screen.TransitionOnTime = 0.2f;
            m_Screen.TransitionOffTime = 0.2f;
            m_Screen.OnTransitionChanged = OnTransitionChanged;
            AddComponent( m_Screen );

            AddComponent( new InputHandlerComponent( HandleInput ) );

            m_Background = new SpriteComponent( );
            m_Background.Texture = GetContentManager( ).Load<Texture2D>( "GameFrameworkContent/Textures/1PixelBlack" );
            m_Background.Tint = new Vector4( 0, 0, 0, 0.8f );
            AddComponent( m_Background );

            m_Text = new TextComponent( );
            m_Text.Font = GetContentManager( ).Load<SpriteFont>( "GameFrameworkContent/Fonts/DebugFont" );
            m_Text.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_Text.IsShadowed = true;
            m_Text.Position = new Vector2( 0.5f, 0.35f );
            m_Text.TextBuilder.Append( message );
            m_Text.WrapText( 30 );
            AddComponent( m_Text );

            m_ButtonText = new ButtonText( this );
            m_ButtonText.Position = new Vector2( 0.5f, 0.55f );
            m_ButtonText.SetText( buttonsText );

            // Starts faded out, matching the transition position of 0.
            OnTransitionChanged( 0 );
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Input waits until the popup is on top and fully shown, so the press that opened it
        /// does not also answer it.
        /// </summary>
        private void HandleInput( InputContext inputContext )
        {
            if( !m_Screen.IsOnTop || m_Screen.TransitionPosition < 1 )
            {
                return;
            }

            if( inputContext.IsSinglePress( Keys.Enter ) || inputContext.IsSinglePress( Buttons.A, Game.PrimaryPlayer ) )
            {
                OnConfirm( );
            }
            else if( inputContext.IsSinglePress( Keys.Escape ) || inputContext.IsSinglePress( Buttons.B, Game.PrimaryPlayer ) )
            {
                OnCancel( );
            }
        }

        private void OnTransitionChanged( float transitionPosition )
        {
            m_Background.Alpha = transitionPosition;
            m_Text.Alpha = transitionPosition;
            m_ButtonText.Alpha = transitionPosition;
        }
        #endregion
    }
}
