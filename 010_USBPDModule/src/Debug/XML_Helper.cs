/*
 * Turns offline capture trace files into test-case details for a report. UpdateCaptureInfo walks a
 * folder tree and records each .grltrace file. GetCaptureTestCaseDetailsFromCapture then unzips
 * each trace into a SignalFiles working folder, reads a testresult.deb JSON file into
 * TestCaseDetails, and returns the distinct test enums found. Get_NA_TestCaseDetails adds
 * supported tests missing from that set as Aborted, sorts the list and appends it to the module's
 * test case list. XMLCaptureDatas and TestCaseDetails only grow, so repeated calls add duplicates.
 */
#region Project References
using AppFrameWork;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
#endregion Project References

#region .NET References
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
#endregion .NET References

namespace USB_PDModule.Debug
{
    public class XMLHelper
    {

        public List<XMLTraceData> XMLCaptureDatas;
        public List<TestCaseDetails> TestCaseDetails;

        public XMLHelper()
        {
            XMLCaptureDatas = new List<XMLTraceData>();
            TestCaseDetails = new List<TestCaseDetails>();
        }

        /// <summary>
        /// Subfolders are scanned before the folder's own files, so deeper traces are added first.
        /// The extension match ignores case. A missing folder is logged rather than thrown. An
        /// exception at any level is logged and ends the scan of that folder only, because each
        /// recursive call has its own catch.
        /// </summary>
        public void UpdateCaptureInfo(string folderLoc)
        {
            try
            {

                if (Directory.Exists(folderLoc))
                {
                    List<string> folderList = Directory.GetDirectories(folderLoc).ToList();
                    List<string> fileList = new List<string>();

                    for (int subFolderCnt = 0; subFolderCnt < folderList.Count; subFolderCnt++)
                    {
                        //Update each capture folder
                        UpdateCaptureInfo(folderList[subFolderCnt]);
                    }

                    fileList = Directory.GetFiles(folderLoc).ToList() ?? new List<string>();

                    for (int tracefileCnt = 0; tracefileCnt < fileList.Count; tracefileCnt++)
                    {
                        string filePath = fileList[tracefileCnt];
                        string extensionStr = Path.GetExtension(filePath);
                        if (extensionStr.ToLower().Equals(".grltrace"))
                        {
                            XMLCaptureDatas.Add(new XMLTraceData(filePath));
                        }
                    }


                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + "Directory not found -" + folderLoc);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Example: a trace at X\Cap1\run.grltrace is extracted to &lt;AppData&gt;SignalFiles\Cap1.
        /// Every non-null deserialized result is added to TestCaseDetails, but each enum appears
        /// only once in the returned list.
        /// </summary>
        public List<ComplianceTestEnum> GetCaptureTestCaseDetailsFromCapture(List<XMLTraceData> traceDatas)
        {
            List<ComplianceTestEnum> applicableTestEnums = new List<ComplianceTestEnum>();

            string mainFolder = FWAppObj.FWHost.AppDataFolder + "SignalFiles";

            for (int capCnt = 0; capCnt < traceDatas.Count; capCnt++)
            {
                // The working folder is cleared before each capture, so files from the previous
                // capture are removed before the next extraction.
                ResetFolder(mainFolder);
                string directoryName = Path.GetDirectoryName(traceDatas[capCnt].CaptureLocation);
                string[] splitFolder = directoryName.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });

                // This is the last segment of the trace's directory. Two traces in the same folder
                // share one extraction folder, and the later one replaces the earlier.
                string captureFolder = splitFolder[splitFolder.Length - 1];
                string capFullPath = Path.Combine(mainFolder, captureFolder);

                using (var archive = System.IO.Compression.ZipFile.Open(traceDatas[capCnt].CaptureLocation, ZipArchiveMode.Read))
                {
                    // Directory.Delete removes the folder with all its contents, and the
                    // method has no catch, so any exception reaches the caller.
                    if (Directory.Exists(capFullPath))
                        Directory.Delete(capFullPath, true);

                    archive.ExtractToDirectory(capFullPath);
                }
                // The result file is looked for at the top of the extracted folder.
                if (File.Exists(capFullPath + "\\testresult.deb"))
                {
                    TestCaseDetails testCaseDetails = (TestCaseDetails)JSONSerializer.DeserializeData(capFullPath + "\\testresult.deb", typeof(TestCaseDetails));
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Test res file is available");
                    if (testCaseDetails != null)
                    {
                        TestCaseDetails.Add(testCaseDetails);
                        if (!applicableTestEnums.Contains(testCaseDetails.TestCaseEnum))
                            applicableTestEnums.Add(testCaseDetails.TestCaseEnum);
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Test res file is not available");
                }
            }

            return applicableTestEnums;
        }

        public void ResetFolder(string signalFileLoc)
        {
            string signalFilesTempLoc = signalFileLoc + "\\Temp";

            DeleteFiles(signalFilesTempLoc, signalFileLoc);


        }
        /// <summary>
        /// Deletes the files directly inside each subfolder of signalFilesLoc, then the subfolder
        /// itself. Files at the top level stay. A subfolder that still holds nested folders makes
        /// the non-recursive Directory.Delete throw. The exception is logged and ends the loop.
        /// </summary>
        private void DeleteFiles(string signalFilesTempLoc, string signalFilesLoc)
        {
            try
            {
                if (Directory.Exists(signalFilesLoc))
                {
                    List<string> folderList = Directory.GetDirectories(signalFilesLoc).ToList();
                    List<string> fileList = new List<string>();

                    for (int subFolderCnt = 0; subFolderCnt < folderList.Count; subFolderCnt++)
                    {
                        string captureFolder = folderList[subFolderCnt];
                        fileList = Directory.GetFiles(captureFolder).ToList() ?? new List<string>();

                        for (int tracefileCnt = 0; tracefileCnt < fileList.Count; tracefileCnt++)
                        {
                            File.Delete(fileList[tracefileCnt]);
                        }
                        Directory.Delete(captureFolder);
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
        }
        public void GenerateXML()
        {
            XML_Format xmlWriter = new XML_Format();
            string mainFolder = "C:\\Contoso\\USBPD-C2-Browser-App\\Report\\TempReport\\OfflineCapture\\";
            xmlWriter.GenerateXMLReport(mainFolder, DateTime.Now.ToString(), "ContosoReport");
        }

        /// <summary>
        /// Walks enum values 253 to 313; the end bound is exclusive. Each value missing from
        /// applicableTestEnums has its details fetched. If supported, it is marked selected with an
        /// Aborted result and added. The whole list, including the caller's entries, is then sorted
        /// and appended to ModuleHelper.TestCaseList, so a second call appends everything again.
        /// </summary>
        public void Get_NA_TestCaseDetails(List<TestCaseDetails> testCaseDetails, List<ComplianceTestEnum> applicableTestEnums)
        {

            int iStartCnt = 253; int iEndCnt = 314;
            for (int testcaseCnt = iStartCnt; testcaseCnt < iEndCnt; testcaseCnt++)
            {
                ComplianceTestEnum testEnum = (ComplianceTestEnum)testcaseCnt;
                if (!applicableTestEnums.Contains(testEnum))
                {
                    TestCaseDetails testDetails = ModuleHelper.GetTestCaseDetails_FTS(testEnum);
                    if (testDetails != null && testDetails.IsSupported)
                    {
                        testDetails.IsSelected = true;
                        testDetails.TestResultObject.UpdateTestResult(TestResult.Aborted);
                        testCaseDetails.Add(testDetails);
                    }
                }
            }


            ModuleHelper.SortFunctionalTestName(testCaseDetails);

            ModuleHelper.TestCaseList.AddRange(testCaseDetails);
        }


    }

    /// <summary>
    /// Holds the path of one trace file. GetCaptureTestCaseDetailsFromCapture opens it as a zip
    /// archive.
    /// </summary>
    public class XMLTraceData
    {
        public string CaptureLocation;


        public XMLTraceData(string capLoc)
        {
            CaptureLocation = capLoc;
        }
    }
}
