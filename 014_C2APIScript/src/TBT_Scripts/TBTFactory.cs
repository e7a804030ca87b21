/*
 * Runs one four-port TBT test on request from a local named-pipe server and writes the result back
 * as a single JSON line. RunScript connects and reads the first non-empty line as a
 * TBTObjectService. That object holds the test cables, device type, test case, IP addresses,
 * report path and load duration. The script runs the matching test and replies with a TBTTestData.
 * It then waits for the server's "Execution done" line, sends "exit" and closes, so one connection
 * serves exactly one test. GetAllTestDesc flattens the nested result tree into the description
 * text.
 */
using System;
using C2APIScript.TBT_Scripts.Script;
using System.IO.Pipes;
using USB_PDModule.TBT;
using Newtonsoft.Json;
using USB_PDModule;
using AppFrameWork;
using C2APIScript.Service;
using System.Text;
using System.IO;
using TestCaseHelper;
using C2APIScript.Helpers;
using TBTTestCaseName = TestCaseHelper.ComplianceTestEnum;

namespace C2APIScript.TBT_Scripts
{
    public class TBTFactory
    {
        public void RunScript()
        {
            try
            {
                // The server must create a pipe with this name. The single-argument constructor
                // targets a pipe on the local machine.
                string PipeName = "FourPortPipe";
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(PipeName))
                {
                    Console.WriteLine("Connecting to server...");
                    // Connect blocks with no timeout until the server is listening, so the script
                    // waits here indefinitely if no server appears.
                    pipeClient.Connect();

                    Console.WriteLine("Server connected.");
                    bool isPipeService = false;
                    TBTObjectService tbtService = null;

                    using (StreamReader reader = new StreamReader(pipeClient))
                    {
                        using (StreamWriter writer = new StreamWriter(pipeClient))
                        {
                            while (true)
                            {
                                // The exchange is line based. ReadLine returns null once the
                                // server closes its end, and that ends the loop.
                                string message = reader.ReadLine();

                                if (message == null)
                                    break;

                                if (string.IsNullOrEmpty(message))
                                    continue;

                                // Only the first non-empty line is taken as the service
                                // configuration. The flag is set even when deserializing yields
                                // null, and a null result then goes to the "Service failed"
                                // branch.
                                if (!isPipeService)
                                {
                                    tbtService = JsonConvert.DeserializeObject<TBTObjectService>(message);
                                    isPipeService = true;
                                    Console.WriteLine("Service done");
                                    Console.Clear();
                                }

                                if (tbtService != null)
                                {
                                    // Cable settings are copied into static ModuleHelper state
                                    // before the switch, so they are in place before any test
                                    // object is created and run.
                                    ModuleHelper.TestCable_P1 = tbtService.P1TestCable;
                                    ModuleHelper.TestCable_P2 = tbtService.P2TestCable;

                                    TBTTestData tbtTestDataResult = null;
                                    StringBuilder testDesc = new StringBuilder();
                                    string jsonTestData = string.Empty;

                                    // For Host, the test case name picks 4.2 or 4.3, and any other
                                    // name falls back to 2.11. Device always runs 2.12, whatever
                                    // the test case. Any other type writes no reply line before
                                    // the wait loop below.
                                    switch (tbtService.Tbt_DeviceType)
                                    {
                                        case TBTDeviceType.Host:
                                            if (tbtService.TestcaseName == TBTTestCaseName.TBT_4_2_Minimun_PDO_Check_Four_Port)
                                            {
                                                // Unlike the other three tests, this one is built
                                                // without an eload duration.
                                                TBT_4_2_Minimun_PDO_Check_Four_Port TestAPI_4_2 = new TBT_4_2_Minimun_PDO_Check_Four_Port(
                                                                                    tbtService.IpAddressStore, tbtService.ReportPath);

                                                // Every branch runs the test, copies the top-level
                                                // result, flattens the description tree and writes
                                                // one line. The result is read from
                                                // FourPort_Validation_Data after RunTest ends;
                                                // RunTest's return value is not used.
                                                TestAPI_4_2.RunTest();
                                                tbtTestDataResult = new TBTTestData();
                                                tbtTestDataResult.TestResult = TestAPI_4_2.FourPort_Validation_Data.TestDetails.TestResultObject.TestResult;
                                                GetAllTestDesc(TestAPI_4_2.FourPort_Validation_Data.TestDetails.TestResultObject, ref testDesc);
                                                tbtTestDataResult.TestDesc = testDesc.ToString();

                                                jsonTestData = JsonConvert.SerializeObject(tbtTestDataResult);
                                                // Flush sends the line through the pipe at once.
                                                // Without it, the reply could stay in the writer's
                                                // buffer while the script blocks reading the
                                                // server's next line.
                                                writer.WriteLine(jsonTestData);
                                                writer.Flush();
                                            }
                                            else if (tbtService.TestcaseName == TBTTestCaseName.TBT_4_3_Power_Check_UUT_Sleep_Mode)
                                            {
                                                TBT_4_3_Power_Check_UUT_Sleep_Mode TestAPI_4_3 = new TBT_4_3_Power_Check_UUT_Sleep_Mode(
                                                                                    tbtService.IpAddressStore, tbtService.ReportPath, tbtService.TbtEloadDuration);

                                                TestAPI_4_3.RunTest();
                                                tbtTestDataResult = new TBTTestData();
                                                tbtTestDataResult.TestResult = TestAPI_4_3.FourPort_Validation_Data.TestDetails.TestResultObject.TestResult;
                                                GetAllTestDesc(TestAPI_4_3.FourPort_Validation_Data.TestDetails.TestResultObject, ref testDesc);
                                                tbtTestDataResult.TestDesc = testDesc.ToString();

                                                jsonTestData = JsonConvert.SerializeObject(tbtTestDataResult);
                                                writer.WriteLine(jsonTestData);
                                                writer.Flush();
                                            }
                                            else
                                            {
                                                TBT_2_11_Power_Capacity_Host_Four_Port TestAPI_2_11 = new TBT_2_11_Power_Capacity_Host_Four_Port(
                                                                                    tbtService.IpAddressStore, tbtService.ReportPath, tbtService.TbtEloadDuration);

                                                TestAPI_2_11.RunTest();
                                                tbtTestDataResult = new TBTTestData();
                                                tbtTestDataResult.TestResult = TestAPI_2_11.FourPort_Validation_Data.TestDetails.TestResultObject.TestResult;
                                                GetAllTestDesc(TestAPI_2_11.FourPort_Validation_Data.TestDetails.TestResultObject, ref testDesc);
                                                tbtTestDataResult.TestDesc = testDesc.ToString();

                                                jsonTestData = JsonConvert.SerializeObject(tbtTestDataResult);
                                                writer.WriteLine(jsonTestData);
                                                writer.Flush();
                                            }
                                            break;
                                        case TBTDeviceType.Device:                                            
                                                TBT_2_12_Power_Capacity_Device_Four_Port TestAPI_2_12 = new TBT_2_12_Power_Capacity_Device_Four_Port(
                                                                                    tbtService.IpAddressStore, tbtService.ReportPath, tbtService.TbtEloadDuration);

                                                TestAPI_2_12.RunTest();
                                                tbtTestDataResult = new TBTTestData();
                                                tbtTestDataResult.TestResult = TestAPI_2_12.FourPort_Validation_Data.TestDetails.TestResultObject.TestResult;
                                                GetAllTestDesc(TestAPI_2_12.FourPort_Validation_Data.TestDetails.TestResultObject, ref testDesc);
                                                tbtTestDataResult.TestDesc = testDesc.ToString();

                                                jsonTestData = JsonConvert.SerializeObject(tbtTestDataResult);
                                                writer.WriteLine(jsonTestData);
                                                writer.Flush();
                                            break;
                                        default:
                                            Console.WriteLine("Device type not selected");
                                            break;
                                    }

                                    // After replying, the script reads and discards lines until
                                    // the server sends exactly "Execution done" or closes the
                                    // pipe. Empty lines and any other text are ignored.
                                    while (true)
                                    {
                                        message = reader.ReadLine();

                                        if (message == null)
                                            break;

                                        if (string.IsNullOrEmpty(message))
                                            continue;

                                        if (message == "Execution done")
                                            break;
                                    }
                                }
                                else
                                {
                                    // Reached when the first line deserialized to null. The outer
                                    // loop ends without sending "exit", and closing the reader
                                    // also closes the pipe stream it wraps.
                                    reader.Close();
                                    writer.Close();
                                    Console.WriteLine("Service failed");
                                    break;
                                }

                                // The string is fixed to "exit", so this branch always runs and
                                // the outer loop ends after the first service request. A second
                                // request on the same connection is never read.
                                string textMessage = "exit";
                                if (textMessage == "exit")
                                {
                                    // "exit" is written and flushed before the reader and writer
                                    // are closed, so it reaches the pipe first.
                                    writer.WriteLine(textMessage);
                                    writer.Flush();
                                    reader.Close();
                                    writer.Close();
                                    break;
                                }
                            }
                            pipeClient.Close();
                        }
                    }
                    Console.WriteLine("Connection closed.");
                }
            }
            catch (Exception e)
            {
                // An exception anywhere, such as a broken pipe or malformed JSON, is printed, and
                // RunScript then returns normally.
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Walks the result tree depth first and appends one line per leaf in the form "[name] -
        /// description", taking the name from DeclaredName() on the leaf's result. A node with
        /// children adds nothing itself. Example: for a root with a leaf child A and a child B
        /// whose only child is leaf C, the text gets A's line, then C's. Each call has its own try,
        /// so a failure in one subtree is printed and the parent's loop still visits the remaining
        /// siblings.
        /// </summary>
        void GetAllTestDesc(PDTestResult testResult, ref StringBuilder testDesc)
        {
            try
            {
                if (testResult != null)
                {
                    // If TestList is null, reading Count throws. The catch below handles it, and
                    // that node adds no line.
                    if (testResult.TestList.Count > 0)
                    {
                        for (int i = 0; i < testResult.TestList.Count; i++)
                        {
                            GetAllTestDesc(testResult.TestList[i], ref testDesc);
                        }
                    }
                    else
                    {
                        testDesc.AppendLine(String.Format("[{0}] - ", testResult.TestResult.DeclaredName()) + testResult.TestDesc);
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
