/*
 * Turns folders of capture traces into unit-test data stored as JSON, and reads that JSON back.
 * GetTestCases walks a folder tree and handles only files ending in .grltrace. It turns each file
 * name into a ComplianceTestEnum, loads the trace into the DataStore, and decodes its messages.
 * Each trace with at least one decoded message becomes a TestCaseModel added to UnitTestModel.
 * DecodeTraceToJSON runs that walk and then WriteJSONFile, which writes the whole model to
 * UnitTesting.json. UnitTestModel is never cleared here, so repeated walks on one instance add to
 * the same list. ReadJSONFile loads such a file and renumbers every message with one running
 * index.
 */
using AppFrameWork;
using NorveVo;
using SelvaDex;
using PelvoTec;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.UnitTest
{
    public class UnitTesting
    {
        #region Global_Variables

        //Global objects
        public UnitTestModel UnitTestModel = null;
        public TestCaseModel CurrentTestCaseDetail = null;
        public DataStore objDataStore = null;
        public ReadPacketDatafromFile_UT readFile = null;
        /// <summary>
        /// Built by string concatenation, so AppDataFolder must already end with a path separator.
        /// </summary>
        public String str_UnitTestJSonLocation = FWAppObj.FWHost.AppDataFolder + "UnitTesting.json";
        #endregion Global_Variables

        #region ConstructorDestructOR
        public UnitTesting()
        {
            objDataStore = new DataStore();
            UnitTestModel = new UnitTestModel();

        }
        #endregion ConstructorDestructOR

        #region PublicFunction
        /// <summary>
        /// Open the Trace file and get the PDMessage from the trace file. 
        /// </summary>
        /// <param name="strFilepath"></param>
        private void GetTestCases(string strFilepath)
        {
            try
            {
                // A path that is not an existing directory is silently ignored.
                if (Directory.Exists(strFilepath))
                {
                    List<String> lstrSubDirs = Directory.GetDirectories(strFilepath).ToList();
                    List<String> lstrFiles = new List<String>();


                    // Subfolders are handled before this folder's own files, so test cases from
                    // deeper folders enter the model first. That order decides the global indices
                    // assigned later by ReadJSONFile.
                    for (int iCnt = 0; iCnt < lstrSubDirs.Count; iCnt++)
                    {
                        GetTestCases(lstrSubDirs[iCnt]);
                    }

                    lstrFiles = Directory.GetFiles(strFilepath).ToList() ?? new List<String>();

                    for (int iCnt = 0; iCnt < lstrFiles.Count; iCnt++)
                    {
                        try
                        {
                        #region VerifyFile
                        //Verifiy file Extenstion                   
                        String EnStrFull = lstrFiles[iCnt];
                        string strFileext = Path.GetExtension(EnStrFull);
                        // The extension check ignores case, so ".GRLTRACE" is also accepted.
                        if (strFileext.ToLower().Equals(".grltrace"))
                        {

                            ComplianceTestEnum EnCurrTstCse = ComplianceTestEnum.SNK_0;
                            bool EnumFnd; String ActDescInCaptrue;

                            // Example: "TEST_PD_1-a.grltrace" becomes "TEST_PD_1-a", then
                            // "TEST_PD_1", then "TEST.PD.1", which is looked up as an enum
                            // description. Files whose name gives no match are skipped.
                            EnCurrTstCse = GetEnumDesc(EnStrFull, out EnumFnd, out ActDescInCaptrue);

                            if (EnumFnd)
                            {
                                // A fresh reader per file; the field keeps only the last one.
                                readFile = new ReadPacketDatafromFile_UT();
                                string strErrorList = "";
                                bool errList;
                                // The decoder is read only after the trace loads into
                                // objDataStore; a failed load skips the file without logging.
                                bool LoadTrace = objDataStore.LoadTrace(EnStrFull, out strErrorList, out errList);
                                if (!LoadTrace)
                                {
                                    continue;
                                }
                                Dictionary<string, string> strTestCaseName = new Dictionary<string, string>();
                                readFile.ReadFile(0);
                                int iTotalPdMessages = readFile.DecodeEngine.m_TotalMessageList.Count;
                                // Traces that decode to zero messages add no test case.
                                if (iTotalPdMessages > 0)
                                {
                                    CurrentTestCaseDetail = new TestCaseModel(EnCurrTstCse.DeclaredName(), readFile.DecodeEngine.m_TotalMessageList);
                                    UnitTestModel.AddTestCaseToUnitTesting(CurrentTestCaseDetail);
                                }
                            }
                        }

                        #endregion VerifyFile
                        }
                        catch (Exception ex)
                        {
                            // Errors are logged per file with its path, and the loop moves on to
                            // the next file.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Shipping, string.Format("{0}- {1} - {2}", MethodBase.GetCurrentMethod().Name, lstrFiles[iCnt], ex), DebLogIdentifier.None);
                        }


                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Shipping, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, e), DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// Create a new file json to save the the decode messages.
        /// </summary>
        /// <param name="strFilepath"></param>
        public void DecodeTraceToJSON(string strFilepath)
        {
            try
            {
                //Read Packet from File
                GetTestCases(strFilepath);
                // Runs even if the walk found nothing, in which case the file holds an empty test
                // case list.
                WriteJSONFile();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Shipping, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, e), DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// This function writes the current TestList as JSON file
        /// </summary>
        public void WriteJSONFile()
        {
            try
            {
                string testDetailsJson = JsonConvert.SerializeObject(UnitTestModel);
                //Create if doesn't exist, overwrite if exists
                FileMode filemode = FileMode.Create;
                // Any existing file is deleted before being recreated; the whole model is written
                // as one JSON line.
                if (File.Exists(str_UnitTestJSonLocation)) File.Delete(str_UnitTestJSonLocation);
                using (StreamWriter writer = new StreamWriter(new FileStream(str_UnitTestJSonLocation, filemode)))
                {
                    writer.WriteLine(testDetailsJson);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Shipping, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, e), DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// This function reads the TestList from the given JSON file
        /// </summary>
        public UnitTestModel ReadJSONFile(string strLocation)
        {
            // Starts as an empty model, which is returned when the file is missing or when reading
            // or deserializing throws.
            UnitTestModel jsonTestList = new UnitTestModel();
            try
            {
                if (File.Exists(strLocation))
                {
                    string strDetails = "";

                    using (StreamReader reader = File.OpenText(strLocation))
                    {
                        strDetails = reader.ReadToEnd();
                    }

                    jsonTestList = JsonConvert.DeserializeObject<UnitTestModel>(strDetails);

                    // The index runs across all test cases. Example: two cases with 3 and 2
                    // messages get 0,1,2 and then 3,4. ActualGlobalIndex and PlotIndex receive the
                    // same value.
                    int iGlobalIndex = 0;
                    for (int i = 0; i < jsonTestList.testCaseModels.Count; i++)
                    {

                        for (int j = 0; j < jsonTestList.testCaseModels[i].pDMessages.Count; j++)
                        {
                            jsonTestList.testCaseModels[i].pDMessages[j].ActualGlobalIndex = iGlobalIndex;
                            jsonTestList.testCaseModels[i].pDMessages[j].PlotIndex = iGlobalIndex;
                            iGlobalIndex++;
                        }
                    }

                }
                else
                {
                    // A missing file shows a message box and is logged, rather than throwing.
                    FWAppObj.FWHost.ShowMessage("File Missing", "Unit Testing", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Shipping, System.Reflection.MethodBase.GetCurrentMethod().Name + "- File missing", DebLogIdentifier.None);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Shipping, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, e), DebLogIdentifier.None);
            }
            return jsonTestList;
        }
        #endregion PublicFunction

        #region PrivateFunction

        /// <summary>
        /// To get current compliance enum name from file location.
        /// </summary>
        /// <param name="FileLoc"></param>
        /// <param name="EnFnd"></param>
        /// <param name="ActualDescInCapture"></param>
        /// <returns></returns>
        private static ComplianceTestEnum GetEnumDesc(String FileLoc, out bool EnFnd, out String ActualDescInCapture)
        {
            // EnFnd becomes true only when every step, including the enum lookup, completes
            // without throwing; otherwise SNK_0 is returned with EnFnd false.
            EnFnd = false;
            ComplianceTestEnum EnRetVal = ComplianceTestEnum.SNK_0;
            ActualDescInCapture = "";
            try
            {
                // Only the text before the first '.' is used, so dots inside the name cut it
                // short.
                String[] strSpl = Path.GetFileName(FileLoc).Split('.');
                string Desc = strSpl[0];

                Desc = ActualTestCaseName(Desc, out ActualDescInCapture);

                Desc = Desc.Replace('_', '.');

                EnRetVal = EnumHelper.GetEnumFromDescription<ComplianceTestEnum>(Desc, true);
                EnFnd = true;
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return EnRetVal;
        }

        /// <summary>
        /// With a '-', returns the text before the first '-' and puts the full input in
        /// DescBeforeChange; without one, returns the input unchanged and leaves DescBeforeChange
        /// empty. Example: "A_B-retry" returns "A_B".
        /// </summary>
        private static string ActualTestCaseName(String Desc, out String DescBeforeChange)
        {
            DescBeforeChange = "";
            try
            {
                if (Desc.Contains('-'))
                {
                    string[] strSplitDes = Desc.Split('-');
                    if (strSplitDes != null)
                    {
                        DescBeforeChange = Desc.ToString();
                        Desc = strSplitDes[0];
                    }
                }
                else
                {
                    Desc = Desc.ToString();
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Shipping, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, e), DebLogIdentifier.None);
            }
            return Desc;
        }
        #endregion PrivateFunction
    }

    /// <summary>
    /// Subclass for packet details.
    /// </summary>
    [Serializable]
    public class PacketDetailTOExport
    {
        public int Index;
        public double dStartTime;
        public double dStopTime;
        public bool IsTesterMsg;
        public MsgType strPDMessage;
        public MsgTypeSec strSecMessage;
        public SOP_TYPE sopType;
        public string portType;
        public int messgID;
        public string PDO;
        public List<byte> PDOByteList;


        /// <summary>
        /// Stores the pdoList reference as passed; the PDO string field is not set by this
        /// constructor.
        /// </summary>
        public PacketDetailTOExport(int index, double startTime, double stopTime, bool isTesterMsg, MsgType strpdMessage, MsgTypeSec strSecMsg, SOP_TYPE SOPType,
            string PortType, int msgID, List<byte> pdoList)
        {
            Index = index;
            dStartTime = startTime;
            dStopTime = stopTime;
            IsTesterMsg = isTesterMsg;
            strPDMessage = strpdMessage;
            strSecMessage = strSecMsg;
            sopType = SOPType;
            portType = PortType;
            messgID = msgID;
            PDOByteList = pdoList;
        }




    }

    [Serializable]
    public class TestCaseModel
    {
        public String TestCaseName;
        /// <summary>
        /// Private, so under JsonConvert's default settings only TestCaseName and pDMessages reach
        /// the JSON written by WriteJSONFile.
        /// </summary>
        private List<PacketDetailTOExport> packets;
        public List<PDMessage> pDMessages;


        /// <summary>
        /// pDMessages holds the decoder's list itself. packets gets one entry per message, with the
        /// port shown as "dataRole/powerRole" from the declared names.
        /// </summary>
        public TestCaseModel(string testCaseName, List<PDMessage> totalMessageList)
        {
            TestCaseName = testCaseName;
            pDMessages = totalMessageList;
            packets = new List<PacketDetailTOExport>();
            PacketDetailTOExport objPDMessages = null;
            if (totalMessageList != null)
            {

                foreach (PDMessage item in totalMessageList)
                {
                    objPDMessages = new PacketDetailTOExport(item.ActualGlobalIndex, item.dStartTime, item.dStopTime, item.IsTesterMsg, item.msgType, item.msgTypeSec, item.sopType, item.msgDataRole.DeclaredName() + "/" + item.msgPwrRole.DeclaredName(), item.msgID, item.PdoByteList);
                    packets.Add(objPDMessages);
                }
            }
        }

    }

    [Serializable]
    public class UnitTestModel
    {
        /// <summary>
        /// Filled in walk order by AddTestCaseToUnitTesting, which does not check for duplicate
        /// test case names.
        /// </summary>
        public List<TestCaseModel> testCaseModels = null;
        public UnitTestModel()
        {
            testCaseModels = new List<TestCaseModel>();
        }

        /// <summary>
        /// Add Test Case and its associated values
        /// </summary>
        /// <param name="currentTestCase"></param>
        public void AddTestCaseToUnitTesting(TestCaseModel currentTestCase)
        {
            testCaseModels.Add(currentTestCase);
        }

    }
}
