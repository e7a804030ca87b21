/*
 * Builds a byte payload in one list, in call order. ExtendedHeaderConfiguration appends a two-byte
 * header, and AddCountryInfo appends the two country characters, two zero bytes and then the
 * country-specific data. GetArrayByteData hands back a copy, GetListofByteData hands back the list
 * itself, and ClearDataObjects empties that list. Exceptions are written to the framework debug
 * logger.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace NorveVo
{
    public class Country_Info_Message
    {
        private List<byte> m_CountryInfoDataObject;

        public Country_Info_Message()
        {
            m_CountryInfoDataObject = new List<byte>();
        }

        public byte[] GetArrayByteData()
        {
            byte[] dataObj;
            dataObj = m_CountryInfoDataObject.ToArray();
            return dataObj;
        }

        public List<byte> GetListofByteData()
        {
            return m_CountryInfoDataObject;
        }

        public bool ClearDataObjects()
        {
            m_CountryInfoDataObject.Clear();
            return true;
        }

        public bool AddCountryInfo(byte firstAlpha2Char, byte secondAlpha2Char, byte[] countrySpecificData)
        {
            bool bRetVal = false;

            byte Reserved = 0;

            try
            {
                m_CountryInfoDataObject.Add(firstAlpha2Char);
                m_CountryInfoDataObject.Add(secondAlpha2Char);
                m_CountryInfoDataObject.Add(Reserved);
                m_CountryInfoDataObject.Add(Reserved);
                // If countrySpecificData is null, AddRange throws after the four fixed bytes were
                // added. The exception is logged and those four bytes stay in the list.
                m_CountryInfoDataObject.AddRange(countrySpecificData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, "AddCountryInfo" + ex, DebLogIdentifier.Verbose);
            }

            return bRetVal;
        }

        public bool ExtendedHeaderConfiguration(ushort datasize, bool Chunked = false)
        {
            bool retVal = false;
            try
            {
                ushort ExtHeader = 0;

                ExtHeader |= (ushort)(datasize & 0x1FF); //9bit data size
                if (Chunked == true)
                {
                    ExtHeader |= 0;
                    // Bit 15 marks the header as chunked; for example, size 26 gives 0x801A.
                    ExtHeader |= 0x8000; //chunked

                }

                // BitConverter gives the host byte order, so 0x801A goes in as 0x1A then 0x80 on a
                // little-endian host.
                List<byte> byte_arr = BitConverter.GetBytes(ExtHeader).ToList();
                m_CountryInfoDataObject.AddRange(byte_arr);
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
