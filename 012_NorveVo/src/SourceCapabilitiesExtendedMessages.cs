/*
 * Builds the byte payload of a source extended-capabilities message in a list. The configuration
 * methods pack flags and bit fields into bytes held in fields. AddSrcCap then appends those stored
 * bytes along with its own arguments, so configuration must happen first. AddSrcCap refuses to
 * append once the list holds seven or more bytes, so a second call fails until ClearDataObjects
 * empties the list. ExtendedHeaderConfiguration appends without that check.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace NorveVo
{
    public class SourceCapabilitiesExtendedMessages
    {
        const int PDOCountLimit = 7;
        List<byte> m_SrcCapExtPowerDataObject;

        /// <summary>
        /// A shared scratch value; every configuration method starts by resetting it.
        /// </summary>
        uint uiData = 0;
        byte Voltage_Reg =0;
        byte Compliance = 0;
        byte Touch_Current = 0;
        byte SourceInputs = 0;
        byte[] Peak_Current1 = new byte[2];
        byte[] Peak_Current2 = new byte[2];
        byte[] Peak_Current3 = new byte[2];

        public SourceCapabilitiesExtendedMessages()
        {
            m_SrcCapExtPowerDataObject = new List<byte>();
        }
        public List<byte> GetListOfByteData()
        {
            return m_SrcCapExtPowerDataObject;
        }

        public bool ClearDataObjects()
        {
            m_SrcCapExtPowerDataObject.Clear();
            return true;
        }

        /// <summary>
        /// Appends 25 bytes. First come VID and PID (2 bytes each) and XID (4 bytes), low byte
        /// first, then the firmware and hardware versions, voltage regulation, holdup time,
        /// compliance and touch current. Then come three 2-byte peak-current fields, touch
        /// temperature, source inputs, battery count, and the SPR and EPR PDP bytes. The guard
        /// compares the list's byte count: an empty list, or one holding only the 2-byte header,
        /// passes, while a list already holding 25 bytes fails.
        /// </summary>
        public bool AddSrcCap(int VID, int PID, UInt32 XID, byte FW_Version, byte HW_Version, byte Holdup_Time, byte Touch_Temperature,
                                byte NumberofBatteries, byte SPRSourcePDP, byte EPRSourcePDP)
        {
            if (m_SrcCapExtPowerDataObject.Count >= PDOCountLimit)
                return false;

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

                m_SrcCapExtPowerDataObject.AddRange(ByteArrayVid);
                m_SrcCapExtPowerDataObject.AddRange(ByteArrayPid);
                m_SrcCapExtPowerDataObject.AddRange(ByteArrayXid);
                m_SrcCapExtPowerDataObject.Add(FW_Version);
                m_SrcCapExtPowerDataObject.Add(HW_Version);
                m_SrcCapExtPowerDataObject.Add(Voltage_Reg);
                m_SrcCapExtPowerDataObject.Add(Holdup_Time);
                m_SrcCapExtPowerDataObject.Add(Compliance);
                m_SrcCapExtPowerDataObject.Add(Touch_Current);
                m_SrcCapExtPowerDataObject.AddRange(Peak_Current1);
                m_SrcCapExtPowerDataObject.AddRange(Peak_Current2);
                m_SrcCapExtPowerDataObject.AddRange(Peak_Current3);
                m_SrcCapExtPowerDataObject.Add(Touch_Temperature);
                m_SrcCapExtPowerDataObject.Add(SourceInputs);
                m_SrcCapExtPowerDataObject.Add(NumberofBatteries);
                m_SrcCapExtPowerDataObject.Add(SPRSourcePDP);
                m_SrcCapExtPowerDataObject.Add(EPRSourcePDP);
                return true;
            }
            catch (Exception)
            {
                // The catch rethrows, so callers see any exception and the list may hold a partial
                // block.
                throw;
            }
        }

        /// <summary>
        /// loadStep occupies the bits below bit 2 and IoC starts at bit 2, both unmasked; for
        /// example, loadStep 1 and IoC 1 give 0x05. The result is cut to 8 bits.
        /// </summary>
        public byte VoltageRegulationConfiguration(uint loadStep = 0, uint IoC = 0)
        {
            uiData = 0;
            uiData = loadStep;
            uiData |= (IoC << 2);
            return (Voltage_Reg = (byte) uiData);
        }

        /// <summary>
        /// LPS sets bit 0, PS1 bit 1 and PS2 bit 2; for example, PS1 alone gives 0x02.
        /// </summary>
        public byte ComplianceConfiguration(bool LPS = false, bool PS1 = false, bool PS2=false)
        {
            uiData = 0;
            if (LPS)
                uiData |= (1 << 0);
            if (PS1)
                uiData |= (1 << 1);
            if (PS2)
                uiData |= (1 << 2);

            return (Compliance = (byte)uiData);
        }

        /// <summary>
        /// Bits 0 to 2 follow parameter order, so all three set gives 0x07.
        /// </summary>
        public byte TouchCurrentConfiguration(bool LowTouch = false, bool GroundPinSupported = false, bool GroundPinforEarth=false)
        {
            uiData = 0;
            if (LowTouch)
                uiData |= (1 << 0);
            if (GroundPinSupported)
                uiData |= (1 << 1);
            if (GroundPinforEarth)
                uiData |= (1 << 2);

            return (Touch_Current = (byte)uiData);
        }

        /// <summary>
        /// Packs overload percentage from bit 0, period from bit 5 and duty cycle from bit 11, with
        /// droop in bit 15. For example, 3, 5 and 2 without droop give 3 + 160 + 4096 = 0x10A3,
        /// stored as A3 10. The returned array is the field itself, so a later call overwrites what
        /// the caller holds.
        /// </summary>
        public byte[] PeakCurrent_1_Configuration(uint PercentageOverload_10percent, uint OverloadPeriod_20mS, uint DutyCycle_5percent, bool VbusVoltageDroop = false)
        {
            uiData = 0;
            uiData = PercentageOverload_10percent;
            uiData |= (OverloadPeriod_20mS << 5);
            uiData |= (DutyCycle_5percent << 11);
            if (VbusVoltageDroop)
                uiData |= (1 << 15);

            Peak_Current1[0] = (byte)uiData;
            Peak_Current1[1] = (byte)(uiData >> 8);

            return Peak_Current1;
        }

        /// <summary>
        /// Same packing as the first peak-current field, stored in the second field, which
        /// AddSrcCap appends second.
        /// </summary>
        public byte[] PeakCurrent_2_Configuration(uint PercentageOverload_10percent, uint OverloadPeriod_20mS, uint DutyCycle_5percent, bool VbusVoltageDroop = false)
        {
            uiData = 0;
            uiData = PercentageOverload_10percent;
            uiData |= (OverloadPeriod_20mS << 5);
            uiData |= (DutyCycle_5percent << 11);
            if (VbusVoltageDroop)
                uiData |= (1 << 15);

            Peak_Current2[0] = (byte)uiData;
            Peak_Current2[1] = (byte)(uiData >> 8);

            return Peak_Current2;
        }
        /// <summary>
        /// Same packing again, stored in the third field, which AddSrcCap appends last of the
        /// three.
        /// </summary>
        public byte[] PeakCurrent_3_Configuration(uint PercentageOverload_10percent, uint OverloadPeriod_20mS, uint DutyCycle_5percent, bool VbusVoltageDroop = false)
        {
            uiData = 0;
            uiData = PercentageOverload_10percent;
            uiData |= (OverloadPeriod_20mS << 5);
            uiData |= (DutyCycle_5percent << 11);
            if (VbusVoltageDroop)
                uiData |= (1 << 15);

            Peak_Current3[0] = (byte)uiData;
            Peak_Current3[1] = (byte)(uiData >> 8);

            return Peak_Current3;
        }

        /// <summary>
        /// The constrained flag counts only with an external supply. externalSupplyConstrained
        /// alone gives 0, both flags give 0x03, and InternalBattery adds 0x04.
        /// </summary>
        public byte SoucreInputsConfiguration(bool externalSupply = false, bool externalSupplyConstrained=false, bool InternalBattery=false)
        {
            uiData = 0;
            if (externalSupply)
            {
                uiData |= (1 << 0);
                if (externalSupplyConstrained)
                    uiData |= (1 << 1);
            }
            if (InternalBattery)
                uiData |= (1 << 2);

            return (SourceInputs = (byte)uiData);
        }

        /// <summary>
        /// Same header layout as on the sink side: 9-bit size, and the chunked bit 15 when
        /// Chunked is set.
        /// </summary>
        public bool ExtendedHeaderConfiguration(ushort datasize, bool Chunked = false)
        {
            bool ret = false;

            try
            {

                ushort uiShortData = 0;
                // For example, datasize 25 gives 0x0019, and with Chunked set it becomes 0x8019,
                // appended as 19 80. Sizes over 511 keep only their low 9 bits.
                uiShortData |= ((ushort)(datasize & 0x1ff));
                if (Chunked)
                {
                    uiShortData |= (0 << 10);							// Request Chunk
                    uiShortData |= (1 << 15);
                }
                List<byte> ByteArray = BitConverter.GetBytes(uiShortData).ToList();
                m_SrcCapExtPowerDataObject.AddRange(ByteArray);
                ret = true;
            }
            catch (Exception ex)
            {
                // A failure leaves the list untouched and returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }

            return ret;
        }
    }
}
