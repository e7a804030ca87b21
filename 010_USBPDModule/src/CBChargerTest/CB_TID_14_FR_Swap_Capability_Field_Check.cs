/*
 * Verifies that the DUT reports the same sink capabilities with the external power connector on
 * and then off. Configure requires the FR_Swap board flag, switches external power on and
 * negotiates a contract whose Type-C current depends on the DUT type. Validate queries
 * Get_Sink_Cap before and after switching power off, each through ValidateSinkCapMessage, which
 * adds its own result entry and returns the DUT's Sink_Capabilities or null. ValidateSinkCapFields
 * then compares the two replies PDO by PDO via ValidateFields.
 */
using AppFrameWork;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static SelvaDex.VIFComplexType;

namespace USB_PDModule.CBChargerTest
{
    internal class CB_TID_14_FR_Swap_Capability_Field_Check : CBChargerTests
    {
        public CB_TID_14_FR_Swap_Capability_Field_Check(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objHelper)
            : base(objTestCaseDetails, objCommonConfi, objHelper)
        { }

        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                // Without the board the operator is prompted, the result is set Inconclusive and
                // false is returned before any contract is attempted.
                if (!ModuleHelper.CB_Is_FRSwap_Connected)
                {
                    FWAppObj.FWHost.ShowMessage("Please ensure that DUT is connected to C2 controller through Contoso-USB-PD-FRS (FR_Swap board)", null, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Check the FR_Swap board is connected and re-run this test case");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                    return retVal;
                }

                // Uses the runtime class name as the test name for the service and the contract.
                string strTestname = this.GetType().Name;

                ObjCommonConfi.Start_Service(strTestname);

                // External power must be on, with a 1 s settle, before negotiating, so the first
                // Get_Sink_Cap sees the powered state.
                ObjCommonConfi.objTester.ControlExternalPowerConnector(true);

                ObjCommonConfi.WaitFor(1000);

                TestCaseHelper.ReturnStatus ConfigurePDStatus = null;
                // Port B adapters, port B DRP devices and notebooks negotiate with a 1.5 A Type-C
                // advertisement; every other DUT type uses 3.0 A.
                if (ModuleHelper.DUTType == USBPDDeviceType.AdapterPortB || ModuleHelper.DUTType == USBPDDeviceType.DRPPortB)
                {
                    ConfigurePDStatus = ObjCommonConfi.SimulatePDContract(Configurations.TypeC_Current_1_5A, Configurations.RoleSwap_Enable, null,
                new Configure_PDC(MsgType.PS_RDY), strTestname, false, ChannelList, false);

                }
                else if(ModuleHelper.DUTType == USBPDDeviceType.NoteBook)
                {
                    ConfigurePDStatus = ObjCommonConfi.SimulatePDContract(Configurations.TypeC_Current_1_5A, Configurations.RoleSwap_Enable, null,
                  new Configure_PDC(MsgType.PS_RDY), strTestname, false, ChannelList, false);
                }
                else
                {
                    ConfigurePDStatus = ObjCommonConfi.SimulatePDContract(Configurations.TypeC_Current_3_0A, Configurations.RoleSwap_Enable, null,
                    new Configure_PDC(MsgType.PS_RDY), strTestname, false, ChannelList, false);
                }

                if (!ConfigurePDStatus.Status)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PD contract negotiation error");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                }

                retVal = ConfigurePDStatus.Status;
            }
            catch (Exception ex)
            {
                // An exception logs only the stack trace and leaves retVal false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.StackTrace);
            }
            return retVal;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                // Order matters: the first query runs with power on, then power is switched off
                // and given 1 s before the second query.
                PDMessage sinkCapResMsgOne = ValidateSinkCapMessage(true);

                ObjCommonConfi.objTester.ControlExternalPowerConnector(false);

                ObjCommonConfi.WaitFor(1000);

                PDMessage sinkCapResMsgTwo = ValidateSinkCapMessage(false);

                TestCaseHelper.PDTestResult checkSinkCapFields = new TestCaseHelper.PDTestResult("Validate first and second Sink_Cap fields", "");

                // A null reply has already been recorded as failed by ValidateSinkCapMessage; the
                // comparison entry is failed too.
                if (sinkCapResMsgOne != null && sinkCapResMsgTwo != null)
                {
                    if (sinkCapResMsgOne.msgType == MsgType.Sink_Capabilities && sinkCapResMsgTwo.msgType== MsgType.Sink_Capabilities)
                    {
                         ValidateSinkCapFields(sinkCapResMsgOne, sinkCapResMsgTwo, checkSinkCapFields);
                    }
                    else
                    {
                        checkSinkCapFields.UpdateTestDesc("This source UUT respond incorrect messages");
                        checkSinkCapFields.UpdateTestResult(TestResult.Failed);
                    }
                }
                else
                {
                    checkSinkCapFields.UpdateTestDesc("Check the DUT response for the Get_Sink_Cap message initiated by Tester");
                    checkSinkCapFields.UpdateTestResult(TestResult.Failed);
                }
                ObjTestCaseDetails.TestResultObject.AddTest(checkSinkCapFields);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, " CB_TID_14_FR_Swap_Capability_Field_Check -->>  Validation()-->>" + ex.StackTrace);
            }
            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Sends Get_Sink_Cap and reads packets through Read_All_Packets_Dynamic_Delay(360, 6). It
        /// then finds the tester's Get_Sink_Cap in the capture and the response after it. The
        /// response is returned only when it is a Sink_Capabilities sent by the DUT; otherwise the
        /// result is null. Each call adds one result entry.
        /// </summary>
        private PDMessage ValidateSinkCapMessage(bool isPowerOn)
        {
            PDMessage sinkCapRes = null;
            ObjCommonConfi.objTester.SendCommand(new PDCommandParameter(MsgType.Get_Sink_Cap));

            ObjCBHelper.Read_All_Packets_Dynamic_Delay(360, 6);
            string caseDesc = string.Empty;

            TestCaseHelper.PDTestResult valGetSinkCapMsg = new TestCaseHelper.PDTestResult("Validate Get_Sink_Cap message", "");

            if (isPowerOn) caseDesc = "Validate Get_Sink_Cap message when FRS power ON";
            else caseDesc = "Validate Get_Sink_Cap message when FRS power OFF";

            ValidateMsgSeq msgOne = new ValidateMsgSeq(MsgType.Get_Sink_Cap, true);
            PDMessage msgGetSinkCap = ObjCommonConfi.objHelper.Get_PDMessage(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, msgOne);

            if (msgGetSinkCap != null)
            {
                if (msgGetSinkCap.msgType == MsgType.Get_Sink_Cap && msgGetSinkCap.IsTesterMsg)
                {
                    int sinkCapResMsgIndx = -1;
                    // The search starts one message past the request so the request itself cannot
                    // match.
                    PDMessage sinkCapResponse = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, msgGetSinkCap.MsgInd + 1, msgOne, out sinkCapResMsgIndx, true);

                    if (sinkCapResponse != null)
                    {
                        if (sinkCapResponse.msgType == MsgType.Sink_Capabilities && sinkCapResponse.IsTesterMsg==false)
                        {
                            valGetSinkCapMsg.UpdateTestDesc("This source UUT respond Sink_Cap to Get_Sink_Cap message");
                            valGetSinkCapMsg.UpdateTestResult(TestResult.Passed);
                            sinkCapRes = sinkCapResponse;
                        }
                        else
                        {
                            valGetSinkCapMsg.UpdateTestDesc("This source UUT respond " + sinkCapResponse.msgType.DeclaredName() + " to Get_Sink_Cap message");
                            valGetSinkCapMsg.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    else
                    {
                        valGetSinkCapMsg.UpdateTestDesc("This source UUT not respond to Get_Sink_Cap message.");
                        valGetSinkCapMsg.UpdateTestResult(TestResult.Failed);
                    }
                }
                else
                {
                    valGetSinkCapMsg.UpdateTestDesc("The Tester initiated " + msgGetSinkCap.msgType.DeclaredName() + " instead of Get_Sink_Cap message.Please check Tester");
                    valGetSinkCapMsg.UpdateTestResult(TestResult.Failed);
                }
            }
            else
            {
                valGetSinkCapMsg.UpdateTestDesc("The Tester not initiated Get_Sink_Cap message.Please check Tester");
                valGetSinkCapMsg.UpdateTestResult(TestResult.Failed);
            }
            ObjTestCaseDetails.TestResultObject.AddTest(valGetSinkCapMsg);

            return sinkCapRes;
        }

        /// <summary>
        /// The lists must be non-null and of equal length. Because jPDO starts at iPDO and only
        /// iPDO == jPDO compares, each PDO is checked only against the PDO at the same position.
        /// For example, two PDOs with 4 identical elements each pass, while a second PDO with 5
        /// elements against 4 fails. A PDO with zero elements leaves isFound false and fails. Two
        /// empty lists skip the loop and pass.
        /// </summary>
        private void ValidateSinkCapFields(PDMessage sinkCapPdMsgOne, PDMessage sinkCapPdMsgTwo, TestCaseHelper.PDTestResult valTestResult)
        {          
            List<PDOData> pdoListOne = sinkCapPdMsgOne.PdoList;
            List<PDOData> pdoListTwo = sinkCapPdMsgTwo.PdoList;
            if (pdoListOne != null && pdoListTwo != null && pdoListOne.Count == pdoListTwo.Count)
            {
                bool isFound = true;
                for (int iPDO = 0; iPDO < pdoListOne.Count; iPDO++)
                {
                    isFound = false;
                    for (int jPDO = iPDO; jPDO < pdoListTwo.Count; jPDO++)
                    {
                        if (iPDO == jPDO && pdoListOne[iPDO].ElementList.Count == pdoListTwo[jPDO].ElementList.Count)
                        {
                            for (int iElement = 0; iElement < pdoListOne[iPDO].ElementList.Count; iElement++)
                            {
                                PDOElement pdoElementOne = (pdoListOne[iPDO].ElementList[iElement]);
                                PDOElement pdoElementTwo = (pdoListTwo[jPDO].ElementList[iElement]);
                                isFound = ValidateFields(pdoElementOne, pdoElementTwo);
                                if (!isFound)
                                {
                                    break;
                                }
                            }
                        }
                        if (!isFound)
                        {
                            break;
                        }
                    }

                    if (!isFound)
                    {
                        break;
                    }
                }

                if (isFound)
                {
                    valTestResult.UpdateTestDesc("First and second Sink_Cap message fields are matched.");
                    valTestResult.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    valTestResult.UpdateTestDesc("First and second Sink_Cap message fields are not matched.");
                    valTestResult.UpdateTestResult(TestResult.Failed);
                }
            }
            else
            {
                valTestResult.UpdateTestDesc("First and second Sink_Cap message fields are not matched.");
                valTestResult.UpdateTestResult(TestResult.Failed);
            }
        }

        /// <summary>
        /// Elements match when decoded value, bit range, parameter value, PDO type and sub-element
        /// count are equal. The sub-elements themselves are not compared, and a null on either side
        /// counts as a mismatch.
        /// </summary>
        private bool ValidateFields(PDOElement pdoElementOne, PDOElement pdoElementTwo)
        {
            bool isSame = false;
            if (pdoElementOne != null && pdoElementTwo != null)
            {
                if (pdoElementOne.DecValue == pdoElementTwo.DecValue &&
                    pdoElementOne.BitIndexRange == pdoElementTwo.BitIndexRange &&
                    pdoElementOne.ParamValue == pdoElementTwo.ParamValue &&
                    pdoElementOne.PdoType == pdoElementTwo.PdoType && pdoElementOne.SubElementList.Count==pdoElementTwo.SubElementList.Count)
                {
                    isSame = true;
                }
            }
            return isSame;
        }
    }
}
