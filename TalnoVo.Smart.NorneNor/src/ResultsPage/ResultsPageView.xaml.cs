/*
 * Results page code-behind: loads its XAML layout, then has the base page create and bind a view
 * model, supplied here as a ResultsPageViewModel.
 */
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms.Xaml;

namespace TalnoVo.Smart.NorneNor.ResultsPage
{
    public partial class ResultsPageView : CustomPageView
    {
        public ResultsPageView(INavigationData aNavigationData)
        {
            InitializeComponent();

            // Passes id 0 and no extra data; CreatePageViewModel below ignores both.
            CreateAndBindPageViewModel(0, null);
        }

        protected override BaseSmartViewModel CreatePageViewModel(int anId, object aAdditionalData)
        {
            return new ResultsPageViewModel(ApplicationManagerSingleton.Current);
        }
    }
}
