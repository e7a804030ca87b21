/*
 * Loads USB PD VIF data for one port from either a line-based text file or an XML file. Named
 * fields go into a dictionary of VIFElement entries keyed by PDVendorInfoFields, and PDOs and
 * SVIDs go into separate lists. In the text path, ReadVIFFile checks the Generator version and
 * hands PDO sections to DecodeSrcPDO_TXT or DecodeSnkPDO_TXT, which keep reading from the same
 * StreamReader; every other line goes to ProcessTXT. In the XML paths, ReadXML (through
 * ProcessNode and processComponentNodes) or ProcessXML (through XMLdata) feed element names, inner
 * text and value attributes into UpdateProdCapFromFile. That method maps each name to an enum key
 * or routes SVID names to UpdateSVIDList or UpdateCable_SVIDList, which need VIF_PRODUCT_TYPE
 * stored first. Everything accumulates across reads until Reset_VIFInfo clears it, and the Get and
 * Add helpers read and write entries afterwards.
 */
using NorveVo;
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using System.IO.Compression;
using AppFrameWork;
using System.Windows.Documents;
using System.Xml;
using SelvaDex;

namespace USB_PDModule
{
    /// <summary>
    /// Every parse method appends to the instance lists and dictionary, so reading a second file
    /// without Reset_VIFInfo mixes both files' data. The fallback branches of UpdateProdCapFromFile
    /// use Dictionary.Add, so a second copy of one of those keys throws, is logged, and leaves the
    /// first copy in place.
    /// </summary>
    public class VIFInfo
    {
        /// <summary>
        /// Running counters that number PDOs across all sections of one text read. ReadVIFFile
        /// zeroes them at its start and Reset_VIFInfo does not touch them; the XML PDO parsers
        /// ignore them and use each PDO's list position instead.
        /// </summary>
        private int m_PDOInd_Src = 0;
        private int m_PDOInd_Snk = 0;
        /// <summary>
        /// The getter hands out the live dictionary, so callers can change entries through it. The
        /// setter body is empty, so assigning this property has no effect.
        /// </summary>
        public Dictionary<PDVendorInfoFields, VIFElement> VIFElementList { get { return m_VIFElementList; } set { } }
        private Dictionary<PDVendorInfoFields, VIFElement> m_VIFElementList = null;

        /// <summary>
        /// A field name that contains this fragment starts a new PDO in both the text decoders and
        /// the XML PDO parsers; the fragments below it are matched the same way, with Contains.
        /// </summary>
        public string XSupply_Type = "Supply_Type";
        public string XP_Src_PDO = "Src_PD";
        public string XP_Snk_PDO = "Snk_PD";
        /// <summary>
        /// Because matching is a substring test, this fragment also matches Max_Voltage and
        /// Min_Voltage, which is why the decoders test those two first.
        /// </summary>
        public string XP_Voltage = "Voltage";
        public string XP_MaxVoltage = "Max_Voltage";
        public string XP_MinVoltage = "Min_Voltage";
        public string XP_MaxCurrent = "Max_Current";
        public string XP_PeakCurrent = "Peak_Current";
        public string XP_MaxPower = "Max_Power";
        public string XP_OpCurrent = "Op_Current";
        public string XP_OpPower = "Op_Power";

        /// <summary>
        /// Lines starting with these prefixes open a PDO section in ReadVIFFile, and the decoders
        /// count lines containing them to decide when that section ends.
        /// </summary>
        public string m_strSrcPDO = "Src_PDO";
        public string m_strSnkPDO = "Snk_PDO";

        public bool sop = false; //for spec version checks during generation of VIF file

        /// <summary>
        /// Compared for exact equality with the uppercased node name in UpdateProdCapFromFile. Enum
        /// member names cannot contain the quote characters, so Enum.TryParse cannot map this name;
        /// the match stores the element under CABLE_SOP_PP_CONTROLLER.
        /// </summary>
        private string XCable_SOP_PP_controller = "CABLE_SOP''_CONTROLLER";

        // These lists are used to populate the data from the VI files
        public List<SINK_PDO> ListSinkPDO = null;
        /// <summary>
        /// A PDO is appended here only when its section or list entry is finished. SVIDList is
        /// filled both by the XML SVID list parsers and by the flat-name updaters UpdateSVIDList
        /// and UpdateCable_SVIDList.
        /// </summary>
        public List<SOURCE_PDO> ListSourcePDO = null;
        public List<PD_VI_SVIDInfo> SVIDList = null;
        /// <summary>
        /// Only the Generator check in ReadVIFFile sets this. When it is true, the cable port-type
        /// adjustment at the end of ReadVIFFile is skipped.
        /// </summary>
        public bool IsVersionMismatch = false; // to validate spec versions for product capability
        public bool IsportBtryPowerd = false; // Set to True if it is load independent port and powered from Battery as DUT
        /// <summary>
        /// Selects which Component of an XML file ProcessNode decodes: 2 picks
        /// ModuleHelper.DUTPort2, any other value picks ModuleHelper.DUTPort1.
        /// </summary>
        public int ControllerPort = 1;
        /// <summary>
        /// Flat records collected by ProcessXML and replayed by XMLdata. Each ProcessXML call
        /// replaces this list, so earlier records are not applied twice.
        /// </summary>
        private List<XMLVIFRead> xmlvif = null;

        /// <summary>
        /// Constructor initializes list
        /// </summary>
        public VIFInfo()
        {
            // All collections are created here, so every parse method can append, and
            // Reset_VIFInfo can clear, without null checks.
            m_VIFElementList = new Dictionary<PDVendorInfoFields, VIFElement>();
            ListSinkPDO = new List<SINK_PDO>();
            ListSourcePDO = new List<SOURCE_PDO>();
            SVIDList = new List<PD_VI_SVIDInfo>();
            IsVersionMismatch = false;
            xmlvif = new List<XMLVIFRead>();
        }

        /// <summary>
        /// This method clears the entire list item for reading new vif file
        /// </summary>
        public void Reset_VIFInfo()
        {
            // Clears the parsed data only. The PDO counters, ControllerPort and xmlvif stay as
            // they are; ReadVIFFile zeroes the counters itself and ProcessXML replaces xmlvif.
            m_VIFElementList.Clear();
            ListSinkPDO.Clear();
            ListSourcePDO.Clear();
            SVIDList.Clear();
            IsVersionMismatch = false;
        }
        /// <summary>
        /// This method returns the uint value for a hex or decimal string. If it contains 
        /// '0x' char it is considered as hex, else decimal.
        /// </summary>
        /// <param name="str">Hex or Decimal string</param>
        /// <returns>uint value</returns>
        private uint GetValueHexOrDecimal(string str)
        {
            // Starts at 0 and stays 0 when parsing fails, so empty text, non-numeric text or a
            // value above uint.MaxValue all give 0 rather than an error.
            uint uiRetval = 0;
            try
            {
                // The 0X test ignores case and matches anywhere in the string, and every 0X is
                // removed before the hex parse. Example: "0x1F" becomes "1F" and parses to 31.
                if (str.ToUpper().Contains("0X"))
                {
                    uint.TryParse(str.Trim().ToUpper().Replace("0X", ""), NumberStyles.HexNumber, null, out uiRetval);
                }
                else
                {
                    // Decimal path: "255" gives 255. A leading minus sign fails the unsigned parse
                    // and gives 0.
                    uint.TryParse(str.Trim(), out uiRetval);
                }
            }
            catch (Exception e)
            {
                // Reached when str is null, because ToUpper throws. The result stays 0 and the
                // input is logged.
                uiRetval = 0;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : GetValueHexOrDecimal() : " + str, e);
            }
            return uiRetval;
        }

        /// <summary>
        /// Reads and Decodes Source PDO information from .txt file
        /// </summary>
        /// <param name="reader">reader object</param>
        /// <param name="strSrc">first line as passed</param>
        public void DecodeSrcPDO_TXT(ref StreamReader reader, string strSrc)
        {
            try
            {
                // The caller has already read the section's first line and passes it in, so it is
                // processed before any further ReadLine. The reader is shared with ReadVIFFile, so
                // lines consumed here are never seen by its loop.
                string strLine = strSrc;
                SOURCE_PDO SrcPDO = new SOURCE_PDO();
                bool bCompletedFlag = false;
                // Number of lines containing Src_PDO that ends the section. The opening line
                // counts as the first one, and each Supply_Type line resets the count to zero.
                int i_MaxSRCPDOCount = 4; //Only For Fixed and Battery PDOs are 4
                int i_index = 0;
                // Each pass parses strLine into Name, dec and spec, applies the result to SrcPDO,
                // and tests for the end marker before reading the next line. If the file ends
                // first, ReadLine returns null and the next Contains throws. The catch logs it and
                // no PDO is added.
                while (!bCompletedFlag)
                {
                    // Reset on every line, so a line without ':' leaves Name empty and matches no
                    // field branch below.
                    string Name = "";
                    string spec = "";
                    string dec = "";
                    double dVolmul, dCurrMul;

                    // Two-part line: the text before ';' gives Name and dec, and spec comes from
                    // after the ':' in the second part, or is the whole second part if it has no
                    // ':'. Only the first two pieces of each split are used. Example: "Voltage:
                    // 100;5V" gives Name Voltage, dec 100 and spec 5V.
                    if (strLine.Contains(";")) //Start_Src_PDO;Max_Supply_Power: 100W
                    {
                        string[] splitData = strLine.Split(';');
                        string specData = splitData[0].Trim(); //Start_Src_PDO
                        string decData = splitData[1].Trim(); //Max_Supply_Power: 100W

                        if (specData.Contains(":")) //Supply_Type: 0
                        {
                            string[] spdata = specData.Split(':');
                            Name = spdata[0].Trim(); //Supply_Type
                            dec = spdata[1].Trim(); //0
                            spec = spdata[1].Trim(); //0
                        }

                        if (decData.Contains(":"))// Max_Supply_Power: 100W
                        {
                            string[] dpdata = decData.Split(':');
                            spec = dpdata[1].Trim();
                        }
                        else
                        {
                            spec = decData; //"-"
                        }
                    }
                    else if (strLine.Contains(":")) //Supply_Type: 0
                    {
                        string[] splitData = strLine.Split(':');
                        Name = splitData[0].Trim(); //Supply_Type
                        dec = splitData[1].Trim(); //0
                        spec = splitData[1].Trim(); //0
                    }
                    // The multipliers come from the type of the PDO being built before this line
                    // is applied, so a Supply_Type line's own type only affects the following
                    // lines. EPR_PPS uses 0.1 for voltage and 0.05 for current; every other type
                    // uses 0.05 and 0.01.
                    dVolmul = 0.05;
                    dCurrMul = 0.01;
                    if (SrcPDO.Supply_Type == PowerSupplyType.EPR_PPS)
                    {
                        dVolmul = 0.1;
                        dCurrMul = 0.05;
                    }

                    // Start of PDO
                    if (Name.Contains(XSupply_Type) == true)
                    {
                        // A Supply_Type line replaces the PDO under construction, resets the
                        // end-marker count and assigns the next running index. Only the PDO
                        // current when the section ends is added to ListSourcePDO.
                        SrcPDO = new SOURCE_PDO();
                        i_index = 0;
                        int i = 0;
                        // dec is parsed as the integer supply type. Text that does not parse gives
                        // 0, which is cast to PowerSupplyType unchanged.
                        int.TryParse(dec, out i);
                        SrcPDO.Supply_Type = (PowerSupplyType)i;
                        SrcPDO.PDO_Index = m_PDOInd_Src;
                        m_PDOInd_Src++;
                        if (i == 3) //PPS Supply
                            i_MaxSRCPDOCount = 4;
                    }
                    else
                    {
                        // Max_Voltage and Min_Voltage are tested before Voltage because the
                        // Voltage substring test would also catch them.
                        if (Name.Contains(XP_MaxVoltage) == true)
                        {
                            SrcPDO.MaxVoltage.SpecStrValue = spec;
                            SrcPDO.MaxVoltage.DecStrValue = dec;
                            // dec is parsed into SpecValue, giving 0 if it is not a whole number.
                            // DecValue is then multiplied by dVolmul, passed through
                            // RoundOff3digits, and written back as text, replacing the dec just
                            // stored in DecStrValue. Example: a DecValue of 100 with 0.05 gives 5.
                            uint.TryParse(dec, out SrcPDO.MaxVoltage.SpecValue);
                            SrcPDO.MaxVoltage.DecValue = SrcPDO.MaxVoltage.DecValue * dVolmul;
                            SrcPDO.MaxVoltage.DecValue = ModuleHelper.RoundOff3digits(SrcPDO.MaxVoltage.DecValue);
                            SrcPDO.MaxVoltage.DecStrValue = SrcPDO.MaxVoltage.DecValue.ToString();
                        }
                        else if (Name.Contains(XP_MinVoltage) == true)
                        {
                            SrcPDO.MinVoltage.SpecStrValue = spec;
                            SrcPDO.MinVoltage.DecStrValue = dec;
                            uint.TryParse(dec, out SrcPDO.MinVoltage.SpecValue);
                            SrcPDO.MinVoltage.DecValue = SrcPDO.MinVoltage.DecValue * dVolmul;
                            SrcPDO.MinVoltage.DecValue = ModuleHelper.RoundOff3digits(SrcPDO.MinVoltage.DecValue);
                            SrcPDO.MinVoltage.DecStrValue = SrcPDO.MinVoltage.DecValue.ToString();
                        }
                        else if (Name.Contains(XP_Voltage) == true)
                        {
                            SrcPDO.Voltage.SpecStrValue = spec;
                            SrcPDO.Voltage.DecStrValue = dec;
                            // Voltage uses the same scaling: a DecValue of 180 gives 9 with 0.05,
                            // or 18 with the EPR_PPS value 0.1.
                            uint.TryParse(dec,out SrcPDO.Voltage.SpecValue);
                            SrcPDO.Voltage.DecValue = SrcPDO.Voltage.DecValue * dVolmul;
                            SrcPDO.Voltage.DecValue = ModuleHelper.RoundOff3digits(SrcPDO.Voltage.DecValue);
                            SrcPDO.Voltage.DecStrValue = SrcPDO.Voltage.DecValue.ToString();
                        }
                        else if (Name.Contains(XP_MaxCurrent) == true)
                        {
                            SrcPDO.MaxCurrent.SpecStrValue = spec;
                            SrcPDO.MaxCurrent.DecStrValue = dec;
                            uint.TryParse(dec, out SrcPDO.MaxCurrent.SpecValue);
                            // Currents use dCurrMul: a DecValue of 300 gives 3 with 0.01, or 15
                            // with the EPR_PPS value 0.05.
                            SrcPDO.MaxCurrent.DecValue = SrcPDO.MaxCurrent.DecValue * dCurrMul;
                            SrcPDO.MaxCurrent.DecValue = ModuleHelper.RoundOff3digits(SrcPDO.MaxCurrent.DecValue);
                            SrcPDO.MaxCurrent.DecStrValue = SrcPDO.MaxCurrent.DecValue.ToString();
                        }
                        else if (Name.Contains(XP_OpCurrent) == true)
                        {
                        }
                        else if (Name.Contains(XP_MaxPower) == true)
                        {
                            SrcPDO.MaxPower.SpecStrValue = spec;
                            SrcPDO.MaxPower.DecStrValue = dec;
                            uint.TryParse(dec, out SrcPDO.MaxPower.SpecValue);
                            // Power always uses a fixed multiplier of 0.25, whatever the supply
                            // type; a DecValue of 400 gives 100.
                            SrcPDO.MaxPower.DecValue = SrcPDO.MaxPower.DecValue * 0.25;
                            SrcPDO.MaxPower.DecValue = ModuleHelper.RoundOff3digits(SrcPDO.MaxPower.DecValue);
                            SrcPDO.MaxPower.DecStrValue = SrcPDO.MaxPower.DecValue.ToString();
                        }
                        else if (Name.Contains(XP_PeakCurrent))
                        {
                            // Peak current is kept as text only; no number is parsed or scaled.
                            SrcPDO.PeakCurrent.SpecStrValue = spec;
                            SrcPDO.PeakCurrent.DecStrValue = dec;
                        }
                    }
                    // End-of-section test: every non-empty line containing Src_PDO counts,
                    // including the opening line passed in. When the count reaches
                    // i_MaxSRCPDOCount, the loop exits without reading another line.
                    if (strLine != "")
                    {
                        if (strLine.Contains(m_strSrcPDO))
                        {
                            i_index++;
                            if (i_index == i_MaxSRCPDOCount)
                            {
                                bCompletedFlag = true;
                                break;
                            }
                        }
                    }
                    // Reading comes after the end test, so the line that closes the section is the
                    // last one consumed, and ReadVIFFile resumes with the line after it.
                    strLine = reader.ReadLine();
                }
                // Added once, after the loop. An exception anywhere above skips this, so a cut-off
                // section adds nothing.
                ListSourcePDO.Add(SrcPDO);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : DecodeSrcPDO_TXT()", e);
            }
        }

        /// <summary>
        /// This method reads the sink PDO data from VIF file
        /// </summary>
        /// <param name="reader">StreamReader object so that you can read the next lines</param>
        /// <param name="strSrc">start of new section with first line need to read to process</param>
        public void DecodeSnkPDO_TXT(ref StreamReader reader, string strSrc)
        {
            try
            {
                // Works like DecodeSrcPDO_TXT on the same shared reader, with two differences. The
                // multipliers live outside the loop and switch only when an EPR_PPS Supply_Type
                // line is seen, and a Fixed supply type lowers the end count to 3.
                string strLine = strSrc;
                SINK_PDO SnkPDO = new SINK_PDO();
                // Count of lines containing Snk_PDO that ends the section. A Fixed Supply_Type
                // line sets it to 3, and it stays at 3 for the rest of this call.
                int i_MaxSNKPDOCount = 4; //Only For Fixed and Battery PDOs are 4
                int i_index = 0;
                bool bCompletedFlag = false;
                // Once switched to the EPR_PPS values, these stay in force for the rest of this
                // call because nothing sets them back.
                double dVolmul = 0.05;
                double dCurrMul = 0.01;

                while (!bCompletedFlag)
                {
                    string Name = "";
                    string spec = "";
                    string dec = "";

                    if (strLine.Contains(";")) //Start_Snk_PDO;Max_Sink_Power: 100W
                    {
                        string[] splitData = strLine.Split(';');
                        string specData = splitData[0].Trim(); //Start_Snk_PDO
                        string decData = splitData[1].Trim(); //Max_Sink_Power: 100W

                        if (specData.Contains(":")) //Supply_Type: 0
                        {
                            string[] spdata = specData.Split(':');
                            Name = spdata[0].Trim(); //Supply_Type
                            dec = spdata[1].Trim(); //0
                            spec = spdata[1].Trim(); //0
                        }

                        if (decData.Contains(":"))// Max_Supply_Power: 100W
                        {
                            string[] dpdata = decData.Split(':');
                            spec = dpdata[1].Trim();
                        }
                        else
                        {
                            spec = decData; //"-"
                        }
                    }
                    else if (strLine.Contains(":")) //Supply_Type: 0
                    {
                        string[] splitData = strLine.Split(':');
                        Name = splitData[0].Trim(); //Supply_Type
                        dec = splitData[1].Trim(); //0
                        spec = splitData[1].Trim(); //0
                    }

                    // Start of PDO
                    if (Name.Contains(XSupply_Type) == true)
                    {
                        // Starting a PDO replaces the one under construction; only the PDO current
                        // at the end of the section is appended to ListSinkPDO. It also gets the
                        // next value of the running sink counter.
                        SnkPDO = new SINK_PDO();
                        i_index = 0;
                        int i = 0;
                        int.TryParse(dec, out i);
                        SnkPDO.PDO_Index = m_PDOInd_Snk;
                        m_PDOInd_Snk++;
                        SnkPDO.Supply_Type = (PowerSupplyType)i;
                        if (SnkPDO.Supply_Type == PowerSupplyType.Fixed) //FixedSupply
                            i_MaxSNKPDOCount = 3;
                        if (SnkPDO.Supply_Type == PowerSupplyType.EPR_PPS)
                        {
                            dVolmul = 0.1;
                            dCurrMul = 0.05;
                        }
                    }
                    else
                    {
                        // As in the source decoder, Max_Voltage and Min_Voltage are matched before
                        // the broader Voltage substring.
                        if (Name.Contains(XP_MaxVoltage) == true)
                        {
                            SnkPDO.MaxVoltage.SpecStrValue = spec;
                            SnkPDO.MaxVoltage.DecStrValue = dec;
                            uint.TryParse(dec,out SnkPDO.MaxVoltage.SpecValue);
                            SnkPDO.MaxVoltage.DecValue = SnkPDO.MaxVoltage.DecValue * dVolmul;
                            SnkPDO.MaxVoltage.DecValue = ModuleHelper.RoundOff3digits(SnkPDO.MaxVoltage.DecValue);
                            SnkPDO.MaxVoltage.DecStrValue = SnkPDO.MaxVoltage.DecValue.ToString();
                        }
                        else if (Name.Contains(XP_MinVoltage) == true)
                        {
                            SnkPDO.MinVoltage.SpecStrValue = spec;
                            SnkPDO.MinVoltage.DecStrValue = dec;
                            uint.TryParse(dec, out SnkPDO.MinVoltage.SpecValue);
                            SnkPDO.MinVoltage.DecValue = SnkPDO.MinVoltage.DecValue * dVolmul; ;
                            SnkPDO.MinVoltage.DecValue = ModuleHelper.RoundOff3digits(SnkPDO.MinVoltage.DecValue);
                            SnkPDO.MinVoltage.DecStrValue = SnkPDO.MinVoltage.DecValue.ToString();
                        }
                        else if (Name.Contains(XP_Voltage) == true)
                        {
                            SnkPDO.Voltage.SpecStrValue = spec;
                            SnkPDO.Voltage.DecStrValue = dec;
                            uint.TryParse(dec, out SnkPDO.Voltage.SpecValue);
                            SnkPDO.Voltage.DecValue = SnkPDO.Voltage.DecValue * dVolmul;
                            SnkPDO.Voltage.DecValue = ModuleHelper.RoundOff3digits(SnkPDO.Voltage.DecValue);
                            SnkPDO.Voltage.DecStrValue = SnkPDO.Voltage.DecValue.ToString();
                        }
                        else if (Name.Contains(XP_OpCurrent) == true)
                        {
                            SnkPDO.OpCurrent.SpecStrValue = spec;
                            SnkPDO.OpCurrent.DecStrValue = dec;
                            uint.TryParse(dec, out SnkPDO.OpCurrent.SpecValue);
                            // Operating current is scaled by dCurrMul: a DecValue of 150 gives 1.5
                            // with 0.01.
                            SnkPDO.OpCurrent.DecValue = SnkPDO.OpCurrent.DecValue * dCurrMul;
                            SnkPDO.OpCurrent.DecValue = ModuleHelper.RoundOff3digits(SnkPDO.OpCurrent.DecValue);
                            SnkPDO.OpCurrent.DecStrValue = SnkPDO.OpCurrent.DecValue.ToString();
                        }
                        else if (Name.Contains(XP_OpPower) == true)
                        {
                            SnkPDO.OpPower.SpecStrValue = spec;
                            SnkPDO.OpPower.DecStrValue = dec;
                            uint.TryParse(dec, out SnkPDO.OpPower.SpecValue);
                            // Operating power uses the fixed 0.25 multiplier: a DecValue of 240
                            // gives 60.
                            SnkPDO.OpPower.DecValue = SnkPDO.OpPower.DecValue * 0.25;
                            SnkPDO.OpPower.DecValue = ModuleHelper.RoundOff3digits(SnkPDO.OpPower.DecValue);
                            SnkPDO.OpPower.DecStrValue = SnkPDO.OpPower.DecValue.ToString();
                        }
                    }
                    // Same end rule as the source decoder, counting lines that contain Snk_PDO.
                    // The closing line is consumed here and is not seen again by ReadVIFFile.
                    if (strLine !="")
                    {
                        if (strLine.Contains(m_strSnkPDO))
                        {
                            i_index++;
                            if (i_index == i_MaxSNKPDOCount)
                            {
                                bCompletedFlag = true;
                                break;
                            }
                        }
                    }
                    strLine = reader.ReadLine(); //read the next line
                }
                ListSinkPDO.Add(SnkPDO);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : DecodeSnkPDO_TXT()", e);
            }
        }

        /// <summary>
        /// Reads the VIF. TXT file
        /// </summary>
        /// <param name="strFilename">Path of the file</param>
        public void ReadVIFFile(string strFilename)
        {

            StreamReader reader = null;
            try
            {
                // The counters restart for each file, so PDO_Index numbers the file's PDOs from 0
                // in the order their Supply_Type lines appear, kept separately for source and
                // sink.
                m_PDOInd_Snk = 0;
                m_PDOInd_Src = 0;
                string strLine = "";
                // Each line is trimmed before any test. PDO section lines are consumed by the
                // decoders through this same reader, so this loop continues after each section.
                using (reader = new StreamReader(strFilename))
                {
                    while ((strLine = reader.ReadLine()) != null)
                    {
                        strLine = strLine.Trim();
                        // Check the version of the generator that created the vif file
                        if (strLine.Contains("Generator"))
                        {
                            int indexOf_Generator = strLine.IndexOf("Generator");
                            string strDecValue = strLine.Remove(0, indexOf_Generator + 11);
                            if (strDecValue.Contains("\"")) //We should remove the last char bcz we are not able to read the last char 
                                strDecValue = strDecValue.Remove(strDecValue.Length - 1);
                            // Tokens are split on single spaces, and the token after one that
                            // contains Version is taken as the version string. In the example, the
                            // tokens are Tool, Version and 1.2.1.0.
                            string[] strSplitDeval = strDecValue.Split(' ');
                            string strDval = strSplitDeval[0].Trim();
                            for (int index_DecVal = 0; index_DecVal < strSplitDeval.Length; index_DecVal++)
                            {
                                if (strSplitDeval[index_DecVal].Contains("Version"))
                                {
                                    //if we able to find "version" and next to get the value we have to pass it and then check the control settings...
                                    if (strSplitDeval.Length > (index_DecVal + 1))
                                    {
                                        // Only a version string starting with 1 is checked
                                        // further; any other leading character leaves the flag
                                        // unchanged.
                                        if (strSplitDeval[index_DecVal + 1].StartsWith("1"))
                                        {
                                            // we should not treat version followed by base version so treat this as mismatch exit.
                                            if (strSplitDeval[index_DecVal + 1].Contains("Version"))
                                            {
                                                IsVersionMismatch = true;
                                                break;
                                            }
                                            if (strSplitDeval.Length > (index_DecVal + 1))
                                            {
                                                //Versions below 1.2.1.1 are treated as mismatch
                                                string[] d = strSplitDeval[index_DecVal + 1].Split('.');
                                                // At least four dot-separated parts are needed;
                                                // shorter strings leave the flag unchanged. A part
                                                // that does not parse counts as 0.
                                                if (d.Length > 3)
                                                {
                                                    int g = 0;
                                                    int i_MaxRevNo = 0; ;
                                                    int i = 0;
                                                    int h = 0;
                                                    int.TryParse(d[0], out g);
                                                    int.TryParse(d[1], out i);
                                                    int.TryParse(d[2], out h);
                                                    int.TryParse(d[3], out i_MaxRevNo);
                                                    int iRev = 1000 * g + 100 * i + 10 * h + i_MaxRevNo;

                                                    // The flag is cleared before the comparison, so a
                                                    // passing Generator line also clears a mismatch set
                                                    // by an earlier one.
                                                    IsVersionMismatch = false;
                                                    if (iRev < 1211)
                                                    {
                                                        IsVersionMismatch = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        IsVersionMismatch = false;
                                                    }
                                                    break;
                                                }
                                            }

                                        }
                                    }
                                }
                            }//inner for

                        }//Generator

                        // This dispatch runs for every line, including a Generator line, which
                        // therefore also reaches ProcessTXT. A line that opens a PDO section is
                        // handed over together with the reader, so the decoder consumes the whole
                        // section.
                        if (strLine.StartsWith(m_strSrcPDO))
                        {
                            DecodeSrcPDO_TXT(ref reader, strLine);
                        }
                        else if (strLine.StartsWith(m_strSnkPDO))
                        {
                            DecodeSnkPDO_TXT(ref reader, strLine);
                        }
                        else
                        {
                            // Every other line, blank ones included, goes through ProcessTXT. A
                            // line without ':' or ';' produces no entry there.
                            ProcessTXT(strLine);
                        }
                    } //while
                }//using
                //If the product type is cable then set the port type to Cable
                if (!IsVersionMismatch)
                {
                    if (ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(USB_PDModule.PDVendorInfoFields.VIF_PRODUCT_TYPE).VIFSpecValue == 1)
                    {
                        ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(USB_PDModule.PDVendorInfoFields.PD_PORT_TYPE).VIFSpecValue = 5;
                        ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(USB_PDModule.PDVendorInfoFields.PD_PORT_TYPE).VIFDecodeValueDesc = "Cable";
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : ReadProductCap_TXT ()", e);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

        }

        /// <summary>
        /// Process single line of ProdCap from vif file.
        /// </summary>
        /// <param name="strLine">Single line</param>
        public void ProcessTXT(string strLine)
        {
            try
            {
                // Splits one line into a name, a spec text and a decode text, then passes them to
                // UpdateProdCapFromFile in the order name, decode, spec.
                string strName = "";
                string strSpec = "";
                string strDec = "";
                // Two-part line: the first half gives the name and a spec. If the second half has
                // a ':', its left side replaces the spec and its right side becomes the decode
                // text; otherwise the whole second half is the decode text. Example: "Port_Label:
                // 1;Front" gives name Port_Label, spec 1 and decode Front.
                if (strLine.Contains(";"))//Supply_Type: 0;Vendor_Name:ABCDEFGHIJ
                {
                    string[] stringSplit = strLine.Split(';');
                    string firstHalf = stringSplit[0].Trim();//Supply_Type: 0
                    string secondHalf = stringSplit[1].Trim();//Vendor_Name:ABCDEFGHIJ

                    if (firstHalf.Contains(":"))
                    {
                        string[] s = firstHalf.Split(':');
                        strName = s[0].Trim();
                        strSpec = s[1].Trim();//VIF_Specification
                    }
                    if (secondHalf.Contains(":"))
                    {
                        string[] s1 = secondHalf.Split(':');
                        strSpec = s1[0].Trim();
                        strDec = s1[1].Trim();//Supply_Type
                    }
                    else if(secondHalf != "")
                    {
                        strDec = secondHalf;
                    }
                }
                else if (strLine.Contains(":"))//Supply_Type: 0
                {
                    string[] stringSplit = strLine.Split(':');
                    strName = stringSplit[0].Trim();//Supply_Type
                    strSpec = stringSplit[1].Trim();//fixed/Battery/variable...
                }

                // A line with neither separator arrives here with all three strings empty and
                // stores nothing.
                UpdateProdCapFromFile(strName, strDec, strSpec);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : ProcessTXT ()", e);
            }
        }
        public void ProcessXML(string strfile)
        {
            try
            {
                // Streams the file node by node into flat XMLVIFRead records (name, value
                // attribute and text), then replays them through XMLdata. Unlike ReadXML, it does
                // not pick one Component, so every element in the file is passed to
                // UpdateProdCapFromFile.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.Async = false;
                XMLVIFRead xread = new XMLVIFRead();
                // A fresh list for each call, so records from an earlier ProcessXML call are not
                // replayed.
                xmlvif = new List<XMLVIFRead>();
                using (XmlReader reader = XmlReader.Create(strfile, settings))
                {
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // A start tag names the pending record. If the pending record has
                                // not been flushed yet, its name is overwritten, so a parent
                                // followed directly by a child keeps only the child's name.
                                xread.StrName = reader.LocalName;
                                if (reader.HasAttributes) //ie..NodeType == XmlNodeType.Element for each Attribute
                                {
                                    // GetAttribute returns null when there is no value attribute,
                                    // and Rawvalue is then left unchanged.
                                    string attName = reader.GetAttribute("value");
                                    if (attName != null)
                                        xread.Rawvalue = attName;
                                }
                                // For element nodes, XmlReader.Value is empty, so this normally
                                // leaves Rawvalue alone.
                                if (reader.Value != "")
                                    xread.Rawvalue = reader.Value;
                                break;

                            case XmlNodeType.Text:
                                // The element's text becomes the decoded value of the pending
                                // record.
                                xread.Decodedval = reader.Value;
                                break;

                            case XmlNodeType.Notation:
                                xread.Rawvalue = reader.Value;
                                break;

                            case XmlNodeType.EndElement:
                                // A closing tag flushes the pending record if its name is not
                                // empty, then starts a new one. A self-closing element produces no
                                // EndElement, so its record is flushed later by whitespace or by
                                // the next closing tag.
                                if (xread.StrName != "")
                                {
                                    xmlvif.Add(xread);
                                    xread = new XMLVIFRead();
                                }
                                break;

                            case XmlNodeType.Whitespace:
                                // Whitespace between tags also flushes the pending record, which
                                // separates sibling elements written on their own lines. The
                                // default settings keep whitespace nodes, so indented files reach
                                // this case.
                                if (xread.StrName != "")
                                {
                                    xmlvif.Add(xread);
                                    xread = new XMLVIFRead();
                                }
                                break;

                            case XmlNodeType.SignificantWhitespace:
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PDProductCapsControl : DecodeXML() -> ", e);
            }
            // Runs after the catch as well, so records collected before a read error are still
            // applied.
            XMLdata();
        }
        public void XMLdata()
        {


            // Replays each record in file order as name, decoded text and raw attribute value. The
            // order matters because SVID routing in UpdateProdCapFromFile reads a VIF_PRODUCT_TYPE
            // stored by an earlier record.
            for (int i = 0; i < (xmlvif.Count); i++)
            {
                UpdateProdCapFromFile(xmlvif[i].StrName, xmlvif[i].Decodedval, xmlvif[i].Rawvalue);


            }

        }
        /// <summary>
        /// Process XML file to read input VIF parameters
        /// </summary>
        /// <param name="absXmlFilePath">ABV path of the XML file</param>
        public bool ReadXML(string absXmlFilePath)
        {
            // Loads the whole file into an XmlDocument and passes each top-level node other than
            // the XML declaration to ProcessNode. The method always returns true; any exception,
            // including one from inside ProcessNode, ends the read without being logged.
            XmlTextReader objTxtReader = null;
            string strName;
            strName = absXmlFilePath;
            try
            {
                using (objTxtReader = new XmlTextReader(absXmlFilePath)) //File to READ
                {
                    // A null resolver stops the reader from fetching external entities or DTDs
                    // that the file refers to.
                    objTxtReader.XmlResolver = null;
                    // Whitespace nodes are dropped, so the ChildNodes lists that ProcessNode walks
                    // hold no whitespace entries.
                    objTxtReader.WhitespaceHandling = WhitespaceHandling.None; //Ignore Unwanted Lines(WhiteSpaces)
                    XmlDocument objXmlDoc = new XmlDocument();
                    objXmlDoc.Load(objTxtReader);
                    XmlNodeList rootNodes = objXmlDoc.ChildNodes;
                    for (int rootNodeIndex = 0; rootNodeIndex < rootNodes.Count; ++rootNodeIndex)
                    {
                        if (rootNodes[rootNodeIndex].NodeType == XmlNodeType.XmlDeclaration) { }
                            //Process the Declaration Node if required
                        else ProcessNode(rootNodes[rootNodeIndex]);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (objTxtReader != null)
                    objTxtReader.Close();
            }
            return true;
        }

        /// <summary>
        /// This method reads the node and the corresponding inner text. From the node value will be decoded.
        /// </summary>
        /// <param name="node">Xml node of "Components</param>
        /// <returns></returns>
        private bool ProcessNode(XmlNode node)
        {
            //Init
            int compIndex = 1;  //Component Index used to filter/track components in XML
            // compIndex counts Component children from 1 in document order. Only the one whose
            // position equals devPortIndex is decoded. Example: with devPortIndex 2, the first
            // Component moves compIndex to 2 and the second Component is processed.
            int devPortIndex = ModuleHelper.DUTPort1;
            if (ControllerPort == 2)
                devPortIndex = ModuleHelper.DUTPort2;        //device port

            XmlNodeList brNodesList = node.ChildNodes;  //branch Nodelist                               
            //Process
            for (int brNodeIndex = 0; brNodeIndex < brNodesList.Count; ++brNodeIndex)
            {
                string strName = brNodesList[brNodeIndex].Name;
                // InnerText gathers all descendant text and is trimmed. The header elements below
                // are matched by exact name and pass this text as both the decode value and the
                // spec value.
                string strDec = brNodesList[brNodeIndex].InnerText.Trim(); //Supply_Type

                if (brNodesList[brNodeIndex].Name == "VIF_Specification")
                {
                    UpdateProdCapFromFile(strName, strDec, strDec);
                }
                else if (brNodesList[brNodeIndex].Name == "Vendor_Name")
                {
                    UpdateProdCapFromFile(strName, strDec, strDec);
                }
                else if (brNodesList[brNodeIndex].Name == "Model_Part_Number")
                {
                    UpdateProdCapFromFile(strName, strDec, strDec);
                }
                else if (brNodesList[brNodeIndex].Name == "Product_Revision")
                {
                    UpdateProdCapFromFile(strName, strDec, strDec);
                }
                else if (brNodesList[brNodeIndex].Name == "TID")
                {
                    UpdateProdCapFromFile(strName, strDec, strDec);
                }
                else if (brNodesList[brNodeIndex].Name == "VIF_Product_Type")
                {
                    // For the product type, the value attribute is the spec, and an element
                    // without attributes gives an empty spec. With attributes but no value
                    // attribute, att is null; the exception reaches ReadXML and ends the read.
                    int attcount = brNodesList[brNodeIndex].Attributes.Count;
                    string strSpec = "";
                    if (attcount > 0)
                    {
                        XmlAttributeCollection attcol = brNodesList[brNodeIndex].Attributes;
                        XmlNode att = attcol.GetNamedItem("value");
                        strSpec = att.InnerText.Trim();
                    }
                    UpdateProdCapFromFile(strName, strDec, strSpec);
                }
                else if (brNodesList[brNodeIndex].Name == "Component")
                {
                    // compIndex advances for every Component, matching or not, so at most one
                    // Component is decoded per call. It is decoded only if it has children.
                    if (devPortIndex == compIndex)//Compare the Port Index to process the UUT Port Component into the VIFInfo.
                    {
                        compIndex++;//Increment the UUT Port component index
                        if (brNodesList[brNodeIndex].HasChildNodes) processComponentNodes(brNodesList[brNodeIndex].ChildNodes);//call Method to Process the child nodes of UUT Port XML component
                    }
                    else compIndex++;//default increment of the XML component indexes
                }
            }//for
            // Always returns true, and ReadXML does not use the result.
            return true;
        }

        private void processComponentNodes(XmlNodeList xmlList)
        {
            // Walks one Component's children: the four list nodes go to their own parsers, and
            // every other child becomes one entry through UpdateProdCapFromFile. One try covers
            // the whole loop, so an exception on one child skips all later children.
            try
            {

                for (int i = 0; i < (xmlList.Count); i++)
                {
                    string strName = xmlList[i].Name;
                    // Attributes is null for non-element children such as comments, so such a
                    // child throws here and ends the loop.
                    int attcount = xmlList[i].Attributes.Count;
                    string strDec = xmlList[i].InnerText.Trim();
                    string strSpec = "";
                    // Boolean value attributes are turned into YES or NO, so GetSpecValue_HextoDec
                    // later yields 1 or 0. A child with attributes but no value attribute makes
                    // att null, and that exception ends the loop.
                    if (attcount > 0)
                    {
                        XmlAttributeCollection attcol = xmlList[i].Attributes;
                        XmlNode att = attcol.GetNamedItem("value");
                        strSpec = att.InnerText.Trim();
                        if (strSpec == "true")
                            strSpec = "YES";
                        else if (strSpec == "false")
                            strSpec = "NO";
                    }
                    if (xmlList[i].Name == "SrcPdoList")
                    {
                        if (xmlList[i].HasChildNodes) ProcessSourcePDOs(xmlList[i].ChildNodes);
                    }
                    else if (xmlList[i].Name == "SnkPdoList")
                    {
                        if (xmlList[i].HasChildNodes) ProcessSinkPDOs(xmlList[i].ChildNodes);
                    }
                    else if (xmlList[i].Name == "SOPSVIDList")
                    {
                        if (xmlList[i].HasChildNodes) ProcessSvidPDOs(xmlList[i].ChildNodes);
                    }
                    else if (xmlList[i].Name == "CableSVIDList")
                    {
                        if (xmlList[i].HasChildNodes) ProcessSvidCablePDOs(xmlList[i].ChildNodes);
                    }
                    else
                    {
                        // Children without a value attribute use their inner text as the spec too.
                        // Example: <Port_Label>Front</Port_Label> gives both spec and decode text
                        // Front, while <Some_Flag value="true">Yes</Some_Flag> gives spec YES and
                        // decode text Yes.
                        if (strSpec == "")
                            strSpec = strDec;
                        UpdateProdCapFromFile(xmlList[i].Name, strDec, strSpec);
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : processComponentNodes ()", e);
            }
        }

        private void ProcessSourcePDOs(XmlNodeList xmlList)
        {
            try
            {
                // Each child of the list is one PDO, and that child's own children carry the
                // fields. PDO_Index is the 0-based position in the list rather than the running
                // counter used by the text decoder.
                int i_MaxSRCPDOCount = 4; //Only For Fixed PDO is 4
                int i_index = 0;
                for (int j = 0; j < (xmlList.Count); j++)
                {
                    SOURCE_PDO SrcPDO = new SOURCE_PDO();
                    if (xmlList[j].HasChildNodes)
                    {
                        // For each field, the inner text goes into the SpecStrValue strings, and
                        // the value attribute is what gets parsed into SpecValue and into the
                        // supply type.
                        XmlNodeList RaplayTest = xmlList[j].ChildNodes;
                        for (int i = 0; i < (RaplayTest.Count); i++)
                        {
                            string strName = RaplayTest[i].Name;
                            int attcount = RaplayTest[i].Attributes.Count;
                            string strDec = RaplayTest[i].InnerText.Trim();//0
                            string strSpec = "";
                            if (attcount > 0)
                            {
                                XmlAttributeCollection attcol = RaplayTest[i].Attributes;
                                XmlNode att = attcol.GetNamedItem("value");
                                strSpec = att.InnerText.Trim();//fixed/Battery/variable...
                                if (strSpec == "true")
                                    strSpec = "YES";
                                else if (strSpec == "false")
                                    strSpec = "NO";
                            }
                            // The multipliers are recomputed for every field from the type already
                            // set on SrcPDO, so only fields that follow Supply_Type within the
                            // entry get its scaling.
                            double dVolmul, dCurrMul;
                            dVolmul = 0.05;
                            dCurrMul = 0.01;
                            if (SrcPDO.Supply_Type == PowerSupplyType.EPR_PPS)
                            {
                                dVolmul = 0.1;
                                dCurrMul = 0.05;
                            }

                            // Start of PDO
                            if (strName.Contains(XSupply_Type) == true)
                            {
                                // A Supply_Type child replaces the PDO object created for this
                                // entry, so fields that came before it in the same entry are
                                // discarded.
                                SrcPDO = new SOURCE_PDO();
                                i_index = 0;
                                int iType = 0;
                                // The value attribute is parsed as the type; a missing or
                                // non-numeric attribute gives 0.
                                int.TryParse(strSpec, out iType);
                                SrcPDO.Supply_Type = (PowerSupplyType)iType;
                                SrcPDO.PDO_Index = j; 
                                if (iType == 3) //PPS Supply
                                    i_MaxSRCPDOCount = 4;
                            }
                            else
                            {
                                // As in the text decoders, Max_Voltage and Min_Voltage are tested
                                // before the Voltage substring that would also match them.
                                if (strName.Contains(XP_MaxVoltage) == true)
                                {
                                    SrcPDO.MaxVoltage.SpecStrValue = strDec;
                                    SrcPDO.MaxVoltage.DecStrValue = strSpec;
                                    uint.TryParse(strSpec, out SrcPDO.MaxVoltage.SpecValue);
                                    SrcPDO.MaxVoltage.DecValue = SrcPDO.MaxVoltage.DecValue * dVolmul;
                                    SrcPDO.MaxVoltage.DecValue = ModuleHelper.RoundOff3digits(SrcPDO.MaxVoltage.DecValue);
                                    SrcPDO.MaxVoltage.DecStrValue = SrcPDO.MaxVoltage.DecValue.ToString();
                                }
                                else if (strName.Contains(XP_MinVoltage) == true)
                                {
                                    SrcPDO.MinVoltage.SpecStrValue = strDec;
                                    SrcPDO.MinVoltage.DecStrValue = strSpec;
                                    uint.TryParse(strSpec, out SrcPDO.MinVoltage.SpecValue);
                                    SrcPDO.MinVoltage.DecValue = SrcPDO.MinVoltage.DecValue * dVolmul;
                                    SrcPDO.MinVoltage.DecValue = ModuleHelper.RoundOff3digits(SrcPDO.MinVoltage.DecValue);
                                    SrcPDO.MinVoltage.DecStrValue = SrcPDO.MinVoltage.DecValue.ToString();
                                }
                                else if (strName.Contains(XP_Voltage) == true)
                                {
                                    SrcPDO.Voltage.SpecStrValue = strDec;
                                    SrcPDO.Voltage.DecStrValue = strSpec;
                                    uint.TryParse(strSpec, out SrcPDO.Voltage.SpecValue);
                                    SrcPDO.Voltage.DecValue = SrcPDO.Voltage.DecValue * dVolmul;
                                    SrcPDO.Voltage.DecValue = ModuleHelper.RoundOff3digits(SrcPDO.Voltage.DecValue);
                                    SrcPDO.Voltage.DecStrValue = SrcPDO.Voltage.DecValue.ToString();
                                }
                                else if (strName.Contains(XP_MaxCurrent) == true)
                                {
                                    SrcPDO.MaxCurrent.SpecStrValue = strDec;
                                    SrcPDO.MaxCurrent.DecStrValue = strSpec;
                                    uint.TryParse(strSpec, out SrcPDO.MaxCurrent.SpecValue);
                                    // Current is scaled by dCurrMul: a DecValue of 500 gives 5
                                    // with 0.01, or 25 with 0.05.
                                    SrcPDO.MaxCurrent.DecValue = SrcPDO.MaxCurrent.DecValue * dCurrMul;
                                    SrcPDO.MaxCurrent.DecValue = ModuleHelper.RoundOff3digits(SrcPDO.MaxCurrent.DecValue);
                                    SrcPDO.MaxCurrent.DecStrValue = SrcPDO.MaxCurrent.DecValue.ToString();
                                }
                                else if (strName.Contains(XP_OpCurrent) == true)
                                {
                                
                                }
                                else if (strName.Contains(XP_MaxPower) == true)
                                {
                                    SrcPDO.MaxPower.SpecStrValue = strDec;
                                    SrcPDO.MaxPower.DecStrValue = strSpec;
                                    uint.TryParse(strSpec, out SrcPDO.MaxPower.SpecValue);
                                    // Power keeps the fixed 0.25 multiplier: a DecValue of 180
                                    // gives 45.
                                    SrcPDO.MaxPower.DecValue = SrcPDO.MaxPower.DecValue * 0.25;
                                    SrcPDO.MaxPower.DecValue = ModuleHelper.RoundOff3digits(SrcPDO.MaxPower.DecValue);
                                    SrcPDO.MaxPower.DecStrValue = SrcPDO.MaxPower.DecValue.ToString();
                                }
                                else if (strName.Contains(XP_PeakCurrent))
                                {
                                    SrcPDO.PeakCurrent.SpecStrValue = strDec;
                                    SrcPDO.PeakCurrent.DecStrValue = strSpec;
                                }
                                else
                                {
                                    // Unrecognised field names are skipped; nothing follows in the
                                    // loop body, so the continue only makes the skip explicit.
                                    continue; // read next line
                                }
                            }
                        }
                    }
                    // One PDO is appended for each list child, so a child without fields still
                    // adds a default SOURCE_PDO.
                    ListSourcePDO.Add(SrcPDO);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : ProcessSourcePDOs ()", e);
            }
        }

        private void ProcessSinkPDOs(XmlNodeList xmlList)
        {
            try
            {
                // Sink counterpart of ProcessSourcePDOs. The multipliers are declared once for the
                // whole list and switch to the EPR_PPS values at the first EPR_PPS Supply_Type;
                // later PDOs in the same list keep the switched values.
                int i_MaxSNKPDOCount = 4; //Only For Fixed PDO is 4
                int i_index = 0;
                double dVolmul = 0.05;
                double dCurrMul = 0.01;
                for (int j = 0; j < (xmlList.Count); j++)
                {
                    SINK_PDO SnkPDO = new SINK_PDO();
                    if (xmlList[j].HasChildNodes)
                    {
                        XmlNodeList RaplayTest = xmlList[j].ChildNodes;
                        for (int i = 0; i < (RaplayTest.Count); i++)
                        {
                            string strName = RaplayTest[i].Name;
                            int attcount = RaplayTest[i].Attributes.Count;
                            string strDec = RaplayTest[i].InnerText.Trim();
                            string strSpec = ""; // Supply_Type value
                            if (attcount > 0)
                            {
                                XmlAttributeCollection attcol = RaplayTest[i].Attributes;
                                XmlNode att = attcol.GetNamedItem("value");
                                strSpec = att.InnerText.Trim();
                                if (strSpec == "true")
                                    strSpec = "YES";
                                else if (strSpec == "false")
                                    strSpec = "NO";
                            }
                            // Start of PDO
                            if (strName.Contains(XSupply_Type) == true)
                            {
                                // Starting a PDO discards fields seen earlier in the same entry.
                                // PDO_Index is the entry's 0-based position in the list.
                                SnkPDO = new SINK_PDO();
                                i_index = 0;
                                int i_sup = 0;
                                int.TryParse(strSpec, out i_sup);
                                SnkPDO.PDO_Index = j;
                                SnkPDO.Supply_Type = (PowerSupplyType)i_sup;
                                if (SnkPDO.Supply_Type == PowerSupplyType.Fixed) //FixedSupply
                                    i_MaxSNKPDOCount = 3;
                                if (SnkPDO.Supply_Type == PowerSupplyType.EPR_PPS)
                                {
                                    dVolmul = 0.1;
                                    dCurrMul = 0.05;
                                }
                            }
                            else
                            {
                                // Max_Voltage and Min_Voltage come first for the same substring
                                // reason as in the other PDO parsers.
                                if (strName.Contains(XP_MaxVoltage) == true)
                                {
                                    SnkPDO.MaxVoltage.SpecStrValue = strDec;
                                    SnkPDO.MaxVoltage.DecStrValue = strSpec;
                                    uint.TryParse(strSpec, out SnkPDO.MaxVoltage.SpecValue);
                                    SnkPDO.MaxVoltage.DecValue = SnkPDO.MaxVoltage.DecValue * dVolmul;
                                    SnkPDO.MaxVoltage.DecValue = ModuleHelper.RoundOff3digits(SnkPDO.MaxVoltage.DecValue);
                                    SnkPDO.MaxVoltage.DecStrValue = SnkPDO.MaxVoltage.DecValue.ToString();
                                }
                                else if (strName.Contains(XP_MinVoltage) == true)
                                {
                                    SnkPDO.MinVoltage.SpecStrValue = strDec;
                                    SnkPDO.MinVoltage.DecStrValue = strSpec;
                                    uint.TryParse(strSpec, out SnkPDO.MinVoltage.SpecValue);
                                    SnkPDO.MinVoltage.DecValue = SnkPDO.MinVoltage.DecValue * dVolmul;
                                    SnkPDO.MinVoltage.DecValue = ModuleHelper.RoundOff3digits(SnkPDO.MinVoltage.DecValue);
                                    SnkPDO.MinVoltage.DecStrValue = SnkPDO.MinVoltage.DecValue.ToString();
                                }
                                else if (strName.Contains(XP_Voltage) == true)
                                {
                                    SnkPDO.Voltage.SpecStrValue = strDec;
                                    SnkPDO.Voltage.DecStrValue = strSpec;
                                    uint.TryParse(strSpec, out SnkPDO.Voltage.SpecValue);
                                    SnkPDO.Voltage.DecValue = SnkPDO.Voltage.DecValue * dVolmul;
                                    SnkPDO.Voltage.DecValue = ModuleHelper.RoundOff3digits(SnkPDO.Voltage.DecValue);
                                    SnkPDO.Voltage.DecStrValue = SnkPDO.Voltage.DecValue.ToString();
                                }
                                else if (strName.Contains(XP_OpCurrent) == true)
                                {
                                    SnkPDO.OpCurrent.SpecStrValue = strDec;
                                    SnkPDO.OpCurrent.DecStrValue = strSpec;
                                    uint.TryParse(strSpec, out SnkPDO.OpCurrent.SpecValue);
                                    // Operating current is scaled by dCurrMul: a DecValue of 200
                                    // gives 2 with 0.01, or 10 with 0.05.
                                    SnkPDO.OpCurrent.DecValue = SnkPDO.OpCurrent.DecValue * dCurrMul;
                                    SnkPDO.OpCurrent.DecValue = ModuleHelper.RoundOff3digits(SnkPDO.OpCurrent.DecValue);
                                    SnkPDO.OpCurrent.DecStrValue = SnkPDO.OpCurrent.DecValue.ToString();
                                }
                                else if (strName.Contains(XP_OpPower) == true)
                                {
                                    SnkPDO.OpPower.SpecStrValue = strDec;
                                    SnkPDO.OpPower.DecStrValue = strSpec;
                                    uint.TryParse(strSpec, out SnkPDO.OpPower.SpecValue);
                                    // Operating power uses the fixed 0.25 multiplier: a DecValue
                                    // of 100 gives 25.
                                    SnkPDO.OpPower.DecValue = SnkPDO.OpPower.DecValue * 0.25;
                                    SnkPDO.OpPower.DecValue = ModuleHelper.RoundOff3digits(SnkPDO.OpPower.DecValue);
                                    SnkPDO.OpPower.DecStrValue = SnkPDO.OpPower.DecValue.ToString();
                                }
                                else
                                {
                                    continue; //read next line
                                }
                            }
                        }
                    }
                    // Appended once for each list child, including children without fields.
                    ListSinkPDO.Add(SnkPDO);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : ProcessSinkPDOs ()", e);
            }
        }

        private void ProcessSvidPDOs(XmlNodeList xmlList)
        {
            try
            {
                // Each list child becomes one PD_VI_SVIDInfo appended to SVIDList. Its children
                // give the SVID value, the fixed-mode flag, the minimum and maximum mode counts,
                // and a nested list of modes.
                for (int j = 0; j < (xmlList.Count); j++)
                {
                    PD_VI_SVIDInfo SvidPDO = new PD_VI_SVIDInfo();
                    if (xmlList[j].HasChildNodes)
                    {
                        XmlNodeList RaplayTest = xmlList[j].ChildNodes;
                        for (int i = 0; i < (RaplayTest.Count); i++)
                        {
                            string strName = RaplayTest[i].Name;
                            int attcount = RaplayTest[i].Attributes.Count;
                            //Hexa values
                            string strDec = RaplayTest[i].InnerText.Trim();
                            int temp = 0;
                            // Inner text is read as hex: only the first eight characters are kept,
                            // 0x is added in front, and Convert.ToInt32 with base 16 parses the
                            // result. Example: FF01 gives 65281, and an eight-digit value with the
                            // top bit set, such as FFFFFFFF, comes out negative (-1). Non-hex text
                            // throws, and the catch ends the whole list.
                            if (strDec != "")
                            {
                                if (strDec.Length > 8)
                                    strDec = strDec.Remove(8);
                                strDec = "0x" + strDec;
                                temp = Convert.ToInt32(strDec, 16);
                            }

                            string strSpec = "";
                            if (attcount > 0)
                            {
                                XmlAttributeCollection attcol = RaplayTest[i].Attributes;
                                XmlNode att = attcol.GetNamedItem("value");
                                strSpec = att.InnerText.Trim();
                                if (strSpec == "true")
                                    strSpec = "YES";
                                else if (strSpec == "false")
                                    strSpec = "NO";
                            }
                            // Start of PDO
                            if (strName.Contains("SVID_SOP"))
                            {
                                // Substring matches: SVID_SOP does not occur inside the longer
                                // SVID_Modes_... or SVID_Num_Modes_... names, so this branch only
                                // catches the SVID value node.
                                SvidPDO.SVIDValue = temp;
                            }
                            else if (strName.Contains("SVID_Modes_Fixed_SOP"))
                            {
                                // Defaults to No; only a value attribute of true, already turned
                                // into YES above, gives Yes.
                                SvidPDO.IsModeFixed = SelectStatus.No;
                                if (strSpec == "YES")
                                    SvidPDO.IsModeFixed = SelectStatus.Yes;
                            }
                            else if (strName.Contains("SVID_Num_Modes_Min_SOP"))
                            {
                                // Mode counts come from the decimal value attribute, replacing the
                                // hex result in temp. A value that does not parse gives 0.
                                int.TryParse(strSpec, out temp);
                                SvidPDO.iModeMin = temp;
                            }
                            else if (strName.Contains("SVID_Num_Modes_Max_SOP"))
                            {
                                int.TryParse(strSpec, out temp);
                                SvidPDO.iModeMax = temp;
                            }
                            else if (strName.Contains("SOPSVIDModeList"))
                            {
                                if (RaplayTest[i].HasChildNodes)
                                {
                                    XmlNodeList ModeTest = RaplayTest[i].ChildNodes;
                                    // Each mode entry becomes one PD_VI_SVIDModeInfo. Its children
                                    // supply the mask and value from their value attributes, cut
                                    // to eight characters.
                                    for (int x = 0; x < (ModeTest.Count); x++)
                                    {
                                        PD_VI_SVIDModeInfo SvModPDO = new PD_VI_SVIDModeInfo();
                                        XmlNodeList ModeAttr = ModeTest[x].ChildNodes;
                                        for (int m = 0; m < (ModeAttr.Count); m++)
                                        {
                                            strName = ModeAttr[m].Name;
                                            attcount = ModeAttr[m].Attributes.Count;
                                            //Hexa values
                                            strDec = ModeAttr[m].InnerText.Trim();
                                            if (strDec.Length > 8)
                                                strDec = strDec.Remove(8);
                                            uint uiMode = 0;

                                            if (attcount > 0)
                                            {
                                                XmlAttributeCollection attcol = ModeAttr[m].Attributes;
                                                XmlNode att = attcol.GetNamedItem("value");
                                                // When a child has attributes but no value
                                                // attribute, strSpec keeps the text left from the
                                                // previous node.
                                                if (att != null)
                                                    strSpec = att.InnerText.Trim();
                                                if (strSpec.Length > 8)
                                                    strSpec = strSpec.Remove(8);
                                                if (strSpec == "true")
                                                    strSpec = "YES";
                                                else if (strSpec == "false")
                                                    strSpec = "NO";
                                            }

                                            if (strName.Contains("SVID_Mode_Enter_SOP"))
                                            {
                                            }
                                            else if (strName.Contains("SVID_Mode_Recog_Mask_SOP"))
                                            {
                                                // Mask and value are parsed as unsigned decimal;
                                                // non-decimal text gives 0.
                                                uint.TryParse(strSpec, out uiMode);
                                                SvModPDO.uiModeMask = uiMode;
                                            }
                                            else if (strName.Contains("SVID_Mode_Recog_Value_SOP"))
                                            {
                                                uint.TryParse(strSpec, out uiMode);
                                                SvModPDO.uiModeValue = uiMode;
                                            }
                                        }
                                        // Every mode entry is added, even one whose children set
                                        // neither the mask nor the value.
                                        SvidPDO.ModeList.Add(SvModPDO);
                                    }
                                }
                            }

                        }
                    }
                    // Appended even when the child had no fields.
                    SVIDList.Add(SvidPDO);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : ProcessSvidPDOs ()", e);
            }
        }

        private void ProcessSvidCablePDOs(XmlNodeList xmlList)
        {
            try
            {
                // Same structure as ProcessSvidPDOs, for cable SVID lists whose field names have
                // no _SOP suffix. The entries go into the same SVIDList.
                for (int j = 0; j < (xmlList.Count); j++)
                {
                    PD_VI_SVIDInfo SvidPDO = new PD_VI_SVIDInfo();
                    if (xmlList[j].HasChildNodes)
                    {
                        XmlNodeList RaplayTest = xmlList[j].ChildNodes;
                        for (int i = 0; i < (RaplayTest.Count); i++)
                        {
                            string strName = RaplayTest[i].Name;
                            int attcount = RaplayTest[i].Attributes.Count;
                            //Hexa values
                            string strDec = RaplayTest[i].InnerText.Trim();
                            int temp = 0;
                            if (strDec != "")
                            {
                                if (strDec.Length > 8)
                                    strDec = strDec.Remove(8);
                                strDec = "0x" + strDec;
                                temp = Convert.ToInt32(strDec, 16);
                            }

                            string strSpec = "";
                            if (attcount > 0)
                            {
                                XmlAttributeCollection attcol = RaplayTest[i].Attributes;
                                XmlNode att = attcol.GetNamedItem("value");
                                strSpec = att.InnerText.Trim();
                                if (strSpec == "true")
                                    strSpec = "YES";
                                else if (strSpec == "false")
                                    strSpec = "NO";
                            }
                            // Start of PDO
                            if (strName == "SVID")
                            {
                                // The SVID value node is matched exactly, because every other
                                // field name here starts with SVID and a substring test would
                                // catch them all.
                                SvidPDO.SVIDValue = temp;
                            }
                            else if (strName.Contains("SVID_Modes_Fixed"))
                            {
                                SvidPDO.IsModeFixed = SelectStatus.No;
                                if (strSpec == "YES")
                                    SvidPDO.IsModeFixed = SelectStatus.Yes;
                            }
                            else if (strName.Contains("SVID_Num_Modes_Min"))
                            {
                                // Decimal mode counts replace the hex result in temp, and a value
                                // that does not parse gives 0.
                                int.TryParse(strSpec, out temp);
                                SvidPDO.iModeMin = temp;
                            }
                            else if (strName.Contains("SVID_Num_Modes_Max"))
                            {
                                int.TryParse(strSpec, out temp);
                                SvidPDO.iModeMax = temp;
                            }
                            else if (strName.Contains("CableSVIDModeList"))
                            {
                                if (RaplayTest[i].HasChildNodes)
                                {
                                    XmlNodeList ModeTest = RaplayTest[i].ChildNodes;
                                    for (int x = 0; x < (ModeTest.Count); x++)
                                    {
                                        PD_VI_SVIDModeInfo SvModPDO = new PD_VI_SVIDModeInfo();
                                        XmlNodeList ModeAttr = ModeTest[x].ChildNodes;
                                        for (int m = 0; m < (ModeAttr.Count); m++)
                                        {
                                            strName = ModeAttr[m].Name;
                                            attcount = ModeAttr[m].Attributes.Count;
                                            //Hexa values
                                            strDec = ModeAttr[m].InnerText.Trim();
                                            if (strDec.Length > 8)
                                                strDec = strDec.Remove(8);
                                            uint uiMode = 0;

                                            if (attcount > 0)
                                            {
                                                XmlAttributeCollection attcol = ModeAttr[m].Attributes;
                                                XmlNode att = attcol.GetNamedItem("value");
                                                if (att != null)
                                                    strSpec = att.InnerText.Trim();
                                                if (strSpec.Length > 8)
                                                    strSpec = strSpec.Remove(8);
                                                if (strSpec == "true")
                                                    strSpec = "YES";
                                                else if (strSpec == "false")
                                                    strSpec = "NO";
                                            }

                                            // Enter nodes store nothing; the mode object is still
                                            // added after the loop.
                                            if (strName.Contains("SVID_Mode_Enter"))
                                            {
                                            }
                                            else if (strName.Contains("SVID_Mode_Recog_Mask"))
                                            {
                                                uint.TryParse(strSpec, out uiMode);
                                                SvModPDO.uiModeMask = uiMode;
                                            }
                                            else if (strName.Contains("SVID_Mode_Recog_Value"))
                                            {
                                                uint.TryParse(strSpec, out uiMode);
                                                SvModPDO.uiModeValue = uiMode;
                                            }
                                        }
                                        SvidPDO.ModeList.Add(SvModPDO);
                                    }
                                }
                            }

                        }
                    }
                    SVIDList.Add(SvidPDO);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD : ProcessSvidPDOs ()", e);
            }
        }

        private void UpdateProdCapFromFile(string strNode, string strVal, string strAttrValue)
        {
            try
            {
                // Builds one VIFElement from a name, a decode text and a spec text, then stores it
                // under an enum key. It first tries to parse the normalised name as a
                // PDVendorInfoFields member, then tries a chain of substring fallbacks, and
                // finally routes SVID names into SVIDList.
                VIFElement e = new VIFElement();
                // VIFName keeps the name exactly as given, and the SVID updaters match against it.
                e.VIFName = strNode;
                strNode = strNode.ToUpper();

                // Suffixes are removed so that SOP and port variants map to the same key; Replace
                // removes every occurrence, not only the suffix. Example: Num_SVIDs_Max_SOP
                // becomes NUM_SVIDS_MAX, and X_PORT_SOP first loses _SOP, then ends with _PORT and
                // becomes X.
                if (strNode.EndsWith("_SOP"))
                {
                    strNode = strNode.Replace("_SOP", "");
                }

                if (strNode.EndsWith("_PORT"))
                {
                    strNode = strNode.Replace("_PORT", "");
                }

                PDVendorInfoFields TempV = PDVendorInfoFields.NONE;
                // Enum.TryParse here is case-sensitive, which is why the name is uppercased first.
                // On failure it sets VIFEnum to the enum's default value.
                bool y = System.Enum.TryParse<PDVendorInfoFields>(strNode, out e.VIFEnum);
                e.VIFDecodeValueDesc = strVal; // some of the items like port_lable will not have the binary value and hence using it as string.
                e.VIFSpecValueDesc = strAttrValue; //Port lable: Front
                // The spec text becomes a number through GetSpecValue_HextoDec (YES gives 1, NO
                // gives 0, and text containing X is read as hex), and the decode text goes through
                // GetDecodeValue_RemovingBraces.
                e.VIFSpecValue = GetSpecValue_HextoDec(strAttrValue);
                e.VIFDecodeValue = GetDecodeValue_RemovingBraces(strVal);

                e.dataType = GetVIFtype(e.VIFEnum);

                // Names that parse are inserted or replace an existing entry, so a later entry
                // with the same key wins.
                if (y)
                {
                    AddVIFElement(e);
                } 
                else if (strNode.Contains("VENDOR_NAME"))
                {
                    // The fallback branches use Dictionary.Add, which throws on a key that is
                    // already present. The catch logs it and the first stored element stays.
                    e.VIFEnum = PDVendorInfoFields.VENDOR_NAME;
                    e.dataType = GetVIFtype(e.VIFEnum);
                    m_VIFElementList.Add(e.VIFEnum, e);
                }
                else if (strNode.Contains("MODEL_PART_NUMBER"))
                {
                    // The fallbacks are tried in this order, so a name containing several markers
                    // takes the first branch that matches.
                    e.dataType = GetVIFtype(PDVendorInfoFields.MODEL_PART_NUMBER);
                    m_VIFElementList.Add(PDVendorInfoFields.MODEL_PART_NUMBER, e);
                }
                else if (strNode.Contains("PRODUCT_REVISION"))
                {
                    e.dataType = GetVIFtype(PDVendorInfoFields.PRODUCT_REVISION);
                    m_VIFElementList.Add(PDVendorInfoFields.PRODUCT_REVISION, e);
                }
                else if (strNode.Contains("TID"))
                {
                    e.dataType = GetVIFtype(PDVendorInfoFields.TID);
                    m_VIFElementList.Add(PDVendorInfoFields.TID, e);
                }
                else if (strNode.Contains("PORT_LABEL"))
                {
                    e.dataType = GetVIFtype(PDVendorInfoFields.PORT_LABEL);
                    m_VIFElementList.Add(PDVendorInfoFields.PORT_LABEL, e);
                }
                else if (strNode == XCable_SOP_PP_controller)
                {
                    e.dataType = GetVIFtype(PDVendorInfoFields.CABLE_SOP_PP_CONTROLLER);
                    m_VIFElementList.Add(PDVendorInfoFields.CABLE_SOP_PP_CONTROLLER, e);
                }
                else if (strNode == "UUT_DEVICE_TYPE")
                {
                    // UUT_DEVICE_TYPE is stored under the PD_PORT_TYPE key.
                    e.dataType = GetVIFtype(PDVendorInfoFields.PD_PORT_TYPE);
                    m_VIFElementList.Add(PDVendorInfoFields.PD_PORT_TYPE, e);
                }
                else if (strNode.ToUpper().Contains("FR_SWAP_REQD_TYPE_C_CURRENT"))
                {
                    e.dataType = GetVIFtype(PDVendorInfoFields.FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE);
                    m_VIFElementList.Add(PDVendorInfoFields.FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE, e);
                }
                else if (strNode.Contains("SVID"))
                {
                    // SVID names are not stored in the dictionary. GetSVIDIndex extracts the SVID
                    // number, and the product type picks the updater; VIF_PRODUCT_TYPE must
                    // already be in this dictionary for a value of 1 to pick the cable updater.
                    int ind = GetSVIDIndex(strNode);

                    if (!(GetVIFValueFromElement(PDVendorInfoFields.VIF_PRODUCT_TYPE).VIFSpecValue == 1))
                    {
                        UpdateSVIDList(e.VIFName, e.VIFSpecValue, e.VIFSpecValueDesc, ind);
                    }
                    else
                    {
                        UpdateCable_SVIDList(e.VIFName, e.VIFSpecValue, e.VIFSpecValueDesc, ind);
                    }
                }
                else if (strNode.Contains("Host_Suspend_Supported"))
                {

                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VIFInfo : UpdateProdCapFromFile() : ", e);
            }
        }


        private void UpdateSVIDList(string VIFName, int VIFSpecValue, string VIFSpecValueDesc, int ind)
        {
            try
            {
                PD_VI_SVIDInfo svidinfo = new PD_VI_SVIDInfo();
                int uiMaxSVIDChunk = GetVIFValueFromElement(PDVendorInfoFields.NUM_SVIDS_MAX).VIFSpecValue; //w/o port is used since both port has same max value of SVID chunk
                bool bottomrows = false;

                // Expected names for SVID number ind. Example: ind 2 gives SVID2_SOP,
                // SVID2_MODES_FIXED_SOP, SVID2_NUM_MODES_MIN_SOP and SVID2_NUM_MODES_MAX_SOP.
                string strSVID = "SVID" + ind.ToString() + "_SOP";
                string strMode = "SVID" + ind.ToString() + "_MODES_FIXED_SOP";
                string strModeMin = "SVID" + ind.ToString() + "_NUM_MODES_MIN_SOP";
                string strModeMax = "SVID" + ind.ToString() + "_NUM_MODES_MAX_SOP";
                // A SVIDn_SOP name adds a new SVID entry. The longer SVIDn_ names do not contain
                // SVIDn_SOP, so they fall through to the else branch.
                if (VIFName.ToUpper().Contains(strSVID))
                {
                    PD_VI_SVIDInfo svidinf = new PD_VI_SVIDInfo();
                    svidinf.SVIDValue = VIFSpecValue;
                    SVIDList.Add(svidinf);
                }
                else
                {
                    if (VIFName.ToUpper().Contains(strMode))
                    {
                        // The fixed flag and mode counts are written at position ind - 1, which
                        // assumes SVIDs arrived in number order starting at 1. An index outside
                        // the list throws and is logged.
                        SVIDList[ind - 1].IsModeFixed = ModuleHelper.GetSelStatus(VIFSpecValueDesc);
                        bottomrows = true;
                    }
                    if (VIFName.ToUpper().Contains(strModeMin))
                    {
                        SVIDList[ind - 1].iModeMin = VIFSpecValue;
                        bottomrows = true;
                    }
                    if (VIFName.ToUpper().Contains(strModeMax))
                    {
                        SVIDList[ind - 1].iModeMax = VIFSpecValue;
                        bottomrows = true;
                    }
                    //No need of chunking as we support Max SVID as 6
                    if (!bottomrows)
                    {
                        {
                            // Mode names for modes 1 to 6 are tried, and each one attaches to the
                            // last SVID in the list rather than to position ind - 1. An Enter name
                            // adds an empty mode, a Mask name adds a mode holding the mask, and a
                            // Value name fills in the most recently added mode.
                            for (int j = 1; j <= 6; j++)
                            {
                                string strSVIDModeMask = "SVID" + ind.ToString() + "_MODE" + j.ToString() + "_RECOG_MASK_SOP";
                                string strSVIDModeVal = "SVID" + ind.ToString() + "_MODE" + j.ToString() + "_RECOG_VALUE_SOP";
                                string strSVIDModeEnter = "SVID" + ind.ToString() + "_MODE" + j.ToString() + "_ENTER_SOP";
                                int ind1 = 0;
                                ind1 = SVIDList.Count - 1;
                                if (VIFName.ToUpper().Contains(strSVIDModeEnter))
                                {
                                    PD_VI_SVIDModeInfo svidmodeinfo = new PD_VI_SVIDModeInfo();
                                    SVIDList[ind1].ModeList.Add(svidmodeinfo);
                                    break;
                                }
                                else if (VIFName.ToUpper().Contains(strSVIDModeMask))
                                {
                                    PD_VI_SVIDModeInfo svidmodeinfo = new PD_VI_SVIDModeInfo();
                                    // VIFSpecValue is already an int; it is turned back into
                                    // decimal text and reparsed as uint, so 255 stays 255 and a
                                    // negative value becomes 0.
                                    svidmodeinfo.uiModeMask = GetValueHexOrDecimal(VIFSpecValue.ToString().Trim());
                                    SVIDList[ind1].ModeList.Add(svidmodeinfo);
                                    break;
                                }
                                else if (VIFName.ToUpper().Contains(strSVIDModeVal))
                                {
                                    int ind2 = 0;
                                    ind2 = SVIDList[ind1].ModeList.Count - 1;
                                    // With no mode added yet, the value has nowhere to go and is
                                    // ignored.
                                    if (ind2 >= 0)
                                    {
                                        SVIDList[ind1].ModeList[ind2].uiModeValue = GetValueHexOrDecimal(VIFSpecValue.ToString().Trim());
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VIFInfo : UpdateSVIDList() : ", e);

            }
        }

        private void UpdateCable_SVIDList(string VIFName, int VIFSpecValue, string VIFSpecValueDesc, int ind)
        {
            try
            {
                PD_VI_SVIDInfo svidinfo = new PD_VI_SVIDInfo();
                int uiMaxSVIDChunk = GetVIFValueFromElement(PDVendorInfoFields.NUM_SVIDS_MAX).VIFSpecValue;
                bool bottomrows = false;

                // Cable names have no _SOP suffix. Example: ind 3 gives SVID3, SVID3_MODES_FIXED,
                // SVID3_NUM_MODES_MIN and SVID3_NUM_MODES_MAX.
                string strSVID = "SVID" + ind.ToString();
                string strMode = "SVID" + ind.ToString() + "_MODES_FIXED";
                string strModeMin = "SVID" + ind.ToString() + "_NUM_MODES_MIN";
                string strModeMax = "SVID" + ind.ToString() + "_NUM_MODES_MAX";
                // Equals is used instead of Contains because every other cable name for this SVID
                // starts with SVIDn and would otherwise be taken for a new SVID.
                if (VIFName.ToUpper().Equals(strSVID))
                {
                    PD_VI_SVIDInfo svidinf = new PD_VI_SVIDInfo();
                    svidinf.SVIDValue = VIFSpecValue;
                    SVIDList.Add(svidinf);
                }
                else
                {
                    if (VIFName.ToUpper().Contains(strMode))
                    {
                        SVIDList[ind - 1].IsModeFixed = ModuleHelper.GetSelStatus(VIFSpecValueDesc);
                        bottomrows = true;
                    }
                    if (VIFName.ToUpper().Contains(strModeMin))
                    {
                        SVIDList[ind - 1].iModeMin = VIFSpecValue;
                        bottomrows = true;
                    }
                    if (VIFName.ToUpper().Contains(strModeMax))
                    {
                        SVIDList[ind - 1].iModeMax = VIFSpecValue;
                        bottomrows = true;
                    }
                    //No need of chunking as we support Max SVID as 6
                    if (!bottomrows)
                    {
                        for (int j = 1; j <= 6; j++)
                        {
                            string strSVIDModeMask = "SVID" + ind.ToString() + "_MODE" + j.ToString() + "_RECOG_MASK";
                            string strSVIDModeVal = "SVID" + ind.ToString() + "_MODE" + j.ToString() + "_RECOG_VALUE";
                            string strSVIDModeEnter = "SVID" + ind.ToString() + "_MODE" + j.ToString() + "_ENTER";
                            int ind1 = 0;
                            // Modes attach to the last SVID added, as in UpdateSVIDList.
                            ind1 = SVIDList.Count - 1;
                            if (VIFName.ToUpper().Contains(strSVIDModeEnter))
                            {
                                PD_VI_SVIDModeInfo svidmodeinfo = new PD_VI_SVIDModeInfo();
                                SVIDList[ind1].ModeList.Add(svidmodeinfo);
                                break;
                            }
                            else if (VIFName.ToUpper().Contains(strSVIDModeMask))
                            {
                                PD_VI_SVIDModeInfo svidmodeinfo = new PD_VI_SVIDModeInfo();
                                svidmodeinfo.uiModeMask = GetValueHexOrDecimal(VIFSpecValue.ToString().Trim());
                                SVIDList[ind1].ModeList.Add(svidmodeinfo);
                                break;
                            }
                            else if (VIFName.ToUpper().Contains(strSVIDModeVal))
                            {
                                int ind2 = 0;

                                ind2 = SVIDList[ind1].ModeList.Count - 1;
                                if (ind2 >= 0)
                                {
                                    SVIDList[ind1].ModeList[ind2].uiModeValue = GetValueHexOrDecimal(VIFSpecValue.ToString().Trim());
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VIFInfo : UpdateSVIDList() : ", e);

            }
        }

        private int GetSVIDIndex(string SVID)
        {
            //SVID_# or SVID#
            string strTemp = "";
            try
            {
                // Returns the first n from 1 to 11 for which SVIDn occurs in the name; for
                // example, SVID3_MODE1_ENTER_SOP gives 3. A name without such a token, including
                // SVID followed directly by an underscore, gives 0.
                for (int i = 1; i < 12; i++)
                {
                    strTemp = "SVID";
                    strTemp += i.ToString();
                    if (SVID.Contains(strTemp))
                        return i;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VIFInfo : GetSVIDIndex() : ", e);

            }

            return 0; // Not found SVID IX String
        }



        public int GetSpecValue_HextoDec(string str)
        {
            // -1 is returned only when an exception is thrown, for example on null input; on the
            // decimal path a failed TryParse leaves 0.
            int strValue = -1;
            try
            {
                // Double and single quotes are stripped first, so "'12'" parses as 12.
                string[] s = new string[] { "\"", "'" };
                for (int i = 0; i < s.Length; i++)
                {
                    if (str.Contains(s[i]))
                        str = str.Replace(s[i], "");
                }
                // Any X, in either case and at any position, sends the text to
                // ModuleHelper.GetValueFromHex.
                if (str.ToUpper().Contains("X"))
                {
                    strValue = ModuleHelper.GetValueFromHex(str);
                }
                else
                {
                    int.TryParse(str, out strValue);
                }
                // YES and NO are checked last and override the parse result: YES gives 1 where the
                // decimal parse had given 0, and NO gives 0.
                if (str.ToUpper() == "YES")
                    strValue = 1;
                else if (str.ToUpper() == "NO")
                    strValue = 0;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VIFInfo : GetSpecValue_HextoDec() : ", e);

            }

            return strValue;
        }

        public int GetDecodeValue_RemovingBraces(string str)
        {
            // -1 is returned only when an exception is thrown, for example on null input; text
            // that does not parse gives 0.
            int strvalue = -1;
            string[] vv = new string[0];
            try
            {
                string tempstr = null;
                // With a '(', the first space-separated token is cut at the '(' and parsed.
                // Example: "3 (PPS)" gives 3, and "5(Fixed)" gives 5. Without a '(' the whole
                // string is parsed, so "3 PPS" gives 0.
                if (str.Contains("("))
                {
                    vv = str.Trim().Split(' ');
                    tempstr = vv[0].Split('(')[0].Trim();
                    int.TryParse(tempstr, out strvalue);
                }
                else
                {
                    int.TryParse(str, out strvalue);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VIFInfo : GetDecodeValue_RemovingBraces() : ", e);

            }
            return strvalue;
        }


        /// <summary>
        /// From Enum get Description to find a value
        /// </summary>
        /// <param name="vifenum">vif enumerated value</param>
        /// <returns></returns>
        public VIFDataValueType GetVIFtype(PDVendorInfoFields vifenum)
        {
            // The enum description of vifenum is parsed as a VIFDataValueType member name. If it
            // does not match, Enum.TryParse sets vif to the type's default value, so the Yes_No
            // starting value is replaced even then.
            VIFDataValueType vif = VIFDataValueType.Yes_No;
            System.Enum.TryParse<VIFDataValueType>(EnumHelper.GetEnumDescription(vifenum), out vif);
            return vif;
        }

        public void UpdatePowerCapFields()
        {


        }

        /// <summary>
        /// Returns the VIF Element for corresponding VIF Enumerated value
        /// </summary>
        /// <param name="vifenum">the VIF enumerated value</param>
        /// <returns></returns>
        public VIFElement GetVIFValueFromElement(PDVendorInfoFields vifenum)
        {
            // Returns the stored element when the key is present; otherwise it returns a new
            // element that is not added to the dictionary, so writes to it are lost. Either way,
            // callers can dereference the result without a null check.
            VIFElement element = new VIFElement();
            try
            {
                if (m_VIFElementList.ContainsKey(vifenum))
                {
                    return element = m_VIFElementList[vifenum];
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VIFInfo : GetVIFValueFromElement() : ", e);

            }
            return element;
        }

        public VIFElement GetVIFValToWriteVIFFile(PDVendorInfoFields vifenum, VIFInfo vifobj)
        {
            // Same lookup as GetVIFValueFromElement, but in the dictionary of the VIFInfo passed
            // in rather than this instance.
            VIFElement element = new VIFElement();
            try
            {
                if (vifobj.VIFElementList.ContainsKey(vifenum))
                {
                    return element = vifobj.VIFElementList[vifenum];
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VIFInfo : GetVIFValToWriteVIFFile() : ", e);

            }
            return element;
        }

        public SelectStatus GetVIFselectStatus(PDVendorInfoFields vifenum)
        {
            // Reads the stored spec text: YES or NO in any case map to Yes or No. Any other text,
            // a missing key, or a null text (caught) gives None.
            SelectStatus sel_stat = SelectStatus.None;
            try
            {
                if (m_VIFElementList.ContainsKey(vifenum))
                {
                    if (m_VIFElementList[vifenum].VIFSpecValueDesc.ToUpper() == "YES")
                    {
                        return sel_stat = SelectStatus.Yes;
                    }
                    else if (m_VIFElementList[vifenum].VIFSpecValueDesc.ToUpper() == "NO")
                    {
                        return sel_stat = SelectStatus.No;
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VIFInfo : GetVIFselectStat() : ", e);

            }
            return sel_stat;
        }

        public void AddVIFElement_SelectStatus(PDVendorInfoFields vifEnum, string strSelectStatus)
        {
            try
            {
                // A new element is built but only added when the key is absent; for an existing
                // key, only its spec text changes and its other fields stay.
                VIFElement element = new VIFElement(vifEnum);
                element.VIFSpecValueDesc = strSelectStatus;
                if (!m_VIFElementList.ContainsKey(vifEnum))
                {
                    m_VIFElementList.Add(vifEnum, element);
                }
                else
                {
                    m_VIFElementList[vifEnum].VIFSpecValueDesc = strSelectStatus;
                }
                // The numeric spec value follows the text: 1 for yes in any case, 0 for anything
                // else.
                m_VIFElementList[vifEnum].VIFSpecValue = 0;
                if (strSelectStatus.ToUpper() == "YES")
                    m_VIFElementList[vifEnum].VIFSpecValue = 1;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VIFInfo : AddVIFElement_SelectStatus() : ", e);

            }
        }

        public void AddVIFElement(VIFElement obj)
        {
            try
            {
                // Insert or replace: an existing entry for the same key is overwritten by obj
                // itself.
                if (!m_VIFElementList.ContainsKey(obj.VIFEnum))
                {
                    m_VIFElementList.Add(obj.VIFEnum, obj);
                }
                else
                {
                    m_VIFElementList[obj.VIFEnum] = obj;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VIFInfo : AddVIFElement_SelectStatus() : ", e);

            }
        }

        public void AddVIFElement_DecimalValue(PDVendorInfoFields vifEnum, int uiSpecvalue, string strDecvalue)
        {
            try
            {
                // Inserts a new element, or updates only VIFSpecValue and VIFDecodeValueDesc on an
                // existing one, leaving its other fields as they were.
                VIFElement element = new VIFElement(vifEnum);
                element.VIFSpecValue = uiSpecvalue;
                element.VIFDecodeValueDesc = strDecvalue;
                if (!m_VIFElementList.ContainsKey(vifEnum))
                {
                    m_VIFElementList.Add(vifEnum, element);
                }
                else
                {
                    m_VIFElementList[vifEnum].VIFSpecValue = uiSpecvalue;
                    m_VIFElementList[vifEnum].VIFDecodeValueDesc = strDecvalue;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VIFInfo : AddVIFElement_DecimalValue() : ", e);

            }


        }
    }
}
