using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// How a particle system emits, moves and fades its particles.
    /// </summary>
    public class ParticleSettings
    {
        #region Declarations
        /// <summary>
        /// Drawing group; a stage draws the systems of one group.
        /// </summary>
        public int GroupId;
        public int MaxParticles = 200;
        /// <summary>
        /// Particles emitted by each Do.
        /// </summary>
        public int ParticlesPerDo = 10;
        /// <summary>
        /// Lifetime in seconds.
        /// </summary>
        public float Duration = 1f;
        /// <summary>
        /// Each particle flies off in a random direction with a speed between these.
        /// </summary>
        public float MinSpeed;
        public float MaxSpeed = 1f;
        /// <summary>
        /// Share of the velocity passed to Do that the particles keep.
        /// </summary>
        public float EmitterVelocitySensitivity = 1f;
        public Vector3 Gravity;
        public float StartSize = 0.2f;
        public float EndSize = 0.4f;
        /// <summary>
        /// Colour at birth; the alpha fades to zero over the lifetime.
        /// </summary>
        public Vector4 Color = Vector4.One;
        #endregion

        #region Public Functions
        /// <summary>
        /// Reads child elements of the system's node named like the fields; absent ones keep
        /// their values.
        /// </summary>
        public void LoadSettings( XElement node )
        {
            GroupId = (int?)node.Element( "GroupId" ) ?? GroupId;
            MaxParticles = (int?)node.Element( "MaxParticles" ) ?? MaxParticles;
            ParticlesPerDo = (int?)node.Element( "ParticlesPerDo" ) ?? ParticlesPerDo;
            ParsingUtilities.GetXmlFloatValue( node, "Duration", ref Duration );
            ParsingUtilities.GetXmlFloatValue( node, "MinSpeed", ref MinSpeed );
            ParsingUtilities.GetXmlFloatValue( node, "MaxSpeed", ref MaxSpeed );
            ParsingUtilities.GetXmlFloatValue( node, "EmitterVelocitySensitivity", ref EmitterVelocitySensitivity );
            ParsingUtilities.GetXmlVector3Value( node, "Gravity", ref Gravity );
            ParsingUtilities.GetXmlFloatValue( node, "StartSize", ref StartSize );
            ParsingUtilities.GetXmlFloatValue( node, "EndSize", ref EndSize );
            ParsingUtilities.GetXmlVector4Value( node, "Color", ref Color );
        }
        #endregion
    }
}
