// Stand-in for the Plugin.MediaManager package: the one player of the app, which keeps what it was
// asked to do and answers every call with a completed task.
using System.IO;
using System.Threading.Tasks;

namespace MediaManager
{
    public static class CrossMediaManager
    {
        public static IMediaManager Current { get; } = new RecordingMediaManager();
    }

    internal class RecordingMediaManager : IMediaManager
    {
        public bool KeepScreenOn { get; set; }

        public bool RetryPlayOnFailed { get; set; }

        public bool ClearQueueOnPlay { get; set; }

        public string LastPlayed { get; private set; }

        public bool IsPlaying { get; private set; }

        public Task Play(FileInfo file)
        {
            return Start(file.FullName);
        }

        public Task Play(Stream stream, string cacheName)
        {
            return Start(cacheName);
        }

        public Task PlayPause()
        {
            if (LastPlayed != null)
            {
                IsPlaying = !IsPlaying;
            }
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            IsPlaying = false;
            return Task.CompletedTask;
        }

        private Task Start(string name)
        {
            LastPlayed = name;
            IsPlaying = true;
            return Task.CompletedTask;
        }
    }
}
