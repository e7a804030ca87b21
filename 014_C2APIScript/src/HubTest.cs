/*
 * Drives a two-port power-delivery run on one controller object. The first port is set up as a
 * source offering four fixed supplies and attached, then the second is set up as a sink offering
 * the same four, given a request, and attached. Voltage, current and two supply rails are captured
 * from before the first attach until the end, while the load on the sink side is switched on three
 * times with about a second between steps. Capture is then stopped and written to a trace file,
 * and any exception is shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection.Emit;
using System.Threading;

using IxneRio;
using BeltaRex;
using SelvaDex;
using NorveVo;
using TestCaseHelper;
namespace C2APIScript
{
    public class HubTest
    {
        public void RunScript(bool enStreamer = true)
        {
            try
            {
                ControllerPort port_1, port_2;
                port_1 = ControllerPort.un_Port;
                port_2 = ControllerPort.lt_Port;

                BrivatraC2Controller api = new BrivatraC2Controller(true);
                int x = api.Initialize("192.168.255.1", 0, true);

                // Everything below runs only when the connection status reads 0. For any other
                // status the method returns without a message and nothing is captured.
                if(api.GetConnectionStatus() == 0)
                {
                    //Detach the controllers
                    api.Detach(port_1);
                    api.Detach(port_2);

                    //Assign the cables....
                    api.UseTypeCCable(port_1);
                    api.UseTypeCCable(port_2);

                    // Capture starts before either port is attached, so the listed channels cover
                    // both attach sequences and the load steps.
                    List<MeasurementChannel> listMChannel = new List<MeasurementChannel>();
                    listMChannel.Add(MeasurementChannel.eload_Port1_Volts);
                    listMChannel.Add(MeasurementChannel.eload_Port1_Current);
                    listMChannel.Add(MeasurementChannel.Supply_3V3);
                    listMChannel.Add(MeasurementChannel.Supply_5V0);
                    api.StartCapture(listMChannel);

                    api.SetControllerMode(ControllerMode.SOURCE, port_1);

                    //add Source Capability

                    SourceCapability sourceCapability = new SourceCapability(false);
                    sourceCapability.AddFixedSupply(100);
                    sourceCapability.AddFixedSupply(180);
                    sourceCapability.AddFixedSupply(240);
                    sourceCapability.AddFixedSupply(300);

                    // The capability list is applied before Attach, so the port already has it
                    // when it is attached.
                    api.SetSourceCapability(sourceCapability, port_1);
                    api.Attach(port_1);

                    // One hundred 10 ms sleeps make a pause of at least one second, letting the
                    // source attach settle before the sink side is configured.
                    for (int timeDelay = 0; timeDelay < 100; timeDelay++)
                        Thread.Sleep(10);

                    api.SetControllerMode(ControllerMode.SINK, port_2);

                    SinkCapability sinkCapability = new SinkCapability();
                    sinkCapability.AddFixedSupply(100);
                    sinkCapability.AddFixedSupply(180);
                    sinkCapability.AddFixedSupply(240);
                    sinkCapability.AddFixedSupply(300);

                    // Sink capabilities and the request below are both set before Attach(port_2),
                    // so the sink side is fully configured when it connects.
                    api.SetSinkCapability(sinkCapability, port_2);

                    //Sink Request Message

                    RequestMessage requestMsg = new RequestMessage(false);
                    requestMsg.AddFixedVariableRequestDataObj(300, 300);
                    api.SetSinkRequestMessage(requestMsg, port_2);

                    api.Attach(port_2);

                    for (int timeDelay = 0; timeDelay < 100; timeDelay++)
                        Thread.Sleep(10);

                    // The three load calls differ only in their second argument, which steps 1, 2,
                    // 3. The first two are each followed by the same one-second pause.
                    api.SetEloadCurrent(5.0, 1, SwitchState.ON, EloadChannel.Port1, port_2);

                    for (int timeDelay = 0; timeDelay < 100; timeDelay++)
                        Thread.Sleep(10);

                    api.SetEloadCurrent(5, 2, SwitchState.ON, EloadChannel.Port1, port_2);

                    for (int timeDelay = 0; timeDelay < 100; timeDelay++)
                        Thread.Sleep(10);
                    api.SetEloadCurrent(5, 3, SwitchState.ON, EloadChannel.Port1, port_2);

                    // The trace is saved only after capture is stopped.
                    api.StopCapture(5000);
                    api.SaveTraceFile("HubTest");
                }

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Busy-waits for Delay milliseconds by spinning until the time of day passes the start
        /// time plus Delay. For Delay 250, the loop exits once the clock is more than 0.25 s past
        /// the start. The thread keeps running the whole time instead of sleeping.
        /// </summary>
        static void Timer(int Delay)
        {
            TimeSpan intialTime = DateTime.Now.TimeOfDay;
            TimeSpan finalTime = intialTime.Add(new TimeSpan(0, 0, 0, 0, Delay));
            while (DateTime.Now.TimeOfDay <= finalTime)
            { }
        }
    }
}
