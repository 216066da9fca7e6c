/*
 * Four kinds of expression default, with implicit values 0 to 3.
 */
namespace TalnoVo.Smart.Core.Data
{
	public enum ExpressionDefaultType
	{
		Area,
		Power,
		Temperature,
		OporCieplnyPowierzchniowy
	}
}
