using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The game: owns the root object and the managers, and runs them each frame. Content asset
    /// names are relative to the application folder.
    /// </summary>
    public class GameBase : Game
    {
        #region Declarations
        private InputContext m_InputContext;
        #endregion

        #region Properties
        public GraphicsDeviceManager GraphicsDeviceManager { get; private set; }
        /// <summary>
        /// The gamepad that plays; null until one is chosen.
        /// </summary>
        public PlayerIndex? PrimaryPlayer { get; set; }
        public GameObject RootGameObject { get; private set; }
        public Locator Locator { get; private set; }
        public InputManager InputManager { get; private set; }
        public ScreenManager ScreenManager { get; private set; }
        public RenderManager RenderManager { get; private set; }
        public StorageManager StorageManager { get; private set; }
        #endregion

        #region Constructor
        public GameBase( )
        {
            GraphicsDeviceManager = new GraphicsDeviceManager( this );
            Content.RootDirectory = AppContext.BaseDirectory;
        }
        #endregion

        #region Protected Functions
        protected void InitializeRootObject( )
        {
            RootGameObject = new GameObject( "Root", this );
        }

        protected void InitializeManagers( )
        {
            InputManager = new InputManager( );
            m_InputContext = new InputContext( InputManager );
            Locator = new Locator( this );
            StorageManager = new StorageManager( );
            ScreenManager = new ScreenManager( RootGameObject );
            RenderManager = new RenderManager( RootGameObject );
        }

        /// <summary>
        /// Reads input, advances the screens, updates every live updateable, then hands input to
        /// every live input handler. Both lists are taken before the handlers run, so objects
        /// created or switched on during the frame start next frame. Input goes only to handlers
        /// that were live before the updates and still are after them, so a screen that appears
        /// this frame does not act on a key press that was meant for the screen before it.
        /// </summary>
        protected void UpdateManagers( GameTime gameTime )
        {
            InputManager.Update( );
            ScreenManager.Update( gameTime );

            HashSet<FrameworkComponent> inputHandlersBefore =
                new HashSet<FrameworkComponent>( Locator.GetComponents( typeof( InputHandlerComponent ) ) );
            List<FrameworkComponent> updateables = Locator.GetComponents( typeof( UpdateableComponent ) );

            for( int i = 0; i < updateables.Count; i++ )
            {
                // An object removed from the tree earlier in this loop is not updated.
                if( updateables[i].Owner.Game == this )
                {
                    ( (UpdateableComponent)updateables[i] ).Update( gameTime );
                }
            }

            List<FrameworkComponent> inputHandlers = Locator.GetComponents( typeof( InputHandlerComponent ) );

            for( int i = 0; i < inputHandlers.Count; i++ )
            {
                if( inputHandlersBefore.Contains( inputHandlers[i] ) && inputHandlers[i].Owner.Game == this )
                {
                    ( (InputHandlerComponent)inputHandlers[i] ).HandleInput( m_InputContext );
                }
            }
        }

        protected void PerformDrawing( GameTime gameTime )
        {
            RenderManager.Draw( gameTime );
        }
        #endregion
    }
}
