using System;
using System.IO;
using System.Linq;
using AndroidHost;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.NorneNor.GeneralPage;
using TalnoVo.Smart.NorneNor.StartPage;
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TalnoVo.Smart.Tests
{
    /// <summary>
    /// The app started as the host starts it, through MainActivity, on a data folder of its own.
    /// Start it inside the test method: the app's main thread context must be the test's.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public AppSession()
        {
            Folder = Directory.CreateTempSubdirectory("talnovo-app").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            HeadlessPlatform.Dialogs.Clear();
            var defaults = new DebugSettings();
            foreach (var setting in typeof(DebugSettings).GetProperties().Where(p => p.CanWrite))
            {
                setting.SetValue(ApplicationManagerSingleton.Current.DebugSettingsValue, setting.GetValue(defaults));
            }

            // A new process would start with empty caches; the project ids of a new database repeat.
            foreach (var id in Enumerable.Range(100000, 1000))
            {
                DataManager.ClearBufferedRoomTypesForProject(id);
            }
        }

        public string Folder { get; }

        public Phone Phone { get; private set; }

        public Page Page => Phone.CurrentPage;

        public AppSession Start()
        {
            ApplicationManagerSingleton.Current.ProjectID = 0;
            Phone = new Phone();
            Phone.Start();
            return this;
        }

        public void Restart()
        {
            Phone.Stop();
            Start();
        }

        /// <summary>Passes the first-run settings with valid designer data.</summary>
        public AppSession StartRegistered()
        {
            Start();
            Phone.Execute("type UserName Jan Kowalski");
            Phone.Execute("type EmailViewModel jan@example.com");
            Phone.Execute("tap MessageCommand");
            return this;
        }

        public int ProjectId => ApplicationManagerSingleton.Current.ProjectID;

        /// <summary>A unit of work on the app's database.</summary>
        public UnitOfWorkForSmart Database(int aProjectId = 0) =>
            new UnitOfWorkForSmart(ApplicationManagerSingleton.Current.SQLiteHandler, ApplicationManagerSingleton.Current.ObjectIdProvider, aProjectId);

        /// <summary>New project on the start page, named once its settings are there; the screens shown meanwhile.</summary>
        public string NewProject(string aName = "House")
        {
            var screen = Phone.Execute("tap NewProjectCommand");
            Phone.PumpUntil(() => Page is StartPageView || Page.BindingContext is GeneralPageViewModel general && !general.IsDownloadingStartupData);
            return screen + Phone.Screen() + (Page is GeneralPageView ? Phone.Execute("type ProjectName " + aName) : "");
        }

        /// <summary>A room and a manifold drawn on the first floor's plan, on a photo of the plan.</summary>
        public void DrawRoomAndManifold()
        {
            Environment.SetEnvironmentVariable("MEDIA_PICTURE_FILE", Path.Combine(AppContext.BaseDirectory, "plan.png"));
            try
            {
                foreach (var command in new[] { "open StoreyViewPageView_202", "tap TakePictureToolCommand", "answer Take a photo", "tap SelectToolCommandRoom",
                             "gesture StoreyImageViewControl Tapped 100 200", "tap SelectToolCommandManifold", "gesture StoreyImageViewControl Tapped 200 320" })
                {
                    Phone.Execute(command);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("MEDIA_PICTURE_FILE", null);
            }
        }

        public void Dispose()
        {
            Phone?.Stop();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Directory.Delete(Folder, true);
        }
    }
}
