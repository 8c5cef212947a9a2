using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The named materials of a materials file. Every lookup of a name hands out the same
    /// instance, so a change made through one caller is seen by all.
    /// </summary>
    public class MaterialSetComponent : FrameworkComponent
    {
        #region Declarations
        internal GraphicsDevice Graphics;
        internal ContentManager Content;

        private Dictionary<string, Material> m_Materials;
        private string m_Path;
        #endregion

        #region Constructor
        /// <summary>
        /// Loads the file at once; the caller still adds the component to owner.
        /// </summary>
        public MaterialSetComponent( GameObject owner, string path )
        {
            Graphics = owner.Game.GraphicsDevice;
            Content = owner.GetContentManager( );
            m_Materials = new Dictionary<string, Material>( );
            m_Path = path;
            Reload( );
        }
        #endregion

        #region Public Functions
        public Material this[string name]
        {
            get { return m_Materials[name]; }
        }

        /// <summary>
        /// Re-reads the file. A material whose class is unchanged is updated in place; a new name
        /// or class gets a new instance of the TalneTix.GameFramework class named by Class.
        /// </summary>
        public void Reload( )
        {
            foreach( XElement materialNode in XDocument.Load( m_Path ).Root.Elements( "Material" ) )
            {
                string name = (string)materialNode.Attribute( "Name" );
                Type type = Type.GetType( "TalneTix.GameFramework." + (string)materialNode.Attribute( "Class" ) );
                Material material;

                if( !m_Materials.TryGetValue( name, out material ) || material.GetType( ) != type )
                {
                    material = (Material)Activator.CreateInstance( type, this );
                    m_Materials[name] = material;
                }

                material.LoadSettings( materialNode );
            }
        }
        #endregion
    }
}
