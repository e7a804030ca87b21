/*
 * Abstract base for USB-PD test cases: subclasses supply Configure and Validate, while the base
 * holds the test-case details, the helper objects and the start and stop of the ADC streaming
 * service. Three constructors fill different sets of helpers. Only the first creates
 * ObjReadPacketDelay, and only the first and third set ObjCommonConfi, which StartStreamer and
 * StopStreamer both use.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AppFrameWork;

using System.Management;

using USB_PDModule.USBPD_Rev2;
using TestCaseHelper;
using System.Windows.Resources;
using System.Windows.Markup;
using USB_PDModule;
using SelvaDex;

namespace USB_PDModule
{
    public abstract class TestCase
    {
        public abstract bool Configure();
        public abstract PDTestResult Validate();

        public TestCaseDetails ObjTestCaseDetails { get; set; }

        public PD_TesterCommCfg ObjCommonConfi { get; set; }
        //read packet timings
        public TesterPacketDelay ObjReadPacketDelay { get; set; }
        //configuration helper
        public USBPD_Rev2.USBPDConfigHelper ObjTstrUtil { get; set; }
        //validation helper
        public USBPD_Rev2.PDValidationHelper ObjValHelp { get; set; }
        //test results parameters
        public PDTestResult ObjTestResults
        {
            get
            {
                // Returns null when no details object is set.
                return this.ObjTestCaseDetails != null ? this.ObjTestCaseDetails.TestResultObject : null;
            }
        }

        public TestCase(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
        {
            ObjTestCaseDetails = objTestCaseDetails;
            ObjCommonConfi = objCommonConfi;
            ObjReadPacketDelay = new TesterPacketDelay(60, 5);

        }
        /// <summary>
        /// ObjCommonConfi stays unset here, so the streamer methods need it assigned through the
        /// property first.
        /// </summary>
        public TestCase(TestCaseDetails objTestCaseDetails, 
            USBPD_Rev2.USBPDConfigHelper tstrUtil,
            USBPD_Rev2.PDValidationHelper valHelper)
        {
            this.ObjTestCaseDetails = objTestCaseDetails;
            this.ObjTstrUtil = tstrUtil;
            this.ObjValHelp = valHelper;
        }
        public TestCase(TestCaseDetails objTestCaseDetails,
            USBPD_Rev2.USBPDConfigHelper tstrUtil,
            USBPD_Rev2.PDValidationHelper valHelper,
            PD_TesterCommCfg objCommonConfig)
        {
            ObjTestCaseDetails = objTestCaseDetails;
            ObjTstrUtil = tstrUtil;
            ObjValHelp = valHelper;
            ObjCommonConfi = objCommonConfig;
        }

        #region ADC subsampling functions
        public bool StartStreamer(List<LSADC_Channel> channelList,
            bool bEnQD= false,
            bool bEnHSADC=false,
            bool bEnablePortB=false)
        {
            bool bRet = true;
            try
            {
                // A debug log entry for the test case is written before the service starts.
                ObjCommonConfi.DebugLogging(this.ObjTestCaseDetails.TestCaseEnum.DeclaredName(), true, DateTime.Now.ToLongTimeString(), ObjTestCaseDetails, false);
                ObjCommonConfi.Start_Service(this.ObjTestCaseDetails.DisplayName, channelList, bEnQD, bEnHSADC, bEnablePortB);
            }
            catch(Exception e1)
            {
                bRet = false;
                // The exception is rethrown, so a successful call always returns true and failures
                // reach the caller.
                throw;
            }
            return bRet;
        }

        public virtual bool StopStreamer()
        {
            bool bRet = true;
            try
            {
                // Unlike StartStreamer, any failure here is swallowed and reported only as a false
                // return.
                ObjCommonConfi.Stop_Service(ObjTestCaseDetails.DisplayName, true, ObjTestCaseDetails, false, null);
            }
            catch (Exception e1)
            {
                bRet = false;
            }
            return bRet;
        }
        #endregion

        /// <summary>
        /// default implementation
        /// </summary>
        /// <returns></returns>
        public virtual bool PreConfigure()
        {
            // Subclasses override this when they need setup before Configure runs. The default
            // does nothing and reports success.
            return true;//return true if sucessfully completed
        }
    }

   
}
