// Stand-in for IconFontHelper.IconToStringConverter: an icon enum value to its glyph, the value taken as the
// glyph's code point (FontAwesome.Solid.Icon values are the font's private-use code points).
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IconFontHelper
{
    public class IconToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return char.ConvertFromUtf32(System.Convert.ToInt32(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
