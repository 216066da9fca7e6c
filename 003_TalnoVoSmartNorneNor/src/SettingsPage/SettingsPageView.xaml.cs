using TalnoVo.Smart.NorneNorBase;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ControllController = TalnoVo.Smart.NorneNorBase.ApplicationManagerSingleton;

namespace TalnoVo.Smart.NorneNor.SettingsPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPageView : CustomPageView
    {
        /// <summary>
        /// aNavigationData is accepted but never used; the view model is always built from
        /// ControllController.Current.
        /// </summary>
        public SettingsPageView(INavigationData aNavigationData)
        {
            this.InitializeComponent();

            // InitializeComponent must run first so the compiled XAML bindings exist before the
            // view model is bound.
            CreateAndBindPageViewModel(0, null);
        }

        protected override BaseSmartViewModel CreatePageViewModel(int anId, object aAdditionalData)
        {
            return new SettingsPageViewModel(ControllController.Current);
        }
    }
}
