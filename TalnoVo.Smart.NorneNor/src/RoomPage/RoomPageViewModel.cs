/*
 * Edits one room, loaded by id, through bindable properties that write straight into the Room
 * object. After each real change they call OnDataPropertyChanged and raise change events for the
 * properties that depend on it. The pick lists for room types, PG types, manifolds and coverings
 * are built on first read. Index properties map between a list position and the value stored in
 * the room. The manifold and covering index properties read the backing fields, so their list
 * properties must be read first. Pipe spacing state is kept in step across the room, the project
 * GeneralSettings and AvailableSpacingModel. A storey panel is laid out from PageHeight and can
 * play a one-time show-then-hide animation on the first positive height.
 */
using TalnoVo.Controls;
using TalnoVo.Controls.Utils;
using TalnoVo.Smart.Core;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.NorneNor.CustomControls;
using TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView;
using TalnoVo.Smart.NorneNor.StoreyViewPage;
using TalnoVo.Smart.NorneNor.VisualItems;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.Lang.Resources;
using MR.Gestures;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using MainModule = TalnoVo.Smart.Core.MainModule;

namespace TalnoVo.Smart.NorneNor.RoomPage
{
    /// <summary>
    /// Navigation targets and page validation come from the overrides near the end; everything else
    /// is data binding over the single Room instance.
    /// </summary>
    class RoomPageViewModel : NavigablePageViewModel
    {
        private GeneralSettings _generalSettings;

        /// <summary>
        /// One-shot flag: the PageHeight setter clears it the first time a positive height arrives,
        /// so the animation runs at most once per instance.
        /// </summary>
        private bool _showAnimationOnStart;

        /// <summary>
        /// Milliseconds passed to Task.Delay, so the storey panel stays shown for 1.5 seconds
        /// before it hides.
        /// </summary>
        internal const int AnimationTime = 1500;

        public RoomPageViewModel(ApplicationManager anApplicationManager, int aRoomId, bool aShowAnimationOnStart)
            : base(anApplicationManager)
        {
            RoomId = aRoomId;
            Room = DataSource.GetRoomById(aRoomId);

            // Room must already be loaded here, because SetPipeSpacings reads Room.PipeSpacing and
            // creates AvailableSpacingModel through the AvailableSpacingValues setter.
            SetPipeSpacings();

            _showAnimationOnStart = aShowAnimationOnStart;
        }
               
        private int RoomId { get; }

        /// <summary>
        /// A null result is not cached, so when the project has no settings every access queries
        /// DataSource again.
        /// </summary>
        private GeneralSettings GeneralSettings => _generalSettings ?? (_generalSettings = DataSource.GetGeneralSettingsForProject(ProjectId));

        private Room Room { get; }

        internal virtual IVisualItemScaleProvider VisualItemScaleProvider => DependencyService.Get<IVisualItemScaleProvider>();

        public string Title
        {
            get
            {
                // A null or empty name is shown as the no-name resource text inside square
                // brackets.
                string name = string.IsNullOrEmpty(Room.Name) ? "[" + TextResources.rsNoName + "]" : Room.Name;

                return $"{TextResources.sDanePomieszczenia}: {name}";
            }
        }

        public string RoomDataHeader => TextResources.sDanePomieszczenia.ToUpper();

        public string UnderfloorHeatingDataHeader => TextResources.DaneInstalacjiPodlogowych.ToUpper();

        public string WallHeatingDataHeader => TextResources.DaneInstalacjiSciennych.ToUpper();

        public string Name
        {
            get { return Room.Name; }
            set
            {
                if (Room.Name != value)
                {
                    Room.Name = value;
                    OnDataPropertyChanged();
                    // Title is built from the name, so it has to be refreshed together with it.
                    OnPropertyChanged("Title");
                }
            }
        }

        #region General

        /// <summary>
        /// Filled once from the buffered room types of the project; later reads return the same
        /// list.
        /// </summary>
        public ReadOnlyObservableCollection<RoomType> RoomTypes =>
            _roomTypes ??
            (_roomTypes = new ReadOnlyObservableCollection<RoomType>(new ObservableCollection<RoomType>(MainModule.DataManager.GetBufferedRoomTypesForProject(DataSource, ApplicationManager.ProjectID))));
        private ReadOnlyObservableCollection<RoomType> _roomTypes;

        public int SelectedRoomType
        {
            // Returns the position of the entry whose Id equals Room.RoomTypeId, or -1 when no
            // entry matches. Example: if the room's type id is held by the third entry, the result
            // is 2.
            get => RoomTypes.IndexOf(RoomTypes?.FirstOrDefault(rt => rt.Id == Room.RoomTypeId));

            set
            {
                // value is used directly as an index, so it must lie between 0 and RoomTypes.Count
                // - 1.
                if (Room.RoomTypeId != RoomTypes[value].Id)
                {
                    Room.RoomTypeId = RoomTypes[value].Id;
                    OnDataPropertyChanged();
                    OnPropertyChanged(nameof(SelectedRoomTypeIsOther));
                    // Several dependent values follow the room type, so each is notified,
                    // including a forced re-raise of Temperature's value and the covering index.
                    OnPropertyChanged(nameof(IsTppmaxVisible));
                    ((IPropertyChangedForcable)Temperature).ForceValuePropertyChanged();
                    OnPropertyChanged(nameof(SelectedCoveringIndex));
                }
            }
        }

        /// <summary>
        /// Relies on SelectedRoomType finding a match; with -1 the indexer throws.
        /// </summary>
        public bool SelectedRoomTypeIsOther => RoomTypes[SelectedRoomType].IsOther;

        public string Description
        {
            get { return Room.Description; }
            set
            {
                if (Room.Description != value)
                {
                    Room.Description = value;
                    OnDataPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Area is the only expression here with a validator (value &gt; 0), and it is the one
        /// ValidatePage checks. Area and Temperature pass ReqHeatOutput as their last argument, so
        /// reading either creates ReqHeatOutput first.
        /// </summary>
        public IExpressionViewModel Area => _area ?? (_area = CreateExpressionViewModel(Room.Area, true, false, true, false, null, v => v > 0, string.Format(TextResources.ValueMustBeGreaterThan, "0"), ReqHeatOutput));
        private IExpressionViewModel _area;

        public IExpressionViewModel Temperature => _temperature ?? (_temperature = CreateExpressionViewModel(Room.Temperature, true, true, true, false, null, null, null, ReqHeatOutput));
        private IExpressionViewModel _temperature;

        public IExpressionViewModel ReqHeatOutput => _reqHeatOutput ?? (_reqHeatOutput = CreateExpressionViewModel(Room.ReqHeatOutput, true, true, true, false, null, null, null));
        private IExpressionViewModel _reqHeatOutput;

        public bool IsUnderfloorHeatingEnabled
        {
            get => Room.HasUnderFloorSystem;
            set
            {
                if (Room.HasUnderFloorSystem != value)
                {
                    Room.HasUnderFloorSystem = value;
                    OnDataPropertyChanged();
                    // Both combined flags include HasUnderFloorSystem, so both must be refreshed.
                    OnPropertyChanged(nameof(SelectedCoveringIsOtherAndUnderfloorHeatingEnabled));
                    OnPropertyChanged(nameof(IsTppmaxVisible));
                }
            }
        }

        #endregion //General

        #region Underfloor slab

        /// <summary>
        /// A fixed list of two entries, so index 0 is Standardowa and index 1 is
        /// OgrzewanePrzylaczami.
        /// </summary>
        public ReadOnlyObservableCollection<TypPGWithLang> PGTypes => _pgTypes ??
            (_pgTypes = new ReadOnlyObservableCollection<TypPGWithLang>(new ObservableCollection<TypPGWithLang>(new TypPGWithLang[] { new TypPGWithLang(TypPG.Standardowa), new TypPGWithLang(TypPG.OgrzewanePrzylaczami) })));
        private ReadOnlyObservableCollection<TypPGWithLang> _pgTypes;

        public int SelectedPGTypeItemIndex
        {
            get => PGTypes.IndexOf(PGTypes?.FirstOrDefault(m => m.TypPG == Room.TypPG));

            set
            {
                // The first check reads SelectedPGTypeItemIndex, which reads PGTypes and so
                // creates _pgTypes before it is indexed. Same or out-of-range indices are ignored.
                if (SelectedPGTypeItemIndex == value || value < 0 || value > _pgTypes.Count - 1)
                    return;
                Room.TypPG = _pgTypes[value].TypPG;
                OnDataPropertyChanged();
            }
        }

        public IEnumerable<ManifoldChooseViewModel> Manifolds
        {
            get
            {
                // The storey id set is built on every read but is used only on the first read,
                // when the list is created.
                var storeyIdsHashset = DataSource.GetAllStoreysForProjectOrdered(ProjectId).ToHashSet(s => s.Id);
                if (_manifolds == null)
                {
                    _manifolds = new ObservableCollection<ManifoldChooseViewModel>(
                        DataSource
                            .GetAllManifoldsForStoreys(x => storeyIdsHashset.Contains(x.StoreyId))
                            .Select(m => new ManifoldChooseViewModel(m.Id, m.Name)));
                    // Entry 0 always has id 0, the value the room uses for automatic manifold
                    // choice.
                    _manifolds.Insert(0, new ManifoldChooseViewModel(0, TextResources.strAutomatyczny));
                }
                return _manifolds;
            }
        }

        public int SelectedManifoldIndex
        {
            // Reads _manifolds directly, so Manifolds must have been read first; -1 when the
            // room's ManifoldId is not listed.
            get => _manifolds.IndexOf(_manifolds?.FirstOrDefault(m => m.Id == Room.ManifoldId));

            set
            {
                if (Room.ManifoldId != _manifolds[value].Id)
                {
                    Room.ManifoldId = _manifolds[value].Id;
                    // Example: choosing index 0 sets ManifoldId 0 and IsAuto true; choosing an
                    // entry with id 15 sets ManifoldId 15 and IsAuto false.
                    ManifoldAutoViewModel.IsAuto = Room.ManifoldId == 0;

                    OnDataPropertyChanged();
                }
            }
        }
        private ObservableCollection<ManifoldChooseViewModel> _manifolds;

        public UnitCalcControlViewModel ManifoldAutoViewModel => 
            _manifoldAutoViewModel ?? (_manifoldAutoViewModel = new UnitCalcControlViewModel
            {
                IsUnitVisible = false,
                IsPencilAutoVisible = true,
                IsAutoGetter = () => !Room.ManifoldNotAuto,
                IsAutoSetter = value =>
                {
                    // The room stores the inverse flag ManifoldNotAuto. Turning auto on also
                    // resets ManifoldId to 0, which moves the picker to the automatic entry.
                    if (Room.ManifoldNotAuto == !value)
                        return;
                    Room.ManifoldNotAuto = !value;
                    if (value)
                        Room.ManifoldId = 0;
                    OnDataPropertyChanged();
                    OnPropertyChanged(nameof(SelectedManifoldIndex));
                }
            });
        private UnitCalcControlViewModel _manifoldAutoViewModel;

        public IExpressionViewModel TemperatureBelow => 
            _temperatureBelow ?? (_temperatureBelow = CreateExpressionViewModel(Room.TemperatureBelow, true, true, true, false, null, null, null));
        private IExpressionViewModel _temperatureBelow;

        public IExpressionViewModel Tppmax => 
            _tppmax ?? (_tppmax = CreateExpressionViewModel(Room.Tppmax, true, false, true, false, null, null, null));
        private IExpressionViewModel _tppmax;

        /// <summary>
        /// Shown only when underfloor heating is on and the selected room type is marked IsOther.
        /// </summary>
        public bool IsTppmaxVisible => Room.HasUnderFloorSystem && SelectedRoomTypeIsOther;

        public IEnumerable<ChoiceListEntry> Coverings
        {
            get
            {
                // The choice list is looked up on each read, but its entries are loaded only on
                // the first; id 0 is used when the project has no covering list.
                var choiceList = DataSource.GetChoiceListForProject(ProjectId, ChoiceListKind.Covering);
                return _coverings ??
                    (_coverings = new ObservableCollection<ChoiceListEntry>(DataSource.GetAllChoiceListEntrysForChoiceList(choiceList?.Id ?? 0)));
            }
        }

        public int SelectedCoveringIndex
        {
            // Reads _coverings directly, so Coverings must have been read first; -1 when no entry
            // has the room's Metka.
            get => _coverings.IndexOf(_coverings?.FirstOrDefault(c => c.Metka == Room.Covering));

            set
            {
                if (Room.Covering != _coverings[value].Metka)
                {
                    Room.Covering = _coverings[value].Metka;
                    // Choosing a covering by hand always turns the auto mode off.
                    CoveringAutoViewModel.IsAuto = false;
                    OnDataPropertyChanged();
                    OnPropertyChanged(nameof(SelectedCoveringIsOther));
                    OnPropertyChanged(nameof(SelectedCoveringIsOtherAndUnderfloorHeatingEnabled));
                }
            }
        }
        private ObservableCollection<ChoiceListEntry> _coverings;

        /// <summary>
        /// True only when an entry with the room's Metka exists and that Metka is -1; false when
        /// nothing matches or the list is not loaded yet.
        /// </summary>
        public bool SelectedCoveringIsOther => (_coverings?.FirstOrDefault(c => c.Metka == Room.Covering))?.Metka == -1;

        public bool SelectedCoveringIsOtherAndUnderfloorHeatingEnabled => IsUnderfloorHeatingEnabled && SelectedCoveringIsOther;

        public UnitCalcControlViewModel CoveringAutoViewModel =>
            _coveringAutoViewModel ?? (_coveringAutoViewModel = new UnitCalcControlViewModel
            {
                IsUnitVisible = false,
                IsPencilAutoVisible = true,
                IsAutoGetter = () => Room.IsCoveringAuto,
                IsAutoSetter = value =>
                {
                    // Toggling auto leaves Room.Covering as it is and only refreshes the index and
                    // the combined flag.
                    if (Room.IsCoveringAuto == value)
                        return;
                    Room.IsCoveringAuto = value;
                    OnDataPropertyChanged();
                    OnPropertyChanged(nameof(SelectedCoveringIndex));
                    OnPropertyChanged(nameof(SelectedCoveringIsOtherAndUnderfloorHeatingEnabled));
                }
            });
        private UnitCalcControlViewModel _coveringAutoViewModel;

        public IExpressionViewModel CoveringResistanceFloor =>
            _coveringResistanceFloor ?? (_coveringResistanceFloor = CreateExpressionViewModel(Room.CoveringResistanceFloor, true, true, true, false, null, null, null));
        private IExpressionViewModel _coveringResistanceFloor;

        private void SetPipeSpacings()
        {
            // -1 is passed as the floor system when the project has no GeneralSettings.
            var floorSystem = GeneralSettings?.FloorSystem ?? -1;
            var spacings = DataSource.GetAllPipeSpacingsForProjectAndSystem(ProjectId, floorSystem).ToArray();
            // Marks the spacings that match the room's PipeSpacing, whose names are then joined
            // with "; ". Example: names A and B give "A; B".
            PipeSpacingHelper.SetIsSelected(spacings, Room.PipeSpacing);
            // This setter also recomputes AvailableSpacingIsAuto and creates AvailableSpacingModel
            // on first use.
            AvailableSpacingValues = string.Join("; ", PipeSpacingHelper.GetSelectedNames(spacings));

            // Goes through the setter, so the unit is also written back into GeneralSettings and
            // the model is notified.
            AvailableSpacingUnit = GeneralSettings != null ? GeneralSettings.PipeSpacingUnit : string.Empty;
            AvailableSpacingModel.IsAuto = AvailableSpacingIsAuto;
        }

        public string AvailableSpacingUnit
        {
            get => _availableSpacingUnit;
            set
            {
                // The unit is written into the project's GeneralSettings, if any, not into the room,
                // so it applies to every room of the project.
                _availableSpacingUnit = value;
                if (GeneralSettings != null)
                    GeneralSettings.PipeSpacingUnit = value;

                // Before the model exists there is no one to notify, so only the field and
                // settings are updated.
                if (_availableSpacingModel != null)
                {
                    _availableSpacingModel.OnPropertyChanged(nameof(_availableSpacingModel.Unit));
                    OnPropertyChanged(nameof(AvailableSpacingModel));
                }
            }
        }

        private string _availableSpacingUnit;

        public bool AvailableSpacingIsAuto
        {
            get => Room.IsPipeSpacingAuto;
            set
            {
                if (Room.IsPipeSpacingAuto != value)
                {
                    Room.IsPipeSpacingAuto = value;
                    // Turning auto off keeps the current PipeSpacing and does not call
                    // OnDataPropertyChanged.
                    if (Room.IsPipeSpacingAuto)
                    {
                        // Switching to auto copies the project default spacing, if any, into the
                        // room. The selected names and unit are then rebuilt from it.
                        Room.PipeSpacing = GeneralSettings?.PipeSpacing ?? Room.PipeSpacing;
                        // SetPipeSpacings sets AvailableSpacingIsAuto again; when the room spacing
                        // now equals the project's, the flag is already true and the nested call
                        // changes nothing.
                        SetPipeSpacings();
                        OnDataPropertyChanged();
                    }
                    OnPropertyChanged(nameof(AvailableSpacingModel));
                }
            }
        }

        public string AvailableSpacingValues
        {
            get => _availableSpacingValues;
            set
            {
                _availableSpacingValues = value;
                AvailableSpacingModel.Values = _availableSpacingValues;
                // Any write of the values marks the room as auto exactly when its spacing equals
                // the project default.
                AvailableSpacingIsAuto = Room.PipeSpacing == GeneralSettings?.PipeSpacing;
                OnPropertyChanged(nameof(AvailableSpacingModel));
            }
        }

        private string _availableSpacingValues;

        /// <summary>
        /// Auto state and unit are not stored in the model: its getters and setters go back to this
        /// view model, so they live in Room and GeneralSettings.
        /// </summary>
        public ValuesUnitCalcControlViewModel AvailableSpacingModel => _availableSpacingModel ?? (_availableSpacingModel =
            new ValuesUnitCalcControlViewModel(
                ApplicationManager,
                new AvailableSpacingsItemsProvider(ApplicationManager, DataSource, Room.GetType(), Room.Id, TextResources.strDostepneOdstepyUkladania))
            {
                IsAutoGetter = () => AvailableSpacingIsAuto,
                IsAutoSetter = value  => AvailableSpacingIsAuto = value,
                UnitGetter = () => AvailableSpacingUnit,
                UnitSetter = u => AvailableSpacingUnit = u,
                IsPencilAutoVisible = true,
                IsUnitVisible = true
            });

        private ValuesUnitCalcControlViewModel _availableSpacingModel;
        #endregion //Underfloor slab

        #region Storey view

        /// <summary>
        /// Command bound to the header's pan gesture; its handler does nothing.
        /// </summary>
        public ICommand StoreyViewHeaderPanningCommand => _storeyViewHeaderPanningCommand ?? (_storeyViewHeaderPanningCommand = new Command<PanEventArgs>(StoreyViewHeaderPanning));
        private ICommand _storeyViewHeaderPanningCommand;

        // dummy method placed here to make gesture events registration for this view work
        private void StoreyViewHeaderPanning(PanEventArgs e) { }

        public ICommand StoreyViewHeaderTappedCommand => _storeyViewHeaderTappedCommand ?? (_storeyViewHeaderTappedCommand = new Command<TapEventArgs>(OnStoreyViewHeaderTapped));
        private ICommand _storeyViewHeaderTappedCommand;

        /// <summary>
        /// A header tap toggles the panel between shown and hidden.
        /// </summary>
        private void OnStoreyViewHeaderTapped(TapEventArgs e)
        {
            ShowStorey = !ShowStorey;
        }

        public ICommand ScrollViewTappedCommand => _scrollViewTappedCommand ?? (_scrollViewTappedCommand = new Command<TapEventArgs>(OnScrollViewTapped));
        private ICommand _scrollViewTappedCommand;

        /// <summary>
        /// A tap on the scroll view only ever hides the panel.
        /// </summary>
        private void OnScrollViewTapped(TapEventArgs e)
        {
            ShowStorey = false;
        }

        public bool ShowStorey
        {
            get => _showStorey;
            set
            {
                _showStorey = value;
                OnPropertyChanged(nameof(ShowStorey));
            }
        }
        private bool _showStorey;

        public string StoreyViewHeaderText { get; } = TextResources.StoreyView.ToUpper();

        /// <summary>
        /// Three quarters of the page height, truncated. Example: PageHeight 1000 gives 750.
        /// </summary>
        public int StoreyViewTotalHeight => (int)(0.75 * PageHeight);

        public int StoreyViewHeaderHeight
        {
            get => _storeyViewHeaderHeight;
            set
            {
                // The panel height and hidden position both subtract the header height, so both
                // are notified.
                _storeyViewHeaderHeight = value;
                OnPropertyChanged(nameof(StoreyViewHeaderHeight));
                OnPropertyChanged(nameof(StoreyViewHeight));
                OnPropertyChanged(nameof(StoreyHiddenYPosition));
            }
        }

        private int _storeyViewHeaderHeight;

        /// <summary>
        /// Example: total 750 with header 50 gives a panel height of 700.
        /// </summary>
        public float StoreyViewHeight => StoreyViewTotalHeight - StoreyViewHeaderHeight;

        /// <summary>
        /// Example: with PageHeight 1000, shown Y is 250 and hidden Y with a 50 header is 950,
        /// leaving only the header's height above the page bottom.
        /// </summary>
        public double StoreyShownYPosition => PageHeight - StoreyViewTotalHeight;

        public double StoreyHiddenYPosition => PageHeight - StoreyViewHeaderHeight;

        private double _pageHeight = pageHeightWhenUndefined;

        public double PageHeight
        {
            get => _pageHeight;
            set
            {
                // Non-positive heights fall back to 1000 for layout, but the animation check below
                // still uses the raw value.
                _pageHeight = value > 0 ? value : pageHeightWhenUndefined;
                OnPropertyChanged(nameof(PageHeight));
                OnPropertyChanged(nameof(StoreyViewTotalHeight));
                OnPropertyChanged(nameof(StoreyViewHeight));
                OnPropertyChanged(nameof(StoreyShownYPosition));
                OnPropertyChanged(nameof(StoreyHiddenYPosition));

                // Starts the animation on the first positive height only, after the layout values
                // above have been notified.
                if ((value > 0) && _showAnimationOnStart)
                {
                    _showAnimationOnStart = false;
                    ShowStoreyViewAndHideAnimated();
                }
            }
        }
        private const double pageHeightWhenUndefined = 1000; // height of Storey View in defined but Page Height is still undefined

        /// <summary>
        /// Created on first read for the room's storey in View mode; RoomId is passed on.
        /// </summary>
        public StoreyImageViewControlViewModel StoreyImageViewControlViewModel =>
            _storeyImageViewControlViewModel ?? (_storeyImageViewControlViewModel = new StoreyImageViewControlViewModel(ApplicationManager, DataSource, DataSource.GetStoreyById(Room.StoreyId), StoreyImageViewMode.View, VisualItemScaleProvider, RoomId));
        StoreyImageViewControlViewModel _storeyImageViewControlViewModel;

        #endregion //Storey view

        public class TypPGWithLang
        {
            public TypPGWithLang(TypPG aTypPG)
            {
                TypPG = aTypPG;
            }

            public TypPG TypPG { get; }

            public override string ToString()
            {
                // Any TypPG value other than these two is shown as "?".
                switch (TypPG)
                {
                    case TypPG.Standardowa: return TextResources.strTypPGStandardowa;
                    case TypPG.OgrzewanePrzylaczami: return TextResources.strTypPGOgrzewanePrzylaczami;
                    default: return "?";
                }
            }
        }

        public class ManifoldChooseViewModel
        {
            public int Id { get; }
            public string Name { get; }

            public ManifoldChooseViewModel(int aId, string aName)
            {
                Id = aId;
                Name = aName;
            }
        }

        protected override INavigationData GetBackPage()
        {
            // Back always leads to the storey view page of the room's storey.
            return new NavigationData(typeof(StoreyViewPageView), Room.StoreyId);
        }

        protected override INavigationData GetNextPage()
        {
            // The next page is chosen by NavigatorManager from the project, the room's storey and
            // the room.
            return NavigatorManager.GetNextPageNavigationData(DataSource, ProjectId, Room.StoreyId, Room.Id);
        }

        public override bool ValidatePage(NavigationDirection aNavigationDirection, Type aTargetType)
        {
            // Only Area is checked, whatever the direction or target type.
            return CheckExpressionsAreValid(Area);
        }

        /// <summary>
        /// Shows the panel, then hides it after AnimationTime. A tap during the delay is overridden
        /// when the delay ends.
        /// </summary>
        private async void ShowStoreyViewAndHideAnimated()
        {
            ShowStorey = true;
            await Task.Delay(AnimationTime);
            ShowStorey = false;
        }
    }
}
