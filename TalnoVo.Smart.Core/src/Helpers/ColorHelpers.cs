using Xamarin.Forms;

namespace TalnoVo.Smart.Core.Helpers
{
    public static class ColorHelpers

    {
        /// <summary>
        /// Returns the colour as "rrggbb" in lower case, with no leading '#'.
        /// </summary>
        public static string ConvertToHexString(this Color aColor)
        {
            // 256 (range for a single color) * 256 (the other range) * 256 (the final range)
            uint c;
            byte red, green, blue;
            // Components are expected in 0..1. The cast truncates rather than rounds, so 0.5
            // becomes 127, not 128.
            red = (byte)(aColor.R * 255);
            green = (byte)(aColor.G * 255);
            blue = (byte)(aColor.B * 255);
            // The + binds tighter than <<, so this is ((R << 8) + G) << 8, which puts R in bits
            // 16-23 and G in bits 8-15. Example: R=1, G=0.5, B=0 gives 255, 127, 0, which is
            // 0xFF7F00.
            c = ((uint)red << 8) + green << 8;
            // B fills the low byte. Alpha is dropped, so the result always has exactly six hex
            // digits.
            c = c + blue;
            return c.ToString("x6");
        }
    }
}
