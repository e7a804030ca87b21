/*
 * Declares the clock recovery controls a device class must provide on top of the IGenericIO
 * command channel: loop bandwidth, data rate, divider, lock range and peaking, main and sub clock
 * outputs, setup files, and finding, opening, closing and resetting devices.
 */
using AppFrameWork;

namespace AppFramworkComponents
{
	public interface IClockRecovery: IGenericIO
	{
		[RunScriptAttribute(true)]
		void CRSetClockRecoveryLoopBandwidth(double LoopBandwidth);

		[RunScriptAttribute(true)]
		double CRGetClockRecoveryLoopBandwidth();

		[RunScriptAttribute(true)]
		void CRSetClockRecoveryRate(double dDataRate);

		[RunScriptAttribute(true)]
		double CRGetClockRecoveryRate();
		[RunScriptAttribute(true)]
		void CRSetClockDivider(int iDivider);
		[RunScriptAttribute(true)]
		double CRGetClockDivider();

		/// <summary>
		/// This member and every one after it lack RunScriptAttribute, unlike the bandwidth, rate
		/// and divider members above.
		/// </summary>
		void CRSetClockLockRange(double dRange);

		double CRGetClockLockRange();

		void CRSetClockLockPeaking(double dRange);

		double CRGetClockLockPeaking();

		void CREnableClockOutput(bool bEnable);

		void CRSetClockOutputAmplitude(double dAmplitude);

		double CRGetClockOutputAmplitude();

		void CRSetClockOutputOffset(double dOffset);

		double CRGetClockOutputOffset();

		void CRSetSubClockOutputAmplitude(double dOffset);
		double CRGetSubClockOutputAmplitude();
		void CRSetSubClockDivider(int iDivider);

		void CREnableSubClockOutput(bool bEnable);

		int CRGetSubClockDivider();

		void CRSaveSetup(string strFileName);

		void CRLoadSetup(string strFileName);

		int CRGetDeviceCount();

		void CRCloseDevice();
		void CRResetDevice();
		/// <summary>
		/// Two overloads: one opens without naming a device, the other opens a device given its
		/// name.
		/// </summary>
		void CROpenDevice();
		void CROpenDevice(string strDeviceName);

		string[] CRGetDeviceNames();
	}
}
