/*
 * Builds and grades a USB PD protocol test in which, after a vendor-defined Discover Identity
 * message, the tester sends a Get_Battery_Cap message carrying the value 8 in bits 16..23 of its
 * payload. Configure fills m_ObjConfHelp's after-PDC message group. When the firmware does not
 * implement the test, it does this twice: first in chunked form, then again after the group is
 * cleared, in the form the device's unchunked-message support calls for. Validate runs base
 * validation and the PC/CP assertion check. In firmware mode it then walks every supported PD
 * mode, finds the exchange in the captured port A stream, and records checks on the first reply,
 * the reply type to Get_Battery_Cap, and the fields of a Battery_Capabilities reply. IsFWImple,
 * set once in the constructor, picks the path in both Configure and Validate; PreVal registers
 * step conditions before base.Validate runs.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using static SelvaDex.USB_PD_Module_C2_Enums;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Configure writes the message group, request message and tester fields held on m_ObjConfHelp;
    /// Validate later reads the captured port A stream and message lists through that same object
    /// and m_ObjPD2Helper.
    /// </summary>
    class TEST_PD_PROT_PORT_3_4_Invalid_Battery_Cap : USBPD_2_TestCase
    {
        /// <summary>
        /// Holds 8, the same number ConfigureInvalidGetBatteryCap places in bits 16..23 of the
        /// Get_Battery_Cap payload through its own local.
        /// </summary>
        uint batCapRef = 8;

        public override SupportedPDMode m_SupportedPDVersion {get;set;}

        public TEST_PD_PROT_PORT_3_4_Invalid_Battery_Cap(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // The host flag is copied into a bool once here, so changing PDMCurrentTestFWImpl
            // after construction does not switch this instance between the firmware and default
            // paths.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// Reports true without building anything; the after-PDC group's messages are appended by
        /// ConfigureInvalidGetBatteryCap during Configure.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            return true;
        }
        /// <summary>
        /// Appends two messages to MessageGroup_AfterPDC and returns true, or adds nothing and
        /// returns false when port 1's DUT is PD3_UFP. It never clears the list, so a caller that
        /// runs it twice must clear msgList in between or both sets of messages stay queued.
        /// </summary>
        private bool ConfigureInvalidGetBatteryCap(bool isUnchunked)
        {
            bool retVal = false;

            // Set before the SendCommand below, so that command is issued with tester
            // communication switched off.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

            if (ModuleHelper.DUTType_P1 != USBPDDeviceType.PD3_UFP)
            {
                // msgList is a list object, so entries added through this local land in the group
                // that m_ObjConfHelp holds.
                FwMsgGrp FinalState = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgCfg FR_SWAP = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                // The header and payload for FR_SWAP are not built directly; they are the bytes
                // this call leaves in m_databuffer_PDC, which is why the copy on the next line
                // must come after it.
                m_ObjConfHelp.m_objPDCtrl.SendCommand(new NorveVo.PDCommandParameter(MsgType.VENDORDEFINED, SOP_TYPE.SOP, VDM_CMD.DISCOVER_IDENTITY, 0x00));
                FR_SWAP.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                FinalState.msgList.Add(FR_SWAP);

                // The last constructor argument is false here but true for FR_SWAP above; the
                // payload of this message is filled in one of two ways below depending on
                // isUnchunked.
                FwMsgCfg BatteryCap = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                BatteryCap.UpdateHeader(MsgType.GET_BATTERY_CAP, 2, 1, true);
                uint portNumber = 1;
                uint batteryNumber = 8;
                // With portNumber 1 and batteryNumber 8 this gives 1 | (8 << 16) = 0x00080001.
                uint dataBlock1 = portNumber | (batteryNumber << 16);
                uint payload = dataBlock1;

                // Chunked form: OR-ing 0x8000 gives 0x00088001, which UpdatePayload receives as a
                // single 32-bit word.
                if (!isUnchunked)
                {
                    uint dataBlock2 = 0x8000;
                    payload = dataBlock1 | dataBlock2;
                    BatteryCap.UpdatePayload(new List<uint>() { payload });
                }
                else 
                {
                    // Unchunked form: the payload is appended byte by byte, lowest first, as 0x01,
                    // 0x00, 0x08; only three bytes are written, so bits 24..31 are never sent.
                    BatteryCap.MsgHdrPld.Add((byte)((payload) & 0xFF));
                    BatteryCap.MsgHdrPld.Add((byte)(((payload) >> 8) & 0xFF));
                    BatteryCap.MsgHdrPld.Add((byte)(((payload) >> 16) & 0xFF));
                }
                FinalState.msgList.Add(BatteryCap);
                // Only reached when both messages were appended, which is what lets Configure
                // treat a false result as "nothing was configured".
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Any exception from base.PreConfigure is logged and the method returns false, so the
        /// caller cannot tell an exception from a plain false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool retVal = false;
            try
            {
                retVal = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return retVal;
        }

        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                // On the firmware path the result of base.Configure is not checked; retVal is
                // already true.
                if (IsFWImple)
                {
                    retVal = true;
                    base.Configure();
                }
                else //default implementation
                {
                    // First pass always uses the chunked form; if it returns false (a PD3_UFP DUT)
                    // neither base.Configure call below runs and Configure returns false.
                    retVal = ConfigureInvalidGetBatteryCap(false);

                    if (retVal)
                    {
                        // With no argument the tester fields are set for chunked messages before
                        // the first base.Configure.
                        UpdateBringUpDefaultValues();

                        retVal = base.Configure();
                        // Queried only after the first base.Configure, so the answer reflects the
                        // chunked bring-up just configured.
                        bool isUnchunkedSpport = m_ObjPD2Helper.CheckUnchunkedExtendedMessageSupported();
                        var reqMsg = new NorveVo.RequestMessage(false);
                        reqMsg.AddFixedVariableRequestDataObj(10, 10, 1, true, true, false, false, false, false);
                        // Replaces the request message that the second base.Configure below will
                        // use.
                        m_ObjConfHelp.ReqMsg = reqMsg;
                        // The first source PDO is marked unchunked whatever isUnchunkedSpport
                        // returned.
                        m_ObjConfHelp.Src_PDO[0].Isunchunked = true;
                        // Discards the chunked messages from the first pass; without this the
                        // second pass would append after them and both versions would be sent.
                        m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Clear();
                        // Its result is ignored; the first call already returned true for the same
                        // DUT type, so this one also appends, in unchunked form when the device
                        // reported support.
                        ConfigureInvalidGetBatteryCap(isUnchunkedSpport);


                        // Passing 1 switches the tester fields to unchunked before the final
                        // base.Configure, whose result becomes the method's result.
                        UpdateBringUpDefaultValues(1);
                        retVal = base.Configure();

                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }


        public override TestCaseHelper.PDTestResult Validate()
        {
            // Top-level result; in firmware mode one child result per supported PD mode is added
            // to it by ValidationChanges_FirmwareConfig.
            TestCaseHelper.PDTestResult testCaseResult = new TestCaseHelper.PDTestResult("Validate Invalid Battery_Cap Response", "");
            try
            {
                // Registers the step IDs for each mode before base.Validate runs.
                if(IsFWImple)
                  PreVal();
                base.Validate();
                // When the PC/CP assertion check reports true, the result is returned as it stands
                // and the per-mode battery checks are skipped.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(testCaseResult))
                {
                    return testCaseResult;
                }
               

                // Only the firmware path grades the Get_Battery_Cap exchange here; otherwise the
                // result holds only what base.Validate and the assertion check wrote.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(testCaseResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testCaseResult;
        }

        /// <summary>
        /// Adds one child result per entry of DictPDModeIndex, each graded by
        /// ValidateGetBatteryCapFwCfg; an exception stops the loop, but children already added are
        /// kept.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult baseTestResult)
        {
            try
            {
                // The list position i is what gets passed on as the mode index to the helper
                // lookups.
                var listOfDicts = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int i = 0; i < listOfDicts.Count; i++)
                {
                    // The test does not depend on i, so for a given DUT type either every mode is
                    // graded or none is; a PD3_UFP DUT gets no children.
                    if (ModuleHelper.DUTType_P1 == USBPDDeviceType.SourceOnly || ModuleHelper.DUTType_P1 == USBPDDeviceType.PD3_DRD ||
                        ModuleHelper.DUTType_P1 == USBPDDeviceType.PD3_Cable || ModuleHelper.DUTType_P1 == USBPDDeviceType.SinkOnly || ModuleHelper.DUTType_P1 == USBPDDeviceType.PD3_DFP)
                    {
                        TestCaseHelper.PDTestResult testCaseResult = new TestCaseHelper.PDTestResult("PD3 Mode", "");

                        // The name passed to the constructor is overwritten right away with the
                        // mode's test condition name.
                        testCaseResult.TestName = listOfDicts[i].Value.TestConditionName;
                        var currentMode = listOfDicts[i].Value.TstPwrRle;                        
                        ValidateGetBatteryCapFwCfg(testCaseResult, i, currentMode);
                        baseTestResult.AddTest(testCaseResult);
                    }
                }
            } catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Grades one PD mode (index i, tester power role tstrPwrRole) from the captured port A
        /// stream. It uses the AMS range and packet range found for that mode and records up to
        /// three checks, numbered #1 to #3 under TEST.PD.PROT.PORT3.4.
        /// </summary>
        private void ValidateGetBatteryCapFwCfg(TestCaseHelper.PDTestResult testCaseResult, int i, TesterPowerRole tstrPwrRole)
        {
            try
            {
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> totalMessageList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                MsgType assertingPartner;
                MsgType OpPartner;
                // The helper chooses, from the power role and mode, which message check #1 expects
                // the UUT to send (assertingPartner) and its counterpart (OpPartner); the name of
                // check #1 comes from assertingPartner.
                m_ObjPD2Helper.GetInitRespMsg_BatteryCases(tstrPwrRole, i, out assertingPartner, out OpPartner);
                
                int startIndex = -1;
                int spilitIndex = -1;
                // Start and split indexes bound the AMS list for this mode; the packet start and
                // stop indexes on the next call bound the raw message list, and both ranges go
                // into CurrentIterationDetails.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out startIndex, out spilitIndex, amsList, false);
                int stPktIndex;
                int spPktIndex;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stPktIndex, out spPktIndex, totalMessageList, false);

                TestCaseHelper.PDTestResult testRes1 = new TestCaseHelper.PDTestResult(string.Format("{0} check", assertingPartner.DeclaredName()), "TEST.PD.PROT.PORT3.4#1");
                TestCaseHelper.PDTestResult testRes2 = new TestCaseHelper.PDTestResult("Get_Battery_Cap check", "TEST.PD.PROT.PORT3.4#2");
                TestCaseHelper.PDTestResult testRes3 = new TestCaseHelper.PDTestResult("Battery_Capabilities check", "TEST.PD.PROT.PORT3.4#3");

                CurrentIterationDetails _currentIterationDetails = new CurrentIterationDetails(totalMessageList, stPktIndex, spPktIndex, amsList, startIndex, spilitIndex);

                int currentAMSCheckID = 1;
                int tmpAmsindex = 0;
                int messageIndex = 0;
                // Check ID 1 selects the first tester step inside the PD31_Spl_InvalidBattery
                // sequence; tmpAmsindex and messageIndex are written but not read afterwards.
                AtomicMessageSequence currentAms = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, currentAMSCheckID, _currentIterationDetails, out tmpAmsindex, out messageIndex, amsName: AMSName.PD31_Spl_InvalidBattery);

                PDMessage getBatCap = null;


                if (currentAms != null)
                {
                    // Element 0 is the tester's message, so a count of 1 or less means no reply
                    // was matched; a count of 2 or more means element 1 holds the reply.
                    if (currentAms.ExpAMS.AmsElement.Count <= 1)
                    {
                        testRes1.UpdateTestDesc(string.Format("UUT not respond to {0} message", assertingPartner.DeclaredName()));
                        testRes1.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        // ObtainedPDMsgIndex is a position in the total message list, which
                        // GetMessageFromTotallist turns into the captured message.
                        int index = currentAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        getBatCap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);

                        // A message logged as sent by the tester is not accepted as the UUT's
                        // reply.
                        if (getBatCap != null && !getBatCap.IsTesterMsg)
                        {
                            testRes1.MapPacketDetails(getBatCap);
                            m_ObjPD2Helper.ValidateUUTRespMsg(assertingPartner, OpPartner, testRes1, getBatCap);
                        }
                        else
                        {
                            testRes1.UpdateTestResult(TestResult.Fail);
                            testRes1.UpdateTestDesc(string.Format("UUT not respond to {0} message", assertingPartner.DeclaredName()));
                        }

                    }
                }
                else
                {
                    // No matching AMS means the tester's own message never appeared, so the check
                    // is NoTest rather than Fail.
                    testRes1.UpdateTestResult(TestResult.NoTest);
                    testRes1.UpdateTestDesc("Tester message is missing");
                }
                // Check #1 is always added, whichever branch ran.
                testCaseResult.AddTest(testRes1);

                currentAMSCheckID = 2;
                int enterFlowIndex = 0;
                // Check ID 2 selects the Get_Battery_Cap step of the same PD31_Spl_InvalidBattery
                // sequence.
                currentAms = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, currentAMSCheckID, _currentIterationDetails, out enterFlowIndex, out messageIndex, amsName: AMSName.PD31_Spl_InvalidBattery);//GET_BATTERY_CAP
               
                if (currentAms == null)
                {
                    testRes2.UpdateTestResult(TestResult.NoTest);
                    testRes2.UpdateTestDesc("Tester message is missing");
                }
                else if(currentAms.ExpAMS.AmsElement.Count <= 1)
                {
                    testRes2.UpdateTestDesc("UUT not respond to Get_Battery_Cap message");
                    testRes2.UpdateTestResult(TestResult.Fail);
                }
                else
                {
                    int index = currentAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);

                    if (msg != null)
                    {
                        // Both Battery_Capabilities and Not_Supported pass check #2; only a
                        // Battery_Capabilities reply goes on to the field checks of #3.
                        if(msg.msgType == MsgType.BATTERY_CAPABILITIES)
                        {
                            testRes2.UpdateTestDesc("UUT respond " + msg.msgType.DeclaredName() + " to Get_Battery_Cap message");
                            testRes2.UpdateTestResult(TestResult.Pass);
                            PDOElement batTypeElement = null;

                            // The break leaves only the inner loop, so if several PDOs hold a
                            // BATTERY_INFO element, the one in the last such PDO is used.
                            for (int x = 0; x < msg.PdoList.Count; x++)
                            {
                                for (int y = 0; y < msg.PdoList[x].ElementList.Count; y++)
                                {
                                    if (msg.PdoList[x].ElementList[y].PdoType == PDOEnum.BATTERY_INFO)
                                    {
                                        batTypeElement = msg.PdoList[x].ElementList[y];
                                        break;
                                    }
                                }
                            }

                            // The VID and PID checks read the PDO at index 1, so a reply with one
                            // PDO or none leaves check #3 untouched.
                            if (msg.PdoList.Count > 1)
                            {
                                var vidElement = msg.PdoList[1].GetPDOElement(PDOEnum.VID);
                                if(vidElement!=null)
                                {
                                    // The expected VID is 0xFFFF; a mismatch is reported with the
                                    // bit range and the obtained value in hex.
                                    if (vidElement.DecValue == 0xFFFF)
                                    {
                                        testRes3.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        testRes3.UpdateTestDesc($"{vidElement.BitIndexRange} {vidElement.PdoType.DeclaredName()} field Exp:0xFFFF but Obt:{vidElement.ParamValue.ToString("X")}");
                                        testRes3.UpdateTestResult(TestResult.Fail);
                                    }
                                }

                                // Unlike the VID check, a missing PID element fails check #3
                                // instead of being skipped.
                                var pidElement = msg.PdoList[1].GetPDOElement(PDOEnum.PID);
                                if (pidElement != null)
                                {
                                    if (pidElement.DecValue == 0)
                                    {
                                        testRes3.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        testRes3.UpdateTestResult(TestResult.Fail);
                                        testRes3.UpdateTestDesc($"{pidElement.BitIndexRange} {pidElement.PdoType.DeclaredName()} field Exp:0x0000 but Obt:{pidElement.ParamValue.ToString("X")}");
                                    }
                                }
                                else
                                {
                                    testRes3.UpdateTestDesc($"Check the PID value in {msg.msgType.DeclaredName()}");
                                    testRes3.UpdateTestResult(TestResult.Fail);
                                }
                                
                                // With no BATTERY_INFO element found, the battery reference and
                                // type checks are skipped and check #3 keeps whatever the VID and
                                // PID checks set.
                                if (batTypeElement != null)
                                {
                               // The battery-number sub-element must read 1 to pass, reported as
                               // bit 0 of the battery info.
                               var InvalidBatteryRef = batTypeElement.GetPDOSub_Element(PDOEnum.BATTERY_NUMBER);
                                if(InvalidBatteryRef.ParamValue == 1)
                                {
                                    testRes3.UpdateTestDesc($"[Bit 0]:Invalid battery reference field is {InvalidBatteryRef.ParamValue}");
                                    testRes3.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    testRes3.UpdateTestDesc($"[Bit 0]:Invalid battery reference field is {InvalidBatteryRef.ParamValue}");
                                    testRes3.UpdateTestResult(TestResult.Fail);
                                }
                                var BatteryType = batTypeElement.GetPDOSub_Element(PDOEnum.BATTERY_TYPE);
                                // Passes only when the sub-element found really is BATTERY_TYPE
                                // and its value is 0.
                                if (BatteryType.ParamValue == 0 && BatteryType.PdoType == PDOEnum.BATTERY_TYPE)
                                {
                                    testRes3.UpdateTestDesc($"[Bit 1..7]:Battery type bit is {BatteryType.ParamValue}");
                                    testRes3.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    testRes3.UpdateTestDesc($"[Bit 1..7]:Battery type bit is {BatteryType.ParamValue}");
                                    testRes3.UpdateTestResult(TestResult.Fail);
                                }
                                }
                            }
                        }
                        else if(msg.msgType== MsgType.NOT_SUPPORTED) 
                        {
                            // A Not_Supported reply passes check #2 and leaves check #3 untouched.
                            testRes2.UpdateTestDesc("UUT respond Not_Supported message");
                            testRes2.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            testRes2.UpdateTestResult(TestResult.Fail);
                            testRes2.UpdateTestDesc("UUT respond " + msg.msgType.DeclaredName() + " to Get_Battery_Cap message");
                        }
                    }
                    else
                    {
                        testRes2.UpdateTestResult(TestResult.Fail);
                        testRes2.UpdateTestDesc("UUT not respond to Get_Battery_Cap message");
                    }
                    // Checks #2 and #3 go through the helper's AddTestResult, unlike #1, and only
                    // on this branch, where a reply element existed.
                    m_ObjPD2Helper.AddTestResult(testCaseResult, testRes2);
                    m_ObjPD2Helper.AddTestResult(testCaseResult, testRes3);



                }
            }
            catch (Exception ex)
            {
                // An exception here is logged and the results already added to testCaseResult stay
                // in place.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// For every supported PD mode key, registers step IDs "1,2", the same two check IDs that
        /// ValidateGetBatteryCapFwCfg passes to FindAMSForCheckID; any exception is logged and
        /// stops the registration of the remaining modes.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1,2"));
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Grades one mode by AMS name instead of check ID. Check #1 here expects a reply to
        /// Get_Source_Cap_Extended, check #2 the reply to Get_Battery_Cap in the
        /// PD31_InvalidBatteryRef_TC sequence, and check #3 the VID, battery reference and battery
        /// type fields. It has no try block of its own, so exceptions reach the caller.
        /// </summary>
        private void ValidateGetBatteryCap(TestCaseHelper.PDTestResult testCaseResult, List<AtomicMessageSequence> amsList, int i)
        {
            int startIndex = -1;
            int spilitIndex = -1;
            TestCaseHelper.PDTestResult testRes4 = new TestCaseHelper.PDTestResult("Get_Source_Cap_Extended check", "TEST.PD.PROT.PORT3.4#1");
            TestCaseHelper.PDTestResult testRes5 = new TestCaseHelper.PDTestResult("Get_Battery_Cap check", "TEST.PD.PROT.PORT3.4#2");
            TestCaseHelper.PDTestResult testRes6 = new TestCaseHelper.PDTestResult("Battery_Capabilities check", "TEST.PD.PROT.PORT3.4#3");
            
            // Both AMS lookups below search only between the start and split indexes found here
            // for mode i.
            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out startIndex, out spilitIndex, amsList, false);

            GetDesiredAMS_Param _desiredAMS_Param = new GetDesiredAMS_Param(startIndex, spilitIndex, AMSName.Get_Source_Cap_Extended, SOP_TYPE.SOP, false, false, false);
            AtomicMessageSequence currentAms = m_ObjPD2Helper.GetDesiredAMS(_desiredAMS_Param);

            PDMessage msg_4 = null, msg_5 = null, msg_6 = null;

            if (currentAms != null)
            {
                if (currentAms.ExpAMS.AmsElement.Count <= 1)
                {
                    testRes4.UpdateTestDesc("UUT not respond to Get_Source_Cap_Extended message");
                    testRes4.UpdateTestResult(TestResult.Fail);
                }
                else
                {                    
                    int index = currentAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    msg_4 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                    // Packet details are mapped onto testCaseResult itself, not onto the check #1
                    // result.
                    if (msg_4 != null && !msg_4.IsTesterMsg)
                    {
                        testCaseResult.MapPacketDetails(msg_4);
                        // Either Source_Capabilities_Extended or Not_Supported passes; any other
                        // message type fails with the same text used when there is no reply.
                        if (msg_4.msgType == MsgType.SOURCE_CAPABILITIES_EXTENDED || msg_4.msgType == MsgType.NOT_SUPPORTED)
                        {
                            testRes4.UpdateTestResult(TestResult.Pass);
                            testRes4.UpdateTestDesc("UUT respond " + msg_4.msgType.DeclaredName() + " to Get_Source_Cap_Extended message");
                        }
                        else
                        {
                            testRes4.UpdateTestResult(TestResult.Fail);
                            testRes4.UpdateTestDesc("UUT not respond to Get_Source_Cap_Extended message");
                        }
                    }
                    else
                    {
                        testRes4.UpdateTestResult(TestResult.Fail);
                        testRes4.UpdateTestDesc("UUT not respond to Get_Source_Cap_Extended message");
                    }

                }
            }
            else
            {
                testRes4.UpdateTestResult(TestResult.NoTest);
                testRes4.UpdateTestDesc("Tester message is missing");
            }
            testCaseResult.AddTest(testRes4);

            //get bat cap
            var _desiredAMSParam1 = new GetDesiredAMS_Param(startIndex, spilitIndex, AMSName.PD31_InvalidBatteryRef_TC, SOP_TYPE.SOP, false, false, false);
            AtomicMessageSequence currentAms1 = m_ObjPD2Helper.GetDesiredAMS(param: _desiredAMSParam1);//GET_BATTERY_CAP

            if (currentAms1 == null)
            {
                testRes5.UpdateTestResult(TestResult.NoTest);
                testRes5.UpdateTestDesc("Tester message is missing");
            }
            else if (currentAms1.ExpAMS.AmsElement.Count <= 1)
            {
                testRes5.UpdateTestDesc("UUT not respond to Get_Battery_Cap message");
                testRes5.UpdateTestResult(TestResult.Fail);
            }
            else
            {
                int index = currentAms1.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                msg_5 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);

                if (msg_5 != null)
                {
                    if (msg_5.msgType == MsgType.BATTERY_CAPABILITIES)
                    {
                        testRes5.UpdateTestDesc("UUT respond " + msg_5.msgType.DeclaredName() + " to Get_Battery_Cap message");
                        testRes5.UpdateTestResult(TestResult.Pass);
                        PDOElement batTypeElement = null;
                        
                        for (int x = 0; x < msg_5.PdoList.Count; x++)
                        {
                            for (int y = 0; y < msg_5.PdoList[x].ElementList.Count; y++)
                            {
                                if (msg_5.PdoList[x].ElementList[y].PdoType == PDOEnum.BATTERY_INFO)
                                {
                                    batTypeElement = msg_5.PdoList[x].ElementList[y];
                                    break;
                                }
                            }
                        }

                        // This variant checks the VID at PDO index 1 and writes its value into the
                        // description even on a pass; it has no PID check.
                        if (msg_5.PdoList.Count > 1)
                        {
                            var vidElement = msg_5.PdoList[1].GetPDOElement(PDOEnum.VID);
                            if (vidElement != null)
                            {
                                if (vidElement.DecValue == 0xFFFF)
                                {
                                    testRes6.UpdateTestDesc($"[Byte 0-2]: VID field is {vidElement.ParamValue}");
                                    testRes6.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    testRes6.UpdateTestDesc($"[Byte 0-2]: VID field is {vidElement.ParamValue}");
                                    testRes6.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            
                            // Here batTypeElement is used without a null test, and only when the
                            // reply has more than one PDO.
                            var InvalidBatteryRef = batTypeElement.GetPDOSub_Element(PDOEnum.BATTERY_NUMBER);
                            if(InvalidBatteryRef.ParamValue == 1)
                            {
                                testRes6.UpdateTestDesc($"[Bit 0]:Invalid battery reference field is {InvalidBatteryRef.ParamValue}");
                                testRes6.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                testRes6.UpdateTestDesc($"[Bit 0]:Invalid battery reference field is {InvalidBatteryRef.ParamValue}");
                                testRes6.UpdateTestResult(TestResult.Fail);
                            }
                            var BatteryType = batTypeElement.GetPDOSub_Element(PDOEnum.BATTERY_TYPE);
                            if (BatteryType.ParamValue == 0 && BatteryType.PdoType == PDOEnum.BATTERY_TYPE)
                            {
                                testRes6.UpdateTestDesc($"[Bit 1..7]:Battery type bit is {BatteryType.ParamValue}");
                                testRes6.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                testRes6.UpdateTestDesc($"[Bit 1..7]:Battery type bit is {BatteryType.ParamValue}");
                                testRes6.UpdateTestResult(TestResult.Fail);
                            }
                        }
                    }
                    else if (msg_5.msgType == MsgType.NOT_SUPPORTED)
                    {
                        testRes5.UpdateTestDesc("UUT respond Not_Supported message");
                        testRes5.UpdateTestResult(TestResult.Pass);
                        
                    }
                    else
                    {
                        testRes5.UpdateTestResult(TestResult.Fail);
                        testRes5.UpdateTestDesc("UUT respond " + msg_5.msgType.DeclaredName() + " to Get_Battery_Cap message");
                    }
                }
                else
                {
                    testRes5.UpdateTestResult(TestResult.Fail);
                    testRes5.UpdateTestDesc("UUT not respond to Get_Battery_Cap message");
                }
                // As in the firmware variant, checks #2 and #3 are added only when a reply element
                // existed.
                m_ObjPD2Helper.AddTestResult(testCaseResult, testRes5);
                m_ObjPD2Helper.AddTestResult(testCaseResult, testRes6);
                
            }

        }
        /// <summary>
        /// Pushes a tester bring-up setting built from 0, the dual-role power value and the
        /// chunking mode to m_ObjPD2Helper.
        /// </summary>
        private void UpdateBringUpDefaultValues(int unChunked = 0) //0 -chunked 1--> unChunked
        {           

            // This reads ModuleHelper.DUTType rather than DUTType_P1. For DRD, DFP and cable DUTs
            // the zero is written into m_ObjConfHelp's field, so it stays in effect for later
            // calls and for anything else that reads m_iDualRolePower.
            if (ModuleHelper.DUTType == USBPDDeviceType.PD3_DRD
                || ModuleHelper.DUTType == USBPDDeviceType.PD3_DFP
                || ModuleHelper.DUTType == USBPDDeviceType.PD3_Cable)
            {
                m_ObjConfHelp.m_iDualRolePower = 0;
            }

            // The first argument is always 0, and the second is the value of m_iDualRolePower
            // after the adjustment above.
            TesterFields_Validation _NewArgs = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, unChunked);

            m_ObjPD2Helper.UpdateTesterField_BU_Validation(_NewArgs);
        }

        /// <summary>
        /// Enum members used as lookup keys into the VIF port model; the compile-time constants
        /// keep the same key for the element lookup and for TryGetVIFElementStatus_New.
        /// </summary>
        const USB_PD_Module_C2_Enums FixedBatteryCount = USB_PD_Module_C2_Enums.Num_Fixed_Batteries, SwappableBatteryCount = USB_PD_Module_C2_Enums.Num_Swappable_Battery_Slots;
        /// <summary>
        /// Reads the fixed-battery and swappable-slot counts from port 1's VIF and sets
        /// testCaseResult from them.
        /// </summary>
        void ValidateVIFElements(TestCaseHelper.PDTestResult testCaseResult)
        {
            var fixedBatPP = (VIFElementClass)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(FixedBatteryCount);
            // Both status lookups run before any branching, so both may write to testCaseResult
            // even when the first element is reported as not set.
            bool isEnable11 = ModuleHelper.TryGetVIFElementStatus_New(fixedBatPP, testCaseResult, FixedBatteryCount, true);
            var Swap8bPP = (VIFElementClass)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SwappableBatteryCount);
            bool isEnable12 = ModuleHelper.TryGetVIFElementStatus_New(Swap8bPP, testCaseResult, SwappableBatteryCount, true);
            if (isEnable11)
            {
                if (isEnable12)
                {
                    // Fails only when both counts are non-zero; for example fixed 2 and swappable
                    // 0 passes, while fixed 1 and swappable 4 fails.
                    if (fixedBatPP.SpecVal != 0x00 && Swap8bPP.SpecVal != 0x00)
                    {
                        testCaseResult.UpdateTestResult(TestResult.Fail);
                        testCaseResult.UpdateTestDesc("The values of VIF fields Num_Fixed_Batteries and Num_Swappable_Battery_Slots are non-zero");
                    }
                    else
                    {
                        testCaseResult.UpdateTestResult(TestResult.Pass);
                        testCaseResult.UpdateTestDesc("The values of VIF fields Num_Fixed_Batteries and Num_Swappable_Battery_Slots are zero");
                    }
                }
                else
                {
                    testCaseResult.UpdateTestResult(TestResult.Fail);
                    testCaseResult.UpdateTestDesc("The values of VIF fields Num_Swappable_Battery_Slots not updated in VIF file");
                }
            }   
            else
            {
                testCaseResult.UpdateTestResult(TestResult.Fail);
                testCaseResult.UpdateTestDesc("The values of VIF fields Num_Fixed_Batteries not updated in VIF file");
            }
        }
    }
}
