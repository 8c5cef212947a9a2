using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Reusable scratch arrays for bone transforms. An array taken may be shorter than needed;
    /// the caller grows it and gives the grown one back.
    /// </summary>
    public class MatrixArrayPool
    {
        #region Declarations
        private Stack<Matrix[]> m_Arrays = new Stack<Matrix[]>( );
        #endregion

        #region Public Functions
        public Matrix[] Take( )
        {
            return m_Arrays.Count > 0 ? m_Arrays.Pop( ) : new Matrix[16];
        }

        public void GiveBack( Matrix[] array )
        {
            m_Arrays.Push( array );
        }
        #endregion
    }
}
