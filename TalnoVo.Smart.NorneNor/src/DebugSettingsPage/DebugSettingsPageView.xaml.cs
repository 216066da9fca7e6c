/*
 * Loads the page's XAML layout, then has the base class create and bind a view model, which the
 * override supplies as a DebugSettingsPageViewModel over the current application manager.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalnoVo.Smart.NorneNorBase;

namespace TalnoVo.Smart.NorneNor.DebugSettingsPage
{
    public partial class DebugSettingsPageView : CustomPageView
    {
        public DebugSettingsPageView(INavigationData aNavigationData)
        {
            InitializeComponent();
            CreateAndBindPageViewModel(0, null);
        }
        protected override BaseSmartViewModel CreatePageViewModel(int anId, object aAdditionalData)
        {
            // Ignores both arguments, so each call builds a new view model on
            // ApplicationManagerSingleton.Current.
            return new DebugSettingsPageViewModel(ApplicationManagerSingleton.Current);
        }
    }
}
