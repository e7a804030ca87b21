/*
 * Declares error detector controls over IGenericIO: pattern, clock multiplier, reset and clear,
 * alignment and sync checks, error count and BER, run control, attenuation and run time.
 */
using AppFrameWork;

namespace AppFramworkComponents
{
	public interface IErrorDector : IGenericIO
	{
		[RunScriptAttribute(true)]
		void EDLoadPattern(string strPattern);

		[RunScriptAttribute(true)]
		void EDSetClockMultiplier(int i);

		[RunScriptAttribute(true)]
		void EDReset();

		[RunScriptAttribute(true)]
		void EDClearResults();

		/// <summary>
		/// This member, EDDelayCal and both attenuation setters carry no RunScriptAttribute.
		/// </summary>
		int EDGetNumberOfBits();

		void EDDelayCal();

		[RunScriptAttribute(true)]
		bool EDAutoAligh();

		[RunScriptAttribute(true)]
		bool EDIsInSync();

		[RunScriptAttribute(true)]
		int EDGetErrorCount();

		[RunScriptAttribute(true)]
		double EDGetBER();

		[RunScriptAttribute(true)]
		void EDRun(bool bRun);

		void EDAttenuateInDB(double dAttenInDB);

		void EDAttenuateInRatio(double dAttenInRatio);

		[RunScriptAttribute(true)]
		void SetEDRunTime(double dTime);
	}
}
