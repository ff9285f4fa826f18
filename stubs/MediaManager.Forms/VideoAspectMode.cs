// Stand-in for the Plugin.MediaManager package: how a video is fitted into its view; the app only
// uses AspectFit.
namespace MediaManager.Video
{
    public enum VideoAspectMode
    {
        AspectFit
    }
}
