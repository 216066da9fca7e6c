/*
 * Shows a check list box page: the constructor builds the UI, creates and binds its view model,
 * then passes the items provider from the navigation data to that view model.
 */
using TalnoVo.Smart.NorneNorBase;

namespace TalnoVo.Smart.NorneNor.CustomControls
{
    public partial class CheckListBoxView : CustomPageView
    {
        public CheckListBoxView(INavigationData aNavigationData) : base()
        {
            InitializeComponent();
            this.CreateAndBindPageViewModel();
            // A non-null AdditionalData that is not an ICheckListBoxItemsProvider makes this cast
            // throw.
            ICheckListBoxItemsProvider itemsProvider = (ICheckListBoxItemsProvider)aNavigationData.AdditionalData;
            ((CheckListBoxViewModel)this.BindingContext).Setup(itemsProvider);
        }

        protected override BaseSmartViewModel CreatePageViewModel(int anId, object aAdditionalData)
        {
            // anId and aAdditionalData are ignored here; the items arrive later through Setup.
            return new CheckListBoxViewModel(ApplicationManagerSingleton.Current);
        }
    }
}
