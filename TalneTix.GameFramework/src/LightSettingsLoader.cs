/*
 * Reads an XML lighting file and writes its values in place into an existing LightingParameters,
 * touching only the lights that object already holds. Values come from the document root's child
 * elements named Ambient, Directional0, Point0 and Point1, and the ParsingUtilities helpers write
 * each one through a ref field. A light that is null, or a point light beyond the second, is left
 * exactly as it was.
 */
using Microsoft.Xna.Framework;
using System.Xml;
using System.Xml.Linq;
using System.IO;

namespace TalneTix.GameFramework
{
    public class LightSettingsLoader
    {
        #region Public Functions
        /// <summary>
        /// The lights argument must be non-null and its Points collection must exist, since
        /// Points.Count is read even when no point lights are used.
        /// </summary>
        public static void Load( string path, LightingParameters lights )
        {
            using StreamReader srAsset = File.OpenText( path );

            // Ignoring DTDs and leaving the resolver null means a DOCTYPE is skipped rather than
            // processed, and no external resource is fetched while parsing.
            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            XDocument xDocument = XDocument.Load( XmlReader.Create( srAsset, readerSettings ) );

            if( lights.Ambient != null )
            {
                ParsingUtilities.GetXmlVector4Value( xDocument.Root.Element( "Ambient" ), "Color", ref lights.Ambient.Color );
            }

            if( lights.Directional != null )
            {
                ParsingUtilities.GetXmlVector4Value( xDocument.Root.Element( "Directional0" ), "Color", ref lights.Directional.Color );
                ParsingUtilities.GetXmlVector3Value( xDocument.Root.Element( "Directional0" ), "Direction", ref lights.Directional.Direction );
            }

            // Only the first two point lights are read; with three in Points, the third keeps
            // whatever values it already had.
            if( lights.Points.Count > 0 )
            {
                ParsingUtilities.GetXmlVector4Value( xDocument.Root.Element( "Point0" ), "Color", ref lights.Points[0].Color );
                ParsingUtilities.GetXmlVector3Value( xDocument.Root.Element( "Point0" ), "Position", ref lights.Points[0].Position );
                ParsingUtilities.GetXmlFloatValue( xDocument.Root.Element( "Point0" ), "Radius", ref lights.Points[0].Radius );
            }

            if( lights.Points.Count > 1 )
            {
                ParsingUtilities.GetXmlVector4Value( xDocument.Root.Element( "Point1" ), "Color", ref lights.Points[1].Color );
                ParsingUtilities.GetXmlVector3Value( xDocument.Root.Element( "Point1" ), "Position", ref lights.Points[1].Position );
                ParsingUtilities.GetXmlFloatValue( xDocument.Root.Element( "Point1" ), "Radius", ref lights.Points[1].Radius );
            }

            // The using closes the reader as well when parsing throws.
            srAsset.Close( );
        }
        #endregion
    }
}
