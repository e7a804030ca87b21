using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    class Common_Check_PD_8_Request_Message : CommonCheck
    {
        public override Common_Check_PD_Element_List ObjErrResults_EleLst
        {
            get;
            set;
        }

        public override PDTestResult ValidationResult
        {
            get;
            set;
        }
        PDTestResult assertion1 = null;

        PD_Error_Element Err_1A = null;
        PD_Error_Element Err_1B = null;
        PD_Error_Element Err_1C = null;
        PD_Error_Element Err_1D = null;
        PD_Error_Element Err_1E = null;
        PD_Error_Element Err_1_F_G = null;
        PD_Error_Element Err_2A = null;
        PD_Error_Element Err_2B = null;
        PD_Error_Element Err_2C1 = null;
        PD_Error_Element Err_3A = null;
        PD_Error_Element Err_3B = null;
        PD_Error_Element Err_3C1 = null;
        PD_Error_Element Err_4A = null;
        PD_Error_Element Err_4B = null;
        PD_Error_Element Err_4C = null;
        PD_Error_Element Err_4D = null;
        PD_Error_Element Err_5A = null;
        PD_Error_Element Err_5B = null;
        PD_Error_Element Err_5C = null;
        PD_Error_Element Err_5D = null;

        List<PD_Error_Element> ErrorAsrt = null;


        public Common_Check_PD_8_Request_Message(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
            : base(objConfigHelper, objValHelper)
        {
            ErrorAsrt = new List<PD_Error_Element>();
        }

        /// <summary>
        /// This class contains all the validations in the test
        /// step - 4, from EPR spec document
        /// 1- Verify that the Object Position in the RDO is pointing to the AVS PDO.
        /// 2 - Verify that the GiveBack flag is set to 0.
        /// 3 - Verify that the Operating current field in the RDO is lower than or equal to the Maximum Current field in the SPR 20 V AVS source
        /// capability PDO in the SPR capability message received before entering the EPR Mode. If the Operating current is greater than the Maximum Current, the
        /// test fails.
        /// 4 - Verify that the Operating voltage field in the RDO is set to greater than or equal to the Minimum Voltage and lower than or equal to the
        /// Maximum Voltage field in the 20 V AVS source capability PDO in the SPR Capability message received before entering the EPR Mode.
        /// If the Operating voltage is outside this range, the test fails.
        /// 5 - Verify that the B31:B29 and B21:B20 fields are set to 0.
        /// 6 - Verify that the B27 field is set to 0.
        /// If the B27 field is other than set to 0, the test fails.
        /// 7 - Verify that the B8:B7 field is set to 0.
        /// If the B8:B7 field is other than set to 0, the test fails.
        /// 8 - Verify that the Object Position in the RDO is pointing to the PPS PDO.
        /// 9 - Verify that the GiveBack flag is set to 0.
        /// 10 - Verify that the Operating current field in the RDO is lower than or equal to the Maximum Current field in the PPS Augmented 
        /// Power Data Object (APDO) in the SPR Capability message received before entering the EPR Mode. If the Operating current is greater than the
        /// Maximum Current in the PPS Augmented PDO, the test fails.
        /// 11 - Verify that the Operating voltage field in the RDO is set to greater than or equal to the Minimum Voltage and lower than or equal to the
        /// Maximum Voltage field in the PPS Augmented Power Data Object (APDO) in the SPR Capability message received before
        /// entering the EPR Mode. If the Operating voltage is outside this range, the test fails.
        /// 12 - Verify that the B31:B29 and B21:B20 fields are set to 0.
        /// 13 - Verify that the B27 field is set to 0.
        /// If the B27 field is other than set to 0, the test fails.
        /// 14 - Verify that the B8:B7 field is set to 0.
        /// If the B8:B7 field is other than set to 0, the test fails.
        /// </summary>
        public override void  Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                // Get all the power modes supported by UUT
                List<KeyValuePair<int, PDModeDetails>> pdModes = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                // Get the list of all assertions.
                List<AtomicMessageSequence> AssertionInfo = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                List<PDMessage> TotalmsgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                bool IsSequenceFound = this.IsSequenceFound(TotalmsgList);
                bool IsRequestReceived = false;
                PDMessage eprModeEnteReceived = null;
                PD_Spec_Revision rev = SelvaDex.PD_Spec_Revision.Rev_2_0_Ver_1_3;
                List<PowerProfile> copiedPwrProfiles = new List<PowerProfile>();

                PDMessage SourceCap = null;
                // IsSequenceFound only reports whether the device sent any request anywhere in the
                // capture. With none, the method records nothing and all error lists stay empty.
                if (IsSequenceFound == true)
                {
                    // Based on modes supported by UUT, adjust logic to perform requuired validation
                    for (int pdm = 0; pdm < pdModes.Count; pdm++)
                    {

                        // If this particular test has to be Ignored for this Element or value or Mode, then do so
                        ComValIgnMod skipEle = m_ObjValHelper.IgnoreList.Find(x => x.CommonCheck == ComValType
                            && x.ConditionID == SkipCondition.SkipAssertion && x.SkipAll == true);

                        if (skipEle != null)
                            continue;

                        int AMsStart;
                        int AMsStop;
                        rev = pdModes[pdm].Value.rev;
                        AMsStart = -1;
                        AMsStop = -1;

                        // The start and stop indexes are inclusive positions in TotalmsgList for
                        // this mode. A negative value means the mode has no range and is skipped.
                        m_ObjValHelper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(pdm, out AMsStart, out AMsStop, TotalmsgList);

                        if (AMsStart >= 0 && AMsStop >= 0)
                        {
                            for (int i = AMsStart; i <= AMsStop; i++)
                            {
                                PDMessage msg = TotalmsgList[i];

                                 // The last Enter from the device seen before a request is handed
                                 // to Step_1_CommonFields for that request.
                                 if (msg.msgType == MsgType.Get_EPR_Mode && !msg.IsTesterMsg && msg.msgTypeSec == EPR_Mode_MessageID.Enter)
                                {
                                    eprModeEnteReceived = msg;
                                }

                                if (msg.msgType == MsgType.Request && msg.IsTesterMsg == false)
                                {
                                    AtomicMessageSequence MsgSeq = LibExtension.GetAMSForMsg(AssertionInfo, msg.ActualGlobalIndex);

                                    if (MsgSeq != null)
                                    {

                                        // If this particular test has to be Ignored for this Element or value or Mode, then do so
                                        ComValIgnMod skipReq = ModuleExtension.GetMatchingElement(m_ObjValHelper.IgnoreList, MsgSeq.AmsIndex, true, CommonValTypeEn.Request_Message, false, PDOEnum.PDO14_Skip_RDO_Check, false, AMSName.SPR_PDO_or_RDO);

                                        if (skipReq != null)
                                        {
                                            continue;
                                        }

                                        // A fresh list per request, because
                                        // ConvertPDOEletoPowerProf appends to the list it is
                                        // given; reusing it would mix profiles from different
                                        // offers.
                                        copiedPwrProfiles = new List<PowerProfile>();



                                        int expSourceCapIndex = MsgSeq.ExpAMS.GetObtIndex(MsgType.Source_Capabilities, out int decIndex, false);

                                        if (expSourceCapIndex < 0)
                                        {
                                            // Fallback when the expected sequence has no
                                            // Source_Capabilities: take the last one after the
                                            // previously used SourceCap and before this sequence
                                            // starts. While SourceCap is still null the predicate
                                            // is always false, so the fallback only works once an
                                            // earlier request has set it.
                                            expSourceCapIndex = TotalmsgList.FindLastIndex(x => x.msgType == MsgType.Source_Capabilities &&
                                            SourceCap != null && x.ActualGlobalIndex > SourceCap.ActualGlobalIndex && x.ActualGlobalIndex < MsgSeq.GlobalStIndex);
                                        }

                                        if(expSourceCapIndex >=0)
                                        {
                                            // SourceCap persists across requests and modes, so a
                                            // request whose sequence finds no offer is checked
                                            // against the last offer found.
                                            SourceCap = TotalmsgList[expSourceCapIndex];
                                        }


                                        if (SourceCap != null)
                                            m_ObjValHelper.ConvertPDOEletoPowerProf(copiedPwrProfiles, SourceCap);
                                        else
                                        {
                                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.All,
                                                string.Format("No source cap in {0}", MsgSeq.m_AMSName.DeclaredName()), AppFrameWork.DebLogIdentifier.subInstr);
                                        }

                                        // An empty profile list means Object Position cannot be
                                        // resolved. The result becomes Incomplete and break leaves
                                        // the message loop for this mode only; the outer mode loop
                                        // still runs.
                                        if (copiedPwrProfiles.Count == 0)
                                        {
                                            ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                            ValidationResult.UpdateTestDesc(String.Format("{0} Tester source power profile is not updated properly {1}{2}",
                                                TestId, UsbPDHelper.PacketDesc, MsgSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex), -1, true);
                                            break;
                                        }
                                        

                                        // Only the first data object of the request is checked.
                                        PDOData data = msg.PdoList[0];

                                        PDOElement eleObjposition = data.GetPDOElement(PDOEnum.PDO11_ObjectPosition);

                                        // Object Position 0 is not a valid 1-based position, so
                                        // the request is flagged and its other fields are not
                                        // checked.
                                        if (eleObjposition.ParamValue == 0)
                                        {
                                            Err_1B.AddMessageInd(msg.ActualGlobalIndex);
                                            continue;
                                        }

                                        // A position past the number of offered profiles is
                                        // flagged the same way, and the request is skipped.
                                        if (eleObjposition.ParamValue > (uint)copiedPwrProfiles.Count)
                                        {
                                            Err_1B.AddMessageInd(msg.ActualGlobalIndex);
                                            continue;
                                        }


                                        // Common fields are checked before the supply-type branch,
                                        // so every request with a valid position gets them
                                        // whatever profile it selects.
                                        this.Step_1_CommonFields(rev, msg, data, eleObjposition, copiedPwrProfiles, eprModeEnteReceived);


                                        // Cleared after the first request that reaches
                                        // Step_1_CommonFields, so only the request that follows an
                                        // EPR Mode Enter gets the EPR capable lookback check;
                                        // later requests pass null.
                                        eprModeEnteReceived = null;


                                        // ParamValue is 1-based, so position 1 maps to
                                        // copiedPwrProfiles[0]; the two checks above keep this
                                        // index within 0..Count-1.
                                        PowerProfile currentPDO = copiedPwrProfiles[(int)eleObjposition.ParamValue - 1];

                                        PDOElement eleGiveBackFlag = data.GetPDOElement(PDOEnum.PDO10_GiveBackFlag);

                                        // 1 - Verify that the Object Position in the RDO is pointing to the FIXED PDO.
                                        // Verify that the GiveBack flag is set to 0.
                                        // Verify that the Operating current field in the RDO is lower than or equal to the Maximum Current field in the SPR source capability PDO in the source capabilities message received before entering the EPR Mode. If the Operating current is greater than the Maximum Current, the test fails.
                                        // If the PPS Capability Mismatch field is other than 0, the test fails.
                                        // If the GiveBack flag is other than 0, and the Minimum current is lower than or equal to the Maximum Current field in the SPR source capability PDO, the test fails.
                                        // If the GiveBack flag is other than 0, and the Minimum current is greater than the Maximum Current field in the SPR source capability PDO, and the Operating current field in the RDO is greater than the Minimum Current field in the SPR source capability PDO, the test fails
                                        if (currentPDO.supplyType == PowerSupplyType.FixedSupply || currentPDO.supplyType == PowerSupplyType.VariableSupply)
                                        {

                                            this.Step2Validation(msg, data, currentPDO, eleGiveBackFlag);
                                        }
                                        else if (currentPDO.supplyType == PowerSupplyType.BatterySupply)
                                        {
                                            this.Step3Validation(msg, data, currentPDO, eleGiveBackFlag);
                                        }

                                        //In Validation 3, verify the following. 2 - Verify that the Operating current field in the RDO is lower than or equal to the Maximum Current field in the SPR 20 V AVS source capability PDO in the SPR capability message received before entering the EPR Mode. If the Operating current is greater than the Maximum Current, the test fails.
                                        //4 - Verify that the Operating voltage field in the RDO is set to greater than or equal to the Minimum Voltage and lower than or equal to the Maximum Voltage field in the 20 V AVS source capability PDO in the SPR Capability message received before entering the EPR Mode. If the Operating voltage is outside this range, the test fails
                                        else if (currentPDO.supplyType == PowerSupplyType.AugmentedSupply)
                                        {
                                            // Augmented profiles other than SPR_AVS all go to the
                                            // PPS checks.
                                            if (currentPDO.PrgPwrSupplyType == ProgrammablePowerSupplyType.SPR_AVS)
                                                SPR_AVS_Request_DataObj_validation(msg, data, currentPDO);
                                            else
                                                PPS_Request_Data_Obj_Validation(msg, data, currentPDO);
                                        }
                                    }
                                    else
                                    {
                                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.All, "No message found", AppFrameWork.DebLogIdentifier.subInstr);
                                    }
                                }
                                else
                                {
                                    // This branch runs for every non-request message. Because it
                                    // searches the whole capture, the note is only added when the
                                    // capture holds no request from the device at all.
                                    PDMessage reqMsg = TotalmsgList.Find(x => x.IsTesterMsg == false && x.msgType == MsgType.Request);
                                    if (reqMsg == null)
                                            ValidationResult.UpdateTestDesc(string.Format("{0}: No request messages", TestCase.DeclaredName()));
                                }
                            }
                        }
                    }
                }

            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// To Validate the 3rd step of the mechanism.
        /// </summary>
        /// <param name="msgDUTrequest"></param>
        /// <param name="data"></param>
        /// <param name="reqProf"></param>
        /// <param name="eleGivebackFlag"></param>
        private void Step3Validation(PDMessage msgDUTrequest, PDOData data, PowerProfile reqProf, PDOElement eleGivebackFlag)
        {
            // Validation1
            PDOElement eleOperPower = data.GetPDOElement(PDOEnum.PDO20_OperatingPower);

            // Battery requests are in power units; operating power must not exceed the offered
            // profile's power.
            if (eleOperPower.DecValue > reqProf.dpower)
            {
                Err_3A.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                Err_3A.AddErrorDescription(string.Format("Step-3A - Max power in Source capabilities {0}W and operating power {1}W", reqProf.dpower, eleOperPower.DecValue));
            }

            PDOElement eleMaxpower = data.GetPDOElement(PDOEnum.PDO21_MaxOperatingPower);

            // GiveBack 0: if max power is above the offer, Capability Mismatch must be 1, and
            // operating power must not exceed max power. GiveBack 1: the same field is read as a
            // minimum and must not be above operating power. Any other value is flagged.
            if (eleGivebackFlag.ParamValue == 0)
            {
                if (eleMaxpower.DecValue > reqProf.dpower)
                {
                    PDOElement depwrCapMis = data.GetPDOElement(PDOEnum.PDO24_CapabilityMismatch);

                    if (depwrCapMis.DecValue != 1)
                    {
                        Err_3B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                        Err_3B.AddErrorDescription(string.Format("Step-3B(i) - Capability mismatch, Expected : 1 and obtained {0}", depwrCapMis.DecValue));
                    }
                }


                //If the GiveBack flag is other than 0, and the Operating power field in the RDO is greater than the Minimum Power field in the Fixed source capability PDO, the test fails.
                if (eleOperPower.DecValue > eleMaxpower.DecValue)
                {
                    Err_3B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_3B.AddErrorDescription(string.Format("Step-3B(ii) - Operating power, Max Power: {0} and Operating Power: {1}", eleMaxpower.DecValue, eleOperPower.DecValue));
                }
            }
            else if (eleGivebackFlag.ParamValue == 1)
            {


                //If the GiveBack flag is other than 0, and the Minimum Power field is lower than or equal to the Maximum Power field in the Fixed source capability PDO,
                //and the Operating power field in the RDO is greater than the Minimum power field in the SPR source capability PDO, the test fails.
                if (eleMaxpower.DecValue > eleOperPower.DecValue)
                {
                    Err_3C1.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_3C1.AddErrorDescription(string.Format("Step-3C(i) - Operating power, Min Power: {0} and Operating Power: {1}", eleMaxpower.DecValue, eleOperPower.DecValue));
                }
            }
            else
            {
                Err_3B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                Err_3B.AddErrorDescription(string.Format("BDO - Give back flag value is not proper {0}", eleGivebackFlag.ParamValue));
            }

            // The same bit-20 check as for fixed and variable requests, recorded under Err_2C1.
            PDOElement eleRradioFreqIndRdrop = data.GetPDOElement(PDOEnum.PDO230, "20");

            // Validation 2
            if (eleRradioFreqIndRdrop.DecValue != 0)
            {
                Err_2C1.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                Err_2C1.AddErrorDescription(string.Format("BDO- {0} flag value is not proper {1}", PDOEnum.PDO230.DeclaredName(), eleRradioFreqIndRdrop.DecValue));
            }
        }

        /// <summary>
        /// This function validates the Request Message sent by UUT to TGA
        /// As per Step3 - Serial 3-6
        /// validate
        /// </summary>
        private void Step2Validation(PDMessage msgDUTrequest, PDOData data, PowerProfile reqProf, PDOElement eleGivebackFlag)
        {
            try
            {
                // Validation 1
                PDOElement eleOperatingCurrent = data.GetPDOElement(PDOEnum.PDO19_OperatingCurrent);

                // Example: with a 3 A offer, an operating current of 3.5 A is flagged, and 3 A
                // passes.
                if (eleOperatingCurrent.DecValue > reqProf.Current)
                {
                    Err_2A.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_2A.AddErrorDescription(string.Format("Step-2A : Current in Source capabilities {0}A and request current {1}A", reqProf.Current, eleOperatingCurrent.DecValue.ToString()));
                }

                if (eleGivebackFlag.ParamValue == 0)
                {
                    // Validation 2
                    PDOElement eleMaxCurrent = data.GetPDOElement(PDOEnum.PDO17_MaxOperatingCurrent);

                    // A max current above the offer is allowed only when Capability Mismatch is
                    // set to 1.
                    if (eleMaxCurrent.DecValue > reqProf.Current)
                    {


                        PDOElement eleCapMis = data.GetPDOElement(PDOEnum.PDO24_CapabilityMismatch);

                        if (eleCapMis.DecValue != 1)
                        {
                            Err_2B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                            Err_2B.AddErrorDescription(string.Format("Step-2Bi - Capability mismatch, Expected: 1 and obtained: {0}", eleCapMis.DecValue));
                        }
                    }

                    // For GiveBack 0, operating current is checked against the request's own max
                    // current, not against the offer.
                    if (eleOperatingCurrent.DecValue > eleMaxCurrent.DecValue)
                    {
                        Err_2B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                        Err_2B.AddErrorDescription(string.Format("Fixed and variable - Operating current {0}A and max current {1}A", eleOperatingCurrent.DecValue, eleMaxCurrent.DecValue));
                    }
                }
                else if (eleGivebackFlag.ParamValue == 1)
                {
                    PDOElement eleMinCurrent = data.GetPDOElement(PDOEnum.PDO18_MinOperatingCurrent);
                    //	If the GiveBack flag is other than 0, and the Minimum Current field is lower than or equal to the Maximum Current field in the SPR source capability PDO, and the Operating current field in the RDO is greater than the Minimum Current field in the SPR source capability PDO, the test fails.	
                    if (eleMinCurrent.DecValue > eleOperatingCurrent.DecValue)
                    {
                        Err_2C1.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                        Err_2C1.AddErrorDescription(string.Format("Fixed and variable - Operating current {0}A and min current {1}A", eleOperatingCurrent.DecValue, eleMinCurrent.DecValue));
                    }
                }
                else
                {
                    Err_2C1.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_2C1.AddErrorDescription(string.Format("Fixed and variable - Give back flag value is not proper {0}", eleGivebackFlag.ParamValue));
                }

                //4 - Verify that the B20 is set to 0.	
                PDOElement eleChunkedExtMsgSupported = data.GetPDOElement(PDOEnum.PDO230, "20");

                if (eleChunkedExtMsgSupported.DecValue != 0)
                {
                    Err_2C1.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_2C1.AddErrorDescription(string.Format("Fixed and variable - {0} flag value is not proper {1}", PDOEnum.PDO230.DeclaredName(), eleChunkedExtMsgSupported.DecValue));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Function to check any atomicmessage sequence is the one which we are looking for.
        /// If found returns true else false.
        /// </summary>
        /// <param name="msgList"></param>
        /// <returns></returns>
        private bool IsSequenceFound(List<PDMessage> msgList)
        {
            // Returns false on an exception as well as when no request from the device is found.
            bool IsSequencefound = false;
            try
            {
                PDMessage reqMsg = msgList.Find(x => x.msgType == MsgType.Request && x.IsTesterMsg == false);

                if (reqMsg != null)
                    IsSequencefound = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return IsSequencefound;
        }

        /// <summary>
        /// This function checks the APDO source cap message for the validation item
        /// "OperatingCurrent, MaxCurrent, OperatingVoltage, MinVoltage and Voltage
        /// This function is common for validation of Step 4 and Step 5
        /// Testers send the _
        /// SPR Programmable Power Supply Request Data Object
        /// AVS Request Data Object
        /// 
        /// Serial no 4 -> AVS Request message _
        /// Serial no 5 -> PPS request message
        /// Step 5 - APDO 
        /// The following items are to be validated in both the validation steps.
        ///
        /// </summary>
        /// <param name="msgDUTrequest"></param>
        /// <param name="data"></param>
        /// <param name="reqProf"></param>
        private void SPR_AVS_Request_DataObj_validation(PDMessage msgDUTrequest, PDOData data, PowerProfile reqProf)
        {
            try
            {
                

                // Validation 1
                PDOElement eleOperatingCurrent = data.GetPDOElement(PDOEnum.PDO19_OperatingCurrent);

                // The 20 V maximum current takes precedence when it is positive; otherwise the 15
                // V value is used. Example: with 15 V at 3 A and 20 V at 2.25 A, the limit is 2.25
                // A.
                double MaxCurrent = reqProf.Max_Current_15V;

                if (reqProf.Max_Current_20V > 0)
                    MaxCurrent = reqProf.Max_Current_20V;

                if (eleOperatingCurrent.DecValue > MaxCurrent)
                {
                    Err_4A.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_4A.AddErrorDescription(string.Format("Step4A - Operational current, Op Current: {0} and Max Current: {1}", eleOperatingCurrent.DecValue, MaxCurrent));
                }

                PDOElement eleOperVolatge = data.GetPDOElement(PDOEnum.PDO14_OperVoltage);

                // Inclusive range: MinVoltage up to Voltage, where Voltage is the profile's upper
                // limit.
                if (eleOperVolatge.DecValue < reqProf.MinVoltage || eleOperVolatge.DecValue > reqProf.Voltage)
                {
                    Err_4B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_4B.AddErrorDescription(string.Format("Step4B - Operational current, Op Voltage: {0} ,Min Voltage: {1} and", eleOperVolatge.DecValue, reqProf.MinVoltage) +
                        string.Format("Max Voltage: {0}", reqProf.Voltage));
                }

                // Bit 27 and bits 8:7 are recorded under separate elements so their failures are
                // reported separately.
                PDOElement eleChunkedExtMsgSupported = data.GetPDOElement(PDOEnum.PDO230, "27");

                if (eleChunkedExtMsgSupported.DecValue != 0)
                {
                    Err_4C.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                }

                //6 - Verify that the B8:B7 field is set to 0.
                PDOElement eleRadioFreqIndiRadPower = data.GetPDOElement(PDOEnum.PDO230, "8:7");

                if (eleRadioFreqIndiRadPower.DecValue != 0)
                {
                    Err_4D.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// and vaidations in Pps request data object
        /// step 5 -validations in #1 to 4
        /// Validations specified in Atomic spec "2.8 AMS_ Source Power Range _2019-06-13"
        /// </summary>
        /// <param name="msgDUTrequest"></param>
        /// <param name="data"></param>
        /// <param name="reqProf"></param>
        private void PPS_Request_Data_Obj_Validation(PDMessage msgDUTrequest, PDOData data, PowerProfile reqProf)
        {
            try
            {
                

                // Validation 1
                PDOElement eleOperatingCurrent = data.GetPDOElement(PDOEnum.PDO19_OperatingCurrent);

                // For PPS, only MaxCurrent is used; the 15 V and 20 V fields do not apply.
                if (eleOperatingCurrent.DecValue > reqProf.MaxCurrent)
                {
                    Err_5A.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_5A.AddErrorDescription(string.Format("Step5A - Operational current, Op Current: {0} and Max Current: {1}",
                        eleOperatingCurrent.DecValue, reqProf.MaxCurrent));
                }

                PDOElement eleOperVolatge = data.GetPDOElement(PDOEnum.PDO14_OperVoltage);

                if (eleOperVolatge.DecValue < reqProf.MinVoltage || eleOperVolatge.DecValue > reqProf.Voltage)
                {
                    Err_5B.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    Err_5B.AddErrorDescription(string.Format("Step5B - Operational current, Op Voltage: {0} ,Min Voltage: {1} and", eleOperVolatge.DecValue,
                        reqProf.MinVoltage) + string.Format("Max Voltage: {0}", reqProf.Voltage));
                }

                PDOElement eleChunkedExtMsgSupported = data.GetPDOElement(PDOEnum.PDO230, "27");
                if (eleChunkedExtMsgSupported.DecValue != 0)
                {
                    Err_5C.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                }

                PDOElement eleRadioFreqIndiRadPower = data.GetPDOElement(PDOEnum.PDO230, "8:7");

                if (eleRadioFreqIndiRadPower.DecValue != 0)
                {
                    Err_5D.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Verify below comman fields in request
        /// Reserverd field 30:20 are reserved and Shall be set to zero. Message is invalid as per EPR spec if these fields are set with none-zero values.
        /// PDO11 B31 Reserved EPR Capable bit message is invalid as per EPR spec if these fields are set with non-zero values.
        /// USB Comms Capable Message is invalid if spec compliance contry is not set when negotiation starts.
        /// B25 - No USB Suspend
        /// Set to one if the UFP/Sink will not Suspend the Link for power management purpose.
        /// The DFP/Source shall set this bit consistent with the GoodCRC Message SourceCap Message.
        /// B24 - Unchunked Extended Messages Supported
        /// Set to one, if UFP/Sink supports Unchunked Extended Messages.
        /// Reserved These bits are reserved and shall be set to zero.
        /// </summary>
        /// <param name="rev"></param>
        /// <param name="msgDUTrequest"></param>
        /// <param name="data"></param>
        /// <param name="objPosition"></param>
        /// <param name="pwrProfiles"></param>
        private void Step_1_CommonFields(PD_Spec_Revision rev, PDMessage msgDUTrequest, PDOData data, PDOElement objPosition, List<PowerProfile> pwrProfiles, PDMessage eprModeEnteReceived)
        {
            try
            {
                // Reserved
                PDOData headerData = UsbPDHelper.GetHeaderDetails(msgDUTrequest.Header, msgDUTrequest.sopType, msgDUTrequest.msgType);
                PDOElement eleSpecRev = headerData.GetPDOElement(PDOEnum.H2_Spec_Revision);

                // A header Spec Revision value of 1 gets the B31 check; value 2 gets the checks
                // further down.
                if (eleSpecRev.DecValue == 1)
                {
                    //Verify that the B31 field is set to 0 if PD 2 Spec Revision.
                    PDOElement eleChunkedExtMsgSupported = data.GetPDOElement(PDOEnum.PDO230, "31");

                    if (eleChunkedExtMsgSupported.DecValue != 0)
                    {
                        Err_1A.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    }
                }

                PDOElement eleUsbCommCap = data.GetPDOElement(PDOEnum.PDO11_USBCommCap);

                Status? eleUsbCommVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_Comms_Capable);

                // A missing VIF value adds a description but no message index, so it does not by
                // itself fail the assertion.
                if (eleUsbCommVif != null)
                {
                    if (eleUsbCommCap.DecValue != (int)eleUsbCommVif.Value)
                    {
                        Err_1C.AddErrorDescription(string.Format("Mismatch in USB_Comms_Capable. Packet : {0} and VIF : {1}", eleUsbCommCap.DecValue, Convert.ToDouble((int)eleUsbCommVif.Value)));
                        Err_1C.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    }
                }
                else
                {
                    Err_1C.AddErrorDescription("Value for VIF field USB_Comms_Capable is missing");
                }

                PDOElement eleNoUsbSuspend = data.GetPDOElement(PDOEnum.PDO25);

                Status? eleNoUsbSuspendVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.No_USB_Suspend_May_Be_Set);

                if (eleNoUsbSuspendVif != null)
                {
                    // Only a packet value of 1 is compared with the VIF value; a 0 is accepted
                    // whatever the VIF says.
                    if (eleNoUsbSuspend.DecValue == 1)
                    {
                        if (eleNoUsbSuspend.DecValue != (int)eleNoUsbSuspendVif.Value)
                        {
                            Err_1D.AddErrorDescription(string.Format("Mismatch in No_USB_Suspend_May_Be_Set. Packet : {0} and VIF : {1}", eleNoUsbSuspend.DecValue, Convert.ToDouble((int)eleNoUsbSuspendVif.Value)));
                            Err_1D.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                        }
                    }
                }
                else
                {
                    Err_1D.AddErrorDescription("Value for VIF field No_USB_Suspend_May_Be_Set is missing");
                }


                //Reserved
                if (eleSpecRev.DecValue == 2)
                {
                    PDOElement eleExtMsgSupported = data.GetPDOElement(PDOEnum.PDO122);

                    Status? eleUnchunkedExtMsgSupVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Unchunked_Extended_Messages_Supported);

                    if (eleUnchunkedExtMsgSupVif != null)
                    {
                        if (eleExtMsgSupported.DecValue != (int)eleUnchunkedExtMsgSupVif.Value)
                        {
                            Err_1E.AddErrorDescription(string.Format("Mismatch in Unchunked_Extended_Messages_Supported. Packet : {0} and VIF : {1}", eleExtMsgSupported.DecValue, Convert.ToDouble((int)eleUnchunkedExtMsgSupVif.Value)));
                            Err_1E.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                        }
                    }
                    else
                    {
                        Err_1E.AddErrorDescription("Value for VIF field Unchunked_Extended_Messages_Supported is missing");
                    }

                    PDOElement epr_supp_as_snk = data.GetPDOElement(PDOEnum.PDO262_EPR_Mode_Capable);

                    Status? eleEprSupSnkVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Supported_As_Snk);

                    if (eleEprSupSnkVif != null)
                    {
                        // When the VIF disables EPR as sink, the request's EPR capable bit must be
                        // 0.
                        if (eleEprSupSnkVif.Value == Status.DUT_Disabled)
                        {
                            if (epr_supp_as_snk.DecValue != 0)
                            {
                                Err_1E.AddErrorDescription(string.Format("Mismatch in EPR_Supported_As_Snk. Packet : {0} and VIF : {1}", epr_supp_as_snk.DecValue, Convert.ToDouble((int)eleEprSupSnkVif.Value)));
                                Err_1E.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                            }
                        }
                        else
                        {
                            // When EPR is enabled, the last device request before the EPR Mode
                            // Enter must have a revision 2 header and the EPR capable bit set to
                            // 1.
                            if (eprModeEnteReceived != null)
                            {
                                PDMessage eprModeSrcCap_V2 = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => x.ActualGlobalIndex < eprModeEnteReceived.ActualGlobalIndex
                                && x.msgType == MsgType.Request && x.IsTesterMsg == false);

                                if (eprModeSrcCap_V2 != null)
                                {
                                    // headerData and eleSpecRev are overwritten here, so the
                                    // reserved-bit revision branch below uses the earlier
                                    // request's revision. epr_supp_as_snk may also now hold that
                                    // request's bit.
                                    headerData = UsbPDHelper.GetHeaderDetails(eprModeSrcCap_V2.Header, eprModeSrcCap_V2.sopType, eprModeSrcCap_V2.msgType);
                                    eleSpecRev = headerData.GetPDOElement(PDOEnum.H2_Spec_Revision);
                                
                                    if (eleSpecRev.DecValue == 2)
                                    {
                                        epr_supp_as_snk = eprModeSrcCap_V2.PdoList[0].GetPDOElement(PDOEnum.PDO262_EPR_Mode_Capable);
                                        if (epr_supp_as_snk.DecValue != 1)
                                        {
                                            Err_1E.AddErrorDescription(string.Format("Mismatch in EPR_Supported_As_Snk. Packet : {0} and VIF : {1}", epr_supp_as_snk.DecValue, Convert.ToDouble((int)eleEprSupSnkVif.Value)));
                                            Err_1E.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                                        }
                                    }
                                }
                            }
                        }
                        // This runs in both branches, so with EPR disabled a nonzero bit can be
                        // recorded twice.
                        if (epr_supp_as_snk.DecValue != (int)eleEprSupSnkVif.Value)
                        {
                            Err_1E.AddErrorDescription(string.Format("Mismatch in EPR_Supported_As_Snk. Packet : {0} and VIF : {1}", epr_supp_as_snk.DecValue, Convert.ToDouble((int)eleEprSupSnkVif.Value)));
                            Err_1E.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                        }
                    }
                    else
                    {
                        Err_1E.AddErrorDescription("Value for VIF field EPR_Supported_As_Snk is missing");
                    }
                }

                // Reserved
                bool IsAugmented = m_ObjValHelper.IsAugmentedPDO((int)objPosition.ParamValue, pwrProfiles);

                if (IsAugmented)
                {
                    PDOElement eleReservedIfAugmented = null;

                    // Revision 2 frees bit 20 in augmented requests and leaves only bit 21
                    // reserved; earlier revisions check 23:20.
                    if(eleSpecRev.DecValue == 2)
                        eleReservedIfAugmented = data.GetPDOElement(PDOEnum.PDO230, "21");
                    else
                        eleReservedIfAugmented = data.GetPDOElement(PDOEnum.PDO230, "23:20");

                    // ParamValue is used here, while the other reserved-bit checks use DecValue.
                    if (eleReservedIfAugmented.ParamValue != 0)
                    {
                        Err_1_F_G.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    }
                }
                else
                {
                    PDOElement eleReservedIfNotAugmented = null;
                    if (eleSpecRev.DecValue == 2)
                        eleReservedIfNotAugmented = data.GetPDOElement(PDOEnum.PDO230, "21:20");
                    else
                        eleReservedIfNotAugmented = data.GetPDOElement(PDOEnum.PDO230, "23:20");

                    if (eleReservedIfNotAugmented.ParamValue != 0)
                    {
                        Err_1_F_G.AddMessageInd(msgDUTrequest.ActualGlobalIndex);
                    }
                }
            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Errors are created in a fixed order, and ErrorAsrt keeps that order for reporting.
        /// ErrorAsrt is only added to, so a second call appends a second set.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {

                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.Request_Message);

                ValidationResult = new PDTestResult(CommonValTypeEn.Request_Message.DeclaredName(), "");
                assertion1 = new PDTestResult("Request messages fields check", "");
                assertion1.TestAssertionDesc = "COMMON.CHECK.PD.8#1";

                Err_1A = new PD_Error_Element("B31 Reserved");
                Err_1A.UpdateDescriptionID(CommonCheck_PD_Error.Reserved_Bits);

                Err_1B = new PD_Error_Element("Object Position");
                Err_1B.UpdateDescriptionID(CommonCheck_PD_Error.Object_Position);

                Err_1C = new PD_Error_Element("USB Communication Capable");
                Err_1C.UpdateDescriptionID(CommonCheck_PD_Error.B26_USB_Comms_Cap);

                Err_1D = new PD_Error_Element("No USB Suspend");
                Err_1D.UpdateDescriptionID(CommonCheck_PD_Error.B25_No_USB_Suspend);

                Err_1E = new PD_Error_Element("Unchunked Extended Message");
                Err_1E.UpdateDescriptionID(CommonCheck_PD_Error.B24_Unchunk_Extended);

                Err_1_F_G = new PD_Error_Element("B20 Reserved");
                Err_1_F_G.UpdateDescriptionID(CommonCheck_PD_Error.Reserved_Bits);

                Err_2A = new PD_Error_Element("Operational Current");
                Err_2A.UpdateDescriptionID(CommonCheck_PD_Error.Operational_Current);

                Err_2B = new PD_Error_Element("Max Operational Current");
                Err_2B.UpdateDescriptionID(CommonCheck_PD_Error.Max_Operational_Current);

                Err_2C1 = new PD_Error_Element("Min Operational Current");
                Err_2C1.UpdateDescriptionID(CommonCheck_PD_Error.Min_Operational_Current);

                Err_3A = new PD_Error_Element("Operational Power");
                Err_3A.UpdateDescriptionID(CommonCheck_PD_Error.Operational_Power);

                Err_3B = new PD_Error_Element("Max Operational Power");
                Err_3B.UpdateDescriptionID(CommonCheck_PD_Error.Max_Operational_Power);

                Err_3C1 = new PD_Error_Element("Min Operational Power");
                Err_3C1.UpdateDescriptionID(CommonCheck_PD_Error.Min_Operational_Power);

                Err_4A = new PD_Error_Element("Operational Current");
                Err_4A.UpdateDescriptionID(CommonCheck_PD_Error.APDO_Operational_Current);

                Err_4B = new PD_Error_Element("Operational Voltage");
                Err_4B.UpdateDescriptionID(CommonCheck_PD_Error.APDO_Operational_Voltage);

                Err_4C = new PD_Error_Element("Reserved fields");
                Err_4C.UpdateDescriptionID(CommonCheck_PD_Error.Reserved_Bits);

                Err_4D = new PD_Error_Element("Reserved Fields");
                Err_4D.UpdateDescriptionID(CommonCheck_PD_Error.Reserved_Bits);

                Err_5A = new PD_Error_Element("Operational Current");
                Err_5A.UpdateDescriptionID(CommonCheck_PD_Error.APDO_Operational_Current);

                Err_5B = new PD_Error_Element("Operational Voltage");
                Err_5B.UpdateDescriptionID(CommonCheck_PD_Error.APDO_Operational_Voltage);

                Err_5C = new PD_Error_Element("Reserved fields");
                Err_5C.UpdateDescriptionID(CommonCheck_PD_Error.Reserved_Bits);

                Err_5D = new PD_Error_Element("Reserved Fields");
                Err_5D.UpdateDescriptionID(CommonCheck_PD_Error.Reserved_Bits);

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

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void UpdateCommonTestDesc()
        {
            try
            {
                /// All the error desc are updated on assertion specific.
                /// From anywhere if we are updating desc we will update the assertion againt which we are updating.
                /// So from this function we are doing result update.

                PD_Error_Element erchk = ErrorAsrt.Find(x => x.MsgInd.Count > 0);

                if (erchk == null)
                {
                    assertion1.UpdateTestResult(AppFrameWork.TestResult.Pass);
                }
                else
                {
                    assertion1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }

                // Reporting must run after the pass/fail result is set, so the mapped result
                // carries it.
                MapPDPacketandErrorDescToTestResult(assertion1, ErrorAsrt);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// It is designed specifically ONLY for Common Checks.
        /// This function will add error code, message index and also the test result into main validation.
        /// All these are added to corresponding TestCaseHelper variables.
        /// ObjErrResults_EleLst => will have error codes
        /// ValidationResult => will have test results
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                // Error codes and the assertion result are added to the shared main lists; call
                // this after UpdateCommonTestDesc so the result is final.
                ObjErrResults_EleLst.AddCommChkElement(ErrorAsrt);

                ValidationResult.AddTest(assertion1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
