/*
 * Pairs one test's details with a list of measurement rows. Both are created in the constructor,
 * so neither starts out null.
 */
using SelvaDex;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule.TBT;

namespace C2APIScript.ViewModel
{
    public class Port_Validation_Data
    {
        public TestCaseDetails TestDetails;
        public List<TbtMeasurementsUpdate> Table_Data;

        public Port_Validation_Data()
        {
            TestDetails = new TestCaseDetails();
            Table_Data = new List<TbtMeasurementsUpdate>();
        }

        /// <summary>
        /// Passes all five arguments to TestDetails.Initialize, always adding false as the last
        /// argument.
        /// </summary>
        public void UpdateTestDetails(ComplianceTestEnum compliamceEnum, string displayName, TestGroup testGroup, SupportedDevice supportedDevices , string testId)
        {
            TestDetails.Initialize(compliamceEnum, displayName, testGroup, supportedDevices, testId, false);
        }
    }

}
