/*
 * Plain data holders passed between the framework and its web front end. They cover configuration
 * codes, product capability with per-port settings, a test-result summary, and the message/reply
 * pair used to prompt the user. Members are public fields or auto-properties, and constructors
 * fill in defaults so a new instance can be used without further setup. WebUIMessage carries
 * message-box style settings built from Windows Forms enum types, along with a
 * ThunderboltPowerData object for inputs the user must supply. WebUIMessageReply brings back the
 * pressed button, typed text, combo selection and possibly a filled-in ThunderboltPowerData.
 */
using AppFrameWork.WebAppModels;
using AppFrameWork.WebAppModels.Thunderbolt;
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows.Forms;

namespace AppFrameWork
{
    public class C2ConfigurationModel
    {
        public C2ConfigurationModel()
        {
            // Every setting starts at code 0, so a fresh model selects the first option of each
            // setting.
            PortType = 0;
            ControllerMode = 0;
            CableType = 0;
            PDSpecType = 0;
            AppMode = 0;
            CableEmulation = 0;
            RpLevel = 0;
            FixtureSelection = 0;
        }
        public int PortType;
        public int ControllerMode;
        public int CableType;
        public int PDSpecType;
        public int AppMode;
        public int CableEmulation;
        public int RpLevel;
        public int FixtureSelection;
    }
    public class ProductCapabilityModel
    {
        public ProductCapabilityModel()
        {
            VifFileName = "Load XML VIF File";
            ExecutionMode = AppExecutionMode.InformationalMode;
            RerenderRandomNum = 0;
            // Seeds the dictionary with exactly the keys "PortA" and "PortB", each with default
            // PortModel values, so lookups by those keys succeed on a new instance.
            Ports = new Dictionary<string, PortModel> { { "PortA", new PortModel() }, { "PortB", new PortModel() } };
        }
        public string VifFileName;
        public AppExecutionMode ExecutionMode;
        public int RerenderRandomNum;
        public Dictionary<string, PortModel> Ports;
    }
    public class PortModel
    {
        public PortModel()
        {
            Port = "";
            DutType = "Provider Only";
            CableType = "BRIVATRA-SPL Test Cable 1";
            PortLable = "";
            StateMachineType = "";
        }
        public string Port;
        public string DutType;
        public string CableType;
        public string PortLable;
        public string StateMachineType;
    }
    public class TestResultSummaryModel
    {
        public TestResultSummaryModel()
        {
            PassCount = 0;
            FailCount = 0;
            OtherCount = 0;
            TotalTestCaseCount = 0;
            RepeatLoop = "";
            ExPortNumber = PortNumber.NONE;
        }
        public int PassCount;
        public int FailCount;
        /// <summary>
        /// IncompleteCount is not set in the constructor and keeps the int default of 0 until
        /// AddTestResultsCount assigns it.
        /// </summary>
        public int IncompleteCount;
        public int OtherCount;
        public int TotalTestCaseCount;
        public string RepeatLoop;
        public PortNumber ExPortNumber;
        /// <summary>
        /// Overwrites the four counts rather than adding to them: calling it with (3, 1, 0, 2) and
        /// then (1, 0, 0, 0) leaves PassCount at 1, not 4. TotalTestCaseCount is left untouched
        /// here.
        /// </summary>
        public void AddTestResultsCount(int pass, int fail, int other, int incomplete)
        {
            PassCount = pass;
            FailCount = fail;
            OtherCount = other;
            IncompleteCount = incomplete;
        }
        public void UpdateExPortNumber(PortNumber num)
        {
            ExPortNumber = num;
        }
    }
    public class WebUIMessage
    {
        public int SpinnerId = 0;
        public string SpinnerDesc = string.Empty;
        public int Index;
        public bool HasInput;
        public bool IsValid;
        public string Title;
        public string Message;
        public MessageBoxButtons Buttons;
        public MessageBoxIcon Icon;
        public MessageBoxDefaultButton DefaultButton;
        public string ImageName;
        public List<string> ComboBoxEntries;
        public bool ShowTimer;
        public ResponseButton DefaultResponseButton;
        public int TimerCount;
        public bool MandatePopUp;
        public bool IsAppModeAPI;
        public string HyperLinkURL;
        public string HyperLinkText;
        public HostState AppState;
        public WebUIMessage()
        {
            // Created here so a message always carries a ThunderboltPowerData with its four
            // voltage entries, even when no input is requested.
            requiredInputsObj = new ThunderboltPowerData();
        }
        public ThunderboltPowerData requiredInputsObj;
    }

    public class WebUIMessageReply
    {
        public bool HasResponse = false;
        public ResponseButton ResponseButton;
        public string UserTextBoxInput;
        public string SelectedComboBoxValue;
        /// <summary>
        /// No initializer, so this stays null unless the sender of the reply assigns it.
        /// </summary>
        public ThunderboltPowerData requiredInputsObj { get; set; }
    }
}
