namespace TalneTix.GameFramework
{
    /// <summary>
    /// Pools shared by the whole framework.
    /// </summary>
    public static class Resources
    {
        public static MatrixArrayPool MatrixArrays = new MatrixArrayPool( );
    }
}
