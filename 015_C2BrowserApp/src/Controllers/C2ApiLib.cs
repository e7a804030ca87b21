/*
 * Exposes protocol message builders from the referenced libraries as HTTP GET endpoints, so a
 * browser client can build a message one call at a time. Seven static fields each hold one
 * builder. A parameterless endpoint per builder replaces its field with a fresh instance, and the
 * other endpoints under that builder's route prefix add data objects, clear them, set
 * configuration bytes or read back the encoded data. Because the fields are static, builder state
 * lasts across requests and is shared by every client, so the expected order is create, then add
 * or configure, then getbytedata. Most endpoints catch any exception, log it and return a default
 * value. Two endpoints look up a captured message by index and return either the decoded part or
 * an error string.
 */
using AppFrameWork;
using NorveVo;
using Brivatra.Report.SignLib;
using SelvaDex;
using System;
using System.Collections.Generic;
using PelvoTec;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using IxneRio;

namespace C2BrowserApp.Controllers
{
    /// <summary>
    /// The class name has no "Controller" suffix, so [controller] becomes C2ApiLib and routes
    /// resolve as api/C2ApiLib/&lt;action route&gt;, for example GET api/C2ApiLib/VDM/getbytedata.
    /// Under [ApiController], simple parameters bind from the query string and complex ones such as
    /// PDMessage are inferred to bind from the request body.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class C2ApiLib : ControllerBase
    {
        /// <summary>
        /// The builder fields are static because ASP.NET Core creates a new controller instance for
        /// each request. Instance fields would lose everything between the create call and the add
        /// calls, and static ones keep one shared builder per kind for the whole process.
        /// </summary>
        public static RequestMessage objreqmsg = null;
        /// <summary>
        /// Sink capabilities extended builder. It is null until the
        /// SinkCapabilitiesExtendedMessages endpoint runs, and each later run of that endpoint
        /// replaces it.
        /// </summary>
        public static SinkCapabilitiesExtendedMessages objsinkcapextdmsg = null;
        /// <summary>
        /// Sink capability builder. It stays null until GET SinkCapability assigns it.
        /// </summary>
        public static SinkCapability objsinkcap = null;
        /// <summary>
        /// Source capabilities extended builder. Its endpoints under SOURCECAPEXTDMSG hit a null
        /// reference until SourceCapabilitiesExtendedMessages has run once.
        /// </summary>
        public static SourceCapabilitiesExtendedMessages objsourcecapextdmsg = null;
        /// <summary>
        /// Source capability builder, created with a false constructor argument by the
        /// SourceCapability endpoint.
        /// </summary>
        public static SourceCapability objsourcecap = null;
        /// <summary>
        /// Status extended builder, used by every STATUSEXTDMSG endpoint.
        /// </summary>
        public static StatusExtendedMessages objstatusextdmsg = null;
        /// <summary>
        /// Vendor-defined message builder that the VDM endpoints share. Until VendorDefinedMessage
        /// has run, every VDM call throws a NullReferenceException that is caught and logged.
        /// </summary>
        public static VendorDefinedMessage objVendDef = null;
        public static string CaptureFilenameWithPath = "";


        /// <summary>
        /// Starts a new vendor-defined message. Any data objects added to the previous instance are
        /// discarded with it.
        /// </summary>
        [HttpGet("VendorDefinedMessage")]
        public void VendorDefinedMessage()
        {
            // The action returns void, so a constructor failure never reaches the client: the
            // request still ends with an empty success response, and only the debug log shows the
            // error.
            try
            {
                objVendDef = new VendorDefinedMessage();
            }
            catch (Exception e)
            {
                // Writes the full exception text, including the stack trace, at Error level. This
                // log call is the only error channel for the void endpoints in this class.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
 		// VDM functions
        [HttpGet("VDM/getbytedata")]
        public List<uint> GetVDMByteData()
        {
            // Preset to an empty list so that a failed call returns [] rather than null. A call
            // made before the builder exists falls into this case too.
            List<uint> dataList = new List<uint>();
            try
            {
                // Replaces the empty default with the list the builder returns, so the client sees
                // the encoded data words as they stand in the builder.
                dataList = objVendDef.GetByteData();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return dataList;
        }

        [HttpGet("VDM/ClearVDMDataObjects")]
        public bool ClearDataObjects()
        {
            // Starts as false so that a thrown exception and a builder that itself returns false
            // give the client the same answer. The debug log is the only way to tell the two
            // apart.
            bool ret = false;
            try
            {
                // The builder reports whether clearing worked. This lets a client reuse the same
                // instance without calling the create endpoint again.
                ret = objVendDef.ClearDataObjects();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Adds an unstructured VDM header to the current builder. The three query values are
        /// passed through unchanged, and the result of the add is returned as is.
        /// </summary>
        [HttpGet("VDM/AddUnstructuredVDM")]
        public bool AddUnstructuredVDM(uint vendorID, uint vendorUse, bool VDMType)
        {
            bool ret = false;
            try
            {
                ret = objVendDef.AddUnstructuredVDM(vendorID, vendorUse, VDMType);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// VDM_Type takes the value 1 when the query string leaves it out. The other five values
        /// are passed to the builder in declaration order.
        /// </summary>
        [HttpGet("VDM/AddStructuredVDMHeader")]
        public bool AddStructuredVDMHeader(uint Command, uint Command_Type, uint Object_Position, uint VDM_Version, uint SVID, uint VDM_Type = 1)
        {
            bool ret = false;
            try
            {
                // Forwards every argument positionally, so the order here must match the builder's
                // parameter order. Swapping two uint arguments would still compile.
                ret = objVendDef.AddStructuredVDMHeader(Command, Command_Type, Object_Position, VDM_Version, SVID, VDM_Type);      
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// The three bool flags default to false, so a client only has to send the ones it wants
        /// set. The three uint values are expected in every request.
        /// </summary>
        [HttpGet("VDM/AddID_HeaderVDO")]
        public bool AddID_HeaderVDO(uint USB_VID, uint ProductType_DPF, uint ProductType_UPF, 
            bool ModalOprSup = false, bool USBCommCap_USBDev = false, bool USBCommCap_USBHost = false)
        {
            bool ret = false;
            try
            {
                // The arguments go through in the same order they are declared, with the three
                // optional flags last.
                ret = objVendDef.AddID_HeaderVDO(USB_VID, ProductType_DPF, ProductType_UPF, ModalOprSup,
                                                 USBCommCap_USBDev, USBCommCap_USBHost);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Adds one VDO built from a single value. The builder's bool result is the response.
        /// </summary>
        [HttpGet("VDM/AddCertStatVDO")]
        public bool AddCertStatVDO(uint XID)
        {
            bool ret = false;
            try
            {
                ret = objVendDef.AddCertStatVDO(XID);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Forwards bcdDevice first and USB_ProductID second, matching the builder's order.
        /// </summary>
        [HttpGet("VDM/AddProductVDO")]
        public bool AddProductVDO(uint bcdDevice, uint USB_ProductID)
        {
            bool ret = false;
            try
            {
                ret = objVendDef.AddProductVDO(bcdDevice, USB_ProductID);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Takes nine values from the query string. The builder method is called with a tenth
        /// argument that this endpoint does not expose.
        /// </summary>
        [HttpGet("VDM/Passive_Cable_VDO")]
        public bool Passive_Cable_VDO(uint USB_SS_SIGNALING, uint VBUS_CURRENT_CAP,
                               uint MAX_VBUS_VOLT, uint Cable_Term_Type,
                               uint Cable_Latency, uint USBTypeCPlug_to_USBTypeCCaptive,
                               uint VDO_Version, uint Firmware_Version, uint HW_Version)
        {
            bool ret = false;
            try
            {
                // The trailing 0 is fixed here, so a client of this endpoint can never set that
                // last builder argument to anything else.
                ret = objVendDef.Passive_Cable_VDO(USB_SS_SIGNALING, VBUS_CURRENT_CAP, MAX_VBUS_VOLT, 
                    Cable_Term_Type, Cable_Latency, USBTypeCPlug_to_USBTypeCCaptive,
                    VDO_Version, Firmware_Version, HW_Version, 0);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// The four bool flags at the end default to false. The nine uint values before them are
        /// passed through in the order received.
        /// </summary>
        [HttpGet("VDM/Active_Cable_VDO1")]
        public bool Active_Cable_VDO1(uint USB_SS_SIGNALING, uint VBUS_CURRENT_CAP,
                                    uint MAX_VBUS_VOLT, uint Cable_Term_Type,
                                    uint Cable_Latency, uint Connector_Type,
                                    uint VDO_Version, uint Firmware_Version, uint HW_Version, 
                                    bool SOP_Controller_Present = false, bool VBUS_Through_Cable = false, 
                                    bool SBU_Type = false, bool SBU_Supported = false)
        {
            bool ret = false;
            try
            {
                // All thirteen arguments are forwarded positionally. No value is checked or
                // changed on the way to the builder.
                ret = objVendDef.Active_Cable_VDO1(USB_SS_SIGNALING, VBUS_CURRENT_CAP, MAX_VBUS_VOLT,
                        Cable_Term_Type, Cable_Latency, Connector_Type, VDO_Version, Firmware_Version, 
                        HW_Version, SOP_Controller_Present, VBUS_Through_Cable, SBU_Type, SBU_Supported);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Five uint values followed by four optional flags that default to false. The builder
        /// returns the success flag.
        /// </summary>
        [HttpGet("VDM/Active_Cable_VDO2")]
        public bool Active_Cable_VDO2(uint SS_SIGNALING, uint USB2_0_HubHopsConsumed,
                                       uint U3_Power, uint Shutdown_Temp,
                                       uint Max_Operating_Temp, bool SS_Lanes_Supported = false, 
                                       bool SS_Supported = false, bool USB_2_0_Supported = false, 
                                       bool U3_to_U0_Transition_Mode = false)
        {
            bool ret = false;
            try
            {
                // The argument order matches the action's parameter list exactly. Adding a
                // parameter here means keeping both lists in step.
                ret = objVendDef.Active_Cable_VDO2(SS_SIGNALING, USB2_0_HubHopsConsumed, U3_Power,
                        Shutdown_Temp, Max_Operating_Temp, SS_Lanes_Supported, SS_Supported, USB_2_0_Supported, U3_to_U0_Transition_Mode);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// VBUS_Required and VCONN_Required are optional and false unless given. The remaining
        /// values are required by the signature.
        /// </summary>
        [HttpGet("VDM/AMA_VDO")]
        public bool AMA_VDO(uint USB_SS_SIGNALING, uint VCONN_Power,
                            uint VDO_Version, uint Firmware_Version, uint HW_Version, 
                            bool VBUS_Required = false, bool VCONN_Required = false)
        {
            bool ret = false;
            try
            {
                // Passes the five uint values and then both flags to the shared builder.
                ret = objVendDef.AMA_VDO(USB_SS_SIGNALING, VCONN_Power, VDO_Version, Firmware_Version, HW_Version, 
                            VBUS_Required, VCONN_Required);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Chagre_Through_Support is the only optional value and defaults to false.
        /// </summary>
        [HttpGet("VDM/VPD_VDO")]
        public bool VPD_VDO(uint Gnd_Impedance, uint VBUS_Impedance, uint Max_VBUS_Voltage,
                            uint VDO_Version, uint Firmware_Version, uint HW_Version, 
                            bool Chagre_Through_Support = false)
        {
            bool ret = false;
            try
            {
                // Values go to the builder in declaration order. The result reports whether the
                // VDO was added.
                ret = objVendDef.VPD_VDO(Gnd_Impedance, VBUS_Impedance, Max_VBUS_Voltage, VDO_Version,
                                Firmware_Version, HW_Version, Chagre_Through_Support);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// The first argument is the n+1 value and the second the n value, and the builder receives
        /// them in that order.
        /// </summary>
        [HttpGet("VDM/Discover_SVID_Responder_VDO")]
        public bool Discover_SVID_Responder_VDO(uint SVID_n_plus_1, uint SVID_n)
        {
            bool ret = false;
            try
            {
                // Because this call changes the static builder, the added VDO stays in place for
                // the next getbytedata call.
                ret = objVendDef.Discover_SVID_Responder_VDO(SVID_n_plus_1, SVID_n);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Adds a responder VDO from an SVID value and a mode value, forwarded unchanged.
        /// </summary>
        [HttpGet("VDM/Discover_Mode_Responder_VDO")]
        public bool Discover_Mode_Responder_VDO(uint SVIDValue, uint ModeValue)
        {
            bool ret = false;
            try
            {
                ret = objVendDef.Discover_Mode_Responder_VDO(SVIDValue, ModeValue);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Adds one raw 32-bit value as is. The action returns void, so whether the add worked can
        /// only be judged by reading the data back through getbytedata.
        /// </summary>
        [HttpGet("VDM/AddPdoRawData")]
        public void AddPdoRawData(uint data)
        {
            try
            {
                objVendDef.AddPdoRawData(data);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        /// <summary>
        /// PDMessage is a complex type, so [ApiController] binds it from the request body even
        /// though this is a GET route.
        /// </summary>
        [HttpGet("VDM/PDMessageHeaderNameValuePair")]
        public List<KeyValuePair<string, string>>PDMessageHeaderNameValuePair(PDMessage pdoMessage)
        {
            // This line runs on every call, at Error level, and sits before the try. Anything it
            // throws is therefore not handled by the catch below.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PDMessageHeaderNameValuePair - " + pdoMessage.ToString());
            // An empty list is the response when the builder call throws.
            List<KeyValuePair<string, string>> KeyValueList = new List<KeyValuePair<string, string>>();
            try
            {
                // The builder returns its own list of name/value pairs for the message header, and
                // that list replaces the empty default.
                KeyValueList = objVendDef.PDMessageHeaderNameValuePair(pdoMessage);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return KeyValueList;
        }
        /// <summary>
        /// The PDO decoding result stays inside objVendDef. This endpoint returns no body, so the
        /// pairs are not visible to the client through this route.
        /// </summary>
        [HttpGet("VDM/PDMessagePDONameValuePair")]
        public void PDMessagePDONameValuePair(PDMessage pdoMessage)
        {
            try
            {
                objVendDef.PDMessagePDONameValuePair(pdoMessage);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
 		// request message functions
        [HttpGet("RequestMessage")]
        public void RequestMessage()
        {
            try
            {
                // Replacing the static instance throws away any data objects added earlier. The
                // Header and PDO members read by the REQMSG decode endpoints then come from the
                // new object.
                objreqmsg = new RequestMessage(false);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        [HttpGet("REQMSG/getbytedata")]
        public List<uint> GetREQMSGByteData()
        {
            // Same empty-list default as the other getbytedata endpoints, returned when objreqmsg
            // is null or the call throws.
            List<uint> dataList = new List<uint>();
            try
            {
                dataList = objreqmsg.GetByteData();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return dataList;
        }
        [HttpGet("REQMSG/ClearDataObjects")]
        public bool ClearReqMSGDataObjects()
        {
            // The builder's ClearDataObjects result is not stored here, so ret keeps its initial
            // value whatever the builder does.
            bool ret = false;
            try
            {
                 objreqmsg.ClearDataObjects();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// ObjPosition defaults to 1 here, while the GivebackSup variant below requires it. The
        /// flags default to false.
        /// </summary>
        [HttpGet("REQMSG/AddFixedVariableRequestDataObj")]
        public bool AddFixedVariableRequestDataObj(uint MaxOperatingCurrent_10mA_Unit, uint OperatingCurrent_10mA_Unit,
            uint ObjPosition = 1, bool UnchkExtendedMsgSupport = false, bool NoUsbSuspended = false, 
            bool UsbCommCapable = false, bool CapMismatch = false, bool GiveBack_Flag = false)
        {
            bool ret = false;
            try
            {
                // The ninth argument is fixed at false by this endpoint, and the other eight are
                // forwarded in the order declared.
                ret = objreqmsg.AddFixedVariableRequestDataObj(MaxOperatingCurrent_10mA_Unit, OperatingCurrent_10mA_Unit,
                         ObjPosition, UnchkExtendedMsgSupport, NoUsbSuspended, UsbCommCapable, CapMismatch, GiveBack_Flag, false);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Same flag set as the endpoint above, but the first value is MinOperatingCurrent and
        /// ObjPosition has no default.
        /// </summary>
        [HttpGet("REQMSG/AddFixedVariableRequestDataObjwithGivebackSup")]
        public bool AddFixedVariableRequestDataObjwithGivebackSup(uint MinOperatingCurrent_10mA_Unit, uint OperatingCurrent_10mA_Unit,
            uint ObjPosition, bool UnchkExtendedMsgSupport = false, bool NoUsbSuspended = false,
            bool UsbCommCapable = false, bool CapMismatch = false, bool GiveBack_Flag = false)
        {
            bool ret = false;
            try
            {
                // Exactly the eight query values are forwarded, with no fixed extra argument,
                // unlike AddFixedVariableRequestDataObj.
                ret = objreqmsg.AddFixedVariableRequestDataObjwithGivebackSup(MinOperatingCurrent_10mA_Unit, OperatingCurrent_10mA_Unit,
                         ObjPosition, UnchkExtendedMsgSupport, NoUsbSuspended, UsbCommCapable, CapMismatch, GiveBack_Flag);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Battery variant: the first two values are power figures named in 250mW units. They are
        /// forwarded without any conversion here.
        /// </summary>
        [HttpGet("REQMSG/AddBatteryRequestDataObj")]
        public bool AddBatteryRequestDataObj(uint MaxOperatingPower_250mW_Unit, uint OperatingPower_250mW_Unit,
            uint ObjPosition, bool UnchkExtendedMsgSupport = false, bool NoUsbSuspended = false,
            bool UsbCommCapable = false, bool CapMismatch = false, bool GiveBack_Flag = false)
        {
            bool ret = false;
            try
            {
                // The return value tells the client whether the builder accepted the object at the
                // given position.
                ret = objreqmsg.AddBatteryRequestDataObj(MaxOperatingPower_250mW_Unit, OperatingPower_250mW_Unit,
                         ObjPosition, UnchkExtendedMsgSupport, NoUsbSuspended, UsbCommCapable, CapMismatch, GiveBack_Flag);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// The GivebackSup battery variant takes MinOperatingPower first. ObjPosition must be
        /// supplied because it has no default.
        /// </summary>
        [HttpGet("REQMSG/AddBatteryRequestDataObjwithGivebackSup")]
        public bool AddBatteryRequestDataObjwithGivebackSup(uint MinOperatingPower_250mW_Unit, uint OperatingPower_250mW_Unit,
           uint ObjPosition, bool UnchkExtendedMsgSupport = false, bool NoUsbSuspended = false,
           bool UsbCommCapable = false, bool CapMismatch = false, bool GiveBack_Flag = false)
        {
            bool ret = false;
            try
            {
                // Arguments are forwarded positionally, so reordering parameters on either side
                // changes the meaning silently.
                ret = objreqmsg.AddBatteryRequestDataObjwithGivebackSup(MinOperatingPower_250mW_Unit, OperatingPower_250mW_Unit,
                         ObjPosition, UnchkExtendedMsgSupport, NoUsbSuspended, UsbCommCapable, CapMismatch, GiveBack_Flag);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// ObjPosition defaults to 1. The first two values are named in 50mA and 20mV units and
        /// pass through as given.
        /// </summary>
        [HttpGet("REQMSG/AddProgramRequestDataObj")]
        public bool AddProgramRequestDataObj(uint OperatingCurrent_50mA_Unit, uint OutputVoltage_20mV_Unit,
            uint ObjPosition = 1, bool UnchkExtendedMsgSupport = false, bool NoUsbSuspended = false,
            bool UsbCommCapable = false, bool CapMismatch = false, bool GiveBack_Flag = false)
        {
            bool ret = false;
            try
            {
                // Forwards the current value before the voltage value, matching the order of the
                // action's parameters.
                ret = objreqmsg.AddProgramRequestDataObj(OperatingCurrent_50mA_Unit, OutputVoltage_20mV_Unit,
                                ObjPosition, UnchkExtendedMsgSupport, NoUsbSuspended, UsbCommCapable, CapMismatch, GiveBack_Flag);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }

        /// <summary>
        /// The return type is Object so that one action can answer with either the decoded header
        /// member or an error string. Both are sent as a normal success response.
        /// </summary>
        [HttpGet("REQMSG/PDMessageHeaderNameValuePair")]
        public Object ReqMsgPDMessageHeaderNameValuePair(int iMsgInd, ControllerPort port = ControllerPort.UUT1)
        {
            try
            {
                // Fetches the captured PD messages for the given port, which is UUT1 when the
                // query string does not name one.
                var rowList = Helpers.ControllerHelper.C2PythonController.GetPDMessages(port);

                // Only the upper bound is checked. With Count 4, indices 0 to 3 are accepted and 4
                // or more give the error string. A negative index passes this test, and what the
                // indexer then throws is handled by the catch below.
                if (rowList.Count > iMsgInd)
                {
                    PDMessage pdoMessage = rowList[iMsgInd];
                    // Decoding fills state inside objreqmsg. The next line reads that state back,
                    // so the two steps must stay in this order and use the same instance.
                    objreqmsg.PDMessageHeaderNameValuePair(pdoMessage);
                    // The response is the builder's Header member after decoding, serialized
                    // according to its runtime type.
                    return objreqmsg.Header;
                }
                else
                {
                    // An out-of-range index gives this fixed string, not an HTTP error status.
                    return "Error: Invalid message index";
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
                // The full exception text goes both to the log and into the response body. This
                // covers the case where objreqmsg is still null.
                return "Error: unexpected error - " + e.ToString();
            }
        }

        /// <summary>
        /// Same lookup-and-decode flow as the header endpoint above, but it returns the PDO member
        /// instead.
        /// </summary>
        [HttpGet("REQMSG/PDMessagePDONameValuePair")]
        public Object ReqMsgPDMessagePDONameValuePair(int iMsgInd, ControllerPort port = ControllerPort.UUT1)
        {
            try
            {
                var rowList = Helpers.ControllerHelper.C2PythonController.GetPDMessages(port);

                // With Count 2, iMsgInd 1 selects the second captured message and iMsgInd 2
                // returns the error string.
                if (rowList.Count > iMsgInd)
                {
                    PDMessage pdoMessage = rowList[iMsgInd];
                    // Decodes the selected message into objreqmsg. The following line depends on
                    // this call having updated PDO.
                    objreqmsg.PDMessagePDONameValuePair(pdoMessage);
                    // Returns the builder's PDO member. Its shape depends on that member's runtime
                    // type.
                    return objreqmsg.PDO;
                }
                else
                {
                    return "Error: Invalid message index";
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
                return "Error: unexpected error - " + e.ToString();
            }
        }

        // sinkCapExtendedMessage
        [HttpGet("SinkCapabilitiesExtendedMessages")]
        public void SinkCapabilitiesExtendedMessages()
        {
            try
            {
                objsinkcapextdmsg = new SinkCapabilitiesExtendedMessages();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        [HttpGet("SINKCAPEXTDMSG/getbytedata")]
        public List<byte> GetSINKCAPEXTDMSGByteData()
        {
            // Unlike the uint-based builders, this one returns a byte list, and the empty list is
            // the fallback on error.
            List<byte> dataList = new List<byte>();
            try
            {
                // GetListOfByteData is the byte-list counterpart of GetByteData used by the uint
                // builders.
                dataList = objsinkcapextdmsg.GetListOfByteData();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return dataList;
        }
        [HttpGet("SINKCAPEXTDMSG/ClearDataObjects")]
        public bool ClearSINKCAPEXTDMSGDataObjects()
        {
            bool ret = false;
            try
            {
                ret = objsinkcapextdmsg.ClearDataObjects();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Eleven single-byte values, passed to the builder in the same order. The builder's
        /// returned byte list is the response.
        /// </summary>
        [HttpGet("SINKCAPEXTDMSG/AddSinkCaps")]
        public List<byte> AddSinkCaps(byte VID, byte PID,byte XID,byte FWVersion,byte HWVersion,
                                      byte SKEDBVersion, byte TouchTemp,byte BatteryInformation,
                                      byte SinkMinimumPDP,byte SinkOperationalPDP, byte SinkMaximumPDP)
        {
            // An empty byte list is returned when the builder throws or has not been created.
            List<byte> ret = new List<byte>();
            try
            {
                ret = objsinkcapextdmsg.AddSinkCaps(VID,PID,XID,FWVersion,HWVersion,SKEDBVersion,TouchTemp,
                    BatteryInformation, SinkMinimumPDP,SinkOperationalPDP,SinkMaximumPDP);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// loadStep defaults to 0 when omitted. The builder turns it into the single byte returned
        /// here.
        /// </summary>
        [HttpGet("SINKCAPEXTDMSG/LoadStepConfiguration")]
        public byte LoadStepConfiguration (uint loadStep = 0)
        {
            // 0 is both the failure value and a possible valid result, so a zero response on its
            // own does not show that the call failed.
            byte ret = 0;
            try
            {
                ret = objsinkcapextdmsg.LoadStepConfiguration(loadStep);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Three uint settings and an optional droop flag are combined by the builder into a byte
        /// array.
        /// </summary>
        [HttpGet("SINKCAPEXTDMSG/SinkLoadCharacteristicsCongiguration")]
        public byte[] SinkLoadCharacteristicsCongiguration(uint PercentageOverload_10percent,uint OverloadPeriod_20mS,uint DutyCycle_5percent,bool VbusVoltageDroop = false)
        {
            // Preset to two zero bytes, so a failure still gives a two-element array rather than
            // null.
            byte[] ret = new byte[2];
            try
            {
                // On success, the builder's array replaces the preset two-byte default.
                ret = objsinkcapextdmsg.SinkLoadCharacteristicsCongiguration(PercentageOverload_10percent, OverloadPeriod_20mS, DutyCycle_5percent, VbusVoltageDroop);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Each of the three flags defaults to false. The builder packs them into the returned
        /// byte.
        /// </summary>
        [HttpGet("SINKCAPEXTDMSG/ComplianceConfiguration_Sink")]
        public byte ComplianceConfiguration_Sink(bool LPS = false, bool PS1 = false, bool PS2 = false)
        {
            byte ret = 0;
            try
            {
                ret = objsinkcapextdmsg.ComplianceConfiguration_Sink(LPS,PS1,PS2);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Five optional flags, all false by default, which the builder packs into one byte.
        /// </summary>
        [HttpGet("SINKCAPEXTDMSG/SinkModeConfiguration")]
        public byte SinkModeConfiguration(bool PPSChargingSupported = false, bool VbusPowered = false, bool MainsPowered = false, bool BatteryPowered = false, bool BatteryEssentiallyUnlimited = false)
        {
            byte ret = 0;
            try
            {
                ret = objsinkcapextdmsg.SinkModeConfiguration(PPSChargingSupported, VbusPowered, MainsPowered, BatteryPowered, BatteryEssentiallyUnlimited);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        // sink capability functions

        [HttpGet("SinkCapability")]
        public void SinkCapability()
        {
            try
            {
                objsinkcap = new SinkCapability();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        [HttpGet("SINKCAP/getbytedata")]
        public List<uint> GetSINKCAPByteData()
        {
            // The sink capability builder returns uint words, so the fallback list is typed uint
            // as well.
            List<uint> dataList = new List<uint>();
            try
            {
                dataList = objsinkcap.GetByteData();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return dataList;
        }
        [HttpGet("SINKCAP/ClearDataObjects")]
        public bool ClearSINKCAPDataObjects()
        {
            bool ret = false;
            try
            {
                // Returns the builder's own result, unlike the REQMSG clear endpoint, which always
                // answers with its initial false.
                ret = objsinkcap.ClearDataObjects();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// This overload is bound only to SINKCAP/AddFixedSupply. The same C# name under SOURCECAP
        /// has a different parameter list and targets objsourcecap.
        /// </summary>
        [HttpGet("SINKCAP/AddFixedSupply")]
        public bool AddFixedSupply(uint Volt_50mV_Unit, uint OperationalCurrent_10mA_Unit,
           uint FRSwap_USBTypecCurrent = 0, bool enDualRolePower = false, bool HigherCapability = false, bool externallyPowered = false,
           bool USBCommCapable = false, bool enDualRoleData = false)
        {
            bool ret = false;
            try
            {
                // FRSwap_USBTypecCurrent defaults to 0 and the five flags to false. All eight
                // values are forwarded in declaration order.
                ret = objsinkcap.AddFixedSupply(Volt_50mV_Unit, OperationalCurrent_10mA_Unit, FRSwap_USBTypecCurrent, enDualRolePower,
                HigherCapability, externallyPowered, USBCommCapable, enDualRoleData);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Maximum voltage comes before minimum in both the action and the builder call.
        /// </summary>
        [HttpGet("SINKCAP/AddVariableSupply")]
        public bool AddVariableSupply(uint MaxVolt_50mV_Unit, uint MinVolt_50mV_Unit,
          uint OperationalCurrent_10mA_Unit)
        {
            bool ret = false;
            try
            {
                ret = objsinkcap.AddVariableSupply(MaxVolt_50mV_Unit, MinVolt_50mV_Unit, OperationalCurrent_10mA_Unit);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// The third value is a power figure rather than a current. It is forwarded unchanged, like
        /// the rest.
        /// </summary>
        [HttpGet("SINKCAP/AddBatterySupply")]
        public bool AddBatterySupply(uint MaxVolt_50mV_Unit, uint MinVolt_50mV_Unit,
         uint OperationalPower_250mW_Unit)
        {
            bool ret = false;
            try
            {
                ret = objsinkcap.AddBatterySupply(MaxVolt_50mV_Unit, MinVolt_50mV_Unit, OperationalPower_250mW_Unit);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// The sink version takes three values. The SOURCECAP overload adds a required
        /// PPS_Power_Limited flag.
        /// </summary>
        [HttpGet("SINKCAP/AddPpsApdo")]
        public bool AddPpsApdo(uint MaxVolt_100mV_Unit, uint MinVolt_100mV_Unit,
                    uint MaxCurrent_50mA_Unit)
        {
            bool ret = false;
            try
            {
                ret = objsinkcap.AddPpsApdo(MaxVolt_100mV_Unit, MinVolt_100mV_Unit, MaxCurrent_50mA_Unit);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Raw 32-bit value passed as is. Nothing is returned, so success can only be checked by
        /// reading the data back.
        /// </summary>
        [HttpGet("SINKCAP/AddPdoRawData")]
        public void SinkcapAddPdoRawData(uint data)
        {
            try
            {
                objsinkcap.AddPdoRawData(data);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        /// <summary>
        /// The decoded header stays in objsinkcap, and the response body is empty.
        /// </summary>
        [HttpGet("SINKCAP/PDMessageHeaderNameValuePair")]
        public void SinkcapPDMessageHeaderNameValuePair(PDMessage pdoMessage)
        {
            try
            {
                objsinkcap.PDMessageHeaderNameValuePair(pdoMessage);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        /// <summary>
        /// Decodes the message payload into the sink builder. This name has no second definition in
        /// this class, unlike most PDMessage endpoints.
        /// </summary>
        [HttpGet("SINKCAP/PDMessagePayLoadNameValuePair")]
        public void PDMessagePayLoadNameValuePair(PDMessage pdoMessage)
        {
            try
            {
                objsinkcap.PDMessagePayLoadNameValuePair(pdoMessage);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        /// <summary>
        /// Replaces the shared source capabilities extended builder with an empty one.
        /// </summary>
        [HttpGet("SourceCapabilitiesExtendedMessages")]
        public void SourceCapabilitiesExtendedMessages()
        {
            try
            {
                objsourcecapextdmsg = new SourceCapabilitiesExtendedMessages();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        [HttpGet("SOURCECAPEXTDMSG/getbytedata")]
        public List<byte> GetSOURCECAPEXTDMSGByteData()
        {
            // Empty byte list fallback, returned when the builder is missing or throws.
            List<byte> dataList = new List<byte>();
            try
            {
                dataList = objsourcecapextdmsg.GetListOfByteData();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return dataList;
        }
        [HttpGet("SOURCECAPEXTDMSG/ClearDataObjects")]
        public bool ClearSOURCECAPEXTDMSGDataObjects()
        {
            bool ret = false;
            try
            {
                ret = objsourcecapextdmsg.ClearDataObjects();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Ten byte values. Unlike AddSinkCaps, the builder result here is a bool, not a byte list.
        /// </summary>
        [HttpGet("SOURCECAPEXTDMSG/AddSrcCap")]
        public bool AddSrcCap(byte VID, byte PID, byte XID, byte FW_Version, byte HW_Version,
    byte Holdup_Time, byte Touch_Temperature, byte NumberofBatteries, byte SourcePDP, byte EPRSourcePDP)
        {
            bool ret = false;
            try
            {
                ret = objsourcecapextdmsg.AddSrcCap(VID,PID,XID,FW_Version,HW_Version,
                    Holdup_Time, Touch_Temperature, NumberofBatteries, SourcePDP, EPRSourcePDP);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Both values default to 0. The builder combines them into the one returned byte.
        /// </summary>
        [HttpGet("SOURCECAPEXTDMSG/VoltageRegulationConfiguration")]
        public byte VoltageRegulationConfiguration(uint loadStep = 0,uint IoC = 0)
        {
            byte ret = 0;
            try
            {
                ret = objsourcecapextdmsg.VoltageRegulationConfiguration(loadStep, IoC);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Same flag names as the sink version, but this one goes to the source builder's
        /// ComplianceConfiguration.
        /// </summary>
        [HttpGet("SOURCECAPEXTDMSG/ComplianceConfiguration")]
        public byte ComplianceConfiguration(bool LPS = false,bool PS1 = false,bool PS2 = false)
        {
            byte ret = 0;
            try
            {
                ret = objsourcecapextdmsg.ComplianceConfiguration(LPS,PS1,PS2);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Three optional flags packed by the builder into one byte. 0 is also what a failure
        /// returns.
        /// </summary>
        [HttpGet("SOURCECAPEXTDMSG/TouchCurrentConfiguration")]
        public byte TouchCurrentConfiguration(bool LowTouch = false, bool GroundPinSupported = false, bool GroundPinforEarth = false)
        {
            byte ret = 0;
            try
            {
                ret = objsourcecapextdmsg.TouchCurrentConfiguration(LowTouch, GroundPinSupported, GroundPinforEarth);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// The three peak-current endpoints share one signature and differ only in which builder
        /// method they call.
        /// </summary>
        [HttpGet("SOURCECAPEXTDMSG/PeakCurrent_1_Configuration")]
        public byte[] PeakCurrent_1_Configuration(uint PercentageOverload_10percent,uint OverloadPeriod_20mS,uint DutyCycle_5percent,bool VbusVoltageDroop = false)
        {
            // The two-zero-byte preset is the response when the builder call throws.
            byte[] ret = new byte[2];
            try
            {
                ret = objsourcecapextdmsg.PeakCurrent_1_Configuration(PercentageOverload_10percent,OverloadPeriod_20mS,DutyCycle_5percent, VbusVoltageDroop);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Same inputs as PeakCurrent_1_Configuration, routed to the builder's second peak-current
        /// method.
        /// </summary>
        [HttpGet("SOURCECAPEXTDMSG/PeakCurrent_2_Configuration")]
        public byte[] PeakCurrent_2_Configuration(uint PercentageOverload_10percent, uint OverloadPeriod_20mS, uint DutyCycle_5percent, bool VbusVoltageDroop = false)
        {
            byte[] ret = new byte[2];
            try
            {
                ret = objsourcecapextdmsg.PeakCurrent_2_Configuration(PercentageOverload_10percent, OverloadPeriod_20mS, DutyCycle_5percent, VbusVoltageDroop);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Third peak-current setting, with the same two-byte fallback.
        /// </summary>
        [HttpGet("SOURCECAPEXTDMSG/PeakCurrent_3_Configuration")]
        public byte[] PeakCurrent_3_Configuration(uint PercentageOverload_10percent, uint OverloadPeriod_20mS, uint DutyCycle_5percent, bool VbusVoltageDroop = false)
        {
            byte[] ret = new byte[2];
            try
            {
                ret = objsourcecapextdmsg.PeakCurrent_3_Configuration(PercentageOverload_10percent, OverloadPeriod_20mS, DutyCycle_5percent, VbusVoltageDroop);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// The three input flags default to false. The builder's packed byte is returned.
        /// </summary>
        [HttpGet("SOURCECAPEXTDMSG/SoucreInputsConfiguration")]
        public byte SoucreInputsConfiguration(bool externalSupply = false,bool externalSupplyConstrained = false,bool InternalBattery = false)
        {
            byte ret = 0;
            try
            {
                ret = objsourcecapextdmsg.SoucreInputsConfiguration(externalSupply, externalSupplyConstrained,InternalBattery);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }

        // source capability functions

        [HttpGet("SourceCapability")]
        public void SourceCapability()
        {
            try
            {
                objsourcecap = new SourceCapability(false);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        [HttpGet("SOURCECAP/getbytedata")]
        public List<uint> GetSOURCECAPByteData()
        {
            // Empty uint list fallback for a missing builder or a failed read.
            List<uint> dataList = new List<uint>();
            try
            {
                dataList = objsourcecap.GetByteData();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return dataList;
        }
        [HttpGet("SOURCECAP/ClearDataObjects")]
        public bool ClearSOURCECAPDataObjects()
        {
            bool ret = false;
            try
            {
                ret = objsourcecap.ClearDataObjects();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }

        /// <summary>
        /// The source overload of AddFixedSupply, bound to the SOURCECAP route. peakCurrent
        /// defaults to the enum's zero value.
        /// </summary>
        [HttpGet("SOURCECAP/AddFixedSupply")]
        public bool AddFixedSupply(uint Volt_50mV_Unit, uint MaxCurrent_10mA_Unit,
           bool enDualRolePower = false, bool supportUSBSuspend = false, bool externallyPowered = false,
           bool USBCommCapable = false, bool enDualRoleData = false, bool supUnChunkedExt = false, PeakCurrentCapability peakCurrent = 0)
        {
            bool ret = false;
            try
            {
                // The final argument is fixed at false here, so the builder receives ten values
                // although the client supplies at most nine.
                ret = objsourcecap.AddFixedSupply(Volt_50mV_Unit, MaxCurrent_10mA_Unit, enDualRolePower,
                supportUSBSuspend, externallyPowered, USBCommCapable, enDualRoleData, supUnChunkedExt, peakCurrent, false);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// The C# name has a Sourcecap prefix to avoid clashing with the sink AddVariableSupply,
        /// which has the same parameter types.
        /// </summary>
        [HttpGet("SOURCECAP/AddVariableSupply")]
        public bool SourcecapAddVariableSupply(uint MaxVolt_50mV_Unit, uint MinVolt_50mV_Unit,
          uint MaxCurrent_10mA_Unit)
        {
            bool ret = false;
            try
            {
                ret = objsourcecap.AddVariableSupply(MaxVolt_50mV_Unit, MinVolt_50mV_Unit, MaxCurrent_10mA_Unit);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Named with a prefix for the same reason. The third value is a maximum power figure,
        /// forwarded unchanged.
        /// </summary>
        [HttpGet("SOURCECAP/AddBatterySupply")]
        public bool SourcecapAddBatterySupply(uint MaxVolt_50mV_Unit, uint MinVolt_50mV_Unit,
         uint MaxPower_250mW_Unit)
        {
            bool ret = false;
            try
            {
                ret = objsourcecap.AddBatterySupply(MaxVolt_50mV_Unit, MinVolt_50mV_Unit, MaxPower_250mW_Unit);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// PPS_Power_Limited has no default, so it distinguishes this overload from the sink
        /// AddPpsApdo and is forwarded as the fourth argument.
        /// </summary>
        [HttpGet("SOURCECAP/AddPpsApdo")]
        public bool AddPpsApdo(uint MaxVolt_100mV_Unit, uint MinVolt_100mV_Unit,
                    uint MaxCurrent_50mA_Unit, bool PPS_Power_Limited)
        {
            bool ret = false;
            try
            {
                ret = objsourcecap.AddPpsApdo(MaxVolt_100mV_Unit, MinVolt_100mV_Unit, MaxCurrent_50mA_Unit, PPS_Power_Limited);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// The route says AVS, but the builder method called is AddEPRAVSApdo. PPS defaults to
        /// Adjustable_Voltage_Supply.
        /// </summary>
        [HttpGet("SOURCECAP/AddAVSApdo")]
        public bool AddAVSApdo(uint MaxVolt_100mV_Unit, uint MinVolt_100mV_Unit, uint PDP_1W_Unit,
                                    ProgrammablePowerSupplyType PPS = ProgrammablePowerSupplyType.Adjustable_Voltage_Supply)
        {
            bool ret = false;
            try
            {
                // The third argument is fixed at 1, so clients of this endpoint cannot change it.
                // PDP_1W_Unit is moved to fourth position.
                ret = objsourcecap.AddEPRAVSApdo(MaxVolt_100mV_Unit, MinVolt_100mV_Unit, 1, PDP_1W_Unit, PPS);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// The raw value is added to the source builder, with no result returned to the client.
        /// </summary>
        [HttpGet("SOURCECAP/AddPdoRawData")]
        public void SourcecapAddPdoRawData(uint data)
        {
            try
            {
                objsourcecap.AddPdoRawData(data);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        /// <summary>
        /// The decoded header is kept inside objsourcecap, and the response has no body.
        /// </summary>
        [HttpGet("SOURCECAP/PDMessageHeaderNameValuePair")]
        public void SourcecapPDMessageHeaderNameValuePair(PDMessage pdoMessage)
        {
            try
            {
                objsourcecap.PDMessageHeaderNameValuePair(pdoMessage);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        /// <summary>
        /// Despite the Sinkcap prefix in its C# name, this action answers
        /// SOURCECAP/PDMessagePDONameValuePair and works on objsourcecap.
        /// </summary>
        [HttpGet("SOURCECAP/PDMessagePDONameValuePair")]
        public void SinkcapPDMessagePDONameValuePair(PDMessage pdoMessage)
        {
            try
            {
                objsourcecap.PDMessagePDONameValuePair(pdoMessage);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        /// <summary>
        /// Replaces the shared status extended builder, discarding any status data built before.
        /// </summary>
        [HttpGet("StatusExtendedMessages")]
        public void StatusExtendedMessages()
        {
            try
            {
                objstatusextdmsg = new StatusExtendedMessages();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
        }
        [HttpGet("STATUSEXTDMSG/getbytedata")]
        public List<byte> GetSTATUSEXTDMSGByteData()
        {
            // Empty byte list fallback, the same as the other extended-message builders.
            List<byte> dataList = new List<byte>();
            try
            {
                dataList = objstatusextdmsg.GetListOfByteData();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return dataList;
        }
        [HttpGet("STATUSEXTDMSG/ClearDataObjects")]
        public bool ClearSTATUSEXTDMSGDataObjects()
        {
            bool ret = false;
            try
            {
                ret = objstatusextdmsg.ClearDataObjects();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Both values bind from the query string as bytes. A response list that stays empty means
        /// the builder call failed.
        /// </summary>
        [HttpGet("STATUSEXTDMSG/AddStatusMsg")]
        public List<byte> AddStatusMsg(byte InternalTemperature, byte PersentBatteryInput)
        {
            // An empty list is returned when objstatusextdmsg is null or the builder throws.
            List<byte> ret = new List<byte>();
            try
            {
                ret = objstatusextdmsg.AddStatusMsg(InternalTemperature);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Four optional input flags, false unless given, which the builder packs into one byte.
        /// </summary>
        [HttpGet("STATUSEXTDMSG/PresentInputConfiguration")]
        public byte PresentInputConfiguration(bool ExternalPower = false,bool ExternalPowerACDC = false,bool InternalBatterySource = false,bool InternalNonBatterySource=false)
        {
            byte ret = 0;
            try
            {
                ret = objstatusextdmsg.PresentInputConfiguration(ExternalPower, ExternalPowerACDC, InternalBatterySource, InternalNonBatterySource);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Four event flags, forwarded in declaration order. A 0 result may mean either no flags
        /// set or a failure.
        /// </summary>
        [HttpGet("STATUSEXTDMSG/EventFlagsConfiguration")]
        public byte EventFlagsConfiguration(bool OCPEvent = false, bool OTPEvent = false, bool OVPEvent = false, bool CFMode = false)
        {
            byte ret = 0;
            try
            {
                ret = objstatusextdmsg.EventFlagsConfiguration(OCPEvent, OTPEvent, OVPEvent, CFMode);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// A single uint value that the builder reduces to the returned status byte.
        /// </summary>
        [HttpGet("STATUSEXTDMSG/TemperatureStatusConfiguration")]
        public byte TemperatureStatusConfiguration(uint TemperatureStatus)
        {
            byte ret = 0;
            try
            {
                ret = objstatusextdmsg.TemperatureStatusConfiguration(TemperatureStatus);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Five power-limit flags. Their order in the builder call must match the order declared
        /// here.
        /// </summary>
        [HttpGet("STATUSEXTDMSG/PowerStatusConfiguration")]
        public byte PowerStatusConfiguration(bool SourcePowerLtdCableSupportedCurrent = false, bool SourcePowerLtdAvailability = false, bool SourcePowerLtdInsufficientExternalPower = false, bool SourcePowerLtdEventFlags = false, bool SourcePowerLtdTemperature = false)
        {
            byte ret = 0;
            try
            {
                ret = objstatusextdmsg.PowerStatusConfiguration(SourcePowerLtdCableSupportedCurrent, SourcePowerLtdAvailability, SourcePowerLtdInsufficientExternalPower, SourcePowerLtdEventFlags, SourcePowerLtdTemperature);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, e.ToString());
            }
            return ret;
        }
    }
}
