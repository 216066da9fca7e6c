/*
 * A view model for a zoomable storey plan that draws an underlay image with room, manifold and
 * room–manifold link items on top of it. Gesture commands all run under one lock and share a
 * CurrentAction state, so a pinch, a pan, a swipe and a tap never act at the same time. Panning is
 * handed to an IPanningState that is picked by whatever lies under the pan's start point. Visual
 * items load lazily on the first read of VisualItems, with the underlay inserted at index 0.
 * Viewport size changes zoom to fit once width and height are both positive, and taps create, edit
 * or delete items, or start picture capture while the storey has no image.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using TalnoVo.Smart.NorneNor.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using TalnoVo.Controls;
using TalnoVo.Controls.Utils;
using TalnoVo.Smart.Core;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.NorneNor.VisualItems;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using TalnoVo.Smart.Lang;
using MR.Gestures;
using Plugin.Media.Abstractions;
using MainModule = TalnoVo.Smart.Core.MainModule;

namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
    /// <summary>
    /// Implements IViewInfo, which lets ToWorldPoint convert view points through this instance, and
    /// IPanningStateContext, which is passed to the panning states it creates.
    /// </summary>
    public class StoreyImageViewControlViewModel : BaseSmartViewModel, IViewInfo, IPanningStateContext
    {
        /// <summary>
        /// Tolerance for SetProperty and the viewport size setters: a change of 1e-7 or less counts
        /// as no change and raises no PropertyChanged.
        /// </summary>
        private const double Epsilon = 0.0000001;

        private readonly Storey _storey;
        private readonly StoreyImageViewMode _activeMode;
        /// <summary>
        /// The room with this id gets its RoomVI marked as selected when items load, and EditVI
        /// never opens it; the default is 0.
        /// </summary>
        private readonly int _selectedRoomId;
        private GeneralSettings _generalSettings;

        private GeneralSettings GeneralSettings
        {
            // Loaded from the data source on first use and cached for the life of this view model.
            get { return _generalSettings ?? (_generalSettings = DataSource.GetGeneralSettingsForProject(ProjectId)); }
        }

        /// <summary>
        /// Read and written only inside the _eventSync lock, by the gesture commands in
        /// SetupCommands.
        /// </summary>
        private UserActionKind CurrentAction { get; set; }

        /// <summary>
        /// These limits clamp pinch zooming only; ZoomAll sets whatever positive fit scale it
        /// computes, even outside this range.
        /// </summary>
        private const double SCALE_MIN = 0.01;
        private const double SCALE_MAX = 20.0;

        /// <summary>
        /// Lock shared by every gesture command, so a gesture's state test and its change of
        /// CurrentAction happen as one step.
        /// </summary>
        private readonly object _eventSync = new object();

        private double _anchorX = 0.5;
        private double _anchorY = 0.5;

        /// <summary>
        /// These start values stay in effect until the first ZoomAll with a positive fit scale
        /// replaces the scale and sets both translations to 0.
        /// </summary>
        private double _viewportScale = 0.0001;
        private double _viewportTranslationX = -100;
        private double _viewportTranslationY = -100;
        private ObservableCollection<IVisualItem> _visualItems;
        private double _viewportWidth;
        /// <summary>
        /// True only when the last width assigned was positive; a non-positive width is stored as
        /// 100 and the flag blocks automatic zoom.
        /// </summary>
        private bool _viewportWidthIsCorrect;
        private double _viewportHeight;
        private bool _viewportHeightIsCorrect;
        /// <summary>
        /// Starting at double.MaxValue makes the first valid width and height pair always differ
        /// from these values, so it triggers ZoomAll.
        /// </summary>
        private double _lastAutomaticZoomWidth = double.MaxValue;
        private double _lastAutomaticZoomHeight = double.MaxValue;

        /// <summary>
        /// The constructor only builds the commands; visual items and the first fit wait until
        /// VisualItems is first read.
        /// </summary>
        internal StoreyImageViewControlViewModel(
            ApplicationManager anApplicationManager, 
            UnitOfWorkForSmart aDataSource, Storey aStorey,
            StoreyImageViewMode anActiveMode,
            IVisualItemScaleProvider aVisualItemScaleProvider,
            int aSelectedRoomId = 0) : base(anApplicationManager, aDataSource)
        {
            _storey = aStorey;
            _activeMode = anActiveMode;
            _selectedRoomId = aSelectedRoomId;

            VisualItemScaleProvider = aVisualItemScaleProvider;
            SetupCommands();
        }

        public StoreyImageViewTool ActiveTool { get; set; }

        private UnderlayVI UnderlayVI { get; set;}

        /// <summary>
        /// The first read builds the list through LoadVisualItems, which also sets UnderlayVI and
        /// fits the view; ForceReloadVisualItems clears the cache so the next read rebuilds it.
        /// </summary>
        public ObservableCollection<IVisualItem> VisualItems =>
            _visualItems ?? (_visualItems = new ObservableCollection<IVisualItem>(LoadVisualItems()));

        public ICommand PinchingCommand { get; private set; }

        public ICommand PanningCommand { get; private set; }

        public ICommand PinchedCommand { get; private set; }

        public ICommand TappedCommand { get; set; }
        public ICommand TappingCommand { get; set; }

        public ICommand LongPressedCommand { get; set; }

        public ICommand PannedCommand { get; private set; }

        public ICommand SwipedCommand { get; private set; }

        public double AnchorX
        {
            get => _anchorX;
            set => SetProperty(ref _anchorX, value);
        }

        public double AnchorY
        {
            get => _anchorY;
            set => SetProperty(ref _anchorY, value);
        }

        public double ViewportScale
        {
            get => _viewportScale;
            set => SetProperty(ref _viewportScale, value);
        }

        public double ViewportTranslationX
        {
            get => _viewportTranslationX;
            set => SetProperty(ref _viewportTranslationX, value);
        }

        public double ViewportTranslationY
        {
            get => _viewportTranslationY;
            set => SetProperty(ref _viewportTranslationY, value);
        }

        public double ViewportWidth
        {
            get => _viewportWidth;
            set
            {
                // Any change beyond Epsilon refreshes the items through OnSizeChanged, but ZoomAll
                // runs only for a new valid size pair. Example: at 800×600 after a fit, width goes
                // to 0 (stored as 100, flag false), then back to 800; the pair (800, 600) equals
                // the last one used, so no ZoomAll runs and the user's zoom is kept.
                if (!_viewportWidth.EqualsWithEpsilonTo(value, Epsilon))
                {
                    _viewportWidthIsCorrect = value > 0;
                    _viewportWidth = _viewportWidthIsCorrect ? value : 100;
                    if (_viewportWidthIsCorrect && _viewportHeightIsCorrect)
                    {
                        // Comparing against the last size used for automatic zoom keeps a return
                        // to an already-fitted size from resetting the user's pan and zoom.
                        if (_viewportWidth != _lastAutomaticZoomWidth || _viewportHeight != _lastAutomaticZoomHeight)
                        {
                            _lastAutomaticZoomWidth = _viewportWidth;
                            _lastAutomaticZoomHeight = _viewportHeight;
                            ZoomAll();
                        }
                    }

                    OnSizeChanged();
                }
            }
        }

        public double ViewportHeight
        {
            get => _viewportHeight;
            set
            {
                // Works like the ViewportWidth setter, with the roles of width and height swapped.
                if (!_viewportHeight.EqualsWithEpsilonTo(value, Epsilon))
                {
                    _viewportHeightIsCorrect = value > 0;
                    _viewportHeight = _viewportHeightIsCorrect ? value : 100;
                    if (_viewportWidthIsCorrect && _viewportHeightIsCorrect)
                    {
                        if (_viewportWidth != _lastAutomaticZoomWidth || _viewportHeight != _lastAutomaticZoomHeight)
                        {
                            _lastAutomaticZoomWidth = _viewportWidth;
                            _lastAutomaticZoomHeight = _viewportHeight;
                            ZoomAll();
                        }
                    }

                    OnSizeChanged();
                }
            }
        }

        /// <summary>
        /// OnPanning creates this when it is null, and the pinch command sets it to null when a
        /// pinch begins.
        /// </summary>
        public IPanningState PanningState { get; set; }

        internal virtual IVisualItemScaleProvider VisualItemScaleProvider { get; }

        /// <summary>
        /// The commands form a small state machine: a pan moves None to Moving, a pinch forces
        /// Scaling, Panned or Swiped end only Moving, Pinched ends only Scaling, and taps and long
        /// presses act only in None.
        /// </summary>
        protected virtual void SetupCommands()
        {
            PinchingCommand =
                new Command<PinchEventArgs>(pea =>
                    {
                        lock (_eventSync)
                        {
                            // Scaling is set unconditionally, so a pinch that starts during a pan
                            // takes over and ends its panning state. The pending Panned and Swiped
                            // events then no longer match Moving and are dropped.
                            CurrentAction = UserActionKind.Scaling;
                            PanningState = null;
                            OnPinching(pea);
                        }
                    }
                );

            PinchedCommand =
                new Command<PinchEventArgs>(pea =>
                    {
                        lock (_eventSync)
                        {
                            // A Pinched event that arrives when no pinch is current is dropped
                            // without touching the state.
                            if (CurrentAction == UserActionKind.Scaling)
                            {
                                CurrentAction = UserActionKind.None;
                                OnPinched(pea);
                            }
                        }
                    }
                );

            PanningCommand =
                new Command<PanEventArgs>(pea =>
                    {
                        lock (_eventSync)
                        {
                            // While a pinch is Scaling, pan events do nothing until Pinched
                            // returns the state to None.
                            if (CurrentAction == UserActionKind.None)
                                CurrentAction = UserActionKind.Moving;

                            if (CurrentAction == UserActionKind.Moving)
                                OnPanning(pea);
                        }
                    }
                );

            PannedCommand = new Command<PanEventArgs>(pea =>
                {
                    lock (_eventSync)
                    {
                        // Panned and Swiped both end a move, and whichever arrives first wins; the
                        // other finds None and is dropped.
                        if (CurrentAction == UserActionKind.Moving)
                        {
                            CurrentAction = UserActionKind.None;
                            OnPanned(pea);
                        }
                    }
                });

            SwipedCommand = new Command<SwipeEventArgs>(sea =>
                {
                    lock (_eventSync)
                    {
                        if (CurrentAction == UserActionKind.Moving)
                        {
                            CurrentAction = UserActionKind.None;
                            OnSwiped(sea);
                        }
                    }
                });

            TappedCommand = new Command<TapEventArgs>(tea =>
                {
                    lock (_eventSync)
                    {
                        // Taps that arrive during a pan or pinch are ignored.
                        if (CurrentAction == UserActionKind.None)
                            OnTapped(tea.Center);
                    }
                });

            LongPressedCommand = new Command<LongPressEventArgs>(lpea =>
            {
                lock (_eventSync)
                {
                    // Long presses follow the same rule as taps: they act only when no pan or
                    // pinch is under way.
                    if (CurrentAction == UserActionKind.None)
                        OnLongPress(lpea);
                }
            });
        }

        /// <summary>
        /// With nothing near the start point the whole view moves and items refresh through the
        /// callback; otherwise the hit item moves together with its room–manifold links, and
        /// RemoveAutoRoomManifoldLinks is handed to that state.
        /// </summary>
        private IPanningState CreatePanningState(Point aPanningWorldCenter)
        {
            var visualItem = GetNearOtherVI(aPanningWorldCenter);
            if (visualItem == null)
            {
                return new MoveViewPanningState(this, ApplicationManager, this, () => RefreshVisualItems(VisualItems));
            }

            var sensitivityRelatedItems = GetAdditionalItemsToUpdateOrDelete(visualItem);
            return new MoveVisualItemPanningState(this, visualItem, sensitivityRelatedItems, RemoveAutoRoomManifoldLinks);
        }

        private void RemoveAutoRoomManifoldLinks()
        {
            // ToArray takes a snapshot first, so the removals below do not change the sequence
            // being enumerated; only the view items are removed, not their data.
            var autoRoomManifoldLinks =
                VisualItems.OfType<IRoomManifoldLinkVI>().Where(i => i.IsManifoldAuto).ToArray();
            foreach (var rml in autoRoomManifoldLinks)
            {
                VisualItems.Remove(rml);
            }
        }

        /// <summary>
        /// Returns the links whose Room or Manifold is the given item's DataItem, and null for any
        /// other kind of item, so callers must check for null.
        /// </summary>
        private IVisualItem[] GetAdditionalItemsToUpdateOrDelete(IVisualItem aVisualItem)
        {
            switch (aVisualItem)
            {
                case IRoomVI room:
                    return VisualItems.OfType<IRoomManifoldLinkVI>()
                        .Where(l => l.Room == room.DataItem).ToArray();
                case IManifoldVI manifold:
                    return VisualItems.OfType<IRoomManifoldLinkVI>()
                        .Where(l => l.Manifold == manifold.DataItem).ToArray();
                default:
                    return null;
            }
        }

        protected void OnPanning(PanEventArgs e)
        {
            // In View mode or on a temporary underlay nothing moves, though the command has
            // already set Moving; the later Panned or Swiped event resets it.
            if (_activeMode == StoreyImageViewMode.View)
                return;

            if (UnderlayVI.IsTemporaryUnderlay)
                return;

            // Gesture centers arrive in view coordinates and are converted to world coordinates
            // before panning.
            var worldCenter = this.ToWorldPoint(e.Center);
            if (PanningState == null)
                PanningState = CreatePanningState(worldCenter);

            PanningState.PerformPanning(worldCenter, e.DeltaDistance);
        }

        private void OnPanned(PanEventArgs e)
        {
            if (_activeMode == StoreyImageViewMode.View)
                return;

            if (UnderlayVI.IsTemporaryUnderlay)
                return;

            var worldCenter = this.ToWorldPoint(e.Center);

            // Uses the state that OnPanning created for this gesture.
            PanningState.EndPanning(worldCenter);
        }

        protected void OnPinching(PinchEventArgs e)
        {
            if (_activeMode == StoreyImageViewMode.View)
                return;

            if (UnderlayVI.IsTemporaryUnderlay)
                return;

            // Pinch deltas multiply the current scale. Example: scale 2.0 with DeltaScale 1.1
            // gives 2.2; scale 19 with DeltaScale 1.2 gives 22.8, which is clamped to 20.
            var zoomScale = ViewportScale * e.DeltaScale;

            ViewportScale = Math.Min(SCALE_MAX, Math.Max(SCALE_MIN, zoomScale));
            RefreshVisualItems(VisualItems);
        }

        /// <summary>
        /// Nothing else happens when a pinch ends, because the command has already reset
        /// CurrentAction.
        /// </summary>
        private static void OnPinched(PinchEventArgs e)
        {
        }

        public void OnTapped(Point aViewPoint)
        {
            var worldPoint = this.ToWorldPoint(aViewPoint);
            // Modes other than Edit and View do nothing on a tap.
            switch (_activeMode)
            {
                case StoreyImageViewMode.Edit:
                    OnEditTapped(worldPoint);
                    break;
                case StoreyImageViewMode.View:
                    OnViewTapped(worldPoint);
                    break;
            }
        }

        /// <summary>
        /// In View mode a tap only opens an item's edit page, whichever tool is active.
        /// </summary>
        private void OnViewTapped(Point aWorldPoint)
        {
            EditVI(aWorldPoint);
        }

        public void OnEditTapped(Point aWorldPoint)
        {
            // While the storey has no image file, any Edit-mode tap starts picture capture in
            // place of the active tool.
            if (string.IsNullOrEmpty(_storey.FilePath))
            {
                TakePicture();
                return;
            }

            switch (ActiveTool)
            {
                case StoreyImageViewTool.Room:
                    CreateRoom(aWorldPoint);
                    break;

                case StoreyImageViewTool.Manifold:
                    CreateManifold(aWorldPoint);
                    break;

                case StoreyImageViewTool.Edit:
                    EditVI(aWorldPoint);
                    break;

                case StoreyImageViewTool.Delete:
                    DeleteVI(aWorldPoint);
                    break;

                // With no tool selected, a tap fits the whole plan back into the viewport.
                case StoreyImageViewTool.None:
                    ZoomAll();
                    break;
            }
        }

        private void OnSwiped(SwipeEventArgs anArgs)
        {
            if (_activeMode == StoreyImageViewMode.View)
                return;

            if (UnderlayVI.IsTemporaryUnderlay)
                return;

            var center = anArgs.Center;
            var worldCenter = this.ToWorldPoint(center);

            PanningState.EndPanning(worldCenter);
        }

        /// <summary>
        /// In Edit mode a long press opens the edit page whichever tool is active.
        /// </summary>
        private void OnLongPress(LongPressEventArgs anArgs)
        {
            if (_activeMode == StoreyImageViewMode.View)
                return;

            if (UnderlayVI.IsTemporaryUnderlay)
                return;

            var center = anArgs.Center;
            var worldCenter = this.ToWorldPoint(center);
            EditVI(worldCenter);
        }

        private void CreateRoom(Point aWorldPoint)
        {
            // A tap near an existing item creates nothing, which keeps new rooms from sitting on
            // top of other items.
            var nearOtherVI = GetNearOtherVI(aWorldPoint);
            if (nearOtherVI != null)
                return;

            // The counter advances only after the data manager returns a room. Example: with
            // LastRoomId 7 the new room gets id 8, and LastRoomId then becomes 8.
            var id = _storey.LastRoomId + 1;
            var newRoom = MainModule.DataManager.CreateRoom(DataSource, _storey, GeneralSettings, id, aWorldPoint.X,
                aWorldPoint.Y);
            if (newRoom == null)
                return;

            _storey.LastRoomId++;

            // A newly created room is not marked as selected.
            var visualItem = new RoomVI(DataSource, ApplicationManager.ProjectID, newRoom, false, aWorldPoint, this, VisualItemScaleProvider);

            visualItem.UpdateViewPositionAndScale();
            VisualItems.Add(visualItem);

            // PropertyChanged for the whole collection is raised on top of the collection's own
            // change event, and then every item recomputes its position and scale.
            OnPropertyChanged(nameof(VisualItems));
            RefreshVisualItems();
        }

        private void CreateManifold(Point aWorldPoint)
        {
            var nearOtherVI = GetNearOtherVI(aWorldPoint);
            if (nearOtherVI != null)
                return;

            // The manifold number follows the number of manifold items currently shown; after a
            // deletion, a number that a remaining manifold's name still carries is skipped.
            var id = VisualItems.OfType<ManifoldVI>().Count() + 1;
            // Example: manifolds 1 and 3 remain after manifold 2 was deleted; the count gives 3, a
            // manifold named for 3 exists, so the new one gets 4.
            while (VisualItems.OfType<ManifoldVI>().Any(m => m.Name == MainModule.DataManager.GetManifoldName(_storey, id)))
                id++;
            var newManifold = MainModule.DataManager.CreateManifold(DataSource, _storey, id, aWorldPoint.X,
                aWorldPoint.Y);

            var visualItem = new ManifoldVI(DataSource, ApplicationManager.ProjectID, newManifold, aWorldPoint, this, VisualItemScaleProvider);

            visualItem.UpdateViewPositionAndScale();
            VisualItems.Add(visualItem);

            OnPropertyChanged(nameof(VisualItems));
            RefreshVisualItems();
        }

        private void EditVI(Point aWorldPoint)
        {
            // Uses the same first-match hit test as creation and deletion.
            var visualItem = GetNearOtherVI(aWorldPoint);
            if (visualItem == null || visualItem.DataItemId == _selectedRoomId)
                return;

            var editPage = visualItem.GetEditPage();
            if (editPage == null)
                return;

            ApplicationManager.Menu.OpenPage(editPage);
        }

        /// <summary>
        /// Links tied to the item are deleted first, both data and view items, then the item
        /// itself, with one DataSource.Save at the end.
        /// </summary>
        private void DeleteVI(Point aWorldPoint)
        {
            var visualItem = GetNearOtherVI(aWorldPoint);
            if (visualItem == null)
                return;

            var sensitivityRelatedItems = GetAdditionalItemsToUpdateOrDelete(visualItem);
            if (sensitivityRelatedItems != null)
            {
                foreach (var relatedVI in sensitivityRelatedItems)
                {
                    relatedVI.DeleteDataItem();
                    VisualItems.Remove(relatedVI);
                }
            }

            visualItem.DeleteDataItem();
            VisualItems.Remove(visualItem);
            DataSource.Save();

            OnPropertyChanged(nameof(VisualItems));
            RefreshVisualItems();
        }

        /// <summary>
        /// Returns the first item in collection order whose IsPointNearVI holds, so where items
        /// overlap the earlier one in the list wins.
        /// </summary>
        private IVisualItem GetNearOtherVI(Point aPoint)
        {
            return VisualItems.FirstOrDefault(
                vi => vi.IsPointNearVI(aPoint));
        }

        /// <summary>
        /// Items are built in a fixed order: underlay first, then links, then manifolds, then
        /// rooms; that order decides which item GetNearOtherVI hits first.
        /// </summary>
        public IEnumerable<IVisualItem> LoadVisualItems()
        {
            var visualItems = new List<IVisualItem>();

            CreateUnderlayVI(visualItems);

            // Lookup by manifold id; ToDictionary throws if two manifolds share an id.
            var allManifolds = DataSource.GetAllManifoldsForStorey(_storey.Id)
                .ToDictionary(m => m.Id);

            var projectData = DataSource.GetProjectDataForProject(ProjectId);
            // All links are shown only if a calculation has run and is not older than the last
            // modification; otherwise only rooms whose ManifoldNotAuto is set get a link.
            var admitsRoomManifoldLinks = projectData.LastCalculationDate > DateTime.MinValue &&
                                          projectData.LastCalculationDate >= projectData.LastModificationDate;

            // Link items get their own ids, counting up from int.MinValue + 1, one per link
            // created.
            var id = -2147483647;
            foreach (var room in DataSource.GetAllRoomsForStorey(_storey.Id))
            {
                if (admitsRoomManifoldLinks || room.ManifoldNotAuto)
                {
                    // A room whose ManifoldId matches no manifold on this storey gets no link.
                    if (allManifolds.TryGetValue(room.ManifoldId, out var manifold))
                    {
                        var visualItemRML = new RoomManifoldLinkVI(DataSource, ApplicationManager.ProjectID, id++, room,
                            manifold, !room.ManifoldNotAuto, this);

                        visualItems.Add(visualItemRML);
                    }
                }
            }

            visualItems.AddRange(DataSource.GetAllManifoldsForStorey(_storey.Id)
                .Select(manifold => new ManifoldVI(DataSource, ApplicationManager.ProjectID, manifold,
                    new Point(manifold.X, manifold.Y), this, VisualItemScaleProvider)));

            visualItems.AddRange(DataSource.GetAllRoomsForStorey(_storey.Id)
                .Select(room =>
                    new RoomVI(DataSource, ApplicationManager.ProjectID, room, room.Id == _selectedRoomId,
                        new Point(room.X, room.Y), this, VisualItemScaleProvider)));

            // Fits the local list because this runs inside the VisualItems getter before
            // _visualItems is assigned; calling ZoomAll() would read VisualItems again and
            // recurse.
            ZoomAll(visualItems);
            return visualItems;
        }

        /// <summary>
        /// Stores the new underlay in UnderlayVI and inserts it at index 0, which keeps it first
        /// for drawing order and hit tests.
        /// </summary>
        private void CreateUnderlayVI(IList<IVisualItem> aVisualItems)
        {
            var underlayVI = new UnderlayVI(ApplicationManager, DataSource, _storey, this);
            UnderlayVI = underlayVI;
            aVisualItems.Insert(0, underlayVI);
        }

        public void RefreshVisualItems()
        {
            RefreshVisualItems(VisualItems);
        }

        /// <summary>
        /// Only clears the cache; the next read of VisualItems rebuilds everything, including a new
        /// UnderlayVI, and no change notification is raised here.
        /// </summary>
        public void ForceReloadVisualItems()
        {
            _visualItems = null;
        }

        /// <summary>
        /// Each item recomputes its view position and scale from the current viewport, and then
        /// refreshes its result-up-to-date state.
        /// </summary>
        private static void RefreshVisualItems(IReadOnlyCollection<IVisualItem> aVisualItems)
        {
            foreach (var visualItem in aVisualItems)
            {
                visualItem.UpdateViewPositionAndScale();
                visualItem.RefreshIsResultUpToDate();
            }
        }

        /// <summary>
        /// On Android the file provider decides, and an exception counts as denied. On iOS Photos
        /// and Camera are each requested once if their status is Unknown, and both must be Granted.
        /// Other platforms return true.
        /// </summary>
        private async Task<bool> CheckStoragePermission()
        {
            var result = true;
            if (Device.RuntimePlatform == Device.Android)
            {
                var fileManager = ApplicationManager.DependencyServiceProvider.Get<IFileProvider>();

                try
                {
                    result = fileManager.HasPermissionToSaveFile();
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                try
                {
                    var statusPhotos = await Permissions.CheckStatusAsync<Permissions.Photos>();
                    if (statusPhotos == PermissionStatus.Unknown)
                    {
                        await Permissions.RequestAsync<Permissions.Photos>();
                        statusPhotos = await Permissions.CheckStatusAsync<Permissions.Photos>();
                    }

                    var statusCamera = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    if (statusCamera == PermissionStatus.Unknown)
                    {
                        await Permissions.RequestAsync<Permissions.Camera>();
                        statusCamera = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    }

                    if (statusPhotos != PermissionStatus.Granted || statusCamera != PermissionStatus.Granted)
                    {
                        result = false;
                    }
                }
                catch
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Because this is async void, OnEditTapped returns before the permission check finishes,
        /// and the picture is handled later in OnPictureResult.
        /// </summary>
        public async void TakePicture()
        {            
            if (await CheckStoragePermission())
            {
                PhotoManager.GetPicture(OnPictureResult);
                return;
            }

            PhotoManager.ShowNoMemoryAccessAlert();
            return;

            // Called back by PhotoManager; if the result has no bytes, it reads them from the
            // image path through the file provider.
            void OnPictureResult(MediaFileData mfd)
            {
                if (mfd == null)
                {
                    return;
                }

                var bytes = mfd.ImageBytes;
                if (bytes == null || bytes.Length == 0)
                {
                    var fileManager = ApplicationManager.DependencyServiceProvider.Get<IFileProvider>();
                    bytes = fileManager.ReadFileBytes(mfd.ImagePath);
                }

                if (bytes == null || bytes.Length == 0)
                {
                    return;
                }

                // An unresized copy is kept for OriginalFileBytes before the working bytes may be
                // replaced by a resized image.
                var originalBytes = new byte[bytes.Length];
                Array.Copy(bytes, originalBytes, bytes.Length);

                var graphicProvider = ApplicationManager.DependencyServiceProvider.Get<IGraphicsProvider>();

                Size imageSize;
                // If the image size cannot be read, the callback returns before the storey is
                // changed.
                try
                {
                    imageSize = graphicProvider.GetImageSize(bytes);
                }
                catch (Exception)
                {
                    return;
                }

                var imgWidth = imageSize.Width;
                var imgHeight = imageSize.Height;

                _storey.OriginalFileBytes = originalBytes;

                // Scales down so the longer side fits MaxImageSize while keeping the aspect ratio.
                // Example: 4000×3000 gives min(0.256, 0.341) = 0.256, so 1024×768.
                if (imgWidth > MaxImageSize || imgHeight > MaxImageSize)
                {
                    var scaleCoeff = Math.Min(MaxImageSize / imgWidth, MaxImageSize / imgHeight);
                    bytes = graphicProvider.ResizeImage(bytes, (int)Math.Floor(imgWidth * scaleCoeff),
                        (int)Math.Floor(imgHeight * scaleCoeff));
                }

                _storey.FilePath = mfd.ImagePath;
                _storey.FileBytes = bytes;
                // Aspect ratio and world size come from the original dimensions, not the resized
                // ones; 4000×3000 gives a ratio of 1.333 and a world size of 4000×3000.
                _storey.FileImageAspectRatio = imgWidth / imgHeight;

                _storey.UnderlayWidthWorld = imgWidth;
                _storey.UnderlayHeightWorld = imgHeight;
                // The underlay is centered on the world origin, which ZoomAll's origin-centered
                // fit relies on.
                _storey.UnderlayCenterXWorld = 0;
                _storey.UnderlayCenterYWorld = 0;

                DataSource.Save();

                // Replaces the old underlay item with one built from the new image, then fits the
                // view to it.
                VisualItems.Remove(UnderlayVI);
                CreateUnderlayVI(VisualItems);

                ZoomAll();
            }
        }

        private void OnSizeChanged()
        {
            RefreshVisualItems(VisualItems);
        }

        public void ZoomAll()
        {
            ZoomAll(VisualItems);
        }

        private void ZoomAll(IReadOnlyCollection<IVisualItem> aVisualItems)
        {
            // Each item adds the min and max corners of its world box.
            var allPoints = aVisualItems.SelectMany(GetMinMaxPoint).ToArray();
            var boundingBox = ViewHelper.GetBoundingBox(allPoints);

            // The extent is doubled from the largest distance to the origin, so the fitted view
            // stays centered on (0, 0). Example: items spanning x from -50 to 200 give a width of
            // 400.
            var width = 2 * Math.Max(Math.Abs(boundingBox.Max.X), Math.Abs(boundingBox.Min.X));
            var height = 2 * Math.Max(Math.Abs(boundingBox.Max.Y), Math.Abs(boundingBox.Min.Y));

            // These are view units at scale 1.0, so their ratio to the viewport is the scale that
            // fits. Example: viewport 800×600 with 400×300 gives min(2, 2) = 2.
            var vpw = ViewHelper.WorldToViewUnits(width, 1.0);
            var vph = ViewHelper.WorldToViewUnits(height, 1.0);

            var viewScale = Math.Min(ViewportWidth / vpw, ViewportHeight / vph);

            // A zero viewport size gives a non-positive or NaN scale, so the view is left as it
            // is.
            if (viewScale > 0)
            {
                ViewportTranslationX = 0;
                ViewportTranslationY = 0;
                ViewportScale = viewScale;

                RefreshVisualItems(aVisualItems);
            }
        }

        /// <summary>
        /// A box centered on the world position. Example: position (10, 20) with size 4×6 gives min
        /// (8, 17) and max (12, 23); the third point is the center.
        /// </summary>
        private static BoundingBox GetBoundingBox(IVisualItem aVisualItem)
        {
            return new BoundingBox(
                new Point(
                    aVisualItem.WorldPosition.X - aVisualItem.WorldWidth / 2.0,
                    aVisualItem.WorldPosition.Y - aVisualItem.WorldHeight / 2.0),
                new Point(
                    aVisualItem.WorldPosition.X + aVisualItem.WorldWidth / 2.0,
                    aVisualItem.WorldPosition.Y + aVisualItem.WorldHeight / 2.0),
                new Point(
                    aVisualItem.WorldPosition.X,
                    aVisualItem.WorldPosition.Y)
            );
        }

        private static IEnumerable<Point> GetMinMaxPoint(IVisualItem aVisualItem)
        {
            var boundingBox = GetBoundingBox(aVisualItem);
            yield return boundingBox.Min;
            yield return boundingBox.Max;
        }

        /// <summary>
        /// Nothing is saved here; changes are saved where DataSource.Save is called, on delete and
        /// after a picture is taken.
        /// </summary>
        public override void SavePageData()
        {
        }

        /// <summary>
        /// Raises PropertyChanged only when the new value differs by more than Epsilon;
        /// CallerMemberName supplies the calling property's name.
        /// </summary>
        protected void SetProperty(ref double aStorage, double aNewValue, [CallerMemberName] string aPropertyName = null)
        {
            if (Math.Abs(aStorage - aNewValue) > Epsilon)
            {
                aStorage = aNewValue;
                OnPropertyChanged(aPropertyName);
            }
        }

        /// <summary>
        /// Declared as double so that the resize ratios in OnPictureResult use floating-point
        /// division.
        /// </summary>
        private const double MaxImageSize = 1024;
    }

}
