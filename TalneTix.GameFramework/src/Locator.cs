using System;
using System.Collections.Generic;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Finds components in the live scene tree, depth first with children in order. A subtree is
    /// skipped when its object has a hidden RenderableComponent, and, when updateables or input
    /// handlers are asked for, when it has an inactive one of those.
    /// </summary>
    public class Locator
    {
        #region Declarations
        private GameBase m_Game;
        #endregion

        #region Constructor
        public Locator( GameBase game )
        {
            m_Game = game;
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Every live component that is an instance of componentType, subclasses included.
        /// </summary>
        public List<FrameworkComponent> GetComponents( Type componentType )
        {
            List<FrameworkComponent> result = new List<FrameworkComponent>( );
            bool gateUpdates = typeof( UpdateableComponent ).IsAssignableFrom( componentType );
            bool gateInput = typeof( InputHandlerComponent ).IsAssignableFrom( componentType );

            Collect( m_Game.RootGameObject, componentType, gateUpdates, gateInput, result );

            return result;
        }
        #endregion

        #region Private Functions
        private void Collect( GameObject gameObject, Type componentType, bool gateUpdates, bool gateInput, List<FrameworkComponent> result )
        {
            List<FrameworkComponent> components = gameObject.Components;

            for( int i = 0; i < components.Count; i++ )
            {
                FrameworkComponent component = components[i];

                if( component.GetType( ) == typeof( RenderableComponent ) && !( (RenderableComponent)component ).Visible )
                {
                    return;
                }

                UpdateableComponent updateable = component as UpdateableComponent;

                if( gateUpdates && updateable != null && !updateable.IsActive )
                {
                    return;
                }

                InputHandlerComponent inputHandler = component as InputHandlerComponent;

                if( gateInput && inputHandler != null && !inputHandler.IsActive )
                {
                    return;
                }
            }

            for( int i = 0; i < components.Count; i++ )
            {
                FrameworkComponent component = components[i];
                Renderable2dComponent renderable2d = component as Renderable2dComponent;

                if( componentType.IsInstanceOfType( component ) && ( renderable2d == null || renderable2d.Visible ) )
                {
                    result.Add( component );
                }
            }

            for( int i = 0; i < gameObject.Children.Count; i++ )
            {
                Collect( gameObject.Children[i], componentType, gateUpdates, gateInput, result );
            }
        }
        #endregion
    }
}
