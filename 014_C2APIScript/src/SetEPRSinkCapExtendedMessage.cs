/*
 * Sends an EPR Sink Capabilities Extended message from the emulator in source mode on port A.
 * After connecting and starting capture of VBUS and CC1, it detaches and enables EPR mode. It then
 * fills a SinkCapabilitiesExtendedMessages object in steps, turns it into a byte array and sets
 * that as the message payload before queuing a SinkCapsExtended group message. Attaching lets the
 * exchange run for a fixed time. After detach, the PD messages are saved to CSV and to HTML in the
 * report folder, capture is stopped and a trace is saved. Any exception ends the run and is
 * printed.
 */
using AppFrameWork;
using IxneRio;
using SelvaDex;
using System;
using NorveVo;
using System.Collections.Generic;

namespace C2APIScript
{
    class SetEPRSinkCapExtendedMessage
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PortA)
        {
            try
            {
                BrivatraC2Controller objBrivatraC2Controller = new BrivatraC2Controller(enableFastCapture: true);

                LSADC_Configuration LSADC_Config = new LSADC_Configuration();
                // The status from Initialize is only printed; the script continues whatever it is.
                int result = objBrivatraC2Controller.Initialize("192.168.4.200", 0);
                Console.WriteLine(result);
                List<MeasurementChannel> plotDisplayChannels = new List<MeasurementChannel>();
                plotDisplayChannels.Add(MeasurementChannel.VBUS);
                plotDisplayChannels.Add(MeasurementChannel.CC1);
                objBrivatraC2Controller.StartCapture(
                    plotDisplayChannels,
                    sampleRate: 1000,
                    enableSPLMonitor: false,
                    enableUsbPd: true,
                    enablecheckcapsmarker: true,
                    busvoltage: 1,
                    port: ControllerPort.PortA,
                    enableBistRxMonitor: false); //Controller  Commands( VI., dircet C2APIs)
                // Capture is already running before the detach and mode change, so those steps
                // also appear in the trace.
                objBrivatraC2Controller.WaitFor(5000);

                //EMULATION Commands
                objBrivatraC2Controller.Detach(ControllerPort.PortA);
                objBrivatraC2Controller.WaitFor(2000);
                objBrivatraC2Controller.UseTypeCCable();
                objBrivatraC2Controller.SetControllerMode(ControllerMode.Source);
                objBrivatraC2Controller.WaitFor(1000);
                // The report folder is created here; its path is read back after detach for the
                // HTML export.
                objBrivatraC2Controller.CreateReportFolder();

                // EPR mode is switched on while detached, before the message is configured and the
                // port is attached.
                objBrivatraC2Controller.SetEPRMode(true); // C2 Command for setting eprmode

                // EXTENDED MESSAGE REsponse
                SinkCapabilitiesExtendedMessages sinkCapsEPR = new SinkCapabilitiesExtendedMessages();
                // Loadstepconfiguration
                sinkCapsEPR.LoadStepConfiguration(
                type: 0
                );


                // Sinkloadcharateristicsconfiguration

                sinkCapsEPR.SinkLoadCharacteristicsCongiguration(
                         PercentageOfIOperation: 0,
                         OverloadPeriod: 0,
                         TargsentOverloadPeriod: 0,
                         hasShortCircuitcharastericis: false
                );

                sinkCapsEPR.ComplianceConfiguration_Sink(
                      SupportEPR: false,
                      SupportGiveSinkCap: false,
                      SupportGetSourceCap: false
                );

                // sink mode configuration
                sinkCapsEPR.SinkModeConfiguration(
                       MinOperationPower: false,
                       WswapPower: false,
                       StaticVconn: false,
                       IdentityMaintenence: false,
                       DiscoveryAbility: false
                       );
                // Sink capabilities extended


                sinkCapsEPR.AddSinkCaps(
                    0,
                    0,
                    0,
                    1,
                    1,
                    1,
                    1,
                    0,
                    1,
                    0,
                    0,
                    140,
                    140,
                    140
                    );

                // result1 holds the encoded extended payload; it is set as the message payload
                // below.
                byte[] result1 = sinkCapsEPR.GetArrayByteData();



                //Message simulation (Expected)
                objBrivatraC2Controller.SetMessagePayload(result1);
                // data is null here, so the only payload this script provides is the one passed to
                // SetMessagePayload just before.
                objBrivatraC2Controller.GroupMessageAdd(
                       MsgType.SinkCapsExtended,
                       SpecRevision.Rev20,
                       SOP_TYPE.SOP,
                       isPRLRetryEnable: true,
                       delayInMs: 500,
                       data: null
                       );
                objBrivatraC2Controller.WaitFor(2000);
                // The message is queued while detached; Attach then starts the session, and 5000
                // ms pass before the console note.
                objBrivatraC2Controller.Attach(port);
                objBrivatraC2Controller.WaitFor(5000);
                Console.WriteLine("EPR SinkCapExt Sent");
                objBrivatraC2Controller.WaitFor(1000);
                Console.WriteLine("Enter");
                // Detach comes before GetMessages, so the list covers the full session.
                objBrivatraC2Controller.Detach(ControllerPort.PortA);
                List<PDMessage> PDLogs = objBrivatraC2Controller.GetMessages(ControllerPort.PortA, true);
                string imagesaveloc = objBrivatraC2Controller.GetReportFolderPath();
                objBrivatraC2Controller.SaveTestPDPacketInCSV(PDLogs, "EPR_SinkCapExt_Testing");
                objBrivatraC2Controller.SaveHTMLForPDPackets(imagesaveloc, "EPR_SinkCapExt_Testing");
                objBrivatraC2Controller.WaitFor(5000);
                // Capture is stopped before the trace is saved under the same test name used for
                // the CSV and HTML.
                objBrivatraC2Controller.StopCapture(5000);
                Console.WriteLine("Capture stopped");
                objBrivatraC2Controller.SaveTraceFile("EPR_SinkCapExt_Testing");
                Console.WriteLine("Trace Saved");

            }
            catch (Exception e)
            {

                Console.WriteLine(e.ToString());
            }
        }

    }
}
