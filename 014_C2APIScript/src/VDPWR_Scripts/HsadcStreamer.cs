/*
 * Attaches one controller as a sink, steps through every PDO the source advertises and polls the
 * HSADC register after each request. It then writes PD reports and dumps the run-time ADC stores
 * to CSV. RunScript stops early when Initialize fails, selects HSADC channel CH0 on the data
 * center before capture starts, and asks for Source_Capabilities explicitly after the attach.
 * After detaching, it stops the HSADC read, saves the reports, waits for Enter, and stops capture.
 * Finally, it writes LSADC and HSADC samples to CSV files under the application's Temp folder and
 * saves the trace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppFrameWork;
using IxneRio;
using NorveVo;
using SelvaDex;
using USB_PDModule;

namespace C2APIScript.VDPWR_Scripts
{
   internal class HsadcStreamer
    {
      

        public void RunScript(bool enStreamer = true, SelvaDex.ControllerPort port = SelvaDex.ControllerPort.PORT1)
        {
            BrivatraC2Controller objController = new BrivatraC2Controller(true);
            int ret = objController.Initialize("192.168.5.38", 0, true);
            if (ret != 0)
            {
                Console.WriteLine("Controller initialization failed");
                return;
            }

            //Create per test case specific report folder as sub folder within report folder
            objController.CreateReportFolder();

            List<SelvaDex.MeasurementChannel> meaChannels = new List<SelvaDex.MeasurementChannel>();
            meaChannels.Add(SelvaDex.MeasurementChannel.CC);
            meaChannels.Add(SelvaDex.MeasurementChannel.VBUS);

            // CH0 is set on the data center before StartCapture. The other scripts instead pass
            // CH0 to ConfigureHSADC_HWRegVDPWR.
            objController.m_C2DataCenter.HSADC_Channel = VDPWR_HSADC_Channel.CH0;
            objController.StartCapture(null, 1000);

            objController.WaitFor(2000);
            objController.ResetController();

            objController.WaitFor(2000);
            objController.Detach(SelvaDex.ControllerPort.PORT1);

            objController.WaitFor(2000);
            objController.UseTesterCable(null, SelvaDex.ControllerPort.PORT1, SelvaDex.EmulateCableOn.CCPin);

            //Create per test case specific report folder as sub folder within report folder
            objController.CreateReportFolder();

            objController.SetControllerMode(SelvaDex.ControllerMode.Sink, SelvaDex.ControllerPort.PORT1);
            objController.WaitFor(1000);

            objController.Attach(port);
            objController.WaitFor(5000);

            // This first snapshot, taken before Get_Source_Cap, is the list saved to CSV at the
            // end. The later snapshot is used only to find the source capabilities.
            List<SelvaDex.PDMessage> initialMessages = objController.GetMessages(SelvaDex.ControllerPort.PORT1);
            // Wait for 2 seconds so that we can send the first Request message after receiving the Sourcecap message
            objController.WaitFor(2000);


            objController.C2EPR_API_Controller.ReadHSADCregisterVDPWR();

            // Send Get_source_cap message to PD source to get its' PDO list
            objController.SendControlMessage(SelvaDex.MsgType.GET_SOURCE_CAP, SelvaDex.ControllerPort.PORT1);
            APIHelper.WaitFor(500);

            List<SelvaDex.PDMessage> intialMsgList = objController.GetMessages(SelvaDex.ControllerPort.PORT1);
            // When the second snapshot has no Source_Capabilities message, no requests are sent
            // and the run goes straight to detach and saving.
            SelvaDex.PDMessage sourceCapMsg = intialMsgList.Find(X => X.msgType == SelvaDex.MsgType.SOURCE_CAPABILITIES);
            if (sourceCapMsg != null)
            {
                Console.WriteLine("Sourcecap Found");


                List<ushort> adcValues = new List<ushort>();
                // The loop runs to Count, so the last index is the last listed PDO.
                // Example: 4 PDOs give requests 1 to 4.
                for (int i = 1; i <= sourceCapMsg.PdoList.Count; i++)
                {
                    // The list is recreated for each PDO, so after the loop it holds only the 100
                    // readings taken after the last request.
                    adcValues = new List<ushort>();
                    objController.SendRequestmessage_By_Index(i, SelvaDex.ControllerPort.PORT1);
                    objController.WaitFor(1000);

                    // The 100 register reads run back to back with no wait, so their spacing
                    // depends only on how long each read takes.
                    for (int cnt = 0; cnt < 100; cnt++)
                    {
                        SelvaDex.HSADC_DataRead HhsadcData = objController.C2EPR_API_Controller.ReadHSADCregisterVDPWR();
                        adcValues.Add(HhsadcData.ADCValue);
                    }



                }
            }
            else
            {
                Console.WriteLine("Sourcecap not found");
            }

            objController.Detach(SelvaDex.ControllerPort.PORT1);

            objController.m_C2DataCenter.StopHsadcRead(false);

            string folderPath = objController.GetReportFolderPath();
            objController.SaveTestPDPacketInCSV(initialMessages, "HsadcStreamer");
            objController.SaveHTMLForPDPackets(folderPath, "HsadcStreamer", "1");
            Console.WriteLine("Port Attached");


            Console.WriteLine("Enter key");
            // Blocks until Enter, so capture keeps running until the operator goes on.
            Console.ReadLine();


            objController.StopCapture(5000);

            // ShowData is true, so the CSV export below runs on every run.
            bool ShowData = true;
            if (ShowData)
            {
                var adcChunks = AppFrameWork.FWAppObj.FWHost.RTDataManager.AdcDataStore.ToList();
                // Each LSADC sample becomes one TimeStamp,ChannelID,Data row that repeats its
                // chunk's timestamp. A chunk with two channels of 3 samples each gives 6 rows with
                // the same timestamp.
                string adcfilePath = System.IO.Path.Combine(AppFrameWork.FWAppObj.FWHost.AppDataFolder, "Temp", "RTDataLSADC.csv");
                using (StreamWriter outputFile = new StreamWriter(adcfilePath))
                {
                    outputFile.WriteLine("TimeStamp,ChannelID,Data");
                    foreach (var chunk in adcChunks)
                    {
                        foreach (var channel in chunk.ChannelInfo)
                        {
                            foreach (var data in channel.Value.Data)
                            {
                                outputFile.WriteLine($"{chunk.TimeStamp},{channel.Key},{data}");
                            }
                        }
                    }
                }
                var hsadcChunks = AppFrameWork.FWAppObj.FWHost.RTDataManager.HsadcDataStore.ToList();
                // The HSADC export uses the same layout. The StreamWriter overwrites any file left
                // by an earlier run.
                adcfilePath = System.IO.Path.Combine(AppFrameWork.FWAppObj.FWHost.AppDataFolder, "Temp", "RTDataHSADC.csv");
                using (StreamWriter outputFile = new StreamWriter(adcfilePath))
                {
                    outputFile.WriteLine("TimeStamp,ChannelID,Data");
                    foreach (var chunk in hsadcChunks)
                    {
                        foreach (var channel in chunk.ChannelInfo)
                        {
                            foreach (var data in channel.Value.Data)
                            {
                                outputFile.WriteLine($"{chunk.TimeStamp},{channel.Key},{data}");
                            }
                        }
                    }
                }
            }

            Console.WriteLine("Capture stopped");

            // The trace is saved last, after capture has stopped and the CSV files are written.
            objController.SaveTraceFile("HsadcStreamer");
            Console.WriteLine("Trace Saved");
        }

        /// <summary>
        /// Runs a complete HSADC cycle by itself. It sets the clock to 0x14 and enables it, clears
        /// the DMA register, configures CH0, sets the DMA flags true/true for 2 s and then
        /// false/true, and reads the stream for 10 s before stopping. The caller is blocked for
        /// 13000 ms of waits plus the time each call takes.
        /// </summary>
        public void enableHsadc(BrivatraC2Controller objController)
        {
            objController.C2EPR_API_Controller.ConfigureHSADC_ClkReg(0x14, true);
            objController.WaitFor(1000);
            objController.C2EPR_API_Controller.ConfigureHSADC_DMAReg(0x00, 0x00, false, false);
            objController.C2EPR_API_Controller.ConfigureHSADC_HWRegVDPWR(VDPWR_HSADC_Channel.CH0, false, false, true, false, false, false);
            objController.C2EPR_API_Controller.ConfigureHSADC_DMAReg(0x00, 0x00, true, true);
            objController.WaitFor(2000);
            objController.C2EPR_API_Controller.ConfigureHSADC_DMAReg(0x00, 0x00, false, true);
            objController.m_C2DataCenter.StartHsadcRead(10000000);
            objController.WaitFor(10000);
            objController.m_C2DataCenter.StopHsadcRead(false);
        }
    }
}
