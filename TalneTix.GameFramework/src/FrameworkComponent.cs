namespace TalneTix.GameFramework
{
    /// <summary>
    /// Base of every component. Owner is set when the component is added to an object.
    /// </summary>
    public class FrameworkComponent
    {
        #region Properties
        public GameObject Owner { get; internal set; }
        #endregion
    }
}
