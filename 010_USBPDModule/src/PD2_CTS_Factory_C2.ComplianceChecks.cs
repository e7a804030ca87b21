/*
 * Examines captured USB Power Delivery message lists and VBUS/VCONN samples, then records
 * compliance verdicts on a PDTestResult. Most validators walk the message list in order and look
 * for a trigger message, such as a tester PR_Swap, a Get_Source_Cap, a Hard_Reset or a BIST. They
 * then classify what follows it (GoodCRC, Wait, Accept/Reject, resets, Source_Cap) and write the
 * verdict through UpdateTestResult, UpdateTestDesc, AddTest or AddSecTest. The timing checks turn
 * packet tick indexes and times into seconds and compare them with fixed limits, reading voltage
 * data from the shared RTDataManager. Other helpers drive the controller: they send a DR_Swap,
 * reset and capture HSADC noise traces, and poll the CC-line stream until a BIST end packet
 * appears or traffic goes quiet.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using SelvaDex;
using System.Windows.Forms;
using TestCaseHelper;
using System.Net.Http;
using Newtonsoft.Json;
using System.IO;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        #region PDCompliance Checks

        #region  PR_Swap_CM3
        /// <summary>
        /// bPrsSupport decides which response passes. With support, Accept passes and
        /// Reject/Not_Supported fails, or becomes a Warning when iUpdateCustResult equals
        /// (int)TestResult.Pass. Without support, Reject/Not_Supported passes and Accept fails.
        /// IsAcceptpacket reports whether an Accept was classified, whatever the verdict.
        /// </summary>
        public void Validate_PR_Swap(PDTestResult testObj, List<SelvaDex.PDMessage> MsgList, bool bPrsSupport, out bool IsAcceptpacket, int iUpdateCustResult = -1)
        {
            // An out parameter must be assigned before the try, so callers still get false when an
            // exception is caught.
            IsAcceptpacket = false;
            try
            {
                // An empty capture falls to the else branch and gives Information with a rerun
                // request, with no scanning.
                if (MsgList.Count > 0)
                {
                    // bPRSPktFound means some tester PR_Swap was seen. isWaitMsgCaptured means a
                    // Wait followed the DUT's GoodCRC. bUnexpMsgfound means a non-Wait response
                    // after the GoodCRC was classified.
                    bool bPRSPktFound = false;
                    bool isWaitMsgCaptured = false;
                    bool bUnexpMsgfound = false;
                    // Every tester PR_Swap on SOP in the list is evaluated in turn, so with
                    // several attempts each later verdict is applied after the earlier ones.
                    for (int i = 0; i < MsgList.Count; i++)
                    {
                        // Only SOP packets are considered, so PR_Swap traffic on SOP' or SOP'' is
                        // ignored as a trigger.
                        if (MsgList[i].msgType == SelvaDex.MsgType.PR_Swap && MsgList[i].IsTesterMsg == true && MsgList[i].sopType == SelvaDex.SOP_TYPE.SOP)
                        {
                            bPRSPktFound = true;
                            int j = i + 1;
                            if (j < MsgList.Count)
                            {
                                // A PR_Swap straight after another PR_Swap means the first got no
                                // GoodCRC. Continuing lets the loop's i++ land on the repeat,
                                // which is then evaluated as the new trigger.
                                if (MsgList[j].msgType == SelvaDex.MsgType.PR_Swap && MsgList[j].sopType == SelvaDex.SOP_TYPE.SOP)
                                {
                                    continue; // all good wait for more messages in the list
                                }
                                else if (MsgList[j].msgType == SelvaDex.MsgType.GoodCRC && MsgList[j].sopType == SelvaDex.SOP_TYPE.SOP)
                                {
                                    //Following code is added to address need of having WAIT MSG as FW is not going to retransmit ..
                                    j = j + 1;
                                    // j now points past the GoodCRC, at the DUT's actual answer to
                                    // the swap request.
                                    if (j < MsgList.Count)
                                    {
                                        // On Wait, i jumps to the Wait index so scanning resumes
                                        // after it. For example, PR_Swap(0), GoodCRC(1), Wait(2)
                                        // gives i=2, and the next iteration looks at index 3 for a
                                        // retried PR_Swap.
                                        if (MsgList[j].msgType == MsgType.Wait && MsgList[j].sopType == SOP_TYPE.SOP)
                                        {
                                            isWaitMsgCaptured = true;
                                            i = j;
                                            continue;
                                        }
                                        else
                                        {
                                            // Set before classifying, so any real response, good
                                            // or bad, suppresses the closing Wait-only Information
                                            // message.
                                            bUnexpMsgfound = true;
                                            //expected accept packets from the DUT. Some DUT may not respond...
                                            if (bPrsSupport == true)
                                            {
                                                if (MsgList[j].msgType == SelvaDex.MsgType.Accept && MsgList[j].sopType == SelvaDex.SOP_TYPE.SOP)
                                                {
                                                    IsAcceptpacket = true;
                                                    testObj.UpdateTestResult(TestResult.Pass);
                                                }
                                                else if ((MsgList[j].msgType == SelvaDex.MsgType.Reject || MsgList[j].msgType == SelvaDex.MsgType.Not_Supported) && MsgList[j].sopType == SelvaDex.SOP_TYPE.SOP)
                                                {
                                                    // With the default of -1 this never matches, so a
                                                    // rejection fails unless the caller passes
                                                    // (int)TestResult.Pass to downgrade it to a Warning.
                                                    if (iUpdateCustResult == (int)TestResult.Pass)
                                                    {
                                                        testObj.UpdateTestResult(TestResult.Warning);
                                                        testObj.UpdateTestDesc("DUT rejected power role swap message. This behaviour is considered as WARNING.");
                                                    }
                                                    else
                                                    {
                                                        testObj.UpdateTestResult(TestResult.Fail);
                                                        testObj.UpdateTestDesc("DUT rejected power role swap message");
                                                    }
                                                }
                                                else if ((MsgList[j].msgType == SelvaDex.MsgType.Soft_Reset || MsgList[j].msgType == SelvaDex.MsgType.Hard_Reset) && MsgList[j].sopType == SelvaDex.SOP_TYPE.SOP)
                                                {
                                                    // Resets only add an Information detail row. The
                                                    // overall result is left as it was, so the run is
                                                    // reported as needing a rerun rather than failed
                                                    // here.
                                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[j], "DUT sent" + MsgList[j].msgType.DeclaredName() + " message. Please rerun the test", TestResult.Information));
                                                }
                                                else
                                                {
                                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[j], "DUT sent unexpected message: " + MsgList[j].msgType.DeclaredName(), TestResult.Fail));
                                                }
                                            }
                                            else
                                            {
                                                // Without PR_Swap support, a refusal is the
                                                // compliant answer and passes.
                                                if ((MsgList[j].msgType == SelvaDex.MsgType.Reject || MsgList[j].msgType == SelvaDex.MsgType.Not_Supported) && MsgList[j].sopType == SelvaDex.SOP_TYPE.SOP)
                                                {
                                                    testObj.UpdateTestResult(TestResult.Pass);
                                                }
                                                else if (MsgList[j].msgType == SelvaDex.MsgType.Accept && MsgList[j].sopType == SelvaDex.SOP_TYPE.SOP)
                                                {
                                                    // IsAcceptpacket is still set here, so the caller
                                                    // learns that the roles may have swapped even though
                                                    // the verdict is Fail.
                                                    IsAcceptpacket = true;
                                                    testObj.UpdateTestResult(TestResult.Fail);
                                                    testObj.UpdateTestDesc("DUT accepted power role swap message");
                                                }
                                                else if ((MsgList[j].msgType == SelvaDex.MsgType.Soft_Reset || MsgList[j].msgType == SelvaDex.MsgType.Hard_Reset) && MsgList[j].sopType == SelvaDex.SOP_TYPE.SOP)
                                                {
                                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[j], "DUT sent" + MsgList[j].msgType.DeclaredName() + " message. Please rerun the test", TestResult.Information));
                                                }
                                                else
                                                {
                                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[j], "DUT sent unexpected message: " + MsgList[j].msgType.DeclaredName(), TestResult.Fail));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The GoodCRC was the last captured message, so no answer
                                        // from the DUT exists in the list and the check fails.
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("DUT does not respond for power role swap message");
                                    }
                                }
                                else if ((MsgList[j].msgType == SelvaDex.MsgType.Soft_Reset || MsgList[j].msgType == SelvaDex.MsgType.Hard_Reset) && MsgList[j].sopType == SelvaDex.SOP_TYPE.SOP)
                                {
                                    // A reset in place of the GoodCRC is reported as Information,
                                    // not as a failure.
                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[j], "DUT sent" + MsgList[j].msgType.DeclaredName() + " message. Please rerun the test", TestResult.Information));
                                }
                                else
                                {
                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[j], "DUT sent unexpected message: " + MsgList[j].msgType.DeclaredName(), TestResult.Fail));
                                }
                            }
                            else
                            {
                                // The PR_Swap was the last captured message, so no GoodCRC could
                                // follow it.
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("No GoodCRC message received from DUT");
                            }
                        }
                        continue;
                    }
                    // Summary after the scan: no tester PR_Swap at all means the capture missed
                    // the exchange.
                    if (bPRSPktFound == false)
                    {
                        testObj.UpdateTestResult(TestResult.Information);
                        testObj.UpdateTestDesc("Could not capture the message, Verify the protocol capture and re-run the test if required.");
                    }
                    else
                    {
                        if (bUnexpMsgfound == false)
                        {
                            // This runs only when every evaluated attempt got a Wait and none got
                            // a real response, meaning the tester never retried.
                            if (isWaitMsgCaptured == true)
                            {
                                testObj.UpdateTestResult(TestResult.Information);
                                testObj.UpdateTestDesc("Tester did not re-initiate PR_Swap message after receiving WAIT message from DUT.");
                            }
                        }
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Information);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.");
                }
            }
            catch (Exception exe)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : CheckDRS_DUT_UFP_To_DFP() -> ", exe);
            }
        }
        #endregion

        #region - Fixed

        /// <summary>
        /// A state machine over the list. The first BIST message of any sub-type arms it and sets
        /// Pass directly on the TestResult property. A later BIST whose secondary type is also BIST
        /// adds a Fail detail row and stops the scan.
        /// </summary>
        public void Validate_BIST_CM2(PDTestResult testObj, List<SelvaDex.PDMessage> MsgList)
        {
            try
            {
                if (MsgList.Count > 0)
                {
                    bool IsPowerCardPwrMsfound = false;
                    bool iscmmforfound = false;
                    for (int i = 0; i < MsgList.Count; i++)
                    {
                        // Until the first BIST is seen, every other message is skipped. Afterwards
                        // only BIST messages are inspected.
                        if (!IsPowerCardPwrMsfound)
                        {
                            if (MsgList[i].msgType == MsgType.BIST)
                            {
                                IsPowerCardPwrMsfound = true;
                                testObj.TestResult = TestResult.Pass;
                            }
                        }
                        else
                        {
                            if (MsgList[i].msgType == MsgType.BIST)
                            {
                                if (MsgList[i].msgTypeSec == MsgTypeSec.BIST)
                                {
                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[i], "DUT sent BIST mode2 response when operating in voltage >5V", TestResult.Fail));
                                    iscmmforfound = true;
                                    break;
                                }
                            }
                        }
                    }
                    // When no BIST was found the result is not touched. If it is still Information
                    // on entry, only the rerun description is added.
                    if (testObj.TestResult == TestResult.Information)
                    {
                        testObj.UpdateTestDesc("Could not complete, Re-run the test.");
                    }
                }
                else
                {
                    // An empty capture gives Information without scanning.
                    testObj.UpdateTestResult(TestResult.Information);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.");
                }

            }
            catch (Exception ) { }
        }
        #endregion

        #region - Chk ProtGscRet


        /// <summary>
        /// Expected sequence: tester Get_Source_Cap, DUT GoodCRC, any tester or GoodCRC traffic,
        /// the DUT's Source_Cap(s), the tester's GoodCRC, then a DUT Hard_Reset. The Hard_Reset
        /// must come no sooner than 24 ms after the DUT's GoodCRC, or 30 ms for a DFP_Adapter DUT.
        /// </summary>
        public void ValidateGetSrcCaps_ProtGscRec(PDTestResult testObj, List<SelvaDex.PDMessage> MsgList)
        {
            try
            {
                if (MsgList.Count > 0)
                {
                    bool bGetSrcPktFound = false;
                    bool bUnexpMsgfound = false;
                    PDMessage goodCRCmsg = null;
                    for (int i = 0; i < MsgList.Count; i++)
                    {
                        // Any tester Get_Source_Cap starts an evaluation, whatever its SOP type.
                        if (MsgList[i].msgType == MsgType.Get_Source_Cap && MsgList[i].IsTesterMsg)
                        {
                            bGetSrcPktFound = true;
                            int j = i + 1;
                            if (j < MsgList.Count)
                            {
                                if (MsgList[j].msgType == MsgType.Get_Source_Cap && MsgList[j].IsTesterMsg)
                                {
                                    // Setting i to j-1 makes the loop's increment land on the
                                    // repeated request, which then becomes the trigger. The i = j
                                    // step below is skipped on this path.
                                    i = j - 1;
                                    continue;
                                }
                                else if (MsgList[j].msgType == MsgType.GoodCRC && MsgList[j].IsTesterMsg == false)
                                {
                                    // The DUT's GoodCRC stop time is the reference point for the
                                    // Hard_Reset timing measured further down.
                                    goodCRCmsg = MsgList[j];
                                    j = j + 1;
                                    if (j < MsgList.Count)
                                    {
                                        // On Wait no verdict is written. Stepping j back to the
                                        // GoodCRC makes the later i = j resume scanning just after
                                        // it.
                                        if (MsgList[j].msgType == MsgType.Wait)
                                        {
                                            bUnexpMsgfound = true;
                                            j = j - 1;
                                        }
                                        else
                                        {
                                            // Skips GoodCRCs and tester messages. Reaching the end
                                            // of the list here means the capture was cut short, so
                                            // the method reports Information and returns at once.
                                            while (MsgList[j].msgType == MsgType.GoodCRC || MsgList[j].IsTesterMsg == true) // To check tGoodCRC Spec
                                            {
                                                j++;
                                                if (j >= MsgList.Count)
                                                {
                                                    testObj.UpdateTestResult(TestResult.Information);
                                                    testObj.UpdateTestDesc("Found incomplete message capture, Verify the protocol capture and re-run the test if required");
                                                    return;
                                                }
                                            }

                                            // Skips every DUT Source_Cap (retries included), so j
                                            // lands on whatever followed the last one.
                                            while (MsgList[j].msgType == MsgType.Source_Cap && MsgList[j].IsTesterMsg == false) // To check GetSrcCap during PName_Assert
                                            {
                                                j++;
                                                if (j >= MsgList.Count)
                                                {
                                                    testObj.UpdateTestResult(TestResult.Information);
                                                    testObj.UpdateTestDesc("Found incomplete message capture, Verify the protocol capture and re-run the test if required");
                                                    return;
                                                }
                                            }

                                            // After the last Source_Cap, the tester's GoodCRC must
                                            // come next. Anything else is treated as an unexpected
                                            // sequence with an Information verdict.
                                            if (MsgList[j].msgType == MsgType.GoodCRC && MsgList[j].IsTesterMsg) //check for tester sending Goodcrc to DUTs last SRC Cap
                                            {
                                                j++;
                                                if (j < MsgList.Count)
                                                {
                                                    if (MsgList[j].msgType == MsgType.Hard_Reset)
                                                    {
                                                        // Times are in seconds. For example, a GoodCRC
                                                        // stopping at 1.000 and a Hard_Reset starting at
                                                        // 1.026 gives 0.026, which passes the 0.024 limit
                                                        // but fails the 0.030 limit used for DFP_Adapter.
                                                        double dTimeInBtwn = Math.Abs(MsgList[j].dStartTime - goodCRCmsg.dStopTime);
                                                        double dTimeLimit = 0.024;
                                                        if (DUTType == USBPDDeviceType.DFP_Adapter)
                                                            dTimeLimit = 0.030;

                                                        if (dTimeInBtwn >= dTimeLimit)// ==> DUT Sented HardReset with in 24ms... Fail
                                                            testObj.UpdateTestResult(TestResult.Pass);
                                                        else
                                                        {
                                                            testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[j], "DUT initiated hardreset message in " + ModuleHelper.FormatTime(dTimeInBtwn, Units.mS) + ", Limit:[" + ModuleHelper.FormatTime(dTimeLimit, Units.mS) + "]", TestResult.Fail));
                                                        }
                                                    }
                                                    else if (MsgList[j].msgType == MsgType.Soft_Reset && MsgList[j].IsTesterMsg == false)
                                                    {
                                                        // A Soft_Reset from the DUT is both written as the
                                                        // overall Fail and added as a packet detail row.
                                                        testObj.UpdateTestResult(TestResult.Fail);
                                                        testObj.UpdateTestDesc("DUT sent Soft Rest message instead of Hard reset message");
                                                        testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[j], "DUT sent Soft Rest message instead of Hard reset message", TestResult.Fail));
                                                    }
                                                    else if ((MsgList[j].msgType == MsgType.Request) && (MsgList[j].IsTesterMsg))
                                                    {
                                                        // A tester Request here means the tester itself
                                                        // deviated, so the row is Information rather than a
                                                        // DUT failure.
                                                        testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[j], "Tester sent unexpected REQUEST message. Update the Firmware and test again", TestResult.Information));
                                                    }
                                                    else
                                                    {
                                                        testObj.UpdateTestResult(TestResult.Information);
                                                        testObj.UpdateTestDesc("Found unexpected message, Verify the protocol capture and re-run the test if required");
                                                    }
                                                }
                                                else
                                                {
                                                    // The tester's GoodCRC was the last captured
                                                    // message, so no Hard_Reset is in the list.
                                                    testObj.UpdateTestResult(TestResult.Fail);
                                                    testObj.UpdateTestDesc("No Hard reset message received from DUT or incomplete message capture, Verify the protocol capture and confirm the failure");
                                                }
                                            }
                                            else
                                            {
                                                testObj.UpdateTestResult(TestResult.Information);
                                                testObj.UpdateTestDesc("Found unexpected message, Verify the protocol capture and re-run the test if required");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("DUT does not respond for Get_Source_Caps message");
                                    }
                                }
                                else if (MsgList[j].msgType == MsgType.Soft_Reset || MsgList[j].msgType == MsgType.Hard_Reset)
                                {
                                    // Resets right after Get_Source_Cap are informational only,
                                    // and the overall result is left unchanged.
                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[j], "DUT sent" + MsgList[j].msgType.DeclaredName() + " message. Verify the protocol capture and rerun the test if required", TestResult.Information));
                                }
                                else
                                {
                                    testObj.AddTest(testObj.MapPacketDetail_PD3(MsgList[j], "DUT sent unexpected message: " + MsgList[j].msgType.DeclaredName(), TestResult.Fail));
                                }
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Information);
                                testObj.UpdateTestDesc("No GoodCRC message received from DUT, Verify the protocol capture and rerun the test if required");
                            }
                            // Moves the outer loop past the messages consumed by this evaluation,
                            // so they are not re-examined as triggers.
                            i = j;
                        }
                        continue;
                    }
                    // Nothing in the list matched a tester Get_Source_Cap, so the capture is
                    // reported as incomplete.
                    if (bGetSrcPktFound == false)
                    {
                        testObj.UpdateTestResult(TestResult.Information);
                        testObj.UpdateTestDesc("Could not capture the message, Verify the testsetup and re-run the test.");
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Information);
                    testObj.UpdateTestDesc("Could not capture the message, Verify the setup and re-run the test.");
                }
            }
            catch (Exception exe)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : CheckDRS_DUT_UFP_To_DFP() -> ", exe);
            }
        }

        #endregion
        #region - Chk Hreset
        /// <summary>
        /// Finds the first Hard_Reset whose sender matches Istesterpkt (tester by default) and the
        /// first DUT Source_Cap after it. It then measures the VBUS drop, the time to Vsafe0V, the
        /// time until VBUS recovers and the time from recovery to Source_Cap. Tick differences are
        /// divided by 1e10 to give seconds.
        /// </summary>
        public void Validate_HardReset(List<SelvaDex.PDMessage> MsgList, PDTestResult testObj, double dVBUSVolt = 5.0, bool Istesterpkt = true)
        {
            try
            {
                // secTest is used only for the missing-packet outcomes. There its result and
                // description are copied onto testObj before returning.
                PDSecTest secTest = new PDSecTest("PROT_PROC_HR_TSTR", "", TestResult.Unknown);
                PDMessage hresetPkt = null;
                PDMessage srcCap = null;
                bool FirstPktFound = false;


                #region : Check : Requested DUT should send Hard Reset pkt..

                // After the Hard_Reset is found, only a DUT Source_Cap is looked for, and the
                // first one ends the scan.
                for (int i = 0; i < MsgList.Count; i++)
                {
                    if (FirstPktFound == false)
                    {
                        if (MsgList[i].IsTesterMsg == Istesterpkt && MsgList[i].msgType == MsgType.Hard_Reset)
                        {
                            hresetPkt = MsgList[i];
                            FirstPktFound = true;
                        }
                    }
                    else
                    {
                        if (FirstPktFound && MsgList[i].IsTesterMsg == false && MsgList[i].msgType == MsgType.Source_Cap)
                        {
                            srcCap = MsgList[i];
                            break;
                        }
                    }

                }
                // A missing Hard_Reset fails when the DUT was expected to send it. When the tester
                // should have sent it, the capture is just incomplete, so the result is
                // Information.
                if (hresetPkt == null)
                {
                    if (Istesterpkt == false)
                    {
                        secTest.UpdateTestResult(TestResult.Fail);
                        secTest.UpdateTestDesc("DUT Failed to initiate HardReset message");
                    }
                    else
                    {
                        secTest.UpdateTestResult(TestResult.Information);
                        secTest.UpdateTestDesc(ERR_STR_NoCap_Rerun);
                    }
                    testObj.AddSecTest(secTest, true);
                    testObj.UpdateTestResult(secTest.GetTestResult());
                    testObj.UpdateTestDesc(secTest.GetTestDesc(), -1, false);
                    return;
                }

                // Without a Source_Cap after the reset, the DUT never re-advertised, so the
                // contract counts as not re-established.
                if (srcCap == null)
                {
                    secTest.UpdateTestResult(TestResult.Fail);
                    secTest.UpdateTestDesc("DUT failed to re-establish the contract");
                    testObj.AddSecTest(secTest, true);
                    testObj.UpdateTestResult(secTest.GetTestResult());
                    testObj.UpdateTestDesc(secTest.GetTestDesc(), -1, false);
                    return;
                }
                double AvgInitialVol = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.LSADC_Channel.Vbus, hresetPkt.StopTickIndex, hresetPkt.StopTickIndex + 100, true);

                // Finds the tick where VBUS reaches 4.5 V, searching from the Hard_Reset's stop
                // tick with the direction flag false. The rising search further down uses true.
                long sinkTurnsOffPwrTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)AppFrameWork.LSADC_Channel.Vbus, hresetPkt.StopTickIndex, 0, 4.5, false);
                // Example: a 250,000,000-tick gap divided by 1e10 is 0.025 s. That passes, since
                // only a drop below 0.022 s is flagged.
                double sinkTurnsOffPwrLimit = (sinkTurnsOffPwrTick - hresetPkt.StopTickIndex) / 10000000000.0;
                if (sinkTurnsOffPwrLimit < 0.022)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("DUT's Vbus removed at" + ModuleHelper.FormatTime(sinkTurnsOffPwrLimit, Units.mS) + ", Limit[25ms~35ms].", -1, false);
                }
                // Same search at 0.8 V. The gap from the Hard_Reset to this tick is the time to
                // Vsafe0V, and more than 0.720 s fails.
                long AvgVSfFellTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)AppFrameWork.LSADC_Channel.Vbus, hresetPkt.StopTickIndex, 0, 0.8, false);
                sinkTurnsOffPwrLimit = (AvgVSfFellTick - hresetPkt.StopTickIndex) / 10000000000.0;

                if (sinkTurnsOffPwrLimit > 0.720)
                {

                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("DUT's Vbus to Vsafe0V at" + ModuleHelper.FormatTime(sinkTurnsOffPwrLimit, Units.mS) + ", Limit[<650mS].", -1, false);
                }
                // The rising search at 4.2 V also starts from the Hard_Reset's stop tick. The
                // interval is then measured from the 0.8 V tick, and less than 0.600 s at 0V
                // fails.
                long AvgVSfRisingTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)AppFrameWork.LSADC_Channel.Vbus, hresetPkt.StopTickIndex, 0, 4.2, true);
                sinkTurnsOffPwrLimit = (AvgVSfRisingTick - AvgVSfFellTick) / 10000000000.0;

                if (sinkTurnsOffPwrLimit < 0.600)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("DUT's Vbus from Vsafe0V to Vsafe5V at" + ModuleHelper.FormatTime(sinkTurnsOffPwrLimit, Units.mS) + ", Limit[>660mS~1s].", -1, false);
                }
                if (srcCap != null)
                {
                    // Time from VBUS recovering to the end of the DUT's Source_Cap. More than
                    // 0.250 s fails. No Pass is written anywhere in these timing checks, so when
                    // every interval is in range testObj keeps the result it had on entry.
                    double sinkRecoveryTime = (srcCap.StopTickIndex - AvgVSfRisingTick) / 10000000000.0;
                    if (sinkRecoveryTime > 0.250)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("DUT's Vbus from Vsafe5V to Source capabilities at" + ModuleHelper.FormatTime(sinkRecoveryTime, Units.mS) + ", Limit[<=250ms].", -1, false);
                    }
                }
                #endregion
            }
            catch (Exception exe)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : Validate_HardReset() -> ", exe);
            }
        }




        /// <summary>
        /// Any Hard_Reset in the list counts, from tester or DUT, because the sender is not
        /// checked. A match gives Pass and no match gives Information.
        /// </summary>
        private bool CheckHardResetFromDUT(List<SelvaDex.PDMessage> MsgList, PDTestResult testObj)
        {
            bool bRslt = false;
            try
            {
                if (MsgList.Count > 0)
                {
                    bool hResetFound = false;
                    for (int i = 0; i < MsgList.Count; i++)
                    {
                        SelvaDex.PDMessage cPkt = MsgList[i];
                        if (cPkt.msgType == SelvaDex.MsgType.Hard_Reset)
                        {
                            hResetFound = true;
                            break;
                        }
                    }

                    if (hResetFound)
                        testObj.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    else
                    {
                        testObj.UpdateTestResult(AppFrameWork.TestResult.Information);
                        testObj.UpdateTestDesc("Could not find PD messages. Re-run the test");
                    }
                }
                else
                {
                    // An empty list only gets an Information verdict and returns straight away.
                    testObj.UpdateTestDesc("Could not find Messages ,re-run again");
                    testObj.UpdateTestResult(AppFrameWork.TestResult.Information);
                    return false;
                }
            }
            catch (Exception)
            {
                bRslt = false;
            }
            return bRslt;
        }
        #endregion

        #region - Chk Soft_RSt
        /// <summary>
        /// Only DUT-sent Soft_Reset messages count. One gives Pass. None gives a Warning about the
        /// DUT not answering the tester's unexpected message during the AMS.
        /// </summary>
        private bool CheckSoftResetFromDUT(List<SelvaDex.PDMessage> MsgList, PDTestResult testObj)
        {
            bool bRslt = false;
            try
            {
                if (MsgList.Count > 0)
                {
                    bool sftResetFound = false;
                    for (int i = 0; i < MsgList.Count; i++)
                    {
                        SelvaDex.PDMessage cPkt = MsgList[i];
                        if (cPkt.IsTesterMsg == false)
                        {
                            if (cPkt.msgType == SelvaDex.MsgType.Soft_Reset)
                            {
                                sftResetFound = true;
                                break;
                            }
                        }
                    }

                    if (sftResetFound)
                        testObj.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    else
                    {
                        testObj.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        testObj.UpdateTestResult(AppFrameWork.TestResult.Warning);
                        testObj.UpdateTestDesc("No SoftReset message received from DUT for the unexpected message sent from Tester during AMS.");
                    }
                }
                else
                {
                    // An empty list gives Information and an early return, with no scanning.
                    testObj.UpdateTestDesc("Could not find Messages ,re-run again");
                    testObj.UpdateTestResult(AppFrameWork.TestResult.Information);
                    return false;
                }
            }
            catch (Exception exe)
            {
                bRslt = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "PD2 CTS factory -> CheckSoftResetFromDUT " + exe.ToString(), DebLogIdentifier.File);
            }
            return bRslt;
        }

        #endregion
        #endregion

        #region - Method : To check Type C sourcing VCONN Condition

        /// <summary>
        /// Averages the ActiveVCONNline voltage read from endTime through GetAverageValue and
        /// compares it with 2.5 V. With vstypecSRC UP the DUT must be sourcing VCONN (above 2.5 V
        /// passes). Otherwise it must not be (2.5 V or less passes). For example, 4.9 V passes when
        /// UP and fails otherwise. The return value mirrors the Pass verdict.
        /// </summary>
        private bool ValidateTypeCSourcingVCONN(ref PDTestResult tesobj, SelvaDex.PDMessage msg, SelvaDex.Status vstypecSRC, LSADC_Channel ActiveVCONNline, bool isVIFupdate, SelvaDex.ControllerConfigEnum testermode, bool iSVconnSwapcheck = false)
        {
            bool bCheck = false;
            try
            {
                double AveVolt = 0, DesiredVol = 0;
                double AveVoltAfterVsft = 0;
                double endTime = msg.dStopTime;

                if (iSVconnSwapcheck == true)
                {
                    // For a VCONN swap check the sample start moves 30 ms past the message end, so
                    // the level read is the one after that delay rather than at the message
                    // boundary.
                    endTime = msg.dStopTime + 0.030;
                }

                if (vstypecSRC == Status.UP)
                    AveVoltAfterVsft = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ActiveVCONNline, endTime, 0.003, true);
                else
                    AveVoltAfterVsft = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ActiveVCONNline, endTime, 0.003, true);

                if (vstypecSRC == Status.UP)
                {
                    //Tester should be VCONN SINK
                    if (AveVoltAfterVsft > 2.5)
                    {
                        bCheck = true;
                        tesobj.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        tesobj.UpdateTestResult(TestResult.Fail);
                        // The role shown in the failure text comes from the tester mode: "Source"
                        // when the tester runs as DRP_AS_DFP, otherwise "Sink".
                        string DUTType = "Sink";
                        if (testermode == ControllerConfigEnum.BufferAsTesterRole_DRP_AS_DFP)
                            DUTType = "Source";
                        string strdesc = "DUT Type: {" + DUTType + "}";
                        // With isVIFupdate the description also cites the VIF Type_C_Sources_VCONN
                        // value that the expectation came from.
                        if (isVIFupdate == true)
                            strdesc = strdesc + "in VIF Type_C_Sources_VCONN is Yes";

                        tesobj.UpdateTestDesc("DUT was not souring VCONN, VCONN Voltage{" + AveVoltAfterVsft.ToString("#0.####") + "V} " + strdesc);
                    }
                }
                else
                {
                    //Tester should be VCONN SOURCE
                    if (AveVoltAfterVsft > 2.5)
                    {
                        tesobj.UpdateTestResult(TestResult.Fail);
                        string DUTType = "Sink";
                        if (testermode == ControllerConfigEnum.BufferAsTesterRole_DRP_AS_DFP)
                            DUTType = "Source";

                        string strdesc = "DUT Type: {" + DUTType + "}";
                        if (isVIFupdate == true)
                            strdesc = strdesc + "in VIF Type_C_Sources_VCONN is No";

                        tesobj.UpdateTestDesc("DUT was souring VCONN,VCONN Voltage{" + AveVoltAfterVsft.ToString("#0.####") + "V} " + strdesc);
                    }
                    else
                    {
                        bCheck = true;
                        tesobj.UpdateTestResult(TestResult.Pass);
                    }
                }
            }
            catch (Exception exe)
            {
                bCheck = false;
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ComplianceTest : ValidateTypeCSourcingVCONN() -> ", exe);
            }

            return bCheck;
        }
        #endregion
        #region - Method : To run VoltageDropTest

        /// <summary>
        /// Builds a voltage window around dVolt. At 5 V or below it is 4.75 to 5.50 V. Above that
        /// it is ±5%, so 9 V gives 8.55 to 9.45 V. The return value only says the method finished
        /// without an exception, not whether the test passed.
        /// </summary>
        public bool ValidateVoltageDropTest(string strDesc, double dVolt, ValidateCurrent objcurrent, PDTestResult testObj, double dMaxCurr = 0.0)
        {
            bool Vres = false;

            try
            {
                // dPositiveRange appears only in the descriptive string. At 9 V it is
                // 0.45+0.5=0.95, and at 5 V or below it is 0.50+0.08=0.58.
                double dNegativeRange = dVolt * 0.05;
                double dPositiveRange = dNegativeRange + 0.5;
                if (dVolt <= 5)
                {
                    dNegativeRange = 0.50;
                    dPositiveRange = dNegativeRange + 0.08;
                }

                // At 5 V or below only the present-current low limit is raised to 4.75. The
                // previous-current limit stays at dVolt-0.50, so a 5 V request keeps 4.5 V as the
                // previous-current limit.
                double dltlimitPrmCrnt = (dVolt - dNegativeRange);
                double dltlimitPrvCrnt = (dVolt - dNegativeRange);
                double dhlimit = (dVolt + dNegativeRange);
                if (dVolt <= 5)
                {
                    dltlimitPrmCrnt = 4.75;
                    dhlimit = 5.50;
                }
                #region Logic to adjust cable IR using softtap  - 1 load step
                // For tethered DUTs, each low limit is lowered by a cable drop allowance
                // proportional to load current, reaching 0.75 V at dMaxCurr. For example, 1.5 A of
                // 3 A lowers the limit by 0.375 V. When dMaxCurr is 0 no allowance is applied,
                // which also avoids dividing by zero.
                if (m_isTetheredDev)
                {
                    if (dMaxCurr > 0)
                    {
                        double dAdjVCurrent = objcurrent.Current / dMaxCurr * 0.75;
                        double dAdjVPrevCurrent = objcurrent.PrevCrnt / dMaxCurr * 0.75;
                        dltlimitPrmCrnt = dltlimitPrmCrnt - dAdjVCurrent;
                        dltlimitPrvCrnt = dltlimitPrvCrnt - dAdjVPrevCurrent;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "Cap-CableDrop: " + objcurrent.Current.ToString() + " / " + dMaxCurr.ToString() + " ## " + dAdjVCurrent.ToString());
                    }
                }
                #endregion  

                double lltLimit = dltlimitPrmCrnt - 0.5;
                double hltLimit = dhlimit + 0.5;

                string strdlt = "(" + dltlimitPrmCrnt.ToString("#0.####") + " - " + dhlimit.ToString("#0.####") + "V)";
                string strdltPrev = "(" + dltlimitPrvCrnt.ToString("#0.####") + " - " + dhlimit.ToString("#0.####") + "V)";
                string strDesnDiff = dPositiveRange.ToString("#0.####") + "V";

                double lltLimitval = 0;
                double hltlimitval = 0;
                double dDiff = 0;
                double dPrvDiff = 0;
                lltLimitval = 0 + 0;
                hltlimitval = 0 + 0;
                dDiff = 0 + hltlimitval;
                dPrvDiff = 0 + lltLimitval;
                dDiff = Math.Abs(dDiff - dPrvDiff);

                string StrDesc = "(" + lltLimitval.ToString("#0.###") + " ~ " + hltlimitval.ToString("#0.###") + ")";
                // The limit text lists both the previous-load and the present-load windows only
                // when the cable allowance was applied. Otherwise it lists the present one.
                if (m_isTetheredDev == true)
                {
                    if (dMaxCurr > 0)
                        StrDesc = StrDesc + "V Limit; Previous Load current: " + strdltPrev + "; Present Load current: " + strdlt;
                    else
                        StrDesc = StrDesc + "V Limit: " + strdlt;
                }
                else
                    StrDesc = StrDesc + "V Limit: " + strdlt;
                testObj.UpdateTestDesc(strDesc + " = " + dDiff.ToString("#0.###") + " " + StrDesc);
                TestResult rst = TestResult.Fail;
                // Pass needs both sampled values inside the present-current window.
                if (lltLimitval >= dltlimitPrmCrnt && lltLimitval <= dhlimit && hltlimitval >= dltlimitPrmCrnt && hltlimitval <= dhlimit)
                {
                    rst = TestResult.Pass;
                }
                if (m_isTetheredDev == true)
                {
                    if (dMaxCurr > 0)
                    {
                        // For tethered DUTs with an allowance, lltLimitval may instead sit in the
                        // previous-current window, which is wider at the low end.
                        if (lltLimitval >= dltlimitPrvCrnt && lltLimitval <= dhlimit && hltlimitval >= dltlimitPrmCrnt && hltlimitval <= dhlimit)
                        {
                            rst = TestResult.Pass;
                        }
                    }
                }

                testObj.UpdateTestResult(rst);
                Vres = true;
            }
            catch (Exception exe)
            {
                Vres = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : ValidateVoltageDropTest() -> ", exe);
            }

            return Vres;
        }

        #endregion
        #region - Method : To check DFP_UFP Condition

        /// <summary>
        /// Looks at the first DUT message that is not a GoodCRC. When that message reports the UFP
        /// data role, a DR_Swap is sent and the exchange is checked by Validate_DR_swap. When it
        /// reports DFP, testObj is not touched.
        /// </summary>
        public bool ValidateDFP_UFP(List<SelvaDex.PDMessage> msgList, PDTestResult testObj)
        {
            bool bRslt = false;
            try
            {
                SelvaDex.PDMessage currPKt = null;
                for (int i = 0; i < msgList.Count; i++)
                {
                    // GoodCRC is skipped because only a real message header gives a data role
                    // worth checking.
                    if (msgList[i].msgType != MsgType.GoodCRC && msgList[i].IsTesterMsg == false)
                    {
                        currPKt = msgList[i];
                        break;
                    }
                }

                if (currPKt != null)
                {
                    if (currPKt.msgDataRole == PD_PORT_Type.UFP)
                    {
                        #region - Chk_DR_Swap : Send DR_Swap msg in respond to DUT UFP
                        // The group message config is loaded before the controller configuration
                        // is switched. The wait then covers the group's total Tx/Rx time plus
                        // 3000, so the exchange can finish before messages are read back.
                        FwMsgGrp objfwmsgGr0 = new FwMsgGrp();
                        objfwmsgGr0.cfgType = FwMsgCfgType.CustomSendMessages_Tx_Rx;
                        FwMsgCfg objGrCfgobj0 = new FwMsgCfg(true, true, SelvaDex.SOP_TYPE.SOP, false);
                        objGrCfgobj0.UpdateHeader(MsgType.DR_Swap, 1, 0, false);
                        objfwmsgGr0.msgList.Add(objGrCfgobj0);
                        objHelper.GetMsgCount(1);
                        DevPdCtrl.ConfigGroupMsgs(objfwmsgGr0);
                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.BufferAsTesterRole_DRP_AS_UFP);
                        objHelper.WaitFor(objfwmsgGr0.GetTotalTime_TxRx() + 3000);

                        // Refreshes m_msgList. Validate_DR_swap reads that shared list, not the
                        // msgList parameter passed to this method.
                        GetUpdatedMsgs(0);
                        Validate_DR_swap(testObj, m_msgList, true);
                        #endregion
                    }
                }
                else
                {
                    // No DUT message other than GoodCRC was captured, so the data role cannot be
                    // judged and the check fails.
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Could not capture PD Messages verify setup and re-run.");
                }
            }
            catch (Exception)
            {
            }
            return bRslt;
        }
        #endregion


        #region - To Get Only PDos count
        /// <summary>
        /// Counts every PDO except PPS ones. For example, [Fixed, Fixed, PPS] gives 2, and an empty
        /// list gives 0.
        /// </summary>
        public int GetOnlyPDOscount(List<SINK_PDO> pdos)
        {
            int iCounter = 0;
            for (int i = 0; i < pdos.Count; i++)
            {
                if (pdos[i].Supply_Type != PowerSupplyType.PPS)
                    iCounter++;
            }
            return iCounter;
        }
        #endregion

        #region - Cnfg HSADC Noisegroup
        /// <summary>
        /// Returns true for the Collector application type, or when the base board revision is 4 or
        /// higher. Otherwise it returns false and sets testDesc to ask for the cable to be flipped.
        /// testDesc is empty whenever the result is true.
        /// </summary>
        bool Get_CableOrientationStatus_ToRunNoiseTest(out string testDesc)
        {
            bool bSpecialTstr = false; testDesc = "";
            if (FWAppObj.FWHost.ApplicationType == AppType.Collector)
                bSpecialTstr = true;
            else
            {
                int boardrev = PD_Helper.BoardCaliData.Systemdata.BaseBoard_Revision;
                if (boardrev >= 4)          //G1RevB3A      Rev-4()    ; 
                    bSpecialTstr = true;
            }
            if (!bSpecialTstr)
                testDesc = "Flip the test cable at Tester end and re-run this test";
            return bSpecialTstr;
        }
        /// <summary>
        /// Both the data manager's HSADC store and the device's DMA ADC buffer are cleared before
        /// the sample count is set, so samples from an earlier run do not mix with the new capture.
        /// </summary>
        void Configure_HsAdc_NoisegroupTest(int captureduration, byte BDOtime)
        {
            try
            {
                FWAppObj.FWHost.RTDataManager.ResetHSADCData();
                DevPdCtrl.ResetDMAData(DMAList.AdcData);
                objHelper.WaitFor(200);

                DevPdCtrl.ConfigHsadc_SetCount(10);
                objHelper.WaitFor(60);
            }
            catch (Exception exe)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD2_CTS_Factory_C2 : Configure_HsAdc_NoisegroupTest() -> ", exe);
            }
        }

        /// <summary>
        /// The trace name is noisegroup plus "_" plus noisegroupRunCount. This method does not
        /// change that counter, so callers must advance it between runs or the trace names repeat.
        /// </summary>
        void Capture_HsAdc_NoisegroupTest(string noisegroup)
        {
            FWAppObj.FWHost.RTDataManager.ResetHSADCData();
            objHelper.WaitFor(600);
            // Starts reading, waits 2000, then stops and stores the current channel under the run
            // name. After a further 500 wait the same name is pushed to the signal folder, so stop
            // and push must use the same name.
            objHelper.m_StrmSrv.StartHsadcRead(500000);
            objHelper.WaitFor(2000);
            objHelper.m_StrmSrv.StopHsadcRead(true, noisegroup + "_" + noisegroupRunCount.ToString(), LSADC_Channel.Curr);
            objHelper.WaitFor(500);
            objHelper.PushHSADC_Trace(ModuleHelper.DirSignalFolder, noisegroup + "_" + noisegroupRunCount.ToString());
            string filename = objHelper.m_StrmSrv.dictBrivatraWmfSignalData[(int)LSADC_Channel.Curr].FileName;
        }
        #endregion

        /// <summary>
        /// Polls every 500 ms from the packets already counted. It returns as soon as a BIST end
        /// packet is found, or after iMaxTimeout_sec polls. It also stops once iItrCnt_500ms polls
        /// in a row bring no new CC-line messages. With the default of 30, that is about 15 s of
        /// silence.
        /// </summary>
        public void Read_All_Packets_Dynamic_Delay(int iMaxTimeout_sec = 6000, int iItrCnt_500ms = 30)
        {
            int iDynDelayCounter = iItrCnt_500ms;
            int iOldDynDelay = iDynDelayCounter;
            int iOldPktCount = objHelper.m_StrmSrv.GetCCLineMsg.Count;
            // Starts the BIST search from the current message count, so packets captured before
            // this call are ignored. GetBISTstart_stopmsg hands back the next read position
            // through iReadPos, so each poll resumes where the last one stopped.
            int iReadPos = iOldPktCount;
            int iTimeoutCounter = 0;

            PDMessage bistendPkt = null;

            do
            {
                bistendPkt = GetBISTstart_stopmsg(iReadPos, SelvaDex.MsgTypeSec.BIST_EndPacket, out iReadPos);
                if (bistendPkt != null) return;

                // Any growth in the CC-line message count resets the quiet-poll counter to its
                // initial value, so an active exchange keeps the loop running.
                if (objHelper.m_StrmSrv.GetCCLineMsg.Count > iOldPktCount)
                {
                    iOldPktCount = objHelper.m_StrmSrv.GetCCLineMsg.Count;
                    iDynDelayCounter = iOldDynDelay;
                }
                else
                    iDynDelayCounter--;

                objHelper.WaitFor(500);
                // iTimeoutCounter increases once per 500 ms poll, and the loop compares it with
                // iMaxTimeout_sec.
                iTimeoutCounter++;

                // Logs the time and the packet count on every poll, so a stalled capture can be
                // traced in the debug log file.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("#Phy E7 debug - Time: {0} , Packet count: {1}", DateTime.Now.ToString(), objHelper.m_StrmSrv.GetCCLineMsg.Count), DebLogIdentifier.File);

                if (iTimeoutCounter > iMaxTimeout_sec)// in seconds
                    return;
            }
            while (iDynDelayCounter > 0);
        }
    }

}
