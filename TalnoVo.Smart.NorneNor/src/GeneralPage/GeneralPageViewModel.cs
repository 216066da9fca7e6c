using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TalnoVo.Controls;
using TalnoVo.Smart.Core;
using TalnoVo.Smart.Core.Communication;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.NorneNor.CustomControls;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using TalnoVo.Smart.Lang;
using TalnoVo.Smart.Lang.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using MainModule = TalnoVo.Smart.Core.MainModule;

#nullable enable

namespace TalnoVo.Smart.NorneNor.GeneralPage
{
    public class GeneralPageViewModel : NavigablePageViewModel
    {
        //---------------------------------------------------------------
        #region Private fields

        private enum DownloadGeneralDataStatus
        {
            /// <summary>
            /// Result of the background download, computed on the worker task and turned into UI
            /// actions after the await in DownloadStartupDataAndSaveToDB. Success and Cancelled
            /// have no case there, so they show nothing.
            /// </summary>
            Success,
            Cancelled,
            /// <summary>
            /// Chosen only when the template fallback is allowed, no template project exists, and
            /// the error text is neither of the two special messages. It shows the generic
            /// internet-required alert and returns to the start page.
            /// </summary>
            ErrorCannotCreateProjectReturnToStartPage,
            /// <summary>
            /// The template project's data was copied into the new project because the server call
            /// did not succeed. A long toast combines the server message with a note about this.
            /// </summary>
            NoConnectionAndLastTemplateApplied,
            /// <summary>
            /// Chosen only when the template fallback is disabled, which is the refresh path. Only
            /// the server's message is shown as a toast, and the project stays as it was.
            /// </summary>
            OtherErrorSpecifiedAsText,
            /// <summary>
            /// Same situation as the generic error case, but the server message equals
            /// PacketCodeIsLocked or strKERES_INTERNAL_ERROR. That exact message is shown in an
            /// alert before returning to the start page.
            /// </summary>
            OtherErrorSpecifiedAsTextReturnToStartPage
        }

        /// <summary>
        /// Serializes every database change this class makes: the worker task's writes of
        /// downloaded data, the deletion of an unfinished project in OnDisappearing, and
        /// SavePageData. Without it, a project could be deleted while the worker is still writing
        /// into it.
        /// </summary>
        private readonly object _databaseModificationLock = new object();
        /// <summary>
        /// True only while CreateNewProject is awaiting its download. Together with
        /// IsDownloadingStartupData it tells OnDisappearing to discard the half-created project and
        /// tells SavePageData not to publish its Id.
        /// </summary>
        private bool _isCreatingNewProject;
        /// <summary>
        /// Replaced on every download. OnDisappearing cancels it, and RefreshStartupData reads its
        /// state after the await to decide whether to reload.
        /// </summary>
        private CancellationTokenSource? _startupDataTaskCancellationTokenSource;

        /// <summary>
        /// Lock object for RefreshApplicationMenu, so that the check of the conditions and the menu
        /// call happen as one step.
        /// </summary>
        private readonly Object _refreshApplicationSemaphore = new Object();

        /// <summary>
        /// Set by CreateNewProject or OpenProject. OnDisappearing sets it and _activeProjectData
        /// back to null when an unfinished new project is abandoned, which is why ValidatePage
        /// checks for null.
        /// </summary>
        private Project _activeProject = null!;
        private ProjectData _activeProjectData = null!;
        /// <summary>
        /// Stays null until a load completes. Many getters therefore use ?. and fall back to -1,
        /// true or an empty string.
        /// </summary>
        private GeneralSettings _generalSettings = null!;

        /// <summary>
        /// Supplies the partner e-mail sent with the startup request, the app name used as alert
        /// titles, and the partner company name shown in the e-mail hint.
        /// </summary>
        private readonly IFlavorResourceProvider _flavorResProvider;

        #endregion

        //---------------------------------------------------------------

        public String Title => TextResources.rsDanogi.ToUpper();
        public String ProjectDataLabel => TextResources.sDaneProjektu.ToUpper();
        public String BuildingDataLabel => TextResources.rsDanog_Budynek.ToUpper();
        public String InstallationDataLabel => TextResources.DaneInstalacjiCieplnych.ToUpper();

        /// <summary>
        /// OnDisappearing resets ProjectId to 0 when it abandons a new project. That makes this
        /// false, so CreateNewProject then skips loading anything after its await.
        /// </summary>
        private Boolean IsProjectCreated => ProjectId > 0;
        /// <summary>
        /// Set only after the lists and field values have been filled. It is one of the three
        /// conditions RefreshApplicationMenu needs before it shows the full menu.
        /// </summary>
        private Boolean IsTemplateLoaded { get; set; }

        /// <summary>
        /// These collections are bound as picker sources and are cleared and refilled in place, so
        /// the bound instances never change. Each Selected* getter finds its entry here by Metka,
        /// so a stored choice is shown only while its Metka is in the current list.
        /// </summary>
        public ObservableCollection<ChoiceListEntry> SystemTypeItemsSource { get; } = new ObservableCollection<ChoiceListEntry>();
        public ObservableCollection<ChoiceListEntry> SelectedSystemPlatesTypeItemsSource { get; } = new ObservableCollection<ChoiceListEntry>();
        public ObservableCollection<ChoiceListEntry> PipeTypeItemsSource { get; } = new ObservableCollection<ChoiceListEntry>();
        public ObservableCollection<ChoiceListEntry> ManifoldTypeItemsSource { get; } = new ObservableCollection<ChoiceListEntry>();
        public ObservableCollection<ChoiceListEntry> ManifoldSetItemsSource { get; } = new ObservableCollection<ChoiceListEntry>();
        public ObservableCollection<ChoiceListEntry> ManifoldCabinetItemsSource { get; } = new ObservableCollection<ChoiceListEntry>();
        public ObservableCollection<ChoiceListEntry> ManifoldControlSystemItemsSource { get; } = new ObservableCollection<ChoiceListEntry>();
        public ObservableCollection<ChoiceListEntry> ManifoldRoomThermostatItemsSource { get; } = new ObservableCollection<ChoiceListEntry>();
        public ObservableCollection<ChoiceListEntry> ScreedItemsSource { get; } = new ObservableCollection<ChoiceListEntry>();
        public ObservableCollection<ChoiceListEntry> CoveringItemsSource { get; } = new ObservableCollection<ChoiceListEntry>();

        /// <summary>
        /// Assigning new settings also rebuilds the spacing model, so that its items provider uses
        /// the new settings' type and Id instead of the old ones.
        /// </summary>
        private GeneralSettings GeneralSettings
        {
            get => _generalSettings;
            set
            {
                _generalSettings = value;
                _availableSpacingModel = CreateAvailableSpacingModel(_generalSettings);
            }
        }


        /// <summary>
        /// Loading starts in the constructor. For a new project, CreateNewProject is async void, so
        /// the constructor returns while the download is still running.
        /// </summary>
        public GeneralPageViewModel(ApplicationManager anApplicationManager)
            : base(anApplicationManager)
        {
            // The provider is resolved through ApplicationManagerSingleton.Current, not through
            // the manager passed in.
            _flavorResProvider = ApplicationManagerSingleton.Current.DependencyServiceProvider.Get<IFlavorResourceProvider>();

            LoadData();
        }


        //---------------------------------------------------------------
        #region NavigablePageViewModel implementation

        protected override INavigationData GetBackPage()
        {
            // The start page is also where the error outcomes of the download send the user.
            return new NavigationData(typeof(StartPage.StartPageView), null, null);
        }

        protected override INavigationData GetNextPage()
        {
            return new NavigationData(typeof(ProjectPage.ProjectPageView), null, null);
        }

        /// <summary>
        /// Always false, so this page offers no back button. The start page is reached only by
        /// navigating to it directly or through the download error paths.
        /// </summary>
        public override bool ShowGoBackButton
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Navigation to the settings or start page is always allowed, even during a download.
        /// Going forward is refused while startup data is downloading or before the project data
        /// reports that general data arrived. Every other case depends on the entry validation.
        /// </summary>
        public override bool ValidatePage(NavigationDirection aNavigationDirection, Type aTargetType)
        {
            if (aTargetType == typeof(SettingsPage.SettingsPageView) || aTargetType == typeof(StartPage.StartPageView))
                return true;

            if (aNavigationDirection == NavigationDirection.Forward)
            {
                if (IsDownloadingStartupData)
                    return false;

                // Also refuses when OnDisappearing has cleared the project data of an abandoned
                // new project.
                if (_activeProjectData == null || !_activeProjectData.WasGeneralDataReceived)
                    return false;
            }

            return ValidatePageFields();
        }

        private bool ValidatePageFields()
        {
            // Checks the project name, which must not be empty, and the three e-mail entries,
            // which must be empty or match the e-mail pattern.
            return CheckEntriesAreValid(
                _projectNameEntryViewModel,
                _clientEmailEntryViewModel,
                _additionalEmail1,
                _additionalEmail2
            );
        }

        /// <summary>
        /// Leaving the page cancels any download. If a new project is still being created, it is
        /// deleted under the lock so no half-filled project remains, and ProjectId is reset to 0 so
        /// CreateNewProject skips loading after its await.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // The worker sees the cancellation either through its token-aware Wait, which throws
            // and ends as Cancelled, or through the IsCancellationRequested checks made before it
            // writes.
            _startupDataTaskCancellationTokenSource?.Cancel();

            if (IsDownloadingStartupData && _isCreatingNewProject)
            {
                lock (_databaseModificationLock)
                {
                    _activeProject?.Delete();
                    _activeProjectData = null!;
                    _activeProject = null!;
                    DataSource.Save();
                    ProjectId = 0;
                }
            }
        }

        /// <summary>
        /// The propagation project Id is set only when none is set yet, so an existing Id is kept.
        /// It is not set while a new project is still downloading. The base save runs inside the
        /// lock so it cannot interleave with the worker's writes.
        /// </summary>
        public override void SavePageData()
        {
            lock (_databaseModificationLock)
            {
                if (DataSource.ProjectIdForDataPropagation == 0 && _activeProject != null)
                {
                    if (!IsDownloadingStartupData || !_isCreatingNewProject)
                    {
                        DataSource.ProjectIdForDataPropagation = _activeProject.Id;
                    }
                }

                base.SavePageData();
            }
        }

        #endregion
        //---------------------------------------------------------------


        private void LoadData()
        {
            // ProjectId 0 means no project was chosen, so a new one is created and filled from the
            // server.
            if (ProjectId == 0)
                CreateNewProject();
            else
                OpenProject();
        }

        //---------------------------------------
        #region Downloading from remote server

        private async void CreateNewProject()
        {
            // The project row is created before the request because the request is built from the
            // active project and its data. Its Id is published both to ApplicationManager and to
            // ProjectId.
            _activeProject = CreateEmptyProject();
            ApplicationManager.ProjectID = _activeProject.Id;
            ProjectId = _activeProject.Id;
            _activeProjectData = DataSource.GetProjectDataForProject(ProjectId);

            // The flags and the menu lock are set before the await, so ValidatePage,
            // OnDisappearing and SavePageData all see a creation in progress.
            _isCreatingNewProject = true;
            IsDownloadingStartupData = true;
            ApplicationManager.Menu.LockShowingMenu(true);

            try
            {
                var request = PrepareStartupDataRequest();
                await DownloadStartupDataAndSaveToDB(request, true);

                // This is false when the page was left during the download, because OnDisappearing
                // reset ProjectId. In that case no settings or lists are loaded.
                if (IsProjectCreated)
                {
                    GeneralSettings = DataSource.GetGeneralSettingsForProject(ProjectId);
                    FillChoiceListsFromDb();
                    FillDataFromDb();
                    IsTemplateLoaded = true;
                    RefreshApplicationMenu();
                }
            }
            finally
            {
                // The finally block clears the flags and unlocks the menu even if the download or
                // the load throws.
                _isCreatingNewProject = false;
                IsDownloadingStartupData = false;
                ApplicationManager.Menu.LockShowingMenu(false);
            }
        }

        /// <summary>
        /// Shows the full menu only when a project exists, its template data is loaded and the
        /// project name is not empty; otherwise the start menu. Example: after a new project loads
        /// with an empty name the start menu stays, and typing a name switches to the full menu.
        /// </summary>
        private void RefreshApplicationMenu()
        {
            lock (_refreshApplicationSemaphore)
            {
                if (IsProjectCreated && IsTemplateLoaded && !string.IsNullOrEmpty(ProjectName.Value))
                    ApplicationManager.Menu.ShowFullMenu();
                else
                    ApplicationManager.Menu.GenerateStartMenu();
            }
        }

        private Project CreateEmptyProject()
        {
            // The packet code comes from the static project data. The three arrays are passed to
            // CreateProject as they are.
            return MainModule.DataManager.CreateProject(DataSource, DataSource.GetStaticProjectData().PacketCode,
                new[] { false, true, false },
                new double?[] { 10, null, 10 },
                new[] { true, false, false });
        }

        /// <summary>
        /// Builds the project that stores the last downloaded startup data. It is flagged
        /// IsTemplate and given a fixed name so the offline fallback can find and copy it.
        /// </summary>
        private Project CreateTemplateProject()
        {
            var project = CreateEmptyProject();
            project.IsTemplate = true;
            DataSource.GetProjectDataForProject(project.Id).ProjectName = "Template project";
            return project;
        }

        private MobileAppStartupDataRequest PrepareStartupDataRequest()
        {
            // The service configuration is taken from the debug settings' server type before the
            // request is built.
            MobileServiceReference.ConfigurationName = ApplicationManager.DebugSettingsValue.ServerType;

            var staticData = DataSource.GetStaticProjectData();
            var mobileProject = DbInfrastructureConverter.ToInfrastructure(_activeProject, ApplicationManager.DebugSettingsValue, staticData, LocalizeUtils.CurrentCultureInfo.Name, ApplicationManager.OSVersionInfo.OSName, ApplicationManager.OSVersionInfo.OSVersion);
            // The partner e-mail becomes an empty string when the provider or its e-mail is null.
            var projectData = DbInfrastructureConverter.ToInfrastructure(_activeProjectData, staticData, _flavorResProvider?.PartnerEmail ?? "");
            return new MobileAppStartupDataRequest
            {
                ProjectIdData = mobileProject,
                ProjectData = projectData
            };
        }

        /// <summary>
        /// Runs the blocking server call on a LongRunning task so the UI thread stays free. The
        /// worker writes to the database and returns a status, and the switch after the await shows
        /// alerts, shows toasts or navigates.
        /// </summary>
        private async Task DownloadStartupDataAndSaveToDB(MobileAppStartupDataRequest aRequest, Boolean aUseTemplateOnDownloadError)
        {
            _startupDataTaskCancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _startupDataTaskCancellationTokenSource.Token;

            // This default text is replaced by the response's exception message once a response
            // arrives, and that message may be null.
            var errorToShowInToast = TextResources.NoInternetConnection;

            var downloadStatus = await Task.Factory.StartNew(() =>
            {
                try
                {
                    // Wait with the token throws OperationCanceledException when the page is left,
                    // and the catch turns that into Cancelled. Result is read only after Wait has
                    // returned.
                    var t = PerformCommunicationAndCheckStatus<MobileAppStartupDataRequest, MobileAppStartupDataResult>("getstartupdata", aRequest);
                    t.Wait(cancellationToken);
                    var response = t.Result;
                    var result = DownloadGeneralDataStatus.Success;
                    errorToShowInToast = response.ResultInfo?.ExceptionMessage;

                    // If cancellation arrives after the response, the result stays Success and
                    // nothing is written.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        var templateProject = DataSource.GetTemplateProject();

                        // On success the downloaded data goes into the current project, and the
                        // old template project is replaced by a new one holding the same response.
                        // Data propagation is off while both are written.
                        if (response.Succeed)
                        {
                            lock (_databaseModificationLock)
                            {
                                // Cancellation is checked again inside the lock, because
                                // OnDisappearing may have deleted the project while this thread
                                // waited for the lock.
                                if (!cancellationToken.IsCancellationRequested)
                                {
                                    DataSource.DataPropagationsEnabled = false;
                                    RequestAndResponseManager.WriteStartupResultToDB(DataSource, ProjectId, response, TextResources.strZdefiniowanaPrzezUzytkownika);
                                    templateProject?.Delete();
                                    templateProject = CreateTemplateProject();
                                    RequestAndResponseManager.WriteStartupResultToDB(DataSource, templateProject.Id, response, TextResources.strZdefiniowanaPrzezUzytkownika);
                                    DataSource.DataPropagationsEnabled = true;
                                }
                            }
                        }
                        else
                        {
                            // The refresh path passes false, so a failed refresh only reports the
                            // error and leaves the project unchanged.
                            if (!aUseTemplateOnDownloadError)
                            {
                                result = DownloadGeneralDataStatus.OtherErrorSpecifiedAsText;
                            }
                            else
                            {
                                // The creation path copies the last stored template into the new
                                // project. Without a template the project cannot be filled, and
                                // the user is sent back to the start page.
                                if (templateProject != null)
                                {
                                    lock (_databaseModificationLock)
                                    {
                                        if (!cancellationToken.IsCancellationRequested)
                                        {
                                            DataSource.DataPropagationsEnabled = false;
                                            DataSource.CopyFromTemplate(ProjectId, templateProject);
                                            DataSource.DataPropagationsEnabled = true;
                                            result = DownloadGeneralDataStatus.NoConnectionAndLastTemplateApplied;
                                        }
                                    }
                                }
                                else
                                {
                                    // The choice is made by comparing the server's message text
                                    // with the two resource strings.
                                    if (errorToShowInToast == TextResources.PacketCodeIsLocked || errorToShowInToast == TextResources.strKERES_INTERNAL_ERROR)
                                        result = DownloadGeneralDataStatus.OtherErrorSpecifiedAsTextReturnToStartPage;
                                    else
                                        result = DownloadGeneralDataStatus.ErrorCannotCreateProjectReturnToStartPage;
                                }
                            }
                        }
                    }

                    return result;
                }
                catch (OperationCanceledException)
                {
                    return DownloadGeneralDataStatus.Cancelled;
                }

            }, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Current);

            // This runs back on the awaiting context, so alerts and toasts are shown from there.
            switch (downloadStatus)
            {
                case DownloadGeneralDataStatus.ErrorCannotCreateProjectReturnToStartPage:
                    // The alert is awaited before navigating, so the page changes only after the
                    // user dismisses it.
                    await Application.Current.MainPage.DisplayAlert(_flavorResProvider.AppName, TextResources.WymaganePolaczenieZInternetem, TextResources.rsBtnOK);
                    ApplicationManager.Menu.OpenPage(GetBackPage());
                    break;

                case DownloadGeneralDataStatus.NoConnectionAndLastTemplateApplied:
                    // The server message and the fallback note are joined by a line break. A null
                    // message leaves only the break and the note.
                    ToastManager.ShowToastLong(errorToShowInToast + "\r\n" + TextResources.PrzyjetoOstatniePobraneUstawienia);
                    break;

                case DownloadGeneralDataStatus.OtherErrorSpecifiedAsTextReturnToStartPage:
                    await Application.Current.MainPage.DisplayAlert(_flavorResProvider.AppName, errorToShowInToast, TextResources.rsBtnOK);
                    ApplicationManager.Menu.OpenPage(GetBackPage());
                    break;

                case DownloadGeneralDataStatus.OtherErrorSpecifiedAsText:
                    ToastManager.ShowToastLong(errorToShowInToast);
                    break;
            }
        }

        #endregion
        //---------------------------------------


        //---------------------------------------
        #region Loading from DB

        private void OpenProject()
        {
            // Single throws unless the project has exactly one ProjectData. Unlike
            // RefreshApplicationMenu, this shows the full menu without checking the project name.
            _activeProject = DataSource.GetProjectById(ProjectId);
            _activeProjectData = DataSource.GetAllProjectDatasForProject(ProjectId).Single();
            GeneralSettings = DataSource.GetGeneralSettingsForProject(ProjectId);
            FillChoiceListsFromDb();
            FillDataFromDb();
            IsTemplateLoaded = true;
            ApplicationManager.Menu.BeginInvokeShowFullMenu();
        }

        /// <summary>
        /// IsDataReloading makes every selection setter return early while the collections are
        /// cleared and refilled, so picker updates during the refill cannot overwrite the stored
        /// Metka values.
        /// </summary>
        private void FillChoiceListsFromDb()
        {
            IsDataReloading = true;
            try
            {
                var allChoiceLists = GetAllChoicesLists();

                // System and covering lists take the first list of their kind. Pipe, plate and
                // screed lists are keyed by FloorSystem, cabinet and set lists by Manifold, and
                // thermostat lists by ControlSystem.
                FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.System, null), SystemTypeItemsSource);
                FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.Pipe, GeneralSettings.FloorSystem), PipeTypeItemsSource);
                FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.SystemPlate, GeneralSettings.FloorSystem), SelectedSystemPlatesTypeItemsSource);
                // A manifold type list tied to the floor system is preferred; if there is none,
                // the first manifold type list of any ListId is used.
                var manifoldTypeChoiceList = GetChoiceList(allChoiceLists, ChoiceListKind.ManifoldType, GeneralSettings.FloorSystem) ??
                                             GetChoiceList(allChoiceLists, ChoiceListKind.ManifoldType, null);
                FillChoiceListFromDb(manifoldTypeChoiceList, ManifoldTypeItemsSource);
                FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.ManifoldCabinet, GeneralSettings.Manifold), ManifoldCabinetItemsSource);
                FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.ManifoldSet, GeneralSettings.Manifold), ManifoldSetItemsSource);
                FillManifoldControlSystemChoiceList(allChoiceLists);
                FillManifoldRoomThermostatChoiceList(allChoiceLists);
                FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.RoomThermostat, GeneralSettings.ControlSystem), ManifoldRoomThermostatItemsSource);
                FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.Screed, GeneralSettings.FloorSystem), ScreedItemsSource);
                FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.Covering, null), CoveringItemsSource);
            }
            finally
            {
                IsDataReloading = false;
            }
        }

        /// <summary>
        /// A null aListId matches the first list of that kind whatever its ListId. Example: (Pipe,
        /// 5) matches only a Pipe list with ListId 5, while (Pipe, null) matches the first Pipe
        /// list. No match returns null.
        /// </summary>
        private static ChoiceList? GetChoiceList(List<ChoiceList> aChoiceLists, ChoiceListKind aKind, int? aListId)
        {
            return aChoiceLists.FirstOrDefault(cl => cl.ChoiceListKind == aKind && (aListId == null || cl.ListId == aListId.Value));
        }

        /// <summary>
        /// The collection is cleared first, so a null choice list leaves it empty instead of
        /// keeping the previous entries.
        /// </summary>
        private void FillChoiceListFromDb(ChoiceList? aChoiceList, ObservableCollection<ChoiceListEntry> aViewModelCollection)
        {
            aViewModelCollection.Clear();
            if (aChoiceList != null)
            {
                foreach (var choiceListEntry in DataSource.GetAllChoiceListEntrysForChoiceList(aChoiceList.Id))
                {
                    aViewModelCollection.Add(choiceListEntry);
                }
            }
        }

        /// <summary>
        /// Must run after FillChoiceListsFromDb. The change notifications make the pickers re-read
        /// each Selected* getter against the refilled lists, and the expression view models are
        /// rebuilt from the current settings.
        /// </summary>
        private void FillDataFromDb()
        {
            IsDataReloading = true;
            try
            {
                AvailableSpacingUnit = GeneralSettings.PipeSpacingUnit;

                OnPropertyChanged(nameof(Screed));
                OnPropertyChanged(nameof(SelectedSystemType));
                OnPropertyChanged(nameof(SelectedSystemPlatesType));
                OnPropertyChanged(nameof(SelectedPipeType));
                OnPropertyChanged(nameof(SelectedManifoldType));
                OnPropertyChanged(nameof(ManifoldCabinet));
                OnPropertyChanged(nameof(SelectedManifoldSet));
                OnPropertyChanged(nameof(ManifoldRoomThermostat));
                OnPropertyChanged(nameof(ManifoldControlSystem));
                OnPropertyChanged(nameof(Covering));

                // The spacing model is dropped here. SetPipeSpacings then assigns
                // AvailableSpacingValues, and that setter reads AvailableSpacingModel, which
                // builds a fresh model from the current settings.
                _availableSpacingModel = null;

                SetPipeSpacings(false);

                // Each expression view model is built from the current settings value and replaces
                // any earlier one. Its private setter raises OnDataPropertyChanged.
                HeatLossCoefExpression = CreateExpressionViewModel(GeneralSettings.HeatLossCoef, true, true, true, false);

                CorrectionForPeripheralLevelExpression = CreateExpressionViewModel(GeneralSettings.HeatLossCorrectionForPeripheralLevels, true, true, true, false);

                SupplyTemperatureExpression = CreateExpressionViewModel(
                    GeneralSettings.SupplyTemperature,
                    true,
                    true,
                    true,
                    true,
                    TextResources.Optymalizuj);

                MaxWorkingLoadExpression = CreateExpressionViewModel(GeneralSettings.MaxWorkingLoad, true, false, true, false);
            }
            finally
            {
                IsDataReloading = false;
            }
        }

        /// <summary>
        /// Loads the spacing rows for the project and the selected system's Metka, or 0 when no
        /// system is selected. It marks which rows are selected, then publishes their names joined
        /// by "; ", so two selected names X and Y give "X; Y", together with the unit.
        /// </summary>
        private void SetPipeSpacings(Boolean aResetToAuto)
        {
            var pipeSpacings = DataSource.GetAllPipeSpacingsForProjectAndSystem(_activeProject.Id, SelectedSystemType?.Metka ?? 0);
            if (aResetToAuto)
            {
                // In reset mode the helper's default selection is applied, and GetSelectedItemSum
                // of that selection is written to GeneralSettings.PipeSpacing. The non-reset
                // branch passes that same stored field back to SetIsSelected to restore the
                // selection.
                MainModule.PipeSpacingHelper.SetIsSelectedDefault(pipeSpacings);
            }
            else
            {
                MainModule.PipeSpacingHelper.SetIsSelected(pipeSpacings, GeneralSettings?.PipeSpacing ?? 0);
            }

            if (GeneralSettings != null && aResetToAuto)
            { 
                var sum = MainModule.PipeSpacingHelper.GetSelectedItemSum(pipeSpacings);
                GeneralSettings.PipeSpacing = sum;
            }

            OnPropertyChanged(nameof(AvailableSpacingModel));
            AvailableSpacingValues = String.Join("; ", MainModule.PipeSpacingHelper.GetSelectedNames(pipeSpacings));
            AvailableSpacingUnit = GeneralSettings != null ? GeneralSettings.PipeSpacingUnit : string.Empty;
        }

        #endregion
        //---------------------------------------

        #region Startup Data Refreshing properties

        private ICommand? _refreshStartupDataCommand;

        public ICommand RefreshStartupDataCommand
        {
            // The command is created on first access and reused afterwards.
            get { return _refreshStartupDataCommand ?? (_refreshStartupDataCommand = new Command(RefreshStartupData)); }
        }

        /// <summary>
        /// Restores the server defaults after the user confirms. The download runs without the
        /// template fallback, and then the auto settings are restored and everything is reloaded,
        /// unless the page was left meanwhile. The reload also runs after a reported server error.
        /// </summary>
        private async void RefreshStartupData()
        {
            if (!await Application.Current.MainPage.DisplayAlert(string.Empty, TextResources.SureToRestoreDefaults, TextResources.rsBtnOK, TextResources.rsBtnCancel))
                return;
            
            IsDownloadingStartupData = true;
            try
            {
                var request = this.PrepareStartupDataRequest();
                await DownloadStartupDataAndSaveToDB(request, false);

                // The token source read here is the one DownloadStartupDataAndSaveToDB just
                // created, so leaving the page during the refresh skips the reload.
                if (!(_startupDataTaskCancellationTokenSource?.IsCancellationRequested ?? false))
                {
                    RequestAndResponseManager.RestoreAutoSettings(DataSource, ProjectId);
                    GeneralSettings = DataSource.GetGeneralSettingsForProject(ProjectId);
                    FillChoiceListsFromDb();
                    FillDataFromDb();
                    IsTemplateLoaded = true;
                    RefreshApplicationMenu();
                }
            }
            finally
            {
                IsDownloadingStartupData = false;
            }
        }

        private bool _isDownloadingStartupData;

        /// <summary>
        /// Notifications are raised only on a real change, and they cover both this property and
        /// its negation.
        /// </summary>
        public bool IsDownloadingStartupData
        {
            get
            {
                return _isDownloadingStartupData;

            }
            set
            {
                if (_isDownloadingStartupData != value)
                {
                    _isDownloadingStartupData = value;
                    OnPropertyChanged(nameof(IsDownloadingStartupData));
                    OnPropertyChanged(nameof(IsNotDownloadingStartupData));
                }
            }
        }

        /// <summary>
        /// Derived from IsDownloadingStartupData, whose setter raises the change notification for
        /// this property too.
        /// </summary>
        public bool IsNotDownloadingStartupData
        {
            get
            {
                return !IsDownloadingStartupData;
            }
            set
            {
                return;
            }
        }

        #endregion

        private EntryViewModel? _projectNameEntryViewModel;

        public EntryViewModel ProjectName
        {
            get
            {
                // Created once, on first read. Its getter and setter lambdas read
                // _activeProjectData when they run, so after a reload they act on the current
                // object. The validator requires a non-empty name.
                return _projectNameEntryViewModel = _projectNameEntryViewModel ?? new EntryViewModel(() => _activeProjectData.ProjectName, s =>
                {
                    // The menu is refreshed only when the name changes from empty or to empty.
                    // Example: "" to "House" refreshes, "House" to "House2" does not, and "House2"
                    // to "" refreshes back to the start menu.
                    var isFirstName = string.IsNullOrEmpty(s) || string.IsNullOrEmpty(_activeProjectData.ProjectName);
                    _activeProjectData.ProjectName = s;
                    OnDataPropertyChanged(nameof(ProjectName));
                    if (isFirstName)
                        RefreshApplicationMenu();
                }, TextResources.sISMANNazwaProjektu, s=> !string.IsNullOrEmpty(s), TextResources.ProjectNameCannotBeEmpty);
            }
        }
        /// <summary>
        /// Empty or null counts as valid, which keeps all three e-mail fields optional. Other input
        /// is lowercased and must match the whole pattern.
        /// </summary>
        private static Boolean CheckIfEmailIsValid(String anEmail)
        {
            if (String.IsNullOrEmpty(anEmail))
                return true;

            const String Pattern = @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
              @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
            if (Regex.Match(anEmail.ToLower(), Pattern).Success)
                return true;
            else
                return false;
        }
        private EntryViewModel? _additionalEmail1;
        public EntryViewModel AdditionalEmail1
        {
            get
            {
                // Uses the shared e-mail validator and writes straight into the active project
                // data.
                return _additionalEmail1 = _additionalEmail1 ?? new EntryViewModel(() => _activeProjectData.AdditionalEmail1, s =>
                {
                    _activeProjectData.AdditionalEmail1 = s;
                    OnDataPropertyChanged(nameof(AdditionalEmail1));
                }, NotTranslatedResources.EmailPlaceHolder, CheckIfEmailIsValid,TextResources.BlednyEmail);
            }
        }
        private EntryViewModel? _additionalEmail2;
        public EntryViewModel AdditionalEmail2
        {
            get
            {
                return _additionalEmail2 = _additionalEmail2 ?? new EntryViewModel(() => _activeProjectData.AdditionalEmail2, s =>
                {
                    _activeProjectData.AdditionalEmail2 = s;
                    OnDataPropertyChanged(nameof(AdditionalEmail2));
                }, NotTranslatedResources.EmailPlaceHolder, CheckIfEmailIsValid, TextResources.BlednyEmail);
            }
        }

        public String AdditionalEmailInfo
        {
            get
            {
                // Fills the partner company name into the localized hint about the extra copy of
                // the project.
                return String.Format(TextResources.ProjektBedzieTezWyslanyDo, _flavorResProvider.PartnerCompanyName);
            }
        }
        public Boolean AdditionalEmailInfoVisible
        {
            get
            {
                // Visible only when both the partner company name and the partner e-mail are
                // non-empty; that e-mail is the one PrepareStartupDataRequest sends.
                return !String.IsNullOrEmpty(_flavorResProvider.PartnerCompanyName) && !String.IsNullOrEmpty(_flavorResProvider.PartnerEmail);
            }
        }

        private EntryViewModel? _clientEmailEntryViewModel;

        public EntryViewModel ClientEmail
        {
            get
            {
                return _clientEmailEntryViewModel = _clientEmailEntryViewModel ?? new EntryViewModel(() => _activeProjectData.ClientEmail, s =>
                {
                    _activeProjectData.ClientEmail = s;
                    OnDataPropertyChanged(nameof(ClientEmail));
                }, NotTranslatedResources.EmailPlaceHolder, CheckIfEmailIsValid, TextResources.BlednyEmail);
            }
        }

        public String? Street
        {
            // The address fields have no validation. Each write goes straight to the project data
            // and raises OnDataPropertyChanged.
            get => _activeProjectData.Street;
            set
            {
                _activeProjectData.Street = value;
                OnDataPropertyChanged(nameof(Street));
            }
        }

        public String? City
        {
            get => _activeProjectData.City;
            set
            {
                _activeProjectData.City = value;
                OnDataPropertyChanged(nameof(City));
            }
        }

        public String? PostalCode
        {
            get => _activeProjectData.PostalCode;
            set
            {
                _activeProjectData.PostalCode = value;
                OnDataPropertyChanged(nameof(PostalCode));
            }
        }

        public Boolean ShowFooterData
        {
            get => ApplicationManager.DebugSettingsValue.ShowFooterData;
        }

        public String FooterData
        {
            get => GeneralSettings?.FooterTextProject ?? string.Empty;
        }

        //---------------------------------------

        public ChoiceListEntry? SelectedSystemType
        {
            get
            {
                // With no settings loaded, the lookup uses -1.
                var aktMetka = GeneralSettings?.FloorSystem ?? -1;

                return SystemTypeItemsSource.FirstOrDefault(i => i.Metka == aktMetka);
            }
            set
            {
                if (IsDataReloading)
                    return;

                var resetPipeSpacings = false;
                // Only a different Metka is stored, and null is stored as 0. Turning
                // AvailableSpacingIsAuto on may already re-select default spacings and save, and
                // the spacing model is then dropped so it is rebuilt.
                if (GeneralSettings is not null && GeneralSettings.FloorSystem != value?.Metka)
                {
                    GeneralSettings.FloorSystem = value?.Metka ?? 0;
                    // The chained assignment sets both to true, so a system change always resets
                    // the spacings below.
                    resetPipeSpacings = AvailableSpacingIsAuto = true;
                    _availableSpacingModel = null!;

                    OnDataPropertyChanged(nameof(SelectedSystemType));
                }

                // The lists below are refilled even when the system did not change.
                var allChoiceLists = GetAllChoicesLists();

                var previousPipeTypeMetka = SelectedPipeType?.Metka ?? 0; //po zmianie systemu przywracamy poprzedni wybor
                FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.Pipe, GeneralSettings?.FloorSystem), PipeTypeItemsSource);
                // The previous pipe is kept if its Metka is in the new list, otherwise the first
                // entry is chosen. With an empty list the stored pipe stays as it was.
                var pt = PipeTypeItemsSource.FirstOrDefault(cli => cli.Metka == previousPipeTypeMetka);
                if (pt != null)
                {
                    SelectedPipeType = pt;
                }
                else if (PipeTypeItemsSource.Any())
                {
                    SelectedPipeType = PipeTypeItemsSource.First();
                }
                
                // Same restore rule for plates: keep the previous Metka if present, else take the
                // first entry, else leave the setting as it was.
                var previousSelectedSystemPlatesTypeMetka = SelectedSystemPlatesType?.Metka ?? 0; 
                FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.SystemPlate, GeneralSettings?.FloorSystem), SelectedSystemPlatesTypeItemsSource);
                var ssp = SelectedSystemPlatesTypeItemsSource.FirstOrDefault(cli => cli.Metka == previousSelectedSystemPlatesTypeMetka);
                if (ssp != null)
                {
                    SelectedSystemPlatesType = ssp;
                }
                else if (SelectedSystemPlatesTypeItemsSource.Any())
                {
                    SelectedSystemPlatesType = SelectedSystemPlatesTypeItemsSource.FirstOrDefault();
                }

                // Called after the pipe and plate refill. Reset mode applies here whenever the
                // system actually changed.
                SetPipeSpacings(resetPipeSpacings);

                FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.Screed, GeneralSettings?.FloorSystem), ScreedItemsSource);
                // All is true on an empty list, so an empty screed list sets the screed to null,
                // which is stored as 0.
                if (ScreedItemsSource.All(i => i.Metka != Screed?.Metka))
                    Screed = ScreedItemsSource.Any() ? ScreedItemsSource.First() : null;


                // The manifold type list is refilled only when a list tied to the new floor system
                // exists; otherwise the current list and choice stay. A changed manifold type
                // starts its own cascade.
                var manifoldTypeChoiceList = GetChoiceList(allChoiceLists, ChoiceListKind.ManifoldType, GeneralSettings?.FloorSystem);
                if (manifoldTypeChoiceList != null)
                {
                    var previousManifoldTypeMetka = SelectedManifoldType?.Metka ?? 0; //po zmianie systemu przywracamy poprzedni wybor
                    FillChoiceListFromDb(manifoldTypeChoiceList, ManifoldTypeItemsSource);
                    var mt = ManifoldTypeItemsSource.FirstOrDefault(cli => cli.Metka == previousManifoldTypeMetka);
                    if (mt != null)
                    {
                        SelectedManifoldType = mt;
                    }
                    else if (ManifoldTypeItemsSource.Any())
                    {
                        SelectedManifoldType = ManifoldTypeItemsSource.First();
                    }
                }
            }
        }

        //---------------------------------------

        public ChoiceListEntry? SelectedSystemPlatesType
        {
            get
            {
                // An unset or missing plate (-1) makes the getter return the first list entry.
                var aktMetka = GeneralSettings?.FloorSystemPlate ?? -1;
                //jesli jawnie nie wybrano, to zwracamy pierwszy element listy
                if (aktMetka == -1)
                {
                    return SelectedSystemPlatesTypeItemsSource.FirstOrDefault();
                }

                return SelectedSystemPlatesTypeItemsSource.FirstOrDefault(i => i.Metka == aktMetka);
            }
            set
            {
                if (IsDataReloading)
                    return;

                // A null value is ignored, so a cleared picker does not erase the plate. A
                // non-null value is written even when it is unchanged.
                if (null != value && GeneralSettings is not null)
                {
                    GeneralSettings.FloorSystemPlate = value?.Metka ?? 0;
                    OnDataPropertyChanged(nameof(SelectedSystemPlatesType));
                }
            }
        }

        public ChoiceListEntry? SelectedPipeType
        {
            get
            {
                var aktMetka = GeneralSettings?.FloorPipe ?? -1;
                return PipeTypeItemsSource.FirstOrDefault(i => i.Metka == aktMetka);
            }
            set
            {
                if (IsDataReloading)
                    return;

                // A changed pipe Metka is stored, with null stored as 0.
                if (GeneralSettings is not null && GeneralSettings.FloorPipe != value?.Metka)
                {
                    GeneralSettings.FloorPipe = value?.Metka ?? 0;
                    OnDataPropertyChanged(nameof(SelectedPipeType));
                }
            }
        }

        public ChoiceListEntry? SelectedManifoldType
        {
            get
            {
                var aktMetka = GeneralSettings?.Manifold ?? -1;

                return ManifoldTypeItemsSource.FirstOrDefault(i => i.Metka == aktMetka);
            }
            set
            {
                if (IsDataReloading)
                    return;

                // A changed manifold resets the set and the control system to the first entries of
                // their refilled lists. The thermostat is kept if it is still offered, and the
                // cabinet is kept if its Metka is still in the new list.
                if (GeneralSettings is not null && GeneralSettings.Manifold != value?.Metka)
                {
                    GeneralSettings.Manifold = value?.Metka ?? 0;
                    OnDataPropertyChanged(nameof(SelectedManifoldType));

                    var allChoiceLists = GetAllChoicesLists();

                    FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.ManifoldSet, GeneralSettings?.Manifold), ManifoldSetItemsSource);
                    SelectedManifoldSet = ManifoldSetItemsSource.Any() ? ManifoldSetItemsSource.First() : null;

                    FillManifoldControlSystemChoiceList(allChoiceLists);
                    ManifoldControlSystem = ManifoldControlSystemItemsSource.Any() ? ManifoldControlSystemItemsSource.First() : null;

                    RefreshManifoldRoomThermostatValueAndChoiceList(allChoiceLists);

                    FillChoiceListFromDb(GetChoiceList(allChoiceLists, ChoiceListKind.ManifoldCabinet, GeneralSettings?.Manifold), ManifoldCabinetItemsSource);
                    if (ManifoldCabinetItemsSource.All(i => i.Metka != ManifoldCabinet?.Metka))
                        ManifoldCabinet = ManifoldCabinetItemsSource.Any() ? ManifoldCabinetItemsSource.First() : null;
                }
            }
        }

        /// <summary>
        /// The unfiltered control system list is read first. Its entries are copied unless
        /// NiePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz is set, in which case only
        /// entries whose Metka divided by 1000000 equals the manifold's quotient are kept. Example:
        /// manifold 3000123 gives 3, so Metka 3000456 stays and 4000001 is left out.
        /// </summary>
        private void FillManifoldControlSystemChoiceList(List<ChoiceList> aChoiceLists)
        {
            var managedForManifold = new ObservableCollection<ChoiceListEntry>();
            FillChoiceListFromDb(GetChoiceList(aChoiceLists, ChoiceListKind.ControlSystem, null), managedForManifold);

            ManifoldControlSystemItemsSource.Clear();
            bool all = !GeneralSettings.NiePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz;
            var mj = GeneralSettings.Manifold / 1000000;

            foreach (var cli in managedForManifold)
            {
                if (all || cli.Metka / 1000000 == mj)
                    ManifoldControlSystemItemsSource.Add(cli);
            }
        }

        /// <summary>
        /// Thermostat lists are keyed by the stored ControlSystem, so this must run after
        /// ControlSystem is updated.
        /// </summary>
        private void FillManifoldRoomThermostatChoiceList(List<ChoiceList> aChoiceLists)
        {
            FillChoiceListFromDb(GetChoiceList(aChoiceLists, ChoiceListKind.RoomThermostat, GeneralSettings.ControlSystem), ManifoldRoomThermostatItemsSource);
        }

        private void RefreshManifoldRoomThermostatValueAndChoiceList(List<ChoiceList> aChoiceLists)
        {
            FillManifoldRoomThermostatChoiceList(aChoiceLists);
            // The stored thermostat is kept if it is in the new list, otherwise the first entry is
            // chosen, or null when the list is empty.
            ManifoldRoomThermostat = ManifoldRoomThermostatItemsSource.FirstOrDefault(rt => GeneralSettings != null && rt.Metka == GeneralSettings.RoomThermostat) ??
                                                    ManifoldRoomThermostatItemsSource.FirstOrDefault();
        }

        public ChoiceListEntry? SelectedManifoldSet
        {
            get
            {
                var aktMetka = GeneralSettings?.ManifoldSet ?? -1;

                return ManifoldSetItemsSource.FirstOrDefault(i => i.Metka == aktMetka);
            }
            set
            {
                if (IsDataReloading)
                    return;

                if (GeneralSettings is not null && GeneralSettings.ManifoldSet != value?.Metka)
                {
                    // A changed set Metka is stored, with null stored as 0.
                    GeneralSettings.ManifoldSet = value?.Metka ?? 0;
                    OnDataPropertyChanged(nameof(SelectedManifoldSet));
                }
            }
        }

        public ChoiceListEntry? ManifoldCabinet
        {
            get
            {
                var aktMetka = GeneralSettings?.ManifoldCabinet ?? -1;

                return ManifoldCabinetItemsSource.FirstOrDefault(i => i.Metka == aktMetka);
            }
            set
            {
                if (IsDataReloading)
                    return;

                if (GeneralSettings is not null && GeneralSettings.ManifoldCabinet != value?.Metka)
                {
                    // A changed cabinet Metka is stored, with null stored as 0.
                    GeneralSettings.ManifoldCabinet = value?.Metka ?? 0;
                    OnDataPropertyChanged(nameof(ManifoldCabinet));
                }
            }
        }

        public ChoiceListEntry? ManifoldControlSystem
        {
            get
            {
                var aktMetka = GeneralSettings?.ControlSystem ?? -1;

                return ManifoldControlSystemItemsSource.FirstOrDefault(i => i.Metka == aktMetka);
            }
            set
            {
                if (IsDataReloading)
                    return;

                if (GeneralSettings is not null && GeneralSettings.ControlSystem != value?.Metka)
                {
                    // A changed control system is stored, and the thermostat list and choice are
                    // then rebuilt for it.
                    GeneralSettings.ControlSystem = value?.Metka ?? 0;
                    OnDataPropertyChanged(nameof(ManifoldControlSystem));

                    RefreshManifoldRoomThermostatValueAndChoiceList(GetAllChoicesLists());
                }
            }
        }

        public ChoiceListEntry? ManifoldRoomThermostat
        {
            get
            {
                var aktMetka = GeneralSettings?.RoomThermostat ?? -1;

                return ManifoldRoomThermostatItemsSource.FirstOrDefault(i => i.Metka == aktMetka);
            }
            set
            {
                if (IsDataReloading)
                    return;

                if (GeneralSettings is not null && GeneralSettings.RoomThermostat != value?.Metka)
                {
                    // A changed thermostat Metka is stored, with null stored as 0.
                    GeneralSettings.RoomThermostat = value?.Metka ?? 0;
                    OnDataPropertyChanged(nameof(ManifoldRoomThermostat));
                }
            }
        }

        //---------------------------------------

        private IExpressionViewModel? _heatLossCoefExpression;

        /// <summary>
        /// The private setters are called only from FillDataFromDb, and each raises
        /// OnDataPropertyChanged.
        /// </summary>
        public IExpressionViewModel? HeatLossCoefExpression
        {
            get => _heatLossCoefExpression;
            private set
            {
                _heatLossCoefExpression = value;
                OnDataPropertyChanged(nameof(HeatLossCoefExpression));
            }
        }

        private IExpressionViewModel? _correctionForPeripheralLevelExpression;

        public IExpressionViewModel? CorrectionForPeripheralLevelExpression
        {
            get => _correctionForPeripheralLevelExpression;
            private set
            {
                _correctionForPeripheralLevelExpression = value;
                OnDataPropertyChanged(nameof(CorrectionForPeripheralLevelExpression));
            }
        }

        private IExpressionViewModel? _supplyTemperatureExpression;

        public IExpressionViewModel? SupplyTemperatureExpression
        {
            get => _supplyTemperatureExpression;
            private set
            {
                _supplyTemperatureExpression = value;
                OnDataPropertyChanged(nameof(SupplyTemperatureExpression));
            }
        }

        private IExpressionViewModel? _maxWorkingLoadExpression;

        public IExpressionViewModel? MaxWorkingLoadExpression
        {
            get => _maxWorkingLoadExpression;
            private set
            {
                _maxWorkingLoadExpression = value;
                OnDataPropertyChanged(nameof(MaxWorkingLoadExpression));
            }
        }

        private string? _availableSpacingValues;

        /// <summary>
        /// The unit lives in GeneralSettings. A real change notifies the spacing model's "Unit"
        /// property, but only when the model already exists.
        /// </summary>
        public string? AvailableSpacingUnit
        {
            get => GeneralSettings?.PipeSpacingUnit;
            set
            {
                if (GeneralSettings != null && GeneralSettings.PipeSpacingUnit != value)
                {
                    GeneralSettings.PipeSpacingUnit = value;

                    if (_availableSpacingModel != null)
                    {
                        _availableSpacingModel.OnPropertyChanged("Unit");
                        OnPropertyChanged(nameof(AvailableSpacingModel));
                    }
                }
            }
        }

        public bool AvailableSpacingIsAuto
        {
            // Reads as true when no settings are loaded. Setting true re-selects the default
            // spacings and saves at once; setting false only stores the flag.
            get => GeneralSettings?.PipeSpacingIsAuto ?? true;
            set
            {
                if (GeneralSettings != null && GeneralSettings.PipeSpacingIsAuto != value)
                {
                    GeneralSettings.PipeSpacingIsAuto = value;

                    if (value)
                    {
                        SetPipeSpacings(true);
                        DataSource.Save();
                    }
                }
            }
        }

        public string? AvailableSpacingValues
        {
            get => _availableSpacingValues;
            set
            {
                _availableSpacingValues = value;
                // Reading AvailableSpacingModel here builds the model if needed, so the values
                // always reach a live model.
                AvailableSpacingModel.Values = _availableSpacingValues;
                OnPropertyChanged(nameof(AvailableSpacingModel));
            }
        }

        private ValuesUnitCalcControlViewModel? _availableSpacingModel;
        /// <summary>
        /// Built on first read. Assigning GeneralSettings and FillDataFromDb both replace or drop
        /// it.
        /// </summary>
        public ValuesUnitCalcControlViewModel AvailableSpacingModel => _availableSpacingModel ?? (_availableSpacingModel = CreateAvailableSpacingModel(GeneralSettings));
            
        private ValuesUnitCalcControlViewModel CreateAvailableSpacingModel(GeneralSettings aGeneralSettings)
        {
            // The model's auto and unit accessors call back into this view model's properties, so
            // edits made in the control go through their setters. The items provider gets the
            // settings' type and Id, or nulls when no settings are loaded.
            return new ValuesUnitCalcControlViewModel(ApplicationManager,
                                new AvailableSpacingsItemsProvider(ApplicationManager, DataSource, aGeneralSettings?.GetType(), aGeneralSettings?.Id, TextResources.strDostepneOdstepyUkladania))
            {
                // The pencil and the unit are always shown for the spacing control.
                IsAutoGetter = () => AvailableSpacingIsAuto,
                IsAutoSetter = value => AvailableSpacingIsAuto = value,
                UnitGetter = () => AvailableSpacingUnit,
                UnitSetter = u => AvailableSpacingUnit = u,
                IsPencilAutoVisible = true,
                IsUnitVisible = true
            };
        }

        public ChoiceListEntry? Screed
        {
            get
            {
                var aktMetka = GeneralSettings?.Screed ?? -1;
                return ScreedItemsSource.FirstOrDefault(i => i.Metka == aktMetka);
            }
            set
            {
                if (IsDataReloading)
                    return;

                if (GeneralSettings is not null && GeneralSettings?.Screed != value?.Metka)
                {
                    // A changed screed Metka is stored, with null stored as 0.
                    GeneralSettings.Screed = value?.Metka ?? 0;
                    OnDataPropertyChanged(nameof(Screed));
                }
            }
        }

        public ChoiceListEntry? Covering
        {
            get
            {
                var aktMetka = GeneralSettings?.Covering ?? -1;
                return CoveringItemsSource.FirstOrDefault(i => i.Metka == aktMetka);
            }
            set
            {
                if (IsDataReloading)
                    return;

                if (GeneralSettings is not null && GeneralSettings.Covering != value?.Metka)
                {
                    // A changed covering Metka is stored, with null stored as 0.
                    GeneralSettings.Covering = value?.Metka ?? 0;
                    OnDataPropertyChanged(nameof(Covering));
                }
            }
        }
        
        /// <summary>
        /// The lists are read again for the current ProjectId on every call, so each cascade sees
        /// the latest database state.
        /// </summary>
        private List<ChoiceList> GetAllChoicesLists() => DataSource.GetAllChoiceListsForProject(ProjectId).ToList();
    }
}
