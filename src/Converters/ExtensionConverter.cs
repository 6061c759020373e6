/*
 * Picks an icon file name for a brochure from the extension of the bound path, comparing without
 * regard to case.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace iReports360.Converters
{
    // A brochure's file extension gives the icon shown beside it.
    public class ExtensionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string value becomes an empty path, whose extension is empty, so it
            // falls to file.png. For example, "Intro.PDF" gives ".pdf" and then pdf.png.
            switch (Path.GetExtension(value as string ?? "").ToLowerInvariant())
            {
                case ".pdf":
                    return "pdf.png";
                case ".mp4":
                    return "video.png";
                case ".jpg":
                case ".png":
                    return "image.png";
                default:
                    return "file.png";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
