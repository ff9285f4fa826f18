/*
 * Lists the color roles, with None as the default value 0.
 */
namespace EltaNia.Model
{
    public enum ColorStyle
    {
        None, Background, TextColor, ButtonBackground, ButtonTextColor
    }
}
