using System;
using System.Globalization;
using Xamarin.Forms;

namespace iReports360.Converters
{
    // A contact's speciality gives the icon shown beside it: pharmacies have their own, doctors the other.
    public class SpecialityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var speciality = value as string ?? "";
            return speciality.IndexOf("pharma", StringComparison.OrdinalIgnoreCase) >= 0 ? "pharmacy.png" : "doctor.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
