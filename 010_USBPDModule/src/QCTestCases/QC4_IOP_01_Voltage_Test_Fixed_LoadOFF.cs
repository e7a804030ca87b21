/*
 * Checks that the bus voltage of each fixed-supply PDO stays inside limits after the tester
 * requests it, with the load switched off. Validate first checks the VIF global test status
 * element. It then walks the shared source PDO list from QC4_IOP_Helper. For each fixed entry it
 * turns the load off, requests the PDO on both request ports, reads packets and finds the request
 * sequence through QC_PPS_Helper. It then averages VBus and compares it with the limits from
 * QC4_IOP_Helper. Each tested PDO gets its own sub-result on the case result, and at the end the
 * tester is set back to a default request.
 */
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// Results collect in ObjTestCaseDetails.TestResultObject, and every path through Validate
    /// returns that same object.
    /// </summary>
    class QC4_IOP_01_Voltage_Test_Fixed_LoadOFF : TestCase
    {
        #region Constructors

        public QC4_IOP_01_Voltage_Test_Fixed_LoadOFF(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            // PpsHelper reads packets and finds request sequences, m_qC4_IOP_Helper supplies the
            // voltage limits, and ObjQC4 reports exceptions; Validate uses all three.
            this.PpsHelper = new QC_PPS_Helper();
            objHelper = new Rev3Helper();
            this.ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            this.m_qC4_IOP_Helper = new QC4_IOP_Helper(ObjCommonConfi);
        }

        #endregion 'Constructors

        #region Variables
                QC_PPS_Helper PpsHelper = null;
                Rev3Helper objHelper = null;
                QC4_0_Factory ObjQC4 = null;
                QC4_IOP_Helper m_qC4_IOP_Helper = null;
        #endregion

        /// <summary>
        /// No set-up steps run here, so it returns true; it returns false only if the try body
        /// throws, and then ObjQC4 reports the message under the Configure category.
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

        /// <summary>
        /// This method verifies the Advertised PDO's for all fixed ype PDO with LOAD OFF
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                // TryGetVIFElementStatus_New is given the result object; when it returns false,
                // Validate skips every test and goes straight to the final wait and return.
                VIFElementClass VIFElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.GlobalTestStatus_Name);
                bool result = ModuleHelper.TryGetVIFElementStatus_New(VIFElement, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.GlobalTestStatus_Name, true);
                if (result)
                {
                    double value = VIFElement.SpecVal;
                    // Dividing by 1000 keeps the sign, so the check below rejects any SpecVal of
                    // zero or less and ends the case as Incomplete.
                    value = value / 1000;

                    if (value <= 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Vendor info file was incorrect or not loaded", -1, false);
                        ObjCommonConfi.WaitFor(1000);
                        return ObjTestCaseDetails.TestResultObject;
                    }


                    TestCaseHelper.ReturnStatus retStatus_ReqMsg = null;
                    ValidateMsgSeq validMsgObjSnk = new ValidateMsgSeq(MsgType.DataEMarker, false, 0, SOP_TYPE.SOP_TYPE_1, 0, MsgTypeSec.Normal_MSG_Type);
                    // The list is read through the helper type, not an instance, so every test
                    // case sees the same list; an empty list fails the whole case.
                    List<TestCaseHelper.PsTestSelection> objPDO_List = QC4_IOP_Helper.SrcPDOList;
                    if (objPDO_List.Count > 0)
                    {
                        TestCaseHelper.PDTestResult objPDResult = null;
                        for (int i = 0; i < objPDO_List.Count; i++)
                        {
                            // Only fixed-supply entries are tested and other types add no
                            // sub-result; the status text and result index use i + 1, the
                            // one-based position in the whole list.
                            if (objPDO_List[i].supplytype == PowerSupplyType.FixedSupply)
                            {
                                FWAppObj.FWHost.UpdateStatusDelegate(new AppFrameWork.StatusObject("Running test on PDO#" + (i + 1), 0));
                                List<double> voltageList = new List<double>();
                                objPDResult = new TestCaseHelper.PDTestResult(ObjTestCaseDetails.DisplayName + "_" + objPDO_List[i].supplytype.DeclaredName() + "_" + (i + 1), (i + 1));
                                double volt = objPDO_List[i].Voltage;
                                double objLoad = objPDO_List[i].Current;
                                // The request takes PsIndex plus one, so PsIndex 2 is sent as 3.
                                int psIndex = objPDO_List[i].PsIndex + 1;


                                // The load is switched off before every request so the voltage is
                                // measured unloaded, and the one-second wait follows the load
                                // change.
                                ObjCommonConfi.objTester.ConfigEload(1, 0.0, false, 0, false, 100, VCONNLoading.VCONN_Current_A_0_No_Change);
                                ObjCommonConfi.WaitFor(1000);
                                // The CC message count from before the request is handed to
                                // GetRequestPacketSequence together with the PDO position.
                                int lastgoodCcmsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;


                                // Both request ports get the same position, and the advertised
                                // current fills both current arguments.
                                ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQUESTPORT_1, (uint)psIndex, objPDO_List[i].Current, objLoad);
                                ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQUESTPORT_2, (uint)psIndex, objPDO_List[i].Current, objLoad);

                                // Packets are read before the sequence lookup so that the messages
                                // from this request are in the CC line list.
                                PpsHelper.Read_All_Packets_Dynamic_Delay();
                                
                                #region :: FindRequestMessages ::

                                PDMessage objReqSent = null;
                                PDMessage objAccepted = null;
                                PDMessage objStableMsg = null;

                                // Voltage 0 is passed for a fixed PDO, and the out messages are
                                // read only when Status is true.
                                retStatus_ReqMsg = PpsHelper.GetRequestPacketSequence(objPDO_List[i].PsIndex + 1, objLoad, 0, out objReqSent, out objAccepted, out objStableMsg, 0, lastgoodCcmsg);

                                if (retStatus_ReqMsg.Status)
                                {
                                    objPDResult.MapPacketDetails(objReqSent, objPDResult, null);
                                    // VBus is averaged starting 0.150 after the stable message's
                                    // start time, with 0.300 as the span argument; a stable
                                    // message at 2.000 gives a window starting at 2.150.
                                    double voltMeasured = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataNameEnum.VBus, (objStableMsg.dStartTime + 0.150), 0.300);
                                    double varMin = 0;
                                    double varMax = 0;

                                    // The limits come from the requested fixed voltage, and the
                                    // pass range includes both ends.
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

                                    // Scans back from the newest CC message for one whose
                                    // predecessor is an Accept and uses its stop time as the
                                    // capture stop; ending with Request, Accept, X gives X's stop
                                    // time. Index 0 is only ever a predecessor, and an empty list
                                    // or one with no Accept leaves dStopCapTime unchanged.
                                    for (int i1 = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count - 1; i1 > 0; i1--)
                                    {
                                        if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i1 - 1].msgType == MsgType.Accept)
                                        {
                                            objPDResult.dStopCapTime = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i1].dStopTime;
                                            break;
                                        }
                                    }
                                    
                                }
                                else
                                {
                                    // A missing request sequence marks only this PDO's sub-result
                                    // Incomplete, and the loop moves on to the next PDO.
                                    objPDResult.UpdateTestResult(TestResult.Incomplete);
                                    objPDResult.UpdateTestDesc("Request message inititated by Tester missing. Please re-run the test", -1, false);
                                }

                                #endregion
 
                                ObjCommonConfi.WaitFor(1000);
                                // Every tested PDO adds its sub-result to the case result,
                                // whatever its outcome.
                                ObjTestCaseDetails.TestResultObject.AddTest(objPDResult);
                            }

                        }

                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not advertise any PPS APDO's in its source capability.", -1, false);
                    }

                    // After the loop the load is turned off and both ports are set back to a
                    // request for position 1, with 3.0 in both current arguments.
                    ObjCommonConfi.objTester.ConfigEload(1, 0.0, false, 0, false, 100, VCONNLoading.VCONN_Current_A_0_No_Change);
                    ObjCommonConfi.WaitFor(1000);


                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQUESTPORT_1, 1, 3.0, 3.0);
                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQUESTPORT_2, 1, 3.0, 3.0);
                    ObjCommonConfi.WaitFor(1000);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported through ObjQC4 under the Validate category, and the
                // result object is still returned after the final wait.
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Validate);
            }
            
            ObjCommonConfi.WaitFor(1000);
            return ObjTestCaseDetails.TestResultObject;
           
        }
    }
}
