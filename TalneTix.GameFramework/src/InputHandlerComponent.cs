namespace TalneTix.GameFramework
{
    /// <summary>
    /// Hands the frame's input to its handler. While IsActive is false the owner's whole subtree
    /// gets no input.
    /// </summary>
    public class InputHandlerComponent : FrameworkComponent
    {
        #region Declarations
        public delegate void InputHandler( InputContext inputContext );

        private InputHandler m_Handler;
        #endregion

        #region Properties
        public bool IsActive { get; set; }
        #endregion

        #region Constructor
        public InputHandlerComponent( )
        {
            IsActive = true;
        }

        public InputHandlerComponent( InputHandler handler ) : this( )
        {
            m_Handler = handler;
        }
        #endregion

        #region Public Functions
        public void HandleInput( InputContext inputContext )
        {
            if( m_Handler != null )
            {
                m_Handler( inputContext );
            }
        }
        #endregion
    }
}
