/*
 * Builds the VIF component model for one port from a captured list of PD messages and from
 * test-setup settings. The constructor creates a VIFInfoModelNew holding a single
 * VIFComponentModel and publishes it through ModuleHelper. Every later method writes
 * VIFElementType entries keyed by USB_PD_Module_C2_Enums into that component, or into the model's
 * non-component list. UpdateFWMsgIntoGetproductCapsObject is the main entry: it walks the messages
 * of one SOP type and hands capabilities, VDM and extended messages to dedicated parsers. It then
 * runs a fixed chain of passes over the whole list for swaps, EPR bits, SOP detection, discovery
 * and revision fields. UpdateGetCapFromUserInput and UpdateSVIDInfo fill other fields from
 * settings rather than from traffic, and all values pass through a small family of converters that
 * turn a PDOElement's DecValue, ParamValue and Desc into decoded and spec strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using USB_PDModule.USBPD_Rev2;
using TestCaseHelper;
using AppFrameWork;
using BeltaRex;
using NorveVo;

namespace USB_PDModule
    {
    /// <summary>
    /// Description : This class will help collecting PD Message from the USB Tester.
    ///               
    /// Desc: Creating the Vif XML file from the PDMessages that has been received from DUT or Tester
    /// </summary>
    internal class UpdateDeviceCapabilities
        {
        /// <summary>
        /// Tester communication settings handed to UpdateFWMsgIntoGetproductCapsObject on each
        /// call. ValidateSOP reads its stream service's CC line list, so ValidateSOP depends on the
        /// main entry having stored this first.
        /// </summary>
        PD_TesterCommCfg objComm;
        /// <summary>
        /// Tester controller taken from objComm each time the main entry runs.
        /// </summary>
        PD_Controller pdCtrl;
        /// <summary>
        /// Helper taken from objComm in the main entry. ValidateSOP uses it for every GoodCRC
        /// lookup, so it stays null until UpdateFWMsgIntoGetproductCapsObject has run. Calling
        /// ValidateSOP on its own before then throws a NullReferenceException, which its catch
        /// block logs, and none of its fields are written.
        /// </summary>
        Rev3Helper objHelperclass;

        /// <summary>
        /// Top-level model handed out through VifModelNew and registered with ModuleHelper by the
        /// constructor. Component fields reach it only through vifCompModel. AddNonVIFElement
        /// writes straight into its NonComponentVIFElements list.
        /// </summary>
        private VIFInfoModelNew vifInfoModel;
        /// <summary>
        /// Assigning a new model here does not change vifCompModel or the reference ModuleHelper
        /// holds. Component writes keep going to the component the constructor attached to the
        /// first model, while AddNonVIFElement starts writing to the new one.
        /// </summary>
        public VIFInfoModelNew VifModelNew
            {
            get { return vifInfoModel; }
            set { vifInfoModel = value; }
            }
        /// <summary>
        /// The single component that every AddStaticPortElements, AddSourcePdo, AddSinkPdo and
        /// AddSVID call in this class writes into. The constructor attaches it to
        /// vifInfoModel.VifComponents.
        /// </summary>
        private VIFComponentModel vifCompModel;

        /// <summary>
        /// Signature of the callback that supplies the SVID count used by
        /// UpdateProductCapSVIDFromFW.
        /// </summary>
        public delegate int SVIDInfoCnt();
        /// <summary>
        /// The owner must assign this before UpdateProductCapSVIDFromFW runs, because that method
        /// invokes it with no null check. A null delegate throws a NullReferenceException, which
        /// the method's catch logs, and then no SVID count fields are written.
        /// </summary>
        public SVIDInfoCnt GetSVIDInfoCnt;
        /// <summary>
        /// Port number passed to the constructor. It picks the ModuleHelper slot and is later
        /// written as Attempts_EUT_Port. The captive-cable field does not read it; that field goes
        /// by the static CommPORT.
        /// </summary>
        private int portIndex;

        /// <summary>
        /// Built from the shared config helper in the constructor. The source and sink parsers call
        /// its RemoveDummyPDOFromPDmessage before they index PDOs, so their loop indexes refer to
        /// the filtered list.
        /// </summary>
        public PDValidationHelper m_objValidationhelper = null;

        /// <summary>
        /// Creates the model and its one component and links them, then publishes the model so
        /// other code can read capabilities for this port while this object fills them in.
        /// </summary>
        public UpdateDeviceCapabilities(int iPortindex)
            {
            portIndex = iPortindex;
            vifInfoModel = new VIFInfoModelNew();
            vifCompModel = new VIFComponentModel();
            USBPDConfigHelper usbpdcfg = USBPD_Rev2.USBPDConfigHelper.GetPDConfigHelper;
            m_objValidationhelper = new USBPD_Rev2.PDValidationHelper(usbpdcfg);
            // Because the component is attached before any data arrives, every later write is
            // visible through the published model without a separate attach step.
            vifInfoModel.VifComponents.Add(vifCompModel);

            // Only an index of exactly 1 goes to the port-1 slot. Any other value, for example 0
            // or 2, overwrites GetDeviceCaps_P2.
            if (iPortindex == 1)
                ModuleHelper.GetDeviceCaps_P1 = vifInfoModel;
            else
                ModuleHelper.GetDeviceCaps_P2 = vifInfoModel;

            }

        /// <summary>
        /// Update Product Capabilities Details
        /// </summary>
        public Boolean UpdateFWMsgIntoGetproductCapsObject(PD_TesterCommCfg objCom, List<PDMessage> MsgList, SOP_TYPE devSopType)
            {
            // Set to true once a DUT source or sink capabilities message, plain or extended, is
            // seen on devSopType. It is returned even when a later step throws, because the catch
            // block falls through to the return.
            bool msgfound = false;
            try
                {
                // All three fields are cached here because ValidateSOP, called near the end of
                // this method, reads objComm.m_StrmSrv and objHelperclass rather than taking them
                // as arguments.
                objComm = objCom;
                pdCtrl = objComm.objTester;
                objHelperclass = objComm.objHelper;
                // Flags gathered during the scan and used only after it: discovery requested on
                // SOP, FR swap seen, and PR swap requested or accepted in each power role. They
                // feed UpdateAttempts_Discov_SOPIntoDeviceInfo and UpdatePDDualRoleFields.
                bool isrequestdiscovery = false;
                bool isFRSwapfound = false;
                bool isReqPRSwapAsSrc = false;
                bool isReqPRSwapAsSnk = false;
                bool isAccPRSwapAsSrc = false;
                bool isAccPRSwapAsSnk = false;
                //Find Header Msg RevSpecInfo value for Spec 
                List<int> revspec = new List<int>();
                // Four zero slots indexed by spec-revision number. UpdateProductCapHeaderFromFW
                // counts the positive slots to build its revision text.
                revspec.Add(0);
                revspec.Add(0);
                revspec.Add(0);
                revspec.Add(0);
                // Hold the plain Source_Capabilities or Sink_Capabilities list that arrives after
                // an extended variant has been seen; such a list is kept here instead of being
                // parsed.
                List<PDOData> AMsg = new List<PDOData>();
                List<PDOData> BMsg = new List<PDOData>();
                // Once set by an extended source or sink message, each flag stays true for the
                // rest of the scan and changes how later plain capabilities messages of that kind
                // are handled.
                bool isAMsgFound = false;
                bool isBMsgFound = false;

                // Messages are handled in list order, so when several capabilities messages of one
                // kind are parsed, the last one writes its fields last.
                for (int k = 0; k < MsgList.Count; k++)
                    {
                    // Messages on any other SOP type are skipped entirely, whether the DUT or the
                    // tester sent them.
                    if (MsgList[k].sopType == devSopType)
                        {
                        // DUT-sent messages carry the capabilities, VDM replies, swap requests and
                        // extended data parsed below.
                        if (MsgList[k].IsTesterMsg == false)
                            {
                            // The header is decoded into elements. The TryGet results are not
                            // checked, so later code uses whatever each out argument receives.
                            PDOData pdodata = UsbPDHelper.GetHeaderDetails(MsgList[k].Header, MsgList[k].sopType, MsgList[k].msgType);
                            PDOElement ePort = new PDOElement();
                            PDOElement eMType = new PDOElement();
                            PDOElement eRevision = new PDOElement();
                            UsbPDHelper.TryGetHeaderMsgElement(pdodata, PDOEnum.Port_Data_Role, out ePort);
                            UsbPDHelper.TryGetHeaderMsgElement(pdodata, PDOEnum.Message_Type, out eMType);
                            UsbPDHelper.TryGetHeaderMsgElement(pdodata, PDOEnum.Specification_Revision, out eRevision);
                            PDOElement pMsgSec = pdodata.GetPDOElement(PDOEnum.MsgTypeSec, "");
                            // The message type is resolved from the header type, the data-object
                            // count, the revision and the secondary-type element together, rather
                            // than from the message's own msgType field.
                            MsgType msTypeSec = UsbPDHelper.GetPD_MsgType(eMType.ParamValue, (uint)MsgList[k].iDataObjCnt, eRevision.ParamValue, pMsgSec.ParamValue);
                            //Get Header RisvSpecInfo value for Spec  for Revision 2 digit hex to int.
                            int ispec = (int)eRevision.ParamValue;
                            // Only revision values 1 through 3 are candidates for revspec, and
                            // only while it holds fewer than three entries.
                            if (ispec > 0 && ispec <= 3)
                                {
                                if (revspec.Count < 3)
                                    revspec.Add(ispec);
                                }
                            // Capabilities, Request and VDM messages go to payload parsers;
                            // FR_Swap and PR_Swap only set flags; Ext_Control, Status and
                            // Source_Info go to the extended-message parser. All other types are
                            // ignored.
                            switch (msTypeSec)
                                {
                                case MsgType.Source_Capabilities:
                                case MsgType.Request:
                                case MsgType.VDM:
                                case MsgType.Sink_Capabilities:
                                case MsgType.Source_CapabilitiesExt:
                                case MsgType.Sink_CapabilitiesExt:
                                    // All six capability-like types share this payload list, and
                                    // the nested checks below choose the parser.
                                    List<PDOData> pdoList = MsgList[k].PdoList;

                                    // A Request payload feeds only the minimum and maximum
                                    // operating temperature fields.
                                    if (msTypeSec == MsgType.Request)
                                        {
                                        UpdateProductCapRequestFromFW(pdoList);
                                        }
                                    else
                                        if (msTypeSec == MsgType.Source_Capabilities || msTypeSec == MsgType.Source_CapabilitiesExt)
                                        {
                                        msgfound = true;
                                        // An extended source message loses its first PDOData entry
                                        // before parsing, so the parser sees only the entries
                                        // after it.
                                        if (msTypeSec == MsgType.Source_CapabilitiesExt)
                                            {
                                            isAMsgFound = true;
                                            pdoList.RemoveAt(0);
                                            }

                                        // Before any extended source message, plain
                                        // Source_Capabilities lists are parsed. After one, they
                                        // are set aside in AMsg and only extended lists are
                                        // parsed. For example, the order Src_Caps, Src_CapsExt,
                                        // Src_Caps parses the first two and stores the third in
                                        // AMsg.
                                        if (isAMsgFound)
                                            {
                                            if (msTypeSec == MsgType.Source_Capabilities)
                                                {
                                                AMsg = pdoList;
                                                }
                                            else
                                                {
                                                UpdateProductCapSrcInfoFromFW(pdoList);
                                                }
                                            }
                                        else
                                            {
                                            UpdateProductCapSrcInfoFromFW(pdoList);
                                            }

                                        // NoOfSourcePdos is written for every plain
                                        // Source_Capabilities, even one set aside in AMsg. The
                                        // count is pdoList.Count as it stands in this method after
                                        // the parser call; for example, four entries give
                                        // NoOfSourcePdos 4.
                                        if (msTypeSec == MsgType.Source_Capabilities)
                                            {
                                            int iNoOfPdos = pdoList.Count;
                                            PDOElement ele_NoofSourcePdosElement = new PDOElement();
                                            ele_NoofSourcePdosElement.DecValue = iNoOfPdos;
                                            ele_NoofSourcePdosElement.ParamValue = (uint)iNoOfPdos;
                                            //Update No of source PDOs
                                            AddVIFElementTypeToCompModel_int(ele_NoofSourcePdosElement, USB_PD_Module_C2_Enums.NoOfSourcePdos);
                                            }
                                        }
                                    else
                                        if (msTypeSec == MsgType.Sink_Capabilities || msTypeSec == MsgType.Sink_CapabilitiesExt)
                                        {
                                        // Sink messages follow the same pattern as source
                                        // messages, except that an extended sink list keeps its
                                        // first entry before it is parsed.
                                        msgfound = true;
                                        if (msTypeSec == MsgType.Sink_CapabilitiesExt)
                                            {
                                            isBMsgFound = true;
                                            }
                                        // After an extended sink message has been seen, plain
                                        // Sink_Capabilities lists go to BMsg instead of the sink
                                        // parser. Extended ones are still parsed.
                                        if (isBMsgFound)
                                            {
                                            if (msTypeSec == MsgType.Sink_Capabilities)
                                                {
                                                BMsg = pdoList;
                                                }
                                            else
                                                {
                                                UpdateProductCapSnkInfoFromFW(pdoList);
                                                }
                                            }
                                        else
                                            {
                                            UpdateProductCapSnkInfoFromFW(pdoList);
                                            }
                                        }
                                    else
                                        if (msTypeSec == MsgType.VDM)
                                        {
                                        // A VDM is used only when both the command and the
                                        // command-type elements are found in its payload.
                                        // Otherwise it is ignored.
                                        int iCmd = 0;
                                        int iCmdType = 0;
                                        PDOElement EleCmd = new PDOElement();
                                        PDOElement EleCmdType = new PDOElement();
                                        if (UsbPDHelper.TryGetPayloadMsgElement(pdoList, PDOEnum.VDM_CMD, out EleCmd))
                                            {
                                            if (UsbPDHelper.TryGetPayloadMsgElement(pdoList,
                                            PDOEnum.VDM_CMD_TYPE, out EleCmdType))
                                                {
                                                iCmd = (int)EleCmd.ParamValue;
                                                iCmdType = (int)EleCmdType.ParamValue;

                                                // Command 1 with type 1 goes to the identity-style
                                                // parser, and command 2 with type 1 goes to the SVID
                                                // parser. Other pairs write nothing here.
                                                if (iCmd == 1 && iCmdType == 1)
                                                    {
                                                    UpdateProductCapVdmFromFW(pdoList);
                                                    }
                                                if (iCmd == 2 && iCmdType == 1)
                                                    {
                                                    UpdateProductCapSVIDFromFW(pdoList);
                                                    }

                                                // Command 1 with type 0 from the DUT counts as a
                                                // discovery request only on SOP. With devSopType
                                                // SOP_PRIME the same message leaves the flag false,
                                                // so Attempts_Discov_SOP is written as NO.
                                                if (iCmd == 1 && iCmdType == 0 && devSopType == SOP_TYPE.SOP)
                                                    {
                                                    isrequestdiscovery = true;
                                                    }
                                                }
                                            }
                                        }
                                    break;

                                // Any FR_Swap from the DUT marks FR swap support, which
                                // UpdatePDDualRoleFields stores under the DRP field.
                                case MsgType.FR_Swap:
                                    isFRSwapfound = true;
                                    break;
                                case MsgType.PR_Swap:
                                    // The DUT's power role when it sent PR_Swap decides which
                                    // "requests swap" flag is set. A role other than SRC or SNK
                                    // sets neither.
                                    if (MsgList[k].msgPwrRole == Port_Power_Role.SRC)
                                        {
                                        isReqPRSwapAsSrc = true;
                                        }
                                    else
                                        {
                                        if (MsgList[k].msgPwrRole == Port_Power_Role.SNK)
                                            {
                                            isReqPRSwapAsSnk = true;
                                            }
                                        }
                                    break;
                                // These three types are parsed by
                                // UpdateProductCapExtendedMessages, which writes the command
                                // status, version and Status payload fields.
                                case MsgType.Ext_Control:
                                case MsgType.Status:
                                case MsgType.Source_Info:
                                    UpdateProductCapExtendedMessages(MsgList[k]);
                                    break;
                                default:
                                    break;
                                }
                            }
                        else if (MsgList[k].IsTesterMsg == true)
                            {
                            PDOData pdodata = UsbPDHelper.GetHeaderDetails(MsgList[k].Header, MsgList[k].sopType, MsgList[k].msgType);
                            PDOElement ePort = new PDOElement();
                            PDOElement eMType = new PDOElement();
                            PDOElement eRevision = new PDOElement();
                            UsbPDHelper.TryGetHeaderMsgElement(pdodata, PDOEnum.Port_Data_Role, out ePort);
                            UsbPDHelper.TryGetHeaderMsgElement(pdodata, PDOEnum.Message_Type, out eMType);
                            UsbPDHelper.TryGetHeaderMsgElement(pdodata, PDOEnum.Specification_Revision, out eRevision);
                            PDOElement pMsgSec = pdodata.GetPDOElement(PDOEnum.MsgTypeSec, "");
                            MsgType msTypeSec = UsbPDHelper.GetPD_MsgType(eMType.ParamValue, (uint)MsgList[k].iDataObjCnt, eRevision.ParamValue, pMsgSec.ParamValue);

                            // For Get_Status and Get_Source_Info requests from the tester, the
                            // reply is looked for two entries later, with the entry in between
                            // taken as GoodCRC.
                            if (msTypeSec == MsgType.Get_Status || msTypeSec == MsgType.Get_Source_Info)
                                {
                                if (msTypeSec == MsgType.Get_Status)
                                    {
                                    // The reply is assumed to sit two entries after the request,
                                    // with the entry between taken as its GoodCRC. If the request
                                    // is among the last two messages, no Status reply is taken to
                                    // be present.
                                    MsgType gspReply = MsgList.Count > k + 2 ? MsgList[k + 2].msgType : msTypeSec;

                                    // These are the values for the no-reply case: InvalidContent
                                    // NO, with content length and flags both zero.
                                    PDOElement invalidMsg = new PDOElement();
                                    invalidMsg.Desc = "NO";
                                    invalidMsg.ParamValue = 0;
                                    invalidMsg.DecValue = 0;

                                    PDOElement contentOctMsg = new PDOElement();
                                    contentOctMsg.ParamValue = 0;
                                    contentOctMsg.DecValue = 0;
                                    contentOctMsg.Desc = "0";

                                    PDOElement flagByteMsg = new PDOElement();
                                    flagByteMsg.ParamValue = 0;
                                    flagByteMsg.DecValue = 0;
                                    flagByteMsg.Desc = "0";
                                    // When the entry two places later is not Status, all three
                                    // fields are written as NO or zero. This includes the case
                                    // where the request is among the last two messages and
                                    // gspReply falls back to Get_Status.
                                    if (gspReply != MsgType.Status)
                                        {
                                        AddVIFElementTypeToCompModel_Status(invalidMsg, USB_PD_Module_C2_Enums.InvalidContent);
                                        AddVIFElementTypeToCompModel_int(contentOctMsg, USB_PD_Module_C2_Enums.ContentOctetsLength);
                                        AddVIFElementTypeToCompModel_int(flagByteMsg, USB_PD_Module_C2_Enums.FlagsByte);
                                        }
                                    else
                                        {
                                        // When the reply is found, only InvalidContent is set to
                                        // YES here. ContentOctetsLength and FlagsByte come from
                                        // the Status message's own pass through
                                        // UpdateProductCapExtendedMessages in the DUT branch, when
                                        // that Status is on the same SOP.
                                        invalidMsg.Desc = "YES";
                                        invalidMsg.ParamValue = 1;
                                        invalidMsg.DecValue = 1;
                                        AddVIFElementTypeToCompModel_Status(invalidMsg, USB_PD_Module_C2_Enums.InvalidContent);
                                        UpdateProductCapExtendedMessages(MsgList[k]);
                                        }
                                    }
                                }

                            // Same two-ahead check for Get_Source_Info. A Source_Info reply sets
                            // InvalidContent_GSI to YES, and anything else sets it to NO.
                            if (msTypeSec == MsgType.Get_Source_Info) // For DUT - Port OR CBL
                                {
                                PDOElement invalidMsg = new PDOElement();
                                if (MsgList[k + 2].msgType != MsgType.Source_Info)
                                    {
                                    invalidMsg.Desc = "NO";
                                    invalidMsg.ParamValue = 0;
                                    invalidMsg.DecValue = 0;
                                    AddVIFElementTypeToCompModel_Status(invalidMsg, USB_PD_Module_C2_Enums.InvalidContent_GSI);
                                    }
                                else
                                    if (MsgList[k + 2].msgType == MsgType.Source_Info)
                                    {
                                    invalidMsg.Desc = "YES";
                                    invalidMsg.ParamValue = 1;
                                    invalidMsg.DecValue = 1;
                                    AddVIFElementTypeToCompModel_Status(invalidMsg, USB_PD_Module_C2_Enums.InvalidContent_GSI);
                                    UpdateProductCapExtendedMessages(MsgList[k]);
                                    }
                                }

                            // For a tester-initiated PR_Swap, the Accept is searched for from
                            // position k in the list. Acceptance is credited to the DUT's opposite
                            // role: a tester acting as SRC means the DUT accepted as sink.
                            if (msTypeSec == MsgType.PR_Swap)
                                {
                                //Dual Role Port Discovery
                                ValidateMsgSeq reqprswap = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.CTRL_Msg);
                                PDMessage prResponse = objComm.objHelper.GetPDMsgFromList(MsgList, reqprswap, k, false);

                                // A missing reply or any reply other than Accept leaves both
                                // "accepts" flags false.
                                if (prResponse != null && prResponse.msgType == MsgType.Accept)
                                    {
                                    //Request for PRSwap from Tester
                                    if (MsgList[k].msgPwrRole == Port_Power_Role.SRC)
                                        {
                                        isAccPRSwapAsSnk = true;
                                        }
                                    else if (MsgList[k].msgPwrRole == Port_Power_Role.SNK)
                                        {
                                        isAccPRSwapAsSrc = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                // The passes from here on read the full MsgList regardless of SOP type. The
                // data-role and VCONN passes write NO defaults before looking for swaps, so those
                // fields exist even when no swap was captured.
                UpdateDataRoleswap(MsgList);
                UpdateVCONNSwapFields(MsgList);

                //Get the non-matching string from the header
                UpdateProductCapHeaderFromFW(revspec);
                // EPR capability bits come from the first DUT Source_Capabilities and the first
                // DUT Request anywhere in the list.
                EPR_Supported_FieldCheck(MsgList);
                // SOP', SOP'' and debug-SOP detection reads the stream service's CC line list, not
                // MsgList. It relies on objComm and objHelperclass assigned at the top of this
                // method.
                ValidateSOP();
                // The discovery flag is true only if a DUT VDM with command 1 and type 0 appeared
                // on SOP and this scan ran on SOP.
                UpdateAttempts_Discov_SOPIntoDeviceInfo(isrequestdiscovery);
                // Dual-role fields are written only for dual-role device types. For other types
                // the gathered swap flags are dropped.
                UpdatePDDualRoleFields(isFRSwapfound, isAccPRSwapAsSrc, isReqPRSwapAsSrc, isAccPRSwapAsSnk, isReqPRSwapAsSnk);

                // Runs last because, when no Revision reply is found, it reads the SpecRevision
                // element already stored in the component model.
                Update_PD_Spec_Ver_Rev(MsgList);
                }
            catch (Exception ex)
                {
                // An exception anywhere above skips all remaining passes. The caller only sees
                // msgfound as it stood at that moment.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : UpdateFWMsgIntoProdCapObj() -> ", ex);
                }
            return msgfound;
            }

        /// <summary>
        /// Writes Attempts_Discov_SOP as YES or NO from the scan's discovery flag. A cable DUT gets
        /// no value for this field at all.
        /// </summary>
        private void UpdateAttempts_Discov_SOPIntoDeviceInfo(bool isFound)
            {
            try
                {
                // The status converter reads only DecValue and ParamValue, so the Desc set below
                // does not change the stored strings.
                if (ModuleHelper.DUTType != USBPDDeviceType.Cable)
                    {
                    PDOElement pdoElem = new PDOElement();

                    if (isFound)
                        {
                        pdoElem.DecValue = 1;
                        pdoElem.ParamValue = 1;
                        pdoElem.Desc = Status.YES.DeclaredName();
                        }
                    else
                        {
                        pdoElem.DecValue = 0;
                        pdoElem.ParamValue = 0;
                        pdoElem.Desc = Status.NO.DeclaredName();
                        }
                    AddVIFElementTypeToCompModel_Status(pdoElem, USB_PD_Module_C2_Enums.Attempts_Discov_SOP);
                    }
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.StackTrace);
                }
            }

        /// <summary>
        /// Writes the five dual-role fields only for DRP, Consumer_Provider and Provider_Consumer
        /// DUTs. The DRP field takes the FR swap flag, and each other field takes the matching PR
        /// swap flag.
        /// </summary>
        private void UpdatePDDualRoleFields(bool isFRSwapSupport, bool isAccPRSwapAsSrc, bool isReqPRSwapAsSrc, bool isAccPRSwapAsSnk, bool isReqPRSwapAsSnk)
            {
            if (ModuleHelper.DUTType == USBPDDeviceType.DRP
                || ModuleHelper.DUTType == USBPDDeviceType.Consumer_Provider
                || ModuleHelper.DUTType == USBPDDeviceType.Provider_Consumer)
                {
                SetPDDualRoleFieldsToVIFComponent(USB_PD_Module_C2_Enums.DRP, isFRSwapSupport);
                SetPDDualRoleFieldsToVIFComponent(USB_PD_Module_C2_Enums.AcceptsPRSwap_AsSource, isAccPRSwapAsSrc);
                SetPDDualRoleFieldsToVIFComponent(USB_PD_Module_C2_Enums.AcceptsPRSwap_AsSink, isAccPRSwapAsSnk);
                SetPDDualRoleFieldsToVIFComponent(USB_PD_Module_C2_Enums.REQ_PRSwap_AsSink, isReqPRSwapAsSnk);
                SetPDDualRoleFieldsToVIFComponent(USB_PD_Module_C2_Enums.REQ_PRSwap_AsSource, isReqPRSwapAsSrc);
                }
            }

        /// <summary>
        /// Returns the text after the first colon of a device-type description. For example, "A:B"
        /// gives "B", "A:B:C" also gives "B", and text with no colon comes back unchanged.
        /// </summary>
        private string getStringFromDeviceTypeEnum(string currentDUTType)
            {
            try
                {
                // A null input makes Split throw. The catch block logs the error and returns the
                // null input unchanged.
                string[] DUTtype = currentDUTType.Split(':');

                if (DUTtype != null)
                    {
                    if (DUTtype.Length > 1)
                        {
                        return DUTtype[1];
                        }
                    else
                        {
                        return currentDUTType;
                        }
                    }
                else
                    {
                    return currentDUTType;
                    }

                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("getStringFromDeviceTypeEnum {0}", ex), DebLogIdentifier.Internal);
                return currentDUTType;
                }
            }

        /// <summary>
        /// Get the input details from the user - For Transmit Header
        /// i.Attempts - EUT Port
        /// ii.Number of Sink PDOS
        /// iii.Vendor-Specific Discovery
        /// iv.Port Type
        /// v.Product information – Vendor Name  
        /// v1.Product Type Name 
        /// v2.Highest Speed of the Port, 
        /// v3.USB 2/3 Speed,  
        /// v4.Available VBUS, 
        /// v5.ICL
        /// </summary>
        public void UpdateGetCapFromUserInput()
            {
            try
                {
                //Update EUTInformation
                PDOElement pdoCount = new PDOElement();

                // A cable DUT is written as 1 with the cable type's declared name. Any other DUT
                // is written as 0 with "Port Product". The same element is reused below for the
                // Captive field.
                if (ModuleHelper.DUTType == USBPDDeviceType.Cable)
                    {
                    pdoCount.DecValue = 1;
                    pdoCount.ParamValue = 1;
                    pdoCount.Desc = USBPDDeviceType.Cable.DeclaredName();
                    }
                else
                    {
                    pdoCount.DecValue = 0;
                    pdoCount.ParamValue = 0;
                    pdoCount.Desc = "Port Product";
                    }

                // The string path copies Desc into both the decoded and the spec value, so EUTType
                // carries only the text.
                AddStringVIFElementTypeToComponentModel(pdoCount, USB_PD_Module_C2_Enums.EUTType);

                // Captive goes to the non-component list, which stores Desc as the decoded value
                // and DecValue as the spec value.
                AddNonVIFElement(pdoCount, USB_PD_Module_C2_Enums.Captive);

                // PDR and CBL Product Information
                string sProdType = "Your Product Information";
                // Three non-component product fields get the same fixed placeholder text with zero
                // values.
                PDOElement eProdInfo = new PDOElement();
                eProdInfo.DecValue = 0;
                eProdInfo.ParamValue = 0;
                eProdInfo.Desc = sProdType;
                AddNonVIFElement(eProdInfo, USB_PD_Module_C2_Enums.ProductType);

                sProdType = "Your Product Information";
                PDOElement eProdTypeName = new PDOElement();
                eProdTypeName.DecValue = 0;
                eProdTypeName.ParamValue = 0;
                eProdTypeName.Desc = sProdType;
                AddNonVIFElement(eProdTypeName, USB_PD_Module_C2_Enums.Product_Type_Name);

                sProdType = "Your Product Information";
                PDOElement eProductInformation = new PDOElement();
                eProductInformation.DecValue = 0;
                eProductInformation.ParamValue = 0;
                eProductInformation.Desc = sProdType;
                AddNonVIFElement(eProductInformation, USB_PD_Module_C2_Enums.Product_Information);

                // Attempts_EUT_Port is not in the hex list of the int converter, so port 2, for
                // example, is stored as the decimal text "2".
                PDOElement ePortIndex = new PDOElement();
                ePortIndex.DecValue = portIndex;
                ePortIndex.ParamValue = (uint)portIndex;
                AddVIFElementTypeToCompModel_int(ePortIndex, USB_PD_Module_C2_Enums.Attempts_EUT_Port);

                // The connector type is fixed: value 2 with Type-C text, stored through the string
                // path as text only.
                string sConnectorType = "USB TYPE_C";
                PDOElement pdoConnType = new PDOElement();
                pdoConnType.DecValue = 2;
                pdoConnType.ParamValue = 2;
                pdoConnType.Desc = sConnectorType;
                AddStringVIFElementTypeToComponentModel(pdoConnType, USB_PD_Module_C2_Enums.ConnectorType);

                // The captive-cable field comes from the test-cable setting of the communication
                // port in use.
                UpdateCaptiveCableField();

                // EUT_TYPE stores the enum's numeric value as spec and the text after the colon in
                // its description as decoded. For example, a description "Kind:Name" gives "Name".
                PDOElement eUSBType = new PDOElement();
                eUSBType.DecValue = (double)ModuleHelper.DUTType;
                eUSBType.ParamValue = (uint)ModuleHelper.DUTType;
                eUSBType.Desc = getStringFromDeviceTypeEnum(EnumHelper.GetEnumDescription(ModuleHelper.DUTType));
                AddVIFElementTypeToCompModel_Enum(eUSBType, USB_PD_Module_C2_Enums.EUT_TYPE);

                //Update ProductType
                string sDutRole = String.Empty;
                PDOElement PDODutRole = new PDOElement();

                // Only Source, Sink and DRP get a role value: SRC 0, SNK 1, DRP 2. Any other
                // device type still adds a DutRole element, with the default values of a new
                // PDOElement.
                if (ModuleHelper.DUTType == USBPDDeviceType.Source)
                    {
                    sDutRole = "SRC";
                    PDODutRole.DecValue = 0;
                    PDODutRole.ParamValue = 0;
                    PDODutRole.Desc = sDutRole;
                    }
                else if (ModuleHelper.DUTType == USBPDDeviceType.Sink)
                    {
                    sDutRole = "SNK";
                    PDODutRole.DecValue = 1;
                    PDODutRole.ParamValue = 1;
                    PDODutRole.Desc = sDutRole;
                    }
                else if (ModuleHelper.DUTType == USBPDDeviceType.DRP)
                    {
                    sDutRole = "DRP";
                    PDODutRole.DecValue = 2;
                    PDODutRole.ParamValue = 2;
                    PDODutRole.Desc = sDutRole;
                    }
                AddStringVIFElementTypeToComponentModel(PDODutRole, USB_PD_Module_C2_Enums.DutRole);
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.StackTrace);
                }
            }

        /// <summary>
        /// Writes CaptiveCableAvailable as YES (1) when the cable set for the active port is
        /// CAPTIVE, otherwise NO (0).
        /// </summary>
        private void UpdateCaptiveCableField()
            {
            try
                {
                string displayCableStatus = "NO";
                PDOElement CablePresent = new PDOElement();
                // The port is taken from the static PD_Controller.CommPORT, not from portIndex.
                // Any value other than P1 reads the port-2 cable setting.
                if (PD_Controller.CommPORT == CommunicationPORT.P1)
                    {
                    if (ModuleHelper.TestCable_P1 == TestCable.CAPTIVE)
                        {
                        displayCableStatus = "YES";
                        CablePresent.DecValue = 1;
                        CablePresent.ParamValue = 1;
                        }
                    else
                        {
                        CablePresent.DecValue = 0;
                        CablePresent.ParamValue = 0;
                        }
                    }
                else
                    {
                    if (ModuleHelper.TestCable_P2 == TestCable.CAPTIVE)
                        {
                        displayCableStatus = "YES";
                        CablePresent.DecValue = 1;
                        CablePresent.ParamValue = 1;
                        }
                    else
                        {
                        CablePresent.DecValue = 0;
                        CablePresent.ParamValue = 0;
                        }
                    }
                CablePresent.Desc = displayCableStatus;
                AddVIFElementTypeToCompModel_Status(CablePresent, USB_PD_Module_C2_Enums.CaptiveCableAvailable);
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
                }
            }

        /// Based on the header information of the first Source_Capabilities message and
        /// the first Request message from the DUT - update the Extended bit fields
        private void EPR_Supported_FieldCheck(List<PDMessage> MsgList)
            {
            try
                {
                // Find returns the first match in list order, so only the earliest DUT
                // Source_Capabilities is examined. Its Ext bit is read from the header in
                // PdoList[0].
                PDMessage msg = MsgList.Find(x => x.msgType == MsgType.Source_Capabilities && x.IsTesterMsg == false);
                PDOElement eExtendedCap = new PDOElement() { Desc = Status.NO.DeclaredName(), DecValue = 0, ParamValue = 0 };
                // When a message is found, the out argument replaces the NO default. The stored
                // element is then whatever the header lookup returned, with its text and values
                // set to YES when its value is 1.
                if (msg != null)
                    {
                    UsbPDHelper.TryGetHeaderMsgElement(msg.PdoList[0], PDOEnum.Ext, out eExtendedCap);
                    if (eExtendedCap != null && eExtendedCap.ParamValue == 1)
                        {
                        eExtendedCap.Desc = Status.YES.DeclaredName();
                        eExtendedCap.DecValue = 1;
                        eExtendedCap.ParamValue = 1;
                        }
                    }
                AddVIFElementTypeToCompModel_Status(eExtendedCap, USB_PD_Module_C2_Enums.EPRCapOfDUT);

                // Same check on the first DUT Request. Its Ext bit is stored under EPRCapOfCable.
                PDMessage msg2 = MsgList.Find(x => x.msgType == MsgType.Request && x.IsTesterMsg == false);

                PDOElement eExtendedCap2 = new PDOElement() { Desc = Status.NO.DeclaredName(), DecValue = 0, ParamValue = 0 };
                if (msg2 != null)
                    {
                    UsbPDHelper.TryGetHeaderMsgElement(msg2.PdoList[0], PDOEnum.Ext, out eExtendedCap2);
                    if (eExtendedCap2 != null && eExtendedCap2.ParamValue == 1)
                        {
                        eExtendedCap2.Desc = Status.YES.DeclaredName();
                        eExtendedCap2.DecValue = 1;
                        eExtendedCap2.ParamValue = 1;
                        }
                    }
                AddVIFElementTypeToCompModel_Status(eExtendedCap2, USB_PD_Module_C2_Enums.EPRCapOfCable);
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
                }
            }

        /// <summary>
        /// Writes NO defaults for VCONN swap support by the port and by the cable, then follows the
        /// reply chain of each tester-sent VCONN_Swap. The swap whose outcome is checked last
        /// decides the final values.
        /// </summary>
        private void UpdateVCONNSwapFields(List<PDMessage> MsgList)
            {
            //default
            PDOElement ePortSwap = new PDOElement() { Desc = Status.NO.DeclaredName(), ParamValue = 0, DecValue = 0 };
            PDOElement eCableSwap = new PDOElement() { Desc = Status.NO.DeclaredName(), ParamValue = 0, DecValue = 0 };
            AddVIFElementTypeToCompModel_Status(ePortSwap, USB_PD_Module_C2_Enums.VCONNSwapByPortSourceSupport);
            AddVIFElementTypeToCompModel_Status(eCableSwap, USB_PD_Module_C2_Enums.VCONN_Swap_Supported_By_Cable);

            // A fresh local helper is used here instead of the field, so this pass works whether
            // or not the field has been assigned.
            Rev3Helper objHelperclass = new Rev3Helper();
            try
                {
                // Only swaps started by the tester are examined. A VCONN_Swap sent by the DUT sets
                // nothing.
                List<PDMessage> m_Ctrl_MsgList = MsgList.Where(msg => msg.msgType == MsgType.VCONN_Swap && msg.IsTesterMsg == true).ToList();
                foreach (var msg in m_Ctrl_MsgList)
                    {
                    if (msg.msgType == MsgType.VCONN_Swap)
                        {
                        ValidateMsgSeq valSeq = new ValidateMsgSeq(MsgType.VCONN_Swap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.CTRL_Msg);
                        int msgSeqNo;
                        // The search starts at the message after the request, using its
                        // ActualGlobalIndex, so the request itself is never taken as its own
                        // reply.
                        PDMessage grpResponse = objHelperclass.GetPDMsgResponseFromList(MsgList, msg.ActualGlobalIndex + 1, valSeq, out msgSeqNo, true, true);
                        if (grpResponse != null)
                            {
                            // After an Accept, the next message found decides the field. A
                            // Ps_Ready sent by the tester marks port source support, and a
                            // Ps_Ready sent by the DUT marks the cable field.
                            if (grpResponse.msgType == MsgType.Accept)
                                {
                                ValidateMsgSeq vs = new ValidateMsgSeq(MsgType.Accept, 0, SOP_TYPE.SOP, 0, MsgTypeSec.CTRL_Msg);
                                PDMessage nfsrResponse = objHelperclass.GetPDMsgResponseFromList(MsgList, grpResponse.ActualGlobalIndex + 1, vs, out msgSeqNo, true, true);
                                if (nfsrResponse != null)
                                    {
                                    // The converter copies values into new strings, so changing
                                    // and re-adding ePortSwap does not change entries added
                                    // earlier.
                                    if (nfsrResponse.msgType == MsgType.Ps_Ready && nfsrResponse.IsTesterMsg == true)
                                        {
                                        ePortSwap.Desc = Status.YES.DeclaredName();
                                        ePortSwap.ParamValue = 1;
                                        ePortSwap.DecValue = 1;
                                        AddVIFElementTypeToCompModel_Status(ePortSwap, USB_PD_Module_C2_Enums.VCONNSwapByPortSourceSupport);
                                        }
                                    else
                                        if (nfsrResponse.msgType == MsgType.Ps_Ready && nfsrResponse.IsTesterMsg == false)
                                        {
                                        eCableSwap.Desc = Status.YES.DeclaredName();
                                        eCableSwap.ParamValue = 1;
                                        eCableSwap.DecValue = 1;
                                        AddVIFElementTypeToCompModel_Status(eCableSwap, USB_PD_Module_C2_Enums.VCONN_Swap_Supported_By_Cable);
                                        }
                                    }
                                }
                            else
                                if (grpResponse.msgType == MsgType.Reject || grpResponse.msgType == MsgType.Not_Supported)
                                {
                                ePortSwap.Desc = Status.NO.DeclaredName();
                                ePortSwap.ParamValue = 0;
                                ePortSwap.DecValue = 0;
                                AddVIFElementTypeToCompModel_Status(ePortSwap, USB_PD_Module_C2_Enums.VCONNSwapByPortSourceSupport);

                                eCableSwap.Desc = Status.NO.DeclaredName();
                                eCableSwap.ParamValue = 0;
                                eCableSwap.DecValue = 0;
                                AddVIFElementTypeToCompModel_Status(eCableSwap, USB_PD_Module_C2_Enums.VCONN_Swap_Supported_By_Cable);
                                }
                            }
                        }
                    }
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
                }

            }

        /// <summary>
        /// Update ProductCapabilities from the Request message details
        /// </summary>
        public void UpdateProductCapRequestFromFW(List<PDOData> list)
            {
            // Each PDOData is wrapped in its own one-item list so that lookups read only that
            // object. Every object that has a temperature element adds it again.
            for (int i = 0; i < list.Count; i++)
                {
                List<PDOData> lst = new List<PDOData>();
                lst.Add(list[i]);
                PDOElement pMinTempOper = new PDOElement();
                PDOElement pMaxTempOper = new PDOElement();
                // Temperatures go through the status converter, so the decoded text comes from
                // GetVifModelSelectStatus on DecValue and the spec keeps the raw ParamValue.
                if (UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Min_Temp_Of_Operation, out pMinTempOper))
                    { AddVIFElementTypeToCompModel_Status(pMinTempOper, USB_PD_Module_C2_Enums.SourceCapExtnd_MinTemp); }

                if (UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Temp_Of_Operation, out pMaxTempOper))
                    { AddVIFElementTypeToCompModel_Status(pMaxTempOper, USB_PD_Module_C2_Enums.SourceCapExtnd_MaxTemp); }
                }
            }

        /// <summary>
        /// Get VIFElement Elements from PD Parser - Model : Input misc types
        /// </summary>
        private VIFElementType GetVIFElementType_Status(PDOElement pdoEle, USB_PD_Module_C2_Enums en)
            {
            // The decoded value is the declared name of the Status that GetVifModelSelectStatus
            // picks from DecValue, and the spec is ParamValue as text. Desc is not read, so a
            // caller's "YES" or "NO" text has no effect on this path.
            VIFElementType ele_Dat = new VIFElementType();
            ele_Dat.DecodedValue = GetVifModelSelectStatus((uint)pdoEle.DecValue).DeclaredName();
            ele_Dat.SpecValue = pdoEle.ParamValue.ToString();
            ele_Dat.Enum = en;
            return ele_Dat;
            }

        /// <summary>
        /// Scales DecValue by 1000 for every enum except MaxPower and MaxPowerDemand. For example,
        /// a voltage DecValue of 5 becomes "5000". The spec keeps ParamValue unscaled, and the unit
        /// is attached.
        /// </summary>
        private VIFElementType GetVIFElementType_Multiplier(PDOElement pdoEle, USB_PD_Module_C2_Enums en, MeasurementUnit unit)
            {
            VIFElementType ele_Dat = new VIFElementType();
            // The two power enums are excluded because their callers have already multiplied by
            // 1000 before calling.
            if (en != USB_PD_Module_C2_Enums.MaxPower && en != USB_PD_Module_C2_Enums.MaxPowerDemand)
                { ele_Dat.DecodedValue = (pdoEle.DecValue * 1000).ToString(); }
            else
                { ele_Dat.DecodedValue = pdoEle.DecValue.ToString(); }
            ele_Dat.SpecValue = pdoEle.ParamValue.ToString();
            ele_Dat.Enum = en;
            ele_Dat.Units = unit;
            return ele_Dat;
            }

        /// <summary>
        /// Copies DecValue and ParamValue as text with no scaling and no unit.
        /// </summary>
        private VIFElementType GetVIFElementType_complextype_Multiplier(PDOElement pdoEle, USB_PD_Module_C2_Enums en)
            {
            VIFElementType ele_Dat = new VIFElementType();
            ele_Dat.DecodedValue = pdoEle.DecValue.ToString();
            ele_Dat.SpecValue = pdoEle.ParamValue.ToString();
            ele_Dat.Enum = en;
            ele_Dat.Units = MeasurementUnit.none;
            return ele_Dat;
            }

        /// <summary>
        /// Enums in the listed set are written as hex text from GetHexValue, left-padded to four
        /// characters by LeftPaddingZero. For example, ParamValue 255 gives "00FF" if GetHexValue
        /// returns "FF". All other enums use DecValue as decimal text.
        /// </summary>
        private VIFElementType GetVIFElementClassType_Multiplier(PDOElement pdoEle, USB_PD_Module_C2_Enums en)
            {
            VIFElementType ele_Dat = new VIFElementType();
            // This list decides which int fields appear as hex; adding an enum here changes how
            // its decoded value is written.
            if (en == USB_PD_Module_C2_Enums.PD_Spec_Version || en == USB_PD_Module_C2_Enums.SVDM_Ver
                || en == USB_PD_Module_C2_Enums.UsbVid || en == USB_PD_Module_C2_Enums.FlagsByte
                || en == USB_PD_Module_C2_Enums.ContentOctetsLength || en == USB_PD_Module_C2_Enums.DirectSVIDTest_DFPUFP_Port_DFP_UFP_SVID
                || en == USB_PD_Module_C2_Enums.eMaxVconn || en == USB_PD_Module_C2_Enums.eXID
                || en == USB_PD_Module_C2_Enums.Spec_Rev_Version || en == USB_PD_Module_C2_Enums.SVDM_SVIDversion
                || en == USB_PD_Module_C2_Enums.USB_VIDinSVID || en == USB_PD_Module_C2_Enums.Attempts_USB_SVID)
                {
                string HexVal = UsbPDHelper.GetHexValue(pdoEle.ParamValue);
                ele_Dat.DecodedValue = UsbPDHelper.LeftPaddingZero(HexVal, 4);
                }
            else
                { ele_Dat.DecodedValue = pdoEle.DecValue.ToString(); }
            ele_Dat.SpecValue = pdoEle.ParamValue.ToString();
            ele_Dat.Enum = en;
            ele_Dat.Units = MeasurementUnit.none;
            return ele_Dat;
            }

        /// <summary>
        /// The decoded value is Desc and the spec is DecValue, so enum-style elements show their
        /// text rather than a YES or NO mapping.
        /// </summary>
        private VIFElementType GetVIFElementType_Enum(PDOElement pdoEle, USB_PD_Module_C2_Enums en, Enum enu = null)
            {
            VIFElementType ele_Dat = new VIFElementType();
            ele_Dat.DecodedValue = pdoEle.Desc;
            ele_Dat.SpecValue = pdoEle.DecValue.ToString();
            ele_Dat.Enum = en;
            return ele_Dat;
            }

        /// <summary>
        /// Status-style component field: YES, NO or ERROR from DecValue, spec from ParamValue.
        /// </summary>
        public void AddVIFElementTypeToCompModel_Status(PDOElement pdoEle, USB_PD_Module_C2_Enums en)
            {
            VIFElementType ele_Dat = GetVIFElementType_Status(pdoEle, en);
            vifCompModel.AddStaticPortElements(ele_Dat);
            }

        /// <summary>
        /// Add Vif element type to Complex type- Overload - Input Type : Misc complex type
        /// </summary>
        public void AddVIFElementTypeToComplex_Status(VIFComplexType complexTy, PDOElement pdoEle, USB_PD_Module_C2_Enums en)
            {
            // Same status conversion as the component version, but the element is added to the
            // given complex type, such as a per-SVID or per-mode group.
            VIFElementType ele_Dat = GetVIFElementType_Status(pdoEle, en);
            complexTy.AddVifElement(ele_Dat);
            }

        /// <summary>
        /// Nests one complex type inside another, for example a mode list inside an SVID entry.
        /// </summary>
        public void AddVIFComplexTypeToComplexType(VIFComplexType complexTyToBeAdded, VIFComplexType complexTyTo)
            {
            complexTyTo.AddVifComplexElement(complexTyToBeAdded);
            }

        /// <summary>
        /// A null element is ignored, so no field is written for it.
        /// </summary>
        public void AddStringVIFElementTypeToComponentModel(PDOElement pdoEle, USB_PD_Module_C2_Enums usbPdEnum)
            {
            if (pdoEle != null)
                {
                VIFElementType ele_Dat = new VIFElementType();
                ele_Dat.Enum = usbPdEnum;
                ele_Dat.DecodedValue = pdoEle.Desc;
                ele_Dat.SpecValue = pdoEle.Desc;
                ele_Dat.Units = MeasurementUnit.none;
                vifCompModel.AddStaticPortElements(ele_Dat);
                }
            }

        /// <summary>
        /// Enum-style component field: Desc as decoded, DecValue as spec.
        /// </summary>
        public void AddVIFElementTypeToCompModel_Enum(PDOElement pdoEle, USB_PD_Module_C2_Enums en)
            {
            VIFElementType ele_Dat = GetVIFElementType_Enum(pdoEle, en);
            vifCompModel.AddStaticPortElements(ele_Dat);
            }

        /// <summary>
        /// Add Vif element type to VIF complex type - Overload - Input Type : Numeric
        /// </summary>
        public void AddVIFElementTypeToVIFEnum_Complex_Type(VIFComplexType complexTy, PDOElement ele, USB_PD_Module_C2_Enums en, Enum enu = null)
            {
            // The new element created first is replaced by the converter's result before it is
            // added.
            VIFElementType ele_Dat = new VIFElementType();

            ele_Dat = GetVIFElementType_Enum(ele, en, enu);
            complexTy.AddVifElement(ele_Dat);
            }

        /// <summary>
        /// Add Vif element type to VIF complex type - Overload - Input Type : Voltage
        /// </summary>
        public void AddVIFElementType_voltageTo_VIFComplex_Type(VIFComplexType complexTy,
                                                           PDOElement ele,
                                                           USB_PD_Module_C2_Enums en, MeasurementUnit un)
            {
            VIFElementType ele_Dat = new VIFElementType();

            ele_Dat = GetVIFElementType_Multiplier(ele, en, un);
            complexTy.AddVifElement(ele_Dat);
            }

        /// <summary>
        /// Voltage, current and power component fields go through the ×1000 converter, except for
        /// the two power enums.
        /// </summary>
        public void AddVIFElementType_voltageTo_ComponentModel(PDOElement ele,
                                                          USB_PD_Module_C2_Enums en, MeasurementUnit un)
            {
            VIFElementType ele_Dat = new VIFElementType();

            ele_Dat = GetVIFElementType_Multiplier(ele, en, un);
            vifCompModel.AddStaticPortElements(ele_Dat);
            }

        /// <summary>
        /// Int-style component field: four-digit hex for the listed enums, decimal DecValue for all
        /// others.
        /// </summary>
        public void AddVIFElementTypeToCompModel_int(PDOElement ele, USB_PD_Module_C2_Enums en)
            {
            VIFElementType ele_Dat = GetVIFElementClassType_Multiplier(ele, en);
            vifCompModel.AddStaticPortElements(ele_Dat);
            }

        /// <summary>
        /// Same int conversion, added to a complex type instead of the component.
        /// </summary>
        public void AddVIFElementTypeToComplex_int(VIFComplexType complexTy, PDOElement ele, USB_PD_Module_C2_Enums en)
            {
            VIFElementType ele_Dat = GetVIFElementClassType_Multiplier(ele, en);
            complexTy.AddVifElement(ele_Dat);
            }

        /// <summary>
        /// The key is the index the parser passes in, so skipped PDOs leave gaps. For example, keys
        /// 0 and 2 when the middle object is not a recognised supply.
        /// </summary>
        public void AddSrcPDOsToComponentModel(int key, VIFComplexType elePdo)
            {
            vifCompModel.AddSourcePdo(key, elePdo);
            }

        /// <summary>
        /// Sink PDOs are keyed the same way as source PDOs, by loop index.
        /// </summary>
        public void AddSnkPDOsToComponentModel(int key, VIFComplexType elePdo)
            {
            vifCompModel.AddSinkPdo(key, elePdo);
            }

        /// <summary>
        /// SVID entries are keyed by their index in the SVID settings list.
        /// </summary>
        public void AddsopSVIDsToComponentModel(int key, VIFComplexType elePdo)
            {
            vifCompModel.AddSVID(key, elePdo);
            }


        /// <summary>
        /// Parses one source capabilities list into per-PDO complex types and then derives
        /// MaxPower. Each recognised PDO is added under its index in the filtered list, and the two
        /// GETPC fields are reset to 0 each time this runs.
        /// </summary>
        public void UpdateProductCapSrcInfoFromFW(List<PDOData> list)
            {
            //Source Capabilities
            try
                {
                int PDOCounter = 1;
                VIFComplexType sourcePDO = null;
                bool first_pdo = true;
                // Running maximum of per-PDO power in the parser's base units. It is multiplied by
                // 1000 only once, after the loop.
                double sPDO_MaxPower = 0;
                int pdoCount = 0;
                // Dummy PDOs are removed before indexing, so i and the stored keys refer to the
                // filtered list.
                list = m_objValidationhelper.RemoveDummyPDOFromPDmessage(list);
                for (int i = 0; i < list.Count; i++)
                    {
                    SOURCE_PDO PDO = new SOURCE_PDO();
                    sourcePDO = new VIFComplexType();
                    List<PDOData> lst = new List<PDOData>();
                    lst.Add(list[i]);

                    PDOElement supplyType = new PDOElement();
                    // The supply type is read from this PDO alone. A PdoType of Common means no
                    // supply type was recognised, and the PDO is only logged.
                    UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Supply_Type, out supplyType);

                    if (supplyType.PdoType != PDOEnum.Common)
                        {
                        PDO.PDO_Index = i + 1;

                        // Fixed, battery, variable and APDO supplies each store their own voltage,
                        // current or power elements. All four label the supply type with the same
                        // pSupplyType_Fixed enum.
                        if (supplyType.ParamValue == (int)PowerSupplyType.Fixed_Supply)
                            {
                            AddVIFElementTypeToVIFEnum_Complex_Type(sourcePDO, supplyType, USB_PD_Module_C2_Enums.pSupplyType_Fixed, null);

                            PDOElement pPeakCurrent = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Peak_Current, out pPeakCurrent);
                            PeakCurrentCapability ipeakCurrentCapability = PeakCurrentCapability.preset_1;
                            // Peak current goes through the enum converter, so its Desc text
                            // becomes the decoded value.
                            AddVIFElementTypeToVIFEnum_Complex_Type(sourcePDO, pPeakCurrent, USB_PD_Module_C2_Enums.pMisc_Flags_PeakCurrent, ipeakCurrentCapability);

                            PDOElement pVoltage = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Voltage, out pVoltage);
                            // Voltage and current are scaled ×1000 by the converter and tagged
                            // millivolts or milliamps. For example, a DecValue of 5 is stored as
                            // "5000".
                            AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, pVoltage, USB_PD_Module_C2_Enums.pFixed_Supply_VoltageinV, MeasurementUnit.millivolts);

                            PDOElement pLimitedMaxCurr = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Current, out pLimitedMaxCurr);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, pLimitedMaxCurr,
                                USB_PD_Module_C2_Enums.pFixed_Supply_MaxCurrentinmA, MeasurementUnit.mamperUnit);
                            // Power is current times voltage, passed through GetMaxPDO and kept if
                            // larger than the running value. For example, 3 and 20 give 60, and if
                            // GetMaxPDO leaves it at 60, MaxPower ends as 60000.
                            double sPDO_PowerVal = pLimitedMaxCurr.DecValue * pVoltage.DecValue;
                            sPDO_PowerVal = ModuleHelper.GetMaxPDO(sPDO_PowerVal);
                            sPDO_MaxPower = Math.Max(sPDO_MaxPower, sPDO_PowerVal);
                            // Only the first fixed PDO in the list reports dual-role, unchunked
                            // and USB suspend flags.
                            if (first_pdo)
                                {
                                first_pdo = false;
                                PDOElement pDualRole = new PDOElement();
                                PDOElement pUnchunck = new PDOElement();
                                PDOElement pData = new PDOElement();
                                if (UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Dual_Role_Power, out pDualRole))
                                    {
                                    // The dual-role value is inverted before storing: 1 becomes 0
                                    // (NO) and 0 becomes 1 (YES). Any other value is stored
                                    // unchanged.
                                    if (pDualRole.DecValue == 1) pDualRole.DecValue = 0;
                                    else if (pDualRole.DecValue == 0) pDualRole.DecValue = 1;
                                    AddVIFElementTypeToCompModel_Status(pDualRole, USB_PD_Module_C2_Enums.SRCPDO_1_DualRolePower);
                                    }
                                if (UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Unchunked_Messages_Supported, out pUnchunck))
                                    { AddVIFElementTypeToCompModel_Status(pUnchunck, USB_PD_Module_C2_Enums.Unchunked_Extended_Messages_Supported); }
                                if (UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.USBSuspendSupport, out pData))
                                    { AddVIFElementTypeToCompModel_Status(pData, USB_PD_Module_C2_Enums.USB_Suspend_Supported); }
                                }
                            }
                        else if (supplyType.ParamValue == (int)PowerSupplyType.Battery)
                            {
                            // Battery PDOs store the element read with Max_Current under the
                            // battery power field. Its DecValue enters the running maximum
                            // directly, without GetMaxPDO.
                            AddVIFElementTypeToVIFEnum_Complex_Type(sourcePDO, supplyType, USB_PD_Module_C2_Enums.pSupplyType_Fixed, null);

                            PDOElement eMinvoltage = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Min_Voltage, out eMinvoltage);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMinvoltage,
                                USB_PD_Module_C2_Enums.pVariable_Supply_Min_VoltageinmV, MeasurementUnit.millivolts);

                            PDOElement eMaxvoltage = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Voltage, out eMaxvoltage);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMaxvoltage,
                                USB_PD_Module_C2_Enums.pVariable_Supply_Max_VoltageinmV, MeasurementUnit.millivolts);

                            PDOElement eMaxpower = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Current, out eMaxpower);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMaxpower,
                                USB_PD_Module_C2_Enums.pBattery_MaximumAllowablePowerinW, MeasurementUnit.Milliwatts);
                            sPDO_MaxPower = Math.Max(sPDO_MaxPower, eMaxpower.DecValue);
                            }
                        else if (supplyType.ParamValue == (int)PowerSupplyType.Variable_Supply)
                            {
                            // For a variable supply, power is maximum current times minimum
                            // voltage, passed through GetMaxPDO.
                            AddVIFElementTypeToVIFEnum_Complex_Type(sourcePDO, supplyType, USB_PD_Module_C2_Enums.pSupplyType_Fixed, null);
                            PDOElement eMinvoltage = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Min_Voltage, out eMinvoltage);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMinvoltage,
                                USB_PD_Module_C2_Enums.pVariable_Supply_Min_VoltageinmV, MeasurementUnit.millivolts);

                            PDOElement eMaxvoltage = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Voltage, out eMaxvoltage);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMaxvoltage,
                                USB_PD_Module_C2_Enums.pVariable_Supply_Max_VoltageinmV, MeasurementUnit.millivolts);

                            PDOElement eMaxCurr = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Current, out eMaxCurr);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMaxCurr,
                                USB_PD_Module_C2_Enums.pFixed_Supply_MaxCurrentinmA, MeasurementUnit.mamperUnit);
                            double sPDO_Power = eMaxCurr.DecValue * eMinvoltage.DecValue;
                            sPDO_Power = ModuleHelper.GetMaxPDO(sPDO_Power);
                            sPDO_MaxPower = Math.Max(sPDO_MaxPower, sPDO_Power);
                            }
                        else if (supplyType.ParamValue == (int)PowerSupplyType.PPS_APDO)
                            {
                            // Bits 28 and 29 of the raw PDO select the APDO layout. For example,
                            // raw 0xD0000000 shifted right 28 gives 0xD, and masking with 3 gives
                            // 1.
                            uint pps_ppps = ((list[i].PdoRawData >> 28) & 0x3);

                            AddVIFElementTypeToVIFEnum_Complex_Type(sourcePDO, supplyType, USB_PD_Module_C2_Enums.pSupplyType_Fixed, null);
                            PDOElement eAPDOtype = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.APDO_Type, out eAPDOtype);

                            AddVIFElementTypeToVIFEnum_Complex_Type(sourcePDO, eAPDOtype, USB_PD_Module_C2_Enums.APDO_Type, null);

                            if (pps_ppps == 1)
                                {
                                PDOElement eMinvoltage = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Min_Voltage, out eMinvoltage);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMinvoltage,
                                    USB_PD_Module_C2_Enums.pVariable_Supply_Min_VoltageinmV, MeasurementUnit.millivolts);

                                PDOElement eMaxvoltage = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Voltage, out eMaxvoltage);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMaxvoltage,
                                    USB_PD_Module_C2_Enums.pVariable_Supply_Max_VoltageinmV, MeasurementUnit.millivolts);

                                PDOElement ePdp = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.PDP, out ePdp);
                                // In this layout the PDP replaces the running maximum instead of
                                // being compared with it, so a larger value from an earlier PDO is
                                // dropped. Later PDOs can still raise it.
                                sPDO_MaxPower = ePdp.DecValue;
                                // PDP is divided by 1000 and then multiplied back by the
                                // converter. For example, 140 becomes 0.14 and is stored as "140",
                                // while sPDO_MaxPower keeps 140.
                                ePdp.DecValue = ePdp.DecValue / 1000;
                                AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, ePdp,
                                    USB_PD_Module_C2_Enums.EPR_AVS_PDP, MeasurementUnit.none);
                                }
                            else if (pps_ppps == 2)
                                {
                                // Layout 2 stores peak current and the 15V and 20V maximum
                                // currents, and adds nothing to the power maximum.
                                PDOElement ePeakCurrent;
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Peak_Current, out ePeakCurrent);
                                AddVIFElementTypeToVIFEnum_Complex_Type(sourcePDO, ePeakCurrent, USB_PD_Module_C2_Enums.pMisc_Flags_PeakCurrent, null);

                                PDOElement eMaxCurr15V = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Current_15V, out eMaxCurr15V);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMaxCurr15V,
                                    USB_PD_Module_C2_Enums.SPR_AVS_MaxCurrent_15V, MeasurementUnit.mamperUnit);

                                PDOElement eMaxCurr20V = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Current_20V, out eMaxCurr20V);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMaxCurr20V,
                                    USB_PD_Module_C2_Enums.SPR_AVS_MaxCurrent_20V, MeasurementUnit.mamperUnit);
                                }
                            else
                                {
                                // Layouts 0 and 3 store the voltage range and maximum current.
                                // Power uses getProgVolt applied to the minimum voltage.
                                PDOElement eMinvoltage = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Min_Voltage, out eMinvoltage);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMinvoltage,
                                    USB_PD_Module_C2_Enums.pVariable_Supply_Min_VoltageinmV, MeasurementUnit.millivolts);

                                PDOElement eMaxvoltage = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Voltage, out eMaxvoltage);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMaxvoltage,
                                    USB_PD_Module_C2_Enums.pVariable_Supply_Max_VoltageinmV, MeasurementUnit.millivolts);

                                PDOElement eMaxCurr = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Current, out eMaxCurr);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sourcePDO, eMaxCurr,
                                    USB_PD_Module_C2_Enums.pFixed_Supply_MaxCurrentinmA, MeasurementUnit.mamperUnit);

                                double eSinkPDO_Power = eMaxCurr.DecValue * ModuleHelper.getProgVolt(eMinvoltage.DecValue);
                                eSinkPDO_Power = ModuleHelper.GetMaxPDO(eSinkPDO_Power);
                                sPDO_MaxPower = Math.Max(sPDO_MaxPower, eSinkPDO_Power);
                                }
                            }
                        // The PDO is added at its filtered index once all of its elements have
                        // been placed in sourcePDO.
                        AddSrcPDOsToComponentModel(i, sourcePDO);
                        }
                    else
                        {
                        // Unrecognised PDOs are only logged, so they leave a gap in the keys and
                        // add nothing to MaxPower.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("Supply Type in the PDO is {0}", supplyType.PdoType.DeclaredName()));
                        }
                    }
                //Update MaxPower
                sPDO_MaxPower = sPDO_MaxPower * 1000;
                // MaxPower is scaled ×1000 here, and the converter skips its own scaling for this
                // enum. For example, a maximum of 60 is stored as "60000" milliwatts.
                PDOElement eMaxPower = new PDOElement();
                eMaxPower.DecValue = sPDO_MaxPower;
                eMaxPower.ParamValue = (uint)sPDO_MaxPower;

                AddVIFElementType_voltageTo_ComponentModel(eMaxPower, USB_PD_Module_C2_Enums.MaxPower,
                    MeasurementUnit.Milliwatts);

                //Update INternal Power OF Loss
                PDOElement eGETPC_InternalPwrLoss = new PDOElement();
                // Both GETPC fields are written as 0, which decodes as NO, every time a source
                // list is parsed.
                eGETPC_InternalPwrLoss.DecValue = 0;
                eGETPC_InternalPwrLoss.ParamValue = 0;

                AddVIFElementTypeToCompModel_Status(eGETPC_InternalPwrLoss, USB_PD_Module_C2_Enums.GETPC_InternalPwrLoss);

                //Update Disable UUT to Consume Power
                PDOElement eGETPC_DisableMaxVbus = new PDOElement();
                eGETPC_DisableMaxVbus.DecValue = 0;
                eGETPC_DisableMaxVbus.ParamValue = 0;

                AddVIFElementTypeToCompModel_Status(eGETPC_DisableMaxVbus, USB_PD_Module_C2_Enums.GETPC_DisableMaxVbus);
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : UpdateSrcCapFromFW() -> ", ex);
                }
            }

        /// <summary>
        /// Update ProductCabilities which reflects the Sink Capabilities Details
        /// </summary>
        public void UpdateProductCapSnkInfoFromFW(List<PDOData> list)
            {
            //Sink Capabilities
            try
                {
                int PDOCounter = 1;
                // DemandPower is the running maximum of per-PDO demand, scaled ×1000 at the end.
                // iCounter counts PDOs with a recognised supply type and becomes NoOfSinkPdos.
                double DemandPower = 0;
                int iCounter = 0;
                bool first_pdo = true;
                // Dummy PDOs are removed first, so indexes and counts refer to the filtered list.
                list = m_objValidationhelper.RemoveDummyPDOFromPDmessage(list);

                for (int i = 0; i < list.Count; i++)
                    {
                    // A fresh complex type for each PDO keeps fields from one PDO out of another.
                    VIFComplexType sinkPDO = new VIFComplexType();
                    SINK_PDO PDO = new SINK_PDO();
                    List<PDOData> lst = new List<PDOData>();
                    lst.Add(list[i]);
                    PDO.PDO_Index = i + 1;

                    PDOElement supplyType = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Supply_Type, out supplyType);

                    // PDOs with a Common supply type are only logged. They are neither stored nor
                    // counted.
                    if (supplyType.PdoType != PDOEnum.Common)
                        {

                        // The cast accepts any numeric value. A value matching none of the four
                        // supply types still adds an empty sinkPDO and is counted.
                        PowerSupplyType snkPowerSupply = (PowerSupplyType)supplyType.ParamValue;
                        if (snkPowerSupply == PowerSupplyType.Fixed_Supply)
                            {
                            AddVIFElementTypeToVIFEnum_Complex_Type(sinkPDO, supplyType, USB_PD_Module_C2_Enums.pSinkSupplyType_Fixed, null);

                            PDOElement pVoltage = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Voltage, out pVoltage);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, pVoltage,
                                USB_PD_Module_C2_Enums.pSink_Fixed_Supply_VoltageinV, MeasurementUnit.millivolts);

                            PDOElement pOpCurr = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Op_Current, out pOpCurr);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, pOpCurr,
                                USB_PD_Module_C2_Enums.pSink_Fixed_Supply_MaxCurrentinmA, MeasurementUnit.mamperUnit);
                            // Demand is voltage times operating current, rounded by RoundUp_Custom
                            // with 3 as its second argument. For example, 5 and 3 give 15.
                            double DemandPower_Val = pVoltage.DecValue * pOpCurr.DecValue;
                            DemandPower_Val = ModuleHelper.RoundUp_Custom(DemandPower_Val, 3);
                            DemandPower = Math.Max(DemandPower_Val, DemandPower);

                            // Only the first fixed sink PDO reports the Capability_Mismatch and
                            // Drp flags, stored as the giveback and higher-capability fields.
                            if (first_pdo)
                                {
                                first_pdo = false;
                                PDOElement eGiveback = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Capability_Mismatch, out eGiveback);
                                AddVIFElementTypeToCompModel_Status(eGiveback, USB_PD_Module_C2_Enums.SinkCapPDO_1_Giveback);

                                PDOElement ehigherCap = new PDOElement();
                                // The higher-capability field uses the enum converter, so its
                                // decoded value is the element's Desc text.
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Drp, out ehigherCap);
                                AddVIFElementTypeToCompModel_Enum(ehigherCap, USB_PD_Module_C2_Enums.SinkCapPDO_1_HigherCapability);
                                }
                            }
                        else if (snkPowerSupply == PowerSupplyType.Battery)
                            {
                            // Battery sink PDOs store the voltage range and operational power. The
                            // power is tagged milliwatts and scaled ×1000 by the converter.
                            AddVIFElementTypeToVIFEnum_Complex_Type(sinkPDO, supplyType, USB_PD_Module_C2_Enums.pSinkSupplyType_Fixed, null);

                            PDOElement eMinvoltage = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Min_Voltage, out eMinvoltage);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, eMinvoltage,
                                USB_PD_Module_C2_Enums.pSinkVariableSupply_MinVoltageinmV, MeasurementUnit.millivolts);

                            PDOElement eMaxvoltage = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Voltage, out eMaxvoltage);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, eMaxvoltage,
                                USB_PD_Module_C2_Enums.pSinkVariablet_supply_MaxVinmV, MeasurementUnit.millivolts);

                            PDOElement eOpPower = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Op_Power, out eOpPower);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, eOpPower,
                                USB_PD_Module_C2_Enums.pSinkBattery_OperationalPowerinW, MeasurementUnit.Milliwatts);
                            // With a nonzero minimum voltage this equals the operational power;
                            // for example, minimum 5 and power 15 give 15. A zero minimum voltage
                            // gives NaN in double arithmetic.
                            double DemandPower_Val = eMinvoltage.DecValue * (eOpPower.DecValue / eMinvoltage.DecValue);

                            DemandPower_Val = ModuleHelper.RoundUp_Custom(DemandPower_Val, 3);
                            DemandPower = Math.Max(DemandPower_Val, DemandPower);
                            }
                        else
                            if (snkPowerSupply == PowerSupplyType.Variable_Supply)
                            {
                            // Variable sink PDOs store the voltage range and operating current,
                            // and the demand is minimum voltage times current.
                            AddVIFElementTypeToVIFEnum_Complex_Type(sinkPDO, supplyType, USB_PD_Module_C2_Enums.pSinkSupplyType_Fixed, null);

                            PDOElement eMinvoltage = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Min_Voltage, out eMinvoltage);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, eMinvoltage,
                                USB_PD_Module_C2_Enums.pSinkVariableSupply_MinVoltageinmV, MeasurementUnit.millivolts);

                            PDOElement eMaxvoltage = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Voltage, out eMaxvoltage);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, eMaxvoltage,
                                USB_PD_Module_C2_Enums.pSinkVariablet_supply_MaxVinmV, MeasurementUnit.millivolts);

                            PDOElement eOpCurr = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Op_Current, out eOpCurr);
                            AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, eOpCurr,
                                USB_PD_Module_C2_Enums.pSink_Fixed_Supply_MaxCurrentinmA, MeasurementUnit.mamperUnit);
                            double DemandPower_Val = eMinvoltage.DecValue * eOpCurr.DecValue;

                            DemandPower_Val = ModuleHelper.RoundUp_Custom(DemandPower_Val, 3);
                            DemandPower = Math.Max(DemandPower_Val, DemandPower);
                            }
                        else
                            if (snkPowerSupply == PowerSupplyType.PPS_APDO)
                            {
                            // The same two raw bits select the APDO layout as in the source
                            // parser, for example 1 for raw 0xD0000000.
                            uint apdoType = ((list[i].PdoRawData >> 28) & 0x3);
                            // Layout 1 stores PDP under MaxPower inside the PDO group, so it is
                            // not scaled there, and it replaces DemandPower instead of being
                            // compared with it.
                            if (apdoType == 1)
                                {
                                AddVIFElementTypeToVIFEnum_Complex_Type(sinkPDO, supplyType, USB_PD_Module_C2_Enums.pSinkSupplyType_Fixed, null);

                                PDOElement eMaxvoltage = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Voltage, out eMaxvoltage);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, eMaxvoltage,
                                    USB_PD_Module_C2_Enums.pSinkVariablet_supply_MaxVinmV, MeasurementUnit.millivolts);

                                PDOElement eMinvoltage = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Min_Voltage, out eMinvoltage);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, eMinvoltage,
                                    USB_PD_Module_C2_Enums.pSinkVariableSupply_MinVoltageinmV, MeasurementUnit.millivolts);

                                PDOElement ePdp = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.PDP, out ePdp);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, ePdp,
                                    USB_PD_Module_C2_Enums.MaxPower, MeasurementUnit.Milliwatts);
                                DemandPower = ePdp.DecValue;
                                }
                            else
                                {
                                // Every other APDO layout stores the voltage range and maximum
                                // current. Its demand is minimum voltage times maximum current.
                                AddVIFElementTypeToVIFEnum_Complex_Type(sinkPDO, supplyType, USB_PD_Module_C2_Enums.pSinkSupplyType_Fixed, null);

                                PDOElement eMaxvoltage = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Voltage, out eMaxvoltage);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, eMaxvoltage,
                                    USB_PD_Module_C2_Enums.pSinkVariablet_supply_MaxVinmV, MeasurementUnit.millivolts);

                                PDOElement eMinvoltage = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Min_Voltage, out eMinvoltage);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, eMinvoltage,
                                    USB_PD_Module_C2_Enums.pSinkVariableSupply_MinVoltageinmV, MeasurementUnit.millivolts);

                                PDOElement eMaxCurr = new PDOElement();
                                UsbPDHelper.TryGetPayloadMsgElement(lst, PDOEnum.Max_Current, out eMaxCurr);
                                AddVIFElementType_voltageTo_VIFComplex_Type(sinkPDO, eMaxCurr,
                                    USB_PD_Module_C2_Enums.pSink_Fixed_Supply_MaxCurrentinmA, MeasurementUnit.mamperUnit);

                                double DemandPower_Val = eMinvoltage.DecValue * eMaxCurr.DecValue;

                                DemandPower_Val = ModuleHelper.RoundUp_Custom(DemandPower_Val, 3);
                                DemandPower = Math.Max(DemandPower_Val, DemandPower);
                                }
                            }
                        // Stored PDOs are keyed by their filtered index and counted. For example,
                        // three PDOs with the middle one Common give keys 0 and 2 and a
                        // NoOfSinkPdos of 2.
                        AddSnkPDOsToComponentModel(i, sinkPDO);
                        iCounter++; // Increment Count to get the number of PDO
                        }
                    else
                        {
                        // Unrecognised sink PDOs are only logged, so they leave a gap in the keys
                        // and are not counted.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("Supply Type in the PDO is {0}", supplyType.PdoType.DeclaredName()));
                        }
                    }
                DemandPower = DemandPower * 1000;
                // The demand is scaled ×1000 once here; for example, 15 is stored as "15000"
                // milliwatts. The converter does not scale MaxPowerDemand again.
                PDOElement DemandPower_Sink = new PDOElement();
                DemandPower_Sink.DecValue = DemandPower;
                DemandPower_Sink.ParamValue = (uint)DemandPower;

                AddVIFElementType_voltageTo_ComponentModel(DemandPower_Sink, USB_PD_Module_C2_Enums.MaxPowerDemand,
                    MeasurementUnit.Milliwatts);

                // The count goes through the int converter as a decimal, since NoOfSinkPdos is not
                // in its hex list.
                PDOElement ePDOCount = new PDOElement();
                ePDOCount.DecValue = iCounter;
                ePDOCount.ParamValue = (uint)iCounter;
                AddVIFElementTypeToCompModel_int(ePDOCount, USB_PD_Module_C2_Enums.NoOfSinkPdos);
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : UpdateSnkCapFromFW() -> ", ex);
                }
            }

        /// <summary>
        /// Reads identity, version and product-type elements from one VDM payload and writes them
        /// to the component, choosing cable or port enums from the DUT type. Product types 3 or 4,
        /// 5 and 6 add extra fields of their own.
        /// </summary>
        public void UpdateProductCapVdmFromFW(List<PDOData> list)
            {
            try
                {
                // None of the TryGet results are checked, so each field is written from whatever
                // its out argument received.
                PDOElement eProdType = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.ProdType, out eProdType);

                PDOElement eUSBVIDSVDM = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.USB_VID, out eUSBVIDSVDM);

                PDOElement eXidVdo = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.XID, out eXidVdo);

                PDOElement ePidVdo = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.PID, out ePidVdo);

                PDOElement eAppPostVersion = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.AppPostVersion, out eAppPostVersion);

                PDOElement eMachineVersion = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.MachineVersion, out eMachineVersion);

                PDOElement eSVDMVer = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.SVDMVersion, out eSVDMVer);

                PDOElement eUSBPD3Spec_Ver = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.BcdUSB, out eUSBPD3Spec_Ver);

                PDOElement eSVIDInfoCnt = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.SVIDInfoCnt, out eSVIDInfoCnt);

                PDOElement eBcdDevice = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.BcdDevice, out eBcdDevice);

                PDOElement eMinorVersion = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.MinorVersion, out eMinorVersion);

                //XID
                AddVIFElementTypeToCompModel_Status(eXidVdo, USB_PD_Module_C2_Enums.XID);
                AddVIFElementTypeToCompModel_Status(ePidVdo, USB_PD_Module_C2_Enums.PID);
                // A negative bcdDevice value is stored as 0, with Desc "0", in the non-component
                // list.
                if (eBcdDevice.DecValue < 0)
                    {
                    eBcdDevice.DecValue = 0;
                    eBcdDevice.ParamValue = 0;
                    eBcdDevice.Desc = "0";
                    }
                AddNonVIFElement(eBcdDevice, USB_PD_Module_C2_Enums.BcdDevice);

                // A cable DUT stores the VID under USB_VIDinSVID, and any other DUT under UsbVid.
                // Both are in the hex list, so the VID is written as four hex digits.
                if (ModuleHelper.DUTType != USBPDDeviceType.Cable)
                    {
                    AddVIFElementTypeToCompModel_int(eUSBVIDSVDM, USB_PD_Module_C2_Enums.UsbVid);
                    }
                else
                    {
                    AddVIFElementTypeToCompModel_int(eUSBVIDSVDM, USB_PD_Module_C2_Enums.USB_VIDinSVID);
                    }
                string sVendorName = UsbPDHelper.GetVendorInfo((int)eUSBVIDSVDM.ParamValue);

                // The vendor-name field reuses the VID element: its Desc becomes the decoded value
                // and its DecValue the spec.
                AddNonVIFElement(eUSBVIDSVDM, USB_PD_Module_C2_Enums.Product_Vendor_Name);

                // The hardware version is fixed at 3 with the text "3.00".
                PDOElement eHwver = new PDOElement();
                eHwver.DecValue = 3;
                eHwver.Desc = "3.00";
                eHwver.ParamValue = (uint)eHwver.DecValue;
                AddNonVIFElement(eHwver, USB_PD_Module_C2_Enums.HWVersionNo);

                // XID and PID are written a second time under their SOP enums, with the same
                // status conversion as above.
                AddVIFElementTypeToCompModel_Status(eXidVdo, USB_PD_Module_C2_Enums.XID_SOP);
                AddVIFElementTypeToCompModel_Status(ePidVdo, USB_PD_Module_C2_Enums.PID_SOP);
                AddVIFElementTypeToCompModel_Status(eAppPostVersion, USB_PD_Module_C2_Enums.AppPostVersion);

                // The machine version is written as decimal DecValue, since MachineVersion is not
                // in the hex list.
                AddVIFElementTypeToCompModel_int(eMachineVersion, USB_PD_Module_C2_Enums.MachineVersion);

                // The SVDM and spec versions are stored as four-digit hex under port enums, or
                // under the cable enums when the DUT is a cable.
                if (ModuleHelper.DUTType != USBPDDeviceType.Cable)
                    {
                    AddVIFElementTypeToCompModel_int(eSVDMVer, USB_PD_Module_C2_Enums.SVDM_Ver);
                    AddVIFElementTypeToCompModel_int(eUSBPD3Spec_Ver, USB_PD_Module_C2_Enums.PD_Spec_Version);
                    }
                else
                    {
                    AddVIFElementTypeToCompModel_int(eSVDMVer, USB_PD_Module_C2_Enums.SVDM_SVIDversion);
                    AddVIFElementTypeToCompModel_int(eUSBPD3Spec_Ver, USB_PD_Module_C2_Enums.Spec_Rev_Version);
                    }

                // Product types 3 and 4 share one set of embedded fields. Type 5 and type 6 each
                // have their own set, and any other type writes none of them.
                if (eProdType.ParamValue == 3 || eProdType.ParamValue == 4)
                    {
                    PDOElement ePidEmbdModeAttDisc_ResSVID = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.PID_Embedded_ResSVID_SpecificCmd, out ePidEmbdModeAttDisc_ResSVID);

                    PDOElement eXidEmbdModeAttDisc = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.XID_Embedded_ModeEntry_Attempt_Discovery, out eXidEmbdModeAttDisc);

                    PDOElement eBidEmbdModeAttDisc_ResSVID = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.BID_Embedded_ResSVID_SpecificCmd, out eBidEmbdModeAttDisc_ResSVID);

                    PDOElement eaMidEmbdModeAttDisc_ResSVID = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.aMID_Embedded_ResSVID_SpecificCmd, out eaMidEmbdModeAttDisc_ResSVID);

                    PDOElement evdoVersionEmbdModeAttDisc_ResSVID = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.vdoVersionEmbed_ResSVID_SpecificCmd, out evdoVersionEmbdModeAttDisc_ResSVID);

                    PDOElement eMaxVoltageEmbedded_ResSVID_SpecificCmd = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.MaxVoltageEmbedded_ResSVID_SpecificCmd, out eMaxVoltageEmbedded_ResSVID_SpecificCmd);

                    PDOElement eOpVID_Embedded_ResSVID_SpecificCmd = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.OperatingVID_Embedded_ResSVID_SpecificCmd, out eOpVID_Embedded_ResSVID_SpecificCmd);

                    PDOElement ePhyVID_Embedded_ResSVID_SpecificCmd = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.PhysicalVID_Embedded_ResSVID_SpecificCmd, out ePhyVID_Embedded_ResSVID_SpecificCmd);

                    PDOElement eElements = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.Elementpos_Embedded_ResSVID_SpecificCmd, out eElements);

                    PDOElement eSpecFW_VersionEmbd = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.SpecFWVersionEmbed_ResSVID_SpecificCmd, out eSpecFW_VersionEmbd);

                    PDOElement eSpecHW_VersionEmbd = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.SpecHWVersionEmbed_ResSVID_SpecificCmd, out eSpecHW_VersionEmbd);

                    PDOElement eLatencyVconn = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.LatencyVconn, out eLatencyVconn);

                    PDOElement eVconnRequired = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.VconnRequired, out eVconnRequired);

                    PDOElement eVbusRequired = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.VbusRequired, out eVbusRequired);

                    string modeAttDiscovered_ResSVID_desc = "0x" + ePidEmbdModeAttDisc_ResSVID.ParamValue.ToString("X");
                    string modeEntry_Attempt_Discovery_desc = "0x" + eXidEmbdModeAttDisc.ParamValue.ToString("X");
                    // PID, XID, VDO version and maximum voltage are stored as decimal, while the
                    // BID and aMID elements use their Desc text.
                    AddVIFElementTypeToCompModel_int(ePidEmbdModeAttDisc_ResSVID, USB_PD_Module_C2_Enums.PID_Embedded_ResSVID_SpecificCmd);
                    AddVIFElementTypeToCompModel_int(eXidEmbdModeAttDisc, USB_PD_Module_C2_Enums.XID_Embedded_ModeEntry_Attempt_Discovery);
                    AddVIFElementTypeToCompModel_Enum(eBidEmbdModeAttDisc_ResSVID, USB_PD_Module_C2_Enums.BID_Embedded_ResSVID_SpecificCmd);
                    AddVIFElementTypeToCompModel_Enum(eaMidEmbdModeAttDisc_ResSVID, USB_PD_Module_C2_Enums.aMID_Embedded_ResSVID_SpecificCmd);
                    AddVIFElementTypeToCompModel_int(evdoVersionEmbdModeAttDisc_ResSVID, USB_PD_Module_C2_Enums.vdoVersionEmbed_ResSVID_SpecificCmd);
                    AddVIFElementTypeToCompModel_int(eMaxVoltageEmbedded_ResSVID_SpecificCmd, USB_PD_Module_C2_Enums.MaxVoltageEmbedded_ResSVID_SpecificCmd);
                    // The maximum-voltage element is written twice: as a decimal value, and as
                    // text under MaxVoltageEmbedded_Desc.
                    AddVIFElementTypeToCompModel_Enum(eMaxVoltageEmbedded_ResSVID_SpecificCmd, USB_PD_Module_C2_Enums.MaxVoltageEmbedded_Desc);

                    PDOElement eDataRoleSwap = new PDOElement();
                    // Data-role swap support is 1 when the OperatingVID element's value is 1 or 2,
                    // and 0 for any other value.
                    if (eOpVID_Embedded_ResSVID_SpecificCmd.ParamValue == 1 || eOpVID_Embedded_ResSVID_SpecificCmd.ParamValue == 2)
                        {
                        eDataRoleSwap.DecValue = 1;
                        eDataRoleSwap.ParamValue = 1;
                        AddVIFElementTypeToCompModel_Status(eDataRoleSwap, USB_PD_Module_C2_Enums.Data_Role_Swap_Support);
                        }
                    else
                        {
                        eDataRoleSwap.DecValue = 0;
                        eDataRoleSwap.ParamValue = 0;
                        AddVIFElementTypeToCompModel_Status(eDataRoleSwap, USB_PD_Module_C2_Enums.Data_Role_Swap_Support);
                        }
                    // The VCONN and VBUS requirement fields go through the status converter, so
                    // only the values 0 and 1 decode as NO or YES.
                    AddVIFElementTypeToCompModel_Status(eVconnRequired, USB_PD_Module_C2_Enums.VconnRequired);
                    AddVIFElementTypeToCompModel_Status(eVbusRequired, USB_PD_Module_C2_Enums.VbusRequired);
                    }
                else
                    if (eProdType.ParamValue == 5) // Active Cable
                    {
                    // The type 5 branch reads the same embedded PID, XID and version elements as
                    // types 3 and 4, plus the VBUS current, PD3 flag and DCD elements.
                    PDOElement eCablePid = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.PID_Embedded_ResSVID_SpecificCmd, out eCablePid);

                    PDOElement eCableXid = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.XID_Embedded_ModeEntry_Attempt_Discovery, out eCableXid);

                    PDOElement eCablePhyVID = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.PhysicalVID_Embedded_ResSVID_SpecificCmd, out eCablePhyVID);

                    PDOElement eCableElements = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.Elementpos_Embedded_ResSVID_SpecificCmd, out eCableElements);

                    PDOElement eCableSpecFW = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.SpecFWVersionEmbed_ResSVID_SpecificCmd, out eCableSpecFW);

                    PDOElement eCableSpecHW = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.SpecHWVersionEmbed_ResSVID_SpecificCmd, out eCableSpecHW);

                    PDOElement eMaxVBUSCurrent = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.MaxVBusCurrent, out eMaxVBUSCurrent);

                    PDOElement ePD3Cap = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.PD3CapableFlag512v, out ePD3Cap);

                    PDOElement eCableVbusRequired = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.VbusRequired, out eCableVbusRequired);

                    PDOElement eDCDThreshold = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.DCD_Value, out eDCDThreshold);

                    // An all-ones PID or XID ParamValue is turned into 0 before the hex
                    // conversion. For example, 4294967295 is stored as four zero digits if the hex
                    // helpers pad zero that way.
                    ResetPDOParamValue(eCablePid);
                    ResetPDOParamValue(eCableXid);

                    string cablePidDesc = "0x" + eCablePid.ParamValue.ToString("X");
                    string cableXidDesc = "0x" + eCableXid.ParamValue.ToString("X");

                    // The PID element is stored under eXID and the XID element under eMaxVconn.
                    // Both enums are in the hex list.
                    AddVIFElementTypeToCompModel_int(eCablePid, USB_PD_Module_C2_Enums.eXID);
                    AddVIFElementTypeToCompModel_int(eCableXid, USB_PD_Module_C2_Enums.eMaxVconn);

                    // Maximum VBUS current and the PD3 flag use the status converter, so only the
                    // values 0 and 1 decode as NO or YES.
                    AddVIFElementTypeToCompModel_Status(eMaxVBUSCurrent, USB_PD_Module_C2_Enums.Maximum_VBUS_Current);
                    AddVIFElementTypeToCompModel_Status(ePD3Cap, USB_PD_Module_C2_Enums.PD3_CAP_AT_512V);
                    AddVIFElementTypeToCompModel_Status(ePD3Cap, USB_PD_Module_C2_Enums.PD3_CAP_AT_512V);
                    }
                else
                    if (eProdType.ParamValue == 6)
                    {
                    // Type 6 stores PID, XID, VBUS voltage, charge-through and the two impedance
                    // values. PID and XID are cleared of all-ones values first.
                    PDOElement eVpdPid = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.PID_Embedded_ResSVID_SpecificCmd, out eVpdPid);
                    ResetPDOParamValue(eVpdPid);
                    AddVIFElementTypeToCompModel_int(eVpdPid, USB_PD_Module_C2_Enums.VPD_PID);

                    PDOElement eVpdXid = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.XID_Embedded_ModeEntry_Attempt_Discovery, out eVpdXid);
                    ResetPDOParamValue(eVpdXid);
                    AddVIFElementTypeToCompModel_int(eVpdXid, USB_PD_Module_C2_Enums.VPD_XID);

                    PDOElement eVpdMaxVbusVoltage = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.MaxVbusVoltage_VPD, out eVpdMaxVbusVoltage);
                    // The VBUS voltage uses the enum converter, so its Desc text becomes the
                    // decoded value.
                    AddVIFElementTypeToCompModel_Enum(eVpdMaxVbusVoltage, USB_PD_Module_C2_Enums.VPD_MaxVbusVoltage);

                    PDOElement eVpdChargeThrough = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.ChargeThroughSupport, out eVpdChargeThrough);
                    AddVIFElementTypeToCompModel_Status(eVpdChargeThrough, USB_PD_Module_C2_Enums.VPD_ChargeThroughSupport);

                    PDOElement eVpdVbusImpedance = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.VbusImpedance, out eVpdVbusImpedance);
                    // VBUS and ground impedance are stored as decimal DecValue.
                    AddVIFElementTypeToCompModel_int(eVpdVbusImpedance, USB_PD_Module_C2_Enums.VPD_VbusImpedance);

                    PDOElement eVpdGroundImpedance = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.GroundImpedance, out eVpdGroundImpedance);
                    AddVIFElementTypeToCompModel_int(eVpdGroundImpedance, USB_PD_Module_C2_Enums.VPD_GroundImpedance);
                    }
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : UpdateVdmFromFW() -> ", ex);
                }
            }
        /// <summary>
        /// Changes only ParamValue: an element whose ParamValue is UInt32.MaxValue gets 0, and
        /// DecValue and Desc stay as they were. Null is ignored.
        /// </summary>
        private void ResetPDOParamValue(PDOElement pdoElement)
            {
            if (pdoElement != null)
                {
                if (pdoElement.ParamValue == UInt32.MaxValue)
                    {
                    pdoElement.ParamValue = 0;
                    }
                }
            }

        /// <summary>
        /// Writes SVID count fields. The index is fixed at 1 and the count comes from the
        /// GetSVIDInfoCnt callback; port DUTs and cable DUTs use different enums.
        /// </summary>
        public void UpdateProductCapSVIDFromFW(List<PDOData> list)
            {
            try
                {
                // The index written below is always 1, since this method handles one SVID reply.
                int pdoCount = 1;
                if (ModuleHelper.DUTType != USBPDDeviceType.Cable)
                    {
                    // The callback's count becomes SVIDListCount, and is compared with the fixed
                    // index to set SVIDSuPorted.
                    int SVIDListCnt = GetSVIDInfoCnt();
                    PDOElement ePdo_Count = new PDOElement();
                    ePdo_Count.ParamValue = (uint)pdoCount;
                    ePdo_Count.DecValue = pdoCount;
                    ePdo_Count.Desc = pdoCount.ToString();
                    AddVIFElementTypeToCompModel_int(ePdo_Count, USB_PD_Module_C2_Enums.SVID_Idx);

                    PDOElement ebdo_Count = new PDOElement();
                    ebdo_Count.ParamValue = (uint)SVIDListCnt;
                    ebdo_Count.DecValue = SVIDListCnt;
                    ebdo_Count.Desc = SVIDListCnt.ToString();

                    AddVIFElementTypeToCompModel_int(ebdo_Count, USB_PD_Module_C2_Enums.SVIDListCount);
                    PDOElement esvid = new PDOElement();
                    esvid.ParamValue = 0;
                    esvid.DecValue = 0;
                    // A count of 1 gives YES. A count above 1 gives NO. A count of 0 keeps value 0
                    // with no Desc set, and the status converter still decodes that as NO.
                    if (ePdo_Count.ParamValue == ebdo_Count.ParamValue)
                        {
                        esvid.ParamValue = 1;
                        esvid.DecValue = 1;
                        esvid.Desc = Status.YES.DeclaredName();
                        }
                    else
                    if (!(ebdo_Count.ParamValue < ePdo_Count.ParamValue))
                        {
                        esvid.ParamValue = 0;
                        esvid.DecValue = 0;
                        esvid.Desc = Status.NO.DeclaredName();
                        }
                    // SVIDSuPorted is always added on the port path, whichever comparison branch
                    // was taken.
                    AddVIFElementTypeToCompModel_Status(esvid, USB_PD_Module_C2_Enums.SVIDSuPorted);
                    }
                else
                    {
                    // The cable path writes SVIDSuPorted as 0 through the int converter, so it is
                    // stored as "0" rather than the text NO.
                    int SVIDollingCnt = GetSVIDInfoCnt();
                    PDOElement esvi = new PDOElement();
                    esvi.ParamValue = 0;
                    esvi.DecValue = 0;
                    esvi.Desc = Status.NO.DeclaredName();
                    // Svid_Index is fixed at 1, and SvidCount takes the callback's count as
                    // decimal text.
                    AddVIFElementTypeToCompModel_int(esvi, USB_PD_Module_C2_Enums.SVIDSuPorted);

                    PDOElement ebdo_Count = new PDOElement();
                    ebdo_Count.ParamValue = (uint)pdoCount;
                    ebdo_Count.DecValue = (uint)pdoCount;
                    ebdo_Count.Desc = pdoCount.ToString();
                    AddVIFElementTypeToCompModel_int(ebdo_Count, USB_PD_Module_C2_Enums.Svid_Index);

                    PDOElement eSvidCount = new PDOElement();
                    eSvidCount.ParamValue = (uint)SVIDollingCnt;
                    eSvidCount.DecValue = (uint)SVIDollingCnt;
                    eSvidCount.Desc = SVIDollingCnt.ToString();
                    AddVIFElementTypeToCompModel_int(eSvidCount, USB_PD_Module_C2_Enums.SvidCount);
                    }
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : UpdateSVIDFromFW() -> ", ex);
                }
            }

        /// <summary>
        /// Handles Ext_Control, Status and Source_Info messages. Each writes a small set of fields,
        /// and any other message type writes nothing.
        /// </summary>
        private void UpdateProductCapExtendedMessages(PDMessage pdmsg)
            {
            try
                {
                if (pdmsg.msgType == MsgType.Ext_Control)
                    {
                    // An Ext_Control message reads its elements from the second PDOData entry. If
                    // the list or the raw byte list is too short, the exception is caught and
                    // logged, and the remaining fields of this message are skipped.
                    PDOData pdoData = pdmsg.PdoList[1];
                    PDOElement eMin = pdoData.GetPDOElement(PDOEnum.Mec_Cmd_Incor, "");
                    PDOElement eMaj = pdoData.GetPDOElement(PDOEnum.Major, "");

                    PDOElement eCmdStatus = new PDOElement();
                    // Command status is 1 when raw payload byte 22 is nonzero, and 0 otherwise.
                    if (pdmsg.PdoByteList[22] != 0)
                        {
                        eCmdStatus.DecValue = 1;
                        eCmdStatus.ParamValue = 1;
                        AddVIFElementTypeToCompModel_Status(eCmdStatus, USB_PD_Module_C2_Enums.CommandStatus);
                        }
                    else
                        {
                        eCmdStatus.DecValue = 0;
                        eCmdStatus.ParamValue = 0;
                        AddVIFElementTypeToCompModel_Status(eCmdStatus, USB_PD_Module_C2_Enums.CommandStatus);
                        }
                    // A negative major version is stored as 0. The same value is written to both
                    // USB_REV_OF_DUT and Major_Version.
                    if (eMaj.DecValue < 0)
                        {
                        eMaj.DecValue = 0;
                        eMaj.ParamValue = 0;
                        }

                    AddVIFElementTypeToCompModel_int(eMaj, USB_PD_Module_C2_Enums.USB_REV_OF_DUT);
                    AddVIFElementTypeToCompModel_int(eMaj, USB_PD_Module_C2_Enums.Major_Version);
                    }
                else if (pdmsg.msgType == MsgType.Status)
                    {
                    if (pdmsg != null)
                        {
                        uint vidId = 0;
                        uint modeId = 0;
                        // A Status payload needs more than four raw bytes before anything is read.
                        // Shorter payloads write nothing.
                        if (pdmsg.PdoByteList.Count > 3)
                            {
                            // Two bytes are combined low byte first. For example, byte 2 of 0x34
                            // and byte 3 of 0x12 give 0x1234.
                            vidId = ((uint)pdmsg.PdoByteList[3]) << 8 | (pdmsg.PdoByteList[2]);
                            // The mode value is read from bytes 4 and 5 the same way, and only
                            // when more than six bytes are present. Otherwise it stays 0.
                            if (pdmsg.PdoByteList.Count > 5)
                                modeId = ((uint)pdmsg.PdoByteList[5]) << 8 | (pdmsg.PdoByteList[4]);

                            double usbVvid = vidId;
                            double usbVvid_tmp = modeId;

                            PDOElement vidname = new PDOElement();
                            vidname.Desc = UsbPDHelper.GetVendorInfo((int)vidId);
                            vidname.ParamValue = vidId;

                            // The vendor-name element is built directly rather than through a
                            // converter. Its decoded value is vidname's DecValue, and its spec is
                            // the combined VID.
                            VIFElementType ele_Dat = new VIFElementType();
                            ele_Dat.DecodedValue = vidname.DecValue.ToString();
                            ele_Dat.SpecValue = vidname.ParamValue.ToString();
                            ele_Dat.Enum = USB_PD_Module_C2_Enums.Product_Vendor_Name;
                            vifCompModel.AddStaticPortElements(ele_Dat);

                            string vidhex = UsbPDHelper.GetHexString(vidId, 4);
                            string modehex = UsbPDHelper.GetHexString(modeId, 4);
                            // The mode value is written as ContentOctetsLength and the VID as
                            // FlagsByte. Both enums are in the hex list, so each appears as four
                            // hex digits.
                            PDOElement port0pwrselectvifValue = new PDOElement();
                            port0pwrselectvifValue.Desc = modehex;
                            port0pwrselectvifValue.ParamValue = modeId;
                            port0pwrselectvifValue.DecValue = modeId;
                            AddVIFElementTypeToCompModel_int(port0pwrselectvifValue, USB_PD_Module_C2_Enums.ContentOctetsLength);
                            PDOElement bSvidsvifValue = new PDOElement();
                            bSvidsvifValue.Desc = vidhex;
                            bSvidsvifValue.ParamValue = vidId;
                            bSvidsvifValue.DecValue = vidId;
                            AddVIFElementTypeToCompModel_int(bSvidsvifValue, USB_PD_Module_C2_Enums.FlagsByte);

                            PDOElement eCPAUserSpecific = null;
                            UsbPDHelper.TryGetHeaderMsgElement(pdmsg.PdoList[0], PDOEnum.PortType, out eCPAUserSpecific);
                            }
                        }
                    }
                else if (pdmsg.msgType == MsgType.Source_Info)
                    {
                    // A Source_Info message sets InvalidContent_GSI to YES.
                    PDOElement eGetStatus = new PDOElement();
                    eGetStatus.ParamValue = 1;
                    eGetStatus.Desc = "1";
                    eGetStatus.DecValue = 1;
                    AddVIFElementTypeToCompModel_Status(eGetStatus, USB_PD_Module_C2_Enums.InvalidContent_GSI);
                    }
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : UpdateExtendedMessages() -> ", ex);
                }

            }

        /// <summary>
        /// Builds revision text from the revspec slots. Each positive slot's index is a revision
        /// number, and the text joins those indexes with slashes.
        /// </summary>
        public void UpdateProductCapHeaderFromFW(List<int> listrev)
            {
            int msrevision = -1;

            try
                {
                PDOElement pRevision = new PDOElement();
                PDOData data = new PDOData("");
                UsbPDHelper.TryGetHeaderMsgElement(data, PDOEnum.Specification_Revision, out pRevision);

                msrevision = (int)pRevision.ParamValue;

                // Counts the positive slots and remembers the last one found. For example, [0, 2,
                // 0, 3] gives a count of 2.
                int count = 0;
                int noneMatchedElementIndex = 0;

                for (int i = 0; i < listrev.Count; i++)
                    {
                    if (listrev[i] > 0)
                        {
                        count = count + 1;
                        noneMatchedElementIndex = i;
                        }
                    }

                string sHeaderRevisionDesc = "";
                string sFrameRevisionDesc = "";

                // With exactly one positive slot, its index goes into the frame text and its
                // spec-revision text into the header text.
                if (count == 1)
                    {
                    sFrameRevisionDesc = noneMatchedElementIndex.ToString();
                    sHeaderRevisionDesc = UsbPDHelper.GetSpecRevision(noneMatchedElementIndex);
                    }
                else if (count > 1)
                    {
                    // With several positive slots, the header text joins the indexes and the frame
                    // text joins their spec-revision texts. For example, slots 1 and 3 give a
                    // header text of "1/3".
                    bool first_item = false;
                    for (int i = 0; i < listrev.Count; i++)
                        {
                        if (listrev[i] > 0)
                            {
                            if (!first_item)
                                {
                                first_item = true;
                                sHeaderRevisionDesc = i.ToString();
                                sFrameRevisionDesc = UsbPDHelper.GetSpecRevision(i);
                                }
                            else
                                {
                                sHeaderRevisionDesc = sHeaderRevisionDesc + "/" + i.ToString();
                                sFrameRevisionDesc = sFrameRevisionDesc + "/" + UsbPDHelper.GetSpecRevision(i);
                                }
                            }
                        }
                    }

                // The revision element is filled with PD_SPECIFICATION_REVISION and the frame
                // text.
                VIFElement vifRevision = new VIFElement();
                vifRevision.VIFEnum = PDVendorInfoFields.PD_SPECIFICATION_REVISION;

                vifRevision.VIFSpecValueDesc = sFrameRevisionDesc;
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : UpdateHeaderFromFW() -> ", ex);
                }
            }

        /// <summary>
        /// Writes NO defaults for port and cable data-role swap support, then checks the reply two
        /// entries after each DR_Swap. A later DR_Swap can overwrite the result of an earlier one.
        /// </summary>
        private void UpdateDataRoleswap(List<PDMessage> MsgList)
            {
            PDOElement ePortSwap = new PDOElement();
            PDOElement eCableSwap = new PDOElement();
            ePortSwap.ParamValue = 0;
            ePortSwap.DecValue = 0;
            ePortSwap.Desc = "NO";
            eCableSwap.ParamValue = 0;
            eCableSwap.DecValue = 0;
            eCableSwap.Desc = "NO";
            // The defaults are added first so both fields exist even when the list has no DR_Swap
            // at all.
            AddVIFElementTypeToCompModel_Status(ePortSwap, USB_PD_Module_C2_Enums.PortData_Swap_Supported_By_Port);
            AddVIFElementTypeToCompModel_Status(eCableSwap, USB_PD_Module_C2_Enums.PortData_Swap_Supported_By_Cable);
            // DR_Swap messages from both sides and on any SOP type are considered.
            for (int i = 0; i < MsgList.Count; i++)
                {
                if (MsgList[i].msgType == MsgType.DR_Swap)
                    {
                    // A DR_Swap among the last two entries has no reply slot and is skipped.
                    if (MsgList.Count > i + 2)
                        {
                        // Only an Accept or Reject sent by the DUT is used, and the entry in
                        // between is assumed to be GoodCRC.
                        if (MsgList[i + 2].msgType == MsgType.Accept && MsgList[i + 2].IsTesterMsg == false)
                            {
                            // A tester DFP request or a DUT UFP request updates the port field. A
                            // DUT DFP request or a tester UFP request updates the cable field.
                            if (MsgList[i].IsTesterMsg == true && MsgList[i].msgDataRole == PD_PORT_Type.DFP)
                                {
                                ePortSwap.Desc = "YES";
                                ePortSwap.ParamValue = 1;
                                ePortSwap.DecValue = 1;
                                AddVIFElementTypeToCompModel_Status(ePortSwap, USB_PD_Module_C2_Enums.PortData_Swap_Supported_By_Port);
                                }
                            else if (MsgList[i].IsTesterMsg == false && MsgList[i].msgDataRole == PD_PORT_Type.DFP)
                                {
                                eCableSwap.Desc = "YES";
                                eCableSwap.ParamValue = 1;
                                eCableSwap.DecValue = 1;
                                AddVIFElementTypeToCompModel_Status(eCableSwap, USB_PD_Module_C2_Enums.PortData_Swap_Supported_By_Cable);
                                }
                            else if (MsgList[i].IsTesterMsg == true && MsgList[i].msgDataRole == PD_PORT_Type.UFP)
                                {
                                eCableSwap.Desc = "YES";
                                eCableSwap.ParamValue = 1;
                                eCableSwap.DecValue = 1;
                                AddVIFElementTypeToCompModel_Status(eCableSwap, USB_PD_Module_C2_Enums.PortData_Swap_Supported_By_Cable);
                                }
                            else if (MsgList[i].IsTesterMsg == false && MsgList[i].msgDataRole == PD_PORT_Type.UFP)
                                {
                                ePortSwap.Desc = "YES";
                                ePortSwap.ParamValue = 1;
                                ePortSwap.DecValue = 1;
                                AddVIFElementTypeToCompModel_Status(ePortSwap, USB_PD_Module_C2_Enums.PortData_Swap_Supported_By_Port);
                                }
                            }
                        else if (MsgList[i + 2].msgType == MsgType.Reject && MsgList[i + 2].IsTesterMsg == false)
                            {
                            // A Reject uses the same role mapping as an Accept, but resets the
                            // chosen field to NO.
                            if (MsgList[i].IsTesterMsg == true && MsgList[i].msgDataRole == PD_PORT_Type.DFP)
                                {
                                ePortSwap.Desc = "NO";
                                ePortSwap.ParamValue = 0;
                                ePortSwap.DecValue = 0;
                                AddVIFElementTypeToCompModel_Status(ePortSwap, USB_PD_Module_C2_Enums.PortData_Swap_Supported_By_Port);
                                }
                            else if (MsgList[i].IsTesterMsg == false && MsgList[i].msgDataRole == PD_PORT_Type.DFP)
                                {
                                eCableSwap.Desc = "NO";
                                eCableSwap.ParamValue = 0;
                                eCableSwap.DecValue = 0;
                                AddVIFElementTypeToCompModel_Status(eCableSwap, USB_PD_Module_C2_Enums.PortData_Swap_Supported_By_Cable);
                                }
                            else if (MsgList[i].IsTesterMsg == true && MsgList[i].msgDataRole == PD_PORT_Type.UFP)
                                {
                                eCableSwap.Desc = "NO";
                                eCableSwap.ParamValue = 0;
                                eCableSwap.DecValue = 0;
                                AddVIFElementTypeToCompModel_Status(eCableSwap, USB_PD_Module_C2_Enums.PortData_Swap_Supported_By_Cable);
                                }
                            else if (MsgList[i].IsTesterMsg == false && MsgList[i].msgDataRole == PD_PORT_Type.UFP)
                                {
                                ePortSwap.Desc = "NO";
                                ePortSwap.ParamValue = 0;
                                ePortSwap.DecValue = 0;
                                AddVIFElementTypeToCompModel_Status(ePortSwap, USB_PD_Module_C2_Enums.PortData_Swap_Supported_By_Port);
                                }
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Fills the four revision fields from the first Revision reply to a tester Get_Revision.
        /// When that reply is missing, it falls back to the SpecRevision stored in the component
        /// model.
        /// </summary>
        private void Update_PD_Spec_Ver_Rev(List<PDMessage> MsgList)
            {
            try
                {
                // A null list is only logged, and an empty list writes nothing.
                if (MsgList != null)
                    {
                    for (int i = 0; i < MsgList.Count; i++)
                        {
                        // Only tester-sent Get_Revision messages start a lookup. The DUT's reply
                        // is expected two entries later.
                        if (MsgList[i].msgType == MsgType.Get_Revision && MsgList[i].IsTesterMsg == true)
                            {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Update_PD_Spec_Ver_Rev -->> Get_Revision - Found");
                            // A Get_Revision among the last two entries is logged and skipped, and
                            // the loop goes on to the next one.
                            if (MsgList.Count > i + 2)
                                {
                                // A matching Revision reply from the DUT supplies all four values,
                                // and the loop stops at the first success.
                                if (MsgList[i + 2].msgType == MsgType.Revision && MsgList[i + 2].IsTesterMsg == false)
                                    {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Update_PD_Spec_Ver_Rev -->> Revision - Found");
                                    PDOElement eRev_Ver_Major = new PDOElement();
                                    UsbPDHelper.TryGetPayloadMsgElement(MsgList[i + 2].PdoList, PDOEnum.Rev_Ver_Major, out eRev_Ver_Major);
                                    AddVIFElementTypeToCompModel_int(eRev_Ver_Major, USB_PD_Module_C2_Enums.Rev_Ver_Major);
                                    PDOElement eRev_Ver_Minor = new PDOElement();
                                    UsbPDHelper.TryGetPayloadMsgElement(MsgList[i + 2].PdoList, PDOEnum.Rev_Ver_Minor, out eRev_Ver_Minor);
                                    AddVIFElementTypeToCompModel_int(eRev_Ver_Minor, USB_PD_Module_C2_Enums.Rev_Ver_Minor);
                                    PDOElement eRev_Version = new PDOElement();
                                    UsbPDHelper.TryGetPayloadMsgElement(MsgList[i + 2].PdoList, PDOEnum.Rev_Version, out eRev_Version);
                                    AddVIFElementTypeToCompModel_int(eRev_Version, USB_PD_Module_C2_Enums.Rev_Version);
                                    PDOElement eRev_ECR_Pt = new PDOElement();
                                    UsbPDHelper.TryGetPayloadMsgElement(MsgList[i + 2].PdoList, PDOEnum.Rev_ECR_Point, out eRev_ECR_Pt);
                                    AddVIFElementTypeToCompModel_int(eRev_ECR_Pt, USB_PD_Module_C2_Enums.Rev_ECR_Pt);
                                    break;
                                    }
                                else
                                    {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Update_PD_Spec_Ver_Rev -->> No Rev Msg ");
                                    // With no reply, the fallback depends on the SpecRevision
                                    // element already stored in the component model.
                                    SpecRevision? spec = vifCompModel.GetStaticPortElement(USB_PD_Module_C2_Enums.SpecRevision);
                                    // No stored revision gives four default elements, and the loop
                                    // keeps looking at later Get_Revision messages.
                                    if (spec == null)
                                        {
                                        PDOElement eRev_Ver_Maj = new PDOElement();
                                        AddVIFElementTypeToCompModel_int(eRev_Ver_Maj, USB_PD_Module_C2_Enums.Rev_Ver_Major);
                                        PDOElement eRev_Ver_Min = new PDOElement();
                                        AddVIFElementTypeToCompModel_int(eRev_Ver_Min, USB_PD_Module_C2_Enums.Rev_Ver_Minor);
                                        PDOElement eRev_Ver = new PDOElement();
                                        AddVIFElementTypeToCompModel_int(eRev_Ver, USB_PD_Module_C2_Enums.Rev_Version);
                                        PDOElement eRev_ECR_P = new PDOElement();
                                        AddVIFElementTypeToCompModel_int(eRev_ECR_P, USB_PD_Module_C2_Enums.Rev_ECR_Pt);
                                        }
                                    else
                                        {
                                        if (spec == SpecRevision.PD3_0)
                                            {
                                            PDOElement eRev_Ver_M = new PDOElement();
                                            eRev_Ver_M.DecValue = 3;
                                            eRev_Ver_M.ParamValue = 3;
                                            eRev_Ver_M.Desc = "3";
                                            AddVIFElementTypeToCompModel_int(eRev_Ver_M, USB_PD_Module_C2_Enums.Rev_Ver_Major);
                                            PDOElement eRev_Ver_Min = new PDOElement();
                                            eRev_Ver_Min.DecValue = 0;
                                            eRev_Ver_Min.ParamValue = 0;
                                            eRev_Ver_Min.Desc = "0";
                                            AddVIFElementTypeToCompModel_int(eRev_Ver_Min, USB_PD_Module_C2_Enums.Rev_Ver_Minor);
                                            PDOElement eRev_Ver = new PDOElement();
                                            eRev_Ver.DecValue = 0;
                                            eRev_Ver.ParamValue = 0;
                                            eRev_Ver.Desc = "0";
                                            AddVIFElementTypeToCompModel_int(eRev_Ver, USB_PD_Module_C2_Enums.Rev_Version);
                                            PDOElement eRev_ECR_P = new PDOElement();
                                            eRev_ECR_P.DecValue = 0;
                                            eRev_ECR_P.ParamValue = 0;
                                            eRev_ECR_P.Desc = "0";
                                            AddVIFElementTypeToCompModel_int(eRev_ECR_P, USB_PD_Module_C2_Enums.Rev_ECR_Pt);
                                            break;
                                            }
                                        else
                                            if (spec == SpecRevision.PD2_0)
                                            {
                                            PDOElement eRev_Ver_M = new PDOElement();
                                            eRev_Ver_M.DecValue = 2;
                                            eRev_Ver_M.ParamValue = 2;
                                            eRev_Ver_M.Desc = "2";
                                            AddVIFElementTypeToCompModel_int(eRev_Ver_M, USB_PD_Module_C2_Enums.Rev_Ver_Major);
                                            PDOElement eRev_Ver_Min = new PDOElement();
                                            eRev_Ver_Min.DecValue = 0;
                                            eRev_Ver_Min.ParamValue = 0;
                                            eRev_Ver_Min.Desc = "0";
                                            AddVIFElementTypeToCompModel_int(eRev_Ver_Min, USB_PD_Module_C2_Enums.Rev_Ver_Minor);
                                            PDOElement eRev_Ver = new PDOElement();
                                            eRev_Ver.DecValue = 0;
                                            eRev_Ver.ParamValue = 0;
                                            eRev_Ver.Desc = "0";
                                            AddVIFElementTypeToCompModel_int(eRev_Ver, USB_PD_Module_C2_Enums.Rev_Version);
                                            PDOElement eRev_ECR_P = new PDOElement();
                                            eRev_ECR_P.DecValue = 0;
                                            eRev_ECR_P.ParamValue = 0;
                                            eRev_ECR_P.Desc = "0";
                                            AddVIFElementTypeToCompModel_int(eRev_ECR_P, USB_PD_Module_C2_Enums.Rev_ECR_Pt);
                                            break;
                                            }
                                        }
                                    }
                                }
                            else
                                {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Update_PD_Spec_Ver_Rev -->> Failed Condition 1");
                                }
                            }
                        }
                    }
                else
                    {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Update_PD_Spec_Ver_Rev -->> Empty msg list ");
                    }
                }
            catch (Exception)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Update_PD_Spec_Ver_Rev");
                }
            }

        /// <summary>
        /// Any positive value gives "YES". Zero or a negative value gives "NO".
        /// </summary>
        public string GetPassFailCapDesc(int ind)
            {
            string PassfailDesc = "NO";
            if (ind > 0)
                PassfailDesc = "YES";
            return PassfailDesc;
            }

        /// <summary>
        /// Updating the default Defnition SOP, SOP'1, SOP'2 Fields
        /// </summary>
        public void ValidateSOP()
            {
            try
                {
                // bisSop1found and bisSop2found record GoodCRC detection on SOP' and SOP''.
                // bisSopfound and bisSop1_2found record detection by the message scan below.
                bool bisSopfound = false;
                bool bisSop2found = false;
                bool bisSop1found = false;
                bool bisSop1_2found = false;
                // Detection uses the stream service's CC line list, which is separate from the
                // list passed to the main entry.
                List<PDMessage> MsgList = objComm.m_StrmSrv.GetCCLineMsg;
                // This branch checks the port-1 DUT type rather than ModuleHelper.DUTType.
                if (ModuleHelper.DUTType_P1 != USBPDDeviceType.Cable)
                    {
                    //NA in PD3.0 update always as YES for not to confuse
                    PDOElement eSop_Cap = new PDOElement();
                    eSop_Cap.ParamValue = 1;
                    eSop_Cap.Desc = "YES";
                    eSop_Cap.DecValue = 1;
                    AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.PDorCBLRequestSeen);
                    }
                else
                    {
                    PDOElement eSop_Cap = new PDOElement();
                    eSop_Cap.ParamValue = 0;
                    eSop_Cap.Desc = "NO";
                    eSop_Cap.DecValue = 0;
                    AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.PDorCBLRequestSeen);
                    }
                // A GoodCRC found on SOP' sets CableSOPRequestSeen to YES and skips the scan for
                // SOP'. Otherwise NO is written here, and the scan below can still change it.
                if ((objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.None), MsgList, MsgType.Good_CRC, SOP_TYPE.SOP_PRIME, 0, true, true, 0)) != null)
                    {
                    PDOElement eSop_Cap = new PDOElement();
                    eSop_Cap.ParamValue = 1;
                    eSop_Cap.Desc = "YES";
                    eSop_Cap.DecValue = 1;
                    AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.CableSOPRequestSeen);
                    bisSop1found = true;
                    }
                else
                    if ((objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.None), MsgList, MsgType.Good_CRC, SOP_TYPE.SOP_PRIME, 0, true, true, 0)) == null)
                    {//Update Status explicitly as Byte values are not reset at the beginning
                    PDOElement eSop_Cap = new PDOElement();
                    eSop_Cap.ParamValue = 0;
                    eSop_Cap.Desc = "NO";
                    eSop_Cap.DecValue = 0;
                    AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.CableSOPRequestSeen);
                    }

                // A GoodCRC found on SOP'' sets Cable_SOP_Capable to YES, using the same pattern
                // as SOP'.
                if ((objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.None), MsgList, MsgType.Good_CRC, SOP_TYPE.SOP_PRIME_PRIME, 0, true, true, 0)) != null)
                    {
                    PDOElement eSop_Cap = new PDOElement();
                    eSop_Cap.ParamValue = 1;
                    eSop_Cap.Desc = "YES";
                    eSop_Cap.DecValue = 1;
                    AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.Cable_SOP_Capable);
                    bisSop2found = true;
                    }
                else
                    if ((objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.None), MsgList, MsgType.Good_CRC, SOP_TYPE.SOP_PRIME_PRIME, 0, true, true, 0)) == null)
                    {//Update Status explicitly as Byte values are not reset at the beginning
                    PDOElement eSop_Cap = new PDOElement();
                    eSop_Cap.ParamValue = 0;
                    eSop_Cap.Desc = "NO";
                    eSop_Cap.DecValue = 0;
                    AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.Cable_SOP_Capable);
                    }

                // Fallback scan: any DUT message on SOP' or SOP'' marks the matching field YES,
                // but only if GoodCRC detection did not already do so.
                for (int i = 0; i < MsgList.Count; i++)
                    {
                    if (MsgList[i].IsTesterMsg == false)
                        {
                        if (bisSop1found == false)
                            {
                            if (MsgList[i].sopType == SOP_TYPE.SOP_PRIME)
                                {
                                PDOElement eSop_Cap = new PDOElement();
                                eSop_Cap.ParamValue = 1;
                                eSop_Cap.Desc = "YES";
                                eSop_Cap.DecValue = 1;
                                AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.CableSOPRequestSeen);
                                bisSopfound = true;
                                }
                            }
                        if (bisSop2found == false)
                            {
                            if (MsgList[i].sopType == SOP_TYPE.SOP_PRIME_PRIME)
                                {
                                PDOElement eSop_Cap = new PDOElement();
                                eSop_Cap.ParamValue = 1;
                                eSop_Cap.Desc = "YES";
                                eSop_Cap.DecValue = 1;
                                AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.Cable_SOP_Capable);
                                bisSop1_2found = true;
                                }
                            }
                        }
                    }
                // Either field that neither method detected is written as NO once more, so its
                // last written value is NO.
                if (bisSopfound == false && bisSop1found == false)
                    {
                    PDOElement eSop_Cap = new PDOElement();
                    eSop_Cap.ParamValue = 0;
                    eSop_Cap.Desc = "NO";
                    eSop_Cap.DecValue = 0;
                    AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.CableSOPRequestSeen);
                    }
                if (bisSop1_2found == false && bisSop2found == false)
                    {
                    PDOElement eSop_Cap = new PDOElement();
                    eSop_Cap.ParamValue = 0;
                    eSop_Cap.Desc = "NO";
                    eSop_Cap.DecValue = 0;
                    AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.Cable_SOP_Capable);
                    }

                // SOP_Debug and SOP_Debug_Debug are detected only by GoodCRC lookup, with no
                // message scan.
                if ((objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.None), MsgList, MsgType.Good_CRC, SOP_TYPE.SOP_Debug, 0, true, true, 0)) != null)
                    {
                    PDOElement eSop_Cap = new PDOElement();
                    eSop_Cap.ParamValue = 1;
                    eSop_Cap.Desc = "YES";
                    eSop_Cap.DecValue = 1;
                    AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.Cable_SOPD_DEBUG_Capable);
                    }
                else
                    if ((objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.None), MsgList, MsgType.Good_CRC, SOP_TYPE.SOP_Debug, 0, true, true, 0)) == null)
                    {
                    PDOElement eSop_Cap = new PDOElement();
                    eSop_Cap.ParamValue = 0;
                    eSop_Cap.Desc = "NO";
                    eSop_Cap.DecValue = 0;
                    AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.Cable_SOPD_DEBUG_Capable);
                    }

                if ((objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.None), MsgList, MsgType.Good_CRC, SOP_TYPE.SOP_Debug_Debug, 0, true, true, 0)) != null)
                    {
                    PDOElement eSop_Cap = new PDOElement();
                    eSop_Cap.ParamValue = 1;
                    eSop_Cap.Desc = "YES";
                    eSop_Cap.DecValue = 1;
                    AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.Cable_SOPDD_DEBUG_Capable);
                    }
                else
                    if ((objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.None), MsgList, MsgType.Good_CRC, SOP_TYPE.SOP_Debug_Debug, 0, true, true, 0)) == null)
                    {
                    PDOElement eSop_Cap = new PDOElement();
                    eSop_Cap.ParamValue = 0;
                    eSop_Cap.Desc = "NO";
                    eSop_Cap.DecValue = 0;
                    AddVIFElementTypeToCompModel_Status(eSop_Cap, USB_PD_Module_C2_Enums.Cable_SOPDD_DEBUG_Capable);
                    }
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD_ProductCapabilities : ValidateSOP() -> ", ex);
                }
            }

        /// <summary>
        /// 0 maps to NO, 1 to YES, and any other value, for example 2, to ERROR.
        /// </summary>
        public Status GetVifModelSelectStatus(uint iVal)
            {
            Status eSt = Status.ERROR;
            if (iVal == 0)
                eSt = Status.NO;
            else if (iVal == 1)
                eSt = Status.YES;
            return eSt;

            }

        /// <summary>
        /// Turns the SVID settings list into one complex type per SVID, holding the SVID value,
        /// mode-fixed flag, mode range and a per-mode list. Cable DUTs and port DUTs use different
        /// enums. A null list writes nothing.
        /// </summary>
        public void UpdateSVIDInfo(List<PD_VI_SVIDInfo> svidlist)
            {
            try
                {
                if (svidlist != null)
                    {
                    Dictionary<int, VIFComplexType> DelloModeEntered = new Dictionary<int, VIFComplexType>();
                    VIFComplexType sonkPowerMode = new VIFComplexType();
                    // Each SVID is stored under its list index. For example, three settings give
                    // entries 0, 1 and 2.
                    for (int SVIDIndex = 0; SVIDIndex < svidlist.Count; SVIDIndex++)
                        {
                        VIFComplexType vdmSvid = new VIFComplexType();
                        PD_VI_SVIDInfo svidinfo = svidlist[SVIDIndex];
                        // Cable DUTs use the cable SVID enums. Every other DUT type uses the port
                        // enums.
                        if (ModuleHelper.DUTType == USBPDDeviceType.Cable)
                            {
                            PDOElement eCableSVID = new PDOElement();
                            eCableSVID.ParamValue = (uint)svidinfo.SVIDValue;
                            eCableSVID.DecValue = svidinfo.SVIDValue;

                            // Attempts_USB_SVID is in the hex list, so the SVID is written as four
                            // hex digits.
                            AddVIFElementTypeToComplex_int(vdmSvid, eCableSVID, USB_PD_Module_C2_Enums.Attempts_USB_SVID);
                            
                            PDOElement eFixedModeCable = new PDOElement();
                            // AUTO maps to 1 and MANUAL to 0. Any other SelectStatus leaves the
                            // element at its default values.
                            if (svidinfo.IsModeFixed == SelectStatus.AUTO)
                                {
                                eFixedModeCable.DecValue = 1;
                                eFixedModeCable.ParamValue = 1;
                                }
                            else if (svidinfo.IsModeFixed == SelectStatus.MANUAL)
                                {
                                eFixedModeCable.DecValue = 0;
                                eFixedModeCable.ParamValue = 0;
                                }
                            AddVIFElementTypeToComplex_Status(vdmSvid, eFixedModeCable, USB_PD_Module_C2_Enums.DirectSVIDTest_DFPUFP);

                            // The mode minimum and maximum are written as decimal values.
                            PDOElement eModeMinCbl = new PDOElement();
                            eModeMinCbl.DecValue = svidinfo.iModeMin;
                            eModeMinCbl.ParamValue = (uint)svidinfo.iModeMin;
                            AddVIFElementTypeToComplex_int(vdmSvid, eModeMinCbl, USB_PD_Module_C2_Enums.VDM_Mode_Min);

                            PDOElement eModeMaxCbl = new PDOElement();
                            eModeMaxCbl.DecValue = svidinfo.iModeMax;
                            eModeMaxCbl.ParamValue = (uint)svidinfo.iModeMax;
                            AddVIFElementTypeToComplex_int(vdmSvid, eModeMaxCbl, USB_PD_Module_C2_Enums.VDMModeMax);

                            // The mode list is added only when the SVID has at least one mode.
                            if (svidinfo.ModeList.Count > 0)
                                {
                                VIFComplexType vdmModeList = new VIFComplexType();
                                for (int modeIndex = 0; modeIndex < svidinfo.ModeList.Count; modeIndex++)
                                    {
                                    VIFComplexType vdmMode = new VIFComplexType();
                                    VIFElementType eleVdmVal = new VIFElementType();
                                    PD_VI_SVIDModeInfo modeSVID = svidinfo.ModeList[modeIndex];

                                    PDOElement eElementModel = new PDOElement();
                                    // In AUTO mode, each mode's enter-enabled setting becomes 1 or
                                    // 0. Any other setting leaves the element at its default
                                    // values.
                                    if (svidinfo.IsModeFixed == SelectStatus.AUTO)
                                        {
                                        if (modeSVID.IsEnterEnabled == Status.YES)
                                            {
                                            eElementModel.DecValue = 1;
                                            eElementModel.ParamValue = 1;
                                            }
                                        else if (modeSVID.IsEnterEnabled == Status.NO)
                                            {
                                            eElementModel.DecValue = 0;
                                            eElementModel.ParamValue = 0;
                                            }
                                        }
                                    else
                                        {
                                        // In any mode other than AUTO, eElementModel keeps its
                                        // default values.
                                        PDOElement eElementDesc = new PDOElement();
                                        eElementDesc.DecValue = modeSVID.uiModeMask;
                                        eElementDesc.ParamValue = modeSVID.uiModeMask;
                                        
                                        PDOElement eModeValue = new PDOElement();
                                        eModeValue.DecValue = modeSVID.uiModeValue;
                                        eModeValue.ParamValue = modeSVID.uiModeValue;
                                       
                                        }

                                    // Each mode adds one status element to the shared list, in
                                    // ModeList order.
                                    AddVIFElementTypeToComplex_Status(vdmModeList, eElementModel, USB_PD_Module_C2_Enums.VDM_CBL_ModeEnterin10Seconds);
                                    }
                                // The finished mode list is nested inside this SVID's group.
                                AddVIFComplexTypeToComplexType(vdmModeList, vdmSvid);
                                }
                            }
                        else
                            {
                            // The port path mirrors the cable path, with the port enums. The SVID
                            // goes through the hex list as four hex digits.
                            PDOElement ePortSVID = new PDOElement();
                            ePortSVID.ParamValue = (uint)svidinfo.SVIDValue;
                            ePortSVID.DecValue = svidinfo.SVIDValue;
                            AddVIFElementTypeToComplex_int(vdmSvid, ePortSVID, USB_PD_Module_C2_Enums.DirectSVIDTest_DFPUFP_Port_DFP_UFP_SVID);

                            PDOElement eFixedModePort = new PDOElement();
                            // The same AUTO/MANUAL mapping as the cable path, stored under the
                            // port's mode-fixed enum.
                            if (svidinfo.IsModeFixed == SelectStatus.AUTO)
                                {
                                eFixedModePort.DecValue = 1;
                                eFixedModePort.ParamValue = 1;
                                }
                            else if (svidinfo.IsModeFixed == SelectStatus.MANUAL)
                                {
                                eFixedModePort.DecValue = 0;
                                eFixedModePort.ParamValue = 0;
                                }
                            AddVIFElementTypeToComplex_Status(vdmSvid, eFixedModePort, USB_PD_Module_C2_Enums.DirectSVIDTest_DFPUFP_Port_Is_Mode_Fixed);

                                // The port's mode minimum and maximum are written as decimal
                                // values.
                                PDOElement eModeMin = new PDOElement();
                                eModeMin.DecValue = svidinfo.iModeMin;
                                eModeMin.ParamValue = (uint)svidinfo.iModeMin;
                                AddVIFElementTypeToComplex_int(vdmSvid, 
                                    eModeMin, 
                                    USB_PD_Module_C2_Enums.DirectSVIDTest_DFPUFP_Port_DFP_UFP_Mode_Min);

                                PDOElement eModeMax = new PDOElement();
                                eModeMax.DecValue = svidinfo.iModeMax;
                                eModeMax.ParamValue = (uint)svidinfo.iModeMax;
                                AddVIFElementTypeToComplex_int(vdmSvid,
                                    eModeMax, 
                                    USB_PD_Module_C2_Enums.DirectSVIDTest_DFPUFP_Port_DFP_UFP_Mode_Max);

                            // The mode list for a port follows the same per-mode rules as the
                            // cable list.
                            if (svidinfo.ModeList.Count > 0)
                                {
                                VIFComplexType vdmModeList = new VIFComplexType();
                                for (int modeIndex = 0; modeIndex < svidinfo.ModeList.Count; modeIndex++)
                                    {
                                    VIFComplexType vdmMode = new VIFComplexType();
                                    VIFElementType eleVdmVal = new VIFElementType();

                                    PD_VI_SVIDModeInfo modeSVID = svidinfo.ModeList[modeIndex];

                                    PDOElement eElementModel = new PDOElement();
                                    if (svidinfo.IsModeFixed == SelectStatus.AUTO)
                                        {
                                        if (modeSVID.IsEnterEnabled == Status.YES)
                                            {
                                            eElementModel.DecValue = 1;
                                            eElementModel.ParamValue = 1;
                                            }
                                        else if (modeSVID.IsEnterEnabled == Status.NO)
                                            {
                                            eElementModel.DecValue = 0;
                                            eElementModel.ParamValue = 0;
                                            }
                                        }
                                    else
                                        {
                                        PDOElement eElementDesc = new PDOElement();
                                        eElementDesc.DecValue = modeSVID.uiModeMask;
                                        eElementDesc.ParamValue = modeSVID.uiModeMask;
                                        PDOElement eModeValue = new PDOElement();
                                        eModeValue.DecValue = modeSVID.uiModeValue;
                                        eModeValue.ParamValue = modeSVID.uiModeValue;
                                        }

                                    // Each port mode adds one status element under the port
                                    // mode-enable enum.
                                    AddVIFElementTypeToComplex_Status(vdmModeList, eElementModel, USB_PD_Module_C2_Enums.DirectSVIDTest_DFPUFP_Port_Mode_en);
                                    }
                                AddVIFComplexTypeToComplexType(vdmModeList,vdmSvid);
                                }
                            }
                        // The SVID group is added even when it has no mode list.
                        AddsopSVIDsToComponentModel(SVIDIndex, vdmSvid);
                        }
                    }
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : UpdateSVIDInfo() -> ", ex);
                }
            }

        /// <summary>
        /// Get VIFElement Elements from PD Parser - Non-Component Model Fields
        /// </summary>
        public void AddNonVIFElement(PDOElement pdoEle, USB_PD_Module_C2_Enums usbPdEnum)
            {
            // Writes to the model's non-component list rather than the component: Desc becomes the
            // decoded value and DecValue the spec. A null element is ignored.
            VIFElementType ele_Dat = new VIFElementType();
            if (pdoEle != null)
                {
                ele_Dat.Enum = usbPdEnum;
                ele_Dat.DecodedValue = pdoEle.Desc;
                ele_Dat.SpecValue = pdoEle.DecValue.ToString();
                ele_Dat.Units = MeasurementUnit.none;
                vifInfoModel.NonComponentVIFElements.Add(ele_Dat);
                }
            }

        /// <summary>
        /// Adding PD Dual Role Fields to Complex Model
        /// </summary>
        private void SetPDDualRoleFieldsToVIFComponent(USB_PD_Module_C2_Enums attEnum, bool isValid)
            {
            try
                {
                PDOElement pDualRolePowerDRP = new PDOElement();
                // true gives YES (1) and false gives NO (0), stored through the status converter
                // under the given enum.
                if (isValid)
                    {
                    pDualRolePowerDRP.Desc = Status.YES.DeclaredName();
                    pDualRolePowerDRP.ParamValue = 1;
                    pDualRolePowerDRP.DecValue = 1;
                    }
                else
                    {
                    pDualRolePowerDRP.Desc = Status.NO.DeclaredName();
                    pDualRolePowerDRP.ParamValue = 0;
                    pDualRolePowerDRP.DecValue = 0;
                    }
                AddVIFElementTypeToCompModel_Status(pDualRolePowerDRP, attEnum);
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                     "SetPDDualRoleFieldsToVIFComponent=>" + ex.ToString(), DebLogIdentifier.Internal);
                }
            }
        }
    }
