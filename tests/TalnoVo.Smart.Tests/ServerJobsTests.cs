/*
 * Runs the app's server-backed jobs against a local `BackendServer`: catalogue download for new
 * projects, restoring defaults, offline project creation, calculation, sending results, and
 * server-reported errors. The server is started per test, and a test may stop it. `Dispose` ends
 * the session and starts the server again, so the server is left running. The helpers build a plan
 * by using the UI for drawing and the database for areas and extra rooms. `Calculate` then drives
 * the results page and waits for the server call to finish before returning the screen.
 */
using System;
using System.Linq;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.NorneNor.GeneralPage;
using TalnoVo.Smart.NorneNor.ResultsPage;
using TalnoVo.Smart.NorneNor.RoomPage;
using TalnoVo.Smart.NorneNor.StartPage;
using TalnoVo.Smart.NorneNorBase;
using Xunit;

namespace TalnoVo.Smart.Tests
{
    public class ServerJobsTests : IDisposable
    {
        private readonly AppSession _app = new AppSession();

        public ServerJobsTests()
        {
            BackendServer.Start();
        }

        public void Dispose()
        {
            // The session is ended first, then the server is started again, so it is running for
            // the next test even after one that stopped it.
            _app.Dispose();
            BackendServer.Start();
        }

        /// <summary>The first floor's room and manifold, drawn on its plan.</summary>
        private (int Room, int Manifold) DrawPlan()
        {
            _app.DrawRoomAndManifold();
            var uow = _app.Database(_app.ProjectId);
            var storeys = uow.GetAllStoreysForProjectOrdered(_app.ProjectId);
            var room = uow.GetAllRoomsForStorey(storeys[1].Id).Single();
            room.Area.Value = 24;
            uow.Save();
            return (room.Id, uow.GetAllManifoldsForStorey(storeys[1].Id).Single().Id);
        }

        /// <summary>A room on the heated attic, which has no manifold.</summary>
        private int AddRoomWithoutManifold()
        {
            var uow = _app.Database(_app.ProjectId);
            var attic = uow.GetAllStoreysForProjectOrdered(_app.ProjectId)[2];
            attic.IsHeated = true;
            var room = Core.MainModule.DataManager.CreateRoom(uow, attic, uow.GetGeneralSettingsForProject(_app.ProjectId), 1, 0, 0);
            uow.Save();
            return room.Id;
        }

        /// <summary>
        /// Opens the results page and starts the calculation. It then waits until the view model no
        /// longer reports a calculation on the server, so the returned screen shows the outcome.
        /// </summary>
        private string Calculate()
        {
            _app.Phone.Execute("open ResultsPageView_300");
            _app.Phone.Execute("tap CalculateCommand");
            _app.Phone.PumpUntil(() => !((ResultsPageViewModel)_app.Page.BindingContext).IsCalculationOnServer);
            return _app.Phone.Screen();
        }

        [Fact]
        public void NewProjectDownloadsTheCatalogueAndOpensTheProjectMenu()
        {
            _app.StartRegistered();
            _app.NewProject();

            var uow = _app.Database(_app.ProjectId);
            // The room types, pipe spacings and pipe choices come from the catalogue downloaded
            // for the new project.
            Assert.Equal(new[] { "Bathroom", "Bedroom", "Kitchen", "Living room", "Other" }, uow.GetAllRoomTypesForProject(_app.ProjectId).Select(t => t.Name).OrderBy(n => n));
            Assert.Equal(new[] { "10", "15", "20", "25" }, uow.GetAllPipeSpacingsForProjectAndSystem(_app.ProjectId, 1).Select(s => s.Name).OrderBy(n => n));
            Assert.Equal(new[] { "PE-RT 16x2", "PE-Xa 17x2" }, uow.GetAllChoiceListEntrysForChoiceList(uow.GetChoiceListForProject(_app.ProjectId, ChoiceListKind.Pipe, 1).Id).Select(e => e.DisplayText));
            Assert.Equal(-20, uow.GetGeneralSettingsForProject(_app.ProjectId).TExternal.Value);
            Assert.NotNull(uow.GetTemplateProject());
            var screen = _app.Phone.Execute("menu");
            Assert.Contains("\"PROJECT\"", screen);
            Assert.Contains("\"CALCULATION RESULTS\"", screen);
            // The second "menu" command shows a different screen from the first, on which the
            // thermostat picker is found.
            Assert.Contains("picker [ManifoldRoomThermostat] \"Wired thermostat\"", _app.Phone.Execute("menu"));
        }

        [Fact]
        public void GeneralPageFiltersItsListsEditsTheSpacingsAndRestoresDefaults()
        {
            _app.StartRegistered();
            _app.NewProject();
            // Picking the dry system narrows the pipe list to a single entry; the wet system is
            // picked again before editing.
            Assert.Contains("picker [SelectedPipeType] \"PE-RT 14x2\" of: PE-RT 14x2\n", _app.Phone.Execute("pick SelectedSystemType Dry system"));
            _app.Phone.Execute("pick SelectedSystemType Wet system");

            // Order matters: the spacing dialog is opened, a switch is toggled and the dialog
            // confirmed before the coefficient is typed.
            foreach (var command in new[] { "tap 15; 20", "tap Switch#3", "tap OK", "type HeatLossCoefExpression 70" })
            {
                _app.Phone.Execute(command);
            }

            var general = (GeneralPageViewModel)_app.Page.BindingContext;
            // Toggling switch 3 added 25 to 15 and 20 as the spacings, and the coefficient took
            // the typed 70.
            Assert.Equal(("15; 20; 25", 70.0), (general.AvailableSpacingValues, general.HeatLossCoefExpression.Value));

            _app.Phone.Execute("tap RefreshStartupDataCommand");
            _app.Phone.Execute("answer OK");
            _app.Phone.PumpUntil(() => !general.IsDownloadingStartupData);
            // After the restore the spacings and the coefficient are 10, 15, 20 and 50, not the
            // edited values.
            Assert.Equal(("10; 15; 20", 50.0), (general.AvailableSpacingValues, general.HeatLossCoefExpression.Value));
        }

        [Fact]
        public void WithTheServerDownANewProjectTakesTheLastTemplateOrCannotBeMade()
        {
            _app.StartRegistered();
            // With the server stopped before any project exists, a new project cannot be made, and
            // "OK" returns to the start page.
            BackendServer.Stop();
            _app.NewProject();
            Assert.Contains("Internet connection needed", _app.Phone.Screen());
            _app.Phone.Execute("answer OK");
            Assert.IsType<StartPageView>(_app.Page);

            BackendServer.Start();
            // One project is made while the server runs; the second, made with it stopped, still
            // gets a catalogue.
            _app.NewProject("First");
            BackendServer.Stop();
            _app.Phone.Execute("open StartPageView_1200");
            var screen = _app.NewProject("Second");

            Assert.Contains("toast: Error connecting to the project calculation server\r\nDesign options and brand settings updated", screen);
            var projectId = _app.ProjectId;
            _app.Phone.Execute("open StartPageView_1200");
            // The offline project got all five room types.
            Assert.Equal(5, _app.Database(projectId).GetAllRoomTypesForProject(projectId).Count());
        }

        [Fact]
        public void CalculationStoresEachRoomsResultAndItsFilesOrListsTheErrors()
        {
            _app.StartRegistered();
            _app.NewProject();
            var plan = DrawPlan();

            Calculate();
            var uow = _app.Database(_app.ProjectId);
            var room = uow.GetRoomById(plan.Room);
            // The calculation stored the manifold, a spacing of "20" and a count of 2 on the room.
            Assert.Equal((plan.Manifold, "20", 2), (room.ManifoldId, room.OdstepUkladaniaPG, room.IloscPG));
            Assert.Equal(new[] { "materials.pdf", "parameters.pdf" }, uow.GetAllResultsFileInfosForProject(_app.ProjectId).OrderBy(f => f.ResultFileType).Select(f => f.ResultFileName));
            // The parameters file opens through a content URI with the PDF MIME type.
            Assert.Matches("opened content://.*/parameters.pdf \\(application/pdf\\)", _app.Phone.Execute("tap ShowPdfFileCommandParameters"));

            var roomWithoutManifold = AddRoomWithoutManifold();
            // The room without a manifold makes the whole calculation fail with an alert.
            Assert.Contains("DIALOG Alert \"Error occurred. Try again or contact Smart-Therm Support Team.\"", Calculate());
            uow = _app.Database(_app.ProjectId);
            // The single error's `ItemIds` holds that room's id as text.
            Assert.Equal(roomWithoutManifold.ToString(), uow.GetAllErrorsForCalcResultInfo(uow.GetCalcResultInfoForProject(_app.ProjectId).Id).Single().ItemIds);
            // A calculation that an error stopped has no result files.
            Assert.Empty(uow.GetAllResultsFileInfosForProject(_app.ProjectId));

            _app.Phone.Execute("answer OK");
            _app.Phone.Execute("tap ShowDiagnosticsCommand");
            // Opening the first diagnostics row navigates to the room the error names.
            _app.Phone.Execute("row ErrorEntries 0");
            Assert.IsType<RoomPageView>(_app.Page);
            Assert.Equal(_app.Database(_app.ProjectId).GetRoomById(roomWithoutManifold).Name, ((RoomPageViewModel)_app.Page.BindingContext).Name);
        }

        [Fact]
        public void ResultsThatCouldNotBeCompletedAreSentOnlyToTheDesignerAndThePartner()
        {
            _app.StartRegistered();
            _app.NewProject();
            _app.Phone.Execute("type ClientEmail client@example.com");
            DrawPlan();
            AddRoomWithoutManifold();
            Calculate();
            _app.Phone.Execute("answer OK");

            // Sending an incomplete result first asks for confirmation.
            Assert.Contains("DIALOG Alert \"\" I understand that sending", _app.Phone.Execute("tap SendProjectCommand"));
            var screen = _app.Phone.Execute("answer OK");
            // Waits for the send, reported through the same flag the calculation uses, before the
            // last request is read.
            _app.Phone.PumpUntil(() => !((ResultsPageViewModel)_app.Page.BindingContext).IsCalculationOnServer);

            Assert.Contains("toast: Project delivered to the indicated adresses", screen + _app.Phone.Screen());
            var request = Newtonsoft.Json.JsonConvert.DeserializeObject<Core.MobileAppCalculationRequest>(BackendServer.Requests.Last());
            Assert.True(request.SendEmailAfter);
            // The client address typed on the project is sent empty, and only the designer and
            // partner addresses are filled.
            Assert.Equal(("jan@example.com", "", "partner@example.com"), (request.ProjectData.DesignerEmailAddresses, request.ProjectData.ClientEmail, request.ProjectData.PartnerEmail));
        }

        [Fact]
        public void AServerExceptionIsShownAndNothingIsStored()
        {
            _app.StartRegistered();
            var uow = _app.Database();
            // A project made straight through `DataManager` and opened from the list; the `Single`
            // on its storeys below shows it gets one storey.
            var project = Core.MainModule.DataManager.CreateProject(uow, 164881, new[] { true }, new double?[] { 20 }, new[] { false });
            uow.GetProjectDataForProject(project.Id).ProjectName = "Offline";
            uow.Save();
            _app.Phone.Execute("tap OpenProjectCommand");
            _app.Phone.Execute("row Projects 0");
            var projectUow = _app.Database(project.Id);
            var storey = projectUow.GetAllStoreysForProjectOrdered(project.Id).Single();
            // The project gets one room type written directly to its database before a room is
            // created.
            var roomType = projectUow.CreateObject<RoomType>();
            roomType.ProjectId = project.Id;
            roomType.Name = "Room";
            projectUow.Save();
            Core.MainModule.DataManager.CreateRoom(projectUow, storey, projectUow.GetGeneralSettingsForProject(project.Id), 1, 0, 0);

            // The server's error text is shown in the alert, and no calculation result info is
            // stored for the project.
            Assert.Contains("DIALOG Alert \"NorneNor\" The floor system 0 is not in the catalogue.", Calculate());
            Assert.Empty(_app.Database(project.Id).GetAllCalcResultInfosForProject(project.Id));
        }
    }
}
