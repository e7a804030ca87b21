/*
 * Holds a five-port test configuration, a VIF model and an uploaded file with its name and path;
 * get-only properties expose them, and they change only through the Update methods.
 */
using AppFrameWork.WebAppModels;
using Microsoft.AspNetCore.Http;
using SelvaDex;

namespace USB_PDModule
{
    public class FivePortConfigRequirements
    {
        public FivePortTestingConfigModel TestConfig
        {
            get { return TestConfiguration; }
        }

        public string File_Path
        {
            get { return FilePath; }
        }

        public string File_Name
        {
            get { return FileName; }
        }

        public IFormFile VIF_File
        {
            get { return VIFFile; }
        }

        public VIFInfoModelNew VIF_Mod
        {
            get { return VIFMod; }
        }

        private FivePortTestingConfigModel TestConfiguration = null;
        private string FilePath = "";
        private string FileName = "";
        private IFormFile VIFFile = null;
        private VIFInfoModelNew VIFMod = null;
        /// <summary>
        /// Config and VIF model start as new instances and name and path as empty strings, but
        /// VIF_File stays null until UpdateVIFFile runs.
        /// </summary>
        public FivePortConfigRequirements()
        {
            FilePath = "";
            FileName = "";
            VIFMod = new VIFInfoModelNew();
            TestConfiguration = new FivePortTestingConfigModel();
        }
        /// <summary>
        /// Stores the passed reference as is, so a null argument makes TestConfig null;
        /// UpdateVIFModel behaves the same.
        /// </summary>
        public void UpdateTestConfiguration(FivePortTestingConfigModel TestConfiguration)
        {
            this.TestConfiguration = TestConfiguration;
        }
        public void UpdateVIFModel(VIFInfoModelNew VIFMod)
        {
            this.VIFMod = VIFMod;
        }

        /// <summary>
        /// Sets all three fields together, without checks.
        /// </summary>
        public void UpdateVIFFile(string strName, string strPath, IFormFile file)
        {
            FilePath = strPath;
            FileName = strName;
            VIFFile = file;
        }
    }
}
