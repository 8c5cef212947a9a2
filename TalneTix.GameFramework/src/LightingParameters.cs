using System.Collections.Generic;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// An ambient light, one directional light and point lights. Screens build one to create and
    /// configure their light components; the render manager's copy is refreshed each frame from
    /// the components in the visible scene.
    /// </summary>
    public class LightingParameters
    {
        #region Declarations
        public AmbientLightComponent Ambient;
        public DirectionalLightComponent Directional;
        public List<PointLightComponent> Points;
        #endregion

        #region Constructor
        public LightingParameters( )
        {
            Points = new List<PointLightComponent>( );
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Takes the first ambient and directional light found (null when none) and every point
        /// light, in scene order.
        /// </summary>
        public void Update( Locator locator )
        {
            List<FrameworkComponent> found = locator.GetComponents( typeof( AmbientLightComponent ) );
            Ambient = found.Count > 0 ? (AmbientLightComponent)found[0] : null;

            found = locator.GetComponents( typeof( DirectionalLightComponent ) );
            Directional = found.Count > 0 ? (DirectionalLightComponent)found[0] : null;

            Points.Clear( );

            foreach( FrameworkComponent point in locator.GetComponents( typeof( PointLightComponent ) ) )
            {
                Points.Add( (PointLightComponent)point );
            }
        }
        #endregion
    }
}
