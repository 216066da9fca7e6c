using System;
using System.Linq;
using TalnoVo.Smart.NorneNor.DebugSettingsPage;
using TalnoVo.Smart.NorneNor.HtmlViewerPage;
using TalnoVo.Smart.NorneNor.ManifoldDataPage;
using TalnoVo.Smart.NorneNor.ProjectListPage;
using TalnoVo.Smart.NorneNor.ProjectPage;
using TalnoVo.Smart.NorneNor.RoomPage;
using TalnoVo.Smart.NorneNor.StartPage;
using TalnoVo.Smart.NorneNorBase;
using Xunit;

namespace TalnoVo.Smart.Tests
{
    /// <summary>The jobs of the project's pages, done as a user does them.</summary>
    public class PageJobsTests : IDisposable
    {
        private readonly AppSession _app = new AppSession();

        public PageJobsTests()
        {
            BackendServer.Start();
        }

        public void Dispose() => _app.Dispose();

        private string Do(params string[] aCommands) => string.Concat(aCommands.Select(_app.Phone.Execute));

        private string[] StoreyNames() => _app.Database(_app.ProjectId).GetAllStoreysForProjectOrdered(_app.ProjectId).Select(s => s.Name).ToArray();

        [Fact]
        public void ProjectPageAddsAndDeletesStoreysAndTakesTheTemperatures()
        {
            _app.StartRegistered();
            _app.NewProject();
            var projectId = _app.ProjectId;
            Do("tap GoNext", "tap StoreyActionCommand#3", "type ExtTempExpression -16");
            _app.Phone.PumpUntil(() => StoreyNames().Length == 4);
            Assert.Equal(new[] { "Basement", "First Floor", "Second Floor", "Attic" }, StoreyNames());

            Do("tap StoreyActionCommand#2", "answer Cancel");
            Assert.Equal(4, StoreyNames().Length);
            Do("tap StoreyActionCommand#2", "answer OK");
            _app.Phone.PumpUntil(() => StoreyNames().Length == 3);
            Assert.Equal(new[] { "Basement", "First Floor", "Attic" }, StoreyNames());
            Do("open StartPageView_1200");
            Assert.Equal(-16, _app.Database(projectId).GetGeneralSettingsForProject(projectId).TExternal.Value);
        }

        [Fact]
        public void StoreyDataPageKeepsTheStoreysData()
        {
            _app.StartRegistered();
            _app.NewProject();
            Do("open StoreyDataPageView_201", "type Description Living area", "tap IsBelowGround", "open StartPageView_1200");

            var storey = _app.Database().GetAllStoreys().Single(s => s.Description == "Living area");
            Assert.True(storey.IsBelowGround);
        }

        [Fact]
        public void PlanToolsDrawEditAndDeleteRoomsAndManifolds()
        {
            _app.StartRegistered();
            _app.NewProject();
            _app.DrawRoomAndManifold();
            var screen = Do("tap ZoomAllCommand", "tap ChangeScaleCommand");
            Assert.Contains("RoomView \"First Floor01\"", screen);
            Assert.Contains("ManifoldView \"RSFirst Floor01\"", screen);

            Do("tap SelectToolCommandDelete", "gesture StoreyImageViewControl Tapped 100 200", "answer OK");
            Assert.DoesNotContain("RoomView", _app.Phone.Screen());
            Assert.Empty(_app.Database().GetAllRooms());
        }

        [Fact]
        public void RoomPageSetsTheRoomsDataAndItsHeatOutput()
        {
            _app.StartRegistered();
            _app.NewProject();
            _app.DrawRoomAndManifold();
            Do("tap SelectToolCommandEdit", "gesture StoreyImageViewControl Tapped 100 200");
            Assert.IsType<RoomPageView>(_app.Page);

            Do("type Area 18.5", "pick SelectedRoomType Bathroom", "pick SelectedManifoldIndex RSFirst Floor01", "tap GoBack");

            var room = _app.Database(_app.ProjectId).GetAllRooms().Single();
            Assert.Equal((18.5, 24.0, 18.5 * 60), (room.Area.Value, room.Temperature.Value, room.ReqHeatOutput.Value));
            Assert.Equal(_app.Database().GetAllManifolds().Single().Id, room.ManifoldId);
        }

        [Fact]
        public void ManifoldPageOffersTheCabinetsOfItsType()
        {
            _app.StartRegistered();
            _app.NewProject();
            _app.DrawRoomAndManifold();
            Do("tap SelectToolCommandEdit", "gesture StoreyImageViewControl Tapped 200 320");
            Assert.IsType<ManifoldDataPageView>(_app.Page);

            var screen = Do("type Name RS-A", "pick SelectedManifoldType Brass manifold");
            Assert.Matches("picker \\[ManifoldCabinet\\] \"[^\"]*\" of: Flush cabinet\r?\n", screen);
            Do("tap GoBack");
            var manifold = _app.Database().GetAllManifolds().Single();
            Assert.Equal(("RS-A", 52, false), (manifold.Name, manifold.Type, manifold.TypeAuto));
        }

        [Fact]
        public void ProjectListSortsOpensAndDeletesProjects()
        {
            _app.StartRegistered();
            _app.NewProject("Beta");
            Do("open StartPageView_1200");
            _app.NewProject("Alpha");
            Do("open StartPageView_1200", "tap OpenProjectCommand");
            Assert.IsType<ProjectListPageView>(_app.Page);

            string Rows() => string.Join(",", ((ProjectListPageViewModel)_app.Page.BindingContext).Projects.Select(p => p.ProjectName));
            var before = Rows();
            Do("tap SortOrderChangeCommandName");
            Assert.NotEqual(before, Rows());
            Assert.Contains(Rows(), new[] { "Alpha,Beta", "Beta,Alpha" });

            Do("tap DeleteWithConfirmCommand#0", "answer OK");
            Assert.Single(((ProjectListPageViewModel)_app.Page.BindingContext).Projects);
            Do("row Projects 0");
            Assert.NotEqual(0, _app.ProjectId);
        }

        [Fact]
        public void MenuShowsTheAboutBoxAndTheHelpDocument()
        {
            _app.StartRegistered();
            var screen = Do("menu", "tap L");
            Assert.Contains("Software version: 1.0", screen);
            Do("answer OK");

            screen = Do("open SYSTEM LICENSE AGREEMENT");
            Assert.IsType<HtmlViewerView>(_app.Page);
            Assert.Contains("web [Browser] file:///android_asset/license.html", screen);
        }

        [Fact]
        public void DebugSettingsOpenAfterFiveTapsAndAreKept()
        {
            _app.StartRegistered();
            foreach (var tap in Enumerable.Range(0, 5))
            {
                _app.Phone.Tap(_app.Phone.Find("OpenDebugFormCommand"));
            }

            Do("wait 3.5");
            Assert.IsType<DebugSettingsPageView>(_app.Page);

            Do("pick SelectedServerIndex Local", "tap ShowOriginalExceptionIsOn", "tap AcceptValuesAndCloseWindowCommand");
            var settings = ApplicationManagerSingleton.Current.DebugSettingsValue;
            Assert.Equal(("Local", true), (settings.ServerType, settings.ShowOriginalException));
            Assert.IsType<StartPageView>(_app.Page);
        }
    }
}
