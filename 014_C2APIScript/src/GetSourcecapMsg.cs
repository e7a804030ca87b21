/*
 * Connects as sink with the tester cable, attaches, and polls the captured messages until it finds
 * a source capabilities message not sent by the tester, then prints each of its PDO descriptions.
 * Each step writes a label and a timestamp, so the time between steps can be read off the output.
 * If a read returns no messages, it waits ten times 70 ms and reads again, giving up if the second
 * read is also empty. Any exception is swallowed.
 */
using System;
using System.Collections.Generic;
using IxneRio;
using NorveVo;
using System.Windows.Forms;
using SelvaDex;
using AppFrameWork;
using SysLib = System.IO.Ports;


namespace C2APIScript
{
    class GetSourcecapMsg
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.local)
        {

            try
            {
                BrivatraC2Controller controller = new BrivatraC2Controller(true);

                int port_value = controller.Initialize("192.168.255.1", 0, true);

                //list of analog signals
                List<MeasurementChannel> lLoc = new List<MeasurementChannel>();
                lLoc.Add(MeasurementChannel.Vbus);
                lLoc.Add(MeasurementChannel.Ibus);
                Console.WriteLine(System.DateTime.Now);
                //Start Capture
                controller.StartCapture(lLoc, 1000, false, true, true, 1, ControllerPort.local);

                Console.WriteLine(("Tester cable "));
                Console.WriteLine(System.DateTime.Now);
                controller.UseTesterCable();

                Console.WriteLine("Detach");
                Console.WriteLine(System.DateTime.Now);
                controller.Detach(ControllerPort.local);

                Console.WriteLine("Setcontroller mode");
                Console.WriteLine(System.DateTime.Now);
                controller.SetControllerMode(ControllerMode.Sink, ControllerPort.local);

                Console.WriteLine("Attach");
                Console.WriteLine(System.DateTime.Now);
                controller.Attach(ControllerPort.local);

                // Stays null if polling gives up, in which case no PDOs are printed.
                PDMessage sourceCap = null;
                List<PDMessage> msgList = null;
                bool repeat = true;
                Console.WriteLine("Getmessage start time: ");
                Console.WriteLine(System.DateTime.Now);
                while (repeat)
                {
                    // The loop ends only when a source cap is found or when two reads in a row
                    // come back empty.
                    msgList = controller.GetMessages(port, true);
                    if (msgList.Count == 0)
                    {
                        // Ten 70 ms waits, 700 ms in total, before the retry read.
                        for (int i = 0; i < 10; i++)
                        {
                            APIHelper.WaitFor(70);
                        }
                        msgList = controller.GetMessages(port, true);
                        if (msgList.Count == 0)
                        {
                            break;
                        }
                        else
                           repeat = false;                     
                    }
                    bool sourcecapfound = false;
                    for (int i = 0; i < msgList.Count; i++)
                    {
                        // Tester-sent messages are skipped, and the first matching message in the
                        // list is kept.
                        if (msgList[i].msgType == MsgType.SourceCap && !msgList[i].IsTesterMsg)
                        {
                            sourceCap = msgList[i];
                            sourcecapfound = true;
                            repeat = false;
                            break;
                        }

                    }
                    // A list with messages but no matching source cap sets repeat back to true.
                    // This overrides the false set after a non-empty retry read, so polling goes
                    // on.
                    if (!sourcecapfound )
                    {
                        repeat = true;
                    }
                }

                Console.WriteLine("Get message Stop Time");
                Console.WriteLine(System.DateTime.Now);
                if (sourceCap != null)
                {
                    for (int i = 0; i < sourceCap.PdoList.Count; i++)
                    {
                        Console.WriteLine(sourceCap.PdoList[i].PdoDesc.ToString());
                    }
                }
                Console.WriteLine("Stop capture ");
                Console.WriteLine(System.DateTime.Now);
                controller.StopCapture();
                Console.WriteLine("Stop Time: ");
                Console.WriteLine(System.DateTime.Now);
                Console.ReadKey();
            }
            catch (Exception e)
            {
                
            }
        }

    }
}
