/*
 * Runs an automated EPR test with the tester as sink. It starts a Vbus and Ibus capture, detaches,
 * sets sink mode with EPR enabled and configured to enter EPR on attach, attaches, and then
 * searches the captured messages for an EPR source capabilities message. For each PDO in that
 * message it builds a request matching the supply type and, from the second PDO on, sends it as an
 * EPR request. Afterwards it detaches, reads the messages again, writes CSV and HTML reports,
 * stops capture and saves the trace. Any exception is printed and ends the run without detaching
 * or stopping capture.
 */
using System;
using System.Collections.Generic;
using IxneRio;
using System.Diagnostics;
using NorveVo;
using System.Windows.Forms;
using SelvaDex;
using AppFrameWork;
using SysLib = System.IO.Ports;

using BeltaRex;

namespace C2APIScript
{
    class EPR_SourceDUT_Testing
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.local)
        {

            try
            {
                BrivatraC2Controller controller = new BrivatraC2Controller(true);

                int port_value = controller.Initialize("192.168.255.1", 0, true);

                // Prints the value that Initialize returns.
                Console.WriteLine(port_value);

                //list of analog signals
                List<MeasurementChannel> lLoc = new List<MeasurementChannel>();
                lLoc.Add(MeasurementChannel.Vbus);
                lLoc.Add(MeasurementChannel.Ibus);

                //Start Capture
                controller.StartCapture(lLoc, 1000, false, true, true, 1, ControllerPort.local);

                // Fixed 5000 ms wait before detaching; the waits that follow pace each setup step.
                controller.WaitFor(5000);

                controller.Detach(ControllerPort.local);

                controller.WaitFor(2000);

                controller.UseTesterCable();

                controller.SetControllerMode(ControllerMode.Sink);

                controller.WaitFor(1000);

                // The folder created here is the one whose path GetReportFolderPath reads back
                // before the reports are saved.
                controller.CreateReportFolder();

                controller.SetTesterUnChkExdMsgSupport(0, false, true);

                //SetEPRMode
                controller.SetEPRMode(true, ControllerPort.local);

                //Verify
                controller.SetEPRActionConfiguration(EPRConfig.enterEPRToPlugIn);

                //Attach
                controller.Attach(port);

                // Gives the far side five seconds after attach to exchange messages before they
                // are read.
                controller.WaitFor(5000);

                List<PDMessage> packets = controller.GetMessages(ControllerPort.local, true);

                // If no EPR source capabilities message with at least 8 PDOs is found, the loop
                // below iterates this default object.
                PDMessage source_packet = new PDMessage();

                // Every packet is scanned, and the last EPRSrcCap with 8 or more PDOs is kept, so
                // a later match replaces an earlier one.
                for (int i=0;i<packets.Count;i++)
                {
                    if (packets[i].msgType == MsgType.EPRSrcCap && packets[i].PdoList.Count >= 8)
                    {
                        source_packet = packets[i];
                    }
                }

                for (int i=0;i<source_packet.PdoList.Count;i++)
                {
                    PDOElement MajorType1 = source_packet.PdoList[i].GetPDOElement(PDOEnum.SupplyType);
                    PDOElement fixedvoltage = source_packet.PdoList[i].GetPDOElement(PDOEnum.FixedVoltage);
                    PDOElement maxfixedvoltage = source_packet.PdoList[i].GetPDOElement(PDOEnum.FixedVoltage);
                    PDOElement Pwrtype = source_packet.PdoList[i].GetPDOElement(PDOEnum.PPSType);

                    // The one-based object position is the list index plus one.
                    uint positionnum1 = (uint)(i + 1);

                    // The supply type decides which request-data call builds the request. A type
                    // that matches no branch adds nothing and goes on to the wait and send step.
                    PowerSupplyType majortyp = UsbPDHelper.GetSupplyType(MajorType1.ParamValue);


                    // A new request object is built for each PDO.
                    RequestMessage Request_Message = new RequestMessage(true);
                    //Fixed Supply
                    if (majortyp == PowerSupplyType.FixedSupply)
                    {

                        //choose pdo only above  5V  for EPR request message 
                        if (fixedvoltage.DecValue > 5)
                        {

                            Request_Message.AddFixedVariableRequestDataObj(maxfixedvoltage.ParamValue, fixedvoltage.ParamValue, positionnum1, false);

                        }
                        else
                        {
                            //not requesting for pdo below 5V
                            continue;
                        }

                    }
                    //Battery Supply
                    else if (majortyp == PowerSupplyType.BatterySupply)
                    {
                        PDOElement MinVol1 = source_packet.PdoList[i].GetPDOElement(PDOEnum.MinVoltage);
                        PDOElement MaxPower1 = source_packet.PdoList[i].GetPDOElement(PDOEnum.MaxPower);

                        Request_Message.AddBatteryRequestDataObj(MinVol1.ParamValue, MaxPower1.ParamValue, positionnum1, false);


                    }
                    //Variable Supply
                    else if (majortyp == PowerSupplyType.VariableSupply)
                    {

                        Request_Message.AddFixedVariableRequestDataObj(maxfixedvoltage.ParamValue, maxfixedvoltage.ParamValue, positionnum1, false);
                    }
                    //PPS Supply
                    else if (majortyp == PowerSupplyType.PPS && Pwrtype.DecValue == 0)
                    {
                        PDOElement pdomaxcurrentpps = source_packet.PdoList[i].GetPDOElement(PDOEnum.MaxCurrentPPS);

                        // Current goes first in 50 mA units, then voltage in 20 mV units. For
                        // example, 3.0 A becomes 3000 / 50 = 60 and 11 V becomes 11000 / 20 = 550.
                        Request_Message.AddProgramRequestDataObj(((uint)(pdomaxcurrentpps.DecValue * 1000)) / 50, ((uint)(source_packet.PdoList[i].GetPDOElement(PDOEnum.MaxVoltagePPS).DecValue * 1000)) / 20, positionnum1, false);

                    }
                    //AVS Supply
                    else if (majortyp == PowerSupplyType.PPS && Pwrtype.DecValue == 1)
                    {

                        PDOElement pdomaxcurrentpps = source_packet.PdoList[i].GetPDOElement(PDOEnum.MaxCurrentPPS);
                        PDOElement pdomaxcurrent = source_packet.PdoList[i].GetPDOElement(PDOEnum.MaxVoltagePPS); //AVSMaxPower

                        // max_volt is the MaxVoltagePPS field divided by the MaxCurrentPPS field,
                        // truncated to a whole number by the cast. For example, 140 / 5 gives 28,
                        // which becomes 28000 / 25 = 1120.
                        double max_volt = pdomaxcurrent.DecValue / pdomaxcurrentpps.DecValue;
                        uint nmaxvoltage = (uint)(max_volt);
                        // Current goes first in 50 mA units, then voltage in 25 mV units. For
                        // example, 5 A gives 5000 / 50 = 100, and 20 V gives 20000 / 25 = 800.
                        Request_Message.AddAVSRequestDataObj(((uint)(pdomaxcurrentpps.DecValue * 1000)) / 50, (nmaxvoltage * 1000) / 25, positionnum1, false);


                    }
                    // A one-second pause runs before each send step; fixed PDOs at or below 5 skip
                    // it.
                    controller.WaitFor(1000);
                    //Sending Request Message
                    if (i > 0)
                    {
                        Request_Message.m_ReqMsgPowerDataObject.Add(source_packet.PdoList[i].PdoRawData);
                        controller.SendEPRRequestMessage(Request_Message, ControllerPort.local ,false);
                    }
                    else
                    {
                        continue;
                    }

                }

                Console.WriteLine("EPR request Sent");

                controller.WaitFor(5000);

                // The list read after this detach, covering the sends, is the one saved to CSV.
                controller.Detach(ControllerPort.local);

                packets = controller.GetMessages(ControllerPort.local, true);

                controller.WaitFor(5000);

                //Generating Report     
                string reportpath = controller.GetReportFolderPath();

                controller.SaveTestPDPacketInCSV(packets, "EPR_SourceDUT_Testing");
                controller.SaveHTMLForPDPackets(reportpath, "EPR_SourceDUT_Testing");

                controller.WaitFor(5000);

                //stop capture
                controller.StopCapture();
                Console.WriteLine("Capture stopped");

                // The trace is saved after capture has stopped.
                controller.SaveTraceFile("EPR_SourceDUT_Testing");

                Console.WriteLine("Trace Saved");

            }
            catch (Exception e) 
            {
                // Prints the full exception. Nothing is detached or stopped on this path because
                // controller is scoped to the try.
                Console.WriteLine(e.ToString());
            }
            
        }


    }
}
