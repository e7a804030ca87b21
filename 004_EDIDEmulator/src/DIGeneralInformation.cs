/*
 * Builds the General Information element from two single-byte variable sub-elements in the
 * extension block: a block header at the given index, then a version number.
 */
using System;
using System.Collections.Generic;

namespace EDIDEmulator
{
    class DIGeneralInformation : BaseEdidElement, IEdidElement
    {
        #region Constructor

        public DIGeneralInformation(int StartIndex)
        {
            Name = @"General Information";

            m_EDID_Struct = EDID_STRUCTURE.DI_GENERAL_INFORMATION;

            m_SubElements = new List<IEdidSubElement>();
            List<ByteData> listByteBlockHeader = new List<ByteData>();
            // Post-increment stores the header at the original index and advances StartIndex, so
            // the version byte lands one position later: start 10 gives header 10 and version 11.
            listByteBlockHeader.Add(new ByteData((StartIndex++), 0xFF, BLOCK_TYPE.ExtensionBlock));
            var subElement = new EDIDSubElement("Block Header", listByteBlockHeader, ValueEditOption.VARIABLE);
            m_SubElements.Add(subElement);

            //Version Number
            List<ByteData> listByteVersionNo = new List<ByteData>();
            listByteVersionNo.Add(new ByteData(StartIndex, 0xFF, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Version Number", listByteVersionNo, ValueEditOption.VARIABLE);
            m_SubElements.Add(subElement);

        }

        #endregion Constructor

    }
}
