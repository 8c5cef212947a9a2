/*
 * A splash screen that adds itself to the screen manager, draws a full-screen black backdrop with
 * a centred logo sprite, and passes its transitions to the fade layer. Once the screen is on top
 * and fully shown, OnUpdate counts down one second and then moves to a new TitleScreen.
 * HandleInput lets the listed keys and buttons skip straight there with a shorter fade-out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Microbial
{
    public class LogoScreen : GameObject
    {
        GameScreenComponent m_Screen;

        float m_WaitTime;

        public LogoScreen(ScreenManager screenManager)
            : base("LogoScreen")
        {
            m_WaitTime = 1f;
            
            screenManager.Screens.Add(this);

            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 1.0f;
            m_Screen.TransitionOffTime = 1.0f;
            AddComponent(m_Screen);

            AddComponent(new InputHandlerComponent(HandleInput));
            AddComponent(new UpdateableComponent(OnUpdate));
            
            var background = new ComponentWrapper<SpriteComponent>(this);
            background.Component.Position = new Vector2(0.5f, 0.5f);
            background.Component.Size = new Vector2(1f, 1f);
            background.Component.Texture = GetContentManager().Load<Texture2D>(@"GameFrameworkContent/Textures/1PixelBlack");

            var header = new ComponentWrapper<SpriteComponent>(this);
            header.Component.Position = new Vector2(0.5f, 0.5f);
            header.Component.Texture = GetContentManager().Load<Texture2D>(@"Content/Textures/BridaNoSplash");
            header.Component.SetNaturalSize(); 

            // Transition changes are routed to the manager's fade layer, so entering and leaving
            // this screen fade through it.
            m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
        }

        private void OnUpdate(GameTime gameTime)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds; 

            // The countdown runs only while the screen is on top and fully shown, so time spent
            // fading in does not count.
            if (m_Screen.IsOnTop && m_Screen.TransitionPosition >= 1f)
            {
                m_WaitTime -= deltaTime;
                if (m_WaitTime < 0f)
                {
                    // Setting the timer to float.MaxValue stops later frames from asking for the
                    // title screen again.
                    m_WaitTime = float.MaxValue;

                    Game.ScreenManager.TransitionTo(new TitleScreen(Game.ScreenManager));
                }
            }
        }
        
        private void HandleInput(InputContext inputContext)
        {
            if (!m_Screen.IsOnTop)
            {
                return;
            }

            if (inputContext.IsSinglePress(Keys.Escape) ||
                inputContext.IsSinglePress(Keys.Enter) ||
                inputContext.IsSinglePress(Keys.Space) ||
                inputContext.IsSinglePress(Buttons.Back) ||
                inputContext.IsSinglePress(Buttons.Start) ||
                inputContext.IsSinglePress(Buttons.A))
            {
                // A skip fades out in 0.05 seconds instead of the 1 second set in the constructor.
                m_Screen.TransitionOffTime = 0.05f;
                Game.ScreenManager.TransitionTo(new TitleScreen(Game.ScreenManager));
            }
        }
    }
}
