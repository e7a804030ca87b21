/*
 * Runs protocol checks for USB PD tests using a configuration helper and a validation helper that
 * are supplied at construction and kept for the object's lifetime. CP18 builds a common-procedure
 * object from both helpers, runs its validation and copies the outcome into the caller's
 * PDTestResult. ValidateUUTSourceCap_HasInvariantPDO reads the Source_Cap_Has_Invariant_PDO VIF
 * field and takes a source-capabilities message. That message comes either from the caller or from
 * port A's captured message list, found through an AMS search. The method then reports through a
 * ref flag whether invariant PDO rules apply. Both methods log exceptions instead of throwing
 * them.
 */
using System;
using System.Linq;
using TestCaseHelper;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using AppFrameWork;
using System.Windows.Forms;
using Flir.Atlas.Image;
 
namespace USB_PDModule.USBPD_Rev2
{
    public class ProtocolHelper
    {
        USBPDConfigHelper m_ObjConfHelp = null;
        PDValidationHelper m_ObjValHelper = null;
        /// <summary>
        /// Neither helper is checked for null here, and the same two instances are shared by every
        /// call made on this object.
        /// </summary>
        public ProtocolHelper(USBPDConfigHelper objConfHelp, PDValidationHelper objPD2Helper)
        {
            m_ObjConfHelp = objConfHelp;
            m_ObjValHelper = objPD2Helper;
        }
         
        /// <summary>
        /// This function is used to test CP18
        /// </summary>
        /// <param name="objcurrentIterationDetails"></param>
        /// <param name="objtestCase"></param>
        /// <param name="checkID"></param>
        /// <param name="isSrccapReqVal"></param>
        /// <param name="specRev"></param>
        /// <returns></returns>
        public bool CP18(CurrentIterationDetails objcurrentIterationDetails, PDTestResult objtestCase, int checkID, bool isSrccapReqVal = false, PD_Spec_Revision rev = PD_Spec_Revision.Rev3)
        {
            // False is returned when the procedure's validation fails or anything throws; an
            // exception is only logged, so the caller's test result keeps whatever had been
            // written to it before the throw.
            bool retVal = false;
            try
            {
                Common_procedure.COMMON_PROC_PD_18_Tester_Sent_Request_with_Capability_Mismatch ObjCommon = new Common_procedure.COMMON_PROC_PD_18_Tester_Sent_Request_with_Capability_Mismatch(m_ObjConfHelp, m_ObjValHelper);
                // A new procedure object is made on every call, and its steps run in the order
                // InitTestRes, ValidateCommonProc18, AddTesttoMain before its result is read.
                ObjCommon.InitTestRes();
                retVal = ObjCommon.ValidateCommonProc18(objcurrentIterationDetails, checkID,isSrccapReqVal, rev);
                ObjCommon.AddTesttoMain();
                objtestCase.UpdateTestResult(ObjCommon.ValidationResult.TestResult);
                // Only a non-passing result brings the procedure's description over, so a pass
                // leaves the caller's description as it was.
                if (objtestCase.TestResult != TestResult.Pass)
                {
                    objtestCase.UpdateTestDesc(ObjCommon.ValidationResult.TestDesc);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
        /// <summary>
        /// Validate Srccapmessage
        /// </summary>
        /// <returns></returns>
        public bool ValidateUUTSourceCap_HasInvariantPDO(PDTestResult objtestCase, ref bool isSrccap_Invariant_matching, PDModeDetails pDModeDetails = null, PDMessage sourceCapMsg = null, bool bIsTesterInit = false)
        {
            // Starts true; an exception caught below and the explicit failure paths all
            // return false.
            bool bRetVal = true;
            try
            {
                PDMessage srccapMsg = sourceCapMsg;
                // Obtain the Source_Cap_Has_Invariant_PDO parameter from the VIF
                Status? SourceCapHasInvariantPDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Source_Cap_Has_Invariant_PDO);
                if (SourceCapHasInvariantPDO == null)
                {
                    objtestCase.UpdateTestDesc(string.Format("{0} VIF Field is missing", USB_PD_Module_C2_Enums.Source_Cap_Has_Invariant_PDO.DeclaredName()));
                    objtestCase.UpdateTestResult(TestResult.Fail);
                    return (bRetVal = false);
                }

                // Refer 23.10.2.6 in TD 2.0 version 0.0.9
                // If 'Source_Cap_Has_Invariant_PDO' parameter is set to false or 'SourceCapHasInvariantPDO' == 0, then Sink_Request message must not reference the Invariant PDOs.
                // The 'isSrccap_Invariant_matching' variable will be set to true if 'PDO 1' Contain Invariant Parameters (Voltage and Max Current) else it will be seet to false
                if (srccapMsg != null)
                {
                    bool bInvariantPDOMatching = m_ObjValHelper.CheckSourceCapwithVIF(srccapMsg);
                    // The flag becomes true when the VIF says Yes or the message matches the VIF
                    // check, and false only when the VIF says No and it does not match. If the VIF
                    // holds any other Status value and there is no match, the flag keeps the
                    // caller's value. The method still returns true in all of these cases.
                    if (SourceCapHasInvariantPDO == Status.Yes || bInvariantPDOMatching == true)
                    {
                        isSrccap_Invariant_matching = true;
                    }
                    else if (SourceCapHasInvariantPDO == Status.No && bInvariantPDOMatching == false)
                    {
                        isSrccap_Invariant_matching = false;
                    }
                }
                else
                {
                    // With no message passed in, pDModeDetails must be non-null; otherwise the
                    // exception is logged, the test fails and false is returned.
                    int srtInd = pDModeDetails.FirstAMSInd_CurrentMode;
                    // The search window ends one before After_PDC_FirstAMSInd_CurrentMode.
                    // Example: a start of 5 and a later index of 12 give the range 5 to 11; a
                    // later index of 0 gives -1, which the next check replaces.
                    int endInd = pDModeDetails.After_PDC_FirstAMSInd_CurrentMode - 1;
                    // An end that is negative or falls before the start gives no usable window, so
                    // the end falls back to GlobalAMSSpInd_CurrentMode.
                    if (endInd < 0 || endInd < pDModeDetails.FirstAMSInd_CurrentMode)
                    {
                        endInd = pDModeDetails.GlobalAMSSpInd_CurrentMode;
                    }


                    GetDesiredAMS_Param ObjAMSParam = new GetDesiredAMS_Param(srtInd, endInd, AMSName.ExplicitContractNegotiationSrcCapMsg,
                                                                                 SOP_TYPE.SOP);


                    AtomicMessageSequence currentAMS = m_ObjValHelper.GetDesiredAMS(ObjAMSParam, bIsTesterInit);

                    if (currentAMS == null)
                    {
                        objtestCase.UpdateTestDesc(string.Format("{0} AMS is missing", AMSName.ExplicitContractNegotiationSrcCapMsg.DeclaredName()));
                        objtestCase.UpdateTestResult(TestResult.Fail);
                        return (bRetVal = false);
                    }

                    // Only the first element of the found AMS is used, and its obtained message
                    // index selects the message from port A's full captured message list.
                    int searchInd = currentAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    srccapMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[searchInd];
                    if (srccapMsg != null)
                    {
                        bool bInvariantPDOMatching = m_ObjValHelper.CheckSourceCapwithVIF(srccapMsg);
                        if (SourceCapHasInvariantPDO == Status.Yes || bInvariantPDOMatching == true)
                        {
                            isSrccap_Invariant_matching = true;
                        }
                        else if (SourceCapHasInvariantPDO == Status.No && bInvariantPDOMatching == false)
                        {
                            isSrccap_Invariant_matching = false;
                        }
                    }
                    else
                    {
                        objtestCase.UpdateTestDesc(string.Format("check the Initial {0} PD Message is missing", MsgType.Source_Cap.DeclaredName()));
                        objtestCase.UpdateTestResult(TestResult.Fail);
                        return (bRetVal = false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike CP18, an exception here also marks the test as failed.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                objtestCase.UpdateTestResult(TestResult.Fail);
                bRetVal = false;
            }
            return bRetVal;
        }
         
    }
}
