using AppFrameWork.WebAppModels.Thunderbolt;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AppFrameWork.GetMessageBoxDataModel
{
    public class ShowMessageBox
    {
        /// <summary>
        /// This flag will decide whether the object is valid or not
        /// If false, likely the message box params are not encoded correctly
        /// </summary>
        public bool IsMessageBoxValid;
        /// <summary>
        /// To check whether the index and button clicked are associated with the right message
        /// </summary>
        public int Index;
        /// <summary>
        ///  To check whether the Input and button clicked are associated with the right message
        /// </summary>
        public bool HasInput;
        /// <summary>
        /// held the title of the message box
        /// </summary>
        public string Title;
        /// <summary>
        /// message string
        /// </summary>
        public string Message;
        /// <summary>
        /// To define which all buttons are to be visible
        /// </summary>
        public MessageBoxButtons Buttons;
        /// <summary>
        /// To define which icon will be displayed in the message box
        /// </summary>
        public MessageBoxIcon Icon;
        /// <summary>
        /// Gives the default behavior on the buttons
        /// </summary> 
        public MessageBoxDefaultButton DefaultButton;
        /// <summary>
        /// Name of the image to be displayed in message box. Please ensure there exists a transparent image in the library else default image will be sent.
        /// </summary>
        public string ImageName;

        /// <summary>
        /// Used when there is a need to display a combo box e.g., error ID drop down list which has to be filled displayed in tne message box 
        /// </summary>
        public List<string> ComboBoxEntries;

        /// <summary>
        ///  Boolean value to decine to dispaly the message box with auto acknowledgement timer
        /// </summary>
        public bool ShowTimer;

        /// <summary>
        /// Which Botton Response has to be sent on acknowledment
        /// </summary>
        public ResponseButton DefaultResponseButton;
        /// <summary>
        /// Value in Seconds which has to be appended next to TimerMsg in the message
        /// </summary>
        public int TimerCount;

        /// <summary>
        ///  Set this to true for mandating a prompt pop up to be stopped when launched withh MsgBox parameter overW called popUps (Used in server mode)
        /// </summary>
        public bool MandatePopUp;
        /// <summary>
        /// Extra inputs that go with a Thunderbolt power prompt; null when the message needs none.
        /// </summary>
        public ThunderboltPowerData requiredInputsObj;
        
    }
    /// <summary>
    /// This Class Contains Attribeutes which s used to send spinner related commands from USB to application.
    /// </summary>
    public class Spinner
    {
        /// <summary>
        /// Valid flag to indicate that all data fetched corrsectly and ready to show.
        /// </summary>
        public bool IsSpinnerValid;

        /// <summary>
        /// These two fields are set alongside the spinner data to carry the host's API mode and
        /// state.
        /// </summary>
        public bool IsAppModeAPI;
        public HostState AppState;


        /// <summary>
        /// SPinner Id, will be used to stop the respective spinner
        /// </summary>
        public int SpinnerId = 0; 
        /// <summary>
        /// Spinner Long Description, to be displayed in case of Server Mode
        /// </summary>        
        public string SpinnerDesc = "";
        /// <summary>
        /// Percentage of completion 
        /// </summary>        
        public int Percentage = 0;
    }
}
