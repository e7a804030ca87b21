/*
 * Runs one EPR source test: it connects to the tester, starts capturing VBUS and CC1 with USB PD
 * decoding, puts the emulator in source mode with EPR enabled and an eight-entry EPR source
 * capability, then attaches on the given port for a fixed time. After detaching it reads the
 * captured PD messages and writes them to CSV and to HTML in the report folder. It then stops the
 * capture and saves a trace. All steps run in one fixed order with fixed waits inside a single
 * try, so any exception skips the rest and is printed to the console.
 */
using AppFrameWork;
using IxneRio;
using NorveVo;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;

namespace C2APIScript
{
    class EPR_SinkDUT_Testing
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PortA)
        {
            try
            {
                BrivatraC2Controller objBrivatraC2Controller = new BrivatraC2Controller(enableFastCapture: true);


                LSADC_Configuration LSADC_Config = new LSADC_Configuration();
                // Initialize returns an int status that is only printed; the script goes on
                // whatever the value is.
                int result = objBrivatraC2Controller.Initialize("192.168.4.200");
                Console.WriteLine(result);
                List<MeasurementChannel> plotDisplayChannels = new List<MeasurementChannel>();
                plotDisplayChannels.Add(MeasurementChannel.VBUS);
                plotDisplayChannels.Add(MeasurementChannel.CC1);
                // Capture starts before the emulator is configured, so the detach, the mode change
                // and the whole attach session below are all inside the recording.
                objBrivatraC2Controller.StartCapture(
                    plotDisplayChannels,
                    sampleRate: 1000,
                    enableSPLMonitor: false,
                    enableUsbPd: true,
                    enablecheckcapsmarker: true,
                    busvoltage: 1,
                    port: ControllerPort.PortA,
                    enableBistRxMonitor: false); //Controller  Commands( VI., dircet C2APIs)
                objBrivatraC2Controller.WaitFor(5000);

                //EMULATION Commands
                objBrivatraC2Controller.Detach(ControllerPort.PortA);
                objBrivatraC2Controller.WaitFor(2000);
                objBrivatraC2Controller.UseTypeCCable();
                objBrivatraC2Controller.SetControllerMode(ControllerMode.Source);
                objBrivatraC2Controller.WaitFor(1000);
                // The report folder is created here, before attach; its path is read back after
                // detach with GetReportFolderPath for the HTML export.
                objBrivatraC2Controller.CreateReportFolder();

                // EPR mode enabled
                objBrivatraC2Controller.SetEPRMode(true);
                // SOURCECAP 
                SourceCapability customSourceCap = new SourceCapability(eprModeEnable: true);
                customSourceCap.AddFixedSupply(100, 300, isEPRCapable: true); // pdo1 Fixed 5V
                customSourceCap.AddFixedSupply(180, 300, isEPRCapable: true); // pdo2 Fixed 9v
                customSourceCap.AddFixedSupply(300, 300, isEPRCapable: true); // pdo3 Fixed 15v
                customSourceCap.AddFixedSupply(400, 300, isEPRCapable: true); // pdo4 Fixed 20v

                // The three zero entries take positions five to seven, so the 560 entry added next
                // is the eighth one in the list.
                customSourceCap.AddFixedSupply(0, 0, isEPRCapable: true);
                customSourceCap.AddFixedSupply(0, 0, isEPRCapable: true);
                customSourceCap.AddFixedSupply(0, 0, isEPRCapable: true);

               
                customSourceCap.AddFixedSupply(560, 500, isEPRCapable: true); // pdo8 Fixed 28v

                // The capability and the EPR action setting are both applied while detached, so
                // they are already in place when Attach starts the session.
                objBrivatraC2Controller.Set_EPR_SourceCap_Configuration(customSourceCap, ControllerPort.PortA);
                //EPR cap and changecap configuration

                objBrivatraC2Controller.SetEPRActionConfiguration(EPRConfig.OnlyValid, ControllerPort.PortA);
                objBrivatraC2Controller.WaitFor(2000);
                objBrivatraC2Controller.Attach(port);
                objBrivatraC2Controller.WaitFor(5000);
                Console.WriteLine("EPR SourceCap Sent");
                objBrivatraC2Controller.WaitFor(1000);

                Console.WriteLine("Enter");
                // Detach comes before GetMessages, so the message list covers the whole attach
                // session.
                objBrivatraC2Controller.Detach(ControllerPort.PortA);
                List<PDMessage> PDLogs = objBrivatraC2Controller.GetMessages(ControllerPort.PortA, true);
                string imagesaveloc = objBrivatraC2Controller.GetReportFolderPath();
                objBrivatraC2Controller.SaveTestPDPacketInCSV(PDLogs, "EPR_SinkDUT_Testing");
                objBrivatraC2Controller.SaveHTMLForPDPackets(imagesaveloc, "EPR_SinkDUT_Testing");
                objBrivatraC2Controller.WaitFor(5000);

                // The trace is saved only after capture is stopped, under the same test name used
                // for the CSV and HTML.
                objBrivatraC2Controller.StopCapture(5000);
                Console.WriteLine("Capture stopped");
                objBrivatraC2Controller.SaveTraceFile("EPR_SinkDUT_Testing");
                Console.WriteLine("Trace Saved");
                
            }
            catch (Exception e)
            {

                Console.WriteLine(e.ToString());
            }
        }
    }
}
