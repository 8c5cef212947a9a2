namespace TalneTix.GameFramework
{
    /// <summary>
    /// A child object that creates and holds a single component of type T.
    /// </summary>
    public class ComponentWrapper<T> : GameObject where T : FrameworkComponent, new()
    {
        #region Properties
        public T Component { get; private set; }
        #endregion

        #region Constructor
        public ComponentWrapper( GameObject parent ) : this( typeof( T ).Name, parent )
        {
        }

        public ComponentWrapper( string name, GameObject parent ) : base( name, parent )
        {
            Component = new T( );
            AddComponent( Component );
        }
        #endregion
    }
}
