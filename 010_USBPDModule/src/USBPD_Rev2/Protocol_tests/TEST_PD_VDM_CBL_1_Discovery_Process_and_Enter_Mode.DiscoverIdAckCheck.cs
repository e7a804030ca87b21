/*
 * Checks a cable's Discover Identity ACK against the values declared in the VIF, with the rules
 * chosen by PD spec revision 2X or 3X. Five PDTestResult objects are created first: data object
 * count, ID Header VDO, Cert Stat (XID), Product VDO and Cable VDO. Each check then writes its
 * outcome and text into one of them. Every VIF value is read through
 * GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement, and a comparison runs only
 * when ModuleHelper.TryGetVIFElementStatus_New returns true for that element. Packet fields come
 * either from decoded PDOElements or from shift-and-mask reads of PdoRawData. The five results are
 * attached to the caller's result only at the end, and only if nothing threw.
 */
using AppFrameWork;
using System;
using System.Linq;
using SelvaDex;
using UUT_IsSupported = SelvaDex.Status;
using TestCaseHelper;
using static USB_PDModule.ModuleHelper;
using BeltaRex;
using System.Windows.Forms;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    partial class TEST_PD_VDM_CBL_1_Discovery_Process_and_Enter_Mode : USBPD_2_TestCase
    {
        /// <summary>
        /// Takes the ACK message, the parent result that receives the five child results, and the
        /// spec revision that picks between the 2X and 3X rule sets. The return value only reports
        /// whether the checks ran to the end without an exception. Whether the cable passed is
        /// recorded in the child results, not in the returned bool.
        /// </summary>
        private bool Discover_ID_ACK_Check(PDMessage respMsg, PDTestResult objtestCase, PD_Spec_Revision pdSpecRev)
        {
            // Starts as true and is set to false only in the catch block. A response that fails
            // every field check still returns true.
            bool status = true;
            // One try block wraps every step, including the final AddTest calls. If any step
            // throws, for example when indexing PdoList past its length, none of the five results
            // reaches objtestCase.
            try
            {
                // These five objects are shared by all the checks below. Each field check writes
                // into one of them, and all five are added to objtestCase together at the end, in
                // this order.
                PDTestResult Check_Data_Object_Count = new PDTestResult("Check the 'Product_Type'", "");
                PDTestResult Check_ID_header_VDO = new PDTestResult("Check the ID Header VDO", "");
                PDTestResult Check_Cert_Stat_VDO = new PDTestResult("Check the 'Cert Stat VDO'", "");
                PDTestResult Check_Product_VDO = new PDTestResult("Check the 'Product VDO'", "");
                PDTestResult Check_Cable_VDO = new PDTestResult("Check the Cable VDO consistency", "");


                // Holds the outcome of the product type lookup for the count check. It is assigned
                // only on the non-2X path and read only inside the 3X branch.
                bool b_status = true;
                //****Collect VI file Values****//
                VDM_PRODUCT_Type_Cable? Prd_Type = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PRODUCT_TYPE_UFP_CABLE); //Getting from VI_File  

                // Receives respMsg.iDataObjCnt inside each branch just before it is compared, so
                // it is never read unassigned.
                int iP_2;
                #region Check number of data objects in message per PD specification.
                // Under 2X the expected count is always 5, whatever the product type. Example: a
                // 2X response with 6 data objects gets Failed, with the text "Number of Data
                // Objects is 6" and the protocol index.
                if (pdSpecRev == PD_Spec_Revision.REV_Spec_2X)
                {
                    iP_2 = respMsg.iDataObjCnt;
                    if (iP_2 == 5)
                    {
                        Check_Data_Object_Count.UpdateTestDesc($"Number of Data Objects is {iP_2} refer protocol index {respMsg.ActualGlobalIndex}");
                        Check_Data_Object_Count.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        Check_Data_Object_Count.UpdateTestResult(TestResult.Failed);
                        Check_Data_Object_Count.UpdateTestDesc($"Number of Data Objects is {iP_2} refer protocol index {respMsg.ActualGlobalIndex}");
                    }
                }
                else
                {
                    // The lookup runs for every revision other than 2X, but the count is judged
                    // only for 3X and only when the lookup returns true. For a revision that is
                    // neither 2X nor 3X, no count is judged here. Check_Data_Object_Count is
                    // passed to the helper along with the element.
                    b_status = ModuleHelper.TryGetVIFElementStatus_New(Prd_Type, Check_Data_Object_Count, USB_PD_Module_C2_Enums.PRODUCT_TYPE_UFP_CABLE, true);

                    if (pdSpecRev == PD_Spec_Revision.REV_Spec_3X)
                    {
                        if(b_status)
                        {
                            #region If Product type is Active cable, that time data object count should be 6
                            // Under 3X an active cable must send 6 data objects, and a passive
                            // cable or VCONN-powered device must send 5. Example: an active cable
                            // that sends 5 gets Failed, with the text "Product_Type is Active
                            // Cable and the Number of Data Object is 5". If the product type is
                            // none of these three, the count result is not updated here.
                            if (Prd_Type == VDM_PRODUCT_Type_Cable.ACTIVE_CABLE)
                            {
                                iP_2 = respMsg.iDataObjCnt;
                                if (iP_2 == 6)
                                    Check_Data_Object_Count.UpdateTestResult(TestResult.Passed);
                                else
                                    Check_Data_Object_Count.UpdateTestResult(TestResult.Failed);

                                Check_Data_Object_Count.UpdateTestDesc($"Product_Type is Active Cable and the Number of Data Object is {iP_2}");
                            }
                            #endregion

                            #region If Product type is Passive cable , that time data object count should be 5
                            else if (Prd_Type == VDM_PRODUCT_Type_Cable.PASSIVE_CABLE)
                            {
                                iP_2 = respMsg.iDataObjCnt;
                                if (iP_2 == 5)
                                    Check_Data_Object_Count.UpdateTestResult(TestResult.Passed);
                                else
                                    Check_Data_Object_Count.UpdateTestResult(TestResult.Failed);

                                Check_Data_Object_Count.UpdateTestDesc($"Product_Type is Passive Cable and the Number of Data Object is {iP_2}");
                            }
                            #endregion

                            #region If Product type is VCONN-Powered USB Device , that time data object count should be 5
                            else if (Prd_Type == VDM_PRODUCT_Type_Cable.VCONN_POWERD_DEVICE)
                            {
                                iP_2 = respMsg.iDataObjCnt;
                                if (iP_2 == 5)
                                    Check_Data_Object_Count.UpdateTestResult(TestResult.Passed);
                                else
                                    Check_Data_Object_Count.UpdateTestResult(TestResult.Failed);

                                Check_Data_Object_Count.UpdateTestDesc($"Product_Type is VCONN POWERED DEVICE and the Number of Data Object is {iP_2}");
                            }
                            #endregion
                        }
                        
                    }
                }
                #endregion

                #region Check all the fields of ID_Header_VDO.
                // PdoList[1] is read as the ID Header VDO. Every decoded header field and every
                // raw-bit check below uses this object.
                PDOData m_PdoData = respMsg.PdoList[1];

                //Collect values for the parameters
                PDOElement Check_1 = m_PdoData.GetPDOElement(PDOEnum.UFP_as_UsbDevice, "");
                // Check_1 through Check_5 are the decoded header fields, taken by PDOEnum key with
                // an empty second argument. Each is paired with a VIF lookup in the regions that
                // follow.
                PDOElement Check_2 = m_PdoData.GetPDOElement(PDOEnum.UFP_as_UsbHost, "");
                PDOElement Check_3 = m_PdoData.GetPDOElement(PDOEnum.Product_type, "");
                PDOElement Check_4 = m_PdoData.GetPDOElement(PDOEnum.Vendor_ID, "");

                PDOElement Check_5 = m_PdoData.GetPDOElement(PDOEnum.Modal_operation_supported, "");

                #region Data Capable as USB Host
                // Each header field follows the same pattern. The VIF value is fetched, the
                // helper's bool decides whether a comparison happens, and when it returns false
                // this field is not compared at all.
                Status? dataCap = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DATA_CAPABLE_AS_USB_HOST); //Getting from VI_File
                bool status1 = ModuleHelper.TryGetVIFElementStatus_New(dataCap, Check_ID_header_VDO, USB_PD_Module_C2_Enums.DATA_CAPABLE_AS_USB_HOST, true);

                //Verify as per VI file
                if (status1)
                {
                    // This text holds both the VIF value and the packet value. It goes into the
                    // result text for both the mismatch and the match outcomes, so either one
                    // shows what was compared.
                    string vifAndPacketValues = "VIF: " + dataCap?.DeclaredName() + " ,PD packet: " + ((UUT_IsSupported)Check_1.ParamValue).ToString(); //Debug Info
                    // The two values are compared as strings. The packet's ParamValue is cast to
                    // Status and turned into text with the enum's ToString, while the VIF side
                    // uses DeclaredName. The "?? \"\"" keeps the right-hand side from being null
                    // when dataCap has no value.
                    if (((UUT_IsSupported)Check_1.ParamValue).ToString() != (dataCap?.DeclaredName() ?? ""))
                    {
                        // All ID header sub-checks write into the single Check_ID_header_VDO
                        // object, each calling UpdateTestResult and UpdateTestDesc in turn. How
                        // several outcomes on one object combine is decided by PDTestResult.
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Failed);
                        Check_ID_header_VDO.UpdateTestDesc("B31 (Data_Capable_as_USB_Host) : DUT's Data capable as USB Host mismatch with respect to VI file "
                            + vifAndPacketValues);
                    }
                    else
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Passed);
                        Check_ID_header_VDO.UpdateTestDesc("B31 (Data_Capable_as_USB_Host) : " + vifAndPacketValues);
                    }

                }
                #endregion

                #region Data can as USB device
                // Same string comparison as the host bit, applied to the device field, with
                // Check_2 as the packet side and DATA_CAPABLE_AS_USB_DEVICE as the VIF side.
                Status? dataCap2 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DATA_CAPABLE_AS_USB_DEVICE); //Getting from VI_File
                bool status2 = ModuleHelper.TryGetVIFElementStatus_New(dataCap2, Check_ID_header_VDO, USB_PD_Module_C2_Enums.DATA_CAPABLE_AS_USB_DEVICE, true);

                //Verify as per VI file
                if (status2)
                {
                    string vifAndPacketValues = "VIF: " + dataCap2?.DeclaredName() + " ,PD packet: " + ((UUT_IsSupported)Check_2.ParamValue).ToString();
                    //Verify as per VI file
                    if (((UUT_IsSupported)Check_2.ParamValue).ToString() != (dataCap2?.DeclaredName() ?? ""))
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Failed);
                        Check_ID_header_VDO.UpdateTestDesc("B30 (Data_Capable_as_USB_Device) : DUT's Data capable as USB Device mismatch with respect to VI file "
                            + vifAndPacketValues);
                    }
                    else
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Passed);
                        Check_ID_header_VDO.UpdateTestDesc("B30 (Data_Capable_as_USB_Device) : " + vifAndPacketValues);
                    }

                }
                #endregion

                #region Product type        //Product type can be identified from VDM_Discovery ID ACK Response - product type UFP field actually                
                // The VIF product type is read again into its own local. Here it is compared
                // directly as an enum with the decoded Product_type field, not through strings.
                VDM_PRODUCT_Type_Cable? Prd_Type1 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PRODUCT_TYPE_UFP_CABLE); //Getting from VI_File  

                //---Check if the parameter value is enabled in VI file or not                
                bool status3 = ModuleHelper.TryGetVIFElementStatus_New(Prd_Type1, Check_ID_header_VDO, USB_PD_Module_C2_Enums.PRODUCT_TYPE_UFP_CABLE, true);

                //---Verify as per VI file
                if (status3)
                {
                    string vifAndPacketValues = "VIF: " + Prd_Type1?.DeclaredName() + " ,PD packet: " + ((VDM_PRODUCT_Type_Cable)Check_3.ParamValue).DeclaredName();
                    // Comparing a nullable enum with != is true when Prd_Type1 is null, so a
                    // missing VIF value would count as a mismatch if the helper let the comparison
                    // run.
                    if ((VDM_PRODUCT_Type_Cable)Check_3.ParamValue != Prd_Type1)
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Failed);
                        Check_ID_header_VDO.UpdateTestDesc("B29…27 (Product_Type) : DUT's Product type mismatch with respect to VI file "
                            + vifAndPacketValues);
                    }
                    else
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Passed);
                        Check_ID_header_VDO.UpdateTestDesc("B29…27 (Product_Type ) : " + vifAndPacketValues);
                    }
                }
                #endregion

                #region Modal Operation Supported
                // Modal Operation Supported uses the same Status-to-string comparison as the data
                // capability bits, with Check_5 as the packet side.
                Status?
                    Modal_operation_supported =
                    GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.MODAL_OPERATION_SUPPORTED); //Getting from VI_File
                bool status5 = ModuleHelper.TryGetVIFElementStatus_New(Modal_operation_supported, Check_ID_header_VDO, USB_PD_Module_C2_Enums.MODAL_OPERATION_SUPPORTED, true);
               
                if (status5)
                {
                    string vifAndPacketValues = "VIF: " + Modal_operation_supported?.DeclaredName() + " ,PD packet: " + ((UUT_IsSupported)Check_5.ParamValue).ToString();
                    if (((UUT_IsSupported)Check_5.ParamValue).ToString() != (Modal_operation_supported?.DeclaredName() ?? ""))
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Failed);
                        Check_ID_header_VDO.UpdateTestDesc("B26 (Modal_Operation_Supported) : DUT's Modal Operation Supported mismatch with respect to VI file "
                            + vifAndPacketValues);
                    }
                    else
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Passed);
                        Check_ID_header_VDO.UpdateTestDesc("B26 (Modal_Operation_Supported) : " + vifAndPacketValues);
                    }
                }
                #endregion

                #region Vendor ID
                // The Vendor ID is read as a VIFElementClass rather than an enum. Its SpecVal is
                // compared numerically with the decoded Vendor_ID ParamValue.
                VIFElementClass Check_0 =
                    GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_VID); //Getting from VI_File

                bool status4 = ModuleHelper.TryGetVIFElementStatus_New(Check_0, Check_ID_header_VDO, USB_PD_Module_C2_Enums.USB_VID, true);
                //---Verify as per VI file
                if (status4)
                {
                    string vifAndPacketValues = "VIF: " + Check_0.SpecVal + " ,PD packet: " + Check_4.ParamValue;
                    // The values are compared directly, with no string conversion. The result text
                    // shows both values either way.
                    if (Check_4.ParamValue != Check_0.SpecVal)
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Failed);
                        Check_ID_header_VDO.UpdateTestDesc("B15-0 (USB_VID) : DUT's Vendor ID mismatch with respect to VI file "
                            + vifAndPacketValues);
                    }
                    else
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Passed);
                        Check_ID_header_VDO.UpdateTestDesc("B15-0 (USB_VID) : " + vifAndPacketValues);
                    }
                }
                #endregion

                #region SPR -  B25 to  B16 SHALL be set to 0b
                // Under 2X the ten bits 25..16 of the ID Header must all be zero. Example: raw
                // 0x00410000 shifted right 16 gives 0x41, masked with 0x3FF stays 0x41, which is
                // non-zero, so the result is Failed.
                if (pdSpecRev == PD_Spec_Revision.REV_Spec_2X)
                {
                    uint checkvalue = ((m_PdoData.PdoRawData >> (16)) & (0x3FF));
                    if(checkvalue != 0)
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Failed);
                        Check_ID_header_VDO.UpdateTestDesc($"B25 to B16 is not set to Zero, Refer protocol index {respMsg.ActualGlobalIndex}");
                    }
                    else
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Passed);
                        Check_ID_header_VDO.UpdateTestDesc("B25 to B16 is set to Zero");
                    }
                }
                else
                {
                    // Outside 2X only bits 25..23 are checked here, because bits 22..21 carry the
                    // connector type instead. Example: raw 0x01000000 shifted right 23 gives 2,
                    // masked with 0x07 stays 2, so the result is Failed.
                    uint checkvalue2 = ((m_PdoData.PdoRawData >> 23) & (0x07));
                    if (checkvalue2 != 0)
                    { 
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Failed);
                        Check_ID_header_VDO.UpdateTestDesc($"B25 to B23 is not set to Zero, Refer protocol index {respMsg.ActualGlobalIndex}");
                    }
                    else
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Passed);
                        Check_ID_header_VDO.UpdateTestDesc("B25 to B23 is set to Zero");
                    }
                   
                    PDOElement connectorIdElement = m_PdoData.GetPDOElement(PDOEnum.ConnectorID, "");
                    // Bits 22..21 hold the connector type. Example: raw 0x00400000 shifted right
                    // 21 gives 2, masked with 0x03 stays 2, and that is then cast to
                    // IDHeaderConnetorType.
                    uint B21_22_Value = ((m_PdoData.PdoRawData >> 21) & (0x03));
                    IDHeaderConnetorType? connectorType = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ID_Header_Connector_Type);
                    bool Connector_status = ModuleHelper.TryGetVIFElementStatus_New(connectorType, Check_ID_header_VDO, USB_PD_Module_C2_Enums.ID_Header_Connector_Type, true);

                    if(Connector_status)
                    {
                        // Both values go to the debug log before they are compared, so the trace
                        // shows what was compared even when the result is Passed.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"IDHeaderConnetorType {(IDHeaderConnetorType)B21_22_Value} and {connectorType}");
                        // The two values are compared by enum name. Calling ToString on a null
                        // nullable gives an empty string, so a missing VIF value would not match
                        // any decoded connector type.
                        if(connectorType.ToString() != ((IDHeaderConnetorType)B21_22_Value).ToString())
                        {
                            Check_ID_header_VDO.UpdateTestResult(TestResult.Failed);
                            Check_ID_header_VDO.UpdateTestDesc($"Check fails, B22…21 does not match VIF field ID_Header_Connector_Type ");
                        }
                        else
                        {
                            Check_ID_header_VDO.UpdateTestResult(TestResult.Passed);
                            Check_ID_header_VDO.UpdateTestDesc($"ID_Header_Connector_Type is macthed with VIF, Obtained is {connectorType}");
                        }
                    }

                    /*  It SHALL be set to zero  */
                    uint checkvalue3 = ((m_PdoData.PdoRawData >> 16) & (0x0F));
                    // This check records only a failure; a zero value leaves the ID header result
                    // as the checks above left it. Example: raw 0x00030000 shifted right 16 and
                    // masked with 0x0F gives 3, so the result is Failed.
                    if (checkvalue3 != 0)
                    {
                        Check_ID_header_VDO.UpdateTestResult(TestResult.Failed);
                        Check_ID_header_VDO.UpdateTestDesc($"B20 to B16 is not set to Zero, Refer protocol index {respMsg.ActualGlobalIndex}");
                    }
                }
                #endregion
                #endregion

                #region Check XID value
                // PdoList[2] supplies the XID. Its comparison with the VIF USB_XID goes into
                // Check_Cert_Stat_VDO, the only check that writes to that result.
                PDOData PdoData1 = respMsg.PdoList[2];

                PDOElement Check_8 = PdoData1.GetPDOElement(PDOEnum.XID, "");

                VIFElementClass Check_a =
                GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_XID); //Getting from VI_File
                bool status_2 = ModuleHelper.TryGetVIFElementStatus_New(Check_a, Check_Cert_Stat_VDO, USB_PD_Module_C2_Enums.USB_XID, true);
                if (status_2)
                {
                    // The text is labelled "XID" and then prefixed with [FAIL] or [PASS] below, so
                    // the outcome can be read from the text alone.
                    string vifAndPacketValues = "XID" + " :: VIF: " + Check_a.SpecVal + " ,PD packet: " + Check_8.ParamValue;
                    if (Check_8.ParamValue != Check_a.SpecVal)
                    {
                        Check_Cert_Stat_VDO.UpdateTestResult(TestResult.Failed);
                        Check_Cert_Stat_VDO.UpdateTestDesc("[FAIL] :: " + vifAndPacketValues);
                    }
                    else
                    {
                        Check_Cert_Stat_VDO.UpdateTestResult(TestResult.Passed);
                        Check_Cert_Stat_VDO.UpdateTestDesc("[PASS] :: " + vifAndPacketValues);
                    }
                }
                #endregion Check XID value

                #region Check Product id and bcdDevice
                // PdoList[3] supplies the Product ID and bcdDevice. Both comparisons write into
                // Check_Product_VDO, and the bcdDevice check runs whatever the Product ID check
                // found.
                PDOData PdoData2 = respMsg.PdoList[3];

                //---------Collect values for the parameters
                PDOElement Check_10 = PdoData2.GetPDOElement(PDOEnum.ProductID, "");
                PDOElement Check_11 = PdoData2.GetPDOElement(PDOEnum.BcdDevice, "");
                //----------

                VIFElementClass Check_c =
                    GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PDID); //Getting from VI_File
                bool status_3 = ModuleHelper.TryGetVIFElementStatus_New(Check_c, Check_Product_VDO, USB_PD_Module_C2_Enums.USB_PDID, true);
                //---Verify as per VI file
                if (status_3)
                {
                    string vifAndPacketValues = "PID" + " :: VIF: " + Check_c.SpecVal + " ,PD packet: " + Check_10.ParamValue;
                    if (Check_10.ParamValue != Check_c.SpecVal)
                    {
                        Check_Product_VDO.UpdateTestResult(TestResult.Failed);
                        Check_Product_VDO.UpdateTestDesc("[FAIL] :: " + vifAndPacketValues);
                    }
                    else
                    {
                        Check_Product_VDO.UpdateTestResult(TestResult.Passed);
                        Check_Product_VDO.UpdateTestDesc("[PASS] :: " + vifAndPacketValues);
                    }
                }

                // bcdDevice is compared as a raw SpecVal against the decoded BcdDevice ParamValue,
                // with the same [FAIL]/[PASS] text style as the Product ID.
                VIFElementClass Check_b = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.BCDDEVICE); //Getting from VI_File
                bool status_1 = ModuleHelper.TryGetVIFElementStatus_New(Check_b, Check_Product_VDO, USB_PD_Module_C2_Enums.BCDDEVICE, true);
                //Verify as per VI file
                if (status_1)
                {
                    string vifAndPacketValues = "bcdDevice" + " :: VIF: " + Check_b.SpecVal + " ,PD packet: " + Check_11.ParamValue;
                    if (Check_11.ParamValue != Check_b.SpecVal)
                    {
                        Check_Product_VDO.UpdateTestResult(TestResult.Failed);
                        Check_Product_VDO.UpdateTestDesc("[FAIL] ::" + vifAndPacketValues);
                    }
                    else
                    {
                        Check_Product_VDO.UpdateTestResult(TestResult.Passed);
                        Check_Product_VDO.UpdateTestDesc("[PASS] ::" + vifAndPacketValues);
                    }
                }
                #endregion Check Product id and bcdDevice

                #region Check Cable VDO values
                // The Cable VDO result is set to Passed before any cable check runs. Most checks
                // below call UpdateTestResult only with Failed on a mismatch; the EPR Mode blocks
                // and the 2X bit-17 check also call it with Passed.
                Check_Cable_VDO.UpdateTestResult(TestResult.Passed);
                // The VIF product type is read a third time. Whether it has a value decides
                // between the type-specific cable checks and an immediate failure.
                VDM_PRODUCT_Type_Cable? Prd_Type2 =
                GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PRODUCT_TYPE_UFP_CABLE); //Getting from VI_File  
                // Shared flag for the VBUS-through-cable checks. The active branch clears it on an
                // invalid field value, and the passive branch passes it by ref to
                // ValidateS_VBUS_through_cable so that helper can change it.
                bool is_valid = true;
                if (Prd_Type2.HasValue)
                {
                    // Index 4 is read with ElementAtOrDefault, so a response with four or fewer
                    // objects gives a freshly built PDOData("") instead of throwing. Every cable
                    // field below is then read from that object.
                    PDOData PdoData = respMsg.PdoList.ElementAtOrDefault(4) ?? new PDOData("");

                    // Bit 17 of the Cable VDO is read once and reused. It is the EPR Mode Capable
                    // flag under 3X, must be zero under 2X, and also decides whether the Max VBUS
                    // and current rules apply. Example: raw 0x00020000 gives 1.
                    uint X2_1_value = ((PdoData.PdoRawData >> (17)) & 0x1);

                    #region If cable type is active cable
                    // The active cable rules cover HW/FW version, VDO version or reserved bits,
                    // plug type, EPR, latency and termination. Under 3X they add Max VBUS and SBU,
                    // and after that come VBUS current, the SOP'' controller, speed and, for 3X,
                    // the Active Cable VDO 2 at index 5.
                    if (Prd_Type2 == VDM_PRODUCT_Type_Cable.ACTIVE_CABLE)
                    {
                        PDOElement Check_12 = PdoData.GetPDOElement(PDOEnum.HWVersion, "");

                        VIFElementClass Check_16 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.HWVERSION);
                        bool status_16 = ModuleHelper.TryGetVIFElementStatus_New(Check_16, Check_Cable_VDO, USB_PD_Module_C2_Enums.HWVERSION, true);
                        #region Validation HW version
                        /* Compare Cable HW version */
                        if (status_16)
                        {
                            // A HW version mismatch records Failed with both values in the text. A
                            // match records nothing, which leaves the result as seeded.
                            if (Check_12.ParamValue != Check_16.SpecVal)
                            {
                                string Str = string.Format("Mismatch in cable HW version. VIF value = {0}, PD message = {1}", Check_16.SpecVal, Check_12.ParamValue);
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc((Str));
                            }
                        }
                        #endregion Validation HW version

                        PDOElement Check_13 = PdoData.GetPDOElement(PDOEnum.VersionNo, "");

                        VIFElementClass Check_17 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VERSIONNUMBER);
                        bool status_17 = ModuleHelper.TryGetVIFElementStatus_New(Check_17, Check_Cable_VDO, USB_PD_Module_C2_Enums.VERSIONNUMBER, true);
                        #region Validate FW version
                        if (status_17)
                        {
                            // FW version is checked the same way, comparing the decoded VersionNo
                            // field with the VIF VERSIONNUMBER SpecVal.
                            if (Check_13.ParamValue != Check_17.SpecVal)
                            {
                                string Str = string.Format("Mismatch in cable FW version. VIF value = {0}, PD message = {1}", Check_17.SpecVal, Check_13.ParamValue);
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc((Str));
                            }
                        }
                        #endregion Validate FW version

                        // Under 3X the active cable's VDO version field must be 0x03. A null
                        // element skips the check rather than failing it.
                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_3X)
                        {
                            PDOElement B25to23Element = PdoData.GetPDOElement(PDOEnum.VDOPassiveCableVer, "");
                            if(B25to23Element != null)
                            {
                                if (B25to23Element.ParamValue != 0x03)
                                {
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc("(Passive Cable VDO): Dut Sent Invalid message: VDO Version field");
                                }
                            }
                            
                        }
                        else
                        {
                            // ------ Rserved value Check
                            uint value_2 = ((PdoData.PdoRawData >> (21)) & (0x07));
                            // Under 2X bits 23..21 are reserved and must be zero. Example: raw
                            // 0x00200000 shifted right 21 and masked with 0x07 gives 1, so the
                            // result is Failed.
                            if (value_2 != 0)
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc("(Passive Cable VDO): B23..B21 is not set to Reserved 000b");
                            }
                        }

                        // ------ Rserved value Check
                        uint value_30 = ((PdoData.PdoRawData >> (20)) & (1));
                        // Bit 20 must be zero under both revisions. Example: raw 0x00100000
                        // shifted right 20 and masked with 1 gives 1, so the result is Failed.
                        if (value_30 != 0)
                        {
                            Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                            Check_Cable_VDO.UpdateTestDesc("(Passive Cable VDO): Dut Sent Invalid message: Reserved bit :20");
                        }

                        #region Validation USB Type-C plug type
                        // Under 2X the plug type comes from the decoded field and is compared with
                        // the VIF ConnectorType converted to int.
                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_2X)
                        {
                            PDOElement TypeA_B_C_4__Idx16_breakout_not_supported = PdoData.GetPDOElement(PDOEnum.TypeA_B_C_4__Idx16_breakout_not_supported, "");
                            ConnectorType? USB_Type_pass = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_to_Type_A_B_C);
                            bool ShortConnection_status = ModuleHelper.TryGetVIFElementStatus_New(USB_Type_pass, Check_Cable_VDO, USB_PD_Module_C2_Enums.Type_C_to_Type_A_B_C, true);
                            if (ShortConnection_status)
                            {
                                if (TypeA_B_C_4__Idx16_breakout_not_supported.ParamValue != (int)USB_Type_pass.Value)
                                {
                                    string Str = string.Format("Mismatch in Type_C_to_Type_A_B_C parameter. VIF value = {0}, PD message = {1}", (int)USB_Type_pass.Value, TypeA_B_C_4__Idx16_breakout_not_supported.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }
                        }
                        else
                        {
                            // Under 3X the plug type is read from raw bits 19..18 and compared
                            // with the VIF connector enum as an int. Example: raw 0x000C0000
                            // shifted right 18 and masked with 0x3 gives 3.
                            uint X2_1_value_a = ((PdoData.PdoRawData >> (18)) & (0x3));
                            Type_C_To_Type_C_CAP_VDM_V2? USBConnectorTypes = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.XR2_USB_Connector);
                            bool USBConnectorTypes_status = ModuleHelper.TryGetVIFElementStatus_New(USBConnectorTypes, Check_Cable_VDO, USB_PD_Module_C2_Enums.XR2_USB_Connector, true);
                            if (USBConnectorTypes_status)
                            {
                                if (X2_1_value_a != (int)USBConnectorTypes.Value)
                                {
                                    string Str = string.Format("Mismatch in Type_C_To_Type_C_Capt_Vdm_V2  parameter. VIF value = {0}, PD message = {1}", (int)USBConnectorTypes.Value, X2_1_value_a);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }
                        }
                        #endregion

                        #region Validation EPR Mode Capable
                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_3X)
                        {
                            // The "?? Status.NA" means EPRModeCapableCable always has a value, so
                            // .Value below cannot throw even when the VIF element is missing.
                            Status? EPRModeCapableCable = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Mode_Capable_Cable) ?? Status.NA;

                            // The result is Passed when bit 17 equals the VIF value, or when the
                            // VIF value is NA. It is then set to Failed again if bit 17 is 1 while
                            // the VIF is NA. Example: VIF missing and bit 17 = 0 gives Passed; VIF
                            // missing and bit 17 = 1 gives Failed.
                            if (X2_1_value == (uint)EPRModeCapableCable.Value || EPRModeCapableCable.Value == Status.NA)
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Passed);
                                if (X2_1_value == 1 && EPRModeCapableCable.Value == Status.NA)
                                {
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                }
                            }
                            else
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                            }

                            // The text casts the raw bit to Status, so both sides are shown as
                            // declared names.
                            Check_Cable_VDO.UpdateTestDesc($"B17 EPR Mode Capable VIF value:{EPRModeCapableCable?.DeclaredName()} and PD message value: {((Status)X2_1_value).DeclaredName()}");
                        }
                        else
                        {
                            // Under 2X bit 17 must be zero, and this check records Passed or
                            // Failed either way. The text always includes the decoded bit.
                            if (X2_1_value != 0)
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                            }
                            else
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Passed);
                            }
                            Check_Cable_VDO.UpdateTestDesc($"B17 Shall be set to zero, Decoded value :{X2_1_value}");
                        }
                        #endregion

                        #region Validation Cable latency
                        // Cable latency is compared as a raw SpecVal against the decoded
                        // CableLatency field; only a mismatch is recorded.
                        PDOElement Check_15 = PdoData.GetPDOElement(PDOEnum.CableLatency, "");
                        VIFElementClass Check_19 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_LATENCY_DELAY); //Getting from VI_File
                        bool status_19 = ModuleHelper.TryGetVIFElementStatus_New(Check_19, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_LATENCY_DELAY, true);
                        if (status_19)
                        {
                            if (Check_15.ParamValue != Check_19.SpecVal)
                            {
                                string Str = string.Format("Mismatch in cable latency parameter. VIF value = {0}, PD message = {1}", Check_19.SpecVal, Check_15.ParamValue);
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc((Str));
                            }
                        }
                        #endregion Validation Cable latency

                        #region Validation Cable Termination type
                        // The field name in the failure text comes from
                        // CABLE_TERMINATION.DeclaredName(), not from a fixed string.
                        PDOElement Check_16element = PdoData.GetPDOElement(PDOEnum.CableTermination, "");
                        VIFElementClass Check_21 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_TERMINATION); //Getting from VI_File
                        bool status_21 = ModuleHelper.TryGetVIFElementStatus_New(Check_21, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_TERMINATION, true);
                        if (status_21)
                        {
                            if (Check_16element.ParamValue != Check_21.SpecVal)
                            {
                                string Str = string.Format("Mismatch in {0} parameter. VIF value = {1}, PD message = {2}", USB_PD_Module_C2_Enums.CABLE_TERMINATION.DeclaredName(), Check_21.SpecVal, Check_16element.ParamValue);
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc((Str));
                            }
                        }
                        #endregion Validation Cable Termination type

                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_3X)
                        {
                            #region Validation Max VBUS Voltage
                            // The VIF Max VBUS value is a nullable enum converted to uint? before
                            // it is compared with the decoded field.
                            PDOElement MaxVBUSElement = PdoData.GetPDOElement(PDOEnum.MaxVBUSVoltage, "");
                            Max_VBUS_Vlt_VDM_V2? Max_VBUS_Vlt_VDM_V2 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.MAX_VBUS_VLT_VDM_V2);
                            bool Max_VBUS_Vlt_VDM_V2_status = ModuleHelper.TryGetVIFElementStatus_New(Max_VBUS_Vlt_VDM_V2, Check_Cable_VDO, USB_PD_Module_C2_Enums.MAX_VBUS_VLT_VDM_V2, true);
                            if (Max_VBUS_Vlt_VDM_V2_status)
                            {
                                if (MaxVBUSElement.ParamValue != (uint?)Max_VBUS_Vlt_VDM_V2)
                                {
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc("DUT's Max VBUS Voltage mismatch wrt VI file " + "{" +
                                        "DUT sent: " + MaxVBUSElement.ParamValue
                                        + " ~ Vi-File:" + Max_VBUS_Vlt_VDM_V2 + "}");
                                }
                            }

                            // When bit 17 (EPR capable) is set, the decoded Max VBUS must be 3,
                            // separately from the VIF comparison above. Both checks can record a
                            // failure, and this one's text names FIFTY_V as the VIF side.
                            if (X2_1_value == 1)
                            {
                                if (MaxVBUSElement.ParamValue != 3)
                                {
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc("DUT's Max VBUS Voltage mismatch wrt VI file " + "{" +
                                        "DUT sent: " + MaxVBUSElement.ParamValue
                                        + " ~ Vi-File:" + SelvaDex.Max_VBUS_Vlt_VDM_V2.FIFTY_V + "}");
                                }
                            }
                            #endregion

                            #region Validation SBU Supported
                            PDOElement SBUSupportedElement = PdoData.GetPDOElement(PDOEnum.SBUSupported, "");
                            // The field value is mapped in reverse: 0 becomes SUPPORTED and any
                            // other value becomes NOT_SUPPORTED. That mapped Status is what gets
                            // compared with the VIF value.
                            Status SBU_supported_val = SBUSupportedElement.ParamValue == 0 ? Status.SUPPORTED : Status.NOT_SUPPORTED;
                            Status? CABLE_SBU_SUPPORT = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_SBU_SUPPORT);
                            bool CABLE_SBU_SUPPORT_status = ModuleHelper.TryGetVIFElementStatus_New(CABLE_SBU_SUPPORT, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_SBU_SUPPORT, true);
                            if (CABLE_SBU_SUPPORT_status)
                            {
                                if (SBU_supported_val != CABLE_SBU_SUPPORT)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1} , PD message =  {2}", USB_PD_Module_C2_Enums.CABLE_SBU_SUPPORT.DeclaredName(), (int)CABLE_SBU_SUPPORT.Value, SBUSupportedElement.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }
                            #endregion

                            #region Validation SBU Type
                            // SBU type is compared as an int against the VIF SBUType enum. This is
                            // the last of the 3X-only checks in this block.
                            PDOElement SBUTypeElement = PdoData.GetPDOElement(PDOEnum.SBUType, "");
                            SBUType? CABLE_SBU_TYPE = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_SBU_TYPE);
                            bool CABLE_SBU_TYPE_status = ModuleHelper.TryGetVIFElementStatus_New(CABLE_SBU_TYPE, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_SBU_TYPE, true);
                            if (CABLE_SBU_TYPE_status)
                            {
                                if (SBUTypeElement.ParamValue != (int)CABLE_SBU_TYPE.Value)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1} , PD message =  {2}", USB_PD_Module_C2_Enums.CABLE_SBU_TYPE.DeclaredName(), (int)CABLE_SBU_TYPE.Value, SBUTypeElement.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }
                            #endregion
                        }

                        #region  Validation VBUS_Current_Handling_Capability
                        // A null element fails the whole VBUS-through-cable block. The null check
                        // only guards this element; the other elements are used without one.
                        PDOElement m_PdoData_test_b56 = PdoData.GetPDOElement(PDOEnum.VBUS_cbl_curHandlingCap, "");
                        bool SVBUS_status = false;
                        if (m_PdoData_test_b56 != null)
                        {
                            // Only 1 and 0 are accepted. 1 means VBUS passes through the cable and
                            // 0 means it does not, and any other value fails and clears is_valid
                            // so the bit checks that follow are skipped.
                            if (m_PdoData_test_b56.ParamValue == 1)
                            {
                                SVBUS_status = true;
                            }
                            else if (m_PdoData_test_b56.ParamValue == 0)
                            {
                                SVBUS_status = false;
                            }
                            else
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc("Invalid value in VBUS_through_cable");
                                is_valid = false;
                            }

                            if (is_valid)
                            {
                                if (SVBUS_status)
                                {
                                    // With VBUS through the cable, bits 6..5 (the current field)
                                    // must not be zero. Example: raw 0x00000040 shifted right 5
                                    // and masked with 0x3 gives 2, so it passes. Raw 0 gives 0, so
                                    // it fails.
                                    if (((PdoData.PdoRawData >> (5)) & (0x3)) == 0)
                                    {
                                        Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                        Check_Cable_VDO.UpdateTestDesc("If VBUS_Through_ Cable is YES, Cable_VBUS_Current");
                                    }
                                }
                                else
                                {
                                    // Without VBUS through the cable, bits 6..5 must be zero.
                                    // Example: raw 0x00000060 gives 3, so the result is Failed.
                                    if (((PdoData.PdoRawData >> (5)) & (0x3)) != 0)
                                    {
                                        Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                        Check_Cable_VDO.UpdateTestDesc("If VBUS_Through_ Cable is NO, Reserved 00b");
                                    }
                                }
                            }

                            if(pdSpecRev == PD_Spec_Revision.REV_Spec_3X)
                            {
                                if(X2_1_value == 1)
                                {
                                    // Under 3X, when bit 17 is set, the VIF's VBUS current entry
                                    // must be FIVE_A. The text reports FIVE_A as the packet side.
                                    Cable_VBUS_Current? VBUS_Current_Handling_CapabilityE4 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VBUS_Current_Handling_Capability_E4);
                                    if (VBUS_Current_Handling_CapabilityE4 != Cable_VBUS_Current.FIVE_A)
                                    {
                                        Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                        Check_Cable_VDO.UpdateTestDesc($"Mismatch in Cable_VBUS_Current parameter. VIF value = {(int)(VBUS_Current_Handling_CapabilityE4).Value}, PD message = {Cable_VBUS_Current.FIVE_A.ToString()}");
                                    }
                                }
                            }
                           
                        }
                        else
                        {
                            Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                            Check_Cable_VDO.UpdateTestDesc("Invalid VBUS_through_cable sent by DUT");
                        }
                        #endregion

                        #region   //------ Validation Cable_SOP_Controller_present
                        // The SOP'' controller field is compared only when the VIF lookup allows
                        // it.
                        PDOElement Cable_SOP_Controller_present = PdoData.GetPDOElement(PDOEnum.SOP__Controller_Type__B__0, "");
                        Status? controller_supported = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_SOP__CONTROLLER);
                        bool status_16r = ModuleHelper.TryGetVIFElementStatus_New(controller_supported, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_SOP__CONTROLLER, true);

                        if (status_16r)
                        {
                            // A ParseError type means the field could not be decoded from the
                            // response. This gets its own "missing" message, and the value
                            // comparison is not attempted.
                            if (Cable_SOP_Controller_present.PdoType == PDOEnum.ParseError)
                            {
                                string Str = string.Format("Value for {0} is missing in DUT's response", PDOEnum.SOP__Controller_Type__B__0.DeclaredName());
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc(Str);
                            }
                            else if (Cable_SOP_Controller_present.ParamValue != (int)controller_supported.Value)
                            {
                                string Str = string.Format("Mismatch in cable_sop''_controller parameter. VIF value = {0} , PD message =  {1}", (int)controller_supported.Value, Cable_SOP_Controller_present.ParamValue);
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc((Str));
                            }
                        }
                        #endregion

                        #region //------ Validation USB highest speed / Superspeed support
                        // 3X compares the decoded USB highest speed with the VIF enum as an int.
                        // The 2X block below uses a different element and VIF key, and exactly one
                        // of the two runs for each revision.
                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_3X)
                        {
                            PDOElement Cable_USB_Highest_Speed = PdoData.GetPDOElement(PDOEnum.USBHighestSpeed, "");
                            CableUSBHighestSpeed? Cable_USB_Highest_Speed_VIF = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_USB_Highest_Speed);
                            bool Cable_USB_Highest_SpeeddSSup = ModuleHelper.TryGetVIFElementStatus_New(Cable_USB_Highest_Speed_VIF, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_USB_Highest_Speed, true);
                            if (Cable_USB_Highest_SpeeddSSup)
                            {
                                if (Cable_USB_Highest_Speed.ParamValue != (int)Cable_USB_Highest_Speed_VIF.Value)
                                {
                                    string Str = string.Format("Mismatch in Cable_USB_Highest_Speed parameter. VIF value = {0} , PD message =  {1}", (int)Cable_USB_Highest_Speed_VIF.Value, Cable_USB_Highest_Speed.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }
                        }
                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_2X)
                        {
                            // Under 2X the VBUSThroughCable element is compared with the VIF
                            // CABLE_SUPPORT entry converted to int.
                            PDOElement Cable_SS_Support = PdoData.GetPDOElement(PDOEnum.VBUSThroughCable, "");
                            Cable_SS_Support? Cable_SS_Supported = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_SUPPORT);
                            bool Cable_SS_Support_status = ModuleHelper.TryGetVIFElementStatus_New(Cable_SS_Supported, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_SUPPORT, true);
                            if (Cable_SS_Support_status)
                            {
                                if (Cable_SS_Support.ParamValue != (int)Cable_SS_Supported.Value)
                                {
                                    string Str = string.Format("Mismatch in Cable_Superspeed_Support parameter. VIF value = {0} , PD message =  {1}", (int)Cable_SS_Supported.Value, Cable_SS_Support.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }
                        }
                        #endregion

                        // ******Validation Active Cable 2 VDO Check
                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_3X)
                        {
                            // PdoList[5] is read as the Active Cable VDO 2 by direct index. A 3X
                            // active response with only five objects throws here, which sends
                            // control to the catch block. All fourteen fields are decoded before
                            // any of them is compared.
                            PDOData PdoData4 = respMsg.PdoList[5];
                            PDOElement VDOElementMaxOpTemp = PdoData4.GetPDOElement(PDOEnum.MaxOpTemp, "");
                            PDOElement VDOElementShutdownTemp = PdoData4.GetPDOElement(PDOEnum.ShutdownTemp, "");
                            PDOElement VDOElementU3CLDPower = PdoData4.GetPDOElement(PDOEnum.U3_CLD_Power, "");
                            PDOElement VDOElementU3U0TransMode = PdoData4.GetPDOElement(PDOEnum.U3_to_U0_transition_mode, "");
                            PDOElement VDOElementPhysicalCon = PdoData4.GetPDOElement(PDOEnum.Physical_Connection_27, "");
                            PDOElement VDOElementActiveEle = PdoData4.GetPDOElement(PDOEnum.Active_element_26, "");
                            PDOElement VDOElementUSB_Comp = PdoData4.GetPDOElement(PDOEnum.USB_Comp_25, "");
                            PDOElement VDOElementUSB2HubHops = PdoData4.GetPDOElement(PDOEnum.USB2_Hub_Hops_Consumed, "");
                            PDOElement VDOElementUSB2Supported = PdoData4.GetPDOElement(PDOEnum.USB2_Supported, "");
                            PDOElement VDOElementUSB32Supported = PdoData4.GetPDOElement(PDOEnum.USB32_Supported, "");
                            PDOElement VDOElementLanesSupported = PdoData4.GetPDOElement(PDOEnum.LanesSupported, "");
                            PDOElement VDOElementOpticalIso = PdoData4.GetPDOElement(PDOEnum.Isolated, "");
                            PDOElement VDOElementUSB4Asymmetric = PdoData4.GetPDOElement(PDOEnum.USB4_Asymmetric_Mode, "");
                            PDOElement VDOElementUSBGen = PdoData4.GetPDOElement(PDOEnum.USB_Gen, "");

                            // Each VDO 2 field below follows the same pattern. The VIF lookup
                            // decides whether to compare, and a mismatch records Failed with the
                            // field's declared name and both values.
                            VIFElementClass CABLE_MAX_TEMP = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_MAX_TEMP);
                            bool CABLE_MAX_TEMP_status = ModuleHelper.TryGetVIFElementStatus_New(CABLE_MAX_TEMP, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_MAX_TEMP, true);
                            if (CABLE_MAX_TEMP_status)
                            {
                                if (VDOElementMaxOpTemp.ParamValue != CABLE_MAX_TEMP.SpecVal)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1} , PD message =  {2}", USB_PD_Module_C2_Enums.CABLE_MAX_TEMP.DeclaredName(), CABLE_MAX_TEMP.SpecVal, VDOElementMaxOpTemp.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            // Shutdown temperature is compared against SpecVal, while its failure
                            // text shows DecodedVal as the VIF value.
                            VIFElementClass CABLE_SHUTDOWN_TEMP = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_SHUTDOWN_TEMP);
                            bool CABLE_SHUTDOWN_TEMP_status = ModuleHelper.TryGetVIFElementStatus_New(CABLE_SHUTDOWN_TEMP, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_SHUTDOWN_TEMP, true);
                            if (CABLE_SHUTDOWN_TEMP_status)
                            {
                                if (VDOElementShutdownTemp.ParamValue != CABLE_SHUTDOWN_TEMP.SpecVal)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1} , PD message =  {2}", USB_PD_Module_C2_Enums.CABLE_SHUTDOWN_TEMP.DeclaredName(), CABLE_SHUTDOWN_TEMP.DecodedVal, VDOElementShutdownTemp.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            // U3/CLd power, the U3-to-U0 transition mode, physical connection and
                            // active element are all enum-typed VIF values, converted to int
                            // before comparison.
                            ActiveCableU3CLdPower? CABLE_U3CLD_POWER = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ACTIVE_CABLE_U3CLD_POWER);
                            bool status_CABLE_U3CLD_POWER = ModuleHelper.TryGetVIFElementStatus_New(CABLE_U3CLD_POWER, Check_Cable_VDO, USB_PD_Module_C2_Enums.ACTIVE_CABLE_U3CLD_POWER, true);
                            if (status_CABLE_U3CLD_POWER)
                            {
                                if (VDOElementU3CLDPower.ParamValue != (int)CABLE_U3CLD_POWER.Value)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1} , PD message =  {2}", USB_PD_Module_C2_Enums.ACTIVE_CABLE_U3CLD_POWER.DeclaredName(), (int)CABLE_U3CLD_POWER.Value, VDOElementU3CLDPower.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            ActiveCableU3U0TransMode? CBLE_TRANSITION_MODE_U3U0 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CBLE_TRANS_MODE_U3U0);
                            bool CBLE_TRANSITIO_status_MODE_U3U0 = ModuleHelper.TryGetVIFElementStatus_New(CBLE_TRANSITION_MODE_U3U0, Check_Cable_VDO, USB_PD_Module_C2_Enums.CBLE_TRANS_MODE_U3U0, true);
                            if (CBLE_TRANSITIO_status_MODE_U3U0)
                            {
                                if (VDOElementU3U0TransMode.ParamValue != (int)CBLE_TRANSITION_MODE_U3U0.Value)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1} , PD message =  {2}", USB_PD_Module_C2_Enums.CBLE_TRANS_MODE_U3U0.DeclaredName(), (int)CBLE_TRANSITION_MODE_U3U0.Value, VDOElementU3U0TransMode.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            ActiveCablePhysicalConnection? CBLE_PHYSICAL_CONN = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_PHY_CONNECTION_TYPE);
                            bool CBLE_PHYSICAL_CONN_status = ModuleHelper.TryGetVIFElementStatus_New(CBLE_PHYSICAL_CONN, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_PHY_CONNECTION_TYPE, true);
                            if (CBLE_PHYSICAL_CONN_status)
                            {
                                if (VDOElementPhysicalCon.ParamValue != (int)CBLE_PHYSICAL_CONN.Value)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1} , PD message =  {2}", USB_PD_Module_C2_Enums.CABLE_PHY_CONNECTION_TYPE.DeclaredName(), (int)CBLE_PHYSICAL_CONN.Value, VDOElementPhysicalCon.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            ActiveCableActiveElement? CBLE_ACTIVE_EMEMENT = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_ACTIVE_ELEMENT);
                            bool CBLE_ACTIVE_EMEMENT_status = ModuleHelper.TryGetVIFElementStatus_New(CBLE_ACTIVE_EMEMENT, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_ACTIVE_ELEMENT, true);
                            if (CBLE_ACTIVE_EMEMENT_status)
                            {
                                if (VDOElementActiveEle.ParamValue != (int)CBLE_ACTIVE_EMEMENT.Value)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1}  , PD message =   {2}", USB_PD_Module_C2_Enums.CABLE_ACTIVE_ELEMENT.DeclaredName(), (int)CBLE_ACTIVE_EMEMENT.Value, VDOElementActiveEle.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            Status? CABLE_USB_COMPLAINCE_CAPABILITY = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_USB_COMPLAINCE_CAPABILITY);
                            // As with SBU, a field value of 0 maps to SUPPORTED and any other
                            // value to NOT_SUPPORTED. The failure text shows the raw field value.
                            Status compliance_supported_value = VDOElementUSB_Comp.ParamValue == 0 ? Status.SUPPORTED : Status.NOT_SUPPORTED;
                            bool CBLE_USB_COMPLAINCE_STAUS = ModuleHelper.TryGetVIFElementStatus_New(CABLE_USB_COMPLAINCE_CAPABILITY, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_USB_COMPLAINCE_CAPABILITY, true);
                            if (CBLE_USB_COMPLAINCE_STAUS)
                            {
                                if (compliance_supported_value != CABLE_USB_COMPLAINCE_CAPABILITY)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1}  , PD message =   {2}", USB_PD_Module_C2_Enums.CABLE_USB_COMPLAINCE_CAPABILITY.DeclaredName(), (int)CABLE_USB_COMPLAINCE_CAPABILITY.Value, VDOElementUSB_Comp.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            // USB2 hub hops is a numeric VIFElementClass, compared on SpecVal
                            // rather than on an enum.
                            VIFElementClass CABLE_USB2_HUB_HOPS = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_USB2_HUB_HOPS);
                            bool CABLE_USB2_HUB_HOPS_status = ModuleHelper.TryGetVIFElementStatus_New(CABLE_USB2_HUB_HOPS, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_USB2_HUB_HOPS, true);
                            if (CABLE_USB2_HUB_HOPS_status)
                            {
                                if (VDOElementUSB2HubHops.ParamValue != CABLE_USB2_HUB_HOPS.SpecVal)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1}  , PD message =   {2}", USB_PD_Module_C2_Enums.CABLE_USB2_HUB_HOPS.DeclaredName(), CABLE_USB2_HUB_HOPS.SpecVal, VDOElementUSB2HubHops.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            Status? CABLE_USB2_SUPPORTED = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_USB2_SUPPORTED);
                            // The USB2 Supported field uses the same reverse mapping: 0 means
                            // SUPPORTED.
                            Status CABLE_USB2_SUPPORTED_val = VDOElementUSB2Supported.ParamValue == 0 ? Status.SUPPORTED : Status.NOT_SUPPORTED;
                            bool CABLE_USB2_SUPPORTED_status = ModuleHelper.TryGetVIFElementStatus_New(CABLE_USB2_SUPPORTED, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_USB2_SUPPORTED, true);
                            if (CABLE_USB2_SUPPORTED_status)
                            {
                                if (CABLE_USB2_SUPPORTED_val != CABLE_USB2_SUPPORTED)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1}  , PD message =   {2}", USB_PD_Module_C2_Enums.CABLE_USB2_SUPPORTED.DeclaredName(), (int)CABLE_USB2_SUPPORTED.Value, VDOElementUSB2Supported.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            // Lanes, optical isolation, USB4 asymmetric mode and USB generation
                            // are compared as ints against their VIF enums, one after another.
                            ActiveCableUSBLanes? CABLE_LANES_SUPPORTED = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_LANES_SUPPORTED);
                            bool CABLE_LANES_SUPPORTED_status = ModuleHelper.TryGetVIFElementStatus_New(CABLE_LANES_SUPPORTED, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_LANES_SUPPORTED, true);
                            if (CABLE_LANES_SUPPORTED_status)
                            {
                                if (VDOElementLanesSupported.ParamValue != (int)CABLE_LANES_SUPPORTED.Value)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1}  , PD message =   {2}", USB_PD_Module_C2_Enums.CABLE_LANES_SUPPORTED.DeclaredName(), (int)CABLE_LANES_SUPPORTED.Value, VDOElementLanesSupported.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            Status? OPTICAL_ISOLATION = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_OPTICAL_ISOLATION);
                            bool OPTICAL_ISOLATION_status = ModuleHelper.TryGetVIFElementStatus_New(OPTICAL_ISOLATION, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_OPTICAL_ISOLATION, true);
                            if (OPTICAL_ISOLATION_status)
                            {
                                if (VDOElementOpticalIso.ParamValue != (int)OPTICAL_ISOLATION.Value)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1}  , PD message =   {2}", USB_PD_Module_C2_Enums.CABLE_OPTICAL_ISOLATION.DeclaredName(), (int)OPTICAL_ISOLATION.Value, VDOElementOpticalIso.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            Status? CABLE_USB4_ASYMMETRIC_MODE = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_USB4_ASYMMETRIC_MODE);
                            bool CABLE_USB4_ASYMMETRIC_MODE_status = ModuleHelper.TryGetVIFElementStatus_New(CABLE_USB4_ASYMMETRIC_MODE, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_USB4_ASYMMETRIC_MODE, true);
                            if (CABLE_USB4_ASYMMETRIC_MODE_status)
                            {
                                if (VDOElementUSB4Asymmetric.ParamValue != (int)CABLE_USB4_ASYMMETRIC_MODE.Value)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1}  , PD message =   {2}", USB_PD_Module_C2_Enums.CABLE_USB4_ASYMMETRIC_MODE.DeclaredName(), (int)CABLE_USB4_ASYMMETRIC_MODE.Value, VDOElementUSB4Asymmetric.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            ActiveCableUSB? CABLE_USB_GEN = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_USB_GEN);
                            bool CABLE_USB_GEN_status = ModuleHelper.TryGetVIFElementStatus_New(CABLE_USB_GEN, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_USB_GEN, true);
                            if (CABLE_USB_GEN_status)
                            {
                                if (VDOElementUSBGen.ParamValue != (int)CABLE_USB_GEN.Value)
                                {
                                    string Str = string.Format("Mismatch in {0} parameter. VIF value = {1}  , PD message =   {2}", USB_PD_Module_C2_Enums.CABLE_USB_GEN.DeclaredName(), (int)CABLE_USB_GEN.Value, VDOElementUSBGen.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }

                            // Bit 15 of the Active Cable VDO 2 must be zero. Example: raw
                            // 0x00008000 shifted right 15 and masked with 1 gives 1, so the result
                            // is Failed.
                            if (((PdoData4.PdoRawData >> (15)) & (1)) != 0)
                            {
                                Check_Cable_VDO.UpdateTestDesc("Active Cable VDO 2 consistency - B15 is not Reserved ");
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                            }
                        }
                    }
                    #endregion
                    #region ---If cable type is passive cable
                    else if (Prd_Type2 == VDM_PRODUCT_Type_Cable.PASSIVE_CABLE)
                    {
                        // The passive cable rules repeat the HW/FW version, plug type, EPR,
                        // latency and termination checks. They differ in the expected VDO version
                        // and the extra reserved bits, and they hand the VBUS checks to helper
                        // methods.
                        PDOElement Check_12 = PdoData.GetPDOElement(PDOEnum.HWVersion, "");

                        VIFElementClass Check_16 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.HWVERSION);
                        bool status_16 = ModuleHelper.TryGetVIFElementStatus_New(Check_16, Check_Cable_VDO, USB_PD_Module_C2_Enums.HWVERSION, true);
                        #region Validate HW version
                        if (status_16)
                        {
                            if (Check_12.ParamValue != Check_16.SpecVal)
                            {
                                string Str = string.Format("Mismatch in cable HW version. VIF value = {0}, PD message = {1}", Check_16.SpecVal, Check_12.ParamValue);
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc((Str));
                            }
                        }
                        #endregion Validate HW version
                        PDOElement Check_13 = PdoData.GetPDOElement(PDOEnum.VersionNo, "");

                        VIFElementClass Check_17 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VERSIONNUMBER);
                        bool status_17 = ModuleHelper.TryGetVIFElementStatus_New(Check_17, Check_Cable_VDO, USB_PD_Module_C2_Enums.VERSIONNUMBER, true);
                        #region  Validate FW version
                        if (status_17)
                        {
                            if (Check_13.ParamValue != Check_17.SpecVal)
                            {
                                string Str = string.Format("Mismatch in cable FW version. VIF value = {0}, PD message = {1}", Check_17.SpecVal, Check_13.ParamValue);
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc((Str));
                            }
                        }
                        #endregion  Validate FW version
                        // Under 3X a passive cable's VDO version field must be 0x00, where an
                        // active cable must send 0x03. A null element skips the check.
                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_3X)
                        {
                            PDOElement B25to23Element = PdoData.GetPDOElement(PDOEnum.VDOPassiveCableVer, "");
                            if(B25to23Element != null)
                            {
                                if (B25to23Element.ParamValue != 0x00)
                                {
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc("(Passive Cable VDO): Dut Sent Invalid message: VDO Version field");
                                }
                            }
                            
                        }
                        else
                        {
                            // ------ Rserved value Check
                            uint value_2 = ((PdoData.PdoRawData >> (21)) & (0x07));
                            // Under 2X bits 23..21 are reserved and must be zero, the same as for
                            // active cables.
                            if (value_2 != 0)
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc("(Passive Cable VDO): B23..B21 is not set to Reserved 000b");
                            }
                        }

                        // ------ Rserved value Check
                        uint value_31 = ((PdoData.PdoRawData >> (20)) & (1));
                        // Bit 20 must be zero. Example: raw 0x00100000 gives 1, so the result is
                        // Failed.
                        if (value_31 != 0)
                        {
                            Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                            Check_Cable_VDO.UpdateTestDesc("(Passive Cable VDO): B20 is not set to Reserved 0b");
                        }

                        #region Validation USB Type-C plug type
                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_2X)
                        {
                            PDOElement TypeA_B_C_4__Idx16_breakout_not_supported = PdoData.GetPDOElement(PDOEnum.TypeA_B_C_4__Idx16_breakout_not_supported, "");
                            ConnectorType? USB_Type_pass = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_to_Type_A_B_C);
                            bool ShortConnection_status = ModuleHelper.TryGetVIFElementStatus_New(USB_Type_pass, Check_Cable_VDO, USB_PD_Module_C2_Enums.Type_C_to_Type_A_B_C, true);
                            if (ShortConnection_status)
                            {
                                if (TypeA_B_C_4__Idx16_breakout_not_supported.ParamValue != (int)USB_Type_pass.Value)
                                {
                                    string Str = string.Format("Mismatch in Type_C_to_Type_A_B_C parameter. VIF value = {0}, PD message = {1}", (int)USB_Type_pass.Value, TypeA_B_C_4__Idx16_breakout_not_supported.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }
                        }
                        else
                        {
                            // Bits 19..18 are compared here with the VIF connector enum converted
                            // to uint?, where the active branch compares them with the enum's int
                            // value.
                            uint X2_1_value_a = ((PdoData.PdoRawData >> (18)) & (0x3));
                            Type_C_To_Type_C_CAP_VDM_V2? USBConnectorTypes = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.XR2_USB_Connector);
                            bool USBConnectorTypes_status = ModuleHelper.TryGetVIFElementStatus_New(USBConnectorTypes, Check_Cable_VDO, USB_PD_Module_C2_Enums.XR2_USB_Connector, true);
                            if (USBConnectorTypes_status)
                            {
                                if (X2_1_value_a != (uint?)USBConnectorTypes)
                                {
                                    string Str = string.Format("Mismatch in Type_C_To_Type_C_Capt_Vdm_V2  parameter. VIF value = {0}, PD message = {1}", (int)USBConnectorTypes.Value, X2_1_value_a);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }
                        }
                        #endregion

                        #region Validation EPR Mode Capable
                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_3X)
                        {
                            // The same EPR Mode rule as for active cables applies. A missing VIF
                            // value becomes NA, and bit 17 = 1 against NA fails.
                            Status? EPRModeCapableCable = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Mode_Capable_Cable) ?? Status.NA;

                            if (X2_1_value == (uint)EPRModeCapableCable.Value || EPRModeCapableCable.Value == Status.NA)
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Passed);
                                if (X2_1_value == 1 && EPRModeCapableCable.Value == Status.NA)
                                {
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                }
                            }
                            else
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                            }

                            Check_Cable_VDO.UpdateTestDesc($"B17 EPR Mode Capable VIF value:{EPRModeCapableCable?.DeclaredName()} and PD message value: {((Status)X2_1_value).DeclaredName()}");
                        }
                        else
                        {
                            // Under 2X bit 17 must be zero, with Passed or Failed recorded either
                            // way and the decoded bit in the text.
                            if (X2_1_value != 0)
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                            }
                            else
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Passed);
                            }
                            Check_Cable_VDO.UpdateTestDesc($"B17 Shall be set to zero, Decoded value :{X2_1_value}");
                        }
                        #endregion

                        #region Validation Cable latency
                        PDOElement Check_15 = PdoData.GetPDOElement(PDOEnum.CableLatency, "");
                        VIFElementClass Check_19 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_LATENCY_DELAY); //Getting from VI_File
                        bool status_19 = ModuleHelper.TryGetVIFElementStatus_New(Check_19, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_LATENCY_DELAY, true);
                        if (status_19)
                        {
                            if (Check_15.ParamValue != Check_19.SpecVal)
                            {
                                string Str = string.Format("Mismatch in cable latency parameter. VIF value = {0} , PD message =  {1}", Check_19.SpecVal, Check_15.ParamValue);
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc((Str));
                            }
                        }
                        #endregion
                        // Termination is fetched before its region because status_21 is reused
                        // later. It is passed to Validate_VBUS_Current_Handling_Capability.
                        PDOElement Check_16element = PdoData.GetPDOElement(PDOEnum.CableTermination, "");
                        VIFElementClass Check_21 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_TERMINATION); //Getting from VI_File
                        bool status_21 = ModuleHelper.TryGetVIFElementStatus_New(Check_21, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_TERMINATION, true);
                        #region Validation Cable Termination type
                        if (status_21)
                        {
                            if (Check_16element.ParamValue != Check_21.SpecVal)
                            {
                                string Str = string.Format("Mismatch in Cable_Termination_Type parameter. VIF value = {0} , PD message =  {1}", Check_21.SpecVal, Check_16element.ParamValue);
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc((Str));
                            }
                        }
                        #endregion  Validation Cable Termination type

                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_3X)
                        {
                            #region  //------ Validation Max VBUS Voltage
                            // Max VBUS is checked against the VIF, and separately must be 3 when
                            // bit 17 is set, the same as for active cables.
                            PDOElement MaxVBUSElement = PdoData.GetPDOElement(PDOEnum.MaxVBUSVoltage, "");
                            Max_VBUS_Vlt_VDM_V2? Max_VBUS_Vlt_VDM_V2 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.MAX_VBUS_VLT_VDM_V2);

                            bool Max_VBUS_Vlt_VDM_V2_status = ModuleHelper.TryGetVIFElementStatus_New(Max_VBUS_Vlt_VDM_V2, Check_Cable_VDO, USB_PD_Module_C2_Enums.MAX_VBUS_VLT_VDM_V2, true);
                            if (Max_VBUS_Vlt_VDM_V2_status)
                            {
                                if (MaxVBUSElement.ParamValue != (uint?)Max_VBUS_Vlt_VDM_V2)
                                {
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc("DUT's Max VBUS Voltage mismatch wrt VI file " + "{" +
                                        "DUT sent: " + MaxVBUSElement.ParamValue
                                        + " ~ Vi-File:" + Max_VBUS_Vlt_VDM_V2 + "}");
                                }
                            }

                            if (X2_1_value == 1)
                            {
                                if (MaxVBUSElement.ParamValue != 3)
                                {
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc("DUT's Max VBUS Voltage mismatch wrt VI file " + "{" +
                                        "DUT sent: " + MaxVBUSElement.ParamValue
                                        + " ~ Vi-File:" + SelvaDex.Max_VBUS_Vlt_VDM_V2.FIFTY_V + "}");
                                }
                            }

                            #endregion

                            #region   //------ Validation reserved bits

                            // Under 3X the passive cable's bits 8..7 must be zero. Example: raw
                            // 0x00000180 shifted right 7 and masked with 0x03 gives 3, so the
                            // result is Failed.
                            if (((PdoData.PdoRawData >> (7)) & (0x03)) != 0)
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc("(Passive Cable VDO): Dut Sent Invalid message: Reserved bit 7:8");
                            }

                            // Bit 3 must also be zero. Example: raw 0x00000008 shifted right 3 and
                            // masked with 1 gives 1, so the result is Failed.
                            if (((PdoData.PdoRawData >> (3)) & (0x01)) != 0)
                            {
                                Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                Check_Cable_VDO.UpdateTestDesc("(Passive Cable VDO): Dut Sent Invalid message: Reserved bit :3");
                            }
                            #endregion
                        }


                        #region  Check VBUS_current_Handling_capability and VBUS_through_cable
                        PDOElement m_PdoData_test_b56 = PdoData.GetPDOElement(PDOEnum.VBUS_cbl_curHandlingCap, "");
                        // For passive cables the VBUS-through-cable decision and the
                        // current-capability check are delegated, in this order. The flag returned
                        // by the first call, and is_valid as it may have changed through ref, are
                        // passed into the second.
                        if (m_PdoData_test_b56 != null)
                        {
                            bool SVBUS_status = ValidateS_VBUS_through_cable(ref is_valid, m_PdoData_test_b56, Check_Cable_VDO, pdSpecRev, PdoData, respMsg);
                            // This call also receives bit 17, the revision, the termination lookup
                            // status and the whole message, so its rules can depend on all of
                            // them.
                            Validate_VBUS_Current_Handling_Capability(Check_Cable_VDO, SVBUS_status, PdoData, is_valid, pdSpecRev, X2_1_value, status_21, respMsg);
                        }
                        else
                        {
                            // If the element is null, neither helper runs, and the failure text
                            // names the field through its DeclaredName.
                            Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                            Check_Cable_VDO.UpdateTestDesc(string.Format("Invalid {0} sent by DUT", PDOEnum.VBUS_cbl_curHandlingCap.DeclaredName()));
                        }
                        #endregion


                        #region Validation Cable_USBSuperspeed_Support
                        // As for active cables, 3X compares USB highest speed and 2X compares the
                        // VBUSThroughCable element with CABLE_SUPPORT.
                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_3X)
                        {
                            PDOElement Cable_USB_Highest_Speed = PdoData.GetPDOElement(PDOEnum.USBHighestSpeed, "");
                            CableUSBHighestSpeed? Cable_USB_Highest_Speed_VIF = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_USB_Highest_Speed);
                            bool Cable_USB_Highest_SpeeddSSup = ModuleHelper.TryGetVIFElementStatus_New(Cable_USB_Highest_Speed_VIF, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_USB_Highest_Speed, true);
                            if (Cable_USB_Highest_SpeeddSSup)
                            {
                                if (Cable_USB_Highest_Speed.ParamValue != (int)Cable_USB_Highest_Speed_VIF.Value)
                                {
                                    string Str = string.Format("Mismatch in Cable_USB_Highest_Speed parameter. VIF value = {0}, PD message = {1}", (int)Cable_USB_Highest_Speed_VIF.Value, Cable_USB_Highest_Speed.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }
                        }
                        if (pdSpecRev == PD_Spec_Revision.REV_Spec_2X)
                        {
                            PDOElement Cable_SS_Support = PdoData.GetPDOElement(PDOEnum.VBUSThroughCable, "");
                            Cable_SS_Support? Cable_SS_Supported = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CABLE_SUPPORT);
                            bool Cable_SS_Support_status = ModuleHelper.TryGetVIFElementStatus_New(Cable_SS_Supported, Check_Cable_VDO, USB_PD_Module_C2_Enums.CABLE_SUPPORT, true);
                            if (Cable_SS_Support_status)
                            {
                                if (Cable_SS_Support.ParamValue != (int)Cable_SS_Supported.Value)
                                {
                                    string Str = string.Format("Mismatch in Cable_Superspeed_Support parameter. VIF value = {0} , PD message =  {1}", (int)Cable_SS_Supported.Value, Cable_SS_Support.ParamValue);
                                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                                    Check_Cable_VDO.UpdateTestDesc((Str));
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion
                    else
                    {
                        // Any other declared product type, such as a VCONN-powered device, is
                        // checked by Validate_VPD_VDO on the same index-4 object.
                        Validate_VPD_VDO(pdSpecRev, Check_Cable_VDO, PdoData);
                    }
                }
                else
                {
                    // With no product type in the VIF, no cable field is checked, and the Cable
                    // VDO result is set to Failed with text naming the missing VIF field.
                    Check_Cable_VDO.UpdateTestDesc(string.Format("VIF field {0} is not updated", USB_PD_Module_C2_Enums.PRODUCT_TYPE_UFP_CABLE.DeclaredName()));
                    Check_Cable_VDO.UpdateTestResult(TestResult.Failed);
                }
                #endregion

                // The results are added in a fixed order: count, ID header, Cert Stat, Product,
                // Cable. This is reached only when no earlier step threw.
                objtestCase.AddTest(Check_Data_Object_Count);
                objtestCase.AddTest(Check_ID_header_VDO);
                objtestCase.AddTest(Check_Cert_Stat_VDO);
                objtestCase.AddTest(Check_Product_VDO);
                objtestCase.AddTest(Check_Cable_VDO);
            }
            catch (Exception ex)
            {
                // The exception is logged and the method reports failure. The five results built
                // so far are not attached to objtestCase.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                status = false;
            }
            // True means all checks ran to the end without an exception, not that the cable
            // passed.
            return status;
        }
    }
}
