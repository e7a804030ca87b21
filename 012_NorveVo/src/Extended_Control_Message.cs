/*
 * Collects the bytes of an extended control message in one list. AddExtendeControlMsg appends a
 * type byte and a data byte, and ExtendedHeaderConfiguration appends two header bytes. Bytes land
 * in call order, so the header call must come first when the header has to lead the payload.
 * GetArrayByteData returns a snapshot array, while GetListofByteData returns the live list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppFrameWork;

namespace NorveVo
{
    public class Extended_Control_Message
    {
        private List<byte> m_ExtendedCtrlDataObject;
        
        public Extended_Control_Message()
        {
            this.m_ExtendedCtrlDataObject = new List<byte>();
        }


        public byte[] GetArrayByteData()
        {
            return this.m_ExtendedCtrlDataObject.ToArray();
        }

        public List<byte> GetListofByteData()
        {
            return this.m_ExtendedCtrlDataObject;
        }
        public bool ClearDataObjects()
        {
            this.m_ExtendedCtrlDataObject.Clear();
            return true;
        }

        /// <summary>
        /// Type keeps only its low 8 bits when cast, so 0x105 is stored as 0x05.
        /// </summary>
        public bool AddExtendeControlMsg(int Type, byte bData)
        {
            bool IsSucess = false;
            try
            {
                //AddingExtended Headers Based on the Type
                this.m_ExtendedCtrlDataObject.Add((byte)Type);
                this.m_ExtendedCtrlDataObject.Add(bData);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "AddCountryCode" + ex.ToString()); }
            return IsSucess;
        }

        public bool ExtendedHeaderConfiguration(ushort datasize, bool Chunked = false)
        {
            bool isSuccess = false;
            try
            {
                ushort dataObject = 0;
                // The size keeps 9 bits, so 600 (0x258) becomes 0x58, which is 88.
                dataObject |= (ushort)(datasize & 0x1FF);

                if (Chunked)
                {
                    dataObject |= 0x0;
                    // With chunking, only bit 15 is set. For example, size 2 gives 0x8002.
                    dataObject |= 1 << 15; //Enable Chunk
                }
                // BitConverter follows the host byte order. On little-endian hosts an unchunked
                // size of 26 is appended as 0x1A, then 0x00.
                List<byte> DataObjectBytes = (BitConverter.GetBytes(dataObject)).ToList<byte>();
                m_ExtendedCtrlDataObject.AddRange(DataObjectBytes);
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
