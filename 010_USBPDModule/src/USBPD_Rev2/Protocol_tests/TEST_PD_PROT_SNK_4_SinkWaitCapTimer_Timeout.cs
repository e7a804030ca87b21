using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TestCaseHelper;
using USB_PDModule;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
   /// <summary>
   /// Implements TEST.PD.PROT.SNK.4
   ///This test case verifies sink wait cap timer timeout.
   ///The USB PD Specification says that a Sink will only use BIST,
   ///ACCEPT, PS_RDY, and HARD RESET in Test Mode. The USB PD Specification
   ///also says that receiving PS_RDY from the Source informs the Sink
   ///that Port Partner can deliver VSafe5V. If the Sink doesn’t see
   ///the PS_RDY, the Sink then must send a HARD Reset after receiving
   ///BIST Error Counter Continuous Mode message. Given these requirements,
   ///it is important to know that the Sink Does Send HARD Reset since
   ///the Sink Does NOT receie PS_RDY.
   /// </summary>
   internal class TEST_PD_PROT_SNK_4_SinkWaitCapTimer_Timeout : USBPD_2_TestCase
   {
      public override SupportedPDMode m_SupportedPDVersion { get; set; }

      public TEST_PD_PROT_SNK_4_SinkWaitCapTimer_Timeout(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
      {
         //3.0 TC
         m_SupportedPDVersion = SupportedPDMode.PD3;

         //Identifies if the test case is implemented in FW or Test App
         IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
      }

      /// <summary>
      /// Refer to ConfigurePDMessageGroup_AfterPDC method for
      /// configuration details
      /// </summary>
      /// <returns></returns>
      public override bool Configure()
      {
         bool flag = false;
         try
         {
            //Construst regular Configurations
            if (IsFWImple)
            {
               // In firmware mode the result is true no matter what base.Configure returns.
               flag = true;
               base.Configure();
            }
            else
            {
               ConstructAfterPDCMessageGroup();
               // Tester fields are reset to zero before the base configuration runs.
               TesterFields_Validation fields_Validation = new TesterFields_Validation(0, 0, 0);
               m_ObjPD2Helper.UpdateTesterField_BU_Validation(fields_Validation);
               flag = base.Configure();
            }
         }
         catch (Exception x)
         {
            PDValidationHelper.LogExceptionIntoDebugLogger(x);
         }

         return flag;
      }

      public override bool ConstructAfterPDCMessageGroup()
      {
        
         FwMsgGrp objFwMsgGrp = new FwMsgGrp();
         objFwMsgGrp.cfgType = FwMsgCfgType.AFTER_PDC;
         

         // Tester communication stays off while the group is built, because each helper call below
         // fills m_databuffer_PDC instead of sending. It is turned back on after the group is
         // stored.
         m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
         // Each entry copies the current m_databuffer_PDC right after the call that filled it, so
         // a call and its AddRange must stay next to each other.
         FwMsgCfg objFwMsgCfg = new FwMsgCfg(false, true);

         // TxTimer values are set per entry: 5 here, 500 for the two ATTENTION entries, 4000 on
         // the last.
         objFwMsgCfg.TxTimer = 5;
         m_ObjConfHelp.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VSWAP_HR_EN, false,false);
                 objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
         objFwMsgGrp.msgList.Add(objFwMsgCfg);

         //Not to send attentions message
         objFwMsgCfg = new FwMsgCfg(false, false);
         // Two steps hold back ATTENTION: one sets up the suppression, the next sets its count to
         // 1.
         objFwMsgCfg.TxTimer = 500;
         m_ObjConfHelp.m_objPDCtrl.ConfigNotToSendPkt(true, MsgType.Control, VDM_CMD.ATTENTION, true);
         objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
         objFwMsgGrp.msgList.Add(objFwMsgCfg);

         objFwMsgCfg = new FwMsgCfg(false, true);
         m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(1, MsgType.Control, VDM_CMD.ATTENTION, true);
         objFwMsgCfg.TxTimer = 500;

         objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
         objFwMsgGrp.msgList.Add(objFwMsgCfg);


         //disable sink tx when vbus is above vsafe0v
         objFwMsgCfg = new FwMsgCfg(false, false);


         // The sink is blocked from transmitting before the hard reset entry and unblocked right
         // after it, so the steps must stay in this order.
         m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(false);
         objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
         objFwMsgGrp.msgList.Add(objFwMsgCfg);


         objFwMsgCfg = new FwMsgCfg(true, true);

         m_ObjConfHelp.m_objPDCtrl.SendHardReset(false);
         objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
         objFwMsgGrp.msgList.Add(objFwMsgCfg);

         //enable sink tx when vbus is above vsafe0v
         objFwMsgCfg = new FwMsgCfg(false, false);


         m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(true);
         objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
         objFwMsgGrp.msgList.Add(objFwMsgCfg);


         objFwMsgCfg = new FwMsgCfg(false, false);

         objFwMsgCfg.TxTimer = 4000;
         // The last entry adds an assertion marker that Validate later uses to split the capture
         // per mode.
         m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(0x01, 1);

         objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
         objFwMsgGrp.msgList.Add(objFwMsgCfg);

         m_ObjConfHelp.MessageGroup_AfterPDC = objFwMsgGrp;
         m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

         return true;
      }

      /// <summary>
      /// To Capture AMS from initial Contract -EPR_Mode_Entry to Hard Reset - vSafe0V sent by sink/Cable 
      /// and Capture AMS from vSafe0V to sink sends Type-C: Sink Wait Capability captured timestamp
      /// 1)Check if HardReset message is sent from Sink/Cable
      /// 2)If true then validate if TypeC-sink wait capability timeout [310ms-620ms] is satisfied
      /// </summary>
      /// <returns></returns>
      public override PDTestResult Validate()
      {
         PDTestResult vResult = new PDTestResult("SinkWaitCapTimer Timeout Check", "");

         try
         {
            base.Validate();

            // If the assertion check reports a problem, the result is returned early and no
            // per-mode validation runs.
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(vResult))
            {
               return vResult;
            }
            //Validates only if the flag is set true
            if (IsFWImple)
            {
               ValidationChanges_FirmwareConfig(vResult);
            }
         }
         catch (Exception x)
         {
            PDValidationHelper.LogExceptionIntoDebugLogger(x);
         }

         return vResult;
      }

      /// <summary>
      /// Validation for firmware as per spec
      /// </summary>
      /// <param name="testResult"></param>
      private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
      {
         try
         {
            List<AtomicMessageSequence> ValamsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
            Dictionary<int,
               PDModeDetails> pdModesList = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

            List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
            PDTestResult valOneTestResult = new PDTestResult("", "");

            PD_Spec_Revision specVersion = PD_Spec_Revision.PD_BUILD;
            // One result is added per supported mode. Each gets its own AMS and packet bounds, so
            // a capture with no supported modes gives no results.
            for (int iterIndex = 0; iterIndex < pdModesList.Count; iterIndex++)
            {
               PDTestResult eachCondResult = new PDTestResult("SinkWaitCapTimer Timeout", "TEST.PD.PROT.SNK.4#1");

               int startGlobInd = -1;
               specVersion = pdModesList[iterIndex].rev;
               int endGlobInd = -1;

               valOneTestResult = new PDTestResult("", "");
               m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iterIndex, out startGlobInd, out endGlobInd, ValamsList, false);
               int valPktIndx = 0;
               int valPktLmt = 0;
               m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iterIndex, out valPktIndx, out valPktLmt, msgList, false);
               CurrentIterationDetails currIter = new CurrentIterationDetails(msgList, valPktIndx, valPktLmt, ValamsList, startGlobInd, endGlobInd);

               valOneTestResult.TestName = pdModesList[iterIndex].TestConditionName;
               // The AMS lookup always uses mode 1, whatever the loop index is.
               int modeIndex = 1;// fixed from sink init
               int tmpAMSInd = 0;
               int tmpSeqInd = 0;
               AtomicMessageSequence objAMSInitCap = m_ObjPD2Helper.FindAMSForCheckID(testResult, modeIndex, currIter, out tmpAMSInd, out tmpSeqInd, AMSName.AMS3_29_SEQ2);
               // If AMS3_29_SEQ2 is not found, the mode's result is still added but with no
               // sub-result.
               if (objAMSInitCap != null)
               {
                  ValidateSinkWaitCapTimer(currIter.msgList, eachCondResult, ref valPktIndx);
                  valOneTestResult.AddTest(eachCondResult);
               }
               testResult.AddTest(valOneTestResult);
            }
         }
         catch (Exception x)
         {
            PDValidationHelper.LogExceptionIntoDebugLogger(x);
         }
      }

      /// <summary>
      /// To Capture AMS from initial Contract -EPR_Mode_Entry to Hard Reset - vSafe0V sent by sink/Cable 
      /// and Capture AMS from vSafe0V to sink sends Type-C: Sink Wait Capability captured timestamp
      /// 1)Check if HardReset message is sent from Sink/Cable
      /// 2)If true then validate if TypeC-sink wait capability timeout [310ms-620ms] is satisfied
      /// </summary>
      /// <param name="valOneTestResult"></param>
      /// <param name="msgList"></param>
      private void ValidateSinkWaitCapTimer(List<PDMessage> msgList, PDTestResult valOneTestResult, ref int startInd)
      {
         try
         {
            if (msgList != null)
            {
               ValidateMsgSeq valmsgSeq_Hr = new ValidateMsgSeq(MsgType.ExtControl, true, 0, SOP_TYPE.PRIME, startInd, MsgTypeSec.EPR_Mode);
               PDMessage Hr_Msg = m_ObjPD2Helper.objHelper.GetPDMsgFromList(msgList, valmsgSeq_Hr, startInd, true);

               if (Hr_Msg != null)
               {
                  startInd = Hr_Msg.ActualGlobalIndex;
                  // Added to the shared ignore list so the common SR_Check validation skips this
                  // message.
                  ComValIgnMod objCommonIgnModule = new ComValIgnMod(startInd, false, CommonValTypeEn.SR_Check);
                  m_ObjPD2Helper.IgnoreList.Add(objCommonIgnModule);

                  // Two-stage timing: first find when VBUS falls to vSafe0V max after the first
                  // message ends, then when it climbs back to vSafe5V min after that point. The
                  // window is measured from the second time, not from the first message.
                  long dvSafe0V_MaxTime = m_ObjPD2Helper.GetClockTickForValue(3, Hr_Msg.dStopTime, 1, PDSpecLimits.vSafe0V_Max, false);
                  double dvSafe0V_MaxTime_T = m_ObjPD2Helper.GetTimeForTicks(dvSafe0V_MaxTime);
                  long dvSafe5V_MinTime = m_ObjPD2Helper.GetClockTickForValue(3, dvSafe0V_MaxTime_T, 2, PDSpecLimits.vSafe5V_Min, true);
                  double dvSafe5V_MinTime_T = m_ObjPD2Helper.GetTimeForTicks(dvSafe5V_MinTime);
                  FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "SNK_4: vSafe5V min start time:" + dvSafe5V_MinTime_T.ToString("#0.######"));

                  //Validate Sink sends HardReset w.r.to vSafe5V min start
                  //310ms to 620ms From the beginning of vSafe5V to send Type-C:Sink Wait Capability
                  PDMessage objMsg = null;
                  // Same message type and SOP as the first search, but with the start index left
                  // at 0; the position comes from startInd passed to the lookup instead.
                  valmsgSeq_Hr = new ValidateMsgSeq(MsgType.ExtControl, false, 0, SOP_TYPE.PRIME, 0, MsgTypeSec.EPR_Mode);
                  objMsg = m_ObjPD2Helper.objHelper.GetPDMsgFromList(msgList, valmsgSeq_Hr, startInd, false);

                  if (objMsg != null)
                  {
                     // Only a message not sent by the tester counts as the sink's reply; a tester
                     // message at this point is reported as unexpected.
                     if (objMsg.msgType == MsgType.ExtControl && objMsg.IsTesterMsg == false)
                     {
                        // The matched message is added to the ignore list like the first one, so
                        // the common SR_Check skips both.
                        objCommonIgnModule = new ComValIgnMod(objMsg.ActualGlobalIndex, false, CommonValTypeEn.SR_Check);
                        m_ObjPD2Helper.IgnoreList.Add(objCommonIgnModule);
                        // Times are in seconds, so the accepted window is 0.31 to 0.62 inclusive.
                        // Example: a reply starting at 12.80 s with vSafe5V min reached at 12.40 s
                        // gives 0.40 and passes; 0.70 fails.
                        double deltatime = objMsg.dStartTime - dvSafe5V_MinTime_T;
                        if ((deltatime) >= PDSpecLimits.tTypeCSinkWaitCap_Min && (deltatime) <= PDSpecLimits.tTypeCSinkWaitCap_Max)
                        {
                           valOneTestResult.UpdateTestResult(TestResult.Passed);
                           valOneTestResult.UpdateTestDesc(string.Format("{0} sent HardReset within {1}s",
                              OriginType.SNK.DeclaredName(), deltatime));
                        }
                        else
                        {
                           // This sets a shared static, so later formatting elsewhere also uses
                           // three decimals.
                           ModuleHelper.NO_DECIMAL_DIGITS = 3;
                           string measVal = ModuleHelper.FormatTime(deltatime, Units.Sec);
                           valOneTestResult.UpdateTestResult(TestResult.Failed);
                           valOneTestResult.UpdateTestDesc("Measured tTypeCSinkWaitCap value is " + measVal + " which is more than expected limit[310ms ~ 620ms]");
                        }
                     }
                     else
                     {
                        valOneTestResult.UpdateTestDesc(string.Format("Unexpected {0} message found after {1} at protocol index#{2}"
                           , objMsg.msgType.DeclaredName(), Hr_Msg.msgType.DeclaredName(), objMsg.ActualGlobalIndex));
                        valOneTestResult.UpdateTestResult(TestResult.Failed);
                     }
                  }
                  else
                  {
                     valOneTestResult.UpdateTestDesc(String.Format("{0} failed to send HardReset message", OriginType.SNK.DeclaredName()));
                     valOneTestResult.UpdateTestResult(TestResult.Failed);
                  }
               }
               else
               {
                  valOneTestResult.UpdateTestDesc(String.Format("{0} failed to send HardReset message", OriginType.Cable.DeclaredName()));
                  valOneTestResult.UpdateTestResult(TestResult.Incomplete);
               }
            }
            else
            {
               valOneTestResult.UpdateTestDesc("Could not find expected message.");
               valOneTestResult.UpdateTestResult(TestResult.Incomplete);
            }
         }
         catch (Exception x)
         {
            PDValidationHelper.LogExceptionIntoDebugLogger(x);
         }
      }
   }
}
