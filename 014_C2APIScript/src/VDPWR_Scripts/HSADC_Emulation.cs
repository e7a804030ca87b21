/*
 * Captures HSADC samples from a controller, or loads them from a binary file, and decodes them
 * into the run-time data store before saving reports. RunScript reads the controller address from
 * the console and returns when Initialize gives a non-zero result. With HSADC_Enable set, it
 * clears the DMA and HSADC stores, restarts the HSADC clock, configures CH0, toggles the DMA flags
 * and reads the stream for 5 s. Otherwise, ReadFileInChunks feeds the file to the data manager.
 * Both paths then start the decode timer and wait for console input before pushing the trace,
 * writing the HTML report and saving the trace file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppFrameWork;
using IxneRio;
using SelvaDex;
using USB_PDModule;

namespace C2APIScript.VDPWR_Scripts
{
    public class HSADC_Emulation
    {
        /// <summary>
        /// Chunk size in bytes for file replay, 62 × 1024. A 150000-byte file gives chunks of
        /// 63488, 63488 and 23024 bytes.
        /// </summary>
        private const int ChunkSize = 63488;

        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT1)
        {
            try
            {
                BrivatraC2Controller objController = new BrivatraC2Controller(true);
                Console.Write("Enter IP address: ");
                string ipAddress = Console.ReadLine();
                int ret = objController.Initialize(ipAddress, 0, enableStreamer: true);

                // Any non-zero return ends the run before any hardware setup; the catch below is
                // not involved.
                if (ret != 0)
                {
                    Console.WriteLine("Connection Failed");
                    return;
                }

                string subFolder = "HSADC_Emulation";
                string folderPath = "";

                //Create per test case specific report folder as sub folder within report folder
                objController.CreateReportFolder();

                // A fixed switch between live capture (true) and file replay (false).
                bool HSADC_Enable = true;

                if (HSADC_Enable)
                {
                    // Old DMA data and the raw and decoded HSADC stores are cleared first, so the
                    // later decode sees only data from this run.
                    objController.C2_API_Controller.ResetDMAData(BeltaRex.DMAList.HP3_02);
                    objController.WaitFor(100);
                    FWAppObj.FWHost.RTDataManager.ResetActiveController_AdcRawStore();
                    FWAppObj.FWHost.RTDataManager.ResetHSADCData();

                    // Configure HSADC registers

                    // clk Reset
                    objController.C2EPR_API_Controller.ConfigureHSADC_ClkReg(0, false);
                    objController.WaitFor(1000);
                    objController.C2EPR_API_Controller.ConfigureHSADC_ClkReg(0x14, true);
                    objController.WaitFor(1000);
                    objController.C2EPR_API_Controller.ConfigureHSADC_DMAReg(0x00, 0x00, false, false);
                    objController.C2EPR_API_Controller.ConfigureHSADC_HWRegVDPWR(VDPWR_HSADC_Channel.CH0, false, true, true, false, false, false);

                    // The DMA flags go true/true and then, after 100 ms, false/true. This matches
                    // the pair used around the read in HsadcStreamer.enableHsadc.
                    objController.C2EPR_API_Controller.ConfigureHSADC_DMAReg(0x00, 0x00, true, true);
                    objController.WaitFor(100);
                    objController.C2EPR_API_Controller.ConfigureHSADC_DMAReg(0x00, 0x00, false, true);


                    Console.WriteLine("HSADC read started");
                    // The 5000 ms wait bounds the read before StopHsadcRead ends it.
                    objController.m_C2DataCenter.StartHsadcRead(10000000);
                    objController.WaitFor(5000);

                    objController.m_C2DataCenter.StopHsadcRead(false);
                }
                else
                {
                    FWAppObj.FWHost.RTDataManager.ResetActiveController_AdcRawStore();
                    FWAppObj.FWHost.RTDataManager.ResetHSADCData();

                    string baseFilePath = @"C:\Users\labuser\Downloads\New folder (7)\15 clk restart\CompleteADC.bin";

                    ReadFileInChunks(baseFilePath);
                }

                // The ADC timer starts decoding whatever raw data either branch placed in the data
                // manager. The 5000 ms wait lets decoding run before the operator is prompted.
                FWAppObj.FWHost.RTDataManager.Control_ADCTimer(true);
                Console.WriteLine("Data decode started");

                objController.WaitFor(5000);

                var Dd = FWAppObj.FWHost.RTDataManager.HsadcDataStore;

                Console.WriteLine("Enter to stop Data decode ");
                Console.ReadLine();
                                  
                // The trace is pushed only after the operator presses Enter, so decoding runs for
                // as long as the console waits.
                objController.PushHSADC_Trace(USB_PDModule.ModuleHelper.DirSignalFolder,"HSADC_Emulation");


                string reportFolderPath = objController.GetReportFolderPath();

                objController.SaveHTMLForPDPackets(reportFolderPath, subFolder, folderPath, false);

                Console.WriteLine("Enter key to stop the execution");
                Console.ReadLine();

                objController.StopCapture(5000);
                objController.SaveTraceFile("HSADC_Emulation");
            }
            catch (Exception ex)
            {
                // Only the stack trace is printed, not the message, and the method then returns
                // normally.
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads the file front to back in pieces of at most ChunkSize bytes. Each piece goes to
        /// AddRawHSADCData with its length, and the pieces are also returned in file order. An
        /// empty file adds nothing and returns an empty list.
        /// </summary>
        private static List<byte[]> ReadFileInChunks(string filePath)
        {
            List<byte[]> hsadcChunks = new List<byte[]>();
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                while (fileStream.Position < fileStream.Length)
                {
                    // Determine the number of bytes to read for each chunk
                    int bytesRead = (int)Math.Min(ChunkSize, fileStream.Length - fileStream.Position);
                    byte[] buffer = new byte[bytesRead];  // Resize the buffer according to the actual bytes to be read

                    // Read the bytes into the buffer
                    int totalBytesRead = fileStream.Read(buffer, 0, bytesRead);
                    if (totalBytesRead > 0)
                    {
                        // Only resize if we read fewer bytes than ChunkSize
                        if (totalBytesRead < ChunkSize)
                        {
                            Array.Resize(ref buffer, totalBytesRead);
                        }
                        FWAppObj.FWHost.RTDataManager.AddRawHSADCData(buffer.Length, buffer);
                        hsadcChunks.Add(buffer);

                    }
                }
            }

            return hsadcChunks;
        }
    }


}
