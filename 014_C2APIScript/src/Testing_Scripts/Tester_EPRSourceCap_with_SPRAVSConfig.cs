/*
 * Sets a tester port up as an EPR-capable source with a fixed capability list and lets a sink
 * under test attach. It captures the traffic for twenty seconds before the user-driven detach and
 * stop. The list holds four fixed supplies, an SPR AVS APDO, two PPS APDOs and a final fixed
 * supply flagged EPR-capable. The EPR action is set to EPREnterSucess.
 */
using System;
using SelvaDex;
using IxneRio;
using NorveVo;
using BeltaRex;
using System.Collections.Generic;

namespace C2APIScript.Testing_Scripts
{
    public class Tester_EPRSourceCap_with_SPRAVSConfig
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT_ONE)
        {
            try
            {
                BrivatraC2Controller c2Lib = new BrivatraC2Controller(true);
                // The status is ignored, so later steps run whether or not the tester answered.
                int status = c2Lib.Initialize("192.168.5.30", 0, true);

                List<MeasurementChannel> MeasurementChanelList = new List<MeasurementChannel>();
                MeasurementChanelList.Add(MeasurementChannel.ESTIMATED_DELIVERED_POWER);
                MeasurementChanelList.Add(MeasurementChannel.VBUS_AVG_CURRENT);
                MeasurementChanelList.Add(MeasurementChannel.PDM_CCLINE_VOLTAGE);
                MeasurementChanelList.Add(MeasurementChannel.VBUS_PEAK_CURRENT);
                MeasurementChanelList.Add(MeasurementChannel.PLUG_AVG_VOLTAGE);
                MeasurementChanelList.Add(MeasurementChannel.VBUS_AVG_VOLTAGE);
                c2Lib.CreateReportFolder();
                c2Lib.StartCapture(MeasurementChanelList, 1000, false, true, true, 1, ControllerPort.PORT_ONE, false);
                c2Lib.WaitFor(2000);

                c2Lib.Detach(ControllerPort.PORT_ONE);
                c2Lib.UseTypeCCable(ControllerPort.PORT_ONE);
                c2Lib.SetControllerMode(ControllerMode.SOURCE, ControllerPort.PORT_ONE);

                // EPR mode is switched on before the capability list and action are set and before
                // Attach, so all of them are in place when the port attaches.
                c2Lib.SetEPRMode(true, ControllerPort.PORT_ONE);// enable epr mode

                SourceCapability srcCap = new SourceCapability(false);
                srcCap.AddFixedSupply(100, 300, false, false, false, false, false, false, PeakCurrentCapability.Default);
                srcCap.AddFixedSupply(180, 300, false, false, false, false, false, false, PeakCurrentCapability.Default);
                srcCap.AddFixedSupply(300, 300, false, false, false, false, false, false, PeakCurrentCapability.Default);
                srcCap.AddFixedSupply(400, 325, false, false, false, false, false, false, PeakCurrentCapability.Default);
                srcCap.AddSPRAVSAPdo(maxCurrent15VIn10mA: 300, maxCurrent20VIn10mA: 325, peakCurrent: 1, pps: ProgrammablePowerSupplyType.SPR_AVS);
                // Both PPS entries use a minimum of 33. In the units their parameter names give,
                // they differ only in maximum voltage (59 vs 110) and maximum current (60 vs 55).
                srcCap.AddPpsApdo(MaxVolt_100mV_Unit: 59, MinVolt_100mV_Unit: 33, MaxCurrent_50mA_Unit: 60, PPS_Power_Limited: true);
                srcCap.AddPpsApdo(MaxVolt_100mV_Unit: 110, MinVolt_100mV_Unit: 33, MaxCurrent_50mA_Unit: 55, PPS_Power_Limited: true);
                // Only this last fixed supply passes isEPRCapable: true; the earlier
                // AddFixedSupply calls leave that argument out.
                srcCap.AddFixedSupply(560, 500u, false, false, false, false, false, false, PeakCurrentCapability.Default, isEPRCapable: true);
                c2Lib.Set_EPR_SourceCap_Configuration(srcCap, ControllerPort.PORT_ONE);

                c2Lib.SetEPRActionConfiguration(EPRConfig.EPREnterSucess, ControllerPort.PORT_ONE);
                
               
                c2Lib.Attach(port);
                c2Lib.WaitFor(20000);
                               
                Console.WriteLine("Enter key to send Detach command");
                Console.ReadLine();
                c2Lib.Detach(ControllerPort.PORT_ONE);

               
                Console.WriteLine("Enter key to stop the test execution");
                Console.ReadLine();
                c2Lib.StopCapture(5000);
                c2Lib.SaveTraceFile("EPRSourceCap_with_SPRAVS");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }
    }
}
