/*
 * Parses the data block collection of a CEA extension held in Edid.MainBlockBytes into an ordered
 * list of named fields. Each field is an EDIDSubElement over one or more ByteData entries, and
 * each entry gives a byte index and a bit mask. The constructor walks block headers from a start
 * index up to an end index derived from the extension's offset byte. It splits each header into a
 * three-bit tag and a five-bit length and dispatches to one builder per block kind. Each builder
 * takes the read position by ref and advances it past the bytes it describes, which is what moves
 * the walk forward. Several builders also record lengths, a running byte total and field
 * dependencies in public members.
 */
using System;
using System.Collections.Generic;

namespace EDIDEmulator
{
    /// <summary>
    /// The constructor sets Name, m_EDID_Struct and a new m_SubElements list inherited from
    /// BaseEdidElement. Every builder below appends to that list as it reads, so consumers see the
    /// fields in the same order as the bytes of the collection.
    /// </summary>
    class CEADataBlockCollection : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// These hold payload lengths, taken from the low five bits of a header and so ranging from
        /// 0 to 31, for the most recently parsed block of each kind. A second block of the same
        /// kind overwrites the earlier value. A kind that never appears keeps 0.
        /// </summary>
        public int m_VideoByteLen = 0;
        public int m_AudioByteLen = 0;
        public int m_SpeakerAllocationByteLen = 0;
        public int m_VendorSpecificByteLen = 0;
        public int m_ColorimetryBlockLen = 0;
        public int m_VideoCapabilityDataBlockLen = 0;
        /// <summary>
        /// Holds the upper three bits of the HDMI_VIC_LEN/HDMI_3D_LEN byte in an HDMI 1.4 vendor
        /// block, which is the number of HDMI_VIC bytes that follow. It is set only when parsing
        /// reaches that byte.
        /// </summary>
        public int m_HDMI_VIC_length = 0;
        /// <summary>
        /// Holds the number of bytes left for individual 3D entries. This is the low five bits of
        /// the same length byte minus the 0, 2 or 4 bytes used by 3D_Structure_ALL and 3D_MASK.
        /// </summary>
        public int m_HDMI_3D_length = 0;
        /// <summary>
        /// Holds the HDMI video byte masked with 0x60 and not shifted, so it is 0x00, 0x20, 0x40 or
        /// 0x60. The value 0x20 adds the 3D_Structure_ALL pair; 0x40 adds that pair and the 3D_MASK
        /// pair.
        /// </summary>
        public int m_CEA_3D_MultiPresent = 0;
        /// <summary>
        /// Each of these six PrevFieldLen values is TotalLengthofFields as it stood just before the
        /// block's own header and payload were added. In other words, it is the starting 4 plus the
        /// sizes of the tracked blocks parsed ahead of this one. Example: an audio block of length
        /// 9 parsed first gets 4 here and raises the total to 14. A video block of length 6 parsed
        /// next then gets 14.
        /// </summary>
        public int m_VideoBytePrevFieldLen = 0;
        public int m_AudioBytePrevFieldLen = 0;
        public int m_SpeakerAllocationBytePrevFieldLen = 0;
        public int m_VendorSpecificBytePrevFieldLen = 0;
        public int m_ColorimetryBlockPrevFieldLen = 0;
        public int m_VideoCapabilityDataBlockPrevFieldLen = 0;
        /// <summary>
        /// These two values count positions inside the HDMI 1.4 vendor payload, not bytes of the
        /// whole collection. They come from the local counter StartPayLoadNumberForLatency in
        /// GenerateHDMI_1_4_VSDB.
        /// </summary>
        public int m_HDMI_VIC_PrevFieldLen = 0;
        public int m_HDMI_3D_PrevFieldLen = 0;
        /// <summary>
        /// GenerateHDMI_1_4_VSDB sets these to true when the matching flag bit (0x20, 0x80 or 0x40)
        /// is set and the length checks let parsing reach that field. Nothing in this class sets
        /// them back to false.
        /// </summary>
        public bool m_HDMI_Video_Present = false;
        public bool m_LatencyPresent = false;
        public bool m_ILatencyPresent = false;
        /// <summary>
        /// Maps a block kind to the start index of every header of that kind, in the order found.
        /// Standard blocks are keyed by their three-bit tag code. Tag 7 blocks are keyed by the
        /// extended tag byte instead, cast to the same enum. A repeated kind appends to the
        /// existing list rather than replacing it.
        /// </summary>
        public Dictionary<CEABlockSubFields, List<int>> SubBlockIndices = new Dictionary<CEABlockSubFields, List<int>>();


        /// <summary>
        /// Collects, for each named dependent field, the index and mask of the byte that governs
        /// it. Those bytes are the vendor block header, the HDMI_VIC_LEN byte and the HDMI audio
        /// block header. The same name can receive more than one entry.
        /// </summary>
        public FieldDependencyInformation FieldDependencyCollection = new FieldDependencyInformation();
        /// <summary>
        /// Holds the index one past the last byte of the collection, set by the constructor. The
        /// main loop stops when the read position reaches it, and CreateVideoCapabilityDataBlock
        /// checks it before taking extra bytes. It stays 0 when the collection is empty.
        /// </summary>
        int EndIndex = 0;
        /// <summary>
        /// Running total of header plus payload bytes, starting at 4. Audio, video, vendor, speaker
        /// allocation, colorimetry and video capability blocks each add their length plus 1. The
        /// YCbCr 4:2:0 blocks, the HDMI audio block and the reserved paths add nothing.
        /// </summary>
        int  TotalLengthofFields = 4;
        /// <summary>
        /// In a header byte, the top three bits (0xE0) are the tag code and the bottom five (0x1F)
        /// are the payload length. Builders describe the tag and the length as two fields on the
        /// same header byte. Only the length entry advances the position.
        /// </summary>
        byte TagMask = 0xe0;
        byte LenMask = 0x1f;

        /// <summary>
        /// StartIndex must be the index of the first data block header, with at least two bytes
        /// before it, because the byte at StartIndex - 2 sets the extent of the whole collection.
        /// </summary>
        public CEADataBlockCollection(int StartIndex =0)
            : base()
        {
            // This byte is read as the offset where the collection ends, counted from four bytes
            // before StartIndex. That is why 4 means there are no data blocks and why 4 is
            // subtracted below.
            byte CEABlockLen = Edid.MainBlockBytes[StartIndex - 2];
            Name = "CEA Data Block Collection Video Data";
            m_EDID_Struct = EDID_STRUCTURE.CEA_DATA_BLOCK_COLLECTION_VIDEO_DATA_BLOCK_84_8C;
            // A fresh list is made on each construction. Every builder appends to it, so the
            // sub-element order follows byte order across all blocks.
            m_SubElements = new List<IEdidSubElement>();
            List<ByteData> SubFieldData = new List<ByteData>();
            if (CEABlockLen != 4)
            {
                // Example: with StartIndex 0x84 and a length byte of 0x1C, EndIndex is 0x84 + 24 =
                // 0x9C. Headers are then read only while the position is below 0x9C.
                EndIndex = StartIndex + (CEABlockLen - 4);

                // This is a do-while, so at least one header is read once the length byte differs
                // from 4. Each pass relies on the dispatched branch moving StartIndex forward; the
                // loop condition alone cannot move it.
                do
                {
                    int Tag = 0;
                    int Extendedtag = 0;
                    // The tag is kept in place (0x20, 0x40 up to 0xE0) for the switch below, while
                    // Tag >> 5 gives the code 0 to 7 used as the dictionary key. Example: header
                    // 0x49 gives Tag 0x40, code 2 and payload length 9.
                    Tag = Edid.MainBlockBytes[StartIndex] & TagMask;
                    // The first block of a kind creates its index list and later blocks append to
                    // it. SubBlockIndices therefore ends up holding every header position, grouped
                    // by kind.
                    if (SubBlockIndices.ContainsKey((CEABlockSubFields)(Tag >> 5)))
                    {
                        if ((Tag >> 5) == 7)
                        {
                            // For tag code 7 the key is the extended tag in the byte after the
                            // header, so different extended blocks stay apart instead of all being
                            // filed under 7.
                            Extendedtag = Edid.MainBlockBytes[StartIndex + 1];
                            SubBlockIndices[(CEABlockSubFields)Extendedtag].Add(StartIndex);
                        }
                        else
                            SubBlockIndices[(CEABlockSubFields)(Tag >> 5)].Add(StartIndex);
                    }
                    else
                    {
                        List<int> ByteIndexList = new List<int>();
                        
                        ByteIndexList.Add(StartIndex);
                        if ((Tag >> 5) == 7)
                        {
                            Extendedtag = Edid.MainBlockBytes[StartIndex+1];
                            SubBlockIndices.Add((CEABlockSubFields)Extendedtag,ByteIndexList);
                        }
                        else
                        {
                            SubBlockIndices.Add((CEABlockSubFields)(Tag >> 5), ByteIndexList);
                        }
                    }

                    // Dispatches on the unshifted tag. Each builder receives StartIndex by ref
                    // while it still points at the header, and leaves it just past the bytes it
                    // described, which positions the next pass.
                    switch (Tag)
                    {
                        case 0x20:
                            AudioBlockData(ref StartIndex);
                            break;
                        case 0x40:
                            VideoBlockData(ref StartIndex);
                            break;
                        case 0x60:
                            VendorSpecficData(ref StartIndex);
                            break;
                        case 0xe0:
                            // The extended tag code is the first payload byte. It selects among
                            // the builders for video capability (0x00), colorimetry (0x05), YCbCr
                            // 4:2:0 video (0x0E), the 4:2:0 capability map (0x0F) and HDMI audio
                            // (0x12).
                            int Extended_Tag_Code = Edid.MainBlockBytes[StartIndex + 1] & 0xFF;
                            switch (Extended_Tag_Code)
                            {
                                case 0x00:
                                    CreateVideoCapabilityDataBlock(ref StartIndex);
                                    break;
                                case 0x05:
                                    CreateColorimetryBlock(ref StartIndex);
                                    break;
                                case 0x12:
                                    CreateHDMI20AudioDataBlock(ref StartIndex);
                                    break;
                                case 0x0E:
                                    CreateYCbCr420VideoDataBlock(ref StartIndex);
                                    break;
                                case 0x0F:
                                    CreateYCbCr420CapabilityBitMap(ref StartIndex);
                                    break;
                                default:
                                    // The header and the whole payload are kept as one RESERVED
                                    // field, so the next pass reads the following block header.
                                    SubFieldData = new List<ByteData>();
                                    // Example: header 0xE3 at index 0x90 gives ReservedEnd 0x93.
                                    // Bytes 0x90 through 0x93, the header plus three payload
                                    // bytes, go into the RESERVED field and the walk resumes at
                                    // 0x94.
                                    int ReservedEnd = StartIndex + (Edid.MainBlockBytes[StartIndex] & LenMask);
                                    while (StartIndex <= ReservedEnd)
                                        SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                                    EDIDSubElement RESERVED = new EDIDSubElement("RESERVED", SubFieldData);
                                    m_SubElements.Add(RESERVED);
                                    break;
                            }
                            break;
                        case 0x80:
                            // Speaker Allocation Block
                            SpeakerAllocationBlockData(ref StartIndex);
                            break;
                        default:
                            // Tags 0x00, 0xA0 and 0xC0 reach this branch. Only the header byte is
                            // recorded as RESERVED and the position moves on by one, so the next
                            // pass reads the following byte as a header.
                            SubFieldData = new List<ByteData>();
                            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                            EDIDSubElement RESERVED2 = new EDIDSubElement("RESERVED", SubFieldData);
                            m_SubElements.Add(RESERVED2);
                            break;
                    }
                } while (StartIndex < EndIndex);
            }

        }

        /// <summary>
        /// Lays out a YCbCr 4:2:0 capability map block. Tag and length share the header byte, the
        /// extended tag takes the next byte, and the remaining length - 1 payload bytes form one
        /// bit-map field. Example: length 3 gives a two-byte map and moves StartIndex four bytes
        /// past the header's index.
        /// </summary>
        private void CreateYCbCr420CapabilityBitMap(ref int StartIndex)
        {
            List<ByteData> SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex, TagMask, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement Tag_YCbCr420_Cap = new EDIDSubElement("Tag (YCbCr 4:2:0 Capability Bit Map)", SubFieldData);
            m_SubElements.Add(Tag_YCbCr420_Cap);

            SubFieldData = new List<ByteData>();
            // The length is read before the header is consumed, because the length field that
            // follows describes this same index.
            byte YCbCr420_CapabilityLen = (byte)(Edid.MainBlockBytes[StartIndex] & LenMask);
            SubFieldData.Add(new ByteData(StartIndex++, LenMask, BLOCK_TYPE.ExtensionBlock));
            Tag_YCbCr420_Cap = new EDIDSubElement("Length of YCbCr 4:2:0 Capability Bit Map", SubFieldData);
            m_SubElements.Add(Tag_YCbCr420_Cap);

            SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            Tag_YCbCr420_Cap = new EDIDSubElement("ExtendedTag (YCbCr 4:2:0 Capability Bit Map)", SubFieldData);
            m_SubElements.Add(Tag_YCbCr420_Cap);

            SubFieldData = new List<ByteData>();

            // With length 1 only the extended tag is present, so no bit-map element is added.
            // Length 0 adds none either, although the extended tag byte was already consumed
            // above.
            if (YCbCr420_CapabilityLen > 1)
            {
                int i = 0;
                for (i = 0; i < YCbCr420_CapabilityLen - 1; i++)
                {
                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                }
                Tag_YCbCr420_Cap = new EDIDSubElement("YCbCr 4:2:0 Capability Bit Map", SubFieldData);
                m_SubElements.Add(Tag_YCbCr420_Cap);
            }
        }

        /// <summary>
        /// Uses the same header and extended-tag layout as the capability map, but lists the
        /// remaining length - 1 payload bytes together as the YCbCr 4:2:0-only SVD field. That
        /// element is added even when the loop takes no bytes, so length 1 gives an empty field.
        /// </summary>
        private void CreateYCbCr420VideoDataBlock(ref int StartIndex)
        {
            List<ByteData> SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex, TagMask, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement Tag_YCbCr420_VDB = new EDIDSubElement("Tag (YCbCr 4:2:0 Video Data Block)", SubFieldData);
            m_SubElements.Add(Tag_YCbCr420_VDB);

            SubFieldData = new List<ByteData>();
            byte YCbCr420_VideoDataLen = (byte)(Edid.MainBlockBytes[StartIndex] & LenMask);
            SubFieldData.Add(new ByteData(StartIndex++, LenMask, BLOCK_TYPE.ExtensionBlock));
            Tag_YCbCr420_VDB = new EDIDSubElement("Length of YCbCr 4:2:0 Video Data Block", SubFieldData);
            m_SubElements.Add(Tag_YCbCr420_VDB);

            SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            Tag_YCbCr420_VDB = new EDIDSubElement("ExtendedTag (YCbCr 4:2:0 Video Data Block)", SubFieldData);
            m_SubElements.Add(Tag_YCbCr420_VDB);

            SubFieldData = new List<ByteData>();


            // Example: length 4 adds three SVD bytes, so StartIndex ends five bytes past the
            // header, which covers the header plus the payload.
            for (int i = 0; i < YCbCr420_VideoDataLen - 1; i++)
            {
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            }
            Tag_YCbCr420_VDB = new EDIDSubElement("YCbCr 4:2:0 only SVD", SubFieldData);
            m_SubElements.Add(Tag_YCbCr420_VDB);
        }

        /// <summary>
        /// Parses an HDMI audio data block. The number of bytes read follows from the descriptor
        /// count field, not the length field. The block is the header and extended tag, a
        /// multi-stream byte and a count byte, then four bytes per 3D audio descriptor. When the
        /// count is above 0, one four-byte speaker allocation descriptor follows. Example: count 2
        /// consumes 2 + 1 + 1 + 8 + 4 = 16 bytes.
        /// </summary>
        private void CreateHDMI20AudioDataBlock(ref int StartIndex)
        {
            // Any exception ends the method with nothing reported. Because StartIndex is passed by
            // ref, the caller keeps whatever progress was made before the exception.
            try
            {
                List<ByteData> SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex, TagMask, BLOCK_TYPE.ExtensionBlock));
                EDIDSubElement TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Tag (HDMI Audio Block)", SubFieldData);
                m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);

                // Registers the header byte's low five bits as the byte on which the HDMI audio
                // descriptor count depends.
                FieldDependencyCollection.AddFieldDependency(CEABlockFieldsWithDependents.HDMI_Audio_Block_Descriptor_Count.ToString(),
                    new DependentFieldInformation(StartIndex, LenMask, 0));
                SubFieldData = new List<ByteData>();
                byte HDMI_Audio_Block_Len = (byte)(Edid.MainBlockBytes[StartIndex] & LenMask);
                SubFieldData.Add(new ByteData(StartIndex++, LenMask, BLOCK_TYPE.ExtensionBlock));
                TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Length of HDMI Audio Block", SubFieldData);
                m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);

                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Extended Tag Code", SubFieldData);
                m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);
                //Multi stream
                SubFieldData = new List<ByteData>();
                // The multi-stream flag (0x04) and the max stream count (0x03) share one byte.
                // Only the second entry advances the position.
                SubFieldData.Add(new ByteData(StartIndex, 0x04, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte9D = new Dictionary<string, byte>();
                Byte9D.Add("Supports Multi Stream Audio Non Mixed", 0x04);
                TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Supports Multi Stream Audio Non Mixed", SubFieldData, ValueEditOption.CHECK_BOX, Byte9D);
                m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);

                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0x03, BLOCK_TYPE.ExtensionBlock));
                TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Max Stream Count", SubFieldData);
                m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);
                // The count is read before its byte is consumed, so StartIndex still points at it.
                // Its low three bits allow 0 to 7 descriptors.
                int HDMI_3dAudioDescriptorCount = Edid.MainBlockBytes[StartIndex] & 0x07;

                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 7, BLOCK_TYPE.ExtensionBlock));
                TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("HDMI 3D Audio Descriptor Count", SubFieldData);
                m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);

                for (int i = 0; i < HDMI_3dAudioDescriptorCount; ++i)
                {
                    CreateHDMI3dAudioDescriptors(ref StartIndex, i);
                }
                // Only one speaker allocation descriptor follows, however many audio descriptors
                // there are, and none follows when the count is 0.
                if (HDMI_3dAudioDescriptorCount > 0)
                    CreateHDMI3dSpeakerAllocationDescriptors(ref StartIndex, 1);

            }
            catch(Exception ex)
            { }
        }

        /// <summary>
        /// Describes one four-byte 3D audio descriptor. The first byte's low four bits give the
        /// coding format, the second byte's low three bits give the channel count minus one, and
        /// the last two bytes depend on the format. Count is zero-based and only affects the label,
        /// so descriptor i is shown as number i + 1.
        /// </summary>
        private void CreateHDMI3dAudioDescriptors(ref int StartIndex, int Count)
        {
            try
            {
                int AudioCodeFormat = 0;
                List<ByteData> SubFieldData = new List<ByteData>();
                AudioCodeFormat = (Edid.MainBlockBytes[StartIndex] & 0x0F);
                SubFieldData.Add(new ByteData(StartIndex++, 0x0F, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte9B = new Dictionary<string, byte>();
                Byte9B.Add("Linear PCM", 0x01);
                Byte9B.Add("One Bit Audio", 0x09);
                EDIDSubElement TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Descriptor " + (Count + 1) + " (Audio Code Format)", SubFieldData, ValueEditOption.FIXED_LIST, Byte9B);
                m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);
                int MaxNumberOfChannels = Edid.MainBlockBytes[StartIndex] & 0x07;
                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0x07, BLOCK_TYPE.ExtensionBlock));
                TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Max Number of Channels-1", SubFieldData);
                m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);

                // For Linear PCM (1), the two remaining bytes are a sample-rate bit map and then a
                // bit-depth byte using bits 0x04, 0x02 and 0x01. One Bit Audio (9) uses the same
                // sample-rate map followed by one format-dependent byte.
                if (AudioCodeFormat == 0x01) //PCM
                {
                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                    Dictionary<string, byte> Byte10FL10FR = new Dictionary<string, byte>();
                    Byte10FL10FR.Add("192 KHz", 0x40);
                    Byte10FL10FR.Add("176.4 KHz", 0x20);
                    Byte10FL10FR.Add("96 KHz", 0x10);
                    Byte10FL10FR.Add("88.2 KHz", 0x08);
                    Byte10FL10FR.Add("48 KHz", 0x04);
                    Byte10FL10FR.Add("44.1 KHz", 0x02);
                    Byte10FL10FR.Add("32 KHz", 0x01);
                    TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Frequency", SubFieldData, ValueEditOption.CHECK_BOX, Byte10FL10FR);
                    m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);

                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0x07, BLOCK_TYPE.ExtensionBlock));
                    Dictionary<string, byte> Byte11 = new Dictionary<string, byte>();
                    Byte11.Add("24 Bit", 0x04);
                    Byte11.Add("20 Bit", 0x02);
                    Byte11.Add("16 Bit", 0x01);
                    TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Bit Rate", SubFieldData, ValueEditOption.CHECK_BOX, Byte11);
                    m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);
                }
                else if (AudioCodeFormat == 0x09)
                {
                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                    Dictionary<string, byte> Byte10FL10FR = new Dictionary<string, byte>();
                    Byte10FL10FR.Add("192 KHz", 0x40);
                    Byte10FL10FR.Add("176.4 KHz", 0x20);
                    Byte10FL10FR.Add("96 KHz", 0x10);
                    Byte10FL10FR.Add("88.2 KHz", 0x08);
                    Byte10FL10FR.Add("48 KHz", 0x04);
                    Byte10FL10FR.Add("44.1 KHz", 0x02);
                    Byte10FL10FR.Add("32 KHz", 0x01);
                    TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Frequency", SubFieldData, ValueEditOption.CHECK_BOX, Byte10FL10FR);
                    m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);

                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                    TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio code format dependent value", SubFieldData);
                    m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);
                }
                else
                {
                    // For any other format code, both remaining bytes become a single RESERVED
                    // field. Every branch therefore consumes two bytes, which keeps each
                    // descriptor at four bytes.
                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                    TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("RESERVED", SubFieldData);
                    m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Describes the four-byte 3D speaker allocation descriptor: three speaker bit-map bytes,
        /// then a byte whose upper four bits (0xF0) hold the channel allocation type. The Count
        /// argument only feeds the first label.
        /// </summary>
        private void CreateHDMI3dSpeakerAllocationDescriptors(ref int StartIndex, int Count)
        {
            try
            {
                List<ByteData> SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte10FL10FR = new Dictionary<string, byte>();
                Byte10FL10FR.Add("FLW/FRW", 0x80);
                Byte10FL10FR.Add("FLC/FRC", 0x20);
                Byte10FL10FR.Add("BC", 0x10);
                Byte10FL10FR.Add("BL/BR", 0x08);
                Byte10FL10FR.Add("FC", 0x04);
                Byte10FL10FR.Add("LFE1", 0x02);
                Byte10FL10FR.Add("FL/FR", 0x01);
                EDIDSubElement TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Speaker Descritor " + (Count + 1) + " (Speaker Allocation Byte 1)", SubFieldData, ValueEditOption.CHECK_BOX, Byte10FL10FR);
                m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);

                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte10FH10FC = new Dictionary<string, byte>();
                Byte10FH10FC.Add("TpSiL/TpSiR", 0x80);
                Byte10FH10FC.Add("SiL/SiR", 0x40);
                Byte10FH10FC.Add("TpBc", 0x20);
                Byte10FH10FC.Add("LFE2", 0x10);
                Byte10FH10FC.Add("LS/RS", 0x08);
                Byte10FH10FC.Add("TpFC", 0x04);
                Byte10FH10FC.Add("TpC", 0x02);
                Byte10FH10FC.Add("TpFL/TpFR", 0x01);
                TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Speaker Allocation Byte 2", SubFieldData, ValueEditOption.CHECK_BOX, Byte10FH10FC);
                m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);

                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte11 = new Dictionary<string, byte>();
                Byte11.Add("LSd/LRd", 0x10);
                Byte11.Add("TpLS/TpRS", 0x08);
                Byte11.Add("BtFL/BtFR", 0x04);
                Byte11.Add("BtFC", 0x02);
                Byte11.Add("TpBL/TpBR", 0x01);
                TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Speaker Allocation Byte 3", SubFieldData, ValueEditOption.CHECK_BOX, Byte11);
                m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);

                SubFieldData = new List<ByteData>();
                // The allocation type uses only the upper nibble, but the position still moves
                // past the whole byte, giving four bytes in total.
                SubFieldData.Add(new ByteData(StartIndex++, 0xF0, BLOCK_TYPE.ExtensionBlock));
                TAG_HDMI_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Channel Allocation Type (ACAT)Value", SubFieldData);
                m_SubElements.Add(TAG_HDMI_AUDIO_DATA_BLOCK);
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Builds the audio data block. The header byte carries the tag and length, and each three
        /// payload bytes form one short audio descriptor. The method also records this block's
        /// length and its place in the running total.
        /// </summary>
        public void AudioBlockData(ref int StartIndex)
        {
            List<ByteData> SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex, TagMask, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Tag (Audio Block)", SubFieldData);
            m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);

            // Takes the snapshot before adding. PrevFieldLen gets the total of the blocks parsed
            // earlier, and the total then grows by the length plus 1 for the header.
            m_AudioBytePrevFieldLen = TotalLengthofFields;
            m_AudioByteLen = Edid.MainBlockBytes[StartIndex] & LenMask;
            TotalLengthofFields += (m_AudioByteLen + 1);
            SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex++, LenMask, BLOCK_TYPE.ExtensionBlock));
            TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Length of Audio Block", SubFieldData);
            m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);

            // Each CreateCEAShortAudioBlock call consumes exactly three bytes whatever the format
            // code, and the loop makes one call per step of three. Example: length 9 makes calls
            // at i = 0, 3 and 6, reading nine bytes and leaving StartIndex on the next header.
            for (int i = 0; i < m_AudioByteLen; i += 3)
            {
                CreateCEAShortAudioBlock(ref StartIndex);
            }

        }

        /// <summary>
        /// Builds the video data block. After the header, every payload byte is one short video
        /// descriptor, shown as two fields on that byte: a native flag (0x80) and a seven-bit code
        /// (0x7F). Example: length 4 gives eight sub-elements after the header fields and advances
        /// StartIndex by five.
        /// </summary>
        public void VideoBlockData(ref int StartIndex)
        {
            List<ByteData> SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex, TagMask, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement TAG_VIDEO_DATA_BLOCK = new EDIDSubElement("Tag (Video Block)", SubFieldData);
            m_SubElements.Add(TAG_VIDEO_DATA_BLOCK);

            m_VideoBytePrevFieldLen = TotalLengthofFields;
            m_VideoByteLen = Edid.MainBlockBytes[StartIndex] & LenMask;
            TotalLengthofFields += (m_VideoByteLen + 1);
            SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex++, LenMask, BLOCK_TYPE.ExtensionBlock));
            TAG_VIDEO_DATA_BLOCK = new EDIDSubElement("Length of Video Data Block", SubFieldData);
            m_SubElements.Add(TAG_VIDEO_DATA_BLOCK);

            
            for (int i = 0; i < m_VideoByteLen; i++)
            {
                SubFieldData = new List<ByteData>();
                // The native flag field does not advance the position. The code field that follows
                // describes the same byte and does advance it.
                SubFieldData.Add(new ByteData(StartIndex, 0x80, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte1NativeBit = new Dictionary<string, byte>();
                Byte1NativeBit.Add("Native Bit for Short Video Descriptor "+(i+1), 0x80);
                TAG_VIDEO_DATA_BLOCK = new EDIDSubElement("Native Bit for Short Video Descriptor "+(i+1), SubFieldData, ValueEditOption.CHECK_BOX, Byte1NativeBit);
                m_SubElements.Add(TAG_VIDEO_DATA_BLOCK);

                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, (0x7F), BLOCK_TYPE.ExtensionBlock));
                TAG_VIDEO_DATA_BLOCK = new EDIDSubElement("Short Video Descriptor "+(i+1), SubFieldData);
                m_SubElements.Add(TAG_VIDEO_DATA_BLOCK);
            }

        }

        /// <summary>
        /// Builds a vendor-specific data block. When the payload has at least five bytes it reads
        /// the three-byte IEEE identifier and hands the HDMI 1.4 and HDMI 2.0 identifiers to their
        /// own layouts. Any payload still unread up to VSDBEndIndex then becomes one trailing
        /// RESERVED field.
        /// </summary>
        public void VendorSpecficData(ref int StartIndex)
        {
            int VSDBEndIndex = 0;
            List<ByteData> SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex, TagMask, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement TAG_VENDOR_SPECIFIC_DATA_BLOCK = new EDIDSubElement("Tag (Vendor Specification Block)", SubFieldData);
            m_SubElements.Add(TAG_VENDOR_SPECIFIC_DATA_BLOCK);

            m_VendorSpecificBytePrevFieldLen = TotalLengthofFields;
            m_VendorSpecificByteLen = Edid.MainBlockBytes[StartIndex] & LenMask;
            // Inclusive index of the block's last payload byte. Example: a header at 0x90 with
            // length 0x0B gives 0x9B. The trailing loops run while the position is at or before
            // this index.
            VSDBEndIndex = StartIndex + m_VendorSpecificByteLen;//Vendor Specific Data Block End Byte
            TotalLengthofFields += (m_VendorSpecificByteLen + 1);

            // All seven named fields are tied to the length bits of this header byte.
            // GenerateHDMI_1_4_VSDB later adds a second entry for three of these names, pointing
            // at the HDMI_VIC_LEN byte.
            FieldDependencyCollection.AddFieldDependency(CEABlockFieldsWithDependents.CEABlock_HDMI_3D_length.ToString(),
                new DependentFieldInformation(StartIndex, LenMask, 0));
            FieldDependencyCollection.AddFieldDependency(CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Multi_Present.ToString(),
                new DependentFieldInformation(StartIndex, LenMask, 0));
            FieldDependencyCollection.AddFieldDependency(CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Structure_Present.ToString(),
                new DependentFieldInformation(StartIndex, LenMask, 0));
                FieldDependencyCollection.AddFieldDependency(CEABlockFieldsWithDependents.CEABlock_HDMI_Video_Present.ToString(),
                new DependentFieldInformation(StartIndex, LenMask, 0));
            FieldDependencyCollection.AddFieldDependency(CEABlockFieldsWithDependents.CEABlock_ILatencyPresent.ToString(),
                new DependentFieldInformation(StartIndex, LenMask, 0));
            FieldDependencyCollection.AddFieldDependency(CEABlockFieldsWithDependents.CEABlock_LatencyPresent.ToString(),
                new DependentFieldInformation(StartIndex, LenMask, 0));
            FieldDependencyCollection.AddFieldDependency(CEABlockFieldsWithDependents.CEABlock_HDMI_VIC_length.ToString(),
                new DependentFieldInformation(StartIndex, LenMask, 0));
                

            SubFieldData = new List<ByteData>();

            // The header is consumed only after the dependency entries, since all of them need its
            // index.
            SubFieldData.Add(new ByteData(StartIndex++, LenMask, BLOCK_TYPE.ExtensionBlock));
            TAG_VENDOR_SPECIFIC_DATA_BLOCK = new EDIDSubElement("Length of Vendor Specification Byte", SubFieldData);
            m_SubElements.Add(TAG_VENDOR_SPECIFIC_DATA_BLOCK);




            // When the payload is shorter than 5 bytes, it is kept as one RESERVED field after the
            // header.
            if (m_VendorSpecificByteLen >= 0x05)
            {

                byte YCC = 0x00;
                byte Cm = 0x00;
                byte Cl = 0x00;

                SubFieldData = new List<ByteData>();
                // The three identifier bytes are kept in read order for the comparisons below and
                // are also grouped into one element that covers all three.
                YCC = Edid.MainBlockBytes[StartIndex];
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));

                Cm = Edid.MainBlockBytes[StartIndex];
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));

                Cl = Edid.MainBlockBytes[StartIndex];
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));


                TAG_VENDOR_SPECIFIC_DATA_BLOCK = new EDIDSubElement("24-bit IEEE Registration Identifier", SubFieldData);
                m_SubElements.Add(TAG_VENDOR_SPECIFIC_DATA_BLOCK);

                // The 24-bit identifier is stored least significant byte first, and these two
                // triples select the HDMI 1.4 and HDMI 2.0 layouts. With any other identifier the
                // rest of the payload is kept as one RESERVED field below.
                if (YCC == 0x03 && Cm == 0x0C && Cl == 0x00)
                {
                    // Both layout builders receive VSDBEndIndex so they can stop at the block's
                    // last byte or reserve up to it.
                    GenerateHDMI_1_4_VSDB(ref StartIndex, VSDBEndIndex);
                }
                else if (YCC == 0xD8 && Cm == 0x5D && Cl == 0xC4)
                {
                    GenerateHDMI_2_0_VSDB(ref StartIndex, VSDBEndIndex);
                }
            }
            // This runs after every identifier path. With an unknown identifier it takes the whole
            // payload after the identifier bytes, and after an HDMI layout it takes only what that
            // layout left. Example: an HDMI 1.4 block of length 5 uses three identifier and two
            // address bytes, ending one past VSDBEndIndex, so nothing is added.
            if (StartIndex <= VSDBEndIndex)
            {
                SubFieldData = new List<ByteData>();
                while (StartIndex <= VSDBEndIndex)
                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                TAG_VENDOR_SPECIFIC_DATA_BLOCK = new EDIDSubElement("RESERVED", SubFieldData);
                m_SubElements.Add(TAG_VENDOR_SPECIFIC_DATA_BLOCK);
            }
        }

        /// <summary>
        /// Lays out the HDMI 2.0 vendor payload after the identifier. It reads four bytes, one each
        /// for the version, max TMDS character rate, a sink-support bit map and a deep colour 4:2:0
        /// bit map, whatever the declared length. Each byte after them up to VSDBEndIndex becomes
        /// its own RESERVED element.
        /// </summary>
        private void GenerateHDMI_2_0_VSDB(ref int StartIndex, int VSDBEndIndex)
        {
            // An exception here leaves StartIndex wherever the parse reached. The caller's
            // trailing RESERVED step then continues from that point.
            try
            {
                List<ByteData> SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock)); //Version
                EDIDSubElement TAG_HDMI_1_4_VSDB = new EDIDSubElement("HDMI 2.0 VSDB Version", SubFieldData);  //Version
                m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                SubFieldData = new List<ByteData>();

                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock)); //Max TMDS Character Rate
                TAG_HDMI_1_4_VSDB = new EDIDSubElement("Max TMDS Character Rate", SubFieldData);  //Max TMDS Character Rate
                m_SubElements.Add(TAG_HDMI_1_4_VSDB);

                
                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte9F = new Dictionary<string, byte>();
                Byte9F.Add("SCDC Present", 0x80);
                Byte9F.Add("SCDC Read Capable", 0x40);
                Byte9F.Add("Support for Scrambling for TDMS Character rate of Less than 340 Mcsc", 0x08);
                Byte9F.Add("3D Independent view support", 0x04);
                Byte9F.Add("3D Dual view support", 0x02);
                Byte9F.Add("3D OSD disparity support", 0x01);
                TAG_HDMI_1_4_VSDB = new EDIDSubElement("Sink Support", SubFieldData, ValueEditOption.CHECK_BOX, Byte9F);
                m_SubElements.Add(TAG_HDMI_1_4_VSDB);

                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> BytedDC = new Dictionary<string, byte>();
                BytedDC.Add("Supports 16bits/componet Deep Color 4:2:0 Pixel Endcoding", 0x04);
                BytedDC.Add("Supports 12bits/componet Deep Color 4:2:0 Pixel Endcoding", 0x02);
                BytedDC.Add("3Supports 10bits/componet Deep Color 4:2:0 Pixel Endcoding", 0x01);
                TAG_HDMI_1_4_VSDB = new EDIDSubElement("Deep Color Sink Support", SubFieldData, ValueEditOption.CHECK_BOX, BytedDC);
                m_SubElements.Add(TAG_HDMI_1_4_VSDB);

                // Adds one element per leftover byte, rather than the single combined RESERVED
                // field used elsewhere. It exits with StartIndex past VSDBEndIndex, so the
                // caller's trailing check finds nothing left.
                while (VSDBEndIndex >= StartIndex)
                {
                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                    TAG_HDMI_1_4_VSDB = new EDIDSubElement("RESERVED", SubFieldData);
                    m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                }
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Lays out the HDMI 1.4 vendor payload after the identifier, in fixed order. The fields
        /// are the source address, sink support, max TMDS clock, a latency and HDMI-video flags
        /// byte, and the optional latency bytes. They continue with the HDMI video byte, the VIC/3D
        /// length byte, the HDMI VICs, the 3D structure and mask pairs, and the 3D entries. Each
        /// step is gated by m_VendorSpecificByteLen. It also sets the presence flags and the HDMI
        /// VIC and 3D length fields.
        /// </summary>
        private void GenerateHDMI_1_4_VSDB(ref int StartIndex, int VSDBEndIndex)
        {
            int LEN_Of_HD_VIC_M = 0;
            int LEN_Of_HD_VIC_L = 0;
            // Tracks the one-based payload position of the last field handled. It starts at 8, the
            // flags byte, gains one per optional byte, and then adds the VIC and 3D byte counts.
            // It is used only to set m_HDMI_VIC_PrevFieldLen and m_HDMI_3D_PrevFieldLen.
            int StartPayLoadNumberForLatency = 8;

            // An exception ends the parse with nothing reported. The ref position stays where it
            // got to, and the caller reserves from there.
            try
            {
                List<ByteData> SubFieldData = new List<ByteData>();
                // The two bytes hold the four nibbles A.B.C.D and are listed as one field. They
                // are read with no length check of their own, because the caller already required
                // at least five payload bytes.
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock)); //Source address A
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock)); //Source address B
                EDIDSubElement TAG_HDMI_1_4_VSDB = new EDIDSubElement("Componets of Source Address(A.B.C.D)", SubFieldData);
                m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                // Each deeper field needs one more payload byte: 6 for sink support, 7 for max
                // TMDS clock and 8 for the flags byte. A shorter block stops after the last field
                // that fits.
                if (m_VendorSpecificByteLen >= 0x06)
                {
                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                    Dictionary<string, byte> Byte9F = new Dictionary<string, byte>();
                    Byte9F.Add("Supports AI", 0x80);
                    Byte9F.Add("DC_48bit", 0x40);
                    Byte9F.Add("DC_36bit", 0x20);
                    Byte9F.Add("DC_30bit", 0x10);
                    Byte9F.Add("DC_Y444 R", 0x08);

                    Byte9F.Add("DVI_Dual", 0x01);
                    TAG_HDMI_1_4_VSDB = new EDIDSubElement("Sink Support", SubFieldData, ValueEditOption.CHECK_BOX, Byte9F);
                    m_SubElements.Add(TAG_HDMI_1_4_VSDB);

                    if (m_VendorSpecificByteLen >= 0x07)
                    {
                        SubFieldData = new List<ByteData>();
                        SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                        TAG_HDMI_1_4_VSDB = new EDIDSubElement("Max_TMDS_Clock", SubFieldData);
                        m_SubElements.Add(TAG_HDMI_1_4_VSDB);

                        if (m_VendorSpecificByteLen >= 0x08)
                        {

                            // The three presence bits are captured before the flags byte is
                            // consumed. Each holds either 0 or its own bit value, which is exactly
                            // what the comparisons below test.
                            byte ILatency = (byte)(Edid.MainBlockBytes[StartIndex] & 0x40);
                            byte Latency = (byte)(Edid.MainBlockBytes[StartIndex] & 0x80);
                            byte HDMI_V = (byte)(Edid.MainBlockBytes[StartIndex] & 0x20);

                            SubFieldData = new List<ByteData>();
                            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                            Byte9F = new Dictionary<string, byte>();
                            Byte9F.Add("Latency_Fields_Present", 0x80);
                            Byte9F.Add("I_Latency_Fields_Present", 0x40);
                            Byte9F.Add("HDMI_Video_present", 0x20);
                            Byte9F.Add("CNC3(Sink can pass the pixel data without filtering and analog reconstruction)", 0x08);
                            Byte9F.Add("CNC2(Sink has specific processing for still pictures)", 0x04);
                            Byte9F.Add("CNC1(Sink has specific processing for cinema content)", 0x02);
                            Byte9F.Add("CNC0(Sink has specific processing mode with low audio and video latency)", 0x01);
                            TAG_HDMI_1_4_VSDB = new EDIDSubElement("Scanning and Latency Support", SubFieldData, ValueEditOption.CHECK_BOX, Byte9F);
                            m_SubElements.Add(TAG_HDMI_1_4_VSDB);


                            // The thresholds 0x09 to 0x0D and 14 count payload bytes as if both
                            // latency pairs were present. When either flag is clear, later fields
                            // move forward, so each test also passes once the length is at least 9
                            // and Latency or ILatency is 0.
                            if (m_VendorSpecificByteLen >= 0x09)
                            {
                                // With the latency flag set, video latency sits at payload
                                // position 9 and audio latency at 10, one byte each, and
                                // StartPayLoadNumberForLatency counts past both.
                                if (Latency == 0x80)
                                {
                                    m_LatencyPresent = true;
                                    StartPayLoadNumberForLatency++;
                                    SubFieldData = new List<ByteData>();
                                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock)); // Video_Latency
                                    TAG_HDMI_1_4_VSDB = new EDIDSubElement("Video_Latency", SubFieldData);
                                    m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                                }
                                if (m_VendorSpecificByteLen >= 0x0A || Latency == 0x00 || ILatency == 0x00)
                                {
                                    if (Latency == 0x80)
                                    {
                                        StartPayLoadNumberForLatency++;
                                        SubFieldData = new List<ByteData>();
                                        SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock)); // Audio_Latency
                                        TAG_HDMI_1_4_VSDB = new EDIDSubElement("Audio_Latency", SubFieldData);
                                        m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                                    }
                                    if (m_VendorSpecificByteLen >= 0x0B || (m_VendorSpecificByteLen >= 0x9 && (Latency == 0x00 || ILatency == 0x00)))
                                    {
                                        // With the interlaced flag set, interlaced video and audio
                                        // latency take the next two bytes. These are positions 11
                                        // and 12 when the progressive pair is present, and 9 and
                                        // 10 when it is not.
                                        if (ILatency == 0x40)
                                        {
                                            m_ILatencyPresent = true;
                                            StartPayLoadNumberForLatency++;
                                            SubFieldData = new List<ByteData>();
                                            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock)); // Interlaced_Video_Latency
                                            TAG_HDMI_1_4_VSDB = new EDIDSubElement("Interlaced_Video_Latency", SubFieldData);
                                            m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                                        }
                                        if (m_VendorSpecificByteLen >= 0x0C || (m_VendorSpecificByteLen >= 0x9 && (Latency == 0x00 || ILatency == 0x00)))
                                        {
                                            if (ILatency == 0x40)
                                            {
                                                StartPayLoadNumberForLatency++;
                                                SubFieldData = new List<ByteData>();
                                                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock)); // Interlaced_Audio_Latency
                                                TAG_HDMI_1_4_VSDB = new EDIDSubElement("Interlaced_Audio_Latency", SubFieldData);
                                                m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                                            }
                                            // The HDMI video byte is described only when the
                                            // HDMI_Video_present bit (0x20) is set. It carries
                                            // three fields: 3D present (0x80) and multi-present
                                            // (0x60) keep the position, and image size (0x18)
                                            // advances it.
                                            if ((m_VendorSpecificByteLen >= 0x0D || (m_VendorSpecificByteLen >= 0x9 && (Latency == 0x00 || ILatency == 0x00))) && HDMI_V == 0x20)
                                            {
                                                m_HDMI_Video_Present = true;
                                                StartPayLoadNumberForLatency++;
                                                SubFieldData = new List<ByteData>();
                                                SubFieldData.Add(new ByteData(StartIndex, 0x80, BLOCK_TYPE.ExtensionBlock)); // 3d_Present
                                                Byte9F = new Dictionary<string, byte>();
                                                Byte9F.Add("3D support by the HDMI Sink", 0x80);

                                                TAG_HDMI_1_4_VSDB = new EDIDSubElement("3D Present", SubFieldData, ValueEditOption.CHECK_BOX, Byte9F);
                                                m_SubElements.Add(TAG_HDMI_1_4_VSDB);

                                                SubFieldData = new List<ByteData>();
                                                // The value is stored unshifted, so the later checks
                                                // compare against 0x20 and 0x40 rather than 1 and 2.
                                                m_CEA_3D_MultiPresent = (Edid.MainBlockBytes[StartIndex]) & (0x60);
                                                SubFieldData.Add(new ByteData(StartIndex, 0x60, BLOCK_TYPE.ExtensionBlock)); // CEA_3D_MultiPresent
                                                Byte9F = new Dictionary<string, byte>();
                                                Byte9F.Add("3D_Structure_ALL and 3D_MASK fields are not present", 0x00);
                                                Byte9F.Add("3D_Structure_ALL_15-0 is present", 0x01);
                                                Byte9F.Add("3D_Structure_ALL_15-0 and 3D_MASK_15-0 are present", 0x02);
                                                Byte9F.Add("RESERVED", 0x03);
                                                TAG_HDMI_1_4_VSDB = new EDIDSubElement("3D Multi present", SubFieldData, ValueEditOption.FIXED_LIST, Byte9F);
                                                m_SubElements.Add(TAG_HDMI_1_4_VSDB);

                                                SubFieldData = new List<ByteData>();
                                                SubFieldData.Add(new ByteData(StartIndex++, 0x18, BLOCK_TYPE.ExtensionBlock));   // ImageSize
                                                Byte9F = new Dictionary<string, byte>();
                                                Byte9F.Add("No additional information", 0x00);
                                                Byte9F.Add("Values indicate correct aspect ratio but the sizes are not guaranteed", 0x01);
                                                Byte9F.Add("Values indicate correct sizes which are rounded to nearest centimeter", 0x02);
                                                Byte9F.Add("Values indicate correct sizes in divided by 5 format", 0x03);
                                                TAG_HDMI_1_4_VSDB = new EDIDSubElement("ImageSize", SubFieldData, ValueEditOption.FIXED_LIST, Byte9F);
                                                m_SubElements.Add(TAG_HDMI_1_4_VSDB);



                                                if (m_VendorSpecificByteLen >= 14 || (m_VendorSpecificByteLen >= 0x9 && (Latency == 0x00 || ILatency == 0x00)))
                                                {
                                                    StartPayLoadNumberForLatency++;
                                                    // One byte carries two lengths. The top three bits
                                                    // (M) count the HDMI_VIC bytes, and the bottom five
                                                    // (L) count all the 3D bytes that follow them.
                                                    // Example: 0x46 gives M = 2 and L = 6.
                                                    LEN_Of_HD_VIC_M = Edid.MainBlockBytes[StartIndex] >> 5; ;
                                                    LEN_Of_HD_VIC_L = Edid.MainBlockBytes[StartIndex] & 0x1F;
                                                    m_HDMI_VIC_length = LEN_Of_HD_VIC_M;
                                                    // Records the position of this length byte within
                                                    // the payload. With all four latency bytes present
                                                    // it is 14, and with M = 2, m_HDMI_3D_PrevFieldLen
                                                    // becomes 16 after the VIC bytes.
                                                    m_HDMI_VIC_PrevFieldLen = StartPayLoadNumberForLatency;
                                                    StartPayLoadNumberForLatency += (m_HDMI_VIC_length);


                                                    // Three dependency names gain an entry on this
                                                    // length byte, next to their vendor header entries.
                                                    // Two of them watch its low five bits and one
                                                    // watches the whole byte.
                                                    FieldDependencyCollection.AddFieldDependency(CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Multi_Present.ToString(),
                                                        new DependentFieldInformation(StartIndex, 0x1F, 0));
                                                    FieldDependencyCollection.AddFieldDependency(CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Structure_Present.ToString(),
                                                        new DependentFieldInformation(StartIndex, 0x1F, 0));
                                                    FieldDependencyCollection.AddFieldDependency(CEABlockFieldsWithDependents.CEABlock_HDMI_Video_Present.ToString(),
                                                        new DependentFieldInformation(StartIndex, 0xFF, 0));


                                                    SubFieldData = new List<ByteData>();
                                                    // HDMI_VIC_LEN (0xE0) keeps the position so that
                                                    // HDMI_3D_LEN (0x1F) can describe the same byte and
                                                    // then advance.
                                                    SubFieldData.Add(new ByteData(StartIndex, 0xE0, BLOCK_TYPE.ExtensionBlock));   // HDMI_VIC_LEN
                                                    TAG_HDMI_1_4_VSDB = new EDIDSubElement("HDMI_VIC_LEN", SubFieldData);
                                                    m_SubElements.Add(TAG_HDMI_1_4_VSDB);

                                                    SubFieldData = new List<ByteData>();
                                                    SubFieldData.Add(new ByteData(StartIndex++, 0x1F, BLOCK_TYPE.ExtensionBlock));   // HDMI_3D_LEN
                                                    TAG_HDMI_1_4_VSDB = new EDIDSubElement("HDMI_3D_LEN", SubFieldData);
                                                    m_SubElements.Add(TAG_HDMI_1_4_VSDB);


                                                    if (m_VendorSpecificByteLen >= 14 || (m_VendorSpecificByteLen >= 0x9 && (Latency == 0x00 || ILatency == 0x00)))
                                                    {
                                                        // Reads one byte per HDMI VIC, labelled from 1 and
                                                        // counted by M.
                                                        for (int i = 0; i < LEN_Of_HD_VIC_M; i++)
                                                        {
                                                            SubFieldData = new List<ByteData>();
                                                            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));    // HDMI_VIC_X
                                                            TAG_HDMI_1_4_VSDB = new EDIDSubElement("HDMI_VIC_" + (i + 1), SubFieldData);
                                                            m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                                                        }
                                                        m_HDMI_3D_PrevFieldLen = StartPayLoadNumberForLatency;
                                                        int VIC_ORDER = 0;
                                                        // Multi-present 0x20 or 0x40 adds the two-byte
                                                        // 3D_Structure_ALL, high byte (15-8) first.
                                                        // Multi-present 0x40 also adds the two-byte 3D_MASK,
                                                        // again high byte first. VIC_ORDER counts these 0, 2
                                                        // or 4 bytes so they can be taken out of L.
                                                        if (m_CEA_3D_MultiPresent == 0x40 || m_CEA_3D_MultiPresent == 0x20)
                                                        {
                                                            StartPayLoadNumberForLatency += 2;
                                                            VIC_ORDER = VIC_ORDER + 2;
                                                            //Seond structure all
                                                            SubFieldData = new List<ByteData>();
                                                            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                                                            Byte9F = new Dictionary<string, byte>();
                                                            Byte9F.Add("Sink supports “Side-by-Side(Half) with horizontal sub-sampling” 3D formats", 0x01);
                                                            Byte9F.Add("Sink supports “Side-by-Side(Full) with all quincunx sub-sampling” 3D formats ", 0x80);
                                                            TAG_HDMI_1_4_VSDB = new EDIDSubElement("3D_Structure_ALL_15_8", SubFieldData, ValueEditOption.CHECK_BOX, Byte9F);
                                                            m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                                                            //First structure
                                                            SubFieldData = new List<ByteData>();
                                                            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                                                            Byte9F = new Dictionary<string, byte>();
                                                            Byte9F.Add("Sink supports “Frame packing” 3D formats", 0x01);
                                                            Byte9F.Add("Sink supports “Field alternative” 3D formats (for interlaced video timing).", 0x02);
                                                            Byte9F.Add("Sink supports “Line alternative” 3D formats (for progressive video timing)", 0x04);
                                                            Byte9F.Add("Sink supports “Side-by-Side(Full)” 3D formats", 0x08);
                                                            Byte9F.Add("Sink supports “L + depth” 3D formats (for progressive video timing)", 0x10);
                                                            Byte9F.Add("Sink supports “L + depth + graphics + graphics-depth” 3D formats", 0x20);
                                                            Byte9F.Add("Sink supports “Top-and-Bottom” 3D formats", 0x40);
                                                            TAG_HDMI_1_4_VSDB = new EDIDSubElement("3D_Structure_ALL_7_0", SubFieldData, ValueEditOption.CHECK_BOX, Byte9F);
                                                            m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                                                        }
                                                        if (m_CEA_3D_MultiPresent == 0x40)
                                                        {
                                                            StartPayLoadNumberForLatency += 2;
                                                            VIC_ORDER = VIC_ORDER + 2;

                                                            SubFieldData = new List<ByteData>();
                                                            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                                                            Byte9F = new Dictionary<string, byte>();
                                                            Byte9F.Add("Ninth VIC", 0x01);
                                                            Byte9F.Add("Tenth VIC", 0x02);
                                                            Byte9F.Add("Eleventh VIC", 0x04);
                                                            Byte9F.Add("Twelfth VIC", 0x08);
                                                            Byte9F.Add("Thirteenth VIC", 0x10);
                                                            Byte9F.Add("Fourteenth  VIC", 0x20);
                                                            Byte9F.Add("Fifteenth VIC", 0x40);
                                                            Byte9F.Add("Sixteenth VIC", 0x80);
                                                            TAG_HDMI_1_4_VSDB = new EDIDSubElement("3D_MASK_15-8", SubFieldData, ValueEditOption.CHECK_BOX, Byte9F);
                                                            m_SubElements.Add(TAG_HDMI_1_4_VSDB);

                                                            SubFieldData = new List<ByteData>();
                                                            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                                                            Byte9F = new Dictionary<string, byte>();
                                                            Byte9F.Add("First VIC", 0x01);
                                                            Byte9F.Add("Second VIC", 0x02);
                                                            Byte9F.Add("Third VIC", 0x04);
                                                            Byte9F.Add("Fourth VIC", 0x08);
                                                            Byte9F.Add("Fifth VIC", 0x10);
                                                            Byte9F.Add("Sixth VIC", 0x20);
                                                            Byte9F.Add("Seventh VIC", 0x40);
                                                            Byte9F.Add("Eighth VIC", 0x80);
                                                            TAG_HDMI_1_4_VSDB = new EDIDSubElement("3D_MASK_7-0", SubFieldData, ValueEditOption.CHECK_BOX, Byte9F);
                                                            m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                                                        }

                                                        int VIC_ORDER_NUMBER = 0;
                                                        // Example: L = 6 with multi-present 0x20 leaves 6 -
                                                        // 2 = 4 bytes for the 3D entries.
                                                        m_HDMI_3D_length = LEN_Of_HD_VIC_L - VIC_ORDER;
                                                        // The counter i counts bytes, not entries. Each
                                                        // entry's first byte holds a 2D VIC order (0xF0) and
                                                        // a structure code (0x0F). Example: with 4 bytes and
                                                        // codes 0, 8 and 6, i goes 0, 1, 3, 4, giving three
                                                        // entries numbered 0, 1 and 2.
                                                        for (int i = 0; i < (LEN_Of_HD_VIC_L - VIC_ORDER); i++)
                                                        {
                                                            SubFieldData = new List<ByteData>();
                                                            SubFieldData.Add(new ByteData(StartIndex, 0xF0, BLOCK_TYPE.ExtensionBlock));   //HDMI_3D_X
                                                            TAG_HDMI_1_4_VSDB = new EDIDSubElement(" 2D_VIC_order_" + VIC_ORDER_NUMBER, SubFieldData);
                                                            m_SubElements.Add(TAG_HDMI_1_4_VSDB);

                                                            SubFieldData = new List<ByteData>();
                                                            int HDMI_3d_Structure = Edid.MainBlockBytes[StartIndex] & 0x0F;
                                                            // The structure code is read before its byte is
                                                            // consumed. It can be 0 to 15, and the list names
                                                            // codes 0 to 6 and 8.
                                                            SubFieldData.Add(new ByteData(StartIndex++, 0x0F, BLOCK_TYPE.ExtensionBlock));
                                                            Byte9F = new Dictionary<string, byte>();

                                                            Byte9F.Add("Frame packing", 0x00);
                                                            Byte9F.Add("Field Alternative", 0x01);
                                                            Byte9F.Add("Line Alternative", 0x02);
                                                            Byte9F.Add("Side-by-Side(Full)", 0x03);
                                                            Byte9F.Add("L + Depth", 0x04);
                                                            Byte9F.Add("L + Depth + graphics + graphic depth", 0x05);
                                                            Byte9F.Add("Top-and-Bottom", 0x06);
                                                            Byte9F.Add("Side-by-Side(Half)", 0x08);
                                                            TAG_HDMI_1_4_VSDB = new EDIDSubElement(" 3D_Structure_" + VIC_ORDER_NUMBER, SubFieldData, ValueEditOption.FIXED_LIST, Byte9F);
                                                            m_SubElements.Add(TAG_HDMI_1_4_VSDB);

                                                            // Codes above 7 carry a second byte whose upper
                                                            // nibble (0xF0) is the 3D detail. That byte counts
                                                            // toward L, hence the extra i++.
                                                            if (HDMI_3d_Structure > 7)
                                                            {
                                                                SubFieldData = new List<ByteData>();
                                                                SubFieldData.Add(new ByteData(StartIndex++, 0xF0, BLOCK_TYPE.ExtensionBlock));
                                                                Byte9F = new Dictionary<string, byte>();
                                                                Byte9F.Add("Support all of the horizontal sub-sampling and four quincunx matrix", 0x00);
                                                                Byte9F.Add("(Horizontal sub-sampling) Support all four combination of sub sampling position", 0x01);
                                                                Byte9F.Add("(Horizontal sub-sampling) Odd/Left picture, Odd/Right picture", 0x02);
                                                                Byte9F.Add("(Horizontal sub-sampling) Odd/Left picture, Even/Right picture", 0x03);
                                                                Byte9F.Add("(Horizontal sub-sampling) Even/Left picture, Odd/Right picture", 0x04);
                                                                Byte9F.Add("(Horizontal sub-sampling) Even/Left picture, Even/Right picture", 0x05);
                                                                Byte9F.Add("(quincunx matrix)Support all four combination of sub sampling position", 0x06);
                                                                Byte9F.Add("(quincunx matrix)Odd/Left picture, Odd/Right picture", 0x07);
                                                                Byte9F.Add("(quincunx matrix)Odd/Left picture, Even/Right picture", 0x08);
                                                                Byte9F.Add("(quincunx matrix)Even/Left picture, Odd/Right picture", 0x09);
                                                                Byte9F.Add("(quincunx matrix)Even/Left picture, Even/Right picture", 0x0A);
                                                                TAG_HDMI_1_4_VSDB = new EDIDSubElement(" 3D_Detail_" + VIC_ORDER_NUMBER, SubFieldData, ValueEditOption.FIXED_LIST, Byte9F);
                                                                m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                                                                i++;
                                                            }
                                                            ++VIC_ORDER_NUMBER;

                                                        }
                                                        // Whatever remains up to VSDBEndIndex becomes one
                                                        // RESERVED field here. When parsing stops at an
                                                        // earlier length check, the caller's own trailing
                                                        // step picks up the rest instead.
                                                        if (StartIndex <= VSDBEndIndex)
                                                        {
                                                            SubFieldData = new List<ByteData>();
                                                            for (int i = StartIndex; i <= VSDBEndIndex; i++)
                                                            {
                                                                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                                                            }
                                                            TAG_HDMI_1_4_VSDB = new EDIDSubElement("RESERVED", SubFieldData);
                                                            m_SubElements.Add(TAG_HDMI_1_4_VSDB);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            { }

        }

        /// <summary>
        /// Builds the speaker allocation block. Each three-byte group is a main speaker bit map, a
        /// second bit map using bits 0x04 to 0x01, and a reserved byte. Example: length 3 gives one
        /// group and advances StartIndex four bytes past the header.
        /// </summary>
        public void SpeakerAllocationBlockData(ref int StartIndex)
        {
            List<ByteData> SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex, TagMask, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement TAG_SPEAKER_ALLOCATION_BLOCK = new EDIDSubElement("Tag (Speaker Allocation Block)", SubFieldData);
            m_SubElements.Add(TAG_SPEAKER_ALLOCATION_BLOCK);

            // Uses the same snapshot-then-add bookkeeping as the audio block, with the header
            // counted by the + 1.
            m_SpeakerAllocationBytePrevFieldLen = TotalLengthofFields;
            m_SpeakerAllocationByteLen = Edid.MainBlockBytes[StartIndex] & LenMask;
            TotalLengthofFields += (m_SpeakerAllocationByteLen + 1);
            SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex++, LenMask, BLOCK_TYPE.ExtensionBlock));
            TAG_SPEAKER_ALLOCATION_BLOCK = new EDIDSubElement("Length of Speaker Allocation Block", SubFieldData);
            m_SubElements.Add(TAG_SPEAKER_ALLOCATION_BLOCK);


            // Steps by three like the audio loop, and each pass consumes three bytes.
            for (int i = 0; i < m_SpeakerAllocationByteLen; i += 3)
            {
                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte1 = new Dictionary<string, byte>();
                Byte1.Add("FLW/FRW", 0x80);
                Byte1.Add("RLC/RRC", 0x40);
                Byte1.Add("FLC/FRC", 0x20);
                Byte1.Add("RC", 0x10);
                Byte1.Add("RL/RR", 0x08);
                Byte1.Add("FC", 0x04);
                Byte1.Add("LFE ", 0x02);
                Byte1.Add("FL/FR", 0x01);
                TAG_SPEAKER_ALLOCATION_BLOCK = new EDIDSubElement("Speaker designations", SubFieldData, ValueEditOption.CHECK_BOX, Byte1);
                m_SubElements.Add(TAG_SPEAKER_ALLOCATION_BLOCK);

                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte2 = new Dictionary<string, byte>();
                Byte2.Add("FCH", 0x04);
                Byte2.Add("TC", 0x02);
                Byte2.Add("FLH/FRH", 0x01);
                TAG_SPEAKER_ALLOCATION_BLOCK = new EDIDSubElement("Speaker designations", SubFieldData, ValueEditOption.CHECK_BOX, Byte2);
                m_SubElements.Add(TAG_SPEAKER_ALLOCATION_BLOCK);

                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));

                TAG_SPEAKER_ALLOCATION_BLOCK = new EDIDSubElement("RESERVED", SubFieldData);  //Reserved
                m_SubElements.Add(TAG_SPEAKER_ALLOCATION_BLOCK);
            }
        }

        /// <summary>
        /// Describes one three-byte short audio descriptor, choosing the layout from the format
        /// code in bits 6 to 3 of its first byte. In every branch the first byte gives a format
        /// field (0x78) that keeps the position and a channel field (0x07) that advances it. The
        /// second byte is a sample-rate map, and the third depends on the code.
        /// </summary>
        public void CreateCEAShortAudioBlock(ref int StartIndex)
        {
            // Example: a first byte of 0x09 gives (0x09 & 0x78) >> 3 = 1, Linear PCM, and 0x09 &
            // 0x07 = 1 in the channel field, meaning two channels.
            byte AudioCodeFormat = (byte)((Edid.MainBlockBytes[StartIndex] & 0x78) >> 3);
            List<ByteData> SubFieldData = new List<ByteData>();
            // For Linear PCM, the third byte is a bit-depth map for 24, 20 and 16 bit.
            if (AudioCodeFormat == 0x01)
            {
                SubFieldData.Add(new ByteData(StartIndex, 0x78, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte1 = new Dictionary<string, byte>();
                Byte1.Add("Reserved", 0x0);
                Byte1.Add("Linear PCM", 0x1);
                Byte1.Add("AC-3", 0x2);
                Byte1.Add("MPEG1", 0x3);
                Byte1.Add("MP3", 0x4);
                Byte1.Add("MPEG2", 0x5);
                Byte1.Add("AAC", 0x6);
                Byte1.Add("DTS", 0x7);
                Byte1.Add("ATRAC", 0x8);
                Byte1.Add("One Bit Audio", 0x9);
                Byte1.Add("Dolby Digital +", 0xA);
                Byte1.Add("DTS-HD", 0xB);
                Byte1.Add("MAT", 0xC);
                Byte1.Add("DST", 0xD);
                Byte1.Add("WMA P", 0xE);
                Byte1.Add("Audio Coding Extension Type Code", 0xF);
                EDIDSubElement TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Code Format", SubFieldData, ValueEditOption.FIXED_LIST, Byte1);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);


                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0x07, BLOCK_TYPE.ExtensionBlock));
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Max Number of Channels -1", SubFieldData);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);


                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte2 = new Dictionary<string, byte>();
                Byte2.Add("192 KHz", 0x40);
                Byte2.Add("176.4 KHz", 0x20);
                Byte2.Add("96 KHz", 0x10);
                Byte2.Add("88.2 KHz", 0x08);
                Byte2.Add("48 KHz", 0x04);
                Byte2.Add("44.1 KHz", 0x02);
                Byte2.Add("32 KHz", 0x01);
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Frequency", SubFieldData, ValueEditOption.CHECK_BOX, Byte2);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);

                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0x07, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte3 = new Dictionary<string, byte>();
                Byte3.Add("24 Bit", 0x04);
                Byte3.Add("20 Bit", 0x02);
                Byte3.Add("16 Bit", 0x01);
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Bit Rate", SubFieldData, ValueEditOption.CHECK_BOX, Byte3);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);
            }
            else if (AudioCodeFormat >= 0x02 && AudioCodeFormat <= 0x08)
            {
                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex, 0x78, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte1 = new Dictionary<string, byte>();
                Byte1.Add("Reserved", 0x0);
                Byte1.Add("Linear PCM", 0x1);
                Byte1.Add("AC-3", 0x2);
                Byte1.Add("MPEG1", 0x3);
                Byte1.Add("MP3", 0x4);
                Byte1.Add("MPEG2", 0x5);
                Byte1.Add("AAC", 0x6);
                Byte1.Add("DTS", 0x7);
                Byte1.Add("ATRAC", 0x8);
                Byte1.Add("One Bit Audio", 0x9);
                Byte1.Add("Dolby Digital +", 0xA);
                Byte1.Add("DTS-HD", 0xB);
                Byte1.Add("MAT", 0xC);
                Byte1.Add("DST", 0xD);
                Byte1.Add("WMA P", 0xE);
                Byte1.Add("Audio Coding Extension Type Code", 0xF);
                EDIDSubElement TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Code Format", SubFieldData, ValueEditOption.FIXED_LIST, Byte1);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);


                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0x07, BLOCK_TYPE.ExtensionBlock));
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Max Number of Channels - 1", SubFieldData);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);


                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte2 = new Dictionary<string, byte>();
                Byte2.Add("192 KHz", 0x40);
                Byte2.Add("176.4 KHz", 0x20);
                Byte2.Add("96 KHz", 0x10);
                Byte2.Add("88.2 KHz", 0x08);
                Byte2.Add("48 KHz", 0x04);
                Byte2.Add("44.1 KHz", 0x02);
                Byte2.Add("32 KHz", 0x01);
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Frequency", SubFieldData, ValueEditOption.CHECK_BOX, Byte2);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);

                // Codes 4 to 6 split the third byte into an extension type field (0xF8), which
                // keeps the position, and frame-length bits 0x04 and 0x02. Codes 2, 3, 7 and 8
                // keep it whole as the maximum bit rate field.
                if (AudioCodeFormat >= 0x04 && AudioCodeFormat <= 0x06)
                {
                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex, 0xF8, BLOCK_TYPE.ExtensionBlock));
                    TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Coding Extension Type Code ", SubFieldData);
                    m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);

                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0x06, BLOCK_TYPE.ExtensionBlock));
                    Dictionary<string, byte> Byte8 = new Dictionary<string, byte>();
                    Byte8.Add("1024 TL", 0x04);
                    Byte8.Add("960_TL", 0x02);
                    TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("ACC Audio Frame Length", SubFieldData, ValueEditOption.CHECK_BOX, Byte8);
                    m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);
                }
                else
                {

                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                    TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Maximum bit rate divided by 8 KHz", SubFieldData);
                    m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);
                }
            }
            else if (AudioCodeFormat >= 0x09 && AudioCodeFormat <= 0x0D)
            {
                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex, 0x78, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte1 = new Dictionary<string, byte>();
                Byte1.Add("Reserved", 0x0);
                Byte1.Add("Linear PCM", 0x1);
                Byte1.Add("AC-3", 0x2);
                Byte1.Add("MPEG1", 0x3);
                Byte1.Add("MP3", 0x4);
                Byte1.Add("MPEG2", 0x5);
                Byte1.Add("AAC", 0x6);
                Byte1.Add("DTS", 0x7);
                Byte1.Add("ATRAC", 0x8);
                Byte1.Add("One Bit Audio", 0x9);
                Byte1.Add("Dolby Digital +", 0xA);
                Byte1.Add("DTS-HD", 0xB);
                Byte1.Add("MAT", 0xC);
                Byte1.Add("DST", 0xD);
                Byte1.Add("WMA P", 0xE);
                Byte1.Add("Audio Coding Extension Type Code", 0xF);
                EDIDSubElement TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Code Format", SubFieldData, ValueEditOption.FIXED_LIST, Byte1);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);


                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0x07, BLOCK_TYPE.ExtensionBlock));
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Max Number of Channels -1", SubFieldData);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);


                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte2 = new Dictionary<string, byte>();
                Byte2.Add("192 KHz", 0x40);
                Byte2.Add("176.4 KHz", 0x20);
                Byte2.Add("96 KHz", 0x10);
                Byte2.Add("88.2 KHz", 0x08);
                Byte2.Add("48 KHz", 0x04);
                Byte2.Add("44.1 KHz", 0x02);
                Byte2.Add("32 KHz", 0x01);
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Frequency", SubFieldData, ValueEditOption.CHECK_BOX, Byte2);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);

                // In this range, code 0x0A splits the third byte into an extension type field and
                // the frame-length and MPS bits 0x04, 0x02 and 0x01. The other codes keep it as
                // one RESERVED byte.
                if (AudioCodeFormat == 0x08 || AudioCodeFormat == 0x0A)
                {
                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex, 0xF8, BLOCK_TYPE.ExtensionBlock));
                    TAG_AUDIO_DATA_BLOCK = new EDIDSubElement(" Audio Coding Extension Type Code ", SubFieldData);
                    m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);

                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0x07, BLOCK_TYPE.ExtensionBlock));
                    Dictionary<string, byte> Byte8 = new Dictionary<string, byte>();
                    Byte8.Add("1024 TL", 0x04);
                    Byte8.Add("960_TL", 0x02);
                    Byte8.Add("MPS_L", 0x01);
                    TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("ACC Audio Frame Length", SubFieldData, ValueEditOption.CHECK_BOX, Byte8);
                    m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);
                }
                else
                {
                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                    TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("RESERVED", SubFieldData);
                    m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);
                }

            }
            else if (AudioCodeFormat == 0x0E)
            {
                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex, 0x78, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte1 = new Dictionary<string, byte>();
                Byte1.Add("Reserved", 0x0);
                Byte1.Add("Linear PCM", 0x1);
                Byte1.Add("AC-3", 0x2);
                Byte1.Add("MPEG1", 0x3);
                Byte1.Add("MP3", 0x4);
                Byte1.Add("MPEG2", 0x5);
                Byte1.Add("AAC", 0x6);
                Byte1.Add("DTS", 0x7);
                Byte1.Add("ATRAC", 0x8);
                Byte1.Add("One Bit Audio", 0x9);
                Byte1.Add("Dolby Digital +", 0xA);
                Byte1.Add("DTS-HD", 0xB);
                Byte1.Add("MAT", 0xC);
                Byte1.Add("DST", 0xD);
                Byte1.Add("WMA P", 0xE);
                Byte1.Add("Audio Coding Extension Type Code", 0xF);
                EDIDSubElement TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Code Format", SubFieldData, ValueEditOption.FIXED_LIST, Byte1);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);


                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0x07, BLOCK_TYPE.ExtensionBlock));
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Max Number of Channels - 1", SubFieldData);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);


                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte2 = new Dictionary<string, byte>();
                Byte2.Add("192 KHz", 0x40);
                Byte2.Add("176.4 KHz", 0x20);
                Byte2.Add("96 KHz", 0x10);
                Byte2.Add("88.2 KHz", 0x08);
                Byte2.Add("48 KHz", 0x04);
                Byte2.Add("44.1 KHz", 0x02);
                Byte2.Add("32 KHz", 0x01);
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Frequency", SubFieldData, ValueEditOption.CHECK_BOX, Byte2);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);

                // For code 0x0E, the third byte splits into a reserved upper part (0xF8), which
                // keeps the position, and a three-bit profile (0x07).
                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex, 0xF8, BLOCK_TYPE.ExtensionBlock));
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Reserved", SubFieldData);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);

                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0x07, BLOCK_TYPE.ExtensionBlock));
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Profile", SubFieldData);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);
            }
            else
            {

                // Codes 0 and 0x0F reach this branch. Its sample-rate map offers only the bits
                // from 0x10 down to 0x01, and the third byte splits into an extension type code
                // and frame-length bits.
                SubFieldData.Add(new ByteData(StartIndex, 0x78, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte1 = new Dictionary<string, byte>();
                Byte1.Add("Reserved", 0x0);
                Byte1.Add("Linear PCM", 0x1);
                Byte1.Add("AC-3", 0x2);
                Byte1.Add("MPEG1", 0x3);
                Byte1.Add("MP3", 0x4);
                Byte1.Add("MPEG2", 0x5);
                Byte1.Add("AAC", 0x6);
                Byte1.Add("DTS", 0x7);
                Byte1.Add("ATRAC", 0x8);
                Byte1.Add("One Bit Audio", 0x9);
                Byte1.Add("Dolby Digital +", 0xA);
                Byte1.Add("DTS-HD", 0xB);
                Byte1.Add("MAT", 0xC);
                Byte1.Add("DST", 0xD);
                Byte1.Add("WMA P", 0xE);
                Byte1.Add("Audio Coding Extension Type Code", 0xF);
                EDIDSubElement TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Code Format", SubFieldData, ValueEditOption.FIXED_LIST, Byte1);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);


                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0x07, BLOCK_TYPE.ExtensionBlock));
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Max Number of Channels - 1", SubFieldData);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);


                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                Dictionary<string, byte> Byte2 = new Dictionary<string, byte>();
                Byte2.Add("96 KHz", 0x10);
                Byte2.Add("88.2 KHz", 0x08);
                Byte2.Add("48 KHz", 0x04);
                Byte2.Add("44.1 KHz", 0x02);
                Byte2.Add("32 KHz", 0x01);
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Frequency", SubFieldData, ValueEditOption.CHECK_BOX, Byte2);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);

                SubFieldData = new List<ByteData>();
                SubFieldData.Add(new ByteData(StartIndex, 0xF8, BLOCK_TYPE.ExtensionBlock));
                // The extension code is kept in place, not shifted, and compared with 0x08 and
                // 0x0A. On a match, the MPS bit 0x01 is offered beside the frame-length bits;
                // otherwise only 0x04 and 0x02 are. Example: a third byte of 0x0D gives Profile
                // 0x08.
                int Profile = Edid.MainBlockBytes[StartIndex] & 0xF8;
                Byte2 = new Dictionary<string, byte>();
                Byte2.Add("MPEG-4 AAC LC +", 0xA);
                Byte2.Add("MPEG-4 HE AAC +", 0x8);
                Byte2.Add("DRA", 0x7);
                Byte2.Add("MPEG-4 AAC LC", 0x6);
                Byte2.Add("MPEG-4 HE AAC v2", 0x5);
                Byte2.Add("MPEG-4 HE AAC", 0x4);
                TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("Audio Coding Extension Type Code", SubFieldData, ValueEditOption.FIXED_LIST, Byte2);
                m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);
                if (Profile == 0x08 || Profile == 0x0A)
                {
                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0x07, BLOCK_TYPE.ExtensionBlock));
                    Byte2 = new Dictionary<string, byte>();
                    Byte2.Add("1024 Frame Length", 0x4);
                    Byte2.Add("960 Frame Length", 0x2);
                    Byte2.Add("MPEG Surround (MPS)", 0x1);
                    TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("AAC frame length Support", SubFieldData, ValueEditOption.CHECK_BOX, Byte2);
                    m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);
                }
                else
                {
                    SubFieldData = new List<ByteData>();
                    SubFieldData.Add(new ByteData(StartIndex++, 0x06, BLOCK_TYPE.ExtensionBlock));
                    Byte2 = new Dictionary<string, byte>();
                    Byte2.Add("1024 Frame Length", 0x4);
                    Byte2.Add("960 Frame Length", 0x2);
                    TAG_AUDIO_DATA_BLOCK = new EDIDSubElement("AAC frame length Support", SubFieldData, ValueEditOption.CHECK_BOX, Byte2);
                    m_SubElements.Add(TAG_AUDIO_DATA_BLOCK);
                }

            }
        }


        /// <summary>
        /// Builds the colorimetry block as exactly four bytes: the header, the extended tag, a
        /// colorimetry flag byte, and a byte split into a reserved upper nibble and a metadata
        /// profile in the low nibble. The length value affects only the running totals, not how
        /// many bytes are read.
        /// </summary>
        public void CreateColorimetryBlock(ref int StartIndex)
        {
            List<ByteData> SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex, TagMask, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement TAG_COLORIMETRY_DATA_BLOCK = new EDIDSubElement("Tag (Colorimetry Data Block)", SubFieldData);
            m_SubElements.Add(TAG_COLORIMETRY_DATA_BLOCK);

            // Records the length and the running total just as the audio and video builders do,
            // before the header byte is consumed.
            m_ColorimetryBlockPrevFieldLen = TotalLengthofFields;
            m_ColorimetryBlockLen = Edid.MainBlockBytes[StartIndex] & LenMask;
            TotalLengthofFields += (m_ColorimetryBlockLen + 1);
            SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex++, LenMask, BLOCK_TYPE.ExtensionBlock));
            TAG_COLORIMETRY_DATA_BLOCK = new EDIDSubElement("Length of Colorimetry Data Block", SubFieldData);
            m_SubElements.Add(TAG_COLORIMETRY_DATA_BLOCK);


            SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            TAG_COLORIMETRY_DATA_BLOCK = new EDIDSubElement("Extended Tag Code", SubFieldData);
            m_SubElements.Add(TAG_COLORIMETRY_DATA_BLOCK);

            SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));


            Dictionary<string, byte> Byte3 = new Dictionary<string, byte>();
            Byte3.Add("BT2020 RGB", 0x80);
            Byte3.Add("BT2020 YCC", 0x40);
            Byte3.Add("BT2020 cYCC", 0x20);
            Byte3.Add("Adobe RGB", 0x10);
            Byte3.Add("Adobe YCC601", 0x08);
            Byte3.Add("sYCC 601", 0x04);
            Byte3.Add("xvYCC 709", 0x02);
            Byte3.Add("xvYCC 601", 0x01);
            TAG_COLORIMETRY_DATA_BLOCK = new EDIDSubElement("Colorimetry Data Flags", SubFieldData, ValueEditOption.CHECK_BOX, Byte3);
            m_SubElements.Add(TAG_COLORIMETRY_DATA_BLOCK);


            SubFieldData = new List<ByteData>();
            // The reserved nibble and the profile share this byte, and only the profile entry
            // advances the position.
            SubFieldData.Add(new ByteData(StartIndex, 0xF0, BLOCK_TYPE.ExtensionBlock));
            TAG_COLORIMETRY_DATA_BLOCK = new EDIDSubElement("RESERVED", SubFieldData);
            m_SubElements.Add(TAG_COLORIMETRY_DATA_BLOCK);
            //Profile
            SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex++, 0x0F, BLOCK_TYPE.ExtensionBlock));
            TAG_COLORIMETRY_DATA_BLOCK = new EDIDSubElement("Future metadata profile", SubFieldData);
            m_SubElements.Add(TAG_COLORIMETRY_DATA_BLOCK);
        }


        /// <summary>
        /// Builds the video capability block: the header, the extended tag and one capability byte,
        /// then any further payload as one RESERVED field. When those extra bytes are taken, the
        /// total consumed equals the length plus 1.
        /// </summary>
        public void CreateVideoCapabilityDataBlock(ref int StartIndex)
        {
            List<ByteData> SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex, TagMask, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement TAG_VIDEO_CAPABILITY_DATA_BLOCK = new EDIDSubElement("Tag (Video Capability Block)", SubFieldData);
            m_SubElements.Add(TAG_VIDEO_CAPABILITY_DATA_BLOCK);

            // Uses the same length and total bookkeeping as the other tracked blocks. Here the
            // header is still the current byte.
            m_VideoCapabilityDataBlockPrevFieldLen = TotalLengthofFields;
            m_VideoCapabilityDataBlockLen = Edid.MainBlockBytes[StartIndex] & LenMask;
            TotalLengthofFields += (m_VideoCapabilityDataBlockLen + 1);


            SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex++, LenMask, BLOCK_TYPE.ExtensionBlock));
            TAG_VIDEO_CAPABILITY_DATA_BLOCK = new EDIDSubElement("Length of Video Capability Data Block", SubFieldData);
            m_SubElements.Add(TAG_VIDEO_CAPABILITY_DATA_BLOCK);

            SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            TAG_VIDEO_CAPABILITY_DATA_BLOCK = new EDIDSubElement("Extended Tag Code", SubFieldData);
            m_SubElements.Add(TAG_VIDEO_CAPABILITY_DATA_BLOCK);



            SubFieldData = new List<ByteData>();
            SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            Dictionary<string, byte> ByteVCDB = new Dictionary<string, byte>();
            ByteVCDB.Add("Quantization Range", 0x80);
            ByteVCDB.Add("Quantization Range Selectable", 0x40);
            ByteVCDB.Add("S_PT1", 0x20);
            ByteVCDB.Add("S_PT0 ", 0x10);
            ByteVCDB.Add("S_IT1", 0x08);
            ByteVCDB.Add("S_IT0", 0x04);
            ByteVCDB.Add("S_CE1", 0x02);
            ByteVCDB.Add("S_CE0", 0x01);
            TAG_VIDEO_CAPABILITY_DATA_BLOCK = new EDIDSubElement(" Video Capability Descriptor Data Byte", SubFieldData, ValueEditOption.CHECK_BOX, ByteVCDB);
            m_SubElements.Add(TAG_VIDEO_CAPABILITY_DATA_BLOCK);

            // Length 2 covers only the extended tag and the capability byte. Above that, the loop
            // takes length - 2 extra bytes, provided the position is still before the collection's
            // EndIndex. Example: length 4 steps j from 2 to 3 to 4, reading two RESERVED bytes and
            // five bytes in total.
            if ((m_VideoCapabilityDataBlockLen > 2) && (StartIndex < EndIndex))
            {
                int j = 2;
                SubFieldData = new List<ByteData>();
                while (j < m_VideoCapabilityDataBlockLen)
                {
                    ++j;
                    SubFieldData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
                }
                TAG_VIDEO_CAPABILITY_DATA_BLOCK = new EDIDSubElement("RESERVED", SubFieldData);
                m_SubElements.Add(TAG_VIDEO_CAPABILITY_DATA_BLOCK);
            }
        }
    }
}
