/*
 * Shows a story screen with a nearly opaque dark backdrop, an orange "The Story" title, white
 * story text and an OK hint. The screen manager fades it over 0.25 seconds each way and passes
 * each step to OnTransitionChanged, which fades the title, story text and backdrop. Once the popup
 * is on top and nearly faded in, A, Start, Enter or Space closes it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Microbial
{
    public class StoryPopup : GameObject
    {
        private GameScreenComponent m_Screen;
        private TextComponent m_Text;
        private TextComponent m_StoryText;
        private SpriteComponent m_PopupBackground;

        private ButtonText m_ButtonText;

        public StoryPopup(ScreenManager screenManager)
            : base("StoryPopup")
        {
            screenManager.InactiveScreens.Add(this);

            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.25f;
            m_Screen.TransitionOffTime = 0.25f;
            // PausePopup sets this to true; this popup is not preserved when removed.
            m_Screen.PreserveOnRemoval = false;
            m_Screen.OnTransitionChanged = OnTransitionChanged;
            AddComponent(m_Screen);

            AddComponent(new InputHandlerComponent(HandleInput));
            AddComponent(new UpdateableComponent(OnUpdate));

            m_PopupBackground = new SpriteComponent();
            m_PopupBackground.Alpha = 1.0f;
            m_PopupBackground.Position = new Vector2(0.5f, 0.5f);
            m_PopupBackground.Size = new Vector2(1f, 1f);
            m_PopupBackground.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");
            // A tint alpha of 0.9 makes this backdrop darker than the pause popup's 0.8.
            m_PopupBackground.Tint = new Vector4(0, 0, 0, 0.9f);
            AddComponent(m_PopupBackground);

            m_Text = new TextComponent();
            m_Text.Color = Color.DarkOrange;
            m_Text.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/MenuFont");
            m_Text.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_Text.IsShadowed = false;
            m_Text.Position = new Vector2(0.5f, 0.2f);
            m_Text.Size = 0.1f;
            m_Text.TextBuilder.Append("The Story");
            m_Text.WrapText(40);
            AddComponent(m_Text);

            m_StoryText = new TextComponent();
            m_StoryText.Color = Color.White;
            m_StoryText.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/MenuFont");
            m_StoryText.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_StoryText.IsShadowed = false;
            // Placed at 0.35 on the vertical axis, between the title at 0.2 and the hint at 0.6.
            m_StoryText.Position = new Vector2(0.5f, 0.35f);
            m_StoryText.Size = 0.06f;
            m_StoryText.TextBuilder.Append("You're a white blood cell. Neat. Your host has a tumor though. Find your way through the body and wipe it out.");
            m_StoryText.WrapText(40);
            AddComponent(m_StoryText);

            m_ButtonText = new ButtonText(this);
            m_ButtonText.Position = new Vector2(0.5f, 0.6f);
            m_ButtonText.IsShadowed = false;
            m_ButtonText.TextFont = GetContentManager().Load<SpriteFont>("Content/Fonts/HintText");
            m_ButtonText.SetNaturalSize();
            m_ButtonText.SetText("{A} OK");
        }
        private void OnUpdate(GameTime gameTime)
        {
        }
        private void HandleInput(InputContext inputContext)
        {
            // Input waits until the popup is on top and its transition position reaches 0.9, so
            // presses during most of the fade-in are ignored.
            if (!m_Screen.IsOnTop || m_Screen.TransitionPosition < 0.9f)
            {
                return;
            }
            // Gamepad checks apply only to the primary player, while Enter and Space are read
            // without a player. Each check needs a single press, so a held key fires once.
            if (inputContext.IsSinglePress(Buttons.A, Game.PrimaryPlayer) || inputContext.IsSinglePress(Buttons.Start, Game.PrimaryPlayer) ||
                inputContext.IsSinglePress(Keys.Enter) || inputContext.IsSinglePress(Keys.Space))
            {
                Game.ScreenManager.TransitionPopupOff(this);
            }
        }
        /// <summary>
        /// Alpha follows transitionPosition directly; the button hint text is not faded here.
        /// </summary>
        private void OnTransitionChanged(float transitionPosition)
        {
            m_Text.Alpha = transitionPosition;
            m_StoryText.Alpha = transitionPosition;
            m_PopupBackground.Alpha = transitionPosition;
        }
    }
}
