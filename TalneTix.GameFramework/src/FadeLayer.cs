using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A full-screen black sprite. The ScreenManager creates it after the screen and popup roots,
    /// so it draws over both; screens hand their transition to OnTransitionChanged.
    /// </summary>
    public class FadeLayer : GameObject
    {
        #region Declarations
        private SpriteComponent m_Sprite;
        #endregion

        #region Constructor
        public FadeLayer( GameObject parent ) : base( "FadeLayer", parent )
        {
            m_Sprite = new SpriteComponent( );
            m_Sprite.Texture = GetContentManager( ).Load<Texture2D>( "GameFrameworkContent/Textures/1PixelBlack" );
            AddComponent( m_Sprite );
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Fully black at transition position 0, clear at 1.
        /// </summary>
        public void OnTransitionChanged( float transitionPosition )
        {
            m_Sprite.Alpha = 1 - transitionPosition;
        }
        #endregion
    }
}
