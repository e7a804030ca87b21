using System;
using System.Collections.Generic;
using NorveVo;

namespace C2BrowserApp.Helpers
{
    /// <summary>
    /// Builds packet values directly from data source fields without using PD class.
    /// This class encodes each field with bit offset, bit length, and unit divisor according to specification.
    /// Supports both 16-bit header packets (16-bit values only) and 208-bit payload packets (extended).
    /// </summary>
    public static class DirectPacketBuilder
    {
        /// <summary>
        /// Builds a packet payload by encoding fields according to their bit offset, length, and unit divisor.
        /// Fields can be up to 32 bits wide.
        /// </summary>
        public static uint BuildPacketPayload(List<PDMessageFieldModelNew> payloadFields)
        {
            // A field whose offset plus length passes bit 31 loses its upper bits to the 32-bit
            // shift.
            return BuildPacket(payloadFields, 32); // 32-bit for payload packets
        }

        /// <summary>
        /// Builds a packet header (16-bit) by encoding fields according to their bit offset, length, and unit divisor.
        /// </summary>
        public static ushort BuildPacketHeader(List<PDMessageFieldModelNew> payloadFields)
        {
            // Fields above bit 15 are dropped by the final mask and the cast, not rejected.
            return (ushort)BuildPacket(payloadFields, 16); // 16-bit for header packets
        }

        /// <summary>
        /// Core packet builder that encodes fields into a packet.
        /// </summary>
        private static uint BuildPacket(List<PDMessageFieldModelNew> payloadFields, int packetSize)
        {
            uint packet = 0;

            foreach (var field in payloadFields)
            {
                // Get field parameters with defaults
                int bitOffset = field.BitOffset ?? -1;
                // A missing offset or length becomes -1 so the check below skips the field.
                int bitLength = field.BitLength ?? -1;
                // A divisor of 0 is not defaulted and would throw DivideByZeroException.
                int unitDivisor = field.UnitDivisor ?? 1; // Default to 1 if not specified

                if (bitOffset < 0 || bitLength <= 0)
                    continue; // Skip fields with invalid bit parameters

                // Parse the value (supports decimal, hex with 0x prefix, etc.)
                long actualValue = DecodeValue(field.Value);
                
                // Apply unit divisor: divide the value by the divisor
                uint encodedValue = (uint)(actualValue / unitDivisor);

                // Mask to bit length
                uint mask = bitLength >= 32 ? 0xFFFFFFFFu : (1u << bitLength) - 1;
                encodedValue &= mask;

                // Shift to bit offset and OR into packet
                packet |= encodedValue << bitOffset;
            }

            // Clamp to appropriate packet size
            uint maxValue = packetSize == 16 ? 0xFFFFu : 0xFFFFFFFFu;
            return packet & maxValue;
        }

        /// <summary>
        /// Builds a packet using multi-byte representation (for Extended messages, 26 bytes / 208 bits).
        /// This method properly handles fields at the MSB positions that don't fit in a 32-bit uint.
        /// </summary>
        public static byte[] BuildPacketExtended(List<PDMessageFieldModelNew> payloadFields)
        {
            byte[] packet = new byte[26]; // 208 bits = 26 bytes
            int maxBitSet = -1;

            foreach (var field in payloadFields)
            {
                // Get field parameters with defaults
                int bitOffset = field.BitOffset ?? -1;
                int bitLength = field.BitLength ?? -1;
                int unitDivisor = field.UnitDivisor ?? 1; // Default to 1 if not specified

                if (bitOffset < 0 || bitLength <= 0)
                    continue; // Skip fields with invalid bit parameters

                // Parse the value (supports decimal, hex with 0x prefix, etc.)
                long actualValue = DecodeValue(field.Value);
                
                // Apply unit divisor: divide the value by the divisor
                ulong encodedValue = (ulong)(actualValue / unitDivisor);

                // Create mask for bit length
                ulong mask = (1UL << bitLength) - 1;
                encodedValue &= mask;

                // Set bits individually to avoid overflow
                for (int i = 0; i < bitLength; i++)
                {
                    int currentBit = bitOffset + i;
                    if (currentBit >= 208) break; // Exceed 208-bit limit
                    
                    int byteIdx = currentBit / 8;
                    int bitIdx = currentBit % 8;
                    
                    // Only the low 64 bits of the value exist, so bits past i = 63 come from a
                    // wrapped shift.
                    bool bitValue = (encodedValue >> i & 1) == 1;
                    if (bitValue)
                        packet[byteIdx] |= (byte)(1 << bitIdx);
                    else
                        packet[byteIdx] &= (byte)~(1 << bitIdx);
                    
                    if (currentBit > maxBitSet)
                        maxBitSet = currentBit;
                }
            }

            // Trim to actual size used (max bit + 1 bits rounded up to bytes)
            int trimmedSize = maxBitSet >= 0 ? (maxBitSet / 8) + 1 : 0;
            if (trimmedSize > 26) trimmedSize = 26; // Cap at 26 bytes
            
            byte[] trimmed = new byte[trimmedSize];
            Array.Copy(packet, trimmed, trimmedSize);
            return trimmed;
        }

        /// <summary>
        /// Decodes a value string (hex with 0x, decimal) into a long.
        /// Unit divisors are handled separately by the callers.
        /// </summary>
        private static long DecodeValue(string value)
        {
            // Empty or whitespace values throw instead of encoding as zero, so one blank field
            // aborts the whole packet.
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("Value cannot be null or empty");

            // Try hex first if prefixed with 0x
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // A value of just "0x" leaves an empty string and Convert throws.
                return Convert.ToInt64(value.Substring(2), 16);
            }

            // Parse as decimal
            return Convert.ToInt64(value);
        }
    }
}
