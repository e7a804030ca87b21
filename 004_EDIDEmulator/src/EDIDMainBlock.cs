/*
 * Declares EDIDMainBlock with an empty constructor and a static UpdateRawBytes that returns true
 * for any arguments.
 */
using System.Collections.Generic;

namespace EDIDEmulator
{
    class EDIDMainBlock
    {
        public EDIDMainBlock()
        { }

        #region Public Methods

        public static bool UpdateRawBytes(int startByte, int startBit, int numberOfBits, List<byte> bytes)
        {
            return true;
        }

        #endregion
    }
}
