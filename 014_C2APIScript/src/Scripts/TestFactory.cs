/*
 * Holds the ordered list of scripts for one report folder. InitializeTestList builds scripts with
 * the shared controller, helper and folder and appends them. ExecuteTests then calls RunTest on
 * each in list order. Each method catches any exception and prints it. Because the try block
 * surrounds the whole loop, an exception in one script skips the scripts after it.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using System.Windows.Forms;
using IxneRio;

namespace C2APIScript.Scripts
{
    class TestFactory
    {
        public List<TestScript> __testList;

        public TestFactory()
        {
            __testList = new List<TestScript>();
        }
        
        public void InitializeTestList(BrivatraC2Controller objController, ApiHelper objApiHelper, string reportPath)
        {
            try
            {
                //Add Your Test script here to execute SoureceTestCase DLL 
                TestScript PCD_PD2_Reject_On_Sw_Reset_Neg = new TG3_TS1_ControlValidMesaage(objController, objApiHelper, reportPath);
                __testList.Add(PCD_PD2_Reject_On_Sw_Reset_Neg);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Scripts run one after another on the same controller, so each script's own setup and
        /// teardown decide what state the next one starts from.
        /// </summary>
        public void ExecuteTests()
        {
            try
            {
                foreach (TestScript test in __testList)
                {
                    test.RunTest();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
