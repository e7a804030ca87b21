/*
 * Builds firmware message groups (FwMsgGrp lists of FwMsgCfg entries) for source-side compliance
 * tests, and runs the E22, E25 and E26 test routines that drive the tester through objTester,
 * ObjCommunication and objHelper. The test routines set up a PD contract with SimulatePDContract,
 * inject or configure messages, and then read the captured CC line traffic in
 * ObjCommunication.m_StrmSrv.GetCCLineMsg to record per-step results in testObj.TestResultObject.
 * The builders that read raw bytes from objTester.m_databuffer_PDC first turn off IsTesterCommEn,
 * copy the buffer right after each tester call, and turn it back on before returning. Most test
 * paths clear ObjCommunication.configvdm and call Stop_Service before they return, so the next
 * test starts from a stopped service.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory 
    {
        /// <summary>
        /// Builds a one-entry group holding only a Revision message header, created with the same
        /// header arguments (2, 0, false) as the other control messages in this file.
        /// </summary>
        private FwMsgGrp Config_SRC_Tests13_14()
        {
            FwMsgGrp objGrp = new FwMsgGrp();

            try
            {
              FwMsgCfg PDMsg_o = null;
              if (PDMsg_o == null)
              {
                  PDMsg_o = new FwMsgCfg(true, true);
                  PDMsg_o.UpdateHeader(MsgType.Revision, 2, 0, false);
                  objGrp.msgList.Add(PDMsg_o);
              }
            }
            catch (Exception ex)
            {
                // On any exception the caller gets a new empty group instead of a partly filled
                // one, and the exception text goes to the debug log.
                objGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorDetail, "PD3_CTS_Factory-> Config_SRC_Tests13_14()" + ex, DebLogIdentifier.Default);
            }
            return objGrp;
        }
        /// <summary>
        /// Builds a two-entry group: a DrSwap header followed by a vendor-defined message whose
        /// single data word is 1, encoded according to the DUT's chunking mode.
        /// </summary>
        private FwMsgGrp Config_SRC_Tests15()
        {
            FwMsgGrp objGrp = new FwMsgGrp();
            try
            {
                FwMsgCfg PDMsg_o = null;
                FwMsgCfg PDMsg2_o = null;

                if (PDMsg_o == null)
                {
                    PDMsg_o = new FwMsgCfg(true, true);
                    PDMsg_o.UpdateHeader(MsgType.DrSwap, 2, 0, false);
                    objGrp.msgList.Add(PDMsg_o);

                    PDMsg2_o = new FwMsgCfg(true, true);
                    PDMsg2_o.UpdateHeader(MsgType.VenderDefinedMsg, 2, 1, true);

                    uint dat = 1;
                    uint datVdm = dat;
                    // Chunked DUT: the word is sent as a uint payload with bit 15 set, so 1
                    // becomes 0x8001. Unchunked DUT: the value is appended directly to MsgHdrPld
                    // as three bytes.
                    if (!ObjCommunication.IsDUTUnChunked)
                    {
                        datVdm = dat | 0x8000;
                        PDMsg2_o.UpdatePayload(new List<uint>() { datVdm });
                    }
                    else
                    {
                        // Little-endian, low 24 bits only: 1 becomes the bytes 0x01, 0x00, 0x00.
                        // Any bits above bit 23 are not sent.
                        PDMsg2_o.MsgHdrPld.Add((byte)(datVdm & 0xFF));
                        PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 8) & 0xFF));
                        PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 16) & 0xFF));
                    }
                    objGrp.msgList.Add(PDMsg2_o);
                }
            }
            catch (Exception ex)
            {
                objGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorDetail, "PD3_CTS_Factory-> Config_SRC_Tests15()" + ex, DebLogIdentifier.Default);
            }
            return objGrp;
        }
        /// <summary>
        /// Builds a group of one DrSwap header followed by eight vendor-defined messages. Each VDM
        /// value has 1 in its low 16 bits and a step count from 0 to 7 in its upper 16 bits. Every
        /// VDM is encoded with the same chunked/unchunked rule as Config_SRC_Tests15.
        /// </summary>
        private FwMsgGrp Config_SRC_Tests16()
        {
            FwMsgGrp objGrp = new FwMsgGrp();

            try
            {
                FwMsgCfg PDMsg_o = null;
                FwMsgCfg PDMsg2_o = null;

                uint VDMD = 0;
                uint datVdm = 0;

                PDMsg_o = new FwMsgCfg(true, true);
                PDMsg_o.UpdateHeader(MsgType.DrSwap, 2, 0, false);
                objGrp.msgList.Add(PDMsg_o);

                PDMsg2_o = new FwMsgCfg(true, true);
                PDMsg2_o.UpdateHeader(MsgType.VenderDefinedMsg, 2, 1, true);
                VDMD = 1;
                datVdm = VDMD;

                // Chunked DUT: VDMD | 0x8000, so 1 is sent as the uint 0x8001. Unchunked DUT:
                // three raw little-endian bytes go into MsgHdrPld.
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    datVdm = VDMD | 0x8000;
                    PDMsg2_o.UpdatePayload(new List<uint>() { datVdm });
                }
                else
                {
                    PDMsg2_o.MsgHdrPld.Add((byte)(datVdm & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 8) & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 16) & 0xFF));
                }
                objGrp.msgList.Add(PDMsg2_o);

                PDMsg2_o = new FwMsgCfg(true, true);
                PDMsg2_o.UpdateHeader(MsgType.Get_Battery_Status, 2, 1, true);

                PDMsg2_o = new FwMsgCfg(true, true);
                PDMsg2_o.UpdateHeader(MsgType.VenderDefinedMsg, 2, 1, true);

  
                // The second VDM carries 0x10001. A chunked DUT gets 0x18001; an unchunked DUT
                // gets the bytes 0x01, 0x00, 0x01.
                VDMD = 0x10001;
                datVdm = VDMD;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    datVdm = VDMD | 0x8000;
                    PDMsg2_o.UpdatePayload(new List<uint>() { datVdm });
                }  
                else
                {
                    PDMsg2_o.MsgHdrPld.Add((byte)(datVdm & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 8) & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 16) & 0xFF));
                }
                objGrp.msgList.Add(PDMsg2_o);

                PDMsg2_o = new FwMsgCfg(true, true);
                PDMsg2_o.UpdateHeader(MsgType.VenderDefinedMsg, 2, 1, true);

                // The upper 16 bits count up by one for each message, so 0x20001 becomes 0x28001
                // when chunked, or the bytes 0x01, 0x00, 0x02 when unchunked.
                VDMD = 0x20001;
                datVdm = VDMD;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    datVdm = VDMD | 0x8000;
                    PDMsg2_o.UpdatePayload(new List<uint>() { datVdm });
                }   
                else
                {
                    PDMsg2_o.MsgHdrPld.Add((byte)(datVdm & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 8) & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 16) & 0xFF));
                }
                objGrp.msgList.Add(PDMsg2_o);

                PDMsg2_o = new FwMsgCfg(true, true);
                PDMsg2_o.UpdateHeader(MsgType.VenderDefinedMsg, 2, 1, true);

                // 0x30001 is sent as 0x38001 when chunked, or as 0x01, 0x00, 0x03 when unchunked.
                VDMD = 0x30001;
                datVdm = VDMD;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    datVdm = VDMD | 0x8000;
                    PDMsg2_o.UpdatePayload(new List<uint>() { datVdm });
                }                
                else
                {
                    PDMsg2_o.MsgHdrPld.Add((byte)(datVdm & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 8) & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 16) & 0xFF));
                }
                objGrp.msgList.Add(PDMsg2_o);

                PDMsg2_o = new FwMsgCfg(true, true);
                PDMsg2_o.UpdateHeader(MsgType.VenderDefinedMsg, 2, 1, true);

                VDMD = 0x40001;
                datVdm = VDMD;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    datVdm = VDMD | 0x8000;
                    PDMsg2_o.UpdatePayload(new List<uint>() { datVdm });
                }                
                else
                {
                    PDMsg2_o.MsgHdrPld.Add((byte)(datVdm & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 8) & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 16) & 0xFF));
                }
                objGrp.msgList.Add(PDMsg2_o);

                PDMsg2_o = new FwMsgCfg(true, true);
                PDMsg2_o.UpdateHeader(MsgType.VenderDefinedMsg, 2, 1, true);

                VDMD = 0x50001;
                datVdm = VDMD;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    datVdm = VDMD | 0x8000;
                    PDMsg2_o.UpdatePayload(new List<uint>() { datVdm });
                }                
                else
                {
                    PDMsg2_o.MsgHdrPld.Add((byte)(datVdm & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 8) & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 16) & 0xFF));
                }
                objGrp.msgList.Add(PDMsg2_o);

                PDMsg2_o = new FwMsgCfg(true, true);
                PDMsg2_o.UpdateHeader(MsgType.VenderDefinedMsg, 2, 1, true);

                VDMD = 0x60001;
                datVdm = VDMD;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    datVdm = VDMD | 0x8000;
                    PDMsg2_o.UpdatePayload(new List<uint>() { datVdm });
                } 
                else
                {
                    PDMsg2_o.MsgHdrPld.Add((byte)(datVdm & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 8) & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 16) & 0xFF));
                }

                objGrp.msgList.Add(PDMsg2_o);

                PDMsg2_o = new FwMsgCfg(true, true);
                PDMsg2_o.UpdateHeader(MsgType.VenderDefinedMsg, 2, 1, true);

                // The last VDM, 0x70001, becomes 0x78001 when chunked, or 0x01, 0x00, 0x07 when
                // unchunked.
                VDMD = 0x70001;
                datVdm = VDMD;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    datVdm = VDMD | 0x8000;
                    PDMsg2_o.UpdatePayload(new List<uint>() { datVdm });
                } 
                else
                {
                    PDMsg2_o.MsgHdrPld.Add((byte)(datVdm & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 8) & 0xFF));
                    PDMsg2_o.MsgHdrPld.Add((byte)((datVdm >> 16) & 0xFF));
                }
                objGrp.msgList.Add(PDMsg2_o);
            }
            catch (Exception ex)
            {
                objGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorDetail, "PD3_CTS_Factory-> Config_SRC_Tests16()" + ex, DebLogIdentifier.Default);
            }
            return objGrp;
        }
        /// <summary>
        /// Builds a one-entry Get_Manufacturer_Info group with a single data word of 2.
        /// </summary>
        private FwMsgGrp Config_SRC_Tests18_19()
        {
            FwMsgGrp objGrp = new FwMsgGrp();

            try
            {
                FwMsgCfg PDMsg_o = null;
                if (PDMsg_o == null)
                {
                    PDMsg_o = new FwMsgCfg(true, true);
                    PDMsg_o.UpdateHeader(MsgType.Get_Manufacturer_Info, 2, 1, true);
                    uint datVdm = 2;
                    // For a chunked DUT, 0x8002 is 2 with bit 15 set, matching the 0x8000 OR used
                    // for the VDMs above. An unchunked DUT gets the plain value 2, and both cases
                    // go through UpdatePayload.
                    if (!ObjCommunication.IsDUTUnChunked) datVdm = 0x8002;
                    PDMsg_o.UpdatePayload(new List<uint>() { datVdm });
                    objGrp.msgList.Add(PDMsg_o);
                }
            }    
            catch (Exception ex)
            {
                objGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorDetail, "PD3_CTS_Factory-> Exe_SRC_Tests18_19()" + ex, DebLogIdentifier.Default);
            }
            return objGrp;
        }
        /// <summary>
        /// Builds a one-entry group holding only an FrSwap header.
        /// </summary>
        private FwMsgGrp Config_SRC_Tests27_28()
        {
            FwMsgGrp objGrp = new FwMsgGrp();

            try
            {
                FwMsgCfg PDMsg_o = null;
                if (PDMsg_o == null)
                {
                    PDMsg_o = new FwMsgCfg(true, true);
                    PDMsg_o.UpdateHeader(MsgType.FrSwap, 2, 0, false);
                    objGrp.msgList.Add(PDMsg_o);
                }
            }
            catch (Exception ex)
            {
                objGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorDetail, "PD3_CTS_Factory-> Config_SRC_Tests27_28()" + ex, DebLogIdentifier.Default);
            }
            return objGrp;
        }


        //--------------------------------SRC----------------------------------

        #region SRC3_E22_Cable_Type_Detection
        public bool SRC3_E22_Cable_Type_Detection(TestCaseDetails testObj)
        {
            // The verdict is recorded in testObj.TestResultObject. The returned bool is true only
            // on the two not-applicable exits and false on the contract-failure exits.
            bool returnvalue = false;
            try
            {
                objTester.IsTesterCommEn = true;
                // Reads the captive-cable VIF element. The test is marked NA only when the status
                // can be read and is YES. It then returns true before any contract is started, so
                // no Stop_Service is needed on that path.
                Status? captiveCable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Captive_Cable_Enable);
                if (ModuleHelper.TryGetVIFElementStatus_New(captiveCable, testObj.TestResultObject, USB_PD_Module_C2_Enums.VIF_Captive_Cable_Enable, true) && captiveCable == Status.YES)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Test case is not applicable to Captive cable devices.");
                    return true;
                }
                // The first contract runs with the tester configured as a detached-cable UFP and a
                // fresh ConfigVDMonPDC, so no Discover ID setting is carried over from an earlier
                // test.
                objTester.SetControllerConfiguration(ControllerConfigEnum.TestConfg_UFP_Cable_Detach);
                PDTestResult testRes_Cur = new PDTestResult(testObj.DisplayName + "_1", 1);
                ObjCommunication.configvdm = new ConfigVDMonPDC();

                objTester.IsTesterCommEn = true;
                List<uint> DiscID = new List<uint>();
                DiscID.Add(0xFF008041);
                DiscID.Add(0x58000000);
                DiscID.Add(0x00000000);
                DiscID.Add(0x00030000);
                DiscID.Add(0x00082E42);
                // The five data words are loaded into DiscIDPDOlst with bconfigDiscIDSOP_P and
                // bEnAllSOP set, so SimulatePDContract runs with this Discover ID response
                // configured.
                ObjCommunication.configvdm.bconfigDiscIDSOP_P = true;
                ObjCommunication.configvdm.bEnAllSOP = true;
                ObjCommunication.configvdm.DiscIDPDOlst.AddRange(DiscID);
                ReturnStatus retStatus = ObjCommunication.SimulatePDContract(ControllerConfigEnum.TestConfg_Sink, RpValue.Default, null, new Configure_PDC(MsgType.Source_Capability), testObj.DisplayName, true, null, true);

                // On contract failure, the result and error text come from retStatus. configvdm is
                // cleared and the service is stopped before returning false.
                if (!retStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(retStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retStatus.GetError());
                    ObjCommunication.configvdm = null;
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                // The source PDOs are parsed from every captured CC line message of the first
                // contract.
                List<PsTestSelection> objCapList = objHelper.GetPDOList_SrcPkt(ObjCommunication.m_StrmSrv.GetCCLineMsg);
                bool bVsetCur = false;
                // Looks for any PDO above the limits. For non-APDO entries the limits are 3.0 A
                // and 20.0 V, and for APDOs they are 3.0 A and 21.0 V. For example, a fixed 20 V /
                // 5 A PDO sets the flag, while an APDO at 21.0 V / 3.0 A does not, because both
                // comparisons are strictly greater.
                for (int i = 0; i < objCapList.Count; i++)
                { 
                    if (objCapList[i].supplytype != PowerSupplyType.APDO)
                    {
                        if (objCapList[i].Current > 3.0 || objCapList[i].Voltage > 20.0)
                        {
                            bVsetCur = true;
                            break;
                        }
                    }
                    else
                    {
                        if (objCapList[i].Current > 3.0 || objCapList[i].Voltage > 21.0)
                        {
                            bVsetCur = true;
                            break;
                        }
                    }
                }
                // The SOP' Discover ID initiated by the DUT is only checked when the DUT offers
                // more than the limits. A null match from Get_PDMessage means no such message was
                // found in the capture, and step 1 fails.
                if (bVsetCur)
                {
                    ValidateMsgSeq objValid = new ValidateMsgSeq(VDM_CMD.Discover_ID, VDM_CMD_Type.Initiator, false, 0, SOP_TYPE.SOP_P_C, 0, MsgType.Source_Capability);
                    PDMessage MatchedMsg = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, objValid, SOP_TYPE.SOP_P_C);
                    if (MatchedMsg == null)
                    {
                        testRes_Cur.UpdateTestResult(TestResult.Fail);
                        testRes_Cur.UpdateTestDesc("DUT failed to initiate Discover-ID");
                    }
                    else
                        testRes_Cur.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    // If no PDO exceeds the limits, step 1 is recorded as NA. The method cleans up
                    // and returns true without running step 2.
                    testRes_Cur.UpdateTestResult(TestResult.NA);
                    testRes_Cur.UpdateTestDesc("DUT incapable to offer current >3A or voltage >20V");
                    testObj.TestResultObject.AddTest(testRes_Cur);
                    ObjCommunication.configvdm = null;
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return true;
                }
                testObj.TestResultObject.AddTest(testRes_Cur);

                // Step 2 repeats the contract with the tester in cable-tester mode and a second
                // Discover ID list, which differs from the first only in its final word. The DUT's
                // new PDOs must then stay within the same limits.
                PDTestResult testRes_Vol = new PDTestResult(testObj.DisplayName + "_2", 2);
                objTester.PrepareCableTesterMode(5, false, true, true);
                ObjCommunication.configvdm = new ConfigVDMonPDC();
                List<uint> DiscIDV = new List<uint>();
                DiscIDV.Add(0xFF008041);
                DiscIDV.Add(0x58000000);
                DiscIDV.Add(0x00000000);
                DiscIDV.Add(0x00030000);
                DiscIDV.Add(0x00082822);
                ObjCommunication.configvdm.bconfigDiscIDSOP_P = true;
                ObjCommunication.configvdm.bEnAllSOP = true;
                ObjCommunication.configvdm.DiscIDPDOlst.AddRange(DiscIDV);
                // GetMsgCount(1) is called before the second contract, and m_PrevMsgind is used
                // below as the start index of the messages judged for this step.
                ObjCommunication.GetMsgCount(1);
                retStatus = ObjCommunication.SimulatePDContract(ControllerConfigEnum.TestConfg_Sink, RpValue.Default, null, new Configure_PDC(MsgType.Source_Capability), testObj.DisplayName, true, null, false);
                if (!retStatus.Status)
                {
                    testRes_Vol.UpdateTestResult(retStatus.PDCtestRes);
                    testRes_Vol.UpdateTestDesc(retStatus.GetError());
                    testObj.TestResultObject.AddTest(testRes_Vol);
                    ObjCommunication.configvdm = null;
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                // Only messages from m_PrevMsgind to the end are parsed, so PDOs from the first
                // contract are not judged again. For example, with 40 messages and m_PrevMsgind at
                // 25, the range holds 15 messages. A start index beyond Count makes GetRange
                // throw, which ends in the catch block.
                List<PDMessage> matchPkt = ObjCommunication.m_StrmSrv.GetCCLineMsg.GetRange(ObjCommunication.m_PrevMsgind, ObjCommunication.m_StrmSrv.GetCCLineMsg.Count - ObjCommunication.m_PrevMsgind);
                objCapList = objHelper.GetPDOList_SrcPkt(matchPkt);

                // The limits are the same as in step 1, but here any PDO above them means the DUT
                // did not adapt its offer to the cable, so the step fails.
                bool bVset = false;
                for (int i = 0; i < objCapList.Count; i++)
                {
                    if (objCapList[i].supplytype != PowerSupplyType.APDO)
                    {
                        if (objCapList[i].Current > 3.0 || objCapList[i].Voltage > 20.0)
                        {
                            bVset = true;
                            break;
                        }
                    }
                    else
                    {
                        if (objCapList[i].Current > 3.0 || objCapList[i].Voltage > 21.0)
                        {
                            bVset = true;
                            break;
                        }
                    }
                }
                if (bVset)
                {
                    testRes_Vol.UpdateTestResult(TestResult.Fail);
                    testRes_Vol.UpdateTestDesc("DUT Source capabilities exceeded Cable Current and VBUS handling");
                }
                else
                    testRes_Vol.UpdateTestResult(TestResult.Pass);
                testObj.TestResultObject.AddTest(testRes_Vol);
            }
            catch (Exception ex)
            {
                returnvalue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorDetail, "ComplianceFactoryRev3-> SRC3_E22_Cable_Type_Detection()" + ex, DebLogIdentifier.Default);
            }
            // Shared cleanup for the normal path and for exceptions. The early returns above
            // perform the same two steps themselves.
            ObjCommunication.configvdm = null;
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            return returnvalue;
        }
        #endregion

        #region SRC3_E25_Receiving_chunked_extended_message
        /// <summary>
        /// Delegates the whole test to Receiving_chunked_extended_message with the tester as a sink
        /// on SOP. The return value does not reflect that call's outcome, and any exception is
        /// logged.
        /// </summary>
        public bool SRC3_E25_Receiving_chunked_extended_message(TestCaseDetails testObj)
        {
            bool returnvalue = false;
            try
            {
                Receiving_chunked_extended_message(testObj, ControllerConfigEnum.TestConfg_Sink, SOP_TYPE.SOP);
            }
            catch (Exception ex)
            {
                returnvalue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorDetail, "ComplianceFactoryRev3-> SRC3_E25_Receiving_chunked_extended_message()" + ex, DebLogIdentifier.Default);
            }
            return returnvalue;
        }
        #endregion

        #region SRC3_E26_Soft_Reset
        /// <summary>
        /// Builds a three-entry ConfigMsg group. The first two entries are raw byte records taken
        /// from m_databuffer_PDC, and the third is a Soft_Reset header.
        /// </summary>
        public FwMsgGrp Config_SRC3_E26_Soft_Reset()
        {
            FwMsgGrp objGrp = null;
            try
            {
                objGrp = new FwMsgGrp();
                objGrp.cfgType = FwMsgCfgType.ConfigMsg;

                // Tester communication stays off while the group is built and is turned back on in
                // both the catch block and before the return.
                objTester.IsTesterCommEn = false;
                FwMsgCfg PDMsg_o = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The GoodCRC setting for Power_Supply_Request is applied first. m_databuffer_PDC
                // is copied right away with AddRange, because the next tester call reuses the same
                // buffer.
                objTester.DisableGoodCRC_IndivdualPDMessage(MsgType.Power_Supply_Request, false);                
                PDMsg_o.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                objGrp.msgList.Add(PDMsg_o);

                PDMsg_o = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The second record gets a TxTimer of 1 and holds the buffer bytes left after the
                // source VBUS-off configuration call. It must therefore be copied after that call
                // and before any other tester call.
                PDMsg_o.TxTimer = 1;                
                objTester.SetControllerConfiguration(ControllerConfigEnum.SourceVbus_Off_UpperLimitLimitCFG);
                PDMsg_o.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                objGrp.msgList.Add(PDMsg_o);

                // Unlike the first two entries, this one is built through the header API, not from
                // raw buffer bytes.
                PDMsg_o = new FwMsgCfg(true, false, SOP_TYPE.SOP, false);
                PDMsg_o.UpdateHeader(MsgType.Soft_Reset, 2, 0, false);
                objGrp.msgList.Add(PDMsg_o);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                // Callers receive null instead of a partial group when building fails.
                objGrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorDetail, "ComplianceFactoryRev3-> Config_SRC3_E26_Soft_Reset()" + ex, DebLogIdentifier.Default);
            }

            objTester.IsTesterCommEn = true;
            return objGrp;
        }
        /// <summary>
        /// Runs a source contract, replays the Soft_Reset group as a manual message group, and then
        /// checks the capture for a tester Soft_Reset followed by a DUT Accept before validating
        /// response timing.
        /// </summary>
        public bool SRC3_E26_Soft_Reset_sent_regardless_of_Rp_value(TestCaseDetails testObj)
        {
           bool returnvalue = false;
           
            int prevGetSrcIndex = 0;
            try
            {
                // The "_Source" suffix on the capture name matches the name passed to Stop_Service
                // at the end of the method.
                ReturnStatus retStatus = ObjCommunication.SimulatePDContract(ControllerConfigEnum.TestConfg_Sink, RpValue.Default, null, new Configure_PDC(MsgType.Source_Capability), testObj.DisplayName + "_Source", true, null, true);

                if (!retStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(retStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retStatus.GetError());
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                    FwMsgGrp objConfMsg = Config_SRC3_E26_Soft_Reset();

                    // The message count is taken before the group is loaded and triggered with
                    // ManualMsgGroup. The wait for m_captureDelay then gives the capture time to
                    // collect the DUT's replies.
                    ObjCommunication.GetMsgCount(1);
                    objTester.ConfigGroupMsgs(objConfMsg, FwMsgGroupCategory.Manual);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.ManualMsgGroup);
                    ObjCommunication.WaitFor(m_captureDelay);
                    //Verify CCline changes
                    ObjCommunication.VerifyChangeInMsgCount(2, 4, 2);
                    bool bSR = false, bCS = false;
                    // Each tester Soft_Reset updates prevGetSrcIndex, and the scan stops at the
                    // first DUT Accept that follows one. An Accept seen before any tester
                    // Soft_Reset is ignored. Example: tester Soft_Reset at index 12 and DUT Accept
                    // at 13 give bSR and bCS true with prevGetSrcIndex 12.
                    for (int ind = 0; ind < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; ind++)
                    {
                        //Soft reset
                        if (ObjCommunication.m_StrmSrv.GetCCLineMsg[ind].msgType == MsgType.Soft_Reset && ObjCommunication.m_StrmSrv.GetCCLineMsg[ind].IsTesterMsg)
                        {
                            bSR = true;
                            prevGetSrcIndex = ind;
                        }
                        if (bSR && ObjCommunication.m_StrmSrv.GetCCLineMsg[ind].msgType == MsgType.Accept && !ObjCommunication.m_StrmSrv.GetCCLineMsg[ind].IsTesterMsg)
                        {
                            bCS = true;
                            break;
                        }
                    }
                    // Outcomes: no tester Soft_Reset captured gives Inconclusive. A Soft_Reset
                    // without a later DUT Accept gives Fail. Both present leads to the timing
                    // check.
                    if (bSR)
                    {
                        if (bCS)
                        {
                            ValidateMsgSeq objValid = new ValidateMsgSeq(MsgType.Power_Supply_Request, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD_Resetting);
                            ValidateMsgSeq objSecValid = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD_Resetting);
                            // The timing check starts at the Soft_Reset index found above, with
                            // limits 30.0 and -1.0. It writes its verdict straight into
                            // testObj.TestResultObject.
                            objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, objValid, objSecValid, 30.0, -1.0, false, prevGetSrcIndex);
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to Send SoftReset message");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                        testObj.TestResultObject.UpdateTestDesc("Could not able to Capture Get_Source Cap message, verify Protocol Capture and re-run if required.");
                    }
            }
            catch (Exception ex)
            {
                returnvalue = false;
                // On an exception the two UFP sink configurations are applied here, and then again
                // with the rest of the cleanup below.
                objTester.SetControllerConfiguration(ControllerConfigEnum.UFP1p5A_CC1_SinkInit_500ms_CCBusyCfg);
                objTester.SetControllerConfiguration(ControllerConfigEnum.UFP3p0A_CC1_SinkInit_500ms_CCBusyCfg);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorDetail, "ComplianceFactoryRev3-> SRC3_E26_Soft_Reset_sent_regardless_of_Rp_value()" + ex, DebLogIdentifier.Default);
            }
            // Cleanup runs on every path after the contract: the two UFP sink configurations, a
            // product-info fetch, stopping the "_Source" capture, and resetting the not-to-send
            // counter.
            objTester.SetControllerConfiguration(ControllerConfigEnum.UFP1p5A_CC1_SinkInit_500ms_CCBusyCfg);
            objTester.SetControllerConfiguration(ControllerConfigEnum.UFP3p0A_CC1_SinkInit_500ms_CCBusyCfg);
            objTester.SetControllerConfiguration(ControllerConfigEnum.Fetch_dutProductInfo);
            ObjCommunication.Stop_Service(testObj.DisplayName+ "_Source", true, testObj);
            //Back to default
            objTester.CfgCnt_Not_To_Send_Packet(0, MsgType.Source_Capability, VDM_CMD.DisAck);
            return returnvalue;
        }
        #endregion

        #region //SRC3_E29
        /// <summary>
        /// Builds a one-entry group from the bytes that PPS_Auto_Request leaves in
        /// m_databuffer_PDC. The objconfig argument is not read.
        /// </summary>
        public FwMsgGrp Config_SRC3_E29(Configure_PDC objconfig)
        {
            FwMsgGrp objGrp = null;
            try
            {
                objGrp = new FwMsgGrp();
                objTester.IsTesterCommEn = false;
                FwMsgCfg PDMsg_o = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                // The buffer is copied right after the call, while tester communication is off, in
                // the same way as the E26 builder.
                objTester.PPS_Auto_Request(true, 12, false, 0x1082, 0x3081900A);
                PDMsg_o.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                objGrp.msgList.Add(PDMsg_o);
            }
            catch (Exception ex)
            {
                objGrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorDetail, "ComplianceFactoryRev3-> Config_SRC3_E29()" + ex, DebLogIdentifier.Default);
            }
            // Tester communication is turned back on whether or not building succeeded, and
            // callers get null on failure.
            objTester.IsTesterCommEn = true;
            return objGrp;
        }

        #endregion
    }
}
