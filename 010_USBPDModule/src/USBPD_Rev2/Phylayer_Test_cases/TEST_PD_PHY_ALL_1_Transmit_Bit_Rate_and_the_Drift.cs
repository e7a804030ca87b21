/*
 * Validates the USB PD transmitter bit rate and drift for each supported PD test condition, and
 * does so only when HSADC multi-capture mode is active. The constructor turns on HSADC streaming,
 * and ConstructAfterPDCMessageGroup registers a test-init entry in the group command. Validate
 * walks the mode dictionary and finds each condition's BIST start in the captured messages. It
 * then analyses that condition either with a comparator-based validator or by decoding an HSADC
 * capture file. MapResultsToAssertRes splits the flat measurement list from either path into three
 * assertion results, nested under one result per condition.
 */
using AppFrameWork;
using AppFrameWork.RealTimeDataModule;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;


//PD PHY ALL 1 Transmit Bit Rate and the Drift
//PD PHY ALL 1 Transmitter BIST Continuous Mode, Bit Rate and Drift
namespace USB_PDModule.USBPD_Rev2.Phylayer_Test_cases
{
    class TEST_PD_PHY_ALL_1_Transmit_Bit_Rate_and_the_Drift : USBPD_2_TestCase
    {
        private PDM_TestConditions currentTestCondition;

        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_PHY_ALL_1_Transmit_Bit_Rate_and_the_Drift(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
      : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // HSADC streaming is requested at construction, so the streamer prerequisites already
            // include it when PreConfigure and Configure run.
            m_ObjConfHelp.m_Stmr_Requisites.EnableHSADC = true;
            // The firmware-implementation flag is read once here, and Configure branches on this
            // snapshot rather than rereading the host setting.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool PreConfigure()
        {
            bool b_Status = false;
            b_Status = base.PreConfigure();
            return b_Status;
        }

        public override bool Configure()
        {
            var RetSts = true;

            try
            {
                // When the test is not firmware-implemented, no configuration is done here and the
                // method still returns true.
                if (IsFWImple)
                {
                    RetSts = true;
                    base.Configure();
                }
                else
                {

                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return RetSts;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            bool blnRetVal = false;

            try
            {
                // Outside multi-capture mode nothing is added to the group command.
                if (HSADCHelper.IsHSADCMultiCap)
                {
                    int iTestId = m_ObjPD2Helper.SetTestId(4, ObjTestCaseDetails.TestCaseEnum);
                    m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(iTestId, m_ObjPD2Helper.IscaptiveCable.Value, false);
                }
                else //Not Applicable to MD
                {
                }

            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "TEST_PD_PHY_ALL_1_Transmit_Bit_Rate_and_the_Drift()->" + Ex, DebLogIdentifier.Default);
            }
            return blnRetVal;
        }

        const TestValidationPriority ValPriEnum_Testcase = TestValidationPriority.TestCase;
        public override PDTestResult Validate()
        {
            PDTestResult objpdTstRes = new PDTestResult(ValPriEnum_Testcase);
            try
            {
                // This starts as SOP and is never reset inside the loop. Once any condition makes
                // ExecuteOnTestCondition return false, that condition and all later ones use
                // SOP_PRIME, and so does the final UpdateIgnoreList call.
                SOP_TYPE potsop = SOP_TYPE.SOP;

                if (HSADCHelper.IsHSADCMultiCap)
                {
                    base.Validate();
                    Dictionary<int, PDModeDetails> dict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                    List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    List<PDMessage> lstMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    PD_PORT_Type ePort = PD_PORT_Type.PRV;

                    // Runs once over the whole port A message list, before any condition is
                    // examined.
                    m_ObjPD2Helper.SkipCCandCPValBISTCMResponse(lstMsg);
                    for (int TstCndNo = 0; TstCndNo < dict.Count; TstCndNo++)
                    {
                        PDTestResult objTestRes = new PDTestResult("PD3 Mode", "");
                        // The dictionary is indexed by 0..Count-1, so a gap in its keys throws
                        // KeyNotFoundException, which the outer catch logs, keeping only the
                        // conditions already added. The start index is handed to whichever
                        // analysis path runs below.
                        int iStartIndex = m_ObjPD2Helper.FindBISTStartIndex(lstAMS, TstCndNo);

                        objTestRes.TestName = dict[TstCndNo].TestCondition.DeclaredName();

                        currentTestCondition = dict[TstCndNo].TestCondition;

                        if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                        {
                            potsop = SOP_TYPE.SOP_PRIME;
                        }

                        #region AssertionVariables
                        HSADCVcVltLev enHSADCVoltLevel = HSADCVcVltLev.Voltage_3_3V;
                        PDTestResult Assertion1 = new PDTestResult("fBitRateMeas", "TEST.PD.PHY.ALL.1#1");
                        PDTestResult Assertion2 = new PDTestResult("pBitRateMeas", "TEST.PD.PHY.ALL.1#2");
                        PDTestResult Assertion3 = new PDTestResult("tBISTContMode Limits validation", "TEST.PD.PHY.ALL.1#3");
                        #endregion AssertionVariables

                        HSADCDUTType HSADCUUTType = HSADCDUTType.RX_SOP_PRI_CAPTIVE_CBL;

                        // Replaces the default port, DUT type and voltage level with those for
                        // this condition. ePort is declared outside the loop, so it carries the
                        // previous condition's value into the next call.
                        m_ObjPD2Helper.SetHSADCUUTType(currentTestCondition, ref ePort, ref HSADCUUTType, out enHSADCVoltLevel);

                        PDTestResult objResTemp = new PDTestResult("Bit Rate", "");
                        // Comparator mode does not read a capture file; it validates from the
                        // streamed message list, so this path never produces the
                        // incomplete-capture failure.
                        if (IsComparatorCapture())
                        {
                            var cmprtrBistValidator = new ComparatorBistValidator();
                            cmprtrBistValidator.ValidateProtocol(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, iStartIndex);
                            cmprtrBistValidator.Validate(dict.Count, null);
                            objResTemp = cmprtrBistValidator.BuildResultTree(objResTemp.TestName);

                            MapResultsToAssertRes(Assertion1, Assertion2, objResTemp, Assertion3);
                        }
                        else
                        {
                            int eyeCrossPoints = (int)EyeCrossPoint.Cross_Point_2_dby2;
                            PDProtocolDecode objProDec = new PDProtocolDecode(ePort, true);

                            // Reads capture slot UserDat_1. An incomplete capture marks the
                            // condition failed and leaves all three assertions without child
                            // tests.
                            string strCaptureFile = FWAppObj.FWHost.RTDataManager.HSADCCfg.GetCapture(HSADCUserDat.UserDat_1, HSADCUUTType, enHSADCVoltLevel, out bool isCaptured);
                            if (isCaptured)
                            {
                                objProDec.Init_Msg(strCaptureFile, false, false, (EyeCrossPoint)eyeCrossPoints);
                                BistTestModule objBISTTest = new BistTestModule(objProDec, strCaptureFile);
                                // The BIST module writes its measurements into objResTemp as child
                                // tests, and MapResultsToAssertRes reads them from there.
                                var sts = objBISTTest.ExecuteBIST_Test_TX_BIT(ModuleHelper.DUTType, potsop, DUTPowerRole.DUT_Power_Neutral, objResTemp, strCaptureFile, m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, iStartIndex);

                                //Map results to individual assertions
                                MapResultsToAssertRes(Assertion1, Assertion2, objResTemp, Assertion3);
                            }
                            else
                            {
                                objTestRes.UpdateTestResult(TestResult.Failed);
                                objTestRes.UpdateTestDesc("Incomplete capture. Please run the test case again", -1, false);
                            }
                        }

                        // The assertions are attached even when the capture failed, so every
                        // condition reports all three assertion rows.
                        objTestRes.AddTest(Assertion1);
                        objTestRes.AddTest(Assertion2);
                        objTestRes.AddTest(Assertion3);
                        objpdTstRes.AddTest(objTestRes);
                    }
                }
                else //Not Applicable to MD
                {
                }

                // Called whether or not multi-capture mode ran the loop, with SOP unless some
                // condition switched potsop.
                m_ObjPD2Helper.UpdateIgnoreList(potsop);
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return objpdTstRes;
        }
        private bool IsComparatorCapture()
        {
            try
            {
                // True only when the app reads in comparator mode, a stream service exists and it
                // samples HSADC channel 7. The null check precedes the channel read, so a missing
                // service yields false without reaching the catch.
                return FWAppObj.FWHost.AppReadmode == AppRegReadMode.comparator && m_ObjConfHelp.StrmServ != null && m_ObjConfHelp.StrmServ.HSADC_Channel == VDPWR_HSADC_Channel.HSADC_Channel_7;
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
                return false;
            }
        }
        /// <summary>
        /// Splits TempRes's flat list by position. With five entries, entries 0 to 2 go to
        /// Assertion1, entry 3 to Assertion2 and entry 4 to assertion3. With exactly three, nothing
        /// goes to Assertion2, and the third entry lands in both Assertion1 and assertion3.
        /// </summary>
        private static void MapResultsToAssertRes(PDTestResult Assertion1, PDTestResult Assertion2, PDTestResult TempRes, PDTestResult assertion3)
        {
            try
            {
                //Map results to individual assertions
                if (TempRes.TestList.Count >= 3)
                {
                    for (int itemNo = 0; itemNo < 3; itemNo++)
                    {
                        Assertion1.AddTest(TempRes.TestList[itemNo]);
                    }
                    // Stops one short of the end because the last entry is reserved for
                    // assertion3.
                    for (int itemNo = 3; itemNo < TempRes.TestList.Count - 1; itemNo++)
                    {
                        Assertion2.AddTest(TempRes.TestList[itemNo]);
                    }
                    assertion3.AddTest(TempRes.TestList.Last());
                }
                else
                {
                    // With one or two entries the list cannot be split, so each entry is copied
                    // into all three assertions.
                    if (TempRes.TestList.Count > 0)
                    {
                        for (int itemNo = 0; itemNo < TempRes.TestList.Count; itemNo++)
                        {
                            Assertion1.AddTest(TempRes.TestList[itemNo]);
                            Assertion2.AddTest(TempRes.TestList[itemNo]);
                            assertion3.AddTest(TempRes.TestList[itemNo]);
                        }
                    }
                    else //handles incomplete capture
                    {
                        // An empty list means no measurement was produced, so each assertion takes
                        // TempRes's own result and description instead.
                        Assertion1.UpdateTestResult(TempRes.TestResult);
                        Assertion1.UpdateTestDesc(TempRes.TestDesc, -1, false);
                        Assertion2.UpdateTestResult(TempRes.TestResult);
                        Assertion2.UpdateTestDesc(TempRes.TestDesc, -1, false);
                        assertion3.UpdateTestResult(TempRes.TestResult);
                        assertion3.UpdateTestDesc(TempRes.TestDesc, -1, false);
                    }
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }
    }
}
