/*
 * Declares the equalizer side of a signal generator on top of IGenericIO: preshoot and de-emphasis
 * in percent and in dB, output level in volts and in its own unit, offset, data rate, and preset
 * save and load; every member carries RunScriptAttribute(true).
 */
using AppFrameWork;

namespace AppFramworkComponents
{
	public interface IEQSignalGenerator : IGenericIO
	{

		[RunScriptAttribute(true)]
		double GetEQPreShoot();

		[RunScriptAttribute(true)]
		void SetEQPreShoot(double dPreshootInPercent);

		[RunScriptAttribute(true)]
		double GetEQDeEmphasis();
		[RunScriptAttribute(true)]
		void SetEQDeEmphasis(double deEmpinPercent);

		[RunScriptAttribute(true)]
		void FinalizeEQSetting();

		[RunScriptAttribute(true)]
		double GetEQPreShootInDB();

		[RunScriptAttribute(true)]
		void SetEQPreShootInDB(double dPreshootInDB);

		[RunScriptAttribute(true)]
		double GetEQDeEmphasisInDB();

		[RunScriptAttribute(true)]
		void SetEQDeEmphasisInDB(double deEmpinDB);

		[RunScriptAttribute(true)]
		void SetEQOutputLevelInVolt(double dLevel);

		[RunScriptAttribute(true)]
		double GetEQOutputLevelInVolt();

		[RunScriptAttribute(true)]
		void SetEQOutputLevel(double dLevel);

		[RunScriptAttribute(true)]
		double GetEQOutputLevel();

		[RunScriptAttribute(true)]
		void SetEQOffset(double dOffset);

		[RunScriptAttribute(true)]
		double GetEQOffset();

		/// <summary>
		/// Data rate can only be set here; no getter is declared for it.
		/// </summary>
		[RunScriptAttribute(true)]
		void SetEQDataRate(double dDataRate);

		[RunScriptAttribute(true)]
		void LoadEQPreset(string strFile);

		[RunScriptAttribute(true)]
		void SaveEQPreset(string strFile);
	}
}
