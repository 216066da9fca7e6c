/*
 * Drives the whole app through an AppSession, one per test instance, so each test starts on its
 * own data folder, which Dispose deletes. Each test starts the app inside its method, sends text
 * commands to the Phone and checks the page shown, its binding context, the menu titles or the
 * screen text that the commands return. The last test draws a RoomView into bitmaps and compares
 * their halves to find where the name and the area are drawn.
 */
using System;
using System.Linq;
using Bitmap = Android.Graphics.Bitmap;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView;
using TalnoVo.Smart.NorneNor.GeneralPage;
using TalnoVo.Smart.NorneNor.MenuPage;
using TalnoVo.Smart.NorneNor.ProjectPage;
using TalnoVo.Smart.NorneNor.ResultsPage;
using TalnoVo.Smart.NorneNor.SettingsPage;
using TalnoVo.Smart.NorneNor.StartPage;
using TalnoVo.Smart.NorneNor.StoreyDataPage;
using TalnoVo.Smart.NorneNor.StoreyViewPage;
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;
using Xunit;

namespace TalnoVo.Smart.Tests
{
    public class AppTests : IDisposable
    {
        private readonly AppSession _app = new AppSession();

        public void Dispose() => _app.Dispose();

        private MenuPageViewModel Menu => (MenuPageViewModel)ApplicationManagerSingleton.Current.Menu;

        [Fact]
        public void FirstStartShowsSettingsWithTheStartMenu()
        {
            _app.Start();

            Assert.IsType<SettingsPageView>(_app.Page);
            Assert.IsType<SettingsPageViewModel>(_app.Page.BindingContext);
            // Items without a title are dropped, so exactly these three titled entries, in this
            // order, must remain.
            Assert.Equal(new[] { "FILES", "START PAGE", "SYSTEM LICENSE AGREEMENT" }, Menu.MenuItems.Select(i => i.Title).Where(t => t != null));
        }

        [Fact]
        public void ValidDesignerDataLeadsToTheStartPageAndIsKept()
        {
            _app.Start();
            _app.Phone.Execute("type EmailViewModel jan@");
            _app.Phone.Execute("tap MessageCommand");
            Assert.IsType<SettingsPageView>(_app.Page);

            _app.Phone.Execute("type EmailViewModel jan@example.com");
            _app.Phone.Execute("tap MessageCommand");
            Assert.IsType<StartPageView>(_app.Page);

            // Restart stops the phone and starts it again on the same folder, so the start page
            // proves that the designer data was stored, and the FILES screen must show the stored
            // address.
            _app.Restart();
            Assert.IsType<StartPageView>(_app.Page);
            Assert.Contains("jan@example.com", _app.Phone.Execute("open FILES"));
        }

        [Fact]
        public void EachMenuPageOpensOnTheOpenProjectWithItsViewModel()
        {
            _app.StartRegistered();
            var uow = new UnitOfWorkForSmart(ApplicationManagerSingleton.Current.SQLiteHandler, ApplicationManagerSingleton.Current.ObjectIdProvider, 0);
            // The project goes straight into the database; as CoreTests checks with 7, the second
            // argument comes back as PacketCode.
            var project = Core.MainModule.DataManager.CreateProject(uow, 164881, new[] { false, true, false }, new double?[] { 10, null, 10 }, new[] { true, false, false });
            uow.GetProjectDataForProject(project.Id).ProjectName = "House";
            // Saved before the app lists the projects, so that its own units of work can read the
            // row.
            uow.Save();

            _app.Phone.Execute("tap OpenProjectCommand");
            // The first row is the only project, and picking it must set the singleton's
            // ProjectID.
            _app.Phone.Execute("row Projects 0");
            Assert.Equal(project.Id, ApplicationManagerSingleton.Current.ProjectID);

            // Opening each entry in turn must show exactly that page and view model type, with no
            // ERROR in the returned screen text.
            foreach (var (entry, page, viewModel) in new[]
            {
                ("GeneralPageView_100", typeof(GeneralPageView), typeof(GeneralPageViewModel)),
                ("ProjectPageView_200", typeof(ProjectPageView), typeof(ProjectPageViewModel)),
                ("ResultsPageView_300", typeof(ResultsPageView), typeof(ResultsPageViewModel)),
                ("StoreyDataPageView_201", typeof(StoreyDataPageView), typeof(StoreyDataPageViewModel)),
                ("StoreyViewPageView_202", typeof(StoreyViewPageView), typeof(StoreyViewPageViewModel))
            })
            {
                var screen = _app.Phone.Execute("open " + entry);
                Assert.IsType(page, _app.Page);
                Assert.IsType(viewModel, _app.Page.BindingContext);
                Assert.DoesNotContain("ERROR", screen);
            }

            // A project without rooms can't leave the plan for the results.
            Assert.Contains("toast: The project does not contain any rooms.", _app.Phone.Execute("open ResultsPageView_300"));
            Assert.IsType<StoreyViewPageView>(_app.Page);
            _app.Phone.Execute("open StartPageView_1200");
            Assert.IsType<StartPageView>(_app.Page);
        }

        [Fact]
        public void RoomRendererDrawsTheRoomsNameAndArea()
        {
            _app.Start();
            // Only the name and the area differ between drawings, so any pixel difference comes
            // from those two texts.
            Bitmap Drawing(string name, string area)
            {
                var room = new RoomView { Name = name, Area = area, AreaUnit = "m²", Radius = 21, RadiusSelected = 32.5f, StrokeWidth = 1, StrokeColor = Color.Black, FillColor = Color.White };
                room.Layout(new Rectangle(0, 0, 162.5, 65));
                return _app.Phone.Draw(room);
            }

            // For a height of 65, a.Height / 2 is 32, so the upper half is rows 0 to 31 and the
            // lower half rows 32 to 63.
            int Differences(Bitmap a, Bitmap b, bool upperHalf)
            {
                var from = upperHalf ? 0 : a.Height / 2;
                var count = 0;
                for (var y = from; y < from + a.Height / 2; y++)
                for (var x = 0; x < a.Width; x++)
                {
                    count += a.GetPixel(x, y) != b.GetPixel(x, y) ? 1 : 0;
                }

                return count;
            }

            var blank = Drawing("", "");
            var named = Drawing("P01", "");
            var withArea = Drawing("", "12.5");

            // The name changes over 20 pixels above and none below, and the area the reverse,
            // which puts the name above the area.
            Assert.True(Differences(blank, named, true) > 20);
            Assert.Equal(0, Differences(blank, named, false));
            Assert.True(Differences(blank, withArea, false) > 20);
            Assert.Equal(0, Differences(blank, withArea, true));
        }
    }
}
