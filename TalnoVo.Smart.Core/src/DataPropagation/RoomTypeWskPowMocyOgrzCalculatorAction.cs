/*
 * Recomputes each room type's WskPowMocyOgrz from the project's general HeatLossCoef. The
 * coefficient is scaled by how far the type's DefaultTemperature sits above the external
 * temperature, relative to a reference of 20. ExecuteForAll applies this to every buffered room
 * type of the project. ExecuteForSingle applies it to one RoomType when the changed field is a
 * trigger.
 */
using System.Collections.Generic;
using System.Linq;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;

namespace TalnoVo.Smart.Core.DataPropagation
{
	[Preserve]
	public class RoomTypeWskPowMocyOgrzCalculatorAction : IDataPropagator
	{
		private HashSet<int> _triggerFieldIds;

		PropagatorExecutionOrder IDataPropagator.ExecutionOrder => PropagatorExecutionOrder.RoomTypeWskPowMocyOgrzCalculator;

		public HashSet<int> TriggerFieldIds => _triggerFieldIds ?? (
			                                                       _triggerFieldIds = new HashSet<int>
			                                                                          {
				                                                                          (int) DataFieldId.DefaultTemperature,
				                                                                          (int) DataFieldId.IsWskPowMocyOgrzDocieplenie,
				                                                                          (int) DataFieldId.WskPowMocyOgrzDocieplenie,
			                                                                          });

		public void ExecuteForAll(UnitOfWorkForSmart aUnitOfWork, int aProjectId)
		{
			var roomTypes = DataManager.GetBufferedRoomTypesForProject(aUnitOfWork, aProjectId);

			// Settings are read once and shared across all room types.
			var generalSettings = aUnitOfWork.GetGeneralSettingsForProject(aProjectId);
			foreach (var roomType in roomTypes)
			{
				ExecuteForSingleRoomType(roomType, generalSettings);
			}
		}

		public void ExecuteForSingle(UnitOfWorkForSmart aUnitOfWork, int aProjectId, EntityForSmart anEntity, int aChangedFieldId)
		{
			if (anEntity is RoomType roomType && TriggerFieldIds.Contains(aChangedFieldId))
			{
				var generalSettings = aUnitOfWork.GetGeneralSettingsForProject(aProjectId);
				ExecuteForSingleRoomType(roomType, generalSettings);
			}
		}

		private void ExecuteForSingleRoomType(RoomType aRoomType, GeneralSettings aGeneralSettings)
		{
			// Stays 0 when the guard below fails, so an external temperature of 19.5 or above
			// zeroes the indicator.
			double wskaznikPowMocyOgrzDlaTypuPomieszczenia = 0;
			double obliczonaWartoscZewTemp = aGeneralSettings.TExternal.Value;
			double roznicaPomiedzyTemp = 20 - obliczonaWartoscZewTemp;
			if (roznicaPomiedzyTemp > 0.5) // zabezpieczenie przed dzieleniem przez zero
			{
				var wspolczarmCieplChB = aGeneralSettings.HeatLossCoef.Value;
				var defTemperatura = aRoomType.DefaultTemperature;
				// Example: HeatLossCoef 40, TExternal -20 and DefaultTemperature 24 give 40 * 44 /
				// 40 = 44; a type at 20 simply gets HeatLossCoef.
				wskaznikPowMocyOgrzDlaTypuPomieszczenia = wspolczarmCieplChB * (defTemperatura - obliczonaWartoscZewTemp) /
				                                          roznicaPomiedzyTemp;
			}

			// Written unconditionally, overwriting any previous value on the room type.
			aRoomType.WskPowMocyOgrz.Value = wskaznikPowMocyOgrzDlaTypuPomieszczenia;
		}
	}
}
