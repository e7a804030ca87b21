/*
 * Runs a power check on a device with one or two USB PD source ports. For each source offer it
 * negotiates a contract, puts an electronic load on the port at the offer's full current, and
 * records the measurements. With two ports the check runs in two halves. First, port A is the main
 * port and steps through its offers while port B is held at its first offer. Then the tester
 * returns to 5 V, re-attaches port B, and repeats with port B as main while port A is held at its
 * last offer. Per-offer results are added as children of per-port results and also appended to the
 * shared ModuleHelper measurement lists. The finally block switches the loads off and detaches
 * port B on every exit, including early returns and exceptions.
 */
using AppFrameWork;
using NorveVo;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.TBT;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        /// <summary>
        /// Pass or fail is written into PwrTestResult and its child results. displayName is passed
        /// to each attach step and prefixes the two per-port result names. testCaseEnum prefixes
        /// every per-offer result name.
        /// </summary>
        public bool TBT_4_3_Power_Check_UUT_Sleep_Mode_Multi_Port_Execution(PDTestResult PwrTestResult, string displayName, string testCaseEnum)
        {
            // Starts false and is only ever reassigned false below, so every path returns false.
            // Callers read the outcome from PwrTestResult.
            bool bResult = false;
            // These are declared outside the try so the catch block can still add whichever
            // per-port results were created before an exception. On the single-port path they stay
            // null.
            PDTestResult TestResult_portA = null, TestResult_portB = null;
            try
            {
                // Only exactly Dual_Port takes the two-port path. Every other PortCount value goes
                // to the single-port branch, while the finally block tests with >= Dual_Port.
                if (ModuleHelper.TbtPortNo == PortCount.Dual_Port)
                {
                    // These out targets are shared by every request check in both halves. Of them,
                    // only epr_rdo is read afterwards, to time-stamp load commands.
                    PDMessage spr_rdo = null, epr_rdo = null, rd_typeC = null;
                    // The per-offer result for port A is rebuilt on each offer that gets a
                    // request. In the second half, port A's side results are built inside the port
                    // B loop.
                    PDTestResult div_result_portA = null;
                    // The per-offer result for port B. It stays null until a side or main port B
                    // result is first built, and it is passed on in that state.
                    PDTestResult div_result_portB = null;
                    // Both halves report into these two parents: the first into TestResult_portA,
                    // the second into TestResult_portB. They are added to the caller's result only
                    // at the end or in the catch block.
                    TestResult_portA = new PDTestResult(displayName + "_CCLine_MainPortA_SidePortB", "");
                    TestResult_portB = new PDTestResult(displayName + "_CCLine_MainPortB_SidePortA", "");
                    // The row counter handed to ReadLoadOnHostPortA, which returns the next value.
                    // It is also incremented for each skipped zero-voltage port A offer.
                    int idx = 0;
                    // Running indexes stored with each entry in objportAdatalst and
                    // objportBdatalst. The port A index also advances for skipped offers. Neither
                    // index is reset between the two halves.
                    int iEloadForPortA_index = 0; int iEloadportB_index = 0;
                    // The row counter for ReadLoadOnHostPortB, carried through both halves and
                    // updated from its return value.
                    int iPortB_Cnt = 0;
                    // Each flag makes the side port attach only once per half: port B in the first
                    // half, port A in the second.
                    bool isPortBAttached = false, isPortAAttached = false;

                    // Both lists receive one entry per loaded offer, so they are emptied first to
                    // keep entries from an earlier run out of this run.
                    ModuleHelper.objportAdatalst.Clear();
                    ModuleHelper.objportBdatalst.Clear();
                    // A failed attach ends the run at once. The port A result is marked FAIL and
                    // added to the caller's result, and the finally block still releases the
                    // loads.
                    ReturnStatus objStatus = AttachPortA(displayName);
                    if (!objStatus.Status)
                    {
                        TestResult_portA.UpdateTestResult(TestResult.FAIL);
                        TestResult_portA.UpdateTestDesc("[Main]Port A: PD-Contract not negotiated", -1, false);
                        AddTestResult(PwrTestResult, TestResult_portA);
                        return bResult;
                    }
                    // Validation writes its own outcome into TestResult_portA. If it fails, the
                    // whole port A half is skipped but the port B half below still runs.
                    if (m_multiPortHelper.Validate_DUT_Attach(TestResult_portA, 1))
                    {
                        // The latest port A capabilities decide whether offers are requested
                        // through the EPR or the SPR path. When they are not EPR, a Get_Source_Cap
                        // is sent and the capabilities are read again so the PDO list matches a
                        // fresh advertisement.
                        PDMessage obj_port_A_DPM = m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);
                        if (obj_port_A_DPM.msgType != MsgType.EPR_Source_Capabilities)
                        {
                            objtester.SendCommand(new PDCommandParameter(MsgType.GetSourceCap_V3_0, SOP_TYPE.SOP, VDM_CMD.DSP, 0));
                        }
                        obj_port_A_DPM = m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);

                        // An empty port A offer list fails the port A half with a description and
                        // moves straight on to the transition into the port B half.
                        if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                        {
                            // The true argument selects port A as the main port. When this returns
                            // false no offer is tested, no per-offer results are added, and the
                            // EPR exit check after the loop is skipped.
                            bool bMinPDO_Pass = ModuleHelper.MinPDOPwr(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, TestResult_portA);
                            if (bMinPDO_Pass)
                            {                                
                                for (int idxPorA = 0; idxPorA < ModuleHelper.SourcePDOs_PortA.Count; idxPorA++)
                                {
                                    // Entries at 0 V or below are not requested, but the counters
                                    // still advance so later entries keep their positions. For
                                    // example, with offers 5 V, 0 V and 20 V that all succeed, 5 V
                                    // is recorded with index 0, the 0 V entry moves the index to
                                    // 2, and 20 V is recorded with index 2.
                                    if (ModuleHelper.SourcePDOs_PortA[idxPorA].Voltage <= 0)
                                    {
                                        idx++;
                                        iEloadForPortA_index++;                                        
                                    }
                                    else
                                    {
                                        // In this method SetPort_Communication(true) comes before
                                        // every port A request and load step, and
                                        // SetPort_Communication(false) before every port B one.
                                        SetPort_Communication(true);
                                        List<PDMessage> Lstms = null;
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.slot2, $"PortA EPR/SPR : {obj_port_A_DPM.msgType.DeclaredName()}");
                                        // The EPR path names the result with PsIndex as-is and
                                        // requests by list position plus one. After a fixed 8
                                        // second wait it checks the reply against PsIndex.
                                        if (obj_port_A_DPM.msgType == MsgType.EPR_Source_Capabilities)
                                        {
                                            div_result_portA = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + ModuleHelper.SourcePDOs_PortA[idxPorA].PsIndex.ToString() + "_" + ModuleHelper.SourcePDOs_PortA[idxPorA].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortA[idxPorA].Current.ToString("#0.##") + "A", "");
                                            Send_EPRRequest(obj_port_A_DPM, idxPorA + 1);
                                            objComm.WaitFor(8000);
                                            Lstms = m_multiPortHelper.GetUpdatedMsgList(1);
                                            objStatus = m_multiPortHelper.EPRGetRequestPacket_PortAWithoutCurrentValidation(Lstms,
                                            ModuleHelper.SourcePDOs_PortA[idxPorA].PsIndex,
                                            out spr_rdo,
                                            out epr_rdo,
                                            out rd_typeC, 0, 0);
                                        }                                        
                                        else if (obj_port_A_DPM.msgType == MsgType.Source_Capabilities)
                                        {
                                            // The SPR path names and checks with PsIndex + 1,
                                            // while SendPortARequest takes the zero-based list
                                            // position. For example, PsIndex 2 gives "PDO#3". If
                                            // the capabilities are neither type, objStatus and
                                            // div_result_portA keep their earlier values.
                                            div_result_portA = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + (ModuleHelper.SourcePDOs_PortA[idxPorA].PsIndex + 1) + "_" + ModuleHelper.SourcePDOs_PortA[idxPorA].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortA[idxPorA].Current.ToString("#0.##") + "A", "");

                                            SendPortARequest(idxPorA);

                                            Lstms = m_multiPortHelper.GetUpdatedMsgList(1);
                                            objStatus = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(Lstms,
                                            ModuleHelper.SourcePDOs_PortA[idxPorA].PsIndex + 1,
                                            out spr_rdo,
                                            out epr_rdo,
                                            out rd_typeC, 0, 0);
                                        }
                                            
                                        // A failed main request skips all loading for this offer.
                                        // ValidateRequestAMS then records the reply analysis on
                                        // the port A offer result.
                                        if (objStatus.Status)
                                        {
                                            SetPort_Communication(true);

                                            // The asserted load is the offer's full current, so a
                                            // 20 V 3 A offer asserts 3 A. Every load step in this
                                            // method uses the same 0.1 duty cycle, and it is
                                            // stored with the measurement.
                                            double dAssert = ModuleHelper.SourcePDOs_PortA[idxPorA].Current;
                                            double dDutyCycle = 0.1;
                                            m_multiPortHelper.EloadConfiguration_PortA(true, dAssert, true, false, dDutyCycle, false, false);

                                            // The main port waits defaulteLoadDuration after its
                                            // load is set, while side-port loads wait
                                            // eLoadDuration.
                                            objComm.WaitFor(defaulteLoadDuration);
                                            // This entry stores PsIndex unadjusted. The
                                            // single-port branch stores PsIndex + 1.
                                            ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[idxPorA].PsIndex, ModuleHelper.SourcePDOs_PortA[idxPorA].Voltage, ModuleHelper.SourcePDOs_PortA[idxPorA].Current, iEloadForPortA_index, dDutyCycle));
                                            iEloadForPortA_index++;

                                            // Only the first port A offer whose request succeeds
                                            // attaches port B. Later offers assume port B is still
                                            // attached and re-request its first offer on each
                                            // iteration.
                                            if (!isPortBAttached)//main pdo is on PortA
                                            {
                                                // The flag is set right after attaching, whatever
                                                // validation returns, so a failed side attach is not
                                                // retried. Later offers go to the else branch, whose
                                                // First() throws InvalidOperationException if the
                                                // port B list is empty, and that exception is
                                                // handled by the catch block.
                                                AttachPortB(displayName, false);
                                                isPortBAttached = true;
                                                PDTestResult m_TestResult1 = new PDTestResult("Main PortA and Side PortB", "");
                                                // This result only carries the validation outcome
                                                // and is never added anywhere. On failure the port A
                                                // parent is marked FAIL instead.
                                                if (m_multiPortHelper.Validate_DUT_Attach(m_TestResult1, 2))
                                                {
                                                    // Port B capabilities are refreshed before its offer
                                                    // is chosen, so the held side offer comes from port
                                                    // B's own current advertisement.
                                                    objtester.SendCommand(new PDCommandParameter(MsgType.GetSourceCap_V3_0, SOP_TYPE.SOP, VDM_CMD.DSP, 0));

                                                    PDMessage obj_port_B_DPM = m_multiPortHelper.UpdatePDOFromLatestCapabilities(2, true);
                                                    if (ModuleHelper.SourcePDOs_PortB.Count > 0)
                                                    {                                               
                                                        // The side port is always held at its first listed
                                                        // offer. Index 0 below names the same entry.
                                                        PsTestSelection obj_PsTestSelection = ModuleHelper.SourcePDOs_PortB.First();
                                                        SetPort_Communication(false);//comm off 0x04
                                                        int objIndex = obj_PsTestSelection.PsIndex;

                                                        div_result_portB = new PDTestResult(testCaseEnum + "_Port_B_PDO#" + (ModuleHelper.SourcePDOs_PortB[0].PsIndex + 1) + "_" + ModuleHelper.SourcePDOs_PortB[0].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortB[0].Current.ToString("#0.##") + "A", "");

                                                        //Send request for Port B
                                                        SendPortBRequest(objIndex, false);
                                                        // The port B reply is checked against the held
                                                        // offer's PsIndex + 1, using port B's message list
                                                        // (port 2).
                                                        Lstms = m_multiPortHelper.GetUpdatedMsgList(2);
                                                        objStatus = m_multiPortHelper.GetRequestPacket_PortBWithoutCurrentValidation(Lstms,
                                                        obj_PsTestSelection.PsIndex + 1,
                                                        out spr_rdo,
                                                        out epr_rdo, 0);

                                                        if (objStatus.Status)
                                                        {
                                                            // epr_rdo from the side request time-stamps the load
                                                            // command used by the measurement.
                                                            m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(epr_rdo, 0);

                                                            SetPort_Communication(false);

                                                            // Port A's load from the main offer is still
                                                            // asserted here, so both ports are loaded while the
                                                            // readings below are taken.
                                                            double dAssertPortB = obj_PsTestSelection.Current;
                                                            dDutyCycle = 0.1;
                                                            m_multiPortHelper.EloadConfiguration_PortB(true, dAssertPortB, true, false, dDutyCycle, false, false);

                                                            objComm.WaitFor(eLoadDuration);

                                                            // The side entry gets the next port B index. That
                                                            // index also continues into the second half.
                                                            ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(obj_PsTestSelection.PsIndex, obj_PsTestSelection.Voltage, obj_PsTestSelection.Current, iEloadportB_index, dDutyCycle));
                                                            iEloadportB_index++;

                                                            //Read Load assertion for BMC,BPC, CLC and CRC
                                                            m_multiPortHelper.GetLastEloadAssertionCommand(false, dAssertPortB, true);

                                                            //Validation for BMC,BPC, CLC and CRC at side port
                                                            iPortB_Cnt = ReadLoadOnHostPortB(div_result_portB, iPortB_Cnt, objIndex, dAssertPortB, false);

                                                            //Validation for BMC,BPC, CLC and CRC at Slave port
                                                            idx = ReadLoadOnHostPortA(div_result_portA, idx, idxPorA, dAssert, false);

                                                            // This runs after both ports are read, so neither
                                                            // load is still asserted when the next offer is
                                                            // requested.
                                                            DisableLoadInPortB_PortA(false, true);
                                                        }
                                                        else
                                                        {
                                                            // A failed side request is analysed against the side
                                                            // offer position, and no loads are read for this
                                                            // offer.
                                                            ValidateRequestAMS(Lstms, div_result_portB, obj_PsTestSelection.PsIndex + 1);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A side attach that fails validation marks the port
                                                    // A parent FAIL. The main offers still continue,
                                                    // through the else branch.
                                                    TestResult_portA.UpdateTestResult(TestResult.FAIL);
                                                    TestResult_portA.UpdateTestDesc("[Side]Port B: PD-Contract not negotiated", -1, false);
                                                }
                                            }
                                            else//side pdo is on the PortA
                                            {
                                                // Later offers reuse port B's first offer without
                                                // re-attaching or re-reading its capabilities. Only
                                                // a fresh request is sent, so port B's contract is
                                                // renewed alongside each main offer.
                                                PsTestSelection obj_PsTestSelection = ModuleHelper.SourcePDOs_PortB.First();
                                                SetPort_Communication(false);//comm off 0x04
                                                int objIndex = obj_PsTestSelection.PsIndex;

                                                div_result_portB = new PDTestResult(testCaseEnum + "_Port_B_PDO#" + (ModuleHelper.SourcePDOs_PortB[0].PsIndex + 1) + "_" + ModuleHelper.SourcePDOs_PortB[0].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortB[0].Current.ToString("#0.##") + "A", "");

                                                //Send request for Port B                           
                                                SendPortBRequest(objIndex, false);
                                                Lstms = m_multiPortHelper.GetUpdatedMsgList(2);
                                                objStatus = m_multiPortHelper.GetRequestPacket_PortBWithoutCurrentValidation(Lstms,
                                                obj_PsTestSelection.PsIndex + 1,
                                                out spr_rdo,
                                                out epr_rdo, 0);

                                                // On failure here no reply analysis is recorded. The
                                                // side result just built is still added below.
                                                if (objStatus.Status)
                                                {
                                                    m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(epr_rdo, 0);

                                                    SetPort_Communication(false);

                                                    // As in the attach branch, both loads are on during
                                                    // the readings that follow.
                                                    double dAssertPortB = obj_PsTestSelection.Current;
                                                    dDutyCycle = 0.1;
                                                    m_multiPortHelper.EloadConfiguration_PortB(true, dAssertPortB, true, false, dDutyCycle, false, false);
                                                    objComm.WaitFor(eLoadDuration);
                                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(obj_PsTestSelection.PsIndex, obj_PsTestSelection.Voltage, obj_PsTestSelection.Current, iEloadportB_index, dDutyCycle));
                                                    iEloadportB_index++;

                                                    //Read Load assertion for BMC,BPC, CLC and CRC
                                                    m_multiPortHelper.GetLastEloadAssertionCommand(false, dAssertPortB, true);

                                                    //Validation for BMC,BPC, CLC and CRC at side port
                                                    iPortB_Cnt = ReadLoadOnHostPortB(div_result_portB, iPortB_Cnt, objIndex, dAssertPortB, false);
                                                    //Validation for BMC,BPC, CLC and CRC at Slave port
                                                    idx = ReadLoadOnHostPortA(div_result_portA, idx, idxPorA, dAssert, false);

                                                    DisableLoadInPortB_PortA(false, true);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The main request failed, so the reply is analysed
                                            // against the main offer's PsIndex + 1. Both results
                                            // are still added below.
                                            ValidateRequestAMS(Lstms, div_result_portA, ModuleHelper.SourcePDOs_PortA[idxPorA].PsIndex + 1);
                                        }

                                        // Both results are added to port A's parent for each offer
                                        // above 0 V. The side result is passed exactly as held,
                                        // which is null if no side result was ever built.
                                        AddTestResult(TestResult_portA, div_result_portA);
                                        AddTestResult(TestResult_portA, div_result_portB);
                                    }
                                }
                                // This check uses the last entry in the list. A last offer of 28 V
                                // gives 28 > 21, so the EPR exit message is sent. A last offer of
                                // 20 V sends nothing.
                                if (ModuleHelper.SourcePDOs_PortA[ModuleHelper.SourcePDOs_PortA.Count - 1].Voltage > 21)
                                    c2EprObjTester.SendEPRExitMessage();
                            }
                        }
                        else
                        {
                            // An empty port A offer list fails only the port A half. The
                            // transition and the port B half still run.
                            TestResult_portA.UpdateTestDesc("Port A PDO list not updated. Please check capture", -1, false);
                            TestResult_portA.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // Port A validation failed, so this half is abandoned but the port B half
                        // below still runs.
                        bResult = false;
                    }

                    // Moving from the first half to the second: with port A selected, the loads
                    // are dropped (EPD only) and the tester returns to 5 V. Then, with port B
                    // selected, the loads are dropped again and port B is detached and re-attached
                    // so it negotiates afresh as the main port.
                    SetPort_Communication(true);
                    if (FWAppObj.FWHost.ApplicationType == AppType.EPD)
                    {
                        objComm.objTester.ConfigEload(false, null);
                    }

                    // The return to 5 V is issued while port A communication is selected, and the
                    // 500 ms wait gives it time before switching to port B.
                    objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.EPR_BACK_TO_5V_MODE);
                    objComm.WaitFor(500);

                    SetPort_Communication(false);
                    //After SPR exit
                    if (FWAppObj.FWHost.ApplicationType == AppType.EPD)
                    {
                        objComm.objTester.ConfigEload(false, null);
                    }

                    // Detaching, waiting 500 ms and re-attaching gives port B a fresh contract,
                    // with no side load left over from the first half.
                    m_multiPortHelper.SimulateDetach_PortB();
                    objComm.WaitFor(500);//spr exit
                    AttachPortB(displayName, false);

                    // The second half's validation outcome goes into TestResult_portB. If it
                    // fails, no port B offers are tested.
                    if (m_multiPortHelper.Validate_DUT_Attach(TestResult_portB, 2))
                    {
                        // A Get_Source_Cap is always sent here, whatever the message type, before
                        // port B's offers are read.
                        objtester.SendCommand(new PDCommandParameter(MsgType.GetSourceCap_V3_0, SOP_TYPE.SOP, VDM_CMD.DSP, 0));

                        PDMessage port_B_DPM = m_multiPortHelper.UpdatePDOFromLatestCapabilities(2, true);
                        if (ModuleHelper.SourcePDOs_PortB.Count > 0)
                        {
                            // The false argument selects port B as the main port. If this returns
                            // false the loop is skipped and no second-half per-offer results are
                            // added.
                            bool bMinPDO_Pass = ModuleHelper.MinPDOPwr(false, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, TestResult_portB);
                            if (bMinPDO_Pass)
                            {
                                // Unlike port A, no zero-voltage entries are skipped here, so
                                // every listed port B offer is requested.
                                for (int idxPorB = 0; idxPorB < ModuleHelper.SourcePDOs_PortB.Count; idxPorB++)
                                {                            
                                    SetPort_Communication(false);
                                    div_result_portB = new PDTestResult(testCaseEnum + "_Port_B_PDO#" + (ModuleHelper.SourcePDOs_PortB[idxPorB].PsIndex + 1) + "_" + ModuleHelper.SourcePDOs_PortB[idxPorB].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortB[idxPorB].Current.ToString("#0.##") + "A", "");

                                    // The request uses the zero-based list position, and the reply
                                    // is checked on port B's message list against PsIndex + 1.
                                    SendPortBRequest(idxPorB, false);
                                    List<PDMessage> Lstms = m_multiPortHelper.GetUpdatedMsgList(2);
                                    objStatus = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(
                                        Lstms,
                                        ModuleHelper.SourcePDOs_PortB[idxPorB].PsIndex + 1,
                                        out spr_rdo,
                                        out epr_rdo,
                                        out rd_typeC, 0, 0);

                                    if (objStatus.Status)
                                    {
                                        SetPort_Communication(false);
                                        // The main port B load is the offer's full current and
                                        // stays on while port A's side load is added.
                                        double dAssert = ModuleHelper.SourcePDOs_PortB[idxPorB].Current;
                                        double dDutyCycle = 0.1;
                                        m_multiPortHelper.EloadConfiguration_PortB(true, dAssert, true, false, dDutyCycle, false, false);

                                        objComm.WaitFor(defaulteLoadDuration);
                                        // Because iEloadportB_index was not reset, this continues
                                        // after the first half's side entries. For example, after
                                        // 3 side steps the first main port B step is recorded with
                                        // index 3.
                                        ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[idxPorB].PsIndex, ModuleHelper.SourcePDOs_PortB[idxPorB].Voltage, ModuleHelper.SourcePDOs_PortB[idxPorB].Current, iEloadportB_index, dDutyCycle));
                                        iEloadportB_index++;

                                        // Only the first port B offer whose request succeeds
                                        // attaches port A as the side port.
                                        if (!isPortAAttached)//port-B
                                        {
                                            // The flag is set whatever validation returns, so
                                            // later port B offers go to the else branch, which
                                            // holds port A at its last offer.
                                            AttachPortA(displayName, false, false, true);
                                            isPortAAttached = true;
                                            PDTestResult m_TestResult1 = new PDTestResult("Main PortB and Side PortA", "");
                                            if (m_multiPortHelper.Validate_DUT_Attach(m_TestResult1, 1))
                                            {
                                                // Port A capabilities are refreshed before its side
                                                // offer is chosen.
                                                objtester.SendCommand(new PDCommandParameter(MsgType.GetSourceCap_V3_0, SOP_TYPE.SOP, VDM_CMD.DSP, 0));

                                                PDMessage obj_port_A_DPM = m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);
                                                if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                                                {
                                                    // Port A is held at the last entry of its list.
                                                    // Last() throws if the list is empty, and the catch
                                                    // block handles that exception.
                                                    PsTestSelection obj = ModuleHelper.SourcePDOs_PortA.Last();
                                                    SetPort_Communication(true);
                                                    int objPorIndex = obj.PsIndex;

                                                    div_result_portA = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + (obj.PsIndex + 1) + "_" + obj.Voltage.ToString("#0.##") + "V_" + obj.Current.ToString("#0.##") + "A", "");

                                                    // Here SendPortARequest receives PsIndex, while the
                                                    // first half passes the list position idxPorA.
                                                    SendPortARequest(obj.PsIndex);

                                                    Lstms = m_multiPortHelper.GetUpdatedMsgList(1);
                                                    // The side reply is checked on port A's message list
                                                    // (port 1) against PsIndex + 1, without the trailing
                                                    // zero argument used elsewhere.
                                                    objStatus = m_multiPortHelper.GetRequestPacket_PortBWithoutCurrentValidation(Lstms,
                                                                                                        obj.PsIndex + 1,
                                                                                                        out spr_rdo,
                                                                                                        out epr_rdo);
                                                    if (objStatus.Status)
                                                    {
                                                        m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(epr_rdo, 0);

                                                        SetPort_Communication(true);

                                                        // Port B's main load is still asserted, so both
                                                        // ports are loaded for the two readings below.
                                                        double dAssertPortA = obj.Current;
                                                        dDutyCycle = 0.1;
                                                        m_multiPortHelper.EloadConfiguration_PortA(true, dAssertPortA, true, false, dDutyCycle, false, false);

                                                        objComm.WaitFor(eLoadDuration);
                                                        ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(obj.PsIndex, obj.Voltage, obj.Current, iEloadForPortA_index, dDutyCycle));
                                                        iEloadForPortA_index++;

                                                        // The true flag reads the last load command from
                                                        // port A's side, matching the side port of this
                                                        // half.
                                                        m_multiPortHelper.GetLastEloadAssertionCommand(true, dAssertPortA, true);

                                                        idx = ReadLoadOnHostPortA(div_result_portA, idx, objPorIndex, dAssertPortA, false);
                                                        // ReadLoadOnHostPortB gets the list position idxPorB
                                                        // and port B's asserted current.
                                                        iPortB_Cnt = ReadLoadOnHostPortB(div_result_portB, iPortB_Cnt, idxPorB, dAssert, false);

                                                        DisableLoadInPortB_PortA(false, true);
                                                        // The port B loop then continues to its next offer,
                                                        // with port A held at its last offer.
                                                    }
                                                    else
                                                    {
                                                        // A failed side request is analysed on the port A
                                                        // result, and no loads are read.
                                                        ValidateRequestAMS(Lstms, div_result_portA, obj.PsIndex + 1);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A side attach that fails validation marks the port
                                                // B parent FAIL. The loop still continues, through
                                                // the else branch.
                                                TestResult_portB.UpdateTestResult(TestResult.FAIL);
                                                TestResult_portB.UpdateTestDesc("[Side]Port B: PD-Contract not negotiated", -1, false);
                                            }
                                        }
                                        else
                                        {
                                            // Later port B offers reuse port A's last offer
                                            // without re-attaching or re-reading capabilities.
                                            // Only a new request is sent.
                                            PsTestSelection obj = ModuleHelper.SourcePDOs_PortA.Last();
                                            SetPort_Communication(true);
                                            int objPorIndex = obj.PsIndex;

                                            div_result_portA = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + (obj.PsIndex + 1) + "_" + obj.Voltage.ToString("#0.##") + "V_" + obj.Current.ToString("#0.##") + "A", "");

                                            SendPortARequest(obj.PsIndex);

                                            Lstms = m_multiPortHelper.GetUpdatedMsgList(1);
                                            objStatus = m_multiPortHelper.GetRequestPacket_PortBWithoutCurrentValidation(Lstms,
                                                                                                obj.PsIndex + 1,
                                                                                                out spr_rdo,
                                                                                                out epr_rdo);
                                            if (objStatus.Status)
                                            {
                                                m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(epr_rdo, 0);

                                                SetPort_Communication(true);

                                                double dAssertPortA = obj.Current;
                                                dDutyCycle = 0.1;
                                                m_multiPortHelper.EloadConfiguration_PortA(true, dAssertPortA, true, false, dDutyCycle, false, false);

                                                objComm.WaitFor(eLoadDuration);
                                                ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(obj.PsIndex, obj.Voltage, obj.Current, iEloadForPortA_index, dDutyCycle));
                                                iEloadForPortA_index++;

                                                m_multiPortHelper.GetLastEloadAssertionCommand(true, dAssertPortA, true);

                                                idx = ReadLoadOnHostPortA(div_result_portA, idx, objPorIndex, dAssertPortA, false);
                                                iPortB_Cnt = ReadLoadOnHostPortB(div_result_portB, iPortB_Cnt, idxPorB, dAssert, false);

                                                // Both loads are released after reading, before the
                                                // next port B offer is requested.
                                                DisableLoadInPortB_PortA(false, true);
                                            }
                                            else
                                            {
                                                ValidateRequestAMS(Lstms, div_result_portA, obj.PsIndex + 1);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The main port B request failed, so the reply is analysed
                                        // against that offer and no load is applied.
                                        ValidateRequestAMS(Lstms, div_result_portB, ModuleHelper.SourcePDOs_PortB[idxPorB].PsIndex + 1);
                                    }

                                    // Both results go into port B's parent. div_result_portA may
                                    // still hold the last first-half result if no second-half side
                                    // result was built.
                                    AddTestResult(TestResult_portB, div_result_portB);
                                    AddTestResult(TestResult_portB, div_result_portA);

                                }
                            }
                        }
                        else
                        {
                            // This half fails when port B's offer list is empty.
                            TestResult_portB.UpdateTestDesc("Port A PDO list not updated. Please check capture", -1, false);
                            TestResult_portB.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // Port B validation failed, so no second-half offers are tested.
                        bResult = false;
                    }


                    // The per-port parents reach the caller's result only here. An exception
                    // before this point leaves adding them to the catch block.
                    AddTestResult(PwrTestResult, TestResult_portA);
                    AddTestResult(PwrTestResult, TestResult_portB);

                }
                else
                {
                    // The single-port path reports straight into PwrTestResult, with no per-port
                    // parents.
                    int idx = 0;

                    // PDO collections are cleared before attaching so the offers tested come only
                    // from this attach.
                    m_multiPortHelper.ClearPDOCollections();
                    ModuleHelper.objportAdatalst.Clear();
                    // A failed attach marks the caller's result FAIL and returns. The finally
                    // block still releases the loads.
                    ReturnStatus returnstatus = AttachPortA(displayName, false);
                    if (!returnstatus.Status)
                    {
                        PwrTestResult.UpdateTestResult(TestResult.FAIL);
                        PwrTestResult.UpdateTestDesc("Port A: PD-Contract not negotiated", -1, false);
                        return bResult;
                    }
                    // If validation fails the method returns early, and the finally cleanup still
                    // runs.
                    if (m_multiPortHelper.Validate_DUT_Attach(PwrTestResult, 1))
                    {
                        PDMessage obj_port_A_DPM = m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);
                        // Unlike the two-port path, a 1000 ms wait follows the Get_Source_Cap
                        // before the capabilities are read again.
                        if (obj_port_A_DPM.msgType != MsgType.EPR_Source_Capabilities)
                        {
                            objtester.SendCommand(new PDCommandParameter(MsgType.GetSourceCap_V3_0, SOP_TYPE.SOP, VDM_CMD.DSP, 0));
                            objComm.WaitFor(1000);
                        }
                        obj_port_A_DPM = m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);

                        // If this fails, no offers are tested and PwrTestResult holds whatever
                        // MinPDOPwr and validation wrote.
                        bool bMinPDO_Pass = ModuleHelper.MinPDOPwr(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, PwrTestResult);
                        if (bMinPDO_Pass)
                        {
                            PDTestResult div_result_Adp = null;
                            // The channel list and the ADC model are prepared once and reused for
                            // every offer's reading.
                            List<LSADC_Channel> lstchannels = m_multiPortHelper.GetFilteredChannels(false);
                            double dPortVBUSVoltageADPApplied = 0;
                            double dPortCCVoltageADPApplied = 0;
                            double dPortVconnVoltageADPApplied = 0;
                            double dPortVconnCurrentADPApplied = 0;
                            TBTADCModel objADCADPApplied = new TBTADCModel();
                            PDMessage spr_rdoADPApplied = null;
                            PDMessage epr_rdoADPApplied = null;
                            PDMessage rd_typeCADPApplied = null;
                            List<PDMessage> Lstms = null;
                            for (int idxA = 0; idxA < ModuleHelper.SourcePDOs_PortA.Count; idxA++)
                            {
                                // Skipped offers advance only idx. The measurement entry below
                                // uses the list position idxA directly.
                                if (ModuleHelper.SourcePDOs_PortA[idxA].Voltage <= 0)
                                {
                                    idx++;
                                }
                                else
                                {
                                    int oldmscCount = objComm.GetMsgCount(1);
                                    if (obj_port_A_DPM.msgType == MsgType.EPR_Source_Capabilities)
                                    {
                                        // As in the two-port path, EPR result names use PsIndex
                                        // unchanged, and the request uses list position plus one.
                                        div_result_Adp = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + ModuleHelper.SourcePDOs_PortA[idxA].PsIndex + "_" + ModuleHelper.SourcePDOs_PortA[idxA].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortA[idxA].Current.ToString("#0.##") + "A", "");
                                        
                                        Send_EPRRequest(obj_port_A_DPM, idxA + 1);
                                        objComm.WaitFor(8000);
                                        Lstms = m_multiPortHelper.GetUpdatedMsgList(1);
                                        returnstatus = m_multiPortHelper.EPRGetRequestPacket_PortAWithoutCurrentValidation(Lstms,
                                    ModuleHelper.SourcePDOs_PortA[idxA].PsIndex,
                                    out spr_rdoADPApplied,
                                    out epr_rdoADPApplied,
                                    out rd_typeCADPApplied, 0, 0);
                                    }
                                    else if (obj_port_A_DPM.msgType == MsgType.Source_Capabilities)
                                    {
                                        div_result_Adp = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + (ModuleHelper.SourcePDOs_PortA[idxA].PsIndex + 1) + "_" + ModuleHelper.SourcePDOs_PortA[idxA].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortA[idxA].Current.ToString("#0.##") + "A", "");
                                        
                                        // The SPR request is built directly, with object position
                                        // PsIndex + 1 and the offer's current in both current
                                        // arguments. The giveback and capability-mismatch flags
                                        // come from ModuleHelper, and there is an 8 second wait
                                        // before the reply is read.
                                        objtester.RequestPacketSetting(USbRegCode.SPM_Request, (uint)(ModuleHelper.SourcePDOs_PortA[idxA].PsIndex + 1), ModuleHelper.SourcePDOs_PortA[idxA].Current, ModuleHelper.SourcePDOs_PortA[idxA].Current, ModuleHelper.EnableGivebackflagPortA, ModuleHelper.EnableCapMismatchPortA, false);                                        
                                        objComm.WaitFor(8000);
                                        Lstms = m_multiPortHelper.GetUpdatedMsgList(1);
                                        // Unlike the two-port checks, this one is also given the
                                        // offer's current along with its position.
                                        returnstatus = objComm.objHelper.GetRequestPacket(
                                            Lstms,
                                            ModuleHelper.SourcePDOs_PortA[idxA].PsIndex + 1,
                                            ModuleHelper.SourcePDOs_PortA[idxA].Current,
                                            0,
                                            out spr_rdoADPApplied,
                                            out epr_rdoADPApplied,
                                            out rd_typeCADPApplied, 0, 0);                                        
                                    }
                                    

                                    // On success one per-offer result is filled and added. On
                                    // failure only the parent is marked FAIL.
                                    if (returnstatus.Status)
                                    {
                                        m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(epr_rdoADPApplied, 0);
                                        double dAssert = ModuleHelper.SourcePDOs_PortA[idxA].Current;
                                        double dDutyCycle = 0.1; double dReadVBusInADP = 0; double dReadVConninADP = 0;

                                        // The load is the offer's full current at duty cycle 0.1,
                                        // and this path waits eLoadDuration rather than
                                        // defaulteLoadDuration.
                                        m_multiPortHelper.EloadConfiguration_PortA(true, dAssert, true, false, dDutyCycle, false, false);
                                        objComm.WaitFor(eLoadDuration);

                                        m_multiPortHelper.GetLastEloadAssertionCommand(true, dAssert, false);

                                        // This entry stores PsIndex + 1 and the list position
                                        // idxA, unlike the two-port entries, which store PsIndex
                                        // and a running index.
                                        ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[idxA].PsIndex+1, ModuleHelper.SourcePDOs_PortA[idxA].Voltage, ModuleHelper.SourcePDOs_PortA[idxA].Current, idxA, dDutyCycle));

                                        // The filtered ADC channels give VBUS voltage, CC voltage,
                                        // VCONN voltage and VCONN current, and the ADC model
                                        // object is filled for the grid row.
                                        m_multiPortHelper.ReadVBUS_VCONN_VoltCrnt_PortA(m_multiPortHelper.MovingAvgFilter(lstchannels, iMovFilter, true), out dPortVBUSVoltageADPApplied, out dPortCCVoltageADPApplied, out dPortVconnVoltageADPApplied, out dPortVconnCurrentADPApplied, objADCADPApplied);
                                        // The measured VBUS and VCONN voltages are adjusted by
                                        // AddHWDrop from the asserted current and duty cycle, each
                                        // using its own pair of channels.
                                        dPortVBUSVoltageADPApplied = m_multiPortHelper.AddHWDrop(dPortVBUSVoltageADPApplied, dAssert, dDutyCycle, LSADC_Channel.VbusSns_Bypass_Eload1_Pdrstn_AMS_OUT, LSADC_Channel.Eload1_CC1CC2_AMS_Out);
                                        dPortVconnVoltageADPApplied = m_multiPortHelper.AddHWDrop(dPortVconnVoltageADPApplied, dAssert, dDutyCycle, LSADC_Channel.Eload2CC1_EloadCC_Sel, LSADC_Channel.Byg2_Eload2_CC3);
                                        // Post-increment writes the row at the current idx and
                                        // then advances it. The slNo field advances the same way.
                                        // For example, after one skipped offer, idx 1 fills row 1
                                        // and becomes 2.
                                        TbtMeasurementsUpdate obj_resultrdo = m_multiPortHelper.UpdateVBUS_VCONNGridCell(div_result_Adp, idx++, iPortAInd, ModuleHelper.SourcePDOs_PortA[idxA].Voltage, ModuleHelper.SourcePDOs_PortA[idxA].Current, dPortVBUSVoltageADPApplied, dPortCCVoltageADPApplied, dPortVconnVoltageADPApplied, dPortVconnCurrentADPApplied, objADCADPApplied, false, slNo: slNo++);
                                        // Power is measured voltage times measured current. For
                                        // example, 20.05 V and 2.98 A give about 59.75 W.
                                        obj_resultrdo.VBus_PowerCalulation = obj_resultrdo.dMeasure_Vbus_V * obj_resultrdo.dMeasure_VBUS_crnt;
                                        obj_resultrdo.VCONN_PowerCalulation = obj_resultrdo.dMeasure_VCONN_Volt * obj_resultrdo.dMeasure_VCONN_crnt;

                                        // After the reading the load is set to 0 A. EPD keeps the
                                        // first argument true and other application types pass
                                        // false.
                                        if (FWAppObj.FWHost.ApplicationType == AppType.EPD)
                                            m_multiPortHelper.EloadConfiguration_PortA(true, 0.0, true, false, 1.5, false, true);
                                        else
                                            m_multiPortHelper.EloadConfiguration_PortA(false, 0.0, true, false, 1.5, false, true);

                                        #region Add Test result
                                        // Only offers whose request succeeds get a per-offer child
                                        // result.
                                        AddTestResult(PwrTestResult, div_result_Adp);
                                        #endregion
                                    }
                                    else
                                    {
                                        // A failed request marks the whole result FAIL without
                                        // adding a per-offer child.
                                        PwrTestResult.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        return bResult;
                    }
                }
            }
            catch (Exception ex)
            {
                // The controller's communication port is put back to CC1 before the finally
                // block's cleanup runs.
                BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.CC1;
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.slot1, "TBT_4_3_Power_Check_UUT_Sleep_Mode_Multi_Port_Execution()" + ex);
                // The whole result fails on any exception. The per-port parents, not yet added on
                // the two-port path, are attached if they were created.
                PwrTestResult.UpdateTestResult(TestResult.FAIL);
                if (TestResult_portA != null) AddTestResult(PwrTestResult, TestResult_portA);
                if (TestResult_portB != null) AddTestResult(PwrTestResult, TestResult_portB);
            }
            finally
            {
                // EPD cleanup repeats the transition steps: loads off and back to 5 V with port A
                // selected, then loads off with port B selected and port B detached.
                if (FWAppObj.FWHost.ApplicationType == AppType.EPD)
                {
                    SetPort_Communication(true);
                    objtester.ConfigEload(false, null);
                    objComm.WaitFor(500);//epr exit
                    objtester.SetControllerConfiguration(ControllerConfigEnum.EPR_BACK_TO_5V_MODE);
                    SetPort_Communication(false);
                    objtester.ConfigEload(false, null);


                    objComm.WaitFor(500);//spr exit                         
                    m_multiPortHelper.SimulateDetach_PortB();
                }
                else
                {
                    // Loads 1 and 3 are configured with zero values under the current comm port.
                    // On two or more ports, loads 4 and 2 are configured with CommPORT set to CC2,
                    // and CC1 is restored afterwards.
                    objtester.ConfigEload(1, 0, false, 0, false, 100);
                    objtester.ConfigEload(3, 0, false, 0, false, 100);
                    if (ModuleHelper.TbtPortNo >= PortCount.Dual_Port)
                    {
                        BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.CC2;
                        objtester.ConfigEload(4, 0, false, 0, false, 100);
                        objtester.ConfigEload(2, 0, false, 0, false, 100);
                        BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.CC1;
                    }
                    objtester.ConfigEload(false, null);

                    // Port B is detached on both application types, including after a single-port
                    // run.
                    m_multiPortHelper.SimulateDetach_PortB();
                }
                
            }
            // Reached after the finally block on normal completion. Early returns inside the try
            // also pass through the finally block.
            return bResult;
        }
    }
}
