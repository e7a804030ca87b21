/*
 * Asks for the tester address on the console, connects, and captures port voltage and current. The
 * user then chooses the cable type before the port is put in sink mode. A NotSupported message is
 * added to the group and configured with test data before the port is attached; the attach result
 * is reported but does not stop the run. After detaching, the port's messages are saved as CSV and
 * as an HTML report, capture is stopped, and a trace file is saved. Exceptions, including bad
 * numeric input, are printed to the console.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection.Emit;
using IxneRio;
using BeltaRex;
using SelvaDex;
using NorveVo;
using AppFrameWork;


namespace C2APIScript
{
    public class NotsupportedMessage
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.un_Port)
        {
            try
            {

                BrivatraC2Controller api;

                api = new BrivatraC2Controller(true);
                Console.WriteLine("Enter Tester IP address and Press Enter Key");
                string testerip = Console.ReadLine();
                int x = api.Initialize(testerip, 0, true);
                Console.WriteLine(x);
                // Status 0 continues. Status 1 and every other value print different messages, but
                // both return before capture starts.
                if (x == 0)
                {
                    Console.WriteLine("Connected succesfully");
                }
                else if (x == 1)
                {
                    Console.WriteLine("Error occured in connection please check again ");
                    return;
                }
                else
                {
                    Console.WriteLine("Error occured please check again");
                    return;
                }

                List<MeasurementChannel> listMChannel = new List<MeasurementChannel>();
                listMChannel.Add(MeasurementChannel.eload_Port1_Volts);
                listMChannel.Add(MeasurementChannel.eload_Port1_Current);
                api.StartCapture(listMChannel);

                api.WaitFor(5000);
                api.Detach(ControllerPort.un_Port);
                api.WaitFor(2000);
               
                
                Console.WriteLine("Set cable type 0- for BRIVATRA_SPL_Cable, 1 for Type-C cable");
                string cabletype = Console.ReadLine();
                // A non-numeric entry makes Convert.ToInt32 throw a FormatException, which lands
                // in the catch below after capture has started. A null line from closed input
                // converts to 0, and any other number is passed to SetCableType unchecked.
                int cabletype_convert = Convert.ToInt32(cabletype);
                api.SetCableType(cabletype_convert, ControllerPort.un_Port);
                api.SetControllerMode(ControllerMode.SINK, ControllerPort.un_Port);
                api.WaitFor(1000);
                Console.WriteLine("Controller mode set to sink");
                // The report folder is created before its path is read for the HTML report.
                api.CreateReportFolder();
                api.GroupMessageAdd(MsgType.NotSupported, SpecRevision.REV3_1, SOP_TYPE.SOP, false, 500);
                api.GroupMessageConfigure(FwMsgCfgType.TEST_DATA);
                api.WaitFor(1000);
               // The attach result is kept and checked only after the five-second wait. A failure
               // prints a message, but the run carries on to detach and save.
               int p = api.Attach(port);
                api.WaitFor(5000);
                if (p==0)
                {

                    Console.WriteLine("Attached succesfully");
                }
                else
                {
                    Console.WriteLine("Failed to attach");
                }
                // Messages are read after the detach and saved to CSV before the HTML report is
                // written into the same folder.
                api.Detach(ControllerPort.un_Port);
                List<PDMessage> messages = api.GetMessages(ControllerPort.un_Port, true);
                string path = api.GetReportFolderPath();
                api.SaveTestPDPacketInCSV(messages, "NotSupported");
                Console.WriteLine("CSV file Created");
                api.SaveHTMLForPDPackets(path, "NotSupported", "");
                Console.WriteLine("HTML file Created");
                api.WaitFor(5000);

                // The trace file is saved only after capture has stopped.
                api.StopCapture(5000);
                Console.WriteLine("Capture stopped");
                api.SaveTraceFile("NotSupported");
                Console.WriteLine("Trace Saved");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
    }
}
