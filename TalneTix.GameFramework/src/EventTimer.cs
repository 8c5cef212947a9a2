using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Runs each armed action once, the given number of seconds after Start. It is a child object
    /// updated with its parent, so it pauses while its parent's subtree is frozen.
    /// </summary>
    public class EventTimer : GameObject
    {
        #region Declarations
        private List<KeyValuePair<float, Action>> m_Events;
        private float m_Time;
        private bool m_IsRunning;
        #endregion

        #region Constructor
        public EventTimer( GameObject parent ) : base( "EventTimer", parent )
        {
            m_Events = new List<KeyValuePair<float, Action>>( );
            AddComponent( new UpdateableComponent( Update ) );
        }
        #endregion

        #region Public Functions
        public void At( float seconds, Action action )
        {
            m_Events.Add( new KeyValuePair<float, Action>( seconds, action ) );
        }

        /// <summary>
        /// Starts the clock from zero.
        /// </summary>
        public void Start( )
        {
            m_Time = 0;
            m_IsRunning = true;
        }
        #endregion

        #region Private Functions
        private void Update( GameTime gameTime )
        {
            if( !m_IsRunning )
            {
                return;
            }

            m_Time += (float)gameTime.ElapsedGameTime.TotalSeconds;

            for( int i = 0; i < m_Events.Count; i++ )
            {
                if( m_Events[i].Key <= m_Time )
                {
                    Action action = m_Events[i].Value;
                    m_Events.RemoveAt( i );
                    i--;
                    action( );
                }
            }
        }
        #endregion
    }
}
