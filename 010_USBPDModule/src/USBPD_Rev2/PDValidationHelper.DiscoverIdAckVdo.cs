/*
 * Checks whether a Discover Identity ACK response carries the number of data objects expected for
 * the device's product type and spec revision, and records Passed or Failed plus a description on
 * the given test result. For an e-cable DUT the product type comes from the VIF model. For other
 * DUTs it is read from the second entry of the response's PDO list, as separate UFP and DFP
 * product type fields. Revision 2 compares counts inline, while every other revision goes through
 * Rev3_ProdcutTypeCheck, which can also report on the seventh data object. Product types that are
 * not listed pass without any count check.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        #region Validation Related to Discover Identity

        /// <summary>
        /// Verifica il numero di data object del messaggio di risposta VDM (Discover Identity ACK) in base al Product Type e alla revisione della specifica.
        /// </summary>
        /// <param name="objTestResult"></param>
        /// <param name="respMsg"></param>
        /// <param name="rev"></param>
        public void Validate_DiscoverID_ACK_VDO(PDTestResult objTestResult, PDMessage respMsg, PD_Spec_Revision rev)
        {
            // Any exception thrown inside, for example from a lookup or from indexing the PDO
            // list, is logged by the catch below and not rethrown, so the test result is left as
            // it was before the call.
            try
            {
                // This is the count the message itself reports; every branch below compares it
                // with a fixed expected total.
                int numDataObj = respMsg.iDataObjCnt;

                // For cables the product type is taken from the declared VIF configuration, not
                // decoded from the response, so a cable whose reply disagrees with its VIF is
                // still judged against the VIF type.
                if (ModuleHelper.DUTType == USBPDDeviceType.E_CABLE)
                {
                    VDM_PRODUCT_Type_Cable prodType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CBL_VDO_PRODUCT_TYPE);

                    // Under REV2, active and passive cables both expect 5 data objects; any other
                    // cable type passes.
                    if (rev == PD_Spec_Revision.REV2)
                    {
                        if (prodType == VDM_PRODUCT_Type_Cable.ACTIVE)
                        {
                            if (numDataObj == 5) { objTestResult.UpdateTestResult(TestResult.Passed); }else { objTestResult.UpdateTestResult(TestResult.Failed); }
                            objTestResult.UpdateTestDesc($"Product Type is {prodType.DeclaredName()} and Number of Data Obj is {numDataObj}");
                        }
                        else if(prodType == VDM_PRODUCT_Type_Cable.PASSIVE)
                        {
                            if (numDataObj == 5) { objTestResult.UpdateTestResult(TestResult.Passed); } else { objTestResult.UpdateTestResult(TestResult.Failed); }
                            objTestResult.UpdateTestDesc($"Product Type is {prodType.DeclaredName()} and Number of Data Obj is {numDataObj}");
                        }
                        else
                        {
                            // This pass is recorded without a description, so the product type and
                            // count do not appear in the result text for this case.
                            objTestResult.UpdateTestResult(TestResult.Passed);
                        }
                    }
                    else
                    {
                        // Every revision other than REV2 lands here. An active cable now expects
                        // 6, so an active cable answering with 5 fails under this branch but would
                        // pass under REV2. Passive and VPD cables expect 5.
                        if (prodType == VDM_PRODUCT_Type_Cable.ACTIVE)
                        {
                            if (numDataObj == 6) { objTestResult.UpdateTestResult(TestResult.Passed); } else { objTestResult.UpdateTestResult(TestResult.Failed); }
                            objTestResult.UpdateTestDesc($"Product Type is {prodType.DeclaredName()} and Number of Data Obj is {numDataObj}");
                        }
                        else if (prodType == VDM_PRODUCT_Type_Cable.PASSIVE)
                        {
                            if (numDataObj == 5) { objTestResult.UpdateTestResult(TestResult.Passed); } else { objTestResult.UpdateTestResult(TestResult.Failed); }
                            objTestResult.UpdateTestDesc($"Product Type is {prodType.DeclaredName()} and Number of Data Obj is {numDataObj}");
                        }
                        else if (prodType == VDM_PRODUCT_Type_Cable.VPD)
                        {
                            if (numDataObj == 5) { objTestResult.UpdateTestResult(TestResult.Passed); } else { objTestResult.UpdateTestResult(TestResult.Failed); }
                            objTestResult.UpdateTestDesc($"Product Type is {prodType.DeclaredName()} and Number of Data Obj is {numDataObj}");
                        }
                        else
                        {
                            // Cable types other than active, passive or VPD pass without a
                            // description.
                            objTestResult.UpdateTestResult(TestResult.Passed);
                        }
                    }
                }
                else
                {
                    // The response must have at least two PDO list entries; if it has fewer, the
                    // indexing throws and the catch only logs it.
                    PDOData Ack_SOP_Data = respMsg.PdoList[1]; //Ack Pdo List[1] maintains the VDO of the Device

                    PDOElement Product_Type_UFP = Ack_SOP_Data.GetPDOElement(PDOEnum.PDO_VDO_PRODUCT_TYPE_UFP, ""); ;//VDO -ID Headaer Bit 27 - 29 are Product Type (UFP) for UFP Rev 3.0
                    // Both fields are read here even though the REV2 branch only looks at the UFP
                    // value.
                    PDOElement Product_Type_DFP = Ack_SOP_Data.GetPDOElement(PDOEnum.PDO_VDO_PRODUCT_TYPE_DFP, ""); ;//VDO -ID Headaer  23 - 25 are Product Type(DFP) if support Captive_enabled
                    // REV2 checks only the UFP field: the undefined, hub and peripheral values
                    // expect 4 data objects, the value 0x5 expects 5, and any other value passes
                    // without a description.
                    if (rev == PD_Spec_Revision.REV2)
                    {
                        if (Product_Type_UFP.ParamValue == 0x0) // Undefined
                        {
                            if (numDataObj == 4) { objTestResult.UpdateTestResult(TestResult.Passed); } else { objTestResult.UpdateTestResult(TestResult.Failed); }
                            // ParamValue is cast to the UFP enum only to get a readable name for
                            // the description; the comparison above uses the raw number.
                            objTestResult.UpdateTestDesc($"Product Type is {((VDM_PRODUCT_Type_UFP)Product_Type_UFP.ParamValue).DeclaredName()} and Number of Data Obj is {numDataObj}");
                        }
                        else if (Product_Type_UFP.ParamValue == 0x1) // Hub
                        {
                            if (numDataObj == 4) { objTestResult.UpdateTestResult(TestResult.Passed); } else { objTestResult.UpdateTestResult(TestResult.Failed); }
                            objTestResult.UpdateTestDesc($"Product Type is {((VDM_PRODUCT_Type_UFP)Product_Type_UFP.ParamValue).DeclaredName()} and Number of Data Obj is {numDataObj}");
                        }
                        else if (Product_Type_UFP.ParamValue == 0x2) // Peripheral
                        {
                            if (numDataObj == 4) { objTestResult.UpdateTestResult(TestResult.Passed); } else { objTestResult.UpdateTestResult(TestResult.Failed); }
                            objTestResult.UpdateTestDesc($"Product Type is {((VDM_PRODUCT_Type_UFP)Product_Type_UFP.ParamValue).DeclaredName()} and Number of Data Obj is {numDataObj}");
                        }
                        else if (Product_Type_UFP.ParamValue == 0x5)
                        {
                            // The expected count here is 5 rather than 4; this value is not named
                            // in the comparison, only through the enum cast in the description.
                            if (numDataObj == 5) { objTestResult.UpdateTestResult(TestResult.Passed); } else { objTestResult.UpdateTestResult(TestResult.Failed); }
                            objTestResult.UpdateTestDesc($"Product Type is {((VDM_PRODUCT_Type_UFP)Product_Type_UFP.ParamValue).DeclaredName()} and Number of Data Obj is {numDataObj}");
                        }
                        else
                        {
                            // Any other UFP value passes unchecked.
                            objTestResult.UpdateTestResult(TestResult.Passed);
                        }
                    }
                    else
                    {
                        // Both raw values are cast through int to their enums. A value with no
                        // matching member still converts, fails every comparison below, and ends
                        // in one of the unconditional passes.
                        VDM_PRODUCT_Type_UFP UFP = (VDM_PRODUCT_Type_UFP)(int)Product_Type_UFP.ParamValue;
                        VDM_PRODUCT_Type_DFP DFP = (VDM_PRODUCT_Type_DFP)(int)Product_Type_DFP.ParamValue;

                        // Expected totals by UFP and DFP pair: undefined UFP expects 4 with
                        // undefined DFP and 5 with hub, host or power brick DFP. Hub or peripheral
                        // UFP expects 5 with undefined DFP and 7 with any of the other three.
                        // Power brick UFP follows the same 4 and 5 pattern as undefined.
                        if (UFP == VDM_PRODUCT_Type_UFP.UNDEFINED)
                        {
                            if (DFP == VDM_PRODUCT_Type_DFP.UNDEFINED)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 4, UFP, DFP, respMsg);
                            }
                            else if (DFP == VDM_PRODUCT_Type_DFP.HUB)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 5, UFP, DFP, respMsg);
                            }
                            else if (DFP == VDM_PRODUCT_Type_DFP.HOST)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 5, UFP, DFP, respMsg);
                            }
                            else if (DFP == VDM_PRODUCT_Type_DFP.POWER_BRICK)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 5, UFP, DFP, respMsg);
                            }
                            else
                            {
                                // A DFP value outside the four checked ones passes with no
                                // description, whatever the count.
                                objTestResult.UpdateTestResult(TestResult.Passed);
                            }
                        }
                        else if (UFP == VDM_PRODUCT_Type_UFP.HUB)
                        {
                            if (DFP == VDM_PRODUCT_Type_DFP.UNDEFINED)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 5, UFP, DFP, respMsg);
                            }
                            else if (DFP == VDM_PRODUCT_Type_DFP.HUB)
                            {
                                // For example, a hub UFP with a hub DFP that answers with 7 data
                                // objects passes, and the helper then also reports whether the
                                // seventh entry is zero.
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 7, UFP, DFP, respMsg);
                            }
                            else if (DFP == VDM_PRODUCT_Type_DFP.HOST)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 7, UFP, DFP, respMsg);
                            }
                            else if (DFP == VDM_PRODUCT_Type_DFP.POWER_BRICK)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 7, UFP, DFP, respMsg);
                            }
                            else
                            {
                                objTestResult.UpdateTestResult(TestResult.Passed);
                            }
                        }
                        else if (UFP == VDM_PRODUCT_Type_UFP.PERPHERIAL)
                        {
                            // Peripheral UFP uses exactly the same expected counts as hub UFP.
                            if (DFP == VDM_PRODUCT_Type_DFP.UNDEFINED)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 5, UFP, DFP, respMsg);
                            }
                            else if (DFP == VDM_PRODUCT_Type_DFP.HUB)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 7, UFP, DFP, respMsg);
                            }
                            else if (DFP == VDM_PRODUCT_Type_DFP.HOST)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 7, UFP, DFP, respMsg);
                            }
                            else if (DFP == VDM_PRODUCT_Type_DFP.POWER_BRICK)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 7, UFP, DFP, respMsg);
                            }
                            else
                            {
                                objTestResult.UpdateTestResult(TestResult.Passed);
                            }
                        }
                        else if (UFP == VDM_PRODUCT_Type_UFP.POWER_BRICK)
                        {
                            // Power brick UFP uses the same counts as undefined UFP: 4 with no DFP
                            // type and 5 otherwise.
                            if (DFP == VDM_PRODUCT_Type_DFP.UNDEFINED)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 4, UFP, DFP, respMsg);
                            }
                            else if (DFP == VDM_PRODUCT_Type_DFP.HUB)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 5, UFP, DFP, respMsg);
                            }
                            else if (DFP == VDM_PRODUCT_Type_DFP.HOST)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 5, UFP, DFP, respMsg);
                            }
                            else if (DFP == VDM_PRODUCT_Type_DFP.POWER_BRICK)
                            {
                                Rev3_ProdcutTypeCheck(objTestResult, numDataObj, 5, UFP, DFP, respMsg);
                            }
                            else
                            {
                                objTestResult.UpdateTestResult(TestResult.Passed);
                            }
                        }
                        else
                        {
                            // A UFP value that is not undefined, hub, peripheral or power brick
                            // passes regardless of DFP or count.
                            objTestResult.UpdateTestResult(TestResult.Passed);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception text is logged. No Failed result is written, so a caller
                // cannot tell from objTestResult that validation stopped early.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "Validate_DiscoverID_ACK_VDO -->>" + ex);
            }
        }

        #endregion

        #region Private Functions
        /// <summary>
        /// Shared by every non-REV2 branch. It is static and writes only to objTestResult. It sets
        /// Passed when the reported count equals expectedValue and Failed otherwise, then writes a
        /// description naming both product types and the count.
        /// </summary>
        private static void Rev3_ProdcutTypeCheck(PDTestResult objTestResult, int numDataObj, int expectedValue, VDM_PRODUCT_Type_UFP UFP, VDM_PRODUCT_Type_DFP DFP, PDMessage respMsg)
        {
            if (numDataObj == expectedValue)
            {
                objTestResult.UpdateTestResult(TestResult.Passed);
            }
            else
            {
                objTestResult.UpdateTestResult(TestResult.Failed);
            }
            // This description is written whether the check passed or failed, so a failure always
            // shows the actual count next to the two type names.
            objTestResult.UpdateTestDesc($"VDM_PRODUCT_Type_UFP {UFP.DeclaredName()} and VDM_PRODUCT_Type_DFP {DFP.DeclaredName()} and the Number of Data Object is {numDataObj}");
            // This tests the reported count, not expectedValue. A response with 7 data objects
            // therefore gets the extra note even when 5 was expected and the result above was
            // Failed.
            if (numDataObj == 7)
            {
                // The seventh PDO list entry, index 6, is compared as a whole raw value with zero.
                // This test only writes a description and never changes the Passed or Failed
                // result set above.
                if (respMsg.PdoList[6].PdoRawData == 0x0)
                {
                    objTestResult.UpdateTestDesc($"Number of Data Object is {numDataObj} and the 6th VDO pad is 0's");
                }
                else
                {
                    objTestResult.UpdateTestDesc($"Number of Data Object is {numDataObj} and the 6th VDO pad is not 0's");
                }
            }
        }
        #endregion
    }
}
