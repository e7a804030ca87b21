/*
 * Checks every EPR_Mode message on port A that the tester did not send, looking at its action,
 * data and reserved fields, and records each mismatch in one of three error elements. InitTestRes
 * creates the result objects and error elements, so it has to run before Validate. Validate fills
 * the error elements with descriptions and message indices. UpdateCommonTestDesc then sets the
 * assertion to PASS or FAIL depending on whether any element holds an index, and AddTesttoMain
 * attaches the error list and the assertion to the overall result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    internal class Common_Check_PD3_2_Check_EPR_Mode_Message : CommonCheck
    {
        #region Properties and Class Field

        /// <summary>
        /// Stays null until InitTestRes builds it, and it only gets a verdict in
        /// UpdateCommonTestDesc.
        /// </summary>
        private PDTestResult Assertion1 = null;
        private PD_Error_Element Err_1A = null;
        private PD_Error_Element Err_1B = null;
        private PD_Error_Element Err_1C = null;

        /// <summary>
        /// Holds Err_1A, Err_1B and Err_1C in that order once InitTestRes has run. A later step
        /// treats any element with a recorded message index as a failure.
        /// </summary>
        private List<PD_Error_Element> ErrLst = null;

        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override PDTestResult ValidationResult { get; set; }

        #endregion propertyandClassField

        #region Constructor
        public Common_Check_PD3_2_Check_EPR_Mode_Message(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
            ErrLst = new List<PD_Error_Element>();
        }
        #endregion constructor

        #region ImplementedMethodFromInterface

        /// <summary>
        /// The three parameters are not read here, so the whole port A message list is scanned
        /// every time. One message can add entries to more than one error element, one for each
        /// field that fails.
        /// </summary>
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            List<AtomicMessageSequence> lstAms = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
            List<PDMessage> TotalmsgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
            for (int MainInd = 0; MainInd < TotalmsgList.Count; MainInd++)
            {
                PDMessage cur_msg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[MainInd];

                // Null entries, other message types and messages the tester sent are skipped.
                if (cur_msg != null && cur_msg.msgType == MsgType.EPR_MODE && !cur_msg.IsTesterMsg)
                {
                    // Every field is read from the first PDO of the message, so a message with an
                    // empty PdoList throws at this point.
                    var actionField = cur_msg.PdoList[0].GetPDOElement(PDOEnum.X0x00000FF0_Bit31_0_Action_EPR_Dos_Entry, "");

                    // Action values 1 to 5 pass. For example, 3 passes, while 0 or 6 each add an
                    // entry to Err_1A.
                    if ((actionField.ParamValue != 0) && (actionField.ParamValue < 6))
                    {
                        ValidationResult.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        Err_1A.AddErrorDescription($"Bit[31…24] Mismatch in EPR Mode Action Field . Obtained {actionField.ParamValue}.");
                        Err_1A.AddMessageInd(cur_msg.ActualGlobalIndex);
                    }

                    // Read once here because the ENTER_Fail and EXIT cases both compare the
                    // raw data byte, while the ENTER cases use the helper's own lookup.
                    double dataFieldValue = cur_msg.PdoList[0].GetPDOElement(PDOEnum.X0x00000FF0_Bit23_16_Data, "").DecValue;
                    // Secondary types without a case here, for example any exit acknowledgement,
                    // get no data-field check.
                    switch (cur_msg.msgTypeSec)
                    {
                        case MsgTypeSec.ENTER:
                        case MsgTypeSec.ENTER_Ack:
                        case MsgTypeSec.ENTER_Succeeded:
                            // Enter, Enter Acknowledged and Enter Succeeded must all carry zero in
                            // the data field.
                            m_ObjValHelper.CheckPDOElement(Err_1B, PDOEnum.X0x00000FF0_Bit23_16_Data, 0, cur_msg, 1, "", "");
                            break;
                        case MsgTypeSec.ENTER_Fail:
                            // For Enter Failed, the data field holds the failure reason: any value
                            // up to and including 6 is accepted; 7 and above is an error.
                            if (dataFieldValue > 6)
                            {
                                Err_1B.AddErrorDescription($"[B23-16] Data bit value is greater than 6.obtained {dataFieldValue}.");
                                Err_1B.AddMessageInd(cur_msg.ActualGlobalIndex);
                            }
                            break;
                        case MsgTypeSec.EXIT:
                            // The expected EXIT data value comes from the VIF static port element
                            // rather than from a constant.
                            VIFElementClass bit7_0_data = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USBPD_VIF_EPR_Mode_EXIT_Data_Response_Value);
                            // A missing VIF entry is reported as a data-field error against this
                            // message, so the comparison below is skipped.
                            if (bit7_0_data == null)
                            {
                                Err_1B.AddErrorDescription($"{USB_PD_Module_C2_Enums.USBPD_VIF_EPR_Mode_EXIT_Data_Response_Value.DeclaredName()} VIF field missing.");
                                Err_1B.AddMessageInd(cur_msg.ActualGlobalIndex);
                            }
                            else if (dataFieldValue != bit7_0_data.DecodedVal)
                            {
                                // The check compares DecodedVal, but the message quotes SpecVal as
                                // the expected value.
                                Err_1B.AddErrorDescription($"[B23-16] Data bit value {dataFieldValue} does not match {USB_PD_Module_C2_Enums.USBPD_VIF_EPR_Mode_EXIT_Data_Response_Value.DeclaredName()}.Obtained:{dataFieldValue} Expected:{bit7_0_data.SpecVal}");
                                Err_1B.AddMessageInd(cur_msg.ActualGlobalIndex);
                            }
                            break;
                    }



                    // BIT [15…0] : Reserved
                    var post_bit1523Reserved = cur_msg.PdoList[0].GetPDOElement(PDOEnum.X0x00000FF0_Bit15_0_Reserved, "");
                    // An error is logged only when the value is nonzero and the returned element's
                    // PdoType matches the requested field, so a lookup that returns a different
                    // element type raises no error.
                    if ((post_bit1523Reserved.ParamValue != 0) && (post_bit1523Reserved.PdoType == PDOEnum.X0x00000FF0_Bit15_0_Reserved))
                    {
                        Err_1C.AddErrorDescription($"[B15-0] Reserved bits are not set to zero");
                        Err_1C.AddMessageInd(cur_msg.ActualGlobalIndex);
                    }
                }
            }
        }

        /// <summary>
        /// If an exception is thrown here, it is logged and swallowed, which can leave the later
        /// error elements null and ErrLst partly filled.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.USBPDR2_CommonCheck_PD3_2_Check_EPR_Mode_Message);
                ValidationResult = new PDTestResult(CommonValTypeEn.USBPDR2_CommonCheck_PD3_2_Check_EPR_Mode_Message.DeclaredName(), "");

                // Holds the single assertion that all three error elements report into.
                Assertion1 = new PDTestResult("EPR_Mode messages fields check", "");
                Assertion1.TestAssertionDesc = "COMMON.CHECK.PD3.2#1";
                Err_1A = new PD_Error_Element("Action Field");
                Err_1A.UpdateDescriptionID(CommonCheck_PD_Error.PD3_2_check_EPR_Mode_Message_EPR_Mode_Action_Check);
                Err_1B = new PD_Error_Element("Data Field");
                Err_1B.UpdateDescriptionID(CommonCheck_PD_Error.PD3_2_check_EPR_Mode_Message_EPR_Mode_Data_V1b4_Check);
                Err_1C = new PD_Error_Element("Reserved fields");
                Err_1C.UpdateDescriptionID(CommonCheck_PD_Error.PD3_2_check_EPR_Mode_Message_EPR_Mode_Reserved_Check);

                // The order here decides the order that MapPDPacketandErrorDescToTestResult
                // receives the elements in.
                ErrLst.Add(Err_1A);
                ErrLst.Add(Err_1B);
                ErrLst.Add(Err_1C);
            }
            catch (Exception objException)
            {
                //Exception Handling with log
                PDValidationHelper.LogExceptionIntoDebugLogger(objException);
            }
        }

        public override void UpdateCommonTestDesc()
        {
            try
            {
                // Find returns the first element that has at least one message index. For example,
                // if only Err_1C has indices, errItem is Err_1C and the assertion fails.
                PD_Error_Element errItem = ErrLst.Find(x => (x.MsgInd.Count > 0));
                if (errItem == null)
                {
                    Assertion1.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    Assertion1.UpdateTestResult(TestResult.FAIL);
                }
                // Runs whether the assertion passed or failed, so the error descriptions are
                // mapped either way.
                MapPDPacketandErrorDescToTestResult(Assertion1, ErrLst);
            }
            catch (Exception objException)
            {
                //Exception Handling with log
                PDValidationHelper.LogExceptionIntoDebugLogger(objException);

            }
        }

        public override void AddTesttoMain()
        {
            try
            {
                // Hands over the same list instance that Validate filled, so this should run after
                // UpdateCommonTestDesc if the assertion is to carry its verdict.
                ObjErrResults_EleLst.AddCommChkElement(ErrLst);
                ValidationResult.AddTest(Assertion1);
            }
            catch (Exception objException)
            {
                //Exception Handling with log
                PDValidationHelper.LogExceptionIntoDebugLogger(objException);

            }
        }
        #endregion
    }
}
