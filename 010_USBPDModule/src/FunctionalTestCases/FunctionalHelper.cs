/*
 * Holds the shared helpers that functional USB PD test cases use to check a captured CC-line
 * message stream and LSADC voltage or current samples against PD spec limits. The constructor
 * reads the vendor info model once to cache whether the port supports PD. Validators such as the
 * Discover ID and VCONN swap checks look up tester requests and DUT responses in the port A
 * message list through the helper on the common config, and build their outcome on a PDTestResult.
 * VerifyTestCase works in a fixed order: it resolves the start index, maps and times the protocol
 * parameters, validates their voltages, then updates the result. Voltage checks use the host's
 * real-time data manager, and ValidateLSADCVoltage also writes the shared minimum-voltage field.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Linq;
using System.Resources;
using System.Net.Http;


using SelvaDex;
using NorveVo;

using TestCaseHelper;
using AppFrameWork;
using System.Management;

namespace USB_PDModule.FunctionalTestCases
{
    partial class FunctionalHelper
    {
        #region Data members

        /// <summary>
        /// Shared configuration passed to the constructor; every validator reads the message stream
        /// and the message-search helper through it.
        /// </summary>
        PD_TesterCommCfg m_ObjCommonConfi;

        #region General fields

        #region Public variables

        /// <summary>
        /// Lower bound used by the voltage comparison in ValidateLSADCVoltage, which assigns it
        /// before comparing.
        /// </summary>
        public double MinVoltValidation 
        {
            get { return MinVlt; }
            // A requested minimum of exactly 0 is stored as -0.1, so a reading clamped to 0 still
            // passes, because 0 >= -0.1. Any other value is stored unchanged.
            set 
            { 
                //if min voltage is 0 , we need to set a tolerance to min voltage.
                if(value == 0)
                    MinVlt = value - 0.1;
                else
                    MinVlt = value; 
            }
        }
        /// <summary>
        /// Created in the constructor and held for the helper's lifetime.
        /// </summary>
        NorveVo.AMS_validation.AMSGenerator GenerateAMS = null;

        public int iProtCaptureIndex = 0;
        public string m_VIFErrorDesc = "Vendor info file is not loaded. Please load the VIF and rerun the test case";
        public string m_IncompleteErrDesc = "Incomplete capture, please re-run the test case";
        public bool bStopPingStatusthread = false;
        private Thread tTstAliveStatus = null;
        private System.Timers.Timer tstrPingStatusTimer = null;
        public bool bIsUUT_SupportsPD = false;
        public HttpClient m_httpCli = null;
        public Uri m_HttpServerPath = null;
        public string m_HttpSer = null;
        public USBInfo m_ObjUsbInfo = null;
        public int PopUpMaxTimer_Sec = 400;
        public ComplianceTestEnum CVToolFirst = ComplianceTestEnum.CV_Tool_None;
        public ComplianceTestEnum CVToolLast = ComplianceTestEnum.CV_Tool_None;
        public Status? DUT_PDSupport_Status = null;
        public bool Is4_9AfterRoleSwap = false;
        public bool Is4_10AfterRoleSwap = false;
        #endregion
        #region Private variables

        /// <summary>
        /// Backing store for MinVoltValidation; it is overwritten each time ValidateLSADCVoltage
        /// runs.
        /// </summary>
        private double MinVlt = 0.0;//The minimum voltage is 0 by default which denotes Vsafe0v

        #endregion

        public Cv_Tool_Interface objCV_Tool_Interaction = null;
        #endregion
        #endregion

        #region Constructor

        public FunctionalHelper(PD_TesterCommCfg objCommonConfi)
        {
            // Any exception is logged and swallowed, so fields assigned after the failing step
            // keep their declared defaults.
            try
            {
                m_ObjCommonConfi = objCommonConfi;

                GenerateAMS = new NorveVo.AMS_validation.AMSGenerator();

                // Runs before the server URL and PD-support lookups, so those steps see the VIF
                // fields it has already loaded.
                Update_VIF_Fields();
                
                //Condition added as ServerUrl may be empty
                m_HttpSer = ModuleHelper.P_Func_ServerURL;
                // The Uri is built only for a non-empty URL; otherwise m_HttpServerPath stays
                // null.
                if (m_HttpSer != "")
                    m_HttpServerPath = new Uri(m_HttpSer);

                m_ObjUsbInfo = new USBInfo();

                //Default
                PopUpMaxTimer_Sec = 400;
                //Default
                CVToolFirst = ComplianceTestEnum.CV_Tool_None;
                CVToolLast = ComplianceTestEnum.CV_Tool_None;

                // Caches the port 1 PD-support flag from the vendor info model. A missing entry
                // becomes Status.NA, so callers can compare the value without handling null.
                DUT_PDSupport_Status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Support_by_Port1);
                if (DUT_PDSupport_Status == null)
                    DUT_PDSupport_Status = Status.NA;

            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion

        #region Private Methods
        #region Validation methods
        /// <summary>
        /// The result has Priority1 and ends as Skip, Pass or Fail. On an exception it is returned
        /// with whatever state it had reached.
        /// </summary>
        public TestCaseHelper.PDTestResult Validate_VDM_DiscoverID(int iStartIndex = 0)
        {
            //Validate Discover ID message
            PDTestResult objTestResult = new PDTestResult(TestValidationPriority.Priority1);
            objTestResult.TestName = "Discover ID validation";
            try
            {
                Status? PdSupportsByPort1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Support_by_Port1);
                // A missing PD-support entry is treated as Yes here, so only an explicit No skips
                // the check.
                if (PdSupportsByPort1 == null)
                    PdSupportsByPort1 = Status.Yes;

                if (PdSupportsByPort1  == Status.No)
                {
                    //Update result as skip as No PD support flag is no.
                    objTestResult.UpdateTestResult(TestResult.Skip);
                    objTestResult.UpdateTestDesc("PUT does not support PD", -1);
                }
                else
                {
                    // A start index of 0 is replaced by the global index of the attach message,
                    // when one is found; the null result means no description is logged.
                    iStartIndex = UpdateTestCaseStartIndexStatus(null, iStartIndex);
                    List<PDMessage> PDMessageList = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;

                    PDMessage objInitMsg = null;
                    // Describes a SOP Discover ID VDM sent by the initiator; the same description
                    // is reused when searching for the DUT's response.
                    ValidateMsgSeq validateMsg = new ValidateMsgSeq(VDM_CMD.DiscoverID, VDM_CMD_Type.Initiator,
                    true, 0, SOP_TYPE.SOP, 0, MsgType.VDM);

                    objInitMsg = m_ObjCommonConfi.objHelper.GetPDMsgFromList(PDMessageList,
                        validateMsg, iStartIndex, false);

                    //Added to set the start of index validation for VDM responds.
                    int startIndex = iStartIndex;
                    // When a request is found, the fallback search starts just after it. If
                    // VDM_ResponseCheck then returns null, the list is searched again from that
                    // point for a later Discover ID request.
                    if (objInitMsg != null)
                    {
                        startIndex = objInitMsg.MsgInd + 1;
                        objInitMsg = m_ObjCommonConfi.objHelper.VDM_ResponseCheck(objInitMsg, VDM_CMD_Type.Responder);
                    }
                    if (objInitMsg == null)
                    {
                        objInitMsg = m_ObjCommonConfi.objHelper.GetPDMsgFromList(PDMessageList,
                        validateMsg, startIndex, false);
                    }

                    if (objInitMsg != null)
                    {
                        objTestResult.MapPacketDetails(objInitMsg);
                        int index;
                        bool checkDiscoverRespExp = false;
                        // A DUT response is required only when the VIF declares DFP support for
                        // port 1. Otherwise finding the request alone is a Pass.
                        if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DFP_Support_by_Port1) == Status.Yes)
                            checkDiscoverRespExp = true;

                        if (checkDiscoverRespExp)
                        {
                            PDMessage objDiscoverRespMsg = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(PDMessageList,
                                      objInitMsg.MsgInd + 1, validateMsg, out index, true);

                            if (objDiscoverRespMsg != null)
                            {
                                // All three must hold: a vendor-defined response type, the
                                // Discover ID command and the Responder command type. Any other
                                // reply counts as a Fail.
                                if (objDiscoverRespMsg.msgType == MsgType.VendDef_Resp &&
                                    objDiscoverRespMsg.vdmCmd == VDM_CMD.DiscoverID &&
                                    objDiscoverRespMsg.vdmCmdType == VDM_CMD_Type.Responder)
                                    objTestResult.UpdateTestResult(TestResult.Pass);
                                else
                                {
                                    objTestResult.UpdateTestResult(TestResult.Fail);
                                    objTestResult.UpdateTestDesc($"Unexpected response from {OriginType.DUT.DeclaredName()}");
                                }
                            }
                            else
                            {
                                objTestResult.UpdateTestResult(TestResult.Fail);
                                objTestResult.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} failed to respond for {VDM_CMD.DiscoverID.DeclaredName()} {VDM_CMD_Type.Responder.DeclaredName()}");
                            }
                        }
                        else
                            objTestResult.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        objTestResult.UpdateTestResult(TestResult.Fail);
                        // Reached when neither search found a Discover ID request after the start
                        // index.
                        objTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate {VDM_CMD.DiscoverID.DeclaredName()} {VDM_CMD_Type.Responder.DeclaredName()}");
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return objTestResult;
        }

        /// <summary>
        /// Checks one LSADC channel over a time window and writes the result, the description and
        /// the capture start and stop times into retTestObj. It returns the same object, so callers
        /// can use either the ref value or the return value.
        /// </summary>
        public TestCaseHelper.PDTestResult ValidateLSADCVoltage(ref PDTestResult retTestObj, AppFrameWork.LSADC_Channel lsadcChannel, double dStartTime_sec, double dTimeInterval_sec, double dMinVolt, double dmaxVolt, bool IsTester = false, Functional_Volt_Validation voltType = Functional_Volt_Validation.AVG, bool bRaisingEdge = true)
        {
            try
            {
                bool bToCheckRisingEdge = bRaisingEdge;
                
                // Makes sure ADC samples up to the end of the window are available before the tick
                // and average queries read them.
                AppFrameWork.FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(dStartTime_sec + dTimeInterval_sec);

                //query clock tick for conditions (MinVolt has to be reached)
                long dClockTickIndexUnToWhchMeasReached = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)lsadcChannel, dStartTime_sec, dTimeInterval_sec, dMinVolt, bToCheckRisingEdge);

                // Converts the first tick at which dMinVolt is reached, on a rising or falling
                // edge as bRaisingEdge selects, into capture time in seconds.
                double dStartTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dClockTickIndexUnToWhchMeasReached); // in sec

                retTestObj.dStartCapTime = dStartTime_sec;  //initialize with expected value.

                //Validation window starts where the expected voltage is met
                if (dStartTime > dStartTime_sec)
                {
                    // The window is shifted to start where the level is reached, while its end
                    // stays fixed. Example: start 1.0 s and interval 0.5 s, with the level reached
                    // at 1.2 s, give start 1.2 s and interval 0.3 s, so the window still ends at
                    // 1.5 s.
                    dTimeInterval_sec -= dStartTime - dStartTime_sec;
                    dStartTime_sec = dStartTime;
                    
                    retTestObj.dStartCapTime = dStartTime_sec;
                    retTestObj.UpdateTestDesc("Expected voltage in " + lsadcChannel.DeclaredName() + " is met at " +
                        retTestObj.dStartCapTime.ToString("#0.###") + "sec", -1);
                }

                double dMinVoltage_DEBUG = 0;
                double dMaxVoltage_DEBUG = 0;

                // The call returns the average and, through the out parameters, the minimum and
                // maximum over the window. voltType then picks which of the three is compared.
                double averageValue = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)lsadcChannel, dStartTime_sec, dTimeInterval_sec, out dMinVoltage_DEBUG, out dMaxVoltage_DEBUG, true);

                if (voltType == Functional_Volt_Validation.MIN)
                    averageValue = dMinVoltage_DEBUG;
                else if (voltType == Functional_Volt_Validation.MAX)
                    averageValue = dMaxVoltage_DEBUG;

                // The assignment goes through the property, so a dMinVolt of 0 becomes a -0.1
                // lower bound.
                MinVoltValidation = dMinVolt;
                if (averageValue < 0.0)
                    averageValue = 0;

                // Both bounds are inclusive. A NaN value fails both comparisons and so takes the
                // else branch.
                if (averageValue >= MinVoltValidation &&
                    averageValue <= dmaxVolt)
                {
                    retTestObj.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    // A tester-side value out of range marks the capture Incomplete instead of
                    // failing the DUT.
                    if (IsTester)
                        retTestObj.UpdateTestResult(TestResult.Incomplete);
                    else
                        retTestObj.UpdateTestResult(TestResult.Fail);

                    // NaN is replaced by 0 only so that the description below prints a number.
                    if (Double.IsNaN(averageValue))
                        averageValue = 0;
                }
                String UnitStr = "V";

                System.Collections.Generic.List<AppFrameWork.LSADC_Channel> lstCurrentVoltageChannels = new System.Collections.Generic.List<AppFrameWork.LSADC_Channel>();
                lstCurrentVoltageChannels.Add(AppFrameWork.LSADC_Channel.Vconn);
                lstCurrentVoltageChannels.Add(AppFrameWork.LSADC_Channel.CC1);
                lstCurrentVoltageChannels.Add(AppFrameWork.LSADC_Channel.CC2);
                lstCurrentVoltageChannels.Add(AppFrameWork.LSADC_Channel.TestLoad);
                lstCurrentVoltageChannels.Add(AppFrameWork.LSADC_Channel.CC1);
                lstCurrentVoltageChannels.Add(AppFrameWork.LSADC_Channel.DM);

                // Channels in this list are reported in amps and all others in volts; the unit
                // only changes the text, not the comparison.
                if (lstCurrentVoltageChannels.Contains(lsadcChannel))
                    UnitStr = "A";

                string strTestDesc = "Expected range in " + lsadcChannel.DeclaredName() + " : Min = " + dMinVolt.ToString("#0.###") + UnitStr +
                            " and Max = " + dmaxVolt.ToString("#0.###") + UnitStr + ", obtained value is " + averageValue.ToString("#0.###") + UnitStr;

                retTestObj.UpdateTestDesc(strTestDesc);

                String dTestDesc = "Validation time limit start time: " + dStartTime_sec.ToString("#0.###") + "s to stop time: " +
                (dStartTime_sec + dTimeInterval_sec).ToString("#0.###") + "s";

                retTestObj.UpdateTestDesc(dTestDesc);
                // These are overwritten with the final, possibly shifted window, so the capture
                // times always match the window that was validated.
                retTestObj.dStartCapTime = dStartTime_sec;
                retTestObj.dStopCapTime = (dStartTime_sec + dTimeInterval_sec);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return retTestObj;
        }

        /// <summary>
        /// Returns true only if a SOP Source Capabilities message is found from the start of the
        /// CC-line capture. That message is passed out, and Is3A_PDOFound reports whether any of
        /// its PDOs offers more than 3 A.
        /// </summary>
        public bool CheckPDOMaxCurrent(out bool Is3A_PDOFound, out PDMessage msgSourceCap)
        {
            bool bResult = false;
            msgSourceCap = null;
            Is3A_PDOFound = false;
            try
            {

                ValidateMsgSeq validateseq = new ValidateMsgSeq(MsgType.SourceCap, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PDO_Discovery);
                PDMessage pdSrcCap = m_ObjCommonConfi.objHelper.GetPDMsgFromList(m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg, validateseq, 0);

                //check source capability is present.
                if (pdSrcCap != null)
                {
                    msgSourceCap = pdSrcCap;
                    bResult = true;
                    // Max current is in 10 mA units, so the limit 300 is 3 A and the test is
                    // strictly greater. For example, 500 (5 A) matches but 300 does not. A value
                    // of 0xFFFFFFFF is excluded.
                    PDOData objSourceCapFor3_0_Curr = pdSrcCap.PdoList.Find(x => x.GetPDOElement(PDOEnum.MaxCurr_10mAUnits).ParamValue > 300
                     && x.GetPDOElement(PDOEnum.MaxCurr_10mAUnits).ParamValue != 0xFFFFFFFF);   //(3A-300ma and 5A-500ma)

                    if (objSourceCapFor3_0_Curr != null)
                    {
                        Is3A_PDOFound = true;
                    }
                }

            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        /// <summary>
        /// Validates a tester-initiated VCONN swap and the DUT's Accept and PS_RDY replies, with
        /// optional VCONN timing and level checks. It returns the protocol index reached, which is
        /// unchanged when no request is found after iPrevInd.
        /// </summary>
        public int Validate_VConn_Swap_Seq(ref PDTestResult objTestResult, int iPrevInd, bool bIsPeerRespExp, bool bValidateTimingParam = false, bool bIsVConnOFF = false, bool isUSBDataVconn = false) /*bValidateTimingParam && bIsVConnOFF*/
        {
            try
            {
                Status? PdSupportsByPort1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Support_by_Port1);
                // Unlike the Discover ID check, a missing PD-support entry defaults to NA, but
                // only an explicit No skips in either case.
                if (PdSupportsByPort1 == null)
                    PdSupportsByPort1 = Status.NA;

                if (PdSupportsByPort1 == Status.No)
                {
                    //Update result as skip as No PD support flag is no.
                    objTestResult.UpdateTestResult(TestResult.Skip);
                    objTestResult.UpdateTestDesc("PUT does not support PD", -1);
                }
                else
                {
                    List<PDMessage> PDMessageList = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                    int index = 0;
                    bool bIsAssertionValidated = false;
                    string strTestDesc = "Vconn swap index: ";

                    //Run till end of the capture
                    while (iPrevInd < (PDMessageList.Count))
                    {
                        //Retry mechanism is put in place when "Wait" is received
                        if (index > 10)
                            break;

                        //Check if tester is requesting for Vconn Swap
                        ValidateMsgSeq validateSeq = new ValidateMsgSeq(MsgType.VCONN_Swap,
                            true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PDO_Discovery);
                        // Each pass searches from iPrevInd, so after a Wait the next search starts
                        // beyond the previous reply.
                        PDMessage objInitVconnSwaptMsg = m_ObjCommonConfi.objHelper.GetPDMsgFromList(PDMessageList, validateSeq, iPrevInd);

                        if (objInitVconnSwaptMsg != null)
                        {
                            // Counts swap requests found. The loop stops once more than 10 have
                            // been seen, and the count sets the final Incomplete or Fail outcome.
                            index++;
                            iPrevInd = objInitVconnSwaptMsg.ActualGlobalIndex;
                            strTestDesc += $"{iPrevInd}, ";
                            //Get the required packet
                            objTestResult.MapPacketDetails(objInitVconnSwaptMsg);

                            //Check if DUT responds
                            int Index;
                            PDMessage objVconnSwaptRespMsg = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(PDMessageList,
                                objInitVconnSwaptMsg.MsgInd + 1, validateSeq, out Index, true);

                            if (objVconnSwaptRespMsg != null)
                            {
                                iPrevInd = objVconnSwaptRespMsg.ActualGlobalIndex;
                                if (objVconnSwaptRespMsg.msgType == MsgType.ACCEPT)
                                {
                                    PDMessage ExpectedSinkRdyMsg = objVconnSwaptRespMsg;  //Pass the accept msg

                                    validateSeq = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PDO_Discovery);

                                    // Looks for the PS_RDY that follows the Accept. The result is
                                    // used only if its type really is PS_RDY.
                                    PDMessage objPeerpweReadyMsg = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(PDMessageList,
                                    objVconnSwaptRespMsg.MsgInd + 1, validateSeq, out Index, bIsPeerRespExp, true);

                                    if (objPeerpweReadyMsg != null && objPeerpweReadyMsg.msgType == MsgType.PSRdy)
                                    {
                                        bIsAssertionValidated = true;
                                        iPrevInd = objPeerpweReadyMsg.MsgInd;

                                        AppFrameWork.LSADC_Channel SinkTestObjVconn = GetVconn_or_ActiveCC_Line(false);
                                        PDTestResult SinkTestObj = new PDTestResult(TestValidationPriority.Priority1);
                                        SinkTestObj.TestName = "";

                                        if (!isUSBDataVconn)
                                        {
                                            if (bValidateTimingParam && bIsVConnOFF)
                                            {
                                                // VCONN-off check: from PS_RDY for tVCONNOFF_Max
                                                // (converted from ms to s), the average must lie
                                                // between 0 V and VConn_Min_V, meaning VCONN has
                                                // dropped below its operating minimum.
                                                ValidateLSADCVoltage(ref SinkTestObj, SinkTestObjVconn, objPeerpweReadyMsg.dStartTime, PDSpecLimits.tVCONNOFF_Max / 1000.0, 0, PDSpecLimits.VConn_Min_V, false, Functional_Volt_Validation.AVG);
                                                objTestResult.UpdateTestResult(SinkTestObj.TestResult);
                                                objTestResult.UpdateTestDesc(SinkTestObj.TestDesc);
                                            }
                                            else if (bValidateTimingParam && !bIsVConnOFF)
                                            {
                                                // Time from the Accept to PS_RDY, in seconds. It
                                                // must not exceed tVCONNSourceOn (converted from
                                                // ms), and if it is within the limit it becomes the
                                                // length of the window in which VCONN is checked
                                                // against its operating range.
                                                double dPSRdyandVDMAckSpecTime = objPeerpweReadyMsg.dStartTime - ExpectedSinkRdyMsg.dStartTime;
                                                if (dPSRdyandVDMAckSpecTime > PDSpecLimits.tVCONNSourceOn / 1000.0)
                                                {
                                                    objTestResult.UpdateTestResult(TestResult.Fail);
                                                    objTestResult.UpdateTestDesc($"PUT failed to send {MsgType.PSRdy.DeclaredName()} within {PDSpecLimits.tVCONNSourceOn}ms at protocol index {objPeerpweReadyMsg.ActualGlobalIndex}");
                                                }
                                                else
                                                {
                                                    ValidateLSADCVoltage(ref SinkTestObj, SinkTestObjVconn, ExpectedSinkRdyMsg.dStartTime, dPSRdyandVDMAckSpecTime, PDSpecLimits.VConn_Min_V, PDSpecLimits.VConn_Max_V, false, Functional_Volt_Validation.AVG);

                                                    objTestResult.UpdateTestResult(SinkTestObj.TestResult);
                                                    objTestResult.UpdateTestDesc(SinkTestObj.TestDesc);
                                                }
                                            }
                                            else
                                            {
                                                objTestResult.UpdateTestResult(TestResult.Pass);
                                            }
                                        }
                                        else
                                        {
                                            //DP /DM validation with criteria
                                            double dSpecTime = objPeerpweReadyMsg.dStartTime - objInitVconnSwaptMsg.dStopTime;
                                            ValidateLSADCVoltage(ref SinkTestObj, SinkTestObjVconn, objInitVconnSwaptMsg.dStartTime, dSpecTime, PDSpecLimits.VConn_Min_V, PDSpecLimits.VConn_Max_V, false, Functional_Volt_Validation.AVG);
                                            objTestResult.UpdateTestResult(SinkTestObj.TestResult);
                                            objTestResult.UpdateTestDesc(SinkTestObj.TestDesc);
                                        }
                                    }
                                    else
                                    {
                                        objTestResult.UpdateTestResult(TestResult.Incomplete);
                                        objTestResult.UpdateTestDesc("Incomplete capture");
                                    }
                                }
                                else // Wait, Not supported or Reject cases for DUT
                                {
                                    // A Wait reply moves past the reply and sends the tester's
                                    // retry through the loop again. Any other non-Accept reply is
                                    // a Fail.
                                    if (objVconnSwaptRespMsg.msgType == MsgType.WAIT)
                                    {
                                        iPrevInd++;
                                        continue;
                                    }

                                    objTestResult.UpdateTestResult(TestResult.Fail);
                                    objTestResult.UpdateTestDesc("PUT responded with " + objVconnSwaptRespMsg.msgType.DeclaredName() + " for VConn swap");
                                }
                            }
                            else
                            {
                                objTestResult.UpdateTestResult(TestResult.Fail);
                                objTestResult.UpdateTestDesc("PUT didn't respond for VConn swap");
                                break;
                            }
                        }
                        else // Tester is not initiating VConn swap
                        {
                            objTestResult.UpdateTestResult(TestResult.Incomplete);
                            objTestResult.UpdateTestDesc("Tester failed to initiate VConn swap");
                            break;
                        }
                        // Every path except Wait ends after one pass, so the loop repeats only for
                        // retries after a Wait.
                        break;
                    }
                    if (bIsAssertionValidated == false)
                    {
                        // If PS_RDY was never validated, fewer than 10 requests gives Incomplete
                        // with a retry count one less than the requests seen. Otherwise the
                        // outcome is Fail.
                        if (index < 10)
                        {
                            objTestResult.UpdateTestResult(TestResult.Incomplete);
                            objTestResult.TestDesc = $"Tester retry count for Vconn swap: {index - 1}";
                        }
                        else
                        {
                            //Updated when PUT support is no and tester has retrie for 10 times.
                            objTestResult.UpdateTestResult(TestResult.Fail);
                            objTestResult.TestDesc = "DUT failed to respod with PS_Rdy for Vconn swap";
                        }
                    }
                    // Appends the global indices of all swap requests seen, in order, for example
                    // "Vconn swap index: 12, 30, ".
                    objTestResult.UpdateTestDesc(strTestDesc);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this one writes the exception straight to the host's
                // debug logger with the method name.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.cmdException, "FunctionalHelper->() Validate_VConn_Swap_Seq" + ex?.ToString());
            }
            return iPrevInd;
        }

        /// <summary>
        /// This method has the logic to validate the parameters involved in a protocol and also voltage details
        /// </summary>
        /// <param name="lstAssertionPktStr">has the list of all parameters to be validated with their corresponding global index in a capture</param>
        /// <param name="bUpdateTestResult">flag to update the test result or not. For some test cases multiple validations are done so this 
        /// flag is given in order not to update the test result in main window
        /// </param>
        public void VerifyTestCase(PDTestResult objTestResult, List<ValidationParameters> lstAssertionPktStr, bool bUpdateTestResult = true, int iStartIndex = 0, int iGlobalSpIndex = 0)
        {
            try
            {
                //Add log
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.cmdPD, $"Start of {objTestResult.TestName} protocol validation.");
                // The start index must be resolved before mapping, because the tester and DUT
                // packet searches begin from it.
                iStartIndex = UpdateTestCaseStartIndexStatus(objTestResult, iStartIndex);
                Validate_ProtocolParameters(lstAssertionPktStr, iStartIndex, iGlobalSpIndex);
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.cmdPD, $"End of {objTestResult.TestName} protocol validation.");

                //Add log
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.cmdPD, $"Start of {objTestResult.TestName} voltage validation.");
                // Runs after protocol mapping, since it works on the parameters that mapping has
                // filled in.
                Validate_VoltageParameters(lstAssertionPktStr);
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.cmdPD, $"End of {objTestResult.TestName} voltage validation.");

                UpdateTestResult(objTestResult, lstAssertionPktStr, bUpdateTestResult);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// A nonzero iStartIndex is returned unchanged. For 0, the whole port A capture is searched
        /// for a start message matching the given types, and that message's global index is
        /// returned, or 0 if none is found. A null objTestResult just queries the index without
        /// marking the result.
        /// </summary>
        public int UpdateTestCaseStartIndexStatus(PDTestResult objTestResult, int iStartIndex)
        {
            try
            {
                if (iStartIndex == 0)
                {
                    bool validationSuccess = false;

                    PDMessage objAttachedMsg = Get_AssertionMsg_InParticularIndex(0, m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count - 1,
                        ref validationSuccess, MsgTypeSec.TbTAtt, MsgType.Reset, MsgTypeSec.PDO_Discovery, MsgTypeSec.PDO_Discovery);


                    if (objAttachedMsg != null)
                    {
                        iStartIndex = objAttachedMsg.ActualGlobalIndex;
                    }
                    else
                    {
                        //Check if objTestResult is null because we dont want to register the following log 
                        //when only the value of iStartIndex is requested
                        if (objTestResult != null)
                        {
                            objTestResult.UpdateTestResult(TestResult.Incomplete);
                            objTestResult.UpdateTestDesc($"Test case start is not indicated");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return iStartIndex;
        }

        /// <summary>
        /// Order matters: packets are mapped to tester then DUT messages before the time
        /// differences between them are checked, and the Rp/Rd disabled checks use the mapped
        /// messages.
        /// </summary>
        public void Validate_ProtocolParameters(List<ValidationParameters> lstValidationParameters, int iStartIndex = 0, int iGlobalSpIndex = 0)
        {
            try
            {

                MapAssertionPackets_Tester(lstValidationParameters, iStartIndex, iGlobalSpIndex);

                MapAssertionPackets_DUT(lstValidationParameters, iStartIndex, iGlobalSpIndex);

                ValidateTimeDiff(lstValidationParameters);

                if (lstValidationParameters.Count > 0)
                {
                    // Locates the first and the last parameters marked Disabled_NA. When there is
                    // only one, the two indices are equal and it is processed once.
                    int paramDisable = lstValidationParameters.FindIndex(x => x.m_ProtocolParam.m_FSMPresent == MsgTypeSec.Disabled_NA);
                    int paramDisableLst = lstValidationParameters.FindLastIndex(x => x.m_ProtocolParam.m_FSMPresent == MsgTypeSec.Disabled_NA);

                    UpdateRpRd_Dis_TestResult(lstValidationParameters, paramDisable);

                    if (paramDisable != paramDisableLst)
                        UpdateRpRd_Dis_TestResult(lstValidationParameters, paramDisableLst);
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Acts only when the disabled-state parameter has a mapped message and is directly
        /// followed by an Rp 3.0 A or Rp 1.5 A parameter whose secondary type is not TbT_NA. It
        /// then checks the disabled state against that following parameter's timing and writes the
        /// outcome to its result.
        /// </summary>
        private void UpdateRpRd_Dis_TestResult(List<ValidationParameters> lstValidationParameters, int paramDisable)
        {
            try
            {
                if (paramDisable != -1)
                {
                    ValidationParameters objParameterDisable = lstValidationParameters[paramDisable];
                    if (objParameterDisable.validatedMsg != null)
                    {
                        if (paramDisable + 1 < lstValidationParameters.Count)
                        {
                            ValidationParameters objPesponseParameter = lstValidationParameters[paramDisable + 1];
                            if ((objPesponseParameter.m_ProtocolParam.m_msgType == MsgType.RP0_3V || objPesponseParameter.m_ProtocolParam.m_msgType == MsgType.RP1_5) &&
                                   objPesponseParameter.m_ProtocolParam.m_SecMsgType != MsgTypeSec.TbT_NA)
                            {
                                //Initialize 1sec wait
                                double iWaitTimeSec = 1;

                                //Set time depending on response validation timing parameter.
                                if (objPesponseParameter.m_ProtocolParam.m_dTime_max_ms != -1)
                                {
                                    // The wait defaults to 1 s. A configured maximum replaces it
                                    // after conversion, so 500 ms gives 0.5 s.
                                    iWaitTimeSec = objPesponseParameter.m_ProtocolParam.m_dTime_max_ms / 1000.0;
                                }
                                bool bRp300 = false;
                                if (objPesponseParameter.m_ProtocolParam.m_msgType == MsgType.RP0_3V)
                                    bRp300 = true;

                                // -1 means no minimum time; only a positive configured minimum is
                                // converted from ms to seconds.
                                double MinValInSec = -1;
                                if (objPesponseParameter.m_ProtocolParam.m_dTime_Min_ms > 0)
                                    MinValInSec = objPesponseParameter.m_ProtocolParam.m_dTime_Min_ms / 1000.0;
                                ValidateRp_Rd_DisabledState(objParameterDisable.validatedMsg, iWaitTimeSec, bRp300, objPesponseParameter.objTestResult, MinValInSec);
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion
        #endregion
    }
}
