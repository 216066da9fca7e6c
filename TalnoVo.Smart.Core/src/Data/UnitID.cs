/*
 * Unit identifiers with explicit integer codes; Undefined is 0, the default value.
 */
namespace TalnoVo.Smart.Core.Data
{
	public enum UnitID
	{
		Undefined = 0,
		MetrDo2 = 10300,
		StopienCelsjusza = 1301,
		WatNaMetrDo2 = 11100,
		Procent = 101,
		Wat = 10100,
		OporCieplnyPowierzchniowyInSI = 11250,
		KiloNewtonNaMetrKwadrat = 13507
	}
}
