/*
 * Builds lists of sub-tests for a chosen compliance case and merges stored sub-test results into a
 * main test result. DecideTestCases maps one ComplianceTestEnum value to a private builder. The
 * builder fills two lists: sub-test details, and common-check case types. The lists are returned
 * wrapped in a DecideCases object, and several builders reuse another builder's output unchanged.
 * UpdateMainTestResult and Validate_CC_Check read results held in ModuleHelper's static IEC lists,
 * and they add nothing when those lists are empty. Each method catches its own exceptions and
 * writes them to the debug logger instead of throwing.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.IEC_Tests
{
    class IEC_Helper
    {
        private PD_TesterCommCfg objtesterComm = null;
        private USBPD_Rev2.USB_2_0_Engine objUSB2Engine = null;
        public IEC_Helper(PD_TesterCommCfg ObjtesterComm, USBPD_Rev2.USB_2_0_Engine ObjUSB2Engine)
        {
            objtesterComm = ObjtesterComm;
            objUSB2Engine = ObjUSB2Engine;
        }

        /// <summary>
        /// Update the main testResult according to Subtest Result value
        /// </summary>
        /// <param name="testObjSample"></param>
        public void UpdateMainTestResult(TestCaseDetails testObjSample)
        {
            // Appends every sub-test result from ModuleHelper.TestCaseList_IEC, in list order, to
            // the main result object. It takes the plot trace location from the first sub-test
            // only, then turns an Expecting_Pass outcome into Pass. With an empty list nothing is
            // added and the plot location is left as it was. An exception stops the loop and is
            // logged, and sub-results added before it stay in place.
            try
            {
                for (int index = 0; index < ModuleHelper.TestCaseList_IEC.Count; index++)
                {
                    testObjSample.TestResultObject.AddTest(ModuleHelper.TestCaseList_IEC[index].TestResultObject);

                    // Only index 0 feeds the plot location. With three sub-tests, entries 1 and 2
                    // add their results but their BRIVATRAPlotTraceLoc values are never copied.
                    if (index == 0)
                    {
                        // For Min Max case we will forward our plot location details to upper tab main test result object. We can get the same from sub test case list
                        testObjSample.BRIVATRAPlotTraceLoc = ModuleHelper.TestCaseList_IEC[index].BRIVATRAPlotTraceLoc;
                    }
                }

                // If it is Global Limit matching     Then  Expecting_Pass testcase will uupdate
                if (testObjSample.TestResultObject.TestResult == AppFrameWork.TestResult.Expecting_Pass)
                {
                    // This runs after every sub-result has been added, so it sees the result as it
                    // stands after the last AddTest call. Any other outcome, such as Fail, is left
                    // unchanged.
                    testObjSample.TestResultObject.TestResult = AppFrameWork.TestResult.Pass;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, string.Format("UpdateMainTestResult {0}", ex));
            }
        }

        /// <summary>
        /// Picks the builder for testCaseEnum and returns its two lists wrapped in a DecideCases.
        /// An enum value with no branch here gives a DecideCases whose lists are both empty, not
        /// null. Null comes back only if this method itself throws. A failure inside a builder is
        /// caught there, so the caller still gets a DecideCases holding whatever was added before
        /// the failure.
        /// </summary>
        public  DecideCases DecideTestCases(ComplianceTestEnum testCaseEnum)
        {
            DecideCases decideCaseObj = null;
            // Both lists are created here and passed by reference to the builder and then to
            // DecideCases, so the returned object holds these same list instances.
            List<TestCaseDetails> objTestCaseList = new List<TestCaseDetails>();
            List<CommonValTypeEn> objCCCaseList = new List<CommonValTypeEn>();

            try
            {
                if (testCaseEnum == ComplianceTestEnum.Message_Corruption)
                {
                    Sample_1_Message_CorruptionTestCase(objTestCaseList, objCCCaseList);
                }
                else if (testCaseEnum == ComplianceTestEnum.Unexpected_Message_Repetition)
                {
                    Sample_2_Unintended_repetition_of_a_message(objTestCaseList, objCCCaseList);
                }
                else if (testCaseEnum == ComplianceTestEnum.Incorrect_Message_Sequence)
                {
                    Sample_3_Incorrect_message_sequence(objTestCaseList, objCCCaseList);
                }
                else if (testCaseEnum == ComplianceTestEnum.Message_Loss)
                {
                    // Message_Loss and Incorrect_Message_Sequence produce identical lists, because
                    // Sample_4 only calls Sample_3.
                    Sample_4_Message_loss(objTestCaseList, objCCCaseList);
                }
                else if (testCaseEnum == ComplianceTestEnum.Unacceptable_Delay_Message)
                {
                    Sample_5_Unacceptable_delay_of_message(objTestCaseList, objCCCaseList);
                }
                else if (testCaseEnum == ComplianceTestEnum.Message_Insertion)
                {
                    Sample_6_Message_insertion(objTestCaseList, objCCCaseList);
                }
                else if (testCaseEnum == ComplianceTestEnum.Message_Masquerade)
                {
                    // Message_Masquerade reuses the Message_Corruption builder, so both cases
                    // yield the same five sub-tests and the same common-check entry.
                    Sample_7_Message_masquerade(objTestCaseList, objCCCaseList);
                }
                else if (testCaseEnum == ComplianceTestEnum.Incorrect_Address)
                {
                    // Incorrect_Address reuses the Message_Insertion builder, so both cases yield
                    // the same two sub-tests and no common-check entry.
                    Sample_8_Incorrect_address(objTestCaseList, objCCCaseList);
                }
                else if (testCaseEnum == ComplianceTestEnum.Power_Transition)
                {
                    Sample_9_Power_Transition(objTestCaseList, objCCCaseList);
                }

                decideCaseObj = new DecideCases(objTestCaseList, objCCCaseList);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, string.Format("DecideTestCases {0}", ex));
            }

            return decideCaseObj;
        }

        /// <summary>
        /// Adds five sub-tests in a fixed order and one common-check entry, BadCRCCaseNo. Sample_7
        /// calls this method, so any change here also changes Message_Masquerade.
        /// </summary>
        private static void Sample_1_Message_CorruptionTestCase(List<TestCaseDetails> objTestCaseList, List<CommonValTypeEn> objCCCaseList)
        {
            try
            {
                objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.Message_Corruption_LowerBitsRead));  // t1= 'message_corruption_2'
                objTestCaseList.Add( ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.Bad_CRC_Requirement));                // t2= PD_Bad_CRC_Discard  
                objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.Good_CRC_Requirement));               // t3 = PD_Good_CRC_Check
                objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD2_BadCRC2_Interrupt_TestQ_Link_Reset_Test17)); // t4 = PD2_BadCRC2_Interrupt_TestQ_Link_Reset_Test17
                objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD3_Bad_CRC));                       //t5 = PD3_Bad_CRC_Discard
                objCCCaseList.Add(CommonValTypeEn.BadCRCCaseNo);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, string.Format("Message_CorruptionTestCase {0}", ex));
            }
         }
        /// <summary>
        /// Adds four duplicate-message sub-tests and the single common-check entry
        /// TestNo2_Good_CRC.
        /// </summary>
        private static void Sample_2_Unintended_repetition_of_a_message(List<TestCaseDetails> objTestCaseList, List<CommonValTypeEn> objCCCaseList)
        {
            try
            {
                objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD_DuplicateAlertMessageReceivedTest));//t1_PD_DuplicateAlertMessageReceivedTest = 'Unintended_repetition_of_a_message_3'
                objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD_DuplicateGetSinkCapMessageTest));    //t2_PD_DuplicateGetSinkCapMessageTest = 'Unintended_repetition_of_a_message_1'
                objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD_DuplicateGetSourceCapMessageTest));   //t3_PD_DuplicateGetSourceCapMessageTest = 'Unintended_repetition_of_a_message_2'
                objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD_DuplicateLastErrorReceivedTest));     //t4_PD_DuplicateLastErrorReceivedTest = 'Unintended_repetition_of_a_message_4'
                objCCCaseList.Add(CommonValTypeEn.TestNo2_Good_CRC);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, string.Format("Message_CorruptionTestCase {0}", ex));
            }
        }
        /// <summary>
        /// Builds the list in three stages. TestA comes first. Then, only when the license check
        /// returns true, the thirteen enum values 613 through 625 follow. Last comes a fixed list
        /// of nine that grows to twelve under the same license. Without the license the result
        /// holds 10 sub-tests, with it 26, plus the one common-check entry IncorrectMessageType.
        /// Sample_4 calls this method, so Message_Loss changes with it.
        /// </summary>
        private static void Sample_3_Incorrect_message_sequence(List<TestCaseDetails> objTestCaseList, List<CommonValTypeEn> objCCCaseList)
        {
            try
            {
                // The license is queried once and kept in Emark, so both licensed additions below
                // follow the same answer.
                bool Emark = ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.Gen2_Ready_740_370v3);
                objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD2_BadCRC2_Interrupt_TestA_Link_Reset_Test01));
                if (Emark)
                {
                    //Row 	613 to 625
                    for (int i = 613; i < 626; i++)
                    {
                        // Each int is cast straight to ComplianceTestEnum, so this range depends
                        // on the enum's numeric values. Renumbering the enum changes which
                        // sub-tests are added here.
                        objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails((ComplianceTestEnum)i));
                    }
                }
                List<ComplianceTestEnum> lst_1 = new List<ComplianceTestEnum>
                {
                    ComplianceTestEnum.PD2_BadCRC2_Interrupt_TestD_Link_Reset_Test04, //t_{1}={PD2_BadCRC2_Interrupt_TestD_Link_Reset_Test04} ,
                    ComplianceTestEnum.PD2_BadCRC2_Interrupt_TestK_Link_Reset_Test11 , //t_{3}={PD2_BadCRC2_Interrupt_TestK_Link_Reset_Test11} ,
                    ComplianceTestEnum.PD2_BadCRC2_Interrupt_TestQ_Link_Reset_Test17 , //t_{5}={PD2_BadCRC2_Interrupt_TestQ_Link_Reset_Test17} ,
                    ComplianceTestEnum.PD2_BadCRC2_Interrupt_TestR_Link_Reset_Test18 , //t_{6}={PD2_BadCRC2_Interrupt_TestR_Link_Reset_Test18} ,
                    ComplianceTestEnum.PD2_BadCRC2_Interrupt_TestX_Link_Reset_Test23 , //t_{7}={PD2_BadCRC2_Interrupt_TestX_Link_Reset_Test23} ,
                    ComplianceTestEnum.PD2_IncorrectMsgSeq_BadCRC2_Only_TestB_ADisableRevOrHostSink ,//t_{8}={PD2_IncorrectMsgSeq_BadCRC2_Only_TestB_ADisableRevOrHostSink} ,
                    ComplianceTestEnum.PD2_IncorrectMsgSeq_BadCRCs_Only_TestC_ADisableRevOrHostSink ,// t_{9}={PD2_IncorrectMsgSeq_BadCRCs_Only_TestC_ADisableRevOrHostSink} ,
                    ComplianceTestEnum.PD2_IncorrectMsgSeq_GoodCRC_Only_TestH_Header_ADisableRevOrHostSink ,//t_{10}={PD2_IncorrectMsgSeq_GoodCRC_Only_TestH_Header_ADisableRevOrHostSink} ,
                    ComplianceTestEnum.PD2_Incorrect_message_sequence_with_Bad_CRC_TestN_ActiveHubHostToHostSoftwareErrorTypeData,//    t_{2}={PD2_Incorrect_message_sequence_with_Bad_CRC_TestN_ActiveHubHostToHostSoftwareErrorTypeData} ,
                };
                if (Emark)
                {
                    // These three are appended after the nine fixed entries, so in the licensed
                    // case they come last in the sub-test order.
                    lst_1.Add(ComplianceTestEnum.PD3_BadCRC3_Interrupt_TestG_Link_Reset_Test39);//    t_{11}={PD3_BadCRC3_Interrupt_TestG_Link_Reset_Test39} ,
                    lst_1.Add(ComplianceTestEnum.PD3_BadCRC3_Interrupt_TestI_Link_Reset_Test41);//    t_{13}={PD3_BadCRC3_Interrupt_TestI_Link_Reset_Test41} ,
                    lst_1.Add(ComplianceTestEnum.PD3_IncorrectMsgSeq_BadCRC3_Only_TestH_Header_ADisableRevOrHostSink);//    t_{14}={PD3_IncorrectMsgSeq_BadCRC3_Only_TestH_Header_ADisableRevOrHostSink} ,
                }
                // Each enum in lst_1 is turned into its details in list order and appended after
                // the entries already added.
                objTestCaseList.AddRange(lst_1.Select(x => ModuleHelper.PDMerged_TestCaseDetails(x)));
                objCCCaseList.Add(CommonValTypeEn.IncorrectMessageType);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, string.Format("Message_CorruptionTestCase {0}", ex));
            }
        }
        private static void Sample_4_Message_loss(List<TestCaseDetails> objTestCaseList, List<CommonValTypeEn> objCCCaseList)
        {
            try
            {
                // Delegates wholly to Sample_3, including its license-dependent entries and its
                // IncorrectMessageType common-check entry.
                Sample_3_Incorrect_message_sequence(objTestCaseList, objCCCaseList);
                // 	t1={PD2_BadCRC2_Interrupt_TestA_Link_Reset_Test01},
                // 	t2={PD2_BadCRC2_Interrupt_TestD_Link_Reset_Test04},
                // 	t3={PD2_BadCRC2_Interrupt_TestK_Link_Reset_Test11},
                // 	t4={PD2_BadCRC2_Interrupt_TestQ_Link_Reset_Test17},
                // 	t5={PD2_BadCRC2_Interrupt_TestR_Link_Reset_Test18},
                // 	t6={PD2_BadCRC2_Interrupt_TestX_Link_Reset_Test23},
                // 	t7={PD2_IncorrectMsgSeq_BadCRC2_Only_TestB_ADisableRevOrHostSink},
                // 	t8={PD2_IncorrectMsgSeq_BadCRCs_Only_TestC_ADisableRevOrHostSink},
                // 	t9={PD2_IncorrectMsgSeq_GoodCRC_Only_TestH_Header_ADisableRevOrHostSink},
                // 	t10={PD2_Incorrect_message_sequence_with_Bad_CRC_TestN_ActiveHubHostToHostSoftwareErrorTypeData},
                // 	t11={PD3_BadCRC3_Interrupt_TestG_Link_Reset_Test39},
                // 	t12={PD3_BadCRC3_Interrupt_TestI_Link_Reset_Test41},
                // 	t13={PD3_IncorrectMsgSeq_BadCRC3_Only_TestH_Header_ADisableRevOrHostSink}
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, string.Format("Message_CorruptionTestCase {0}", ex));
            }
        }
        /// <summary>
        /// Adds a single sub-test and no common-check entry, so ObjCCCases comes back empty for
        /// this case.
        /// </summary>
        private static void Sample_5_Unacceptable_delay_of_message(List<TestCaseDetails> objTestCaseList, List<CommonValTypeEn> objCCCaseList)
        {
            try
            {
                objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD3_Good_CRC_4002us_Delay_Check)); //t1_PD3_Good_CRC_4002us_Delay_Check = 'Unacceptable_delay_of_message_1'
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, string.Format("Message_CorruptionTestCase {0}", ex));
            }
        }
        /// <summary>
        /// Adds two receiver tolerance sub-tests and no common-check entry. Sample_8 calls this
        /// method, so Incorrect_Address gets the same two entries.
        /// </summary>
        private static void Sample_6_Message_insertion(List<TestCaseDetails> objTestCaseList, List<CommonValTypeEn> objCCCaseList)
        {
            try
            {
                objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD_ReceiverTestID72_VerifyTolerance_Zero_Crossings));   // t1={PD_ReceiverTestID72_VerifyTolerance_Zero_Crossings}
                objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD_ReceiverTestID73_VerifyDefaultTolerance_0_Crossings));  //t2={PD_ReceiverTestID73_VerifyDefaultTolerance_0_Crossings}
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, string.Format("Message_CorruptionTestCase {0}", ex));
            }
        }
        private static void Sample_7_Message_masquerade(List<TestCaseDetails> objTestCaseList, List<CommonValTypeEn> objCCCaseList)
        {
            try
            {
                // Reuses the Message_Corruption list: five sub-tests plus BadCRCCaseNo.
                Sample_1_Message_CorruptionTestCase(objTestCaseList, objCCCaseList);
                // t1= 'message_corruption_2'
                // 	t2= 'message_corruption_3'
                //  	t3= 'message_corruption_7'
                // 	t4= 'message_corruption_17'
                // 	t5= 'message_corruption_23'
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, string.Format("Message_CorruptionTestCase {0}", ex));
            }
        }
        private static void Sample_8_Incorrect_address(List<TestCaseDetails> objTestCaseList, List<CommonValTypeEn> objCCCaseList)
        {
            try
            {
                // Reuses the Message_Insertion list unchanged.
                Sample_6_Message_insertion(objTestCaseList, objCCCaseList);
                // 	t1={PD_ReceiverTestID72_VerifyTolerance_Zero_Crossings} ,
                // 	t2={PD_ReceiverTestID73_VerifyDefaultTolerance_0_Crossings} ,
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, string.Format("Message_CorruptionTestCase {0}", ex));
            }
        }
        /// <summary>
        /// Adds eight power-transition sub-tests, or ten when the license check passes, and no
        /// common-check entry. When present, the two drop/short entries sit sixth and seventh,
        /// ahead of the three retry validations.
        /// </summary>
        private static void Sample_9_Power_Transition(List<TestCaseDetails> objTestCaseList, List<CommonValTypeEn> objCCCaseList)
        {

            try
            {
               
                        objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD3_PowerTransition_VBUSPlus_Validation));
                        objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD3_PowerTransition_VBUSMinus_Validation));
                        objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD3_PowerTransition_VBUSSSL_Validation));
                        //t4= 'power_Transition_Validation_4'
                        objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PowerTransition_Validation_4_MinMax));
                        //t5= 'power_Transition_Validation_5'
                        objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PowerTransition_Validation_5_SSL_Type_A));
                        // This license check decides only the two drop/short entries. The other
                        // eight entries are added either way.
                        if (ModuleHelper.UpdateMOI_BasedOn_License(C2_hardwareLicense.Gen2_Ready_740_370v3))
                    {
                        //t6= PD3_PowerTransition_DropShort_Validation
                        objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD3_PowerTransition_DropShort_Validation));
                        objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.Drop_Short_Validation));
                    }
                        objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PowerTransitionRetry_Validation_68));
                        objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PowerTransitionRetry_Validation_69));
                        objTestCaseList.Add(ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PowerTransitionRetry_Validation_70));
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, string.Format("Message_CorruptionTestCase {0}", ex));
            }
        }

        #region Sec-Start : Extender Common Check Logic

        /// <summary>
        /// Validate CC1 & CC2 Check
        /// </summary>
        /// <param name="ObjTestCase"></param>
        public void Validate_CC_Check(TestCaseDetails ObjTestCase)
        {
            // Appends each entry of ModuleHelper.CommonCheckTestResult_IEC, in list order, to
            // ObjTestCase's result. An empty list leaves the result untouched. An exception is
            // logged and keeps any entries already added.
            try
            {
                //Checking for Low Assertion CC Pin Voltage
                if (ModuleHelper.CommonCheckTestResult_IEC.Count > 0)
                {
                    for (int index = 0; index < ModuleHelper.CommonCheckTestResult_IEC.Count; index++)
                    {
                        ObjTestCase.TestResultObject.AddTest(ModuleHelper.CommonCheckTestResult_IEC[index].TestResultObject);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, string.Format("Validate_CC_Check {0}", ex));
            }

        }
        #endregion    // Sec-End : Ext Useful Methods
    }
    /// <summary>
    /// Carries the two lists produced by DecideTestCases: the sub-test details and the common-check
    /// case types.
    /// </summary>
    public class DecideCases
    {
        public  List<TestCaseDetails> ObjTestCases = new List<TestCaseDetails>();
        public List<CommonValTypeEn> ObjCCCases = new List<CommonValTypeEn>();
        /// <summary>
        /// The arguments replace the field initializers, so the stored lists are the caller's own
        /// instances. A null argument leaves the field null.
        /// </summary>
        public DecideCases(List<TestCaseDetails> objTestCases, List<CommonValTypeEn> objCCCases)
        {
            ObjTestCases = objTestCases;
            ObjCCCases = objCCCases;
        }
    }
}
