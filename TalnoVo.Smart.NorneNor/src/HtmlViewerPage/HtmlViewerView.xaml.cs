/*
 * Shows an HTML document in a web view. The navigation data's AdditionalData must be an
 * IHtmlViewerMenuItem: its page title goes to the view model, and its document name is turned into
 * a URL by the platform's IHtmlViewerDataProvider.
 */
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.HtmlViewerPage
{
    using MenuPage;

    public partial class HtmlViewerView : CustomPageView
    {
        #region ctor

        public HtmlViewerView(INavigationData aNavigationData)
        {
            InitializeComponent();
            CreateAndBindPageViewModel(0, aNavigationData.AdditionalData);
            var documentName = ((IHtmlViewerMenuItem)aNavigationData.AdditionalData).HtmlDataName;
            var htmlViewerDataProvider = DependencyService.Get<IHtmlViewerDataProvider>();
            // The provider is resolved on each construction through DependencyService, and only
            // the base URL for the named document is loaded.
            Browser.Source = new UrlWebViewSource { Url = htmlViewerDataProvider.GetBaseUrl(documentName) };
        }

        #endregion ctor

        protected override BaseSmartViewModel CreatePageViewModel(int anId, object aAdditionalData)
        {
            return new HtmlViewerViewModel(ApplicationManagerSingleton.Current,
                ((IHtmlViewerMenuItem)aAdditionalData).PageTitle);
        }

    }
}
