/*
 * Runs the selected BC 1.2 compliance test cases against the tester as one sequence.
 * ExecuteTestCase puts the tester into BC test mode, applies one message filter list to both
 * streamer ports and enables BC 1.2 mode. It then walks ModuleHelper.TestCaseList. Each selected
 * entry in the BC 1.2 enum range is turned into its TestCase subclass by reflection and driven
 * through Configure, a settle wait, Validate and StopStreamer. All of these share one
 * PD_TesterCommCfg and one BC_1_2_Helper. Filters are cleared after the loop or after an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TestCaseHelper;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System.Linq;
using CalibLibrary;

namespace USB_PDModule.BC_1_2_Tests
{
    public class BC_1_2_TestEngine
    {
        #region Member parameter

        private PD_TesterCommCfg m_objCommConfig;
        /// <summary>
        /// A single helper is handed to every test instance, so all tests search through the same
        /// shared configuration.
        /// </summary>
        private BC_1_2_Helper objBC_1_2_helper;        
        /// <summary>
        /// This is the same object as m_objCommConfig.objTester. It is only used here to enable BC
        /// 1.2 mode.
        /// </summary>
        PD_Controller objPDcontroller = null;
        #endregion Member parameter

        #region Constructor
        public BC_1_2_TestEngine(PD_TesterCommCfg objCommconfig)
        {
            m_objCommConfig = objCommconfig;
            objBC_1_2_helper = new BC_1_2_Helper(objCommconfig);
            objPDcontroller = m_objCommConfig.objTester;
        }
        #endregion Constructor

        #region Public members
        public void ExecuteTestCase()
        {
            try
            {
                m_objCommConfig.objTester.IsTesterCommEn = true;
                m_objCommConfig.objTester.SetControllerConfiguration(ControllerConfigEnum.BC_TEST_ENABLE);
                List<SelvaDex.MsgCatagory> filterList1 = new List<SelvaDex.MsgCatagory>
                {
                    MsgCatagory.MsgType_USB_PD_Assertion,MsgCatagory.MsgType_Log,MsgCatagory.MsgType_BC_1_2_Assertion,MsgCatagory.MsgType_USB2p0_BBAM,
                    MsgCatagory.MsgType_USB_PD,MsgCatagory.MsgTypeError,MsgCatagory.MsgType_Non_USB_PD_OutOfRangeVBUS
                };
                m_objCommConfig.m_StrmSrv.ConfigureMessageFilter(filterList1, CommunicationPORT.PortA);
                #region Enabling BC 1.2 Filter
                m_objCommConfig.m_StrmSrv.ConfigureMessageFilter(filterList1, CommunicationPORT.PortB);
                #endregion

                // Enable BC 12 
                System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                // Only Pri_and_Sec_Detection passes true as the second argument.
                // Other_Adaptor_Mode and every other value pass false, so the last two branches do
                // the same thing.
                if (ModuleHelper.P_BC_1_2_secondaryDetection == BC_1_2_SecondaryDetectionEnum.Pri_and_Sec_Detection)
                    objPDcontroller.EnableBC_1_2_Mode(true, true);
                else if (ModuleHelper.P_BC_1_2_secondaryDetection == BC_1_2_SecondaryDetectionEnum.Other_Adaptor_Mode)
                    objPDcontroller.EnableBC_1_2_Mode(true, false);
                else
                    objPDcontroller.EnableBC_1_2_Mode(true, false);


                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseHelper.TestCaseDetails testObj = ModuleHelper.TestCaseList[i];
                    // Keeps entries whose enum value runs from QC_BC_SNK_1_Initial_Power_up_Test
                    // to one past QC_BC_SNK_1_Retest_with_Qc_Source, inclusive. For example, with
                    // the first at 0 and the retest at 5, values 0 through 6 go on; entries that
                    // are skipped here never reach the abort check.
                    if (testObj.TestCaseEnum < ComplianceTestEnum.QC_BC_SNK_1_Initial_Power_up_Test || testObj.TestCaseEnum > ComplianceTestEnum.QC_BC_SNK_1_Retest_with_Qc_Source + 1)
                        continue;

                    // Check if user wants to abort validations
                    if (FWAppObj.FWHost.StopRunSequence)
                        return;

                    if (testObj.IsSelected == true)
                    {
                        m_objCommConfig.objTester.MaskPacketErrors(MaskPacketError.ErrorMasking_NoMasking);

                        // The class is matched to the enum's declared name ignoring case, so each
                        // test class must carry exactly that name.
                        Type testcaseType = executingAssembly.GetTypes().First(t => t.Name.ToUpper() == testObj.TestCaseEnum.DeclaredName().ToUpper());

                        if (testcaseType != null)
                        {
                            // Activator needs a constructor that takes a TestCaseDetails, a
                            // PD_TesterCommCfg and a BC_1_2_Helper in this order, as the
                            // BC_1_2_Tests subclasses do.
                            TestCase testcaseInstance = (TestCase)Activator.CreateInstance(testcaseType, new object[] { testObj, m_objCommConfig,objBC_1_2_helper });

                            // The return value decides later whether StopStreamer runs.
                            bool isStreamerConfigured = testcaseInstance.Configure();

                            string cmpString = EnumHelper.GetEnumDescription(ComplianceTestEnum.QC_BC_SNK_1_Retest_with_Qc_Source);
                            
                            // The retest is recognised by comparing the result's TestName with the
                            // retest enum's description. Every other test waits 40 s here; the
                            // retest's own Configure already spends about 120.5 s driving the QC
                            // source.
                            if (testcaseInstance.ObjTestResults.TestName.ToUpper() != cmpString.ToUpper())
                                m_objCommConfig.WaitFor(40000);

                            testcaseInstance.Validate();

                          if (isStreamerConfigured)
                            {
                                // Close streamer
                                testcaseInstance.StopStreamer();
                            }

                           m_objCommConfig.DebugLogging(testObj.TestCaseEnum.DeclaredName(), false, DateTime.Now.ToLongTimeString(), testObj,false);

                        }


                    }
                    else
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                              string.Format("BC 1.2 :: ExecuteTestCase :: Unable to find test script which goes by the name {0}", testObj.TestCaseEnum.DeclaredName()), DebLogIdentifier.Current_Thread_Log);
                }

                #region Disable BC 12 Filter
                // Passing null clears the filters on both ports once the loop ends; an early
                // return on abort skips this, and an exception clears them in the catch.
                m_objCommConfig.m_StrmSrv.ConfigureMessageFilter(null, CommunicationPORT.PortA);
                m_objCommConfig.m_StrmSrv.ConfigureMessageFilter(null, CommunicationPORT.PortB);
                #endregion
            }
            catch (Exception ex)
            {
                // The filters are cleared here too, so a failure in any test still resets both
                // ports before ExecuteTestCase returns.
                LogExceptionIntoDebugLogger(ex);
                m_objCommConfig.m_StrmSrv.ConfigureMessageFilter(null, CommunicationPORT.PortA);
                m_objCommConfig.m_StrmSrv.ConfigureMessageFilter(null, CommunicationPORT.PortB);
            }
        }
        #endregion Public members

        /// <summary>
        /// Same layout as the helper's logger, but with its own banner text so the entries can be
        /// told apart in the debug log.
        /// </summary>
        internal static void LogExceptionIntoDebugLogger(Exception objException)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug,
                   String.Format("###CB charger Exception### {1} Error: {0} {1} at: {2} {1}  ###  ###",
                                  objException, Environment.NewLine, Environment.StackTrace, Environment.NewLine),
                                  DebLogIdentifier.Current_Thread_Log);
        }
    }
}
