/*
 * Owns the shared rendering state for one game object tree and runs each frame's 3D and 2D
 * drawing. Draw is the per-frame entry point: it animates and sorts the model components,
 * refreshes lights, the camera and the scene bounds, and pushes scene parameters to every material
 * type before running each enabled rendering stage in list order. The public draw methods rely on
 * the Camera and sort results that Draw has just prepared, and most return early when there is no
 * camera. Shadow parameters are applied at most once per frame, by whichever normal or instanced
 * model draw outside a shadow pass runs first. Draw2dComponents is separate and places text and
 * sprites in coordinates normalised to the viewport.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using System;
using System.Linq;
using System.Collections.Generic;

namespace TalneTix.GameFramework
{
    public class RenderManager
    {
        #region Declarations
        /// <summary>
        /// Camera is derived from this object's CameraComponent each frame; while this is null,
        /// Camera keeps the value it had.
        /// </summary>
        public GameObject ActiveCamera;
        public CameraComponent Camera { get; private set; }
        public GameTime CurrentTime;
        public BlurPostProcess BlurPostProcess;
        public GraphicsDevice Graphics;
        public HdrPostProcess HdrPostProcess;
        /// <summary>
        /// Five Vector4 elements at 16-byte steps (offsets 0 to 64) give an 80-byte per-instance
        /// record, tagged with blend-weight usage indices 0 to 4.
        /// </summary>
        public VertexDeclaration InstanceVertexDeclaration;        
        public LightingParameters Lights;
        public GameObject RootObject;
        public BoundingBox SceneExtents;
        public ShadowManager ShadowManager;
        public ModelSortManager SortManager;
        public SpriteBatch SpriteBatch;
        public List<RenderingStage> Stages;
        public WigglePostProcess WigglePostProcess;

        private AvatarAnimation m_AvatarAnimation;
        private Effect m_CopyShader;
        /// <summary>
        /// Cleared at the start of Draw and set by ApplyShadowParameters, so shadow parameters go
        /// to the materials once per frame, after anything a stage did before its first model draw.
        /// </summary>
        private bool m_ShadowMapsAppliedThisFrame;
        private Model m_SkyCubeModel;
        private Effect m_SkyCubeEffect;
        /// <summary>
        /// Reused two-slot binding array for instanced draws: slot 0 holds mesh geometry and slot 1
        /// holds per-instance data.
        /// </summary>
        private VertexBufferBinding[] m_VertexBufferBindings;
        #endregion


        #region Constructor
        public RenderManager( GameObject rootObject )
        {
            Stages = new List<RenderingStage>( );

            RootObject = rootObject;
            Graphics = RootObject.Game.GraphicsDevice;
            SpriteBatch = new SpriteBatch( Graphics );

            SortManager = new ModelSortManager( RootObject );
            m_CopyShader = RootObject.GetContentManager( ).Load<Effect>( "GameFrameworkContent/Effects/Post/Copy" );
            Lights = new LightingParameters( );
            ShadowManager = new ShadowManager( RootObject );

            m_SkyCubeEffect = RootObject.GetContentManager( ).Load<Effect>( "GameFrameworkContent/Effects/SkyCube" );
            m_SkyCubeModel = RootObject.GetContentManager( ).Load<Model>( "GameFrameworkContent/Models/SkyCube" );

            HdrPostProcess = new HdrPostProcess( RootObject, SpriteBatch );
            BlurPostProcess = new BlurPostProcess( RootObject, SpriteBatch );
            WigglePostProcess = new WigglePostProcess( this );

            InstanceVertexDeclaration = new VertexDeclaration(
                new VertexElement( 0, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0 ),
                new VertexElement( 16, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 1 ),
                new VertexElement( 32, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 2 ),
                new VertexElement( 48, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 3 ),
                new VertexElement( 64, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 4 )
            );

            m_VertexBufferBindings = new VertexBufferBinding[2];
        }
        #endregion
        #region Public Functions
        /// <summary>
        /// Pushes the shadow manager's state to every material type and marks it done for this
        /// frame, so the lazy checks in the model draw methods skip it afterwards.
        /// </summary>
        public void ApplyShadowParameters( )
        {
            for( int i = 0; i < SortManager.MaterialTypes.Count; i++ )
            {
                SortManager.MaterialTypes[i].ApplyShadowParameters( ShadowManager );
            }

            m_ShadowMapsAppliedThisFrame = true;
        }

        /// <summary>
        /// The copy shader draws the source over the viewport bounds under the current blend state,
        /// and Immediate mode is used so that the custom effect is applied to the draw. The
        /// destination stays bound as the render target after the call returns.
        /// </summary>
        public void CopyRenderTarget( Texture2D source, RenderTarget2D destination, bool discardAlpha )
        {
            m_CopyShader.Parameters["gDiscardAlpha"].SetValue( discardAlpha );

            Graphics.SetRenderTarget( destination );
            SpriteBatch.Begin( SpriteSortMode.Immediate, Graphics.BlendState, null, null, null, m_CopyShader );
            SpriteBatch.Draw( source, Graphics.Viewport.Bounds, Color.White );
            SpriteBatch.End( );
        }



        /// <summary>
        /// The order matters: the sort must finish before the scene extents are measured from it,
        /// and the camera must be refreshed before it is handed to the materials.
        /// </summary>
        public void Draw( GameTime gameTime )
        {
            CurrentTime = gameTime;

            PrepareAndSortModels( gameTime );
            Lights.Update( RootObject.Game.Locator );
            UpdateCameraProperties( );
            UpdateSceneExtents( );
            // Reset before any stage runs, so the first model draw outside a shadow pass
            // re-applies shadow parameters, after any shadow stage has drawn.
            m_ShadowMapsAppliedThisFrame = false;

            SkyCubeComponent skyCubeComponent = null;
            // Only the first sky cube component is used; when there is none, the materials receive
            // null.
            List<FrameworkComponent> skyCubeComponents = RootObject.Game.Locator.GetComponents( typeof( SkyCubeComponent ) );

            if( skyCubeComponents.Count > 0 )
            {
                skyCubeComponent = (SkyCubeComponent) skyCubeComponents[0];
            }

            for( int groupIndex = 0; groupIndex < SortManager.MaterialTypes.Count; groupIndex++ )
            {
                SortManager.MaterialTypes[groupIndex].ApplySceneParameters(
                    Camera, Lights, skyCubeComponent );
            }

            for( int i = 0; i < Stages.Count; i++ )
            {
                RenderingStage stage = Stages[i];

                if( stage.Enabled )
                {
                    stage.Draw( gameTime );
                }
            }
        }

        /// <summary>
        /// Text size and position are fractions of the viewport, so the 2D layout scales with
        /// resolution. Each renderable is checked on its own as text and as sprite.
        /// </summary>
        public void Draw2dComponents( GameTime gameTime )
        {
            SpriteBatch.Begin( SpriteSortMode.Immediate, BlendState.NonPremultiplied );
            Viewport viewport = Graphics.Viewport;
            int viewportWidth = viewport.Width;
            int viewportHeight = Graphics.Viewport.Height;

            List<FrameworkComponent> renderables = RootObject.Game.Locator.GetComponents( typeof( Renderable2dComponent ) );

            for( int i = 0; i < renderables.Count; i++ )
            {
                TextComponent textComponent = renderables[i] as TextComponent;

                if( textComponent != null )
                {
                    // Size is a fraction of viewport height; for example, Size 0.05 at 720 pixels
                    // gives 36 pixels, which with a LineSpacing of 24 gives a scale of 1.5.
                    float desiredPointSize = textComponent.Size * viewportHeight;
                    float scale = desiredPointSize / textComponent.Font.LineSpacing;

                    // The origin is measured in unscaled font units, because DrawString applies
                    // the scale after placing the origin, so right and centre alignment hold at
                    // any size.
                    Vector2 textMeasurement = textComponent.Font.MeasureString( textComponent.TextBuilder );
                    Vector2 origin;
                    
                    switch( textComponent.HorizontalAlignment )
                    {
                        case TextHorizontalAlignment.Right:
                            origin = new Vector2( textMeasurement.X, 0 );
                            break;
                        case TextHorizontalAlignment.Center:
                            origin = new Vector2( textMeasurement.X / 2, 0 );
                            break;
                        default: // Case TextHorizontalAlignment.Left:
                            origin = Vector2.Zero;
                            break;
                    }

                    // For example, Position (0.5, 0.1) on a 1280x720 viewport gives the pixel
                    // point (640, 72).
                    Vector2 position = new Vector2( textComponent.Position.X * viewportWidth, textComponent.Position.Y * viewportHeight );

                    if( textComponent.IsShadowed )
                    {
                        // The shadow offset grows with the text; Size 0.05 gives a 2-pixel offset
                        // on each axis, drawn in black at the component's Alpha before the text
                        // itself.
                        Vector2 shadowOffset = new Vector2( 40, 40 ) * textComponent.Size;
                        Color color = new Color( 0, 0, 0, textComponent.Alpha );

                        SpriteBatch.DrawString( textComponent.Font, textComponent.TextBuilder, position + shadowOffset, color, 0, origin, scale, SpriteEffects.None, 0 );
                    }

                    SpriteBatch.DrawString( textComponent.Font, textComponent.TextBuilder, position, textComponent.Color, 0, origin, scale, SpriteEffects.None, 0 );
                }

                SpriteComponent spriteComponent = renderables[i] as SpriteComponent;

                if( spriteComponent != null )
                {
                    // The sprite is centred on Position; for example, Position (0.5, 0.5) and Size
                    // (0.2, 0.1) on a 1280x720 viewport give the rectangle (512, 324, 256, 72).
                    Rectangle spriteBounds = new Rectangle( (int)( ( spriteComponent.Position.X - spriteComponent.Size.X / 2 ) * viewportWidth ),
                                                            (int)( ( spriteComponent.Position.Y - spriteComponent.Size.Y / 2 ) * viewportHeight ),
                                                            (int)( spriteComponent.Size.X * viewportWidth ),
                                                            (int)( spriteComponent.Size.Y * viewportHeight ) );

                    // The tint's own alpha is multiplied by the component's Alpha, so either one
                    // can fade the sprite.
                    Color tint = new Color( spriteComponent.Tint.X, spriteComponent.Tint.Y, spriteComponent.Tint.Z, spriteComponent.Tint.W * spriteComponent.Alpha );

                    SpriteBatch.Draw( spriteComponent.Texture, spriteBounds, tint );
                }
            }

            SpriteBatch.End( );
        }

        /// <summary>
        /// Draws every material group outside a shadow pass, normal models first and then instanced
        /// ones, and does nothing without a camera.
        /// </summary>
        public void DrawAllModels( )
        {
            if( Camera == null )
            {
                return;
            }

            DrawNormalModels( null, false );
            DrawInstancedModels( null, false );
        }

        public void DrawModelsByGroup( int groupId )
        {
            if( Camera == null )
            {
                return;
            }

            DrawNormalModels( groupId, false );
            DrawInstancedModels( groupId, false );
        }

        /// <summary>
        /// Each avatar's renderer is created on first sight, but nothing is drawn until that
        /// renderer reports Ready, so a new avatar can miss its first frames. View and projection
        /// are read from ActiveCamera directly rather than from Camera.
        /// </summary>
        public void DrawAvatars( )
        {
            List<FrameworkComponent> avatars = RootObject.Game.Locator.GetComponents( typeof( AvatarComponent ) );

            for( int i = 0; i < avatars.Count; i++ )
            {
                AvatarComponent avatarComponent = (AvatarComponent)avatars[i];

                if( avatarComponent.Renderer == null )
                {
                    avatarComponent.Renderer = new AvatarRenderer( avatarComponent.Description, true );
                }

                if( avatarComponent.Renderer.State == AvatarRendererState.Ready )
                {
                    Matrix transform;
                    avatarComponent.Owner.GetTransform( out transform );
                    avatarComponent.Renderer.World = transform;
                    avatarComponent.Renderer.View = ActiveCamera.Find<CameraComponent>().View;
                    avatarComponent.Renderer.Projection = ActiveCamera.Find<CameraComponent>().Projection;

                    if( Lights.Ambient != null )
                    {
                        avatarComponent.Renderer.AmbientLightColor =
                            new Vector3( Lights.Ambient.Color.X, Lights.Ambient.Color.Y, Lights.Ambient.Color.Z );
                    }

                    if( Lights.Directional != null )
                    {
                        avatarComponent.Renderer.LightColor =
                            new Vector3( Lights.Directional.Color.X, Lights.Directional.Color.Y, Lights.Directional.Color.Z );

                        // The renderer receives the opposite of the directional light's Direction
                        // vector.
                        avatarComponent.Renderer.LightDirection = -Lights.Directional.Direction;
                    }

                    // AdjustedBindPose is static: it is built once, from the bind pose of the
                    // first ready avatar, and then shared by every avatar without a CustomPose.
                    if( AvatarComponent.AdjustedBindPose == null )
                    {
                        AvatarComponent.AdjustedBindPose =
                            new Matrix[avatarComponent.Renderer.BindPose.Count];

                        for( int boneIndex = 0; boneIndex < AvatarComponent.AdjustedBindPose.Length; boneIndex++ )
                        {
                            Vector3 scale;
                            Quaternion rotation;
                            Vector3 translation;

                            avatarComponent.Renderer.BindPose[boneIndex].Decompose( out scale, out rotation, out translation );

                            // Each bone keeps its rotation and drops its scale, while its
                            // translation is scaled by 0.01 times that bone's scale per axis; for
                            // example, translation (100, 0, 0) at scale (1, 1, 1) becomes (1, 0,
                            // 0).
                            AvatarComponent.AdjustedBindPose[boneIndex] = Matrix.Identity * Matrix.CreateFromQuaternion( rotation ) * Matrix.CreateTranslation( translation * .01f * scale );
                        }
                    }

                    Matrix[] currentPointer;

                    // A CustomPose on the component replaces the shared adjusted bind pose for
                    // that avatar.
                    if( avatarComponent.CustomPose != null )
                    {
                        currentPointer = avatarComponent.CustomPose;
                    }
                    else
                    {
                        currentPointer = AvatarComponent.AdjustedBindPose;
                    }

                    // The animation is made for the first ready avatar, as the renderer is on first draw.
                    if( m_AvatarAnimation == null )
                    {
                        m_AvatarAnimation = new AvatarAnimation( AvatarAnimationPreset.Stand0 );
                    }

                    m_AvatarAnimation.Update( TimeSpan.FromSeconds( 0 ), false );

                    avatarComponent.Renderer.Draw( currentPointer, new AvatarExpression( ) );
                }
            }
        }

        /// <summary>
        /// Draws each instanced buffer with its instances streamed from a second vertex stream. A
        /// null group id draws every group, and a shadow pass skips materials that do not cast
        /// shadows.
        /// </summary>
        public void DrawInstancedModels( int? materialGroupId, bool isShadowPass )
        {
            // The bone array comes from a shared pool and is returned at the end; if it is resized
            // here, the resized array is the one given back.
            Matrix[] bones = Resources.MatrixArrays.Take( );

            if( !m_ShadowMapsAppliedThisFrame && !isShadowPass )
            {
                ApplyShadowParameters( );
            }

            Model lastModel = null;
            Material lastMaterial = null;
            Effect effect = null;

            for( int i = 0; i < SortManager.InstancedModelBuffers.Count; i++ )
            {
                WrappedVertexBuffer buffer = SortManager.InstancedModelBuffers[i];

                // Bone transforms are refreshed before the group and shadow filters, so lastModel
                // always matches what the bones array holds, even for buffers that are skipped.
                if( buffer.Model != lastModel )
                {
                    if( bones.Length < buffer.Model.Bones.Count )
                    {
                        Array.Resize( ref bones, buffer.Model.Bones.Count );
                    }

                    buffer.Model.CopyAbsoluteBoneTransformsTo( bones );
                    lastModel = buffer.Model;
                }

                if( materialGroupId != null && buffer.Material.GroupId != materialGroupId.Value )
                {
                    continue;
                }

                if( isShadowPass && !buffer.Material.CastsShadows )
                {
                    continue;
                }

                // Effect state is set up only when the material changes, so consecutive buffers
                // that share a material reuse the effect as it was last set. In a shadow pass, the
                // shadow shader samples the material's colour texture.
                if( buffer.Material != lastMaterial )
                {
                    lastMaterial = buffer.Material;

                    if( isShadowPass )
                    {
                        effect = ShadowManager.Shader;
                        effect.Parameters["gColorTex"].SetValue(
                            buffer.Material.GetColorTexture( ) );
                    }
                    else
                    {
                        effect = buffer.Material.Shader;
                        buffer.Material.ApplyMaterialParameters( );
                    }

                    effect.CurrentTechnique = effect.Techniques["HardwareInstancing"];
                }

                foreach( ModelMesh mesh in buffer.Model.Meshes )
                {
                    // gWorldXf holds only the mesh's absolute bone transform; each instance's
                    // placement comes from the instance stream.
                    effect.Parameters["gWorldXf"].SetValue( bones[mesh.ParentBone.Index] );
                    DynamicVertexBuffer instanceBuffer = buffer.GetVertexBuffer( );

                    foreach( ModelMeshPart meshPart in mesh.MeshParts )
                    {
                        m_VertexBufferBindings[0] = new VertexBufferBinding( meshPart.VertexBuffer, meshPart.VertexOffset );
                        // Frequency 1 advances the instance stream once per instance, and
                        // DrawInstancedPrimitives repeats each mesh part buffer.Count times.
                        m_VertexBufferBindings[1] = new VertexBufferBinding( instanceBuffer, 0, 1 );

                        Graphics.SetVertexBuffers( m_VertexBufferBindings );
                        Graphics.Indices = meshPart.IndexBuffer;

                        foreach( EffectPass pass in effect.CurrentTechnique.Passes )
                        {
                            pass.Apply( );
                            Graphics.DrawInstancedPrimitives( PrimitiveType.TriangleList, 0, 0, meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount, buffer.Count );
                        }
                    }
                }
            }

            Resources.MatrixArrays.GiveBack( bones );
        }

        /// <summary>
        /// Draws each sorted list of model components, using the model and material of the list's
        /// first entry for the whole list. A null group id draws every group, and a shadow pass
        /// skips non-casting materials.
        /// </summary>
        public void DrawNormalModels( int? materialGroupId, bool isShadowPass )
        {
            Matrix[] bones = Resources.MatrixArrays.Take( );

            if( !m_ShadowMapsAppliedThisFrame && !isShadowPass )
            {
                ApplyShadowParameters( );
            }

            Model lastModel = null;
            Material lastMaterial = null;
            Matrix tempWorld;
            Effect effect = null;

            for( int i = 0; i < SortManager.NormalModels.Count; i++ )
            {
                List<ModelComponent> currentList = SortManager.NormalModels[i];
                Model model = currentList[0].Model;
                Material material = currentList[0].Material;

                if( materialGroupId != null && material.GroupId != materialGroupId.Value )
                {
                    continue;
                }

                if( isShadowPass && !material.CastsShadows )
                {
                    continue;
                }

                // Here the filters run first, so bone transforms are only copied for lists that
                // will actually draw.
                if( model != lastModel )
                {
                    if( bones.Length < model.Bones.Count )
                    {
                        Array.Resize( ref bones, model.Bones.Count );
                    }

                    model.CopyAbsoluteBoneTransformsTo( bones );
                    lastModel = model;
                }

                if( material != lastMaterial )
                {
                    lastMaterial = material;

                    if( isShadowPass )
                    {
                        effect = ShadowManager.Shader;
                        effect.Parameters["gColorTex"].SetValue(
                            material.GetColorTexture( ) );
                    }
                    else
                    {
                        effect = material.Shader;
                        material.ApplyMaterialParameters( );
                    }
                }

                // This next loop is a little gnarly, but it's just necessary to allow an arbitrary number of ModelComponents
                // to share a Model, but still allow each MeshPart to be hidden or revealed individually.

                foreach( ModelMesh mesh in model.Meshes )
                {
                    for( int modelIndex = 0; modelIndex < currentList.Count; modelIndex++ )
                    {
                        ModelComponent modelComponent = currentList[modelIndex];

                        // A null or empty filter shows every mesh. HideSelected skips the listed
                        // mesh names and ShowSelected skips every mesh not listed.
                        if( modelComponent.MeshFilter != null && modelComponent.MeshFilter.Length > 0 )
                        {
                            bool isContainedInFilterList = modelComponent.MeshFilter.Contains( mesh.Name );

                            if( isContainedInFilterList && modelComponent.MeshFilterMode == MeshFilterMode.HideSelected ||
                                !isContainedInFilterList && modelComponent.MeshFilterMode == MeshFilterMode.ShowSelected )
                            {
                                continue;
                            }
                        }
                        
                        modelComponent.Owner.GetTransform( out tempWorld );
                        // The mesh's bone transform is applied first, then the owning object's
                        // world transform.
                        effect.Parameters["gWorldXf"].SetValue( bones[mesh.ParentBone.Index] * tempWorld );

                        SkinnedModelComponent skinnedModel = currentList[modelIndex] as SkinnedModelComponent;

                        // The technique is chosen per component, because skinned and rigid
                        // components can share the same material shader.
                        if( skinnedModel != null )
                        {
                            effect.CurrentTechnique = effect.Techniques["NoInstancingSkinned"];
                            effect.Parameters["gSkinXfs"].SetValue( skinnedModel.GetSkinTransforms( ) );
                        }
                        else
                        {
                            effect.CurrentTechnique = effect.Techniques["NoInstancing"];
                        }

                        foreach( ModelMeshPart meshPart in mesh.MeshParts )
                        {
                            Graphics.SetVertexBuffer( meshPart.VertexBuffer, meshPart.VertexOffset );
                            Graphics.Indices = meshPart.IndexBuffer;

                            foreach( EffectPass pass in effect.CurrentTechnique.Passes )
                            {
                                pass.Apply( );
                                Graphics.DrawIndexedPrimitives( PrimitiveType.TriangleList, 0, 0, meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount );
                            }
                        }
                    }
                }
            }

            Resources.MatrixArrays.GiveBack( bones );
        }

        /// <summary>
        /// A null group id draws every particle system in every bank; otherwise only systems whose
        /// settings match the group are drawn. The camera's matrices are pushed to each system
        /// before it draws.
        /// </summary>
        public void DrawParticleSystems( GameTime gameTime, int? groupId )
        {
            if( Camera == null )
            {
                return;
            }

            List<FrameworkComponent> banks = RootObject.Game.Locator.GetComponents( typeof( ParticleBankComponent ) );

            for( int i = 0; i < banks.Count; i++ )
            {
                ParticleBankComponent bank = banks[i] as ParticleBankComponent;

                foreach( var particleSystem in bank.Systems.Values )
                {
                    if( groupId != null && particleSystem.Settings.GroupId != groupId.Value )
                    {
                        continue;
                    }

                    particleSystem.SetCamera( Camera.View, Camera.Projection );
                    particleSystem.Draw( gameTime );
                }
            }
        }

        /// <summary>
        /// Only the first sky cube component is drawn, using the first part of the first mesh and
        /// the first pass of the current technique.
        /// </summary>
        public void DrawSkyCube( )
        {
            List<FrameworkComponent> skyCubes = RootObject.Game.Locator.GetComponents( typeof( SkyCubeComponent ) );

            if( skyCubes.Count < 1 )
            {
                return;
            }

            SkyCubeComponent skyCube = (SkyCubeComponent)skyCubes[0];

            if( Camera == null )
            {
                return;
            }

            Matrix cameraView = Camera.View;
            // Zeroing the view translation keeps the cube centred on the viewer, so camera
            // movement never brings it closer; the cube's orientation is applied before the view
            // rotation.
            cameraView.Translation = Vector3.Zero;
            cameraView = skyCube.Orientation * cameraView;

            m_SkyCubeEffect.Parameters["gViewProjXf"].SetValue( cameraView * Camera.Projection );
            m_SkyCubeEffect.Parameters["gCubeTex"].SetValue( skyCube.CubeTexture );
            m_SkyCubeEffect.Parameters["gTint"].SetValue( skyCube.Tint );

            ModelMeshPart part = m_SkyCubeModel.Meshes[0].MeshParts[0];

            Graphics.SetVertexBuffer( part.VertexBuffer, part.VertexOffset );
            Graphics.Indices = part.IndexBuffer;

            m_SkyCubeEffect.CurrentTechnique.Passes[0].Apply( );
            Graphics.DrawIndexedPrimitives(
                PrimitiveType.TriangleList,
                0,
                0,
                part.NumVertices,
                part.StartIndex,
                part.PrimitiveCount );
        }
        #endregion
        #region Private Functions
        /// <summary>
        /// Skinned components have their animation advanced, then are added to the standard list,
        /// so they are sorted together with normal models.
        /// </summary>
        private void PrepareAndSortModels( GameTime gameTime )
        {
            List<FrameworkComponent> instancedModels = RootObject.Game.Locator.GetComponents( typeof( InstancedModelComponent ) );
            List<FrameworkComponent> standardModels = RootObject.Game.Locator.GetComponents( typeof( ModelComponent ) );
            List<FrameworkComponent> skinnedModels = RootObject.Game.Locator.GetComponents( typeof( SkinnedModelComponent ) );

            for( int i = 0; i < skinnedModels.Count; i++ )
            {
                ( (SkinnedModelComponent)skinnedModels[i] ).AdvanceAnimation( gameTime );
                standardModels.Add( skinnedModels[i] );
            }

            SortManager.Sort( instancedModels, standardModels );
        }

        /// <summary>
        /// Camera is refreshed only when ActiveCamera is set. View planes are then updated so that
        /// later draws in this frame see the current camera.
        /// </summary>
        private void UpdateCameraProperties( )
        {
            if( ActiveCamera != null )
            {
                Camera = ActiveCamera.Find<CameraComponent>( );
            }

            if( Camera == null )
            {
                return;
            }

            Camera.UpdateViewPlanes( );
        }

        private void UpdateSceneExtents( )
        {
            SceneExtents = GeometryUtilities.GetExtents( SortManager );
        }
        #endregion
    }
    #region WrappedBufferComparer Class
    /// <summary>
    /// Orders wrapped instance buffers by delegating to ModelAndMaterial.Compare on their combined
    /// model and material key.
    /// </summary>
    public class WrappedBufferComparer : IComparer<WrappedVertexBuffer>
    {
        #region Constructor
        public WrappedBufferComparer( )
        {
        }
        #endregion
        #region Public Functions
        public int Compare( WrappedVertexBuffer x, WrappedVertexBuffer y )
        {
            return ModelAndMaterial.Compare( x.ModelAndMaterial, y.ModelAndMaterial );
        }
        #endregion
    }
    #endregion
}
