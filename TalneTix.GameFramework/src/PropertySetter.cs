namespace TalneTix.GameFramework
{
    /// <summary>
    /// Writes a value of type TValue into some property of Target.
    /// </summary>
    public abstract class PropertySetter<TTarget, TValue>
    {
        #region Properties
        public TTarget Target { get; private set; }
        #endregion

        #region Constructor
        protected PropertySetter( TTarget target )
        {
            Target = target;
        }
        #endregion

        #region Public Functions
        public abstract void SetValue( TValue value );
        #endregion
    }
}
