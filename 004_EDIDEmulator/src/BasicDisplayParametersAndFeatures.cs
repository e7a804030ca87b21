/*
 * Describes the five-byte basic display parameters section of the main EDID block as editable
 * sub-elements: the interface byte at StartIndex, two size bytes, a gamma byte and a feature byte.
 * The constructor reads Edid.MainBlockBytes to decide which fields and labels to add, so that
 * array must hold the current main block before an instance is created. Each sub-element pairs one
 * byte offset with a bit mask, an edit option and, for list or check-box editing, a map from label
 * to value. Bit 7 of the interface byte selects the analog or digital layout of both the interface
 * byte and part of the feature byte.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EDIDEmulator
{
    public class BasicDisplayParametersAndFeatures : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// StartIndex defaults to 0; indices StartIndex through StartIndex+2 are read directly from
        /// Edid.MainBlockBytes, so a shorter array throws IndexOutOfRangeException here.
        /// </summary>
        public BasicDisplayParametersAndFeatures(int StartIndex = 0)
        {
            Name = "Basic Display Parameters And Features";
            m_EDID_Struct = EDID_STRUCTURE.BASIC_DISPLAY_PARAMETERS_14_5;

            m_SubElements = new List<IEdidSubElement>();

            // Raw size values, read once at construction; they choose only the labels of the two
            // size sub-elements below, not their offsets or masks.
            byte widthCm = (byte)(Edid.MainBlockBytes[StartIndex+1] & 0xFF);
            byte hightCm = (byte)(Edid.MainBlockBytes[StartIndex+2] & 0xFF);
			// Filled at the power-management step from bit 7 of the interface byte, the same bit
			// the analog/digital branch tests.
			byte ss_5_BaseBitfields;

            List<ByteData> ByteData = new List<ByteData>();
            // Mask 0x80 isolates bit 7 of the interface byte; this must be the first sub-element
            // because the next branch reads it back by index 0.
            ByteData.Add(new ByteData(StartIndex, 0x80, BLOCK_TYPE.MainBlock));
            EDIDSubElement edidSubElement = new EDIDSubElement("Video Signal Interface", ByteData, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(edidSubElement);

            // Zero in the first sub-element's value chooses the analog layout (signal level,
            // setup, sync, serration); any other value chooses the digital layout (bit depth,
            // interface standard).
            if(m_SubElements[0].Data[0].Data == 0)
            {
                ByteData = new List<ByteData>();
                // Mask 0x60 spans bits 6 and 5, so the four entries 0 to 3 are every code the
                // two-bit field can hold.
                ByteData.Add(new ByteData(StartIndex, 0x60, BLOCK_TYPE.MainBlock));
                Dictionary<string, byte> mData_7_1 = new Dictionary<string, byte>();
                mData_7_1.Add("0.700 : 0.300 : 1.000 V p-p", 0 );
                mData_7_1.Add("0.714 : 0.286 : 1.000 V p-p", 1 );
                mData_7_1.Add("1.000 : 0.400 : 1.400 V p-p", 2 );
                mData_7_1.Add("0.700 : 0.000 : 0.700 V p-p", 3 );
                edidSubElement = new EDIDSubElement("Signal Level Standard", ByteData, ValueEditOption.FIXED_LIST, mData_7_1);
                m_SubElements.Add(edidSubElement);

		        // Video Setup
                ByteData = new List<ByteData>();
                ByteData.Add(new ByteData(StartIndex, 0x10, BLOCK_TYPE.MainBlock));
                Dictionary<string, byte> mData_4 = new Dictionary<string, byte>();
                mData_4.Add("Video Setup: Blank Level = Black Level", 0 );
                mData_4.Add("Video Setup: Blank-to-Black setup or pedestal", 1 );
                edidSubElement = new EDIDSubElement("Video Setup", ByteData, ValueEditOption.FIXED_LIST, mData_4);
                m_SubElements.Add(edidSubElement);

                ByteData = new List<ByteData>();
                // Unlike the list fields, this check-box map uses values 0x08, 0x04 and 0x02,
                // which are the bits themselves inside mask 0x0E, so each box toggles one bit.
                ByteData.Add(new ByteData(StartIndex, 0x0E, BLOCK_TYPE.MainBlock));
                Dictionary<string, byte> mData_3 = new Dictionary<string, byte>();
                mData_3.Add("Separate Sync H & V Signals are supported", 0x08 );
                mData_3.Add("Composite Sync Signal on Horizontal is supported", 0x04 );
                mData_3.Add("Composite Sync Signal on Green Video is supported", 0x02 );
                edidSubElement = new EDIDSubElement("Synchronization Types", ByteData, ValueEditOption.CHECK_BOX, mData_3);
                m_SubElements.Add(edidSubElement);

                ByteData = new List<ByteData>();
		        // The lowest bit of the analog interface byte, offered as a two-entry list.
		        ByteData.Add(new ByteData(StartIndex, 0x01, BLOCK_TYPE.MainBlock));
                Dictionary<string, byte> mData_1 = new Dictionary<string, byte>();
		        mData_1.Add("Serration on the Vertical Sync is not supported ", 0 );
		        mData_1.Add("Serration on the Vertical Sync is supported ", 1 );
		        edidSubElement = new EDIDSubElement("Serrations", ByteData, ValueEditOption.FIXED_LIST, mData_1);
		        m_SubElements.Add(edidSubElement);
            }
            else
            {
		        ByteData = new List<ByteData>();
                // Mask 0x70 is a three-bit field; its eight entries cover codes 0 to 7, with 7
                // labelled reserved.
                ByteData.Add(new ByteData(StartIndex, 0x70, BLOCK_TYPE.MainBlock));
                Dictionary<string, byte> mData_4 = new Dictionary<string, byte>();
                mData_4.Add("Color Bit Depth is undefined", 0 );
                mData_4.Add("6 Bits per Primary Color", 1 );
                mData_4.Add("8 Bits per Primary Color", 2 );
                mData_4.Add("10 Bits per Primary Color", 3 );
                mData_4.Add("12 Bits per Primary Color", 4 );
                mData_4.Add("14 Bits per Primary Color", 5 );
                mData_4.Add("16 Bits per Primary Color", 6 );
                mData_4.Add("RESERVED", 7 );
                edidSubElement = new EDIDSubElement("Color Bit Depth", ByteData, ValueEditOption.FIXED_LIST, mData_4);
                m_SubElements.Add(edidSubElement);

		        ByteData = new List<ByteData>();
                // Mask 0x0F is a four-bit field, but only codes 0 to 5 are listed, so other raw
                // values have no matching label.
                ByteData.Add(new ByteData(StartIndex, 0x0F, BLOCK_TYPE.MainBlock));
                Dictionary<string, byte> mData_3 = new Dictionary<string, byte>();
                mData_3.Add("Digital Interface is not defined", 0 );
                mData_3.Add("DVI is supported", 1 );
                mData_3.Add("HDMI-a is supported", 2 );
                mData_3.Add("HDMI-b is supported", 3 );
                mData_3.Add("MDDI is supported", 4 );
                mData_3.Add("DisplayPort is supported ", 5);
                edidSubElement = new EDIDSubElement("Digital Video Interface Standard Supported", ByteData, ValueEditOption.FIXED_LIST, mData_3);
                m_SubElements.Add(edidSubElement);
            }

            // All four branches add the same pair of full-byte fields at StartIndex+1 and
            // StartIndex+2; only the labels change. For example, width 0 with height 0x4F takes
            // the second branch, labelling byte 1 a horizontal size and byte 2 a portrait aspect
            // ratio.
            if( widthCm == 0x00 && hightCm == 0x00 )
            {
                ByteData = new List<ByteData>();
                ByteData.Add(new ByteData(StartIndex + 1, 0xFF, BLOCK_TYPE.MainBlock));
                edidSubElement = new EDIDSubElement("Aspect ratio are unknown or undefined", ByteData, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(edidSubElement);

                ByteData = new List<ByteData>();
                ByteData.Add(new ByteData(StartIndex + 2, 0xFF, BLOCK_TYPE.MainBlock));
                edidSubElement = new EDIDSubElement("Aspect ratio are unknown or undefined", ByteData, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(edidSubElement);
            }
            else if( widthCm == 0x00 )
            {
                ByteData = new List<ByteData>();
                ByteData.Add(new ByteData(StartIndex + 1, 0xFF, BLOCK_TYPE.MainBlock));
                edidSubElement = new EDIDSubElement("Horizontal Screen Size in cm", ByteData, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(edidSubElement);

                ByteData = new List<ByteData>();
                ByteData.Add(new ByteData(StartIndex + 2, 0xFF, BLOCK_TYPE.MainBlock));
                edidSubElement = new EDIDSubElement("Aspect Ratio (Portrait)", ByteData, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(edidSubElement);
            }
            else if( hightCm == 0x00 )
            {
                ByteData = new List<ByteData>();
                ByteData.Add(new ByteData(StartIndex + 1, 0xFF, BLOCK_TYPE.MainBlock));
                edidSubElement = new EDIDSubElement("Aspect Ratio (Landscape)", ByteData, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(edidSubElement);

                ByteData = new List<ByteData>();
                ByteData.Add(new ByteData(StartIndex + 2, 0xFF, BLOCK_TYPE.MainBlock));
                edidSubElement = new EDIDSubElement("Vertical Screen Size in cm", ByteData, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(edidSubElement);
            }
            else
            {
                ByteData = new List<ByteData>();
                ByteData.Add(new ByteData(StartIndex + 1, 0xFF, BLOCK_TYPE.MainBlock));
                edidSubElement = new EDIDSubElement("Horizontal Screen Size in cm", ByteData, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(edidSubElement);

                ByteData = new List<ByteData>();
                ByteData.Add(new ByteData(StartIndex + 2, 0xFF, BLOCK_TYPE.MainBlock));
                edidSubElement = new EDIDSubElement("Vertical Screen Size in cm", ByteData, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(edidSubElement);
            }

		    // Display Gamma
            ByteData = new List<ByteData>();
            // The gamma byte is edited as one raw value over the full mask.
            ByteData.Add(new ByteData(StartIndex + 3, 0xFF, BLOCK_TYPE.MainBlock));
            edidSubElement = new EDIDSubElement("Display Transfer Characteristic", ByteData, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(edidSubElement);

		    // Reads bit 7 from the raw array rather than from the first sub-element, giving 0x00
		    // for analog and 0x80 for digital.
		    ss_5_BaseBitfields = (byte)(Edid.MainBlockBytes[StartIndex] & 0x80);

            // Power Management
            ByteData = new List<ByteData>();
            // Bits 7 to 5 of the feature byte; the check-box values match the mask bits one for
            // one.
            ByteData.Add(new ByteData(StartIndex + 4, 0xE0, BLOCK_TYPE.MainBlock));
            Dictionary<string, byte> mData_5 = new Dictionary<string, byte>();
            mData_5.Add("Standby Mode is supported", 0x80 );
            mData_5.Add("Suspend Mode is supported", 0x40 );
            mData_5.Add("Active off is supported", 0x20 );
            edidSubElement = new EDIDSubElement("Display Power Management", ByteData, ValueEditOption.CHECK_BOX, mData_5);
            m_SubElements.Add(edidSubElement);

            // Both branches cover bits 4 and 3 of the feature byte with the same mask; analog
            // input lists display colour types, digital input lists colour encodings.
            if( ss_5_BaseBitfields == 0x00 )
            {
                ByteData = new List<ByteData>();
                ByteData.Add(new ByteData(StartIndex + 4, 0x18, BLOCK_TYPE.MainBlock));
                Dictionary<string, byte> mData_3 = new Dictionary<string, byte>();
                mData_3.Add("Monochrome or Grayscale display", 0 );
                mData_3.Add("RGB color display", 1 );
                mData_3.Add("Non-RGB color display", 2 );
                mData_3.Add("Display Color Type is Undefined", 3 );
                edidSubElement = new EDIDSubElement("Display Color Type", ByteData, ValueEditOption.FIXED_LIST, mData_3);
                m_SubElements.Add(edidSubElement);
            }
            else
            {
                ByteData = new List<ByteData>();
                ByteData.Add(new ByteData(StartIndex + 4, 0x18, BLOCK_TYPE.MainBlock));
                Dictionary<string, byte> mData_1 = new Dictionary<string, byte>();
                mData_1.Add("RGB 4:4:4", 0 );
                mData_1.Add("RGB 4:4:4 & YCrCb 4:4:4", 1 );
                mData_1.Add("RGB 4:4:4 & YCrCb 4:2:2", 2 );
                mData_1.Add("RGB 4:4:4 & YCrCb 4:4:4 & YCrCb 4:2:2", 3 );
                edidSubElement = new EDIDSubElement("Supported Color Encoding Format", ByteData, ValueEditOption.FIXED_LIST, mData_1);
                m_SubElements.Add(edidSubElement);
            }

            // Other Features
            ByteData = new List<ByteData>();
            // The low three bits stay a raw value; together with 0xE0 and 0x18 above, the masks on
            // StartIndex+4 cover all eight bits with no overlap.
            ByteData.Add(new ByteData(StartIndex + 4, 0x07, BLOCK_TYPE.MainBlock));
            edidSubElement = new EDIDSubElement(" Other Feature Support Flags", ByteData, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(edidSubElement);

        } /* End of function : constructor */

    } /* End of class : BasicDisplayParametersAndFeatures : BaseEdidElement, IEdidElement */
}
