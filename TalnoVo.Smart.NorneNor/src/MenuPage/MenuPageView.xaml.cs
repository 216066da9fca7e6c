/*
 * Builds the menu page, keeps its content inside the iOS safe area, and gives it a view model
 * built from the current application manager.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using TalnoVo.Smart.NorneNorBase;

namespace TalnoVo.Smart.NorneNor.MenuPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPageView : ContentPage
    {
        public MenuPageView()
        {
            InitializeComponent();

            if(Device.RuntimePlatform == Device.iOS)
            {
                On<iOS>().SetUseSafeArea(true);
            }

            // One instance serves as binding context and ViewModel; setting ViewModel later leaves
            // BindingContext unchanged.
            BindingContext = ViewModel = new MenuPageViewModel(ApplicationManagerSingleton.Current);
        }

        public Xamarin.Forms.ListView ListView
        {
            get { return listView; }
        }

        public MenuPageViewModel ViewModel { get; set; }
    }
}
