/*
 * Base for a frame's drawing steps: the constructor hands each subclass the render manager and
 * caches its graphics device in protected fields, and subclasses do their drawing in Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// One step of the frame, drawn in the order of RenderManager.Stages while Enabled.
    /// </summary>
    public abstract class RenderingStage
    {
        #region Declarations
        protected RenderManager m_RenderManager;
        protected GraphicsDevice m_Graphics;

        public bool Enabled { get; set; }
        #endregion

        #region Constructor
        protected RenderingStage( RenderManager renderManager )
        {
            m_RenderManager = renderManager;
            // Read once here, so the render manager must already hold its device when a stage is
            // built; a null renderManager throws at this line.
            m_Graphics = renderManager.Graphics;
            Enabled = true;
        }
        #endregion

        #region Public Functions
        public abstract void Draw( GameTime gameTime );
        #endregion
    }
}
