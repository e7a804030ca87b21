/*
 * An ASP.NET Core API controller for product-capability settings: per-port DUT capabilities, port
 * configurations, VIF data and files, and PD configuration messages. Most endpoints hand the work
 * to ControllerHelper and its C2Engine test configuration, and bracket it with Start/Stop
 * debug-log entries. The endpoints share static state in USB_PDModule.ModuleHelper, namely the
 * get-caps flag, per-port capability models, message lists, file path and DUTType. The controller
 * also reads from a PropertyBag taken from ControllerHelper. GetPortConfigurations normalizes
 * cable-type strings and then runs ConfigrueVifInfo, so reading configurations also refreshes
 * DUTType and the Type-C state machine.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using NorveVo;
using SelvaDex;
using AppFrameWork;
using C2BrowserApp.Helpers;
using BeltaRex;

namespace C2BrowserApp.Controllers
{
    [Route("api/[controller]")]
    [EnableCors("MyPolicy")]
    [ApiController]
    public class ProductCapabilityController : ControllerBase
    {
        /// <summary>
        /// ASP.NET Core creates a new controller instance per request by default, so this field
        /// reads ControllerHelper.PropertyBag again on every request rather than once.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;

        // GET api/ProductCapability/GetCapability/{PortNumber}
        [HttpGet("GetCapability/{PortNumber}")]
        public ActionResult<VIFInfoModelNew> GetCapability(PortNumber PortNumber)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebApp);

            // The reset runs before the port check, so it happens for any PortNumber value,
            // including one that is rejected below.
            ControllerHelper.ResetCCLine_LSADC_Data();
            // Only Port1 and Port2 are served. Any other value returns null, which the default
            // formatters send as an empty response with no capability model.
            if (PortNumber == AppFrameWork.PortNumber.Port1 || PortNumber == AppFrameWork.PortNumber.Port2)
            {
                VIFInfoModelNew vifInfoModel = ControllerHelper.GetDUTCapabilities(PortNumber);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebApp);
                return vifInfoModel;
            }
            return null;
        }

        // PUT api/ProductCapability/PutClearGetCapsData
        [HttpPut("PutClearGetCapsData")]
        public void PutClearGetCapsData()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebApp);

            // Resets every piece of cached get-caps state for both ports, so a later capability
            // read starts from nothing rather than mixing in old results.
            USB_PDModule.ModuleHelper.IsGetCapsDone = false;

            USB_PDModule.ModuleHelper.GetDeviceCaps_P1.ResetVIFInfoModelNew();
            USB_PDModule.ModuleHelper.GetDeviceCaps_P2.ResetVIFInfoModelNew();

            // Both message lists are replaced with new instances instead of being cleared, so code
            // still holding the old list keeps its entries.
            USB_PDModule.ModuleHelper.GetCapsMessageList_PortA = new List<PDMessage>();
            USB_PDModule.ModuleHelper.GetCapsMessageList_PortB = new List<PDMessage>();

            USB_PDModule.ModuleHelper.ActualGetCapsFilePath = "";

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebApp);
        }

        // GET api/ProductCapability/GetPortConfigurations
        [HttpGet("GetPortConfigurations")]
        public ActionResult<ProductCapabilityModel> GetPortConfigurations()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebApp);

            ProductCapabilityModel productionCapabilityProps = _propertyBag.GetPropertyValue(PropertyItem.ProductCapabilityProps);

            // The loop rewrites CableType on the returned model's ports before sending it, so the
            // client sees the cable names that fit the running application type.
            foreach (PortModel portModel in productionCapabilityProps.Ports.Values)
            {
                // In the web app, passive and active Type-C collapse to plain Type-C. Otherwise
                // plain Type-C and Type-A become Type-C passive. For example, a port holding the
                // Type_C_Active description reads as the Type_C description in the web app.
                // Matching is exact, case-sensitive string equality against enum descriptions, so
                // any other string passes through unchanged.
                if (FWAppObj.FWHost.ApplicationType == AppType.WebApp)
                {
                    //Web APP
                    if (portModel.CableType == EnumHelper.GetEnumDescription(TestCable.Type_C_Passive) ||
                        portModel.CableType == EnumHelper.GetEnumDescription(TestCable.Type_C_Active))
                    {
                        portModel.CableType = EnumHelper.GetEnumDescription(TestCable.Type_C);
                    }
                }
                else
                {
                    //C1 APP
                    if (portModel.CableType == EnumHelper.GetEnumDescription(TestCable.Type_C) ||
                        portModel.CableType == EnumHelper.GetEnumDescription(TestCable.Type_A))
                    {
                        portModel.CableType = EnumHelper.GetEnumDescription(TestCable.Type_C_Passive);
                    }
                }
            }

            // Runs after normalization on every GET, so simply reading the configurations also
            // sets ModuleHelper.DUTType and rebuilds the state machine as a side effect.
            ConfigrueVifInfo();

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebApp);
            return productionCapabilityProps;
        }

        // PUT api/ProductCapability/PutPortConfigurations
        [HttpPut("PutPortConfigurations")]
        public void PutPortConfigurations([FromBody] ProductCapabilityModel ProductCapabilityProps)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebApp);

            // The whole posted model goes to TestCfg as received, and this method does no checking
            // of its own.
            ControllerHelper.C2Engine.TestCfg.UpdateProductCapabilityDetails(ProductCapabilityProps);

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebApp);
        }

        //To get the DUT text as displayed on the FE Dropdown list
        private string getFrontendStringFromDeviceTypeEnum(USBPDDeviceType dutType)
        {
            // Maps the device type to the label shown in the front-end dropdown. Any value without
            // a case falls back to "Provider Only", the same label ProviderOnly gets.
            switch (dutType)
            {
                case USBPDDeviceType.ConsumerOnly:
                    return "Consumer Only";
                case USBPDDeviceType.ConsumerProvider:
                    return "Consumer Provider";
                case USBPDDeviceType.ProviderConsumer:
                    return "Provider Consumer";
                case USBPDDeviceType.ProviderOnly:
                    return "Provider Only";
                case USBPDDeviceType.DRP:
                    return "Dual Role Power[DRP]";
                case USBPDDeviceType.CableOnly:
                    return "Cable";
                case USBPDDeviceType.TypeCOnly:
                    return "Type C Only";
                default:
                    return "Provider Only";
            }
        }

        // PUT api/ProductCapability/PutVIFData/{PortNumber}
        [HttpPut("PutVIFData/{PortNumber}")]
        public void PutVIFData(PortNumber PortNumber, [FromBody] VIFInfoModelNew VifInfo)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebApp);

            // Both the route port and the posted VIF model are passed straight to TestCfg.
            ControllerHelper.C2Engine.TestCfg.UpdateVIFData(PortNumber, VifInfo);

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebApp);
        }

        // PUT api/ProductCapability/PutConfigData
        [HttpPut("PutConfigData")]
        public void PutConfigData([FromBody] PDConfigInfoModel ConfigInfo)
        {
            // The body must carry a data list. A null ConfigInfo or data throws here, before any
            // message is sent.
            List<PDConfigMsgModel> pdConfigMsgData = ConfigInfo.data;

            #region loop
            // Entries are processed in list order, so messages go out in the order the client
            // listed them.
            for (int i = 0; i < pdConfigMsgData.Count; i++)
            {
                // Unselected entries are skipped entirely, whatever their payload.
                if (pdConfigMsgData[i].isSelected == true)
                {
                    MsgType msgType = MsgType.Default;
                    // The parse matches names case-sensitively. If it fails, TryParse sets msgType
                    // to the enum's zero value, replacing the MsgType.Default initializer.
                    Enum.TryParse(pdConfigMsgData[i].selectedMessageType, out msgType);

                    switch (msgType)
                    {
                        case MsgType.SourceCapability:
                            {
                                SourceCapability srcCaps = ControllerHelper.getConfigSrcCapsObj(pdConfigMsgData[i].pdMsgPayloadList);

                                // Current sends the message immediately and FutureBoot stores it
                                // through the Set call. Any other action value does nothing for
                                // this entry. portIndex is cast directly, so an index of 0 selects
                                // the ControllerPort member whose value is 0.
                                if (ConfigInfo.action == ConfigActionEnum.Current)
                                {
                                    ControllerHelper.C2PythonController.SendSourceCapsMessage(srcCaps, (ControllerPort)pdConfigMsgData[i].portIndex);
                                }
                                else if (ConfigInfo.action == ConfigActionEnum.FutureBoot)
                                {
                                    ControllerHelper.C2PythonController.SetSourceCapability(srcCaps, (ControllerPort)pdConfigMsgData[i].portIndex);
                                }
                                break;
                            }

                        case MsgType.SinkCapability:
                            {
                                // Follows the same Current/FutureBoot split as source
                                // capabilities, but builds a SinkCapability from the payload list.
                                SinkCapability sinkCaps = ControllerHelper.getConfigSinkCapsObj(pdConfigMsgData[i].pdMsgPayloadList);

                                if (ConfigInfo.action == ConfigActionEnum.Current)
                                {
                                    ControllerHelper.C2PythonController.SendSinkCapMessage(sinkCaps, (ControllerPort)pdConfigMsgData[i].portIndex);
                                }
                                else if (ConfigInfo.action == ConfigActionEnum.FutureBoot)
                                {
                                    ControllerHelper.C2PythonController.SetSinkCapability(sinkCaps, (ControllerPort)pdConfigMsgData[i].portIndex);
                                }
                                break;
                            }

                        case MsgType.Request:
                            {
                                // The request is built from the payload list and then either sent
                                // now or stored, depending on the action, as with the capability
                                // messages.
                                RequestMessage requestMsg = ControllerHelper.getRequestMsgObj(pdConfigMsgData[i].pdMsgPayloadList);

                                if (ConfigInfo.action == ConfigActionEnum.Current)
                                {
                                    ControllerHelper.C2PythonController.SendPdoRequestMessage(requestMsg, (ControllerPort)pdConfigMsgData[i].portIndex);
                                }
                                else if (ConfigInfo.action == ConfigActionEnum.FutureBoot)
                                {
                                    ControllerHelper.C2PythonController.SetSinkRequestMessage(requestMsg, (ControllerPort)pdConfigMsgData[i].portIndex);
                                }
                                break;
                            }

                        case MsgType.EPR_Source_Capabilities:
                            {
                                // Reuses the same payload-to-SourceCapability builder as the
                                // standard source capability. The Gen2 controller receives it
                                // without portIndex, so the entry's port has no effect.
                                SourceCapability srcCaps = ControllerHelper.getConfigSrcCapsObj(pdConfigMsgData[i].pdMsgPayloadList);

                                //no action param of current or future boot for this message
                                ControllerHelper.C2Gen2Controller.EPRSourceConfiguration(true, srcCaps);

                                break;
                            }

                        case MsgType.EPR_Request:
                            {
                                // The EPR request always goes out with the fixed arguments Inform,
                                // true and 2. The entry's port and the request action are both
                                // ignored.
                                RequestMessage requestMsg = ControllerHelper.getRequestMsgObj(pdConfigMsgData[i].pdMsgPayloadList);

                                //no action param of current or future boot for this message
                                ControllerHelper.C2Gen2Controller.EPRRequestMessage(EPRReqConfiguration.Inform, true, 2, requestMsg);

                                break;
                            }

                        case MsgType.EPR_Keep_Alive:
                            {
                                break;
                            }
                        case MsgType.EPR_Keep_Alive_Ack:
                            {
                                break;
                            }
                        case MsgType.EPR_Get_Source_Caps:
                            {
                                break;
                            }
                        case MsgType.EPR_Get_Sink_caps:
                            {
                                break;
                            }
                        // Unrecognised types are skipped without error, so the remaining entries
                        // in the list are still processed.
                        default:
                            {
                                break;
                            }
                    }
                }
            }
            #endregion
        }

        // PUT api/ProductCapability/PutDpCdfData
        [HttpPut("PutDpCdfData")]
        public void PutDpCdfData([FromBody] DpCdfInfoModel DpCdfInfo)
        {

        }

        // PUT api/ProductCapability/PutDpCdfFile/{FileName}
        [HttpPut("PutDpCdfFile/{FileName}")]
        public void PutDpCdfFile(string FileName, IFormFile DpCdfFile)
        {

        }

        // PUT api/ProductCapability/PutVIFFile/{FileName}
        [HttpPut("PutVIFFile/{FileName}")]
        public void PutVIFFile(string FileName, IFormFile VifFile)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebApp);

            // The file name comes from the route and the file from the form upload. Both are
            // handed to TestCfg unchanged.
            ControllerHelper.C2Engine.TestCfg.UpdateVIFFile(FileName, VifFile);

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebApp);
        }

        #region private methods
        private VIFInfoModelNew ConvertToFontEndFormat(USB_PDModule.VIFInfo vifData)
        {
            VIFInfoModelNew vifInfoModelNew = new VIFInfoModelNew();

            return vifInfoModelNew;
        }

        private void DecodeSourcePDOVifElements(VIFInfoModelNew VifInfo)
        {
        }
        #endregion

        /// <summary>
        /// Sets ModuleHelper.DUTType from the configured DUT property and then builds the Type-C
        /// state machine for that type. In continuous-test mode the type is written only while no
        /// VIF is loaded, so a loaded VIF's DUT type survives repeated configuration reads. Outside
        /// continuous test it is overwritten every time.
        /// </summary>
        private void ConfigrueVifInfo()
        {
            bool IsContinuousTest = _propertyBag.GetPropertyValue(PropertyItem.IsContinuousTest);
            if (IsContinuousTest)
            {
                if (USB_PDModule.ModuleHelper.IsVIFLoaded == false)
                {
                    // This branch reads C2Dut from FWAppObj.FWHost.PropertyBag, while the
                    // non-continuous branch reads it from the controller's _propertyBag.
                    USB_PDModule.ModuleHelper.DUTType = (SelvaDex.USBPDDeviceType)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C2Dut);
                }
            }
            else
            {
                USB_PDModule.ModuleHelper.DUTType = (SelvaDex.USBPDDeviceType)_propertyBag.GetPropertyValue(PropertyItem.C2Dut);
            }

            // Runs on every path, using whichever DUTType is current after the branches above,
            // including one left unchanged when a VIF is loaded.
            ControllerHelper.C2Engine.TestCfg.GetType_C_State_Machine_Without_VIF(USB_PDModule.ModuleHelper.DUTType);
        }
    }
}
