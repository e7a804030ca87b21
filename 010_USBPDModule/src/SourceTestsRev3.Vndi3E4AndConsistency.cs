/*
 * Checks a captured PD message list for the Get_Manufacturer_Info exchange and records pass, fail
 * or inconclusive results on the supplied test object. The VIF feature flag for manufacturer info
 * picks the path. When it is NO, a Manufacture_Info reply fails the test, and otherwise a Reject
 * (non-cable) or just the captured request (cable) is checked. When it is not NO, the reply's VID
 * and PID bytes are compared with the VIF values. A second method tallies newline-separated error
 * strings into a dictionary the caller owns.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
namespace USB_PDModule
{
    public partial class SourceTestsRev3
    {
        /// <summary>
        /// Above test case is intended to verify Get_Manufacturer_info message.
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msglist"></param>
        /// <param name="devtype"></param>
        /// <returns></returns>
        public bool VNDI3_E4_Manufacturer_Info(PDTestResult testobj, List<PDMessage> msglist, USBPDDeviceType devtype)
        {
            bool result = false;
            try
            {
                // Cable analyzers talk to the cable plug, so requests and replies are looked up on
                // SOP' instead of SOP.
                SOP_TYPE sopType = SOP_TYPE.SOP;
                if (devtype == USBPDDeviceType.Cable_PD_Analyzer) sopType = SOP_TYPE.SOP_prime;
                ValidateMsgSeq mdMessage = new ValidateMsgSeq(MsgType.Get_Manufacture_Info, true, 0, sopType, 0, MsgTypeSec.NA);
                USB_PD_Module_C2_Enums VIFElemIndex = USB_PD_Module_C2_Enums.VID_Product_Feature_Supported;
                if (devtype == USBPDDeviceType.Cable_PD_Analyzer) VIFElemIndex = USB_PD_Module_C2_Enums.Cable_VID_Product_Feature_Supported;
                Status? Eflag = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(VIFElemIndex);
                // The rest of the checks run only when the VIF element status is valid.
                if (ModuleHelper.TryGetVIFElementStatus_New(Eflag, testobj, VIFElemIndex, true))
                {
                    // The VIF declares manufacturer info unsupported, so the DUT must not answer
                    // with Manufacture_Info.
                    if (Eflag == Status.NO)
                    {
                        ValidateMsgSeq vdmMsg = new ValidateMsgSeq(MsgType.Manufacture_Info, false, 0, sopType, 0, MsgTypeSec.NA);
                        PDMessage ValidVDMresp = objHelper.Get_PDMessage(msglist, vdmMsg, sopType);
                        if (ValidVDMresp == null)
                        {
                            // A non-cable DUT must answer the Get_Manufacture_Info request with
                            // Reject, and the sequence helper validates that pairing.
                            if (devtype != USBPDDeviceType.Cable_PD_Analyzer)
                            {
                                ValidateMsgSeq responseMsg = new ValidateMsgSeq(MsgType.Reject, false, 0, sopType, 0, MsgTypeSec.NA);
                                objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, mdMessage, responseMsg);
                            }
                            else
                            {
                                // For a cable only the request itself is looked for, because the
                                // cable may answer with Reject or NAK or not at all.
                                PDMessage GetDataMsg = objHelper.Get_PDMessage(msglist, mdMessage, sopType);
                                if (GetDataMsg != null)
                                {//reject or NAK(react with Reject/NAK means Cable does not support, DUT may or may not send GetManufacturerInfo)
                                    testobj.UpdateTestResult(TestResult.Pass);

                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Inconclusive);
                                    testobj.UpdateTestDesc("Could not able to capture Get_manufacturer_Info message, please verify setup and rerun", -1);
                                }
                            }
                        }
                        else
                        {//response received but mismatched with VIF stored value.            
                            // Any Manufacture_Info reply contradicts the NO declared in the VIF,
                            // so the packet is logged as a failure.
                            testobj.AddTest(testobj.MapPacketDetail_PD3(ValidVDMresp, "Manufacture_Info_Supported field updated as NO in VIF", TestResult.Fail));
                        }
                    }
                    else
                    {
                        ValidateMsgSeq vdmRespMsg = new ValidateMsgSeq(MsgType.Manufacture_Info, false, 0, sopType, 0, MsgTypeSec.NA);
                        PDMessage ValidVDMresp = objHelper.Get_PDMessage(msglist, vdmRespMsg, sopType);
                        if (ValidVDMresp != null)
                        {
                            uint VID = 0, PID = 0;
                            // The VID is read only when at least four bytes exist, which avoids an
                            // index exception on short or empty replies.
                            if (ValidVDMresp.PdoByteList.Count > 3)
                            {//as we receiving blank responses,need to avoid below operation to get rid of Exception
                                // Bytes 2 and 3 form the VID little-endian, so bytes 0x34 and 0x12
                                // give 0x1234 (4660). The PID comes from bytes 4 and 5 and stays 0
                                // when fewer than six bytes were captured.
                                VID = ((uint)ValidVDMresp.PdoByteList[3] << 8) | ValidVDMresp.PdoByteList[2];
                                if (ValidVDMresp.PdoByteList.Count > 5)
                                    PID = ((uint)ValidVDMresp.PdoByteList[5] << 8) | ValidVDMresp.PdoByteList[4];
                                // Both values are widened to double so they can be compared
                                // directly with the VIF SpecVal.
                                Double vidRep = VID;
                                Double pidRep = PID;
                                USB_PD_Module_C2_Enums VIFElemIndex_VID = USB_PD_Module_C2_Enums.VID_supported;
                                USB_PD_Module_C2_Enums VIFElemIndex_PID = USB_PD_Module_C2_Enums.PID_supported;
                                if (devtype == USBPDDeviceType.Cable_PD_Analyzer)
                                {
                                    VIFElemIndex_VID = USB_PD_Module_C2_Enums.Cable_VID_supported;
                                    VIFElemIndex_PID = USB_PD_Module_C2_Enums.Cable_PID_supported;
                                }
                                VIFElementClass vidVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(VIFElemIndex_VID);
                                Boolean validVIDvif = ModuleHelper.TryGetVIFElementStatus_New(vidVIF, testobj, VIFElemIndex_VID, true);
                                VIFElementClass pidVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(VIFElemIndex_PID);
                                Boolean validPIDvif = ModuleHelper.TryGetVIFElementStatus_New(pidVIF, testobj, VIFElemIndex_PID, true);
                                // The PID check is nested inside this one, so when the VID element
                                // status is not valid neither value is compared.
                                if (validVIDvif)
                                {

                                    if (vidRep != vidVIF.SpecVal)
                                    {
                                        testobj.AddTest(testobj.MapPacketDetail_PD3(ValidVDMresp, "DUT's VID mismatch wrt VI file {DUT sent: " + VID.ToString() + " ~ Vi-File:" + vidVIF.SpecVal.ToString() + "}", TestResult.Fail));
                                    }
                                    else
                                        testobj.UpdateTestResult(TestResult.Pass);
                                    if (validPIDvif)
                                    {
                                        if (pidRep != pidVIF.SpecVal)
                                        {
                                            // The PID is shown as four-digit uppercase hex, so
                                            // 0x2A becomes "002A", next to the VIF's decoded
                                            // value.
                                            testobj.AddTest(testobj.MapPacketDetail_PD3(ValidVDMresp, "DUT's PID mismatch wrt VI file {DUT sent: " + PID.ToString("X").PadLeft(4, '0').ToUpper() + " ~ Vi-File:" + pidVIF.DecodedVal.ToString() + "}", TestResult.Fail));
                                        }
                                        else
                                            testobj.UpdateTestResult(TestResult.Pass);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No Manufacture_Info reply arrived even though support is not
                            // declared NO. The flag is read again only to name its value in the
                            // failure text, and a null flag shows as an empty string.
                            Status? Eflagg = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VID_Product_Feature_Supported);
                            Boolean t = ModuleHelper.TryGetVIFElementStatus_New(Eflagg, testobj, USB_PD_Module_C2_Enums.VID_Product_Feature_Supported, true);
                            testobj.UpdateTestResult(TestResult.Fail);
                            testobj.UpdateTestDesc("DUT not responded Manufacturer Info message ,in VIF Manufacturer Info Support updated as: " + (Eflagg?.DeclaredName() ?? "").ToUpper() + ".", -1);
                        }
                    }
                }//end valid flag            
            }
            catch (Exception ex)
            {
                result = false;
                // Exceptions are logged and swallowed, and the method still returns the current
                // result value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW_ERR, "SourceTestsRev3->VNDI3_E1_Source_Capabilities()" + ex);
            }
            return result;
        }//End Method for VNDI3_E4_Manufacturer_Info

        /// <summary>
        /// Counts how often each line of strError occurs by adding it to dictSourceCapChk. For
        /// example, "A\nB\nA" adds 2 to A's count and 1 to B's, on top of any existing counts.
        /// </summary>
        public void SourcecapsConsistancy_Checks(Dictionary<string, int> dictSourceCapChk, string strError)
        {
            try
            {
                // An empty error string adds nothing. A trailing newline, however, produces an
                // empty entry that is counted as its own key.
                if (strError != "")
                {
                    string[] arStrError = strError.Split('\n');
                    for (int iIdx = 0; iIdx < arStrError.Length; iIdx++)
                    {
                        // Keys already present are incremented and new lines start at 1, so counts
                        // build up across repeated calls with the same dictionary.
                        if (dictSourceCapChk.ContainsKey(arStrError[iIdx])) dictSourceCapChk[arStrError[iIdx]]++;
                        else dictSourceCapChk.Add(arStrError[iIdx], 1);
                    }
                }
            }
            catch (Exception ex)
            {
                // A null dictionary or null strError throws, and the exception is caught here and
                // only logged, so callers get no count update and no error.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SW_ERR, "SourceTestsRev3->SourcecapsConsistancy_Checks()" + ex);
            }
        }//end of function

    }
}
