/*
 * Holds the data that PD validation passes around and provides comparers for ordering results. It
 * covers expected header fields, per-mode index markers and tester settings, comma-separated step
 * numbers parsed into a lookup, and descriptions of which common check to skip for which packet,
 * AMS or message. It also covers a window of message and AMS lists with start/stop bounds and two
 * comparers that order items by numbers at the end of a string. The types share no state.
 * PDModeDetails owns a TesterFields_Validation, and PDMTestStepMetaData maps integer keys to
 * PDMStepID instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using NorveVo;
using System.Windows;
using TestCaseHelper;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
    }

   
    /// <summary>
    /// Every field is set once by the constructor and exposed through read-only properties. All
    /// fields except SpecificationRevision are nullable, and a null argument is stored as null.
    /// </summary>
    public class MessageHeader
    {
        private bool? _bIsExtended = null;
        private int? _iNumberOfDataObjects = null;
        private int? _iMessageID = null;
        private Port_Power_Role? _powerRole = null;
        private PD_Spec_Revision _specificationRevision;
        private PD_PORT_Type? _dataRole = null;
        private MsgType? _msgType = null;
        /// <summary>
        /// The constructor always overwrites this initializer. Omitting the last constructor
        /// argument gives true through the parameter default, while passing null explicitly stores
        /// null.
        /// </summary>
        private bool? _bCompareActualDatObj = true;

        public bool? IsExtended { get { return _bIsExtended; } }
        public int? NumberOfDataObjects { get { return _iNumberOfDataObjects; } }
        public int? MessageID { get { return _iMessageID; } }
        public Port_Power_Role? PowerRole { get { return _powerRole; } }
        public PD_Spec_Revision SpecificationRevision { get { return _specificationRevision; } }
        public PD_PORT_Type? DataRole { get { return _dataRole; } }
        public MsgType? MsgType { get { return _msgType; } }
        public bool? CompareActualDatObj { get { return _bCompareActualDatObj; } }


        public MessageHeader(bool? bExt, int? dataObj, int? iMsgId, Port_Power_Role? powRle, PD_Spec_Revision specRev, PD_PORT_Type? datRle,
             MsgType? msgty, bool? compareActualDataObj = true)
        {
            _bIsExtended = bExt;
            _iNumberOfDataObjects = dataObj;
            _iMessageID = iMsgId;
            _powerRole = powRle;
            _specificationRevision = specRev;
            _dataRole = datRle;
            _msgType = msgty;
            _bCompareActualDatObj = compareActualDataObj;
        }

    }


    /// <summary>
    /// Nothing in this class assigns the eight index fields, so each stays -1 until a caller sets
    /// it. rev likewise stays Reserved until assigned.
    /// </summary>
    [Serializable]
    public class PDModeDetails
    {
        public int GlobalStInd_CfgAsserMsg = -1;
        public int FirstAMSInd_CurrentMode = -1;
        public int GlobalSpInd__CfgAsserMsg = -1;
        public int GlobalAMSSpInd_CurrentMode = -1;
        public int GrpMsgInd = -1;
        public int After_PDC_GlobalStInd_CfgAsserMsg = -1;
        public int After_PDC_FirstAMSInd_CurrentMode = -1;
        public int After_PDC_St_GrpMsgInd = -1;
        public PD_Spec_Revision rev = PD_Spec_Revision.Reserved;
        /// <summary>
        /// Built with (0, 0, 0), so the -1 initializers declared in TesterFields_Validation never
        /// show through here.
        /// </summary>
        public TesterFields_Validation valFields = new TesterFields_Validation(0, 0, 0);
        public TesterPowerRole TstPwrRle = TesterPowerRole.None;
        public AppFrameWork.VconnVoltage VconnLev = VconnVoltage.VCONNOFF;
        public AppFrameWork.PDM_TestConditions TestCondition = PDM_TestConditions.Default;
        public BringUpProcedure BuProc = BringUpProcedure.None;
        public bool IsApplicable = true;
        /// <summary>
        /// Stays null until UpdateTestConditioninString runs. It does not follow later changes to
        /// TestCondition, so that method must be called again after TestCondition is reassigned.
        /// </summary>
        public string TestConditionName;
        public bool IsConditionConfigured = true;

        public void UpdateTestConditioninString()
        {
            TestConditionName = PDValidationHelper.GetTestConditionName(TestCondition);
        }

        public override string ToString()
        {
            // Prints six of the eight index fields, leaving out GrpMsgInd and
            // After_PDC_St_GrpMsgInd. The order is start, after-PDC start, then stop. For a fresh
            // instance the result is "StInd:-1 StAMS:-1 AftStInd:-1 AftAMS:-1 SpInd:-1 SpAMS:-1".
            string ret = string.Format("StInd:{0} StAMS:{1} AftStInd:{2} AftAMS:{3} SpInd:{4} SpAMS:{5}", GlobalStInd_CfgAsserMsg, FirstAMSInd_CurrentMode, After_PDC_GlobalStInd_CfgAsserMsg,
                After_PDC_FirstAMSInd_CurrentMode, GlobalSpInd__CfgAsserMsg, GlobalAMSSpInd_CurrentMode);
            return ret;
        }
    }

    [Serializable]
    public class TesterFields_Validation
    {
        /// <summary>
        /// Both constructors overwrite these -1 initializers, so after construction each field
        /// holds the argument value, which defaults to 0.
        /// </summary>
        public int bUsbCommCapable = -1;
        public int bISDualRolePower = -1;
        public int bIsUnChunked = -1;

        public TesterFields_Validation (int bUsbCommCapable = 0, int bISDualRolePower = 0, int bIsUnchunked = 0)
        {
            this.bUsbCommCapable = bUsbCommCapable;
            this.bISDualRolePower = bISDualRolePower;
            this.bIsUnChunked = bIsUnchunked;
        }

        /// <summary>The constructor above with all three fields 0.</summary>
        public TesterFields_Validation() : this(0, 0, 0)
        {
        }

    }

    public class PDMStepID
    {
        /// <summary>
        /// Keys are the step numbers parsed from the constructor string, and every value is
        /// inserted as -1.
        /// </summary>
        public Dictionary<int, int> dicTStepID = null;

        private List<string> stepIDs = new List<string>();

        // Condition will be applied to the [gruopStepID] packet(s) for 
        //          input format "gruopStepID= 1, 2, 3, n"
        public PDMStepID(string grupStepID = "")
        {
            // The dictionary is created before parsing, so an empty string leaves an empty
            // dictionary rather than null. A null string throws NullReferenceException at the
            // Equals call in GetActualStepIDs, and that exception is rethrown.
            dicTStepID = new Dictionary<int, int>();
            GetActualStepIDs(grupStepID);
        }

        private void GetActualStepIDs(string grupStepID)
        {
            try
            {
                if (grupStepID.Equals(string.Empty) == false)
                {
                    // Splits on commas only. int.TryParse accepts surrounding whitespace, so "1,
                    // 2, x, 3" yields keys 1, 2 and 3, and "x" is skipped. A piece with other
                    // text, such as "gruopStepID= 1", is also skipped. A repeated number such as
                    // "1,1" makes Dictionary.Add throw ArgumentException, which propagates out of
                    // the constructor.
                    stepIDs = grupStepID.Split(',').ToList();
                    for (int i = 0; i < stepIDs.Count; i++)
                    {
                        int iVal = 0;
                        if(int.TryParse(stepIDs[i], out iVal) == true)
                            dicTStepID.Add(iVal, -1);
                    }
                }
                
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    public class PDMTestStepMetaData
    {
        /// <summary>
        /// Starts empty and is filled by callers. Each value carries its own step-number
        /// dictionary.
        /// </summary>
        public Dictionary<int, PDMStepID> pdmTestStepConditions = null;

        public PDMTestStepMetaData()
        {
            pdmTestStepConditions = new Dictionary<int, PDMStepID>();
        }
    }
    /// <summary>
    /// Only the first constructor, and those that chain to it, assign most properties. The other
    /// constructors leave unassigned properties at their type defaults: false, 0, null or the
    /// enum's zero value. For example, IgnPDOLst stays null and Index stays 0 in the two
    /// constructors that take a CommonValTypeEn first. Every constructor assigns a list to
    /// ExpectedMsgs, so it is never null after construction.
    /// </summary>
    public class ComValIgnMod
    {
        /// <summary>
        /// IsSRExp, IsHR_CRExp and IsNotPDCAMS are forced false here and SkipAll stays false.
        /// IgnPDOLst keeps whatever is passed, including null.
        /// </summary>
        public ComValIgnMod(int index, bool isAMS, CommonValTypeEn commonCheck, bool isGoodCRCNotExp = false, List<PDOEnum> ignElements = null, bool isPDCRej = false,
            AMSName skipAMS = AMSName.Unknown, MsgType skipMsg = MsgType.Unknown_Const, VDM_CMD vdmCmd = VDM_CMD.RESERVED, VDM_CMD_Type vdmCmdTy = VDM_CMD_Type.RESERVED)
        {
            Index = index;
            CommonCheck = commonCheck;
            IsAMS = isAMS;
            IsSRExp = false;
            IsHR_CRExp = false;
            IsGoodCRCNotExp = isGoodCRCNotExp;
            IsNotPDCAMS = false;
            IgnPDOLst = ignElements;
            IsPDCReject = isPDCRej;
            SkipAMS = skipAMS;
            SkipMsgTy = skipMsg;
            ExpectedMsgs = new List<MsgType>();
            VdmCmd = vdmCmd;
            VdmCmdTy = vdmCmdTy;
            ConditionID = SkipCondition.None;
        }

        /// <summary>The message at this index, in every common check.</summary>
        public ComValIgnMod(int index) : this(index, false, CommonValTypeEn.CommonCheck_PD_All)
        {
        }

        /// <summary>The check to skip with no message index (Index -1), optionally for one message type.</summary>
        public ComValIgnMod(bool isAMS, CommonValTypeEn commonCheck, bool isGoodCRCNotExp = false, MsgType? skipMsg = null)
            : this(-1, isAMS, commonCheck, isGoodCRCNotExp, null, false, AMSName.Unknown, skipMsg ?? MsgType.Unknown_Const)
        {
        }

        /// <summary>The AMS, message and VDM command to skip, in every common check and at any index.</summary>
        public ComValIgnMod(AMSName skipAMS, MsgType skipMsg, VDM_CMD vdmCmd, VDM_CMD_Type vdmCmdTy)
            : this(-1, true, CommonValTypeEn.CommonCheck_PD_All, false, null, false, skipAMS, skipMsg, vdmCmd, vdmCmdTy)
        {
        }

        /// <summary>
        /// SkipMsgTy, VdmCmd, VdmCmdTy, SkipAll and InterruptibleCheck are not assigned here and
        /// stay at their defaults. IgnPDOLst is set to an empty list rather than null.
        /// </summary>
        public ComValIgnMod(bool isSRExp, bool isHRExp, CommonValTypeEn commonCheck, List<MsgType> expMsgs = null)
        {
            IsSRExp = isSRExp;
            IsHR_CRExp = isHRExp;
            CommonCheck = commonCheck;
            IsGoodCRCNotExp = false;
            Index = -1;
            IsAMS = false;
            IsNotPDCAMS = false;
            IgnPDOLst = new List<PDOEnum>();
            IsPDCReject = false;
            SkipAMS = AMSName.Unknown;
            // A null expMsgs becomes an empty list, so callers can enumerate ExpectedMsgs without
            // a null check.
            ExpectedMsgs = expMsgs ?? new List<MsgType>();
            ConditionID = SkipCondition.None;

        }

        public ComValIgnMod(bool isNotPDCAMS)
        {
            IsSRExp = false;
            IsHR_CRExp = false;
            IsGoodCRCNotExp = false;
            // Index is 0 here, whereas the other no-index constructors use -1.
            Index = 0;
            IsAMS = false;
            IsNotPDCAMS = isNotPDCAMS;
            IgnPDOLst = new List<PDOEnum>();
            IsPDCReject = false;
            SkipAMS = AMSName.Unknown;
            ExpectedMsgs = new List<MsgType>();
            ConditionID = SkipCondition.None;
        }

        public ComValIgnMod(CommonValTypeEn commonCheck)
        {
            // This is one of only two constructors that set SkipAll. Index, IsAMS and IgnPDOLst
            // keep their defaults of 0, false and null.
            SkipAll = true;
            CommonCheck = commonCheck;
            ExpectedMsgs = new List<MsgType>();
            ConditionID = SkipCondition.None;
        }

        public ComValIgnMod(int AMSIndex, bool skipInterruptibleCheck)
        {
            // The skipInterruptibleCheck argument is stored unchanged in InterruptibleCheck. IsAMS
            // is forced true, and CommonCheck keeps its default.
            Index = AMSIndex;
            IsAMS = true;
            InterruptibleCheck = skipInterruptibleCheck;
            ConditionID = SkipCondition.None;
            ExpectedMsgs = new List<MsgType>();
        }
        public ComValIgnMod(int index, bool isAMS, CommonValTypeEn commonCheck, SkipCondition skipCondition)
        {
            // IgnPDOLst stays null, and the skip-target properties keep their defaults.
            Index = index;
            IsAMS = isAMS;
            CommonCheck = commonCheck;
            ConditionID = skipCondition;
            ExpectedMsgs = new List<MsgType>();
        }

        public ComValIgnMod(CommonValTypeEn commonCheck, SkipCondition skipCondition)
        {
            SkipAll = true;
            CommonCheck = commonCheck;
            ConditionID = skipCondition;
            ExpectedMsgs = new List<MsgType>();
        }

        public int Index { get; private set; }
        public CommonValTypeEn CommonCheck { get; private set; }
        public bool IsAMS { get; private set; }
        public bool IsSRExp { get; private set; }
        public bool IsHR_CRExp { get; private set; }
        public List<MsgType> ExpectedMsgs { get; private set; }
        public bool IsGoodCRCNotExp { get; private set; }
        public bool IsNotPDCAMS { get; private set; }
        public List<PDOEnum> IgnPDOLst { get; private set; }

        public bool IsPDCReject { get; private set; }
        public AMSName SkipAMS { get; private set; }
        public MsgType SkipMsgTy { get; private set; }
        public bool SkipAll { get; private set; }
        public VDM_CMD VdmCmd { get; private set; }
        public VDM_CMD_Type VdmCmdTy { get; private set; }
        public bool InterruptibleCheck { get; private set; }
        /// <summary>
        /// This is the only property with a public setter, so ConditionID can be changed after
        /// construction.
        /// </summary>
        public SkipCondition ConditionID { get; set; }

        public override string ToString()
        {
            string retStr = "";
            //========= Filling the general details ============
            string amsOrInd = IsAMS == true ? "AMS" : "Pkt Index";
            // The first label is "AMS" when IsAMS is true and "Pkt Index" otherwise. SkipAll, the
            // VDM fields, InterruptibleCheck, ExpectedMsgs and ConditionID are not printed.
            retStr = string.Format("{0}: {1} skipped in {2}. HR/CR: {3}, SR: {4}, GC Not Exp: {5}, Not PDC AMS: {6},",
               amsOrInd, Index, CommonCheck.DeclaredName(), IsHR_CRExp, IsSRExp, IsGoodCRCNotExp, IsNotPDCAMS) +
               string.Format("PDC Reject:{0}, Skip AMS:{1}, Skip MsgTy:{2} PDO Ele:", IsPDCReject, SkipAMS.DeclaredName(), SkipMsgTy.DeclaredName());

            //================ Filling the PDO Elements for common validation =========
            IgnPDOLst = IgnPDOLst ?? new List<PDOEnum>();
            // The line above replaces a null IgnPDOLst with an empty list, so calling ToString can
            // change the object. Each element is followed by " ,", so two elements end with "...
            // ,... ,".
            for (int i = 0; i < IgnPDOLst.Count; i++)
            {
                retStr += string.Format("{0} ,", IgnPDOLst[i].DeclaredName());
            }
            return retStr;
        }

    }

    public class CurrentOriginDetails
    {
        /// <summary>
        /// The constructor overwrites both initializers.
        /// </summary>
        public AppFrameWork.TestResult TstResult = AppFrameWork.TestResult.Waiting;
        public string MessageOrigin = "Tester";

        public CurrentOriginDetails(AppFrameWork.TestResult testRsult, string msgOrigin)
        {
            TstResult = testRsult;
            MessageOrigin = msgOrigin;
        }
    }


    /// <summary>
    /// Specific for grading the messages/AMS against rules and 
    /// message origin will recorded and obtain the overall grading results
    /// </summary>
    public class CurrentIterationDetails
    {
        /// <summary>
        /// Stores the caller's list references, so later changes to those lists are visible here.
        /// </summary>
        public List<PDMessage> msgList = null;
        public int iStMsgList = 0;
        public int iSpMsgList = 0;

        public List<AtomicMessageSequence> amsList = null;
        public int iStAmsList = 0;
        public int iSPAmsList = 0;

        public CurrentIterationDetails(List<PDMessage> PDMsgList, int StMsgList, int SpMsgList,
             List<AtomicMessageSequence> AMSList, int StAmsList, int SpAmsList)
        {
            msgList = PDMsgList;
            iStMsgList = StMsgList;
            iSpMsgList = SpMsgList;

            amsList = AMSList;
            iStAmsList = StAmsList;
            iSPAmsList = SpAmsList;
        }

        /// <summary>
        /// Returns currentIndex + 1 when it lies within the inclusive range iStAmsList..iSPAmsList,
        /// otherwise -1. With bounds 2 and 5: input 3 gives 4, input 5 gives -1 because 6 is past
        /// the stop, and input 0 gives -1 because 1 is below the start. amsList itself is never
        /// checked.
        /// </summary>
        public int GetNextAMSIndex(int currentIndex)
        {
            try
            {
                // Take the current AMS index and increment it by 1
                currentIndex += 1;

                if (currentIndex >= iStAmsList && currentIndex <= iSPAmsList)
                {
                    return currentIndex;
                }
                else
                {
                    currentIndex = -1;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return currentIndex;
        }

        /// <summary>
        /// used to update all the test results with respec to orogin and some errors
        /// </summary>
        /// <param name="testResult"></param>
        /// <param name="testResults"></param>
        public void UpdateEachTestResult(AppFrameWork.TestResult testResult, params PDTestResult[] testResults)
        {
            // Applies the same result to every argument. Calling it with no results does nothing.
            foreach (PDTestResult psResult in testResults)
            {
                psResult.UpdateTestResult(testResult);
            }
        }

        /// <summary>
        /// used to sort the test results by the number at the end of their assertion description
        /// </summary>
        /// <param name="pDTestResult"></param>
        public void SortAssertion(System.Collections.Generic.List<PDTestResult> pDTestResult)
        {
            try
            {
                // List.Sort is not stable, so results with equal trailing numbers may change
                // relative order. Any exception, for example from a null description, is logged
                // and swallowed, and the caller is not told the sort failed.
                pDTestResult.Sort(new IntegerComparer());
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
    }

    class IntegerComparer : IComparer<PDTestResult>
    {
        public int Compare(PDTestResult x, PDTestResult y)
        {
            // Compares numerically instead of as text, so "Assertion 3" sorts before "Assertion
            // 12". Descriptions without a trailing number count as 0 and sort before numbered
            // ones.
            int numberX = ExtractInteger(x.TestAssertionDesc);
            int numberY = ExtractInteger(y.TestAssertionDesc);
            return numberX.CompareTo(numberY);
        }

        private int ExtractInteger(string str)
        {
            //Use regex to extract the integer at the end of the string
            Match match = Regex.Match(str, @"\d+$");
            if (match.Success)
            {
                return int.Parse(match.Value);
            }
            return 0; // If no integer is found, default to 0
        }
    }

    public class StringNumericComparer : IComparer<TestCaseDetails>
    {

        /// <summary>
        /// Orders by the number before the last dot, then by the number after it. "TC_4.9" sorts
        /// before "TC_4.10" because 4 equals 4 and 9 is less than 10.
        /// </summary>
        public int Compare(TestCaseDetails x, TestCaseDetails y)
        {

            int[] numbersX = GetLastTwoNumbers(x.TestId);
            int[] numbersY = GetLastTwoNumbers(y.TestId);

            if (numbersX[0] != numbersY[0])
                return numbersX[0].CompareTo(numbersY[0]);

            return numbersX[1].CompareTo(numbersY[1]);
        }

        private int[] GetLastTwoNumbers(string str)
        {
            // Use regex to extract the last two numbers in the string
            Match match = Regex.Match(str, @"(\d+)\.(\d+)$");
            if (match.Success)
            {
                int[] result = new int[2];
                result[0] = int.Parse(match.Groups[1].Value);
                result[1] = int.Parse(match.Groups[2].Value);
                return result;
            }
            return new int[2] { 0, 0 }; // If no valid format is found, default to [0, 0]
        }
    }


}
