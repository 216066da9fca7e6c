/*
 * Computes a room's required heat output as an indicator times its area, with the indicator scaled
 * by the room temperature relative to the external temperature. With a room type, the type's
 * WskPowMocyOgrz and DefaultTemperature are used; without one, the general HeatLossCoef and a
 * reference of 20 are used. The peripheral-level correction applies unless the storey has other
 * storeys both below and above. The result always lands in ReqHeatOutput.ValueAuto and is copied
 * to Value only when IsAuto is set.
 */
using System.Collections.Generic;
using System.Linq;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;

namespace TalnoVo.Smart.Core.DataPropagation
{
	[Preserve]
	public class RoomReqHeatOutputCalculatorAction : IDataPropagator
	{
		private HashSet<int> _triggerFieldIds;

		PropagatorExecutionOrder IDataPropagator.ExecutionOrder => PropagatorExecutionOrder.RoomReqHeatOutputCalculator;

		public HashSet<int> TriggerFieldIds => _triggerFieldIds ?? (
																   _triggerFieldIds = new HashSet<int>
																					  {
																						  (int) DataFieldId.RoomReqHeatOutputAuto,
																						  (int) DataFieldId.RoomReqHeatOutputChange,
																						  (int) DataFieldId.RoomTypeId,
																						  (int) DataFieldId.AdditionalHeatLosses,
																						  (int) DataFieldId.OtherHeatLosses,
																						  (int) DataFieldId.RoomTemperatureAuto,
																						  (int) DataFieldId.RoomTemperatureIsAuto,
																						  (int) DataFieldId.DefaultTemperature,
																						  (int) DataFieldId.RoomArea,
																					  });

		public void ExecuteForAll(UnitOfWorkForSmart aUnitOfWork, int aProjectId)
		{
			var generalSettings = aUnitOfWork.GetGeneralSettingsForProject(aProjectId);

			foreach (var storey in aUnitOfWork.GetAllStoreysForProject(aProjectId))
			{
				foreach (var room in aUnitOfWork.GetAllRoomsForStorey(storey.Id))
				{
					// The room type is looked up for every room; when none comes back, the
					// general-settings formula is used.
					var roomType = DataManager.GetBufferedRoomTypesForRoom(aUnitOfWork, aProjectId, room.RoomTypeId);
					CalculateForSingleRoom(generalSettings, storey, room, roomType);
				}
			}
		}

		public void ExecuteForSingle(UnitOfWorkForSmart aUnitOfWork, int aProjectId, EntityForSmart anEntity, int aChangedFieldId)
		{
			// Rooms with a project or storey id of 0 are skipped, since the storey is needed for
			// the correction.
			if (anEntity is Room room && TriggerFieldIds.Contains(aChangedFieldId) && aProjectId != 0 && room.StoreyId != 0)
			{
				var generalSettings = aUnitOfWork.GetGeneralSettingsForProject(aProjectId);
				var storey = aUnitOfWork.GetStoreyById(room.StoreyId);
				var roomType = DataManager.GetBufferedRoomTypesForRoom(aUnitOfWork, aProjectId, room.RoomTypeId);

				CalculateForSingleRoom(generalSettings, storey, room, roomType);
			}
		}

		private static void CalculateForSingleRoom(GeneralSettings aGeneralSettings, Storey aStorey, Room aRoom, RoomType aRoomType)
		{
			var wskaznikPowMocyOgrzDlaTypuPomieszczenia = aRoomType == null
				                                              ? CalculateWskPowMocyOgrzDlaBrakDefinicji(aRoom, aGeneralSettings, aStorey)
				                                              : CalculateWskPowMocyOgrz(aRoom, aRoomType, aGeneralSettings, aStorey);

			//wskaznik pow mocy ogrzewczej dla pomieszczenia (czyli iloczyn wskaznika z typu pomieszczenia i powierzchni)
			var reqHeatOutputValueAuto = wskaznikPowMocyOgrzDlaTypuPomieszczenia * aRoom.Area.Value;
			// Stored regardless of IsAuto, so the computed value stays available beside a manual
			// one.
			aRoom.ReqHeatOutput.ValueAuto = reqHeatOutputValueAuto;

			if (aRoom.ReqHeatOutput.IsAuto)
			{
				aRoom.ReqHeatOutput.Value = reqHeatOutputValueAuto;
			}
		}

		private static double CalculateWskPowMocyOgrz(Room aRoom, RoomType aRoomType, GeneralSettings aGeneralSettings, Storey aStorey)
		{
			//wskaznik pow mocy ogrzewczej dla typu pomieszczenia
			double obliczonaWartoscZewTemp = aGeneralSettings.TExternal.Value;
			var defTemperatura = aRoomType.DefaultTemperature;
			var roznicaPomiedzyTemp = defTemperatura - obliczonaWartoscZewTemp;
			// Any difference of 0.5 or less, not just zero, gives an indicator of 0 and so a
			// required output of 0.
			if (roznicaPomiedzyTemp <= 0.5) // zabezpieczenie przed dzieleniem przez zero
			{
				return 0;
			}

			var skorygowanyWskPowMocyOgrz = SkorygujWskaznik(aRoomType.WskPowMocyOgrz.Value, aGeneralSettings, aStorey);
			
			var pomieszczTemp = aRoom.Temperature.Value;
			// Example: TExternal -20, DefaultTemperature 20, room Temperature 24, WskPowMocyOgrz
			// 50 raised 10% to 55. That gives 55 * (24 - -20) / 40 = 60.5, so an area of 15 yields
			// 907.5.
			return skorygowanyWskPowMocyOgrz * (pomieszczTemp - obliczonaWartoscZewTemp) / roznicaPomiedzyTemp;
		}

		private static double CalculateWskPowMocyOgrzDlaBrakDefinicji(Room aRoom, GeneralSettings aGeneralSettings, Storey aStorey)
		{
			double obliczonaWartoscZewTemp = aGeneralSettings.TExternal.Value;
			var pomieszczTemp = aRoom.Temperature.Value;
			// 20 takes the place of the room type's DefaultTemperature.
			var roznicaPomiedzyTemp = 20 - obliczonaWartoscZewTemp;
			if (roznicaPomiedzyTemp <= 0.5) // zabezpieczenie przed dzieleniem przez zero
			{
				return 0;
			}

			var skorygowanyWspolczarmCieplChB = SkorygujWskaznik(aGeneralSettings.HeatLossCoef.Value, aGeneralSettings, aStorey);
			return skorygowanyWspolczarmCieplChB * (pomieszczTemp - obliczonaWartoscZewTemp) / roznicaPomiedzyTemp;
		}

		private static double SkorygujWskaznik(double aWskaznik, GeneralSettings aGeneralSettings, Storey aStorey)
		{
			// The correction applies when either neighbour, below or above, is not another storey.
			if (aStorey.SurroundingUnderType != SurroundingUnderType.Other_storey || aStorey.SurroundingAboveType != SurroundingAboveType.Other_storey)
			{
				// A correction of 10 multiplies the indicator by 1.1; 0 leaves it unchanged.
				aWskaznik *= (1.0 + aGeneralSettings.HeatLossCorrectionForPeripheralLevels.Value / 100.0);
			}

			return aWskaznik;
		}
	}
}
