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
    public class DP_Spec_Revision
    {
        
         /// <summary>
         /// The enStreamer and port parameters are never read; every call below targets Port0
         /// directly.
         /// </summary>
         public void RunScript(bool enStreamer = true,
                 ControllerPort port = ControllerPort.Port0)
         {
            try
            {
           
            //create the object of BrivatraC2Controller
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
                return;
            }

                //NOTE: Controller device detach/reconfigure/attach - Please make sure this is add first thing in new script
                controller.UseTesterCable(null, ControllerPort.Port0);
                // Detach comes first so the cable emulation, configuration and spec revision all
                // take effect before the next attach.
                controller.Detach(ControllerPort.Port0);    //Port0/Port1

                // Setting the Controller Configurations
                controller.ConfigCableEmulation(false, false);
                // Cable emulation is turned off before the configuration is chosen, so this
                // configuration runs without an emulated cable.
                controller.SetControllerConfiguration(ControllerConfigEnum.NonPDTesterSource, ControllerPort.Port0);
                controller.SetPdSpecificationRevision(SpecRevision.Rev30, ControllerPort.Port0);
                // Gives the tester 500 ms to settle the new configuration and revision before the
                // port is attached.
                controller.WaitFor(500);
    
		//To attach back
                controller.Attach(ControllerPort.Port0);
                
                
                
            }
            catch (System.Exception ex)
            {
                // Any exception from the controller calls is shown in a message box, and the port
                // may be left detached.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
    }
}
