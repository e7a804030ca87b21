/*
 * Runs one controller through a sink attach and records HSADC samples while the requested power
 * level changes. RunScript connects, starts capture, resets, detaches, fits the tester cable on
 * the CC pin, switches to sink mode and attaches. Only when a Source_Capabilities message is among
 * the first messages does it set up the HSADC hardware with enableHsadc and then enableHsadcAsync,
 * in that order. It then sends requests by index while a background task streams HSADC data. After
 * the branch, it detaches, tears down the DMA path with DisableHsadcAsync, writes the PD packet
 * reports and saves the trace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AppFrameWork;
using IxneRio;
using NorveVo;

namespace C2APIScript.VDPWR_Scripts
{
   internal class HSADC_DATA
    {

        /// <summary>
        /// Only Attach uses the port argument. Every other call here targets PORT1, so a different
        /// port leaves the rest of the sequence on PORT1.
        /// </summary>
        public void RunScript(bool enStreamer = true, SelvaDex.ControllerPort port = SelvaDex.ControllerPort.PORT1)
        {
            BrivatraC2Controller objController = new BrivatraC2Controller(true);
            int ret = objController.Initialize("192.168.5.40", 0, enableStreamer: true);


            
            //Create per test case specific report folder as sub folder within report folder
            objController.CreateReportFolder();

            List<SelvaDex.MeasurementChannel> meaChannels = new List<SelvaDex.MeasurementChannel>();
            meaChannels.Add(SelvaDex.MeasurementChannel.CC);
            meaChannels.Add(SelvaDex.MeasurementChannel.VBUS);

            // Capture starts before the reset, detach and attach, so the whole connection sequence
            // falls inside it. StopCapture near the end closes it.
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
            Console.WriteLine("Port Attached");

            List<SelvaDex.PDMessage> intialMsgList = objController.GetMessages(SelvaDex.ControllerPort.PORT1);
            objController.WaitFor(200);
            // Find returns null when no Source_Capabilities message was read. That case skips all
            // HSADC setup and requests, but the detach, teardown and save steps after the branch
            // still run.
            SelvaDex.PDMessage sourceCapMsg = intialMsgList.Find(X => X.msgType == SelvaDex.MsgType.SOURCE_CAPABILITIES);
            if (sourceCapMsg != null)
            {
                Console.WriteLine("Sourcecap Found");


                // The clock, DMA register and CH0 channel are configured before enableHsadcAsync
                // turns on the DMA path.
                enableHsadc(objController);
                enableHsadcAsync(objController);

                // PDOs are chosen by position in the source's list. Index 4 and then index 2 set
                // the contract before streaming starts.
                objController.SendRequestmessage_By_Index(4, SelvaDex.ControllerPort.PORT1);
                objController.WaitFor(1000);
                objController.SendRequestmessage_By_Index(2, SelvaDex.ControllerPort.PORT1);
                objController.WaitFor(500);

                // The read runs on a pool thread, so the requests below are sent while the HSADC
                // stream is being collected. The task ends only after its 10000 ms wait.
                Task hsadcTask = Task.Run(() =>
                {
                    objController.m_C2DataCenter.StartHsadcRead(10000000);
                    objController.WaitFor(10000);

                });

                // These requests (index 2, then 4) fall inside the background read window, so
                // their transitions land in the HSADC data.
                objController.SendRequestmessage_By_Index(2, SelvaDex.ControllerPort.PORT1);
                objController.WaitFor(500);

                objController.SendRequestmessage_By_Index(4, SelvaDex.ControllerPort.PORT1);
                objController.WaitFor(500);

                // Blocks until the read task finishes. An exception thrown inside the task
                // surfaces here wrapped in an AggregateException.
                hsadcTask.Wait();
            }
            else
            {
                Console.WriteLine("Sourcecap not found");
            }

            objController.Detach(SelvaDex.ControllerPort.PORT1);
            // Teardown runs after the detach, on both branches.
            DisableHsadcAsync(objController);

            string folderPath = objController.GetReportFolderPath();
            // The CSV holds only the message list read right after attach, not the replies to the
            // later requests.
            objController.SaveTestPDPacketInCSV(intialMsgList, "HsadcStreamer");
            objController.SaveHTMLForPDPackets(folderPath, "HsadcStreamer", "1");

            objController.StopCapture(5000);

            bool ShowData = false;
            if (ShowData)
            {
                var adccc = AppFrameWork.FWAppObj.FWHost.RTDataManager.AdcDataStore.ToList();
                string adcfilePath = System.IO.Path.Combine(AppFrameWork.FWAppObj.FWHost.AppDataFolder, "Temp", "RTDataLSADC.csv");
                using (StreamWriter outputFile = new StreamWriter(adcfilePath))
                {
                    outputFile.WriteLine("TimeStamp,ChannelID,Data");
                    foreach (var chunk in adccc)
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
                var hhsaddd = AppFrameWork.FWAppObj.FWHost.RTDataManager.HsadcDataStore.ToList();
                adcfilePath = System.IO.Path.Combine(AppFrameWork.FWAppObj.FWHost.AppDataFolder, "Temp", "RTDataHSADC.csv");
                using (StreamWriter outputFile = new StreamWriter(adcfilePath))
                {
                    outputFile.WriteLine("TimeStamp,ChannelID,Data");
                    long ts = 0;
                    foreach (var chunk in hhsaddd)
                    {
                        ts = chunk.TimeStamp;
                        foreach (var channel in chunk.ChannelInfo)
                        {
                            foreach (var data in channel.Value.Data)
                            {
                                outputFile.WriteLine($"{ts},{channel.Key},{data}");
                                ts = 0;
                            }
                        }
                    }
                }
            }
     
            Console.WriteLine("Capture stopped");

            // The trace is saved after StopCapture, so it covers the full capture window.
            objController.SaveTraceFile("HsadcStreamer");
            Console.WriteLine("Trace Saved");
        }
        /// <summary>
        /// Writes the HSADC clock register with 0x14 and the enable flag, waits 1 s, writes the DMA
        /// register with both flags false, and configures channel CH0 on the hardware register. It
        /// does not turn on DMA; enableHsadcAsync does that next.
        /// </summary>
        public void enableHsadc(BrivatraC2Controller objController)
        {
            // ## Reset HSADC Function Begin ##
            objController.C2EPR_API_Controller.ConfigureHSADC_ClkReg(0x14, true);
            objController.WaitFor(1000);
            objController.C2EPR_API_Controller.ConfigureHSADC_DMAReg(0x00, 0x00, false, false);
            objController.C2EPR_API_Controller.ConfigureHSADC_HWRegVDPWR(VDPWR_HSADC_Channel.CH0, false, false, true, false, false, false);

        }
        /// <summary>
        /// Enables the HP3_02 DMA write path first, then sets both DMA register flags true. The
        /// 1000 ms wait runs before control returns to RunScript and the requests begin.
        /// </summary>
        public void enableHsadcAsync(BrivatraC2Controller objController)
        {
            objController.C2EPR_API_Controller.ConfigureDMA_HP3_02_WR(true, true);

            objController.C2EPR_API_Controller.ConfigureHSADC_DMAReg(0x00, 0x00, true, true);
            objController.WaitFor(1000);
        }
        /// <summary>
        /// Reverses the DMA setup by clearing the first flag and keeping the second. It then stops
        /// the HSADC read and pushes the collected data as a trace named HSADC_DATA. Because the
        /// read stops before the push, the trace holds the data gathered up to that point.
        /// </summary>
        public void DisableHsadcAsync(BrivatraC2Controller objController)
        {
            objController.C2EPR_API_Controller.ConfigureHSADC_DMAReg(0x00, 0x00, false, true);
            objController.m_C2DataCenter.StopHsadcRead(false);
            objController.PushHSADC_Trace_VDPWR("HSADC_DATA", "");
        }
    }
}
