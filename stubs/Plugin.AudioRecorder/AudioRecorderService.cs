// Stand-in for Plugin.AudioRecorder: the microphone recorder. What it "records" is the WAV file
// the host names in RecordingFile: StartRecording hands back a task that ends, with that file's
// path, when StopRecording is called, which also raises AudioInputReceived. With no file given,
// nothing was recorded: the path is null.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.AudioRecorder
{
    public class AudioRecorderService
    {
        private TaskCompletionSource<string> recording;
        private string audioFile;

        /// <summary>
        /// Host input: the WAV file that a recording gives; null means no audio.
        /// </summary>
        public static string RecordingFile { get; set; }

        public bool StopRecordingOnSilence { get; set; }

        public bool StopRecordingAfterTimeout { get; set; }

        /// <summary>
        /// Raised when a recording has stopped, with the recorded file's path.
        /// </summary>
        public event EventHandler<string> AudioInputReceived;

        /// <summary>
        /// Starts recording. The returned task completes once recording runs; the task inside it
        /// completes with the recorded file's path when the recording stops.
        /// </summary>
        public Task<Task<string>> StartRecording()
        {
            if (recording == null)
            {
                audioFile = null;
                recording = new TaskCompletionSource<string>();
            }
            return Task.FromResult(recording.Task);
        }

        /// <summary>
        /// Stops the running recording, if any. With continueProcessing the recorded file is
        /// handed on (AudioInputReceived and the recording task); without it the recording is
        /// dropped and the task ends with no file.
        /// </summary>
        public Task StopRecording(bool continueProcessing = true)
        {
            TaskCompletionSource<string> stopped = recording;
            if (stopped == null)
            {
                return Task.CompletedTask;
            }

            recording = null;
            audioFile = continueProcessing ? RecordingFile : null;
            if (continueProcessing)
            {
                AudioInputReceived?.Invoke(this, audioFile);
            }
            stopped.TrySetResult(audioFile);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens the last recorded file for reading, or null when there is none.
        /// </summary>
        public Stream GetAudioFileStream()
        {
            return audioFile == null ? null : File.OpenRead(audioFile);
        }
    }
}
