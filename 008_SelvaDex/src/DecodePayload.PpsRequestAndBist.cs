/*
 * Decodes 32-bit USB Power Delivery data objects into PDOData records. Each field is cut out by
 * shift and mask, scaled to volts, amps or watts, and added to the record's ElementList with its
 * bit-range label, and a one-line PdoDesc summary is built. The two ProgrammablePowerSupply
 * methods handle augmented capability objects for the source and sink sides, choosing a layout
 * from bits 29:28. GetRequest_PdoDataList decodes request objects by finding, in the capability
 * lists held on UsbPDHelper, the type of the object each request points to, so those lists must be
 * filled before requests are decoded. GetBIST_PdoDataList decodes the first BIST object and
 * records its mode on the message; every method logs exceptions and keeps the work done so far.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;


namespace SelvaDex
{
    public partial class DecodePayload
    {
        /// <summary>
        /// Decodes one source-side augmented capability object into data, putting strEPRDesc in
        /// front of the summary text. The bool result is false on every path. Callers read the
        /// outcome from data, which is passed by ref: new entries are appended to its ElementList
        /// and PdoDesc is replaced.
        /// </summary>
        private bool ProgrammablePowerSupply(uint uiListdata, ref PDOData data, PowerSupplyType supplyType, string strEPRDesc)
        {
            bool bRet = false;
            try
            {
                bool bSkip = false;
                bool bDuplicate = false;

                // Bits 29:28 choose the layout. A value of 1 uses the EPR AVS form and 2 uses the
                // SPR AVS form. Any other value is decoded with the PPS form in the final branch.
                UInt32 PPSAPDOType = (uiListdata >> 28) & 0x3;
                if (PPSAPDOType == 0x11)
                {
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiListdata, 0, "", ""));
                    data.PdoDesc = "Reserved";
                }
                else if (PPSAPDOType == 0x1)
                {
                    // EPR AVS layout: a 9-bit maximum voltage at 25:17 and an 8-bit minimum
                    // voltage at 15:8, both in 100 mV steps, and an 8-bit power at 7:0 in whole
                    // watts. Example: raw values 200, 150 and 140 give 20.0 V, 15.0 V and 140 W.
                    UInt32 pdoType = ((uiListdata >> 30) & 0x3);
                    UInt32 ppsType = ((uiListdata >> 28) & 0x3);
                    UInt32 peakC = ((uiListdata >> 26) & 0x3);
                    UInt32 maxVoltage = ((uiListdata >> 17) & 0x1FF);
                    double maxVoltage_val = maxVoltage * 0.1;
                    UInt32 limit = ((uiListdata >> 16) & 0x1);
                    UInt32 minVoltage = ((uiListdata >> 8) & 0xFF);
                    double minVoltage_val = minVoltage * 0.1;
                    UInt32 maxPower = ((uiListdata >> 0) & 0xFF);
                    double maxPower_val = maxPower;
                    string s1 = "[31:30]";
                    string s2 = "[29:28]";
                    string s3 = "[27:26]";
                    string s4 = "[25:17]";
                    string s5 = "[16]";
                    string s6 = "[15:8]";
                    string s7 = "[7:0]";
                    // Elements go in from the lowest field up to the supply type, so ElementList
                    // starts with bits 7:0. Bit 16 is read as limit but stored as Reserved.
                    data.ElementList.Add(new PDOElement(PDOEnum.PDP, maxPower, maxPower_val, DecValuetoString(maxPower_val, "W"), s7));
                    data.ElementList.Add(new PDOElement(PDOEnum.Min_Voltage, minVoltage, minVoltage_val, DecValuetoString(minVoltage_val, "V"), s6));
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, limit, limit, "", s5));
                    data.ElementList.Add(new PDOElement(PDOEnum.Max_Voltage, maxVoltage, maxVoltage_val, DecValuetoString(maxVoltage_val, "V"), s4));
                    data.ElementList.Add(new PDOElement(PDOEnum.Peak_Current, peakC, peakC, "", s3));
                    data.ElementList.Add(new PDOElement(PDOEnum.programmable_power_Supply_Type, ppsType, ppsType, DecValuetoString(ppsType, ""), s2));
                    data.ElementList.Add(new PDOElement(PDOEnum.Supply_Type, pdoType, pdoType, supplyType.DeclaredName(), s1));

                    // Gives text such as "EPR AVS : (15~20)V 140W" after the prefix. With the
                    // "#.##" format a zero value prints as an empty string, so a zero field leaves
                    // nothing between its separators.
                    data.PdoDesc = strEPRDesc + "EPR AVS : " + "(" + minVoltage_val.ToString("#.##") + "~" + maxVoltage_val.ToString("#.##") + ")V " + maxPower_val.ToString("#.##") + "W";
                }
                else if (PPSAPDOType == 0x2)
                {
                    // SPR AVS layout: two 10-bit current limits in 10 mA steps, 19:10 for the 9–15
                    // V range and 9:0 for the 15–20 V range. Example: raw 300 gives 300*10/1000 =
                    // 3.0 A. Bits 25:20 are kept as one Reserved field.
                    UInt32 pdoType = ((uiListdata >> 30) & 0x3);
                    UInt32 ppsType = ((uiListdata >> 28) & 0x3);
                    UInt32 peakC = ((uiListdata >> 26) & 0x3);
                    UInt32 reserved1 = ((uiListdata >> 20) & 0x3F);
                    UInt32 maxCurrent15v = ((uiListdata >> 10) & 0x3FF);
                    double maxCurrent15v_val = maxCurrent15v * 10 / 1000.0;
                    UInt32 maxCurrent20v = ((uiListdata >> 0) & 0x3FF);
                    double maxCurrent20v_val = maxCurrent20v * 10 / 1000.0;
                    string s1 = "[31:30]";
                    string s2 = "[29:28]";
                    string s3 = "[27:26]";
                    string s4 = "[25:20]";
                    string s5 = "[19:10]";
                    string s6 = "[9:0]";
                    // This branch adds elements from the high bits down, the reverse of the EPR
                    // AVS branch, so the order of ElementList differs between layouts.
                    data.ElementList.Add(new PDOElement(PDOEnum.Supply_Type, pdoType, pdoType, supplyType.DeclaredName(), s1));
                    data.ElementList.Add(new PDOElement(PDOEnum.programmable_power_Supply_Type, ppsType, ppsType, DecValuetoString(ppsType, ""), s2));
                    string[] arr = EnumHelper.GetEnumDescription((PeakCurrentCapability)peakC).Split(':');
                    string str = "";
                    if (arr.Length >= 1)
                        str = arr[1];
                    // The peak-current bits are stored as their raw value with no display text.
                    data.ElementList.Add(new PDOElement(PDOEnum.Peak_Current, peakC, peakC, "", s3));
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved1, reserved1, "", s4));
                    data.ElementList.Add(new PDOElement(PDOEnum.Max_Current_15V, maxCurrent15v, maxCurrent15v_val, DecValuetoString(maxCurrent15v_val, "A"), s5, 10));
                    data.ElementList.Add(new PDOElement(PDOEnum.Max_Current_20V, maxCurrent20v, maxCurrent20v_val, DecValuetoString(maxCurrent20v_val, "A"), s6, 10));
                    // The voltage ranges in the summary are fixed text and only the two currents
                    // come from the object. Raw 300 and 225 give "SPR AVS :(9V~15V) 3A (15V~20V)
                    // 2.25A".
                    data.PdoDesc = strEPRDesc + "SPR AVS :" + "(9V~15V) " + maxCurrent15v_val.ToString("#.##") + "A (15V~20V) " + maxCurrent20v_val.ToString("#.##") + "A";
                }
                else
                {
                    // PPS layout: an 8-bit maximum voltage at 24:17 and an 8-bit minimum voltage
                    // at 15:8 in 100 mV steps, a 7-bit current at 6:0 in 50 mA steps, and a flag
                    // at bit 27. Example: raw 210, 33 and 60 give 21.0 V, 3.3 V and 60*0.05 = 3.0
                    // A.
                    UInt32 pdoType = ((uiListdata >> 30) & 0x3);
                    UInt32 ppsType = ((uiListdata >> 28) & 0x3);
                    UInt32 zero1 = ((uiListdata >> 27) & 0x1);
                    UInt32 peakC = ((uiListdata >> 25) & 0x3);
                    UInt32 maxVoltage = ((uiListdata >> 17) & 0xFF);
                    double maxVoltage_val = maxVoltage * 0.1;
                    UInt32 limit = ((uiListdata >> 16) & 0x1);
                    UInt32 minVoltage = ((uiListdata >> 8) & 0xFF);
                    // Only the minimum voltage goes through RoundOff3digits before it is stored
                    // and printed; the maximum voltage and the current keep the plain product.
                    double minVoltage_val = (minVoltage * 0.1).RoundOff3digits();
                    UInt32 zero2 = ((uiListdata >> 7) & 0x1);
                    UInt32 maxCurrent = ((uiListdata >> 0) & 0x7F);
                    double maxCurrent_val = maxCurrent * 0.05;
                    string s1 = "[31:30]";
                    string s2 = "[29:28]";
                    string s3 = "[27]";
                    string s4 = "[26:25]";
                    string s5 = "[24:17]";
                    string s6 = "[16]";
                    string s7 = "[15:8]";
                    string s8 = "[7]";
                    string s9 = "[6:0]";
                    // As in the EPR AVS branch, elements run from bits 6:0 upward to the supply
                    // type at 31:30.
                    data.ElementList.Add(new PDOElement(PDOEnum.Max_Current, maxCurrent, maxCurrent_val, DecValuetoString(maxCurrent_val, "A"), s9, 0));
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, zero2, zero2, "", s8));
                    data.ElementList.Add(new PDOElement(PDOEnum.Min_Voltage, minVoltage, minVoltage_val, DecValuetoString(minVoltage_val, "V"), s7));
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, limit, limit, "", s6));
                    data.ElementList.Add(new PDOElement(PDOEnum.Max_Voltage, maxVoltage, maxVoltage_val, DecValuetoString(maxVoltage_val, "V"), s5));
                    // Bits 26:25 are read into peakC but recorded as Reserved in this layout.
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, peakC, peakC, "", s4));
                    // Bit 27 is the only field in this layout shown as a power-limited flag, with
                    // its text coming from BitValuetoString.
                    data.ElementList.Add(new PDOElement(PDOEnum.PPS_Power_Limited, zero1, zero1, BitValuetoString(zero1), s3));
                    data.ElementList.Add(new PDOElement(PDOEnum.programmable_power_Supply_Type, ppsType, ppsType, DecValuetoString(ppsType, ""), s2));
                    data.ElementList.Add(new PDOElement(PDOEnum.Supply_Type, pdoType, pdoType, supplyType.DeclaredName(), s1));
                    // With the example raw values above the summary reads "PPS: (3.3~21)V 3A"
                    // after the prefix.
                    data.PdoDesc = strEPRDesc + "PPS: " + "(" + minVoltage_val.ToString("#.##") + "~" + maxVoltage_val.ToString("#.##") + ")V " + maxCurrent_val.ToString("#.##") + "A";
                }
            }
            catch (System.Exception msg)
            {
                // The exception is logged as an error and not rethrown. Entries already appended
                // to ElementList remain, and PdoDesc keeps its earlier value because each branch
                // sets it last.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,"BeltaRex : UsbPDHelper -> ProgrammablePowerSupply()" + msg);
            }
            return bRet;
        }
        /// <summary>
        /// Sink-side counterpart of ProgrammablePowerSupply with the same three layouts chosen from
        /// bits 29:28. Its summaries have no prefix, and peak-current bits are stored as Reserved
        /// rather than as Peak_Current. It returns false on every path, and the decoding is
        /// delivered through data.
        /// </summary>
        private bool ProgrammablePowerSupplySink(uint uiListdata, ref PDOData data, PowerSupplyType supplyType)
        {
            bool bRet = false;
            try
            {
                // The layout is chosen the same way as on the source side: 1 selects EPR AVS, 2
                // selects SPR AVS, and other values use the PPS form.
                UInt32 PPSAPDOType = (uiListdata >> 28) & 0x3;
                if (PPSAPDOType == 0x10 && PPSAPDOType == 0x11)
                {
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiListdata, 0, "", ""));
                    data.PdoDesc = "Reserved";
                }
                else if (PPSAPDOType == 0x1)
                {
                    // Same EPR AVS bit layout and scaling as the source method: 100 mV voltage
                    // steps and whole-watt power.
                    UInt32 pdoType = ((uiListdata >> 30) & 0x3);
                    UInt32 ppsType = ((uiListdata >> 28) & 0x3);
                    UInt32 peakC = ((uiListdata >> 26) & 0x3);
                    UInt32 maxVoltage = ((uiListdata >> 17) & 0x1FF);
                    double maxVoltage_val = maxVoltage * 0.1;
                    UInt32 limit = ((uiListdata >> 16) & 0x1);
                    UInt32 minVoltage = ((uiListdata >> 8) & 0xFF);
                    double minVoltage_val = minVoltage * 0.1;
                    UInt32 maxPower = ((uiListdata >> 0) & 0xFF);
                    double maxPower_val = maxPower;
                    string s1 = "[31:30]";
                    string s2 = "[29:28]";
                    string s3 = "[27:26]";
                    string s4 = "[25:17]";
                    string s5 = "[16]";
                    string s6 = "[15:8]";
                    string s7 = "[7:0]";
                    data.ElementList.Add(new PDOElement(PDOEnum.PDP, maxPower, maxPower_val, DecValuetoString(maxPower_val, "W"), s7));
                    data.ElementList.Add(new PDOElement(PDOEnum.Min_Voltage, minVoltage, minVoltage_val, DecValuetoString(minVoltage_val, "V"), s6));
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, limit, limit, "", s5));
                    data.ElementList.Add(new PDOElement(PDOEnum.Max_Voltage, maxVoltage, maxVoltage_val, DecValuetoString(maxVoltage_val, "V"), s4));
                    // Unlike the source form, bits 27:26 are recorded as Reserved and not as
                    // Peak_Current.
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, peakC, peakC, "", s3));
                    data.ElementList.Add(new PDOElement(PDOEnum.programmable_power_Supply_Type, ppsType, ppsType, DecValuetoString(ppsType, ""), s2));
                    data.ElementList.Add(new PDOElement(PDOEnum.Supply_Type, pdoType, pdoType, supplyType.DeclaredName(), s1));

                    // The summary has no strEPRDesc prefix and has no space before the colon, e.g.
                    // "EPR AVS: (15~20)V 140W".
                    data.PdoDesc = "EPR AVS: " + "(" + minVoltage_val.ToString("#.##") + "~" + maxVoltage_val.ToString("#.##") + ")V " + maxPower_val.ToString("#.##") + "W";
                }
                else if (PPSAPDOType == 0x2)
                {
                    // SPR AVS for a sink has no peak-current entry. The bits above 19 are kept as
                    // a single Reserved element labelled [27:20]. The two currents use the same 10
                    // mA scaling as the source form.
                    UInt32 pdoType = ((uiListdata >> 30) & 0x3);
                    UInt32 ppsType = ((uiListdata >> 28) & 0x3);
                    UInt32 reserved = ((uiListdata >> 20) & 0x7F);
                    UInt32 maxCurrent15v = ((uiListdata >> 10) & 0x3FF);
                    double maxCurrent15v_val = maxCurrent15v * 10 / 1000.0;
                    UInt32 maxCurrent20v = ((uiListdata >> 0) & 0x3FF);
                    double maxCurrent20v_val = maxCurrent20v * 10 / 1000.0;
                    string s1 = "[31:30]";
                    string s2 = "[29:28]";
                    string s3 = "[27:20]";
                    string s4 = "[19:10]";
                    string s5 = "[9:0]";
                    data.ElementList.Add(new PDOElement(PDOEnum.Supply_Type, pdoType, pdoType, supplyType.DeclaredName(), s1));
                    data.ElementList.Add(new PDOElement(PDOEnum.programmable_power_Supply_Type, ppsType, ppsType, DecValuetoString(ppsType, ""), s2));
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved, reserved, "", s3));
                    data.ElementList.Add(new PDOElement(PDOEnum.Max_Current_15V, maxCurrent15v, maxCurrent15v_val, DecValuetoString(maxCurrent15v_val, "A"), s4,10));
                    data.ElementList.Add(new PDOElement(PDOEnum.Max_Current_20V, maxCurrent20v, maxCurrent20v_val, DecValuetoString(maxCurrent20v_val, "A"), s5,10));

                    data.PdoDesc = "SPR AVS :" + "(9V~15V) " + maxCurrent15v_val.ToString("#.##") + "A (15V~20V) " + maxCurrent20v_val.ToString("#.##") + "A";
                }
                else
                {
                    // Sink PPS layout: bits 27:25 are read as one 3-bit value and stored as
                    // Reserved, and there is no power-limited flag. The minimum voltage is not
                    // passed through RoundOff3digits here.
                    UInt32 pdoType = ((uiListdata >> 30) & 0x3);
                    UInt32 ppsType = ((uiListdata >> 28) & 0x3);
                    UInt32 peakC = ((uiListdata >> 25) & 0x7);
                    UInt32 maxVoltage = ((uiListdata >> 17) & 0xFF);
                    double maxVoltage_val = maxVoltage * 0.1;
                    UInt32 limit = ((uiListdata >> 16) & 0x1);
                    UInt32 minVoltage = ((uiListdata >> 8) & 0xFF);
                    double minVoltage_val = minVoltage * 0.1;
                    UInt32 zero2 = ((uiListdata >> 7) & 0x1);
                    UInt32 maxCurrent = ((uiListdata >> 0) & 0x7F);
                    double maxCurrent_val = maxCurrent * 0.05;
                    string s1 = "[31:30]";
                    string s2 = "[29:28]";
                    string s3 = "[27:25]";
                    string s4 = "[24:17]";
                    string s5 = "[16]";
                    string s6 = "[15:8]";
                    string s7 = "[7]";
                    string s8 = "[6:0]";

                    // Elements again run from the lowest field up. This Max_Current entry is built
                    // without the trailing argument that the source version passes.
                    data.ElementList.Add(new PDOElement(PDOEnum.Max_Current, maxCurrent, maxCurrent_val, DecValuetoString(maxCurrent_val, "A"), s8));
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, zero2, zero2, "", s7));
                    data.ElementList.Add(new PDOElement(PDOEnum.Min_Voltage, minVoltage, minVoltage_val, DecValuetoString(minVoltage_val, "V"), s6));
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, limit, limit, "", s5));
                    data.ElementList.Add(new PDOElement(PDOEnum.Max_Voltage, maxVoltage, maxVoltage_val, DecValuetoString(maxVoltage_val, "V"), s4));
                    data.ElementList.Add(new PDOElement(PDOEnum.Reserved, peakC, peakC, "", s3));
                    data.ElementList.Add(new PDOElement(PDOEnum.programmable_power_Supply_Type, ppsType, ppsType, DecValuetoString(ppsType, ""), s2));
                    data.ElementList.Add(new PDOElement(PDOEnum.Supply_Type, pdoType, pdoType, supplyType.DeclaredName(), s1));

                    data.PdoDesc = "PPS: " + "(" + minVoltage_val.ToString("#.##") + "~" + maxVoltage_val.ToString("#.##") + ")V " + maxCurrent_val.ToString("#.##") + "A";
                }
            }
            catch (System.Exception msg)
            {
                // As on the source side, the error is logged and swallowed, and any partial
                // entries stay in data.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : UsbPDHelper -> ProgrammablePowerSupply()" + msg);
            }
            return bRet;
        }
        /// <summary>
        /// Decodes each request data object in pdoList into one PDOData, in input order. The object
        /// position in the top bits identifies the capability the request refers to, and that
        /// capability's supply type chooses the field layout. isTestermsg says which side sent the
        /// request. A specRev of 2 switches to a 4-bit position and the newer flag layout.
        /// </summary>
        private List<PDOData> GetRequest_PdoDataList(List<UInt32> pdoList, uint specRev, bool isTestermsg)
        {
            List<PDOData> pdoDataList = new List<PDOData>();
            try
            {
                for (int i = 0; i < pdoList.Count; i++)
                {
                    // Every record keeps the raw 32-bit word in PdoRawData, including records that
                    // end up marked Reserved.
                    PDOData data = new PDOData("");
                    data.PdoRawData = pdoList[i];
                    // The position is 3 bits (30:28) by default and 4 bits (31:28) when specRev is
                    // 2. Example: 0xA000012C gives 2 with the 3-bit mask and 10 with the 4-bit
                    // mask.
                    uint objPos = (pdoList[i] >> 28) & 0x7;
                    if (specRev == 2)
                        objPos = (pdoList[i] >> 28) & 0xF;

                    PDOElement element = null;
                    // The first lookup uses the DUT source capability list. Its out element is
                    // used later to tell AVS from PPS in the augmented branch.
                    PowerSupplyType EPRsourceType = Get_Supplytype_PDOind(UsbPDHelper.m_DUT_src_capList, objPos, /*isDUTmsgEPREdFlow*/ false, out element);

                    // When the tester has advertised source capabilities and the request was not
                    // sent by the tester, the lookup is repeated on the tester's list, and both
                    // the supply type and element are replaced. If the tester list is empty, the
                    // DUT result stands.
                    if (UsbPDHelper.m_Tester_src_capList.Count > 0)
                    {
                        if (!isTestermsg)
                            EPRsourceType = Get_Supplytype_PDOind(UsbPDHelper.m_Tester_src_capList, objPos, /*isDUTmsgEPREdFlow*/ false, out element);
                    }

                    // Fixed and variable supplies share one layout: operating current at 19:10 and
                    // maximum current at 9:0, both in 10 mA steps. Example: raw 300 and 500 give
                    // 3.0 A and 5.0 A.
                    if (EPRsourceType == PowerSupplyType.Fixed_Supply_PDO || EPRsourceType == PowerSupplyType.Variable)
                    {
                        // Both position widths and both reserved widths are extracted here. Only
                        // the pair that matches specRev is added to the list below.
                        uint ReservedBit31 = (pdoList[i] >> 31) & 0x1;
                        uint ObjectPos = (pdoList[i] >> 28) & 0x7;
                        uint ObjectPos1 = (pdoList[i] >> 28) & 0xF;
                        uint GiveBackFlag = (pdoList[i] >> 27) & 0x1;
                        uint CapabilityMismatch = (pdoList[i] >> 26) & 0x1;
                        uint USBCommunicationsCapable = (pdoList[i] >> 25) & 0x1;
                        uint NoUSBSuspend = (pdoList[i] >> 24) & 0x1;
                        uint UnchunkedExtendedMessageSupport = (pdoList[i] >> 23) & 0x1;
                        uint EPRModeCapable = (pdoList[i] >> 22) & 0x1;
                        uint Reserved1 = (pdoList[i] >> 20) & 0xF;
                        uint Reserved = (pdoList[i] >> 20) & 0x3;
                        uint OperationalCurrent = (pdoList[i] >> 10) & 0x3FF;
                        uint MaxCurrent = (pdoList[i] >> 0) & 0x3FF;
                        double OperationalCurrent_val = OperationalCurrent * 10 / 1000.0;
                        double MaxCurrent_val = MaxCurrent * 10 / 1000.0;

                        string s1 = "[31]";
                        string s2 = "[30:28]";
                        string s3 = "[31:28]";
                        string s4 = "[27]";
                        string s5 = "[26]";
                        string s6 = "[25]";
                        string s7 = "[24]";
                        string s8 = "[23]";
                        string s9 = "[23:20]";
                        string s10 = "[22]";
                        string s11 = "[21:20]";
                        string s12 = "[19:10]";
                        string s13 = "[9:0]";
                        string maxVal = "MaxCurrent = ";
                        // When the give-back bit (27) is set, bits 9:0 are labelled Min_Current
                        // and the summary says "MinCurrent =". The value and its scaling are the
                        // same in both cases.
                        if (GiveBackFlag == 0)
                            data.ElementList.Add(new PDOElement(PDOEnum.Max_Current, MaxCurrent, MaxCurrent_val, DecValuetoString(MaxCurrent_val, "A"), s13, 10));
                        else
                        {
                            maxVal = "MinCurrent = ";
                            data.ElementList.Add(new PDOElement(PDOEnum.Min_Current, MaxCurrent, MaxCurrent_val, DecValuetoString(MaxCurrent_val, "A"), s13, 10));
                        }
                        data.ElementList.Add(new PDOElement(PDOEnum.Operational_Current, OperationalCurrent, OperationalCurrent_val, DecValuetoString(OperationalCurrent_val, "A"), s12, 10));
                        // With specRev 2, bits 23 and 22 are flags, 21:20 are reserved and the
                        // position spans 31:28. Otherwise bits 23:20 form one reserved field, the
                        // position spans 30:28 and bit 31 is reserved.
                        if (specRev == 2)
                        {
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved, Reserved, "", s11, 2));
                            data.ElementList.Add(new PDOElement(PDOEnum.EPRModeCapable, EPRModeCapable, EPRModeCapable, "", s10, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.Unchunked_Extended_Msg_Support, UnchunkedExtendedMessageSupport, UnchunkedExtendedMessageSupport, BitValuetoString(UnchunkedExtendedMessageSupport), s8, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.Object_Position, ObjectPos1, ObjectPos1, "", s3, 4));
                        }
                        else
                        {
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved1, Reserved1, "", s9));
                            data.ElementList.Add(new PDOElement(PDOEnum.Object_Position, ObjectPos, ObjectPos, "", s2));
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, ReservedBit31, ReservedBit31, "", s1));
                        }
                        // Bits 27 down to 24 are single-bit flags common to both revisions. Each
                        // one gets its display text from BitValuetoString.
                        data.ElementList.Add(new PDOElement(PDOEnum.No_USB_Suspend, NoUSBSuspend, NoUSBSuspend, BitValuetoString(NoUSBSuspend), s7, 1));
                        data.ElementList.Add(new PDOElement(PDOEnum.USB_Communications_Capable, USBCommunicationsCapable, USBCommunicationsCapable, BitValuetoString(USBCommunicationsCapable), s6, 1));
                        data.ElementList.Add(new PDOElement(PDOEnum.Capability_Mismatch, CapabilityMismatch, CapabilityMismatch, BitValuetoString(CapabilityMismatch), s5, 1));
                        data.ElementList.Add(new PDOElement(PDOEnum.Give_Back_Flag, GiveBackFlag, GiveBackFlag, BitValuetoString(GiveBackFlag), s4, 1));
                        if (specRev == 2)
                        {
                            // The "#0.##" format keeps a leading zero, so raw 300 and 500 give
                            // "OpCurrent = 3A; MaxCurrent = 5A", and a zero current prints "0".
                            data.PdoDesc = "PDO#" + ObjectPos1.ToString() + " " + EPRsourceType.DeclaredName() +
                            "; OpCurrent = " + OperationalCurrent_val.ToString("#0.##") + "A; " + maxVal + MaxCurrent_val.ToString("#0.##") + "A";
                        }
                        else
                        {
                            data.PdoDesc = "PDO#" + ObjectPos.ToString() + " " + EPRsourceType.DeclaredName() +
                            "; OpCurrent = " + OperationalCurrent_val.ToString("#0.##") + "A; " + maxVal + MaxCurrent_val.ToString("#0.##") + "A";
                        }
                    }
                    else if (EPRsourceType == PowerSupplyType.Battery)
                    {

                        // The battery layout uses the same flag and position bits as the fixed
                        // layout. Only the two 10-bit values at 19:10 and 9:0 mean power instead
                        // of current.
                        uint ReservedBit31 = (pdoList[i] >> 31) & 0x1;
                        uint ObjectPos = (pdoList[i] >> 28) & 0x7;
                        uint ObjectPos1 = (pdoList[i] >> 28) & 0xF;
                        uint GiveBackFlag = (pdoList[i] >> 27) & 0x1;
                        uint CapabilityMismatch = (pdoList[i] >> 26) & 0x1;
                        uint USBCommunicationsCapable = (pdoList[i] >> 25) & 0x1;
                        uint NoUSBSuspend = (pdoList[i] >> 24) & 0x1;
                        uint UnchunkedExtendedMessageSupport = (pdoList[i] >> 23) & 0x1;
                        uint EPRModeCapable = (pdoList[i] >> 22) & 0x1;
                        uint Reserved1 = (pdoList[i] >> 20) & 0xF;
                        uint Reserved = (pdoList[i] >> 20) & 0x3;
                        uint OperationalPower = (pdoList[i] >> 10) & 0x3FF;
                        uint MaxPower = (pdoList[i] >> 0) & 0x3FF;
                        string s1 = "[31]";
                        string s2 = "[30:28]";
                        string s3 = "[31:28]";
                        string s4 = "[27]";
                        string s5 = "[26]";
                        string s6 = "[25]";
                        string s7 = "[24]";
                        string s8 = "[23]";
                        string s9 = "[23:20]";
                        string s10 = "[22]";
                        string s11 = "[21:20]";
                        string s12 = "[19:10]";
                        string s13 = "[9:0]";
                        // Power is counted in 250 mW steps. Example: raw 100 gives 25 W and raw 51
                        // gives 12.75 W.
                        double OperationalPower_val = OperationalPower * .25;
                        double MaxPower_val = MaxPower * .25;
                        data.ElementList.Add(new PDOElement(PDOEnum.Max_Power, MaxPower, MaxPower_val, DecValuetoString(MaxPower_val, "W"), s13, 10));
                        data.ElementList.Add(new PDOElement(PDOEnum.Operational_Power, OperationalPower, OperationalPower_val, DecValuetoString(OperationalPower_val, "W"), s12, 10));
                        // In this branch Object_Position is added before the unchunked-message
                        // flag, the opposite order from the fixed branch. The entry count is the
                        // same.
                        if (specRev == 2)
                        {
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved, Reserved, "", s11, 2));
                            data.ElementList.Add(new PDOElement(PDOEnum.EPRModeCapable, EPRModeCapable, EPRModeCapable, "", s10, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.Object_Position, ObjectPos1, ObjectPos1, "", s3, 4));

                            data.ElementList.Add(new PDOElement(PDOEnum.Unchunked_Extended_Msg_Support, UnchunkedExtendedMessageSupport, UnchunkedExtendedMessageSupport, BitValuetoString(UnchunkedExtendedMessageSupport), s8, 1));
                        }
                        else
                        {
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved1, Reserved1, "", s9));
                            data.ElementList.Add(new PDOElement(PDOEnum.Object_Position, ObjectPos, ObjectPos, "", s2, 4));
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, ReservedBit31, ReservedBit31, "", s1, 2));
                        }
                        data.ElementList.Add(new PDOElement(PDOEnum.No_USB_Suspend, NoUSBSuspend, NoUSBSuspend, BitValuetoString(NoUSBSuspend), s7, 1));
                        data.ElementList.Add(new PDOElement(PDOEnum.USB_Communications_Capable, USBCommunicationsCapable, USBCommunicationsCapable, BitValuetoString(USBCommunicationsCapable), s6, 1));
                        data.ElementList.Add(new PDOElement(PDOEnum.Capability_Mismatch, CapabilityMismatch, CapabilityMismatch, BitValuetoString(CapabilityMismatch), s5, 1));
                        data.ElementList.Add(new PDOElement(PDOEnum.Give_Back_Flag, GiveBackFlag, GiveBackFlag, BitValuetoString(GiveBackFlag), s4, 1));
                        // The battery summary reports only the operating power, e.g. "Operational
                        // Power = 12.75W". The maximum power appears only in ElementList.
                        if (specRev == 2)
                        {
                            data.PdoDesc = "PDO#" + ObjectPos1.ToString() + " " + EPRsourceType.DeclaredName() +
                            "; Operational Power = " + OperationalPower_val.ToString("0.###") + "W";
                        }
                        else
                        {
                            data.PdoDesc = "PDO#" + ObjectPos.ToString() + " " + EPRsourceType.DeclaredName() +
                            "; Operational Power = " + OperationalPower_val.ToString("0.###") + "W";
                        }
                    }
                    else if (EPRsourceType == PowerSupplyType.Augmented_PDO)
                    {
                        // For an augmented capability, the element returned by the lookup decides
                        // the form: a DecValue of at least 1 decodes as AVS, and anything else,
                        // including a null element, decodes as PPS. Both forms take the position
                        // from 31:28 whatever specRev is.
                        if (element != null && element.DecValue >= 1)
                        {
                            // AVS request layout: a 12-bit operating voltage at 20:9, a 7-bit
                            // operating current at 6:0, bits 8:7 reserved, and the same flags at
                            // 26:22 as the other request forms.
                            uint ObjectPos1 = (pdoList[i] >> 28) & 0xF;
                            uint Reserved_1 = (pdoList[i] >> 27) & 0x1;
                            uint CapabilityMismatch = (pdoList[i] >> 26) & 0x1;
                            uint USBCommunicationsCapable = (pdoList[i] >> 25) & 0x1;
                            uint NoUSBSuspend = (pdoList[i] >> 24) & 0x1;
                            uint UnchunkedExtendedMessageSupport = (pdoList[i] >> 23) & 0x1;
                            uint EPRModeCapable = (pdoList[i] >> 22) & 0x1;
                            uint Reserved_2 = (pdoList[i] >> 21) & 0x1;
                            uint OpVoltage = (pdoList[i] >> 9) & 0xFFF;
                            uint zero = (pdoList[i] >> 7) & 0x3;
                            uint OpCurrent = (pdoList[i] >> 0) & 0x7F;
                            string s1 = "[8:7]";
                            string s2 = "[31:28]";
                            string s3 = "[21]";
                            string s4 = "[26]";
                            string s5 = "[25]";
                            string s6 = "[24]";
                            string s7 = "[23]";
                            string s8 = "[22]";
                            string s9 = "[27]";
                            string s10 = "[20:9]";

                            string s18 = "[6:0]";
                            // AVS voltage is in 25 mV steps and current in 50 mA steps. Example:
                            // raw 800 gives 20.0 V and raw 60 gives 3.0 A.
                            double OperationalVoltage_val = OpVoltage * 0.025;
                            double OperationalCurrent_val = OpCurrent * 50 / 1000.0;
                            data.ElementList.Add(new PDOElement(PDOEnum.Operational_Current, OpCurrent, OperationalCurrent_val, DecValuetoString(OperationalCurrent_val, "A"), s18, 7));
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_1, Reserved_1, "", s9, 2));
                            data.ElementList.Add(new PDOElement(PDOEnum.Voltage, OpVoltage, OperationalVoltage_val, DecValuetoString(OperationalVoltage_val, "V"), s10, 12));
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_2, Reserved_2, "", s3, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.EPRModeCapable, EPRModeCapable, EPRModeCapable, "", s8, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.Unchunked_Extended_Msg_Support, UnchunkedExtendedMessageSupport, UnchunkedExtendedMessageSupport, BitValuetoString(UnchunkedExtendedMessageSupport), s7, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.No_USB_Suspend, NoUSBSuspend, NoUSBSuspend, BitValuetoString(NoUSBSuspend), s6, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.USB_Communications_Capable, USBCommunicationsCapable, USBCommunicationsCapable, BitValuetoString(USBCommunicationsCapable), s5, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.Capability_Mismatch, CapabilityMismatch, CapabilityMismatch, BitValuetoString(CapabilityMismatch), s4, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, zero, zero, "", s1, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.Object_Position, ObjectPos1, ObjectPos1, "", s2, 4));
                            // The summary names AVS directly instead of the looked-up type, giving
                            // text such as "PDO#5 …: OpVoltage = 20V; OpCurrent=3A".
                            data.PdoDesc = "PDO#" + ObjectPos1.ToString() + " " + PowerSupplyType.AVS.DeclaredName() + ": OpVoltage = " + OperationalVoltage_val.ToString("0.##") + "V; OpCurrent=" + OperationalCurrent_val.ToString("0.##") + "A";
                        }
                        else
                        {
                            // The PPS request uses the same bit positions as the AVS form. Only
                            // the voltage scaling and the type name in the summary differ.
                            uint ObjectPos1 = (pdoList[i] >> 28) & 0xF;
                            uint Reserved_1 = (pdoList[i] >> 27) & 0x1;
                            uint CapabilityMismatch = (pdoList[i] >> 26) & 0x1;
                            uint USBCommunicationsCapable = (pdoList[i] >> 25) & 0x1;
                            uint NoUSBSuspend = (pdoList[i] >> 24) & 0x1;
                            uint UnchunkedExtendedMessageSupport = (pdoList[i] >> 23) & 0x1;
                            uint EPRModeCapable = (pdoList[i] >> 22) & 0x1;
                            uint Reserved_2 = (pdoList[i] >> 21) & 0x1;
                            uint OpVoltage = (pdoList[i] >> 9) & 0xFFF;
                            uint zero = (pdoList[i] >> 7) & 0x3;
                            uint OpCurrent = (pdoList[i] >> 0) & 0x7F;
                            string s1 = "[8:7]";
                            string s2 = "[31:28]";
                            string s3 = "[21]";
                            string s4 = "[26]";
                            string s5 = "[25]";
                            string s6 = "[24]";
                            string s7 = "[23]";
                            string s8 = "[22]";
                            string s9 = "[27]";
                            string s10 = "[20:9]";

                            string s18 = "[6:0]";

                            // PPS voltage is in 20 mV steps. Example: raw 450 gives 450*20/1000 =
                            // 9.0 V, and the current keeps the 50 mA step.
                            double OperationalVoltage_val = OpVoltage * 20 / 1000.0;

                            double OperationalCurrent_val = OpCurrent * 50 / 1000.0;
                            data.ElementList.Add(new PDOElement(PDOEnum.Operational_Current, OpCurrent, OperationalCurrent_val, DecValuetoString(OperationalCurrent_val, "A"), s18, 7));
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_1, Reserved_1, "", s9, 2));
                            data.ElementList.Add(new PDOElement(PDOEnum.Voltage, OpVoltage, OperationalVoltage_val, DecValuetoString(OperationalVoltage_val, "V"), s10, 12));
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_2, Reserved_2, "", s3, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.EPRModeCapable, EPRModeCapable, EPRModeCapable, "", s8, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.Unchunked_Extended_Msg_Support, UnchunkedExtendedMessageSupport, UnchunkedExtendedMessageSupport, BitValuetoString(UnchunkedExtendedMessageSupport), s7, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.No_USB_Suspend, NoUSBSuspend, NoUSBSuspend, BitValuetoString(NoUSBSuspend), s6, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.USB_Communications_Capable, USBCommunicationsCapable, USBCommunicationsCapable, BitValuetoString(USBCommunicationsCapable), s5, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.Capability_Mismatch, CapabilityMismatch, CapabilityMismatch, BitValuetoString(CapabilityMismatch), s4, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, zero, zero, "", s1, 1));
                            data.ElementList.Add(new PDOElement(PDOEnum.Object_Position, ObjectPos1, ObjectPos1, "", s2, 4));
                            // Here the summary uses the looked-up type's declared name rather than
                            // a fixed AVS name.
                            data.PdoDesc = "PDO#" + ObjectPos1.ToString() + " " + EPRsourceType.DeclaredName() + ": OpVoltage = " + OperationalVoltage_val.ToString("0.##") + "V; OpCurrent=" + OperationalCurrent_val.ToString("0.##") + "A";
                        }
                    }
                    else
                    {
                        // Any other supply type gives a single Reserved element holding the whole
                        // raw word and the summary "Reserved".
                        data.ElementList.Add(new PDOElement(PDOEnum.Reserved, pdoList[i], 0, "", ""));
                        data.PdoDesc = "Reserved";
                    }
                    // Each input word adds exactly one record, so output index i matches input
                    // index i unless an exception ends the loop early.
                    pdoDataList.Add(data);

                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop. It is logged, and the records built before it are
                // still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetRequest_PdoDataList() -> ", ex);
            }
            return pdoDataList;
        }
        /// <summary>
        /// Decodes BIST data objects. Only the object at index 0 is read as the BIST mode object,
        /// and its mode is written to msg.BistType. Later objects become records that hold only
        /// their raw word, with no elements added.
        /// </summary>
        private List<PDOData> GetBIST_PdoDataList(List<UInt32> pdoList, uint specRev, PDMessage msg)
        {
            List<PDOData> pdoDataList = new List<PDOData>();
            try
            {
                for (int i = 0; i < pdoList.Count; i++)
                {
                    PDOData data = new PDOData("");
                    data.PdoRawData = pdoList[i];
                    if (i == 0)
                    {
                        // The mode sits in bits 31:28. Both bit-range splits of the lower bits are
                        // extracted here, and specRev decides which one is shown.
                        uint bdoType = (pdoList[i] >> 28) & 0xF;
                        uint UnusedBits = (pdoList[i] >> 16) & 0xFFF;
                        uint UnusedBits1 = (pdoList[i] >> 0) & 0xFFFFFFF;
                        uint bistCounter = (pdoList[i] >> 0) & 0xFFFF;
                        string bis = "Reserved";
                        string s1 = "[31:28]";
                        string s2 = "[27:16]";
                        string s3 = "[27:0]";
                        string s4 = "[15:0]";
                        // For specRev 2, only 0x5, 0x8, 0x9 and 0xA are named. Every other mode
                        // value stays Reserved. Example: 0x9 gives BIST_Shared_Test_Entry.
                        if (specRev == 2)
                        {
                            BIST_TYPE bt = BIST_TYPE.Reserved;
                            if (bdoType == 0x5)
                                bt = BIST_TYPE.BIST_Carrier_Mode0;
                            if (bdoType == 0x8)
                                bt = BIST_TYPE.BIST_Test_Data;
                            if (bdoType == 0x9)
                                bt = BIST_TYPE.BIST_Shared_Test_Entry;
                            if (bdoType == 0xA)
                                bt = BIST_TYPE.BIST_Shared_Test_Exit;
                            msg.BistType = bt;
                            // The default "Reserved" text is always replaced by the chosen mode's
                            // declared name. That name is used for both the summary and the
                            // element text.
                            bis = bt.DeclaredName(); ;
                            data.PdoDesc = bis;
                            data.ElementList.Add(new PDOElement(PDOEnum.BIST_TYPE, bdoType, bdoType, bis, s1));
                            // In this revision, bits 27:0 are kept as one reserved field with no
                            // counter.
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, UnusedBits1, UnusedBits1, "", s3));
                        }
                        else
                        {
                            // For other revisions, values 0 through 8 each map to a mode, and 9
                            // through 15 stay Reserved. The same value can mean different modes
                            // across revisions: 0x5 gives Carrier Mode2 here but Carrier Mode0 for
                            // specRev 2.
                            BIST_TYPE bt = BIST_TYPE.Reserved;
                            if (bdoType == 0x0)
                                bt = BIST_TYPE.BIST_Receive_Mode;
                            if (bdoType == 0x1)
                                bt = BIST_TYPE.BIST_Transmit_Mode;
                            if (bdoType == 0x2)
                                bt = BIST_TYPE.Returned_BIST_Counter;
                            if (bdoType == 0x3)
                                bt = BIST_TYPE.BIST_Carrier_Mode0;
                            if (bdoType == 0x4)
                                bt = BIST_TYPE.BIST_Carrier_Mode1;
                            if (bdoType == 0x5)
                                bt = BIST_TYPE.BIST_Carrier_Mode2;
                            if (bdoType == 0x6)
                                bt = BIST_TYPE.BIST_Carrier_Mode3;
                            if (bdoType == 0x7)
                                bt = BIST_TYPE.BIST_Eye_Pattern;
                            if (bdoType == 0x8)
                                bt = BIST_TYPE.BIST_Test_Data;
                            msg.BistType = bt;
                            data.PdoDesc = bt.DeclaredName(); ;
                            data.ElementList.Add(new PDOElement(PDOEnum.BIST_TYPE, bdoType, bdoType, bt.DeclaredName(), s1));
                            // Bits 27:16 are stored as unused, and bits 15:0 are stored as the raw
                            // BIST counter with no scaling.
                            data.ElementList.Add(new PDOElement(PDOEnum.Reserved, UnusedBits, UnusedBits, "", s2));
                            data.ElementList.Add(new PDOElement(PDOEnum.BIST_Counter, bistCounter, bistCounter, "", s4));
                        }
                    }
                    // Records for every index, including those past the first, are appended so the
                    // output stays aligned with pdoList.
                    pdoDataList.Add(data);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the partial list is returned. If the failure came after
                // the mode was read, msg.BistType may already be set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetBIST_PdoDataList() -> ", ex);
            }
            return pdoDataList;
        }
    }




}
