/*
 * Drives the app's pages end to end through an `AppSession`, mostly by text commands such as
 * "tap", "type", "pick", "gesture" and "answer" sent to a simulated phone. Assertions read the
 * returned screen text, the page's view model, drawn bitmaps, or the stored data. The session is
 * created and the backend server started for each test, and the session is disposed after it.
 * Several tests share setup steps in order: start registered, make a new project, then draw a room
 * and a manifold on the first floor's plan before opening its pages.
 */
using System;
using System.Linq;
using TalnoVo.Controls;
using TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView;
using TalnoVo.Smart.NorneNor.DebugSettingsPage;
using TalnoVo.Smart.NorneNor.HtmlViewerPage;
using TalnoVo.Smart.NorneNor.ManifoldDataPage;
using TalnoVo.Smart.NorneNor.ProjectListPage;
using TalnoVo.Smart.NorneNor.ProjectPage;
using TalnoVo.Smart.NorneNor.RoomPage;
using TalnoVo.Smart.NorneNor.StartPage;
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;
using Xunit;
using Bitmap = Android.Graphics.Bitmap;

namespace TalnoVo.Smart.Tests
{
    /// <summary>The jobs of the project's pages, done as a user does them.</summary>
    public class PageJobsTests : IDisposable
    {
        /// <summary>
        /// A new session for each test, since xUnit makes a new instance per test; `Dispose` ends
        /// it.
        /// </summary>
        private readonly AppSession _app = new AppSession();

        public PageJobsTests()
        {
            BackendServer.Start();
        }

        public void Dispose() => _app.Dispose();

        /// <summary>
        /// Runs the commands in the given order and joins the text each one returns, so a caller
        /// can search the screens seen along the way in one string.
        /// </summary>
        private string Do(params string[] aCommands) => string.Concat(aCommands.Select(_app.Phone.Execute));

        /// <summary>
        /// Samples the bitmap at fractional coordinates, so 0 and 1 hit the first and last pixel.
        /// For a width of 101, `anX` 0.05 gives column (int)(0.05 × 100) = 5. The top byte of the
        /// ARGB pixel is its alpha, and any non-zero alpha counts as drawn.
        /// </summary>
        private static bool IsDrawn(Bitmap aDrawing, double anX, double anY) => (aDrawing.GetPixel((int)(anX * (aDrawing.Width - 1)), (int)(anY * (aDrawing.Height - 1))) >> 24) != 0;

        /// <summary>
        /// Reads the storeys from the database on every call, so `PumpUntil` can poll it until a
        /// change made by the page has been stored.
        /// </summary>
        private string[] StoreyNames() => _app.Database(_app.ProjectId).GetAllStoreysForProjectOrdered(_app.ProjectId).Select(s => s.Name).ToArray();

        /// <summary>
        /// A plain binding source; the assertion on `Reserved` shows what the editor's bindable
        /// property pushes out to it.
        /// </summary>
        private class Host
        {
            public double Reserved { get; set; }
        }

        [Fact]
        public void ProjectPageAddsAndDeletesStoreysAndTakesTheTemperatures()
        {
            _app.StartRegistered();
            _app.NewProject();
            var projectId = _app.ProjectId;
            // Adds a storey through the action on row 3 and types an outside temperature; storage
            // is polled because the change is not stored at once.
            Do("tap GoNext", "tap StoreyActionCommand#3", "type ExtTempExpression -16");
            _app.Phone.PumpUntil(() => StoreyNames().Length == 4);
            Assert.Equal(new[] { "Basement", "First Floor", "Second Floor", "Attic" }, StoreyNames());
            // The roof halves slope outwards; the storey labels sit on circles.
            var shapes = _app.Phone.Elements().OfType<ShapeView>().ToList();
            // Shape 2 is not sampled; shapes 0, 1 and 3 are the left roof half, the right roof
            // half and a label circle.
            var (leftRoof, rightRoof, circle) = (_app.Phone.Draw(shapes[0]), _app.Phone.Draw(shapes[1]), _app.Phone.Draw(shapes[3]));
            // Left half: empty at top left, drawn at top right and bottom left, so its fill lies
            // below a line rising to the right. The right half mirrors this at the top.
            Assert.Equal((false, true, true), (IsDrawn(leftRoof, 0.05, 0.05), IsDrawn(leftRoof, 0.95, 0.05), IsDrawn(leftRoof, 0.05, 0.95)));
            Assert.Equal((true, false), (IsDrawn(rightRoof, 0.05, 0.05), IsDrawn(rightRoof, 0.95, 0.05)));
            Assert.Equal((true, false), (IsDrawn(circle, 0.5, 0.5), IsDrawn(circle, 0.05, 0.05)));

            // A host bound to the temperature editor's message height receives it.
            var editor = (ExpressionEditControl)_app.Phone.Find("ExtTempExpression");
            var host = new Host();
            editor.SetBinding(ExpressionEditControl.ValidationErrorLabelHeightProperty, new Binding(nameof(Host.Reserved), source: host));
            // Laying out the editor's single label at height 14 is what the host should then hold.
            editor.Children.OfType<Label>().Single().Layout(new Rectangle(0, 0, 100, 14));
            Assert.Equal(14, host.Reserved);

            // A cancelled delete keeps all four storeys; the confirmed delete of row 2 removes
            // "Second Floor".
            Do("tap StoreyActionCommand#2", "answer Cancel");
            Assert.Equal(4, StoreyNames().Length);
            Do("tap StoreyActionCommand#2", "answer OK");
            _app.Phone.PumpUntil(() => StoreyNames().Length == 3);
            Assert.Equal(new[] { "Basement", "First Floor", "Attic" }, StoreyNames());
            Do("open StartPageView_1200");
            // Read after the start page is opened: the -16 typed earlier is stored in the
            // project's general settings.
            Assert.Equal(-16, _app.Database(projectId).GetGeneralSettingsForProject(projectId).TExternal.Value);
        }

        [Fact]
        public void StoreyDataPageKeepsTheStoreysData()
        {
            _app.StartRegistered();
            _app.NewProject();
            // The typed name "Hall" is replaced once the name goes back to auto, as the next
            // screen shows.
            Do("open StoreyDataPageView_201", "type Description Living area", "type Name Hall");
            var screen = Do("tap IsAuto", "menu");
            Assert.Contains("== Storey data: First Floor", screen);
            Assert.Contains("label \"Storey First Floor (Data)\"", screen);

            // Marking the storey as below ground changes its auto name, both in the entry and in
            // the page title.
            screen = Do("menu", "tap IsBelowGround", "menu");
            Assert.Contains("entry [Name] \"First Above Ground Floor\"", screen);
            Assert.Contains("label \"Storey First Above Ground Floor (Data)\"", screen);
            Do("menu", "open StartPageView_1200");
            // The storey is found by its description, which auto naming leaves as typed.
            var storey = _app.Database().GetAllStoreys().Single(s => s.Description == "Living area");
            Assert.True(storey.IsBelowGround);
        }

        [Fact]
        public void PlanToolsDrawEditAndDeleteRoomsAndManifolds()
        {
            _app.StartRegistered();
            _app.NewProject();
            _app.DrawRoomAndManifold();
            // The manifold drawn by the shared setup is named after its storey with a two-digit
            // suffix.
            Assert.Contains("ManifoldView \"RSFirst Floor01\"", _app.Phone.Screen());

            // A manifold made after another one's deletion takes a name that no remaining one has.
            Do("gesture StoreyImageViewControl Tapped 300 100", "tap SelectToolCommandDelete", "gesture StoreyImageViewControl Tapped 200 320",
                "tap SelectToolCommandManifold", "gesture StoreyImageViewControl Tapped 200 320");
            // Two manifolds remain, "02" and "03". "01" was deleted at (200, 320), and the
            // manifold placed at that point afterwards did not take "01".
            Assert.Equal(new[] { "RSFirst Floor02", "RSFirst Floor03" }, _app.Database().GetAllManifolds().Select(m => m.Name).OrderBy(n => n));

            // A larger marker scale draws the room larger; a pinch ends the drag of the room, so the next pan moves
            // the view, and zoom all brings the panned plan back.
            Do("tap ChangeScaleCommand", "gesture StoreyImageViewControl Panning 100 200", "gesture StoreyImageViewControl Pinching 100 200",
                "gesture StoreyImageViewControl Pinched 100 200", "gesture StoreyImageViewControl Panning 300 500 150 90", "gesture StoreyImageViewControl Panned 450 590");
            // After one scale change the room view's scale is 1.5.
            Assert.Equal(1.5, _app.Phone.Elements().OfType<RoomView>().Single().Scale);
            var plan = (StoreyImageViewControlViewModel)_app.Phone.Find("StoreyImageViewControl").BindingContext;
            // The pan after the pinch moved the viewport rather than the room.
            Assert.NotEqual(0, plan.ViewportTranslationX);
            Do("tap ZoomAllCommand", "tap SelectToolCommandEdit");
            Assert.Equal((0.0, 0.0), (plan.ViewportTranslationX, plan.ViewportTranslationY));
            var room = _app.Database().GetAllRooms().Single();
            // Converts the room's stored plan position into view coordinates, so the tap hits the
            // room wherever the view now stands.
            var point = plan.ToViewPoint(new Point(room.X, room.Y));
            Do(FormattableString.Invariant($"gesture StoreyImageViewControl Tapped {point.X} {point.Y}"));
            Assert.IsType<RoomPageView>(_app.Page);
            // Leaving with an area typed returns to the plan for the delete that follows.
            Do("type Area 12", "tap GoBack");

            // The delete tool asks for confirmation; after "OK" the room is gone both from the
            // plan and from the database.
            Do("tap SelectToolCommandDelete", "gesture StoreyImageViewControl Tapped 100 200", "answer OK");
            Assert.DoesNotContain("RoomView", _app.Phone.Screen());
            Assert.Empty(_app.Database().GetAllRooms());

            // The plan's views follow its items when they are cleared or replaced, not while the behaviour is
            // detached, and leave with the items when the plan gets another context.
            var layout = (MR.Gestures.AbsoluteLayout)_app.Phone.Find("StoreyImageViewControl");
            var behavior = layout.Behaviors.OfType<ViewportBehavior>().Single();
            plan = (StoreyImageViewControlViewModel)layout.BindingContext;
            // A copy is taken before `Clear`, which empties the collection the items are re-added
            // from.
            var items = plan.VisualItems.ToList();
            plan.VisualItems.Clear();
            Assert.Empty(layout.Children);
            plan.VisualItems.Add(items[0]);
            // Replacing through the indexer leaves exactly one view, and it carries the new item's
            // id.
            plan.VisualItems[0] = items[1];
            Assert.Equal(items[1].DataItemId, Assert.Single(layout.Children.OfType<NorneNor.CustomControls.StoreyImageView.VisualItemView>()).ID);
            layout.Behaviors.Remove(behavior);
            // With the behaviour detached, this add gets no view, so one child remains.
            plan.VisualItems.Add(items[0]);
            Assert.Single(layout.Children);
            layout.Behaviors.Add(behavior);
            // Re-attached, the behaviour adds a view for `items[2]` but none for the `items[0]`
            // added while it was away, giving two.
            plan.VisualItems.Add(items[2]);
            Assert.Equal(2, layout.Children.Count);
            // Any other binding context removes every child.
            layout.BindingContext = new object();
            Assert.Empty(layout.Children);
        }

        [Fact]
        public void RoomPageSetsTheRoomsDataAndItsHeatOutput()
        {
            _app.StartRegistered();
            _app.NewProject();
            _app.DrawRoomAndManifold();
            // With the edit tool, a tap on the room at (100, 200) opens its room page.
            Do("tap SelectToolCommandEdit", "gesture StoreyImageViewControl Tapped 100 200");
            Assert.IsType<RoomPageView>(_app.Page);

            // Only a room of the "other" type takes a temperature of its own.
            Assert.Contains("entry [ValueAsText] \"22.0\" ()\n", Do("pick SelectedRoomType Other", "type Temperature 22").Replace("\r", ""));
            // Bathroom replaces the typed 22 with 24.0 and disables the entry.
            var screen = Do("type Area 18.5", "pick SelectedRoomType Bathroom").Replace("\r", "");
            Assert.Contains("label \"Room Temperature\"\n  entry [ValueAsText] \"24.0\" () disabled", screen);

            // On auto, the covering shown follows the room type; back on auto after a choice, it is the type's again.
            Assert.Contains("picker [SelectedCoveringIndex] \"Tiles\"", screen);
            Do("pick SelectedCoveringIndex Carpet");
            // Taps the first image under the covering's auto control to switch the covering back
            // to auto.
            _app.Phone.Tap(_app.Phone.Elements(_app.Phone.Find("CoveringAutoViewModel")).OfType<Image>().First());
            Assert.Contains("picker [SelectedCoveringIndex] \"Tiles\"", Do("pick SelectedManifoldIndex RSFirst Floor01", "tap GoBack"));

            var room = _app.Database(_app.ProjectId).GetAllRooms().Single();
            // The stored heat output is area × 60, so 18.5 gives 1110; the temperature is the
            // bathroom's 24.
            Assert.Equal((18.5, 24.0, 18.5 * 60), (room.Area.Value, room.Temperature.Value, room.ReqHeatOutput.Value));
            // The covering value as stored, with auto set again after the manual choice.
            Assert.Equal((81, true), (room.Covering, room.IsCoveringAuto));
            Assert.Equal(_app.Database().GetAllManifolds().Single().Id, room.ManifoldId);

            // The plan links the room, above left, with its manifold, below right.
            var link = _app.Phone.Draw(_app.Phone.Elements().OfType<RoomManifoldLinkView>().Single());
            // The link bitmap is drawn at top left and bottom right but empty at top right, a line
            // falling from the room to the manifold.
            Assert.Equal((true, false, true), (IsDrawn(link, 0.1, 0.1), IsDrawn(link, 0.9, 0.1), IsDrawn(link, 0.9, 0.9)));
        }

        [Fact]
        public void ManifoldPageOffersTheCabinetsOfItsType()
        {
            _app.StartRegistered();
            _app.NewProject();
            _app.DrawRoomAndManifold();
            // A tap at the manifold's point opens its data page instead of a room's.
            Do("tap SelectToolCommandEdit", "gesture StoreyImageViewControl Tapped 200 320");
            Assert.IsType<ManifoldDataPageView>(_app.Page);

            var screen = Do("type Name RS-A", "pick SelectedManifoldType Brass manifold");
            // Only one cabinet is offered after the type is picked; the pattern accepts "\n" or
            // "\r\n".
            Assert.Matches("picker \\[ManifoldCabinet\\] \"Flush cabinet\" of: Flush cabinet\r?\n", screen);
            Do("tap GoBack");
            var manifold = _app.Database().GetAllManifolds().Single();
            // The stored name, type and cabinet values, with type auto off after the manual pick
            // and cabinet auto still on.
            Assert.Equal(("RS-A", 52, false, 101, true), (manifold.Name, manifold.Type, manifold.TypeAuto, manifold.Cabinet, manifold.CabinetAuto));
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

            // Beta is the older one: newest first, then by name down, up, then by date up.
            string Rows() => string.Join(",", ((ProjectListPageViewModel)_app.Page.BindingContext).Projects.Select(p => p.ProjectName));
            Assert.Equal("Alpha,Beta", Rows());
            // Each tap on the same sort command reverses its direction: name descending first,
            // then ascending.
            Do("tap SortOrderChangeCommandName");
            Assert.Equal("Beta,Alpha", Rows());
            Do("tap SortOrderChangeCommandName");
            Assert.Equal("Alpha,Beta", Rows());
            Do("tap SortOrderChangeCommandDate");
            Assert.Equal("Beta,Alpha", Rows());

            // After the date sort the first row is Beta, so deleting row 0 leaves Alpha.
            Do("tap DeleteWithConfirmCommand#0", "answer OK");
            Assert.Equal("Alpha", Rows());
            // A reopened project keeps its full menu when its name is typed again.
            Do("row Projects 0", "type ProjectName ", "type ProjectName Alpha");
            // A non-zero id shows a project is still open after its name was cleared and retyped.
            Assert.NotEqual(0, _app.ProjectId);
            Assert.Contains("\"CALCULATION RESULTS\"", Do("menu"));
        }

        [Fact]
        public void MenuShowsTheAboutBoxAndTheHelpDocument()
        {
            _app.StartRegistered();
            // The "L" command opens the about dialog, which is dismissed with "OK".
            var screen = Do("menu", "tap L");
            Assert.Contains("Software version: 1.0", screen);
            Do("answer OK");

            // A touch on the last entry, below the logo (42) and the entries above it, opens it.
            screen = Do("menu", "gesture MenuItems Down 20 170", "gesture MenuItems Up 20 170");
            Assert.IsType<HtmlViewerView>(_app.Page);
            Assert.Contains("web [Browser] file:///android_asset/license.html", screen);
        }

        [Fact]
        public void DebugSettingsOpenAfterFiveTapsAndAreKept()
        {
            _app.StartRegistered();
            void OpenDebugPage()
            {
                // Five taps on the same command are needed before the debug page opens.
                foreach (var tap in Enumerable.Range(0, 5))
                {
                    _app.Phone.Tap(_app.Phone.Find("OpenDebugFormCommand"));
                }

                // The page change is waited for, and a timeout fails the test through the false
                // result.
                Assert.True(_app.Phone.PumpUntil(() => _app.Page is DebugSettingsPageView));
            }

            OpenDebugPage();
            Do("pick SelectedServerIndex Local", "tap ShowOriginalExceptionIsOn", "tap ShowServerVersion", "tap AcceptValuesAndCloseWindowCommand");
            // `settings` keeps this reference; the later check on `ShowServerVersion` reads the
            // same object after the second accept.
            var settings = ApplicationManagerSingleton.Current.DebugSettingsValue;
            Assert.Equal(("Local", true), (settings.ServerType, settings.ShowOriginalException));
            Assert.IsType<StartPageView>(_app.Page);

            // Opened again and accepted as it shows, the settings stay.
            OpenDebugPage();
            Do("tap AcceptValuesAndCloseWindowCommand");
            Assert.True(settings.ShowServerVersion);

            // The menu shows the release of the server that answered last.
            _app.NewProject();
            // The release label is only checked after a new project, which contacts the server.
            Assert.Contains($"label \"ServerVersion: \"\n  label \"{Backend.Server.PublicationRelease}\"", Do("menu").Replace("\r", ""));
        }
    }
}
