/*
 * Checks a Discover Identity ACK response from the device against the port's VIF model and records
 * one pass/fail result per field. The ID Header VDO is read from PdoList[1], the Cert Stat VDO
 * from PdoList[2] and the Product VDO from PdoList[3]. Each decoded field is compared with the
 * matching VIF static port element. Most comparisons run only when a ModuleHelper TryGet helper
 * accepts the VIF value. The PD spec revision chooses which header bits and fields are checked,
 * and the child results are appended to the caller's objtestresult in a fixed order near the end.
 * The returned flag is set once to true, so outcomes are read from the recorded results.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Takes the parent result that collects every child check, the received response message
        /// and the PD revision that selects the bit layout. Only PDRev20 and PDRev30 get
        /// revision-specific checks; any other value skips both reserved-bit branches and the
        /// PD3-only fields.
        /// </summary>
        public bool Validate_Discover_Responder_Ack_Header(PDTestResult objtestresult, PDMessage respMsg, PD_Spec_Revision pdSpecRev)
        {
            //discover ID
            bool bl = true;

            // Any exception inside this block is logged by the catch, and the method still returns
            // true. Only the VDO-count result is added before the field checks, so a throw during
            // them loses every later child result.
            try
            {
                // The VDO-count check is added first, so it comes before all header field results
                // in the parent.
                PDTestResult objNoOfVDOsTest = new PDTestResult("Number of VDOs", "");
                Validate_DiscoverID_ACK_VDO(objNoOfVDOsTest, respMsg, pdSpecRev);
                objtestresult.AddTest(objNoOfVDOsTest);

                // The result objects are created up front so each check below can fill one in, and
                // all of them can then be appended together in a fixed order.
                PDTestResult objDataCapableAsUsbHostSOP_PDTest = new PDTestResult("Data_Capable_as_USB_Host_SOP", "");
                PDTestResult objDataCapableAsUsbDevSOP_PDTest = new PDTestResult("Data_Capable_as_USB_Device_SOP", "");
                PDTestResult objProdTypeUFPSOP_PDTest = new PDTestResult("Product_Type_UFP_SOP", "");
                PDTestResult objModalOpSupportedSOP_PDTest = new PDTestResult("Modal_Operation_Supported_SOP", "");
                PDTestResult objProdTypeDFPSOP_PDTest = new PDTestResult("Product_Type_DFP_SOP ", "");
                // Stays null unless the revision is PD3. It is added at the end only under the
                // same PD3 condition, so a null entry is never appended.
                PDTestResult objConnectorTypeTest = null;

                // The reserved-bit range depends on the revision. In PD3, bits 22..21 carry the
                // connector type and bits 25..23 the DFP product type, leaving only 20..16 to be
                // zero. In PD2, the whole range 25..16 must be zero.
                PDTestResult objvidValuecheckTest = null;

                if (pdSpecRev == PD_Spec_Revision.PDRev30)
                {
                    objConnectorTypeTest = new PDTestResult("ID_Header_Connector_Type", "");
                    objvidValuecheckTest = new PDTestResult("Check B20..16 is set to zero", "");
                }
                else
                {
                    objvidValuecheckTest = new PDTestResult("Check B25..16 is set to zero", "");
                }

                PDTestResult objUSBVendorIDTest = new PDTestResult("USB_Vendor_ID", "");

                // The AMA sub-results below are created but never used or added. Only
                // objAMATestResult is written, and it is added to objtestresult once the AMA checks run.
                PDTestResult objAMATestResult = new PDTestResult("AMA Check", "");
                PDTestResult objAMA_HW_VersTest = new PDTestResult("AMA_HW_Vers", "");
                PDTestResult objAMA_FW_VersTest = new PDTestResult("AMA_FW_Vers", "");
                PDTestResult objAMA_VCONN_Pwr_Test = new PDTestResult("AMA_VCONN_power", "");
                PDTestResult objAMA_VCONN_Reqd_Test = new PDTestResult("AMA_VCONN_reqd", "");
                PDTestResult objAMA_Vbus_Reqd_Test = new PDTestResult("AMA_Vbus_reqd", "");
                PDTestResult objAMA_SOP_Prime_SS_Test = new PDTestResult("AMA_Superspeed_Support", "");

                // Index 1 holds the ID Header VDO. Indices 2 and 3 are read later, so the list
                // needs at least four entries, or the index throws and the catch is taken.
                PDOData idHeader = respMsg.PdoList[1];
                // Each GetPDOElement call pulls one decoded field out of the header. Its
                // ParamValue is the number compared against the VIF below.
                PDOElement idheaderUSBHost = idHeader.GetPDOElement(PDOEnum.ID_Header_Data_Capable_as_USB_Host_SOP);
                PDOElement idHeaderUSBDevice = idHeader.GetPDOElement(PDOEnum.ID_Header_Data_Capable_as_USB_Device_SOP);
                PDOElement idHeaderUFPType = idHeader.GetPDOElement(PDOEnum.ID_Header_Product_Type_UFP_SOP);
                PDOElement idHeaderUSBCommunication = idHeader.GetPDOElement(PDOEnum.ID_Header_Modal_Op_supported_SOP);
                PDOElement idHeaderVendorID = idHeader.GetPDOElement(PDOEnum.ID_Header_USB_Vendor_ID);
                PDOElement idHeaderDFPType = idHeader.GetPDOElement(PDOEnum.ID_Header_Product_Type_DFP_SOP);


                // This pattern repeats for most fields: the comparison runs only when
                // TryGetVIFElementStatus_New returns true for the VIF value. When it returns
                // false, this method writes no verdict for that field.
                bool vifUSBHostSOPCheckStatus = false;

                Status? vifUSBHostSOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Data_Capable_as_USB_Host_SOP);
                if (ModuleHelper.TryGetVIFElementStatus_New(vifUSBHostSOP, objDataCapableAsUsbHostSOP_PDTest, USB_PD_Module_C2_Enums.Data_Capable_as_USB_Host_SOP, true))
                {
                    vifUSBHostSOPCheckStatus = true;
                }
                if (vifUSBHostSOPCheckStatus == true)
                {
                    // This compares a nullable enum with a cast of the decoded bit. A null VIF
                    // value never equals a decoded value and would fall into the FAIL branch.
                    if (vifUSBHostSOP == (Status)idheaderUSBHost.ParamValue)
                    {
                        objDataCapableAsUsbHostSOP_PDTest.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        objDataCapableAsUsbHostSOP_PDTest.UpdateTestDesc("Check fails, B31 does not match VIF field Data_Capable_as_USB_Host_SOP", -1, false);
                        objDataCapableAsUsbHostSOP_PDTest.UpdateTestResult(TestResult.FAIL);
                    }
                    // The VIF and device values are passed as names so the report can show them
                    // side by side. A null VIF value becomes an empty string.
                    SecDescForVIFComp(objDataCapableAsUsbHostSOP_PDTest, (vifUSBHostSOP?.DeclaredName() ?? ""), ((Status)idheaderUSBHost.ParamValue).DeclaredName());
                }

                //update ID Header Data_Capable_as_USB_Device_SOP
                bool vifUSBDeviceSOPCheckStatus = false;
                // The Device-capable bit follows the same gated comparison as the Host bit above,
                // using B30 instead of B31.
                Status? vifUSBDeviceSOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Data_Capable_as_USB_Device_SOP);
                if (ModuleHelper.TryGetVIFElementStatus_New(vifUSBDeviceSOP, objDataCapableAsUsbDevSOP_PDTest, USB_PD_Module_C2_Enums.Data_Capable_as_USB_Device_SOP, true))
                {
                    vifUSBDeviceSOPCheckStatus = true;
                }
                if (vifUSBDeviceSOPCheckStatus == true)
                {
                    if (vifUSBDeviceSOP == (Status)idHeaderUSBDevice.ParamValue)
                    {
                        objDataCapableAsUsbDevSOP_PDTest.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        objDataCapableAsUsbDevSOP_PDTest.UpdateTestDesc("Check fails, B30 does not match VIF field Data_Capable_as_USB_Device_SOP", -1, false);
                        objDataCapableAsUsbDevSOP_PDTest.UpdateTestResult(TestResult.FAIL);
                    }
                    SecDescForVIFComp(objDataCapableAsUsbDevSOP_PDTest, (vifUSBDeviceSOP?.DeclaredName() ?? ""), ((Status)idHeaderUSBDevice.ParamValue).DeclaredName());
                }
                //update ID Header Product_Type_UFP_SOP
                bool vifUFPSOPCheckStatus = false;
                // The UFP product type is not gated by a TryGet helper. A missing VIF value is
                // defaulted instead, so this check always produces a verdict.
                VDM_PRODUCT_Type_UFP? vifUFPSop = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Product_Type_UFP_SOP);
                if (vifUFPSop == null)
                {
                    vifUFPSop = VDM_PRODUCT_Type_UFP.NOT_UFP;
                }
                // In PD2 mode the UFP product type gets special mapping. A PSD in the VIF must
                // appear as 0 (Undefined) on the wire. Wire value 5 (AMA) is accepted only when
                // the VIF says PERIPHERAL or AMA. Every other value must match the VIF directly.
                if (pdSpecRev == PD_Spec_Revision.PDRev20)
                {
                    if (vifUFPSop == VDM_PRODUCT_Type_UFP.PSD)
                    {
                        if (idHeaderUFPType.ParamValue == 0)
                        {
                            objProdTypeUFPSOP_PDTest.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            objProdTypeUFPSOP_PDTest.UpdateTestResult(TestResult.FAIL);
                            objProdTypeUFPSOP_PDTest.UpdateTestDesc("Check fails, B29…27, VIF Product_Type_UFP_SOP is PSD but not set Undefined", -1, false);
                        }
                    }
                    else if (idHeaderUFPType.ParamValue == 5) //AMA
                    {
                        if (vifUFPSop == VDM_PRODUCT_Type_UFP.PERIPHERAL || vifUFPSop == VDM_PRODUCT_Type_UFP.AMA)
                        {
                            objProdTypeUFPSOP_PDTest.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            objProdTypeUFPSOP_PDTest.UpdateTestResult(TestResult.FAIL);
                            objProdTypeUFPSOP_PDTest.UpdateTestDesc("Check fails, B29…27, VIF Product_Type_UFP_SOP is not set to peripheral but B29-27 set to AMA", -1, false);
                        }
                    }
                    else if (vifUFPSop != (VDM_PRODUCT_Type_UFP)idHeaderUFPType.ParamValue)
                    {
                        objProdTypeUFPSOP_PDTest.UpdateTestResult(TestResult.FAIL);
                        objProdTypeUFPSOP_PDTest.UpdateTestDesc("Check fails, B29…27 does not match VIF field Product_Type_UFP_SOP ", -1, false);
                    }
                    else
                    {
                        objProdTypeUFPSOP_PDTest.UpdateTestResult(TestResult.PASS);
                    }
                }
                else
                {
                    // For PD3 and every other revision, no special mapping applies, so PSD and AMA
                    // must match the VIF exactly.
                    if (vifUFPSop != (VDM_PRODUCT_Type_UFP)idHeaderUFPType.ParamValue)
                    {
                        objProdTypeUFPSOP_PDTest.UpdateTestResult(TestResult.FAIL);
                        objProdTypeUFPSOP_PDTest.UpdateTestDesc("Check fails, B29…27 does not match VIF field Product_Type_UFP_SOP ", -1, false);
                    }
                    else
                    {
                        objProdTypeUFPSOP_PDTest.UpdateTestResult(TestResult.PASS);
                    }
                }
                // The VIF/device pair is recorded for every revision. It uses the defaulted VIF
                // value, so the report shows NOT_UFP when the VIF had none.
                SecDescForVIFComp(objProdTypeUFPSOP_PDTest, (vifUFPSop?.DeclaredName() ?? ""), ((VDM_PRODUCT_Type_UFP)idHeaderUFPType.ParamValue).DeclaredName());

                //update ID Header Modal_Operation_Supported_SOP
                bool vifmodalOpSupportedStatus = false;
                // Modal Operation Supported (B26) uses the same gated Status comparison as the two
                // data-capable bits.
                Status? vifModalOpSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Modal_Operation_Supported_SOP);
                if (ModuleHelper.TryGetVIFElementStatus_New(vifModalOpSupported, objModalOpSupportedSOP_PDTest, USB_PD_Module_C2_Enums.Modal_Operation_Supported_SOP, true))
                {
                    vifmodalOpSupportedStatus = true;
                }
                if (vifmodalOpSupportedStatus == true)
                {
                    if (vifModalOpSupported == (Status)idHeaderUSBCommunication.ParamValue)
                    {
                        objModalOpSupportedSOP_PDTest.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        objModalOpSupportedSOP_PDTest.UpdateTestDesc("Check fails, B26 does not match VIF field Modal_Operation_Supported_SOP", -1, false);
                        objModalOpSupportedSOP_PDTest.UpdateTestResult(TestResult.FAIL);
                    }
                    SecDescForVIFComp(objModalOpSupportedSOP_PDTest, (vifModalOpSupported?.DeclaredName() ?? ""),
                      ((Status)idHeaderUSBCommunication.ParamValue).DeclaredName());
                }

                //update ID Header Product_Type_DFP_SOP
                if (pdSpecRev == PD_Spec_Revision.PDRev30)
                {
                    bool vifDFPSOPCheckStatus = false;
                    // The DFP product type exists only in the PD3 header, so it is read and
                    // checked only under PDRev30.
                    VDM_PRODUCT_Type_DFP? vifDFPSop = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Product_Type_DFP_SOP);
                    // A missing VIF value becomes OTHERS, which the mismatch branch below accepts.
                    // As a result, a VIF with no DFP type passes with any wire value.
                    if (vifDFPSop == null)
                    {
                        vifDFPSop = VDM_PRODUCT_Type_DFP.OTHERS;
                    }
                    // A mismatch is tolerated only when the VIF says NOT_PRESENT or OTHERS. For
                    // example, VIF OTHERS with any decoded value passes, while any other VIF value
                    // must match exactly or the check fails.
                    if (vifDFPSop != (VDM_PRODUCT_Type_DFP)idHeaderDFPType.ParamValue)
                    {
                        if (vifDFPSop == VDM_PRODUCT_Type_DFP.NOT_PRESENT || vifDFPSop == VDM_PRODUCT_Type_DFP.OTHERS)
                        {
                            objProdTypeDFPSOP_PDTest.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            objProdTypeDFPSOP_PDTest.UpdateTestResult(TestResult.FAIL);
                            objProdTypeDFPSOP_PDTest.UpdateTestDesc("Check fails, B25…23 does not match VIF field Product_Type_DFP_SOP ", -1, false);
                        }
                    }
                    else
                    {
                        objProdTypeDFPSOP_PDTest.UpdateTestResult(TestResult.PASS);
                    }

                    // The pair is recorded whether the check passed or failed.
                    SecDescForVIFComp(objProdTypeDFPSOP_PDTest, (vifDFPSop?.DeclaredName() ?? ""),
                      ((VDM_PRODUCT_Type_DFP)idHeaderDFPType.ParamValue).DeclaredName());
                }

                bool busStatusCheckStatus = false;
                // This is the raw 32-bit ID Header word, used for reserved-bit checks that have no
                // decoded element.
                uint responseVDOHeaderRawData = respMsg.PdoList[1].PdoRawData;

                if (pdSpecRev == PD_Spec_Revision.PDRev20)
                {
                    // The word is shifted right by 16 and masked to ten bits, which keeps bits
                    // 25..16. For example, raw 0x00010000 gives 1 and fails, while bits 26 and
                    // above are ignored here.
                    if (((responseVDOHeaderRawData >> 16) & 0x3FF) != 0x00)
                    {
                        objvidValuecheckTest.UpdateTestResult(TestResult.FAIL);
                        objvidValuecheckTest.UpdateTestDesc("In PD2 mode, the check fails if B25…16 is not set to zero", -1, false);
                    }
                    else
                    {
                        // The description is set on the pass path too, so the report states which
                        // range was confirmed zero.
                        objvidValuecheckTest.UpdateTestResult(TestResult.PASS);
                        objvidValuecheckTest.UpdateTestDesc("B25…16 is set to zero", -1, false);
                    }
                }
                else if (pdSpecRev == PD_Spec_Revision.PDRev30)
                {
                    // The five-bit mask keeps only bits 20..16. For example, raw 0x00200000 (bit
                    // 21 only) gives 0 and passes, because bit 21 belongs to the connector type.
                    if (((responseVDOHeaderRawData >> 16) & 0x1F) != 0x00)
                    {
                        objvidValuecheckTest.UpdateTestResult(TestResult.FAIL);
                        objvidValuecheckTest.UpdateTestDesc("In PD3 mode, the check fails if B20…16 is not set to zero", -1, false);
                    }
                    else
                    {
                        objvidValuecheckTest.UpdateTestResult(TestResult.PASS);
                        objvidValuecheckTest.UpdateTestDesc("B20…16 is set to zero", -1, false);
                    }

                    //update ID Header Connector_Type
                    PDOElement idHeaderConnector = idHeader.GetPDOElement(PDOEnum.ID_Header_Connector_Type);

                    IDHeaderConnetorType_SOP? vifIDHeaderConnectorType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.ID_Header_Connector_Type);
                    // The connector type comparison runs only when the VIF field is accepted by
                    // the helper.
                    bool ConnectorTypeCheckStatus = ModuleHelper.TryGetVIFElementStatus_New(vifIDHeaderConnectorType, objConnectorTypeTest, USB_PD_Module_C2_Enums.ID_Header_Connector_Type, true);
                    if (ConnectorTypeCheckStatus == true)
                    {
                        // A decoded value of 0 or 1 fails regardless of the VIF. The description
                        // shows the decoded number next to the VIF enum's integer value, and no
                        // side-by-side pair is recorded for this case.
                        if (idHeaderConnector.ParamValue == 0x0
                            || idHeaderConnector.ParamValue == 0x1)
                        {
                            objConnectorTypeTest.UpdateTestResult(TestResult.FAIL);
                            objConnectorTypeTest.UpdateTestDesc(string.Format("Invalid Connector_Type sent by the DUT in B22..21, Decoded value is {0} and VIF value is {1}", idHeaderConnector.ParamValue, (int)vifIDHeaderConnectorType.Value), -1, false);
                        }
                        else
                        {
                            // This is a text comparison: the VIF enum member name must equal the
                            // decoded element's Desc string exactly, including case.
                            if (vifIDHeaderConnectorType.ToString() == idHeaderConnector.Desc)
                            {
                                objConnectorTypeTest.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                objConnectorTypeTest.UpdateTestResult(TestResult.FAIL);
                                objConnectorTypeTest.UpdateTestDesc("Check fails, ID_Header_Connector_Type ", -1, false);
                            }
                            // The device side is shown as the enum name of the raw value.
                            // Enum.ToString prints the plain number for a value with no named
                            // member.
                            SecDescForVIFComp(objConnectorTypeTest, vifIDHeaderConnectorType.ToString(),
                                ((IDHeaderConnetorType_SOP)idHeaderConnector.ParamValue).ToString());
                        }


                    }
                }

                bool vifVIDValueStatus = false;
                int vifResponseVIDValue = 0;
                // The Vendor ID is gated by TryGetVIFElementStatus_ChromeBook rather than the _New
                // helper used for most other fields.
                VIFElementClass objvidElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_VendorID);
                //update USB_Vendor_ID
                vifVIDValueStatus = ModuleHelper.TryGetVIFElementStatus_ChromeBook(objvidElement, objUSBVendorIDTest, USB_PD_Module_C2_Enums.USB_VendorID, true);
                if (vifVIDValueStatus)
                {
                    // If the element is null, vifResponseVIDValue stays 0, so the comparison runs
                    // against 0. Convert.ToInt32 throws on a SpecVal it cannot convert, which
                    // sends control to the catch.
                    if (objvidElement != null)
                    {
                        vifResponseVIDValue = Convert.ToInt32(objvidElement.SpecVal);
                    }
                    // This is a plain integer comparison of the VIF value with decoded bits 15..0.
                    if (vifResponseVIDValue == idHeaderVendorID.ParamValue)
                    {
                        objUSBVendorIDTest.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        objUSBVendorIDTest.UpdateTestResult(TestResult.FAIL);
                        objUSBVendorIDTest.UpdateTestDesc("Check fails, B15…0 does not match VIF field USB_VID_SOP", -1, false);
                    }
                    SecDescForVIFComp(objUSBVendorIDTest, vifResponseVIDValue.ToString(),
                      idHeaderVendorID.ParamValue.ToString());
                }

                //CERT STAT VDO

                PDTestResult objCertStatVDOCheckTest = new PDTestResult("Cert Sat VDO Check", "");
                PDTestResult objProductVDOCheckTest = new PDTestResult("Product VDO Check", "");

                // Index 2 is read as the Cert Stat VDO for its XID, and index 3 as the Product VDO
                // for its Product ID and bcdDevice fields.
                PDOData objCertStatVDO = respMsg.PdoList[2];
                PDOElement objCertStatVDOXID = objCertStatVDO.GetPDOElement(PDOEnum.CERT_STAT_VDO_XID);

                PDOData objProductVDO = respMsg.PdoList[3];
                PDOElement objProductVDOProductID = objProductVDO.GetPDOElement(PDOEnum.PRODUCT_VDO_Product_ID);
                PDOElement objProductVDOBCDDevice = objProductVDO.GetPDOElement(PDOEnum.PRODUCT_VDO_USB_BCD_Device);
                
                //update CERT_STAT_VDO_XID
                bool vifXIDStatus = false;
                VIFElementClass objvifXIDElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.XID);
                vifXIDStatus = ModuleHelper.TryGetVIFElementStatus_New
                  (objvifXIDElement, objCertStatVDOCheckTest, USB_PD_Module_C2_Enums.XID, true);

                // The XID comparison runs only when the VIF XID element is accepted by the helper.
                // It compares the decoded value directly with SpecVal.
                if (vifXIDStatus)
                {
                    if (objCertStatVDOXID.ParamValue != objvifXIDElement.SpecVal)
                    {
                        objCertStatVDOCheckTest.UpdateTestDesc("Check the Cert Sat VDO - XID", -1, false);
                        objCertStatVDOCheckTest.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                        objCertStatVDOCheckTest.UpdateTestResult(TestResult.PASS);

                    SecDescForVIFComp(objCertStatVDOCheckTest, objvifXIDElement.SpecVal.ToString(),
                    objCertStatVDOXID.ParamValue.ToString());
                }

                //update PRODUCT_VDO_Product_ID

                bool vifProductIDStatus = false;
                // The Product ID and bcdDevice checks below both write to objProductVDOCheckTest.
                // Their verdicts, descriptions and side-by-side pairs all land on that single
                // result.
                VIFElementClass vifxProductIDElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PID_SOP);
                vifProductIDStatus = ModuleHelper.TryGetVIFElementStatus_New
                  (vifxProductIDElement, objProductVDOCheckTest, USB_PD_Module_C2_Enums.PID_SOP, true);
                if (vifProductIDStatus)
                {
                    if (objProductVDOProductID.ParamValue != vifxProductIDElement.SpecVal)
                    {
                        objProductVDOCheckTest.UpdateTestDesc("PID_SOP", -1, false);
                        objProductVDOCheckTest.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                        objProductVDOCheckTest.UpdateTestResult(TestResult.PASS);

                    SecDescForVIFComp(objProductVDOCheckTest, vifxProductIDElement.SpecVal.ToString(),
                    objProductVDOProductID.ParamValue.ToString());
                }

                //update  Product_VDO_USB_BCD_Device

                bool vifProductBCDDStatus = false;
                // bcdDevice is gated separately from Product ID, so either check can run without
                // the other.
                VIFElementClass vifProductBCDDElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.BCD_Device);
                vifProductBCDDStatus = ModuleHelper.TryGetVIFElementStatus_New
                  (vifProductBCDDElement, objProductVDOCheckTest, USB_PD_Module_C2_Enums.BCD_Device, true);


                if (vifProductBCDDStatus)
                {
                    // This runs after the Product ID check on the same result object. Each failing
                    // check adds its own description, and SecDescForVIFComp is called once per
                    // check that ran.
                    if (objProductVDOBCDDevice.ParamValue != vifProductBCDDElement.SpecVal)
                    {
                        objProductVDOCheckTest.UpdateTestDesc("Product VDO - bcdDevice", -1, false);
                        objProductVDOCheckTest.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                        objProductVDOCheckTest.UpdateTestResult(TestResult.PASS);

                    SecDescForVIFComp(objProductVDOCheckTest, vifProductBCDDElement.SpecVal.ToString(),
                    objProductVDOBCDDevice.ParamValue.ToString());
                }

                //adding tests
                objtestresult.AddTest(objDataCapableAsUsbHostSOP_PDTest);
                // Results are appended in this order: host, device, UFP type and modal. The
                // PD3-only DFP and connector results follow, then Vendor ID, reserved bits, Cert
                // Stat and Product VDO. The AMA result, when present, comes last.
                objtestresult.AddTest(objDataCapableAsUsbDevSOP_PDTest);
                objtestresult.AddTest(objProdTypeUFPSOP_PDTest);
                objtestresult.AddTest(objModalOpSupportedSOP_PDTest);

                // This matches the condition that created objConnectorTypeTest, so the connector
                // result is never added while still null.
                if (pdSpecRev == PD_Spec_Revision.PDRev30)
                {
                    objtestresult.AddTest(objProdTypeDFPSOP_PDTest);
                    objtestresult.AddTest(objConnectorTypeTest);
                }

                // The Vendor ID result is added before the reserved-bits check.
                objtestresult.AddTest(objUSBVendorIDTest);
                objtestresult.AddTest(objvidValuecheckTest);
                objtestresult.AddTest(objCertStatVDOCheckTest);
                objtestresult.AddTest(objProductVDOCheckTest);

                bool AMAType = false;
                // The UFP product type is read from the VIF again, this time gated by the helper.
                // The AMA block runs only when the VIF says AMA and the wire field also decodes to
                // 5.
                VDM_PRODUCT_Type_UFP? vifAMASop = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Product_Type_UFP_SOP);
                AMAType = ModuleHelper.TryGetVIFElementStatus_New(vifAMASop, objAMATestResult, USB_PD_Module_C2_Enums.Product_Type_UFP_SOP, true);
                if (AMAType == true)
                {
                    if (vifAMASop == VDM_PRODUCT_Type_UFP.AMA)
                    {
                        List<PDOData> ListPDOs = new List<PDOData>();
                        ListPDOs = respMsg.PdoList;

                        PDOElement connectorType = new PDOElement();
                        // The return value is not checked. Because the argument is an out
                        // parameter, the new PDOElement() above is always replaced by whatever the
                        // call assigns.
                        UsbPDHelper.TryGetPayloadMsgElement(ListPDOs, PDOEnum.ID_Header_Product_Type_UFP_SOP, out connectorType);

                        //AMA product type -> Do AMA Information Test
                        if(connectorType.ParamValue == 5)
                        {
                            PDOElement idHeader1_hwVersion = new PDOElement();
                            // The AMA fields are looked up by their Cable VDO element keys across
                            // the whole PDO list, not at a fixed index.
                            UsbPDHelper.TryGetPayloadMsgElement(ListPDOs, PDOEnum.Cable_VDO_Cable_HW_Version, out idHeader1_hwVersion);

                            PDOElement idHeader1_fwVersion = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(ListPDOs, PDOEnum.Cable_VDO_Cable_FW_Version, out idHeader1_fwVersion);

                            PDOElement idHeader1_vconnReqd = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(ListPDOs, PDOEnum.Cable_Vconn_Reqd, out idHeader1_vconnReqd);

                            PDOElement idHeader1_vbusReqd = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(ListPDOs, PDOEnum.Cable_Vbus_Reqd, out idHeader1_vbusReqd);

                            PDOElement idHeader1_vconnPwr = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(ListPDOs, PDOEnum.Cable_Vconn_Power, out idHeader1_vconnPwr);

                            PDOElement idHeader1_SSSupport = new PDOElement();
                            UsbPDHelper.TryGetPayloadMsgElement(ListPDOs, PDOEnum.Cable_Superspeed_Support, out idHeader1_SSSupport);

                            //If the value is 0xFFFFFFFF set it to 0
                            if (idHeader1_hwVersion != null && (long)idHeader1_hwVersion.ParamValue == 0xFFFFFFFF)
                            {
                                idHeader1_hwVersion.ParamValue = 0;
                            }

                            if (idHeader1_fwVersion != null && (long)idHeader1_fwVersion.ParamValue == 0xFFFFFFFF)
                            {
                                idHeader1_fwVersion.ParamValue = 0;
                            }

                            // Each field is turned into the text form used for its comparison: hex
                            // strings for the versions, enum names for VCONN power and SuperSpeed
                            // support, and DeclaredName for the two Status flags.
                            string val_HWVersion = UsbPDHelper.GetHexValue(idHeader1_hwVersion.ParamValue);
                            string val_FWVersion = UsbPDHelper.GetHexValue(idHeader1_fwVersion.ParamValue);
                            string val_VconnPwr = ((AMA_VCONN_POWER)idHeader1_vconnPwr.ParamValue).ToString();
                            string val_VconnReqd = ((Status)idHeader1_vconnReqd.ParamValue).DeclaredName();
                            string val_VbusReqd = ((Status)idHeader1_vbusReqd.ParamValue).DeclaredName();
                            string val_SSSSsupport = ((AMA_SS_Support)idHeader1_SSSupport.ParamValue).ToString();

                            // These calls fetch the VIF counterpart of each AMA field. Each one is
                            // compared only if its own TryGet call succeeds.
                            VIFElementClass objHWAMA_VersTestVif= ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                                (USB_PD_Module_C2_Enums.AMA_HW_Vers);

                            VIFElementClass objFWAMA_VersTestVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                               (USB_PD_Module_C2_Enums.AMA_FW_Vers);

                            AMA_VCONN_POWER? objAMA_VCONN_Pwr_Vers_TestVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                              (USB_PD_Module_C2_Enums.AMA_VCONN_power);

                            Status? objAMA_VCONN_Reqd_TestVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                             (USB_PD_Module_C2_Enums.AMA_VCONN_reqd);

                            Status? objAMA_Vbus_Reqd_TestVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                              (USB_PD_Module_C2_Enums.AMA_Vbus_reqd);

                            AMA_SS_Support? objAMA_SS_Support_TestVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                              (USB_PD_Module_C2_Enums.AMA_Superspeed_Support);

                            bool vifAMAStatus = false;

                            // The hardware version uses the ChromeBook helper, while the other
                            // five AMA fields use the _New helper.
                            vifAMAStatus = ModuleHelper.TryGetVIFElementStatus_ChromeBook
                              (objHWAMA_VersTestVif, objAMATestResult, USB_PD_Module_C2_Enums.AMA_HW_Vers, true);

                            if (vifAMAStatus == true)
                            {
                                // The comparison is between strings, so the VIF DecodedVal text
                                // must match the hex form from GetHexValue exactly.
                                if (val_HWVersion == objHWAMA_VersTestVif.DecodedVal.ToString())
                                {
                                    objAMATestResult.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    objAMATestResult.UpdateTestResult(TestResult.FAIL);
                                    objAMATestResult.UpdateTestDesc("Check fails, AMA_HW does not match with the VIF", -1, false);

                                }
                           }

                            // All six AMA checks write to the single objAMATestResult, and each
                            // failing check adds its own description to it.
                            vifAMAStatus = ModuleHelper.TryGetVIFElementStatus_New
                              (objFWAMA_VersTestVif, objAMATestResult, USB_PD_Module_C2_Enums.AMA_FW_Vers, true);

                            if (vifAMAStatus == true)
                            {
                                if (val_FWVersion == objFWAMA_VersTestVif.DecodedVal.ToString())
                                {
                                    objAMATestResult.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    objAMATestResult.UpdateTestResult(TestResult.FAIL);
                                    objAMATestResult.UpdateTestDesc("Check fails, AMA_FW does not match with the VIF", -1, false);

                                }
                            }
                            
                            vifAMAStatus = ModuleHelper.TryGetVIFElementStatus_New
                              (objAMA_VCONN_Pwr_Vers_TestVif, objAMATestResult, USB_PD_Module_C2_Enums.AMA_VCONN_power, true);
                            if (vifAMAStatus == true)
                            {
                                // On a nullable enum with no value, ToString returns an empty
                                // string, so a null VIF entry could match only an empty device
                                // string.
                                if (val_VconnPwr == objAMA_VCONN_Pwr_Vers_TestVif.ToString())
                                {
                                    objAMATestResult.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    objAMATestResult.UpdateTestResult(TestResult.FAIL);
                                    objAMATestResult.UpdateTestDesc("Check fails, AMA_VconnPwr does not match with the VIF", -1, false);

                                }
                            }

                            vifAMAStatus = ModuleHelper.TryGetVIFElementStatus_New
                              (objAMA_VCONN_Reqd_TestVif, objAMATestResult, USB_PD_Module_C2_Enums.AMA_VCONN_reqd, true);

                            if (vifAMAStatus == true)
                            {
                                // A null VIF Status becomes an empty string here, while the device
                                // side always produces a DeclaredName.
                                if (val_VconnReqd == (objAMA_VCONN_Reqd_TestVif?.DeclaredName() ?? ""))
                                {
                                    objAMATestResult.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    objAMATestResult.UpdateTestResult(TestResult.FAIL);
                                    objAMATestResult.UpdateTestDesc("Check fails, AMA_VCONN_Reqd does not match with the VIF", -1, false);

                                }
                            }

                            vifAMAStatus = ModuleHelper.TryGetVIFElementStatus_New
                              (objAMA_Vbus_Reqd_TestVif, objAMATestResult, USB_PD_Module_C2_Enums.AMA_Vbus_reqd, true);

                            if (vifAMAStatus == true)
                            {
                                if (val_VbusReqd == (objAMA_Vbus_Reqd_TestVif?.DeclaredName() ?? ""))
                                {
                                    objAMATestResult.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    objAMATestResult.UpdateTestResult(TestResult.FAIL);
                                    objAMATestResult.UpdateTestDesc("Check fails, AMA_VBUS_Reqd does not match with the VIF", -1, false);

                                }
                            }
                            vifAMAStatus = ModuleHelper.TryGetVIFElementStatus_New
                              (objAMA_SS_Support_TestVif, objAMATestResult, USB_PD_Module_C2_Enums.AMA_Superspeed_Support, true);
                             if(vifAMAStatus == true)
                            {
                                // This uses the same name comparison as VCONN power, with the
                                // nullable ToString behaviour applying to a missing VIF value.
                                if (val_SSSSsupport == objAMA_SS_Support_TestVif.ToString())
                                {
                                    objAMATestResult.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    objAMATestResult.UpdateTestResult(TestResult.FAIL);
                                    objAMATestResult.UpdateTestDesc("Check fails, AMA_Superspeed_Support does not match with the VIF", -1, false);

                                }
                            }
                            // The AMA result is added only on this path, after all other children.
                            // When the VIF or wire value is not AMA, the parent has no AMA entry.
                            objtestresult.AddTest(objAMATestResult);

                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged but not rethrown. The caller still receives true, along
                // with whatever children were added before the throw.
                LogExceptionIntoDebugLogger(exp);
            }
            // bl is assigned only once, at its declaration, so the caller judges the outcome from
            // objtestresult.
            return bl;
        }
    }
}
