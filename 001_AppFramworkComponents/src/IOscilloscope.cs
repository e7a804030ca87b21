/*
 * Declares the oscilloscope contract, extending IGenericIO with connection, acquisition, trigger,
 * channel scaling, save and recall, and raw command members. Helper and TriggerHelper hold
 * pluggable objects whose Initialize takes an IOscilloscope, so an implementation can pass itself
 * to them. Most operations report through a bool return. Members tagged RunScript(true) are set
 * apart from untagged ones, and every member with an out or ref parameter is untagged.
 */
namespace AppFramworkComponents
{
    public interface IOscilloscope : IGenericIO
    {
        /// <summary>
        /// Holds an IOscilloscopeHelper, whose Initialize accepts an IOscilloscope.
        /// </summary>
        IOscilloscopeHelper Helper { get; set; }

        IOscilloscopeTriggerHelper TriggerHelper { get; set; }

        string ResourceName { get; set; }

        /// <summary>
        /// This interface gives no setter, so callers can only read the connection state.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Typed as ScopeVendor, which includes UNKNOWN for an unrecognised vendor.
        /// </summary>
        ScopeVendor ScopeVendorInfo { get; set; }

        string GetErrorString();

        string GetName();

        string GetSerialNumber();

        bool Connect();

        bool Disconnect();

        [RunScript(true)]
        bool Run();

        [RunScript(true)]
        bool Stop();

        [RunScript(true)]
        bool RunSingle();

        [RunScript(true)]
        bool RunSingleWithoutWait();

        [RunScript(true)]
        bool AcquireWaveform(int iNoAcquisition);

        [RunScript(true)]
        bool Clear();

        [RunScript(true)]
        bool SetRecordLength(long recLength);

        [RunScript(true)]
        bool SetAcqMode(AcqMode mode);
    
        /// <summary>
        /// The rate comes back through the out parameter, separate from the bool return.
        /// </summary>
        bool GetDataRate(string channel, out double dDataRate);

        /// <summary>
        /// Same as the overload above, with an extra integer multiplyfactor argument.
        /// </summary>
        bool GetDataRate(string channel, int multiplyfactor, out double dDataRate);

        [RunScript(true)]
        long GetRecordLength();

        [RunScript(true)]
        bool SetTriggerPosition(double triggerPos);

        /// <summary>
        /// Takes a bool, while Trigmode further down takes the four-valued TrigMode enum.
        /// </summary>
        [RunScript(true)]
        bool SetTriggerMode(bool isAuto);

        /// <summary>
        /// Only this overload takes a TriggerSlope, and it is untagged, unlike the two-argument
        /// form below.
        /// </summary>
        bool SetTriggerLevel(int iChannel, double dTriggeLevel, TriggerSlope slope);

        [RunScript(true)]
        bool SetTriggerLevel(int iChannel, double dTriggeLevel);

        [RunScript(true)]
        double GetTriggerPosition();

        bool WriteCmd(string command);

        /// <summary>
        /// The response is written into the caller's variable through ref.
        /// </summary>
        bool ReadCmd(ref string response);

        string Query(string strQuery);

        /// <summary>
        /// Vertical scale and offset come in pairs keyed either by an int channel number or by a
        /// channel name string.
        /// </summary>
        [RunScript(true)]
        double GetVerticalScalePerDiv(int channelNo);

        [RunScript(true)]
        void SetVerticalScalePerDiv(int channelNo,double vertScale);

        [RunScript(true)]
        void SetOffset(int channelNo, double dOffset);

        [RunScript(true)]
        double GetOffset(int channelNo);

        [RunScript(true)]
        void SetVerticalScalePerDiv(string strChannel,double verScale);

        [RunScript(true)]
        double GetVerticalScalePerDiv(string strChannel);

        [RunScript(true)]
        void SetOffset(string strChannel, double dOffset);

        [RunScript(true)]
        double GetOffset(string strChannel);

        [RunScript(true)]
        bool Wait();

        [RunScript(true)]
        void AutoSet();

        [RunScript(true)]
        void AutoSet(string channel);

        [RunScript(true)]
        bool SetWavefrom(string channel);

        [RunScript(true)]
        void SwitchOnAllChannel();

        [RunScript(true)]
        void SwitchOffAllChannel();

        [RunScript(true)]
        void SwitchOn(string channel);

        [RunScript(true)]
        void SwitchOff(string channel);

        [RunScript(true)]
        bool GetChannelDisplay(string channel);

        [RunScript(true)]
        bool SaveAllChannel(string absLocation);

        /// <summary>
        /// The saved file name comes back through the out parameter.
        /// </summary>
        bool SaveChannel(string channel, string absLocation, out string savedFileName);

        /// <summary>
        /// The absolute location of the saved file comes back through the out parameter.
        /// </summary>
        bool SaveWaveform(string wfmSource, string absLocation, out string savedFileAbsLocation);

        [RunScript(true)]
        string SaveWaveformFile(string channel, string strFile);

        [RunScript(true)]
        bool SaveSetup(string absLocation);

        [RunScript(true)]
        bool RecallSetup(string absLocation);
		
        [RunScript(true)]
        void DefaultSetup();

        [RunScript(true)]
        double GetSampleRate();

        [RunScript(true)]
        bool SetSampleRate(double sampleRate);

        [RunScript(true)]
        void LoadGPIBCommandFromFile(string strFile);

        /// <summary>
        /// The name is kept as spelled; the matching setter is SetHorizontalScalePerDiv, with
        /// double and string overloads.
        /// </summary>
        double GetHorizondalScalePerDiv();

        [RunScript(true)]
        double GetMeasurement(string strMeasType);

        [RunScript(true)]
        string CaptureScreenshot(string strFileName);

        [RunScript(true)]
        void SetBandwidth(double dBandwidth);

        void AutoScale(string[] channels);

        void SetAutoVerticalScale(string channel);

        [RunScript(true)]
        void SetAutoHorizontalScale(double duration, double dataRate, bool IsSetSampleRate, double dSampleRate);

        void SetAllCursorsMnemonicPositionToCenter();

        void RecallScopeSetup(string filePath);

        void ScopeAutoSet();

        void EdgeTrigger();

        void SetProbeSetting(string channel);

        [RunScript(true)]
        bool SetHorizontalScalePerDiv(double hscale);

        /// <summary>
        /// Takes the scale as a string instead of a double.
        /// </summary>
        [RunScript(true)]
        bool SetHorizontalScalePerDiv(string hscale);

        [RunScript(true)]
        void ForceTrigger();

        [RunScript(true)]
        void Coupling(int ChannelNo, Coupling Cupling);

        /// <summary>
        /// Uses TrigMode, whose members are AUTO, NORM, STOP and SINGLE.
        /// </summary>
        [RunScript(true)]
        void Trigmode(TrigMode mode);

        [RunScript(true)]
        bool Preset();
    }
}
