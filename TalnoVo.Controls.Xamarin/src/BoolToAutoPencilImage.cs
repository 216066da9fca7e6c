using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalnoVo.Controls
{
    /// <summary>
    /// Shows the "auto" image for a value calculated automatically, the pencil for one typed in.
    /// </summary>
    public class BoolToAutoPencilImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromFile(value is bool isAuto && isAuto ? "auto.png" : "pencil.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
