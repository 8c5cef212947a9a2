/*
 * Do adds particles; Draw ages and moves them, drops the expired ones, then builds six vertices
 * per survivor into a reused array and draws them through one BasicEffect. Draw inverts the
 * effect's View to orient the quads, so SetCamera must run before it. Settings is read on every Do
 * and Draw, so changes to it apply at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Textured quads that face the camera, fly off from where they were emitted, grow and fade
    /// out. They age while the system is drawn.
    /// </summary>
    public class ParticleSystem
    {
        #region Declarations
        /// <summary>
        /// Particle is a struct, so a copy changed in Draw must be stored back into the list.
        /// </summary>
        private struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public float Age;
        }

        private List<Particle> m_Particles;
        /// <summary>
        /// This array only ever grows. Each particle uses six entries.
        /// </summary>
        private VertexPositionColorTexture[] m_Vertices;
        private BasicEffect m_Effect;
        #endregion

        #region Constructor
        public ParticleSystem( GraphicsDevice graphics, Texture2D texture, ParticleSettings settings )
        {
            Settings = settings;
            m_Particles = new List<Particle>( );
            m_Vertices = new VertexPositionColorTexture[0];
            // With both texture and vertex colour on, the texture is tinted by each vertex's
            // colour, which carries the fading alpha.
            m_Effect = new BasicEffect( graphics ) { TextureEnabled = true, VertexColorEnabled = true, Texture = texture };
        }
        #endregion

        #region Public Functions
        public ParticleSettings Settings { get; private set; }

        public void Do( Vector3 position )
        {
            Do( position, Vector3.Zero );
        }

        /// <summary>
        /// Emits Settings.ParticlesPerDo particles at position, as far as MaxParticles allows.
        /// </summary>
        public void Do( Vector3 position, Vector3 velocity )
        {
            // The loop stops at whichever limit comes first. With MaxParticles 200, 195 alive and
            // ParticlesPerDo 10, only 5 are added.
            for( int i = 0; i < Settings.ParticlesPerDo && m_Particles.Count < Settings.MaxParticles; i++ )
            {
                Vector3 direction = new Vector3( RandomUtilities.Between( -1f, 1f ), RandomUtilities.Between( -1f, 1f ), RandomUtilities.Between( -1f, 1f ) );
                // Normalizing gives a unit direction, so the random speed alone sets how fast the
                // particle flies.
                direction.Normalize( );

                m_Particles.Add( new Particle
                {
                    Position = position,
                    Velocity = velocity * Settings.EmitterVelocitySensitivity + direction * RandomUtilities.Between( Settings.MinSpeed, Settings.MaxSpeed )
                } );
            }
        }

        public void SetCamera( Matrix view, Matrix projection )
        {
            m_Effect.View = view;
            m_Effect.Projection = projection;
        }

        /// <summary>
        /// Moves the particles on by the frame's time, drops the expired ones and draws the rest
        /// with the current blend and depth states.
        /// </summary>
        public void Draw( GameTime gameTime )
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The loop walks backwards, so RemoveAt does not shift particles that are still to be
            // visited.
            for( int i = m_Particles.Count - 1; i >= 0; i-- )
            {
                Particle particle = m_Particles[i];
                particle.Age += elapsed;

                // Survivors always have Age below Duration, keeping their life fraction under 1.
                if( particle.Age >= Settings.Duration )
                {
                    m_Particles.RemoveAt( i );
                    continue;
                }

                // Velocity is updated before position. With Gravity (0, -10, 0) and 0.1 seconds
                // elapsed, the vertical velocity drops by 1 and the particle then moves by the new
                // velocity times 0.1.
                particle.Velocity += Settings.Gravity * elapsed;
                particle.Position += particle.Velocity * elapsed;
                m_Particles[i] = particle;
            }

            if( m_Particles.Count == 0 )
            {
                return;
            }

            // When the array is short, it is sized for twice the current count: 50 particles need
            // 300 vertices, so 600 are allocated, and up to 100 particles fit without a new array.
            if( m_Vertices.Length < m_Particles.Count * 6 )
            {
                m_Vertices = new VertexPositionColorTexture[m_Particles.Count * 12];
            }

            // The inverse view's Right and Up are the camera's axes in world space, so quads built
            // on them face the camera.
            Matrix viewInverse = Matrix.Invert( m_Effect.View );

            for( int i = 0; i < m_Particles.Count; i++ )
            {
                float life = m_Particles[i].Age / Settings.Duration;
                // The size is halved because right and up are offsets from the centre. With
                // StartSize 0.2, EndSize 0.4 and life 0.5, the offset is 0.15 and the quad is 0.3
                // across.
                float size = MathHelper.Lerp( Settings.StartSize, Settings.EndSize, life ) / 2;
                Vector3 right = viewInverse.Right * size;
                Vector3 up = viewInverse.Up * size;
                Vector3 center = m_Particles[i].Position;
                // At life 0.5 the alpha is half of Settings.Color's alpha; the RGB channels stay
                // unchanged.
                Color color = new Color( Settings.Color * new Vector4( 1, 1, 1, 1 - life ) );

                // Two clockwise triangles as seen from the camera.
                m_Vertices[i * 6] = new VertexPositionColorTexture( center - right + up, color, new Vector2( 0, 0 ) );
                m_Vertices[i * 6 + 1] = new VertexPositionColorTexture( center + right + up, color, new Vector2( 1, 0 ) );
                m_Vertices[i * 6 + 2] = new VertexPositionColorTexture( center + right - up, color, new Vector2( 1, 1 ) );
                // The second triangle reuses the top-left and bottom-right corners and adds the
                // bottom-left one.
                m_Vertices[i * 6 + 3] = m_Vertices[i * 6];
                m_Vertices[i * 6 + 4] = m_Vertices[i * 6 + 2];
                m_Vertices[i * 6 + 5] = new VertexPositionColorTexture( center - right - up, color, new Vector2( 0, 1 ) );
            }

            foreach( EffectPass pass in m_Effect.CurrentTechnique.Passes )
            {
                pass.Apply( );
                // Two triangles per particle means only the first Count × 6 vertices are read,
                // even when the array is longer.
                m_Effect.GraphicsDevice.DrawUserPrimitives( PrimitiveType.TriangleList, m_Vertices, 0, m_Particles.Count * 2 );
            }
        }
        #endregion
    }
}
