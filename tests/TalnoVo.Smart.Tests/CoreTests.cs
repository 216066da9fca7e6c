/*
 * Exercises the data layer directly on a CoreDatabase that each test instance creates and deletes:
 * a new project's three storeys, rooms and manifolds with their generated names and defaults,
 * adding and deleting storeys, the calculation request, writing the server's startup and
 * calculation answers, and deleting a project. Most tests reopen a fresh unit of work before
 * asserting, so the values come from the saved rows and not from objects held in memory.
 * StartupAnswer builds the startup answer that two tests write, with two room types, three pipe
 * spacings and one-entry choice lists.
 */
using System;
using System.Linq;
using TalnoVo.Smart.Core;
using TalnoVo.Smart.Core.Communication;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;
using Xunit;

namespace TalnoVo.Smart.Tests
{
    public class CoreTests : IDisposable
    {
        private readonly CoreDatabase _db = new CoreDatabase();

        public void Dispose() => _db.Dispose();

        [Fact]
        public void CreatedProjectIsReadBackWithItsStoreysAndTheirTemperatures()
        {
            var project = _db.CreateProject(_db.Open());

            var uow = _db.Open(project.Id);
            var storeys = uow.GetAllStoreysForProjectOrdered(project.Id);

            Assert.Equal(new[] { "Basement", "Ground Floor", "Attic" }, storeys.Select(s => s.Name));
            // The temperatures passed in are 10, null and 10; the null given for the heated middle
            // storey reads back as 20.
            Assert.Equal(new[] { 10.0, 20.0, 10.0 }, storeys.Select(s => s.Temperature.Value));
            Assert.Equal(new[] { false, true, false }, storeys.Select(s => s.IsHeated));
            // Only the top storey is the last one in the building; the bottom one has ground below
            // it and the top one outside air above it.
            Assert.True(storeys.Last().IsLastStoreyInBuilding);
            Assert.Equal(SurroundingUnderType.Ground, storeys[0].SurroundingUnderType);
            Assert.Equal(SurroundingAboveType.Outside_air, storeys[2].SurroundingAboveType);
            Assert.Equal(7, uow.GetProjectById(project.Id).PacketCode);
            Assert.NotNull(uow.GetGeneralSettingsForProject(project.Id).TExternal);
        }

        [Fact]
        public void RoomAndManifoldGetStoreyNamesAndDefaults()
        {
            var projectId = _db.CreateProject(_db.Open()).Id;
            var uow = _db.Open(projectId);
            var storey = uow.GetAllStoreysForProjectOrdered(projectId)[1];
            var settings = uow.GetGeneralSettingsForProject(projectId);

            // The 3 comes back in the room's name as the suffix 03 after the storey name, and -2
            // comes back as Y; the manifold's name adds the RS prefix given to SetStoreyNames.
            var room = DataManager.CreateRoom(uow, storey, settings, 3, 1.5, -2);
            var manifold = DataManager.CreateManifold(uow, storey, 1, 0, 0);

            var reread = _db.Open(projectId);
            var savedRoom = reread.GetRoomById(room.Id);
            Assert.Equal("Ground Floor03", savedRoom.Name);
            Assert.Equal(20, savedRoom.Temperature.Value);
            Assert.Equal(29, savedRoom.Tppmax.Value);
            Assert.Equal(10, savedRoom.TemperatureBelow.Value);
            Assert.Equal(-2, savedRoom.Y);
            Assert.Equal("RSGround Floor01", reread.GetManifoldById(manifold.Id).Name);

            // A room not saved yet is found by its id.
            var unsaved = reread.CreateObject<Room>();
            // Same, not Equal: the lookup must return the pending object itself before any save.
            Assert.Same(unsaved, reread.GetRoomById(unsaved.Id));
        }

        [Fact]
        public void AddingAndDeletingStoreysRenumbersAndRenamesRoomsAndManifolds()
        {
            var projectId = _db.CreateProject(_db.Open()).Id;
            var uow = _db.Open(projectId);
            var ground = uow.GetAllStoreysForProjectOrdered(projectId)[1];
            var room = DataManager.CreateRoom(uow, ground, uow.GetGeneralSettingsForProject(projectId), 1, 0, 0);
            var manifold = DataManager.CreateManifold(uow, ground, 1, 0, 0);

            // The new storey takes index 1 and the name Ground Floor, so the old ground storey
            // moves to index 2 as First Floor, and its room and manifold are renamed to match.
            Assert.Equal(StoreyManager.AddStoreyResult.Added, StoreyManager.AddStorey(uow, projectId, ground.Id, StoreyManager.AddOrDeleteStoreyType.AddStoreyBelow));
            var storeys = _db.Open(projectId).GetAllStoreysForProjectOrdered(projectId);
            Assert.Equal(new[] { "Basement", "Ground Floor", "First Floor", "Attic" }, storeys.Select(s => s.Name));
            Assert.Equal(new[] { 0, 1, 2, 3 }, storeys.Select(s => s.StoreyIndex));
            Assert.Equal("First Floor01", uow.GetRoomById(room.Id).Name);
            Assert.Equal("RSFirst Floor01", uow.GetManifoldById(manifold.Id).Name);

            // Adding above the top storey moves the last-in-building flag to the new storey at
            // index 4.
            StoreyManager.AddStorey(uow, projectId, storeys[3].Id, StoreyManager.AddOrDeleteStoreyType.AddStoreyAbove);
            storeys = uow.GetAllStoreysForProjectOrdered(projectId);
            Assert.True(storeys[4].IsLastStoreyInBuilding);
            Assert.False(storeys[3].IsLastStoreyInBuilding);

            // Deleting the added Ground Floor at index 1 renumbers the rest 0 to 3, and the room's
            // storey takes the name Ground Floor again.
            StoreyManager.DeleteStorey(uow, projectId, storeys[1].Id);
            storeys = _db.Open(projectId).GetAllStoreysForProjectOrdered(projectId);
            Assert.Equal(new[] { "Basement", "Ground Floor", "Attic", "Attic" }, storeys.Select(s => s.Name));
            Assert.Equal("Ground Floor01", uow.GetRoomById(room.Id).Name);
            Assert.Equal(new[] { 0, 1, 2, 3 }, storeys.Select(s => s.StoreyIndex));
        }

        [Fact]
        public void CalculationRequestCarriesStoreysWithRoomsAndManifolds()
        {
            var projectId = _db.CreateProject(_db.Open()).Id;
            var uow = _db.Open(projectId);
            var storey = uow.GetAllStoreysForProjectOrdered(projectId)[1];
            var room = DataManager.CreateRoom(uow, storey, uow.GetGeneralSettingsForProject(projectId), 1, 0, 0);
            var manifold = DataManager.CreateManifold(uow, storey, 1, 0, 0);
            room.ManifoldId = manifold.Id;
            uow.Save();

            // Built from a fresh unit of work, so the request holds only saved rows; the room on
            // storey index 1 must be found at Storeys[1].
            var request = RequestAndResponseManager.CreateCalculationRequest(_db.Open(projectId), projectId, new DebugSettings(), false, false, "en-US", "Android", "14", "partner@example.com");

            Assert.Equal(3, request.Storeys.Length);
            var sent = Assert.Single(request.Storeys[1].Rooms);
            Assert.Equal(room.Id, sent.Id);
            // The room's ManifoldId is sent as SelectedManifoldForPGId.
            Assert.Equal(manifold.Id, sent.SelectedManifoldForPGId);
            Assert.Equal(manifold.Id, Assert.Single(request.Storeys[1].Manifolds).Id);
            Assert.Empty(request.Storeys[0].Rooms);
        }

        [Fact]
        public void ServerAnswersRemapTheRoomTypesAddTheOwnCoveringAndDateTheCalculation()
        {
            var projectId = _db.CreateProject(_db.Open()).Id;
            var uow = _db.Open(projectId);
            var storey = uow.GetAllStoreysForProjectOrdered(projectId)[1];
            var room = DataManager.CreateRoom(uow, storey, uow.GetGeneralSettingsForProject(projectId), 1, 0, 0);

            // The last argument is appended to the server's coverings, after Tiles, as the assert
            // below checks.
            RequestAndResponseManager.WriteStartupResultToDB(uow, projectId, StartupAnswer(), "Own covering");
            // Buffer cleared so that the reread sees the room types just written.
            DataManager.ClearBufferedRoomTypesForProject(projectId);
            var reread = _db.Open(projectId);
            // After the write, the room's RoomTypeId must resolve to a room type named Living
            // room.
            Assert.Equal("Living room", reread.GetRoomTypeById(reread.GetRoomById(room.Id).RoomTypeId).Name);
            var coverings = reread.GetChoiceListForProject(projectId, ChoiceListKind.Covering);
            Assert.Equal(new[] { "Tiles", "Own covering" }, reread.GetAllChoiceListEntrysForChoiceList(coverings.Id).Select(e => e.DisplayText));

            RequestAndResponseManager.WriteCalculationResultToDB(reread, projectId, new MobileAppCalculationResult { ResultInfo = new MobileAppCalcResultInfo() });
            // The calculation date must fall within the last minute before DateTime.UtcNow.
            Assert.True(_db.Open(projectId).GetProjectDataForProject(projectId).LastCalculationDate > DateTime.UtcNow.AddMinutes(-1));
        }

        [Fact]
        public void FloorSystemWithoutSpacingsOfItsOwnTakesTheCommonOnes()
        {
            var projectId = _db.CreateProject(_db.Open()).Id;
            var uow = _db.Open(projectId);
            RequestAndResponseManager.WriteStartupResultToDB(uow, projectId, StartupAnswer(), "Own covering");

            var reread = _db.Open(projectId);
            // System 3 gets the two spacings marked ForSystem 3; system 5 has none marked for it
            // and gets the 20 cm entry marked ForSystem 0.
            Assert.Equal(new[] { "10 cm", "15 cm" }, reread.GetAllPipeSpacingsForProjectAndSystem(projectId, 3).Select(p => p.Name).OrderBy(n => n));
            Assert.Equal(new[] { "20 cm" }, reread.GetAllPipeSpacingsForProjectAndSystem(projectId, 5).Select(p => p.Name));
        }

        [Fact]
        public void DeletedProjectLeavesNoRows()
        {
            var projectId = _db.CreateProject(_db.Open()).Id;
            var uow = _db.Open(projectId);
            var storey = uow.GetAllStoreysForProjectOrdered(projectId)[1];
            DataManager.CreateRoom(uow, storey, uow.GetGeneralSettingsForProject(projectId), 1, 0, 0);
            DataManager.CreateManifold(uow, storey, 1, 0, 0);

            var deleting = _db.Open(projectId);
            deleting.GetProjectById(projectId).Delete();
            deleting.Save();

            // Every listed table must be empty, so the deletion also removes the project's
            // storeys, rooms, manifolds, expressions, settings, room types and project data.
            foreach (var table in new[] { "DBT_Project", "DBT_Storey", "DBT_Room", "DBT_Manifold", "DBT_ExpressionSimple", "DBT_GeneralSettings", "DBT_RoomType", "DBT_ProjectData" })
            {
                Assert.Equal(0, _db.Handler.ExecuteScalar<int>($"SELECT COUNT(*) FROM {table}"));
            }
        }

        private static MobileAppStartupDataResult StartupAnswer()
        {
            // Entries take Metka 1, 2 and onward from their position in the arguments.
            MobileAppChoiceList List(params string[] texts) => new MobileAppChoiceList
            {
                Entries = texts.Select((t, i) => new MobileAppChoiceListEntry { Metka = i + 1, DisplayText = t }).ToArray()
            };
            // Every expression gets the range -1000 to 1000, which holds every value used below.
            MobileAppExpressionSimple Expression(double v) => new MobileAppExpressionSimple { Value = v, ValueRangeFrom = -1000, ValueRangeTo = 1000 };
            // The per-system arrays hold one list each, for the single system, while
            // PlatesBySystem and ManifoldsBySystem are left empty.
            return new MobileAppStartupDataResult
            {
                ResultInfo = new MobileAppCalcResultInfo(),
                GeneralSettings = new MobileAppGeneralSettings
                {
                    FloorSystem = 3, TExternal = Expression(-18), TGround = Expression(8), HeatLossCoef = Expression(45),
                    HeatLossCorrectionForPeripheralLevels = Expression(10), CoveringResistanceFloor = Expression(0.1),
                    SupplyTemperature = Expression(35), MaxWorkingLoad = Expression(2)
                },
                RoomTypes = new[]
                {
                    new MobileAppRoomType { Name = "Living room", DefaultTemperature = 20, NumerPorzadkowy = 1, CoveringResistanceFloor = Expression(0.1), WskPowMocyOgrz = Expression(60) },
                    new MobileAppRoomType { Name = "Bathroom", DefaultTemperature = 24, NumerPorzadkowy = 2, CoveringResistanceFloor = Expression(0.02), WskPowMocyOgrz = Expression(80) }
                },
                PipeSpacings = new[]
                {
                    new MobileAppPipeSpacing { Value = 1, Name = "10 cm", ForSystem = 3 },
                    new MobileAppPipeSpacing { Value = 2, Name = "15 cm", ForSystem = 3, IsSelectedByDefault = true },
                    new MobileAppPipeSpacing { Value = 3, Name = "20 cm", ForSystem = 0 }
                },
                Systems = List("Wet system"),
                ManifoldTypes = List("Steel"),
                Coverings = List("Tiles"),
                ControlSystems = List("Wireless"),
                PipesBySystem = new[] { List("PE-RT 16") },
                PlatesBySystem = new MobileAppChoiceList[0],
                ManifoldsBySystem = new MobileAppChoiceList[0],
                RoomThermostats = new[] { List("Digital") },
                Screed = new[] { List("Cement") },
                ManifoldCabinet = new[] { List("Flush") },
                ManifoldSet = new[] { List("Set A") }
            };
        }
    }
}
