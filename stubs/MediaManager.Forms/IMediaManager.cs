// Stand-in for the Plugin.MediaManager package: the app's shared media player, as the video popup
// uses it. No video plays here: the player records what it was asked to play, so that a host or a
// test can read it.
using System.IO;
using System.Threading.Tasks;

namespace MediaManager
{
    public interface IMediaManager
    {
        bool KeepScreenOn { get; set; }

        bool RetryPlayOnFailed { get; set; }

        bool ClearQueueOnPlay { get; set; }

        /// <summary>
        /// What the player was last asked to play: the full path of a file, or the name given
        /// with a stream. Null until something is played.
        /// </summary>
        string LastPlayed { get; }

        /// <summary>
        /// True from Play until Stop; PlayPause switches it.
        /// </summary>
        bool IsPlaying { get; }

        Task Play(FileInfo file);

        Task Play(Stream stream, string cacheName);

        Task PlayPause();

        Task Stop();
    }
}
