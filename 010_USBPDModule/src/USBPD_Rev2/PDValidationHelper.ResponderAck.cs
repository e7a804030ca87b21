/*
 * Checks a responder ACK message field by field against the port's VIF settings and records one
 * named sub-result per field under the caller's result. validate_Responder_Ack reads three data
 * objects from the message's PDO list, at positions 1, 2 and 3. For each field it fetches the
 * matching static port element from the VIF model and compares the two values. Status-style fields
 * go through Validate_VIFField_Matches_PDOElem, while product types, connector type, reserved bits
 * and numeric IDs are compared inline. The PD spec revision passed in decides which extra checks
 * run.
 */
using System;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;

#pragma warning disable CS1591, CS1572, CS1573
namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
       /// <summary>
       /// respMsg must hold at least four PDO entries; index 0 is not read here. Fewer entries
       /// throw, and the catch marks the parent Fail. pdSpecRev selects the revision-specific
       /// checks. PD 3.1 adds the DFP product type, the connector type and the B20…16 reserved
       /// check. PD 3.0 adds the B25…16 reserved check. Any other revision runs neither set.
       /// </summary>
       public void validate_Responder_Ack(PDTestResult objtestresult, PDMessage respMsg, PD_Spec_Revision pdSpecRev)
        {

            try
            {
                // Each PDTestResult is a named sub-check. It is filled in below and attached to
                // objtestresult with AddTest, so its name is the label that appears in the report.
                PDTestResult Data_Capable_as_USB_Host = new PDTestResult("Data_Capable_as_USB_Host_SOP", string.Empty);
                PDTestResult Data_Capable_as_USB_Device_SOP = new PDTestResult("Data_Capable_as_USB_Device_SOP", string.Empty);
                PDTestResult Product_Type_UFP = new PDTestResult("Product_Type_UFP_SOP", string.Empty);
                PDTestResult Modal_Operation_Supported = new PDTestResult("Modal_Operation_Supported_SOP", string.Empty);
                PDTestResult Product_Type_DFP = new PDTestResult("Product_Type_DFP_SOP ", string.Empty);
                PDTestResult ID_Header_Connector_Type = new PDTestResult("ID_Header_Connector_Type", string.Empty);
                PDTestResult Bits20_16_Set_to_zero = new PDTestResult("B20…16 is set to zero", string.Empty);
                PDTestResult B25_16SetToZero = new PDTestResult("B25…16 is set to zero", string.Empty);
                PDTestResult USB_VID_SOP = new PDTestResult("USB_VID_SOP", string.Empty);

                bool bVIFAvail = false;

                // Index 1 of the PDO list supplies every field compared up to the USB VID check.
                // Each element is extracted once here and reused by the checks that follow.
                PDOData objGetIDHeadVDO = respMsg.PdoList[1];
                PDOElement UFPData_capable_as_a_USB_HostSOP = objGetIDHeadVDO.GetPDOElement(PDOEnum.UFPData_capable_as_a_USB_HostSOP);
                PDOElement vendor_ID_SOP = objGetIDHeadVDO.GetPDOElement(PDOEnum.Vendor_ID_SOP);
                PDOElement UFPDthipData_capable_as_a_USB_host = objGetIDHeadVDO.GetPDOElement(PDOEnum.UFPDthipData_capable_as_a_USB_host);
                PDOElement Data_Capable_as_UsbHost = objGetIDHeadVDO.GetPDOElement(PDOEnum.Data_Capable_as_UsbHost);
                PDOElement Data_Capable_as_UsbDevice = objGetIDHeadVDO.GetPDOElement(PDOEnum.Data_Capable_as_UsbDevice);
                PDOElement ProductType_DFP = objGetIDHeadVDO.GetPDOElement(PDOEnum.ProductType_DFP);
                PDOElement ConnectorType = objGetIDHeadVDO.GetPDOElement(PDOEnum.OnlyIDHeaderConnectorType);


                // The parent is marked Pass before any comparison runs. Within this method, the
                // catch block is the only place that sets it to Fail.
                objtestresult.UpdateTestResult(TestResult.Pass);
                // Each VIF lookup follows the same pattern. The code reads the static port
                // element, then asks TryGetVIFElementStatus_New whether it is usable, passing the
                // sub-result it reports against. The value comparison runs only when that call
                // returns true.
                Status? Data_Capable_as_USB_Host_SopVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DataCapablepartnerasUSBHost);
                bVIFAvail = ModuleHelper.TryGetVIFElementStatus_New(Data_Capable_as_USB_Host_SopVIF, Data_Capable_as_USB_Host, USB_PD_Module_C2_Enums.DataCapablepartnerasUSBHost);

                Validate_VIFField_Matches_PDOElem(Data_Capable_as_USB_Host_SopVIF, objtestresult, Data_Capable_as_USB_Host, Data_Capable_as_UsbHost, bVIFAvail);
                //End Data_Capable_as_USB_Host_SOP check

                bVIFAvail = false;
                Status? Data_Capable_as_USB_Device_SopVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DataCapablepartnerasUSBDevice);
                bVIFAvail = ModuleHelper.TryGetVIFElementStatus_New(Data_Capable_as_USB_Device_SopVIF, Data_Capable_as_USB_Device_SOP, USB_PD_Module_C2_Enums.DataCapablepartnerasUSBDevice);
                Validate_VIFField_Matches_PDOElem(Data_Capable_as_USB_Device_SopVIF, objtestresult, Data_Capable_as_USB_Device_SOP, Data_Capable_as_UsbDevice, bVIFAvail);
                //End Data_Capable_as_USB_Device_SOP check

                //Product_Type_UFP Check
                bVIFAvail = false;
                // A missing VIF value is replaced with UNDEFINED_UFP. The comparison therefore
                // always has a concrete enum to work with, and the name passed to
                // SecDescForVIFComp is never null.
                VDM_PRODUCT_Type_UFP? Product_Type_UFP_SOPVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Product_Type_UFP);
                if (!Product_Type_UFP_SOPVIF.HasValue)
                    Product_Type_UFP_SOPVIF = VDM_PRODUCT_Type_UFP.UNDEFINED_UFP;

                // Under PD 3.1 the product-type field from the message is cast to the enum and
                // compared directly with the VIF value.
                if (pdSpecRev == PD_Spec_Revision.PD_Spec_3_1)
                {
                    if (Product_Type_UFP_SOPVIF != (VDM_PRODUCT_Type_UFP)UFPData_capable_as_a_USB_HostSOP.ParamValue)
                    {
                        Product_Type_UFP.UpdateTestResult(TestResult.Fail);
                        Product_Type_UFP.UpdateTestDesc("[FAIL] B29…27 does not match VIF field Product_Type_UFP_SOP ");
                    }
                    else
                    {
                        Product_Type_UFP.UpdateTestResult(TestResult.Pass);
                    }
                    SecDescForVIFComp(Product_Type_UFP, (Product_Type_UFP_SOPVIF?.DeclaredName() ?? ""), ((VDM_PRODUCT_Type_UFP)UFPData_capable_as_a_USB_HostSOP.ParamValue).DeclaredName());

                    objtestresult.AddTest(Product_Type_UFP);
                }
                else
                {

                    // For revisions other than 3.1, a VIF value of VCONN_POWERED_DEVICE is not
                    // compared by value; the field in the message must be 0 to pass. For example,
                    // field 0 gives Pass and field 2 gives Fail. This failure path sets only the
                    // result, with no description.
                    if (Product_Type_UFP_SOPVIF == VDM_PRODUCT_Type_UFP.VCONN_POWERED_DEVICE)
                    {
                        if (UFPData_capable_as_a_USB_HostSOP.ParamValue != 0)
                        {
                            Product_Type_UFP.UpdateTestResult(TestResult.Fail);

                        }
                        else
                        {
                            Product_Type_UFP.UpdateTestResult(TestResult.Pass);

                        }

                    }
                    else
                    if (Product_Type_UFP_SOPVIF != (VDM_PRODUCT_Type_UFP)UFPData_capable_as_a_USB_HostSOP.ParamValue)
                    {

                        Product_Type_UFP.UpdateTestResult(TestResult.Fail);
                        Product_Type_UFP.UpdateTestDesc("[FAIL] B29…27 does not match VIF field Product_Type_UFP_SOP ");
                    }
                    else
                    {
                        Product_Type_UFP.UpdateTestResult(TestResult.Pass);

                    }
                    // The VIF name and the message's name are recorded side by side whichever way
                    // the check went.
                    SecDescForVIFComp(Product_Type_UFP, (Product_Type_UFP_SOPVIF?.DeclaredName() ?? ""), ((VDM_PRODUCT_Type_UFP)UFPData_capable_as_a_USB_HostSOP.ParamValue).DeclaredName());

                    objtestresult.AddTest(Product_Type_UFP);

                }

                //End Product_Type_UFP_SOP check



                bVIFAvail = false;
                // Modal operation support is compared with the element read as
                // UFPDthipData_capable_as_a_USB_host, using the shared Status comparer.
                Status? Modal_Operation_Supported_SOP_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Modal_Operation_Supported_SOP);
                bVIFAvail = ModuleHelper.TryGetVIFElementStatus_New(Modal_Operation_Supported_SOP_VIF, Modal_Operation_Supported, USB_PD_Module_C2_Enums.Modal_Operation_Supported_SOP);

                Validate_VIFField_Matches_PDOElem(Modal_Operation_Supported_SOP_VIF, objtestresult, Modal_Operation_Supported, UFPDthipData_capable_as_a_USB_host, bVIFAvail);

                if (pdSpecRev == PD_Spec_Revision.PD_Spec_3_1)
                {
                    //Product_Type_DFP check------

                    bVIFAvail = false;
                    // Uses the same null fallback as the UFP product type, here UNDEFINED_DFP.
                    VDM_PRODUCT_Type_DFP? Product_Type_DFP_SOPVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Product_Type_DFP);
                    if (!Product_Type_DFP_SOPVIF.HasValue)
                        Product_Type_DFP_SOPVIF = VDM_PRODUCT_Type_DFP.UNDEFINED_DFP;


                    if (Product_Type_DFP_SOPVIF != (VDM_PRODUCT_Type_DFP)ProductType_DFP.ParamValue)
                    {
                        Product_Type_DFP.UpdateTestResult(TestResult.Fail);
                        Product_Type_DFP.UpdateTestDesc("[FAIL] B25…23 does not match VIF field Product_Type_DFP_SOP ");
                    }
                    else
                    {
                        Product_Type_DFP.UpdateTestResult(TestResult.Pass);
                    }
                    SecDescForVIFComp(Product_Type_DFP, (Product_Type_DFP_SOPVIF?.DeclaredName() ?? ""), ((VDM_PRODUCT_Type_DFP)ProductType_DFP.ParamValue).DeclaredName());
                    objtestresult.AddTest(Product_Type_DFP);


                    //End Product_Type_DFP_SOP check

                    bVIFAvail = false;
                    IDHeaderConnetorType_SOP? ID_Header_Connector_TypeSOP_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ID_Header_Port_Connector_Type_SOP);
                    bVIFAvail = ModuleHelper.TryGetVIFElementStatus_New(ID_Header_Connector_TypeSOP_VIF, ID_Header_Connector_Type, USB_PD_Module_C2_Enums.ID_Header_Port_Connector_Type_SOP);


                    // When no VIF value is available, no comparison runs, but the sub-result is
                    // still added below.
                    if (bVIFAvail == true)
                    {
                        // Connector type values 0 and 1 fail whatever the VIF holds; only other
                        // values are compared. For example, field 1 fails as invalid. Field 2
                        // passes only if the VIF value equals that value cast to
                        // IDHeaderConnetorType_SOP.
                        if (ConnectorType.ParamValue == 0 || ConnectorType.ParamValue == 1)
                        {
                            ID_Header_Connector_Type.UpdateTestResult(TestResult.Fail);
                            ID_Header_Connector_Type.UpdateTestDesc("Invalid Connector_Type sent by the DUT in B22..21");

                        }
                        else
                        {
                            if (ID_Header_Connector_TypeSOP_VIF != (IDHeaderConnetorType_SOP)ConnectorType.ParamValue)
                            {
                                ID_Header_Connector_Type.UpdateTestResult(TestResult.Fail);
                                ID_Header_Connector_Type.UpdateTestDesc("[FAIL] B25…23 does not match VIF field IDHeaderConnetorType_SOP ");
                            }
                            else
                            {
                                ID_Header_Connector_Type.UpdateTestResult(TestResult.Pass);
                            }

                            // Calling ToString on the nullable VIF value yields an empty string
                            // when it has no value, so no exception arises here.
                            SecDescForVIFComp(ID_Header_Connector_Type, ID_Header_Connector_TypeSOP_VIF.ToString(), ((IDHeaderConnetorType_SOP)ConnectorType.ParamValue).ToString());

                        }
                    }

                    objtestresult.AddTest(ID_Header_Connector_Type);


                    // The shift moves B16 down to bit 0, and the five-bit mask 0x1f keeps B20…16.
                    // For example, raw 0x00030000 gives 0x3 and the check fails. Any raw value
                    // with those bits clear gives 0 and passes.
                    UInt32 bits20_16_Set_to_zero = (objGetIDHeadVDO.PdoRawData >> 16) & 0x1f;

                    if (bits20_16_Set_to_zero != 0)
                    {
                        Bits20_16_Set_to_zero.UpdateTestDesc("[FAIL] B20…16 is not set to zero");
                        Bits20_16_Set_to_zero.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        Bits20_16_Set_to_zero.UpdateTestResult(TestResult.Pass);
                    }

                    objtestresult.AddTest(Bits20_16_Set_to_zero);
                }
                else if(pdSpecRev == PD_Spec_Revision.PD_Spec_3_0)
                {
                    // For PD 3.0 the ten-bit mask 0x3ff keeps B25…16. For example, raw 0x02000000
                    // gives 0x200 and the check fails.
                    UInt32 bits25_16_Set_to_zero = (objGetIDHeadVDO.PdoRawData >> 16) & 0x3ff;
                    if (bits25_16_Set_to_zero != 0)
                    {
                        B25_16SetToZero.UpdateTestDesc("[FAIL] B25…16 is not set to zero");
                        B25_16SetToZero.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        B25_16SetToZero.UpdateTestResult(TestResult.Pass);
                    }

                    objtestresult.AddTest(B25_16SetToZero);
                }

                bVIFAvail = false;
                // vifVal stays 0 when the VIF element is null. The comparison then passes only if
                // the vendor ID in the message is also 0.
                int vifVal = 0;

                VIFElementClass USB_VID_SOP_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_VID_SOP);
                // The VID lookup uses the _ChromeBook availability check, unlike the other fields
                // here, which use _New.
                bVIFAvail = ModuleHelper.TryGetVIFElementStatus_ChromeBook(USB_VID_SOP_VIF, USB_VID_SOP, USB_PD_Module_C2_Enums.USB_VID_SOP);

                if (bVIFAvail == true)
                {
                    if (USB_VID_SOP_VIF != null)
                    {
                        // If SpecVal cannot be converted to Int32, the call throws. The catch then
                        // marks the parent Fail and skips all the remaining checks.
                        vifVal = Convert.ToInt32(USB_VID_SOP_VIF.SpecVal);
                    }
                    if (vifVal == vendor_ID_SOP.ParamValue)
                    {
                        USB_VID_SOP.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        USB_VID_SOP.UpdateTestResult(TestResult.Fail);
                        USB_VID_SOP.UpdateTestDesc("[FAIL] B15…0 does not match VIF field USB_VID_SOP");
                    }
                    // Both values are printed in uppercase hex with no prefix. For example, 0x1A2B
                    // prints as "1A2B".
                    SecDescForVIFComp(USB_VID_SOP, vifVal.ToString("X"), vendor_ID_SOP.ParamValue.ToString("X"));

                }
                objtestresult.AddTest(USB_VID_SOP);




                //Cert Stat VDO check
                PDTestResult Cert_Stat_VDO_Check = new PDTestResult("Cert Sat VDO Check", string.Empty);


                PDTestResult Product_VDO_Check = new PDTestResult("Product VDO Check", string.Empty);

                // Index 2 supplies the XID. Index 3 supplies the PID and bcdDevice fields read
                // just below.
                PDOData objGetCertStatVDO = respMsg.PdoList[2];
                PDOElement XID = objGetCertStatVDO.GetPDOElement(PDOEnum.XID);

                PDOData objGetProdVDO = respMsg.PdoList[3];
                PDOElement UFPDthpunctData_capable_as_a_USB_host = objGetProdVDO.GetPDOElement(PDOEnum.PID_SOP);
                PDOElement UFPData_capable_as_a_USB_Device = objGetProdVDO.GetPDOElement(PDOEnum.bcdDevice);


                bVIFAvail = false;
                VIFElementClass Cert_Stat_SOPVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CertStat_VDO_XID_SOP);
                bVIFAvail = ModuleHelper.TryGetVIFElementStatus_New(Cert_Stat_SOPVIF, Cert_Stat_VDO_Check, USB_PD_Module_C2_Enums.CertStat_VDO_XID_SOP);
                if (bVIFAvail == true)
                {
                    // The XID is compared numerically with the VIF SpecVal. Once availability is
                    // true, SpecVal is read with no null check, so a null element at this point
                    // would throw into the catch.
                    if (XID.ParamValue != Cert_Stat_SOPVIF.SpecVal)
                    {
                        Cert_Stat_VDO_Check.UpdateTestDesc("[FAIL] Check the Cert Sat VDO - XID");
                        Cert_Stat_VDO_Check.UpdateTestResult(TestResult.Fail);
                    }

                    else
                        Cert_Stat_VDO_Check.UpdateTestResult(TestResult.Pass);

                    SecDescForVIFComp(Cert_Stat_VDO_Check, Cert_Stat_SOPVIF.SpecVal.ToString("X"), XID.ParamValue.ToString("X"));
                }
                //End Cert Stat VDO check

                bVIFAvail = false;
                // The PID and bcdDevice checks both write into the single Product_VDO_Check
                // object. The bcdDevice comparison runs after the PID one and updates that same
                // object's result and description.
                VIFElementClass Product_VDO_Check_PIDVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PID_SOP);
                bVIFAvail = ModuleHelper.TryGetVIFElementStatus_New(Product_VDO_Check_PIDVIF, Product_VDO_Check, USB_PD_Module_C2_Enums.PID_SOP);
                if (bVIFAvail == true)
                {
                    if (UFPDthpunctData_capable_as_a_USB_host.ParamValue != Product_VDO_Check_PIDVIF.SpecVal)
                    {
                        Product_VDO_Check.UpdateTestDesc("[FAIL] PID_SOP");
                        Product_VDO_Check.UpdateTestResult(TestResult.Fail);
                    }
                    else
                        Product_VDO_Check.UpdateTestResult(TestResult.Pass);

                    SecDescForVIFComp(Product_VDO_Check, Product_VDO_Check_PIDVIF.SpecVal.ToString("X"), UFPDthpunctData_capable_as_a_USB_host.ParamValue.ToString("X"));
                }
                //End PID_SOP check

                VIFElementClass Product_VDO_Check_BCDVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.bcdDevice);
                // bVIFAvail is overwritten directly by this call without the earlier reset to
                // false. The outcome is the same, because the call assigns the flag either way.
                bVIFAvail = ModuleHelper.TryGetVIFElementStatus_New(Product_VDO_Check_BCDVIF, Product_VDO_Check, USB_PD_Module_C2_Enums.bcdDevice);
                if (bVIFAvail == true)
                {
                    if (UFPData_capable_as_a_USB_Device.ParamValue != Product_VDO_Check_BCDVIF.SpecVal)

                    {
                        Product_VDO_Check.UpdateTestDesc("[FAIL] Product VDO - bcdDevice");
                        Product_VDO_Check.UpdateTestResult(TestResult.Fail);
                    }
                    else
                        Product_VDO_Check.UpdateTestResult(TestResult.Pass);
                    SecDescForVIFComp(Product_VDO_Check, Product_VDO_Check_BCDVIF.SpecVal.ToString("X"), UFPData_capable_as_a_USB_Device.ParamValue.ToString("X"));
                }
                //End Product VDO check -----

                objtestresult.AddTest(Cert_Stat_VDO_Check);
                // The Cert Stat and Product VDO results are added only after all three
                // comparisons, whereas earlier checks are added as they go. Both are added even
                // when no VIF value was available.
                objtestresult.AddTest(Product_VDO_Check);


            }
            catch (Exception ex)
            {
                // Any exception, such as a missing PDO entry, VIF element or conversion failure,
                // is logged and the parent result is set to Fail. The method returns normally with
                // whatever sub-results were already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CurrentLog, "validate_Responder_Ack -->>" + ex);
                objtestresult.UpdateTestResult(TestResult.Fail);
            }
        }

        /// <summary>
        /// Shared comparer for Status-valued fields. When bVIFAvail is true, it casts the element's
        /// raw value to Status and compares it with vifParam. On a mismatch it writes a description
        /// built from the element's bit range and its PdoType name. A null vifParam never equals
        /// the cast value, so it fails. sub_Check is always added to objtestresult, even when no
        /// comparison ran.
        /// </summary>
        public void Validate_VIFField_Matches_PDOElem(Status? vifParam, PDTestResult objtestresult, PDTestResult sub_Check, PDOElement objPdoelem, bool bVIFAvail)
        {
            if (bVIFAvail == true)
            {
                if (vifParam == (Status)objPdoelem.ParamValue)
                {
                    sub_Check.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    sub_Check.UpdateTestDesc(String.Format("[FAIL] B{0} does not match VIF field {1}", objPdoelem.BitIndexRange, objPdoelem.PdoType.DeclaredName()));
                    sub_Check.UpdateTestResult(TestResult.Fail);
                }
                // A null vifParam is shown as an empty string next to the message's value.
                SecDescForVIFComp(sub_Check, (vifParam?.DeclaredName() ?? ""), ((Status)objPdoelem.ParamValue).DeclaredName());
            }
            objtestresult.AddTest(sub_Check);
        }
      

    }


}
