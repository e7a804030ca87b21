/*
 * Starts and ends a DP Aux capture service on the shared tester connection through two endpoints.
 * A new controller is created for each request, so the capture name's timestamp and a stopped flag
 * are static fields that carry state from the start call to the end call. End stops the service
 * only once, until Start is called again and clears the flag.
 */
using AppFrameWork;
using C2BrowserApp.Helpers;
using BeltaRex;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Reflection;
using USB_PDModule;

/// <summary>
/// This class will provide API's to connect to Aux snooper
/// </summary>

namespace C2BrowserApp.Controllers
{
    [ApiController]
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    public class DpAuxDecodeController
    {

        /// <summary>
        /// Static so the end request can rebuild the exact name that the start request used.
        /// </summary>
        private static string strTimeStamp = "";
        /// <summary>
        /// Starts false, so calling End before any Start calls Stop_Service with the bare prefix
        /// and an empty timestamp.
        /// </summary>
        private static bool bIsStop = false;
        /// <summary>
        /// Method to Initialize a plot and register to library
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutStartDpAuxSniffer")]
        public void PutStartDpAuxSniffer()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.Information);
            // Underscores replace the date and time separators so the timestamp can be part of the
            // capture name.
            strTimeStamp = DateTime.Now.ToString().Replace('-', '_').Replace(':', '_').Replace(' ', '_').Replace('/', '_');

            ControllerHelper.C2Engine.objtesterComm.Start_Service("DP_Aux_capture_" + strTimeStamp,
                    new List<LSADC_Channel> { LSADC_Channel.VBUS_ADC_ch,
                    LSADC_Channel.CC1_isense_I, LSADC_Channel.CC2_isense_I }, false, false, false);
            // Clearing the flag lets the next End call stop this capture.
            bIsStop = false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.Information);     

        }


        /// <summary>
        /// Method to End service of DP Aux sniffer for a user selected platform
        /// </summary>
        /// <returns></returns>
        [HttpPut("PutEndDpAuxSniffer")]
        public void PutEndDpAuxSniffer()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.Information);          
                // Repeated End calls are ignored once the service has been stopped, until Start
                // runs again.
                if (!bIsStop)
                    ControllerHelper.C2Engine.objtesterComm.Stop_Service("DP_Aux_capture_" + strTimeStamp, true);
                bIsStop = true;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.Information);
        }
    }
}
