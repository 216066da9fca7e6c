/*
 * Hosts the app's master-detail shell: the menu page is the master, and the selected page, wrapped
 * in a NavigationPage, is the detail. Before the XAML loads, the constructor creates or updates
 * the SQLite database, writes the app name, version and chosen packet into the stored project
 * data, and applies that packet to the flavor resource provider and the current culture. The menu
 * view model then receives callbacks that swap the detail page and close the menu. The page also
 * registers itself as the gesture manager and needs two back presses to leave the start page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.NorneNor.MenuPage;
using TalnoVo.Smart.NorneNor.StartPage;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using TalnoVo.Smart.Lang.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ILocalize = TalnoVo.Smart.NorneNorBase.DependencyServices.ILocalize;

namespace TalnoVo.Smart.NorneNor.MainPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageView : MasterDetailPage, IGestureManager
    {
        private readonly MenuPageView _menuPageView;
        /// <summary>
        /// Set by the first back press on the start page and cleared by a two-second timer; a
        /// second press while it is set lets the page handle back normally.
        /// </summary>
        private bool _exitOnNextBackButtonPress;

        public MainPageView()
        {
            // Starts the storage-write permission check without waiting for it, so the constructor
            // carries on at once.
            CheckPermissions();
            // Runs before InitializeComponent, so the packet and culture are already set when the
            // XAML and the menu page are built.
            SetupPacket(CreateOrUpdateDb());
            InitializeComponent();

            // Master and _menuPageView hold the same instance, and its view model is also
            // published on the application manager so other pages can reach the menu.
            Master = _menuPageView = new MenuPageView();
            ApplicationManagerSingleton.Current.Menu = _menuPageView.ViewModel;

            NavigationPage.SetHasBackButton(this, false);

            MasterBehavior = MasterBehavior.Popover;

            Detail = new NavigationPage(_menuPageView.ViewModel.GetSelectedPage(null));

            // After this, the menu opens pages and hides itself only through these two callbacks,
            // which rebuild Detail and clear IsPresented.
            _menuPageView.ViewModel.OpenPageFunc = OpenPage;
            _menuPageView.ViewModel.HideMenuFunc = HideMenu;

            ApplicationManagerSingleton.Current.GestureManager = this;
            IsPresentedChanged += OnIsPresentedChange;
        }

        private static async void CheckPermissions()
        {
            try
            {
                if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                {
                    await Permissions.RequestAsync<Permissions.StorageWrite>();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Hides the soft keyboard each time the menu becomes presented; closing the menu does
        /// nothing here.
        /// </summary>
        public void OnIsPresentedChange(object sender, EventArgs e)
        {
            if (IsPresented)
            {
                ApplicationManagerSingleton.Current.DependencyServiceProvider.Get<IKeyboardHelper>().Hide();
            }
        }

        /// <summary>
        /// PacketLang is read only after CurrentPacketCode is set, so the culture comes from the
        /// new packet; storey names are refreshed after that.
        /// </summary>
        private static void SetupPacket(int aPacketCode)
        {
            var flavorResourceProvider = ApplicationManagerSingleton.Current.DependencyServiceProvider.Get<IFlavorResourceProvider>();
            flavorResourceProvider.CurrentPacketCode = aPacketCode;
            LocalizeUtils.CurrentCultureInfo = new CultureInfo(flavorResourceProvider.PacketLang);
            ApplicationManagerSingleton.Current.UpdateStoreyNames();
        }

        private static int CreateOrUpdateDb()
        {
            var sqliteHandler = ApplicationManagerSingleton.Current.SQLiteHandler;

            sqliteHandler.Create();
            sqliteHandler.Create();

            return UpdateStaticProjectData(sqliteHandler, ApplicationManagerSingleton.Current.ObjectIdProvider);
        }

        /// <summary>
        /// Loads the stored project data, fills in a default packet when needed, passes the code
        /// through MigratePacketCode, writes the current app name and version, saves, and returns
        /// the final code. For example, Version 3 and Subversion 7 are stored as "3.7".
        /// </summary>
        private static int UpdateStaticProjectData(SQLiteHandler aSqliteHandler, ObjectIdProvider aObjectIdProvider)
        {
            var unitOfWork = new UnitOfWorkForSmart(aSqliteHandler, aObjectIdProvider, 0);
            var staticProjectData = unitOfWork.GetStaticProjectData();

            var flavorResourceProvider = ApplicationManagerSingleton.Current.DependencyServiceProvider.Get<IFlavorResourceProvider>();

            // A stored code of 0 is treated as unset and replaced with a default chosen from the
            // device culture.
            if (staticProjectData.PacketCode == 0)
            {
                staticProjectData.PacketCode =  ChooseDefaultPacket();
            }

            staticProjectData.PacketCode = MigratePacketCode(staticProjectData.PacketCode);

            staticProjectData.ApplicationName = flavorResourceProvider.AppName;

            var versionId = ResourceReader.GetVersionID();
            staticProjectData.ApplicationVersion = versionId.Version + "." + versionId.Subversion;
            
            staticProjectData.ApplicationPublicationID = versionId.PublicationBuildID;

            // Saving here stores the packet and version fields before SetupPacket applies the
            // returned code.
            unitOfWork.Save();

            return staticProjectData.PacketCode;
        }

        private static int ChooseDefaultPacket()
        {
            var availablePackets = DependencyService.Get<IFlavorResourceProvider>().AvailablePackets;
            var currentCulture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();

            return ChooseDefaultPacket(availablePackets, currentCulture);
        }

        /// <summary>
        /// Picks a packet in four steps, all ignoring case: a packet language equal to the full
        /// culture name, then one sharing its first two letters, then one starting with "en", then
        /// the first packet. For culture "de-AT" with packets "de-DE" and "en-US", step one fails
        /// and step two returns "de-DE". The culture name and each packet language reached in steps
        /// two and three need at least two characters, and the collection must not be empty, or
        /// Substring or First throws.
        /// </summary>
        internal static int ChooseDefaultPacket(IReadOnlyCollection<Packet> aAvailablePackets, CultureInfo aCurrentCulture)
        {
            var currentCultureFullName = aCurrentCulture.Name;
            var currentCultureShortName = currentCultureFullName.Substring(0, 2);

            return (
                       aAvailablePackets.FirstOrDefault(p => string.Compare(p.Lang, currentCultureFullName, StringComparison.InvariantCultureIgnoreCase) == 0)
                       ?? aAvailablePackets.FirstOrDefault(p => string.Compare(p.Lang.Substring(0, 2), currentCultureShortName, StringComparison.InvariantCultureIgnoreCase) == 0)
                       ?? aAvailablePackets.FirstOrDefault(p => string.Compare(p.Lang.Substring(0, 2), "en", StringComparison.InvariantCultureIgnoreCase) == 0)
                       ?? aAvailablePackets.First()
                   ).Code;
        }

        /// <summary>
        /// Replaces two specific packet codes with other codes; every other code comes back
        /// unchanged.
        /// </summary>
        private static int MigratePacketCode(int aPacketCode)
        {
            switch (aPacketCode)
            {
                case 109021:
                    return 109001;

                case 169011:
                    return 164881;
            }

            return aPacketCode;
        }

        /// <summary>
        /// Called through the menu view model: it wraps the requested page in a new NavigationPage,
        /// which drops the previous detail's navigation stack, then closes the menu.
        /// </summary>
        private void OpenPage(INavigationData aNavigationData)
        {
            Detail = new NavigationPage(_menuPageView.ViewModel.GetSelectedPage(aNavigationData));
            IsPresented = false;
        }

        private void HideMenu()
        {
            IsPresented = false;
        }

        /// <summary>
        /// Only iOS changes IsGestureEnabled, and only when the value differs; on other platforms
        /// the call does nothing.
        /// </summary>
        public void SetGestureState(bool anIsGestureEnabled)
        {
            if (Device.RuntimePlatform == Device.iOS && IsGestureEnabled != anIsGestureEnabled)
            {
                IsGestureEnabled = anIsGestureEnabled;
            }
        }

        /// <summary>
        /// The start page is recognised as the first logical child of the detail NavigationPage.
        /// There, the first back press only shows a toast and sets _exitOnNextBackButtonPress, and
        /// a second press within 2000 ms gets the base handling. Any other page gets the base
        /// handling at once.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (((IElementController)Detail).LogicalChildren[0] is StartPageView)
            {
                if (_exitOnNextBackButtonPress)
                {
                    return base.OnBackButtonPressed();
                }
    
                ToastManager.ShowToastShort(TextResources.PressBackAgainToExit);
                _exitOnNextBackButtonPress = true;
                // The lambda returns the assigned false, so the timer fires once and stops.
                Device.StartTimer(TimeSpan.FromMilliseconds(2000), () => _exitOnNextBackButtonPress = false);
    
                return true;
            }
    
            return base.OnBackButtonPressed();
        }
    }
}
