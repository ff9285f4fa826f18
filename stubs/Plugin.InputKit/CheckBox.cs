// Stand-in for the Xamarin.Forms.InputKit package: the check box of the login page ("remember my
// credentials"). Nothing is drawn here; a tap on the box switches IsChecked, as it does on a phone.
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : View
    {
        public CheckBox()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => IsChecked = !IsChecked;
            GestureRecognizers.Add(tap);
        }

        public enum CheckType
        {
            Check
        }

        public CheckType Type { get; set; }

        public bool IsChecked { get; set; }

        public Color Color { get; set; } = Color.Default;
    }
}
