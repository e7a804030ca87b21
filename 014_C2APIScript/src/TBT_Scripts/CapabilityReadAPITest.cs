/*
 * Decodes a fixed capability payload through TBT_Validation_Helper, then turns the decoded
 * PDMessage into a list of source PDO selections with ModuleHelper. Nothing is sent to or read
 * from a tester here, and the controller object only backs the helper.
 */
using IxneRio;
using SelvaDex;
using System.Collections.Generic;
using C2APIScript.Helpers;
using TestCaseHelper;
using AppFrameWork;
using USB_PDModule;
using USB_PDModule.TBT;
using System.IO.Pipes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using C2APIScript.Service;
using C2APIScript.TBT_Scripts.Script;

namespace C2APIScript.TBT_Scripts
{
    class CapabilityReadAPITest
    {
        public void RunScript(ControllerPort port = ControllerPort.PORT_ONE)
        {
            BrivatraC2Controller c2Api = new BrivatraC2Controller(true);
            TBT_Validation_Helper api = new TBT_Validation_Helper(c2Api);

            bool isTesterCapability = true;

            byte[] payload = { 0xA1, 0x51, 0x2C, 0x91, 0x01, 0x0A, 0x2C, 0xD1, 0x02, 0x00, 0xE1, 0xC0, 0x03, 0x00, 0x3C, 0x21, 0x76, 0xC0, 0x31, 0x21, 0xDC, 0xC0, 0x00, 0x00, 0x00, 0x00 };
            if (payload != null)
            {
                // The payload is decoded as a tester capability because the flag above is true. A
                // null result skips the PDO list step.
                PDMessage capabilityMessage = api.DecodeCapabilityPayload(payload, isTesterCapability);
                if (capabilityMessage != null)
                {
                    List<PsTestSelection> sourcePdoList = ModuleHelper.GetPDO_SrcList(capabilityMessage, false);
                }
            }
        }
    }
}
