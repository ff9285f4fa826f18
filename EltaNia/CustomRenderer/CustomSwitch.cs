/*
 * Declares a Switch subclass that adds colors for the off track, on track and thumb, plus string
 * names for the on and off thumb images. These five values are bindable properties whose getters
 * and setters go through GetValue and SetValue, so they take part in data binding and styles. Each
 * one defaults to TwoWay binding, so a bound source is written back when the value changes on the
 * control. ShowText is a plain auto-property and raises no change notification.
 */
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public class CustomSwitch : Switch
    {
        public bool ShowText { get; set; }
        public Color SwitchOffColor
        {
            get { return (Color)GetValue(SwitchOffColorProperty); }
            set { SetValue(SwitchOffColorProperty, value); }
        }

        public Color SwitchOnColor
        {
            get { return (Color)GetValue(SwitchOnColorProperty); }
            set { SetValue(SwitchOnColorProperty, value); }
        }

        public Color SwitchThumbColor
        {
            get { return (Color)GetValue(SwitchThumbColorProperty); }
            set { SetValue(SwitchThumbColorProperty, value); }
        }

        /// <summary>
        /// Maps to the field SwitchThumbOnImageProperty, whose registered name is
        /// "SwitchOnThumbImage", so bindings by the property name resolve here.
        /// </summary>
        public string SwitchOnThumbImage
        {
            get { return (string)GetValue(SwitchThumbOnImageProperty); }
            set { SetValue(SwitchThumbOnImageProperty, value); }
        }

        public string SwitchOffThumbImage
        {
            get { return (string)GetValue(SwitchThumbOffImageProperty); }
            set { SetValue(SwitchThumbOffImageProperty, value); }
        }

        #region bindable Propeties


        /// <summary>
        /// The colors start as Color.Default, which leaves each color unset rather than fixing a
        /// specific value.
        /// </summary>
        public static readonly BindableProperty SwitchOffColorProperty =
            BindableProperty.Create("SwitchOffColor",
                typeof(Color),
                typeof(CustomSwitch),
                Color.Default,
                BindingMode.TwoWay);

        public static readonly BindableProperty SwitchOnColorProperty =
            BindableProperty.Create("SwitchOnColor",
                typeof(Color),
                typeof(CustomSwitch),
                Color.Default,
                BindingMode.TwoWay);

        public static readonly BindableProperty SwitchThumbColorProperty =
            BindableProperty.Create("SwitchThumbColor",
                typeof(Color),
                typeof(CustomSwitch),
                Color.Default,
                BindingMode.TwoWay);

        /// <summary>
        /// Both image names default to string.Empty rather than null.
        /// </summary>
        public static readonly BindableProperty SwitchThumbOnImageProperty =
            BindableProperty.Create("SwitchOnThumbImage",
                typeof(string),
                typeof(CustomSwitch),
                string.Empty,
                BindingMode.TwoWay);

        public static readonly BindableProperty SwitchThumbOffImageProperty =
            BindableProperty.Create("SwitchOffThumbImage",
                typeof(string),
                typeof(CustomSwitch),
                string.Empty,
                BindingMode.TwoWay);

        #endregion
    }
}
