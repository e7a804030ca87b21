/*
 * Collects the report header details and the save locations for a test report. Every field starts
 * as an empty string, so none is null unless a caller assigns null.
 */
using System.Web;

namespace C2BrowserApp.Models
{
    public class ReportInputs
    {
        public string Manufacturer;
        public string ModelNumber;
        public string Remarks;
        public string SavePath;
        public string SerialNumber;
        public string TestEngineer;
        public string TestLab;
        public string ReportFolderPath;

        public ReportInputs()
        {
            SavePath = "";
            Manufacturer = "";
            ModelNumber = "";
            SerialNumber = "";
            TestLab = "";
            TestEngineer = "";
            Remarks = "";
            ReportFolderPath = "";
        }
    }
}
