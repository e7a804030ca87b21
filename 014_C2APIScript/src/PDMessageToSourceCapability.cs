/*
 * Connects to the tester, captures VBUS, VA and IA with USB PD decoding, and attaches the emulator
 * as a sink on port A for seven seconds so that the far end can advertise its capabilities. It
 * then reads all captured PD messages, prints each message name, and converts each Source
 * Capabilities message into a SourceCapability object to report its PDO count. Detach and
 * StopCapture end the run. If anything throws, the catch tries StopCapture once more so that the
 * capture does not stay running.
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
    class PDMessageToSourceCapability
    {
        public void RunScript()
        {
            // Declared outside the try so the catch can reach it to stop the capture; it stays
            // null if the constructor throws, which the catch checks before using it.
            BrivatraC2Controller objBrivatraC2Controller = null;
            try
            {
                objBrivatraC2Controller = new BrivatraC2Controller(enableFastCapture: true);
                objBrivatraC2Controller.Initialize("192.168.255.1");
                List<MeasurementChannel> plotDisplayChannels = new List<MeasurementChannel>();
                plotDisplayChannels.Add(MeasurementChannel.VBUS);
                plotDisplayChannels.Add(MeasurementChannel.VA);
                plotDisplayChannels.Add(MeasurementChannel.IA);
                objBrivatraC2Controller.StartCapture(
                    plotDisplayChannels,
                    sampleRate: 1000,
                    enableSPLMonitor: false,
                    enableUsbPd: true,
                    enablecheckcapsmarker: true,
                    busvoltage: 1,
                    port: ControllerPort.PortA,
                    enableBistRxMonitor: false); //Controller  Commands( VI., dircet C2APIs)

                objBrivatraC2Controller.UseTypeCCable();
                objBrivatraC2Controller.Detach(ControllerPort.PortA);
                objBrivatraC2Controller.SetControllerMode(ControllerMode.Sink,ControllerPort.PortA);
                objBrivatraC2Controller.WaitFor(1000);
                objBrivatraC2Controller.Attach(ControllerPort.PortA);
                objBrivatraC2Controller.WaitFor(7000);
                // Every captured message is read: PDMessage has no flag of initial messages to leave out.
                List<PDMessage> messages = objBrivatraC2Controller.GetMessages(port: ControllerPort.PortA);
                if (messages.Count > 0) //Getting source cap message 
                {
                    SourceCapability sourceCapability = null;
                    // With several Source Capabilities messages, each one overwrites
                    // sourceCapability, so after the loop it holds the result of the last one; if
                    // that conversion returns null, the summary below takes the not-found branch
                    // even when earlier messages converted.
                    for (int msgIndex = 0; msgIndex < messages.Count; msgIndex++)
                    {
                        Console.WriteLine("Message Name :" + messages[msgIndex].GetMessageName());
                        if (messages[msgIndex].msgType == MsgType.SourceCapabilities)
                        {
                            sourceCapability = objBrivatraC2Controller.GetSourceCapabilityFromPDMessageObject(messages[msgIndex], ControllerPort.PortA);

                            if (sourceCapability != null)
                            {
                                Console.WriteLine("Source PDO Count :" + sourceCapability.GetPDOCount());
                            }
                        }
                    }
                    if (sourceCapability != null)
                    {
                        // This second count reads the PDO collection directly, after the loop, for
                        // the last kept capability.
                        Console.WriteLine("Source PDO Count :" + (sourceCapability.PDO.Count.ToString()));
                    }
                    else
                    {
                        Console.WriteLine("Source_Cap message not found");
                    }
                }
                else
                {
                    Console.WriteLine("PD Messages not found");
                }



                objBrivatraC2Controller.Detach(ControllerPort.PortA);
                objBrivatraC2Controller.WaitFor(4000);
                objBrivatraC2Controller.StopCapture(5000);
                // ReadKey holds the console open until a key is pressed; the exception path does
                // not reach it.
                Console.ReadKey();

            }
            catch (Exception ex)
            {
                Console.WriteLine("Script failed: " + ex.Message);
                if (objBrivatraC2Controller != null)
                {
                    // The nested try makes a failure while stopping get printed instead of being
                    // thrown out of RunScript.
                    try
                    {
                        objBrivatraC2Controller.StopCapture(5000);
                    }
                    catch (Exception stopEx)
                    {
                        Console.WriteLine("StopCapture failed: " + stopEx.Message);
                    }
                }
            }
        }
    }
}
