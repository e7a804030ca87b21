/*
 * Abstract base for charger test cases. The constructor keeps the shared helper and builds a fixed
 * list of four ADC channels. PreConfig lets a run go ahead only when a VIF has been loaded, and
 * otherwise records an Incomplete result. Subclasses supply the test steps and reuse these
 * members.
 */
using System;
using System.Collections.Generic;

using SelvaDex;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.CBChargerTest
{
    internal abstract class CBChargerTests : TestCase
    {
        #region Variables

        /// <summary>
        /// The constructor fills this with four channels in a fixed order. It is an instance field,
        /// so each test object has its own list.
        /// </summary>
        internal List<LSADC_Channel> ChannelList;
        public bool m_bPerformBringUp = true;
        public CBHelper ObjCBHelper = null;

        #endregion

        #region Constructors
        public CBChargerTests(TestCaseDetails objTestCaseDetails,
             PD_TesterCommCfg objCommonConfi, CBHelper ObjHelper)
            : base(objTestCaseDetails, objCommonConfi)
        {
            ObjCBHelper = ObjHelper;
            ChannelList = new List<LSADC_Channel>();
            ChannelList.Add(LSADC_Channel.Chnl_V_VBUS_USBC);
            ChannelList.Add(LSADC_Channel.Chnl_V_VBUS);
            ChannelList.Add(LSADC_Channel.Chnl_V_VCONN_Calibrated_2);
            ChannelList.Add(LSADC_Channel.Chnl_V_VCONN_Calibrated);
        }

        #endregion
        #region Initialization

        #region  NON-IMPLEMENTED METHODS



        public override bool Configure()
        {
            bool retStatus = false;

            try
            {
                if (m_bPerformBringUp)
                {
                }

            }
            catch (Exception e)
            {
                CB_TestEngine.LogExceptionIntoDebugLogger(e);
            }
            return retStatus;
        }

        /// <summary>
        /// When no VIF is loaded, this marks the result Incomplete with a prompt to load one and
        /// returns false. Any exception also gives false, but without updating the result.
        /// </summary>
        public virtual bool PreConfig()
        {
            bool bRetValue = true;
            try
            {

                if (!ModuleHelper.IsVIFLoaded)
                {
                    ObjTestResults.UpdateTestDesc("Load VIF and rerun the test case", -1, false);
                    ObjTestResults.UpdateTestResult(TestResult.Incomplete);
                    bRetValue = false;
                }
                else
                {
                    bRetValue = true;
                }


               
            }
            catch (Exception)
            {
                bRetValue = false;
            }
            return bRetValue;
        }

        #endregion
        #endregion
    }
}
