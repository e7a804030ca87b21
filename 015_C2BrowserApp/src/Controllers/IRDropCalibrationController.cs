/*
 * Serves the HTTP endpoints for IR drop calibration, working against the shared engine and
 * property bag that ControllerHelper exposes. Reading the cable table recomputes each cable
 * location's VBUS impedance from the engine's voltage and current slopes and its stored
 * resistance, writes the result into the shared board calibration data, and returns that data. A
 * PUT either runs a full calibration or, for the FSC app type with manual resistance, applies the
 * manual values; the resulting status string goes into a static field that the status endpoint
 * reads back. The log message and trace download endpoints read the engine's IR drop object and
 * return empty or a bad request when it is null.
 */
using AppFrameWork;
using AppFrameWork.WebAppModels;
using C2BrowserApp.Helpers;
using IxneRio;
using SelvaDex;
using BeltaRex.SysData;
using BeltaRex;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace C2BrowserApp.Controllers
{
	/// <summary> IRDropCalibration Controller </summary>
	[EnableCors("MyPolicy")]
	[Route("api/[controller]")]
	[ApiController]
	public class IRDropCalibrationController : ControllerBase
	{
		private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;
		/// <summary>
		/// Static so the result outlives the per-request controller instance; it stays an empty
		/// string until a PUT has run, and every client reads the same value.
		/// </summary>
		public static string calibstatus = "";

		/// <summary> get IR drop values </summary>
		/// <returns>Array of Dictionary and VBUS Impedance values</returns>
		[HttpGetAttribute("GetIRDropCalibrationTableValues")]
		public Dictionary<IrDropCableLocation, CustomizedCableIRDrop> GetIRDropCalibrationTableValues()
		{
			FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.C2Controller);
			// With no IR drop object the impedances are not recomputed, and the stored table is
			// returned unchanged.
			if (ControllerHelper.C2Engine.objInitIRDrop != null)
			{
				double VSlope = 0;
				double ISlope = 0;
				// VSlope and ISlope start at zero and are filled in by this call. If ISlope stays
				// zero, the division below gives infinity or NaN before the int cast. They are passed
				// in the order the engine's report passes them (CalculateImpedenceValue_Cable), so the
				// table and the report give one cable one impedance.
				ControllerHelper.C2Engine.objInitIRDrop.Calculate_VSlope_ISlope(EloadChannel.IrDropCalibration, ref VSlope, ref ISlope, LSADC_Channel.VBUS_DIV_100, LSADC_Channel.VBUS_Live);

				// Values are changed in place in the shared dictionary, so the returned table and
				// any other reader of BoardCaliData see the new impedances.
				foreach(var item in PD_Helper.BoardCaliData.CustomizedCableIRDrop_CalData)
				{
					IrDropCableLocation cableLocation = item.Key;
					double VbusImpedance = 0;
					// The FSC app type divides by 2^16 and all others by 2^12. For example,
					// resistance 100, VSlope 0.5 and ISlope 2 give 100*500/(2*4096) ≈ 6.10 outside
					// FSC, but ≈ 0.38 under FSC.
					if (FWAppObj.FWHost.ApplicationType == AppType.BRIVATRA_USB_PD_FSC)
						VbusImpedance = item.Value.VBUSresistancePA * (VSlope * 1000) / (ISlope * Math.Pow(2, 16));
					else
						VbusImpedance = item.Value.VBUSresistancePA * (VSlope * 1000) / (ISlope * Math.Pow(2, 12));

					// The cast truncates toward zero, so ≈ 6.10 is stored as 6 and ≈ 0.38 as 0.
					item.Value.VbusImpedance = (int)VbusImpedance;
				}
			}
			FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.C2Controller);
			return PD_Helper.BoardCaliData.CustomizedCableIRDrop_CalData;
		}

		/// <summary> get IRDrop Calibration </summary>
		/// <returns>IRDrop Calibration</returns>
		[HttpGetAttribute("GetIRDropCalibration")]
		public IRDropCalibrationModel GetIRDropCalibration()
		{
			FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.C2Controller);
			IRDropCalibrationModel IRDropCalibration = _propertyBag.GetPropertyValue(PropertyItem.IRDropCalibration_ConfigProperties);
			// CaptureLocation is overwritten from the host's current CableCompensation on each
			// read, so it reflects the live setting rather than the stored one.
			if (IRDropCalibration != null)
				IRDropCalibration.CaptureLocation = FWAppObj.FWHost.CableCompensation;
			FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.C2Controller);
			return IRDropCalibration;
		}

		/// <summary> get IR drop calibration error status </summary>
		/// <returns>ErrorStatus</returns>
		[HttpGetAttribute("GetIrDropCalibrationStatus")]
		public string GetIrDropCalibrationStatus()
		{
			FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.C2Controller);

			// Returns the status of the most recent PUT, whichever client sent it.
			return calibstatus ;
		}
		/// <summary> get IR drop calibration msg  </summary>
		/// <returns>Log message</returns>
		[HttpGetAttribute("GetIrDropLogMessage")]
		public string GetIrDropLogMessage()
		{
			FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.C2Controller);
			if (ControllerHelper.C2Engine.objInitIRDrop != null)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.C2Controller);
				return ControllerHelper.C2Engine.objInitIRDrop.UpdateStatus;
			}
			FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.C2Controller);
			return "";
		}
		/// <summary> get IR drop trace file to download </summary>
		/// <returns>Response  </returns>
		[HttpGetAttribute("GetDownloadIrDropFile")]
		public IActionResult GetDownloadIrDropFile()
		{
			FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.C2Controller);
			if (ControllerHelper.C2Engine.objInitIRDrop != null)
			{
				// A null or empty name means no trace file has been set, which gives the same bad
				// request as a missing IR drop object.
				if (!string.IsNullOrEmpty(ControllerHelper.C2Engine.objInitIRDrop.LogFileName))
				{
					// The trace file as InitializeStreamWrite wrote it: the log folder combined with the file name.
					string path = Path.Combine(ControllerHelper.C2Engine.objInitIRDrop.LogFilePath, ControllerHelper.C2Engine.objInitIRDrop.LogFileName);
					// FileMode.Open throws if the file no longer exists; the File result takes the
					// stream and disposes it after sending.
					var fs = new FileStream(path, FileMode.Open);
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.C2Controller);
					return File(fs, "application/octet-stream", Path.GetFileName(path));
				}
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.C2Controller);
				return BadRequest("IR drop trace is not available");
			}
			FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.C2Controller);
			return BadRequest("IR drop trace is not available");
		}

		/// <summary> Update IRDrop Calibration </summary>
		/// <param name="IRDropCalibration">IRDrop Calibration</param>
		[HttpPutAttribute("PutIRDropCalibration")]
		public void PutIRDropCalibration([FromBody] IRDropCalibrationModel IRDropCalibration)
		{
			if (IRDropCalibration != null)
			{
				if (FWAppObj.FWHost.ApplicationType == AppType.BRIVATRA_USB_PD_FSC)
				{
					// The manual-resistance path does not update the property bag, so
					// GetIRDropCalibration keeps returning the earlier configuration.
					if (IRDropCalibration.IsAddManualResistance)
					{
						calibstatus = ControllerHelper.C2Engine.objInitIRDrop.UpdateManualResistance(IRDropCalibration);
					}
					else
					{
						FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.C2Controller);
						// The configuration is stored before calibration runs, so it is kept even
						// if the calibration reports a failure.
						_propertyBag.UpdateProperty(PropertyItem.IRDropCalibration_ConfigProperties, IRDropCalibration);
						calibstatus = ControllerHelper.C2Engine.PerformIrDRopCalibration(IRDropCalibration);
						FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.C2Controller);
					}
				}
				else
				{
					// Outside FSC, IsAddManualResistance is ignored and a full calibration always
					// runs.
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.C2Controller);
					_propertyBag.UpdateProperty(PropertyItem.IRDropCalibration_ConfigProperties, IRDropCalibration);
					calibstatus = ControllerHelper.C2Engine.PerformIrDRopCalibration(IRDropCalibration);
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.C2Controller);
				}
			}
		}
	}
}
