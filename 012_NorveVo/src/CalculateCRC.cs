/*
 * Computes a 32-bit cyclic redundancy check over a list of words, one bit at a time, least
 * significant bit first. FindCRC seeds the shared residue with all ones, feeds the first word as
 * 16 bits and each later word as 8 bits. It then stores the inverted, bit-reversed residue in
 * m_CRCComp, feeds that value back in as 32 bits, and returns the resulting residue.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace NorveVo
{
    public class CalculateCRC
    {
        /// <summary>
        /// Both fields are overwritten by each FindCRC call. For an empty list m_CRCComp ends as 0,
        /// because the all-ones seed inverts to zero.
        /// </summary>
        public UInt32 m_CRCResidue = 0;
        public UInt32 m_CRCComp = 0;

        public CalculateCRC()
        {
            m_CRCResidue = 0;
        }

        private void crcBits(UInt32 x, int len)
        {
            try
            {
                UInt32 low_bit;
                UInt32 forward_mask;
                UInt32 lsbit;

                for (int i = 0; i < len; i++)
                {
                    // & binds tighter than ^, so this is the residue's top bit XOR bit i of x.
                    low_bit = ((m_CRCResidue >> 31) ^ (x >> i) & 0x01) & 0x01;
                    if (0 != low_bit)
                        forward_mask = 0x04c11db6;
                    else
                        forward_mask = 0x00;
                    // OR-ing low_bit into bit 0 and then XOR-ing with the mask equals shifting and
                    // XOR-ing with 0x04c11db7 when low_bit is 1.
                    lsbit = (m_CRCResidue << 1) | (low_bit);
                    m_CRCResidue = lsbit ^ forward_mask;
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed,"CalculateCRC : crcBits() -> ",ex);
            }
        }

        private UInt32 crcWrap(UInt32 crcResult)
        {
            UInt32 wrapedResult = 0;
            try
            {
                int revIndx = 0;
                UInt32 bit = 0;
                crcResult = ~crcResult;
                for (int i = 0; i < 32; i++)
                {
                    revIndx = 31 - i;
                    // After inversion, bit i moves to bit 31 - i: 0xFFFFFFFE inverts to 0x00000001
                    // and comes out as 0x80000000.
                    bit = (crcResult >> i) & 0x01;
                    wrapedResult |= (bit << revIndx);
                }            
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, "CalculateCRC : crcWrap() -> ", ex);
            }

            return wrapedResult;
        }

        public UInt32 FindCRC(List<UInt32> dataList)
        {
            try
            {
                m_CRCResidue = UInt32.MaxValue;
                UInt32 wrappedCrc;

                for (int i = 0; i < dataList.Count; i++)
                {
                    /* Data field must be CRC-calculated header input */
                    if ( i == 0)
                        crcBits(dataList[i], 16); /* Extended header calculation */
                    else
                        crcBits(dataList[i], 8);  /* data calculation */
                }
                wrappedCrc = crcWrap(m_CRCResidue);
                m_CRCComp = wrappedCrc;
                crcBits(wrappedCrc, 32);               
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, "CalculateCRC : FindCRC() -> ", ex);
            }

            return m_CRCResidue;
        }
    }
}
