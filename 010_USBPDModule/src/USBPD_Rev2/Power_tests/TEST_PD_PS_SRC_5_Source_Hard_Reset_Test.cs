/*
 * Grades a captured USB PD trace for a source Hard Reset test, once for each supported PD mode.
 * For each mode it finds that iteration's message and AMS window. The marker just before the
 * window decides which of two scenarios ran. Both scenarios locate the Hard Reset and take a
 * valid-voltage window from the PDO the tester requested. They then run the private VBUS helpers
 * in a fixed order, passing a running vSafeTime from one helper to the next. The Initiator
 * scenario fills checks #1 to #5 and the other fills #6 to #12, and each mode's results go under
 * one child node of the result Validate returns.
 */
#region using 
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TestCaseHelper;
using NorveVo.AMS_validation;
#endregion using 
namespace USB_PDModule.USBPD_Rev2.Power_tests
{
    /// <summary>
    /// Grades one captured run per supported PD mode. The constructor prepares the helpers and VBUS
    /// sensing, and Validate builds the result tree.
    /// </summary>
    class TEST_PD_PS_SRC_5_Source_Hard_Reset_Test : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Gives the vSrcNew minimum and maximum voltages that bound the valid VBUS range once a
        /// PDO is chosen. The constructor builds it from the config and PD2 helpers of the base
        /// class.
        /// </summary>
        PowerHelper objPowerHelper = null;
        /// <summary>
        /// Runs after the base constructor, so the base helpers are available to PowerHelper. It
        /// fixes the mode to PD3, copies the firmware implementation flag from the host and enables
        /// VBUS sensing for power test cases.
        /// </summary>
        public TEST_PD_PS_SRC_5_Source_Hard_Reset_Test(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil,
            PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3;
            objPowerHelper = new PowerHelper(m_ObjConfHelp, m_ObjPD2Helper);
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
            ModuleHelper.EnableVbusSenseForPowerTestCases();
        }
        /// <summary>
        /// This test builds no message group after PDC, so the method only reports success. It
        /// returns false only if an exception is logged.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool isSuccess = false;            
            try
            {              
                isSuccess = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isSuccess;
        }
        /// <summary>
        /// Adds nothing to the base configuration, and an exception is logged and reported as
        /// false.
        /// </summary>
        public override bool Configure()
        {
            bool isSuccess = false;
            try
            {                
                isSuccess = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isSuccess;
        }
        /// <summary>
        /// Runs the base validation first and then the per-mode checks. Exceptions are logged
        /// rather than rethrown, so the caller always gets the root result, possibly with fewer
        /// mode entries.
        /// </summary>
        public override PDTestResult Validate()
        {
            // Root result; each processed mode adds one child node to it.
            PDTestResult baseTestResult = new PDTestResult("TEST_PD_PS_SRC_5_Source_Hard_Reset_Test validation", "");
            try
            {
                base.Validate();
                ValidationChanges_FirmwareConfig(baseTestResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return baseTestResult;
        }
        /// <summary>
        /// Each loop pass handles one mode independently and ends by adding that mode's node to
        /// baseTestResult. The catch sits outside the loop, so an exception in one mode stops all
        /// later modes, while modes already added stay in the result.
        /// </summary>
        public void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                #region foreach MODe
                // The mode dictionary becomes a list so that j is both the position here and the
                // iteration index given to the index lookups below.
                List<KeyValuePair<int, PDModeDetails>> lModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int j = 0; j < lModes.Count; j++)
                {
                    PDTestResult tstResPD = null;                    
                    PDTestResult tstResCheck1 = null, 
                        tstResCheck2 = null, tstResCheck3 = null, tstResCheck4 = null, tstResCheck5 = null, 
                        tstResCheck7 = null, tstResCheck8 = null, tstResCheck9 = null,tstResCheck10 = null, tstResCheck11 = null, tstResCheck12 = null, tstResCheck13 = null;
                    // The AMS list and the raw message list both come from the port A streamer.
                    // Message indices read from AMS elements are later checked against
                    // totalMsgList.Count.
                    List<AtomicMessageSequence> lstAms = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int amsiStSpInd = -1, amsiEdSpInd = -1;
                    // Returns iteration j's span in the AMS list. The same two values later bound
                    // the GetDesiredAMS search.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(j, out amsiStSpInd, out amsiEdSpInd,
                        lstAms);
                    int iStSpInd, iEdSpInd;
                    // Returns iteration j's span in the raw message list; together with the AMS
                    // span it defines this iteration's window.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(j, out iStSpInd, 
                        out iEdSpInd, totalMsgList);
                    // Bundles both windows so FindAMSForCheckID searches only inside this
                    // iteration.
                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(totalMsgList,
                       iStSpInd, iEdSpInd, lstAms, amsiStSpInd, amsiEdSpInd);
                    // The Hard Reset marker whose global index is iStMsgList - 1 sits just before
                    // the iteration start. Its description tells which scenario was run in this
                    // iteration.
                    PDMessage msgHardReset = objCurentIterationDetail.msgList.Find(x => x.msgTypeSec == MsgTypeSec.HardReset && 
                    x.ActualGlobalIndex == (objCurentIterationDetail.iStMsgList - 1));
                    // Stays 0 when no marker precedes the iteration, so the branch taken then
                    // depends on the numeric value of OriginType.Initiator.
                    var sensorOption = 0;
                    if (msgHardReset != null)
                    {
                        // The third colon-separated field of the marker description holds the
                        // numeric origin. A description with fewer than three fields, or a field
                        // that is not an integer, throws, and the outer catch then ends the whole
                        // loop.
                        string sensorVal = msgHardReset.MsgDesc.ToString().Split(new char[] { ':' })[2];
                        sensorOption = int.Parse(sensorVal);
                    }

                    // One node per mode, named after that mode's test condition. Only the checks
                    // attached below appear under it.
                    tstResPD = new PDTestResult("PD2 and PD3 Mode", "");
                    tstResPD.TestName = lModes[j].Value.TestConditionName;
                    // Checks #1 to #5 are filled only in the Initiator scenario.
                    tstResCheck1 = new PDTestResult("Check VBUS stays within present valid voltage range", "TEST.PD.PS.SRC.5#1");
                    tstResCheck2 = new PDTestResult("Check VBUS reaches vSafe0V max", "TEST.PD.PS.SRC.5#2");
                    tstResCheck3 = new PDTestResult("Check VBUS rises above vSafe0V max", "TEST.PD.PS.SRC.5#3");
                    tstResCheck4 = new PDTestResult("Check VBUS reaches vSafe5V", "TEST.PD.PS.SRC.5#4");
                    tstResCheck5 = new PDTestResult("Source Capabilities message", "TEST.PD.PS.SRC.5#5");
                    // From here each variable suffix is one above its check ID: tstResCheck7
                    // carries #6, up to tstResCheck13 carrying #12. These seven belong to the
                    // non-Initiator scenario.
                    tstResCheck7 = new PDTestResult("Highest Fixed PDO Contract check", "TEST.PD.PS.SRC.5#6");
                    tstResCheck8 = new PDTestResult("Check VBUS stays within present valid voltage range", "TEST.PD.PS.SRC.5#7");
                    tstResCheck9 = new PDTestResult("Check VBUS reaches vSafe5V max", "TEST.PD.PS.SRC.5#8");
                    tstResCheck10 = new PDTestResult("Check VBUS reaches vSafe0V max", "TEST.PD.PS.SRC.5#9");
                    tstResCheck11 = new PDTestResult("Check VBUS rises above vSafe0V max", "TEST.PD.PS.SRC.5#10");
                    tstResCheck12 = new PDTestResult("Check VBUS reaches vSafe5V", "TEST.PD.PS.SRC.5#11");
                    tstResCheck13 = new PDTestResult("Source Capabilities message", "TEST.PD.PS.SRC.5#12");
                    double vSafeTime = 5;
                    // Only Voltage and Current of this profile are overwritten below, with values
                    // from the PDO the tester requested. Both are then fed to the vSrcNew limit
                    // lookups.
                    PowerProfile objPwrProfile = new PowerProfile(vSafeTime,0.1, true,PowerSupplyType.Default,0,
                        ProgrammablePowerSupplyType.NotDefined,0.0);
                    PDOElement objHighestPDO = null;
                    GetDesiredAMS_Param objAramix;
                    AtomicMessageSequence objAxeELe = null;
                    // count is the check ID passed to FindAMSForCheckID: 1 in the Initiator path,
                    // then 6 and 7 in the other path.
                    int count = 1, iPars = 0, iAMSLeft = 0;
                    AtomicMessageSequence resAms = null;
                    // Running timestamp in seconds shared by the VBUS helpers. Each helper starts
                    // its search window where the previous one left it.
                    double dVSafeTime = 0.0;
                    // Picks the AMS whose first element anchors the Source_Capabilities search.
                    // For a DFP it needs a vendor-defined message and looks for the soft-reset
                    // AMS, passing whether the tester sent that message. Otherwise it looks for
                    // the SrcToSnkToSrc change-request AMS. objAxeELe stays null if nothing
                    // matches.
                    if (ModuleHelper.DUTType == USBPDDeviceType.DFP)
                    {
                        // Searches the whole capture, not only this iteration's window.
                        PDMessage cntVCSRC = totalMsgList.Find(x => x.msgType == MsgType.VendorDef);
                        if (cntVCSRC != null)
                        {
                            objAramix = new GetDesiredAMS_Param(amsiStSpInd, amsiEdSpInd, AMSName.MsgTrn_VCSRCSoftReset,
                                SOP_TYPE.SOP, false, false, false);
                            objAxeELe = m_ObjPD2Helper.GetDesiredAMS(objAramix, cntVCSRC.IsTesterMsg);
                        }
                    }
                    else
                    {
                        objAramix = new GetDesiredAMS_Param(amsiStSpInd, amsiEdSpInd, AMSName.SrcToSnkToSrc_ChangeReq,
                                SOP_TYPE.SOP, false, false, false);
                        objAxeELe = m_ObjPD2Helper.GetDesiredAMS(objAramix, false);
                    }
                    // Initiator scenario: the chain is check 1's Hard Reset AMS, then the VBUS
                    // drop, the stay-low, the rise, vSafe5V and finally the first
                    // Source_Capabilities.
                    if (sensorOption == (int)OriginType.Initiator)
                    {
                        count = 1;
                        iPars = 0;
                        iAMSLeft = 0;
                        resAms = null;
                        dVSafeTime = 0.0;                        
                        if (objAxeELe != null)
                        {
                            // Position of the anchor AMS's first message. Outside the list the
                            // mode node fails, and checks #1 to #5 are still attached with their
                            // initial results.
                            int stMsgIndexHR = objAxeELe.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            if (stMsgIndexHR < 0 || stMsgIndexHR >= totalMsgList.Count)
                            {
                                tstResPD.UpdateTestResult(TestResult.Fail);                                
                            }
                            else
                            {
                            // When the AMS got no response, only check 1 fails; checks 2 to 5 keep
                            // their initial results.
                            if (objAxeELe.SecAMSStat == AMSStatus_Secondary.NoResponse)
                            {
                                tstResCheck1.UpdateTestResult(TestResult.Fail);
                                tstResCheck1.UpdateTestDesc(String.Format("{0} respond with {1} message",
                                    OriginType.Initiator.DeclaredName(), MsgType.Reject.DeclaredName()), -1);
                            }
                            else
                            {
                                // First Source_Capabilities not sent by the tester at or after the
                                // anchor. Its PDO list is indexed by the requested object
                                // position.
                                PDMessage msgGC = totalMsgList.Find(x => x.msgType == MsgType.Source_Capabilities
                                && x.ActualGlobalIndex >= stMsgIndexHR && x.IsTesterMsg == false);
                                if (msgGC != null && msgGC.msgType == MsgType.Source_Capabilities)
                                {
                                    // The second AMS element marks where the Request is expected.
                                    // Only an index outside the list marks the mode Incomplete
                                    // here.
                                    int reqMsgInd = objAxeELe.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    if (reqMsgInd < 0 || reqMsgInd >= totalMsgList.Count)
                                    {
                                        tstResPD.UpdateTestResult(TestResult.Incomplete);                                        
                                    }
                                    else
                                    {
                                        // First tester-sent Request at or after that point. Its
                                        // first PDO entry carries the requested object position.
                                        PDMessage msgReq = totalMsgList.Find(x => x.msgType == MsgType.Request &&
                                        x.IsTesterMsg == true && x.ActualGlobalIndex >= reqMsgInd);
                                        if (msgReq != null && msgReq.msgType == MsgType.Request)
                                        {
                                            objHighestPDO = msgReq.PdoList[0].GetPDOElement(PDOEnum.ObjPos, "");
                                                // If the position is missing or NA, no check is
                                                // updated and #1 to #5 are attached with their
                                                // initial results.
                                                if (objHighestPDO != null && objHighestPDO.PdoType != PDOEnum.NA)
                                            {
                                                // Object positions start at 1 but PdoList starts at
                                                // 0, so ObjPos 2 selects PdoList[1], the second PDO
                                                // of the Source_Capabilities.
                                                int iReqPdoInd = (int)objHighestPDO.ParamValue - 1;
                                                objPwrProfile.Voltage = msgGC.PdoList[iReqPdoInd].GetPDOElement(PDOEnum.VSrcActualVolt, "").DecValue;
                                                objPwrProfile.Current = msgGC.PdoList[iReqPdoInd].GetPDOElement(PDOEnum.OperCurrent, "").DecValue;
                                                // Lower and upper bounds of the valid VBUS range for
                                                // the negotiated voltage.
                                                // VbusValidVltRangeValidation fails if VBUS leaves
                                                // them within tPSHardReset min after the Hard Reset.
                                                double dMinVSafeLimit = objPowerHelper.Find_vSrcNew_Min_Voltage(PowerSupplyType.Default, objPwrProfile.Voltage,
                                                    0.0, objPwrProfile, objPwrProfile.Current);
                                                double dMaxVSafeLimit = objPowerHelper.Find_vSrcNew_Max_Voltage(PowerSupplyType.Default, objPwrProfile.Voltage,
                                                    objPwrProfile.Voltage);
                                                // Looks up the AMS for check 1. Only a HardReset AMS
                                                // lets the VBUS chain run; anything else marks check
                                                // 1 Incomplete and fails 2 to 5.
                                                resAms = m_ObjPD2Helper.FindAMSForCheckID(baseTestResult, count, objCurentIterationDetail,
                                                   out iPars, out iAMSLeft, AMSName.ResponseToException);
                                                if (resAms != null && resAms.m_AMSName == AMSName.HardReset)
                                                {
                                                    int hrMsgInd = resAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                    // Fetches the Hard Reset message by its global
                                                    // index. Its stop time anchors the early VBUS
                                                    // windows.
                                                    PDMessage msgHR = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(hrMsgInd);
                                                    if (msgHR != null && msgHR.msgType == MsgType.HardReset)
                                                    {
                                                        // Order matters because each helper reads the time
                                                        // the previous one left. VSafe0vValidation
                                                        // re-anchors to the Hard Reset stop time and does
                                                        // not read what the range check returned.
                                                        // VSafe0VbusValidation adds tSrcRecover min,
                                                        // VbusRiseValidation moves to the rise, and
                                                        // Vsafe5vValidation moves to VBUS reaching vSafe5V
                                                        // min.
                                                        dVSafeTime = VbusValidVltRangeValidation(tstResCheck1, msgHR, dMinVSafeLimit, dMaxVSafeLimit, dVSafeTime);
                                                        VSafe0vValidation(tstResCheck2, msgHR, ref dVSafeTime);
                                                        // Both the stay-low step and the following rise step
                                                        // write their outcome into check 3.
                                                        VSafe0VbusValidation(tstResCheck3, ref dVSafeTime);
                                                        VbusRiseValidation(tstResCheck3, ref dVSafeTime);
                                                        Vsafe5vValidation(tstResCheck4, ref dVSafeTime);
                                                        // Searches forward from the Hard Reset index for the
                                                        // source's first Source_Capabilities and times it
                                                        // against VBUS reaching vSafe5V.
                                                        SourceCapValidation(totalMsgList, tstResCheck5, hrMsgInd, dVSafeTime);

                                                    }
                                                    else
                                                    {                                                        
                                                            // Without a HardReset message at that index check 1
                                                            // is Incomplete. Checks 2 to 5 fail because they
                                                            // have no time anchor.
                                                            tstResCheck1.UpdateTestResult(TestResult.Incomplete);
                                                            tstResCheck1.UpdateTestDesc(String.Format("{0} initiated HardReset message not found",
                                                            OriginType.Consumer.DeclaredName()), -1);
                                                        tstResCheck2.UpdateTestResult(TestResult.Fail);
                                                        tstResCheck3.UpdateTestResult(TestResult.Fail);
                                                        tstResCheck4.UpdateTestResult(TestResult.Fail);
                                                        tstResCheck5.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                                else
                                                {
                                                        tstResCheck1.UpdateTestResult(TestResult.Incomplete);
                                                    tstResCheck1.UpdateTestDesc("Please check AMS capture and confirm the failure", -1);
                                                    tstResCheck2.UpdateTestResult(TestResult.Fail);
                                                    tstResCheck3.UpdateTestResult(TestResult.Fail);
                                                    tstResCheck4.UpdateTestResult(TestResult.Fail);
                                                    tstResCheck5.UpdateTestResult(TestResult.Fail);
                                                }
                                            }
                                        }
                                        else
                                        {
                                                // Without a tester Request there is no PDO and so no
                                                // voltage window, so every VBUS check fails.
                                                tstResCheck1.UpdateTestResult(TestResult.Incomplete);
                                                tstResCheck1.UpdateTestDesc(String.Format("{0} failed to sent the {1} message",
                                                OriginType.Consumer.DeclaredName(), MsgType.Request.DeclaredName()), -1);                                                
                                            tstResCheck2.UpdateTestResult(TestResult.Fail);
                                            tstResCheck3.UpdateTestResult(TestResult.Fail);
                                            tstResCheck4.UpdateTestResult(TestResult.Fail);
                                            tstResCheck5.UpdateTestResult(TestResult.Fail);
                                        }
                                    }

                                }
                                else
                                {
                                        // No Source_Capabilities from the source after the anchor
                                        // means no PDO can be read, so check 1 and the dependent
                                        // checks fail.
                                        tstResCheck1.UpdateTestResult(TestResult.Fail);
                                        tstResCheck1.UpdateTestDesc(String.Format("{0} failed to sent the {1} message",
                                        OriginType.Initiator.DeclaredName(), MsgType.Source_Capabilities.DeclaredName()), -1);
                                    tstResCheck2.UpdateTestResult(TestResult.Fail);
                                    tstResCheck3.UpdateTestResult(TestResult.Fail);
                                    tstResCheck4.UpdateTestResult(TestResult.Fail);
                                    tstResCheck5.UpdateTestResult(TestResult.Fail);
                                }
                            }
                        }
                            // Attached whenever the anchor AMS exists, including the early-exit
                            // branches above that leave some checks untouched.
                            tstResPD.AddTest(tstResCheck1);
                            tstResPD.AddTest(tstResCheck2);
                            tstResPD.AddTest(tstResCheck3);
                            tstResPD.AddTest(tstResCheck4);
                            tstResPD.AddTest(tstResCheck5);
                        }
                        
                        else
                        {
                            // Without the anchor AMS none of checks #1 to #5 is attached; the mode
                            // node alone carries the failure.
                            tstResPD.UpdateTestResult(TestResult.Fail);
                            tstResPD.UpdateTestDesc("Check AMS capture and conform the failure", -1);
                        }
                    }
                    else
                    {
                        // Non-Initiator scenario: check 6's AMS must be the Request AMS before the
                        // Hard Reset chain for check 7 runs.
                        count = 6;
                        resAms = m_ObjPD2Helper.FindAMSForCheckID(baseTestResult, count, objCurentIterationDetail,
                        out iPars, out iAMSLeft, AMSName.ResponseToException);
                        if (resAms != null && resAms.m_AMSName == AMSName.ChngMsgTrn_SendingRequestGoodCRCNC)
                        {
                            // Unlike the Initiator path, this index is used directly as a position
                            // in totalMsgList.
                            int iMsgIndex = resAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            if (iMsgIndex < 0 || iMsgIndex >= totalMsgList.Count)
                            {
                                tstResCheck7.UpdateTestResult(TestResult.Fail);                                
                            }
                            else
                            {
                                PDMessage msgReqstBase = totalMsgList[iMsgIndex];
                                if (msgReqstBase != null && msgReqstBase.msgType == MsgType.Request)
                                {
                                    // Check #6 passes on the message type at that position alone.
                                    tstResCheck7.UpdateTestResult(TestResult.Pass);
                                    tstResCheck7.UpdateTestDesc(string.Format("{0} made a request for highest Fixed PDO", OriginType.Consumer.DeclaredName()), -1);
                                    objHighestPDO = msgReqstBase.PdoList[0].GetPDOElement(PDOEnum.ObjPos, "");
                                    if (objHighestPDO != null && objHighestPDO.PdoType != PDOEnum.NA)
                                    {
                                        // Same conversion from a 1-based position as in the
                                        // Initiator path: ObjPos 3 selects PdoList[2].
                                        int iReqPdoInd = (int)objHighestPDO.ParamValue - 1;
                                        // If the anchor AMS is null, or the position above was
                                        // missing or NA, no later check is updated and #7 to #12
                                        // are attached with their initial results.
                                        if (objAxeELe != null)
                                        {
                                            int iSrcMsgInd = objAxeELe.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                            if (iSrcMsgInd < 0 || iSrcMsgInd >= totalMsgList.Count)
                                            {
                                                tstResCheck7.UpdateTestResult(TestResult.Fail);                                                
                                            }
                                            else
                                            {
                                            // Source_Capabilities not sent by the tester, at or
                                            // after the anchor. The Request's position indexes its
                                            // PDO list.
                                            PDMessage msgGC = totalMsgList.Find(x => x.msgType == MsgType.Source_Capabilities
                                            && x.ActualGlobalIndex >= iSrcMsgInd && x.IsTesterMsg == false);
                                            if (msgGC != null && msgGC.msgType == MsgType.Source_Capabilities)
                                            {
                                                objPwrProfile.Voltage = msgGC.PdoList[iReqPdoInd].GetPDOElement(PDOEnum.VSrcActualVolt, "").DecValue;
                                                objPwrProfile.Current = msgGC.PdoList[iReqPdoInd].GetPDOElement(PDOEnum.OperCurrent, "").DecValue;
                                                double dMinVSafeLimit = objPowerHelper.Find_vSrcNew_Min_Voltage(PowerSupplyType.Default, objPwrProfile.Voltage,
                                                    0.0, objPwrProfile, objPwrProfile.Current);
                                                double dMaxVSafeLimit = objPowerHelper.Find_vSrcNew_Max_Voltage(PowerSupplyType.Default, objPwrProfile.Voltage,
                                                    objPwrProfile.Voltage);
                                                // Check 7's AMS must be a HardReset AMS for the VBUS
                                                // chain to run.
                                                count = 7;
                                                resAms = m_ObjPD2Helper.FindAMSForCheckID(baseTestResult, count, objCurentIterationDetail,
                                                out iPars, out iAMSLeft, AMSName.ResponseToException);
                                                if (resAms != null && resAms.m_AMSName == AMSName.HardReset)
                                                {
                                                    int hrMsgInd = resAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                    PDMessage msgHR = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(hrMsgInd);
                                                    if (msgHR != null && msgHR.msgType == MsgType.HardReset)
                                                    {                   
                                                            // Same chain as the Initiator path with
                                                            // Vsafe5VMaxValidation added. VSafe0vValidation
                                                            // re-anchors to the Hard Reset stop time, so the
                                                            // time Vsafe5VMaxValidation sets does not reach the
                                                            // later steps.
                                                            dVSafeTime = VbusValidVltRangeValidation(tstResCheck8, msgHR, dMinVSafeLimit, dMaxVSafeLimit, dVSafeTime);
                                                        Vsafe5VMaxValidation(tstResCheck9, ref dVSafeTime, msgHR);                                                        
                                                        VSafe0vValidation(tstResCheck10, msgHR, ref dVSafeTime);
                                                        VSafe0VbusValidation(tstResCheck11, ref dVSafeTime);
                                                        VbusRiseValidation(tstResCheck11, ref dVSafeTime);
                                                        Vsafe5vValidation(tstResCheck12, ref dVSafeTime);
                                                        SourceCapValidation(totalMsgList, tstResCheck13, hrMsgInd, dVSafeTime);

                                                    }
                                                    else
                                                    {                                                            
                                                            // No HardReset message at the AMS index leaves the
                                                            // VBUS checks without an anchor, so check 8 is
                                                            // Incomplete and the rest fail.
                                                            tstResCheck8.UpdateTestResult(TestResult.Incomplete);
                                                            tstResCheck8.UpdateTestDesc("Tester initiated HardReset message not found", -1);
                                                        tstResCheck9.UpdateTestResult(TestResult.Fail);
                                                        tstResCheck10.UpdateTestResult(TestResult.Fail);
                                                        tstResCheck11.UpdateTestResult(TestResult.Fail);
                                                        tstResCheck12.UpdateTestResult(TestResult.Fail);
                                                        tstResCheck13.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                                else
                                                {                                                        
                                                        tstResCheck8.UpdateTestResult(TestResult.Incomplete);
                                                        tstResCheck8.UpdateTestDesc("Please check AMS sequence and confirm the failure", -1);
                                                    tstResCheck9.UpdateTestResult(TestResult.Fail);
                                                    tstResCheck10.UpdateTestResult(TestResult.Fail);
                                                    tstResCheck11.UpdateTestResult(TestResult.Fail);
                                                    tstResCheck12.UpdateTestResult(TestResult.Fail);
                                                    tstResCheck13.UpdateTestResult(TestResult.Fail);
                                                }
                                            }
                                            else
                                            {
                                                    // No source-sent Source_Capabilities after the
                                                    // anchor means no voltage window, so the whole chain
                                                    // fails.
                                                    tstResCheck8.UpdateTestResult(TestResult.Fail);
                                                    tstResCheck8.UpdateTestDesc(String.Format("{0} failed to sent the {1} message",
                                                    OriginType.Initiator.DeclaredName(), MsgType.Source_Capabilities.DeclaredName()), -1);
                                                tstResCheck9.UpdateTestResult(TestResult.Fail);
                                                tstResCheck10.UpdateTestResult(TestResult.Fail);
                                                tstResCheck11.UpdateTestResult(TestResult.Fail);
                                                tstResCheck12.UpdateTestResult(TestResult.Fail);
                                                tstResCheck13.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                    }
                                    }
                                }
                                
                            }
                        }
                        else
                        {
                            // When check 6's AMS is not the Request AMS, check #6 is Incomplete
                            // and #7 to #12 fail without any VBUS sampling.
                            tstResCheck7.UpdateTestResult(TestResult.Incomplete);
                            tstResCheck7.UpdateTestDesc("Please check AMS capture and confirm the failure", -1);
                            tstResCheck8.UpdateTestResult(TestResult.Fail);
                            tstResCheck9.UpdateTestResult(TestResult.Fail);
                            tstResCheck10.UpdateTestResult(TestResult.Fail);
                            tstResCheck11.UpdateTestResult(TestResult.Fail);
                            tstResCheck12.UpdateTestResult(TestResult.Fail);
                            tstResCheck13.UpdateTestResult(TestResult.Fail);
                        }
                        // Attached on every non-Initiator run, whatever branch was taken above.
                        tstResPD.AddTest(tstResCheck7);
                        tstResPD.AddTest(tstResCheck8);
                        tstResPD.AddTest(tstResCheck9);
                        tstResPD.AddTest(tstResCheck10);
                        tstResPD.AddTest(tstResCheck11);
                        tstResPD.AddTest(tstResCheck12);
                        tstResPD.AddTest(tstResCheck13);
                    }

                    // neighbourInd is a neighbouring mode index. It is the next mode, or the previous one
                    // when j is the last mode.
                    int neighbourInd = 0;
                    // With three modes, j = 0 and j = 1 look at the next mode, and j = 2 looks
                    // back at mode 1.
                    if (j + 1 < lModes.Count)
                    {
                        neighbourInd = j + 1;
                    }
                    else
                    {
                        neighbourInd = j - 1;
                    }
                    // The Initiator path never updates check #6, so its result is whatever its
                    // constructor set. When that result is Skip and the neighbouring mode has a
                    // different condition name, #6 to #12 are all marked Pass and attached to this
                    // mode.
                    if (tstResCheck7.TestResult == TestResult.Skip && lModes[neighbourInd].Value.TestConditionName != tstResPD.TestName)
                    {
                        tstResCheck7.UpdateTestDesc("DUT has no highest fixed PDO availablity", -1);
                        tstResCheck7.UpdateTestResult(TestResult.Pass);
                        tstResCheck8.UpdateTestResult(TestResult.Pass);
                        tstResCheck9.UpdateTestResult(TestResult.Pass);
                        tstResCheck10.UpdateTestResult(TestResult.Pass);
                        tstResCheck11.UpdateTestResult(TestResult.Pass);
                        tstResCheck12.UpdateTestResult(TestResult.Pass);
                        tstResCheck13.UpdateTestResult(TestResult.Pass);
                        tstResPD.AddTest(tstResCheck7);
                        tstResPD.AddTest(tstResCheck8);
                        tstResPD.AddTest(tstResCheck9);
                        tstResPD.AddTest(tstResCheck10);
                        tstResPD.AddTest(tstResCheck11);
                        tstResPD.AddTest(tstResCheck12);
                        tstResPD.AddTest(tstResCheck13);
                    }
                    // The mode node joins the root whatever its outcome.
                    baseTestResult.AddTest(tstResPD);
                }
                #endregion foreach MODe
            }
            catch (Exception ex)
            {
                // Logging here ends the loop; modes already added to baseTestResult remain.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Does not read the incoming vSafeTime. It searches a tSafe5V max window that starts at
        /// the Hard Reset stop time plus tPSHardReset max, looking for VBUS at vSafe5V max. On
        /// success the crossing time becomes vSafeTime and the check passes. On failure vSafeTime
        /// keeps the value passed in.
        /// </summary>
        private void Vsafe5VMaxValidation(PDTestResult objCheck8, ref double vSafeTime, PDMessage msgHR)
        {
            try
            {
                // A positive tick count means the crossing was found, and GetTimeForTicks turns it
                // into seconds. A result of zero or below is treated as not found.
                long iSafe5VCntMax = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3,
                    (msgHR.dStopTime + PDSpecLimits.tPSHardResetMax), PDSpecLimits.tSafe5V_Max, PDSpecLimits.vSafe5V_Max, false);
                if (iSafe5VCntMax > 0)
                {
                    vSafeTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iSafe5VCntMax);
                    objCheck8.UpdateTestResult(TestResult.Pass);
                    objCheck8.UpdateTestDesc(string.Format("VBUS reaches vSafe5V max within tSafe5v max of tPSHardReset max.Measured volt at {0}", vSafeTime), -1);
                }
                else
                {
                    objCheck8.UpdateTestDesc("VBUS failed to reache vSafe5V max within tSafe5v max of tPSHardReset max.}", -1);
                    objCheck8.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Averages VBUS over tSrcRecover min starting at vSafeTime, the moment VBUS reached
        /// vSafe0V max. The check passes when the average lies between vSafe0VMinWithOffset,
        /// inclusive, and vSafe0VMaxWithOffset, exclusive.
        /// </summary>
        private void VSafe0VbusValidation(PDTestResult objCheck3, ref double vSafeTime)
        {
            try
            {
                double dAvgMaxValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(3,
                                (vSafeTime), PDSpecLimits.tSrcRecover_SPR_Min_InSec, true);
                if (dAvgMaxValue >= PDSpecLimits.vSafe0VMinWithOffset && dAvgMaxValue < PDSpecLimits.vSafe0VMaxWithOffset)
                {
                    objCheck3.UpdateTestResult(TestResult.Pass);
                    objCheck3.UpdateTestDesc(string.Format("VBUS staying below {0} V for duration tSrcRecover min",
                    PDSpecLimits.vSafe0V_Max), -1);
                }
                else
                {
                    objCheck3.UpdateTestResult(TestResult.Fail);
                    objCheck3.UpdateTestDesc(string.Format("VBUS failed to stay below {0} V for duration tSrcRecover min",
                    PDSpecLimits.vSafe0V_Max), -1);
                }
                // Advances in both outcomes, so VbusRiseValidation starts at the earliest allowed
                // rise. For example, 1.200 s becomes 1.200 s plus tSrcRecover min. An exception in
                // GetAverageValue skips this and leaves vSafeTime unchanged.
                vSafeTime = vSafeTime + PDSpecLimits.tSrcRecover_SPR_Min_InSec;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Searches a window of tSrcRecover max minus tSrcRecover min, starting at vSafeTime, for
        /// VBUS above vSafe0V max plus 0.2 V. Because the previous step already added tSrcRecover
        /// min, the window covers min to max after VBUS dropped.
        /// </summary>
        private void VbusRiseValidation(PDTestResult objCheck3, ref double vSafeTime)
        {
            try
            {
                double dDiff = PDSpecLimits.tSrcRecover_SPR_Max_InSec - PDSpecLimits.tSrcRecover_SPR_Min_InSec;
                long iPowerOn = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3,
                    (vSafeTime), dDiff, PDSpecLimits.vSafe0V_Max + 0.2, true);
                if (iPowerOn > 0)
                {
                    double dPwrTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iPowerOn);
                    // Example: vSafeTime 1.000 s and a rise found at 1.300 s give dPwrDiff 0.300
                    // s. The check passes if that is within dDiff, and the description reports
                    // tSrcRecover min plus 0.300 s. A dPwrDiff of 0 fails.
                    double dPwrDiff = dPwrTime - vSafeTime;                    
                    if (dPwrDiff > 0 && dPwrDiff <= dDiff)
                    {
                        objCheck3.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        objCheck3.UpdateTestResult(TestResult.Fail);
                    }
                    // Moves to the rise time in both outcomes, so Vsafe5vValidation measures
                    // turn-on from the actual rise.
                    vSafeTime = dPwrTime;
                    objCheck3.UpdateTestDesc(string.Format("VBUS rise above vSafe0V max after {0} S. Measured at {1} S", (PDSpecLimits.tSrcRecover_SPR_Min_InSec + dPwrDiff), dPwrTime), -1);
                }
                else
                {
                    // With no rise found, jumps to the end of the window, tSrcRecover max after
                    // the drop, so the next search still has a start point.
                    vSafeTime = vSafeTime + dDiff;
                    objCheck3.UpdateTestResult(TestResult.Fail);
                    objCheck3.UpdateTestDesc("VBUS failed to rise above vSafe0V max after a delay of between tSrcRecover min and tSrcRecover max", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Searches tSrcTurnOn max from vSafeTime for VBUS reaching vSafe5V min and passes only if
        /// the delay is strictly below tSrcTurnOn max. On success vSafeTime becomes the crossing
        /// time and the description prints that absolute timestamp. If nothing is found the check
        /// fails with no description and vSafeTime unchanged.
        /// </summary>
        private void Vsafe5vValidation(PDTestResult objCheck4, ref double vSafeTime)
        {
            try
            {
                long iPowerOn = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3,
                    (vSafeTime), PDSpecLimits.tSrcTurnOn_Max_InSec, PDSpecLimits.vSafe5V_Min, true);
                if (iPowerOn > 0)
                {
                    double dPwrTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iPowerOn);
                    double dPwrDiff = dPwrTime - vSafeTime;
                    if (dPwrDiff < PDSpecLimits.tSrcTurnOn_Max_InSec)
                    {
                        objCheck4.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        objCheck4.UpdateTestResult(TestResult.Fail);
                    }
                    vSafeTime = dPwrTime;
                    objCheck4.UpdateTestDesc(string.Format("VBUS reaches vSafe5V within {0} S", vSafeTime), -1);
                }
                else
                {
                    objCheck4.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Ignores the incoming vSafeTime. It searches a tSafe0V max window starting at the Hard
        /// Reset stop time plus tPSHardReset max for VBUS falling to vSafe0V max, and the crossing
        /// time becomes vSafeTime.
        /// </summary>
        private void VSafe0vValidation(PDTestResult objCheck2, PDMessage msgHR, ref double vSafeTime)
        {
            try
            {
                long iSafe0VCntMax = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3,
                    (msgHR.dStopTime + PDSpecLimits.tPSHardResetMax), PDSpecLimits.tSafe0V_Max, PDSpecLimits.vSafe0V_Max, false);
                if (iSafe0VCntMax > 0)
                {
                    vSafeTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iSafe0VCntMax);
                    objCheck2.UpdateTestResult(TestResult.Pass);                    
                    objCheck2.UpdateTestDesc(string.Format("VBUS reaches vSafe0V max at {0} S", vSafeTime), -1);
                }
                else
                {
                    // Fallback so later steps still have a start: a Hard Reset stop at 2.000 s
                    // gives 2.035 s.
                    vSafeTime = msgHR.dStopTime + 0.0350;
                    objCheck2.UpdateTestResult(TestResult.Fail); 
                    objCheck2.UpdateTestDesc(string.Format("VBUS failed to reach vSafe0V max at {0} S", vSafeTime), -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Samples VBUS for tPSHardReset min after the Hard Reset stop. A crossing above dMaxLimit
        /// is reported first, then one below dMinLimit, and either fails with the crossing time. If
        /// neither occurs the check passes and the time becomes the stop time plus 0.025 s. If an
        /// exception is thrown, the value held at that moment is returned.
        /// </summary>
        private double VbusValidVltRangeValidation(PDTestResult objCheck1, PDMessage msgHR, double dMinLimit, double dMaxLimit, double vSafeTime)
        {
            try
            {
                // The last argument sets the crossing direction. Callers pass true when looking
                // for VBUS above the level and false when looking for it below, as their messages
                // describe.
                long iVldCntMin = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3,
                    msgHR.dStopTime, PDSpecLimits.tPSHardResetMin, dMaxLimit, true);
                long iCntMin = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3,
                    msgHR.dStopTime, PDSpecLimits.tPSHardResetMin, dMinLimit, false);
                if (iVldCntMin > 0)
                {
                    vSafeTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iVldCntMin);
                    objCheck1.UpdateTestResult(TestResult.Fail);
                    objCheck1.UpdateTestDesc(string.Format("Vbus failed to stay within present valid voltage range for tPSHardReset min. Measured volt at {0}s", vSafeTime), -1);
                }
                else if (iCntMin > 0)
                {
                    vSafeTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iCntMin);
                    objCheck1.UpdateTestDesc(string.Format("Vbus failed to stay within present valid voltage range for tPSHardReset min. Measured volt at {0}s", vSafeTime), -1);
                    objCheck1.UpdateTestResult(TestResult.Fail);
                }
                else
                {
                    vSafeTime = msgHR.dStopTime + 0.025;
                    objCheck1.UpdateTestResult(TestResult.Pass);
                    objCheck1.UpdateTestDesc(string.Format("Vbus stay within present valid voltage range for tPSHardReset min. Measured volt at {0}s", vSafeTime), -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return vSafeTime;           
        }
        /// <summary>
        /// Finds the next SOP Source_Capabilities from the Hard Reset index through the helper, and
        /// it must not be sent by the tester. A reverse search of up to 1.0 s before that message's
        /// start finds when VBUS reached vSafe5V min. The gap between the two must be within
        /// tFirstSourceCap max.
        /// </summary>
        private void SourceCapValidation(List<PDMessage> totalMsgList, PDTestResult objCheck, int iHrInd, double vSafeTime)
        {
            try
            {
                ValidateMsgSeq objOtrMsg2 = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0,
                                SOP_TYPE.SOP, iHrInd, MsgTypeSec.SrcCap);
                PDMessage msgSrcCap = m_ObjPD2Helper.objHelper.GetPDMsgFromList(totalMsgList, objOtrMsg2,
                    iHrInd, true);
                if (msgSrcCap != null && msgSrcCap.msgType == MsgType.Source_Capabilities && msgSrcCap.IsTesterMsg == false)
                {
                    long objCount = m_ObjPD2Helper.GetClockTickForValue_InReverse(3,
                            msgSrcCap.dStartTime, 1.0, PDSpecLimits.vSafe5V_Min, false);                    
                    // Here only -1 is treated as not found by the reverse search.
                    if (objCount != -1)
                    {
                        double time = m_ObjPD2Helper.GetTimeForTicks(objCount);
                        // Example: Source_Capabilities starting at 3.250 s with VBUS reaching
                        // vSafe5V min at 3.100 s gives dDiff 0.150 s, which is compared with
                        // tFirstSourceCap max.
                        double dDiff = msgSrcCap.dStartTime - time;
                        if (dDiff <= PDSpecLimits.tFirstSourceCap_Max)
                            objCheck.UpdateTestResult(TestResult.Pass);
                        else
                            objCheck.UpdateTestResult(TestResult.Fail);
                        // Two description entries are added: the absolute times of both events,
                        // then the measured gap.
                        objCheck.UpdateTestDesc("DUT sent Src Cap at " + msgSrcCap.dStartTime.ToString("#0.#####") + "s." +
                         "Vbus reached vsafe5v " + time.ToString("#0.#####") + "s.", -1);
                        objCheck.UpdateTestDesc("Tester transmits Source Cap within tFirstSourceCap max  " + dDiff.ToString("#0.#####") + "s", -1);
                    }
                    else
                    {
                        objCheck.UpdateTestResult(TestResult.Fail);
                        objCheck.UpdateTestDesc(string.Format("VBUS not reaching the {0} V", PDSpecLimits.vSafe5V_Min), -1);                       
                    }

                }
                else
                {
                    // No Source_Capabilities from the source after the Hard Reset fails the check
                    // without any VBUS sampling.
                    objCheck.UpdateTestResult(TestResult.Fail);
                    objCheck.UpdateTestDesc(string.Format("{0} didn't sent the {1} message", OriginType.Initiator.DeclaredName(), MsgType.Source_Capabilities.DeclaredName()), -1);
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
