/*
 * Runs the whole test pass. One controller with logging on and one separate helper are built; test
 * mode is set on the controller's own ApiHelper, and the address comes from the separate helper's
 * ControllerOneIPAddress. Each iteration creates a report folder and has a fresh TestFactory fill
 * and run its list against that folder. It then writes an HTML summary and resets the controller's
 * result object, so the next iteration's summary starts empty.
 */
using System;
using AppFrameWork;
using IxneRio;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using C2APIScript.Scripts;
using System.IO;

namespace C2APIScript.Scripts
{
    class MainScriptFile
    {        
        public BrivatraC2Controller ObjController;       
        public ApiHelper ObjAPIHelper;

        public MainScriptFile()
        {
            ObjController = new BrivatraC2Controller(bEnableLogger: true);            
            ObjAPIHelper = new ApiHelper();
        }

        public void ExecuteTestFactory()
        {
            ObjController.ApiHelper.SetTestMode(true);
            string ipPort = ObjAPIHelper.ControllerOneIPAddress;
            int selectedIndex = 0;
            ObjController.Initialize(ipPort, selectedIndex);
            // The loop counter j goes to SaveTestSummary_InHTML as its last argument, so the one
            // pass here saves its summary with "0".
            int nofIteration = 1;
            for (int j = 0; j < nofIteration; j++)
            {
                //Create Report Folder
                ObjController.CreateReportFolder();
                string strReportPath = ObjController.GetReportFolderPath();
                Console.WriteLine("Report folder Path: " + strReportPath);
                TestFactory objTest = new TestFactory();
                objTest.InitializeTestList(this.ObjController, this.ObjAPIHelper, strReportPath);
                objTest.ExecuteTests();
                //Save Test Summary in HTML Format
                ObjController.SaveTestSummary_InHTML(strReportPath, "TestSummary_Iteration", j.ToString());
                ObjController.Reset_TestResultObject();
            }
        }
    }
}
