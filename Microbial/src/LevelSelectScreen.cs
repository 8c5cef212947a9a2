/*
 * Defines the global debug switches and the level-select screen. The screen registers with the
 * screen manager and sets up lighting, HDR settings, a Playfield background, a camera, a title
 * line, a hint line and an 8-by-5 grid of 40 level items. Input is active only once the screen is
 * on top and fully transitioned on. Moving the selection plays a sound and rewrites the title.
 * Clicking a level either shows the lock popup or starts gameplay for that level, and going back
 * returns to the title screen.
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
	/// <summary>
	/// These are plain mutable static fields; for example, Polyp and RedProtein read
	/// DisableInstancing to choose between an instanced and a plain model component.
	/// </summary>
	public static class DebugSettings {
		public static bool LoadTestScreen = false;
		public static bool LoadGameplay = false;
		public static int LevelToLoad = 40;
		public static bool CheatsEnabled = false;
		public static bool SimulateTrial = false;
		public static bool Disable2d = false;
		public static bool DisableHdr = false;
		public static bool DisableInstancing = false;
		public static bool DrawWireframe = false;
		public static bool DumpFramesToPng = false;
		public static bool ForceToReach = false;
		public static bool FullScreen = false;
		public static bool ReduceResolution = false;
		public static bool ReduceTo30Fps = false;
		public static bool ShowTitleSafeOverlay = false;
		public static Vector3 Gravity = new Vector3(0, -5, 0);
	}

	public class LevelSelectScreen : GameObject {
		private GameScreenComponent m_Screen;

		private ButtonText m_MenuButtonText;
		public GridMenu m_Menu;
		private Playfield m_Background;
		private LightingParameters m_Lighting;
		private GameStateComponent m_GameState;
		private PromptPopup m_NormalLockPopup;
		private PromptPopup m_TrialLockPopup;
		private ComponentWrapper<TextComponent> m_TitleText;

		public LevelSelectScreen(ScreenManager screenManager)
			: base("LevelSelectScreen") {
			screenManager.Screens.Add(this);

			m_Screen = new GameScreenComponent();
			m_Screen.TransitionOnTime = 0.2f;
			m_Screen.TransitionOffTime = 0.2f;
			AddComponent(m_Screen);

			AddComponent(new InputHandlerComponent(HandleInput));
			AddComponent(new UpdateableComponent(OnUpdate));

			m_GameState = Nearest<GameStateComponent>();

			// Set before the Playfield is built; the Playfield's queued action later replaces it
			// with the "BluePlayfield" material's texture.
			RenderTargets.PlayfieldSourceTexture = GetContentManager().Load<Texture2D>("Content/Textures/BlueCarpet");
			m_Lighting = new LightingParameters();
			m_Lighting.Ambient = new AmbientLightComponent();
			m_Lighting.Directional = new DirectionalLightComponent();
			// Two point lights are created so that the loader has slots to fill. Light 0 is then
			// multiplied component-wise: a loaded color of (1, 1, 1, 1) becomes (1, 0.5, 0.5, 1).
			m_Lighting.Points.Add(new PointLightComponent());
			m_Lighting.Points.Add(new PointLightComponent());
			LightSettingsLoader.Load("Content/Materials/Lighting.xml", m_Lighting);
			m_Lighting.Points[0].Color *= new Vector4(1, 0.5f, 0.5f, 1);
			AddComponent(m_Lighting.Ambient);
			AddComponent(m_Lighting.Directional);
			AddComponent(m_Lighting.Points[0]);
			AddComponent(m_Lighting.Points[1]);

			Game.RenderManager.HdrPostProcess.LoadSettingsFromFile("Content/Materials/HdrSettings.xml");
			
			// The empty settings string does not match the parsing pattern, so Name stays empty
			// and both flags stay false; position and orientation are set explicitly.
			m_Background = new Playfield(new PartSettings("") {Position = Vector3.Zero, Orientation = Quaternion.Identity }, this);

			GameplayCamera camera = new GameplayCamera(this);
			Game.RenderManager.ActiveCamera = camera;

			m_TitleText = new ComponentWrapper<TextComponent>("TitleText", this);
			m_TitleText.Component.Color = Color.White;
			m_TitleText.Component.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/StartText");
			m_TitleText.Component.HorizontalAlignment = TextHorizontalAlignment.Center;
			m_TitleText.Component.IsShadowed = true;
			m_TitleText.Component.Position = new Vector2(0.5f, 0.1f);
			m_TitleText.Component.SetNaturalSize(Game.GraphicsDevice);

			m_MenuButtonText = new ButtonText(this);
			m_MenuButtonText.TextFont = GetContentManager().Load<SpriteFont>("Content/Fonts/HintText");
			m_MenuButtonText.TextSize = TextComponent.GetNaturalSize(m_MenuButtonText.TextFont, Game.GraphicsDevice);
			m_MenuButtonText.ButtonFontRelativeSize = 2f;
			m_MenuButtonText.Position = new Vector2(0.5f, 0.84f);
			m_MenuButtonText.HorizontalAlignment = TextHorizontalAlignment.Center;
			m_MenuButtonText.IsShadowed = true;
			m_MenuButtonText.SetText("Enter: Play    Esc: Back");

			m_Menu = new GridMenu(this);
			m_Menu.Position = new Vector2(0.5f, 0.5f);
			m_Menu.Size = new Vector2(0.8f, 0.68f);
			// 8 items per row times 5 rows gives 40 cells, matching the 40 items added below.
			m_Menu.RowSize = 8;
			m_Menu.RowCount = 5;
			m_Menu.OnMenuBack = Menu_Back;
			m_Menu.OnItemChanged = Menu_ItemChanged;

			// Levels are numbered 1 to 40 while menu indices run 0 to 39, so each conversion
			// between them adds or subtracts one.
			for (int index = 1; index <= 40; index++) {
				LevelMenuItem item = new LevelMenuItem(m_Menu);
				item.LevelNumber = index;
				item.OnClick = LevelItem_Click;
			}
			m_Menu.UpdateLayout();
			// For example, CurrentLevel 1 selects index 0.
			m_Menu.SelectedIndex = m_GameState.CurrentLevel - 1;
			m_Menu.UpdateItemSelectedStates();
			m_Menu.Show();

			m_NormalLockPopup = new PromptPopup(
				Game.ScreenManager,
				"Beat earlier levels to unlock this one.",
				() => Game.ScreenManager.TransitionPopupOff(m_NormalLockPopup),
				() => Game.ScreenManager.TransitionPopupOff(m_NormalLockPopup),
				"{A} OK");
			m_NormalLockPopup.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/StartText");
			m_NormalLockPopup.ButtonsFont = GetContentManager().Load<SpriteFont>("Content/Fonts/StartText");
			// Both popups are built once here and reused on every click on a locked level.
			m_NormalLockPopup.Find<GameScreenComponent>().PreserveOnRemoval = true;

			m_TrialLockPopup = new PromptPopup(
				Game.ScreenManager,
				"Purchase the full version to unlock this level.",
				() => { },
				() => Game.ScreenManager.TransitionPopupOff(m_TrialLockPopup),
				"{A} View Marketplace     {B} Cancel");
			m_TrialLockPopup.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/StartText");
			m_TrialLockPopup.ButtonsFont = GetContentManager().Load<SpriteFont>("Content/Fonts/StartText");
			m_TrialLockPopup.Find<GameScreenComponent>().PreserveOnRemoval = true;

			UpdateLevelTitle();

			// Lets the shared fade layer follow this screen's transition progress.
			m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
		}

		void OnUpdate(GameTime gameTime) {
			// Input stays off while another screen or popup is on top, or while the 0.2-second
			// transition is still running (TransitionPosition below 1).
			if (!m_Screen.IsOnTop || m_Screen.TransitionPosition < 1)
				Find<InputHandlerComponent>().IsActive = false;
			else
				Find<InputHandlerComponent>().IsActive = true;

		}

		void HandleInput(InputContext inputContext) {
		}

		void LevelItem_Click() {
			// For example, with HighestUnlockedLevel 3, selecting index 3 gives level 4, which
			// opens the lock popup instead of starting gameplay.
			int levelNumber = m_Menu.SelectedIndex + 1;
			if (levelNumber > m_GameState.HighestUnlockedLevel) {
				Game.ScreenManager.TransitionPopupOn(m_NormalLockPopup);
				return;
			}
			Nearest<SoundBankComponent>().Play("ProteinDissolve");
			Game.ScreenManager.TransitionTo(new GameplayScreen(Game.ScreenManager, levelNumber));
		}

		void Menu_Back() {
			Game.ScreenManager.TransitionTo(new TitleScreen(Game.ScreenManager));
		}

		void Menu_ItemChanged() {
			Nearest<SoundBankComponent>().Play("MenuMove");

			UpdateLevelTitle();
		}

		/// <summary>
		/// Clears the builder by setting its Length to 0, then writes either "Level N: (locked)" or
		/// the entry in LevelTitles at the selected index. LevelTitles therefore needs an entry for
		/// every unlocked level.
		/// </summary>
		void UpdateLevelTitle() {
			m_TitleText.Component.TextBuilder.Length = 0;
			LevelManagerComponent lmc = Nearest<LevelManagerComponent>();

			int levelNumber = m_Menu.SelectedIndex + 1;
			if (levelNumber > m_GameState.HighestUnlockedLevel) {

				m_TitleText.Component.TextBuilder.Append("Level ");
				m_TitleText.Component.TextBuilder.Append(levelNumber);
				m_TitleText.Component.TextBuilder.Append(": (locked)");
				return;
			}

			m_TitleText.Component.TextBuilder.Append(lmc.LevelTitles[m_Menu.SelectedIndex]);

		}
	}
}
