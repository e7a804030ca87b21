/*
 * Runs a one-shot capture across two controller units through a single controller object,
 * switching between them with SetControllerIndex. It initialises both units, clears their capture
 * data and PD messages, and starts capture. It then attaches CC1 and CC2 on each unit, waits two
 * seconds and detaches them. Each unit's captured PD messages for both ports are read and written
 * to CSV files in a shared report folder. The run ends after the operator presses Enter, with a
 * detach and StopCapture.
 */
using AppFrameWork;
using IxneRio;
using SelvaDex;
using BeltaRex;
using NorveVo;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule;
using Brivatra.APIValidation;
using System.Timers;

namespace C2APIScript
{
    class ControllerOne
    {
        public Timer startCaptureTimer;
        public ControllerOne()
        {
           
        }


        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.CC1_Port)
        {
            try
            {
                // One object drives both units, so each call applies to whichever index
                // SetControllerIndex chose last; changing the order of the index switches below
                // changes which unit a step reaches.
                BrivatraC2Controller CtrlOneDevice = new BrivatraC2Controller(true);

                int controllerOneIndex = 0;

                string controllerOneIp = "192.168.4.200";

                // Initialize gets true as its third argument for index 0 and false for index 1.
                // Each status code is only printed, and the script goes on whatever value comes
                // back.
                int retVal = CtrlOneDevice.Initialize(controllerOneIp, controllerOneIndex,true);
                Console.WriteLine($"Controller One Status:{retVal}");
                int controllerTwoIndex = 1;
                // Index 1 is selected before its Initialize call, unlike index 0, which is
                // initialised without a prior switch.
                CtrlOneDevice.SetControllerIndex(controllerTwoIndex);
                string controllerOneIP = "192.168.4.23";
                retVal = CtrlOneDevice.Initialize(controllerOneIP, controllerTwoIndex, false);
                Console.WriteLine($"Controller Two Status:{retVal}");
                // The report folder is created once for both units; all four CSV files and the
                // path printed at the end come from this folder.
                CtrlOneDevice.CreateReportFolder();

                // *************** Step-1 completed for Controller initialize  *************

                string ctrlOneStreamerFile = @"Ctrl1_Port1_Capture";
                // The Ctrl1 names are used for index 0's messages and the Ctrl2 names for index
                // 1's messages.
                string ctrlTwoStreamerFile = @"Ctrl1_Port2_Capture";

                string ctrlOneStreamerFile_main = @"Ctrl2_Port1_Capture";
                string ctrlTwoStreamerFile_main = @"Ctrl2_Port2_Capture";

                // Both units get the same list, which covers cable compensation and VBUS average
                // on port 1 and port 2.
                List<MeasurementChannel> chList = new List<MeasurementChannel>();
                chList.Add(MeasurementChannel.CableCompOnPort1);
                chList.Add(MeasurementChannel.VBUS_Average);
                chList.Add(MeasurementChannel.CableCompOnPort2);
                chList.Add(MeasurementChannel.VBUS_Average_Port2);

                // Both units are configured and cleared of capture data and of CC1 and CC2
                // messages before any capture starts. This keeps the saved lists limited to this
                // run.
                CtrlOneDevice.SetControllerIndex(controllerTwoIndex);
                CtrlOneDevice.InitialConfig();
                CtrlOneDevice.ClearCaptureData();
                CtrlOneDevice.ClearPDMessages();
                CtrlOneDevice.ClearPDMessages(ControllerPort.CC2_Port);

                CtrlOneDevice.SetControllerIndex(controllerOneIndex);
                CtrlOneDevice.InitialConfig();
                CtrlOneDevice.ClearCaptureData();
                CtrlOneDevice.ClearPDMessages();
                CtrlOneDevice.ClearPDMessages(ControllerPort.CC2_Port);

                //* Start capture
                CtrlOneDevice.SetControllerIndex(controllerTwoIndex);
                // Index 1 starts capturing first and also gets CCLineStreamingTimerReset for its
                // own index; index 0 starts after it without that reset.
                CtrlOneDevice.StartCapture(chList, 1000, false, false, false);
                CtrlOneDevice.CCLineStreamingTimerReset(controllerTwoIndex);


                CtrlOneDevice.SetControllerIndex(controllerOneIndex);
                CtrlOneDevice.StartCapture(chList, 1000, false, false, false);

                // A 500 ms gap separates the start of capture from the first attach.
                CtrlOneDevice.WaitFor(500);

                // Attach runs on index 0 and then on index 1. The ports stay connected for the
                // 2000 ms wait and are then detached in the same unit order.
                CtrlOneDevice.Attach(ControllerPort.CC1_Port);
                CtrlOneDevice.Attach(ControllerPort.CC2_Port);

                CtrlOneDevice.SetControllerIndex(controllerTwoIndex);
                CtrlOneDevice.Attach(ControllerPort.CC1_Port);
                CtrlOneDevice.Attach(ControllerPort.CC2_Port);


                CtrlOneDevice.WaitFor(2000);

                CtrlOneDevice.SetControllerIndex(controllerOneIndex);
                CtrlOneDevice.Detach(ControllerPort.CC1_Port);
                CtrlOneDevice.Detach(ControllerPort.CC2_Port);

                CtrlOneDevice.SetControllerIndex(controllerTwoIndex);
                CtrlOneDevice.Detach(ControllerPort.CC1_Port);
                CtrlOneDevice.Detach(ControllerPort.CC2_Port);


                CtrlOneDevice.SetControllerIndex(controllerOneIndex);

                // Streamer reading is started for index 0 only.
                CtrlOneDevice.StartReadingStreamerData(controllerOneIndex);

                // The 10 s wait gives index 0 time before its CC1 and CC2 messages are read.
                CtrlOneDevice.WaitFor(10000);

                List<PDMessage> pdPort1 = CtrlOneDevice.GetMessages();
                List<PDMessage> pdPort2 = CtrlOneDevice.GetMessages(ControllerPort.CC2_Port);

                CtrlOneDevice.SaveTestPDPacketInCSV(pdPort1, ctrlOneStreamerFile, false);
                CtrlOneDevice.SaveTestPDPacketInCSV(pdPort2, ctrlTwoStreamerFile, false);

                CtrlOneDevice.WaitFor(2000);


                // Index 0 is cleared only after its two lists have been saved.
                CtrlOneDevice.ClearCaptureData();
                CtrlOneDevice.ClearPDMessages();
                CtrlOneDevice.ClearPDMessages(ControllerPort.CC2_Port);

                CtrlOneDevice.SetControllerIndex(controllerTwoIndex);

                // Index 1 gets its own 10 s wait before its lists are read.
                CtrlOneDevice.WaitFor(10000);

                List<PDMessage> pdPort1M = CtrlOneDevice.GetMessages(ControllerPort.CC1_Port);
                List<PDMessage> pdPort2M = CtrlOneDevice.GetMessages(ControllerPort.CC2_Port);


                CtrlOneDevice.SaveTestPDPacketInCSV(pdPort1M, ctrlOneStreamerFile_main, false);
                CtrlOneDevice.SaveTestPDPacketInCSV(pdPort2M, ctrlTwoStreamerFile_main, false);
                string ReportPath = CtrlOneDevice.GetReportFolderPath();
                Console.WriteLine($"Test capture files are saved at {ReportPath}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "End of Test case", DebLogIdentifier.None);
                // Execution blocks here until Enter is pressed, so the final detach and stop wait
                // on the operator.
                Console.ReadLine();

                // These run while index 1 is still the selected index.
                CtrlOneDevice.Detach(ControllerPort.CC1_Port);

                CtrlOneDevice.StopCapture(5000);
               
            }
            catch (Exception ex)
            {
                // Any exception ends the run and is printed; every later step, including
                // StopCapture, is then skipped.
                Console.WriteLine(ex);
            }
        }
    }
}
