/*
 * Builds the payload of a battery status request as a byte list: an optional two-byte extended
 * header and one battery reference byte, appended in the order the methods are called.
 * GetListofByteData gives the live list, GetRawData_InBytes a new array, and GetUINTData the
 * constant 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelvaDex;
using AppFrameWork;

namespace NorveVo
{
    public class GetBatteryStatus
    {
        private List<byte> m_GetBatStatusPowerDataObject;

        public GetBatteryStatus()
        {
            this.m_GetBatStatusPowerDataObject = new List<byte>();
        }

        //5.10.2
        public List<byte> GetListofByteData()
        {
            return this.m_GetBatStatusPowerDataObject;
        }

        public byte[] GetRawData_InBytes()
        {
            return this.m_GetBatStatusPowerDataObject.ToArray();
        }

        public uint GetUINTData()
        {
            return 0x1;
        }


        public bool ClearDataObjects()
        {
            this.m_GetBatStatusPowerDataObject.Clear();
            return true;
        }

        //5.10.1
        public bool GetBattery_Status_Ref(byte batterRef)
        {
            try
            {
                // The reference byte is stored without a range check. The method returns true even
                // when the add throws and the exception is only logged.
                this.m_GetBatStatusPowerDataObject.Add(batterRef);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "GetBattery_Status_Ref" + ex.ToString()); }
            return true;
        }

        //5.2.10 Extended Header Data Object
        public bool ExtendedHeaderConfiguration(ushort datasize, bool Chunked = false, int requestChunk = 0, int chunkNumber = 0)
        {
            bool isSuccess = false;
            try
            {
                ushort dataObject = 0;
                dataObject |= (ushort)(datasize & 0x1FF);

                // With chunking, size 1 and chunk number 15 give 0x0001 | 0x7800 | 0x8000 =
                // 0xF801. Chunk numbers above 15 keep only their low four bits, so 17 acts as 1.
                if (Chunked)
                {
                    dataObject |= (ushort)((requestChunk & 0x1) << 10);
                    dataObject |= (ushort)((chunkNumber & 0xf) << 11);
                    dataObject |= (1 << 15); //Enable Chunk
                }
                // On little-endian hosts 0xF801 is appended as 0x01, then 0xF8.
                List<byte> DataObjectBytes = (BitConverter.GetBytes(dataObject)).ToList<byte>();
                this.m_GetBatStatusPowerDataObject.AddRange(DataObjectBytes);
                isSuccess = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodInfo.GetCurrentMethod().Name + " " + ex);
            }
            return isSuccess;
        }
    }
}
