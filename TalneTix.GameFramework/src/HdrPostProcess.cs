using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Tone-maps the HDR scene into the display range: colour = 1 - exp(-colour * Exposure).
    /// </summary>
    public class HdrPostProcess
    {
        #region Declarations
        public float Exposure;

        private GameObject m_RootObject;
        private SpriteBatch m_SpriteBatch;
        private Effect m_ToneMapShader;
        #endregion

        #region Constructor
        public HdrPostProcess( GameObject rootObject, SpriteBatch spriteBatch )
        {
            m_RootObject = rootObject;
            m_SpriteBatch = spriteBatch;
            Exposure = 1f;
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Loads the tone-map effect; sceneTarget is the target Process will be given.
        /// </summary>
        public void Initialize( RenderTarget2D sceneTarget )
        {
            m_ToneMapShader = m_RootObject.GetContentManager( ).Load<Effect>( "GameFrameworkContent/Effects/Post/ToneMap" );
        }

        /// <summary>
        /// Reads Exposure from the settings file's root; an absent value keeps the current one.
        /// </summary>
        public void LoadSettingsFromFile( string path )
        {
            ParsingUtilities.GetXmlFloatValue( XDocument.Load( path ).Root, "Exposure", ref Exposure );
        }

        /// <summary>
        /// Draws source tone-mapped over destination; a null destination is the back buffer.
        /// </summary>
        public void Process( RenderTarget2D source, RenderTarget2D destination, float elapsedSeconds )
        {
            GraphicsDevice graphics = m_SpriteBatch.GraphicsDevice;

            m_ToneMapShader.Parameters["gExposure"].SetValue( Exposure );
            graphics.SetRenderTarget( destination );
            m_SpriteBatch.Begin( SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_ToneMapShader );
            m_SpriteBatch.Draw( source, graphics.Viewport.Bounds, Color.White );
            m_SpriteBatch.End( );
        }
        #endregion
    }
}
