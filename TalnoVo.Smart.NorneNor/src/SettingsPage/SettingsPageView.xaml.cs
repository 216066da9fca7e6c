using TalnoVo.Smart.NorneNorBase;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalnoVo.Smart.NorneNor.SettingsPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPageView : CustomPageView
    {
        /// <summary>
        /// aNavigationData is accepted but never used; the view model is always built from
        /// ApplicationManagerSingleton.Current.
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
            return new SettingsPageViewModel(ApplicationManagerSingleton.Current);
        }
    }
}
