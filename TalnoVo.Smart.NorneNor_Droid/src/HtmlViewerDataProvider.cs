/*
 * Supplies the base URL for HTML pages, registered as the Android IHtmlViewerDataProvider through
 * the Forms dependency attribute.
 */
using System.IO;
using TalnoVo.Smart.NorneNorBase;

[assembly: Xamarin.Forms.Dependency(typeof(TalnoVo.Smart.NorneNor_Droid.HtmlViewerDataProvider))]

namespace TalnoVo.Smart.NorneNor_Droid
{
    public class HtmlViewerDataProvider: IHtmlViewerDataProvider
    {
        public string GetBaseUrl(string aPageName)
        {
            // Pages are served from the APK assets folder.
            return Path.Combine("file:///android_asset", aPageName);
        }
    }
}
