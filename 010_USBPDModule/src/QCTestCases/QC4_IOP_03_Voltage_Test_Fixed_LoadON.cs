/*
 * Checks each fixed-supply PDO's bus voltage while the load draws a current scaled from the PDO's
 * advertised current. Validate checks the VIF global test status, then handles each fixed entry of
 * the shared source PDO list. For each one it requests the PDO on both ports, reads packets,
 * records the assertion message count and applies the load, in two steps for low voltages at high
 * current. It then looks up both the request sequence and the load message. VBus is averaged after
 * the load message and compared with the fixed-supply limits from QC4_IOP_Helper. The load is
 * removed after each PDO, and the tester is reset to a default request at the end and after any
 * exception.
 */
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// Each fixed PDO becomes one named sub-result on ObjTestCaseDetails.TestResultObject, which
    /// every path through Validate returns.
    /// </summary>
    class QC4_IOP_03_Voltage_Test_Fixed_LoadON : TestCase
    {
        #region Constructors
        public QC4_IOP_03_Voltage_Test_Fixed_LoadON(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            this.PpsHelper = new QC_PPS_Helper();
            objHelper = new Rev3Helper();
            this.ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            this.m_qC4_IOP_Helper = new QC4_IOP_Helper(objCommonConfi);
        }

        #endregion  Constructors

        #region Variables
                QC_PPS_Helper PpsHelper = null;
                Rev3Helper objHelper = null;
                QC4_0_Factory ObjQC4 = null;
        QC4_IOP_Helper m_qC4_IOP_Helper = null;
        #endregion
        /// <summary>
        /// It has no set-up steps and returns true; if the body throws, it returns false and ObjQC4
        /// reports under Configure.
        /// </summary>
        public override bool Configure()
        {
            bool CfgResult = true;
            try
            {
                
                CfgResult = true;
            }
            catch (Exception ex)
            {
                CfgResult = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, AppFrameWork.MethodCategory.Configure);
            }
            return CfgResult;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                // A false status from TryGetVIFElementStatus_New skips every test, and a SpecVal
                // of zero or less ends the case as Incomplete.
                VIFElementClass VIFElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.GlobalTestStatus_Name);
                bool result = ModuleHelper.TryGetVIFElementStatus_New(VIFElement, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.GlobalTestStatus_Name, true);
                if (result)
                {
                    double value = VIFElement.SpecVal;
                    value = value / 1000;

                    if (value <= 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Vendor info file was incorrect or not loaded", -1, false);
                        ObjCommonConfi.WaitFor(1000);
                        return ObjTestCaseDetails.TestResultObject;
                    }


                    
                    ValidateMsgSeq validMsgObjSnk = new ValidateMsgSeq(MsgType.DataEMarker, false, 0, SOP_TYPE.SOP_TYPE_1, 0, MsgTypeSec.Normal_MSG_Type);
                    List<TestCaseHelper.PsTestSelection> objPDO_List = QC4_IOP_Helper.SrcPDOList;
                    if (objPDO_List.Count > 0)
                    {
                        TestCaseHelper.PDTestResult objPDResult = null;
                        for (int i = 0; i < objPDO_List.Count; i++)
                        {
                            if (objPDO_List[i].supplytype == PowerSupplyType.FixedSupply)
                            {
                                FWAppObj.FWHost.UpdateStatusDelegate(new AppFrameWork.StatusObject("Running test on PDO#" + (i + 1), 0));
                                List<double> voltageList = new List<double>();

                                double volt = objPDO_List[i].Voltage;
                                double objLoad = objPDO_List[i].Current;
                                // The load current is the advertised current times
                                // QC4_IOP_LOAD_CURRENT_OFFSET; it decides whether the load is
                                // staged and is also passed to the load message lookup.
                                double eloadLoad = objPDO_List[i].Current * QC4_IOP_Helper.QC4_IOP_LOAD_CURRENT_OFFSET;
                                // The name is built from the display name, the supply name, the
                                // one-based PDO number, the voltage rounded to 2 places and the
                                // current rounded to 3; the second entry at 9 V and 2.25 A ends in
                                // -2_9V_2.25A.
                                string DisplayName = ObjTestCaseDetails.DisplayName + "_" + objPDO_List[i].supplytype.DeclaredName() + "-" + (i + 1) + "_";
                                DisplayName = DisplayName + Math.Round(volt, 2) + "V_" + Math.Round(objLoad, 3) + "A";
                                objPDResult = new TestCaseHelper.PDTestResult(DisplayName, (i + 1));
                                int psIndex = objPDO_List[i].PsIndex + 1;
                                // Recorded before the request and later handed to
                                // GetRequestPacketSequence together with the PDO position.
                                int lastgoodCcmsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                                // The advertised current fills both current arguments on both
                                // ports.
                                ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQUESTPORT_1, (uint)psIndex, objLoad, objLoad);
                                ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQUESTPORT_2, (uint)psIndex, objLoad, objLoad);
                                // The 150 wait comes before the packet read so the new contract is
                                // exchanged first.
                                ObjCommonConfi.WaitFor(150);
                                PpsHelper.Read_All_Packets_Dynamic_Delay();
                                // The assertion message count is read after the contract settles
                                // and before the load is applied, so the load message is found
                                // after it.
                                int lastAmsg = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;

                                // At 8 V or less with a load above 3, the load goes to half first
                                // and waits 500 before full load; 5 V at 3.2 sets 1.6 and then
                                // 3.2, while 9 V, or a load of exactly 3.0, goes straight to full.
                                if (volt <= 8 && eloadLoad > 3)
                                {
                                    ObjCommonConfi.objTester.ConfigEload(1, eloadLoad / 2, true);
                                    ObjCommonConfi.WaitFor(500);
                                }
                                // The load is applied after the contract is settled; the bus
                                // voltage is averaged from 150 ms after the load message.
                                int retval = ObjCommonConfi.objTester.ConfigEload(1, eloadLoad, true);

                                // The one-second wait holds the full load before the packets are
                                // searched and VBus is averaged.
                                ObjCommonConfi.WaitFor(1000);


                                #region :: FindRequestMessages ::

                                PDMessage objReqSent = null;
                                PDMessage objAccepted = null;
                                PDMessage objStableMsg = null;

                                // Voltage 0 is passed for a fixed PDO; only Status is checked, and
                                // the stable message is not used for timing here.
                                TestCaseHelper.ReturnStatus retStatus_ReqMsg = PpsHelper.GetRequestPacketSequence(objPDO_List[i].PsIndex + 1, objLoad, 0, out objReqSent, out objAccepted, out objStableMsg, 0, lastgoodCcmsg);
                                // The full-load ConfigEload return value, the load current and the
                                // assertion count from before the load go to
                                // GetEloadPacket_WorkAround; a null result counts as not found.
                                PDMessage objLoadMsg = m_qC4_IOP_Helper.GetEloadPacket_WorkAround(retval, eloadLoad, lastAmsg);

                                // When the request sequence or the load message is not found, the
                                // result is set Incomplete with a description.
                                if (retStatus_ReqMsg.Status && objLoadMsg != null)
                                {                                    
                                    double voltMeasured = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataNameEnum.VBus, (objLoadMsg.dStartTime + 0.150), 0.300);
                                    double varMin = 0;
                                    double varMax = 0;

                                    // The limits come from the requested voltage, not from the
                                    // load, and both ends of the range are included.
                                    m_qC4_IOP_Helper.GetVbusVoltageLimit_QC4_IOP_Fixed(volt, out varMin, out varMax);

                                    if (voltMeasured >= varMin && voltMeasured <= varMax)
                                    {
                                        objPDResult.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        objPDResult.UpdateTestResult(TestResult.Fail);
                                    }
                                    objPDResult.UpdateTestDesc("Requested Voltage: " + volt + "V - Observed Voltage: " + voltMeasured.ToString("#0.###V") + " ; Limit: " + varMin.ToString("#0.###") + "V ~ " + varMax.ToString("#0.###V"), -1, false);
                                    objPDResult.MapPacketDetails(objReqSent, objPDResult, null);


                                }
                                else
                                {
                                    objPDResult.UpdateTestResult(TestResult.Incomplete);
                                    objPDResult.UpdateTestDesc("Request, Accept and PS_RDY message sequence or the load message was not found for PDO#" + (i + 1), -1, false);
                                }

                                #endregion

                                // The load goes back to 0 after every PDO, pass or not, before the
                                // next PDO is requested.
                                ObjCommonConfi.objTester.ConfigEload(1, 0.0, true);
                                ObjCommonConfi.WaitFor(1000);
                                ObjTestCaseDetails.TestResultObject.AddTest(objPDResult);
                            }

                        }
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not advertise any PPS APDO's in its source capability.", -1, false);
                    }

                    // After the loop both ports are reset to position 1 with 3.0 current, after
                    // the load is switched off.
                    ObjCommonConfi.objTester.ConfigEload(1, 0.0, false, 0, false, 100, VCONNLoading.VCONN_Current_A_0_No_Change);
                    ObjCommonConfi.WaitFor(1000);


                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQUESTPORT_1, 1, 3.0, 3.0);
                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQUESTPORT_2, 1, 3.0, 3.0);
                    ObjCommonConfi.WaitFor(1000);
                }
            }
            catch (Exception ex)
            {
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Validate);
                // The catch repeats the load-off and the default request so the tester is not left
                // loaded when an exception occurs part-way through a PDO.
                ObjCommonConfi.objTester.ConfigEload(1, 0.0, false, 0, false, 100, VCONNLoading.VCONN_Current_A_0_No_Change);
                ObjCommonConfi.WaitFor(1000);
                ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQUESTPORT_1, 1, 3.0, 3.0);
                ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQUESTPORT_2, 1, 3.0, 3.0);
            }
            
            ObjCommonConfi.WaitFor(1000);
            return ObjTestCaseDetails.TestResultObject;
           
        }
    }
}
