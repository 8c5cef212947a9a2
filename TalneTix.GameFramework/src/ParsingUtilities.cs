/*
 * Each reader first gets the child's trimmed text through GetChildText, which returns null for a
 * missing element or child. The caller's ref value is then replaced only when text exists, so
 * defaults survive. Vector readers split that text on commas and parse each part as a float.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Reads values from child elements of a data file element: floats in invariant culture, and
    /// vectors as comma-separated floats. A missing element or child leaves the value unchanged.
    /// </summary>
    public static class ParsingUtilities
    {
        #region Public Functions
        public static void GetXmlFloatValue( XElement element, string name, ref float value )
        {
            string text = GetChildText( element, name );

            if( text != null )
            {
                // With the invariant culture, "1.5" reads as one and a half even where the
                // machine's culture uses a comma as the decimal separator.
                value = float.Parse( text, CultureInfo.InvariantCulture );
            }
        }

        public static void GetXmlVector3Value( XElement element, string name, ref Vector3 value )
        {
            float[] parts = GetFloats( element, name );

            if( parts != null )
            {
                // Parts after the third are ignored.
                value = new Vector3( parts[0], parts[1], parts[2] );
            }
        }

        public static void GetXmlVector4Value( XElement element, string name, ref Vector4 value )
        {
            float[] parts = GetFloats( element, name );

            if( parts != null )
            {
                value = new Vector4( parts[0], parts[1], parts[2], parts[3] );
            }
        }

        /// <summary>
        /// The child's text is an asset name, loaded through content.
        /// </summary>
        public static void GetXmlAssetPathAndLoadAsset<T>( XElement element, string name, ContentManager content, ref T asset )
        {
            string text = GetChildText( element, name );

            if( text != null )
            {
                // The asset is loaded only when the child exists; otherwise the caller's current
                // asset stays.
                asset = content.Load<T>( text );
            }
        }
        #endregion

        #region Private Functions
        private static string GetChildText( XElement element, string name )
        {
            // A null element counts as absent, so callers may pass an optional section directly.
            if( element == null || element.Element( name ) == null )
            {
                return null;
            }

            // Trimming lets indented or multi-line element text parse.
            return element.Element( name ).Value.Trim( );
        }

        private static float[] GetFloats( XElement element, string name )
        {
            string text = GetChildText( element, name );

            if( text == null )
            {
                return null;
            }

            // For example, "0, -9.8, 0" splits into "0", " -9.8" and " 0". float.Parse's default
            // style accepts the surrounding spaces, giving 0, -9.8 and 0.
            return Array.ConvertAll( text.Split( ',' ), part => float.Parse( part, CultureInfo.InvariantCulture ) );
        }
        #endregion
    }
}
