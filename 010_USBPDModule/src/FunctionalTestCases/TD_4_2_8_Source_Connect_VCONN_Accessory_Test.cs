/*
 * Runs a compliance test on a Source device that must supply Vconn. Configure proceeds only when
 * the Type-C state machine is Source, IsPut_C is NO and IsPut_V is YES; otherwise each unmet
 * condition adds its own description. Validate reads an alternate-mode status, waits, and then
 * builds message entries keyed by ProtocolStatesList values. It checks those entries with
 * VerifyTestCase and appends results computed afterwards: the tester validation, a Discover
 * Identity check found through Get_VDM_DUT, and Vbus and Vconn checks anchored on matched
 * messages. UpdateTestResult then merges the list into the test result.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_2_8_Source_Connect_VCONN_Accessory_Test : FunctionalTests
    {

        public TD_4_2_8_Source_Connect_VCONN_Accessory_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            FunctionalHelper.m_TesterPowerRole = SelvaDex.ControllerConfigEnum.Source;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);
        }

        public override bool Configure()
        {
            bool retValue = true;
            try
            {
                SelvaDex.Type_C_State_Machine sourceTypecState = ModuleHelper.DUT_Type_C_State_Machine;
                // All three conditions must hold. Failing any one of them leads to the else
                // branch.
                if (sourceTypecState == SelvaDex.Type_C_State_Machine.Source && IsPut_C == SelvaDex.Status.NO && IsPut_V == SelvaDex.Status.YES)
                {
                    base.Configure();
                }
                else
                {
                    retValue = false;
                    // A missing VIF takes precedence, and only the VIF error description is
                    // recorded.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INDETERMINATE);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    }
                    else
                    {
                        // Each unmet condition issues its own UpdateTestDesc call, in this order,
                        // before the result is set to NOT_APPLICABLE.
                        if (sourceTypecState != SelvaDex.Type_C_State_Machine.Source)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not Source");

                        if (IsPut_C == SelvaDex.Status.YES)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PUT is not PUT_R");
                        if (IsPut_V != SelvaDex.Status.YES)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_SOURCES_VCONN is not set to YES");

                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    } 
                }
            }
            catch (Exception )
            {
                retValue = false;
                throw;
            }
            return retValue;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            List<ValidationParameters> listValidationParameter = new List<ValidationParameters>();
            // The alternate-mode status is read, and WaitFor(5000) runs, before any entries are
            // built.
            ObjFuncHelper.Read_AlternateMode_TestStatus(iTestId, 0, 120);
            ObjCommonConfi.WaitFor(5000);
            #region VALIDATE MESSAGES

            ProtocolParameters attachedParams = new ProtocolParameters(SelvaDex.MsgType.Attached, SelvaDex.MsgTypeSec.Standard_HardReset_Signal, SelvaDex.MsgTypeSec.Standard_HardReset_Signal);
            // Step ids here are cast from ProtocolStatesList rather than written as literals,
            // except for the Step 3 entry, which uses 11.
            listValidationParameter.Add(new ValidationParameters(attachedParams, new List<VoltageParameters>(), true, "Step - 1", (int)ProtocolStatesList.Attached));

            var unAttachedCheckParams = new ProtocolParameters(SelvaDex.MsgType.Unattached, SelvaDex.MsgTypeSec.Standard_HardReset_Signal, SelvaDex.MsgTypeSec.Standard_HardReset_Signal);
            listValidationParameter.Add(new ValidationParameters(unAttachedCheckParams, new List<VoltageParameters>(), true, "Step - 1", (int)ProtocolStatesList.Unattached));

            ProtocolParameters hardResetParams = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.HardReset, SelvaDex.MsgTypeSec.PowerSupplyReset, -1, -1, false, SelvaDex.MsgTypeSec.Standard_HardReset_Signal);
            listValidationParameter.Add(new ValidationParameters(hardResetParams, new List<VoltageParameters>(), true, "Step - 1", (int)ProtocolStatesList.Source_reset_delay));

            ProtocolParameters powerSupplyResetParams = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.PowerSupplyReset, SelvaDex.MsgTypeSec.AUTO);
            listValidationParameter.Add(new ValidationParameters(powerSupplyResetParams, new List<VoltageParameters>(), true, "Step - 2A", (int)ProtocolStatesList.PowerSupplyReceived));

            ProtocolParameters psRdyParams = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.AUTO, SelvaDex.MsgTypeSec.Standard_PS_RDY_Signal);
            listValidationParameter.Add(new ValidationParameters(psRdyParams, new List<VoltageParameters>(), true, "Step - 2A", (int)ProtocolStatesList.PowerSupplyActive));

            // Five entries exist at this point, so this index is 4. It refers to the PS_RDY entry,
            // whose matched message anchors the Discover Identity search in Step 2D(ii).
            int iMsgIndex = listValidationParameter.Count - 1;

            ProtocolParameters sourceControlParams = new ProtocolParameters(SelvaDex.MsgType.SOP, SelvaDex.MsgTypeSec.Standard_PS_RDY_Signal, SelvaDex.MsgTypeSec.HardReset);
            List<VoltageParameters> listVoltageParameters = new List<VoltageParameters>();

            // The 4A secondary test, named SourceVbusStopTest, is paired with the Vconn channel.
            // The 4B object, named SourceVconnStopTest, is paired with the Vbus channel.
            TestCaseHelper.PDSecTest SourceVbusStopTest = new TestCaseHelper.PDSecTest("Step - 4A: PUT stops sourcing Vconn within tVconnOFF", "", TestResult.NOT_EXECUTED);
            var sourceVconnChannel = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);
            // Within tVCONNOFF_Max/1000d of the window start, Vconn must read between 0 and
            // VConn_Min_V.
            VoltageParameters SourceVconnStopValue = new VoltageParameters(sourceVconnChannel, SourceVbusStopTest, 0, PDSpecLimits.tVCONNOFF_Max / 1000d, 0, PDSpecLimits.VConn_Min_V);
            listVoltageParameters.Add(SourceVconnStopValue);

            TestCaseHelper.PDSecTest SourceVconnStopTest = new TestCaseHelper.PDSecTest("Step - 4B: PUT stops sourcing Vbus within tVbusOFF", "", TestResult.NOT_EXECUTED);
            // Within tVBUSOFF_Max/1000d, Vbus must fall within the vSafe0V limits.
            VoltageParameters SourceVbusStopValue = new VoltageParameters(LSADC_Channel.Vbus, SourceVconnStopTest, 0, PDSpecLimits.tVBUSOFF_Max / 1000d, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max);
            listVoltageParameters.Add(SourceVbusStopValue);

            listValidationParameter.Add(new ValidationParameters(sourceControlParams, listVoltageParameters, true, "Step - 3", 11));

            // This index is 5 and refers to the Step 3 entry. Its matched message's dStopTime ends
            // the Step 2C Vconn window.
            int iVerifyTestCase = listValidationParameter.Count - 1;
            // Only the entries added so far go through VerifyTestCase, with false as the last
            // argument. Entries appended below carry results that are already computed.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, listValidationParameter, false);
            #endregion

            #region STEP 2D(i)
            int errorCode = 0;
            TestCaseHelper.PDTestResult testerValidationResult = ObjFuncHelper.Validate_PDC_Tester(SelvaDex.ControllerConfigEnum.Source, ref errorCode);

            listValidationParameter.Add(new ValidationParameters(testerValidationResult, "Step - 2D(i)", (int)ProtocolStatesList.VDMStarted));
            #endregion

            #region STEP 2D(ii)
            TestCaseHelper.PDTestResult vdrResult = new TestCaseHelper.PDTestResult("VDM validation", "");
            // The VDM check runs only when USB PD support is YES. Otherwise it is NOT_APPLICABLE.
            if (ObjFuncHelper.DUT_PDSupport_Status == SelvaDex.Status.YES)
            {
                var vifModel = ModuleHelper.GetVIFNewModel_P1;
                // The nullable status read here comes from the Attempts_Discov_SOP element,
                // despite the variable's name.
                SelvaDex.Status? vconnActive = vifModel.GetVIFComponentModel_CTS(false).GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.Attempts_Discov_SOP);
                // When this returns false, the block does nothing further, and vdrResult keeps
                // whatever the helper wrote into it.
                bool isVconnStatus = ModuleHelper.TryGetVIFElementStatus_New(vconnActive, vdrResult, SelvaDex.USB_PD_Module_C2_Enums.Attempts_Discov_SOP, true);
                if (isVconnStatus)
                {
                    if (vconnActive == SelvaDex.Status.YES)
                    {

                        // The search needs the PS_RDY match as its time anchor. Without that match
                        // the result is INDETERMINATE.
                        if (listValidationParameter[iMsgIndex].validatedMsg != null)
                        {
                            SelvaDex.PDMessage vdmInit = Get_VDM_DUT(listValidationParameter, iMsgIndex);
                            if (vdmInit != null)
                            {
                                // On success, the packet details of the found message are mapped
                                // onto the result.
                                vdrResult.UpdateTestResult(TestResult.PASSED);
                                vdrResult.MapPacketDetails(vdmInit);
                            }
                            else
                            {
                                vdrResult.UpdateTestResult(TestResult.FAILED);
                                vdrResult.UpdateTestDesc("PUT failed to initiate VDM");
                            }
                        }
                        else
                        {
                            vdrResult.UpdateTestResult(TestResult.INDETERMINATE);
                            vdrResult.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc ?? "");
                        }
                    }
                    else
                    {
                        vdrResult.UpdateTestResult(TestResult.NOT_APPLICABLE);
                        vdrResult.UpdateTestDesc("Attempts_Discov_SOP is not set to YES");
                    }
                }
            }
            else
            {
                vdrResult.UpdateTestResult(TestResult.NOT_APPLICABLE);
                vdrResult.UpdateTestDesc("USB_PD_Support is set to NO");
            }
            listValidationParameter.Add(new ValidationParameters(vdrResult, "Step - 2D(ii)", (int)ProtocolStatesList.VDMAck));
            #endregion

            #region STEP 2A (USB-PD Module Logic)
            // Index 3 is a fixed literal. It refers to the PowerSupplyReset-to-AUTO entry, not to
            // the Attached entry at index 0. It must be updated if entries are inserted before it.
            int iAttachedIndex = 3;

            // Without this match, neither the Step 2A entry nor the Step 2C entry is added.
            if (listValidationParameter[iAttachedIndex].validatedMsg != null)
            {
                var attachedMsg = listValidationParameter[iAttachedIndex].validatedMsg;

                TestCaseHelper.PDTestResult debounceResult = new TestCaseHelper.PDTestResult();
                debounceResult.TestName = "Step - 2A: DUT should source Vbus";
                // Vbus must stay within vSafe5V from the matched start over tCCDebounce_Max plus
                // tVBUSON_Max, each converted with /1000d.
                ObjFuncHelper.ValidateLSADCVoltage(ref debounceResult, LSADC_Channel.Vbus, attachedMsg.dStartTime, PDSpecLimits.tCCDebounce_Max / 1000d + PDSpecLimits.tVBUSON_Max / 1000d, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max);
                listValidationParameter.Add(new ValidationParameters(debounceResult, "Step-2A", (int)ProtocolStatesList.Source_initial_state));

                #region STEP 2C (USB-PD Module Logic)
                TestCaseHelper.PDTestResult VconnonResult = new TestCaseHelper.PDTestResult();
                if (IsPut_V == SelvaDex.Status.YES)
                {
                    VconnonResult.TestName = "Step - 2C: DUT should supply VConn within tVconnON time";
                    if (listValidationParameter[iVerifyTestCase].validatedMsg != null)
                    {
                        // The object returned by Validate_Vconn replaces the one created above.
                        // The Vconn window runs from the index 3 start to the Step 3 stop time.
                        VconnonResult = ObjFuncHelper.Validate_Vconn(listValidationParameter[iAttachedIndex].validatedMsg.dStartTime, listValidationParameter[iVerifyTestCase].validatedMsg.dStopTime, true);
                    }
                    else
                    {
                        VconnonResult.UpdateTestResult(TestResult.INDETERMINATE);
                        VconnonResult.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                    }
                    listValidationParameter.Add(new ValidationParameters(VconnonResult, "Step - 2C", 6));
                }
                else if (IsPut_V == SelvaDex.Status.NA)
                {
                    VconnonResult.UpdateTestResult(TestResult.INDETERMINATE);
                    VconnonResult.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    listValidationParameter.Add(new ValidationParameters(VconnonResult, "Step - 2C", 6));
                }
                #endregion
            }
            #endregion
            // This runs after all the appended entries exist, so the tester, VDM, Vbus and Vconn
            // results are merged along with the message results.
            ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, listValidationParameter, true);
            return ObjTestCaseDetails.TestResultObject;
               
        }
        /// <summary>
        /// Returns the first message in TotalmsgList that is not from the tester and starts after
        /// the anchor entry's matched message. It must also be a Vendor_Defined Discover_Identity
        /// initiator on SOP. Find yields null when nothing matches. Any exception, including one
        /// from a null anchor message, is logged and also returns null, which the caller reports as
        /// FAILED.
        /// </summary>
        private SelvaDex.PDMessage Get_VDM_DUT(List<ValidationParameters> listValidationParameter, int iAttSate)
        {
            try
            {
                return ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => (!x.IsTesterMsg && x.dStartTime > listValidationParameter[iAttSate].validatedMsg.dStartTime
                       && x.msgType == SelvaDex.MsgType.Vendor_Defined && x.vdmCmd == SelvaDex.VDM_CMD.Discover_Identity
                       && x.vdmCmdType == SelvaDex.VDM_CMD_Type.Initiator && x.sopType == SelvaDex.SOP_TYPE.SOP));
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
                return null;
            }
        }
    }
}
