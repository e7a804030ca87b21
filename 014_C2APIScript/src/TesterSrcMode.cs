/*
 * Runs the tester as a source on the chosen port, offers one fixed supply and attaches. It then
 * prints the device's sink capabilities and live VBUS readings, and reports whether a PS_RDY
 * message appears after a Hard Reset. The sequence runs only when GetConnectionStatus returns 0
 * after Initialize; otherwise one failure line is printed. Pauses use both the Timer busy-wait and
 * Thread.Sleep, and exceptions are shown in a message box.
 */
using AppFrameWork;
using IxneRio;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace C2APIScript
{
    public class TesterSrcMode
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT1)
        {
            try
            {
                BrivatraC2Controller m_brivatraController = new IxneRio.BrivatraC2Controller(true);
                int ret = m_brivatraController.Initialize("192.168.255.1", 0, true);
                if (m_brivatraController.GetConnectionStatus() == 0)
                {
                    // Every call in this branch that takes a port receives the port parameter, so
                    // passing PORT2 moves the whole sequence to that port.
                    m_brivatraController.UseTesterCable(null, port, EmulateCableOn.CHARGINGPORT);
                    m_brivatraController.Detach(port);
                    SourceCapability sourceCap = new SourceCapability(false);
                    Console.WriteLine("Setting Tester Source Capability (5V, 3A)");
                    // The console line above labels this supply as 5V, 3A.
                    sourceCap.AddFixedSupply(100, 300);
                    
                    // The capability is set while detached and before the mode change, so it is
                    // already in place when the attach below begins.
                    m_brivatraController.SetSourceCapability(sourceCap, port);
                    Console.WriteLine("Setting Tester to Source Mode");
                    m_brivatraController.SetControllerMode( ControllerMode.SRC, port);
                    Console.WriteLine("Setting Tester Channels");
                    List<MeasurementChannel> measurementChannelList = new List<MeasurementChannel>();
                    
                    measurementChannelList.Add(MeasurementChannel.VBUS);
                    measurementChannelList.Add(MeasurementChannel.IBUS);
                    measurementChannelList.Add(MeasurementChannel.VCONN);
                    measurementChannelList.Add(MeasurementChannel.ICONN);
                    // enStreamer adds a one second busy-wait before attaching and also controls
                    // the StopCapture call at the end.
                    if (enStreamer)
                    {
                        Timer(1000);
                    }
                    Console.WriteLine("Tester trying to establish PD Contract negotiation");
                    m_brivatraController.Attach(port);
                    // The completion line below prints after this fixed three second wait alone.
                    Timer(3000);
                    Console.WriteLine("PD Contract negotiation completed");
                    
                    SinkCapability dutSinkCap = m_brivatraController.GetDutSinkCapability(port);
                    Console.WriteLine("DUT Sink Capability:");
                    Console.WriteLine("Header:");
                    // Header is a set of string key/value pairs; each PDO entry is another such
                    // set, printed one level deeper under its zero-based index, for example
                    // "PDO:0" followed by its pairs.
                    foreach (KeyValuePair<string, string> kv in dutSinkCap.Header)
                    {
                        Console.WriteLine("\t" + kv.Key + " :: " + kv.Value);
                    }
                    for (int i = 0; i < dutSinkCap.PDO.Count; i++)
                    {
                        Console.WriteLine("\tPDO:" + (i).ToString());
                        foreach (KeyValuePair<string, string> vkp1 in dutSinkCap.PDO[i])
                        {
                            Console.WriteLine("\t\t" + vkp1.Key + " :: " + vkp1.Value);
                        }
                    }
                    
                    Thread.Sleep(3000);
                    double pdIBus = m_brivatraController.GetPresentMeasurementValue(MeasurementChannel.IBUS);
                    Console.WriteLine("VBUS Current = " + pdIBus);
                    double pdVBus = m_brivatraController.GetPresentMeasurementValue(MeasurementChannel.VBUS);
                    Console.WriteLine("VBUS Voltage = " + pdVBus);
                    Thread.Sleep(2000);
                    // The port's message log is cleared just before the Hard Reset is sent and
                    // read back two seconds after it.
                    m_brivatraController.ClearPDMessages(port, 0);
                    Console.WriteLine("Tester initiated Hard Reset message");
                    m_brivatraController.SendControlMessage(MsgType.HardReset, port);
                    Thread.Sleep(2000);
                    
                    List<PDMessage> logs = m_brivatraController.GetMessages(port, true);
                    bool isPS_RDYfound = false;
                    // Every message type is printed; isPS_RDYfound becomes true if any message is
                    // PS_RDY, and a second PS_RDY just sets it again.
                    foreach (PDMessage msg in logs)
                    {
                        Console.WriteLine("Msg :" + msg.msgType.DeclaredName());
                        if (msg.msgType == MsgType.PS_RDY)
                        {
                            Console.WriteLine("Found PS Ready");
                            isPS_RDYfound = true;
                        }
                    }
                    if (!isPS_RDYfound)
                    {
                        Console.WriteLine("PS Ready not found");
                    }
                    pdVBus = 0;
                    // This runs only when the source capability holds more than one PDO. pdVBus
                    // first receives the parsed CURR field of the second PDO, or 0 if parsing
                    // fails, and is then replaced by the VBUS reading.
                    if (sourceCap.PDO.Count > 1)
                    {
                        double.TryParse(sourceCap.PDO[1][PDOEnum.CURR.DeclaredName()], out pdVBus);
                        pdIBus = m_brivatraController.GetPresentMeasurementValue(MeasurementChannel.IBUS);
                        Console.WriteLine("VBUS Current = " + pdIBus);
                        pdVBus = m_brivatraController.GetPresentMeasurementValue(MeasurementChannel.VBUS);
                        Console.WriteLine("VBUS Voltage = " + pdVBus);
                    }

                    if (enStreamer)
                    {
                        m_brivatraController.StopCapture(5000);
                    }

                }
                else
                {
                    // Reached when GetConnectionStatus returns anything other than 0.
                    Console.WriteLine("PD Contract failed");
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }//End of Catch
        }//End of Run_Script

        /// <summary>
        /// Busy-waits until DateTime.Now passes a target Delay milliseconds ahead; for example,
        /// Timer(3000) spins for just over three seconds.
        /// </summary>
        static void Timer(int Delay)
        {
            // Wait for requested time period
            DateTime now = DateTime.Now;

            DateTime target = now.AddMilliseconds(Delay);

            while (true)
            {
                if (DateTime.Now > target)
                {
                    break;
                }
            }
        }
    }//End of Class
}//End of Namespace
