/*
 * Attaches the tester on PORT1 as a sink through the tester cable, holds the attachment for about
 * 27 seconds and then detaches. VBUS and IBUS are captured throughout. No request message is sent,
 * and with no try/catch any exception passes to the caller.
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
    class Tester_Sink_PPS_PDO_Request
    {
        public void RunScript()
        {
            BrivatraC2Controller brivatraController = new IxneRio.BrivatraC2Controller(true);
            brivatraController.Initialize("192.168.255.1", 0, true);
            
            List<MeasurementChannel> lstMC = new List<MeasurementChannel>();
            lstMC.Add(MeasurementChannel.VBUS);
            lstMC.Add(MeasurementChannel.IBUS);
            brivatraController.UseTesterCable(null, ControllerPort.PORT1, EmulateCableOn.CHARGINGPORT);
            brivatraController.StartCapture(lstMC, 1000, false, true, true, 1, ControllerPort.PORT1, false);
            
            for (int i = 0; i < 100; i++)
            {
                System.Threading.Thread.Sleep(2);
            }
            
            brivatraController.Detach(ControllerPort.PORT1);
            brivatraController.SetControllerMode( ControllerMode.SNK, ControllerPort.PORT1);
            brivatraController.Attach(ControllerPort.PORT1);
            // Seven seconds here plus the loop below, which adds at least 20 seconds, make up the
            // hold.
            System.Threading.Thread.Sleep(7000);
            
            for (int i = 0; i < 10000; i++)
            {
                System.Threading.Thread.Sleep(2);
            }
            
            brivatraController.Detach(ControllerPort.PORT1);
            brivatraController.StopCapture(5000);
            // Waits for a key press before returning.
            Console.ReadKey();
        }
    }
}
