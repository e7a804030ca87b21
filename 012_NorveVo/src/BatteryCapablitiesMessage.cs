/*
 * Builds a byte payload in one list, in call order. ExtendedHeaderConfiguration appends a two-byte
 * header, and AddBatteryCaps appends five 16-bit fields, each low byte first, so the header comes
 * first only if it is added first. GetArrayByteData returns a copy of the bytes, GetListofByteData
 * returns the list itself, and ClearDataObjects empties it for reuse. Exceptions are written to
 * the framework debug logger and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorveVo
{
    public class BatteryCapablitiesMessage
    {
        private List<byte> m_BatCapDataObject;

        public BatteryCapablitiesMessage()
        {
            m_BatCapDataObject = new List<byte>();
        }

        public byte[] GetArrayByteData()
        {
            byte[] dataObj;
            // ToArray copies, so later changes to the list do not show in the returned array.
            dataObj = m_BatCapDataObject.ToArray();                                       
            return dataObj;
        }

        public List<byte> GetListofByteData()
        {
            return m_BatCapDataObject;
        }

        public bool ClearDataObjects()
        {
            m_BatCapDataObject.Clear();
            return true;
        }

        /// <summary>
        /// Appends ten bytes per call and keeps only the low 16 bits of each int. VID 0x1234 gives
        /// 0x34 then 0x12, while 0x12345 gives 0x45 then 0x23.
        /// </summary>
        public bool AddBatteryCaps(int VID, int PID, int BatteryDesignCapacity, int BatteryLastFullChargeCapacity, int BatteryType)
        {
            bool retVal = false;

            try
            {
                byte[] VIDarray = new byte[2];//arrays for converting
                byte[] PIDarray = new byte[2];
                byte[] BDCarray = new byte[2];
                byte[] BlFCarray = new byte[2];
                byte[] BTarray = new byte[2];

                VIDarray[0] = (byte)VID;
                VIDarray[1] = (byte)(VID >> 8);

                PIDarray[0] = (byte)PID;
                PIDarray[1] = (byte)(PID >> 8);

                BDCarray[0] = (byte)BatteryDesignCapacity;
                BDCarray[1] = (byte)(BatteryDesignCapacity >> 8);

                BlFCarray[0] = (byte)BatteryLastFullChargeCapacity;
                BlFCarray[1] = (byte)(BatteryLastFullChargeCapacity>> 8);

                BTarray[0] = (byte)BatteryType;
                BTarray[1] = (byte)(BatteryType >> 8);

                m_BatCapDataObject.AddRange(VIDarray);
                m_BatCapDataObject.AddRange(PIDarray);
                m_BatCapDataObject.AddRange(BDCarray);
                m_BatCapDataObject.AddRange(BlFCarray);
                m_BatCapDataObject.AddRange(BTarray);

                retVal = true;
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Detailed, "AddBatteryCaps" + ex, AppFrameWork.DebLogIdentifier.Verbose);
            }
            return retVal;
        }

        /// <summary>
        /// Extended Header Configuration.
        /// </summary>
        /// <returns>bool(bRetVal)</returns>
        public bool ExtendedHeaderConfiguration(ushort datasize,bool Chunked = false)
        {
            bool retVal = false;
            try
            {
                ushort ExtHeader = 0;

                // Only the low nine bits of datasize are kept: 10 stays 0x000A, while 600 becomes
                // 88.
                ExtHeader |= (ushort)(datasize & 0x1FF); //set data size
                if (Chunked == true)
                {
                    ExtHeader |= 0;
                    // Sets only bit 15, and only when Chunked is true.
                    ExtHeader |= 0x8000; //chunked

                }
                
                // BitConverter uses the host byte order, so on a little-endian host a chunked size
                // of 10 (0x800A) is appended as 0x0A then 0x80.
                List<byte> byte_arr = BitConverter.GetBytes(ExtHeader).ToList();
                m_BatCapDataObject.AddRange(byte_arr);
                retVal = true;
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Message, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, AppFrameWork.DebLogIdentifier.Verbose);
            }

            // retVal is true only when the header bytes were appended.
            return retVal;
        }

    }
}
