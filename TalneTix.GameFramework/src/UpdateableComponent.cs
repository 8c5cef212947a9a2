using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Calls its handler once a frame. While IsActive is false the owner's whole subtree is left
    /// out of the update, so a handler-less instance works as an on/off switch.
    /// </summary>
    public class UpdateableComponent : FrameworkComponent
    {
        #region Declarations
        public delegate void UpdateHandler( GameTime gameTime );

        private UpdateHandler m_Handler;
        #endregion

        #region Properties
        public bool IsActive { get; set; }
        #endregion

        #region Constructor
        public UpdateableComponent( )
        {
            IsActive = true;
        }

        public UpdateableComponent( UpdateHandler handler ) : this( )
        {
            m_Handler = handler;
        }
        #endregion

        #region Public Functions
        public void Update( GameTime gameTime )
        {
            if( m_Handler != null )
            {
                m_Handler( gameTime );
            }
        }
        #endregion
    }
}
