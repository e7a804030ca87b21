/*
 * Holds three types: a report class whose constructor only allocates its collections and a result
 * object; MeasResult, which folds a stream of samples into minimum, maximum and a running sum that
 * is later turned into an average; and list extensions. One extension picks a spec revision from
 * indexed mode details by message position. The other two search ComValIgnMod entries for the rule
 * that matches a given check, index and skip options, returning null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using TestCaseHelper;
using SelvaDex;
using System.Xml.Serialization;
using USB_PDModule.USBPD_Rev2;
using Newtonsoft.Json;

namespace USB_PDModule
{
    /// <summary>
    /// The constructor creates empty lists and the dictionary and a PDTestResult at Normal
    /// priority, while the XmlNode and XmlDocument fields and the folder string keep their initial
    /// null or empty values.
    /// </summary>
    public class C2XMLReportGeneration_Updated
    {
        XmlNode xmlTestReport = null;
        XmlNode xmlProduct = null;
        XmlNode xmlTool = null;
        XmlNode xmlTestRuns = null;
        XmlNode xmltestObligation = null;
        XmlDocument xmlDoc = null;
        List<TestCaseDetails> testCaselst = null;
        String strFolderLocation = "";
        Dictionary<TestGroup, List<TestCaseDetails>> tstGroupPD3 = null;
        List<XmlNode> xmlNodeAllTestData = null;
        List<XmlNode> xmlNodeSection = null;
        PDTestResult Objtestresult = null;
        private List<TestCaseDetails> testCaseList = null;

        #region constructor
        public C2XMLReportGeneration_Updated()
        {

            testCaselst = new List<TestCaseDetails>();
            tstGroupPD3 = new Dictionary<TestGroup, List<TestCaseDetails>>();
            xmlNodeAllTestData = new List<XmlNode>();
            xmlNodeSection = new List<XmlNode>();
            Objtestresult = new PDTestResult(TestValidationPriority.Normal);
            testCaseList = new List<TestCaseDetails>(); ;
        }
        #endregion
    }


    /// <summary>
    /// Min and Max stay NaN until the first sample, and AvgValue holds a running sum until
    /// UpdateAvgMeas divides it. The four strings start as "-" and are never changed by this class.
    /// </summary>
    public class MeasResult
    {
        private double m_dMinValue = double.NaN;
        private double m_dMaxValue = double.NaN;
        /// <summary>
        /// Between UpdateMeasValue calls this is the sum of all samples, not yet an average.
        /// </summary>
        private double m_dAvgValue = 0;
        private Int32 iMeasCount = 0;

        public string MinValueStr = "-";
        public string MaxValueStr = "-";
        public string AvgValueStr = "-";
        public string LimitStr = "-";

        public double MinValue
        {
            get
            {
                return m_dMinValue;
            }
            set
            {
                m_dMinValue = value;
            }
        }

        public double MaxValue
        {
            get
            {
                return m_dMaxValue;
            }
            set
            {
                m_dMaxValue = value;
            }
        }

        public double AvgValue
        {
            get
            {
                return m_dAvgValue;
            }
            set
            {
                m_dAvgValue = value;
            }
        }


        /// <summary>
        /// default constructor
        /// </summary>
        public MeasResult()
        {
            m_dMinValue = double.NaN;
            m_dMaxValue = double.NaN;
            m_dAvgValue = 0;
            iMeasCount = 0;
            MinValueStr = "-";
            MaxValueStr = "-";
            AvgValueStr = "-";
            LimitStr = "-";
        }

        /// <summary>
        /// Update the current measurement result with the passed in value.
        /// </summary>
        /// <param name="val">A new measurement.</param>
        public void UpdateMeasValue(double val)
        {
            // The first sample seeds both extremes because Math.Max and Math.Min return NaN when
            // either argument is NaN, so starting from the NaN defaults would keep them NaN
            // forever.
            if (0 == iMeasCount)
            {
                m_dMaxValue = val;
                m_dMinValue = val;
            }

            m_dMaxValue = Math.Max(m_dMaxValue, val);
            m_dMinValue = Math.Min(m_dMinValue, val);
            // Example: samples 3, 7, 5 give min 3, max 7, sum 15 and count 3, and UpdateAvgMeas
            // then leaves 5.
            m_dAvgValue += val;
            iMeasCount++;
        }

        /// <summary>
        /// After all the measured is done (possibly more than once), use this method to update the measurement average
        /// </summary>
        public void UpdateAvgMeas()
        {
            // The count is not reset, so each call divides the stored value by the same count
            // again; with no samples the average becomes NaN instead of dividing by zero.
            if (iMeasCount > 0)
                m_dAvgValue /= iMeasCount;
            else
                m_dAvgValue = double.NaN;
        }
    }

    public static class ModuleExtension
    {
        /// <summary>
        /// Returns the rev of the last entry, in list order, whose GlobalStInd_CfgAsserMsg is
        /// strictly below MessageInd. With starts 0 (rev A) and 50 (rev B), index 40 gives A, 60
        /// gives B, and 0 gives Revision_None. A null list also gives Revision_None, and an
        /// exception keeps whatever was found before it.
        /// </summary>
        public static PD_Spec_Revision GetSpecRevForIndexPDM(this List<KeyValuePair<int, PDModeDetails>> modeDetails, int MessageInd)
        {
            PD_Spec_Revision eSpecRev = PD_Spec_Revision.Revision_None;
            try
            {
                if (modeDetails != null)
                {
                    foreach (KeyValuePair<int, PDModeDetails> intPDM in modeDetails)
                    {
                        if (intPDM.Value.GlobalStInd_CfgAsserMsg < MessageInd)
                        {
                            eSpecRev = intPDM.Value.rev;
                        }
                    }
                }
            }
            catch (System.Exception)
            { }
            return eSpecRev;
        }

        public static ComValIgnMod GetMatchingElement(this List<ComValIgnMod> data, int index,
         bool isAMS, CommonValTypeEn commonCheck, bool isGoodCRCNotExp = false,
         PDOEnum ignElements = PDOEnum.PDO_NONE, bool isPDCRej = false
         ,NorveVo.AMS_validation.AMSName skipAMS = NorveVo.AMS_validation.AMSName.NONE
         ,SelvaDex.MsgType skipMsgTy=MsgType.MsgType_None
         ,MsgType ExpMsg = MsgType.MsgType_None
         )
        {
            ComValIgnMod cmpMod = null;
            try
            {
                // Only entries with ConditionID Separate take part in any of the searches below.
                List<ComValIgnMod> dataComFind = data.FindAll(x => x.ConditionID == SkipCondition.Separate);
                // A SkipAll entry for the same CommonCheck wins outright, whatever index, AMS flag
                // or skip options were passed.
                cmpMod = dataComFind.Find(x => x.SkipAll == true && x.CommonCheck == commonCheck);

                if (cmpMod != null)
                    return cmpMod;

                // When an expected message is given, the first entry listing it is returned
                // without comparing index, AMS flag or CommonCheck.
                if (ExpMsg != MsgType.MsgType_None)
                    cmpMod = dataComFind.Find(x => x.ExpectedMsgs.Contains(ExpMsg));

                else if (ignElements == PDOEnum.PDO_NONE && skipAMS == NorveVo.AMS_validation.AMSName.NONE && skipMsgTy == MsgType.MsgType_None)
                    cmpMod = dataComFind.Find(x => x.Index == index
                                                && x.IsAMS == isAMS
                                                && x.CommonCheck == commonCheck
                                                && x.IsGoodCRCNotExp == isGoodCRCNotExp
                                                && x.IsPDCReject == isPDCRej);
                
                else if (skipAMS != NorveVo.AMS_validation.AMSName.NONE || skipMsgTy != MsgType.MsgType_None)
                {
                    // Both the five base fields and SkipAMS must match when an AMS name is given;
                    // otherwise SkipMsgTy is compared, so SkipMsgTy is ignored whenever skipAMS is
                    // set.
                    if (skipAMS != NorveVo.AMS_validation.AMSName.NONE)
                        cmpMod = dataComFind.Find(x => x.Index == index
                                                && x.IsAMS == isAMS
                                                && x.CommonCheck == commonCheck
                                                && x.IsGoodCRCNotExp == isGoodCRCNotExp
                                                && x.IsPDCReject == isPDCRej
                                                && x.SkipAMS == skipAMS
                                                );
                    else
                        cmpMod = dataComFind.Find(x => x.Index == index
                                                && x.IsAMS == isAMS
                                                && x.CommonCheck == commonCheck
                                                && x.IsGoodCRCNotExp == isGoodCRCNotExp
                                                && x.IsPDCReject == isPDCRej
                                                && x.SkipMsgTy == skipMsgTy);
                }
                else if (ignElements == PDOEnum.PDO_NONE)
                    cmpMod = dataComFind.Find(x => x.Index == index
                                                && x.IsAMS == isAMS
                                                && x.CommonCheck == commonCheck
                                                && x.IsGoodCRCNotExp == isGoodCRCNotExp
                                                && x.IsPDCReject == isPDCRej
                                                );
                else
                    cmpMod = dataComFind.Find(x => x.Index == index
                                                && x.IsAMS == isAMS
                                                && x.CommonCheck == commonCheck
                                                && x.IsGoodCRCNotExp == isGoodCRCNotExp
                                                && x.IsPDCReject == isPDCRej
                                                && x.IgnPDOLst.Contains(ignElements));
            }
            catch (Exception ex)
            {
                // The exception is logged and cmpMod is returned as it stood, normally null.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return cmpMod;
        }

        /// <summary>
        /// Returns the first entry whose Index, IsAMS, CommonCheck and ConditionID all equal the
        /// arguments, or null. Unlike GetMatchingElement it considers every ConditionID, defaulting
        /// to None, and applies no SkipAll shortcut.
        /// </summary>
        public static ComValIgnMod GetMatchingElementNew(this List<ComValIgnMod> data, int index, bool isAMS, CommonValTypeEn commonCheck, SkipCondition skipCondition = SkipCondition.None)
        {
            ComValIgnMod cmpMod = null;
            try
            {
                cmpMod = data.Find(x => x.Index == index
                                        && x.IsAMS == isAMS
                                        && x.CommonCheck == commonCheck
                                        && x.ConditionID == skipCondition);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return cmpMod;
        }
    }

}
