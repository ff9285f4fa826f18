/*
 * Declares callbacks for swipes in four directions, each receiving the swiped view.
 */
using Xamarin.Forms;

namespace EltaNia.Helpers
{
    public interface ISwipeCallback
    {
        void onLeftSwipe(View view);
        void onRightSwipe(View view);
        void onBottomSwipe(View view);
        void onTopSwipe(View view);
    }
}
