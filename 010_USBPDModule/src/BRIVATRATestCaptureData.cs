/*
 * Saves and loads test capture data as DataContract XML in .tcap files, and declares two data
 * classes for capture data. SerializerDeserializerNew writes either a whole List<TestCaseDetails>
 * or a per-channel calibration dictionary into a new timestamped file under a given folder. It
 * reads each kind back with a serializer built for the same root type. No method here lets an
 * exception escape: each failure is written to the framework debug logger and reported as false
 * from a save or null from a list load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using AppFrameWork;
using TestCaseHelper;
using System.Xml.Serialization;
using Newtonsoft.Json;
using CalibrationData = AppFrameWork.RealTimeDataModule.CalibrationData;


namespace USB_PDModule
{
    public class BRIVATRATestCaptureData
    {
        private List<TestCaseDetails> lstTstCaseDetails = null;
        private string strFileLocation = "";

        public BRIVATRATestCaptureData() { }
    }

    /// <summary>
    /// Groups raw real-time chunks with a calibration for each LSADC channel; the constructor
    /// creates both collections empty, so callers can add to them at once without null checks.
    /// </summary>
    public class BRIVATRAPacketSignalData
    {
        public List<RTDataChunk> ChannelData = null;
        /// <summary>
        /// Keyed by channel, so it holds at most one calibration per channel; Dictionary.Add with a
        /// channel already present throws.
        /// </summary>
        public Dictionary<LSADC_Channel, CalibrationData> CalibrationData = null;

        public BRIVATRAPacketSignalData()
        {
            this.ChannelData = new List<RTDataChunk>();
            this.CalibrationData = new Dictionary<LSADC_Channel, CalibrationData>();
        }
    }

    internal class SerializerDeserializerNew
    {
        /// <summary>
        /// Takes a folder, not a file path, and writes the whole list with a single WriteObject
        /// call; it returns true only when every step finished without an exception.
        /// </summary>
        internal static bool Serialize(List<TestCaseDetails> brivatraCaptureData, string saveLocation)
        {
            bool isSavedSucessfully = true;
            try
            {
                
                // The name carries the date and the time to the millisecond, so each save maps to
                // its own file. An existing file is never written after, since a single ReadObject
                // does not read two XML documents as one object.
                saveLocation = Path.Combine(saveLocation, "MasterTestCap_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff") + ".tcap");

                // Deserialize builds the same serializer type. DataContractSerializer checks the
                // root element against this type on reading, so a file written by
                // SerializeTestCaseData does not load there.
                DataContractSerializer dcs = new DataContractSerializer(typeof(List<TestCaseDetails>));

                // If the timestamped name already exists, CreateNew makes File.Open throw, and the
                // catch returns false instead of overwriting that file.
                FileMode fileMode = FileMode.Create;
                if (File.Exists(saveLocation))
                    fileMode = FileMode.CreateNew;

                using (FileStream fs = File.Open(saveLocation, fileMode))
                {
                    dcs.WriteObject(fs, brivatraCaptureData);
                }
            }
            catch (Exception excep)
            {
                isSavedSucessfully = false;
                // Save failures are logged at Info level, while the loads below use Error.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "SerializerDeserializer : Serialize(): " + excep);
            }

            return (isSavedSucessfully);
        }

        /// <summary>
        /// Returns null, not an exception, for a missing or locked file, malformed XML or a
        /// different root type, so callers must test the result for null.
        /// </summary>
        internal static List<TestCaseDetails> Deserialize(string captureFilePath)
        {
            List<TestCaseDetails> brivatraCaptureData = null;
            try
            {
                DataContractSerializer dcs = new DataContractSerializer(typeof(List<TestCaseDetails>));

                object loadedObj;
                using (FileStream fsStream = File.Open(captureFilePath, FileMode.Open))
                {
                    loadedObj = dcs.ReadObject(fsStream);
                }

                if (loadedObj != null)
                    brivatraCaptureData = (List<TestCaseDetails>)loadedObj;
            }
            catch (Exception excep)
            {
                brivatraCaptureData = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SerializerDeserializer : Deserialize(): " + excep.ToString());
            }
            return brivatraCaptureData;
        }


        /// <summary>
        /// Uses the same "MasterTestCap_" prefix, timestamp format and .tcap extension as
        /// Serialize, so the two kinds of file can't be told apart by name.
        /// </summary>
        internal static bool SerializeTestCaseData(List<RTDataChunk> dataChunk,
                                                    Dictionary<LSADC_Channel, CalibrationData> calibrationDetails,
                                                    string saveLocation)
        {
            bool isSavedSucessfully = true;
            try
            {
                
                saveLocation = Path.Combine(saveLocation, "MasterTestCap_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff") + ".tcap");

                DataContractSerializer dcs = new DataContractSerializer(typeof(Dictionary<LSADC_Channel, CalibrationData>));

                FileMode fileMode = FileMode.Create;
                if (File.Exists(saveLocation))
                    fileMode = FileMode.CreateNew;

                using (FileStream fs = File.Open(saveLocation, fileMode))
                {
                    dcs.WriteObject(fs, calibrationDetails);
                }
            }
            catch (Exception excep)
            {
                isSavedSucessfully = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "SerializerDeserializer : Serialize(): " + excep);
            }

            return (isSavedSucessfully);
        }

        /// <summary>
        /// Reads a file in the format SerializeTestCaseData writes; read or cast failures are
        /// logged at Error level.
        /// </summary>
        internal static void DeserializeTestCaseData(string captureFilePath)
        {
            Dictionary<LSADC_Channel, CalibrationData> sample = null;
            try
            {
                DataContractSerializer dcs = new DataContractSerializer(typeof(Dictionary<LSADC_Channel, CalibrationData>));

                object loadedObj;
                using (FileStream fsStream = File.Open(captureFilePath, FileMode.Open))
                {
                    loadedObj = dcs.ReadObject(fsStream);
                }

                if (loadedObj != null)
                    sample = (Dictionary<LSADC_Channel, CalibrationData>)loadedObj;
            }
            catch (Exception excep)
            {
                sample = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SerializerDeserializer : Deserialize(): " + excep.ToString());
            }
        }
    }
}
