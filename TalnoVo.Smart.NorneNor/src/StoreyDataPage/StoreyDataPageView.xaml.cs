/*
 * Builds the storey data page and binds it to a view model created from the navigation data's
 * object id.
 */
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalnoVo.Smart.NorneNor.StoreyDataPage;
public partial class StoreyDataPageView : CustomPageView
{
  public StoreyDataPageView(INavigationData aNavigationData)
  {
    this.InitializeComponent();
    this.CreateAndBindPageViewModel(aNavigationData.ObjectID.Value, null);
  }

  protected override BaseSmartViewModel CreatePageViewModel(
    int aStoreyId,
    object aAdditionalData)
  {
    // The additional data argument is ignored; only the storey id and the current application
    // manager reach the view model.
    return new StoreyDataPageViewModel(ApplicationManagerSingleton.Current, aStoreyId);
  }
}
