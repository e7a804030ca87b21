/*
 * Holds one expected step of a functional test: the protocol event to match, the voltage checks
 * tied to it, the message that was matched (validatedMsg) and the PDTestResult that reports it.
 * Tests build a list of these, hand it to VerifyTestCase, and read validatedMsg and objTestResult
 * back afterwards.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using System.Windows.Forms;
using SelvaDex;
using USB_PDModule;


namespace USB_PDModule.FunctionalTestCases
{
    class ValidationParameters
    {
        /// <summary>
        /// Voltage checks come either as this list or as the single m_VoltParam; each constructor
        /// fills at most one of the two.
        /// </summary>
        public List<VoltageParameters> m_LstVoltParam = null;

        public VoltageParameters m_VoltParam = null;

        public ProtocolParameters m_ProtocolParam = null;

        /// <summary>
        /// Stays null until set from outside; tests read null as the step not being found.
        /// </summary>
        public PDMessage validatedMsg = null;

        public PDTestResult objTestResult = null;

        /// <summary>
        /// Copied from the bIstesterMsg argument; the protocol-only constructor passes false.
        /// </summary>
        public bool bIsTstrMsg;
        public string m_StrTestStepNum = "";
        public int m_TstStepInd = -1;
        public string m_StrTestCaseName = "";

        public ValidationParameters(ProtocolParameters objProParam, List<VoltageParameters> objVoltparam, bool bIstesterMsg, string tstStepNum = "", int iStepIndex = -1, string strTstname = "")
        {
            m_LstVoltParam = objVoltparam;
            m_ProtocolParam = objProParam;
            bIsTstrMsg = bIstesterMsg;
            // Each protocol-based entry gets a new result at FunctionalHelper's static
            // tstValPriority.
            objTestResult = new PDTestResult(FunctionalHelper.tstValPriority);
            m_StrTestStepNum = tstStepNum;
            m_TstStepInd = iStepIndex;

            m_StrTestCaseName = strTstname;

            // Must come after the assignments above, because the name is built from them.
            TestResultConstruction();
        }


        public ValidationParameters(ProtocolParameters objProParam, VoltageParameters objVoltparam, bool bIstesterMsg, string tstStepNum = "", int iStepIndex = -1, string strTstname = "")
        {

            m_VoltParam = objVoltparam;
            m_ProtocolParam = objProParam;
            bIsTstrMsg = bIstesterMsg;
            objTestResult = new PDTestResult(FunctionalHelper.tstValPriority);
            m_StrTestStepNum = tstStepNum;
            m_TstStepInd = iStepIndex;

            m_StrTestCaseName = strTstname;

            TestResultConstruction();

        }

        /// <summary>
        /// A protocol event of the UUT with no voltage check.
        /// </summary>
        public ValidationParameters(ProtocolParameters objProParam, string tstStepNum, int iStepIndex = -1, string strTstname = "")
            : this(objProParam, (VoltageParameters)null, false, tstStepNum, iStepIndex, strTstname)
        {
        }

        /// <summary>
        /// Wraps an existing result and keeps its name, with the step number put in front;
        /// m_ProtocolParam gets an empty ProtocolParameters instead of staying null.
        /// </summary>
        public ValidationParameters(PDTestResult objTstRes, string tstStepNum = "", int iStepIndex = -1, string strTstname = "")
        {
            objTestResult = objTstRes;
            m_StrTestStepNum = tstStepNum;
            m_TstStepInd = iStepIndex;
            m_StrTestCaseName = strTstname;
            m_ProtocolParam = new ProtocolParameters();


            TestNameConstruction();
        }


        /// <summary>
        /// TestResultConstruction
        /// </summary>
        public void TestResultConstruction()
        {
            try
            {
                // For example, "Step - 1" and an FSM entry give "Step - 1: " followed by the
                // previous and present state names joined by " -> "; other message types use their
                // own declared name, and a non-empty m_StrTestCaseName replaces both.
                objTestResult.TestName = m_StrTestStepNum + ": ";

                if (m_StrTestCaseName == "")
                {

                    if (m_ProtocolParam.m_msgType == MsgType.FSM)
                        objTestResult.TestName += m_ProtocolParam.m_FSMPrevious.DeclaredName() + " -> " + m_ProtocolParam.m_FSMPresent.DeclaredName();
                    else
                        objTestResult.TestName += m_ProtocolParam.m_msgType.DeclaredName();
                }
                else
                {

                    objTestResult.TestName += m_StrTestCaseName;
                }
                // A secondary message type other than NONE_VAL is appended after " - ".
                if (m_ProtocolParam.m_SecMsgType != MsgTypeSec.NONE_VAL)
                    objTestResult.TestName += " - " + m_ProtocolParam.m_SecMsgType.DeclaredName();

            }
            catch (Exception ex)
            {
                // Naming errors are logged and swallowed, which leaves whatever name was built so
                // far.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOG, "CCPacket structure -> TestDetailsConstruction" + ex);
            }
        }
        private void TestNameConstruction()
        {
            // With an empty step number this gives a name that starts with " : ".
            objTestResult.TestName = m_StrTestStepNum + " : " + objTestResult.TestName;
        }
    }


}
