/*
 * Declares AUXAMS, whose DecodeEngine takes a list of decoded DP AUX packets inside an exception
 * guard.
 */
using System;
using System.Collections.Generic;

namespace DPAuxDecoder.Models
{
    public class AUXAMS
    {
        public void DecodeEngine(List<DPAuxPacket> packets)
        {
            try
            {
                
            }
            catch (Exception)
            {
             
            }
        }
    }
}
