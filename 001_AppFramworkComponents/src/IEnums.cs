/*
 * Edge, acquisition-mode and coupling enumerations; their values count from zero in declared
 * order.
 */
namespace AppFramworkComponents
{
	public enum EdgeType
	{
		NO_EDGE,
		RISING,
		FALLING,
		BOTH
	};
	public enum AcqMode
	{
		SAMPLE_RTIME,
		PEAK_DETECT,
		HIGH_RES
	};
	public enum Coupling
	{
		DC50,
		GND,
		DC1M,
		AC1M
	}
}
