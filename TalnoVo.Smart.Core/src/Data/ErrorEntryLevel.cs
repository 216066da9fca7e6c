/*
 * Severity levels for an error entry, from Error down to Hint.
 */
namespace TalnoVo.Smart.Core.Data
{
	public enum ErrorEntryLevel
	{
		Error,
		Warning,
		Hint
	}
}
