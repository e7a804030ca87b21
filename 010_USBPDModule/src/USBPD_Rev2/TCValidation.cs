/*
 * Checks recorded assertion counts against an expected-count table that the constructor builds
 * with one entry. ValidateAssertCnt walks every step of a PDTestResult and compares how many
 * assertions each step holds with the expected count. Mismatches and unregistered test cases are
 * only written to the debug logger, and the result itself is never changed.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;


namespace USB_PDModule.USBPD_Rev2
{
    public class TCValidation
    {
        Dictionary<ComplianceTestEnum, ValidationDetails> TCDetails = null;
        public TCValidation()
        {
            TCDetails = new Dictionary<ComplianceTestEnum, ValidationDetails>();
            ConstructAssertDict();
        }

        /// <summary>
        /// Validate assertion count
        /// </summary>
        /// <param name="testRes"></param>
        public void ValidateAssertCnt(PDTestResult testRes, ComplianceTestEnum en)
        {
            try
            {
                // A null result is skipped without writing any log entry.
                if (testRes != null)
                {
                    ValidationDetails valConditions;
                    if (TCDetails.TryGetValue(en, out valConditions))
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("###Test condition validation: Test Case {0}", en.DeclaredName()));
                        for (int testStep = 0; testStep < testRes.TestList.Count; testStep++)
                        {
                            int assertCnt = testRes.TestList[testStep].TestList.Count;
                            // A simple entry expects the same count on every step. Otherwise
                            // TestCond maps a step index to its count, and steps without a key are
                            // not checked. Example: for PDM_Compliance_UVDM_BB_Cal, a step holding
                            // 3 assertions logs Exp Cnt:4 and Obt Count:3.
                            if (valConditions.IsSimpleType)
                            {
                                if (assertCnt != valConditions.AssertCnt)
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("###Test condition validation: Exp Cnt:{0} and Obt Count:{1}", valConditions.AssertCnt, assertCnt));
                                }
                            }
                            else
                            {
                                int exp;
                                if (valConditions.TestCond.TryGetValue(testStep, out exp))
                                {
                                    if (assertCnt != exp)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("###Test condition validation:  Exp Cnt:{0} and Obt Count:{1}", exp, assertCnt));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "###Test condition validation: Assert count is not integrated");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "###Test condition validation: " + ex.ToString());
            }
        }

        /// <summary>
        /// Contruct assert table
        /// </summary>
        public void ConstructAssertDict()
        {
            // Calling this again adds the same key, which makes Dictionary.Add throw; the empty
            // catch swallows that, so the table is left unchanged.
            try
            {
                ValidationDetails objVal = new ValidationDetails(true, 4);
                this.TCDetails.Add(ComplianceTestEnum.PDM_Compliance_UVDM_BB_Cal, objVal);
            }
            catch(Exception)
            {

            }
        }
    }
    /// <summary>
    /// When IsSimpleType is true only AssertCnt is read. When it is false only TestCond is read,
    /// keyed by step index, and a null TestCond makes the validation throw and log the exception.
    /// </summary>
    public class ValidationDetails
    {
        public bool IsSimpleType =false;
        public int AssertCnt = 0;
        public Dictionary<int, int> TestCond = null;
        public ValidationDetails(bool isSimpleType, int assertCnt = 0, Dictionary<int, int> testCond = null)
        {
            IsSimpleType = isSimpleType;
            AssertCnt = assertCnt;
            TestCond = testCond;
        }
    }

}
