/*
 * A serializable bag of string settings: partner contact details, a help link, colors, a font
 * family, a packet code and footer text.
 */
using System;

namespace TalnoVo.Smart.Core.Helpers
{
    /// <summary>
    /// Marked `[Serializable]` so serializers that honor the attribute can write it; every member
    /// is a public string property with a getter and setter.
    /// </summary>
    [Serializable]
    public class DebugDump
    {
        public string PartnerName { get; set; }
        public string PartnerEmail { get; set; }

        public string ManipulateStoreys { get; set; }
        public string HelpUri { get; set; }

        /// <summary>
        /// Colors are kept as strings, so any conversion to or from a color value happens outside
        /// this class.
        /// </summary>
        public string BckColor { get; set; }
        public string TxtColor { get; set; }

        public string TxtPlaceHolderColor { get; set; }
        public string TxtDisabledColor { get; set; }
        public string TxtErrorColor { get; set; }
        public string TxtErrorOnStoreyListViewColor { get; set; }

        public string ButtonBckColor { get; set; }
        public string ButtonDisabledBckColor { get; set; }
        public string ButtonTxtColor { get; set; }

        public string BarBckColor { get; set; }
        public string BarTextColor { get; set; }

        public string BuildingDrawingColor { get; set; }
        public string FontFamily { get; set; }

        public string SelectedMenuItemColor { get; set; }
        public string HrLineColor { get; set; }

        public string PacketCode { get; set; }
        public string FooterText { get; set; }
    }

}
