/*
 * Drives a USB PD source through a series of power requests and judges the VBUS slew rate during
 * each voltage change. Validate sets up a simulated contract as DFP, runs a DR_Swap check, then
 * runs two passes: transitions between PDOs with no load, and transitions on each PPS APDO under
 * an electronic load. Both passes read the source's maximum sourcing power from the VIF and read
 * messages captured on the CC line through ObjCommonConfi.m_StrmSrv. Each transition becomes a
 * child PDTestResult under a group result attached to the test case's result object. In the PDO
 * pass, every request is programmed and exchanged first by Configure_SlewRatePDORequestMsgs, and
 * only then are the captured messages walked and measured.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule.QCTestCases
{
    class QC4_TID_12_Slew_Rate_Test : TestCase
    {
        /// <summary>
        /// Supplies the message-sequence checks and the PDO lists built from captured CC messages.
        /// </summary>
        Rev3Helper objHelper = null;
        /// <summary>
        /// Locates the request, response and PS_RDY messages for a given PDO, and reads back
        /// packets after each request.
        /// </summary>
        QC_PPS_Helper PpsHelper = null;
        /// <summary>
        /// Handles exceptions, the DR_Swap check and the checks for extra or unexpected PD messages
        /// during a transition.
        /// </summary>
        QC4_0_Factory ObjQC4 = null;
        public QC4_TID_12_Slew_Rate_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            // Built from ObjCommonConfi, which the base constructor has already set by the time
            // this body runs.
            ObjQC4 = new QC4_0_Factory(this.ObjCommonConfi);
            PpsHelper = new QC_PPS_Helper();
            objHelper = new Rev3Helper();
        }
        /// <summary>
        /// Does no hardware setup and reports success; contract setup and all measurements happen
        /// in Validate.
        /// </summary>
        public override bool Configure()
        {
            bool eRes = true;
            try
            {
                eRes = true;
            }
            catch (Exception ex)
            {
                eRes = false;
                ObjQC4.ExceptionHandle(ex.Message, this.ObjTestCaseDetails, MethodCategory.Configure);
            }
            return eRes;
        }

        /// <summary>
        /// Measures one transition for each adjacent pair in PDOlst, in list order, so a list of n
        /// PDOs yields n-1 transitions. It first programs and sends every request, then walks the
        /// captured Src_Cap/GoodCRC/Request traffic, finds each request's message sequence,
        /// compares VBUS before and after against limits and grades the slew rate.
        /// loadSettingDescription only labels the group result.
        /// </summary>
        void RequestPdosAndCmputeSlew(TestCaseDetails testObj, List<PsTestSelection> PDOlst, string loadSettingDescription, bool applyMaxLoad = false)
        {
            // An empty list means no PDO sequence could be built from the contract, so the test is
            // marked Error rather than run.
            if (PDOlst.Count > 0)
            {
                // Reads Maximum Sourcing PDP from the VIF static port element; if
                // TryGetVIFElementStatus_New rejects it, the method ends without adding a group
                // result.
                VIFElementClass vIFElementClass = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.MaximumSourcingPowerPDP);
                if (ModuleHelper.TryGetVIFElementStatus_New(vIFElementClass, testObj.TestResultObject, USB_PD_Module_C2_Enums.MaximumSourcingPowerPDP, true))
                {
                    double dSRC_PDP = vIFElementClass.SpecVal;
                    // The VIF value is scaled down by 1000 before use; for example, a SpecVal of
                    // 60000 becomes 60.
                    dSRC_PDP /= 1000;
                    // Written as !(x > 0) so that zero, negative values and NaN all take the Error
                    // path.
                    if (!(dSRC_PDP > 0))
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("Vendor info file was not loaded, Please load VIF file for test case to execute");
                        return;
                    }

                    double appliedPDPLoad = 0;
                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Requesting all possible PDO transactions", 0));
                    // Every request is issued here before any measurement, so all transitions are
                    // already in the CC capture when the loop below inspects it. appliedPDPLoad
                    // comes back as 1 when applyMaxLoad is false.
                    Configure_SlewRatePDORequestMsgs(PDOlst, applyMaxLoad, dSRC_PDP, out appliedPDPLoad);

                    // msg_Ind selects which Src_Cap occurrence to validate and advances once per
                    // transition. StRange is the message index where the request search starts; it
                    // moves forward only after a transition has been measured.
                    int msg_Ind = 0;
                    int StRange = 0;
                    int msgCntPrior2CheckCableResMsg = 0;
                    PDTestResult PDOgroupResult = new PDTestResult("Validating slew rate on fixed PDOs with " + loadSettingDescription, 0);
                    // Starts at 1 because each iteration covers the change from PDO_Trans_iter-1
                    // to PDO_Trans_iter. A single-entry list produces an empty group.
                    for (int PDO_Trans_iter = 1; PDO_Trans_iter < PDOlst.Count; PDO_Trans_iter++)
                    {
                        // Snapshot of the CC message count before this transition; it is the lower
                        // bound for the extra-message check later on.
                        msgCntPrior2CheckCableResMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                        FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject($"Validating transactions PDO#{PDOlst[PDO_Trans_iter - 1].PsIndex + 1} to PDO#{PDOlst[PDO_Trans_iter].PsIndex + 1}", 0));
                        // The name uses 1-based PDO numbers; for example, PsIndex 0 then 2 gives
                        // "_Trans_1_3". The order number is PDO_Trans_iter+1.
                        PDTestResult testPDO_Trans = new PDTestResult($"{testObj.DisplayName}_Trans_{PDOlst[PDO_Trans_iter - 1].PsIndex + 1}_{PDOlst[PDO_Trans_iter].PsIndex + 1}", PDO_Trans_iter + 1);
                        ValidateMsgSeq tx_Src_Cap =
                            new ValidateMsgSeq(MsgType.Src_Cap,
                            true, msg_Ind, SOP_TYPE.SOP, 0, MsgTypeSec.Extended);
                        ValidateMsgSeq rx_GoodCRC_TxSrcCap =
                            new ValidateMsgSeq(MsgType.GoodCRC,
                            false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Extended);
                        // Requires the Src_Cap at position msg_Ind to be followed by a GoodCRC. If
                        // this check or the next one fails, no measurement is made, but the result
                        // is still added to the group.
                        if (objHelper.ValidatePDmsg_VDMmsgSeq(testPDO_Trans, ObjCommonConfi.m_StrmSrv.GetCCLineMsg,
                            tx_Src_Cap, rx_GoodCRC_TxSrcCap, false, false, false, false))
                        {
                            // The same two variables are reused to check that the GoodCRC is
                            // followed by a Request.
                            tx_Src_Cap =
                                new ValidateMsgSeq(MsgType.GoodCRC,
                                false, msg_Ind, SOP_TYPE.SOP, 0, MsgTypeSec.Extended);
                            rx_GoodCRC_TxSrcCap =
                                new ValidateMsgSeq(MsgType.Request,
                                false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Extended);

                            if (objHelper.ValidatePDmsg_VDMmsgSeq(testPDO_Trans, ObjCommonConfi.m_StrmSrv.GetCCLineMsg,
                            tx_Src_Cap, rx_GoodCRC_TxSrcCap, false, false, false, false))
                            {
                                testPDO_Trans.UpdateTestResult(TestResult.Pass);
                                PDMessage SRC_RDOmsg = null;
                                PDMessage SNK_RDOmsg = null;
                                PDMessage PSrdyPolledMsg = null;
                                // The target PDO's current and voltage are passed to the request
                                // lookup. A fixed PDO's voltage is passed as 0, and only PPS-type
                                // entries keep their voltage.
                                double Current = PDOlst[PDO_Trans_iter].Current;
                                double Voltage = PDOlst[PDO_Trans_iter].Voltage;
                                if (PDOlst[PDO_Trans_iter].supplytype == PowerSupplyType.Fixed)
                                    Voltage = 0;
                                #region RecordPSrdy

                                // Without max load, the lookup current is replaced by
                                // appliedPDPLoad, which is 1 in that case.
                                if (applyMaxLoad == false)
                                {
                                    Current = appliedPDPLoad;
                                }

                                // PDO numbers are 1-based here. StRange makes the search skip past
                                // requests that earlier transitions already consumed.
                                ReturnStatus device2AttachOK = PpsHelper.GetRequestPacketSequence(PDOlst[PDO_Trans_iter].PsIndex + 1, Current,
                                   Voltage, out SRC_RDOmsg, out SNK_RDOmsg, out PSrdyPolledMsg, 0, StRange);
                                #endregion RecordPSrdy
                                if (device2AttachOK.Status)
                                {
                                    // Makes sure ADC samples up to the PS_RDY time have been read
                                    // before the averages below are taken.
                                    FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(PSrdyPolledMsg.dStartTime);
                                    double pvMin, pvMax, beforeReqMin, beforeReqMax;
                                    // pvAvg/pvMin/pvMax describe VBUS in a 0.01 window at the
                                    // PS_RDY time. The second call takes a 0.01 window that ends
                                    // at the request's start, so despite its name it holds the
                                    // level before the transition.
                                    double pvAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.V_BUS, PSrdyPolledMsg.dStartTime, 0.01, out pvMin, out pvMax, true);
                                    double eaveragePD_Voltage_AfterPS_rdy = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.V_BUS, SRC_RDOmsg.dStartTime - 0.01, 0.01, out beforeReqMin, out beforeReqMax, true);
                                    double presPdo = PDOlst[PDO_Trans_iter - 1].Voltage;
                                    double expPD_Voltage_AfterPS_rdy = PDOlst[PDO_Trans_iter].Voltage;

                                    double expPD_Voltage_BeforePS_rdyMax, expPD_Voltage_BeforePS_rdyMin;
                                    // Tolerance bands come from GetValueLimits with 5. The band
                                    // for the earlier PDO judges the before window, and the band
                                    // for the target PDO judges the after window.
                                    ModuleHelper.GetValueLimits(presPdo, 5, out expPD_Voltage_BeforePS_rdyMin, out expPD_Voltage_BeforePS_rdyMax);

                                    double expPD_Voltage_AfterPS_rdyMax, expPD_Voltage_AfterPS_rdyMin;
                                    ModuleHelper.GetValueLimits(expPD_Voltage_AfterPS_rdy, 5, out expPD_Voltage_AfterPS_rdyMin, out expPD_Voltage_AfterPS_rdyMax);

                                    testPDO_Trans.MapPacketDetails(PSrdyPolledMsg, testPDO_Trans, null);
                                    // The after-window check is tested first; the before-window
                                    // check is only reached when the after window is within its
                                    // band.
                                    if (pvMin < expPD_Voltage_AfterPS_rdyMin || pvMax > expPD_Voltage_AfterPS_rdyMax)
                                    {
                                        testPDO_Trans.UpdateTestResult(TestResult.Fail);
                                        testPDO_Trans.UpdateTestDesc(
                                            $"Vbus voltage at [{pvMin.ToString("##.##")}~{pvMax.ToString("##.##")}] Expected rage [{expPD_Voltage_AfterPS_rdyMin.ToString("##.##")}~{expPD_Voltage_AfterPS_rdyMax.ToString("##.##")}]and the slew rate between {SRC_RDOmsg.dStartTime.ToString()} s ~{(SRC_RDOmsg.dStartTime + (0.25)).ToString()}s");
                                    }
                                    else if (beforeReqMin < expPD_Voltage_BeforePS_rdyMin || beforeReqMax > expPD_Voltage_BeforePS_rdyMax)
                                    {
                                        testPDO_Trans.UpdateTestResult(TestResult.Fail);
                                        testPDO_Trans.UpdateTestDesc(
                                            $"Vbus voltage at [{beforeReqMin.ToString("##.##")}~{beforeReqMax.ToString("##.##")}] Expected rage [{expPD_Voltage_BeforePS_rdyMin.ToString("##.##")}~{expPD_Voltage_BeforePS_rdyMax.ToString("##.##")}]and the slew rate between {SRC_RDOmsg.dStartTime.ToString()} s ~{(SRC_RDOmsg.dStartTime + (0.25)).ToString()}s");
                                    }
                                    else
                                        testPDO_Trans.UpdateTestResult(TestResult.Pass);

                                    // The slew step is only taken when the averaged VBUS changed
                                    // by more than 0.5. For example, 5 V before and 9 V after
                                    // gives 4, so the slew is measured; two PDOs at the same
                                    // voltage give about 0 and take the plain Pass branch.
                                    double slewVlue = Math.Abs(pvAvg - eaveragePD_Voltage_AfterPS_rdy);

                                    if (slewVlue > 0.5)
                                    {
                                        // Moves the request search for later transitions past this
                                        // request message.
                                        StRange = SRC_RDOmsg.MsgInd + 1;

                                        double PeakSlewVlue = 0;
                                        double transitionLength = 0;

                                        ObjCommonConfi.WaitFor(500);
                                        // The analysis window is 0.25/5 = 0.05. The transition
                                        // length and peak slew are returned by ref but are not
                                        // graded.
                                        double analyzeLength = 0.25 / 5;
                                        double averageSlewValue_Req = ModuleHelper.Get_Avg_SlewRate(LSADC_Channel.V_BUS,
                                                SRC_RDOmsg, PSrdyPolledMsg, analyzeLength,
                                                ref transitionLength,
                                                ref PeakSlewVlue);
                                        //Check if any additional PD message exists between the tranisition
                                        ObjQC4.CheckIfPDMessegePresent(testPDO_Trans,
                                             new List<MsgType>() { MsgType.Get_Src_Cap, MsgType.Get_Snk_Cap, MsgType.Soft_Reset, MsgType.Ping }, msgCntPrior2CheckCableResMsg,
                                             ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count);
                                        // The grade uses the average slew in mV/µs. A value of 0
                                        // or less is not judged automatically, a value above 30
                                        // fails, and anything else passes; for example, 31.2 fails
                                        // and 25 passes.
                                        if (averageSlewValue_Req <= 0)
                                        {
                                            testPDO_Trans.UpdateTestResult(TestResult.CheckManually);
                                            testPDO_Trans.UpdateTestDesc(
                                               $"Validate the Slew rate manually");
                                        }
                                        else if (
                                              averageSlewValue_Req > 30)
                                        {
                                            testPDO_Trans.UpdateTestResult(TestResult.Fail);
                                            testPDO_Trans.UpdateTestDesc(
                                                $"Vbus max measured slew rate for {SRC_RDOmsg.MsgDesc.Replace('#', ' ')} is {averageSlewValue_Req.ToString("##.##")}mv/μs expected to be < 30 mv/μs");
                                        }
                                        else
                                        {
                                            testPDO_Trans.UpdateTestResult(TestResult.Pass);
                                            testPDO_Trans.UpdateTestDesc(
                                               $"Vbus max measured slew rate for {SRC_RDOmsg.MsgDesc.Replace('#', ' ')} is {averageSlewValue_Req.ToString("##.##")}mv/μs expected to be < 30 mv/μs");
                                        }
                                    }
                                    else
                                        testPDO_Trans.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    // When the request sequence could not be found, the helper's
                                    // result and error text are copied to the transition result.
                                    testPDO_Trans.UpdateTestResult(device2AttachOK.PDCtestRes);
                                    testPDO_Trans.UpdateTestDesc(device2AttachOK.GetError());
                                }
                            }
                        }
                        // Advances even when a sequence check failed, so the next transition looks
                        // at the next Src_Cap.
                        msg_Ind++;
                        PDOgroupResult.AddTest(testPDO_Trans);
                    }
                    // The group is attached after the loop, even when it has no children.
                    testObj.TestResultObject.AddTest(PDOgroupResult);
                }

            }
            else
            {
                // Same error text as the APDO pass uses when its list is empty.
                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                testObj.TestResultObject.UpdateTestDesc(
                    "Could not Capture PD-Contract,Please Re-run again");
            }
        }
        /// <summary>
        /// For each PDO in order, it optionally sets the electronic load, programs the request in
        /// two register forms and reads back the resulting packets before moving on. The out value
        /// is the last PDO's current when applyMaxLoad is true, and 1 otherwise.
        /// </summary>
        void Configure_SlewRatePDORequestMsgs(List<PsTestSelection> PDOlst,bool applyMaxLoad,double dSrcPDP,
            out double appliedLoad)
        {
            // This value is returned unchanged when applyMaxLoad is false.
            appliedLoad = 1;
            for (int i = 0; i < PDOlst.Count; i++)
            {
                if (applyMaxLoad)
                {
                    // Under max load, the load starts at the PDO's rated current; for non-PPS PDOs
                    // it is then adjusted.
                    appliedLoad = PDOlst[i].Current;
                    if (PDOlst[i].supplytype != PowerSupplyType.PPS)
                    {
                        if (PDOlst[i].m_PPS_PowerLimited)
                        {
                            if (dSrcPDP >= (PDOlst[i].Voltage * PDOlst[i].Current))
                            {
                                appliedLoad = Math.Floor(PDOlst[i].Voltage / dSrcPDP);
                            }
                        }
                        // Non-PPS loads are set 0.15 below the computed value; for example, a 3 A
                        // PDO is loaded at 2.85.
                        appliedLoad -= 0.15;
                    }
                    // Channel 1 of the electronic load is enabled at appliedLoad, followed by a
                    // short settle before the request.
                    ObjCommonConfi.objTester.ConfigEload(1, appliedLoad, true, 0,false, maxLoadingVoltage: 95);
                    ObjCommonConfi.WaitFor(100);
                    // Resets appliedLoad so the out value reflects the PDO's rated current, not
                    // the reduced load that was set.
                    appliedLoad = PDOlst[i].Current;
                }

                 // Fixed and other non-PPS PDOs send the current in both current fields. PPS APDOs
                 // use the PPS form, which carries an output voltage and an operating current.
                 if (PDOlst[i].supplytype != PowerSupplyType.PPS)
                {
                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.RDO_VALUE, (uint)(PDOlst[i].PsIndex + 1), PDOlst[i].Current, PDOlst[i].Current, false, false, true, true, Request_Cfg_Type.PDRDO_TF_SinglePacket, true, false,false,false);
                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.ReqObjInfo_PD3PPS, (uint)(PDOlst[i].PsIndex + 1), PDOlst[i].Current, PDOlst[i].Current, false, false, true, true, Request_Cfg_Type.PDRDO_TF_SinglePacket, true, false,false,false);
                }
                else
                {
                    ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.RDO_VALUE, (uint)(PDOlst[i].PsIndex + 1), PDOlst[i].Voltage, PDOlst[i].Current, false, true, Request_Cfg_Type.PDRDO_TF_SinglePacket, true,1,false,false);
                    ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.ReqObjInfo_PD3PPS, (uint)(PDOlst[i].PsIndex + 1), PDOlst[i].Voltage, PDOlst[i].Current, false, true, Request_Cfg_Type.PDRDO_TF_SinglePacket, true, 1, false, false);
                }

                // Reads the packets after every request so that each exchange is in the capture
                // before the next request is issued.
                PpsHelper.Read_All_Packets_Dynamic_Delay(500, 6, 1);
            }
        }

        /// <summary>
        /// Builds the contract, then runs the DR_Swap check, the PDO transition pass and the APDO
        /// pass in that order, and detaches. It returns the test case's result object on success,
        /// on contract failure and on exception alike.
        /// </summary>
        public override PDTestResult Validate()
        {
            bool eRes = false;
            try
            {
                // The sampling ratio is set to 100 here and again after the try/catch, so it ends
                // at that value even when an exception occurs.
                ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(100, false);
                // Simulates a DFP contract with a dummy load connected and captures the V_BUS and
                // CC channels that the slew measurements read.
                ReturnStatus dcStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.DFP, portType,
                FwMsgGrp.NULL, new Configure_PDC(MsgType.NULL), testCategory: ObjTestCaseDetails.DisplayName, connectDummyLoad: true,
                chnlList: new List<LSADC_Channel>() { LSADC_Channel.V_BUS, LSADC_Channel.CC });

                if (dcStatus.Status)
                {
                    // The DR_Swap result is attached as its own child, separate from the slew
                    // groups.
                    PDTestResult PDR_Swap = new PDTestResult("Valdiate DR_Swap Check", "");
                    ObjQC4.DR_SwapConfig_Validate(PDR_Swap);
                    ObjTestCaseDetails.TestResultObject.AddTest(PDR_Swap);
                    // The transition order is derived from the CC messages captured during the
                    // contract; the APDO pass uses a separate list built from the source
                    // capability packet.
                    List<PsTestSelection> PDOlst = objHelper.GetPDO_TransSequnce(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);
                    RequestPdosAndCmputeSlew(ObjTestCaseDetails, PDOlst, "no load",false);
                    RequestApdosAndComputeSlew(ObjTestCaseDetails, objHelper.GetPDOList_SrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg));
                    // Detaches the controller and waits 7000 after both passes, before the
                    // sampling ratio is reset.
                    ObjCommonConfi.objTester.SetControllerDetach();
                    ObjCommonConfi.WaitFor(7000);
                }
                else
                {
                    // On contract failure, only the contract status and error are recorded and
                    // neither slew pass runs.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(dcStatus.PDCtestRes);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(dcStatus.GetError());
                }

            }
            catch (Exception e)
            {
                eRes = false;
                // Only the exception message is recorded here, under the Test category.
                ObjQC4.ExceptionHandle(e.Message, this.ObjTestCaseDetails, MethodCategory.Test);
            }
            ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(100, false);
            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Runs one check for each PPS entry in PDOlst and skips every other entry. For each APDO
        /// it requests the minimum voltage, raises the load, requests the maximum voltage, removes
        /// the load, and then grades the slew rate of the rise to the maximum voltage. Any
        /// exception is reported with its full text instead of ending Validate.
        /// </summary>
        void RequestApdosAndComputeSlew(TestCaseDetails testObj, List<PsTestSelection> PDOlst)
        {
            try
            {
                VIFElementClass vIFElementClass = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.MaximumSourcingPowerPDP);
                if (ModuleHelper.TryGetVIFElementStatus_New(vIFElementClass, testObj.TestResultObject, USB_PD_Module_C2_Enums.MaximumSourcingPowerPDP, true))
                {

                    double dSRC_PDP = vIFElementClass.SpecVal;
                    dSRC_PDP /= 1000;
                    int msgCountPriCheckCableRes = 0;
                    // Created before the PDP check; on the Error return below, this group is never
                    // attached.
                    PDTestResult PDO_APDO_Result = new PDTestResult("Validating slew rate on APDOs with load", 0);
                    if (!(dSRC_PDP > 0))
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("Vendor info file was not loaded, Please load VIF file for test case to execute");
                        return;
                    }

                    if (PDOlst.Count > 0)
                    {

                        // Child order numbers use psIter+1, so they count skipped non-PPS entries
                        // too; for example, an APDO at list position 3 gets number 4.
                        for (int psIter = 0; psIter < PDOlst.Count; psIter++)
                        {

                            if (PDOlst[psIter].supplytype == PowerSupplyType.PPS)
                            {
                                // Snapshot of the message count before this APDO's requests; it
                                // bounds the attached-device check below.
                                msgCountPriCheckCableRes = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                                PDTestResult PPSApdoResult = new PDTestResult($"Validating APDO #{PDOlst[psIter].PsIndex + 1}", psIter + 1);

                                double load = PDOlst[psIter].Current;
                                // The minimum voltage is passed through
                                // ValidateMinVoltage_BasedOnFRAM and used as the starting point of
                                // the rise.
                                double pdoMinVolatge = ModuleHelper.ValidateMinVoltage_BasedOnFRAM(PDOlst[psIter]
                                   .MinVoltage);

                                double maxPdoVoltage = PDOlst[psIter].Voltage;
                                if (PDOlst[psIter].m_PPS_PowerLimited)
                                {
                                    if ((PDOlst[psIter].Current * PDOlst[psIter].Voltage) >= dSRC_PDP)
                                        load = dSRC_PDP / maxPdoVoltage;
                                }

                                double lightload = load - 0.2;

                                PDMessage SRC_PDO1 = null;
                                PDMessage SNK_RDOmsg = null;
                                PDMessage PSrdy = null;
                                int StRange = 0;
                                // The load is switched off before the low-voltage request so that
                                // the minimum voltage is requested with no load.
                                ObjCommonConfi.objTester.ConfigEload(1, 0, true, 0,false);
                                ObjCommonConfi.WaitFor(750);
                                #region Configure - LightLoad
                                ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.RDO_VALUE, (uint)(PDOlst[psIter].PsIndex + 1),
                                  pdoMinVolatge, load, false, false, Request_Cfg_Type.PDRDO_TF_SinglePacket);

                                ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.ReqObjInfo_PD3PPS, (uint)(PDOlst[psIter].PsIndex + 1),
                                    pdoMinVolatge, load, false, false, Request_Cfg_Type.PDRDO_TF_SinglePacket);

                                ObjCommonConfi.WaitFor(1500);
                                #endregion

                                #region Configure - Heavy load
                                // The load is raised to 0.2 below the request current before the
                                // maximum voltage is requested, so the rise happens under load.
                                ObjCommonConfi.objTester.ConfigEload(1, lightload, true, 0, true);
                                ObjCommonConfi.WaitFor(750);

                                ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.RDO_VALUE, (uint)(PDOlst[psIter].PsIndex + 1),
                                  maxPdoVoltage, load, false, false, Request_Cfg_Type.PDRDO_TF_SinglePacket);

                                ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.ReqObjInfo_PD3PPS, (uint)(PDOlst[psIter].PsIndex + 1),
                                 maxPdoVoltage, load, false, false, Request_Cfg_Type.PDRDO_TF_SinglePacket);

                                ObjCommonConfi.WaitFor(1500);
                                #endregion

                                // The load is switched off again before the captured request
                                // sequence is looked up and measured.
                                ObjCommonConfi.objTester.ConfigEload(1, 0, false, 0,false);
                                ObjCommonConfi.WaitFor(500);

                                // The lookup uses the maximum-voltage request; the trailing 1 is
                                // an argument the PDO pass does not pass.
                                ReturnStatus proDone = PpsHelper.GetRequestPacketSequence(PDOlst[psIter].PsIndex + 1, load,
                                 maxPdoVoltage, out SRC_PDO1, out SNK_RDOmsg, out PSrdy, 0, StRange, 1);

                                if (proDone.Status)
                                {
                                    // Makes sure ADC data has been read up to 1 past the PS_RDY
                                    // start, which covers the window at PS_RDY stop time used
                                    // next.
                                    FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(PSrdy.dStartTime + 1);
                                    double afterMin, afterMax, beforeMin, beforeMax;
                                    // The after level is averaged from the PS_RDY stop time, and
                                    // the before level from a 0.01 window ending at the request's
                                    // start.
                                    double averagePD_Voltage_AfterPS_rdy = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.V_BUS, PSrdy.dStopTime, 0.01, out afterMin, out afterMax, true);
                                    double eaveragePD_Voltage_beforePS_rdy = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.V_BUS, SRC_PDO1.dStartTime - 0.01, 0.01, out beforeMin, out beforeMax, true);

                                    double expPD_Voltage_BeforePS_rdyMax, expPD_Voltage_BeforePS_rdyMin;
                                    ModuleHelper.GetValueLimits(pdoMinVolatge, 5, out expPD_Voltage_BeforePS_rdyMax, out expPD_Voltage_BeforePS_rdyMin);

                                    double expPD_Voltage_AfterPS_rdyMax, expPD_Voltage_AfterPS_rdyMin;
                                    ModuleHelper.GetValueLimits(maxPdoVoltage, 5, out expPD_Voltage_AfterPS_rdyMax, out expPD_Voltage_AfterPS_rdyMin);

                                    // As in the PDO pass, the slew is graded only when the
                                    // averaged VBUS moved by more than 0.5; otherwise the APDO
                                    // passes.
                                    double slewVlue = Math.Abs(averagePD_Voltage_AfterPS_rdy - eaveragePD_Voltage_beforePS_rdy);
                                    if (slewVlue > 0.5)
                                    {
                                        StRange = SRC_PDO1.MsgInd + 1;
                                        double PeakSlewVlue = 0;
                                        double transitionLength = 0;
                                        double averageSlewValue_PS_rdyWdw = 0;

                                        ObjCommonConfi.WaitFor(500);
                                        // The APDO pass analyses a 0.25 window from the request
                                        // start, five times the window used for fixed PDOs.
                                        double analyzeLength = 0.25;

                                        double averageSlewValue_Req = ModuleHelper.Get_Avg_SlewRate(LSADC_Channel.V_BUS,
                                      SRC_PDO1.dStartTime, analyzeLength,
                                     averageSlewValue_PS_rdyWdw,
                                     ref transitionLength,
                                     ref PeakSlewVlue);

                                        {
                                            //Check if any additional PD message exists between the tranisition
                                            ObjQC4.CheckIfDUTAttached(PPSApdoResult,
                                                 new List<MsgType>() { MsgType.Get_Src_Cap }, msgCountPriCheckCableRes,
                                                 ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count);
                                            // The slew grade is written only when the
                                            // attached-device check did not already mark this APDO
                                            // as Fail, so that Fail is kept.
                                            if (PPSApdoResult.TestResult != TestResult.Fail)
                                            {
                                                // The thresholds match the PDO pass: 0 or less goes
                                                // to manual review, above 30 mV/µs fails, and
                                                // anything else passes.
                                                if (averageSlewValue_Req <= 0)
                                                {
                                                    PPSApdoResult.UpdateTestResult(TestResult.CheckManually);
                                                    PPSApdoResult.UpdateTestDesc(
                                                       $"Validate slew rate manually using signal captures");
                                                }
                                                else if (
                                                      averageSlewValue_Req > 30)
                                                {
                                                    PPSApdoResult.UpdateTestResult(TestResult.Fail);
                                                    PPSApdoResult.UpdateTestDesc(
                                                        $"Vbus max measured slew rate for {SRC_PDO1.MsgDesc.Replace('#', ' ')} is {averageSlewValue_Req.ToString("##.##")}mv/μs expected to be < 30 mv/μs");
                                                }
                                                else
                                                {
                                                    PPSApdoResult.UpdateTestResult(TestResult.Pass);
                                                    PPSApdoResult.UpdateTestDesc(
                                                        $"Vbus max measured slew rate for {SRC_PDO1.MsgDesc.Replace('#', ' ')} is {averageSlewValue_Req.ToString("##.##")}mv/μs expected to be < 30 mv/μs");
                                                }
                                            }
                                        }
                                    }
                                    else
                                        PPSApdoResult.UpdateTestResult(TestResult.Pass);

                                }
                                else
                                {
                                    // A failed request lookup copies the helper's result and error
                                    // text onto this APDO's result.
                                    PPSApdoResult.UpdateTestResult(proDone.PDCtestRes);
                                    PPSApdoResult.UpdateTestDesc(proDone.GetError());

                                }
                                // Each PPS APDO's result is added whether it passed, failed or
                                // errored.
                                PDO_APDO_Result.AddTest(PPSApdoResult);
                            }
                        }
                        // Non-PPS entries add nothing, so a list without APDOs attaches an empty
                        // group.
                        testObj.TestResultObject.AddTest(PDO_APDO_Result);
                    }
                    else
                    {
                        // An empty list is reported as Error with the same text the PDO pass uses.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc(
                            "Could not Capture PD-Contract,Please Re-run again");
                    }
                }

            }
            catch (Exception Ex)
            {
                // Records the full exception text, not just its message, and does not rethrow, so
                // Validate continues to the detach.
                ObjQC4.ExceptionHandle(Ex.ToString(), ObjTestCaseDetails, MethodCategory.Test);
            }
        }

    }
}
