/*
 * Connects to the tester and, when connected, sets Port0 up as a non-PD tester source and replaces
 * one message with Accept before attaching again. The sequence is fixed: connect, detach,
 * configure, wait, replace message, attach. An exception from any step is caught and shown in a
 * message box.
 */
using SelvaDex;
using IxneRio;
using BeltaRex;
using System;
using System.Windows.Forms;
using C2APIScript;

namespace C2APIScript.DP_Emulation
{
    /// <summary>
    /// this class is used to construct a runscript for DP
    /// </summary>
    internal class VCONNSwap_NoResponse
    {
        public void RunScript(bool enStreamer = true,
                 ControllerPort port = ControllerPort.Port0)
        {
            try
            {
                BrivatraC2Controller controller = new BrivatraC2Controller();

                //Network Configurations
                //Setting a static IP:
                int returnVal = controller.Initialize("192.168.5.73"//IP Address
                                           , 0//Subnetmask
                                           , true//True - Static IP false- dynamic
                                           );



                //validate network connection
                if (returnVal == 0)
                {
                    Console.WriteLine("Tester is connected");
                }
                else
                {
                    Console.Write("Tester is not connected, Please check Ethernet connection");
                    // Nonzero from Initialize counts as not connected, and the method returns
                    // without touching the port.
                    return;
                }
                
                controller.UseTesterCable(null, ControllerPort.Port0);
                controller.Detach(ControllerPort.Port0);
                controller.SetControllerConfiguration(ControllerConfigEnum.NonPDTesterSource, ControllerPort.Port0);
                controller.WaitFor(500);
                // Swap_Cable is matched as a custom message while Accept is matched by message
                // type, per the two Type_of_Msg arguments; the port is still detached here.
                controller.ConfigReplaceMessage(false, MsgType.Swap_Cable, MsgType.Accept,Type_of_Msg.ByCustomMsg, Type_of_Msg.ByMsgType);
                controller.Attach(ControllerPort.Port0);

                
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
