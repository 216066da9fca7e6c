/*
 * Shows a project's storeys as a stacked building drawing, with add and delete controls for each
 * storey and the external and ground temperature expressions. ProjectPageView creates and binds a
 * ProjectPageViewModel. SaveAndReloadData reads the settings, storeys and rooms from DataSource,
 * builds fresh StoreyViewModels ordered from the top storey down, and merges them into the bound
 * collections through SyncList so that matching rows keep their instances. Deleting a storey
 * reloads everything afterwards on the captured synchronization context. StoreyViewModel turns one
 * storey and its rooms into drawing values: image, info text, row height and roof shape.
 */
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.Lang.Resources;
using MR.Gestures;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TalnoVo.Controls;
using TalnoVo.Controls.Utils;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.NorneNor.GeneralPage;
using TalnoVo.Smart.NorneNor.StoreyDataPage;
using TalnoVo.Smart.NorneNor.StoreyViewPage;
using static TalnoVo.Smart.Core.MainModule.StoreyManager;

namespace TalnoVo.Smart.NorneNor.ProjectPage
{
  public partial class ProjectPageView : CustomPageView
  {
    public ProjectPageView(INavigationData aNavigationData)
    {
      InitializeComponent();

      CreateAndBindPageViewModel(0, null);
    }

    /// <summary>
    /// Both arguments are ignored; the view model gets its project through
    /// ApplicationManagerSingleton.Current and its base class.
    /// </summary>
    protected override BaseSmartViewModel CreatePageViewModel(int anId, object aAdditionalData = null)
    {
      return new ProjectPageViewModel(ApplicationManagerSingleton.Current);
    }
  }

    public class ProjectPageViewModel : NavigablePageViewModel
    {
        /// <summary>
        /// Ordered from the top storey down (descending StoreyIndex). SyncList keeps instances here
        /// across reloads.
        /// </summary>
        public ObservableCollection<StoreyViewModel> StoreyList { get; } = new ObservableCollection<StoreyViewModel>();
        /// <summary>
        /// Holds two entries per storey (delete and add-above) in StoreyList order, then one
        /// add-below for the bottom storey. For n storeys that is 2n+1 entries, e.g. 7 for 3
        /// storeys.
        /// </summary>
        public ObservableCollection<AddOrDeleteStoreyViewModel> AddStoreyCommandList { get; } =
            new ObservableCollection<AddOrDeleteStoreyViewModel>();

        private GeneralSettings GeneralSettings { get; set; }

        public ProjectPageViewModel(ApplicationManager anApplicationManager) : base(anApplicationManager)
        {
            SaveAndReloadData();
        }

        public string Title => TextResources.strOpisProjektuProjekt.ToUpper();

        protected override INavigationData GetBackPage()
        {
            return new NavigationData(typeof(GeneralPageView));
        }

        protected override INavigationData GetNextPage()
        {
            return NavigatorManager.GetNextPageNavigationData(DataSource, ProjectId, -1);
        }

        public Command DeleteCommand => new Command<StoreyViewModel>(TryDeleteStorey);

        /// <summary>
        /// The storey is deleted in the data source at once. The reload waits for
        /// WaitForUIActionsToComplete, then runs on the synchronization context captured at this
        /// call, because SaveAndReloadData changes bound collections. When the storey cannot be
        /// deleted, an alert is shown instead.
        /// </summary>
        private async void TryDeleteStorey(StoreyViewModel aStorey)
        {
            if (CanDeleteStorey())
            {
                StoreyManager.DeleteStorey(DataSource, ProjectId, aStorey.Id);
                await WaitForUIActionsToComplete()
                    .ContinueWith(
                        t => { SaveAndReloadData(); },
                        CancellationToken.None,
                        TaskContinuationOptions.None,
                        TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                await DenyDeleteStorey();
            }
        }

        /// <summary>
        /// Counts storeys in the data source on every call, so a project always keeps at least one.
        /// With 2 storeys it returns true; with 1 it returns false.
        /// </summary>
        public bool CanDeleteStorey()
        {
            var storeyCount = DataSource.GetAllStoreysForProjectOrdered(ProjectId).Count;
            return storeyCount > 1;
        }

        public static async Task DenyDeleteStorey()
        {
            await Application.Current.MainPage.DisplayAlert(TextResources.sUsun, TextResources.StoreyCanNotDelete, TextResources.rsBtnOK);
        }

        public void SaveAndReloadData()
        {
            OnDataPropertyChanged(nameof(SaveAndReloadData));

            // Both expression view models are rebuilt on every reload from freshly read settings,
            // displayed in Celsius.
            GeneralSettings = DataSource.GetGeneralSettingsForProject(ProjectId);
            ExtTempExpression = CreateExpressionViewModel(GeneralSettings.TExternal, showInCelsius: true);
            TGroundExpression = CreateExpressionViewModel(GeneralSettings.TGround, showInCelsius: true);

            // Reversing to descending index puts the top storey first, e.g. indices 0, 1, 2 become
            // 2, 1, 0.
            var storeyDatas = DataSource.GetAllStoreysForProjectOrdered(ProjectId)
                    .OrderByDescending(s => s.StoreyIndex)
                    .ToArray();
            // The array runs top-down, so LastOrDefault picks the lowest storey that is not below
            // ground. For roof, ground and basement it picks the ground storey. If every storey is
            // below ground it is null and no row is flagged.
            var firstStoreyOnGround = storeyDatas.LastOrDefault(s => !s.IsBelowGround);

            var storeyVMs = storeyDatas
                .Select(s => new StoreyViewModel(
                    ApplicationManager,
                    DataSource,
                    this,
                    s,
                    DataSource.GetAllRoomsForStorey(s.Id),
                    s == firstStoreyOnGround))
                .ToList();

            // The top row is remembered to detect whether a storey appeared or vanished at the
            // top.
            var oldTopStorey = StoreyList.FirstOrDefault();
            SyncList(storeyVMs, StoreyList);
            var needToResetCommandsOrder = oldTopStorey != StoreyList.FirstOrDefault();
            // On iOS, when the top row changed, the first two rows are removed and reinserted at
            // the same index. The contents stay the same, but the collection raises remove and add
            // notifications for those rows.
            if (needToResetCommandsOrder && Device.RuntimePlatform == Device.iOS && StoreyList.Count > 1)
            {
                var swapStorey = StoreyList[0];
                StoreyList.RemoveAt(0);
                StoreyList.Insert(0, swapStorey);
                swapStorey = StoreyList[1];
                StoreyList.RemoveAt(1);
                StoreyList.Insert(1, swapStorey);
            }

            var deleteOrCreateStoreyCommandsList = new List<AddOrDeleteStoreyViewModel>();
            foreach(var storey in StoreyList)
            {
                deleteOrCreateStoreyCommandsList.Add(new AddOrDeleteStoreyViewModel(storey, AddOrDeleteStoreyType.DeleteStorey));
                deleteOrCreateStoreyCommandsList.Add(new AddOrDeleteStoreyViewModel(storey, AddOrDeleteStoreyType.AddStoreyAbove));
            }
            // Needs at least one storey, since Last throws on an empty list; CanDeleteStorey keeps
            // that count above zero.
            deleteOrCreateStoreyCommandsList.Add(new AddOrDeleteStoreyViewModel(StoreyList.Last(), AddOrDeleteStoreyType.AddStoreyBelow));
            SyncList(deleteOrCreateStoreyCommandsList, AddStoreyCommandList);
            // Entries 2 and 3 are the second storey's delete and add-above commands; they get the
            // same iOS remove-and-reinsert as the storey rows.
            if (needToResetCommandsOrder && Device.RuntimePlatform == Device.iOS && AddStoreyCommandList.Count > 3)
            {
                var swapStorey = AddStoreyCommandList[2];
                AddStoreyCommandList.RemoveAt(2);
                AddStoreyCommandList.Insert(2, swapStorey);
                swapStorey = AddStoreyCommandList[3];
                AddStoreyCommandList.RemoveAt(3);
                AddStoreyCommandList.Insert(3, swapStorey);
            }

            // TotalHeight and the widths depend on the rows just synced, so they are re-announced
            // after the lists settle.
            ApplicationManager.Menu.BeginInvokeRefreshStoreysInMenu();
            OnPropertyChanged(nameof(TotalHeight));
            OnPropertyChanged(nameof(BuildingDrawingWidth));
            OnPropertyChanged(nameof(ButtonsColumnWidth));
            OnPropertyChanged(nameof(PaddingAboveAddStoreysControl));
        }

        private double _totalScreenWidth;
        /// <summary>
        /// Setting it re-announces both column widths, because both return 0 until this value is
        /// positive.
        /// </summary>
        public double TotalWidthScreenWidth
        {
            get => _totalScreenWidth;
            set
            {
                _totalScreenWidth = value;
                OnPropertyChanged(nameof(BuildingDrawingWidth));
                OnPropertyChanged(nameof(ButtonsColumnWidth));
            }
        }

        /// <summary>
        /// Returns 0 until the width is known. On a tablet the drawing takes 30% in landscape and
        /// 50% in portrait, e.g. 1000 wide in landscape gives 300. On other devices it takes 50% in
        /// landscape and star sizing in portrait.
        /// </summary>
        public GridLength BuildingDrawingWidth
        {
            get
            {
	        if(TotalWidthScreenWidth <= 0) return 0;
		DeviceOrientations ori = DependencyService.Get<IDeviceOrientation>().GetOrientation();
		if (Device.Idiom == TargetIdiom.Tablet)
		  return ori == DeviceOrientations.Landscape ? TotalWidthScreenWidth * 0.3 : TotalWidthScreenWidth * 0.5;
		return ori == DeviceOrientations.Landscape ? TotalWidthScreenWidth * 0.5 : GridLength.Star;
            }
        }

        public GridLength ButtonsColumnWidth => TotalWidthScreenWidth <= 0 ? 0 : 40;

        /// <summary>
        /// Starts at 5 and adds each row's height. A roof plus two other storeys gives 5 + 126 +
        /// 100 + 100 = 331.
        /// </summary>
        public float TotalHeight => StoreyList.Aggregate(5f, (curr, storey) => curr += storey.RowHeight);

        public Thickness PaddingAboveAddStoreysControl => new Thickness(0, 25, 0, 0);

        private IExpressionViewModel _extTempExpression;

        /// <summary>
        /// Change notification goes through OnDataPropertyChanged, as for TGroundExpression, not
        /// plain OnPropertyChanged.
        /// </summary>
        public IExpressionViewModel ExtTempExpression
        {
            get => _extTempExpression;
            set
            {
                _extTempExpression = value;
                OnDataPropertyChanged(nameof(ExtTempExpression));
            }
        }

        private IExpressionViewModel _tGroundExpression;

        public IExpressionViewModel TGroundExpression
        {
            get
            {
                return _tGroundExpression;
            }
            private set
            {
                _tGroundExpression = value;
                OnDataPropertyChanged(nameof(TGroundExpression));
            }
        }

        /// <summary>
        /// Brings the shown list to the order and content of the new one. A shown row that equals
        /// the new item stays (so its bindings remain) and takes the new item's data; the others
        /// are inserted or removed.
        /// </summary>
        private static void SyncList<T>(IList<T> aNewItems, ObservableCollection<T> aShownItems) where T : ISyncable
        {
            // Each pass makes position i of the shown list match new item i, so every position
            // before i is already final.
            for (var i = 0; i < aNewItems.Count; i++)
            {
                var shownIndex = -1;
                // The search starts at i because earlier shown rows are already placed.
                for (var j = i; j < aShownItems.Count && shownIndex < 0; j++)
                {
                    if (aNewItems[i].IsEqualTo(aShownItems[j]))
                    {
                        shownIndex = j;
                    }
                }

                if (shownIndex < 0)
                {
                    // No shown row matches, so the new instance itself becomes the row.
                    aShownItems.Insert(i, aNewItems[i]);
                    continue;
                }

                if (shownIndex != i)
                {
                    aShownItems.Move(shownIndex, i);
                }

                // The kept row takes the new data and the new instance is dropped. Example: shown
                // [A,B,C], new [B',C',D']. B moves to 0, then C moves to 1, giving [B,C,A]. D' is
                // inserted at 2, giving [B,C,D',A]. The trim then removes A.
                aNewItems[i].CopyTo(aShownItems[i]);
            }

            // Rows left after the last new item matched nothing and are removed from the end.
            while (aShownItems.Count > aNewItems.Count)
            {
                aShownItems.RemoveAt(aShownItems.Count - 1);
            }
        }
    }

    /// <summary>
    /// One storey row in the drawing. SyncList reuses an instance across reloads and updates it
    /// through Setup.
    /// </summary>
    public class StoreyViewModel : BaseSmartViewModel, ISyncable
    {
        public const float DefaultRowHeight = 100f;
        public const float RoofRowHeight = 126f;
        public const double ExternalTempRowHeight = 50;

        public Storey Storey { get; private set; }
        public bool FirstStoreyOnGround { get; private set; }
        public int RoomsAll { get; private set; }
        public int RoomsFilled { get; private set; }

        public StoreyViewModel(ApplicationManager anApplicationManager, UnitOfWorkForSmart aDataSource, ProjectPageViewModel aOwner, Storey aStorey, IEnumerable<Room> aRooms, bool aFirstStoreyOnGround) :
            base(anApplicationManager, aDataSource)
        {
            Owner = aOwner;

            // The cast requires GetAllRoomsForStorey to return an IList; any other sequence throws
            // InvalidCastException.
            var roomsList = (IList<Room>)aRooms;
            var roomsAll = roomsList.Count;
            var roomsFilled = roomsList.Count(r => r.IsDataFilled);

            Setup(aStorey, roomsAll, roomsFilled, aFirstStoreyOnGround);
        }

        /// <summary>
        /// Shared by the constructor and CopyTo. Every derived property is announced, so a reused
        /// row redraws with the new storey data.
        /// </summary>
        private void Setup(Storey aStorey, int aRoomsAll, int aRoomsFilled, bool aFirstStoreyOnGround)
        {
            Storey = aStorey;
            FirstStoreyOnGround = aFirstStoreyOnGround;
            RoomsAll = aRoomsAll;
            RoomsFilled = aRoomsFilled;

            OnPropertyChanged(nameof(Storey));
            OnPropertyChanged(nameof(FirstStoreyOnGround));
            OnPropertyChanged(nameof(RoomsAll));
            OnPropertyChanged(nameof(RoomsFilled));
            OnPropertyChanged(nameof(Image));
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(DisplayName));
            OnPropertyChanged(nameof(StoreyInfo));
            OnPropertyChanged(nameof(IsStoreyInfoValid));
            OnPropertyChanged(nameof(IsRoofStorey));
            OnPropertyChanged(nameof(LeftTrapezeBaseShift));
            OnPropertyChanged(nameof(RightTrapezeBaseShift));
            OnPropertyChanged(nameof(RowHeight));
            OnPropertyChanged(nameof(ImageHeight));
            OnPropertyChanged(nameof(ImagePadding));
        }

        private ImageSource _image;

        /// <summary>
        /// Built on first read and cached; Setup does not clear the cache, so each instance builds
        /// its image source only once.
        /// </summary>
        public ImageSource Image => _image ?? (_image = CreateImageSource());

        /// <summary>
        /// Unheated storeys get no image. A storey without photo bytes gets the embedded photo.png.
        /// Each factory call opens a new MemoryStream, so the source can be read again.
        /// </summary>
        private ImageSource CreateImageSource()
        {
            if (!Storey.IsHeated) { return null; }

            if (Storey.FileBytes == null)
            {
                var stubImageData = ResourceReader.GetEmbeddedResourceBytes(@"photo.png", GetType().GetTypeInfo().Assembly);
                return ImageSource.FromStream(() => new System.IO.MemoryStream(stubImageData));
            }

            var imageData = Storey.FileBytes;
            return ImageSource.FromStream(() => new System.IO.MemoryStream(imageData));
        }

        public string Name => Storey.Name;
        /// <summary>
        /// Keeps up to four characters: "Groundfloor" gives "Grou" and "B1" stays "B1". A null name
        /// gives null.
        /// </summary>
        public string DisplayName => Storey.Name?.Substring(0, Math.Min(4, Storey.Name?.Length ?? 0));
        /// <summary>
        /// A heated storey with no rooms shows an error text; otherwise it shows filled and total
        /// rooms, e.g. "3 / 5". An unheated storey shows its temperature with a unit caption, or an
        /// empty string when none is set.
        /// </summary>
        public string StoreyInfo
        {
            get
            {
                if (Storey.IsHeated)
                {
                    if (RoomsAll <= 0)
                    {
                        return TextResources.ErrorMessageNoRooms;
                    }
                    else
                    {
                        return $"{RoomsFilled} / {RoomsAll}";
                    }
                }
                else
                {
                    if (Storey.Temperature == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return Storey.Temperature.ValueAsString + " " + UnitUtils.GetUnitCaption(Storey.Temperature.UnitId);
                    }
                }
            }
        }

        /// <summary>
        /// Unheated storeys are always valid. A heated storey with zero rooms also counts as valid,
        /// since 0 equals 0.
        /// </summary>
        public bool IsStoreyInfoValid => !Storey.IsHeated || RoomsFilled == RoomsAll;
        private bool IsRoofStorey => Storey.IsLastStoreyInBuilding && !Storey.IsBelowGround;
        /// <summary>
        /// The roof row is drawn as a trapeze: the left base shifts by -26 and the right by +26.
        /// </summary>
        public float LeftTrapezeBaseShift => IsRoofStorey ? -26f : 0;
        public float RightTrapezeBaseShift => -LeftTrapezeBaseShift;
        public float RowHeight => IsRoofStorey ? RoofRowHeight : DefaultRowHeight;
        public float ImageHeight => 80;
        public Thickness ImagePadding
        {
            get
            {
                if (Storey.FileBytes != null)
                {
                    // The roof adds 26 to the top padding (36 instead of 10, 46 instead of 20),
                    // matching its extra 26 of row height over DefaultRowHeight.
                    return new Thickness(10, IsRoofStorey ? 36 : 10, 10, 10);
                }

                return new Thickness(20, IsRoofStorey ? 46 : 20, 45, 20);
            }
        }


        public ProjectPageViewModel Owner { get; }

        public int Id => Storey.Id;

        public void GoToStoreyView()
        {
            // Unheated storeys have no image and no storey view, so the tap does nothing for them.
            if (Storey.IsHeated)
            {
                ApplicationManager.Menu.OpenPage(new NavigationData(typeof(StoreyViewPageView), Storey.Id));
            }
        }

        public void GoToStoreyData()
        {
            ApplicationManager.Menu.OpenPage(new NavigationData(typeof(StoreyDataPageView), Storey.Id));
        }

        public override void SavePageData()
        {
            //no data properties here
        }

        public Command ImageTapCommand => new Command(GoToStoreyView);
        public Command LabelTapCommand => new Command(GoToStoreyData);

        /// <summary>
        /// Rows match when they have the same storey id and the same row height. A storey that
        /// becomes or stops being the roof therefore gets a new row from SyncList rather than a
        /// reused one.
        /// </summary>
        bool ISyncable.IsEqualTo(ISyncable aOther) =>
            aOther is StoreyViewModel that &&
            that.Storey.Id == Storey.Id &&
            ((double)that.RowHeight).EqualsWithEpsilonTo(RowHeight);

        /// <summary>
        /// SyncList calls this only after IsEqualTo matched, so the cast always finds a
        /// StoreyViewModel.
        /// </summary>
        void ISyncable.CopyTo(ISyncable aOther) =>
            ((StoreyViewModel) aOther).Setup(Storey, RoomsAll, RoomsFilled, FirstStoreyOnGround);
    }
}
