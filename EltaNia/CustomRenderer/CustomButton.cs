/*
 * Declares a Button subclass that adds plain auto-properties for gradient colors, stroke, pressed
 * color, drag-and-drop, corner radii, gradient orientation, shape type and iOS gradient points.
 * The class never reads these values itself, so they only take effect where other code reads them.
 * Because they are not bindable properties, changing one raises no property-change notification.
 */
using EltaNia.Helpers;
using Xamarin.Forms;
using static EltaNia.Helpers.UiHelper;

namespace EltaNia.CustomRenderer
{
    public class CustomButton : Button
    {
        public Color StartGradient { get; set; }
        public Color EndGradient { get; set; }

        public double StrokeWidth { get; set; }
        public Color StrokeColor { get; set; }
        public Color PressedColor { get; set; }

        public bool IsDragAndDrop { get; set; }

        /// <summary>
        /// BorderRadii is one value, while the eight fields below give an X and a Y radius for each
        /// corner, in top-left, top-right, bottom-right, bottom-left order.
        /// </summary>
        public float BorderRadii { get; set; }
        public bool IsBorderRadiusOneValue { get; set; }
        public float BorderRadiiTLXAndroid { get; set; }
        public float BorderRadiiTLYAndroid { get; set; }
        public float BorderRadiiTRXAndroid { get; set; }
        public float BorderRadiiTRYAndroid { get; set; }
        public float BorderRadiiBRXAndroid { get; set; }
        public float BorderRadiiBRYAndroid { get; set; }
        public float BorderRadiiBLXAndroid { get; set; }
        public float BorderRadiiBLYAndroid { get; set; }

        public bool StartGradientContainAlpha { get; set; }
        public bool EndGradientContainAlpha { get; set; }
        public AndroidGradientOrientation AndroidGradientOrientation { get; set; }
        public AndroidShapeType ShapeType { get; set; }

        /// <summary>
        /// Both arrays are null until assigned, and nothing here fixes how many elements they must
        /// hold.
        /// </summary>
        public float[] iOSStartPointGradient { get; set; }
        public float[] iOSEndPointGradient { get; set; }
    }
}
