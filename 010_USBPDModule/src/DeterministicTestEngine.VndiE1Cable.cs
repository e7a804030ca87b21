/*
 * Checks a cable's reply to a Discover Identity request against the values declared in the VIF. It
 * finds the SOP' Discover Identity request in the captured CC-line traffic. It then finds the ACK
 * reply: on SOP' when the unit under test is a cable, and on SOP otherwise. The first five VDOs of
 * that reply are walked field by field, and each field is compared with the matching static port
 * element of the VIF model only when the VIF status check for that element succeeds. Mismatches
 * add a FAIL and a description to testObj, a missing request gives ABORT, and any exception is
 * only written to the debug log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Forms;

using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using BeltaRex;

namespace USB_PDModule
{
    /// <summary>
    /// This class is used to perform deterministic test cases of USB PD.
    /// </summary>
    public partial class DeterministicTestEngine
    {
        #region TD_PD_VNDI_E1
        /// <summary>
        /// This method is used to validate response of discover identity cable
        /// </summary>
        public void Validate_TD_PD_VNDI_E1_VDM_Identity_Cable(PDTestResult testObj, int iPrevInd)
        {
            // The whole check runs inside one try block, so an exception from a lookup, cast or
            // index below stops the remaining checks and goes to the catch at the end.
            try
            {
                // Set to true by the checks that write FAIL together with it; the PASS at the end
                // of the try block is written only while it stays false.
                bool isFail = false;
                // Both the request and the reply are searched for in this one list of messages
                // captured on the CC line.
                List<PDMessage> srcMsgCollction = objTstrComm.m_StrmSrv.GetCCLineMsg;

                // Criteria for the cable request: a Discover Identity VDM of the initiator type,
                // addressed to SOP'.
                ValidateMsgSeq valObj = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.INITIATOR, true, 0, SOP_TYPE.SOP_PRIME);
                PDMessage srcMsg = objHelperclass.Get_VDM_Message(srcMsgCollction, valObj, SOP_TYPE.SOP_PRIME, null, iPrevInd);

                // The criteria are built again and the search is repeated without iPrevInd; srcMsg
                // keeps only the result of this second search, and that result decides the rest of
                // the method.
                valObj = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.INITIATOR, true, 0, SOP_TYPE.SOP_PRIME);
                srcMsg = objHelperclass.Get_VDM_Message(srcMsgCollction, valObj, SOP_TYPE.SOP_PRIME, null);

                // Without a captured request the reply cannot be judged, so the else branch below
                // ends the test as ABORT rather than FAIL.
                if (srcMsg != null)
                {
                    testObj.MapPacketDetails(srcMsg, testObj);

                    // Criteria for the reply: a Discover Identity ACK. The SOP type is not set
                    // here; it is passed to the search call below instead.
                    ValidateMsgSeq valObj2 = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.RESP_ACK, false, 0);
                    PDMessage capMsg = null;
                    // A cable under test is searched for on SOP', the same address the request
                    // used; for any other device type the reply is searched for on SOP.
                    if (UUTtype != USBPDDeviceType.DEVICE_CABLE)
                        capMsg = objHelperclass.Get_VDM_Message(srcMsgCollction, valObj2, SOP_TYPE.SOP, null);
                    else
                        capMsg = objHelperclass.Get_VDM_Message(srcMsgCollction, valObj2, SOP_TYPE.SOP_PRIME, null);
                    // If the capture holds no matching reply, the test is a FAIL, reported in the
                    // else branch below.
                    if (capMsg != null)
                    {
                        testObj.MapPacketDetails(capMsg, testObj);

                        // The criteria asked for RESP_ACK, yet the returned message's command type
                        // is checked again; the else branch reports any other type by its declared
                        // name.
                        if (capMsg.vdmCmdType == VDM_CMD_Type.RESP_ACK)
                        {
                            // The checks below read VDOs at indices 0 to 4, so a reply with fewer
                            // than five VDOs fails at once and returns. Returning here also skips
                            // the final PASS.
                            if (capMsg.PdoList.Count < 5)
                            {
                                isFail = true;
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("Insufficient VDO's of Discover Id response");
                                return;
                            }
                            // The structured VDM version is read from the message header, decoded
                            // using the message's SOP type and message type.
                            PDOData svdmData = UsbPDHelper.GetHeaderDetails(capMsg.Header, capMsg.sopType, capMsg.msgType);
                            PDOElement svdmVer = svdmData.GetPDOElement(PDOEnum.VDM_Version_Structured);

                            PDOData stVdmData1 = capMsg.PdoList[0];
                            PDOElement svdmRes = stVdmData1.GetPDOElement(PDOEnum.VDM_Version_Minor);
                            // The minor version field of the first VDO must be one less than the
                            // structured version from the header. For example, a header value of 1
                            // requires 0 in the VDO. Any other value is a FAIL that does not stop
                            // the later checks.
                            if (svdmRes.ParamValue != svdmVer.ParamValue - 1)
                            {
                                isFail = true;
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("Invalid Structured VDM version");
                            }

                            // The second VDO supplies five fields: product type, vendor ID, the
                            // modal operation flag and the two USB data capability flags. Each is
                            // checked against the VIF below.
                            PDOData stVdmData2 = capMsg.PdoList[1];
                            PDOElement prdctTyp = stVdmData2.GetPDOElement(PDOEnum.ProductType_Cable);
                            PDOElement usbVndID = stVdmData2.GetPDOElement(PDOEnum.USB_Vendor_ID);
                            PDOElement devModeSup = stVdmData2.GetPDOElement(PDOEnum.IsModalOpSupported);
                            PDOElement usbHstCap = stVdmData2.GetPDOElement(PDOEnum.Data_Capable_as_USB_HOST);
                            PDOElement usbDevCap = stVdmData2.GetPDOElement(PDOEnum.Data_Capable_as_USB_Device);

                            // Reused by each mismatch message below to hold the VIF value and the
                            // packet value side by side.
                            string val = "";
                            // The expected product type is read from the VIF static port elements
                            // as a nullable enum. cblType is also used near the end to decide
                            // whether the active-cable check runs.
                            VDM_PRODUCT_Type_Cable? cblType = (VDM_PRODUCT_Type_Cable?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PRODUCT_TYPE_CABLE_SOP);

                            // Each comparison in this method runs only when
                            // TryGetVIFElementStatus_New returns true for its VIF element; when it
                            // returns false, that field is not compared.
                            if (ModuleHelper.TryGetVIFElementStatus_New(cblType, testObj, USB_PD_Module_C2_Enums.PRODUCT_TYPE_CABLE_SOP, true))
                            {
                                // Both sides are compared as nullable unsigned values. On a
                                // mismatch, both are turned into declared enum names so the
                                // description shows readable product types.
                                if (prdctTyp.ParamValue != (uint?)cblType)
                                {
                                    val = "VIF: " + cblType?.DeclaredName() + " ,PD packet: " + ((VDM_PRODUCT_Type_Cable)prdctTyp.ParamValue).DeclaredName();
                                    isFail = true;
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("DUT's Product type mismatch with respect to VI file " + val);
                                }
                            }

                            // Numeric VIF elements are read as VIFElementClass and compared
                            // through SpecVal rather than cast to an enum.
                            VIFElementClass UVID = (VIFElementClass)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_SVID);
                            if (ModuleHelper.TryGetVIFElementStatus_New(UVID, testObj, USB_PD_Module_C2_Enums.USB_SVID, true))
                            {
                                if (usbVndID.ParamValue != UVID.SpecVal)
                                {
                                    val = "VIF: " + UVID.SpecVal.ToString() + " ,PD packet: " + usbVndID.ParamValue.ToString();
                                    isFail = true;
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("DUT's Vendor ID mismatch with respect to VI file " + val);
                                }
                            }

                            Status? mos = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.MOS);
                            if (ModuleHelper.TryGetVIFElementStatus_New(mos, testObj, USB_PD_Module_C2_Enums.MOS, true))
                            {
                                // The packet flag and the VIF status are compared as text. The
                                // packet value is cast to UUT_IsSupported and written with
                                // ToString, then compared with the declared name of the VIF
                                // Status, or with an empty string when the VIF value is null. The
                                // check relies on the two enums producing matching names.
                                if (((UUT_IsSupported)devModeSup.ParamValue).ToString() != (mos?.DeclaredName() ?? ""))
                                {
                                    val = "VIF: " + mos?.DeclaredName() + " ,PD packet: " + ((UUT_IsSupported)devModeSup.ParamValue).ToString();
                                    isFail = true;
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("DUT's Modal Operation Supported mismatch with respect to VI file " + val);
                                }
                            }

                            Status? UsbHstCCbl = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DATA_CAP_AS_USB_HOST_CABLE);
                            if (ModuleHelper.TryGetVIFElementStatus_New(UsbHstCCbl, testObj, USB_PD_Module_C2_Enums.DATA_CAP_AS_USB_HOST_CABLE, true))
                            {
                                // Same text comparison as the modal operation flag, applied to the
                                // host data capability.
                                if (((UUT_IsSupported)usbHstCap.ParamValue).ToString() != (UsbHstCCbl?.DeclaredName() ?? ""))
                                {
                                    val = "VIF: " + UsbHstCCbl?.DeclaredName() + " ,PD packet: " + ((UUT_IsSupported)usbHstCap.ParamValue).ToString();
                                    isFail = true;
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("DUT's Data capable as USB Host mismatch with respect to VI file " + val);
                                }
                            }

                            Status? UsbDevice = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DATA_CAP_AS_USB_DEVICE);

                            if (ModuleHelper.TryGetVIFElementStatus_New(UsbDevice, testObj, USB_PD_Module_C2_Enums.DATA_CAP_AS_USB_DEVICE, true))
                            {
                                if (((UUT_IsSupported)usbDevCap.ParamValue).ToString() != (UsbDevice?.DeclaredName() ?? ""))
                                {
                                    val = "VIF: " + UsbDevice?.DeclaredName() + " ,PD packet: " + ((UUT_IsSupported)usbDevCap.ParamValue).ToString();
                                    isFail = true;
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("DUT's Data capable as USB device mismatch with respect to VI file " + val);
                                }
                            }

                            // Only the XID is read from the third VDO, and it is compared with the
                            // VIF numeric value.
                            PDOData stVdmData3 = capMsg.PdoList[2];
                            PDOElement dXID = stVdmData3.GetPDOElement(PDOEnum.CABLE_XID);
                            VIFElementClass cXID = (VIFElementClass)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_XID);
                            if (ModuleHelper.TryGetVIFElementStatus_New(cXID, testObj, USB_PD_Module_C2_Enums.CABLE_XID, true))
                            {
                                if (dXID.ParamValue != cXID.SpecVal)
                                {
                                    val = "VIF: " + cXID.SpecVal.ToString() + " ,PD packet: " + dXID.ParamValue.ToString();
                                    isFail = true;
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("DUT's XID mismatch with respect to VI file " + val);
                                }
                            }

                            // The fourth VDO holds both the product ID and bcdDevice. Each is
                            // checked against its own VIF element, so one can fail while the other
                            // passes.
                            PDOData stVdmData4 = capMsg.PdoList[3];
                            PDOElement pid = stVdmData4.GetPDOElement(PDOEnum.PID);
                            PDOElement dcdXID = stVdmData4.GetPDOElement(PDOEnum.bcdDevice);
                            VIFElementClass PID = (VIFElementClass)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PID);
                            if (ModuleHelper.TryGetVIFElementStatus_New(PID, testObj, USB_PD_Module_C2_Enums.PID, true))
                            {
                                if (pid.ParamValue != PID.SpecVal)
                                {
                                    val = "VIF: " + PID.SpecVal.ToString() + " ,PD packet: " + pid.ParamValue.ToString();
                                    isFail = true;
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("DUT's PID mismatch with respect to VI file " + val);
                                }
                            }
                            VIFElementClass bcdDevice = (VIFElementClass)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.bcdDevice);
                            if (ModuleHelper.TryGetVIFElementStatus_New(bcdDevice, testObj, USB_PD_Module_C2_Enums.bcdDevice, true))
                            {
                                if (dcdXID.ParamValue != bcdDevice.SpecVal)
                                {
                                    val = "VIF: " + bcdDevice.SpecVal.ToString() + " ,PD packet: " + dcdXID.ParamValue.ToString();
                                    isFail = true;
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("DUT's BCD ID mismatch with respect to VI file " + val);
                                }
                            }

                            // The fifth VDO is the cable VDO, and every remaining check reads a
                            // field from it.
                            PDOData stVdmData5 = capMsg.PdoList[4];
                            PDOElement cbHWver = stVdmData5.GetPDOElement(PDOEnum.Cable_HW_Version);
                            VIFElementClass cHWver = (VIFElementClass)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Cable_HW_Version);
                            if (ModuleHelper.TryGetVIFElementStatus_New(cHWver, testObj, USB_PD_Module_C2_Enums.Cable_HW_Version, true))
                            {
                                // These cable VDO checks write FAIL and a description directly,
                                // without setting isFail.
                                if (cbHWver.ParamValue != cHWver.SpecVal)
                                {
                                    string errMsg = "Mismatch in cable HW version. " +
                                            "VIF value = " + cHWver.SpecVal.ToString() +
                                            ", PD message = " + cbHWver.ParamValue.ToString();
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc(errMsg);
                                }
                            }
                            PDOElement cbFWver = stVdmData5.GetPDOElement(PDOEnum.Cable_FW_Version);
                            VIFElementClass cFWver = (VIFElementClass)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Cable_FW_Version);
                            if (ModuleHelper.TryGetVIFElementStatus_New(cFWver, testObj, USB_PD_Module_C2_Enums.Cable_FW_Version, true))
                            {
                                if (cbFWver.ParamValue != cFWver.SpecVal)
                                {
                                    string errMsg = "Mismatch in cable FW version. " +
                                            "VIF value = " + cFWver.SpecVal.ToString() +
                                            ", PD message = " + cbFWver.ParamValue.ToString();
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc(errMsg);
                                }
                            }
                            PDOElement cbTypCCTy = stVdmData5.GetPDOElement(PDOEnum.Type_C_to_Type_A_B_C);
                            ConnectorType? cTypCCTy = (ConnectorType?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CONNECTOR_TYPE);
                            if (ModuleHelper.TryGetVIFElementStatus_New(cTypCCTy, testObj, USB_PD_Module_C2_Enums.CONNECTOR_TYPE, true))
                            {
                                // The VIF connector type is cast to uint to match the raw field
                                // value; the description prints it as its integer value.
                                if (cbTypCCTy.ParamValue != (uint)cTypCCTy)
                                {
                                    string errMsg = "Mismatch in Type_C_to_Type_A_B_C parameter. " +
                                            "VIF value = " + ((int)cTypCCTy).ToString() +
                                            ", PD message = " + cbTypCCTy.ParamValue.ToString();
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc(errMsg);
                                }
                            }

                            PDOElement cbLatency = stVdmData5.GetPDOElement(PDOEnum.Cable_Latency_Delay);
                            VIFElementClass cLatency = (VIFElementClass)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_LATENCY);
                            if (ModuleHelper.TryGetVIFElementStatus_New(cLatency, testObj, USB_PD_Module_C2_Enums.CABLE_LATENCY, true))
                            {
                                if (cbLatency.ParamValue != cLatency.SpecVal)
                                {
                                    string errMsg = "Mismatch in cable latency parameter. " +
                                            "VIF value = " + cLatency.SpecVal.ToString() +
                                            ", PD message = " + cbLatency.ParamValue.ToString();
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc(errMsg);
                                }
                            }

                            PDOElement cbTermTyp = stVdmData5.GetPDOElement(PDOEnum.Cable_Termination_Type);
                            VIFElementClass cTermTyp = (VIFElementClass)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_TERMINATION_TYPE);
                            if (ModuleHelper.TryGetVIFElementStatus_New(cTermTyp, testObj, USB_PD_Module_C2_Enums.CABLE_TERMINATION_TYPE, true))
                            {
                                if (cbTermTyp.ParamValue != cTermTyp.SpecVal)
                                {
                                    string errMsg = "Mismatch in Cable_Termination_Type parameter. " +
                                            "VIF value = " + cTermTyp.SpecVal.ToString() +
                                            ", PD message = " + cbTermTyp.ParamValue.ToString();
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc(errMsg);
                                }
                            }

                            PDOElement cbVcur = stVdmData5.GetPDOElement(PDOEnum.Cable_Vbus_Current);
                            Cable_VBUS_Current? cCurr = (Cable_VBUS_Current?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_VBUS_CURRENT);
                            if (ModuleHelper.TryGetVIFElementStatus_New(cCurr, testObj, USB_PD_Module_C2_Enums.CABLE_VBUS_CURRENT, true))
                            {
                                // The cable VBUS current is compared as the integer value behind
                                // the VIF enum.
                                if (cbVcur.ParamValue != (uint)cCurr)
                                {
                                    string errMsg = "Mismatch in cable Vbus current parameter. " +
                                            "VIF value = " + ((int)cCurr).ToString() +
                                            ", PD message = " + cbVcur.ParamValue.ToString();
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc(errMsg);
                                }
                            }

                            // The SOP'' controller field is checked only when the VIF declares the
                            // cable active. The branch depends on the VIF value, not on the
                            // product type found in the packet.
                            if (cblType == VDM_PRODUCT_Type_Cable.ACTIVE_CABLE)
                            {
                                PDOElement cVDOsop = stVdmData5.GetPDOElement(PDOEnum.Cable_VDO2_SOP_Controller);
                                Status? cCVDOsop = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_VDO9_SOP_CONTROLLER);

                                if (ModuleHelper.TryGetVIFElementStatus_New(cCVDOsop, testObj, USB_PD_Module_C2_Enums.CABLE_VDO9_SOP_CONTROLLER, true))
                                {
                                    // An element whose PdoType is UnknownMessage is reported as a
                                    // missing value instead of being compared.
                                    if (cVDOsop.PdoType == PDOEnum.UnknownMessage)
                                    {
                                        string errMsg = string.Format("Value for {0} is missing in DUT's response", PDOEnum.Cable_VDO2_SOP_Controller.DeclaredName());
                                        testObj.UpdateTestResult(TestResult.FAIL);
                                        testObj.UpdateTestDesc(errMsg);
                                    }
                                    else if (cVDOsop.ParamValue != (uint)cCVDOsop)
                                    {
                                        string errMsg = "Mismatch in cable_sop''_controller parameter. " +
                                            "VIF value = " + ((int)cCVDOsop).ToString() +
                                            ", PD message = " + cVDOsop.ParamValue.ToString();
                                        testObj.UpdateTestResult(TestResult.FAIL);
                                        testObj.UpdateTestDesc(errMsg);
                                    }
                                }
                            }
                            // Superspeed support is checked for every cable type, as the last
                            // field read from the fifth VDO.
                            PDOElement cSSSupmsk = stVdmData5.GetPDOElement(PDOEnum.Cable_Superspeed_Support);
                            Cable_SS_Support? cSSSupport = (Cable_SS_Support?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_SUPERSPEED_SUPPORT);

                            if (ModuleHelper.TryGetVIFElementStatus_New(cSSSupport, testObj, USB_PD_Module_C2_Enums.CABLE_SUPERSPEED_SUPPORT, true))
                            {
                                if (cSSSupmsk.ParamValue != (uint)cSSSupport)
                                {
                                    string errMsg = "Mismatch in Cable_Superspeed_Support parameter. " +
                                            "VIF value = " + ((int)cSSSupport).ToString() +
                                            ", PD message = " + cSSSupmsk.ParamValue.ToString();
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc(errMsg);
                                }
                            }
                        }
                        else
                        {
                            // Reached only when the reply's command type is not RESP_ACK; the
                            // description names the type that was received.
                            isFail = true;
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT responded with Discover-Id " + capMsg.vdmCmdType.DeclaredName() + " message");
                        }
                    }
                    else
                    {
                        // The request was captured, but no Discover Identity reply was found on
                        // the chosen SOP type.
                        isFail = true;
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("DUT not responded to Discover id message");
                    }
                }
                else
                {
                    // ABORT rather than FAIL, because the SOP' request itself was not found in the
                    // capture; the description asks for the setup to be checked.
                    testObj.UpdateTestResult(TestResult.ABORT);
                    testObj.UpdateTestDesc("Could not able to capture Discover-Id message, please verify setup and rerun");
                }
                // PASS is written last, after every check has had its chance to record a FAIL. The
                // early return for too few VDOs never reaches it.
                if (!isFail)
                    testObj.UpdateTestResult(TestResult.PASS);
            }
            catch (Exception ex)
            {
                // The exception is only logged, with the method name and the exception text. No
                // result is written here, so testObj keeps whatever the checks had recorded before
                // the throw.
                FWAppObj.FWHost.WriteToDebugLogger(
                  DebugModeType.NORMAL,
                  "DeterministicTestEngine->" +
                  "Validate_TD_PD_VNDI_E1_VDM_Identity_Cable() " +
                  ex.ToString());
            }
        }
        #endregion

    }
}
