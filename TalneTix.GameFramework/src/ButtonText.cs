/*
 * Lays out one line of text in which brace-wrapped placeholders such as {A} are drawn as glyphs
 * from a controller-button font. SetText splits the string with a regex into plain runs and
 * placeholder runs and adds one TextComponent per run to a child TextLayer object. It then places
 * the pieces left to right in viewport-relative units, centres the shorter font vertically against
 * the taller one, and shifts the whole row to match HorizontalAlignment around Position.X.
 * Changing TextSize, the fonts or the alignment has no effect until SetText runs again;
 * SetNaturalSize re-runs it with the last text.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
namespace TalneTix.GameFramework
{
    public class ButtonText : GameObject
    {
        /// <summary>
        /// Glyph height is TextSize times this value, e.g. 0.1 × 2 = 0.2 of the viewport height.
        /// </summary>
        public float ButtonFontRelativeSize = 2f;
        public SpriteFont ButtonFont;
        public TextHorizontalAlignment HorizontalAlignment = TextHorizontalAlignment.Center;
        public bool IsShadowed = true;
        public Vector2 Position = new Vector2(0.5f, 0.5f);
        public SpriteFont TextFont;
        /// <summary>
        /// Fraction of the viewport height used as each plain-text piece's line height.
        /// </summary>
        public float TextSize = 0.1f;
        private float m_Alpha = 1f;
        /// <summary>
        /// Maps each recognised placeholder to the single character the button font draws for it;
        /// any other placeholder the regex finds falls back to plain text.
        /// </summary>
        private Dictionary<string, string> m_GlyphMappings = new Dictionary<string, string>
        {
            {
                "{LeftStick}",
                " "
            },
            {
                "{DPad}",
                "!"
            },
            {
                "{RightStick}",
                "\""
            },
            {
                "{Back}",
                "#"
            },
            {
                "{Guide}",
                "$"
            },
            {
                "{Start}",
                "%"
            },
            {
                "{X}",
                "&"
            },
            {
                "{A}",
                "'"
            },
            {
                "{Y}",
                "("
            },
            {
                "{B}",
                ")"
            },
            {
                "{RS}",
                "*"
            },
            {
                "{RT}",
                "+"
            },
            {
                "{LT}",
                ","
            },
            {
                "{LS}",
                "-"
            }
        };
        /// <summary>
        /// Child object that owns every piece built by SetText; it is emptied and refilled on each
        /// call.
        /// </summary>
        private GameObject m_TextLayer;
        private RenderableComponent m_TopLevelRenderable;
        /// <summary>
        /// Kept so SetNaturalSize can rebuild the layout without the caller passing the text again.
        /// </summary>
        private string m_LastSetText = "";
        public float Alpha
        {
            get
            {
                return this.m_Alpha;
            }
            // Only the pieces that exist now are changed, and the Add methods do not copy m_Alpha,
            // so pieces built by a later SetText start with their own default alpha.
            set
            {
                this.m_Alpha = value;
                for (int i = 0; i < this.m_TextLayer.Components.Count; i++)
                {
                    TextComponent textComponent = this.m_TextLayer.Components[i] as TextComponent;
                    textComponent.Alpha = value;
                }
            }
        }
        public bool Visible
        {
            get
            {
                return this.m_TopLevelRenderable.Visible;
            }
            set
            {
                this.m_TopLevelRenderable.Visible = value;
            }
        }
        /// <summary>
        /// Loads both fonts up front and creates the layer that SetText fills; the renderable added
        /// here is the one that Visible toggles.
        /// </summary>
        public ButtonText(GameObject parent) : base("ButtonText", parent)
        {
            this.ButtonFont = base.GetContentManager().Load<SpriteFont>("GameFrameworkContent/Fonts/ControllerButtonFont");
            this.TextFont = base.GetContentManager().Load<SpriteFont>("GameFrameworkContent/Fonts/DebugFont");
            this.m_TextLayer = new GameObject("TextLayer", this);
            this.m_TopLevelRenderable = new RenderableComponent();
            base.AddComponent(this.m_TopLevelRenderable);
        }
        /// <summary>
        /// Recomputes TextSize from the text font and the graphics device, then rebuilds, because
        /// the existing pieces keep the size they were created with.
        /// </summary>
        public void SetNaturalSize()
        {
            this.TextSize = TextComponent.GetNaturalSize(this.TextFont, base.Game.GraphicsDevice);
            this.SetText(this.m_LastSetText);
        }
        /// <summary>
        /// Rebuilds every piece from scratch and positions them; call it after changing any public
        /// layout field.
        /// </summary>
        public void SetText(string text)
        {
            this.m_TextLayer.EmptyComponents();
            this.m_LastSetText = text;
            // Matches a brace pair around word characters, e.g. in "Press {A} to jump" it finds
            // "{A}" at index 6, giving the runs "Press ", "{A}" and " to jump".
            MatchCollection matchCollection = Regex.Matches(text, "\\{\\w+\\}");
            int textStart = 0;
            foreach (Match match in matchCollection)
            {
                // The run between the previous match's end and this match's start; it is empty
                // when two placeholders touch or the text starts with one, and AddNormalText skips
                // empty runs.
                this.AddNormalText(text.Substring(textStart, match.Index - textStart));
                this.AddButtonText(match.Value);
                textStart = match.Index + match.Length;
            }
            // Adds the tail after the last match, or the whole string when there are no
            // placeholders.
            this.AddNormalText(text.Substring(textStart));
            float totalWidth = 0f;
            Vector2 viewportSize = new Vector2(base.Game.GraphicsDevice.Viewport.Width, base.Game.GraphicsDevice.Viewport.Height);
            float textOffsetY = 0f;
            float glyphOffsetY = 0f;
            // The shorter kind of piece is pushed down by half the height difference, e.g.
            // TextSize 0.1 and a glyph size of 0.2 move plain text down by 0.05.
            float glyphSize = this.TextSize * this.ButtonFontRelativeSize;
            if (glyphSize > this.TextSize)
            {
                textOffsetY = (glyphSize - this.TextSize) / 2f;
            }
            else
            {
                glyphOffsetY = (this.TextSize - glyphSize) / 2f;
            }
            foreach (FrameworkComponent component in this.m_TextLayer.Components)
            {
                TextComponent textComponent = component as TextComponent;
                if (textComponent != null)
                {
                    // MeasureString gives pixels at the font's native size; scaling by the target
                    // line height over LineSpacing and dividing by the viewport converts this to
                    // viewport fractions. For example, Size 0.1 on a 720-pixel viewport is 72
                    // pixels, which is a scale of 3 for a font with LineSpacing 24.
                    Vector2 pieceSize = textComponent.Font.MeasureString(textComponent.TextBuilder);
                    float lineHeight = textComponent.Size * viewportSize.Y;
                    float scale = lineHeight / textComponent.Font.LineSpacing;
                    pieceSize /= viewportSize;
                    pieceSize *= scale;
                    // The row is first laid out starting at x = 0, and totalWidth accumulates the
                    // widths; the alignment pass below moves it into place.
                    textComponent.Position.X = totalWidth;
                    textComponent.Position.Y = this.Position.Y;
                    totalWidth += pieceSize.X;
                    // Glyph pieces are told apart by font, so an unmapped placeholder drawn in
                    // TextFont gets the plain-text offset.
                    if (textComponent.Font == this.ButtonFont)
                    {
                        textComponent.Position.Y += glyphOffsetY;
                    }
                    else
                    {
                        textComponent.Position.Y += textOffsetY;
                    }
                }
            }
            // For example, Center with Position.X 0.5 and a total width of 0.4 gives an offset of
            // 0.3, so the row spans 0.3 to 0.7.
            float alignmentOffset = 0f;
            switch (this.HorizontalAlignment)
            {
                case TextHorizontalAlignment.Left:
                    alignmentOffset = this.Position.X;
                    break;
                case TextHorizontalAlignment.Center:
                    alignmentOffset = this.Position.X - totalWidth / 2f;
                    break;
                case TextHorizontalAlignment.Right:
                    alignmentOffset = this.Position.X - totalWidth;
                    break;
            }
            foreach (FrameworkComponent component in this.m_TextLayer.Components)
            {
                TextComponent textComponent = component as TextComponent;
                if (textComponent != null)
                {
                    textComponent.Position.X += alignmentOffset;
                }
            }
        }
        /// <summary>
        /// Each piece is left-aligned, so its Position.X is its left edge, which the running-width
        /// layout in SetText depends on.
        /// </summary>
        private void AddNormalText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            TextComponent textComponent = new TextComponent();
            textComponent.Font = this.TextFont;
            textComponent.Size = this.TextSize;
            textComponent.TextBuilder.Append(text);
            textComponent.IsShadowed = this.IsShadowed;
            textComponent.HorizontalAlignment = TextHorizontalAlignment.Left;
            this.m_TextLayer.AddComponent(textComponent);
        }
        /// <summary>
        /// An unrecognised placeholder such as "{Foo}" is kept as literal text. Mapped glyphs are
        /// unshadowed and scaled by ButtonFontRelativeSize.
        /// </summary>
        private void AddButtonText(string placeholder)
        {
            if (string.IsNullOrEmpty(placeholder))
            {
                return;
            }
            if (!this.m_GlyphMappings.ContainsKey(placeholder))
            {
                this.AddNormalText(placeholder);
                return;
            }
            TextComponent textComponent = new TextComponent();
            textComponent.Font = this.ButtonFont;
            textComponent.TextBuilder.Append(this.m_GlyphMappings[placeholder]);
            textComponent.IsShadowed = false;
            textComponent.Size = this.TextSize * this.ButtonFontRelativeSize;
            textComponent.HorizontalAlignment = TextHorizontalAlignment.Left;
            this.m_TextLayer.AddComponent(textComponent);
        }
    }
}
