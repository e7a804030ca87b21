/*
 * Builds editable field descriptions for parts of an EDID byte image. Each element class's
 * constructor takes a start index and fills m_SubElements with named EDIDSubElement entries. Each
 * entry lists one or more ByteData records, built from a byte index, a mask and
 * BLOCK_TYPE.ExtensionBlock; a field spread over several bytes often lists the higher offset
 * first. Some constructors read Edid.MainBlockBytes while building, so a length or flag in the
 * data decides how many fields follow and where they sit, and the bytes must be loaded before the
 * element is constructed. Two further classes keep a name-keyed list of dependents (index, mask,
 * shift) and can merge one such map into another.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

namespace EDIDEmulator
{
    /// <summary>
    /// Describes one detailed timing block spanning 18 bytes, S to S+17, as editable fields;
    /// everything is built in the constructor.
    /// </summary>
    class DetailedTimingDescriptor : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// StartIndex (called S here) is the first byte of the block. The constructor moves
        /// StartIndex back and forth to reach each field's bytes and ends on S+17, the flags byte.
        /// DTDNum only feeds the display name, and both parameters default to 0.
        /// </summary>
        public DetailedTimingDescriptor(int StartIndex = 0, int DTDNum = 0)
        {
            // For DTDNum 2 the name becomes "2 Detailed Timing Descriptor".
            Name = DTDNum + " Detailed Timing Descriptor";
            m_EDID_Struct = EDID_STRUCTURE.DETAILED_TIMING_DESCRIPTOR;
            m_SubElements = new List<IEdidSubElement>();

            List<ByteData> veriableListData = new List<ByteData>();
            // The pre-increment and then pre-decrement list S+1 before S, so the two-byte pixel
            // clock has its higher-offset byte first, and StartIndex is back at S afterwards.
            veriableListData.Add(new ByteData(++StartIndex, 255, BLOCK_TYPE.ExtensionBlock));//1
            veriableListData.Add(new ByteData(--StartIndex, 255, BLOCK_TYPE.ExtensionBlock));//0
            EDIDSubElement SubElement = new EDIDSubElement("Pixel Clock", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            StartIndex = StartIndex + 2;
            veriableListData = new List<ByteData>();


            // From here most fields are reached by stepping forward to a shared high-bits byte,
            // stepping back to the field's full low byte, then advancing. Horizontal addressable
            // uses S+4 with mask 240 and S+2 with all bits.
            StartIndex = StartIndex + 2;
            veriableListData.Add(new ByteData(StartIndex, 240, BLOCK_TYPE.ExtensionBlock));//4
            StartIndex = StartIndex - 2;
            veriableListData.Add(new ByteData(StartIndex, 255, BLOCK_TYPE.ExtensionBlock));//2
            SubElement = new EDIDSubElement("Horizontal Addressable Video in pixels", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            StartIndex = StartIndex + 2;
            veriableListData = new List<ByteData>();
            // S+4 is split between two fields: mask 15 gives its low nibble to horizontal
            // blanking, while mask 240 gave the high nibble to horizontal addressable. The
            // blanking low byte is S+3, and the post-increment leaves StartIndex at S+4.
            veriableListData.Add(new ByteData(StartIndex, 15, BLOCK_TYPE.ExtensionBlock));//68
            StartIndex = StartIndex - 1;
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//3
            SubElement = new EDIDSubElement("Horizontal Blanking in pixels", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            // Moves to S+5; the vertical addressable and vertical blanking fields repeat the
            // horizontal pattern on S+5, S+6 and the shared byte S+7.
            StartIndex = StartIndex + 1;
            veriableListData = new List<ByteData>();

            StartIndex = StartIndex + 2;
            veriableListData.Add(new ByteData(StartIndex, 240, BLOCK_TYPE.ExtensionBlock));//7
            StartIndex = StartIndex - 2;
            veriableListData.Add(new ByteData(StartIndex, 255, BLOCK_TYPE.ExtensionBlock));//5
            SubElement = new EDIDSubElement("Vertical Addressable Video in lines", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            StartIndex = StartIndex + 2;
            veriableListData = new List<ByteData>();
            veriableListData.Add(new ByteData(StartIndex, 15, BLOCK_TYPE.ExtensionBlock));//48
            StartIndex = StartIndex - 1;
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//6
            SubElement = new EDIDSubElement("Vertical Blanking in lines", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            StartIndex = StartIndex + 1;

            veriableListData = new List<ByteData>();

            StartIndex = StartIndex + 3;
            // S+11 is shared by four fields through disjoint two-bit masks: 192 (bits 7–6) here,
            // then 48, 12 and 3 for horizontal sync width, vertical front porch and vertical sync
            // width. Their low bytes are S+8, S+9 and the two nibbles of S+10.
            veriableListData.Add(new ByteData(StartIndex, 192, BLOCK_TYPE.ExtensionBlock));//11
            StartIndex = StartIndex - 3;
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//8
            SubElement = new EDIDSubElement("Horizontal Front Porch in pixels", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            veriableListData = new List<ByteData>();

            StartIndex = StartIndex + 2;
            veriableListData.Add(new ByteData(StartIndex, 48, BLOCK_TYPE.ExtensionBlock));//12
            StartIndex = StartIndex - 2;
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//9
            SubElement = new EDIDSubElement("Horizontal Sync Pulse Width in pixels", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            veriableListData = new List<ByteData>();

            StartIndex = StartIndex + 1;
            veriableListData.Add(new ByteData(StartIndex, 12, BLOCK_TYPE.ExtensionBlock));//106
            StartIndex = StartIndex - 1;
            // S+10 is split between vertical front porch (mask 240, high nibble) and vertical sync
            // width (mask 15, low nibble). There is no increment here, so the next field can reuse
            // S+10.
            veriableListData.Add(new ByteData(StartIndex, 240, BLOCK_TYPE.ExtensionBlock));//10
            SubElement = new EDIDSubElement("Vertical Front Porch in Lines", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            veriableListData = new List<ByteData>();

            StartIndex = StartIndex + 1;
            veriableListData.Add(new ByteData(StartIndex, 3, BLOCK_TYPE.ExtensionBlock));//109
            StartIndex = StartIndex - 1;
            veriableListData.Add(new ByteData(StartIndex++, 15, BLOCK_TYPE.ExtensionBlock));//13
            SubElement = new EDIDSubElement("Vertical Sync Pulse Width in Lines", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            StartIndex = StartIndex + 1;

            veriableListData = new List<ByteData>();

            StartIndex = StartIndex + 2;
            // The image sizes share S+14: the horizontal size takes its high nibble together with
            // S+12, and the vertical size takes its low nibble together with S+13.
            veriableListData.Add(new ByteData(StartIndex, 240, BLOCK_TYPE.ExtensionBlock));//117
            StartIndex = StartIndex - 2;
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//14
            SubElement = new EDIDSubElement("Horizontal Addressable Video Image Size in mm", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            veriableListData = new List<ByteData>();

            StartIndex = StartIndex + 1;
            veriableListData.Add(new ByteData(StartIndex, 15, BLOCK_TYPE.ExtensionBlock));//0
            StartIndex = StartIndex - 1;
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//15
            SubElement = new EDIDSubElement("Vertical Addressable Video Image Size in mm", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            StartIndex = StartIndex + 1;

            veriableListData = new List<ByteData>();
            // The border bytes S+15 and S+16 each form one full-byte field with no shared bits.
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//16
            SubElement = new EDIDSubElement("Right Horizontal Border/Left Horizontal Border", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            veriableListData = new List<ByteData>();
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//17
            SubElement = new EDIDSubElement("Top Vertical Border/Bottom Vertical Border", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            veriableListData = new List<ByteData>();
            // StartIndex is now S+17 and stays there. Signal interface (mask 128), stereo (mask
            // 97) and the sync definitions (mask 30) split this one flags byte, and the three
            // masks together cover all eight bits.
            veriableListData.Add(new ByteData(StartIndex, 128, BLOCK_TYPE.ExtensionBlock));//128
            SubElement = new EDIDSubElement("Signal Interface Type", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            veriableListData = new List<ByteData>();
            veriableListData.Add(new ByteData(StartIndex, 97, BLOCK_TYPE.ExtensionBlock));//241

            Dictionary<string, byte> preferdValueDict = new Dictionary<string, byte>();
            // Every listed value fits inside mask 97 (bits 6, 5 and 0). For example, side-by-side
            // is 97 with all three bits set, and 4-way is 96 with bits 6 and 5 set.
            preferdValueDict.Add("Normal Display – No Stereo", 0);//0
            preferdValueDict.Add("Field sequential stereo, right image when stereo sync signal", 32);//32
            preferdValueDict.Add("Field sequential stereo, left image when stereo sync signal", 64);//64
            preferdValueDict.Add("2-way interleaved stereo, right image on even lines", 33);//33
            preferdValueDict.Add("2-way interleaved stereo, left image on even lines", 65);//65
            preferdValueDict.Add("4-way interleaved stereo", 96);//96
            preferdValueDict.Add("Side-by-Side interleaved stereo", 97);//97

            // Unlike the other fields, this one is built with ValueEditOption.FIXED_LIST and the
            // dictionary of named byte values.
            SubElement = new EDIDSubElement("Stereo Viewing Support:", veriableListData, ValueEditOption.FIXED_LIST, preferdValueDict);
            m_SubElements.Add(SubElement);

            // Reads bit 3 (0x08) of the flags byte S+17 from Edid.MainBlockBytes during
            // construction, so the label chosen below is fixed when the object is built.
            int vertcalSync = Edid.MainBlockBytes[StartIndex] & 0x08;

            // Both branches register S+17 with mask 30 (bits 4–1); they differ only in the
            // sub-element label.
            if (vertcalSync == 1)
            {
                veriableListData = new List<ByteData>();
                veriableListData.Add(new ByteData(StartIndex, 30, BLOCK_TYPE.ExtensionBlock));//30
                SubElement = new EDIDSubElement("Analog Sync Signal Definitions", veriableListData, ValueEditOption.VARIABLE);
                m_SubElements.Add(SubElement);
            }
            else
            {
                veriableListData = new List<ByteData>();
                veriableListData.Add(new ByteData(StartIndex, 30, BLOCK_TYPE.ExtensionBlock));//30
                SubElement = new EDIDSubElement("Digital Sync Signal Definitions", veriableListData, ValueEditOption.VARIABLE);
                m_SubElements.Add(SubElement);
            }
        }
    }

    /// <summary>
    /// Describes a variable-length block whose first byte packs a tag and a length; the number of
    /// payload fields depends on that length.
    /// </summary>
    class VendorSpecificDataBlock : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// Holds the low five bits of the first byte, so it ranges from 0 to 31.
        /// </summary>
        public int m_VendorSpecificByteLen = 0;

        /// <summary>
        /// StartIndex (S) is the tag/length byte; the identifier takes S+1 to S+3, and the payload
        /// starts at S+4.
        /// </summary>
        public VendorSpecificDataBlock(int StartIndex = 0) // OK
        {
            Name = "Vendor Specific Data Block";
            m_EDID_Struct = EDID_STRUCTURE.VENDOR_SPECIFIC_DATA_94_9A;
            m_SubElements = new List<IEdidSubElement>();

            List<ByteData> veriableListData = new List<ByteData>();

            //1
            veriableListData = new List<ByteData>();
            // The tag and the length share byte S: mask 224 covers bits 7–5 and mask 31 covers
            // bits 4–0. A byte of 0x67 gives tag bits 011 and length 7.
            veriableListData.Add(new ByteData(StartIndex, 224, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SubElement = new EDIDSubElement("Tag", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //2
            m_VendorSpecificByteLen = Edid.MainBlockBytes[StartIndex] & 31;
            veriableListData = new List<ByteData>();
            // The length is read before this post-increment, so it comes from byte S; StartIndex
            // then moves to S+1.
            veriableListData.Add(new ByteData(StartIndex++, 31, BLOCK_TYPE.ExtensionBlock));
            SubElement = new EDIDSubElement("Length of Vendor Specification Byte", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //3
            veriableListData = new List<ByteData>();
            // Three consecutive bytes, S+1 to S+3, form one field listed in ascending order,
            // unlike the multi-byte timing fields.
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//51
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//102
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//1a
            SubElement = new EDIDSubElement("24-bit IEEE Registration Identifier", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            // The loop treats the length as the three identifier bytes plus payload, and emits the
            // payload as two-byte fields, the last one a single byte when the payload length is
            // odd. For example, length 7 leaves 4 payload bytes: i = 0 and
            // 2 give "Payload1" and "Payload3", because names use i + 1. A length of 3 or less
            // adds no payload fields.
            for (int i = 0; i < m_VendorSpecificByteLen - 3; i = i + 2)
            {
                // Each payload field starts with one byte. A second byte is added only when i + 1
                // still lies inside the payload, so StartIndex advances by exactly the payload
                // length. With length 6 the 3 payload bytes split as two bytes, then one.
                veriableListData = new List<ByteData>();
                veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//51
                if (i + 1 < m_VendorSpecificByteLen - 3)
                    veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//102
                SubElement = new EDIDSubElement("Vendor Specific Data Block Payload" + (i + 1), veriableListData, ValueEditOption.VARIABLE);
                m_SubElements.Add(SubElement);
            }
        }
    }

    /// <summary>
    /// Record of a byte index, a mask and a shift count, stored in lists by
    /// FieldDependencyInformation; both constructors only assign the three fields.
    /// </summary>
    public class DependentFieldInformation
    {
        public int FieldIndex;

        public byte FieldMask;

        public byte FieldNumberOfShifts;

        /// <summary>
        /// The default constructor yields index 0, mask 0 and shift 0.
        /// </summary>
        public DependentFieldInformation()
        {
            FieldIndex = 0;
            FieldMask = 0;
            FieldNumberOfShifts = 0;
        }

        public DependentFieldInformation(int index, byte mask, byte Shift)
        {
            FieldIndex = index;
            FieldMask = mask;
            FieldNumberOfShifts = Shift;
        }
    }

    /// <summary>
    /// Maps a field name to a list of DependentFieldInformation entries. Names use the dictionary's
    /// default string comparison, which is ordinal and case-sensitive.
    /// </summary>
    public class FieldDependencyInformation
    {
        /// <summary>
        /// Private, so entries come in only through AddFieldDependency or MergeDependency.
        /// </summary>
        private Dictionary<string, List<DependentFieldInformation>> FieldsWithDependency;

        public FieldDependencyInformation()
        {
            FieldsWithDependency = new Dictionary<string, List<DependentFieldInformation>>();

        }
        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller's changes to it show in this
        /// map. An unknown name gives null; a null name makes ContainsKey throw
        /// ArgumentNullException, which the catch also turns into null.
        /// </summary>
        public List<DependentFieldInformation> GetFieldDependents(string FieldName)
        {
            try
            {
                if (FieldsWithDependency.ContainsKey(FieldName))
                {
                    return FieldsWithDependency[FieldName];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Appends to the existing list or creates a one-entry list. Entries are not checked for
        /// duplicates, so adding the same info twice lists it twice. A null name throws here, since
        /// this method catches nothing.
        /// </summary>
        public void AddFieldDependency(string FieldName, DependentFieldInformation DependentFieldInfo)
        {
            if (FieldsWithDependency.ContainsKey(FieldName))
            {
                FieldsWithDependency[FieldName].Add(DependentFieldInfo);
            }
            else
            {
                List<DependentFieldInformation> ListOfFields = new List<DependentFieldInformation>();
                ListOfFields.Add(DependentFieldInfo);
                FieldsWithDependency.Add(FieldName, ListOfFields);
            }
        }

        /// <summary>
        /// Copies every entry of infoToBeMerged into this map through AddFieldDependency. Names
        /// present in both maps end with this map's entries followed by the other's, and new names
        /// get new lists. Any exception, such as one from a null argument, ends the merge quietly
        /// and keeps whatever was already added.
        /// </summary>
        public void MergeDependency(FieldDependencyInformation infoToBeMerged)
        {
            try
            {
                FieldsWithDependency.Union(infoToBeMerged.FieldsWithDependency);

                // Keys are enumerated from infoToBeMerged while this map gains keys and entries.
                // Appended entries are the same objects
                // held by infoToBeMerged, shared by reference.
                foreach (var Key in infoToBeMerged.FieldsWithDependency.Keys)
                {
                    if (infoToBeMerged.FieldsWithDependency.ContainsKey(Key))
                    {
                        foreach (var Value in infoToBeMerged.FieldsWithDependency[Key])
                        {
                            // Merging the same source twice appends each entry again, because
                            // AddFieldDependency does not filter duplicates.
                            AddFieldDependency(Key, Value);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }


    }

    /// <summary>
    /// A single full-byte field, "ExtID", at StartIndex; there is no increment because nothing
    /// follows.
    /// </summary>
    class ExtID : BaseEdidElement, IEdidElement
    {
        public ExtID(int StartIndex) // OK
        {
            Name = "Ext ID";
            m_EDID_Struct = EDID_STRUCTURE.LC_EXTENSION_ID_00_01;
            m_SubElements = new List<IEdidSubElement>();

            //1
            List<ByteData> veriableListData = new List<ByteData>();
            veriableListData.Add(new ByteData(StartIndex, 255, BLOCK_TYPE.ExtensionBlock));//143
            EDIDSubElement SubElement = new EDIDSubElement("ExtID", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

        }//END of coustructor
    }

    /// <summary>
    /// A single full-byte field labelled Checksum at StartIndex; the class only maps the byte and
    /// computes no sum.
    /// </summary>
    class LSChecksum : BaseEdidElement, IEdidElement
    {
        public LSChecksum(int StartIndex) // OK
        {
            Name = "Check Sum";
            m_EDID_Struct = EDID_STRUCTURE.LC_CHECKSUM_7F_80;
            m_SubElements = new List<IEdidSubElement>();

            //1
            List<ByteData> veriableListData = new List<ByteData>();
            veriableListData.Add(new ByteData(StartIndex, 255, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SubElement = new EDIDSubElement("Checksum", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);
        }
    }

    /// <summary>
    /// Two full-byte fields, version at StartIndex and revision at StartIndex + 1.
    /// </summary>
    class LSExtensionVersionRevision : BaseEdidElement, IEdidElement
    {
        public LSExtensionVersionRevision(int StartIndex) // OK
        {
            Name = "LSExtension Version/Revision";
            m_EDID_Struct = EDID_STRUCTURE.LC_EXTENSION_VERSION_REVISION_01_03;
            m_SubElements = new List<IEdidSubElement>();

            //1
            List<ByteData> veriableListData = new List<ByteData>();
            // The post-increment moves to the next byte so the revision field gets its own byte.
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SubElement = new EDIDSubElement("Version Number", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //2
            veriableListData = new List<ByteData>();
            veriableListData.Add(new ByteData(StartIndex, 255, BLOCK_TYPE.ExtensionBlock));
            SubElement = new EDIDSubElement("Revision Number", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);
        }
    }

    /// <summary>
    /// Lays out a table whose later offsets depend on three length bytes read from
    /// Edid.MainBlockBytes during construction, so the data must be in place before building.
    /// </summary>
    class StringTable : BaseEdidElement, IEdidElement
    {
        public int m_StringTableSize = 0;

        /// <summary>
        /// Each of the three lengths is a raw byte value from 0 to 255, read from the byte just
        /// before its string.
        /// </summary>
        public int m_ManufacturerNameLen = 0;

        public int m_ModelNameLen = 0;

        public int m_SerialNumberLen = 0;

        /// <summary>
        /// Starting from S: size at S, header at S+1, language ID at S+2 to S+5, manufacturer
        /// length at S+6, then each string directly after its length byte. With lengths 3, 4 and 2:
        /// manufacturer string at S+7 to S+9, model length at S+10, model string at S+11 to S+14,
        /// serial length at S+15 and serial string at S+16 to S+17.
        /// </summary>
        public StringTable(int StartIndex) // OK
        {
            Name = "String Table";
            m_EDID_Struct = EDID_STRUCTURE.LC_STRING_TABLE_05_7F;
            m_SubElements = new List<IEdidSubElement>();

            // Stores the value of the first byte; the field offsets that follow come from the
            // three length bytes instead.
            m_StringTableSize = Edid.MainBlockBytes[StartIndex];

            //1
            List<ByteData> veriableListData = new List<ByteData>();
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));//0B
            EDIDSubElement SubElement = new EDIDSubElement("String Table Size", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //2
            veriableListData = new List<ByteData>();
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));
            SubElement = new EDIDSubElement("String Table Header", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //3
            veriableListData = new List<ByteData>();
            // The four language ID bytes form one field in ascending order.
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));
            SubElement = new EDIDSubElement("Language ID structure", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //4
            m_ManufacturerNameLen = Edid.MainBlockBytes[StartIndex];
            veriableListData = new List<ByteData>();
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));
            SubElement = new EDIDSubElement("Manufacturer name string length", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //5
            veriableListData = new List<ByteData>();
            // A zero length adds a sub-element with an empty byte list and leaves StartIndex on
            // the next length byte.
            for (int i = 0; i < m_ManufacturerNameLen; i++)
            {
                veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));
            }
            SubElement = new EDIDSubElement("Manufacturer name string", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //6
            m_ModelNameLen = Edid.MainBlockBytes[StartIndex];
            veriableListData = new List<ByteData>();
            // The length is read before this post-increment, so it comes from the length byte
            // itself; reversing the order would read the first string byte instead.
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));
            SubElement = new EDIDSubElement("Model name string length", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //7
            veriableListData = new List<ByteData>();
            for (int i = 0; i < m_ModelNameLen; i++)
            {
                veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));
            }
            SubElement = new EDIDSubElement("Model name string", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //8
            m_SerialNumberLen = Edid.MainBlockBytes[StartIndex];
            veriableListData = new List<ByteData>();
            veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));
            SubElement = new EDIDSubElement("Serial Number String length", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //9
            veriableListData = new List<ByteData>();
            // Runs past the end of the table only as far as the serial length byte allows;
            // StartIndex ends just after the last serial byte.
            for (int i = 0; i < m_SerialNumberLen; i++)
            {
                veriableListData.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.ExtensionBlock));
            }
            SubElement = new EDIDSubElement("Serial Number string", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

        }//End of constructor
    }

    /// <summary>
    /// Byte S splits into Major (high nibble, mask 240) and Minor (low nibble, mask 15); Update is
    /// the full byte at S+1.
    /// </summary>
    class Unicode_Version : BaseEdidElement, IEdidElement
    {
        public Unicode_Version(int StartIndex) // OK
        {
            Name = "Unicode Version";
            m_EDID_Struct = EDID_STRUCTURE.LC_UNICODE_VERSION_03_05;
            m_SubElements = new List<IEdidSubElement>();

            //1
            List<ByteData> veriableListData = new List<ByteData>();
            // There is no increment here, so Minor reuses byte S; the post-increment on Minor then
            // moves StartIndex to S+1.
            veriableListData.Add(new ByteData(StartIndex, 240, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SubElement = new EDIDSubElement("Major", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //2
            veriableListData = new List<ByteData>();
            veriableListData.Add(new ByteData(StartIndex++, 15, BLOCK_TYPE.ExtensionBlock));
            SubElement = new EDIDSubElement("Minor", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);

            //3
            veriableListData = new List<ByteData>();
            veriableListData.Add(new ByteData(StartIndex, 255, BLOCK_TYPE.ExtensionBlock));//7
            SubElement = new EDIDSubElement("Update", veriableListData, ValueEditOption.VARIABLE);
            m_SubElements.Add(SubElement);
        }
    }

}
