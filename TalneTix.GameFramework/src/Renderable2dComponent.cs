namespace TalneTix.GameFramework
{
    /// <summary>
    /// Base of everything the 2D pass draws; a component with Visible false is skipped.
    /// </summary>
    public class Renderable2dComponent : FrameworkComponent
    {
        #region Properties
        public bool Visible { get; set; }
        #endregion

        #region Constructor
        public Renderable2dComponent( )
        {
            Visible = true;
        }
        #endregion
    }
}
