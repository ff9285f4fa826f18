// Stand-in for the Xamarin.FFImageLoading.Forms package: the image view that loads its picture in
// the background with a cache. Nothing is loaded or drawn here; the view keeps its source (bindable,
// as the photo carousel binds it) and the loading settings that the app gives it.
using System;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public ImageSource LoadingPlaceholder { get; set; }

        public ImageSource ErrorPlaceholder { get; set; }

        public LoadingPriority LoadingPriority { get; set; }

        public bool FadeAnimationEnabled { get; set; }

        public TimeSpan CacheDuration { get; set; }

        public int LoadingDelay { get; set; }

        public bool BitmapOptimizations { get; set; }

        public bool DownsampleToViewSize { get; set; }

        public int RetryCount { get; set; }

        public int RetryDelay { get; set; }

        /// <summary>
        /// Stops a load in progress; no load ever runs here, so there is nothing to stop.
        /// </summary>
        public void Cancel()
        {
        }
    }
}
