/*
 * A view model for editing one manifold record. The constructor loads the project's general
 * settings and the manifold, and the page's properties then read and write that manifold object
 * directly. The type and cabinet pickers use choice lists that are cached on first read. The type
 * list is keyed by the settings' FloorSystem, and the cabinet list is keyed by the manifold's
 * current type, so changing the type discards the cabinet cache. Each picker has an auto toggle,
 * and picking a value by hand switches that toggle off.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TalnoVo.Controls;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.Lang.Resources;

namespace TalnoVo.Smart.NorneNor.ManifoldDataPage
{
    internal class ManifoldDataPageViewModel : NavigablePageViewModel
    {
        /// <summary>
        /// Both lookups run here, before any property is read, because every property dereferences
        /// Manifold or GeneralSettings.
        /// </summary>
        public ManifoldDataPageViewModel(ApplicationManager anApplicationManager, int aManifoldId) : base(anApplicationManager)
        {
            GeneralSettings = DataSource.GetGeneralSettingsForProject(anApplicationManager.ProjectID);
            Manifold = DataSource.GetManifoldById(aManifoldId);
        }

        public string Title => TextResources.DaneRozdzielacza.ToUpper();

        /// <summary>
        /// The back and next targets are the same: the storey view page for the manifold's
        /// StoreyId.
        /// </summary>
        protected override INavigationData GetBackPage()
        {
            return new NavigationData(typeof(StoreyViewPage.StoreyViewPageView), Manifold.StoreyId);
        }

        protected override INavigationData GetNextPage()
        {
            return new NavigationData(typeof(StoreyViewPage.StoreyViewPageView), Manifold.StoreyId);
        }

        #region data loaders

        private ObservableCollection<ChoiceListEntry> GetChoiceList(ChoiceListKind aListKind, int? aListId)
        {
            // A null list id uses the overload without an id, and any other value is passed on as
            // an int.
            var choiceList = aListId == null
                ? DataSource.GetChoiceListForProject(ProjectId, aListKind)
                : DataSource.GetChoiceListForProject(ProjectId, aListKind, (int) aListId);
            // If no choice list is found, id 0 is used to fetch entries.
            return new ObservableCollection<ChoiceListEntry>(
                DataSource.GetAllChoiceListEntrysForChoiceList(choiceList?.Id ?? 0));
        }

        #endregion

        #region data - manifold

        /// <summary>
        /// Manifold and GeneralSettings are set only in the constructor and are shared by all the
        /// properties below.
        /// </summary>
        private Manifold Manifold { get; }
        private GeneralSettings GeneralSettings { get; }

        public string Name
        {
            get => Manifold.Name;
            set
            {
                // An unchanged name returns early, so no notifications are raised.
                if (Manifold.Name == value)
                    return;

                Manifold.Name = value;

                OnDataPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(Title));
            }
        }

        #endregion

        #region data - manifold type

        /// <summary>
        /// Cached after the first read and never reset in this class, since FloorSystem is loaded
        /// only once.
        /// </summary>
        private ObservableCollection<ChoiceListEntry> _manifoldTypeChoiceList;

        public ObservableCollection<ChoiceListEntry> ManifoldTypeItemsSource =>
            _manifoldTypeChoiceList ?? (_manifoldTypeChoiceList =
           GetChoiceList(ChoiceListKind.ManifoldType, GeneralSettings.FloorSystem));

        public ChoiceListEntry SelectedManifoldType
        {
            // Returns null when no entry's Metka equals the stored type.
            get => ManifoldTypeItemsSource.FirstOrDefault(i => i.Metka == Manifold.Type);
            set
            {
                if (Manifold.Type == value?.Metka)
                    return;

                // A null selection stores 0.
                Manifold.Type = value?.Metka ?? 0;
                // A manual pick turns the type's auto mode off.
                TypeAutoViewModel.IsAuto = false;
                // The cabinet list is loaded by Manifold.Type, so it is dropped here and rebuilt
                // on the next read. For example, moving from type Metka 3 to 5 reloads the cabinet
                // list with list id 5.
                _manifoldCabinetChoiceList = null;

                OnDataPropertyChanged(nameof(ManifoldCabinetItemsSource));
                OnDataPropertyChanged(nameof(SelectedManifoldType));
            }
        }

        private UnitCalcControlViewModel _typeAutoViewModel;

        /// <summary>
        /// Built on first access. Its getter and setter read and write Manifold.TypeAuto directly.
        /// </summary>
        public UnitCalcControlViewModel TypeAutoViewModel => _typeAutoViewModel ?? (_typeAutoViewModel =
                                                            new UnitCalcControlViewModel
                                                            {
                                                                IsUnitVisible = false, 
                                                                IsPencilAutoVisible = true,
                                                                IsAutoGetter = () => Manifold.TypeAuto,
                                                                IsAutoSetter = value =>
                                                                {
                                                                    // An unchanged flag returns early, which also stops
                                                                    // repeated notifications.
                                                                    if (Manifold.TypeAuto == value)
                                                                        return;

                                                                    Manifold.TypeAuto = value;
                                                                    // The extra notification is raised only when auto
                                                                    // mode is switched on.
                                                                    if (Manifold.TypeAuto)
                                                                        OnPropertyChanged(nameof(TypeAutoViewModel));

                                                                    OnDataPropertyChanged(nameof(TypeAutoViewModel));
                                                                    // The selected type is re-announced and the cabinet
                                                                    // cache is discarded, the same as after a manual
                                                                    // type pick.
                                                                    OnPropertyChanged(nameof(SelectedManifoldType));
                                                                    _manifoldCabinetChoiceList = null;
                                                                    OnDataPropertyChanged(nameof(ManifoldCabinetItemsSource));
                                                                }
                                                            });

        #endregion

        #region data - manifold cabinet

        private ObservableCollection<ChoiceListEntry> _manifoldCabinetChoiceList;

        /// <summary>
        /// Uses Manifold.Type as it stands at the first read after the last reset.
        /// </summary>
        public ObservableCollection<ChoiceListEntry> ManifoldCabinetItemsSource =>
            _manifoldCabinetChoiceList ?? (_manifoldCabinetChoiceList =
           GetChoiceList(ChoiceListKind.ManifoldCabinet, Manifold.Type));

        public ChoiceListEntry ManifoldCabinet
        {
            // The stored cabinet is not cleared when the type changes, so this can return null if
            // the old cabinet's Metka is missing from the reloaded list.
            get => ManifoldCabinetItemsSource.FirstOrDefault(i => i.Metka == Manifold.Cabinet);
            set
            {
                if (Manifold.Cabinet == value?.Metka)
                    return;

                // As with the type, a null selection stores 0.
                Manifold.Cabinet = value?.Metka ?? 0;
                // A manual cabinet pick turns the cabinet's auto mode off.
                CabinetAutoViewModel.IsAuto = false;

                OnDataPropertyChanged(nameof(ManifoldCabinet));
            }
        }

        private UnitCalcControlViewModel _cabinetAutoViewModel;

        /// <summary>
        /// Built on first access and bound to Manifold.CabinetAuto.
        /// </summary>
        public UnitCalcControlViewModel CabinetAutoViewModel => _cabinetAutoViewModel ?? (_cabinetAutoViewModel =
                                                            new UnitCalcControlViewModel
                                                            {
                                                                IsUnitVisible = false,
                                                                IsPencilAutoVisible = true,
                                                                IsAutoGetter = () => Manifold.CabinetAuto,
                                                                IsAutoSetter = value =>
                                                                {
                                                                    if (Manifold.CabinetAuto == value)
                                                                        return;

                                                                    Manifold.CabinetAuto = value;
                                                                    // The extra notification is raised only when auto
                                                                    // mode is switched on.
                                                                    if (Manifold.CabinetAuto)
                                                                        OnPropertyChanged(nameof(CabinetAutoViewModel));

                                                                    OnDataPropertyChanged(nameof(CabinetAutoViewModel));
                                                                    // The cabinet list is not reset here, unlike with
                                                                    // the type toggle, because the list depends only on
                                                                    // the type.
                                                                    OnPropertyChanged(nameof(ManifoldCabinet));
                                                                }
                                                            });

        #endregion
    }
}
