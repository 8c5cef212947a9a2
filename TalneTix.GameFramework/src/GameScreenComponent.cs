using System;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Transition data of one screen or popup; the ScreenManager drives it. Every change of
    /// TransitionPosition is passed on to OnTransitionChanged.
    /// </summary>
    public class GameScreenComponent : FrameworkComponent
    {
        #region Declarations
        private float m_TransitionPosition;
        #endregion

        #region Properties
        public float TransitionOnTime { get; set; }
        public float TransitionOffTime { get; set; }
        public ScreenTransitionState TransitionState { get; set; }
        public bool IsOnTop { get; set; }
        public bool PreserveOnRemoval { get; set; }
        public Action<float> OnTransitionChanged { get; set; }

        /// <summary>
        /// From 0 (off) to 1 (fully on).
        /// </summary>
        public float TransitionPosition
        {
            get
            {
                return m_TransitionPosition;
            }
            set
            {
                if( value == m_TransitionPosition )
                {
                    return;
                }

                m_TransitionPosition = value;

                if( OnTransitionChanged != null )
                {
                    OnTransitionChanged( value );
                }
            }
        }
        #endregion
    }
}
