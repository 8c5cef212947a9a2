/*
 * Builds a pause overlay screen with a dark translucent backdrop, a "Paused" title, a two-item
 * menu and a hint line. The screen manager fades it in and out over 0.15 seconds and reports each
 * step through OnTransitionChanged, which fades the title and backdrop. Continue, backing out of
 * the menu and the gamepad Start button all close the popup. Back to Menu closes it and moves to
 * the level select screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Microbial
{
    public class PausePopup : GameObject
    {
        private GameScreenComponent m_Screen;
        private TextComponent       m_Text;
        private SpriteComponent     m_PopupBackground;
        private ButtonText          m_ButtonText;

        private ListMenu m_Menu;

        public PausePopup(ScreenManager screenManager) : base("PausePopup")
        {
            screenManager.InactiveScreens.Add(this);
            
            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.15f;
            m_Screen.TransitionOffTime = 0.15f;
            // StoryPopup sets this to false instead.
            m_Screen.PreserveOnRemoval = true;
            m_Screen.OnTransitionChanged = OnTransitionChanged;
            AddComponent(m_Screen);

            AddComponent(new InputHandlerComponent(HandleInput));
            AddComponent(new UpdateableComponent(OnUpdate));

            m_PopupBackground = new SpriteComponent();
            m_PopupBackground.Alpha = 1.0f;
            m_PopupBackground.Position = new Vector2(0.5f, 0.5f);
            // Centered at (0.5, 0.5) with size (1, 1), in the same units as the other positions,
            // so the backdrop spans the whole area; the tint's 0.8 alpha makes it partly
            // transparent.
            m_PopupBackground.Size = new Vector2(1f, 1f);
            m_PopupBackground.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");
            m_PopupBackground.Tint = new Vector4(0, 0, 0, 0.8f);
            AddComponent(m_PopupBackground);

            m_Text = new TextComponent();
            m_Text.Color = Color.DarkOrange;
            m_Text.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/MenuFont");
            m_Text.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_Text.IsShadowed = false;
            m_Text.Position = new Vector2(0.5f, 0.2f);
            m_Text.Size = 0.1f;
            m_Text.TextBuilder.Append("Paused");
            m_Text.WrapText(40);
            AddComponent(m_Text);

            m_Menu = new ListMenu(this);
            m_Menu.Position = new Vector2(0.5f, 0.35f);
            // Backing out of the menu closes the popup, just as Continue does.
            m_Menu.OnMenuBack = () => {
                Game.ScreenManager.TransitionPopupOff(this);
            };
            m_Menu.OnItemChanged = () => {
                Nearest<SoundBankComponent>().Play("MenuMove");
            };

            SpriteFont menuFont = GetContentManager().Load<SpriteFont>("Content/Fonts/MenuFont");
            float size = 0.07f;

            SimpleMenuItem continueItem = new SimpleMenuItem(m_Menu, "Continue")
            {
                Font     = menuFont,
                FontSize = size
            };
            continueItem.OnClick = () => {
                Game.ScreenManager.TransitionPopupOff(this);
            };

            SimpleMenuItem backToMenuItem = new SimpleMenuItem(m_Menu, "Back to Menu")
            {
                Font = menuFont,
                FontSize = size
            };
            // Closes the popup first and then replaces the current screen with a new
            // LevelSelectScreen, so leaving the level also removes the pause overlay.
            backToMenuItem.OnClick = () => {
                Nearest<SoundBankComponent>().Play("ProteinDissolve");
                Game.ScreenManager.TransitionPopupOff(this);
                Game.ScreenManager.TransitionTo(new LevelSelectScreen(Game.ScreenManager));
            };

            // Shows the menu and refreshes each item's selected state, so the highlight matches
            // SelectedIndex from the start.
            m_Menu.Show();
            m_Menu.UpdateItemSelectedStates();

            m_ButtonText = new ButtonText(this);
            m_ButtonText.Position = new Vector2(0.5f, 0.55f);
            m_ButtonText.IsShadowed = false;
            m_ButtonText.TextFont = GetContentManager().Load<SpriteFont>("Content/Fonts/HintText");
            m_ButtonText.SetNaturalSize();
            m_ButtonText.SetText("Enter: Select    Esc: Cancel");
        }
        /// <summary>
        /// Moves the selection back to Continue, the first item added. As in the constructor, the
        /// highlight is refreshed after the index changes.
        /// </summary>
        public void MoveToFirstMenuItem()
        {
            m_Menu.SelectedIndex = 0;
            m_Menu.UpdateItemSelectedStates();
        }
        private void OnUpdate(GameTime gameTime)
        {
        }
        private void HandleInput(InputContext inputContext)
        {
            // Input is ignored while another screen sits above this one.
            if (!m_Screen.IsOnTop)
            {
                return;
            }
            // Only Start on the primary player's gamepad is checked here; a held button counts as
            // one press.
            if (inputContext.IsSinglePress(Buttons.Start, Game.PrimaryPlayer))
            {
                Game.ScreenManager.TransitionPopupOff(this);
            }
        }
        /// <summary>
        /// transitionPosition is used directly as alpha, so the title and backdrop fade together;
        /// the menu and hint text are not changed here.
        /// </summary>
        private void OnTransitionChanged(float transitionPosition)
        {
            m_Text.Alpha = transitionPosition;
            m_PopupBackground.Alpha = transitionPosition;
        }
    }
}
