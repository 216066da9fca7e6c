/*
 * Holds only a title for the HTML viewer page. Both back and next navigation lead to the start
 * page, and the next button is hidden, so leaving the page always returns to the start page.
 */
using TalnoVo.Smart.NorneNor.StartPage;
using TalnoVo.Smart.NorneNorBase;

namespace TalnoVo.Smart.NorneNor.HtmlViewerPage
{
    public class HtmlViewerViewModel: NavigablePageViewModel
    {
        public HtmlViewerViewModel(ApplicationManager anApplicationManager, string aTitle)
            : base(anApplicationManager)
        {
            Title = aTitle;
        }

        protected override INavigationData GetBackPage()
        {
            return new NavigationData(typeof(StartPageView));
        }

        protected override INavigationData GetNextPage()
        {
            return new NavigationData(typeof(StartPageView));
        }

        public override bool ShowGoNextButton
        {
            get { return false; }
        }

        /// <summary>
        /// Set once in the constructor from the menu item's page title.
        /// </summary>
        public string Title { get; }
    }
}
