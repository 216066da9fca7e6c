// The class that the Android build generates from the Resources folder.
namespace TalnoVo.Smart.NorneNor_Droid
{
    public partial class Resource
    {
        public partial class Array
        {
            public const int available_packets = 0x7f020000;
            public const int menu_html_docs = 0x7f020001;
        }

        public partial class Drawable
        {
            public const int icon = 0x7f030000;
            public const int logo = 0x7f030001;
            public const int StartPageImage = 0x7f030002;
            public const int auto = 0x7f030003;
            public const int pencil = 0x7f030004;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f040000;
            public const int Toolbar = 0x7f040001;
        }

        public partial class String
        {
            public const int app_name = 0x7f050000;
            public const int HideStoreysInMainMenu = 0x7f050001;
            public const int partner_company_name = 0x7f050002;
            public const int partner_email = 0x7f050003;
            public const int gesture_manager_license_key = 0x7f050004;
        }
    }
}
