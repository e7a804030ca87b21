/*
 * Attaches the tester on PORT1 as a sink, sends one fixed request, holds for about 20 seconds and
 * then detaches. A capture of VBUS and IBUS runs throughout. There is no exception handling, so a
 * failure in any call ends the method and passes the exception to the caller.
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
    class Tester_Sink_PDO_Request
    {
        public void RunScript()
        {
            BrivatraC2Controller brivatraController = new IxneRio.BrivatraC2Controller(true);
            int ret = brivatraController.Initialize("192.168.255.1", 0, true);
            
            List<MeasurementChannel> lstMC = new List<MeasurementChannel>();
            lstMC.Add(MeasurementChannel.VBUS);
            lstMC.Add(MeasurementChannel.IBUS);
            brivatraController.UseTypeCCable(ControllerPort.PORT1);
            brivatraController.StartCapture(lstMC, 1000, false, true, true, 1, ControllerPort.PORT1, false);
            
            for (int i = 0; i < 100; i++)
            {
                System.Threading.Thread.Sleep(2);
            }
            
            brivatraController.Detach(ControllerPort.PORT1);
            brivatraController.SetControllerMode( ControllerMode.SNK, ControllerPort.PORT1);
            brivatraController.Attach(ControllerPort.PORT1);
            // A 7 second pause after attach comes before the request is sent.
            System.Threading.Thread.Sleep(7000);
            RequestMessage req = new RequestMessage(false);
            // The third argument, 2, is the object position; the first two values are passed as
            // written, with no scaling.
            req.AddFixedVariableRequestDataObj(20, 100, 2, false, false, false, false, false, false);
            brivatraController.SendPdoRequestMessage(req, ControllerPort.PORT1);
            // 10000 sleeps of 2 ms give at least 20 seconds before detaching.
            for (int i = 0; i < 10000; i++)
            {
                System.Threading.Thread.Sleep(2);
            }
            
            brivatraController.Detach(ControllerPort.PORT1);
            brivatraController.StopCapture(5000);
            
            Console.ReadKey();
        }
    }
}
