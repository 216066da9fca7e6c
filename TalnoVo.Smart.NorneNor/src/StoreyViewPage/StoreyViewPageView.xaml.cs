/*
 * Builds the storey view page: the constructor binds a StoreyViewPageViewModel made for the
 * navigation target's ID, and each size allocation moves the toolbar and storey image within the
 * page grid for portrait or landscape.
 */
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalnoVo.Smart.NorneNor.StoreyViewPage
{
    public partial class StoreyViewPageView : CustomPageView
    {
        private StoreyViewPageViewModel _viewModel;

        public StoreyViewPageView(INavigationData aNavigationData)
        {
            InitializeComponent();

            // ObjectID.Value throws if ObjectID is null, and the opener gets that exception.
            CreateAndBindPageViewModel(aNavigationData.ObjectID.Value, null);
        }

        protected override BaseSmartViewModel CreatePageViewModel(int anId, object aAdditionalData)
        {
            _viewModel = new StoreyViewPageViewModel(ApplicationManagerSingleton.Current, anId);
            return _viewModel;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // A square size, with height equal to width, counts as landscape.
            bool isPortrait = height > width;

            // Portrait makes the toolbar a horizontal strip in row 1 across both columns;
            // landscape makes it a vertical strip spanning both rows in one column.
            Toolbar.SetValue(Grid.RowProperty, isPortrait ? 1 : 0);
            Toolbar.SetValue(Grid.RowSpanProperty, isPortrait ? 1 : 2);
            Toolbar.SetValue(StackLayout.OrientationProperty, isPortrait ? StackOrientation.Horizontal : StackOrientation.Vertical);
            Toolbar.SetValue(Grid.ColumnSpanProperty, isPortrait ? 2 : 1);


            // The image fills both columns in portrait, and in landscape sits in column 1 across
            // both rows beside the toolbar.
            StoreyImageViewControl.SetValue(Grid.RowSpanProperty, isPortrait ? 1 : 2);
            StoreyImageViewControl.SetValue(Grid.ColumnProperty, isPortrait ? 0 : 1);
            StoreyImageViewControl.SetValue(Grid.ColumnSpanProperty, isPortrait ? 2 : 1);

            base.OnSizeAllocated(width, height);
        }
    }
}
