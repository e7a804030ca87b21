/*
 * Connects to the tester, picks plot channels by port and brings port A up in dual-role mode. It
 * then sets the electronic load on port A and holds it for 20 s before detaching. For PORT_A the
 * cleared plot list gets VBUS and CC1, for PORT_B it gets I_SRC2 and CC2, and any other value
 * leaves it empty. An empty catch swallows every exception, so a failure ends the script without
 * any message.
 */
using System;
using IxneRio;
using SelvaDex;

namespace C2APIScript
{
    public class SetOCPCurrent
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT_A)
        {
            try
            {
                BrivatraC2Controller C2TestHandler = new BrivatraC2Controller(true);
                int i = C2TestHandler.Initialize("192.168.255.1", 0, true);
                C2TestHandler.ClearPlotDisplayList();

                if (port == ControllerPort.PORT_A)
                {
                    C2TestHandler.AddPlotDisplayList(MeasurementChannel.VBUS);
                    C2TestHandler.AddPlotDisplayList(MeasurementChannel.CC1);
                }
                else if (port == ControllerPort.PORT_B)
                {
                    C2TestHandler.AddPlotDisplayList(MeasurementChannel.I_SRC2);
                    C2TestHandler.AddPlotDisplayList(MeasurementChannel.CC2);
                }

                  C2TestHandler.StartCapture(null, 1000, false, true, true, 1, ControllerPort.PORT_A);

                C2TestHandler.WaitFor(2000);
                C2TestHandler.WaitFor(3000);

                C2TestHandler.UseTesterCable(null, ControllerPort.PORT_A, EmulateCableOn.Tester);
                C2TestHandler.Detach(ControllerPort.PORT_A);
                C2TestHandler.WaitFor(2000);

                C2TestHandler.SetControllerMode(ControllerMode.MODE_DRP, ControllerPort.PORT_A);
                C2TestHandler.WaitFor(1000);

                C2TestHandler.Attach(port);
                C2TestHandler.WaitFor(7000);
                // SwitchToExternalEload(false) runs before the load is set. SetEloadCurrent then
                // receives 5, 1.5 and SwitchState.OFF on the default channel, and the 20 s wait
                // holds that state until Detach.
                C2TestHandler.SwitchToExternalEload(false);
                C2TestHandler.SetEloadCurrent(5, 1.5, SwitchState.OFF, EloadChannel.Default, ControllerPort.PORT_A);
                C2TestHandler.WaitFor(20000);

                C2TestHandler.Detach(ControllerPort.PORT_A);

                Console.WriteLine("Enter key");
                Console.Read();
            }
            catch (Exception e)
            {
            }


        }
    }
}
