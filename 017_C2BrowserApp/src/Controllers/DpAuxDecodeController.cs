/*
 * Starts and stops a DP AUX sniffer capture on the AUX_P, AUX_N and HPD LSADC channels through the
 * shared tester service. Two static fields carry the capture timestamp and a stopped flag from the
 * start request to the end request.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using AppFrameWork.WebAppModels.Thunderbolt;
using C2BrowserApp.Helpers;
using C2BrowserApp.Models;
using SelvaDex;
using BeltaRex.PDLogger;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using USB_PDModule;
using static AppFrameWork.FWAppObj;
using static C2BrowserApp.Helpers.ControllerHelper;
namespace C2BrowserApp.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [EnableCors("MyPolicy")]
    public class DpAuxDecodeController
    {
        /// <summary>
        /// Static, because each request gets its own controller instance, and the end request must
        /// see what the start request stored.
        /// </summary>
        private static String strTimeStamp = "";
        private static Boolean bIsStop = false;
        [HttpPut("PutStartDpAuxSniffer")]
        public void PutStartDpAuxSniffer()
        {
            FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.IDENTIFIER7);
            strTimeStamp = DateTime.Now.ToString().Replace('-', '_').Replace(':', '_').Replace(' ', '_').Replace('/', '_');
            C2Engine.objtesterComm.Start_Service("DP_Aux_capture_" + strTimeStamp, new List<LSADC_Channel> {
                  LSADC_Channel.AUX_P, LSADC_Channel.AUX_N,LSADC_Channel.HPD}, false, false, false);
            bIsStop = false;
            FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.IDENTIFIER7);
        }

        [HttpPut("PutEndDpAuxSniffer")]
        public void PutEndDpAuxSniffer()
        {
            FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.IDENTIFIER7);
            // Stop_Service is called only while the flag is false; after the first end call sets
            // it, later end calls do nothing until a new start resets it.
            if (bIsStop == false)
                C2Engine.objtesterComm.Stop_Service(strTimeStamp);
            bIsStop = true;
            FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.IDENTIFIER7);
        }
    }
}
