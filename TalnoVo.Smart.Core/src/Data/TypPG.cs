/*
 * Enumeration TypPG with five members and implicit values 0 to 4.
 */
namespace TalnoVo.Smart.Core.Data
{
	public enum TypPG
	{
		Standardowa,
		OgrzewanePrzylaczami,
		ZOgrTempPowr,
		Wieloobwodowa,
		SlepaBezRur
	}
}
