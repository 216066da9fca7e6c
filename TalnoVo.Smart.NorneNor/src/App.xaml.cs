/*
 * Loads the App's XAML markup into this instance at runtime through the Xamarin.Forms LoadFromXaml
 * extension.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalnoVo.Smart.NorneNor
{
    public partial class App : Application
    {
        private void __InitComponentRuntime() {
            Extensions.LoadFromXaml<App>(this, typeof(App));
        }
    }
}
