/*
 * Edits the EDID image held in the shared Edid.MainBlockBytes buffer, and passes device work (hot
 * plug, SCDC register access, SCDC command queues, EDID writes, sink tests) to one EdidControl and
 * one EDIDEmulator. The block editors share one walk. Byte 126 gives the number of 128-byte
 * extension blocks after the base block, and only blocks with tag 2 and revision 3 are searched.
 * Inside each, the data block collection from byte 4 up to the offset in byte 2 is stepped header
 * by header until the wanted tag, extended tag or vendor identifier is found. SCDC commands work
 * as a pair: SendSCDCSCommand stores the command and delay lists that readSCDCSCommandData later
 * uses to unpack the reply. Methods with a try block log or drop exceptions and return a default
 * instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

namespace EDIDEmulator
{
    /// <summary>
    /// Entry point that keeps one EdidControl and one EDIDEmulator, edits the EDID bytes in place
    /// and forwards hot plug, SCDC, file and test calls to them.
    /// </summary>
    public class EDIDEngine
    {
        /// <summary>
        /// Connection Status In One Test mode only
        /// </summary>
        public event EventHandler<ConnenctionStatusEventArg> OnConnectionStatusChange;
        
        /// <summary>
        /// Emulator that file, block and main-block operations are passed to; each constructor
        /// creates one.
        /// </summary>
        EDIDEmulator objEdidEmulator = null;
        /// <summary>
        /// Control used for checksums, hot plug, SCDC access, mode changes and tests. Only the bool
        /// constructor creates it. The constructor that takes an EdidControl leaves this field null
        /// and gives that control only to the emulator, so the methods that test this field for
        /// null return false there.
        /// </summary>
        EdidControl objEDIDControl = null;
        /// <summary>
        /// With a null control the emulator is built with its parameterless constructor and the
        /// method returns early; otherwise the given control is passed to the emulator.
        /// </summary>
        public EDIDEngine(EdidControl edidControl)
        {
            if (edidControl == null)
            {
                objEdidEmulator = new EDIDEmulator();
                return;
            }
            objEdidEmulator = new EDIDEmulator(edidControl);
        }

         
        #region Constructor
        /// <summary>
        /// EDIDEngine constructor to Initialize Class Common Variables.
        /// </summary>
        public EDIDEngine(bool IsReadOnlyControl = false)
        {
            // The read-only flag is a static on EdidControl, so it affects every EdidControl in
            // the process. It is set first so that it is already in place while the new control is
            // being constructed.
            try
            {
                EdidControl.m_ReadOnlyControl = IsReadOnlyControl;
                objEDIDControl = new EdidControl(this);
                objEdidEmulator = new EDIDEmulator();
            }
            catch (Exception ex)
            {
                // A failure is only logged, so objEDIDControl or objEdidEmulator may still be null
                // afterwards, and later calls that use them without a check will throw.
                ModuleHelper.DebugLoggerWrite("EDIDEngine() : " + ex.ToString());
            }

        }
        #endregion Constructor


        #region HDMI2.0 Mode setting for Source Device Testing Use Only
        /// <summary>
        /// Puts the device in sink mode. The bool from SetToSinkMode is discarded and any exception
        /// is logged, so the caller gets no result.
        /// </summary>
        public void SetToSinkTestingMode()
        {
            try
            {
                objEDIDControl.SetToSinkMode();
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("SetToSinkTestingMode(): " + ex.ToString());
            }
        }

        /// <summary>
        /// Puts the device in source mode, in the same way as SetToSinkTestingMode: the result is
        /// discarded and exceptions are logged.
        /// </summary>
        public void SetToSourceTestingMode()
        {
            try
            {
                objEDIDControl.SetToSourceMode();
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("SetToSourceTestingMode(): " + ex.ToString());
            }
        }

        /// <summary>
        /// Finds the extended-tag block with extended tag code 0x12 in each CEA extension and
        /// rewrites its header and the three bytes after it. Returns true when the walk ends
        /// without an exception, whether or not such a block was found. Returns false when one is
        /// thrown, for example when blockData has fewer than three elements; bytes written before
        /// the failure stay written.
        /// </summary>
        public bool Set_HDMI_20_AudioDataBlock(List<byte> blockData)
        {
            try
            {
                // Byte 126 of the base block is the extension block count. Each extension is 128
                // bytes, so with a count of 2 the loop visits offsets 128 and 256.
                int DisplayDeviceCount = Edid.MainBlockBytes[126];
                if (DisplayDeviceCount >= 1)
                {
                    for (int offset = 128, i = 0; i < DisplayDeviceCount; i++, offset += 128)
                    {
                        // pOffset keeps the block start, because offset is reused below as the
                        // scan cursor inside the block.
                        int pOffset = offset;
                        int SectionId = Edid.MainBlockBytes[offset];
                        // Byte 2 of a CEA extension is the offset, within the block, where the
                        // detailed timing descriptors start, so the data blocks occupy bytes 4 up
                        // to that value. With byte 2 = 0x1F in the block at 128, the scan covers
                        // 132 through 158.
                        int SectionLength = Edid.MainBlockBytes[offset + 2];
                        // Only tag 2 with revision 3 is scanned for data blocks; any other
                        // extension is just checksummed.
                        if (SectionId == 2)
                        {
                            int RevisionNumber = Edid.MainBlockBytes[offset + 1];
                            if (RevisionNumber == 3)
                            {
                                int DBOffsetCompleted = offset + SectionLength;
                                offset = offset + 4;
                                #region HDMI2.0AudioDataBlock
                                while (offset < DBOffsetCompleted)
                                {
                                    int VideoDBLength = Edid.MainBlockBytes[offset];
                                    // A data block header holds the tag in bits 5-7 and the
                                    // payload length in bits 0-4. For example, 0xE3 gives tag 7
                                    // (extended tag) and length 3.
                                    int DataBlockTag = VideoDBLength >> 5;
                                    int DataBlockLength = VideoDBLength & 0x1F;

                                    // Tag 7 marks an extended-tag block, whose first payload byte
                                    // is the extended tag code; only code 0x12 is edited.
                                    if (DataBlockTag == 7 && Edid.MainBlockBytes[offset + 1] == 0x12)
                                    {
                                        // Masking with 0b11100000 and OR-ing 0b11101100 always
                                        // yields 0xEC, whatever the old header was: tag 7 with a
                                        // length field of 12.
                                        Edid.MainBlockBytes[offset] = (byte)((Edid.MainBlockBytes[offset] & 0b11100000) | 0b11101100);
                                        // The pre-increments move the cursor onto each following
                                        // byte. blockData[1] and blockData[2] land in the two
                                        // bytes after the header, the first being where 0x12 was
                                        // matched, and 0x01 goes into the third. blockData[0] is
                                        // not read.
                                        Edid.MainBlockBytes[++offset] = blockData[1];
                                        Edid.MainBlockBytes[++offset] = blockData[2];
                                        Edid.MainBlockBytes[++offset] = 0x01;
                                    }
                                    else
                                    {
                                        // Skips the whole block, header byte plus payload. A
                                        // header of 0x43 (tag 2, length 3) advances the cursor by
                                        // 4.
                                        int TotalSize1 = ((Edid.MainBlockBytes[offset] & 0x1F) + 1);
                                        offset = offset + TotalSize1;
                                    }
                                }
                                #endregion
                            }
                        }
                        // Restoring the block start lets the for-increment add 128 and reach the
                        // next extension, however far the scan moved.
                        offset = pOffset;
                        // The checksum is recomputed for every extension block visited, edited or
                        // not.
                        objEDIDControl.CalculateCheckSum(pOffset);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("Set_HDMI_20_AudioDataBlock :" + ex.ToString());
            }
            // Reached only after a caught exception.
            return false;
        }
        #endregion


        /// <summary>
        /// Connection Status Changed Handler Function
        /// </summary>

        public void ConnectionStatusChanged(EDIDConnectionStatus status)
        {
            // The arguments are built even when no handler is attached; in that case the event is
            // simply not raised.
            ConnenctionStatusEventArg args = new ConnenctionStatusEventArg(status);
            // Use to fire the event when Connection status is changed
            if (OnConnectionStatusChange != null)
            {
                OnConnectionStatusChange(this, args);
            }
        }

        /// <summary>
        /// To Get EDIDControl Reference to update UI directly from some function
        /// </summary>
        /// <returns></returns>
        public EdidControl GetEdidControlRef(bool GetReadOnlyControl)
        {
            // GetReadOnlyControl is not consulted. The control created by the bool constructor is
            // returned, or null for an engine built from an EdidControl.
            return objEDIDControl;
        }


        #region HDMI 2.0 Mode : Application Mode Check and Changing
        /// <summary>
        /// m_AppMode is read after objEDIDControl.GetDeviceMode() returns, so the value returned is
        /// whatever that call left in the field.
        /// </summary>
        public Mode GetDeviceMode()
        {
            objEDIDControl.GetDeviceMode();
            return objEDIDControl.m_AppMode;
        }

        /// <summary>
        /// Private variants that pass back the bool from EdidControl instead of discarding it and
        /// logging.
        /// </summary>
        private bool SwitchToSinkMode()
        {
            return objEDIDControl.SetToSinkMode();
        }
        private bool SwitchToSourceMode()
        {
            return objEDIDControl.SetToSourceMode();
        }
        #endregion

        #region SCDCS Commands

        /// <summary>
        /// Reused send buffer holding six bytes per command; it is cleared at the start of each
        /// SendSCDCSCommand.
        /// </summary>
        List<byte> CommandDataList = new List<byte>();
        /// <summary>
        /// Copies of the last sent command and delay lists. readSCDCSCommandData lays out and
        /// labels the reply from them, so a send has to come before a read.
        /// </summary>
        List<byte> m_CommandList = new List<byte>();
        List<int> m_DelayList = new List<int>();
        /// <summary>
        /// Largest delay from the last send.
        /// </summary>
        int MaxDelay = 0;
        /// <summary>
        /// Packs each command with its delay into a six-byte record and sends all records in one
        /// transfer: the delay as four little-endian bytes, then the command with bit 7 set, then a
        /// zero byte. For delay 300 (0x12C) and command 0x21 the record is 2C 01 00 00 A1 00.
        /// DelayList needs at least as many entries as CommandList. An empty DelayList makes Max
        /// throw, and every exception is dropped by the empty catch without logging.
        /// </summary>
        public void SendSCDCSCommand(byte[] CommandList, int[] DelayList)
        {
            try
            {
                MaxDelay = DelayList.Max();
                CommandDataList.Clear();
                // The lists are copied, so later changes to the caller's arrays do not reach
                // readSCDCSCommandData.
                m_CommandList = new List<byte>(CommandList);
                m_DelayList = new List<int>(DelayList);
                // An engine built from an EdidControl has no control yet; one is created here so
                // the send can use its m_CypressFx3 link.
                if (objEDIDControl == null)
                {
                    objEDIDControl = new EdidControl(this);
                }
                    
                for (int i = 0; i < CommandList.Length; i++)
                {
                    CommandDataList.Add((byte)((DelayList[i]) & 0x000000FF));
                    CommandDataList.Add((byte)((DelayList[i] >> 8) & 0x000000FF));
                    CommandDataList.Add((byte)((DelayList[i] >> 16) & 0x000000FF));
                    CommandDataList.Add((byte)((DelayList[i] >> 24) & 0x000000FF));
                    CommandDataList.Add((byte)(CommandList[i] | 0x80));
                    CommandDataList.Add(0);
                }

                objEDIDControl.m_CypressFx3.SCDCS_Send_Command(CommandDataList.ToArray(), CommandDataList.Count);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reads back the replies to the commands of the last SendSCDCSCommand. For each command it
        /// returns a record: the command with bit 7 cleared, its delay as four little-endian bytes,
        /// then its data bytes. The reply has one 40-byte slot per command, and a command's data
        /// starts GetDataOffset bytes into its slot. The list is empty when the first three reply
        /// bytes are zero or an exception reaches the outer catch.
        /// </summary>
        public List<byte> readSCDCSCommandData()
        {
            List<byte> ReturnBytesList = new List<byte>();
            try
            {
                int ReadLength = 0;
                const int MaxPayLoadSize = 40;
                byte[] CommandData;
                int val = 0;
                for (; val < m_CommandList.Count; val++)
                {
                    // Sets bit 7 on each stored command, the form in which they were sent.
                    // m_CommandList keeps this change, and a repeated call leaves it the same.
                    m_CommandList[val] = (byte)((byte)m_CommandList[val] | 0x80);
                }
                // One 40-byte slot is requested per command, so three commands ask for 120 bytes.
                ReadLength = m_CommandList.Count * MaxPayLoadSize;
                objEDIDControl.m_CypressFx3.SCDCS_Read_Command_Data(ref ReadLength, out CommandData);


                // A reply whose first three bytes are all zero counts as carrying no data and
                // yields an empty list.
                if (CommandData[0] != 0 || CommandData[1] != 0 || CommandData[2] != 0)
                {
                    // i is the start of the current command's 40-byte slot in CommandData.
                    int i = 0;
                    val = 0;
                    for (; val < m_CommandList.Count(); val++)
                    {
                        ReturnBytesList.Add((byte)((byte)m_CommandList[val] & 0x7F)); //send command
                        ReturnBytesList.Add((byte)((m_DelayList[val]) & 0x000000FF));
                        ReturnBytesList.Add((byte)((m_DelayList[val] >> 8) & 0x000000FF));
                        ReturnBytesList.Add((byte)((m_DelayList[val] >> 16) & 0x000000FF));
                        ReturnBytesList.Add((byte)((m_DelayList[val] >> 24) & 0x000000FF));

                        // Number of data bytes copied for this command: 3 for Source_Version, 8
                        // for the manufacturer field, 2 for scrambler status and the three lane
                        // error counts, and 1 for any other command.
                        int DataLength = 0;
                        if ((m_CommandList[val] & 0x80) > 0)
                        {
                            if (m_CommandList[val] == (byte)Command.Source_Version)
                            {
                                DataLength = DataLength + 3;
                            }
                            else if (m_CommandList[val] == (byte)Command.Manufacturer_Specific_Data_Field)
                            {
                                DataLength = DataLength + 8;
                            }
                            else if (m_CommandList[val] == (byte)Command.SCRAMBLER_STATUS || m_CommandList[val] == (byte)Command.Error_Char_Count_Lane0 || m_CommandList[val] == (byte)Command.Error_Char_Count_Lane1 || m_CommandList[val] == (byte)Command.Error_Char_Count_Lane2)
                            {
                                DataLength = DataLength + 2;
                            }

                            else
                            {
                                DataLength++;
                            }

                            try
                            {
                                byte CommandReadData = 0;
                                // Position of this command's data inside its slot. For the second
                                // command with offset 5 and DataLength 2, CommandData[45] and [46]
                                // are copied.
                                int offset = SCDC_Command_Selection_Window.GetDataOffset((Command)m_CommandList[val]);
                                for (int j = 0; j < DataLength; j++)
                                {
                                    CommandReadData = CommandData[i + offset + j];
                                    ReturnBytesList.Add(CommandReadData);
                                }
                                // Moves to the next command's slot. This step is reached only when
                                // the copy above did not throw.
                                i = i + MaxPayLoadSize;
                            }
                            catch (Exception)
                            { }
                        }
                        else
                        {
                            // A command without bit 7 set contributes only its command and delay
                            // bytes and skips its slot.
                            i = i + MaxPayLoadSize;
                        }
                    }
                }



            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("Error While Executing Command readSCDCSCommandData():" + ex.ToString());
            }

            return ReturnBytesList;

        }
        #endregion

        #region Set Audio data Block value

        /// <summary>
        /// Overwrites the payload of the first Audio Data Block (tag 1) found in the CEA extensions
        /// with blockData, starting at the byte after its header. The header's length field is left
        /// unchanged, so blockData.Count bytes are written whatever the block's length. After the
        /// write, only that extension's checksum is recomputed and the method returns; extensions
        /// visited earlier were already checksummed by the loop.
        /// </summary>
        public void UpdateAudioDataBlock(List<byte> blockData)
        {

            try
            {
                // 0x7E is byte 126, the extension count, read as in Set_HDMI_20_AudioDataBlock.
                int DisplayDeviceCount = Edid.MainBlockBytes[0x7E];
                if (DisplayDeviceCount >= 1)
                {
                    for (int offset = 128, i = 0; i < DisplayDeviceCount; i++, offset += 128)
                    {
                        int pOffset = offset;
                        int SectionId = Edid.MainBlockBytes[offset];
                        int SectionLength = Edid.MainBlockBytes[offset + 2];
                        if (SectionId == 2)
                        {
                            int RevisionNumber = Edid.MainBlockBytes[offset + 1];
                            if (RevisionNumber == 3)
                            {
                                bool BlockFound = false;
                                // The end bound is the block start plus the descriptor offset in
                                // byte 2, taken before the cursor moves to byte 4.
                                int DBOffsetCompleted = offset + SectionLength;
                                offset = offset + 4;
                                #region Audio Data Block
                                while (offset < DBOffsetCompleted)
                                {
                                    int VideoDBLength = Edid.MainBlockBytes[offset];
                                    int DataBlockTag = VideoDBLength >> 5;
                                    int DataBlockLength = VideoDBLength & 0x1F;
                                    if (DataBlockTag == 1)
                                    {
                                        BlockFound = true;
                                        for (int j = 0; j < blockData.Count; j++)
                                        {
                                            // blockData[0] goes to header+1, blockData[1] to
                                            // header+2, and so on.
                                            Edid.MainBlockBytes[++offset] = blockData[j];
                                        }
                                        objEDIDControl.CalculateCheckSum(pOffset);
                                        return;
                                    }
                                    else
                                    {
                                        // Any other tag is skipped by its header byte plus payload
                                        // length.
                                        int TotalSize1 = ((Edid.MainBlockBytes[offset] & 0x1F) + 1);
                                        offset = offset + TotalSize1;
                                    }
                                }
                                #endregion
                            }
                        }
                        // Extensions without an Audio Data Block are still checksummed before the
                        // loop moves on.
                        offset = pOffset;
                        objEDIDControl.CalculateCheckSum(pOffset);
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("UpdateAudioDataBlock(): " + ex.ToString());
            }
        }
        #endregion

        #region Colour Encoding for Sink mode
        /// <summary>
        /// Bit 0 of ColorEncodingValue also drives bit 5 (0x20) of each CEA extension's byte 3,
        /// next to the bit-4 handling noted below. For a value of 3, base bits 3 and 4 and
        /// extension bits 0x30 are all set. For 1, base byte 24 gets 0x08 and extension byte 3 gets
        /// 0x20 with 0x10 cleared. There is no try block, so exceptions reach the caller.
        /// </summary>
        public void SetColorEncoding(byte ColorEncodingValue)
        {
            // Byte 24 is the base block's feature support byte. Bits 3 and 4 are replaced by
            // bits 0 and 1 of ColorEncodingValue; the other feature bits are kept.
            Edid.MainBlockBytes[24] = (byte)((Edid.MainBlockBytes[24] & 0xE7) | ((ColorEncodingValue << 3) & 0x18));
            // The extension count is read once when the loop starts; with 0 extensions only byte
            // 24 changes.
            for (int offset = 128, i = 0, DisplayDeviceCount = Edid.MainBlockBytes[0x7E]; i < DisplayDeviceCount; i++, offset += 128)
            {
                int offval = offset;
                int SectionId = Edid.MainBlockBytes[offset];
                int SectionLength = Edid.MainBlockBytes[offset + 2];

                if (SectionId == 2)
                {
                    int RevisionNumber = Edid.MainBlockBytes[offset + 1];
                    if (RevisionNumber == 3)
                    {
                        // Byte 3 of a CEA extension holds its support flags; only bits 5 and 4 are
                        // changed here, and the others are kept.
                        offset = offset + 3;
                        if ((ColorEncodingValue & 0x01) > 0)
                        {
                            Edid.MainBlockBytes[offset] = (byte)(Edid.MainBlockBytes[offset] | 0x20);
                        }
                        else
                        {
                            Edid.MainBlockBytes[offset] = (byte)(Edid.MainBlockBytes[offset] & 0xDF);
                        }
                        // Bit 1 of ColorEncodingValue drives bit 4 (0x10); 0xEF clears only that
                        // bit.
                        if ((ColorEncodingValue & 0x02) > 0)
                        {
                            Edid.MainBlockBytes[offset] = (byte)(Edid.MainBlockBytes[offset] | 0x10);
                        }
                        else
                        {
                            Edid.MainBlockBytes[offset] = (byte)(Edid.MainBlockBytes[offset] & 0xEF);
                        }
                    }
                }
                // Restores the block start for the next 128-byte step and recomputes this
                // extension's checksum.
                offset = offval;
                objEDIDControl.CalculateCheckSum(offval);
            }
        }
        #endregion

        #region 15. HDMI14 Deep Color Support Settings(TMDS & HDMI Modes).
        /// <summary>
        /// Write Support for 48Bit Deep Colour and 36Bit Deep Colour.
        /// </summary>
        /// <param name="VSDB14_Byte6_DC">6b VSDB,Deep Colour Support</param>
        public void Set_HDMI14DeepColor(byte VSDB14_Byte6_DC)
        {
            try
            {
                // The extension count comes from base byte 126, as in the other editors.
                int dataBlocksCount = Edid.MainBlockBytes[0x7E];
                if (dataBlocksCount >= 1)
                {
                    for (int offset = 128, i = 0; i < dataBlocksCount; i++, offset += 128)
                    {
                        int pOffset = offset;
                        int SectionId = Edid.MainBlockBytes[offset];
                        int SectionLength = Edid.MainBlockBytes[offset + 2];
                        if (SectionId == 2)
                        {
                            int RevisionNumber = Edid.MainBlockBytes[offset + 1];
                            if (RevisionNumber == 3)
                            {
                                bool BlockFound = false;
                                offset = offset + 4;
                                int DBOffsetCompleted = offset + SectionLength;
                                #region  HDMI Vendor Specific Data Block 
                                while (offset < DBOffsetCompleted)
                                {
                                    int VideoDBLength = Edid.MainBlockBytes[offset];
                                    int DataBlockTag = VideoDBLength >> 5;
                                    int DataBlockLength = VideoDBLength & 0x1F;
                                    if (DataBlockTag == 3)
                                    {
                                        // Bytes 1-3 are the 24-bit IEEE identifier stored least
                                        // significant byte first, so 03 0C 00 is identifier
                                        // 0x000C03.
                                        if (Edid.MainBlockBytes[offset + 1] == 0x03 && Edid.MainBlockBytes[offset + 2] == 0x0c && Edid.MainBlockBytes[offset + 3] == 0x00)
                                        {
                                            BlockFound = true;
                                            // Moves to byte 6 counted from the header: one header
                                            // byte, three identifier bytes, two address bytes,
                                            // then the deep colour flags.
                                            offset += 6;
                                            Edid.MainBlockBytes[offset] = (byte)(Edid.MainBlockBytes[offset] | VSDB14_Byte6_DC);
                                        }
                                    }
                                    // Steps over a block by its header byte plus payload length; a
                                    // header of 0x65 (tag 3, length 5) accounts for 6 bytes.
                                    offset = offset + DataBlockLength + 1;
                                }
                                #endregion
                            }
                        }
                        offset = pOffset;
                        // Each extension visited gets its checksum recomputed after the scan.
                        objEDIDControl.CalculateCheckSum(pOffset);
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("Set_HDMI14DeepColorSet " + ex.ToString());
            }
        }
        #endregion

        #region 14. Write 420videoCapabilityDataBlock According.
        /// <summary>
        /// Replaces the payload of the first YCbCr 4:2:0 Capability Map block (extended tag 0x0F)
        /// with blockData and sets its length field to match. EditBlockBytes is called first, with
        /// the position just before the header, the new payload size and the 1-based extension
        /// number (i + 1); only then are the header and payload written.
        /// </summary>
        public void Write_420VideoCapabilityDataBlock(List<byte> blockData)
        {
            try
            {
                int dataBlocksCount = Edid.MainBlockBytes[0x7E];
                if (dataBlocksCount >= 1)
                {
                    for (int offset = 128, i = 0; i < dataBlocksCount; i++, offset += 128)
                    {
                        int pOffset = offset;
                        int SectionId = Edid.MainBlockBytes[offset];
                        int SectionLength = Edid.MainBlockBytes[offset + 2];
                        if (SectionId == 2)
                        {
                            int RevisionNumber = Edid.MainBlockBytes[offset + 1];
                            if (RevisionNumber == 3)
                            {
                                bool BlockFound = false;
                                int DBOffsetCompleted = offset + SectionLength;
                                offset = offset + 4;
                                while (offset < DBOffsetCompleted)
                                {
                                    int VideoDBLength = Edid.MainBlockBytes[offset];
                                    int DataBlockTag = VideoDBLength >> 5;
                                    int DataBlockLength = VideoDBLength & 0x1F;
                                    if (DataBlockTag == 7)
                                    {
                                        // The first payload byte of an extended-tag block is its
                                        // extended tag code.
                                        if (Edid.MainBlockBytes[offset + 1] == 0x0F)
                                        {
                                            BlockFound = true;
                                            // Two bytes of blockData give a length field of 3, so
                                            // a tag-7 header becomes 0xE3.
                                            objEDIDControl.EditBlockBytes(offset - 1, blockData.Count, i + 1);
                                            // Tag bits are kept and the low five bits become
                                            // blockData.Count plus the extended tag byte; a count
                                            // of 31 or more would OR into the tag bits, so it has
                                            // to stay at 30 or below.
                                            Edid.MainBlockBytes[offset] = (byte)((Edid.MainBlockBytes[offset] & 0b11100000) | (blockData.Count + 1));
                                            // The payload starts after the header and the extended
                                            // tag byte; the extended tag byte itself is left
                                            // unchanged.
                                            offset += 2;
                                            for (int j = 0; j < blockData.Count; j++)
                                            {
                                                Edid.MainBlockBytes[offset++] = blockData[j];
                                            }
                                            // Returns as soon as the block is written, so the
                                            // CalculateCheckSum call at the end of the loop body
                                            // is not reached for this extension.
                                            return;
                                        }
                                        else
                                        {
                                            int TotalSize1 = ((Edid.MainBlockBytes[offset] & 0x1F) + 1);
                                            offset = offset + TotalSize1;
                                        }
                                    }
                                    else
                                    {
                                        // Blocks that are not extended-tag blocks are skipped by
                                        // header plus payload length.
                                        int TotalSize1 = ((Edid.MainBlockBytes[offset] & 0x1F) + 1);
                                        offset = offset + TotalSize1;
                                    }
                                }
                            }
                        }
                        offset = pOffset;
                        objEDIDControl.CalculateCheckSum(pOffset);
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("Write_420VideoDataBlock " + ex.ToString());
            }
        }
        #endregion

        #region 13. Write Colorimetry DataBlock According.
        /// <summary>
        /// Runs the same search and replace as Write_420VideoCapabilityDataBlock for the
        /// Colorimetry Data Block (extended tag 0x05). A one-byte blockData is padded with a zero
        /// in the caller's own list, so that payload becomes two bytes. An empty list is not padded
        /// and leaves a block holding only the extended tag byte.
        /// </summary>
        public void Write_ColorimetryDataBlock(List<byte> blockData)
        {
            try
            {
                if (blockData.Count == 1)
                {
                    // The padding changes the list the caller passed in.
                    blockData.Add(0);
                }
                int dataBlocksCount = Edid.MainBlockBytes[0x7E];
                if (dataBlocksCount >= 1)
                {
                    for (int offset = 128, i = 0; i < dataBlocksCount; i++, offset += 128)
                    {
                        int pOffset = offset;
                        int SectionId = Edid.MainBlockBytes[offset];
                        int SectionLength = Edid.MainBlockBytes[offset + 2];
                        if (SectionId == 2)
                        {
                            int RevisionNumber = Edid.MainBlockBytes[offset + 1];
                            if (RevisionNumber == 3)
                            {
                                bool BlockFound = false;
                                int DBOffsetCompleted = offset + SectionLength;
                                offset = offset + 4;
                                while (offset < DBOffsetCompleted)
                                {
                                    int VideoDBLength = Edid.MainBlockBytes[offset];
                                    int DataBlockTag = VideoDBLength >> 5;
                                    int DataBlockLength = VideoDBLength & 0x1F;
                                    if (DataBlockTag == 7)
                                    {
                                        // Extended tag code 0x05 selects the Colorimetry block;
                                        // other extended-tag blocks are skipped.
                                        if (Edid.MainBlockBytes[offset + 1] == 0x05)
                                        {
                                            BlockFound = true;
                                            objEDIDControl.EditBlockBytes(offset - 1, blockData.Count, i + 1);
                                            // One byte given, padded to two, makes the length
                                            // field 3 (header 0xE3 for tag 7).
                                            Edid.MainBlockBytes[offset] = (byte)((Edid.MainBlockBytes[offset] & 0b11100000) | (blockData.Count + 1));
                                            offset += 2;
                                            for (int j = 0; j < blockData.Count; j++)
                                            {
                                                Edid.MainBlockBytes[offset++] = blockData[j];
                                            }
                                            // Like the other extended-tag writers, it stops after
                                            // the first matching block.
                                            return;
                                        }
                                        else
                                        {
                                            int TotalSize1 = ((Edid.MainBlockBytes[offset] & 0x1F) + 1);
                                            offset = offset + TotalSize1;
                                        }
                                    }
                                    else
                                    {
                                        int TotalSize1 = ((Edid.MainBlockBytes[offset] & 0x1F) + 1);
                                        offset = offset + TotalSize1;
                                    }
                                }
                            }
                        }
                        offset = pOffset;
                        objEDIDControl.CalculateCheckSum(pOffset);
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("Write_ColorimetryDataBlock " + ex.ToString());
            }
        }
        #endregion

        #region 12. Write 420videoDataBlock According to Content Enforment.
        /// <summary>
        /// Runs the same pattern for the YCbCr 4:2:0 Video Data Block (extended tag 0x0E).
        /// blockData replaces the payload, the length field becomes blockData.Count + 1, and the
        /// method returns after the first match.
        /// </summary>
        public void Write_420VideoDataBlock(List<byte> blockData)
        {
            try
            {
                int dataBlocksCount = Edid.MainBlockBytes[0x7E];
                if (dataBlocksCount >= 1)
                {
                    for (int offset = 128, i = 0; i < dataBlocksCount; i++, offset += 128)
                    {
                        int pOffset = offset;
                        int SectionId = Edid.MainBlockBytes[offset];
                        int SectionLength = Edid.MainBlockBytes[offset + 2];
                        if (SectionId == 2)
                        {
                            int RevisionNumber = Edid.MainBlockBytes[offset + 1];
                            if (RevisionNumber == 3)
                            {
                                bool BlockFound = false;
                                int DBOffsetCompleted = offset + SectionLength;
                                offset = offset + 4;
                                while (offset < DBOffsetCompleted)
                                {
                                    int VideoDBLength = Edid.MainBlockBytes[offset];
                                    int DataBlockTag = VideoDBLength >> 5;
                                    int DataBlockLength = VideoDBLength & 0x1F;
                                    if (DataBlockTag == 7)
                                    {
                                        // Extended tag code 0x0E selects this block; any other
                                        // extended-tag block is skipped by its length.
                                        if (Edid.MainBlockBytes[offset + 1] == 0x0E)
                                        {
                                            BlockFound = true;
                                            objEDIDControl.EditBlockBytes(offset - 1, blockData.Count, i + 1);
                                            // The length covers the payload plus the extended tag
                                            // byte, so five data bytes give a length field of 6.
                                            Edid.MainBlockBytes[offset] = (byte)((Edid.MainBlockBytes[offset] & 0b11100000) | (blockData.Count + 1));
                                            offset += 2;
                                            for (int j = 0; j < blockData.Count; j++)
                                            {
                                                Edid.MainBlockBytes[offset++] = blockData[j];
                                            }
                                            return;
                                        }
                                        else
                                        {
                                            int TotalSize1 = ((Edid.MainBlockBytes[offset] & 0x1F) + 1);
                                            offset = offset + TotalSize1;
                                        }
                                    }
                                    else
                                    {
                                        int TotalSize1 = ((Edid.MainBlockBytes[offset] & 0x1F) + 1);
                                        offset = offset + TotalSize1;
                                    }
                                }
                            }
                        }
                        offset = pOffset;
                        objEDIDControl.CalculateCheckSum(pOffset);
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("Write_420VideoDataBlock " + ex.ToString());
            }
        }
        #endregion

        #region 11.  Write HF-VSDB Block.
        /// <summary>
        /// Writes hFVSDB_Data into each HDMI Forum Vendor-Specific Data Block (tag 3 with
        /// identifier bytes D8 5D C4), starting right after the identifier. A three-element list
        /// first gets a 1 inserted at its front, in the caller's own list, so four bytes are
        /// written. The block's length field is not changed.
        /// </summary>
        public void WriteHF_VSDB_Block(List<byte> hFVSDB_Data)
        {
            try
            {
                // Only a count of exactly 3 gets the leading 1; any other length is written as
                // given.
                if (hFVSDB_Data.Count == 3)
                {
                    hFVSDB_Data.Insert(0, (byte)1);
                }
                int DisplayDeviceCount = Edid.MainBlockBytes[0x7E];
                if (DisplayDeviceCount >= 1)
                {
                    for (int offset = 128, i = 0; i < DisplayDeviceCount; i++, offset += 128)
                    {
                        int pOffset = offset;
                        int SectionId = Edid.MainBlockBytes[offset];
                        int SectionLength = Edid.MainBlockBytes[offset + 2];
                        if (SectionId == 2)
                        {
                            int RevisionNumber = Edid.MainBlockBytes[offset + 1];
                            if (RevisionNumber == 3)
                            {
                                bool BlockFound = false;
                                int DBOffsetCompleted = offset + SectionLength;
                                offset = offset + 4;
                                while (offset < DBOffsetCompleted)
                                {
                                    int VideoDBLength = Edid.MainBlockBytes[offset];
                                    int DataBlockTag = VideoDBLength >> 5;
                                    if (DataBlockTag == 3)
                                    {
                                        // The identifier is stored least significant byte first,
                                        // so D8 5D C4 is 0xC45DD8.
                                        if (Edid.MainBlockBytes[offset + 1] == 0xD8 && Edid.MainBlockBytes[offset + 2] == 0x5D && Edid.MainBlockBytes[offset + 3] == 0xC4)
                                        {
                                            BlockFound = true;
                                            offset = offset + 4;
                                            // Each byte is written at offset + j, so the cursor
                                            // itself is not moved by the copy.
                                            for (int j = 0; j < hFVSDB_Data.Count; j++)
                                            {
                                                Edid.MainBlockBytes[offset + j] = (byte)hFVSDB_Data[j];
                                            }
                                        }
                                        int TotalSize1 = ((Edid.MainBlockBytes[offset] & 0x1F) + 1);
                                        offset = offset + TotalSize1;
                                    }
                                    else
                                    {
                                        // Non-vendor blocks are skipped by header plus payload
                                        // length.
                                        int TotalSize1 = ((Edid.MainBlockBytes[offset] & 0x1F) + 1);
                                        offset = offset + TotalSize1;
                                    }
                                }
                            }
                        }
                        offset = pOffset;
                        // The checksum of each visited extension is recomputed after the scan.
                        objEDIDControl.CalculateCheckSum(pOffset);
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("WriteHF_VSDB_Block " + ex.ToString());
            }
        }
        #endregion

        #region 10.  Write EDID File.
        /// <summary>
        /// Runs the control's write-EDID button handler with a null sender and null arguments, so
        /// the device write follows the same path as the UI button. Exceptions are logged.
        /// </summary>
        public void WriteToEDID()
        {
            try
            {
                if (objEdidEmulator != null)
                {
                    objEDIDControl.btnWriteEDID_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("WriteToEDID " + ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Returns true when a control exists and its ReadEDID returned without throwing. Returns
        /// false when there is no control or an exception is logged.
        /// </summary>
        public bool ReadEDID()
        {
            try
            {
                if (objEDIDControl != null)
                {
                    objEDIDControl.ReadEDID();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("ReadEDID " + ex.ToString());
            }
            return false;
        }

        #region Sink  : Test Algorithm/Testing Part Methods.
        /// <summary>
        /// Creates the TestEngine that the HDMI20_Sink_* methods below rely on; until it exists
        /// they return empty lists. Each call replaces any earlier engine. With no control, reading
        /// m_TestEngine throws, and the exception is logged and false returned.
        /// </summary>
        public bool InitializeTestEngine(bool OffLineModeTesting)
        {
            try
            {
                if (objEDIDControl != null)
                {
                    objEDIDControl.m_TestEngine = new TestEngine(objEDIDControl, OffLineModeTesting);
                }
                if (objEDIDControl.m_TestEngine != null)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("InitializeTestEngine " + ex.ToString());
                return false;
            }

        }
        /// <summary>
        /// Runs the HF-VSDB requirement test and returns its step results. The list is empty when
        /// no test engine exists or the test throws. resultString joins steps as
        /// TestStepName#Result; so two steps give "A#Pass;B#Fail;".
        /// </summary>
        public List<TestReturnValue> HDMI20_Sink_EDID_HF_VSDB_Requirement_Test()
        {
            string resultString = "";
            List<TestReturnValue> returnList = new List<TestReturnValue>();
            try
            {
                if (objEDIDControl.m_TestEngine != null)
                {
                    returnList = objEDIDControl.m_TestEngine.Sink_EDID_HF2_53_VSDB_Requirement_Test();
                    for (int i = 0; i < returnList.Count; i++)
                    {
                        resultString = resultString + returnList[i].TestStepName + "#" + returnList[i].Result + ";";
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("HDMI20_Sink_EDID_HF_VSDB_Requirement_Test " + ex.ToString());
            }
            return returnList;
        }

        /// <summary>
        /// Runs the video format declaration test through the same wrapper; the list is empty
        /// without an engine or on an exception.
        /// </summary>
        public List<TestReturnValue> HDMI20_Sink_EDID_Video_Format_Declaration_Test()
        {
            string resultString = "";
            List<TestReturnValue> returnList = new List<TestReturnValue>();
            try
            {
                if (objEDIDControl.m_TestEngine != null)
                {
                    returnList = objEDIDControl.m_TestEngine.Sink_EDID_HF_26_Video_Format_Declaration_Test();
                    for (int i = 0; i < returnList.Count; i++)
                    {
                        resultString = resultString + returnList[i].TestStepName + "#" + returnList[i].Result + ";";
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("HDMI20_Sink_EDID_Video_Format_Declaration_Test " + ex.ToString());
            }

            return returnList;
        }

        /// <summary>
        /// Runs the independent view HF-VSDB test through the same wrapper; it returns the engine's
        /// list or an empty one.
        /// </summary>
        public List<TestReturnValue> HDMI20_Sink_EDID_Independent_View_HF_VSDB()
        {
            string resultString = "";
            List<TestReturnValue> returnList = new List<TestReturnValue>();
            try
            {
                if (objEDIDControl.m_TestEngine != null)
                {
                    returnList = objEDIDControl.m_TestEngine.Sink_EDID_HF2_41_Independent_View_HF_VSDB();
                    for (int i = 0; i < returnList.Count; i++)
                    {
                        resultString = resultString + returnList[i].TestStepName + "#" + returnList[i].Result + ";";
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("HDMI20_Sink_EDID_Independent_View_HF_VSDB " + ex.ToString());
            }

            return returnList;
        }

        /// <summary>
        /// Runs the YCbCr 4:2:0 deep colour HF-VSDB test through the same wrapper.
        /// </summary>
        public List<TestReturnValue> HDMI20_Sink_EDID_YCbCr420_Deep_Color_HF_VSDB()
        {
            string resultString = "";
            List<TestReturnValue> returnList = new List<TestReturnValue>();
            try
            {
                if (objEDIDControl.m_TestEngine != null)
                {
                    returnList = objEDIDControl.m_TestEngine.Sink_EDID_HF2_35_YCbCr420_Deep_Color_HF_VSDB();
                    for (int i = 0; i < returnList.Count; i++)
                    {
                        resultString = resultString + returnList[i].TestStepName + "#" + returnList[i].Result + ";";
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("HDMI20_Sink_EDID_YCbCr420_Deep_Color_HF_VSDB " + ex.ToString());
            }

            return returnList;
        }

        /// <summary>
        /// Runs the 3D and multi-stream audio data block test through the same wrapper.
        /// </summary>
        public List<TestReturnValue> HDMI20_Sink_EDID_3D_and_MultiStream_Audio_Data_Block()
        {
            string resultString = "";
            List<TestReturnValue> returnList = new List<TestReturnValue>();
            try
            {
                if (objEDIDControl.m_TestEngine != null)
                {
                    returnList = objEDIDControl.m_TestEngine.Sink_HF2_39_EDID_3D_and_MultiStream_Audio_Data_Block();
                    for (int i = 0; i < returnList.Count; i++)
                    {
                        resultString = resultString + returnList[i].TestStepName + "#" + returnList[i].Result + ";";
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("HDMI20_Sink_EDID_3D_and_MultiStream_Audio_Data_Block " + ex.ToString());
            }

            return returnList;
        }

        /// <summary>
        /// Runs the YCbCr 4:2:0 BT.2020 data block test through the same wrapper.
        /// </summary>
        public List<TestReturnValue> HDMI20_Sink_EDID_YCbCr420_BT_2020_Data_Block_Test()
        {
            string resultString = "";
            List<TestReturnValue> returnList = new List<TestReturnValue>();
            try
            {
                if (objEDIDControl.m_TestEngine != null)
                {
                    returnList = objEDIDControl.m_TestEngine.Sink_EDID_HF2_32_YCbCr420_BT_2020_Data_Block_Test();
                    for (int i = 0; i < returnList.Count; i++)
                    {
                        resultString = resultString + returnList[i].TestStepName + "#" + returnList[i].Result + ";";
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("HDMI20_Sink_EDID_YCbCr420_BT_2020_Data_Block_Test " + ex.ToString());
            }

            return returnList;
        }

        /// <summary>
        /// Runs the 6G HF-VSDB test through the same wrapper.
        /// </summary>
        public List<TestReturnValue> HDMI20_Sink_EDID_6G_HF_VSDB_Test()
        {
            string resultString = "";
            List<TestReturnValue> returnList = new List<TestReturnValue>();
            try
            {
                if (objEDIDControl.m_TestEngine != null)
                {
                    returnList = objEDIDControl.m_TestEngine.Sink_EDID_HF2_10_6G_HF_VSDB_Test();
                    for (int i = 0; i < returnList.Count; i++)
                    {
                        resultString = resultString + returnList[i].TestStepName + "#" + returnList[i].Result + ";";
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("HDMI20_Sink_EDID_6G_HF_VSDB_Test " + ex.ToString());
            }

            return returnList;
        }

        /// <summary>
        /// Runs the YCbCr 4:2:0 data block test through the same wrapper.
        /// </summary>
        public List<TestReturnValue> HDMI20_Sink_EDID_YCbCr420_Data_Block_Test()
        {
            string resultString = "";
            List<TestReturnValue> returnList = new List<TestReturnValue>();
            try
            {
                if (objEDIDControl.m_TestEngine != null)
                {
                    returnList = objEDIDControl.m_TestEngine.Sink_EDID_HF2_31_YCbCr420_Data_Block_Test();
                    for (int i = 0; i < returnList.Count; i++)
                    {
                        resultString = resultString + returnList[i].TestStepName + "#" + returnList[i].Result + ";";
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("HDMI20_Sink_EDID_YCbCr420_Data_Block_Test " + ex.ToString());
            }

            return returnList;
        }

        #endregion

        #region Connection Status - Used in Test mode Only
        /// <summary>
        /// Monitoring Connection Status in Source or Sink Scan mode Only.
        /// </summary>
        /// <returns>Connection Status True or False.</returns>
        public bool ConnectStatus()
        {
            // Reads the static ConnectStatus on EdidControl, which is shared by all controls
            // rather than tied to this engine's control.
            return EdidControl.ConnectStatus;
        }
        #endregion

        #region Read and Write EDID File Function from Either Source or Sink Modes
        /// <summary>
        /// Read EDID Binary File from User interface inputs.
        /// </summary>
        /// <param name="filename">Full Filename with Path</param>
        /// <param name="edidControl">Null if you are using this function in normal Mode.<see cref="EDIDEngine.GetEdidControlRef"/></param>
        /// <returns>EDID Binary Values</returns>
        /// 
        private byte[] ReadEDIDFile(string filename, EdidControl edidControl)
        {
            // Uses the given control when there is one, otherwise this engine's own.
            if (edidControl != null)
            {
                return objEdidEmulator.ReadEDIDFile(filename, edidControl);
            }
            return objEdidEmulator.ReadEDIDFile(filename, objEDIDControl);
        }

        /// <summary>
        /// The public form always passes this engine's control.
        /// </summary>
        public byte[] ReadEDIDFile(string filename)
        {
            return objEdidEmulator.ReadEDIDFile(filename, objEDIDControl);
        }

        /// <summary>
        /// Save EDID User Interface Values into respective Filename with Path.
        /// </summary>
        /// <param name="edidControl">Null from Normal Mode need not to pass anything.</param>
        private void SaveEDIDFile(EdidControl edidControl)
        {
            // Saves through the given control when there is one, otherwise through this engine's
            // control.
            if (edidControl != null)
            {
                objEdidEmulator.SaveEDIDFile(edidControl);
                return;
            }
            objEdidEmulator.SaveEDIDFile(objEDIDControl);
        }

        /// <summary>
        /// Saves through the emulator with this engine's control.
        /// </summary>
        public void WriteEDIDFile()
        {
            objEdidEmulator.SaveEDIDFile(objEDIDControl);
        }

        /// <summary>
        /// Block reads go straight to the emulator, with no check on the address or length.
        /// </summary>
        public byte[] ReadEDIDBlock(int startAddress, int numberOfBytes)
        {
            return objEdidEmulator.ReadEDIDBlock(startAddress, numberOfBytes);
        }

        /// <summary>
        /// An empty array returns false without calling the emulator; a null array throws here.
        /// </summary>
        public bool WriteEDIDBlock(int startAddress, byte[] byteArray)
        {
            if (byteArray.Length > 0)
                return objEdidEmulator.WriteEDIDBlock(startAddress, byteArray);
            return false;
        }

        /// <summary>
        /// Reads a one-byte block and returns its only element.
        /// </summary>
        public byte ReadEDIDByte(int address)
        {
            byte[] result = objEdidEmulator.ReadEDIDBlock(address, 1);
            return result[0];
        }

        /// <summary>
        /// Wraps the value in a one-element array and writes it as a block.
        /// </summary>
        public bool WriteEDIDByte(int address, byte value)
        {
            byte[] writeValue = new byte[1];
            writeValue[0] = value;
            return objEdidEmulator.WriteEDIDBlock(address, writeValue);
        }

        /// <summary>
        /// Returns false when there is no control, as for an engine built from an EdidControl.
        /// </summary>
        public bool SetHotPlugOn()
        {
            if (objEDIDControl != null)
            {
                return objEDIDControl.SetHotPlugOn();
            }

            return false;
        }

        /// <summary>
        /// Returns false without a control, like SetHotPlugOn.
        /// </summary>
        public bool SetHotPlugOFF()
        {
            if (objEDIDControl != null)
            {
                return objEDIDControl.SetHotPlugOFF();
            }
            return false;
        }

        /// <summary>
        /// Unlike the two hot plug setters, this has no null check on the control.
        /// </summary>
        public bool GetHotPlugValue()
        {
            return objEDIDControl.GetHotPlugValue();
        }

        /// <summary>
        /// SCDC register reads and writes are passed straight to the control.
        /// </summary>
        public byte[] ReadSCDCSBlock(int startAddress, int numberOfBytes)
        {
            return objEDIDControl.ReadSCDCSBlock(startAddress, numberOfBytes);
        }
        public bool WriteSCDCSBlock(int startAddress, byte[] byteArray)
        {
            return objEDIDControl.WriteSCDCSBlock(startAddress, byteArray);
        }
        public byte ReadSCDCSByte(int address)
        {
            return objEDIDControl.ReadSCDCSByte(address);
        }
        /// <summary>
        /// The three lane error counters are read through the control, one method per data lane.
        /// </summary>
        public int ReadData0ErrorRegister()
        {
            return objEDIDControl.ReadData0ErrorRegister();
        }
        public int ReadData1ErrorRegister()
        {
            return objEDIDControl.ReadData1ErrorRegister();
        }
        public int ReadData2ErrorRegister()
        {
            return objEDIDControl.ReadData2ErrorRegister();
        }
        public bool WriteSCDCSByte(int address, byte bytevalue)
        {
            return objEDIDControl.WriteSCDCSByte(address, bytevalue);
        }



        #endregion

        #region Detailted Time Descriptor Settings Unified Earlier
        /// <summary>
        /// Copies exactly 18 bytes from DTDByteValues into the EDID image starting at StartIndex,
        /// then recomputes the base block checksum. The default of 54 is the first of the base
        /// block's descriptor slots, which sit at 54, 72, 90 and 108. Fewer than 18 values throw
        /// after a partial copy; the exception is logged and the checksum is not recomputed.
        /// </summary>
        public void SetDetailedTimingDescriptors(List<byte> DTDByteValues, int StartIndex = 54)
        {
            try
            {
                for (int i = 0; i < 18; i++)
                {
                    Edid.MainBlockBytes[StartIndex++] = DTDByteValues[i];
                }
                // The checksum is computed for block 0 whatever StartIndex was.
                objEDIDControl.CalculateCheckSum(0);
                return;
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("SetFirstDetailedTimingDescriptors() : " + ex.ToString());
            }
        }
        #endregion

        #region Select Video ID Code
        /// <summary>
        /// VIC bytes are passed to the control as given, and its result is returned.
        /// </summary>
        public bool SetVIC(byte[] byteArray)
        {
            return objEDIDControl.SetVIC(byteArray);
        }

        /// <summary>
        /// Returns the VIC list the control reports.
        /// </summary>
        public byte[] GetSupportedVICs()
        {
            return objEDIDControl.GetSupportedVIC();
        }
        #endregion

        #region Set Scrambler Support Bit in Control Data Block
        /// <summary>
        /// Passes 1 to CheckScrambler and returns the control's result.
        /// </summary>
        public bool SetScrambler()
        {
            return objEDIDControl.CheckScrambler(1);
        }

        /// <summary>
        /// Passes 0 to CheckScrambler and returns the control's result.
        /// </summary>
        public bool ResetScrambler()
        {
            return objEDIDControl.CheckScrambler(0);
        }
        #endregion

        #region Generate Main Block Section of EDID
        /// <summary>
        /// Generate EDID Main Block Section Data Bytes.
        /// </summary>
        /// <param name="edidControl">More<see cref="EdidControl"/> </param>
        private void GenerateEDIDMainBlock(EdidControl edidControl)
        {
            // Builds the main block through the given control when there is one, otherwise through
            // this engine's control.
            if (edidControl != null)
            {
                objEdidEmulator.GenerateEDIDMainBlock(edidControl);
                return;
            }
            objEdidEmulator.GenerateEDIDMainBlock(objEDIDControl);

        }
        #endregion

        #region Remove all Extension Blocks Data
        private void RemoveBlock(EdidControl edidControl)
        {
            // Removes the blocks through the given control when there is one, otherwise through
            // this engine's control.
            if (edidControl != null)
            {
                objEdidEmulator.RemoveBlock(edidControl);
                return;
            }
            objEdidEmulator.RemoveBlock(objEDIDControl);
        }
        #endregion
    }

    /// <summary>
    /// Event data for OnConnectionStatusChange. It carries one EDIDConnectionStatus, fixed at
    /// construction and exposed read-only.
    /// </summary>
    public class ConnenctionStatusEventArg : EventArgs
    {
        private EDIDConnectionStatus m_ConnectionStatus;

        public EDIDConnectionStatus ConnectionStatus
        {
            get { return m_ConnectionStatus; }
        }
        // Constructor
        public ConnenctionStatusEventArg(EDIDConnectionStatus connectionStatus)
        {
            m_ConnectionStatus = connectionStatus;
        }
    }

}
