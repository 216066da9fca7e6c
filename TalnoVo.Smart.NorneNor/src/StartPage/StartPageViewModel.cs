/*
 * Drives the start page: its commands open the new-project, project-list, settings and help pages,
 * and a hidden button opens the debug settings page after repeated taps. Creating it resets the
 * application's current project ID to 0, and each appearance asks the menu to rebuild the start
 * menu. Back and next both point to the start page itself, and both navigation buttons are hidden.
 */
using System;
using System.Windows.Input;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using TalnoVo.Smart.Lang.Resources;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.StartPage
{
    public class StartPageViewModel : NavigablePageViewModel
    {
        public string Title
        {
            get { return TextResources.MenuStartPage.ToUpper(); }
        }

        public override bool IsStartPage
        {
            get => true;
        }

        public Command NewProjectCommand
        {
            get { return new Command(NewProjectClicked); }
        }

        public Command OpenProjectCommand
        {
            get { return new Command(OpenProjectClicked); }
        }

        /// <summary>
        /// The number of taps on the hidden button, and the window in seconds for making them,
        /// before the debug page opens.
        /// </summary>
        private static readonly int SECRET_BUTTON_CLICK_COUNT = 5;
        private static readonly int SECRET_BUTTON_CLICK_TIMEOUT = 3;

        public Command OpenDebugFormCommand
        {
            get { return new Command(OpenDebugForm); }
        }

        public Command OpenSettingsCommand
        {
            get { return new Command(OpenSettingsForm); }
        }

        public StartPageViewModel(ApplicationManager anApplicationManager) : base(anApplicationManager)
        {
            ApplicationManager.ProjectID = 0;
        }

        protected override INavigationData GetBackPage()
        {
            return new NavigationData(typeof(StartPageView));
        }

        protected override INavigationData GetNextPage()
        {
            return new NavigationData(typeof(StartPageView));
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            ApplicationManager.Menu.BeginInvokeGenerateStartMenu();
        }

        private ICommand _showHelpCommand;

        /// <summary>
        /// Read from the current packet on every access, so it follows packet changes;
        /// IsHelpEnabled is false when it is null or empty.
        /// </summary>
        private static string HelpUri => ApplicationManagerSingleton.Current.DependencyServiceProvider.Get<IFlavorResourceProvider>().PacketHelpUri;

        private static void ShowHelp()
        {
            Device.OpenUri(new Uri(HelpUri ?? ""));
        }

        public ICommand ShowHelpCommand => _showHelpCommand ?? (_showHelpCommand = new Command(ShowHelp));

        public bool IsHelpEnabled => !string.IsNullOrEmpty(HelpUri);

        private void OpenSettingsForm()
        {
            ApplicationManager.Menu.OpenPage(new NavigationData(typeof(SettingsPage.SettingsPageView)));
        }

        public override bool ShowGoNextButton => false;

        public override bool ShowGoBackButton => false;

        private int _secretButtonClickCounter;

        /// <summary>
        /// The first tap starts a one-shot timer of SECRET_BUTTON_CLICK_TIMEOUT seconds, and every
        /// tap increments the counter. When the timer fires, the debug page opens if at least
        /// SECRET_BUTTON_CLICK_COUNT taps were counted, and the counter resets either way. For
        /// example, five taps within three seconds open it, while four taps do not, and the next
        /// tap starts a new window.
        /// </summary>
        private void OpenDebugForm()
        {
            if (_secretButtonClickCounter == 0)
            {
                Device.StartTimer(TimeSpan.FromSeconds(SECRET_BUTTON_CLICK_TIMEOUT),
                    () =>
                    {
                        if (_secretButtonClickCounter >= SECRET_BUTTON_CLICK_COUNT)
                        {
                            ApplicationManager.Menu.OpenPage(new NavigationData(typeof(DebugSettingsPage.DebugSettingsPageView)));
                        }
                        _secretButtonClickCounter = 0;
                        return false;
                    });
            }
            _secretButtonClickCounter++;
        }

        private void NewProjectClicked()
        {
            ApplicationManager.Menu.OpenPage(new NavigationData(typeof(GeneralPage.GeneralPageView)));
        }

        private void OpenProjectClicked()
        {
            ApplicationManager.Menu.OpenPage(new NavigationData(typeof(ProjectListPage.ProjectListPageView)));
        }

        /// <summary>
        /// The start page keeps no data of its own, so there is nothing to save.
        /// </summary>
        public override void SavePageData()
        {
        }
    }
}
