/*
 * Backs the project list page. It loads projects from the data source into Projects, sorted by
 * name or modification date, opens a project on row tap or selection, and deletes projects with or
 * without confirmation. Building the list also removes projects with an empty name from the data
 * source and hides template projects unless the debug settings show them. The sort state lives in
 * two fields that the comparer reads on every comparison, so changing them and refilling the list
 * reorders it and updates both header indicators. Opening a project sets the application's current
 * project id before navigating to the general page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using TalnoVo.Controls;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.NorneNor.GeneralPage;
using TalnoVo.Smart.NorneNor.StartPage;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.Lang.Resources;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.ProjectListPage
{
    public class ProjectListPageViewModel : NavigablePageViewModel
    {
        // sorting
        private bool _currentSortByName = false;
        /// <summary>
        /// Both sort fields start as false, so the list first appears sorted by modification date,
        /// newest first.
        /// </summary>
        private bool _currentSortAscending = false;

        public class ProjectListItemViewModel : BaseViewModel
        {
            private readonly ProjectData _data;

            public ProjectListItemViewModel(ProjectListPageViewModel aOwner, ProjectData aData)
            {
                _data = aData;
                Owner = aOwner;
            }

            public int ProjectId => _data.ProjectId;

            public string ProjectName => _data.ProjectName;

            /// <summary>
            /// The stored date is converted to local time, and both sorting and display use this
            /// local value.
            /// </summary>
            public DateTime ModificationDate => _data.LastModificationDate.ToLocalTime();

            /// <summary>
            /// "g" gives the short date and short time pattern of the device culture.
            /// </summary>
            public string ModificationDateAsString => ModificationDate.ToString("g", LocalizeUtils.CurrentDeviceCultureInfo);

            public ProjectListPageViewModel Owner { get; private set; }
        }

        public ObservableCollection<ProjectListItemViewModel> Projects { get; } = new ObservableCollection<ProjectListItemViewModel>();

        public ProjectListPageViewModel(ApplicationManager anApplicationManager)
            : base(anApplicationManager)
        {
            FillProjectListAndSometimesDeleteProjectsWithEmptyName();
        }

        public string Title => TextResources.sListaProjektow.ToUpper();

        public Command DeleteCommand => new Command<ProjectListItemViewModel>(DeleteProject);

        public Command DeleteWithConfirmCommand => new Command<ProjectListItemViewModel>(DeleteProjectWithConfirm);

        ProjectListItemViewModel _selectedProject = null;
        public Command RowTapCommand => new Command<int>(
            args =>
            {
                // An index outside the list yields null, which OpenProject ignores.
                _selectedProject = args >= 0 && args < Projects.Count ? Projects[args] : null;
                // No navigation happens while data is reloading or controls are being bound; a tap
                // in those phases only records the project.
                if (!IsDataReloading && !IsBindingToControls)
                {
                    OpenProject(_selectedProject);
                }
            }
        );

        private void OpenProject(ProjectListItemViewModel aProject)
        {
            if (aProject != null)
            {
                // The current project id is set before navigation starts.
                ApplicationManager.ProjectID = aProject.ProjectId;
                ApplicationManager.Menu.OpenPage(new NavigationData(typeof(GeneralPageView)));
            }
        }

        private async void DeleteProjectWithConfirm(ProjectListItemViewModel projectVm)
        {
            // DisplayAlert returns true for the OK button; choosing cancel returns here without
            // deleting.
            if (!await Application.Current.MainPage.DisplayAlert(string.Empty, string.Format(TextResources.ProjectDeleteAreYouSure, projectVm.ProjectName), TextResources.rsBtnOK, TextResources.rsBtnCancel))
                return;

            DeleteProject(projectVm);
        }

        private void DeleteProject(ProjectListItemViewModel projectVm)
        {
            // If the data source has no such project, nothing is deleted, but the row is still
            // removed and the data source is still saved.
            var project = DataSource.GetProjectById(projectVm.ProjectId);
            project?.Delete();
            Projects.Remove(projectVm);
            DataSource.Save();
        }

        public Command SortOrderChangeCommand => new Command<string>(
            newSortColumn =>
            {
                // Any parameter other than "Name" sorts by date. Picking the current column flips
                // the direction, and picking the other column keeps it. For example, from date
                // descending, "Name" gives name descending and a second "Name" gives name
                // ascending.
                bool byName = newSortColumn == "Name";
                if (byName == _currentSortByName)
                {
                    _currentSortAscending = !_currentSortAscending;
                }
                else
                {
                    _currentSortByName = byName;
                }


                // The rows are copied with ToArray first, because the refill clears Projects
                // before it enumerates its input.
                FillProjectListAndSometimesDeleteProjectsWithEmptyName(Projects.ToArray());
                OnPropertyChanged(nameof(ProjectNameSortIndicator));
                OnPropertyChanged(nameof(ModificationDateSortIndicator));
            }
        );

        /// <summary>
        /// Back leads to the start page; both navigation buttons are hidden on this page.
        /// </summary>
        protected override INavigationData GetBackPage()
        {
            return new NavigationData(typeof(StartPageView));
        }

        protected override INavigationData GetNextPage()
        {
            return new NavigationData(typeof(ProjectListPageView));
        }

        public override bool ShowGoNextButton => false;

        public override bool ShowGoBackButton => false;

        public string DateDisplayFormat
        {
            get
            {
                // http://blogs.msdn.com/b/dotnet/archive/2011/10/04/best-practices-for-using-shortdatepattern-and-related-api-cs-vb.aspx
                var cultureInfo = System.Globalization.CultureInfo.DefaultThreadCurrentUICulture ?? System.Globalization.CultureInfo.CurrentUICulture;
                // Joins the short date and short time patterns with a space, using the default
                // thread UI culture when one is set.
                return cultureInfo.DateTimeFormat.ShortDatePattern + " " + cultureInfo.DateTimeFormat.ShortTimePattern;
            }
        }

        public ProjectListItemViewModel SelectedProject
        {
            get => _selectedProject;
            set
            {
                if (_selectedProject == value)
                    return;

                _selectedProject = value;
                if (!IsDataReloading && !IsBindingToControls)
                {
                    OpenProject(_selectedProject);
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only the active column shows an arrow, ▲ for ascending and ▼ for descending; the other
        /// column gets an empty string.
        /// </summary>
        public string ProjectNameSortIndicator => _currentSortByName ? GetSortOrderCharacter() : "";

        public string ModificationDateSortIndicator => !_currentSortByName ? GetSortOrderCharacter() : "";

        private string GetSortOrderCharacter()
        {
            return _currentSortAscending ? "▲ " : "▼ ";
        }

        private void FillProjectListAndSometimesDeleteProjectsWithEmptyName()
        {
            FillProjectListAndSometimesDeleteProjectsWithEmptyName(DataSource.GetAllProjectDatas().Select(pd => new ProjectListItemViewModel(this, pd)));
        }

        private void FillProjectListAndSometimesDeleteProjectsWithEmptyName(IEnumerable<ProjectListItemViewModel> aUnsortedProjectList)
        {
            var comparer = Comparer<ProjectListItemViewModel>.Create((a, b) =>
                {
                    // The chosen key is negated for descending order. Ties fall back to the other
                    // key in a fixed direction: equal names put the newer date first, and equal
                    // dates put names in ascending order, whatever direction was chosen.
                    var nameResult = string.Compare(a.ProjectName, b.ProjectName, StringComparison.CurrentCulture);
                    var dateResult = DateTime.Compare(a.ModificationDate, b.ModificationDate);

                    var result = (_currentSortByName ? nameResult : dateResult) * (_currentSortAscending ? 1 : -1);

                    if (result == 0)
                    {
                        result = _currentSortByName ? -dateResult : nameResult;
                    }

                    return result;
                }
            );

            Projects.Clear();

            bool somethingToSave = false;

            foreach (var p in aUnsortedProjectList.OrderBy(p => p, comparer))
            {
                var project = DataSource.GetProjectById(p.ProjectId);

                // Template projects are skipped unless the debug setting ShowTemplate is on.
                if (project.IsTemplate && !ApplicationManager.DebugSettingsValue.ShowTemplate)
                    continue;

                // A project with a null or empty name is deleted from the data source instead of
                // listed, and the single Save after the loop covers all such deletions.
                if (string.IsNullOrEmpty(p.ProjectName))
                {
                    project.Delete();
                    somethingToSave = true;
                }
                else
                {
                    Projects.Add(p);
                }

            }

            if (somethingToSave)
                DataSource.Save();
        }

    }
}
