/*
 * Runs USB Power Delivery compliance cases built around role swaps, and decides pass, fail or
 * abort by comparing captured CC line traffic with fields of the loaded vendor info file. The two
 * test methods follow the same sequence: fetch a firmware message group, stop early when no vendor
 * info file is loaded, start a contract with SimulatePDContract, load the group through
 * objTester.ConfigGroupMsgs, disable CC listening, wait 8000, then search
 * ObjCommunication.m_StrmSrv.GetCCLineMsg for the tester's message and the device's reply.
 * FR_Swap_Tests relies on FRswapselectedTests to gather the selected FR swap cases and abort those
 * the setup cannot run, then creates a test class for each case by reflection. PR_Swap_test_cases
 * filters selected cases through PD3_VIF_Check and dispatches the one collision avoidance case.
 * State is shared through ObjCommunication, objTester, objHelper and the ModuleHelper test list
 * and VIF model.
 */
namespace USB_PDModule
{
    using AppFrameWork;
    using CalibLibrary;
    using BeltaRex;
    using Flir.Atlas.Image;
    using Flir.Atlas.Live.Device;
    using SelvaDex;
    using Microsoft.Win32;
    using MigraDocCore.DocumentObjectModel;
    using MigraDocCore.DocumentObjectModel.Shapes;
    using MigraDocCore.DocumentObjectModel.Tables;
    using MigraDocCore.Rendering;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Imaging;
    using PropertyItem = AppFrameWork.PropertyItem;
    using System.IO;
    using System.IO.Ports;
    using System.Linq;
    using System.Management;
    using System.Net.Configuration;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;
    using System.Windows.Automation;
    using System.Windows.Forms;
    using System.Net.Http;
    using System.IO.Compression;
    using PelvoTec;
    using Microsoft.AspNetCore.Http;
    using Microsoft.CSharp.RuntimeBinder;
    using System.Runtime.CompilerServices;
    using Brivatra.Core.FilesManager;
    using TestCaseHelper;

    public partial class PD3_CTS_Factory
    {
        #region VDNI TestCases - 11

        /// <summary>
        /// The tester sends PR_Swap to the device, and the reply (Accept, Reject or Not_Supported)
        /// is judged against PD_PORT_TYPE and, for DRP or Consumer ports, against
        /// ACCEPTS_PR_SWAP_AS_SNK. The outcome is recorded in testObj.TestResultObject.
        /// </summary>
        public void VNDI3_E11_PR_Swap_Sink(TestCaseDetails testObj)
        {
            try
            {
                FwMsgGrp FwGrp = new FwMsgGrp();//new
                // The group is fetched before any check, but it is only handed to the tester after
                // the contract is up, at ConfigGroupMsgs below.
                FwGrp = Config_VNDI_Tests11();
                // Aborts before any SimulatePDContract call has been made, and this return leaves
                // the method before the Stop_Service call at its end.
                if (ModuleHelper.IsVIFLoaded == false)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor-info File, please load Vendor info file and try again");
                    return;
                }
                // The device's support for unchunked extended messages selects how Configure_PDC
                // is built for the contract.
                bool isunstructVDM = IsUnchunkedExtendedSupported();
                // The contract is brought up with Rp3A0 and PD_ON_PSTATE_POLLING. The returned
                // status carries both the result to report and the error text.
                ReturnStatus objreturn = ObjCommunication.SimulatePDContract(ControllerConfigEnum.PD_ON_PSTATE_POLLING, RpValue.Rp3A0, null, new Configure_PDC(isunstructVDM), testObj.DisplayName);
                // This return skips the final Stop_Service, so the service is stopped here
                // explicitly, after the contract's own result and error are copied into the test.
                if (!objreturn.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(objreturn.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objreturn.GetError());
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return;
                }
                // The group is marked CFG_FW and registered under USER_INPUTS only after the
                // contract succeeded, and before CC listening is disabled and the wait begins.
                FwGrp.cfgType = FwMsgCfgType.CFG_FW;
                objTester.ConfigGroupMsgs(FwGrp, FwMsgGroupCategory.USER_INPUTS);
                ObjCommunication.GetMsgCount();

                objTester.SetControllerConfiguration(ControllerConfigEnum.PD_ON_CCLISTENING_DISABLED);
                // The 8000 wait lets the exchange run before the captured CC line list is
                // searched. Both searches below read the list only after this wait.
                ObjCommunication.WaitFor(8000);
                ValidateMsgSeq seq1 = new ValidateMsgSeq(MsgType.PR_Swap, true);//Source has Rp DFP won't send
                ValidateMsgSeq seq2 = new ValidateMsgSeq(MsgType.Accept, false);
                // Searches the capture from index 0 for the first message matching seq1. A null
                // result means no PR_Swap was found and leads to Aborted, not Failed.
                PDMessage pdMsg = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, seq1, startIndex: 0);//Tester to UUT: PR SWAP
                // The reply's msgType drives the decision table below, and a null reply is
                // reported as the device not responding.
                PDMessage pdMsg2 = Verify_PR_Swap_Response(ObjCommunication.m_StrmSrv.GetCCLineMsg);// UUT to tester: Depending UUT has Accept or Reject or Wait
                USBPDDeviceType? PSourceOrSinkType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_PORT_TYPE);
                // A missing PD_PORT_TYPE marks the test Failed but does not return, so the reply
                // checks below still run and record their own result and description.
                bool IsVifUpdated = ModuleHelper.TryGetVIFElementStatus_New(PSourceOrSinkType, testObj.TestResultObject, USB_PD_Module_C2_Enums.PD_PORT_TYPE, true);
                if (!IsVifUpdated)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                    testObj.TestResultObject.UpdateTestDesc("Vendor info PD_Port_Type field not updated");
                }

                // Defaults to Yes and is read from the VIF only for DRP and Consumer ports. For a
                // port type outside DRP, Consumer and Provider the default stays Yes, so a Reject
                // reply fails with the ACCEPTS_PR_SWAP_AS_SNK is YES description.
                Status? AcceptsPRSwapAsSnk = Status.Yes;
                bool VIFupdated = false;
                if (PSourceOrSinkType == USBPDDeviceType.DRP || PSourceOrSinkType == USBPDDeviceType.Consumer || PSourceOrSinkType == USBPDDeviceType.Provider)
                {
                    if (PSourceOrSinkType != USBPDDeviceType.Provider)
                    {
                        AcceptsPRSwapAsSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.ACCEPTS_PR_SWAP_AS_SNK);
                        VIFupdated = ModuleHelper.TryGetVIFElementStatus_New(AcceptsPRSwapAsSnk, testObj.TestResultObject, USB_PD_Module_C2_Enums.ACCEPTS_PR_SWAP_AS_SNK, true);
                        // As with PD_PORT_TYPE, the failure is recorded but execution continues
                        // into the reply checks.
                        if (!VIFupdated)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("Vendor info Accepts_PR_Swap_As_Src field not updated");
                        }
                    }
                }

                // The three reply checks are separate ifs on one msgType, so at most one of them
                // matches. A reply of any other type, such as Wait, matches none of them and sets
                // no result here.
                if (pdMsg != null)
                {
                    if (pdMsg2 != null)
                    {
                        if (pdMsg2.msgType == MsgType.Accept)
                        {
                            // Accept passes only for a Consumer or DRP port; a Provider port or an
                            // unread port type fails.
                            if (PSourceOrSinkType == USBPDDeviceType.Consumer || PSourceOrSinkType == USBPDDeviceType.DRP)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("In VIF File PD_PORT_TYPE Field not Contains Consumer_provider or DRP.");
                            }
                        }
                        if (pdMsg2.msgType == MsgType.Reject)
                        {
                            // Reject table: a Consumer port with ACCEPTS_PR_SWAP_AS_SNK = No gives
                            // Passed, and the same port with Yes gives Failed. A Provider port
                            // fails whatever that field holds.
                            if (PSourceOrSinkType != USBPDDeviceType.Provider)
                            {
                                if (AcceptsPRSwapAsSnk == Status.No)
                                {
                                    if (PSourceOrSinkType == USBPDDeviceType.Consumer || PSourceOrSinkType == USBPDDeviceType.DRP)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("In VIF File PD_PORT_TYPE not in DRP or Consumer_provider.");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc("In VIF File ACCEPTS_PR_SWAP_AS_SNK is YES.");
                                }
                            }

                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("PD_PORT_TYPE updated as Consumer_Only");
                            }

                        }
                        if (pdMsg2.msgType == MsgType.Not_Supported)
                        {
                            // Not_Supported passes only for a Provider port; DRP, Consumer or an
                            // unread port type fail.
                            if (PSourceOrSinkType == USBPDDeviceType.Provider)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("In VIF File PD_PORT_TYPE Field is not in Consumer_Only.");
                            }
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testObj.TestResultObject.UpdateTestDesc("DUT Failed to respond for PR Swap Message.");
                    }
                }
                else
                {
                    // Recorded as Aborted rather than Failed, because the message that was not
                    // found is the tester's own PR_Swap.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testObj.TestResultObject.UpdateTestDesc("Tester Failed to Initiate PR_SWAP");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. No result is set here, and control continues to
                // Stop_Service.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> VNDI3_E11_PR_Swap_Sink()" + ex, DebLogIdentifier.ExecNCriticalMsg);
            }
            // Reached after normal completion and after a caught exception, but not after the two
            // early returns above.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }
        #endregion
        #region VendorDefined TestCases -12
        /// <summary>
        /// Builds a firmware group with one CFG_FW entry: an SOP message configured with flags
        /// true, true, false and a Vendor_Defined header with arguments 2 and 0. On an exception it
        /// sets objTester.IsTesterCommEn and returns a new empty CFG_FW group, so the caller
        /// receives a group rather than the exception.
        /// </summary>
        private FwMsgGrp Config_VNDI_Tests12()
        {
            FwMsgGrp FwGrp = new FwMsgGrp();
            try
            {
                FwGrp.cfgType = FwMsgCfgType.CFG_FW;
                FwMsgCfg tt = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                tt.UpdateHeader(MsgType.Vendor_Defined, 2, 0, false);
                FwGrp.msgList.Add(tt);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                FwGrp = new FwMsgGrp();
                FwGrp.cfgType = FwMsgCfgType.CFG_FW;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Config_VNDI_Tests12()" + ex, DebLogIdentifier.ExecNCriticalMsg);
            }
            return FwGrp;
        }
        #endregion
        #region FR Swap
        /// <summary>
        /// The tester sends a Vendor_Defined message, and the device's reply is judged against
        /// FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE. An unset or NA value requires
        /// Not_Supported. Any other value requires a Hard_Reset within 0.015 of the GoodCRC for the
        /// tester's message, and a Sink DUTType fails.
        /// </summary>
        public void VNDI3_E12_FR_Swap_Without_Signaling_Source(TestCaseDetails testObj)
        {
            try
            {
                FwMsgGrp FwGrp = new FwMsgGrp();//new
                FwGrp = Config_VNDI_Tests12();
                // Holds the capture reference taken before the contract starts. It is passed later
                // to VerifyGoodCRCresponse, while the other searches read GetCCLineMsg again.
                var pdMsgSnt = ObjCommunication.m_StrmSrv.GetCCLineMsg;

                if (ModuleHelper.IsVIFLoaded == false)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor-info File, please load Vendor info file and try again");
                    return;
                }
                //Source with higherPDO requirement
                ReturnStatus objreturn = ObjCommunication.SimulatePDContract(ControllerConfigEnum.PD_ON_FIRST_SOURCE_INTERROGATION, RpValue.Rp3A0, null, new Configure_PDC(MsgType.TESTER_INPUT_HANDLER_3_0), testObj.DisplayName);
                // As in the PR_Swap test, this return stops the service itself because it skips
                // the final Stop_Service.
                if (!objreturn.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(objreturn.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objreturn.GetError());
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return;
                }
                FwGrp.cfgType = FwMsgCfgType.CFG_FW;
                objTester.ConfigGroupMsgs(FwGrp, FwMsgGroupCategory.USER_INPUTS);
                ObjCommunication.GetMsgCount();
                objTester.SetControllerConfiguration(ControllerConfigEnum.PD_ON_CCLISTENING_DISABLED);
                ObjCommunication.WaitFor(8000);
                // seq1 is used to find the tester's Vendor_Defined message, and below to pair the
                // device's response with it and to anchor the Hard_Reset search.
                ValidateMsgSeq seq1 = new ValidateMsgSeq(MsgType.Vendor_Defined, true);//Source has Rp DFP won't send
                ValidateMsgSeq seq2 = new ValidateMsgSeq(MsgType.Not_Supported, false);
                //1st Tester to UUT message 
                PDMessage pdMsg1 = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, seq1, startIndex: 0);
                int passFailInd;
                //2nd UUT to tester respond 
                PDMessage pdMsg2 = null;
                // The response is searched only from pdMsg1.MsgInd + 1, so a message that came
                // before the tester's one cannot be taken as the reply.
                if (pdMsg1 != null)
                    pdMsg2 = objHelper.GetPDMsgResponseFromList(ObjCommunication.m_StrmSrv.GetCCLineMsg, pdMsg1.MsgInd + 1, seq1, out passFailInd);
                if (pdMsg1 != null)
                {
                    if (pdMsg2 != null)
                    {
                        FRSwap? ISCURRENTASINITIALSRCE = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE);
                        // A null field value is handled the same way as NA: both expect the device
                        // to answer Not_Supported.
                        if (ISCURRENTASINITIALSRCE == null)
                        {
                            if (pdMsg2.msgType == MsgType.Not_Supported)
                                testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to send not supported message, VI file FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE is updated as zero"); //added in rev1.6.19.0
                            }
                        }
                        else
                        {
                            if (ISCURRENTASINITIALSRCE == FRSwap.NA)
                            {
                                if (pdMsg2.msgType == MsgType.Not_Supported)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to send not supported message, VI file FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE is updated as zero"); //added in rev1.6.19.0
                                }
                            }
                            else
                            {
                                // Checks the module-level DUTType. A Sink device fails here
                                // without its reply being examined.
                                if (DUTType != USBPDDeviceType.Sink)//To simulate Provider only block 2k sink type
                                {
                                    if (pdMsg2.msgType == MsgType.Hard_Reset)
                                    {
                                        seq2 = new ValidateMsgSeq(MsgType.GoodCRC, false, soptyp: SOP_TYPE.SOP);//delay between GCRC for Message which is sent by Tester to the time of Hard reset message
                                        // Finds the GoodCRC that acknowledges the tester's
                                        // Vendor_Defined message on SOP, in the capture saved
                                        // before the contract. Its stop time is the start of the
                                        // measured delay.
                                        PDMessage MsgSntPd2 = objHelper.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.High), pdMsgSnt, MsgType.Vendor_Defined, SOP_TYPE.SOP, 0, true, true, 0);
                                        seq2 = new ValidateMsgSeq(MsgType.Hard_Reset, false, soptyp: SOP_TYPE.Hrd_Rst);
                                        // Searches from index 0 for the Hard_Reset, with seq1 as
                                        // the tester message it must follow. Its start time ends
                                        // the measured delay.
                                        pdMsg2 = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, seq2, startIndex: 0, testerinitmsg: seq1);
                                        // Passes when the gap is under 0.015 in the trace's time
                                        // units. For example, a GoodCRC stop of 1.200 and a
                                        // Hard_Reset start of 1.210 give 0.010 and pass, while a
                                        // start of 1.220 gives 0.020 and fails. A null from either
                                        // search throws, which ends in the catch block with no
                                        // result set.
                                        if (pdMsg2.dStartTime - MsgSntPd2.dStopTime < 0.015)//Added validation for tProtErrHardReset,when using power supply 
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("Time Delay Exceeds tProtErrHardReset Max time.");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send Hardreset, in VI file FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE is updated as non-zero");//added in rev1.6.19.0
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc("Test failed since PD_PORT_TYPE field in VIF was set to Provider Only.");
                                }
                            }
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to respond Tester message");
                    }
                }
                else
                {
                    // Recorded as Aborted because the message that was not found is the tester's
                    // own, not the device's reply.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testObj.TestResultObject.UpdateTestDesc("Tester failed to send FR-SWAP message. Verify the test setup and rerun the test");
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> VNDI3_E12_FR_Swap_Without_Signaling_Source()" + ex, DebLogIdentifier.ExecNCriticalMsg);
            }
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        /// <summary>
        /// Appends each selected test in FRSWAPINITSRC_PD3 or FRSWAPINITSINK_PD3 to the caller's
        /// list, in TestCaseList order, and returns how many were added. The later loops read
        /// entries 0 to frcnt - 1, which are exactly the added tests when the caller passes an
        /// empty list, as FR_Swap_Tests does.
        /// </summary>
        public int FRswapselectedTests(List<TestCaseDetails> frSwapTestCollec)
        {
            int frcnt = 0;
            for (int index = 0; index < ModuleHelper.TestCaseList.Count; index++)
            {
                TestCaseDetails testObj = ModuleHelper.TestCaseList[index];
                if (testObj.IsSelected)
                {
                    if (testObj.TestGroup == TestGroup.FRSWAPINITSRC_PD3)
                    {
                        frcnt++;
                        frSwapTestCollec.Add(testObj);
                    }
                    else if (testObj.TestGroup == TestGroup.FRSWAPINITSINK_PD3)
                    {
                        frcnt++;
                        frSwapTestCollec.Add(testObj);
                    }
                }
            }
            // Cases are marked Aborted only when all of these hold: at least one FR swap case was
            // found, CB_Is_FRSwap_Connected is false, a selected case falls in the enum range
            // below, IsPD3FrSwapBoardConnected is false, and Compliance mode is off.
            if (frcnt > 0)
            {
                if (!ModuleHelper.CB_Is_FRSwap_Connected)
                {
                    bool CheckIfFRswapIsSelected = false;
                    // The range is inclusive at both ends: a case whose TestCaseEnum value is 108,
                    // 110 or 112 counts, while 107 and 113 do not.
                    int frSwapsrcStart = 108;
                    int frSwapsrcEnd = 112;
                    // Stops at the first case in range, since this loop only decides whether the
                    // board check below is needed.
                    for (int index = 0; index < frcnt; index++)
                    {
                        TestCaseDetails testObj = frSwapTestCollec[index];
                        if (testObj.IsSelected)
                        {
                            if ((int)testObj.TestCaseEnum >= frSwapsrcStart && ((int)testObj.TestCaseEnum <= frSwapsrcEnd))
                            {
                                CheckIfFRswapIsSelected = true;
                                break;
                            }
                        }
                    }
                    if (CheckIfFRswapIsSelected)
                    {
                        if (!ModuleHelper.IsPD3FrSwapBoardConnected)
                        {
                            if (!AppFrameWork.FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Compliance))
                            {
                                // Marks each selected in-range case Aborted. FR_Swap_Tests later
                                // runs only cases still NotTested, so these cases are skipped
                                // there.
                                for (int index = 0; index < frcnt; index++)
                                {
                                    TestCaseDetails testObj = frSwapTestCollec[index];
                                    if (testObj.IsSelected)
                                    {
                                        if ((int)testObj.TestCaseEnum >= frSwapsrcStart && ((int)testObj.TestCaseEnum <= frSwapsrcEnd))
                                        {
                                            testObj.TestResultObject.UpdateTestDesc("Setup is not available to execute FR_Swap source test case");
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return frcnt;
        }

        /// <summary>
        /// Runs the cases collected by FRswapselectedTests, creating for each one an instance of
        /// the class in this assembly whose name equals the case enum's DeclaredName. After the
        /// loop or a caught exception it calls FR_swap_Enable and
        /// CClineThresholdfor_FRswapDetection; the user-stop return skips both calls.
        /// </summary>
        public Boolean FR_Swap_Tests()
        {
            Boolean BResult = false;
            try
            {
                List<TestCaseDetails> frSwapTestCollec = new List<TestCaseDetails>();
                int frcnt = FRswapselectedTests(frSwapTestCollec);
                if (frcnt > 0)
                {
                    var SourcePowerProfileList = new List<PowerProfile>();
                    // A one-entry source profile list built from 5 and 3, with normal load and no
                    // programmable supply. It is applied before every case run in non-compliance
                    // mode.
                    SourcePowerProfileList.Add(new PowerProfile(5, 3, false, PowerSupplyType.NormalLoad, 0, ProgrammablePowerSupplyType.None, 0));
                    // The sub-sample setting is saved here and written back after the loop,
                    // because executed cases receive this same ObjCommunication. The user-stop
                    // return and the exception path leave the setting as the cases set it.
                    var BackupSubSample = ObjCommunication.LSADC_FPGA_SUB_SAMPLE;
                    for (int index = 0; index < frcnt; index++)
                    {
                        TestCaseDetails testObj = frSwapTestCollec[index];
                        if (testObj.IsSelected)
                        {
                            // Checked before each case, so a stop request takes effect between
                            // cases, not within one.
                            if (ObjCommunication.IsuserStopped())
                            {
                                return false;
                            }
                            var executingAssembly = Assembly.GetExecutingAssembly();
                            // GetTypes scans the whole assembly on every iteration. A case with no
                            // matching type name is skipped and no result is recorded.
                            var testCaseType = executingAssembly.GetTypes().FirstOrDefault(t => t.Name == testObj.TestCaseEnum.DeclaredName());
                            if (testCaseType != null)
                            {
                                // In Compliance mode the case is not executed and is marked
                                // Informational instead.
                                if (!AppFrameWork.FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Compliance))
                                {
                                    objTester.SetSourceCapabilities(SourcePowerProfileList, 5, 0.1, 5, 2, 5, 3);//Mandatory to set VBUS
                                    var testInstance = (PD3_Compliance_Tests.ITestCase)Activator.CreateInstance(testCaseType);
                                    // Only NotTested cases run, so cases already marked Aborted by
                                    // FRswapselectedTests are skipped here.
                                    if (testObj.TestResultObject.TestResult == TestResult.NotTested)
                                    {
                                        ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                        // ObjComm and testCase must be assigned before
                                        // ExecuteTestcase, and ValidateTest runs afterwards to
                                        // judge what was executed. The DebugLogging calls with
                                        // true and false bracket the run.
                                        testInstance.ObjComm = ObjCommunication;
                                        testInstance.testCase = testObj;
                                        testInstance.ExecuteTestcase();
                                        testInstance.ValidateTest();
                                        ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Informational);
                                    testObj.TestResultObject.UpdateTestDesc("This test case is not mandatory for Compliance mode but user run this test case in Informational mode");
                                }
                            }
                        }
                    }
                    ObjCommunication.LSADC_FPGA_SUB_SAMPLE = BackupSubSample;
                }
            }
            catch (Exception ex)
            {
                BResult = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> ConsistancyTestCases()" + ex, DebLogIdentifier.ExecNCriticalMsg);
            }
            // Runs after the loop finishes or after a caught exception, whether or not any case
            // ran.
            objTester.FR_swap_Enable(true);
            objTester.CClineThresholdfor_FRswapDetection(0, 0, true);
            return BResult;
        }

        #endregion
        #region PR Swap
        /// <summary>
        /// Walks the selected cases in TestCaseList order, and each one must pass PD3_VIF_Check
        /// first; a failed check skips the case before the stop check is reached. Only
        /// PRSISNK3_E1_Collision_Avoidance_after_PR_Swap is executed here, and any other selected
        /// case is passed over after its VIF check.
        /// </summary>
        public bool PR_Swap_test_cases()// CTS 1.5.9.4
        {
            bool BResult = false;
            try
            {
                for (int index = 0; index < ModuleHelper.TestCaseList.Count; index++)
                {
                    TestCaseDetails testObj = ModuleHelper.TestCaseList[index];
                    if (testObj.IsSelected)
                    {
                        bool checkVif = PD3_VIF_Check(testObj.TestResultObject);
                        if (!checkVif)
                        {
                            continue;
                        }
                        // Reached only for cases whose VIF check passed, and a stop request ends
                        // the whole run with false.
                        if (ObjCommunication.IsuserStopped())
                        {
                            return false;
                        }
                        if (testObj.TestCaseEnum == ComplianceTestEnum.PRSISNK3_E1_Collision_Avoidance_after_PR_Swap)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            PRSISNK3_E1_Collision_Avoidance_after_PR_Swap(testObj);// CTS 1.5.9.4
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the whole loop, so the remaining selected cases are not run.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> PR_Swap_test_cases()" + ex, DebLogIdentifier.ExecNCriticalMsg);
            }
            return BResult;
        }

        // CTS 1.5.9.4 start
        private FwMsgGrp Config_PRS_TestsE1()
        {
            // Builds a two-entry group. The first is an SOP entry configured with flags false,
            // false, true and a header set from the raw value 282. The second is an SOP PR_Swap
            // entry with flags true, true, false and header arguments 2 and 0. Unlike
            // Config_VNDI_Tests12, the exception path returns an empty group without setting
            // cfgType or touching objTester.
            FwMsgGrp FwGrp = new FwMsgGrp();
            try
            {
                #region Fw message B
                FwMsgCfg tt = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                tt.UpdateHeader(282, 0, 0, false);
                FwGrp.msgList.Add(tt);
                #endregion

                #region Rx message A
                FwMsgCfg ReqAccept = null;
                if (ReqAccept == null)
                {
                    ReqAccept = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    ReqAccept.UpdateHeader(MsgType.PR_Swap, 2, 0, false);
                    FwGrp.msgList.Add(ReqAccept);
                }
                #endregion
            }
            catch (Exception ex)
            {
                FwGrp = new FwMsgGrp();
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Config_PRS_TestsE1()" + ex, DebLogIdentifier.ExecNCriticalMsg);
            }
            return FwGrp;
        }
        #endregion
    }
}
