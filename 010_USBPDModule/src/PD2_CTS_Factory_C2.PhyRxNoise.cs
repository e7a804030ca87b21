/*
 * Runs the USB PD receiver group-noise compliance steps and grades their results.
 * Phy_RX_BMC_PHY_RX_INT_REJ negotiates a contract with the tester in one or two roles, depending
 * on the DUT type. It checks cable orientation and hands each role to Send_GroupNoise_Signals.
 * That method sends one BIST Test Data message without noise, then two group-noise bursts, the
 * second with the chosen noise group enabled, and grades each burst through
 * Validate_BISTwith_Noise. GetNoiseGrpMsgIndex writes a port A message-index marker into the
 * report at each stage boundary, and the DMA read frequency is held at 1 during the run and set
 * back to 100 at the end. The two ValidateBIST_BusIdle methods grade a decoded CC-line capture
 * instead of controller counters.
 */
namespace USB_PDModule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Forms;

    using Newtonsoft.Json;

    using AppFrameWork;
    using BeltaRex;
    using SelvaDex;
    using TestCaseHelper;
    using NorveVo;
    using ScrollBar = System.Windows.Controls.Primitives.ScrollBar;
    using MigraDocCore.DocumentObjectModel.Fields;
    using MigraDocCore.DocumentObjectModel.Tables;

    public partial class PD2_CTS_Factory_C2
    {
        #region NEW COMPLIANCE TEST related functionality

        /// <summary>
        /// Waits for the controller's BIST Test Data and GoodCRC counters to stop growing, then
        /// grades testobj. It gives Pass when no failed GoodCRC was counted and the settled data
        /// count equals m_iNgBistCnt, Nottested when there were no failures but the count differs,
        /// and Fail otherwise. The returned bool is false on every path; the outcome is carried
        /// only by testobj.
        /// </summary>
        public bool Validate_BISTwith_Noise(PDTestResult testobj)
        {
            bool Result = false;
            try
            {
                int goodCRCCnt = 0, goodCRCCnt1 = 0;
                string msg_Name = "";
                uint msgCnt2 = 0;
                uint ngpcnt2 = 0;

                uint BistTestDataCount = 0, goodCRCFwMsgCnt = 0, goodCRCFwMsgCnt2 = 0, goodCRCFwMsgCntFail = 0;
                // First reading: the return value is the GoodCRC count, and the outs are the BIST
                // Test Data count and the failed-GoodCRC count. These form the baseline that the
                // polling loop compares against.
                msgCnt2 = DevPdCtrl.ReadBistGoodCRCCount(out BistTestDataCount, out  goodCRCFwMsgCntFail);
                int count = 0;


                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.High, testobj.TestName + " - BIST Test Data Count : " + BistTestDataCount.ToString()
                                    + "; GoodCRC Count:" + msgCnt2.ToString()
                                    + "; GoodCRC fail Count:" + goodCRCFwMsgCntFail.ToString());
                // Polls every 3 s for at most 50 rounds (about 150 s) and stops once neither
                // counter grew since the previous poll. Example: the baseline is 100/100 and poll
                // 1 reads 200/200, so GoodCRC grew and polling goes on. Poll 2 reads 200/200
                // again; GoodCRC is flat but the stored data count is still 100, so it is raised
                // to 200. Poll 3 reads 200/200 and the loop ends.
                while (true)
                {
                    count++;
                    if (count > 50)
                    { break; }
                    objHelper.WaitFor(3000);

                    goodCRCFwMsgCnt = DevPdCtrl.ReadBistGoodCRCCount(out goodCRCFwMsgCnt2, out goodCRCFwMsgCntFail);

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.High, testobj.TestName + " - 2 BIST Test Data Count : " + goodCRCFwMsgCnt2.ToString()
                                       + "; GoodCRC Count:" + msgCnt2.ToString()
                                       + "; GoodCRC fail Count:" + goodCRCFwMsgCntFail.ToString());

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.High, "Temp count: " + goodCRCFwMsgCnt.ToString());
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.High, "FW msg count: " + msgCnt2.ToString());
                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(testobj.TestName + " - BIST Test Data Count : " + goodCRCFwMsgCnt2.ToString()
                                       + "; GoodCRC Count:" + goodCRCFwMsgCnt.ToString()
                                       + "; GoodCRC fail Count:" + goodCRCFwMsgCntFail.ToString()));

                    // The data counter is only checked once GoodCRC has stopped growing; if it has
                    // stopped too, both settled values are kept and polling ends.
                    if (goodCRCFwMsgCnt <= msgCnt2)
                    {
                        if (goodCRCFwMsgCnt2 <= BistTestDataCount)
                        {
                            msgCnt2 = goodCRCFwMsgCnt;
                            BistTestDataCount = goodCRCFwMsgCnt2;
                            break;
                        }
                        else
                        {
                            // The data counter still moved, so its new value becomes the reference
                            // for the next poll.
                            BistTestDataCount = goodCRCFwMsgCnt2;
                        }
                    }
                    msgCnt2 = goodCRCFwMsgCnt;
                }

                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(testobj.TestName + " - BIST Test Data Count : " + goodCRCFwMsgCnt2.ToString()
                                   + "; GoodCRC Count:" + msgCnt2.ToString()
                                   + "; GoodCRC fail Count:" + goodCRCFwMsgCntFail.ToString()));

                bool bPassTestStatus = false;
                bool bwaste = false;

                // This holds only when the failed-GoodCRC count, cast to int, is zero, since
                // subtracting it from m_iNgBistCnt must leave m_iNgBistCnt unchanged.
                if (m_iNgBistCnt == (m_iNgBistCnt - (int)goodCRCFwMsgCntFail))
                {
                    bPassTestStatus = true;
                    // ngpcnt2, goodCRCCnt and goodCRCCnt1 keep their initial zero in this method,
                    // so bwaste depends on the settled BIST Test Data count matching m_iNgBistCnt.
                    if (ngpcnt2 == goodCRCCnt && (BistTestDataCount == m_iNgBistCnt))
                    {
                        if (goodCRCCnt1 <= 0)
                            bwaste = true;
                    }
                }
                else
                {
                    // Reached when at least one GoodCRC failure was counted; the packet read
                    // finishes before the result and description are written.
                    Read_All_Packets_Dynamic_Delay(6000, 30);
                }

                // Received GoodCRC is derived, not read: the settled data count minus failures.
                // For example, 1000 sent with 3 failures reports 997.
                string msgStr = "Total Sent BIST Test Data messages Count: " + BistTestDataCount.ToString() +
                            "; Received GoodCRC: = " + (BistTestDataCount - goodCRCFwMsgCntFail).ToString();

                if ((goodCRCCnt1) > 0)
                    msgStr += "\nFound unexpected Messages (" + (goodCRCCnt1) + " : " + msg_Name;
                if ((goodCRCCnt1) > 3)
                    msgStr += " etc)";
                else msgStr += " )";



                // bwaste marks the count match; without it, a run with zero failures is reported
                // as Nottested rather than Pass.
                if (bPassTestStatus)
                {
                    if (bwaste)
                        testobj.UpdateTestResult(TestResult.Pass);
                    else
                        testobj.UpdateTestResult(TestResult.Nottested);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Fail);
                }
                objHelper.WaitFor(2000);
                testobj.UpdateTestDesc(msgStr);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so testobj keeps whatever result it held when the
                // exception occurred.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.High, "ComplianceTest : Validate_BISTGoodCRC() -> ", ex);
            }
            return Result;
        }

        #endregion

        #region Phy_TX_BMC_PHY_TX_DATA

        /// <summary>
        /// Driver for the receiver noise-rejection test. DUT types DRP_ERR_RECOVERY, USBDevice and
        /// UNKNOWN get a stage with the tester as SINK_TESTER_ONLY and noise group 1.
        /// DRP_ERR_RECOVERY, Memory_Dongle and EPRAdapter get a stage with DRP_SRC_SNK_EN and noise
        /// group 2, so DRP_ERR_RECOVERY runs both. Results go to testObj. The only true return is
        /// the orientation-failure path, which returns the successful contract status.
        /// </summary>
        public bool Phy_RX_BMC_PHY_RX_INT_REJ(TestCaseHelper.TestCaseDetails testObj)
        {
            bool Result = false;
            try
            {
                // GoodCRC replies to BIST are turned off for the whole run; the finally block
                // turns them back on with BIST_GOODCRC_EN on every exit path.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.BIST_GOODCRC_DIS);
                Thread.Sleep(20);
                // Noise is switched off before any contract is attempted, so both contracts are
                // negotiated with the noise group disabled.
                DevPdCtrl.DisableGroupNoise();
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.TESTER_COMM_EN);
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_NONE);
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_NONE);
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_NONE);

                // The CC1 and CC2 ADC channels are passed only to the second-stage contract.
                List<LSADC_Channel> lstAdcDo = new List<LSADC_Channel>();
                lstAdcDo.Add(LSADC_Channel.ADC_VDD_CC1);
                lstAdcDo.Add(LSADC_Channel.ADC_VDD_CC2);

                List<PDMessage> l_CC_MsgsDisp = objdatastrm.GetAssertionMsgs;

                if (DUTType == USBPDDeviceType.DRP_ERR_RECOVERY || DUTType == USBPDDeviceType.USBDevice || DUTType == USBPDDeviceType.UNKNOWN)
                {
                    ControllerConfigEnum testerType = ControllerConfigEnum.SINK_TESTER_ONLY;
                    // The contract advertises Rp3p0. On failure the test is marked Fail, the
                    // service is stopped and the controller returns to default mode before the
                    // method returns.
                    ReturnStatus retStat = objHelper.SimulatePDContract(testerType
                        , RpValue.Rp3p0, null, new Configure_PDC(1, .1, .1, 5), testObj.DisplayName + "_Tester_Source"
                        , false, null, true, 2, 8, false, true, true, false, false, true, true);
                    if (retStat.Status == false)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);

                        testObj.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                        objHelper.Stop_Service(testObj.DisplayName, true, testObj);

                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SET_DEAFAULT_MODE);

                        // The finally block still runs after this return, so its cleanup,
                        // including a second Stop_Service, follows it.
                        return retStat.Status;
                    }

                    // BIST delay detection is enabled only after a contract succeeds.
                    DevPdCtrl.ConfigureBISTDelayDet(0, true);


                    // The DMA stream is read at frequency 1 during the bursts; finally sets it
                    // back to 100.
                    objHelper.m_StrmSrv.m_iDMAReadFreq = 1;


                    // A value of 2 from GetCCLineActive triggers the orientation check; any other
                    // value skips it and leaves decoding as it is.
                    int iCableOrientation = DevPdCtrl.GetCCLineActive();
                    if (iCableOrientation == 2)
                    {
                        string sError;
                        bool bCableOrientation = Get_CableOrientationStatus_ToRunNoiseTest(out sError);
                        if (!bCableOrientation)
                        {
                            // An unusable orientation is graded Nottested, not Fail, and returns
                            // the contract status, which is true here because the failed-contract
                            // case has already returned.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Nottested);
                            testObj.TestResultObject.UpdateTestDesc(sError);
                            objHelper.Stop_Service(testObj.DisplayName, true, testObj);

                            DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SET_DEAFAULT_MODE);
                            return retStat.Status;
                        }

                        DevPdCtrl.config_CCline_Orientation();//To Invert the CC line Assertion Decoding Based on the Active Cable
                    }
                    // The group 1 pass adds its three sub-results under testObj.TestResultObject.
                    Send_GroupNoise_Signals(testObj.TestResultObject, testerType, NoiseEnum.noisegrp1);

                }

                // A user stop between stages returns false; the finally block still restores the
                // controller.
                if (objHelper.IsuserStopped())
                    return false;

                if (DUTType == USBPDDeviceType.DRP_ERR_RECOVERY || DUTType == USBPDDeviceType.Memory_Dongle || DUTType == USBPDDeviceType.EPRAdapter)
                {

                    ControllerConfigEnum ctrlTstr = ControllerConfigEnum.DRP_SRC_SNK_EN;

                    bool bVerifyResult = true;
                    // For DRP_ERR_RECOVERY, contract verification is off and the DRP-executed flag
                    // stays false until the contract attempt ends. The first stage's trailing
                    // packets are read before its closing marker is written.
                    if (DUTType == USBPDDeviceType.DRP_ERR_RECOVERY)
                    {
                        bVerifyResult = false;
                        objdatastrm.IsNoiseGroup_DRP_DutExecuted = false;
                        objHelper.Read_All_Packets_Dynamic_Delay(540, 10);
                    }

                    if (DUTType == USBPDDeviceType.DRP_ERR_RECOVERY)
                        GetNoiseGrpMsgIndex("Noise Group_2_DUT_SNK");


                    // On the electrical test bench the Eload is configured for this stage; it is
                    // switched off on the contract-failure path below and again in finally.
                    if (FWAppObj.FWHost.ApplicationType == AppType.ElectricalTestBench)
                    {
                        DevPdCtrl.ConfigEload(1, 0.1, true);
                    }

                    objHelper.WaitFor(3000);

                    ReturnStatus retStat = objHelper.SimulatePDContract(ctrlTstr
                                      , RpValue.Rp3p0, null, new Configure_PDC(1, .1, .1, 5), testObj.DisplayName + "_Tester_Sink"
                                      , false, lstAdcDo, bVerifyResult, 2, 8, false, false, true, false, false, true, true);
                    if (retStat.Status == false)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                        objHelper.Stop_Service(testObj.DisplayName, true, testObj);

                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SET_DEAFAULT_MODE);
                        // The flag is set back to true on both outcomes of the contract attempt.
                        objdatastrm.IsNoiseGroup_DRP_DutExecuted = true;

                        // Contract failure undoes the delay detection and Eload set up for this
                        // stage before returning.
                        DevPdCtrl.ConfigureBISTDelayDet(0, false);
                        if (FWAppObj.FWHost.ApplicationType == AppType.ElectricalTestBench)
                        {
                            DevPdCtrl.ConfigEload(1, 0, false);
                        }

                        return retStat.Status;
                    }

                    DevPdCtrl.ConfigureBISTDelayDet(0, true);

                    objdatastrm.IsNoiseGroup_DRP_DutExecuted = true;



                    // Same orientation rule as the first stage, applied again because the contract
                    // was renegotiated in a different tester mode.
                    int iCableOrientation = DevPdCtrl.GetCCLineActive();
                    if (iCableOrientation == 2)
                    {
                        string sError;
                        bool bCableOrientation = Get_CableOrientationStatus_ToRunNoiseTest(out sError);
                        if (!bCableOrientation)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Nottested);
                            testObj.TestResultObject.UpdateTestDesc(sError);
                            objHelper.Stop_Service(testObj.DisplayName, true, testObj);

                            DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SET_DEAFAULT_MODE);
                            return retStat.Status;
                        }

                        DevPdCtrl.config_CCline_Orientation();//To Invert the CC line Assertion Decoding Based on the Active Cable
                    }

                    // The second stage runs noise group 2 with the tester in DRP mode.
                    Send_GroupNoise_Signals(testObj.TestResultObject, ctrlTstr, NoiseEnum.noisegrp2);




                    // Trailing packets are read before the controller returns to default mode.
                    objHelper.Read_All_Packets_Dynamic_Delay(540, 10);

                }
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SET_DEAFAULT_MODE);
                objHelper.WaitFor(20);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.High, "ComplianceTest : Phy_RX_BMC_PHY_RX_BUSIDL() -> ", ex);

            }
            finally
            {
                // Cleanup runs on every exit. Gen2 receive noise is disabled only when the noise
                // board revision is 3 or higher.
                if (PD_Helper.BoardCaliData.Systemdata.NoiceBoard_Revision >= 3)
                {
                    DevPdCtrl.EnableGen2RxNoise(NoiseEnum.Disable);
                }
                // BIST GoodCRC is re-enabled, and 3 s pass before the controller is set to default
                // mode.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.BIST_GOODCRC_EN);
                objHelper.WaitFor(3000);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SET_DEAFAULT_MODE);

                if (FWAppObj.FWHost.ApplicationType == AppType.ElectricalTestBench)
                {
                    DevPdCtrl.ConfigEload(1, 0, false);
                }
                objHelper.Stop_Service(testObj.DisplayName, true, testObj);

                objHelper.m_StrmSrv.m_iDMAReadFreq = 100; //Restoring the default value for featurewise test to remove the impact
                // The closing marker is written even after an error or early return: DUT types
                // eligible for the second stage end with Noise Group_3_DUT_SRC, and all others
                // with Noise Group_2_DUT_SNK.
                if (DUTType == USBPDDeviceType.DRP_ERR_RECOVERY || DUTType == USBPDDeviceType.Memory_Dongle || DUTType == USBPDDeviceType.EPRAdapter)
                    GetNoiseGrpMsgIndex("Noise Group_3_DUT_SRC");
                else
                    GetNoiseGrpMsgIndex("Noise Group_2_DUT_SNK");
            }
            return Result;
        }

        /// <summary>
        /// Waits in 4 s steps while the CC-line message count keeps growing, allowing at most
        /// iTimeOut_Secs/4 steps. If successive checks read 120, 300 and 300, two waits happen. An
        /// empty list returns before any wait. A timeout under 4 s still allows one step, because
        /// the counter only drops below zero after that step.
        /// </summary>
        private void DynamicDelayFoPktUpdatesToFinish(int iTimeOut_Secs)
        {
            int iMsgCntPrev = 0;
            iTimeOut_Secs = iTimeOut_Secs / 4;
            while (objdatastrm.GetCCLineMsg.Count > iMsgCntPrev)
            {
                iMsgCntPrev = objdatastrm.GetCCLineMsg.Count;
                objHelper.WaitFor(1000);
                objHelper.WaitFor(1000);
                objHelper.WaitFor(1000);
                objHelper.WaitFor(1000);


                iTimeOut_Secs = iTimeOut_Secs - 1;
                if (iTimeOut_Secs <= 0)
                    break;
            }
        }
        /// <summary>
        /// Runs one noise-group pass and adds three sub-results to testInfo. The first is a single
        /// BIST Test Data message without noise that passes on any GoodCRC. The second is a burst
        /// of m_iNgBistCnt messages with the noise group set to Disable, and the third is a burst
        /// with noiseGrp enabled. Each burst is HS ADC captured and graded by
        /// Validate_BISTwith_Noise; between the two, the method waits for port A traffic and writes
        /// a report marker.
        /// </summary>
        private void Send_GroupNoise_Signals(PDTestResult testInfo, ControllerConfigEnum modeTester, NoiseEnum noiseGrp)
        {
            try
            {
                // These are the sub-test numbers used in the result names: group 1 uses 1, 2 and
                // 3, and noisegrp2 uses 4, 2 and 5, for example TestName_4_Tstr plus the mode
                // name.
                string BistDatatestCaseNo = "1", NoiseGrpTestCasNo = "2", NoiseGrpTestCasNo1 = "3";
                if (noiseGrp == NoiseEnum.noisegrp2)
                {
                    BistDatatestCaseNo = "4";
                    NoiseGrpTestCasNo = "2";
                    NoiseGrpTestCasNo1 = "5";
                }
                PDTestResult PDBistTestData_BIST_CntObj;

                PDBistTestData_BIST_CntObj = new PDTestResult(testInfo.TestName + "_" + BistDatatestCaseNo + "_Tstr" + modeTester.DeclaredName(), 0);
                PDTestResult PDNoiseGrp1 = new PDTestResult(testInfo.TestName + "_" + NoiseGrpTestCasNo + "_Tstr" + modeTester.DeclaredName() + "NoiseGrp1", 1);
                PDTestResult PDNoiseGrp2 = new PDTestResult(testInfo.TestName + "_" + NoiseGrpTestCasNo1 + "_Tstr" + modeTester.DeclaredName() + noiseGrp.ToString(), 2);

                //Send BistData Message
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Sending BIST Test Data message..." + PDBistTestData_BIST_CntObj.TestName));

                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_NONE);
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_NONE);
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_NONE);

                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.TESTER_COMM_EN);

                objHelper.GetMsgCount(1);
                objHelper.Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, 1, SOP_TYPE.SOP, true, false);
                objHelper.WaitFor(1000);

                GetUpdatedMsgs(0);

                uint dataFind = 0;
                uint dataNotFind = 0;
                // The return value is the GoodCRC count; any non-zero count passes the no-noise
                // check.
                uint goodCRCCount1 = DevPdCtrl.ReadBistGoodCRCCount(out dataFind, out dataNotFind);

                if (goodCRCCount1 != 0)
                {
                    PDBistTestData_BIST_CntObj.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    PDBistTestData_BIST_CntObj.UpdateTestResult(TestResult.Fail);
                    PDBistTestData_BIST_CntObj.UpdateTestDesc("No GoodCRC received from DUT for BIST Test Data message from Tester");
                }
                testInfo.AddTest(PDBistTestData_BIST_CntObj);

                // Baseline for the capture wait below; every port A message logged after this
                // point counts toward the expected total.
                int msgCntBefore = objHelper.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;

                //Setting the Voltage for the noise group
                if (ModuleHelper.NOISE_TYPE == 1)
                    DevPdCtrl.Set_NoiseGroup_G2(NoiseEnum.Disable, ModuleHelper.NOISE_REF_VOLT, ModuleHelper.NOISE_750kCOUNT, ModuleHelper.NOISE_5MCount);
                else
                    DevPdCtrl.Set_NoiseGroup_G1(NoiseEnum.Disable, ModuleHelper.NOISE_REF_VOLT);

                //Enabling the NG1
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.High, "Sending BIST Test Data message..." + PDBistTestData_BIST_CntObj.TestName);
                // The noise group was just set with NoiseEnum.Disable, through G2 when NOISE_TYPE
                // is 1 and through G1 otherwise. The HS ADC is configured before each noisy burst
                // and captured after it, under a stage name that the pk-pk calculation reuses.
                Configure_HsAdc_NoisegroupTest(10, 8);
                // Tester communication is off for this first Send_BIST_TestData. The bytes left in
                // objTester.m_databuffer_PDC after the call are copied into a FwMsgCfg, and
                // communication is turned back on with FW_SEND_EN before the graded burst.
                DevPdCtrl.IsTesterCommEn = false;

                FwMsgGrp bistDataMsgGrp = new FwMsgGrp();
                var msg = new FwMsgCfg(false, true, SOP_TYPE.SOP, false);
                objHelper.Send_BIST_TestData(RxTestEnum.GroupNoiseTest, m_iNgBistCnt, SOP_TYPE.SOP, true, false);
                msg.MsgHdrPld.AddRange(objHelper.objTester.m_databuffer_PDC);
                bistDataMsgGrp.msgList.Add(msg);

                DevPdCtrl.IsTesterCommEn = true;
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.FW_SEND_EN);

                objHelper.Send_BIST_TestData(RxTestEnum.GroupNoiseTest, m_iNgBistCnt, SOP_TYPE.SOP, true, false);
                // noisegroupRunCount rises once per noisy burst, so twice per pass.
                noisegroupRunCount++;
                Capture_HsAdc_NoisegroupTest("Noise_Group_1_");
                Validate_BISTwith_Noise(PDNoiseGrp1);

                testInfo.AddTest(PDNoiseGrp1);
                objHelper.WaitFor(1000);
                ModuleHelper.Calculategen2_grpnoise_pk_pk("Noise_Group_1_");

                // Waits until at least 26724 messages past the baseline are on port A, polling
                // every 500 ms for at most 250 rounds, about 125 s.
                int iNoOfMsgsExpectedToBeCapturedPerNG = 26724;

                int msgCntAfter2 = objHelper.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;

                int msgCntDiff1 = msgCntAfter2 - msgCntBefore;
                int iLoopCnt = 0;
                while (msgCntDiff1 < iNoOfMsgsExpectedToBeCapturedPerNG)
                {
                    iLoopCnt++;
                    if (iLoopCnt > 250)
                        break;

                    objHelper.WaitFor(500);
                    msgCntAfter2 = objHelper.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                    msgCntDiff1 = msgCntAfter2 - msgCntBefore;

                    if (msgCntDiff1 >= iNoOfMsgsExpectedToBeCapturedPerNG)
                        break;
                }
                // The stage marker names the DUT side: SRC for noisegrp2 passes and SNK otherwise.
                if (noiseGrp == NoiseEnum.noisegrp2)
                {
                    GetNoiseGrpMsgIndex("Noise Group_1_DUT_SRC");
                }
                else
                {
                    GetNoiseGrpMsgIndex("Noise Group_1_DUT_SNK");
                }


                // The Gen1 voltage is NOISE_REF_VOLT_Gen1_NG2 for group 1 passes and
                // NOISE_REF_VOLT_Gen1_NG3 for noisegrp2; the Gen2 path uses NOISE_REF_VOLT in both
                // cases.
                double NGVoltage = ModuleHelper.NOISE_REF_VOLT_Gen1_NG2;
                if (noiseGrp == NoiseEnum.noisegrp2)
                    NGVoltage = ModuleHelper.NOISE_REF_VOLT_Gen1_NG3;

                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Sending BIST Test Data message..." + PDBistTestData_BIST_CntObj.TestName));
                if (ModuleHelper.NOISE_TYPE == 1)
                    DevPdCtrl.Set_NoiseGroup_G2(noiseGrp, ModuleHelper.NOISE_REF_VOLT, ModuleHelper.NOISE_750kCOUNT, ModuleHelper.NOISE_5MCount);
                else
                    DevPdCtrl.Set_NoiseGroup_G1(noiseGrp, NGVoltage);
                Configure_HsAdc_NoisegroupTest(10, 8);

                // For this burst the pk-pk value is calculated before validation, the reverse of
                // the first burst's order.
                objHelper.Send_BIST_TestData(RxTestEnum.GroupNoiseTest, m_iNgBistCnt, SOP_TYPE.SOP, true, false);
                Capture_HsAdc_NoisegroupTest("Noise_Group_2_3_");
                ModuleHelper.Calculategen2_grpnoise_pk_pk("Noise_Group_2_3_");
                noisegroupRunCount++;
                Validate_BISTwith_Noise(PDNoiseGrp2);
                testInfo.AddTest(PDNoiseGrp2);
                //Configure CC not to update messages    
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.FILTER_CCLINE);
                //To Disable Noise groups
                if (ModuleHelper.NOISE_TYPE == 1)
                {
                    // Noise is disabled through the same generation, G2 or G1, that was used to
                    // set it.
                    DevPdCtrl.DisableGen2();
                }

                else
                    DevPdCtrl.DisableGroupNoise();

            }
            catch (Exception ex)
            {
                // An exception skips the remaining sub-tests; results already added stay in
                // testInfo.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.High, "ComplianceTest : PhyTest_RxInt_13_8_2_DEVICE() -> ", ex);
            }
        }

        /// <summary>
        /// Appends the index of the last port A message together with the stage label, creating the
        /// list on first use. For example, 500 logged messages give (499, group). Nothing is added
        /// when the message list is null or empty, so a stage with no traffic leaves no marker.
        /// </summary>
        private void GetNoiseGrpMsgIndex(string group)
        {
            try
            {
                if (objHelper.objReport.NoiseTestGrpMsgIndex == null)
                {
                    objHelper.objReport.NoiseTestGrpMsgIndex = new List<Tuple<int, string>>();
                }

                if (objHelper.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList != null && objHelper.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > 0)
                {
                    objHelper.objReport.NoiseTestGrpMsgIndex.Add(new Tuple<int, string>(objHelper.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count - 1, group));
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.High, ex.ToString());

            }
        }

        #region external device test functions


        /// <summary>
        /// Bus-idle check on a decoded capture: for each BIST, the next non-BIST message is judged.
        /// A GoodCRC fails the test, and any other message fails it too, with the GoodCRC reason
        /// taking precedence. A BIST with nothing after it leaves the result to the other pairs,
        /// and a capture with no BIST at all is Nottested.
        /// </summary>
        public void ValidateBIST_BusIdle2(PDTestResult testObj, PDProtocolDecode protDec)
        {
            try
            {
                // An empty decode cannot be judged, so it is Nottested rather than Fail.
                if (protDec.MsgList.Count <= 0)
                {
                    testObj.UpdateTestResult(TestResult.Nottested);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.");
                    return;
                }

                bool foundbist = false, success = false, wrongstatus = false;
                string sDesc = "";

                for (int iLoopCount = 0; iLoopCount < protDec.MsgList.Count; iLoopCount++)
                {
                    if (protDec.MsgList[iLoopCount].msgType == MsgType.BIST)
                    {
                        foundbist = true;
                        // The message after a BIST is consumed here. A second BIST is examined in
                        // turn as a BIST, so only a non-BIST reply is judged.
                        iLoopCount++;
                        if (iLoopCount < protDec.MsgList.Count)
                        {
                            if (protDec.MsgList[iLoopCount].msgType == MsgType.GoodCrc)
                                success = true;
                            else if (protDec.MsgList[iLoopCount].msgType == MsgType.BIST)
                                iLoopCount--;
                            else
                                wrongstatus = true;
                        }
                    }
                }

                // The flags accumulate across all pairs, so one bad reply anywhere fails the whole
                // capture.
                sDesc = "";
                if (foundbist)
                {
                    if (success)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        sDesc = "DUT sent GoodCRC when CCLine is not idle";
                    }
                    else if (wrongstatus)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        sDesc = "DUT sent message when CCLine is not idle";
                    }
                    else
                    {

                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Nottested);
                    sDesc = "BIST Test Data message from Tester is not captured. Re-run the test";
                }
                testObj.UpdateTestDesc(sDesc);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.High, "ComplianceTest : CheckBistTestData_BusIdle() -> ", ex);
            }
        }

        /// <summary>
        /// Checks a decoded capture for a DUT reply to the last BIST of the given SOP type. A
        /// matching BIST followed directly by GoodCRC passes at once. Otherwise the raw CC waveform
        /// just after that BIST is scanned, and a peak-to-peak swing above 0.32 passes. No swing is
        /// Fail, and no matching BIST is Nottested.
        /// </summary>
        public void ValidateBIST_BusIdle3(PDTestResult testObj, PDProtocolDecode protDec, SOP_TYPE sopty)
        {
            try
            {
                if (protDec.MsgList.Count <= 0)
                {
                    testObj.UpdateTestResult(TestResult.Nottested);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.");
                    return;
                }

                double iBistEndTime = 0;
                string sDesc = "";
                bool foundbist = false, newgood = false, good = false;

                int indexOfBIST = -1;

                // Each matching BIST overwrites indexOfBIST and iBistEndTime, so after the loop
                // they describe the last matching BIST.
                for (int iLoopCount = 0; iLoopCount < protDec.MsgList.Count; iLoopCount++)
                {
                    if (protDec.MsgList[iLoopCount].msgType == MsgType.BIST
                        && protDec.MsgList[iLoopCount].sopType == sopty)
                    {
                        indexOfBIST = iLoopCount;
                        foundbist = true;
                        iBistEndTime = protDec.MsgList[iLoopCount].dStopIndex;
                        if (protDec.MsgList.Count > iLoopCount + 1)
                        {
                            if (protDec.MsgList[iLoopCount + 1].msgType == MsgType.GoodCrc)
                            {
                                // An early pass leaves the description unchanged.
                                testObj.UpdateTestResult(TestResult.Pass);
                                return;
                            }
                            else if (protDec.MsgList[iLoopCount + 1].msgType == MsgType.BIST
                                && protDec.MsgList[iLoopCount + 1].sopType == sopty)
                            {
                                // A matching BIST next in line moves both markers forward; the
                                // loop visits it again on its next pass.
                                indexOfBIST = iLoopCount + 1;
                                iBistEndTime = protDec.MsgList[iLoopCount + 1].dStopIndex;
                            }
                        }
                    }
                }
                if (indexOfBIST < 0)
                {
                    testObj.UpdateTestResult(TestResult.Nottested);
                    testObj.UpdateTestDesc("BIST Test Data message from Tester is not captured. Re-run the test");
                    return;
                }
                else
                {
                    int index = indexOfBIST + 1;

                    bool foundpulse = false;
                    double pulsetime = -1;
                    // find high pulse 
                    if (index <= protDec.MsgList.Count)
                    {
                        // The CC-line signal is cast to BRIVATRAWfm and its waveform is loaded
                        // before any sample is read.
                        BRIVATRAWfm wfmAudio = (BRIVATRAWfm)protDec.m_CCLine.Signal;
                        wfmAudio.ReadWaveform();

                        double dPulseStartIndex = protDec.MsgList[indexOfBIST].dStopIndex;
                        // The window start and width are 50/500000 and 105/500000 multiplied by
                        // 1/SampleRate, then truncated to whole samples. With SampleRate 1e-8, the
                        // window starts 10000 samples after the BIST's dStopIndex and spans 21000
                        // samples.
                        double siGotoPulseStart = ((Double)50 / 500000) * (1 / wfmAudio.SampleRate);
                        double siPulseWidth = ((Double)105 / 500000) * (1 / wfmAudio.SampleRate);

                        long sc = (long)(dPulseStartIndex + siGotoPulseStart);
                        long ec = sc + (long)siPulseWidth;
                        // Only the end of the window is clamped to RecordLength.
                        if (ec > wfmAudio.RecordLength)
                        {
                            ec = wfmAudio.RecordLength;
                        }

                        // Min and max start from the first sample; if the window is empty the loop
                        // is skipped and the swing is zero.
                        double minSample = wfmAudio.GetSafeData(sc);
                        double maxSample = wfmAudio.GetSafeData(sc);

                        for (long i = sc; i < ec; i++)
                        {
                            double sample = wfmAudio.GetSafeData(i);

                            if (sample < minSample)
                            {
                                minSample = sample;
                            }

                            if (sample > maxSample)
                            {
                                maxSample = sample;
                            }
                        }


                        // Peak-to-peak of the window. For example, samples ranging from -0.1 to
                        // 0.3 give 0.4, which is above the 0.32 limit, so good is set.
                        double noiselevel = Math.Abs(maxSample - minSample);

                        // One more condition because of improper filtering of data stream
                        if (noiselevel > 0.32)
                        {
                            pulsetime = iBistEndTime + ((double)75 / 500000) * wfmAudio.SampleRate;
                            good = true;
                        }
                    }


                    if (foundbist && foundpulse)
                    {
                        double pulsewidth = (pulsetime - iBistEndTime) * protDec.m_CCLine.Signal.SampleRate;
                        if (pulsewidth < (25e-6) || pulsewidth > (201e-6))
                        {
                            newgood = true;
                            if (pulsewidth < 200e-6)
                                sDesc = "DUT initiated GoodCRC before the expected time limit";
                            else
                                sDesc = "DUT initiated GoodCRC later than the expected time limit";

                        }
                        else
                        {
                            good = true;
                        }
                    }

                    // Verdict order: newgood first, then good, otherwise Fail with a prompt to
                    // check the capture.
                    sDesc = "";
                    if (foundbist)
                    {
                        if (newgood)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            sDesc = "DUT initiated GoodCRC later/earlier than the expected time limit.";
                            sDesc += "Please verify the signal capture and confirm the test failure";
                        }

                        else if (good)
                        {
                            testObj.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            sDesc = "DUT failed to initiate GoodCRC.";
                            sDesc += "Please verify the signal capture and confirm the test failure";
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Nottested);
                        sDesc = "BIST Test Data message from Tester is not captured. Re-run the test";
                    }

                    // A Pass leaves an empty description.
                    testObj.UpdateTestDesc(sDesc);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so testObj keeps whatever result it held at that
                // point.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.High, "ComplianceTest : CheckBistTestData_BusIdle2() -> ", ex);
            }


        }

        #endregion

        #endregion
    }
}
