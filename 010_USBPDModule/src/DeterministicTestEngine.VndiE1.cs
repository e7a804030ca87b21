/*
 * Runs a Discover Identity check on the unit under test and compares the identity it reports with
 * the loaded vendor info file (VIF). For most device types a PD contract is simulated first; for
 * an EPR cable the tester is put into cable mode and the request goes out on SOP''. Both paths
 * record a baseline count of captured CC-line messages before the request, so later searches skip
 * older traffic. The first response's VDOs are then checked against VIF fields, and the outcome is
 * written to the test result object as Fail, Info or Incomplete. A second method builds and
 * triggers a dependent group of two firmware messages, waits for it to finish, then checks that
 * the captured message count changed.
 */
#region NameSpaces

using NorveVo;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using AppFrameWork;

#endregion NameSpaces

namespace USB_PDModule
{
    /// <summary>
    /// Class used for Test Execution of Deterministic Proximal USB PD Tests
    /// </summary>
    public partial class DeterministicTestEngine
    {
        #region VDM Messages

        /// <summary>
        /// TD_PD_VNDI_E1_VDM_Identity 
        ///Purpose: To test that the UUT is an USB PD product of the appropriate vintage that supports VDMs and provides an appropriate USB Vendor ID
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TD_PD_VNDI_E1_VDM_Identity(TestCaseDetails testObj)
        {
            // Stays false on every path except the TST_NA-supported branch, which returns true
            // directly; the verdict itself is carried by the test result object, not this value.
            bool iRetVal = false;
            try
            {
                // Baseline index into the captured CC-line list; message searches start from here,
                // so Discover Identity traffic from earlier in the session is not matched.
                int sopBaseCnt = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                // Discover Identity goes out on SOP for every device type except EPR cables, which
                // are addressed on SOP''.
                SOP_TYPE eSOP_Type_Discover_Id = SOP_TYPE.SOP;
                if (UUTtype == USBPDDeviceType.EPR_CABLE)
                    eSOP_Type_Discover_Id = SOP_TYPE.SOP_P_P;

                // Reused buffer that holds the VIF-versus-packet text for each mismatch message
                // below.
                string sValue = "";
                ReturnStatus stLocalRetVal = null;
                int PDCDelay = iPDCDelay;
                // Passed as null into the contract simulation, so no channel list is given for
                // this test.
                List<AppFrameWork.LSADC_Channel> channels = null;

                if (UUTtype != USBPDDeviceType.EPR_CABLE)
                {
                    // The returned status gates the rest of the test; when it is false, its PDC
                    // result and error text become the test outcome.
                    stLocalRetVal = objTstrComm.SimulatePDContract(ControllerConfigEnum.AdvertiseSourceRp,
                          m_RpValue, null, new Configure_PDC(MsgType.COLLISION),
                          testObj.DisplayName, false, channels, true, PDCDelay, 10, false, false, true,
                          false, false, true, true);
                }
                else
                {
                    // Cable path: the tester is set up for cable testing and the capture service
                    // is started with the cable channel list before the cable prerequisites are
                    // applied.
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);

                    Config_Cable_PreRequisites();

                    // A success status is built by hand so the cable path passes the shared status
                    // check that follows.
                    stLocalRetVal = new ReturnStatus(true);
                    stLocalRetVal.Status = true;
                    // The baseline is taken again after the cable prerequisites are configured, so
                    // only messages from the Discover Identity exchange are counted.
                    sopBaseCnt = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_PD_VNDI_E1_VDM_Identity(eSOP_Type_Discover_Id);
                    // Verifies that the captured message count has changed after the Discover
                    // Identity exchange before validation begins.
                    objTstrComm.VerifyChangeInMsgCount(1, 30, 1);
                }

                if (stLocalRetVal.Status)
                {
                    // Non-cable path: the baseline is taken after the contract is set up, so the
                    // search below begins with messages sent after the contract.
                    if (UUTtype != USBPDDeviceType.EPR_CABLE)
                        sopBaseCnt = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                    // The VIF is required for every comparison that follows; without it the test
                    // ends as Incomplete and the capture service is stopped before returning.
                    if (ModuleHelper.IsVIFLoaded == false)
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        testObj.TestResultObject.UpdateTestDesc($"Could not find Vendor Info file, please load Vendor info file and try again", -1);
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                        return false;
                    }

                    if (UUTtype == USBPDDeviceType.EPR_CABLE)
                    {
                        // Cable validation is delegated entirely to the cable-specific routine,
                        // which gets the baseline taken at the cable setup step.
                        Validate_TD_PD_VNDI_E1_VDM_Identity_Cable(testObj.TestResultObject, sopBaseCnt);
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                        return iRetVal;
                    }
                    else
                    {
                        // For non-cable devices the Discover Identity request is configured only
                        // here, after the contract and the VIF check have both succeeded.
                        Config_TD_PD_VNDI_E1_VDM_Identity(eSOP_Type_Discover_Id);
                    }

                    // Snapshot of the captured CC-line message list that every search below runs
                    // against.
                    List<PDMessage> ccPktList = objTstrComm.m_StrmSrv.GetCCLineMsg;

                    // Pattern used to find the Discover Identity request itself: initiator command
                    // type on SOP.
                    ValidateMsgSeq stRespDiscId = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, VDM_CMD_Type.VDM_INITIATOR,
                                                                                                true, 0, SOP_TYPE.SOP, 0, MsgType.COLLISION);

                    // Finds the Discover Identity request at or after the baseline index; a null
                    // result means the exchange was not captured and the test ends as Incomplete.
                    PDMessage objMsgCap = objHelperclass.Get_VDM_Message(ccPktList, stRespDiscId, eSOP_Type_Discover_Id, null,
                                                                                                sopBaseCnt);

                    if (UUTtype == USBPDDeviceType.EPR_CABLE)
                    {
                        stRespDiscId = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, VDM_CMD_Type.VDM_INITIATOR,
                                                                                                true, 0, SOP_TYPE.SOP_P_P, 0, MsgType.COLLISION);

                        objMsgCap = objHelperclass.Get_VDM_Message(ccPktList, stRespDiscId, SOP_TYPE.SOP_P_P, null, 0);
                    }

                    // Only a captured request lets the response be located and checked; its packet
                    // details are mapped into the result first.
                    if (objMsgCap != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(objMsgCap, testObj.TestResultObject);
                        // Pattern for the ACK response to Discover Identity, used below when
                        // TST_NA is not Supported.
                        ValidateMsgSeq stNAKRespValidate = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, VDM_CMD_Type.VDM_ACK,
                                                                                                false, 0, SOP_TYPE.SOP, 0, MsgType.COLLISION);

                        // Reads the TST_NA element from the VIF. When this element cannot be read,
                        // every identity check below is skipped and no further result is written.
                        Status? objTstNA = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TST_NA);
                        bool tstNAData = ModuleHelper.TryGetVIFElementStatus_New(objTstNA, testObj.TestResultObject, USB_PD_Module_C2_Enums.TST_NA, true);
                        int respInd = 0;

                        if (tstNAData)
                        {
                            // When TST_NA is Supported, a NAK is the expected answer. No response,
                            // or a NAK, gives Info; any other response gives Fail. The test then
                            // stops the service and returns true without running the VDO checks.
                            if (objTstNA == Status.Supported)
                            {
                                // The search starts one message past the captured request, so the
                                // request itself cannot be taken as its own response.
                                PDMessage objMsgTstNARsp = objHelperclass.GetPDMsgResponseFromList(ccPktList, objMsgCap.MsgInd + 1,
                                                                                                    stRespDiscId, out respInd, true);

                                if (objMsgTstNARsp == null)
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Info);
                                else
                                {
                                    testObj.TestResultObject.MapPacketDetails(objMsgTstNARsp, testObj.TestResultObject);
                                    if (objMsgTstNARsp.vdmCmd == VDM_CMD.DISCOVER_ID && objMsgTstNARsp.vdmCmdType == VDM_CMD_Type.VDM_NAK)
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Info);
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc($"DUT failed to send NAK for Discover_Id", -1);
                                    }
                                }

                                objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                                return true;
                            }

                            // Looks up the ACK response on SOP for devices and on SOP'' for
                            // cables, with no baseline index passed.
                            PDMessage objMsgUnSupp = null;
                            if (UUTtype != USBPDDeviceType.EPR_CABLE)
                                objMsgUnSupp = objHelperclass.Get_VDM_Message(ccPktList, stNAKRespValidate, SOP_TYPE.SOP, null);
                            else
                                objMsgUnSupp = objHelperclass.Get_VDM_Message(ccPktList, stNAKRespValidate, SOP_TYPE.SOP_P_P, null);

                            if (objMsgUnSupp != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(objMsgUnSupp, testObj.TestResultObject);

                                // Only an ACK carries identity VDOs; any other command type is
                                // reported as a Fail that includes the type's declared name.
                                if (objMsgUnSupp.vdmCmdType == VDM_CMD_Type.VDM_ACK)
                                {
                                    // The checks below read VDOs at indices 0 to 3, so fewer than
                                    // four VDOs ends the test as Fail before any of them is read.
                                    if (objMsgUnSupp.PdoList.Count < 4)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc($"Insufficient VDO's of Discover Id response", -1);
                                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                                        return false;
                                    }

                                    // VDO 0 is the ID header, whose VDM version field is checked
                                    // against the message header.
                                    PDOData VDO1_RespId = objMsgUnSupp.PdoList[0];
                                    PDOElement VDM_VERS_Rsp = VDO1_RespId.GetPDOElement(PDOEnum.VDM_VERS, "");

                                    // Used only in the mismatch text: 2 when the header reports
                                    // version field 2, otherwise 1.
                                    int verDisId = 1;
                                    PDOData msgCapData = UsbPDHelper.GetHeaderDetails(objMsgUnSupp.Header, objMsgUnSupp.sopType,
                                                                                                objMsgUnSupp.msgType);
                                    PDOElement msgCapVer = msgCapData.GetPDOElement(PDOEnum.VDO1_VDM_VERSION, "");
                                    if (msgCapVer.ParamValue == 2)
                                        verDisId = 2;

                                    // The response VDO's version must equal the header's version
                                    // field minus one. For example, a header value of 2 expects
                                    // VDM_VERS 1; any other value gives Fail.
                                    if (VDM_VERS_Rsp.ParamValue != (msgCapVer.ParamValue - 1))
                                    {
                                        sValue = $"VDM version(VIF): {verDisId} , " +
                                                                    $"VDM version(PD packet) {VDM_VERS_Rsp.ParamValue}";

                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc($"Invalid Structured VDM version {sValue}", -1);
                                    }

                                    // VDO 1 holds the product type, vendor ID, modal operation and
                                    // USB host/device flags compared below.
                                    PDOData VDO2_Product = objMsgUnSupp.PdoList[1];
                                    PDOElement RspVProdType = VDO2_Product.GetPDOElement(PDOEnum.VDO2_PTYPE, "");
                                    PDOElement VID = VDO2_Product.GetPDOElement(PDOEnum.VDO2_VID, "");
                                    PDOElement RspModalOp = VDO2_Product.GetPDOElement(PDOEnum.VDO2_MODAL_OP, "");
                                    PDOElement RspUsbHost = VDO2_Product.GetPDOElement(PDOEnum.VDO2_USB_HOST, "");
                                    PDOElement RspUsbDevice = VDO2_Product.GetPDOElement(PDOEnum.VDO2_USB_DEVICE, "");

                                    VDM_PRODUCT_Type_UFP? vifProd = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_PRODUCT_TYPE);

                                    // A missing VIF product type falls back to Res_7, so the
                                    // comparison still runs against that value.
                                    if (!vifProd.HasValue)
                                        vifProd = VDM_PRODUCT_Type_UFP.Res_7;

                                    // The check is skipped when the VIF product type is
                                    // UUT_VCONN_POWERED. Otherwise the enum's integer value must
                                    // equal the raw product type field in the packet.
                                    if ((vifProd != VDM_PRODUCT_Type_UFP.UUT_VCONN_POWERED && (int)vifProd != (int)RspVProdType.ParamValue))
                                    {
                                        sValue = $"Product type(VIF): {vifProd?.DeclaredName()} " +
                                                                    $".Product type(PD packet): {RspVProdType.ParamValue}";

                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc($"DUT's Product type mismatch with" +
                                                                                                            $" respect to VI file {sValue}", -1);
                                    }

                                    VIFElementClass objVendorID = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VENDOR_ID);

                                    var venData = ModuleHelper.TryGetVIFElementStatus_New(objVendorID, testObj.TestResultObject, USB_PD_Module_C2_Enums.VENDOR_ID, true);

                                    // The vendor ID is compared only when the VIF element could be
                                    // read; the VIF SpecVal must equal the packet's VID field.
                                    if (venData)
                                    {
                                        if (VID.ParamValue != objVendorID.SpecVal)
                                        {
                                            sValue = $"Vendor ID: VIF = {objVendorID.SpecVal} ," +
                                                                        $" PD packet = {VID.ParamValue}";

                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc($"DUT's Vendor ID mismatch with respect" +
                                                                                                    " to VI file " + sValue, -1);
                                        }
                                    }

                                    Status? objModal = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.MODAL_OPERATION);

                                    // A missing VIF modal-operation value defaults to Supported
                                    // before the status read, so an absent entry is compared as
                                    // Supported.
                                    if (!objModal.HasValue)
                                        objModal = Status.Supported;

                                    var modalData = ModuleHelper.TryGetVIFElementStatus_New(objModal, testObj.TestResultObject, USB_PD_Module_C2_Enums.MODAL_OPERATION, true);

                                    if (modalData)
                                    {
                                        // Modal operation is compared by declared name, uppercased
                                        // on both sides. The packet bit is cast to Status to get
                                        // its name.
                                        if ((objModal?.DeclaredName() ?? "").ToUpper() != ((Status)RspModalOp.ParamValue).DeclaredName().ToUpper())
                                        {
                                            sValue = $"Modal operation: VIF = {(objModal?.DeclaredName() ?? "").ToUpper()} , PD packet = {((Status)RspModalOp.ParamValue).DeclaredName()}";

                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc($"DUT's Modal Operation Supported mismatch with respect to VI file {sValue}", -1);
                                        }
                                    }
                                    else
                                    {
                                        // A failed read of the modal-operation element counts as a
                                        // Fail here, unlike the other elements, which are just
                                        // skipped.
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc($"Expected VIF field {USB_PD_Module_C2_Enums.MODAL_OPERATION.DeclaredName()} is missing", -1);
                                    }

                                    // Reads the VIF UsbCommCapableAsUsbDevice element and compares
                                    // it by declared name with the packet's VDO2_USB_HOST field.
                                    Status? objDataHost = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.UsbCommCapableAsUsbDevice);

                                    var dataHost = ModuleHelper.TryGetVIFElementStatus_New(objDataHost, testObj.TestResultObject, USB_PD_Module_C2_Enums.UsbCommCapableAsUsbDevice, true);

                                    if (dataHost)
                                    {
                                        if ((objDataHost?.DeclaredName() ?? "").ToUpper() != ((Status)RspUsbHost.ParamValue).DeclaredName().ToUpper())
                                        {
                                            sValue = $"Data capable as USB host mismatch: VIF = {objDataHost?.DeclaredName()} , PD packet = {((Status)RspUsbHost.ParamValue).DeclaredName()}";
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc(sValue, -1);
                                        }

                                    }

                                    // Reads the VIF USBCommCapableAsUsbHost element and compares
                                    // it by declared name with the packet's VDO2_USB_DEVICE field.
                                    Status? objDataDev = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USBCommCapableAsUsbHost);

                                    var dataDev = ModuleHelper.TryGetVIFElementStatus_New(objDataDev, testObj.TestResultObject, USB_PD_Module_C2_Enums.USBCommCapableAsUsbHost, true);
                                    if (dataDev)
                                    {
                                        if ((objDataDev?.DeclaredName() ?? "").ToUpper() != ((Status)RspUsbDevice.ParamValue).DeclaredName().ToUpper())
                                        {
                                            sValue = $"VIF = {(objDataDev?.DeclaredName() ?? "").ToUpper()} , PD packet = {((Status)RspUsbDevice.ParamValue).DeclaredName()}";

                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc($"DUT's Data capable as USB device mismatch with respect to VI file {sValue}", -1);
                                        }
                                    }

                                    // VDO 2 holds the XID, compared numerically with the VIF XID
                                    // SpecVal when that element can be read.
                                    PDOData VDO3_CERT = objMsgUnSupp.PdoList[2];
                                    PDOElement XID = VDO3_CERT.GetPDOElement(PDOEnum.VDO3_XID, "");

                                    VIFElementClass objXID = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.XID);

                                    var xid = ModuleHelper.TryGetVIFElementStatus_New(objXID, testObj.TestResultObject, USB_PD_Module_C2_Enums.XID, true);

                                    if (xid)
                                    {
                                        if (XID.ParamValue != objXID.SpecVal)
                                        {
                                            if (XID.ParamValue != objXID.SpecVal)
                                            {
                                                sValue = $"VIF = {objXID.SpecVal} , PD packet = {XID.ParamValue}";

                                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                testObj.TestResultObject.UpdateTestDesc($"DUT's XID mismatch with respect to VI file {sValue}", -1);
                                            }
                                        }

                                    }
                                    // VDO 3 holds the product ID and the BCD device value; each is
                                    // compared numerically with its own VIF SpecVal.
                                    PDOData VDO4_Product = objMsgUnSupp.PdoList[3];
                                    PDOElement ProdID = VDO4_Product.GetPDOElement(PDOEnum.VDO4_PID, "");
                                    PDOElement BcdID = VDO4_Product.GetPDOElement(PDOEnum.VDO4_BCD, "");

                                    VIFElementClass objVendorPID = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PID);

                                    var pid = ModuleHelper.TryGetVIFElementStatus_New(objVendorPID, testObj.TestResultObject, USB_PD_Module_C2_Enums.PID, true);

                                    if (pid)
                                    {
                                        if (ProdID.ParamValue != objVendorPID.SpecVal)
                                        {
                                            sValue = $"VIF = {objVendorPID.SpecVal} , PD packet = {ProdID.ParamValue}";

                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc($"DUT's PID mismatch with respect to VI file {sValue}", -1);
                                        }

                                    }

                                    VIFElementClass objBCDID = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.BCD_ID);

                                    var BCD = ModuleHelper.TryGetVIFElementStatus_New(objBCDID, testObj.TestResultObject, USB_PD_Module_C2_Enums.BCD_ID, true);

                                    if (BCD)
                                    {
                                        if (BcdID.ParamValue != objBCDID.SpecVal)
                                        {
                                            sValue = $"VIF = {objBCDID.SpecVal} , PD packet = {BcdID.ParamValue}";

                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc($"DUT's BCD ID mismatch with respect to VI file {sValue}", -1);
                                        }

                                    }
                                }
                                else
                                {
                                    // A non-ACK response (for example a NAK or BUSY) means
                                    // identity data was not given, so the test fails.
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc($"DUT responded with" +
                                                                                            $" Discover-Id {objMsgUnSupp.vdmCmdType.DeclaredName()} message", -1);
                                }
                            }
                            else
                            {
                                // No ACK-pattern response was found in the captured list.
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc($"DUT not responded to Discover id message", -1);
                            }

                            // Each failed comparison above sets Fail but does not stop the test,
                            // so several mismatches can be reported; if none did, the result
                            // becomes Info.
                            if (testObj.TestResultObject.TestResult != (int)AppFrameWork.TestResult.Fail)
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Info);
                        }
                    }
                    else
                    {
                        // The request was not found after the baseline, which points to a setup
                        // problem rather than a failure of the device.
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        testObj.TestResultObject.UpdateTestDesc("Could not able to capture Discover-Id " +
                                                                                            "message, please verify setup and rerun", -1);
                    }
                }
                else
                {
                    // The contract simulation failed, so its own result and error text are passed
                    // on as the test outcome.
                    testObj.TestResultObject.UpdateTestResult(stLocalRetVal.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(stLocalRetVal.GetError(), -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged to the debug logger; the test result object is not
                // updated here.
                iRetVal = false;

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error,
                                                        "DeterministicTestEngine->TD_PD_VNDI_E1_VDM_Identity() " + ex,
                                                                                                AppFrameWork.DebLogIdentifier.Mode1);
            }

            // Runs after normal completion and after a caught exception, so the capture service is
            // stopped on both paths; early returns stop it themselves.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return iRetVal;
        }

        /// <summary>
        /// Sends two VDM messages back to back as one dependent firmware group on the given SOP,
        /// then waits for them and checks that the capture count changed.
        /// </summary>
        public bool Config_TD_PD_VNDI_E2_VDM_Identity(SOP_TYPE soptype)
        {
            bool iRetVal = false;
            // Tester communication stays off while the group is built and is turned on again only
            // just before the group is configured.
            objTester.IsTesterCommEn = false;
            FwMsgGrp stFwMsg = null;

            try
            {
                stFwMsg = new FwMsgGrp();
                // Dependent group: the messages are sent as one sequence in list order rather than
                // one at a time.
                stFwMsg.cfgType = FwMsgCfgType.MsgGroup_Dependent;
                FwMsgCfg stSrcFwMsg = new FwMsgCfg(true, true, soptype, false);


                // Both messages use the same 200 timer value and the same header arguments; only
                // their payload word differs.
                stSrcFwMsg.TxTimer = 200;
                stSrcFwMsg.UpdateHeader(4175, 1, 1);
                stSrcFwMsg.UpdatePayload(new List<uint> { 0xFF008001 });
                stFwMsg.msgList.Add(stSrcFwMsg);

                FwMsgCfg stDCfgFwMsg = new FwMsgCfg(true, true, soptype, false);
                stDCfgFwMsg.TxTimer = 200;
                stDCfgFwMsg.UpdateHeader(4175, 1, 1);
                stDCfgFwMsg.UpdatePayload(new List<uint> { 0xFF008002 });
                stFwMsg.msgList.Add(stDCfgFwMsg);

                objTester.IsTesterCommEn = true;

                // The group must be loaded as a firmware template before the trigger command,
                // which sends the loaded group.
                objTester.ConfigGroupMsgs(stFwMsg, FwMsgGroupCategory.TemplateConfig_FwMsg);
                objTester.SetControllerConfiguration(ControllerConfigEnum.TriggerFwMsgGroup);

                // Waits for the group's total transmit and receive time, then checks the capture
                // count before returning.
                objTstrComm.WaitFor(stFwMsg.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 30, 2);
            }
            catch (Exception ex)
            {
                // Exceptions are logged only; no test result is updated here.
                iRetVal = false;

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error,
                                                      "DeterministicTestEngine->TD_PD_VNDI_E1_VDM_Identity() " + ex,
                                                                                              AppFrameWork.DebLogIdentifier.Mode1);
            }
            // The return value stays false on every path, so the outcome must be read from the
            // captured message stream.
            return iRetVal;
        }

        #endregion
    }
}
