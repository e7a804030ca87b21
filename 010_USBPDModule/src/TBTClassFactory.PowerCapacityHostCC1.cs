/*
 * Runs a Thunderbolt power-capacity check on a host device under test and records the results as
 * child results of the caller's PDTestResult. When the bench port is TestPort3 or higher, it uses
 * two ports. It attaches Port A, requests each of Port A's source PDOs in turn and applies load.
 * On the first successful request it attaches and validates Port B, then runs the side-port load
 * steps for that PDO and for the later ones. On lower ports it attaches Port A alone and requests
 * each PDO. It then measures VBUS and VCONN, first at no load and then at the PDO's full current,
 * and writes both readings to the grid. Both paths share the PDO lists in ModuleHelper,
 * m_multiPortHelper, objComm and objtester, and the finally block turns the electronic loads off
 * and detaches Port B however the method exits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using BeltaRex.C2Gen2;
using System.Windows.Forms;
using USB_PDModule.TBT;
using TestCaseHelper;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using Timer = System.Windows.Forms.Timer;

using System.Net.Sockets;
using Brivatra.Report.SignLib;
using Microsoft.AspNetCore.Http.Features;
using CalibLibrary;
using AppType = AppFrameWork.AppType;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        #region TBT USB3.2 Destination Power Capacity

        #region Main Host Initialization

        /// <summary>
        /// The outcome is reported through cc1MainHostTestResult, not through the returned bool.
        /// displayName prefixes the CC-line result name, and testCaseEnum prefixes each per-PDO
        /// result name.
        /// </summary>
        public bool TBT_5_2_Power_Capacity_Host_CC1_Execution(PDTestResult cc1MainHostTestResult, string displayName, string testCaseEnum)
        {
            bool retVal = false;
            // Declared outside the try so the catch block can still attach it. It stays null on
            // the single-port path, so the catch then adds nothing.
            PDTestResult ccLineResult = null;

            try
            {

                // Selects the two-port Port A/Port B procedure for TestPort3 and above. Any lower
                // port runs the single-port 5V3A procedure in the else branch.
                if (ModuleHelper.TbtPortNo >= USB_PD_TestBench_Ports.TestPort3)
                {
                    #region Transmitter
                    PDMessage PDReqmsg, CapMsg, hrstMsg;
                    PDTestResult testResult;
                    PDTestResult sinkResult;
                    // rowindex is the main grid row, and rowindex1 and rowindex2 are Port B rows.
                    // Each is returned or passed by ref so the next PDO continues from where the
                    // last one stopped.
                    int rowindex = 0;
                    int rowindex1 = 0;
                    int rowindex2 = 0;
                    // Threaded through every ReadLoadOnHostPortA call: each call returns the value
                    // that is passed into the next one.
                    int transmitCounterStatus = 0;


                    CapMsg = null;
                    PDReqmsg = null;
                    hrstMsg = null;

                    testResult = null;
                    sinkResult = null;

                    // For a displayName of "TBT", this result is named
                    // "TBT_CCLine_MainPortA_SidePortB". Every per-PDO result in this branch is
                    // attached under it.
                    ccLineResult = new PDTestResult(displayName + "_CCLine_MainPortA_SidePortB", "");

                    // Both port data lists are emptied before attaching, so entries from an
                    // earlier run are not mixed with this one.
                    ModuleHelper.objportAdatalst.Clear();
                    ModuleHelper.objportBdatalst.Clear();

                    // res is reused later to hold each PDO request's outcome.
                    var res = AttachPortA(displayName, true);
                    if (!res.Status)
                    {
                        ccLineResult.UpdateTestResult(TestResult.Failed);
                        ccLineResult.UpdateTestDesc("[Main]Port A: PD-Contract not negotiated");

                        // The CC-line result is attached to the parent before the early return.
                        // The finally block still runs and turns the loads off.
                        AddTestResult(cc1MainHostTestResult, ccLineResult);
                        return retVal;
                    }

                    // Checks the attach on port 1. If this fails, the else branch attaches
                    // ccLineResult as it stands and returns.
                    if (m_multiPortHelper.Validate_DUT_Attach(ccLineResult, 1))
                    {

                        // The msgType of the refreshed capabilities message decides, inside the
                        // loop, whether each PDO is requested through EPR or as a plain fixed
                        // request.
                        PDMessage upd_capmsg = m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);

                        // With an empty Port A PDO list, nothing is requested, and ccLineResult is
                        // marked failed below.
                        if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                        {
                            ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA,
                                                ModuleHelper.SourcePDOs_PortB, ccLineResult, "");

                            // Both meters are initialized and their connections opened once,
                            // before any PDO is requested.
                            if (ModuleHelper.IsDmmEnable == true)
                            {
                                string DmmResource = "USB0::0x2A8D::0x1401::MY57210661::0::INSTR";
                                string DmmResource_2 = "USB0::0x2A8D::0x1401::MY57224577::0::INSTR";

                                // For DMM1 Multimeter change DmmResource
                                m_multiPortHelper.InitializeDMM_1();
                                m_multiPortHelper.OpenDMMConnection_1(DmmResource);
                                // For DMM2 Multimeter change DmmResource_2
                                m_multiPortHelper.InitializeDMM_2();
                                m_multiPortHelper.OpenDMMConnection_2(DmmResource_2);
                            }

                            // A nullable status read from the VIF model. A null or non-YES value
                            // keeps the loop off the EPR request path.
                            Status? eprSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Supported_As_Src);
                            // Set once Port B has been attached, so Port B is attached at most
                            // once per run.
                            bool isPortBAttached = false;

                            for (int portAPdoIndex = 0; portAPdoIndex < ModuleHelper.SourcePDOs_PortA.Count; portAPdoIndex++)
                            {
                                // PDOs with a non-positive voltage are skipped entirely: no
                                // request, no grid row and no result.
                                if (ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Voltage <= 0.0)
                                    continue;

                                List<PDMessage> listAMSMessages = null;

                                // The returned index becomes the starting row for the next PDO's
                                // grid entry.
                                rowindex = m_multiPortHelper.Update_Host_And_Device_MainPortA_PDOstoGrid(rowindex, portAPdoIndex, false);
                               
                                // Called with true before each PDO request. The finally block uses
                                // the same call to choose which side's load it switches off.
                                SetPort_Communication(true);

                                // The EPR request is used only when the refreshed message is an
                                // Extended Capabilities message and the VIF reports EPR as
                                // supported. A plain Capabilities message takes the fixed-request
                                // branch.
                                if (upd_capmsg.msgType == MsgType.ExtendedCapabilitites && eprSupported == Status.YES)
                                {
                                    // The result name is built from the PDO, for example PsIndex
                                    // 2, 20 V, 5 A gives "<testCaseEnum>_Port_A_PDO#2_20V_5A". The
                                    // "#0.##" format drops trailing zeros, so 1.50 prints as
                                    // "1.5".
                                    testResult = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + ModuleHelper.SourcePDOs_PortA[portAPdoIndex].PsIndex + "_" + ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Current.ToString("#0.##") + "A", "");

                                    // Sends the EPR request with the loop position plus one. The
                                    // check that follows matches the captured request against
                                    // PsIndex.
                                    Send_EPRRequest(upd_capmsg, portAPdoIndex + 1 , false);
                                    // Gives the exchange time to complete before port 1's captured
                                    // message list is read.
                                    objComm.WaitFor(8000);                          
                                    listAMSMessages = m_multiPortHelper.GetUpdatedMsgList(1);
                                    res = m_multiPortHelper.EPRGetRequestPacket_PortAWithoutCurrentValidation(listAMSMessages, ModuleHelper.SourcePDOs_PortA[portAPdoIndex].PsIndex,
                                                                                                               out PDReqmsg, out CapMsg, out hrstMsg);
                                }
                                else if(upd_capmsg.msgType == MsgType.Capabilities)
                                {
                                    // In the fixed-request branch, both the result name and the
                                    // request check use PsIndex + 1.
                                    testResult = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + (ModuleHelper.SourcePDOs_PortA[portAPdoIndex].PsIndex + 1) + "_" +
                                        ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Current.ToString("#0.##") + "A"
                                        , "");
                                    // without EPR
                                    SendPortARequest(portAPdoIndex);
                                    objComm.WaitFor(8000);
                                    listAMSMessages = m_multiPortHelper.GetUpdatedMsgList(1);
                                    // Searches the captured list for the request, capability and
                                    // hard-reset messages. The outcome in res decides whether the
                                    // load steps run.
                                    res = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(listAMSMessages, ModuleHelper.SourcePDOs_PortA[portAPdoIndex].PsIndex + 1
                                                                                                       , out PDReqmsg, out CapMsg, out hrstMsg);
                                }

                                if (res.Status)
                                {
                                    double eloadValue = 0.0;

                                    // The load is first set to zero, then raised to the PDO's
                                    // rated current. For example, a 3 A PDO gives 0 A and then 3
                                    // A.
                                    ApplyLoadOnHostPortA(eloadValue);
                                    eloadValue = ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Current;
                                    ApplyLoadOnHostPortA(eloadValue);

                                    // Port B is attached and negotiated only once, during the
                                    // first Port A PDO whose request succeeds. Later PDOs reuse
                                    // that contract and only run the side-port load steps.
                                    if (!isPortBAttached)
                                    {
                                        // The return value of AttachPortB is not checked here.
                                        // Validate_DUT_Attach on port 2 decides whether the Port B
                                        // steps run.
                                        AttachPortB(displayName, false);
                                        // The flag is set before validation, so a failed Port B
                                        // attach is not retried. Later PDOs go to the else branch,
                                        // which depends only on the Port B PDO count.
                                        isPortBAttached = true;
                                        PDTestResult att = new PDTestResult("Main PortA and Side PortB", "");
                                        if (m_multiPortHelper.Validate_DUT_Attach(att, 2))
                                        {
                                            // Only a non-Info outcome from the Port B attach check
                                            // is copied onto the CC-line result.
                                            if (att != null && att.TestResult != TestResult.Info)
                                            {
                                                ccLineResult.UpdateTestResult(att.TestResult);
                                                ccLineResult.UpdateTestDesc(att.TestDesc);
                                            }
                                            // Refreshes port 2's PDO list, which the count check
                                            // and the minimum-PDO comparison below depend on.
                                            m_multiPortHelper.UpdatePDOFromLatestCapabilities(2, true);

                                                if (ModuleHelper.SourcePDOs_PortB.Count > 0)
                                            {
                                                // More Critical Port B Pdos should not be more than Port A Pdos for TBT Dev

                                                ModuleHelper.Validate_Thunderbolt_MinPDO(false, ModuleHelper.SourcePDOs_PortA,
                                                    ModuleHelper.SourcePDOs_PortB, ccLineResult, "");

                                                // Runs the Port B request and load steps. This
                                                // overwrites PDReqmsg, CapMsg and sinkResult and
                                                // advances both Port B row indexes.
                                                ExecuteAndValidateHostSidePortB(testCaseEnum, out PDReqmsg, out CapMsg, out sinkResult,
                                                                                ref rowindex1, ref rowindex2, false);

                                                // Port A is read while the load is applied, then
                                                // both loads are disabled, and Port A is read again
                                                // after a zero-load assertion. Both reads go into
                                                // the same testResult.
                                                transmitCounterStatus = ReadLoadOnHostPortA(testResult, transmitCounterStatus, portAPdoIndex, eloadValue, false);
                                                DisableLoadInPortA_PortB(false, true);

                                                eloadValue = 0;
                                                // Fetches the load assertion command with zero
                                                // current, so the second Port A read reflects the
                                                // no-load state.
                                                m_multiPortHelper.GetLastEloadAssertionCommand(false, eloadValue, true);
                                                transmitCounterStatus = ReadLoadOnHostPortA(testResult, transmitCounterStatus, portAPdoIndex, eloadValue, false);

                                                // Reads Port B starting at rowindex1 and stores the
                                                // returned row, so the next PDO's Port B rows follow
                                                // on.
                                                rowindex1 = ReadLoadOnHostPortB(sinkResult, rowindex1, 0, 0, false);
                                            }
                                        }
                                        else
                                        {
                                            ccLineResult.UpdateTestResult(TestResult.Failed);
                                            ccLineResult.UpdateTestDesc("[Side]Port B: PD-Contract not negotiated");
                                        }
                                    }
                                    else
                                    {
                                        // Later PDOs repeat the Port B steps without re-attaching
                                        // Port B. If Port B reported no PDOs, only the Port A
                                        // result is recorded.
                                        if (ModuleHelper.SourcePDOs_PortB.Count > 0)
                                        {
                                            ExecuteAndValidateHostSidePortB(testCaseEnum, out PDReqmsg, out CapMsg, out sinkResult,
                                                                    ref rowindex1, ref rowindex2, false);
                                            transmitCounterStatus = ReadLoadOnHostPortA(testResult, transmitCounterStatus, portAPdoIndex, eloadValue, false);
                                            DisableLoadInPortA_PortB(false, true);

                                            eloadValue = 0;
                                            m_multiPortHelper.GetLastEloadAssertionCommand(false, eloadValue, true);
                                            transmitCounterStatus = ReadLoadOnHostPortA(testResult, transmitCounterStatus, portAPdoIndex, eloadValue, false);

                                            // After the last Port A PDO, an EPR exit is sent only
                                            // when that PDO is above 21 V. For example, a final 28
                                            // V PDO triggers it, while a final 20 V PDO does not.
                                            if (portAPdoIndex == ModuleHelper.SourcePDOs_PortA.Count - 1 && ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Voltage > 21)
                                                c2EprObjTester.SendEPRExitMessage();

                                            rowindex1 = ReadLoadOnHostPortB(sinkResult, rowindex1, 0, 0, false);
                                        }
                                    }
                                }
                                else
                                {
                                    // On a failed request, the captured messages are checked
                                    // against the expected position, and the outcome is recorded
                                    // on this PDO's result.
                                    ValidateRequestAMS(listAMSMessages, testResult, ModuleHelper.SourcePDOs_PortA[portAPdoIndex].PsIndex + 1);
                                }

                                // Each PDO attaches its Port A result and the latest Port B result
                                // under the CC-line result.
                                AddTestResult(ccLineResult, testResult);
                                AddTestResult(ccLineResult, sinkResult);
                            }
                        }
                        else
                        {
                            ccLineResult.UpdateTestDesc("Port A PDO list not updated. Please check capture");
                            ccLineResult.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    else
                    {
                        AddTestResult(cc1MainHostTestResult, ccLineResult);
                        return retVal;
                    }

                    // The CC-line result is added to the parent once, after every PDO has run.
                    AddTestResult(cc1MainHostTestResult, ccLineResult);
                    #endregion
                }
                else
                {
                    #region 5V3A Validation
                    // red is the grid row for the next measurement, and slNo is the serial number
                    // shown with it. With two rows per PDO, the first PDO uses rows 0 and 1 and
                    // the second uses rows 2 and 3.
                    int red = 0;
                    int slNo = 1;

                    // Empties the stored PDO collections so this attach fills them fresh.
                    m_multiPortHelper.ClearPDOCollections();

                    var attachResult = AttachPortA(displayName, false);
                    if (!attachResult.Status)
                    {
                        cc1MainHostTestResult.UpdateTestResult(TestResult.Failed);
                        cc1MainHostTestResult.UpdateTestDesc("Port A: PD-Contract not negotiated");

                        // In this branch, an attach failure is marked directly on the parent
                        // result and no child result is added.
                        return retVal;
                    }

                    if (m_multiPortHelper.Validate_DUT_Attach(cc1MainHostTestResult, 1))
                    {
                        PDMessage upd_capmsg = m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);

                        // Writes the refreshed PDOs to the grid before any measurement rows are
                        // added.
                        m_multiPortHelper.UpdatedPDOtoGrid(true, false);

                        // An empty list ends the test. The check also ensures the last-element
                        // lookup after the loop has an element.
                        if(ModuleHelper.SourcePDOs_PortA.Count == 0)
                        {
                            cc1MainHostTestResult.UpdateTestResult(TestResult.Failed);
                            cc1MainHostTestResult.UpdateTestDesc("Port A: UUT couldn't sent 5V@3A");

                            return retVal;
                        }

                        // More Critical Port B Pdos should not be more than Port A Pdos for TBT Dev
                        ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA,
                                                ModuleHelper.SourcePDOs_PortB, cc1MainHostTestResult, "");


                        PDTestResult Result_PortA = null;
                        // The filtered channel set is fetched once and smoothed again for each
                        // measurement read.
                        var FilteredPortChannels = m_multiPortHelper.GetFilteredChannels();

                        double VBUS_Measured_Volt = 0.0;
                        double VBUS_Measured_Current = 0.0;
                        double VCONN_Measured_Volt = 0.0;
                        double VCONN_Measured_Current = 0.0;
                        // A single ADC model is reused, and each VBUS/VCONN read fills it again.
                        TBTADCModel VBUS_VCONN_ADC_Data_Model = new TBTADCModel();

                        PDMessage PDReqmsg_PortA = null;
                        PDMessage PDCapmsg_PortA = null;
                        PDMessage PDHrstmsg_PortA = null;

                        List<PDMessage> listAMSMessagesPortA = null;

                        Status? eprSupported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Supported_As_Src);

                        for (int portAPdoIndex = 0; portAPdoIndex < ModuleHelper.SourcePDOs_PortA.Count; portAPdoIndex++)
                        {
                            if (ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Voltage <= 0.0)
                                continue;

                            Result_PortA = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + ModuleHelper.SourcePDOs_PortA[portAPdoIndex].PsIndex + "_" + ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Current.ToString("#0.##") + "A", "");

                            objComm.GetMsgCount(1);

                            // The same EPR-or-fixed choice as the two-port path. Here the outcome
                            // goes into attachResult and the captured messages into the PortA
                            // variables.
                            if (upd_capmsg.msgType == MsgType.ExtendedCapabilitites && eprSupported == Status.YES)
                            {
                                Send_EPRRequest(upd_capmsg, portAPdoIndex + 1, false);
                                objComm.WaitFor(8000);
                                listAMSMessagesPortA = m_multiPortHelper.GetUpdatedMsgList(1);

                                attachResult = m_multiPortHelper.EPRGetRequestPacket_PortAWithoutCurrentValidation(listAMSMessagesPortA,
                                    ModuleHelper.SourcePDOs_PortA[portAPdoIndex].PsIndex, out PDReqmsg_PortA, out PDCapmsg_PortA, out PDHrstmsg_PortA);
                            }
                            else if (upd_capmsg.msgType == MsgType.Capabilities)
                            {
                                #region Fixed PDO
                                // Requests object position PsIndex + 1, with the PDO's current as
                                // both the operating and maximum current. The giveback and
                                // capability-mismatch flags come from ModuleHelper.
                                objtester.RequestPacketSetting(USbRegCode.PD_REQUEST, (uint)ModuleHelper.SourcePDOs_PortA[portAPdoIndex].PsIndex + 1,
                                                                                                   ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Current, ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Current,
                                                                                ModuleHelper.EnableGivebackflagPortA, ModuleHelper.EnableCapMismatchPortA, false, false);

                                objComm.WaitFor(8000);
                                listAMSMessagesPortA = m_multiPortHelper.GetUpdatedMsgList(1);

                                // Checks the captured request against the same position and the
                                // PDO's current. If the check fails, the PDO is marked failed
                                // below without any measurement.
                                attachResult = objComm.objHelper.GetRequestPacket(listAMSMessagesPortA,
                                    ModuleHelper.SourcePDOs_PortA[portAPdoIndex].PsIndex + 1, ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Current, 0,
                                    out PDReqmsg_PortA, out PDCapmsg_PortA, out PDHrstmsg_PortA);
                                #endregion
                            }


                            if (attachResult.Status)
                            {
                                #region 1 A Load Validation
                                // Marks the measurement start against the capability message, for
                                // the zero-load step.
                                m_multiPortHelper.UpdateMeasurementEloadCommandIndexAndTimeStamp(PDCapmsg_PortA, 0.0);
                                // All of these start at zero, so the first measurement is the
                                // no-load reading with no load term in the drop compensation.
                                double eloadValue = 0.0, vbusEloadTerm = 0.0, dmmVbusVolt = 0.0, dmmVconnVolt = 0.0;

                                // Enables the Port A load at 0 A, then waits the default load
                                // duration before reading.
                                m_multiPortHelper.EloadConfiguration_PortA(true, 0.0, true, false, 1.5);
                                objComm.WaitFor(defaulteLoadDuration);

                                m_multiPortHelper.GetLastEloadAssertionCommand(true, eloadValue, false);

                                m_multiPortHelper.ReadVBUS_VCONN_VoltCrnt_PortA(
                                    m_multiPortHelper.MovingAvgFilter(FilteredPortChannels, iMovFilter), out VBUS_Measured_Volt,
                                    out VBUS_Measured_Current, out VCONN_Measured_Volt, out VCONN_Measured_Current,
                                    VBUS_VCONN_ADC_Data_Model);

                                // Both VBUS and VCONN voltages are adjusted by AddHWDrop, using
                                // the applied load and the load term. At no load, both inputs are
                                // zero.
                                VBUS_Measured_Volt = m_multiPortHelper.AddHWDrop(VBUS_Measured_Volt, eloadValue, vbusEloadTerm, LSADC_Channel.USB1_VBUS_VOLT, LSADC_Channel.USB1_VBUS_CURRENT);
                                VCONN_Measured_Volt = m_multiPortHelper.AddHWDrop(VCONN_Measured_Volt, eloadValue, vbusEloadTerm, LSADC_Channel.USB1_VCONN_VOLT, LSADC_Channel.USB1_VCONN_CURRENT);

                                // Pre-validates the row at index red against the PDO voltage with
                                // 0 A expected. The result is handed to ManualDMMRead.
                                TbtMeasurementsUpdate updMsg = m_multiPortHelper.PreValidate(red,
                                                                                                    iPortAInd,
                                                                                                    ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Voltage,
                                                                                                    0.0,
                                                                                                    VBUS_Measured_Volt, VBUS_Measured_Current,
                                                                                                    VCONN_Measured_Volt, VCONN_Measured_Current,
                                                                                                    false, 0.0, 0.0, slNo, true);

                                // May fill dmmVbusVolt and dmmVconnVolt and update measuredSrc.
                                // isDMMWrite then decides which voltages reach the grid.
                                ManualDMMRead(updMsg, ref measuredSrc, vconnVoltage, red, VBUS_Measured_Volt, VBUS_Measured_Current,
                                    VCONN_Measured_Volt, VCONN_Measured_Current, portAPdoIndex, eloadValue, vbusEloadTerm,
                                    false, false, ref dmmVbusVolt, ref dmmVconnVolt);

                                // When isDMMWrite is set, the DMM voltages replace the ADC
                                // voltages in the grid row, while the currents still come from the
                                // ADC.
                                if (isDMMWrite == true)
                                {
                                    // red++ and slNo++ advance only after the row is written, so
                                    // the next row goes below this one.
                                    updMsg = m_multiPortHelper.UpdateVBUS_VCONNGridCell(Result_PortA, red++, iPortAInd,
                                            ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Voltage, 0.0,
                                             dmmVbusVolt, VBUS_Measured_Current, dmmVconnVolt, VCONN_Measured_Current, VBUS_VCONN_ADC_Data_Model, false, 0.0,
                                             0.0, slNo++, isDMMWrite);

                                    WriteDMMData(updMsg, dmmVbusVolt, dmmVconnVolt);
                                }
                                else
                                {
                                    updMsg = m_multiPortHelper.UpdateVBUS_VCONNGridCell(Result_PortA, red++, iPortAInd,
                                            ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Voltage, 0.0,
                                            VBUS_Measured_Volt, VBUS_Measured_Current, VCONN_Measured_Volt, VCONN_Measured_Current,
                                            VBUS_VCONN_ADC_Data_Model, false, 0.0,
                                             0.0, slNo++, isDMMWrite);

                                    // Power is volts times amps, for example 5.0 V × 1.0 A = 5.0
                                    // W. It is computed only on the ADC path, and the DMM path
                                    // passes its values to WriteDMMData.
                                    updMsg.VBus_PowerCalulation = updMsg.dMeasure_Vbus_V * updMsg.dMeasure_VBUS_crnt;
                                    updMsg.VCONN_PowerCalulation = updMsg.dMeasure_VCONN_Volt * updMsg.dMeasure_VCONN_crnt;
                                }

                                if (ModuleHelper.IsDmmEnable == true)
                                {
                                    // red has already moved past the row just written, so red - 1
                                    // addresses that row. For example, after writing row 0, red is
                                    // 1 and idx is 0.
                                    int idx = red - 1;
                                    double DMM_Measured_Voltage_1 = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_1();
                                    double DMM_Measured_Voltage_2 = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_2();
                                    m_multiPortHelper.UpdateDMM_To_Tbt_1(DMM_Measured_Voltage_1, idx, iPortAInd, false, "C2");
                                    m_multiPortHelper.UpdateDMM_To_Tbt_2(DMM_Measured_Voltage_2, idx, iPortAInd, false, "C2");
                                }
                                #endregion

                                #region Max Power Load Validation

                                // The full-load step loads at the PDO's rated current with a 0.3
                                // load term. The DMM values are reset so readings from the no-load
                                // step don't carry over.
                                eloadValue = ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Current;
                                vbusEloadTerm = 0.3;
                                dmmVbusVolt = 0.0;
                                dmmVconnVolt = 0.0;

                                m_multiPortHelper.EloadConfiguration_PortA(true, eloadValue, true, false, 1.5);
                                // The full-load step waits eLoadDuration, not the default duration
                                // used for the no-load step.
                                objComm.WaitFor(eLoadDuration);
                                m_multiPortHelper.GetLastEloadAssertionCommand(true, eloadValue, false);

                                m_multiPortHelper.ReadVBUS_VCONN_VoltCrnt_PortA(
                                    m_multiPortHelper.MovingAvgFilter(FilteredPortChannels, iMovFilter), out VBUS_Measured_Volt,
                                    out VBUS_Measured_Current, out VCONN_Measured_Volt, out VCONN_Measured_Current,
                                    VBUS_VCONN_ADC_Data_Model);

                                VBUS_Measured_Volt = m_multiPortHelper.AddHWDrop(VBUS_Measured_Volt, eloadValue, vbusEloadTerm, LSADC_Channel.USB1_VBUS_VOLT, LSADC_Channel.USB1_VBUS_CURRENT);
                                VCONN_Measured_Volt = m_multiPortHelper.AddHWDrop(VCONN_Measured_Volt, eloadValue, vbusEloadTerm, LSADC_Channel.USB1_VCONN_VOLT, LSADC_Channel.USB1_VCONN_CURRENT);

                                // The same pre-validation as the no-load step, but now the PDO's
                                // rated current is the expected current.
                                updMsg = m_multiPortHelper.PreValidate(red,
                                                                                                    iPortAInd,
                                                                                                    ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Voltage,
                                                                                                    ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Current,
                                                                                                    VBUS_Measured_Volt, VBUS_Measured_Current,
                                                                                                    VCONN_Measured_Volt, VCONN_Measured_Current,
                                                                                                    false, 0.0, 0.0, slNo, true);


                                ManualDMMRead(updMsg, ref measuredSrc, vconnVoltage, red, VBUS_Measured_Volt, VBUS_Measured_Current,
                                    VCONN_Measured_Volt, VCONN_Measured_Current, portAPdoIndex, eloadValue, vbusEloadTerm,
                                    false, false, ref dmmVbusVolt, ref dmmVconnVolt);

                                if (isDMMWrite == true)
                                {
                                    // The second grid row for this PDO carries the rated current
                                    // alongside the measured values.
                                    updMsg = m_multiPortHelper.UpdateVBUS_VCONNGridCell(Result_PortA, red++, iPortAInd,
                                             ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Voltage, ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Current,
                                             dmmVbusVolt, VBUS_Measured_Current, dmmVconnVolt, VCONN_Measured_Current, VBUS_VCONN_ADC_Data_Model, false, 0.0,
                                             0.0, slNo++, isDMMWrite);
                                    WriteDMMData(updMsg, dmmVbusVolt, dmmVconnVolt);
                                }
                                else
                                {
                                    updMsg = m_multiPortHelper.UpdateVBUS_VCONNGridCell(Result_PortA, red++, iPortAInd,
                                            ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Voltage, ModuleHelper.SourcePDOs_PortA[portAPdoIndex].Current,
                                             VBUS_Measured_Volt, VBUS_Measured_Current, VCONN_Measured_Volt, VCONN_Measured_Current,
                                             VBUS_VCONN_ADC_Data_Model, false, 0.0,
                                             0.0, slNo++, isDMMWrite);

                                    // The same power calculation as the no-load row, now at full
                                    // load. For example, 20 V × 3 A = 60 W.
                                    updMsg.VBus_PowerCalulation = updMsg.dMeasure_Vbus_V * updMsg.dMeasure_VBUS_crnt;
                                    updMsg.VCONN_PowerCalulation = updMsg.dMeasure_VCONN_Volt * updMsg.dMeasure_VCONN_crnt;
                                }

                                if (ModuleHelper.IsDmmEnable == true)
                                {
                                    // Points to the full-load row just written, so the DMM
                                    // readings land on it and not on the no-load row.
                                    int idx = red - 1;
                                    double DMM_Measured_Voltage_1 = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_1();
                                    double DMM_Measured_Voltage_2 = m_multiPortHelper.ReadVolt_Cur_Frm_DMM_2();
                                    m_multiPortHelper.UpdateDMM_To_Tbt_1(DMM_Measured_Voltage_1, idx, iPortAInd, false, "C2");
                                    m_multiPortHelper.UpdateDMM_To_Tbt_2(DMM_Measured_Voltage_2, idx, iPortAInd, false, "C2");
                                }
                                #endregion
                            }
                            else
                            {
                                // A failed request still advances red, so the next PDO's rows
                                // don't overwrite this slot. slNo does not advance.
                                Result_PortA.UpdateTestResult(TestResult.Failed);
                                Result_PortA.UpdateTestDesc("Port A: PD-Contract not negotiated");
                                red++;
                            }

                            // After each PDO, the Port A load is set back to 0 A. On SPARROW the
                            // load stays enabled at zero, and elsewhere it is disabled.
                            if (FWAppObj.FWHost.ApplicationType == AppType.SPARROW)
                            {
                                m_multiPortHelper.EloadConfiguration_PortA(true, 0.0, true, false, 1.5);
                            }
                            else
                            {
                                m_multiPortHelper.EloadConfiguration_PortA(false, 0.0, true, false, 1.5);
                            }

                            AddTestResult(cc1MainHostTestResult, Result_PortA);
                        }

                        // Once every PDO has run, EPR mode is exited if the last listed PDO is
                        // above 21 V. The empty-list check above keeps this index valid.
                        if (ModuleHelper.SourcePDOs_PortA[ModuleHelper.SourcePDOs_PortA.Count - 1].Voltage > 21)
                            c2EprObjTester.SendEPRExitMessage();

                        
                    }
                    else
                    {
                        return retVal;
                    }
                    #endregion
                }
            }
            catch (Exception e)
            {
                // Resets the communication port selection before recording the abort, so the
                // finally block starts from the not-connected state.
                PD_Controller.CommPORT = CommunicationPORT.NotConnected;
                retVal = false;
                // ccLineResult is non-null only if the two-port path had created it, and it is
                // attached so partial per-PDO results are kept.
                if (ccLineResult != null)
                    AddTestResult(cc1MainHostTestResult, ccLineResult);
                cc1MainHostTestResult.UpdateTestResult(TestResult.Failed);
                cc1MainHostTestResult.UpdateTestDesc("Test aborted due to an unexpected error");
                // The full exception text goes to the debug log, while the test result shows only
                // a generic abort message.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> TBT_5_2_Power_Capacity_for_Host()" + Convert.ToString(e),
                DebLogIdentifier.AllTestModules);
                
            }
            finally
            {
                // Runs after every return and after an exception, so the loads are always left off
                // and Port B detached.
                if (FWAppObj.FWHost.ApplicationType == AppType.SPARROW)
                {
                    // On SPARROW, each communication side is selected in turn, its load is turned
                    // off, and the code waits 500 before moving on.
                    SetPort_Communication(true);
                    objtester.ConfigEload(false, null);
                    objComm.WaitFor(500);
                    SetPort_Communication(false);
                    objtester.ConfigEload(false, null);
                    objComm.WaitFor(500);
                    m_multiPortHelper.SimulateDetach_PortB();
                }
                else
                {
                    // On other applications, load channels 1 and 3 are zeroed first, and channels
                    // 4 and 2 are zeroed only on the two-port bench.
                    objtester.ConfigEload(1, 0.0, false, 0, false);
                    objtester.ConfigEload(3, 0.0, false, 0, false);
                    if (ModuleHelper.TbtPortNo >= USB_PD_TestBench_Ports.TestPort3)
                    {
                        // Channels 4 and 2 are zeroed with the controller switched to Port2, and
                        // the selection is then restored to not connected.
                        PD_Controller.CommPORT = CommunicationPORT.Port2;
                        objtester.ConfigEload(4, 0.0, false, 0, false);
                        objtester.ConfigEload(2, 0.0, false, 0, false);
                        PD_Controller.CommPORT = CommunicationPORT.NotConnected;
                    }
                    // A final general load-off, then Port B is detached in every application type.
                    objtester.ConfigEload(false, null);
                    m_multiPortHelper.SimulateDetach_PortB();
                }
            }

            // Returns retVal; the pass or fail detail is in cc1MainHostTestResult.
            return retVal;
        }
        #endregion

        #endregion


    }
}
