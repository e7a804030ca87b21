/*
 * Serves endpoints that list USB loopback devices, start or stop a continuous loopback test on one
 * of them, and poll its result. One static service is built in the static constructor, with a
 * logger that writes to the host debug log, and all requests share it. Starting a test takes an
 * index into the list cached by the last device-list call, so a list call has to come first, and
 * the index follows that list's order. Each action turns exceptions into a 500 response and writes
 * the details only to Debug output.
 */
#nullable enable

using C2BrowserApp.Models;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using BrivatraLoopbackModule;
using BrivatraLoopbackModule.Models;
using BrivatraLoopbackModule.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;

namespace C2BrowserApp.Controllers
{
	[EnableCors("MyPolicy")]
	[Route("api/[controller]/[Action]")]
	[ApiController]
	public class LoopBackController : ControllerBase
	{
		/// <summary>
		/// Replaced on every list call and shared across requests; it stays null until a list call
		/// runs and becomes null again if the service returns no list.
		/// </summary>
		private static List<LoopbackDeviceInfo>? _lastDevices = null;
		private static readonly ILoopbackService _loopBackService;

		static LoopBackController()
		{
			var logger = new LoggerService(
				msg => AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(
					AppFrameWork.DebugModeType.Detailed,
					msg,
					AppFrameWork.DebLogIdentifier.Common
				),
				false
			);
			_loopBackService = new LoopbackService(logger);
		}
		[HttpGet]
		public IActionResult GetLoopBackDeviceList()
		{
			try
			{
				var devices = _loopBackService.LoadUSBDevices();
				_lastDevices = devices;
				// A null device list is returned as an empty JSON array rather than null.
				var deviceNames = devices?.ConvertAll(d => d.DeviceName) ?? new List<string>();
				return Ok(deviceNames);
			}
			catch (Exception ex)
			{
				Debug.WriteLine($"[GetLoopBackDeviceList] Exception: {ex}");
				return StatusCode(500, "An error occurred while retrieving loopback devices.");
			}
		}

		[HttpPut]
		public IActionResult PutExecuteLoopBackDevice([FromBody] ConfigLoopBack configLoopBack)
		{
			if (configLoopBack == null)
			{
				return BadRequest("Invalid loopback device configuration.");
			}
			try
			{
				if (configLoopBack.IsStart)
				{
					// The index has to fall in 0..Count-1; with three cached devices, index 3 is
					// rejected.
					if (_lastDevices == null || configLoopBack.Device < 0 || configLoopBack.Device >= _lastDevices.Count)
						return BadRequest("Selected device index is out of range or device list is not initialized.");

					// Get PlugPort and PortNo from the selected device
					var device = _lastDevices[configLoopBack.Device];
					// The first tuple element is passed as the plug port and the second as the
					// port number.
					var (port, vid) = _loopBackService.ParseDeviceId(device.DeviceID);
					int plugPort = port;
					int portNo = vid;
					// Matches "default" in any letter case; any other value, null included,
					// selects a non-default payload.
					bool useDefaultPayload = string.Equals(configLoopBack.DataType, "default", StringComparison.OrdinalIgnoreCase);
					_loopBackService.StartContinuousTest(plugPort, portNo, device.DeviceSerialNo, useDefaultPayload);
					return Ok(new { Message = "Loopback Test Started" });
				}
				else
				{
					// Stopping needs no device index or cached list.
					_loopBackService.StopContinuousTest();
					return Ok(new { Message = "Loopback Test Stopped" });
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine($"[PutExecuteLoopBackDevice] Exception: {ex}");
				return StatusCode(500, "An error occurred while executing the loopback device.");
			}
		}
		[HttpGet]
		public IActionResult GetLoopBackResult()
		{

			try
			{
				var result = _loopBackService.GetLatestResult();
				bool isLoopbackTestRunning = _loopBackService.IsRunning;
				// The response has the same shape either way, so the client can read
				// IsLoopbackRunning even before any result exists.
				if (result == null)
				{
					return Ok(new { IsLoopbackRunning = isLoopbackTestRunning, Result = (object?)null });
				}
				return Ok(new { IsLoopbackRunning = isLoopbackTestRunning, Result = result });
			}
			catch (Exception ex)
			{
				Debug.WriteLine($"[GetLoopBackResult] Exception: {ex}");
				return StatusCode(500, "An error occurred while retrieving loopback results.");
			}
		}
	}
}
