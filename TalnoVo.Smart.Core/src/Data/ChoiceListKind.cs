/*
 * Choice list kinds with explicit values 1–12; startup import clears each per project.
 */
namespace TalnoVo.Smart.Core.Data
{
	public enum ChoiceListKind
	{
		System = 1,
		Pipe = 2,
		ManifoldType = 3,
		ControlSystem = 4,
		RoomThermostat = 5,
		Covering = 6,
		ManifoldCabinet = 7,
		Screed = 8,
		ManifoldSet = 9,
		ManifoldControlSystem = 10,
		ManifoldRoomThermostat = 11,
		SystemPlate = 12
	}
}
