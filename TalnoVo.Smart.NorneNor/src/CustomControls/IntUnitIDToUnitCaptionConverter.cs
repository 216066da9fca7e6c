/*
 * Turns a bound unit ID into its caption by parsing the value's text as an int and looking it up
 * in UnitUtils; it works one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.CustomControls
{
    public class IntUnitIDToUnitCaptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
	        // A value whose text is a whole number works, such as 3 or "3"; null throws here.
	        return UnitUtils.GetUnitCaption(int.Parse(value.ToString()));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
