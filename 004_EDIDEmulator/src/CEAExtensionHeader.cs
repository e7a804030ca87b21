/*
 * Describes the first four bytes of a CEA extension block as named sub-elements, each a ByteData
 * that pairs a byte index and bit mask with the extension block type. The constructor walks
 * forward from StartIndex and reads two header bytes from Edid.MainBlockBytes on the way. The
 * revision number chooses how the fourth byte is split. The byte offset is also stored in the
 * shared Edid.m_CEA_ByteOffset. Between those two reads it registers a fixed list of variable CEA
 * data-block field names in FieldDependencyCollection, all tied to the byte-offset byte with a
 * full 8-bit mask.
 */
using System;
using System.Collections.Generic;

namespace EDIDEmulator
{
    /* Class CEAExtensionHeader will have the structure of the first 4 bytes of CEA Extension Block. */
    class CEAExtensionHeader : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// Holds one entry per registered CEA field name; every entry the constructor adds points
        /// at the same header byte with the same full mask.
        /// </summary>
        public FieldDependencyInformation FieldDependencyCollection = new FieldDependencyInformation();
        /* CEA Extension Header constructor. */
        public CEAExtensionHeader(int StartIndex=0)
        {
            // StartIndex is the Tag byte's index and advances as each header byte is consumed.
            // With the default 0 the bytes land at 0 (Tag), 1 (Revision Number), 2 (Byte Offset)
            // and 3 (reserved or flags). Sub-elements are appended in byte order, so list order
            // matches header order.
            Name = "CEA Extension Header";
            m_EDID_Struct = EDID_STRUCTURE.CEA_EXTENSION_HEADER_80_84;
            m_SubElements = new List<IEdidSubElement>();

            /* Tag field is the first byte of the extension block. */
            List<ByteData> ListofTag = new List<ByteData>();
            // Post-increment: the Tag takes the current index and StartIndex then points at the
            // revision byte.
            ListofTag.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SUBTag = new EDIDSubElement("Tag", ListofTag);
            m_SubElements.Add(SUBTag);

            /* Revision number decides the layout of the fourth header byte. */
            int RevisionNumber = Edid.MainBlockBytes[StartIndex];
            // RevisionNumber was read from this same index before the increment below, so it is
            // the revision byte itself; its only use is the 0x01 comparison further down.
            List<ByteData> ListofRevisionNumber = new List<ByteData>();
            ListofRevisionNumber.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SUBRevisionNumber = new EDIDSubElement("Revision Number", ListofRevisionNumber);
            m_SubElements.Add(SUBRevisionNumber);

            {
                /* As CEA Extension Block elements are VARIABLE based, we need to add each field as dependant field.
                * Value change option will be handled in field by field way. */
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.HDMI_Audio_Block_Descriptor_Count.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                // StartIndex is now the Byte Offset position (Tag index + 2) and is not advanced
                // anywhere in this block, so this and every other registration here share that one
                // byte and mask; names come from the CEABlockFieldsWithDependents values via
                // ToString.
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.CEABlock_HDMI_3D_length.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Multi_Present.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Structure_Present.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.CEABlock_HDMI_Video_Present.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.CEABlock_ILatencyPresent.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.CEABlock_LatencyPresent.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.CEABlock_HDMI_VIC_length.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.Audio_Data_Block.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.Colorimetry_Data_Block.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.Speaker_Allocation_Data_Block.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.Vendor_Specific_Data_Block.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.Video_Capability_Data_Block.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.Video_Data_Block.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.HDMI_Audio_Data_Block.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.CEABlock_YCbCr_420_Capability_Bit_Map.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
                // Seventeen names are registered in total, all pointing at the same byte.
                FieldDependencyCollection.AddFieldDependency
                    (
                        CEABlockFieldsWithDependents.CEABlock_YCbCr_420_Video_Data_Block.ToString(),
                        new DependentFieldInformation(StartIndex, CommonConstants.mask_1111_1111)
                    );
            }
            
            /* Extension Header has a byte offset which is used to determine start address of DTD constructs. */
            Edid.m_CEA_ByteOffset = Edid.MainBlockBytes[StartIndex];
            // Edid.m_CEA_ByteOffset was assigned just above from this index before it advances; it
            // is shared state, so constructing another header replaces the value for anything that
            // reads it afterwards.
            List<ByteData> ListofCEA_OFFSET = new List<ByteData>();
            // After this increment StartIndex points at the fourth header byte, which the revision
            // check below interprets.
            ListofCEA_OFFSET.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SUBCEA_OFFSET = new EDIDSubElement("Byte Offset", ListofCEA_OFFSET);
            m_SubElements.Add(SUBCEA_OFFSET);

            /* Revision 1 keeps this byte reserved; later revisions carry the support flags. */
            List<ByteData> ListofRes = new List<ByteData>();
            // Example: revision 0x01 yields a single RESERVED sub-element for byte 3 and returns,
            // leaving four sub-elements in total; any other value, including 0x00, falls through
            // and yields eight (three header bytes plus five fields from byte 3).
            if(RevisionNumber == 0x01)
            {
                ListofRes.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.ExtensionBlock));
                EDIDSubElement SUBRes = new EDIDSubElement("RESERVED", ListofRes);
                m_SubElements.Add(SUBRes);
                return;
            }


            // No increment here: Underscan and the next three flags all address the same byte and
            // differ only by mask; ListofRes is replaced with a new list before each later flag so
            // each sub-element gets its own list.
            ListofRes.Add(new ByteData(StartIndex, CommonConstants.mask_1000_0000, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SUBUnderscan = new EDIDSubElement("Underscan", ListofRes);
            m_SubElements.Add(SUBUnderscan);

            /* Create Sub-element for this. */
            ListofRes = new List<ByteData>();
            ListofRes.Add(new ByteData(StartIndex, CommonConstants.mask_0100_0000, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SUBSupportBasicAudio = new EDIDSubElement("Audio Device Support", ListofRes);
            m_SubElements.Add(SUBSupportBasicAudio);

            /* Create Sub-element for this. */
            ListofRes = new List<ByteData>();
            ListofRes.Add(new ByteData(StartIndex, CommonConstants.mask_0010_0000, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SUBSupportYCbCr4_4_4 = new EDIDSubElement("YCbCr 4:4:4 Support", ListofRes);
            m_SubElements.Add(SUBSupportYCbCr4_4_4);

            /* Create Sub-element for this. */
            ListofRes = new List<ByteData>();
            ListofRes.Add(new ByteData(StartIndex, CommonConstants.mask_0001_0000, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SUBSupportYCbCr4_2_2 = new EDIDSubElement("YCbCr 4:2:2 Support", ListofRes);
            m_SubElements.Add(SUBSupportYCbCr4_2_2);

            /* Create Sub-element for this. */
            ListofRes = new List<ByteData>();
            // Only this last field advances StartIndex; its mask takes the low four bits, so a
            // fourth byte of 0xF2 reads as all four flag bits set and a native DTD count of 2.
            ListofRes.Add(new ByteData(StartIndex++, CommonConstants.mask_0000_1111, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SUBSupportNativeDTD = new EDIDSubElement("Total Number of native DTDs", ListofRes);
            m_SubElements.Add(SUBSupportNativeDTD);
        }
    }
}
