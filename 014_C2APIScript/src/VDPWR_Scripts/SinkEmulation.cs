/*
 * Emulates a PD sink on one controller. It starts capture on CC, VBUS and VCONN in both standard
 * and HSADC forms, fits the tester cable on the CC pin, switches to sink mode and attaches. It
 * asks the source for its capabilities and, when a Source_Capabilities message is found, sends
 * requests by index one second apart. The operator presses Enter to detach, after which the HTML
 * packet report is written. A second Enter stops capture and saves the trace. Exceptions print
 * only their stack trace.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using IxneRio;
using SelvaDex;

namespace C2APIScript.VDPWR_Scripts
{
   internal class SinkEmulation
    {

        public void RunScript(bool enStreamer = true, SelvaDex.ControllerPort port = SelvaDex.ControllerPort.PORT1)
        {
            try
            {
                BrivatraC2Controller objController = new BrivatraC2Controller(true);
                int ret = objController.Initialize("192.168.255.1", 0, enableStreamer: true);

                string subFolder = "SinkEmulation";
                string folderPath = "";

                // These six channels are passed to StartCapture. The other capture scripts here
                // pass null instead.
                List<SelvaDex.MeasurementChannel> meaChannels = new List<SelvaDex.MeasurementChannel>();
                meaChannels.Add(SelvaDex.MeasurementChannel.CC);
                meaChannels.Add(SelvaDex.MeasurementChannel.VBUS);
                meaChannels.Add(SelvaDex.MeasurementChannel.VCONN);
                meaChannels.Add(SelvaDex.MeasurementChannel.HSADCCC);
                meaChannels.Add(SelvaDex.MeasurementChannel.HSADCVBUS);
                meaChannels.Add(SelvaDex.MeasurementChannel.HSADCVCONN);
                //Create per test case specific report folder as sub folder within report folder
                objController.CreateReportFolder();

                // Capture starts before the detach and attach, so the whole connection sequence is
                // recorded.
                objController.StartCapture(meaChannels, 1000);

                objController.WaitFor(2000);
                objController.Detach(SelvaDex.ControllerPort.PORT1);

                objController.UseTesterCable(null, SelvaDex.ControllerPort.PORT1, EmulateCableOn.CCPin);


                objController.SetControllerMode(ControllerMode.Sink, SelvaDex.ControllerPort.PORT1);

                objController.Attach(port);
                APIHelper.WaitFor(1000);


                // Send Get_source_cap message to PD source to get its' PDO list
                objController.SendControlMessage(SelvaDex.MsgType.GET_SOURCE_CAP, SelvaDex.ControllerPort.PORT1);
                APIHelper.WaitFor(500);

                // Only messages present 500 ms after Get_Source_Cap are searched. A reply that
                // arrives later is not seen, and the else branch runs.
                List<SelvaDex.PDMessage> intialMsgList = objController.GetMessages(SelvaDex.ControllerPort.PORT1);
                SelvaDex.PDMessage sourceCapMsg = intialMsgList.Find(X => X.msgType == SelvaDex.MsgType.SOURCE_CAPABILITIES);
                if (sourceCapMsg != null)
                {
                    Console.WriteLine("Sourcecap Found");
                    for (int i = 1; i <= sourceCapMsg.PdoList.Count + 1; i++)
                    {
                        objController.SendRequestmessage_By_Index(i, SelvaDex.ControllerPort.PORT1);
                        objController.WaitFor(1000);
                    }
                }
                else
                {
                    Console.WriteLine("Sourcecap not found");
                }
                Console.WriteLine("Enter key to send Detach command");
                // How long the last requested contract stays in place depends on when the operator
                // presses Enter.
                Console.ReadLine();
                objController.Detach(SelvaDex.ControllerPort.PORT1);
                string reportFolderPath = objController.GetReportFolderPath();

                objController.SaveHTMLForPDPackets(reportFolderPath, subFolder,folderPath,false);

                Console.WriteLine("Enter key to stop the test execution");
                // A second Enter separates saving the report from stopping capture and saving the
                // trace.
                Console.ReadLine();

                objController.StopCapture(5000);
                objController.SaveTraceFile("SinkEmulation");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
