/*
 * Checks a two-port charger's advertised power against its VIF entries. Configure requires exactly
 * two VIF components, then negotiates PD3.0 contracts on port 1 and port 2 and checks the spec
 * revision on each. Validate takes the source PDO lists from both ports' message lists and reduces
 * each to a maximum power. It then renegotiates each port, and for each port whose contract
 * succeeds it runs ValidateStep_8_9, the all-PDO Request helper and the power rule check.
 * ValidateStep_8_9 picks which VIF field to compare with from the port power type.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using NorveVo;

namespace USB_PDModule.CBChargerTest.USB_PDModule.CBChargerTest
{
    /// <summary>
    /// Validate's PDO lists come from the message lists that Configure's two contracts fill, so
    /// Configure must succeed first.
    /// </summary>
    class CB_TID_3_Power_Capability_Multi_Port : CBChargerTests
    {
        string strTestname = "CB_TID_3_Power_Capability_Multi_Port";

        public CB_TID_3_Power_Capability_Multi_Port(
              TestCaseDetails objTestCaseDetails,
              PD_TesterCommCfg objCommonConfi,
              CBHelper objHelper)
            : base(objTestCaseDetails, objCommonConfi, objHelper)
        {
        }

        /// <summary>
        /// Both port steps are added to the test case result once the port 1 contract has been
        /// attempted, whatever its outcome. Returns false for a failed PreConfig, a DUT that is not
        /// two-port, a failed port 1 contract, a spec revision below 2 on either port, or an
        /// exception.
        /// </summary>
        public override bool Configure()
        {
            bool status = true;

            try
            {
                #region PreConfig
                //Turn on the relays for charger tests
                if (!PreConfig())
                    return false;
                #endregion
                #region Step [0] Validate the device is Dual Port
                bool bDualPort = false;
                // Exactly two VIF components count as dual port. One or three components end the
                // test as not applicable.
                if (ModuleHelper.GetVIFNewModel_P1.VifComponents.Count == 2)
                    bDualPort = true;
                if (!bDualPort)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("This test case is applicable for Multi-Port DUT's");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Notapplicable);
                    return false;
                }
                #endregion
                #region Step [1-2] Check the PD contract negotiation in port - 1 or Port - A
                List<PDMessage> lstPortAMsg = new List<PDMessage>();
                ObjCommonConfi.objTester.SetTesterMsgRevNum(2, true);
                PDTestResult TestPD3StatusPortOne = new PDTestResult("Check the PD contract negotiation in Port - 1", "");
                PDTestResult TestPD3StatusPortTwo = new PDTestResult("Check the PD contract negotiation in Port - 2", "");
                // Validate's second contract on this port uses the same arguments except the
                // eighth.
                ReturnStatus rStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.PPS_SPR_3Sec, RpValue.Meas_80UA, null, new Configure_PDC(MsgType.PDC_REQUEST_2000mA), strTestname, false, ChannelList, true, 2, 8, true, false, true, true, false, true, true);
                if (rStatus.Status == true)
                {
                    // Pass is set first and replaced by Fail when the spec revision check returns
                    // below 2. That failure also skips port 2 entirely.
                    TestPD3StatusPortOne.UpdateTestResult(TestResult.Pass);
                    double returnValue = ObjCBHelper.ValidtePDSpecRev(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, TestPD3StatusPortOne, MsgType.PD30_SRC_Cap);
                    if (returnValue < 2)
                    {
                        status = false;
                        TestPD3StatusPortOne.UpdateTestDesc("Port-1 :: DUT failed to establish PD contract negotiataion in PD3.0 mode ");
                        TestPD3StatusPortOne.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {

                        #region Step [3-4] Again wait for PDC packet in Port - 2
                        //Validate the second port contract
                        ReturnStatus rStatusPort2 = ObjCBHelper.Simulate_PDC_Port(TestPD3StatusPortTwo.TestName, null, null, ControllerConfigEnum.PPS_SPR_3Sec, false, 2, true);

                        // Port 2 success is decided by VerifyChgInMsgCnt on the second port. When
                        // it returns false, the port 2 step fails while status keeps its earlier
                        // value.
                        bool VerifyMsg = ObjCommonConfi.VerifyChgInMsgCnt(1,8, 8, 0, CommunicationPORT.PORT_SECOND);
                        if (VerifyMsg == true)
                        {
                            TestPD3StatusPortTwo.UpdateTestResult(TestResult.Pass);
                            // Port 2's spec revision is read from the port B message list.
                            double returnValuePort2 = ObjCBHelper.ValidtePDSpecRev(ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB, TestPD3StatusPortTwo, MsgType.PD30_SRC_Cap);
                            if (returnValuePort2 < 2)
                            {
                                status = false;
                                TestPD3StatusPortTwo.UpdateTestDesc("Port-2 :: DUT failed to establish PD contract negotiataion in PD3.0 mode ");
                                TestPD3StatusPortTwo.UpdateTestResult(TestResult.Fail);
                            }
                            else
                            {
                                status = true;
                            }
                        }
                        else
                        {
                            TestPD3StatusPortTwo.UpdateTestDesc("PD contract negotiation issue with Port - 2, Check the capture and re-run if required", -1);
                            TestPD3StatusPortTwo.UpdateTestResult(TestResult.Fail);
                        }
                        #endregion
                    }
                }
                else
                {
                    // When port 1 fails, port 2 is never attempted, and its step is added with no
                    // result set.
                    TestPD3StatusPortOne.UpdateTestDesc("Port-1: "+rStatus.GetError(), -1);
                    TestPD3StatusPortOne.UpdateTestResult(rStatus.PDCtestRes);
                    status = false;
                }

                ObjTestCaseDetails.TestResultObject.AddTest(TestPD3StatusPortOne);
                ObjTestCaseDetails.TestResultObject.AddTest(TestPD3StatusPortTwo);
                #endregion

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "CB_TID_3_Power_Capability_Multi_Port -->> Exception :: Configuration :: " + e, DebLogIdentifier.DEB_LOG_FOR_DEV);
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Both PDO lists and both maximum powers are computed once, before the renegotiations
        /// below, from the port A and port B message lists taken at the top of the method.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                List<PDMessage> PortAMsgs = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                List<PDMessage> PortBMsgs = ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB;

                List<PsTestSelection> PortAPDO = (ObjCommonConfi.objHelper.GetPDOList_SrcPkt(PortAMsgs));
                List<PsTestSelection> PortBPDO = (ObjCommonConfi.objHelper.GetPDOList_SrcPkt(PortBMsgs));

                double PortAMaxPower = ObjCBHelper.MaxPowerFromPDOLits(PortAPDO);
                double PortBMaxPower = ObjCBHelper.MaxPowerFromPDOLits(PortBPDO);

                // This tester setting is applied before both renegotiations and left in place for
                // the rest of the method.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.PreventCCAbove5_5V);

                #region Step [5-12] Check the PD contract negotiation in port - 1 or Port - A After Cable Detach And Attach
                PDTestResult TestPD3StatusPortOne_After_Cable_Re_attach = new PDTestResult("Check the PD contract negotiation in Port - 1 - After Cable Detach", "");
                int iPDCCountPort1 = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                ReturnStatus rStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.PPS_SPR_3Sec, RpValue.Meas_80UA, null, new Configure_PDC(MsgType.PDC_REQUEST_2000mA), strTestname, false, ChannelList, false, 2, 8, true, false, true, true, false, true, true);
                // A port's substeps run only when its contract succeeds. Otherwise the port step
                // carries the contract error for port 1, or a fixed failure text for port 2.
                if (rStatus.Status == true)
                {
                    #region Step 8 Validate the Port_Source_Power_Type
                    PDTestResult TestPortA = new PDTestResult("Check the Port_Source_Power_Type for Port A", "");
                    ValidateStep_8_9(TestPortA, PortAMaxPower);
                    TestPD3StatusPortOne_After_Cable_Re_attach.AddTest(TestPortA);
                    #endregion

                    #region Step 9 Validate all Request message under Port - 1
                    PDTestResult Step_9_Port1 = new PDTestResult("Validate all Request message under Port - 1", "");
                    ObjCBHelper.SendAllRequest_Verify_RequestMsg(PortAPDO, Step_9_Port1, 1);
                    TestPD3StatusPortOne_After_Cable_Re_attach.AddTest(Step_9_Port1);
                    #endregion

                    #region Power Rule Section Check
                    PDTestResult Step_10 = new PDTestResult("Step [10] : Power Rule section check", "");
                    // The power rule check runs over PortAMsgs, the list taken at the top of the
                    // method.
                    ObjCBHelper.ValidatePowerRuleSection(Step_10, PortAMsgs);
                    TestPD3StatusPortOne_After_Cable_Re_attach.AddTest(Step_10);
                    #endregion
                }
                else
                {
                    TestPD3StatusPortOne_After_Cable_Re_attach.UpdateTestDesc(rStatus.GetError());
                    TestPD3StatusPortOne_After_Cable_Re_attach.UpdateTestResult(rStatus.PDCtestRes);
                }
                ObjTestCaseDetails.TestResultObject.AddTest(TestPD3StatusPortOne_After_Cable_Re_attach);
                #endregion
                #region Step [13-16] Check the PD contract negotiation in port - 2 or Port - B After Cable Detach And Attach
                PDTestResult TestPD3StatusPortTwo_After_Cable_Re_attach = new PDTestResult("Check the PD contract negotiation in Port - 2 - After Cable Detach", "");
                // Port 2 repeats the Configure sequence: Simulate_PDC_Port, then VerifyChgInMsgCnt
                // on the second port.
                ReturnStatus rStatusPort2 = ObjCBHelper.Simulate_PDC_Port(TestPD3StatusPortTwo_After_Cable_Re_attach.TestName, null, null, ControllerConfigEnum.PPS_SPR_3Sec, false, 2,true);
                bool VerifyMsg = ObjCommonConfi.VerifyChgInMsgCnt(1,8, 8, 0, CommunicationPORT.PORT_SECOND);
                if (VerifyMsg == true)
                {
                    #region Step 12 Validate the Port_Source_Power_Type
                    PDTestResult Port_Source_Power_Type = new PDTestResult("Check the Port_Source_Power_Type for Port A", "");
                    // Compared with the same VIF fields as port 1, because ValidateStep_8_9 reads
                    // through GetVIFNewModel_P1 for both calls; only the maximum power passed in
                    // differs.
                    ValidateStep_8_9(Port_Source_Power_Type, PortBMaxPower);
                    TestPD3StatusPortTwo_After_Cable_Re_attach.AddTest(Port_Source_Power_Type);
                    #endregion

                    #region Step 13 Send all Request message under Port - 2
                    PDTestResult Step_13_Port2 = new PDTestResult("Validate all Request message under Port - 2", "");
                    ObjCBHelper.SendAllRequest_Verify_RequestMsg(PortBPDO, Step_13_Port2, 2);
                    TestPD3StatusPortTwo_After_Cable_Re_attach.AddTest(Step_13_Port2);
                    #endregion
                    #region Power Rule Section Check
                    PDTestResult Step_10 = new PDTestResult("Step [10] : Power Rule section check", "");
                    ObjCBHelper.ValidatePowerRuleSection(Step_10, PortBMsgs);
                    TestPD3StatusPortTwo_After_Cable_Re_attach.AddTest(Step_10);
                    #endregion
                }
                else
                {
                    TestPD3StatusPortTwo_After_Cable_Re_attach.UpdateTestDesc("PD contract negotiation issue with Port - 2, Check the capture and re-run if required", -1);
                    TestPD3StatusPortTwo_After_Cable_Re_attach.UpdateTestResult(TestResult.Fail);
                }
                ObjTestCaseDetails.TestResultObject.AddTest(TestPD3StatusPortTwo_After_Cable_Re_attach);
                #endregion

            }
            catch (Exception e)
            {
                // Exceptions are only logged, and steps added before the throw stay in the
                // returned result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "CB_TID_3_Power_Capability_Multi_Port -->> Exception :: Validate :: " + e, DebLogIdentifier.DEB_LOG_FOR_DEV);
            }

            return ObjTestCaseDetails.TestResultObject;
        }

        #region Step 8 & 9
        /// <summary>
        /// Records on objTest whether PortMaxPower equals the VIF field chosen by the port power
        /// type. Shared uses the gang maximum power, Assured uses product field set 0's total
        /// deliverable power, and any other type gives CannotBeMeasured. When
        /// TryGetVIFElementStatus_New reports a field as not found, no comparison is made here.
        /// </summary>
        public void ValidateStep_8_9(PDTestResult objTest, double PortMaxPower)
        {
            try
            {
                // PortPowerType is nullable. A null value matches neither Shared nor Assured, so
                // if the lookup still reports it as found, the result is CannotBeMeasured.
                Port_SRC_Power_Type? PortPowerType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PORT_POWER_TYPE);
                bool bfind = ModuleHelper.TryGetVIFElementStatus_New(PortPowerType, objTest, USB_PD_Module_C2_Enums.PORT_POWER_TYPE, true);
                if(bfind)
                {
                    if (PortPowerType == Port_SRC_Power_Type.Shared)
                    {
                        VIFElementClass element = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PORT_SOURCE_POWER_GANG_MAX_POWER);
                        bfind = ModuleHelper.TryGetVIFElementStatus_New(element, objTest, USB_PD_Module_C2_Enums.PORT_SOURCE_POWER_GANG_MAX_POWER, true);
                        if(bfind)
                        {
                            double Port_Source_Power_Gang_Max_Power = element.SpecVal;
                            // Uses exact double equality, so 45 against 45 passes and 44.99
                            // against 45 fails.
                            if (PortMaxPower == Port_Source_Power_Gang_Max_Power)
                            {
                                objTest.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                objTest.UpdateTestResult(TestResult.Fail);
                                objTest.UpdateTestDesc("PortA_MaxPower [Shared] is not equal to the Port_Source_Power_Gang_Max_Power");
                            }
                        }                        
                    }
                    else if (PortPowerType == Port_SRC_Power_Type.Assured)
                    {
                        // Assured reads from product field set 0, not from the port component that
                        // Shared uses.
                        VIFElementClass element = ModuleHelper.GetVIFNewModel_P1.GetVIFProductFields(0).GetStaticProductField(USB_PD_Module_C2_Enums.TOTAL_SOURCE_POWER_DELIVERABLE);
                        bfind = ModuleHelper.TryGetVIFElementStatus_New(element, objTest, USB_PD_Module_C2_Enums.TOTAL_SOURCE_POWER_DELIVERABLE, true);
                        if(bfind)
                        {
                            double Total_Source_Power_Deliverable = element.SpecVal;
                            if (PortMaxPower == Total_Source_Power_Deliverable)
                            {
                                objTest.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                objTest.UpdateTestResult(TestResult.Fail);
                                objTest.UpdateTestDesc("PortA_MaxPower [Assured] is not equal to the Total_Source_Power_Deliverable");
                            }
                        }                       
                    }
                    else
                    {
                        objTest.UpdateTestResult(TestResult.CannotBeMeasured);
                        objTest.UpdateTestDesc("Check the Port_Source_Power_Type  in the VIF and try again");
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "ValidateStep_8_9 -->> " + e, DebLogIdentifier.DEB_LOG_FOR_DEV);
            }
        }

        #endregion
    }
}
