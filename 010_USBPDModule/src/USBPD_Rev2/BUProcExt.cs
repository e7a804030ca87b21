using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2.Common_procedure;
using static USB_PDModule.USBPD_Rev2.Bring_Up_Procedures;
using static USB_PDModule.USBPD_Rev2.ComplianceCommonTest_C2;

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Builds the tester command sequences for the bring-up procedures and checks captured port A
    /// traffic against them, one result group per supported PD mode. Each sequence entry is a
    /// FwMsgCfg that holds a copy of the controller's data buffer as it stood right after one
    /// controller call.
    /// </summary>
    class BUProcExt
    {
        USBPDConfigHelper PDCfgHelper = null;
        PDValidationHelper ValHelper = null;
        BUHelperMethods BUHelper = null;
        /// <summary>
        /// Counts the tester-initiated VCONN_Swap AMS that were passed on to the shared check. It
        /// is never reset in this class, so it keeps growing for the life of the instance and the
        /// debug log shows the running total.
        /// </summary>
        public int TotalPacketsValidated = 0;

        /// <summary>
        /// The config helper is the shared instance, so every sequence built here changes that
        /// shared controller state and its PDO list.
        /// </summary>
        public BUProcExt(PDValidationHelper helper)
        {
            PDCfgHelper = USBPDConfigHelper.GetPDConfigHelper;
            ValHelper = helper;
            BUHelper = new BUHelperMethods(helper);
        }

        /// <summary>
        /// Returns an empty list when no BIST step applies. A null VIF value on either field marks
        /// the test FAIL but does not throw, and the empty list is still returned.
        /// </summary>
        public BindingList<FwMsgCfg> TEST_PREP_PR_1_Preparation_for_Bring_up_Source_UUT(PDTestResult testResObj)
        {
            FwMsgGrp fwMsgList = new FwMsgGrp();

            try
            {
                // Tester communication is turned off before any command is generated. The
                // controller calls below then only fill m_databuffer_PDC, which is copied into the
                // sequence.
                PDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
                Port_SRC_Power_Type? portSrcPower = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Port_Source_Power_Type);

                // Only ONLY_PD_CAPABLE_SOURCE with Master_Port ENABLE adds a step. The other known
                // values leave the sequence empty on purpose.
                if (portSrcPower == Port_SRC_Power_Type.ONLY_PD_CAPABLE_SOURCE)
                {
                    Status? rdDetection = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Master_Port);
                    if (rdDetection == Status.ENABLE)
                    {
                        FwMsgCfg fwMsgObj = new FwMsgCfg();
                        // The controller fills m_databuffer_PDC, and the next line copies it.
                        // Calling anything else on the controller between these two lines would
                        // overwrite the buffer.
                        PDCfgHelper.m_objPDCtrl.SendBistTestData(SOP_TYPE.SOP, BIST_TYPE.Pseduorandrritfourhundredmilsection);
                        fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                        // The delay before the next entry is 50, ten times the 5 used for the
                        // plain configuration steps elsewhere in this class.
                        fwMsgObj.TxTimer = 50;
                        fwMsgList.msgList.Add(fwMsgObj);
                    }
                    else if (rdDetection == Status.DISABLE)
                    {

                    }
                    else
                    {
                        // A missing VIF field is recorded on the result rather than thrown, so the
                        // caller still receives a list, here an empty one.
                        testResObj.UpdateTestResult(TestResult.FAIL);
                        testResObj.UpdateTestDesc("VIF field Master_Port is missing", -1, false);
                    }
                }
                else if (portSrcPower == Port_SRC_Power_Type.ONLY_PD_UNCAPABLE_OR_OTHERS)
                { }
                else
                {
                    testResObj.UpdateTestResult(TestResult.FAIL);
                    testResObj.UpdateTestDesc("VIF field Port_Source_Power_Type is missing", -1, false);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged. The caller then gets whatever entries were added
                // before the failure.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return fwMsgList.msgList;
        }

        /// <summary>
        /// Order matters in this sequence: controller setup, then pull-up, then
        /// Source_Capabilities, and High-Z last. The last entry waits up to 1000 for the device's
        /// traffic.
        /// </summary>
        public BindingList<FwMsgCfg> COMMON_PROC_BU_6_Bring_up_Sink_UUT_for_Captive_Cable_Test()
        {
            FwMsgGrp fwMsgList = new FwMsgGrp();
            // This is set before the try block, so a failure here reaches the caller instead of
            // being logged.
            PDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            try
            {
                FwMsgCfg fwMsgObj = new FwMsgCfg();
                // Every step follows the same pattern: a new FwMsgCfg, one controller call, a copy
                // of the buffer, then the timers. Reusing the same FwMsgCfg for two calls would
                // merge both payloads into one entry.
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Dline_PLcontrolauto_Cgate_autocontrol_typecCClog_Src_enabled);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Pullup_auto_common);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                //SRC Caps

                if (PDCfgHelper.m_iDualRolePower == 0)
                    PDCfgHelper.Src_PDO[0].DualRolePowerbitSet = false; //check capability to respond source cap status
                else
                    PDCfgHelper.Src_PDO[0].DualRolePowerbitSet = true; //check capability to respond source cap status
                // Index 0 is the only PDO whose flags are touched, so Src_PDO must hold at least
                // one entry. These flag changes stay on the shared PDO list for later sequences as
                // well.
                PDCfgHelper.Src_PDO[0].USBSuspendedbitSet = false;
                fwMsgObj = new FwMsgCfg();
                // The trailing comment describes a single 5 V PDO. How the numeric arguments map
                // to voltage and current is set by SetSourceCapabilities.
                PDCfgHelper.m_objPDCtrl.SetSourceCapabilities(PDCfgHelper.Src_PDO, 5.0, 0.1, 5.0, 2.00, 5, 3); //Source with single PDO (5V, 500mA)
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
                fwMsgObj = new FwMsgCfg();
                // High-Z hands the line over to the device. RxExpTimer and TxTimer of 1000 give it
                // time to answer before the sequence moves on.
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.HighZ);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.RxExpTimer = 1000;
                fwMsgObj.TxTimer = 1000;
                fwMsgList.msgList.Add(fwMsgObj);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return fwMsgList.msgList;
        }

        /// <summary>
        /// The tester starts as pull-up, then asks for a PR_Swap to source, offers
        /// Source_Capabilities, and sends a fixed Request. After High-Z it sends a PR_Swap back to
        /// sink, which brings the device up as source.
        /// </summary>
        public BindingList<FwMsgCfg> COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT()
        {
            FwMsgGrp fwMsgList = new FwMsgGrp();
            PDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            try
            {
                FwMsgCfg fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Dline_PLcontrolauto_Cgate_autocontrol_typecCClog_Src_enabled);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Pullup_auto_common);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                //Try Role Swap.
                fwMsgObj = new FwMsgCfg();
                // The swap to source must come before Source_Capabilities. Otherwise the tester
                // would advertise capabilities while still in its first role.
                PDCfgHelper.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.SWAP_TO_SOURCE, false);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                //SRC Caps

                if (PDCfgHelper.m_iDualRolePower == 0)
                    PDCfgHelper.Src_PDO[0].DualRolePowerbitSet = false; //check capability to respond source cap status
                else
                    PDCfgHelper.Src_PDO[0].DualRolePowerbitSet = true; //check capability to respond source cap status
                PDCfgHelper.Src_PDO[0].USBSuspendedbitSet = false;
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetSourceCapabilities(PDCfgHelper.Src_PDO, 5.0, 0.1, 5.0, 2.00, 5, 3); //Source with single PDO (5V, 500mA)
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                //Request
                /* Fixed Variable Supply (non-Battery) */
                RequestMessage rdo = new RequestMessage(false);//False is because its not SOP Prime
                // The trailing comment reads the first two arguments as the operating and maximum
                // current. The value 10 is taken as 1 A, so the unit is 100 mA.
                rdo.AddFixedVariableRequestDataObj(10, 10, 1, false, true, false, false, false, false); //READ: MaxOperating Current: 1A, USB COmm Capable

                fwMsgObj = new FwMsgCfg();
                // The static Request is sent in response to the device's capabilities. The call
                // replaces the buffer contents of the previous step.
                PDCfgHelper.m_objPDCtrl.RequestPacketSetting(USbRegCode.PD_RDO, Request_Cfg_Type.STATIC_REQUEST_CAPABILITY, rdo, 3, true);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.HighZ);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.RxExpTimer = 1000;
                fwMsgObj.TxTimer = 1000;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                // The closing swap to sink uses the longer 1000 timers, because the device has to
                // switch roles and answer.
                PDCfgHelper.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.SWAP_TO_SINK, true, true);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 1000;
                fwMsgObj.RxExpTimer = 1000;
                fwMsgList.msgList.Add(fwMsgObj);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return fwMsgList.msgList;
        }

        /// <summary>
        /// This is the sink-side counterpart of BU 7. The tester starts as pull-down and asks for
        /// PR_Swap and VCONN swaps so the device ends as sink. It closes with an assertion
        /// timestamp.
        /// </summary>
        public BindingList<FwMsgCfg> COMMON_PROC_BU_8_Bring_up_Provider_Consumer_as_Sink_UUT()
        {
            FwMsgGrp fwMsgList = new FwMsgGrp();
            PDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            try
            {
                FwMsgCfg fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Dline_PLcontrolauto_Cgate_autocontrol_typecCClog_Src_enabled);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Pulldown_auto_common);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                //PR-Swap to start VPD monitoring 
                fwMsgObj = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                PDCfgHelper.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.SWAP_TO_SOURCE, false);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                // VCONN swapping is started continuously here and stopped by VCONN_STOP_SWAPPING
                // further down. Removing only one of the two would leave the tester looping.
                PDCfgHelper.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_continuously, false);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                //SRC Caps
                if (PDCfgHelper.m_iDualRolePower == 0)
                    PDCfgHelper.Src_PDO[0].DualRolePowerbitSet = false; //check capability to respond source cap status
                else
                {
                    PDCfgHelper.Src_PDO[0].DualRolePowerbitSet = true; //check capability to respond source cap status
                }
                // The USB-comm and unchunked flags on the tester PDO follow the fields expected
                // from the device. A value of 1 sets each flag, and anything else leaves it
                // cleared.
                PDCfgHelper.Src_PDO[0].USBCommCapbitCleared = false;
                if (ValHelper.TstrBU_ValidationFields.bUsbCommCapable == 1)
                {
                    PDCfgHelper.Src_PDO[0].USBCommCapbitCleared = true;
                }
                PDCfgHelper.Src_PDO[0].Isunchunked = false;
                if (ValHelper.TstrBU_ValidationFields.bIsUnChunked == 1)
                {
                    PDCfgHelper.Src_PDO[0].Isunchunked = true;
                }
                PDCfgHelper.Src_PDO[0].USBSuspendedbitSet = false;
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetSourceCapabilities(PDCfgHelper.Src_PDO, 5.0, 0.1, 5.0, 2.00, 5, 3); //Source with single PDO (5V, 500mA)
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                //Request
                if (ModuleHelper.Enable_Ra)
                    PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.cABLE_CONN_SENSE_CABLE_7600);
                else
                    PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.cABLE_CONN_SENSE_CABLE_dualrdless);
                fwMsgObj = new FwMsgCfg();
                // This uses the shared ReqMsg rather than a fixed RDO, so its contents depend on
                // earlier configuration.
                PDCfgHelper.m_objPDCtrl.RequestPacketSetting(USbRegCode.PD_RDO, Request_Cfg_Type.STATIC_REQUEST_CAPABILITY, PDCfgHelper.ReqMsg, 3, true);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.HighZ);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.RxExpTimer = 1000;
                fwMsgObj.TxTimer = 1000;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.SWAP_TO_SINK, false, true);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 1000;
                fwMsgObj.RxExpTimer = 1000;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                // These entries set no timers, so the defaults of FwMsgCfg apply.
                PDCfgHelper.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_STOP_SWAPPING, false, true);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_RESEND_ONCE, false);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgList.msgList.Add(fwMsgObj);


                fwMsgObj = new FwMsgCfg();
                // The assertion timestamp entry closes the sequence and waits 1000 for the
                // capture.
                PDCfgHelper.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                fwMsgObj.TxTimer = 1000;
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgList.msgList.Add(fwMsgObj);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }


            return fwMsgList.msgList;
        }

        /// <summary>
        /// Builds the same sequence as BU 7. Any PPS difference comes from configuration outside
        /// this method, not from the steps.
        /// </summary>
        public BindingList<FwMsgCfg> COMMON_PROC_BU_9_Bring_up_Consumer_Provider_as_Source_UUT_PPS()
        {
            FwMsgGrp fwMsgList = new FwMsgGrp();
            PDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            try
            {

                FwMsgCfg fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Dline_PLcontrolauto_Cgate_autocontrol_typecCClog_Src_enabled);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Pullup_auto_common);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.SWAP_TO_SOURCE, false);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
                //SRC Caps

                if (PDCfgHelper.m_iDualRolePower == 0)
                    PDCfgHelper.Src_PDO[0].DualRolePowerbitSet = false; //check capability to respond source cap status
                else
                    PDCfgHelper.Src_PDO[0].DualRolePowerbitSet = true; //check capability to respond source cap status
                PDCfgHelper.Src_PDO[0].USBSuspendedbitSet = false;
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetSourceCapabilities(PDCfgHelper.Src_PDO, 5.0, 0.1, 5.0, 2.00, 5, 3); //Source with single PDO (5V, 500mA)
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                //Request
                /* Fixed Variable Supply (non-Battery) */
                RequestMessage rdo = new RequestMessage(false);//False is because its not SOP Prime
                rdo.AddFixedVariableRequestDataObj(10, 10, 1, false, true, false, false, false, false); //READ: MaxOperating Current: 1A, USB COmm Capable

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.RequestPacketSetting(USbRegCode.PD_RDO, Request_Cfg_Type.STATIC_REQUEST_CAPABILITY, rdo, 3, true);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.HighZ);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.RxExpTimer = 1000;
                fwMsgObj.TxTimer = 1000;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.SWAP_TO_SINK, true, true);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 1000;
                fwMsgObj.RxExpTimer = 1000;
                fwMsgList.msgList.Add(fwMsgObj);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return fwMsgList.msgList;
        }

        /// <summary>
        /// Adds only the controller setup step, so the VPD bring-up relies on later sequences for
        /// its traffic.
        /// </summary>
        public BindingList<FwMsgCfg> COMMON_PROC_BU_10_Bring_up_VPD()
        {
            FwMsgGrp fwMsgList = new FwMsgGrp();
            PDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            try
            {
                FwMsgCfg fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Dline_PLcontrolauto_Cgate_autocontrol_typecCClog_Src_enabled);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return fwMsgList.msgList;
        }

        /// <summary>
        /// The tester stays pull-down and sends a Request, then High-Z, a single VCONN swap, and a
        /// BIST idle-noise entry. These entries back the validation in Validate_BU_11.
        /// </summary>
        public BindingList<FwMsgCfg> COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test()
        {
            FwMsgGrp fwMsgList = new FwMsgGrp();
            PDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            try
            {
                FwMsgCfg fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Dline_PLcontrolauto_Cgate_autocontrol_typecCClog_Src_enabled);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Pulldown_auto_common);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.RequestPacketSetting(USbRegCode.PD_RDO, Request_Cfg_Type.STATIC_REQUEST_CAPABILITY, PDCfgHelper.ReqMsg, 3, true);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.HighZ);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.RxExpTimer = 1000;
                fwMsgObj.TxTimer = 1000;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_RESEND_ONCE, false);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.RxExpTimer = 5;
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                // The BIST entry uses the flagged constructor form, with the first argument true,
                // unlike the swap entries above.
                fwMsgObj = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                PDCfgHelper.m_objPDCtrl.Send_BISTTestData_IdleNoise_CCline(1, SOP_TYPE.SOP, 0, false);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.RxExpTimer = 5;
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return fwMsgList.msgList;
        }

        /// <summary>
        /// Builds the same sequence as BU 8. The PPS aspect is checked only during validation, by
        /// Validate_BU_12.
        /// </summary>
        public BindingList<FwMsgCfg> COMMON_PROC_BU_12_Bring_up_Provider_Consumer_as_Sink_UUT_PPS()
        {
            FwMsgGrp fwMsgList = new FwMsgGrp();
            PDCfgHelper.m_objPDCtrl.IsTesterCommEn = false;
            try
            {
                FwMsgCfg fwMsgObj = new FwMsgCfg();

                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Dline_PLcontrolauto_Cgate_autocontrol_typecCClog_Src_enabled);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Pulldown_auto_common);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                //PR-Swap to start VPD monitoring 
                fwMsgObj = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                PDCfgHelper.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.SWAP_TO_SOURCE, false);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                PDCfgHelper.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_continuously, false);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                //SRC Caps

                if (PDCfgHelper.m_iDualRolePower == 0)
                    PDCfgHelper.Src_PDO[0].DualRolePowerbitSet = false; //check capability to respond source cap status
                else
                    PDCfgHelper.Src_PDO[0].DualRolePowerbitSet = true; //check capability to respond source cap status
                PDCfgHelper.Src_PDO[0].USBSuspendedbitSet = false;
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetSourceCapabilities(PDCfgHelper.Src_PDO, 5.0, 0.1, 5.0, 2.00, 5, 3); //Source with single PDO (5V, 500mA)
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);

                //Request
                if (ModuleHelper.Enable_Ra)
                    PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.cABLE_CONN_SENSE_CABLE_7600);
                else
                    PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.cABLE_CONN_SENSE_CABLE_dualrdless);
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.RequestPacketSetting(USbRegCode.PD_RDO, Request_Cfg_Type.STATIC_REQUEST_CAPABILITY, PDCfgHelper.ReqMsg, 3, true);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 5;
                fwMsgList.msgList.Add(fwMsgObj);
                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.HighZ);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.RxExpTimer = 1000;
                fwMsgObj.TxTimer = 1000;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.SWAP_TO_SINK, false, true);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgObj.TxTimer = 1000;
                fwMsgObj.RxExpTimer = 1000;
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_STOP_SWAPPING, false, true);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_RESEND_ONCE, false);
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgList.msgList.Add(fwMsgObj);

                fwMsgObj = new FwMsgCfg();
                PDCfgHelper.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                fwMsgObj.TxTimer = 1000;
                fwMsgObj.MsgHdrPld.AddRange(PDCfgHelper.m_objPDCtrl.m_databuffer_PDC);
                fwMsgList.msgList.Add(fwMsgObj);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return fwMsgList.msgList;
        }

        #region Validate Bring Up Procedures
        /// <summary>
        /// Returns false in every case. Results are only added to testObj, one group per matching
        /// mode that is not excluded by its test condition.
        /// </summary>
        public bool Validate_BU_11(PDTestResult testObj)
        {

            bool retVal = false;
            PDTestResult testResStep1 = null;
            PDTestResult testResStep2 = null;
            PDTestResult testResStep3 = null;
            PDTestResult testResStep4 = null;
            PDTestResult testResStep5 = null;
            PDTestResult testResStep6 = null;

            try
            {
                testObj.TestName = Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test;

                //Getting All The AMS
                List<AtomicMessageSequence> amsList = PDCfgHelper.StrmServ.GetAMSList_PortA;

                // modeList holds a snapshot of the dictionary, so the index i matches the position
                // used by the chunking helper.
                List<KeyValuePair<int, PDModeDetails>> modeList = ValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int stAMSInd = 0;
                int spAMSInd = 0;
                PD_Spec_Revision pdRev = PD_Spec_Revision.Rev3_0;
                List<PDMessage> msgList = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                //Looping the supported modes
                for (int i = 0; i < modeList.Count; i++)
                {
                    //Validating for current modes Bringup procedure
                    if (modeList[i].Value.BuProc != BringUpProcedure.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test || ValHelper.ExecuteOnTestCondition(modeList[i].Value.TestCondition))
                        continue;

                    testResStep1 = new PDTestResult("PUT applies Rp within tDRP", Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + "#1");
                    testResStep2 = new PDTestResult("Vbus validation", Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + "#2");
                    testResStep3 = new PDTestResult("First source capability timer", Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + "#3");
                    testResStep4 = new PDTestResult("DUT responded with accept message", Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + "#4");
                    testResStep5 = new PDTestResult("tSrcTransReq timer check", Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + "#5");
                    testResStep6 = new PDTestResult("PUT's Vconn swap response", Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + "#6");

                    //Getting Start Index and Stop Index for the supported modes
                    stAMSInd = modeList[i].Value.FirstAMSInd_CurrentMode;
                    // The stop index is the AMS just before this mode's first PDC AMS. A result of
                    // -1 means no PDC was found, and the global stop index is used instead.
                    spAMSInd = modeList[i].Value.After_PDC_FirstAMSInd_CurrentMode - 1;

                    if (spAMSInd < 0)
                    {
                        //When no PDC found, Updating with Global AMS Stop Index
                        spAMSInd = modeList[i].Value.GlobalAMSSpInd_CurrentMode;

                    }
                    spAMSInd = BUHelper.UpdateStopAMSIndex(stAMSInd, spAMSInd);
                    pdRev = modeList[i].Value.rev;
                    string chunkingStr = "";
                    chunkingStr = BUHelper.GetChunkingDetails(modeList, i, chunkingStr, true);
                    PDTestResult newtestRes = new PDTestResult(Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + " - " + pdRev.DeclaredName() + " " + chunkingStr);
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP, false, false, false);
                    // The first lookup asks for a complete AMS. When that fails, the fallback
                    // below retries without that condition.
                    AtomicMessageSequence amsCurrent = ValHelper.GetDesiredAMS(param, false, 0, AMSStatus.Complete, true);

                    bool bValComplete = false;

                    //Checking whether is valid bring Up procedure or not
                    if (amsCurrent != null)
                    {
                        Validate_BU_11_TestSteps(out testResStep1, out testResStep2, out testResStep3, out testResStep4, out testResStep5, out testResStep6, ref stAMSInd, spAMSInd, pdRev, msgList, newtestRes, ref param, ref amsCurrent, ref bValComplete, modeList[i].Value.valFields);
                    }//Looping the AMS till find Valid the BU procedure
                    else
                    {

                        GetDesiredAMS_Param paramTemp = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP, false, false, false);
                        // The lookup uses param, not paramTemp, so paramTemp has no effect here.
                        // The loop ends only when Validate_BU_11_TestSteps moves amsCurrentTemp to
                        // null or marks the work complete.
                        AtomicMessageSequence amsCurrentTemp = ValHelper.GetDesiredAMS(param, false);
                        while (amsCurrentTemp != null && !bValComplete)
                        {
                            Validate_BU_11_TestSteps(out testResStep1, out testResStep2, out testResStep3, out testResStep4, out testResStep5, out testResStep6, ref  stAMSInd, spAMSInd, pdRev, msgList, newtestRes, ref param, ref amsCurrentTemp, ref bValComplete, modeList[i].Value.valFields);

                        }
                    }

                    // Step results that no check has touched are set to INCOMPLETE before they
                    // are added.
                    AddTstResToMainRes_BU11(testObj, testResStep1, testResStep2, testResStep3, testResStep4, testResStep5, testResStep6, newtestRes);


                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Checks steps 1 to 6 on one bring-up AMS. It then advances amsCurrent and iStAMS to the
        /// next AMS, so the caller's loop can end.
        /// </summary>
        private void Validate_BU_11_TestSteps(out PDTestResult testResStep1, out PDTestResult testResStep2, out PDTestResult testResStep3, out PDTestResult testResStep4, out PDTestResult testResStep5, out PDTestResult testResStep6, ref int iStAMS, int iSpAMS, PD_Spec_Revision rev, List<PDMessage> msgList, PDTestResult res, ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent, ref bool bIsValComplete, TesterFields_Validation fieldval)
        {
            testResStep1 = new PDTestResult("PUT applies Rp within tDRP", Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + "#1");
            testResStep2 = new PDTestResult("Vbus validation", Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + "#2");
            testResStep3 = new PDTestResult("First source capability timer", Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + "#3");
            testResStep4 = new PDTestResult("DUT responded with accept message", Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + "#4");
            testResStep5 = new PDTestResult("tSrcTransReq timer check", Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + "#5");
            testResStep6 = new PDTestResult("PUT's Vconn swap response", Bring_Up_Procedures.COMMON_PROC_BU_11_Bring_up_Source_UUT_for_Captive_Cable_Test + "#6");

            //Checking whether is valid bring Up procedure or not
            if (amsCurrent != null)
            {
                int iBuAmsIndex = amsCurrent.AmsIndex;
                // Index 0 of the capture list is never used as a message, because the checks
                // require the index to be greater than 0.
                int index = amsCurrent.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                PDMessage msgSourceCapDUT = null;
                if (index > 0 && index < msgList.Count)
                    msgSourceCapDUT = msgList[index];
                if (msgSourceCapDUT != null)
                {
                    // Step 1 looks for the last SNK_Unattached state before the device's
                    // Source_Capabilities, taken as the moment the tester asserted Rd.
                    PDMessage MsgUnattSink = msgList.FindLast(x => x.fsmState_Present == MsgTypeSec.SNK_Unattached && x.ActualGlobalIndex < msgSourceCapDUT.ActualGlobalIndex);
                    if (MsgUnattSink != null)
                    {
                        testResStep1.UpdateTestResult(TestResult.PASS);
                        testResStep1.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, MsgUnattSink.ActualGlobalIndex));

                        Step2Validation(testResStep2, msgList, msgSourceCapDUT, MsgUnattSink);

                    }
                    else
                    {
                        testResStep1.UpdateTestResult(TestResult.INCOMPLETE);
                        testResStep1.UpdateTestDesc("Tester didn't assert Rd");

                    }

                    //Validating first source capability timing
                    double srcCapTdiff = SrcCapVbusUpTimeDiff_11(testResStep3, msgSourceCapDUT);

                    //Validating tester request
                    bIsValComplete = CheckRequestPkt_11(rev, msgList, res, amsCurrent, bIsValComplete, fieldval);

                    //Validating accept/wait response
                    PDMessage msgAcceptDUT = CheckAcceptPacket_11(testResStep4, msgList, amsCurrent, iSpAMS);

                    //Validating PS_RDY within tSrcTransReq
                    CheckPS_RdyPacket(testResStep5, msgList, amsCurrent, ref bIsValComplete, ref srcCapTdiff, msgAcceptDUT);
                }
                else
                {
                    testResStep3.UpdateTestResult(TestResult.FAIL);
                    testResStep3.UpdateTestDesc("DUT failed to initiate source capability packet");
                }

                //Validating Vconn swap and tester BIST message
                Step6Validation(testResStep6, iStAMS, iSpAMS, out param, out amsCurrent);
                TstrBIST_11(testResStep6, iStAMS, iSpAMS, out param, out amsCurrent);

                // New Param to get AMS for Next Chunk
                if (amsCurrent != null)
                    iStAMS = amsCurrent.AmsIndex + 1;
                else
                    iStAMS = iBuAmsIndex + 1;
                param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.NONE, SOP_TYPE.SOP);
                amsCurrent = ValHelper.GetDesiredAMS(param, false);
            }
            else
            {
                testResStep3.UpdateTestResult(TestResult.INCOMPLETE);
                testResStep3.UpdateTestDesc("BU AMS is missing");
            }
        }

        /// <summary>
        /// Searches backward from the Source_Capabilities time on channel 3 for the VBUS rise. The
        /// search window is tSafe0V_Max, or 3 for EPR test cases. The limit is tFirstSourceCap_Max
        /// × 1000, with the difference flagged as being in seconds. For example, a rise at 1.200 s
        /// and capabilities at 1.350 s gives 0.150 s.
        /// </summary>
        private double SrcCapVbusUpTimeDiff_11(PDTestResult testResStep3, PDMessage msgSourceCapDUT)
        {
            testResStep3.MapPacketDetails(msgSourceCapDUT);
            double tDiff = PDSpecLimits.tSafe0V_Max;
            if (ModuleHelper.CheckEPRTestCaseEnumRange(Bring_Up_Procedures.SelectedTestCase))
                tDiff = 3; //t_VCONN_Sustain_Min
            long tickIndex = ValHelper.GetClockTickForValue_InReverse(3, msgSourceCapDUT.dStartTime, 1, tDiff);
            double valTime = ValHelper.GetTimeForTicks(tickIndex);
            double srcCapTdiff = msgSourceCapDUT.dStartTime - valTime;
            testResStep3.UpdateTestDesc("Vbus up time: " + valTime.ToString("#0.###") + "s and Sourcecap time: " + msgSourceCapDUT.dStartTime.ToString("#0.###") + "s");
            ValHelper.ValidateTimeDiff(testResStep3, 0, PDSpecLimits.tFirstSourceCap_Max * 1000, srcCapTdiff, true);
            return srcCapTdiff;
        }      

        /// <summary>
        /// Step 6 passes only when both Accept and PS_RDY have obtained indexes greater than 0.
        /// </summary>
        private void Step6Validation(PDTestResult testResStep6, int iStAMS, int iSpAMS, out GetDesiredAMS_Param param, out AtomicMessageSequence amsCurrent)
        {
            //Get Desired Request AMS
            param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.SRC_VCONN_SWAP, SOP_TYPE.SOP);
            amsCurrent = ValHelper.GetDesiredAMS(param, true);

            if (amsCurrent != null)
            {
                int Index, Index2;

                // Index2 is passed as an out argument and then overwritten by the second call.
                // Only the returned values are compared.
                Index = amsCurrent.ExpAMS.GetObtIndex(MsgType.Accept, out Index2, false, false);
                Index2 = amsCurrent.ExpAMS.GetObtIndex(MsgType.PS_RDY, out Index2, false, false);

                if (Index > 0 && Index2 > 0)
                {
                    testResStep6.UpdateTestResult(TestResult.PASS);
                    testResStep6.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, Index));
                }
                else
                {
                    testResStep6.UpdateTestResult(TestResult.FAIL);
                    testResStep6.UpdateTestDesc(string.Format("PUT didn't respond with desired message for Vconn swap"));
                }
            }
            else
            {
                testResStep6.UpdateTestResult(TestResult.INCOMPLETE);
                testResStep6.UpdateTestDesc("Couldn't capture tester Vconn swap message");
            }
        }

        private void TstrBIST_11(PDTestResult testResStep6, int iStAMS, int iSpAMS, out GetDesiredAMS_Param param, out AtomicMessageSequence amsCurrent)
        {
            //Check Bist message
            param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.TEST_BIST_CARRIER_MODE_2, SOP_TYPE.SOP);
            amsCurrent = ValHelper.GetDesiredAMS(param, true);

            if (amsCurrent != null)
            {
                testResStep6.UpdateTestResult(TestResult.PASS);
                testResStep6.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, amsCurrent.GlobalStIndex));

            }
            else
            {
                testResStep6.UpdateTestResult(TestResult.INCOMPLETE);
                testResStep6.UpdateTestDesc("Couldn't capture tester BIST message");
            }
        }

        /// <summary>
        /// Uses AMS element 3 as the PS_RDY. Validation counts as complete only when the
        /// tSrcTransReq check leaves the step at PASS. Nothing is written when there is no Accept.
        /// </summary>
        private void CheckPS_RdyPacket(PDTestResult testResStep6, List<PDMessage> msgList, AtomicMessageSequence amsCurrent, ref bool bIsValComplete, ref double dObtTimeDiff, PDMessage msgAcceptDUT)
        {
            if (msgAcceptDUT != null)
            {
                int index3 = amsCurrent.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                PDMessage msgPS_RDY = null;
                if (index3 > 0 && index3 < msgList.Count)
                    msgPS_RDY = msgList[index3];

                if (msgPS_RDY != null && msgPS_RDY.msgType == MsgType.PS_RDY)
                {
                    ValHelper.ValidatetSrcTransReqTimer(testResStep6, msgList, msgAcceptDUT, msgPS_RDY);
                    if (testResStep6.TestResult == TestResult.PASS)
                        bIsValComplete = true;
                }
                else
                {
                    testResStep6.UpdateTestResult(TestResult.FAIL);
                    testResStep6.UpdateTestDesc("DUT failed to initiate PS_RDY packet");
                }
            }
        }

        /// <summary>
        /// Element 1 is the tester's Request. A missing Request marks validation complete so that
        /// the outer loop stops. Field mismatches set the result to INCOMPLETE, not FAIL.
        /// </summary>
        private bool CheckRequestPkt_11(PD_Spec_Revision rev, List<PDMessage> msgList, PDTestResult res, AtomicMessageSequence amsCurrent, bool bIsValComplete, TesterFields_Validation fieldval)
        {
            int index1 = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
            PDMessage msgRequstUUT = null;
            if (index1 > 0 && index1 < msgList.Count)
                msgRequstUUT = msgList[index1];

            if (msgRequstUUT != null && msgRequstUUT.msgType == MsgType.Request)
            {
                bIsValComplete = ValHelper.CheckSpecRevision(rev, res, bIsValComplete, msgRequstUUT);
                if (msgRequstUUT.PdoList.Count > 0)
                {
                    var cap = msgRequstUUT.PdoList[0].GetPDOElement(PDOEnum.BitUSBCommCap);

                    if (cap.ParamValue != fieldval.bUsbCommCapable)
                    {
                        res.UpdateTestResult(TestResult.INCOMPLETE);
                        res.UpdateTestDesc(String.Format("Mismatch in USB_Communications_Capable Expected: {0} and obtained: {1}", fieldval.bUsbCommCapable, cap.ParamValue));
                    }
                    // The unchunked bit is compared only for Rev3_1, because earlier revisions do
                    // not carry it.
                    if (rev == PD_Spec_Revision.Rev3_1)
                    {
                        var unchunk = msgRequstUUT.PdoList[0].GetPDOElement(PDOEnum.BitUnchunkedMsgSupp);

                        if (unchunk.ParamValue != fieldval.bIsUnChunked)
                        {
                            res.UpdateTestResult(TestResult.INCOMPLETE);
                            res.UpdateTestDesc(String.Format("Mismatch in Unchunked_Extended_Msg_Support Expected: {0} and obtained: {1}", fieldval.bIsUnChunked, unchunk.ParamValue));
                        }

                    }
                }
                else
                {
                    res.UpdateTestResult(TestResult.INCOMPLETE);
                    res.UpdateTestDesc("Tester's request packet payload is missing");

                }
            }
            else
            {
                res.UpdateTestResult(TestResult.INCOMPLETE);
                res.UpdateTestDesc("Tester failed to initiate request");
                bIsValComplete = true;
            }

            return bIsValComplete;
        }

        /// <summary>
        /// Element 2 is the device's reply. A Wait is followed through the retries. If the retries
        /// do not end in Accept, the method returns null, so the PS_RDY check is skipped.
        /// </summary>
        private PDMessage CheckAcceptPacket_11(PDTestResult testResStep5, List<PDMessage> msgList, AtomicMessageSequence amsCurrent, int iSpAMS)
        {
            int index2 = amsCurrent.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
            PDMessage msgAcceptDUT = null;
            if (index2 > 0 && index2 < msgList.Count)
                msgAcceptDUT = msgList[index2];
            if (msgAcceptDUT != null)
            {
                if (msgAcceptDUT.msgType == MsgType.Accept)
                {
                    testResStep5.UpdateTestResult(TestResult.PASS);
                    testResStep5.MapPacketDetails(msgAcceptDUT);
                }
                else if (msgAcceptDUT.msgType == MsgType.Wait)
                {
                    testResStep5.UpdateTestResult(TestResult.PASS);
                    testResStep5.MapPacketDetails(msgAcceptDUT);

                    bool isWaitValidated = false;
                    var val = AMSName.SRC_SOURCE_CAP_REQUEST;
                    msgAcceptDUT = ValHelper.ValidateWaitMessage(msgList, amsCurrent.AmsIndex, iSpAMS, val, ref isWaitValidated, true, 1);
                    // An Accept counts only when ValidateWaitMessage leaves isWaitValidated false.
                    if (msgAcceptDUT != null && !isWaitValidated && msgAcceptDUT.msgType == MsgType.Accept)
                    {
                        testResStep5.UpdateTestResult(TestResult.PASS);
                        testResStep5.UpdateTestDesc(string.Format("DUT Responds with {0} within {1} Retry count", msgAcceptDUT.msgType.DeclaredName(), PDSpecLimits.nCtsWaitCount));
                    }
                    else
                    {
                        testResStep5.UpdateTestResult(TestResult.FAIL);
                        testResStep5.UpdateTestDesc(string.Format("DUT Responds with {0} after {1} Retry count", MsgType.Wait.DeclaredName(), PDSpecLimits.nCtsWaitCount));
                        msgAcceptDUT = null;

                    }
                }
                else
                {
                    testResStep5.UpdateTestResult(TestResult.FAIL);
                    testResStep5.MapPacketDetails(msgAcceptDUT);
                    testResStep5.UpdateTestDesc(string.Format("DUT responded with {0}", msgAcceptDUT.msgType.DeclaredName()));
                }
                // In the Wait failure path msgAcceptDUT is null at this point, so the packet
                // index is not added.
                if (msgAcceptDUT != null)
                    testResStep5.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, msgAcceptDUT.ActualGlobalIndex));
            }
            else
            {
                testResStep5.UpdateTestResult(TestResult.FAIL);
                testResStep5.UpdateTestDesc("DUT failed to initiate accept packet");
            }

            return msgAcceptDUT;
        }

        /// <summary>
        /// Uses the last GoodCRC_Out between Rd and Source_Capabilities as the CC activation point.
        /// VBUS must reach vSafe5V_Min within tCCDebounce_Max plus tVBUSON_Max after it.
        /// </summary>
        private void Step2Validation(PDTestResult testResStep2, List<PDMessage> msgList, PDMessage msgSourceCapDUT, PDMessage MsgUnattSink)
        {
            var MsgVbus = msgList.FindLast(x => x.fsmState_Present == MsgTypeSec.GoodCRC_Out && x.ActualGlobalIndex < msgSourceCapDUT.ActualGlobalIndex && x.ActualGlobalIndex > MsgUnattSink.ActualGlobalIndex); //for srcSafe5V voltage reaching timing;

            if (MsgVbus != null)
            {
                //Find timer where VBUS voltage is reached
                long idxGet = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, MsgVbus.dStartTime, 1, PDSpecLimits.vSafe5V_Min, true);
                if (idxGet > 0)
                {
                    //calculate voltage reached time 0V to 5V
                    var voltTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(idxGet);
                    //Compare with tCCDebounce_Max + tVBUSON_Max after CC activation
                    ValHelper.ValidateTimeDiff(testResStep2, 0, PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max, voltTime - MsgVbus.dStartTime, true, "", true);
                }
                else
                {
                    testResStep2.UpdateTestResult(TestResult.FAIL);
                    testResStep2.UpdateTestDesc("PUT Vbus voltage is not in vSafe 5V range");

                }
            }
            else
            {
                testResStep2.UpdateTestResult(TestResult.FAIL);
                testResStep2.UpdateTestDesc("PUT's CC line termination is not in expected range");

            }
        }

        private void AddTstResToMainRes_BU11(PDTestResult testObj, PDTestResult testResStep1, PDTestResult testResStep2, PDTestResult testResStep3, PDTestResult testResStep4, PDTestResult testResStep5, PDTestResult testResStep6, PDTestResult res)
        {
            BUHelper.UpdateTestResultToIncomplete(testResStep1, "BU AMS is missing. Please check the capture and confirm the failure");
            BUHelper.UpdateTestResultToIncomplete(testResStep2, "BU AMS is missing. Please check the capture and confirm the failure");
            BUHelper.UpdateTestResultToIncomplete(testResStep3, "BU AMS is missing. Please check the capture and confirm the failure");
            BUHelper.UpdateTestResultToIncomplete(testResStep4, "BU AMS is missing. Please check the capture and confirm the failure");
            BUHelper.UpdateTestResultToIncomplete(testResStep5, "BU AMS is missing. Please check the capture and confirm the failure");
            BUHelper.UpdateTestResultToIncomplete(testResStep6, "BU AMS is missing. Please check the capture and confirm the failure");
            //Add test Cases to Results
            res.AddTest(testResStep1);
            res.AddTest(testResStep2);
            res.AddTest(testResStep3);
            res.AddTest(testResStep4);
            res.AddTest(testResStep5);
            res.AddTest(testResStep6);

            //Add UmTest results
            testObj.AddTest(res);
        }


        /// <summary>
        /// Handles captive-cable sink bring-up. For a Type-A device with DRP applicable, mode
        /// positions 1 and 3 are skipped. Returns false in every case.
        /// </summary>
        public bool Validate_BU_6(PDTestResult testObj)
        {

            bool retVal = false;

            try
            {
                testObj.TestName = Bring_Up_Procedures.COMMON_PROC_BU_6_Bring_up_Sink_UUT_for_Captive_Cable_Test;

                //Getting All The AMS
                List<AtomicMessageSequence> amsList = PDCfgHelper.StrmServ.GetAMSList_PortA;

                List<KeyValuePair<int, PDModeDetails>> modeList = ValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int stAMSInd = 0;
                int spAMSInd = 0;
                PD_Spec_Revision pdRev = PD_Spec_Revision.Rev3_0;
                List<PDMessage> msgList = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                //Looping the supported modes
                for (int i = 0; i < modeList.Count; i++)
                {
                    //Validating for current modes Bringup procedure
                    if (modeList[i].Value.BuProc != BringUpProcedure.COMMON_PROC_BU_6_Bring_up_Sink_UUT_for_Captive_Cable_Test)
                        continue;

                    //Skipping Test for Type A UUT when applicable for DRP
                    if (ModuleHelper.DUTType_P1 == USBPDDeviceType.Type_A && Bring_Up_Procedures.IsApplicableForDRP && (i == 1 || i == 3))
                        continue;

                    PDTestResult testResStepOne = new PDTestResult("DUT applies Rd within tDRP", Bring_Up_Procedures.COMMON_PROC_BU_6_Bring_up_Sink_UUT_for_Captive_Cable_Test + "#1");
                    PDTestResult testResStepTwo = new PDTestResult("Tester shall detect captive cable sink PUT", Bring_Up_Procedures.COMMON_PROC_BU_6_Bring_up_Sink_UUT_for_Captive_Cable_Test + "#2");
                    PDTestResult testResStepthree = new PDTestResult("UUT doesn't respond with a request", Bring_Up_Procedures.COMMON_PROC_BU_6_Bring_up_Sink_UUT_for_Captive_Cable_Test + "#3");
                    int startIndex = 0, stopIndex = 0;
                    // The assertion message range limits which messages the step checks look at,
                    // while the AMS indices still refer to the full list.
                    ValHelper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out startIndex, out stopIndex, msgList);

                    List<PDMessage> assMsgList = msgList.FindAll(x => x.ActualGlobalIndex >= startIndex && x.ActualGlobalIndex <= stopIndex);

                    //Getting Start Index and Stop Index for the supported modes
                    stAMSInd = modeList[i].Value.FirstAMSInd_CurrentMode;
                    spAMSInd = modeList[i].Value.After_PDC_FirstAMSInd_CurrentMode - 1;

                    if (spAMSInd < 0)
                    {
                        //When no PDC found, Updating with Global AMS Stop Index
                        spAMSInd = modeList[i].Value.GlobalAMSSpInd_CurrentMode;

                    }
                    spAMSInd = BUHelper.UpdateStopAMSIndex(stAMSInd, spAMSInd);
                    pdRev = modeList[i].Value.rev;
                    string chunkingStr = "";
                    chunkingStr = BUHelper.GetChunkingDetails(modeList, i, chunkingStr, false);
                    PDTestResult newtestRes = new PDTestResult("COMMON.PROC.BU.6 - " + pdRev.DeclaredName() + " " + chunkingStr);

                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                    AtomicMessageSequence amsCurrent = ValHelper.GetDesiredAMS(param, true, 0, AMSStatus.Complete, true);
                    bool bValComplete = false;

                    //Checking whether is valid bring Up procedure or not
                    if (amsCurrent != null)
                    {
                        Validate_BU_6_TestSteps(out testResStepOne, out testResStepTwo, out testResStepthree, ref stAMSInd, spAMSInd, pdRev, assMsgList, newtestRes, ref param, ref amsCurrent, ref bValComplete, modeList[i].Value.valFields);

                    }//Looping the AMS till find Valid the BU procedure
                    else
                    {
                        GetDesiredAMS_Param paramTemp = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                        // The lookup uses param. Each pass advances stAMSInd to the AMS that was
                        // found and fetches the next one after validation.
                        AtomicMessageSequence amsCurrentTemp = ValHelper.GetDesiredAMS(param, true);
                        while (amsCurrentTemp != null && !bValComplete)
                        {
                            stAMSInd = amsCurrentTemp.AmsIndex;
                            paramTemp = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                            Validate_BU_6_TestSteps(out testResStepOne, out testResStepTwo, out testResStepthree, ref stAMSInd, spAMSInd, pdRev, assMsgList, newtestRes, ref paramTemp, ref amsCurrentTemp, ref bValComplete, modeList[i].Value.valFields);
                            amsCurrentTemp = ValHelper.GetDesiredAMS(paramTemp, false);
                        }
                    }

                    newtestRes.AddTest(testResStepOne);
                    newtestRes.AddTest(testResStepTwo);
                    newtestRes.AddTest(testResStepthree);
                    //Add UmTest results
                    testObj.AddTest(newtestRes);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// All three steps start at PASS, and only the failure paths lower them. Step 1 needs a
        /// Received_TCPC message before the first Source_Capabilities.
        /// </summary>
        private void Validate_BU_6_TestSteps(out PDTestResult testRes1, out PDTestResult testRes2, out PDTestResult testRes3, ref int iStAMS, int iSpAMS, PD_Spec_Revision rev, List<PDMessage> msgList, PDTestResult res, ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent, ref bool bIsValComplete, TesterFields_Validation fieldval)
        {
            testRes1 = new PDTestResult("DUT applies Rd within tDRP", Bring_Up_Procedures.COMMON_PROC_BU_6_Bring_up_Sink_UUT_for_Captive_Cable_Test + "#1");
            testRes2 = new PDTestResult("Tester shall detect captive cable sink DUT", Bring_Up_Procedures.COMMON_PROC_BU_6_Bring_up_Sink_UUT_for_Captive_Cable_Test + "#2");
            testRes3 = new PDTestResult("UUT doesn't respond with a request", Bring_Up_Procedures.COMMON_PROC_BU_6_Bring_up_Sink_UUT_for_Captive_Cable_Test + "#3");
            testRes1.UpdateTestResult(TestResult.PASS);
            testRes2.UpdateTestResult(TestResult.PASS);
            testRes3.UpdateTestResult(TestResult.PASS);
            //Checking whether is valid bring Up procedure or not
            if (amsCurrent != null)
            {
                bool bInnerTest = false;
                foreach (var msg in msgList)
                {
                    // The scan stops at the Source_Capabilities index, so any Received_TCPC that
                    // comes later is ignored.
                    if (msg.ActualGlobalIndex == amsCurrent.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex)
                        break;

                    if (msg.msgType == MsgType.Received_TCPC)
                    {
                        bInnerTest = true;
                        testRes1.UpdateTestDesc(string.Format("Rd detected at packet index : {0}", msg.ActualGlobalIndex));
                    }
                }
                if (bInnerTest)
                {
                    int index = amsCurrent.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                    var PDC = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    PDMessage msgSourceCapDUT = null;
                    if (index > 0 && index < PDC.Count)
                        msgSourceCapDUT = PDC[index];
                    if (msgSourceCapDUT != null)
                    {
                        res.UpdateTestDesc(string.Format("Source cap {0}{1}", UsbPDHelper.PacketDesc, msgSourceCapDUT.ActualGlobalIndex));

                        #region Validate Source Cap fields
                        // The tester PDO must match the expected fixed-supply fields. For example,
                        // 100 and 50 are raw field values compared against the expected ones.
                        if (msgSourceCapDUT.PdoList.Count > 0)
                        {
                            BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[0], fieldval.bISDualRolePower, PDOEnum.DataRoleSwap);
                            BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[0], fieldval.bUsbCommCapable, PDOEnum.BitUSBCommCap);
                            if (rev == PD_Spec_Revision.Rev3_1)
                            {
                                BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[0], fieldval.bIsUnChunked, PDOEnum.BitUnchunkedMsgSupp);
                            }
                            BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[0], 0, PDOEnum.SupplyType);
                            BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[0], 0, PDOEnum.PeakCurrentCap);
                            BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[0], 1, PDOEnum.USB_Suspend_bit);
                            BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[0], 0, PDOEnum.HigherCapBit);
                            BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[0], 0, PDOEnum.UnconstrainedPower);
                            BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[0], 100, PDOEnum.FixedSupplyMaximumCurrent);
                            BUHelper.ValidateFields(res, msgSourceCapDUT.PdoList[0], 50, PDOEnum.FixedSupplyVoltage);
                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.INCOMPLETE);
                            res.UpdateTestDesc(string.Format("Tester's source capability PDO is missing"));
                        }
                        #endregion
                        bIsValComplete = ValHelper.CheckSpecRevision(rev, res, bIsValComplete, msgSourceCapDUT);
                        res.MapPacketDetails(msgSourceCapDUT);
                        //Validating first source cap time
                        double tDiff = PDSpecLimits.tSafe0V_Max;
                        if (ModuleHelper.CheckEPRTestCaseEnumRange(Bring_Up_Procedures.SelectedTestCase))
                            tDiff = 3; //t_VCONN_Sustain_Min
                        long tickIndex = ValHelper.GetClockTickForValue_InReverse(3, msgSourceCapDUT.dStartTime, 1, tDiff);
                        double valTime = ValHelper.GetTimeForTicks(tickIndex);
                        var srcCapTdiff = msgSourceCapDUT.dStartTime - valTime;
                        ValHelper.ValidateTimeDiff(res, 0, PDSpecLimits.tFirstSourceCap_Max * 1000, srcCapTdiff, false, "Source Capabilities");

                        //Get Desired Request AMS
                        int index1 = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage msgRequstUUT = null;
                        if (index1 > 0 && index1 < PDC.Count)
                            msgRequstUUT = PDC[index1];
                        if (msgRequstUUT != null && msgRequstUUT.msgType == MsgType.Request)
                        {
                            testRes3.MapPacketDetails(msgRequstUUT);
                            testRes3.UpdateTestResult(TestResult.PASS);
                            testRes3.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, msgRequstUUT.ActualGlobalIndex));
                        }
                        else
                        {
                            testRes3.UpdateTestResult(TestResult.FAIL);
                            testRes3.UpdateTestDesc("DUT failed to initiate request");
                            // A missing Request marks the procedure as finished, which stops the
                            // caller's retry loop.
                            bIsValComplete = true;
                        }

                        //Validating accept packet
                        int index2 = amsCurrent.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                        PDMessage msgAcceptDUT = null;
                        if (index2 > 0 && index2 < PDC.Count)
                            msgAcceptDUT = PDC[index2];
                        if (msgAcceptDUT != null && msgAcceptDUT.msgType == MsgType.Accept)
                        {
                            res.UpdateTestResult(TestResult.PASS);
                            res.MapPacketDetails(msgAcceptDUT);
                            res.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, msgAcceptDUT.ActualGlobalIndex));
                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.INCOMPLETE);
                            res.UpdateTestDesc("Tester failed to initiate accept packet");
                        }

                        //Validating PS_RDY packet
                        int index3 = amsCurrent.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                        PDMessage msgPS_RDY = null;
                        if (index3 > 0 && index3 < PDC.Count)
                            msgPS_RDY = PDC[index3];
                        if (msgPS_RDY != null && msgPS_RDY.msgType == MsgType.PS_RDY)
                        {
                            ValHelper.ValidatetSrcTransReqTimer(res, PDC, msgAcceptDUT, msgPS_RDY);
                            if (res.TestResult == TestResult.PASS)
                            {
                                bIsValComplete = true;
                                res.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, msgPS_RDY.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.INCOMPLETE);
                            res.UpdateTestDesc("Tester failed to initiate PS_RDY packet");
                        }
                    }
                    else
                    {
                        testRes3.UpdateTestResult(TestResult.INCOMPLETE);
                        testRes3.UpdateTestDesc("Tester failed to initiate source capability packet");
                    }
                    // New Param to again loop through all AMSs
                    iStAMS = amsCurrent.AmsIndex + 1;
                    param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.NONE, SOP_TYPE.SOP);
                    amsCurrent = ValHelper.GetDesiredAMS(param, false, 0, AMSStatus.Complete, true);
                }
                else
                {
                    testRes1.UpdateTestResult(TestResult.FAIL);
                    testRes2.UpdateTestResult(TestResult.FAIL);
                    testRes3.UpdateTestResult(TestResult.FAIL);
                    iStAMS = amsCurrent.AmsIndex + 1;
                    param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.NONE, SOP_TYPE.SOP);
                }
            }
            else
            {
                testRes3.UpdateTestResult(TestResult.INCOMPLETE);
                testRes3.UpdateTestDesc("BU AMS is missing");
            }

        }

        /// <summary>
        /// Uses BU 7 helper checks for the steps. isValComplete starts true, so the fallback branch
        /// below never runs.
        /// </summary>
        public bool Validate_BU_7(PDTestResult testObj, ComplianceTestEnum en)
        {

            bool retVal = false;
            try
            {
                testObj.TestName = Bring_Up_Procedures.COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT;

                //Getting All The AMS
                List<AtomicMessageSequence> amsList = PDCfgHelper.StrmServ.GetAMSList_PortA;

                List<KeyValuePair<int, PDModeDetails>> modeList = ValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int stAMSInd = 0;
                int spAMSInd = 0;
                PD_Spec_Revision pdRev = PD_Spec_Revision.Rev3_0;
                List<PDMessage> msgList = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                //Looping the supported modes
                for (int i = 0; i < modeList.Count; i++)
                {
                    //Validating for current modes Bringup procedure
                    if (modeList[i].Value.BuProc != BringUpProcedure.COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT)
                        continue;

                    PDTestResult testResStep1 = new PDTestResult("UUT should respond with request", Bring_Up_Procedures.COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT + "#1");
                    PDTestResult testResStep2 = new PDTestResult("UUT/Tester sends a PR_Swap message", Bring_Up_Procedures.COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT + "#2");
                    PDTestResult testResStep3 = new PDTestResult("UUT asserts Rp", Bring_Up_Procedures.COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT + "#3");
                    PDTestResult testResStep4 = new PDTestResult("UUT sends PS_RDY", Bring_Up_Procedures.COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT + "#4");
                    PDTestResult testResStep5 = new PDTestResult("UUT sends PS_RDY within tPSSourceOn min", Bring_Up_Procedures.COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT + "#5");
                    PDTestResult testResStep6 = new PDTestResult("UUT sends Source Capabilities after tSwapSourceStart", Bring_Up_Procedures.COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT + "#6");
                    PDTestResult testResStep7 = new PDTestResult("UUT Request response validation", Bring_Up_Procedures.COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT + "#7");
                    PDTestResult testResStep8 = new PDTestResult("UUT PS_RDY within tSrcTransReq max", Bring_Up_Procedures.COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT + "#8");
                    PDTestResult testResStep9 = new PDTestResult("Vconn Swap", Bring_Up_Procedures.COMMON_PROC_BU_7_Bring_up_Consumer_Provider_as_Source_UUT + "#9");
                    //Getting Start Index and Stop Index for the supported modes
                    stAMSInd = modeList[i].Value.FirstAMSInd_CurrentMode;
                    spAMSInd = modeList[i].Value.After_PDC_FirstAMSInd_CurrentMode - 1;

                    if (spAMSInd < 0)
                    {
                        //When no PDC found, Updating with Global AMS Stop Index
                        spAMSInd = modeList[i].Value.GlobalAMSSpInd_CurrentMode;

                    }

                    spAMSInd = BUHelper.UpdateStopAMSIndex(stAMSInd, spAMSInd);
                    pdRev = modeList[i].Value.rev;
                    string chunkingStr = "";
                    chunkingStr = BUHelper.GetChunkingDetails(modeList, i, chunkingStr, true);
                    PDTestResult newtestRes = new PDTestResult(string.Format("{0} - {1} {2}", testObj.TestName, pdRev.DeclaredName(), chunkingStr));

                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                    AtomicMessageSequence amsCurrent = ValHelper.GetDesiredAMS(param, true, 0, AMSStatus.Complete, true);
                    // Because this starts true, the check further down is never satisfied.
                    bool isValComplete = true;

                    //Checking whether is valid bring Up procedure or not
                    if (amsCurrent != null)
                    {
                        BUHelper.Validate_PDC_TstrSrc_BU7(out testResStep1, ref stAMSInd, spAMSInd, pdRev, msgList, newtestRes, ref param, ref amsCurrent, ref isValComplete, modeList[i].Value.valFields, testResStep1.TestAssertionDesc, en);
                        //Validating presense of PRSwap
                        AtomicMessageSequence amsCurrent1 = BUHelper.Validate_Tstr_PRSwap(testResStep2, testResStep3, testResStep4, testResStep5, testResStep6, testResStep7, testResStep8, ref stAMSInd, spAMSInd, msgList, ref isValComplete, pdRev);

                        //Validating Vconn swap
                        if (amsCurrent1 != null && isValComplete)
                        {
                            PowerDataRoles updatedRole;
                            // The VCONN swap is checked only when the device is not already the
                            // VCONN source after the swap. Otherwise step 9 passes.
                            ValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(amsCurrent1.GlobalStIndex, out updatedRole);

                            if (!updatedRole.IsVconnSource)
                            {
                                ValidateVconnSwap(testResStep9, msgList, stAMSInd, spAMSInd);
                            }
                            else
                            {
                                testResStep9.UpdateTestResult(TestResult.PASS);
                            }

                        }
                    }//Looping the AMS till find Valid the BU procedure
                    else
                    {
                        GetDesiredAMS_Param paramTemp = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                        AtomicMessageSequence amsCurrentTemp = ValHelper.GetDesiredAMS(param, false);
                        if (amsCurrentTemp != null && !isValComplete)
                        {
                            stAMSInd = amsCurrentTemp.AmsIndex;
                            paramTemp = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                            BUHelper.Validate_PDC_TstrSrc_BU7(out testResStep1, ref stAMSInd, spAMSInd, pdRev, msgList, newtestRes, ref paramTemp, ref amsCurrentTemp, ref isValComplete, modeList[i].Value.valFields, testResStep1.TestAssertionDesc, en);
                            amsCurrentTemp = ValHelper.GetDesiredAMS(paramTemp, false);
                            //Checking whether next channel has reach to PR Swap detect state to Perform SRS Wait SNK/SNK Ready check
                            AtomicMessageSequence amsCurrent1 = BUHelper.Validate_Tstr_PRSwap(testResStep2, testResStep3, testResStep4, testResStep5, testResStep6, testResStep7, testResStep8, ref stAMSInd, spAMSInd, msgList, ref isValComplete, PD_Spec_Revision.Rev3_0);
                            PowerDataRoles updatedRole;
                            // amsCurrent1 is not checked for null here, unlike in the primary
                            // branch, so a missing swap throws and the exception is logged.
                            ValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(amsCurrent1.GlobalStIndex, out updatedRole);

                            if (!updatedRole.IsVconnSource)
                            {
                                ValidateVconnSwap(testResStep9, msgList, stAMSInd, spAMSInd);
                            }
                            else
                            {
                                testResStep9.UpdateTestResult(TestResult.PASS);
                            }

                        }
                    }
                    // This turns into INCOMPLETE any step that no check above has touched.
                    BUHelper.UpdateTestResultToIncomplete(testResStep1, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep2, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep3, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep4, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep5, "BU AMS is missing.Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep6, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep7, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep8, "BU AMS is missing.Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep9, "BU AMS is missing. Please check the capture and confirm the failure");
                    ValHelper.addTestCases(newtestRes, testResStep1, testResStep2, testResStep3, testResStep4, testResStep5, testResStep6, testResStep7, testResStep8, testResStep9);
                    testObj.AddTest(newtestRes);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Handles the sink bring-up in steps 1 to 3, then checks the PR_Swap (steps 4 to 7) and
        /// the VCONN swap (step 8).
        /// </summary>
        public bool Validate_BU_8(PDTestResult testObj)
        {

            bool retVal = false;
            PDTestResult testResStep1 = null;
            PDTestResult testResStep2 = null;
            PDTestResult testResStep3 = null;
            PDTestResult testResStep4 = null;
            PDTestResult testResStep5 = null;
            PDTestResult testResStep6 = null;
            PDTestResult testResStep7 = null;
            PDTestResult testResStep8 = null;

            try
            {
                testObj.TestName = Bring_Up_Procedures.COMMON_PROC_BU_8_Bring_up_Provider_Consumer_as_Sink_UUT;

                //Getting All The AMS
                List<AtomicMessageSequence> amsList = PDCfgHelper.StrmServ.GetAMSList_PortA;

                List<KeyValuePair<int, PDModeDetails>> modeList = ValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int stAMSInd = 0;
                int spAMSInd = 0;
                PD_Spec_Revision pdRev = PD_Spec_Revision.Rev3_0;
                List<PDMessage> msgList = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                //Looping the supported modes
                for (int i = 0; i < modeList.Count; i++)
                {
                    //Validating for current modes Bringup procedure
                    if (modeList[i].Value.BuProc != BringUpProcedure.COMMON_PROC_BU_8_Bring_up_Provider_Consumer_as_Sink_UUT)
                        continue;

                    testResStep1 = new PDTestResult("First source capability timer", Bring_Up_Procedures.COMMON_PROC_BU_8_Bring_up_Provider_Consumer_as_Sink_UUT + "#1");
                    testResStep2 = new PDTestResult("DUT responded with accept message", Bring_Up_Procedures.COMMON_PROC_BU_8_Bring_up_Provider_Consumer_as_Sink_UUT + "#2");
                    testResStep3 = new PDTestResult("tSrcTransReq timer check", Bring_Up_Procedures.COMMON_PROC_BU_8_Bring_up_Provider_Consumer_as_Sink_UUT + "#3");
                    testResStep4 = new PDTestResult("PR Swap response check", testObj.TestName + "#4");
                    testResStep5 = new PDTestResult("UUT sends PS_RDY after driving to vSafe0V", testObj.TestName + "#5");
                    testResStep6 = new PDTestResult("tPSSourceOff timer validation", testObj.TestName + "#6");
                    testResStep7 = new PDTestResult("UUT sends Request message", testObj.TestName + "#7");
                    testResStep8 = new PDTestResult("Tester sends Vconn Swap message", testObj.TestName + "#8");
                    //Getting Start Index and Stop Index for the supported modes
                    stAMSInd = modeList[i].Value.FirstAMSInd_CurrentMode;
                    spAMSInd = modeList[i].Value.After_PDC_FirstAMSInd_CurrentMode - 1;

                    if (spAMSInd < 0)
                    {
                        //When no PDC found, Updating with Global AMS Stop Index
                        spAMSInd = modeList[i].Value.GlobalAMSSpInd_CurrentMode;

                    }

                    spAMSInd = BUHelper.UpdateStopAMSIndex(stAMSInd, spAMSInd);
                    pdRev = modeList[i].Value.rev;
                    string chunkingStr = "";
                    chunkingStr = BUHelper.GetChunkingDetails(modeList, i, chunkingStr, true);
                    PDTestResult newtestRes = new PDTestResult(testObj.TestName + " - " + pdRev.DeclaredName() + " " + chunkingStr);

                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                    AtomicMessageSequence amsCurrent = ValHelper.GetDesiredAMS(param, false, 0, AMSStatus.Complete, true);

                    bool bValComplete = false;

                    //Checking whether is valid bring Up procedure or not
                    if (amsCurrent != null)
                    {
                        Validate_BU_8_TestSteps(testObj, out testResStep1, out testResStep2, out testResStep3, out testResStep4, out testResStep5, out testResStep6, out testResStep7, out testResStep8, ref stAMSInd, spAMSInd, pdRev, msgList, newtestRes, ref param, ref amsCurrent, ref bValComplete, modeList[i].Value.valFields);
                    }//Looping the AMS till find Valid the BU procedure
                    else
                    {
                        GetDesiredAMS_Param paramTemp = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                        AtomicMessageSequence amsCurrentTemp = ValHelper.GetDesiredAMS(param, false);
                        while (amsCurrentTemp != null && !bValComplete)
                        {
                            // Validate_BU_8_TestSteps does not advance amsCurrent, so the next AMS
                            // is fetched here after each pass.
                            Validate_BU_8_TestSteps(testObj, out testResStep1, out testResStep2, out testResStep3, out testResStep4, out testResStep5, out testResStep6, out testResStep7, out testResStep8, ref stAMSInd, spAMSInd, pdRev, msgList, newtestRes, ref param, ref amsCurrentTemp, ref bValComplete, modeList[i].Value.valFields);
                            param = new GetDesiredAMS_Param(amsCurrentTemp.AmsIndex + 1, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                            amsCurrentTemp = ValHelper.GetDesiredAMS(param, false);
                        }
                    }
                    BUHelper.UpdateTestResultToIncomplete(testResStep1, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep2, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep3, "BU AMS is missing.Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep4, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep5, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep6, "BU AMS is missing.Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep7, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep8, "BU AMS is missing. Please check the capture and confirm the failure");


                    newtestRes.AddTest(testResStep1);
                    newtestRes.AddTest(testResStep2);
                    newtestRes.AddTest(testResStep3);
                    newtestRes.AddTest(testResStep4);
                    newtestRes.AddTest(testResStep5);
                    newtestRes.AddTest(testResStep6);
                    newtestRes.AddTest(testResStep7);
                    newtestRes.AddTest(testResStep8);

                    //Add UmTest results
                    testObj.AddTest(newtestRes);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        private void Validate_BU_8_TestSteps(PDTestResult testObj, out PDTestResult testRes1, out PDTestResult testRes2, out PDTestResult testRes3, out PDTestResult testRes4, out PDTestResult testRes5, out PDTestResult testRes6, out PDTestResult testRes7, out PDTestResult testRes8, ref int iStAMS, int iSpAMS, PD_Spec_Revision rev, List<PDMessage> msgList, PDTestResult res, ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent, ref bool bIsValComplete, TesterFields_Validation fieldval)
        {
            testRes1 = new PDTestResult("First source capability timer",
                Bring_Up_Procedures.COMMON_PROC_BU_8_Bring_up_Provider_Consumer_as_Sink_UUT + "#1");
            testRes2 = new PDTestResult("DUT responded with accept message", Bring_Up_Procedures.COMMON_PROC_BU_8_Bring_up_Provider_Consumer_as_Sink_UUT + "#2");
            testRes3 = new PDTestResult("tSrcTransReq timer check", Bring_Up_Procedures.COMMON_PROC_BU_8_Bring_up_Provider_Consumer_as_Sink_UUT + "#3");
            testRes4 = new PDTestResult("PR Swap response check", testObj.TestName + "#4");
            testRes5 = new PDTestResult("UUT sends PS_RDY after driving to vSafe0V", testObj.TestName + "#5");
            testRes6 = new PDTestResult("tPSSourceOff timer validation", testObj.TestName + "#6");
            testRes7 = new PDTestResult("UUT sends Request message", testObj.TestName + "#7");
            testRes8 = new PDTestResult("Tester sends Vconn Swap message", testObj.TestName + "#8");
            //Checking whether is valid bring Up procedure or not
            if (amsCurrent != null)
            {
                #region Step 1
                //Validating step 1
                int index = amsCurrent.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                PDMessage msgSourceCapDUT = null;
                if (index > 0 && index < msgList.Count)
                    msgSourceCapDUT = msgList[index];
                if (msgSourceCapDUT != null)
                {
                    testRes1.MapPacketDetails(msgSourceCapDUT);
                    double tDiff = PDSpecLimits.tSafe0V_Max;
                    long tickIndex = ValHelper.GetClockTickForValue_InReverse(3, msgSourceCapDUT.dStartTime, 1, tDiff);
                    double valTime = ValHelper.GetTimeForTicks(tickIndex);
                    var srcCapTdiff = msgSourceCapDUT.dStartTime - valTime;
                    testRes1.UpdateTestDesc("Vbus up time: " + valTime.ToString("#0.###") + "s and Sourcecap time: " + msgSourceCapDUT.dStartTime.ToString("#0.###") + "s");
                    ValHelper.ValidateTimeDiff(testRes1, 0, PDSpecLimits.tFirstSourceCap_Max * 1000, srcCapTdiff, true);

                    //Get Desired Request AMS
                    int index1 = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage msgRequstUUT = null;
                    if (index1 > 0 && index1 < msgList.Count)
                        msgRequstUUT = msgList[index1];
                    if (msgRequstUUT != null && msgRequstUUT.msgType == MsgType.Request)
                    {
                        bIsValComplete = ValHelper.CheckSpecRevision(rev, res, bIsValComplete, msgRequstUUT);

                        if (msgRequstUUT.PdoList.Count > 0)
                        {
                            var cap = msgRequstUUT.PdoList[0].GetPDOElement(PDOEnum.BitUSBCommCap);

                            if (cap.ParamValue != fieldval.bUsbCommCapable)
                            {
                                res.UpdateTestResult(TestResult.INCOMPLETE);
                                res.UpdateTestDesc(String.Format("Mismatch in USB_Communications_Capable Expected: {0} and obtained: {1}", fieldval.bUsbCommCapable, cap.ParamValue));
                            }
                            if (rev == PD_Spec_Revision.Rev3_1)
                            {
                                var unchunk = msgRequstUUT.PdoList[0].GetPDOElement(PDOEnum.BitUnchunkedMsgSupp);

                                if (unchunk.ParamValue != fieldval.bIsUnChunked)
                                {
                                    res.UpdateTestResult(TestResult.INCOMPLETE);
                                    res.UpdateTestDesc(String.Format("Mismatch in Unchunked_Extended_Msg_Support Expected: {0} and obtained: {1}", fieldval.bIsUnChunked, unchunk.ParamValue));
                                }

                            }

                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.INCOMPLETE);
                            res.UpdateTestDesc("Tester's request packet payload is missing");

                        }

                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.INCOMPLETE);
                        res.UpdateTestDesc("Tester failed to initiate request");
                        bIsValComplete = true;
                    }

                    #region Validating Source Cap->Request->wait/accept message

                    // Index 2 is the position of the Accept inside the bring-up AMS.
                    int count = 2;// Accept pos in AMS
                    bool bInnerTest = false;

                    //Validating - Will Compare step 2 with all the msgs in range of AMS and // In between AMS.
                    PDMessage msgAcceptDUT = BUHelperMethods.PDC_AccValidation(testRes2, msgList, amsCurrent, count, bInnerTest);
                    #endregion

                    // Validating step 3
                    int index4 = amsCurrent.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                    bIsValComplete = BUHelper.PDC_PSRVal(testRes3, msgList, bIsValComplete, msgAcceptDUT, index4, bInnerTest);


                    bool isProceedNext = true;
                    // The VCONN swap is checked only when the PR_Swap sequence allows it.
                    // Otherwise step 8 fails.
                    ValidatePR_Swap(msgList, testRes4, testRes5, testRes6, testRes7, iStAMS, iSpAMS, ref isProceedNext);
                    if (isProceedNext)
                    {
                        ValidateVconnSwap(testRes8, msgList, iStAMS, iSpAMS);
                    }
                    else
                    {
                        testRes8.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    testRes1.UpdateTestResult(TestResult.FAIL);
                    testRes1.UpdateTestDesc("DUT failed to initiate source capability packet");
                }
                #endregion
            }
            else
            {
                testRes1.UpdateTestResult(TestResult.INCOMPLETE);
                testRes1.UpdateTestDesc("BU AMS is missing");
            }
        }

        /// <summary>
        /// Finds the first SRC_VCONN_SWAP AMS in the range, inclusive of both ends. Only a
        /// tester-sent VCONN_Swap is passed on to CP17. A device-sent one passes without further
        /// checks.
        /// </summary>
        public void ValidateVconnSwap(PDTestResult testRes8, List<PDMessage> TotalMessageList, int iStAMS, int iSpAMS)
        {
            try
            {
                COMMON_PROC_PD3_6_UUT_Sent_EPR_Mode_Enter cmnProRev2 = new COMMON_PROC_PD3_6_UUT_Sent_EPR_Mode_Enter(PDCfgHelper, ValHelper);
                var amsList = PDCfgHelper.StrmServ.GetAMSList_PortA;
                AtomicMessageSequence vconnSwapAMS = null;

                //Finding SRC_VCONN_SWAP AMS
                for (int k = iStAMS; k <= iSpAMS; k++)
                {
                    if (amsList[k].m_AMSName == AMSName.SRC_VCONN_SWAP)
                    {
                        vconnSwapAMS = amsList[k];
                        break;
                    }
                }

                if (vconnSwapAMS != null)
                {
                    if (vconnSwapAMS.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        int VCONN_SWAP_Index = vconnSwapAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        var VCONN_SWAP_PDMsg = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(VCONN_SWAP_Index);
                        if (VCONN_SWAP_PDMsg != null)
                        {
                            if (VCONN_SWAP_PDMsg.msgType == MsgType.Vconn_Swap && VCONN_SWAP_PDMsg.IsTesterMsg)
                            {
                                TotalPacketsValidated++;
                                cmnProRev2.CP17(TotalMessageList, iSpAMS, testRes8, vconnSwapAMS);
                            }
                            else
                                testRes8.UpdateTestResult(TestResult.PASS);
                        }
                    }
                    else
                        ValHelper.UpdateInComplete_Seq(testRes8, vconnSwapAMS);
                }
                else
                {
                    testRes8.UpdateTestResult(TestResult.INCOMPLETE);
                    testRes8.UpdateTestDesc("Check the vconnSwapAMS and confirm the failure");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // This runs whether or not an exception occurred, and logs the running total.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Log, string.Format("Validated: {0} {1} packets", TotalPacketsValidated,MsgType.Vconn_Swap.DeclaredName()), DebLogIdentifier.All);

            }
        }

        /// <summary>
        /// Follows Wait replies for up to 10 retries. It judges Reject, Not_Supported and Accept
        /// against the VCONN-capable setting in the VIF.
        /// </summary>
        private AtomicMessageSequence Step2and3Validation(PDTestResult testRes8, List<PDMessage> TotalMessageList, int stAMSIndex, int spAMSIndex, AtomicMessageSequence vconnSwapAMS, Status vConnSwapSupported, ref int vConnSwapRespIndex)
        {
            try
            {
                int VCONN_SWAP_Index1 = vconnSwapAMS.ExpAMS.AmsElement[1].FirstObtainedPDMsgIndex;
                var VCONN_SWAP_PDMsg1 = TotalMessageList[VCONN_SWAP_Index1];
                if (VCONN_SWAP_PDMsg1.msgType == MsgType.Wait)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        GetDesiredAMS_Param newparamVconnSwap = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.SRC_VCONN_SWAP, SOP_TYPE.SOP);
                        // The third argument selects the i-th matching AMS, so each retry looks at
                        // a later occurrence.
                        vconnSwapAMS = ValHelper.GetDesiredAMS(newparamVconnSwap, true, i, AMSStatus.Complete, true);

                        vConnSwapRespIndex = vconnSwapAMS.ExpAMS.AmsElement[1].FirstObtainedPDMsgIndex;
                        var VCONN_SWAP_PDMsg = TotalMessageList[vConnSwapRespIndex];
                        if (VCONN_SWAP_PDMsg.msgType != MsgType.Wait)
                        {
                            break;
                        }
                        if (i == 9)
                        {
                            testRes8.UpdateTestDesc(string.Format("Tester resends VCONN_Swap message for {0} times at the protocol index{1}", i + 1, VCONN_SWAP_PDMsg1.ActualGlobalIndex));
                            break;
                        }
                    }
                }
                else if ((VCONN_SWAP_PDMsg1.msgType == MsgType.Reject || VCONN_SWAP_PDMsg1.msgType == MsgType.Not_Supported))
                {
                    if (vConnSwapSupported == Status.ENABLE)
                        testRes8.UpdateTestResult(TestResult.FAIL);
                    else
                        testRes8.UpdateTestResult(TestResult.PASS);
                    testRes8.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is set to {2} at protocol index #{3}", VCONN_SWAP_PDMsg1.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Is_UUT_VCONN_Source_Capable1.DeclaredName(), vConnSwapSupported.DeclaredName(), VCONN_SWAP_PDMsg1.ActualGlobalIndex));
                }
                else if (VCONN_SWAP_PDMsg1.msgType == MsgType.Accept)
                {
                    if (vConnSwapSupported == Status.DISABLE)
                        testRes8.UpdateTestResult(TestResult.FAIL);
                    else
                        testRes8.UpdateTestResult(TestResult.PASS);
                    testRes8.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is set to {2} at protocol index #{3}", VCONN_SWAP_PDMsg1.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Is_UUT_VCONN_Source_Capable1.DeclaredName(), vConnSwapSupported.DeclaredName(), VCONN_SWAP_PDMsg1.ActualGlobalIndex));
                }
                else if (vConnSwapSupported == Status.ENABLE && VCONN_SWAP_PDMsg1.msgType == MsgType.Accept)
                {
                    testRes8.UpdateTestResult(TestResult.FAIL);
                    testRes8.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is set to {2} at protocol index #{3}", VCONN_SWAP_PDMsg1.msgType.DeclaredName(), USB_PD_Module_C2_Enums.Is_UUT_VCONN_Source_Capable1.DeclaredName(), vConnSwapSupported.DeclaredName(), VCONN_SWAP_PDMsg1.ActualGlobalIndex));
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return vconnSwapAMS;
        }

        /// <summary>
        /// Passes when PS_RDY arrives 0 to tVconnSourceOnMax_ms after the Accept ends. Times are in
        /// seconds and are multiplied by 1000. For example, 0.012 s gives 12 ms.
        /// </summary>
        private void UutPsRdyValidation(AtomicMessageSequence vConnSwapAMS, PDTestResult testRes8)
        {
            try
            {
                int index_Accept_PD, index_PS_RDY_PD;
                PDMessage msg1_Accept_PD;
                PDMessage msg2_PS_RDY_PD;
                int iTemp;
                index_Accept_PD = vConnSwapAMS.ExpAMS.GetObtIndex(MsgType.Accept, out iTemp, false, false);
                msg1_Accept_PD = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index_Accept_PD);

                index_PS_RDY_PD = vConnSwapAMS.ExpAMS.GetObtIndex(MsgType.PS_RDY, out iTemp, false, false);
                msg2_PS_RDY_PD = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index_PS_RDY_PD);
                if (msg2_PS_RDY_PD == null)
                {
                    testRes8.UpdateTestDesc(string.Format("{0}", vConnSwapAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex));
                }
                if (msg2_PS_RDY_PD != null)
                {
                    double tAfterPD = msg2_PS_RDY_PD.dStartTime - msg1_Accept_PD.dStopTime;
                    tAfterPD = tAfterPD * 1000;
                    if (tAfterPD >= 0 && tAfterPD <= PDSpecLimits.tVconnSourceOnMax_ms)
                    {
                        testRes8.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testRes8.UpdateTestResult(TestResult.FAIL);
                    }
                    testRes8.UpdateTestDesc($"UUT respond PS_RDY message within tVconnSourceOn max timer,Obt:{tAfterPD.ToString("#0.#####")}ms Exp:{PDSpecLimits.tVconnSourceOnMax_ms}ms at protocol index #{msg2_PS_RDY_PD.ActualGlobalIndex}");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Always returns testRes4. If no complete SRC_PR_SWAP AMS is found in the range, the
        /// fallback asks GetDesiredAMS and allows up to nCtsWaitCount Wait replies.
        /// </summary>
        private PDTestResult ValidatePR_Swap(List<PDMessage> pdMsgCollec, PDTestResult testRes4, PDTestResult testRes5, PDTestResult testRes6, PDTestResult testRes7, int iStAMS, int iSpAMS, ref bool isProceedNxt, bool isBU12_Execution = false)
        {
            try
            {
                List<AtomicMessageSequence> amsList = PDCfgHelper.StrmServ.GetAMSList_PortA;

                AtomicMessageSequence currentAMS = null;

                // The bound is exclusive here, unlike the scan in ValidateVconnSwap.
                for (int i = iStAMS; i < iSpAMS; i++)
                {
                    if (amsList[i].m_AMSName == AMSName.SRC_PR_SWAP)
                    {
                        currentAMS = amsList[i];
                        break;
                    }

                }
                ValidateMsgSeq valiMsgSeq = null;

                GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.SRC_PR_SWAP, SOP_TYPE.SOP);

                if (currentAMS != null)
                {
                    var index = currentAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    var TotalmsgList = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);

                    if (TotalmsgList != null)
                    {
                        if (TotalmsgList.msgType == MsgType.PR_Swap)
                        {
                            valiMsgSeq = new ValidateMsgSeq(MsgType.PR_Swap, TotalmsgList.IsTesterMsg, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SNK_Discovery);
                            int iIndex;
                            var responsePDCMsg = ValHelper.objHelper.GetPDMsgResponseFromList(pdMsgCollec, TotalmsgList.ActualGlobalIndex + 1, valiMsgSeq, out iIndex, true, true);

                            if (responsePDCMsg != null)
                            {
                                if (responsePDCMsg.msgType == MsgType.Accept)
                                {
                                    testRes4.UpdateTestResult(TestResult.PASS);
                                    testRes4.UpdateTestDesc("UUT respond Accept to PR_Swap message.");
                                    valiMsgSeq = PR_Swap_Sequence_Check(pdMsgCollec, testRes4, testRes5, testRes6, testRes7, responsePDCMsg, ref isProceedNxt, isBU12_Execution);
                                }
                                else
                                {
                                    testRes4.UpdateTestResult(TestResult.FAIL);
                                    testRes4.UpdateTestDesc(string.Format("UUT failed to respond with Accept for the PR_Swap message at the protcol index {0}.", TotalmsgList.ActualGlobalIndex));
                                    testRes5.UpdateTestResult(TestResult.FAIL);
                                    testRes6.UpdateTestResult(TestResult.FAIL);
                                    testRes7.UpdateTestResult(TestResult.FAIL);
                                    isProceedNxt = false;
                                }
                            }
                            else
                            {
                                testRes4.UpdateTestResult(TestResult.INCOMPLETE);
                                testRes4.UpdateTestDesc(string.Format("UUT failed to respond for the PR_Swap message at the protcol index {0}.", TotalmsgList.ActualGlobalIndex));
                                testRes5.UpdateTestResult(TestResult.FAIL);
                                testRes6.UpdateTestResult(TestResult.FAIL);
                                testRes7.UpdateTestResult(TestResult.FAIL);
                                isProceedNxt = false;
                            }

                        }
                        else
                        {
                            testRes4.UpdateTestResult(TestResult.INCOMPLETE);
                            testRes4.UpdateTestDesc(string.Format("Check the AMS {0} and confirm the failure", currentAMS.m_AMSName.DeclaredName()));
                            isProceedNxt = false;
                        }
                    }
                    else
                    {
                        testRes4.UpdateTestResult(TestResult.INCOMPLETE);
                        testRes4.UpdateTestDesc(string.Format("Check the {0} and confirm the failure", currentAMS.m_AMSName.DeclaredName()));
                        isProceedNxt = false;
                    }
                }
                else
                {
                    int retryCount = 0;
                    PDMessage returnPDCmsgresult = null;

                    int i = 0;
                    // The loop advances only on a Wait reply, and every other branch breaks out.
                    // The same AMS is fetched again on each pass.
                    while (i <= PDSpecLimits.nCtsWaitCount)
                    {
                        param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.SRC_PR_SWAP, SOP_TYPE.SOP);
                        currentAMS = ValHelper.GetDesiredAMS(param, true);
                        if (currentAMS != null)
                        {
                            retryCount = currentAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            returnPDCmsgresult = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(retryCount);
                            if (returnPDCmsgresult != null)
                            {
                                if (returnPDCmsgresult.msgType == MsgType.PR_Swap)
                                {
                                    valiMsgSeq = new ValidateMsgSeq(MsgType.PR_Swap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SNK_Discovery);
                                    int iIndex;
                                    var responsePDCMsg = ValHelper.objHelper.GetPDMsgResponseFromList(pdMsgCollec, returnPDCmsgresult.ActualGlobalIndex + 1, valiMsgSeq, out iIndex, true, true);
                                    if (responsePDCMsg != null)
                                    {
                                        testRes4.UpdateTestDesc(string.Format("UUT responded with {0} at the protocol index {1}", responsePDCMsg.msgType.DeclaredName(), responsePDCMsg.ActualGlobalIndex));
                                        if (responsePDCMsg.msgType == MsgType.Accept)
                                        {
                                            testRes4.UpdateTestResult(TestResult.PASS);
                                            valiMsgSeq = PR_Swap_Sequence_Check(pdMsgCollec, testRes4, testRes5, testRes6, testRes7, responsePDCMsg, ref isProceedNxt, isBU12_Execution);
                                            break;
                                        }
                                        else if (responsePDCMsg.msgType == MsgType.Reject)
                                        {
                                            testRes4.UpdateTestResult(TestResult.PASS);
                                            isProceedNxt = false;
                                            break;
                                        }
                                        else if (responsePDCMsg.msgType == MsgType.Not_Supported)
                                        {
                                            testRes4.UpdateTestResult(TestResult.PASS);
                                            isProceedNxt = false;
                                            break;
                                        }
                                        else if (responsePDCMsg.msgType == MsgType.Wait)
                                        {
                                            i++;
                                            if (i > PDSpecLimits.nCtsWaitCount)
                                            {
                                                testRes4.UpdateTestResult(TestResult.FAIL);
                                                isProceedNxt = false;
                                                break;
                                            }
                                            else
                                            {
                                                testRes4.UpdateTestResult(TestResult.PASS);
                                            }
                                        }
                                        else
                                        {
                                            testRes4.UpdateTestResult(TestResult.FAIL);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        testRes4.UpdateTestDesc(string.Format("UUT failed to respond PR_Swap message at the protocol index {0}", returnPDCmsgresult.ActualGlobalIndex));
                                        testRes4.UpdateTestResult(TestResult.INCOMPLETE);
                                        isProceedNxt = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    testRes4.UpdateTestDesc(string.Format("Check the {0} and confirm the failure", currentAMS.m_AMSName.DeclaredName()));
                                    testRes4.UpdateTestResult(TestResult.INCOMPLETE);
                                    isProceedNxt = false;
                                    break;
                                }
                            }
                            else
                            {
                                testRes4.UpdateTestDesc("Tester initiated message is missing");
                                testRes4.UpdateTestResult(TestResult.INCOMPLETE);
                                isProceedNxt = false;
                                break;
                            }
                        }
                        else
                        {
                            testRes4.UpdateTestDesc(string.Format("Tester failed to initiate the {0} message is missing", MsgType.PR_Swap.DeclaredName()));
                            testRes4.UpdateTestResult(TestResult.INCOMPLETE);
                            isProceedNxt = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testRes4;
        }

        /// <summary>
        /// After the device accepts, finds the GoodCRC that follows and the device's PS_RDY. It
        /// then checks vSafe0V (step 5), the tPSSourceOff and tNewSrc timings (step 6) and the
        /// tester's capabilities (step 7).
        /// </summary>
        private ValidateMsgSeq PR_Swap_Sequence_Check(List<PDMessage> pdMsgCollec, PDTestResult testRes4, PDTestResult testRes5, PDTestResult testRes6, PDTestResult testRes7, PDMessage respPdMsg, ref bool isProceedNxt, bool isBU12_execution = false)
        {
            ValidateMsgSeq valiMsgSeq = new ValidateMsgSeq(MsgType.GoodCRC, !respPdMsg.IsTesterMsg, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SNK_Discovery);

            try
            {
                var sourceMsg = ValHelper.objHelper.Get_PDMessage(pdMsgCollec, valiMsgSeq, SOP_TYPE.SOP, null, respPdMsg.ActualGlobalIndex);
                if (sourceMsg != null)
                {
                    if (sourceMsg.msgType == MsgType.GoodCRC)
                    {
                        // Validating PS_RDY packet
                        valiMsgSeq = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SNK_Discovery);
                        var PS_RDY_pdMsg = ValHelper.objHelper.GetPDMsgFromList(pdMsgCollec, valiMsgSeq, sourceMsg.ActualGlobalIndex, true);

                        if (PS_RDY_pdMsg != null)
                        {
                            if (PS_RDY_pdMsg.msgType == MsgType.PS_RDY)
                            {

                                #region Vsafe0V Check
                                double dStop = sourceMsg.dStopTime;
                                double dStart = PS_RDY_pdMsg.dStartTime;
                                double dDiff = dStart - dStop;

                                double dMin = 0;
                                double dMax = 0;

                                // Finds the first point on channel 3, within 0.5 after the
                                // GoodCRC, where VBUS drops below vSafe0V_Max. The average is then
                                // taken over a 0.005 window from that point. If no point is found,
                                // the window starts at the GoodCRC stop time.
                                long tickIndex = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, dStop, 0.5, PDSpecLimits.vSafe0V_Max, false);
                                double valTime = dStop;
                                if (tickIndex != -1)
                                    valTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tickIndex);

                                double dRetVoltAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue
                                    (3, valTime, 0.005, out dMin, out dMax, true);

                                if (dMin < PDSpecLimits.vSafe0V_Max)
                                {
                                    testRes5.UpdateTestDesc("UUT respond PS_RDY message to PR_SWap after VBUS voltage to vSafe0V(0V - 0.8V)." + "The present voltage is " + dMin.ToString("#0.####") + "V");
                                    testRes5.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    testRes5.UpdateTestDesc("[FAIL] UUT respond PS_RDY message to PR_SWap,but VBUS voltage not within vSafe0V(0V - 0.8V)." + "The present voltage is " + dMin.ToString("#0.####") + "V");
                                    testRes5.UpdateTestResult(TestResult.FAIL);
                                }
                                #endregion


                                #region tPSSourceOff Check
                                // The limit is 750 ms, written in seconds to match dDiff.
                                double dPSSourceOff = 0.75;
                                if (dDiff < dPSSourceOff)
                                {
                                    testRes6.UpdateTestDesc("UUT respond PS_RDY within tPSSourceOff_Min(750ms) time." + "The present interval is " + dDiff.ToString("#0.####") + "s");
                                    testRes6.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    testRes6.UpdateTestDesc("UUT respond PS_RDY not within tPSSourceOff_Min(750ms) time." + "The present interval is " + dDiff.ToString("#0.####") + "s");
                                    testRes6.UpdateTestResult(TestResult.FAIL);
                                }

                                #endregion

                                // Validating Source capability message
                                valiMsgSeq = new ValidateMsgSeq(MsgType.PS_RDY, PS_RDY_pdMsg.IsTesterMsg, 0, SOP_TYPE.SOP, PS_RDY_pdMsg.ActualGlobalIndex, MsgTypeSec.SNK_Discovery);
                                int iIndex;
                                var responsePDMsg = ValHelper.GetPDMsgResponseFromList(pdMsgCollec, valiMsgSeq.iPktIndex + 1, valiMsgSeq, out iIndex, true, true, false);
                                if (responsePDMsg != null)
                                {
                                    #region tNewSrc Check
                                    int iRetryTemp = -1;
                                    bool bIsLastRetry = false;
                                    // The tester's PS_RDY GoodCRC starts the tNewSrc window. VBUS
                                    // must stay within vSafe5V while the tester's next message
                                    // goes out, and the gap must be under 275 ms.
                                    sourceMsg = PDStateMachine.VerifyGoodCRCresponse(pdMsgCollec, MsgType.PS_RDY, PS_RDY_pdMsg.ActualGlobalIndex, PS_RDY_pdMsg.IsTesterMsg, out iRetryTemp, out bIsLastRetry, false);
                                    if (sourceMsg != null)
                                    {
                                        dStop = sourceMsg.dStopTime;
                                        dStart = responsePDMsg.dStartTime;
                                        dDiff = dStart - dStop;

                                        dRetVoltAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue
                                                        (3, dStop, dDiff, out dMin, out dMax, true);

                                        if (dMax >= PDSpecLimits.vSafe5V_Min && dMax <= PDSpecLimits.vSafe5V_Max)
                                        {
                                            // Distance between tester sends PS_RDY to the Source Cap < tNewSrc_Max
                                            if (dDiff < PDSpecLimits.tNewSrc_Max)
                                            {
                                                testRes6.UpdateTestDesc("Tester respond PS_RDY message to UUT message within tNewSrc_Max(275ms).The interval is " + dDiff.ToString("#0.####") + "s");
                                                testRes6.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                testRes6.UpdateTestDesc("Tester respond PS_RDY message to UUT message,but not within tNewSrc_Max(275ms).The interval is " + dDiff.ToString("#0.####") + "s");
                                                testRes6.UpdateTestResult(TestResult.FAIL);
                                            }
                                        }
                                        else
                                        {
                                            testRes6.UpdateTestDesc("Tester respond PS_RDY message to UUT message,but VBUS voltage not within vSafe5V(4.75V - 5.5V)." + "The present voltage is " + dMax.ToString("#0.####") + "V");
                                            testRes6.UpdateTestResult(TestResult.FAIL);
                                        }
                                    }
                                    else
                                    {

                                        testRes6.UpdateTestDesc("Tester initiated message is missing");
                                        testRes6.UpdateTestResult(TestResult.INCOMPLETE);
                                    }

                                    #endregion

                                    ValidateTesterSourceCapMessage(pdMsgCollec, testRes7, responsePDMsg, ref isProceedNxt, isBU12_execution);
                                }
                                else
                                {
                                    testRes6.UpdateTestDesc("Tester initiated message is missing");
                                    testRes6.UpdateTestResult(TestResult.INCOMPLETE);
                                }
                            }
                            else
                            {
                                testRes4.UpdateTestDesc(string.Format("UUT not sent {0} message after received {1}.", MsgType.PS_RDY.DeclaredName(), MsgType.Accept.DeclaredName()));
                                testRes4.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            testRes4.UpdateTestDesc(string.Format("UUT not sent {0} message after received {1}.", MsgType.PS_RDY.DeclaredName(), MsgType.Accept.DeclaredName()));
                            testRes4.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        testRes4.UpdateTestDesc(string.Format("Tester packet is missing for the {0}", respPdMsg.ActualGlobalIndex));
                        testRes4.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                }
                else
                {
                    testRes4.UpdateTestDesc(string.Format("Tester packet is missing for the {0}", respPdMsg.ActualGlobalIndex));
                    testRes4.UpdateTestResult(TestResult.INCOMPLETE);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return valiMsgSeq;
        }

        /// <summary>
        /// The tester's Source_Capabilities must be followed by a Request from the device. For BU
        /// 12, a Request that is not PPS moves on to ValidatePPSRequest.
        /// </summary>
        private void ValidateTesterSourceCapMessage(List<PDMessage> pdMsgCollec, PDTestResult objTestResult, PDMessage tstrPsRdyPdMsg, ref bool isProceedNxt, bool isBU12_execution = false)
        {
            try
            {
                ValidateMsgSeq valiMsgSeq = new ValidateMsgSeq(MsgType.Src_Cap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SNK_Discovery);
                var srcCapPdMsg = ValHelper.objHelper.Get_PDMessage(pdMsgCollec, valiMsgSeq, SOP_TYPE.SOP, null, tstrPsRdyPdMsg.ActualGlobalIndex);
                if (srcCapPdMsg != null)
                {
                    if (srcCapPdMsg.msgType == MsgType.Src_Cap && (srcCapPdMsg.IsTesterMsg == true))
                    {
                        // Getting the UUT request message

                        valiMsgSeq = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SNK_Discovery);
                        var requestPDMsg = ValHelper.objHelper.Get_PDMessage(pdMsgCollec, valiMsgSeq, SOP_TYPE.SOP, null, srcCapPdMsg.ActualGlobalIndex);
                        if (requestPDMsg != null)
                        {
                            if (requestPDMsg.msgType == MsgType.Request && !requestPDMsg.IsTesterMsg)
                            {
                                objTestResult.UpdateTestDesc(string.Format("UUT respond {0} to Source_Cap message.", requestPDMsg.msgType.DeclaredName()));
                                objTestResult.UpdateTestResult(TestResult.PASS);
                                if (isBU12_execution)
                                {
                                    PowerSupplyType supplyType = PowerSupplyType.Reserved_11b;
                                    ProgrammablePowerSupplyType ppsSuppType = ProgrammablePowerSupplyType.Reserved_01b;
                                    GetPDOType(requestPDMsg, srcCapPdMsg, ref supplyType, ref ppsSuppType);
                                    if ((supplyType == PowerSupplyType.Augmented_Power_Data_Object) && ppsSuppType == ProgrammablePowerSupplyType.Programmable_Power_Supplies_PPS)
                                    {
                                        objTestResult.UpdateTestResult(TestResult.PASS);
                                        objTestResult.UpdateTestDesc(string.Format("UUT respond {0} to Source_Cap message with {1} {2} at protocol index {3}.", requestPDMsg.msgType.DeclaredName(), supplyType.DeclaredName(), ppsSuppType.DeclaredName(), requestPDMsg.ActualGlobalIndex));
                                    }
                                    else
                                    {
                                        ValidatePPSRequest(pdMsgCollec, objTestResult, srcCapPdMsg, ref isProceedNxt);
                                    }
                                }
                            }
                            else
                            {
                                objTestResult.UpdateTestDesc("UUT not respond to Source_Cap message.");
                                objTestResult.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            objTestResult.UpdateTestDesc("UUT not respond to Source_Cap message.");
                            objTestResult.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        objTestResult.UpdateTestDesc("Tester initiated message is missing");
                        objTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                }
                else
                {
                    objTestResult.UpdateTestDesc("Tester initiated message is missing");
                    objTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #region Bring Up Procedure 9
        /// <summary>
        /// Follows BU 7 except that isValComplete starts false, so the fallback branch can run.
        /// </summary>
        public bool Validate_BU_9(PDTestResult testObj, ComplianceTestEnum en)
        {
            bool retVal = false;
            try
            {
                testObj.TestName = BU_Procedure_9_Name;

                //Getting All The AMS
                List<AtomicMessageSequence> amsList = PDCfgHelper.StrmServ.GetAMSList_PortA;

                List<KeyValuePair<int, PDModeDetails>> modeList = ValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int stAMSInd = 0;
                int spAMSInd = 0;
                PD_Spec_Revision pdRev = PD_Spec_Revision.Rev3_0;
                List<PDMessage> msgList = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                //Looping the supported modes
                for (int i = 0; i < modeList.Count; i++)
                {
                    //Validating for current modes Bring Up procedure
                    if (modeList[i].Value.BuProc != BringUpProcedure.COMMON_PROC_BU_9_Bring_up_Consumer_Provider_as_Source_UUT_PPS)
                        continue;


                    PDTestResult testResStep1 = new PDTestResult("UUT should respond with request", BU_Procedure_9_Name + "#1");
                    PDTestResult testResStep2 = new PDTestResult("UUT/Tester sends a PR_Swap message", BU_Procedure_9_Name + "#2");
                    PDTestResult testResStep3 = new PDTestResult("UUT asserts Rp", BU_Procedure_9_Name + "#3");
                    PDTestResult testResStep4 = new PDTestResult("UUT sends PS_RDY", BU_Procedure_9_Name + "#4");
                    PDTestResult testResStep5 = new PDTestResult("UUT sends PS_RDY within tPSSourceOn min", BU_Procedure_9_Name + "#5");
                    PDTestResult testResStep6 = new PDTestResult("UUT sends Source Capabilities after tSwapSourceStart", BU_Procedure_9_Name + "#6");
                    PDTestResult testResStep7 = new PDTestResult("UUT Request response validation", BU_Procedure_9_Name + "#7");
                    PDTestResult testResStep8 = new PDTestResult("UUT PS_RDY within tSrcTransReq max", BU_Procedure_9_Name + "#8");
                    PDTestResult testResStep9 = new PDTestResult("Vconn Swap", BU_Procedure_9_Name + "#9");
                    //Getting Start Index and Stop Index for the supported modes
                    stAMSInd = modeList[i].Value.FirstAMSInd_CurrentMode;
                    spAMSInd = modeList[i].Value.After_PDC_FirstAMSInd_CurrentMode - 1;

                    if (spAMSInd < 0)
                    {
                        //When no PDC found, Updating with Global AMS Stop Index
                        spAMSInd = modeList[i].Value.GlobalAMSSpInd_CurrentMode;

                    }

                    spAMSInd = BUHelper.UpdateStopAMSIndex(stAMSInd, spAMSInd);
                    pdRev = modeList[i].Value.rev;
                    string chunkingStr = "";
                    chunkingStr = BUHelper.GetChunkingDetails(modeList, i, chunkingStr, true);
                    PDTestResult newtestRes = new PDTestResult(string.Format("{0} - {1} {2}", testObj.TestName, pdRev.DeclaredName(), chunkingStr));

                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                    AtomicMessageSequence amsCurrent = ValHelper.GetDesiredAMS(param, true, 0, AMSStatus.Complete, true);
                    bool isValComplete = false;

                    //Checking whether is valid bring Up procedure or not
                    if (amsCurrent != null)
                    {
                        BUHelper.Validate_PDC_TstrSrc_BU7(out testResStep1, ref stAMSInd, spAMSInd, pdRev, msgList, newtestRes, ref param, ref amsCurrent, ref isValComplete, modeList[i].Value.valFields, testResStep1.TestAssertionDesc, en);
                        //Validating presense of PRSwap
                        AtomicMessageSequence amsCurrent1 = BUHelper.Validate_Tstr_PRSwap(testResStep2, testResStep3, testResStep4, testResStep5, testResStep6, testResStep7, testResStep8, ref stAMSInd, spAMSInd, msgList, ref isValComplete, PD_Spec_Revision.Rev3_0);

                        //Validating Vconn swap
                        if (amsCurrent1 != null && isValComplete)
                        {
                            PowerDataRoles updatedRole;
                            ValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(amsCurrent1.GlobalStIndex, out updatedRole);

                            if (!updatedRole.IsVconnSource)
                            {
                                ValidateVconnSwap(testResStep9, msgList, stAMSInd, spAMSInd);
                            }
                            else
                            {
                                testResStep9.UpdateTestResult(TestResult.PASS);
                            }
                        }
                    }//Looping the AMS till find Valid the BU procedure
                    else
                    {
                        GetDesiredAMS_Param paramTemp = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                        AtomicMessageSequence amsCurrentTemp = ValHelper.GetDesiredAMS(param, false);
                        if (amsCurrentTemp != null && !isValComplete)
                        {
                            stAMSInd = amsCurrentTemp.AmsIndex;
                            paramTemp = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                            BUHelper.Validate_PDC_TstrSrc_BU7(out testResStep1, ref stAMSInd, spAMSInd, pdRev, msgList, newtestRes, ref paramTemp, ref amsCurrentTemp, ref isValComplete, modeList[i].Value.valFields, testResStep1.TestAssertionDesc, en);
                            amsCurrentTemp = ValHelper.GetDesiredAMS(paramTemp, false);
                            //Checking whether next chaneel has reach to PR Swap detect state to Perform SRS Wait SNK/SNK Ready check
                            AtomicMessageSequence amsCurrent1 = BUHelper.Validate_Tstr_PRSwap(testResStep2, testResStep3, testResStep4, testResStep5, testResStep6, testResStep7, testResStep8, ref stAMSInd, spAMSInd, msgList, ref isValComplete, PD_Spec_Revision.Rev3_0);
                            if (amsCurrent1 != null && isValComplete)
                            {
                                PowerDataRoles updatedRole;
                                ValHelper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(amsCurrent1.GlobalStIndex, out updatedRole);

                                if (!updatedRole.IsVconnSource)
                                {
                                    ValidateVconnSwap(testResStep9, msgList, stAMSInd, spAMSInd);
                                }
                                else
                                {
                                    testResStep9.UpdateTestResult(TestResult.PASS);
                                }
                            }

                        }
                    }
                    BUHelper.UpdateTestResultToIncomplete(testResStep1, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep2, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep3, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep4, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep5, "BU AMS is missing.Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep6, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep7, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep8, "BU AMS is missing.Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep9, "BU AMS is missing. Please check the capture and confirm the failure");
                    ValHelper.addTestCases(newtestRes, testResStep1, testResStep2, testResStep3, testResStep4, testResStep5, testResStep6, testResStep7, testResStep8, testResStep9);
                    testObj.AddTest(newtestRes);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        #endregion

        #region Bring Up Procedure 12
        /// <summary>
        /// Follows BU 8 but passes isBU12_Execution, which turns on the PPS request check. If
        /// PR_Swap stops early, step 8 passes.
        /// </summary>
        public bool Validate_BU_12(PDTestResult testObj)
        {
            bool retVal = false;
            PDTestResult testResStep1 = null;
            PDTestResult testResStep2 = null;
            PDTestResult testResStep3 = null;
            PDTestResult testResStep4 = null;
            PDTestResult testResStep5 = null;
            PDTestResult testResStep6 = null;
            PDTestResult testResStep7 = null;
            PDTestResult testResStep8 = null;

            try
            {
                testObj.TestName = BU_Procedure_12_Name;

                //Getting All The AMS
                List<AtomicMessageSequence> amsList = PDCfgHelper.StrmServ.GetAMSList_PortA;

                List<KeyValuePair<int, PDModeDetails>> modeList = ValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int stAMSInd = 0;
                int spAMSInd = 0;
                PD_Spec_Revision pdRev = PD_Spec_Revision.Rev3_0;
                List<PDMessage> msgList = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                //Looping the supported modes
                for (int i = 0; i < modeList.Count; i++)
                {
                    //Validating for current modes Bringup procedure
                    if (modeList[i].Value.BuProc != BringUpProcedure.COMMON_PROC_BU_12_Bring_up_Provider_Consumer_as_Sink_UUT_PPS)
                        continue;

                    testResStep1 = new PDTestResult("First source capability timer", BU_Procedure_12_Name + "#1");
                    testResStep2 = new PDTestResult("DUT responded with accept message", BU_Procedure_12_Name + "#2");
                    testResStep3 = new PDTestResult("tSrcTransReq timer check", BU_Procedure_12_Name + "#3");
                    testResStep4 = new PDTestResult("PR Swap response check", testObj.TestName + "#4");
                    testResStep5 = new PDTestResult("UUT sends PS_RDY after driving to vSafe0V", testObj.TestName + "#5");
                    testResStep6 = new PDTestResult("tPSSourceOff timer validation", testObj.TestName + "#6");
                    testResStep7 = new PDTestResult("UUT sends Request message", testObj.TestName + "#7");
                    testResStep8 = new PDTestResult("Tester sends Vconn Swap message", testObj.TestName + "#8");
                    //Getting Start Index and Stop Index for the supported modes
                    stAMSInd = modeList[i].Value.FirstAMSInd_CurrentMode;
                    spAMSInd = modeList[i].Value.After_PDC_FirstAMSInd_CurrentMode - 1;

                    if (spAMSInd < 0)
                    {
                        //When no PDC found, Updating with Global AMS Stop Index
                        spAMSInd = modeList[i].Value.GlobalAMSSpInd_CurrentMode;

                    }

                    spAMSInd = BUHelper.UpdateStopAMSIndex(stAMSInd, spAMSInd);
                    pdRev = modeList[i].Value.rev;
                    string chunkingStr = "";
                    chunkingStr = BUHelper.GetChunkingDetails(modeList, i, chunkingStr, true);
                    PDTestResult newtestRes = new PDTestResult(testObj.TestName + " - " + pdRev.DeclaredName() + " " + chunkingStr);

                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                    AtomicMessageSequence amsCurrent = ValHelper.GetDesiredAMS(param, false, 0, AMSStatus.Complete, true);

                    bool bValComplete = false;

                    //Checking whether is valid bring Up procedure or not
                    if (amsCurrent != null)
                    {
                        Validate_BU_12_TestSteps(testObj, out testResStep1, out testResStep2, out testResStep3, out testResStep4, out testResStep5, out testResStep6, out testResStep7, out testResStep8, ref stAMSInd, spAMSInd, pdRev, msgList, newtestRes, ref param, ref amsCurrent, ref bValComplete, modeList[i].Value.valFields);
                    }//Looping the AMS till find Valid the BU procedure
                    else
                    {
                        GetDesiredAMS_Param paramTemp = new GetDesiredAMS_Param(stAMSInd, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                        AtomicMessageSequence amsCurrentTemp = ValHelper.GetDesiredAMS(param, false);
                        while (amsCurrentTemp != null && !bValComplete)
                        {
                            Validate_BU_12_TestSteps(testObj, out testResStep1, out testResStep2, out testResStep3, out testResStep4, out testResStep5, out testResStep6, out testResStep7, out testResStep8, ref stAMSInd, spAMSInd, pdRev, msgList, newtestRes, ref param, ref amsCurrentTemp, ref bValComplete, modeList[i].Value.valFields);
                            param = new GetDesiredAMS_Param(amsCurrentTemp.AmsIndex + 1, spAMSInd, AMSName.NONE, SOP_TYPE.SOP);
                            amsCurrentTemp = ValHelper.GetDesiredAMS(param, false);
                        }
                    }
                    BUHelper.UpdateTestResultToIncomplete(testResStep1, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep2, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep3, "BU AMS is missing.Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep4, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep5, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep6, "BU AMS is missing.Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep7, "BU AMS is missing. Please check the capture and confirm the failure");
                    BUHelper.UpdateTestResultToIncomplete(testResStep8, "BU AMS is missing. Please check the capture and confirm the failure");


                    newtestRes.AddTest(testResStep1);
                    newtestRes.AddTest(testResStep2);
                    newtestRes.AddTest(testResStep3);
                    newtestRes.AddTest(testResStep4);
                    newtestRes.AddTest(testResStep5);
                    newtestRes.AddTest(testResStep6);
                    newtestRes.AddTest(testResStep7);
                    newtestRes.AddTest(testResStep8);

                    //Add UmTest results
                    testObj.AddTest(newtestRes);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        private void Validate_BU_12_TestSteps(PDTestResult testObj, out PDTestResult testRes1, out PDTestResult testRes2, out PDTestResult testRes3, out PDTestResult testRes4, out PDTestResult testRes5, out PDTestResult testRes6, out PDTestResult testRes7, out PDTestResult testRes8, ref int iStAMS, int iSpAMS, PD_Spec_Revision rev, List<PDMessage> msgList, PDTestResult res, ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent, ref bool bIsValComplete, TesterFields_Validation fieldval)
        {
            testRes1 = new PDTestResult("First source capability timer",
                BU_Procedure_12_Name + "#1");
            testRes2 = new PDTestResult("DUT responded with accept message", BU_Procedure_12_Name + "#2");
            testRes3 = new PDTestResult("tSrcTransReq timer check", BU_Procedure_12_Name + "#3");
            testRes4 = new PDTestResult("PR Swap response check", testObj.TestName + "#4");
            testRes5 = new PDTestResult("UUT sends PS_RDY after driving to vSafe0V", testObj.TestName + "#5");
            testRes6 = new PDTestResult("tPSSourceOff timer validation", testObj.TestName + "#6");
            testRes7 = new PDTestResult("UUT sends Request message", testObj.TestName + "#7");
            testRes8 = new PDTestResult("Tester sends Vconn Swap message", testObj.TestName + "#8");
            //Checking whether is valid bring Up procedure or not
            if (amsCurrent != null)
            {
                #region Step 1
                //Validating step 1
                int index = amsCurrent.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                PDMessage msgSourceCapDUT = null;
                if (index > 0 && index < msgList.Count)
                    msgSourceCapDUT = msgList[index];
                if (msgSourceCapDUT != null)
                {
                    testRes1.MapPacketDetails(msgSourceCapDUT);
                    //Validating first source cap time
                    double tDiff = PDSpecLimits.tSafe0V_Max;
                    long tickIndex = ValHelper.GetClockTickForValue_InReverse(3, msgSourceCapDUT.dStartTime, 1, tDiff);
                    double valTime = ValHelper.GetTimeForTicks(tickIndex);
                    var srcCapTdiff = msgSourceCapDUT.dStartTime - valTime;
                    testRes1.UpdateTestDesc("Vbus up time: " + valTime.ToString("#0.###") + "s and Sourcecap time: " + msgSourceCapDUT.dStartTime.ToString("#0.###") + "s");
                    ValHelper.ValidateTimeDiff(testRes1, 0, PDSpecLimits.tFirstSourceCap_Max * 1000, srcCapTdiff, true);

                    //Get Desired Request AMS
                    int index1 = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage msgRequstUUT = null;
                    if (index1 > 0 && index1 < msgList.Count)
                        msgRequstUUT = msgList[index1];
                    if (msgRequstUUT != null && msgRequstUUT.msgType == MsgType.Request)
                    {
                        bIsValComplete = ValHelper.CheckSpecRevision(rev, res, bIsValComplete, msgRequstUUT);

                        if (msgRequstUUT.PdoList.Count > 0)
                        {
                            var cap = msgRequstUUT.PdoList[0].GetPDOElement(PDOEnum.BitUSBCommCap);

                            if (cap.ParamValue != fieldval.bUsbCommCapable)
                            {
                                res.UpdateTestResult(TestResult.INCOMPLETE);
                                res.UpdateTestDesc(String.Format("Mismatch in USB_Communications_Capable Expected: {0} and obtained: {1}", fieldval.bUsbCommCapable, cap.ParamValue));
                            }
                            if (rev == PD_Spec_Revision.Rev3_1)
                            {
                                var unchunk = msgRequstUUT.PdoList[0].GetPDOElement(PDOEnum.BitUnchunkedMsgSupp);

                                if (unchunk.ParamValue != fieldval.bIsUnChunked)
                                {
                                    res.UpdateTestResult(TestResult.INCOMPLETE);
                                    res.UpdateTestDesc(String.Format("Mismatch in Unchunked_Extended_Msg_Support Expected: {0} and obtained: {1}", fieldval.bIsUnChunked, unchunk.ParamValue));
                                }

                            }

                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.INCOMPLETE);
                            res.UpdateTestDesc("Tester's request packet payload is missing");

                        }

                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.INCOMPLETE);
                        res.UpdateTestDesc("Tester failed to initiate request");
                        bIsValComplete = true;
                    }

                    #region Validating Source Cap->Request->wait/accept message

                    int count = 2;// Accept pos in AMS
                    bool bInnerTest = false;

                    //Validating - Will Compare step 2 with all the msgs in range of AMS and // In between AMS.
                    PDMessage msgAcceptDUT = BUHelperMethods.PDC_AccValidation(testRes2, msgList, amsCurrent, count, bInnerTest);
                    #endregion

                    // Validating step 3
                    int index4 = amsCurrent.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                    bIsValComplete = BUHelper.PDC_PSRVal(testRes3, msgList, bIsValComplete, msgAcceptDUT, index4, bInnerTest);


                    bool isProceedNext = true;
                    ValidatePR_Swap(msgList, testRes4, testRes5, testRes6, testRes7, iStAMS, iSpAMS, ref isProceedNext, true);
                    if (isProceedNext)
                    {
                        ValidateVconnSwap(testRes8, msgList, iStAMS, iSpAMS);
                    }
                    else
                    {
                        testRes8.UpdateTestResult(TestResult.PASS);
                    }
                }
                else
                {
                    testRes1.UpdateTestResult(TestResult.FAIL);
                    testRes1.UpdateTestDesc("DUT failed to initiate source capability packet");
                }
                #endregion
            }
            else
            {
                testRes1.UpdateTestResult(TestResult.INCOMPLETE);
                testRes1.UpdateTestDesc("BU AMS is missing");
            }
        }
        #endregion
        #region Bring Up validation PPS Request
        /// <summary>
        /// Follows the tester's Accept and PS_RDY, then the SNK_TX and SRC_TX markers, to look for
        /// a PPS Request from the device within 5000 ms. Most outcomes in which the device does not
        /// send a PPS Request are recorded as PASS with a description.
        /// </summary>
        private void ValidatePPSRequest(List<PDMessage> pdMsgCollec, PDTestResult objTestResult, PDMessage srcCapPdMsg, ref bool isValidResponse)
        {
            try
            {
                ValidateMsgSeq valiMsgSeq = new ValidateMsgSeq(MsgType.Accept, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SNK_Discovery);
                var accept_pdMsg = ValHelper.objHelper.Get_PDMessage(pdMsgCollec, valiMsgSeq, SOP_TYPE.SOP, null, srcCapPdMsg.ActualGlobalIndex);

                if (accept_pdMsg != null && accept_pdMsg.msgType == MsgType.Accept && accept_pdMsg.IsTesterMsg == true)
                {
                    valiMsgSeq = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SNK_Discovery);
                    var psRdyPdMsg1 = ValHelper.objHelper.Get_PDMessage(pdMsgCollec, valiMsgSeq, SOP_TYPE.SOP, null, srcCapPdMsg.ActualGlobalIndex);

                    if (psRdyPdMsg1 != null && psRdyPdMsg1.msgType == MsgType.PS_RDY && psRdyPdMsg1.IsTesterMsg == true)
                    {
                        ValHelper.ValidatetSrcTransReqTimer(objTestResult, pdMsgCollec, accept_pdMsg, psRdyPdMsg1);

                        PDMessage sinkTxOkMsg = NorveVo.LibExtension.GetNextAssertionMessage(pdMsgCollec, psRdyPdMsg1.ActualGlobalIndex, MsgTypeSec.SNK_TX);
                        if (sinkTxOkMsg != null && sinkTxOkMsg.msgTypeSec == MsgTypeSec.SNK_TX && sinkTxOkMsg.IsTesterMsg == true)
                        {
                            // The AMS between the SNK_TX and SRC_TX markers must be a
                            // device-initiated SRC_SOURCE_CAP_REQUEST.
                            PDMessage srcTxOkMsg = pdMsgCollec.Find(x => x.msgType == MsgType.NONE && x.msgTypeSec == MsgTypeSec.SRC_TX && x.ActualGlobalIndex > sinkTxOkMsg.ActualGlobalIndex);
                            AtomicMessageSequence nextAMS = null;
                            if (srcTxOkMsg != null)
                                nextAMS = NorveVo.LibExtension.GetNextAMS(PDCfgHelper.StrmServ.GetAMSList_PortA, sinkTxOkMsg.ActualGlobalIndex, srcTxOkMsg.ActualGlobalIndex);
                            if (nextAMS != null && nextAMS.m_AMSName == AMSName.SRC_SOURCE_CAP_REQUEST && nextAMS.BIsTesterInit == false)
                            {
                                valiMsgSeq = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SNK_Discovery);
                                var requestPDMsg = ValHelper.objHelper.Get_PDMessage(pdMsgCollec, valiMsgSeq, SOP_TYPE.SOP, null, sinkTxOkMsg.ActualGlobalIndex);

                                if (requestPDMsg != null && requestPDMsg.msgType == MsgType.Request && requestPDMsg.IsTesterMsg == false)
                                {
                                    PowerSupplyType supplyType = PowerSupplyType.Reserved_11b;
                                    ProgrammablePowerSupplyType ppsSuppType = ProgrammablePowerSupplyType.Reserved_01b;
                                    GetPDOType(requestPDMsg, srcCapPdMsg, ref supplyType, ref ppsSuppType);
                                    if ((supplyType == PowerSupplyType.Augmented_Power_Data_Object) && ppsSuppType == ProgrammablePowerSupplyType.Programmable_Power_Supplies_PPS)
                                    {
                                        bool bVal = ValHelper.ValidateTimeDiff(objTestResult, sinkTxOkMsg, requestPDMsg, 0, 5000, true, "", "",
                                           false);
                                        if (bVal)
                                        {
                                            objTestResult.UpdateTestDesc(string.Format("{0} responded with PPS APDO {1} at protocol index {2} within 5sec.",
                                                OriginType.UUT.DeclaredName(), requestPDMsg.msgType.DeclaredName(), requestPDMsg.ActualGlobalIndex)
                                                );

                                            //Validate tSrcTransReq after the PPS request
                                            valiMsgSeq = new ValidateMsgSeq(MsgType.Accept, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SNK_Discovery);
                                            var acceptMsg2 = ValHelper.objHelper.Get_PDMessage(pdMsgCollec, valiMsgSeq, SOP_TYPE.SOP, null, sinkTxOkMsg.ActualGlobalIndex);

                                            if (acceptMsg2 != null && acceptMsg2.msgType == MsgType.Accept && acceptMsg2.IsTesterMsg)
                                            {
                                                valiMsgSeq = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SNK_Discovery);
                                                var psRdyPdMsg2 = ValHelper.objHelper.Get_PDMessage(pdMsgCollec, valiMsgSeq, SOP_TYPE.SOP, null, sinkTxOkMsg.ActualGlobalIndex);

                                                if (psRdyPdMsg2 != null && psRdyPdMsg2.msgType == MsgType.PS_RDY && psRdyPdMsg2.IsTesterMsg)
                                                {
                                                    ValHelper.ValidatetSrcTransReqTimer(objTestResult, pdMsgCollec, acceptMsg2, psRdyPdMsg2);
                                                }
                                                else
                                                {
                                                    objTestResult.UpdateTestDesc(string.Format("{0} not responded with {1} message at protocol index {2}.", OriginType.Tester.DeclaredName(), MsgType.PS_RDY.DeclaredName(), acceptMsg2.ActualGlobalIndex));
                                                    objTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                                                }

                                            }
                                            else
                                            {
                                                objTestResult.UpdateTestDesc(string.Format("{0} not responded with {1} message at protocol index {2}.", OriginType.Tester.DeclaredName(), MsgType.Accept.DeclaredName(), requestPDMsg.ActualGlobalIndex));
                                                objTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                                            }
                                        }
                                        else
                                        {
                                            objTestResult.UpdateTestResult(TestResult.PASS);
                                            objTestResult.UpdateTestDesc(string.Format("{0} responded with {1} at protocol index {2} not within 5sec.",
                                                OriginType.UUT.DeclaredName(), requestPDMsg.msgType.DeclaredName(), requestPDMsg.ActualGlobalIndex)
                                                );
                                        }
                                    }
                                    else
                                    {
                                        objTestResult.UpdateTestResult(TestResult.PASS);
                                        objTestResult.UpdateTestDesc(string.Format("{0} not responded with PPS APDO {1} message at protocol index {2}.",
                                            OriginType.UUT.DeclaredName(), MsgType.Request.DeclaredName(), sinkTxOkMsg.ActualGlobalIndex)
                                            );
                                    }
                                }
                                else
                                {
                                    objTestResult.UpdateTestResult(TestResult.PASS);
                                    objTestResult.UpdateTestDesc(string.Format("{0} not responded with {1} message at protocol index {2}.",
                                        OriginType.UUT.DeclaredName(), MsgType.Request.DeclaredName(), sinkTxOkMsg.ActualGlobalIndex)
                                        );
                                }
                            }
                            else
                            {
                                isValidResponse = false;
                                objTestResult.UpdateTestDesc(string.Format("{0} failed to initiate the PPS APDO {1} message.", OriginType.UUT.DeclaredName(), MsgType.Request.DeclaredName()));
                                objTestResult.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        else
                        {
                            isValidResponse = false;
                            objTestResult.UpdateTestDesc(string.Format("{0} not present in {1} state.", OriginType.Tester.DeclaredName(), MsgTypeSec.SNK_TX.DeclaredName()));
                            objTestResult.UpdateTestResult(TestResult.PASS);
                        }

                    }
                    else
                    {
                        objTestResult.UpdateTestDesc(string.Format("{0} not responded with {1} message at protocol index {2}.",
                                      OriginType.Tester.DeclaredName(), MsgType.PS_RDY.DeclaredName(), accept_pdMsg.ActualGlobalIndex)
                                      );
                        objTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                }
                else
                {
                    objTestResult.UpdateTestDesc(string.Format("{0} not respond with {1} message.", OriginType.Tester.DeclaredName(), MsgType.Accept.DeclaredName()));
                    objTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// The object position in the Request is 1-based, so 1 is subtracted to get the index into
        /// the capabilities PDO list. For example, position 2 selects PdoList[1]. If the element is
        /// missing or out of range, the exception is logged and the ref values keep their reserved
        /// defaults.
        /// </summary>
        private void GetPDOType(PDMessage ppsRequestMsg, PDMessage srcCapPdMsg, ref PowerSupplyType supplyType, ref ProgrammablePowerSupplyType ppsSuppType)
        {
            try
            {
                PDOElement objectPosition = null;
                UsbPDHelper.TryGetPayloadMsgElement(ppsRequestMsg.PdoList, PDOEnum.BitObjPos, out objectPosition);
                int iObjectPos = (int)objectPosition.DecValue - 1;
                var PDOData = srcCapPdMsg.PdoList[iObjectPos];
                var pdoElem = PDOData.GetPDOElement(PDOEnum.SupplyType);
                supplyType = UsbPDHelper.GetSupplyType(pdoElem.ParamValue);
                var ppsSuppPDOElem = PDOData.GetPDOElement(PDOEnum.PPSPowerSupplyType);
                ppsSuppType = (ProgrammablePowerSupplyType)(int)ppsSuppPDOElem.DecValue;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
        #endregion
    }
}
