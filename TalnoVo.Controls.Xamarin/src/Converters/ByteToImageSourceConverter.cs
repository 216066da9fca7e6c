/*
 * Turns a byte array from a binding into an ImageSource and returns null for a null value.
 * Conversion works one way only.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace TalnoVo.Controls.Converters
{
    public class ByteToImageSourceConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource imageSource = null;

	        if (value != null)
            {
		        byte[] imageAsBytes = (byte[])value;
                // The factory wraps the same array in a new MemoryStream each time the image
                // source asks for a stream.
                imageSource = ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
            }

	        return imageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
