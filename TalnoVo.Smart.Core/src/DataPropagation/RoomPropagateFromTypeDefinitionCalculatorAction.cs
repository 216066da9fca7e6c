/*
 * Copies a room type's definition key and default temperature onto rooms. ExecuteForAll walks
 * every room on every storey of the project. ExecuteForSingle acts only on a Room whose room type
 * or temperature field changed. The room type comes from DataManager's buffered room types, so the
 * result reflects whatever that buffer holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;

namespace TalnoVo.Smart.Core.DataPropagation
{
    [Preserve]
    internal class RoomPropagateFromTypeDefinitionCalculatorAction : IDataPropagator
    {
        public PropagatorExecutionOrder ExecutionOrder { get; } = PropagatorExecutionOrder.RoomTemperatureCalculator;

        private HashSet<int> _triggerFieldIds;

        /// <summary>
        /// The trigger set is built on first access and reused after that.
        /// </summary>
        public HashSet<int> TriggerFieldIds => _triggerFieldIds ?? (_triggerFieldIds = new HashSet<int>
        {
            Room.FieldIdRoomType,
            Room.FieldIdTemperature
        });

        public void ExecuteForAll(UnitOfWorkForSmart aUnitOfWork, int aProjectId)
        {
            var storeysToUse = aUnitOfWork.GetAllStoreysForProject(aProjectId);

            foreach (var storey in storeysToUse)
            {
                foreach (var room in aUnitOfWork.GetAllRoomsForStorey(storey.Id))
                {
                    CalculateForSingleRoom(aUnitOfWork, room, aProjectId);
                }
            }
        }

        public void ExecuteForSingle(UnitOfWorkForSmart aUnitOfWork, int aProjectId, EntityForSmart anEntity, int aChangedFieldId)
        {
            var room = anEntity as Room;
            if (room != null)
            {
                if (TriggerFieldIds.Contains(aChangedFieldId))
                {
                    CalculateForSingleRoom(aUnitOfWork, room, aProjectId);
                }
            }
        }

        public static void CalculateForSingleRoom(UnitOfWorkForSmart aUnitOfWork, Room aRoom, int aProjectId)
        {
            var roomType = DataManager.GetBufferedRoomTypesForRoom(aUnitOfWork, aProjectId, aRoom.RoomTypeId);
            // A room whose type is not among the project's buffered types keeps its values.
            if (roomType == null)
                return;
            aRoom.RoomTypeDefinitionKey = roomType.RoomTypeDefinitionKey;
            // A type that is not IsOther forces the temperature back to automatic; for an IsOther
            // type the room's current IsAuto choice is kept.
            if (!roomType.IsOther)
            {
                aRoom.Temperature.IsAuto = true;
            }
            aRoom.Temperature.ValueAuto = roomType.DefaultTemperature;//tu w zasadzie trzeba ustawic value auto
            // Value follows the default only in auto mode, so a manual temperature on an IsOther
            // room survives. Example: default 20 and manual 22 give ValueAuto 20, while Value
            // stays 22.
            if(aRoom.Temperature.IsAuto)
                aRoom.Temperature.Value = roomType.DefaultTemperature;
        }

    }
}
