/*
 * Configures two controllers as PD sources that advertise the same capabilities, then attaches and
 * detaches each once, in parallel. After both are initialized and detached, each parallel body
 * switches to source mode and builds a list of two fixed supplies and two PPS APDOs. It sets that
 * list on port 1, waits 5 s, attaches for 5 s and detaches. Any exception, including the
 * AggregateException from Parallel.ForEach, is caught and its message printed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxneRio;

namespace C2APIScript.VDPWR_Scripts.MultiCtrl_Scripts
{
   internal class MultiCtrlSrc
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
                    ctrl.SetControllerMode(SelvaDex.ControllerMode.Source, SelvaDex.ControllerPort.PORT1);
                    // A new SourceCapability is built inside each parallel body, so the two
                    // controllers do not share one capability object.
                    NorveVo.SourceCapability sourceCap = new NorveVo.SourceCapability(false);
                    sourceCap.AddFixedSupply(100, 300, false, false, true, false, true, false, SelvaDex.PeakCurrentCapability.OverloadCapOne, false);
                    sourceCap.AddFixedSupply(180, 277, false, false, false, false, false, false, SelvaDex.PeakCurrentCapability.OverloadCapOne, false);
                    sourceCap.AddPpsApdo(59, 33, 60, true);
                    sourceCap.AddPpsApdo(110, 33, 55, true);

                    ctrl.SetSourceCapability(sourceCap, SelvaDex.ControllerPort.PORT1);

                    ctrl.WaitFor(5000);



                    ctrl.Attach(SelvaDex.ControllerPort.PORT1);
                    ctrl.WaitFor(5000);
                    ctrl.Detach(SelvaDex.ControllerPort.PORT1);
                });

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
