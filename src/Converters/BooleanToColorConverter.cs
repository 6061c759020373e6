using System;
using System.Globalization;
using Xamarin.Forms;

namespace iReports360.Converters
{
    // A focused entry's border takes the accent colour, any other is grey.
    public class BooleanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool focused && focused ? Color.FromHex("#3196A8") : Color.FromHex("#CED3DA");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
