/*
 * Loads three songs through the owner's content manager and plays one at a time, looping, via
 * XNA's MediaPlayer. Load uses Owner, so it must be called after the component is added, as
 * GameMain does.
 */
namespace Microbial
{
    using TalneTix.GameFramework;

    using Microsoft.Xna.Framework.Media;

    public class MediaPlayerComponent : FrameworkComponent
    {
        public Song WaterLoop;
        public Song MusicLoop1;
        public Song MusicLoop2;
        Song m_ActiveSong;

        public MediaPlayerComponent()
            : base()
        {

        }

        public void Load()
        {
            WaterLoop = Owner.GetContentManager().Load<Song>("Content/Audio/WaterLoop");
            MusicLoop1 = Owner.GetContentManager().Load<Song>("Content/Audio/MusicLoop1");
            MusicLoop2 = Owner.GetContentManager().Load<Song>("Content/Audio/MusicLoop2");
        }

        public void Play(Song song)
        {
            // Playing the current song again does nothing, so it is not restarted from the
            // beginning.
            if (m_ActiveSong != song)
            {
                MediaPlayer.Play(song);
                MediaPlayer.IsRepeating = true;
                m_ActiveSong = song;
            }
        }
    }
}
