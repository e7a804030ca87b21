/*
 * Steps a controller in sink mode through a series of attach and detach cycles on PORT_A, each
 * with a different emulated cable, while capturing PD traffic, CC1, CC2 and VCONN. Between cycles
 * UseTesterCable swaps the cable. It alternates between the user PCB with no cable description and
 * the test board with a passive-cable VDM built in place. After the last cycle the trace is saved,
 * capture is stopped and the method waits for a key. Any exception is shown in a message box.
 */
using SelvaDex;
using IxneRio;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using USB_PDModule;
using NorveVo;

namespace C2APIScript
{
    class CableEmulation
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.PORT_A)
        {
            try
            {
                BrivatraC2Controller objController = new BrivatraC2Controller(true);
                // The return value is not checked, so the script continues whether or not the
                // connection succeeded.
                int ret = objController.Initialize("192.168.255.1", 0, true);

                objController.Detach(ControllerPort.PORT_A);

                List<MeasurementChannel> listC2Ch = new List<MeasurementChannel>();
                listC2Ch.Add(MeasurementChannel.PD_TRAFFIC);
                listC2Ch.Add(MeasurementChannel.CC1);
                listC2Ch.Add(MeasurementChannel.CC2);
                listC2Ch.Add(MeasurementChannel.VCONN);



                objController.StartCapture(listC2Ch, 1000, false, true, true, 1, ControllerPort.PORT_A);


                objController.CreateReportFolder();

                // The mode call and the first Attach use their default port arguments, while every
                // detach and later cable call names PORT_A.
                objController.SetControllerMode(ControllerMode.Sink);

                objController.Attach();
                APIHelper.WaitFor(1000);

                // The first tester cable is set only after the first attach, so that attach runs
                // with whatever cable was configured before this call.
                objController.UseTesterCable(null, ControllerPort.PORT_A, EmulateCableOn.TestBoard_SICA);

                objController.Detach(ControllerPort.PORT_A);
                //**************************************************************Vif = 2**********************************************************
                objController.UseTesterCable(null, ControllerPort.PORT_A, EmulateCableOn.USERPCB);
                objController.Attach();
                APIHelper.WaitFor(1000);
                objController.Detach(ControllerPort.PORT_A);

                //****************************************************Vif = 3******************************************************
                NorveVo.VendorDefinedMessage vdm = new NorveVo.VendorDefinedMessage();
                // Each cable description is built from a structured VDM header, an ID header, a
                // cert-status VDO and a product VDO, then the passive cable VDO. The two
                // descriptions differ only in the second argument of Passive_Cable_VDO (2 here, 1
                // in vdm1).
                vdm.AddStructuredVDMHeader(1, 0, 0, 1, 0xff01, 1);//header
                vdm.AddID_HeaderVDO(0, 0, 3, false, true, false);/*com serv, peripheral, usb2.0*/
                vdm.AddCertStatVDO(0);/*IP cert*/
                vdm.AddProductVDO(0, 3);
                vdm.Passive_Cable_VDO(2, 2, 20, 0, 1, 2);

                // The description goes to the test-board emulation before the attach, so that
                // attach runs with it in place.
                objController.UseTesterCable(vdm, ControllerPort.PORT_A, EmulateCableOn.TestBoard_SICA);
                objController.Attach(ControllerPort.PORT_A);
                APIHelper.WaitFor(1000);
                objController.Detach(ControllerPort.PORT_A);

                //*****************************************************Vif = 0*****************************************************
                objController.UseTesterCable(null, ControllerPort.PORT_A, EmulateCableOn.USERPCB);

                objController.Attach();
                APIHelper.WaitFor(1000);
                objController.Detach(ControllerPort.PORT_A);

                //****************************************************Vif = 3******************************************************
                NorveVo.VendorDefinedMessage vdm1 = new NorveVo.VendorDefinedMessage();
                vdm1.AddStructuredVDMHeader(1, 0, 0, 1, 0xff01, 1);//header
                vdm1.AddID_HeaderVDO(0, 0, 3, false, true, false);/*com serv, peripheral, usb2.0*/
                vdm1.AddCertStatVDO(0);/*IP cert*/
                vdm1.AddProductVDO(0, 3);
                vdm1.Passive_Cable_VDO(2, 1, 20, 0, 1, 2);

                objController.UseTesterCable(vdm1, ControllerPort.PORT_A, EmulateCableOn.TestBoard_SICA);
                objController.Attach(ControllerPort.PORT_A);
                APIHelper.WaitFor(1000);

                //*****************************************************************************************

                objController.Detach(ControllerPort.PORT_A);
                // The trace is saved before capture is stopped, and the key wait then holds the
                // console open.
                objController.SaveTraceFile("CABLEEMULATION");
                objController.StopCapture(5000);
                System.Console.ReadKey();
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
