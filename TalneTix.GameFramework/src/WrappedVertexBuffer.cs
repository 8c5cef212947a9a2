using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The instance stream of one model and material: for each owner an 80-byte record of the four
    /// rows of its world matrix and its InstanceTint, laid out as
    /// RenderManager.InstanceVertexDeclaration.
    /// </summary>
    public class WrappedVertexBuffer
    {
        #region Declarations
        public List<InstancedModelComponent> Owners;

        private struct InstanceData
        {
            public Matrix World;
            public Vector4 Tint;
        }

        private GraphicsDevice m_Graphics;
        private VertexDeclaration m_Declaration;
        private DynamicVertexBuffer m_VertexBuffer;
        private InstanceData[] m_Instances;
        #endregion

        #region Constructor
        public WrappedVertexBuffer( GraphicsDevice graphics, VertexDeclaration declaration, ModelAndMaterial modelAndMaterial )
        {
            m_Graphics = graphics;
            m_Declaration = declaration;
            ModelAndMaterial = modelAndMaterial;
            Owners = new List<InstancedModelComponent>( );
            m_Instances = new InstanceData[0];
        }
        #endregion

        #region Public Functions
        public ModelAndMaterial ModelAndMaterial { get; private set; }

        public Model Model
        {
            get { return ModelAndMaterial.Model; }
        }

        public Material Material
        {
            get { return ModelAndMaterial.Material; }
        }

        public int Count
        {
            get { return Owners.Count; }
        }

        public DynamicVertexBuffer GetVertexBuffer( )
        {
            return m_VertexBuffer;
        }

        /// <summary>
        /// Writes the owners' current transforms and tints into the vertex buffer, growing it to
        /// twice the needed size when it is too small.
        /// </summary>
        public void Update( )
        {
            if( m_Instances.Length < Owners.Count )
            {
                m_Instances = new InstanceData[Owners.Count * 2];

                if( m_VertexBuffer != null )
                {
                    m_VertexBuffer.Dispose( );
                }

                m_VertexBuffer = new DynamicVertexBuffer( m_Graphics, m_Declaration, m_Instances.Length, BufferUsage.WriteOnly );
            }

            for( int i = 0; i < Owners.Count; i++ )
            {
                Owners[i].Owner.GetTransform( out m_Instances[i].World );
                m_Instances[i].Tint = Owners[i].InstanceTint;
            }

            m_VertexBuffer.SetData( m_Instances, 0, Owners.Count, SetDataOptions.Discard );
        }
        #endregion
    }
}
