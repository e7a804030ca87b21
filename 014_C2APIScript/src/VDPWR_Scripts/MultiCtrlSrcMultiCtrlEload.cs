/*
 * Attaches two controllers as sinks in parallel, sends each a request message it builds itself,
 * and switches the electronic load on and off. Each parallel body sets sink mode, attaches, waits
 * 5 s and sends the request. It then alternates the CC1_CC2 load on at 3 for 5 s and off at 0 for
 * 2 s, five times, before detaching. Errors from either body are caught as one AggregateException
 * whose message is printed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxneRio;

namespace C2APIScript.VDPWR_Scripts
{
   internal class MultiCtrlSrcMultiCtrlEload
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
                    // Each parallel body builds its own RequestMessage, so the two controllers
                    // never share one request object.
                    NorveVo.RequestMessage request = new NorveVo.RequestMessage(false);
                    request.AddFixedVariableRequestDataObj(300, 300, 1, false, false, false, false, false, false);


                    // ## Send Request message with first PDO ##
                    ctrl.SendPdoRequestMessage(request, SelvaDex.ControllerPort.PORT1);
                    objController.WaitFor(500);
                    int x = 5;
                    // Five rounds of 5000 + 2000 ms give about 35 s of load switching per
                    // controller.
                    while (x > 0)
                    {
                        ctrl.ConfigureEload(3, SelvaDex.EloadChannel.CC1_CC2, SelvaDex.SwitchState.ON, SelvaDex.VCONNLoading.DISABLE, SelvaDex.ControllerPort.PORT1);
                        ctrl.WaitFor(5000);
                        ctrl.ConfigureEload(0, SelvaDex.EloadChannel.CC1_CC2, SelvaDex.SwitchState.OFF, SelvaDex.VCONNLoading.DISABLE, SelvaDex.ControllerPort.PORT1);
                        ctrl.WaitFor(2000);
                        x--;
                    }

                    ctrl.Detach(SelvaDex.ControllerPort.PORT1);
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
