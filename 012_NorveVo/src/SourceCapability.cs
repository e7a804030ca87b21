using System;
using System.Collections.Generic;

using SelvaDex;

namespace NorveVo
{
    /// <summary>
    /// Holds the power data objects of a Source_Capabilities (or EPR_Source_Capabilities) message.
    /// Each Add method appends one object and refuses once the list is full (7, or 11 for EPR).
    /// </summary>
    public class SourceCapability
    {
        List<UInt32> m_SrcCapPowerDataObject;
        int PDOCountLimit = 7;
        public UInt32 msgHeader;
        public List<KeyValuePair<string, string>> Header = new List<KeyValuePair<string, string>>();
        public List<Dictionary<string, string>> PDO = new List<Dictionary<string, string>>();

        public SourceCapability(Boolean eprModeEnable = false)
        {
            m_SrcCapPowerDataObject = new List<uint>();
            if (eprModeEnable)
                PDOCountLimit = 11;
        }

        public List<UInt32> GetByteData()
        {
            return m_SrcCapPowerDataObject;
        }

        public int GetPDOCount()
        {
            return m_SrcCapPowerDataObject.Count;
        }

        public Boolean ClearDataObjects()
        {
            m_SrcCapPowerDataObject.Clear();
            return true;
        }

        Boolean AddDataObject(UInt32 iData)
        {
            if (m_SrcCapPowerDataObject.Count >= PDOCountLimit)
                return false;
            m_SrcCapPowerDataObject.Add(iData);
            return true;
        }

        /// <summary>
        /// Fixed supply PDO: voltage in 50 mV units in bits 19-10, maximum current in 10 mA units in bits 9-0,
        /// peak current in bits 21-20 and the flags in bits 29-23. For example, 5 V 3 A is (100, 300).
        /// </summary>
        public Boolean AddFixedSupply(UInt32 Volt_50mV_Unit, UInt32 MaxCurrent_10mA_Unit = 300,
            Boolean enDualRolePower = false, Boolean supportUSBSuspend = false, Boolean externallyPowered = false,
            Boolean USBCommCapable = false, Boolean enDualRoleData = false, Boolean supUnChunkedExt = false,
            PeakCurrentCapability peakCurrent = 0, Boolean isEPRCapable = false)
        {
            UInt32 iData = (MaxCurrent_10mA_Unit & 0x3FF);
            iData |= (Volt_50mV_Unit & 0x3FF) << 10;
            iData |= ((UInt32)peakCurrent & 0x03) << 20;
            if (isEPRCapable)
                iData |= (1u << 23);
            if (supUnChunkedExt)
                iData |= (1u << 24);
            if (enDualRoleData)
                iData |= (1u << 25);
            if (USBCommCapable)
                iData |= (1u << 26);
            if (externallyPowered)
                iData |= (1u << 27);
            if (supportUSBSuspend)
                iData |= (1u << 28);
            if (enDualRolePower)
                iData |= (1u << 29);
            return AddDataObject(iData);
        }

        /// <summary>
        /// Variable supply PDO (type 10b): maximum voltage in bits 29-20, minimum voltage in bits 19-10 (50 mV units),
        /// maximum current in bits 9-0 (10 mA units).
        /// </summary>
        public Boolean AddVariableSupply(UInt32 MaxVolt_50mV_Unit, UInt32 MinVolt_50mV_Unit, UInt32 MaxCurrent_10mA_Unit)
        {
            UInt32 iData = (2u << 30);
            iData |= (MaxVolt_50mV_Unit & 0x3FF) << 20;
            iData |= (MinVolt_50mV_Unit & 0x3FF) << 10;
            iData |= (MaxCurrent_10mA_Unit & 0x3FF);
            return AddDataObject(iData);
        }

        /// <summary>
        /// Battery supply PDO (type 01b): voltages as for the variable supply, maximum power in 250 mW units in bits 9-0.
        /// </summary>
        public Boolean AddBatterySupply(UInt32 MaxVolt_50mV_Unit, UInt32 MinVolt_50mV_Unit, UInt32 MaxPower_250mW_Unit)
        {
            UInt32 iData = (1u << 30);
            iData |= (MaxVolt_50mV_Unit & 0x3FF) << 20;
            iData |= (MinVolt_50mV_Unit & 0x3FF) << 10;
            iData |= (MaxPower_250mW_Unit & 0x3FF);
            return AddDataObject(iData);
        }

        /// <summary>
        /// SPR programmable power supply APDO (type 11b, subtype 00b): maximum voltage in bits 24-17, minimum voltage
        /// in bits 15-8 (100 mV units), maximum current in bits 6-0 (50 mA units), PPS power limited in bit 27.
        /// </summary>
        public Boolean AddPpsApdo(UInt32 MaxVolt_100mV_Unit, UInt32 MinVolt_100mV_Unit, UInt32 MaxCurrent_50mA_Unit, Boolean PPS_Power_Limited = false)
        {
            UInt32 iData = (3u << 30);
            if (PPS_Power_Limited)
                iData |= (1u << 27);
            iData |= (MaxVolt_100mV_Unit & 0xFF) << 17;
            iData |= (MinVolt_100mV_Unit & 0xFF) << 8;
            iData |= (MaxCurrent_50mA_Unit & 0x7F);
            return AddDataObject(iData);
        }

        /// <summary>
        /// EPR adjustable voltage supply APDO (type 11b, subtype 01b): peak current in bits 27-26, maximum voltage in
        /// bits 25-17, minimum voltage in bits 15-8 (100 mV units), PDP in 1 W units in bits 7-0.
        /// </summary>
        public Boolean AddEPRAVSApdo(UInt32 MaxVolt_100mV_Unit, UInt32 MinVolt_100mV_Unit, UInt32 PeakCurrent, UInt32 PDP_1W_Unit,
            ProgrammablePowerSupplyType PPS = ProgrammablePowerSupplyType.EPR_Adjustable_Voltage_Supply)
        {
            UInt32 iData = (3u << 30);
            iData |= ((UInt32)PPS & 0x03) << 28;
            iData |= (PeakCurrent & 0x03) << 26;
            iData |= (MaxVolt_100mV_Unit & 0x1FF) << 17;
            iData |= (MinVolt_100mV_Unit & 0xFF) << 8;
            iData |= (PDP_1W_Unit & 0xFF);
            return AddDataObject(iData);
        }

        /// <summary>
        /// SPR adjustable voltage supply APDO (type 11b, subtype 10b): maximum current for 15 V in bits 19-10 and for
        /// 20 V in bits 9-0 (10 mA units), peak current in bits 27-26.
        /// </summary>
        public Boolean AddSPRAVSAPdo(UInt32 maxCurrent15VIn10mA, UInt32 maxCurrent20VIn10mA, UInt32 peakCurrent,
            ProgrammablePowerSupplyType pps = ProgrammablePowerSupplyType.SPR_Adjustable_Voltage_Supply)
        {
            UInt32 iData = (3u << 30);
            iData |= ((UInt32)pps & 0x03) << 28;
            iData |= (peakCurrent & 0x03) << 26;
            iData |= (maxCurrent15VIn10mA & 0x3FF) << 10;
            iData |= (maxCurrent20VIn10mA & 0x3FF);
            return AddDataObject(iData);
        }

        public void AddPdoRawData(UInt32 data)
        {
            AddDataObject(data);
        }

        public void PDMessageHeaderNameValuePair(PDMessage pdoMessage)
        {
            Header = UsbPDHelper.GetHeaderNameValuePair(pdoMessage);
        }

        public void PDMessagePDONameValuePair(PDMessage pdoMessage)
        {
            PDO = UsbPDHelper.GetPayLoadNameValuePair(pdoMessage);
        }

        /// <summary>
        /// Message header: number of data objects in bits 14-12, specification revision in bits 7-6,
        /// extended in bit 15. For example, (2, 2, 1) gives 0xA080.
        /// </summary>
        public void UpdateHeader(UInt32 specificationRevision, UInt32 dataObjectCount, UInt32 extended)
        {
            msgHeader = (dataObjectCount & 0x07) << 12;
            msgHeader |= (specificationRevision & 0x03) << 6;
            msgHeader |= (extended & 0x01) << 15;
        }
    }
}
