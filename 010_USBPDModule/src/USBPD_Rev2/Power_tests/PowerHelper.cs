/*
 * Turns the PDO list from the configuration helper into ordered voltage-step and load-step
 * PowerProfile sequences and derives the allowed VBUS window for each supply type. It then judges
 * captured protocol messages, and real-time power supply or load readings, against those windows
 * and the VIF, writing verdicts into PDTestResult objects. Message checks map AMS elements to
 * messages through ObtainedPDMsgIndex in the Port A total message list. Measurement checks pass a
 * message timestamp to RTDataManager for a crossing tick or a windowed average. Most methods catch
 * and log exceptions rather than throw, so a failure part-way keeps any result updates already
 * made.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NorveVo.AMS_validation;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using System.Windows.Forms;
using Flir.Atlas.Live.Device;
using static USB_PDModule.USBPD_Rev2.Power_tests.PowerHelper;

namespace USB_PDModule.USBPD_Rev2.Power_tests
{
    /// <summary>
    /// Holds two helper references, set once by the constructor, and a few public limit fields. No
    /// method reassigns either reference, so one instance can serve several checks in turn as long
    /// as the helpers stay valid.
    /// </summary>
    class PowerHelper
    {

        /// <summary>
        /// Supplies VIF PDOs through GetPDOFromVIF, and the stream service whose Port A
        /// TotalmsgList, GetMessageFromTotallist and AMS list turn the indices stored in AMS
        /// elements into captured messages.
        /// </summary>
        USBPDConfigHelper m_ObjConfHelp = null;
        /// <summary>
        /// Used for AMS searches (FindAMSForCheckID, GetDesiredAMS), Wait-retry handling, single
        /// PDO field checks, comparing source capabilities with the VIF, and the tSrcTransition
        /// timer check.
        /// </summary>
        PDValidationHelper m_ObjPD2Helper = null;
        public double c2PowerMeasurement_HWLimit_A = 0.03;
        /// <summary>
        /// Current tolerances are in amperes and power tolerances in watts; ValidateVbusPowerLimit
        /// subtracts c2EprPowerMeasurement_HWLimit_A from the measured load current before it
        /// computes power.
        /// </summary>
        public double c2EprPowerMeasurement_HWLimit_A = 0.01;
        public double c2PowerMeasurement_HWLimit_W = 0.25;
        public double c2EprPowerMeasurement_HWLimit_W = 0.1;
        public double C2EprDefaultCurrent_A = 0.5;
        /// <summary>
        /// Stores both helpers without checking them. A null helper surfaces later as a
        /// NullReferenceException in the first method that uses it.
        /// </summary>
        public PowerHelper(USBPDConfigHelper objConfigHelper, PDValidationHelper objPD2Helper)
        {
            m_ObjConfHelp = objConfigHelper;
            m_ObjPD2Helper = objPD2Helper;
        }

        /// <summary>
        /// This method will get list of PowerProfile values from power profile configuration file.
        /// This method will get the transition like X1->X2->X1->X3->X1->X3 .. Xn-> X1
        /// </summary>
        /// <param name="ActualPdoList"></param>
        /// <returns></returns>
        public List<PowerProfile> GetAllVoltageTransitionFromPDOList(List<PowerProfile> ActualPdoList, List<PowerProfile> apdoMinMaxMidData = null, bool isMinMidMaxTransition = false)
        {
            // srcPDOTransList is the result; the other two lists hold the non-APDO and APDO
            // entries when isMinMidMaxTransition splits the input.
            List<PowerProfile> srcPDOTransList = new List<PowerProfile>();
            List<PowerProfile> srcNonProgrammePDOTransList = new List<PowerProfile>();
            List<PowerProfile> srcProgrammePDOTransList = new List<PowerProfile>();
            // With isMinMidMaxTransition, AugmentedPowerSupply entries are kept out of the bounce
            // pattern below, so only fixed, variable and battery PDOs are cycled there. The APDO
            // steps come later from apdoMinMaxMidData.
            if (isMinMidMaxTransition)
            {
                for (int itr = 0; itr < ActualPdoList.Count; itr++)
                {
                    // The split looks only at supplyType, so every augmented entry leaves the
                    // bounce pattern whatever its programmable type.
                    if (ActualPdoList[itr].supplyType == PowerSupplyType.AugmentedPowerSupply)
                        srcProgrammePDOTransList.Add(ActualPdoList[itr]);
                    else
                        srcNonProgrammePDOTransList.Add(ActualPdoList[itr]);
                }
            }
            else
            {
                // Without the split, the input list itself is used rather than a copy. The code
                // below only reads it, so ActualPdoList is not altered.
                srcNonProgrammePDOTransList = ActualPdoList;
            }
            // An empty input returns an empty list and skips the APDO step as well.
            if (ActualPdoList.Count > 0)
            {
                // i is the 1-based position of the PDO being stepped up to. It starts at 2 because
                // PDO1 (index 0) is the base that every sequence returns to.
                int i = 2;
                // With only one non-APDO entry, the result is just that entry and
                // GetAPDOVoltageTransition is not called. If every entry was split out as an APDO,
                // the count is 0, the loop below does not run, and only the APDO steps are
                // appended.
                if (srcNonProgrammePDOTransList.Count == 1)
                {
                    srcPDOTransList.Add(srcNonProgrammePDOTransList[0]);
                }
                else
                {
                    // Trace for X1, X2, X3: i=2 adds X2, then X1; i=3 adds X3, then the inner loop
                    // adds X2, X3, then X1. The result is X2, X1, X3, X2, X3, X1. Each pass climbs
                    // to the new PDO, bounces down through every PDO between it and X1, and ends
                    // on X1.
                    while (i <= srcNonProgrammePDOTransList.Count)
                    {
                        srcPDOTransList.Add(srcNonProgrammePDOTransList[i - 1]);
                        // j runs from i down to 3, adding the zero-based entry j-2 each time,
                        // alternating with the target. For i=4 the pass is X4, X3, X4, X2, X4 and
                        // then the final X1.
                        for (int j = i; j > 2; j--)
                        {
                            srcPDOTransList.Add(srcNonProgrammePDOTransList[j - 2]);
                            srcPDOTransList.Add(srcNonProgrammePDOTransList[i - 1]);
                        }

                        srcPDOTransList.Add(srcNonProgrammePDOTransList[0]);
                        i++;
                        // With exactly two PDOs the first pass yields X2, X1 and the loop stops. i
                        // would already be 3 and exceed the count, so the result is the same
                        // either way.
                        if (srcNonProgrammePDOTransList.Count == 2)
                        {

                            break;
                        }
                    }

                    // Appends APDO steps after the fixed-PDO pattern. ActualPdoList, not the
                    // filtered list, is passed so that APDO Index values keep pointing at
                    // positions in the full PDO list.
                    GetAPDOVoltageTransition(apdoMinMaxMidData, ActualPdoList, isMinMidMaxTransition, ref srcPDOTransList);
                }
            }
            return srcPDOTransList;
        }

        /// <summary>
        /// Appends APDO steps to retSrcPDOList in place. EPR_AVS entries from apdoMinMaxMidData
        /// come first as one group, then EPR_APDO entries split into two halves that are expanded
        /// separately. Nothing is added unless isMinMidMaxTransition is true and apdoMinMaxMidData
        /// has entries, and entries of any other programmable type are ignored. Each group is
        /// expanded by UpdateAPDOTransition against ActualPdoList.
        /// </summary>
        public void GetAPDOVoltageTransition(List<PowerProfile> apdoMinMaxMidData, List<PowerProfile> ActualPdoList, bool isMinMidMaxTransition, ref List<PowerProfile> retSrcPDOList)
        {
            try
            {
                if (isMinMidMaxTransition && apdoMinMaxMidData != null && apdoMinMaxMidData.Count > 0)
                {
                    // FindAll keeps the order of apdoMinMaxMidData, and that order sets the order
                    // in which the AVS steps run.
                    List<PowerProfile> apdoData = apdoMinMaxMidData.FindAll(x => x.PrgPwrSupplyType == ProgrammablePowerSupplyType.EPR_AVS);
                    if (apdoData.Count > 0)
                    {
                        // All EPR_AVS entries form one group, and each one is expanded back down
                        // to PDO1 in turn.
                        retSrcPDOList.AddRange(UpdateAPDOTransition(apdoData, ActualPdoList, new List<PowerProfile>()));

                    }

                    List<PowerProfile> eprApdoData = apdoMinMaxMidData.FindAll(x => x.PrgPwrSupplyType == ProgrammablePowerSupplyType.EPR_APDO);

                    if (eprApdoData.Count > 1)
                    {
                        // The first half gets the floor of half the entries: 6 entries split 3 and
                        // 3, 5 entries split 2 and 3. An odd count therefore puts the extra entry
                        // in the second group.
                        int fEprApdoCount = eprApdoData.Count / 2;
                        List<PowerProfile> suppEprApdoData_uvpr1 = eprApdoData.GetRange(0, fEprApdoCount);
                        List<PowerProfile> suppEprApdoData_uvpr2 = eprApdoData.GetRange(fEprApdoCount, eprApdoData.Count - fEprApdoCount);
                        retSrcPDOList.AddRange(UpdateAPDOTransition(suppEprApdoData_uvpr1, ActualPdoList, new List<PowerProfile>()));
                        retSrcPDOList.AddRange(UpdateAPDOTransition(suppEprApdoData_uvpr2, ActualPdoList, new List<PowerProfile>()));
                    }
                    else if (eprApdoData.Count == 1)
                    {
                        // A single EPR_APDO entry cannot be split and is expanded on its own.
                        retSrcPDOList.AddRange(UpdateAPDOTransition(eprApdoData, ActualPdoList, new List<PowerProfile>()));
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception here leaves retSrcPDOList with whatever groups were appended before
                // it.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// For each APDO entry, treats its Index as the 1-based position of that PDO and builds a
        /// walk back down to PDO1. The walk is the entry, then for each lower position from Index-1
        /// down to 2 that PDO and the entry again, then pdoList[0]. Example with Index 4: A,
        /// pdoList[2], A, pdoList[1], A, pdoList[0]. Index 1 or 2 gives just A, pdoList[0]. An
        /// Index beyond pdoList throws; the exception is logged and the steps built so far are
        /// returned.
        /// </summary>
        public List<PowerProfile> UpdateAPDOTransition(List<PowerProfile> augAPDOData, List<PowerProfile> pdoList, List<PowerProfile> expandedTransitions)
        {
            // The expandedTransitions argument is replaced here, so a caller's list is neither
            // read nor filled; only the return value carries the steps.
            expandedTransitions = new List<PowerProfile>();
            try
            {
                for (int pdocnt = 0; pdocnt < augAPDOData.Count; pdocnt++)
                {
                    int m_CurrentCnt = augAPDOData[pdocnt].Index;
                    expandedTransitions.Add(augAPDOData[pdocnt]);
                    for (int i = m_CurrentCnt - 2; i >= 1; i--)
                    {
                        expandedTransitions.Add(pdoList[i]);
                        expandedTransitions.Add(augAPDOData[pdocnt]);
                    }

                    expandedTransitions.Add(pdoList[0]);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return expandedTransitions;
        }


        /// <summary>
        /// Reads source PDOs from the VIF and stores their voltage-step sequence in PDOTransList.
        /// For PD2x only fixed, variable and battery PDOs are kept. Other revisions keep all PDOs,
        /// and because no APDO data is passed on, APDOs then take part in the plain bounce pattern.
        /// PDOTransList is left as passed when the VIF yields no PDOs. There is no try block here,
        /// so exceptions from the helpers reach the caller.
        /// </summary>
        public void GetPDOReq_FWConfig(PD_Spec_Revision rev, ref List<PowerProfile> PDOTransList)
        {
            List<PowerProfile> p_SrcPdo = new List<PowerProfile>();
            m_ObjConfHelp.GetPDOFromVIF(ref p_SrcPdo, true);
            if (p_SrcPdo.Count > 0)
            {
                List<PowerProfile> p_lst_SrcPdo = new List<PowerProfile>();
                // PD2x drops augmented entries entirely, wherever they sit in the VIF order.
                if (rev == PD_Spec_Revision.PD2x)
                {
                    for (int i = 0; i < p_SrcPdo.Count; i++)
                    {
                        PowerProfile energyProfile = p_SrcPdo[i];
                        if (energyProfile != null && (energyProfile.supplyType == PowerSupplyType.FixedSupply || energyProfile.supplyType == PowerSupplyType.VARsupply || energyProfile.supplyType == PowerSupplyType.BatterySupply))
                        {
                            p_lst_SrcPdo.Add(energyProfile);
                        }
                    }
                }
                else
                {
                    p_lst_SrcPdo.AddRange(p_SrcPdo);
                }
                // A PD2x list that filters down to nothing still replaces PDOTransList, with an
                // empty list.
                PDOTransList = GetAllVoltageTransitionFromPDOList(p_lst_SrcPdo);

            }
        }

        /// <summary>
        /// Lower VBUS bound for a requested profile: 95% of nominal for fixed and augmented
        /// supplies, the PDO minimum voltage for battery and variable supplies, and 0 for any other
        /// type. With test cable Ch_1_2 a drop term is then subtracted. Example: fixed 20 V at 5 A
        /// gives 19.0 - 5/5*0.75 = 18.25 V. Fixed 9 V at 3 A gives 8.55 - 3/3*0.75 = 7.8 V.
        /// </summary>
        public double Find_vSrcNew_Min_Voltage(PowerSupplyType supplyType, double actVoltage, double pdoMinVoltage, PowerProfile pwerProfile, double dCurrent)
        {
            double dMinVoltage = 0.0;
            try
            {
                if (supplyType == PowerSupplyType.FixedSupply)
                {
                    dMinVoltage = actVoltage * .95;
                }
                else if (supplyType == PowerSupplyType.BatterySupply)
                {
                    dMinVoltage = pdoMinVoltage;
                }
                else if (supplyType == PowerSupplyType.VARsupply)
                {
                    dMinVoltage = pdoMinVoltage;
                }
                else if (supplyType == PowerSupplyType.AugmentedPowerSupply)
                {
                    dMinVoltage = actVoltage * .95;
                }
                // The divisor is 5 for profiles over 3 A and 3 otherwise, so a dCurrent equal to
                // the profile maximum removes 0.75 V in both cases. A null pwerProfile throws
                // here; the catch then returns the bound already computed, without the cable drop.
                if (ModuleHelper.TestCable_P1 == TestCable.Ch_1_2)
                {
                    if (pwerProfile.Current > 3.0)
                    {
                        dMinVoltage = dMinVoltage - (dCurrent / 5) * 0.75;
                    }
                    else
                    {
                        dMinVoltage = dMinVoltage - (dCurrent / 3) * 0.75;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return dMinVoltage;
        }

        /// <summary>
        /// Upper VBUS bound: 105% of nominal for fixed and augmented supplies, pdoMaxVoltage for
        /// battery and variable supplies, and 0 for any other type. Example: fixed 9 V gives 9.45
        /// V. A fixed 5.0 V PDO gets 5.5 V instead of 5.25 V, but the test is exact floating-point
        /// equality, so the voltage must be stored as exactly 5.0.
        /// </summary>
        public double Find_vSrcNew_Max_Voltage(PowerSupplyType supplyType, double actVoltage, double pdoMaxVoltage)
        {
            double dMaxVoltage = 0.0;
            try
            {
                if (supplyType == PowerSupplyType.FixedSupply)
                {
                    dMaxVoltage = actVoltage * 1.05;
                    if (actVoltage == 5.0)
                    {
                        dMaxVoltage = 5.5;
                    }
                }
                else if (supplyType == PowerSupplyType.BatterySupply)
                {
                    dMaxVoltage = pdoMaxVoltage;
                }
                else if (supplyType == PowerSupplyType.VARsupply)
                {
                    dMaxVoltage = pdoMaxVoltage;
                }
                else if (supplyType == PowerSupplyType.AugmentedPowerSupply)
                {
                    dMaxVoltage = actVoltage * 1.05;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return dMaxVoltage;
        }

        /// <summary>
        /// Fills both bounds for PDOTransList[i] through the two Find_vSrcNew methods. Every branch
        /// passes the profile's Voltage as pdoMaxVoltage, so battery and variable supplies get the
        /// window from MinVoltage to Voltage. Any other supply type gets ±10% of Voltage; for
        /// example 12 V gives 10.8 to 13.2 V. An index outside the list throws; the exception is
        /// logged and dMinLimit and dMaxLimit keep the values the caller set.
        /// </summary>
        public void VoltageMin_MaxLimits(List<PowerProfile> PDOTransList, int i, ref double dMinLimit, ref double dMaxLimit)
        {
            try
            {
                if (PDOTransList[i].supplyType == PowerSupplyType.FixedSupply)
                {
                    dMinLimit = Find_vSrcNew_Min_Voltage(PowerSupplyType.FixedSupply, PDOTransList[i].Voltage, PDOTransList[i].MinVoltage, PDOTransList[i], PDOTransList[i].Current);
                    dMaxLimit = Find_vSrcNew_Max_Voltage(PowerSupplyType.FixedSupply, PDOTransList[i].Voltage, PDOTransList[i].Voltage);
                    if (PDOTransList[i].Voltage == 5.0)
                    {
                        dMaxLimit = 5.5;
                    }
                }
                else if (PDOTransList[i].supplyType == PowerSupplyType.BatterySupply)
                {
                    dMinLimit = Find_vSrcNew_Min_Voltage(PowerSupplyType.BatterySupply, PDOTransList[i].Voltage, PDOTransList[i].MinVoltage, PDOTransList[i], PDOTransList[i].Current);
                    dMaxLimit = Find_vSrcNew_Max_Voltage(PowerSupplyType.BatterySupply, PDOTransList[i].Voltage, PDOTransList[i].Voltage);
                }
                else if (PDOTransList[i].supplyType == PowerSupplyType.VARsupply)
                {
                    dMinLimit = Find_vSrcNew_Min_Voltage(PowerSupplyType.VARsupply, PDOTransList[i].Voltage, PDOTransList[i].MinVoltage, PDOTransList[i], PDOTransList[i].Current);
                    dMaxLimit = Find_vSrcNew_Max_Voltage(PowerSupplyType.VARsupply, PDOTransList[i].Voltage, PDOTransList[i].Voltage);
                }
                else if (PDOTransList[i].supplyType == PowerSupplyType.AugmentedPowerSupply)
                {
                    dMinLimit = Find_vSrcNew_Min_Voltage(PowerSupplyType.AugmentedPowerSupply, PDOTransList[i].Voltage, PDOTransList[i].MinVoltage, PDOTransList[i], PDOTransList[i].Current);
                    dMaxLimit = Find_vSrcNew_Max_Voltage(PowerSupplyType.AugmentedPowerSupply, PDOTransList[i].Voltage, PDOTransList[i].Voltage);
                }
                else
                {
                    dMinLimit = PDOTransList[i].Voltage - PDOTransList[i].Voltage * 0.1;
                    dMaxLimit = PDOTransList[i].Voltage + PDOTransList[i].Voltage * 0.1;
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks VBUS after the tester changed its load. Elements 0, 1 and 2 of currentAMS are
        /// read as the accept, decrease and increase messages, and increCurrent picks one of the
        /// last two. The DUT's GoodCRC to that message anchors a 150 ms VBUS average, which must
        /// fall inside the limits of PDOTransList[currentPDOTransition]. pdoInd appears only in the
        /// failure text. For an incomplete AMS no voltage check is made, because the chosen message
        /// stays null.
        /// </summary>
        public void ValidateChangeInCurrent(PDTestResult objTestCase, bool increCurrent, NorveVo.AMS_validation.AtomicMessageSequence currentAMS, List<PowerProfile> PDOTransList, int currentPDOTransition, int pdoInd)
        {
            try
            {

                double dMinLimit = 0;
                double dMaxLimit = 0;
                VoltageMin_MaxLimits(PDOTransList, currentPDOTransition, ref dMinLimit, ref dMaxLimit);

                string resTxt = string.Empty;
                double dTolerance = 0.150;
                PDMessage accMsg = null;
                PDMessage decMsg = null, incMesg = null, readyMsg = null;
                int msgIndex = 0;



                // Only element 0 is tested for a negative index; elements 1 and 2 are read without
                // that test once the AMS reports Complete.
                msgIndex = currentAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                if (msgIndex < 0)
                {
                    objTestCase.UpdateTestDesc("Unexpected error in the AMS sequence");
                    objTestCase.UpdateTestResult(TestResult.DUT_Fail);
                }
                else
                {

                    // Message indices are read only for a completed AMS; an incomplete one is
                    // handed to UpdateInComplete_Seq instead.
                    if (currentAMS.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        msgIndex = currentAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        accMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIndex];
                        msgIndex = currentAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        decMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIndex];
                        msgIndex = currentAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                        incMesg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIndex];

                    }
                    else
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase, currentAMS);
                    }
                }

                // resTxt is only wording for the descriptions. readyMsg decides which message's
                // GoodCRC timestamps the measurement.
                if (increCurrent)
                {
                    resTxt = "increase";
                    readyMsg = incMesg;
                }
                else
                {
                    resTxt = "decrease";
                    readyMsg = decMsg;
                }
                if (readyMsg != null)
                {
                    int goodcrcIndex = 0;
                    bool retry = false;
                    // VerifyGoodCRCresponse looks up the GoodCRC answering readyMsg in the total
                    // message list. The measurement goes ahead only when the result is non-null
                    // and of type GoodCRC.
                    PDMessage goodCRCMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, readyMsg.msgType, readyMsg.ActualGlobalIndex, readyMsg.IsTesterMsg, out goodcrcIndex, out retry);
                    if (goodCRCMsg != null && goodCRCMsg.msgType == MsgType.GoodCRC)
                    {
                        /*time shift by tolerance time*/
                        double averageVBusMeasurement = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDeviceType.PowerSupply, goodCRCMsg.dStopTime, dTolerance, out double dMinValue, out double dMaxValue, true);
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, "PS.SRC.1 Voltage at GoodCRC message :" + averageVBusMeasurement + " V");
                        // Rounding to two decimals happens after logging and before the
                        // comparison, and both bounds are inclusive. With limits of 8.55 to 9.45
                        // V, a reading of 9.453 V rounds to 9.45 and passes.
                        averageVBusMeasurement = Math.Round(averageVBusMeasurement, 2);
                        if (averageVBusMeasurement < dMinLimit || averageVBusMeasurement > dMaxLimit)
                        {
                            objTestCase.UpdateTestResult(TestResult.Fail);
                            // accMsg is non-null here because readyMsg can only be set on the
                            // Complete path, where all three messages were read. Its index and
                            // start time locate the failure.
                            objTestCase.UpdateTestDesc(string.Format("[FAIL] PDO #{0} : Measured VBUS voltage after {1} current to new value: {2}V , Limit:[{3}V - {4}V] at Protocol index : {5}. Measurement after timestamp : {6}]", pdoInd, resTxt, averageVBusMeasurement, dMinLimit, dMaxLimit, accMsg.ActualGlobalIndex, ModuleHelper.FormatTime(accMsg.dStartTime, Units.Seconds)));
                        }
                        else
                        {
                            objTestCase.UpdateTestResult(TestResult.Pass);
                            // The pass description is written only when the accept message's first
                            // PDO has a CTS_OperatingCurrent element, which supplies the load
                            // value shown.
                            PDOElement curElement = accMsg.PdoList[0].GetPDOElement(PDOEnum.CTS_OperatingCurrent_VarName);
                            if (curElement != null)
                            {
                                objTestCase.UpdateTestDesc(string.Format("Load set to {0}A: [{1}] Vbus voltage before load {2}: {3}V , Limit:[{4}V - {5}V] at Protocol index : {6}. Measurement after timestamp : {7}]", curElement.DecValue, TestResult.Pass.DeclaredName(), resTxt, averageVBusMeasurement, dMinLimit, dMaxLimit, accMsg.ActualGlobalIndex, ModuleHelper.FormatTime(accMsg.dStartTime, Units.Seconds)));
                            }
                        }
                    }
                    else
                    {
                        // A missing or non-GoodCRC reply fails the case without measuring VBUS.
                        objTestCase.UpdateTestDesc(string.Format("[FAIL] DUT failed to send GoodCRC to {0} message at protocol index {1}", readyMsg.msgType.DeclaredName(), readyMsg.ActualGlobalIndex));
                        objTestCase.UpdateTestResult(TestResult.Fail);

                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks VBUS while the source settles on a new voltage. If the voltage changed,
        /// RTDataManager finds the tick within 0.390 s of startTime where VBUS reaches the new
        /// window: the lower bound when rising to a higher PDO, the upper bound when falling. The
        /// average is taken from that moment over interval; otherwise it is taken from startTime. A
        /// pass needs the average strictly inside the bounds, plus vBusMax above zero for a higher
        /// PDO or vBusMin above zero for a lower one.
        /// </summary>
        public void ValidateVBUSWithIn_tSrcSettle(PDTestResult valTestResult, double prevVolt, double presVolt, double startTime, double interval, bool isHighPDO, PowerProfile currentPowerProfile)
        {

            try
            {
                double vBusMin;
                double vBusMax;
                double minLimit = Find_vSrcNew_Min_Voltage(currentPowerProfile.supplyType, currentPowerProfile.Voltage, currentPowerProfile.MinVoltage, currentPowerProfile, currentPowerProfile.Current);
                double checkMaxLimit = Find_vSrcNew_Max_Voltage(currentPowerProfile.supplyType, currentPowerProfile.Voltage, currentPowerProfile.Voltage);
                // maxLimit feeds the tick search and checkMaxLimit feeds the comparison; both hold
                // the same value.
                double maxLimit = checkMaxLimit;

                long tick = 0;
                double actualstTime = startTime;

                // Exact inequality of prevVolt and presVolt decides whether a crossing search is
                // made. Equal values are measured straight from startTime.
                if (prevVolt != presVolt)
                {
                    if (isHighPDO)
                    {//for the items HighPDODecl_Def_Meas305; lowPDODecl_Def_Meas306
                        tick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(RTDeviceType.PowerSupply, startTime, 0.390, minLimit, true); //390ms= 275ms - 285ms
                    }
                    else
                    {//390ms is for lower one as per : Meas307
                        tick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(RTDeviceType.PowerSupply, startTime, 0.390, maxLimit, false);
                    }
                    actualstTime = startTime;
                    // GetClockTickForValue signals no crossing with -1 here, and the window then
                    // starts at startTime.
                    if (tick != -1)
                    {
                        actualstTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick);
                    }
                }
                else
                {
                    actualstTime = startTime;
                }

                // vBusMin and vBusMax come from the same window and feed only the secondary pass
                // condition and the log.
                double averageVBusMeasurement = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDeviceType.PowerSupply, actualstTime, interval, out vBusMin, out vBusMax, true);

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, string.Format("startTime:{0},vbus_during_tSrcsettle:{1},presVolt:{2},vBusMin:{3},vBusMax:{4}", actualstTime, averageVBusMeasurement, presVolt, vBusMin, vBusMax));


                // The comparisons are strict, so an average exactly equal to either bound fails.
                if (averageVBusMeasurement < checkMaxLimit && averageVBusMeasurement > minLimit)
                {
                    if (isHighPDO)
                    {

                        if (vBusMax > 0)
                        {
                            valTestResult.UpdateTestResult(TestResult.Pass);
                            valTestResult.UpdateTestDesc(string.Format("[PASS]:vSrcValid limits until tSrcSettle_Max(275ms): Obtained voltage = {0}V, Expected voltage limit[{1}~{2}].vSrcValid Measured until {3}s", averageVBusMeasurement.ToString("#.####"), minLimit.ToString("#.####"), checkMaxLimit, actualstTime));
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc(string.Format("[FAIL]:vSrcValid limits until tSrcSettle_Max(275ms): Obtained voltage = {0}V, Expected voltage limit[{1}~{2}].vSrcValid Measured until {3}s", averageVBusMeasurement.ToString("#.####"), minLimit, checkMaxLimit, actualstTime));
                        }

                    }
                    else
                    {
                        if (vBusMin > 0)
                        {
                            valTestResult.UpdateTestResult(TestResult.Pass);
                            valTestResult.UpdateTestDesc(string.Format("[PASS]:vSrcValid limits until tSrcSettle_Max(275ms): Obtained voltage = {0}V, Expected voltage limit[{1}~{2}].vSrcValid Measured until {3}s", averageVBusMeasurement.ToString("#.####"), minLimit, checkMaxLimit, actualstTime));
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc(string.Format("[FAIL]:vSrcValid limits until tSrcSettle_Max(275ms): Obtained voltage = {0}V, Expected voltage limit[{1}~{2}].vSrcValid Measured until {3}s", averageVBusMeasurement.ToString("#.####"), minLimit, checkMaxLimit, actualstTime));
                        }

                    }
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc(string.Format("[FAIL]:vSrcValid limits until tSrcSettle_Max(275ms): Obtained voltage = {0}V, Expected voltage limit[{1}~{2}].vSrcValid Measured until {3}s", averageVBusMeasurement.ToString("#.####"), minLimit, checkMaxLimit, actualstTime));
                }

            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Works like ValidateVBUSWithIn_tSrcSettle but covers the stretch after settling. The
        /// crossing search spans interval instead of 0.390 s, a tick of 0 counts as no tick, and
        /// the average always covers 20 ms from the chosen start. The secondary checks are swapped:
        /// a higher PDO needs vBusMin above zero and a lower PDO needs vBusMax above zero.
        /// isAVSFound changes only the limit names in the text.
        /// </summary>
        public void ValidateVBUSAfter_tSrcSettle(PDTestResult valTestResult, double prevVolt, double presVolt, double startTime, double interval, bool isHighPDO, PowerProfile currentPowerProfile, bool isAVSFound = false)
        {


            try
            {
                double vBusMin;
                double vBusMax;
                double minLimit = Find_vSrcNew_Min_Voltage(currentPowerProfile.supplyType, currentPowerProfile.Voltage, currentPowerProfile.MinVoltage, currentPowerProfile, currentPowerProfile.Current);
                double checkMaxLimit = Find_vSrcNew_Max_Voltage(currentPowerProfile.supplyType, currentPowerProfile.Voltage, currentPowerProfile.Voltage);
                double maxLimit = checkMaxLimit;

                long tick = 0;

                double actualstTime = startTime;

                if (prevVolt != presVolt)
                {
                    if (isHighPDO)
                    {
                        tick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(RTDeviceType.PowerSupply, startTime, interval, minLimit, true);
                    }
                    else
                    {
                        tick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(RTDeviceType.PowerSupply, startTime, interval, maxLimit, false);
                    }
                    actualstTime = startTime;
                    // Only a positive tick moves the start; 0 and -1 both leave startTime.
                    if (tick > 0)
                    {
                        actualstTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick);
                    }
                }
                else
                {
                    actualstTime = startTime;
                }


                // vSrcNew or vAvsNew
                string textLimit = "";
                if (isAVSFound)
                {
                    textLimit = "vSrcNew or vAvsNew  or vPpsNew";
                }
                else
                {
                    textLimit = "vSrcNew or vPpsNew";
                }

                // The 20 ms window is fixed whatever interval is. interval only bounds the
                // crossing search and the span reported in the descriptions.
                double averageVBusMeasurement = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDeviceType.PowerSupply, actualstTime, 0.020, out vBusMin, out vBusMax, true);

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, string.Format("startTime:{0},vbus_after_100ms:{1},presVolt:{2},vBusMin:{3},vBusMax:{4}", actualstTime, averageVBusMeasurement, presVolt, vBusMin, vBusMax));


                // The bounds are exclusive, as in the settle check.
                if (averageVBusMeasurement > minLimit && averageVBusMeasurement < checkMaxLimit)
                {
                    if (isHighPDO)
                    {

                        if (vBusMin > 0)
                        {
                            valTestResult.UpdateTestResult(TestResult.Pass);
                            valTestResult.UpdateTestDesc(string.Format("[PASS]:{0} limits between tSrcSettle_Max(275ms) and tSrcSettle_Max+100ms: Obtained voltage = {1}V, Expected voltage limit[{2}~{3}].{4} Measured from {5}s to {6}s", textLimit, averageVBusMeasurement.ToString("#.####"), minLimit, checkMaxLimit, textLimit, actualstTime, actualstTime + interval));
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc(string.Format("[FAIL]:{0} limits between tSrcSettle_Max(275ms) and tSrcSettle_Max+100ms: Obtained voltage = {1}V, Expected voltage limit[{2}~{3}].{4} Measured from {5}s to {6}s", textLimit, averageVBusMeasurement.ToString("#.####"), minLimit, checkMaxLimit, textLimit, actualstTime, actualstTime + interval));
                        }

                    }
                    else
                    {
                        if (vBusMax > 0)
                        {
                            valTestResult.UpdateTestResult(TestResult.Pass);
                            valTestResult.UpdateTestDesc(string.Format("[PASS]: {0}  limits between tSrcSettle_Max(275ms) and tSrcSettle_Max+100ms: Obtained voltage = {1}V, Expected voltage limit[{2}~{3}].{4} Measured from {5}s to {6}s", textLimit, averageVBusMeasurement.ToString("#.####"), minLimit, checkMaxLimit, textLimit, actualstTime, actualstTime + interval));
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc(string.Format("[FAIL]:{0} limits between tSrcSettle_Max(275ms) and tSrcSettle_Max+100ms: Obtained voltage = {1}V, Expected voltage limit[{2}~{3}].{4} Measured from {5}s to {6}s", textLimit, averageVBusMeasurement.ToString("#.####"), minLimit, checkMaxLimit, textLimit, actualstTime, actualstTime + interval));
                        }
                    }
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc(string.Format("[FAIL]:{0} limits between tSrcSettle_Max(275ms) and tSrcSettle_Max+100ms: Obtained voltage = {1}V, Expected voltage limit[{2}~{3}]. {4}  Measured from {5}s to {6}s", textLimit, averageVBusMeasurement.ToString("#.####"), minLimit, checkMaxLimit, textLimit, actualstTime, actualstTime + interval));
                }

            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        #region C2 Specific

        /// <summary>
        /// Decides which Has_Invariant_PDOs case applies and checks the DUT's request for it. A
        /// missing VIF field fails at once and returns false. Otherwise the last DUT SourceCaps in
        /// range is compared with the VIF. If the VIF says True or the message matches, the request
        /// and its reply are validated. If the VIF says False and the message differs,
        /// hasInvariantPDOCase2 is set and the request's Request_InvariantPDO bit must be 1; that
        /// bit check decides val.
        /// </summary>
        public bool Validate_Has_Invariant_PDOs_Check(PDTestResult ObjHasInvariantCheck, CurrentIterationDetails objCurentIterationDetail, int checkID,
            out NorveVo.AMS_validation.AtomicMessageSequence reqAMS, out PDMessage pdmsgAccept, out bool hasInvariantPDOCase2)
        {
            bool val = false;
            reqAMS = null;
            pdmsgAccept = null;
            hasInvariantPDOCase2 = false;
            try
            {
                // A null status means the field is absent from the VIF, which ends the check
                // before any message is examined.
                Status? hasInvariantPDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Has_Invariant_PDOs);
                if (hasInvariantPDO == null)
                {
                    ObjHasInvariantCheck.UpdateTestDesc(string.Format("{0} VIF Field is missing", USB_PD_Module_C2_Enums.Has_Invariant_PDOs.DeclaredName()));
                    ObjHasInvariantCheck.UpdateTestResult(TestResult.Fail);
                    return false;
                }

                int stopIndex = 0, nextCheckIdIndex = 0;
                NorveVo.AMS_validation.AtomicMessageSequence reqsrcCapAMS = m_ObjPD2Helper.FindAMSForCheckID(ObjHasInvariantCheck, checkID, objCurentIterationDetail, out stopIndex, out nextCheckIdIndex, AMSName.Request_Source_Capabilities);
                // Without a Request_Source_Capabilities AMS the search runs to the iteration's
                // last message; with one it stops at that AMS's stop index.
                int lastMsgIndex = objCurentIterationDetail.iSpMsgList;
                if (reqsrcCapAMS != null)
                {
                    lastMsgIndex = stopIndex;
                }
                // FindLast takes the most recent DUT SourceCaps in that range, so earlier
                // capability messages in the same iteration are ignored.
                PDMessage validsrcCap = objCurentIterationDetail.msgList.FindLast(x => x.msgType == MsgType.SourceCaps && x.ActualGlobalIndex >= objCurentIterationDetail.iStMsgList && x.ActualGlobalIndex <= lastMsgIndex && !x.IsTesterMsg);

                bool istrue = false;
                if (validsrcCap != null)
                {
                    // The comparison here is m_ObjPD2Helper.CheckSourceCapwithVIF;
                    // ValidateUUTSourceCap uses this class's CheckSourceCapHasInvariantPdos
                    // instead.
                    istrue = m_ObjPD2Helper.CheckSourceCapwithVIF(validsrcCap);
                    // A VIF True overrides a mismatching SourceCaps, and a matching SourceCaps
                    // passes even when the VIF says False.
                    if (hasInvariantPDO == Status.True || (istrue))
                    {
                        ObjHasInvariantCheck.UpdateTestResult(TestResult.Pass);
                        val = HasInvariant_GetRequestMessage(ObjHasInvariantCheck, objCurentIterationDetail, checkID, ref reqAMS, out pdmsgAccept, out nextCheckIdIndex);

                    }
                    else
                    {
                        if (hasInvariantPDO == Status.False && !istrue)
                        {
                            // CASE #2 Start
                            hasInvariantPDOCase2 = true;
                            val = HasInvariant_GetRequestMessage(ObjHasInvariantCheck, objCurentIterationDetail, checkID, ref reqAMS, out pdmsgAccept, out nextCheckIdIndex);
                            // reqAMS is dereferenced without a null test. If
                            // HasInvariant_GetRequestMessage found no request AMS, the exception
                            // is logged and the method returns the val set on the line above.
                            int msgIdx = reqAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage reqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIdx];
                            PDOElement invariantPdo = reqMsg.PdoList[0].GetPDOElement(PDOEnum.Request_InvariantPDO);
                            // The invariant bit sits in the first data object of the request
                            // message, which is the first element of reqAMS. Its ParamValue must
                            // be exactly 1.
                            if (invariantPdo.ParamValue != 1)
                            {
                                val = false;
                                ObjHasInvariantCheck.UpdateTestResult(TestResult.DUT_Fail);
                                ObjHasInvariantCheck.UpdateTestDesc(string.Format("Mismatch in {0}", PDOEnum.Request_InvariantPDO.DeclaredName()) + string.Format(" Expected: 1 and obtained: {0} at the protocol index {1}", invariantPdo.ParamValue, reqMsg.ActualGlobalIndex));
                            }
                            else
                            {
                                val = true;
                                ObjHasInvariantCheck.UpdateTestResult(TestResult.Pass);
                            }
                            // CASE #2 : End

                        }
                        else
                        {
                            // Reached for any VIF status other than True or False. The result is
                            // Fail, but val is still true.
                            val = true;
                            ObjHasInvariantCheck.UpdateTestResult(TestResult.Fail);
                            ObjHasInvariantCheck.UpdateTestDesc(string.Format("VIF field Has_Invariant_PDOs {0} and {1} comparison with the VIF status {2} ", hasInvariantPDO?.DeclaredName(), MsgType.SourceCaps.DeclaredName(), istrue));

                        }
                    }
                }
                else
                {
                    // With no DUT SourceCaps in range the result is Fail and the method returns
                    // false.
                    ObjHasInvariantCheck.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SourceCaps.DeclaredName()));
                    ObjHasInvariantCheck.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
            return val;
        }

        /// <summary>
        /// Used to get request message based on the VIF of HAS_INVARIANT_PDO
        /// If true gets the request_Invariant_PDO (Source Capabilities AMS B - 1), If false gets the  Request_Variant_PDO (Source Capabilities AMS B - 1)
        /// Based on this the validation will happen in main function
        /// </summary>
        /// <param name="ObjHasInvariantCheck"></param>
        /// <param name="objCurentIterationDetail"></param>
        /// <param name="checkID"></param>
        /// <param name="reqAMS"></param>
        /// <returns></returns>
        private bool HasInvariant_GetRequestMessage(PDTestResult ObjHasInvariantCheck, CurrentIterationDetails objCurentIterationDetail, int checkID, ref NorveVo.AMS_validation.AtomicMessageSequence reqAMS, out PDMessage pdmsgAccept, out int nextCheckIdIndex)
        {
            // Finds the SinkRequest AMS that follows the iteration's Request_Source_Capabilities
            // AMS and confirms that the message at its first element sits in a SinkRequest AMS.
            // The reply check is then left to validateRequestResponse. When no
            // Request_Source_Capabilities AMS is found it returns false without touching the
            // result, and reqAMS keeps the caller's value.
            bool val = false;
            nextCheckIdIndex = 0;
            pdmsgAccept = null;
            try
            {
                int stopIndex = 0;
                // Repeats the caller's FindAMSForCheckID search; nextCheckIdIndex from it is
                // passed back out.
                NorveVo.AMS_validation.AtomicMessageSequence reqsrcCapAMS = m_ObjPD2Helper.FindAMSForCheckID(ObjHasInvariantCheck, checkID, objCurentIterationDetail, out stopIndex, out nextCheckIdIndex, AMSName.Request_Source_Capabilities);
                if (reqsrcCapAMS != null)
                {
                    // The search runs from that AMS's index to the iteration's stop AMS, looking
                    // for a SOP SinkRequest.
                    GetDesiredAMS_Param reqsrcCapAMSParam = new GetDesiredAMS_Param(reqsrcCapAMS.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.SinkRequest, SOP_TYPE.SOP, false);
                    // Only AMSs with Complete primary and secondary status are accepted.
                    reqAMS = m_ObjPD2Helper.GetDesiredAMS(reqsrcCapAMSParam, true, 0, AMSStatus.Complete, false, true, AMSStatus_Secondary.Complete);
                    if (reqAMS != null)
                    {
                        int elementInd = reqAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage requestElement = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[elementInd];

                        AtomicMessageSequence amsInst = NorveVo.LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, requestElement.ActualGlobalIndex, false);
                        // GetAMSForMsg derives the AMS again from the message's global index. A
                        // message that belongs to an AMS with another name is reported as
                        // DUT_Fail.
                        if (amsInst != null && amsInst.m_AMSName == AMSName.SinkRequest)
                        {
                            ObjHasInvariantCheck.UpdateTestResult(TestResult.Pass);
                            val = validateRequestResponse(ObjHasInvariantCheck, reqAMS, objCurentIterationDetail, out pdmsgAccept);
                        }
                        else
                        {
                            ObjHasInvariantCheck.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SinkRequest.DeclaredName()));
                            ObjHasInvariantCheck.UpdateTestResult(TestResult.DUT_Fail);
                        }
                    }
                    else
                    {
                        ObjHasInvariantCheck.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SinkRequest.DeclaredName()));
                        ObjHasInvariantCheck.UpdateTestResult(TestResult.DUT_Fail);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return val;
        }
        /// <summary>
        /// Treats element 1 of ReqAMS as the DUT's reply to the request. An Accept passes at once
        /// and is returned through acceptMsg. A Wait passes only if ValidateWaitMessage finds an
        /// Accept within the retry allowance. Any other message type fails. The method returns true
        /// only when an Accept is returned.
        /// </summary>
        public bool validateRequestResponse(PDTestResult objTestResult, NorveVo.AMS_validation.AtomicMessageSequence ReqAMS, CurrentIterationDetails ObjCurrentIterationDetails, out PDMessage acceptMsg)
        {
            bool retTrue = false;
            acceptMsg = null;
            try
            {
                // An AMS holding only the request element has no reply to judge, so it fails.
                if (ReqAMS.ExpAMS.AmsElement.Count > 1)
                {
                    int msgIndex = ReqAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                    PDMessage expResp = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIndex];
                    if (expResp != null)
                    {
                        if (expResp.msgType == MsgType.Accept || expResp.msgType == MsgType.Source_WAIT)
                        {
                            if (expResp.msgType == MsgType.Accept)
                            {
                                acceptMsg = expResp;
                                retTrue = true;
                                objTestResult.UpdateTestResult(TestResult.Pass);
                                objTestResult.UpdateTestDesc(string.Format("DUT responded with {0} at the protocol index {1}", MsgType.Accept.DeclaredName(), expResp.ActualGlobalIndex));
                            }
                            else
                            {
                                bool isIgnoreAMSName = false;
                                // The scan covers the iteration's message list from iStMsgList up
                                // to iSPAmsList. The ignore flag must stay false for the returned
                                // message to count.
                                PDMessage waitRetryMsg = m_ObjPD2Helper.ValidateWaitMessage(ObjCurrentIterationDetails.msgList, ObjCurrentIterationDetails.iStMsgList, ObjCurrentIterationDetails.iSPAmsList, AMSName.SinkRequest, ref isIgnoreAMSName, true, 1);
                                if (waitRetryMsg != null && isIgnoreAMSName == false && waitRetryMsg.msgType == MsgType.Accept)
                                {
                                    objTestResult.UpdateTestResult(TestResult.Pass);
                                    objTestResult.UpdateTestDesc(string.Format("DUT Responds with {0} within {1} Retry count", waitRetryMsg.msgType.DeclaredName(), PDSpecLimits.nCtsWaitCount));
                                    acceptMsg = waitRetryMsg;
                                    retTrue = true;
                                }
                                else
                                {
                                    objTestResult.UpdateTestResult(TestResult.Fail);
                                    objTestResult.UpdateTestDesc(string.Format("DUT Responds with {0} after {1} Retry count", MsgType.Source_WAIT.DeclaredName(), PDSpecLimits.nCtsWaitCount));
                                }

                            }
                        }
                        else
                        {
                            objTestResult.UpdateTestResult(TestResult.Fail);
                            objTestResult.UpdateTestDesc(string.Format("DUT responded with {0} at the protocol index {1}", expResp.msgType.DeclaredName(), expResp.ActualGlobalIndex));
                        }

                    }
                    else
                    {
                        objTestResult.UpdateTestResult(TestResult.Fail);
                        objTestResult.UpdateTestDesc(string.Format("Check the response message for the {0} in the AMS sequence {1}", MsgType.SinkRequest.DeclaredName(), ReqAMS.AmsIndex));
                    }

                }
                else
                {
                    objTestResult.UpdateTestResult(TestResult.Fail);
                    objTestResult.UpdateTestDesc(string.Format("Check the response message for the {0} in the AMS sequence {1}", MsgType.SinkRequest.DeclaredName(), ReqAMS.AmsIndex));
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return retTrue;
        }



        /// <summary>
        /// Runs five related verdicts for the Has_Invariant_PDOs cases: Accept, PS_RDY, the DUT's
        /// next SourceCaps, the power transition after it, and a Source_Info fallback. A missing
        /// VIF field fails all five. VIF True or a matching SourceCaps passes four and marks the
        /// fallback NoCheck. VIF False with a mismatch (case 2) follows the request through Accept,
        /// PS_RDY, any sink capability exchange, and a new SourceCaps within 2 s with its VIF
        /// match. It falls back to ValidateCheck1_Check2 when no usable SourceCaps follows.
        /// </summary>
        public bool ValidateUUTSourceCap_HasInvariantPDO(PDTestResult objTestCaseAccept, PDTestResult objTestCasePSRdy, PDTestResult objTestCaseSourceCheck, PDTestResult objTestCasetPSTransition, PDTestResult objNoSrcCheck, CurrentIterationDetails objCurentIterationDetail,
            int checkID, out bool hasInvariantPDOCase2, PD_Spec_Revision specRev)
        {
            bool val = false;
            hasInvariantPDOCase2 = false;
            try
            {
                Status? hasInvariantPDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Has_Invariant_PDOs);
                if (hasInvariantPDO == null)
                {
                    objTestCaseAccept.UpdateTestDesc(string.Format("{0} VIF Field is missing", USB_PD_Module_C2_Enums.Has_Invariant_PDOs.DeclaredName()));
                    objTestCaseAccept.UpdateTestResult(TestResult.Fail);

                    objTestCasePSRdy.UpdateTestDesc(string.Format("{0} VIF Field is missing", USB_PD_Module_C2_Enums.Has_Invariant_PDOs.DeclaredName()));
                    objTestCasePSRdy.UpdateTestResult(TestResult.Fail);

                    objTestCaseSourceCheck.UpdateTestDesc(string.Format("{0} VIF Field is missing", USB_PD_Module_C2_Enums.Has_Invariant_PDOs.DeclaredName()));
                    objTestCaseSourceCheck.UpdateTestResult(TestResult.Fail);

                    objTestCasetPSTransition.UpdateTestDesc(string.Format("{0} VIF Field is missing", USB_PD_Module_C2_Enums.Has_Invariant_PDOs.DeclaredName()));
                    objTestCasetPSTransition.UpdateTestResult(TestResult.Fail);

                    // The fallback check gets only a result here, without a description.
                    objNoSrcCheck.UpdateTestResult(TestResult.Fail);

                    return false;
                }

                int stopIndex = 0, nextCheckIdIndex = 0;
                NorveVo.AMS_validation.AtomicMessageSequence reqsrcCapAMS = m_ObjPD2Helper.FindAMSForCheckID(objTestCaseAccept, checkID, objCurentIterationDetail, out stopIndex, out nextCheckIdIndex, AMSName.Request_Source_Capabilities);
                int lastMsgIndex = objCurentIterationDetail.iSpMsgList;
                if (reqsrcCapAMS != null)
                {
                    lastMsgIndex = stopIndex;
                }
                // Uses the same range and FindLast rule as Validate_Has_Invariant_PDOs_Check.
                PDMessage validsrcCap = objCurentIterationDetail.msgList.FindLast(x => x.msgType == MsgType.SourceCaps && x.ActualGlobalIndex >= objCurentIterationDetail.iStMsgList && x.ActualGlobalIndex <= lastMsgIndex && !x.IsTesterMsg);

                bool verifiedSrcCap = false;
                if (validsrcCap != null)
                {
                    verifiedSrcCap = m_ObjPD2Helper.CheckSourceCapwithVIF(validsrcCap);
                    if (hasInvariantPDO == Status.True || (verifiedSrcCap))
                    {
                        val = true;
                        objTestCaseAccept.UpdateTestResult(TestResult.Pass);
                        objTestCasePSRdy.UpdateTestResult(TestResult.Pass);

                        objTestCaseSourceCheck.UpdateTestResult(TestResult.Pass);
                        objTestCasetPSTransition.UpdateTestResult(TestResult.Pass);
                        objNoSrcCheck.UpdateTestResult(TestResult.NoCheck);

                    }
                    else
                    {
                        if (hasInvariantPDO == Status.False && !verifiedSrcCap)
                        {
                            hasInvariantPDOCase2 = true;
                            int loopCount = 0;
                            // The same search is repeated for case 2; its stop index goes into
                            // loopCount.
                            NorveVo.AMS_validation.AtomicMessageSequence reqsrcCapAMS_2 = m_ObjPD2Helper.FindAMSForCheckID(objTestCaseAccept, checkID, objCurentIterationDetail, out loopCount, out nextCheckIdIndex, AMSName.Request_Source_Capabilities);
                            if (reqsrcCapAMS_2 != null)
                            {
                                GetDesiredAMS_Param reqsrcCapAMSParam = new GetDesiredAMS_Param(reqsrcCapAMS_2.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.SinkRequest, SOP_TYPE.SOP, false);
                                NorveVo.AMS_validation.AtomicMessageSequence reqAMS = m_ObjPD2Helper.GetDesiredAMS(reqsrcCapAMSParam, true, 0, AMSStatus.Complete, false, true, AMSStatus_Secondary.Complete);

                                if (reqAMS != null)
                                {
                                    int msgIdx = reqAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                    PDMessage reqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIdx];

                                    AtomicMessageSequence amsInst = NorveVo.LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, reqMsg.ActualGlobalIndex, false);
                                    if (amsInst != null && amsInst.m_AMSName == AMSName.SinkRequest)
                                    {
                                        PDOElement invariantPdo = reqMsg.PdoList[0].GetPDOElement(PDOEnum.Request_InvariantPDO);
                                        // A request without the invariant bit fails Accept as
                                        // DUT_Fail, and PS_RDY copies that result and description.
                                        // The later checks are left untouched.
                                        if (invariantPdo.ParamValue != 1)
                                        {
                                            objTestCaseAccept.UpdateTestResult(TestResult.DUT_Fail);
                                            objTestCaseAccept.UpdateTestDesc(string.Format("Mismatch in {0}", PDOEnum.Request_InvariantPDO.DeclaredName()) + string.Format(" Expected: 1 and obtained: {0} at the protocol index {1}", invariantPdo.ParamValue, reqMsg.ActualGlobalIndex));

                                            objTestCasePSRdy.UpdateTestDesc(objTestCaseAccept.TestDesc);
                                            objTestCasePSRdy.UpdateTestResult(objTestCaseAccept.TestResult);

                                        }
                                        else
                                        {
                                            bool acceptMgCounter = false;
                                            // ValidateReqResponse returns the request it was
                                            // given, so reqMsg still points at the request
                                            // afterwards. acceptMgCounter becomes true only when
                                            // an Accept with a resolvable AMS is found. Otherwise
                                            // the source and transition checks fail and the method
                                            // returns false.
                                            reqMsg = ValidateReqResponse(objTestCaseAccept, objTestCasePSRdy, amsInst, reqMsg, objCurentIterationDetail, ref acceptMgCounter);
                                            if (!acceptMgCounter)
                                            {
                                                objTestCaseSourceCheck.UpdateTestResult(TestResult.Fail);
                                                objTestCasetPSTransition.UpdateTestResult(TestResult.Fail);
                                                return val;
                                            }
                                            // The AMS after the request decides the next step.
                                            // Sink capability exchanges are checked, a
                                            // Source_Capabilities AMS supplies the SourceCaps
                                            // directly, and anything else marks the source check
                                            // Pass for now.
                                            AtomicMessageSequence nextAms = NorveVo.LibExtension.GetNextAMS(m_ObjConfHelp.StrmServ.GetAMSList_PortA, reqMsg.ActualGlobalIndex, 0);
                                            if (nextAms != null)
                                            {
                                                // The next AMS must lie within the iteration's AMS
                                                // range; one beyond it counts as no SourceCaps
                                                // within 2 s.
                                                if (nextAms.AmsIndex >= objCurentIterationDetail.iStAmsList && nextAms.AmsIndex <= objCurentIterationDetail.iSPAmsList)
                                                {
                                                    PDMessage srcCapMessage = null;
                                                    AtomicMessageSequence srcCapAMS = nextAms;
                                                    PDMessage sinkCapExtMsg = null;
                                                    if (nextAms.m_AMSName == AMSName.Sink_Capabilities)
                                                    {
                                                        if (amsInst.ExpAMS.AmsElement.Count > 1)
                                                        {
                                                            int elemIndex = nextAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                            PDMessage sink_Cap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(elemIndex);
                                                            // Element 1 is expected to be the tester's
                                                            // Sink_Capabilities reply, which is compared entry
                                                            // by entry with the PDOs from the VIF.
                                                            if (sink_Cap != null && sink_Cap.msgType == MsgType.SinkCaps && sink_Cap.IsTesterMsg)
                                                            {
                                                                List<PowerProfile> p_dutPowProf = new List<PowerProfile>();
                                                                m_ObjConfHelp.GetPDOFromVIF(ref p_dutPowProf, true);
                                                                ValidateSinkCapMsg(objTestCaseSourceCheck, p_dutPowProf, sink_Cap);
                                                            }
                                                        }

                                                    }
                                                    else if (nextAms.m_AMSName == AMSName.Sink_Capabilities_Extended)
                                                    {
                                                        if (amsInst.ExpAMS.AmsElement.Count > 1)
                                                        {
                                                            int elemIndex = nextAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                            sinkCapExtMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(elemIndex);
                                                            // The tester's Sink_Capabilities_Extended reply is
                                                            // kept in sinkCapExtMsg so that the Source_Info
                                                            // check can later use its Sink Max PDP.
                                                            if (sinkCapExtMsg != null && sinkCapExtMsg.msgType == MsgType.SinkCapsExtended && sinkCapExtMsg.IsTesterMsg)
                                                            {
                                                                ValidateSinkCapExtMsg(objTestCaseSourceCheck, sinkCapExtMsg);
                                                            }
                                                        }
                                                    }
                                                    else if (nextAms.m_AMSName == AMSName.Source_Capabilities)
                                                    {
                                                        // In a Source_Capabilities AMS the SourceCaps is
                                                        // element 0.
                                                        int elemIndex = nextAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                        srcCapMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[elemIndex];
                                                    }
                                                    else
                                                    {
                                                        // This Pass can be overwritten below once a
                                                        // SourceCaps is found and checked.
                                                        objTestCaseSourceCheck.UpdateTestResult(TestResult.Pass);
                                                    }
                                                    // If the next AMS gave no SourceCaps, the first one
                                                    // from that AMS's stop index to the iteration end is
                                                    // used, and srcCapAMS stays the next AMS. If it did
                                                    // give one, srcCapAMS becomes the AMS before that
                                                    // SourceCaps, and that AMS's stop message is the
                                                    // timing reference.
                                                    if (srcCapMessage == null)
                                                    {
                                                        srcCapMessage = objCurentIterationDetail.msgList.Find(x => x.msgType == MsgType.SourceCaps && x.ActualGlobalIndex >= nextAms.GlobalSpIndex
                                                        && x.ActualGlobalIndex <= objCurentIterationDetail.iSpMsgList);
                                                    }
                                                    else
                                                    {
                                                        srcCapAMS = NorveVo.LibExtension.GetPrevAMS(m_ObjConfHelp.StrmServ.GetAMSList_PortA, srcCapMessage.ActualGlobalIndex);
                                                    }
                                                    if (srcCapMessage != null)
                                                    {
                                                        // The message at the reference AMS's stop index
                                                        // serves as PS_RDY. The 2 s limit runs from its stop
                                                        // time to the SourceCaps start.
                                                        PDMessage psRdy = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(srcCapAMS.GlobalSpIndex);
                                                        if (psRdy != null)
                                                        {
                                                            // With the fail-update flag off, a late SourceCaps
                                                            // writes nothing here. The transition check then
                                                            // fails with the source check's existing
                                                            // description.
                                                            bool valSrcCapTimer = ValidateSourceCapTiming(objTestCaseSourceCheck, srcCapMessage, psRdy, false);

                                                            if (valSrcCapTimer)
                                                            {

                                                                verifiedSrcCap = m_ObjPD2Helper.CheckSourceCapwithVIF(srcCapMessage);
                                                                if (verifiedSrcCap)
                                                                {
                                                                    objTestCaseSourceCheck.UpdateTestResult(TestResult.Pass);
                                                                    objNoSrcCheck.UpdateTestResult(TestResult.NoCheck);
                                                                    // A matching SourceCaps must be followed by a
                                                                    // request whose Accept and PS_RDY are checked; val
                                                                    // comes from that check.
                                                                    val = ValidateRequestFollowingSourceCap(objTestCasetPSTransition, objCurentIterationDetail, srcCapMessage);

                                                                }
                                                                else
                                                                {
                                                                    // Case 1.1: the SourceCaps still differs from the
                                                                    // VIF, so the first request after it is looked up.
                                                                    // val becomes true as soon as such a request exists,
                                                                    // before its content is checked.
                                                                    PDMessage requestMsg = objCurentIterationDetail.msgList.Find(x => x.msgType == MsgType.SinkRequest && x.ActualGlobalIndex > srcCapMessage.ActualGlobalIndex
                                                                    && x.ActualGlobalIndex <= objCurentIterationDetail.iSpMsgList);

                                                                    if (requestMsg != null)
                                                                    {
                                                                        val = true;
                                                                        //CASE 1.1                                                        
                                                                        PDOElement invariantPdoReq = requestMsg.PdoList[0].GetPDOElement(PDOEnum.Request_InvariantPDO);
                                                                        if (invariantPdoReq.ParamValue != 1)
                                                                        {
                                                                            objTestCaseSourceCheck.UpdateTestResult(TestResult.DUT_Fail);
                                                                            objTestCaseSourceCheck.UpdateTestDesc(String.Format("Mismatch in {0} Expected: 1 and obtained: {1}", PDOEnum.Request_InvariantPDO.DeclaredName(), invariantPdoReq.ParamValue));
                                                                            objTestCasetPSTransition.UpdateTestResult(TestResult.DUT_Fail);
                                                                            objTestCasetPSTransition.UpdateTestDesc(String.Format("Mismatch in {0} Expected: 1 and obtained: {1}", PDOEnum.Request_InvariantPDO.DeclaredName(), invariantPdoReq.ParamValue));
                                                                        }
                                                                        else
                                                                        {
                                                                            // After a request with the invariant bit set, the
                                                                            // DUT is expected to send another SourceCaps. A VIF
                                                                            // match there validates the following request and
                                                                            // closes the fallback check as NoCheck.
                                                                            PDMessage sourceCapMsg = objCurentIterationDetail.msgList.Find(x => x.msgType == MsgType.SourceCaps && x.ActualGlobalIndex > requestMsg.ActualGlobalIndex
                                                                            && x.ActualGlobalIndex <= objCurentIterationDetail.iSpMsgList);
                                                                            if (sourceCapMsg != null)
                                                                            {
                                                                                verifiedSrcCap = m_ObjPD2Helper.CheckSourceCapwithVIF(sourceCapMsg);
                                                                                if (verifiedSrcCap)
                                                                                {
                                                                                    val = ValidateRequestFollowingSourceCap(objTestCasetPSTransition, objCurentIterationDetail, sourceCapMsg);


                                                                                    objNoSrcCheck.UpdateTestResult(TestResult.NoCheck);

                                                                                }
                                                                                else
                                                                                {
                                                                                    PDMessage nextRequestMsg = objCurentIterationDetail.msgList.Find(x => x.msgType == MsgType.SinkRequest && x.ActualGlobalIndex > sourceCapMsg.ActualGlobalIndex
                                                                                    && x.ActualGlobalIndex <= objCurentIterationDetail.iSpMsgList);
                                                                                    if (nextRequestMsg != null)
                                                                                    {
                                                                                        amsInst = NorveVo.LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, nextRequestMsg.ActualGlobalIndex, false);
                                                                                        // The reply check runs on the AMS of the second
                                                                                        // request while passing the first request message,
                                                                                        // and its outcome is stored in verifiedSrcCap.
                                                                                        ValidateReqResponse(objTestCasetPSTransition, objTestCasetPSTransition, amsInst, reqMsg, objCurentIterationDetail, ref verifiedSrcCap, true);
                                                                                    }

                                                                                    // A second mismatching SourceCaps is judged through
                                                                                    // Source_Info, and the source check is then failed
                                                                                    // regardless of that outcome.
                                                                                    val = ValidateCheck1_Check2(objNoSrcCheck, specRev, objCurentIterationDetail, sourceCapMsg, sinkCapExtMsg);
                                                                                    objTestCaseSourceCheck.UpdateTestResult(TestResult.Fail);
                                                                                    objTestCaseSourceCheck.UpdateTestDesc(string.Format("DUT failed to send the matching {0} within 2s with the VIF", MsgType.SourceCaps.DeclaredName()));
                                                                                    objTestCasetPSTransition.UpdateTestResult(TestResult.Fail);

                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // Without a second SourceCaps, Source_Info is
                                                                                // checked with no source caps, which runs the
                                                                                // port-field equality test in ValidateSIDO. Its
                                                                                // result is copied to the source and transition
                                                                                // checks.
                                                                                val = ValidateCheck1_Check2(objNoSrcCheck, specRev, objCurentIterationDetail);
                                                                                objTestCaseSourceCheck.UpdateTestResult(objNoSrcCheck.TestResult);
                                                                                objTestCasetPSTransition.UpdateTestResult(objNoSrcCheck.TestResult);

                                                                            }

                                                                            //CASE 1.1 END
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                objTestCasetPSTransition.UpdateTestResult(TestResult.Fail);
                                                                objTestCasetPSTransition.UpdateTestDesc(objTestCaseSourceCheck.TestDesc);

                                                            }
                                                        }
                                                        else
                                                        {
                                                            // With no message at the stop index, the first
                                                            // control message from the next AMS's start up to
                                                            // the SourceCaps is the timing reference, and a late
                                                            // SourceCaps is reported as Fail.
                                                            psRdy = objCurentIterationDetail.msgList.Find(x => x.m_MsgCategory == MsgCatagory.CTRLMsg && x.ActualGlobalIndex >= nextAms.GlobalStIndex
                                                           && x.ActualGlobalIndex <= srcCapMessage.ActualGlobalIndex);
                                                            if (psRdy != null)
                                                            {
                                                                ValidateSourceCapTiming(objTestCaseSourceCheck, srcCapMessage, psRdy, true);

                                                            }
                                                        }


                                                    }
                                                    else
                                                    {
                                                        // With no SourceCaps after the sink exchange, the
                                                        // Source_Info fallback decides the source and
                                                        // transition results.
                                                        val = ValidateCheck1_Check2(objNoSrcCheck, specRev, objCurentIterationDetail);
                                                        objTestCaseSourceCheck.UpdateTestResult(objNoSrcCheck.TestResult);
                                                        objTestCasetPSTransition.UpdateTestResult(objNoSrcCheck.TestResult);

                                                    }

                                                }
                                                else
                                                {
                                                    objTestCaseSourceCheck.UpdateTestResult(TestResult.Fail);
                                                    objTestCaseSourceCheck.UpdateTestDesc(string.Format("DUT failed to send the {0} within 2s", MsgType.SourceCaps.DeclaredName()));
                                                    objTestCasetPSTransition.UpdateTestResult(TestResult.Fail);
                                                    val = false;
                                                }
                                            }
                                            else
                                            {
                                                // No AMS follows the request at all, which is
                                                // treated like a missing SourceCaps.
                                                objTestCaseSourceCheck.UpdateTestResult(TestResult.Fail);
                                                objTestCaseSourceCheck.UpdateTestDesc(string.Format("DUT failed to send the {0} within 2s", MsgType.SourceCaps.DeclaredName()));
                                                objTestCasetPSTransition.UpdateTestResult(TestResult.Fail);
                                                val = false;
                                            }

                                        }
                                    }
                                    else
                                    {
                                        objTestCaseAccept.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SinkRequest.DeclaredName()));
                                        objTestCaseAccept.UpdateTestResult(TestResult.DUT_Fail);
                                        objTestCasePSRdy.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SinkRequest.DeclaredName()));
                                        objTestCasePSRdy.UpdateTestResult(TestResult.DUT_Fail);
                                    }
                                }
                                else
                                {
                                    objTestCaseAccept.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SinkRequest.DeclaredName()));
                                    objTestCaseAccept.UpdateTestResult(TestResult.DUT_Fail);
                                    objTestCasePSRdy.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SinkRequest.DeclaredName()));
                                    objTestCasePSRdy.UpdateTestResult(TestResult.DUT_Fail);

                                }
                            }
                            else
                            {
                                // With no request AMS in case 2, the PS_RDY result mirrors
                                // whatever the Accept result holds.
                                objTestCasePSRdy.UpdateTestResult(objTestCaseAccept.TestResult);
                                objTestCasePSRdy.UpdateTestDesc(objTestCaseAccept.TestDesc);
                            }



                        }
                        else
                        {
                            // A VIF status other than True or False returns true while all five
                            // checks record Fail.
                            val = true;
                            objTestCaseAccept.UpdateTestResult(TestResult.Fail);
                            objTestCaseAccept.UpdateTestDesc(string.Format("VIF field Has_Invariant_PDOs {0} and {1} comparison with the VIF status {2} ", hasInvariantPDO?.DeclaredName(), MsgType.SourceCaps.DeclaredName(), verifiedSrcCap));

                            objTestCasePSRdy.UpdateTestResult(TestResult.Fail);
                            objTestCaseSourceCheck.UpdateTestResult(TestResult.Fail);
                            objTestCasetPSTransition.UpdateTestResult(TestResult.Fail);
                            objNoSrcCheck.UpdateTestResult(TestResult.Fail);
                        }
                    }
                }
                else
                {
                    objTestCaseAccept.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SourceCaps.DeclaredName()));
                    objTestCaseAccept.UpdateTestResult(TestResult.Fail);

                    objTestCasePSRdy.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SourceCaps.DeclaredName()));
                    objTestCasePSRdy.UpdateTestResult(TestResult.Fail);

                    objTestCaseSourceCheck.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SourceCaps.DeclaredName()));
                    objTestCaseSourceCheck.UpdateTestResult(TestResult.Fail);

                    objTestCasetPSTransition.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SourceCaps.DeclaredName()));
                    objTestCasetPSTransition.UpdateTestResult(TestResult.Fail);

                    objNoSrcCheck.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SourceCaps.DeclaredName()));
                    objNoSrcCheck.UpdateTestResult(TestResult.Fail);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return val;
        }

        /// <summary>
        /// Chooses between the invariant and variant request flows for the tester request reqmsg.
        /// The first SourceCaps in the iteration is compared with the VIF by
        /// CheckSourceCapHasInvariantPdos. VIF True or a match runs the invariant flow on cases 1
        /// and 2 and passes cases 3 and 4. VIF False with a mismatch runs the variant flow on all
        /// four. Any other combination fails all four with the missing-field text. A null reqmsg
        /// throws and is logged before any result is written.
        /// </summary>
        public void ValidateUUTSourceCap(PDTestResult objTestCase1, PDTestResult objTestCase2, PDTestResult objTestCase3, PDTestResult objTestCase4, PDMessage reqmsg, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                PDMessage sCapMsg = objCurentIterationDetail.msgList.Find(x => x.msgType == MsgType.SourceCaps && x.ActualGlobalIndex >= objCurentIterationDetail.iStMsgList &&
                    x.ActualGlobalIndex <= objCurentIterationDetail.iSpMsgList);
                // A missing SourceCaps yields false here, because the comparison throws internally
                // and logs the exception.
                bool verifiedSrcCap = CheckSourceCapHasInvariantPdos(sCapMsg);

                AtomicMessageSequence reqAMS = NorveVo.LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, reqmsg.ActualGlobalIndex, false);

                Status? hasInvariantPDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Has_Invariant_PDOs);
                // A missing VIF field combined with a matching SourceCaps still takes the
                // invariant flow.
                if (hasInvariantPDO == Status.True || verifiedSrcCap)
                {
                    ValidateInvariantSrcCapPdos(objTestCase1, objTestCase2, reqAMS, objCurentIterationDetail);

                    objTestCase3.UpdateTestResult(TestResult.Pass);
                    objTestCase4.UpdateTestResult(TestResult.Pass);
                }
                else if (hasInvariantPDO == Status.False && !verifiedSrcCap)
                {
                    ValidateVariantSrcCapPdos(objTestCase1, objTestCase2, objTestCase3, objTestCase4, reqAMS, objCurentIterationDetail);

                }
                else
                {
                    objTestCase1.UpdateTestDesc(string.Format("{0} VIF Field is missing", USB_PD_Module_C2_Enums.Has_Invariant_PDOs.DeclaredName()));
                    objTestCase1.UpdateTestResult(TestResult.Fail);
                    objTestCase2.UpdateTestResult(TestResult.Fail);
                    objTestCase3.UpdateTestResult(TestResult.Fail);
                    objTestCase4.UpdateTestResult(TestResult.Fail);
                }







            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Compares a SourceCaps message PDO by PDO with the VIF source PDOs, pairing the k-th VIF
        /// entry in dictionary enumeration order with PdoList[k]. The counts must match or the
        /// result is false; empty lists on both sides also give false. A null message throws inside
        /// and returns false. The first mismatch found returns false. A VIF entry lacking the
        /// needed elements returns true without looking at later entries.
        /// </summary>
        public bool CheckSourceCapHasInvariantPdos(PDMessage sourceCaps)
        {
            bool isInvPDO = false;
            try
            {
                // The body runs when the message is a SourceCaps or is not from the tester; any
                // other message leaves the result false.
                if (sourceCaps.msgType == MsgType.SourceCaps || !sourceCaps.IsTesterMsg)
                {
                    Dictionary<int, VIFComplexType> srcPDOs = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SourcePDOs;
                    if (sourceCaps.PdoList.Count == srcPDOs.Count)
                    {
                        int k = 0;
                        foreach (KeyValuePair<int, VIFComplexType> currPdo in srcPDOs)
                        {

                            PowerSupplyType? powType = currPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.Power_Type);
                            if (powType != null)
                            {
                                // Non-APDO entries compare supply type, voltage and maximum
                                // current with the VIF Power_Type, Voltage and Operating_Current,
                                // all by exact equality of decoded values.
                                if (powType != PowerSupplyType.AugmentedPowerSupply)
                                {
                                    PDOElement powProfileType = sourceCaps.PdoList[k].GetPDOElement(PDOEnum.CTS_SupplyType);
                                    PowerSupplyType pwrSupTy = UsbPDHelper.GetSupplyType(powProfileType.ParamValue);
                                    PDOElement pdoVoltage = sourceCaps.PdoList[k].GetPDOElement(PDOEnum.CTS_Voltage);
                                    PDOElement pdoCurrent = sourceCaps.PdoList[k].GetPDOElement(PDOEnum.CTS_MaxCurrent);

                                    PowerSupplyType? pwrSubType = currPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.Power_Type);
                                    VIFElementClass vif_voltag = currPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.Voltage);
                                    VIFElementClass vif_maxCurrent = currPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.Operating_Current);


                                    if (vif_voltag != null && vif_maxCurrent != null && pwrSubType != null)
                                    {
                                        if (!(pwrSupTy == pwrSubType && pdoVoltage.DecValue == vif_voltag.DecodedVal
                                            && pdoCurrent.DecValue == vif_maxCurrent.DecodedVal))
                                        {
                                            isInvPDO = false;
                                            break;
                                        }
                                        else
                                        {
                                            isInvPDO = true;

                                        }
                                    }
                                    else
                                    {
                                        isInvPDO = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    // APDO entries compare five message fields with five VIF
                                    // elements in the pairing written in the condition below; all
                                    // five must be equal.
                                    PDOElement powProfileType = sourceCaps.PdoList[k].GetPDOElement(PDOEnum.CTS_SupplyType);
                                    PDOElement powerPTM = sourceCaps.PdoList[k].GetPDOElement(PDOEnum.APDO_PowerLimitedMode);
                                    PDOElement specRevMax = sourceCaps.PdoList[k].GetPDOElement(PDOEnum.APDO_PPSSpecRevision);
                                    PDOElement pdoCurrent = sourceCaps.PdoList[k].GetPDOElement(PDOEnum.APDO_MaxCurrent);
                                    PDOElement pdoVoltage = sourceCaps.PdoList[k].GetPDOElement(PDOEnum.APDO_MinVoltage);

                                    VIFElementClass vif_powType = currPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.Power_Type);
                                    VIFElementClass vif_ptmValue = currPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.PPS_Power_Limited);
                                    VIFElementClass vif_voltag = currPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.Voltage);
                                    VIFElementClass vif_MaxVoltag = currPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.Max_Voltage);
                                    VIFElementClass vif_voltagValue = currPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.Min_Voltage);


                                    if (vif_powType != null && vif_ptmValue != null && vif_voltag != null
                                       && vif_MaxVoltag != null && vif_voltagValue != null)
                                    {
                                        if (!(powProfileType.DecValue == vif_powType.DecodedVal &&
                                            powerPTM.DecValue == vif_ptmValue.DecodedVal
                                            && specRevMax.DecValue == vif_voltag.DecodedVal
                                            && pdoCurrent.DecValue == vif_MaxVoltag.DecodedVal
                                            && pdoVoltage.DecValue == vif_voltagValue.DecodedVal))
                                        {
                                            isInvPDO = false;
                                            break;
                                        }
                                        else
                                        {
                                            isInvPDO = true;

                                        }
                                    }
                                    else
                                    {
                                        isInvPDO = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // A VIF entry without Power_Type counts as a match and the loop
                                // moves on, so the flag can end true when that is the last entry.
                                isInvPDO = true;
                            }
                            k++;
                        }
                    }
                    else
                    {
                        isInvPDO = false;
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
            return isInvPDO;
        }

        /// <summary>
        /// Checks fixed fields of the tester's own request, writing all results into objTestCase1.
        /// Request_InvariantPDO is checked against mismatchBit (0 by default, 1 in the variant
        /// flow). Request_Reserved_1 must be 0 and Request_Indication_Wait must be 1. An AMS with
        /// fewer than two elements records nothing. A missing or non-SinkRequest AMS, or a request
        /// not sent by the tester, is DUT_Fail.
        /// </summary>
        public void ValidateTesterRequestMsg(PDTestResult objTestCase1, AtomicMessageSequence requestAms, CurrentIterationDetails objCurentIterationDetail, uint mismatchBit = 0)
        {
            try
            {
                if (requestAms != null && requestAms.m_AMSName == AMSName.SinkRequest)
                {
                    if (requestAms.ExpAMS.AmsElement.Count > 1)
                    {
                        int ind = requestAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage reqPgkMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ind);
                        if (reqPgkMsg != null && reqPgkMsg.IsTesterMsg)
                        {
                            this.m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.Request_Config_Op_Obj, 0, reqPgkMsg, 0, true);
                            this.m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.Request_InvariantPDO, mismatchBit, reqPgkMsg);
                            this.m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.Request_Reserved_1, 0, reqPgkMsg);
                            this.m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.Request_Indication_Wait, 1, reqPgkMsg);
                        }
                        else
                        {
                            objTestCase1.UpdateTestDesc(String.Format("Tester failed to initiate {0} message", MsgType.SinkRequest.DeclaredName()));
                            objTestCase1.UpdateTestResult(TestResult.DUT_Fail);
                        }
                    }
                }
                else
                {
                    objTestCase1.UpdateTestDesc(String.Format("Tester failed to initiate {0} message", MsgType.SinkRequest.DeclaredName()));
                    objTestCase1.UpdateTestResult(TestResult.DUT_Fail);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
        }


        /// <summary>
        /// Invariant flow: checks the tester request fields with the bit expected to be 0.
        /// ValidateReqResponse then writes the DUT's Accept into objTestCase1 and the PS_RDY
        /// transition into objTestCase2. The field check runs first, so the reply check is the
        /// later update on objTestCase1. An AMS with no elements records nothing.
        /// </summary>
        public void ValidateInvariantSrcCapPdos(PDTestResult objTestCase1, PDTestResult objTestCase2, AtomicMessageSequence requestAms, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                if (requestAms != null && requestAms.m_AMSName == AMSName.SinkRequest)
                {
                    if (requestAms.ExpAMS.AmsElement.Count > 0)
                    {
                        int ind = requestAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage reqPgkMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ind);
                        ValidateTesterRequestMsg(objTestCase1, requestAms, objCurentIterationDetail);
                        if (reqPgkMsg != null && reqPgkMsg.IsTesterMsg)
                        {
                            bool segRecv = false;
                            reqPgkMsg = ValidateReqResponse(objTestCase1, objTestCase2, requestAms, reqPgkMsg, objCurentIterationDetail, ref segRecv);

                        }
                        else
                        {
                            objTestCase1.UpdateTestDesc(String.Format("Tester failed to initiate {0} message", MsgType.SinkRequest.DeclaredName()));
                            objTestCase1.UpdateTestResult(TestResult.DUT_Fail);
                            objTestCase2.UpdateTestResult(TestResult.DUT_Fail);
                        }


                    }
                }
                else
                {
                    objTestCase1.UpdateTestDesc(String.Format("Tester failed to initiate {0} message", MsgType.SinkRequest.DeclaredName()));
                    objTestCase1.UpdateTestResult(TestResult.DUT_Fail);
                    objTestCase2.UpdateTestResult(TestResult.DUT_Fail);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        /// <summary>
        /// Finds the AMS containing the given SourceCaps in the iteration's AMS list and expects
        /// its element 1 to be a SinkRequest. The reply is checked with isSourceCapVal set, so
        /// Accept is read at element 2 and PS_RDY at 3, both into the same result. Returns true
        /// once the Accept is found. An element index of 0 is treated as missing.
        /// </summary>
        public bool ValidateRequestFollowingSourceCap(PDTestResult pDTestResult, CurrentIterationDetails objCurrentIterationDetails, PDMessage sourceCapMsg)
        {
            bool returnValue = false;
            try
            {
                AtomicMessageSequence sourceCapsAms = NorveVo.LibExtension.GetAMSForMsg(objCurrentIterationDetails.amsList, sourceCapMsg.ActualGlobalIndex, false);
                {
                    if (sourceCapsAms != null)
                    {
                        if (sourceCapsAms.ExpAMS.AmsElement.Count > 1)
                        {
                            int reqAMSIdx = sourceCapsAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            if (reqAMSIdx > 0)
                            {
                                PDMessage reqMsgs = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[reqAMSIdx];
                                if (reqMsgs != null && reqMsgs.msgType == MsgType.SinkRequest)
                                {
                                    ValidateReqResponse(pDTestResult, pDTestResult, sourceCapsAms, reqMsgs, objCurrentIterationDetails, ref returnValue, true);
                                }
                                else
                                {
                                    pDTestResult.UpdateTestResult(TestResult.DUT_Fail);
                                    pDTestResult.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SinkRequest.DeclaredName()));
                                }
                            }
                            else
                            {
                                pDTestResult.UpdateTestResult(TestResult.DUT_Fail);
                                pDTestResult.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SinkRequest.DeclaredName()));
                            }

                        }
                        else
                        {
                            pDTestResult.UpdateTestResult(TestResult.DUT_Fail);
                            pDTestResult.UpdateTestDesc(String.Format("Check the {0} message in the capture and confirm the failure", MsgType.SinkRequest.DeclaredName()));
                        }
                    }
                    else
                    {
                        pDTestResult.UpdateTestResult(TestResult.DUT_Fail);
                        pDTestResult.UpdateTestDesc(String.Format("Check the {0} AMS in the capture and confirm the failure", AMSName.Source_Capabilities.DeclaredName()));
                    }
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return returnValue;
        }
        /// <summary>
        /// Resolves the Accept for a request, allowing Wait retries, then the PS_RDY transition. A
        /// request AMS has Accept at element 1 and PS_RDY at 2; a Source_Capabilities AMS shifts
        /// both by one. ValidateWaitMessage returns the final reply after any Waits. Only an Accept
        /// with a resolvable AMS passes objTestCase1 and sets isValidReqSequence, which is never
        /// cleared here. The return value is ReqMsg unchanged. Too few elements or a missing reply
        /// message records nothing.
        /// </summary>
        public PDMessage ValidateReqResponse(PDTestResult objTestCase1, PDTestResult objTestCase2, AtomicMessageSequence requestAms, PDMessage ReqMsg, CurrentIterationDetails objCurentIterationDetail, ref bool isValidReqSequence, bool isSourceCapVal = false)
        {

            try
            {
                int accElement = isSourceCapVal ? 2 : 1;
                int psRdyElement = isSourceCapVal ? 3 : 2;
                if (requestAms.ExpAMS.AmsElement.Count > accElement)
                {
                    int ind = requestAms.ExpAMS.AmsElement[accElement].ObtainedPDMsgIndex;
                    PDMessage accRespMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ind);
                    if (accRespMsg != null)
                    {
                        bool isIgnoreAMSName = false;
                        // The scan starts at the request AMS's index and ends at the iteration's
                        // stop AMS.
                        PDMessage waitRetryMsg = m_ObjPD2Helper.ValidateWaitMessage(objCurentIterationDetail.msgList, requestAms.AmsIndex, objCurentIterationDetail.iSPAmsList, requestAms.m_AMSName, ref isIgnoreAMSName, !isSourceCapVal, accElement);
                        if (waitRetryMsg != null && isIgnoreAMSName == false && waitRetryMsg.msgType == MsgType.Accept)
                        {

                            AtomicMessageSequence reqPwrAMS = NorveVo.LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, waitRetryMsg.ActualGlobalIndex, false);
                            if (reqPwrAMS != null)
                            {
                                objTestCase1.UpdateTestResult(TestResult.Pass);
                                isValidReqSequence = true;


                                /*Validation of PS_RDY transition*/
                                if (reqPwrAMS.ExpAMS.AmsElement.Count > psRdyElement)
                                {
                                    // PS_RDY is read from the AMS that contains the final Accept.
                                    // After Wait retries, it therefore comes from the retried
                                    // exchange rather than from requestAms.
                                    ValidatePsRdyTransition(objTestCase2, objCurentIterationDetail.msgList, reqPwrAMS, waitRetryMsg, psRdyElement, ref isValidReqSequence);
                                }
                                else
                                {
                                    objTestCase2.UpdateTestDesc(string.Format("DUT did not respond with {0} for {1} message at protocol index {2}", MsgType.PS_RDY.DeclaredName(), waitRetryMsg.msgType.DeclaredName(), accRespMsg.ActualGlobalIndex));
                                    objTestCase2.UpdateTestResult(TestResult.Fail);

                                }

                            }
                            else
                            {
                                objTestCase1.UpdateTestResult(TestResult.Fail);
                                objTestCase1.UpdateTestDesc(string.Format("Check the AMS for the {0} at the protocol index {1}", waitRetryMsg.msgType.DeclaredName(), waitRetryMsg.ActualGlobalIndex));

                                objTestCase2.UpdateTestResult(TestResult.Fail);

                            }
                        }
                        else
                        {
                            objTestCase1.UpdateTestResult(TestResult.Fail);
                            objTestCase1.UpdateTestDesc(string.Format("DUT failed to responds with {0} within {1} Retries", MsgType.Accept.DeclaredName(), PDSpecLimits.nCtsWaitCount));

                            objTestCase2.UpdateTestResult(TestResult.Fail);
                        }


                    }


                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }

            return ReqMsg;
        }
        /// <summary>
        /// Variant flow, run when the VIF says False and the SourceCaps differs. The tester request
        /// must carry invariant bit 1. Accept and PS_RDY then go to cases 1 and 2, a following sink
        /// capability exchange to case 3, and the timing of the DUT's new SourceCaps to case 4.
        /// Finally the field check runs again on the same request with the bit expected 0, and the
        /// reply check again into cases 3 and 4. A bit other than 1 only sets case 1 to DUT_Fail.
        /// </summary>
        public void ValidateVariantSrcCapPdos(PDTestResult objTestCase1, PDTestResult objTestCase2, PDTestResult objTestCase3, PDTestResult objTestCase4, AtomicMessageSequence requestAms, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                if (requestAms != null && requestAms.m_AMSName == AMSName.SinkRequest)
                {
                    if (requestAms.ExpAMS.AmsElement.Count > 1)
                    {
                        int ind = requestAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage reqPgkMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ind);
                        if (reqPgkMsg != null && reqPgkMsg.IsTesterMsg)
                        {
                            // The bit is read from the request's first data object; a missing
                            // element throws and is logged.
                            PDOElement mismatch = reqPgkMsg.PdoList[0].GetPDOElement(PDOEnum.Request_InvariantPDO);


                            AtomicMessageSequence pwrAMS = null;
                            ValidateTesterRequestMsg(objTestCase1, requestAms, objCurentIterationDetail, 1);



                            if (mismatch.ParamValue != 1)
                            {
                                objTestCase1.UpdateTestResult(TestResult.DUT_Fail);
                            }
                            else
                            {

                                bool segRecv = false;
                                reqPgkMsg = ValidateReqResponse(objTestCase1, objTestCase2, requestAms, reqPgkMsg, objCurentIterationDetail, ref segRecv);



                                // ValidateReqResponse returned the same request, so the next-AMS
                                // search starts from the request's own index.
                                pwrAMS = NorveVo.LibExtension.GetNextAMS(m_ObjConfHelp.StrmServ.GetAMSList_PortA, reqPgkMsg.ActualGlobalIndex, 0);
                                if (pwrAMS != null)
                                {
                                    PDMessage sinkCapMsg;
                                    PDMessage sinkCapExtMsg;
                                    if (pwrAMS.m_AMSName == AMSName.Sink_Capabilities)
                                    {
                                        if (requestAms.ExpAMS.AmsElement.Count > 1)
                                        {
                                            int elemIndex = pwrAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                            sinkCapMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(elemIndex);
                                            if (sinkCapMsg != null && sinkCapMsg.msgType == MsgType.SinkCaps && sinkCapMsg.IsTesterMsg)
                                            {
                                                List<PowerProfile> p_dutPowProf = new List<PowerProfile>();
                                                m_ObjConfHelp.GetPDOFromVIF(ref p_dutPowProf, true);
                                                ValidateSinkCapMsg(objTestCase3, p_dutPowProf, sinkCapMsg);
                                            }
                                        }

                                    }
                                    else if (pwrAMS.m_AMSName == AMSName.Sink_Capabilities_Extended)
                                    {
                                        if (requestAms.ExpAMS.AmsElement.Count > 1)
                                        {
                                            int elemIndex = pwrAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                            sinkCapExtMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(elemIndex);
                                            if (sinkCapExtMsg != null && sinkCapExtMsg.msgType == MsgType.SinkCapsExtended && sinkCapExtMsg.IsTesterMsg)
                                            {
                                                ValidateSinkCapExtMsg(objTestCase3, sinkCapExtMsg);
                                            }
                                        }
                                    }

                                    // Finds the first SourceCaps at or after the next AMS's stop
                                    // index within the iteration. It may be null, in which case
                                    // the timing check throws internally and records nothing.
                                    PDMessage srcCapMessage1 = objCurentIterationDetail.msgList.Find(x => x.msgType == MsgType.SourceCaps && x.ActualGlobalIndex >= pwrAMS.GlobalSpIndex
                                    && x.ActualGlobalIndex <= objCurentIterationDetail.iSpMsgList);
                                    // The timing reference is the message at the next AMS's stop
                                    // index. When that is absent, the first control message
                                    // between that AMS's start and the SourceCaps is used.
                                    PDMessage psRdy = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(pwrAMS.GlobalSpIndex);
                                    if (psRdy != null)
                                    {
                                        ValidateSourceCapTiming(objTestCase4, srcCapMessage1, psRdy, true);


                                    }
                                    else
                                    {
                                        psRdy = objCurentIterationDetail.msgList.Find(x => x.m_MsgCategory == MsgCatagory.CTRLMsg && x.ActualGlobalIndex >= pwrAMS.GlobalStIndex
                                        && x.ActualGlobalIndex <= srcCapMessage1.ActualGlobalIndex);
                                        if (psRdy != null)
                                        {
                                            ValidateSourceCapTiming(objTestCase4, srcCapMessage1, psRdy, true);
                                        }
                                    }
                                }
                                // These two calls repeat the field and reply checks on the same
                                // request AMS, with the invariant bit expected to be 0 and the
                                // results going to cases 1, 3 and 4.
                                ValidateTesterRequestMsg(objTestCase1, requestAms, objCurentIterationDetail);
                                ValidateReqResponse(objTestCase3, objTestCase4, requestAms, reqPgkMsg, objCurentIterationDetail, ref segRecv);

                            }

                        }
                        else
                        {
                            objTestCase1.UpdateTestDesc(String.Format("Tester failed to initiate {0} message", MsgType.SinkRequest.DeclaredName()));
                            objTestCase1.UpdateTestResult(TestResult.DUT_Fail);
                            objTestCase2.UpdateTestResult(TestResult.DUT_Fail);
                            objTestCase3.UpdateTestResult(TestResult.DUT_Fail);
                        }

                    }
                }
                else
                {
                    objTestCase1.UpdateTestDesc(String.Format("Tester failed to initiate {0} message", MsgType.SinkRequest.DeclaredName()));
                    objTestCase1.UpdateTestResult(TestResult.DUT_Fail);
                    objTestCase2.UpdateTestResult(TestResult.DUT_Fail);
                    objTestCase3.UpdateTestResult(TestResult.DUT_Fail);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
        }


        /// <summary>
        /// This method will check that the Source Capabilities message starts within 2s of the end of the given message
        /// </summary>
        /// <param name="objTestCase"></param>
        /// <param name="srcCapMessage"></param>
        /// <param name="pdMessage"></param>
        /// <param name="updateFailTestResult"></param>
        /// <returns></returns>
        public bool ValidateSourceCapTiming(PDTestResult objTestCase, PDMessage srcCapMessage, PDMessage pdMessage, bool updateFailTestResult = true)
        {
            bool result = false;
            try
            {
                // The gap is the SourceCaps start minus the reference stop, in seconds. Anything
                // below 2 passes, including a negative gap when the SourceCaps came first.
                // Example: 1.999 passes and 2.0 fails.
                double dTimeDif = srcCapMessage.dStartTime - pdMessage.dStopTime;
                if (dTimeDif < 2)
                {
                    objTestCase.UpdateTestResult(TestResult.Pass);
                    objTestCase.UpdateTestDesc(string.Format("DUT sent {0} within {1}s", srcCapMessage.msgType.DeclaredName(), 2));
                    result = true;
                }
                else
                {
                    // With the flag off, a late SourceCaps returns false without writing a result,
                    // leaving the outcome to the caller.
                    if (updateFailTestResult)
                    {
                        objTestCase.UpdateTestResult(TestResult.Fail);
                        objTestCase.UpdateTestDesc(string.Format("DUT failed to send {0} within {1}s", srcCapMessage.msgType.DeclaredName(), 2));
                    }


                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        /// <summary>
        /// Compares a Sink_Capabilities message with the DUT's VIF PDOs entry by entry; if the
        /// counts differ, nothing is checked. Every entry's supply type is checked. EPR_AVS entries
        /// skip the voltage and current checks, and EPR_PPS entries skip the current check.
        /// </summary>
        public void ValidateSinkCapMsg(PDTestResult objTestCase1, List<PowerProfile> dutPowProf, PDMessage sinkCapMsg)
        {
            try
            {
                PDOEnum nom_v = PDOEnum.CTS_SinkVoltage2;
                PDOEnum nom_I = PDOEnum.CTS_OperationalMaxCurrent_SinkCap;

                List<PDOData> pdoList = sinkCapMsg.PdoList;

                if (pdoList.Count == dutPowProf.Count)
                {
                    for (int j = 0; j < pdoList.Count; j++)
                    {

                        m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.CTS_SupplyType, (double)dutPowProf[j].supplyType, sinkCapMsg, j);

                        if (dutPowProf[j].PrgPwrSupplyType != ProgrammablePowerSupplyType.EPR_AVS)
                        {
                            // Once an augmented entry is seen, the PPS element names stay selected
                            // for every later entry, because nom_v and nom_I are not reset inside
                            // the loop.
                            if (dutPowProf[j].supplyType == PowerSupplyType.AugmentedPowerSupply)
                            {
                                nom_v = PDOEnum.CTS_MinOpVoltpps;
                                nom_I = PDOEnum.CTS_OpLimitCurrentpps;
                            }
                            if (dutPowProf[j].PrgPwrSupplyType != ProgrammablePowerSupplyType.EPR_PPS)
                            {
                                m_ObjPD2Helper.CheckPDOElement(objTestCase1, nom_I, dutPowProf[j].Current, sinkCapMsg, j);


                            }
                            m_ObjPD2Helper.CheckPDOElement(objTestCase1, nom_v, dutPowProf[j].Voltage, sinkCapMsg, j);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        /// <summary>
        /// Checks fixed expected values in the Sink_Capabilities_Extended fields: VID 0, the
        /// EPR-capable flag 1, and 0 for each other listed field. The loop starts at index 1, so
        /// PdoList[0] is not checked, and a list with one entry or none records nothing.
        /// </summary>
        public void ValidateSinkCapExtMsg(PDTestResult objTestCase1, PDMessage sinkCapExtMsg)
        {
            try
            {
                List<PDOData> pdoList = sinkCapExtMsg.PdoList;

                for (int j = 1; j < pdoList.Count; j++)
                {

                    m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.CTS_VID, 0, sinkCapExtMsg, j);
                    m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.Couse_EPRCapableDUT, 1, sinkCapExtMsg, j);
                    m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.CTS_USBHighestSpeed, 0, sinkCapExtMsg, j);
                    m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.CTS_USBSuspendSupported, 0, sinkCapExtMsg, j);
                    m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.CTS_HostCanObtain5V, 0, sinkCapExtMsg, j);
                    m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.CTS_HostCanObtain20V, 0, sinkCapExtMsg, j);
                    m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.CTS_BatteryInfo, 0, sinkCapExtMsg, j);
                    m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.CTS_BatteryPresent, 0, sinkCapExtMsg, j);
                    m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.CTS_HostIntegrityStatus, 0, sinkCapExtMsg, j);
                    m_ObjPD2Helper.CheckPDOElement(objTestCase1, PDOEnum.CTS_DevIntegrityStatus, 0, sinkCapExtMsg, j);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Confirms that the AMS element at psRdyElemindex is a PS_RDY from the DUT, then lets
        /// ValidatetSrcTransReqTimer judge the time from RespMsg to it. isValidPsRdySequence is set
        /// true only when that leaves the result at Pass, and is never set false here. An index
        /// past the AMS elements throws and is logged.
        /// </summary>
        public void ValidatePsRdyTransition(PDTestResult objTestCase1, List<PDMessage> msgList, AtomicMessageSequence requestAms, PDMessage RespMsg, int psRdyElemindex, ref bool isValidPsRdySequence)
        {
            try
            {

                int msgIndex = requestAms.ExpAMS.AmsElement[psRdyElemindex].ObtainedPDMsgIndex;
                PDMessage rdyMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                if (rdyMsg != null && rdyMsg.msgType == MsgType.PS_RDY && !rdyMsg.IsTesterMsg)
                {
                    /*Validate tSrcTransitionreqSrcSettleMed_2s in case of V => V2 cases if successfull the transition will be success*/
                    m_ObjPD2Helper.ValidatetSrcTransReqTimer(objTestCase1, msgList, RespMsg, rdyMsg, false);
                    if (objTestCase1.TestResult == TestResult.Pass)
                    {
                        isValidPsRdySequence = true;
                    }


                }
                else
                {
                    objTestCase1.UpdateTestResult(TestResult.Fail);
                    objTestCase1.UpdateTestDesc(string.Format("DUT did not respond with {0} for {1} message at protocol index {2}", MsgType.PS_RDY.DeclaredName(), RespMsg.msgType.DeclaredName(), RespMsg.ActualGlobalIndex));
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// This method will validate retry count of Wait message which acts as a amspplicable parameter for request source capabilites AMS sequence [Source_accept - Wait]
        /// </summary>
        /// <param name="requestAms"></param>
        /// <param name="waitRetryCount"></param>
        /// <param name="reqRespMsg"></param>
        /// <returns></returns>
        public bool ValidateWaitResponse(AtomicMessageSequence requestAms, int waitRetryCount, ref PDMessage reqRespMsg)
        {
            bool retTrue = false;
            int waitCounter = 0;
            try
            {
                // Walks the AMS elements after the request, counting Waits. An Accept seen while
                // the count is at most waitRetryCount returns true. Once the count exceeds the
                // limit, the next non-null element ends the scan. With waitRetryCount 2, Wait,
                // Wait, Accept is true, while Wait, Wait, Wait, Accept is false. Other message
                // types are passed over, and reqRespMsg ends as the last lookup result.
                for (int i = 1; i < requestAms.ExpAMS.AmsElement.Count; i++)
                {
                    reqRespMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(requestAms.ExpAMS.AmsElement[i].ObtainedPDMsgIndex);
                    if (reqRespMsg != null)
                    {
                        if (waitCounter <= waitRetryCount)
                        {
                            if (reqRespMsg.msgType == MsgType.Source_WAIT)
                            {
                                waitCounter++;
                            }
                            else if (reqRespMsg.msgType == MsgType.Accept)
                            {
                                retTrue = true;
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retTrue;
        }

        /// <summary>
        /// Builds load-step profiles from the VIF source PDOs. Fixed, variable and battery PDOs get
        /// nine steps at their voltage, with current at 0, 25, 50, 75, 100, 75, 50, 25 and 0% of
        /// maximum; a 9 V 3 A PDO gives 0, 0.75, 1.5, 2.25, 3, 2.25, 1.5, 0.75, 0 A. Augmented PDOs
        /// get seven steps, and only for PD30. A null entry passes the first test but throws at the
        /// augmented test; the exception is logged and the steps built so far are returned.
        /// </summary>
        public List<PowerProfile> GetLoadReqTransition(PD_Spec_Revision rev)
        {

            List<PowerProfile> loadTransition = new List<PowerProfile>();
            try
            {
                List<double> loadPercentage = new List<double>();
                loadPercentage.Add(0.0);
                loadPercentage.Add(0.25);
                loadPercentage.Add(0.5);
                loadPercentage.Add(0.75);
                loadPercentage.Add(1.0);
                loadPercentage.Add(0.75);
                loadPercentage.Add(0.5);
                loadPercentage.Add(0.25);
                loadPercentage.Add(0.0);



                List<double> load4Percentage = new List<double>();
                // Every entry of load4Percentage is 1, and the augmented steps use that value
                // directly as a current in amperes.
                double percent5 = 1;
                for (int i = 0; i < 7; i++)
                {
                    load4Percentage.Add(percent5);
                }

                List<PowerProfile> p_SrcPdo = new List<PowerProfile>();
                m_ObjConfHelp.GetPDOFromVIF(ref p_SrcPdo, true);
                for (int i = 0; i < p_SrcPdo.Count; i++)
                {
                    PowerProfile energyProfile = p_SrcPdo[i];
                    if (energyProfile != null && (energyProfile.supplyType == PowerSupplyType.FixedSupply || energyProfile.supplyType == PowerSupplyType.VARsupply || energyProfile.supplyType == PowerSupplyType.BatterySupply))
                    {
                        for (int ival = 0; ival < loadPercentage.Count; ival++)
                        {
                            PowerProfile energyProfileTemp = new PowerProfile(energyProfile.Voltage, energyProfile.Current * loadPercentage[ival], true, energyProfile.supplyType, energyProfile.Index, energyProfile.PrgPwrSupplyType, 0);
                            loadTransition.Add(energyProfileTemp);
                        }
                    }
                    else if (energyProfile.supplyType == PowerSupplyType.AugmentedPowerSupply)
                    {
                        if (rev == PD_Spec_Revision.PD30)
                        {
                            PowerProfile energyProfileTemp = null;
                            // For an augmented PDO with maximum current I, the seven currents are
                            // 1, 1, (1+I)/2, I, (1+I)/2, 1, 1. With I = 3 A that is 1, 1, 2, 3, 2,
                            // 1, 1.
                            for (int j = 0; j < load4Percentage.Count; j++)
                            {
                                if (j == 2 || j == 4)
                                {
                                    energyProfileTemp = new PowerProfile(energyProfile.Voltage, ((load4Percentage[j] + energyProfile.Current) / 2) , true, energyProfile.supplyType, energyProfile.Index, energyProfile.PrgPwrSupplyType, 0);

                                }
                                else if (j == 3)
                                {
                                    energyProfileTemp = new PowerProfile(energyProfile.Voltage, energyProfile.Current, true, energyProfile.supplyType, energyProfile.Index, energyProfile.PrgPwrSupplyType, 0);
                                }
                                else
                                {
                                    energyProfileTemp = new PowerProfile(energyProfile.Voltage, (load4Percentage[j]), true, energyProfile.supplyType, energyProfile.Index, energyProfile.PrgPwrSupplyType, 0);
                                }
                                loadTransition.Add(energyProfileTemp);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.Host log = AppFrameWork.FWAppObj.FWHost;
                MethodBase CurrentMethod = MethodBase.GetCurrentMethod();
                log.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", CurrentMethod.Name, ex));
            }
            return loadTransition;
        }
        /// <summary>
        /// Works like GetLoadReqTransition but splits augmented PDOs by programmable type. Non-AVS
        /// ones get the same seven PD30 steps. For PD30, each EPR_AVS PDO gets the nine load steps
        /// at each of three voltages from GetApdo_VoltageTransition, 27 profiles in all.
        /// transitionUpDate is passed on to choose the voltage set. Other revisions add no
        /// augmented steps.
        /// </summary>
        public List<PowerProfile> GetE_LoadRequestTransition(PD_Spec_Revision rev, bool transitionUpDate = false)
        {
            List<PowerProfile> e_LoadTransition = new List<PowerProfile>();
            try
            {
                List<double> loadPercentage = new List<double>();
                loadPercentage.Add(0.0);
                loadPercentage.Add(0.25);
                loadPercentage.Add(0.5);
                loadPercentage.Add(0.75);
                loadPercentage.Add(1.0);
                loadPercentage.Add(0.75);
                loadPercentage.Add(0.5);
                loadPercentage.Add(0.25);
                loadPercentage.Add(0.0);



                List<double> load4Percentage = new List<double>();
                double percent5 = 1;
                for (int i = 0; i < 7; i++)
                {
                    load4Percentage.Add(percent5);
                }

                List<PowerProfile> p_SrcPdo = new List<PowerProfile>();
                m_ObjConfHelp.GetPDOFromVIF(ref p_SrcPdo, true);
                for (int i = 0; i < p_SrcPdo.Count; i++)
                {
                    PowerProfile energyProfile = p_SrcPdo[i];
                    if (energyProfile != null && (energyProfile.supplyType == PowerSupplyType.FixedSupply || energyProfile.supplyType == PowerSupplyType.VARsupply || energyProfile.supplyType == PowerSupplyType.BatterySupply))
                    {
                        for (int ival = 0; ival < loadPercentage.Count; ival++)
                        {

                            PowerProfile energyProfileTemp = new PowerProfile(energyProfile.Voltage, energyProfile.Current * loadPercentage[ival], true, energyProfile.supplyType, energyProfile.Index, energyProfile.PrgPwrSupplyType, 0);
                            e_LoadTransition.Add(energyProfileTemp);
                        }
                    }
                    else if (energyProfile.supplyType == PowerSupplyType.AugmentedPowerSupply && energyProfile.PrgPwrSupplyType != ProgrammablePowerSupplyType.EPR_AVS)
                    {
                        if (rev == PD_Spec_Revision.PD30)
                        {
                            PowerProfile energyProfileTemp = null;
                            for (int j = 0; j < load4Percentage.Count; j++)
                            {
                                if (j == 2 || j == 4)
                                {
                                    energyProfileTemp = new PowerProfile(energyProfile.Voltage, ((load4Percentage[j] + energyProfile.Current) / 2), true, energyProfile.supplyType, energyProfile.Index, energyProfile.PrgPwrSupplyType, 0);

                                }
                                else if (j == 3)
                                {
                                    energyProfileTemp = new PowerProfile(energyProfile.Voltage, energyProfile.Current, true, energyProfile.supplyType, energyProfile.Index, energyProfile.PrgPwrSupplyType, 0);
                                }
                                else
                                {
                                    energyProfileTemp = new PowerProfile(energyProfile.Voltage, (load4Percentage[j]), true, energyProfile.supplyType, energyProfile.Index, energyProfile.PrgPwrSupplyType, 0);
                                }
                                e_LoadTransition.Add(energyProfileTemp);
                            }
                        }
                    }
                    else if (energyProfile.supplyType == PowerSupplyType.AugmentedPowerSupply && energyProfile.PrgPwrSupplyType == ProgrammablePowerSupplyType.EPR_AVS)
                    {
                        PowerProfile energyProfileTemp = null;
                        int sep_VCount = 3;//3 voltages: 9V, 13.8V and a mid value
                        if (rev == PD_Spec_Revision.PD30)
                        {
                            for (int k = 0; k < sep_VCount; k++)
                            {

                                // With transitionUpDate, the three voltages become 9 V, the PDO
                                // voltage, and their midpoint instead of the defaults.
                                double voltageTransition = GetApdo_VoltageTransition(energyProfile, k, transitionUpDate);
                                for (int j = 0; j < loadPercentage.Count; j++)
                                {

                                    energyProfileTemp = new PowerProfile(voltageTransition, energyProfile.Current * loadPercentage[j], true, energyProfile.supplyType, energyProfile.Index, energyProfile.PrgPwrSupplyType, 0);
                                    e_LoadTransition.Add(energyProfileTemp);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.Host log = AppFrameWork.FWAppObj.FWHost;
                MethodBase CurrentMethod = MethodBase.GetCurrentMethod();
                log.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", CurrentMethod.Name, ex));
            }
            return e_LoadTransition;
        }

        /// <summary>
        /// Maps index 0, 1 or 2 to one AVS test voltage. By default these are 9 V, 13.8 V and the
        /// profile voltage. With transitionUpDate they are 9 V, the profile voltage, and the
        /// midpoint of the two; a 28 V profile gives 9, 28 and 18.5 V. Any other index logs an
        /// error and returns 0.
        /// </summary>
        public double GetApdo_VoltageTransition(PowerProfile profile, int index, bool transitionUpDate = false)
        {
            double min9V = 0;
            double min13V = 0;
            double midValue = 0;
            double voltage = 0.0;
            try
            {
                min9V = 9;
                min13V = 13.8;
                midValue = profile.Voltage;

                if (transitionUpDate)
                {
                    min13V = profile.Voltage;// For Upvr in AVS tests
                    midValue = (min9V + profile.Voltage) / 2;//For Upvr in AVS tests
                }
                switch (index)
                {
                case 0:
                    voltage = min9V;
                    break;
                case 1:
                    voltage = min13V;
                    break;
                case 2:
                    voltage = midValue;
                    break;
                default:
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + "Invalid index");
                    break;
                }
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return voltage;
        }

        /// <summary>
        /// For PD2x, filters the DUT PDOs to fixed, variable and battery entries in a new list. For
        /// other revisions it returns the input list itself, so later changes through either
        /// reference affect both. A null input with PD2x is logged and yields an empty list; with
        /// another revision null is returned.
        /// </summary>
        public List<PowerProfile> GetPDOReqConfigureFwCfg(PD_Spec_Revision rev, List<PowerProfile> dutPowProf)
        {

            List<PowerProfile> PdList = new List<PowerProfile>();
            try
            {
                if (rev == PD_Spec_Revision.PD2x)
                {
                    for (int j = 0; j < dutPowProf.Count; j++)
                    {
                        if (dutPowProf[j].supplyType == PowerSupplyType.FixedSupply || dutPowProf[j].supplyType == PowerSupplyType.VARsupply || dutPowProf[j].supplyType == PowerSupplyType.BatterySupply)
                            PdList.Add(dutPowProf[j]);
                    }
                }
                else
                {
                    PdList = dutPowProf;
                }
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return PdList;
        }

        /// <summary>
        /// Measures the power the UUT draws after it acknowledges with GoodCRC. VBUS comes from the
        /// power supply and current from the electronic load, each averaged over a 25 ms window
        /// starting 25 ms after the GoodCRC ends. The absolute current minus
        /// c2EprPowerMeasurement_HWLimit_A, floored at 0, is multiplied by VBUS and
        /// PDSpecLimits.Thousand to give the compared power. A value above pSnkSusp_mW fails; equal
        /// or below passes.
        /// </summary>
        public void ValidateVbusPowerLimit(PDTestResult objTestResult, PDMessage uutGoodCRCPdMsg)
        {

            try
            {
                // 0.025 is the window length that was discussed based on some testdrive analysis
                double vBusMeasurement = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDeviceType.PowerSupply, uutGoodCRCPdMsg.dStopTime + 0.025, 0.025, true);
                double iBusMeasurement = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDeviceType.ElectronicLoad, uutGoodCRCPdMsg.dStopTime + 0.025, 0.025, true);
                iBusMeasurement = Math.Abs(iBusMeasurement);

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, string.Format("UUT GoodCRC(Accept Respond) message stop time:{0},voltage:{1}V,Actual Current:{2}A", uutGoodCRCPdMsg.dStopTime, vBusMeasurement, iBusMeasurement));

                // Example: 5 V with 0.012 A measured leaves 0.002 A, giving 0.01 before the
                // Thousand scaling. Any current at or under 0.01 A yields zero power and a pass.
                iBusMeasurement = iBusMeasurement > c2EprPowerMeasurement_HWLimit_A ? iBusMeasurement - c2EprPowerMeasurement_HWLimit_A : 0;
                double pBusMeasurement = Math.Abs(vBusMeasurement * iBusMeasurement) * PDSpecLimits.Thousand;

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, string.Format("UUT GoodCRC(Accept Respond) message stop time:{0},voltage:{1}V,After tolerance Current:{2}A and protocol index :{3}.", uutGoodCRCPdMsg.dStopTime, vBusMeasurement, iBusMeasurement, uutGoodCRCPdMsg.ActualGlobalIndex));
                objTestResult.UpdateTestResult(pBusMeasurement > PDSpecLimits.pSnkSusp_mW ? TestResult.Fail : TestResult.Pass);
                objTestResult.UpdateTestDesc(string.Format("{0} is drawing power {1} mW and limit is {2} mW.", OriginType.UUT.DeclaredName(), Math.Round(pBusMeasurement, 5), PDSpecLimits.pSnkSusp_mW));


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Decides the Source_Info fallback verdict by revision. PD2x passes and returns true. PD30
        /// needs the tester's Get_Source_Info, answered in a Capabilities_Reset_Status_Response AMS
        /// by a Source_Info at element 1, which ValidateSIDO then judges. Any other revision is
        /// DUT_Fail. srcCapMessage and sinkCapExtMsg decide which SIDO checks run. The return value
        /// stays false unless ValidateSIDO sets it.
        /// </summary>
        public bool ValidateCheck1_Check2(PDTestResult Assertion, PD_Spec_Revision specRev, CurrentIterationDetails objCurrentIterationDetails, PDMessage srcCapMessage = null, PDMessage sinkCapExtMsg = null)
        {

            bool retVal = false;
            try
            {
                if (specRev == PD_Spec_Revision.PD2x)
                {
                    Assertion.UpdateTestResult(TestResult.Pass);
                    retVal = true;
                }
                else if (specRev == PD_Spec_Revision.PD30)
                {
                    // The first tester Get_Source_Info with an index up to the iteration end is
                    // used; the search has no lower bound.
                    PDMessage sourceInfo = objCurrentIterationDetails.msgList.Find(x => x.msgType == MsgType.Get_Source_Info && x.IsTesterMsg && x.ActualGlobalIndex <= objCurrentIterationDetails.iSpMsgList);
                    if (sourceInfo != null)
                    {
                        AtomicMessageSequence srcInfoAms = NorveVo.LibExtension.GetAMSForMsg(objCurrentIterationDetails.amsList, sourceInfo.ActualGlobalIndex, false);
                        if (srcInfoAms != null && srcInfoAms.m_AMSName == AMSName.Capabilities_Reset_Status_Response)
                        {
                            if (srcInfoAms.ExpAMS.AmsElement.Count > 1)
                            {
                                int respSrcInfo = srcInfoAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                // A reply index of 0 or below counts as no reply and fails without
                                // a description.
                                if (respSrcInfo > 0)
                                {
                                    PDMessage srcInfoMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[respSrcInfo];
                                    if (srcInfoMsg != null && srcInfoMsg.msgType == MsgType.Source_Info)
                                    {
                                        ValidateSIDO(srcInfoMsg, srcCapMessage, Assertion, ref retVal, sinkCapExtMsg);
                                    }
                                    else
                                    {
                                        Assertion.UpdateTestDesc(string.Format("{0} failed to respond with {1} message at protocol index {2}.", OriginType.UUT.DeclaredName(), MsgType.Source_Info.DeclaredName(), respSrcInfo));
                                        Assertion.UpdateTestResult(TestResult.Fail);
                                        if (srcCapMessage == null)
                                            retVal = false;
                                    }
                                }
                                else
                                {
                                    Assertion.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                Assertion.UpdateTestResult(TestResult.Fail);
                            }

                        }
                        else
                        {
                            Assertion.UpdateTestResult(TestResult.DUT_Fail);
                        }
                    }
                    else
                    {
                        Assertion.UpdateTestDesc(string.Format("Tester failed to send {0}", MsgType.Get_Source_Info.DeclaredName()));
                        Assertion.UpdateTestResult(TestResult.DUT_Fail);
                    }
                }
                else
                {
                    Assertion.UpdateTestResult(TestResult.DUT_Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// This method will validate the SIDO
        /// </summary>
        /// <param name="sourceInfoMsg"></param>
        /// <param name="srcCapMessage"></param>
        /// <param name="Assertion_4_5"></param>
        /// <param name="retVal"></param>
        private void ValidateSIDO(PDMessage sourceInfoMsg, PDMessage srcCapMessage, PDTestResult Assertion_4_5, ref bool retVal, PDMessage sinkCapExtMsg = null)
        {
            try
            {
                PDOData sidoObj = sourceInfoMsg.PdoList[0];
                PDOElement call1 = sidoObj.GetPDOElement(PDOEnum.CTS_ObjectPortPowerRole);
                PDOElement call2 = sidoObj.GetPDOElement(PDOEnum.CTS_PortType);
                /*If src cap is not present 4.6.1:Check #1 B15…8 == B7…0 */
                if (srcCapMessage == null)
                {
                    if (call1.ParamValue != call2.ParamValue)
                    {
                        Assertion_4_5.UpdateTestResult(TestResult.Fail);
                        Assertion_4_5.UpdateTestDesc(string.Format("In SIDO1, B15…8 {0} is not equal to B7…0 {1}.", call1.PdoType.DeclaredName(), call2.PdoType.DeclaredName()));
                    }
                    else
                    {
                        retVal = true;
                        Assertion_4_5.UpdateTestResult(TestResult.Pass);
                    }
                }
                else
                {
                    /*If src cap is present*/
                    retVal = true;
                    /*4.6.2:CHECK #1 : if PDP of SC is <sido2*/
                    double maxPdp = 0;
                    // Dummy PDOs are left out, and only fixed supplies count toward maxPdp, so a
                    // SourceCaps with no fixed PDOs gives 0.
                    List<TestCaseHelper.PsTestSelection> srcPDOData = ModuleHelper.GetAllPowerProfileWithoutDummyPDO(srcCapMessage);
                    foreach (TestCaseHelper.PsTestSelection profile in srcPDOData)
                    {
                        if (profile.supplytype == PowerSupplyType.FixedSupply)
                        {
                            double pdp = profile.Voltage * profile.Current;
                            maxPdp = Math.Max(maxPdp, pdp);
                        }
                    }
                    // Source_Info must carry exactly two data objects; otherwise this check fails
                    // while retVal stays true.
                    if (sourceInfoMsg.PdoList.Count == 2)
                    {
                        PDOData sidoObj2 = sourceInfoMsg.PdoList[1];
                        PDOElement ValPowLolim = sidoObj2.GetPDOElement(PDOEnum.CTS_OperatingCurrentLimitation);
                        if (maxPdp < ValPowLolim.DecValue)
                        {
                            Assertion_4_5.UpdateTestResult(TestResult.Fail);
                            Assertion_4_5.UpdateTestDesc(string.Format("PDP of the Source Capabilities is less than SIDO2 B8…0 {0}", ValPowLolim.PdoType.DeclaredName()));
                        }
                        else
                        {
                            Assertion_4_5.UpdateTestResult(TestResult.Pass);
                            Assertion_4_5.UpdateTestDesc(string.Format("PDP of the Source Capabilities is greater or equal to SIDO2 B8…0 {0}", ValPowLolim.PdoType.DeclaredName()));
                        }
                    }
                    else { Assertion_4_5.UpdateTestResult(TestResult.Fail); Assertion_4_5.UpdateTestDesc(string.Format("Number of Data objects in {0} message is not set to 2", MsgType.Source_Info.DeclaredName())); }




                    /*4.6.1:Check #4: PDP of the Source Capabilities is greater or equal to the minimum of either PortPresentPDP in the Source_Info or Sink_Max_PDP field in the Sink_Capabilities_Extended Message*/

                    double pdpToValidate = 0;
                    if (sinkCapExtMsg != null)
                    {
                        PDOElement sidoPDCheck = sinkCapExtMsg.PdoList[0].GetPDOElement(PDOEnum.CTS_SinkMaxPDP);
                        // The two branches pick the smaller value; on a tie the Sink Max PDP is
                        // taken.
                        if (call1.DecValue < sidoPDCheck.DecValue)
                        {
                            pdpToValidate = call1.DecValue;
                        }
                        else if (sidoPDCheck.DecValue <= call1.DecValue)
                        {
                            pdpToValidate = sidoPDCheck.DecValue;
                        }
                    }
                    else
                    {
                        pdpToValidate = call1.DecValue;
                    }
                    if (maxPdp < pdpToValidate)
                    {
                        Assertion_4_5.UpdateTestResult(TestResult.Fail);
                        Assertion_4_5.UpdateTestDesc(string.Format("PDP of the Source Capabilities is less than minimum of either PortPresentPDP in the Source_Info or Sink_Max_PDP field in the Sink_Capabilities_Extended Message"));
                        retVal = false;
                    }
                    else
                    {
                        Assertion_4_5.UpdateTestResult(TestResult.Pass);
                        Assertion_4_5.UpdateTestDesc(string.Format("PDP of the Source Capabilities is greater or equal to the minimum of either PortPresentPDP in the Source_Info or Sink_Max_PDP field in the Sink_Capabilities_Extended Message"));

                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Checks VBUS around tSrcReady against the Find_vSrcNew bounds, widened by the flags
        /// below. The average covers 20 ms when isAVSFound is set and interval otherwise. A pass
        /// needs the average strictly inside the bounds, plus the secondary min/max test.
        /// isTime100Ms only selects the wording of the description.
        /// </summary>
        public void ValidateVBUSWithIn_tSrcReady(PDTestResult valTestResult, double prevVolt, double presVolt, double startTime, double interval, bool isHighPDO, PowerProfile currentPowerProfile, bool isTime100Ms = false, bool isAVSFound = false, bool isVBusValid = false, bool isPpsValid = false)
        { // isVBusValid = A/B, isAVSFound = C, isPpsValid = E if neither of them then it is D

            try
            {
                double vBusMin;
                double vBusMax;
                double minLimit = Find_vSrcNew_Min_Voltage(currentPowerProfile.supplyType, currentPowerProfile.Voltage, currentPowerProfile.MinVoltage, currentPowerProfile, currentPowerProfile.Current);
                double maxLimit = Find_vSrcNew_Max_Voltage(currentPowerProfile.supplyType, currentPowerProfile.Voltage, currentPowerProfile.Voltage);
                // isVBusValid widens each side by 0.5 V, and isPpsValid adds another 0.1 V only
                // together with it. Fixed 9 V goes from 8.55–9.45 V to 8.05–9.95 V, then to
                // 7.95–10.05 V. isPpsValid alone changes nothing.
                if (isVBusValid)
                {
                    minLimit = minLimit - 0.5;
                    maxLimit = maxLimit + 0.5;
                    if (isPpsValid)
                    {
                        minLimit = minLimit - 0.1;
                        maxLimit = maxLimit + 0.1;
                    }

                }


                long tick = 0;
                double actualstTime = startTime;

                // The crossing search spans 0.39 s for a higher PDO unless isAVSFound, in which
                // case it uses interval, and always uses interval for a lower PDO. Only a positive
                // tick moves the start away from startTime.
                if (prevVolt != presVolt)
                {
                    if (isHighPDO)
                    {
                        double lowPdoRefTime = isAVSFound ? interval : 0.39;
                        tick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(RTDeviceType.PowerSupply, startTime, lowPdoRefTime, minLimit, true); //390ms= 285ms - 670ms
                    }
                    else
                    {

                        tick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(RTDeviceType.PowerSupply, startTime, interval, maxLimit, false);
                    }
                    if (tick > 0)
                    {
                        actualstTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick);
                    }
                }

                // vSrcNew or vAvsNew
                string textLimit = "";
                if (isAVSFound)
                {
                    textLimit = "vSrcNew or vAvsNew or vPpsNew";
                }
                else
                {
                    textLimit = "vSrcNew or vPpsNew";
                }
                // With isAVSFound the window is a fixed 20 ms; otherwise interval sets both the
                // averaging span and the reported end time.
                double intervalToValidate = isAVSFound == true ? 0.02 : interval;
                double averageVBusMeasurement = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDeviceType.PowerSupply, actualstTime, intervalToValidate, out vBusMin, out vBusMax, true);

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, string.Format("startTime:{0},vbusDuringValidation:{1},presVolt:{2},vBusMin:{3},vBusMax:{4}", actualstTime, averageVBusMeasurement, presVolt, vBusMin, vBusMax));


                if (averageVBusMeasurement > minLimit && averageVBusMeasurement < maxLimit)
                {
                    // A higher PDO needs vBusMin above zero and a lower PDO needs vBusMax above
                    // zero, the same pairing as the after-settle check.
                    bool isProcessComplete = isHighPDO ? vBusMin > 0 : vBusMax > 0;
                    if (isProcessComplete)
                    {
                        if (isTime100Ms)
                        {

                            valTestResult.UpdateTestResult(TestResult.Pass);
                            valTestResult.UpdateTestDesc(string.Format("[PASS]:{0} limits between tSrcReady_Max(285ms) and tSrcReady_Max+100ms: Obtained voltage = {1}V, Expected voltage limit[{2}~{3}].{4} Measured from {5}s to {6}s", textLimit, averageVBusMeasurement.ToString("#.####"), minLimit, maxLimit, textLimit, actualstTime, actualstTime + intervalToValidate));
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Pass);
                            valTestResult.UpdateTestDesc(string.Format("[PASS]:{0} limits between tSrcReady_Max(285ms): Obtained voltage = {1}V, Expected voltage limit[{2}~{3}].{4} Measured from {5}s to {6}s", textLimit, averageVBusMeasurement.ToString("#.####"), minLimit, maxLimit, textLimit, actualstTime, actualstTime + intervalToValidate));
                        }
                    }
                    else
                    {
                        if (isTime100Ms)
                        {

                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc(string.Format("[FAIL]:{0} limits between tSrcReady_Max(285ms) and tSrcReady_Max+100ms: Obtained voltage = {1}V, Expected voltage limit[{2}~{3}].{4} Measured from {5}s to {6}s", textLimit, averageVBusMeasurement.ToString("#.####"), minLimit, maxLimit, textLimit, actualstTime, actualstTime + intervalToValidate));
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc(string.Format("[FAIL]:{0} limits between tSrcReady_Max(285ms): Obtained voltage = {1}V, Expected voltage limit[{2}~{3}].{4} Measured from {5}s to {6}s", textLimit, averageVBusMeasurement.ToString("#.####"), minLimit, maxLimit, textLimit, actualstTime, actualstTime + intervalToValidate));
                        }
                    }
                }
                else
                {
                    if (isTime100Ms)
                    {
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        valTestResult.UpdateTestDesc(string.Format("[FAIL]:{0} limits between tSrcReady_Max(285ms) and tSrcReady_Max+100ms: Obtained voltage = {1}V, Expected voltage limit[{2}~{3}].{4} Measured from {5}s to {6}s", textLimit, averageVBusMeasurement.ToString("#.####"), minLimit, maxLimit, textLimit, actualstTime, actualstTime + intervalToValidate));
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        valTestResult.UpdateTestDesc(string.Format("[FAIL]:{0} limits between tSrcReady_Max(285ms): Obtained voltage = {1}V, Expected voltage limit[{2}~{3}].{4} Measured from {5}s to {6}s", textLimit, averageVBusMeasurement.ToString("#.####"), minLimit, maxLimit, textLimit, actualstTime, actualstTime + intervalToValidate));
                    }
                }

            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PowerMeasurement, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        #endregion
    }
}
