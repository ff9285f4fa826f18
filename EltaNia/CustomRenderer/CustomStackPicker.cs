/*
 * Makes a StackLayout act as a toggleable picker item that tracks its own IsSelected flag. A tap
 * clears the bound BaseUIObject's Value, flips IsSelected, raises OnRefresh and then raises
 * OnElementTapped with its default arguments. TapElement changes the selection from code and
 * raises only OnRefresh. Both events are invoked without null checks, and the tap handler reads
 * BaseUIObject, so all three are expected to be set before the item can be tapped.
 */
using CalbeVo;
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public class CustomStackPicker : StackLayout
    {

        public delegate void OnElementTappedDelegate(bool force = false, bool value = false);
        public event OnElementTappedDelegate OnElementTapped;
        public bool IsSelected { get; set; }

        public BaseUIObject BaseUIObject { get; set; }


        public CustomStackPicker()
        {
            TapGestureRecognizer recognizer = new TapGestureRecognizer();
            recognizer.Tapped += (sender, e) =>
            {
                BaseUIObject.Value = string.Empty;
                IsSelected = !IsSelected;
                OnRefresh.Invoke();
                OnElementTapped();
            };
            GestureRecognizers.Add(recognizer);
        }

        /// <summary>
        /// With force true the flag is set to value, so TapElement(true, false) always deselects;
        /// with force false it toggles, so true becomes false. Unlike a tap, this leaves
        /// BaseUIObject.Value unchanged and does not raise OnElementTapped.
        /// </summary>
        public void TapElement(bool force = false, bool value = false)
        {
            if (force)
                IsSelected = value;
            else
                IsSelected = !IsSelected;

            OnRefresh.Invoke();
        }

        public delegate void OnRefreshDelegate();

        public event OnRefreshDelegate OnRefresh;
    }
}
