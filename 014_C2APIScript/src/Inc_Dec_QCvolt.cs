/*
 * Connects to a tester, attaches a Type-C port as a quick-charge sink, then steps the requested
 * bus voltage up five times and down five times, printing the measured port voltage after each
 * step. Voltage, current and two QC4Plus channels are captured throughout. After detaching, the
 * run writes an HTML packet report into a newly created report folder, stops capture, saves a
 * trace, and waits for a key before returning. If initialization fails, a message is printed and
 * the method returns before any capture; exceptions are shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection.Emit;

using IxneRio;
using BeltaRex;
using SelvaDex;
using NorveVo;
using System.Threading;
using TestCaseHelper;

namespace C2APIScript
{
    class Inc_Dec_QCvolt
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.un_Port)
        {
            try
            {
                BrivatraC2Controller api;

                api = new BrivatraC2Controller(true);

                int status_Code = api.Initialize("192.168.5.88", 0, true);
                // A nonzero status from Initialize ends the run before anything on the tester is
                // touched.
                if (status_Code == 0)
                {
                    System.Console.WriteLine("Tester connected");
                }
                else
                {
                    System.Console.WriteLine("Tester not connected ,please check ethernet connection");
                    return;
                }
                // The report folder is created here because GetReportFolderPath further down reads
                // its location for the HTML report.
                api.CreateReportFolder();
                string test_Name = "Inc_Dec_QCvolt";
                string fileToSave = "";

                List<MeasurementChannel> listMChannel = new List<MeasurementChannel>();
                api.ClearPlotDisplayList();
                listMChannel.Add(MeasurementChannel.eload_Port1_Volts);
                listMChannel.Add(MeasurementChannel.eload_Port1_Current);
                listMChannel.Add(MeasurementChannel.QC4Plus_Port1D);
                listMChannel.Add(MeasurementChannel.QC4Plus_Port1D0);
                System.Console.WriteLine("Test execution started.. ");

                api.StartCapture(listMChannel);
                api.UseTypeCCable(ControllerPort.un_Port);
                api.Attach(ControllerPort.un_Port);
                // The five-second wait follows the attach, and quick-charge sink mode is enabled
                // only after it. A further one-second sleep comes before the first voltage
                // reading.
                api.WaitFor(5000);
                api.SetTesterAsQuickChargeSink(true, false);
                System.Threading.Thread.Sleep(1000);


                System.Console.WriteLine("VBUS Voltage level: " + api.GetPresentMeasurementValue(MeasurementChannel.eload_Port1_Volts));
                // Both loops use this count, so changing it keeps the number of up steps and down
                // steps equal.
                int qcVolIncCount = 5;
                for (int i = 0; i < qcVolIncCount; i++)
                {
                    System.Console.WriteLine("Request Voltage increment by 200mV...");
                    api.SetQCVoltageIncrementRequest_200mV();
                    // The 1.5 s sleep sits between each request and its reading, so each printed
                    // value is taken 1.5 s after that step was requested.
                    System.Threading.Thread.Sleep(1500);
                    System.Console.WriteLine("VBUS Voltage level: " + api.GetPresentMeasurementValue(MeasurementChannel.eload_Port1_Volts));
                }

                System.Console.WriteLine("....");
                System.Console.WriteLine("....");
                for (int i = 0; i < qcVolIncCount; i++)
                {
                    System.Console.WriteLine("Request Voltage decrement by 200mV...");
                    api.SetQCVoltageDecrementRequest_200mV();
                    System.Threading.Thread.Sleep(1500);
                    System.Console.WriteLine("VBUS Voltage level: " + api.GetPresentMeasurementValue(MeasurementChannel.eload_Port1_Volts));
                }

                // Detach and its five-second wait come before any report is written.
                api.Detach(ControllerPort.un_Port);
                api.WaitFor(5000);
                System.Console.WriteLine("Datached");
                string reportFolderPath = api.GetReportFolderPath();
                api.SaveHTMLForPDPackets(reportFolderPath, test_Name, fileToSave);
                System.Console.WriteLine("HTML report saved");
                // The HTML report is written while capture is still running; the trace is saved
                // only after StopCapture.
                api.StopCapture(5000);
                api.SaveTraceFile(test_Name);
                System.Console.WriteLine("Trace report saved click on any key to exit");
                // ReadKey keeps the console open until a key is pressed, so the method does not
                // return before then.
                Console.ReadKey();

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
    }
}
