using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Unlit: the colour texture times the tint, untouched by lights and shadows.
    /// </summary>
    public class FlatTex : Material
    {
        #region Declarations
        public Texture2D ColorTexture;
        public Vector4 Tint;

        /// <summary>
        /// Shared by every FlatTex.
        /// </summary>
        private static Effect m_Shader;
        #endregion

        #region Constructor
        public FlatTex( MaterialSetComponent materialSet ) : base( materialSet )
        {
            Tint = Vector4.One;
        }
        #endregion

        #region Public Functions
        public override Effect Shader
        {
            get
            {
                if( m_Shader == null )
                {
                    m_Shader = m_Content.Load<Effect>( "GameFrameworkContent/Effects/Materials/FlatTex" );
                }

                return m_Shader;
            }
        }

        public override void ApplyMaterialParameters( )
        {
            SetShaderParameterIfExists( "gColorTex", ColorTexture );
            SetShaderParameterIfExists( "gTint", Tint );
            base.ApplyMaterialParameters( );
        }

        public override Texture2D GetColorTexture( )
        {
            return ColorTexture;
        }

        public override Vector4 GetTint( )
        {
            return Tint;
        }

        /// <summary>
        /// Reads ColorTexturePath and Tint from Options, like TexShad; the blank texture is the
        /// default.
        /// </summary>
        public override void LoadSettings( XElement materialNode )
        {
            base.LoadSettings( materialNode );
            ColorTexture = m_Content.Load<Texture2D>( "GameFrameworkContent/Textures/Blank" );
            XElement options = materialNode.Element( "Options" );
            ParsingUtilities.GetXmlAssetPathAndLoadAsset<Texture2D>( options, "ColorTexturePath", m_Content, ref ColorTexture );
            ParsingUtilities.GetXmlVector4Value( options, "Tint", ref Tint );
        }
        #endregion
    }
}
