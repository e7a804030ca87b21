/*
 * Provides an interactive console menu that sends BIST shared-test entry or exit requests from a
 * controller in sink mode. Setup connects, starts a PD_TRAFFIC/CC1 capture and selects the tester
 * cable on PORT_A, then detaches, sets sink mode and attaches the chosen port, in that order. Each
 * menu choice goes through SetAPI, which makes the call and then pauses 2 s. Once the user
 * declines to continue, PORT_A is detached and capture is stopped. Any exception ends the method
 * silently.
 */
using SelvaDex;
using IxneRio;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using USB_PDModule;
using NorveVo;
namespace C2APIScript
{
    public class BIST_Message_Test
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT_A)
        {
            try
            {
                string ipAddress = "192.168.255.1";

                BrivatraC2Controller objController = new BrivatraC2Controller(true);
                Console.WriteLine("Initialize IP address");
                objController.Initialize(ipAddress, 0, true);                

                List<MeasurementChannel> listC2Ch = new List<MeasurementChannel>();
                listC2Ch.Add(MeasurementChannel.PD_TRAFFIC);
                listC2Ch.Add(MeasurementChannel.CC1);
                Console.WriteLine("Show plot and Start capture");
                // Capture and cable selection always target PORT_A, while the detach, mode and
                // attach below use the port argument.
                objController.StartCapture(listC2Ch, 1000, false, true, true, 1, ControllerPort.PORT_A);
                
                objController.UseTesterCable(null, ControllerPort.PORT_A, EmulateCableOn.TestBoard_SICA);

                bool bContinue = true;

                Console.WriteLine("Initial Detach");
                objController.Detach(port);

                Console.WriteLine("Set controller mode as Sink");
                objController.SetControllerMode(ControllerMode.Sink, port);

                Console.WriteLine("Attach");
                objController.Attach(port);               

                while (bContinue)
                {
                    Console.WriteLine("1.BIST_Shared_Test_Entry 2.BIST_Shared_Test_Exit");
                    Console.WriteLine("Choose option:");

                    int ioption = 0;
                    string option = Console.ReadLine();
                    // Input that does not parse leaves ioption at 0 and falls through to the
                    // invalid-option message.
                    int.TryParse(option, out ioption);
                    if (ioption == 1)
                    {
                        #region BIST Tests

                        SetAPI(BIST_TYPE.BIST_Shared_Test_Entry, SelvaDex.SOP_TYPE.SOP, objController);

                        #endregion
                    }
                    else if (ioption == 2)
                    {
                        #region BIST Tests

                        SetAPI(BIST_TYPE.BIST_Shared_Test_Exit, SelvaDex.SOP_TYPE.SOP, objController);

                        #endregion                        
                    }
                    else
                        Console.WriteLine("Invalid option choosed");


                    Console.WriteLine("Do you want continue? Y/N:");
                    string strChoice = Console.ReadLine();
                    // Only Y or y continues; any other answer, including an empty line, ends the
                    // loop. A closed input stream makes ReadLine return null and ToUpper throw,
                    // and the outer catch swallows that.
                    strChoice = strChoice.ToUpper();
                    if (strChoice != "Y")
                    {
                        bContinue = false;
                    }
                }

                Console.WriteLine("End Detach");
                // The final detach is on PORT_A regardless of the port argument.
                objController.Detach(ControllerPort.PORT_A);
                System.Threading.Thread.Sleep(1000);


                Console.WriteLine("Stop capture");
                objController.StopCapture(5000);
                Console.ReadKey();
            }
            catch(Exception)
            { }
        }
        /// <summary>
        /// Entry and exit each call their own controller method, passing the same BIST type
        /// through. Any other type makes no call, but the 2 s pause still runs.
        /// </summary>
        void SetAPI(BIST_TYPE bistType, SelvaDex.SOP_TYPE sopType, IxneRio.BrivatraC2Controller objController)
        {
            if (bistType == BIST_TYPE.BIST_Shared_Test_Entry)
            {
                objController.SetBISTSharedTestEntryMode(bistType, sopType);
            }
            else if (bistType == BIST_TYPE.BIST_Shared_Test_Exit)
            {
                objController.SetBISTSharedTestExitMode(bistType, sopType);
            }
            Thread.Sleep(2000);
        }
    }
}
