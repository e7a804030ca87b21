/*
 * Sends one extended EPR_MODE message from a test controller acting as DFP with an emulated source
 * cable, while a capture records the test port. Setup detaches the port, changes its mode and
 * reattaches on the given port. It then sets a four-byte zeroed payload and sends the message,
 * detaches, and waits for a key press before stopping capture. On failure the exception is
 * printed, capture is stopped if the controller was created, and the original exception is
 * rethrown.
 */
using System;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using IxneRio;
using System.Collections.Generic;
using BeltaRex;

namespace C2APIScript
{
    class SendExtendedMessage
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.TEST_PORT)
        {
            // Declared outside the try block so the catch block can reach the controller and stop
            // capture.
            BrivatraC2Controller ctrlobj = null;
            try
            {
                ctrlobj = new BrivatraC2Controller(true);
                int ret = ctrlobj.Initialize("192.168.255.1", 0, true);

                #region : Start Capture Settings

                List<MeasurementChannel> lstMeasurementChannels = new List<MeasurementChannel>();
                lstMeasurementChannels.Add(MeasurementChannel.VBUS_REAL_TIME);
                lstMeasurementChannels.Add(MeasurementChannel.CC1_USB_PD);
                ctrlobj.StartCapture(null, 1000,false, true, true, 1, ControllerPort.TEST_PORT, false);

                ctrlobj.WaitFor(2000);

                #endregion

                ctrlobj.WaitFor(3000);
                ctrlobj.UseTesterCable(null, ControllerPort.TEST_PORT, EmulateCableOn.SRC);
                ctrlobj.Detach(ControllerPort.TEST_PORT);
                ctrlobj.WaitFor(2000);
                ctrlobj.SetControllerMode(ControllerMode.DFP, ControllerPort.TEST_PORT);
                ctrlobj.WaitFor(1000);
               
                ctrlobj.Attach(port);
                // new byte[4] is four zero bytes, set as the payload just before the send call.
                ctrlobj.SetMessagePayload(new byte[4]);
                ctrlobj.SendExtendedMessage(MsgType.EPR_MODE, false, SOP_TYPE.SOP, SpecRevision.REV_3_0, 1, ControllerPort.TEST_PORT);

                ctrlobj.WaitFor(5000);
                ctrlobj.Detach(ControllerPort.TEST_PORT);

                Console.WriteLine("Enter key");
                // Blocks until Enter is pressed, so capture keeps running after the detach until
                // the operator continues.
                Console.ReadLine();
                ctrlobj.StopCapture(5000);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                if (ctrlobj != null)
                {
                    // A failure while stopping is only printed, so it does not replace the
                    // original exception rethrown below.
                    try
                    {
                        ctrlobj.StopCapture(5000);
                    }
                    catch (Exception stopEx)
                    {
                        Console.WriteLine(stopEx);
                    }
                }
                throw;
            }
        }
    }
}
