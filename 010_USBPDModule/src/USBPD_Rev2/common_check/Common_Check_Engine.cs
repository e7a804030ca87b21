/*
 * Builds and runs the set of common checks for a test. InstantiateAllChecks walks CommonValTypeEn
 * by number, finds a class in the running assembly whose name matches each value's declared name,
 * and creates it with the shared config and validation helpers. It initialises the check's results
 * and stores it in ComChkProcData under that value. ValidateCommonChecks later gives each stored
 * check the test id and test case, then runs Validate and UpdateCommonTestDesc on it.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    class Common_Check_Engine
    {
        USBPDConfigHelper cfgHelper = null;
        PDValidationHelper valHelper = null;
        /// <summary>
        /// Filled only by InstantiateAllChecks. Keys are unique, so a second call throws on its
        /// first Add; the exception is caught, logged, and ends that call.
        /// </summary>
        public Dictionary<CommonValTypeEn, CommonValidation> ComChkProcData = null;

        public Common_Check_Engine(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
        {
            cfgHelper = objConfigHelper;
            valHelper = objValHelper;
            ComChkProcData = new Dictionary<CommonValTypeEn, CommonValidation>();
        }
        /// <summary>
        /// Checks must be instantiated beforehand. With an empty ComChkProcData, only the log lines
        /// are written.
        /// </summary>
        public  void ValidateCommonChecks(string testId, ComplianceTestEnum testEn, bool skipValidation = false)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, PDValidationHelper.DebugLogErrDesc + " Start of common field check validation : " + DateTime.Now.TimeOfDay);
                for (int i = 0; i < valHelper.IgnoreList.Count; i++)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, valHelper.IgnoreList[i].ToString());
                }
                InitiateAllChecks(testId, testEn);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, PDValidationHelper.DebugLogErrDesc + " Stop of common field check validation : " + DateTime.Now.TimeOfDay);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        
        /// <summary>
        /// Each check receives testId and testCaseEn before Validate, so it can read them while
        /// validating, and Validate runs with its default arguments. A single try wraps the whole
        /// loop, so an exception escaping one check skips every check after it.
        /// </summary>
        private  void InitiateAllChecks(string testId, ComplianceTestEnum testCaseEn)
        {
            try
            {
                foreach (KeyValuePair<CommonValTypeEn, CommonValidation> keyValue in ComChkProcData)
                {
                    keyValue.Value.TestId = testId;
                    keyValue.Value.TestCase = testCaseEn;
                    keyValue.Value.Validate();
                    keyValue.Value.UpdateCommonTestDesc();
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

        }
        public void InstantiateAllChecks()
        {
            try
            {
                Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                Type classType;
                // i runs from 0 to one below NONE, so NONE and any later value are never
                // instantiated. For example, with NONE at 5, i takes 0 to 4.
                var listCount = (int)CommonValTypeEn.NONE + 1;
                for (var i = 0; i < listCount - 1; i += 1)
                {
                    // In IEC mode only values listed in CommonVal_IEC are built. An empty
                    // CommonVal_IEC returns on the first pass, before anything is added.
                    if (FWAppObj.FWHost.AppdModePD == PDAppMode.PD_IEC)
                    {
                        if (ModuleHelper.CommonVal_IEC.Count > 0)
                        {
                            if (!ModuleHelper.CommonVal_IEC.Contains((CommonValTypeEn)i))
                            {
                                continue;
                            }
                        }
                        else return;
                    }

                    // These values never get a check instance, even when a class with a matching
                    // name exists.
                    if (i == (int)CommonValTypeEn.None || i == (int)CommonValTypeEn.CommonCheck_InvalidPacket || i == (int)CommonValTypeEn.CommonCheck_PD_UUT_Sent_Unstructured_VDM_Messages)
                        continue;
                    if (i == (int)CommonValTypeEn.CommonCheck_PD_UUT_Sent_Structured_VDM_Messages)
                        continue;
                    if (i == (int)CommonValTypeEn.CommonCheck_PD_All)
                        continue;

                    classType = IsClassFound(assembly, i);
                    if (classType != null)
                    {
                        // The class needs a public constructor taking the config helper and then
                        // the validation helper. InitTestRes must run here so that
                        // ValidationResult exists before its assertion text is set.
                        CommonValidation cv = (CommonValidation)Activator.CreateInstance(classType, cfgHelper, valHelper);
                        cv.ComValType = (CommonValTypeEn)i;
                        cv.InitTestRes();
                        cv.ValidationResult.TestAssertionDesc = EnumHelper.GetEnumDescription((CommonValTypeEn)i);
                        ComChkProcData.Add((CommonValTypeEn)i, cv);
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Matches type names against the enum value's declared name, ignoring case. When no type
        /// matches, First throws, the exception is logged and null is returned, so that value gets
        /// no check. If several types match, the first one GetTypes yields wins.
        /// </summary>
        Type IsClassFound(Assembly assembly, int i)
        {
            Type foundType = null;
            try
            {
                foundType = assembly.GetTypes().First(t => t.Name.ToString().ToUpper() == ((CommonValTypeEn)i).DeclaredName().ToUpper());
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return foundType;

        }
    }
}
