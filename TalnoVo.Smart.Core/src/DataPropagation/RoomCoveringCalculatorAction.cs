/*
 * Fills a room's Covering and floor covering resistance from its room type for each value whose
 * auto flag is on, falling back to the project's general settings. The batch pass visits every
 * room on every storey of the project. The single pass acts on one Room when the changed field is
 * a trigger, including a room type change.
 */
using System.Collections.Generic;
using System.Linq;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;

namespace TalnoVo.Smart.Core.DataPropagation
{
	[Preserve]
	class RoomCoveringCalculatorAction : IDataPropagator
	{
		private HashSet<int> _triggerFieldIds;

		public PropagatorExecutionOrder ExecutionOrder => PropagatorExecutionOrder.RoomCoveringCalculator;

		public HashSet<int> TriggerFieldIds => _triggerFieldIds ?? (
			                                                       _triggerFieldIds = new HashSet<int>
			                                                                          {
				                                                                          (int) DataFieldId.CoveringAuto,
				                                                                          (int) DataFieldId.RoomTypeId,
				                                                                          (int) DataFieldId.RoomCovering,
				                                                                          (int) DataFieldId.RoomCoveringResistanceFloorAuto,
			                                                                          });

		public void ExecuteForAll(UnitOfWorkForSmart aUnitOfWork, int aProjectId)
		{
			var generalSettings = aUnitOfWork.GetGeneralSettingsForProject(aProjectId);

			foreach (var storey in aUnitOfWork.GetAllStoreysForProject(aProjectId))
			{
				foreach (var room in aUnitOfWork.GetAllRoomsForStorey(storey.Id))
				{
					CalculateForSingleRoom(aUnitOfWork, generalSettings, room, aProjectId);
				}
			}
		}

		public static void CalculateForSingleRoom(UnitOfWorkForSmart aUnitOfWork, GeneralSettings aGeneralSettings, Room aRoom, int aProjectId)
		{
			// RoomTypeId 0 skips the lookup, so such rooms take both values from the general
			// settings.
			var roomType = aRoom.RoomTypeId == 0 ? null : DataManager.GetBufferedRoomTypesForRoom(aUnitOfWork, aProjectId, aRoom.RoomTypeId);

			if (aRoom.IsCoveringAuto)
			{
				// With no room type, or a room type without a Covering, the general Covering is
				// used.
				aRoom.Covering = roomType?.Covering ?? aGeneralSettings.Covering;
			}

			// The two values are independent: each is overwritten only when its own auto flag is
			// set.
			if (aRoom.CoveringResistanceFloor.IsAuto)
			{
				aRoom.CoveringResistanceFloor.Value = roomType?.CoveringResistanceFloor.Value ?? aGeneralSettings.CoveringResistanceFloor.Value;
			}
		}

		public void ExecuteForSingle(UnitOfWorkForSmart aUnitOfWork, int aProjectId, EntityForSmart anEntity, int aChangedFieldId)
		{
			if (anEntity is Room room && TriggerFieldIds.Contains(aChangedFieldId))
			{
				// Settings are fetched only after the type and field checks pass.
				var generalSettings = aUnitOfWork.GetGeneralSettingsForProject(aProjectId);
				CalculateForSingleRoom(aUnitOfWork, generalSettings, room, aProjectId);
			}
		}
	}
}
