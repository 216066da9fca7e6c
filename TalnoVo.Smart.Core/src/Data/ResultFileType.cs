/*
 * Result file kinds; stored result part 0 maps to Materials, part 1 to Parameters.
 */
namespace TalnoVo.Smart.Core.Data
{
	public enum ResultFileType
	{
		Materials,
		Parameters
	}
}
