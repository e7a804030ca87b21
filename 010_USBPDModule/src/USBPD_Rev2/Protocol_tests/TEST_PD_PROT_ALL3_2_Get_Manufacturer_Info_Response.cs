/*
 * Runs a USB PD protocol test in which the tester sends Get_Manufacturer_Info to the device under
 * test and grades the reply against the device's VIF settings. Configure chooses a path by DUT
 * type, sets Vconn and dual-role fields, and calls ConstructAfterPDCMessageGroup, which appends
 * the Get_Manufacturer_Info message to the after-contract message group before each
 * base.Configure. Validate walks every PD mode iteration, stores its test condition in
 * currentTestCondition, and for PD 3.0 iterations calls the four-argument
 * PD3_ManufacturerInfo_Validation. That method locates the MANUFACTURER_INFO_RES sequence,
 * classifies the reply and, when a Manufacturer_Info arrived, calls ManufacturerInfo_VIF_Check to
 * compare VID and PID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using System.Windows.Forms;
using TestCaseHelper;
using System.Windows;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Test case for the Get_Manufacturer_Info response check, built on USBPD_2_TestCase, whose
    /// Configure and Validate it overrides and calls in turn.
    /// </summary>
    class TEST_PD_PROT_ALL3_2_Get_Manufacturer_Info_Response : USBPD_2_TestCase
    {
        /// <summary>
        /// Test condition of the iteration being validated, written by Validate before each call to
        /// PD3_ManufacturerInfo_Validation. Both that method and ManufacturerInfo_VIF_Check pass it
        /// to ExecuteOnTestCondition to choose between the CC (port) and cable VIF elements, so it
        /// must be set before either runs.
        /// </summary>
        PDM_TestConditions currentTestCondition;
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        bool isVIFCableProduct = false;
        /// <summary>
        /// Read by configureManufactureInfo to choose the payload word, so Configure sets it before
        /// each ConstructAfterPDCMessageGroup call.
        /// </summary>
        bool isChunked = false;
        /// <summary>
        /// Holds the VIF unchunked-support answer from CheckUnChunkedSupported_Field, which
        /// Configure copies into isChunked for the second non-cable configuration.
        /// </summary>
        bool IsUnChunkedSupported = false;
        /// <summary>
        /// Fixes the supported mode to PD3X and reads from the firmware host whether this run uses
        /// the firmware implementation, which decides both the Configure path and whether Validate
        /// grades anything.
        /// </summary>
        public TEST_PD_PROT_ALL3_2_Get_Manufacturer_Info_Response(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3X;
            isVIFCableProduct = false;
            isChunked = false;
            IsUnChunkedSupported = false;
            // IsFWImple is read once here, so Configure and Validate follow the same branch for
            // the whole run.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Builds the tester configuration and returns false only when an exception is caught;
        /// otherwise it returns the status of the last base.Configure call made on the chosen path.
        /// </summary>
        public override bool Configure()
        {
            bool status = true;
            try
            {
                    // On the firmware path only the base configuration runs; the message-group
                    // building below is skipped.
                    if (IsFWImple)
                    {
                        status = true;
                        status = base.Configure();
                    }
                    else
                    {
                        // For Source, DRP and ChargingCable DUTs dual-role power is cleared here;
                        // the non-cable-emulator branch below clears it again.
                        if (ModuleHelper.DUTType == USBPDDeviceType.Source || ModuleHelper.DUTType == USBPDDeviceType.DRP || ModuleHelper.DUTType == USBPDDeviceType.ChargingCable)
                            m_ObjConfHelp.m_iDualRolePower = 0;

                    if (ModuleHelper.DUTType != USBPDDeviceType.CABLE_EMUL)
                    {
                        m_ObjConfHelp.m_iDualRolePower = 0;
                        // The first configuration is always built with isChunked false, so
                        // configureManufactureInfo writes 0x8002 into the payload for it.
                        isChunked = false;
                        // Must run before base.Configure so the Get_Manufacturer_Info message is
                        // already in MessageGroup_AfterPDC when the configuration is applied.
                        ConstructAfterPDCMessageGroup();
                        TesterFields_Validation validate = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(validate);
                        status = base.Configure();
                        // The unchunked-support check is made only after the first base.Configure,
                        // and its result sets isChunked for the second message group. Example: if
                        // it returns true, the second payload is 0x0002; if false, it stays
                        // 0x8002.
                        IsUnChunkedSupported = ModuleHelper.CheckUnChunkedSupported_Field(IsUnChunkedSupported, ObjTestCaseDetails);
                        isChunked = IsUnChunkedSupported;

                        // 2nd iteration - unchunked
                        NorveVo.RequestMessage reqMsg = new NorveVo.RequestMessage(false);
                        reqMsg.AddFixedVariableRequestDataObj(10, 10, 1, true, true, false, false, false, false);
                        m_ObjConfHelp.ReqMsg = reqMsg;
                        // The first source PDO is marked unchunked whatever
                        // CheckUnChunkedSupported_Field returned.
                        m_ObjConfHelp.Src_PDO[0].Isunchunked = true;
                        // A fresh group is assigned so the second Get_Manufacturer_Info is added
                        // to an empty list instead of being appended after the one built for the
                        // first configuration.
                        m_ObjConfHelp.MessageGroup_AfterPDC = new BeltaRex.FwMsgGrp();
                        ConstructAfterPDCMessageGroup();
                        // Same tester field validation as the first configuration except for the
                        // last argument, 1 instead of 0.
                        validate = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 1);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(validate);
                        // The status returned for this branch is that of this second
                        // base.Configure; the first call's result is overwritten.
                        status = base.Configure();
                    }
                    else
                    {
                        // For the cable emulator isChunked is set to true, but
                        // configureManufactureInfo writes 0x8002 for this DUT type regardless of
                        // that flag.
                        isChunked = true;
                        if (ModuleHelper.DUTType == USBPDDeviceType.CABLE_EMUL)
                        {
                            // The cable emulator is configured with 3.3 V Vconn before the message
                            // group is built and applied.
                            m_ObjConfHelp.dVconn_Volt = VconnVoltage.ThreeP3V;
                        }
                        ConstructAfterPDCMessageGroup();
                        TesterFields_Validation validate = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(validate);
                        status = base.Configure();

                        // When the VIF product type is CABLE, the configuration is applied a
                        // second time with Vconn turned off; the message group is not rebuilt for
                        // this second call.
                        if (ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.VIF_PRODUCT_TYPE) == VIF_Product_Type.CABLE)
                        {
                            isVIFCableProduct = true;
                            m_ObjConfHelp.dVconn_Volt = VconnVoltage.None;
                            status = base.Configure();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during configuration makes Configure report failure after it is
                // logged.
                status = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// Compares the VID and PID decoded from a Manufacturer_Info message with the VIF fields
        /// and writes the outcome to ObjVIFCheck. It is called only after a Manufacturer_Info reply
        /// has been identified, and it relies on currentTestCondition to pick the VIF element set;
        /// ObjTestResult is not read.
        /// </summary>
        public void ManufacturerInfo_VIF_Check(PDTestResult ObjVIFCheck, PDMessage resMsg, PDTestResult ObjTestResult)
        {
            try
            {
                PDOElement VID = new PDOElement();
                PDOElement PID = new PDOElement();
                // When resMsg is null, the lookups are skipped and VID and PID remain freshly
                // constructed elements.
                if (resMsg != null)
                {
                    UsbPDHelper.TryGetPayloadMsgElement(resMsg.PdoList, PDOEnum.MANUFACTURER_INFO_Manu_Info_VID, out VID);
                    UsbPDHelper.TryGetPayloadMsgElement(resMsg.PdoList, PDOEnum.MANUFACTURER_INFO_Manu_Info_PID, out PID);
                }
                // DecValue is converted to a 32-bit unsigned value so it can be compared directly
                // with the VIF SpecVal values below.
                uint decodeVID = Convert.ToUInt32(VID.DecValue);
                uint decodePID = Convert.ToUInt32(PID.DecValue);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Enable, "DUT Decoded :: VID :" + decodeVID.ToString() + " PID :" + decodePID.ToString(), DebLogIdentifier.NONE);
                // These stay 0 when the VIF lookup fails, so a failed lookup is compared as 0
                // against the decoded value.
                uint VIFVID = 0;
                uint VIFPID = 0;
                USB_PD_Module_C2_Enums element_VIFVID = USB_PD_Module_C2_Enums.TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_CC_MANUFACTURER_INFO_VID;
                USB_PD_Module_C2_Enums element_VIFPID = USB_PD_Module_C2_Enums.TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_MANUFACTURER_INFO_PID;
                // When the test condition does not apply, the cable VIF fields replace the CC
                // fields, matching the SOP' path chosen in PD3_ManufacturerInfo_Validation.
                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                {
                    element_VIFVID = USB_PD_Module_C2_Enums.TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_CABLE_MANUFACTURER_INFO_VID;
                    element_VIFPID = USB_PD_Module_C2_Enums.TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_CABLE_MANUFACTURER_INFO_PID;
                }

                VIFElementClass ObjVIFVID = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(element_VIFVID);
                VIFElementClass ObjVIFPID = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(element_VIFPID);
                // The last argument is true for both lookups; each lookup reports its status into
                // ObjVIFCheck, and SpecVal is read only when that lookup succeeds.
                bool TryGetVIFVID = ModuleHelper.TryGetVIFElementStatus_New(ObjVIFVID, ObjVIFCheck, element_VIFVID, true);
                bool TryGetVIFPID = ModuleHelper.TryGetVIFElementStatus_New(ObjVIFPID, ObjVIFCheck, element_VIFPID, true);
                if (TryGetVIFVID)
                    VIFVID = ObjVIFVID.SpecVal;
                if (TryGetVIFPID)
                    VIFPID = ObjVIFPID.SpecVal;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Enable, "VIF Decoded :: VID :" + VIFVID.ToString() + " PID :" + VIFPID.ToString(), DebLogIdentifier.NONE);

                // VID and PID are checked independently, and each comparison calls
                // UpdateTestResult and adds its own description, so both outcomes appear on
                // ObjVIFCheck.
                if (decodeVID != VIFVID)
                {
                    ObjVIFCheck.UpdateTestResult(TestResult.Fail);
                    ObjVIFCheck.UpdateTestDesc("DUT Manufacture info VID value mismatching with VI file MANUFACTURER_INFO_VID field");
                    // Convert.ToString(value, 16) gives lowercase hex without leading zeros.
                    // Example: a decoded VID of 4660 prints as 0x1234, and 2748 prints as 0xabc.
                    ObjVIFCheck.UpdateTestDesc("DUT decoded VID is 0x" + Convert.ToString(decodeVID, 16) + " and mentioned in VIF is 0x" + Convert.ToString(VIFVID, 16));
                }
                else
                {
                    ObjVIFCheck.UpdateTestResult(TestResult.Pass);
                    ObjVIFCheck.UpdateTestDesc("DUT decoded VID is 0x" + Convert.ToString(decodeVID, 16) + " and mentioned in VIF is 0x" + Convert.ToString(VIFVID, 16));
                }

                // Same comparison as the VID check, using the PID values.
                if (decodePID != VIFPID)
                {
                    ObjVIFCheck.UpdateTestResult(TestResult.Fail);
                    ObjVIFCheck.UpdateTestDesc("DUT Manufacture info PID value mismatching with VI file MANUFACTURER_INFO_PID field");
                    ObjVIFCheck.UpdateTestDesc("DUT decoded PID is 0x" + Convert.ToString(decodePID, 16) + " and mentioned in VIF is 0x" + Convert.ToString(VIFPID, 16));
                }
                else
                {
                    ObjVIFCheck.UpdateTestResult(TestResult.Pass);
                    ObjVIFCheck.UpdateTestDesc("DUT decoded PID is 0x" + Convert.ToString(decodePID, 16) + " and mentioned in VIF is 0x" + Convert.ToString(VIFPID, 16));
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades the reply to Get_Manufacturer_Info inside the AMS window between stIndex and
        /// spIndex, choosing the VIF field and SOP type from the DUT type instead of the test
        /// condition. ObjResponse receives the main verdict and ObjAddCheck a companion verdict; no
        /// VIF VID/PID comparison is made here.
        /// </summary>
        public void PD3_ManufacturerInfo_Validation(int stIndex, int spIndex, PDTestResult ObjResponse, PDTestResult ObjAddCheck)
        {
            try
            {
                // A cable emulator is graded against the cable chunk-support VIF field; every
                // other DUT type is graded against the CC field.
                USB_PD_Module_C2_Enums element = USB_PD_Module_C2_Enums.TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_CC_CHUNK_SUPPORTED;
                if (ModuleHelper.DUTType == USBPDDeviceType.CABLE_EMUL)
                {
                    element = USB_PD_Module_C2_Enums.TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_CABLE_CHUNK_SUPPORTED;
                }

                // Reads the VIF chunk-support field that sets which reply counts as correct.
                Status? chunkfieldValue = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(element);
                bool FieldChunked = false;
                // NA fails the check at once and leaves FieldChunked false, but grading still goes
                // on. Only YES sets FieldChunked true; a null or any other value counts as not
                // chunked.
                if (chunkfieldValue == Status.NA)
                {
                    ObjResponse.UpdateTestDesc("Check the " + element.DeclaredName() + " in VIF and re-run");
                    ObjResponse.UpdateTestResult(TestResult.Fail);
                    ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                }
                else if (chunkfieldValue == Status.YES)
                {
                    FieldChunked = true;
                }
                else
                {
                    FieldChunked = false;
                }

                bool isResponseMsg = false;
                // Cable emulators are addressed over SOP'; every other DUT type uses SOP.
                SOP_TYPE tsop = SOP_TYPE.SOP;
                if (ModuleHelper.DUTType == USBPDDeviceType.CABLE_EMUL)
                {
                    tsop = SOP_TYPE.SOPP;
                }
                // Requests the MANUFACTURER_INFO_RES sequence on the chosen SOP type within the
                // given AMS window.
                GetDesiredAMS_Param amsRes = new GetDesiredAMS_Param(stIndex, spIndex, AMSName.MANUFACTURER_INFO_RES, tsop, false, false);
                // This first search passes true as the last argument; when it finds nothing, the
                // else branch repeats the search with false.
                AtomicMessageSequence seqIndex = m_ObjPD2Helper.GetDesiredAMS(amsRes, true, 0, AMSStatus.Pass, true);
                if (seqIndex != null)
                {
                    if (seqIndex.AMSCompletionStatus == AMSStatus.Pass)
                    {
                        // A negative message index in the first AMS element means no packet was
                        // matched, so the result is NA rather than a DUT failure.
                        if (seqIndex.ExpAMS.AmsElement[0].ObtainedPDMsgIndex < 0)
                        {
                            ObjResponse.UpdateTestDesc("Unexpected error in the AMS sequence");
                            ObjResponse.UpdateTestResult(TestResult.NA);
                            ObjAddCheck.UpdateTestResult(TestResult.NA);
                        }
                        else
                        {
                            PDMessage RxMsg = null;
                            // The first AMS element points to the packet stored as ResponseMsg,
                            // and the second, if present, to the DUT reply RxMsg. A sequence with
                            // one element leaves RxMsg null, which is graded as an ignored
                            // request.
                            int index = seqIndex.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage ResponseMsg = null;
                            ResponseMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                            // TotalmsgList is indexed directly with ObtainedPDMsgIndex, so both
                            // indices must refer to that same packet list.
                            if (seqIndex.ExpAMS.AmsElement.Count > 1)
                            {
                                index = seqIndex.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                RxMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                            }

                            // For a cable emulator, silence passes unless the VIF says chunking is
                            // supported. A Manufacturer_Info passes unless the VIF says it is not.
                            // Any other message fails ObjResponse while ObjAddCheck is still set
                            // to Pass.
                            if (ModuleHelper.DUTType == USBPDDeviceType.CABLE_EMUL)
                            {
                                // No reply first marks both results Pass, then downgrades
                                // ObjResponse to Fail when the VIF says chunking is supported.
                                if (RxMsg == null)
                                {
                                    ObjResponse.MapPacketDetails(RxMsg);
                                    ObjResponse.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info");
                                    ObjResponse.UpdateTestResult(TestResult.Pass);
                                    ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                    if (FieldChunked)
                                    {
                                        ObjResponse.UpdateTestDesc($"VIF value for {element.DeclaredName()} is {FieldChunked} but DUT ignore the Get_Manufacturer_Info");
                                        ObjResponse.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else if (RxMsg.msgType == MsgType.Manufacturer_Info)
                                {
                                    // Pass is written first and then replaced by Fail when the VIF
                                    // field is not YES, so the last UpdateTestResult carries the
                                    // verdict.
                                    ObjResponse.UpdateTestDesc("DUT sent Manufacturer_Info message for the Get_Manufacturer_Info");
                                    ObjResponse.UpdateTestResult(TestResult.Pass);
                                    ObjResponse.MapPacketDetails(RxMsg);
                                    isResponseMsg = true;
                                    if (!FieldChunked)
                                    {
                                        ObjResponse.UpdateTestDesc($"VIF value for {element.DeclaredName()} is {FieldChunked} but DUT sent {RxMsg.msgType.DeclaredName()} for the Get_Manufacturer_Info");
                                        ObjResponse.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    // Any message other than Manufacturer_Info from a cable
                                    // emulator fails the main check only.
                                    ObjResponse.UpdateTestDesc("DUT sent " + RxMsg.msgType.DeclaredName() + " message for the Get_Manufacturer_Info");
                                    ObjResponse.UpdateTestResult(TestResult.Fail);
                                    ObjResponse.MapPacketDetails(RxMsg);
                                    ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                }
                            }
                            else
                            {
                                // For non-cable DUTs both Manufacturer_Info and Not_Supported are
                                // accepted replies, each then checked against the VIF field:
                                // Manufacturer_Info needs YES, Not_Supported needs anything else.
                                if (RxMsg != null)
                                {
                                    ObjResponse.MapPacketDetails(RxMsg);
                                    // Any reply other than Not_Supported or Manufacturer_Info
                                    // is marked as failed by the else that follows this block.
                                    if ((RxMsg.msgType == MsgType.Not_Supported || RxMsg.msgType == MsgType.Manufacturer_Info))
                                    {

                                        if (RxMsg.msgType == MsgType.Manufacturer_Info)
                                        {
                                            isResponseMsg = true;
                                            ObjResponse.UpdateTestDesc("DUT sent " + RxMsg.msgType.DeclaredName() + " message for the Get_Manufacturer_Info");
                                            ObjResponse.UpdateTestResult(TestResult.Pass);
                                            ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                            if (!FieldChunked)
                                            {
                                                ObjResponse.UpdateTestDesc($"VIF value for {element.DeclaredName()} is {FieldChunked} but DUT sent {RxMsg.msgType.DeclaredName()} to the Get_Manufacturer_Info");
                                                ObjResponse.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else if (RxMsg.msgType == MsgType.Not_Supported)
                                        {
                                            ObjResponse.UpdateTestDesc("DUT sent " + RxMsg.msgType.DeclaredName() + " message for the Get_Manufacturer_Info");
                                            ObjResponse.UpdateTestResult(TestResult.Pass);
                                            ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                            ObjAddCheck.MapPacketDetails(RxMsg);
                                            ObjAddCheck.UpdateTestDesc("DUT responded with " + RxMsg.msgType.DeclaredName() + " message ");

                                            if (FieldChunked)
                                            {
                                                ObjResponse.UpdateTestDesc($"VIF value for {element.DeclaredName()} is {FieldChunked} but DUT sent Not_Supported to the Get_Manufacturer_Info");
                                                ObjResponse.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            ObjResponse.UpdateTestDesc("DUT sent " + RxMsg.msgType.DeclaredName() + " message for the Get_Manufacturer_Info");
                                            ObjResponse.UpdateTestResult(TestResult.Fail);
                                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestDesc("DUT sent " + RxMsg.msgType.DeclaredName() + " message for the Get_Manufacturer_Info");
                                        ObjResponse.UpdateTestResult(TestResult.Fail);
                                        ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    // With no DUT reply, the outcome depends on whether the
                                    // tester's own request was found: if it was, the DUT is
                                    // failed, and if not, the run is NA.
                                    if (ResponseMsg != null)
                                    {
                                        ObjResponse.UpdateTestDesc($"DUT ignored the response for Get_Manufacturer_Info at protocol index {ResponseMsg.ActualGlobalIndex}");
                                        ObjResponse.UpdateTestResult(TestResult.Fail);
                                        ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                        ObjAddCheck.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info");
                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestDesc("Tester failed to initiate Get_Manufacturer_Info");
                                        ObjResponse.UpdateTestResult(TestResult.NA);
                                        ObjAddCheck.UpdateTestResult(TestResult.NA);
                                        ObjAddCheck.UpdateTestDesc("Tester failed to initiate Get_Manufacturer_Info");
                                    }
                                }
                            }

                            // A Manufacturer_Info reply forces ObjAddCheck to Pass here, after any
                            // earlier value.
                            if (isResponseMsg)
                            {
                                ObjAddCheck.UpdateTestResult(TestResult.Pass);
                            }
                        }

                    }
                    else
                    {
                        // A sequence found but not completed with Pass is reported through
                        // UpdateInComplete_Seq, and ObjAddCheck copies the resulting verdict.
                        m_ObjPD2Helper.UpdateInComplete_Seq(ObjResponse, seqIndex);
                        ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                    }
                }
                else
                {
                    // Second search with the last argument false, used only to describe an
                    // incomplete sequence; if that also finds nothing, both results are NA.
                    amsRes = new GetDesiredAMS_Param(stIndex, spIndex, AMSName.MANUFACTURER_INFO_RES, tsop, false, false);
                    seqIndex = m_ObjPD2Helper.GetDesiredAMS(amsRes, true, 0, AMSStatus.Pass, false);
                    if (seqIndex != null)
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(ObjResponse, seqIndex);
                        ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                    }
                    else
                    {
                        ObjResponse.UpdateTestDesc("Check the Getting_Manufacturer_Information AMS and confirm the failure");
                        ObjResponse.UpdateTestResult(TestResult.NA);
                        ObjAddCheck.UpdateTestResult(TestResult.NA);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades one PD mode iteration, using currentTestCondition to choose between the port (CC,
        /// SOP) and cable (SOP') expectations. Validate calls it with the iteration's packet list
        /// and AMS window. When a Manufacturer_Info reply is found, it also runs
        /// ManufacturerInfo_VIF_Check into ObjAddCheck.
        /// </summary>
        public void PD3_ManufacturerInfo_Validation(CurrentIterationDetails objCurentIterationDetail, PDTestResult ObjResponse, PDTestResult ObjAddCheck, PDTestResult ObjTestResult)
        {
            try
            {
                // These bounds are used only by the fallback search; the main search starts from
                // the AMS found by FindAMSForCheckID.
                int stIndex = objCurentIterationDetail.iStAmsList;
                int spIndex = objCurentIterationDetail.iSPAmsList;

                // The same condition test chooses the VIF element here, the SOP type below and the
                // grading branch further down, so all three always agree.
                USB_PD_Module_C2_Enums element = USB_PD_Module_C2_Enums.TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_CC_CHUNK_SUPPORTED;
                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                {
                    element = USB_PD_Module_C2_Enums.TEST_PD_PROT_ALL3_2_MANUFACTURER_INFO_PORT_TYPE_CABLE_CHUNK_SUPPORTED;
                }

                Status? chunkfieldValue = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(element);
                bool FieldChunked = false;
                // As in the other overload, NA fails the check but grading continues with
                // FieldChunked false; null and any value other than YES also count as not chunked.
                if (chunkfieldValue == Status.NA)
                {
                    ObjResponse.UpdateTestDesc("Check the " + element.DeclaredName() + " in VIF and re-run");
                    ObjResponse.UpdateTestResult(TestResult.Fail);
                    ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                }
                else if (chunkfieldValue == Status.YES)
                {
                    FieldChunked = true;
                }
                else
                {
                    FieldChunked = false;
                }

                bool isResponseMsg = false;
                SOP_TYPE tsop = SOP_TYPE.SOP;
                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                {
                    tsop = SOP_TYPE.SOPP;
                }
                // FindAMSForCheckID looks for a VENDOR_DEFINED sequence with protocol index 1 in
                // this iteration. The two out indices it returns are not used afterwards.
                int protocolIndex = 1;
                int stAmsIndex = 0;
                int iAmsIndex = 0;
                AtomicMessageSequence seq = m_ObjPD2Helper.FindAMSForCheckID(ObjResponse, protocolIndex, objCurentIterationDetail, out stAmsIndex, out iAmsIndex, AMSName.VENDOR_DEFINED);
                if (seq != null)
                {
                    // The search for MANUFACTURER_INFO_RES starts from the AmsIndex of the
                    // sequence found above instead of the iteration's start index.
                    GetDesiredAMS_Param amsRes = new GetDesiredAMS_Param(seq.AmsIndex, spIndex, AMSName.MANUFACTURER_INFO_RES, tsop, false, false);
                    AtomicMessageSequence seqIndex = m_ObjPD2Helper.GetDesiredAMS(amsRes, true, 0, AMSStatus.Pass, true);
                    if (seqIndex != null)
                    {
                        if (seqIndex.AMSCompletionStatus == AMSStatus.Pass)
                        {
                            // A negative index for the first AMS element means no packet was
                            // matched, so the result is NA.
                            if (seqIndex.ExpAMS.AmsElement[0].ObtainedPDMsgIndex < 0)
                            {
                                ObjResponse.UpdateTestDesc("Unexpected error in the AMS sequence");
                                ObjResponse.UpdateTestResult(TestResult.NA);
                                ObjAddCheck.UpdateTestResult(TestResult.NA);
                            }
                            else
                            {
                                PDMessage RxMsg = null;
                                // Element 0 gives ResponseMsg and element 1, when present, gives
                                // RxMsg; with a single element RxMsg stays null and is graded as
                                // no reply.
                                int index = seqIndex.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage ResponseMsg = null;

                                ResponseMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                                if (seqIndex.ExpAMS.AmsElement.Count > 1)
                                {
                                    index = seqIndex.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    RxMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                                }
                                // Cable condition: silence passes only when the VIF field is not
                                // YES, a Manufacturer_Info passes only when it is YES, and any
                                // other message fails. ObjAddCheck is set to Info in all three
                                // outcomes, but a Manufacturer_Info later raises it to Pass.
                                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                                {
                                    // With no reply, the VIF field alone decides between Fail and
                                    // Pass for ObjResponse.
                                    if (RxMsg == null)
                                    {
                                        ObjResponse.MapPacketDetails(RxMsg);
                                        ObjAddCheck.UpdateTestResult(TestResult.Info);

                                        if (FieldChunked)
                                        {
                                            ObjResponse.UpdateTestDesc($"VIF value for {element.DeclaredName()} is {FieldChunked} but DUT ignore the Get_Manufacturer_Info");
                                            ObjResponse.UpdateTestResult(TestResult.Fail);
                                        }
                                        else
                                        {
                                            ObjResponse.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info");
                                            ObjResponse.UpdateTestResult(TestResult.Pass);
                                        }
                                    }
                                    else if (RxMsg.msgType == MsgType.Manufacturer_Info)
                                    {
                                        // Marks the reply so the VIF VID/PID comparison runs after
                                        // this branch, whichever verdict the chunk field gives.
                                        ObjResponse.MapPacketDetails(RxMsg);
                                        isResponseMsg = true;
                                        if (!FieldChunked)
                                        {
                                            ObjResponse.UpdateTestDesc($"VIF value for {element.DeclaredName()} is {FieldChunked} but DUT sent {RxMsg.msgType.DeclaredName()} for the Get_Manufacturer_Info at ptotocol index {RxMsg.ActualGlobalIndex}");
                                            ObjResponse.UpdateTestResult(TestResult.Fail);
                                        }
                                        else
                                        {
                                            ObjResponse.UpdateTestDesc("DUT sent Manufacturer_Info message for the Get_Manufacturer_Info");
                                            ObjResponse.UpdateTestResult(TestResult.Pass);
                                        }
                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestDesc("DUT sent " + RxMsg.msgType.DeclaredName() + $" message for the Get_Manufacturer_Info at ptotocol index {RxMsg.ActualGlobalIndex}");
                                        ObjResponse.UpdateTestResult(TestResult.Fail);
                                        ObjResponse.MapPacketDetails(RxMsg);
                                        ObjAddCheck.UpdateTestResult(TestResult.Info);
                                    }
                                }
                                else
                                {
                                    // Port condition: Manufacturer_Info passes when the VIF field
                                    // is YES, Not_Supported passes when it is not, and any other
                                    // message fails.
                                    if (RxMsg != null)
                                    {
                                        ObjResponse.MapPacketDetails(RxMsg);
                                        if ((RxMsg.msgType == MsgType.Not_Supported || RxMsg.msgType == MsgType.Manufacturer_Info))
                                        {

                                            // ObjAddCheck is set to Pass as soon as a
                                            // Manufacturer_Info arrives, independent of the
                                            // chunk-field verdict on ObjResponse.
                                            if (RxMsg.msgType == MsgType.Manufacturer_Info)
                                            {
                                                isResponseMsg = true;
                                                ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                                if (!FieldChunked)
                                                {
                                                    ObjResponse.UpdateTestDesc($"VIF value for {element.DeclaredName()} is {FieldChunked} but DUT sent {RxMsg.msgType.DeclaredName()} to the Get_Manufacturer_Info at ptotocol index {RxMsg.ActualGlobalIndex}");
                                                    ObjResponse.UpdateTestResult(TestResult.Fail);
                                                }
                                                else
                                                {
                                                    ObjResponse.UpdateTestDesc("DUT sent " + RxMsg.msgType.DeclaredName() + $" message for the Get_Manufacturer_Info at ptotocol index {RxMsg.ActualGlobalIndex}");
                                                    ObjResponse.UpdateTestResult(TestResult.Pass);
                                                }
                                            }
                                            else if (RxMsg.msgType == MsgType.Not_Supported)
                                            {
                                                // For Not_Supported, ObjAddCheck is Info and records
                                                // the packet, since no VID/PID comparison is
                                                // possible.
                                                ObjAddCheck.UpdateTestResult(TestResult.Info);
                                                ObjAddCheck.MapPacketDetails(RxMsg);
                                                ObjAddCheck.UpdateTestDesc("DUT responded with " + RxMsg.msgType.DeclaredName() + " message ");

                                                if (FieldChunked)
                                                {
                                                    ObjResponse.UpdateTestDesc($"VIF value for {element.DeclaredName()} is {FieldChunked} but DUT sent Not_Supported to the Get_Manufacturer_Info at ptotocol index {RxMsg.ActualGlobalIndex}");
                                                    ObjResponse.UpdateTestResult(TestResult.Fail);
                                                }
                                                else
                                                {
                                                    ObjResponse.UpdateTestDesc("DUT sent " + RxMsg.msgType.DeclaredName() + $" message for the Get_Manufacturer_Info at ptotocol index {RxMsg.ActualGlobalIndex}");
                                                    ObjResponse.UpdateTestResult(TestResult.Pass);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Any reply other than Not_Supported or
                                            // Manufacturer_Info fails the main check, and
                                            // ObjAddCheck is set to Info.
                                            ObjResponse.UpdateTestDesc("DUT sent " + RxMsg.msgType.DeclaredName() + $" message for the Get_Manufacturer_Info at ptotocol index {RxMsg.ActualGlobalIndex}");
                                            ObjResponse.UpdateTestResult(TestResult.Fail);
                                            ObjAddCheck.UpdateTestResult(TestResult.Info);
                                        }
                                    }
                                    else
                                    {
                                        // With no reply, the DUT fails if the tester's request
                                        // packet was found; if not, the tester is taken not to
                                        // have sent it and both results are NA.
                                        if (ResponseMsg != null)
                                        {
                                            ObjResponse.UpdateTestDesc($"DUT ignored the response for Get_Manufacturer_Info at protocol index {ResponseMsg.ActualGlobalIndex}");
                                            ObjResponse.UpdateTestResult(TestResult.Fail);
                                            ObjAddCheck.UpdateTestResult(TestResult.Info);
                                            ObjAddCheck.UpdateTestDesc("DUT ignored the response for Get_Manufacturer_Info");
                                        }
                                        else
                                        {
                                            ObjResponse.UpdateTestDesc("Tester failed to initiate Get_Manufacturer_Info");
                                            ObjResponse.UpdateTestResult(TestResult.NA);
                                            ObjAddCheck.UpdateTestResult(TestResult.NA);
                                            ObjAddCheck.UpdateTestDesc("Tester failed to initiate Get_Manufacturer_Info");
                                        }
                                    }
                                }

                                // Only a Manufacturer_Info reply leads to the VID/PID comparison,
                                // which adds its own results to ObjAddCheck after it has been set
                                // to Pass.
                                if (isResponseMsg)
                                {
                                    ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                    ManufacturerInfo_VIF_Check(ObjAddCheck, RxMsg, ObjTestResult);
                                }
                            }

                        }
                        else
                        {
                            m_ObjPD2Helper.UpdateInComplete_Seq(ObjResponse, seqIndex);
                            ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                        }
                    }
                    else
                    {
                        // Fallback search from the iteration's start index with the last argument
                        // false, used only to report an incomplete sequence; if it also finds
                        // nothing, both results are NA.
                        amsRes = new GetDesiredAMS_Param(stIndex, spIndex, AMSName.MANUFACTURER_INFO_RES, tsop, false, false);
                        seqIndex = m_ObjPD2Helper.GetDesiredAMS(amsRes, true, 0, AMSStatus.Pass, false);
                        if (seqIndex != null)
                        {
                            m_ObjPD2Helper.UpdateInComplete_Seq(ObjResponse, seqIndex);
                            ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                        }
                        else
                        {
                            ObjResponse.UpdateTestDesc("Check the Getting_Manufacturer_Information AMS and confirm the failure");
                            ObjResponse.UpdateTestResult(TestResult.NA);
                            ObjAddCheck.UpdateTestResult(TestResult.NA);
                        }
                    }
                }
                else
                {
                    // When no VENDOR_DEFINED sequence was found, ObjAddCheck simply copies
                    // whatever verdict ObjResponse already holds.
                    ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Builds the host result from one child result per PD mode iteration. It returns early if
        /// the PC/CP assertion check reports a problem, and grades iterations only on the firmware
        /// path; otherwise it returns the empty host result.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult ObjHostResult = new PDTestResult("PD3 Mode", "");
            try
            {
                // The base validation runs first; its return value is not used.
                base.Validate();

                // When the PC/CP assertion check returns true, that result is returned without
                // grading any iteration.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(ObjHostResult))
                {
                    return ObjHostResult;
                }

                if (IsFWImple)
                {
                    PDTestResult ObjAMSResp = null;
                    PDTestResult ObjVIFCheck = null;

                    List<AtomicMessageSequence> GetAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    // The dictionary of PD mode details is turned into a list so each iteration
                    // can be reached by position, and that position is also passed to
                    // GetAMSStSpInd and GetAssertionPacketStSpInd.
                    List<KeyValuePair<int, PDModeDetails>> AMSStIterList = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                    int stAmsIndex = 0;
                    int iAmsIndex = 0;
                    PD_Spec_Revision rev = PD_Spec_Revision.None;

                    List<PDMessage> listPacket = new List<PDMessage>();

                    PDTestResult ObjTestResult = new PDTestResult("", "");
                    for (int iAmsStIndex = 0; iAmsStIndex < AMSStIterList.Count; iAmsStIndex++)
                    {
                        // Each iteration gets fresh result objects, so verdicts from one PD mode
                        // do not carry into the next.
                        ObjTestResult = new PDTestResult("", "");
                        ObjTestResult.TestName = AMSStIterList[iAmsStIndex].Value.TestConditionName;
                        // Stored in the field so PD3_ManufacturerInfo_Validation and
                        // ManufacturerInfo_VIF_Check see this iteration's condition.
                        currentTestCondition = AMSStIterList[iAmsStIndex].Value.TestCondition;
                        string Testid = "";
                        // The response check is labelled #1 when the condition does not apply
                        // (cable path) and #2 when it does; the VIF check is always #3.
                        if(!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition)) Testid = "TEST.PD.PROT.ALL3.2#1";
                        else Testid = "TEST.PD.PROT.ALL3.2#2";
                        ObjAMSResp = new PDTestResult("Response Check", Testid);
                        ObjVIFCheck = new PDTestResult("VIF Check", "TEST.PD.PROT.ALL3.2#3");
                        // Reset to -1 before GetAMSStSpInd fills in this iteration's AMS window.
                        stAmsIndex = -1;
                        iAmsIndex = -1;
                        rev = AMSStIterList[iAmsStIndex].Value.rev;
                        m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iAmsStIndex, out stAmsIndex, out iAmsIndex, GetAMS);

                        listPacket = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                        int pccpStIndex = 0;
                        int pccpSpIndex = 0;
                        // The assertion packet bounds and the AMS bounds are bundled with the
                        // packet and AMS lists, which PD3_ManufacturerInfo_Validation later reads
                        // as iStAmsList and iSPAmsList.
                        m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iAmsStIndex, out pccpStIndex, out pccpSpIndex, listPacket);
                        CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(listPacket, pccpStIndex, pccpSpIndex, GetAMS, stAmsIndex, iAmsIndex);

                        // Only PD_Rev30 iterations are graded. Any other revision marks the whole
                        // host result NA and adds a description naming PD_Rev20, and no child
                        // result is added for that iteration.
                        if (rev == PD_Spec_Revision.PD_Rev30)
                        {
                            PD3_ManufacturerInfo_Validation(objCurentIterationDetail, ObjAMSResp, ObjVIFCheck, ObjTestResult);
                            ObjTestResult.AddTest(ObjAMSResp);
                            ObjTestResult.AddTest(ObjVIFCheck);
                            ObjHostResult.AddTest(ObjTestResult);
                        }
                        else
                        {
                            ObjHostResult.UpdateTestResult(TestResult.NA);
                            ObjHostResult.UpdateTestDesc(string.Format("Testcase executed in {0} mode", PD_Spec_Revision.PD_Rev20.DeclaredName()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ObjHostResult;
        }

        /// <summary>
        /// Always returns true; an exception from building the message is only logged.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool status = true;
            try
            {
                configureManufactureInfo();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// Appends one Get_Manufacturer_Info message to the current MessageGroup_AfterPDC, using
        /// the SOP type and payload word chosen from the DUT type and isChunked.
        /// </summary>
        private void configureManufactureInfo()
        {
            try
            {
                // Tester communication is disabled while the message group is edited and
                // re-enabled once the message has been added.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // Holds the group object itself, so the message added below lands in whatever
                // group Configure assigned last.
                FwMsgGrp ptr_fmsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgCfg fconfig = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                SOP_TYPE sop = SOP_TYPE.SOP;
                // Cable emulators are addressed on SOP'; every other DUT type uses SOP.
                if (ModuleHelper.DUTType == USBPDDeviceType.CABLE_EMUL)
                {
                    fconfig = new FwMsgCfg(true, true, SOP_TYPE.SOPP);
                    sop = SOP_TYPE.SOPP;
                }

                FwMsgCfg fVDM_config = new FwMsgCfg(true, true, sop);

                // The header is set to the Get_Manufacturer_Info message type; the other header
                // arguments are fixed for every DUT type.
                fVDM_config.UpdateHeader(MsgType.Get_Manufacturer_Info, 2, 1, true);
                // Payload word: 0x0002 only for a non-cable DUT with isChunked true, otherwise
                // 0x8002. Example: the first non-cable configuration has isChunked false, so it
                // sends 0x8002, and the cable emulator always sends 0x8002.
                uint DPCapability = 0x0002;
                if (ModuleHelper.DUTType == USBPDDeviceType.CABLE_EMUL)
                {
                    DPCapability = 0x8002;
                }
                else if (!isChunked)
                    DPCapability = 0x8002;
                // The message carries this single 32-bit word as its whole payload.
                fVDM_config.UpdatePayload(new List<uint>() { DPCapability });
                ptr_fmsgGrp.msgList.Add(fVDM_config);

                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


    }
}
