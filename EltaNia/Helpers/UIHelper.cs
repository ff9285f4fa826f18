/*
 * Groups the UI enums for swipe direction, animation, orientation, Android gradient and shape, and
 * image shape. CustomButton imports them through a using static directive so it can name them
 * without the UiHelper prefix.
 */
using Xamarin.Forms;

namespace EltaNia.Helpers
{
    public static class UiHelper
    {
        public enum DirectionSwipe { OnTop, OnBottom, OnLeft, OnRight }
        public enum AnimationType { Scale, Translate, Rotate, Fade }
        public enum CustomStackOrientation { Horizontal, Vertical }
        public enum AndroidGradientOrientation { BlTr, BottomTop, BrTl, LeftRight, RightLeft, TlBr, TopBottom, TrBl }
        public enum AndroidShapeType { Line, Oval, Rectangle, Ring }
        public enum ImageShape { Square, Circle }

    }

}
