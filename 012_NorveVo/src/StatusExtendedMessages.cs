/*
 * Assembles the payload of a status extended message as a list of bytes. Each configuration method
 * packs its flags into one byte, stores it in a field and returns it. AddStatusMsg then appends
 * the internal temperature followed by those stored bytes, so the configuration calls must come
 * first or zero bytes are sent. ExtendedHeaderConfiguration appends two header bytes to the same
 * list, so the order of that call against AddStatusMsg decides where the header lands.
 * PresentInputConfiguration sets a flag that AddPresentBatteryInput needs before it reports any
 * battery bits.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorveVo
{
    public class StatusExtendedMessages
    {
        /// <summary>
        /// this class can be used to store extended messages for Status
        /// </summary>
        /// 
        List<byte> m_StatusExtDataObject;
        /// <summary>
        /// this variable can be used to store Status Messages
        /// </summary>
        /// 
        UInt32 uiData;
        /// <summary>
        /// Cached status bytes, each written by its configuration method and read by AddStatusMsg.
        /// </summary>
        byte PresentInput, EventFlags, TempStatus, PowerStatus, PresentBatteryInput, PowerStateChange;
        /// <summary>
        /// Set only by PresentInputConfiguration with an internal battery source; nothing clears
        /// it, so once true it stays true for the instance.
        /// </summary>
        bool InternalPowerState = false;
        /// <summary>
        /// The constructor for StatusExtendedMessages
        /// </summary>
        public StatusExtendedMessages()
        {
            m_StatusExtDataObject = new List<byte>();
        }
        /// <summary>
        ///  this function return Status messages as list of bytes
        /// </summary>
        /// <returns></returns>
        /// 
        public List<byte> GetListOfByteData()
        {
            return m_StatusExtDataObject;
        }

        /// <summary>
        /// It is used to clear the Data object
        /// </summary>
        /// <returns></returns>
        ///
        public Boolean ClearDataObjects()
        {
            // Empties the byte list but leaves the cached status bytes and the battery flag as
            // they were.
            m_StatusExtDataObject.Clear();
            return true;
        }

        /// <summary>
        /// Appends seven bytes in a fixed order without clearing, so a second call adds another
        /// seven after the first.
        /// </summary>
        public List<byte> AddStatusMsg(byte InternalTemperature)
        {
            m_StatusExtDataObject.Add(InternalTemperature);
            m_StatusExtDataObject.Add(PresentInput);
            m_StatusExtDataObject.Add(PresentBatteryInput);
            m_StatusExtDataObject.Add(EventFlags);
            m_StatusExtDataObject.Add(TempStatus);
            m_StatusExtDataObject.Add(PowerStatus);
            m_StatusExtDataObject.Add(PowerStateChange);

            return m_StatusExtDataObject;
        }

        public byte PresentInputConfiguration(Boolean ExternalPower = false, Boolean ExternalPowerACDC = false, Boolean InternalBatterySource = false, Boolean InternalNonBatterySource = false)
        {
            uiData = 0;

            if (ExternalPower == true)
            {
                // The AC/DC bit is set only together with external power. Example: external, AC/DC
                // and internal battery give 0x02 | 0x04 | 0x08 = 0x0E.
                uiData |= 0x02;
                if (ExternalPowerACDC == true)
                    uiData |= 0x04;
            }
            if (InternalBatterySource == true)
            {
                uiData |= 0x08;
                InternalPowerState = true;
            }
            if (InternalNonBatterySource == true)
                uiData |= 0x10;

            return PresentInput = (byte)uiData;
        }

        public byte EventFlagsConfiguration(Boolean OCPEvent = false, Boolean OTPEvent = false, Boolean OVPEvent = false, Boolean CFMode = false)
        {
            uiData = 0;
            // Bit 0 is never set here; OCP and OVP together give 0x0A.
            if (OCPEvent == true)
                uiData |= 0x02;
            if (OTPEvent == true)
                uiData |= 0x04;
            if (OVPEvent == true)
                uiData |= 0x08;
            if (CFMode == true)
                uiData |= 0x10;

            return EventFlags = (byte)uiData;
        }

        public byte TemperatureStatusConfiguration(UInt32 TemperatureStatus)
        {
            uiData = 0;
            // The value is shifted up by one and truncated to a byte, so 2 gives 0x04 and the top
            // bit of any input above 127 is lost.
            uiData |= (TemperatureStatus << 1);
            return TempStatus = (byte)uiData;
        }

        public byte PowerStatusConfiguration(Boolean SourcePowerLtdCableSupportedCurrent = false, Boolean SourcePowerLtdAvailability = false, Boolean SourcePowerLtdInsufficientExternalPower = false, Boolean SourcePowerLtdEventFlags = false, Boolean SourcePowerLtdTemperature = false)
        {
            uiData = 0;
            if (SourcePowerLtdCableSupportedCurrent == true)
                uiData |= 0x02;
            if (SourcePowerLtdAvailability == true)
                uiData |= 0x04;
            if (SourcePowerLtdInsufficientExternalPower == true)
                uiData |= 0x08;
            // Bit 4 also needs EventFlags to be non-zero, so EventFlagsConfiguration has to run
            // before this for that flag to have any effect.
            if ((EventFlags != 0) & (SourcePowerLtdEventFlags == true))
                uiData |= 0x10;
            if (SourcePowerLtdTemperature == true)
                uiData |= 0x20;

            return PowerStatus = (byte)uiData;
        }

        public byte AddPresentBatteryInput(Boolean isFixBat0 = false,
            Boolean isFixbat1 = false, Boolean isFixedbat2 = false, Boolean isFixedbat3 = false,
            Boolean isHoTSwpBat0 = false, Boolean isHotSwpBat1 = false, Boolean isHotSwpBat2 = false, Boolean isHotSwpBat3 = false)
        {
            try
            {
                uiData = 0x00;
                // Without an internal battery source configured beforehand, the byte stays 0
                // whatever the arguments. Fixed batteries 0 to 3 map to bits 0 to 3 and
                // hot-swappable batteries 0 to 3 to bits 4 to 7.
                if (InternalPowerState == true)
                {
                    if (isFixBat0 == true)
                    { uiData |= 0x01; }
                    if (isFixbat1 == true)
                    { uiData |= 0x02; }
                    if (isFixedbat2 == true)
                    { uiData |= 0x04; }
                    if (isFixedbat3 == true)
                    { uiData |= 0x08; }
                    if (isHoTSwpBat0 == true)
                    { uiData |= 0x10; }
                    if (isHotSwpBat1 == true)
                    { uiData |= 0x20; }
                    if (isHotSwpBat2 == true)
                    { uiData |= 0x40; }
                    if (isHotSwpBat3 == true)
                    { uiData |= 0x80; }
                }
                PresentBatteryInput = (byte)uiData;
            }
            catch (Exception PresentBatteryInputException)
            {
                // On an exception the cached byte keeps its earlier value and that value is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Incomplete, "AddPresentBatteryInput" + PresentBatteryInputException);
            }

            return PresentBatteryInput;
        }

        public byte AddPowerStateChange(byte newPowerStateValue, byte newPowerStateIndicatorValue)
        {
            try
            {
                // The state value is not masked, so values above 7 overlap the indicator bits.
                // Example: state 2, indicator 1 gives 0x02 | 0x08 = 0x0A.
                uiData = newPowerStateValue;
                uiData |= (byte)(newPowerStateIndicatorValue << 3);
                PowerStateChange = (byte)uiData;
            }
            catch (Exception PowerStateChangeException)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Incomplete, "AddPowerStateChange" + PowerStateChangeException);
            }

            return PowerStateChange;
        }

        public bool ExtendedHeaderConfiguration(ushort datasize, bool Chunked = false)
        {
            var result = false;
            try
            {
                ushort ExtHeader = 0;
                // Only the low nine bits of the size are kept, so 512 becomes 0.
                ExtHeader |= (ushort)(datasize & 0x1FF);
                if (Chunked)
                {
                    ExtHeader |= (0 << 8);
                    // Chunked sets bit 15. For example, size 7 gives 0x8007.
                    ExtHeader |= (1 << 15);
                }
                // BitConverter gives the bytes in the machine's byte order, low byte first on
                // little-endian systems, and they are appended to the payload list.
                List<byte> data = System.BitConverter.GetBytes(ExtHeader).ToList();
                m_StatusExtDataObject.AddRange(data);
                result = true;
            }
            catch (Exception ex)
            {
                // Logs the failure under the method's name; the result stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return result;
        }

    }
}
