using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
namespace EDIDEmulator
{
    /// <summary>
    /// This class is responsible for handling all CEA Block specific implementation also specific implementation of fields in common block other then ASCII string and Binary number
    /// </summary>
    public class CEABlockImplementation : IBlockInterface
    {
        #region FIELDS

        /// <summary>
        /// Holds all the block information of 128 bytes for a CEA Block
        /// This is the local copy of Block that this class deals with
        /// </summary>
        private Byte[] m_BlockByteValues;

        /// <summary>
        /// The start index of the CEA Block
        /// </summary>
        private int m_BlockStartIndex;

        /// <summary>
        /// Holds the current field index of the block
        /// </summary>
        private int m_CurrentFieldIndex = 0;

        /// <summary>
        /// To hold the collection or grouping of indices of each sub block present in the CEABlock if present
        /// </summary>
        private Dictionary<CEABlockSubFields, List<int>> m_SubBlockIndices;

        /// <summary>
        /// This variable will be used only to determine that the function call is made else where internaly or form the form
        /// </summary>
        private bool m_publicCall = false;

        /// <summary>
        /// Variable to hold the previous HDMI VSDB length
        /// </summary>
        private int m_HDMI14VSBDLength = 0;

        /// <summary>
        /// Holds the fields with their dependent fields information
        /// </summary>
        private FieldDependencyInformation m_FiledsWithDependents;

        /// <summary>
        /// Holds the data block present in the CEA extension block
        /// </summary>
        private CEADataBlockCollection m_CEADataBlock;

        /// <summary>
        /// Holds the new variable field values along with index
        /// </summary>
        private Dictionary<int, byte> ValuesOfNewByteFiledsAdded;



        /// <summary>
        /// Holds the CEABlockDetailsCollector form
        /// </summary>
        private static CEABlockDetailsCollector CEADetailsCollectionForm;

        #endregion

        #region CONSTRUCTOR
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CEABlockImplementation()
        {
            m_BlockStartIndex = 0;
            m_SubBlockIndices = new Dictionary<CEABlockSubFields, List<int>>();
            m_FiledsWithDependents = new FieldDependencyInformation();
            ValuesOfNewByteFiledsAdded = new Dictionary<int, byte>();
        }

        #endregion

        #region IBlockInterface Members

        /// <summary>
        /// Returns the CEA Block Type
        /// </summary>
        public BlockType CurrentBlockType
        {
            get { return BlockType.CEA; }
        }

        /// <summary>
        /// Gets or Sets the current block start index
        /// </summary>
        public int BlockStartIndex
        {
            get
            {
                return m_BlockStartIndex;
            }
            set
            {
                m_BlockStartIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the Block Byte Values based on current block start index
        /// </summary>
        public Byte[] BlockByteValues
        {
            get
            {
                return m_BlockByteValues;
            }
            set
            {
                m_BlockByteValues = value;
            }
        }

        /// <summary>
        /// Validates Structure and length of respective CEA Blocks
        /// </summary>
        /// <returns>Returns the status of Validate</returns>
        public bool ValidateBlockStructure()
        {
            bool bStatus = true;
            try
            {
            }
            catch (Exception)
            {
                bStatus = false;
            }
            return bStatus;
        }


        /// <summary>
        /// Adds a new CEA Block Sub Field Into the EDID block based on sFieldToBeAdded
        /// </summary>
        /// <param name="sSubBlockToBeAdded">Field that will be added into block</param>
        /// <param name="IndexOfSubBlock">Index of the field before which the field will be added</param>
        public void AddSubFieldsIntoBlock(string sSubBlockToBeAdded, int IndexOfSubBlock = -1)
        {
            try
            {
                CEABlockSubFields NewSubBlock;

                //tries to convert to enum and if converted to enum the created
                if (Enum.TryParse<CEABlockSubFields>(sSubBlockToBeAdded, out NewSubBlock))
                {
                    if (NewSubBlock == CEABlockSubFields.Detailed_Timing_Descriptor)
                    {
                        AddDetailedTimeingDescriptor();
                    }
                    else
                    {
                        AddCEABlockSubFields(NewSubBlock);
                    }
                    // The edit is copied to the main array when validation succeeds and discarded
                    // otherwise.
                    bool bStatus = ValidateBlockStructure();
                    if (bStatus)
                    {
                        //loads the block into the array
                        LoadLocalByteArrayIntoMainArray();
                    }
                    else
                    {
                        LoadMainByteArrayIntoLocalArray();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the specified CEA Field/Sub Field from the block
        /// </summary>
        /// <param name="sSubBlockToBeRemoved">Field that will be Removed</param>
        /// <param name="IndexOfSubBlock">Index of the field that will be Removed</param>
        public void RemoveSubFieldsFromBlock(string sSubBlockToBeRemoved, int IndexOfSubBlock = -1)
        {
            CEABlockSubFields SubField = ConvertStringToEnum_CEABlockSubFields(sSubBlockToBeRemoved);
            Byte TypeValue = (Byte)SubField;

            int IndexStart = 0, IndexRemoveCount = 0;

            try
            {
                if (m_SubBlockIndices.ContainsKey(SubField))
                {
                    if (SubField == CEABlockSubFields.Detailed_Timing_Descriptor)
                    {
                        IndexStart = IndexOfSubBlock;
                        IndexRemoveCount = 18;
                    }
                    else
                    {
                        IndexStart = IndexOfSubBlock;
                        // A data block header holds its payload length in the low five bits, and
                        // the header byte itself adds one; for example, header 0x68 gives 8 + 1 =
                        // 9 bytes to remove.
                        IndexRemoveCount = (m_BlockByteValues[IndexStart] & 0x1F) + 1;

                        //for vendor specific block
                        if (SubField == CEABlockSubFields.Vendor_Specific_Data_Block)
                        {
                            //for HDMI 2.0 VSDB
                            if (m_BlockByteValues[IndexStart + 1] == 3)
                            {
                                // When the removed VSDB has 0x03 right after its header, a
                                // directly following tag-3 block whose next byte is 0xD8 goes with
                                // it. This is the block AddCEABlockSubFields writes after such a
                                // VSDB for length 7, so it is never left behind on its own.
                                if ((m_BlockByteValues[IndexStart + IndexRemoveCount] & 0xE0) == 0x60 && (m_BlockByteValues[IndexStart + IndexRemoveCount + 1] == 0xD8))
                                {
                                    int iCounter = m_BlockByteValues[IndexStart + IndexRemoveCount] & 0x1F;
                                    IndexRemoveCount = IndexRemoveCount + iCounter + 1;
                                }
                            }
                        }
                    }
                    
                    //updates the main array
                    m_BlockByteValues = ModuleHelper.RemoveBytesFromMainBlock(IndexRemoveCount, IndexStart - 1, BlockStartIndex/128, m_BlockByteValues);

                    UpdateDependencyValues(SubField.ToString(), IndexRemoveCount, true);
                    bool bStatus = ValidateBlockStructure();
                    if (bStatus)
                    {
                        //loads the block into the array
                        LoadLocalByteArrayIntoMainArray();
                    }
                    else
                    {
                        LoadMainByteArrayIntoLocalArray();
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Generates the CEA Block on the specified sStartIndex and returns the current End Index and the MainBlock(interm of CEA ElementLists)
        /// </summary>
        /// <param name="StartIndex">Start of the current block for generation</param>
        /// <param name="MainBlock">echo of the elements contained in the block</param>
        public void CreateBlock(int StartIndex, ref List<IEdidElement> MainBlock)
        {
            m_BlockStartIndex = StartIndex;

            //check if the received block is null or if it is against the EDID main block bytes
            if (BlockByteValues == null)
                BlockByteValues = Edid.MainBlockBytes;

            try
            {
                MainBlock = new List<IEdidElement>();
                int EndOfCEAExtensionBlockIndex;
                int Revision = BlockByteValues[StartIndex + 1];
                if (Revision == 3)
                {
                    EndOfCEAExtensionBlockIndex = StartIndex + 127;

                    CEAExtensionHeader CEA_Version_3_Ext = new CEAExtensionHeader(StartIndex);

                    //Merge dependency
                    m_FiledsWithDependents = CEA_Version_3_Ext.FieldDependencyCollection;

                    MainBlock.Add(CEA_Version_3_Ext);

                    StartIndex = StartIndex + 4;

                    // Byte 2 of the extension holds the offset at which DTDs begin; a value of 4
                    // means they start right after the 4-byte header, so there are no data blocks.
                    if (BlockByteValues[StartIndex - 2] != 4)
                    {
                        m_CEADataBlock = new CEADataBlockCollection(StartIndex);

                        //Merge dependency
                        m_FiledsWithDependents.MergeDependency(m_CEADataBlock.FieldDependencyCollection);
                        
                        m_SubBlockIndices = m_CEADataBlock.SubBlockIndices;
                        
                        MainBlock.Add(m_CEADataBlock);
                        // StartIndex was moved 4 past the block start, so adding the offset and
                        // subtracting 4 lands on the first DTD. For example, a block at 128 with
                        // offset 0x20 has data blocks from 132 and DTDs from 160.
                        StartIndex = StartIndex + BlockByteValues[StartIndex - 2] - 4;
                    }

                    //the number 3 is added because increments of 18 should start from 3
                    int iDTDCounter = 3;
                    // A DTD starting with two zero bytes ends the list. A DTD is also read only if
                    // all 18 of its bytes lie before the checksum byte at start + 127.
                    while ((BlockByteValues[StartIndex] != 0 || BlockByteValues[StartIndex + 1] != 0) && StartIndex < EndOfCEAExtensionBlockIndex - 17)
                    {
                        MainBlock.Add(new DetailedTimingDescriptor(StartIndex, iDTDCounter));
                        if (m_SubBlockIndices.ContainsKey(CEABlockSubFields.Detailed_Timing_Descriptor))
                            m_SubBlockIndices[CEABlockSubFields.Detailed_Timing_Descriptor].Add(StartIndex);
                        else
                        {
                            List<int> TempIndx = new List<int>();
                            TempIndx.Add(StartIndex);
                            m_SubBlockIndices.Add(CEABlockSubFields.Detailed_Timing_Descriptor, TempIndx);
                        }
                        iDTDCounter++;
                        StartIndex = StartIndex + 18;
                    }
                }
                else
                {
                    EndOfCEAExtensionBlockIndex = StartIndex + 127;
                    CEAExtensionHeader CEA_Version_1_Ext = new CEAExtensionHeader(StartIndex);
                    MainBlock.Add(CEA_Version_1_Ext);

                    Byte OffSetOfDTD = Edid.MainBlockBytes[StartIndex + 2];
                    // In other revisions the bytes between the header and the DTD offset are kept
                    // as one reserved block of offset - 4 bytes.
                    if (OffSetOfDTD > 2)
                    {
                        CEAReservedBlock CEA_ReservedBlock = new CEAReservedBlock(StartIndex + 4, OffSetOfDTD - 4);
                        MainBlock.Add(CEA_ReservedBlock);
                    }
                    StartIndex = StartIndex + OffSetOfDTD;

                    //the number 0 is added because increments of 18 should start from 0
                    int iDTDCounter = 0;
                    while ((BlockByteValues[StartIndex] != 0 || BlockByteValues[StartIndex + 1] != 0) && (StartIndex + 18 < EndOfCEAExtensionBlockIndex))
                    {
                        MainBlock.Add(new DetailedTimingDescriptor(StartIndex, iDTDCounter));
                        if (m_SubBlockIndices.ContainsKey(CEABlockSubFields.Detailed_Timing_Descriptor))
                            m_SubBlockIndices[CEABlockSubFields.Detailed_Timing_Descriptor].Add(StartIndex);
                        else
                        {
                            List<int> TempIndx = new List<int>();
                            TempIndx.Add(StartIndex);
                            m_SubBlockIndices.Add(CEABlockSubFields.Detailed_Timing_Descriptor, TempIndx);
                        }
                        iDTDCounter++;
                        StartIndex = StartIndex + 18;
                    }

                    // Up to two further 18-byte descriptors with a nonzero byte 3 follow the DTDs,
                    // read in this fixed order: the manufacturer-defined descriptor first, then
                    // the serial number.
                    if ((StartIndex + 18 < EndOfCEAExtensionBlockIndex) && (BlockByteValues[StartIndex + 3] != 0))
                    {
                        MainBlock.Add(new DescriptorDefinedbyManufacturer(StartIndex));
                        StartIndex += 18;
                    }

                    if ((StartIndex + 18 < EndOfCEAExtensionBlockIndex) && (BlockByteValues[StartIndex + 3] != 0))
                    {
                        MainBlock.Add(new MonitorSerialNumber(StartIndex));
                        StartIndex += 18;
                    }
                }

                // Everything left before the checksum byte becomes padding. Its start index is
                // what the add operations later treat as the first free byte.
                if (EndOfCEAExtensionBlockIndex - StartIndex > 0)
                {
                    List<int> TempIndx = new List<int>();
                    TempIndx.Add(StartIndex);
                    m_SubBlockIndices.Add(CEABlockSubFields.Padding, TempIndx);
                    MainBlock.Add(new Padding(StartIndex, EndOfCEAExtensionBlockIndex - StartIndex));
                }

                // This always lands on start + 127, the checksum byte of the block.
                StartIndex = StartIndex + (EndOfCEAExtensionBlockIndex - StartIndex);

                m_SubBlockIndices.Add(CEABlockSubFields.Checksum, new List<int>(StartIndex));
                MainBlock.Add(new Checksum(StartIndex));

                // A copy is stored so that later changes to MainBlock do not alter the registered
                // structure.
                Edid.EDID_ElementStructure.Add(new List<IEdidElement>(MainBlock));
            }
            catch (Exception e)
            {
                ModuleHelper.DebugLoggerWrite("Exception in GenerateCEA_Ext_Block \n" + e.ToString());
            }
        }

        /// <summary>
        /// Loads the local bytes (bytes that is under the current processing) of block having the specified sBlockStartIndex into the main Edid block array
        /// at the respective index
        /// </summary>
        public void LoadLocalByteArrayIntoMainArray()
        {
            try
            {
                List<byte> mainBlockBytes = Edid.MainBlockBytes.ToList<byte>();
                // Only the 128 bytes of this block are swapped, so the other blocks in the main
                // array stay as they are and its length does not change. The local array must hold
                // at least m_BlockStartIndex + 128 bytes.
                mainBlockBytes.RemoveRange(m_BlockStartIndex, 128);    // removes the CEA ext block
                mainBlockBytes.InsertRange(m_BlockStartIndex, m_BlockByteValues.ToList<byte>().GetRange(m_BlockStartIndex, 128));  //inserts the updated CEA ext block
                Edid.MainBlockBytes = mainBlockBytes.ToArray();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the main bytes (bytes that is under the current processing) of block having the specified Edid block array into the local Edid block array
        /// at the respective index
        /// </summary>
        public void LoadMainByteArrayIntoLocalArray()
        {
            try
            {
                // Reverting drops the local edits by pointing the local array back at the main
                // array.
                BlockByteValues = Edid.MainBlockBytes;
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Adds or subtracts a byte count from every field registered as depending on Name, such as
        /// length and offset bytes. The change is shifted to the dependent's bit position and cast
        /// to Byte, so only the low 8 bits of the sum remain. For example, a shift of 5 with a
        /// change of 1 adds 0x20.
        /// </summary>
        public void UpdateDependencyValues(string Name, int ValueToBeUpdated, bool SubtractFromCurrentValue)
        {
            try
            {
                List<DependentFieldInformation> DependentFields = m_FiledsWithDependents.GetFieldDependents(Name);

                if (DependentFields != null)
                {
                    for (int i = 0; i < DependentFields.Count; i++)
                    {
                        Byte BufferValue = m_BlockByteValues[DependentFields[i].FieldIndex];
                        if (SubtractFromCurrentValue)
                        {
                            // Only dependents stored before the edited field's index are adjusted;
                            // m_CurrentFieldIndex of 0 means no edit position is set, so every
                            // dependent is adjusted, as in add, remove and the 3D multi combo
                            // path.
                            if ((m_CurrentFieldIndex > DependentFields[i].FieldIndex) || m_CurrentFieldIndex == 0)
                                m_BlockByteValues[DependentFields[i].FieldIndex] = (Byte)(BufferValue - (ValueToBeUpdated << DependentFields[i].FieldNumberOfShifts));
                        }
                        else
                        {
                            if ((m_CurrentFieldIndex > DependentFields[i].FieldIndex) || m_CurrentFieldIndex == 0)
                                m_BlockByteValues[DependentFields[i].FieldIndex] = (Byte)(BufferValue + (ValueToBeUpdated << DependentFields[i].FieldNumberOfShifts));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Updates the local byte array with the new Value to be overridden
        /// </summary>
        /// <param name="Index">The Index where the new Value is to be Overriden</param>
        /// <param name="Value">The new Value to be overridden</param>
        /// <param name="FieldName">Name of the Field that is to be updated</param>
        public void UpdateNewValueIntoLocalArray(int Index, Byte Value, string FieldName, int mask, int numberOfShifts)
        {
            try
            {
                m_CurrentFieldIndex = Index;
                ValuesOfNewByteFiledsAdded.Clear();
                int Length = 0;
                bool subtract = false;
                int IndexOffset = 0;

                CEABlockFieldsWithDependents Field = ConvertStringToEnum_CEABlockFieldsWithDependents(FieldName);

                //special case as the chaeck box check and uncheck actions corresponds with a dependent that is not adjacently available
                if ((Field == CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Multi_Present) || (Field == CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Structure_Present)
                    || (Field == CEABlockFieldsWithDependents.CEABlock_HDMI_Video_Present) || (Field == CEABlockFieldsWithDependents.CEABlock_ILatencyPresent)
                    || (Field == CEABlockFieldsWithDependents.CEABlock_LatencyPresent))
                {
                    if ((Field == CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Multi_Present) || (Field == CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Structure_Present))
                    {
                        // for Combo box based case
                        /***
                        * Currently For HDMI 3D bit checks:
                        * if the value that needs to be updated to is greater then the present value
                        * then consider available space else not possible as it requires re positioning of the fields which is not possible as 
                        * there are other dependent fields scattered in the Edid Block
                        **/
                        int Temp;
                        Length = GetChangeInLengthValueForComboBoxField(Index, Value, Field, out Temp);
                        IndexOffset = Temp;

                        if (Length < 0)
                        {
                            subtract = true;
                            Length = -Length;
                            m_BlockByteValues = ModuleHelper.RemoveBytesFromMainBlock(Length, Index + Temp, (m_BlockStartIndex / 128), m_BlockByteValues);
                        }
                        else
                        {
                            m_BlockByteValues = ModuleHelper.AddBytesIntoArray(Length, Index + Temp, (m_BlockStartIndex / 128), m_BlockByteValues);
                        }
                    }
                    else
                    {
                        //for Check box odd
                        int Temp;
                        Length = GetChangeInLengthValueForCheckBoxField(Index, Value, Field, out Temp);
                        IndexOffset = Temp;

                        if (Length < 0)
                        {
                            subtract = true;
                            Length = -Length;
                            m_BlockByteValues = ModuleHelper.RemoveBytesFromMainBlock(Length, Index + Temp, (m_BlockStartIndex / 128), m_BlockByteValues);
                        }
                        else
                        {
                            m_BlockByteValues = ModuleHelper.AddBytesIntoArray(Length, Index + Temp, (m_BlockStartIndex / 128), m_BlockByteValues);
                            // The bytes collected by GetChangeInLengthValueForCheckBoxField, such
                            // as the new HDMI 3D/VIC length byte, are indexed in the layout after
                            // insertion, so they can only be written once AddBytesIntoArray has
                            // made room.
                            foreach (int indx in ValuesOfNewByteFiledsAdded.Keys)
                            {
                                m_BlockByteValues[indx] = ValuesOfNewByteFiledsAdded[indx];
                            }
                        }
                    }
                }
                else if (Field != CEABlockFieldsWithDependents.UNKNOWN)
                {
                    // for everything else do the shifting and masking comparision
                    List<int> Lengths = new List<int>();
                    List<int> IndexOffsets;
                    int totalLength = 0;
                    // A larger byte value takes the grow path and anything else the shrink path;
                    // an equal value yields zero-length changes.
                    if (Value > m_BlockByteValues[Index])
                    {
                        Lengths = GetChangeInLengthValueForTextBoxField(Index, Value, mask, numberOfShifts, Field, out IndexOffsets);
                        for (int i = 0; i < IndexOffsets.Count; i++)
                        {
                            m_BlockByteValues = ModuleHelper.AddBytesIntoArray(Lengths[i], Index + IndexOffsets[i], (m_BlockStartIndex / 128), m_BlockByteValues);
                            totalLength += Lengths[i];
                        }
                    }
                    else
                    {
                        subtract = true;
                        Lengths = GetChangeInLengthValueForTextBoxField(Index, Value, mask, numberOfShifts, Field, out IndexOffsets);
                        for (int i = 0; i < IndexOffsets.Count; i++)
                        {
                            m_BlockByteValues = ModuleHelper.RemoveBytesFromMainBlock(Lengths[i], Index + IndexOffsets[i], (m_BlockStartIndex / 128), m_BlockByteValues);
                            totalLength += Lengths[i];
                        }
                    }
                    Length = totalLength;
                }


                // The field byte is written only after the resize, because the GetChangeInLength
                // helpers read the old value from this same index; writing it first would make the
                // computed difference zero.
                m_BlockByteValues[Index] = Value;

                // Field.ToString() is the dependency lookup key, so enum names must match the
                // names registered in FieldDependencyInformation; Length is the total of all bytes
                // added or removed above.
                UpdateDependencyValues(Field.ToString(), Length, subtract);

                bool bStatus = ValidateBlockStructure();
                if (bStatus)
                {
                    //loads the block into the array
                    LoadLocalByteArrayIntoMainArray();
                }
                else
                {
                    LoadMainByteArrayIntoLocalArray();
                }
            }
            catch (Exception)
            {
                // Unlike the other members, failures here are passed on to the caller.
                throw;
            }
        }


        /// <summary>
        /// Modifies data received before was being retaining in memory or previously configured data present in memory .
        /// Based on bit positions received and shifting to be performed for the received bit position.
        /// </summary>
        /// <param name="Address">int value referred special array variable for specific filed/byte .  </param>
        /// <param name="newData">byte value referred bit received from user interface</param>
        /// <param name="mask">int value referred bit position of specific filed allowed to editable</param>
        /// <param name="numberOfShifts">int value referred number of position to shifts based on filed/byte editing position.</param>
        /// <param name="fieldName">string value referred special array variable name for specific filed/byte</param>
        public bool ModifyDataBeforeMemoryUpdate(int Address, byte newData, int mask, int numberOfShifts, string fieldName, bool checkFiledMaxValue)
        {
            Byte NewValue;
            if (mask == 0xFF)
            {
                if (!(m_BlockByteValues.Length < Address))
                {
                    //get the previous data && set TwosCompliments && combine
                    NewValue = (Byte)((m_BlockByteValues[Address] & ~(mask)) | (newData & 0xFF));
                    UpdateNewValueIntoLocalArray(Address, NewValue, fieldName, mask, numberOfShifts);
                }
            }
            else
            {
                int EditedValue = newData;
                // The input is moved to the field's bit position. For example, input 3 with 5
                // shifts becomes 0x60.
                newData = (byte)(newData << numberOfShifts);

                // This counts the bits from the lowest to the highest set bit of mask, because
                // trimming zeros removes both ends of the binary text. For example, 0xE0 gives
                // "111", so 3 bits and a maximum of 7; 0x1F gives a maximum of 31.
                double bitCount = Convert.ToString(mask, 2).Trim('0').Length;
                int editableValueMax = (int)(Math.Pow(2, bitCount) - 1);

                if (checkFiledMaxValue)
                {
                    // The second test catches input whose shifted value fell off the top of the
                    // byte. For example, input 8 with 5 shifts becomes 0x100, and the byte cast
                    // leaves 0. Returning false leaves the array untouched.
                    if ((editableValueMax < EditedValue) || EditedValue > newData)
                    {
                        MessageBox.Show("Invalid Input Maximun Value = 0x" + editableValueMax.ToString("X").PadLeft(2, '0'));
                        return false;
                    }
                }

                if (!(m_BlockByteValues.Length < Address))
                {
                    //get the previous data && set TwosCompliments && combine
                    NewValue = (Byte)((m_BlockByteValues[Address] & ~(mask)) | (newData & mask));
                    UpdateNewValueIntoLocalArray(Address, NewValue, fieldName, mask, numberOfShifts);
                }
            }
            return true;
        }

       
        /// <summary>
        /// Checks if the SubField of CEA Block is removable or not baseed on the input SubField name
        /// </summary>
        /// <param name="fieldName">SubField of the CEA Field</param>
        /// <returns>Returns true if the SubField if removable else false</returns>
        public bool CheckIfFieldIsRemovable(string fieldName)
        {
            switch (fieldName)
            {
                // These labels must match those in ConvertStringToEnum_CEABlockSubFields, or a
                // removable field cannot be resolved for removal.
                case "Tag (HDMI Audio Block)":
                case "Tag (Audio Block)":
                case "Tag (Video Block)":
                case "Tag (Vendor Specification Block)":
                case "Tag (Video Capability Block)":
                case "Tag (Colorimetry Data Block)":
                case "Tag (Speaker Allocation Block)":
                    return true;
            }
            if (fieldName.Contains(" Detailed Timing Descriptor"))
                return true;

            return false;
        }


        /// <summary>
        /// Based on the present fields in the CEAExt Block gets a list of all the fields that can be added
        /// </summary>
        /// <returns>A List of CEA Sub Fields that can be added</returns>
        public List<string> GetListOfFieldsThatCanBeAdded()
        {
            List<string> ListOfElementsThatCanBeAdded = new List<string>();
            try
            {
                var Values = Enum.GetValues(typeof(CEABlockSubFields));

                for (int i = 0; i < Values.Length; i++)
                {
                    string sBuffer = (Values.GetValue(i)).ToString();
                    // Padding, Checksum and UNKNOWN are produced by CreateBlock itself, so they
                    // are never offered to the user.
                    if (!((sBuffer == "Padding") || (sBuffer == "Checksum") || (sBuffer == "UNKNOWN")))
                    {
                        // Underscores become spaces for display, so the names shown differ from
                        // the enum names.
                        ListOfElementsThatCanBeAdded.Add(sBuffer.Replace('_', ' '));
                    }
                }
            }
            catch (Exception)
            {
            }
            return ListOfElementsThatCanBeAdded;
        }


        /// <summary>
        /// Gets the Edid Block Generation Input Data from the user on clicking the respective button
        /// </summary> 
        public void CollectedBlockCreationDetails()
        {
            try
            {
                // The form is kept in a static field so that the click handler can read its text
                // boxes while the dialog is modal.
                CEADetailsCollectionForm = new CEABlockDetailsCollector();
                CEADetailsCollectionForm.btnCreateBlock.Click += new EventHandler(CreateNewCEABlockFromUserData);
                CEADetailsCollectionForm.ShowDialog();
            }
            catch (Exception e)
            {
                ModuleHelper.DebugLoggerWrite("Exception In CollectedBlockCreationDetails(): " + e.ToString());
            }
        }


        #endregion

        /// <summary>
        /// Checks if atleast the specified number of padding is present in the current block or not
        /// </summary>
        /// <param name="requiredNumberOfPadding">The number of padding that are required to be present in the block for a valid operation</param>
        /// <returns>Returns true if the requested number of padding are present in the block else false</returns>
        public bool CheckIfRequiredNumberofPaddingPresentInBlock(int requiredNumberOfPadding)
        {
            //virtual padding back end index
            int PaddingStartIndex;

            try
            {
                PaddingStartIndex = 0;
                if (m_SubBlockIndices.ContainsKey(CEABlockSubFields.Padding))
                {
                    //gets the first index of list
                    PaddingStartIndex = m_SubBlockIndices[CEABlockSubFields.Padding].First();

                    //computes the total number of data bytes in between the padding and the actual end of CEA Block
                    //check if the total number of data bytes is less than the required padding value
                    if (((m_BlockStartIndex + 127) - PaddingStartIndex) >= requiredNumberOfPadding)
                        return true;
                }
                return false;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Adds the specified CEA Subfield into the CEA Block
        /// </summary>
        /// <param name="SubBlockToBeAdded">CEA Subfield that needs to be added</param>
        public void AddCEABlockSubFields(CEABlockSubFields SubBlockToBeAdded)
        {
            try
            {
                int StartIndexOfValueHolder = 0;
                // New data blocks go at the end of the data block collection, just before the
                // first DTD, or before the padding when there are no DTDs. The header is written
                // one past the index given to AddBytesIntoArray.
                if (m_SubBlockIndices.ContainsKey(CEABlockSubFields.Detailed_Timing_Descriptor))
                    StartIndexOfValueHolder = (m_SubBlockIndices[CEABlockSubFields.Detailed_Timing_Descriptor].First() - 1);
                else
                    StartIndexOfValueHolder = (m_SubBlockIndices[CEABlockSubFields.Padding].First() - 1);

                GetNewFieldLength GetNewSubfieldLengthForm = new GetNewFieldLength();

                //the values to be set to the block
                /**************************************************/
                byte SpecialValue = 0;
                List<byte> SpecialIbyteValues = new List<byte>();
                byte TagLengthValue = 0;
                byte NewlyAddtedValue = 0;
                byte AdditionalPresentValue = 0;
                /**************************************************/

                switch (SubBlockToBeAdded)
                {
                    case CEABlockSubFields.Audio_Data_Block:
                        // The tag code sits in the top three bits of the header: 0x20 is tag 1,
                        // 0x40 tag 2, 0x60 tag 3, 0x80 tag 4, and 0xE0 tag 7. Tag 7 blocks also
                        // write AdditionalPresentValue into the byte after the header.
                        NewlyAddtedValue = (byte)0x20;
                        GetNewSubfieldLengthForm.PicBoxImage = Properties.Resources.AudioDataBlock;
                        TagLengthValue = 0x03;

                        break;
                    case CEABlockSubFields.Colorimetry_Data_Block:
                        NewlyAddtedValue = (byte)0xE0;
                        AdditionalPresentValue = (byte)0x05;
                        TagLengthValue = 0x03;
                        GetNewSubfieldLengthForm.PicBoxImage = Properties.Resources.ColorimetryDataBlock;
                        break;
                    case CEABlockSubFields.HDMI_Audio_Data_Block:
                        NewlyAddtedValue = (byte)0xE0;
                        // 12 + 6 = 18, which is 0x12.
                        AdditionalPresentValue = (byte)12 + 6;
                        TagLengthValue = 0x03;
                        GetNewSubfieldLengthForm.PicBoxImage = Properties.Resources.HDMIAudioBlock;
                        break;
                    case CEABlockSubFields.Speaker_Allocation_Data_Block:
                        NewlyAddtedValue = (byte)0x80;
                        GetNewSubfieldLengthForm.PicBoxImage = Properties.Resources.SpeakerAllocationDataBlock;
                        TagLengthValue = 0x03;
                        break;
                    case CEABlockSubFields.Vendor_Specific_Data_Block:
                        NewlyAddtedValue = (byte)0x60;

                        // m_publicCall is false for a user request, so the version dialog is
                        // shown. It is true for the internal recursive call, which takes the
                        // default length of 8 and records the size it adds.
                        if (!this.m_publicCall)
                        {
                            TagLengthValue = CollectedVSDBDetails();
                        }
                        else
                        {
                            TagLengthValue = 0x08;
                        }

                        SpecialValue = (byte)0x01;
                        // Length 7 is the HDMI 2.0 VSDB. It is placed straight after an existing
                        // VSDB whose first byte after the header is 0x03. For example, such a VSDB
                        // at 140 with header 0x68 gives 148, so the new header lands at 149.
                        if (TagLengthValue == 7)
                        {
                            int hdmi14vsdbFirstIndex = CheckIfHDMI14VSDBPresnt();
                            if (hdmi14vsdbFirstIndex >= 0)
                            {
                                StartIndexOfValueHolder = hdmi14vsdbFirstIndex;
                                StartIndexOfValueHolder += m_BlockByteValues[hdmi14vsdbFirstIndex] & 0x1F;
                            }
                            else
                            {
                                // With no such VSDB present, an 8-byte one is added first, and the
                                // insertion point is moved past its m_HDMI14VSBDLength bytes.
                                m_publicCall = true;
                                MessageBox.Show("HDMI 2.0 Vendor Specific Block can exsist only if VSDB of HDMI 1.4 is present", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                AddCEABlockSubFields(CEABlockSubFields.Vendor_Specific_Data_Block);
                                StartIndexOfValueHolder += m_HDMI14VSBDLength;
                                m_publicCall = false;
                            }

                            // These bytes are written right after the new header (SpecialValue 1
                            // gives StartIndexOfValueHolder + 2 + i). RemoveSubFieldsFromBlock
                            // relies on the first of them to find this block.
                            SpecialIbyteValues.Add(0xD8);
                            SpecialIbyteValues.Add(0x5D);
                            SpecialIbyteValues.Add(0xC4);

                            GetNewSubfieldLengthForm.PicBoxImage = Properties.Resources.HDMI20VSDB;
                        }
                        else if (TagLengthValue == 8)
                        {
                            SpecialIbyteValues.Add(0x03);
                            SpecialIbyteValues.Add(0x0C);
                            SpecialIbyteValues.Add(0x00);

                            GetNewSubfieldLengthForm.PicBoxImage = Properties.Resources.VendorSpecificData;
                        }
                        break;
                    case CEABlockSubFields.Video_Data_Block:
                        NewlyAddtedValue = (byte)0x40;
                        GetNewSubfieldLengthForm.PicBoxImage = Properties.Resources.VideoDataBlock;
                        TagLengthValue = 0x01;
                        break;
                    case CEABlockSubFields.Video_Capability_Data_Block:
                        NewlyAddtedValue = (byte)0xE0;
                        TagLengthValue = 0x02;
                        GetNewSubfieldLengthForm.PicBoxImage = Properties.Resources.VideoCapabilityDataBlock;
                        AdditionalPresentValue = (byte)0x00;
                        break;
                    case CEABlockSubFields.CEABlock_YCbCr_420_Capability_Bit_Map:
                        NewlyAddtedValue = (byte)0xE0;
                        TagLengthValue = 0x03;
                        AdditionalPresentValue = (byte)0x0F;
                        break;
                    case CEABlockSubFields.CEABlock_YCbCr_420_Video_Data_Block:
                        NewlyAddtedValue = (byte)0xE0;
                        TagLengthValue = 0x03;
                        AdditionalPresentValue = (byte)0x0E;
                        break;
                    case CEABlockSubFields.Detailed_Timing_Descriptor:
                        break;
                }

                GetNewSubfieldLengthForm.LabelText = SubBlockToBeAdded.ToString().Replace('_', ' ') + " length(0x) ";
                GetNewSubfieldLengthForm.LengthDefautlValue = TagLengthValue.ToString();
                GetNewSubfieldLengthForm.ShowDialog();

                int UpadteLength = 0;
                try
                {
                    // The length is typed in hex. A parse failure cancels the add, and 0 falls
                    // back to the default length TagLengthValue.
                    UpadteLength = Convert.ToInt32(GetNewSubfieldLengthForm.NewFieldLength, 16);//if the input 0
                }
                catch (Exception)
                {
                    UpadteLength = -1;//if the input blank or its invalid input
                }
                if (UpadteLength == 0)
                {
                    UpadteLength = TagLengthValue;
                }
                else if (UpadteLength == -1)
                    return;

                if (SubBlockToBeAdded == CEABlockSubFields.Vendor_Specific_Data_Block)
                {
                    // A VSDB must be 5 to 8 bytes long, and a Video Capability block at most 3.
                    if (UpadteLength > 0x08 || UpadteLength < 0x05)
                    {
                        MessageBox.Show("Invalid Length of " + SubBlockToBeAdded.ToString().Replace('_', ' ') + " Minimum length is 5 and Maximum Length is 8");
                        return;
                    }
                }

                if (SubBlockToBeAdded == CEABlockSubFields.Video_Capability_Data_Block)
                {
                    if (UpadteLength > 3)
                    {
                        MessageBox.Show("Invalid Length of " + SubBlockToBeAdded.ToString().Replace('_', ' ') + " Maximum Length is 3");
                        return;
                    }
                }

                if ((SubBlockToBeAdded == CEABlockSubFields.Audio_Data_Block) || (SubBlockToBeAdded == CEABlockSubFields.Speaker_Allocation_Data_Block) || (SubBlockToBeAdded == CEABlockSubFields.Colorimetry_Data_Block))
                {
                    // Audio, Speaker Allocation and Colorimetry blocks must have lengths in
                    // multiples of 3; 0 passes this check.
                    if ((UpadteLength % 3) != 0)
                    {
                        MessageBox.Show("Invalid Length " + SubBlockToBeAdded.ToString().Replace('_', ' ') + " length Should be in multiples of 3");
                        return;
                    }
                }

                // The new block needs its payload plus one header byte of padding.
                if (CheckIfRequiredNumberofPaddingPresentInBlock(UpadteLength + 1))
                {
                    //this is to check if the function call is by user or internal
                    if (this.m_publicCall)
                    {
                        this.m_HDMI14VSBDLength = UpadteLength + 1;
                    }

                    //EDIT EDID HERE
                    this.m_BlockByteValues = ModuleHelper.AddBytesIntoArray(UpadteLength + 1, StartIndexOfValueHolder, (m_BlockStartIndex / 128), m_BlockByteValues);

                    // The length shares the header byte with the tag and takes the low five bits,
                    // so it must stay at or below 31 to leave the tag intact.
                    NewlyAddtedValue = (byte)(NewlyAddtedValue | (byte)UpadteLength);
                    if (NewlyAddtedValue != 0)
                        this.m_BlockByteValues[StartIndexOfValueHolder + 1] = NewlyAddtedValue;
                    else
                        return;

                    if (AdditionalPresentValue != 0)
                        this.m_BlockByteValues[StartIndexOfValueHolder + 2] = AdditionalPresentValue;

                    if (SpecialValue != 0)
                    {
                        for(int i = 0; i < SpecialIbyteValues.Count; i++)
                        {
                            m_BlockByteValues[(StartIndexOfValueHolder + 1 + SpecialValue + i)] = SpecialIbyteValues[i];
                        }
                    }

                    // Dependents such as the DTD offset grow by the whole block, header included.
                    UpdateDependencyValues(SubBlockToBeAdded.ToString(), UpadteLength + 1, false);
                }
                else
                {
                    MessageBox.Show("Not Enough Space in Block");
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks if there is an vsdb of  HDMI1.4 if it is there then returns the first index
        /// </summary>
        /// <returns>returns the index of the first HDMI 1.4 VSDB if it is presnt else returns an invalid value of -1</returns>
        private int CheckIfHDMI14VSDBPresnt()
        {
            try
            {
                if (this.m_CEADataBlock.SubBlockIndices.ContainsKey(CEABlockSubFields.Vendor_Specific_Data_Block))
                {
                    // The last VSDB listed is the one checked; it counts as HDMI 1.4 only when the
                    // byte after its header is 0x03. Any failure, including a missing data block
                    // collection, gives -1.
                    int hdmi14vsdbFirstIndex = m_CEADataBlock.SubBlockIndices[CEABlockSubFields.Vendor_Specific_Data_Block].Last();
                    if (this.m_BlockByteValues[hdmi14vsdbFirstIndex + 1] == 0x03)
                    {
                        return hdmi14vsdbFirstIndex;
                    }
                }
            }
            catch (Exception)
            {
            }
            return -1;
        }

        /// <summary>
        /// Method to collect the default vsdb length of HDMI1.4 or HDMI2.0 based on the used input
        /// This frame is called when HDMI2.0 VSDB is being created hence input requird for resolving the vsdb creation
        /// </summary>
        /// <returns>Returns the vsdb length of HDMI1.4 or HDMI2.0 based on the used input</returns>
        private Byte CollectedVSDBDetails()
        {
            byte ReturnValue = 0;
            try
            {
                HDMIVersionForVSDBDialogBox ObjForm = new HDMIVersionForVSDBDialogBox();
                ObjForm.ShowDialog();
                // HDMI 2.0 maps to a VSDB length of 7 and everything else to 8; if the dialog
                // fails, 8 is used as well.
                if (ObjForm.HDMIVersion == 2.0)
                    ReturnValue = 0x07;
                else
                    ReturnValue = 0x08;
            }
            catch (Exception)
            {
                ReturnValue = 0x08;
            }
            return ReturnValue;
        }

        /// <summary>
        /// Adds Detailed timing discriptor into the CEA Block
        /// </summary>
        public void AddDetailedTimeingDescriptor()
        {
            try
            {
                // A DTD always takes 18 bytes of padding.
                if (CheckIfRequiredNumberofPaddingPresentInBlock(18))
                {
                    int StartIndex = 0;
                    if (m_SubBlockIndices.ContainsKey(CEABlockSubFields.Detailed_Timing_Descriptor))
                    {
                        StartIndex = m_SubBlockIndices[CEABlockSubFields.Detailed_Timing_Descriptor].Last() + 18;

                        m_BlockByteValues = ModuleHelper.AddBytesIntoArray(18, StartIndex, (m_BlockStartIndex / 128), m_BlockByteValues);
                        // A new DTD gets nonzero first bytes because CreateBlock stops reading
                        // DTDs at the first one beginning with two zero bytes.
                        m_BlockByteValues[StartIndex] = (byte)0x8C;
                        m_BlockByteValues[StartIndex + 1] = (byte)0x0A;
                    }
                    else
                    {
                        StartIndex = (int)m_SubBlockIndices[CEABlockSubFields.Padding].First();
                        m_BlockByteValues = ModuleHelper.AddBytesIntoArray(18, StartIndex, (m_BlockStartIndex / 128), m_BlockByteValues);
                        m_BlockByteValues[StartIndex] = (byte)0x8C;
                        m_BlockByteValues[StartIndex + 1] = (byte)0x0A;
                    }
                }
                else
                {
                    MessageBox.Show("Not Enough Space in Block to add Detailed Timeing Descriptos");
                    // The failed add leaves the local array pointing back at the main array.
                    LoadMainByteArrayIntoLocalArray();
                }
            }
            catch (Exception e)
            {
                ModuleHelper.DebugLoggerWrite("AddDetailedTimeingDescriptor(): " + e.ToString());
            }
        }


        /// <summary>
        /// Converts the string into a CEA field with dependents notation
        /// </summary>
        /// <param name="FieldName">Field that needs to be returned as CEA Field with dependents</param>
        /// <returns>Returns the corresponding CEABlockFieldsWithDependents enum value</returns>
        private CEABlockFieldsWithDependents ConvertStringToEnum_CEABlockFieldsWithDependents(string FieldName)
        {
            switch (FieldName)
            {
                case "HDMI 3D Audio Descriptor Count":
                    return CEABlockFieldsWithDependents.HDMI_Audio_Block_Descriptor_Count;

                case "Length of Audio Block":
                    return CEABlockFieldsWithDependents.Audio_Data_Block;

                case ("HDMI_3D_LEN"):
                    return CEABlockFieldsWithDependents.CEABlock_HDMI_3D_length;

                case ("3D Multi present"):
                    return CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Multi_Present;

                case ("3D Present"):
                    return CEABlockFieldsWithDependents.CEABLOCK_HDMI_3D_Present;

                case ("HDMI_VIC_LEN"):
                    return CEABlockFieldsWithDependents.CEABlock_HDMI_VIC_length;

                case ("HDMI_Video_present"):
                    return CEABlockFieldsWithDependents.CEABlock_HDMI_Video_Present;

                case ("I_Latency_Fields_Present"):
                    return CEABlockFieldsWithDependents.CEABlock_ILatencyPresent;

                case ("Latency_Fields_Present"):
                    return CEABlockFieldsWithDependents.CEABlock_LatencyPresent;

                case ("Length of Colorimetry Data Block"):
                    return CEABlockFieldsWithDependents.Colorimetry_Data_Block;

                case ("Length of Speaker Allocation Block"):
                    return CEABlockFieldsWithDependents.Speaker_Allocation_Data_Block;

                case ("Length of Vendor Specification Byte"):
                    return CEABlockFieldsWithDependents.Vendor_Specific_Data_Block;

                case ("Length of Video Capability Data Block"):
                    return CEABlockFieldsWithDependents.Video_Capability_Data_Block;

                case ("Length of Video Data Block"):
                    return CEABlockFieldsWithDependents.Video_Data_Block;

                case ("Length of YCbCr 4:2:0 Capability Bit Map"):
                    return CEABlockFieldsWithDependents.CEABlock_YCbCr_420_Capability_Bit_Map;
                default:
                    // Any label containing "3D_Structure" maps to one field, whatever structure
                    // number it carries.
                    if (FieldName.Contains("3D_Structure")) //"HDMI_3D_Structure_x_Present"
                    {
                        return CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Structure_Present;
                    }
                    break;
            }
            // An UNKNOWN field skips all resizing in UpdateNewValueIntoLocalArray, but its byte is
            // still written.
            return CEABlockFieldsWithDependents.UNKNOWN;
        }

        /// <summary>
        /// Converts the input string into sub field of a CEA Field
        /// </summary>
        /// <param name="fieldName">sub field name of the CEA Field</param>
        /// <returns>Returns the respective CEABlockSubFields enun value</returns>
        private CEABlockSubFields ConvertStringToEnum_CEABlockSubFields(string fieldName)
        {
            try
            {
                switch (fieldName)
                {
                    case "Tag (HDMI Audio Block)":
                        return CEABlockSubFields.HDMI_Audio_Data_Block;
                    case "Tag (Audio Block)":
                        return CEABlockSubFields.Audio_Data_Block;
                    case "Tag (Colorimetry Data Block)":
                        return CEABlockSubFields.Colorimetry_Data_Block;
                    case "Tag (Speaker Allocation Block)":
                        return CEABlockSubFields.Speaker_Allocation_Data_Block;
                    case "Tag (Vendor Specification Block)":
                        return CEABlockSubFields.Vendor_Specific_Data_Block;
                    case "Tag (Video Capability Block)":
                        return CEABlockSubFields.Video_Capability_Data_Block;
                    case "Tag (Video Block)":
                        return CEABlockSubFields.Video_Data_Block;
                    default:
                        // Labels for DTDs carry a number in front, so they are matched by
                        // substring.
                        if (fieldName.Contains(" Detailed Timing Descriptor"))
                            return CEABlockSubFields.Detailed_Timing_Descriptor;
                        break;
                }

            }
            catch (Exception)
            {
            }
            return CEABlockSubFields.UNKNOWN;
        }


        /// <summary>
        /// Returns the change in number of bytes to be added or removed from the main block for the handling text box fields(single input values)
        /// Helps in identifying the right block of the edid block in which the changes required by considering the dependents also
        /// </summary>
        /// <param name="Index">Index of the field in the block that will be changed</param>
        /// <param name="Value">Value to be entered in the changed field</param>
        /// <param name="mask">Field bit mask</param>
        /// <param name="numberOfShifts">Field bit shifts</param>
        /// <param name="FieldName">Name of the Field</param>
        /// <param name="IndexOffset">Offset Range needed for representing which bytes needs to added or removed in the block</param>
        private List<int> GetChangeInLengthValueForTextBoxField(int Index, Byte Value, int mask, int numberOfShifts, CEABlockFieldsWithDependents FieldName, out List<int> IndexOffset)
        {
            List<int> Length = new List<int>(0);
            IndexOffset = new List<int>();

            try
            {
                // Each descriptor is 4 bytes. The first entry resizes at the field, and the second
                // moves 4 bytes at an offset past that change. For example, going from 1 to 3
                // gives a difference of 2, so 8 bytes are added at Index and 4 at Index + 8.
                if (FieldName == CEABlockFieldsWithDependents.HDMI_Audio_Block_Descriptor_Count)
                {
                    //setting the OldValue and the NewValue
                    byte OldValue = (byte)((m_BlockByteValues[Index] & mask) >> numberOfShifts);
                    byte NewValue = (byte)((Value & mask) >> numberOfShifts);

                    int diffVales = 0;
                    if (OldValue > NewValue)
                        diffVales = OldValue - NewValue;
                    else
                        diffVales = NewValue - OldValue;


                    //accomadating for the HDMI 3D VIC and HDMI 3D Struct
                    Length.Add(diffVales * 4);
                    Length.Add(4);

                    //indicates the number of byte offsets from the index where the EDID bytes needs to be modified;
                    if (OldValue > NewValue)
                    {
                        IndexOffset.Add(0);
                        IndexOffset.Add(diffVales * 4);
                    }
                    else
                    {
                        IndexOffset.Add(0);
                        IndexOffset.Add(diffVales * 4);
                    }
                }
                else if (FieldName == CEABlockFieldsWithDependents.CEABlock_HDMI_3D_length)
                {
                    //setting the OldValue and the NewValue
                    byte OldValue = (byte)((m_BlockByteValues[Index] & mask) >> numberOfShifts);
                    byte NewValue = (byte)((Value & mask) >> numberOfShifts);

                    //Calculating the Difference betweeen the old value and new value
                    if (OldValue > NewValue)
                        Length.Add((OldValue - NewValue));
                    else
                        Length.Add((NewValue - OldValue));

                    //indicates the number of byte offsets from the index where the EDID bytes needs to be modified;
                    IndexOffset.Add((byte)((m_BlockByteValues[Index] & 0xE0) >> 5));

                    //To add the 3D mask offset
                    if (m_CEADataBlock.m_CEA_3D_MultiPresent == 0x40)
                        IndexOffset[0] += 0x04;  //for 4 byte 3D mask: Entire List
                    else if (m_CEADataBlock.m_CEA_3D_MultiPresent == 0x20)
                        IndexOffset[0] += 0x02;  //for 2 byte 3D mask: 00..07
                }
                else if (FieldName == CEABlockFieldsWithDependents.Vendor_Specific_Data_Block ||
                    FieldName == CEABlockFieldsWithDependents.Video_Capability_Data_Block ||
                    FieldName == CEABlockFieldsWithDependents.Speaker_Allocation_Data_Block ||
                    FieldName == CEABlockFieldsWithDependents.Audio_Data_Block ||
                    FieldName == CEABlockFieldsWithDependents.Colorimetry_Data_Block ||
                    FieldName == CEABlockFieldsWithDependents.Video_Data_Block)
                {
                    //setting the OldValue and the NewValue
                    byte OldValue = (byte)((m_BlockByteValues[Index] & mask) >> numberOfShifts);
                    byte NewValue = (byte)((Value & mask) >> numberOfShifts);

                    // For data block headers, the low five bits are the current payload length.
                    // Growth is inserted at the end of the payload, and shrinking removes from the
                    // start. For example, header 0x43 growing to 5 adds 2 bytes at Index + 3.
                    int TagIndex = m_BlockByteValues[Index] & 0x1F;
                    if (OldValue > NewValue)
                    {
                        Length.Add(OldValue - NewValue);
                        IndexOffset.Add(0x00);
                    }
                    else
                    {
                        Length.Add(NewValue - OldValue);
                        IndexOffset.Add(TagIndex);
                    }
                }
                else
                {
                    //setting the OldValue and the NewValue
                    byte OldValue = (byte)((m_BlockByteValues[Index] & mask) >> numberOfShifts);
                    byte NewValue = (byte)((Value & mask) >> numberOfShifts);

                    int TagIndex = m_BlockByteValues[Index] & 0x1F;
                    if (OldValue > NewValue)
                    {
                        Length.Add(OldValue - NewValue);
                        IndexOffset.Add((TagIndex - 1));
                    }
                    else
                    {
                        Length.Add(NewValue - OldValue);
                        IndexOffset.Add(TagIndex);
                    }
                }
            }
            catch (Exception)
            {
            }
            return Length;
        }

        /// <summary>
        /// Returns the change in number of bytes to be added or removed from the main block for the handling check box fields (Multiple check boxes Present)
        /// Helps in identifying the right block of the edid block in which the changes required by considering the dependents also
        /// </summary>
        /// <param name="Index">Index of the field in the block that will be changed</param>
        /// <param name="Value">Value to be entered in the changed field</param>
        /// <param name="FieldName">Name of the Field</param>
        /// <param name="IndexOffset">Offset Range needed for representing which bytes needs to added or removed in the block</param>
        private int GetChangeInLengthValueForCheckBoxField(int Index, Byte Value, CEABlockFieldsWithDependents FieldName, out int IndexOffset)
        {
            int Length = 0;
            IndexOffset = 0;
            try
            {
                int MaxFreeSpaceAvalilable = (m_BlockStartIndex + 126) - m_SubBlockIndices[CEABlockSubFields.Padding].First();
                byte OldValue = 0, NewValue = 0;
                //for the latency block
                if (FieldName == CEABlockFieldsWithDependents.CEABlock_ILatencyPresent)
                {
                    OldValue = (byte)((m_BlockByteValues[Index] & (0x01 << 6)) >> 6);
                    NewValue = (byte)((Value & (0x01 << 6)) >> 6);

                    // The interlaced latency bytes follow the progressive latency pair, so bit 7
                    // being set moves their position by 2.
                    int AudioLatencyOffset = (m_BlockByteValues[Index] & (0x01 << 7)) >> 7;

                    if (AudioLatencyOffset == 1)
                        IndexOffset = IndexOffset + 2;

                    if (NewValue == 1 && OldValue == 0)
                    {
                        Length += 2;
                    }
                    else if (NewValue == 0 && OldValue == 1)
                    {
                        Length -= 2;
                    }
                }
                else if (FieldName == CEABlockFieldsWithDependents.CEABlock_LatencyPresent)
                {
                    OldValue = (byte)((m_BlockByteValues[Index] & (0x01 << 7)) >> 7);
                    NewValue = (byte)((Value & (0x01 << 7)) >> 7);
                    if (NewValue == 1 && OldValue == 0)
                    {
                        Length += 2;
                    }
                    else if (NewValue == 0 && OldValue == 1)
                    {
                        Length -= 2;
                    }
                }
                else if (FieldName == CEABlockFieldsWithDependents.CEABlock_HDMI_Video_Present)
                {
                    OldValue = (byte)((m_BlockByteValues[Index] & (0x01 << 5)) >> 5);
                    NewValue = (byte)((Value & (0x01 << 5)) >> 5);

                    // The HDMI video bytes follow the latency pairs, so the offset skips 4 bytes
                    // when both latency flags are set and 2 when one is.
                    int LatencyOffset = (m_BlockByteValues[Index] & (0x01 << 7)) >> 7;
                    int ILatencyOffset = (m_BlockByteValues[Index] & (0x01 << 6)) >> 6;
                    if ((LatencyOffset == 1) & (ILatencyOffset == 1))
                        IndexOffset = IndexOffset + 4;
                    else if ((LatencyOffset == 1) | (ILatencyOffset == 1))
                        IndexOffset = IndexOffset + 2;

                    if (NewValue == 1 && OldValue == 0)
                    {
                        int HDMI_VIC_len_int = 0;

                        int HDMI3D_len_int = 0;
                        bool input3DLengthValidCheck = false;
                        while (!input3DLengthValidCheck)
                        {
                            CEA_Block_Get_HDMI_VIC_3D_length_Form ObjForm = new CEA_Block_Get_HDMI_VIC_3D_length_Form();

                            ObjForm.ShowDialog();
                            try
                            {
                                HDMI3D_len_int = Convert.ToInt32(ObjForm.HDMI_3D_length, 16);
                            }
                            catch (Exception)
                            {
                                HDMI3D_len_int = 0;
                            }
                            
                            try
                            {
                                HDMI_VIC_len_int = Convert.ToInt32(ObjForm.HDMI_VIC_length, 16);
                            }
                            catch (Exception)
                            {
                                HDMI_VIC_len_int = 0;
                                HDMI3D_len_int = 0;
                            }

                            //for Optional mandatory 3D combinations present and 3D structure present
                            if (HDMI3D_len_int > 4)
                                input3DLengthValidCheck = true;
                            else
                                MessageBox.Show("HDMI 3D Length must be greater than 4", "EDID Emulator", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        // The lengths from the dialog are parsed as hex; the loop repeats until
                        // HDMI_3D_LEN is above 4.
                        Length += HDMI3D_len_int + HDMI_VIC_len_int + 2;

                        // The new length byte sits after the flag byte and any latency pairs, with
                        // HDMI_3D_LEN in bits 0-4 and HDMI_VIC_LEN in bits 5-7. For example, 3D
                        // length 5 and VIC length 1 give 0x25 and 5 + 1 + 2 = 8 added bytes.
                        ValuesOfNewByteFiledsAdded.Add(Index + 2 + IndexOffset, (Byte)(HDMI3D_len_int | (HDMI_VIC_len_int << 5)));
                    }
                    else if (NewValue == 0 && OldValue == 1)
                    {
                        // When the flag is turned off, the sizes to remove are read back from the
                        // same length byte that was written when it was turned on.
                        int HDMI3D_len_int = (Byte)(m_BlockByteValues[Index + 2 + IndexOffset] & 0x1F);
                        int HDMI_VIC_len_int = (Byte)((m_BlockByteValues[Index + 2 + IndexOffset] & 0xE0) >> 5);

                        Length = (Length - HDMI3D_len_int - HDMI_VIC_len_int - 2);
                    }
                }
            }
            catch (Exception)
            {
            }
            return Length;
        }

        /// <summary>
        /// Returns the change in number of bytes to be added or removed from the main block for the handling Combo box fields(Single stacked only one option selectable)
        /// Helps in identifying the right block of the edid block in which the changes required by considering the dependents also
        /// </summary>
        /// <param name="Index">Index of the field in the block that will be changed</param>
        /// <param name="Value">Value to be entered in the changed field</param>
        /// <param name="FieldName">Name of the Field</param>
        /// <param name="IndexOffset">Offset Range needed for representing which bytes needs to added or removed in the block</param>
        private int GetChangeInLengthValueForComboBoxField(int Index, Byte Value, CEABlockFieldsWithDependents FieldName, out int IndexOffset)
        {
            int Length = 0;
            IndexOffset = 0;
            try
            {
                int MaxFreeSpaceAvalilable = (m_BlockStartIndex + 126) - m_SubBlockIndices[CEABlockSubFields.Padding].First();
                byte OldValue = 0, NewValue = 0;

                if (FieldName == CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Multi_Present)
                {
                    // Reset so that UpdateDependencyValues adjusts every dependent of this field,
                    // whatever the position of this field.
                    m_CurrentFieldIndex = 0;
                    OldValue = (byte)(m_BlockByteValues[Index] & 0x60);
                    NewValue = (byte)(Value & 0x60);


                    // The change lands after the byte following Index and its HDMI_VIC_LEN entries
                    // (bits 5-7 of that byte). For example, a VIC length of 2 gives an offset of
                    // 3.
                    IndexOffset = 1 + ((m_BlockByteValues[Index + 1] & 0xE0) >> 5);

                    m_BlockByteValues[Index] = (byte)((OldValue & 0x60) | NewValue);

                    // Only these transitions change the length: a field value of 0x40 carries 4
                    // extra bytes and 0x20 carries 2. Any other transition returns 0.
                    if ((OldValue < 32) && (NewValue >= 32))
                    {
                        if (NewValue == 64)
                        {
                            Length += 4;
                        }
                        else if (NewValue == 32)
                        {
                            Length += 2;
                        }
                    }
                    else if ((OldValue == 64) && (NewValue < 64))
                    {
                        if (NewValue == 32)
                        {
                            Length -= 2;
                        }
                        else if (NewValue == 0)
                        {
                            Length -= 4;
                        }
                    }
                    else if (OldValue == 32)
                    {
                        if (NewValue == 64)
                        {
                            IndexOffset += 2;
                            Length += 2;
                        }
                        else if (NewValue == 0)
                        {
                            Length -= 2;
                        }
                    }
                }
                else if (FieldName == CEABlockFieldsWithDependents.CEABlock_HDMI_3D_Structure_Present)
                {
                    OldValue = (byte)(m_BlockByteValues[Index] & 0x0F);
                    NewValue = (byte)(Value & 0x0F);

                    // Crossing the value 8 in the low nibble adds or drops one byte; staying on
                    // the same side of 8 returns 0.
                    if (NewValue >= 8 && OldValue < 8)
                    {
                        if (MaxFreeSpaceAvalilable >= 1)
                        {
                            Length = 1;
                        }
                        else
                        {
                            MessageBox.Show("Not Enough Space in block to accomadate new length");
                        }
                    }
                    else if (NewValue < 8 && OldValue >= 8)
                    {
                        Length = -1;
                    }
                }
            }
            catch (Exception)
            {
            }
            return Length;
        }

        /// <summary>
        /// This method sends the respective details to ceablocklib to create the ceaextension block
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateNewCEABlockFromUserData(object sender, EventArgs e)
        {
            BlockByteValues = Edid.MainBlockBytes;
            int StartIndex = (int)Edid.LastBlockEndIndex;

            byte RevisionNum, ByteOffset, NumberOfDTDs;

            // Text that does not parse leaves the value at 0.
            byte.TryParse(CEADetailsCollectionForm.txtBoxNumberofDTDs.Text, out NumberOfDTDs);
            byte.TryParse(CEADetailsCollectionForm.txtBoxRevisionNum.Text, out RevisionNum);
            byte.TryParse(CEADetailsCollectionForm.txtBoxByteOffset.Text, out ByteOffset);

            // Only revisions 0 to 3 are accepted.
            if (RevisionNum > 0x03 || RevisionNum < 0x00)
            {
                MessageBox.Show("Invalid Revision Number");
            }
            else
            {
                BlockByteValues[StartIndex + 1] = RevisionNum;
                BlockByteValues[StartIndex + 2] = ByteOffset;

                if (NumberOfDTDs > 15)
                {
                    MessageBox.Show("Total Number of Detailed Timing Descriptor out of range");
                }
                else
                {
                    Edid.MainBlockBytes[StartIndex + 3] = (byte)(Edid.MainBlockBytes[StartIndex + 3] | NumberOfDTDs);

                    byte ShortVideDescriptorsLength, AudioDescripotorsLength, SpeakerAllocationBlockLength, VendorSpecificLength;

                    byte.TryParse(CEADetailsCollectionForm.txtBoxShortVideoLen.Text, out ShortVideDescriptorsLength);
                    byte.TryParse(CEADetailsCollectionForm.txtBoxAudioDescLen.Text, out AudioDescripotorsLength);
                    byte.TryParse(CEADetailsCollectionForm.txtBoxSpeakerBytes.Text, out SpeakerAllocationBlockLength);
                    byte.TryParse(CEADetailsCollectionForm.txtBoxVendorSpecificLen.Text, out VendorSpecificLength);


                    // A VSDB length of 0 means no VSDB; otherwise it must be 5 to 31.
                    if (((VendorSpecificLength < 5) || (VendorSpecificLength > 31)) && VendorSpecificLength != 0)
                    {
                        MessageBox.Show("Invalid Length of Vendor Specific Block Length");
                    }
                    else
                    {
                        int NoOfSubFields = 0;
                        StartIndex += 4;

                        if (CEADetailsCollectionForm.ChkBoxShortVideoDesc.Checked)
                        {
                            // The top bits give the tag (0x40 for video, 0x20 for audio, 0x80 for
                            // speaker allocation, 0x60 for vendor) and the low bits the length.
                            // Each block takes its length plus one header byte.
                            BlockByteValues[StartIndex] = (byte)(BlockByteValues[StartIndex] | (0x01 << 6));
                            BlockByteValues[StartIndex] = (byte)(BlockByteValues[StartIndex] | ShortVideDescriptorsLength);
                            StartIndex += ShortVideDescriptorsLength + 1;
                            NoOfSubFields++;
                        }

                        if (CEADetailsCollectionForm.chkBoxShortAudioDesc.Checked)
                        {
                            if ((AudioDescripotorsLength % 3) != 0)
                            {
                                MessageBox.Show("Short audio description block length must be multiple of 3");
                                return;
                            }
                            BlockByteValues[StartIndex] = (byte)(BlockByteValues[StartIndex] | (0x01 << 5));
                            BlockByteValues[StartIndex] = (byte)(BlockByteValues[StartIndex] | AudioDescripotorsLength);
                            StartIndex += AudioDescripotorsLength + 1;
                            NoOfSubFields++;

                        }
                        if (CEADetailsCollectionForm.chkBoxSpeakerAllocationBlock.Checked)
                        {
                            if ((SpeakerAllocationBlockLength % 3) != 0)
                            {
                                MessageBox.Show("Speaker allocation block length must be multiple of 3");
                                return;
                            }
                            BlockByteValues[StartIndex] = (byte)(BlockByteValues[StartIndex] | (0x01 << 7));
                            BlockByteValues[StartIndex] = (byte)(BlockByteValues[StartIndex] | SpeakerAllocationBlockLength);
                            StartIndex += SpeakerAllocationBlockLength + 1;
                            NoOfSubFields++;
                        }
                        if (CEADetailsCollectionForm.ChkBoxVendorSpecificData.Checked)
                        {
                            BlockByteValues[StartIndex] = (byte)(BlockByteValues[StartIndex] | (0x03 << 5));
                            BlockByteValues[StartIndex] = (byte)(BlockByteValues[StartIndex] | VendorSpecificLength);
                            StartIndex += VendorSpecificLength + 1;
                            NoOfSubFields++;
                        }

                        // The DTD offset must equal the 4 header bytes plus every payload plus one
                        // header byte per block. For example, video 4 and audio 3 give 4 + 3 + 2 +
                        // 4 = 13.
                        if (ByteOffset != (VendorSpecificLength + SpeakerAllocationBlockLength + AudioDescripotorsLength + ShortVideDescriptorsLength + NoOfSubFields + 4))
                        {
                            MessageBox.Show("Total Block Length does not match ByteOffset");
                        }
                        else
                        {
                            for (int i = 0; i < NumberOfDTDs; i++)
                            {
                                if ((StartIndex + 18) > Edid.LastBlockEndIndex + 126)
                                {
                                    MessageBox.Show("Not enough space in the block for all the Detail timing descriptors");
                                    break;
                                }
                                // A nonzero first byte marks each DTD so that CreateBlock's loop
                                // counts it. Creation stops once a DTD would run past
                                // LastBlockEndIndex + 126.
                                BlockByteValues[StartIndex] = (byte)0x01;
                                StartIndex += 18;
                            }

                            //Generate the block
                            CEABlockImplementation CEA_Ext = new CEABlockImplementation();
                            CEA_Ext.CreateBlock((int)Edid.LastBlockEndIndex, ref Edid.ListOfEdidElements);

                            Edid.BlockTypeList.Add(BlockType.CEA);
                            Edid.ListOfBlockInterfaceImplementation.Add((IBlockInterface)CEA_Ext);
                            
                            //Calculate the checksum
                            ModuleHelper.CalculateCheckSum((int)Edid.LastBlockEndIndex);

                            //load the Modified bytes into the main array
                            LoadLocalByteArrayIntoMainArray();

                            // The dialog is disposed only after a successful build; after an error
                            // message it stays open for correction.
                            CEADetailsCollectionForm.Dispose();
                        }
                    }
                }
            }
        }
    }
}
