/*
 * Runs two vendor-info (VIF) conformance checks against a device under test, and builds the tester
 * message groups they send. Each test needs a loaded VIF, then simulates a PD contract through
 * ObjCommunication, loads a message group into objTester, switches the controller to
 * SOP_DEF_DPDFP, waits, and reads the captured CC-line messages. Captured fields or replies are
 * compared with static port elements from the VIF model, and every verdict and reason goes to
 * testObj.TestResultObject. A test that runs past the contract step ends with Stop_Service; a
 * missing VIF returns before any tester state is touched.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using SelvaDex;
using BeltaRex;
using AppFrameWork;
using PelvoTec;
using Flir.Atlas.Image;
using static USB_PDModule.ModuleHelper;
using System.Timers;
using System.ComponentModel;
using System.Data.SqlClient;
using TestCaseHelper;
using PDOElement = SelvaDex.PDOElement;
using USBPDHelper = SelvaDex.UsbPDHelper;
using VIFElementClass = SelvaDex.VIFElementClass;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        /// <summary>
        /// Checks the device's Source_Capabilities_Extended message against the VIF. Its MAX_POWER
        /// element must equal PD_Power_As_Source, and its NUM_OF_BATTERIES element must equal the
        /// sum of Num_Fixed_Batteries and Num_Swappable_Batteries.
        /// </summary>
        public void VNDI3_E9_Source_Capabilities_Extended(TestCaseDetails testObj)
        {
            try
            {
                // Without a loaded VIF there is nothing to compare against, so the test is marked
                // SETUP_FAILED and returns before any contract or VDM state is set.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.SETUP_FAILED);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor-info File, please load Vendor info file and try again", -1, false);
                    return;
                }

                FwMsgGrp Msg = Config_VNDI_Tests9();
                // Resets the controller mode to the enum's default value before the contract is
                // simulated.
                ObjCommunication.ControllerMode = default(ControllerConfigEnum);
                // Disc ID message list
                List<UInt32> DiscIDPDOlst = new List<uint>();
                // These five words are handed unchanged to the VDM configuration below; this
                // method neither builds nor checks them.
                DiscIDPDOlst.Add(0xFF008041);
                DiscIDPDOlst.Add(0x58000000);
                DiscIDPDOlst.Add(0x00000000);
                DiscIDPDOlst.Add(0x00030000);
                DiscIDPDOlst.Add(0x00082E42);

                // A fresh ConfigVDMonPDC is put on ObjCommunication before SimulatePDContract
                // runs, and it is set back to null only after the try block. The failed-contract
                // return below leaves that reset unreached.
                ObjCommunication.configvdm = new ConfigVDMonPDC();
                ObjCommunication.configvdm.bconfigDiscIDSOP_P = true;
                ObjCommunication.configvdm.bEnAllSOP = true;
                ObjCommunication.configvdm.DiscIDPDOlst.AddRange(DiscIDPDOlst);

     
                TestCaseHelper.ReturnStatus status = ObjCommunication.SimulatePDContract(default(ControllerConfigEnum), RpValue.Default, null, new Configure_PDC(), testObj.DisplayName, true, null, true, 2, 8, false, false, true, false, false, true, true);
                // On a failed contract the status supplies both the result and the error text.
                // Stop_Service is called here because returning from inside the try skips the
                // cleanup after the catch.
                if (!status.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(status.GetError(), -1, false);
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                    return;
                }

                // The tester gets the message group first and is then switched to SOP_DEF_DPDFP.
                // After that the method waits m_captureDelay, and only then reads the captured
                // CC-line messages.
                Msg.cfgType = FwMsgCfgType.VPD_1SECMODIFY;
                objTester.ConfigGroupMsgs(Msg, FwMsgGroupCategory.Test);
                ObjCommunication.GetMsgCount(1);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SOP_DEF_DPDFP);
                ObjCommunication.WaitFor(m_captureDelay);
                ObjCommunication.VerifyChangeInMsgCount(2, 4, 2);

                ValidateMsgSeq Revmsg = new ValidateMsgSeq(MsgType.SINK_CAPS_EXTENDED, true);
                ValidateMsgSeq Respmsg = new ValidateMsgSeq(MsgType.SOURCE_CAPS_EXTENDED);
              
                // The validation is given TestResultObject itself. When it returns false, this
                // method records nothing more and goes on to the cleanup.
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, Revmsg, Respmsg))
                {
                    // Pulls the SOURCE_CAPS_EXTENDED reply on SOP that was matched with the Revmsg
                    // request. A null result ends the test with no verdict from this method.
                    PDMessage PdMsg = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, Respmsg, SOP_TYPE.SOP, Revmsg);
                    if (PdMsg != null)
                    {
                        // Respmg contains the Last Capture SOURCE_CAPS_EXTENDED message.

                        PDOElement MainPDO = null;
                        // The return value is ignored and MainPDO keeps null when MAX_POWER is
                        // absent. The check on the next line then sends that case to the missing-value branch.
                        USBPDHelper.TryGetPayloadMsgElement(PdMsg.PdoList, PDOEnum.MAX_POWER, out MainPDO);

                        // A found element whose PdoType is PDP_POWER is treated like a missing one
                        // and reaches the MAX_POWER-missing branch at the end.
                        if (MainPDO != null && MainPDO.PdoType != PDOEnum.PDP_POWER)
                        {
                            VIFElementClass PDPOut = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_POWER_AS_SOURCE);
                            bool IsSEltAdded = ModuleHelper.TryGetVIFElementStatus_New(PDPOut, testObj.TestResultObject, USB_PD_Module_C2_Enums.PD_POWER_AS_SOURCE);

                            // The power and battery checks run only when the VIF has
                            // PD_Power_As_Source. A null element is reported and the battery
                            // fields are not examined.
                            if (PDPOut != null)
                            {
                                // Both the VIF value and the message value are cast to int before
                                // the comparison. The mismatch text shows the message's ParamValue
                                // and the VIF's DecodedVal with up to four decimals.
                                int PDPVIFOutVal = (int)PDPOut.DecodedVal;
                                if ((int)MainPDO.DecValue != PDPVIFOutVal)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                                    testObj.TestResultObject.UpdateTestDesc("PDP mismatch with Source cap extended message.{ Source_Cap_Extended message: " + MainPDO.ParamValue.ToString("#0.####") + "W, Vi-File PDP:" + PDPOut.DecodedVal.ToString("#0.####W }"));
                                }
                                else
                                    testObj.TestResultObject.UpdateTestResult(TestResult.PASS);

                                PDOElement PDO2 = null;
                                // The return value is ignored here too, so PDO2 stays null when
                                // NUM_OF_BATTERIES is absent, which counts as a mismatch below.
                                USBPDHelper.TryGetPayloadMsgElement(PdMsg.PdoList, PDOEnum.NUM_OF_BATTERIES, out PDO2);

                                // The PASS or NO from the power comparison is recorded before the
                                // battery checks. Those checks add a NO on a wrong count or a
                                // missing VIF battery field, but never a PASS.
                                VIFElementClass FixedBatteriesOut = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.NUM_FIXED_BATTERIES);


                                bool IsEltAdded = ModuleHelper.TryGetVIFElementStatus_New(FixedBatteriesOut, testObj.TestResultObject, USB_PD_Module_C2_Enums.NUM_FIXED_BATTERIES);
                                VIFElementClass SwappableBatteriesOut = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.NUM_SWAPPABLE_BATTERIES);
                                bool IsEltAdded1 = ModuleHelper.TryGetVIFElementStatus_New(SwappableBatteriesOut, testObj.TestResultObject, USB_PD_Module_C2_Enums.NUM_SWAPPABLE_BATTERIES);

                                // A missing Num_Fixed_Batteries is reported first.
                                // Num_Swappable_Batteries is reported only when the fixed field is
                                // present, so at most one missing-field message appears.
                                if (IsEltAdded)
                                {

                                    if (IsEltAdded1)
                                    {
                                        // Example: Num_Fixed_Batteries 1 and
                                        // Num_Swappable_Batteries 2 require NUM_OF_BATTERIES to be
                                        // 3. An absent element (PDO2 null) is reported the same
                                        // way as a wrong count.
                                        if (PDO2 == null || PDO2.ParamValue != (FixedBatteriesOut.SpecVal + SwappableBatteriesOut.SpecVal))
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                                            testObj.TestResultObject.UpdateTestDesc("Number of Batteries/Battery Slots not matched with VIF Number of Fixed and swappable battery fields");
                                        }

                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                                        testObj.TestResultObject.UpdateTestDesc("VIF info Num_Swappable_Battery_Slots field is not updated");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                                    testObj.TestResultObject.UpdateTestDesc("VIF info Num_Fixed_Batteries field is not updated");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                                testObj.TestResultObject.UpdateTestDesc("VIF info PD_Power_As_Source field not updated");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                            testObj.TestResultObject.UpdateTestDesc(PDOEnum.MAX_POWER.DeclaredName() + " value is missing in " + PdMsg.msgType.DeclaredName() + " PDO");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and no test result is recorded for them. The cleanup
                // below still runs afterwards.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "ComplianceFactoryRev3-> VNDI3_E9_Source_Capabilities_Extended()" + ex, DebLogIdentifier.UI);
            }
            // Clears the VDM configuration set before the contract, then stops the service for
            // this test.
            ObjCommunication.configvdm = null;
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj, false, null);
        }

        /// <summary>
        /// Builds a group holding one PR_SWAP message on SOP, which VNDI3_E10_PR_SWAP_SOURCE loads
        /// into the tester. If building it throws, an empty group with the same VPD_1SECMODIFY type
        /// is returned, so the caller always gets a group. IsTesterCommEn is true on both paths.
        /// </summary>
        private FwMsgGrp Config_VNDI_Tests10()
        {
            FwMsgGrp Msg = new FwMsgGrp();
            try
            {
                Msg.cfgType = FwMsgCfgType.VPD_1SECMODIFY;
                FwMsgCfg Cfg;
                Cfg = new FwMsgCfg(true, true, SOP_TYPE.SOP);
                Cfg.UpdateHeader(MsgType.PR_SWAP, 2);
                Msg.msgList.Add(Cfg);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                Msg = new FwMsgGrp();
                Msg.cfgType = FwMsgCfgType.VPD_1SECMODIFY;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "PD3_CTS_Factory-> Config_VNDI_Tests10()" + ex, DebLogIdentifier.UI);
            }
            objTester.IsTesterCommEn = true;
            return Msg;
        }

        /// <summary>
        /// VNDI_Tests 10 PR_SWAP_SOURCE
        /// </summary>
        /// <param name="testObj"></param>
        public void VNDI3_E10_PR_SWAP_SOURCE(TestCaseDetails testObj)
        {
            // Has the tester send PR_SWAP and grades the device's reply against the VIF. ACCEPT
            // needs a DRP or PROVIDER_CONSUMER port. REJECT needs a port other than PROVIDER_ONLY
            // with Accepts_PR_Swap_As_Src set to CONFIG_NO. NOT_SUPPORTED needs a PROVIDER_ONLY
            // port.
            try
            {
                FwMsgGrp Msg = new FwMsgGrp();
                bool last_c_flag = false;
                Msg = Config_VNDI_Tests10();

   
                // This return comes after the group is built but before any contract is made, so
                // no Stop_Service call is needed on it.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.SETUP_FAILED);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor-info File, please load Vendor info file and try again", -1, false);
                    return;
                }


                TestCaseHelper.ReturnStatus status = ObjCommunication.SimulatePDContract(default(ControllerConfigEnum), RpValue.Default, null, new Configure_PDC(), testObj.DisplayName, true, null, true, 2, 8, false, false, true, false, false, true, true);
                if (!status.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(status.GetError(), -1, false);
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                    return;
                }
                Msg.cfgType = FwMsgCfgType.VPD_1SECMODIFY;
                objTester.ConfigGroupMsgs(Msg, FwMsgGroupCategory.Test);
                ObjCommunication.GetMsgCount(1);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SOP_DEF_DPDFP);
                // A fixed 8000 wait is used here in place of m_captureDelay before the capture is
                // read.
                ObjCommunication.WaitFor(8000);
                ValidateMsgSeq Revmsg = new ValidateMsgSeq(MsgType.PR_SWAP, true);
                ValidateMsgSeq Respmsg = new ValidateMsgSeq(MsgType.ACCEPT);
               
                // TesterResult is the tester's own PR_SWAP found in the capture, and DUtResponse
                // is the reply picked by Verify_PR_Swap_Response. A missing PR_SWAP counts as a
                // setup failure, not a device fault.
                PDMessage TesterResult = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, Revmsg);

                PDMessage DUtResponse = Verify_PR_Swap_Response(ObjCommunication.m_StrmSrv.GetCCLineMsg);
                // PinType is nullable, and every later check reads it through GetValueOrDefault,
                // so a missing port type compares as the enum's zero value. A missing field
                // records NO but the grading still goes on.
                USBPDDeviceType? PinType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_PORT_TYPE);
                bool IsEltAdded = ModuleHelper.TryGetVIFElementStatus_New(PinType, testObj.TestResultObject, USB_PD_Module_C2_Enums.PD_PORT_TYPE);
                if (!IsEltAdded)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                    testObj.TestResultObject.UpdateTestDesc("Vendor info PD_Port_Type field not updated");
                }

                if (TesterResult != null)
                {
                    if (DUtResponse != null)
                    {
                        if (DUtResponse.msgType == MsgType.ACCEPT)
                        {
                            last_c_flag = true;

                            // The condition reduces to DRP or PROVIDER_CONSUMER: the PROVIDER_ONLY
                            // test can only be reached once PinType already equals
                            // PROVIDER_CONSUMER.
                            if (PinType.GetValueOrDefault() == USBPDDeviceType.DRP || (PinType.GetValueOrDefault() == USBPDDeviceType.PROVIDER_CONSUMER && PinType.GetValueOrDefault() != USBPDDeviceType.PROVIDER_ONLY))
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                                testObj.TestResultObject.UpdateTestDesc("In VIF File PD_PORT_TYPE Field is not in DRP or Consumer_provider");
                            }
                        }

                        // The three reply checks are separate ifs, but msgType holds one value, so
                        // at most one of them runs. Each one sets last_c_flag, so a recognised
                        // reply is not reported as silence.
                        if (DUtResponse.msgType == MsgType.REJECT)
                        {
                            last_c_flag = true;

                            if (PinType.GetValueOrDefault() != USBPDDeviceType.PROVIDER_ONLY)
                            {

                                SelvaDex.Status? AASAout = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.ACCEPTS_PR_SWAP_AS_SRC);
                                bool IsEltAddedAASA = ModuleHelper.TryGetVIFElementStatus_New(AASAout, testObj.TestResultObject, USB_PD_Module_C2_Enums.ACCEPTS_PR_SWAP_AS_SRC);
                                if (!IsEltAddedAASA)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                                    testObj.TestResultObject.UpdateTestDesc("Vendor info Accepts_PR_Swap_As_Src field not updated");
                                }

                                // AASAout is nullable, so a missing field makes this comparison
                                // false and falls to the else branch. Example: PROVIDER_CONSUMER
                                // with CONFIG_NO passes, while the same port with the field absent
                                // records the not-updated NO and then the YES message.
                                if (AASAout == SelvaDex.Status.CONFIG_NO)
                                {
                                    if ((PinType.GetValueOrDefault() == USBPDDeviceType.PROVIDER_CONSUMER || PinType.GetValueOrDefault() == USBPDDeviceType.DRP))
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                                        testObj.TestResultObject.UpdateTestDesc("In VIF File PD_PORT_TYPE not in DRP or Provider_Consumer.");
                                    }

                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                                    testObj.TestResultObject.UpdateTestDesc("In VIF File Field 'ACCEPTS_PR_SWAP_AS_SRC' is updated as YES, but DUT sent Reject message.");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                                testObj.TestResultObject.UpdateTestDesc("Provider DUT sent Reject message for PR_Swap since 3.0 DUT doesn't support Reject message");
                            }
                        }



                        if (DUtResponse.msgType == MsgType.NOT_SUPPORTED)
                        {

                            last_c_flag = true;
                            if (PinType.GetValueOrDefault() == USBPDDeviceType.PROVIDER_ONLY)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                                testObj.TestResultObject.UpdateTestDesc("In VIF File PD_PORT_TYPE Field not set to be as provider_Only");
                            }
                        }


                        // Any reply type other than ACCEPT, REJECT or NOT_SUPPORTED leaves the
                        // flag false and is reported the same way as no reply at all.
                        if (!last_c_flag) {

                            testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                            testObj.TestResultObject.UpdateTestDesc("DUT not Responded for PR SWAP Message");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NO);
                        testObj.TestResultObject.UpdateTestDesc("DUT not Responded for PR SWAP Message");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.SETUP_FAILED);
                    testObj.TestResultObject.UpdateTestDesc("Tester Failed to Initiate PR_SWAP");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "ComplianceFactoryRev3-> VNDI3_E10_PR_SWAP_SOURCE()" + ex, DebLogIdentifier.UI);
            }
            // Runs after normal completion or a logged exception. Both early returns skip it; the
            // failed-contract return stops the service itself.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj, false, null);
        }


        /// <summary>
        /// Builds the same single PR_SWAP group as Config_VNDI_Tests10, with the same empty-group
        /// fallback if an exception is thrown. IsTesterCommEn is set to true only in the catch.
        /// </summary>
        private FwMsgGrp Config_VNDI_Tests11()
        {
            FwMsgGrp Msg = new FwMsgGrp();
            try
            {
                Msg.cfgType = FwMsgCfgType.VPD_1SECMODIFY;
                FwMsgCfg Cfg;
                Cfg = new FwMsgCfg(true, true, SOP_TYPE.SOP);
                Cfg.UpdateHeader(MsgType.PR_SWAP, 2);
                Msg.msgList.Add(Cfg);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                Msg = new FwMsgGrp();
                Msg.cfgType = FwMsgCfgType.VPD_1SECMODIFY;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, "PD3_CTS_Factory-> Config_VNDI_Tests11()" + ex, DebLogIdentifier.UI);
            }
            return Msg;
        }
    }
}
