using System.Collections.Generic;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Groups the frame's models into draw batches: plain models by model and material, instanced
    /// models into one instance buffer per model and material, and the material classes in use.
    /// </summary>
    public class ModelSortManager
    {
        #region Declarations
        /// <summary>
        /// One representative material per material class in use this frame.
        /// </summary>
        public List<Material> MaterialTypes;
        /// <summary>
        /// Lists of components sharing a model and material; never empty.
        /// </summary>
        public List<List<ModelComponent>> NormalModels;
        /// <summary>
        /// The buffers with instances this frame, sorted so equal materials are adjacent.
        /// </summary>
        public List<WrappedVertexBuffer> InstancedModelBuffers;

        private GameObject m_RootObject;
        /// <summary>
        /// Buffers are kept between frames so their vertex buffers are reused.
        /// </summary>
        private Dictionary<ModelAndMaterial, WrappedVertexBuffer> m_Buffers;
        private WrappedBufferComparer m_Comparer;
        #endregion

        #region Constructor
        public ModelSortManager( GameObject rootObject )
        {
            m_RootObject = rootObject;
            MaterialTypes = new List<Material>( );
            NormalModels = new List<List<ModelComponent>>( );
            InstancedModelBuffers = new List<WrappedVertexBuffer>( );
            m_Buffers = new Dictionary<ModelAndMaterial, WrappedVertexBuffer>( );
            m_Comparer = new WrappedBufferComparer( );
        }
        #endregion

        #region Public Functions
        public void Sort( List<FrameworkComponent> instancedModels, List<FrameworkComponent> standardModels )
        {
            MaterialTypes.Clear( );
            NormalModels.Clear( );
            InstancedModelBuffers.Clear( );

            for( int i = 0; i < standardModels.Count; i++ )
            {
                ModelComponent model = (ModelComponent)standardModels[i];
                List<ModelComponent> batch = NormalModels.Find( list => list[0].Model == model.Model && list[0].Material == model.Material );

                if( batch == null )
                {
                    batch = new List<ModelComponent>( );
                    NormalModels.Add( batch );
                    AddMaterialType( model.Material );
                }

                batch.Add( model );
            }

            foreach( WrappedVertexBuffer buffer in m_Buffers.Values )
            {
                buffer.Owners.Clear( );
            }

            for( int i = 0; i < instancedModels.Count; i++ )
            {
                InstancedModelComponent model = (InstancedModelComponent)instancedModels[i];
                ModelAndMaterial key = new ModelAndMaterial( model.Model, model.Material );
                WrappedVertexBuffer buffer;

                if( !m_Buffers.TryGetValue( key, out buffer ) )
                {
                    buffer = new WrappedVertexBuffer( m_RootObject.Game.GraphicsDevice,
                        m_RootObject.Game.RenderManager.InstanceVertexDeclaration, key );
                    m_Buffers.Add( key, buffer );
                }

                if( buffer.Owners.Count == 0 )
                {
                    InstancedModelBuffers.Add( buffer );
                    AddMaterialType( model.Material );
                }

                buffer.Owners.Add( model );
            }

            InstancedModelBuffers.Sort( m_Comparer );

            for( int i = 0; i < InstancedModelBuffers.Count; i++ )
            {
                InstancedModelBuffers[i].Update( );
            }
        }
        #endregion

        #region Private Functions
        private void AddMaterialType( Material material )
        {
            if( !MaterialTypes.Exists( type => type.GetType( ) == material.GetType( ) ) )
            {
                MaterialTypes.Add( material );
            }
        }
        #endregion
    }
}
