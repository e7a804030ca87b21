/*
 * Helpers on a static partial class for USB-PD and DP AUX checks. UpdateLTStatus grades the
 * link-training phase that just ended by reading decoded DPCD fields from an AUXState into
 * PDTestResult objects. The other methods are standalone utilities: a per-controller IP store, ACK
 * lookup, phase classification, test-name trimming, recursive pass marking, offline HTML
 * reporting, VCONN voltage parsing, sampling ratio, source PDO extraction, fixed-PDO filtering and
 * a port-1 LSADC channel set. The only shared state here is the static IpAddsStore. Most methods
 * catch exceptions, log them to the debug logger and return what they had built so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorveVo;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using static SelvaDex.DPEnum.Enums;
using DPAuxDecoder;
using TestCaseHelper;
using DPAuxDecoder.Models;

namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        /// <summary>
        /// Only the result object matching prevPhIndex is updated, and any other phase value leaves
        /// all three alone. Each matching call stamps globalIndex: the first call sets the start
        /// time, later calls overwrite the stop time. For example, calls at 120, 150 and 180 give
        /// start=120 and stop=180. A start time of 0 counts as unset, so a first call at index 0
        /// leaves the start unset.
        /// </summary>
        static void UpdateLTStatus(AUXState State, PDTestResult ResCR, PDTestResult ResEQ_SL, PDTestResult ResPostLT, PhaseIndex prevPhIndex, int globalIndex, PDTestResult resTry)
        {
            try
            {
                AUXStElement LaneCount;

                PDTestResult res = null;
                State.DPCDSubFldVal.TryGetValue(DPCDSubFields.Lane_Count_Set, out LaneCount);
                // Stays -1 when Lane_Count_Set has not been decoded, and is passed to GetLTStatus
                // unchanged.
                int no_of_lanes = -1;
                if (LaneCount != null)
                    no_of_lanes = LaneCount.Value;

                if (prevPhIndex == PhaseIndex.PhaseIndex_CR)
                {
                    res = ResCR;

                    if (ResCR.dStartAssertionCapTime == 0)
                        ResCR.dStartAssertionCapTime = globalIndex;
                    else
                        ResCR.dStopAssertionCapTime = globalIndex;


                    // The three flags pick which check GetLTStatus runs; the EQ branch uses the
                    // same three positions for clock recovery, channel equalization and symbol
                    // lock.
                    if (State.GetLTStatus(no_of_lanes, true, false, false))
                    {
                        ResCR.TestResult = TestResult.TEST_RESULT_PASSED;
                    }
                    else
                    {
                        ResCR.TestResult = TestResult.TEST_RESULT_FAILED;
                    }

                    // The description is replaced, not appended, so only the latest state's
                    // details remain.
                    ResCR.TestDesc = State.GetLTDetails(true, false, false);

                }
                else if (prevPhIndex == PhaseIndex.PhaseIndex_EQ)
                {
                    res = ResEQ_SL;

                    if (ResEQ_SL.dStartAssertionCapTime == 0)
                        ResEQ_SL.dStartAssertionCapTime = globalIndex;
                    else
                        ResEQ_SL.dStopAssertionCapTime = globalIndex;

                    // TestList is rebuilt on every EQ call so repeated calls don't pile up
                    // sub-results. All four sub-tests start FAILED and are only promoted below.
                    ResEQ_SL.TestList = new List<PDTestResult>();
                    var resCR = new PDTestResult("Clock Recovery") { TestResult = TestResult.TEST_RESULT_FAILED };
                    var resEQ = new PDTestResult("Channel Equalization") { TestResult = TestResult.TEST_RESULT_FAILED };
                    var reSL = new PDTestResult("Symbol lock") { TestResult = TestResult.TEST_RESULT_FAILED };
                    var resIA = new PDTestResult("Interlane Align") { TestResult = TestResult.TEST_RESULT_FAILED };

                    if (State.GetLTStatus(no_of_lanes, true, false, false))
                    {
                        resCR.TestResult = TestResult.TEST_RESULT_PASSED;
                    }

                    if (State.GetLTStatus(no_of_lanes, false, true, false))
                    {
                        resEQ.TestResult = TestResult.TEST_RESULT_PASSED;
                    }

                    if (State.GetLTStatus(no_of_lanes, false, false, true))
                    {
                        reSL.TestResult = TestResult.TEST_RESULT_PASSED;
                    }

                    AUXStElement element;

                    State.DPCDSubFldVal.TryGetValue(DPCDSubFields.Interlane_Align_Done, out element);
                    // If Interlane_Align_Done is absent, resIA stays FAILED with no description
                    // added.
                    if (element != null)
                    {
                        if (element.Value == 1)
                            resIA.TestResult = TestResult.TEST_RESULT_PASSED;
                        else
                        {
                            if (!resIA.TestDesc.Contains("Interlane Align done is not set"))
                                resIA.TestDesc += "Interlane Align done is not set";
                        }
                    }

                    // The Contains checks keep the same detail text from being appended twice.
                    string desc = State.GetLTDetails(true, false, false);
                    if (!resCR.TestDesc.Contains(desc))
                        resCR.UpdateTestDesc(desc);

                    desc = State.GetLTDetails(false, true, false);
                    if (!resEQ.TestDesc.Contains(desc))
                        resEQ.UpdateTestDesc(desc);

                    desc = State.GetLTDetails(false, false, true);
                    if (!reSL.TestDesc.Contains(desc))
                        reSL.UpdateTestDesc(desc);

                    ResEQ_SL.AddTest(resCR);
                    ResEQ_SL.AddTest(resEQ);
                    ResEQ_SL.AddTest(reSL);
                    ResEQ_SL.AddTest(resIA);

                    // The parent is set to PASSED only when all four sub-tests pass. Otherwise its
                    // TestResult is left as it was, not forced to FAILED.
                    if (resCR.TestResult == TestResult.TEST_RESULT_PASSED
                        && resEQ.TestResult == TestResult.TEST_RESULT_PASSED
                        && reSL.TestResult == TestResult.TEST_RESULT_PASSED
                        && resIA.TestResult == TestResult.TEST_RESULT_PASSED)
                    {
                        ResEQ_SL.TestResult = TestResult.TEST_RESULT_PASSED;
                    }

                }
                else if (prevPhIndex == PhaseIndex.PhaseIndex_Post_LT)
                {
                    // Post-LT has no sub-tests and res stays null, so resTry is never attached
                    // here.
                    if (ResPostLT.dStartAssertionCapTime == 0)
                        ResPostLT.dStartAssertionCapTime = globalIndex;
                    else
                        ResPostLT.dStopAssertionCapTime = globalIndex;

                    AUXStElement TrainingPattern_1;
                    AUXStElement TrainingPattern_2;
                    State.DPCDSubFldVal.TryGetValue(DPCDSubFields.Training_Pattern_Set, out TrainingPattern_2);
                    State.DPCDSubFldVal.TryGetValue(DPCDSubFields.Training_Pattern_1, out TrainingPattern_1);
                    // A missing field is replaced by a default-constructed element, so reading
                    // .Value below cannot hit a null.
                    if (TrainingPattern_1 == null) TrainingPattern_1 = new AUXStElement();
                    if (TrainingPattern_2 == null) TrainingPattern_2 = new AUXStElement();

                    // Passes only when Training_Pattern_Set and Training_Pattern_1 both equal 1. A
                    // pass clears the description, while a failure keeps whatever description is
                    // already there.
                    if (TrainingPattern_2.Value == 1 && TrainingPattern_1.Value == 1)
                    {
                        ResPostLT.TestResult = TestResult.TEST_RESULT_PASSED;
                        ResPostLT.TestDesc = "";
                    }
                    else
                        ResPostLT.TestResult = TestResult.TEST_RESULT_FAILED;

                }


                // res is set only for the CR and EQ phases. resTry is attached only when that
                // result has no sub-tests yet, so calling again does not add it twice.
                if (res != null)
                {
                    if (res.TestList.Count == 0)
                    {
                        res.AddTest(resTry);
                    }

                }
            }
            catch (Exception ec)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FlowControl, MethodBase.GetCurrentMethod().Name + " - " + ec.ToString());
            }
        }

        /// <summary>
        /// Helper to store IP Information
        /// </summary>
        public static void AddIpInfo(int controllerIndex, string ipAddress)
        {
            // The store is created on first use. A repeated controllerIndex overwrites the earlier
            // address, so the last call for a controller wins.
            try
            {
                if (IpAddsStore == null)
                    IpAddsStore = new Dictionary<int, string>();

                if (!IpAddsStore.ContainsKey(controllerIndex))
                {
                    IpAddsStore.Add(controllerIndex, ipAddress);
                }
                else
                {
                    IpAddsStore[controllerIndex] = ipAddress;
                }
            }
            catch (Exception ec)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FlowControl, MethodBase.GetCurrentMethod().Name + ec?.ToString());
            }
        }
        /// <summary>
        /// Returns next ack msg if exists, else returns null
        /// </summary>
        static PDMessage GetMsgResp(List<PDMessage> pkts, int i)
        {
            // Only the packet directly after index i is checked. For example, with three packets
            // and i=2 there is no next packet, so null is returned. A following non-ACK packet
            // also yields null.
            PDMessage ackPkt = null;
            try
            {
                if (pkts.Count > i + 1)
                {
                    if (pkts[i + 1].AuxMsgTy == AUXMessageType.ACK)
                        ackPkt = pkts[i + 1];
                }
            }
            catch (Exception ec)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FlowControl,
                    "ValidateDPAUXCapture -> " + ec.ToString());
            }
            return ackPkt;
        }

        /// <summary>
        /// Idle is counted as part of link training together with CR, EQ and Post-LT; every other
        /// phase returns false.
        /// </summary>
        static bool IsLinkTrainingPhase(PhaseIndex currIndex)
        {
            switch (currIndex)
            {
                case PhaseIndex.PhaseIndex_CR:
                case PhaseIndex.PhaseIndex_EQ:
                case PhaseIndex.PhaseIndex_Idle:
                case PhaseIndex.PhaseIndex_Post_LT:
                    return true;
            }

            return false;
        }

        public static string GetTestCaseName(string displayName)
        {
            string TestCaseName = "";
            try
            {
                // Drops the first space-separated token and joins the rest, keeping a trailing
                // space. For example, "TD 4.1 Source" becomes "4.1 Source ". A one-word name comes
                // back unchanged, and a null name is caught and returned as null.
                string[] splitNames = displayName.ToString().Split(' ');
                if (splitNames.Length > 1)
                {
                    for (int i = 1; i < splitNames.Length; i++)
                    {
                        TestCaseName = TestCaseName + splitNames[i] + " ";
                    }
                }
                if (TestCaseName == "")
                {
                    TestCaseName = displayName;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetTestCaseName -->>" + ex.ToString());
                TestCaseName = displayName;
            }
            return TestCaseName;
        }

        /// <summary>
        /// Recurses depth-first, fixing children before their parent, so a whole result tree is
        /// marked passed. Nodes that are already PASSED or WARNING keep their description; every
        /// other node has its description cleared.
        /// </summary>
        public static void UpdateToPass(PDTestResult test)
        {
            for (int i = 0; i < test.TestList.Count; i++)
            {
                UpdateToPass(test.TestList[i]);
            }

            // update test result to PASSED, unless it already passed or has a warning
            if (test.TestResult != TestResult.TEST_RESULT_PASSED && test.TestResult != TestResult.TEST_RESULT_WARNING)
            {
                test.TestResult = TestResult.TEST_RESULT_PASSED;
                test.TestDesc = "";
            }
        }

        /// <summary>
        /// A null testObj does nothing. An empty RepLoc falls back to an OfflineCapture folder
        /// under the framework's temp report directory, and the folder is created if it does not
        /// exist.
        /// </summary>
        public static void GenerateReportForOfflineTrace(TestCaseDetails testObj, string RepLoc = "", PDAppMode appMode = PDAppMode.PDAPPMODE_PROVIDER)
        {
            try
            {
                // The datastream service object is fetched before the null check and passed to the
                // report generator together with the folder, mode and test case.
                DataStreamService datstreamerServiceObj = DataStreamService.getDatastreamerServiceObj();
                if (testObj != null)
                {
                    if (RepLoc.Equals(""))
                    {
                        RepLoc = FWAppObj.FWHost.DirTempreport + "OfflineCapture\\\\";
                    }

                    if (!Directory.Exists(RepLoc))
                    {
                        Directory.CreateDirectory(RepLoc);
                    }

                    Generate_BRIVATRA_Report_Module generate_BRIVATRA_Report_Module = new Generate_BRIVATRA_Report_Module();
                    generate_BRIVATRA_Report_Module.GenerateHTML_Report_TestCase(RepLoc, appMode, testObj, datstreamerServiceObj);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FlowControl, "GenerateReportForOfflineTrace -> " + ex.ToString());
            }
        }


        #region Common Methods Used For Compliance Test Cases

        /// <summary>
        /// This function is used to Convert the Voltage Level String to Enum of VconnVoltage
        /// </summary>
        /// <param name="voltageLevel"></param>
        /// <returns></returns>
        public static VconnVoltage FindVoltageLevel(string voltageLevel)
        {
            // IndexOf runs outside the try block, so voltageLevel must not be null. Only the text
            // from "CrossPt_Mid" onward is searched. If that marker is absent, the searched text
            // is empty and the default CrossPt_Mid is returned.
            int index = voltageLevel.IndexOf("CrossPt_Mid");
            voltageLevel = index >= 0 ? voltageLevel.Substring(index) : "";
            VconnVoltage voltageLevelStatus = VconnVoltage.CrossPt_Mid;
            try
            {
                // Checked in the order 4.0, 4.1, 2.7, 0.0, and the first match wins.
                if (voltageLevel.Contains($"{VconnVoltage._4p0.DeclaredName()}"))
                {
                    voltageLevelStatus = VconnVoltage._4p0;
                }
                else if (voltageLevel.Contains($"{VconnVoltage._4p1.DeclaredName()}"))
                {
                    voltageLevelStatus = VconnVoltage._4p1;
                }
                else if (voltageLevel.Contains($"{VconnVoltage._2p7.DeclaredName()}"))
                {
                    voltageLevelStatus = VconnVoltage._2p7;
                }
                else if (voltageLevel.Contains($"{VconnVoltage._0p0.DeclaredName()}"))
                {
                    voltageLevelStatus = VconnVoltage._0p0;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FlowControl, "GenerateReportForOfflineTrace -> " + ex.ToString());
            }

            return voltageLevelStatus;
        }

        /// <summary>
        /// Returns the sampling ratio to use for the current application type.
        /// </summary>
        /// <returns></returns>
        public static UInt32 SetSamplingRatio(UInt32 SamplingRatio, bool isCustomC2EprSamplingRatio = false, uint c2EprSamplingRatio = 100)
        {
            // On C3_DP_SW1e the input is returned unchanged.
            UInt32 ret = SamplingRatio;
            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.C3_DP_SW1e)
                {
                    ret = SamplingRatio;
                }
                else
                {
                    if (!isCustomC2EprSamplingRatio)
                    {
                        // Integer division truncates, so 102 gives 20 and any input below 5 gives
                        // 0.
                        ret = SamplingRatio / 5;
                    }
                    else
                    {
                        // When the custom flag is set, the input ratio is ignored and
                        // c2EprSamplingRatio is returned (100 by default).
                        ret = c2EprSamplingRatio;
                    }
                 
                }
            }
            catch (Exception ec)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ModuleHelper->  SetSamplingRatio()" + ec?.ToString());
            }

            return ret;
        }

        /// <summary>
        ///  get power profiles from source cap pdo
        /// </summary>
        /// <returns></returns>
        public static List<PowerProfile> GetSourcePowerProfiles(PDMessage srcCapPdMsg)
        {
            // Only PDOs whose supply type is 0 are kept, and they are filled in as fixed supplies.
            List<PowerProfile> srcPowerProfs = new List<PowerProfile>();
            try
            {
                for (int PDOnum = 0; PDOnum < srcCapPdMsg.PdoList.Count; PDOnum++)
                {
                    // The constructor arguments only seed the profile; voltage, current, type and
                    // index are overwritten below from the PDO.
                    PowerProfile powerProf1 = new PowerProfile(5.0, 0.1, true,
                        PowerSupplyType.FixedSupply, 0);
                    var ptype = srcCapPdMsg.PdoList[PDOnum].GetPDOElement(PDOEnum.PDO_SupplyType);
                    if (ptype.ParamValue == 0)
                    {
                        var voltage = srcCapPdMsg.PdoList[PDOnum].GetPDOElement(PDOEnum.PDO_Fixed_Voltage_In_5Mv);
                        var current = srcCapPdMsg.PdoList[PDOnum].GetPDOElement(PDOEnum.PDO_Fixed_Max_Current_In_10Ma);
                        powerProf1.Voltage = voltage.DecValue;
                        powerProf1.Current = current.DecValue;
                        powerProf1.supplyType =
                            SelvaDex.PowerSupplyType.FixedSupply;
                        // Index is the 1-based position in the whole PDO list, so skipped PDOs
                        // leave gaps. For example, fixed, other, fixed gives indices 1 and 3. If a
                        // PDO throws, the profiles gathered before it are still returned.
                        powerProf1.Index = PDOnum + 1;
                        srcPowerProfs.Add(powerProf1);
                    }

                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FlowControl, e.ToString());
            }

            return srcPowerProfs;
        }


        /// <summary>
        /// fix list of PDOs received by Consumer
        /// 
        /// </summary>
        /// <param name="VIFSRCPDO"></param>
        /// <returns></returns>
        public static Dictionary<int, VIFComplexType> GetFixedPdoVIF(Dictionary<int, VIFComplexType> VIFSRCPDO, bool skipEprPDO = false)
        {
            // Keys are 1-based positions among fixed-supply PDOs only, and they are counted before
            // the EPR skip.
            Dictionary<int, VIFComplexType> fixedPdoVif = new Dictionary<int, VIFComplexType>();
            int fixedPdoPosition = 0;
            foreach (KeyValuePair<int, VIFComplexType> pdo in VIFSRCPDO)
            {
                if ((PowerSupplyType?)pdo.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_PDO_Type_Backup) == PowerSupplyType.FixedSupply)
                {
                    // Because the position is incremented before skipping, skipped PDOs leave
                    // gaps. For example, fixed PDOs at 5V, 28V and 20V with skipEprPDO set give
                    // keys 1 and 3.
                    fixedPdoPosition++;
                    if (skipEprPDO)
                    {
                        VIFElementClass maxVoltage = pdo.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_SrcCap_PDO_1_FixedSupply_Voltage);
                        // Any fixed PDO whose decoded voltage is 22 or more is left out when
                        // skipEprPDO is true.
                        if (maxVoltage.DecodedVal >= 22)
                            continue;
                    }
                    fixedPdoVif.Add(fixedPdoPosition, pdo.Value);
                }
            }
            return fixedPdoVif;
        }


        public static LSADC_Configuration GetPort1ChannelConfiguration()
        {
            // Returns a new configuration on each call, holding six CC1 channels.
            LSADC_Configuration lSADC_Configuration = new LSADC_Configuration();
            lSADC_Configuration.AddChannelConfiguration(new List<LSADC_Channel>() {LSADC_Channel.CC1_5P0, LSADC_Channel.CC1_4P85, LSADC_Channel.CC1_4P7, LSADC_Channel.CC1_4P15, LSADC_Channel.CC1_VCON, LSADC_Channel.CC1_VCOND });
            return lSADC_Configuration;
        }

        #endregion Common Methods Used For Compliance Test Cases
    }
}
