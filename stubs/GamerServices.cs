// Stands in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (Xbox LIVE guide and avatars), which MonoGame
// lacks: the guide is never shown and the game counts as unpaid; avatars never become ready to draw.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// True (unpaid). The setter is for tests only; the game never sets it.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;
    }

    public class AvatarDescription
    {
    }

    public enum AvatarRendererState
    {
        Ready,
        Unavailable
    }

    public struct AvatarExpression
    {
    }

    public enum AvatarAnimationPreset
    {
        Stand0
    }

    public class AvatarAnimation
    {
        public AvatarAnimation( AvatarAnimationPreset animationPreset )
        {
        }

        public void Update( TimeSpan elapsedAnimationTime, bool loop )
        {
        }
    }

    /// <summary>
    /// Stays Unavailable, so callers never draw with it.
    /// </summary>
    public class AvatarRenderer
    {
        public AvatarRenderer( AvatarDescription avatarDescription, bool useLoadingEffect )
        {
        }

        public AvatarRendererState State { get { return AvatarRendererState.Unavailable; } }
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 LightColor { get; set; }
        public Vector3 LightDirection { get; set; }
        public ReadOnlyCollection<Matrix> BindPose { get; } = new ReadOnlyCollection<Matrix>( new Matrix[0] );

        public void Draw( IList<Matrix> bones, AvatarExpression expression )
        {
        }
    }
}
