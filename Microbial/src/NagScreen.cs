/*
 * A full-screen nag image that fades in and out over half a second each way. It moves to a new
 * TitleScreen when the Guide is closed and the game is no longer in trial mode, or when Escape or
 * Back is pressed while this screen is on top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Microbial
{
    public class NagScreen : GameObject
    {
        GameScreenComponent m_Screen;

        public NagScreen(ScreenManager screenManager)
            : base("NagScreen")
        {
            screenManager.Screens.Add(this);

            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.5f;
            m_Screen.TransitionOffTime = 0.5f; 
            AddComponent(m_Screen);

            AddComponent(new InputHandlerComponent(HandleInput));
            AddComponent(new UpdateableComponent(OnUpdate));
            
            var background = new ComponentWrapper<SpriteComponent>(this);
            background.Component.Position = new Vector2(0.5f, 0.5f);
            background.Component.Size = new Vector2(1f, 1f);
            background.Component.Texture = GetContentManager().Load<Texture2D>(@"Content/Textures/NagScreen");
            
            m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
        }

        private void OnUpdate(GameTime gameTime)
        {
            // Because this is checked every frame, it also catches a change out of trial mode that
            // happens while the screen is showing.
            if (Guide.IsVisible == false && Guide.IsTrialMode == false)
            {
                Game.ScreenManager.TransitionTo(new TitleScreen(Game.ScreenManager));
                // Turning off the update component stops TransitionTo from being called again on
                // later frames.
                Find<UpdateableComponent>().IsActive = false;
            }
        }
        
        private void HandleInput(InputContext inputContext)
        {
            if (!m_Screen.IsOnTop)
            {
                return;
            }

            if (inputContext.IsSinglePress(Keys.Escape) ||
                inputContext.IsSinglePress(Buttons.Back))
            {
                Game.ScreenManager.TransitionTo(new TitleScreen(Game.ScreenManager));
            }
        }
    }
}
