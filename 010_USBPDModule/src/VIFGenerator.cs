/*
 * Writes a text vendor info file for one port from a populated VIFInfo. GenerateVIFFile refuses an
 * empty element list and builds the file name from the truncated port type, the truncated vendor
 * name and the port string. It creates the output folder if needed, then writes a header, section
 * banners and the SVID lines from WriteSvidIntoFile into a StreamWriter that it closes itself. The
 * other writers each format one element, or one source or sink PDO, as labelled lines on a
 * TextWriter that the caller supplies. VIFElement carries one field's decoded and spec values,
 * with -1 and empty strings meaning unset, and every writer catches its own exceptions and reports
 * them to the host debug logger.
 */
using AppFrameWork;
using System;
using System.IO;
using System.Linq;
using System.Runtime.ConstrainedExecution;


namespace USB_PDModule
{
    /// <summary>
    /// Holds no state, so each method works only on the arguments it receives and one instance can
    /// serve any number of ports.
    /// </summary>
    public class VIFGenerator
    {
        public VIFGenerator()
        {

        }
        /// <summary>
        /// Returns false when VIFInfo has no elements, without touching the disk. Otherwise the
        /// port type comes from the decoded description of its element and the vendor name from the
        /// spec description of its element, so both elements must be present for the lookups to
        /// succeed. strPort is appended as given, which keeps the files for different ports apart.
        /// </summary>
        public bool GenerateVIFFile(VIFInfo vifInfoGetCaps, string strPort)
        {
            bool Flag = false;
            try
            {
                // An empty list means there are no capabilities to write, so no file is created
                // and the caller gets false.
                if (vifInfoGetCaps.VIFElementList.Count == 0)
                {
                    Flag = false;
                    return Flag;
                }
                else
                {
                    string strFilePath = "C:\\BRIVATRA\\BRIVATRA_VIF_Files";
                    string strPortType = vifInfoGetCaps.GetVIFValueFromElement(PDVendorInfoFields.PD_PORT_TYPE).VIFDecodeValueDesc;
                    string strVendorName = vifInfoGetCaps.GetVIFValueFromElement(PDVendorInfoFields.VENDOR_NAME).VIFSpecValueDesc;
                    string strProductName = "";
                    string strFileName = "";
                    Flag = true;
                    // Each part is capped at ten characters by Remove(10), which keeps indices 0
                    // to 9. For example, port type "Dual Role Power" becomes "Dual Role " and
                    // vendor name "ExampleVendorInc" becomes "ExampleVen". For port "1" that gives
                    // "Dual Role _ExampleVen_1" before special characters are stripped.
                    if (strPortType.Length > 10)
                    {
                        strPortType = strPortType.Remove(10);
                    }
                    if (strVendorName.Length > 10)
                    {
                        strVendorName = strVendorName.Remove(10);
                    }
                    strProductName = strPortType + "_" + strVendorName + "_" + strPort;
                    // The combined name goes through ModuleHelper.RemoveSpecialCharacters before
                    // it is used as a file name, and ".txt" is added when the writer is opened.
                    strFileName = ModuleHelper.RemoveSpecialCharacters(strProductName);
                    // The folder is created on first use so that opening the StreamWriter below
                    // does not fail on a missing directory.
                    if (!(Directory.Exists(strFilePath)))
                    {
                        Directory.CreateDirectory(strFilePath);
                    }
                    // A StreamWriter built from a path alone replaces any existing file of that
                    // name, so generating again for the same port type, vendor and port overwrites
                    // the earlier file.
                    TextWriter writeVIF = new StreamWriter(strFilePath + "\\" + strFileName + ".txt");
                    writeVIF.WriteLine(";");
                    // Lines starting with a semicolon form the comment header, and the second one
                    // carries the host application's name.
                    writeVIF.WriteLine("; " + AppFrameWork.FWAppObj.FWHost.StrApplicationName + " Vendor Info File");
                    writeVIF.WriteLine(";");
                    writeVIF.WriteLine("");

                    writeVIF.WriteLine(";;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;");
                    writeVIF.WriteLine(";   Device Info tab");
                    writeVIF.WriteLine(";;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;");
                    // SVID entries go under the device info banner in list order, and no other
                    // section here receives data lines.
                    WriteSvidIntoFile(vifInfoGetCaps, writeVIF);
                    writeVIF.WriteLine("");
                    writeVIF.WriteLine(";;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;");
                    writeVIF.WriteLine(";       Source tab");
                    writeVIF.WriteLine(";;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;");

                    writeVIF.WriteLine(";;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;");
                    writeVIF.WriteLine(";       Sink tab");
                    writeVIF.WriteLine(";;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;");

                    // The status message shows the output folder to the user while the file is
                    // still open and being written.
                    AppFrameWork.FWAppObj.FWHost.StatusLogger = "VIF File Generated (C:\\BRIVATRA\\BRIVATRA_VIF_Files)";
                    writeVIF.WriteLine(";;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;");
                    writeVIF.WriteLine(";       USB Type-C tab");
                    writeVIF.WriteLine(";;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;;");

                    // Flush pushes the buffered text out before Close releases the file handle,
                    // and the writer is not used again afterwards.
                    writeVIF.Flush();
                    writeVIF.Close();
                    writeVIF = null;
                }
            }
            catch (Exception ex)
            {
                // An exception from a lookup, from creating the folder or file, or from writing
                // ends up here and is logged under this method's tag, after which the current Flag
                // value is returned.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR_CODE, "VIFGenerator-->GenerateVIFFile()", ex);
            }
            return Flag;
        }
        /// <summary>
        /// Formats one element as its key's declared name followed by whichever descriptions are
        /// non-empty. With spec description "5" and decoded description "Yes" the line is "Name : 5
        /// ; Yes". With only the decoded description it is "Name : Yes", and with neither it is
        /// just "Name".
        /// </summary>
        private void WriteVIFDetails(TextWriter writeVIF, System.Collections.Generic.KeyValuePair<PDVendorInfoFields, VIFElement> objVIFInfo)
        {
            try
            {
                string vifLine = null;
                bool isSpecValPres = false;
                vifLine = objVIFInfo.Key.DeclaredName();
                if (objVIFInfo.Value.VIFSpecValueDesc != "")
                {
                    isSpecValPres = true;
                    vifLine = vifLine + " : " + objVIFInfo.Value.VIFSpecValueDesc;
                }
                if (objVIFInfo.Value.VIFDecodeValueDesc != "")
                {
                    // A semicolon separates the decoded text only when a spec value already
                    // follows the colon; otherwise the decoded text takes the colon position
                    // itself.
                    if (isSpecValPres)
                    {
                        vifLine = vifLine + " ; " + objVIFInfo.Value.VIFDecodeValueDesc;
                    }
                    else if (!isSpecValPres)
                    {
                        vifLine = vifLine + " : " + objVIFInfo.Value.VIFDecodeValueDesc;
                    }
                }
                writeVIF.WriteLine(vifLine);
            }
            catch (Exception ex)
            {
                // A failure is logged and the line is skipped, so the caller carries on writing
                // the rest of the file.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR_CODE, "VIFGenerator-->WriteVIFDetails()", ex);
            }
        }
        /// <summary>
        /// Writes nothing when SVIDList is empty. For the SVID at list position i, every label uses
        /// the 1-based number i + 1, so the first entry writes "SVID1_SOP: " plus its value. It
        /// then writes that SVID's fixed-modes flag, its minimum and maximum mode counts, and one
        /// mode-enter line for each entry in its ModeList.
        /// </summary>
        private void WriteSvidIntoFile(VIFInfo objvifinfo, TextWriter writeVIF)
        {
            try
            {
                string baseString = "SVID";
                if (objvifinfo.SVIDList.Count != 0)
                {
                    for (int i = 0; i < objvifinfo.SVIDList.Count(); i++)
                    {
                        var sopStatement = baseString + (i + 1).ToString() + "_SOP: " + objvifinfo.SVIDList[i].SVIDValue.ToString();
                        writeVIF.WriteLine(sopStatement);
                        var sop_isModeFixed_statement = baseString + (i + 1).ToString() + "_modes_fixed_SOP: " + objvifinfo.SVIDList[i].IsModeFixed.DeclaredName();
                        writeVIF.WriteLine(sop_isModeFixed_statement);
                        var sop_modeMin_statement = baseString + (i + 1).ToString() + "_num_modes_min_SOP" + objvifinfo.SVIDList[i].iModeMin.ToString();
                        writeVIF.WriteLine(sop_modeMin_statement);
                        var sop_modeMax_statement = baseString + (i + 1).ToString() + "_num_modes_max_SOP" + objvifinfo.SVIDList[i].iModeMax.ToString();
                        writeVIF.WriteLine(sop_modeMax_statement);
                        // Every mode of the same SVID repeats the same label, so the modes can be
                        // told apart only by their order in the file.
                        for (int j = 0; j < objvifinfo.SVIDList[i].ModeList.Count(); j++)
                        {
                            var sop_isModeEnterEnabled_statement = baseString + (i + 1).ToString() + "_mode-enter_SOP" + objvifinfo.SVIDList[i].ModeList[j].IsEnterEnabled.DeclaredName();
                            writeVIF.WriteLine(sop_isModeEnterEnabled_statement);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the SVID lines where it happened; the lines already written
                // stay in the file and GenerateVIFFile continues with the next banner.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR_CODE, "VIFGenerator-->WriteSvidIntoFile()", ex);
            }
        }

        /// <summary>
        /// Writing source list PDO details into txt file
        /// </summary>
        /// <param name="srcp">List of source PDO</param>
        /// <param name="objvifinfo">Object for VIF info</param>
        /// <param name="ind">index value</param>
        /// <param name="writeVIF">Instance of TextWriter</param>
        public void WriteSourcePDODetails_Fixed(SOURCE_PDO srcp, VIFInfo objvifinfo, int ind, TextWriter writeVIF)
        {
            try
            {
                // Each line is the label taken from VIFInfo, then ind exactly as passed, then ":
                // ", the decoded string, four spaces, a semicolon and the spec string. With ind 0,
                // a voltage line reads label + "0: " + decoded + "    ;" + spec. No offset is
                // added here, so the caller chooses the numbering.
                string supplyTypeLine = objvifinfo.XSupply_Type + (ind).ToString()  + ": " + srcp.Supply_Type.DeclaredName();
                writeVIF.WriteLine(supplyTypeLine);
                string peakCurrentLine = objvifinfo.XP_PeakCurrent + (ind).ToString() + ": " + srcp.PeakCurrent.m_DecStrValue.ToString()  + "    ;" + srcp.PeakCurrent.m_SpecStrValue.ToString();
                writeVIF.WriteLine(peakCurrentLine);
                string voltageLine = objvifinfo.XP_Voltage + (ind).ToString() + ": " + srcp.Voltage.m_DecStrValue.ToString() + "    ;" + srcp.Voltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(voltageLine);
                string maxCurrentLine = objvifinfo.XP_MaxCurrent + (ind).ToString()  + ": " + srcp.MaxCurrent.m_DecStrValue.ToString() + "    ;" + srcp.MaxCurrent.m_SpecStrValue.ToString();
                writeVIF.WriteLine(maxCurrentLine);

                // WriteLine(Environment.NewLine) emits two line breaks, which leaves two empty
                // lines after the block to separate it from the next PDO.
                writeVIF.WriteLine(System.Environment.NewLine);
            }
            catch (Exception ex)
            {
                // A failure part-way through leaves the lines written so far in place without the
                // closing blank lines, and nothing is thrown to the caller.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR_CODE, "VIFGenerator-->WriteSourcePDODetails_Fixed()", ex);
            }
        }

        /// <summary>
        /// Writing source list PDO details into txt file
        /// </summary>
        /// <param name="srcp">List of type Source PDO</param>
        /// <param name="objvifinfo">Object for VIF info</param>
        /// <param name="ind">index value</param>
        /// <param name="writeVIF">Instance of TextWriter</param>
        public void WriteSourcePDODetails_Variable(SOURCE_PDO srcp, VIFInfo objvifinfo, int ind, TextWriter writeVIF)
        {
            try
            {
                // Uses the same line layout as the fixed writer, but a variable block carries a
                // maximum current and a voltage range instead of a single voltage and a peak
                // current.
                string supplyTypeLine = objvifinfo.XSupply_Type + (ind).ToString()  + ": " + srcp.Supply_Type.DeclaredName();
                writeVIF.WriteLine(supplyTypeLine);
                string maxCurrentLine = objvifinfo.XP_MaxCurrent + (ind).ToString()  + ": " + srcp.MaxCurrent.m_DecStrValue.ToString() + "    ;" + srcp.MaxCurrent.m_SpecStrValue.ToString();
                writeVIF.WriteLine(maxCurrentLine);
                string minVoltageLine = objvifinfo.XP_MinVoltage + (ind).ToString() + ": " + srcp.MinVoltage.m_DecStrValue.ToString() + "    ;" + srcp.MinVoltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(minVoltageLine);
                string maxVoltageLine = objvifinfo.XP_MaxVoltage + (ind).ToString()  + ": " + srcp.MaxVoltage.m_DecStrValue.ToString() + "    ;" + srcp.MaxVoltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(maxVoltageLine);
                writeVIF.WriteLine(System.Environment.NewLine);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR_CODE, "VIFGenerator-->WriteSourcePDODetails_Variable()", ex);
            }
        }

        /// <summary>
        /// Writing source list PDO details into txt file
        /// </summary>
        /// <param name="srcp">List of type Source PDO</param>
        /// <param name="objvifinfo">Object for VIF info</param>
        /// <param name="ind">index value</param>
        /// <param name="writeVIF">Instance of TextWriter</param>
        public void WriteSourcePDODetails_Battery(SOURCE_PDO srcp, VIFInfo objvifinfo, int ind, TextWriter writeVIF)
        {
            try
            {
                // A battery block gives the voltage range and maximum power and has no current
                // line.
                string supplyTypeLine = objvifinfo.XSupply_Type + (ind).ToString()  + ": " + srcp.Supply_Type.DeclaredName();
                writeVIF.WriteLine(supplyTypeLine);
                string minVoltageLine = objvifinfo.XP_MinVoltage + (ind).ToString() + ": " + srcp.MinVoltage.m_DecStrValue.ToString() + "    ;" + srcp.MinVoltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(minVoltageLine);
                string maxVoltageLine = objvifinfo.XP_MaxVoltage + (ind).ToString()  + ": " + srcp.MaxVoltage.m_DecStrValue.ToString() + "    ;" + srcp.MaxVoltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(maxVoltageLine);
                string maxPowerLine = objvifinfo.XP_MaxPower + (ind).ToString() + ": " + srcp.MaxPower.m_DecStrValue.ToString() + "    ;" + srcp.MaxPower.m_SpecStrValue.ToString();
                writeVIF.WriteLine(maxPowerLine);
                writeVIF.WriteLine(System.Environment.NewLine);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR_CODE, "VIFGenerator-->WriteSourcePDODetails_Battery()", ex);
            }
        }

        /// <summary>
        /// Writing source list PDO details into txt file
        /// </summary>
        /// <param name="srcp">List of type Source PDO</param>
        /// <param name="objvifinfo">Object for VIF info</param>
        /// <param name="ind">index value</param>
        /// <param name="writeVIF">Instance of TextWriter</param>
        public void WriteSourcePDODetails_PPS(SOURCE_PDO srcp, VIFInfo objvifinfo, int ind, TextWriter writeVIF)
        {
            try
            {
                // The supply type is written as the literal "PPS" rather than taken from
                // Supply_Type, so this block is labelled PPS whatever that field holds.
                string supplyTypeLine = objvifinfo.XSupply_Type + (ind).ToString()  + ": " + "PPS";
                writeVIF.WriteLine(supplyTypeLine);
                // Only the maximum current and minimum voltage follow for a source PPS entry.
                string maxCurrentLine = objvifinfo.XP_MaxCurrent + (ind).ToString()  + ": " + srcp.MaxCurrent.m_DecStrValue.ToString() + "    ;" + srcp.MaxCurrent.m_SpecStrValue.ToString();
                writeVIF.WriteLine(maxCurrentLine);
                string minVoltageLine = objvifinfo.XP_MinVoltage + (ind).ToString() + ": " + srcp.MinVoltage.m_DecStrValue.ToString() + "    ;" + srcp.MinVoltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(minVoltageLine);
                writeVIF.WriteLine(System.Environment.NewLine);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR_CODE, "VIFGenerator-->WriteSourcePDODetails_PPS()", ex);
            }
        }


        /// <summary>
        /// Writing sink list PDO details into txt file
        /// </summary>
        /// <param name="snkcp">List of type Sink PDO</param>
        /// <param name="objvifinfo">Object for VIF Info</param>
        /// <param name="ind">index value</param>
        /// <param name="writeVIF">Instance of TextWriter</param>
        public void WriteSinkPDODetails_Fixed(SINK_PDO snkcp, VIFInfo objvifinfo, int ind, TextWriter writeVIF)
        {
            try
            {
                // Sink blocks use the same label, index and decoded-then-spec layout as the source
                // writers, with operating current in place of maximum current.
                string supplyTypeLine = objvifinfo.XSupply_Type + (ind).ToString()  + ": " + snkcp.Supply_Type.DeclaredName();
                writeVIF.WriteLine(supplyTypeLine);
                string voltageLine = objvifinfo.XP_Voltage + (ind).ToString()  + ": " + snkcp.Voltage.m_DecStrValue.ToString() + "    ;" + snkcp.Voltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(voltageLine);
                string opCurrentLine = objvifinfo.XP_OpCurrent + (ind).ToString() + ": " + snkcp.OpCurrent.m_DecStrValue.ToString() + "    ;" + snkcp.OpCurrent.m_SpecStrValue.ToString();
                writeVIF.WriteLine(opCurrentLine);
                writeVIF.WriteLine(System.Environment.NewLine);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR_CODE, "VIFGenerator-->WriteSinkPDODetails_Fixed()", ex);
            }
        }

        /// <summary>
        /// Writing sink list PDO details into txt file
        /// </summary>
        /// <param name="snkcp">List of type Sink PDO</param>
        /// <param name="objvifinfo">Object for VIF Info</param>
        /// <param name="ind">index value</param>
        /// <param name="writeVIF">Instance of TextWriter</param>
        public void WriteSinkPDODetails_Variable(SINK_PDO snkcp, VIFInfo objvifinfo, int ind, TextWriter writeVIF)
        {
            try
            {
                // A variable sink block pairs the operating current with the minimum and maximum
                // voltage.
                string supplyTypeLine = objvifinfo.XSupply_Type + (ind).ToString()  + ": " + snkcp.Supply_Type.DeclaredName();
                writeVIF.WriteLine(supplyTypeLine);
                string opCurrentLine = objvifinfo.XP_OpCurrent + (ind).ToString()  + ": " + snkcp.OpCurrent.m_DecStrValue.ToString() + "    ;" + snkcp.OpCurrent.m_SpecStrValue.ToString();
                writeVIF.WriteLine(opCurrentLine);
                string minVoltageLine = objvifinfo.XP_MinVoltage + (ind).ToString()  + ": " + snkcp.MinVoltage.m_DecStrValue.ToString() + "    ;" + snkcp.MinVoltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(minVoltageLine);
                string maxVoltageLine = objvifinfo.XP_MaxVoltage + (ind).ToString()  + ": " + snkcp.MaxVoltage.m_DecStrValue.ToString() + "    ;" + snkcp.MaxVoltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(maxVoltageLine);
                writeVIF.WriteLine(System.Environment.NewLine);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR_CODE, "VIFGenerator-->WriteSinkPDODetails_Variable()", ex);
            }
        }

        /// <summary>
        /// Writing sink list PDO details into txt file
        /// </summary>
        /// <param name="snkcp">List of type Sink PDO</param>
        /// <param name="objvifinfo">Object for VIF Info</param>
        /// <param name="ind">index value</param>
        /// <param name="writeVIF">Instance of TextWriter</param>
        public void WriteSinkPDODetails_Battery(SINK_PDO snkcp, VIFInfo objvifinfo, int ind, TextWriter writeVIF)
        {
            try
            {
                // A battery sink block gives the voltage range followed by operating power instead
                // of a current.
                string supplyTypeLine = objvifinfo.XSupply_Type + (ind).ToString()  + ": " + snkcp.Supply_Type.DeclaredName();
                writeVIF.WriteLine(supplyTypeLine);
                string minVoltageLine = objvifinfo.XP_MinVoltage + (ind).ToString()  + ": " + snkcp.MinVoltage.m_DecStrValue.ToString() + "    ;" + snkcp.MinVoltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(minVoltageLine);
                string maxVoltageLine = objvifinfo.XP_MaxVoltage + (ind).ToString()  + ": " + snkcp.MaxVoltage.m_DecStrValue.ToString() + "    ;" + snkcp.MaxVoltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(maxVoltageLine);
                string opPowerLine = objvifinfo.XP_OpPower + (ind).ToString() + ": " + snkcp.OpPower.m_DecStrValue.ToString() + "    ;" + snkcp.OpPower.m_SpecStrValue.ToString();
                writeVIF.WriteLine(opPowerLine);
                writeVIF.WriteLine(System.Environment.NewLine);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR_CODE, "VIFGenerator-->WriteSinkPDODetails_Battery()", ex);
            }
        }

        /// <summary>
        /// Writing sink list PDO details into txt file
        /// </summary>
        /// <param name="snkcp">List of type Sink PDO</param>
        /// <param name="objvifinfo">Object for VIF Info</param>
        /// <param name="ind">index value</param>
        /// <param name="writeVIF">Instance of TextWriter</param>
        public void WriteSinkPDODetails_PPS(SINK_PDO snkcp, VIFInfo objvifinfo, int ind, TextWriter writeVIF)
        {
            try
            {
                // As on the source side, the type is the literal "PPS". This block also writes a
                // maximum voltage line, which the source PPS writer does not.
                string supplyTypeLine = objvifinfo.XSupply_Type + (ind).ToString()  + ": " + "PPS";
                writeVIF.WriteLine(supplyTypeLine);
                string opCurrentLine = objvifinfo.XP_OpCurrent + (ind).ToString() + ": " + snkcp.OpCurrent.m_DecStrValue.ToString() + "    ;" + snkcp.OpCurrent.m_SpecStrValue.ToString();
                writeVIF.WriteLine(opCurrentLine);
                string minVoltageLine = objvifinfo.XP_MinVoltage + (ind).ToString()  + ": " + snkcp.MinVoltage.m_DecStrValue.ToString() + "    ;" + snkcp.MinVoltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(minVoltageLine);
                string maxVoltageLine = objvifinfo.XP_MaxVoltage + (ind).ToString()  + ": " + snkcp.MaxVoltage.m_DecStrValue.ToString() + "    ;" + snkcp.MaxVoltage.m_SpecStrValue.ToString();
                writeVIF.WriteLine(maxVoltageLine);
                writeVIF.WriteLine(System.Environment.NewLine);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR_CODE, "VIFGenerator-->WriteSinkPDODetails_PPS()", ex);
            }
        }
    }

    /// <summary>
    /// Holds one vendor info field: which field it is, its decoded and spec values as both numbers
    /// and text, and its data type. WriteVIFDetails treats an empty description as absent, and
    /// GenerateVIFFile reads the decoded text of the port type element and the spec text of the
    /// vendor name element.
    /// </summary>
    public class VIFElement
    {
        public PDVendorInfoFields VIFEnum = 0;
        public string VIFName = "";
        public string VIFDecodeValueDesc = "";
        public string VIFSpecValueDesc = "";
        /// <summary>
        /// -1 marks a numeric value that has not been filled in, for both the decoded and the spec
        /// value.
        /// </summary>
        public Int32 VIFDecodeValue = -1;
        public Int32 VIFSpecValue = -1;
        /// <summary>
        /// Starts false for every new element and is left for other code to set.
        /// </summary>
        public bool IsVDMCableFound = false;
        /// <summary>
        /// New elements default to Yes_No until the caller assigns another data type.
        /// </summary>
        public VIFDataValueType dataType = VIFDataValueType.Yes_No;
        public VIFElement()
        {

        }

        /// <summary>
        /// Sets the field identity and resets the decoded value and both descriptions. VIFSpecValue
        /// keeps its -1 initializer and VIFName stays empty.
        /// </summary>
        public VIFElement(PDVendorInfoFields elType)
        {
            VIFEnum = elType;
            VIFDecodeValueDesc = "";
            VIFSpecValueDesc = "";
            VIFDecodeValue = -1;

        }
    }
}
