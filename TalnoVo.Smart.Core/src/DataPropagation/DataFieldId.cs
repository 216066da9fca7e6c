using TalnoVo.Smart.Core.Data;

namespace TalnoVo.Smart.Core.DataPropagation
{
	/// <summary>
	/// The entity field ids that start the propagators: the ids the entity setters report. The
	/// ids above 2000 name inputs that no entity of this model holds yet.
	/// </summary>
	public enum DataFieldId
	{
		RoomPipeSpacingAuto = Room.FieldIdIsPipeSpacingAuto,
		RoomPipeSpacingChange = GeneralSettings.FieldIdPipeSpacing,
		ManifoldCabinetAuto = Manifold.FieldIdCabinetAuto,
		ManifoldCabinet = GeneralSettings.FieldIdManifoldCabinet,
		ManifoldTypeAuto = Manifold.FieldIdTypeAuto,
		ManifoldType = GeneralSettings.FieldIdManifold,
		CoveringAuto = Room.FieldIdIsCoveringAuto,
		RoomTypeId = Room.FieldIdRoomType,
		RoomCovering = GeneralSettings.FieldIdCovering,
		RoomCoveringResistanceFloorAuto = Room.FieldIdCoveringResistanceFloor,
		RoomReqHeatOutputAuto = Room.FieldIdReqHeatOutput,
		RoomReqHeatOutputChange = GeneralSettings.FieldIdHeatLossCoef,
		RoomTemperatureAuto = Room.FieldIdTemperature,
		RoomTemperatureIsAuto = Room.FieldIdTemperature,
		DefaultTemperature = RoomType.FieldIdDefaultTemperature,
		RoomArea = Room.FieldIdArea,
		AdditionalHeatLosses = 2001,
		OtherHeatLosses = 2002,
		IsWskPowMocyOgrzDocieplenie = 2003,
		WskPowMocyOgrzDocieplenie = 2004
	}
}
