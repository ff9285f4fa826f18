// Stand-in for Plugin.SimpleAudioPlayer: the app's one audio player. No sound is made: Load keeps
// the audio's bytes and reads its length from a WAV header; Play runs a timer of that length and
// raises PlaybackEnded when it has run out, unless Stop or another Load or Play came first. Audio
// whose length is unknown (no WAV header) plays until stopped. What the app asked is kept in Calls,
// the last loaded audio in LoadedAudio, and whether it plays in IsPlaying.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        private static readonly TimedAudioPlayer player = new TimedAudioPlayer();

        public static ISimpleAudioPlayer Current
        {
            get { return player; }
        }

        /// <summary>
        /// Record: "Load", "Play" and "Stop", one per call the app made, in order.
        /// </summary>
        public static List<string> Calls { get; } = new List<string>();

        /// <summary>
        /// Record: the bytes of the audio last loaded, or null before any load.
        /// </summary>
        public static byte[] LoadedAudio
        {
            get { return player.Audio; }
        }

        /// <summary>
        /// Record: whether a playback is running now.
        /// </summary>
        public static bool IsPlaying
        {
            get { return player.IsPlaying; }
        }
    }

    internal class TimedAudioPlayer : ISimpleAudioPlayer
    {
        private readonly object stateLock = new object();
        private byte[] audio;
        private double duration;
        private bool isPlaying;
        private int playback;

        public event EventHandler PlaybackEnded;

        public byte[] Audio
        {
            get { lock (stateLock) { return audio; } }
        }

        public bool IsPlaying
        {
            get { lock (stateLock) { return isPlaying; } }
        }

        public double Duration
        {
            get { lock (stateLock) { return duration; } }
        }

        public bool Load(Stream audioStream)
        {
            if (audioStream == null)
            {
                throw new ArgumentNullException(nameof(audioStream));
            }

            Record("Load");
            var copy = new MemoryStream();
            audioStream.CopyTo(copy);
            byte[] bytes = copy.ToArray();

            lock (stateLock)
            {
                playback++;
                isPlaying = false;
                audio = bytes;
                duration = WavDuration(bytes);
            }
            return true;
        }

        public void Play()
        {
            Record("Play");
            int started;
            double seconds;
            lock (stateLock)
            {
                if (audio == null)
                {
                    return;
                }
                playback++;
                isPlaying = true;
                started = playback;
                seconds = duration;
            }

            if (seconds > 0)
            {
                _ = EndAfter(started, seconds);
            }
        }

        public void Stop()
        {
            Record("Stop");
            lock (stateLock)
            {
                playback++;
                isPlaying = false;
            }
        }

        private async Task EndAfter(int started, double seconds)
        {
            await Task.Delay(TimeSpan.FromSeconds(seconds)).ConfigureAwait(false);
            lock (stateLock)
            {
                if (playback != started)
                {
                    return;
                }
                isPlaying = false;
            }
            PlaybackEnded?.Invoke(this, EventArgs.Empty);
        }

        private static void Record(string call)
        {
            lock (CrossSimpleAudioPlayer.Calls)
            {
                CrossSimpleAudioPlayer.Calls.Add(call);
            }
        }

        /// <summary>
        /// Seconds of sound in a RIFF/WAVE file: the size of its "data" chunk over the byte rate
        /// of its "fmt " chunk. 0 when the bytes are not such a file.
        /// </summary>
        private static double WavDuration(byte[] bytes)
        {
            if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE")
            {
                return 0;
            }

            uint byteRate = 0;
            int position = 12;
            while (position + 8 <= bytes.Length)
            {
                string id = Encoding.ASCII.GetString(bytes, position, 4);
                uint size = BitConverter.ToUInt32(bytes, position + 4);
                int body = position + 8;

                if (id == "fmt " && body + 12 <= bytes.Length)
                {
                    byteRate = BitConverter.ToUInt32(bytes, body + 8);
                }
                else if (id == "data")
                {
                    if (byteRate == 0)
                    {
                        return 0;
                    }
                    // A recorder that was cut off may leave the size unset or too large: only the
                    // bytes present count.
                    long present = Math.Min((long)size, bytes.Length - body);
                    return (double)present / byteRate;
                }

                // Chunks are padded to an even length.
                long next = (long)body + size + (size & 1);
                if (next > bytes.Length)
                {
                    break;
                }
                position = (int)next;
            }
            return 0;
        }
    }
}
