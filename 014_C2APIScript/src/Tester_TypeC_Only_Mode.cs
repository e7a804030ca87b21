/*
 * Switches PORT1 through a fixed sequence of controller modes, alternating the Type-C-only sink
 * and source modes with the normal sink and source modes. SetMode runs the same detach, change,
 * attach and hold for every mode, so each step has the same timings. A capture of VBUS and IBUS
 * covers the whole sequence.
 */
using IxneRio;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;

namespace C2APIScript
{
    public class Tester_TypeC_Only_Mode
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT1)
        {
            try
            {
                BrivatraC2Controller brivatraController = new IxneRio.BrivatraC2Controller(true);
                int ret = brivatraController.Initialize("192.168.255.1", 0, true);
                
                List<MeasurementChannel> lstMC = new List<MeasurementChannel>();
                lstMC.Add(MeasurementChannel.VBUS);
                lstMC.Add(MeasurementChannel.IBUS);
                brivatraController.StartCapture(lstMC, 1000, false, true, true, 1, ControllerPort.PORT1, false);
                // The Type-C cable is chosen after capture has started and before the first mode
                // change.
                brivatraController.UseTypeCCable(ControllerPort.PORT1);
                Console.WriteLine("Type_C_Only_SNK");
                SetMode( ControllerMode.Type_C_Only_SNK, brivatraController);
                Console.WriteLine("Sink");
                SetMode( ControllerMode.SNK, brivatraController);
                Console.WriteLine("Type_C_Only_SNK");
                SetMode( ControllerMode.Type_C_Only_SNK, brivatraController);
                Console.WriteLine("Source");
                SetMode( ControllerMode.SRC, brivatraController);
                Console.WriteLine("Type_C_Only_SRC");
                SetMode( ControllerMode.Type_C_Only_SRC, brivatraController);
                Console.WriteLine("Source");
                SetMode( ControllerMode.SRC, brivatraController);
                // The last SetMode leaves the port attached in SRC, so this detach ends the
                // sequence.
                brivatraController.Detach(ControllerPort.PORT1);
                brivatraController.StopCapture(5000);
                
                // Waits for a key press before returning.
                Console.ReadKey();
            }
            catch (Exception ex)
            {
                
            }

        }

        /// <summary>
        /// For each mode it detaches, waits 1 second, sets the mode, waits 1 second, attaches, then
        /// waits 5 and 15 seconds. That is about 22 seconds per call, or roughly 132 seconds for
        /// the six calls above.
        /// </summary>
        private void SetMode(ControllerMode ctrlMode, BrivatraC2Controller brivatraC2Controller)
        {
            brivatraC2Controller.Detach(ControllerPort.PORT1);
            brivatraC2Controller.WaitFor(1000);
            brivatraC2Controller.SetControllerMode(ctrlMode, ControllerPort.PORT1);
            brivatraC2Controller.WaitFor(1000);
            brivatraC2Controller.Attach(ControllerPort.PORT1);
            brivatraC2Controller.WaitFor(5000);
            brivatraC2Controller.WaitFor(15000);
        }
    }
}
