using Microsoft.Xna.Framework.Graphics;
using System.Runtime.CompilerServices;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The key of an instanced batch: equal when both the model and the material are the same
    /// instances.
    /// </summary>
    public class ModelAndMaterial
    {
        #region Declarations
        public Model Model;
        public Material Material;
        #endregion

        #region Constructor
        public ModelAndMaterial( Model model, Material material )
        {
            Model = model;
            Material = material;
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Orders by material first, so batches that share a material sort next to each other, then
        /// by model.
        /// </summary>
        public static int Compare( ModelAndMaterial x, ModelAndMaterial y )
        {
            int result = RuntimeHelpers.GetHashCode( x.Material ).CompareTo( RuntimeHelpers.GetHashCode( y.Material ) );

            if( result == 0 )
            {
                result = RuntimeHelpers.GetHashCode( x.Model ).CompareTo( RuntimeHelpers.GetHashCode( y.Model ) );
            }

            return result;
        }

        public override bool Equals( object obj )
        {
            ModelAndMaterial other = obj as ModelAndMaterial;
            return other != null && other.Model == Model && other.Material == Material;
        }

        public override int GetHashCode( )
        {
            return RuntimeHelpers.GetHashCode( Model ) * 31 + RuntimeHelpers.GetHashCode( Material );
        }
        #endregion
    }
}
