using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A named look from the material set. Each material class shares one effect, so scene and
    /// shadow parameters are pushed once per class, material parameters once per draw batch.
    /// </summary>
    public abstract class Material
    {
        #region Declarations
        protected GraphicsDevice m_Graphics;
        protected ContentManager m_Content;

        /// <summary>
        /// 0 is drawn opaque, 1 alpha-blended after it.
        /// </summary>
        public int GroupId { get; private set; }
        public bool CastsShadows { get; private set; }
        public abstract Effect Shader { get; }
        #endregion

        #region Constructor
        protected Material( MaterialSetComponent materialSet )
        {
            m_Graphics = materialSet.Graphics;
            m_Content = materialSet.Content;
        }
        #endregion

        #region Public Functions
        public virtual void ApplyMaterialParameters( )
        {
        }

        /// <summary>
        /// Camera and lights go to the shared effect. Parameters the effect lacks are skipped, and
        /// missing lights are given black so they add nothing.
        /// </summary>
        public void ApplySceneParameters( CameraComponent camera, LightingParameters lights, SkyCubeComponent skyCube )
        {
            if( camera != null )
            {
                SetShaderParameterIfExists( "gViewProjXf", camera.View * camera.Projection );
                SetShaderParameterIfExists( "gEyePosition", camera.ViewInverse.Translation );
            }

            SetShaderParameterIfExists( "gAmbientColor", lights.Ambient != null ? lights.Ambient.Color : Vector4.Zero );

            if( lights.Directional != null )
            {
                SetShaderParameterIfExists( "gDirLightDirection", Vector3.Normalize( lights.Directional.Direction ) );
                SetShaderParameterIfExists( "gDirLightColor", lights.Directional.Color );
            }
            else
            {
                SetShaderParameterIfExists( "gDirLightColor", Vector4.Zero );
            }

            for( int i = 0; i < 2; i++ )
            {
                bool exists = i < lights.Points.Count;
                SetShaderParameterIfExists( "gPointLight" + i + "Color", exists ? lights.Points[i].Color : Vector4.Zero );
                SetShaderParameterIfExists( "gPointLight" + i + "Position", exists ? lights.Points[i].Position : Vector3.Zero );
                SetShaderParameterIfExists( "gPointLight" + i + "Radius", exists ? lights.Points[i].Radius : 1f );
            }
        }

        public void ApplyShadowParameters( ShadowManager shadowManager )
        {
            SetShaderParameterIfExists( "gShadowMap", shadowManager.ShadowMap );
            SetShaderParameterIfExists( "gShadowViewProjXf", shadowManager.ShadowViewProjection );
        }

        public virtual Texture2D GetColorTexture( )
        {
            return null;
        }

        public virtual Vector4 GetTint( )
        {
            return Vector4.One;
        }

        /// <summary>
        /// Reads the GroupId and CastsShadows attributes of the material's node; absent ones keep
        /// their values.
        /// </summary>
        public virtual void LoadSettings( XElement materialNode )
        {
            GroupId = (int?)materialNode.Attribute( "GroupId" ) ?? GroupId;
            CastsShadows = (bool?)materialNode.Attribute( "CastsShadows" ) ?? CastsShadows;
        }
        #endregion

        #region Protected Functions
        protected void SetShaderParameterIfExists( string name, Texture2D value )
        {
            EffectParameter parameter = Shader.Parameters[name];

            if( parameter != null )
            {
                parameter.SetValue( value );
            }
        }

        protected void SetShaderParameterIfExists( string name, Vector4 value )
        {
            EffectParameter parameter = Shader.Parameters[name];

            if( parameter != null )
            {
                parameter.SetValue( value );
            }
        }

        protected void SetShaderParameterIfExists( string name, Vector3 value )
        {
            EffectParameter parameter = Shader.Parameters[name];

            if( parameter != null )
            {
                parameter.SetValue( value );
            }
        }

        protected void SetShaderParameterIfExists( string name, float value )
        {
            EffectParameter parameter = Shader.Parameters[name];

            if( parameter != null )
            {
                parameter.SetValue( value );
            }
        }

        protected void SetShaderParameterIfExists( string name, Matrix value )
        {
            EffectParameter parameter = Shader.Parameters[name];

            if( parameter != null )
            {
                parameter.SetValue( value );
            }
        }
        #endregion
    }
}
