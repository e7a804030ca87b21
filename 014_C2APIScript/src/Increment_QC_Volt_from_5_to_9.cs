/*
 * Connects to a tester and creates a report folder, sets the port to emulate a Type-C cable, and
 * makes the tester a quick-charge sink. It then requests a change to 9 and prints the port voltage
 * before and after. Voltage, current and two QC4Plus channels are captured; after detaching, an
 * HTML packet report and a trace file are saved and the console waits for a key. If Initialize
 * returns nonzero, the method prints a message and returns before creating the folder or
 * capturing; exceptions go to a message box.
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
using TestCaseHelper;
namespace C2APIScript
{
    class Increment_QC_Volt_from_5_to_9
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.un_Port)
        {
            try
            {
                BrivatraC2Controller api;

                api = new BrivatraC2Controller(true);

                int status_Code = api.Initialize("192.168.5.88", 0, true);
                if (status_Code == 0)
                {
                    System.Console.WriteLine("Tester connected ");
                    api.CreateReportFolder();//report folder created for report saved
                }
                else
                {
                    System.Console.WriteLine("Tester not connected ,please check ethernet connection");
                    return;
                }
                string test_Name = "Increment_QC_Volt_from_5_to_9";
                string fileToSave = "";

                List<MeasurementChannel> listMChannel = new List<MeasurementChannel>();
                api.ClearPlotDisplayList();
                listMChannel.Add(MeasurementChannel.eload_Port1_Volts);
                listMChannel.Add(MeasurementChannel.eload_Port1_Current);
                listMChannel.Add(MeasurementChannel.QC4Plus_Port1D);
                listMChannel.Add(MeasurementChannel.QC4Plus_Port1D0);
                System.Console.WriteLine("Test execution started");
                api.StartCapture(listMChannel);
                api.UseTesterCable(null, ControllerPort.un_Port, EmulateCableOn.TYPE_C);
                api.SetTesterAsQuickChargeSink(true, true);
                // This reading is taken before any change request is sent, giving the starting
                // level to compare against.
                System.Console.WriteLine("VBUS Voltage before incrementing to 9V : " + api.GetPresentMeasurementValue(MeasurementChannel.eload_Port1_Volts));
                api.SetQCVoltageChangeRequest(9);
                // The second reading is taken as soon as SetQCVoltageChangeRequest returns, before
                // the one-second sleep that follows.
                System.Console.WriteLine("VBUS Voltage after setting 9V : " + api.GetPresentMeasurementValue(MeasurementChannel.eload_Port1_Volts));
                System.Threading.Thread.Sleep(1000);
                // Detach and a five-second wait come before the reports are written.
                api.Detach(ControllerPort.un_Port);
                api.WaitFor(5000);
                System.Console.WriteLine("Datached");
                string reportFolderPath = api.GetReportFolderPath();
                // The HTML report is saved while capture is still running; the trace file is
                // written only after StopCapture.
                api.SaveHTMLForPDPackets(reportFolderPath, test_Name, fileToSave);
                System.Console.WriteLine("HTML report Saved");
                api.StopCapture(5000);
                api.SaveTraceFile(test_Name);
                System.Console.WriteLine("Trace report saved ,click the any key to exit");
                Console.ReadKey();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
    }
}
