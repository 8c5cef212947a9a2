using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Renders the shadow casters' depth, seen from the directional light, into a shadow map that
    /// the materials sample. One split covers the whole scene.
    /// </summary>
    public class ShadowManager
    {
        #region Declarations
        public RenderTarget2D ShadowMap;
        /// <summary>
        /// Light view times orthographic projection around RenderManager.SceneExtents.
        /// </summary>
        public Matrix ShadowViewProjection;

        private const int ShadowMapSize = 1024;
        private GameObject m_RootObject;
        #endregion

        #region Constructor
        public ShadowManager( GameObject rootObject )
        {
            m_RootObject = rootObject;
            Shader = rootObject.GetContentManager( ).Load<Effect>( "GameFrameworkContent/Effects/Shadow" );
            ShadowViewProjection = Matrix.Identity;
        }
        #endregion

        #region Public Functions
        public Effect Shader { get; private set; }

        /// <summary>
        /// Creates the shadow map. Only one split is drawn, whatever the split values.
        /// </summary>
        public void InitializeShadows( float[] splits )
        {
            ShadowMap = new RenderTarget2D( m_RootObject.Game.GraphicsDevice, ShadowMapSize, ShadowMapSize, false,
                SurfaceFormat.Single, DepthFormat.Depth24 );
        }

        /// <summary>
        /// Clears the map to the far depth, then draws every shadow caster into it. Without a
        /// directional light the map stays clear, so nothing is shadowed.
        /// </summary>
        public void DrawShadowMaps( )
        {
            RenderManager renderManager = m_RootObject.Game.RenderManager;
            GraphicsDevice graphics = renderManager.Graphics;

            graphics.SetRenderTarget( ShadowMap );
            graphics.Clear( Color.White );

            if( renderManager.Lights.Directional == null )
            {
                return;
            }

            // An orthographic box around the sphere that holds the scene, looking at its centre
            // from the light's side.
            BoundingSphere scene = BoundingSphere.CreateFromBoundingBox( renderManager.SceneExtents );
            float radius = scene.Radius + 1f;
            Vector3 toLight = Vector3.Normalize( renderManager.Lights.Directional.Direction );
            Vector3 up = Math.Abs( toLight.Y ) > 0.5f ? Vector3.Forward : Vector3.Up;
            Matrix view = Matrix.CreateLookAt( scene.Center + toLight * radius, scene.Center, up );

            ShadowViewProjection = view * Matrix.CreateOrthographic( radius * 2, radius * 2, 0, radius * 2 );
            Shader.Parameters["gShadowViewProjXf"].SetValue( ShadowViewProjection );

            graphics.BlendState = BlendState.Opaque;
            graphics.DepthStencilState = DepthStencilState.Default;
            renderManager.DrawNormalModels( null, true );
            renderManager.DrawInstancedModels( null, true );
        }
        #endregion
    }
}
