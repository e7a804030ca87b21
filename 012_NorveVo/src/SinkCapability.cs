using System;
using System.Collections.Generic;

using SelvaDex;

namespace NorveVo
{
    /// <summary>
    /// Holds the power data objects of a Sink_Capabilities (or EPR_Sink_Capabilities) message.
    /// Each Add method appends one object and refuses once the list is full (7, or 11 for EPR).
    /// </summary>
    public class SinkCapability
    {
        List<UInt32> m_SnkCapPowerDataObject;
        int PDOCountLimit = 7;
        public List<KeyValuePair<string, string>> Header = new List<KeyValuePair<string, string>>();
        public List<Dictionary<string, string>> PDO = new List<Dictionary<string, string>>();

        public SinkCapability(Boolean eprModeEnable = false)
        {
            m_SnkCapPowerDataObject = new List<uint>();
            if (eprModeEnable)
                PDOCountLimit = 11;
        }

        public List<UInt32> GetByteData()
        {
            return m_SnkCapPowerDataObject;
        }

        public byte[] GetRawData_InBytes()
        {
            return UsbPDHelper.ConvertUNITtoBYTE(m_SnkCapPowerDataObject).ToArray();
        }

        public Boolean ClearDataObjects()
        {
            m_SnkCapPowerDataObject.Clear();
            return true;
        }

        Boolean AddDataObject(UInt32 iData)
        {
            if (m_SnkCapPowerDataObject.Count >= PDOCountLimit)
                return false;
            m_SnkCapPowerDataObject.Add(iData);
            return true;
        }

        /// <summary>
        /// Fixed supply PDO: voltage in 50 mV units in bits 19-10, operational current in 10 mA units in bits 9-0,
        /// fast role swap required current in bits 24-23 and the flags in bits 29-25.
        /// </summary>
        public Boolean AddFixedSupply(UInt32 Volt_50mV_Unit, UInt32 OperationalCurrent_10mA_Unit = 300,
            UInt32 FRSwap_USBTypecCurrent = 0, Boolean enDualRolePower = false, Boolean HigherCapability = false,
            Boolean externallyPowered = false, Boolean USBCommCapable = false, Boolean enDualRoleData = false)
        {
            UInt32 iData = (OperationalCurrent_10mA_Unit & 0x3FF);
            iData |= (Volt_50mV_Unit & 0x3FF) << 10;
            iData |= (FRSwap_USBTypecCurrent & 0x03) << 23;
            if (enDualRoleData)
                iData |= (1u << 25);
            if (USBCommCapable)
                iData |= (1u << 26);
            if (externallyPowered)
                iData |= (1u << 27);
            if (HigherCapability)
                iData |= (1u << 28);
            if (enDualRolePower)
                iData |= (1u << 29);
            return AddDataObject(iData);
        }

        /// <summary>
        /// Variable supply PDO (type 10b): maximum voltage in bits 29-20, minimum voltage in bits 19-10 (50 mV units),
        /// operational current in bits 9-0 (10 mA units).
        /// </summary>
        public Boolean AddVariableSupply(UInt32 MaxVolt_50mV_Unit, UInt32 MinVolt_50mV_Unit, UInt32 OperationalCurrent_10mA_Unit)
        {
            UInt32 iData = (2u << 30);
            iData |= (MaxVolt_50mV_Unit & 0x3FF) << 20;
            iData |= (MinVolt_50mV_Unit & 0x3FF) << 10;
            iData |= (OperationalCurrent_10mA_Unit & 0x3FF);
            return AddDataObject(iData);
        }

        /// <summary>
        /// Battery supply PDO (type 01b): voltages as for the variable supply, operational power in 250 mW units in bits 9-0.
        /// </summary>
        public Boolean AddBatterySupply(UInt32 MaxVolt_50mV_Unit, UInt32 MinVolt_50mV_Unit, UInt32 OperationalPower_250mW_Unit)
        {
            UInt32 iData = (1u << 30);
            iData |= (MaxVolt_50mV_Unit & 0x3FF) << 20;
            iData |= (MinVolt_50mV_Unit & 0x3FF) << 10;
            iData |= (OperationalPower_250mW_Unit & 0x3FF);
            return AddDataObject(iData);
        }

        /// <summary>
        /// Programmable power supply APDO (type 11b): maximum voltage in bits 24-17, minimum voltage in bits 15-8
        /// (100 mV units), maximum current in bits 6-0 (50 mA units).
        /// </summary>
        public Boolean AddPpsApdo(UInt32 MaxVolt_100mV_Unit, UInt32 MinVolt_100mV_Unit, UInt32 MaxCurrent_50mA_Unit)
        {
            UInt32 iData = (3u << 30);
            iData |= (MaxVolt_100mV_Unit & 0xFF) << 17;
            iData |= (MinVolt_100mV_Unit & 0xFF) << 8;
            iData |= (MaxCurrent_50mA_Unit & 0x7F);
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

        public void PDMessagePayLoadNameValuePair(PDMessage pdoMessage)
        {
            PDO = UsbPDHelper.GetPayLoadNameValuePair(pdoMessage);
        }
    }
}
