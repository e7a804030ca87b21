/*
 * Checks captured USB PD traffic against expected values for Discover Identity, Discover Mode,
 * Enter Mode and DisplayPort Status exchanges, and writes each verdict and description into a
 * shared PDTestResult. The sequence validators find an atomic message sequence (AMS) in a window
 * of AMS indices, check its request, GoodCRC and response elements, and hand the response message
 * to the field validators. Every field check goes through ValidateDFPUUTResponseMsgFields, which
 * looks up one decoded element by PDOEnum and compares its DecValue with an integer expectation.
 * Several callers move CurrentIterationDetails.iStAmsList forward after a pass, so later searches
 * begin at the AMS just validated. Each method catches its own exceptions and logs them instead of
 * throwing.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using Brivatra.Core.FilesManager;
using SelvaDex;
using BeltaRex;
using Newtonsoft.Json;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using AppFrameWork;
using NorveVo;
using SelvaDex;
using NorveVo.AMS_validation;
using BeltaRex;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using PelvoTec;
using System.Xml.Linq;
using System.Windows.Forms;
using Brivatra.Report.SignLib;
using System.IO.Compression;
using TestCaseHelper;
using CalibLibrary;
using Newtonsoft.Json;
using USB_PDModule.DisplayPortTests;


namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Compares one decoded field of PdMsg with expectedValues and returns true only on an
        /// exact match; a mismatch scores WARNING when isTesterMsg is set and FAIL otherwise, so
        /// the same check can be used on tester-sent and UUT-sent messages.
        /// </summary>
        public bool ValidateDFPUUTResponseMsgFields(PDTestResult valTestResult, PDMessage PdMsg,
               PDOEnum pdEnum, int expectedValues, bool isTesterMsg = false, string bitIndex = null)
        {
            // Stays false on a mismatch, on a missing field and on any exception; only the match
            // branch sets it.
            bool isPass = false;
            try
            {

            
            string status = string.Empty;
            
            PDOElement pdo = null;
            // With bitIndex given, the lookup is also narrowed by that bit index, which lets a
            // caller pick one of several elements that share the same PDOEnum.
            if (bitIndex != null)
                UsbPDHelper.TryGetPayloadMsgElementWithBitIndex(PdMsg.PdoList, pdEnum, out pdo, bitIndex);
            else
                UsbPDHelper.TryGetPayloadMsgElement(PdMsg.PdoList, pdEnum, out pdo);

            // The PdoType test makes sure the lookup did not return an element of another kind.
            if (pdo != null && pdo.PdoType == pdEnum)
            {
                // The comparison uses DecValue. For example, expectedValues 1 and DecValue 1 give
                // PASS; DecValue 0 gives FAIL, or WARNING for a tester message.
                if (expectedValues == pdo.DecValue)
                {
                    valTestResult.UpdateTestResult(TestResult.PASS);
                    status = TestResult.PASS.DeclaredName();
                    isPass = true;
                }

                else
                {
                    // Tester messages are scored more leniently than UUT messages, which fail
                    // outright on a mismatch.
                    if (isTesterMsg == true)
                    {
                        valTestResult.UpdateTestResult(TestResult.WARNING);
                        status = TestResult.WARNING.DeclaredName();
                    }

                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.FAIL);
                        status = TestResult.FAIL.DeclaredName();
                    }
                }
                // The expected value is printed in hex and the obtained value is ParamValue, also
                // in hex, followed by the packet label and the message's global index for locating
                // it in the capture.
                valTestResult.UpdateTestDesc(string.Format("[{0}] {1} value Exp:{2} and Obt:{3}.  {4}{5}", status, pdEnum.DeclaredName(), expectedValues.ToString("X"), pdo.ParamValue.ToString("X"), UsbPDHelper.PacketDesc, PdMsg.ActualGlobalIndex), -1, false);
            }
            else
            {
                // GetTester_UUTTestRes chooses the verdict for a missing field from isTesterMsg
                // through the result object; the next line records whatever result it now holds.
                GetTester_UUTTestRes(valTestResult, isTesterMsg, ref status);
                valTestResult.UpdateTestResult(valTestResult.TestResult);
                valTestResult.UpdateTestDesc(string.Format("[{0}] {1} field is missing", valTestResult.TestResult.DeclaredName(), pdEnum.DeclaredName()), -1, false);
            }
            }
            
            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
          // Callers can use the return value, or read the verdict from valTestResult when they
          // ignore it.
          return isPass;
        }

        /// <summary>
        /// Overload chosen when the sixth argument is an int: it searches only the single element
        /// at PdMsg.PdoList[index] with the header lookup, instead of the whole list. Calls with
        /// five arguments bind to the bool overload above, because bitIndex has a default.
        /// </summary>
        public void ValidateDFPUUTResponseMsgFields(PDTestResult valTestResult, PDMessage PdMsg,
                                                    PDOEnum pdEnum, int expectedValues, bool isTesterMsg,int index)
        {
            try
            {
                string status = string.Empty;

                PDOElement pdo = null;
               
                    
                    // An index outside PdoList throws here, and the catch below logs it without
                    // recording a result.
                    UsbPDHelper.TryGetHeaderMsgElement(PdMsg.PdoList[index], pdEnum, out pdo);
                

                // The verdict rules match the other overload: PASS on an equal DecValue, otherwise
                // WARNING for a tester message and FAIL for a UUT message.
                if (pdo != null && pdo.PdoType == pdEnum)
                {
                    if (expectedValues == pdo.DecValue)
                    {
                        valTestResult.UpdateTestResult(TestResult.PASS);
                        status = TestResult.PASS.DeclaredName();
                    }

                    else
                    {
                        if (isTesterMsg == true)
                        {
                            valTestResult.UpdateTestResult(TestResult.WARNING);
                            status = TestResult.WARNING.DeclaredName();
                        }

                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.FAIL);
                            status = TestResult.FAIL.DeclaredName();
                        }
                    }
                    // Unlike the other overload, the obtained value here is printed as the decimal
                    // DecValue, while the expected value is still in hex.
                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} value Exp:{2} and Obt:{3}.  {4}{5}", status, pdEnum.DeclaredName(), expectedValues.ToString("X"), pdo.DecValue, UsbPDHelper.PacketDesc, PdMsg.ActualGlobalIndex), -1, false);
                }
                else
                {
                    // A missing field is recorded the same way as in the other overload.
                    GetTester_UUTTestRes(valTestResult, isTesterMsg, ref status);
                    valTestResult.UpdateTestResult(valTestResult.TestResult);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} field is missing", valTestResult.TestResult.DeclaredName(), pdEnum.DeclaredName()), -1, false);
                }
            }

            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
        }

        /// <summary>
        /// Checks the Discover Identity ACK fields against vdmFieldsData. Each field call records
        /// its own verdict, so one mismatch does not stop the checks that follow.
        /// </summary>
        public void Validate_Discover_ID_Responder_ACK(PDTestResult valTestResult, PDMessage discModeRespPdMsg, USB_PDModule.DisplayPortTests.VDMFieldsDataModel vdmFieldsData, bool isTesterMsg,SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            try
            {
                // Runs only when the message carries more than the header element; otherwise
                // nothing at all is recorded.
                if (discModeRespPdMsg.PdoList.Count > 1)
                {
                    // The model must be flagged for Discover Identity, or every check is skipped.
                    if (vdmFieldsData.isDiscID)
                    {
                        // The first check depends on the SOP type: SOP messages are checked for
                        // the DFP product type, and SOP1 messages for the Reserved field. Other
                        // SOP types skip straight to the common fields.
                        if (sopType == SOP_TYPE.SOP)
                        {
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.productype_DFP, vdmFieldsData.productype_DFP, isTesterMsg);
                        }

                        else if(sopType == SOP_TYPE.SOP1)
                        {
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.Reserved, vdmFieldsData.Reserved, isTesterMsg);
                        }
                        // The remaining fields are checked for every SOP type and search the whole
                        // PdoList by PDOEnum.
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.Data_cable_host, vdmFieldsData.Data_cable_host, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.Data_Cab_Usb_Dev, vdmFieldsData.Data_Cab_Usb_Dev, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.productype_UFP, vdmFieldsData.productype_UFP, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.ModalOpp, vdmFieldsData.ModalOpp, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.connectorType, vdmFieldsData.connectorType, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.Reserved, vdmFieldsData.Reserved, isTesterMsg);
                        
                        // The USB vendor ID comes last; it is compared as a whole integer, like
                        // the other fields.
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.usb_VID, vdmFieldsData.usb_VID, isTesterMsg);
                    }
                }
            }

            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
        }

        /// <summary>
        /// Checks the UFP VDO fields of a Discover Identity response. Only connectorType is looked
        /// up in the element at index, because the same enum can also appear elsewhere in the
        /// message; the other fields are found by a search of the whole list.
        /// </summary>
        public void Validate_UFP_VDO(PDTestResult valTestResult, PDMessage discModeRespPdMsg, USB_PDModule.DisplayPortTests.VDMFieldsDataModel vdmFieldsData, bool isTesterMsg,int index)
        {
            try
            {
                if (discModeRespPdMsg.PdoList.Count > 1)
                {
                    if (vdmFieldsData.isDiscID)
                    {
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.UFPVDOVersion, vdmFieldsData.UFPVDOVersion, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.Reserved, vdmFieldsData.Reserved, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.Device_Capability_UFP_VDO, vdmFieldsData.Device_Capability_UFP_VDO, isTesterMsg);
                        // Passing an int as the sixth argument routes this call to the
                        // header-element overload.
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.connectorType, vdmFieldsData.connectorType, isTesterMsg, index);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.VCONNPower, vdmFieldsData.VCONNPower, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.VCONNRequired, vdmFieldsData.VCONNRequired, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.VBUSRequired, vdmFieldsData.VBUSRequired, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.AlternateModes, vdmFieldsData.AlternateModes, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.USB_HighSpeed, vdmFieldsData.USB_HighSpeed, isTesterMsg);
                    }
                }
            }

            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
        }

        /// <summary>
        /// Checks the DFP VDO fields of a Discover Identity response against vdmFieldsData, with
        /// the same count and isDiscID guards as the other VDO checks.
        /// </summary>
        public void Validate_DFP_VDO(PDTestResult valTestResult, PDMessage discModeRespPdMsg, USB_PDModule.DisplayPortTests.VDMFieldsDataModel vdmFieldsData, bool isTesterMsg,int index)
        {
            try
            {
                if (discModeRespPdMsg.PdoList.Count > 1)
                {
                    if (vdmFieldsData.isDiscID)
                    {
                        // The version is looked up with the UFPVDOVersion enum but compared with
                        // the model's DFPVDOVersion value.
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.UFPVDOVersion, vdmFieldsData.DFPVDOVersion, isTesterMsg);
                        // ListOfReserved must hold at least two entries. A shorter list throws at
                        // the first missing entry, the catch logs it, and the checks after it are
                        // skipped.
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.Reserved, vdmFieldsData.ListOfReserved[0], isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.HostCapability, vdmFieldsData.HostCapability, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.connectorType, vdmFieldsData.connectorType, isTesterMsg, index);
                        // The second Reserved expectation uses the same PDOEnum as the first, so
                        // both calls resolve through the same lookup.
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.Reserved, vdmFieldsData.ListOfReserved[1], isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.PortNumber, vdmFieldsData.PortNumber, isTesterMsg);
                    }
                }
            }

            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
        }

        /// <summary>
        /// Finds the iOccurance-th AMS named amsName in the index window and checks it as initiator
        /// request, GoodCRC, responder reply and GoodCRC. On success it returns true and hands back
        /// the AMS and the reply message through the ref parameters.
        /// </summary>
        public bool Validate_UFP_Alt_Mode_Sequence(PDTestResult valTestResult, List<PDMessage> totalMsgList,  int iOccurance, int iStAmsIndex,
                                                     int iSpAmsIndex, AMS_validation.AMSName amsName, VDM_CMD vdmCmd, VDM_CMD_Type vdmCmdType,
                                                      ref PDMessage respPdMsg, ref AtomicMessageSequence amsSeq, SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            bool isPass = false;
            
            try
            {
                // The AMS search is bounded by iStAmsIndex and iSpAmsIndex and filtered by SOP
                // type; the final false is passed through unchanged to GetDesiredAMS_Param.
                GetDesiredAMS_Param sop_GetDesiredAMSParam= new GetDesiredAMS_Param(iStAmsIndex, iSpAmsIndex, amsName,
                                                                                        sopType, false);
                // The true flag and iOccurance pick which matching AMS to use when several fall
                // inside the window.
                AtomicMessageSequence objAms = GetDesiredAMS(sop_GetDesiredAMSParam, true, iOccurance);

                // The name check guards against the search returning a different AMS.
                if (objAms != null && objAms.m_AMSName == amsName)
                {

                    // amsSeq is assigned as soon as the AMS is found, so callers receive it even
                    // when later element checks fail.
                    amsSeq = objAms;

                    // The expected first element is the vdmCmd request for the same occurrence and
                    // SOP type, marked as a tester message.
                    ValidateMsgSeq testerMsg = new ValidateMsgSeq(vdmCmd, true, iOccurance, sopType);
                    
                    int amsIndex = 0;
                    PDMessage discidIniPdMsg;
                    // Checks that element 0 holds the expected request and returns that message
                    // through discidIniPdMsg; all later steps are skipped when it is absent.
                    isPass = IsAMSElementPresentCheck(objAms, amsIndex, valTestResult, testerMsg, out discidIniPdMsg,false);

                    if (isPass)
                    {
                        // GoodCRCInd holds the capture index of the GoodCRC that acknowledged
                        // element 0, and a negative value means none was found.
                        int globalIndex = objAms.ExpAMS.AmsElement[amsIndex].GoodCRCInd;

                        // A request that was never acknowledged with GoodCRC scores FAIL and ends
                        // the check.
                        if (globalIndex < 0)
                        {
                            valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2}. {3}{4}", TestResult.FAIL.DeclaredName(), OriginType.Tester.DeclaredName(), MsgType.GoodCRC.DeclaredName(), UsbPDHelper.PacketDesc, discidIniPdMsg.ActualGlobalIndex), -1, false);
                            valTestResult.UpdateTestResult(TestResult.FAIL);
                            isPass = false;
                        }

                        else
                        {
                            // The GoodCRC message is read from the port A streamer's list, not
                            // from totalMsgList, so globalIndex must be an index into that list.
                            PDMessage testerGudCrcMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[globalIndex];

                            // Transmit-timing validation runs only on SOP and only for Discover
                            // Identity, Discover SVIDs or Discover Mode requests.
                            if (testerGudCrcMsg != null && sopType == SOP_TYPE.SOP && (discidIniPdMsg.vdmCmd == VDM_CMD.DiscIDREQ
                                                         || discidIniPdMsg.vdmCmd == VDM_CMD.DiscSvidREQ || discidIniPdMsg.vdmCmd == VDM_CMD.DiscModeREQ))
                            {
                                T_Transmit_Validation(valTestResult, discidIniPdMsg, testerGudCrcMsg);
                            }

                            // Moves on to element 1, the responder's reply.
                            amsIndex++;

                            // An AMS with a single element means no reply was captured, which is
                            // scored as FAIL in the else branch below.
                            if (amsIndex < objAms.ExpAMS.AmsElement.Count)
                            {
                                // ObtainedPDMsgIndex is the position of the reply in totalMsgList,
                                // and a negative value means it was expected but not obtained.
                                int tempIndex2 = objAms.ExpAMS.AmsElement[amsIndex].ObtainedPDMsgIndex;

                                if (tempIndex2 < 0)
                                {
                                    isPass = false;
                                    valTestResult.UpdateTestResult(TestResult.FAIL);
                                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to respond {2} PD Message.{3}{4}", TestResult.FAIL.DeclaredName(), OriginType.Tester.DeclaredName(), vdmCmd.DeclaredName(), UsbPDHelper.PacketDesc, discidIniPdMsg.ActualGlobalIndex), -1, false);
                                    
                                }

                                else
                                {
                                    // totalMsgList must be the same capture that the AMS indices
                                    // refer to.
                                    PDMessage discidRespMsg = totalMsgList[tempIndex2];

                                    // The normal path is a Vendor_Defined reply whose command type
                                    // equals vdmCmdType, for example ACK to a Discover Mode
                                    // request.
                                    if (discidRespMsg != null && discidRespMsg.msgType == MsgType.Vendor_Defined && discidRespMsg.vdmCmdType == vdmCmdType)
                                    {
                                        // The reply's own GoodCRC is looked up the same way as the
                                        // request's.
                                        globalIndex = objAms.ExpAMS.AmsElement[amsIndex].GoodCRCInd;

                                        // A reply without a GoodCRC is scored WARNING rather than
                                        // FAIL, and the method still returns false without setting
                                        // respPdMsg.
                                        if (globalIndex < 0)
                                        {
                                            isPass = false;
                                            valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2}. {3}{4}", TestResult.WARNING.DeclaredName(), OriginType.UUT.DeclaredName(), MsgType.GoodCRC.DeclaredName(), UsbPDHelper.PacketDesc, discidRespMsg.ActualGlobalIndex), -1, false);
                                            valTestResult.UpdateTestResult(TestResult.WARNING);
                                           
                                        }

                                        else
                                        {
                                            // Enter Mode timing is checked only for an ACK to the
                                            // enter AMS on SOP, measured from the request's
                                            // GoodCRC to the reply.
                                            if (amsName == AMS_validation.AMSName.UFP_Alt_Mode_enter && sopType == SOP_TYPE.SOP && discidRespMsg.vdmCmdType == VDM_CMD_Type.ACK)
                                            {
                                                T_VDMEnterMode_Validation(valTestResult, testerGudCrcMsg, discidRespMsg);
                                            }

                                            // The reply's first SVID must equal the DisplayPort
                                            // SVID for the enter AMS and the discovery AMS on SOP.
                                            if (sopType == SOP_TYPE.SOP && (amsName == AMS_validation.AMSName.UFP_Alt_Mode_enter || amsName == AMS_validation.AMSName.UFP_Alt_Mode))
                                            {
                                                Validate_UUT_DiscMode_EnterMode_DPSVID(valTestResult, discidRespMsg);
                                            }

                                            // Checks the reply against the request that started
                                            // the AMS.
                                            T_VDMReceiverResponse_Validation(valTestResult, discidIniPdMsg, discidRespMsg, false);

                                            // respPdMsg is set only on this path and the Attention
                                            // path below.
                                            respPdMsg = discidRespMsg;
                                            isPass = true;

                                            valTestResult.UpdateTestResult(TestResult.PASS);
                                           
                                            valTestResult.UpdateTestDesc(string.Format("{0} respond {1} for {2} PD Message.{3}{4}", OriginType.Tester.DeclaredName(), vdmCmdType.DeclaredName(), vdmCmd.DeclaredName(),UsbPDHelper.PacketDesc, discidRespMsg.ActualGlobalIndex), -1, false);
                                        }

                                    }

                                    else if (discidRespMsg != null && discidRespMsg.msgType == MsgType.Vendor_Defined && discidRespMsg.vdmCmd == VDM_CMD.Attention && discidRespMsg.vdmCmdType == VDM_CMD_Type.NAK)
                                    {
                                        // An Attention NAK reply is also accepted as a pass. It
                                        // gets the SVID check on every SOP type, but no Enter Mode
                                        // timing check.
                                        Validate_UUT_DiscMode_EnterMode_DPSVID(valTestResult, discidRespMsg);
                                        T_VDMReceiverResponse_Validation(valTestResult, discidIniPdMsg, discidRespMsg, false);

                                        respPdMsg = discidRespMsg;
                                        isPass = true;

                                        valTestResult.UpdateTestResult(TestResult.PASS);
                                       
                                        valTestResult.UpdateTestDesc(string.Format("{0} respond {1} for {2} PD Message.{3}{4}", OriginType.Tester.DeclaredName(), vdmCmdType.DeclaredName(), vdmCmd.DeclaredName(), UsbPDHelper.PacketDesc, discidRespMsg.ActualGlobalIndex), -1, false);
                                    }

                                    else
                                    {
                                        // Any other reply, including a null entry, scores FAIL and
                                        // reports against the request's index.
                                        isPass = false;
                                        valTestResult.UpdateTestResult(TestResult.FAIL);
                                        valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to respond for {2} PD Message.{3}{4}", TestResult.FAIL.DeclaredName(), OriginType.Tester.DeclaredName(), vdmCmd.DeclaredName(), UsbPDHelper.PacketDesc, discidIniPdMsg.ActualGlobalIndex), -1, false);
                                    }
                                }

                            }

                            else
                            {
                                // Reached when the AMS has no element after the request.
                                isPass = false;
                                valTestResult.UpdateTestResult(TestResult.FAIL);
                                valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to respond for {2} PD Message.{3}{4}", TestResult.FAIL.DeclaredName(), OriginType.Tester.DeclaredName(), vdmCmd.DeclaredName(), UsbPDHelper.PacketDesc, discidIniPdMsg.ActualGlobalIndex), -1, false);
                            }

                        }
                    }

                }

                else
                {
                    // No matching AMS in the window scores WARNING, and the method returns false.
                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to send the {2} PD Message", TestResult.WARNING.DeclaredName(), OriginType.UUT.DeclaredName(), amsName.DeclaredName()), -1, false);
                    valTestResult.UpdateTestResult(TestResult.WARNING);
                }
            }
            
            catch (Exception excep)
            {
                // An exception always returns false, even if earlier steps had passed.
                isPass = false;
                LogExceptionIntoDebugLogger(excep);
            }
            return isPass;
        }

        /// <summary>
        /// Returns true when the first SVID in the message's payload equals PDSpecLimits.DP_SID. A
        /// match only adds a PASS description and does not call UpdateTestResult, so the result
        /// already held is kept; a mismatch sets FAIL.
        /// </summary>
        public bool Validate_UUT_DiscMode_EnterMode_DPSVID(PDTestResult valTestResult, PDMessage discMessageRespPdMsg)
        {
            bool isPass = false;
            try
            {
               
                    PDOElement pdo = null;

                   
                // The element is read from the payload list by the SVID_0 enum, so only the first
                // SVID is considered.
                UsbPDHelper.TryGetPayloadMsgElement(discMessageRespPdMsg.PdoList, PDOEnum.SVID_0, out pdo);

                
                    // DecValue is cast to int before it is compared with the spec constant.
                    if ((int)pdo.DecValue == PDSpecLimits.DP_SID)
                    {
                        // The message object itself is a format argument, so its string form
                        // appears in the description.
                        valTestResult.UpdateTestDesc(string.Format("[{0}] {1} message SVID {2} at protocol index {3}", TestResult.PASS.DeclaredName(), discMessageRespPdMsg, PDSpecLimits.DP_SID, discMessageRespPdMsg.ActualGlobalIndex), -1, false);
                        isPass = true;
                    }
                    else
                    {
                        // Sets FAIL on a mismatch; the return value stays false.
                        valTestResult.UpdateTestResult(TestResult.FAIL);
                        valTestResult.UpdateTestDesc(string.Format("[{0}] check value of SVID at protocol index {1} ", TestResult.FAIL.DeclaredName(), discMessageRespPdMsg.ActualGlobalIndex), -1, false);
                    }
                
            }
            catch (Exception excep)
            {
                

                LogExceptionIntoDebugLogger(excep);
            }
            return isPass;
        }

       
        /// <summary>
        /// Validates the UUT's Discover Mode ACK on SOP, then its mode configuration fields. On
        /// success it moves the iteration's start AMS index to this AMS, so later searches begin
        /// after it.
        /// </summary>
        public bool Validate_UUT_DiscMode_Resp_SOP(PDTestResult valDiscModeSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail, 
                                                       out AtomicMessageSequence discModeAmsSeq, USB_PDModule.DisplayPortTests.VDMFieldsDataModel vdmFields = null, AtomicMessageSequence discSVIDAMS = null)
        {
             bool isPass =false;
             // Assigned first so the out parameter is set on every path, including an exception.
             discModeAmsSeq = null;
            try
            {
                
                PDMessage discModeRespPdMsg = null;

                // Searches the UFP_Alt_Mode AMS between the iteration's start and stop indices for
                // a Discover Mode request answered with ACK, and receives both the reply and the
                // AMS.
                isPass = Validate_Alt_Mode_Sequence(valDiscModeSOP, objCurentIterationDetail.msgList,
                             iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.UFP_Alt_Mode,
                                                    VDM_CMD.DiscModeREQ, VDM_CMD_Type.ACK, ref discModeRespPdMsg, ref discModeAmsSeq);

                if (isPass)
                {
                    // The response timeout is checked only when the preceding Discover SVIDs AMS
                    // is supplied.
                    if (discSVIDAMS != null)
                    {
                        Validate_Tester_Timeout(valDiscModeSOP, discModeAmsSeq, discSVIDAMS);
                    }
                    USB_PDModule.DisplayPortTests.VDMFieldsDataModel vdmFieldsData = new USB_PDModule.DisplayPortTests.VDMFieldsDataModel();
                    // Without caller-supplied fields, a default model with one expected value per
                    // DisplayPort capability field is used.
                    if (vdmFields == null)
                    {
                        vdmFieldsData =
                        new USB_PDModule.DisplayPortTests.VDMFieldsDataModel
                        {
                            PortCapability = new List<int>() { 1 },
                            DpSignal = new List<int>() { 1 },
                            RecepIndication = new List<int>() { 1 },
                            USB2_Signaling = new List<int>() { 1 },
                            DfpdPinAssignment = new List<int>() { 0 },
                            UfpdPinAssignment = new List<int>() { 28 },
                            DpamVersion = new List<int>() { 1 }
                        };
                    }

                    else
                    {

                        // A caller's model is used as is, so the isDiscMode flag set below stays
                        // on the caller's object afterwards.
                        vdmFieldsData = vdmFields;
                    }

                    // Marks the model for Discover Mode before it is handed to the configuration
                    // check.
                    vdmFieldsData.isDiscMode = true;

                    // The final true is passed through to the configuration check together with
                    // the Discover Mode reply.
                    Validate_Tester_SOP_Discover_Mode_Configuration(valDiscModeSOP, discModeRespPdMsg, vdmFieldsData, true);
                    
                    // This runs only on a pass, so a failed search leaves the window unchanged for
                    // the next attempt.
                    objCurentIterationDetail.iStAmsList = discModeAmsSeq.AmsIndex;
                }
            }
            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
            return isPass;
        }

        /// <summary>The call above with only the Discover SVIDs AMS, named as some callers name it.</summary>
        public bool Validate_UUT_DiscMode_Resp_SOP(PDTestResult valDiscModeSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail,
                                                       out AtomicMessageSequence discModeAmsSeq, AtomicMessageSequence discSVIDAMSObjs_Sp_SOP)
        {
            // Forwards with vdmFields set to null, so the default Discover Mode field expectations
            // are applied.
            return Validate_UUT_DiscMode_Resp_SOP(valDiscModeSOP, iOccurance, objCurentIterationDetail, out discModeAmsSeq, null, discSVIDAMSObjs_Sp_SOP);
        }

        /// <summary>
        /// Finds the Discover Mode exchange whose request asks for iSVIDVal among the SVIDs listed
        /// in a Discover SVIDs response, validates it and returns the matched message and AMS. The
        /// loop stops at the first occurrence that passes.
        /// </summary>
        public bool ValidateDiscoverModeForGivenSVID(PDTestResult valDiscMode, PDMessage discSVIDRespPdMsg,
                        CurrentIterationDetails objCurentIterationDetail, int startAMSIndex, int stopAMSIndex, out PDMessage discModeMsgOfREQSVID,
                            out AtomicMessageSequence discModeAMSOfREQSVID, bool isTesterMsg = false, int iSVIDVal = 0xFF01, SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            bool isPass = false;
            discModeMsgOfREQSVID = null;
            discModeAMSOfREQSVID = null;
            try
            {
                // The SVID count sets how many UFP_Alt_Mode occurrences are examined; an empty
                // list skips the loop and goes straight to the failure report below.
                List<uint> svidList = GetSVIDList(discSVIDRespPdMsg);
                string status = string.Empty;
                // The actor label is reversed from isTesterMsg: UUT when it is true, Tester
                // otherwise, and it is used only in the failure descriptions.
                string actor = isTesterMsg ? OriginType.UUT.DeclaredName() : OriginType.Tester.DeclaredName();
                // Loop index i is used as the occurrence number, so the i-th Discover Mode AMS in
                // the window is paired with the i-th listed SVID.
                for (int i = 0; i < svidList.Count; i++)
                {
                    GetDesiredAMS_Param sop_GetDesiredAMSParam = new GetDesiredAMS_Param(startAMSIndex, stopAMSIndex, AMSName.UFP_Alt_Mode,
                                                                                        sopType, false);
                    // Each pass looks up the i-th occurrence within the same start and stop
                    // bounds.
                    AtomicMessageSequence objAms = GetDesiredAMS(sop_GetDesiredAMSParam, isTesterMsg, i);
                   

                    // Needs at least a request and a reply element before anything is read; AMSs
                    // that fail this test are skipped silently.
                    if (objAms!=null && objAms.m_AMSName == AMSName.UFP_Alt_Mode && objAms.ExpAMS.AmsElement.Count > 1)
                    {
                        // Element 0's obtained index points into the iteration's message list at
                        // the request message.
                        int tempIndex = objAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        var temppdMsg = objCurentIterationDetail.msgList[tempIndex];

                        // Only a Discover Mode REQ is examined for its SVID. Any other message at
                        // element 0 records a failure for this occurrence, and the loop goes on.
                        if (temppdMsg != null && temppdMsg.msgType == MsgType.Vendor_Defined && temppdMsg.vdmCmd == VDM_CMD.DiscModeREQ && temppdMsg.vdmCmdType == VDM_CMD_Type.REQ)
                        {
                            PDOElement pdo = null;
                            
                            UsbPDHelper.TryGetPayloadMsgElement(temppdMsg.PdoList, PDOEnum.SVID_0, out pdo);

                       
                                // A request for a different SVID is skipped without any result
                                // being recorded, and the loop tries the next occurrence.
                                if ((int)pdo.DecValue == iSVIDVal)
                                {
                                    PDMessage matchedDiscModePDMsg = null;
                                    AtomicMessageSequence matchedDiscModeAMSSeq = null;
                             
                                    // The same occurrence i and window are passed, along with
                                    // isTesterMsg and the SOP type, so the sequence check
                                    // revalidates this exact AMS.
                                    isPass = Validate_Alt_Mode_Sequence(valDiscMode, objCurentIterationDetail.msgList, i, startAMSIndex, stopAMSIndex,
                                                                AMSName.UFP_Alt_Mode, VDM_CMD.DiscModeREQ, VDM_CMD_Type.ACK, ref matchedDiscModePDMsg,
                                                                       ref matchedDiscModeAMSSeq, isTesterMsg, sopType);

                                    if (isPass)
                                    {
                                        discModeMsgOfREQSVID = matchedDiscModePDMsg;
                                        discModeAMSOfREQSVID = matchedDiscModeAMSSeq;
                                        // Stops at the first matching exchange that passes, so
                                        // later occurrences are not examined.
                                        break;
                                    }
                               
                                }
                            }
                        
                        else
                        {
                            // Records the verdict chosen for isTesterMsg against the Discover
                            // SVIDs response's index, since the request is not a Discover Mode
                            // message.
                            GetTester_UUTTestRes(valDiscMode, isTesterMsg, ref status);
                            valDiscMode.UpdateTestResult(valDiscMode.TestResult);
                            valDiscMode.UpdateTestDesc(string.Format("[{0}] {1} failed to initiate {2}  at protocol index {3}", status, actor, VDM_CMD.DiscModeREQ.DeclaredName(), discSVIDRespPdMsg.ActualGlobalIndex), -1, false);
                        }
                    }
                }
                // Either output left null means no occurrence both matched iSVIDVal and passed, so
                // one overall failure is recorded in addition to any recorded per occurrence.
                if (discModeMsgOfREQSVID == null || discModeAMSOfREQSVID == null)
                {
                    GetTester_UUTTestRes(valDiscMode, isTesterMsg, ref status);
                    valDiscMode.UpdateTestResult(valDiscMode.TestResult);
                    valDiscMode.UpdateTestDesc(string.Format("[{0}] {1} failed to initiate {2} AMS for {3} at protocol index {4}", status, actor, AMSName.UFP_Alt_Mode.DeclaredName(), iSVIDVal, discSVIDRespPdMsg.ActualGlobalIndex), -1, false);
                }
            }
            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
            return isPass;
        }

        /// <summary>
        /// Checks that the Modal Operation field of a Discover Identity response is set; returns
        /// true only when its value equals 1.
        /// </summary>
        public bool Validate_UUT_DiscID_Resp_ModalOperationBit(PDMessage discIDRespPdMsg, PDTestResult valTestResult, bool isTesterMsg = false)
        {
            bool isPass = false;
            try
            {
                // The conditional always yields 1, so the expected value is fixed.
                int expModeOpBit = true ? 1 : 0;
                isPass = ValidateDFPUUTResponseMsgFields(valTestResult, discIDRespPdMsg, PDOEnum.ModalOpp, expModeOpBit, isTesterMsg);
            }
            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
            return isPass;
        }

        /// <summary>
        /// Validates the DisplayPort Status exchange that follows Enter Mode. On success it checks
        /// timing and the connection field, then moves the iteration's start AMS index to this AMS.
        /// </summary>
        public bool Validate_DP_Status(PDTestResult valDPStatusSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail, AtomicMessageSequence enterModeAmsSeq,
                                                       out AtomicMessageSequence dpStatusAmsSeq)
        {
            bool isPass = false;
            dpStatusAmsSeq = null;
            try
            {

                PDMessage dpStatusRespPdMsg = null;

                // The search starts at the Enter Mode AMS's index, so a Status AMS before Enter
                // Mode is never matched; a null enterModeAmsSeq throws here, and the method logs
                // it and returns false.
                isPass = Validate_Alt_Mode_Sequence(valDPStatusSOP, objCurentIterationDetail.msgList,
                             iOccurance, enterModeAmsSeq.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.DP_Status,
                                                    VDM_CMD.Status, VDM_CMD_Type.ACK, ref dpStatusRespPdMsg, ref dpStatusAmsSeq);

                if (isPass)
                {
                   
                    // The timeout is measured against the Enter Mode AMS, with false passed
                    // through to the timeout check.
                    Validate_Tester_Timeout(valDPStatusSOP, dpStatusAmsSeq, enterModeAmsSeq,false);
                    ValidateDpStatusFields(valDPStatusSOP, objCurentIterationDetail.msgList, dpStatusRespPdMsg, dpStatusAmsSeq);
                    
                    // Updated only after a pass, like the Discover Mode check.
                    objCurentIterationDetail.iStAmsList = dpStatusAmsSeq.AmsIndex;
                }
            }
            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
            return isPass;
        }
        
        /// <summary>
        /// Checks the DPSrc_Snk_Connected field in both halves of a Status exchange: the request is
        /// scored as a UUT message and the reply as a tester message.
        /// </summary>
        public void ValidateDpStatusFields(PDTestResult valTestResult, List<PDMessage> totalMsgList, PDMessage dpStatusRespPdMsg, AtomicMessageSequence dpStatusAmsSeq)
        {
            try
            {

                // Element 0's obtained index locates the Status request in totalMsgList; a
                // negative index throws, and the catch logs it.
                int dpStaReqMsgIndex = dpStatusAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                PDMessage dpStaTusReqMsg = totalMsgList[dpStaReqMsgIndex];

                // The checks run only when the message at element 0 really is a Status command.
                if (dpStaTusReqMsg.vdmCmd == VDM_CMD.Status)
                {                  
                    
                    // The request must carry the value 1; because isTesterMsg is false, a mismatch
                    // scores FAIL.
                    ValidateDFPUUTResponseMsgFields(valTestResult, dpStaTusReqMsg, PDOEnum.DPSrc_Snk_Connected, 1, false);
                    // The reply must carry the value 2; because isTesterMsg is true, a mismatch
                    // scores only WARNING.
                    ValidateDFPUUTResponseMsgFields(valTestResult, dpStatusRespPdMsg, PDOEnum.DPSrc_Snk_Connected, 2, true);                    
                }
            }
            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
        }

        /// <summary>
        /// Compares nine DisplayPort Status fields of dpStatusRespPdMsg with the values in
        /// vdmFieldsData. Each field records its own verdict, and a mismatch does not stop the
        /// remaining checks.
        /// </summary>
        public void Validate_DpStatus_Fields(PDTestResult valTestResult, VDMFieldsDataModel vdmFieldsData, PDMessage dpStatusRespPdMsg, bool isTesterMsg = false)
        {
            try
            {
                // Every lookup searches the whole payload list by PDOEnum; a field that is not
                // found is reported as missing, with the verdict chosen through
                // GetTester_UUTTestRes for isTesterMsg.
                ValidateDFPUUTResponseMsgFields(valTestResult, dpStatusRespPdMsg, PDOEnum.DPSrc_Snk_Connected, vdmFieldsData.DPSrc_Snk_Connected, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, dpStatusRespPdMsg, PDOEnum.PowerLow, vdmFieldsData.PowerLow, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, dpStatusRespPdMsg, PDOEnum.Enabled, vdmFieldsData.Enabled, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, dpStatusRespPdMsg, PDOEnum.MultifunctionPreferred, vdmFieldsData.MultifunctionPreferred, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, dpStatusRespPdMsg, PDOEnum.DP_ConfigRequest, vdmFieldsData.DPConfigRequest, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, dpStatusRespPdMsg, PDOEnum.Exit_DPAltMode_Request, vdmFieldsData.Exit_DPAltMode_Request, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, dpStatusRespPdMsg, PDOEnum.HPD_State, vdmFieldsData.HPD_State, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, dpStatusRespPdMsg, PDOEnum.IRQ_HPD, vdmFieldsData.IRQ_HPD, isTesterMsg);
                ValidateDFPUUTResponseMsgFields(valTestResult, dpStatusRespPdMsg, PDOEnum.NO_DPAM_SUSPEND, vdmFieldsData.NO_DPAM_SUSPEND, isTesterMsg);

            }

            catch (Exception excep)
            {
                LogExceptionIntoDebugLogger(excep);
            }
        }




    }
    
}
