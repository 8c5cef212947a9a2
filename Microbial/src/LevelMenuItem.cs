/*
 * A level-select tile that shows a level number over a black background, or a lock icon when the
 * level is above the highest unlocked one; its border is drawn only while the tile is selected.
 * Show, Hide, TransitionOn and TransitionOff either set a direction or snap a transition value
 * between 0 and 1. The per-frame Update moves that value over 0.3 seconds and eases the alpha of
 * the text, background and border from it. Setting Position moves all four sprites together.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using TalneTix.GameFramework;

namespace Microbial
{
    public class LevelMenuItem : MenuItem
    {
        protected TextComponent m_Text;
        SpriteComponent m_Background;
        SpriteComponent m_LockIcon;
        SpriteComponent m_Border;

        private Vector2 m_Position = Vector2.Zero;

        private bool m_IsTransitioningOn = false;
        private float m_TransitionPosition = 0f;

        private int m_LevelNumber = 1;

        GameStateComponent m_GameState; 

        public override Vector2 Position
        {
            get { return m_Position; }
            set { m_Position = value; UpdatePosition(); }
        }

        public override Vector2 Size
        {
            // A fixed tile size used for the background and border; the transition does not scale
            // it.
            get { return new Vector2(0.0947f, 0.1270f); }
        }

        Vector4 m_NormalLockTint = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
        Vector4 m_TrialLockTint = new Vector4(1.0f, 0.88f, 0.47f, 1.0f);

	    public int LevelNumber
        {
            get { return m_LevelNumber; }
            set 
            { 
                m_LevelNumber = value;
                // Clears the builder so that each assignment replaces the label instead of adding
                // to it.
                m_Text.TextBuilder.Length = 0;
                // With a highest unlocked level of 3, level 4 gets an empty label and the lock
                // icon, while level 3 shows "3".
                if (m_LevelNumber > m_GameState.HighestUnlockedLevel)
                {
                    m_Text.TextBuilder.Append("");
                    m_LockIcon.Visible = true;

                    m_LockIcon.Tint = m_NormalLockTint;
                }
                else
                {
                    m_LockIcon.Visible = false;

                    m_Text.TextBuilder.Append(m_LevelNumber); 
                }
            }
        }

	    public LevelMenuItem(Menu parent) 
            :base(parent)
        {
            AddComponent(new UpdateableComponent(Update));

            m_GameState = Nearest<GameStateComponent>(); 

            m_Background = new SpriteComponent();
            // Position is still Vector2.Zero at this point; the sprites move to their real place
            // only when the Position setter calls UpdatePosition.
            m_Background.Position = Position;
            
            m_Background.Size = Size;
            m_Background.Texture = GetContentManager().Load<Texture2D>(@"GameFrameworkContent/Textures/1PixelBlack");
            AddComponent(m_Background);

            m_LockIcon = new SpriteComponent();
            m_LockIcon.Position = Position;
            m_LockIcon.Texture = GetContentManager().Load<Texture2D>(@"Content/Textures/LockIcon");
            // The lock icon keeps its texture's natural size rather than the tile Size.
            m_LockIcon.SetNaturalSize();
            AddComponent(m_LockIcon);

            m_Border = new SpriteComponent();
            m_Border.Position = Position;
            m_Border.Size = Size;
            m_Border.Texture = GetContentManager().Load<Texture2D>(@"Content/Textures/LevelMenuItemSelected");
            AddComponent(m_Border);

            m_Text = new TextComponent();
            m_Text.Font = GetContentManager().Load<SpriteFont>(@"Content/Fonts/MenuFont");
            m_Text.Color = Color.White;
            m_Text.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_Text.IsShadowed = false;
            m_Text.Position = new Vector2(Position.X, Position.Y);
            // A placeholder label that stays until LevelNumber is assigned.
            m_Text.TextBuilder.Append("1");
            m_Text.Size = 0.07f;
            AddComponent(m_Text);
        }

        public override bool IsTransitionedOn()
        {
            // The item counts as shown once it is heading on and has passed the halfway point,
            // before the fade is complete.
            return m_IsTransitioningOn && m_TransitionPosition >= 0.5f;
        }

        public override void Hide()
        {
            // Hide and Show snap at once, while TransitionOn and TransitionOff only set the
            // direction that Update follows.
            m_IsTransitioningOn = false;
            m_TransitionPosition = 0f; 
        }

        public override void Show()
        {
            m_IsTransitioningOn = true;
            m_TransitionPosition = 1f;
        }

        public override void TransitionOn()
        {
            m_IsTransitioningOn = true;
        }

        public override void TransitionOff()
        {
            m_IsTransitioningOn = false;
        }

        protected virtual void Update(GameTime gameTime)
        {
            float deltaTime = (float)(gameTime.ElapsedGameTime.TotalSeconds);

            if (m_IsTransitioningOn)
            {
                if (m_TransitionPosition < 1f)
                {
                    // At 60 frames per second a step is about 0.0167 / 0.3 ≈ 0.056, so a full fade
                    // takes about 18 frames; the clamp stops the last step from overshooting.
                    m_TransitionPosition += deltaTime / 0.3f;

                    m_TransitionPosition = MathHelper.Clamp(m_TransitionPosition, 0f, 1f);
                }
            }
            else
            {
                if (m_TransitionPosition > 0f)
                {
                    m_TransitionPosition -= deltaTime / 0.3f;
                    m_TransitionPosition = MathHelper.Clamp(m_TransitionPosition, 0f, 1f);
                }
            }

            // SmoothStep eases the fade at both ends. The lock icon's alpha is not set here, so
            // the icon does not fade.
            m_Text.Alpha = MathHelper.SmoothStep(0f, 1f, m_TransitionPosition);
            m_Background.Alpha = MathHelper.SmoothStep(0f, 1f, m_TransitionPosition);
            m_Border.Alpha = MathHelper.SmoothStep(0f, 1f, m_TransitionPosition);

            if (IsSelected)
            {
                m_Border.Visible = true;
            }
            else
            {
                m_Border.Visible = false;
            }
        }

        private void UpdatePosition()
        {
            // The text is raised by half its Size, which is 0.035 for a size of 0.07, while the
            // three sprites sit exactly on the position.
            m_Text.Position = m_Position - (Vector2.UnitY * (m_Text.Size / 2.0f));
            m_Background.Position = m_Position;
            m_Border.Position = m_Position;
            m_LockIcon.Position = m_Position;
        }
    }
}
