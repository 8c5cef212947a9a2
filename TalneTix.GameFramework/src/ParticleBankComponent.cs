using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The named particle systems of a particle file. Unlike the other banks it adds itself to its
    /// owner.
    /// </summary>
    public class ParticleBankComponent : FrameworkComponent
    {
        #region Declarations
        public Dictionary<string, ParticleSystem> Systems;

        private GraphicsDevice m_Graphics;
        private Texture2D m_Texture;
        private string m_Path;
        #endregion

        #region Constructor
        public ParticleBankComponent( GameObject owner, string path )
        {
            m_Graphics = owner.Game.GraphicsDevice;
            m_Texture = owner.GetContentManager( ).Load<Texture2D>( "GameFrameworkContent/Textures/Particle" );
            m_Path = path;
            Systems = new Dictionary<string, ParticleSystem>( );
            Reload( );
            owner.AddComponent( this );
        }
        #endregion

        #region Public Functions
        public ParticleSystem this[string name]
        {
            get { return Systems[name]; }
        }

        /// <summary>
        /// Re-reads the file; existing systems keep their particles and take the new settings.
        /// </summary>
        public void Reload( )
        {
            foreach( XElement node in XDocument.Load( m_Path ).Root.Elements( "ParticleSystem" ) )
            {
                string name = (string)node.Attribute( "Name" );
                ParticleSystem system;

                if( !Systems.TryGetValue( name, out system ) )
                {
                    system = new ParticleSystem( m_Graphics, m_Texture, new ParticleSettings( ) );
                    Systems.Add( name, system );
                }

                system.Settings.LoadSettings( node );
            }
        }
        #endregion
    }
}
