using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using TestCaseHelper;
///<summary>
///This is a helper class which contains common data and methods to be used by all the
///test cases
///</summary>
namespace USB_PDModule.USBPD_Rev2
{
    public abstract class CommonValidation
    {
        /// <summary>
        /// Flag to update the test result in case of errors, this makes sure that it happens only once 
        /// against all the errors
        /// </summary>
        private bool UpdateTstRes = false;
        /// <summary>
        /// The setter only takes effect while the flag is false, so once set to true it stays true
        /// for the object's lifetime.
        /// </summary>
        public bool UpdateTestRes { get { return UpdateTstRes; } set { if (UpdateTstRes == false) { UpdateTstRes = value; } } }
        /// <summary>
        /// For singleton objects which are specific to PD-Controller
        /// </summary>
       public USBPDConfigHelper m_ObjConfigHelper = null;
        public PDValidationHelper m_ObjValHelper = null;
        // these variables are common to all the classes and have the same functionality across classes
        public string TestId = "";
        /// <summary>
        /// Total packets validated for the test case '<see cref="ComplianceTestEnum"/>'
        /// </summary>
        public int TotalPacketsValidated = 0;
        public ComplianceTestEnum TestCase = ComplianceTestEnum.INVALID;
        /// <summary>
        /// Defines the common validation types
        /// </summary>
        public CommonValTypeEn ComValType = CommonValTypeEn.None_Type;
        
        public CommonValidation(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
        {
            m_ObjConfigHelper = objConfigHelper;
            m_ObjValHelper = objValHelper;
            // Has no effect here, since the backing field already starts false and the setter
            // cannot clear it.
            UpdateTestRes = false;
            TestId = "";
            ComValType = CommonValTypeEn.None_Type;
            this.TestCase = ComplianceTestEnum.INVALID;
            
        }
        /// <summary>
        /// This method should be used to update the test result with the error description and the corresponding packet details
        /// </summary>
        /// <param name="testRes"></param>
        /// <param name="errEle"></param>
        public void MapPDPacketandErrorDescToTestResult(PDTestResult testRes, PD_Error_Element errEle)
        {
            try
            {
                // Only the first message index is used to attach packet details; an element with
                // an empty index list is skipped entirely and logs nothing.
                if (errEle != null && testRes != null)
                {
                    if (errEle.MsgInd.Count > 0)
                    {
                        string errdesc = errEle.MainDesc;
                        // A non-empty additional description replaces the main description rather
                        // than being appended to it.
                        if (String.IsNullOrEmpty(errEle.AdditionalDesc) == false)
                            errdesc = errEle.AdditionalDesc;
                        testRes.UpdateTestDesc(this.TestId + ": " + errdesc + (". " + UsbPDHelper.PacketDesc + errEle.IndexDescription), 
                            -1, false);
                        // Indexes are resolved against the port A message list only; an
                        // out-of-range index still records the description but attaches no packet.
                        if (errEle.MsgInd[0] >= 0 &&
                            errEle.MsgInd[0] < m_ObjValHelper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList.Count)
                        {
                            PDMessage rmsg = m_ObjValHelper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[errEle.MsgInd[0]];
                            testRes.MapPacketDetails(rmsg, null, null, false, "");
                        }
                        // Null-coalescing keeps a missing test name or element text from reaching
                        // the logger as null.
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.PDDebugger_MainLogger, this.ValidationResult.TestName??"");
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.PDDebugger_MainLogger, errEle.ToString()??"");
                    }
                }
            }
            catch(Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
            finally 
            {
                // Runs even after an exception, so the element's descriptions and message indexes
                // are cleared whenever it is non-null.
                if (errEle != null)
                {
                    errEle.ClearDescMsgId();
                }
            }
        }
        /// <summary>
        /// Wrapper method to map error items to be added to the test result against the corresponding packet details
        /// </summary>
        /// <param name="testRes"></param>
        /// <param name="errEle"></param>
        public void MapPDPacketandErrorDescToTestResult(PDTestResult testRes, List<PD_Error_Element> errEle)
        {
            try
            {
                if (errEle != null && testRes != null)
                {
                    // Each element is cleared after it is mapped, so passing the same list again
                    // records nothing further for those elements.
                    for(int i = 0; i < errEle.Count; i++)
                    {
                        MapPDPacketandErrorDescToTestResult(testRes, errEle[i]);
                    }
                }
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }
        #region abstract
        public abstract void UpdateCommonTestDesc();
        public abstract void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0);
        public abstract void InitTestRes();
        public abstract Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
       
        public abstract PDTestResult ValidationResult { get; set; }
        public abstract void AddTesttoMain();
        #endregion
    }
}
