using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public static class GeometryUtilities
    {
        #region Public Functions
        /// <summary>
        /// The box around the bounding spheres of every mesh the sort manager holds, placed by bone
        /// and owner transforms; an empty box at the origin when there are none.
        /// </summary>
        public static BoundingBox GetExtents( ModelSortManager sortManager )
        {
            BoundingBox extents = new BoundingBox( );
            bool isEmpty = true;
            Matrix[] bones = Resources.MatrixArrays.Take( );
            Matrix world;

            foreach( var list in sortManager.NormalModels )
            {
                foreach( ModelComponent model in list )
                {
                    model.Owner.GetTransform( out world );
                    AddModel( model.Model, world, ref bones, ref extents, ref isEmpty );
                }
            }

            foreach( WrappedVertexBuffer buffer in sortManager.InstancedModelBuffers )
            {
                foreach( InstancedModelComponent model in buffer.Owners )
                {
                    model.Owner.GetTransform( out world );
                    AddModel( model.Model, world, ref bones, ref extents, ref isEmpty );
                }
            }

            Resources.MatrixArrays.GiveBack( bones );
            return extents;
        }
        #endregion

        #region Private Functions
        private static void AddModel( Model model, Matrix world, ref Matrix[] bones, ref BoundingBox extents, ref bool isEmpty )
        {
            if( bones.Length < model.Bones.Count )
            {
                System.Array.Resize( ref bones, model.Bones.Count );
            }

            model.CopyAbsoluteBoneTransformsTo( bones );

            foreach( ModelMesh mesh in model.Meshes )
            {
                BoundingBox box = BoundingBox.CreateFromSphere( mesh.BoundingSphere.Transform( bones[mesh.ParentBone.Index] * world ) );
                extents = isEmpty ? box : BoundingBox.CreateMerged( extents, box );
                isEmpty = false;
            }
        }
        #endregion
    }
}
