using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BeltaRex;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
namespace C2BrowserApp.Helpers.IEC_Conformity
{
    /// <summary>
    /// Deserialization target for Functional_Data_Tests.json; the JSON property must be named
    /// ComplianceTestEnums to bind.
    /// </summary>
    public class FunctionalTestIEC
    {

        public List<ComplianceTestEnum> ComplianceTestEnums
        {
            get; set;
        }
        public FunctionalTestIEC() { }
    }
    public class FunctionalHelperIEC
    {
        /// <summary>
        /// This Method is used to get the test case to ignored in EPR, 
        /// as on facing hard reset in test case will make a chain of responce which cause problem to execute other test case after this
        /// </summary>
        /// <returns>List<ComplianceTestEnum></returns>
        public static List<ComplianceTestEnum> GetFunctionalDataTests()
        {
            List<ComplianceTestEnum> functionalDataTests = new List<ComplianceTestEnum>();

            try
            {
               
                // The path is built from the current working directory, not the assembly location,
                // so the file is only found when the process starts in the application folder.
                string functionalTestFilePath = Directory.GetCurrentDirectory() + "\\Resource\\IEC Resource\\Functional_Data_Tests.json";
                if (File.Exists(functionalTestFilePath))
                {
                    string fileData = File.ReadAllText(functionalTestFilePath);
                    // If the file holds the literal null, functionalTest is null and the next line
                    // throws; the catch then logs and the empty list is returned.
                    FunctionalTestIEC functionalTest = JsonConvert.DeserializeObject<FunctionalTestIEC>(fileData);
                    // This can become null when the JSON lacks ComplianceTestEnums, so callers may
                    // receive null rather than an empty list.
                    functionalDataTests = functionalTest.ComplianceTestEnums;
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, "Functional_Data_Tests file is missing " + functionalTestFilePath);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, MethodBase.GetCurrentMethod().Name + ex);
            }

            // A missing file or a read or parse failure yields an empty list, which makes the
            // caller remove nothing.
            return functionalDataTests;
        }

        /// <summary>
        /// To remove the Functional Tests from MO_Test
        /// </summary>
        /// <param name="IgonreTests">Tests to be removed</param>
        /// <param name="C2Tescaselist">List of Test to be modified</param>
        public static void IgnoreFunctionalDataTests(List<ComplianceTestEnum> IgonreTests, Dictionary<PDAppMode, List<TestCaseDetails>> C2Tescaselist)
        {
            // A null IgonreTests or C2Tescaselist throws here and is only logged, leaving the test
            // list unchanged.
            try
            {

                if (C2Tescaselist.ContainsKey(PDAppMode.MO_TEST))
                {
                    List<TestCaseDetails> list = C2Tescaselist[PDAppMode.MO_TEST];

                    // Get the objects to be removed
                    List<TestCaseDetails> objectsToRemove = list.Where(item => IgonreTests.Contains(item.TestCaseEnum)).ToList();

                    // Remove the objects from the original list
                    foreach (var obj in objectsToRemove)
                    {
                        // Remove deletes the first equal item per call; each collected item is
                        // removed once, so duplicates in the list are all removed.
                        list.Remove(obj);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, MethodBase.GetCurrentMethod().Name + ex);
            }
        }


    }
}
