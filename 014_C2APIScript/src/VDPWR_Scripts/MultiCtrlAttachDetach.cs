/*
 * Runs the same attach/detach cycle on two controllers at once. Each controller is initialized and
 * detached in turn. Parallel.ForEach then gives each its own detach, sink-mode switch and five
 * rounds of 5 s attached and 1 s detached, about 30 s per controller. An exception from a parallel
 * body arrives as an AggregateException, and only its message is printed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxneRio;

namespace C2APIScript.VDPWR_Scripts
{
   internal class MultiCtrlAttachDetach
    {
        
        public void RunScript(bool enStreamer = true, SelvaDex.ControllerPort port = SelvaDex.ControllerPort.PORT1)
        {
            try
            {
                BrivatraC2Controller objController = new BrivatraC2Controller(true);
                
                int ret = objController.Initialize("192.168.5.68", 0, enableStreamer: true);
                
                objController.Detach(SelvaDex.ControllerPort.PORT1);
                BrivatraC2Controller objController2 = new BrivatraC2Controller(true);

                int ret2 = objController2.Initialize("192.168.5.98", 0, enableStreamer: true);

                objController2.Detach(SelvaDex.ControllerPort.PORT1);

                List<BrivatraC2Controller> objL = new List<BrivatraC2Controller>() { objController, objController2 };
                Parallel.ForEach(objL, ctrl =>
                {
                    ctrl.Detach(SelvaDex.ControllerPort.PORT1);

                    ctrl.SetControllerMode(SelvaDex.ControllerMode.Sink, SelvaDex.ControllerPort.PORT1);

                    // x counts down from 5 to 1, so each controller gets exactly five cycles.
                    int x = 5;
                    while (x>0)
                    {
                        ctrl.Attach( SelvaDex.ControllerPort.PORT1);
                        ctrl.WaitFor(5000);
                        ctrl.Detach(SelvaDex.ControllerPort.PORT1);
                        ctrl.WaitFor(1000);
                        x--;


                    }
                });
            }catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
