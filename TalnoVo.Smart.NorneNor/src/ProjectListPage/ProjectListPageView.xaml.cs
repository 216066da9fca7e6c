/*
 * Loads the XAML layout, then has the base page create and bind a view model, which this page
 * supplies as a project-list view model built on the current application manager.
 */
using TalnoVo.Controls;
using TalnoVo.Smart.NorneNorBase;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalnoVo.Smart.NorneNor.ProjectListPage
{
    public partial class ProjectListPageView : CustomPageView
    {
        public ProjectListPageView(INavigationData aNavigationData)
        {
            InitializeComponent();

            CreateAndBindPageViewModel(0, null);
        }

        protected override BaseSmartViewModel CreatePageViewModel(int anId, object aAdditionalData)
        {
            // Ignores the id and additional data, so the 0 and null passed from the constructor
            // have no effect here.
            return new ProjectListPageViewModel(ApplicationManagerSingleton.Current);
        }
    }
}
