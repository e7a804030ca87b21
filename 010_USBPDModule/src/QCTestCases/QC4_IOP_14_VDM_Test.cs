/*
 * Runs a QC4 interoperability check. The tester asks the unit under test, through vendor-defined
 * messages, for charger case temperature, connector temperature, adaptor voltage, charger type and
 * protocol version, then grades the replies. Configure requests source power on the first source
 * PDO and rebuilds the shared message group msggrp. Validate sends whatever msggrp holds, assigns
 * the captured CC-line traffic to msglist, and checks each request/ACK pair, its response time
 * and, for type and version, the payload value. When initial temperatures come back, Validate
 * calls GetTempcaseValues at 90 % and then 30 % load and passes the summarised readings to the IOP
 * helper. All sub-results are gathered under vdmChecks, which is attached to the test case result
 * object unless an exception stops Validate first.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// Configure and Validate are the two TestCase overrides. The other public methods depend on
    /// state that Validate sets, chiefly msglist, so they give meaningful results only after
    /// Validate has filled it.
    /// </summary>
    class QC4_IOP_14_VDM_Test : TestCase
    {
        #region Variables
        /// <summary>
        /// Room temperature copied once from ModuleHelper.RoomTemp_QC4 in the constructor. Being an
        /// int, later changes to the ModuleHelper value are not seen by this instance.
        /// </summary>
        private int RoomTemp_QC4 = 0;
        #endregion 

        #region Properties

        /// <summary>
        /// Used by Validate for the DR-swap check and for the request/ACK sequence and
        /// response-time checks of each VDM.
        /// </summary>
        private Rev3Helper objHelper = null;
        /// <summary>
        /// Starts true and is set to false at the start of Configure.
        /// </summary>
        private bool IsTesterUFP = true;
        /// <summary>
        /// QC4 factory shared by the temperature reads, the load steps in GetTempcaseValues and
        /// exception reporting. Its m_LastTempVdmIndex field is written from this class before
        /// every load step.
        /// </summary>
        private QC4_0_Factory ObjQC4 = null;
        /// <summary>
        /// Controller that sends msggrp and stops PD. Configure issues its power request through
        /// ObjCommonConfi.objTester, a reference distinct from this newly created controller.
        /// </summary>
        PD_Controller objTester = null;
        /// <summary>
        /// Sent by Validate and ConfigureFwData. Configure replaces it with a new group holding one
        /// Get_Status and five VDM requests, so the empty constructor instance is sent only if
        /// Configure has not run.
        /// </summary>
        FwMsgGrp msggrp = null;
        /// <summary>
        /// Empty until Validate assigns the CC-line capture to it. Both payload checks and
        /// GetTempcaseValues read it, so they must run after that assignment.
        /// </summary>
        List<PDMessage> msglist = null;

        private TempConfig ObjTempconfig = null;
        private PDTestResult ValidateTempCaseValues = null;
        /// <summary>
        /// Top-level result for the run, named after the test case. Validate nests the sub-results
        /// under it and adds it to the test case result object.
        /// </summary>
        PDTestResult vdmChecks = null;
        /// <summary>
        /// Per-VDM sub-results, numbered 1 to 5 in the constructor. Each collects the sequence,
        /// response-time and value checks for one VDM request.
        /// </summary>
        PDTestResult Sub_VdmChargerCase = null;
        PDTestResult Sub_VdmChargerConn = null;
        PDTestResult Sub_VoltageatConnector = null;
        PDTestResult Sub_ChargerType = null;
        PDTestResult Sub_ChargerProtocolVersion = null;

        /// <summary>
        /// Grades summarised temperatures: without load during the initial check, and with load
        /// after the 90 % and 30 % sweeps.
        /// </summary>
        QC4_IOP_Helper obj_IOPHelper = null;
        /// <summary>
        /// Collects the without-load grade and the two with-load grades in Validate.
        /// </summary>
        PDTestResult TempValidation = null;
        PDTestResult WithoutTempValidation = null;
        PDTestResult TempValidation_charger_Case = null;
        PDTestResult TempValidation_charger_Connector = null;
        /// <summary>
        /// Load results. The case variants receive the load steps and case readings in
        /// GetTempcaseValues, and the connector variants receive the connector readings. Validate
        /// sets all four to Unknown or Fail when the initial readings are missing or refused.
        /// </summary>
        PDTestResult TempValidation_CASE_Connector_30 = null;
        PDTestResult TempValidation_CASE_Connector_90 = null;
        PDTestResult TempValidation_Connector_30 = null;
        PDTestResult TempValidation_Connector_90 = null;
        #endregion 


        #region Constructor

        /// <summary>
        /// Test Case constructor
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="objCommonConfi"></param>
        public QC4_IOP_14_VDM_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            // ObjQC4 and obj_IOPHelper receive the base class's ObjCommonConfi, so they work on
            // the same tester configuration and CC-line capture as this class.
            objHelper = new Rev3Helper();
            objTester = new PD_Controller();
            msggrp = new FwMsgGrp();
            msglist = new List<PDMessage>();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            obj_IOPHelper = new QC4_IOP_Helper(ObjCommonConfi);


            // The second argument is 0 for the parent and grouping results and 1 to 5 for the five
            // per-VDM sub-results, matching the order in which Validate checks the VDMs.
            vdmChecks = new PDTestResult(ObjTestCaseDetails.DisplayName, 0);
            Sub_VdmChargerCase = new PDTestResult("Charger Case Temperature", 1);
            Sub_VdmChargerConn = new PDTestResult("Charger Connector Temperature", 2);
            Sub_VoltageatConnector = new PDTestResult("Voltage at Connector", 3);
            Sub_ChargerType = new PDTestResult("Charger_Type", 4);
            ValidateTempCaseValues = new PDTestResult("TempCaseValues", 0);
            Sub_ChargerProtocolVersion = new PDTestResult("Charger Protocol Version", 5);

            WithoutTempValidation = new PDTestResult("WithOut Temp Validation", 0);
            TempValidation_charger_Case = new PDTestResult("Temperature Valdiation Charger Case ", 0);
            TempValidation_charger_Connector = new PDTestResult("Temperature Valdiation Charger Connector", 0);
            TempValidation = new PDTestResult("Temperature Validation", 0);
            TempValidation_CASE_Connector_30 = new PDTestResult("Charger Case With 30% Load", 0);
            TempValidation_CASE_Connector_90 = new PDTestResult("Charger Case With 90% Load", 0);
            TempValidation_Connector_30 = new PDTestResult("Charger Connector With 30% Load", 0);
            TempValidation_Connector_90 = new PDTestResult("Charger Connector With 90% Load", 0);

            RoomTemp_QC4 = ModuleHelper.RoomTemp_QC4;

        }
        #endregion






        #region Methods

        /// <summary>
        /// This Method Validates the UUT's response to the Charger Type VDM
        /// </summary>
        /// <param name="tempVdmvalidation"></param>

        public double Validate_QC4_IOP_ChargerTypeVDM(PDTestResult tempVdmvalidation)
        {
            // Any exception is logged with its text, and the method still returns 0. The result
            // object keeps whatever was set before the failure.
            try
            {
                // drsFound here only marks that a Charger Type message has been seen. Because it
                // is set on the same index it then tests, the loop simply picks the first Charger
                // Type message whose type is ACK or NAK, passing over the request.
                bool drsFound = false;
                PDMessage vdmCharger = null;

                for (int index = 0; index < msglist.Count; index++)
                {
                    if (msglist[index].vdmCmd_QC == VDM_CMD_QC.CHARGER_TYPE)
                    {
                        drsFound = true;
                    }
                    if (drsFound)
                    {
                        if (msglist[index].vdmCmd_QC == VDM_CMD_QC.CHARGER_TYPE && (msglist[index].vdmCmdType_QC == VDM_CMD_Type_QC.RESP_ACK || msglist[index].vdmCmdType_QC == VDM_CMD_Type_QC.RESP_NAK))
                        {
                            vdmCharger = msglist[index];
                            break;
                        }
                    }
                }

                // With no ACK or NAK in msglist, for example when only the request was captured,
                // tempVdmvalidation is left untouched.
                if (vdmCharger != null)
                {
                    if (vdmCharger.vdmCmdType_QC == VDM_CMD_Type_QC.RESP_ACK)
                    {
                        PDOElement chargerType = null;
                        // Elements are read from index 1 upward, so element 0 is never graded.
                        // Each later element updates the result again, so with two data elements
                        // the second one's grade is written last.
                        for (int i = 1; i < vdmCharger.PdoList.Count; i++)
                        {
                            chargerType = vdmCharger.PdoList[i].GetPDOElement(PDOEnum.Charger_Type, "");
                            // Charger types 2 through 5 pass. Any other value, say 1 or 6, is
                            // graded Unknown rather than Fail.
                            if (chargerType.ParamValue == 5 || chargerType.ParamValue == 4 || chargerType.ParamValue == 3 || chargerType.ParamValue == 2)
                            {
                                tempVdmvalidation.UpdateTestResult(TestResult.Pass);


                                tempVdmvalidation.UpdateTestDesc("Quick-Charge Type", -1);
                            }
                            else
                            {
                                tempVdmvalidation.UpdateTestResult(TestResult.Unknown);
                                tempVdmvalidation.UpdateTestDesc("UUT failed to set Quick-Charge Type", -1);
                            }
                        }
                    }
                    else
                    {
                        // A NAK is graded Unknown. Its description names the command through
                        // vdmCmd rather than vdmCmd_QC.
                        tempVdmvalidation.UpdateTestResult(TestResult.Unknown);
                        tempVdmvalidation.UpdateTestDesc("UUT sent NACK message in Response to VDM: " + vdmCharger.vdmCmd.DeclaredName(), -1);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4-IOP-> VDM TEST CASE -->> Validate_QC4_IOP_ChargerTypeVDM" + ex?.ToString());
            }
            // The return value is always 0; callers get the outcome only through
            // tempVdmvalidation.
            return 0;
        }





        /// <summary>
        /// Applies the same scan and grading as the Charger Type check to the Charger Protocol
        /// Version VDM: the first ACK or NAK for that command is graded, and a missing reply leaves
        /// the result untouched.
        /// </summary>
        public double Validate_QC4_IOP_ProtocolTypeVDM(PDTestResult tempVdmvalidation)
        {
            try
            {
                bool drsFound = false;
                PDMessage vdmprotcolVersion = null;

                for (int index = 0; index < msglist.Count; index++)
                {
                    if (msglist[index].vdmCmd_QC == VDM_CMD_QC.CHARGER_PROTOCOL_VERSION)
                    {
                        drsFound = true;
                    }
                    if (drsFound)
                    {
                        if (msglist[index].vdmCmd_QC == VDM_CMD_QC.CHARGER_PROTOCOL_VERSION && (msglist[index].vdmCmdType_QC == VDM_CMD_Type_QC.RESP_ACK || msglist[index].vdmCmdType_QC == VDM_CMD_Type_QC.RESP_NAK))
                        {
                            vdmprotcolVersion = msglist[index];
                            break;
                        }
                    }
                }

                if (vdmprotcolVersion != null)
                {
                    if (vdmprotcolVersion.vdmCmdType_QC == VDM_CMD_Type_QC.RESP_ACK)
                    {
                        PDOElement protocolVersion = null;
                        for (int i = 1; i < vdmprotcolVersion.PdoList.Count; i++)
                        {
                            protocolVersion = vdmprotcolVersion.PdoList[i].GetPDOElement(PDOEnum.Charger_Protocol_Version, "");
                            // Only version 3 passes; a value of 2 or 4 is graded Unknown.
                            if (protocolVersion.ParamValue == 3)
                            {
                                tempVdmvalidation.UpdateTestResult(TestResult.Pass);
                                tempVdmvalidation.UpdateTestDesc("Quick-Charge Protocol Version", -1);
                            }
                            else
                            {
                                tempVdmvalidation.UpdateTestResult(TestResult.Unknown);
                                tempVdmvalidation.UpdateTestDesc("UUT failed to set valid Quick-Charge Protocol Version", -1);
                            }
                        }
                    }
                    else
                    {
                        tempVdmvalidation.UpdateTestResult(TestResult.Unknown);
                        tempVdmvalidation.UpdateTestDesc("UUT sent NACK message in Response to VDM: " + vdmprotcolVersion.vdmCmd.DeclaredName(), -1);
                    }
                }
            }
            catch (Exception)
            {
                // Unlike the Charger Type check, this log entry carries only the method name, not
                // the exception text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC4 - IOP --->> Validate_QC4_IOP_ProtocolTypeVDM()");
            }
            return 0;
        }



        /// <summary>
        /// Runs one loaded-temperature sweep and returns the case and connector readings in a
        /// TempConfig. CurrentPercentageToLoad must equal 0.90 or 0.30 exactly, since it is
        /// compared with ==. Any other value skips both sweeps and returns two empty lists. For a
        /// valid load, each list ends with 11 readings: ten 6-step rounds plus one 60-step round.
        /// </summary>
        public TempConfig GetTempcaseValues(double CurrentPercentageToLoad = 1, double InitConnTemp = 0, double InitCaseTemp = 0)
        {

            List<double> Caseresult = new List<double>();
            List<double> Connresult = new List<double>();

            int LoadvalueUpdate = 0;


            // LoadvalueUpdate only feeds the description text. An input of 0.90 gives 90 and 0.30
            // gives 30, so the messages read "[90 % ]" or "[30 % ]".
            if (CurrentPercentageToLoad == 0.90)
            {
                LoadvalueUpdate = 90;

            }
            else if (CurrentPercentageToLoad == 0.30)
            {
                LoadvalueUpdate = 30;
            }


            double LoadVal = CurrentPercentageToLoad;
            // PsReady is true only for the first load step of a sweep and false for every later
            // one, including the final 60-step call.
            bool PsReady = true;
            TempWidIndex obj_TempWidIndex = null;

            TempConfig res;
            if (CurrentPercentageToLoad == 0.90)
            {
                // Source capabilities are read from the current CC-line capture once before the
                // sweep and reused for every load step.
                List<PsTestSelection> srccap_ls = ObjQC4.UpdatedSrcCap_IOP(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);
                // Runs ten rounds, i = 1 to 10. The description's elapsed time is i * 6, so round
                // 1 says 6 seconds and round 10 says 60 seconds.
                for (int i = 1; i < 11; i++)
                {
                    // Before each load step, ObjQC4.m_LastTempVdmIndex is set to the current
                    // capture length, so the factory holds the position where that step's traffic
                    // begins.
                    ObjQC4.m_LastTempVdmIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                    // The case result object receives the load step's outcome. LoadVal is the load
                    // fraction (0.90 in this branch), and 6 is the per-round value that the
                    // description counts as six more seconds.
                    ObjQC4.LoadCurrentAndRequestVdms(TempValidation_CASE_Connector_90, srccap_ls, 6, PsReady, LoadVal);
                    obj_TempWidIndex = ObjQC4.Validate_QC4_VdmSeq(TempValidation_CASE_Connector_90, msglist, "UUT's reponse for charger case temperature after applying load [" + LoadvalueUpdate + " % ] for " + (i * 6) + " seconds contains : ", VDM_CMD_QC.REQ_CHARGER_CASE_TEMPERATURE, -1, true);
                    // One case and one connector reading are appended per round, in step order.
                    // Index k of each list therefore belongs to round k + 1, and index 10 to the
                    // final step.
                    Caseresult.Add(obj_TempWidIndex.Temperature);
                    obj_TempWidIndex = ObjQC4.Validate_QC4_VdmSeq(TempValidation_Connector_90, msglist, "UUT's reponse for charger connector temperature after applying load [" + LoadvalueUpdate + " % ] for " + (i * 6) + " seconds contains : ", VDM_CMD_QC.REQ_CHARGER_CONNECTOR_TEMPERATURE, -1, true);
                    Connresult.Add(obj_TempWidIndex.Temperature);
                    // The adaptor voltage reply is checked each round against
                    // Sub_VoltageatConnector, but no value is kept from it.
                    ObjQC4.Validate_QC4_VdmSeq(Sub_VoltageatConnector, msglist, "Adopter Voltage VDM-5v", VDM_CMD_QC.REQ_ADAPTOR_VOLTAGE, -1, false);

                    PsReady = false;
                }
                ObjQC4.m_LastTempVdmIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                // The final step passes 60 with PsReady false, and its descriptions say "2 minute"
                // instead of a seconds count.
                ObjQC4.LoadCurrentAndRequestVdms(TempValidation_CASE_Connector_90, srccap_ls, 60, false, LoadVal);
                obj_TempWidIndex = ObjQC4.Validate_QC4_VdmSeq(TempValidation_CASE_Connector_90, msglist, "UUT's reponse for charger case temperature after applying load [" + LoadvalueUpdate + " % ] for 2 minute contains : ", VDM_CMD_QC.REQ_CHARGER_CASE_TEMPERATURE, -1, true);
                Caseresult.Add(obj_TempWidIndex.Temperature);
                obj_TempWidIndex = ObjQC4.Validate_QC4_VdmSeq(TempValidation_Connector_90, msglist, "UUT's reponse for charger connector temperature after applying load [" + LoadvalueUpdate + " % ] for 2 minute contains : ", VDM_CMD_QC.REQ_CHARGER_CONNECTOR_TEMPERATURE, -1, true);
                Connresult.Add(obj_TempWidIndex.Temperature);
                ObjQC4.Validate_QC4_VdmSeq(Sub_VoltageatConnector, msglist, "Adopter Voltage VDM-5v", VDM_CMD_QC.REQ_ADAPTOR_VOLTAGE, -1, false);


            }
            else if (CurrentPercentageToLoad == 0.30)
            {
                // The 30 % branch repeats the 90 % sequence step for step, using the _30 result
                // objects and LoadVal 0.30.
                List<PsTestSelection> srccap_ls = ObjQC4.UpdatedSrcCap_IOP(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);
                for (int i = 1; i < 11; i++)
                {
                    ObjQC4.m_LastTempVdmIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                    ObjQC4.LoadCurrentAndRequestVdms(TempValidation_CASE_Connector_30, srccap_ls, 6, PsReady, LoadVal);
                    obj_TempWidIndex = ObjQC4.Validate_QC4_VdmSeq(TempValidation_CASE_Connector_30, msglist, "UUT's reponse for charger case temperature after applying load [" + LoadvalueUpdate + " % ] for " + (i * 6) + " seconds contains : ", VDM_CMD_QC.REQ_CHARGER_CASE_TEMPERATURE, -1, true);
                    Caseresult.Add(obj_TempWidIndex.Temperature);
                    obj_TempWidIndex = ObjQC4.Validate_QC4_VdmSeq(TempValidation_Connector_30, msglist, "UUT's reponse for charger connector temperature after applying load [" + LoadvalueUpdate + " % ] for " + (i * 6) + " seconds contains : ", VDM_CMD_QC.REQ_CHARGER_CONNECTOR_TEMPERATURE, -1, true);
                    Connresult.Add(obj_TempWidIndex.Temperature);
                    ObjQC4.Validate_QC4_VdmSeq(Sub_VoltageatConnector, msglist, "Adopter Voltage VDM-5v", VDM_CMD_QC.REQ_ADAPTOR_VOLTAGE, -1, false);
                    PsReady = false;
                }
                ObjQC4.m_LastTempVdmIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                ObjQC4.LoadCurrentAndRequestVdms(TempValidation_CASE_Connector_30, srccap_ls, 60, false, LoadVal);
                obj_TempWidIndex = ObjQC4.Validate_QC4_VdmSeq(TempValidation_CASE_Connector_30, msglist, "UUT's reponse for charger case temperature after applying load [" + LoadvalueUpdate + " % ] for 2 minute contains : ", VDM_CMD_QC.REQ_CHARGER_CASE_TEMPERATURE, -1, true);
                Caseresult.Add(obj_TempWidIndex.Temperature);
                obj_TempWidIndex = ObjQC4.Validate_QC4_VdmSeq(TempValidation_Connector_30, msglist, "UUT's reponse for charger connector temperature after applying load [" + LoadvalueUpdate + " % ] for 2 minute contains : ", VDM_CMD_QC.REQ_CHARGER_CONNECTOR_TEMPERATURE, -1, true);
                Connresult.Add(obj_TempWidIndex.Temperature);
                ObjQC4.Validate_QC4_VdmSeq(Sub_VoltageatConnector, msglist, "Adopter Voltage VDM-5v", VDM_CMD_QC.REQ_ADAPTOR_VOLTAGE, -1, false);
            }

            // For load values other than 0.90 and 0.30, both lists are empty here.
            res = new TempConfig(Caseresult, Connresult);
            return res;
        }



        /// <summary>
        /// This method used to Validate Increment and Decrement
        /// </summary>
        /// <param name="ObjTempConfi"></param>
        /// <param name="LoadPercentage"></param>
        public void ValidateIncrementDecremnet_TempCase(TempConfig ObjTempConfi, int LoadPercentage)
        {
            // Walks adjacent pairs of readings from a TempConfig. LoadPercentage 90 compares each
            // reading with the next for equal or higher values, 30 for equal or lower values, and
            // any other value does nothing.
            List<double> arrCaseResult = new List<double>();
            List<double> arrConnresult = new List<double>();
            // The catch is empty, so any exception ends the method silently without a log entry.
            try
            {

                arrCaseResult = ObjTempConfi.ChargerCaseTemp;
                int Case_ListCount = arrCaseResult.Count;

                arrConnresult = ObjTempConfi.ChargerCaseTemp;
                int Conn_ListCount = arrConnresult.Count;

                if (LoadPercentage == 90)
                {
                    for (int index = 0; index < Case_ListCount; index++)
                    {
                        double caseTemp = arrCaseResult[index];
                        double nextCaseTemp = arrCaseResult[index + 1];

                        // nextCaseTemp - 2 >= caseTemp holds for a rise of at least 2, for example
                        // 25 followed by 27.
                        if (nextCaseTemp > caseTemp || (nextCaseTemp == caseTemp || nextCaseTemp - 2 >= caseTemp))
                        {
                        }
                    }

                    for (int index = 0; index < Conn_ListCount; index++)
                    {
                        double connTemp = arrConnresult[index];
                        double nextConnTemp = arrConnresult[index + 1];

                        if (nextConnTemp > connTemp || nextConnTemp == connTemp || nextConnTemp - 2 >= connTemp)
                        {
                        }
                    }
                }
                else if (LoadPercentage == 30)
                {
                    for (int index = 0; index < Case_ListCount; index++)
                    {
                        double caseTemp = arrCaseResult[index];
                        double nextCaseTemp = arrCaseResult[index + 1];

                        // nextCaseTemp - 2 <= caseTemp holds whenever the next reading is at most
                        // 2 above the current one, for example 25 then 27, or 25 then 24.
                        if (nextCaseTemp < caseTemp || (nextCaseTemp == caseTemp || nextCaseTemp - 2 <= caseTemp))
                        {
                        }

                    }

                    for (int index = 0; index < Conn_ListCount; index++)
                    {
                        double connTemp = arrConnresult[index];
                        double nextConnTemp = arrConnresult[index + 1];

                        if (nextConnTemp < connTemp || nextConnTemp == connTemp || nextConnTemp - 2 <= connTemp)
                        {
                        }

                    }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// This method ConfigureFwData.
        /// </summary>
        /// <returns></returns>
        public double ConfigureFwData()
        {
            //Configure FW Group Msgs
            msggrp.cfgType = FwMsgCfgType.MsgCfg;
            // Sends the current msggrp as a QC message group, stops PD, then has ObjCommonConfi
            // verify execution against the group's message count. These are the same three steps
            // Validate performs first.
            objTester.ConfigGroupMsgs(msggrp, FwMsgGroupCategory.QCMsgGroup);
            objTester.SetControllerConfiguration(ControllerConfigEnum.PdStop);
            ObjCommonConfi.VerifyIfFwConfigurationExecuted(msggrp.msgList.Count);
            return 0;
        }


        /// <summary>
        /// This method used to Check Whether testcase can be executed or not
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool result = false;
            try
            {
                IsTesterUFP = false;
                ControllerStatus controlStatus = objTester.ReadControllerStatus();
                // Takes the first entry of the helper's static source PDO list. An empty list
                // throws, and the exception is reported through ExceptionHandle under
                // MethodCategory.Configure.
                List<PsTestSelection> SrcCap = QC4_IOP_Helper.SrcPDOList;

                //Request source power.
                ObjCommonConfi.objTester.RequestPacketSetting((USbRegCode)0xD5, (uint)(SrcCap[0].PsIndex + 1), SrcCap[0].Current, SrcCap[0].CurrentAmp * 0.95, true, true, true, true, Request_Cfg_Type.RAW_MODE_CONFIG, true, true, false, false);
                // The request passes CurrentAmp scaled by 0.95 (3 A gives 2.85 A) at position
                // PsIndex + 1 (PsIndex 0 gives position 1). WaitFor(1000) then pauses before the
                // group is rebuilt.
                ObjCommonConfi.WaitFor(1000);

                // Tester communication is off while msggrp is replaced and is switched back on at
                // the end of the try. An exception in between leaves it off.
                objTester.IsTesterCommEn = false;
                // A fresh group replaces the previous one, so repeated Configure calls do not
                // stack duplicate messages.
                msggrp = new FwMsgGrp();

                //Get Status 
                FwMsgCfg cfgMsgGrp = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                // TxTimer 300 is set only on the Get_Status entry; the VDM entries keep FwMsgCfg's
                // default.
                cfgMsgGrp.TxTimer = 300;
                // Get_Status passes 0 as the third header argument and carries no payload, while
                // each VDM passes 1 and carries one 32-bit word.
                cfgMsgGrp.UpdateHeader(MsgType.Get_Status, 2, 0, false);
                msggrp.msgList.Add(cfgMsgGrp);

                //Req Charger Case temp
                FwMsgCfg cfgMsgGrp3 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                // All five VDM entries share the same header and differ only in their payload
                // word. They are queued in the order added here.
                cfgMsgGrp3.UpdateHeader(MsgType.VDM, 2, 1, false);
                cfgMsgGrp3.UpdatePayload(new List<uint> { 0x05C61003u });
                msggrp.msgList.Add(cfgMsgGrp3);

                //Req Charger Connector Temp
                FwMsgCfg cfgMsgGrp4 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                cfgMsgGrp4.UpdateHeader(MsgType.VDM, 2, 1, false);
                cfgMsgGrp4.UpdatePayload(new List<uint> { 0x05C60B03u });
                msggrp.msgList.Add(cfgMsgGrp4);

                //Req Charger Voltage At Connector
                FwMsgCfg cfgMsgGrp5 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                cfgMsgGrp5.UpdateHeader(MsgType.VDM, 2, 1, false);
                cfgMsgGrp5.UpdatePayload(new List<uint> { 0x05C60603u });
                msggrp.msgList.Add(cfgMsgGrp5);

                //Req Charger Type
                FwMsgCfg cfgMsgGrp6 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                cfgMsgGrp6.UpdateHeader(MsgType.VDM, 2, 1, false);
                cfgMsgGrp6.UpdatePayload(new List<uint> { 0x05C60C03u });
                msggrp.msgList.Add(cfgMsgGrp6);

                //Charger Protocol Version 
                FwMsgCfg cfgMsgGrp7 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                cfgMsgGrp7.UpdateHeader(MsgType.VDM, 2, 1, false);
                cfgMsgGrp7.UpdatePayload(new List<uint> { 0x05C60E03u });
                msggrp.msgList.Add(cfgMsgGrp7);

                objTester.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                result = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configure);
            }
            return result;
        }

        /// <summary>
        /// This method used to Validate the VDM responses
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // Each response-time check overwrites result, so it holds only the outcome of the last
            // check that ran.
            bool result = false;
            try
            {
                double charger_case_temp_result = 0;
                double charger_case_load_result = 0;
                double charger_case_adopter_result = 0;
                double Connector_case_temp_result = 0;
                double Connector_case_load_result = 0;
                double Connector_case_adopter_result = 0;
                double Charger_case_temp_30result = 0;
                double Charger_case_temp_90result = 0;
                double Charger_connector_temp_30result = 0;
                double Charger_connector_temp_90result = 0;


                double Charger_case_temp_30_result = 0;
                double Charger_case_temp_30_30result = 0;
                double Charger_case_temp_30_60result = 0;
                double Charger_case_temp_30_90result = 0;
                double Charger_case_temp_30_120result = 0;

                int LastVdmIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                /////////////////////////// Initial Check ////////////////////////////////////
                msggrp.cfgType = FwMsgCfgType.MsgCfg;
                // Sends the group built in Configure, stops PD and confirms execution, then
                // assigns the CC-line capture to msglist. The sequence checks and both payload
                // checks read msglist.
                objTester.ConfigGroupMsgs(msggrp, FwMsgGroupCategory.QCMsgGroup);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PdStop);
                ObjCommonConfi.VerifyIfFwConfigurationExecuted(msggrp.msgList.Count);
                msglist = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                bool drsFound = true;

                // CheckDRS decides the whole run: without a DR swap in the capture, none of the
                // VDM checks run and vdmChecks is marked Unknown.
                drsFound = objHelper.CheckDRS(ObjTestCaseDetails.TestResultObject, msglist, true);

                if (drsFound)
                {
                    // Each VDM is checked the same way: the request (Q) must be followed by an ACK
                    // (A). Only when ValidateQCmsg_VDMmsgSeq accepts the pair is the response time
                    // checked, against a limit of 15.
                    ValidateMsgSeq vdmSeqQ = new ValidateMsgSeq(VDM_CMD_QC.REQ_CHARGER_CASE_TEMPERATURE, VDM_CMD_Type_QC.REQUEST_MSG, true, 0);
                    ValidateMsgSeq vdmSeqA = new ValidateMsgSeq(VDM_CMD_QC.REQ_CHARGER_CASE_TEMPERATURE, VDM_CMD_Type_QC.RESP_ACK, false, 0);
                    if (objHelper.ValidateQCmsg_VDMmsgSeq(Sub_VdmChargerCase, msglist, vdmSeqQ, vdmSeqA, true, false, true, false, true))
                    {
                        result = objHelper.ValidateResponseTime_VDMmsg_QC(Sub_VdmChargerCase, msglist, vdmSeqQ, vdmSeqA, 15);
                    }

                    vdmSeqQ = new ValidateMsgSeq(VDM_CMD_QC.REQ_CHARGER_CONNECTOR_TEMPERATURE, VDM_CMD_Type_QC.REQUEST_MSG, true, 0);
                    vdmSeqA = new ValidateMsgSeq(VDM_CMD_QC.REQ_CHARGER_CONNECTOR_TEMPERATURE, VDM_CMD_Type_QC.RESP_ACK, false, 0);
                    if (objHelper.ValidateQCmsg_VDMmsgSeq(Sub_VdmChargerConn, msglist, vdmSeqQ, vdmSeqA, true, false, true, false, true))
                    {
                        result = objHelper.ValidateResponseTime_VDMmsg_QC(Sub_VdmChargerConn, msglist, vdmSeqQ, vdmSeqA, 15);
                    }

                    vdmSeqQ = new ValidateMsgSeq(VDM_CMD_QC.REQ_ADAPTOR_VOLTAGE, VDM_CMD_Type_QC.REQUEST_MSG, true, 0);
                    vdmSeqA = new ValidateMsgSeq(VDM_CMD_QC.REQ_ADAPTOR_VOLTAGE, VDM_CMD_Type_QC.RESP_ACK, false, 0);
                    if (objHelper.ValidateQCmsg_VDMmsgSeq(Sub_VoltageatConnector, msglist, vdmSeqQ, vdmSeqA, true, false, true, false, true))
                    {
                        result = objHelper.ValidateResponseTime_VDMmsg_QC(Sub_VoltageatConnector, msglist, vdmSeqQ, vdmSeqA, 15);
                    }

                    // Charger Type and Protocol Version add a payload check after the timing
                    // check. That check runs only if the ACK sequence was accepted.
                    vdmSeqQ = new ValidateMsgSeq(VDM_CMD_QC.CHARGER_TYPE, VDM_CMD_Type_QC.REQUEST_MSG, true, 0);
                    vdmSeqA = new ValidateMsgSeq(VDM_CMD_QC.CHARGER_TYPE, VDM_CMD_Type_QC.RESP_ACK, false, 0);
                    if (objHelper.ValidateQCmsg_VDMmsgSeq(Sub_ChargerType, msglist, vdmSeqQ, vdmSeqA, true, false, true, false, true))
                    {
                        result = objHelper.ValidateResponseTime_VDMmsg_QC(Sub_ChargerType, msglist, vdmSeqQ, vdmSeqA, 15);
                        Validate_QC4_IOP_ChargerTypeVDM(Sub_ChargerType);
                    }


                    vdmSeqQ = new ValidateMsgSeq(VDM_CMD_QC.CHARGER_PROTOCOL_VERSION, VDM_CMD_Type_QC.REQUEST_MSG, true, 0);
                    vdmSeqA = new ValidateMsgSeq(VDM_CMD_QC.CHARGER_PROTOCOL_VERSION, VDM_CMD_Type_QC.RESP_ACK, false, 0);
                    if (objHelper.ValidateQCmsg_VDMmsgSeq(Sub_ChargerProtocolVersion, msglist, vdmSeqQ, vdmSeqA, true, false, true, false, true))
                    {
                        result = objHelper.ValidateResponseTime_VDMmsg_QC(Sub_ChargerProtocolVersion, msglist, vdmSeqQ, vdmSeqA, 15);
                        Validate_QC4_IOP_ProtocolTypeVDM(Sub_ChargerProtocolVersion);
                    }




                    // These are the initial temperatures, taken before any load. A Temperature of
                    // -1 in both is treated below as no response.
                    TempWidIndex ChargerCaseTemp = ObjQC4.Validate_QC4_VdmSeq(Sub_VdmChargerCase, msglist, "UUT's reponse for charger case temperature contains : ", VDM_CMD_QC.REQ_CHARGER_CASE_TEMPERATURE, -1, true);
                    TempWidIndex ChargerConnTemp = ObjQC4.Validate_QC4_VdmSeq(Sub_VdmChargerConn, msglist, "UUT's reponse for charger connector temperature contains : ", VDM_CMD_QC.REQ_CHARGER_CONNECTOR_TEMPERATURE, -1, true);
                    double Check_VDM_Fails = 0;
                    // A Fail in either temperature sub-result sends the later branch down the NACK
                    // path, which fails all four load results without running a sweep.
                    if (Sub_VdmChargerCase.TestResult == TestResult.Fail || Sub_VdmChargerConn.TestResult == TestResult.Fail)
                    {
                        Check_VDM_Fails = 1;
                    }


                    // The adaptor voltage reply is read with the last flag false, whereas the
                    // temperature reads pass true.
                    ObjQC4.Validate_QC4_VdmSeq(Sub_VoltageatConnector, msglist, "Adopter Voltage VDM-5v", VDM_CMD_QC.REQ_ADAPTOR_VOLTAGE, -1, false);

                    ///////////////////////////////////////////////// Validating VDM Temperature For Charger Case ///////////////////////////////////////
                    TempConfig ObjTempConfi = ObjQC4.Validate_VDM_Temp_FaultIncrement_IOP(Sub_VdmChargerCase, Sub_VdmChargerConn);

                    // A null TempConfig leaves only a description on the test case result. No
                    // sub-results are added to vdmChecks, although vdmChecks itself is still
                    // attached below.
                    if (ObjTempConfi == null)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Check the Temperature during without load", -1);
                    else
                    {
                        List<double> Caseresult_WithoutLoad = ObjTempConfi.ChargerCaseTemp;
                        double caseresult = 0, caseres = 0, casresgreat = 0;
                        // GetDataFromLIST yields three values from the readings.
                        // ValidateVDM_TempWithOutLoad receives them in the order second, first,
                        // third, and the third is kept as the no-load reference for the with-load
                        // grading.
                        ObjQC4.GetDataFromLIST(ObjTempConfi.ChargerCaseTemp, out caseresult, out caseres, out casresgreat);

                        //////////////////////////////////// Without Temp Case 
                        obj_IOPHelper.ValidateVDM_TempWithOutLoad(caseres, caseresult, casresgreat, WithoutTempValidation, true);
                        charger_case_temp_result = casresgreat;

                        List<double> Connresult_WithoutLoad = ObjTempConfi.ConnectorTemp;
                        double resultConn = 0, resConn = 0, resGreaterthanConn = 0;
                        ObjQC4.GetDataFromLIST(ObjTempConfi.ConnectorTemp, out resultConn, out resConn, out resGreaterthanConn);
                        // The same call grades the connector readings. Its last argument is true
                        // for case readings and false for connector readings.
                        obj_IOPHelper.ValidateVDM_TempWithOutLoad(resConn, resultConn, resGreaterthanConn, WithoutTempValidation, false);
                        Connector_case_temp_result = resGreaterthanConn;

                        // Voltage At Connector
                        List<PsTestSelection> srccap_ls = ObjQC4.UpdatedSrcCap_IOP(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);
                        // Voltage at the connector is checked across all fixed PDOs of freshly
                        // read source capabilities, before and independently of the load sweeps.
                        ObjQC4.Validate_VDM_VoltageAtConnector_AllFixedPDOs_IOP(Sub_VoltageatConnector, srccap_ls);



                        ////////////////////////////////////////////// Test Case //////////////////////////////////////////////
                        if (Check_VDM_Fails != 1)
                        {
                            // If either initial reading is missing, all four load results become
                            // Unknown and the sweeps are skipped.
                            if (ChargerCaseTemp == null || ChargerConnTemp == null)
                            {

                                vdmChecks.UpdateTestResult(TestResult.Unknown);
                                vdmChecks.UpdateTestDesc("UUT's did not respond for charger case temperature and connector temperature request vdm", -1);
                                TempValidation_CASE_Connector_90.UpdateTestResult(TestResult.Unknown);
                                TempValidation_CASE_Connector_30.UpdateTestResult(TestResult.Unknown);
                                TempValidation_Connector_90.UpdateTestResult(TestResult.Unknown);
                                TempValidation_Connector_30.UpdateTestResult(TestResult.Unknown);
                            }
                            else if (ChargerCaseTemp.Temperature == -1 && ChargerConnTemp.Temperature == -1)
                            {
                                // Both readings at -1 also skip the sweeps, but here the four load
                                // results are left as they were.
                                vdmChecks.UpdateTestResult(TestResult.Unknown);
                                vdmChecks.UpdateTestDesc("UUT's did not respond for charger case temperature and connector temperature request vdm", -1);
                            }
                            else
                            {
                                // The sweeps run if at least one initial reading is valid; each
                                // valid reading is logged at Error level.
                                if (ChargerCaseTemp.Temperature != -1)
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"InitCaseTemp  - {ChargerCaseTemp.Temperature}");
                                if (ChargerConnTemp.Temperature != -1)
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"InitConnTemp  - {ChargerConnTemp.Temperature}");

                                // The 90 % sweep runs first and the 30 % sweep second, with
                                // WaitFor(500) between them.
                                ObjTempConfi = GetTempcaseValues(0.90, ChargerConnTemp.Temperature, ChargerCaseTemp.Temperature);
                                List<double> Caseresult = ObjTempConfi.ChargerCaseTemp;
                                charger_case_load_result = 0;
                                Charger_case_temp_30result = 0;
                                Charger_case_temp_90result = 0;
                                // For the 90 % case readings, the outputs go first to
                                // charger_case_load_result, second to Charger_case_temp_30result
                                // and third to Charger_case_temp_90result. The third is also
                                // copied to charger_case_adopter_result.
                                ObjQC4.GetDataFromLIST(ObjTempConfi.ChargerCaseTemp, out charger_case_load_result, out Charger_case_temp_30result, out Charger_case_temp_90result);
                                charger_case_adopter_result = Charger_case_temp_90result;


                                List<double> Connresult = ObjTempConfi.ConnectorTemp;
                                Connector_case_load_result = 0;
                                Charger_connector_temp_30result = 0;
                                Charger_connector_temp_90result = 0;

                                // For the 90 % connector readings, the outputs go to
                                // Connector_case_load_result, Charger_connector_temp_30result and
                                // Charger_connector_temp_90result. The third is copied to
                                // Connector_case_adopter_result.
                                ObjQC4.GetDataFromLIST(ObjTempConfi.ConnectorTemp, out Connector_case_load_result, out Charger_connector_temp_30result, out Charger_connector_temp_90result);
                                Connector_case_adopter_result = Charger_connector_temp_90result;

                                ObjCommonConfi.WaitFor(500);

                                ObjTempConfi = GetTempcaseValues(0.30, ChargerConnTemp.Temperature, ChargerCaseTemp.Temperature);
                                List<double> Caseresult_30 = ObjTempConfi.ChargerCaseTemp;

                                Charger_case_temp_30_result = 0;

                                Charger_case_temp_30_30result = 0;

                                Charger_case_temp_30_60result = 0;

                                // For the 30 % case readings, the outputs go to
                                // Charger_case_temp_30_result, Charger_case_temp_30_30result and
                                // Charger_case_temp_30_60result. The third is copied to
                                // charger_case_adopter_30result.
                                ObjQC4.GetDataFromLIST(ObjTempConfi.ChargerCaseTemp, out Charger_case_temp_30_result, out Charger_case_temp_30_30result, out Charger_case_temp_30_60result);
                                double charger_case_adopter_30result = Charger_case_temp_30_60result;


                                List<double> Connresult_30 = ObjTempConfi.ConnectorTemp;
                                Charger_case_temp_30_90result = 0;

                                Charger_case_temp_30_120result = 0;

                                double Charger_connector_temp_30_30result = 0;
                                double Charger_connector_temp_30_60result = 0;

                                // For the 30 % connector readings, the outputs go to
                                // Charger_case_temp_30_90result, Charger_case_temp_30_120result
                                // and Charger_connector_temp_30_30result. The third is then copied
                                // to Charger_connector_temp_30_60result.
                                ObjQC4.GetDataFromLIST(ObjTempConfi.ConnectorTemp, out Charger_case_temp_30_90result, out Charger_case_temp_30_120result, out Charger_connector_temp_30_30result);
                                Charger_connector_temp_30_60result = Charger_connector_temp_30_30result;



                                // After the two result objects come the third outputs of no-load
                                // case, 90 % case, 30 % case, no-load connector, 90 % connector
                                // and 30 % connector. Then come the first and second outputs of 90
                                // % case, 90 % connector, 30 % case and 30 % connector.
                                obj_IOPHelper.ValidateVDM_TempWithLoad(TempValidation_charger_Case, TempValidation_charger_Connector,
                                    charger_case_temp_result, charger_case_adopter_result, charger_case_adopter_30result,
                                    Connector_case_temp_result, Connector_case_adopter_result, Charger_connector_temp_30_60result,
                                    charger_case_load_result, Charger_case_temp_30result, Connector_case_load_result, Charger_connector_temp_30result,
                                    Charger_case_temp_30_result, Charger_case_temp_30_30result, Charger_case_temp_30_90result, Charger_case_temp_30_120result);
                                // The without-load grade and both with-load grades are nested
                                // under TempValidation.
                                TempValidation.AddTest(WithoutTempValidation);
                                TempValidation.AddTest(TempValidation_charger_Case);
                                TempValidation.AddTest(TempValidation_charger_Connector);

                            }
                        }

                        else

                        {
                            // NACK path: the four load results are failed without running any
                            // sweep.
                            vdmChecks.UpdateTestResult(TestResult.Fail);
                            vdmChecks.UpdateTestDesc("UUT's respond with NACK for charger case temperature and connector temperature request vdm", -1);
                            TempValidation_CASE_Connector_90.UpdateTestResult(TestResult.Fail);
                            TempValidation_CASE_Connector_30.UpdateTestResult(TestResult.Fail);
                            TempValidation_Connector_90.UpdateTestResult(TestResult.Fail);
                            TempValidation_Connector_30.UpdateTestResult(TestResult.Fail);
                        }


                        // The nine sub-results are attached in a fixed order: case with its 90 %
                        // and 30 % results, connector with its two, then voltage, charger type and
                        // protocol version.
                        vdmChecks.AddTest(Sub_VdmChargerCase);
                        vdmChecks.AddTest(TempValidation_CASE_Connector_90);
                        vdmChecks.AddTest(TempValidation_CASE_Connector_30);

                        vdmChecks.AddTest(Sub_VdmChargerConn);
                        vdmChecks.AddTest(TempValidation_Connector_90);
                        vdmChecks.AddTest(TempValidation_Connector_30);
                        vdmChecks.AddTest(Sub_VoltageatConnector);
                        vdmChecks.AddTest(Sub_ChargerType);
                        vdmChecks.AddTest(Sub_ChargerProtocolVersion);
                    }
                }
                else
                {
                    // Without a DR swap, no VDM sub-results are attached and the description asks
                    // for the capture to be checked.
                    vdmChecks.UpdateTestResult(TestResult.Unknown);
                    vdmChecks.UpdateTestDesc("DR-Swap message is not found, Verify the protocol capture and re-run if required", -1);
                    result = false;
                }
                // vdmChecks is attached whether or not the DR swap was found, so the report always
                // has the top-level entry unless an exception came first.
                ObjTestCaseDetails.TestResultObject.AddTest(vdmChecks);

            }
            catch (Exception ex)
            {
                // On an exception, the factory reports it under MethodCategory.Validate, and the
                // result object is returned as far as it had been filled.
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Validate);
            }

            return ObjTestCaseDetails.TestResultObject;
        }


        #endregion


    }
}
