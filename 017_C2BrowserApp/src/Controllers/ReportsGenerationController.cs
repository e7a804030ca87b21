/*
 * Serves the browser client's report endpoints. It lists, sizes, zips, downloads and deletes
 * per-run result folders under the temporary report directory. It also reads and writes the report
 * header fields kept in the shared property bag. Run folders are addressed by their position in
 * the list that GetTestRunInfo rebuilds from disk on every call, so the per-index delete and
 * download endpoints re-enumerate the directory and index into that fresh list. Downloads go
 * through GetZipFile, which writes an uncompressed archive next to the folder and hands its path
 * to a PhysicalFileResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using AppFrameWork;
using PelvoTec;
using SelvaDex;
using BeltaRexC2;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TestCaseHelper;
using USB_PDModule;
using C2BrowserApp.Helpers;
using C2BrowserApp.Models;

namespace C2BrowserApp.Controllers
{
    [Route("api/[controller]")]
    [EnableCors("MyPolicy")]
    [ApiController]
    public class ReportsGenerationController : ControllerBase
    {
        /// <summary>
        /// Shared instance taken from ControllerHelper, so values written by PostUpdateReportInputs
        /// are seen by later requests that read the same bag.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;
        /// <summary>
        /// Plain string concatenation adds no separator, so the path is only correct if one of the
        /// two host values supplies the directory separator at the join.
        /// </summary>
        private readonly string _tempReportFolderPath = FWAppObj.FWHost.AppDataFolder + FWAppObj.FWHost.TempReportPath;

        [HttpGet("GetDeleteAllTestData")]
        public void GetDeleteAllTestData()
        {
            List<TestRun> testRuns = new List<TestRun>();
            // GetDirectories throws DirectoryNotFoundException when the root is absent;
            // GetTestRunInfo, by contrast, checks that the root exists first.
            var tempItemsFolders = Directory.GetDirectories(_tempReportFolderPath).ToList();
            foreach (var tempItemsFolder in tempItemsFolders)
            {
                DirectoryInfo testrunFolder = new DirectoryInfo(tempItemsFolder);

                if (testrunFolder.Exists)
                {
                    // Files go first and subfolders are deleted recursively, because the
                    // non-recursive Delete below throws IOException on a folder that is not empty.
                    foreach (FileInfo file in testrunFolder.GetFiles())
                        file.Delete();
                    foreach (DirectoryInfo subfolder in testrunFolder.GetDirectories())
                        subfolder.Delete(true);
                    testrunFolder.Delete();
                }
            }

            // Loose files in the root are removed too, while the root folder itself is kept so
            // later runs can still write into it.
            DirectoryInfo info = new DirectoryInfo(_tempReportFolderPath);
            foreach (FileInfo file in info.GetFiles())
            {
                file.Delete();
            }
        }

        /// <summary>
        /// resultIndex is a position in the list that GetTestRunInfo builds right now, so it must
        /// lie in 0..Count-1 or the indexer throws ArgumentOutOfRangeException. The returned list
        /// is that same enumeration minus the removed entry, so the client can refresh without
        /// another call.
        /// </summary>
        [HttpGet("GetDeleteTestResult/{resultIndex}")]
        public List<TestRun> GetDeleteTestResult(int resultIndex)
        {
            var testRuns = GetTestRunInfo();
            DirectoryInfo resultFolder = new DirectoryInfo(testRuns[resultIndex].ResultsFolder);

            if (resultFolder.Exists)
            {
                foreach (FileInfo file in resultFolder.GetFiles())
                    file.Delete();
                foreach (DirectoryInfo subfolder in resultFolder.GetDirectories())
                    subfolder.Delete(true);
                resultFolder.Delete();
            }

            testRuns.RemoveAt(resultIndex);

            return testRuns;
        }

        [HttpGet("GetReportFile")]
        public IActionResult GetReportFile()
        {
            //For generating user report
            if (!String.IsNullOrEmpty(ModuleHelper.CurrentReportFilePath))
            {
                // FileMode.Open throws FileNotFoundException if the path is set but the file is
                // gone; an empty path skips this and yields 400 instead.
                var fileStream = new FileStream(ModuleHelper.CurrentReportFilePath,
                    FileMode.Open);
                return File(fileStream, "application/octet-stream", Path.GetFileName(ModuleHelper.CurrentReportFilePath));
            }
            return BadRequest("Please run test cases before downloading report");
        }

        [HttpGet("GetReportFileName")]
        public string GetReportFileName()
        {
            //For generating user report
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Break, "##########" + ModuleHelper.CurrentReportFilePath, DebLogIdentifier.Data);
            // Returns null when no report path is set, since Path.GetFileName passes null through.
            return Path.GetFileName(ModuleHelper.CurrentReportFilePath);
        }

        [HttpGet("GetResultsFolderName")]
        public string GetResultsFolderName()
        {
            return ModuleHelper.TestProjectFolderName;
        }

        [HttpGet("GetReportInputs")]
        public ReportInputs GetReportInputs()
        {
            var reportInputs = new ReportInputs();
            // Any exception, including an InvalidCastException from a non-string property, is
            // logged and the partly filled object is still returned.
            try
            {
                var manufacturer = (string)_propertyBag.GetPropertyValue(PropertyItem.Manufacturer);
                var modelNumber = (string)_propertyBag.GetPropertyValue(PropertyItem.ModelNumber);
                var remarks = (string)_propertyBag.GetPropertyValue(PropertyItem.Remarks);
                var serialNumber = (string)_propertyBag.GetPropertyValue(PropertyItem.SerialNumber);
                var testEngineer = (string)_propertyBag.GetPropertyValue(PropertyItem.TestEngineer);
                var testLab = (string)_propertyBag.GetPropertyValue(PropertyItem.TestLab);
                var reportFolderPath = (string)_propertyBag.GetPropertyValue(PropertyItem.ReportFolderPath);
                reportInputs.Manufacturer = manufacturer;
                reportInputs.ModelNumber = modelNumber;
                reportInputs.Remarks = remarks;
                reportInputs.SerialNumber = serialNumber;
                reportInputs.TestEngineer = testEngineer;
                reportInputs.TestLab = testLab;
                // Manufacturer, model and serial read from the bag are overwritten here by values
                // from ModuleHelper. Only the VIF-loaded case passes false; both other branches
                // pass true.
                if (ModuleHelper.IsVIFLoaded)
                {
                    reportInputs.Manufacturer = ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Remote_Report_VID_Description, false);
                    reportInputs.ModelNumber = ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Remote_Report_Model_Number, false);
                    reportInputs.SerialNumber = ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Remote_Report_Serial_Number, false);
                }
                else if (ModuleHelper.IsGetCapsDone)
                {
                    reportInputs.Manufacturer = ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Remote_Report_VID_Description, true);
                    reportInputs.ModelNumber = ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Remote_Report_Model_Number, true);
                    reportInputs.SerialNumber = ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Remote_Report_Serial_Number, true);
                }
                else
                {
                    reportInputs.Manufacturer = ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Remote_Report_VID_Description, true); 
                    reportInputs.ModelNumber = ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Remote_Report_Model_Number, true); 
                    reportInputs.SerialNumber = ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Remote_Report_Serial_Number, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log,"GetReportInputs() -->>" + ex, DebLogIdentifier.Data);
            }
            return reportInputs;
        }

        [HttpGet("GetTestRunInfo")]
        public List<TestRun> GetTestRunInfo()
        {
            var testRuns = new List<TestRun>();
            // A missing report root gives an empty list rather than an exception.
            if (Directory.Exists(_tempReportFolderPath))
            {
                var tempItemsFolders = Directory.GetDirectories(_tempReportFolderPath).ToList();
                // Entries follow the order Directory.GetDirectories returns, and the index-based
                // endpoints rely on that same order.
                foreach (var tempItemsFolder in tempItemsFolders)
                    CreateTestRunDetails(testRuns, tempItemsFolder);
            }
            return testRuns;
        }

        [HttpGet("GetReportPathStatus")]
        public void GetReportPathStatus() { }

        [HttpPost("PostCurrentTestReport")]
        public async Task<IActionResult> PostCurrentTestReport()
        {
            string reportPath = ModuleHelper.TestProjectPath;

            // With no project path, or no folder on disk, the method returns a null result instead
            // of a zip.
            if (string.IsNullOrEmpty(reportPath) || !Directory.Exists(reportPath))
                return null;

            string zipFilePath = GetZipFile(reportPath);

            if (!string.IsNullOrEmpty(zipFilePath))
            {
                var reportFile = new PhysicalFileResult(zipFilePath, "application/zip")
                {
                    FileDownloadName = "Report.zip"
                };

                return reportFile;
            }

            // Reached when GetZipFile returns null because the archive was not found after
            // creation.
            return StatusCode(500, "Unable to download report file");
        }


        [HttpPost("PostTestReportForIndex/{resultIndex}")]
        public IActionResult PostTestReportForIndex(int resultIndex)
        {
            var testRuns = GetTestRunInfo();
            // The same index rule as GetDeleteTestResult applies: resultIndex must be valid for
            // the list just built.
            DirectoryInfo dir = new DirectoryInfo(testRuns[resultIndex].ResultsFolder);
            if (dir.Exists)
            {
                var zipPath = GetZipFile(dir.FullName);
                HttpContext.Response.ContentType = "application/zip";

                var reportFile = new PhysicalFileResult(zipPath, "application/zip")
                {
                    FileDownloadName = "Report.zip"
                };
                return reportFile;
            }
            return StatusCode(500, "Unable to download report file");
        }

        [HttpPost("PostUpdateReportInputs")]
        public void PostUpdateReportInputs([FromBody] ReportInputs ReportInputs)
        {
            _propertyBag.UpdateProperty(PropertyItem.Manufacturer, ReportInputs.Manufacturer);
            _propertyBag.UpdateProperty(PropertyItem.ModelNumber, ReportInputs.ModelNumber);
            _propertyBag.UpdateProperty(PropertyItem.Remarks, ReportInputs.Remarks);
            _propertyBag.UpdateProperty(PropertyItem.SerialNumber, ReportInputs.SerialNumber);
            _propertyBag.UpdateProperty(PropertyItem.TestEngineer, ReportInputs.TestEngineer);
            _propertyBag.UpdateProperty(PropertyItem.TestLab, ReportInputs.TestLab);
            _propertyBag.UpdateProperty(PropertyItem.ReportFolderPath, ReportInputs.ReportFolderPath);
            
            // Also stores the folder path in ModuleHelper, besides the property bag, so code that
            // reads ModuleHelper sees the user's choice.
            ModuleHelper.PathUserProvided = ReportInputs.ReportFolderPath;
        }

        /// <summary>
        /// Recursively mirrors source into target, creating folders as needed and overwriting files
        /// of the same name. The target may already exist, since CreateDirectory does nothing for
        /// an existing folder.
        /// </summary>
        private void CopyAllSignalFiles(DirectoryInfo source, DirectoryInfo target)
        {
            Directory.CreateDirectory(target.FullName);
            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }
            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir =
                    target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAllSignalFiles(diSourceSubDir, nextTargetSubDir);
            }
        }

        private void CreateTestRunDetails(List<TestRun> testRuns, string testRunFolders)
        {
            // Size is bytes divided by 1048576 and rounded to two places, giving mebibytes; for
            // example 1,572,864 bytes becomes 1.50.
            testRuns.Add(new TestRun
            {
                FolderSize = Math.Round((DirectorySize(new DirectoryInfo(testRunFolders), true) / 1048576), 2),
                ResultsFolder = testRunFolders,
                CreationDateTime = Directory.GetCreationTime(testRunFolders).ToString("MM/dd/yyyy HH:mm")
            });
        }

        /// <summary>
        /// Sums file lengths as a decimal and recurses into each subfolder when includeSubDir is
        /// true; an empty folder gives 0.
        /// </summary>
        private decimal DirectorySize(DirectoryInfo dInfo, bool includeSubDir)
        {
            // Enumerate all the files
            decimal totalSize = dInfo.EnumerateFiles().Sum(file => file.Length);

            // If Subdirectories are to be included 
            if (includeSubDir)
            {
                // Enumerate all sub-directories
                totalSize += dInfo.EnumerateDirectories().Sum(dir => DirectorySize(dir, true));
            }
            return totalSize;
        }

        private string GetZipFile(string reportPath)
        {
            // The archive sits beside the folder, so a folder named Run1 becomes Run1.zip in the
            // same parent. An older archive is deleted first because CreateFromDirectory throws
            // IOException when the destination exists.
            string zipFilePath = reportPath + ".zip";
            if (System.IO.File.Exists(zipFilePath))
                System.IO.File.Delete(zipFilePath);

            Stopwatch watch = new Stopwatch();
            watch.Start();
            // Entries are stored uncompressed, and includeBaseDirectory true makes the folder
            // itself the top entry inside the archive.
            ZipFile.CreateFromDirectory(reportPath, zipFilePath, CompressionLevel.NoCompression, true);
            watch.Stop();

            // Logs the archive size in bytes together with the elapsed zipping time.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, $"Report{new FileInfo(zipFilePath).Length} Zipping Time={watch.Elapsed}", DebLogIdentifier.Data);

            if (zipFilePath == null || !System.IO.File.Exists(zipFilePath))
                return null;
            return zipFilePath;
        }
    }
}
