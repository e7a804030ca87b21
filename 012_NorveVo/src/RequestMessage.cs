/*
 * Encodes a single USB Power Delivery request data object into a 32-bit word, plus the message
 * header and extended header that go with it. Each Add method clears the object list and then
 * appends one freshly packed word. So after any Add call the list holds exactly that one request,
 * and GetByteData or GetRawData_InBytes read it back. The header fields are built separately by
 * UpdateHeader and UpdateExtendedHeader, and the EPR flag given to the constructor changes the
 * data object count that UpdateHeader writes. Header and PDO are name/value views filled from a
 * parsed PDMessage through UsbPDHelper, independent of the packed words.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using SelvaDex;

namespace NorveVo
{
    public class RequestMessage
    {
        public List<UInt32> m_ReqMsgPowerDataObject;
        /// <summary>
        /// Returns the same list instance the Add methods clear and refill, not a snapshot.
        /// </summary>
        public List<UInt32> GetByteData()
        {
            return m_ReqMsgPowerDataObject;
        }
        public UInt32 extendedHeader;
        public UInt32 msgHeader;

        /// <summary>
        /// Flattens the packed words to bytes through UsbPDHelper, so the result reflects whatever
        /// request was last added.
        /// </summary>
        public byte[] GetRawData_InBytes()
        {
            return UsbPDHelper.ConvertUNITtoBYTE(m_ReqMsgPowerDataObject).ToArray();
        }

        /// <summary>
        /// Set to 7, or to 13 when the constructor is given the EPR flag.
        /// </summary>
        int PDOCountLimit = 7;
        public List<KeyValuePair<string, string>> Header = new List<KeyValuePair<string, string>>();
        public List<Dictionary<string, string>> PDO = new List<Dictionary<string, string>>();
        Boolean isEPRReq = false;

        /// <summary>
        /// It stores Fixed_Variable, Battery, PPs and AVS Request Data objects
        /// </summary>
        public RequestMessage(Boolean isEprReq = false)
        {
            //Initialise the Data Object
            m_ReqMsgPowerDataObject = new List<uint>();
            if (isEprReq)
                PDOCountLimit = 13;
            isEPRReq = isEprReq;
        }
        /// <summary>
        /// Empties only the packed words; Header, PDO and the two header fields keep their values.
        /// </summary>
        public Boolean ClearDataObjects()
        {
            //Initialise the Data Object
            m_ReqMsgPowerDataObject.Clear();
            return true;
        }

        public Boolean AddFixedVariableRequestDataObj(UInt32 maxOperatingCurrent_10mA_Unit,
            UInt32 operatingCurrent_10mA_Unit,
            UInt32 ObjPosition = 1, Boolean UnchkExtendedMsgSupport = false,
            Boolean NoUsbSuspended = false, Boolean UsbCommCapable = false,
            Boolean CapMismatch = false,
            Boolean GiveBack_Flag = false,
            Boolean EprModeCapable = false)
        {
            // Clearing first means a request replaces any earlier one rather than accumulating.
            m_ReqMsgPowerDataObject.Clear();
            UInt32 iData = 0;
            // Neither current is masked, so the caller must keep each within 10 bits, or it spills
            // into the neighbouring field. Example: max 300 (3 A), operating 150 (1.5 A), position
            // 1 gives 0x12C | 0x25800 | 0x10000000 = 0x1002592C.
            iData = maxOperatingCurrent_10mA_Unit;
            iData |= operatingCurrent_10mA_Unit << 10;
            if (EprModeCapable == true)
                iData |= 0x01 << 22;

            if (UnchkExtendedMsgSupport == true)
                iData |= (1 << 23);
            if (NoUsbSuspended == true)
                iData |= (1 << 24);
            if (UsbCommCapable == true)
                iData |= (1 << 25);
            if (CapMismatch == true)
                iData |= (1 << 26);
            if (GiveBack_Flag == true)
                iData |= (1 << 27);

            // Position occupies bits 28 and up with no mask; values up to 15 fit the four bits of
            // a 32-bit word.
            iData |= ObjPosition << 28;
            m_ReqMsgPowerDataObject.Add(iData);

            return true;
        }

        /// <summary>
        /// Same layout as the fixed request, with the minimum current in the low field in place of
        /// the maximum current. The EPR flag is never set here.
        /// </summary>
        public Boolean AddFixedVariableRequestDataObjwithGivebackSup(UInt32 MinOperatingCurrent_10mA_Unit,
           UInt32 OperatingCurrent_10mA_Unit,
           UInt32 ObjPosition, Boolean UnchkExtendedMsgSupport = false,
           Boolean NoUsbSuspended = false, Boolean UsbCommCapable = false,
           Boolean CapMismatch = false,
           Boolean GiveBack_Flag = false)
        {
            m_ReqMsgPowerDataObject.Clear();
            UInt32 iData = 0;
            // Like the fixed request, both fields are unmasked 10-bit values at bits 0 and 10.
            iData = MinOperatingCurrent_10mA_Unit;
            iData |= OperatingCurrent_10mA_Unit << 10;

            if (UnchkExtendedMsgSupport == true)
                iData |= (1 << 23);
            if (NoUsbSuspended == true)
                iData |= (1 << 24);
            if (UsbCommCapable == true)
                iData |= (1 << 25);
            if (CapMismatch == true)
                iData |= (1 << 26);
            if (GiveBack_Flag == true)
                iData |= (1 << 27);

            iData |= ObjPosition << 28;
            m_ReqMsgPowerDataObject.Add(iData);
            return true;
        }

        /// <summary>
        /// Packs power rather than current: both values are in 250 mW units in the same 10-bit
        /// fields used by the fixed request, with the same flag bits 23 to 27.
        /// </summary>
        public Boolean AddBatteryRequestDataObj(UInt32 MaxOperatingPower_250mW_Unit,
           UInt32 OperatingPower_250mW_Unit,
           UInt32 ObjPosition,
           Boolean UnchkExtendedMsgSupport = false,
            Boolean NoUsbSuspended = false,
            Boolean UsbCommCapable = false,
           Boolean CapMismatch = false,
           Boolean GiveBack_Flag = false)
        {
            m_ReqMsgPowerDataObject.Clear();
            UInt32 iData = 0;
            // Example: max 60 (15 W), operating 40 (10 W), position 2 gives 0x3C | 0xA000 |
            // 0x20000000 = 0x2000A03C.
            iData = MaxOperatingPower_250mW_Unit;
            iData |= OperatingPower_250mW_Unit << 10;

            if (UnchkExtendedMsgSupport == true)
                iData |= (1 << 23);
            if (NoUsbSuspended == true)
                iData |= (1 << 24);
            if (UsbCommCapable == true)
                iData |= (1 << 25);
            if (CapMismatch == true)
                iData |= (1 << 26);
            if (GiveBack_Flag == true)
                iData |= (1 << 27);

            iData |= ObjPosition << 28;
            m_ReqMsgPowerDataObject.Add(iData);

            return true;
        }

        public Boolean AddBatteryRequestDataObjwithGivebackSup(UInt32 MinOperatingPower_250mW_Unit,
           UInt32 OperatingPower_250mW_Unit,
           UInt32 ObjPosition,
           Boolean UnchkExtendedMsgSupport = false,
            Boolean NoUsbSuspended = false,
            Boolean UsbCommCapable = false,
           Boolean CapMismatch = false,
           Boolean GiveBack_Flag = false)
        {
            m_ReqMsgPowerDataObject.Clear();
            UInt32 iData = 0;
            // Minimum power sits in the low field where the plain battery request puts the
            // maximum.
            iData = MinOperatingPower_250mW_Unit;
            iData |= OperatingPower_250mW_Unit << 10;

            if (UnchkExtendedMsgSupport == true)
                iData |= (1 << 23);
            if (NoUsbSuspended == true)
                iData |= (1 << 24);
            if (UsbCommCapable == true)
                iData |= (1 << 25);
            if (CapMismatch == true)
                iData |= (1 << 26);
            if (GiveBack_Flag == true)
                iData |= (1 << 27);

            iData |= ObjPosition << 28;
            m_ReqMsgPowerDataObject.Add(iData);
            return true;
        }
        /// <summary>
        /// Programmable request with narrower fields: current uses bits 0 to 7 and voltage bits 9
        /// to 19, and each is masked so oversized input is truncated rather than overlapping
        /// another field.
        /// </summary>
        public Boolean AddProgramRequestDataObj(UInt32 OperatingCurrent_50mA_Unit,
            UInt32 OutputVoltage_20mV_Unit,
            UInt32 ObjPosition = 1, Boolean UnchkExtendedMsgSupport = false,
            Boolean NoUsbSuspended = false, Boolean UsbCommCapable = false,
            Boolean CapMismatch = false,
            Boolean GiveBack_Flag = false)
        {
            m_ReqMsgPowerDataObject.Clear();
            UInt32 iData = 0;
            iData = OperatingCurrent_50mA_Unit & 0xFF;
            // Example: 60 (3 A) and 450 (9 V) give 0x3C | (450 << 9 = 0x38400) = 0x3843C, and
            // position 1 then yields 0x1003843C.
            iData |= (OutputVoltage_20mV_Unit & 0x7FF) << 9;

            if (UnchkExtendedMsgSupport == true)
                iData |= (1 << 23);
            if (NoUsbSuspended == true)
                iData |= (1 << 24);
            if (UsbCommCapable == true)
                iData |= (1 << 25);
            if (CapMismatch == true)
                iData |= (1 << 26);
            if (GiveBack_Flag == true)
                iData |= (1 << 27);


            // Only three position bits are kept here, so 8 wraps to 0.
            iData |= (ObjPosition & 0x07) << 28;
            m_ReqMsgPowerDataObject.Add(iData);
            return true;
        }
        /// <summary>
        /// AVS request: current is masked to 7 bits, and voltage goes to bits 11 to 20 after its
        /// two lowest bits are cleared. The giveback flag is not offered here, but the EPR capable
        /// bit is.
        /// </summary>
        public Boolean AddAVSRequestDataObj(UInt32 OperatingCurrent_50mA_Unit,
           UInt32 OutputVoltage_25mV_Unit,
           UInt32 ObjPosition = 1, Boolean UnchkExtendedMsgSupport = false,
           Boolean NoUsbSuspended = false, Boolean UsbCommCapable = false,
           Boolean CapMismatch = false,
           Boolean EprModeCapable = false)
        {
            m_ReqMsgPowerDataObject.Clear();
            UInt32 iData = 0;
            iData = OperatingCurrent_50mA_Unit & 0x7F;
            // Masking with 0xFFC rounds the voltage down to a multiple of 4 units, so 601 becomes
            // 600 (0x258), which shifted by 9 is 0x4B000.
            iData |= (OutputVoltage_25mV_Unit & 0xFFC) << 9;
            if (EprModeCapable == true)
                iData |= 0x01 << 22;
            if (UnchkExtendedMsgSupport == true)
                iData |= (1 << 23);
            if (NoUsbSuspended == true)
                iData |= (1 << 24);
            if (UsbCommCapable == true)
                iData |= (1 << 25);
            if (CapMismatch == true)
                iData |= (1 << 26);

            iData |= ObjPosition << 28;
            m_ReqMsgPowerDataObject.Add(iData);

            return true;
        }

        /// <summary>
        /// Replaces the Header list wholesale with the helper's decoding of the given message.
        /// </summary>
        public void PDMessageHeaderNameValuePair(PDMessage pdoMessage)
        {
            Header = UsbPDHelper.GetHeaderNameValuePair(pdoMessage);
        }

        /// <summary>
        /// Replaces the PDO list wholesale; each dictionary is one decoded payload entry from the
        /// helper.
        /// </summary>
        public void PDMessagePDONameValuePair(PDMessage pdoMessage)
        {
            PDO = UsbPDHelper.GetPayLoadNameValuePair(pdoMessage);
        }

        /// <summary>
        /// Builds the 16-bit extended header from scratch, taking only the low bit of requestChunk
        /// and chunked and the low four bits of chunkNumber. Example: size 26, requestChunk 0,
        /// chunk 1, chunked 1 gives 0x1A | 0x800 | 0x8000 = 0x881A.
        /// </summary>
        public void UpdateExtendedHeader(byte dataSize, byte requestChunk, byte chunkNumber, byte chunked)
        {
            extendedHeader = 0;

            // Bits 8 - 0
            extendedHeader = dataSize;

            // Bit 10
            extendedHeader |= (UInt32)((requestChunk & 0x01) << 10);

            // Bits 14 - 11
            extendedHeader |= (UInt32)((chunkNumber & 0x0f) << 11);

            // Bit 15
            extendedHeader |= (UInt32)((chunked & 0x01) << 15);

        }

        /// <summary>As UpdateHeader(revision, extended), with the data object count given instead of 2 (9 for EPR).</summary>
        public void UpdateHeader(UInt32 specificationRevision, UInt32 dataObjectCount, bool extended)
        {
            // Runs the full header build first, so the revision, bit 12 and extended bit are set
            // before the count is overwritten.
            UpdateHeader(specificationRevision, extended ? 1u : 0u);
            // Keeps every bit above bit 3 and replaces the low four with the given count, so a
            // count of 1 turns 0x1082 into 0x1081.
            msgHeader = (msgHeader & ~0x0Fu) | (dataObjectCount & 0x0F);
        }

        public void UpdateHeader(UInt32 specificationRevision, UInt32 extended)
        {
            // The default object count is 2, or 9 when the instance was created for EPR; the
            // three-argument overload replaces it afterwards.
            UInt32 dataObjectCount = 2;
            if (isEPRReq)
                dataObjectCount = 9;
            msgHeader = 0;

            msgHeader = dataObjectCount;

            //bits 7 – 6 = Specification Revision
            msgHeader |= (specificationRevision & 0x03) << 6;

            //bit 12
            msgHeader |= 1 << 12;

            //bit 15 = Extended = E	E = Extended field present in extended message packet
            msgHeader |= (extended & 0x01) << 15;
        }
    }

}
