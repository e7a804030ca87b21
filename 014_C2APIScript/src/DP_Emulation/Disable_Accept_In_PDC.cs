/*
 * Connects to the tester and, on success, puts Port0 in source controller mode and sets which
 * messages the tester disables, then attaches the port. The steps run in a fixed order: connect,
 * detach, set mode, wait, configure disabled messages, attach. An exception at any step ends the
 * run, and its text is shown in a message box.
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
    public class Disable_Accept_In_PDC
    {
        
         public void RunScript(bool enStreamer = true,
                 ControllerPort port = ControllerPort.Port0)
         {
            try
            {
           
            //create the object of BrivatraC2Controller
            BrivatraC2Controller controller = new BrivatraC2Controller();

            //Network Configurations
            //Setting a static IP:
            int returnVal = controller.Initialize("192.168.5.94"//IP Address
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
                // Any result other than zero is treated as no connection, and the method returns
                // before touching the port.
                return;
            }
               
                
                controller.UseTesterCable(null, ControllerPort.Port0);
                controller.Detach(ControllerPort.Port0);
                controller.SetControllerMode(ControllerMode.SourceController, ControllerPort.Port0);
                // A pause of 500 comes between the mode change and the message settings.
                controller.WaitFor(500);
                // The disabled-message setting is applied while the port is still detached, so it
                // is in place when Attach runs.
                controller.ConfigureTesterDisableMessages(TesterDisableMessages.DisableReject, false, true, ControllerPort.Port0);
                controller.Attach(ControllerPort.Port0);
                
                
                
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
    }
}
