using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Copies a texture into a render target through sine-wave ripples that move with time.
    /// </summary>
    public class WigglePostProcess
    {
        #region Declarations
        public float Amplitude { get; set; }
        /// <summary>
        /// Waves across the texture in u and v.
        /// </summary>
        public Vector2 RepeatFactor { get; set; }
        public Vector2 Speed { get; set; }

        private RenderManager m_RenderManager;
        private Effect m_WiggleShader;
        #endregion

        #region Constructor
        public WigglePostProcess( RenderManager renderManager )
        {
            m_RenderManager = renderManager;
            m_WiggleShader = renderManager.RootObject.GetContentManager( ).Load<Effect>( "GameFrameworkContent/Effects/Post/Wiggle" );
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Does nothing while source is null (no screen has set one yet).
        /// </summary>
        public void Apply( Texture2D source, RenderTarget2D destination )
        {
            if( source == null )
            {
                return;
            }

            m_WiggleShader.Parameters["gTime"].SetValue( (float)m_RenderManager.CurrentTime.TotalGameTime.TotalSeconds );
            m_WiggleShader.Parameters["gAmplitude"].SetValue( Amplitude );
            m_WiggleShader.Parameters["gRepeatFactor"].SetValue( RepeatFactor );
            m_WiggleShader.Parameters["gSpeed"].SetValue( Speed );

            m_RenderManager.Graphics.SetRenderTarget( destination );
            m_RenderManager.SpriteBatch.Begin( SpriteSortMode.Immediate, BlendState.Opaque, SamplerState.LinearWrap, null, null, m_WiggleShader );
            m_RenderManager.SpriteBatch.Draw( source, m_RenderManager.Graphics.Viewport.Bounds, Color.White );
            m_RenderManager.SpriteBatch.End( );
            m_RenderManager.Graphics.SetRenderTarget( null );
        }
        #endregion
    }
}
