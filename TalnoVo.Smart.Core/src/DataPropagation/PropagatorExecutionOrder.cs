namespace TalnoVo.Smart.Core.DataPropagation
{
	/// <summary>
	/// Order in which the propagators run: each one runs after those whose results it reads
	/// (the required heat output reads the room type index, the room temperature and the
	/// temperature below).
	/// </summary>
	public enum PropagatorExecutionOrder
	{
		RoomTypeWskPowMocyOgrzCalculator,
		RoomTemperatureCalculator,
		RoomTBelowCalculator,
		RoomReqHeatOutputCalculator,
		RoomCoveringCalculator,
		RoomPipeSpacingCalculator,
		ManifoldTypeCalculator,
		ManifoldCabinetCalculator
	}
}
