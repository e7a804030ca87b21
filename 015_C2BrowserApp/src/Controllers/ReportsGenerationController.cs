/*
 * Serves the report side of the test app over HTTP: it lists, zips, downloads and deletes per-run
 * result folders kept under one temporary report folder, and it reads and stores the report header
 * fields. GetTestRunInfo scans that folder and builds the TestRun list. The delete and
 * download-by-index actions rebuild the same list and pick an entry by position, so an index only
 * means something against a list fetched from the same folder contents. GetZipFile writes each
 * archive beside the folder it zips. Report header values come from the property bag, and
 * USB_PDModule.ModuleHelper values replace the device fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using AppFrameWork;
using C2BrowserApp.Helpers;
using C2BrowserApp.Models;
using SelvaDex;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using USB_PDModule;

namespace C2BrowserApp.Controllers
{
    [Route("api/[controller]")]
    [EnableCors("MyPolicy")]
    [ApiController]
    public class ReportsGenerationController : ControllerBase
    {
        /// <summary>
        /// Taken from ControllerHelper.PropertyBag. PostUpdateReportInputs writes through it and
        /// GetReportInputs reads back through it.
        /// </summary>
        private readonly PropertyBag _propertyBag = C2BrowserApp.Helpers.ControllerHelper.PropertyBag;

        /// <summary>
        /// This is plain string concatenation with no separator inserted, so the path is only valid
        /// if one of the two parts supplies the directory separator at the join.
        /// </summary>
        private readonly string _tempReportFolderPath = FWAppObj.FWHost.AppDataFolder + FWAppObj.FWHost.TempReportPath;

        [HttpGetAttribute("GetDeleteAllTestData")]
        public void GetDeleteAllTestData()
        {
            List<TestRun> testRuns = new List<TestRun>();

            // There is nothing to delete when the temporary report folder was never created.
            // Returning early also keeps GetDirectories from throwing on a missing path.
            if (!Directory.Exists(_tempReportFolderPath))
                return;

            List<string> testRunFolders = Directory.GetDirectories(_tempReportFolderPath).ToList();

            foreach (string testRunfolder in testRunFolders)
            {
                DirectoryInfo dir = new DirectoryInfo(testRunfolder);
                if (dir.Exists)
                {
                    // Files go first, then subfolders recursively, because the final non-recursive
                    // dir.Delete() throws IOException unless the folder is already empty.
                    foreach (FileInfo fi in dir.GetFiles()) fi.Delete();
                    foreach (DirectoryInfo di in dir.GetDirectories()) di.Delete(true);
                    dir.Delete();
                }
            }
            // The loose top-level files include the .zip archives that GetZipFile writes next to
            // run folders, so previously downloaded report archives are removed too.
            DirectoryInfo reportFolder = new DirectoryInfo(_tempReportFolderPath);
            foreach (FileInfo fi in reportFolder.GetFiles())
            {
                fi.Delete();
            }
        }

        /// <summary>
        /// Deletes the run at resultIndex and returns the remaining list, so the client can redraw
        /// without calling GetTestRunInfo again. resultIndex is a zero-based position in the
        /// freshly scanned list, and a value outside 0..Count-1 throws ArgumentOutOfRangeException
        /// before anything is deleted. For example, with three run folders, index 1 removes the
        /// second scanned folder and returns two entries.
        /// </summary>
        [HttpGetAttribute("GetDeleteTestResult/{resultIndex}")]
        public List<TestRun> GetDeleteTestResult(int resultIndex)
        {
            List<TestRun> testRuns = GetTestRunInfo();
            DirectoryInfo dir = new DirectoryInfo(testRuns[resultIndex].ResultsFolder);
            if (dir.Exists)
            {
                foreach (FileInfo fi in dir.GetFiles()) fi.Delete();
                foreach (DirectoryInfo di in dir.GetDirectories()) di.Delete(true);
                dir.Delete();
            }
            // The folder is already gone from disk, so the entry is dropped from the in-memory
            // list instead of rescanning.
            testRuns.RemoveAt(resultIndex);
            return testRuns;
        }

        [HttpGetAttribute("GetReportFile")]
        public IActionResult GetReportFile()
        {
            // The type-pattern test is false for null, and IsNullOrEmpty also rejects an empty
            // path. Either case returns 400 with a message asking for a test run first.
            if (USB_PDModule.ModuleHelper.CurrentReportFilePath is string &&
                !string.IsNullOrEmpty(USB_PDModule.ModuleHelper.CurrentReportFilePath))
            {
                // FileMode.Open requires the file to exist, so a stale path throws
                // FileNotFoundException here. The stream is handed to File(), which sends it under
                // the report's own file name.
                FileStream fs = new FileStream(USB_PDModule.ModuleHelper.CurrentReportFilePath, FileMode.Open);
                return File(fs, "application/octet-stream", Path.GetFileName(USB_PDModule.ModuleHelper.CurrentReportFilePath));
            }
            else
                return BadRequest("Please run test cases before downloading report");
        }

        [HttpGetAttribute("GetReportFileName")]
        public string GetReportFileName()
        {
            // The marker prefix makes the current report path easy to find in the debug log.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "##########" + USB_PDModule.ModuleHelper.CurrentReportFilePath);
            // Path.GetFileName returns null for a null path, so before any report exists the
            // client receives null.
            return Path.GetFileName(USB_PDModule.ModuleHelper.CurrentReportFilePath);
        }

        [HttpGetAttribute("GetResultsFolderName")]
        public string GetResultsFolderName()
        {
            return USB_PDModule.ModuleHelper.TestProjectFolderName;
        }

        [HttpGetAttribute("GetReportInputs")]
        public ReportInputs GetReportInputs()
        {
            // Starts from the stored user-entered values, then replaces only the three
            // device-derived fields.
            ReportInputs ReportInputs = new ReportInputs();
            try
            {
                ReportInputs.Manufacturer = _propertyBag.GetPropertyValue(PropertyItem.ReportInputManufacturer);
                ReportInputs.ModelNumber = _propertyBag.GetPropertyValue(PropertyItem.ReportInputModelNumber);
                ReportInputs.Remarks = _propertyBag.GetPropertyValue(PropertyItem.ReportInputRemarks);
                ReportInputs.SerialNumber = _propertyBag.GetPropertyValue(PropertyItem.ReportInputSerialNumber);
                ReportInputs.TestEngineer = _propertyBag.GetPropertyValue(PropertyItem.ReportInputTestEngineer);
                ReportInputs.TestLab = _propertyBag.GetPropertyValue(PropertyItem.ReportInputTestLab);

                // When a VIF is loaded, the second argument is false; in every other state it is
                // true. Remarks, TestEngineer and TestLab are never replaced here and always come
                // from the property bag.
                if (USB_PDModule.ModuleHelper.IsVIFLoaded)
                {
                    ReportInputs.Manufacturer = USB_PDModule.ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.VendorID, false); ;
                    ReportInputs.ModelNumber = USB_PDModule.ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Stream_30X0canned_BistDataModeTestingModelNumber, false);
                    ReportInputs.SerialNumber = USB_PDModule.ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.HardwareValue, false);
                }
                else if (USB_PDModule.ModuleHelper.IsGetCapsDone)
                {
                    ReportInputs.Manufacturer = USB_PDModule.ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.VendorID, true); ;
                    ReportInputs.ModelNumber = USB_PDModule.ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Stream_30X0canned_BistDataModeTestingModelNumber, true);
                    ReportInputs.SerialNumber = USB_PDModule.ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.HardwareValue, true);
                }
                else
                {
                    ReportInputs.Manufacturer = USB_PDModule.ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.VendorID, true);
                    ReportInputs.ModelNumber = USB_PDModule.ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.Stream_30X0canned_BistDataModeTestingModelNumber, true);
                    ReportInputs.SerialNumber = USB_PDModule.ModuleHelper.GetReportInputValues(USB_PD_Module_C2_Enums.HardwareValue, true);
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged. Fields assigned before the exception keep their values
                // and the rest stay at their defaults, so a ReportInputs object is always
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetReportInputs() -->>" + ex);

            }
            return ReportInputs;
        }

        [HttpGetAttribute("GetTestRunInfo")]
        public List<TestRun> GetTestRunInfo()
        {
            // Returns an empty list when the temporary report folder is missing. Otherwise it
            // holds one TestRun per immediate subfolder, in the order Directory.GetDirectories
            // returns them, and that order is what the index-based actions rely on.
            List<TestRun> testRuns = new List<TestRun>();
            if (Directory.Exists(_tempReportFolderPath))
            {
                List<string> testRunFolders = Directory.GetDirectories(_tempReportFolderPath).ToList();

                foreach (string testRunfolders in testRunFolders)
                    CreateTestRunDetails(testRuns, testRunfolders);
            }
            return testRuns;
        }

        [HttpGetAttribute("GetReportPathStatus")]
        public void GetReportPathStatus()
        {

        }

        [HttpPost("PostCurrentTestReport")]
        public async Task<IActionResult> PostCurrentTestReport()
        {
            // Zips the folder of the current test project rather than a stored run. A missing or
            // empty path returns null instead of a result.
            string reportPath = USB_PDModule.ModuleHelper.TestProjectPath;
            if (string.IsNullOrEmpty(reportPath) || !Directory.Exists(reportPath))
                return null;
            // GetZipFile returns null when no archive exists after zipping, which leads to the 500
            // response.
            string zipFilePath = GetZipFile(reportPath);
            if (!string.IsNullOrEmpty(zipFilePath))
            {
                // PhysicalFileResult serves the archive from disk by path. The download is always
                // named Report.zip, whatever the folder was called.
                var file = new PhysicalFileResult(zipFilePath, "application/zip");
                file.FileDownloadName = "Report.zip";
                return file;
            }
            else
                return StatusCode(500, "Unable to download report file");
        }

        [HttpPost("PostTestReportForIndex/{resultIndex}")]
        public IActionResult PostTestReportForIndex(int resultIndex)
        {
            // The same index rule as GetDeleteTestResult applies: the list is rescanned, so
            // resultIndex must match the current folder order, and an out-of-range value throws.
            List<TestRun> testRuns = GetTestRunInfo();
            DirectoryInfo dir = new DirectoryInfo(testRuns[resultIndex].ResultsFolder);
            if (dir.Exists)
            {
                // The archive lands beside the run folder inside the temporary report folder,
                // replacing any earlier zip of the same run.
                string zipFilePath = GetZipFile(dir.FullName);

                HttpContext.Response.ContentType = "application/zip";
                var file = new PhysicalFileResult(zipFilePath, "application/zip");
                file.FileDownloadName = "Report.zip";
                return file;
            }
            else
                return StatusCode(500, "Unable to download report file");
        }

        [HttpPost("PostUpdateReportInputs")]
        public void PostUpdateReportInputs([FromBody] ReportInputs ReportInputs)
        {
            // Each field is stored exactly as received, including nulls from an incomplete body.
            // ReportFolderPath is also copied to ModuleHelper.PathUserProvided below.
            _propertyBag.UpdateProperty(PropertyItem.ReportInputManufacturer, ReportInputs.Manufacturer);
            _propertyBag.UpdateProperty(PropertyItem.ReportInputModelNumber, ReportInputs.ModelNumber);
            _propertyBag.UpdateProperty(PropertyItem.ReportInputRemarks, ReportInputs.Remarks);
            _propertyBag.UpdateProperty(PropertyItem.ReportInputSerialNumber, ReportInputs.SerialNumber);
            _propertyBag.UpdateProperty(PropertyItem.ReportInputTestEngineer, ReportInputs.TestEngineer);
            _propertyBag.UpdateProperty(PropertyItem.ReportInputTestLab, ReportInputs.TestLab);
            _propertyBag.UpdateProperty(PropertyItem.ReportFolderPath, ReportInputs.ReportFolderPath);
            ModuleHelper.PathUserProvided = ReportInputs.ReportFolderPath;
        }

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


        /// <summary>
        /// FolderSize is the recursive byte total divided by 1,048,576 and rounded to two places,
        /// so 1,572,864 bytes gives 1.5 and 3,500,000 bytes gives 3.34. CreationDateTime is
        /// formatted as month/day/year with 24-hour time.
        /// </summary>
        private void CreateTestRunDetails(List<TestRun> testRuns, string testRunFolders)
        {
            testRuns.Add(new TestRun
            {
                FolderSize = Math.Round(DirectorySize(new DirectoryInfo(testRunFolders), true) / (1024 * 1024), 2),
                ResultsFolder = testRunFolders,
                CreationDateTime = Directory.GetCreationTime(testRunFolders).ToString("MM/dd/yyyy HH:mm")
            });
        }

        /// <summary>
        /// Sums the lengths of this folder's files, then adds each subfolder's total by recursion
        /// when includeSubDir is true. With false, only the folder's own files count, and an empty
        /// folder yields 0.
        /// </summary>
        private decimal DirectorySize(DirectoryInfo dInfo, bool includeSubDir)
        {
            // Enumerate all the files
            decimal totalSize = dInfo.EnumerateFiles().Sum(file => file.Length);

            // Add subdirectory sizes.
            if (includeSubDir)
            {
                totalSize += dInfo.EnumerateDirectories().Sum(dir => DirectorySize(dir, true));
            }
            return totalSize;
        }

        private string GetZipFile(string reportPath)
        {
            // The archive path is the folder path plus .zip, so a folder named Run1 produces
            // Run1.zip in its parent folder. This places the zip outside the folder only when
            // reportPath has no trailing separator.
            string zipFilePath = reportPath + ".zip";

            // ZipFile.CreateFromDirectory throws IOException if the destination already exists, so
            // an earlier archive of the same folder is deleted first.
            if (System.IO.File.Exists(zipFilePath))
                System.IO.File.Delete(zipFilePath);
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            // NoCompression stores entries as they are. includeBaseDirectory set to true puts
            // every entry under a top-level folder named after the zipped folder.
            ZipFile.CreateFromDirectory(reportPath, zipFilePath, CompressionLevel.NoCompression, true);
            stopwatch.Stop();
            // Records the archive size in bytes and the elapsed zipping time.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Report{new FileInfo(zipFilePath).Length} Zipping Time={stopwatch.Elapsed}");
            // Returns null only if the archive is not on disk after creation.
            if (zipFilePath == null || !System.IO.File.Exists(zipFilePath))
                return null;
            return zipFilePath;
        }
    }
}
