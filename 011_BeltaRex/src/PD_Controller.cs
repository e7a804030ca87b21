/*
 * Builds fixed byte commands for the PD controller board and sends them, choosing the bytes from
 * enum values that cover noise injection, controller modes, streamer buffer size and message
 * responses. Every method except Set_IPaddress and Set_ControllerIndex sends its buffer through
 * WriteReg to DEST_CONFIG with sub-destination 0. The buffer length passed is always the array's
 * own length, so commands of one to thirteen bytes share one path. Each write is followed by a
 * fixed pause before the method returns. Exceptions are caught and logged rather than rethrown, so
 * callers see failure only as a false result or, for the void methods, not at all.
 */
using System;
using SelvaDex;
using System.Windows.Forms;
using System.Text;
using AppFrameWork;

namespace BeltaRex
{
    /// <summary>
    /// This class consists of methods to Control PD Controller board for various modes of operation like Debug, Run Application, Run BIST etc
    /// </summary>
    public partial class PD_Controller
    {
        /// <summary>
        /// Configure the system for noise testing as per the macro provided.
        /// </summary>
        /// <param name="tstrAPI">It can take the input from NoiseControlEnum</param>
        /// <param name="reduceDelay">Waits 10 ms instead of 30 ms after the command</param>
        /// <returns>Returns true if the command was written successfully. Else false.</returns>
        public bool Set_NoiseParameters(NoiseControlEnum tstrAPI, bool reduceDelay = false)
        {
            // Starts false so that a failure before WriteReg runs still reports failure; the catch
            // block also forces false.
            bool bResult = false;
            try
            {
                // Every noise command goes to the configuration destination with sub-destination
                // 0; only the payload bytes differ between enum values.
                byte dest = DEST_CONFIG;                   // Controller
                byte sub_dest = 0x00;
                // Placeholder that is replaced when a branch matches. A NoiseControlEnum value
                // with no branch below keeps it and sends a single zero byte.
                byte[] wBuffer = new byte[1];

                // The if/else chain compares against one enum value per branch and the first match
                // wins. Each branch swaps in a whole new array, so the command length (2, 3, 5 or
                // 13 bytes here) travels with the array into WriteReg.
                if (tstrAPI == NoiseControlEnum.Alt_CCline_Enable)
                {
                    // The enable and disable pair for the CC line share the leading 0x46 and
                    // differ only in the second byte, 0x01 versus 0x00.
                    wBuffer = new byte[] { 0x46, 0x01 };
                }
                else if (tstrAPI == NoiseControlEnum.Alt_CCline_Disable)
                {
                    wBuffer = new byte[] { 0x46, 0x00 };
                }
                else if (tstrAPI == NoiseControlEnum.MSGID_INC_Disable)
                {
                    wBuffer = new byte[] { 0x41, 0x01 };
                }
                else if (tstrAPI == NoiseControlEnum.MSGID_INC_Enable)
                {
                    wBuffer = new byte[] { 0x41, 0x00 };
                }
                else if (tstrAPI == NoiseControlEnum.NoiseLine_1_6M)
                {
                    // The NoiseLine values, including NoiseLine_Disable further down, share the
                    // leading 0x4A and differ only in the second byte: 0x01, 0x02 or 0x00.
                    wBuffer = new byte[] { 0x4A, 0x01 };
                }
                else if (tstrAPI == NoiseControlEnum.NoiseLine_600K)
                {
                    wBuffer = new byte[] { 0x4A, 0x02 };
                }
                else if (tstrAPI == NoiseControlEnum.BUS_IDLE_600k_TimeAdj)
                {
                    // A five-byte command, unlike the two-byte NoiseLine group it sits among; its
                    // length must stay five for WriteReg to send every argument.
                    wBuffer = new byte[] { 0x52, 0x00, 0x00, 0xC3, 0x01 };
                }
                else if (tstrAPI == NoiseControlEnum.NoiseLine_Disable)
                {
                    wBuffer = new byte[] { 0x4A, 0x00 };
                }
                else if (tstrAPI == NoiseControlEnum.BaudRate_270K)
                {
                    // The four baud-rate values send 0x4D 0x01 followed by a rate byte.
                    // BaudRate_Disable sends 0x4D 0x00 0x00, so the length stays three bytes in
                    // every case.
                    wBuffer = new byte[] { 0x4D, 0x01, 0x16 };
                }
                else if (tstrAPI == NoiseControlEnum.BaudRate_284K)
                {
                    wBuffer = new byte[] { 0x4D, 0x01, 0x15 };
                }
                else if (tstrAPI == NoiseControlEnum.BaudRate_300K)
                {
                    wBuffer = new byte[] { 0x4D, 0x01, 0x14 };
                }
                else if (tstrAPI == NoiseControlEnum.BaudRate_330K)
                {
                    wBuffer = new byte[] { 0x4D, 0x01, 0x12 };
                }
                else if (tstrAPI == NoiseControlEnum.BaudRate_Disable)
                {
                    wBuffer = new byte[] { 0x4D, 0x00, 0x00 };
                }
                else if (tstrAPI == NoiseControlEnum.BUS_IDLE_Enable1)
                {
                    wBuffer = new byte[] { 0x4B, 0x01 };
                }
                else if (tstrAPI == NoiseControlEnum.BUS_IDLE_Disable1)
                {
                    wBuffer = new byte[] { 0x4B, 0x00 };
                }
                else if (tstrAPI == NoiseControlEnum.Enable_GroupNosie)
                {
                    // The 0x51 group selects one of four settings by its second byte, 0x00 through
                    // 0x03, across this branch and the next three.
                    wBuffer = new byte[] { 0x51, 0x00 };
                }
                else if (tstrAPI == NoiseControlEnum.Enable_BusIdleNosie2)
                {
                    wBuffer = new byte[] { 0x51, 0x01 };
                }
                else if (tstrAPI == NoiseControlEnum.Calibrate_G2)
                {
                    wBuffer = new byte[] { 0x51, 0x02 };
                }
                else if (tstrAPI == NoiseControlEnum.Calibrate_G2_Vref)
                {
                    wBuffer = new byte[] { 0x51, 0x03 };
                }
                else if (tstrAPI == NoiseControlEnum.CalibrateSW_En_G2)
                {
                    wBuffer = new byte[] { 0x55, 0x01 };
                }
                else if (tstrAPI == NoiseControlEnum.CalibrateSW_Dis_G2)
                {
                    wBuffer = new byte[] { 0x55, 0x00 };
                }
                else if (tstrAPI == NoiseControlEnum.NoiseLineG2_750K)
                {
                    // The four G2 noise-line commands share one 13-byte layout. Index 2 is 0x01
                    // for the 750K variants and 0x02 for the 5M variants. The disable variants put
                    // 00 40 00 40 at indices 7 to 10 where the enable variants carry their own
                    // values.
                    wBuffer = new byte[] { 0x5B, 0x0C, 0x01, 0x00, 0x01, 0x20, 0x00, 0x61, 0x47, 0x41, 0xEB, 0xC0, 0x00 };
                }
                else if (tstrAPI == NoiseControlEnum.NoiseLineG2_5M)
                {
                    wBuffer = new byte[] { 0x5B, 0x0C, 0x02, 0x00, 0x01, 0x20, 0x00, 0x12, 0x51, 0x44, 0x44, 0xC0, 0x00 };
                }
                else if (tstrAPI == NoiseControlEnum.DisableNoiseLineG2_750K)
                {
                    wBuffer = new byte[] { 0x5B, 0x0C, 0x01, 0x00, 0x01, 0x20, 0x00, 0x00, 0x40, 0x00, 0x40, 0xC0, 0x00 };
                }
                else if (tstrAPI == NoiseControlEnum.DisableNoiseLineG2_5M)
                {
                    wBuffer = new byte[] { 0x5B, 0x0C, 0x02, 0x00, 0x01, 0x20, 0x00, 0x00, 0x40, 0x00, 0x40, 0xC0, 0x00 };
                }
                else if (tstrAPI == NoiseControlEnum.Noise_1_6M_Pk_pk)
                {
                    // The 0x41 in the last byte is a default. It is replaced by NoiseCalData[3]
                    // only when the calibration list has more than three entries, so a short or
                    // empty list still yields a valid command.
                    wBuffer = new byte[] { 0x49, 0x9C, 0x02, 0x00, 0x41 };
                    // The Count > 3 test is exactly the condition under which index 3 exists. For
                    // example, a list of four entries passes and its fourth entry is sent; a list
                    // of three keeps 0x41.
                    if (PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData.Count > 3) wBuffer[4] = PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[3];
                }
                else if (tstrAPI == NoiseControlEnum.BIST_Rise_time_adj)
                {
                    // Same override pattern with default 0xF0, taking calibration index 4. A list
                    // of exactly four entries keeps 0xF0 here while it still supplies the 1.6M
                    // peak-to-peak value above.
                    wBuffer = new byte[] { 0x49, 0x9E, 0x02, 0x00, 0xF0 };
                    if (PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData.Count > 4) wBuffer[4] = PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[4];
                }
                else if (tstrAPI == NoiseControlEnum.BUSIDLE_Pk_Pk_Adj)
                {
                    // Same opcode and register bytes as BIST_Rise_time_adj; only the default 0xF5
                    // and the calibration index (8, needing at least nine entries) differ.
                    wBuffer = new byte[] { 0x49, 0x9E, 0x02, 0x00, 0xF5 };
                    if (PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData.Count > 8) wBuffer[4] = PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[8];
                }
                else if (tstrAPI == NoiseControlEnum.Enable_Gen1)
                {
                    // The Gen enable and disable commands share the 0x49 0x9C 0x02 0x00 prefix
                    // used by Noise_1_6M_Pk_pk and differ only in the last byte. They take no
                    // calibration override.
                    wBuffer = new byte[] { 0x49, 0x9C, 0x02, 0x00, 0x40 };
                }
                else if (tstrAPI == NoiseControlEnum.Enable_Gen2)
                {
                    wBuffer = new byte[] { 0x49, 0x9C, 0x02, 0x00, 0x00 };
                }
                else if (tstrAPI == NoiseControlEnum.Disable_Gen1)
                {
                    wBuffer = new byte[] { 0x49, 0x9C, 0x02, 0x00, 0x20 };
                }
                else if (tstrAPI == NoiseControlEnum.Disable_Gen2)
                {
                    wBuffer = new byte[] { 0x49, 0x9C, 0x02, 0x00, 0x20 };
                }

                // WriteReg's result becomes the method's result. The label string identifies the
                // caller in WriteReg's handling, and the byte count is taken from the array chosen
                // above.
                bResult = WriteReg(dest, sub_dest, wBuffer, wBuffer.Length, "Set_NoiseParameters");
                // The pause runs whether or not the write succeeded, so callers that chain several
                // noise settings get spacing between commands either way. If WriteReg throws, the
                // pause is skipped and the catch runs instead.
                if (reduceDelay)
                    System.Threading.Thread.Sleep(10);
                else
                    System.Threading.Thread.Sleep(30);

            }
            catch (Exception ex)
            {
                // Any exception, including one raised inside WriteReg, turns into a false return
                // after logging; nothing is rethrown to the caller.
                bResult = false;
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> Set_Noiseparameters()" + ex);
            }
            return bResult;
        }

        /// <summary>
        /// Sends one fixed five-byte 0x49 command with no parameters and no calibration lookup,
        /// then waits 30 ms. It returns WriteReg's result, or false if an exception is caught.
        /// </summary>
        public bool Set_Noise_Parameters_PP_1()
        {
            bool bResult = false;
            byte dest = DEST_CONFIG;    // Controller
            byte sub_dest = 0x00;
            byte[] wBuffer = new byte[1];
            try
            {
                // Uses the same 0x49 opcode and five-byte shape as the peak-to-peak commands in
                // Set_NoiseParameters, but with its own register bytes and value.
                wBuffer = new byte[] { 0x49, 0x5E, 0x02, 0x00, 0x50 };
                bResult = WriteReg(dest, sub_dest, wBuffer, wBuffer.Length, "Set_Noise_Parameters_PP_1");
                System.Threading.Thread.Sleep(30);
            }
            catch (Exception ex)
            {
                bResult = false;
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> Set_Noise_Parameters_PP_1()" + ex);
            }
            return bResult;
        }
        /// <summary>
        /// A companion to Set_Noise_Parameters_PP_1 with the same flow: one fixed five-byte write,
        /// a 30 ms pause, and false on any caught exception.
        /// </summary>
        public bool Set_Noise_Parameters_PP_2()
        {
            bool bResult = false;
            byte dest = DEST_CONFIG;    // Controller
            byte sub_dest = 0x00;
            byte[] wBuffer = new byte[1];
            try
            {                
                // Differs from PP_1 only in the second and last bytes; the opcode, the 0x02 and
                // the 0x00 are the same.
                wBuffer = new byte[] { 0x49, 0x5C, 0x02, 0x00, 0xE0 };
                bResult = WriteReg(dest, sub_dest, wBuffer, wBuffer.Length, "Set_Noise_Parameters_PP_2");
                System.Threading.Thread.Sleep(30);
            }
            catch (Exception ex)
            {
                bResult = false;
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> Set_Noise_Parameters_PP_2()" + ex);
            }
            return bResult;
        }
        /// <summary>
        /// Third of the fixed peak-to-peak writes. Same flow as the other two, but its payload is
        /// six bytes long.
        /// </summary>
        public bool Set_Noise_Parameters_PP_3()
        {
            bool bResult = false;
            byte dest = DEST_CONFIG;    // Controller
            byte sub_dest = 0x00;
            byte[] wBuffer = new byte[1];
            try
            {                
                // Six bytes here, one more than PP_1 and PP_2, and the 0x03 in the third position
                // differs from their 0x02. The array length passed to WriteReg covers the extra
                // byte.
                wBuffer = new byte[] { 0x49, 0x24, 0x03, 0x38, 0xCE, 0xFF };
                bResult = WriteReg(dest, sub_dest, wBuffer, wBuffer.Length, "Set_Noise_Parameters_PP_3");
                System.Threading.Thread.Sleep(30);
            }
            catch (Exception ex)
            {
                bResult = false;
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> Set_Noise_Parameters_PP_3()" + ex);
            }
            return bResult;
        }

        /// <summary>
        /// Set the Controller Index in GUI (for massively parallel testing)
        /// </summary>
        /// <param name="ControllerNo">Controller Index from GUI</param>
        public void Set_ControllerIndex(int ControllerNo)
        {
            try
            {
                // Setting and clamping happen under the shared selection lock, so code that reads
                // Controller_Index under the same lock never sees a negative value between the two
                // steps.
                lock (DataStreamService.SelectionLock)
                {
                    FWAppObj.FWHost.Controller_Index = ControllerNo;

                    // Negative indices are clamped to 0; for example, -3 from the GUI becomes 0.
                    // There is no upper bound check here.
                    if (FWAppObj.FWHost.Controller_Index < 0)
                        FWAppObj.FWHost.Controller_Index = 0;
                }
            }
            catch (Exception ex)
            {
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> Set_ControllerIndex()" + ex);
            }
        }

        /// <summary>
        /// Set the IP address of controller
        /// </summary>
        /// <param name="ipadd">IP address as string</param>
        public void Set_IPaddress(string ipadd)
        {
            try
            {
                byte[] wBuffer;
                wBuffer = new byte[20];
                wBuffer[0] = 0xFD;
                wBuffer[1] = 0x00;

                // ASCII encoding gives one byte per character of a dotted address. A null string
                // makes GetBytes throw ArgumentNullException, which the catch logs, and nothing is
                // sent.
                byte[] IPBytes = Encoding.ASCII.GetBytes(ipadd);
                // Only 18 bytes fit after the header. A string longer than 18 characters throws
                // IndexOutOfRangeException partway through the copy, and because the link calls
                // come after this loop nothing is written.
                for (int i = 0; i < IPBytes.Length; i++)
                {
                    wBuffer[i + 2] = IPBytes[i];
                }
                // This goes over the USB link rather than WriteReg. The link is initialised on
                // every call before the block write, so the write does not depend on earlier link
                // state.
                BrivatraUsbLink_C2.InitilizeLink();
                BrivatraUsbLink_C2.Write_Blk(wBuffer);
                // One-second pause after sending the address, far longer than the pauses used by
                // the register writes in this class.
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> Set_IPaddress()" + ex);
            }
        }

        /// <summary>
        /// Configure the Microcontroller/FPGA for the various operation.
        /// </summary>
        /// <param name="tMode">Values can be taken from ControllerConfigEnum</param>
        /// <returns>True on successful configuration</returns>
        public bool SetControllerConfiguration(ControllerConfigEnum tMode)
        {
            // Stays false if an exception is thrown before WriteReg assigns it. The early-return
            // branches below bypass it and return their callee's result directly.
            bool bResult = false;
            try
            {
                byte dest = DEST_CONFIG;
                byte sub_dest = 0x0;
                // One-byte placeholder. Modes that send a bare command byte overwrite only index 0
                // and keep this length of one. An unmatched mode sends a single zero byte; the
                // tester's role and contract modes take theirs from PD_Controller.Modes.cs.
                byte[] wBuffer = new byte[1];

                #region Modes
                // The chain is checked in order and the first match wins. Some branches compare
                // the raw integer value of tMode (128 to 131) rather than a named member, so those
                // values are matched even when no branch names them. Several different modes send
                // identical bytes, for example 5A 00 00 00 00.
                if (tMode == ControllerConfigEnum.PC_BLOCK_MODE)
                {
                    // The 0x14 group (PC block, run command, run data, run core, and later the LS
                    // tester TB, GROUP_3_HV and PO test modes) differs only by its second byte.
                    wBuffer = new byte[] { 0x14, 0x00 };
                }
                else if (tMode == ControllerConfigEnum.RUN_COMMAND_MODE)
                {
                    wBuffer = new byte[] { 0x14, 0x03 };
                }
                else if (tMode == ControllerConfigEnum.RUN_DATA_MODE)
                    wBuffer = new byte[] { 0x14, 0x04 };
                else if (tMode == ControllerConfigEnum.RUN_CORE_MODE)
                    wBuffer = new byte[] { 0x14, 0x05 };
                else if (tMode == ControllerConfigEnum.RUN_PD2_MODE)
                    wBuffer[0] = 0x10;
                else if (tMode == ControllerConfigEnum.RUN_PD3_MODE)
                    wBuffer[0] = 0x11;
                else if (tMode == ControllerConfigEnum.RUN_PD3_EXT_MODE)
                    wBuffer[0] = 0x12;
                else if (tMode == ControllerConfigEnum.RUN_CBL_PLUG_MODE)
                    wBuffer[0] = 0x0E;
                else if (tMode == ControllerConfigEnum.DEV_ONLY_PD2_MODE)
                    wBuffer = new byte[] { 0x17, 0x00 };
                else if (tMode == ControllerConfigEnum.DEV_ONLY_PD3_MODE)
                    wBuffer = new byte[] { 0x17, 0x01 };
                else if (tMode == ControllerConfigEnum.DEV_ONLY_PD3_EXT_MODE)
                    wBuffer = new byte[] { 0x17, 0x02 };
                else if (tMode == ControllerConfigEnum.DEV_ONLY_CBL_PLUG_MODE)
                    wBuffer = new byte[] { 0x17, 0x03 };
                else if (tMode == ControllerConfigEnum.DEV_ONLY_PD2_CABLE_MODE)
                    wBuffer = new byte[] { 0x18, 0x00 };
                else if (tMode == ControllerConfigEnum.DEV_ONLY_PD2_NO_CABLE_MODE)
                    wBuffer = new byte[] { 0x18, 0x01 };
                else if (tMode == ControllerConfigEnum.DEV_ONLYPD2_NO_CABLE_HARDRESET_MODE)
                    wBuffer = new byte[] { 0x18, 0x04 };
                else if (tMode == ControllerConfigEnum.DEV_ONLY_PD2_NOCABLE_EXT)
                    wBuffer = new byte[] { 0x18, 0x02 };
                else if (tMode == ControllerConfigEnum.LOOPBACK_MODE)
                    wBuffer = new byte[] { 0x18, 0x05 };
                // Attach / detach events of the manual control page: the raw 18 01 / 18 00 commands.
                else if (tMode == ControllerConfigEnum.Event_AttachToC2Port)
                    return SetControllerAttach();
                else if (tMode == ControllerConfigEnum.Event_DetachFromC2Port)
                    return SetControllerDetach();
                else if (tMode == ControllerConfigEnum.LS_TESTER_CC2_MODE)
                    wBuffer = new byte[] { 0x1C, 0x0B };
                else if (tMode == ControllerConfigEnum.CTRL_ONLY_PD2_MODE)
                    wBuffer = new byte[] { 0x19, 0x00 };
                else if (tMode == ControllerConfigEnum.CTRL_ONLY_PD3_MODE)
                    wBuffer = new byte[] { 0x19, 0x01 };
                else if (tMode == ControllerConfigEnum.CTRL_ONLY_PD3_EXT_MODE)
                    wBuffer = new byte[] { 0x19, 0x02 };
                else if (tMode == ControllerConfigEnum.CTRL_ONLY_PD2_FRS_MODE)
                    wBuffer = new byte[] { 0x1A, 0x00 };
                else if (tMode == ControllerConfigEnum.CTRL_ONLY_PD2_FRS_SILENT_MODE)
                    wBuffer = new byte[] { 0x1A, 0x01 };
                else if (tMode == ControllerConfigEnum.CTRL_ONLY_PD2_FRS_MSG_ABORT_MODE)
                    wBuffer = new byte[] { 0x1A, 0x02 };        
                else if (tMode == ControllerConfigEnum.CTRL_ONLY_PD3_FRS_SILENT_MODE)
                    wBuffer = new byte[] { 0x1B, 0x03 };        
                else if (tMode == ControllerConfigEnum.CBL_ONLY_MODE)
                    wBuffer = new byte[] { 0x1C, 0x06 };
                else if (tMode == ControllerConfigEnum.LS_TESTER_MODE)
                    wBuffer = new byte[] { 0x1C, 0x0A };
                else if (tMode == ControllerConfigEnum.CBL_PLUG_R_CHK_MODE)
                    wBuffer = new byte[] { 0x1D, 0x00 };
                else if (tMode == ControllerConfigEnum.CBL_PLUG_NO_R_CHK_MODE)
                    wBuffer = new byte[] { 0x1D, 0x01 };
                else if (tMode == ControllerConfigEnum.CBL_PLUG_DR_SWAP)
                    wBuffer = new byte[] { 0x1D, 0x02 };
                else if (tMode == ControllerConfigEnum.CBL_ONLY_PD3_MODE)
                    wBuffer = new byte[] { 0x1D, 0x06 };
                else if (tMode == ControllerConfigEnum.FIRST_PDO_MODE)
                    wBuffer = new byte[] { 0x60, 0x00 };
                else if (tMode == ControllerConfigEnum.NO_PDO_MODE)
                    wBuffer = new byte[] { 0x60, 0x01 };
                else if (tMode == ControllerConfigEnum.SECOND_PDO_MODE)
                    wBuffer = new byte[] { 0x60, 0x02 };
                else if (tMode == ControllerConfigEnum.THIRD_PDO_MODE)
                    wBuffer = new byte[] { 0x60, 0x03 };
                else if (tMode == ControllerConfigEnum.SOFT_RESET_ERROR_MODE)
                    wBuffer = new byte[] { 0x5A, 0x08, 0x00, 0x00, 0x10 };
                else if (tMode == ControllerConfigEnum.SOFT_RESET_PASS_MODE)
                    wBuffer = new byte[] { 0x5A, 0x00, 0x00, 0x00, 0x00 };
                else if (tMode == ControllerConfigEnum.DISABLE_AUTO_SOFT_RESET)
                    wBuffer = new byte[] { 0x5A, 0x09, 0x00, 0x00, 0x00 };
                else if (tMode == ControllerConfigEnum.DATA_ROLE_SWAP_INITIATE_FAIL)
                    wBuffer = new byte[] { 0x5A, 0x01, 0x00, 0x00, 0x10 };
                else if (tMode == ControllerConfigEnum.FRS_ENABLE)
                    wBuffer = new byte[] { 0x5A, 0x00, 0x00, 0x00, 0x10 };
                else if (tMode == ControllerConfigEnum.ENABLE_AUTO_SOFT_RESET)
                    wBuffer = new byte[] { 0x5A, 0x00, 0x00, 0x00, 0x00 };
                else if (tMode == ControllerConfigEnum.FRS_DISABLE)
                    wBuffer = new byte[] { 0x5A, 0x00, 0x01, 0x00, 0x00 };
                else if (tMode == ControllerConfigEnum.SOFTRESET_SCAP)
                    wBuffer = new byte[] { 0x5A, 0x00, 0x00, 0x00, 0x00 };
                else if (tMode == ControllerConfigEnum.USB_VBUS_5V)
                    wBuffer = new byte[] { 111, 2 };
                else if (tMode == ControllerConfigEnum.REQUEST_FRS_SUPPORT)
                    wBuffer = new byte[] { 0x5A, 0x00, 0x04, 0x00, 0x00 };
                else if (tMode == ControllerConfigEnum.ACK_MODE)
                    wBuffer = new byte[] { 0x16, 0x17, 0x00 };
                else if (tMode == ControllerConfigEnum.HR_AMSINTERRUPT)
                    wBuffer = new byte[] { 112 };
                else if (tMode == ControllerConfigEnum.CBL_PLUG_FRS_MODE)
                {
                    // Branches that need more than one statement use braces; the bytes are still a
                    // fixed array chosen by mode.
                    wBuffer = new byte[] { 0x1F, 0x01 };
                }
                else if (tMode == ControllerConfigEnum.CBL_PLUG_FRS_SILENT_MODE)
                {
                    wBuffer = new byte[] { 0x1D, 0x08 };
                }
                else if (tMode == ControllerConfigEnum.BIST_CARRIER_2)
                {
                    wBuffer = new byte[] { 0x1F, 0x01 };
                }
                else if (tMode == ControllerConfigEnum.ACC_DEVICE_MODE)
                {
                    // ACC_DEVICE_MODE and COMBINED_UUT_CABLE_MODE extend the 0x1D family, whose
                    // second byte otherwise spans 0x00 to 0x08 in the branches above.
                    wBuffer = new byte[] { 0x1D, 0x09 };
                }
                else if (tMode == ControllerConfigEnum.COMBINED_UUT_CABLE_MODE)
                {
                    wBuffer = new byte[] { 0x1D, 0x0A };
                }
                else if (tMode == ControllerConfigEnum.COMPLIANCE_UUT_MODE)
                {
                    wBuffer = new byte[] { 0x1F, 0x02 };
                }
                else if (tMode == ControllerConfigEnum.CBL_PLUG_FRS_MSG_DISCARD_MODE)
                    wBuffer = new byte[] { 0x1E, 0x0E };
                else if (tMode == ControllerConfigEnum.CBL_PLUG_VCONN_SWAP)
                    wBuffer = new byte[] { 0x1F, 0x03 };
                else if (tMode == ControllerConfigEnum.FB_PD2_MODE)
                    wBuffer = new byte[] { 0x1E, 0x0E };
                else if (tMode == ControllerConfigEnum.ACC_CABLE_MODE)
                {
                    wBuffer = new byte[] { 0x1D, 0x05 };
                }
                else if (tMode == ControllerConfigEnum.CBL_EN_VCONN_UUT_MODE)
                {
                    // The VCONN enable commands for cable and UUT are single bytes, 0x36 and 0x37,
                    // so wBuffer.Length is 1 for them.
                    wBuffer = new byte[] { 0x36 };
                }
                else if (tMode == ControllerConfigEnum.UUT_EN_VCONN_CABLE_MODE)
                {
                    wBuffer = new byte[] { 0x37 };
                }
                else if (tMode == ControllerConfigEnum.TESTER_VBUS_NORMAL)
                {
                    // The tester VBUS modes do not write a buffer here. They return early through
                    // the Gen2 helper when the host application type is PD, and through the other
                    // helper otherwise, so ModeCommand, WriteReg and the trailing delay are
                    // skipped for them.
                    if (FWAppObj.FWHost.ApplicationType == AppType.PD)
                        return SetTesterVBUSVoltageForGen2(0, 0, 00);
                    else
                        return SetTesterVBUSVoltage(0, 0, 00);
                }
                else if (tMode == ControllerConfigEnum.TESTER_VBUS_5V)
                {
                    // The same PD versus non-PD split as TESTER_VBUS_NORMAL. The second argument
                    // is the voltage named by the mode, and the third is 1 for all three fixed
                    // voltages, whereas NORMAL passes 0 for both.
                    if (FWAppObj.FWHost.ApplicationType == AppType.PD)
                    {
                        // 00 is simply the integer literal 0, the same first argument the non-PD
                        // helper receives.
                        return SetTesterVBUSVoltageForGen2(00, 5, 1);
                    }
                    else
                    {
                        return SetTesterVBUSVoltage(0, 5, 1);
                    }
                }
                else if (tMode == ControllerConfigEnum.TESTER_VBUS_12V)
                {
                    // Same pattern as TESTER_VBUS_5V, with 12 as the second argument.
                    if (FWAppObj.FWHost.ApplicationType == AppType.PD)
                        return SetTesterVBUSVoltageForGen2(00, 12, 1);
                    else
                        return SetTesterVBUSVoltage(0, 12, 1);
                }
                else if (tMode == ControllerConfigEnum.TESTER_VBUS_20V)
                {
                    // Same pattern, with 20 as the second argument; this is the last early-return
                    // branch before the plain byte commands resume.
                    if (FWAppObj.FWHost.ApplicationType == AppType.PD)
                        return SetTesterVBUSVoltageForGen2(00, 20, 1);
                    else
                        return SetTesterVBUSVoltage(0, 20, 1);
                }
                else if (tMode == ControllerConfigEnum.Uut_En_VBUS)
                    wBuffer = new byte[] { 40 };
                else if (tMode == ControllerConfigEnum.Pwr_Src_SR)
                    wBuffer = new byte[] { 41 };
                else if (tMode == ControllerConfigEnum.Src_Cap_Req_Pass)
                    wBuffer = new byte[] { 42 };
                else if (tMode == ControllerConfigEnum.Src_Cap_Req_Fail)
                    wBuffer = new byte[] { 43 };
                else if (tMode == ControllerConfigEnum.Start_BCL_SRC)
                    wBuffer = new byte[] { 60, 1 };
                else if (tMode == ControllerConfigEnum.Start_BCL_SNK_Standby)
                    wBuffer = new byte[] { 60, 0 };
                else if (tMode == ControllerConfigEnum.REQUEST_PD3_HARD_RESET_WO_ACK)
                    wBuffer = new byte[] { 0x2D };
                else if (tMode == ControllerConfigEnum.START_VCONN_SWAP_WO_ACK)
                    wBuffer = new byte[] { 46 };
                else if (tMode == ControllerConfigEnum.REQUEST_SRC_IN_PDO2)
                    wBuffer = new byte[] { 47 };
                else if (tMode == ControllerConfigEnum.REQUEST_SRC_IN_PDO3)
                    wBuffer = new byte[] { 48 };
                else if (tMode == ControllerConfigEnum.CHECK_DR_SWAP_SUPPORT)
                    wBuffer = new byte[] { 0x43, 0x01 };
                else if (tMode == ControllerConfigEnum.CHECK_DR_SWAP_SUPPORT_FAIL)
                    wBuffer = new byte[] { 0x43, 0x00 };
                else if (tMode == ControllerConfigEnum.CHECK_DR_SWAP_SUPPORT_HOSTONLY)
                    wBuffer = new byte[] { 0x43, 0x01, 0x01 };
                else if (tMode == ControllerConfigEnum.CHECK_DR_SWAP_SUPPORT_HOSTONLY_FAIL)
                    wBuffer = new byte[] { 0x43, 0x00, 0x01 };
                else if (tMode == ControllerConfigEnum.PD3_AMS_INTERRUPT)
                    wBuffer = new byte[] { 0x62 };
                else if (tMode == ControllerConfigEnum.REQUEST_SRC_IN_PDO_FLE_2)
                    wBuffer = new byte[] { 0x63, 0x01 };
                else if (tMode == ControllerConfigEnum.REQUEST_SRC_IN_PDO_FLE_1)
                    wBuffer = new byte[] { 0x63, 0x00 };
                else if (tMode == ControllerConfigEnum.DATA_ROLE_SWAP_INITIATE_PASS)
                    wBuffer = new byte[] { 0x53 };
                else if (tMode == ControllerConfigEnum.DATA_ROLE_SWAP_ACCEPT_PASS)
                    wBuffer = new byte[] { 0x54 };
                else if (tMode == ControllerConfigEnum.FRS)
                    wBuffer = new byte[] { 0x58 };
                else if (tMode == ControllerConfigEnum.HRESET_WITHOUT_SCAP)
                    wBuffer = new byte[] { 0x64, 0x01 };
                else if (tMode == ControllerConfigEnum.SRESET_AFTER_SCAP_ONLY)
                    wBuffer = new byte[] { 0x64, 0x00 };
                else if (tMode == ControllerConfigEnum.VALID_COMM_WRONG_MSG)
                    wBuffer = new byte[] { 0x57, 0x01 };
                else if (tMode == ControllerConfigEnum.INVALID_COMM_WRONG_MSG)
                    wBuffer = new byte[] { 0x57, 0x00 };
                else if (tMode == ControllerConfigEnum.S_BIST_CARRIER_2)
                    wBuffer = new byte[] { 0x61 };
                else if (tMode == ControllerConfigEnum.VALID_COMM)
                    wBuffer = new byte[] { 0x43, 0x01 };
                else if (tMode == ControllerConfigEnum.INVALID_COMM)
                    wBuffer = new byte[] { 0x43, 0x00 };
                else if (tMode == ControllerConfigEnum.SRESET_SEND_RECV_NO_RESP)
                    wBuffer = new byte[] { 0x5A, 0x00, 0x00, 0x00, 0x00 };
                else if (tMode == ControllerConfigEnum.SOFTRESET_SCAP_ACCEPT)
                    wBuffer = new byte[] { 0x5A, 0x00, 0x00, 0x00, 0x10 };
                else if (tMode == ControllerConfigEnum.LS_TESTER_TB_MODE)
                    wBuffer = new byte[] { 0x14, 0x0A };
                else if (tMode == ControllerConfigEnum.GROUP_3_HV)
                    wBuffer = new byte[] { 0x14, 0x0B };
                else if (tMode == ControllerConfigEnum.LINK_PING_SPEED_HR_MODE)
                    wBuffer = new byte[] { 0x18, 0x09 };
                else if (tMode == ControllerConfigEnum.PD2_VBUS_EN_BACK_NORMAL)
                    wBuffer = new byte[] { 111, 1 };
                else if (tMode == ControllerConfigEnum.PD2_VBUS_EN_BACK_OVERLOAD)
                    wBuffer = new byte[] { 111, 2 };
                else if (tMode == ControllerConfigEnum.USB_VBUS_DEFAULT)
                    wBuffer = new byte[] { 111, 1 };
                else if (tMode == ControllerConfigEnum.USB_VBUS_12V)
                    wBuffer = new byte[] { 111, 3 };
                else if (tMode == ControllerConfigEnum.USB_VBUS_9V)
                    wBuffer = new byte[] { 111, 4 };
                else if (tMode == ControllerConfigEnum.USB_VBUS_15V)
                    wBuffer = new byte[] { 111, 5 };
                else if ((int)tMode == 129)
                    wBuffer = new byte[] { 111, 5 };
                else if ((int)tMode == 130)
                    wBuffer = new byte[] { 111, 6 };
                else if ((int)tMode == 131)
                    wBuffer = new byte[] { 111, 7 };
                else if (tMode == ControllerConfigEnum.USB_ALLOW_VCONN_PWR_CYCLE)
                    wBuffer = new byte[] { 101, 2, 130 };
                else if (tMode == ControllerConfigEnum.SEND_DATA_FRAME)
                    wBuffer = new byte[] { 0x3F, 0x01 };
                else if (tMode == ControllerConfigEnum.HPD_ASSERT)
                    wBuffer = new byte[] { 0x40 };
                else if (tMode == ControllerConfigEnum.REQUEST_SRC_IN_PPS)
                    wBuffer = new byte[] { 62, 2 };
                else if (tMode == ControllerConfigEnum.START_BCL_SRC_ONLY)
                    wBuffer = new byte[] { 57 };
                else if (tMode == ControllerConfigEnum.USB_HOSTPORT_EXIT_1)
                    wBuffer = new byte[] { 0x36, 0x00, 0x00, 0x01 };
                else if ((int)tMode == 128)
                    wBuffer = new byte[] { 0xB6, 0x00, 0x00, 0x01 };
                else if (tMode == ControllerConfigEnum.USB_HOSTPORT_EXIT_0)
                    wBuffer = new byte[] { 0x36, 0x00, 0x00, 0x00 };
                else if (tMode == ControllerConfigEnum.PO_TEST_MODE)
                    wBuffer = new byte[] { 0x14, 0x0C };
                else if (tMode == ControllerConfigEnum.SKIP_FIRMWARE)
                    wBuffer = new byte[] { 0x6B, 0x01, 0x03, 0x01, 0x40 };
                else if (tMode == ControllerConfigEnum.SKIP_MINFS)
                    wBuffer = new byte[] { 0x6B, 0x01, 0x03, 0x01, 0x30 };
                else if (tMode == ControllerConfigEnum.STUCK_TYPECA)
                    wBuffer = new byte[] { 41 };
                else if (tMode == ControllerConfigEnum.NORESPONSE_USBDEV)
                    wBuffer = new byte[] { 28, 0 };
                else if (tMode == ControllerConfigEnum.SUBMISSIVE_USBDEV)
                    wBuffer = new byte[] { 28, 7 };
                else if (tMode == ControllerConfigEnum.SLOW_USBDEV)
                    wBuffer = new byte[] { 28, 6 };

                //*******Spoof mode***********
                else if (tMode == ControllerConfigEnum.SPOOF_MODE_TS07)
                    wBuffer = new byte[] { 0xFE, 0x81, 0x02, 0x1c, 0x02, 0x00, 0x00, 0xFF, 0xFF };
                else if (tMode == ControllerConfigEnum.GET_SRC_SCAP_PDO1)
                    wBuffer = new byte[] { 0xFE, 0x01, 0x02, 0x60, 0x02, 0x00, 0x00, 0x03 };
                else if (tMode == ControllerConfigEnum.GET_SRC_SCAP_PDO_DEF)
                    wBuffer = new byte[] { 0xFE, 0x01, 0x02, 0x60, 0x02, 0x00, 0x00, 0x01 };//Default
                else if (tMode == ControllerConfigEnum.UUT_EN_BACK_VBUS_PDO3)
                    wBuffer = new byte[] { 0xFE, 0x01, 0x02, 0x64, 0x02, 0x00, 0x00, 0x01 };
                else if (tMode == ControllerConfigEnum.UUT_EN_BACK_VBUS_PDO2)
                    wBuffer = new byte[] { 0xFE, 0x01, 0x02, 0x64, 0x02, 0x00, 0x00, 0x03 };
                //******ACC specific for PD 2***
                else if (tMode == ControllerConfigEnum.USB1_RP_OVERRIDE_ACC)
                    wBuffer = new byte[] { 0x6B, 0x01, 0x27, 0x04, 0x06, 0x02, 0xFF, 0x5F };
                else if (tMode == ControllerConfigEnum.USB15_RP_OVERRIDE_ACC)
                    wBuffer = new byte[] { 0x6B, 0x01, 0x27, 0x04, 0x06, 0x02, 0xFF, 0x9F };
                else if (tMode == ControllerConfigEnum.STOP_SPOOFING_2)
                    wBuffer = new byte[] { 0xFE, 0x01, 0x02, 0x60, 0x02, 0x00, 0x00, 0x00 };
                #endregion Modes
                // A non-null result from ModeCommand replaces whatever the chain chose; a null
                // keeps the chain's buffer. This lets modes with no branch above still send a
                // proper command, and it also means ModeCommand can override a branch.
                wBuffer = ModeCommand(tMode) ?? wBuffer;
                // The mode's declared name is appended to the label, so each configuration write
                // is identified by mode. The result of this single write is what the method
                // returns.
                bResult = WriteReg(dest, sub_dest, wBuffer, wBuffer.Length, "Setting Controller Configuaton :" + tMode.DeclaredName());
                // Ten 1 ms sleeps give a pause of at least 10 ms after the write. The real total
                // depends on the operating system's timer resolution and can be noticeably longer.
                for (int i = 0; i < 10; i++)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, bResult is not reset here. If the exception comes
                // after WriteReg has returned true, the method still returns true.
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> SetControllerConfiguration()" + ex);
            }
            // For early-return modes this line is never reached; their result comes straight from
            // the attach, detach or VBUS helper.
            return bResult;
        }

        /// <summary>
        /// Set the streamer buffer size based on request enum passed.
        /// </summary>
        /// <param name="ethBufferSize">Values can be taken from STREAMER_BUFFER_SIZE</param>
        /// <returns>True on successful configuration</returns>
        public bool SetStreamerBufferSize(STREAMER_BUFFER_SIZE ethBufferSize)
        {
            // Stays false if an exception is thrown before the write. The catch block also sets it
            // false explicitly.
            bool bResult = false;

            try
            {
                // One-byte zero placeholder; only the default case below leaves it in place.
                byte[] wBuffer = new byte[1];
                byte dest = DEST_CONFIG;
                byte sub_dest = 0x0;
                // The active Ethernet link is fetched before the switch. If it is null, the first
                // assignment to m_databuffersize throws, the catch returns false, and nothing is
                // written to the board.
                BrivatraEthernetLink_C2 ethernetLink = GetActiveEthernetCommunication();

                // Each size sets three things together: the last command byte sent to the board,
                // the host-side data buffer size in bytes, and the ADC decode timer value. Larger
                // buffers get larger timer values. For example, DMA_Mem_Size16k sends last byte
                // 0x03, sets 16384 bytes and sets the timer to 50.
                switch (ethBufferSize)
                {
                    case STREAMER_BUFFER_SIZE.DMA_Mem_Size62k:
                        {
                            // The board command bytes are not a direct encoding of the size. 62k
                            // uses 0x05 and 32k uses 0x04, while 8k uses 0x01 and 1k uses 0x00,
                            // with 0x02 used by none of the cases.
                            wBuffer = new byte[] { 0xFE, 0x01, 0x00, 0x05, 0x05 };
                            ethernetLink.m_databuffersize = 63488;  //Max DMA address space is 63488 taken as limit checker
                            // These host-side settings are changed before WriteReg runs, so they
                            // stay changed even if the board write later fails.
                            FWAppObj.FWHost.RTDataManager.LS_ADC_DECODE_TIMER = 80;
                            break;
                        }
                    case STREAMER_BUFFER_SIZE.DMA_Mem_Size32k:
                        {
                            wBuffer = new byte[] { 0xFE, 0x01, 0x00, 0x05, 0x04 };
                            ethernetLink.m_databuffersize = 32768;
                            FWAppObj.FWHost.RTDataManager.LS_ADC_DECODE_TIMER = 60;
                            break;
                        }
                    case STREAMER_BUFFER_SIZE.DMA_Mem_Size16k:
                        {
                            wBuffer = new byte[] { 0xFE, 0x01, 0x00, 0x05, 0x03 };
                            ethernetLink.m_databuffersize = 16384;
                            FWAppObj.FWHost.RTDataManager.LS_ADC_DECODE_TIMER = 50;
                            break;
                        }
                    case STREAMER_BUFFER_SIZE.DMA_Mem_Size8k:
                        {
                            // 8k maps to command byte 0x01, 8192 bytes and a timer value of 30.
                            wBuffer = new byte[] { 0xFE, 0x01, 0x00, 0x05, 0x01 };
                            ethernetLink.m_databuffersize = 8192;
                            FWAppObj.FWHost.RTDataManager.LS_ADC_DECODE_TIMER = 30;
                            break;
                        }
                    case STREAMER_BUFFER_SIZE.DMA_Mem_Size1k:
                        {
                            // The smallest size: command byte 0x00, 1024 bytes and a timer value
                            // of 10.
                            wBuffer = new byte[] { 0xFE, 0x01, 0x00, 0x05, 0x00 };
                            ethernetLink.m_databuffersize = 1024;
                            FWAppObj.FWHost.RTDataManager.LS_ADC_DECODE_TIMER = 10;
                            break;
                        }
                    default:
                        {
                            // An unlisted size is logged through the host logger, and the buffer
                            // stays the one-byte zero placeholder. Execution still reaches the
                            // WriteReg call below, and the host buffer size and timer are left
                            // unchanged.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, string.Format("Invalid buffer size configured in the property file = {0}", ethBufferSize.DeclaredName()), DebLogIdentifier.LogAlways);
                            break;
                        }
                }

                // The label appends "K" to the enum's declared name. The write result is returned
                // unchanged after the fixed delay.
                bResult = WriteReg(dest, sub_dest, wBuffer, wBuffer.Length, "Setting Controller Configuaton :" + ethBufferSize.DeclaredName() + "K");
                // Same pause pattern as SetControllerConfiguration: ten 1 ms sleeps, at least 10
                // ms in total.
                for (int i = 0; i < 10; i++)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null Ethernet link, is logged and reported as false.
                bResult = false;
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> SetControllerConfiguration()" + ex);
            }
            return bResult;
        }
        /// <summary>
        /// Set controller to response to specified message.
        /// </summary>
        /// <param name="tMode">Controller Response</param>
        /// <returns>True if command executed successfully</returns>
        public bool SetControllerMsgResponseConf(TesterResponseConfigEnum tMode)
        {
            // Stays false unless WriteReg succeeds; the catch also resets it.
            bool bResult = false;
            try
            {
                byte dest = DEST_CONFIG;
                byte sub_dest = 0x0;
                // The five-byte zero placeholder is sent as-is for any TesterResponseConfigEnum
                // value without a branch, giving five zero bytes.
                byte[] wBuffer = new byte[5];
                #region Modes
                // All three responses use the five-byte 0x5A command that
                // SetControllerConfiguration also sends. REQUEST matches its FRS_ENABLE bytes,
                // REQUEST_SR matches SOFT_RESET_ERROR_MODE, and Reset_All matches
                // SOFT_RESET_PASS_MODE.
                if (tMode == TesterResponseConfigEnum.REQUEST)
                {
                    wBuffer = new byte[] { 0x5A, 0x00, 0x00, 0x00, 0x10 };
                }
                else if (tMode == TesterResponseConfigEnum.REQUEST_SR)
                {
                    wBuffer = new byte[] { 0x5A, 0x08, 0x00, 0x00, 0x10 };
                }
                else if (tMode == TesterResponseConfigEnum.Reset_All)
                {
                    // Reset_All sends 5A followed by four zero bytes, so this command is never all
                    // zeros, unlike the unmatched case.
                    wBuffer = new byte[] { 0x5A, 0x00, 0x00, 0x00, 0x00 };
                }
                #endregion Modes
                // Single write to the configuration destination. The fixed label does not include
                // the response chosen, and the result is returned after the 10 ms pause.
                bResult = WriteReg(dest, sub_dest, wBuffer, wBuffer.Length, "Set controller message response");
                for (int i = 0; i < 10; i++)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BeltaRex : PD_Controller -> SetControllerConfiguration()" + ex);
            }
            return bResult;
        }
    }
}
