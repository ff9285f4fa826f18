// Stand-in for the Plugin.MediaManager.Forms package: the view that shows the video of the shared
// player. Nothing is drawn here; the view only keeps how the video would be fitted.
using MediaManager.Video;
using Xamarin.Forms;

namespace MediaManager.Forms
{
    public class VideoView : View
    {
        public VideoAspectMode VideoAspect { get; set; }
    }
}
