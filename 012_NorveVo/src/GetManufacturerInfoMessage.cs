/*
 * Builds a Get_Manufacturer_Info request as a byte list. AddGetManufacturerInfoMessage appends a
 * target byte followed by a reference byte, and ExtendedHeaderConfiguration appends a two-byte
 * header, each in call order. For the battery target, the reference comes from boolean slot flags
 * mapped through PD_GetManuInfoRefType. For any other target the reference byte is 0. Exceptions
 * are logged and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelvaDex;
using AppFrameWork;

namespace NorveVo
{
    public class GetManufacturerInfoMessage
    {
        private List<byte> m_GetManInfoDataObject;
        public GetManufacturerInfoMessage()
        {
            this.m_GetManInfoDataObject = new List<byte>();
        }

        public byte[] GetRawData_InBytes()
        {
            return this.m_GetManInfoDataObject.ToArray();
        }

        public List<byte> GetListOfByteData()
        {
            return this.m_GetManInfoDataObject;
        }


        public bool ClearDataObjects()
        {
            this.m_GetManInfoDataObject.Clear();
            return true;
        }
        //5.10.3
        public bool AddGetManufacturerInfoMessage(byte manufacturerInfoTarget, bool isFixBat0 = false, bool isFixbat1 = false, bool isFixedbat2 = false, bool isFixedbat3 = false, bool isHoTSwpBat0 = false, bool isHotSwpBat1 = false, bool isHotSwpBat2 = false, bool isHotSwpBat3 = false)
        {
            bool IsSucess = false;
            try
            {
                // The target is stored as given, without checking it against
                // PD_GetManuInfoTgtType.
                byte manuInfoTrgt = manufacturerInfoTarget;
                this.m_GetManInfoDataObject.Add(manuInfoTrgt);
                byte objectData = 0;
                // Flag values are slot numbers 0 to 7, not bit masks. One flag yields its slot,
                // e.g. isHotSwpBat1 gives 5. Two flags are ORed together, so isFixbat1 with
                // isFixedbat2 gives 3, the same byte as isFixedbat3 alone.
                if (manufacturerInfoTarget == (byte)PD_GetManuInfoTgtType.GetManuInfoTgtType_Battery)
                {
                    // Fixed battery 0 is the value 0, so this flag alone leaves the reference at
                    // 0, exactly as with no flags set.
                    if (isFixBat0)
                    {
                        objectData = (byte)PD_GetManuInfoRefType.GetManuInfoDORefType_Fixed_Battery_0;
                    }

                    if (isFixbat1)
                    {
                        objectData |= (byte)PD_GetManuInfoRefType.GetManuInfoDORefType_Fixed_Battery_1;
                    }

                    if (isFixedbat2)
                    {
                        objectData |= (byte)PD_GetManuInfoRefType.GetManuInfoDORefType_Fixed_Battery_2;
                    }

                    if (isFixedbat3)
                    {
                        objectData |= (byte)PD_GetManuInfoRefType.GetManuInfoDORefType_Fixed_Battery_3;
                    }

                    if (isHoTSwpBat0)
                    {
                        objectData |= (byte)PD_GetManuInfoRefType.GetManuInfoDORefType_HotSwap_Battery_0;
                    }

                    if (isHotSwpBat1)
                    {
                        objectData |= (byte)PD_GetManuInfoRefType.GetManuInfoDORefType_HotSwap_Battery_1;
                    }

                    if (isHotSwpBat2)
                    {
                        objectData |= (byte)PD_GetManuInfoRefType.GetManuInfoDORefType_HotSwap_Battery_2;

                    }

                    if (isHotSwpBat3)
                    {
                        objectData |= (byte)PD_GetManuInfoRefType.GetManuInfoDORefType_HotSwap_Battery_3;
                    }
                }
                // Each successful call adds exactly two bytes, target then reference. For example,
                // target 1 with isHotSwpBat3 adds 0x01, 0x07.
                this.m_GetManInfoDataObject.Add(objectData);
                
                IsSucess = true;
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "AddGetManufacturerInfoMessage" + ex.ToString()); }
            return IsSucess;
        }

        //5.2.10 Extended Header Data Object
        public bool ExtendedHeaderConfiguration(ushort datasize, bool Chunked = false)
        {
            bool isSuccess = false;
            try
            {
                ushort dataObject = 0;
                // The size keeps its low 9 bits, a range of 0 to 511.
                dataObject |= (ushort)(datasize & 0x1FF);

                // Chunking here sets only bit 15 and no chunk number. Size 7 chunked gives 0x8007,
                // appended as 0x07 then 0x80 on little-endian hosts.
                if (Chunked)
                {
                    dataObject |= 0x0;
                    dataObject |= 1 << 15; //Enable Chunk
                }
                List<byte> DataObjectBytes = (BitConverter.GetBytes(dataObject)).ToList<byte>();
                this.m_GetManInfoDataObject.AddRange(DataObjectBytes);
                isSuccess = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodInfo.GetCurrentMethod().Name + ex);
            }
            return isSuccess;
        }
    }

    /// <summary>
    /// Manufacturer Info Target of the Get_Manufacturer_Info data block (USB PD 6.5.13).
    /// </summary>
    public enum PD_GetManuInfoTgtType
    {
        /// <summary>
        /// Only value 1 is defined, and AddGetManufacturerInfoMessage compares the raw target byte
        /// against it.
        /// </summary>
        GetManuInfoTgtType_Battery = 1,
    }

    /// <summary>
    /// Manufacturer Info Ref for a battery target: the battery slot, fixed 0-3 then hot swappable 4-7.
    /// </summary>
    public enum PD_GetManuInfoRefType
    {
        GetManuInfoDORefType_Fixed_Battery_0 = 0,
        GetManuInfoDORefType_Fixed_Battery_1 = 1,
        GetManuInfoDORefType_Fixed_Battery_2 = 2,
        GetManuInfoDORefType_Fixed_Battery_3 = 3,
        GetManuInfoDORefType_HotSwap_Battery_0 = 4,
        GetManuInfoDORefType_HotSwap_Battery_1 = 5,
        GetManuInfoDORefType_HotSwap_Battery_2 = 6,
        GetManuInfoDORefType_HotSwap_Battery_3 = 7,
    }
}
