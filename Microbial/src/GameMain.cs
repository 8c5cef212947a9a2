using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#region Additional Using Statements

using TalneTix.GameFramework;
using Microsoft.Xna.Framework.Input;
using BEPUphysics.Entities.Prefabs;

#endregion

namespace Microbial
{
    public class GameMain : GameBase
    {
        #region Initialize

        public GameMain()
        {
            #region Additional Code

            // Reach is the baseline so the game can still start on hardware that lacks HiDef; it
            // is only raised to HiDef below when the adapter reports support and ForceToReach is
            // off.
            GraphicsDeviceManager.GraphicsProfile = GraphicsProfile.Reach;

            // If HiDef is supported, switch to HiDef
            if (GraphicsAdapter.DefaultAdapter.IsProfileSupported(GraphicsProfile.HiDef) && !DebugSettings.ForceToReach)
            {
                GraphicsDeviceManager.GraphicsProfile = GraphicsProfile.HiDef;
            }

            if (DebugSettings.ReduceTo30Fps)
            {
                // Halves the fixed-step rate to 30 updates a second; with IsFixedTimeStep set true
                // below, each Update then advances 1/30 s.
                TargetElapsedTime = TimeSpan.FromSeconds(1 / 30.0);
            }

            #endregion
             
            // Set the graphical device properties
            GraphicsDeviceManager.PreferredBackBufferWidth = 1024;
            // 1024 by 576 keeps a 16:9 ratio (1024 / 576 = 1.78).
            GraphicsDeviceManager.PreferredBackBufferHeight = 576;
            GraphicsDeviceManager.PreferredBackBufferFormat = SurfaceFormat.Color;
            GraphicsDeviceManager.PreferMultiSampling = false;
            // No depth buffer is requested for the back buffer.
            GraphicsDeviceManager.PreferredDepthStencilFormat = DepthFormat.None;
            // IsFullScreen takes the value of FullScreen, so the windowed size above is used only
            // when FullScreen is off.
            GraphicsDeviceManager.IsFullScreen = DebugSettings.FullScreen;
          

            // Make the game run at a consistent framerate.
            // Setting this to false allows the game to run as fast as possible.
            // Updates and Draws will happen more or less often depending on how much CPU is being taken up by drawing
            IsFixedTimeStep = true;
           
            // We are going to be rendering to a lower resolution scene which will then be scaled up.
            // This will cause jagged edges around rendered shapes as they rasterize.
            // Most of the time this can be solved by rendering a quad at the back of the scene and lighting this quad
            // with its normal so that the edges of the object are lit on the quad and not iside the scene.
            // In this case that won't work because we will be seeing this background quad through the wireframes and we want
            // it to be black
            // Enabling VSync seems to reduce the jaggies almost completely
            // This is probably because the jagged edges are caused by rendering the scene slower than the screen refresh.
            // By enabling Vsync, the game is effectively forced to render at 60 fps
            GraphicsDeviceManager.SynchronizeWithVerticalRetrace = true;

            // So we don't have to keep track of which controller is primary
            PrimaryPlayer = PlayerIndex.One;
        }

        #endregion

        #region Load And Unload

        /// <summary>
        /// Startup order matters: the root object and managers must exist before render stages,
        /// components and screens are attached to them.
        /// </summary>
        protected override void LoadContent()
        {
            #region Standard Startup

            // Create the root object
            InitializeRootObject();

            // Create important managers
            InitializeManagers();

            #endregion

            #region Additional Render Stages

            // Render targets are created before the HDR post process, which takes
            // RenderTargets.Scene3d as its input.
            RenderTargets.Initialize(GraphicsDevice);

            // A single shadow split is configured, with the value 1.
            RenderManager.ShadowManager.InitializeShadows(new[]
                {
                    1f,
                });

            RenderManager.HdrPostProcess.Initialize(RenderTargets.Scene3d);

            // Stages are added in order, with the texture animation stage first, then the 3D
            // scene, its post process, and the 2D front layer on top.
            RenderManager.Stages.Add(new TextureAnimation(RenderManager));
            RenderManager.Stages.Add(new Scene3d(RenderManager));
            RenderManager.Stages.Add(new Scene3dPost(RenderManager));
            RenderManager.Stages.Add(new Front2d(RenderManager));

            #endregion

            // Change stick input threashold
            InputManager.StickToButtonCustomThreshold = 0.3f;

            #region Standard Storage

            // Name as appropriate
            StorageManager.DefaultContainerName = "Microbial";

            #endregion

            #region Audio

            // Sound cues and materials are attached to the root so any object can find them
            // through Nearest; playfields and walls look up MaterialSetComponent this way.
            RootGameObject.AddComponent(new SoundBankComponent(RootGameObject, "Content/Audio/AudioCues.xml"));

            #endregion

            #region Materials

            RootGameObject.AddComponent(new MaterialSetComponent(RootGameObject, "Content/Materials/Materials.xml"));

            #endregion

            #region Additional Graphics

            // Add title safe border
            if (DebugSettings.ShowTitleSafeOverlay)
            {
                new TitleSafeOverlay(RootGameObject);
            }

            #endregion

            #region Additional Managers

            // The level manager, game state and media player must be on the root before a screen
            // is opened, since screens are created just below.
            RootGameObject.AddComponent(new LevelManagerComponent());

            GameStateComponent gameState = new GameStateComponent();
            RootGameObject.AddComponent(gameState);

            MediaPlayerComponent mediaPlayer = new MediaPlayerComponent();
            RootGameObject.AddComponent(mediaPlayer);
            // Load needs Owner, which is only available once the component has been added, so
            // AddComponent must come first.
            mediaPlayer.Load();
            mediaPlayer.Play(mediaPlayer.WaterLoop);

            // Music volume is copied from the game state once at startup.
            Microsoft.Xna.Framework.Media.MediaPlayer.Volume = gameState.MusicMasterVolume;

            #endregion

            #region Screen Loading

            // LoadTestScreen takes priority over LoadGameplay; when neither is set the game starts
            // at the logo screen.
            if (DebugSettings.LoadTestScreen)
            {
                // Test Screen to play around with things
                ScreenManager.TransitionTo(new TestScreen(ScreenManager));
            }
            else if (DebugSettings.LoadGameplay)
            {
                // Load gameplay screen
                PrimaryPlayer = PlayerIndex.One;
                // LevelToLoad is passed straight to the gameplay screen.
                ScreenManager.TransitionTo(new GameplayScreen(ScreenManager, DebugSettings.LevelToLoad));
            }
            else
            {
                // Loads the application from the logo to the main menu based on stored data.
                ScreenManager.TransitionTo(new LogoScreen(ScreenManager));
            }

            #endregion

            base.LoadContent();
        }

        #endregion

        #region Update

        protected override void Update(GameTime gameTime)
        {
            // Managers are updated before the base game update each frame.
            base.UpdateManagers(gameTime);

            base.Update(gameTime);
        }

        #endregion

        #region Draw

        protected override void Draw(GameTime gameTime)
        {
            // Draw everything
            base.PerformDrawing(gameTime);

            base.Draw(gameTime);
        }

        #endregion
    }
}
