/*
 * Creates a project with its project data, general settings and one storey per entry of aHeated
 * through the unit of work, and adds rooms and manifolds to a storey. Room types are cached per
 * project id in a static dictionary that every caller shares. CreateRoom and
 * GetBufferedRoomTypesForRoom read through that cache, and ClearBufferedRoomTypesForProject drops
 * an entry so the next read reloads it. Every create method calls Save on the datasource before it
 * returns.
 */
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.DataPropagation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalnoVo.Smart.Core.MainModule
{
    public static class DataManager
    {
        /// <summary>
        /// Room types cached per project id for the life of the process. An entry stays until
        /// ClearBufferedRoomTypesForProject removes it, and a cached empty list counts as a miss.
        /// </summary>
        private static readonly Dictionary<int, List<RoomType>> _allRoomTypesForProjectsDict = new Dictionary<int, List<RoomType>>();

        /// <summary>
        /// aHeated, aTemperature and aIsBelowGround are read in parallel by storey index, so the
        /// last two must be at least as long as aHeated. An empty aHeated makes Last() below throw
        /// InvalidOperationException.
        /// </summary>
        public static Project CreateProject(UnitOfWorkForSmart aDatasource, int aPacketCode, bool[] aHeated,
            double?[] aTemperature, bool[] aIsBelowGround)
        {
            var project = aDatasource.CreateObject<Project>();
            project.ProjectId = Guid.NewGuid();
            project.PacketCode = aPacketCode;

            var projectData = aDatasource.CreateObject<ProjectData>();
            projectData.ProjectName = string.Empty;
            // Links the records by the integer Id, not by the Guid ProjectId set above.
            projectData.ProjectId = project.Id;
            // The chained assignment gives both dates the same UtcNow value.
            projectData.CreationDate = projectData.LastModificationDate = DateTime.UtcNow;

            var settings = aDatasource.CreateObject<GeneralSettings>();
            settings.ProjectId = project.Id;

            var storyNr = 0;
            var storyCollection = new List<Storey>();
            for (var s = 0; s < aHeated.Length; s++)
            {
                // storyNr always equals s. With three storeys, index 0 gets Other_storey above and
                // Ground below, index 1 gets Other_storey on both sides, and index 2 gets
                // Outside_air above. A single storey gets Outside_air above and Ground below.
                var surroundingAboveType = storyNr < aHeated.Length - 1 ? SurroundingAboveType.Other_storey : SurroundingAboveType.Outside_air;
                var surroundingUnderType = storyNr > 0 ? SurroundingUnderType.Other_storey : SurroundingUnderType.Ground;
                storyCollection.Add(CreateStorey(aDatasource, project.Id, storyNr++, aHeated[s], aTemperature[s], aIsBelowGround[s], surroundingAboveType, surroundingUnderType));
            }
            // Marks the storey with the highest index as the top of the building.
            storyCollection.Last().IsLastStoreyInBuilding = true;

            // Rename random created stories and manifolds
            StoreyManager.RenameStoreysAndRoomsAndManifoldsOnStoreys(aDatasource, storyCollection);

            aDatasource.Save();

            return project;
        }

        private static Storey CreateStorey(UnitOfWorkForSmart aDatasource, int aProjectId, int aStoreyIndex, bool aIsHeated,
            double? aTemperature, bool aIsBelowGround, SurroundingAboveType aSurroundingAboveType, SurroundingUnderType aSurroundingUnderType)
        {
            var storey = aDatasource.CreateObject<Storey>();

            storey.StoreyIndex = aStoreyIndex;
            storey.ProjectId = aProjectId;
            storey.IsHeated = aIsHeated;
            storey.IsBelowGround = aIsBelowGround;
            storey.SurroundingAboveType = aSurroundingAboveType;
            storey.SurroundingUnderType = aSurroundingUnderType;
            // A null temperature falls back to 20.
            storey.Temperature.SetDefaults(ExpressionDefaultType.Temperature, aTemperature.HasValue ? aTemperature.Value : 20);

            aDatasource.Save();

            return storey;
        }

        /// <summary>
        /// On a miss, or when the cached list is empty, the list is reloaded. The cast throws
        /// InvalidCastException if the loader returns anything other than a List&lt;RoomType&gt;.
        /// The cached list object itself is returned, so changes made by callers show up in the
        /// cache.
        /// </summary>
        public static List<RoomType> GetBufferedRoomTypesForProject(UnitOfWorkForSmart aDatasource, int aParentId)
        {
            List<RoomType> roomTypes;

            if (!_allRoomTypesForProjectsDict.TryGetValue(aParentId, out roomTypes) || roomTypes.Count == 0)
            {
                roomTypes = (List<RoomType>)aDatasource.GetAllRoomTypesForProject(aParentId);

                // The key can already exist holding an empty list, and Add would throw
                // ArgumentException on a duplicate key, so that case overwrites instead.
                if (_allRoomTypesForProjectsDict.ContainsKey(aParentId))
                {
                    _allRoomTypesForProjectsDict[aParentId] = roomTypes;
                }
                else
                {
                    _allRoomTypesForProjectsDict.Add(aParentId, roomTypes);
                }
            }

            return roomTypes;
        }

        public static void ClearBufferedRoomTypesForProject(int aProjectId)
        {
            if (_allRoomTypesForProjectsDict.ContainsKey(aProjectId))
            {
                _allRoomTypesForProjectsDict.Remove(aProjectId);
            }
        }

        public static RoomType GetBufferedRoomTypesForRoom(UnitOfWorkForSmart aDatasource, int aProjectId, int aRoomTypeId)
        {
            // Returns null when no cached room type has that id.
            return GetBufferedRoomTypesForProject(aDatasource, aProjectId).FirstOrDefault(rT => rT.Id == aRoomTypeId);
        }

        /// <summary>
        /// Tworzy nowy pokój na podstawie danych projektu w mniejszej ilości niż w przypadku CreateController
        /// </summary>
        public static Room CreateRoom(UnitOfWorkForSmart aDatasource, Storey aStorey, GeneralSettings aGeneralSettings, int aRoomNumber, double aPosX, double aPosY)
        {
            // Takes the room type with the lowest NumerPorzadkowy. If the project has no room
            // types, no room is created and null is returned.
            var roomType = GetBufferedRoomTypesForProject(aDatasource, aStorey.ProjectId).OrderBy(rt => rt.NumerPorzadkowy).FirstOrDefault();
            if (roomType == null)
            {
                return null;
            }

            var room = aDatasource.CreateObject<Room>();

            room.Area.SetDefaults(ExpressionDefaultType.Area, 0);
            room.RoomTypeId = roomType.Id;
            room.Temperature.SetDefaults(ExpressionDefaultType.Temperature, roomType.DefaultTemperature);
            room.TemperatureBelow.SetDefaults(ExpressionDefaultType.Temperature, 0);
            room.Tppmax.SetDefaults(ExpressionDefaultType.Temperature, 29);
            room.X = aPosX;
            room.Y = aPosY;
            room.StoreyId = aStorey.Id;
            // For storey "P" and number 3 the name is "P03". Numbers of 100 or more print in full,
            // so 123 gives "P123".
            room.Name = string.Format("{0}{1:D2}", aStorey.Name, aRoomNumber);
            room.ReqHeatOutput.SetDefaults(ExpressionDefaultType.Power, 0);
            room.CoveringResistanceFloor.SetDefaults(ExpressionDefaultType.OporCieplnyPowierzchniowy, 0);

            //Calculate data dependat on others
            var storeysForProject = aDatasource.GetAllStoreysForProjectOrdered(aStorey.ProjectId);

            // These derived values are computed from the defaults set above, so the calls must
            // come after them and before Save.
            RoomTBelowCalculatorAction.CalculateForSingleRoom(aGeneralSettings, storeysForProject, aStorey, room);
            RoomPipeSpacingCalculatorAction.CalculateForSingleRoom(aGeneralSettings, room);
            RoomCoveringCalculatorAction.CalculateForSingleRoom(aDatasource, aGeneralSettings, room, aStorey.ProjectId);

            //Save data
            aDatasource.Save();

            return room;
        }

        public static Manifold CreateManifold(UnitOfWorkForSmart aDatasource, Storey aStorey, int aManifoldNumber, double aPosX, double aPosY)
        {
            var manifold = aDatasource.CreateObject<Manifold>();

            manifold.Name = GetManifoldName(aStorey, aManifoldNumber);
            manifold.StoreyId = aStorey.Id;
            manifold.X = aPosX;
            manifold.Y = aPosY;

            aDatasource.Save();

            return manifold;
        }

        public static string GetManifoldName(Storey aStorey, int aManifoldNumber)
        {
            // The name is the prefix followed by the storey name and a two-digit number; storey
            // "P" with number 1 ends in "P01".
            return StoreyManager.ManifoldSymbolPrefix + string.Format("{0}{1:D2}", aStorey.Name, aManifoldNumber);
        }
    }
}
