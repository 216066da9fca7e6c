using System;
using System.IO;
using System.Linq;
using AndroidHost;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TalnoVo.Smart.Tests
{
    /// <summary>
    /// The app started as the host starts it, through MainActivity, on a data folder of its own.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public AppSession()
        {
            Folder = Directory.CreateTempSubdirectory("talnovo-app").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            HeadlessPlatform.Dialogs.Clear();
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

        public void Dispose()
        {
            Phone?.Stop();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Directory.Delete(Folder, true);
        }
    }
}
