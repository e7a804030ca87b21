/*
 * Runs one scripted USB PD exchange on a test controller. It connects, starts a capture on the
 * test port, detaches the port, switches it to DFP with an emulated source cable, and then
 * reattaches on the given port. After attaching, it builds a Request data object payload, queues
 * it as a single group message and triggers it once, then detaches and reads back the captured
 * messages. The captured list is checked for a PSRDY reply to the Request, and the results are
 * written out as CSV, HTML and a trace file. Any exception is printed and rethrown to the caller.
 */
using System;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using IxneRio;
using System.Collections.Generic;
using BeltaRex;

namespace C2APIScript
{
    class SendDataMessage
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.TEST_PORT)
        {
            try
            {
                BrivatraC2Controller ctrlobj = new BrivatraC2Controller(true);
                int ret = ctrlobj.Initialize("192.168.4.232", 0, true);

                #region : Start Capture Settings

                List<MeasurementChannel> lstMeasurementChannels = new List<MeasurementChannel>();
                lstMeasurementChannels.Add(MeasurementChannel.VBUS_REAL_TIME);
                lstMeasurementChannels.Add(MeasurementChannel.CC1_USB_PD);
                // Capture starts before the detach and reattach, so the attach and the message
                // exchange fall inside the recorded trace; this script passes its channel list
                // explicitly rather than null.
                ctrlobj.StartCapture(lstMeasurementChannels, 1000,false, true, true, 1, ControllerPort.TEST_PORT, false);  

                ctrlobj.WaitFor(2000);

                // The report folder is created while capture runs, and GetReportFolderPath reads
                // its path back later for the HTML outputs.
                ctrlobj.CreateReportFolder();

                #endregion

                ctrlobj.WaitFor(3000);
                // Detaching first puts the port in an unattached state before its mode and cable
                // emulation are changed.
                ctrlobj.Detach(ControllerPort.TEST_PORT);
                ctrlobj.WaitFor(2000);
                ctrlobj.SetControllerMode(ControllerMode.DFP, ControllerPort.TEST_PORT);
                ctrlobj.WaitFor(1000);
                ctrlobj.UseTesterCable(null, ControllerPort.TEST_PORT, EmulateCableOn.SRC);
                ctrlobj.WaitFor(2000);

                // Attach uses the caller's port argument, while every setup call above targets
                // TEST_PORT.
                ctrlobj.Attach(port);

                ctrlobj.WaitFor(2000);

               RequestMessage objReqDoMessage = new RequestMessage();
               // Builds one Request data object; the numeric and boolean arguments are passed
               // exactly as given.
               objReqDoMessage.AddFixedVariableRequestDataObj(350, 320, 1,false,false,false,false,true,false);

                // The request is serialized to bytes and set as the controller payload just before
                // the GroupMessageAdd that belongs to it.
                byte[] messagepayload = objReqDoMessage.GetRawData_InBytes();
                
                ctrlobj.SetMessagePayload(messagepayload);
                ctrlobj.GroupMessageAdd(MsgType.REQUEST, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500, null);
                // The wait that follows gives the partner time to answer before the port is
                // detached.
                ctrlobj.GroupMessageConfigure(FwMsgCfgType.ONE_SHOT_TRANSMIT);

                ctrlobj.WaitFor(2000);
                ctrlobj.Detach(ControllerPort.TEST_PORT);
                ctrlobj.WaitFor(2000);

                #region : Validate Response messages received

                // Messages are read after the detach, so the list covers the whole
                // attach-to-detach exchange captured on TEST_PORT.
                List<PDMessage> lstPDMessages = ctrlobj.GetMessages(ControllerPort.TEST_PORT, true);
                ctrlobj.WaitFor(3000);

                // Validate received PDMessage with expected
                ctrlobj.ApiHelper.ValidatePDMessageResponse(lstPDMessages, MsgType.REQUEST, MsgType.PSRDY, true, ControllerPort.TEST_PORT, 1, SOP_TYPE.SOP,
                                                            0, "Request Message", SpecRevision.REV_3_0);

                string reportpath = ctrlobj.GetReportFolderPath();

                ctrlobj.SaveTestPDPacketInCSV(lstPDMessages, "Request Message");
                ctrlobj.SaveHTMLForPDPackets(reportpath, "Request Message","",false);
                ctrlobj.SaveTestSummary_InHTML(reportpath, "TestSummary_Iteration","",false);
                #endregion

                ctrlobj.WaitFor(5000);
               
                // Capture is stopped only after the reports are written; the trace file is saved
                // afterwards under the same test name.
                ctrlobj.StopCapture(5000);

                Console.WriteLine("Capture stopped");


                ctrlobj.SaveTraceFile("Request Message");
               

            }
            catch (Exception ex)
            {
                Console.WriteLine("Script failed: " + ex.Message);
                // A bare throw keeps the original stack trace, so the caller sees where the step
                // failed.
                throw;
                 
            } 
        }
    }
}
