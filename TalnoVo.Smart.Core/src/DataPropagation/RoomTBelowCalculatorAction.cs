/*
 * Derives each room's below-room temperature from what lies under its storey. Ground or outside
 * air take the value from the general settings; otherwise an unheated storey below gives its
 * temperature, and in any other case the room's own temperature is used. Only ExecuteForAll does
 * any work, walking every room of the project against the ordered storey list.
 */
using System.Collections.Generic;
using System.Linq;
using TalnoVo.Smart.Core.Data;

namespace TalnoVo.Smart.Core.DataPropagation
{
	[Preserve]
	public class RoomTBelowCalculatorAction : IDataPropagator
	{
		PropagatorExecutionOrder IDataPropagator.ExecutionOrder => PropagatorExecutionOrder.RoomTBelowCalculator;

		private HashSet<int> _triggerFieldIds;

		public HashSet<int> TriggerFieldIds => _triggerFieldIds ?? (_triggerFieldIds = new HashSet<int>
		{
			Room.FieldIdTemperatureBelow,
			Storey.FieldIdTemperature,
			Storey.FieldIdIsHeated,
			Storey.FieldIdStoreyIndex,
			Storey.FieldIdSurroundingUnderType,
			GeneralSettings.FieldIdTGround,
			GeneralSettings.FieldIdTExternal
		});

		public void ExecuteForAll(UnitOfWorkForSmart aUnitOfWork, int aProjectId)
		{
			var generalSettings = aUnitOfWork.GetGeneralSettingsForProject(aProjectId);
			var storeys = aUnitOfWork.GetAllStoreysForProjectOrdered(aProjectId);
			var storeysToUse = aUnitOfWork.GetAllStoreysForProject(aProjectId);
			
			foreach (var storey in storeysToUse)
			{
				foreach (var room in aUnitOfWork.GetAllRoomsForStorey(storey.Id))
				{
					CalculateForSingleRoom(generalSettings,storeys,storey,room);	
				}
			}
		}

		public static void CalculateForSingleRoom(GeneralSettings aGeneralSettings, List<Storey> aAllStoreys, Storey aStorey, Room aRoom)
		{
			// Takes the last storey in list order with a lower StoreyIndex; with the list in
			// ascending order, that is the storey directly below. The lowest storey finds none.
			var storeyBelow = aAllStoreys.LastOrDefault(s => s.StoreyIndex < aStorey.StoreyIndex);
			double value;
			switch (aStorey.SurroundingUnderType)
			{
				case SurroundingUnderType.Ground:
					value = aGeneralSettings.TGround.Value;
					break;
				case SurroundingUnderType.Outside_air:
					value = aGeneralSettings.TExternal.Value;
					break;
				default:
					// Example: with an unheated storey below at 8, the value is 8; with a heated
					// storey below, or none at all, the room's own temperature is used.
					value = storeyBelow != null && !storeyBelow.IsHeated
						? storeyBelow.Temperature.Value
						: aRoom.Temperature.Value;
					break;
			}

			// ValueAuto is always updated, while Value changes only while IsAuto is set.
			aRoom.TemperatureBelow.ValueAuto = value;
			if(aRoom.TemperatureBelow.IsAuto)
				aRoom.TemperatureBelow.Value = value;

		}


		public void ExecuteForSingle(UnitOfWorkForSmart aUnitOfWork, int aProjectId, EntityForSmart anEntity, int aChangedFieldId)
		{
			//przeliczamy wszystkie, nie ma sensu dla jednego pokoju
		}
	}
}
