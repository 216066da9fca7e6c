/*
 * Copies the project's general PipeSpacing onto rooms that have IsPipeSpacingAuto set.
 * ExecuteForAll reads the settings once and applies them to each room on each storey of the
 * project. ExecuteForSingle does the same for one Room when the changed field is
 * RoomPipeSpacingAuto or RoomPipeSpacingChange.
 */
using System.Collections.Generic;
using System.Linq;
using TalnoVo.Smart.Core.Data;

namespace TalnoVo.Smart.Core.DataPropagation
{
	[Preserve]
	class RoomPipeSpacingCalculatorAction : IDataPropagator
	{
		private HashSet<int> _triggerFieldIds;

		/// <summary>
		/// Implemented explicitly, so the order is reachable only through the IDataPropagator
		/// interface, which is how the engine sorts.
		/// </summary>
		PropagatorExecutionOrder IDataPropagator.ExecutionOrder => PropagatorExecutionOrder.RoomPipeSpacingCalculator;

		/// <summary>
		/// Cached after first access.
		/// </summary>
		public HashSet<int> TriggerFieldIds => _triggerFieldIds ?? (
			                                                       _triggerFieldIds = new HashSet<int>
			                                                                          {
				                                                                          (int) DataFieldId.RoomPipeSpacingAuto,
				                                                                          (int) DataFieldId.RoomPipeSpacingChange,
			                                                                          });

		public void ExecuteForAll(UnitOfWorkForSmart aUnitOfWork, int aProjectId)
		{
			var generalSettings = aUnitOfWork.GetGeneralSettingsForProject(aProjectId);

			foreach (var storey in aUnitOfWork.GetAllStoreysForProject(aProjectId))
			{
				foreach (var room in aUnitOfWork.GetAllRoomsForStorey(storey.Id))
				{
					CalculateForSingleRoom(generalSettings, room);
				}
			}
		}

		public static void CalculateForSingleRoom(GeneralSettings aGeneralSettings, Room aRoom)
		{
			// Rooms with the flag off keep their manually set spacing.
			if (aRoom.IsPipeSpacingAuto)
			{
				aRoom.PipeSpacing = aGeneralSettings.PipeSpacing;
			}
		}

		public void ExecuteForSingle(UnitOfWorkForSmart aUnitOfWork, int aProjectId, EntityForSmart anEntity, int aChangedFieldId)
		{
			if (anEntity is Room room && TriggerFieldIds.Contains(aChangedFieldId))
			{
				CalculateForSingleRoom(aUnitOfWork.GetGeneralSettingsForProject(aProjectId), room);
			}
		}
	}
}
