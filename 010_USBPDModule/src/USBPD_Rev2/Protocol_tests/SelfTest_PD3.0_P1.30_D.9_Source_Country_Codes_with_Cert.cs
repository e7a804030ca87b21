/*
 * Runs a USB PD protocol test in which the tester sends Get_Country_Codes to a unit under test
 * that can act as source, then grades the reply. Configure takes one of two paths. On the
 * firmware-implemented path it only runs the base configuration. Otherwise it builds an
 * after-contract message group (country-info setup, the Get_Country_Codes exchange and an
 * assertion packet) and configures the base twice, the second time with a fixed request and an
 * unchunked first source PDO. Validate runs the base validation, stops early on the assertion
 * check and, on the firmware path, grades each supported PD mode separately. A reply passes if it
 * is Not_Supported, or if it is Country_Codes from the unit with a matching length field and only
 * zero or uppercase ASCII bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using USB_PDModule.USBPD_Rev2;


using AppFrameWork;
using TestCaseHelper;

using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;

using BeltaRex;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Overrides the PreConfigure, Configure and Validate hooks of USBPD_2_TestCase and adds the
    /// message group and the checks for the country-code exchange.
    /// </summary>
    class TEST_PD_PROT_PORT_3_5_Get_Country_Codes_Response : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }

        public TEST_PD_PROT_PORT_3_5_Get_Country_Codes_Response(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // IsFWImple is read once here. It then chooses between the firmware-config path and
            // the locally built message group in both Configure and Validate.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;//Selftest
        }

        #region Configuration

        /// <summary>
        /// Builds the tester's message script that runs after the PD contract. It returns true only
        /// when the DUT on port 1 is not sink-only, so a sink-only DUT makes Configure skip both
        /// base configuration calls and report false.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool status = false;
            // Tester communication is off while the shared m_databuffer_PDC buffer is filled and
            // copied into message configs. It is switched back on at the end whichever branch ran.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            if (ModuleHelper.DUTType_P1 != USBPDDeviceType.SINK_ONLY)
            {
                FwMsgGrp AfterPRS = m_ObjConfHelp.MessageGroup_AfterPDC;

                FwMsgCfg GetCountryCode = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                GetCountryCode.RxExpTimer = 1000;
                // This message and the assertion below each copy m_databuffer_PDC straight after
                // the helper call that prepares it, so each copy must stay next to its own helper
                // call.
                m_ObjConfHelp.m_objPDCtrl.ConfigureMultipleCountryInfo(true, 12);
                GetCountryCode.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                AfterPRS.msgList.Add(GetCountryCode);

                // The Get_Country_Codes request itself, on SOP. Validation later finds the reply
                // through the Country_Codes AMS.
                FwMsgCfg wait_for_ResponseMsg = m_ObjConfHelp.ConfigurePDMessages(MsgType.Get_Country_Codes, 2, 0, false, new List<uint>(), true, true,
                    SOP_TYPE.SOP);
                AfterPRS.msgList.Add(wait_for_ResponseMsg);

                // An assertion packet closes the group. The firmware-path validation finds
                // assertion packets with GetAssertionPacketStSpInd to bound each mode's messages.
                FwMsgCfg assert = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                assert.TxTimer = 50;

                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                assert.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                AfterPRS.msgList.Add(assert);

                status = true;
            }
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return status;
        }


        /// <summary>
        /// Wraps the base pre-configuration so an exception is logged and reported as false instead
        /// of propagating.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bPreConfigure = false;
            try
            {
                bPreConfigure = base.PreConfigure();

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return bPreConfigure;

        }

        public override bool Configure()
        {
            bool status = false;
            try
            {
                // On the firmware path the result of base.Configure is ignored. The method reports
                // success once that call returns without throwing.
                if (IsFWImple)
                {
                    status = true;
                    base.Configure();
                }
                else
                {
                    if (ConstructAfterPDCMessageGroup())
                    {
                        UpdateBringUpDefaultValues();
                        // The first base pass uses unChunked 0. Its status is overwritten by the
                        // second pass below, so only the second pass decides the returned value.
                        status = base.Configure();

                        bool Unchunked = m_ObjPD2Helper.CheckUnchunkedExtendedMessageSupported();
                        RequestMessage ReqMsg = new RequestMessage();
                        // A fixed request data object built with these arguments becomes the
                        // tester's request for the second configuration pass.
                        ReqMsg.AddFixedVariableRequestDataObj(10, 10, 1, true, true, false, false, false, false);
                        m_ObjConfHelp.ReqMsg = ReqMsg;
                        // Marking the first source PDO unchunked and passing 1 below sets up
                        // bring-up again for unchunked extended messages before the second
                        // base.Configure.
                        m_ObjConfHelp.Src_PDO[0].Isunchunked = true;
                        UpdateBringUpDefaultValues(1);
                        status = base.Configure();
                    }
                }   
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return status;
        }

        #endregion Configuration

        #region Validation

        public override PDTestResult Validate()
        {
            // Parent result. On the firmware path one child result per PD mode is added to it.
            PDTestResult testCaseResult = new PDTestResult("Validate Get_Country_Codes message.", 0);
            try
            {
                // On the firmware path the step-condition table is filled before base.Validate.
                // base.Validate itself runs on both paths.
                if (IsFWImple)
                    PreVal();
                base.Validate();

                // When the assertion check returns true, the result is returned as it stands and
                // no per-mode checks run.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(testCaseResult))
                {
                    return testCaseResult;
                }

                // Only the firmware path adds per-mode country-code checks here.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(testCaseResult);

                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return testCaseResult;
        }

        /// <summary>
        /// Walks the supported PD modes in dictionary order and adds one child result per mode,
        /// named after its test condition. Each mode is passed on by its position i in the list,
        /// not by its dictionary key.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                List<KeyValuePair<int, PDModeDetails>> PD2_and_PD3_list = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                for (int i = 0; i < PD2_and_PD3_list.Count; i++)
                {
                    // The condition does not depend on i, so either every mode gets a child result
                    // or none does. A DUT type outside this set, such as sink-only, adds nothing.
                    if ((ModuleHelper.DUTType_P1 == USBPDDeviceType.SOURCE_ONLY ||
                        ModuleHelper.DUTType_P1 == USBPDDeviceType.DUAL_ROLE_DATA ||
                         ModuleHelper.DUTType_P1 == USBPDDeviceType.PROVIDER_DUNUAL_ROLE_DATADEVICE
                         || ModuleHelper.DUTType_P1 == USBPDDeviceType.PROVIDER_CONSUMER) || ModuleHelper.DUTType_P1 == USBPDDeviceType.DUAL_ROLE_PWR)
                    {
                       
                        PDTestResult testCaseResult = new PDTestResult("PD3 Mode", "");
                        testCaseResult.TestName = PD2_and_PD3_list[i].Value.TestConditionName; 


                        ValidateGetCountryCodesFwCfg(i, testCaseResult);
                        

                        baseTestResult.AddTest(testCaseResult);
                    }
                }                
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
       
        /// <summary>
        /// Grades mode i's reply to Get_Country_Codes. It fills two results, the reply check (#1)
        /// and the data-block check (#2), by scanning the Country_Codes AMSs that fall inside this
        /// mode's bounds.
        /// </summary>
        private void ValidateGetCountryCodesFwCfg(int i, PDTestResult testCaseResult)
        {
            try
            {
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> total_PDMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int iBeginStartIndex = -1;
                int iBeginEndIndex = -1;
                int index = 0;
                bool isRespMsgFound = false;
                PDTestResult checkResult = new PDTestResult("Country_Codes check", "TEST.PD.PROT.PORT3.5#1");
                PDTestResult CountryCodeDataBlockResult = new PDTestResult("Country Code Data Block(CCDB) check", "TEST.PD.PROT.PORT3.5#2");


                // The start and end of mode i's AMS range, and of its assertion packets in the
                // full message list, bound the search to this mode's traffic.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iBeginStartIndex, out iBeginEndIndex, amsList);
               
		int txbeginStart =-1;
                int txbeginEnd = -1;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out txbeginStart, out txbeginEnd, total_PDMsgList);
   
                CurrentIterationDetails currIterInfo = new CurrentIterationDetails(total_PDMsgList, txbeginStart, txbeginEnd, amsList, iBeginStartIndex, iBeginEndIndex);
                int AMS_StpInd = 1;
                int AMSIndex = 0;
                int SubAMS_StpInd = 0;
                // The first Country_Codes AMS is located at step 1 within those bounds.
                AtomicMessageSequence AMS_Resp = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, AMS_StpInd, currIterInfo, out AMSIndex, out SubAMS_StpInd, AMSName.Country_Codes);

                int ineachIter = 0;
                int response_attempts = 0;
                // Later occurrences are fetched through GetDesiredAMS with the same AMS bounds.
                // Only the first lookup uses FindAMSForCheckID.
                GetDesiredAMS_Param AMS_params = new GetDesiredAMS_Param(currIterInfo.iStAmsList, currIterInfo.iSPAmsList, AMSName.Country_Codes,
                  SOP_TYPE.SOP, false, false);

                // Runs at most 15 passes. The loop ends early on a Not_Supported reply, on a reply
                // index with no message, or when no AMS comes back. A Country_Codes reply does not
                // end it: ineachIter advances and the next pass checks the following occurrence.
                while (isRespMsgFound == false && response_attempts < 15)
                {

                    // From the second occurrence on, the AMS is fetched by occurrence number.
                    if (ineachIter > 0)
                    {
                        AMS_Resp = m_ObjPD2Helper.GetDesiredAMS(AMS_params, true, ineachIter);
                    }
                    if (AMS_Resp != null
                        && AMS_Resp.m_AMSName == AMSName.Country_Codes && AMS_Resp.BIsTesterInit == true)
                    {
                        // Element 1 holds the reply. With fewer than two elements the check fails,
                        // but the loop keeps going and may overwrite this verdict later.
                        if (AMS_Resp.ExpAMS.AmsElement.Count <= 1)
                        {
                            checkResult.UpdateTestDesc("UUT not respond to Get_Country_Codes message");
                            checkResult.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            var obtainedInd = AMS_Resp.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage objPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtainedInd);
                            if (objPDMsg != null)
                            {
                                checkResult.MapPacketDetails(objPDMsg);
                                if (objPDMsg.msgType == MsgType.Country_Codes && objPDMsg.IsTesterMsg != true)
                                {
                                    checkResult.UpdateTestDesc("UUT respond " + objPDMsg.msgType.DeclaredName() + " message to Get_Country_Codes message");
                                    checkResult.UpdateTestResult(TestResult.Pass);
                                    CountryCodeDataBlockResult.MapPacketDetails(objPDMsg);
                                    PDOElement pdoResult = null;
                                    UsbPDHelper.TryGetPayloadMsgElement(objPDMsg.PdoList, PDOEnum.DataSize, out pdoResult);
                                    // Bytes 2 and 3 form a 16-bit count with byte 3 as the high
                                    // byte. It must equal DataSize/2 - 1. For example, bytes
                                    // 0x03,0x00 give 3 and DataSize 8 gives 8/2 - 1 = 3, a pass,
                                    // while DataSize 10 gives 4, a fail.
                                    uint BYC_Rx_Val = (uint)((objPDMsg.PdoByteList[3] << 8) | objPDMsg.PdoByteList[2]);

                                    if (BYC_Rx_Val != ((pdoResult.ParamValue / 2) - 1))
                                    {
                                        CountryCodeDataBlockResult.UpdateTestDesc("Country code length not matched with Datasize.");
                                        CountryCodeDataBlockResult.UpdateTestResult(TestResult.Fail);
                                    }
                                    else
                                    {
                                        CountryCodeDataBlockResult.UpdateTestDesc("Country code length matched with Datasize.");
                                        CountryCodeDataBlockResult.UpdateTestResult(TestResult.Pass);
                                    }

                                    // Every byte from index 4 on must be zero or in 0x41..0x5A,
                                    // ASCII 'A' to 'Z'. One bad byte sets Fail even after a length
                                    // pass, and later good bytes do not reset it.
                                    for (int count = 4; count < objPDMsg.PdoByteList.Count; count++)
                                    {
                                        if (objPDMsg.PdoByteList[count] != 0x00)
                                        {
                                            if (objPDMsg.PdoByteList[count] < 0x41 || objPDMsg.PdoByteList[count] > 0x5A)
                                            {
                                                CountryCodeDataBlockResult.UpdateTestDesc("Country code length is not an ASCII format with capital letters.");
                                                CountryCodeDataBlockResult.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                    }

                                    testCaseResult.AddTest(CountryCodeDataBlockResult);
                                    // Moves on to the next Country_Codes occurrence without ending
                                    // the loop.
                                    ineachIter++;

                                }
                                else if (objPDMsg.msgType == MsgType.Not_Supported)
                                {
                                    checkResult.UpdateTestDesc("UUT respond " + objPDMsg.msgType.DeclaredName() + " to Get_Country_Codes message");
                                    checkResult.UpdateTestResult(TestResult.Pass);
                                    // Not_Supported is an accepted answer and ends the search.
                                    isRespMsgFound = true;
                                }
                                else
                                {
                                    // Any other message fails the check, but the loop continues,
                                    // so a later pass can overwrite this verdict.
                                    checkResult.UpdateTestDesc("UUT respond incorrect message to Get_Country_Codes message");
                                    checkResult.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                checkResult.UpdateTestDesc("UUT not respond to Get_Country_Codes message");
                                checkResult.UpdateTestResult(TestResult.Fail);
                                // A reply index that maps to no message ends the search with a
                                // failure.
                                isRespMsgFound = true;
                            }
                        }
                    }
                    else if (AMS_Resp != null)
                    {
                        // An AMS of another kind, or one the tester did not start, triggers a new
                        // lookup with the current occurrence number.
                        AMS_Resp = m_ObjPD2Helper.GetDesiredAMS(AMS_params, true, ineachIter);
                    }
                    else
                    {
                        // Only a miss on the very first pass is reported as Unknown. A miss after
                        // earlier passes just ends the loop and keeps the verdict already set.
                        if (isRespMsgFound == false && index == 0)
                        {
                            checkResult.UpdateTestDesc("Tester message is missing");
                            checkResult.UpdateTestResult(TestResult.Unknown);
                        }
                        isRespMsgFound = true;
                    }

                    index++;
                    response_attempts++;
                }

                // checkResult is added once and holds the last verdict written in the loop.
                testCaseResult.AddTest(checkResult);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }


        }

        // Called before Base Validation
        public void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> kvp in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    // Every supported mode key gets the same step list "1,2".
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(kvp.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Tester will sent Get_Country_Code to UUT and expect Country Codes message only.
        /// </summary>
        private void ValidateGetCountryCodes(List<AtomicMessageSequence> amsList, int i, PDTestResult testCaseResult)
        {
            int iBeginStartIndex = -1;
            int iBeginEndIndex = -1;
            int index = 0;
            bool isRespMsgFound = false;
            PDTestResult checkResult = new PDTestResult("Country_Codes check", "TEST.PD.PROT.PORT3.5#1");
            PDTestResult CountryCodeDataBlockResult = new PDTestResult("Country Code Data Block(CCDB) check", "TEST.PD.PROT.PORT3.5#2");


            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iBeginStartIndex, out iBeginEndIndex, amsList);
            // This search differs from the firmware path in two ways. It looks for
            // Get_Country_Codes AMSs over the AMS range only, and it fetches every occurrence,
            // starting from 0, through GetDesiredAMS.
            GetDesiredAMS_Param AMS_params = new GetDesiredAMS_Param(iBeginStartIndex, iBeginEndIndex, AMSName.Get_Country_Codes,
                  SOP_TYPE.SOP, false, false);
            int response_attempts = 0;

            // Only a null AMS ends this loop before 15 passes. A reply of any type, Not_Supported
            // included, moves on to the next occurrence.
            while (isRespMsgFound == false && response_attempts < 15)
            {
                AtomicMessageSequence AMS_Resp = m_ObjPD2Helper.GetDesiredAMS(AMS_params, true, index);

                if (AMS_Resp != null)
                {
                    // Fewer than two elements means no reply; the fail stands unless a later pass
                    // overwrites it.
                    if (AMS_Resp.ExpAMS.AmsElement.Count <= 1)
                    {
                        checkResult.UpdateTestDesc("UUT not respond to Get_Country_Codes message");
                        checkResult.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        var obtainedInd = AMS_Resp.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage objPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtainedInd);
                        if (objPDMsg != null)
                        {
                            checkResult.MapPacketDetails(objPDMsg);
                            if (objPDMsg.msgType == MsgType.Country_Codes && objPDMsg.IsTesterMsg != true)
                            {                                
                                checkResult.UpdateTestDesc("UUT respond " + objPDMsg.msgType.DeclaredName() + " message to Get_Country_Codes message");
                                checkResult.UpdateTestResult(TestResult.Pass);
                                CountryCodeDataBlockResult.MapPacketDetails(objPDMsg);
                                PDOElement pdoResult = null;
                                UsbPDHelper.TryGetPayloadMsgElement(objPDMsg.PdoList, PDOEnum.DataSize, out pdoResult);
                                // Same length rule as the firmware path: bytes 2 and 3, low byte
                                // first, must equal DataSize/2 - 1.
                                uint BYC_Rx_Val = (uint)((objPDMsg.PdoByteList[3] << 8) | objPDMsg.PdoByteList[2]);

                                if(BYC_Rx_Val != ((pdoResult.ParamValue/2) - 1))
                                {
                                    CountryCodeDataBlockResult.UpdateTestDesc("Country code length not matched with Datasize.");
                                    CountryCodeDataBlockResult.UpdateTestResult(TestResult.Fail);
                                }
                                else
                                {
                                    CountryCodeDataBlockResult.UpdateTestDesc("Country code length matched with Datasize.");
                                    CountryCodeDataBlockResult.UpdateTestResult(TestResult.Pass);
                                }

                                // Bytes from index 4 must be zero or uppercase ASCII; any other
                                // value sets Fail.
                                for(int count = 4; count < objPDMsg.PdoByteList.Count; count++)
                                {
                                    if(objPDMsg.PdoByteList[count] != 0x00)
                                    {
                                        if(objPDMsg.PdoByteList[count] < 0x41 || objPDMsg.PdoByteList[count] > 0x5A)
                                        {
                                            CountryCodeDataBlockResult.UpdateTestDesc("Country code length is not an ASCII format with capital letters.");
                                            CountryCodeDataBlockResult.UpdateTestResult(TestResult.Fail);                                           
                                        }
                                    }
                                }

                                // The data-block result is added each time a Country_Codes reply
                                // is seen in the loop.
                                testCaseResult.AddTest(CountryCodeDataBlockResult);
                                
                            }
                            
                            else if (objPDMsg.msgType == MsgType.Not_Supported)
                            {
                                checkResult.UpdateTestDesc("UUT respond " + objPDMsg.msgType.DeclaredName() + " to Get_Country_Codes message");
                                // Not_Supported passes here but, unlike the firmware path, does
                                // not stop the loop.
                                checkResult.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                checkResult.UpdateTestDesc("UUT respond incorrect message to Get_Country_Codes message");
                                checkResult.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            checkResult.UpdateTestDesc("UUT not respond to Get_Country_Codes message");
                            checkResult.UpdateTestResult(TestResult.Fail);
                        }
                    }
                }
                else
                {
                    if (isRespMsgFound == false && index == 0)
                    {
                        checkResult.UpdateTestDesc("Tester message is missing");
                        checkResult.UpdateTestResult(TestResult.Unknown);
                    }
                    isRespMsgFound = true;
                }
                index++;
                response_attempts++;
            }

            // Holds the verdict from the last pass that reached a reply.
            testCaseResult.AddTest(checkResult);
        }

        /// <summary>
        /// Update Power Capabilities with respect to the DUT Type
        /// </summary>
        private void UpdateBringUpDefaultValues(int unChunked = 0)
        {
            // Tests ModuleHelper.DUTType here, while the rest of the class tests DUTType_P1.
            if ((ModuleHelper.DUTType == USBPDDeviceType.DUAL_ROLE_DATA || ModuleHelper.DUTType == USBPDDeviceType.DUAL_ROLE_PWR) || ModuleHelper.DUTType == USBPDDeviceType.PROVIDER_DUNUAL_ROLE_DATADEVICE)
                m_ObjConfHelp.m_iDualRolePower = 0;// consider it as non dual role port for this test case
                 
            // Update Capability List
            TesterFields_Validation bu_Validation = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, unChunked);
            // unChunked is 0 in the first Configure pass and 1 in the second, so the tester fields
            // are pushed twice with different chunking settings.
            m_ObjPD2Helper.UpdateTesterField_BU_Validation(bu_Validation);
        }

        #endregion Validation
    }
}
