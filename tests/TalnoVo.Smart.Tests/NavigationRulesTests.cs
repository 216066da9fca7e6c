/*
 * Checks, against a fresh in-memory `CoreDatabase` for each test, the rules that choose where the
 * app navigates next. They cover which page opens for an item id, and which language packet
 * becomes the default for a device culture. The workflow test builds one project with two rooms on
 * its second storey, then steps the `NavigatorManager` from a room, from no storey, and from each
 * storey in turn. The packet test feeds packet resources through a small provider subclass and
 * reads the parsed help URI back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.NorneNor;
using TalnoVo.Smart.NorneNor.Flavoring;
using TalnoVo.Smart.NorneNor.GeneralPage;
using TalnoVo.Smart.NorneNor.MainPage;
using TalnoVo.Smart.NorneNor.ProjectPage;
using TalnoVo.Smart.NorneNor.ResultsPage;
using TalnoVo.Smart.NorneNor.RoomPage;
using TalnoVo.Smart.NorneNor.StoreyDataPage;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using Xunit;

namespace TalnoVo.Smart.Tests
{
    public class NavigationRulesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// database, and `Dispose` releases it afterwards.
        /// </summary>
        private readonly CoreDatabase _db = new CoreDatabase();

        public void Dispose() => _db.Dispose();

        [Fact]
        public void ForwardWorkflowGoesThroughUnfilledRoomsThenHeatedStoreysThenResults()
        {
            // The project is created through a general unit of work; later reads and room creation
            // go through a unit of work opened for that project id.
            var projectId = _db.CreateProject(_db.Open()).Id;
            var uow = _db.Open(projectId);
            var storeys = uow.GetAllStoreysForProjectOrdered(projectId);
            var settings = uow.GetGeneralSettingsForProject(projectId);
            // The two rooms differ only in area: `filled` gets 12 and `unfilled` none, which makes
            // `unfilled` the only room still to be filled in.
            var filled = DataManager.CreateRoom(uow, storeys[1], settings, 1, 0, 0);
            filled.Area.Value = 12;
            var unfilled = DataManager.CreateRoom(uow, storeys[1], settings, 2, 0, 0);
            uow.Save();

            // From the filled room the next page is the unfilled room on the same storey, not the
            // storey data or the results.
            var next = NavigatorManager.GetNextPageNavigationData(uow, projectId, storeys[1].Id, filled.Id);
            Assert.Equal((typeof(RoomPageView), (int?)unfilled.Id), (next.TargetType, next.ObjectID));

            // Passing -1 as the storey id yields the data page of `storeys[1]`, the storey that
            // holds the rooms, rather than `storeys[0]`.
            next = NavigatorManager.GetNextPageNavigationData(uow, projectId, -1);
            Assert.Equal((typeof(StoreyDataPageView), (int?)storeys[1].Id), (next.TargetType, next.ObjectID));

            // From `storeys[0]` the next target is again `storeys[1]`.
            next = NavigatorManager.GetNextPageNavigationData(uow, projectId, storeys[0].Id);
            Assert.Equal(storeys[1].Id, next.ObjectID);

            // Once the last room has an area (3), the next page from the storey is the results
            // page.
            unfilled.Area.Value = 3;
            Assert.Equal(typeof(ResultsPageView), NavigatorManager.GetNextPageNavigationData(uow, projectId, storeys[1].Id).TargetType);
        }

        [Fact]
        public void ItemIdOpensThePageOfItsKind()
        {
            var projectId = _db.CreateProject(_db.Open()).Id;
            var uow = _db.Open(projectId);
            var storey = uow.GetAllStoreysForProjectOrdered(projectId)[1];
            var settings = uow.GetGeneralSettingsForProject(projectId);
            var room = DataManager.CreateRoom(uow, storey, settings, 1, 0, 0);

            // Only an id is passed, so the lookup alone decides the kind; a room opens its room
            // page with `ProjectPageView` as the additional data.
            var page = NavigatorManager.GetPageNavigationData(uow, room.Id);
            Assert.Equal((typeof(RoomPageView), (int?)room.Id, (object)typeof(ProjectPageView)), (page.TargetType, page.ObjectID, page.AdditionalData));
            Assert.Equal(typeof(StoreyDataPageView), NavigatorManager.GetPageNavigationData(uow, storey.Id).TargetType);
            Assert.Equal(typeof(GeneralPageView), NavigatorManager.GetPageNavigationData(uow, settings.Id).AdditionalData);
            // An id that matches no item yields null instead of navigation data.
            Assert.Null(NavigatorManager.GetPageNavigationData(uow, 12345));
        }

        [Fact]
        public void DefaultPacketFollowsTheDeviceCulture()
        {
            var packets = new[]
            {
                new Packet(1, "Polska", "pl-PL", "", "", ""),
                new Packet(2, "Deutschland", "de-DE", "", "", ""),
                new Packet(3, "Schweiz", "de-CH", "", "", ""),
                new Packet(4, "English", "en-GB", "", "", "")
            };

            // Cases as asserted: "de-CH" matches packet 3 exactly. "de-AT" has no exact match and
            // gets 2, the German packet listed first. "fr-FR" matches nothing and gets the English
            // packet 4. With only packet 1 offered, 1 is chosen anyway.
            Assert.Equal(3, MainPageView.ChooseDefaultPacket(packets, new CultureInfo("de-CH")));
            Assert.Equal(2, MainPageView.ChooseDefaultPacket(packets, new CultureInfo("de-AT")));
            Assert.Equal(4, MainPageView.ChooseDefaultPacket(packets, new CultureInfo("fr-FR")));
            Assert.Equal(1, MainPageView.ChooseDefaultPacket(new[] { packets[0] }, new CultureInfo("fr-FR")));

            // A packet's value keeps the equals signs of its query.
            Assert.Equal("https://help.example.com/?lang=en&page=1", new PacketResources().PacketHelpUri);
        }

        /// <summary>
        /// Resource provider for the packet test: `GetString` returns null for every name, and only
        /// "available_packets" yields an entry, in "key=value" fields separated by '|'.
        /// </summary>
        private class PacketResources : AbstractFlavorResourceProvider
        {
            public override string GetString(string aResourceName) => null;

            protected override IReadOnlyCollection<string> GetStringArray(string aResourceName) => aResourceName != "available_packets" ? new string[0] : new[]
            {
                "code=1|name=English|lang=en-GB|contact=help@example.com|help_uri=https://help.example.com/?lang=en&page=1|partner_email=partner@example.com"
            };
        }
    }
}
