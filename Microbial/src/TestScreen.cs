/*
 * Holds a debug test screen, a sign-in prompt popup, and the tag type set on physics collidables.
 * The test screen shows a sample line containing button glyphs. It exits the game on Back or
 * Escape and rebuilds itself on F5, ignoring input until it is on top and fully transitioned on.
 * The popup closes itself on either confirm or cancel.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using TalneTix.GameFramework;
using Microbial.GameObjects;

namespace Microbial {
	public class TestScreen : GameObject {
		private GameScreenComponent m_Screen;
		private TextComponent m_Text;

		public TestScreen(ScreenManager screenManager)
			: base("TestScreen") {
			screenManager.Screens.Add(this);

			m_Screen = new GameScreenComponent();
			m_Screen.TransitionOnTime = 1f;
			m_Screen.TransitionOffTime = 1f;
			m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
			AddComponent(m_Screen);

			AddComponent(new InputHandlerComponent(HandleInput));
			AddComponent(new UpdateableComponent(OnUpdate));

			m_Text = new TextComponent(20);
			m_Text.Font = GetContentManager().Load<SpriteFont>("GameFrameworkContent/Fonts/DebugFont");
			m_Text.TextBuilder.Append("");
			m_Text.Position = new Vector2(0.5f, 0.5f);
			m_Text.HorizontalAlignment = TextHorizontalAlignment.Center;
			m_Text.Color = Color.Black;
			AddComponent(m_Text);

			ButtonText buttonText = new ButtonText(this);
			buttonText.TextSize = 0.05f;
			buttonText.Position = new Vector2(0.5f, 0.5f);
			buttonText.HorizontalAlignment = TextHorizontalAlignment.Center;
			buttonText.SetText("{LT} This is {A} test of some {B} big stuff. {RT}");

		}

		void OnUpdate(GameTime gameTime) {
		}

		void HandleInput(InputContext inputContext) {
			// No input is handled while the screen is covered or during its 1-second transition.
			if (!m_Screen.IsOnTop || m_Screen.TransitionPosition < 1f)
				return;

			if (inputContext.IsSinglePress(Buttons.Back) || inputContext.IsSinglePress(Keys.Escape))
				this.Game.Exit();

			if (inputContext.IsSinglePress(Keys.F5))
				Game.ScreenManager.TransitionTo(new TestScreen(Game.ScreenManager));
		}
	}

	public class CantPurchasePopup : PromptPopup {
		public CantPurchasePopup(ScreenManager screenManager)
			: base(screenManager, "To purchase, please sign in with an XBOX live profile.", null, null, "{A} OK") {
			OnCancel = Button_Click;
			OnConfirm = Button_Click;

			Font = GetContentManager().Load<SpriteFont>("Content/Fonts/HintText");
			ButtonsFont = GetContentManager().Load<SpriteFont>("Content/Fonts/HintText");
		}

		void Button_Click() {
			Game.ScreenManager.TransitionPopupOff(this);
		}
	}

	/// <summary>
	/// Set as a collidable's Tag; RedProtein reads IsPlayer from it when its sphere first touches
	/// something.
	/// </summary>
	public class CollideableTag {
		public bool IsPlayer;
		public bool IsVirus;
		public bool IsTumor;
		public GameObject Owner;
	}
}
