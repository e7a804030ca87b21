using System;
using AppFrameWork;
using System.Runtime.Serialization;

namespace TestCaseHelper
{
    /// <summary>
    /// The DataMember attributes have an effect only under a DataContract serializer.
    /// BinaryFormatter uses Serializable and also writes the fields that are not marked.
    /// </summary>
    [Serializable]
    public class ReturnStatus
    {
        #region Localvariables

        [DataMember]
        public ErrorType ErrType = ErrorType.No_Error;
        [DataMember]
        public bool ReqRerun = true;
        [DataMember]
        private string ErrorDesc = "";
        [DataMember]
        public bool Status = false;
        [DataMember]
        public string FilenameCCline = "";
        [DataMember]
        public string FilenameVBUS = "";
        [DataMember]
        public string FilenameILOAD = "";

        [DataMember]
        public TestResult
        PDCtestRes = TestResult.Pass;


        /// <summary>
        /// It maintains thr previous message index in a report.
        /// This is used to optimize the report 
        /// </summary>
        public int iPrevmsgInd = -1;

        #endregion Localvariables
        #region Constructors
        /// <summary>
        /// Updates the Check status and error type.
        /// This captures the status, error description and index of the capture at which error has occured.
        /// </summary>
        /// <param name="stat"></param>
        public ReturnStatus(bool stat)
        {
            // Error state starts empty, a rerun is requested, and Status is the given flag.
            Init(ErrorType.No_Error, true, "", stat);
        }

        #endregion Constructors
        #region Init

        private void Init(ErrorType err, bool reRunReq, String desc, bool st)
        {
            try
            {
                iPrevmsgInd = -1;
                ErrType = err;
                ReqRerun = reRunReq;
                ErrorDesc = desc;
                Status = st;
                FilenameCCline = "";
                FilenameVBUS = "";
                FilenameILOAD = "";
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "ComplianceTest : Init() -> ", ex);
            }
        }
        #endregion Init
        #region PublicFunctions

        /// <summary>
        /// Each error is followed by a newline, so the text always ends with "\n".
        /// </summary>
        public void UpdateError(string errDes)
        {
            ErrorDesc = ErrorDesc + errDes + "\n";
        }


        public string GetError()
        {
            return ErrorDesc;
        }

        /// <summary>
        /// Sets the PD C test result and the rerun flag only. Status and the error text are
        /// unchanged.
        /// </summary>
        public void UpdateTestStat(TestResult res, bool reRun)
        {

            this.PDCtestRes = res;

            ReqRerun = reRun;

        }

        #endregion PublicFunctions
    }
}
