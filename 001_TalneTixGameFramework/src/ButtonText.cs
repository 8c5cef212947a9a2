using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
namespace TalneTix.GameFramework
{
    /// <summary>
    /// Lays out a line of text in which placeholders such as {A} are drawn as controller button
    /// glyphs from a separate font.
    /// </summary>
    public class ButtonText : GameObject
    {
        public float ButtonFontRelativeSize = 2f;
        public SpriteFont ButtonFont;
        public TextHorizontalAlignment HorizontalAlignment = TextHorizontalAlignment.Center;
        public bool IsShadowed = true;
        public Vector2 Position = new Vector2(0.5f, 0.5f);
        public SpriteFont TextFont;
        public float TextSize = 0.1f;
        private float m_Alpha = 1f;
        /// <summary>
        /// Maps each placeholder to the character that draws its icon in ButtonFont. Placeholders
        /// missing from this table are shown as plain text.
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
        private GameObject m_TextLayer;
        private RenderableComponent m_TopLevelRenderable;
        private string m_LastSetText = "";
        /// <summary>
        /// Pushes the value to every piece of the current text layer; pieces made by a later
        /// SetText start at TextComponent's own alpha.
        /// </summary>
        public float Alpha
        {
            get
            {
                return this.m_Alpha;
            }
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
        /// The text layer is a child object that SetText rebuilds, while the top-level renderable
        /// carries the visibility flag.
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
        /// Re-runs SetText so the pieces already shown pick up the new size.
        /// </summary>
        public void SetNaturalSize()
        {
            this.TextSize = TextComponent.GetNaturalSize(this.TextFont, base.Game.GraphicsDevice);
            this.SetText(this.m_LastSetText);
        }
        /// <summary>
        /// Splits the text on {Word} tokens into alternating text and glyph pieces, lays them left
        /// to right, then shifts the whole run for the alignment. Calling again throws away all
        /// previous pieces.
        /// </summary>
        public void SetText(string text)
        {
            this.m_TextLayer.EmptyComponents();
            this.m_LastSetText = text;
            MatchCollection matchCollection = Regex.Matches(text, "\\{\\w+\\}");
            int num = 0;
            foreach (Match match in matchCollection)
            {
                // Text before the first token or between two tokens; empty runs are skipped in
                // AddNormalText.
                string text2 = text.Substring(num, match.Index - num);
                this.AddNormalText(text2);
                this.AddButtonText(match.Value);
                num = match.Index + match.Length;
            }
            string text3 = text.Substring(num);
            this.AddNormalText(text3);
            // Running width of the pieces laid so far, as a fraction of the viewport width.
            float num2 = 0f;
            Vector2 value = new Vector2((float)base.Game.GraphicsDevice.Viewport.Width, (float)base.Game.GraphicsDevice.Viewport.Height);
            float num3 = 0f;
            float num4 = 0f;
            // Glyphs are drawn at ButtonFontRelativeSize times the text size, so the smaller of
            // the two fonts is pushed down by half the height difference to share a centre line.
            // With the default 2 and TextSize 0.1, glyphs are 0.2 and plain text moves down by
            // 0.05.
            float num5 = this.TextSize * this.ButtonFontRelativeSize;
            if (num5 > this.TextSize)
            {
                num3 = (num5 - this.TextSize) / 2f;
            }
            else
            {
                num4 = (this.TextSize - num5) / 2f;
            }
            using (List<FrameworkComponent>.Enumerator enumerator = this.m_TextLayer.Components.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    FrameworkComponent current = enumerator.Current;
                    TextComponent textComponent = current as TextComponent;
                    if (textComponent != null)
                    {
                        // Converts a pixel measure to screen fractions: Size times viewport height
                        // gives the target line height in pixels, and dividing by the font's
                        // LineSpacing gives the scale applied to the measured string.
                        Vector2 vector = textComponent.Font.MeasureString(textComponent.TextBuilder);
                        float num6 = (float)textComponent.Size * value.Y;
                        float num7 = num6 / (float)textComponent.Font.LineSpacing;
                        vector /= value;
                        vector *= num7;
                        textComponent.Position.X = num2;
                        textComponent.Position.Y = this.Position.Y;
                        num2 += vector.X;
                        if (textComponent.Font == this.ButtonFont)
                        {
                            textComponent.Position.Y += num4;
                        }
                        else
                        {
                            textComponent.Position.Y += num3;
                        }
                    }
                }
            }
            // Offset added to every piece once the total width is known; Center puts half the
            // width either side of Position.X.
            float num8 = 0f;
            TextHorizontalAlignment horizontalAlignment = this.HorizontalAlignment;
            if (horizontalAlignment != TextHorizontalAlignment.Left)
            {
                if (horizontalAlignment != TextHorizontalAlignment.Center)
                {
                    if (horizontalAlignment == TextHorizontalAlignment.Right)
                    {
                        num8 = this.Position.X - num2;
                    }
                }
                else
                {
                    num8 = this.Position.X - num2 / 2f;
                }
            }
            else
            {
                num8 = this.Position.X;
            }
            using (List<FrameworkComponent>.Enumerator enumerator2 = this.m_TextLayer.Components.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    FrameworkComponent current2 = enumerator2.Current;
                    TextComponent textComponent2 = current2 as TextComponent;
                    if (textComponent2 != null)
                    {
                        textComponent2.Position.X += num8;
                    }
                }
            }
        }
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
        /// Placeholder is the whole match including braces, since the mapping keys include them.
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
            // Glyphs are never shadowed, whatever IsShadowed says.
            textComponent.IsShadowed = false;
            textComponent.Size = this.TextSize * this.ButtonFontRelativeSize;
            textComponent.HorizontalAlignment = TextHorizontalAlignment.Left;
            this.m_TextLayer.AddComponent(textComponent);
        }
    }
}
