using System;
using IxneRio;
using SelvaDex;
using BeltaRex;
using System.Windows.Forms;
using C2APIScript;

namespace C2APIScript.DP_Emulation
{
    /// <summary>
    /// this class is used to construct a runscript for PD30-spec-6.2.1.1-Sink-Disable-Goodcrc
    /// Purpose of this test: Test STLt-Disable GoodCRC test
    /// </summary>

    public class UUT_Sink_Disable_GoodCRC
    {
        /// <summary>
        /// constructor
        /// </summary>
        public UUT_Sink_Disable_GoodCRC ()
	    {}

       /// <summary>
        /// this function is used to run scripts
        /// </summary>
        public void RunScript(bool enStreamer = true,
                ControllerPort port = ControllerPort.Port0)
        {
            // The enStreamer and port parameters are never read; every call below targets Port0
            // directly.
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
                return;
            }
                
                controller.UseTesterCable(null, ControllerPort.Port0);
                controller.Detach(ControllerPort.Port0);
        		// The tester is first put into the non-PD source configuration and given 500 ms,
        		// then switched to the GoodCRC-suppressing sink configuration, all while detached.
        		controller.SetControllerConfiguration(ControllerConfigEnum.NonPDTesterSource, ControllerPort.Port0);
                controller.WaitFor(500);
                controller.SetControllerConfiguration(ControllerConfigEnum.PDTesterSink_DisableGoodCRC, ControllerPort.Port0);
                // Attaching last means the device under test sees the GoodCRC-suppressing
                // configuration from its first connection.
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
