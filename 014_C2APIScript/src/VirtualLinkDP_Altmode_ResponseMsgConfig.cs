/*
 * Sets port one to UFP while detached and registers a prepared VDM as the response to
 * DISCOVER_IDENTITY on SOP. The VDM holds a structured header followed by ID header, cert stat and
 * product VDOs. No Attach is issued in this method.
 */
using System;
using IxneRio;
using NorveVo;
using SelvaDex;
using System.Collections.Generic;
using System.Windows;

namespace C2APIScript
{
    class VirtualLinkDP_Altmode_ResponseMsgConfig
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
                objController.UseTesterCable();
                objController.Detach(ControllerPort.USB_PD_PORT1);
                objController.SetControllerMode(ControllerMode.UFP, ControllerPort.USB_PD_PORT1); //Setting the controller mode to DFP or UFP (DFP must initiate the VDM exchange)

                var VDO_Header = new VendorDefinedMessage();
                VDO_Header.AddStructuredVDMHeader(1, 1, 0, 0, 0xFF00, 1);
                // The ID header, cert stat and product VDOs are added after the structured header
                // in this order, before the message is registered.
                VDO_Header.AddID_HeaderVDO(0x4b4, 0, 5, true, true);
                VDO_Header.AddCertStatVDO();
                VDO_Header.AddProductVDO(0, 0x3120);
                // The response is registered with the port detached and the mode already set to
                // UFP.
                objController.SetVendorDefinedMessageResponse(VDM_CMD.DISCOVER_IDENTITY, VDO_Header, SOP_TYPE.SOP_, ControllerPort.USB_PD_PORT1);

                var VDO_Header1 = new VendorDefinedMessage();
                VDO_Header1.AddStructuredVDMHeader(2, 1, 0, 0, 0xFF00, 1);
            }
            catch (Exception ex)
            {
                // The exception text goes to a message box from System.Windows, which is the
                // namespace imported here.
                MessageBox.Show(ex.ToString());
                
            }
        }
    }
}
