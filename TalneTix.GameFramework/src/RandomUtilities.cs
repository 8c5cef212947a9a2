using System;

namespace TalneTix.GameFramework
{
    public static class RandomUtilities
    {
        #region Declarations
        private static Random s_Random = new Random( );
        #endregion

        #region Public Functions
        /// <summary>
        /// A uniform value from min up to, but not including, max.
        /// </summary>
        public static float Between( float min, float max )
        {
            return min + (float)s_Random.NextDouble( ) * ( max - min );
        }
        #endregion
    }
}
