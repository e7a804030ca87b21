/*
 * Puts port one in DFP mode, attaches, and sends eight structured VDMs on SOP in a fixed order.
 * After a two-second wait, it finds the ENTER_MODE request among the captured messages, looks for
 * the response after it, and prints whether that response was an ACK. Any exception is shown in a
 * message box.
 */
using System;
using IxneRio;
using NorveVo;
using SelvaDex;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace C2APIScript
{
    class VirtualLinkDP_AltMode
    {
        public void RunScript(bool enStreamer = true, ControllerPort port = ControllerPort.USB_PD_PORT1)
        {
            try
            {
                BrivatraC2Controller objController = new BrivatraC2Controller(true);

                int connect_success = objController.Initialize("192.168.255.1", 0, true);

                var ListToBeEnabled = new List<MeasurementChannel>();

                ListToBeEnabled.Add(MeasurementChannel.VBUS_APPLIED);
                ListToBeEnabled.Add(MeasurementChannel.CC1_CURRENT_WAVE);

                objController.StartCapture(ListToBeEnabled, 1000, false, true, true, 1, ControllerPort.USB_PD_PORT1, false);
                // The cable and mode are set with the port detached; the attach comes after both.
                objController.UseTesterCable();
                objController.Detach(ControllerPort.USB_PD_PORT1);
                objController.SetControllerMode(ControllerMode.DFP, ControllerPort.USB_PD_PORT1); //Setting the controller mode to DFP or UFP (DFP must initiate the VDM exchange)

                objController.Attach(ControllerPort.USB_PD_PORT1);

                // The two-second wait after the attach comes before the first VDM is sent.
                APIHelper.WaitFor(2000);

                var VDO_Header = new VendorDefinedMessage();
                // Each message is built as a new VendorDefinedMessage and sent at once. There is
                // no wait between sends, so the messages go out in source order.
                VDO_Header.AddStructuredVDMHeader(1, 0, 0, 1, 0xFF00, 1);
                objController.SendVendorDefinedMessage(VDO_Header, SOP_TYPE.SOP_, ControllerPort.USB_PD_PORT1);

                var VDO_Header1 = new VendorDefinedMessage();
                VDO_Header1.AddStructuredVDMHeader(2, 0, 0, 0, 0xFF00, 1);
                objController.SendVendorDefinedMessage(VDO_Header1, SOP_TYPE.SOP_, ControllerPort.USB_PD_PORT1);

                var VDO_Header2 = new VendorDefinedMessage();
                VDO_Header2.AddStructuredVDMHeader(3, 0, 0, 0, 0x0955, 1);
                objController.SendVendorDefinedMessage(VDO_Header2, SOP_TYPE.SOP_, ControllerPort.USB_PD_PORT1);

                var VDO_Header3 = new VendorDefinedMessage();
                VDO_Header3.AddStructuredVDMHeader(3, 0, 0, 0, 0x28DE, 1);
                objController.SendVendorDefinedMessage(VDO_Header3, SOP_TYPE.SOP_, ControllerPort.USB_PD_PORT1);

                var VDO_Header4 = new VendorDefinedMessage();
                VDO_Header4.AddStructuredVDMHeader(4, 0, 1, 0, 0x0955, 1);
                objController.SendVendorDefinedMessage(VDO_Header4, SOP_TYPE.SOP_, ControllerPort.USB_PD_PORT1);

                var VDO_Header5 = new VendorDefinedMessage();
                VDO_Header5.AddStructuredVDMHeader(16, 0, 1, 0, 0x0955, 1);
                // The last three messages also carry one raw data object after the header, added
                // with AddPdoRawData before sending.
                VDO_Header5.AddPdoRawData(0x01);
                objController.SendVendorDefinedMessage(VDO_Header5, SOP_TYPE.SOP_, ControllerPort.USB_PD_PORT1);

                var VDO_Header6 = new VendorDefinedMessage();
                VDO_Header6.AddStructuredVDMHeader(6, 0, 1, 0, 0x0955, 1);
                VDO_Header6.AddPdoRawData(0x8A);
                objController.SendVendorDefinedMessage(VDO_Header6, SOP_TYPE.SOP_, ControllerPort.USB_PD_PORT1);

                var VDO_Header7 = new VendorDefinedMessage();
                VDO_Header7.AddStructuredVDMHeader(16, 0, 1, 0, 0x0955, 1);
                VDO_Header7.AddPdoRawData(0x1006);
                objController.SendVendorDefinedMessage(VDO_Header7, SOP_TYPE.SOP_, ControllerPort.USB_PD_PORT1);

                // The second two-second wait comes before the captured messages are read, so the
                // list is read after all eight sends.
                APIHelper.WaitFor(2000);

                var validateMsgSeq1 = new USB_PDModule.ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.REQ, true, 0, SOP_TYPE.SOP_, 0, MsgType.VendorDefined);
                List<SelvaDex.PDMessage> msgList1 = objController.GetMessages(ControllerPort.USB_PD_PORT1);
                int msgListCnt1 = msgList1.Count();
                // The request is found using validateMsgSeq1, which describes an ENTER_MODE
                // request of type VendorDefined on SOP.
                SelvaDex.PDMessage reqMsg1 = APIHelper.GetPDMsgFromList(msgList1, validateMsgSeq1, 0, true);
                SelvaDex.PDMessage respMsg1 = null;
                int resMsgIndex1 = 0;

                // The response search starts one past the request's MsgInd, so only later messages
                // count. For example, a request at index 12 starts the search at 13. The found
                // index is written to resMsgIndex1.
                respMsg1 = APIHelper.GetPDMsgResponseFromList(msgList1, reqMsg1.MsgInd + 1, validateMsgSeq1, out resMsgIndex1, true, true);

                // Only an ACK command type counts as success; any other type prints the error
                // line.
                if (respMsg1.vdmCmdType == VDM_CMD_Type.ACK)
                    System.Console.WriteLine("DP Alt mode enabled");
                else
                    System.Console.WriteLine("Error while enabling DP Alt mode");
                Console.ReadKey();
            }
            catch (Exception ex)
            {
                // Errors from any step, including the message lookups, are shown in a message box
                // instead of the console.
                MessageBox.Show(ex.ToString());
            }
        }


    }
}
