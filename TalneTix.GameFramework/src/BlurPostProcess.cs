using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A blur pass kept by the render manager; nothing in the game draws with it.
    /// </summary>
    public class BlurPostProcess
    {
        #region Declarations
        private GameObject m_RootObject;
        private SpriteBatch m_SpriteBatch;
        #endregion

        #region Constructor
        public BlurPostProcess( GameObject rootObject, SpriteBatch spriteBatch )
        {
            m_RootObject = rootObject;
            m_SpriteBatch = spriteBatch;
        }
        #endregion
    }
}
