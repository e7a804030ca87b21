/*
 * Builds a byte payload in one list, in call order. ExtendedHeaderConfiguration appends a two-byte
 * header, and each AddCountryCode appends a four-byte entry. GetArrayByteData returns a copy,
 * GetListofByteData returns the list itself, and ClearDataObjects empties it before the next
 * message. Exceptions are written to the framework debug logger.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NorveVo
{
    public class Country_Codes_Message
    {
        private List<byte> m_CountryCodeDataObject;

        public Country_Codes_Message()
        {
            m_CountryCodeDataObject = new List<byte>();
        }

        public byte[] GetArrayByteData()
        {
            byte[] dataObj;
            dataObj = m_CountryCodeDataObject.ToArray();
            return dataObj;
        }

        public List<byte> GetListofByteData()
        {
            return m_CountryCodeDataObject;
        }

        public bool ClearDataObjects()
        {
            m_CountryCodeDataObject.Clear();
            return true;
        }

        public bool AddCountryCode(byte iLenth, byte firstAlpha2Char, byte secondAlpha2Char)
        {
            bool bRetVal = false;

            // The table ID byte is written as zero in every entry.
            byte Std_TableID = 0;

            try
            {
                // Each entry is four bytes: iLenth, the table ID, then the two country characters,
                // in that order.
                m_CountryCodeDataObject.Add(iLenth);
                m_CountryCodeDataObject.Add(Std_TableID);
                m_CountryCodeDataObject.Add(firstAlpha2Char);
                m_CountryCodeDataObject.Add(secondAlpha2Char);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, "AddCountryCode" + ex, DebLogIdentifier.Verbose);
            }

            return bRetVal;
        }

        public bool ExtendedHeaderConfiguration(ushort datasize, bool Chunked = false)
        {
            bool retVal = false;
            try
            {
                ushort ExtHeader = 0;

                // Only nine size bits survive: 300 stays 0x012C, while 520 becomes 8.
                ExtHeader |= (ushort)(datasize & 0x1FF); //9bit data size
                if (Chunked == true)
                {
                    ExtHeader |= 0;
                    // Chunked sets bit 15, and otherwise only the size bits are set.
                    ExtHeader |= 0x8000; //chunked

                }

                // The two header bytes follow BitConverter's host byte order, which puts the low
                // byte first on a little-endian host.
                List<byte> byte_arr = BitConverter.GetBytes(ExtHeader).ToList();
                m_CountryCodeDataObject.AddRange(byte_arr);
                retVal = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Message, MethodInfo.GetCurrentMethod().Name + ex, DebLogIdentifier.Verbose);
            }

            return retVal;
        }

    }
}
