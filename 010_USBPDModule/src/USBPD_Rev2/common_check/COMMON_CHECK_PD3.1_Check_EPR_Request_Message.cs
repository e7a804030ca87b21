/*
 * Checks every EPR_Request message sent by the device under test on port A against two things: the
 * EPR_Source_Capabilities message in the same atomic message sequence, and the product's VIF
 * settings. Each violation is recorded as a message index on one of the Err_* error elements. The
 * framework must call InitTestRes first, because it builds the result objects and every error
 * element; then Validate, then UpdateCommonTestDesc to turn recorded indices into pass or fail,
 * then AddTesttoMain to attach the results. For each supported PD mode, Validate walks that mode's
 * packet range and resolves the requested source profile from the request's object position. It
 * then runs the common field checks, picks one type-specific check by the requested supply type,
 * and compares the request's PDO copy with the source PDO at that position. All checks share the
 * Err_* fields, so one request can add its index to several elements, and to one element more than
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using SelvaDex;
using NorveVo;
using AppFrameWork;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// Check EPR_Request message  fields
    /// Reference TD.PD.BV.E2.SW
    /// </summary>
    class COMMON_CHECK_PD3_1_Check_EPR_Request_Message : CommonCheck
    {
        /// <summary>ObjErrResults_EleLst - Error results as Common_Check_PD_Element_List data type</summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        /// <summary>ValidationResult - Validation results as PDTestResult data types</summary>
        public override PDTestResult ValidationResult { get; set; }

        #region PD Check specific declarations
        /// <summary>Step 1</summary>
        PDTestResult Assertion1 = null;
        /// <summary>Check the EPR_Request message fields and ensure that the DUT sets the correct bit fields in the structure. </summary>
        PD_Error_Element Err_1A = null;
        /// <summary>
        /// Err_1B to Err_1E are filled by Step_1_CommonFields. Some entries there are only a
        /// description with no message index, for example when a VIF value is absent. Such an entry
        /// does not by itself make UpdateCommonTestDesc report a fail, because pass or fail depends
        /// only on message indices.
        /// </summary>
        PD_Error_Element Err_1B = null;
        PD_Error_Element Err_1C = null;
        PD_Error_Element Err_1D = null;
        PD_Error_Element Err_1E = null;
        /// <summary>
        /// Set when the request data object has non-zero reserved bits. Which bits are read depends
        /// on the mode's spec revision and on whether an APDO was requested (see the ReserveBit
        /// choice in Validate); this element never gets a description text.
        /// </summary>
        PD_Error_Element Err_1_F_G = null;
        /// <summary>
        /// Err_2A to Err_2C1 belong to Step2Validation, which runs when a fixed or variable supply
        /// profile is requested. Err_2C1 also takes a request whose giveback flag is neither 0 nor
        /// 1.
        /// </summary>
        PD_Error_Element Err_2A = null;
        PD_Error_Element Err_2B = null;
        PD_Error_Element Err_2C1 = null;
        /// <summary>
        /// Err_3A to Err_3C1 belong to Step3Validation, which runs when a battery profile is
        /// requested. There, an unexpected giveback value is recorded on Err_3B rather than on
        /// Err_3C1.
        /// </summary>
        PD_Error_Element Err_3A = null;
        PD_Error_Element Err_3B = null;
        PD_Error_Element Err_3C1 = null;
        /// <summary>
        /// Err_4A to Err_4D belong to SPR_AVS_Request_DataObj_validation. It is chosen when an
        /// augmented profile is requested and the PDO copy in the request has APDO type 2.
        /// </summary>
        PD_Error_Element Err_4A = null;
        PD_Error_Element Err_4B = null;
        PD_Error_Element Err_4C = null;
        PD_Error_Element Err_4D = null;
        /// <summary>
        /// Err_5A to Err_5D belong to PPS_Request_Data_Obj_Validation, which takes every augmented
        /// request whose PDO copy has an APDO type other than 1 or 2.
        /// </summary>
        PD_Error_Element Err_5A = null;
        PD_Error_Element Err_5B = null;
        PD_Error_Element Err_5C = null;
        PD_Error_Element Err_5D = null;
        /// <summary>
        /// Err_6A to Err_6D belong to AVS_Request_Data_Obj_Validation, chosen for an augmented
        /// request whose PDO copy has APDO type 1.
        /// </summary>
        PD_Error_Element Err_6A = null;
        PD_Error_Element Err_6B = null;
        PD_Error_Element Err_6C = null;
        PD_Error_Element Err_6D = null;
        /// <summary>
        /// Collects every object position mismatch found by Step6Validation and the PDO2 comparison
        /// helpers. Each differing field adds the request's index again, so one request can appear
        /// here several times.
        /// </summary>
        PD_Error_Element Err_6 = null;
        /// <summary>
        /// Holds every error element in the order InitTestRes appends them. UpdateCommonTestDesc
        /// fails Assertion1 when any element in it has a message index, and AddTesttoMain hands the
        /// whole list on for reporting.
        /// </summary>
        List<PD_Error_Element> ErrorAsrt = null;
        #endregion

        /// <summary>
        /// Only the error list is created here. The result objects and all Err_* elements stay null
        /// until InitTestRes runs, so InitTestRes must come before Validate, UpdateCommonTestDesc
        /// and AddTesttoMain.
        /// </summary>
        public COMMON_CHECK_PD3_1_Check_EPR_Request_Message(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
            ErrorAsrt = new List<PD_Error_Element>();
        }

        /// <summary>Validate - Validate the messages received</summary>
        /// <param name="IsTestCaseVal">True - Test case validation, False - No test case validation</param>
        /// <param name="StInd">Start Index of Total message list</param>
        /// <param name="SpInd">Stop Index of Total message list</param>
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            // Step3Validation and Step6Validation have no handler of their own, so their
            // exceptions land in the catch below and stop the run. The other helpers log and
            // swallow their own exceptions, and the loop goes on with the next check.
            try
            {
                // The loop below looks mode details up with keys 0 to Count-1, so this dictionary
                // must be keyed by consecutive indices starting at 0. With keys 0, 1 and 2 all
                // three modes are visited.
                Dictionary<int, PDModeDetails> ObjDict_PDModeInfo = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex;
                // The sequence list and the message list both come from port A. Loop positions
                // from GetAssertionPacketStSpInd index msgList directly, while ActualGlobalIndex
                // is what the sequence lookup and the error elements use.
                List<NorveVo.AMS_validation.AtomicMessageSequence> objAMSList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // True when the whole capture holds at least one EPR_Request sent by the device
                // rather than the tester. When false, Validate records nothing and touches no
                // result.
                bool bIsSeqNeeded = IsSequenceFound(msgList);
                int StIndex = 0, Sp_Indx = 0;
                PD_Spec_Revision objPD_Rev = PD_Spec_Revision.UNDEFINED;

                List<PowerProfile> testerPowProf = new List<PowerProfile>();

                #region Ignore Check
                bool IsIgnore = false;
                // A matching ignore-list entry for this check, looked up with the PPS_AVS_REQUEST
                // sequence name, skips the whole validation. No error is recorded in that case, so
                // UpdateCommonTestDesc later finds no indices and reports Pass.
                ComValIgnMod ObjIgn = m_ObjValHelper.IgnoreList.GetMatchingElement(-1, true, CommonValTypeEn.COMTEST_CHECK_PD3_1_EPR_REQUEST_FIELDS,
                    false, PDOEnum.UNDEFINED, false, NorveVo.AMS_validation.AMSName.PPS_AVS_REQUEST);
                if (ObjIgn != null) IsIgnore = true;
                #endregion

                if (!IsIgnore)
                {
                    if (bIsSeqNeeded)
                    {
                        // Declared outside both loops, so the value carries across requests and
                        // modes. It is only replaced when a request's expected sequence holds an
                        // EPR_Source_Capabilities element; otherwise the last one found is
                        // converted again.
                        PDMessage EPRSourceCap = null;
                        for (int ModeInd = 0; ModeInd < ObjDict_PDModeInfo.Count; ModeInd++)
                        {
                            StIndex = -1; Sp_Indx = -1;
                            objPD_Rev = ObjDict_PDModeInfo[ModeInd].rev;

                            // Fills StIndex and Sp_Indx with the inclusive start and stop
                            // positions in msgList of this mode's packets. A negative value in
                            // either sends the mode to the branch that reports a missing sequence.
                            m_ObjValHelper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(ModeInd, out StIndex, out Sp_Indx, msgList);

                            if (StIndex >= 0 && Sp_Indx >= 0)
                            {
                                // Both ends are included: a start of 10 and a stop of 14 visit
                                // five packets.
                                for (int i = StIndex; i <= Sp_Indx; i++)
                                {
                                    PDMessage packetRx = msgList[i];

                                    // Only EPR_Request messages from the device are checked;
                                    // tester messages inside the range are passed over.
                                    if (packetRx.IsTesterMsg == false && packetRx.msgType == MsgType.CTS_EPR_REQUEST)
                                    {
                                        #region Packet Level
                                        // Finds the atomic message sequence this request belongs
                                        // to, using its global index. The expected part of that
                                        // sequence is where the matching EPR_Source_Capabilities
                                        // is looked up.
                                        NorveVo.AMS_validation.AtomicMessageSequence AMS_EPRRequest = objAMSList.GetAMSForMsg(packetRx.ActualGlobalIndex);

                                        // A new list per request, so profiles converted for a
                                        // previous request never mix with this request's lookup.
                                        testerPowProf = new List<PowerProfile>();
                                        #region Get the EPR_Request_Obj element and retrieve Source Details
                                        int ind, index;
                                        // index receives the position of the
                                        // EPR_Source_Capabilities element within the expected
                                        // sequence and is negative when the sequence has none. The
                                        // returned value is not used.
                                        ind = AMS_EPRRequest.ExpAMS.GetObtIndex(MsgType.EPR_SOURCE_CAPABILITIES, out index);
                                        if (index >= 0)
                                        {
                                            NorveVo.AMS_validation.AMSElement AMSele = AMS_EPRRequest.ExpAMS.AmsElement[index];
                                            // ObtainedPDMsgIndex points into the full port A
                                            // message list. For a chunked source message,
                                            // ConsiderTheLastChunkMessage may replace the packet
                                            // through ref, using the element's chunk details. The
                                            // PDO list read later therefore comes from the packet
                                            // it leaves behind.
                                            PDMessage pdpacket_1 = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[AMSele.ObtainedPDMsgIndex];
                                            m_ObjValHelper.ConsiderTheLastChunkMessage(AMS_EPRRequest.ExpAMS.AmsElement[index].ChunkDetails, ref pdpacket_1);
                                            EPRSourceCap = pdpacket_1;
                                        }
                                        // When no source message has been found for this or any
                                        // earlier request, nothing is converted. testerPowProf
                                        // stays empty and the check below marks the run
                                        // Incomplete.
                                        if (EPRSourceCap == null)
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, string.Format("No EPR Source cap in {0}",
                                               AMS_EPRRequest.m_AMSName.DeclaredName()));
                                        }
                                        else
                                            m_ObjValHelper.ConvertPDOEletoPowerProf(testerPowProf, EPRSourceCap);
                                        #endregion

                                        // With no source profiles, the result is set to Incomplete
                                        // and the break abandons the rest of this mode's packets;
                                        // later modes are still checked. The description quotes
                                        // the message index of the sequence's first element, not
                                        // the request's own index.
                                        if (testerPowProf.Count == 0)
                                        {
                                            this.ValidationResult.UpdateTestResult(TestResult.Incomplete);
                                            this.ValidationResult.UpdateTestDesc(string.Format("{0} Tester source power profile is not updated properly {1}{2}", this.TestId, UsbPDHelper.PacketDesc, AMS_EPRRequest.ExpAMS.AmsElement[0].ObtainedPDMsgIndex), -1, true);
                                            break;
                                        }

                                        // PdoList[0] of the request is its request data object,
                                        // from which the object position, giveback flag, currents,
                                        // voltages and reserved bits are read. PdoList[1] is the
                                        // PDO copy that Step6Validation compares and that the APDO
                                        // branch below reads its type from.
                                        var PDO_List = packetRx.PdoList;
                                        var dutVoltCaps = PDO_List[0];

                                        var eleObjPos = dutVoltCaps.GetPDOElement(PDOEnum.OBJECT_POSITION, "");
                                        // Position 0 is never valid. The request gets Err_1A, and
                                        // continue skips every later check for it, including
                                        // Step6Validation.
                                        if (eleObjPos.ParamValue == 0)
                                        {
                                            Err_1A.AddMessageInd(packetRx.ActualGlobalIndex);
                                            continue;
                                        }
                                        // Positions are one-based. With three source profiles,
                                        // positions 1 to 3 pass, while 4 is recorded on Err_1A and
                                        // skipped. This bound also keeps the list index below in
                                        // range.
                                        if (eleObjPos.ParamValue > testerPowProf.Count)
                                        {
                                            Err_1A.AddMessageInd(packetRx.ActualGlobalIndex);
                                            continue;
                                        }
                                        // Position 2 selects testerPowProf[1].
                                        PowerProfile reqProf = testerPowProf[(int)eleObjPos.ParamValue - 1];
                                        // This reserved-bit range is used by Step_1_CommonFields
                                        // for revision 3.1 only: bit 21 when an APDO is requested,
                                        // bits 21:20 for every other supply type. Other revisions
                                        // always check bits 23:20.
                                        string ReserveBit = "21";
                                        if (reqProf.supplyType != PowerSupplyType.AUGEMENTED_POWER_DATA_OBJECT)
                                        {
                                            ReserveBit = "21:20";
                                        }

                                        //Step 1 – Check the Common Fields
                                        Step_1_CommonFields(objPD_Rev, packetRx, dutVoltCaps,ReserveBit);

                                        // The giveback flag is read once from the request object
                                        // and handed to whichever of Step2Validation and
                                        // Step3Validation runs; the APDO checks do not use it.
                                        var objGivebackFlag = dutVoltCaps.GetPDOElement(PDOEnum.GIVEBACK_FLAG, "");

                                        //Step 2 – Check only if the Fixed/Variable PDO is requested by EPR_Request        
                                        if ((reqProf.supplyType == PowerSupplyType.FIXED_SUPPLY) || (reqProf.supplyType == PowerSupplyType.VARIABLE_SUPPLY))
                                        {
                                            Step2Validation(packetRx, dutVoltCaps, reqProf, objGivebackFlag);
                                        }
                                        //Step 3 – Check only if the Battery PDO is requested by EPR_Request 
                                        else if (reqProf.supplyType == PowerSupplyType.BATTERY_SUPPLY)
                                        {
                                            Step3Validation(packetRx, dutVoltCaps, reqProf, objGivebackFlag);
                                        }
                                        //Step 4 – Check only if the SPR AVS APDO is requested by EPR_Request
                                        else if (reqProf.supplyType == PowerSupplyType.AUGEMENTED_POWER_DATA_OBJECT)
                                        {
                                            // The APDO kind is read from PdoList[1], the PDO copy
                                            // inside the request, not from the source profile.
                                            // Value 1 selects the EPR AVS check, 2 the SPR AVS
                                            // check, and any other value the PPS check.
                                            PDOElement eleAVS = packetRx.PdoList[1].GetPDOElement(PDOEnum.APDO_TYPE);
                                            //Step 6 – Check only if the EPR AVS APDO is requested by EPR_Request 
                                            if (eleAVS.ParamValue == 1)
                                            {
                                                AVS_Request_Data_Obj_Validation(packetRx, dutVoltCaps, reqProf);    
                                            }
                                            //Step 4
                                            else if (eleAVS.ParamValue == 2)
                                            {
                                                SPR_AVS_Request_DataObj_validation(packetRx, dutVoltCaps, reqProf);
                                            }
                                            //Step 5 – Check only if the PPS APDO is requested by EPR_Request 
                                            else
                                            {
                                                PPS_Request_Data_Obj_Validation(packetRx, dutVoltCaps, reqProf);
                                            }
                                        }

                                        //Step 6 – Verify the Object Position 
                                        Step6Validation(testerPowProf, EPRSourceCap, packetRx, eleObjPos);

                                        #endregion
                                    }
                                }
                            }
                            else
                            {
                                // Reached when this mode has no packet range. If the capture holds
                                // a device EPR_Request, Err_1A gets message index 0 and a note
                                // that the sequence is missing, which fails the assertion.
                                // Otherwise only a description is written.
                                PDMessage msg = msgList.Find(x => x.IsTesterMsg == false && x.msgType == MsgType.CTS_EPR_REQUEST);
                                if (msg != null)
                                {
                                    this.Err_1A.AddMessageInd(0);
                                    this.Err_1A.AddErrorDescription("Message sequence is missing");
                                }
                                else
                                {
                                    ValidationResult.UpdateTestDesc(string.Format("{0}: No request messages",
                                        this.TestCase.DeclaredName()), -1, false);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception ends validation for all remaining modes and requests. It is logged
                // and the result is marked Incomplete. Error elements keep whatever was recorded before it.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                this.ValidationResult.UpdateTestResult(TestResult.Incomplete);
            }
        }


        /// <summary>
        /// Dispatches the object position comparison by the raw supply type of the source PDO at
        /// the requested position: 0 fixed, 1 battery, 2 variable, 3 augmented. There is no handler
        /// here, so a short source PDO list or a missing element ends the whole Validate run
        /// through its catch.
        /// </summary>
        private void Step6Validation(List<PowerProfile> testerPowProf, PDMessage EPRSourceCap, PDMessage msgDUTrequest, PDOElement eleObjPos)
        {
            // Mirrors the bound in Validate, which has already skipped such requests. Position 0
            // never arrives here because Validate stops it first.
            if (eleObjPos.ParamValue > testerPowProf.Count)
            {
                Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
            }
            else
            {

                int objPos = (int)eleObjPos.ParamValue - 1;

                // The source-capabilities PDO list is indexed with the object position minus one,
                // matching the one-based lookup into testerPowProf in Validate.
                var tempPDO2 = EPRSourceCap.PdoList[objPos];
                var PDO2_SupplyType = tempPDO2.GetPDOElement(PDOEnum.SUPPLY_TYPE);
                if (PDO2_SupplyType.ParamValue == 0)
                {
                    PDO2FixedSupplyValidation(EPRSourceCap, msgDUTrequest, objPos);
                }
                else if (PDO2_SupplyType.ParamValue == 2)
                {
                    PDO2VariableSupplyValidation(EPRSourceCap, msgDUTrequest, objPos);
                }
                else if (PDO2_SupplyType.ParamValue == 1)
                {
                    PDO2BatterySupplyValidation(EPRSourceCap, msgDUTrequest, objPos);
                }
                else if (PDO2_SupplyType.ParamValue == 3)
                {
                    // Within augmented PDOs, APDO type 1 is compared using the EPR AVS field set;
                    // every other type, PPS and SPR AVS alike, uses the SPR APDO set. This reads
                    // the source PDO, while Validate chose the request check from the request's
                    // PDO copy, so the two choices differ when the copy's type does not match the
                    // source.
                    PDOElement eleAPDOType = tempPDO2.GetPDOElement(PDOEnum.APDO_TYPE);
                    if (eleAPDOType.DecValue == 1)
                        PDO2EPRAVSAPDOValidation(EPRSourceCap, msgDUTrequest, objPos);
                    else
                        PDO2SPRAPDOValidation(EPRSourceCap, msgDUTrequest, objPos);
                }
                else
                {
                    // Any other supply type value is recorded on Err_6 with the request's index
                    // but without a description.
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                }
            }
        }

        /// <summary>
        /// Verify the Object Position fields
        /// For Fixed Supply PDO
        /// </summary>
        /// <param name="EPRSourceCap"></param>
        /// <param name="msgDUTrequest"></param>
        /// <param name="objPos"></param>
        private void PDO2FixedSupplyValidation(PDMessage EPRSourceCap, PDMessage msgDUTrequest, int objPos)
        {
            // Each block reads one field from the source PDO at objPos and the same field from the
            // request's PDO copy, then compares the raw ParamValue. Every mismatch adds the
            // request's index and a description to Err_6, so a copy differing in three fields adds
            // the index three times. An exception is logged, and the remaining fields of this
            // request go unchecked with nothing recorded for them.
            try
            {
                #region Verify the supply type
                var objSupplyType = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.SUPPLY_TYPE);
                var objReqSupplyType = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.SUPPLY_TYPE);
                if (objSupplyType.ParamValue != objReqSupplyType.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.SUPPLY_TYPE.DeclaredName()));
                }
                #endregion

                #region Verify the dual role power
                var objDualRolePower = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.DUAL_ROLE_POWER);
                var objReqDualRolePower = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.DUAL_ROLE_POWER);
                if (objDualRolePower.ParamValue != objReqDualRolePower.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.DUAL_ROLE_POWER.DeclaredName()));
                }
                #endregion

                #region Verify the USB suspend supported
                var objUSBSuspend = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.USB_SUSPEND_SUPPORTED);
                var objReqUSBSuspend = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.USB_SUSPEND_SUPPORTED);
                if (objUSBSuspend.ParamValue != objReqUSBSuspend.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.USB_SUSPEND_SUPPORTED.DeclaredName()));
                }
                #endregion

                #region Verify the unconstrained power
                var objUnconstrained = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.UNCONSTRAINED_POWER);
                var objReqUnconstrained = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.UNCONSTRAINED_POWER);
                if (objUnconstrained.ParamValue != objReqUnconstrained.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.UNCONSTRAINED_POWER.DeclaredName()));
                }
                #endregion

                #region Verify the USB communications capable
                var objUSBComm = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.USB_COMM_CAPABLE);
                var objReqUSBComm = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.USB_COMM_CAPABLE);
                if (objUSBComm.ParamValue != objReqUSBComm.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.USB_COMM_CAPABLE.DeclaredName()));
                }
                #endregion

                #region Verify the Dual Role data
                var objDualRoleData = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.DUAL_ROLE_DATA);
                var objReqDualRoleData = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.DUAL_ROLE_DATA);
                if (objDualRoleData.ParamValue != objReqDualRoleData.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    // Unlike the other blocks, this description names the field with fixed text
                    // instead of the enum's declared name; the recorded index is the same.
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message Dual Role Data",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName()));
                }
                #endregion

                #region Verify the unchunked extended messages supported
                var objUnchunked = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.UNCHUNKED_SUPPORTED);
                var objReqUnchunked = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.UNCHUNKED_SUPPORTED);
                if (objUnchunked.ParamValue != objReqUnchunked.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.UNCHUNKED_SUPPORTED.DeclaredName()));
                }
                #endregion

                #region "verify the EPR Capable Bit"
                var objEPRCap = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.EPR_MODE_CAPABLE);
                var objReqEPRCap = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.EPR_MODE_CAPABLE);
                if (objEPRCap.ParamValue != objReqEPRCap.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.EPR_MODE_CAPABLE.DeclaredName()));
                }
                #endregion

                #region Verify the Reserved
                // RESERVED is read here without a bit range argument, unlike the ranged reads in
                // PDO2SPRAPDOValidation.
                var objReservedfield = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.RESERVED);
                var objReqReservedfield = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.RESERVED);
                if (objReservedfield.ParamValue != objReqReservedfield.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.RESERVED.DeclaredName()));
                }
                #endregion

                #region Verify the peak current
                var objPeakCurrent = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.PEAK_CURRENT);
                var objReqPeakCurrent = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.PEAK_CURRENT);
                if (objPeakCurrent.ParamValue != objReqPeakCurrent.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.PEAK_CURRENT.DeclaredName()));
                }
                #endregion

                #region "verify the voltage"
                // For a fixed PDO the voltage is compared as OPERATING_VOLTAGE, while the variable
                // and battery comparisons use MAX_VOLTAGE and MIN_VOLTAGE.
                var objVoltage = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.OPERATING_VOLTAGE);
                var objReqVoltage = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.OPERATING_VOLTAGE);
                if (objVoltage.ParamValue != objReqVoltage.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.OPERATING_VOLTAGE.DeclaredName()));
                }
                #endregion

                #region Verify the maximum current
                var objMaxCurrent = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.MAX_CURRENT);
                var objReqMaxCurrent = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.MAX_CURRENT);
                if (objMaxCurrent.ParamValue != objReqMaxCurrent.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.MAX_CURRENT.DeclaredName()));
                }
                #endregion
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Verify the Object Position fields
        /// For Variable Supply PDO
        /// </summary>
        /// <param name="EPRSourceCap"></param>
        /// <param name="msgDUTrequest"></param>
        /// <param name="objPos"></param>
        private void PDO2VariableSupplyValidation(PDMessage EPRSourceCap, PDMessage msgDUTrequest, int objPos)
        {
            // Same pattern as the fixed supply comparison, over supply type, maximum and minimum
            // voltage, and maximum current. Each mismatch adds another Err_6 entry, and an
            // exception is logged and ends the comparisons for this request.
            try
            {
                #region Verify the supply type
                var objSupplyType = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.SUPPLY_TYPE);
                var objReqSupplyType = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.SUPPLY_TYPE);
                if (objSupplyType.ParamValue != objReqSupplyType.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.SUPPLY_TYPE.DeclaredName()));
                }
                #endregion

                #region verify the maximum voltage
                var objMaxVoltage = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.MAX_VOLTAGE);
                var objReqMaxVoltage = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.MAX_VOLTAGE);
                if (objMaxVoltage.ParamValue != objReqMaxVoltage.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.MAX_VOLTAGE.DeclaredName()));
                }
                #endregion

                #region Verify the minimum voltage
                var objMinVoltage = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.MIN_VOLTAGE);
                var objReqMinVoltage = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.MIN_VOLTAGE);
                if (objMinVoltage.ParamValue != objReqMinVoltage.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.MIN_VOLTAGE.DeclaredName()));
                }
                #endregion

                #region Verify the Max current
                var objMaxCurrent = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.MAX_CURRENT);
                var objReqMaxCurrent = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.MAX_CURRENT);
                if (objMaxCurrent.ParamValue != objReqMaxCurrent.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.MAX_CURRENT.DeclaredName()));
                }
                #endregion
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Verify the Object Position fields
        /// For Battery Supply PDO
        /// </summary>
        /// <param name="EPRSourceCap"></param>
        /// <param name="msgDUTrequest"></param>
        /// <param name="objPos"></param>
        private void PDO2BatterySupplyValidation(PDMessage EPRSourceCap, PDMessage msgDUTrequest, int objPos)
        {
            // Same pattern as the variable supply comparison, except that the last field compared
            // is MAX_POWER instead of MAX_CURRENT.
            try
            {
                #region Verify the supply type
                var objSupplyType = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.SUPPLY_TYPE);
                var objReqSupplyType = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.SUPPLY_TYPE);
                if (objSupplyType.ParamValue != objReqSupplyType.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.SUPPLY_TYPE.DeclaredName()));
                }
                #endregion

                #region "verify the maximum voltage"
                var objMaxVoltage = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.MAX_VOLTAGE);
                var objReqMaxVoltage = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.MAX_VOLTAGE);
                if (objMaxVoltage.ParamValue != objReqMaxVoltage.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.MAX_VOLTAGE.DeclaredName()));
                }
                #endregion

                #region Verify the minimum voltage
                var objMinVoltage = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.MIN_VOLTAGE);
                var objReqMinVoltage = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.MIN_VOLTAGE);
                if (objMinVoltage.ParamValue != objReqMinVoltage.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.MIN_VOLTAGE.DeclaredName()));
                }
                #endregion

                #region Verify the Max power
                var objMaxPower = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.MAX_POWER);
                var objReqMaxPower = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.MAX_POWER);
                if (objMaxPower.ParamValue != objReqMaxPower.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.MAX_POWER.DeclaredName()));
                }
                #endregion
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Verify the Object Position fields
        /// For SPR APDO
        /// </summary>
        /// <param name="EPRSourceCap"></param>
        /// <param name="msgDUTrequest"></param>
        /// <param name="objPos"></param>
        private void PDO2SPRAPDOValidation(PDMessage EPRSourceCap, PDMessage msgDUTrequest, int objPos)
        {
            // Used for every augmented source PDO whose APDO type is not 1, so PPS and SPR AVS
            // copies are both compared with this field set. The reserved field is read three
            // times: bits 26:25, bit 16, and once without a range. Each read is compared
            // separately and adds its own Err_6 entry on mismatch.
            try
            {
                #region Verify the supply type
                var objSupplyType = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.SUPPLY_TYPE);
                var objReqSupplyType = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.SUPPLY_TYPE);
                if (objSupplyType.ParamValue != objReqSupplyType.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.SUPPLY_TYPE.DeclaredName()));
                }
                #endregion

                #region Verify the APDO type
                // The APDO type is compared too, so a copy whose type differs from the source PDO
                // is recorded even when the supply types match.
                var objAPDOType = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.APDO_TYPE);
                var objReqAPDOType = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.APDO_TYPE);
                if (objAPDOType.ParamValue != objReqAPDOType.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.APDO_TYPE.DeclaredName()));
                }
                #endregion
                
                #region Verify the power limited
                var objPowerLimited = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.PPS_POWER_LIMITED);
                var objReqPowerLimited = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.PPS_POWER_LIMITED);
                if (objPowerLimited.ParamValue != objReqPowerLimited.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.PPS_POWER_LIMITED.DeclaredName()));
                }
                #endregion
                
                #region Verify the Reserved field
                var objVoltageres = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.RESERVED, "26:25");
                var objReqVoltageres = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.RESERVED, "26:25");
                if (objVoltageres.ParamValue != objReqVoltageres.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.RESERVED.DeclaredName()));
                }
                #endregion

                #region Verify the maximum voltage
                var objMaxVoltage = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.MAX_VOLTAGE);
                var objReqMaxVoltage = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.MAX_VOLTAGE);
                if (objMaxVoltage.ParamValue != objReqMaxVoltage.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.MAX_VOLTAGE.DeclaredName()));
                }
                #endregion

                #region Verify the Reserved
                var objReserved = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.RESERVED, "16");
                var objReqReserved = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.RESERVED, "16");
                if (objReserved.ParamValue != objReqReserved.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.RESERVED.DeclaredName()));
                }
                #endregion

                #region Verify the minimum voltage
                var objMinVoltage = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.MIN_VOLTAGE);
                var objReqMinVoltage = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.MIN_VOLTAGE);
                if (objMinVoltage.ParamValue != objReqMinVoltage.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.MIN_VOLTAGE.DeclaredName()));
                }
                #endregion

                #region Verify the Reserved fields
                var objReservedAll = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.RESERVED);
                var objReqReservedAll = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.RESERVED);
                if (objReservedAll.ParamValue != objReqReservedAll.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.RESERVED.DeclaredName()));
                }
                #endregion

                #region Verify the Maximum Current
                var objMaxCurrent = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.MAX_CURRENT);
                var objReqMaxCurrent = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.MAX_CURRENT);
                if (objMaxCurrent.ParamValue != objReqMaxCurrent.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.MAX_CURRENT.DeclaredName()));
                }
                #endregion

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Verify the Object Position fields
        /// For EPR AVS APDO
        /// </summary>
        /// <param name="EPRSourceCap"></param>
        /// <param name="msgDUTrequest"></param>
        /// <param name="objPos"></param>
        private void PDO2EPRAVSAPDOValidation(PDMessage EPRSourceCap, PDMessage msgDUTrequest, int objPos)
        {
            // Compares the copy against an EPR AVS source PDO. The maximum allowable power checked
            // here is the copy value that AVS_Request_Data_Obj_Validation has already used as its
            // power limit. A mismatch here therefore also means that limit was not the source's
            // own value.
            try
            {
                #region Verify the supply type
                var objSupplyType = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.SUPPLY_TYPE);
                var objReqSupplyType = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.SUPPLY_TYPE);
                if (objSupplyType.ParamValue != objReqSupplyType.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.SUPPLY_TYPE.DeclaredName()));
                }
                #endregion
                
                #region Verify the APDO type
                var objAPDOType = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.APDO_TYPE);
                var objReqAPDOType = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.APDO_TYPE);
                if (objAPDOType.ParamValue != objReqAPDOType.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.APDO_TYPE.DeclaredName()));
                }
                #endregion
                
                #region Verify the peak current
                var objPeakCurrent = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.PEAK_CURRENT);
                var objReqPeakCurrent = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.PEAK_CURRENT);
                if (objPeakCurrent.ParamValue != objReqPeakCurrent.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.PEAK_CURRENT.DeclaredName()));
                }
                #endregion
                
                #region Verify the EPR AVS APDO Maximum Voltage
                var objMaxVoltage = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.MAX_VOLTAGE);
                var objReqMaxVoltage = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.MAX_VOLTAGE);
                if (objMaxVoltage.ParamValue != objReqMaxVoltage.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.MAX_VOLTAGE.DeclaredName()));
                }
                #endregion

                #region Verify the EPR AVS Reserved
                // The reserved field is read without a bit range and compared as a whole between
                // source PDO and copy.
                var objAVSres = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.RESERVED);
                var objReqAVSres = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.RESERVED);
                if (objAVSres.ParamValue != objReqAVSres.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.RESERVED.DeclaredName()));
                }
                #endregion

                #region Verify the EPR AVS APDO Minimum Voltage
                var objMinVoltage = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.MIN_VOLTAGE);
                var objReqMinVoltage = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.MIN_VOLTAGE);
                if (objMinVoltage.ParamValue != objReqMinVoltage.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.MIN_VOLTAGE.DeclaredName()));
                }
                #endregion

                #region Verify the EPR AVS APDO Maximum Allowable Power
                var objEPRPower = EPRSourceCap.PdoList[objPos].GetPDOElement(PDOEnum.EPR_AVS_APDO_MAX_ALLOWABLE_POWER);
                var objReqEPRPower = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.EPR_AVS_APDO_MAX_ALLOWABLE_POWER);
                if (objEPRPower.ParamValue != objReqEPRPower.ParamValue)
                {
                    Err_6.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6.AddErrorDescription(string.Format("Mismatch in {0} and {1} Message {2}",
                        MsgType.CTS_EPR_REQUEST.DeclaredName(), MsgType.EPR_SOURCE_CAPABILITIES.DeclaredName(), PDOEnum.EPR_AVS_APDO_MAX_ALLOWABLE_POWER.DeclaredName()));
                }
                #endregion

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        // 7.2.9.5 - Check for STEP 3
        private void Step3Validation(PDMessage msgDUTrequest, PDOData data, PowerProfile reqProf, PDOElement eleGivebackFlag)
        {
            // Battery request: operating and maximum power come from the request object and are
            // compared directly with the source profile's dpower, so both must use the same unit.
            // There is no handler here, so an exception ends the whole Validate run.
            PDOElement tempOpPower = data.GetPDOElement(PDOEnum.OPERATING_POWER);
            PDOElement tempMaxPower = data.GetPDOElement(PDOEnum.MAX_POWER);
            // Example: with dpower 100, an operating power of 90 passes, while 110 is recorded on
            // Err_3A.
            if (tempOpPower.DecValue > reqProf.dpower)
            {
                Err_3A.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                Err_3A.AddErrorDescription(string.Format("Step-3A - Max power in Source capabilities {0}W and operating power {1}W",
                   reqProf.dpower, tempOpPower.DecValue));
            }

            // With giveback 0 the request's maximum power field is treated as a maximum. Asking
            // above the source's power, say 120 against 100, is only accepted when Capability
            // Mismatch is 1, and operating power must not exceed that maximum.
            if (eleGivebackFlag.ParamValue == 0)
            {
                if (tempMaxPower.DecValue > reqProf.dpower)
                {
                    PDOElement Capability_Mismatch = data.GetPDOElement(PDOEnum.CAP_MISMATCH);
                    if (Capability_Mismatch.DecValue != 1)
                    {
                        Err_3B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                        Err_3B.AddErrorDescription(string.Format("Step-3B(i) - Capability mismatch, Expected : 1 and obtained {0}",
                            Capability_Mismatch.DecValue));
                    }
                }

                if (tempOpPower.DecValue > tempMaxPower.DecValue)
                {
                    Err_3B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_3B.AddErrorDescription(string.Format("Step-3B(ii) - Operating power, Max Power: {0} and Operating Power: {1}",
                        tempMaxPower.DecValue, tempOpPower.DecValue));
                }
            }
            else if (eleGivebackFlag.ParamValue == 1)
            {
                // With giveback 1 the same MAX_POWER field is treated as a minimum, so it may not
                // exceed operating power. For example, 60 against an operating power of 50 is
                // recorded on Err_3C1.
                if (tempMaxPower.DecValue > tempOpPower.DecValue)
                {
                    Err_3C1.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_3C1.AddErrorDescription(string.Format("Step-3C(i) - Operating power, Min Power: {0} and Operating Power: {1}",
                        tempMaxPower.DecValue, tempOpPower.DecValue));
                }
            }
            else
            {
                // Any other giveback value is recorded on Err_3B with the value in the
                // description.
                Err_3B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                Err_3B.AddErrorDescription(string.Format("Battery RDO - Give back flag value is not proper {0}",
                   eleGivebackFlag.ParamValue));
            }
        }

        // 7.2.9.5 - Check for STEP 2
        private void Step2Validation(PDMessage msgDUTrequest, PDOData data, PowerProfile reqProf, PDOElement eleGivebackFlag)
        {
            // Fixed or variable request: same structure as Step3Validation, but compares currents
            // against the source profile's Current. Unlike Step3Validation, exceptions are logged
            // here and Validate carries on.
            try
            {
                PDOElement tempOpCurrent = data.GetPDOElement(PDOEnum.OPERATING_CURRENT);
                // Example: with a source Current of 3, an operating current of 3 passes, while 3.5
                // is recorded on Err_2A.
                if (tempOpCurrent.DecValue > reqProf.Current)
                {
                    Err_2A.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_2A.AddErrorDescription(string.Format("Step-2A : Current in Source capabilities {0}A and request current {1}A",
                        reqProf.Current, tempOpCurrent.DecValue.ToString()));
                }

                // MAX_CURRENT is only read when giveback is 0. A maximum of 5 against a source
                // Current of 3 requires Capability Mismatch to be 1. An operating current above
                // the maximum adds a second, separate Err_2B entry.
                if (eleGivebackFlag.ParamValue == 0)
                {
                    PDOElement tempMaxCurrent = data.GetPDOElement(PDOEnum.MAX_CURRENT);
                    if (tempMaxCurrent.DecValue > reqProf.Current)
                    {
                        PDOElement CapMismatch = data.GetPDOElement(PDOEnum.CAP_MISMATCH);
                        if (CapMismatch.DecValue != 1)
                        {
                            Err_2B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                            Err_2B.AddErrorDescription(string.Format("Step-2Bi - Capability mismatch, Expected: 1 and obtained: {0}", CapMismatch.DecValue));
                        }
                    }

                    if (tempOpCurrent.DecValue > tempMaxCurrent.DecValue)
                    {
                        Err_2B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                        Err_2B.AddErrorDescription(string.Format("Fixed and variable - Operating current {0}A and max current {1}A",
                            tempOpCurrent.DecValue, tempMaxCurrent.DecValue));
                    }
                }
                else if (eleGivebackFlag.ParamValue == 1)
                {
                    // With giveback 1 the MIN_CURRENT field is read instead and must not exceed
                    // the operating current; for example, 2 against an operating 1.5 is recorded
                    // on Err_2C1.
                    PDOElement tempMinCurrent = data.GetPDOElement(PDOEnum.MIN_CURRENT);
                    if (tempMinCurrent.DecValue > tempOpCurrent.DecValue)
                    {
                        Err_2C1.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                        Err_2C1.AddErrorDescription(string.Format("Fixed and variable - Operating current {0}A and min current {1}A",
                            tempOpCurrent.DecValue, tempMinCurrent.DecValue));
                    }
                }
                else
                {
                    // Any other giveback value is recorded on Err_2C1 with the value in the
                    // description.
                    Err_2C1.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_2C1.AddErrorDescription(string.Format("Fixed and variable RDO - Give back flag value is not proper {0}", eleGivebackFlag.ParamValue));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Check EPR request packet available
        /// </summary>
        /// <param name="msgList"> msgList </param>
        /// <returns>returns true, if sequence is found, else returns false</returns>
        private bool IsSequenceFound(List<PDMessage> msgList)
        {
            // Returns false for an empty list or when the search throws, for example on a null
            // list; the exception is only logged.
            bool bRes = false;
            try
            {
                PDMessage msg = msgList.Find(x => x.msgType == MsgType.CTS_EPR_REQUEST && x.IsTesterMsg == false);
                if (msg != null)
                    bRes = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRes;
        }

        // 7.2.9.5 - Check for STEP 4
        private void SPR_AVS_Request_DataObj_validation(PDMessage msgDUTrequest, PDOData data,  PowerProfile reqProf)
        {
            try
            {
                // The current limit starts from the 15V current. If the source profile has a 20V
                // current above 0, that value is used instead. Example: 15V 3 and 20V 2.5 gives a
                // limit of 2.5; 15V 3 and 20V 0 gives 3.
                PDOElement tempAVSOpCurrent = data.GetPDOElement(PDOEnum.OPERATING_CURRENT);
                double onTheFlyMaxCurrent = reqProf.Max_Current_15V; //first we consider 15V
                if (reqProf.Max_Current_20V > 0) //check if 20V in AVS PDO has some valid number, there will be 20V in AVS only if 15V is available, so Imax should be from 20V
                    onTheFlyMaxCurrent = reqProf.Max_Current_20V;
                if (tempAVSOpCurrent.DecValue > onTheFlyMaxCurrent)
                {
                    Err_4A.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_4A.AddErrorDescription(string.Format("Step4A - Operational current, Op Current: {0} and Max Current: {1}",
                        tempAVSOpCurrent.DecValue, onTheFlyMaxCurrent));
                }

                PDOElement tempAVSOpvolt = data.GetPDOElement(PDOEnum.OPERATING_VOLTAGE);
                // The operating voltage must lie within the inclusive range MinVoltage to Voltage
                // of the source profile. A range of 9 to 20 accepts 9 and 20 but records 21 on
                // Err_4B.
                if ((tempAVSOpvolt.DecValue < reqProf.MinVoltage) || (tempAVSOpvolt.DecValue > reqProf.Voltage))
                {
                    Err_4B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_4B.AddErrorDescription(string.Format("Step4B - Operational current, Op Voltage: {0} ,Min Voltage: {1} and",
                        tempAVSOpvolt.DecValue, reqProf.MinVoltage) + string.Format("Max Voltage: {0}", reqProf.Voltage));
                }
                // The reserved-bit failures here (bit 27 and bits 8:7) add only the request's
                // index, without a description.
                PDOElement AVSReserveB2 = data.GetPDOElement(PDOEnum.RESERVED, "27");
                if (AVSReserveB2.DecValue !=0 ) //Reserved bit 27 shall be always 0
                {
                    Err_4C.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                }

                PDOElement AVSReserveB3 = data.GetPDOElement(PDOEnum.RESERVED, "8:7"); //reserved bits validation for AVS
                if (AVSReserveB3.DecValue != 0) 
                {
                    Err_4D.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        // 7.2.9.5 - Check for STEP 5 - PPS RDO
        private void PPS_Request_Data_Obj_Validation(PDMessage msgDUTrequest, PDOData data, PowerProfile reqProf)
        {
            try
            {
                // The current limit is the profile's MaxCurrent, not the per-voltage currents used
                // for SPR AVS requests.
                PDOElement tempOpCurrent = data.GetPDOElement(PDOEnum.OPERATING_CURRENT);
                if (tempOpCurrent.DecValue > reqProf.MaxCurrent)
                {
                    Err_5A.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_5A.AddErrorDescription(string.Format("Step5A - Operational current, Op Current: {0} and Max Current: {1}",
                        tempOpCurrent.DecValue, reqProf.MaxCurrent));
                }
                PDOElement tempOpVolt = data.GetPDOElement(PDOEnum.OPERATING_VOLTAGE);
                // The same inclusive voltage range check as for SPR AVS, recorded on Err_5B.
                if ((tempOpVolt.DecValue < reqProf.MinVoltage) || (tempOpVolt.DecValue > reqProf.Voltage))
                {
                    Err_5B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_5B.AddErrorDescription(string.Format("Step5B - Operational Voltage, Op Voltage: {0} ,Min Voltage: {1} and",
                        tempOpVolt.DecValue, reqProf.MinVoltage) + string.Format("Max Voltage: {0}", reqProf.Voltage));
                }
                // Both reserved ranges, bits 8:7 and bit 27, must read 0; a failure adds only the
                // message index.
                PDOElement PPSReserveB1 = data.GetPDOElement(PDOEnum.RESERVED, "8:7");
                if (PPSReserveB1.DecValue != 0)
                {
                    Err_5C.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                }
                PDOElement PPSReserveB2 = data.GetPDOElement(PDOEnum.RESERVED, "27");
                if (PPSReserveB2.DecValue != 0)
                {
                    Err_5D.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        // 7.2.9.5 - Check for STEP 6 , Validate Reqeust Object of EPRAVS
        private void AVS_Request_Data_Obj_Validation(PDMessage msgDUTrequest, PDOData data, PowerProfile reqProf)
        {
            try
            {
                // The current limit is the copy's maximum allowable power divided by the requested
                // voltage. Example: power 140 and voltage 28 give a limit of 5, so an operating
                // current of 5.5 is recorded on Err_6A. The power is taken from the request's PDO
                // copy, not from the source profile.
                PDOElement tempAVSOpCurrent = data.GetPDOElement(PDOEnum.OPERATING_CURRENT);
                PDOElement tempOpVolt = data.GetPDOElement(PDOEnum.OPERATING_VOLTAGE);
                PDOElement eleAVSMaxPower = msgDUTrequest.PdoList[1].GetPDOElement(PDOEnum.EPR_AVS_APDO_MAX_ALLOWABLE_POWER);

                if (tempAVSOpCurrent.DecValue > eleAVSMaxPower.DecValue/ tempOpVolt.DecValue)
                {
                    Err_6A.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6A.AddErrorDescription(string.Format("Step6A - Operational current, Obt: {0} and Exp: {1}",
                        tempAVSOpCurrent.DecValue, (eleAVSMaxPower.DecValue / tempOpVolt.DecValue)));
                }

                // The requested voltage must lie within the inclusive MinVoltage to Voltage range
                // of the source profile.
                if ((tempOpVolt.DecValue < reqProf.MinVoltage) || (tempOpVolt.DecValue > reqProf.Voltage))
                {
                    Err_6B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_6B.AddErrorDescription(string.Format("Step6B - Operational Voltage, Op Voltage: {0} ,Min Voltage: {1} and",
                        tempOpVolt.DecValue, reqProf.MinVoltage) + string.Format("Max Voltage: {0}", reqProf.Voltage));
                }
                PDOElement AVSReserveB1 = data.GetPDOElement(PDOEnum.RESERVED, "8:7"); // Reserved bit validation for EPR AVS APDO, bit 8-7 reserved
                if (AVSReserveB1.DecValue != 0)
                {
                    Err_6C.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                }
                // PdoList[0] is the same object Validate passed in as data, so this reads bit 27
                // of the request data object.
                PDOElement AVSReserveB2 = msgDUTrequest.PdoList[0].GetPDOElement(PDOEnum.RESERVED, "27"); // bit 27 reserved
                if (AVSReserveB2.DecValue != 0) 
                {
                    Err_6D.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void Step_1_CommonFields(PD_Spec_Revision rev, PDMessage msgDUTrequest, PDOData data, string reserveBit)
        {
            try
            {
                // A null VIF value means the field is absent. In that case only a description is
                // recorded, on Err_1C for this field, and with no message index it does not fail
                // the assertion on its own.
                Status? stCTS_USB_Comm_Cap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_COMMUNICATIONS_CAPABLE);
                PDOElement USB_Comm_Cap = data.GetPDOElement(PDOEnum.USB_COMM_CAPABLE);

                if (stCTS_USB_Comm_Cap != null)
                {
                    // The packet bit is cast to Status and compared with the VIF value. A mismatch
                    // adds both a description and the request's index to Err_1B.
                    if((Status)USB_Comm_Cap.DecValue!= stCTS_USB_Comm_Cap)
                    {
                        Err_1B.AddErrorDescription(string.Format("Mismatch in USB_Comms_Capable. Packet : {0} and VIF : {1}", USB_Comm_Cap.DecValue, (double)stCTS_USB_Comm_Cap));
                        Err_1B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    }
                }
                else
                {
                    Err_1C.AddErrorDescription("Value for VIF field USB_Comms_Capable is missing");
                }

                Status? stCTS_USB_suspend = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.NO_USB_SUSPEND_MAY_BE_SET);
                PDOElement USB_Suspend = data.GetPDOElement(PDOEnum.NO_USB_SUSPEND);

                if (stCTS_USB_suspend != null)
                {
                    // No_USB_Suspend is only compared when the request sets it to 1; a cleared bit
                    // passes whatever the VIF says.
                    if (USB_Suspend.DecValue == 1)
                    {
                        if((Status)USB_Suspend.DecValue != stCTS_USB_suspend)
                        {
                            Err_1C.AddErrorDescription(string.Format("Mismatch in No_USB_Suspend_May_Be_Set. Packet : {0} and VIF : {1}", USB_Suspend.DecValue, (double)stCTS_USB_suspend));
                            Err_1C.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                        }
                    }
                }
                else 
                {
                    // The absent VIF value for No_USB_Suspend is noted on Err_1D as a description
                    // only.
                    Err_1D.AddErrorDescription("Value for VIF field No_USB_Suspend_May_Be_Set is missing");
                }                
                // Unchunked support and EPR Mode Capable are checked only when this mode is
                // revision 3.1. In each such request, EPR Mode Capable must read 1 or the request
                // is recorded on Err_1E.
                if (rev == PD_Spec_Revision.REV_3_1)
                {
                    PDOElement Unchunked_Ext_Msgs_Sup = data.GetPDOElement(PDOEnum.UNCHUNKED_SUPPORTED);
                    Status? stVIF_Unchunked_Ext_Msgs_Sup = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.UNCHUNKED_EXTENDED_MESSAGES_SUPPORTED);
                    
                    if (stVIF_Unchunked_Ext_Msgs_Sup != null)
                    {
                        if ((Status)Unchunked_Ext_Msgs_Sup.DecValue != stVIF_Unchunked_Ext_Msgs_Sup)
                        {
                            Err_1D.AddErrorDescription(string.Format("Mismatch in Unchunked_Extended_Messages_Supported. Packet : {0} and VIF : {1}", Unchunked_Ext_Msgs_Sup.DecValue, (double)stVIF_Unchunked_Ext_Msgs_Sup));
                            Err_1D.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                        }
                    }
                    else
                    {
                        // The absent VIF value for unchunked support is noted on Err_1E as a
                        // description only, on the same element used for EPR Mode Capable
                        // failures.
                        Err_1E.AddErrorDescription("Value for VIF field Unchunked_Extended_Messages_Supported is missing");
                    }


                    PDOElement EPR_Capable = data.GetPDOElement(PDOEnum.EPR_MODE_CAPABLE);
                    if (EPR_Capable.DecValue != 1)
                    {
                        Err_1E.AddErrorDescription(string.Format("EPR Mode Capable is set to {0}", EPR_Capable.DecValue));
                        Err_1E.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    }
                }
                
                PDOElement Reserved = null;

                // For revision 3.1 with a fixed supply requested this reads bits 21:20; with an
                // APDO requested, only bit 21; other revisions read bits 23:20. Any non-zero value
                // adds the index to Err_1_F_G without a description.
                if (rev == PD_Spec_Revision.REV_3_1)
                    Reserved = data.GetPDOElement(PDOEnum.RESERVED, reserveBit);
                else
                    Reserved = data.GetPDOElement(PDOEnum.RESERVED, "23:20");
                if (Reserved.ParamValue != 0)
                {
                    Err_1_F_G.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>Initializes the test results with assertions and error elements.</summary>
        public override void InitTestRes()
        {
            try
            {
                // Creates new result objects and every error element, each with its display name
                // and description ID. Several elements share one ID: all reserved-bit elements use
                // the same one, and 4A, 5A and 6A share the operational current ID.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.COMTEST_CHECK_PD3_1_EPR_REQUEST_FIELDS);
                ValidationResult = new PDTestResult(CommonValTypeEn.COMTEST_CHECK_PD3_1_EPR_REQUEST_FIELDS.DeclaredName(), "");
                Assertion1 = new PDTestResult("EPR_Request messages fields check", "");
                Assertion1.TestAssertionDesc = "COMMON.CHECK.PD3.1#1";
                Err_1A = new PD_Error_Element("Object Position");
                Err_1A.UpdateDescriptionID(CommonCheck_PD_Error.REQ_OBJ_POS_PD3_mismatch_Index);
                Err_1B = new PD_Error_Element("USB Communication Capable");
                Err_1B.UpdateDescriptionID(CommonCheck_PD_Error.USB_COMMUNICATIONS_CAPABLE_PD3_Fail_Index);
                Err_1C = new PD_Error_Element("No USB Suspend");
                Err_1C.UpdateDescriptionID(CommonCheck_PD_Error.NO_USB_SUSPEND_MAY_BE_SET_PD3_Fail_Index);
                Err_1D = new PD_Error_Element("Unchunked Extended Message");
                Err_1D.UpdateDescriptionID(CommonCheck_PD_Error.UNCHUNKED_EXT_MSG_SUP_PD3_Fail_Index);
                Err_1E = new PD_Error_Element("EPR Mode Capable");
                Err_1E.UpdateDescriptionID(CommonCheck_PD_Error.PD3_EPR_MODE_CAPABLE_Mismatch_Index);
                Err_1_F_G = new PD_Error_Element("Reserved");
                Err_1_F_G.UpdateDescriptionID(CommonCheck_PD_Error.REQUEST_DATA_OBJ_RESERVED_PD3_Field_Index);
                Err_2A = new PD_Error_Element("Operational Current");
                Err_2A.UpdateDescriptionID(CommonCheck_PD_Error.REQ_OP_CURR_PD3_mismatch_Index);
                Err_2B = new PD_Error_Element("Max Operational Current");
                Err_2B.UpdateDescriptionID(CommonCheck_PD_Error.REQ_MAX_CURR_PD3_mismatch_Index);
                Err_2C1 = new PD_Error_Element("Min Operational Current");
                Err_2C1.UpdateDescriptionID(CommonCheck_PD_Error.REQ_MIN_CURR_PD3_mismatch_Index);
                Err_3A = new PD_Error_Element("Operational Power");
                Err_3A.UpdateDescriptionID(CommonCheck_PD_Error.REQ_OP_POWER_PD3_mismatch_Index);
                Err_3B = new PD_Error_Element("Max Operational Power");
                Err_3B.UpdateDescriptionID(CommonCheck_PD_Error.REQ_MAX_POW_PD3_mismatch_Index);
                Err_3C1 = new PD_Error_Element("Min Operational Power");
                Err_3C1.UpdateDescriptionID(CommonCheck_PD_Error.REQ_MIN_POW_PD3_mismatch_Index);
                Err_4A = new PD_Error_Element("Operational Current");
                Err_4A.UpdateDescriptionID(CommonCheck_PD_Error.SPR_AVS_APDO_OP_CURRENT_Index);
                Err_4B = new PD_Error_Element("Operational Voltage");
                Err_4B.UpdateDescriptionID(CommonCheck_PD_Error.SPR_AVS_APDO_OP_VOLTAGE_Index);
                Err_4C = new PD_Error_Element("Reserved fields");
                Err_4C.UpdateDescriptionID(CommonCheck_PD_Error.REQUEST_DATA_OBJ_RESERVED_PD3_Field_Index);
                Err_4D = new PD_Error_Element("Reserved Fields");
                Err_4D.UpdateDescriptionID(CommonCheck_PD_Error.REQUEST_DATA_OBJ_RESERVED_PD3_Field_Index);
                Err_5A = new PD_Error_Element("Operational Current");
                Err_5A.UpdateDescriptionID(CommonCheck_PD_Error.SPR_AVS_APDO_OP_CURRENT_Index);
                Err_5B = new PD_Error_Element("Operational Voltage");
                Err_5B.UpdateDescriptionID(CommonCheck_PD_Error.SPR_AVS_APDO_OP_VOLTAGE_Index);
                Err_5C = new PD_Error_Element("Reserved fields");
                Err_5C.UpdateDescriptionID(CommonCheck_PD_Error.REQUEST_DATA_OBJ_RESERVED_PD3_Field_Index);
                Err_5D = new PD_Error_Element("Reserved Fields");
                Err_5D.UpdateDescriptionID(CommonCheck_PD_Error.REQUEST_DATA_OBJ_RESERVED_PD3_Field_Index);
                Err_6A = new PD_Error_Element("Operational Current");
                Err_6A.UpdateDescriptionID(CommonCheck_PD_Error.SPR_AVS_APDO_OP_CURRENT_Index);
                Err_6B = new PD_Error_Element("Operational Voltage");
                Err_6B.UpdateDescriptionID(CommonCheck_PD_Error.SPR_AVS_APDO_OP_VOLTAGE_Index);
                Err_6C = new PD_Error_Element("Reserved fields");
                Err_6C.UpdateDescriptionID(CommonCheck_PD_Error.REQUEST_DATA_OBJ_RESERVED_PD3_Field_Index);
                Err_6D = new PD_Error_Element("Reserved Fields");
                Err_6D.UpdateDescriptionID(CommonCheck_PD_Error.REQUEST_DATA_OBJ_RESERVED_PD3_Field_Index);
                Err_6 = new PD_Error_Element("Object Position");
                Err_6.UpdateDescriptionID(CommonCheck_PD_Error.REQ_OBJ_POS_PD3_mismatch_Index);
                // Appends the elements to the list the constructor created. This list is what
                // UpdateCommonTestDesc checks and what AddTesttoMain reports.
                ErrorAsrt.Add(Err_1A);
                ErrorAsrt.Add(Err_1B);
                ErrorAsrt.Add(Err_1C);
                ErrorAsrt.Add(Err_1D);
                ErrorAsrt.Add(Err_1E);
                ErrorAsrt.Add(Err_1_F_G);
                ErrorAsrt.Add(Err_2A);
                ErrorAsrt.Add(Err_2B);
                ErrorAsrt.Add(Err_2C1);
                ErrorAsrt.Add(Err_3A);
                ErrorAsrt.Add(Err_3B);
                ErrorAsrt.Add(Err_3C1);
                ErrorAsrt.Add(Err_4A);
                ErrorAsrt.Add(Err_4B);
                ErrorAsrt.Add(Err_4C);
                ErrorAsrt.Add(Err_4D);
                ErrorAsrt.Add(Err_5A);
                ErrorAsrt.Add(Err_5B);
                ErrorAsrt.Add(Err_5C);
                ErrorAsrt.Add(Err_5D);
                ErrorAsrt.Add(Err_6A);
                ErrorAsrt.Add(Err_6B);
                ErrorAsrt.Add(Err_6C);
                ErrorAsrt.Add(Err_6D);
                ErrorAsrt.Add(Err_6);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>Updates the common test description.</summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // The assertion fails as soon as any element holds a message index. Descriptions
                // alone, such as absent VIF values, leave it at Pass. An Incomplete
                // ValidationResult does not change this, because Assertion1 is a separate result.
                PD_Error_Element squence1 = ErrorAsrt.Find(x => x.MsgInd.Count > 0);
                if (squence1 != null)
                {
                    Assertion1.UpdateTestResult(TestResult.Fail);
                }
                else
                {
                    Assertion1.UpdateTestResult(TestResult.Pass);
                }
                // Passes Assertion1 together with every error element to the base class helper,
                // after the pass or fail has been set.
                MapPDPacketandErrorDescToTestResult(Assertion1, ErrorAsrt);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>Adds the test to main.</summary>
        public override void AddTesttoMain()
        {
            try
            {
                // Hands the error elements to the element list and adds Assertion1 under
                // ValidationResult. Both come from InitTestRes, so calling this before it throws,
                // and the exception is only logged.
                ObjErrResults_EleLst.AddCommChkElement(ErrorAsrt);
                ValidationResult.AddTest(Assertion1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
