/*
 * Builds the byte payload of a sink extended-capabilities message in a list that later calls keep
 * appending to. The configuration methods pack flags and small fields into bytes and store them in
 * fields. AddSinkCaps copies those stored values, together with its arguments, into the list, so
 * the configuration calls must come first. Bytes appear in call order, so calling
 * ExtendedHeaderConfiguration before AddSinkCaps puts the two header bytes ahead of the block. The
 * list persists until ClearDataObjects.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace NorveVo
{
    public class SinkCapabilitiesExtendedMessages
    {
        const int PDOCountLimit = 7;
        List<byte> m_SnkCapExtPowerDataObject;

        /// <summary>
        /// A scratch value shared by every configuration method; each one resets it before packing.
        /// </summary>
        uint uiData = 0;
        byte LoadStep = 0;
        byte SinkModes = 0;
        byte Compliance = 0;
        byte[] SinkLoadCharacteristics = new byte[2];

        public SinkCapabilitiesExtendedMessages()
        {
            m_SnkCapExtPowerDataObject = new List<byte>();
        }
        /// <summary>
        /// Returns the live list, so changes made by the caller change the payload.
        /// GetArrayByteData gives a copy instead.
        /// </summary>
        public List<byte> GetListOfByteData()
        {
            return m_SnkCapExtPowerDataObject;
        }
        public byte[] GetArrayByteData()
        {
            return m_SnkCapExtPowerDataObject.ToArray();
        }
        public bool ClearDataObjects()
        {
            m_SnkCapExtPowerDataObject.Clear();
            return true;
        }

        /// <summary>
        /// Each call appends 24 bytes. First come VID, PID (2 bytes each) and XID (4 bytes), all
        /// low byte first. Then come the firmware, hardware and SKEDB versions, load step, the 2
        /// load-characteristic bytes, compliance, touch temperature, battery information, sink
        /// modes and six PDP bytes. There is no size limit, so two calls yield 48 bytes. Only the
        /// low 16 bits of VID and PID are kept.
        /// </summary>
        public List<byte> AddSinkCaps(int VID, int PID, UInt32 XID, byte FWVersion, byte HWVersion, byte SKEDBVersion, byte TouchTemp, byte BatteryInformation,
                                        byte SinkMinimumPDP, byte SinkOperationalPDP, byte SinkMaximumPDP, byte eprSnkMinPDP = 0, byte eprSnkOpPDP = 0, byte eprSnkMaxPDP = 0)
        {
            try
            {

                byte[] ByteArrayVid = new byte[2];
                byte[] ByteArrayPid = new byte[2];
                byte[] ByteArrayXid = new byte[4];

                ByteArrayVid[0] = (byte)VID;
                ByteArrayVid[1] = (byte)(VID >> 8);

                ByteArrayPid[0] = (byte)PID;
                ByteArrayPid[1] = (byte)(PID >> 8);


                ByteArrayXid[0] = (byte)XID;
                ByteArrayXid[1] = (byte)(XID >> 8);
                ByteArrayXid[2] = (byte)(XID >> 16);
                ByteArrayXid[3] = (byte)(XID >> 24);

                m_SnkCapExtPowerDataObject.AddRange(ByteArrayVid);
                m_SnkCapExtPowerDataObject.AddRange(ByteArrayPid);
                m_SnkCapExtPowerDataObject.AddRange(ByteArrayXid);
                m_SnkCapExtPowerDataObject.Add(FWVersion);
                m_SnkCapExtPowerDataObject.Add(HWVersion);
                m_SnkCapExtPowerDataObject.Add(SKEDBVersion);
                m_SnkCapExtPowerDataObject.Add(LoadStep);
                m_SnkCapExtPowerDataObject.AddRange(SinkLoadCharacteristics);
                m_SnkCapExtPowerDataObject.Add(Compliance);
                m_SnkCapExtPowerDataObject.Add(TouchTemp);
                m_SnkCapExtPowerDataObject.Add(BatteryInformation);
                m_SnkCapExtPowerDataObject.Add(SinkModes);
                m_SnkCapExtPowerDataObject.Add(SinkMinimumPDP);
                m_SnkCapExtPowerDataObject.Add(SinkOperationalPDP);
                m_SnkCapExtPowerDataObject.Add(SinkMaximumPDP);
                m_SnkCapExtPowerDataObject.Add(eprSnkMinPDP);
                m_SnkCapExtPowerDataObject.Add(eprSnkOpPDP);
                m_SnkCapExtPowerDataObject.Add(eprSnkMaxPDP);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "AddSinkCaps" + ex);
            }
            return m_SnkCapExtPowerDataObject;
        }

        public byte LoadStepConfiguration(uint loadStep = 0)
        {
            try
            {

                uiData = 0;
                uiData = loadStep;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "LoadStepConfiguration" + ex);
            }
            // Values above 255 keep only their low 8 bits; for example, 300 becomes 44.
            return (LoadStep = (byte)uiData);
        }
        /// <summary>
        /// Packs overload percentage from bit 0, overload period from bit 5 and duty cycle from bit
        /// 11, with droop in bit 15. Inputs are not masked, so a value wider than its field spills
        /// into the next one. For example, 3, 5 and 2 with droop give 3 + 160 + 4096 + 32768 =
        /// 0x90A3, stored as A3 90.
        /// </summary>
        public byte[] SinkLoadCharacteristicsCongiguration(uint PercentageOverload_10percent, uint OverloadPeriod_20mS, uint DutyCycle_5percent, bool VbusVoltageDroop = false)
        {
            try
            {

                uiData = 0;
                uiData = PercentageOverload_10percent;
                uiData |= (OverloadPeriod_20mS << 5);
                uiData |= (DutyCycle_5percent << 11);
                if (VbusVoltageDroop)
                    uiData |= (1 << 15);

                SinkLoadCharacteristics[0] = (byte)uiData;
                SinkLoadCharacteristics[1] = (byte)(uiData >> 8);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkLoadCharacteristicsCongiguration" + ex);
            }
            return SinkLoadCharacteristics;
        }
        public byte ComplianceConfiguration_Sink(bool LPS = false, bool PS1 = false, bool PS2 = false)
        {
            try
            {
                uiData = 0;
                if (LPS)
                    uiData |= (1 << 0);
                if (PS1)
                    uiData |= (1 << 1);
                if (PS2)
                    uiData |= (1 << 2);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceConfiguration_Sink" + ex);
            }
            // Bit 0 is LPS, bit 1 is PS1 and bit 2 is PS2; for example, LPS plus PS2 gives 0x05.
            return (Compliance = (byte)uiData);
        }

        /// <summary>
        /// The flags map to bits 0 through 4 in parameter order; for example, VbusPowered plus
        /// BatteryPowered gives 0x0A.
        /// </summary>
        public byte SinkModeConfiguration(bool PPSChargingSupported = false, bool VbusPowered = false, bool MainsPowered = false, bool BatteryPowered = false, bool BatteryEssentiallyUnlimited = false)
        {
            try
            {

                uiData = 0;

                if (PPSChargingSupported)
                    uiData = (1 << 0);
                if (VbusPowered)
                    uiData |= (1 << 1);
                if (MainsPowered)
                    uiData |= (1 << 2);
                if (BatteryPowered)
                    uiData |= (1 << 3);
                if (BatteryEssentiallyUnlimited)
                    uiData |= (1 << 4);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SinkModeConfiguration" + ex);
            }
            return (SinkModes = (byte)uiData);
        }

        /// <summary>
        /// Appends a 2-byte little-endian header with the data size in the low 9 bits. Chunked sets
        /// bit 15.
        /// </summary>
        public bool ExtendedHeaderConfiguration(ushort datasize, bool Chunked = false)
        {
            bool ret = false;

            try
            {

                ushort uiShortData = 0;
                // Sizes above 511 keep only their low 9 bits, so 600 becomes 600 & 0x1FF = 88. A
                // 24-byte payload with Chunked set gives 0x8018, appended as 18 80. The
                // request-chunk bit stays 0.
                uiShortData |= ((ushort)(datasize & 0x1ff));
                if (Chunked)
                {
                    uiShortData |= (0 << 10);							// Request Chunk
                    uiShortData |= (1 << 15);
                }
                List<byte> ByteArray = BitConverter.GetBytes(uiShortData).ToList();
                m_SnkCapExtPowerDataObject.AddRange(ByteArray);
                ret = true;
            }
            catch (Exception ex)
            {
                // On failure nothing is appended and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }

            return ret;
        }
    }

}
