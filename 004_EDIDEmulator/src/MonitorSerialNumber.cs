/*
 * Builds an element of 18 consecutive byte positions from StartIndex, each starting at 0xFF and
 * marked as extension-block data. They are grouped into five editable sub-elements: one two-byte
 * sub-element, three single bytes and a 13-byte run. With StartIndex 72, the first sub-element
 * covers 72 and 73, the single bytes cover 74 through 76, and the run covers 77 through 89.
 */
#region

using System.Collections.Generic;

#endregion

namespace EDIDEmulator
{
    internal class MonitorSerialNumber : BaseEdidElement, IEdidElement
    {
        public MonitorSerialNumber(int StartIndex = 0)
        {
            Name = "Monitor Serial Number";
            m_EDID_Struct = EDID_STRUCTURE.CHECK_SUM;
            m_SubElements = new List<IEdidSubElement>();
            List<ByteData> bytes = new List<ByteData>();

            // First Sub Block - 2 bytes
            bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            // Both bytes go into the same list, so the first sub-element holds two positions. Each
            // later sub-element starts a fresh list.
            bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SSTag = new EDIDSubElement("Flag", bytes, ValueEditOption.VARIABLE);

            //FLAG

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement Flag = new EDIDSubElement("Flag", bytes, ValueEditOption.VARIABLE);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SerialNoTag = new EDIDSubElement("Serial Number Tag", bytes, ValueEditOption.VARIABLE);

            //Flag
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement Flag1 = new EDIDSubElement("Flag", bytes, ValueEditOption.VARIABLE);

            bytes = new List<ByteData>();
            //Data Block 13 bytes /////////
            for (int i = 0; i < 13; i++)
            {
                // Continues after the last single byte, so with StartIndex 0 the run covers
                // positions 5 through 17.
                bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            }

            EDIDSubElement Monitor_Serial_Number_Data = new EDIDSubElement("Serial number data", bytes,
                ValueEditOption.VARIABLE);

            // Added in byte order, so list order matches position order.
            m_SubElements.Add(SSTag);
            m_SubElements.Add(Flag);
            m_SubElements.Add(SerialNoTag);
            m_SubElements.Add(Flag1);
            m_SubElements.Add(Monitor_Serial_Number_Data);


            //End of Monitor Serial Number
        }
    }
}
