using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.Lang.Resources;
using TalnoVo.Smart.NorneNorBase.DependencyServices;

namespace TalnoVo.Smart.NorneNorBase
{
    public static class ApplicationManagerSingleton
    {
        public static ApplicationManager Current { get; } = new ApplicationManager();
    }

    /// <summary>
    /// The state shared by all pages: the open project, the menu and the services that the
    /// factory builds for the platform.
    /// </summary>
    public class ApplicationManager : IApplicationManagerServiceManagement
    {
        private SQLiteHandler _sqliteHandler;
        private ObjectIdProvider _objectIdProvider;

        private IApplicationManagerServicesFactory _applicationManagerServicesFactory;

        /// <summary>A new factory builds the services anew.</summary>
        public IApplicationManagerServicesFactory ApplicationManagerServicesFactory
        {
            get => _applicationManagerServicesFactory;
            set
            {
                _applicationManagerServicesFactory = value;
                _sqliteHandler = null;
                _objectIdProvider = null;
            }
        }

        /// <summary>The open project; 0 when none is open.</summary>
        public int ProjectID { get; set; }

        public IMenu Menu { get; set; }

        public IGestureManager GestureManager { get; set; }

        public IDependencyServiceProvider DependencyServiceProvider => ApplicationManagerServicesFactory?.DependencyServiceProvider;

        public DebugSettings DebugSettingsValue { get; } = new DebugSettings();

        public IOSVersionInfo OSVersionInfo => DependencyServiceProvider.Get<IOSVersionInfo>();

        public SQLiteHandler SQLiteHandler => _sqliteHandler ?? (_sqliteHandler = ApplicationManagerServicesFactory.CreateSQLiteHandler());

        public ObjectIdProvider ObjectIdProvider => _objectIdProvider ?? (_objectIdProvider = new ObjectIdProvider(SQLiteHandler));

        /// <summary>
        /// Gives the storey manager the default storey names of the current language; the
        /// resources list the names separated by '|'.
        /// </summary>
        public void UpdateStoreyNames()
        {
            StoreyManager.SetStoreyNames(
                TextResources.DefaultBasementStoreyName,
                TextResources.DefaultAtticStoreyName,
                TextResources.DefaultHeatedStoreyNames.Replace('|', ','),
                TextResources.DefaultHeatedStoreyNamesUnderGround.Replace('|', ','),
                TextResources.ManifoldSymbolPrefix);
        }
    }
}
