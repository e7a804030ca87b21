/*
 * Parses an EDID image held in the static 1024-byte MainBlockBytes buffer into one list of element
 * objects per 128-byte block, and shows the bytes in a hex grid and the elements in a tree.
 * GenerateAllBlocks is the entry point: it resets the shared lists and counters, forces the fixed
 * header, builds the main block and then dispatches each extension block by its first (tag) byte.
 * Each Generate method walks its block with a running StartIndex, creates every element at its
 * byte offset, and stores a copy of the scratch ListOfEdidElements in EDID_ElementStructure. All
 * state is static and shared by every instance, so the bytes must be loaded before
 * GenerateAllBlocks runs, and GenerateAllBlocks must run before PopulateTreeView.
 */
using System;
using System.Collections.Generic;
using DevComponents.DotNetBar.SuperGrid;
using System.Windows.Forms;
using System.Data;
using DevComponents.AdvTree;
namespace EDIDEmulator
{
    /// <summary>
    /// Holds no per-instance state; every field is static, so all instances read and write the same
    /// buffer, lists and counters.
    /// </summary>
    public class Edid
    {
        /// <summary>
        /// Reset to zero at the start of GenerateAllBlocks.
        /// </summary>
        public static int m_TagIndex = 0;
        public static int LastBlockEndIndex = 0; //It indicates the pointer to next available byte (also last index in Edid byte array). 
        /// <summary>
        /// One inner list per parsed block, in the order the blocks were parsed; the tree view
        /// builds one root node from each inner list.
        /// </summary>
        public static List<List<IEdidElement>> EDID_ElementStructure = new List<List<IEdidElement>>();
        /// <summary>
        /// Raw EDID image every parser reads from: room for 8 blocks of 128 bytes, the main block
        /// at 0 and extension n at n * 128.
        /// </summary>
        public static byte[] MainBlockBytes = new byte[1024];
        public static List<int> m_ExtBlockTags = new List<int>(); //It is use to store all tag information available in Extention blocks
        public static bool m_ShiftRequired = false;
        /// <summary>
        /// Block kind recorded by each Generate method and by GenerateAllBlocks; ReadExtBlockMap
        /// records none, so this list can be shorter than EDID_ElementStructure.
        /// </summary>
        public static List<BlockType> BlockTypeList = new List<BlockType>();
        public static List<IBlockInterface> ListOfBlockInterfaceImplementation = new List<IBlockInterface>();
        /// <summary>
        /// Scratch list that each Generate method replaces with a new list and then copies into
        /// EDID_ElementStructure; after parsing it holds the elements of the last block parsed.
        /// </summary>
        public static List<IEdidElement> ListOfEdidElements;
        /// <summary>
        /// The m_CEA_ fields are copied from the CEADataBlockCollection of a revision 3 CEA block;
        /// each such block overwrites them, and other blocks leave the previous values in place.
        /// </summary>
        public static int m_CEA_LengthofVideoDataBlock = 0;
        public static int m_CEA_LengthofAudioBlock = 0;
        public static int m_CEA_LengthofColorimetry = 0;
        public static int m_CEA_LengthofVideoCapabilityDataBlock = 0;
        public static int m_CEA_LengthofSpeakerAllocationBlock = 0;
        public static int m_CEA_LengthofVendorSpecificBlock = 0;
        public static int m_CEA_ByteOffset = 0;
        public static int m_CEA_RevisionNumber = 0;
        public static int m_CEA_PaddingCount = 0;
        public static int m_CEA_HDMI_3D_length = 0;
        public static int m_CEA_HDMI_VIC_length = 0;
        public static int m_CEA_HDMI_3D_PreFieldLen = 0;
        public static int m_CEA_HDMI_VIC_PreFieldLen = 0;

        public static int m_CEA_VideoDataBlockPreFieldLen = 0;
        public static int m_CEA_AudioBlockPreFieldLen = 0;
        public static int m_CEA_ColorimetryPreFieldLen = 0;
        public static int m_CEA_VideoCapabilityDataBlockPreFieldLen = 0;
        public static int m_CEA_SpeakerAllocationBlockPreFieldLen = 0;
        public static int m_CEA_VendorSpecificBlockPreFieldLen = 0;

        public static bool m_CEA_HDMI_Video_Present = false;

        public static bool m_CEA_LatencyPresent = false;
        public static bool m_CEA_ILatencyPresent = false;
        /// <summary>
        /// Number of extension blocks, read from byte 126 of the main block.
        /// </summary>
        public static int m_ExtBlockCount;

        public Edid()
        {
        }

        /// <summary>
        /// Rebuilds all parsed state from MainBlockBytes. A count of exactly 1 reads the single tag
        /// at byte 128; counts 0 and 2 to 127 walk the blocks in a loop. Any exception ends parsing
        /// silently, leaving whatever blocks were already added.
        /// </summary>
        public void GenerateAllBlocks()
        {
            try
            {
                // Clearing these lists and counters lets a second call rebuild from scratch;
                // m_ExtBlockTags and the m_CEA_ fields are not reset here.
                ListOfBlockInterfaceImplementation.Clear();
                BlockTypeList.Clear();
                m_TagIndex = 0;
                LastBlockEndIndex = 0;
                // Read before the header bytes are rewritten; byte 126 is the extension count
                // field of the main block.
                m_ExtBlockCount = MainBlockBytes[126];
                EDID_ElementStructure.Clear();
               
                // Bytes 0 to 7 are overwritten with the standard EDID header pattern 00 FF FF FF
                // FF FF FF 00, whatever was loaded there.
                MainBlockBytes[0] = 0x00;
                MainBlockBytes[1] = 0xFF;
                MainBlockBytes[2] = 0xFF;
                MainBlockBytes[3] = 0xFF;
                MainBlockBytes[4] = 0xFF;
                MainBlockBytes[5] = 0xFF;
                MainBlockBytes[6] = 0xFF;
                MainBlockBytes[7] = 0x00;



                MainBlockImplementation mainBlk = new MainBlockImplementation();
                BlockTypeList.Add(BlockType.MAINBLOCK);
                // ListOfEdidElements is passed by ref, so CreateBlock may replace the list object
                // as well as fill it.
                mainBlk.CreateBlock(0, ref ListOfEdidElements);
                ListOfBlockInterfaceImplementation.Add(mainBlk);

                // Tag byte of the first extension block, which starts at offset 128.
                int ExtensionTag = MainBlockBytes[128];
                if (m_ExtBlockCount == 1)
                {
                    switch (ExtensionTag)
                    {
                        case 0x02:
                            CEABlockImplementation ceaBlk = new CEABlockImplementation();
                            BlockTypeList.Add(BlockType.CEA);
                            ceaBlk.CreateBlock(128, ref ListOfEdidElements);
                            ListOfBlockInterfaceImplementation.Add(ceaBlk);
                            // The CEA path goes through CreateBlock, so the 128-byte advance is
                            // made here; the VTB, LS, DI and DPVL methods advance
                            // LastBlockEndIndex themselves.
                            LastBlockEndIndex += 128;
                            break;
                        case 0x10:
                            GenerateVTB_Ext_Block(128);
                            break;
                        case 0x40:
                            GenerateDI_Ext_Block(128);
                            break;
                        case 0x50:
                            GenerateLS_Ext_Block(128);
                            break;
                        case 0x60:
                            GenerateDPVL_Ext_Block(128);
                            break;
                        case 0x00: //Timing Extension
                            break;
                        case 0xF0: //Block Map
                            ReadExtBlockMap(128);
                            break;
                        // An unknown tag shows a message and parsing goes on; in the loop below it
                        // moves on to the next block.
                        default:
                            MessageBox.Show("Unknown Extenstion Block");
                            break;
                    }
                }
                else if (m_ExtBlockCount <= 127)
                {
                    int ByteOffset = 128;
                    for (int i = 0; i < m_ExtBlockCount; i++)
                    {
                        switch (MainBlockBytes[ByteOffset])
                        {
                            case 0x02:
                                CEABlockImplementation ceaBlk = new CEABlockImplementation();
                                BlockTypeList.Add(BlockType.CEA);
                                ceaBlk.CreateBlock(ByteOffset, ref ListOfEdidElements);
                                ListOfBlockInterfaceImplementation.Add(ceaBlk);
                                LastBlockEndIndex += 128;
                                break;
                            case 0x10:
                                GenerateVTB_Ext_Block(ByteOffset);
                                break;
                            case 0x40:
                                GenerateDI_Ext_Block(ByteOffset);
                                break;
                            case 0x50:
                                GenerateLS_Ext_Block(ByteOffset);
                                break;
                            case 0x60:
                                GenerateDPVL_Ext_Block(ByteOffset);
                                break;
                            case 0x00: //Timing Extension
                                break;
                            case 0xF0: //Block Map
                                ReadExtBlockMap(ByteOffset);
                                break;
                            default:
                                MessageBox.Show("Unknown Extenstion Block");
                                break;
                        }
                        // Extension n starts at n * 128: 128, 256, 384 and so on.
                        ByteOffset += 128;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies bytes starting at StartIndex into the shared m_ExtBlockTags list, then stores a
        /// single BlockMap element as this block's whole structure; it adds no BlockTypeList entry
        /// and does not advance LastBlockEndIndex.
        /// </summary>
        public void ReadExtBlockMap(int StartIndex)
        {
            for (int i = StartIndex; i <= StartIndex + 128; i++)
            {
                m_ExtBlockTags.Add(MainBlockBytes[i]);
            }
            ListOfEdidElements = new List<IEdidElement>();
            ListOfEdidElements.Add(new BlockMap(StartIndex));
            EDID_ElementStructure.Add(new List<IEdidElement>(ListOfEdidElements));
        }

        /// <summary>
        /// Walks the fixed main block layout from StartIndex. When StartIndex is 0: header 0 to 7,
        /// vendor and product 8 to 17, version 18 to 19, basic parameters 20 to 24, colour 25 to
        /// 34, established timings 35 to 37, standard timings 38 to 53, first DTD at 54, descriptor
        /// slots at 72, 90 and 108, then the byte at 126 and the checksum at 127.
        /// </summary>
        public void GenerateMainBlock(int StartIndex)
        {
            // Adds a new MainBlockImplementation object but no BlockTypeList entry; the byte
            // layout below is parsed independently of that object.
            ListOfBlockInterfaceImplementation.Add(new MainBlockImplementation());
            try
            {
                MainBlockBytes[0] = 0x00;
                MainBlockBytes[1] = 0xFF;
                MainBlockBytes[2] = 0xFF;
                MainBlockBytes[3] = 0xFF;
                MainBlockBytes[4] = 0xFF;
                MainBlockBytes[5] = 0xFF;
                MainBlockBytes[6] = 0xFF;
                MainBlockBytes[7] = 0x00;

                // Numbers display descriptors in the order they are found, while DTDs take their
                // slot number 2 to 4. For example, a DTD at 72 and display descriptors at 90 and
                // 108 become DTD 2, DisplayDescriptor 1 and DisplayDescriptor 2.
                int DisplayDescCounter = 1;
                ListOfEdidElements = new List<IEdidElement>();
                ListOfEdidElements.Add(new EdidHeader(StartIndex));
                StartIndex += 8;
                ListOfEdidElements.Add(new EDIDVendorAndProductID(StartIndex));
                StartIndex += 10;
                ListOfEdidElements.Add(new EDIDStructureVersionAndRevision(StartIndex));
                StartIndex += 2;
                ListOfEdidElements.Add(new BasicDisplayParametersAndFeatures(StartIndex));
                StartIndex += 5;
                ListOfEdidElements.Add(new ColorCharacteristics(StartIndex));
                StartIndex += 10;
                ListOfEdidElements.Add(new EstablishedTimings(StartIndex));
                StartIndex += 3;
                ListOfEdidElements.Add(new StandardTimingsIdentification1_8(StartIndex));
                StartIndex += 16;
                ListOfEdidElements.Add(new DetailedTimingDescriptor(StartIndex, 1));
                StartIndex += 18;

                // A descriptor slot whose first byte is zero is a display descriptor, because a
                // DTD begins with a nonzero pixel clock; anything else is parsed as a DTD.
                if (MainBlockBytes[StartIndex] != 0x00)
                {
                    ListOfEdidElements.Add(new DetailedTimingDescriptor(StartIndex, 2));
                }
                else
                {
                    ListOfEdidElements.Add(new DisplayDescriptor(StartIndex, DisplayDescCounter++));
                }

                StartIndex += 18;

                if (MainBlockBytes[StartIndex] != 0x00)
                {
                    ListOfEdidElements.Add(new DetailedTimingDescriptor(StartIndex, 3));
                }
                else
                {
                    ListOfEdidElements.Add(new DisplayDescriptor(StartIndex, DisplayDescCounter++));
                }

                StartIndex += 18;

                if (MainBlockBytes[StartIndex] != 0x00)
                {
                    ListOfEdidElements.Add(new DetailedTimingDescriptor(StartIndex, 4));
                }
                else
                {
                    ListOfEdidElements.Add(new DisplayDescriptor(StartIndex, DisplayDescCounter++));
                }

                StartIndex += 18;

                ListOfEdidElements.Add(new ExtensionFlag(0x00));
                StartIndex += 1;
                // With StartIndex at 0, this element sits at offset 127, the last byte of the
                // block.
                ListOfEdidElements.Add(new Checksum(StartIndex));
                // Stores a copy, so replacing ListOfEdidElements in the next Generate method
                // leaves this block's list unchanged.
                EDID_ElementStructure.Add(new List<IEdidElement>(ListOfEdidElements));
                LastBlockEndIndex = LastBlockEndIndex + 128;
            }
            catch (Exception excp)
            {
                ModuleHelper.DebugLoggerWrite("Exception in GenerateMainBlock " + excp);
            }
        }

        /// <summary>
        /// Parses one CEA extension block into elements and publishes the data block lengths in the
        /// static m_CEA_ fields. Revision 3 reads the data block collection and as many DTDs as
        /// fit; any other revision reads up to four DTDs and then two fixed descriptors. Unlike the
        /// other Generate methods it is static and does not advance LastBlockEndIndex.
        /// </summary>
        public static void GenerateCEA_Ext_Block(int StartIndex)
        {
            BlockTypeList.Add(BlockType.CEA);
            try
            {
                ListOfEdidElements = new List<IEdidElement>();
                // The second byte of the block is the CEA revision; only the value 3 takes the
                // data block path, and every other value, 1 and 2 included, goes to the else
                // branch.
                int CEAVersion = MainBlockBytes[StartIndex + 1];
                m_CEA_RevisionNumber = CEAVersion;
                int BlkEndIndex;
                if (CEAVersion == 3)
                {
                    // For a block at 128 this is 255, the checksum byte.
                    BlkEndIndex = StartIndex + 127; //Boundary byte of block
                    ListOfEdidElements.Add(new CEAExtensionHeader(StartIndex));
                    StartIndex += 4; //increment it due to last field of Ext_Header i.e. Total num of native detailed timing Des.

                    // After the 4-byte header, StartIndex - 2 is block offset 2, the offset d at
                    // which DTDs start; d equal to 4 means there are no data blocks. With the
                    // block at 128 and d = 31, StartIndex goes from 132 to 132 + 31 - 4 = 159,
                    // which is 128 + 31.
                    if (MainBlockBytes[StartIndex - 2] != 4)
                    {
                        CEADataBlockCollection dObj = new CEADataBlockCollection(StartIndex);
                        m_CEA_LengthofVideoDataBlock = dObj.m_VideoByteLen;
                        m_CEA_LengthofAudioBlock = dObj.m_AudioByteLen;
                        m_CEA_LengthofSpeakerAllocationBlock = dObj.m_SpeakerAllocationByteLen;
                        m_CEA_LengthofVendorSpecificBlock = dObj.m_VendorSpecificByteLen;
                        m_CEA_LengthofColorimetry = dObj.m_ColorimetryBlockLen;
                        m_CEA_LengthofVideoCapabilityDataBlock = dObj.m_VideoCapabilityDataBlockLen;
                        m_CEA_HDMI_VIC_length = dObj.m_HDMI_VIC_length;
                        m_CEA_HDMI_3D_length = dObj.m_HDMI_3D_length;

                        m_CEA_VideoDataBlockPreFieldLen = dObj.m_VideoBytePrevFieldLen;
                        m_CEA_AudioBlockPreFieldLen = dObj.m_AudioBytePrevFieldLen;
                        m_CEA_ColorimetryPreFieldLen = dObj.m_ColorimetryBlockPrevFieldLen;
                        m_CEA_VideoCapabilityDataBlockPreFieldLen = dObj.m_VideoCapabilityDataBlockPrevFieldLen;
                        m_CEA_SpeakerAllocationBlockPreFieldLen = dObj.m_SpeakerAllocationBytePrevFieldLen;
                        m_CEA_VendorSpecificBlockPreFieldLen = dObj.m_VendorSpecificBytePrevFieldLen;
                        m_CEA_HDMI_3D_PreFieldLen = dObj.m_HDMI_3D_PrevFieldLen;
                        m_CEA_HDMI_VIC_PreFieldLen = dObj.m_HDMI_VIC_length;

                        m_CEA_HDMI_Video_Present = dObj.m_HDMI_Video_Present;
                        m_CEA_LatencyPresent = dObj.m_LatencyPresent;
                        m_CEA_ILatencyPresent = dObj.m_ILatencyPresent;

                        ListOfEdidElements.Add(dObj);
                        //Start index is calculated as per la length to increment properly
                        StartIndex += MainBlockBytes[StartIndex - 2] - 4;
                    }

                    //Rest over the byte array can be DTDs (If declared in ext tag header) & Display Desc
                    //Process Timing descriptors first

                    int TimingDescCounter = 3;
                    // A DTD is read only while its first byte is nonzero and all 18 of its bytes
                    // fit before the checksum. For a block at 128, BlkEndIndex - 17 is 238, so the
                    // last DTD can start at 237 and spans 237 to 254.
                    while (MainBlockBytes[StartIndex] != 0 && StartIndex < BlkEndIndex - 17)
                    {
                        ListOfEdidElements.Add(new DetailedTimingDescriptor(StartIndex, TimingDescCounter));
                        TimingDescCounter = TimingDescCounter + 1;
                        StartIndex += 18;
                    }

                    //Padding
                    m_CEA_PaddingCount = BlkEndIndex - StartIndex;
                    // Everything between the last DTD and the checksum is padding;
                    // m_CEA_PaddingCount records that length even when it is zero.
                    if (BlkEndIndex - StartIndex > 0)
                        ListOfEdidElements.Add(new Padding(StartIndex, BlkEndIndex - StartIndex));
                    // Leaves StartIndex equal to BlkEndIndex, so the checksum element lands on the
                    // last byte of the block.
                    StartIndex = StartIndex + (BlkEndIndex - StartIndex);

                    ListOfEdidElements.Add(new Checksum(StartIndex));
                }
                else //CEA Version 2 block may not contain any info about latencyand audio/video support info
                {
                    BlkEndIndex = StartIndex + 127; //Boundary byte of block
                    ListOfEdidElements.Add(new CEAExtensionHeader(StartIndex));
                    StartIndex += 4; //increment it due to last field of Ext_Header i.e. Total num of native detailed timing Des.

                    int TimingDescCounter = 3;
                    // The counter runs from 3 to 6, so at most four DTDs are read, stopping early
                    // at the first one whose first byte is zero.
                    while (MainBlockBytes[StartIndex] != 0 && TimingDescCounter < 7)
                    {
                        ListOfEdidElements.Add(new DetailedTimingDescriptor(StartIndex, TimingDescCounter));
                        TimingDescCounter = TimingDescCounter + 1;
                        StartIndex += 18;
                    }
                    //Timing descriptor Handling ends as everything after this can be unused, display descriptor (monitor name, monitor serial number etc. defined
                    ListOfEdidElements.Add(new DescriptorDefinedbyManufacturer(StartIndex));
                    StartIndex += 18;
                    // The two 18-byte descriptors follow wherever the DTDs stopped, whatever their
                    // content. With two DTDs in a block at 128 (at 132 and 150), the descriptors
                    // sit at 168 and 186, and padding covers 204 to 254, 51 bytes, before the
                    // checksum at 255.
                    ListOfEdidElements.Add(new MonitorSerialNumber(StartIndex));
                    StartIndex += 18;
                    if (BlkEndIndex - StartIndex > 0)
                        ListOfEdidElements.Add(new Padding(StartIndex, BlkEndIndex - StartIndex));
                    StartIndex = StartIndex + (BlkEndIndex - StartIndex);
                    
                    ListOfEdidElements.Add(new Checksum(StartIndex));
                }

                // Reached for both revisions; an exception partway through skips this, so that
                // block gets no structure entry although its BlockType was already added.
                EDID_ElementStructure.Add(new List<IEdidElement>(ListOfEdidElements));
            }
            catch (Exception excp)
            {
                ModuleHelper.DebugLoggerWrite("Exception in GenerateCEA_Ext_Block " + excp);
            }
        }

        /// <summary>
        /// Walks a VTB block: 2 bytes of tag and version, a 3-byte layout giving the counts of
        /// DTBs, CVTs and standard timings, the entries themselves, reserved bytes up to the
        /// boundary, and the checksum.
        /// </summary>
        public void GenerateVTB_Ext_Block(int StartIndex)
        {
            BlockTypeList.Add(BlockType.VTB);
            try
            {
                ListOfEdidElements = new List<IEdidElement>();
                int BlkEndIndex = StartIndex + 127; //Boundary byte of block

                ListOfEdidElements.Add(new TagLabelVersionNumber(StartIndex));
                StartIndex += 2;
                VTBDataStructureLayout ObjVTBLayout = new VTBDataStructureLayout(StartIndex);
                ListOfEdidElements.Add(ObjVTBLayout);
                StartIndex += 3;
                // One element covers all NumDTB timing blocks, so StartIndex then advances by 18
                // bytes per block. For a block at 128 with 2 DTBs, 1 CVT and 3 standard timings:
                // DTBs at 133, CVT at 169, standard timings at 172, reserved bytes from 178, 77 of
                // them, and the checksum at 255.
                ListOfEdidElements.Add(new DetailedTimingBlock(StartIndex));
                StartIndex += ObjVTBLayout.NumDTB * 18;
                ListOfEdidElements.Add(new CoordinatedVideoTimingDescription(StartIndex, ObjVTBLayout.NumCVT));
                StartIndex += ObjVTBLayout.NumCVT * 3; //each CVT is 3 bytes
                ListOfEdidElements.Add(new StandardTimingsDescriptions(StartIndex, ObjVTBLayout.NumST));
                StartIndex += ObjVTBLayout.NumST * 2; //each standard timing is 2 bytes
                //At this index unused reserved bytes are available, parsing done just to increment the start index.
                ListOfEdidElements.Add(new VTB_UnusedByteReserved(StartIndex, BlkEndIndex - StartIndex));
                StartIndex = BlkEndIndex;
                //start index is pointing to pointing to last byte of block i.e. boundary byte
                ListOfEdidElements.Add(new VTBChecksum(StartIndex));

                EDID_ElementStructure.Add(new List<IEdidElement>(ListOfEdidElements));
                LastBlockEndIndex = LastBlockEndIndex + 128;
            }
            catch (Exception excp)
            {
                ModuleHelper.DebugLoggerWrite("Exception in GenerateVTB_Ext_Block " + excp);
            }
        }

        public void GenerateLS_Ext_Block(int StartIndex)
        {
            BlockTypeList.Add(BlockType.LS);
            try
            {
                ListOfEdidElements = new List<IEdidElement>();
                // For a block at 128 this is 255; the checksum element is always placed here,
                // wherever the string tables end.
                int BlkEndIndex = StartIndex + 127; //Boundary byte of block Index (byte array index

                // Fixed fields: ID at offset 0, version and revision at 1 to 2, Unicode version at
                // 3 to 4, so the first string table starts at offset 5.
                ListOfEdidElements.Add(new ExtID(StartIndex));
                StartIndex++;
                ListOfEdidElements.Add(new LSExtensionVersionRevision(StartIndex));
                StartIndex += 2;
                ListOfEdidElements.Add(new Unicode_Version(StartIndex));
                StartIndex += 2;
                //While processing String Table, if table length is zero, last two bytes (Reserved and Table-Id) will be returned together.

                do
                {
                    // After each table StartIndex moves by its size and then one more byte, and
                    // another table is read only if that byte is nonzero. Block at 128: first
                    // table at 133, size 10 gives 143, the pre-increment gives 144, and a nonzero
                    // byte at 144 starts the next table there. The increment is skipped once
                    // StartIndex reaches BlkEndIndex.
                    StringTable StringTabObj = new StringTable(StartIndex);
                    ListOfEdidElements.Add(StringTabObj);
                    StartIndex += StringTabObj.m_StringTableSize;
                }
                while (StartIndex < BlkEndIndex && MainBlockBytes[++StartIndex] != 0x00);

                // Whatever lies between the end of the string tables and the checksum becomes one
                // padding element.
                if (StartIndex < BlkEndIndex)
                {
                    ListOfEdidElements.Add(new Padding(StartIndex, BlkEndIndex - StartIndex));
                }
                ListOfEdidElements.Add(new LSChecksum(BlkEndIndex));

                EDID_ElementStructure.Add(new List<IEdidElement>(ListOfEdidElements));
                LastBlockEndIndex = LastBlockEndIndex + 128;
            }
            catch (Exception excp)
            {
                ModuleHelper.DebugLoggerWrite("Exception in GenerateLS_Ext_Block " + excp);
            }
        }

        //This function will basically parse each subblock and create an C# object stored inside a Block Structure List parallel to Ext Block list
        public void GenerateDI_Ext_Block(int StartIndex)
        {
            BlockTypeList.Add(BlockType.DI);
            try
            {
                int BlkEndIndex = StartIndex + 127; //Boundary byte of block
                ListOfEdidElements = new List<IEdidElement>();

                // Fixed layout with field sizes 2, 12, 6, 35, 17, 9 and 46, which add up to 127,
                // so the fields fill offsets 0 to 126 and the checksum takes offset 127.
                ListOfEdidElements.Add(new DIGeneralInformation(StartIndex));
                StartIndex += 2;
                ListOfEdidElements.Add(new DigitalInterface(StartIndex));
                StartIndex += 12;
                ListOfEdidElements.Add(new DisplayDevice(StartIndex));
                StartIndex += 6;
                ListOfEdidElements.Add(new DisplayCapabilitiesFeatureSupportSet(StartIndex));
                StartIndex += 35;
                ListOfEdidElements.Add(new DI_UnusedBytes(StartIndex));
                StartIndex += 17;
                ListOfEdidElements.Add(new AudioSupport(StartIndex));
                StartIndex += 9;
                ListOfEdidElements.Add(new DisplayTransferCharacteristicGamma(StartIndex));
                StartIndex += 46;
                ListOfEdidElements.Add(new Checksum(BlkEndIndex));

                EDID_ElementStructure.Add(new List<IEdidElement>(ListOfEdidElements));
                LastBlockEndIndex = LastBlockEndIndex + 128;
            }
            catch (Exception excp)
            {
                ModuleHelper.DebugLoggerWrite("Exception in GenerateDI_Ext_Block " + excp);
            }
        }

        public void GenerateDPVL_Ext_Block(int StartIndex)
        {
            BlockTypeList.Add(BlockType.DPVL);
            try
            {
                ListOfEdidElements = new List<IEdidElement>();
                int BlkEndIndex = StartIndex + 127; //Boundary byte of block
                // Fixed layout: the fields before DPVL_Unused take 2+1+1+6+5+8+4+8+2+1+22 = 60
                // bytes, so the unused area starts at offset 60, is 67 bytes long, and ends just
                // before the checksum at offset 127.
                ListOfEdidElements.Add(new DPVL_GeneralInformation(StartIndex));
                StartIndex += 2;
                ListOfEdidElements.Add(new DPVLStandardVersionInformation(StartIndex));
                StartIndex++;
                ListOfEdidElements.Add(new ConformanceLevelInformation(StartIndex));
                StartIndex++;
                ListOfEdidElements.Add(new DisplayModuleNativeTimingInformation(StartIndex));
                StartIndex += 6;
                ListOfEdidElements.Add(new TransmissionTimingInformation(StartIndex));
                StartIndex += 5;
                ListOfEdidElements.Add(new FrameBufferInformation(StartIndex));
                StartIndex += 8;
                ListOfEdidElements.Add(new Level2SupportedExtendedPacketsInformation(StartIndex));
                StartIndex += 4;
                ListOfEdidElements.Add(new ScaledVideoStreamWindowInformation(StartIndex));
                StartIndex += 8;
                ListOfEdidElements.Add(new GammaTableInformation(StartIndex));
                StartIndex += 2;
                ListOfEdidElements.Add(new MiscellaneousCapabilitiesInformation(StartIndex));
                StartIndex += 1;
                ListOfEdidElements.Add(new DelayParametersInformation(StartIndex));
                StartIndex += 22;
                ListOfEdidElements.Add(new DPVL_Unused(StartIndex, BlkEndIndex - StartIndex));
                ListOfEdidElements.Add(new DPVL_CheckSum(BlkEndIndex));

                EDID_ElementStructure.Add(new List<IEdidElement>(ListOfEdidElements));
                LastBlockEndIndex = LastBlockEndIndex + 128;
            }
            catch (Exception excp)
            {
                ModuleHelper.DebugLoggerWrite("Exception in GenerateDPVL_Ext_Block " + excp);
            }
        }

        /// <summary>
        /// Clears the grid and rebuilds it from the whole buffer: one row per 8 bytes, so 1024
        /// bytes give 128 rows, each with an address cell followed by 8 byte cells.
        /// </summary>
        public void RepopulateGrid(SuperGridControl dataGrid)
        {
            try
            {
                dataGrid.PrimaryGrid.Rows.Clear();

                List<string> lst = new List<string>();
                int MainBlockLoopCounter = 0;
                while (MainBlockLoopCounter < MainBlockBytes.Length)
                {
                    GridRow row = new GridRow();
                    // The address is hex without padding: the row at offset 16 is labelled 0X10.
                    row.Cells.Add(new GridCell("0X" + MainBlockLoopCounter.ToString("X")));
                    int ColPosition = 1;

                    for (int j = 0; j < 8; j++)
                    {
                        // Each byte is two uppercase hex digits, so 10 shows as 0A; reading 8
                        // bytes per row works because the buffer length, 1024, is a multiple of 8.
                        row.Cells.Add(new GridCell(MainBlockBytes[MainBlockLoopCounter].ToString("X").PadLeft(2, '0')));
                        MainBlockLoopCounter++;
                    }
                    dataGrid.PrimaryGrid.Rows.Add(row);
                }
            }
            catch (Exception excp)
            {
                ModuleHelper.DebugLoggerWrite("Exception in RepopulateGrid " + excp);
            }
        }

        /// <summary>
        /// Builds the same 128 rows as RepopulateGrid but keeps existing rows, so calling it twice
        /// leaves 256 rows in the grid.
        /// </summary>
        public void PopulateGrid(SuperGridControl dataGrid)
        {
            try
            {
                DataTable dataTable = new DataTable();
                List<string> lst = new List<string>();
                int MainBlockLoopCounter = 0;
                while (MainBlockLoopCounter < MainBlockBytes.Length)
                {
                    GridRow row = new GridRow();
                    row.Cells.Add(new GridCell("0X" + MainBlockLoopCounter.ToString("X")));

                    for (int j = 0; j < 8; j++)
                    {
                        GridCell gridCell = new GridCell(MainBlockBytes[MainBlockLoopCounter].ToString("X").PadLeft(2, '0'));
                        row.Cells.Add(gridCell);
                        MainBlockLoopCounter++;
                    }
                    dataGrid.PrimaryGrid.Rows.Add(row);
                }
            }
            catch (Exception excp)
            {
                ModuleHelper.DebugLoggerWrite(excp.ToString());
                ModuleHelper.DebugLoggerWrite("Exception in PopulateGrid " + excp);
            }
        }

        /// <summary>
        /// Adds one root node per parsed block, a child per element and a grandchild per
        /// sub-element, each tagged with its TagIndex so a selected node maps back to its element.
        /// Existing nodes are kept, and any exception is logged and stops the build partway.
        /// </summary>
        public void PopulateTreeView(DevComponents.AdvTree.AdvTree treeView)
        {
            try
            {
                for (int JuncCntr = 0; JuncCntr < EDID_ElementStructure.Count; JuncCntr++)
                {
                    // The label is the block's position in EDID_ElementStructure, so Block #0 is
                    // the main block.
                    DevComponents.AdvTree.Node preTreeNode = new DevComponents.AdvTree.Node("Block #" + JuncCntr);
                    preTreeNode.Tag = ListOfEdidElements[JuncCntr].TagIndex;
                    preTreeNode.Expanded = true;
                    for (int BlockCntr = 0; BlockCntr < EDID_ElementStructure[JuncCntr].Count; BlockCntr++)
                    {
                        DevComponents.AdvTree.Node tn = new DevComponents.AdvTree.Node(EDID_ElementStructure[JuncCntr][BlockCntr].Name);
                        tn.Tag = EDID_ElementStructure[JuncCntr][BlockCntr].TagIndex;
                        // Sub-elements are added one level deep only; their own sub-elements are
                        // not shown.
                        for (int i = 0; i < EDID_ElementStructure[JuncCntr][BlockCntr].SubElements.Count; i++)
                        {
                            tn.Nodes.Add(CreateChildNode(EDID_ElementStructure[JuncCntr][BlockCntr].SubElements[i].Name,
                                                         EDID_ElementStructure[JuncCntr][BlockCntr].SubElements[i].
                                                             TagIndex));
                        }
                        preTreeNode.Nodes.Add(tn);
                    }

                    treeView.Nodes.Add(preTreeNode);
                }
            }
            catch (Exception excp)
            {
                ModuleHelper.DebugLoggerWrite(excp.ToString());
                ModuleHelper.DebugLoggerWrite("Exception In tree population" + excp);
            }
        }

        /// <summary>
        /// Builds a leaf node whose Tag carries the element's TagIndex, just like the element nodes
        /// built above.
        /// </summary>
        private DevComponents.AdvTree.Node CreateChildNode(string nodeText, int TagIndex)
        {
            DevComponents.AdvTree.Node cn = new DevComponents.AdvTree.Node(nodeText);
            cn.Tag = TagIndex;
            return cn;
        }

        public static void TreeNodeSelected(DevComponents.AdvTree.TreeNodeMouseEventArgs selectedNode)
        {
        }
    }
}
