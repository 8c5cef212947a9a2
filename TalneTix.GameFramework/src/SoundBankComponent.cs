using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Named sound cues read from an XML file: each Cue element has a Name attribute, the sound's
    /// asset name in Sound and an optional Looping flag. One-shot cues play a new voice on every
    /// Play; a looping cue has a single instance that Play starts and SetVolume adjusts.
    /// </summary>
    public class SoundBankComponent : FrameworkComponent
    {
        #region Declarations
        private Dictionary<string, SoundEffect> m_Sounds = new Dictionary<string, SoundEffect>( );
        private Dictionary<string, SoundEffectInstance> m_Loops = new Dictionary<string, SoundEffectInstance>( );
        private Dictionary<string, float> m_LoopVolumes = new Dictionary<string, float>( );
        private float m_MasterVolume = 1f;

        /// <summary>
        /// Scales every cue; looping cues that are already playing change at once.
        /// </summary>
        public float MasterVolume
        {
            get
            {
                return m_MasterVolume;
            }
            set
            {
                m_MasterVolume = value;

                foreach( KeyValuePair<string, SoundEffectInstance> loop in m_Loops )
                {
                    loop.Value.Volume = m_LoopVolumes[loop.Key] * value;
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Loads the sounds through the owner's content manager; the caller adds the component.
        /// </summary>
        public SoundBankComponent( GameObject owner, string path )
        {
            foreach( XElement cue in XDocument.Load( path ).Root.Elements( "Cue" ) )
            {
                string name = (string)cue.Attribute( "Name" );
                SoundEffect sound = owner.GetContentManager( ).Load<SoundEffect>( (string)cue.Element( "Sound" ) );

                if( (bool?)cue.Element( "Looping" ) == true )
                {
                    SoundEffectInstance instance = sound.CreateInstance( );
                    instance.IsLooped = true;
                    m_Loops[name] = instance;
                    m_LoopVolumes[name] = 1f;
                }
                else
                {
                    m_Sounds[name] = sound;
                }
            }
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Starts a looping cue if it is not playing yet, or plays a one-shot cue.
        /// </summary>
        public void Play( string cueName )
        {
            SoundEffectInstance loop;

            if( m_Loops.TryGetValue( cueName, out loop ) )
            {
                loop.Volume = m_LoopVolumes[cueName] * m_MasterVolume;
                loop.Play( );
                return;
            }

            m_Sounds[cueName].Play( m_MasterVolume, 0, 0 );
        }

        /// <summary>
        /// Sets a looping cue's own volume, 0 to 1, before MasterVolume is applied.
        /// </summary>
        public void SetVolume( string cueName, float volume )
        {
            m_LoopVolumes[cueName] = volume;
            m_Loops[cueName].Volume = volume * m_MasterVolume;
        }
        #endregion
    }
}
