/*
 * Describes a display-device section as editable sub-elements spanning six consecutive byte
 * positions from StartIndex. The first five bytes are whole-byte fields: three are picked from
 * fixed label-to-code lists (sub-pixel layout, configuration, shape), and HPP and VPP are free
 * values. Each of these five entries post-increments StartIndex. The sixth byte is split among six
 * sub-elements by the masks 0x80, 0x60, 0x10, 0x0c, 0x02 and 0x01. These masks do not overlap and
 * together cover all eight bits exactly once. Changing one mask without its neighbours would leave
 * two fields on the same bit or a bit with no field.
 */
using System.Collections.Generic;

namespace EDIDEmulator
{
    class DisplayDevice : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// Constructor for the Display Device block, 1 byte
        /// </summary>
        /// <param name="StartIndex"> Start byte of  Display Device block
        /// </param>
        public DisplayDevice(int StartIndex)
        {
            Name = "Display Device";
            m_EDID_Struct = EDID_STRUCTURE.DI_DISPLAY_DEVICE;
            //Create sub-elements

      
            m_SubElements = new List<IEdidSubElement>(); //Create the sub-element list


            List<ByteData> bytes = new List<ByteData>();
            // Post-increment gives this entry StartIndex and moves the counter on. With StartIndex
            // 20, layout, configuration, shape, HPP and VPP land on bytes 20 to 24.
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            //Create the dictionary list
            Dictionary<string, byte> subPixelLayoutList = new Dictionary<string, byte>();
            // Labels are dictionary keys, so each text must be unique, since Dictionary.Add throws
            // ArgumentException on a duplicate key. The values 0 to 4 are the codes offered for
            // this byte.
            subPixelLayoutList.Add("Sub-Pixel Layout is not defined", 0);
            subPixelLayoutList.Add("RGB", 1);
            subPixelLayoutList.Add("BGR", 2);
            subPixelLayoutList.Add("Quad Pixel(G at bottom left & top right)", 3);
            subPixelLayoutList.Add("Quad Pixel(G at bottom right & top left)", 4);
           

            EDIDSubElement subElement = new EDIDSubElement("Sub-Pixel Layout", bytes, ValueEditOption.FIXED_LIST, subPixelLayoutList);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            //Create the dictionary list
            Dictionary<string, byte> subPixelConfigList = new Dictionary<string, byte>();
            subPixelConfigList.Add("Sub-pixel Configuration is not defined", 0);
            subPixelConfigList.Add("Delta", 1);
            subPixelConfigList.Add("Stripe", 2);
            subPixelConfigList.Add("Stripe Offset", 3);
            subPixelConfigList.Add("Quad Pixel", 4);
         



            subElement = new EDIDSubElement("Sub-Pixel Configuration", bytes, ValueEditOption.FIXED_LIST, subPixelConfigList);
            m_SubElements.Add(subElement);


            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            //Create the dictionary list
            Dictionary<string, byte> subPixelShapeList = new Dictionary<string, byte>();
            // Shape adds a sixth choice, so its codes run from 0 to 5 instead of 0 to 4.
            subPixelShapeList.Add("Sub-pixel Shape is not defined", 0);
            subPixelShapeList.Add("round", 1);
            subPixelShapeList.Add("square", 2);
            subPixelShapeList.Add("rectangular", 3);
            subPixelShapeList.Add("oval", 4);
            subPixelShapeList.Add("elliptical", 5);

            subElement = new EDIDSubElement("Sub-Pixel Shape", bytes, ValueEditOption.FIXED_LIST, subPixelShapeList);
            m_SubElements.Add(subElement);


            // HPP and VPP get the VARIABLE option and a null list, unlike the three choice-list
            // entries above them.
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("HPP", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("VPP", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            // StartIndex is not incremented from here on. After five increments it points at the
            // sixth byte (25 in the example above), and each remaining entry covers a different
            // bit range of that same byte.
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex, 0x80, BLOCK_TYPE.ExtensionBlock));
            //Create the dictionary list
            Dictionary<string, byte> fixedPixelFormatList = new Dictionary<string, byte>();
            fixedPixelFormatList.Add("Display Device does not have a Fixed Pixel Format", 0);
            fixedPixelFormatList.Add("Display Device has a Fixed Pixel Format", 1);
            subElement = new EDIDSubElement("Fixed Pixel Format", bytes, ValueEditOption.FIXED_LIST, fixedPixelFormatList);
            m_SubElements.Add(subElement);


            bytes = new List<ByteData>();
            // Mask 0x60 covers bits 6 and 5, a two-bit field, so only the four view-direction
            // codes 0 to 3 fit.
            bytes.Add(new ByteData(StartIndex, 0x60, BLOCK_TYPE.ExtensionBlock));
            //Create the dictionary list
            Dictionary<string, byte> viewDirectionList = new Dictionary<string, byte>();
            viewDirectionList.Add("View Direction is not specified", 0);
            viewDirectionList.Add("Direct View", 1);
            viewDirectionList.Add("Reflected View", 2);
            viewDirectionList.Add("Direct & Reflected View", 3);



            subElement = new EDIDSubElement("View Direction", bytes, ValueEditOption.FIXED_LIST, viewDirectionList);
            m_SubElements.Add(subElement);



            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex, 0x10, BLOCK_TYPE.ExtensionBlock));
            //Create the dictionary list
            Dictionary<string, byte> displayBackgroundList = new Dictionary<string, byte>();
            displayBackgroundList.Add("Display Device uses non-transparent background", 0);
            displayBackgroundList.Add("Display Device uses transparent background ", 1);


            subElement = new EDIDSubElement("Display Background", bytes, ValueEditOption.FIXED_LIST, displayBackgroundList);
            m_SubElements.Add(subElement);


            bytes = new List<ByteData>();
            // Mask 0x0c covers bits 3 and 2, again two bits, which matches the four
            // physical-implementation codes 0 to 3.
            bytes.Add(new ByteData(StartIndex, 0x0c, BLOCK_TYPE.ExtensionBlock));
            //Create the dictionary list
            Dictionary<string, byte> physicalImplementationList = new Dictionary<string, byte>();
            physicalImplementationList.Add("Physical Implementation is not specified", 0);
            physicalImplementationList.Add("Large Image device for group viewing", 1);
            physicalImplementationList.Add("Desktop or personal display", 2);
            physicalImplementationList.Add("Eyepiece type personal display", 3);



            subElement = new EDIDSubElement("Physical Implementation", bytes, ValueEditOption.FIXED_LIST, physicalImplementationList);
            m_SubElements.Add(subElement);


            bytes = new List<ByteData>();
            // Single-bit fields such as this one (0x02) and Fixed Pixel Format (0x80) offer only
            // the codes 0 and 1.
            bytes.Add(new ByteData(StartIndex, 0x2, BLOCK_TYPE.ExtensionBlock));
            //Create the dictionary list
            Dictionary<string, byte> ddccilist = new Dictionary<string, byte>();
            ddccilist.Add(" Monitor/display does not support DDC/CI", 0);
            ddccilist.Add(" Monitor/display does support DDC/CI", 1);
 


            subElement = new EDIDSubElement("DDC/CI", bytes, ValueEditOption.FIXED_LIST, ddccilist);
            m_SubElements.Add(subElement);



            bytes = new List<ByteData>();
            // Bit 0 completes the byte: 0x80 + 0x60 + 0x10 + 0x0c + 0x02 + 0x01 = 0xFF, so every
            // bit of the sixth byte belongs to some sub-element. This bit is kept as a free value,
            // not a choice list.
            bytes.Add(new ByteData(StartIndex, 0x1, BLOCK_TYPE.ExtensionBlock));

            subElement = new EDIDSubElement("RESERVED", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);



        }
    }
}
