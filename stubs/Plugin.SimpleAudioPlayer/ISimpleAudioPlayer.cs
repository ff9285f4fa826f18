// Stand-in for Plugin.SimpleAudioPlayer: what the app asks of the audio player.
using System;
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        /// <summary>
        /// Raised when a playback has run to its end (not when it is stopped).
        /// </summary>
        event EventHandler PlaybackEnded;

        /// <summary>
        /// Length of the loaded audio in seconds.
        /// </summary>
        double Duration { get; }

        bool Load(Stream audioStream);

        void Play();

        void Stop();
    }
}
