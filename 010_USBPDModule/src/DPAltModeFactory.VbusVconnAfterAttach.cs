/*
 * Runs DP alternate-mode cases that measure VBUS and VCONN while an electronic load draws power:
 * first under a plain PD contract, then with DP mode entered, then after DP mode is disabled. An
 * adapter case also sources VCONN at set levels. Each case checks the DUT's declared device type
 * and pin capability, builds a contract through objTestComm.SimulatePDContract, and adds
 * sub-results with _1, _2 and _3 suffixes to testObj.TestResultObject. Load steps go through
 * ExecuteGrpMsg_Vconnloading, which ramps the load and then polls the assertion stream through
 * GetGrouptimingMsg for the group-timing assertion that the validators read. The tester, message
 * stream and eloads are shared members, so each test resets them and stops the stream service when
 * it ends.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using BeltaRex;
using TestCaseHelper;
using System.Windows;
using USB_PDModule.USBPD_Rev2;
using Flir.Atlas.Image;

namespace USB_PDModule
{
    public partial class DPAltModeFactory
     {
        #region PD V2.0 specific release Cases
        /// <summary>
        /// Runs the attach, 1.5 W and post-exit VCONN stages for the first PDO. When the source
        /// offers more than one PDO, it runs them a second time for the PDO picked by
        /// GetPdoWithMaxVolt. Results reach the caller only through testObj.TestResultObject; the
        /// returned flag stays false on every path.
        /// </summary>
        public bool TC_11_2_2_DFP_VBUS_VCONN_after_Attach_Detection_Multiple_PDO(TestCaseDetails testObj)
        {
            bool retVal = false;
            try
            {
                ReturnStatus rStatus = null;
                #region Initial Setup
                PDValidationHelper PDhelper = new PDValidationHelper(objConfigHelp);
                DP_Alt_Mode_Device_Type dP_Alt_Mode_Device_Type;
                SOP_DP_Capability DFP_Dynamic_Available_PinOptions; DPAM_Version DPAM_Version;

                PDhelper.GetApplicableVIFFields(out dP_Alt_Mode_Device_Type, out DFP_Dynamic_Available_PinOptions, out DPAM_Version);
                // Only a DFP-gender DUT, or a UFP-gender DUT that declares the UFPDDFP pin
                // configuration, is tested. Every other combination is marked not applicable in
                // the final else branch.
                if (dP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.DFPGender || (dP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFPGender && DFP_Dynamic_Available_PinOptions == SOP_DP_Capability.UFPDDFP_PinConfig))
                {
                    objTester.EnableDisable_TimeStampAssertionPacket(true);
                    objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xFF01u,true);
                    // Resets the VCONN eload channel with all-zero settings before the contract.
                    // The same channel is reset again, with 100 as the last argument, after the
                    // test ends.
                    objTester.ConfigEload(m_iVconnEloadIndex,0,false,0,false,0);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CC1_TESTER_DFPRpSinkingTest_VCON);
                    // The contract carries the DP alternate-mode request and samples four internal
                    // ADC channels: VCONN current and voltage, and VBUS current and voltage.
                    rStatus = objTestComm.SimulatePDContract(ControllerConfigEnum.DFPContract, RpValue.TDCDP,null,new Configure_PDC(MsgType.PRODUCT_TESTER_DP_ALT_MODE_REQ),  testObj.DisplayName.ToString(), false,
                         new List<LSADC_Channel>() { LSADC_Channel.VCONN_CURRENT_INTERNAL, LSADC_Channel.VBUS_CURRENT_INTERNAL, LSADC_Channel.VBUS_VALUE_INTERNAL, LSADC_Channel.VCONN_VOLTAGE_INTERNAL }
                         ,true);
                    // If the contract fails, no sub-results are made; the failure is copied onto
                    // the parent result object instead.
                    if (rStatus.Status)
                    {
                        // These defaults hold when the source reported no PDO. For example,
                        // defaultOCPCurrent is 3 * 0.97 = 2.91, and the VCONN window is 4.75 to
                        // 5.5 with a 3 V minimum.
                        bool isMultiPDO = false;double dVolt_Max = 5;double dVolt_Min = 3;double dCurrent = 3;double defaultOCPCurrent = dCurrent * 0.97;int iPdo = 1;double dVolt_Max_15W = 5.5; double dVolt_min_15W = 4.75; int loopCount = 1;
                        // Rebuilds the shared objTestComm.PDOList from the last
                        // source-capabilities packet on the CC line, replacing whatever an earlier
                        // test left there.
                        objTestComm.PDOList = objTestComm.objHelper.GetPDOListFromLastSrcPkt(objTestComm.m_StrmSrv.GetCCLineMsg);
                        // The index is computed before the list is checked for emptiness. It is
                        // read only on the second pass, which exists only when the list has at
                        // least two entries.
                        int indexmaxPwrPdo = GetPdoWithMaxVolt(objTestComm.PDOList);
                        if (objTestComm.PDOList.Count > 0)
                        {
                            // The first PDO overrides the defaults. For example, a 5 V / 3 A PDO
                            // gives dVolt_Max 5, dCurrent 3 and defaultOCPCurrent 2.91.
                            dVolt_Max = objTestComm.PDOList[0].Voltage;dCurrent = objTestComm.PDOList[0].Current;
                            defaultOCPCurrent = dCurrent * 0.97;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.manual, "DP::dVolt : " + dVolt_Max.ToString() + ", DCrnt : " + dCurrent.ToString());
                            if (objTestComm.PDOList.Count > 1)
                            {
                                // At most two passes are made, however many PDOs the source lists.
                                isMultiPDO = true;loopCount = 2;
                            }
                        }

                        for (int i = 0; i < loopCount; i++)
                        {
                            // Update VBUS PDO as per loop
                            if (isMultiPDO == true)
                            {
                                // Pass 0 restores the first PDO's values, and iPdo is 1, which
                                // pairs with PDOList[0].
                                if (i == 0)
                                {
                                    dVolt_Max = objTestComm.PDOList[0].Voltage; dCurrent = objTestComm.PDOList[0].Current;
                                    defaultOCPCurrent = dCurrent * 0.97; iPdo = 1;
                                }
                                else
                                {
                                    objTestComm.WaitFor(1000);
                                    // Because iPdo 1 selects PDOList[0], setting iPdo to the list
                                    // count selects the last entry in the same numbering. Voltage
                                    // and current come from the GetPdoWithMaxVolt entry instead.
                                    int prevmsgIndex = objTestComm.PDOList.Count;
                                    dVolt_Max = objTestComm.PDOList[indexmaxPwrPdo].Voltage;dCurrent = objTestComm.PDOList[indexmaxPwrPdo].Current;
                                    // On this pass the OCP current is 95% of the PDO current, and
                                    // the VCONN window is ±5% of its voltage. For example, 20 V /
                                    // 3 A gives an OCP of 2.85 and a window of 19 to 21.
                                    defaultOCPCurrent = dCurrent * 0.95; iPdo = prevmsgIndex;
                                    dVolt_Max_15W =  dVolt_Max + dVolt_Max * 0.05;
                                    dVolt_min_15W = dVolt_Max - dVolt_Max * 0.05;

                                    // Drops the VBUS load to zero and waits before requesting the
                                    // next PDO, so the new request is not made under load.
                                    ExecuteGrpMsg_Vconnloading(true, 0, LoadingCurrentLevel.dNoLoad, true);
                                    objTestComm.WaitFor(2000);
                                }
                            }
                            #region case 1
                            PDTestResult testRes = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_1");
                            PDMessage AttachmsgTeser = null, Request = null, Request_bit28_en = null, Request_bit28_dis = null;
                            // Snapshot of the CC-line message count, taken before the request is
                            // sent, so GetRequestPacket looks only at messages that arrive
                            // afterward.
                            int iPrevMsgInd = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
                            #region SRC_Cap_Msg(5V-3A)
                            // Requests PDO iPdo with dCurrent as both the operating and the
                            // maximum current.
                            objTester.RequestPacketSetting(USbRegCode.ControlMode, (uint)iPdo, dCurrent, dCurrent, false, false, false, false, Request_Cfg_Type.Vconn_Config1, true, false, false, false);
                            objTestComm.Read_All_Packets_Dynamic_Delay(360, 30);
                            objTestComm.VerifyChgInMsgCnt(1, 6, 8, objTestComm.m_PrevMsgind,CommunicationPORT.CC1);
                            objTestComm.WaitFor(1000);
                            // pdList is kept for the DP mode entry step later in the same pass.
                            List<PDMessage> pdList = objTestComm.m_StrmSrv.GetCCLineMsg;
                            // Looks for the Request matching iPdo and dCurrent among messages
                            // after the snapshot. The bit-28 variants come back through the out
                            // parameters.
                            ReturnStatus RpData1 = objTestComm.objHelper.GetRequestPacket(pdList, iPdo, dCurrent, 0,out Request, out Request_bit28_en, out Request_bit28_dis, 0, iPrevMsgInd);
                            #endregion
                            if (RpData1.Status)
                            {
                                #region Vconn Tests
                                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Loading 1W power from VCONN ... ", 0));
                                // The first measurement is taken with no load. AttachmsgTeser
                                // holds the group-timing assertion, or null if the polling in
                                // ExecuteGrpMsg_Vconnloading timed out.
                                AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, 0, LoadingCurrentLevel.dNoLoad, true);

                                TC_11_2_2_D_ValidateVCONNVoltage_For_MultiPle_PDO(ref testRes, AttachmsgTeser, dVolt_Min, LoadingCurrentLevel.dNoLoad, LoadingCurrentLevel.dNoLoad, dVolt_Max_15W, dVolt_min_15W);

                                // Loads VBUS at the contract current, ramped in 0.75 steps by the
                                // helper, and VCONN at the d1AMP level, then validates against the
                                // same window.
                                AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, dCurrent, LoadingCurrentLevel.d1AMP, true);
                                TC_11_2_2_D_ValidateVCONNVoltage_For_MultiPle_PDO(ref testRes, AttachmsgTeser, dVolt_Min, LoadingCurrentLevel.d1AMP, dCurrent ,dVolt_Max_15W, dVolt_min_15W);
                               
                                #endregion
                            }
                            else
                            {
                                // A missing Request fails _1 with the helper's result and error
                                // text; the load stages are skipped.
                                testRes.UpdateTestResult(RpData1.PDCtestRes);
                                testRes.UpdateTestDesc(RpData1.GetError(), -1, false);

                            }
                            // _1 is added whether the Request was found or not.
                            testObj.TestResultObject.AddTest(testRes);
                        #endregion
                        #region case 2
                        // From here to the end of the loop, the DP mode entry and the 1.5 W and
                        // post-exit stages run on each pass. A failed mode entry leaves the loop at
                        // once, so a second PDO pass is skipped.
                        PDTestResult testRes1 = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_2");
                        // If the Request was not found, AttachmsgTeser is still the null assigned
                        // at the top of this pass when it is passed to the mode-entry routine.
                        bool IsPerform3Vfeaturetest = false;
                        if (dP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFPGender && DFP_Dynamic_Available_PinOptions == SOP_DP_Capability.UFPDDFP_PinConfig)
                        {
                            // A UFP-gender DUT with the UFPDDFP pin configuration enters DP mode
                            // through the DFP-sink routine. A DFP-gender DUT uses the UFP-sink
                            // routine.
                            IsPerform3Vfeaturetest = EnterDPMode_DFPSink(testRes1, AttachmsgTeser, pdList, dCurrent, dVolt_Max, iPdo);
                        }
                        else
                        {
                            IsPerform3Vfeaturetest = EnterDPMode_UFPSink(testRes1, AttachmsgTeser, pdList, dCurrent, dVolt_Max, iPdo);
                        }
                        #region 3V feature test
                        if (IsPerform3Vfeaturetest)
                        {
                            FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Loading 1.5W power from VCONN (DP alternate mode enabled)... ", 0));

                            #region case3
                            //Content with dual-role functionality needs to provide 1.5 W of power through [VCONN].
                            AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, 0, LoadingCurrentLevel.dNoLoad, true);

                            // This result also uses the _2 suffix. testRes1 is added only when DP
                            // mode entry fails, so each pass records exactly one _2 result.
                            PDTestResult test13V = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_2");
                            TC_11_2_2_D_ValidateVCONNVoltage_For_MultiPle_PDO(ref test13V, AttachmsgTeser, dVolt_Min, LoadingCurrentLevel.dNoLoad, LoadingCurrentLevel.dNoLoad, dVolt_Max_15W, dVolt_min_15W);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.manual, "1.5 W region");

                            // VBUS is loaded at the OCP current (97% or 95% of the PDO current, by
                            // pass). VCONN is given the raw value 1.3, while the validator is told
                            // the level is d1Point3AMP.
                            AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, defaultOCPCurrent, 1.3, true);
                            TC_11_2_2_D_ValidateVCONNVoltage_For_MultiPle_PDO(ref test13V, AttachmsgTeser, dVolt_Min, LoadingCurrentLevel.d1Point3AMP, defaultOCPCurrent, dVolt_Max_15W, dVolt_min_15W);
                            testObj.TestResultObject.AddTest(test13V);
                            #endregion
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.manual, "1.5 W region");
                            // Restores the controller configuration, removes the load and disables
                            // the DP VDM, so the next contract is rebuilt without entering DP
                            // mode.
                            objTester.SetControllerConfiguration(ControllerConfigEnum.CC1_TESTER_DFPRpSinkingTest_VCON);
                            AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, 0, LoadingCurrentLevel.dNoLoad, true);
                            objTester.SendCommand(new PDCommandParameter(MsgType.DP_ALT_MODE_VDM_DISABLE));
                            // Renegotiates the same PDO and current. The returned status is
                            // stored, and the post-exit 1 W stage below runs whatever it holds.
                            rStatus = objTestComm.SimulatePDContract(ControllerConfigEnum.DFPContract, RpValue.TDCDP,null,new Configure_PDC((uint)iPdo, dCurrent, dCurrent, dVolt_Max),
                                 testRes1.TestName.ToString(), false, null, false);
                            #region case4
                            FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Loading 1W power from VCONN ... ", 0));
                            AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, 0, LoadingCurrentLevel.dNoLoad, true);

                            // _3 repeats the no-load and 1 A VCONN checks after DP mode has been
                            // disabled.
                            PDTestResult test3rdStage = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_3");
                            TC_11_2_2_D_ValidateVCONNVoltage_For_MultiPle_PDO(ref test3rdStage, AttachmsgTeser, dVolt_Min, LoadingCurrentLevel.dNoLoad, LoadingCurrentLevel.dNoLoad, dVolt_Max_15W, dVolt_min_15W);
                            AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, dCurrent, LoadingCurrentLevel.d1AMP, true);
                            TC_11_2_2_D_ValidateVCONNVoltage_For_MultiPle_PDO(ref test3rdStage, AttachmsgTeser, dVolt_Min, LoadingCurrentLevel.d1AMP, dCurrent, dVolt_Max_15W, dVolt_min_15W);
                            testObj.TestResultObject.AddTest(test3rdStage);


                            #endregion
                        }
                        else
                        {
                            // A failed mode entry records _2 and leaves the loop, so the 1.5 W and
                            // post-exit stages and any second pass are skipped.
                            testObj.TestResultObject.AddTest(testRes1);
                            break;
                        }
                        #endregion
                    }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(rStatus.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(rStatus.GetError(), -1, false);
                    }
                }
                else
                {
                    // The not-applicable text names both VIF fields and the values read for this
                    // DUT.
                    MarkTestCaseNA(testObj, $"This test case is not applicable for {USB_PD_Module_C2_Enums.DP_Alt_Mode_Device_Type.DeclaredName()}: {dP_Alt_Mode_Device_Type.DeclaredName()} and {USB_PD_Module_C2_Enums.SOP_DP_Capability.DeclaredName()}: {DFP_Dynamic_Available_PinOptions.DeclaredName()}");

                }
                #endregion
#endregion
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Runs after any exception, because the catch block swallows it.
                objTestComm.Stop_Service(testObj.DisplayName, true, testObj);

            }
            
            // Resets the VCONN eload channel and channel 1 after the stream service has stopped,
            // on every path that reaches here.
            objTester.ConfigEload(m_iVconnEloadIndex, 0, false, 0, false, 100);
            objTester.ConfigEload(1, 0, false, 0, false, 100);
            return retVal;
        }
        /// <summary>
        /// Single-contract form of the same check. It reads the device type from ModuleHelper,
        /// always requests PDO 1, and validates with a fixed 3 V minimum and a 4.75 to 5.5 window.
        /// It returns false on every path.
        /// </summary>
        public bool TC_11_2_2_DFP_VBUS_VCONN_after_Attach_Detection(TestCaseDetails testObj)
        {
            bool retVal = false;
            try
            {
                ReturnStatus rStatus = null;
                #region Initial Setup
                if (ModuleHelper.DpDeviceType == DPAltModeDeviceType.DFPGender || (ModuleHelper.DpDeviceType == DPAltModeDeviceType.UFPGender && ModuleHelper.DPDeviceCaps == DPALtModeDeviceCaps.UFPDDFP_PinsConfig))
                {

                    objTester.ConfigEload(m_iVconnEloadIndex, 0, false,0,false,0);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CC1_TESTER_DFPRpSinkingTest_VCON);
                    rStatus = objTestComm.SimulatePDContract(ControllerConfigEnum.DFPContract, RpValue.TDCDP,null,new Configure_PDC(MsgType.PRODUCT_TESTER_DP_ALT_MODE_REQ),  testObj.DisplayName.ToString(), false,
                         new List<LSADC_Channel>() { LSADC_Channel.VCONN_CURRENT_INTERNAL, LSADC_Channel.VBUS_CURRENT_INTERNAL, LSADC_Channel.VBUS_VALUE_INTERNAL, LSADC_Channel.VCONN_VOLTAGE_INTERNAL }
                         ,true);
                    if (rStatus.Status)
                    {
                        #region case 1
                        FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Loading 1W power from VCONN ... ", 0));
                        PDMessage AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, 0, LoadingCurrentLevel.dNoLoad, true);

                        PDTestResult testRes = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_1");
                        // Unlike the multi-PDO form, the first no-load measurement is taken before
                        // the PDO values are read and before PDO 1 is requested.
                        TC_11_2_2_D_ValidateVCONNVoltage(ref testRes, AttachmsgTeser, 3, LoadingCurrentLevel.dNoLoad, LoadingCurrentLevel.dNoLoad,4.75,5.5);
                        int iPrevMsgInd = objTestComm.GetMsgCount(1);
                        double dVolt_Max = 5; double dCurrent = 3;
                        if (objTestComm.PDOList.Count > 0)
                        {
                            dVolt_Max = objTestComm.PDOList[0].Voltage;
                            // The current is taken from the first PDO; the 3 A default is used
                            // only when no PDO was reported.
                            dCurrent = objTestComm.PDOList[0].Current;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.manual, "DP::dVolt : " + dVolt_Max.ToString() + ", DCrnt : " + dCurrent.ToString());
                        }
                         iPrevMsgInd = objTestComm.GetMsgCount(1);

                        PDMessage Request = null, Request_bit28_en = null, Request_bit28_dis = null;
                        // Requests PDO 1 with the first PDO's current, or 3 A when the list is
                        // empty.
                        objTester.RequestPacketSetting(USbRegCode.ControlMode, 1, dCurrent, dCurrent, false, false, false, false, Request_Cfg_Type.Vconn_Config1, true, false, false, false);
                        objTestComm.VerifyChgInMsgCnt(1, 6, 8, objTestComm.m_PrevMsgind, CommunicationPORT.CC1);
                        // The message list comes from ObjVconnHelper, and the Request search
                        // starts at index 0 instead of at a snapshot.
                        List<PDMessage> pdList = ObjVconnHelper.GetUpdatedMsgList(1);
                        ReturnStatus RpData1 = objTestComm.objHelper.GetRequestPacket(pdList, 1, dCurrent, 0,out Request, out Request_bit28_en, out Request_bit28_dis, 0,0);
                        if (RpData1.Status)
                        {
                            // The 1 A stage runs only when the Request was found; otherwise _1
                            // carries the helper's failure.
                            AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, dCurrent, LoadingCurrentLevel.d1AMP, true);
                            TC_11_2_2_D_ValidateVCONNVoltage(ref testRes, AttachmsgTeser, 3, LoadingCurrentLevel.d1AMP, dCurrent,4.75,5.5);

                        }
                        else
                        {
                            testRes.UpdateTestResult(RpData1.PDCtestRes);
                            testRes.UpdateTestDesc(RpData1.GetError(), -1, false);

                        }

                        testObj.TestResultObject.AddTest(testRes);
                        #endregion
                        #region case 2
                        PDTestResult testRes1 = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_2");
                        bool IsPerform3Vfeaturetest=false;
                        if (ModuleHelper.DpDeviceType == DPAltModeDeviceType.UFPGender && ModuleHelper.DPDeviceCaps == DPALtModeDeviceCaps.UFPDDFP_PinsConfig)
                        {
                             // Mode entry is chosen by the same gender and pin-configuration rule
                             // as in the multi-PDO form, always for PDO 1.
                             IsPerform3Vfeaturetest = EnterDPMode_DFPSink(testRes1, AttachmsgTeser, pdList, dCurrent, dVolt_Max, 1);
                        }
                        else
                        {
                            IsPerform3Vfeaturetest = EnterDPMode_UFPSink(testRes1, AttachmsgTeser, pdList, dCurrent, dVolt_Max, 1);
                        }
                        #region 3V feature test
                        if (IsPerform3Vfeaturetest)
                        {
                            FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Loading 1.5W power from VCONN (DP alternate mode enabled)... ", 0));

                            #region case3
                            //Content with dual-role functionality needs to provide 1.5 W of power through [VCONN].
                            AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, 0, LoadingCurrentLevel.dNoLoad, true);

                            PDTestResult test13V = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_2");
                            TC_11_2_2_D_ValidateVCONNVoltage(ref test13V, AttachmsgTeser, 3, LoadingCurrentLevel.dNoLoad, LoadingCurrentLevel.dNoLoad, 4.75, 5.5);

                            // In this form the 1.5 W stage loads VBUS at the full contract current
                            // and VCONN at the d1Point4AMP level.
                            AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, dCurrent, LoadingCurrentLevel.d1Point4AMP, true);
                            TC_11_2_2_D_ValidateVCONNVoltage(ref test13V, AttachmsgTeser, 3, LoadingCurrentLevel.d1Point4AMP, dCurrent, 4.75, 5.5);
                            testObj.TestResultObject.AddTest(test13V);
                            #endregion
                            objTester.SetControllerConfiguration(ControllerConfigEnum.CC1_TESTER_DFPRpSinkingTest_VCON);
                            AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, 0, LoadingCurrentLevel.dNoLoad, true);
                            objTester.SendCommand(new PDCommandParameter(MsgType.DP_ALT_MODE_VDM_DISABLE));
                            // Renegotiates a fixed 5 V contract on PDO 1 after the VDM is
                            // disabled. The result is not checked before the 1 W stage.
                            rStatus = objTestComm.SimulatePDContract(ControllerConfigEnum.DFPContract, RpValue.TDCDP,null,new Configure_PDC(1, dCurrent, dCurrent, 5),
                                 testRes1.TestName.ToString(), false,null,false,2, 8 ,false, false, true, false, true,true,true);
                            #region case4
                            FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Loading 1W power from VCONN ... ", 0));
                            AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, 0, LoadingCurrentLevel.dNoLoad, true);

                            PDTestResult test3rdStage = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_3");
                            TC_11_2_2_D_ValidateVCONNVoltage(ref test3rdStage, AttachmsgTeser, 3, LoadingCurrentLevel.dNoLoad, LoadingCurrentLevel.dNoLoad, 4.75, 5.5);

                            AttachmsgTeser = ExecuteGrpMsg_Vconnloading(true, dCurrent, LoadingCurrentLevel.d1AMP, true);
                            TC_11_2_2_D_ValidateVCONNVoltage(ref test3rdStage, AttachmsgTeser, 3, LoadingCurrentLevel.d1AMP, dCurrent, 4.75, 5.5);
                            testObj.TestResultObject.AddTest(test3rdStage);


                            #endregion
                        }
                        else
                        {
                            // This early return skips the cleanup at the end of the method, so it
                            // resets the eloads and stops the service itself first.
                            testObj.TestResultObject.AddTest(testRes1);
                            objTester.ConfigEload(m_iVconnEloadIndex, 0, false,0,false,100);
                            objTester.ConfigEload(1, 0, false, 0, false, 100);
                            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
                            return false;
                        }
                        #endregion
                        #endregion
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(rStatus.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(rStatus.GetError(), -1, false);
                    }
                }
                else
                {
                    MarkTestCaseNA(testObj, "Check the DUT Type - Connect the DFP DUT/ UFP-Provider and rerun if required");

                }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception is logged, and control falls through to the same cleanup as the
                // normal path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.manual, "DPAltModeFactory->TC_11_2_2_DFP_VBUS_VCONN_after_Attach_Detection() " + ex);

            }

            // This method has no finally block, so the cleanup runs here for normal completion and
            // for caught exceptions.
            objTester.ConfigEload(m_iVconnEloadIndex, 0, false,0,false,100);
            objTester.ConfigEload(1, 0, false, 0, false, 100);
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return retVal;
        }
        /// <summary>
        /// Adapter case. Under a role-swap contract it drives VCONN sourcing three times, with a
        /// different set of values each time, and validates each run as its own sub-result.
        /// </summary>
        public bool TC_11_3_Adapter_VBUS_and_VCONN_Tests(TestCaseDetails testObj)
        {
            bool retVal = false;
            try
            {
                PDValidationHelper PDhelper = new PDValidationHelper(objConfigHelp);
                DP_Alt_Mode_Device_Type dP_Alt_Mode_Device_Type;
                SOP_DP_Capability DFP_Dynamic_Available_PinOptions; DPAM_Version DPAM_Version;
                PDhelper.GetApplicableVIFFields(out dP_Alt_Mode_Device_Type, out DFP_Dynamic_Available_PinOptions, out DPAM_Version);
                // Only a UFP-gender DUT that declares the UFPD pin configuration is tested. Other
                // combinations get an Info result through UpdateTestResult_with_Desc rather than
                // MarkTestCaseNA.
                if (dP_Alt_Mode_Device_Type== DP_Alt_Mode_Device_Type.UFPGender)
                {
                    if (DFP_Dynamic_Available_PinOptions== SOP_DP_Capability.UFPD_PinConfig)
                    {
                        objTester.SetControllerConfiguration(ControllerConfigEnum.CC1_TESTER_DFPRpSinkingTest_VCON);
                        // Builds a UFP role-swap contract with the DP alternate-mode request,
                        // sampling external and internal VBUS channels and internal VCONN current.
                        ReturnStatus rStatus = objTestComm.SimulatePDContract(ControllerConfigEnum.UFPRoleswap, RpValue.TDCDP, null,
                            new Configure_PDC(MsgType.PRODUCT_TESTER_DP_ALT_MODE_REQ), testObj.DisplayName.ToString(), false,
                             new List<LSADC_Channel>() { LSADC_Channel.VBUS_CURRENT, LSADC_Channel.VBUS_CURRENT_INTERNAL, LSADC_Channel.VBUS_VALUE, LSADC_Channel.VCONN_CURRENT_INTERNAL, LSADC_Channel.VBUS_VALUE_INTERNAL }
                             ,true,2, 8 ,false, false, true, false, false, true, true);
                        if (rStatus.Status)
                        {
                            #region case 1
                            // Switches the controller to the data-role-swap configuration before
                            // any VCONN sourcing step.
                            objTester.SetControllerConfiguration(ControllerConfigEnum.CC1_TESTER_DFPDataRoleSwap_C);
                            PDTestResult testRes1 = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_1");
                            // Each case passes a value pair to the sourcing helper and a matching
                            // triple to TC_11_3_1_ValidateVCONNVolt. The triples differ between
                            // cases and are kept with their case.
                            PDMessage atchMsg = TC_11_3_1_ExecuteGrpMsg_VconnSrcing(true, 4.75, 2.7);
                            TC_11_3_1_ValidateVCONNVolt(ref testRes1, atchMsg, 2.7, 4.75,1.5);
                            testObj.TestResultObject.AddTest(testRes1);
                            // Thread.Sleep pauses for 2000 ms between cases, blocking this thread.
                            System.Threading.Thread.Sleep(2000);
                            #endregion
                            #region case 2
                            PDTestResult testRes2 = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_2");
                            PDMessage atchMsg1 = TC_11_3_1_ExecuteGrpMsg_VconnSrcing(true, 5.5, 5.5);
                            TC_11_3_1_ValidateVCONNVolt(ref testRes2, atchMsg1, 5.5,5.5, 1.5);
                            testObj.TestResultObject.AddTest(testRes2);
                            System.Threading.Thread.Sleep(2000);
                            #endregion
                            #region case 3
                            // HIB applications set tester VBUS through the Gen2 call; other
                            // applications use SetTesterVBUSVoltage. Case 3 runs only after this
                            // VBUS setting.
                            if (FWAppObj.FWHost.ApplicationType == AppType.HIB)
                            {
                                objTester.SetTesterVBUSVoltageForGen2(0,5, 5,0,0,0,1);
                            }
                            else
                                objTester.SetTesterVBUSVoltage(1, 5, 5);

                            PDTestResult testRes3 = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_3");
                            PDMessage atchMsg2 = TC_11_3_1_ExecuteGrpMsg_VconnSrcing(true, 5,2.4);
                            TC_11_3_1_ValidateVCONNVolt(ref testRes3, atchMsg2, 2,5,0.25);
                            testObj.TestResultObject.AddTest(testRes3);
                            #endregion

                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(rStatus.PDCtestRes);
                            testObj.TestResultObject.UpdateTestDesc(rStatus.GetError(), -1, false);
                        }
                    }
                    else
                    {
                        PDhelper.UpdateTestResult_with_Desc(testObj, $"This test case is not applicable for {USB_PD_Module_C2_Enums.SOP_DP_Capability.DeclaredName()}: {DFP_Dynamic_Available_PinOptions.DeclaredName()}", TestResult.Info);
                    }

                }
                else
                {
                    PDhelper.UpdateTestResult_with_Desc(testObj, $"This test case is not applicable for {USB_PD_Module_C2_Enums.DP_Alt_Mode_Device_Type.DeclaredName()}: {dP_Alt_Mode_Device_Type.DeclaredName()}", TestResult.Info);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.manual, "DPAltModeFactory->TC_11_3_1_Adaptor_VBUS_and_VCONN_Tests() " + ex);
            }
            finally
            {
                // Runs on every path, including not-applicable and exceptions. It turns VCONN off,
                // drives VBUS to zero, leaves the controller in the Rd state and stops the stream
                // service, in that order.
                if (FWAppObj.FWHost.ApplicationType == AppType.HIB)
                {
                    this.objTester.SetTesterVCONNVoltageForGen2(0,0, 0, 0, 0, 1, 0,true);
                }
                else
                {
                    this.objTester.SetVCONN_Voltage(0, false, 1);
                }
                objTester.SetControllerConfiguration(ControllerConfigEnum.CC1_TESTER_DFPRpSourcingTest_VCON);
                if (FWAppObj.FWHost.ApplicationType == AppType.HIB)
                {
                    objTester.SetTesterVBUSVoltageForGen2(0,0,5,0,0,0,0);
                }
                else
                {
                    objTester.SetTesterVBUSVoltage(0, 0, 5);

                }
                objTester.SetControllerConfiguration(ControllerConfigEnum.CC1_TESTER_Rd_state);
                objTestComm.Stop_Service(testObj.DisplayName, true, testObj);

            }
            return retVal;

        }
        #endregion

        #region Helper Functions for the group timing functions during the PDC start

        /// <summary>
        /// Returns the last ATTACH message in the CC-line list. Only if none is there does it
        /// search the assertion list, again keeping the last match. It returns null when neither
        /// list has one, or when an exception is logged before a match.
        /// </summary>
        private PDMessage GetAttachMessage()
        {
            PDMessage ReturnPckt = null;

            try
            {
                for (int i = 0; i < objTestComm.m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    if (objTestComm.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.ATTACH)
                        ReturnPckt = objTestComm.m_StrmSrv.GetCCLineMsg[i];

                }

                // The initial pktType value is overwritten on every iteration and is never
                // compared.
                MsgType pktType = MsgType.PRODUCT_TESTER_DP_ALT_MODE_REQ;
                var searchMsg = MsgType.ATTACH;
                if (ReturnPckt == null)
                {
                    for (int i = 0; i < objTestComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                    {
                        pktType = objTestComm.m_StrmSrv.GetAssertionMsgs[i].msgType;
                        if (pktType == searchMsg)
                            ReturnPckt = objTestComm.m_StrmSrv.GetAssertionMsgs[i];
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.manual,"DPAltModeFactory -> GetAttachMessage() " + ex);
            }
            return ReturnPckt;
        }
        /// <summary>
        /// Scans the assertion messages from iPrevMsgInd to the end and returns the last
        /// group-execution assertion found. It returns null when there is none or when iPrevMsgInd
        /// is at or past the end; an exception returns whatever was found before it.
        /// </summary>
        public PDMessage GetGrouptimingMsg(int iPrevMsgInd)
        {

            PDMessage ReturnPckt = null;
            try
            {

                int pktCount = 0;
                for (int i = iPrevMsgInd; i < objTestComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    if (objTestComm.m_StrmSrv.GetAssertionMsgs[i].msgType == MsgType.PRODUCT_TESTER_FW_EXE_GRP_ASSERTION)
                    {
                        ReturnPckt= objTestComm.m_StrmSrv.GetAssertionMsgs[i];
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return ReturnPckt;
        }
        /// <summary>
        /// Applies one load setting to port A and then waits for the group-timing assertion it
        /// produces. It returns that assertion, or null after the polling limit. dVconnpwr receives
        /// either a LoadingCurrentLevel value or a raw number, and is passed through unchanged.
        /// </summary>
        private PDMessage ExecuteGrpMsg_Vconnloading( bool enableVcon, double dVbusCurrent, double dVconnpwr, bool envbus=true)
        {
            PDMessage ReturnPacket = null;
            try
            {
                // The assertion count is captured before the load changes, so an assertion from an
                // earlier step is never returned.
                int AttachmentIndex =   objTestComm.m_StrmSrv.GetAssertionMsgs.Count;
                double current = 0.75;
                // A target above 0.75 is reached in 0.75 steps. The step count is floor(target /
                // 0.75). For example, 3 A steps through 0.75, 1.5, 2.25 and 3.0, then sets 3.0
                // again; 2.91 steps through 0.75, 1.5 and 2.25, then sets 2.91.
                if (dVbusCurrent > current)
                {
                    int ndervbusCurrent = (int)(dVbusCurrent / current); ;
                    for (int i = 0; i < ndervbusCurrent; i++)
                    {
                        objTester.EloadConfiguration_PortA(true, current, enableVcon, false, dVconnpwr, false, envbus);
                        current+=0.75;
                    }
                    // The final call sets the exact target, which the 0.75 steps usually fall
                    // short of.
                    objTester.EloadConfiguration_PortA(true, dVbusCurrent, enableVcon, false, dVconnpwr, false, envbus);
                }
                else
                    objTester.EloadConfiguration_PortA(true, dVbusCurrent, enableVcon, false, dVconnpwr, false, envbus);
                // Each iteration waits WaitFor(5000) before checking. The loop ends on the first
                // assertion found, or after the sixteenth empty check, when the miss count passes
                // 15.
                int iLoopCnt = 0;
                while (true)
                {
                    objTestComm.WaitFor(5000);
                    ReturnPacket = GetGrouptimingMsg(AttachmentIndex);
                    if (ReturnPacket == null) iLoopCnt++;
                    if (iLoopCnt > 15)
                    {
                        break;
                    }
                    if (ReturnPacket != null)
                    {
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.manual, "DPAltModeFactory -> ExecuteGrpMsg_Vconnloading() " + ex);

            }
            return ReturnPacket;

        }
        /// <summary>
        /// Builds an SOP firmware message whose payload is the bytes ConfigEload leaves in
        /// m_databuffer_PDC for eload channel 2 with timed loading. IsTesterCommEn is false while
        /// those bytes are produced and copied.
        /// </summary>
        private FwMsgCfg GetGrpMsg_VconnLoading(bool enableVcon, double dCurrent)
        {
            objTester.IsTesterCommEn = false;
            FwMsgCfg msgVcnLd = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            try
            {
                objTester.ConfigEload(2, dCurrent, enableVcon, 0, false, 100,VCONNLoading.TimeLoadEn);
                // Must come after ConfigEload, because the copy reads the buffer that call just
                // filled.
                msgVcnLd.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.manual,"DPAltModeFactory -> GetGrpMsg_VconnLoading() " + ex);

            }
            // The flag is restored even after a logged exception, because the catch block does not
            // rethrow.
            objTester.IsTesterCommEn = true;
            return msgVcnLd;
        }
        #endregion
    }


}
