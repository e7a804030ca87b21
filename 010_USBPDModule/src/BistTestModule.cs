/*
 * Grades USB Power Delivery BIST transmitter behaviour from a decoded capture. GetBISTMessages
 * picks the BIST request, its GoodCrc and the first continuous-mode pattern out of the shared
 * decoder's message list, and derives the pattern's hysteresis voltage levels. The two public
 * Execute methods turn these into numbered sub-results on the caller's PDTestResult. The bit test
 * grades GoodCrc timing, pattern duration and two bit-rate measures. The eye test grades GoodCrc
 * timing, duration, rise/fall times and an eye-mask plot; the plot is retried at other crossing
 * points by re-decoding the file, which replaces the decoder's message list and bBistFound.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TestCaseHelper;
using System.IO;

//! \file   BistTestModule.cs
//! \brief  Class for implementation of BISTTest
namespace USB_PDModule
{
    /// <summary>
    /// This class is for implementation of BISTModule
    /// </summary>
    public class BistTestModule
    {
        /// <summary>
        /// Capture file name kept so GetBistMessageForGivenCCorssPoint can decode the same
        /// recording again at another eye crossing point.
        /// </summary>
        public String Filename = "";
        /// <summary>
        /// Rebuilt on every PlotEyeDiagram call, so it holds only the last plotted pattern and its
        /// mask verdict.
        /// </summary>
        private AppFrameWork.EyeDiagramMaker m_EyeDiagEngine = null;
        /// <summary>
        /// Shared decoder. GetBISTMessages reads and mutates its MsgList, and Init_Msg replaces
        /// that list, so every result depends on the most recent decode.
        /// </summary>
        private PDProtocolDecode m_ProtDec = null;
        /// <summary>
        /// Set by GetBISTMessages, which clears it first, so it reflects only the most recent call
        /// on the same instance.
        /// </summary>
        bool bBistFound = false;
        /// <summary>
        /// Rise/fall measurer bound to the decoder's CC line. Its LowRef_RF, HighRef_RF and
        /// AvgBitInterval must be set from the current BIST pattern before MeasureRiseOrFallTime is
        /// called.
        /// </summary>
        private ElectricalTest m_TimingTest = null;

        /// <summary>
        /// Grades the averaged rise time, fall time and both bit-rate measurements against their
        /// limits.
        /// </summary>
        private USBPDTestEngine m_TestEngine = null;
        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="protDec">Reference to the DecodeProtocol class</param>
        /// <param name="strFileName">Filename</param>
        /// 
        private DUTPowerRole m_RxMasksel = DUTPowerRole.DUT_Power_Neutral;
        bool m_bLimitEyeEn = true;
        /// <summary>
        /// Upper bound on how many bits the rise/fall measurement and the eye plot walk. The
        /// constructor sets it to 2640, so longer patterns are truncated at that index.
        /// </summary>
        int m_iLimitEyeVal = 0;
        /// <summary>
        /// An exception here, for example from reading m_CCLine of a null protDec, is only logged.
        /// The fields assigned after that point stay null, and each later test call then falls into
        /// its own catch.
        /// </summary>
        public BistTestModule(PDProtocolDecode protDec, string strFileName)
        {
            try
            {
                Filename = strFileName;
                m_ProtDec = protDec;
                bBistFound = false;
                m_TimingTest = new ElectricalTest(FWAppObj.FWHost, m_ProtDec.m_CCLine);
                m_TestEngine = new USBPDTestEngine(FWAppObj.FWHost, false);
                m_bLimitEyeEn = true;
                m_iLimitEyeVal = 2640;
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BistTestModule : BistTestModule() -> ", ex);
            }
        }

        /// <summary>
        /// Executes BIST Test first
        /// </summary>
        /// <param name="devType">Device type</param>
        /// <param name="sopType">SOP type</param>
        /// <param name="rxMaskSel">Mask selection</param>
        /// <param name="testObj">Reference own objects</param>
        /// <param name="strFilePathBIST">filename</param>
        /// <param name="msgList">Message list</param>
        /// <param name="bistStartIndex">Index of the BIST request in the message list</param>
        /// <returns>ReturnStatus</returns>
        /// 

        public ReturnStatus ExecuteBIST_Test_TX_BIT(USBPDDeviceType devType, SOP_TYPE sopType, DUTPowerRole rxMaskSel, PDTestResult testObj, string strFilePathBIST, List<PDMessage> msgList, int bistStartIndex = 0)
        {
            // Created with false and never passed on or changed in this method, so callers read
            // the verdicts from testObj, not from this status.
            ReturnStatus retStatus = new ReturnStatus(false);
            try
            {
                
                // Stored for the eye mask used by PlotEyeDiagram. This method does not plot, but
                // the value persists for later calls on the same instance.
                m_RxMasksel = rxMaskSel;
                #region Instant Values
                PDMessage pktBIST_Req = null;
                PDMessage pktBIST_GCRC = null;
                PDMessage pktBIST_Pattern = null;
                // Fills the three packets from m_ProtDec.MsgList and sets bBistFound. Any packet
                // that is not found stays null.
                GetBISTMessages(ref pktBIST_Req, ref  pktBIST_GCRC, ref pktBIST_Pattern);
              
                #endregion

                #region Actual Test
                // bBistFound is set only together with pktBIST_Pattern, so the pattern's fields
                // below can be read without null checks.
                if (bBistFound)
                {
                    testObj.MapPacketDetails(pktBIST_Req, testObj, null, false, "");

                    double steadyStateAmp = 0;
                    // Swing between the hysteresis high and low levels that
                    // UpdateVoltageHysterisisLevel stored on the pattern.
                    steadyStateAmp = pktBIST_Pattern.dMsgVoltMaxHys - pktBIST_Pattern.dMsgVoltMinHys;

                    // Sets the 10% and 90% reference levels for edge detection. Example: a minimum
                    // of 0.2 V and a maximum of 1.2 V give a 1.0 V swing, so the references are
                    // 0.3 V and 1.1 V.
                    m_TimingTest.LowRef_RF = pktBIST_Pattern.dMsgVoltMinHys + 0.1 * steadyStateAmp;
                    m_TimingTest.HighRef_RF = (pktBIST_Pattern.dMsgVoltMinHys + 0.9 * steadyStateAmp);
                    // Average interval over 32 bits, counted in samples, since Execute_fBitrate
                    // multiplies it by the sample interval to get a bit period.
                    m_TimingTest.AvgBitInterval = pktBIST_Pattern.dAvgBitInt_32Bits;


                    TestResult ElectricalResult = TestResult.InProgress;
                    string strRes = "";


                    // Fills ElectricalResult and strRes with the 30–60 ms duration verdict, which
                    // is reported as the "-5" sub-result.
                    ValidateBISTContModeTimer(pktBIST_Pattern, ref ElectricalResult, ref strRes);


                    string strTestName = testObj.TestName;
                    //..........................BIST Message Checks.........//
                    PDTestResult testRes_BIST1 = new PDTestResult(strTestName + "-1", 0);
                    // Assumed to be Pass unless one of the branches below overrides it.
                    testRes_BIST1.TestResult = TestResult.Pass;
                    // When neither a request nor a GoodCrc was seen, the tester never started
                    // BIST, which is reported as InProgress rather than as a UUT failure. Reaching
                    // the next branch means pktBIST_Req is non-null, so reading its msgType there
                    // is safe.
                    if (pktBIST_GCRC == null && pktBIST_Req == null)
                    {
                        testRes_BIST1.UpdateTestResult(TestResult.InProgress);
                        testRes_BIST1.UpdateTestDesc($"Tester failed to initiate {MsgType.BIST}");
                    }
                    else if (pktBIST_GCRC == null)
                        ValidateGoodCRCTimer(msgList, testRes_BIST1, bistStartIndex, pktBIST_Req.msgType, pktBIST_Req.msgTypeSec); // PSPEC V3 : 1.2 PUT : Addition of GCRC checks
                    else
                        testRes_BIST1.UpdateTestDesc("Valid Protocol response for BIST Request");

                    // The response pattern was found, so this check passes outright.
                    PDTestResult testRes_BIST2 = new PDTestResult(strTestName + "-2", 0);
                    testRes_BIST2.UpdateTestDesc("Valid BIST response pattern");
                    testRes_BIST2.TestResult = TestResult.Pass;

                    // These are sub-results "-3" and "-4": the mean bit rate, and the mean
                    // percentage deviation of a sliding 32-bit bit-rate average.
                    PDTestResult testRes_fBitrate = Execute_fBitrate(pktBIST_Pattern, strTestName);
                    PDTestResult testRes_pBitrate = Execute_pBitrate(pktBIST_Pattern, strTestName);

                    // Carries the duration verdict that ValidateBISTContModeTimer computed
                    // earlier.
                    PDTestResult testRes_Duration = new PDTestResult(strTestName + "-5", 0);
                    testRes_Duration.UpdateTestResult(ElectricalResult);
                    testRes_Duration.UpdateTestDesc(strRes);
                    

                    // After Reset, the sub-results are added in number order, -1 through -5.
                    testObj.Reset();
                    testObj.AddTest(testRes_BIST1);
                    testObj.AddTest(testRes_BIST2);
                    testObj.AddTest(testRes_fBitrate);
                    testObj.AddTest(testRes_pBitrate);                    
                    testObj.AddTest(testRes_Duration);             

                }
                else
                {

                    // .............................Test Result....... :  
                    string strDesc = "";

                    // A request with no pattern means the UUT did not answer, so the result is
                    // Fail. No request at all is a tester-side problem, so the result is
                    // InProgress and a rerun is asked for.
                    if (pktBIST_Req != null)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        strDesc = "Could not find BIST response pattern from UUT. Rerun this test";
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.InProgress);
                        strDesc = "Tester failed to send BIST request message. Rerun the test";
                    }
                    testObj?.UpdateTestDesc(strDesc);


                }
                #endregion


              
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BistTestModule : SimulateDetachAnd_CaptureBISTmessage() -> ", ex);
            }
            return retStatus;
        }

        /// <summary>
        /// Retrived Messages related to BIST from -> bMsgList
        /// </summary>
        /// <param name="pktBIST_Req">BIST Req pattern</param>
        /// <param name="pktBIST_GCRC">BIST GoodCrc Pattern</param>
        /// <param name="pktBIST_Pattern">BIST pattern</param>
        private void GetBISTMessages(ref PDMessage pktBIST_Req, ref PDMessage pktBIST_GCRC, ref PDMessage pktBIST_Pattern)
        {
            // Cleared first, so a scan that finds no continuous-mode message leaves it false even
            // after an earlier success on this instance.
            bBistFound = false;

            // Walks the list in order. The request and GoodCrc slots keep the last match seen
            // before the first continuous message, because the loop stops there. Example: [BIST
            // req, GoodCrc, BIST req, Continuous] yields the second request.
            for (int indx = 0; indx < m_ProtDec.MsgList.Count; indx++)
            {
                PDMessage pdMsg = m_ProtDec.MsgList[indx];
                // A BIST message that is not continuous counts as the request. A continuous
                // message of type BIST fails this test and falls through to the third branch.
                if (pdMsg.msgType == MsgType.BIST && pdMsg.msgTypeSec != MsgTypeSec.Continuous)
                {
                    pktBIST_Req = pdMsg;
                }
                else if (pdMsg.msgType == MsgType.GoodCrc)
                {
                    pktBIST_GCRC = pdMsg;
                }
                else if (pdMsg.msgTypeSec == MsgTypeSec.Continuous)
                {
                    // Any continuous-mode message, whatever its type, is taken as the pattern. It
                    // is relabelled as BIST in place, which changes the shared message for every
                    // other reader of MsgList.
                    pdMsg.msgType = MsgType.BIST;
                    bBistFound = true;
                    pktBIST_Pattern = pdMsg;

                    // A stop index past the recording length is pulled back to 10 samples before
                    // the end. The log line runs after this clamp, so it prints the new index.
                    if (pktBIST_Pattern.dStopIndex > m_ProtDec.m_RecLength)
                    {
                        pktBIST_Pattern.dStopIndex = m_ProtDec.m_RecLength - 10;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, @"HSADC stop index mismatch Rec len" + $" {m_ProtDec.m_RecLength} and Sp index {pktBIST_Pattern.dStopIndex}", DebLogIdentifier.Internal);
                    }


                    // Fills dMsgVoltMinHys and dMsgVoltMaxHys, which both the reference levels and
                    // the eye diagram engine rely on.
                    UpdateVoltageHysterisisLevel(pktBIST_Pattern);
           
                    break;  // we will break here as we need only first BIST response pattern
                }
            }
        }


        /// <summary>
        /// Returns the first message at or after bistStartIndex that matches both type and subtype.
        /// It searches the caller's list, not m_ProtDec.MsgList. pdMsgBIST is left unchanged when
        /// nothing matches or when the start index is at or past Count.
        /// </summary>
        private void GetBISTMessageResponseFromMsglist(List<PDMessage> msgList, MsgType searchMsgType, MsgTypeSec searchMsgTypeSec, ref PDMessage pdMsgBIST, int bistStartIndex)
        {
            for (int indx = bistStartIndex; indx < msgList.Count; indx++)
            {
                PDMessage pdMsg = msgList[indx];
                if (pdMsg.msgType == searchMsgType && pdMsg.msgTypeSec == searchMsgTypeSec)
                {
                    pdMsgBIST = pdMsg;
                    break;
                }
            }
        }

        /// <summary>
        /// Grades the pattern's length from its time stamps: 30 to 60 ms inclusive is Pass,
        /// anything else is Fail. Example: start 0.010 s and stop 0.055 s give 45 ms, a Pass; a
        /// stop of 0.075 s gives 65 ms, a Fail. A null message or a non-positive span is reported
        /// as InProgress.
        /// </summary>
        private void ValidateBISTContModeTimer( PDMessage bistRespPdMsg,  ref TestResult resBistDur, ref string strBistDur)
        {
            try
            {
                double dDurationSt = 0;
                if (bistRespPdMsg != null)
                {
                    dDurationSt = bistRespPdMsg.dStopTime - bistRespPdMsg.dStartTime;
                }
                if (dDurationSt > 0)
                {
                    if (dDurationSt >= 30e-3 && dDurationSt <= 60e-3)
                        resBistDur = TestResult.Pass;
                    else
                        resBistDur = TestResult.Fail;

                    // The measured duration is formatted in milliseconds, followed by the limits.
                    strBistDur = "BIST pattern duration " + ModuleHelper.FormatTime(dDurationSt, Units.mS) + $" [Limit : ({30.0d} ~ {60.0d})ms]";
                }
                else
                {
                    resBistDur = TestResult.InProgress;
                    strBistDur = "Invalid time stamp, please report this issue to Northwind support with test data";
                }
                 
                    
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex);
            }
        }


        /// <summary>
        /// Checks the UUT's GoodCrc timing for the BIST request. It locates the request in msgList
        /// from bistStartIndex and asks PDStateMachine.VerifyGoodCRCresponse for the reply. It
        /// passes only when the gap between the end of the request and the start of the reply is
        /// strictly between 25 and 195 µs.
        /// </summary>
        private void ValidateGoodCRCTimer(List<PDMessage> msgList, PDTestResult pdTestResult,int bistStartIndex,MsgType searchMsgType, MsgTypeSec searchMsgTypeSec)
        {
            try
            {
                PDMessage pdMsgBIST = null;
                GetBISTMessageResponseFromMsglist(msgList, searchMsgType, searchMsgTypeSec, ref pdMsgBIST, bistStartIndex);

                if (pdMsgBIST != null)
                {
                    bool bVoltWrong = false;
                    int stIndex = -1;
                    PDMessage pdGoodCrcMessage = PDStateMachine.VerifyGoodCRCresponse(msgList, pdMsgBIST.msgType, bistStartIndex, true, out stIndex, out bVoltWrong); // PSPEC V3 : 1.2 PUT : Addition of GCRC checks

                    // The returned message is also type-checked, so a reply that is not a GoodCrc
                    // counts as a missing GoodCrc.
                    if (pdGoodCrcMessage != null && pdGoodCrcMessage.msgType == MsgType.GoodCrc)
                    {
                        // The gap is taken as an absolute value, so it is graded by size even if
                        // the GoodCrc is time-stamped before the request ends. Example: request
                        // stop 1.000000 s and reply start 1.000120 s give 120 µs, a Pass; 200 µs
                        // fails.
                        double tdiff = Math.Abs(pdGoodCrcMessage.dStartTime - pdMsgBIST.dStopTime);

                        if (tdiff > 25e-6 && tdiff < 195e-6)
                        {
                            pdTestResult.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            pdTestResult.UpdateTestResult(TestResult.Fail);
                            // Prints the measured gap in microseconds with up to four decimals.
                            pdTestResult.UpdateTestDesc($"UUT failed to send {MsgType.GoodCrc.DeclaredName()} within time limit [ X > 25us && X < 195us]. Obtained time {(tdiff * 1e6).ToString("#.####")}us");
                        }
                    }
                    else
                    {
                        pdTestResult.UpdateTestResult(TestResult.Fail);
                        pdTestResult.UpdateTestDesc($"UUT failed to send {MsgType.GoodCrc.DeclaredName()}");
                    }
                }
                else
                {
                    // No request found from bistStartIndex onward means the tester did not send
                    // one, so the result is InProgress rather than Fail.
                    pdTestResult.UpdateTestResult(TestResult.InProgress);
                    pdTestResult.UpdateTestDesc($"Tester failed to initiate {MsgType.BIST.DeclaredName()}");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Executes BIST Test first
        /// </summary>
        /// <param name="devType">Device type</param>
        /// <param name="sopType">SOP type</param>
        /// <param name="rxMaskSel">Mask selection</param>
        /// <param name="eyeCrsPt">Eye crossing point</param>
        /// <param name="testObj">Reference own objects</param>
        /// <param name="strFilePathBIST">filename</param>
        /// <param name="msglist">Message list</param>
        /// <param name="ResetFileNameLst">Clears the list of eye diagram images</param>
        /// <param name="vConnVoltage">VConn voltage used in the image name</param>
        /// <param name="isPDM">Selects the image location</param>
        /// <param name="bistStartIndex">Index of the BIST request in the message list</param>
        /// <returns>ReturnStatus</returns>
        /// 

        public ReturnStatus ExecuteBIST_Test_TX_EYE(USBPDDeviceType devType, SOP_TYPE sopType, DUTPowerRole rxMaskSel, EyeCrossPoint eyeCrsPt, PDTestResult testObj, 
                                                        string strFilePathBIST, List<PDMessage> msglist, bool ResetFileNameLst = true,string vConnVoltage = "", bool isPDM = true, int bistStartIndex = 0)
        {
            // Passed by ref into every PlotEyeDiagram call, so on return it carries the pass/fail
            // verdict, the rerun flag and any errors the plots left in it.
            ReturnStatus retStatus = new ReturnStatus(false);
            try
            {
                m_RxMasksel = rxMaskSel;
                // Eye_All_CrossPoints collects the path of every saved eye image. Passing false
                // keeps the entries from earlier runs.
                if (ResetFileNameLst)
                    ModuleHelper.Eye_All_CrossPoints.Clear();
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, @"Skipped File reset", DebLogIdentifier.Internal);

                #region Instant Values
                PDMessage pktBIST_Req = null;
                PDMessage pktBIST_GCRC = null;
                PDMessage pktBIST_Pattern = null;
                // Runs the same scan as the bit test. It must come before the crossing-point loop,
                // which re-decodes the capture and replaces MsgList.
                GetBISTMessages(ref pktBIST_Req, ref  pktBIST_GCRC, ref pktBIST_Pattern);
                #endregion

                #region Actual Test
                if (bBistFound)
                {
                    /// START
                    m_TimingTest.LowRef_RF = pktBIST_Pattern.dMsgVoltMinHys + 0.1 * (pktBIST_Pattern.dMsgVoltMaxHys - pktBIST_Pattern.dMsgVoltMinHys);
                    // These 10%/90% references feed ExecuteRiseFallTimeMeasurement below, so they
                    // must be set before that call.
                    m_TimingTest.HighRef_RF = (pktBIST_Pattern.dMsgVoltMinHys + 0.9 * (pktBIST_Pattern.dMsgVoltMaxHys - pktBIST_Pattern.dMsgVoltMinHys));
                    m_TimingTest.AvgBitInterval = pktBIST_Pattern.dAvgBitInt_32Bits;
                    /// STOP


                    TestResult ElectricalResult = TestResult.InProgress;
                    string strRes = "";

                    // Duration verdict, reported as the "-4" sub-result in this test.
                    ValidateBISTContModeTimer(pktBIST_Pattern, ref ElectricalResult, ref strRes);

                    string strTestName = testObj.TestName;
                    //..........................BIST Message Checks.........//
                    PDTestResult testRes_BIST1 = new PDTestResult(strTestName + "-1", 0);
                    testRes_BIST1.TestResult = TestResult.Pass;
                    // Same request/GoodCrc grading as the bit test. In the second branch
                    // pktBIST_Req is non-null, because the first branch already caught the case
                    // where both are null.
                    if (pktBIST_GCRC == null && pktBIST_Req == null)
                    {
                        testRes_BIST1.UpdateTestResult(TestResult.InProgress);
                        testRes_BIST1.UpdateTestDesc($"Tester failed to initiate {MsgType.BIST}");
                    }
                    else if (pktBIST_GCRC == null)
                        ValidateGoodCRCTimer(msglist, testRes_BIST1, bistStartIndex, pktBIST_Req.msgType, pktBIST_Req.msgTypeSec); // PSPEC V3 : 1.2 PUT : Addition of GCRC checks
                    else
                        testRes_BIST1.UpdateTestDesc("Valid Protocol response for BIST Request");

                    PDTestResult testRes_BIST2 = new PDTestResult(strTestName + "-2", 0);
                    testRes_BIST2.UpdateTestDesc("Valid BIST response pattern");
                    testRes_BIST2.TestResult = TestResult.Pass;

                    PDTestResult testRes_ED_dur = new PDTestResult(strTestName + "-4", 0);
                    testRes_ED_dur.UpdateTestResult(ElectricalResult);
                    testRes_ED_dur.UpdateTestDesc(strRes);

                    // Rise/fall verdict, reported under the fixed name BMC_PHY_TX_EYE_5 rather
                    // than a name built from strTestName.
                    PDTestResult testRes_ED_RiseTime = ExecuteRiseFallTimeMeasurement(pktBIST_Pattern);

                    // Holds each extra crossing point's verdict in turn. Only the last one
                    // survives the loop, and it is what a total failure reports.
                    PDTestResult testRes_ED_BIST_PATTERN = new PDTestResult("", 0);
                    PDTestResult testRes_ED = new PDTestResult(strTestName + "-3", 0);

                    // The first plot uses the crossing point the caller asked for, together with
                    // the pattern found above.
                    TestResult plotRes = PlotEyeDiagram(pktBIST_Pattern, ref retStatus, eyeCrsPt, vConnVoltage, isPDM);

                    // A Fail from the first plot is not copied into testRes_ED, so the loop below
                    // can still turn it into a pass.
                    if(plotRes == TestResult.Pass)
                    {
                        testRes_ED.TestResult = plotRes;
                        testRes_ED.UpdateTestDesc($"Eye diagram plot passed at Mid Crossing Level.");

                    }
                    else if(plotRes == TestResult.InProgress)
                    {
                        testRes_ED.TestResult = plotRes;
                        testRes_ED.UpdateTestDesc($"{retStatus.GetError()}");
                    }

                    // Check Eye Diagram for other crossing points, if request 
                    for (int eCrssPtCnt = 1; eCrssPtCnt <= 9; eCrssPtCnt++)
                    {
                        // Casts the enum values 1 through 9 in turn. Each iteration re-decodes the
                        // whole capture, replots it and saves another image.
                        var tmpEyeCrsPt = (EyeCrossPoint)eCrssPtCnt;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, DateTime.Now.ToLongTimeString() + ": Eye diagram crossing print : " + tmpEyeCrsPt.DeclaredName(), DebLogIdentifier.Internal);
                  
                        // Replaces both pktBIST_Pattern and m_ProtDec.MsgList. If no pattern is
                        // found at this crossing point, the null reaches PlotEyeDiagram, whose
                        // catch makes that iteration InProgress.
                        pktBIST_Pattern = GetBistMessageForGivenCCorssPoint(tmpEyeCrsPt);
                        testRes_ED_BIST_PATTERN.TestResult = PlotEyeDiagram(pktBIST_Pattern, ref retStatus, tmpEyeCrsPt, vConnVoltage, isPDM);
                        string crsPt = "";
                        // Only the first passing crossing point is recorded. Once testRes_ED is
                        // Pass, later passes leave its result and description alone, though all
                        // nine points are still plotted.
                        if (testRes_ED_BIST_PATTERN.TestResult == TestResult.Pass && testRes_ED.TestResult != TestResult.Pass)
                        {
                            testRes_ED.TestResult = testRes_ED_BIST_PATTERN.TestResult;
                            crsPt = AppFrameWork.EnumHelper.GetEnumDescription(tmpEyeCrsPt);
                            testRes_ED.UpdateTestDesc("Eye diagram plot passed at " + crsPt);
                        }
                      
                    }

                    // If no crossing point passed, the verdict becomes that of the last crossing
                    // point tried, not the one the caller requested.
                    if (testRes_ED.TestResult != TestResult.Pass)
                    {
                        testRes_ED.TestResult = testRes_ED_BIST_PATTERN.TestResult;
                        testRes_ED.UpdateTestDesc("Failed at all crossing points.");
                    }


                    // An InProgress first plot overrides everything above. The error it reports is
                    // whatever retStatus holds after all the plots have run.
                    if(plotRes == TestResult.InProgress)
                    {
                        testRes_ED.TestResult = plotRes;
                        testRes_ED.UpdateTestDesc($"{retStatus.GetError()}");
                    }




                    // Sub-results are added in the order -1, -2, -3, -4, then the rise/fall
                    // result.
                    testObj.Reset();
                    testObj.AddTest(testRes_BIST1);
                    testObj.AddTest(testRes_BIST2);
                    testObj.AddTest(testRes_ED);
                    testObj.AddTest(testRes_ED_dur);            
                    testObj.AddTest(testRes_ED_RiseTime);                
                }
                else
                {

                    // .............................Test Result....... :  
                    string strDesc = "";

                    // Same outcome rule as the bit test: a request without a pattern is a UUT
                    // Fail, and no request is InProgress.
                    if (pktBIST_Req != null)
                        strDesc = "Could not find BIST response pattern from UUT";
                    else
                        strDesc = "Tester failed to send BIST request message. Rerun the test";

                    testObj?.UpdateTestDesc(strDesc);

                    if (pktBIST_Req != null)
                        testObj?.UpdateTestResult(TestResult.Fail);
                    else
                        testObj?.UpdateTestResult(TestResult.InProgress);

                }
                #endregion

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BistTestModule : ExecuteBIST_Test_TX_EYE() -> ", ex);
            }
            return retStatus;


        }

        /// <summary>
        /// Re-decodes the stored capture file into m_ProtDec at the given crossing point and
        /// returns the first continuous-mode pattern. It returns null when no pattern is found or
        /// decoding throws. It also overwrites bBistFound and the shared message list.
        /// </summary>
        private PDMessage GetBistMessageForGivenCCorssPoint(EyeCrossPoint eyeCrsPt)
        {
            PDMessage pktBIST_Req = null;
            PDMessage pktBIST_GCRC = null;
            PDMessage pktBIST_Pattern = null;
            try
            {
                PDProtocolDecode lPDProtocolDecode = new PDProtocolDecode(PD_PORT_Type.SRC_PORT, true);
                // Decoding into m_ProtDec itself is what lets GetBISTMessages below see the new
                // messages, since that method reads only m_ProtDec.MsgList.
                m_ProtDec.Init_Msg(Filename, false, false, eyeCrsPt);
                GetBISTMessages(ref pktBIST_Req, ref  pktBIST_GCRC, ref pktBIST_Pattern);
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BistTestModule : GetBistMessageForGivenCCorssPoint() -> ", ex);
            }

            return pktBIST_Pattern;
        }

        /// <summary>
        /// To measure the Rise Fall time of a given trace
        /// </summary>
        /// <param name="pkt"></param>
        /// <returns></returns>
        private TestCaseHelper.PDTestResult ExecuteRiseFallTimeMeasurement(PDMessage pkt)
        {
            // Measures rise and fall times near the start of the pattern, averages each kind
            // separately and lets m_TestEngine grade the two averages. Edges are sought within
            // ±0.3 bit intervals of each bit start. Bits valued 1 get a second window from 0.25 to
            // 0.75 of the interval, where BMC coding puts the mid-bit transition. Example: a
            // 100-sample interval and a bit start at 1000 give windows 970..1030 and 1025..1075.
            TestCaseHelper.PDTestResult testResult = new PDTestResult("BMC_PHY_TX_EYE_5", 0);
            try
            {

                double dRange_RiseFallTime_StPt = 0.3 * pkt.dAvgBitInt_32Bits;
                double dRange_RiseFallTime_SpPt = 0.25 * pkt.dAvgBitInt_32Bits;

                USBPDTestDetails TestRiseTime = new USBPDTestDetails(true, TestName.RISE_TIME);
                USBPDTestDetails TestFallTime = new USBPDTestDetails(true, TestName.FALL_TIME);

                // Bits past m_iLimitEyeVal are ignored. With the constructor's 2640, the last bit
                // examined has index 2639, and the loop below starts at bit 2.
                int sampleLimit = pkt.BitList.Count;
                if (sampleLimit > m_iLimitEyeVal) // No need to check more bit in this test
                    sampleLimit = m_iLimitEyeVal;

                for (int j = 2; j < sampleLimit; j++)
                {
                    long sampleBitSt = (long)(pkt.BitList[j].StartBitIndex - dRange_RiseFallTime_StPt);
                    // Both ends use the 0.3 factor, so this window is symmetric around the bit
                    // boundary.
                    long sampleBitSp = (long)(pkt.BitList[j].StartBitIndex + dRange_RiseFallTime_StPt);

                    bool isRising = false;
                    double riseFallTime = 0;
                    // A value counts only when the measurer reports success and a non-negative
                    // time. The detected direction decides which list receives it, and it is
                    // scaled by the CC line's sample rate first.
                    if (m_TimingTest.MeasureRiseOrFallTime(sampleBitSt, sampleBitSp, out isRising, out riseFallTime))
                    {
                        if (riseFallTime >= 0)
                        {
                            if (isRising)
                            {
                                TestRiseTime.MeasurementResult.UpdateMeasValue(riseFallTime * m_ProtDec.m_CCLine.Signal.SampleRate);
                            }
                            else
                            {
                                TestFallTime.MeasurementResult.UpdateMeasValue(riseFallTime * m_ProtDec.m_CCLine.Signal.SampleRate);
                            }
                        }
                    }

                    if (pkt.BitList[j].BitValue == 1)
                    {
                        sampleBitSt = (long)(pkt.BitList[j].StartBitIndex + dRange_RiseFallTime_SpPt);
                        // The 0.25 factor times 3 puts the window end three quarters of an
                        // interval past the bit start.
                        sampleBitSp = (long)(pkt.BitList[j].StartBitIndex + 3 * dRange_RiseFallTime_SpPt);

                        isRising = false;
                        riseFallTime = 0;
                        if (m_TimingTest.MeasureRiseOrFallTime(sampleBitSt, sampleBitSp, out isRising, out riseFallTime))
                        {
                            if (riseFallTime >= 0)
                            {
                                if (isRising)
                                {
                                    TestRiseTime.MeasurementResult.UpdateMeasValue(riseFallTime * m_ProtDec.m_CCLine.Signal.SampleRate);
                                }
                                else
                                {
                                    TestFallTime.MeasurementResult.UpdateMeasValue(riseFallTime * m_ProtDec.m_CCLine.Signal.SampleRate);
                                }
                            }
                        }
                    }
                }


                TestRiseTime.MeasurementResult.UpdateAvgMeas();
                m_TestEngine.RiseTime(ref TestRiseTime, TestRiseTime.MeasurementResult.AvgValue);
                //---------------Fall Time---------------
                TestFallTime.MeasurementResult.UpdateAvgMeas();
                m_TestEngine.FallTime(ref TestFallTime, TestFallTime.MeasurementResult.AvgValue);
                    

                // The rise verdict and description are written first, then the fall verdict and
                // description, all into the one result.
                testResult.UpdateTestResult(TestRiseTime.TestResult);
                testResult.UpdateTestDesc(TestRiseTime.GetTestDescription());
                testResult.UpdateTestResult(TestFallTime.TestResult);
                testResult.UpdateTestDesc(TestFallTime.GetTestDescription());

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BistTestModule : ExecuteRiseFallTimeMeasurement() -> ", ex);
            }
            return testResult;

        }

        /// <summary>
        /// finds avg bit rate to compare 
        /// </summary>
        /// <param name="bitList">Bit List</param>
        /// <param name="avgBitInt">Avg bit interval</param>
        /// <returns>Avg Bit Interval</returns>
        private double FindAvgBitInt_32Bits(List<UsbPdBit> bitList, double avgBitInt)
        {
            // Returns the passed-in interval unchanged unless the list has more than 96 bits.
            // Otherwise it averages the 30 start-to-start gaps from bit 66 to bit 96. Example:
            // gaps alternating between 99 and 101 samples average to 100.
            double stdDiff = avgBitInt; // init 
            int indx = 96;  //After SOP Symbold
            Double diffTotal = 0;
            int diffCnt = 0;

            try
            {
                if (bitList.Count > indx)
                {
                    for (int i = 66; i < indx; i++)
                    {
                        diffTotal += (bitList[i + 1].StartBitIndex - bitList[i].StartBitIndex);
                        diffCnt++;
                    }

                    stdDiff = diffTotal / diffCnt;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"USBPD : FindAvgButInt_32Bits() : ", ex);
            }
            return stdDiff;
        }

        /// <summary>
        /// Executes fBitrate
        /// </summary>
        /// <param name="pkt">BIST pattern</param>
        /// <param name="strTestNameBit">SubName for Test</param>
        private PDTestResult Execute_fBitrate(PDMessage pkt, string strTestNameBit)
        {
         

            // Sub-result "-3": the mean bit rate of the pattern.
            PDTestResult testResult_Bitrate = new PDTestResult(strTestNameBit + "-3", 0);
            try
            {

                USBPDTestDetails TestBitRate = new USBPDTestDetails(true, TestName.BIT_RATE_TEST);
                // Seeds the measurement with the rate implied by the 32-bit average. Samples times
                // seconds per sample gives the bit period. Example: 100 samples at 10 ns each is 1
                // µs, which is 1,000,000 bit/s.
                TestBitRate.MeasurementResult.UpdateMeasValue(1 / (pkt.dAvgBitInt_32Bits * pkt.dSampleInt));
                double timeDiff = 0;
                //calculate the actual bit rate
                int sampleLimit = 2650;
                // Caps the count at 2650 bits. Per-bit rates come from the gaps between
                // consecutive bit starts, beginning with the gap from bit 1 to bit 2.
                int sampleCount = pkt.BitList.Count;
                if (sampleCount > sampleLimit)
                    sampleCount = sampleLimit;
                for (int j = 2; j < sampleCount; j++)
                {
                    // Two bits with the same start index give a zero gap, and the division then
                    // yields an infinite rate, which enters the average.
                    timeDiff = (pkt.BitList[j].StartBitIndex - pkt.BitList[j - 1].StartBitIndex) * pkt.dSampleInt;
                    TestBitRate.MeasurementResult.UpdateMeasValue(1 / timeDiff);
                }
                TestBitRate.MeasurementResult.UpdateAvgMeas();
                // The engine grades the average of the seed value and all the per-bit rates.
                m_TestEngine.BitRateTest(ref TestBitRate, TestBitRate.MeasurementResult.AvgValue);

                testResult_Bitrate.UpdateTestResult(TestBitRate.TestResult);
                testResult_Bitrate.UpdateTestDesc(TestBitRate.GetTestDescription());
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"BistTestModule : Execute_fBitrate() -> ", ex);
            }

            return testResult_Bitrate;
        }

        /// <summary>
        /// Executes pBitrate
        /// </summary>
        /// <param name="pkt"></param>
        /// <param name="strTestNameBit"></param>
        private PDTestResult Execute_pBitrate(PDMessage pkt, string strTestNameBit)
        {
            // Sub-result "-4": the mean percentage by which a sliding 32-bit average of the bit
            // rate departs from a reference rate measured over bits 31 to 63.
            PDTestResult testResult_RxBitrate = new PDTestResult(strTestNameBit + "-4", 0);

            try
            {
                USBPDTestDetails TestBitRateP = new USBPDTestDetails(true, TestName.P_BITRATE_TEST);

                double expInterval = (1 / (pkt.dAvgBitInt_32Bits * pkt.dSampleInt));

                MeasResult measResult = new MeasResult();
                // Requires more than 64 bits, because the reference loop reads bits up to index 63
                // and the window loop starts at 64. Otherwise the engine is never called, and the
                // result keeps TestBitRateP's initial verdict.
                if (pkt.BitList.Count > 64)
                {

                    double actualInterval = 0;

                    for (int j = 31; j < 64; j++)
                    {
                        // Computes a rate from each of the 33 gaps ending at bits 31 through 63,
                        // using the CC line's sample interval.
                        actualInterval = (1 / ((pkt.BitList[j].StartBitIndex - pkt.BitList[j - 1].StartBitIndex) * m_ProtDec.m_CCLine.SampleInterval));
                        measResult.UpdateMeasValue(actualInterval);
                    }
                    measResult.UpdateAvgMeas();

                    // A NaN reference average skips the sliding-window part and the engine call.
                    if (!double.IsNaN(measResult.AvgValue))
                    {
                        double stdValue = measResult.AvgValue;

                        double avgCalcFinal = 0;
                        List<double> avgCalcList = new List<double>();
                        List<double> calcBitRate = new List<double>();
                        int lenBits = pkt.BitList.Count;
                        // Windows stop at j = 1000 for long patterns. For shorter ones,
                        // subtracting 33 keeps j + 33 below Count, so the bounds check in
                        // Get_Avg_Bit_Rate passes. Example: 500 bits give lenBits 467, so the last
                        // j is 466 and its window ends at index 498.
                        if (lenBits > 1000)
                            lenBits = 1000;
                        else
                        {
                            lenBits -= 33;
                        }
                        // The starting rate is the 30-gap average over bits 66–96, converted to
                        // bit/s. For lists of 96 bits or fewer, pkt.dAvgBitInt is converted
                        // instead.
                        double getAvgBitRate = FindAvgBitInt_32Bits(pkt.BitList, pkt.dAvgBitInt);
                        getAvgBitRate = (1 / (getAvgBitRate * pkt.dSampleInt));

                        for (int j = 64; j < lenBits; j++)
                        {
                            // Each step updates the running average by one bit: it drops the rate
                            // at bit j, adds the rate at bit j + 32 and reuses the previous
                            // result.
                            getAvgBitRate = Get_Avg_Bit_Rate(pkt.BitList, j, j + 32, getAvgBitRate);
                            calcBitRate.Add(getAvgBitRate);
                            // Absolute deviation in percent. Example: a reference of 300,000 bit/s
                            // and a window average of 303,000 bit/s give 1%.
                            double stdCalc = Math.Abs((getAvgBitRate - stdValue) / stdValue * 100);
                            avgCalcList.Add(stdCalc);
                        }
                        // If the loop produced no windows, Average throws on the empty list. The
                        // catch logs it, and the result keeps its initial state.
                        avgCalcFinal = avgCalcList.Average();
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "#TD.PD.PHY.E4 :: Average bit rate " + (calcBitRate.Average()).ToString(), DebLogIdentifier.Internal);
                        // P_BitRate grades the mean percentage deviation, not a rate.
                        TestBitRateP.MeasurementResult.UpdateMeasValue(avgCalcFinal);
                        TestBitRateP.MeasurementResult.UpdateAvgMeas();
                        m_TestEngine.P_BitRate(ref TestBitRateP, avgCalcFinal);
                    }
                }
                // Runs whether or not grading happened, so a skipped grading still writes
                // TestBitRateP's default verdict and description.
                testResult_RxBitrate.UpdateTestResult(TestBitRateP.TestResult);
                testResult_RxBitrate.UpdateTestDesc(TestBitRateP.GetTestDescription());
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"BistTestModule : Execute_fBitrate() -> ", ex);
            }
            return testResult_RxBitrate;
        }

        /// <summary>
        /// Incremental Bit interval average method
        /// </summary>
        /// <param name="bitLst">bit List</param>
        /// <param name="iStInd">Start index</param>
        /// <param name="iSpInd">Stop Index</param>
        /// <param name="dAvgBitRate">avg bit Rate</param>
        /// <returns></returns>
        private double Get_Avg_Bit_Rate(List<UsbPdBit> bitLst, int iStInd, int iSpInd, double dAvgBitRate)
        {
            // Removes one per-bit rate from a 32-value average and adds another. First (avg·32 −
            // rate at iStInd)/31 gives the mean of the other 31 values; then (that·31 + rate at
            // iSpInd)/32 gives the new average. Example: avg 300,000, outgoing 310,000, incoming
            // 290,000 give (9,600,000 − 310,000 + 290,000)/32 = 299,375. Returns 0 when iSpInd + 1
            // is not below Count.
            double dRes = 0;
            try
            {
                if (iSpInd + 1 < bitLst.Count)
                {
                    double spInt = 0;
                    double edInt = 0;
                    double sampRate = 0;

                    // Both rates use the gap before the indexed bit, so iStInd must be at least 1.
                    spInt = 1 / ((bitLst[iStInd].StartBitIndex - bitLst[iStInd - 1].StartBitIndex) * m_ProtDec.m_CCLine.SampleInterval);
                    edInt = 1 / ((bitLst[iSpInd].StartBitIndex - bitLst[iSpInd - 1].StartBitIndex) * m_ProtDec.m_CCLine.SampleInterval);
                    sampRate = (dAvgBitRate * 32 - spInt) / 31;
                    dRes = (sampRate * 31 +edInt) / 32;
                }
                else
                    dRes = 0;
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"BistTestModule : Get_Avg_Bit_Rate() -> ", ex);
            }
             

            return dRes;
        }

        /// <summary>
        /// Find the Vhigh and Vlow based on bit pattern
        /// </summary>
        private void UpdateVoltageHysterisisLevel(PDMessage pkt)
        {
            // Asks ModuleHelper.CalculateVHighVLow for the low and high levels over the pattern's
            // sample span, seeded with the message's min and max voltages. The Hys fields are
            // written only when it reports success; otherwise they keep their previous values.
            try
            {
                double lowlevel = pkt.dMsgVoltMin;
                double highlevel = pkt.dMsgVoltMax;

                if (ModuleHelper.CalculateVHighVLow(m_ProtDec.m_CCLine.Signal, (long)pkt.dStartIndex, (long)pkt.dStopIndex,
                pkt.dMsgVoltMin, pkt.dMsgVoltMax, out lowlevel, out highlevel))
                {
                    pkt.dMsgVoltMinHys = lowlevel;
                    pkt.dMsgVoltMaxHys = highlevel;
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BistTestModule : UpdateVoltageHysterisisLevel() -> ", ex);
            }
        

        }

        /// <summary>
        /// PlotEyeDiagram for TX BIST Eye Diagram Test
        /// </summary>
        /// <param name="pktBIST_Pattern">BIST Message</param>
        /// <param name="retStatus">Reference To return status</param>
        /// <param name="eyeCrsPt">Eye crossing point</param>
        /// <param name="vConnVoltage">VConn voltage used in the image name</param>
        /// <param name="isPDM">Selects the image location</param>
        /// <returns>Test Verdict PASS/FAIL</returns>
        public TestResult PlotEyeDiagram(PDMessage pktBIST_Pattern,ref ReturnStatus retStatus, EyeCrossPoint eyeCrsPt, string vConnVoltage = "", bool isPDM = true)
        {
            // InProgress is returned whenever no verdict is reached: fewer than four bits, an
            // exception, or an image that could not replace an older file.
            TestResult TestRes_ED = TestResult.InProgress;

            try
            {

                string locationFileName = "";

                // Fixed to true, which selects the Tx mask vertices below and is also passed to
                // the mask constructor.
                bool bUse3dBLimt = true; // PSPEC_30__12_1__V2__WithEvent	TD.PD.Phy.E3

                // The mask depends on m_RxMasksel. A direct caller gets the value from the last
                // Execute call, or DUT_Power_Neutral on a fresh instance.
                BISTEyeMask BistEyeMask = new BISTEyeMask(bUse3dBLimt, m_RxMasksel);

                // A null pattern throws here, inside the try, so the method returns InProgress.
                m_EyeDiagEngine = new AppFrameWork.EyeDiagramMaker(m_ProtDec.m_CCLine.Signal, pktBIST_Pattern.dAvgBitInt_32Bits, pktBIST_Pattern.dStartIndex, pktBIST_Pattern.dStopIndex, pktBIST_Pattern.dMsgVoltMinHys, pktBIST_Pattern.dMsgVoltMaxHys, BistEyeMask.MaskmMinVoltage, BistEyeMask.MaskmMaxVoltage);

                if (bUse3dBLimt)
                    BistEyeMask.AddTxOneMaskVertexData(m_EyeDiagEngine);
                else
                    BistEyeMask.AddRxOneMaskVertexData(m_EyeDiagEngine);

                // Caps the bits at m_iLimitEyeVal, the same limit the rise/fall measurement uses.
                int cntBit = pktBIST_Pattern.BitList.Count;
                if (cntBit > m_iLimitEyeVal)
                    cntBit = m_iLimitEyeVal;
              
                List<EyeUI> eyeUIList = new List<EyeUI>();

                if(cntBit > 3)
                {                    
                    // Builds one unit interval per consecutive pair of bit starts, beginning with
                    // bits 1→2, so N bits give N−2 intervals. Example: 2640 bits give 2638
                    // intervals.
                    for (int index = 2 ; index < cntBit; index++)
                    {
                        EyeUI tmpUIStPt = new EyeUI(pktBIST_Pattern.BitList[index - 1].StartBitIndex, pktBIST_Pattern.BitList[index].StartBitIndex);
                        eyeUIList.Add(tmpUIStPt);
                    }

                    m_EyeDiagEngine.PlotEyeDiagram(eyeUIList, pktBIST_Pattern.dAvgBitInt_32Bits, 1);
                    
                    int edHeight = ModuleHelper.EYE_DIAG_HEIGHT;
                    int edWidth = ModuleHelper.EYE_DIAG_WIDTH;

                    Bitmap edBMap = m_EyeDiagEngine.DrawEyeDiagramBitMap(edHeight, edWidth);

                    // The verdict comes only from the engine's mask check. retStatus, including
                    // its rerun flag, is overwritten with it on every plot.
                    if (m_EyeDiagEngine.IsMaskViolated)
                    {
                           
                        retStatus.PDCtestRes = TestResult.Fail;
                        retStatus.ReqRerun = true;
                        TestRes_ED = TestResult.Fail;
                    }
                    else
                    {
                      
                        retStatus.PDCtestRes = TestResult.Pass;
                        retStatus.ReqRerun = false;
                        TestRes_ED = TestResult.Pass;
                    }

                    if (edBMap != null)
                    {
                        string edImgLocation = ModuleHelper.ED_SelPkt_Filename_FULL;
                        if (isPDM)
                        {
                            edImgLocation = ModuleHelper.ED_SelPkt_Filename_FULL_PDM;
                        }
                       
                        

                        string tmpFileLocationPath = System.IO.Path.GetDirectoryName(edImgLocation);
                        string tmpFileLocation = System.IO.Path.GetFileNameWithoutExtension(edImgLocation);
                        string tmpFileExt = System.IO.Path.GetExtension(edImgLocation);

                        if (!Directory.Exists(tmpFileLocationPath))
                        {
                            Directory.CreateDirectory(tmpFileLocationPath);
                        }

                        // Uses the current local time as text, with '/' and ':' replaced so it can
                        // sit in a file name. Its exact format follows the machine's culture
                        // settings.
                        string tmpEDIMG = DateTime.Now.ToString();
                        tmpEDIMG = tmpEDIMG.Replace("/", ".");
                        tmpEDIMG = tmpEDIMG.Replace(":", "-");

                        // For Source DUTs, vConnVoltage goes into the name directly before the
                        // verdict; other device types leave it out.
                        if (ModuleHelper.DUTType == USBPDDeviceType.Source)
                        {
                            locationFileName = tmpFileLocationPath + "\\" + tmpFileLocation + "_" + eyeCrsPt.DeclaredName() + "_"+ vConnVoltage + TestRes_ED.DeclaredName() + "__" + tmpEDIMG + tmpFileExt;
                        }
                        else
                        {
                            locationFileName = tmpFileLocationPath + "\\" + tmpFileLocation + "_" + eyeCrsPt.DeclaredName() + "_" +  TestRes_ED.DeclaredName() + "__" + tmpEDIMG + tmpFileExt;
                        }
                        bool bFileDeted = false;
                        // The incoming flag is ignored; the helper returns true when no file
                        // exists at that path or the file was deleted.
                        bFileDeted = DeleteFileIfExist(locationFileName, bFileDeted);

                        if (bFileDeted)
                        {
                            // An image path is added to Eye_All_CrossPoints only after the
                            // timestamped file has been written.
                            edBMap.Save(locationFileName);
                            ModuleHelper.Eye_All_CrossPoints.Add(locationFileName);
                        }
                        else
                        {
                            // Downgrades even a Pass to InProgress. ExecuteBIST_Test_TX_EYE lets
                            // an InProgress first plot override every other result.
                            TestRes_ED = TestResult.InProgress;
                            retStatus.UpdateError("Could not delete previous run capture");
                        }
                        // The fixed image path is rewritten for every passing plot and for the mid
                        // crossing point, so it ends up holding the last such plot.
                        if (TestRes_ED == TestResult.Pass || eyeCrsPt == EyeCrossPoint.CrossPt_Mid)
                            edBMap.Save(edImgLocation);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"BistTestModule : PlotEyeDiagram() -> ", ex);
            }
            return TestRes_ED;

        }





        /// <summary>
        /// Utility function to Delete any image location -> adds 64 File does not found -> for first time creation
        /// </summary>
        /// <param name="imgLocationUpd">image location</param>
        /// <returns></returns>
        private static bool DeleteFileIfExist(string imgLocationUpd, bool bFileDeted)
        {
            // Returns true when the path has no file or the file was deleted. Returns false when
            // any exception occurs, such as a file that is in use. The incoming flag value is
            // overwritten on every path.
            try
            {
                if (File.Exists(imgLocationUpd))
                {
                    File.Delete(imgLocationUpd);
                    bFileDeted = true;
                }
                else
                    bFileDeted = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, @"DeleteFileIfExist -> " + ex.ToString(), DebLogIdentifier.Internal);
                bFileDeted = false;
            }
            return bFileDeted;
        }
    }
}
