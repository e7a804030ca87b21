/*
 * Runs two current-limit checks on a USB PD tester, one loading VBUS and one loading VCONN. Each
 * first makes a PD contract on the chosen port: port 1 through objComm.SimulatePDContract, port 2
 * through m_multiPortHelper.Simulate_PDC_Port with communication switched to UFP. After attach is
 * confirmed it refreshes the source PDO lists in ModuleHelper and picks the 5V-3A PDO, or else the
 * first PDO. It then programs request settings on the tester, reads the captured messages back to
 * confirm the request, and runs a cease-current helper that fills a sub-report added to testObj.
 * The methods share global state (PD_Controller.CommPORT, objComm message counters, ModuleHelper
 * PDO lists and flags), and each ends in a finally block that resets port communication, the
 * electronic load and the controller configuration.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using BeltaRex.C2Gen2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TestCaseHelper;
using MigraDocCore.DocumentObjectModel;
using System.Collections.Concurrent;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using System.Drawing.Text;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        /// <summary>
        /// Port 1 takes the port A paths and any other value takes the port B paths. Pass and fail
        /// are recorded in testObj; the returned flag is only ever set to false here.
        /// </summary>
        public bool Current_Limit_VBUS_New(ref PDTestResult testObj, int Port)
        {
            bool retStatus = false;
            // Stays 1 for port 1. The port 2 branch changes it to 4 on C2GEN2 builds or 3
            // otherwise, and ConfigEload uses it before the cease-current run.
            int LoadChannel = 1;
            try
            {
                // These ADC channels go to SimulatePDContract on port 1. The port 2 branch builds
                // its own list.
                List<AppFrameWork.LSADC_Channel> LstLoadS_ADCChannel = new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.BC_SINK_VBUS_13, AppFrameWork.LSADC_Channel.SINK_VBUS_16 };
                // Only the SREQ_2 request settings use this value. Every SREQ_3 setting in this
                // method passes CapMismatch_Unchecked explicitly.
                Request_Cfg_Type objReqcfg = Request_Cfg_Type.CapMismatch_Checked;
                if (ModuleHelper.TBT_EnableCapMismatchPortA)
                    objReqcfg = Request_Cfg_Type.CapMismatch_Checked;
                if (Port == 1)
                {
                    // The giveback and cap-mismatch flags come from the port A settings and are
                    // set on this object before the contract call reads it.
                    Configure_PDC objConfi = new Configure_PDC(1, 3, 3, 5);
                    // configure DUT RDO and negotiate 5V 3A
                    objConfi.setGivebackflag = ModuleHelper.TBT_EnableGivebackflagPortA;
                    objConfi.setCapMismatchbit = ModuleHelper.TBT_EnableCapMismatchPortA;
                    // The tester enters PDM mode and applies EPR configuration before the contract
                    // only when the VIF model reports IMETER_BCSrcDetect2 as Operable and CommPORT
                    // is already DFP.
                    if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.IMETER_BCSrcDetect2) == Status.Operable)
                    {
                        // this for DPB-C2 Module
                        if (PD_Controller.CommPORT == CommunicationPORT.DFP)
                        {
                            objtester.SetPDMMode(true, true);
                            c2EprObjTester.EPRConfiguration(EPRConfig.Applied, true);
                        }
                    }
                    // Makes the port 1 contract with default Rp, using the configured
                    // Configure_PDC and the ADC channel list.
                    objComm.SimulatePDContract(ControllerConfigEnum.DFP_Source5VDefault, RpValue.RpDef, null, objConfi, testObj.TestName, ADCcnlList: LstLoadS_ADCChannel);
                }
                else
                {
                    // Builds the tester's source offer for port 2 from PDO index 0 with 3.00 A
                    // current.
                    PsTestSelection PsPower = new PsTestSelection(0, true);
                    PsPower.Current = 3.00;
                    if (FWAppObj.FWHost.ApplicationType == AppType.C2GEN2)
                    {
                        LoadChannel = 4; // represent load index value
                    }
                    else
                    {
                        LoadChannel = 3;// represent load index value
                    }
                    // CommPORT is global state. It is set before Simulate_PDC_Port so later checks
                    // of CommPORT see UFP.
                    PD_Controller.CommPORT = CommunicationPORT.UFP;
                    LstLoadS_ADCChannel = new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.SIM_SNK_iLoad_9, AppFrameWork.LSADC_Channel.SIM_SNK_vLoad_12 };
                    // configure tester as a source and trigger PD Contract
                    m_multiPortHelper.Simulate_PDC_Port(testObj.TestName, null, PsPower, ControllerConfigEnum.DFP_Source5VDefault, false, 2, false);
                    // Checks for a change in message count on UFP after the port 2 contract. The
                    // return value is not used to gate the test.
                    objComm.VerifyChgInMsgCnt(1, 8, 8, 0, CommunicationPORT.UFP);
                }
                // Validate UUT attach
                if (m_multiPortHelper.Validate_DUT_Attach(testObj, Port, false))
                {
                    // refresh DUT capabilities
                    // get the latest source PDO, there cannot be any change in source caps in this test.
                    PDMessage ReqCAP = m_multiPortHelper.UpdatePDOFromLatestCapabilities(1);
                    // Refreshes both ports' PDO lists so ModuleHelper.SourcePDOs_PortA/B are
                    // current. ReqCAP comes from port 1, and only the port 1 paths read its
                    // message type to choose EPR or SPR requests.
                    m_multiPortHelper.UpdatePDOFromLatestCapabilities(2);
                    List<PsTestSelection> PDOList = null;
                    // get 5v-3A PDO
                    if (Port == 1)
                    {
                        PDOList = ModuleHelper.SourcePDOs_PortA;
                        // The first argument tells which port is under test. Both lists are passed
                        // so the check can compare them, and it records its outcome in testObj.
                        ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, testObj);// validate this conditions for TBT test cases
                    }
                    else
                    {
                        PDOList = ModuleHelper.SourcePDOs_PortB;
                        ModuleHelper.Validate_Thunderbolt_MaxPDO(false, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, testObj);// validate this conditions for TBT test casess
                    }
                    // Falls back to the first entry when no 5V-3A PDO is found. A null or empty
                    // list leaves SelectedPDO null, and the test then fails at the 5V@3A message
                    // below.
                    PsTestSelection SelectedPDO = m_multiPortHelper.Get5V_3APDOFromList(PDOList);
                    // if source doesn't have a 5V-3A source PDO, consider source PDO @ index 0
                    if (SelectedPDO == null)
                    {
                        if (PDOList != null && PDOList.Count > 0)
                        {
                            SelectedPDO = PDOList[0]; // if no 5v-3a consider first source PDO, there shal atleast be one besicPDO
                        }
                    }
                    if (SelectedPDO != null)
                    {
                        #region Reduced Operating Phase Current Verification after issuing cap-mismatch
                        // st starts false. On port 1, a ReqCAP that is neither
                        // EPR_Source_Capabilities nor Source_Capabilities runs neither branch, so
                        // the test fails with st's error.
                        ReturnStatus st = new ReturnStatus(false);
                        PDMessage objReq = null;
                        PDMessage objCap = null;
                        PDMessage objCfg = null;
                        List<PDMessage> lstCMMsg = null;
                        if (Port == 1)
                        {
                            // Takes the message count before the request. The VerifyChgInMsgCnt
                            // call below gets objComm.m_PrevMsgind as its starting index.
                            objComm.GetMsgCount(1);
                            if (ReqCAP.msgType == MsgType.EPR_Source_Capabilities)
                            {
                                // The EPR path passes the zero-based PsIndex, while the SPR path
                                // passes PsIndex + 1. For PsIndex 0, Send_EPRRequest gets 0 and
                                // the SREQ settings get object position 1.
                                Send_EPRRequest(ReqCAP, SelectedPDO.PsIndex, true);
                                // The EPR exchange waits 8 s before the message list is read. The
                                // SPR path waits 5 s.
                                objComm.WaitFor(8000);
                                lstCMMsg = m_multiPortHelper.GetUpdatedMsgList(1);

                                // Parses the EPR request, capability and config messages from the
                                // captured list. Only st is used to decide the next step.
                                st = m_multiPortHelper.EPRGetRequestPacket_PortAWithoutCurrentValidation(lstCMMsg, SelectedPDO.PsIndex, out objReq, out objCap, out objCfg);
                            }
                            else if (ReqCAP.msgType == MsgType.Source_Capabilities)
                            {
                                // SREQ_2 and SREQ_3 both request the chosen PDO with its own
                                // current as operating and maximum current. For example, PsIndex 2
                                // at 3.0 A gives position 3, 3.0 A, 3.0 A. They differ only in the
                                // boolean before the config type and in that type.
                                objtester.RequestPacketSetting(USbRegCode.SREQ_2, (uint)(SelectedPDO.PsIndex + 1), SelectedPDO.Current, SelectedPDO.Current, ModuleHelper.TBT_EnableGivebackflagPortA, ModuleHelper.TBT_EnableCapMismatchPortA, false, true, objReqcfg);
                                objtester.RequestPacketSetting(USbRegCode.SREQ_3, (uint)(SelectedPDO.PsIndex + 1), SelectedPDO.Current, SelectedPDO.Current, ModuleHelper.TBT_EnableGivebackflagPortA, ModuleHelper.TBT_EnableCapMismatchPortA, false, false, Request_Cfg_Type.CapMismatch_Unchecked);
                                // Waits for the message count to change from the saved index on
                                // DFP. The 5 s wait that follows lets the exchange finish before
                                // the list is read.
                                objComm.VerifyChgInMsgCnt(1, 6, 8, objComm.m_PrevMsgind, CommunicationPORT.DFP);
                                objComm.WaitFor(5000);
                                lstCMMsg = m_multiPortHelper.GetUpdatedMsgList(1);
                                // The "WithoutCurrentValidation" variant confirms the request for
                                // object position PsIndex + 1 without comparing the requested
                                // current.
                                st = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(lstCMMsg, SelectedPDO.PsIndex + 1, out objReq, out objCap, out objCfg);
                            }
                            // Logs the request outcome with a timestamp before the load phase.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, DateTime.Now.ToLongTimeString() + string.Format(": Tester drawing Current on port:(A).Return status {0}", st.Status), DebLogIdentifier.None);


                        }
                        else
                        {
                            // Sets CommPORT back to UFP so port B traffic is captured, then
                            // snapshots the port 2 message count.
                            PD_Controller.CommPORT = CommunicationPORT.UFP;
                            objComm.GetMsgCount(2);
                            // Same request pair as port A, but using the port B giveback and
                            // cap-mismatch flags.
                            objtester.RequestPacketSetting(USbRegCode.SREQ_2, (uint)(SelectedPDO.PsIndex + 1), SelectedPDO.Current, SelectedPDO.Current, ModuleHelper.TBT_EnableGivebackflagPortB, ModuleHelper.TBT_EnableCapMismatchPortB, false, true, objReqcfg);
                            objtester.RequestPacketSetting(USbRegCode.SREQ_3, (uint)(SelectedPDO.PsIndex + 1), SelectedPDO.Current, SelectedPDO.Current, ModuleHelper.TBT_EnableGivebackflagPortB, ModuleHelper.TBT_EnableCapMismatchPortB, false, false, Request_Cfg_Type.CapMismatch_Unchecked);
                            objComm.VerifyChgInMsgCnt(1, 6, 8, objComm.m_PrevMsgind, CommunicationPORT.UFP);
                            objComm.WaitFor(5000);
                            List<PDMessage> lstMsg = m_multiPortHelper.GetUpdatedMsgList(2);
                            // The port B parser returns no config message, so objCfg keeps its
                            // earlier value.
                            st = m_multiPortHelper.GetRequestPacket_PortBWithoutCurrentValidation(lstMsg, SelectedPDO.PsIndex + 1, out objReq, out objCap, 0);

                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, DateTime.Now.ToLongTimeString() + string.Format(": Tester drawing Current on port:(B).Return status {0}", st.Status), DebLogIdentifier.None);

                        }

                        #endregion

                        // VBUS loading runs only when the initial request was confirmed. Otherwise
                        // the whole test fails with st's error.
                        if (st.Status)
                        {

                            #region Validate VBUS with eload loading current @port
                            // Enables the electronic load on LoadChannel. The finally block turns
                            // it off with ConfigEload(false).
                            objtester.ConfigEload(LoadChannel, 0, true, 0, false, 100, VCONNLoading.None);
                            PDTestResult PortReport = null;
                            // The sub-report is named from PDOList[0] with sub-index 0. For
                            // PsIndex 0 the name ends in "_PDO# 1".
                            PortReport = new PDTestResult(testObj.TestName + "_PDO# " + (PDOList[0].PsIndex + 1).ToString(), 0);
                            //Validate current ceased from DUT
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, string.Format("Port {0}: Before RunPDOtoCeaseCurrent 1st call", Port), DebLogIdentifier.None);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, string.Format("Port {0}: pdoList count : {1}", Port, PDOList.Count), DebLogIdentifier.None);
                            // C2GEN2 builds use the Gen2 cease-current routine and other builds
                            // use RunVBUSCeaseCurrent. Both fill PortReport through ref.
                            if (FWAppObj.FWHost.ApplicationType == AppType.C2GEN2)
                            {
                                //this for PD gen2 module
                                m_multiPortHelper.RunPDOToCeaseCurrentInGen2(ref PortReport, SelectedPDO, Port);
                            }
                            else
                            {
                                m_multiPortHelper.RunVBUSCeaseCurrent(ref PortReport, SelectedPDO, Port);

                            }



                            // Adds the first sub-report whatever its result.
                            testObj.AddTest(PortReport);
                            #endregion
                            // Only port 1 goes on to request and load each remaining PDO. Port 2
                            // ends after the first PDO.
                            if (Port == 1)
                            {
                                //exclude the first 5V-3A, it has been already validatd in above s
                                for (int i = 1; i < PDOList.Count; i++)
                                {
                                    // Entries without a positive voltage are skipped and get no
                                    // sub-report.
                                    if (PDOList[i].Voltage <= 0)
                                    { continue; }

                                    // Formats the name with up to three decimals of current.
                                    // PsIndex 1 at 9 V and 3.0 A gives "_PDO# 2, 9V, 3A." with
                                    // sub-index i.
                                    PortReport = new PDTestResult(testObj.TestName + "_PDO# " + (PDOList[i].PsIndex + 1).ToString() + ", " + PDOList[i].Voltage.ToString() + "V, " + PDOList[i].Current.ToString("#0.###") + "A.", i);

                                    PDMessage loopReq = null;
                                    PDMessage loopCap = null;
                                    PDMessage loopCfg = null;
                                    if (Port == 2)
                                        PD_Controller.CommPORT = CommunicationPORT.UFP;
                                    // Snapshots the message count for this port before the new
                                    // contract and request.
                                    objComm.GetMsgCount(Port);
                                    ReturnStatus status;
                                    if (Port == 1)
                                    {
                                        // Repeats the EPR setup from the initial contract.
                                        // EPRRequestConfig also prepares the request for PDO i
                                        // before the contract is rebuilt.
                                        if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.IMETER_BCSrcDetect2) == Status.Operable)
                                        {
                                            // this for DPB-C2 Module
                                            if (PD_Controller.CommPORT == CommunicationPORT.DFP)
                                            {
                                                objtester.SetPDMMode(true, true);
                                                c2EprObjTester.EPRConfiguration(EPRConfig.Applied, true);
                                                EPRRequestConfig(ReqCAP,PDOList[i].PsIndex );
                                            }
                                        }
                                    }

                                    // Re-runs the contract on this port with PDOList[0] as the
                                    // offer before PDO i is requested.
                                    m_multiPortHelper.Simulate_PDC_Port(testObj.TestName, null, PDOList[0], ControllerConfigEnum.DFP_Source5VDefault, false, Port, false);
                                    if (Port == 1)
                                    {
                                        objComm.GetMsgCount(1);
                                        // ReqCAP still holds the port 1 capabilities read before
                                        // the loop, so every iteration uses the same EPR or SPR
                                        // choice.
                                        if (ReqCAP.msgType == MsgType.EPR_Source_Capabilities)
                                        {
                                            // The EPR request passes false here, while the first
                                            // EPR request passed true. The index is again
                                            // zero-based.
                                            Send_EPRRequest(ReqCAP, PDOList[i].PsIndex, false);
                                            objComm.WaitFor(5000);

                                            lstCMMsg = m_multiPortHelper.GetUpdatedMsgList(1);
                                            // This result is overwritten by the EPR parse below.
                                            // The loop's pass/fail is decided by status, not st.
                                            st = m_multiPortHelper.EPRGetRequestPacket_PortAWithoutCurrentValidation(lstCMMsg, PDOList[i].PsIndex, out objReq, out objCap, out objCfg);
                                        }
                                        else
                                        {
                                            //RD-Only
                                            objtester.RequestPacketSetting(USbRegCode.SREQ_2, (uint)(PDOList[i].PsIndex + 1), PDOList[i].Current, PDOList[i].Current, ModuleHelper.TBT_EnableGivebackflagPortA, ModuleHelper.TBT_EnableCapMismatchPortA, false, true, objReqcfg);
                                            // SPR path for PDO i: the same request pair as for the
                                            // first PDO, at position PsIndex + 1 with PDO i's
                                            // current.
                                            objtester.RequestPacketSetting(USbRegCode.SREQ_3, (uint)(PDOList[i].PsIndex + 1), PDOList[i].Current, PDOList[i].Current, ModuleHelper.TBT_EnableGivebackflagPortA, ModuleHelper.TBT_EnableCapMismatchPortA, false, false, Request_Cfg_Type.CapMismatch_Unchecked);
                                            objComm.VerifyChgInMsgCnt(1, 6, 8, objComm.m_PrevMsgind, CommunicationPORT.DFP);
                                            objComm.WaitFor(5000);
                                            lstCMMsg = m_multiPortHelper.GetUpdatedMsgList(1);
                                            // The result goes into st. The later GetRequestPacket
                                            // call decides the loop's outcome.
                                            st = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(lstCMMsg, PDOList[i].PsIndex + 1, out objReq, out objCap, out objCfg);
                                        }

                                        // Log line only. It carries no return status, unlike the
                                        // first request's log.
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, DateTime.Now.ToLongTimeString() + ": Tester drawing Current on port:(A).", DebLogIdentifier.None);

                                    }
                                    else
                                    {
                                        PD_Controller.CommPORT = CommunicationPORT.UFP;

                                        objComm.GetMsgCount(2);
                                        objtester.RequestPacketSetting(USbRegCode.SREQ_2, (uint)(PDOList[i].PsIndex + 1), PDOList[i].Current, PDOList[i].Current, ModuleHelper.TBT_EnableGivebackflagPortB, ModuleHelper.TBT_EnableCapMismatchPortB, false, true, objReqcfg);
                                        objtester.RequestPacketSetting(USbRegCode.SREQ_3, (uint)(PDOList[i].PsIndex + 1), PDOList[i].Current, PDOList[i].Current, ModuleHelper.TBT_EnableGivebackflagPortB, ModuleHelper.TBT_EnableCapMismatchPortB, false, false, Request_Cfg_Type.CapMismatch_Unchecked);
                                        objComm.VerifyChgInMsgCnt(1, 6, 8, objComm.m_PrevMsgind, CommunicationPORT.UFP);
                                        objComm.WaitFor(5000);
                                        List<PDMessage> lstMsg = m_multiPortHelper.GetUpdatedMsgList(2);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, DateTime.Now.ToLongTimeString() + ": Tester drawing Current on port:(B).", DebLogIdentifier.None);

                                    }
                                    // Waits for a message-count change counted from index 0, on
                                    // UFP for port 2 and DFP otherwise, before the request is
                                    // confirmed.
                                    if (Port == 2)
                                        objComm.VerifyChgInMsgCnt(1, 8, 8, 0, CommunicationPORT.UFP);
                                    else
                                        objComm.VerifyChgInMsgCnt(1, 8, 8, 0, CommunicationPORT.DFP);

                                    // Reset so each iteration's status comes only from the parse
                                    // below.
                                    status = null;
                                    if (Port == 1)
                                    {
                                        if (ReqCAP.msgType == MsgType.EPR_Source_Capabilities)
                                        {
                                            // Re-parses lstCMMsg collected after the EPR request
                                            // rather than fetching a new list.
                                            status = m_multiPortHelper.EPRGetRequestPacket_PortAWithoutCurrentValidation(lstCMMsg, PDOList[i].PsIndex, out objReq, out objCap, out objCfg);
                                        }
                                        else
                                        {
                                            // For SPR this confirms the request against PDO i's
                                            // current using a freshly fetched message list. That
                                            // is stricter than the first PDO's check without
                                            // current validation.
                                            status = objComm.objHelper.GetRequestPacket(m_multiPortHelper.GetUpdatedMsgList(Port), PDOList[i].PsIndex + 1, PDOList[i].Current, 0, out loopReq, out loopCap, out loopCfg);
                                        }
                                    }
                                    else
                                        status = m_multiPortHelper.GetRequestPacket_PortB(m_multiPortHelper.GetUpdatedMsgList(Port), PDOList[i].PsIndex + 1, PDOList[i].Current, 0, out loopReq, out loopCap);
                                    // PDO i is loaded only after its request is confirmed. Each
                                    // PDO is loaded through the same build-specific routine.
                                    if (status.Status)
                                    {
                                        //Validate current ceased from DUT
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, string.Format("Port {0}: RunPDOtoCeaseCurrent for PDO index : {1}", Port, i), DebLogIdentifier.None);
                                        if (FWAppObj.FWHost.ApplicationType == AppType.C2GEN2)
                                        {
                                            //this for PD gen2 module
                                            m_multiPortHelper.RunPDOToCeaseCurrentInGen2(ref PortReport, PDOList[i], Port);
                                        }
                                        else
                                        {
                                            m_multiPortHelper.RunVBUSCeaseCurrent(ref PortReport, PDOList[i], Port);

                                        }
                                    }
                                    else
                                    {
                                        // A failed request marks only this PDO's sub-report as
                                        // failed. The loop then goes on to the next PDO.
                                        PortReport.UpdateTestResult(TestResult.Fail);
                                        PortReport.UpdateTestDesc("Unexpected protocol error of Request PDO# " + (PDOList[i].PsIndex + 1).ToString() + ", verify protocol capture and re-run if required", -1);
                                    }


                                    // Each PDO with positive voltage adds exactly one sub-report,
                                    // pass or fail.
                                    testObj.AddTest(PortReport);

                                }
                            }
                        }
                        else
                        {
                            // Fails the parent result with the request parser's error, and no load
                            // sub-report is added.
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc(st.GetError(), -1);
                        }
                    }
                    else
                    {
                        // Reached when the port has no PDOs at all, even though the text names
                        // 5V@3A.
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("UUT failed to sent PDO 5V@3A in Port " + Port.ToString(), -1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name and are not rethrown, so the finally
                // cleanup always runs and testObj keeps what was already recorded.
                retStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, MethodInfo.GetCurrentMethod().Name + ":" + ex, DebLogIdentifier.None);
            }
            finally
            {
                // Port 2 restores communication with false and any other port with true.
                if (Port == 2)
                {

                    SetPort_Communication(false);

                }

                else
                {

                    SetPort_Communication(true);

                }

                // Turns the load off, stops constant-current (CR mode) loading and returns the
                // controller to IDLE, in that order.
                objtester.ConfigEload(false);
                objtester.StopLoadCurrentInCRMode();
                objtester.SetControllerConfiguration(ControllerConfigEnum.IDLE);

                // Runs after the port-specific call, so communication always ends in the true
                // setting.
                SetPort_Communication(true);
            }
            // Always false here. Results are read from testObj.
            return retStatus;
        }

        /// <summary>
        /// IsCC1Ra selects the CC line with the Ra termination. When it is true the load is on CC1
        /// and communication on CC2, otherwise the reverse, as the log messages state.
        /// </summary>
        public bool Current_Limit_VCONN_New(ref PDTestResult testObj, int Port,bool IsCC1Ra)
        {
            bool retStatus = false;
            try
            {
                // Picks the ADC channels of the loaded CC line for the port 1 contract.
                List<AppFrameWork.LSADC_Channel> LstLoadS_ADCChannel = null;
                if (IsCC1Ra)
                    LstLoadS_ADCChannel = new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.VCONN_CC1_VBUS_CURR_2, AppFrameWork.LSADC_Channel.VCONN_CC1_VBUS_5 };
                else
                    LstLoadS_ADCChannel = new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.VCONN_CC2_VBUS_4, AppFrameWork.LSADC_Channel.VCONN_CC2_VBUS_CURR_1 };

                if (Port == 1)
                {   //Port-1 trigger DPB
                    // Same 5V-3A contract setup as the VBUS test, using the port A giveback and
                    // cap-mismatch flags.
                    Configure_PDC objConfi = new Configure_PDC(1, 3, 3, 5);
                    // configure DUT RDO and negotiate 5V 3A
                    objConfi.setGivebackflag = ModuleHelper.TBT_EnableGivebackflagPortA;
                    objConfi.setCapMismatchbit = ModuleHelper.TBT_EnableCapMismatchPortA;
                    // EnableRa_CC1 is set before SimulatePDContract so the contract is made with
                    // Ra on CC1.
                    if (IsCC1Ra)
                        objComm.EnableRa_CC1 = true;
                    // Retval is stored but not checked. Attach is judged by Validate_DUT_Attach
                    // below.
                    ReturnStatus Retval = null;
                    // The two builds make the same contract call.
                    if (FWAppObj.FWHost.ApplicationType == AppType.C2GEN2)
                    {
                        Retval = objComm.SimulatePDContract(ControllerConfigEnum.DFP_Source5VDefault, RpValue.RpDef, null, objConfi, testObj.TestName, ADCcnlList: LstLoadS_ADCChannel);
                    }
                    else
                    {
                        Retval = objComm.SimulatePDContract(ControllerConfigEnum.DFP_Source5VDefault, RpValue.RpDef, null, objConfi, testObj.TestName, ADCcnlList: LstLoadS_ADCChannel);
                    }
                    // Waits 6 s after the contract before validating attach.
                    objComm.WaitFor(6000);
                }
                else
                {
                    if (IsCC1Ra)
                    {
                        // isCC1Raflip is true only while the port 2 contract is simulated and is
                        // cleared right after, so it reaches Simulate_PDC_Port only.
                        m_multiPortHelper.isCC1Raflip = true;
                        LstLoadS_ADCChannel = new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.VCONN_VBUS_CURR_1, AppFrameWork.LSADC_Channel.VCONN_VBUS_4 };
                    }
                    else
                        LstLoadS_ADCChannel = new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.VCONN_VBUS_CURR_2, AppFrameWork.LSADC_Channel.VCONN_VBUS_5 };

                    // Source offer for port 2: PDO index 0 with 3.00 A.
                    PsTestSelection PsPower = new PsTestSelection(0, true);
                    PsPower.Current = 3.00;
                    // configure tester as a source and trigger PD Contract
                    if (FWAppObj.FWHost.ApplicationType == AppType.C2GEN2)
                    {
                        // The two builds differ only in the last argument, false on C2GEN2 and
                        // true otherwise.
                        m_multiPortHelper.Simulate_PDC_Port(testObj.TestName, null, PsPower, ControllerConfigEnum.DFP_Source5VDefault, false, 2, false);
                    }
                    else
                    {
                        m_multiPortHelper.Simulate_PDC_Port(testObj.TestName, null, PsPower, ControllerConfigEnum.DFP_Source5VDefault, false, 2, true);
                    }
                    objComm.WaitFor(6000);

                    m_multiPortHelper.isCC1Raflip = false;
                    // Switches communication to UFP so the port B request messages are captured.
                    PD_Controller.CommPORT = CommunicationPORT.UFP;
                }
                // Validate UUT attach
                if (m_multiPortHelper.Validate_DUT_Attach(testObj, Port, false))
                {
                    // refresh DUT capabilities
                    // there cannot be any change in source caps in this test.
                    m_multiPortHelper.UpdatePDOFromLatestCapabilities(1);
                    // Refreshes both PDO lists. Unlike the VBUS test, the capability message is
                    // not kept, so no EPR path exists here.
                    m_multiPortHelper.UpdatePDOFromLatestCapabilities(2);
                    List<PsTestSelection> PDOList = null;
                    // get  5v-3A PDO
                    if (Port == 1)
                    {
                        PDOList = ModuleHelper.SourcePDOs_PortA;
                        // The first argument marks port A, and both lists are passed.
                        ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, testObj);// validate this conditions for TBT test cases
                    }
                    else
                    {
                        PDOList = ModuleHelper.SourcePDOs_PortB;
                        ModuleHelper.Validate_Thunderbolt_MaxPDO(false, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, testObj);// validate this conditions for TBT test cases
                    }
                    // Same 5V-3A selection with fallback to the first PDO as in the VBUS test.
                    PsTestSelection SelectedPDO = m_multiPortHelper.Get5V_3APDOFromList(PDOList);
                    // if source doesn't have a 5V-3A source PDO, consider source PDO @ index 0
                    if (SelectedPDO == null)
                    {
                        if (PDOList != null && PDOList.Count > 0)
                        {
                            SelectedPDO = PDOList[0]; // if no 5v-3a consider first source PDO, there shal atleast be one besicPDO
                        }
                    }

                    if (SelectedPDO != null)
                    {
                        #region Reduced Operating Phase Current Verification after issuing cap-mismatch
                        // Starts false so a failed request is reported through st.GetError().
                        ReturnStatus st = new ReturnStatus(false);
                        PDMessage objReq = null;
                        PDMessage objCap = null;
                        PDMessage objCfg = null;
                        // The sub-report is created before the request so a request failure can be
                        // recorded in it.
                        PDTestResult PortRepot_CLVCONN = new PDTestResult(testObj.TestName + "_PDO# " + (SelectedPDO.PsIndex + 1).ToString(), 0);

                        if (Port == 1)
                        {
                            objComm.GetMsgCount(1);
                            // Both SREQ settings use CapMismatch_Unchecked here, unlike the VBUS
                            // test where SREQ_2 takes objReqcfg.
                            objtester.RequestPacketSetting(USbRegCode.SREQ_2, (uint)(SelectedPDO.PsIndex + 1), SelectedPDO.Current, SelectedPDO.Current, ModuleHelper.TBT_EnableGivebackflagPortA, ModuleHelper.TBT_EnableCapMismatchPortA, false, true, Request_Cfg_Type.CapMismatch_Unchecked);
                            objtester.RequestPacketSetting(USbRegCode.SREQ_3, (uint)(SelectedPDO.PsIndex + 1), SelectedPDO.Current, SelectedPDO.Current, ModuleHelper.TBT_EnableGivebackflagPortA, ModuleHelper.TBT_EnableCapMismatchPortA, false, false, Request_Cfg_Type.CapMismatch_Unchecked);
                            // Waits for a message-count change from the saved index, then 5 s more
                            // before reading port 1 messages.
                            objComm.VerifyChgInMsgCnt(1, 6, 8, objComm.m_PrevMsgind, CommunicationPORT.DFP);
                            objComm.WaitFor(5000);
                            List<PDMessage> lstCMMsg = m_multiPortHelper.GetUpdatedMsgList(1);
                            // Confirms the request for position PsIndex + 1 without checking its
                            // current.
                            st = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(lstCMMsg, SelectedPDO.PsIndex + 1, out objReq, out objCap, out objCfg);
                            // The log records which CC line carries the VCONN load and which
                            // carries communication.
                            if (IsCC1Ra)
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, DateTime.Now.ToLongTimeString() + ": " + String.Format("Tester Loading VCONN on Port:(A), CC1 line, Communication is on CC2.Return status {0}", st.Status), DebLogIdentifier.None);
                            else
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, DateTime.Now.ToLongTimeString() + ": " + String.Format("Tester Loading VCONN on Port:(A), CC2 line, Communication is on CC1.Return status {0}", st.Status), DebLogIdentifier.None);
                        }
                        else
                        {
                            // Port B request pair with the port B flags. The message count is
                            // taken on port 2 first.
                            objComm.GetMsgCount(2);
                            objtester.RequestPacketSetting(USbRegCode.SREQ_2, (uint)(SelectedPDO.PsIndex + 1), SelectedPDO.Current, SelectedPDO.Current, ModuleHelper.TBT_EnableGivebackflagPortB, ModuleHelper.TBT_EnableCapMismatchPortB, false, true, Request_Cfg_Type.CapMismatch_Unchecked);
                            objtester.RequestPacketSetting(USbRegCode.SREQ_3, (uint)(SelectedPDO.PsIndex + 1), SelectedPDO.Current, SelectedPDO.Current, ModuleHelper.TBT_EnableGivebackflagPortB, ModuleHelper.TBT_EnableCapMismatchPortB, false, false, Request_Cfg_Type.CapMismatch_Unchecked);
                            objComm.VerifyChgInMsgCnt(1, 6, 8, objComm.m_PrevMsgind, CommunicationPORT.DFP);
                            objComm.WaitFor(5000);
                            List<PDMessage> lstCMD = m_multiPortHelper.GetUpdatedMsgList(2);
                            // The port B parser returns no config message. Its last argument is 0
                            // as in the VBUS test.
                            st = m_multiPortHelper.GetRequestPacket_PortBWithoutCurrentValidation(lstCMD, SelectedPDO.PsIndex + 1, out objReq, out objCap, 0);

                            if (IsCC1Ra)
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, DateTime.Now.ToLongTimeString() + ": " + String.Format("Tester Loading VCONN on Port:(B), CC1 line, Communication is on CC2.Return status {0}", st.Status), DebLogIdentifier.None);
                            else
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, DateTime.Now.ToLongTimeString() + ": " + String.Format("Tester Loading VCONN on Port:(B), CC2 line, Communication is on CC1.Return status {0}", st.Status), DebLogIdentifier.None);
                        }
                        //Validate current ceased from DUT
                        if (st.Status)
                            m_multiPortHelper.RunVCONNCeaseCurrent(ref PortRepot_CLVCONN, Port, IsCC1Ra);
                        else
                        {
                            // The failure goes to the sub-report, not to testObj directly.
                            PortRepot_CLVCONN.UpdateTestResult(TestResult.Fail);
                            PortRepot_CLVCONN.UpdateTestDesc(st.GetError(), -1, false);
                        }


                        #endregion
                        // Aborted sub-reports are left out. Any other result, Fail included, is
                        // added.
                        if (!(PortRepot_CLVCONN.TestResult == TestResult.Aborted))
                        {
                            testObj.AddTest(PortRepot_CLVCONN);

                        }
                    }
                    else
                    {
                        // Reached only when the port has no PDOs.
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("DUT could not sent 5V, 3A in Port " + Port.ToString() + ".", -1, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the method name directly followed by the exception text and swallows it, so
                // the finally cleanup still runs.
                retStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOTerm, MethodInfo.GetCurrentMethod().Name + ex, DebLogIdentifier.None);
            }
            finally
            {
                // Port 2 restores communication with false and any other port with true.
                if (Port == 2)
                {

                    SetPort_Communication(false);

                }

                else
                {

                    SetPort_Communication(true);

                }
                // Turns the load off and returns the controller to IDLE. Unlike the VBUS test,
                // this cleanup does not stop CR-mode loading or repeat
                // SetPort_Communication(true).
                objtester.ConfigEload(false);
                objtester.SetControllerConfiguration(ControllerConfigEnum.IDLE);
            }
            // Always false. Results are carried in testObj.
            return retStatus;
        }
    }
}
