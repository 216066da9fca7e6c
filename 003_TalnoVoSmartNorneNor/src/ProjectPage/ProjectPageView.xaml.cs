using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.Lang.Resources;
using MR.Gestures;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalnoVo.Smart.NorneNor.ProjectPage
{
  public partial class ProjectPageView : CustomPageView
  {
    /// <summary>
    /// aNavigationData is not read here; the page always binds to a fresh view model built with id
    /// 0 and no extra data.
    /// </summary>
    public ProjectPageView(INavigationData aNavigationData)
    {
      // Must run before binding so the XAML elements exist when the view model's bindings attach.
      InitializeComponent();

      CreateAndBindPageViewModel(0, null);
    }

    protected override BaseSmartViewModel CreatePageViewModel(int anId, object aAdditionalData = null)
    {
      return new ProjectPageViewModel(ApplicationManagerSingleton.Current);
    }
  }
}
