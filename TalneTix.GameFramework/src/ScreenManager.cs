/*
 * Manages screens and popups as child game objects under separate roots, moving each one through
 * transition states over time. Screens works like a stack whose last child is the current screen:
 * Update advances only that child's transition, removes it once it reaches Off, and shows only the
 * last child. Popups each advance on their own and take the on-top flag from the screen beneath
 * them. Actions queued in BetweenTransitionActionQueue run when a screen finishes leaving, or
 * right away when TransitionTo has no other screen to wait for. Removed screens are either
 * disposed or parked under a root whose rendering, updating and input components are turned off.
 */
using System;
using System.Collections.Generic;

namespace TalneTix.GameFramework
{
    public class ScreenManager
    {
        #region Declarations
        public GameObject Screens;
        public GameObject Popups;
        public GameObject InactiveScreens;
        public FadeLayer FadeLayer;
        public Queue<Action> BetweenTransitionActionQueue;
        #endregion

        #region Constructor
        public ScreenManager( GameObject parentObject )
        {
            Screens = new GameObject( "ScreensRoot", parentObject );
            Popups = new GameObject( "PopupsRoot",parentObject );
            FadeLayer = new FadeLayer( parentObject );

            InactiveScreens = new GameObject( "InactiveScreensRoot", parentObject );
            // Screens moved here under PreserveOnRemoval sit beneath these disabled components
            // rather than being disposed.
            InactiveScreens.AddComponent( new RenderableComponent { Visible = false } );
            InactiveScreens.AddComponent( new UpdateableComponent { IsActive = false } );
            InactiveScreens.AddComponent( new InputHandlerComponent { IsActive = false } );

            BetweenTransitionActionQueue = new Queue<Action>( );
        }
        #endregion
        #region Public Functions

        /// <summary>
        /// Only the state changes, so the fade-out starts from the popup's current position.
        /// </summary>
        public void TransitionPopupOff( GameObject screen )
        {
            var gameScreen = screen.Find<GameScreenComponent>( );
            gameScreen.TransitionState = ScreenTransitionState.TransitioningOff;
        }

        /// <summary>
        /// The popup is moved under Popups when needed, then restarts its fade-in from position 0.
        /// </summary>
        public void TransitionPopupOn( GameObject screen )
        {
            if( screen.Parent != Popups )
            {
                screen.Parent.Remove( screen );
                Popups.Add( screen );
            }

            var gameScreen = screen.Find<GameScreenComponent>( );
            gameScreen.TransitionPosition = 0;
            gameScreen.TransitionState = ScreenTransitionState.TransitioningOn;
        }

        /// <summary>
        /// The screen must already be a child of Screens, since Screens.Children[0] is read below.
        /// </summary>
        public void TransitionTo( GameObject screen )
        {
            // The target moves to index 0, and each screen after it is set to leave. Update then
            // retires them from the end, one at a time, before the target becomes last and fades
            // in; for example, [A, B, C] becomes [C, A, B], then B leaves, then A leaves, then C
            // fades in.
            if( Screens.Children.Count > 1 )
            {
                var index = Screens.Children.IndexOf( screen );
                if( index > 0 )
                {
                    Screens.Children.RemoveAt( index );
                    Screens.Children.Insert( 0, screen );
                }
            }
            else
            {
                // With at most one screen there is nothing to wait for, so queued actions run now.
                RunBetweenTransitionActions( );
            }

            var gameScreen = screen.Find<GameScreenComponent>( );
            gameScreen.TransitionPosition = 0;
            gameScreen.TransitionState = ScreenTransitionState.TransitioningOn;

            // The front screen is given a RenderableComponent if it lacks one, because Update sets
            // Visible on that component for every screen.
            var renderableComponent = Screens.Children[0].Find<RenderableComponent>( );

            if( renderableComponent == null )
            {
                renderableComponent = new RenderableComponent( );
                Screens.Children[0].AddComponent( renderableComponent );
            }

            for( int i = 1; i < Screens.Children.Count; i++ )
            {
                var previousScreen = Screens.Children[i].Find<GameScreenComponent>( );
                previousScreen.TransitionState = ScreenTransitionState.TransitioningOff;
            }
        }

        public void Update( Microsoft.Xna.Framework.GameTime gameTime )
        {
            if( Screens.Children.Count < 1 )
            {
                return;
            }

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            
            var currentScreen = Screens.Children[Screens.Children.Count - 1].Find<GameScreenComponent>( );
            if( currentScreen.TransitionState == ScreenTransitionState.TransitioningOn )
            {
                // The position moves by elapsed time over the transition time; with an on-time of
                // 0.5 s at 60 fps it gains about 0.033 per frame and reaches 1 after 30 frames,
                // where it is clamped.
                currentScreen.TransitionPosition += ( elapsedTime / currentScreen.TransitionOnTime );
                
                if( currentScreen.TransitionPosition >= 1 )
                {
                    currentScreen.TransitionPosition = 1;
                    currentScreen.TransitionState = ScreenTransitionState.On;
                }
            }
            else if( currentScreen.TransitionState == ScreenTransitionState.TransitioningOff )
            {
                currentScreen.TransitionPosition -= ( elapsedTime / currentScreen.TransitionOffTime );
                
                if( currentScreen.TransitionPosition <= 0 )
                {
                    currentScreen.TransitionPosition = 0;
                    currentScreen.TransitionState = ScreenTransitionState.Off;
                }
            }

            // Queued actions run before the finished screen is removed, in the gap before the next
            // screen takes over.
            if( currentScreen.TransitionState == ScreenTransitionState.Off )
            {
                RunBetweenTransitionActions( );
                RemoveScreen( currentScreen );
            }

            for( int i = 0; i < Popups.Children.Count; i++ )
            {
                var popup = Popups.Children[i].Find<GameScreenComponent>( );

                // Popups already fully On are left unchanged; the rest advance toward On or Off.
                if( popup.TransitionState != ScreenTransitionState.On )
                {
                    if( popup.TransitionState == ScreenTransitionState.TransitioningOn )
                    {
                        popup.TransitionPosition += ( elapsedTime / popup.TransitionOnTime );

                        if( popup.TransitionPosition >= 1 )
                        {
                            popup.TransitionPosition = 1;
                            popup.TransitionState = ScreenTransitionState.On;
                        }
                    }
                    else if( popup.TransitionState == ScreenTransitionState.TransitioningOff )
                    {
                        popup.TransitionPosition -= ( elapsedTime / popup.TransitionOffTime );

                        if( popup.TransitionPosition <= 0 )
                        {
                            popup.TransitionPosition = 0;
                            popup.TransitionState = ScreenTransitionState.Off;
                        }
                    }
                }

                if( popup.TransitionState == ScreenTransitionState.Off )
                {
                    RemoveScreen( popup );
                }
            }

            GameScreenComponent topScreen = null;

            for( int i = 0; i < Screens.Children.Count; i++ )
            {
                var gameScreen = Screens.Children[i].Find<GameScreenComponent>( );

                // Only the last screen is visible and on top; every screen beneath it is hidden.
                if( i == Screens.Children.Count - 1 )
                {
                    gameScreen.IsOnTop = true;
                    topScreen = gameScreen;
                    gameScreen.Owner.Find<RenderableComponent>( ).Visible = true;
                }
                else
                {
                    gameScreen.IsOnTop = false;
                    gameScreen.Owner.Find<RenderableComponent>( ).Visible = false;
                }
            }

            // Any open popup takes the on-top flag from the top screen, and only the last popup
            // keeps it.
            if( Popups.Children.Count > 0 && topScreen != null )
            {
                topScreen.IsOnTop = false;
            }

            for( int i = 0; i < Popups.Children.Count; i++ )
            {
                var screen = Popups.Children[i].Find<GameScreenComponent>( );

                if( i == Popups.Children.Count - 1 )
                {
                    screen.IsOnTop = true;
                }
                else
                {
                    screen.IsOnTop = false;
                }
            }
        }
        #endregion
        #region Private Functions

        /// <summary>
        /// Drains the queue and skips null entries; actions enqueued while draining also run, since
        /// Count is checked on every pass.
        /// </summary>
        void RunBetweenTransitionActions( )
        {
            while( BetweenTransitionActionQueue.Count > 0 )
            {
                Action action = BetweenTransitionActionQueue.Dequeue( );

                if( action != null )
                {
                    action( );
                }
            }
        }

        /// <summary>
        /// A screen marked PreserveOnRemoval is moved under InactiveScreens; any other screen is
        /// detached and disposed.
        /// </summary>
        private void RemoveScreen( GameScreenComponent screen )
        {
            if( screen.PreserveOnRemoval )
            {
                screen.Owner.Parent.Remove( screen.Owner );
                InactiveScreens.Add( screen.Owner );
            }
            else
            {
                screen.Owner.Parent.Remove( screen.Owner );
                screen.Owner.Dispose( );
            }
        }
        #endregion
    }
}
