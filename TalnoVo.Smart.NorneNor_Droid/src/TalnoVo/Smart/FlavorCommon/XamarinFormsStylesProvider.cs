/*
 * Holds the app's colors and fonts as mutable static fields. MainActivity copies most of them into
 * the Forms resource dictionary at startup, so a change made after that does not reach those
 * entries.
 */
using Xamarin.Forms;

namespace TalnoVo.Smart.FlavorCommon
{
    static class XamarinFormsStylesProvider
    {
       
        /// <summary>
        /// Values are ARGB, with alpha in the top byte; 0xFF means fully opaque.
        /// </summary>
        public static Color BckColor = Color.FromUint(0xFFF0FAFF);
        public static Color TxtColor = Color.FromUint(0xFF4B4B4A);
        public static Color TxtPlaceHolderColor = Color.FromUint(0xFF4B4B4A);
        /// <summary>
        /// Alpha 0x80, which is 128 of 255, makes disabled text the normal text color at about half
        /// opacity.
        /// </summary>
        public static Color TxtDisabledColor = Color.FromUint(0x804B4B4A);
        public static Color TxtErrorColor = Color.FromUint(0xFFFF0000);
        public static Color TxtErrorOnStoreyListViewColor = Color.FromUint(0xFFF00000);
        public static Color ButtonBckColor = Color.FromUint(0xFF14619E);
        public static Color ButtonDisabledBckColor = Color.FromUint(0xFF7B8F8E);
        public static Color ButtonTxtColor = Color.FromUint(0xFFFFFFFF);
        public static Color BarBckColor = Color.FromUint(0xFFFFFFFF);
        public static Color BarTextColor = Color.FromUint(0xFF14619E); 
        public static Color BuildingDrawingColor = Color.FromUint(0xFF009CD8);
        /// <summary>
        /// The font names are kept separately for Android and iOS; MainActivity reads only the
        /// Android one.
        /// </summary>
        public static string DroidFontFamily = "NeoTech_Bold";
        public static string IOSFontFamily = "NeoTech_Bold";
        public static Color SelectedMenuItemColor = Color.FromUint(0xFFFFFFFF);
        public static Color HrLineColor = Color.FromUint(0xFFFFFFFF);
        public static bool UseCustomCursorColor = false; 
        public static Color IOSCursorColor = Color.FromUint(0xFF000000);
    }
}
