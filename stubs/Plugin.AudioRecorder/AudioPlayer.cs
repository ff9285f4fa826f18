// Stand-in for Plugin.AudioRecorder: its audio player, which the app creates but never uses.
namespace Plugin.AudioRecorder
{
    public class AudioPlayer
    {
    }
}
