/*
 * Turns a bound favourite flag into a star image loaded from the app's embedded resources.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace iReports360.Helper
{
    // A favourite visit shows the full star, any other the empty one.
    public class SwipingBoolToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a true bool, including null, gives the empty star.
            return ImageSource.FromResource(value is bool favorite && favorite ? "iReports360.Images.Favorites.png" : "iReports360.Images.Unfavorites.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
