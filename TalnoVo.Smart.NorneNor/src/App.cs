/*
 * Boots the Xamarin.Forms app: sets the default locale, installs a services factory into the
 * application manager singleton and then shows the main page. When the app sleeps, it saves the
 * menu's page data.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNor.MainPage;

namespace TalnoVo.Smart.NorneNor {
  public partial class App : Xamarin.Forms.Application {
    public App () {
      InitializeComponent ();

      LocalizeUtils.SetDefaultLocale ();
      UnitUtils.GetUnitCaption (0);

      ((IApplicationManagerServiceManagement)ApplicationManagerSingleton.Current).ApplicationManagerServicesFactory = 
        new XFormsApplicationManagerServicesFactory ();

      // Created after the services factory is assigned, so any application manager use while
      // building the page sees that factory.
      MainPage = new MainPageView ();
    }

    protected override void OnStart () {}
    
    protected override void OnSleep () {
      ApplicationManagerSingleton.Current.Menu.SavePageDataOnAppSleep ();
    }

    protected override void OnResume () {}
  }
}
