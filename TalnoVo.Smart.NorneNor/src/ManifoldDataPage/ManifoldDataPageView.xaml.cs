/*
 * Builds the manifold data page from compiled XAML and hands the navigation object ID to the base
 * class, while the override below creates the matching view model.
 */
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalnoVo.Smart.NorneNor.ManifoldDataPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManifoldDataPageView : CustomPageView
    {
        public ManifoldDataPageView(INavigationData aNavigationData)
        {
            InitializeComponent();
            CreateAndBindPageViewModel(aNavigationData.ObjectID.Value, null);
        }

        protected override BaseSmartViewModel CreatePageViewModel(int aManifoldId, object aAdditionalData)
        {
            // aAdditionalData is ignored; only the manifold ID and the current application manager
            // reach the view model.
            return new ManifoldDataPageViewModel(ApplicationManagerSingleton.Current, aManifoldId);
        }
    }
}
