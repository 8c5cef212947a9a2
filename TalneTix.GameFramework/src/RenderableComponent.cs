namespace TalneTix.GameFramework
{
    /// <summary>
    /// Visibility gate: while Visible is false, nothing in the owner's subtree is drawn, updated
    /// or given input.
    /// </summary>
    public class RenderableComponent : FrameworkComponent
    {
        #region Properties
        public bool Visible { get; set; }
        #endregion

        #region Constructor
        public RenderableComponent( )
        {
            Visible = true;
        }
        #endregion
    }
}
