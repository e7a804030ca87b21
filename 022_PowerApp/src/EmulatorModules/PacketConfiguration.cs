/*
 * Packs a sequence of load steps into byte packets. Each step becomes two bytes, and steps are
 * split into packets of at most 40. Each packet starts with a three-byte header.
 */
using System;
using System.Collections.Generic;
using SelvaDex;

namespace PowerApp.EmulatorModules
{
    public class PacketConfiguration
    {
        /// <summary>
        /// Created once per instance and only ever added to, so repeated calls on the same object
        /// return earlier packets along with the new ones.
        /// </summary>
        private List<byte[]> mEloadPatternsBytesList;

        /// <summary>
        /// The limit counts bytes of step data, so one packet carries at most 80 / 2 = 40 steps.
        /// </summary>
        private int MAX_EPC = 80;

        private List<byte> mSubPatterns = null;
        public PacketConfiguration()
        {
            mEloadPatternsBytesList = new List<byte[]>();
        }

        public List<byte[]> EloadPatternConfiguration(List<AddProfile> sequence)
        {
            mSubPatterns = new List<byte>();
            try
            {
                // i only advances inside the inner loop, which packs one packet's steps; the outer
                // loop runs once per packet. An empty sequence skips both loops and adds nothing.
                for (int i = 0; i < sequence.Count;)
                {
                    int _iLoop = 0;

                    while (true)
                    {
                        // PulseType is shifted into the top two bits and ORed with TimeStamp, and
                        // the cast keeps the low eight bits. The current byte is added before this
                        // byte in each pair.
                        byte shiftedTStamp = (byte)((sequence[i].PulseType << 6) | sequence[i].TimeStamp);
                        byte tCurrent = (byte)sequence[i].CurrentSteps;
                        mSubPatterns.Add(tCurrent);
                        mSubPatterns.Add(shiftedTStamp);

                        i++;

                        // Stops once the last entry of the sequence has been packed.
                        if (i == sequence.Count)
                        {
                            break;
                        }
                        // The counter goes up only after a step is packed. After 40 steps it
                        // reaches 80 and ends the packet. For example, 45 steps give one packet of
                        // 40 steps (83 bytes) and one of 5 steps (13 bytes).
                        _iLoop = _iLoop + 2;
                        if (_iLoop >= MAX_EPC)
                        {
                            //1 sub data 2 bytes
                            break;
                        }
                    }

                    // Three header bytes come first: a fixed lead byte, the number of steps (bytes
                    // / 2), and a zero byte. The step pairs follow in order.
                    byte[] _EloadPattern = new byte[mSubPatterns.Count + 3];
                    _EloadPattern[0] = 0x7d;
                    _EloadPattern[1] = (byte)(mSubPatterns.Count / 2);
                    _EloadPattern[2] = 0x00;

                    int count = 3;
                    foreach (byte sub in mSubPatterns)
                    {
                        _EloadPattern[count] = sub;
                        count++;
                    }
                    // A new buffer is started so the next packet does not repeat this one's steps.
                    mSubPatterns = new List<byte>();
                    mEloadPatternsBytesList.Add(_EloadPattern);

                    if (i == sequence.Count)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog("PacketConfiguration", "EloadPatternConfiguration(List<AddProfile> sequence)", e.Message);
                UsbPDHelper.WriteDebugLog("PacketConfiguration : EloadPatternConfiguration() -> ", e);
            }
            return mEloadPatternsBytesList;
        }
    }
}
