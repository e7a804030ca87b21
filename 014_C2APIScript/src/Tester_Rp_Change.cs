/*
 * Runs the tester as a source on PORT1 under spec revision 2.0 and cycles its Rp setting through
 * three values, attaching for seven seconds and then detaching under each value. A capture of
 * VBUS, VCC1 and VCC2 starts first, so all three attach cycles are recorded. If anything throws,
 * the exception is printed and the capture is stopped if the controller exists.
 */
using AppFrameWork;
using NorveVo;
using System;
using System.Collections.Generic;
using BeltaRex;
using SelvaDex;
using IxneRio;

namespace C2APIScript
{
    public class Tester_Rp_Change
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT1)
        {
            BrivatraC2Controller brivatraController = null;
            try
            {
                brivatraController = new IxneRio.BrivatraC2Controller(true);
                int ret = brivatraController.Initialize("192.168.255.1", 0, true);
                List<MeasurementChannel> lstMC = new List<MeasurementChannel>();
                lstMC.Add(MeasurementChannel.VBUS);
                lstMC.Add(MeasurementChannel.VCC2);
                lstMC.Add(MeasurementChannel.VCC1);
                // Capture begins before the cable and mode are set, so the recording also covers
                // the initial detach and setup.
                brivatraController.StartCapture(lstMC, 1000, false, true, true, 1, ControllerPort.PORT1, false);
                brivatraController.UseTesterCable(null, ControllerPort.PORT1, EmulateCableOn.CHARGINGPORT);
                brivatraController.Detach(ControllerPort.PORT1);
                brivatraController.SetControllerMode( ControllerMode.SRC, ControllerPort.PORT1);
                brivatraController.WaitFor(1000);
                brivatraController.SetPdSpecificationRevision(SpecRevision.REV_2_0, ControllerPort.PORT1);
                brivatraController.WaitFor(1000);
                // Each Rp change is made while the port is detached. The wait after the first
                // change is 1 second; the later changes each get 5 seconds.
                brivatraController.SetRpValue(RpValue.RpVal_3_0, ControllerPort.PORT1);
                brivatraController.WaitFor(1000);
                brivatraController.Attach(ControllerPort.PORT1);
                // Each attach is held for 7 seconds and each detach for 1 second, so one cycle
                // takes about 8 seconds plus the wait after the Rp change.
                System.Threading.Thread.Sleep(7000);
                brivatraController.Detach(ControllerPort.PORT1);
                System.Threading.Thread.Sleep(1000);
                brivatraController.SetRpValue(RpValue.RpVal_1_5, ControllerPort.PORT1);
                brivatraController.WaitFor(5000);
                brivatraController.Attach(ControllerPort.PORT1); 
                System.Threading.Thread.Sleep(7000);
                brivatraController.Detach(ControllerPort.PORT1);
                System.Threading.Thread.Sleep(1000);
                // This is the third and last value, and the port ends detached.
                brivatraController.SetRpValue(RpValue.RpVal_Default, ControllerPort.PORT1);
                brivatraController.WaitFor(5000);
                brivatraController.Attach(ControllerPort.PORT1);
                System.Threading.Thread.Sleep(7000);
                brivatraController.Detach(ControllerPort.PORT1);
                System.Threading.Thread.Sleep(1000);
                
                brivatraController.StopCapture(5000);
                Console.ReadKey();
                
             }//End of try
             catch(Exception ex)
             {
                Console.WriteLine(ex.ToString());
                if (brivatraController != null)
                {
                    // A failure to stop the capture is printed, not rethrown, so it does not
                    // replace the error already printed.
                    try { brivatraController.StopCapture(5000); }
                    catch (Exception stopEx) { Console.WriteLine("Stop capture failed: " + stopEx.Message); }
                }
             }//End of catch
        }//End of Run
    }//End of Class
}//End of Namespace
