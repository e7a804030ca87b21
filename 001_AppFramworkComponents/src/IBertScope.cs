using AppFrameWork;

namespace AppFramworkComponents
{
	#region RxCal Device Interface
	/// <summary>
	/// Receiver calibration source: jitter, amplitude, equalisation and pattern control.
	/// </summary>
	public interface IBertScope : IGenericIO
	{
		#region CONFIGURATION APIS
		/// <summary>
		/// This function load the pattern file to Error Injection.
		/// </summary>
		/// <param name="strFile"> pattern file name must be provided.</param>
		[RunScriptAttribute(true)]
		void LoadPatternFile(string strFile);
		/// <summary>
		/// This function insert and load the GPIB command to Error Injection.
		/// </summary>
		/// <param name="strFile"> GPIB file name must be provided.</param>
		[RunScriptAttribute(true)]
		void LoadGPIBCommandFromFile(string strFile);
		/// <summary>
		///Queries the status of D.U.T
		/// </summary>
		/// <returns>Returns the D.U.T status</returns>
		string QueryStatus();

		/// <summary>
		/// Sets the SJ frequency in Hz between the range min to max frequencies supported
		/// by Device
		/// </summary>
		/// <param name="dSjFrequency">SJ frequency in Hz</param>
		[RxCalParam("SjFrequency", "SJ Frequency", "Hz", "Set")]
		[RunScriptAttribute(true)]
		void SetSjFrequency(double dSjFrequency);

		/// <summary>
		/// Sets the SJ2 frequency in Hz between the range min to max frequencies supported
		/// by Device
		/// </summary>
		/// <param name="dSjFrequency">SJ2 frequency in Hz</param>
		[RxCalParam("Sj2Frequency", "SJ2 Frequency", "Hz", "Set")]
		[RunScriptAttribute(true)]
		void SetSj2Frequency( double dSjFrequency );

		/// <summary>
		/// Gets the SJ frequency in Hz between the range min to max frequencies supported
		/// by Device
		/// </summary>
		/// <returns>Returns SJ frequency in Hz</returns>
		[RxCalParam("SjFrequency", "SJ Frequency", "Hz", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentSjFrequency();

		/// <summary>
		/// Sets the LFSJ frequency in Hz between the range min to max frequencies supported
		/// by Device
		/// </summary>
		/// <param name="dSjFrequency">LFSJ frequency in Hz</param>
		[RxCalParam("LFSjFrequency", "LFSJ Frequency", "Hz", "Set")]
		[RunScriptAttribute(true)]
		void SetPMSjFrequency(double dSjFrequency);

		/// <summary>
		/// Gets the LFSJ frequency in Hz between the range min to max frequencies supported
		/// by Device
		/// </summary>
		/// <returns>Returns LFSJ frequency in Hz</returns>
		[RxCalParam("LFSjFrequency", "LFSJ Frequency", "Hz", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentPMSjFrequency();

		/// <summary>
		/// Sets the LFSJ in terms of UI
		/// </summary>
		/// <param name="dSjUI">LFSJ in UI</param>
		[RxCalParam( "LFSj", "LFSJ", "UI", "Set" )]
		[RunScriptAttribute( true )]
		void SetPMSj(double dSjUI);

		/// <summary>
		/// Gets the LFSJ in terms of UI
		/// </summary>
		/// <returns>Returns the LFSJ in UI</returns>
		[RxCalParam("LFSj", "LFSJ", "UI", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentPMSj();


		/// <summary>
		/// Sets the SJ in terms of percent
		/// </summary>
		/// <param name="dSj">SJ percent value</param>
		[RxCalParam("Sj", "SJ(%)", "%", "Set")]
		[RunScriptAttribute(true)]
		void SetSj(double dSj);
			
		/// <summary>
		/// Gets the SJ in terms of percent
		/// </summary>
		/// <returns>Returns the SJ percent value</returns>
		[RxCalParam("Sj", "SJ(%)", "%", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentSj();

		/// <summary>
		/// Sets the SJ in terms of UI
		/// </summary>
		/// <param name="dSj">SJ value in UI</param>
		[RxCalParam( "SjInUI", "SJ(UI)", "UI", "Set" )]
		[RunScriptAttribute(true)]
		void SetSjInUI(double dSj);

		/// <summary>
		/// Gets the SJ in terms of UI
		/// </summary>
		/// <returns>Returns SJ UI value</returns>
		[RxCalParam("SjInUI", "SJ(UI)", "UI", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentSjInUI();

		/// <summary>
		/// Sets the SJ2 in terms of percent
		/// </summary>
		/// <param name="dSj">SJ2 value in percent</param>
		[RxCalParam( "Sj2", "SJ2(%)", "%", "Set" )]
		[RunScriptAttribute(true)]
		void SetSj2(double dSj);

		/// <summary>
		/// Gets the SJ2 in terms of percent
		/// </summary>
		/// <returns>Returns the SJ2 in percent</returns>
		[RxCalParam("Sj2", "SJ2(%)", "%", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentSj2();

		/// <summary>
		/// Sets the SJ2 in terms of UI
		/// </summary>
		/// <param name="dSj">SJ2 value in UI</param>
		[RxCalParam( "Sj2InUI", "SJ2(UI)", "UI", "Set" )]
		[RunScriptAttribute( true )]
		void SetSj2InUI( double dSj );

		/// <summary>
		/// Gets the SJ2 in terms of UI
		/// </summary>
		/// <returns>Returns SJ2 value in UI</returns>
		[RxCalParam( "Sj2InUI", "SJ2(UI)", "UI", "Get" )]
		[RunScriptAttribute( true )]
		double GetCurrentSj2InUI();

		/// <summary>
		/// Sets the RJ in terms of percent
		/// </summary>
		/// <param name="dRj">RJ value in percent</param>
		[RxCalParam("Rj", "Rj", "%", "Set")]
		[RunScriptAttribute(true)]
		void SetRj(double dRj);

		/// <summary>
		/// Gets the RJ in terms of percent
		/// </summary>
		/// <returns>Returns RJ value in percent</returns>
		[RxCalParam("Rj", "Rj", "%", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentRj();

		/// <summary>
		/// Sets the RJ in terms of UI
		/// </summary>
		/// <param name="dRj">RJ value in UI</param>
		[RxCalParam("RjInUI", "Rj(UI)", "UI", "Set")]
		[RunScriptAttribute(true)]
		void SetRjInUI(double dRj);

		/// <summary>
		/// Gets the RJ in terms of UI
		/// </summary>
		/// <returns></returns>
		[RxCalParam("RjInUI", "Rj(UI)", "UI", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentRjInUI();

		/// <summary>
		/// Sets the Ext Sj to external input
		/// </summary>
		/// <param name="dSj">Value to be set</param>
		[RxCalParam("ExtSj", "Ext Sj", "", "Set")]
		[RunScriptAttribute(true)]
		void SetExtSj(double dSj);

		/// <summary>
		/// Gets the current value of Ext Sj
		/// </summary>
		/// <returns>Returns Sj value</returns>
		[RxCalParam("ExtSj", "Ext Sj", "", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentExtSj();

		/// <summary>
		/// Sets the Sj Interference Frequency
		/// </summary>
		/// <param name="dFrequency">Frequency to be set</param>
		[RxCalParam("SjInterferenceFreq", "Sj Interference Frequency", "", "Set")]
		[RunScriptAttribute(true)]
		void SetSjInterferenceFrequency(double dFrequency);

		/// <summary>
		/// Sets the Sj Interference
		/// </summary>
		/// <param name="dInterference">Interference</param>
		[RxCalParam("SjInterference", "Sj Interference", "", "Set")]
		[RunScriptAttribute(true)]
		void SetSjInterference(double dInterference);

		/// <summary>
		/// Gets the current Sj interference value
		/// </summary>
		/// <returns>Returns interference value</returns>
		[RxCalParam("SjInterference", "Sj Interference", "", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentSjInterference();

		/// <summary>
		/// Sets the Output Level between 0.3Vpp to 2Vpp
		/// </summary>
		/// <param name="dLevel">Output level</param>
		[RxCalParam("Amplitude", "Amplitude", "mV", "Set")]
		[RunScriptAttribute(true)]
		void SetOutputLevel(double dLevel);
		/// <summary>
		/// Gets the current Output Level in Volts
		/// </summary>
		/// <returns>Returns the Amplitude(Vpp)</returns>
		[RxCalParam("Amplitude", "Amplitude", "mV", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentOutputLevel();
		/// <summary>
		/// Set the Amplitude Output in V
		/// </summary>
		/// <param name="dLevel">Amplitude</param>
		[RxCalParam("AmplitudeInV", "Amplitude", "V", "Set")]
		[RunScriptAttribute(true)]
		void SetOutputLevelInVolt(double dLevel);

		/// <summary>
		/// Gets current Amplitude Output in Volt 
		/// </summary>
		/// <returns></returns>
		[RxCalParam("AmplitudeInV", "Amplitude", "V", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentOutputLevelInVolt();
		/// <summary>
		/// Sets the clock output level between 0.3Vpp to 2Vpp
		/// </summary>
		/// <param name="dLevel">Output level</param>
		[RxCalParam("ClockAmplitude", "Clock Amplitude", "mV", "Set")]
		[RunScriptAttribute(true)]
		void SetClockOutputLevel(double dLevel);

		/// <summary>
		/// Gets the current value of clock output level in Vpp
		/// </summary>
		/// <returns>Returns output level</returns>
		[RxCalParam("ClockAmplitude", "Clock Amplitude", "mV", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentClockOutputLevel();

		/// <summary>
		/// Sets the Data rate of D.U.T
		/// </summary>
		/// <param name="dDataRate">Data rate in bits per second</param>
		[RxCalParam("DataRate", "Data Rate", "b/s", "Set")]
		[RunScriptAttribute(true)]
		void SetDataRate(double dDataRate);

		/// <summary>
		/// Gets the current data rate in bits per seconds
		/// </summary>
		/// <returns>Current data rate of the D.U.T</returns>
		[RxCalParam("DataRate", "Data Rate", "b/s", "Get")]
		[RunScriptAttribute(true)]
		double GetDataRate();

		/// <summary>
		/// Sets the PPM value between -5000PPM to 5000PPM
		/// </summary>
		/// <param name="dPPM">PPM value to be set in Parts per Million</param>
		[RunScriptAttribute(true)]
		void SetPPM(double dPPM);

		/// <summary>
		/// Sets the Common Mode Offset between -1.25V to 1.25V in steps of 1mV
		/// </summary>
		/// <param name="dOffset">Offset value</param>
		[RxCalParam("Offset", "Offset", "mV", "Set")]
		[RunScriptAttribute(true)]
		void SetCommonModeOffset(double dOffset);

		/// <summary>
		/// Gets the current Common Mode Offset
		/// </summary>
		/// <returns>Returns the offset</returns>
		[RxCalParam("Offset", "Offset", "mV", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentCommonModeOffset();

		/// <summary>
		/// Apply final settings to the device
		/// </summary>
		[RunScriptAttribute(true)]
		void FinalizeSetting();

		/// <summary>
		/// Enable/Disable SSC function
		/// </summary>
		/// <param name="bEnable">Value to be set either true or false</param>
		[RunScriptAttribute(true)]
		void EnableSSC(bool bEnable);

		/// <summary>
		/// Sets the SSC frequency
		/// </summary>
		/// <param name="dFrequency">Value to be set</param>
		[RunScriptAttribute(true)]
		void SetSSCFrequency(double dFrequency);

		/// <summary>
		/// Set the SSC deviation - value between 100PPM to 2000PPM
		/// </summary>
		/// <param name="dPPM">Value in parts per million</param>
		[RunScriptAttribute(true)]
		void SetSSCDeviation(double dPPM);

		/// <summary>
		/// Sets the SSC shape
		/// </summary>
		/// <param name="strShape">SSC shape</param>
		[RunScriptAttribute(true)]
		void SetSSCShape(string strShape);

		/// <summary>
		/// Saves the current configuration setting of device to a file
		/// </summary>
		/// <param name="strFile">File name to be provided</param>
		[RunScriptAttribute(true)]
		void SavePreset(string strFile);


		/// <summary>
		/// Loads the configuration file to the D.U.T
		/// </summary>
		/// <param name="strFile">File name</param>
		[RunScriptAttribute(true)]
		void LoadPreset(string strFile);

		/// <summary>
		/// Sets the setting file path
		/// </summary>
		/// <param name="strPath">Path of setting file</param>
		[RunScriptAttribute(true)]
		void SetSavedFilePath(string strPath);

		/// <summary>
		/// Gets the current setting file path
		/// </summary>
		/// <returns>Returns the path of the setting file</returns>
		[RunScriptAttribute(true)]
		string GetSavedFilePath();

		/// <summary>
		/// Sets to default settings
		/// </summary>
		[RunScriptAttribute(true)]
		void DefaultSetup();

		/// <summary>
		/// This function is used to enable error injection.
		/// </summary>
		/// <param name="iErrorCount"> Error count to be inserted.</param>
		[RunScriptAttribute(true)]
		void InjectError(int iErrorCount);

		/// <summary>
		/// Gets the current preshoot value
		/// </summary>
		/// <returns>Returns the pre-shoot value</returns>
		[RxCalParam("Preshoot", "Pre-shoot", "", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentPreShoot();

		/// <summary>
		/// Sets the preshoot value to D.U.T
		/// </summary>
		/// <param name="dPreshootInPercent">Pre-shoot in percentage</param>
		[RxCalParam("Preshoot", "Pre-shoot", "", "Set")]
		[RunScriptAttribute(true)]
		void SetPreShoot(double dPreshootInPercent);
		/// <summary>
		/// Gets the current de-emphasis value of D.U.T
		/// </summary>
		/// <returns></returns>
		[RxCalParam("DeEmphasis", "De-emphasis", "", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentDeEmphasis();
		/// <summary>
		/// Sets the de-emphasis value
		/// </summary>
		/// <param name="deEmpinPercent">De-emphasis value in percentage</param>
		[RxCalParam("DeEmphasis", "De-emphasis", "", "Set")]
		[RunScriptAttribute(true)]
		void SetDeEmphasis(double deEmpinPercent);

		/// <summary>
		/// Gets the current preshoot value in DB
		/// </summary>
		/// <returns>Returns the value of preshoot in DB</returns>
		[RxCalParam("PreshootInDB", "Pre-shoot(dB)", "dB", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentPreShootInDB();

		/// <summary>
		/// Sets the preshoot value in DB
		/// </summary>
		/// <param name="dPreshootInDB">Pre-shoot in DB</param>
		[RxCalParam("PreshootInDB", "Pre-shoot(dB)", "dB", "Set")]
		[RunScriptAttribute(true)]
		void SetPreShootInDB(double dPreshootInDB);
		/// <summary>
		/// Gets the current de-emphasis value in DB
		/// </summary>
		/// <returns>Returns the de-emphasis value in DB</returns>
		[RxCalParam("DeEmphasisInDB", "De-emphasis(dB)", "", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentDeEmphasisInDB();
		/// <summary>
		/// Sets the de-emphasis value in DB
		/// </summary>
		/// <param name="deEmpinInDB">De-emphasis in DB</param>
		[RxCalParam("DeEmphasisInDB", "De-emphasis(dB)", "", "Set")]
		[RunScriptAttribute(true)]
		void SetDeEmphasisInDB(double deEmpinInDB);

		/// <summary>
		/// Sets the clock offset value
		/// </summary>
		/// <param name="dLevel">Offset value to be set</param>
		[RxCalParam("ClockOffset", "ClockOffset", "mV", "Set")]
		[RunScriptAttribute(true)]
		void SetClockCommonModeOffset(double dLevel);

		/// <summary>
		/// Gets the current clock offset value of D.U.T
		/// </summary>
		/// <param name="dLevel">Current clock offset</param>
		/// <returns>Returns the current offset value of clock</returns>
		[RxCalParam("ClockOffset", "ClockOffset", "mV", "Get")]
		[RunScriptAttribute(true)]
		double GetCurrentClockCommonModeOffset(double dLevel);

		/// <summary>
		/// Enable/Disable clock tracking function
		/// </summary>
		/// <param name="bTrack">Value to enable or disable the clock tracking</param>
		[RunScriptAttribute(true)]
		void TrackEDPattern(bool bTrack);
		/// <summary>
		/// Enable/Disable the clock output
		/// </summary>
		/// <param name="bOn">Enable or disable the output</param>
		[RunScriptAttribute(true)]
		void TurnOnClock(bool bOn);
		/// <summary>
		/// Enable/Disable the data output
		/// </summary>
		/// <param name="bOn">Enables or disable the output</param>
		[RunScriptAttribute(true)]
		void TurnOnData(bool bOn);
		#endregion

	}

	#endregion
}
