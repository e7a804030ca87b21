/*
 * Drives a tester controller on PORT1 as a power sink through five rounds paced by the operator.
 * After connecting and starting a capture, it switches the controller to sink mode, registers four
 * fixed-supply sink capabilities as a group setting and applies the test-case message
 * configuration. Each round reads an object position and two currents from the console, packs them
 * into a request payload, adds it as a grouped message, reapplies the configuration, attaches and
 * then applies a load value entered by the operator. Any exception ends the run and is written to
 * the host's debug logger.
 */
using AppFrameWork;
using NorveVo;
using System;
using System.Collections.Generic;
using BeltaRex;
using SelvaDex;
using IxneRio;
using System.Reflection;

namespace C2APIScript
{
    class TBT_Power_TestCase
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT1)
        {
            try
            {
                BrivatraC2Controller m_brivatraController = new IxneRio.BrivatraC2Controller(true);
                int ret = m_brivatraController.Initialize("192.168.255.1", 0, true);
                List<MeasurementChannel> lstMC = new List<MeasurementChannel>();
                lstMC.Add(MeasurementChannel.VBUS);
                lstMC.Add(MeasurementChannel.IBUS);
                m_brivatraController.StartCapture(null, 1000, false, true, true, 1, ControllerPort.PORT1, false);
                m_brivatraController.WaitFor(2000);
                
                m_brivatraController.WaitFor(3000);
                m_brivatraController.UseTesterCable(null, ControllerPort.PORT1, EmulateCableOn.CHARGINGPORT);
                m_brivatraController.Detach(ControllerPort.PORT1);
                m_brivatraController.WaitFor(2000);
                m_brivatraController.SetControllerMode( ControllerMode.SNK, ControllerPort.PORT1);
                m_brivatraController.WaitFor(1000);
                SinkCapability sinkCap = new SinkCapability();
                sinkCap.AddFixedSupply(100, 300, 0, false, false, false, false, false);
                sinkCap.AddFixedSupply(180, 300, 0, false, false, false, false, false);
                sinkCap.AddFixedSupply(300, 300, 0, false, false, false, false, false);
                sinkCap.AddFixedSupply(400, 500, 0, false, false, false, false, false);
                // The sink capability and the later Attach use the port parameter, while the
                // capture, cable, detach, mode and eload calls are fixed to PORT1.
                m_brivatraController.SetGroupSinkCapability(sinkCap, port, SOP_TYPE.SOP);
                m_brivatraController.GroupMessageConfigure(FwMsgCfgType.TEST_CASE_CFG);

                // i runs from 1 through 5, giving five rounds, and each round adds another grouped
                // message and attaches again without detaching in between.
                for (int i = 1; i < 6; i++)
                {
                    Console.WriteLine("Enter objectposition");
                    // Convert.ToUInt32 turns a null line (end of input) into 0, but it throws on
                    // text that is not a whole number in the uint range, which jumps to the catch
                    // and skips all remaining rounds.
                    uint objectposition = Convert.ToUInt32(Console.ReadLine());
                    Console.WriteLine("Enter Maxcurrent");
                    uint MaxCurrent = Convert.ToUInt32(Console.ReadLine());
                    Console.WriteLine("Enter operating current");
                    uint operatingCurrent = Convert.ToUInt32(Console.ReadLine());
                    RequestMessage requestMessage = new RequestMessage(false);
                    // Both currents are divided by ten in integer arithmetic, so an entry of 255
                    // becomes 25 and the remainder is lost.
                    requestMessage.AddFixedVariableRequestDataObj(MaxCurrent / 10, operatingCurrent / 10, objectposition, false, false, false, false, false, false);
                    var payload = requestMessage.GetRawData_InBytes();
                    // GroupMessageAdd takes no payload argument, and the payload is set on the
                    // controller immediately before it.
                    m_brivatraController.SetMessagePayload(payload);
                    m_brivatraController.GroupMessageAdd(MsgType.REQ, SpecRevision.REV_3_0, SOP_TYPE.SOP, false, 500, null);
                    Console.WriteLine("Enter AfterPDc");
                    // The entered text is discarded; this only holds the round until Enter is
                    // pressed.
                    Console.ReadLine();
                    m_brivatraController.GroupMessageConfigure(FwMsgCfgType.TEST_CASE_CFG);
                    m_brivatraController.WaitFor(2000);
                    m_brivatraController.Attach(port);
                    m_brivatraController.WaitFor(50000);
                    m_brivatraController.WaitFor(100);
                    Console.WriteLine("Enter Eload");
                    double eload = Convert.ToDouble(Console.ReadLine());
                    m_brivatraController.ConfigureEload(eload, EloadChannel.VBUS, SwitchState.ON, 0, ControllerPort.PORT1);
                    m_brivatraController.WaitFor(2000);

                }

                Console.WriteLine("Enter key");
                Console.ReadLine();
                Console.WriteLine("Enter Detach");
                Console.ReadLine();
                m_brivatraController.Detach(ControllerPort.PORT1);
                m_brivatraController.StopCapture(5000);
            }

            catch (Exception ex)
            {
                // The method name is prefixed to the full exception text with no separator between
                // them.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AutoCol, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
            }

        }

    }
}
