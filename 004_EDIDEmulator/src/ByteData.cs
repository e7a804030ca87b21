/*
 * Reads and writes one bit field inside a byte of the shared Edid.MainBlockBytes array, given by
 * an address and a bit mask. The constructor works out how far the field sits from bit 0, and the
 * Data property and UpdateMemory use that shift to convert between the field's value and its place
 * in the byte. Writes merge under the mask, so bits outside the field are kept, and any address
 * past the end of the array is ignored.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace EDIDEmulator
{
    public class ByteData
    {
        /// <summary>
        /// Index into Edid.MainBlockBytes for both block types; reads past the array's end give 0
        /// and writes there do nothing.
        /// </summary>
        public int Address;        
        public BLOCK_TYPE BlockType;
        /// <summary>
        /// Position of the field's lowest bit: reads shift right by it, writes shift left by it.
        /// </summary>
        public int NumberOfShifts;        
        /// <summary>
        /// Taken from the static counter Edid.m_TagIndex, so each instance built with the
        /// parameterised constructor gets the next number.
        /// </summary>
        public int TagIndex;
        /// <summary>
        /// Selects the field's bits; a mask of 0 makes reads return 0 and writes change nothing.
        /// </summary>
        public int Mask;

        /// <summary>
        /// Data = 0 runs through the setter while Mask is 0, so the byte at address 0 keeps its
        /// value.
        /// </summary>
        public ByteData()
        {
            Data = 0;
            Mask = 0;
            Address = 0;
            BlockType = BLOCK_TYPE.MainBlock;
        }

        public ByteData(int add, int mask, BLOCK_TYPE blkType, int shifts = 0, int tagIndex = 0)
        {

            TagIndex = Edid.m_TagIndex++;
            NumberOfShifts = shifts;
            Mask = mask;
            // When no shift is given, it is the lowest set bit of the mask: for mask 0x30 the loop
            // stops at i = 4, since 0x30 & 16 is non-zero. A mask of 0 sets no bit and leaves the
            // shift at 0.
            if (NumberOfShifts == 0)
            {
                string str = Convert.ToString(Mask, 2);               
                int length = (from c in str select c).Count() - 1;
                if (Mask != 0xFF)
                {                   
                    for (int i = 0; i <= 8; i++)
                    {
                        if ((Mask & (int)(Math.Pow(2, i))) > 0)
                        {
                            NumberOfShifts = i;
                            break;
                        }
                    }
                }
                else
                    NumberOfShifts = 0;
            }
            Address = add;
            BlockType = blkType;
            if (Edid.MainBlockBytes.Length > Address)
            {
                // This assignment goes through the setter, so the masked byte is written back,
                // shifted first if Edid.m_ShiftRequired is set.
                Data = (byte)(Edid.MainBlockBytes[Address] & Mask);
            }        
           
        }

        /// <summary>
        /// Read example: byte 0xB7, mask 0x30, shift 4 gives (0xB7 &amp; 0x30) &gt;&gt; 4 = 3.
        /// </summary>
        public byte Data
        {
            get
            {
                byte ret = 0;
                if (BlockType == BLOCK_TYPE.MainBlock)
                {
                    if (Address < Edid.MainBlockBytes.Length)
                    {
                        ret = (byte)((Edid.MainBlockBytes[Address] & Mask) >> (NumberOfShifts));
                    }
                }
                else
                {
                    if (Address < Edid.MainBlockBytes.Length)
                    {
                        ret = (byte)((Edid.MainBlockBytes[Address] & Mask) >> (NumberOfShifts));
                    }
                }
                return ret;
            }
            set
            {
                if (BlockType == BLOCK_TYPE.MainBlock)
                {
                    if (Address < Edid.MainBlockBytes.Length)
                    {
                        // Only when Edid.m_ShiftRequired is set is the value treated as a field
                        // value and moved to the field's position; otherwise it is taken as
                        // already in position.
                        if (Edid.m_ShiftRequired == true)
                        {
                            value = (byte)(value << (NumberOfShifts));
                        }
                        // Clears the field bits with ~Mask, then ORs in the masked value, so
                        // neighbouring fields in the same byte survive.
                        Edid.MainBlockBytes[Address] = (byte)((Edid.MainBlockBytes[Address] & ~Mask) | ((value) & Mask));
                    }
                }
                else
                {
                    if (Address < Edid.MainBlockBytes.Length)
                    {
                        if (Edid.m_ShiftRequired == true)
                        {
                            value = (byte)(value << (NumberOfShifts));
                        }
                        Edid.MainBlockBytes[Address] = (byte)((Edid.MainBlockBytes[Address] & ~Mask) | ((value) & Mask));
                    }
                }
            }
        }



        /// <summary>
        /// Writes the current masked byte back through the Data setter, with the same effect as the
        /// constructor's final step.
        /// </summary>
        public void ReadMemory()
        {
            if (BlockType == BLOCK_TYPE.MainBlock)
            {
                if (Edid.MainBlockBytes.Length > Address)
                {
                    Data = (byte)(Edid.MainBlockBytes[Address] & Mask);
                }
            }
            else
            {
                if (Edid.MainBlockBytes.Length > Address)
                {
                    Data = (byte)(Edid.MainBlockBytes[Address] & Mask);
                }
            }        
        }
        /// <summary>
        /// A non-zero mask or a shift other than -1 replaces the stored one first. Returns false
        /// after showing a message box when the value does not fit, and true otherwise, including
        /// when the address is out of range.
        /// </summary>
        public bool UpdateMemory(byte newData, int mask = 0, int numberOfShifts = -1)
        {
            if (mask != 0)
                Mask = mask;
            if (numberOfShifts != -1)
                NumberOfShifts = numberOfShifts;
            // A full-byte mask stores newData unshifted and unchecked.
            if (Mask == 0xFF)
            {
                if (BlockType == BLOCK_TYPE.MainBlock)
                {
                    if (Edid.MainBlockBytes.Length > Address)
                    {
                        Edid.MainBlockBytes[Address] = (byte)((Edid.MainBlockBytes[Address] & ~Mask) | ((newData) & Mask));
                    }
                }
                else
                {
                    if (Edid.MainBlockBytes.Length > Address)
                    {
                        Edid.MainBlockBytes[Address] = (byte)((Edid.MainBlockBytes[Address] & ~Mask) | ((newData) & Mask));
                    }
                }
            }
            else
            {
                int shifted = newData << (NumberOfShifts);
                // The limit comes from the mask's bit length, not its width: mask 0x30 is
                // "110000", length 6, MaxValue 63. With shift 4, newData 3 becomes 48 and is
                // stored, while newData 4 becomes 64 and is rejected.
                double length = Convert.ToString(Mask, 2).TrimStart('0').Length;
                double MaxValue = Math.Pow(2, length) - 1;
                if ((int)MaxValue < shifted)
                {
                    MessageBox.Show("Invalid Input Maximun Value = " + MaxValue);
                    return false;
                }
                newData = (byte)shifted;
                if (BlockType == BLOCK_TYPE.MainBlock)
                {
                    if (Edid.MainBlockBytes.Length > Address)
                    {
                        Edid.MainBlockBytes[Address] = (byte)((Edid.MainBlockBytes[Address] & ~Mask) | ((newData) & Mask));
                    }
                }
                else
                {
                    if (Edid.MainBlockBytes.Length > Address)
                    {
                        Edid.MainBlockBytes[Address] = (byte)((Edid.MainBlockBytes[Address] & ~Mask) | ((newData) & Mask));
                    }
                }
            }
            return true;
        }


    } // end Class
} // end namespace
