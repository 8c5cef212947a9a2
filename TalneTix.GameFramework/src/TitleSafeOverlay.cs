/*
 * Builds the outline in its constructor by calling AddLine four times, and each call adds a
 * separate SpriteComponent that loads the Blank texture and is tinted red.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Outlines the title-safe area, the centred 80% of the screen, with four thin red lines.
    /// </summary>
    public class TitleSafeOverlay : GameObject
    {
        #region Constructor
        public TitleSafeOverlay( GameObject parent ) : base( "TitleSafeOverlay", parent )
        {
            // The top and bottom lines sit at 0.1 and 0.9 of the height, the side lines at 0.1 and
            // 0.9 of the width, and each is 0.8 long.
            AddLine( new Vector2( 0.5f, 0.1f ), new Vector2( 0.8f, 0.004f ) );
            AddLine( new Vector2( 0.5f, 0.9f ), new Vector2( 0.8f, 0.004f ) );
            AddLine( new Vector2( 0.1f, 0.5f ), new Vector2( 0.002f, 0.8f ) );
            AddLine( new Vector2( 0.9f, 0.5f ), new Vector2( 0.002f, 0.8f ) );
        }
        #endregion

        #region Private Functions
        private void AddLine( Vector2 position, Vector2 size )
        {
            SpriteComponent line = new SpriteComponent( );
            line.Texture = GetContentManager( ).Load<Texture2D>( "GameFrameworkContent/Textures/Blank" );
            line.Tint = Color.Red.ToVector4( );
            line.Position = position;
            line.Size = size;
            AddComponent( line );
        }
        #endregion
    }
}
