using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TestCaseHelper;
using USB_PDModule.MFiTestCases;
using BeltaRex;

namespace USB_PDModule.MFiTestCases
{
    /// <summary>
    /// MFiTestFactory.cs
    /// https://usb.org/documents?search=&items_per_page=15&type%5B%5D=document&items_per_page=15&type%5B61%5D=61
    /// </summary>
    class MFiTestFactory
    {
        PD_TesterCommCfg m_ObjCommonConfi;
        MFiTestHelper m_ObjMFiHelper;


        public MFiTestFactory(PD_TesterCommCfg pD_TesterCommCfg)
        {
            m_ObjCommonConfi = pD_TesterCommCfg;
            m_ObjMFiHelper = new MFiTestHelper(m_ObjCommonConfi);
        }


                /// <summary>
        /// LogExceptionIntoDebugLogger
        /// </summary>
        /// <param name="objException"></param>
        internal static void LogExceptionIntoDebugLogger(Exception objException)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugOn, $@"###MFi Exception### {Environment.NewLine} Error: {objException} {Environment.NewLine} at: {Environment.StackTrace} {Environment.NewLine}  ###  ###");

        }


        /// <summary>
        /// This function is called to Exectue the USBPD TestCases
        /// </summary>
        public void ExecuteMFiTestCase()
        {
            try
            {

                m_ObjCommonConfi.objTester.IsTesterCommEn = true;
                m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.ConfigPacketSelfAndCableResetEnable);

                // With a Lightning plug, the tester's Rd is turned off for the whole run and is
                // turned back on only in the finally block.
                if (ModuleHelper.MFi_Lightning_Plug)
                {
                    //Disable RD
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugOn, "Disabled Tester Rd");
                    m_ObjCommonConfi.objTester.SetTesterRd(false);
                }



                List<MsgCatagory> objMessageFilterList = new List<MsgCatagory>{
                        MsgCatagory.CONTROL,
                        MsgCatagory.SOP_STAR_MESSAGE,
                        MsgCatagory.CABLE_RESET,
                        MsgCatagory.HARD_RESET,
                        MsgCatagory.SOFT_RESET,
                        MsgCatagory.SOP_PDO,
                        MsgCatagory.SOP_VDM
                };

                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(objMessageFilterList, CommunicationPORT.PortSOP);
                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(objMessageFilterList, CommunicationPORT.PortSOP_P);


                // Clears the PDO transaction history so results from an earlier run are not mixed
                // into these tests.
                ModuleHelper.PDOTransCollec.Clear();

                Assembly asm = Assembly.GetExecutingAssembly();

                //USB PD Test Cases Loop

                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseDetails testObj = ModuleHelper.TestCaseList[i];


                    //ATS test case are part of TestCaseList
                    if (testObj.TestCaseEnum < ComplianceTestEnum.TEST_ID_MFI_APPLE_TEST_CASE_12_14_4__1 || testObj.TestCaseEnum > ComplianceTestEnum.TEST_ID_MFI_APPLE_TEST_CASE_12_14_4__7)
                    {
                        //Test case are not starts with  "TEST_ID_MFI_APPLE_TEST_CASE_12_14_4__"
                        continue;
                    }

                    //Stop Testing on User Stop
                    if (FWAppObj.FWHost.StopRunSequence)
                    {
                        //Come out of loop if user stops execution
                        return;
                    }

                    if (testObj.IsSelected == true)
                    {
                        //Clear the Report Picture collection from previous TestCase execution
                        if (testObj?.TestResultObject?.ReportPicCollec != null)
                        {
                            testObj.TestResultObject.ReportPicCollec.Clear();
                        }



                        //disable Mask packet before each testcase //For PR Swap DR Swap - min_pd_0_override broke when K1 disabled so disable 0x28
                        m_ObjCommonConfi.objTester.MaskPacketErrors(MaskPacketError.Mask0x100);


                        //Get the Type of the Class in the Assembly
                        var TypeObj = asm.GetTypes().FirstOrDefault(t => t.Name.ToUpper() == testObj.TestCaseEnum.DeclaredName().ToUpper());

                        if (TypeObj != null)
                        {
                            //Create the Instance of the Class and call the Constructor
                            TestCase objTestCase = (TestCase)Activator.CreateInstance(TypeObj, new Object[] { testObj, m_ObjCommonConfi, m_ObjMFiHelper });

                            // The identity replies are rebuilt before every test, so a fresh
                            // ConfigVDMonPDC replaces any changes the previous script made to
                            // configvdm.
                            Config_VDM_PriorTo_PDC();

                            //Run through the Configure - > Read -> Validate state

                            bool bTestCaseExecStatus = objTestCase.Configure();

                            //Read and Validate only when the Configure return true
                            if (bTestCaseExecStatus == true)
                            {
                                ((MFiTestCases)objTestCase).Read_All_Packets_Bef_Validation(120);
                                objTestCase.Validate();


                                // The streamer is stopped only when Configure succeeded. A failed
                                // Configure skips Read, Validate and StopStreamer.
                                objTestCase.StopStreamer();
                            }

                            //Once the Test Completes log it to Debug Window
                            m_ObjCommonConfi.DebugLogging($"{testObj.TestCaseEnum.DeclaredName()}", false, DateTime.Now.ToLongTimeString(), testObj, false);
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugOff, $@"MFiTestFactory :: ExecuteMFiTestCase :: Unable to find test script which goes by the name {testObj.TestCaseEnum.DeclaredName()}");
                        }
                    }
                }

                //After all test cases have executed remove message filter
                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(null, CommunicationPORT.PortSOP);
                m_ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(null, CommunicationPORT.PortSOP_P);
            }
            catch (Exception ex) { LogExceptionIntoDebugLogger(ex); }
            finally
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugOn, "Enabled Tester Rd");
                m_ObjCommonConfi.objTester.SetTesterRd(true);

                m_ObjCommonConfi.objTester.IsTesterCommEn = true;
                m_ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.ConfigPacketSelfAndCableResetEnable);
            }
        }
        public void Config_VDM_PriorTo_PDC()
        {
            try
            {
                m_ObjCommonConfi.configvdm = new ConfigVDMonPDC();

                // The list order is the order of the data objects in the Discover Identity reply.
                // The first entry is the VDM header and the rest follow it.
                List<uint> lstHeader = new List<uint>();

                const UInt32 HEADER_0 = 0xFF008041; //command DiscID , structured , DISCOVER_IDENTITY
                const UInt32 HEADER_1 = 0x58000000; //ID header
                const UInt32 HEADER_2 = 0x000000000; //dummy
                const UInt32 HEADER_3 = 0x00030000; //Header to indicate Super Speed, USB Capability, and active cable with USB Gen 2 capable SuperSpeed
                const UInt32 HEADER_4 = 0x00082E42; //Header to indicate SS Gen 1 active cable
                lstHeader.Add(HEADER_0);
                lstHeader.Add(HEADER_1);
                lstHeader.Add(HEADER_2);
                lstHeader.Add(HEADER_3);
                lstHeader.Add(HEADER_4);

                //enable to config
                m_ObjCommonConfi.configvdm.bconfigDiscIDSOP_P = true;
                //enable SOP, SOP'
                if (ModuleHelper.Enable_Ra)
                {
                    m_ObjCommonConfi.configvdm.bEnAllSOP = true; //all message sent by controller is SOP 
                }
                else
                {
                    m_ObjCommonConfi.configvdm.bEnAllSOP = false; //all message sent by controller without SOP 
                }

                // The list was just created above, so it holds exactly these five entries.
                m_ObjCommonConfi.configvdm.DiscIDPDOlst.AddRange(lstHeader);



            }
            catch (Exception ex)
            {
                // Failures here are only logged. The test still runs with whatever configvdm was
                // partly set up.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugOn, $@"DeterministicEngine-> Config_VDM_PDC(){ex.ToString()}");
            }

        }


    }
}
