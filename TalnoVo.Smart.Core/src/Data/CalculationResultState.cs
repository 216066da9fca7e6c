/*
 * Three states of a stored calculation result: none, out of date, current.
 */
namespace TalnoVo.Smart.Core.Data
{
	public enum CalculationResultState
	{
		NotCalculated,
		OutOfDate,
		UpToDate
	}
}
