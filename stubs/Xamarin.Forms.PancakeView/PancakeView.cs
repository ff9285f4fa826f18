// Stand-in for the Xamarin.Forms.PancakeView package (the 1.x property names): a box around one
// child with rounded corners, a border, a shadow and a gradient background. Nothing is drawn here;
// the view holds its child and keeps the looks the app gives it.
namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public CornerRadius CornerRadius { get; set; }

        public Color BorderColor { get; set; } = Color.Default;

        public float BorderThickness { get; set; }

        public bool HasShadow { get; set; }

        public int Elevation { get; set; }

        public Color BackgroundGradientStartColor { get; set; } = Color.Default;

        public Color BackgroundGradientEndColor { get; set; } = Color.Default;

        public int BackgroundGradientAngle { get; set; }
    }
}
