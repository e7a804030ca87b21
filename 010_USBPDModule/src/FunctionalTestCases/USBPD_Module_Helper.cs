/*
 * Holds the operator dialog labelled to suspend the PUT link, together with the protocol criteria
 * type used when building validation stages. The dialog writes Pass, or Fail with a reason, into
 * the result object given to its constructor and then closes itself. Callers read the verdict from
 * that object after the dialog closes. ProtocolParameters only stores the message type,
 * state-machine pair, time window and secondary-message settings it is given.
 */
using System;
using System.Windows.Forms;
using SelvaDex;

namespace USB_PDModule.FunctionalTestCases
{
    class USB_HighSpeedEnumerationData
    {
        public USB_HighSpeedEnumerationData()
        {
        }
    }
    public partial class Cv_Tool_Interface : Form
    {
        TestCaseHelper.PDTestResult objTestResult = null;
        /// <summary>
        /// InitializeComponent must run before Update_UI, which sets the panel's image. The result
        /// object is stored last, and a null one surfaces only as a logged exception when a button
        /// is clicked.
        /// </summary>
        public Cv_Tool_Interface(TestCaseHelper.PDTestResult tstObj)
        {
            InitializeComponent();
            Update_UI();
            objTestResult = tstObj;
        }
        void Update_UI()
        {
            try
            {
                pnlSetupImg.BackgroundImageLayout = ImageLayout.Zoom;
                pnlSetupImg.BackgroundImage = Properties.Resources.CVToolInteraction_Instruction;
            }
            catch (Exception ex) { AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "Update_High_SpeedLine_Status-> Update_UI " + ex);
            }
        }

        private void btnYes_Click(object sender, EventArgs e)
        {
            try
            {
                objTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
            }
            catch (Exception ex) { AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "Update_High_SpeedLine_Status-> btnYes_Click " + ex);
            }
            // Close is outside the try, so the dialog closes even if updating the result throws.
            Close();
        }

        private void btnNo_Click(object sender, EventArgs e)
        {
            try
            {
                objTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                objTestResult.UpdateTestDesc("Tester fail to suspend high speed line");
            }
            catch (Exception ex) { AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "Update_High_SpeedLine_Status-> btnNo_Click " + ex);
            }
            Close();
        }
    }

    class ProtocolParameters
    {
        public MsgTypeSec m_FSMPresent;
        public MsgTypeSec m_FSMPrevious;
        public MsgTypeSec m_SecMsgType;
        public MsgType m_msgType;
        public double m_dTime_Min_ms;
        public double m_dTime_max_ms;
        public bool m_bValidateSec = false;
        public string ErrorDescription = "";
        /// <summary>
        /// The parameter order puts the previous state before the present one, and the validate
        /// flag before the secondary type. The fields take the values exactly as given.
        /// </summary>
        public ProtocolParameters(MsgType msgTy, MsgTypeSec fsmPrev = MsgTypeSec.NA, MsgTypeSec fsmPres = MsgTypeSec.NA, double dMinDif_ms = -1, double dMaxDif_ms = -1, bool bValidateSecMsgTy = false , MsgTypeSec secMsg = MsgTypeSec.NA)
        {
            m_msgType = msgTy;
            m_FSMPrevious = fsmPrev;
            m_FSMPresent = fsmPres;
            m_dTime_Min_ms = dMinDif_ms;
            m_dTime_max_ms = dMaxDif_ms;
            m_SecMsgType = secMsg;
            m_bValidateSec = bValidateSecMsgTy;
        }
        /// <summary>
        /// The first message whose secondary type is secCond1 is the one taken; no time limits.
        /// </summary>
        public ProtocolParameters(MsgType msgTy, MsgTypeSec fsmPrev, MsgTypeSec fsmPres, bool isFirstMsgPerCondition, MsgTypeSec secCond1)
            : this(msgTy, fsmPrev, fsmPres, -1, -1, isFirstMsgPerCondition, secCond1)
        {
        }
        /// <summary>
        /// Leaves m_bValidateSec false and ErrorDescription empty from their initializers, and sets
        /// both times to -1.
        /// </summary>
        public ProtocolParameters()
        {
            m_FSMPresent = MsgTypeSec.NA;
            m_FSMPrevious = MsgTypeSec.NA;
            m_SecMsgType = MsgTypeSec.NA;
            m_msgType = MsgType.NA;
            m_dTime_Min_ms = -1;
            m_dTime_max_ms = -1;
        }
    }
}
