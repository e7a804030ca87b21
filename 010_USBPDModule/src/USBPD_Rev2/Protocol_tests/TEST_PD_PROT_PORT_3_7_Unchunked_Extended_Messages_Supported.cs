/*
 * Checks how the device under test handles an unchunked extended message sent by the tester: it
 * must answer with GoodCRC and then with Not_Supported within 15 ms. PreConfigure lets the run go
 * ahead only when the VIF's Unchunked_Extended_Messages_Supported field is present and not
 * Disable, and the DUT is not a Cable. In the non-firmware path, Configure appends a 264-byte
 * extended message to the after-contract message group and marks the first source PDO as
 * unchunked. In the firmware path, Validate walks each supported PD mode, cuts the port A message
 * and AMS lists to that mode's range, and adds checks #1 and #2 under a result named after the
 * mode. IsFWImple, read once in the constructor, picks between the two paths in both Configure and
 * Validate.
 */
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using static USB_PDModule.USBPD_Rev2.PDValidationHelper;
using SelvaDex;
using static USB_PDModule.USBPD_Rev2.PDModeDetails;
using System;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_PORT_3_7_Unchunked_Extended_Messages_Supported : USBPD_2_TestCase
    { 
        /// <summary>
        /// The constructor here does not assign this property, so it keeps the enum's default
        /// value.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #region CONSTRUCTORS

        /// <summary>
        /// <see cref="USBPD_TestCase.USBPD_TestCase(TestCaseHelper.TestCaseDetails, USBPDConfigHelper, PDValidationHelper)"/>
        /// </summary>
        public TEST_PD_PROT_PORT_3_7_Unchunked_Extended_Messages_Supported
            (TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Read once at construction. True sends Configure and Validate down the firmware path.
            // False makes Configure build the extended message itself, and leaves Validate with
            // nothing beyond base validation and the PC/CP assertion check.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }


        /// <summary>
        /// <see cref="PD2_TestCase.PreConfigure"/>
        /// </summary>
        // 3.7.1 Unchunked Extended Message Supported - PC state "PE_SRC_Transition_to_default"
        public override bool PreConfigure()
        {
            // Stays false on every branch that marks the test NA or failed, and on an exception,
            // so only a true return from base.PreConfigure lets the run continue.
            bool result = false;
            try

            {
                if (ModuleHelper.IsVIFLoaded)
                {
                    // A null value is reported below as a missing field with FailedFatal, while an
                    // explicit Disable only makes the test NA.
                    Status? unchunkedSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Unchunked_Extended_Messages_Supported);
                    if (unchunkedSupported.HasValue)
                    {
                        if (unchunkedSupported.Value == Status.Disable)
                        {
                            ObjTestResults.UpdateTestDesc("In VIF Unchunked_Extended_Messages_Supported field is NO", -1);
                            ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.NA);
                        }
                        else
                        {
                            // Cable DUTs are turned away here with NA, and Configure repeats the
                            // same check.
                            if (ModuleHelper.DUTType_P1 != USBPDDeviceType.Cable)
                                result = base.PreConfigure();
                            else
                            {
                                ObjTestResults.UpdateTestDesc($"This test case is not supported for {USBPDDeviceType.Cable.DeclaredName()}", -1);
                                ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.NA);
                            }
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestDesc("In loaded VIF Unchunked_Extended_Messages_Supported field is missing", -1);
                        ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.FailedFatal);
                    }
                }
                else
                {
                    // A VIF that is not loaded gives Failed, not FailedFatal as a missing field
                    // does.
                    ObjTestResults.UpdateTestDesc(PDValidationHelper.m_VIF_Missing_Error_Desc, -1);
                    ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.Failed);
                }
            }
            catch (System.Exception ex)
            {
                // The exception is only logged, and PreConfigure returns false.
                LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        #endregion
        #region CONFIGURATION/PROCEDURE/VALIDATION


        /// <summary>
        /// <see cref="TestCase.ConstructAfterPDCMessageGroup"/>
        /// </summary>
        /// <returns>retuns false</returns>
        // 3.7.1 Unchunked Extended Message Supported - PC state "PE_SRC_Transition_to_default"
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Returns false without building a group. The non-firmware Configure instead appends
            // the extended message to the group already held in MessageGroup_AfterPDC, through
            // ConstructAPIConfiguration.
            return false;
        }


        /// <summary>
        /// <see cref="USBPD_TestCase.Configure"/>
        /// </summary>
        public override bool Configure()
        {
            bool bResult = false;
            try

            {


                // bResult is set before base.Configure and that call's return value is never read,
                // so the firmware path returns true.
                if (IsFWImple)
                {
                    bResult = true;
                    base.Configure();

                }
                else
                {
                    // Tester communication is switched off while the message group, request and
                    // PDO settings change, and is switched back on after the Cable check in both
                    // branches.
                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                    FwMsgGrp MsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;

                    if (ModuleHelper.DUTType_P1 != USBPDDeviceType.Cable)
                    {
                        // Appends to the existing group rather than replacing it. A false result
                        // skips the request and base.Configure, so Configure returns false.
                        bResult = ConstructAPIConfiguration(MsgGrp, ModuleHelper.DUTType_P1);

                        if (bResult)
                        {
                            RequestMessage ReqMsg = new RequestMessage();
                            //Port B is sink
                            ReqMsg.AddFixedVariableRequestDataObj(10, 10, 1, true, true, false, false, false, false);
                            m_ObjConfHelp.ReqMsg = ReqMsg;
                            // The first source PDO is marked unchunked and the bring-up unchunked
                            // field is set to 1 before base.Configure runs with these settings.
                            m_ObjConfHelp.Src_PDO[0].Isunchunked = true;
                            UpdateBringUpDefaultValues(1);
                            bResult = base.Configure();
                        }
                    }
                    else
                    {
                        // The Cable branch sets NA and leaves bResult false.
                        ObjTestResults.UpdateTestDesc("This test case is not supported for Cable", -1);
                        ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.NA);
                    }

                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                }
            }
            catch (System.Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return bResult;

        }



        /// <summary>
        /// Packs the extended message into one 264-byte buffer. It hands that buffer both to
        /// ConfigExdMsgSettings and, as the header and payload of a new FwMsgCfg, to the end of the
        /// given group. Returns true unless an exception is logged.
        /// </summary>
        private bool ConstructAPIConfiguration(BeltaRex.FwMsgGrp fwMsgGrp, USBPDDeviceType deviceType)
        {
            bool bResult = false;

            try
            {


                FwMsgCfg mosfetfet = new FwMsgCfg(true, true);
                // Layout: bytes 0 and 1 are fixed, except that byte 1 drops its lowest bit for a
                // Sink DUT (0x81 becomes 0x80). Bytes 2 and 3 are 4 and 1, and bytes 4 to 263 hold
                // 260 payload bytes.
                byte[] headerPayLoad = new byte[264];
                headerPayLoad[0] = 0x00;
                headerPayLoad[0] = 0x9F;
                headerPayLoad[1] = 0x81;

                if (deviceType == USBPDDeviceType.Sink)
                    headerPayLoad[1] = 0x80;

                headerPayLoad[2] = 4;

                headerPayLoad[3] = 1;
                int i = 0;

                // Fills the payload with a counter that wraps at 256. For j from 0 to 255 it
                // writes 0 to 255 into bytes 4 to 259. Then i resets, and j from 256 to 259 writes
                // 0, 1, 2, 3 into bytes 260 to 263.
                for (int j = 0; j < 260; j++)
                {
                    headerPayLoad[j + 4] = (byte)i;
                    i += 1;

                    if (i == 256)
                        i = 0;

                }

                m_ObjConfHelp.m_objPDCtrl.ConfigExdMsgSettings(0x1F, headerPayLoad);

                // The message config goes after any messages already in the group.
                mosfetfet.MsgHdrPld.AddRange(headerPayLoad);
                fwMsgGrp.msgList.Add(mosfetfet);

                bResult = true;
            }
            catch (System.Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return bResult;
        }



        /// <summary>
        /// <see cref="USBPD_TestCase.Validate"/>
        /// </summary>
        // 3.7.1 Unchunked Extended Message Supported - PC state "PE_SRC_Transition_to_default" 
        public override TestCaseHelper.PDTestResult Validate()
        {
            //Init Result
            TestCaseHelper.PDTestResult pdcResult = new TestCaseHelper.PDTestResult("Validate Unchunked extended message supported.", TestCaseHelper.TestValidationPriority.Low);
            try

            {
                // In the firmware path, PreVal registers step ids 1 and 2 for every mode before
                // base.Validate runs.
                if (IsFWImple)
                    PreVal();

                base.Validate();

                // When Check_PC_CP_Assertion returns true, the result is returned at once, with no
                // per-mode checks added.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(pdcResult))
                {
                    return pdcResult;
                }

                // Only the firmware path adds per-mode checks; the other path adds nothing further
                // here.
                if (IsFWImple)
                {

                    ValidationChanges_FirmwareConfig(pdcResult);

                }
                else
                {

                }


            }
            catch (System.Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return pdcResult;
        }




        /// <summary>
        /// Adds one child result per entry in DictPDModeIndex, named after that mode's
        /// TestConditionName and holding the two checks from ValidateExtendedMessageFwCfg. The list
        /// position j, not the dictionary key, is passed on as the mode index.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult baseTestResult)
        {
            try

            {

                List<KeyValuePair<int, PDModeDetails>> PD3D = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int j = 0; j < PD3D.Count; j++)
                {
                    // The DUT type does not change inside the loop, so for any type outside these
                    // five, such as Cable, no mode results are added at all.
                    if ((ModuleHelper.DUTType_P1 == USBPDDeviceType.Sink) || (ModuleHelper.DUTType_P1 == USBPDDeviceType.DRP) || (ModuleHelper.DUTType_P1 == USBPDDeviceType.PowerBank) || (ModuleHelper.DUTType_P1 == USBPDDeviceType.Source) || (ModuleHelper.DUTType_P1 == USBPDDeviceType.DRD))
                    {
                        TestCaseHelper.PDTestResult testMode = new TestCaseHelper.PDTestResult("PD3 Mode", "");
                        testMode.TestName = PD3D[j].Value.TestConditionName;
                        ValidateExtendedMessageFwCfg(testMode, j);
                        baseTestResult.AddTest(testMode);
                    }
                }
            }
            catch (System.Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

        }


        /// <summary>
        /// For mode position i, finds the Unchunked_Extended_message_support AMS with check id 1
        /// inside that mode's AMS and packet ranges. Check #1 (GoodCRC from the DUT) and check #2
        /// (Not_Supported from the DUT in time) are filled from its first two elements. Both checks
        /// are added to testCaseResult at the end, also when no AMS is found.
        /// </summary>
        private void ValidateExtendedMessageFwCfg(TestCaseHelper.PDTestResult testCaseResult, int i)
        {
            try

            {
                List<AtomicMessageSequence> amslist = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> totalList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int AmsStartInd = -1;
                int
                    AmSEndIndex = -1;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out AmsStartInd, out AmSEndIndex, amslist);
                int searchStartPktIndx, searchEndPktIndx;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out searchStartPktIndx, out searchEndPktIndx, totalList);
                CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(totalList, searchStartPktIndx, searchEndPktIndx, amslist, AmsStartInd, AmSEndIndex);
                // The ids #1 and #2 on these two checks match the step ids "1,2" that PreVal
                // registers.
                TestCaseHelper.PDTestResult GoodCRCtest = new TestCaseHelper.PDTestResult("GoodCRC check", "TEST.PD.PROT.PORT3.7#1");


                TestCaseHelper.PDTestResult NS_mesaageTest = new TestCaseHelper.PDTestResult("Not_Supported message check", "TEST.PD.PROT.PORT3.7#2");


                int AmsId = 1;
                int nextStartId = 0;
                int NextEndId = 0;

                AtomicMessageSequence ams = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, AmsId, currentIterationDetails, out nextStartId, out NextEndId, NorveVo.AMS_validation.AMSName.Unchunked_Extended_message_support);

                PDMessage LAstMessage_InAms = null;
                if (ams != null)
                {
                    if (ams.ExpAMS.AmsElement.Count > 0)
                    {
                        // Element 0 is the tester's extended message. Its packet index is where
                        // the GoodCRC search starts, and its stop time is the reference for the
                        // timing in check #2.
                        int pDMsgIndex = ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        LAstMessage_InAms = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(pDMsgIndex);
                        if (LAstMessage_InAms != null)
                        {
                            int responseIndex = 0;
                            bool PDMsgTimeout = false;
                            // Searches TotalmsgList from the extended message's index for the
                            // reply. Check #1 passes only if that reply is a GoodCRC not sent by
                            // the tester.
                            PDMessage pDMessage = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.ExtdMessage, pDMsgIndex, true, out responseIndex, out PDMsgTimeout);
                            if (pDMessage != null)
                            {
                                if (pDMessage.msgType == MsgType.GoodCRC && !pDMessage.IsTesterMsg)
                                {
                                    GoodCRCtest.UpdateTestDesc($"DUT sent GoodCRC to Extended message at protocol index #{pDMessage.ActualGlobalIndex}", -1);
                                    GoodCRCtest.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                }
                                else
                                {
                                    GoodCRCtest.UpdateTestDesc("DUT failed to send GoodCRC to Extended message", -1);
                                    GoodCRCtest.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                }
                            }
                            else
                            {
                                GoodCRCtest.UpdateTestDesc("DUT failed to send GoodCRC to Extended message", -1);
                                GoodCRCtest.UpdateTestResult(AppFrameWork.TestResult.Failed);
                            }
                        }
                        else
                        {
                            GoodCRCtest.UpdateTestDesc("Tester message is missing", -1);
                            GoodCRCtest.UpdateTestResult(AppFrameWork.TestResult.FailedFatal);
                        }
                    }
                    else
                    {
                        GoodCRCtest.UpdateTestDesc("Tester message is missing", -1);
                        GoodCRCtest.UpdateTestResult(AppFrameWork.TestResult.FailedFatal);
                    }

                    // Check #2 needs a second AMS element. With zero or one element it fails as a
                    // missing Not_Supported, while check #1 above may still pass.
                    if (ams.ExpAMS.AmsElement.Count <= 1)
                    {
                        NS_mesaageTest.UpdateTestDesc("UUT failed to send Not_Supported message", -1);
                        NS_mesaageTest.UpdateTestResult(AppFrameWork.TestResult.Failed);
                    }
                    else
                    {
                        // Element 1 is expected to be the DUT's Not_Supported; a tester message at
                        // that index fails the check.
                        int NSMessageIndex = ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage NSMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(NSMessageIndex);
                        if (NSMsg != null && !NSMsg.IsTesterMsg)
                        {
                            // Packet details are mapped onto the mode result for any non-tester
                            // message at element 1, before its type is checked.
                            testCaseResult.MapPacketDetails(NSMsg);
                            if (NSMsg.msgType == MsgType.NotSupported && !NSMsg.IsTesterMsg)
                            {
                                if (LAstMessage_InAms != null)
                                {
                                    // Message times are scaled by 1000 to give milliseconds. A
                                    // Not_Supported starting 0.0123 s after the extended message
                                    // ends gives 12.3 ms and passes; 0.0151 s gives 15.1 ms and
                                    // fails. Exactly 15 ms also passes.
                                    double diff = NSMsg.dStartTime - LAstMessage_InAms.dStopTime;
                                    double msDiff = diff * 1000;
                                    if (msDiff > 15)
                                    {
                                        NS_mesaageTest.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                        NS_mesaageTest.UpdateTestDesc($"UUT failed to send Not_Supported message within tReceiverResponse(15ms).Obtained interval is {msDiff.ToString("#0.######")}mS at protocol index #{NSMsg.ActualGlobalIndex}", -1);
                                    }
                                    else if (msDiff < 15)
                                    {
                                        NS_mesaageTest.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                        NS_mesaageTest.UpdateTestDesc($"UUT sent Not_Supported message within tReceiverResponse(15ms).Obtained interval is {msDiff.ToString("#0.######")}mS at protocol index #{NSMsg.ActualGlobalIndex}", -1);
                                    }
                                    else if (msDiff == 15)
                                    {
                                        NS_mesaageTest.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                        NS_mesaageTest.UpdateTestDesc($"UUT sent Not_Supported message within tReceiverResponse(15ms).Obtained interval is {msDiff.ToString("#0.######")}mS at protocol index #{NSMsg.ActualGlobalIndex}", -1);

                                    }
                                }
                                else
                                {
                                    // Without element 0's message no interval can be measured, so
                                    // even a Not_Supported of the right type is reported as
                                    // FailedFatal.
                                    NS_mesaageTest.UpdateTestResult(AppFrameWork.TestResult.FailedFatal);
                                    NS_mesaageTest.UpdateTestDesc("Tester message is missing", -1);


                                }
                            }
                            else
                            {
                                NS_mesaageTest.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                NS_mesaageTest.UpdateTestDesc("UUT failed to send Not_Supported message", -1);
                            }

                        }
                        else
                        {
                            NS_mesaageTest.UpdateTestResult(AppFrameWork.TestResult.Failed);
                            NS_mesaageTest.UpdateTestDesc("UUT failed to send Not_Supported message", -1);
                        }


                    }


                }
                else
                {
                    // When no matching AMS is found, both checks become FailedFatal.
                    GoodCRCtest.UpdateTestDesc("Tester message is missing", -1);
                    GoodCRCtest.UpdateTestResult(AppFrameWork.TestResult.FailedFatal);
                    NS_mesaageTest.UpdateTestResult(AppFrameWork.TestResult.FailedFatal);
                    NS_mesaageTest.UpdateTestDesc("Tester message is missing", -1);
                }

                //Set IndividualTestResult
                testCaseResult.AddTest(GoodCRCtest);
                // An exception before this point skips both AddTest calls, so the mode result is
                // left without these checks.
                testCaseResult.AddTest(NS_mesaageTest);
            }
            catch (System.Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// <see cref="USBPD_TestCase.PreVal"/>
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {

                    // Registers the step ids "1,2" under each mode key of DictPDModeIndex.
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1,2"));


                }
            }
            catch (System.Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }

        }



        /// <summary>
        /// Sets the bring-up validation fields, with unChunked as the third value; Configure passes
        /// 1. A DRD DUT first gets m_iDualRolePower set to 1, and other types keep its current
        /// value. This method reads ModuleHelper.DUTType, whereas the rest of the file reads
        /// DUTType_P1.
        /// </summary>
        private void UpdateBringUpDefaultValues(int unChunked = 0)
        {
            if (ModuleHelper.DUTType == USBPDDeviceType.DRD)
            {
                m_ObjConfHelp.m_iDualRolePower = 1;
            }

            TesterFields_Validation BUValidation = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, unChunked);
            m_ObjPD2Helper.UpdateTesterField_BU_Validation(BUValidation);
        }

        #endregion

    }
}
