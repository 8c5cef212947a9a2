/*
 * Material for textured surfaces with specular settings. It holds a colour texture, a tint, and
 * specular power and amount, fills them from an XML material node, and passes them to the shader
 * by name before the base material applies its own parameters. The effect is loaded once into a
 * static field and shared by every instance; the graphics profile seen on first access chooses
 * either the HiDef effect or a texture-only one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;
namespace TalneTix.GameFramework
{
    public class TexShad : Material
    {
        public Texture2D ColorTexture;
        public float SpecularPower;
        public float SpecularAmount;
        public Vector4 Tint;
        /// <summary>
        /// Static, so whichever profile first reads Shader decides the effect for every later
        /// TexShad.
        /// </summary>
        private static Effect m_Shader;
        public override Effect Shader
        {
            get
            {
                if (TexShad.m_Shader == null)
                {
                    if (this.m_Graphics.GraphicsProfile == GraphicsProfile.HiDef)
                    {
                        TexShad.m_Shader = this.m_Content.Load<Effect>("HiDefFrameworkContent/Effects/Materials/TexShad");
                    }
                    else
                    {
                        TexShad.m_Shader = this.m_Content.Load<Effect>("GameFrameworkContent/Effects/Materials/Tex");
                    }
                }
                return TexShad.m_Shader;
            }
        }
        public TexShad(MaterialSetComponent materialSet) : base(materialSet)
        {
            this.ColorTexture = null;
            this.SpecularPower = 10f;
            this.SpecularAmount = 0.5f;
            this.Tint = Color.White.ToVector4();
        }
        /// <summary>
        /// The same four parameter names are sent whichever of the two effects was loaded.
        /// </summary>
        public override void ApplyMaterialParameters()
        {
            base.SetShaderParameterIfExists("gColorTex", this.ColorTexture);
            base.SetShaderParameterIfExists("gTint", this.Tint);
            base.SetShaderParameterIfExists("gSpecularAmount", this.SpecularAmount);
            base.SetShaderParameterIfExists("gSpecularPower", this.SpecularPower);
            base.ApplyMaterialParameters();
        }
        public override Texture2D GetColorTexture()
        {
            return this.ColorTexture;
        }
        public override Vector4 GetTint()
        {
            return this.Tint;
        }
        /// <summary>
        /// The base settings load first. A blank texture is then assigned so that a node without
        /// Options, or without a texture path, still has a texture to bind. Specular values and
        /// tint otherwise keep the constructor defaults of 10, 0.5 and white.
        /// </summary>
        public override void LoadSettings(XElement materialNode)
        {
            base.LoadSettings(materialNode);
            this.ColorTexture = this.m_Content.Load<Texture2D>("GameFrameworkContent/Textures/Blank");
            XElement optionsNode = materialNode.Element("Options");
            if (optionsNode == null)
            {
                return;
            }
            // Fields are passed by ref so each helper can overwrite the default in place.
            ParsingUtilities.GetXmlAssetPathAndLoadAsset<Texture2D>(optionsNode, "ColorTexturePath", this.m_Content, ref this.ColorTexture);
            ParsingUtilities.GetXmlFloatValue(optionsNode, "SpecularPower", ref this.SpecularPower);
            ParsingUtilities.GetXmlFloatValue(optionsNode, "SpecularAmount", ref this.SpecularAmount);
            ParsingUtilities.GetXmlVector4Value(optionsNode, "Tint", ref this.Tint);
        }
    }
}
