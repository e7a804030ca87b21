/*
 * Sets up port A as a sink with a stored request and three fixed sink capabilities, attaches, and
 * then answers the device's latest Source_Capabilities with a request built from its last PDO.
 * Nothing runs unless GetConnectionStatus returns 0. Both ports are detached and their loads set
 * with SwitchState.OFF first. After the sleeps, the captured messages are scanned for the newest
 * Source_Capabilities not sent by the tester. The last PDO's maximum voltage, maximum current and
 * supply type then pick a fixed or a programmable request.
 */
namespace C2APIScript
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;
    using IxneRio;
    using NorveVo;
    using SelvaDex;
    class TBTTest_CapsMismatch
    {
        public TBTTest_CapsMismatch()
        {
            
        }
        public void RunScript(ControllerPort port = ControllerPort.PORT_A)
        {
            try
            {
                BrivatraC2Controller C2TestHandler = new BrivatraC2Controller(true);
                int i = C2TestHandler.Initialize("192.168.255.1", 0, true);
                if (C2TestHandler.GetConnectionStatus() == 0)
                {
                    C2TestHandler.Detach(ControllerPort.PORT_A);
                    C2TestHandler.Detach(ControllerPort.PORT_B);

                    C2TestHandler.SetEloadCurrent(5, 0, SwitchState.OFF, EloadChannel.Default, ControllerPort.PORT_A);
                    C2TestHandler.SetEloadCurrent(5, 0, SwitchState.OFF, EloadChannel.Default, ControllerPort.PORT_B);

                    C2TestHandler.UseTesterCable(null, ControllerPort.PORT_A, EmulateCableOn.Tester);
                    
                    List<MeasurementChannel> captureChannel = new List<MeasurementChannel>();
                    captureChannel.Add(MeasurementChannel.VBUS);
                    captureChannel.Add(MeasurementChannel.CC1);
                    C2TestHandler.StartCapture(captureChannel, 1000, false, true, true, 1, ControllerPort.PORT_A);
                    
                    
                        C2TestHandler.Detach(ControllerPort.PORT_A);
                        C2TestHandler.SetControllerMode(ControllerMode.MODE_DRP, ControllerPort.PORT_A);

                   
                        RequestMessage RqM = new RequestMessage(false);
                        RqM.AddFixedVariableRequestDataObj(100, 10, 1u, false, false, false, true, false, false);

                        C2TestHandler.SetSinkRequestMessage(RqM, port);

                        SinkCapability SinkObject = new SinkCapability();
                        // Three fixed supplies are added in order, and both this capability and
                        // the request above are set before Attach.
                        SinkObject.AddFixedSupply(100, 300, 0, false, false, false, false, false);
                        SinkObject.AddFixedSupply(240, 300, 0, false, false, false, false, false);
                        SinkObject.AddFixedSupply(400, 500, 0, false, false, false, false, false);
                        C2TestHandler.SetSinkCapability(SinkObject, port);
                       
                        C2TestHandler.Attach(port);

                    
                    
                    // 1000 sleeps of 2 ms give at least 2 s; each Sleep can last longer than
                    // asked, so the total can be well above that.
                    for (int j1 = 0; j1 < 1000; j1++)
                    {
                        Thread.Sleep(2);
                    }

                    List<PDMessage> lstPDMessages = C2TestHandler.GetMessages(ControllerPort.PORT_A,true);
                    PDMessage pdMObj = null;
                    List<PDOData> lstPDO = null;
                    //Get the PD message from list for PD_DATA_Source_Capabilities
                    for (int j = lstPDMessages.Count - 1; j >= 0; j--)
                    {
                        //Only DUT message
                        if (lstPDMessages[j].IsTesterMsg == false)
                        {
                            // Scanning from the end means the most recent device
                            // Source_Capabilities is used, and break stops at the first match.
                            if (lstPDMessages[j].msgType == MsgType.PD_DATA_Source_Capabilities)
                            {
                                pdMObj = lstPDMessages[j];
                                break;
                            }
                        }
                    }

                    // pdMObj stays null when no device Source_Capabilities was captured; then no
                    // request is sent and the script goes straight to ReadKey.
                    if(pdMObj!=null)
                    {
                        //Get all the PDOData from PD datamessage
                        lstPDO = pdMObj.PdoList;

                        // Every lookup below reads the last PDO at index iPDOCount - 1. An empty
                        // PdoList makes that index -1, which throws and ends in the catch.
                        int iPDOCount = lstPDO.Count;
                        uint caseTypeLimi_Mv = 0;

                        PDOElement vSupplyElement = lstPDO[iPDOCount - 1].GetPDOElement(PDOEnum.MAX_VOLTAGE_mV,"");

                        PDOElement iSupplyElement = lstPDO[iPDOCount - 1].GetPDOElement(PDOEnum.MAX_CURRENT_mA,"");

                        PDOElement powerSupplyElement = lstPDO[iPDOCount - 1].GetPDOElement(PDOEnum.POWER_SUPPLY_TYPE,"");

                        // The supply type chooses the branch below: FIXED_SUPPLY sends a fixed
                        // request, AUGMENTED_PDO a programmable one, and any other type sends
                        // nothing.
                        PowerSupplyType powerSupplyType = (PowerSupplyType)powerSupplyElement.ParamValue;

                        // caseTypeLimi_Mv stays 0 when the current element is missing, so either
                        // request then carries zero in those fields.
                        if (iSupplyElement != null)
                        {
                            // A current element of 3 gives 3000 and is then divided by 50, giving
                            // 60, for a programmable request.
                            caseTypeLimi_Mv = (uint)(iSupplyElement.DecValue * 1000);
                        }
                        if(vSupplyElement!=null)
                        {
                            // Only a last-PDO voltage from 0 to 6 inclusive leads to a request; a
                            // value such as 9 or 20 sends nothing.
                            if (vSupplyElement.DecValue >= 0 && vSupplyElement.DecValue <= 6)
                            {
                                // For example 5 becomes 5000, sent as 250 for a programmable
                                // request.
                                uint u = (uint)(vSupplyElement.DecValue * 1000);
                                RequestMessage Req = new RequestMessage(false);
                                if(powerSupplyType==PowerSupplyType.FIXED_SUPPLY)
                                {
                                    // Both amounts are caseTypeLimi_Mv / 10, so 3000 gives 300 for
                                    // each. iPDOCount, the number of PDOs, goes where the initial
                                    // request used 1u.
                                    Req.AddFixedVariableRequestDataObj(caseTypeLimi_Mv / 10, caseTypeLimi_Mv / 10, (uint)iPDOCount, false, false, false, false, false, false);
                                    C2TestHandler.SendPdoRequestMessage(Req, ControllerPort.PORT_A);
                                }
                                else if(powerSupplyType ==  PowerSupplyType.AUGMENTED_PDO)
                                {
                                    // Integer division truncates: 1.57 becomes 1570 and 1570 / 50
                                    // gives 31, the same as 1.55 gives.
                                    Req.AddProgramRequestDataObj(caseTypeLimi_Mv / 50, u / 20, (uint)iPDOCount, false, false, false, false, false );
                                    C2TestHandler.SendPdoRequestMessage(Req, ControllerPort.PORT_A);
                                }                               
                            }
                        }
                    }
                   
                    
                    Console.ReadKey();
                    

                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }


        /// <summary>
        /// Polls the clock in a tight loop until the time of day passes the start plus Delay
        /// milliseconds, keeping a CPU core busy for the whole delay.
        /// </summary>
        static void Timer(int Delay)
        {
            TimeSpan tm1 = DateTime.Now.TimeOfDay;
            TimeSpan tm2 = tm1.Add(new TimeSpan(0, 0, 0, 0, Delay));
            while (true)
            {
                if (DateTime.Now.TimeOfDay > tm2)
                    break;
            }
        }
    }
}
