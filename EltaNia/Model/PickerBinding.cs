/*
 * Key/value pair where Key may be any object and Value is a string.
 */
namespace EltaNia.Model
{
    public class PickerBinding
    {
        public PickerBinding()
        {
        }

        public PickerBinding(object key, string value):this()
        {
            Key = key;
            Value = value;
        }

        public object Key { get; set; }
        public string Value { get; set; }
    }
}
