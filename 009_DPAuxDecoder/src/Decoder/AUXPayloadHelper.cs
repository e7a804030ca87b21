/*
 * Turns decoded DisplayPort AUX payloads into text for display: short badge strings for each
 * field, and quoted multi-line detail listings. GetDPCDPayloadDetails walks a DPCDPayload's main
 * elements and their sub-elements. For each one it calls the matching GetShortDesc overload and
 * lists the raw value in hexadecimal. GetEDIDPayloadDetails does the same over an EDIDPayload's
 * direct sub-fields. The sub-element GetShortDesc switches on the field enum and maps raw values
 * to labels, sharing GetLinkSpeed and GetStatus for common mappings. Every public method catches
 * any exception, logs it with the method name through Helper.WriteToLogger, and gives back
 * whatever text it had built so far.
 */
using DPAuxDecoder.Models;
using SelvaDex.DPEnum;
using Newtonsoft.Json;
using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using AppFrameWork;

namespace DPAuxDecoder.Decoder
{
    public class AUXPayloadHelper
    {
        #region Method: Generate Badge                
        /// <summary>
        /// Builds a badge for one sub-element by switching on its SubFldName. A null payload, or a
        /// field with no case, gives an empty string.
        /// </summary>
        public string GetShortDesc(DPCDPldSubEle payload)
        {
            string retDesc = "";
            try
            {
                if (payload != null)
                {
                    switch (payload.SubFldName)
                    {
                        case Enums.DPCDSubFields.BandwidthSettingBit7thro0th:
                            retDesc = "Bandwidth:";
                            // The label is passed into GetLinkSpeed so the speed is appended to
                            // it; for example, Value 6 yields "Bandwidth:1.62G".
                            retDesc = GetLinkSpeed(payload, retDesc);
                            break;
                        case Enums.DPCDSubFields.Bandwidth:
                            retDesc = "Link Rate:";
                            // Same mapping as the bandwidth case; Value 20 yields "Link
                            // Rate:5.4G", and an unlisted code yields "Link Rate:Res".
                            retDesc = GetLinkSpeed(payload, retDesc);
                            break;
                        case Enums.DPCDSubFields.LTPSBit4thro0th:
                            retDesc = "TPS:";
                            break;
                        case Enums.DPCDSubFields.LaneCountSetBit4thro0th:
                            retDesc = "Lane Count:";
                            // Only 1, 2 and 4 are printed as numbers; 0, 3 and anything above 4
                            // show "Res".
                            if ((payload.Value == 1) || (payload.Value == 2) || (payload.Value == 4))
                            {
                                retDesc += String.Format("{0}", payload.Value);
                            }
                            else
                            {
                                retDesc += "Res";
                            }
                            break;
                        case Enums.DPCDSubFields.L0SignlockStatusBit0:
                        case Enums.DPCDSubFields.L1SignlockStatusBit0:
                        case Enums.DPCDSubFields.L2SignlockStatusBit0:
                        case Enums.DPCDSubFields.L3SignlockStatusBit0:
                            // The lane text is the enum member name with every ASCII letter
                            // removed, keeping all its digits in order. GetStatus turns the value
                            // into Done or Notset.
                            string laneNum = Regex.Replace(payload.SubFldName.ToString(), "[a-zA-Z]", "");
                            string statVal = GetStatus(payload);
                            retDesc = "L" + laneNum + ":EQ:" + statVal;

                            break;

                        case Enums.DPCDSubFields.L0CrDoneBit0:
                        case Enums.DPCDSubFields.L1CrDoneBit0:
                        case Enums.DPCDSubFields.L2CrDoneBit0:
                        case Enums.DPCDSubFields.L3CrDoneBit0:
                            // Same digit extraction and status mapping as the EQ group above; only
                            // the prefix and label differ.
                            string laneNumber = Regex.Replace(payload.SubFldName.ToString(), "[a-zA-Z]", "");
                            string statusVal = GetStatus(payload);
                            retDesc = "Lane" + laneNumber + ":CR:" + statusVal;

                            break;

                        case Enums.DPCDSubFields.L0ChannelEqDoneBit0:
                        case Enums.DPCDSubFields.L1ChannelEqDoneBit0:
                        case Enums.DPCDSubFields.L2ChannelEqDoneBit0:
                        case Enums.DPCDSubFields.L3ChannelEqDoneBit0:
                            // Same digit extraction and status mapping again, labelled as symbol
                            // lock.
                            string lanNumber = Regex.Replace(payload.SubFldName.ToString(), "[a-zA-Z]", "");

                            string StatusVal = GetStatus(payload);
                            retDesc = "Lane" + lanNumber + ":Sy-Lock:" + StatusVal;
                            break;

                        case Enums.DPCDSubFields.LTPSSetBit3Thr0:
                            retDesc = "LTPS:";
                            // Value 0 gives "Prog/Dis", 1 and 2 are printed as numbers, and every
                            // other value, including 3 and 4, gives "Res".
                            if (payload.Value == 0)
                            {
                                retDesc += "Prog/Dis";
                            }
                            else if ((payload.Value == 1) || (payload.Value == 2))
                            {
                                retDesc += String.Format("{0}", payload.Value);
                            }
                            else
                            {
                                retDesc += "Res";
                            }
                            break;
                        case Enums.DPCDSubFields.TrainingLane0SetVoltageSwingBit1Thro0:
                            // The raw value is printed straight after the word Lane; for Value 2
                            // the badge reads "VSwing:Lane2".
                            retDesc = String.Format("VSwing:Lane{0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.TrainingLane0SetPreemPhasisBit3Thro0:
                            retDesc = String.Format("PreEm:Lane{0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.TxOnlyModeAuxLTRequired:
                            // The suffix is appended with no separator. Value 0 yields
                            // "LT-AUX-ReqAUX-Req" and any non-zero value yields
                            // "LT-AUX-ReqAUX-NR".
                            retDesc = "LT-AUX-Req";
                            if (payload.Value == 0)
                            {
                                retDesc += "AUX-Req";
                            }
                            else
                            {
                                retDesc += "AUX-NR";
                            }
                            break;
                        case Enums.DPCDSubFields.MPMCAP:
                            retDesc = "TransMod";
                            // Zero appends SST and any non-zero value appends MST, directly after
                            // "TransMod".
                            if (payload.Value == 0)
                            {
                                retDesc += "SST";
                            }
                            else
                            {
                                retDesc += "MST";
                            }
                            break;
                        case Enums.DPCDSubFields.SetPowerStateBit1thro0th:
                            retDesc = "PowSt";
                            // Only codes 1, 2 and 5 have labels; every other value, including 0,
                            // appends "Res".
                            if (payload.Value == 1)
                            {
                                retDesc += "D0(Normal-op)";
                            }
                            else if (payload.Value == 2)
                            {
                                retDesc += "D3(Pow-down)";
                            }
                            else if (payload.Value == 5)
                            {
                                retDesc += "D3(Aux-pow)Ready-to-rep";
                            }
                            else
                                retDesc += "Res";
                            break;
                        case Enums.DPCDSubFields.InterLaneAlign2Bit0:
                            retDesc = String.Format("InterLDone:{0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.LinkStatBit7:
                            retDesc = String.Format("LnkStat:{0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.Lane01StatBit7:
                        case Enums.DPCDSubFields.Lane23StatBit7:
                            retDesc = String.Format("RecvStat:{0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.LTTPRPhyLQSetBit2thro0:
                            retDesc = "LQuPat:";
                            // Values 0 to 7 each append a pattern name. Any other value matches no
                            // case and leaves just "LQuPat:".
                            switch (payload.Value)
                            {
                                case 0:
                                    retDesc += "NoTrans";
                                    break;
                                case 1:
                                    retDesc += "D10.2";
                                    break;
                                case 2:
                                    retDesc += "SymErrMgmPat";
                                    break;
                                case 3:
                                    retDesc += "PRBS7";
                                    break;
                                case 4:
                                    retDesc += "80-bit";
                                    break;
                                case 5:
                                    retDesc += "CP250P1";
                                    break;
                                case 6:
                                    retDesc += "CP250P2";
                                    break;
                                case 7:
                                    retDesc += "CP250P3";
                                    break;
                            }
                            break;
                        case Enums.DPCDSubFields.LTTPRPhylAdjustTxVoltageSwingL0lan0:
                        case Enums.DPCDSubFields.LTTPRPhylAdjustTxVoltageSwingL0lan1:
                        case Enums.DPCDSubFields.LTTPRPhylAdjustTxVoltageSwingL1lan0:
                        case Enums.DPCDSubFields.LTTPRPhylAdjustTxVoltageSwingL1lan1:
                            // The four swing sub-fields share this one badge text, so the badge
                            // differs only by the value printed after L.
                            retDesc = String.Format("Adj VSwing: L{0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.LTTPRPhylAdjustTxPreempLane0lane0:
                        case Enums.DPCDSubFields.LTTPRPhylAdjustTxPreempLane0lane1:
                        case Enums.DPCDSubFields.LTTPRPhylAdjustTxPreempLane1lane0:
                        case Enums.DPCDSubFields.LTTPRPhylAdjustTxPreempLane1lane1:
                            // The four pre-emphasis sub-fields likewise share one badge text that
                            // varies only by value.
                            retDesc = String.Format("Adj Pre emp: L{0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.ConfigureLaneCountBit3thro0th:
                            retDesc = String.Format("Set Lane count:{0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.MSASAMPSETCAP:
                            // Zero gives "NS" and any non-zero value gives "Set".
                            if (payload.Value == 0)
                            {
                                retDesc = "Spread AMP: NS";
                            }
                            else
                            {
                                retDesc = "Spread AMP: Set";
                            }
                            break;
                        case Enums.DPCDSubFields.Maxdiwnspread:
                            // Values 0 to 4 map to fixed timing texts. Any other value reaches the
                            // empty default and the badge stays empty.
                            switch (payload.Value)
                            {
                                case 0:
                                    retDesc = "100us ML CR; 400us ML EQ";
                                    break;
                                case 1:
                                    retDesc = "100us ML CR; 4ms ML EQ";
                                    break;
                                case 2:
                                    retDesc = "100us ML CR; 8ms ML EQ";
                                    break;
                                case 3:
                                    retDesc = "100us ML CR; 12ms ML EQ";
                                    break;
                                case 4:
                                    retDesc = "100us ML CR; 16ms ML EQ";
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case Enums.DPCDSubFields.EXTRECVCAP:
                            if (payload.Value == 0)
                            {
                                retDesc = "Ext Recv Cap: No";
                            }
                            else
                            {
                                // Any non-zero value counts as Yes.
                                retDesc = "Ext Recv Cap: Yes";
                            }
                            break;
                        #region L0-L3 Symbol Errors
                        // The low and high parts of each lane's symbol error count get separate
                        // badges showing their raw values; they are not combined into one count
                        // here.
                        case Enums.DPCDSubFields.L0SymbolErrorCountLanescount7thro0th:
                            retDesc = String.Format("L0 Err LSB {0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.L1SymbolErrorCountLanescount7thro0th:
                            retDesc = String.Format("L1 Err LSB {0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.L2SymbolErrorCountLanescount7thro0th:
                            retDesc = String.Format("L2 Err LSB {0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.L3SymbolErrorCountLanescount7thro0th:
                            retDesc = String.Format("L3 Err LSB {0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.L0SymbolErrorCountHigh7th:
                            retDesc = String.Format("L0 Err MSB {0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.L1SymbolErrorCountHigh7th:
                            retDesc = String.Format("L1 Err MSB {0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.L2SymbolErrorCountHigh7th:
                            retDesc = String.Format("L2 Err MSB {0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.L3SymbolErrorCountHigh7th:
                            retDesc = String.Format("L3 Err MSB {0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.SymbolErrorCountSel3thro2th:
                        case Enums.DPCDSubFields.SymbolErrorCountSel3thro20:
                        case Enums.DPCDSubFields.SymbolErrorCountsel2:
                        case Enums.DPCDSubFields.SymbolErrorCountsel21:
                            // The lane text is taken from the enum member name with its letters
                            // removed. No value is shown; the badge only marks the count as valid.
                            string laneNo = Regex.Replace(payload.SubFldName.ToString(), "[a-zA-Z]", "");
                            retDesc = String.Format("L" + laneNo + " Sym Err Cnt Valid ");
                            break;
                        #endregion
                        #region DPCD Cap
                        case Enums.DPCDSubFields.MinRevision:
                            // Appending to the still-empty string gives the same result as
                            // assigning.
                            retDesc += String.Format("MinRev:{0}", payload.Value);
                            break;
                        case Enums.DPCDSubFields.MaxRevision:
                            retDesc += String.Format("MaxRev:{0}", payload.Value);
                            break;
                            #endregion
                    }
                }
            }
            catch (Exception txEx)
            {
                // A failure inside the switch is logged with the method name, and the text built
                // so far, or an empty string, is returned instead of throwing.
                Helper.WriteToLogger(string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, txEx));
            }
            return retDesc;
        }

        /// <summary>
        /// Maps a link-rate code to a speed and appends it to the caller's label. Codes 6, 10, 20
        /// and 30 give 1.62G, 2.7G, 5.4G and 8.1G; each speed equals the code times 0.27. Every
        /// other code appends "Res".
        /// </summary>
        private static string GetLinkSpeed(DPCDPldSubEle payload, string Ret)
        {
            if (payload.Value == 6)
            {
                Ret += "1.62G";
            }
            else if (payload.Value == 10)
            {
                Ret += "2.7G";
            }
            else if (payload.Value == 20)
            {
                Ret += "5.4G";
            }
            else if (payload.Value == 30)
            {
                Ret += "8.1G";
            }
            else
            {
                Ret += "Res";
            }

            return Ret;
        }

        /// <summary>
        /// Value 1 is Done. Every other value is Notset, including the -1 of an empty sub-element.
        /// </summary>
        private static string GetStatus(DPCDPldSubEle payload)
        {
            string statVal;
            if (payload.Value == 1)
                statVal = "Done";
            else
                statVal = "Notset";

            return statVal;
        }

        /// <summary>
        /// Builds the prefix badge for a main element, which GetDPCDPayloadDetails places before
        /// that element's sub-element badges. Only the four symbol-error-count fields and
        /// SinkStatus produce text.
        /// </summary>
        public string GetShortDesc(DPCDPldMainEle payload)
        {
            string retDesc = "";
            try
            {
                if (payload != null)
                {
                    switch (payload.MainFldName)
                    {
                        case Enums.DPCDFieldName.L1SymbolErrorCount_L1SymbolErrorCount_Lane1:
                        case Enums.DPCDFieldName.L0SyslErrcnt_L0SyslErrcnt_Lane0:
                        case Enums.DPCDFieldName.L2SymbolErrorCount_L2SymbolErrorCount_Lane2:
                        case Enums.DPCDFieldName.L3SymbolErrorCount_L3SymbolErrorCount_Lane3:
                            // Letters and underscores are stripped from the declared name, and
                            // whatever remains becomes the lane text after L.
                            string laneNo = Regex.Replace(payload.MainFldName.DeclaredName(), "[a-zA-Z_]", "");

                            retDesc = "L" + laneNo + "::";
                            break;
                        case Enums.DPCDFieldName.SinkStatus:
                            retDesc = "SnkSt::";
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception txEx)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, txEx));
            }

            return retDesc;
        }

        public string GetShortDesc(EDIDPayload payload)
        {
            string retDesc = "";
            try
            {
                if (payload != null)
                {

                }
            }
            catch (Exception txEx)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, txEx));
            }

            return retDesc;
        }
        #endregion

        #region Method: GetPayloadDetails        
        /// <summary>
        /// To get the single message sub elements details
        /// </summary>
        /// <param name="payload"></param>
        /// <returns></returns>
        public string GetEDIDPayloadDetails(EDIDPayload payload, out string pldDet)
        {
            string subFldDet = "";
            pldDet = "";
            // retDesc collects the badges of all sub-fields joined with no separator; pldDet goes
            // back through the out parameter.
            string retDesc = "";

            try
            {
                // Only the direct SubFlds are visited; children of those sub-fields are not
                // walked. A null payload throws here and is logged, leaving pldDet and the return
                // value empty.
                for (int subFldInd = 0; subFldInd < payload.SubFlds.Count; subFldInd++)
                {
                    EDIDPayload subPld = payload.SubFlds[subFldInd];
                    // Each entry is built as: quote, display name, comma, 0x plus the upper-case
                    // hex value, space, description, newline, quote. For a value of 255 the hex
                    // part is 0xFF.
                    pldDet += "\"" + subPld.FldNameDisp + ",0x" + subPld.Value.ToString("X") + " " + subPld.Desc + "\n\"";
                    retDesc += GetShortDesc(subPld);
                }
            }
            catch (Exception txEx)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, txEx));
            }
            return retDesc;
        }

        /// <summary>
        /// To get the single message sub elements details
        /// </summary>
        /// <param name="payload"></param>
        /// <returns></returns>
        public void GetDPCDPayloadDetails(DPCDPayload payload, out string pldDet, out string subFldDet,out string shDesc)
        {
            // All three outputs are cleared first so they are assigned even if the loop throws.
            // After an exception they hold whatever was appended before it.
            pldDet = "";
            subFldDet = "";
            shDesc="";

            try
            {
                // Main elements are visited in list order, each followed by its own sub-elements.
                // So shDesc reads the main badge and then its sub badges, each followed by one
                // space even when the badge is empty.
                for (int fieldInd = 0; fieldInd < payload.MainElements.Count; fieldInd++)
                {
                    DPCDPldMainEle mainPld = payload.MainElements[fieldInd];
                    // Main entries use the enum's declared name rather than a display name, with
                    // the value in hex.
                    pldDet += String.Format("\"{0},0x{1} ", mainPld.MainFldName.DeclaredName(), mainPld.Value.ToString("X")) + mainPld.Desc + "\n\"";
                    
                    shDesc +=GetShortDesc(mainPld)+" ";

                    for (int subFldInd = 0; subFldInd < payload.MainElements[fieldInd].PldSubElements.Count; subFldInd++)
                    {
                        DPCDPldSubEle subPld = payload.MainElements[fieldInd].PldSubElements[subFldInd];
                        shDesc += GetShortDesc(subPld) + " ";
                        subFldDet += "\"" + subPld.SubFldDispName + ",0x" + subPld.Value.ToString("X") + " " + subPld.Desc + "\n\"";
                    }
                    // A dashed separator entry closes each main element's group of sub-field
                    // lines, even when the element has no sub-fields.
                    subFldDet += "\"-------\n\"";
                }
            }
            catch (Exception txEx)
            {
                Helper.WriteToLogger(string.Format("{0} -> {1}", MethodBase.GetCurrentMethod().Name, txEx));
            }
        }

        int TempInd = 0;
        #endregion

    }
}
