/*
 * Saves and reloads sets of selected test cases, grouped by application mode, as capture files.
 * BrivatraCaptureData holds one dictionary from mode to a list of test case details. The
 * GenerateCaptureFile overloads fill it, either by taking a whole dictionary or by appending one
 * test case, and then hand the whole object to SerializerDeserializer, which writes it with
 * DataContractSerializer to a .gcap file. The path constructor and Deserialize_MasterCapture read
 * a file back through the same helper. Read and write failures are logged and come back as false
 * or null rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using TestCaseHelper;
using System.Linq;


namespace USB_PDModule
{
    /// <summary>
    /// Marked Serializable so that DataContractSerializer, which is given this type, writes its
    /// fields, including the private dictionary, without data contract attributes.
    /// </summary>
    [Serializable]
    public class BrivatraCaptureData
    {
        /// <summary>
        /// Maps each mode to the test cases captured for it. This one field is the whole content
        /// written to and read from a capture file.
        /// </summary>
        Dictionary<AppFrameWork.PDAppMode, List<TestCaseDetails>> selectedtestdetails_AllMOI = null;

        public BrivatraCaptureData()
        {
            selectedtestdetails_AllMOI = new Dictionary<AppFrameWork.PDAppMode, List<TestCaseDetails>>();
        }

        /// <summary>
        /// When the read fails and Deserialize returns null, the dictionary is left null rather
        /// than empty.
        /// </summary>
        public BrivatraCaptureData(string fileLocation)
        {
            BrivatraCaptureData deserializedCaptureData = SerializerDeserializer.Deserialize(fileLocation);
            if (deserializedCaptureData != null)
            {

                selectedtestdetails_AllMOI = deserializedCaptureData.selectedtestdetails_AllMOI;

            }

        }

        /// <summary>
        /// Stores the caller's dictionary by reference rather than a copy, so changes the caller
        /// makes to it later show up in the next save.
        /// </summary>
        private void ExtractTestCaseData(Dictionary<AppFrameWork.PDAppMode, List<TestCaseDetails>> selectedtestcases)
        {
            selectedtestdetails_AllMOI = selectedtestcases;
        }

        /// <summary>
        /// Adds one test case under its mode: an existing list for that mode grows, otherwise a new
        /// one-item list is added. Repeated calls with the same mode keep adding entries, and any
        /// exception is swallowed.
        /// </summary>
        private void ExtractTestCaseData(TestCaseDetails selectedtestcases,AppFrameWork.PDAppMode moi)
        {
            try
            {
                if(selectedtestdetails_AllMOI.ContainsKey(moi))
                {
                    List<TestCaseDetails> testcasedetails = null;
                    if (selectedtestdetails_AllMOI.TryGetValue(moi,out testcasedetails))
                    {
                        testcasedetails.Add(selectedtestcases);
                    }
                    else
                    {
                        selectedtestdetails_AllMOI.Add(moi, new List<TestCaseDetails>() { selectedtestcases });
                    }
                   
                }
                else
                {
                    selectedtestdetails_AllMOI.Add(moi, new List<TestCaseDetails>() { selectedtestcases }); 
                }
           
            }
            catch (Exception)
            {

            }
          
        }

        /// <summary>
        /// Names the file after the mode when there is exactly one key, and Multiple_MOI otherwise,
        /// which includes an empty dictionary. A null dictionary makes Count throw, which is logged
        /// and returns false.
        /// </summary>
        public bool GenerateCaptureFile(string saveLocation, Dictionary<AppFrameWork.PDAppMode, List<TestCaseDetails>> selectedtestcases)
        {
            bool blnSuccesss = true;
            try
            {
                ExtractTestCaseData(selectedtestcases);

                string fileSaveName = "Multiple_MOI";

                if (selectedtestcases.Count == 1)
                    fileSaveName = selectedtestcases.First().Key.DeclaredName() ?? "";

                string fileSaveLocation = System.IO.Path.Combine(saveLocation, fileSaveName + "_Capture.gcap");

                // Serialize reports its own failures through a return value that is not read here,
                // so true only means that nothing in this method threw.
                SerializerDeserializer.Serialize(this, fileSaveLocation);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ONLY, "BrivatraCaptureData : GenerateCaptureFile(): " + ex.ToString(), DebLogIdentifier.PD_Log);

                blnSuccesss = false;
            }
            return blnSuccesss;
        }

        /// <summary>
        /// Saves the whole object, so the file also holds every entry added earlier to this
        /// instance. The file name comes only from this test case's TestCaseEnum.
        /// </summary>
        public bool GenerateCaptureFile(string saveLocation, TestCaseDetails selectedtestcases, AppFrameWork.PDAppMode moi)
        {
            bool blnSuccesss = true;
            try
            {
                ExtractTestCaseData(selectedtestcases, moi);

                string fileSaveLocation = Path.Combine(saveLocation, selectedtestcases.TestCaseEnum.DeclaredName() + "_Capture.gcap");

                SerializerDeserializer.Serialize(this, fileSaveLocation);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ONLY, "BrivatraCaptureData : GenerateCaptureFile(): " + ex.ToString(), DebLogIdentifier.PD_Log); ;

                blnSuccesss = false;
            }
            return blnSuccesss;
        }

        public BrivatraCaptureData Deserialize_MasterCapture(string captureFilePath)
        {
            return SerializerDeserializer.Deserialize(captureFilePath);
        }

       
    }

    class SerializerDeserializer
    {
        /// <summary>
        /// Serialize object to file
        /// </summary>
        internal static bool Serialize(BrivatraCaptureData brivatraCaptureData,string saveLocation)
        {
            bool blnSuccess = true;
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(BrivatraCaptureData));
                // FileMode.Create replaces an existing file, so a second save with the same name
                // keeps only the latest capture.
                using (FileStream stream = File.Open(saveLocation, FileMode.Create))
                {
                    serializer.WriteObject(stream, brivatraCaptureData);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ONLY, "SerializerDeserializer : Serialize(): " + ex.ToString(), DebLogIdentifier.PD_Log);
                blnSuccess = false;
            }
            return blnSuccess;
        }

        /// <summary>
        /// Returns null when the file is missing, because FileMode.Open requires it to exist, or
        /// when the file cannot be read as this type. Read errors are logged at ALL_LOG, while
        /// write errors are logged at DEBUG_ONLY.
        /// </summary>
        internal static BrivatraCaptureData Deserialize(string captureFilePath)
        {
            BrivatraCaptureData serializationobject = null;
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(BrivatraCaptureData));
                Object passedData;
                using (FileStream fileStream = File.Open(captureFilePath, FileMode.Open))
                    passedData = serializer.ReadObject(fileStream);
                if (passedData != null)
                    serializationobject = (BrivatraCaptureData)passedData;
            }
            catch (Exception ex)
            {
                serializationobject = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL_LOG, "SerializerDeserializer : Deserialize(): " + ex.ToString(), DebLogIdentifier.PD_Log);
            }
            return serializationobject;
        }


    }
}
