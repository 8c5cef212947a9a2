using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalneTix.GameFramework;

namespace Microbial
{
    public class GameplayScreen : GameObject
    {
        GameScreenComponent m_Screen;
        GameObject m_3dSceneRoot;
        DebugCamera m_DebugCamera;
        DebugGrabber m_DebugGrabber;
        GameObjects.GameplayCamera m_GameplayCamera;

        GameStateComponent m_GameState;

        LightingParameters m_Lighting;

        private ComponentWrapper<TextComponent> m_TitleText;

        PausePopup m_PausePopup;

        bool m_LevelEnding;
        EventTimer m_EndTimer;

        public GameplayScreen(ScreenManager screenManager, int levelNumber)
            : base("GameplayScreen")
        {
            screenManager.Screens.Add(this);

            // Create our screen controller.
            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.25f;
            m_Screen.TransitionOffTime = 0.25f;
            AddComponent(m_Screen);

            AddComponent(new InputHandlerComponent(HandleInput));
            AddComponent(new UpdateableComponent(OnUpdate));

            SoundBankComponent sound = this.Nearest<SoundBankComponent>();
            sound.Play("MovementNoise");
            sound.SetVolume("MovementNoise", 0f);

            MediaPlayerComponent musicPlayer = this.Nearest<MediaPlayerComponent>();
            m_GameState = this.Nearest<GameStateComponent>();
            MediaPlayer.Volume = m_GameState.MusicMasterVolume;
            if (levelNumber >= 40)
            {
                musicPlayer.Play(musicPlayer.MusicLoop2);
                m_GameState.MovementSoundVolume = 0.1f;
            }
            else if (levelNumber >= 28)
            {
                musicPlayer.Play(musicPlayer.MusicLoop1);
                m_GameState.MovementSoundVolume = 0.05f;
            }
            else 
            {
                musicPlayer.Play(musicPlayer.WaterLoop);
                m_GameState.MovementSoundVolume = 0.1f;
            }

            m_3dSceneRoot = new GameObject("3dSceneRoot", this);
            m_3dSceneRoot.AddComponent(new UpdateableComponent());

            m_GameplayCamera = new GameObjects.GameplayCamera(m_3dSceneRoot);
            Game.RenderManager.ActiveCamera = m_GameplayCamera;

            m_Lighting = new LightingParameters();
            m_Lighting.Ambient = new AmbientLightComponent();
            m_Lighting.Directional = new DirectionalLightComponent();
            m_Lighting.Points.Add(new PointLightComponent());
            m_Lighting.Points.Add(new PointLightComponent());
            LightSettingsLoader.Load("Content/Materials/Lighting.xml", m_Lighting);
            m_3dSceneRoot.AddComponent(m_Lighting.Ambient);
            m_3dSceneRoot.AddComponent(m_Lighting.Directional);
            m_3dSceneRoot.AddComponent(m_Lighting.Points[0]);
            m_3dSceneRoot.AddComponent(m_Lighting.Points[1]);
            Game.RenderManager.HdrPostProcess.LoadSettingsFromFile("Content/Materials/HdrSettings.xml");
            if (levelNumber >= 28 && levelNumber <= 39)
            {
                m_Lighting.Ambient.Color = new Vector4(1.1f, 1.1f, 1.1f, 1.0f);
            }

            ParticleBankComponent particleBank = new ParticleBankComponent(this, "Content/Materials/ParticleSystems.xml");

            PhysicsSpaceComponent physics = new PhysicsSpaceComponent();
            this.AddComponent(physics);

            m_DebugCamera = new DebugCamera(m_3dSceneRoot);
            m_DebugGrabber = new DebugGrabber(m_3dSceneRoot);
            m_DebugGrabber.IsActive = false;

            m_3dSceneRoot.AddComponent(new PlaneReferenceComponent());

            m_GameState.SetStartOfLevelState();
            m_GameState.CurrentLevel = levelNumber;
            if (levelNumber > m_GameState.HighestUnlockedLevel)
            {
                m_GameState.HighestUnlockedLevel = levelNumber;
                m_GameState.SaveData();
            }

            LevelManagerComponent levelManager = this.Nearest<LevelManagerComponent>();

            SceneLoader.LoadScene(levelManager.LevelPaths[levelNumber-1],
                    "Microbial.GameObjects", m_3dSceneRoot);


            SpriteComponent blackborder = new SpriteComponent();
            blackborder.Texture = this.GetContentManager().Load<Texture2D>("Content/Textures/WhiteBorder");
            blackborder.Position = new Vector2(0.5f, 0.5f);
            blackborder.Size = new Vector2(1, 1);
            AddComponent(blackborder);


            m_TitleText = new ComponentWrapper<TextComponent>(this);
            m_TitleText.Component.Font = this.GetContentManager().Load<SpriteFont>("Content/Fonts/TitleFont");
            m_TitleText.Component.Color = Color.White;
            m_TitleText.Component.Alpha = 1;
            m_TitleText.Component.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_TitleText.Component.Position = new Vector2(0.5f, 0.05f);
            m_TitleText.Component.SetNaturalSize(Game.GraphicsDevice);
            m_TitleText.Component.TextBuilder.Append(levelManager.LevelTitles[levelNumber - 1]);
            m_TitleText.Component.IsShadowed = true;
            m_TitleText.Component.Visible = true;

            ButtonText tutorial = new ButtonText(this);
            tutorial.TextFont = this.GetContentManager().Load<SpriteFont>("Content/Fonts/HintText");
            tutorial.HorizontalAlignment = TextHorizontalAlignment.Center;
            tutorial.Position = new Vector2(0.5f, 0.93f);
            tutorial.TextSize = TextComponent.GetNaturalSize(tutorial.TextFont, Game.GraphicsDevice) * 0.7f;
            tutorial.IsShadowed = true;
            tutorial.SetText("WASD: Move         Backspace: Suicide         Esc: Pause");
            tutorial.Visible = true;

            m_EndTimer = new EventTimer(this);
            m_EndTimer.At(1.0f, LevelEndTimer_Done);

            m_PausePopup = new PausePopup(Game.ScreenManager);

            m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
        }


        void OnUpdate(GameTime gameTime)
        {
            if (!m_Screen.IsOnTop || m_Screen.TransitionPosition < 1.0f)
            {
                // If this screen is not the active one, shut off updates
                Find<PhysicsSpaceComponent>().IsActive = false;
                Find<InputHandlerComponent>().IsActive = false;
                m_3dSceneRoot.Find<UpdateableComponent>().IsActive = false;

                this.Nearest<SoundBankComponent>().SetVolume("MovementNoise", 0f);

                return;
            }

            // Ok to turn on now
            Find<PhysicsSpaceComponent>().IsActive = true;
            Find<InputHandlerComponent>().IsActive = true;
            m_3dSceneRoot.Find<UpdateableComponent>().IsActive = true;

            if (m_GameState.CurrentLevel == 1 && !m_GameState.StoryPopupShown)
            {
                Game.ScreenManager.TransitionPopupOn(new StoryPopup(Game.ScreenManager));
                m_GameState.StoryPopupShown = true;
            }

            m_GameState.TumorMultiplicationHandled = false;

            float time = (float)gameTime.TotalGameTime.TotalSeconds;

            float pulseX = (float)(Math.Sin(time * 7) * 0.07f) + 1;
            float pulseZ = (float)(Math.Sin(time * 9) * 0.07f) + 1;
            float turn = (float)(Math.Sin(time * 4) * 0.1f);

            m_GameState.PolypPulsationTransform = Matrix.CreateRotationY(turn) * Matrix.CreateScale(new Vector3(pulseX, 1, pulseZ));

            if (m_GameState.PlayerKilled && !m_LevelEnding)
            {
                m_LevelEnding = true;
                m_EndTimer.Start();
            }

            if (m_GameState.ReceptorDocked && !m_LevelEnding)
            {
                this.Nearest<SoundBankComponent>().Play("ReceptorDocked");
                m_LevelEnding = true;
                m_EndTimer.Start();
            }
        }

        void HandleInput(InputContext inputContext)
        {
            if (inputContext.IsSinglePress(Keys.Escape) ||
                inputContext.IsSinglePress(Buttons.Start, Game.PrimaryPlayer))
            {
                Pause();
            }

            if (inputContext.IsSinglePress(Keys.Back) ||
                inputContext.IsSinglePress(Buttons.B, Game.PrimaryPlayer))
            {
                this.Nearest<SoundBankComponent>().Play("Suicide");
                Game.ScreenManager.TransitionTo(new GameplayScreen(Game.ScreenManager, this.Nearest<GameStateComponent>().CurrentLevel));
            }

            if (!DebugSettings.CheatsEnabled)
            {
                return;
            }

            LevelManagerComponent levelManager = this.Nearest<LevelManagerComponent>();

            if (inputContext.IsSinglePress(Keys.PageDown) ||
                inputContext.IsSinglePress(Buttons.RightShoulder, Game.PrimaryPlayer))
            {
                if (m_GameState.CurrentLevel < levelManager.LevelPaths.Count)
                {
                    m_GameState.CurrentLevel++;
                    Game.ScreenManager.TransitionTo(new GameplayScreen(Game.ScreenManager, m_GameState.CurrentLevel));
                }
            }

            if (inputContext.IsSinglePress(Keys.PageUp) ||
                inputContext.IsSinglePress(Buttons.LeftShoulder, Game.PrimaryPlayer))
            {
                if (m_GameState.CurrentLevel > 1)
                {
                    m_GameState.CurrentLevel--;
                    Game.ScreenManager.TransitionTo(new GameplayScreen(Game.ScreenManager, m_GameState.CurrentLevel));
                }
            }

            if (inputContext.IsSinglePress(Keys.C))
            {
                if (Game.RenderManager.ActiveCamera == m_GameplayCamera)
                {
                    Game.RenderManager.ActiveCamera = m_DebugCamera;
                    m_DebugGrabber.IsActive = true;
                }
                else
                {
                    Game.RenderManager.ActiveCamera = m_GameplayCamera;
                    m_DebugGrabber.IsActive = false;
                }
            }

            // Update MaterialSet and ParticleBank from files
            if (inputContext.IsSinglePress(Keys.F5) || inputContext.IsSinglePress(Keys.F6))
            {
                UpdateDataFiles();

                this.Nearest<MaterialSetComponent>().Reload();
                this.Nearest<ParticleBankComponent>().Reload();
                LightSettingsLoader.Load("Content/Materials/Lighting.xml", Game.RenderManager.Lights);
                Game.RenderManager.HdrPostProcess.LoadSettingsFromFile("Content/Materials/HdrSettings.xml");

                if (inputContext.IsSinglePress(Keys.F5))
                {
                    Game.ScreenManager.TransitionTo(new GameplayScreen(Game.ScreenManager, this.Nearest<GameStateComponent>().CurrentLevel));
                }
            }
        }

        void LevelEndTimer_Done()
        {
            if (Game.ScreenManager.Screens.Children.Count > 1 || m_Screen.TransitionState != ScreenTransitionState.On)
            {
                return;
            }

            if (m_GameState.PlayerKilled)
            {
                Game.ScreenManager.TransitionTo(
                    new GameplayScreen(Game.ScreenManager, this.Nearest<GameStateComponent>().CurrentLevel));

            }
            else
            {
                m_GameState.CurrentLevel++;
                if (m_GameState.CurrentLevel <= this.Nearest<LevelManagerComponent>().LevelPaths.Count)
                {
                    Game.ScreenManager.TransitionTo(
                        new GameplayScreen(Game.ScreenManager, m_GameState.CurrentLevel));
                }
                else
                {
                    Game.ScreenManager.TransitionPopupOn(new VictoryPopup(Game.ScreenManager));
                }
            }

        }

        void Pause()
        {
            if (Game.ScreenManager.Popups.Children.Count > 0)
            {
                return;
            }

            m_PausePopup.MoveToFirstMenuItem();
            Game.ScreenManager.TransitionPopupOn(m_PausePopup);
        }

        void UpdateDataFiles()
        {
            this.Nearest<LevelManagerComponent>().UpdateLevelFiles();

            System.IO.File.Copy("../../../Content/Materials/Materials.xml", "Content/Materials/Materials.xml", true);
            System.IO.File.Copy("../../../Content/Materials/HdrSettings.xml", "Content/Materials/HdrSettings.xml", true);
            System.IO.File.Copy("../../../Content/Materials/Lighting.xml", "Content/Materials/Lighting.xml", true);
            System.IO.File.Copy("../../../Content/Materials/ParticleSystems.xml", "Content/Materials/ParticleSystems.xml", true);
        }
    }
}
