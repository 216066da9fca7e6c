/*
 * Lifecycle states for an entity: default, new, modified and deleted.
 */
namespace TalnoVo.Smart.Core.Data
{
	public enum EntityState
	{
		Default,
		New,
		Modified,
		Deleted
	}
}
