using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Text drawn by RenderManager.Draw2dComponents. Position is the top of the text as fractions
    /// of the viewport and Size its line height as a fraction of the viewport height.
    /// </summary>
    public class TextComponent : Renderable2dComponent
    {
        #region Declarations
        public Vector2 Position;
        public SpriteFont Font { get; set; }
        public float Size { get; set; }
        public TextHorizontalAlignment HorizontalAlignment { get; set; }
        public bool IsShadowed { get; set; }
        public StringBuilder TextBuilder { get; private set; }
        /// <summary>
        /// The text is drawn with this colour, alpha included; White by default.
        /// </summary>
        public Color Color { get; set; }
        /// <summary>
        /// Kept in the alpha channel of Color, so setting Color afterwards replaces it.
        /// </summary>
        public float Alpha
        {
            get
            {
                return Color.A / 255f;
            }
            set
            {
                Color = new Color( Color.R, Color.G, Color.B, (byte)( value * 255 ) );
            }
        }
        #endregion

        #region Constructor
        public TextComponent( ) : this( 16 )
        {
        }

        /// <summary>
        /// Capacity is the initial capacity of TextBuilder.
        /// </summary>
        public TextComponent( int capacity )
        {
            TextBuilder = new StringBuilder( capacity );
            Color = Color.White;
            Size = 0.05f;
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// The Size at which the font is drawn unscaled: one LineSpacing in viewport heights.
        /// </summary>
        public static float GetNaturalSize( SpriteFont font, GraphicsDevice graphicsDevice )
        {
            return (float)font.LineSpacing / graphicsDevice.Viewport.Height;
        }

        public void SetNaturalSize( GraphicsDevice graphicsDevice )
        {
            Size = GetNaturalSize( Font, graphicsDevice );
        }

        /// <summary>
        /// Breaks the text into lines at spaces so no line is longer than the given number of
        /// characters, unless a single word is.
        /// </summary>
        public void WrapText( int maxCharactersPerLine )
        {
            string[] words = TextBuilder.ToString( ).Split( ' ' );
            TextBuilder.Length = 0;
            int lineLength = 0;

            foreach( string word in words )
            {
                if( lineLength > 0 && lineLength + 1 + word.Length > maxCharactersPerLine )
                {
                    TextBuilder.Append( '\n' );
                    lineLength = 0;
                }
                else if( lineLength > 0 )
                {
                    TextBuilder.Append( ' ' );
                    lineLength++;
                }

                TextBuilder.Append( word );
                lineLength += word.Length;
            }
        }
        #endregion
    }
}
