/*
 * Tests how a device answers Get_Battery_Cap requests sent after a power contract is in place.
 * Configure takes one of two paths. With firmware implementation it only runs the base setup.
 * Otherwise it queues a Discover Identity request and batCapMaxRef Get_Battery_Cap requests into
 * the after-contract message group, first in chunked form, then rebuilt in the form the helper
 * reports for unchunked support. Validate runs the base validation and, on the firmware path,
 * walks each supported PD mode: it checks the step-1 exchange, derives a battery slot count from
 * it, then checks each battery reference exchange in turn, with the field batteries carrying
 * step-1 data into the later checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SelvaDex;
using TestCaseHelper;
using BeltaRex;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using USB_PDModule.USBPD_Rev2.Protocol_tests;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_PORT_3_3_Get_Battery_Cap_Response : USBPD_2_TestCase
    {
        #region Properties
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        #endregion
        #region Local Variables
        /// <summary>
        /// Number of battery references sent and checked, so 8 gives references 0 to 7. Configure
        /// passes it as maxIndex and the validation loop uses it as its bound, which keeps the
        /// built requests and the checked exchanges in step.
        /// </summary>
        int batCapMaxRef = 8;
        /// <summary>
        /// Battery count element taken from the step-1 response in ValidateGetBatteryCapFwCfg and
        /// later passed to ValidateBatteryField for each reference; it stays null until a step-1
        /// response supplies it.
        /// </summary>
        PDOElement batteries = null;
        List<int> batteryReferenceList = null;
        #endregion

        #region constructor
        public TEST_PD_PROT_PORT_3_3_Get_Battery_Cap_Response(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // The host's flag picks the path in both Configure and Validate, so it must be set
            // before either runs.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Returns true without adding any messages; in this class the after-contract group is
        /// filled by ConfigureGetBatteryCap, called from Configure.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            return true;
        }

        public override bool PreConfigure()
        {
            // Gives the base pre-configuration result, or false when that call throws.
            bool retStatus = false;
            try
            {
                //call pre-config of the base class
                retStatus = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retStatus;
        }

        public override bool Configure()
        {
            bool retStatus = false;
            try
            {
                // On the firmware path no Get_Battery_Cap messages are built here, and retStatus
                // is true whatever base.Configure returns.
                if (IsFWImple)
                {
                    retStatus = true;
                    base.Configure();
                }
                else
                {
                    // First pass always builds the requests chunked; if the cable check inside
                    // makes it return false, nothing after this runs and Configure returns false.
                    retStatus = ConfigureGetBatteryCap(batCapMaxRef, false);
                    if (retStatus)
                    {
                        // Called with no argument, so the tester fields are first set with
                        // unChunked = 0 to match the chunked messages just queued.
                        UpdateBringUpDefaultValues();

                        retStatus = base.Configure();
                        // Support is read only after the first base.Configure call, and the answer
                        // decides the form of the rebuilt messages below.
                        bool isUnchunked = m_ObjPD2Helper.CheckUnchunkedExtendedMessageSupported();
                        //switch request data object to support
                        RequestMessage reqMsgObj = new RequestMessage(false);
                        // Replaces the tester's request message before the second configuration.
                        reqMsgObj.AddFixedVariableRequestDataObj(10, 10, 1, false, false, false, true, true, false);
                        m_ObjConfHelp.ReqMsg = reqMsgObj;
                        // Marks the first source PDO as unchunked-capable on the shared
                        // configuration.
                        m_ObjConfHelp.Src_PDO[0].Isunchunked = true;

                        // Empties the group so the second build does not append another Discover
                        // Identity and another set of batCapMaxRef requests after the chunked
                        // ones.
                        m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Clear();

                        ConfigureGetBatteryCap(batCapMaxRef, isUnchunked);

                        // Tester fields now say unchunked (1), and the second base.Configure
                        // result is the one Configure returns.
                        UpdateBringUpDefaultValues(1);
                        retStatus = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retStatus;
        }

        /// <summary>
        /// Appends one Discover Identity message, then maxIndex Get_Battery_Cap messages, to
        /// MessageGroup_AfterPDC. Returns true once all are added, and false for a USB_CTS_CABLE
        /// device under test, which gets nothing added.
        /// </summary>
        private bool ConfigureGetBatteryCap(int maxIndex, bool isUnchunked)
        {
            bool retStatus = false;
            try
            {
                // Tester communication is off while the command buffer is used to build messages;
                // the finally block turns it back on, even after an exception.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                if (ModuleHelper.DUTType_P1 != USBPDDeviceType.USB_CTS_CABLE)
                {
                    FwMsgGrp msgAftrGrp = null;
                    msgAftrGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                    FwMsgCfg fwMsgConfig;

                    // The last constructor argument is true only for this first message; each
                    // Get_Battery_Cap message below passes false.
                    fwMsgConfig = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                    fwMsgConfig.TxTimer = 5;
                    // After this call the bytes left in m_databuffer_PDC are copied into the
                    // message, so the copy must come after the send.
                    m_ObjConfHelp.m_objPDCtrl.SendCommand(new PDCommandParameter(msgType: MsgType.VENDOR_DEFINED, sopType: SOP_TYPE.SOP, vDMCMD: VDM_CMD.DISCOVER_IDENTITY, commandArg: 0));
                    fwMsgConfig.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    msgAftrGrp.msgList.Add(fwMsgConfig);

                    // One request per reference index j, from 0 to maxIndex - 1, added in
                    // ascending order.
                    for (int j = 0; j < maxIndex; j++)
                    {
                        fwMsgConfig = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                        //UpdateHeader retains the number of messages already allocated as opposed to the parameterised calling of FwMsgCfg() which allocates a new buffer and sets if to 0
                        fwMsgConfig.UpdateHeader(MsgType.GET_BATTERY_CAP, 2, 1, true);

                        uint intVal = (uint)j;
                        // Bit 0 is set and the reference index sits in bits 16 to 23. For example,
                        // j = 3 gives 0x00030001.
                        uint chunkedPld =  0x01 | (intVal << 16);
                        uint finalPld = chunkedPld;

                        //If chunked
                        if (isUnchunked == false)
                        {
                            finalPld = chunkedPld | 0x8000;
                            fwMsgConfig.UpdatePayload(new List<uint>() { finalPld});
                        }
                        else
                        {
                            // Unchunked form appends only the low three bytes, least significant
                            // first; for j = 3 these are 0x01, 0x00, 0x03, with bit 15 left clear.
                            fwMsgConfig.MsgHdrPld.Add((byte)(finalPld & 0xFF));
                            fwMsgConfig.MsgHdrPld.Add((byte)((finalPld >> 8) & 0xFF));
                            fwMsgConfig.MsgHdrPld.Add((byte)((finalPld >> 16) & 0xFF));
                        }

                        msgAftrGrp.msgList.Add(fwMsgConfig);
                    }

                    retStatus = true;
                }
            }
            catch (Exception ex)
            {
                // Logs the failure; retStatus stays false and the finally block still runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.FirmwareLogger);
            }
            finally
            {
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            return retStatus;
        }

        /// <summary>
        /// Builds one top-level result. Any checks added by the firmware path hang under it as one
        /// child result per supported mode.
        /// </summary>
        public override PDTestResult Validate()
        {
            //initialize the context details in the baseTestResult and add in to the executed test result list

            PDTestResult baseTestResult = new PDTestResult("Validate Get_Battery_Cap Response", "");
            try
            {
                // The step IDs must be registered before base.Validate runs, so PreVal is called
                // first and only on the firmware path.
                if (IsFWImple)
                    PreVal();

                // Sets the packet wait timeout to 500 before base validation uses it.
                m_ObjConfHelp.MaxPktWaitTimeOut = 500;
                base.Validate();

                // When the helper reports this assertion case, the result is returned with no
                // battery checks added.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(baseTestResult))
                    return baseTestResult;

                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(baseTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return baseTestResult;
        }

        /// <summary>
        /// Builds a child result per supported PD mode, named by that mode's test condition, but
        /// only for the device types listed below. Any other device type gets no per-mode checks.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // Copies the mode dictionary to a list so each entry's position can serve as the
                // iteration index i in the helpers below.
                List<KeyValuePair<int, PDModeDetails>> supportedPDModeInd = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                for (int modeIndex = 0; modeIndex < supportedPDModeInd.Count; modeIndex++)
                {
                    batteryReferenceList = new List<int>();
                    if (ModuleHelper.DUTType_P1 == USBPDDeviceType.USB_TTI_SNK_CP || ModuleHelper.DUTType_P1 == USBPDDeviceType.Cable
                        || ModuleHelper.DUTType_P1 == USBPDDeviceType.USB_TTI_SRC_CP
                        || ModuleHelper.DUTType_P1 == USBPDDeviceType.USB_TTI_CNTRCT_DIS
                        || ModuleHelper.DUTType_P1 == USBPDDeviceType.P2_USB_CABL_PLUS_MOD)
                    {
                        PDTestResult pd3Version = new PDTestResult("PD3 Mode", "");
                        // Adding the power role and data role for each iteration.
                        pd3Version.TestName = supportedPDModeInd[modeIndex].Value.TestConditionName;
                        // Passes the mode's tester power role, which decides which request and
                        // response the step-1 check expects.
                        ValidateGetBatteryCapFwCfg(pd3Version, modeIndex, supportedPDModeInd[modeIndex].Value.TstPwrRle);
                        baseTestResult.AddTest(pd3Version);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks one mode's iteration i. Step 1 checks the UUT answer to the tester request chosen
        /// by power role and takes a battery slot count from it. Then batCapMaxRef per-reference
        /// checks run, and the two aggregate results are added only if they were given a result.
        /// </summary>
        private void ValidateGetBatteryCapFwCfg(PDTestResult testCaseResult, int i, TesterPowerRole tstrPwrRole)
        {
            int stIndex = 0, spIndex = 0;
            List<AtomicMessageSequence> amsList = null;
            List<PDMessage> PDMessageList = null;

            try
            {
                amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                PDMessageList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // Narrows the AMS list and the message list to the start and stop indices that
                // belong to iteration i, so later searches stay inside this mode's traffic.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stIndex, out spIndex, amsList);

                int assertStInd, assertSpInd;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out assertStInd, out assertSpInd, msgLst: PDMessageList);

                CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(PDMsgList: PDMessageList, StMsgList: assertStInd, SpMsgList: assertSpInd, AMSList: amsList, StAmsList: stIndex, SpAmsList: spIndex);

                MsgType reqMsg_sentByTester, respMsg_toBeReceivedByTester;

                // Both message types come from the power role and condition index; the request
                // type is used in the check name and failure text, and both go to
                // ValidateUUTRespMsg.
                m_ObjPD2Helper.GetInitRespMsg_BatteryCases(tstrPwrRole, testConditionIndex: i, InitMsg: out reqMsg_sentByTester, RespMsg: out respMsg_toBeReceivedByTester);

                int ii = 1;
                int stIndexOfAMS, spIndexOfAMS;

                //Find the AMS at required step
                AtomicMessageSequence expAMS = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, ii, currentIterationDetails, out stIndexOfAMS, out spIndexOfAMS, AMSName.GET_BATTERY_CAP_RESPONDER);

                TestResult rslt;

                //Add check result for the current check point.
                PDTestResult checkResult = new PDTestResult(string.Format("{0} check", reqMsg_sentByTester.DeclaredName()), "TEST.PD.PROT.PORT3.3#1");
                PDMessage recGetBatCapRlySt = null;

                // Outcomes: no AMS found gives WARNING; an AMS with fewer than two elements, a
                // missing response, or a response sent by the tester gives FAIL. Element 1 is
                // taken as the UUT response.
                if (expAMS != null)
                {
                    if (expAMS.ExpAMS.AmsElement.Count > 1)
                    {
                        int recGetBatCapIndx = expAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        recGetBatCapRlySt = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(recGetBatCapIndx);

                        if (recGetBatCapRlySt != null && !recGetBatCapRlySt.IsTesterMsg)
                        {
                            PDMessage strmedPDMsg = recGetBatCapRlySt;

                            // Only a response from the UUT is mapped and validated here, and
                            // recGetBatCapRlySt keeps it for the slot count below.
                            checkResult.MapPacketDetails(strmedPDMsg, null, null, isTesterUUT: false, whoSent: "");
                            m_ObjPD2Helper.ValidateUUTRespMsg(InitMsg: reqMsg_sentByTester, RespMsg: respMsg_toBeReceivedByTester, valOneTestResult: checkResult, respPDMsg: strmedPDMsg);
                        }
                        else
                        {
                            rslt = TestResult.FAIL;
                            checkResult.UpdateTestResult(rslt);
                            checkResult.UpdateTestDesc(testDesc: string.Format("UUT not respond to {0} message", reqMsg_sentByTester.DeclaredName()));
                        }
                    }
                    else
                    {
                        rslt = TestResult.FAIL;
                        checkResult.UpdateTestDesc(string.Format("UUT not respond to {0} message", reqMsg_sentByTester.DeclaredName()));
                        checkResult.UpdateTestResult(rslt);
                    }
                }
                else
                {
                    rslt = TestResult.WARNING;
                    checkResult.UpdateTestResult(rslt);
                    checkResult.UpdateTestDesc("Tester message is missing");
                }

                testCaseResult.AddTest(checkResult);

                //Add check result for the current check point.
                PDTestResult checkResultGbatCap = new PDTestResult("Get_Battery_Cap check", "TEST.PD.PROT.PORT3.3#2");
                PDTestResult checkResultBatCap = new PDTestResult("Battery_Capabilities check", "TEST.PD.PROT.PORT3.3#3");

                // -1 means unknown, and the per-reference check then marks Battery_Capabilities as
                // FAIL. It stays -1 when there is no response or when the needed element or VIF
                // values are missing.
                int noOfBatterySlots = -1;
                // For a Not_Supported answer the count comes from the VIF instead: fixed batteries
                // plus swappable slots, for example 1 + 2 = 3. VIF status errors are recorded on
                // checkResultBatCap.
                if (recGetBatCapRlySt != null && recGetBatCapRlySt.msgType == MsgType.NOT_SUPPORTED)
                {
                    VIFElementClass fixedBatteries = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.UUT_RESPONDER_NUM_FIXED_BATTERIES);
                    bool isFixedBatteriesValid = ModuleHelper.TryGetVIFElementStatus_New(fixedBatteries, checkResultBatCap, USB_PD_Module_C2_Enums.UUT_RESPONDER_NUM_FIXED_BATTERIES, true);
                    VIFElementClass swappableBatteries = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.UUT_RESPONDER_NUM_SWAPPABLE_BATTERIES);
                    bool isSwappableBatteriesValid = ModuleHelper.TryGetVIFElementStatus_New(swappableBatteries, checkResultBatCap, USB_PD_Module_C2_Enums.UUT_RESPONDER_NUM_SWAPPABLE_BATTERIES, true);
                    if (isFixedBatteriesValid & isSwappableBatteriesValid)
                    {
                        uint fixedVIFValue = fixedBatteries.SpecVal;
                        uint swappableVIFValue = swappableBatteries.SpecVal;
                        noOfBatterySlots = (int)(fixedVIFValue + swappableVIFValue);
                    }
                }
                else if (recGetBatCapRlySt != null)
                {
                    PDMessage strmedPDMsg = recGetBatCapRlySt;
                    // A fresh element is created here, then replaced by the out value of the
                    // lookup, so after the lookup batteries holds whatever element that lookup
                    // returned.
                    batteries = new PDOElement();
                    // A Source_Capabilities_Extended response has its count in BATTERY_NUM; any
                    // other response type is read through EXT_BATTERY_NUM.
                    if (strmedPDMsg.msgType == MsgType.SOURCE_CAPABILITIES_EXTENDED)
                    {
                        UsbPDHelper.TryGetPayloadMsgElement(pdoList: strmedPDMsg.PdoList, expPDOEle: PDOEnum.BATTERY_NUM, outPdoEle: out batteries);     //assumption: 1 PDO element is present
                        if (batteries != null)
                        {
                            noOfBatterySlots = (int)batteries.ParamValue;
                        }
                    }
                    else
                    {
                        UsbPDHelper.TryGetPayloadMsgElement(pdoList: strmedPDMsg.PdoList, expPDOEle: PDOEnum.EXT_BATTERY_NUM, outPdoEle: out batteries);     //assumption: 1 PDO element is present
                        if (batteries != null)
                        {
                            noOfBatterySlots = (int)batteries.ParamValue;
                        }
                    }
                }

                // bmp is passed as both j and batteryIndex, so reference 0 to 7 labels the check
                // and selects the battery index together.
                for (int bmp = 0; bmp < batCapMaxRef; bmp++)
                {
                    ValidateGetBatteryCapRespondMessageFWCfg(valTwoTestResult: checkResultGbatCap, valThreeTestResult: checkResultBatCap, respPDMsg: recGetBatCapRlySt, j: bmp, noOfBatterySlots, rev3TestResult: testCaseResult, currentIterationDetails: currentIterationDetails, batteryIndex: bmp);
                }

                // Aggregates still at NOT_SELECTED, meaning no per-reference check set a result on
                // them, are left out of the mode result.
                AddExecutedTestResult(valTestResult: checkResultGbatCap, revTestResult: testCaseResult);
                AddExecutedTestResult(valTestResult: checkResultBatCap, revTestResult: testCaseResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks one Get_Battery_Cap exchange for reference j. It adds one result under
        /// valTwoTestResult on every path that does not throw, and adds a Battery_Capabilities
        /// result under valThreeTestResult only when the UUT answered with Battery_Cap.
        /// </summary>
        private void ValidateGetBatteryCapRespondMessageFWCfg(PDTestResult valTwoTestResult, PDTestResult valThreeTestResult, PDMessage respPDMsg, int j, int noOfBatterySlots, PDTestResult rev3TestResult, CurrentIterationDetails currentIterationDetails, int batteryIndex)
        {
            try
            {
                //Add check result for the current check point.
                PDTestResult checkResult = new PDTestResult(string.Format("Get_Battery_Cap check for Battery_Cap_Ref_#{0}", j), "TEST.PD.PROT.PORT3.3#2");
                PDTestResult checkResultBatCap = new PDTestResult(string.Format("Battery_Capabilities check for Battery_Cap_Ref_#{0}", j), "TEST.PD.PROT.PORT3.3#3");

                int g = 2;
                // Step ID 2 uses the same shared currentIterationDetails on every loop pass, and
                // this method moves its start index below before the next pass searches.
                AtomicMessageSequence expAMS = m_ObjPD2Helper.FindAMSForCheckID(rev3TestResult, g, currentIterationDetails, out int stIndex, out int spIndex, AMSName.GET_BATTERY_CAP_RESPONDER);

                if (expAMS != null)
                {
                    if (expAMS.ExpAMS.AmsElement.Count > 1)
                    {
                        // Element 0 is taken as the tester's Get_Battery_Cap request and element 1
                        // as the UUT's response.
                        int reqGetBatCapIndx = expAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage reqGetBatCap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(reqGetBatCapIndx);
                        
                        int recGetBatCapIndx = expAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        // Start index moves to this response, so the next reference's search in
                        // the shared currentIterationDetails works from here.
                        currentIterationDetails.iStMsgList = recGetBatCapIndx;
                        PDMessage recGetBatCapRlySt = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(recGetBatCapIndx);

                        //Get_battery_cap request should be a stream message
                        if (recGetBatCapRlySt == null)
                        {
                            checkResult.UpdateTestResult(TestResult.FAIL);
                            checkResult.UpdateTestDesc(testDesc: string.Format("UUT did not respond to {0} message at protocol index {1}",MsgType.GET_BATTERY_CAP.DeclaredName(), reqGetBatCapIndx));
                            // With no response the start index goes back to the request index
                            // instead.
                            currentIterationDetails.iStMsgList = reqGetBatCapIndx;
                        }
                        else if (recGetBatCapRlySt.msgType == MsgType.BATTERY_CAP)
                        {
                            checkResult.UpdateTestDesc(testDesc: "UUT respond " + recGetBatCapRlySt.msgType.DeclaredName() + " to Get_Battery_Cap message");

                            //Validate the VIF Elements
                            ValidateVIFElements(checkResult, false, recGetBatCapRlySt);

                            //Battery Status validation with reference battery status message 
                            PDOElement batCapElm = null;
                            PDOElement batCapRefElm = null;
                           
                            // respPDMsg is the step-1 response; without it the battery field check
                            // cannot compare the two messages and is marked FAIL.
                            if (respPDMsg != null)
                            {
                                UsbPDHelper.TryGetPayloadMsgElement(pdoList: reqGetBatCap.PdoList, expPDOEle: PDOEnum.BATTERY_CAP_REF, outPdoEle: out batCapRefElm);     //assumption: 1 PDO element is present
                                UsbPDHelper.TryGetPayloadMsgElement(pdoList: recGetBatCapRlySt.PdoList, expPDOEle: PDOEnum.BATTERY_CAPABILITY_DATA_OBJ, outPdoEle: out batCapElm);     //assumption: 1 PDO element is present
                                PDOElement batRefEle = batCapElm.GetPDOSub_Element(PDOEnum.INVALID_BATTERY_REF, "");
                                // A slot count of 0 or more, from either the VIF sum or the
                                // battery number element, allows the field comparison; -1 fails
                                // it.
                                if(noOfBatterySlots > -1)
                                {
                                    // The response's invalid battery reference bit and the battery
                                    // index are passed along with the step-1 response and battery
                                    // count for comparison.
                                    m_ObjPD2Helper.ValidateBatteryField(checkResultBatCap, batteries, recGetBatCapRlySt, respPDMsg, batteryReference: batRefEle.ParamValue, batteryIndex);
                                }
                                else
                                {
                                    checkResultBatCap.UpdateTestResult(TestResult.FAIL);
                                    checkResultBatCap.UpdateTestDesc("Number of Batteries/Battery slot field was invalid");
                                }
                            }
                            else
                            {
                                checkResultBatCap.UpdateTestDesc(testDesc: "DUT failed to respond Tester Extended PD Message");
                                checkResultBatCap.UpdateTestResult(TestResult.FAIL);
                            }
                            PDOElement vendorDefBits = null;
                            // When the capability data object has more than one sub-element, bits
                            // 1 to 7 must read zero; when it has one or none, the check passes
                            // with the same description.
                            if ((batCapElm != null) && (batCapElm.SubElementList.Count > 1))
                            {
                                vendorDefBits = batCapElm.GetPDOSub_Element(PDOEnum.VENDOR_DEF_FROM_HERE, "");
                                if (vendorDefBits.ParamValue == 0)
                                {
                                    checkResultBatCap.UpdateTestDesc("Battery type bit[1..7] is zero");
                                    checkResultBatCap.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    checkResultBatCap.UpdateTestDesc("Battery type bit[1..7] is not zero");
                                    checkResultBatCap.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                checkResultBatCap.UpdateTestDesc("Battery type bit[1..7] is zero");
                                checkResultBatCap.UpdateTestResult(TestResult.PASS);
                            }
                            valThreeTestResult.AddTest(checkResultBatCap);
                        }
                        else if (recGetBatCapRlySt.msgType == MsgType.NOT_SUPPORTED)
                        {
                            checkResult.UpdateTestDesc(testDesc: "UUT respond Not_Supported to Get_Battery_Cap message");
                            ValidateVIFElements(checkResult, true, recGetBatCapRlySt);
                        }
                        else
                        {
                            checkResult.UpdateTestResult(TestResult.FAIL);
                            checkResult.UpdateTestDesc(testDesc: "UUT unable to respond correctly to Get_Battery_Status message");
                        }
                    }
                    else
                    {
                        checkResult.UpdateTestDesc(string.Format("UUT did not respond to {0} message", MsgType.GET_BATTERY_CAP.DeclaredName()));
                        checkResult.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    // A missing AMS is a WARNING rather than a FAIL, asking for the
                    // tester-initiated exchange to be checked by hand.
                    checkResult.UpdateTestDesc(testDesc: string.Format("Check the {0} initiated {1} AMS and confirm the failure", OriginType.TESTER.DeclaredName(), MsgType.GET_BATTERY_CAP.DeclaredName()));
                    checkResult.UpdateTestResult(TestResult.WARNING);
                }
                valTwoTestResult.AddTest(checkResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Registers step IDs "1,2" for each supported mode key, matching the step numbers passed
        /// to FindAMSForCheckID in the validation methods.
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
        /// Adds valTestResult under revTestResult only if some check gave it a result other than
        /// NOT_SELECTED.
        /// </summary>
        private void AddExecutedTestResult(PDTestResult valTestResult, PDTestResult revTestResult)
        {
            try
            {
                if (valTestResult.TestResult != TestResult.NOT_SELECTED)
                {
                    revTestResult.AddTest(test: valTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// This method is used to update the common fields that is common to all the test cases
        /// </summary>
        /// <param name="unChunked">It indicates weather the unchunked extended message supported</param>
        private void UpdateBringUpDefaultValues(int unChunked = 0)
        {
            try
            {
                // For these device types the dual-role power flag on the shared configuration is
                // forced to 0 before it is copied into the tester fields, and the change stays in
                // m_ObjConfHelp for later use. This check reads DUTType, while other methods read
                // DUTType_P1.
                if (ModuleHelper.DUTType == USBPDDeviceType.Cable || ModuleHelper.DUTType == USBPDDeviceType.P2_USB_CABL_PLUS_MOD || ModuleHelper.DUTType == USBPDDeviceType.USB_TTI_SRC_CP)
                {
                    m_ObjConfHelp.m_iDualRolePower = 0;
                }

                // Configure calls this twice, first with 0 and then with 1, so the tester fields
                // match chunked and then unchunked requests.
                TesterFields_Validation reqGBgs = new TesterFields_Validation(bISDualRolePower: m_ObjConfHelp.m_iDualRolePower, bIsUnchunked: unChunked);

                m_ObjPD2Helper.UpdateTesterField_BU_Validation(val: reqGBgs);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// This method is used to validate the VIF Fields
        /// </summary>
        /// <param name="testCaseResult">Current test result</param>
        /// <param name="isNotSupported">bool</param>
        /// <param name="respOfGetBatCapPDMsg">Respond of the get battery cap </param>
        private void ValidateVIFElements(PDTestResult testCaseResult, bool isNotSupported, PDMessage respOfGetBatCapPDMsg)
        {
            // Decision table. If the fixed-battery VIF value is invalid, the answer's own fields
            // are checked. If fixed is valid but swappable is not, FAIL. If both are valid and
            // either count is non-zero, Battery_Cap passes and Not_Supported fails; for example
            // fixed 1 and swappable 0 with Not_Supported gives FAIL. If both are zero,
            // Not_Supported passes and Battery_Cap goes on to the field checks.
            try
            {
                VIFElementClass fixedBatteries = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.UUT_RESPONDER_NUM_FIXED_BATTERIES);
                bool isFixedBatteriesValid = ModuleHelper.TryGetVIFElementStatus_New(fixedBatteries, testCaseResult, USB_PD_Module_C2_Enums.UUT_RESPONDER_NUM_FIXED_BATTERIES, true);
                VIFElementClass swappableBatteries = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.UUT_RESPONDER_NUM_SWAPPABLE_BATTERIES);
                bool isSwappableBatteriesValid = ModuleHelper.TryGetVIFElementStatus_New(swappableBatteries, testCaseResult, USB_PD_Module_C2_Enums.UUT_RESPONDER_NUM_SWAPPABLE_BATTERIES, true);
                if (isFixedBatteriesValid)
                {
                    if (isSwappableBatteriesValid)
                    {
                        uint TBR = fixedBatteries.SpecVal;
                        uint BCR = swappableBatteries.SpecVal;
                        if (TBR != 0 || BCR != 0)
                        {
                            // [B0..7]:Reserved, the value is zero
                            if (!isNotSupported)
                            {
                                testCaseResult.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                testCaseResult.UpdateTestResult(TestResult.FAIL);
                            }
                            testCaseResult.UpdateTestDesc(string.Format("The values of VIF fields Num_Fixed_Batteries is {0} and Num_Swappable_Battery_Slots is {1}", TBR, BCR));
                        }
                        else
                        {
                            if (!isNotSupported)
                            {
                                // [0..7]FIELD STATUS OF Battery Capability
                                ValidateBatteryCapEle(testCaseResult, isNotSupported, respOfGetBatCapPDMsg);
                            }
                            else
                            {
                                testCaseResult.UpdateTestResult(TestResult.PASS);
                            }
                            testCaseResult.UpdateTestDesc(string.Format("The values of VIF fields Num_Fixed_Batteries {0} and Num_Swappable_Battery_Slots is {1}", TBR, BCR));
                        }
                    }
                    else
                    {
                        testCaseResult.UpdateTestResult(TestResult.FAIL);
                        testCaseResult.UpdateTestDesc("The values of VIF fields Num_Swappable_Battery_Slots not updated in VIF file");
                    }
                }
                else
                {
                    ValidateBatteryCapEle(testCaseResult, isNotSupported, respOfGetBatCapPDMsg);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// This method used to validate the battery capabilities response message
        /// </summary>
        /// <param name="testCaseResult">Current Test</param>
        /// <param name="isNotSupported">bool value </param>
        /// <param name="respOfGetBatCapPDMsg">Get Battery Cap response PDMessage</param>

        private static void ValidateBatteryCapEle(PDTestResult testCaseResult, bool isNotSupported, PDMessage respOfGetBatCapPDMsg)
        {
            // With isNotSupported true the result is a plain PASS. Otherwise the second PDO of the
            // response must exist, or the result is a WARNING for a missing battery type field.
            try
            {
                if (!isNotSupported)
                {
                    PDOElement batRefEle = null;
                    // The battery capability data object is looked up in the second PDO only; if
                    // it is absent, the reference and type bit checks below are skipped while the
                    // field checks still run.
                    if (respOfGetBatCapPDMsg.PdoList.Count > 1)
                        batRefEle = respOfGetBatCapPDMsg.PdoList[1].ElementList.Find(x => x.PdoType == PDOEnum.BATTERY_CAPABILITY_DATA_OBJ);

                    if (respOfGetBatCapPDMsg.PdoList.Count > 1)
                    {
                        //In Battery_Status used bit index is only lower 8 bits. So ParamValue and DecValue has same.
                        PDOElement pidEle = respOfGetBatCapPDMsg.PdoList[1].GetPDOElement(PDOEnum.BATTERY_FIX, "");
                        if (pidEle != null)
                        {
                            // The BATTERY_FIX field must read 65535, which the failure text shows
                            // as 0xFFFF; any other value fails and its hex value is reported.
                            if (pidEle.DecValue == 65535)
                            {
                                testCaseResult.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                testCaseResult.UpdateTestResult(TestResult.FAIL);
                                testCaseResult.UpdateTestDesc(string.Format("{0} {1} field Exp:0xFFFF but Obt:{2}", pidEle.BitIndexRange, pidEle.PdoType.DeclaredName(), pidEle.ParamValue.ToString("X")));
                            }
                        }
                        //In Battery_Status used bit index is only lower 8 bits. So ParamValue and DecValue has same.
                        PDOElement pidEle2 = respOfGetBatCapPDMsg.PdoList[1].GetPDOElement(PDOEnum.VID, "");
                        // The VID field must read 0; a missing VID element also gives FAIL.
                        if (pidEle2 != null)
                        {
                            if (pidEle2.DecValue == 0)
                            {
                                testCaseResult.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                testCaseResult.UpdateTestResult(TestResult.FAIL);
                                testCaseResult.UpdateTestDesc(string.Format("{0} {1} field Exp:0x0000 but Obt:{2}", pidEle2.BitIndexRange, pidEle2.PdoType.DeclaredName(), pidEle2.ParamValue.ToString("X")));
                            }
                        }
                        else
                        {
                            testCaseResult.UpdateTestDesc(string.Format("Check the PID value in {0}", respOfGetBatCapPDMsg.msgType.DeclaredName()));
                            testCaseResult.UpdateTestResult(TestResult.FAIL);
                        }

                        if (batRefEle != null)
                        {
                            PDOElement pidEle3 = batRefEle.GetPDOSub_Element(PDOEnum.INVALID_BATTERY_REF, "");
                            // The invalid battery reference bit must be 1 here, since this path is
                            // reached only when the VIF reports no batteries or when the
                            // fixed-battery VIF value is invalid.
                            if (pidEle3.ParamValue == 1)
                            {
                                testCaseResult.UpdateTestDesc(string.Format("[B0]:Invalid battery reference field is {0}", pidEle3.ParamValue));
                                testCaseResult.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                testCaseResult.UpdateTestDesc(string.Format("[B0]:Invalid battery reference field is {0}", pidEle3.ParamValue));
                                testCaseResult.UpdateTestResult(TestResult.FAIL);
                            }

                            //In Battery_Status used bit index is only lower 8 bits. So ParamValue and DecValue has same.
                            PDOElement pidEle5 = batRefEle.GetPDOSub_Element(PDOEnum.VENDOR_DEF_FROM_HERE, "");
                            // Bits 1 to 7 must be zero, and the sub-element found must really be
                            // VENDOR_DEF_FROM_HERE for the check to pass.
                            if (pidEle5.ParamValue == 0 && pidEle5.PdoType == PDOEnum.VENDOR_DEF_FROM_HERE)
                            {
                                testCaseResult.UpdateTestDesc(string.Format("[B1..7]:Battery type bit is {0}", pidEle5.ParamValue));
                                testCaseResult.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                testCaseResult.UpdateTestDesc(string.Format("[B1..7]:Battery type bit is {0}", pidEle5.ParamValue));
                                testCaseResult.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                    }
                    else
                    {
                        testCaseResult.UpdateTestDesc("Battery type field is missing");
                        testCaseResult.UpdateTestResult(TestResult.WARNING);
                    }
                }
                else
                {
                    testCaseResult.UpdateTestResult(TestResult.PASS);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        #endregion
    }
}
