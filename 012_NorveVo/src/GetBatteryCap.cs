/*
 * Builds the payload of a battery capabilities request as a byte list: an optional two-byte
 * extended header and one battery reference byte, appended in call order. GetUINTData returns the
 * constant 1, whatever the list holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelvaDex;
using AppFrameWork;

namespace NorveVo
{
    public class GetBatteryCap
    {
        private List<byte> m_GetBatCapDataObject;

        public GetBatteryCap()
        {
            this.m_GetBatCapDataObject = new List<byte>();
        }

        //5.10.2
        public List<byte> GetListofByteData()
        {
            return this.m_GetBatCapDataObject;
        }

        public byte GetUINTData()
        {
            return 0x1;
        }


        public bool ClearDataObjects()
        {
            this.m_GetBatCapDataObject.Clear();
            return true;
        }

        //5.10.2
        public bool GetBattery_Cap_Ref(byte FixedBat, byte HotSwapBat)
        {
            // The hot-swap check runs second and wins, and out-of-range inputs leave 0. FixedBat 2
            // with HotSwapBat 5 appends 5, while FixedBat 9 with HotSwapBat 1 appends 0. Every
            // call appends exactly one byte.
            byte batteryRef = 0;
            if (FixedBat <= 4)
            {
                batteryRef = FixedBat;
            }
            if (HotSwapBat >= 4 && HotSwapBat <= 7)
            {
                batteryRef = HotSwapBat;
            }

            this.m_GetBatCapDataObject.Add(batteryRef);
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

                // Bits 0-8 hold the size, bit 10 the request flag, bits 11-14 the chunk number and
                // bit 15 the chunked flag. Size 0, request 1 and chunk 2 give 0x0400 | 0x1000 |
                // 0x8000 = 0x9400. Unchunked calls ignore both chunk arguments.
                if (Chunked)
                {
                    dataObject |= (ushort)((requestChunk & 0x1) << 10);
                    dataObject |= (ushort)((chunkNumber & 0xf) << 11);
                    dataObject |= (1 << 15); //Enable Chunk
                }
                List<byte> DataObjectBytes = (BitConverter.GetBytes(dataObject)).ToList<byte>();
                m_GetBatCapDataObject.AddRange(DataObjectBytes);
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
