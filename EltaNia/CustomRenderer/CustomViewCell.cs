/*
 * Declares a ViewCell subclass with one bindable SelectedBackgroundColor that defaults to
 * Color.Default and binds TwoWay by default; nothing here reads it.
 */
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public class CustomViewCell : ViewCell
    {
        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }

        public static readonly BindableProperty SelectedBackgroundColorProperty =
           BindableProperty.Create(nameof(SelectedBackgroundColor),
               typeof(Color),
               typeof(CustomViewCell),
               Color.Default,
               BindingMode.TwoWay);
    }
}
