/*
 * Helpers that act on a test case from the loaded VIF and the DUT settings, and that run a noise
 * measurement on a captured CC-line signal. The TryGetVIFElementStatus overloads treat a null
 * element as missing from the VIF; they fail or annotate the result object passed in, or only
 * return false when none is given. UpdatedProtocolTestList first gets a baseline from
 * CheckIfTestCaseSupported, then overrides IsSupported using VIF fields and the highest current
 * from GetMaxOfferedCurret_VIF. State used across calls, such as testProjectName, PhaseInd,
 * DUT_Type_C_State_Machine and IsVIFLoaded, sits in static members of the partial class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using AppFrameWork;
using CalibLibrary;
using DPAuxDecoder;
using Brivatra.Core.FilesManager;
using PelvoTec;
using BeltaRex;
using SelvaDex;
using Brivatra.Report.SignLib;
using Flir.Atlas.Live.Device;
using Flir.Atlas.Image;
using System.Net.NetworkInformation;
using SelvaDex.DPEnum;
using MigraDocCore.DocumentObjectModel.Tables;
using Newtonsoft.Json;
using TestCaseHelper;
using System.Runtime.InteropServices.ComTypes;
using System.Media;

namespace USB_PDModule

{
    public static partial class ModuleHelper
    {
        /// <summary>
        /// Returns false when the VIF element is null and true otherwise; a null Status? boxed into
        /// the dynamic parameter arrives as null, so the check works for nullable enums too. With a
        /// result object, the test is failed and, if IsDesNeeded, a description naming the enum is
        /// added; without one, the call is only a silent presence check.
        /// </summary>
        public static bool TryGetVIFElementStatus_New(dynamic obj, PDTestResult tstObj = null, USB_PD_Module_C2_Enums en = USB_PD_Module_C2_Enums.None, bool IsDesNeeded = true)
        {
            if (obj == null)
            {
                if (tstObj != null)
                {
                    tstObj.UpdateTestResult(TestResult.FAIL);
                    if (IsDesNeeded)
                        tstObj.UpdateTestDesc("VIF value for " + en.DeclaredName() + " is missing. Please load the right VIF and try again", -1);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same presence check, but it reports into a PD_Error_Element by appending an error
        /// description only; no pass/fail result is set here.
        /// </summary>
        public static bool TryGetVIFElementStatus_New(dynamic obj, USB_PD_Module_C2_Enums en, PD_Error_Element tstObj)
        {
            if (obj == null)
            {
                if (tstObj != null)
                {
                    tstObj.AddErrorDescription("VIF value for " + en.DeclaredName() + " is missing. Please load the right VIF and try again");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Behaves the same as the first TryGetVIFElementStatus_New overload: FAIL plus an optional
        /// description. Only the wording of the message differs.
        /// </summary>
        public static bool TryGetVIFElementStatus_ChromeBook(dynamic obj, PDTestResult tstObj = null, USB_PD_Module_C2_Enums en = USB_PD_Module_C2_Enums.None, bool IsDesNeeded = true)
        {
            if (obj == null)
            {
                if (tstObj != null)
                {
                    tstObj.UpdateTestResult(TestResult.FAIL);
                    if (IsDesNeeded)
                        tstObj.UpdateTestDesc("VIF value for " + en.DeclaredName() + " is missing. Please check the VIF and try again", -1);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check if the test case is supported by DUT.Update supported field 
        /// </summary>
        /// <param name="dutType"> DUT type selected in UI</param>
        /// <param name="activeCTS">Curren slected Active CTS</param>
        /// <param name="m_SupportedDevices">Supported Device list</param>
        /// <param name="testCaseObj">Selected testcase</param>
        /// <returns>true-Supported, False-Not suported</returns>
        public static bool CheckIfTestCaseSupported(USBPDDeviceType dutType, PDAppMode activeCTS, SupportedDevice m_SupportedDevices, TestCaseDetails testCaseObj)
        {
            // MoiEnumValue is written before the support decision, so it is set even when the test
            // turns out unsupported.
            testCaseObj.MoiEnumValue = activeCTS;
            bool IsSupportedDevice = false;
            // The flags are matched crosswise: a CONSUMER DUT is accepted when the test has IsProv
            // set, and a PROVIDER DUT when it has IsCons set. The first matching branch wins.
            if (dutType == USBPDDeviceType.CONSUMER && m_SupportedDevices.IsProv)
                IsSupportedDevice = true;
            else if (dutType == USBPDDeviceType.PROVIDER && m_SupportedDevices.IsCons)
                IsSupportedDevice = true;
            else if (dutType == USBPDDeviceType.PC && m_SupportedDevices.IsPC)
                IsSupportedDevice = true;
            else if (dutType == USBPDDeviceType.CTP && m_SupportedDevices.IsCP)
                IsSupportedDevice = true;
            else if (dutType == USBPDDeviceType.CABLE && m_SupportedDevices.IsCable)
                IsSupportedDevice = true;
            else if (dutType == USBPDDeviceType.DRP && m_SupportedDevices.IsDRP)
                IsSupportedDevice = true;
            else if ((dutType == USBPDDeviceType.UFP || activeCTS == PDAppMode.COLLECT) || activeCTS == PDAppMode.COLLECTALL)
            {
                // Reached for a UFP DUT, or in COLLECT/COLLECTALL mode with any DUT type whose own
                // flag check above failed. Support then depends on the static
                // DUT_Type_C_State_Machine matching a Type-C flag. For example, a DRP DUT with
                // IsDRP false in COLLECT mode is still supported if IsType_C_SNK is set and the
                // state machine is SNK.
                if (m_SupportedDevices.IsType_C_SRC && DUT_Type_C_State_Machine == Type_C_State_Machine.SRC)
                    IsSupportedDevice = true;
                else if (m_SupportedDevices.IsType_C_SNK && DUT_Type_C_State_Machine == Type_C_State_Machine.SNK)
                    IsSupportedDevice = true;
                else if (m_SupportedDevices.IsType_C_DRP && DUT_Type_C_State_Machine == Type_C_State_Machine.DRP)
                    IsSupportedDevice = true;
            }
            // The result is stored on the test case as well as returned, so callers can ignore the
            // return value; UpdatedProtocolTestList does.
            testCaseObj.IsSupported = IsSupportedDevice;
            return IsSupportedDevice;
        }

        static void UpdatedProtocolTestList(USBPDDeviceType devType, TestCaseDetails test)
        {
            // Exceptions are caught and logged below. Any IsSupported value set before the throw
            // stays in place.
            try
            {
                //Enable Disable Protocol tests based on VIF info .

                //PD_3_0_Element : Source_Capabilities_Structure(90)
                VIFElementClass objBit90 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_3_0_Element);
                //UpdatedProtocolTestList() - VIF value is -1 - No entry found in VIF - So not updating the supported field
                bool VIFElementStatus = TryGetVIFElementStatus_New(objBit90, null, USB_PD_Module_C2_Enums.PD_3_0_Element);

                // Passing null as the result object makes these checks silent: a missing element
                // only clears the status flag and does not fail any test.
                VIFElementClass objBit89 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Capability_Mismatch_Support);
                //UpdatedProtocolTestList() - VIF value is -1 - No entry found in VIF - So not updating the supported field
                bool VIFElementStatus_1 = TryGetVIFElementStatus_New(objBit89, null, USB_PD_Module_C2_Enums.Capability_Mismatch_Support);


                Status? objBit131 = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EMCA_Support);
                double VIFMaxOfferedCurrent = GetMaxOfferedCurret_VIF();
                bool IsCableVDOSupported = false;

                // Cable VDO tests are enabled only when some source PDO offers more than 3.0. For
                // example, PDOs of 1.5, 3.0 and 5.0 give 5.0, which enables them; a highest value
                // of exactly 3.0 does not.
                if (VIFMaxOfferedCurrent > 3.0)
                    IsCableVDOSupported = true;



                Status? attrb_query_support = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Attribute_Query_Support); //"Attribute_Query_Support"
                bool VIFElementStatus_2 = TryGetVIFElementStatus_New(attrb_query_support, null, USB_PD_Module_C2_Enums.Attribute_Query_Support);
                // An Enabled Attribute_Query_Support overrides the current rule and disables the
                // cable VDO tests. If the element is absent and no VIF is loaded at all, the tests
                // are enabled so they stay runnable. If it is absent while a VIF is loaded, the
                // current-based value stands.
                if (VIFElementStatus_2)
                {
                    if (attrb_query_support == Status.Enabled)
                        IsCableVDOSupported = false;
                }
                else if (ModuleHelper.IsVIFLoaded == false)
                    IsCableVDOSupported = true;



                // The baseline must be set first, because the checks below only overwrite
                // IsSupported for specific tests and DUT types.
                CheckIfTestCaseSupported(devType, FWAppObj.FWHost.AppdModePD, test.SupportedDevices, test);
                // These two EMCA tests follow the cable VDO decision only for DRP, CONSUMER and PC
                // DUTs; the two below apply to DRP and CTP instead.
                if (test.TestCaseEnum == ComplianceTestEnum.EMCA_VDO_Entered_and_Implementation && (devType == USBPDDeviceType.DRP || devType == USBPDDeviceType.CONSUMER || devType == USBPDDeviceType.PC))
                    test.IsSupported = IsCableVDOSupported;

                if (test.TestCaseEnum == ComplianceTestEnum.EMCA_Query_For_Silicon_Revision && (devType == USBPDDeviceType.DRP || devType == USBPDDeviceType.CONSUMER || devType == USBPDDeviceType.PC))
                    test.IsSupported = IsCableVDOSupported;

                if (test.TestCaseEnum == ComplianceTestEnum.EMCA_Response_Timeout && (devType == USBPDDeviceType.DRP || devType == USBPDDeviceType.CTP))
                    test.IsSupported = IsCableVDOSupported;

                if (test.TestCaseEnum == ComplianceTestEnum.EMCA_VDO_Response_Time && (devType == USBPDDeviceType.DRP || devType == USBPDDeviceType.CTP))
                    test.IsSupported = IsCableVDOSupported;

                // Source_Capabilities_Content is disabled only when the PD_3_0_Element entry
                // exists and its SpecVal is 0. A missing entry leaves the baseline decision
                // unchanged.
                if (test.TestCaseEnum == ComplianceTestEnum.Source_Capabilities_Content && VIFElementStatus == true)
                {
                    if (objBit90 != null && objBit90.SpecVal == 0) // Capability mismatch
                    {
                        if (test.TestCaseEnum == ComplianceTestEnum.Source_Capabilities_Content)
                        {
                            test.IsSupported = false;
                        }
                    }
                }

                // Same pattern for Capability_Mismatch_Test using the Capability_Mismatch_Support
                // element: it is disabled only when that element is present with SpecVal 0.
                if (test.TestCaseEnum == ComplianceTestEnum.Capability_Mismatch_Test && VIFElementStatus_1 == true)
                {
                    if (objBit89 != null && objBit89.SpecVal == 0) // Capability mismatch
                        test.IsSupported = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, "Update protocol test " + ex.ToString());
            }
        }

        public static double GetMaxOfferedCurret_VIF()
        {
            // Starts at 0, so the result is 0 when there is no model, no source PDO, or an
            // exception. No negative value can replace it.
            double MaxOfferedCurrent = 0;

            try
            {
                List<SOURCE_PDO> VIFList = ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO;
                VIFComponentModel Objmodel = GetVIFNewModel_P1.GetVIFComponentModel_CTS();

                int VIFcount = 0;

                if (Objmodel != null)
                {
                    // Scans every source PDO in the component model and keeps the largest decoded
                    // Maximum_Current; PDOs without that element are skipped.
                    Dictionary<Int32, VIFComplexType> test = Objmodel.SourcePDOs;
                    VIFcount = test.Count;
                    foreach (KeyValuePair<Int32, VIFComplexType> pair in test)
                    {
                        VIFElementClass objEle = pair.Value.GetVifElement(USB_PD_Module_C2_Enums.Maximum_Current);

                        if (objEle != null)
                        {
                            if (objEle.DecodedVal > MaxOfferedCurrent)
                            {
                                MaxOfferedCurrent = objEle.DecodedVal;
                            }
                        }

                    }
                }
            }
            catch (Exception)
            {

            }
            return MaxOfferedCurrent;

        }

        public static bool CheckUnChunkedSupported_Field(bool IsUnChunkedSupported, TestCaseDetails ObjTestResults)
        {
            // The incoming parameter value is overwritten, so the result depends only on the VIF.
            IsUnChunkedSupported = false;
            try
            {
                Status? objUCStatus = GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Unchunked_Extended_Messages_Supported); //"Unchunked_Extended_Messages_Supported");

                // Any present value other than Disabled counts as supported. A missing field
                // downgrades the test result to WARNING with a hint and returns false.
                if (objUCStatus.HasValue == true)
                {
                    if (objUCStatus.Value == Status.Disabled) //0 - disable ; 1 - enable
                        IsUnChunkedSupported = false;
                    else
                        IsUnChunkedSupported = true;
                }
                else
                {
                    ObjTestResults.TestResultObject.UpdateTestDesc("Check the Unchunked_Extended_Messages_Supported field in VIF", -1);
                    ObjTestResults.TestResultObject.UpdateTestResult(TestResult.WARNING);
                }
            }
            catch (Exception ex)
            {
                // An exception, such as one from a null component model, is logged, and the method
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, MethodBase.GetCurrentMethod().Name + ex);
            }
            return IsUnChunkedSupported;
        }

        public static string TestProjectName
        {
            get
            {
                return testProjectName;
            }
        }

        public static void UpdateProjectFolderName(string strProjName)
        {
            // Stores the name as given, with no check; TestProjectName returns it afterwards.
            testProjectName = strProjName;
        }

        public static void Calculategen2_grpnoise_pk_pk(string strtestname)
        {
            try
            {
                // The measurement only writes to the debug log and returns nothing. The first
                // column of the header line logged below is the test name passed in.
                DataStreamService dataStreamService = DataStreamService.getDatastreamerServiceObj();
                PDProtocolDecode objProtocolDecode_DataPkt = new PDProtocolDecode(PD_PORT_Type.PORT_1, true);


                string HSADCCaptureFileName = "";

                // If the dictionary exists but has no HSADC_CC_Line entry, the method ends without
                // any log line.
                if (dataStreamService.dictBrivatraWmfSignalData != null)
                {
                    if (dataStreamService.dictBrivatraWmfSignalData.ContainsKey((int)USB_PD_Module_C2_Enums.HSADC_CC_Line))
                    {
                        HSADCCaptureFileName = dataStreamService.dictBrivatraWmfSignalData[(int)USB_PD_Module_C2_Enums.HSADC_CC_Line].FileName;
                        if (File.Exists(HSADCCaptureFileName))
                        {
                            // Decoding fills MsgList and m_CCLine. Only the first decoded message
                            // is measured below.
                            objProtocolDecode_DataPkt.Init_Msg(HSADCCaptureFileName, false, false, EyeCrossPoint.UNKNOWN);

                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, strtestname + ", Avg, Avg, Min, Max, Pk to Pk");

                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, "HSADC capture file name " + HSADCCaptureFileName);

                            if (objProtocolDecode_DataPkt.MsgList.Count > 0)
                            {
                                // The first 5 bits of the first message are skipped when searching
                                // for the first 0 bit. A message with fewer than 5 bits makes
                                // GetRange throw, which the outer catch logs.
                                int offset = 5;
                                //Calculate BMC start
                                int BMCStartIndex = objProtocolDecode_DataPkt.MsgList[0].BitList
                                        .GetRange(offset, objProtocolDecode_DataPkt.MsgList[0].BitList.Count - offset)
                                        .FindIndex(x => x.BitValue == 0);
                                // FindIndex returns an index within the sub-range, so the offset
                                // is added back to index the full BitList; -1 is kept as "not
                                // found".
                                if (BMCStartIndex != -1)
                                    BMCStartIndex += offset;
                                // Up to 10 zero bits are measured; the loop stops early when no
                                // further zero bit or following bit is found.
                                int BitsCount = 10;
                                List<double> peak_pk = new List<double>();

                                for (int i = 0; i < BitsCount; i++)
                                {
                                    if (BMCStartIndex != -1)
                                    {
                                        double pulsestart = objProtocolDecode_DataPkt.MsgList[0].BitList.Count > BMCStartIndex ? objProtocolDecode_DataPkt.MsgList[0].BitList[BMCStartIndex].StartBitIndex : -1;
                                        double pulseend = objProtocolDecode_DataPkt.MsgList[0].BitList.Count > BMCStartIndex + 1 ? objProtocolDecode_DataPkt.MsgList[0].BitList[BMCStartIndex + 1].StartBitIndex : -1;
                                        if (pulseend != -1 && pulsestart != -1)
                                        {
                                            // StartBitIndex values are used as sample positions.
                                            // Only the middle 30% to 70% of the bit period is
                                            // sampled, to stay clear of the edges. For example, a
                                            // start of 1000 and an end of 1200 sample positions
                                            // 1060 up to 1139.
                                            double pulsetimewindow = pulseend - pulsestart;
                                            double windowStartMargin = pulsestart + pulsetimewindow * 0.3;
                                            double windowEndMargin = pulsestart + pulsetimewindow * 0.7;
                                            //find min and max avg
                                            List<double> samples = new List<double>();
                                            double min = Double.MaxValue;
                                            double max = Double.MinValue;
                                            for (int j = (int)windowStartMargin; j < (int)windowEndMargin; j++)
                                            {
                                                var data = objProtocolDecode_DataPkt.m_CCLine.Signal.GetSafeData(j);
                                                min = Math.Min(min, data);
                                                max = Math.Max(max, data);
                                                samples.Add(data);
                                            }
                                            // Each measured bit logs its average, min, max and
                                            // peak-to-peak voltage, in the column order of the
                                            // header line logged earlier.
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, samples.Average().ToString("#0.###") + "V, " + min.ToString("#0.###") + "V , " + max.ToString("#0.###") + "V , " + (max - min).ToString("#0.###") + "V");

                                            peak_pk.Add(max - min);


                                            var lastbit = objProtocolDecode_DataPkt.MsgList[0].BitList[BMCStartIndex + 1];
                                            // The next zero bit is searched over the whole
                                            // BitList, after the start of the bit that closed the
                                            // last window. A -1 result ends the loop on the next
                                            // pass through the "bit 0" else branch.
                                            BMCStartIndex = objProtocolDecode_DataPkt.MsgList[0].BitList.FindIndex(x => x.BitValue == 0 && x.StartBitIndex > lastbit.StartBitIndex);
                                        }
                                        else
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, "Calculategen2_grpnoise_pk_pk -> Couldn't find index for bit 0 and succ bit");
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, "Calculategen2_grpnoise_pk_pk -> Couldn't find index for bit 0");
                                        break;
                                    }
                                }

                                // If no bit was measured, peak_pk is empty and Average throws; the
                                // catch below logs that exception.
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, string.Format("Calculategen2_grpnoise_pk_pk ->Peak to peak : average : {0} , min : {1}", peak_pk.Average(), peak_pk.Min()) + string.Format(", max : {0}", peak_pk.Max()));
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, "Calculategen2_grpnoise_pk_pk -> CC line packet count is 0");
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, "Calculategen2_grpnoise_pk_pk -> HSADC capture file is missing");
                        }
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, "Calculategen2_grpnoise_pk_pk -> Capture file dictionary is empty");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, "Calculategen2_grpnoise_pk_pk -> " + ex.ToString());
            }
        }
        ///keep track of prev phase level  ,used as a holder to know which phase fail
        public static SelvaDex.DPEnum.Enums.PhaseIndex PrevPhInd
        {
            // Holds the last value accepted by the setter. The setter ignores any phase that
            // IsLinkTrainingPhase rejects, so failures can be traced to the last link-training
            // phase reached.
            get { return PhaseInd; }
            set
            {
                if (IsLinkTrainingPhase(value))
                    PhaseInd = value;
            }
        }

        public static TestCaseDetails UpdateCTSModeCapture(TestCaseDetails MainTstResObj)
        {
            try
            {
                // Marks the test as a selected COLLECT-mode test and returns the same object it
                // was given, changed in place.
                MainTstResObj.MoiEnumValue = PDAppMode.COLLECT; // UI enum will be COLLECT. Need to do setting from COLLECT to PD_COLLECT
                MainTstResObj.IsSelected = true;
                // A V_ERROR result is turned into WARNING with an explanatory description, because
                // V_ERROR results do not appear in the PDF report.
                if (MainTstResObj.TestResultObject.TestResult == TestResult.V_ERROR) //if it is Exception then update as warning
                {
                    MainTstResObj.TestResultObject.TestResult = TestResult.WARNING; //TestResult Exception will not populate in PDF that is why changing to WARNING
                    MainTstResObj.TestResultObject.UpdateTestDesc("Error occured while executing test case. Please verify the signal capture and PD messages", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, MethodBase.GetCurrentMethod().Name + " - " + ex.ToString());
            }
            return MainTstResObj;
        }
    }

}
