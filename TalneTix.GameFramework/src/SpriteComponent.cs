/*
 * Holds the data for drawing one texture in 2D: position and size as viewport fractions, with
 * defaults of (0.5, 0.5) and (1, 1), plus alpha and tint. SetNaturalSize sizes the sprite to the
 * texture's pixel dimensions relative to the current viewport.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
namespace TalneTix.GameFramework
{
    public class SpriteComponent : Renderable2dComponent
    {
        public float Alpha;
        public Vector2 Position;
        public Vector2 Size;
        public Texture2D Texture;
        public Vector4 Tint;
        public SpriteComponent()
        {
            this.Alpha = 1f;
            this.Position = new Vector2(0.5f, 0.5f);
            this.Size = new Vector2(1f, 1f);
            this.Visible = true;
            this.Tint = Color.White.ToVector4();
        }
        public void SetNaturalSize()
        {
            if (this.Texture == null)
            {
                return;
            }
            // For example, a 256×128 texture on a 1280×720 viewport gets a size of about (0.2,
            // 0.178); the result goes stale if the viewport changes later.
            this.Size = new Vector2((float)this.Texture.Width / this.Texture.GraphicsDevice.Viewport.Width, (float)this.Texture.Height / this.Texture.GraphicsDevice.Viewport.Height);
        }
    }
}
