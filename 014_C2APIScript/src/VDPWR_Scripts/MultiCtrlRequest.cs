/*
 * Attaches two controllers as sinks in parallel and has each request a PDO by index before
 * detaching. Both are initialized and detached one after the other first. Each parallel body then
 * switches to sink mode, attaches, waits 5 s, requests index 4, waits another 5 s and detaches.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxneRio;

namespace C2APIScript.VDPWR_Scripts
{
   internal class MultiCtrlRequest
    {
        
        public void RunScript()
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
                    ctrl.SetControllerMode(SelvaDex.ControllerMode.Sink, SelvaDex.ControllerPort.PORT1);
                    ctrl.Attach(SelvaDex.ControllerPort.PORT1);
                    ctrl.WaitFor(5000);

                    ctrl.SendRequestmessage_By_Index(4, SelvaDex.ControllerPort.PORT1 , 3, 3);

                    ctrl.WaitFor(5000);
                    ctrl.Detach(SelvaDex.ControllerPort.PORT1);
                });

            }
            catch (Exception ex)
            {
                // A failure in either parallel body reaches here as an AggregateException, so the
                // printed message is the aggregate's, not the inner one's.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
