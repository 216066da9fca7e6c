/*
 * Room characteristics page that creates its view model from the navigated object ID and moves
 * keyboard focus between its numeric entries when Done is pressed. Size changes drive
 * ScrollToBottom: the first call only marks the page as loaded, and later calls either scroll to
 * the spacings box when the previous page was the checklist or focus the area entry after a pause.
 * Dispose detaches the size handler.
 */
using System;
using TalnoVo.Controls;
using TalnoVo.Smart.NorneNor.CustomControls;
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView;

namespace TalnoVo.Smart.NorneNor.RoomPage
{
    /// <summary>
    /// Характеристики помещения
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomPageView : CustomPageView, IDisposable
    {
        /// <summary>
        /// Stays false until the first ScrollToBottom call, so the first layout pass neither
        /// scrolls nor focuses.
        /// </summary>
        private bool _isFullyLoadedPage = false;

		/// <summary>
		/// Constructor
		/// </summary>
        public RoomPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RoomPageView(INavigationData aNavigationData)
        {
            InitializeComponent();
            // The navigation object ID becomes the room ID handed to CreatePageViewModel.
            CreateAndBindPageViewModel(aNavigationData.ObjectID.Value, null);
            SizeChanged += RoomPageView_SizeChanged;
            DataFillingFocusJump();
        }

        #region Переход по нажатию Done
        private void DataFillingFocusJump()
        {
            // The temperature entry can be disabled, so focus then skips straight to the required
            // heat entry.
            AreaEntry.Completed += (anObject, anEventArgs) =>
            {
                if (temperatureEntry.IsEnabled)
                {
                    temperatureEntry.NumericTextEntry.Focus();
                }
                else
                {
                    reqHeatEntry.NumericTextEntry.Focus();
                }
            };
            temperatureEntry.NumericTextEntry.Completed += (anObject, anEventArgs) =>
            {
                reqHeatEntry.NumericTextEntry.Focus();
            };
            // When the below-temperature entry is disabled, Done here ends the chain without
            // moving focus.
            reqHeatEntry.NumericTextEntry.Completed += (anObject, anEventArgs) =>
            {
                if (TemperatureBelowEntry.IsEnabled)
                {
                    TemperatureBelowEntry.NumericTextEntry.Focus();
                }
            };
        }
        #endregion

        public void Dispose()
        {
            // Only the size handler is removed here; the Completed lambdas stay attached to the
            // entries.
            SizeChanged -= RoomPageView_SizeChanged;
        }

        private void RoomPageView_SizeChanged(object sender, EventArgs e)
        {
            ScrollToBottom();
        }

        public async void ScrollToBottom()
        {
            // Each call after the first acts again, so every later size change repeats the scroll
            // or the delayed focus.
            if(_isFullyLoadedPage)
            {
                if (ApplicationManagerSingleton.Current.Menu.GetPrevOpenedPageType() == typeof(CheckListBoxView))
                {
                    await MainPageScrollView.ScrollToAsync(AvailableSpacingsBoxViewControl, ScrollToPosition.End, false);
                }
                else
                {
                    // Waits 1.5 seconds before focusing the area entry.
                    await Task.Delay(1500);
                    AreaEntry.Focus();
                }
            }
            _isFullyLoadedPage = true;
        }

        /// <summary>
        /// Контрол ввода общей площади
        /// </summary>
        private NumericEntry AreaEntry
        {
            get { return areaEntry.NumericTextEntry; }
        }

        /// <summary>
        /// Прокручиваемая область страницы
        /// </summary>
        public ScrollView MainPageScrollView
        {
            get { return mainScroll; }
        }

        public BoxView AvailableSpacingsBoxViewControl
        {
            get => availableSpacingsBoxView;
        }

        protected override BaseSmartViewModel CreatePageViewModel(int aRoomID, object aAdditionalData)
        {
            // The additional data is not used.
            return new RoomPageViewModel(ApplicationManagerSingleton.Current, aRoomID, true);
        }
    }
}
