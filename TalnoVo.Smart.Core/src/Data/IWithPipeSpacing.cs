/*
 * Contract for entities that expose an Id, a pipe spacing and its auto flag.
 */
namespace TalnoVo.Smart.Core.Data
{
	public interface IWithPipeSpacing
	{
		long PipeSpacing { get; set; }
		bool PipeSpacingIsAuto { get; set; }

		int Id { get; }
	}
}
