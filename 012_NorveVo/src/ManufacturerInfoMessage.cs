/*
 * Builds a manufacturer info payload as a byte list. AddManufatureInfo appends the vendor ID, the
 * product ID and one more byte, and ExtendedHeaderConfiguration appends a two-byte header. Both
 * append onto whatever the list already holds, and ClearDataObjects empties it for a new message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelvaDex;
using AppFrameWork;

namespace NorveVo
{
    public class ManufacturerInfoMessage
    {
        /// <summary>
        /// GetListofByteData and AddManufatureInfo hand out this same list, so a caller's changes
        /// to the returned list show up here.
        /// </summary>
        private List<byte> m_ManufacturerInfoMsgDataObject;
        
        public List<byte> GetListofByteData()
        {
            return this.m_ManufacturerInfoMsgDataObject;
        }

        public byte[] GetRawData_InBytes()
        {
            return this.m_ManufacturerInfoMsgDataObject.ToArray();
        }

        public ManufacturerInfoMessage()
        {
            this.m_ManufacturerInfoMsgDataObject = new List<byte>();
        }


        public bool ClearDataObjects()
        {
            this.m_ManufacturerInfoMsgDataObject.Clear();
            return true;
        }
        //5.10.3
        public List<byte> AddManufatureInfo(int VID, int PID, byte XID)
        {
            // Five bytes are appended, each ID low byte first. VID 0x1234 and PID 0x5678 give
            // 0x34, 0x12, 0x78, 0x56, then XID. Bits above 16 of either ID are dropped. Exceptions
            // propagate to the caller.
            try
            {
                byte[] vidByteArr = new byte[2];
                byte[] pidByteArr = new byte[2];
                byte[] batInfoArr = new byte[2];
                byte[] batStatusArr = new byte[2];
                byte[] batCapArr = new byte[2];

                vidByteArr[0] = (byte)VID;
                vidByteArr[1] = (byte)(VID >> 8);

                pidByteArr[0] = (byte)PID;
                pidByteArr[1] = (byte)(PID >> 8);


                this.m_ManufacturerInfoMsgDataObject.AddRange(vidByteArr);
                this.m_ManufacturerInfoMsgDataObject.AddRange(pidByteArr);
                this.m_ManufacturerInfoMsgDataObject.Add(XID);
            }
            catch (Exception)
            {
                throw;
            }

            return this.m_ManufacturerInfoMsgDataObject;

        }


        public bool ExtendedHeaderConfiguration(ushort datasize, bool Chunked = false)
        {
            bool isSuccess = false;
            try
            {
                ushort dataObject = 0;
                // Size is masked to 9 bits. Chunked mode sets only the chunked bit.
                dataObject |= (ushort)(datasize & 0x1FF);

                if (Chunked)
                {
                    dataObject |= 0x0;
                    dataObject |= 1 << 15; //Enable Chunk
                }
                // Size 300 unchunked is 0x012C, appended as 0x2C then 0x01 on little-endian hosts.
                List<byte> DataObjectBytes = (BitConverter.GetBytes(dataObject)).ToList<byte>();
                m_ManufacturerInfoMsgDataObject.AddRange(DataObjectBytes);
                isSuccess = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodInfo.GetCurrentMethod().Name + ex);
            }
            return isSuccess;
        }
    }
}
