/*
 * Builds and runs a two-step group command after clearing the plot list and starting a Vbus, CC1
 * and CC2 capture on the given port. The first step is a hard reset with a value of 500, and the
 * second sends messages from an enumerated list with a value of 3000. Exceptions are rethrown to
 * the caller.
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
    class GroupCommandConfiguration
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.local)
        {
            try
            {
                BrivatraC2Controller controller = new BrivatraC2Controller(true);


                int port_value = controller.Initialize("192.168.255.1", 0, true);
                //List of analog signals
                List<MeasurementChannel> lLoc = new List<MeasurementChannel>();
                // The plot list is cleared before capture starts.
                controller.ClearPlotDisplayList();

                lLoc.Add(MeasurementChannel.Vbus);
                lLoc.Add(MeasurementChannel.CC1);
                lLoc.Add(MeasurementChannel.CC2);

                //Start Capture
                controller.StartCapture(lLoc, 1000, false, true, true, 1, port);

                // Passed with the hard reset entry; the second entry passes null instead.
                MsgType msgCommand = MsgType.Accept;

                controller.GroupCommand_Add(GroupCommandAPIEnum.SendHardreset, msgCommand, 500);

                controller.GroupCommand_Add(GroupCommandAPIEnum.SendMessageFromEnumList, null, 3000, port);


                // Entries are added first and then executed by this call.
                controller.GroupCommand_Run();


            }
            catch (Exception e)
            {
                // Rethrows with the original stack trace; capture is not stopped on this path.
                throw;

            }
        }
    }
}
