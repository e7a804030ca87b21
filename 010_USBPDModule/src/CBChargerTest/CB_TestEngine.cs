/*
 * Runs each selected CB charger test case in list order against shared tester objects. The tester
 * is first prepared: DUT power on via the external connector when FRSwap is present, controller
 * detached, and message filters set on both chips. For each case whose enum lies in the CB range
 * and is selected, the class with a matching name is found by reflection. It is built with the
 * case details, the shared config and one shared CBHelper. Validate runs only when Configure
 * returns true, and StopStreamer runs either way. After the loop the filters are cleared, and
 * finally the connector and detach state are restored.
 */
using AppFrameWork;
using CalibLibrary;
using DevComponents.DotNetBar.SuperGrid;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TestCaseHelper;

namespace USB_PDModule.CBChargerTest
{
    public class CB_TestEngine
    {
        #region Variables...

        PD_TesterCommCfg m_ObjCommonConfi;
        /// <summary>
        /// Created once in the constructor and handed to every test case, so any state it keeps
        /// carries across tests in one run.
        /// </summary>
        CBHelper m_ObjCBHelper;
        #endregion

        public CB_TestEngine(PD_TesterCommCfg objCommonConfi)
        {
            m_ObjCommonConfi = objCommonConfi;
            m_ObjCBHelper = new CBHelper(objCommonConfi);
        }

        #region CB Charger Test Engine Methods

        public void ExecuteTestCase()
        {
             Assembly assembly;
            try
            {
                // Puts the connector in the DUT-powered state with a 10 s settle before any test.
                // The finally block sets it back to true.
                if (ModuleHelper.CB_Is_FRSwap_Connected)
                {
                    m_ObjCommonConfi.objTester.ControlExternalPowerConnector(false);
                    m_ObjCommonConfi.WaitFor(10000);
                }
                m_ObjCommonConfi.objTester.IsTesterCommEn = true;
                m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Configuration_Detach);
                // These categories are passed to the filter on both chips; the filters are removed
                // again after the loop.
                List<MsgCatagory> msgsList_ = new List<MsgCatagory>();
                msgsList_.Add(MsgCatagory.ALERT);
                msgsList_.Add(MsgCatagory.APP_RES);
                msgsList_.Add(MsgCatagory.BIST);
                msgsList_.Add(MsgCatagory.READY_MSG);
                msgsList_.Add(MsgCatagory.TEST_TESTER_LITE_REQ);
                msgsList_.Add(MsgCatagory.VDM_MSG);
                msgsList_.Add(MsgCatagory.VIS_CONN_STAT);
                //We can configure all the valid Message types as list
                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(msgsList_, CommunicationPORT.CHIP_1);
                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(msgsList_, CommunicationPORT.CHIP_2); //Pass null to disable the filter
                assembly = Assembly.GetExecutingAssembly();
                for (int testCaseIndex = 0; testCaseIndex < ModuleHelper.TestCaseList.Count; testCaseIndex++)
                {
                    // Cases are selected by numeric enum value, CB_TID_9_Off_Mode through
                    // CB_TID_9_Prohibited_Slew_Rate inclusive, so this depends on the enum's
                    // declaration order.
                    if ((int)ModuleHelper.TestCaseList[testCaseIndex].TestCaseEnum >= (int)ComplianceTestEnum.CB_TID_9_Off_Mode
                        && (int)ModuleHelper.TestCaseList[testCaseIndex].TestCaseEnum <= (int)ComplianceTestEnum.CB_TID_9_Prohibited_Slew_Rate)
                    {
                        // Returning here skips the filter reset after the loop, but the finally
                        // block still restores the connector and detach state.
                        if (FWAppObj.FWHost.StopRunSequence) { return; }
                        TestCaseDetails testObj = ModuleHelper.TestCaseList[testCaseIndex];

                        if (testObj.IsSelected)
                        {
                            m_ObjCommonConfi.DebugLogging(testObj.TestCaseEnum.DeclaredName(), true, (DateTime.Now).ToLongTimeString(), testObj);
                            m_ObjCommonConfi.objTester.MaskPacketErrors(MaskPacketError.ErrorMasking_NoMasking);
                            // Get the type using the typeName. For the full name of Class include namespace also with dot
                            Type type = assembly.GetTypes().First(t => t.Name.ToUpper() == testObj.TestCaseEnum.DeclaredName().ToUpper());

                            // The lookup compares simple class names with DeclaredName()
                            // case-insensitively. If no type matches, First throws and the catch
                            // ends the whole run, not just this case.
                            if (type != null)
                            {
                                // create an instance of the Type
                                TestCase cs = (TestCase)Activator.CreateInstance(type, testObj, m_ObjCommonConfi, m_ObjCBHelper);

                                // Activator needs a constructor taking (TestCaseDetails,
                                // PD_TesterCommCfg, CBHelper), as each test class declares.
                                bool state = cs.Configure();
                                if (state)
                                {
                                    cs.Validate();
                                }

                                cs.StopStreamer();
                                m_ObjCommonConfi.DebugLogging(testObj.TestCaseEnum.DeclaredName(), false, (DateTime.Now).ToLongTimeString(), testObj);
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FmwDebug, string.Format("CBTestEngine :: ExecuteTestCase :: Unable to find test script which goes by the name {0}",
                                testObj.TestCaseEnum.DeclaredName()));
                        }
                    }
                }
                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(null, CommunicationPORT.CHIP_1);
                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(null, CommunicationPORT.CHIP_2);
            }
            catch (Exception ex)
            {
                // Logs and stops the run; the finally block below still restores the tester.
                LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                if (ModuleHelper.CB_Is_FRSwap_Connected)
                {
                    m_ObjCommonConfi.objTester.ControlExternalPowerConnector(true);
                    m_ObjCommonConfi.WaitFor(10000);
                }
                m_ObjCommonConfi.objTester.IsTesterCommEn = true;
                m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Configuration_Detach);
            }
        }

        #region Methods

        /// <summary>
        /// Prints the exception, then Environment.StackTrace, which is the stack at this logging
        /// call rather than at the throw, with newline separators.
        /// </summary>
        internal static void LogExceptionIntoDebugLogger(Exception objException)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FmwInfo, string.Format("###CB charger Exception### {0} Error: {1} {0} at: {2} {0}  ###  ###",
                Environment.NewLine, objException, Environment.StackTrace));
        }
        #endregion

        #endregion
    }
}
