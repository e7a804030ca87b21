/*
 * Sends four structured vendor-defined messages on port A, each built as a VendorDefinedMessage
 * header, then saves an HTML packet report and a trace. The Initialize result gates the run: zero
 * prints a message and creates the report folder, while any other value prints a hint and returns
 * before capture starts. For each message, the raw header bytes are set as payload and added to
 * the message group, and the same object is also sent directly with SendVendorDefinedMessage.
 * After a detach and a 5 s wait, the report is written into the folder from GetReportFolderPath,
 * capture is stopped and the trace saved.
 */
namespace C2APIScript
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using NorveVo;
    using SelvaDex;
    using IxneRio;
    using BeltaRex;
    class SendVDMMessage
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT_A)
        {
            try
            {
                BrivatraC2Controller C2TestHandler = new BrivatraC2Controller(true);
                int i = C2TestHandler.Initialize("192.168.5.88", 0, true);
                if (i == 0)
                {
                    Console.WriteLine("Tester connected");
                    C2TestHandler.CreateReportFolder();
                }
                else
                {
                    Console.WriteLine("Tester not connected ,please check ethernet connection");
                    return;
                }

                string TestDescreption = "SendVDMMessage";
                // failReas stays empty and is passed as is to SaveHTMLForPDPackets.
                string failReas = "";
                List<MeasurementChannel> captureChannel = new List<MeasurementChannel>();
                captureChannel.Add(MeasurementChannel.VBUS);
                captureChannel.Add(MeasurementChannel.CC1);
                C2TestHandler.StartCapture(captureChannel, 1000, false, true, true, 1, ControllerPort.PORT_A);
                C2TestHandler.Detach(ControllerPort.PORT_A);
                C2TestHandler.UseTesterCable(null, ControllerPort.PORT_A, EmulateCableOn.Tester);
                // Attach comes before SetControllerMode here, with a 7 s wait between, so the mode
                // is set on a port that is already attached.
                C2TestHandler.Attach(ControllerPort.PORT_A);
                C2TestHandler.WaitFor(7000);
                Console.WriteLine("Attach done");
                C2TestHandler.SetControllerMode(ControllerMode.MODE_DRP, ControllerPort.PORT_A);

                //Discover Identity_Data_Response with each one VDM msgObj
                VendorDefinedMessage vdmObj = new VendorDefinedMessage();
                // Each header is built on its own object. Across the four headers only the first
                // argument, 1 to 4, and the third, fourth and fifth arguments change.
                vdmObj.AddStructuredVDMHeader(1, 0, 0, 0, 0xFF00, 1);//Discover Identity
                byte[] vdmRawData_bytes = vdmObj.GetRawData_InBytes();
                C2TestHandler.SetMessagePayload(vdmRawData_bytes);
                // The group entry gets flag false and 500; right after it the same header object
                // is sent directly, so each header is both queued and sent.
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_VENDOR_DEFINED, SpecRevision.eRev_3_0, SOP_TYPE.SOP, false, 500);
                C2TestHandler.SendVendorDefinedMessage(vdmObj, SOP_TYPE.SOP, ControllerPort.PORT_A);

                //Discover SVID_Data_Response with each one VDM msgObj
                VendorDefinedMessage vdmObj1 = new VendorDefinedMessage();
                vdmObj1.AddStructuredVDMHeader(2, 0, 0, 1, 0xFF00, 1);
                byte[] vdmRawData_bytes1 = vdmObj1.GetRawData_InBytes();
                C2TestHandler.SetMessagePayload(vdmRawData_bytes1);
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_VENDOR_DEFINED, SpecRevision.eRev_3_0, SOP_TYPE.SOP, false, 500);

                C2TestHandler.SendVendorDefinedMessage(vdmObj1, SOP_TYPE.SOP, ControllerPort.PORT_A);

                //Discover MODES_Data_Response with each one VDM msgObj
                VendorDefinedMessage vdmObj2 = new VendorDefinedMessage();
                vdmObj2.AddStructuredVDMHeader(3, 0, 0, 1, 0x8087, 1);
                byte[] vdmRawData_bytes2 = vdmObj2.GetRawData_InBytes();
                C2TestHandler.SetMessagePayload(vdmRawData_bytes2);
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_VENDOR_DEFINED, SpecRevision.eRev_3_0, SOP_TYPE.SOP, false, 500);

                // This sends vdmObj2, the header built just above.
                C2TestHandler.SendVendorDefinedMessage(vdmObj2, SOP_TYPE.SOP, ControllerPort.PORT_A);

                //Discover Mode_Entry_Data_Response with each one VDM msgObj
                VendorDefinedMessage vdmObj3 = new VendorDefinedMessage();
                vdmObj3.AddStructuredVDMHeader(4, 0, 1, 1, 0x8087, 1);
                byte[] vdmRawData_bytes3 = vdmObj3.GetRawData_InBytes();
                C2TestHandler.SetMessagePayload(vdmRawData_bytes3);
                C2TestHandler.GroupMessageAdd(MsgType.PD_DATA_VENDOR_DEFINED, SpecRevision.eRev_3_0, SOP_TYPE.SOP, false, 500);
                // GroupMessageConfigure is called only once, after the fourth entry is added and
                // before its direct send.
                C2TestHandler.GroupMessageConfigure(FwMsgCfgType.ContinuousMessagAndControlMessage);
                // This send uses vdmObj3, the header built just above.
                C2TestHandler.SendVendorDefinedMessage(vdmObj3, SOP_TYPE.SOP, ControllerPort.PORT_A);
                // Detach comes before the report is written and before StopCapture; the trace file
                // is saved only after capture stops.
                C2TestHandler.Detach(ControllerPort.PORT_A);

                C2TestHandler.WaitFor(5000);
                //get folder path to save HTML report
                String PortAReportFolderPath = C2TestHandler.GetReportFolderPath();
                C2TestHandler.SaveHTMLForPDPackets(PortAReportFolderPath, TestDescreption, failReas, false);
                Console.WriteLine("HTML report saved");

                C2TestHandler.StopCapture();
                C2TestHandler.SaveTraceFile(TestDescreption);
                Console.WriteLine("Trace saved");

                Console.ReadKey();
            }
            catch (Exception exp)
            {
                // Any exception, including one during Initialize, is shown in a Windows Forms
                // message box, and no StopCapture or other cleanup runs.
                System.Windows.Forms.MessageBox.Show(exp.ToString());
            }
        }
    }
}
