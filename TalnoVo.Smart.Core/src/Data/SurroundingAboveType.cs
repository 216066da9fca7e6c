/*
 * Two kinds of surrounding above a storey, with values starting at 1.
 */
namespace TalnoVo.Smart.Core.Data
{
	public enum SurroundingAboveType
	{
		Other_storey = 1,
		Outside_air = 2
	}
}
