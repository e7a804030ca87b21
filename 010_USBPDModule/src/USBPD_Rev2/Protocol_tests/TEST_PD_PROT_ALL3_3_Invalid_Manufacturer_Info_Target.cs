/*
 * Configures and validates a USB PD protocol test in which the tester sends Get_Manufacturer_Info
 * to the device under test and grades the reply. Configure builds the tester's after-contract
 * message group through ConstructAfterPDCMessageGroup and configureManufactureInfo. On non-cable
 * devices it does this twice, once chunked and once with the unchunked settings, and the isChunked
 * field carries that choice between the calls. Validate runs the base checks and, when IsFWImple
 * is true, ValidationChanges_FWConfig walks each supported PD mode, stores it in
 * currentTestCondition and hands that mode's captured message range to
 * PD3_ManufacturerInfo_Validation. That method classifies the reply and, for a Manufacturer_Info
 * reply, calls ManufacturerInfo_String_Check and the helper's VID check to refine the second
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using NorveVo;
using DevComponents.DotNetBar;
using SelvaDex;
using NorveVo.AMS_validation;
using TestCaseHelper;


using AppFrameWork;
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Test case for check ids TEST.PD.PROT.ALL3.3 #1 to #3; both the configuration path in
    /// Configure and the validation path in Validate branch on IsFWImple, which the constructor
    /// reads.
    /// </summary>
    class TEST_PD_PROT_ALL3_3_Invalid_Manufacturer_Info_Target : USBPD_2_TestCase
    {
        /// <summary>
        /// PD mode of the iteration being validated; ValidationChanges_FWConfig sets it before each
        /// call to PD3_ManufacturerInfo_Validation, which passes it to ExecuteOnTestCondition to
        /// choose between SOP' and SOP handling, so it must be set before that call.
        /// </summary>
        private AppFrameWork.PDM_TestConditions currentTestCondition;
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Set true in Configure only for a CableVPD DUT whose VIF product type is the
        /// electronically marked cable capabilities type.
        /// </summary>
        bool isVIFCableProduct = false;
        /// <summary>
        /// Read by configureManufactureInfo when it picks the request payload word, so Configure
        /// sets it before every ConstructAfterPDCMessageGroup call.
        /// </summary>
        private bool isChunked = false;
        /// <summary>
        /// Outcome of the VIF unchunked-support check made during the second Configure pass; its
        /// inverse becomes isChunked for that pass.
        /// </summary>
        bool IsUnChunkedSupported = false;
        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="objtstCaseDetails">Instance to the DUTTestCaseDetails class containing Test case details</param>
        /// <param name="tstrUtil">Instance to the USBPDConfigHelper which will be used to communicate with tester</param>
        /// <param name="valHelper">Instance to the PDValidationHelper which will be used to validate responses</param>
        public TEST_PD_PROT_ALL3_3_Invalid_Manufacturer_Info_Target(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
               : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.UsbPd_R2;
            isVIFCableProduct = false;
            isChunked = false;
            IsUnChunkedSupported = false;
            // Captured at construction from the FW host; Configure and Validate both branch on
            // this value.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// This shall Configure the FW as per the selected Test case
        /// </summary>
        /// <returns> true - On Successful FW config, false otherwise</returns>
        public override bool Configure()
        {
            // Starts true, and on the IsFWImple path it stays true whatever base.Configure
            // returns.
            bool result = true;
            try
            {
                if (IsFWImple == true)
                {
                    result = true;
                    base.Configure();
                }
                else
                {
                    // Unknown Type-A, Type-B or Type-C DUTs are set to non-dual-role power before
                    // the cable check.
                    if ((ModuleHelper.DUTType == USBPDDeviceType.TypeA_Unknown) || (ModuleHelper.DUTType == USBPDDeviceType.TypeB_Unknown) || (ModuleHelper.DUTType == USBPDDeviceType.TypeC_Unknown))
                        m_ObjConfHelp.m_iDualRolePower = 0;

                    // Every DUT other than CableVPD gets two configuration passes: one chunked,
                    // then one whose chunking follows the VIF unchunked-support field.
                    if (ModuleHelper.DUTType != USBPDDeviceType.CableVPD)
                    {
                        m_ObjConfHelp.m_iDualRolePower = 0;
                        // isChunked must be set before ConstructAfterPDCMessageGroup, because
                        // configureManufactureInfo reads it to choose the payload word.
                        isChunked = true;
                        ConstructAfterPDCMessageGroup();

                        // The last constructor argument is 0 for this chunked pass and 1 for the
                        // unchunked pass below; it reaches the tester through
                        // UpdateTesterField_BU_Validation before base.Configure runs.
                        TesterFields_Validation chunkedDetails = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(chunkedDetails);
                        // Only the second pass's base.Configure result is returned from this
                        // branch.
                        result = base.Configure();

                        //Unchunked Configure
                        IsUnChunkedSupported = ModuleHelper.CheckUnChunkedSupported_Field(IsUnChunkedSupported, this.ObjTestCaseDetails);
                        // Example: a DUT reporting unchunked support gives IsUnChunkedSupported
                        // true and isChunked false, so the second request payload is 0x00020002;
                        // otherwise it stays 0x00028002.
                        isChunked = (IsUnChunkedSupported == true) ? false : true;
                        NorveVo.RequestMessage obj = new NorveVo.RequestMessage(false);
                        obj.AddFixedVariableRequestDataObj(10, 10, 1, true, true, false, false);
                        // Installs a newly built request data object as the tester's request
                        // message for the second pass.
                        m_ObjConfHelp.ReqMsg = obj;
                        // Marks the tester's first source PDO as unchunked for the second pass.
                        m_ObjConfHelp.Src_PDO[0].Isunchunked = true;
                        // A fresh group is needed because configureManufactureInfo appends to
                        // msgList; keeping the old group would leave the first pass's
                        // Get_Manufacturer_Info message ahead of the new one.
                        m_ObjConfHelp.MessageGroup_AfterPDC = new BeltaRex.FwMsgGrp();
                        ConstructAfterPDCMessageGroup();
                        chunkedDetails = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 1);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(chunkedDetails);
                        result = base.Configure();
                    }

                    else
                        {
                            // CableVPD DUTs get only a chunked pass, with VCONN set to 5 V before
                            // the message group is built.
                            isChunked = true;
                            if (ModuleHelper.DUTType == USBPDDeviceType.CableVPD)
                            {
                                m_ObjConfHelp.dVconn_Volt = AppFrameWork.VconnVoltage.is_5V;
                            }
                            ConstructAfterPDCMessageGroup();
                            TesterFields_Validation chunkedDetails = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                            m_ObjPD2Helper.UpdateTesterField_BU_Validation(chunkedDetails);
                            result = base.Configure();
                            // Reads the VIF product type; for the electronically marked cable type
                            // the configuration runs again with VCONN turned off, and that second
                            // result is the one returned.
                            VIF_Product_Type? productType = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.VIF_Product_Type);
                            if (productType == VIF_Product_Type.Capabilities_Parameter_Of_ElectronicallyMarkedCable)

                            {
                            isVIFCableProduct = true;
                            m_ObjConfHelp.dVconn_Volt = AppFrameWork.VconnVoltage.off;
                            result = base.Configure();
                            }
                        
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception during configuration is logged and reported as a false result.
                result = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Fills ObjAddCheck from a Manufacturer_Info reply: it needs a payload data size of at
        /// least 18 bytes, then reads the 14 bytes at PdoByteList indices 6 through 19 as
        /// characters and compares them with the expected string.
        /// </summary>
        public void ManufacturerInfo_String_Check(PDTestResult ObjAddCheck, PDMessage resMsg)
        {
            try
            {
                string actStr = "";
                // 13 visible characters plus the null terminator give exactly the 14 characters
                // the loop below collects.
                string expStr = "Not Supported" + '\0';
                ObjAddCheck.MapPacketDetails(resMsg);
                int expBytes = 18, actBytes = 0;
                PDOElement payByteCount = resMsg.PdoList[0].GetPDOElement(PDOEnum.DataSize);
                // DataSize comes from the first PDO element of the reply; for example 18 or 20
                // goes on to the string compare, while 17 fails with the byte-count message.
                actBytes = (int)payByteCount.ParamValue;
                if (actBytes >= expBytes)
                {
                    for (int i = 6; i < 20; i++)
                    {
                        // Each byte maps to the char with the same numeric value; no text encoding
                        // is applied beyond that.
                        actStr += Convert.ToChar(resMsg.PdoByteList[i]).ToString();
                    }

                    // Equals is an exact ordinal, case-sensitive compare, so a missing terminator
                    // or any different byte within the 14 fails the check.
                    if (actStr.Equals(expStr))
                    {
                        ObjAddCheck.UpdateTestDesc("DUT manufacture info string matched with specified format");
                        ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                    }
                    else
                    {
                        ObjAddCheck.UpdateTestDesc("Decoded manufacture info string [" + actStr + "] is not matched with expected string format [" + expStr + "]");
                        ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.CriticalTestFailed);
                    }
                }
                else
                {
                    ObjAddCheck.UpdateTestDesc(string.Format("DUT sent invalid payload byte count {0}, expected {1}", actBytes, expBytes));
                    ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.CriticalTestFailed);
                }
            }
            catch (Exception ex)
            {
                // An exception here, such as an index past the end of PdoByteList, is only logged,
                // and ObjAddCheck keeps whatever result it already held.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }



        #region PD3  Validation function
        /// <summary>
        /// Verify the DUT response for the Get_Manufacturer_Info AND Verify DUT sends Not_Supported message when Get_Manufacturer_Info is sent from Tester to DUT
        /// </summary>        
        public void PD3_ManufacturerInfo_Validation(CurrentIterationDetails objCurrentIterationDetail, PDTestResult ObjResponse, PDTestResult ObjAddCheck, PDTestResult ObjTestResult)
        {
            try
            {
                // The AMS range bounds the search for the Get_Manufacturer_Info exchange within
                // this PD mode's captured traffic.
                int iStAmsList = objCurrentIterationDetail.iStAmsList;
                int iSPAmsList = objCurrentIterationDetail.iSPAmsList;
                List<PDMessage> msgList = objCurrentIterationDetail.msgList;

                bool isvendorResponse = false;
                // Requests are looked up on SOP by default and on SOP' when ExecuteOnTestCondition
                // rejects currentTestCondition; the same test also picks the result rules below.
                SelvaDex.SOP_TYPE targetSop = SOP_TYPE.SOP;
                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                    targetSop = SOP_TYPE.SOP_CablePlugMsg;
                int iCheckId = 1; int iStInd = 0, iSpInd = 0;
                AtomicMessageSequence AMS;
                // Everything below runs only if the helper finds the named AMS for check id 1;
                // when it returns null the method ends without updating any result.
                AMS = m_ObjPD2Helper.FindAMSForCheckID(ObjResponse, iCheckId, objCurrentIterationDetail, out iStInd, out iSpInd, NorveVo.AMS_validation.AMSName.SendingModule_RequestSomething_PSRdy_CBL);

                if (AMS != null)
                {
                    // Looks up the AMS named GetSourceCapabilities on targetSop within this
                    // iteration's range; element 0 gives the index of the message reported as the
                    // request, and element 1, when present, the reply that is graded.
                    GetDesiredAMS_Param objGetDesiredAMS_Param = new GetDesiredAMS_Param(iStAmsList, iSPAmsList, NorveVo.AMS_validation.AMSName.GetSourceCapabilities, targetSop);
                    AtomicMessageSequence outAMS = m_ObjPD2Helper.GetDesiredAMS(objGetDesiredAMS_Param, true);
                    if (outAMS != null)
                    {
                        int respIndex = outAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // A negative index means element 0 matched no captured message, so both
                        // results are set to aborted.
                        if (respIndex < 0)
                        {
                            ObjResponse.UpdateTestDesc("Unexpected error in the AMS sequence");
                            ObjResponse.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                            ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                        }
                        else
                        {
                            // An incomplete sequence is reported through UpdateInComplete_Seq, and
                            // its result is copied to the string check result.
                            if (outAMS.AMSCompletionStatus == AMSStatus.Complete)
                            {
                                PDMessage Ack = null;
                                int AckRespIndex = outAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage pdMsg = null;
                                // Indexes point into port A's TotalmsgList, the same list
                                // ValidationChanges_FWConfig passes as msgList.
                                pdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[AckRespIndex];
                                // With a single element there is no reply, so Ack stays null and
                                // the exchange is graded as ignored.
                                if (outAMS.ExpAMS.AmsElement.Count > 1)
                                {
                                    respIndex = outAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    Ack = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[respIndex];
                                }

                                // SOP' rules: no reply passes the response check but fails the
                                // string check, a Manufacturer_Info reply passes and goes on to
                                // the string checks, and any other message fails both.
                                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                                {
                                    if (Ack == null)
                                    {
                                        ObjResponse.UpdateTestDesc(string.Format("DUT ignored the response for Get_Manufacturer_Info at protocol index {0}", pdMsg.ActualGlobalIndex));
                                        ObjResponse.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                                        ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                    }
                                    else if (Ack.msgType == MsgType.Manufacturer_Info)
                                    {
                                        ObjResponse.UpdateTestDesc(string.Format("DUT sent Manufacturer_Info message for the Get_Manufacturer_Info at protocol index {0}", pdMsg.ActualGlobalIndex));
                                        ObjResponse.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                                        ObjResponse.MapPacketDetails(Ack);
                                        isvendorResponse = true;
                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestDesc("DUT sent " + Ack.msgType.DeclaredName() + " message for the Get_Manufacturer_Info at protocol index "+ Ack.ActualGlobalIndex.ToString());
                                        ObjResponse.UpdateTestResult(AppFrameWork.TestResult.CriticalTestFailed);
                                        ObjResponse.MapPacketDetails(Ack);
                                        ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                        ObjAddCheck.UpdateTestDesc("Cable DUT can ignore the Get_Manufacturer_Info");
                                    }
                                }
                                else
                                {
                                    // SOP rules: Not_Supported or Manufacturer_Info pass the
                                    // response check; Not_Supported also passes the string check,
                                    // Manufacturer_Info defers it to the checks below, and any
                                    // other reply, or none, fails both.
                                    if (Ack != null)
                                    {
                                        if (Ack.msgType == MsgType.Not_Supported || Ack.msgType == MsgType.Manufacturer_Info)
                                        {
                                            if (Ack.msgType == MsgType.Manufacturer_Info)
                                            {
                                                isvendorResponse = true;
                                            }
                                            else if (Ack.msgType == MsgType.Not_Supported)
                                            {
                                                ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                                                ObjAddCheck.UpdateTestDesc("DUT response Not_supported message to the Get_Manufacturer_Info");
                                                ObjAddCheck.MapPacketDetails(Ack);
                                            }
                                            ObjResponse.UpdateTestDesc(string.Format("DUT sent {0} message for the Get_Manufacturer_Info at protocol index #{1}", Ack.msgType.DeclaredName(), Ack.ActualGlobalIndex));
                                            ObjResponse.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                                            ObjResponse.MapPacketDetails(Ack);
                                        }
                                        else
                                        {
                                            ObjResponse.UpdateTestDesc(string.Format("DUT sent {0} message for the Get_Manufacturer_Info at protocol index #{1}", Ack.msgType.DeclaredName(), Ack.ActualGlobalIndex));
                                            ObjResponse.UpdateTestResult(AppFrameWork.TestResult.CriticalTestFailed);
                                            ObjResponse.MapPacketDetails(Ack);
                                            ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                        }
                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info");
                                        ObjResponse.UpdateTestResult(AppFrameWork.TestResult.CriticalTestFailed);
                                        ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                        ObjAddCheck.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info");
                                    }
                                }

                                // The pass set here is only a starting value;
                                // ManufacturerInfo_String_Check then overwrites it, and
                                // Validate_VID_ManufactureRsp receives the same result object.
                                if (isvendorResponse)
                                {
                                    ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                                    ManufacturerInfo_String_Check(ObjAddCheck, Ack);
                                    m_ObjPD2Helper.Validate_VID_ManufactureRsp(ObjAddCheck, Ack);
                                }
                            }
                            else
                            {
                                m_ObjPD2Helper.UpdateInComplete_Seq(ObjResponse, outAMS);
                                ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                            }
                        }
                    }
                    else
                    {
                        // A null outAMS means the request sequence was not found in the capture,
                        // which is reported as an abort.
                        ObjResponse.UpdateTestDesc("Tester failed to initiate Get_Manufacturer_Info");
                        ObjResponse.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                        ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the results keep whatever was set before the
                // failure.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Index-based variant: the caller passes the AMS start and stop indices directly, and the
        /// SOP' choice comes from the DUT type instead of currentTestCondition.
        /// </summary>
        public void PD3_ManufacturerInfo_Validation(int stIndex, int spIndex, PDTestResult ObjResponse, PDTestResult ObjAddCheck)
        {
            try
            {
                bool isvendorResponse = false;
                SelvaDex.SOP_TYPE targetSop = SOP_TYPE.SOP;
                // Only a CableVPD DUT is looked up on SOP'.
                if (ModuleHelper.DUTType == USBPDDeviceType.CableVPD)
                {
                    targetSop = SOP_TYPE.SOP_CablePlugMsg;
                }

                NorveVo.AMS_validation.GetDesiredAMS_Param objAMS_Param = new NorveVo.AMS_validation.GetDesiredAMS_Param(stIndex, spIndex, NorveVo.AMS_validation.AMSName.GetSourceCapabilities, targetSop);
                AtomicMessageSequence outAMS = m_ObjPD2Helper.GetDesiredAMS(objAMS_Param, true);
                if (outAMS != null)
                {
                    int respIndex = outAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    if (respIndex < 0)
                    {
                        ObjResponse.UpdateTestDesc("Unexpected error in the AMS sequence");
                        ObjResponse.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                        ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                    }
                    else
                    {
                        if (outAMS.AMSCompletionStatus == AMSStatus.Complete)
                        {
                            PDMessage Ack = null;
                            int ackRespIndex = outAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage pdMsg = null;
                            pdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ackRespIndex];
                            if (outAMS.ExpAMS.AmsElement.Count > 1)
                            {
                                respIndex = outAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                Ack = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[respIndex];
                            }

                            // Cable rules: no reply passes both results, Manufacturer_Info passes
                            // and continues to the string checks, and any other message fails the
                            // response check while the string check still passes.
                            if (ModuleHelper.DUTType == USBPDDeviceType.CableVPD)
                            {
                                if (Ack == null)
                                {
                                    ObjResponse.UpdateTestDesc(string.Format("DUT ignored the response for Get_Manufacturer_Info at protocol index {0}", pdMsg.ActualGlobalIndex));
                                    ObjResponse.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                                    ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                                }
                                else if (Ack.msgType == MsgType.Manufacturer_Info)
                                {
                                    ObjResponse.UpdateTestDesc(string.Format("DUT sent Manufacturer_Info message for the Get_Manufacturer_Info at protocol index {0}", pdMsg.ActualGlobalIndex));
                                    ObjResponse.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                                    ObjResponse.MapPacketDetails(Ack);
                                    isvendorResponse = true;
                                }
                                else
                                {
                                    ObjResponse.UpdateTestDesc("DUT sent " + Ack.msgType.DeclaredName() + " message for the Get_Manufacturer_Info at protocol index " + Ack.ActualGlobalIndex.ToString());
                                    ObjResponse.UpdateTestResult(AppFrameWork.TestResult.CriticalTestFailed);
                                    ObjResponse.MapPacketDetails(Ack);
                                    ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                                    ObjAddCheck.UpdateTestDesc("Cable DUT can ignore the Get_Manufacturer_Info");
                                }
                            }
                            else
                            {
                                // Non-cable rules match the other overload for Not_Supported,
                                // Manufacturer_Info and no reply, but a reply of any other type
                                // sets neither result here.
                                if (Ack != null)
                                {
                                    if (Ack.msgType == MsgType.Not_Supported || Ack.msgType == MsgType.Manufacturer_Info)
                                    {
                                        if (Ack.msgType == MsgType.Manufacturer_Info)
                                        {
                                            isvendorResponse = true;
                                        }
                                        else if (Ack.msgType == MsgType.Not_Supported)
                                        {
                                            ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                                            ObjAddCheck.UpdateTestDesc("DUT response Not_supported message to the Get_Manufacturer_Info");
                                            ObjAddCheck.MapPacketDetails(Ack);
                                        }
                                        ObjResponse.UpdateTestDesc(string.Format("DUT sent {0} message for the Get_Manufacturer_Info at protocol index #{1}", Ack.msgType.DeclaredName(), Ack.ActualGlobalIndex));
                                        ObjResponse.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                                        ObjResponse.MapPacketDetails(Ack);
                                    }
                                }
                                else
                                {
                                    ObjResponse.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info");
                                    ObjResponse.UpdateTestResult(AppFrameWork.TestResult.CriticalTestFailed);
                                    ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.CriticalTestFailed);
                                    ObjAddCheck.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info");
                                }
                            }

                            // Same order as the other overload: a default pass first, then the
                            // string and VID checks refine it.
                            if (isvendorResponse)
                            {
                                ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.CriticalTestPass);
                                ManufacturerInfo_String_Check(ObjAddCheck, Ack);
                                m_ObjPD2Helper.Validate_VID_ManufactureRsp(ObjAddCheck, Ack);
                            }
                        }
                        else
                        {
                            m_ObjPD2Helper.UpdateInComplete_Seq(ObjResponse, outAMS);
                            ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                        }
                    }
                }
                else
                {
                    // A null outAMS is reported as an abort on both results.
                    ObjResponse.UpdateTestDesc("Tester failed to initiate Get_Manufacturer_Info");
                    ObjResponse.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                    ObjAddCheck.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion

        /// <summary>
        /// This shall Validate the current Test case
        /// </summary>
        /// <returns>Test result of the validation</returns>
        public override PDTestResult Validate()
        {
            // Top-level result; ValidationChanges_FWConfig adds one child result per PD mode.
            PDTestResult ObjPD3_Tst = new PDTestResult("PD3 Mode", "");
            try
            {
                //Run BaseClass validation
                base.Validate();

                // A true return from Check_PC_CP_Assertion ends validation, returning the result
                // as that check left it.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(ObjPD3_Tst))
                {
                    return ObjPD3_Tst;
                }

                if (m_ObjPD2Helper.Check_PC_CP_Assertion(ObjPD3_Tst))
                {
                    return ObjPD3_Tst;
                }

                // When IsFWImple is false, no per-mode results are added.
                if (IsFWImple == true)
                {
                    ValidationChanges_FWConfig(ObjPD3_Tst);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ObjPD3_Tst;
        }

        /// <summary>
        /// Runs one validation per supported PD mode, taking the AMS and packet ranges recorded for
        /// that mode and collecting its two check results under a child named after the mode.
        /// </summary>
        private void ValidationChanges_FWConfig(PDTestResult ObjPD3_Tst)
        {
            try
            {
                // Both placeholders are replaced on every pass through the loop below.
                PDTestResult ObjPD3A_Response = new PDTestResult("Get_Manufacturer_Info with Chunk request", "");
                PDTestResult ObjPD3A_ResponseUnChunk = new PDTestResult("Get_Manufacturer_Info with Unchunked request", "");
                PDTestResult ObjPD3A_All3 = null;

                List<AtomicMessageSequence> AMSObjectList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // The dictionary entries are listed once; position i in this list is the index
                // handed to GetAMSStSpInd and GetAssertionPacketStSpInd.
                List<KeyValuePair<int, PDModeDetails>> pdConditions = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int iStAMSList = -1;
                int iSPAMSList = -1;

                PD_Spec_Revision specRev = PD_Spec_Revision.Rev_Poss;

                List<PDMessage> msgList = new List<PDMessage>();
                for (int i = 0; i < pdConditions.Count; i++)
                {
                    ObjPD3A_All3 = new PDTestResult("", "");
                    ObjPD3A_All3.TestName = pdConditions[i].Value.TestConditionName;
                    // Must be set before PD3_ManufacturerInfo_Validation runs, since that method
                    // reads it through ExecuteOnTestCondition.
                    currentTestCondition = pdConditions[i].Value.TestCondition;


                    var checkId = "";
                    // Check id #1 labels the SOP' case and #2 the SOP case, matching the branch
                    // PD3_ManufacturerInfo_Validation takes for the same condition.
                    if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                        checkId = "TEST.PD.PROT.ALL3.3#1";
                    else
                        checkId = "TEST.PD.PROT.ALL3.3#2";


                    ObjPD3A_Response = new PDTestResult("Response Check", checkId);
                    ObjPD3A_ResponseUnChunk = new PDTestResult("Manufacturer String Check", "TEST.PD.PROT.ALL3.3#3");

                    iStAMSList = -1; iSPAMSList = -1;
                    specRev = pdConditions[i].Value.rev;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMSList, out iSPAMSList, AMSObjectList, false);
                    msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStPacketInx = -1;
                    int iSpPacketInx = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStPacketInx, out iSpPacketInx, msgList, false);

                    // Bundles the message list, the packet range and the AMS range for this mode
                    // into the object the validation method reads.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, iStPacketInx, iSpPacketInx, AMSObjectList, iStAMSList, iSPAMSList);
                    // Only PD 3.0 modes are validated; any other revision marks the whole
                    // top-level result critically failed, while later 3.0 modes still add their
                    // child results.
                    if (specRev == PD_Spec_Revision.Rev_3_0)
                    {
                        PD3_ManufacturerInfo_Validation(objCurrentIterationDetail, ObjPD3A_Response, ObjPD3A_ResponseUnChunk, ObjPD3A_All3);
                        ObjPD3A_All3.AddTest(ObjPD3A_Response);
                        ObjPD3A_All3.AddTest(ObjPD3A_ResponseUnChunk);
                        ObjPD3_Tst.AddTest(ObjPD3A_All3);
                    }
                    else
                    {
                        ObjPD3_Tst.UpdateTestDesc("Check PD_Spec_Revision");
                        ObjPD3_Tst.UpdateTestResult(AppFrameWork.TestResult.CriticalTestFailed);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and child results added before the failure stay in
                // ObjPD3_Tst.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #region Additional  functions

        /// <summary>
        /// Construct the MsgGrp based on the requirement.
        /// </summary>
        /// <returns>true if successfully constructed, false otherwise</returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Always returns true; failures inside are only logged.
            bool Result = true; ;
            try
            {

                // Tester communication is disabled while the group is edited and re-enabled only
                // at the end of configureManufactureInfo, so if that method throws before its last
                // line the flag stays false.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                configureManufactureInfo();

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return Result;
        }

        /// <summary>
        /// Appends one Get_Manufacturer_Info message to the current after-contract message group,
        /// addressed to SOP' for a CableVPD DUT and otherwise built with the two-argument FwMsgCfg
        /// constructor.
        /// </summary>
        private void configureManufactureInfo()
        {
            try
            {
                FwMsgGrp msgGroup = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgCfg msg = new FwMsgCfg(true, true);
                if (ModuleHelper.DUTType == USBPDDeviceType.CableVPD)
                    msg = new FwMsgCfg(true, true, SOP_TYPE.SOP_CablePlugMsg);

                msg.UpdateHeader(MsgType.Get_Manufacturer_Info, 2, 1, true);
                // The two payload words differ only in bit 15 (0x8000), which is set when
                // isChunked is true: 0x00020002 versus 0x00028002.
                uint param = 0x00020002u;
                if (isChunked)
                    param = 0x00028002u;
                msg.UpdatePayload(new List<uint>() { param });
                // Appended rather than replaced, so repeated calls on the same group build up
                // messages; Configure swaps in a new group before its second pass.
                msgGroup.msgList.Add(msg);
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
    }
}
