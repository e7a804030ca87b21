/*
 * Builds a firmware message group that, for each source PDO at a VIF key below 8, sends a filler
 * request and then a request whose current is multiplied by a percentage, and later checks the
 * capture for the UUT's first Source_Capabilities timing and a Reject answer. Configure picks the
 * path: with IsFWImple set it only sets a bring-up procedure, otherwise
 * ConstructAfterPDCMessageGroup runs ConfigurePDO once under PD2 and once under PD3, both
 * appending to the shared MessageGroup_AfterPDC. Validate decodes through the base class and, when
 * IsFWImple is set, ValidationChanges_FirmwareConfig walks each PD mode and nests per-PDO results
 * under Rev2 and Rev3 results. Each message copies m_databuffer_PDC right after the
 * RequestPacketSetting or InsertAssertionMessageListTimestamp call before it, so those pairs must
 * stay together.
 */
using AppFrameWork;
using NorveVo;
using SelvaDex;
using System;
using BeltaRex;
using NorveVo.AMS_validation;
using System.Collections.Generic;
using TestCaseHelper;
using System.Linq;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC_4_Reject_Request : USBPD_2_TestCase
    {
        /// <summary>
        /// Object Position of last selected Normal deviaton will be PDO#8 , Position will be "8".
        /// Scenario:For FW Implementation
        /// If the Request Message is invalid-i.e. if the object position is not 1…[NumberOfValidPDO=8 for Rev2&3,NumberOfValidPDO=2 for PPS(if exists)]1…NumberOfValidPDO the Source Policy Engine Shall:
        /// Send a Reject Message. 
        /// </summary>
        private int rev2PdoCnt;
        /// <summary>
        /// Counts PDOs seen in ConfigurePDO per pass: fixed supplies bump rev2PdoCnt under PD2 and
        /// rev3PdoCnt otherwise, and PPS bumps only rev3PdoCnt under PD3; neither counter is reset
        /// between passes.
        /// </summary>
        private int rev3PdoCnt;
        /// <summary>
        /// Starts as PD2_PD3 from the constructor; ConstructAfterPDCMessageGroup overwrites it with
        /// PD2 and then PD3, and ConfigurePDO reads it to decide which PDO types are requested, so
        /// after construction it is left at PD3.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        public TEST_PD_PROT_SRC_4_Reject_Request(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD2_PD3;
            rev2PdoCnt = 0;
            // Configure and Validate both branch on the value captured here.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        ///##Firmware Configuration##
        /// For FW Implementation, since this will be one time event and only request has to be made.
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            var retVal = false;
            try
            {
                // Tester communication stays off while the group is built and is turned back on
                // only after both passes; if either pass throws, the catch leaves it off and the
                // method returns false.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // The PD2 pass appends requests only for fixed-supply PDOs, because ConfigurePDO
                // requests PPS entries only under PD3.
                m_SupportedPDVersion = SupportedPDMode.PD2;

                ConfigurePDO();

                // base.Configure runs while the Rev2 messages are still in MessageGroup_AfterPDC;
                // the list is cleared right after, so the PD3 pass starts from an empty group and
                // only its messages remain when Configure calls base.Configure again.
                base.Configure();
                m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Clear();

                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // The PD3 pass requests both fixed and PPS PDOs and, on the last PDO key, also
                // appends the closing sequence that ends in a hard reset.
                m_SupportedPDVersion = SupportedPDMode.PD3;
                ConfigurePDO();

                retVal = true;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Read the PDOs and classify them first then configure each one of them and request them to the UUT
        /// </summary>
        private void ConfigurePDO()
        {
            // The dictionary keys are the PDO positions; each one is later passed as the object
            // position of the request built for that PDO.
            Dictionary<int, VIFComplexType> srcPDOList = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SourcePDOs;
            int pdoIdxMax = 0;
            if (srcPDOList != null)
            {
                // pdoIdxMax is the key of the last entry in enumeration order, e.g. keys 1, 2, 3
                // give 3. An empty but non-null dictionary makes ElementAt(-1) throw, which the
                // caller's catch turns into a false result.
                pdoIdxMax = srcPDOList.ElementAt(srcPDOList.Count - 1).Key;
            }

            // Keys are handled in enumeration order and the first key of 8 or more ends the loop,
            // so any keys after it are skipped; if pdoIdxMax itself is 8 or more, the closing PD3
            // sequence below is never appended.
            foreach (int pdoIndex in srcPDOList.Keys)
            {
                //"Object Position" of the last Operational PDO that can be requested by the Sink  range from 1 to(Number Of Valid PDOs).
                //For Rev2&3: Number of valid PDO =8, For PPS : Number of valid PDO =2
                //So we should iterate the pdo count upto 8
                if (pdoIndex < 8)
                {
                    // The -1 values stay in place when the VIF entry lacks the element, and are
                    // then passed on unchanged to ConfigureReqMsgWithCurrent.
                    double voltage = -1;
                    double current = -1;

                    // The supply type decides which voltage element is read and which counter is
                    // bumped; types other than FixedSupply and PPS get neither and are not
                    // requested below.
                    PowerSupplyType? pType = srcPDOList[pdoIndex].GetVifElement(USB_PD_Module_C2_Enums.SrcCapMsgVdp_DP_PowerSupplyType);

                    VIFElementClass vifRefCurr = srcPDOList[pdoIndex].GetVifElement(USB_PD_Module_C2_Enums.SrcCapMsgVdp_DP_RefCurrent);
                    VIFElementClass vifRefVolt = null;
                    if (pType == PowerSupplyType.FixedSupply)
                    {
                        vifRefVolt = srcPDOList[pdoIndex].GetVifElement(USB_PD_Module_C2_Enums.SrcCapMsgVdp_DP_RefVoltage);
                        if (m_SupportedPDVersion == SupportedPDMode.PD2)
                            rev2PdoCnt++;
                        else
                            rev3PdoCnt++;
                    }
                    else if (pType == PowerSupplyType.PPS)
                    {
                        // For PPS the RefMinVoltage element is taken as the request voltage.
                        vifRefVolt = srcPDOList[pdoIndex].GetVifElement(USB_PD_Module_C2_Enums.objSrcCapMsgVdp_SPR_PPS_RefMinVoltageIn100mV);
                        if (m_SupportedPDVersion == SupportedPDMode.PD3)
                            rev3PdoCnt++;
                    }

                    if (vifRefCurr != null)
                    {
                        current = Convert.ToDouble(vifRefCurr.DecodedVal);
                    }

                    if (vifRefVolt != null)
                    {
                        voltage = Convert.ToDouble(vifRefVolt.DecodedVal);
                    }

                    //Supported for Rev2 and PD3 PPS supply 
                    if (pType == PowerSupplyType.FixedSupply || (pType == PowerSupplyType.PPS && m_SupportedPDVersion == SupportedPDMode.PD3))
                    {
                        // Fixed supplies are requested in both passes, PPS only under PD3; the
                        // cast of pType cannot meet a null here because both accepted cases
                        // compare it to a concrete type.
                        ConfigureReqMsgWithCurrent(pdoIndex, current, voltage, (PowerSupplyType)pType);

                        //Reject Response is verified for Last valid PD supported by the UUT which inturn verifying the 
                        //object position value is sent back, and that is the only criteria.
                        if (m_SupportedPDVersion == SupportedPDMode.PD3 && pdoIndex == pdoIdxMax)
                        {
                            // Only the PD3 pass on the last key appends this tail: interrupt and
                            // HPD settings, one more filler request at object position 1, then a
                            // hard reset with 500 and 100 as its last arguments.
                            FwMsgGrp msgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;

                            FwMsgCfg intrCBConfigMsg = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.InterruptCB_ON, false, false, SOP_TYPE.SOP, true, 5, 100);
                            msgGrp.msgList.Add(intrCBConfigMsg);

                            FwMsgCfg hpdConfigMsg = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.HPDNormal, false, false, SOP_TYPE.SOP, true, 100, 100);
                            msgGrp.msgList.Add(hpdConfigMsg);

                            FwMsgCfg objCNResponse = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                            //Construct the override message,config the tester to send.
                            RequestMessage rdoMessage = new RequestMessage(false);

                            // The filler RDO uses the same arguments as the first request in
                            // ConfigureReqMsgWithCurrent: values 10 and 10 at object position 1,
                            // loaded as RAW.
                            rdoMessage.AddFixedVariableRequestDataObj(10, 10, 1);
                            m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.LOAD_PKT_TX_MEM, Request_Cfg_Type.RAW, rdoMessage, 3, true);
                            objCNResponse.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                            msgGrp.msgList.Add(objCNResponse);

                            FwMsgCfg objCnEx1Configmsg = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.SendHardReset_ON, false, false, SOP_TYPE.SOP, true, 500, 100);
                            msgGrp.msgList.Add(objCnEx1Configmsg);
                        }
                    }
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Request the given PDO with a current beyond its capability.
        /// </summary>
        /// <param name="pdoIndex"></param>
        /// <param name="current"></param>
        /// <param name="voltage"></param>
        /// <param name="powerSupply"></param>
        /// <param name="percentage">defaults to 200% and above </param>
        private void ConfigureReqMsgWithCurrent(int pdoIndex, double current, double voltage, PowerSupplyType powerSupply, int percentage = 200)
        {
            // Appends one request cycle per PDO to MessageGroup_AfterPDC in this order: interrupt
            // on, HPD normal, a filler request, the over-current request, a hard reset, and a
            // message carrying a timestamp assertion.
            FwMsgGrp msgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;

            //Interrupt configuration
            FwMsgCfg intrCBConfigMsg = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.InterruptCB_ON, false, false, SOP_TYPE.SOP, true, 5, 100);
            msgGrp.msgList.Add(intrCBConfigMsg);

            FwMsgCfg hpdConfigMsg = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.HPDNormal, false, false, SOP_TYPE.SOP, true, 5, 100);
            msgGrp.msgList.Add(hpdConfigMsg);

            // The filler is a fixed RDO with values 10 and 10 at object position 1 and TxTimer 10;
            // it comes before the request under test in every cycle.
            FwMsgCfg objCNResponse = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

            //Construct the override message,config the tester to send.
            RequestMessage rdoMessage = new RequestMessage(false);   // no need pd check
            objCNResponse.TxTimer = 10;

            rdoMessage.AddFixedVariableRequestDataObj(10, 10, 1);
            m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.LOAD_PKT_TX_MEM, Request_Cfg_Type.RAW, rdoMessage, 3, true);
            // The payload must be copied right after RequestPacketSetting and before any later
            // load call.
            objCNResponse.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            msgGrp.msgList.Add(objCNResponse);

            // percentage is a plain multiplier, not a fraction: with the default 200, a decoded
            // current of 3 becomes 600, and a missing current of -1 becomes -200.
            current = current * percentage;
            //Request out of range of current.
            objCNResponse = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // objCNResponse and rdoMessage are replaced with new instances; the earlier message
            // object is already in msgList and keeps its own payload.
            rdoMessage = new RequestMessage(false);

            if (powerSupply == PowerSupplyType.FixedSupply)
            {
                // For fixed supplies the scaled current fills both current fields of the RDO and
                // pdoIndex is the object position; it is loaded with RAW_WITH_GETSRCCAP rather
                // than RAW.
                rdoMessage.AddFixedVariableRequestDataObj((uint)current, (uint)current, (uint)pdoIndex);
                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.LOAD_PKT_TX_MEM, Request_Cfg_Type.RAW_WITH_GETSRCCAP, rdoMessage, 1, false);

            }
            else if (powerSupply == PowerSupplyType.PPS)
            {
                // Worked example: a current of 3 scales to 600, then 600 / 50 * 10 = 120, which
                // sits at the cap; a current of 4 gives 800, then 160, which is cut back to 120.
                current = current / 50 * 10;
                if (current > 120)  //max is capped to 12A with steps of 50mA
                    current = 120;
                // Voltage is halved and multiplied by 100, e.g. a decoded 33 becomes 1650, before
                // both values are truncated to uint for the programmable RDO.
                voltage = voltage / 2 * 100; //steps are in 20mA
                rdoMessage.AddProgramRequestDataObj((uint)current, (uint)voltage, (uint)pdoIndex);
                // PPS is the only case that uses RequestPacketSetting_PPS and
                // AddProgramRequestDataObj.
                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS(USbRegCode.LOAD_PKT_TX_MEM, Request_Cfg_Type.RAW_WITH_GETSRCCAP, rdoMessage, 1, false);
            }

            // The over-current request gets the same TxTimer of 10 as the filler before it.
            objCNResponse.TxTimer = 10;
            objCNResponse.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            msgGrp.msgList.Add(objCNResponse);

            // The hard reset follows the over-current request with 10 and 100 as its last
            // arguments and ends the PDO's message sequence before the next PDO's cycle is
            // appended.
            FwMsgCfg hpdConfigMsg1 = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.SendHardReset_ON, false, false, SOP_TYPE.SOP, true, 10, 100);
            msgGrp.msgList.Add(hpdConfigMsg1);

            FwMsgCfg objCnEx1Configmsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // InsertAssertionMessageListTimestamp(1, 1) loads the payload that this last message
            // copies; its TxTimer of 1000 is the largest set in this method.
            m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
            objCnEx1Configmsg.TxTimer = 1000;
            objCnEx1Configmsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            msgGrp.msgList.Add(objCnEx1Configmsg);
        }

        /// <summary>
        /// ## H/W setup PreConfiguration##
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // Wraps base.PreConfigure so that an exception is logged and reported as false instead
            // of propagating.
            var retVal = false;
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

        /// <summary>
        /// ## H/W setup Configuration##
        /// Configure tester for Rev2.0 and then Rev3.0
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Each branch sets its bring-up procedure before base.Configure runs.
            var retVal = false;
            try
            {
                //****Firmware implementation******//
                if (IsFWImple)
                {
                    retVal = true;
                    //Set the flag for tester to change HardReset amswait timer as per PD spec
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.GenericUVPCaseActions;
                    base.Configure();
                }
                else
                {
                    //Set the flag for tester to change HardReset amswait timer as per PD spec
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.FWCaseAutoRequest_Capmm;

                    // Here the message group is built first, base.Configure runs only if
                    // construction returned true, and its result becomes the return value.
                    if (ConstructAfterPDCMessageGroup())
                    {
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

        /// <summary>
        /// Returns one "PD2 and PD3 Mode" result; the Rev3 and Rev2 groups are attached under it
        /// only on the firmware path.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult valResult = new PDTestResult(string.Format("PD2 and PD3 Mode"), "");
            try
            {
                // The object positions and PDO counts are put in an ignore entry tied to the Rej
                // AMS and added to IgnoreList before base.Validate, so they are in place when the
                // base class decodes and compares the messages.
                List<PDOEnum> pdoEnums1 = new List<PDOEnum>();
                pdoEnums1.Add(PDOEnum.ObjectPosition_CandidateSrcCap);
                pdoEnums1.Add(PDOEnum.NumberPDO_Cp);
                pdoEnums1.Add(PDOEnum.ObjectPositionReq);
                pdoEnums1.Add(PDOEnum.NumberPDO_Req);

                ComValIgnMod ignoreMod = new ComValIgnMod(-1, false, CommonValTypeEn.IgnoreParam, false, pdoEnums1, true, AMSName.Rej, MsgType.SoftReset, VDM_CMD.VDM_None, VDM_CMD_Type.REQ);
                m_ObjPD2Helper.IgnoreList.Add(ignoreMod);

                //From the base class, group messages are decoded and sorted and each test is expected to validate as required.
                base.Validate();
                //Validate Messages group before proceeding to validation of each test msg sequence.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(valResult))
                {
                    // A true result from Check_PC_CP_Assertion ends validation early, returning
                    // valResult as that check left it.
                    return valResult;
                }

                // Per-mode checks run only for the firmware implementation; otherwise valResult
                // holds only what Check_PC_CP_Assertion recorded.
                if (IsFWImple)
                {
                    //****Firmware implementation******//
                    ValidationChanges_FirmwareConfig(valResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valResult;
        }

        /// <summary>
        /// Iterate for both Rev2 and Rev3 where all tests use to verify in this method
        /// </summary>
        /// <param name="testResult"></param>
        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                // currObjPos starts at 1 and is shared across all modes through ref; each
                // ValidateRequestMsgFw call adds 1 and, if it reads the request, replaces it with
                // that request's ObjectPositionReq, e.g. a first mode with no request found is
                // labelled PDO#2.
                uint currObjPos = 1;
                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                List<AtomicMessageSequence> totalMsgAmsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Modes are indexed 0 to Count-1, so the keys must run from 0 without gaps; a
                // missing key throws and the catch ends all checks with nothing added to
                // testResult.
                Dictionary<int, PDModeDetails> dictPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                PDTestResult valResultPD2 = new PDTestResult(string.Format("{0}", PDM_TestConditions.Rev2xSourceCap.DeclaredName()), "");
                PDTestResult valResultPD3 = new PDTestResult(string.Format("{0}", PDM_TestConditions.Rev3xSourceCap.DeclaredName()), "");

                // The -1 and 0 values are only initial; all four bounds are overwritten per mode
                // through the out parameters.
                int stPmsgIndx = 0, prPmsgIndx = 0, stAMSIndx = -1, prAMSIndx = -1;
                bool isCaseHasInvariant = false;

                for (int k = 0; k < dictPDModes.Count; k++)
                {
                    isCaseHasInvariant = false;

                    #region Compute Configured Cap and Search for Matching AMS and List of PD messages
                    //Since we have Candidate Cap Mode,find the AMS with Condition.UUTCandidateSrcCap
                    //Find for the matching AMS, it is possible to support any condition. 
                    //FW always supports invariant condition so we will have atleat one condition element in AMS (Invariant condition)
                    //but that will not suite for Candidatecap mode testcase
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(k, out stAMSIndx, out prAMSIndx, totalMsgAmsList, false);
                    // The AMS range and packet range for mode k together define the slice of the
                    // capture that every check in this iteration reads.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(k, out stPmsgIndx, out prPmsgIndx, totalMsgList, false);

                    //Step(0) Locate the startPktt and EndPktIndex for the AMS and Get the List of PD messages for this Range
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(totalMsgList, stPmsgIndx, prPmsgIndx, totalMsgAmsList, stAMSIndx, prAMSIndx);
                    #endregion

                    PDTestResult pdoPosResult = null;
                    // Each mode gets fresh #1 and #2 results, which are grouped under a PDO#n
                    // result named from currObjPos after the request check.
                    PDTestResult valOneTestResult = new PDTestResult("tFirstSourceCap timer check",
                                                                        "TEST.PD.PROT.SRC.4#1");
                    PDTestResult valTwoTestResult = new PDTestResult("Reject check",
                                                                        "TEST.PD.PROT.SRC.4#2");

                    // PD_T2 modes report into valResultPD2 and all other revisions into
                    // valResultPD3; the two branches differ only in the failure case and the
                    // revision passed to CP18.
                    if (dictPDModes[k].rev == PD_Spec_Revision.PD_T2)
                    {
                        if (dictPDModes[k].IsConditionConfigured)
                        {
                            // Checks run only when the mode has a configured condition and this
                            // source cap check returns true; the call also sets
                            // isCaseHasInvariant, which picks the branch below.
                            bool valResult = objProtocolHelper.ValidateUUTSourceCap_HasInvariantPDO(valResultPD2, ref isCaseHasInvariant, dictPDModes[k]);
                            if (valResult)
                            {
                                if (isCaseHasInvariant)
                                {
                                    // Here ValidateRequestMsgFw gets its default false, so it
                                    // looks for a Rej AMS with the request at element 1 and the
                                    // reject at element 2.
                                    ValidateInitialSourcecap(objCurrentIterationDetail, valOneTestResult);

                                    ValidateRequestMsgFw(objCurrentIterationDetail, valTwoTestResult, ref currObjPos);
                                    pdoPosResult = new PDTestResult(string.Format("PDO#{0}", currObjPos), "");

                                    AddTestResult(pdoPosResult, valOneTestResult);
                                    AddTestResult(pdoPosResult, valTwoTestResult);
                                    AddTestResult(valResultPD2, pdoPosResult);
                                }
                                else
                                {
                                    // CP18 is checked with pdoIndex 3 before the request check; on
                                    // success ValidateRequestMsgFw gets true, so it looks for a
                                    // CP3_Request AMS with the request at element 0 and the reject
                                    // at element 1.
                                    int pdoIndex = 3;
                                    ValidateInitialSourcecap(objCurrentIterationDetail, valOneTestResult);
                                    bool modeResult = objProtocolHelper.CP18(objCurrentIterationDetail, valResultPD2,
                                                    pdoIndex, true, dictPDModes[k].rev);

                                    if (modeResult)
                                    {
                                        ValidateRequestMsgFw(objCurrentIterationDetail, valTwoTestResult, ref currObjPos, true);

                                        pdoPosResult = new PDTestResult(string.Format("PDO#{0}", currObjPos), "");

                                        AddTestResult(pdoPosResult, valOneTestResult);
                                        AddTestResult(pdoPosResult, valTwoTestResult);

                                        AddTestResult(valResultPD2, pdoPosResult);
                                    }
                                    else
                                    {
                                        // On CP18 failure the Reject check copies the timer
                                        // check's result, both are added without a PDO#n group,
                                        // and break ends the loop so no later mode is checked.
                                        valTwoTestResult.UpdateTestResult(valOneTestResult.TestResult);
                                        AddTestResult(valResultPD2, valOneTestResult);
                                        AddTestResult(valResultPD2, valTwoTestResult);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (dictPDModes[k].IsConditionConfigured)
                        {
                            bool valResult = objProtocolHelper.ValidateUUTSourceCap_HasInvariantPDO(valResultPD3, ref isCaseHasInvariant, dictPDModes[k]);
                            if (valResult)
                            {
                                if (isCaseHasInvariant)
                                {
                                    ValidateInitialSourcecap(objCurrentIterationDetail, valOneTestResult);
                                    ValidateRequestMsgFw(objCurrentIterationDetail, valTwoTestResult, ref currObjPos);
                                    pdoPosResult = new PDTestResult(string.Format("PDO#{0}", currObjPos), "");

                                    AddTestResult(pdoPosResult, valOneTestResult);
                                    AddTestResult(pdoPosResult, valTwoTestResult);
                                    AddTestResult(valResultPD3, pdoPosResult);
                                }
                                else
                                {
                                    int pdoIndex = 3;
                                    ValidateInitialSourcecap(objCurrentIterationDetail, valOneTestResult);
                                    // The revision is passed as PD_T3 directly, while the PD2
                                    // branch passes the mode's own rev.
                                    bool modeResult = objProtocolHelper.CP18(objCurrentIterationDetail, valResultPD3,
                                                    pdoIndex, true, PD_Spec_Revision.PD_T3);

                                    if (modeResult)
                                    {
                                        ValidateRequestMsgFw(objCurrentIterationDetail, valTwoTestResult, ref currObjPos, true);


                                        pdoPosResult = new PDTestResult(string.Format("PDO#{0}", currObjPos), "");

                                        AddTestResult(pdoPosResult, valOneTestResult);
                                        AddTestResult(pdoPosResult, valTwoTestResult);

                                        AddTestResult(valResultPD3, pdoPosResult);

                                    }
                                    else
                                    {
                                        // Unlike the PD2 branch, a failure here does not stop the
                                        // loop over the remaining modes.
                                        valTwoTestResult.UpdateTestResult(valOneTestResult.TestResult);
                                        AddTestResult(valResultPD3, valOneTestResult);
                                        AddTestResult(valResultPD3, valTwoTestResult);
                                    }
                                }
                            }
                        }
                    }

                }
                // Rev3 results are added to testResult before Rev2 ones, whatever order the modes
                // came in.
                AddTestResult(testResult, valResultPD3);
                AddTestResult(testResult, valResultPD2);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }



        /// <summary>
        /// Validate the request to reject message
        /// </summary>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="valTwoTestResult"></param>
        /// <param name="isCaseHasInvariant"></param>
        /// <returns></returns>
        private AtomicMessageSequence ValidateRequestMsgFw(CurrentIterationDetails objCurrentIterationDetail, PDTestResult valTwoTestResult,
            ref uint currObjPos, bool isCasehasinvariant = false)
        {
            AtomicMessageSequence validatedReqAMS = null;
            try
            {
                //For AMS, we are to verify at the 2nd position after getting the Source_Cap message
                int rxReqPos = 2;
                // currObjPos is advanced before the search, so when no request is read the caller
                // prints this incremented value; rxReqPos 2 is passed as the check position for
                // both AMS names.
                currObjPos = currObjPos + 1;
                int expFoundIndexAMS1 = default, expFoundIndexAMS2 = default;
                // reqObjIndex is the AMS element holding the request, 0 in a CP3_Request AMS and 1
                // in a Rej AMS; ValidateRejectMessageFW reads the element one past it.
                int reqObjIndex = isCasehasinvariant ? 0 : 1;
                if (isCasehasinvariant)
                {
                    validatedReqAMS = m_ObjPD2Helper.FindAMSForCheckID(valTwoTestResult, rxReqPos, objCurrentIterationDetail,
                                                    out expFoundIndexAMS1, out expFoundIndexAMS2, AMSName.CP3_Request);
                }
                else
                {
                    validatedReqAMS = m_ObjPD2Helper.FindAMSForCheckID(valTwoTestResult, rxReqPos, objCurrentIterationDetail,
                                                   out expFoundIndexAMS1, out expFoundIndexAMS2, AMSName.Rej);
                }

                // When no AMS is found nothing is recorded here and null is returned, and the
                // caller still builds the PDO#n group.
                if (validatedReqAMS != null)
                {
                    int reqMsgIndx = validatedReqAMS.ExpAMS.AmsElement[reqObjIndex].ObtainedPDMsgIndex;

                    PDMessage reqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(reqMsgIndx);

                    if (reqMsg != null && reqMsg.msgType == MsgType.Request)
                    {
                        // The position is taken from the first RDO of the request, so later PDO
                        // labels follow what was actually sent.
                        currObjPos = reqMsg.PdoList[0].GetPDOElement(PDOEnum.ObjectPositionReq).ParamValue;

                        //For AMS with rx request msg, we are to inspect at the next position for valid ams as reject message.
                        ValidateRejectMessageFW(validatedReqAMS, reqMsg, valTwoTestResult, isCasehasinvariant);
                    }
                    else
                    {
                        // A missing or non-Request message at that element is a Warning against
                        // the tester, not a Fail against the UUT, and no reject check runs.
                        valTwoTestResult.UpdateTestResult(TestResult.Warning);
                        valTwoTestResult.UpdateTestDesc(string.Format("{0} failed to send {1} message.", OriginType.Tester.DeclaredName(), MsgType.Request.DeclaredName()));
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return validatedReqAMS;
        }
        //4.2	 Source Capabilities from DUT
        //4.2.1    Source_Capabilities Message

        /// <summary>
        /// All the AMS are same if compared with Rev (cp2) other than the content STARTPD_PACKET(cap/SpecNum) and its count. 
        /// So do normal check for AMS with just ignore content STARTPD_PACKET on AMS case to case basis.
        /// Source Cap message will be validated via a common test channel within the library.
        /// 
        /// Case(UUT Send tFirstCap timer >450): Verify AMS per mode, if different ams content, then disable content verification
        /// and a value mismatch	Tfirstcap timeout expected.
        /// Case (UUT Send tFirstCap timer <=450) :Just check for Tfirstcap timeout, it containes misc.
        /// </summary>
        /// <param name="objCurentIterationDetail"></param>
        /// <param name="valOneTestResult"></param>
        public void ValidateInitialSourcecap(CurrentIterationDetails objCurentIterationDetail, PDTestResult valOneTestResult)
        {
            try
            {
                // The search is bounded by this iteration's AMS range and accepts a Matched
                // CP3_SrcCap AMS with Direction_Mismatch as the secondary status.
                int stIndex = objCurentIterationDetail.iStAmsList;
                int prIndex = objCurentIterationDetail.iSPAmsList;
                GetDesiredAMS_Param objAmsParam = new GetDesiredAMS_Param(stIndex, prIndex, AMSName.CP3_SrcCap);

                AtomicMessageSequence objSrcCapAMS = m_ObjPD2Helper.GetDesiredAMS(objAmsParam, false, 0, AMSStatus.Matched, false, true, AMSStatus_Secondary.Direction_Mismatch);
                if (objSrcCapAMS != null)
                {
                    // Element 0 of the CP3_SrcCap AMS must be a Source_Capabilities message sent
                    // by the UUT, not the tester.
                    int msgIndex = objSrcCapAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage curMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                    if (curMsg != null && curMsg.msgType == MsgType.Source_Capabilities && !curMsg.IsTesterMsg)
                    {
                        ValidateMsgSeq valReqMsg = new ValidateMsgSeq(MsgType.Source_Capabilities);
                        // The timer is checked on the Source_Capabilities found in the iteration's
                        // message list from the AMS start index; if that search finds none, the
                        // AMS's own message is used instead.
                        PDMessage valdPDSrcCap = m_ObjPD2Helper.GetPDMsgFromList(objCurentIterationDetail.msgList, valReqMsg,
                                                                                objSrcCapAMS.GlobalStIndex, true);
                        if (valdPDSrcCap != null)
                        {
                            m_ObjPD2Helper.ValidatetFirstSourceCapTimer(valdPDSrcCap, valOneTestResult);
                        }
                        else
                        {
                            m_ObjPD2Helper.ValidatetFirstSourceCapTimer(curMsg, valOneTestResult);
                        }
                    }
                    else
                    {
                        // A wrong first message and a missing AMS both fail check #1, but with
                        // different descriptions.
                        valOneTestResult.UpdateTestDesc(string.Format("{0} is not initiated Source_Cap message.", OriginType.UUT.DeclaredName()));
                        valOneTestResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                    valOneTestResult.UpdateTestDesc(string.Format("{0} AMS is missing.Please check the trace file and confirm the failure", AMSName.CP3_SrcCap.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validate the reject message
        /// </summary>
        /// <param name="curAMS"></param>
        /// <param name="reqMsg"></param>
        private void ValidateRejectMessageFW(AtomicMessageSequence curAMS, PDMessage reqMsg, PDTestResult testCaseResult, bool isCaseHasinvariant)
        {
            try
            {
                // The reject is expected one element after the request: 1 when the request is
                // element 0, 2 when it is element 1.
                int rejAMSPos = isCaseHasinvariant ? 1 : 2;
                int elemIndex = curAMS.ExpAMS.AmsElement[rejAMSPos].ObtainedPDMsgIndex;
                PDMessage rejMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(elemIndex);
                if (rejMsg != null)
                {
                    // Pass needs both a Reject type and a UUT origin; any other message at that
                    // element, including a tester message, fails with the same description naming
                    // what was sent.
                    if (rejMsg.msgType == MsgType.Reject && !rejMsg.IsTesterMsg)
                    {
                        testCaseResult.UpdateTestDesc(string.Format("{0} sent {1} message at Protocol index {2}",
                             OriginType.UUT.DeclaredName(), rejMsg.msgType.DeclaredName(), rejMsg.ActualGlobalIndex));
                        testCaseResult.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        testCaseResult.UpdateTestDesc(string.Format("{0} sent {1} message at Protocol index {2}",
                             OriginType.UUT.DeclaredName(), rejMsg.msgType.DeclaredName(), rejMsg.ActualGlobalIndex));
                        testCaseResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // A missing message at the reject element fails the check and points at the
                    // request's packet index instead.
                    testCaseResult.UpdateTestDesc(string.Format("Kindly check the UUT response for Tester Request PD Message.Packet index at # {0}",
                                                            reqMsg.ActualGlobalIndex));
                    testCaseResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Adds a child result to a parent, ignoring a null parent or child. A child marked
        /// AbortTest first takes the result of the parent's last child, e.g. children Pass then
        /// Fail turn an aborted child into Fail; if the parent has no children yet, the index is -1
        /// and throws, the catch logs it and the child is not added.
        /// </summary>
        private void AddTestResult(PDTestResult revTestResult, PDTestResult valTestResult)
        {
            try
            {
                if (revTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != TestResult.AbortTest)
                    {
                        revTestResult.AddTest(valTestResult);
                    }
                    else if (valTestResult != null)
                    {
                        valTestResult.TestResult = revTestResult.TestList[revTestResult.TestList.Count - 1].TestResult;
                        revTestResult.AddTest(valTestResult);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
