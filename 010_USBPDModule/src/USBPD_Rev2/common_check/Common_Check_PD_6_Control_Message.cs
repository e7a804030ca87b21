/*
 * Checks that each control message the unit under test sends carries no data objects. For each UUT
 * message whose type is in a fixed list of control types, the data object count decoded from the
 * header must be zero, and an Ex5 error already attached to the message counts as extra payload.
 * InitTestRes must run first to create the assertion and the two error elements. Validate records
 * the offending global indices, UpdateCommonTestDesc folds both error elements into the single
 * assertion, and AddTesttoMain registers them.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using static SelvaDex.UsbPDHelper;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    class Common_Check_PD_6_Control_Message : CommonCheck
    {
        /// <summary>
        /// The only assertion in this check; failures from both ErrEle_1 and ErrEle_2 are reported
        /// through it.
        /// </summary>
        PDTestResult assertion1 = null;

        /// <summary>
        /// ErrEle_1 gathers messages whose header data object count is wrong, and ErrEle_2 gathers
        /// messages that carry an Ex5 error.
        /// </summary>
        PD_Error_Element ErrEle_1 = null;
        PD_Error_Element ErrEle_2 = null;

        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        public override PDTestResult ValidationResult { get; set; }

        public Common_Check_PD_6_Control_Message(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {

        }

        /// <summary>
        /// The parameters are not used, so the whole Port A message list is scanned, and the list
        /// of expected types is rebuilt on each call.
        /// </summary>
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                var totalmessageList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                List<MsgType> expMsgType = new List<MsgType>();
                expMsgType.Add(MsgType.GoodCRC);
                expMsgType.Add(MsgType.Accept);
                expMsgType.Add(MsgType.Reject);
                expMsgType.Add(MsgType.Ping);
                expMsgType.Add(MsgType.PS_RDY);
                expMsgType.Add(MsgType.Get_Source_Cap);
                expMsgType.Add(MsgType.Get_Sink_Cap);
                expMsgType.Add(MsgType.DR_Swap);
                expMsgType.Add(MsgType.PR_Swap);
                expMsgType.Add(MsgType.VCONN_Swap);
                expMsgType.Add(MsgType.Soft_Reset);
                expMsgType.Add(MsgType.Data_Reset);
                expMsgType.Add(MsgType.EPR_Mode);
                // UpdateTestRes is set when at least one UUT message of a listed type exists, even
                // if all of them pass.
                var msgExp = totalmessageList.Find(x => expMsgType.Contains(x.msgType) && x.IsTesterMsg == false);
                if (msgExp != null)
                    UpdateTestRes = true;

                for (int i = 0; i < totalmessageList.Count; i++)
                {
                    PDMessage msg = totalmessageList[i];
                    if (msg.IsTesterMsg == false && expMsgType.Contains(msg.msgType))
                    {
                        // Decodes the header using the message's SOP type and message type. The
                        // message fails when the NoDataObject element holds a non-zero count or
                        // the returned element is of another PDO type. Example: a UUT Accept whose
                        // header reports one data object is recorded in ErrEle_1.
                        PDOData pDOHeader = UsbPDHelper.GetHeaderDetails(msg.Header, msg.sopType, msg.msgType);
                        var temppDOElement = pDOHeader.GetPDOElement(PDOEnum.NoDataObject);
                        if (temppDOElement.ParamValue != 0 || temppDOElement.PdoType != PDOEnum.NoDataObject)
                        {
                            ErrEle_1.AddMessageInd(msg.ActualGlobalIndex);
                        }

                        // Every listed UUT message is also checked for extra payload, whatever the
                        // header result was.
                        UpdateStep2Res(msg);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void UpdateStep2Res(PDMessage msgExp)
        {
            try
            {
                // An Ex5 error on the message marks extra payload bytes. The reported index is the
                // message's global index.
                var getErrLstEle = msgExp.msgErrorLst.Find(x => x.PDErrType == PDErrorType.Ex5);
                if (getErrLstEle != null)
                {
                    ErrEle_2.AddMessageInd(msgExp.ActualGlobalIndex);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.Common_Check_PD_6_Control_Message);
                ValidationResult = new PDTestResult("Common_Check_PD_6_Control_Message", "");
                this.assertion1 = new PDTestResult("Number of data objects in header should be zero", "");
                this.assertion1.TestAssertionDesc = "COMMON.CHECK.PD.6#1";

                ErrEle_1 = new PD_Error_Element("Data Object Field In Header");
                ErrEle_1.UpdateDescriptionID(CommonCheck_PD_Error.Data_Object);
                ErrEle_2 = new PD_Error_Element("Additional Bytes");
                ErrEle_2.UpdateDescriptionID(CommonCheck_PD_Error.Additional_Byte);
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
                // Only the first recorded index is quoted in the description and used as
                // ProtCaptureIndex.
                if (ErrEle_1.MsgInd.Count > 0)
                {
                    this.assertion1.UpdateTestResult(TestResult.FAIL);
                    this.assertion1.UpdateTestDesc(String.Format("Data object field for few DUT packet is incorrect. {0}{1}", UsbPDHelper.PacketDesc, ErrEle_1.MsgInd[0]));
                    assertion1.ProtCaptureIndex = ErrEle_1.MsgInd[0];
                }
                else
                {
                    this.assertion1.UpdateTestResult(TestResult.PASS);
                }

                // When both elements hold indices, the additional-bytes description and index
                // replace the data-object ones; PASS is set only when both elements are empty.
                if (ErrEle_2.MsgInd.Count > 0)
                {
                    this.assertion1.UpdateTestResult(TestResult.FAIL);
                    this.assertion1.UpdateTestDesc(String.Format("Number of bytes of the payload following the header is not zero. {0}{1}", UsbPDHelper.PacketDesc, ErrEle_2.MsgInd[0]));
                    assertion1.ProtCaptureIndex = ErrEle_2.MsgInd[0];
                }
                else if (ErrEle_1.MsgInd.Count == 0)
                {
                    this.assertion1.UpdateTestResult(TestResult.PASS);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void AddTesttoMain()
        {
            try
            {
                ValidationResult.AddTest(assertion1);
                ObjErrResults_EleLst.AddCommChkElement(ErrEle_1);
                ObjErrResults_EleLst.AddCommChkElement(ErrEle_2);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
