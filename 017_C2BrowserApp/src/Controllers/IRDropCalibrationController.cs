/*
 * Exposes IR-drop cable calibration over HTTP. It reads per-location calibration data with a
 * freshly computed VBUS impedance, reads and stores calibration settings, runs a calibration, and
 * reports the status text, the log text and the log file. State is shared through
 * ControllerHelper: the property bag holds the last submitted settings, and C2Engine.objInitIRDrop
 * supplies slopes, status text and the log file location. The static calibstatus field carries the
 * result of the last PUT through to the status GET.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using AppFrameWork.PropertyNames;
using static AppFrameWork.AppConstants;
using AppFrameWork;
using AppFrameWork.WebAppModels;
using C2BrowserApp.Helpers;
using Microsoft.AspNetCore.Cors;
using SelvaDex;
using BeltaRex.SysData;
using BeltaRex.PD_Helper;

namespace C2BrowserApp.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [EnableCorsAttribute(("MyPolicy"))]
    public class IRDropCalibrationController : ControllerBase
    {
        /// <summary>
        /// Captures the PropertyBag instance held by ControllerHelper when the controller is
        /// created, so reads and writes here go to that instance.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;

        [HttpGet("GetIRDropCalibrationTableValues")]
        public Dictionary<IrDropCableLocation, CustomizedCableIRDrop> GetIRDropCalibrationTableValues()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.REMOTECALL);
            // When objInitIRDrop is null the loop is skipped, and the stored VbusImpedance values
            // are returned as they are.
            if (ControllerHelper.C2Engine.objInitIRDrop != null)
            {

                double epdslope = 0;
                double ipdslope = 0;
                // Calculate_VSlope_ISlope fills epdslope and ipdslope through ref for the main
                // eload channel, using the VBus and Max ADC channels.
                ControllerHelper.C2Engine.objInitIRDrop.Calculate_VSlope_ISlope(EloadChannel.Eload_Main, ref epdslope, ref ipdslope, LSADC_Channel.VBus, LSADC_Channel.Max);
                foreach (var IrCal in BoardCaliData.CustomizedCableIRDrop_CalData)
                {

                    IrDropCableLocation IrLocation = IrCal.Key;
                    double vbusImpedance = 0.0;
                    // C2Mini divides by 2^16 and other application types by 2^12. For example,
                    // with VBUSresistancePA 4096 and both slopes 1, the other types give
                    // 4096000/4096 = 1000, while C2Mini gives 4096000/65536 = 62.5.
                    if (FWAppObj.FWHost.ApplicationType == AppType.C2Mini)
                    {
                        vbusImpedance = IrCal.Value.VBUSresistancePA * (epdslope * 1000) / (ipdslope * Math.Pow(2, 16));
                    }
                    else
                    {
                        vbusImpedance = IrCal.Value.VBUSresistancePA * (epdslope * 1000) / (ipdslope * Math.Pow(2, 12));
                    }

                    // The int cast truncates toward zero, so 62.5 becomes 62. The result is
                    // written into the calibration dictionary itself, so it persists after this
                    // call.
                    IrCal.Value.VbusImpedance = (int)vbusImpedance;
                }
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.REMOTECALL);

            // Returns the BoardCaliData dictionary itself, keyed by cable location, rather than a
            // copy built here.
            return BoardCaliData.CustomizedCableIRDrop_CalData;
        }

        [HttpGet("GetIRDropCalibration")]
        public IRDropCalibrationModel GetIRDropCalibration()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.REMOTECALL);
            // The stored value is dynamic and is converted to IRDropCalibrationModel at run time.
            // A stored object of an incompatible type makes the conversion throw.
            dynamic dIRDropCalibration = _propertyBag.GetPropertyValue(PropertyItem.IRDropCalibration);
            IRDropCalibrationModel irDropCalibration = dIRDropCalibration;
            // CaptureLocation is overwritten with the host's current CableCompensation on every
            // read, so it reflects the host and not the stored settings.
            if (irDropCalibration != null)
                irDropCalibration.CaptureLocation = FWAppObj.FWHost.CableCompensation;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.REMOTECALL);
            return irDropCalibration;
        }
        /// <summary>
        /// Static because ASP.NET Core creates a controller per request, and this must outlive the
        /// PUT that sets it. It holds the string returned by the last calibration or
        /// manual-resistance update and starts empty.
        /// </summary>
        public static string calibstatus = "";

        [HttpGet("GetIrDropCalibrationStatus")]
        public string GetIrDropCalibrationStatus()
        {
             FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.REMOTECALL);
            return calibstatus;
        }

        [HttpGet("GetIrDropLogMessage")]
        public string GetIrDropLogMessage()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.REMOTECALL);

            // Returns the IR-drop object's UpdateStatus text, or an empty string when that object
            // does not exist.
            if (ControllerHelper.C2Engine.objInitIRDrop != null)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.REMOTECALL);
                return ControllerHelper.C2Engine.objInitIRDrop.UpdateStatus;
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.REMOTECALL);
            return "";
        }

        // GetDownloadIrDropFile
        [HttpGet("GetDownloadIrDropFile")]
        public IActionResult GetDownloadIrDropFile()
        {
         FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.REMOTECALL);
            if (ControllerHelper.C2Engine.objInitIRDrop != null)
            {
                if (!string.IsNullOrEmpty(ControllerHelper.C2Engine.objInitIRDrop.LogFileName))
                {
                    // The path is built by plain concatenation, so LogFilePath must already end
                    // with a directory separator.
                    string filepath = ControllerHelper.C2Engine.objInitIRDrop.LogFilePath + ControllerHelper.C2Engine.objInitIRDrop.LogFileName;
                    FileStream fs = new FileStream(filepath, FileMode.Open);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.REMOTECALL);
                    // The FileStreamResult takes ownership of the open stream and disposes it
                    // after the response is sent.
                    return File(fs, "application/octet-stream", Path.GetFileName(filepath));
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.REMOTECALL);
                    // The missing-file case and the missing-object case return the same message,
                    // so a caller cannot tell them apart.
                    return BadRequest("IR drop trace is not available"); 
                }
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.REMOTECALL);
            return BadRequest("IR drop trace is not available");
        }

        [HttpPut("PutIRDropCalibration")]
        public void PutIRDropCalibration([FromBody] IRDropCalibrationModel IRDropCalibration)
        {
            // A null body does nothing and leaves calibstatus unchanged.
            if (IRDropCalibration != null)
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.C2Mini)
                {
                    // On C2Mini a manual resistance skips both the property-bag update and the
                    // calibration run.
                    if (IRDropCalibration.IsAddManualResistance)
                    {
                        calibstatus = ControllerHelper.C2Engine.objInitIRDrop.UpdateManualResistance(IRDropCalibration);
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.REMOTECALL);
                                                         // The settings are stored before calibration runs,
                                                         // so GetIRDropCalibration returns them even while
                                                         // calibration is in progress.
                                                         _propertyBag.UpdateProperty(PropertyItem.IRDropCalibration, IRDropCalibration);
                                                       calibstatus = ControllerHelper.C2Engine.PerformIrDRopCalibration(IRDropCalibration);
                       FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.REMOTECALL);


                    }
                }
                else
                {
                    // Non-C2Mini types never consult IsAddManualResistance and always store the
                    // settings, then run the full calibration.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.REMOTECALL);
                                                      _propertyBag.UpdateProperty(PropertyItem.IRDropCalibration, IRDropCalibration);
                                                     calibstatus = ControllerHelper.C2Engine.PerformIrDRopCalibration(IRDropCalibration);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measurement, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.REMOTECALL);

                }
            }     
        }
    }
}
