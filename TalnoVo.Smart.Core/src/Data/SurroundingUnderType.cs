/*
 * Kinds of surrounding below a storey, used to pick the temperature below a room.
 */
namespace TalnoVo.Smart.Core.Data
{
	public enum SurroundingUnderType
	{
		Ground = 1,
		Other_storey = 2,
		Outside_air = 3
	}
}
