using System;
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    /// <summary>
    /// A DatePicker that can hold no date. NullableDate null shows an empty field; a date picked
    /// by the user, or a date set in code, fills both NullableDate and Date.
    /// </summary>
    public class NullableDatePicker : DatePicker
    {
        private string _format;

        public NullableDatePicker()
        {
            _format = Format;
            DateSelected += (sender, e) => NullableDate = e.NewDate;
        }

        public DateTime? NullableDate
        {
            get { return (DateTime?)GetValue(NullableDateProperty); }
            set { SetValue(NullableDateProperty, value); }
        }

        public static readonly BindableProperty NullableDateProperty =
            BindableProperty.Create("NullableDate",
                typeof(DateTime?),
                typeof(NullableDatePicker),
                null,
                BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    NullableDatePicker picker = (NullableDatePicker)bindable;
                    if (newValue is DateTime date)
                    {
                        picker.Format = picker._format;
                        picker.Date = date;
                    }
                    else
                    {
                        picker.Format = " ";
                    }
                });
    }
}
