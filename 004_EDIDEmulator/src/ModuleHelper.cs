/*
 * Static helpers shared across the program. They provide an append-only text logger, wrappers that
 * read and write device registers over I2C through a CypressFx3 object at device address 0x04, a
 * checksum routine over 128-byte blocks of Edid.MainBlockBytes, and two routines that shift bytes
 * inside one 128-byte block while keeping the array length unchanged. The I2C wrappers and the
 * checksum routine report failures through DebugLoggerWrite instead of throwing. The byte-shifting
 * routines return null on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using DevComponents.DotNetBar.SuperGrid;

// Purpose : This file contains implementation of all generic functions and global variables used in the entire application
namespace EDIDEmulator
{
    public static class ModuleHelper
    {
        /// <summary>
        /// To log the error on the file
        /// </summary>
        /// <param name="error"></param>
        public static void DebugLoggerWrite(string error)
        {
           
           
                // If creating the folder or appending fails, only a message box appears and the
                // error text itself is not written anywhere.
                try
                {
                    if (!Directory.Exists(DebugLoggerFilePath))
                    {
                        Directory.CreateDirectory(DebugLoggerFilePath);
                    }

                    // The path is treated as a folder and the file name is appended to it. The
                    // using block closes the file after each line, so every call reopens it.
                    using (StreamWriter file = File.AppendText(DebugLoggerFilePath + "\\EDIDDebug.txt"))
                    {
                        file.WriteLine(error);
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Error In Debug Logger");
                }
            }

        /// <summary>
        /// This is a public mutable field, so assigning it redirects every later log write to a new
        /// folder.
        /// </summary>
        public static string DebugLoggerFilePath = @"C:\BRIVATRA";

        public static void Initialize()
        {
             
        }


        /// <summary>
        /// Device address used by ReadI2C and WriteI2C below.
        /// </summary>
        static byte m_devAddress = 0x04;

        /// <summary>
        /// Function to read I2C for the given address and returing the byte[] that has been read
        /// </summary>
        /// <returns></returns>
        
        public static byte[] ReadI2C(ref CypressFx3 cyFx3, UInt16 startAddress, int numberOfBytesToRead)
        {
            // Stays null if the device call throws, so callers must check the result for null.
            Byte[] dataBuffer = null;
            bool status = false;

            try
            {
                // numberOfBytesToRead is passed by ref, but any value the device call changes it
                // to is not handed back to the caller.
                status = cyFx3.ReadI2C(m_devAddress, startAddress, ref numberOfBytesToRead, out dataBuffer);
                if (!status)
                {
                    DebugLoggerWrite("Not able to read the SCDCS Register");
                }
            }
            catch (Exception ex)
            {
                DebugLoggerWrite("Not able to read the SCDCS Register" + "\n" + ex.ToString());
            }

            return dataBuffer;
        }

        /// <summary>
        /// Function to compute the checksum of the block given by the block index sent by the caller
        /// </summary>
        public static void CalculateCheckSum(Int32 BlockStartIndex)
        {

            try
            {
                // The first byte of a block is its tag. Tag 0x02 runs CEA validation before the
                // sum is taken, and other tags go straight to summing.
                switch (Edid.MainBlockBytes[BlockStartIndex])
                {
                    case 0x02: // CEA extension block tag
                        CEABlockValidationClass.ValidateCEABlockData(BlockStartIndex);
                        break;
                }
                int sumValue = 0;
                string blockHexValue = "";
                // Bytes BlockStartIndex through BlockStartIndex+126 are summed, and the 128th byte
                // of the block receives the checksum.
                int EndIndex = BlockStartIndex + 127;
                
                for (int j = BlockStartIndex; j < EndIndex; j++)
                {
                    blockHexValue = blockHexValue + Edid.MainBlockBytes[j].ToString("X") + " ";
                    sumValue = sumValue + Edid.MainBlockBytes[j];
                }
                
                // The checksum makes the whole block sum to zero modulo 256. For example, a sum of
                // 4660 gives 4660 % 256 = 52, so the checksum is 256 - 52 = 204 (0xCC). A sum
                // divisible by 256 gives 256, which the byte cast turns into 0.
                Byte sumCheck = (byte)(256 - (Convert.ToInt64(sumValue) % 256));
               
                Edid.MainBlockBytes[EndIndex] = sumCheck;
            }
            catch (Exception E)
            {
                DebugLoggerWrite(E.ToString());
            }

        }

        
        /// <summary>
        /// Function to write I2C for the given data within given address
        /// </summary>
        /// <returns></returns>
        public static bool WriteI2C(ref CypressFx3 cyFx3, UInt16 startAddress, byte[] dataBuffer)
        {
            bool status = false;

            try
            {
                // The whole dataBuffer is written. A null buffer throws here, the exception is
                // logged, and the method returns false.
                status = cyFx3.WriteI2C(m_devAddress, startAddress, dataBuffer, dataBuffer.Length);
                if (!status)
                {
                    DebugLoggerWrite("Not able to write the SCDCS Register");
                }
            }
            catch (Exception ex)
            {
                DebugLoggerWrite("Not able to write the SCDCS Register " + "\n" + ex.ToString());
            }
            return status;
        }
      
        /// <summary>
        /// To read and write the Scrambler status
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public static bool CheckScramblerEnabled(ref CypressFx3 cyFx3, int setValue, out string strValue)
        {
            // Reads register 0x20, replaces its bit 0 with the requested value, writes the byte
            // back, then re-reads it. strValue ends as "0" or "1".
            strValue = "";
            bool status = false;
            int numBytesToWrite = 1;
            int numBytesToRead = 1;
            byte[] rdData1;
            int outBuf;
            byte _devAddr = 0x04;
            UInt16 regAddr = 0;
            // Only the low bit of setValue is kept, so 3 becomes 1 and 2 becomes 0.
            setValue = setValue & 0x0001;
            int i;
            for (i = 0; i < 1; i++)
            {
                try
                {
                    regAddr = 0x20;

                    UInt32 wrDataLen = 1;
                    rdData1 = new byte[wrDataLen];
                    status = cyFx3.ReadI2C(_devAddr, regAddr, ref numBytesToRead, out rdData1);
                    strValue = Convert.ToString((rdData1[0] & 0x01));
                    // Bits 1 to 7 are preserved. For example, reading 0xA6 with setValue 1 writes
                    // 0xA7.
                    rdData1[0] = (byte)((rdData1[0] & 0xFE) | setValue);

                    // This overwrites the status from the read above, so the check after the loop
                    // tests only the write result.
                    status = cyFx3.WriteI2C(_devAddr, regAddr, rdData1, numBytesToWrite);
                    strValue = Convert.ToString((rdData1[0] & 0x01));
                }
                catch (Exception ex)
                {
                    // The loop runs once, so this test is always true. Any exception from the read
                    // or write shows a message box and returns false.
                    if (i < 1)
                    {
                        ex.ToString();

                        MessageBox.Show("Invalid Address");
                        return false;
                    }
                }

            }
            if (status)
            {
                regAddr = 0x20;
                numBytesToRead = 1;

                // This read-back sits outside any try, so an exception here reaches the caller.
                // Its result replaces both status and strValue with what the register actually
                // holds.
                status = cyFx3.ReadI2C(_devAddr, regAddr, ref numBytesToRead, out rdData1);
                strValue = Convert.ToString((rdData1[0] & 0x01));
                
            }
           
            else
            {
             
                DebugLoggerWrite("Not able to read the SCDCS Register");
                return false;
            }
        
            return status;

        }
        /// <summary>
        /// To removing bytes from the Main EDID block
        /// </summary>
        /// <param name="NumberOfBytesToRemove"></param>
        /// <param name="indexToRemove"></param>
        /// <param name="BlockNumberToRemoveFrom"></param>
        /// <param name="ArrayInWhichToRemove"></param>
        /// <returns></returns>
        public static Byte[] RemoveBytesFromMainBlock(Int32 NumberOfBytesToRemove, Int32 indexToRemove, Int32 BlockNumberToRemoveFrom, Byte[] ArrayInWhichToRemove)
        {
            try
            {
                List<Byte> zeroBytes = new List<Byte>();
                // Index of the checksum byte of the given block, for example 127 for block 0 and
                // 255 for block 1.
                Int32 EndWhereToAdd = 127 + BlockNumberToRemoveFrom * 128;
                for (int i = 0; i < NumberOfBytesToRemove; i++)
                {
                    zeroBytes.Add(new Byte());
                    System.Diagnostics.Debug.WriteLine("Added dummy byte = " + zeroBytes[i]);
                }

                List<Byte> blockBytes = ArrayInWhichToRemove.ToList();
                // Removes the bytes just after indexToRemove, then pads zeros ahead of the
                // checksum position so the length and later blocks stay in place. For block 0,
                // removing 3 after index 10 drops bytes 11 to 13. Zeros are then inserted at 124
                // of the shortened list, so they fill 124 to 126 and the checksum returns to 127.
                blockBytes.RemoveRange(indexToRemove + 1, NumberOfBytesToRemove);

                //Add bytes till the end of block
                blockBytes.InsertRange((EndWhereToAdd - NumberOfBytesToRemove), zeroBytes);

                return blockBytes.ToArray();
            }
            catch (Exception)
            {
            }
            // Reached when any step throws, for example a range that runs past the array.
            return null;
        }

        /// <summary>
        /// To insert empty bytes after the given index, dropping the same number of bytes before the end of the block
        /// </summary>
        /// <param name="NumberOfBytesToAdd"></param>
        /// <param name="indexToAdd"></param>
        /// <param name="BlockNumberToAdd"></param>
        /// <param name="ArrayInWhichToAdd"></param>
        /// <param name="ValuesToBeAdded"></param>
        /// <returns></returns>
        public static Byte[] AddBytesIntoArray(Int32 NumberOfBytesToAdd, Int32 indexToAdd, Int32 BlockNumberToAdd, Byte[] ArrayInWhichToAdd, Byte[] ValuesToBeAdded = null)
        {
            try
            {
                List<Byte> zeroBytes = new List<Byte>();
                // Index of the checksum byte of the target block, which is kept in place.
                Int32 EndWhereToAdd = 127 + BlockNumberToAdd * 128;

                List<Byte> blockBytes = ArrayInWhichToAdd.ToList();
                for (int i = 0; i < NumberOfBytesToAdd; i++)
                {
                    // Drops the last data bytes before the checksum, removing 126 first, then 125,
                    // and so on, to make room for the inserted zeros.
                    blockBytes.RemoveAt(EndWhereToAdd - 1 - i);
                    zeroBytes.Add(new Byte());
                    System.Diagnostics.Debug.WriteLine("Added dummy byte = " + zeroBytes[i]);
                }

                // For block 0, adding 2 after index 20 removes bytes 126 and 125 and puts zeros at
                // 21 and 22. Old bytes 21 to 124 move to 23 to 126, and the checksum stays at 127.
                blockBytes.InsertRange(indexToAdd + 1, zeroBytes);

                return blockBytes.ToArray();
            }
            catch (Exception)
            {
            }
            // Null on any failure, for example an index outside the array.
            return null;
        }

 
    }
}
