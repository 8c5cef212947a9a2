using BEPUphysics;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Holds the physics space of a scene and steps it every frame while IsActive. The stepping
    /// runs on a child object of the owner, so it also stops while the owner's subtree is frozen.
    /// </summary>
    public class PhysicsSpaceComponent : FrameworkComponent
    {
        #region Declarations
        public Space Space;

        private bool m_IsActive;
        private GameObject m_Stepper;
        #endregion

        #region Properties
        /// <summary>
        /// Components are told nothing when they are added, so the stepper joins the owner the
        /// first time this is set.
        /// </summary>
        public bool IsActive
        {
            get { return m_IsActive; }
            set
            {
                m_IsActive = value;

                if( m_Stepper == null )
                {
                    m_Stepper = new GameObject( "PhysicsStepper", Owner );
                    m_Stepper.AddComponent( new UpdateableComponent( Step ) );
                }
            }
        }
        #endregion

        #region Constructor
        public PhysicsSpaceComponent( )
        {
            Space = new Space( );
        }
        #endregion

        #region Private Functions
        private void Step( GameTime gameTime )
        {
            if( m_IsActive )
            {
                Space.Update( (float)gameTime.ElapsedGameTime.TotalSeconds );
            }
        }
        #endregion
    }
}
