/*
 * Contract for a mobile result: its result info and a success flag.
 */
namespace TalnoVo.Smart.Core
{
	public interface IMobileAppResult
	{
		MobileAppCalcResultInfo ResultInfo { get; set; }
		bool Succeed { get; }
	}
}
