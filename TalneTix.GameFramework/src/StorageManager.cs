namespace TalneTix.GameFramework
{
    /// <summary>
    /// Names the container the game's save data goes in.
    /// </summary>
    public class StorageManager
    {
        #region Declarations
        public string DefaultContainerName;
        #endregion
    }
}
