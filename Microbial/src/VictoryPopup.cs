/*
 * A victory popup screen: it registers itself with the screen manager's inactive screens, then
 * builds a dark full-screen backdrop, a heading, a story paragraph and a button hint. All three
 * drawn parts fade with the screen's transition. Once the popup is fully on top, a confirm press
 * resets the level to 1, removes the popup and moves on to a new title screen.
 */
namespace Microbial
{
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    using TalneTix.GameFramework;
    using Microbial.GameObjects;

    /// <summary>
    /// victory popup
    /// </summary>
    public class VictoryPopup : GameObject
    {
        private GameScreenComponent m_Screen;
        private TextComponent m_Text;
        private TextComponent m_StoryText;
        private SpriteComponent m_PopupBackground;
        private ButtonText m_ButtonText;

        /// <summary>
        /// constructor
        /// </summary>
        public VictoryPopup(ScreenManager screenManager)
            : base("VictoryPopup")
        {
            screenManager.InactiveScreens.Add(this);

            // The fade in lasts 1 second and the fade out 0.25 seconds; each change in transition
            // position is passed to OnTransitionChanged, which sets the alphas.
            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 1.0f;
            m_Screen.TransitionOffTime = 0.25f;
            m_Screen.PreserveOnRemoval = false;
            m_Screen.OnTransitionChanged = OnTransitionChanged;
            AddComponent(m_Screen);

            AddComponent(new InputHandlerComponent(HandleInput));

            AddComponent(new UpdateableComponent(OnUpdate));

            m_PopupBackground = new SpriteComponent();
            // This alpha is overwritten by OnTransitionChanged as soon as the transition moves;
            // the tint's 0.9 alpha keeps the black backdrop slightly see-through.
            m_PopupBackground.Alpha = 1.0f;
            m_PopupBackground.Position = new Vector2(0.5f, 0.5f);
            m_PopupBackground.Size = new Vector2(1.0f, 1.0f);
            m_PopupBackground.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");
            m_PopupBackground.Tint = new Vector4(0.0f, 0.0f, 0.0f, 0.9f);
            AddComponent(m_PopupBackground);

            m_Text = new TextComponent();
            m_Text.Color = Color.DarkOrange;
            m_Text.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/MenuFont");
            m_Text.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_Text.IsShadowed = false;
            m_Text.Position = new Vector2(0.5f, 0.2f);
            m_Text.Size = 0.1f;
            m_Text.TextBuilder.Append("Victory!");
            m_Text.WrapText(40);
            AddComponent(m_Text);

            m_StoryText = new TextComponent();
            m_StoryText.Color = Color.White;
            m_StoryText.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/MenuFont");
            m_StoryText.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_StoryText.IsShadowed = false;
            m_StoryText.Position = new Vector2(0.5f, 0.35f);
            m_StoryText.Size = 0.06f;
            m_StoryText.TextBuilder.Append("You've eradicated the tumor and your host is safe! You can now return to your pleasant floaty white blood cell life.");
            m_StoryText.WrapText(40);
            AddComponent(m_StoryText);

            // The button hint is built with this popup as its parent instead of going through
            // AddComponent.
            m_ButtonText = new ButtonText(this);
            m_ButtonText.Position = new Vector2(0.5f, 0.7f);
            m_ButtonText.IsShadowed = false;
            m_ButtonText.TextFont = GetContentManager().Load<SpriteFont>("Content/Fonts/HintText");
            m_ButtonText.SetNaturalSize();
            m_ButtonText.SetText("{A} Cool");
        }

        private void OnUpdate(GameTime gameTime)
        {
        }

        private void HandleInput(InputContext inputContext)
        {
            // Input is ignored unless this screen is on top and at least 90% transitioned on, so a
            // press made during most of the one-second fade in does nothing.
            if (!m_Screen.IsOnTop || m_Screen.TransitionPosition < 0.9f)
                return;

            // A or Start on the primary player's gamepad confirms, as do Enter and Space on the
            // keyboard; single presses keep a held button from confirming again.
            if (inputContext.IsSinglePress(Buttons.A, Game.PrimaryPlayer) || inputContext.IsSinglePress(Buttons.Start, Game.PrimaryPlayer) || inputContext.IsSinglePress(Keys.Enter) || inputContext.IsSinglePress(Keys.Space))
            {
                // The level goes back to 1 before the popup is removed and the title screen is
                // requested.
                Nearest<GameStateComponent>().CurrentLevel = 1;
                Game.ScreenManager.TransitionPopupOff(this);
                Game.ScreenManager.TransitionTo(new TitleScreen(Game.ScreenManager));
            }
        }

        private void OnTransitionChanged(float transitionPosition)
        {
            // The heading, story text and backdrop share one alpha, so they fade in and out
            // together.
            m_Text.Alpha = transitionPosition;
            m_StoryText.Alpha = transitionPosition;
            m_PopupBackground.Alpha = transitionPosition;
        }
    }
}
