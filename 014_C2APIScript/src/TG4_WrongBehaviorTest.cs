/*
 * Runs a wrong-behaviour protocol check against the UUT through one controller object kept in the
 * objController field. RunScript creates and initialises the controller, detaches it and switches
 * it to sink mode. It then configures a group-message replacement of Request by Get_Source_Cap
 * with a soft-reset response, attaches, validates the captured messages and saves CSV and trace
 * output. The other methods use the same field, so they depend on RunScript having created the
 * controller. Each validator finds an initiating message in the captured list and the UUT's reply
 * after it, then records PASS, FAIL or NOT_RUN in a PDTestResult that is appended to
 * ModuleHelper.ComplTestList. Every method except the constructor catches any exception and writes
 * it, prefixed with the method name, to the debug logger.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NorveVo;
using BeltaRex;
using AppFrameWork;
using SelvaDex;
using USB_PDModule;
using TestCaseHelper;
using Brivatra.APIValidation;

namespace C2APIScript
{
    public class TG4_WrongBehaviorTest
    {
        #region WrongBehaviorTest

        /// <summary>
        /// Shared by every method in the class. It stays null until RunScript assigns it, so
        /// calling a subtest or validator first makes its body throw inside its own try block, and
        /// nothing is recorded.
        /// </summary>
        IxneRio.BrivatraC2Controller objController = null;
        /// <summary>
        /// Only SubTest1_Wrong_Request assigns this field, creating a new helper on each call.
        /// subTest2_GetSourceCapInsteadOfRequest_Val declares a local of the same name and never
        /// touches the field.
        /// </summary>
        APIValidationHelper apiValHelper = null;

        public TG4_WrongBehaviorTest()
        {
            // No connection is made at construction. The controller is created only inside
            // RunScript.
            objController = null;
        }

        /// <summary>
        /// Runscript
        /// </summary>
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT0)
        {
            try
            {
                // A new controller is created on every run and replaces whatever instance the
                // field held before.
                objController = new IxneRio.BrivatraC2Controller(true);

                int UUTType = 0; //0 for Hub; 1 for Protection board

                // The same UUTType value is passed again to DisposeBRIVATRAControllerLink at
                // teardown, so the two calls stay paired.
                int err = objController.Initialize("192.168.255.1", UUTType);

                // The CSV file and the trace file saved at the end both use this base name.
                string logFileName = "Wrong_Behaviour_Test";

                List<MeasurementChannel> MeasurementChannelList = new List<MeasurementChannel>();
                MeasurementChannelList.Add(MeasurementChannel.C1);
                MeasurementChannelList.Add(MeasurementChannel.C1_PD);

                // Capture starts ahead of every configuration and attach step below. StopCapture
                // near the end closes it.
                objController.StartCapture(null, 1000);
                objController.WaitFor(2000);

                // Together with the wait before it, this pauses 5000 ms before the report folder
                // is created.
                objController.WaitFor(3000);
                objController.CreateReportFolder();
                objController.UseTesterCable(null);

                // Detaching here means the mode change, group clearing and replacement setup all
                // happen before the next Attach.
                objController.Detach();
                objController.WaitFor(2000);

                objController.SetControllerMode(ControllerMode.SINK);
                objController.WaitFor(1000);

                // Removes any group messages left in the controller, so the replacement configured
                // by the next call starts from an empty group.
                objController.GroupMessageClear();

                //SubTest2:  Get_Source_Cap( ) instead of Request( ) 
                subtest2_get_source_cap_instead_of_request();


                // Applied after the replacement and soft-reset response are set up and before
                // Attach, so the full configuration is in place when the link comes back up.
                objController.GroupMessageConfigure(FwMsgCfgType.NORMAL);
                objController.Attach();

                // Gives the exchange after attach 5000 ms before the captured messages are read.
                objController.WaitFor(5000);


                // The validator called below fetches its own copy from the controller and does not
                // use this list.
                List<PDMessage> MsgColle = objController.GetMessages();

                Console.WriteLine(MsgColle);


                //Validate the test scenario: WrongBehaviorTest subTest2 -Get_Source_Cap( ) instead of Request( )
                subTest2_GetSourceCapInsteadOfRequest_Val();


                // Results and packets go to CSV, and the trace file on the next call uses the same
                // logFileName.
                objController.SaveTestResultAndPDPacketInCSV(logFileName);

                objController.SaveTraceFile(logFileName);

                //Clear all the group message
                objController.GroupMessageClear();

                // Execution blocks here until Enter is pressed, with the UUT still attached. The
                // script therefore needs someone at the console to reach teardown.
                Console.WriteLine("Enter key");
                Console.ReadLine();

                // Teardown runs in this order: detach, stop capture, then release the link for the
                // UUTType used at initialisation.
                objController.Detach();

                objController.StopCapture();
                objController.DisposeBRIVATRAControllerLink(UUTType);
            }
            catch (Exception ex)
            {
                // An exception from any earlier step skips all remaining steps, including saving
                // and teardown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.MAIN_CONSOLE);
            }
        }

        /// <summary>
        /// SubTest1: Wrong Request
        /// </summary>
        public void SubTest1_Wrong_Request()
        {
            // Acts as a summary that collects one sub-result per checked Request: PDO0, then PDO8,
            // then one per slot 1 to 7. It is appended to ModuleHelper.ComplTestList once, at the
            // end.
            PDTestResult sumTestRslt = new PDTestResult("", "");
            try
            {
                // Creates the helper into the shared field on every call.
                apiValHelper = new APIValidationHelper();
                // The list is read once, before any of the requests below are sent. Every later
                // lookup in this method searches this same list.
                List<PDMessage> MsgColle = objController.GetMessages();

                int msgColleSize = MsgColle.Count;


                // Ends up as the number of Request messages already in the list, and becomes the
                // first startInd. For example, two earlier Requests give a start index of 2.
                int prevMsgInd = 0;

                //Search the request which previously send in StartTrain Message
                for (int i = 0; i < msgColleSize; i++)
                {
                    PDMessage msgObj = MsgColle[i];
                    if (msgObj.msgType == MsgType.REQUEST)
                    {
                        prevMsgInd++;
                    }
                }

                //Send PDO0 request
                RequestMessage reqMsg = new RequestMessage();
                // Builds a request for object position 0 with 100 for both values; the third
                // argument is the position.
                reqMsg.AddFixedVariableRequestDataObj(100, 100, 0);
                objController.SendPdoRequestMessage(reqMsg, ControllerPort.PORT0);
                // Each request sent in this method is followed by a 5000 ms wait.
                objController.WaitFor(5000);

                int startInd = prevMsgInd;
                PDTestResult subTestRslt = new PDTestResult("subTest1_Result", "");
                // The search for the Request is driven by ValObj, and the start index is read back
                // from ValObj.iPktIndex.
                ValidateMsgSeq ValObj = new ValidateMsgSeq(MsgType.REQUEST, true, startInd);
                PDMessage reqPDMsg = apiValHelper.GetPDMsgFromList(MsgColle, ValObj, ValObj.iPktIndex);
                if (reqPDMsg != null)
                {
                    // The reply search starts one past the Request's MsgInd, so the Request itself
                    // can never be taken as its own reply.
                    PDMessage respPDMsg = apiValHelper.GetRespPDMsgFromList(MsgColle, reqPDMsg.MsgInd + 1, ValObj, out int respMsgInd, true);
                    if (respPDMsg != null)
                    {
                        // This condition reduces to: the reply is Accept, Wait or Soft_Reset. Any
                        // of these fails the check, and any other reply, such as Reject, passes.
                        if (!(respPDMsg.msgType != MsgType.ACCEPT && respPDMsg.msgType != MsgType.WAIT) || respPDMsg.msgType == MsgType.SOFT_RESET)
                        {
                            subTestRslt.UpdateTestResult(TestResult.FAIL);
                            subTestRslt.UpdateTestDesc("UUT respond " + respPDMsg.msgType.DeclaredName() + " message to " + reqPDMsg.msgType.DeclaredName() + " message: PDO0" + " #" + reqPDMsg.ActualGlobalIndex);
                        }
                        else
                        {
                            subTestRslt.UpdateTestResult(TestResult.PASS);
                            subTestRslt.UpdateTestDesc("UUT respond " + respPDMsg.msgType.DeclaredName() + " message to " + reqPDMsg.msgType.DeclaredName() + " message: PDO0" + " #" + reqPDMsg.ActualGlobalIndex);
                        }

                        // After Accept or Wait the next search restarts at index 2. Otherwise it
                        // moves one past the current start, so a start of 3 with a Reject reply
                        // becomes 4.
                        if(respPDMsg.msgType == MsgType.ACCEPT || respPDMsg.msgType == MsgType.WAIT)
                        {
                            startInd = 2;
                        }
                        else
                        {
                            startInd = startInd + 1;
                        }                       


                    }
                    else
                    {
                        // A Request with no reply at all counts as PASS. Only a missing Request
                        // gives NOT_RUN.
                        subTestRslt.UpdateTestResult(TestResult.PASS);
                        subTestRslt.UpdateTestDesc("UUT failed to respond " + reqPDMsg.msgType.DeclaredName() + " message");
                    }
                }
                else
                {
                    subTestRslt.UpdateTestResult(TestResult.NOT_RUN);
                    subTestRslt.UpdateTestDesc("Tester didn't initiate " + MsgType.REQUEST.DeclaredName() + " message");
                }
                sumTestRslt.AddTest(subTestRslt);

                //Send PDO8 request
                RequestMessage reqMsg0 = new RequestMessage();
                // Second request, for object position 8 with 300 for both values. It is checked
                // with the same Accept, Wait or Soft_Reset rule as position 0.
                reqMsg0.AddFixedVariableRequestDataObj(300, 300, 8);
                objController.SendPdoRequestMessage(reqMsg0, ControllerPort.PORT0);
                objController.WaitFor(5000);

                PDTestResult subTestRslt0 = new PDTestResult("subTest1_Result", "");
                ValidateMsgSeq ValObj0 = new ValidateMsgSeq(MsgType.REQUEST, true, startInd);
                // Searches from the startInd left by the position 0 check, not from the original
                // Request count.
                PDMessage reqPDMsg0 = apiValHelper.GetPDMsgFromList(MsgColle, ValObj0, ValObj0.iPktIndex);
                if (reqPDMsg0 != null)
                {
                    PDMessage respPDMsg0 = apiValHelper.GetRespPDMsgFromList(MsgColle, reqPDMsg0.MsgInd + 1, ValObj0, out int respMsgInd, true);
                    if (respPDMsg0 != null)
                    {
                        if (!(respPDMsg0.msgType != MsgType.ACCEPT && respPDMsg0.msgType != MsgType.WAIT) || respPDMsg0.msgType == MsgType.SOFT_RESET)
                        {
                            subTestRslt0.UpdateTestResult(TestResult.FAIL);
                            subTestRslt0.UpdateTestDesc("UUT respond " + respPDMsg0.msgType.DeclaredName() + " message to " + reqPDMsg0.msgType.DeclaredName() + " message: PDO8" + " #" + reqPDMsg0.ActualGlobalIndex);
                        }
                        else
                        {
                            subTestRslt0.UpdateTestResult(TestResult.PASS);
                            subTestRslt0.UpdateTestDesc("UUT respond " + respPDMsg0.msgType.DeclaredName() + " message to " + reqPDMsg0.msgType.DeclaredName() + " message: PDO8" + " #" + reqPDMsg0.ActualGlobalIndex);
                        }

                        if (respPDMsg0.msgType == MsgType.ACCEPT || respPDMsg0.msgType == MsgType.WAIT)
                        {
                            startInd = 2;
                        }
                        else
                        {
                            startInd = startInd + 1;
                        }
                    }
                    else
                    {
                        subTestRslt0.UpdateTestResult(TestResult.PASS);
                        subTestRslt0.UpdateTestDesc("UUT failed to respond " + reqPDMsg0.msgType.DeclaredName() + " message");
                    }
                }
                else
                {
                    subTestRslt0.UpdateTestResult(TestResult.NOT_RUN);
                    subTestRslt0.UpdateTestDesc("Tester didn't initiate " + MsgType.REQUEST.DeclaredName() + " message");
                }
                sumTestRslt.AddTest(subTestRslt0);

                //User will go through each PDO and get next available capabilities. From that, determine the relevant request message and send it.
                for (int k = 0; k < MsgColle.Count; k++)
                {
                    PDMessage pdMsg = null;
                    // Only the first Source_Capabilities not sent by the tester is used. The break
                    // after the inner loop ends the outer search once its PDOs have been
                    // requested.
                    if (MsgColle[k].msgType == MsgType.SRC_CAP && !MsgColle[k].IsTesterMsg)
                    {
                        pdMsg = MsgColle[k];
                        // One request is sent per advertised PDO. PDO_index is one-based, so the
                        // entry at i = 0 is requested as position 1.
                        for (int i = 0; i < pdMsg.PdoList.Count; i++)
                        {
                            PDOElement ps = pdMsg.PdoList[i].GetPDOElement(PDOEnum.SUPPLY_TYPE);
                            PDOElement pd0 = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_CURRENT);
                            PDOElement pd1 = pdMsg.PdoList[i].GetPDOElement(PDOEnum.PDO_CURRENT);
                            int PDO_index = i + 1;
                            // The raw supply-type field chooses which request builder is used in
                            // the switch below.
                            PowerSupplyType psType = UsbPDHelper.GetSupplyType(ps.ParamValue);
                            RequestMessage msg = new RequestMessage();

                            // Fixed and Variable supplies both use the fixed/variable builder, and
                            // Battery uses the min-voltage-or-max-current and max-voltage fields.
                            // Any other type falls through to the default, so its request goes out
                            // with no data object added.
                            switch (psType)
                            {
                                case PowerSupplyType.FixedSupply: //0
                                    msg.AddFixedVariableRequestDataObj(pd1.ParamValue, pd0.ParamValue, (uint)PDO_index);
                                    break;
                                case PowerSupplyType.Battery: //1
                                    PDOElement pd3 = pdMsg.PdoList[i].GetPDOElement(PDOEnum.MIN_VOLTAGE_OR_MAX_CURRENT);
                                    PDOElement pd2 = pdMsg.PdoList[i].GetPDOElement(PDOEnum.MAX_VOLTAGE);
                                    msg.AddBatteryRequestDataObj(pd3.ParamValue, pd2.ParamValue, (uint)PDO_index);
                                    break;
                                case PowerSupplyType.VariableSupply: //2
                                    msg.AddFixedVariableRequestDataObj(pd1.ParamValue, pd1.ParamValue, (uint)PDO_index);
                                    break;
                                case PowerSupplyType.ProgrammableSupply: //3
                                    PDOElement pd4 = pdMsg.PdoList[i].GetPDOElement(PDOEnum.OUPUT_VOLTAGE);
                                    // The voltage argument is the output voltage DecValue times
                                    // 1000, cast to uint and then integer-divided by 20. For
                                    // example, 5.0 gives 5000 / 20 = 250.
                                    msg.AddProgramRequestDataObj(pd0.ParamValue, (uint)(pd4.DecValue * 1000) / 20, (uint)PDO_index);
                                    // Only programmable entries wait 2000 ms and detach and
                                    // re-attach before their request is sent.
                                    objController.WaitFor(2000);
                                    objController.Detach();
                                    objController.Attach();
                                    break;
                                default:
                                    break;
                            }
                            // Sent for every PDO in the capability list, whichever case ran, and
                            // followed by a 5000 ms wait.
                            objController.SendPdoRequestMessage(msg, ControllerPort.PORT0);
                            objController.WaitFor(5000);
                        }
                        break;
                    }
                }

                // A further 10000 ms pause after all per-PDO requests, before the PDO count is
                // taken.
                objController.WaitFor(10000);

                // The return value is used as the PDO count that decides how the slot checks below
                // are split.
                int ActualMsgLength = objController.GetListOfPDOFromPDMessage(MsgColle);

                // If the count is above 7, no per-slot results are added. Otherwise the two loops
                // together cover k = 1 to 7: a count of 4 gives slots 1–4 from this loop and 5–7
                // from the next, seven results in all.
                if (ActualMsgLength <= 7)
                {
                    for (int k = 1; k <= ActualMsgLength; k++)
                    {
                        PDTestResult subTestRslt1 = new PDTestResult("subTest1_Result", "");
                        ValidateMsgSeq ValObj1 = new ValidateMsgSeq(MsgType.REQUEST, true, startInd);
                        PDMessage reqPDMsg1 = apiValHelper.GetPDMsgFromList(MsgColle, ValObj1, ValObj1.iPktIndex);
                        if (reqPDMsg1 != null)
                        {
                            PDMessage respPDMsg1 = apiValHelper.GetRespPDMsgFromList(MsgColle, reqPDMsg1.MsgInd + 1, ValObj1, out int respMsgInd, true);
                            if (respPDMsg1 != null)
                            {
                                // In this phase only a PS_RDY reply fails the slot and every other
                                // reply passes, unlike the Accept, Wait or Soft_Reset rule used
                                // for positions 0 and 8.
                                if (respPDMsg1.msgType == MsgType.PSRDY)
                                {
                                    subTestRslt1.UpdateTestResult(TestResult.FAIL);
                                    subTestRslt1.UpdateTestDesc("UUT respond " + respPDMsg1.msgType.DeclaredName() + " message to " + reqPDMsg1.msgType.DeclaredName() + " message: " + " PDO" + k + " #" + reqPDMsg1.ActualGlobalIndex);
                                }
                                else
                                {
                                    subTestRslt1.UpdateTestResult(TestResult.PASS);
                                    subTestRslt1.UpdateTestDesc("UUT respond " + respPDMsg1.msgType.DeclaredName() + " message to " + reqPDMsg1.msgType.DeclaredName() + " message: " + " PDO" + k + " #" + reqPDMsg1.ActualGlobalIndex);
                                }

                                // startInd advances by the same rule as above, so each slot search
                                // begins where the previous one left it.
                                if (respPDMsg1.msgType == MsgType.ACCEPT || respPDMsg1.msgType == MsgType.WAIT)
                                {
                                    startInd = 2;
                                }
                                else
                                {
                                    startInd = startInd + 1;
                                }
                            }
                            else
                            {
                                subTestRslt1.UpdateTestResult(TestResult.PASS);
                                subTestRslt1.UpdateTestDesc("UUT failed to respond " + reqPDMsg1.msgType.DeclaredName() + " message");
                            }
                        }
                        else
                        {
                            subTestRslt1.UpdateTestResult(TestResult.NOT_RUN);
                            subTestRslt1.UpdateTestDesc("Tester didn't initiate " + MsgType.REQUEST.DeclaredName() + " message");
                        }
                        sumTestRslt.AddTest(subTestRslt1);
                    }

                    // Covers the slots above the reported count up to 7, using the same lookup,
                    // PS_RDY rule and startInd update as the first loop.
                    for (int k = ActualMsgLength + 1; k <= 7; k++)
                    {
                        PDTestResult subTestRslt1 = new PDTestResult("subTest1_Result", "");
                        ValidateMsgSeq ValObj1 = new ValidateMsgSeq(MsgType.REQUEST, true, startInd);
                        PDMessage reqPDMsg1 = apiValHelper.GetPDMsgFromList(MsgColle, ValObj1, ValObj1.iPktIndex);
                        if (reqPDMsg1 != null)
                        {
                            PDMessage respPDMsg1 = apiValHelper.GetRespPDMsgFromList(MsgColle, reqPDMsg1.MsgInd + 1, ValObj1, out int respMsgInd, true);
                            if (respPDMsg1 != null)
                            {
                                if (respPDMsg1.msgType == MsgType.PSRDY)
                                {
                                    subTestRslt1.UpdateTestResult(TestResult.FAIL);
                                    subTestRslt1.UpdateTestDesc("UUT respond " + respPDMsg1.msgType.DeclaredName() + " message to " + reqPDMsg1.msgType.DeclaredName() + " message: " + "PDO" + k + " #" + reqPDMsg1.ActualGlobalIndex);
                                }
                                else
                                {
                                    subTestRslt1.UpdateTestResult(TestResult.PASS);
                                    subTestRslt1.UpdateTestDesc("UUT respond " + respPDMsg1.msgType.DeclaredName() + " message to " + reqPDMsg1.msgType.DeclaredName() + " message: " + "PDO" + k + " #" + reqPDMsg1.ActualGlobalIndex);
                                }

                                if (respPDMsg1.msgType == MsgType.ACCEPT || respPDMsg1.msgType == MsgType.WAIT)
                                {
                                    startInd = 2;
                                }
                                else
                                {
                                    startInd = startInd + 1;
                                }
                            }
                            else
                            {
                                subTestRslt1.UpdateTestResult(TestResult.PASS);
                                subTestRslt1.UpdateTestDesc("UUT failed to respond " + reqPDMsg1.msgType.DeclaredName() + " message");
                            }
                        }
                        else
                        {
                            subTestRslt1.UpdateTestResult(TestResult.NOT_RUN);
                            subTestRslt1.UpdateTestDesc("Tester didn't initiate " + MsgType.REQUEST.DeclaredName() + " message");
                        }
                        sumTestRslt.AddTest(subTestRslt1);
                    }
                }

                // The summary is added once, whatever mix of PASS, FAIL and NOT_RUN it holds.
                ModuleHelper.ComplTestList.Add(sumTestRslt);
            }
            catch (Exception ex)
            {
                // An exception anywhere above skips the Add, so nothing from this call reaches
                // ComplTestList.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.MAIN_CONSOLE);
            }
        }

        /// <summary>
        /// SubTest2: Get_Source_Cap() instead of Request()
        /// </summary>
        public void subtest2_get_source_cap_instead_of_request()
        {
            try
            {
                // Only configures the controller. RunScript calls this while detached and before
                // GroupMessageConfigure and Attach, and the arguments are passed through as given.
                objController.ConfigureReplacePDMessageInGroup(false, MsgType.REQUEST, MsgType.GET_SOURCE_CAP, Type_of_Msg.PAYLOAD, Type_of_Msg.HEADER, 3);
                // Configured together with the replacement above, so both are set before the group
                // configuration is applied.
                objController.ConfigureSoftResetResponse(1, 3);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.MAIN_CONSOLE);
            }
        }


        /// <summary>
        /// Validate the test scenario in SubTest2
        /// </summary>
        public void subTest2_GetSourceCapInsteadOfRequest_Val()
        {
            try
            {
                // Reads the messages itself, so the result depends on what the controller holds
                // when this is called. RunScript calls it after its 5000 ms wait following Attach.
                List<PDMessage> MsgColle = objController.GetMessages();
                PDTestResult subTestRslt = new PDTestResult("subTest2_Result", "");
                // This local helper is separate from the apiValHelper field.
                APIValidationHelper apiValHelper = new APIValidationHelper();
                // The initiating message here is an Accept, searched from index 0.
                ValidateMsgSeq ValObj = new ValidateMsgSeq(MsgType.ACCEPT, false, 0);
                PDMessage initPDMsg = apiValHelper.GetPDMsgFromList(MsgColle, ValObj, ValObj.iPktIndex);
                if (initPDMsg != null)
                {
                    // The reply search starts one past the Accept's MsgInd.
                    PDMessage respPDMsg = apiValHelper.GetRespPDMsgFromList(MsgColle, initPDMsg.MsgInd + 1, ValObj, out int respMsgInd, true);
                    if (respPDMsg != null)
                    {
                        // This reduces to: a reply of Soft_Reset, Wait or Reject fails. Any other
                        // reply passes.
                        if (!(respPDMsg.msgType != MsgType.SOFT_RESET && respPDMsg.msgType != MsgType.WAIT) || respPDMsg.msgType == MsgType.REJECT)
                        {
                            subTestRslt.UpdateTestResult(TestResult.FAIL);
                            subTestRslt.UpdateTestDesc("UUT respond " + respPDMsg.msgType.DeclaredName() + " message to " + initPDMsg.msgType.DeclaredName() + " message: " + " #" + initPDMsg.ActualGlobalIndex);
                        }
                        else
                        {
                            subTestRslt.UpdateTestResult(TestResult.PASS);
                            subTestRslt.UpdateTestDesc("UUT respond " + respPDMsg.msgType.DeclaredName() + " message to " + initPDMsg.msgType.DeclaredName() + " message: " + "#" + initPDMsg.ActualGlobalIndex);
                        }
                    }
                    else
                    {
                        // No reply after the Accept counts as PASS.
                        subTestRslt.UpdateTestResult(TestResult.PASS);
                        subTestRslt.UpdateTestDesc("UUT failed to respond " + initPDMsg.msgType.DeclaredName() + " message");
                    }
                }
                else
                {
                    // If no Accept is found, the result is NOT_RUN.
                    subTestRslt.UpdateTestResult(TestResult.NOT_RUN);
                    subTestRslt.UpdateTestDesc("Tester didn't initiate " + MsgType.ACCEPT.DeclaredName() + " message");
                }
                // A single result is appended per call.
                ModuleHelper.ComplTestList.Add(subTestRslt);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.MAIN_CONSOLE);
            }
        }

        /// <summary>
        /// Generate the following error
        /// 4.Time Error - Collision Error 
        /// </summary>
        public void SubTest4_TimeError_CollisionErr()
        {
            try
            {
                // Queues three group messages in this order: Get_Source_Cap, Get_Sink_Cap,
                // Get_Source_Cap, all with the same revision, SOP and trailing arguments. This
                // method neither configures the group nor attaches.
                objController.GroupMessageAdd(MsgType.GET_SOURCE_CAP, SpecRevision.V1, SOP_TYPE.SOP_0, false, 1);

                objController.GroupMessageAdd(MsgType.GET_SINK_CAP, SpecRevision.V1, SOP_TYPE.SOP_0, false, 1);

                objController.GroupMessageAdd(MsgType.GET_SOURCE_CAP, SpecRevision.V1, SOP_TYPE.SOP_0, false, 1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.MAIN_CONSOLE);
            }
        }


        /// <summary>
        /// subTest4_TimeError_CollisionErr
        /// </summary>
        /// <param name="msgColle"></param>
        /// <param name="initMessage"></param>
        /// <param name="responseMessage"></param>
        /// <param name="isTesterMsg"></param>
        /// <param name="occInd"></param>
        /// <param name="sopType"></param>
        /// <param name="startInd"></param>
        public void SubTest4_TimeError_CollisionErr_val(List<PDMessage> msgColle, MsgType initMessage, MsgType responseMessage, bool isTesterMsg, int occInd = 0, SOP_TYPE sopType = SOP_TYPE.SOP_0, int startInd = 0)
        {
            try
            {
                PDTestResult subTestRslt = new PDTestResult("subTest4", "");

                // Uses the controller's own ApiHelper rather than APIValidationHelper. The
                // initiating message is chosen by type, sender flag, occurrence index, SOP type
                // and start index.
                PDMessage testMsg = objController.ApiHelper.GetInitiatePDMessage(msgColle, initMessage, isTesterMsg, occInd, sopType, startInd);
                if (testMsg != null)
                {
                    // The same occurrence, SOP and start index are passed to the response lookup.
                    PDMessage respMsg = objController.ApiHelper.GetResponsePDMessage(msgColle, testMsg, initMessage, responseMessage, isTesterMsg, occInd, sopType, startInd);
                    if (respMsg != null)
                    {
                        // With CurrentRp SOURCE, either the expected response or Reject fails.
                        // With SINK or DRP, Accept or Wait fails and anything else passes. Any
                        // other CurrentRp value passes.
                        if ((respMsg.CurrentRp == RpValue.SOURCE && respMsg.msgType == responseMessage) || (respMsg.CurrentRp == RpValue.SOURCE && respMsg.msgType == MsgType.REJECT))
                        {
                            subTestRslt.UpdateTestResult(TestResult.FAIL);
                            subTestRslt.UpdateTestDesc("UUT respond " + respMsg.msgType.DeclaredName() + " message to " + testMsg.msgType.DeclaredName() + " message");
                        }
                        else if (respMsg.CurrentRp == RpValue.SINK || respMsg.CurrentRp == RpValue.DRP)
                        {
                            if (respMsg.msgType == MsgType.ACCEPT || respMsg.msgType == MsgType.WAIT)
                            {
                                subTestRslt.UpdateTestResult(TestResult.FAIL);
                                subTestRslt.UpdateTestDesc("UUT respond " + respMsg.msgType.DeclaredName() + " message to " + testMsg.msgType.DeclaredName() + " message");
                            }
                            else
                            {
                                subTestRslt.UpdateTestResult(TestResult.PASS);
                                subTestRslt.UpdateTestDesc("UUT respond " + respMsg.msgType.DeclaredName() + " message to " + testMsg.msgType.DeclaredName() + " message");
                            }
                        }
                        else
                        {
                            subTestRslt.UpdateTestResult(TestResult.PASS);
                            subTestRslt.UpdateTestDesc("UUT respond " + respMsg.msgType.DeclaredName() + " message to " + testMsg.msgType.DeclaredName() + " message");
                        }
                    }
                    else
                    {
                        // No response counts as PASS.
                        subTestRslt.UpdateTestResult(TestResult.PASS);
                        subTestRslt.UpdateTestDesc("UUT failed to respond " + testMsg.msgType.DeclaredName() + " message");
                    }
                }
                else
                {
                    // If the initiating message is missing, the result is NOT_RUN.
                    subTestRslt.UpdateTestResult(TestResult.NOT_RUN);
                    subTestRslt.UpdateTestDesc("Tester didn't initiate " + initMessage.DeclaredName() + " message");
                }
                ModuleHelper.ComplTestList.Add(subTestRslt);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.MAIN_CONSOLE);
            }
        }


        #endregion
    }
}
