/*
 * Contract that supplies integer ids for new objects, one per call.
 */
namespace TalnoVo.Smart.Core.Data
{
	public interface IObjectIdProvider
	{
		int GetNextId();
	}
}
