/*
 * Exposes HTTP endpoints under api/ProductCapability that read and change the device-under-test
 * setup held in shared static helpers. This setup covers capability data for port A or B, per-port
 * cable settings in the property bag, VIF data and files, and hand-built USB PD messages. Several
 * handlers write Start/Stop trace lines and hand the work to ControllerHelper, ModuleHelper or
 * ControllerHelper.C2Engine.TestCfg, so state one request leaves behind is seen by later ones.
 * GetPortConfigurations adjusts cable types for the running application type, then derives
 * ModuleHelper.DUTType before returning. PutConfigData turns each selected message's field groups
 * into a byte payload, then either sends it or configures it on the controller.
 */
using AppFrameWork;
using NorveVo;
using SelvaDex;
using C2BrowserApp.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Cors;
using System.Reflection;
using USB_PDModule;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using Microsoft.AspNetCore.Http.Extensions;

namespace C2BrowserApp.Controllers
{
    /// <summary>
    /// The [controller] token resolves to ProductCapability, so each route below is prefixed with
    /// api/ProductCapability. ApiController makes complex parameters bind from the JSON body and
    /// rejects invalid models with a 400 before a handler runs.
    /// </summary>
    [Route("api/[controller]")]
    [EnableCors("MyPolicy")]
    [ApiController]
    public class ProductCapabilityController : ControllerBase
    {
        #region Private Field(s)
        /// <summary>
        /// Read from ControllerHelper.PropertyBag when the controller is constructed, which ASP.NET
        /// Core does once per request by default.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;
        #endregion

        #region HTTP Verb - GET
        /// <summary>
        /// PortNumber is bound from the route segment, and the enum binder accepts either the
        /// member name or its numeric value.
        /// </summary>
        [HttpGet("GetCapability/{PortNumber}")]
        public ActionResult<VIFInfoModelNew> GetCapability(PortNumber PortNumber)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + " - Start");
            // Runs before the port check, so the CC line LSADC data is reset even when the port is
            // rejected.
            ControllerHelper.ResetCCLine_LSADC_Data();
            
            // Only PortA and PortB are served. Any other value returns null, which the framework
            // sends by default as an empty 204 response, and no Stop trace is written on that
            // path.
            if ((PortNumber == PortNumber.PortA) || (PortNumber == PortNumber.PortB))
            {                
                VIFInfoModelNew returnData = ControllerHelper.GetDUTCapabilities(PortNumber);
                
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + " - Stop");
                return returnData;
            }
            else
                return null;
        }

        [HttpPut("PutClearGetCapsData")]
        public void PutClearGetCapsData()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + " - Start");
            // Clears the completion flag first, then resets both ports' capability models and
            // replaces their message lists with fresh empty lists, so no earlier Get Caps result
            // or file path survives.
            ModuleHelper.IsGetCapsDone = false;
            ModuleHelper.GetDeviceCaps_P1.ResetVIFInfoModelNew();
            ModuleHelper.GetDeviceCaps_P2.ResetVIFInfoModelNew();
            ModuleHelper.GetCapsMessageList_PortA = new List<PDMessage>();
            ModuleHelper.GetCapsMessageList_PortB = new List<PDMessage>();

            ModuleHelper.ActualGetCapsFilePath = "";
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + " - Stop");
        }

        [HttpGet("GetPortConfigurations")]
        public ActionResult<ProductCapabilityModel> GetPortConfigurations()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + " - Start");

            ProductCapabilityModel ProductCapabilityProps = _propertyBag.GetPropertyValue(PropertyItem.ProductCapabilityDetails);

            // Rewrites CableType in place on the model taken from the property bag, and that
            // changed model is what the caller receives. Cable types are compared as enum
            // description strings.
            foreach (var port in ProductCapabilityProps.Ports.Values)
            {
                // On a Tester, EPRMode and EPRGItVerify become Ideal. On any other application
                // type, Ideal and SOPpActive become EPRMode. All other cable types are left
                // unchanged.
                if(FWAppObj.FWHost.ApplicationType == AppType.Tester) // Tester
                {
                    if (port.CableType == EnumHelper.GetEnumDescription(TestCable.EPRMode) || port.CableType == EnumHelper.GetEnumDescription(TestCable.EPRGItVerify))
                    {
                        port.CableType = EnumHelper.GetEnumDescription(TestCable.Ideal);
                    }
                }
                else
                {
                    if (port.CableType == EnumHelper.GetEnumDescription(TestCable.Ideal) || port.CableType == EnumHelper.GetEnumDescription(TestCable.SOPpActive))
                    {
                        port.CableType = EnumHelper.GetEnumDescription(TestCable.EPRMode);
                    }
                }
            }

            // Runs after the cable adjustment so ModuleHelper.DUTType and the Type-C state machine
            // are set before the response goes out.
            ConfigrueVifInfo();
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + " - Stop");
            return ProductCapabilityProps;
        }
        #endregion

        #region HTTP Verb - PUT
        [HttpPut("PutPortConfigurations")]
        public void PutPortConfigurations([FromBody] ProductCapabilityModel ProductCapabilityProps)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + " - Start");
            // The whole model from the body goes to the test configuration; this handler does no
            // checking of its own.
            ControllerHelper.C2Engine.TestCfg.UpdateProductCapabilityDetails(ProductCapabilityProps);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + " - Stop");
        }

        private string getFrontendStringFromDeviceTypeEnum(USBPDDeviceType dutType)
        {
            switch (dutType)
            {
                case USBPDDeviceType.Cr:
                    return "Consumer Only";
                case USBPDDeviceType.CrPr:
                    return "Consumer Provider";
                case USBPDDeviceType.PrCr:
                    return "Provider Consumer";
                case USBPDDeviceType.Pr:
                    return "Provider Only";
                case USBPDDeviceType.DRP:
                    return "Dual Role Power[DRP]";
                case USBPDDeviceType.Cable:
                    return "Cable";
                case USBPDDeviceType.UFP:
                    return "Type C Only";
                default:
                    return "Provider Only";
            }
        }

        [HttpPut("PutVIFData/{PortNumber}")]
        public void PutVIFData(PortNumber PortNumber, [FromBody] JObject vifInfoJson)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + " - Start");
            // Converted with Newtonsoft's default serializer, so JSON properties with no matching
            // member are ignored and unmatched members keep their defaults.
            VIFInfoModelNew VifInfocollection = vifInfoJson.ToObject<VIFInfoModelNew>();
            ControllerHelper.C2Engine.TestCfg.UpdateVIFData(PortNumber, VifInfocollection);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + " - Stop");
        }


        [HttpPut("PutConfigData")]
        public void PutConfigData([FromBody] PDConfigInfoModelNew ConfigInfo)
        {
                // Filter messages that are marked as selected
            var selectedMessages = ConfigInfo.data.Where(m => m.isSelected);

            // Messages are handled one after another. A message with a missing or unparsable type
            // is logged and skipped without stopping the rest.
            foreach (var message in selectedMessages)
            {
                if (string.IsNullOrEmpty(message.selectedMessageType))
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "PutConfigData - selectedMessageType is null or empty");
                    continue;
                }

                // Enum.TryParse here is case-sensitive and also accepts numeric strings, including
                // numbers that name no MsgType member.
                if (!Enum.TryParse(message.selectedMessageType, out MsgType messageType))
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "PutConfigData - Invalid MsgType: " + message.selectedMessageType);
                    continue;
                }    
           

                // If it's a control type, simply send the control message
                if (Enum.IsDefined(typeof(controlMessageTypes), messageType.DeclaredName()))
                {
                    // Control messages carry no payload and always go to port_1, whereas built
                    // packets below use message.portIndex.
                    ControllerHelper.C2PythonController.SendControlMessage(messageType, ControllerPort.port_1);
                    continue;
                }

                // Otherwise build the payload from the configured fields
                List<byte> payload = new List<byte>();

                // Get the payload fields list based on the message
                List<PDMsgConfigComplexModelNew> fieldsList = message.pdMsgPayloadList;

                // SOP Type Configuration
                PDMessageFieldModelNew numberOfObjectFields = new PDMessageFieldModelNew();
                // The first value of the first field group is read as the SOP type. If it does not
                // parse, SOP is used; with no groups at all, message.sop_Type keeps its incoming
                // value.
                if (fieldsList.Count > 0)
                {
                    message.sop_Type = Enum.TryParse<SOP_TYPE>(fieldsList[0].pdMsgFieldList[0].Value?.ToString(), out SOP_TYPE sopType) ? sopType : SOP_TYPE.SOP;
                }

                // Add Header if available
                if (fieldsList.Count > 1)
                {
                    // Group 1 holds the message header. Its NumberOfDataObjects field is kept for
                    // APPLY_CONFIGURATION, and the header's two bytes start the payload in
                    // BitConverter's machine byte order.
                    numberOfObjectFields = fieldsList[1].GetConfigElement(PayloadFieldType.NumberOfDataObjects.ToString());
                    ushort header = DirectPacketBuilder.BuildPacketHeader(fieldsList[1].pdMsgFieldList);
                    payload.AddRange(BitConverter.GetBytes(header));
                }

                // Data groups start after the SOP group and the header group, or after a third
                // group when an extended header is present.
                int startIndex = 2;

                // If EPR header is available
                if (message.isExtendedMessageHeader && fieldsList.Count > 2)
                {
                    // With an extended header, group 2 adds two more bytes. For example, five
                    // groups give 2 + 2 bytes of headers, followed by the extended bytes of groups
                    // 3 and 4.
                    ushort header = DirectPacketBuilder.BuildPacketHeader(fieldsList[2].pdMsgFieldList);
                    payload.AddRange(BitConverter.GetBytes(header));
                    startIndex = 3;
                }

                // Add remaining fields
                for (int i = startIndex; i < fieldsList.Count; i++)
                {
                    if (message.isExtendedMessageHeader)
                    {
                        var extendedData = DirectPacketBuilder.BuildPacketExtended(fieldsList[i].pdMsgFieldList);
                        payload.AddRange(extendedData);
                    }
                    else
                    {
                        // Each non-extended group becomes one 4-byte data object. For example,
                        // four groups (SOP, header, two data) give a 2 + 4 + 4 = 10-byte payload.
                        uint data = DirectPacketBuilder.BuildPacketPayload(fieldsList[i].pdMsgFieldList);
                        payload.AddRange(BitConverter.GetBytes(data));
                    }       
                }

                // Update the FieldItem list and handle configuration or sending actions
                ControllerHelper.UpdatePayloadobj(payload, messageType, fieldsList);

                // If the action is neither SEND_MESSAGE nor APPLY_CONFIGURATION, the payload is
                // built and recorded but not sent.
                if (ConfigInfo.action == ConfigActionEnum.SEND_MESSAGE)
                {
                    ControllerHelper.C2PythonController.SendPacket(payload, messageType, (ControllerPort)message.portIndex, message.sop_Type);
                }
                else if (ConfigInfo.action == ConfigActionEnum.APPLY_CONFIGURATION)
                {
                    // Stays 0 when the field is absent or its value is not an integer, because
                    // int.TryParse writes 0 on failure.
                    int packets = 0;
                    if (numberOfObjectFields != null)
                    {
                        int.TryParse(numberOfObjectFields.Value, out packets);
                    }

                    ControllerHelper.C2PythonController.ConfigurePacket(payload, packets, messageType, (ControllerPort)message.portIndex);
                }
            }
        }
        #endregion



        [HttpGet("GetSOPTypes")]
        public ActionResult<List<SOP_TYPE>> GetSOPTypes()
        {
            // A fixed list of three SOP types, returned with a 200 status.
            var sopTypes = new List<SOP_TYPE>() { SOP_TYPE.SOP, SOP_TYPE.SOPmm, SOP_TYPE.SOPpp };
            return Ok(sopTypes);
        }

        #region HTTP Verb - PUT
        [HttpPut("PutDpCdfData")]
        public void PutDpCdfData([FromBody] DpCdfInfoModel DpCdfInfo)
        {
        }

        [HttpPut("PutDpCdfFile/{FileName}")]
        public void PutDpCdfFile(string FileName, IFormFile DpCdfFile)
        {
        }

        [HttpPut("PutVIFFile/{FileName}")]
        public void PutVIFFile(string FileName, IFormFile VifFile)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + " - Start");
            // The file name comes from the route. VifFile binds from the multipart form field with
            // the same name.
            ControllerHelper.C2Engine.TestCfg.UpdateVIFFile(FileName, VifFile);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + " - Stop");
        }
        #endregion
        #region Private Method(s)
        private VIFInfoModelNew ConvertToFontEndFormat(VIFInfo vifData)
        {
            return new VIFInfoModelNew();
        }

        private void DecodeSourcePDOVifElements(VIFInfoModelNew VifInfo)
        {
        }
        #endregion

        #region Configure VIF Info
        /// <summary>
        /// This method used to configure the VIF Data for CC LSADC test,
        /// Specific useful for the chips like HY chips
        /// These chips doesn't have the complete Source Capability
        /// So here we get the source capability based on the device type (SRC/Cable)
        /// We assign these values to VifInfo
        /// In the Product capability file related logic,
        /// we applied the VIfInfo setting to the capability that derived based on the device type SRC/Cable
        /// </summary>
        private void ConfigrueVifInfo()
        {
            //Check the VIF File upload, Selected by the user,
            if (_propertyBag.GetPropertyValue(PropertyItem.IsVifFileUploaded))
            {
                // When a VIF file has been uploaded but not yet loaded, the DUT type comes from
                // the host's property bag. Once it is loaded, the DUTType already held in
                // ModuleHelper is kept.
                if (!ModuleHelper.IsVIFLoaded)
                    ModuleHelper.DUTType = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DUTType);
            }
            else
            {
                ModuleHelper.DUTType = _propertyBag.GetPropertyValue(PropertyItem.DUTType);
            }
            
            // Always called, with whichever DUT type the branch above left in ModuleHelper.
            ControllerHelper.C2Engine.TestCfg.GetType_C_State_Machine_Without_VIF(ModuleHelper.DUTType);
        }
        #endregion
    }
}
