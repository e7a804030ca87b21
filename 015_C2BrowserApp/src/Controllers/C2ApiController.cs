/*
 * Turns each HTTP call under api/C2Api into one call on a single shared automation controller, and
 * returns that controller's status code, value or object as the response. Parameters are passed
 * through unchanged, and the actions add little of their own: GetC2Connection rejects blank
 * addresses, GetPDMessages copies the message list, and StopCapture can save the trace. Several
 * senders and setters take no message payload and instead pass message objects held in static
 * C2ApiLib fields, so those fields must hold the wanted content before the call. StopCapture
 * records the saved trace path, which GetCaptureFilenameWithPath reads later, so those two must be
 * called in that order. Most actions write a Start entry to the framework debug log.
 */
using Microsoft.AspNetCore.Mvc;
using IxneRio;
using System.Collections.Generic;
using SelvaDex;
namespace C2BrowserApp.Controllers
{
    /// <summary>
    /// All routes are relative to "api/C2Api". Each action hands on to the program's automation
    /// controller (ControllerHelper.C2PythonController) and answers what it returns.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]

    public class C2ApiController : ControllerBase
    {
        /// <summary>
        /// This is read on each access rather than cached, so every action uses whatever instance
        /// Helpers.ControllerHelper holds at that moment. All requests share that one instance and
        /// any state it keeps between calls.
        /// </summary>
        static BrivatraC2Controller C2 { get { return Helpers.ControllerHelper.C2PythonController; } }

        [HttpGet("GetBrivatraC2Controller")]
        public void GetBrivatraC2Controller()
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            try
            {
            }
            catch (System.Exception exc)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, exc.ToString());
            }
            finally { AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop"); }
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetC2Connection")]
        public int GetC2Connection(string ipAdds)
        {
            // GetCurrentMethod().Name yields the action's own name, so this entry reads
            // "GetC2Connection - Start". The same pattern produces the Start and Stop entries in
            // the other actions.
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // Both branches overwrite this 0. The result is 1 for a blank address, and otherwise
            // exactly what C2.Initialize returns.
            int res = 0;
            // A null, empty or whitespace-only address returns 1.
            if (string.IsNullOrWhiteSpace(ipAdds))
                res = 1;
            else
                res = C2.Initialize(ipAdds);
            // Stop is logged only on a normal return. An exception from Initialize skips it and
            // passes to the ASP.NET Core pipeline.
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop");
            return res;
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetSerialNumber")]
        public string GetSerialNumber()
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.GetSerialNumber();
        }
        /// <summary>
        /// ControllerPort binds from the query string by enum name or number. Leaving it out
        /// selects PortA, which is the default of every port parameter in this controller.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpGet("Attach")]
        public int Attach(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.Attach(port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("Detach")]
        public int Detach(ControllerPort port = ControllerPort.PortA)
        {
            // No debug log entry is written here, unlike Attach. The code from C2.Detach is
            // returned as is.
            return C2.Detach(port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetPDMessages")]
        public ActionResult<List<PDMessage>> GetPDMessages(ControllerPort port = ControllerPort.PortA)
        {
            List<PDMessage> result = new List<PDMessage>();
            // A copy: the capture's list grows while the answer is written, after this returns.
            result.AddRange(C2.GetPDMessages(port));
            // The ActionResult is built implicitly from the copied list, so the body is a JSON
            // array. List.AddRange throws if C2 returns null instead of a list.
            return result;
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetMeasurementValue")]
        public double GetMeasurementValue(MeasurementChannel channel, double dTimeInSeconds)
        {
            // There is no logging or checking here. The channel and the time go straight to C2, so
            // 0.25 asks for the value at a quarter second.
            return C2.GetMeasurementValue(channel, dTimeInSeconds);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetPresentMeasurementValue")]
        public double GetPresentMeasurementValue(MeasurementChannel channel)
        {
            // This reads the channel's present value instead of one at a given time, with the same
            // pass-through and no logging.
            return C2.GetPresentMeasurementValue(channel);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("StartCapture")]
        public int StartCapture(List<MeasurementChannel> listOfMeasurementChannel = null, int subSamplingRatio = 1000, bool enCableDrop = false, bool bEnableLSADC = true, bool bEnableCCLine = true, int socBufferSize = 1)
        {
            // Each default applies when its query value is absent: a null channel list,
            // sub-sampling ratio 1000, cable drop off, LSADC and CC line on, and buffer size 1.
            // All are forwarded unchanged, so what a null list means is decided by
            // C2.StartCapture.
            return C2.StartCapture(listOfMeasurementChannel, subSamplingRatio, enCableDrop, bEnableLSADC, bEnableCCLine, socBufferSize);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("StopCapture")]
        public int StopCapture(int timeOutInMilliSec = 2000, bool saveCapture = false)
        {
            // The path is cleared first. A stop without saving, or a save whose file is not found,
            // then leaves GetCaptureFilenameWithPath returning an empty string instead of an
            // earlier capture's path.
            C2ApiLib.CaptureFilenameWithPath = "";
            int res = 0;
            // The timeout is in milliseconds. Unless saving throws, this code is what the action
            // returns, whether or not the file is found.
            res = C2.StopCapture(timeOutInMilliSec);
            System.Threading.Thread.Sleep(1);
            if (saveCapture)
            {
                // DateTime.Now.ToString() follows the server culture. Hyphens, colons, spaces and
                // slashes become underscores, so text shaped like d/m/y h:m:s turns into
                // API_d_m_y_h_m_s. Other separators a culture uses, such as dots, stay. Two saves
                // within the same displayed second get the same name.
                string InitialCaptureFilename = "API_" + System.DateTime.Now.ToString().Replace('-', '_').Replace(':', '_').Replace(' ', '_').Replace('/', '_');
                // Saving goes through Helpers.ControllerHelper.C2Engine, not C2. The existence
                // check below succeeds only if the file written here is the base name plus
                // .grltrace in that same folder.
                Helpers.ControllerHelper.C2Engine.SaveCaptureFile(USB_PDModule.ModuleHelper.DirSignalPath, InitialCaptureFilename);
                // The directory and the name are joined by plain concatenation, so DirSignalPath
                // must already end with a path separator or the file name is glued onto the folder
                // name.
                // The trace is saved with the .grltrace extension.
                C2ApiLib.CaptureFilenameWithPath = USB_PDModule.ModuleHelper.DirSignalPath + InitialCaptureFilename + ".grltrace";
                // The path is kept only when the file is present; otherwise it is reported as empty.
                if (!System.IO.File.Exists(C2ApiLib.CaptureFilenameWithPath))
                    C2ApiLib.CaptureFilenameWithPath = "";
            }
            // The result is still the StopCapture code. A missing file shows up only as the empty
            // path.
            return res;
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetCaptureFilenameWithPath")]
        public string GetCaptureFilenameWithPath()
        {
            // This reads the static field set by StopCapture, which is shared across all requests.
            // A caller wanting the trace path must first call StopCapture with saveCapture true.
            // After a stop without saving, or one whose file was not found, the value is empty.
            return C2ApiLib.CaptureFilenameWithPath;
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetPDMessage")]
        public object GetPDMessage(ControllerPort port = ControllerPort.PortA, MsgType msgType = MsgType.GoodCRC)
        {
            PDMessage ReqMsg = null;
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // The as-cast gives null when C2 returns something other than a PDMessage. By default
            // ASP.NET Core sends a null action result as an empty 204 response. Because the return
            // type is object, a found message is serialized with its runtime PDMessage properties.
            ReqMsg = C2.GetPDMessage(port, msgType) as PDMessage;
            return ReqMsg;
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetTimeAtVoltageValue")]        
        public double GetTimeAtVoltageValue(int channel, double startTime = 0.0, int timeIntervalInSec = 10, double thresholdVal=0.0, bool isRisingEdge = false)
        {
            double res = 0.0;
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // Here channel is a plain int, not the MeasurementChannel used by the other
            // measurement actions. With no query values, the call passes start time 0.0, a 10
            // second interval, threshold 0.0 and isRisingEdge false.
            res = C2.GetTimeAtVoltageValue(channel, startTime, timeIntervalInSec, thresholdVal, isRisingEdge);
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop");
            return res;
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetConnectionStatus")]
        public int GetConnectionStatus()
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // This and the two status getters after it return C2's integer code untouched. What
            // each number means is defined by C2, not here.
            return C2.GetConnectionStatus();
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetCommandExecutionStatus")]
        public int GetCommandExecutionStatus()
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.GetCommandExecutionStatus();
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetCaptureStatus")]
        public int GetCaptureStatus()
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.GetCaptureStatus();
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetPdStatus")]
        public int GetPdStatus(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.GetPdStatus(port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetControllerMode")]
        public ControllerMode GetControllerMode(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // The ControllerMode enum is written by the JSON serializer as its number unless a
            // string enum converter is configured.
            return C2.GetControllerMode(port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetDutSourceCapability")]
        public NorveVo.SourceCapability GetDutSourceCapability(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // This and the next two getters return C2's NorveVo objects directly as the JSON body,
            // so the shape of the response is set by those types.
            return C2.GetDutSourceCapability(port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetDutSinkCapability")]
        public NorveVo.SinkCapability GetDutSinkCapability(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.GetDutSinkCapability(port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetCableCapability")]
        public NorveVo.VendorDefinedMessage GetCableCapability(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.GetCableCapability(port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetSourceCapabilityFromPDMessageObject")]
        public NorveVo.SourceCapability GetSourceCapabilityFromPDMessageObject(PDMessage pdMsg, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // With [ApiController], the complex pdMsg parameter is inferred to come from the
            // request body even on this GET, while port comes from the query string.
            return C2.GetSourceCapabilityFromPDMessageObject(pdMsg, port);
        }

        [Microsoft.AspNetCore.Mvc.HttpGet("SetRpValue")]
        public int SetRpValue(RpValue rpValue, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.SetRpValue(rpValue, port);
        }

        [Microsoft.AspNetCore.Mvc.HttpGet("SetControllerMode")]
        public int SetControllerMode(ControllerMode mode = ControllerMode.SINK_MODE, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // A call with no query values sets PortA to SINK_MODE.
            return C2.SetControllerMode(mode, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetSinkRequestMessage")]
        public int SetSinkRequestMessage(ControllerPort port=ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // No request message travels with the call. The shared C2ApiLib.objreqmsg is passed
            // instead, the same object SendPdoRequestMessage uses, so it must already hold the
            // wanted request when either action runs.
            return C2.SetSinkRequestMessage(C2ApiLib.objreqmsg, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetSourceCapability")]
        public int SetSourceCapability(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // The shared C2ApiLib.objsourcecap is passed, so whatever it holds at call time is
            // what reaches the port.
            return C2.SetSourceCapability(C2ApiLib.objsourcecap, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetTesterVBUSCapacitance")]
        public void SetTesterVBUSCapacitance(Tester_VBus_Capacitance capacitance)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // There is no port parameter here. As a void action it answers with an empty success
            // response unless C2 throws.
            C2.SetTesterVBUSCapacitance(capacitance);
            return;
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetSinkCapability")]
        public int SetSinkCapability(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // The shared C2ApiLib.objsinkcap is passed in the same way as the source capability
            // above.
            return C2.SetSinkCapability(C2ApiLib.objsinkcap, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SendPdoRequestMessage")]
        public int SendPdoRequestMessage(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // This sends the same objreqmsg that SetSinkRequestMessage passes, so setting and
            // sending a request share one object.
            return C2.SendPdoRequestMessage(C2ApiLib.objreqmsg, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SendVendorDefinedMessage")]
        public int SendVendorDefinedMessage(SOP_TYPE sopType = SOP_TYPE.SOP, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // C2ApiLib.objVendDef is one object used by this action, by
            // SetVendorDefinedMessageResponse and by UseTesterCable. Changing it for one changes
            // what the others pass. sopType defaults to SOP.
            return C2.SendVendorDefinedMessage(C2ApiLib.objVendDef, sopType, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetVendorDefinedMessageResponse")]
        public int SetVendorDefinedMessageResponse(VDM_CMD cmdType, SOP_TYPE sopType = SOP_TYPE.SOP, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // cmdType has no default. The shared vendor object and the SOP type are passed along
            // with it.
            return C2.SetVendorDefinedMessageResponse(cmdType, C2ApiLib.objVendDef, sopType, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetSourceCapabilityExtended")]
        public int SetSourceCapabilityExtended(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // Extended source capabilities come from their own shared field, objsourcecapextdmsg.
            // The sink version below uses objsinkcapextdmsg in the same way.
            return C2.SetSourceCapabilityExtended(C2ApiLib.objsourcecapextdmsg, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetSinkCapabilityExtended")]
        public int SetSinkCapabilityExtended(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.SetSinkCapabilityExtended(C2ApiLib.objsinkcapextdmsg, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SendControlMessage")]
        public int SendControlMessage(MsgType msg, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // msg has no default here, unlike GetPDMessage where GoodCRC is assumed, so the caller
            // has to give it in the query.
            return C2.SendControlMessage(msg, port);
        }

        [Microsoft.AspNetCore.Mvc.HttpGet("ConfigureControlMessageResponse")]
        public int ConfigureControlMessageResponse(MsgType receivedMessageType, ResponderMessageType responseMessageType, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // The received type and the response type are passed to C2 for the given port. Neither
            // has a default.
            return C2.ConfigureControlMessageResponse(receivedMessageType, responseMessageType, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetBatteryStatusMessage")]
        public int SetBatteryStatusMessage(NorveVo.BatteryStatusMesaage batteryStatusMesaage, BatteryStatus batteryStatus, bool InvalidBatteryReference = false, bool BatteryisPresent = false, double BatteryPresentCapacity = 0.0, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // BatteryStatusMesaage is a complex type, so [ApiController] binds it from the request
            // body. The status, flags, capacity and port come from the query, where the flags
            // default to false and the capacity to 0.0.
            return C2.SetBatteryStatusMessage(batteryStatusMesaage, batteryStatus, InvalidBatteryReference, BatteryisPresent, BatteryPresentCapacity, port);
        }

        [Microsoft.AspNetCore.Mvc.HttpGet("UseTesterCable")]
        public int UseTesterCable(ControllerPort port = ControllerPort.PortA, EmulateCableOn emulateCableOn = EmulateCableOn.SourcePort)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // The shared objVendDef is passed with the port and EmulateCableOn, which defaults to
            // SourcePort. UseTypeCCable below takes only the port and no vendor object.
            return C2.UseTesterCable(C2ApiLib.objVendDef, port, emulateCableOn);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("UseTypeCCable")]
        public int UseTypeCCable(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.UseTypeCCable(port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetVbusVoltage")]
        public int SetVbusVoltage(double voltageInVolt, double currentLimitInAmps, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // Voltage is in volts and the limit in amps, so 9 V at 3 A is passed as 9.0 and 3.0.
            // Neither value is range-checked here.
            return C2.SetVbusVoltage(voltageInVolt, currentLimitInAmps, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetEloadCurrent")]
        public int SetEloadCurrent(double voltageInVolts, double maxCurrentInAmps, SwitchState state, EloadChannel channel, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // Voltage, maximum current, switch state and channel are all required and are
            // forwarded in the order C2 takes them.
            return C2.SetEloadCurrent(voltageInVolts, maxCurrentInAmps, state, channel, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetEloadCurrentRange")]
        public int SetEloadCurrentRange(double LoadStart_Amps, double LoadStop_Amps, int LoadStep_MilliAmps, int StepIntervalMilliSec, EloadMode LoadMode, double LoadStopCondition_VoltageDropMin_Volts, EloadChannel channel, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // Start and stop are in amps, but the step is in milliamps and the interval in
            // milliseconds. A sweep from 0.5 A to 1.5 A in 0.1 A steps every 50 ms is therefore
            // passed as 0.5, 1.5, 100 and 50.
            return C2.SetEloadCurrentRange(LoadStart_Amps, LoadStop_Amps, LoadStep_MilliAmps, StepIntervalMilliSec, LoadMode, LoadStopCondition_VoltageDropMin_Volts, channel, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetEloadState")]
        public int SetEloadState(EloadChannel channel, SwitchState state, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.SetEloadState(channel, state, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetVbusSwitch")]
        public int SetVbusSwitch(SwitchState state)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // This switch has no port parameter, unlike the Eload setters above.
            return C2.SetVbusSwitch(state);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetNotToSendRequestMessageResponse")]
        public int SetNotToSendRequestMessageResponse(MsgType msgType, bool dontSendResponse, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.SetNotToSendRequestMessageResponse(msgType, dontSendResponse, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("CreatePlotDisplayList")]
        public List<MeasurementChannel> CreatePlotDisplayList(MeasurementChannel channel = MeasurementChannel.IA)
        {
            List<MeasurementChannel> res = new List<MeasurementChannel>();
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // The empty list is replaced by C2's list, so the response is exactly what
            // C2.CreatePlotDisplayList returns. The channel defaults to IA.
            res = C2.CreatePlotDisplayList(channel);
            return res;
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("AddPlotDisplayList")]
        public List<MeasurementChannel> AddPlotDisplayList(MeasurementChannel channel)
        {
            List<MeasurementChannel> res = new List<MeasurementChannel>();
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // As above, the response is C2's list after adding the channel. A null from C2 would
            // be sent as an empty 204 response.
            res = C2.AddPlotDisplayList(channel);
            return res;
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetTesterAsQuickChargeSink")]
        public int SetTesterAsQuickChargeSink(bool enableQCMode, bool enablePDSupportInQCMode)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.SetTesterAsQuickChargeSink(enableQCMode, enablePDSupportInQCMode);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetQCVoltageChangeRequest")]
        public int SetQCVoltageChangeRequest(int Voltage)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // Voltage is an int here, unlike the double volts of SetVbusVoltage. Its unit is not
            // stated in this code.
            return C2.SetQCVoltageChangeRequest(Voltage);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetBISTSharedTestEntryMode")]
        public bool SetBISTSharedTestEntryMode(BIST_TYPE bistType = BIST_TYPE.BIST_SHARED_TEST_ENTRY, SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // This returns bool, not an int code, so the JSON body is true or false. The exit
            // action below does the same.
            return C2.SetBISTSharedTestEntryMode(bistType, sopType);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetBISTSharedTestExitMode")]
        public bool SetBISTSharedTestExitMode(BIST_TYPE bistType = BIST_TYPE.BIST_SHARED_TEST_ENTRY, SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.SetBISTSharedTestExitMode(bistType, sopType);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetSnifferMode")]
        public int SetSnifferMode(bool enableSnifferMode, bool IsBRIVATRA_SPL_TestCable_UsedOnBothC2Ports = false)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.SetSnifferMode(enableSnifferMode, IsBRIVATRA_SPL_TestCable_UsedOnBothC2Ports);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetQCVoltageIncrementRequest_200mV")]
        public int SetQCVoltageIncrementRequest_200mV()
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // There are no parameters. Each call is one request to C2, so several steps need
            // several calls, and the decrement below works the same way.
            return C2.SetQCVoltageIncrementRequest_200mV();
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetQCVoltageDecrementRequest_200mV")]
        public int SetQCVoltageDecrementRequest_200mV()
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            return C2.SetQCVoltageDecrementRequest_200mV();
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("WaitFor")]
        public void WaitFor(int waitTimeMilli)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // The HTTP response is sent only after C2.WaitFor returns. A client timeout shorter
            // than waitTimeMilli can end the request first.
            C2.WaitFor(waitTimeMilli);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SendFRSwapSignal")]
        public void SendFRSwapSignal()
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            C2.SendFRSwapSignal();
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetFRSwapDetection")]
        public void SetFRSwapDetection(bool isFRSwapEnable = true)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // A bare call passes true, so false must be given in the query to turn detection off.
            C2.SetFRSwapDetection(isFRSwapEnable);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("SetVconnLoadCurrent")]
        public int SetVconnLoadCurrent(double Vconn_Current, VCONNLoading vCONNLoading = VCONNLoading.VCONN_LOAD_CURRENT_100mA, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // The current value and the VCONNLoading choice are both forwarded. The latter
            // defaults to VCONN_LOAD_CURRENT_100mA.
            return C2.SetVconnLoadCurrent(Vconn_Current, vCONNLoading, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetTotalPDMessageCount")]
        public int GetTotalPDMessageCount(ControllerPort port=ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // This gives the count for one port. GetPDMessageFromIndex takes an index into the
            // same port's messages.
            return C2.GetTotalPDMessageCount(port);
        }
        [Microsoft.AspNetCore.Mvc.HttpGet("GetPDMessageFromIndex")]
        public PDMessage GetPDMessageFromIndex(int iMsgInd, ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // The index goes to C2 without a range check here.
            return C2.GetPDMessageFromIndex(iMsgInd, port);
        }
        [Microsoft.AspNetCore.Mvc.HttpDelete("ClearPDMessages")]
        public int ClearPDMessages(ControllerPort port = ControllerPort.PortA)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // This is mapped to HTTP DELETE rather than GET. The returned int comes from C2.
            return C2.ClearPDMessages(port);
        }
        [Microsoft.AspNetCore.Mvc.HttpDelete("ClearPlotDisplayList")]
        public List<MeasurementChannel> ClearPlotDisplayList()
        {
            List<MeasurementChannel> channelList = new List<MeasurementChannel>();
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugLogs, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start");
            // Also mapped to DELETE. It returns the list C2 reports after clearing, which replaces
            // the empty list made above.
            channelList = C2.ClearPlotDisplayList();
            return channelList;
        }
    }
}
