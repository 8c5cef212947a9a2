/*
 * Text-only menu item that draws its label with one TextComponent. It fades in or out over 0.3
 * seconds by moving a transition position each frame, and draws white when selected and grey
 * otherwise. Show and Hide jump straight to the end state, while TransitionOn and TransitionOff
 * only set the direction and leave Update to do the moving.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class SimpleMenuItem : MenuItem
    {
        protected TextComponent m_Text;
        private bool m_IsTransitioningOn;
        private float m_TransitionPosition;

        public SpriteFont Font
        {
            get
            {
                return m_Text.Font;
            }
            set
            {
                m_Text.Font = value;
            }
        }

        /// <summary>
        /// Changing the size asks the menu to re-layout, because Size reports this height.
        /// </summary>
        public float FontSize
        {
            get
            {
                return this.m_Text.Size;
            }
            set
            {
                this.m_Text.Size = value;
                this.m_Menu.UpdateLayout();
            }
        }

        /// <summary>
        /// Rewrites the builder in place instead of replacing it.
        /// </summary>
        public string Label
        {
            get
            {
                return this.m_Text.TextBuilder.ToString();
            }
            set
            {
                this.m_Text.TextBuilder.Length = 0;
                this.m_Text.TextBuilder.Append(value);
            }
        }
        public override Vector2 Position
        {
            get
            {
                return this.m_Text.Position;
            }
            set
            {
                this.m_Text.Position = value;
            }
        }
        /// <summary>
        /// Width is a fixed 0.5 regardless of the label; only the height follows the font size.
        /// </summary>
        public override Vector2 Size
        {
            get
            {
                return new Vector2(0.5f, this.m_Text.Size);
            }
        }
        public SimpleMenuItem(Menu parent, string label, System.Action onClick = null) : base(parent)
        {
            // The delegate binds to the virtual Update, so a subclass's override is the one called
            // each frame.
            this.AddComponent(new UpdateableComponent(this.Update));
            this.m_Text = new TextComponent();
            this.m_Text.Font = this.GetContentManager().Load<SpriteFont>("GameFrameworkContent/Fonts/DebugFont");
            this.m_Text.Color = Color.White;
            this.m_Text.HorizontalAlignment = TextHorizontalAlignment.Center;
            this.m_Text.IsShadowed = true;
            this.m_Text.Position = new Vector2(this.Position.X, this.Position.Y);
            base.AddComponent(this.m_Text);
            this.Label = label;
            this.OnClick = onClick;
            // Layout runs after the label is set, so the menu sees this item's final size.
            this.m_Menu.UpdateLayout();
        }
        /// <summary>
        /// Counts as on once it is moving on and at least halfway, not only at full opacity.
        /// </summary>
        public override bool IsTransitionedOn()
        {
            return this.m_IsTransitioningOn && this.m_TransitionPosition >= 0.5f;
        }
        public override void Hide()
        {
            this.m_Text.Visible = false;
            this.m_IsTransitioningOn = false;
            this.m_TransitionPosition = 0f;
        }
        public override void Show()
        {
            this.m_Text.Visible = true;
            this.m_IsTransitioningOn = true;
            this.m_TransitionPosition = 1f;
        }
        /// <summary>
        /// Keeps the current position, so a fade that is interrupted resumes from where it was.
        /// </summary>
        public override void TransitionOn()
        {
            this.m_Text.Visible = true;
            this.m_IsTransitioningOn = true;
        }
        /// <summary>
        /// The text stays Visible during fade-out; only its alpha reaches 0.
        /// </summary>
        public override void TransitionOff()
        {
            this.m_Text.Visible = true;
            this.m_IsTransitioningOn = false;
        }
        protected virtual void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The full range takes 0.3 seconds, e.g. at 60 fps each frame adds about 0.0167 / 0.3
            // ≈ 0.056, so about 18 frames.
            if (this.m_IsTransitioningOn && this.m_TransitionPosition < 1f)
            {
                this.m_TransitionPosition += elapsedTime / 0.3f;
                this.m_TransitionPosition = MathHelper.Clamp(this.m_TransitionPosition, 0f, 1f);
            }
            else if (!this.m_IsTransitioningOn && this.m_TransitionPosition > 0f)
            {
                this.m_TransitionPosition -= elapsedTime / 0.3f;
                this.m_TransitionPosition = MathHelper.Clamp(this.m_TransitionPosition, 0f, 1f);
            }
            // SmoothStep eases both ends of the fade; a position of 0.5 still gives an alpha of
            // 0.5.
            this.m_Text.Alpha = MathHelper.SmoothStep(0f, 1f, this.m_TransitionPosition);
            // The colour is rebuilt every frame with the faded alpha, so the selection highlight
            // and the fade combine.
            if (this.IsSelected)
            {
                this.m_Text.Color = new Color(1f, 1f, 1f, this.m_Text.Alpha);
                return;
            }
            this.m_Text.Color = new Color(0.5f, 0.5f, 0.5f, this.m_Text.Alpha);
        }
    }
}
