/*
 * Negates a bool both ways, so a two-way binding shows and stores the inverse; the value must be a
 * boxed bool.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalnoVo.Controls
{
    public class BoolNotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;
    }
}
