/*
 * Describes the ten color characteristic bytes of an EDID as named full-byte sub-elements in the
 * main block. The constructor has two paths that produce the same ten names in the same order.
 * With StartIndex 0 it uses fixed indices 25 through 34; otherwise it places the ten bytes
 * consecutively from StartIndex. The first two bytes are named as low-order bits, the remaining
 * eight as high-order bits of the red, green, blue and white x and y values.
 */
using System.Collections.Generic;

namespace EDIDEmulator
{
    class ColorCharacteristics : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// StartIndex 0 means the fixed standard position, not byte 0, so the set can never be
        /// placed at index 0; any non-zero value such as 40 maps the ten bytes to 40 through 49.
        /// </summary>
        public ColorCharacteristics(int StartIndex = 0)
        {
            Name = "Color Characteristics";
            m_EDID_Struct = EDID_STRUCTURE.COLOR_CHARACTERISTICS_19_10;
            // Created before the branch so both paths append to one list, in the same order: the
            // two low-order bytes, then the eight high-order bytes.
            m_SubElements = new List<IEdidSubElement>();
            // Fixed-index path: every index is a literal, so moving this set means changing all
            // ten numbers.
            if (StartIndex == 0)
            {
                {
                    /* Create Sub-element for this. */
                    List<ByteData> ListhData = new List<ByteData>();
                    // Index 25 starts ten consecutive indices, so a caller passing 25 gets exactly
                    // the same sub-elements as one passing 0.
                    ListhData.Add(new ByteData(25, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor25 = new EDIDSubElement("Red/Green: Low Order Bits", ListhData);
                    m_SubElements.Add(SUBColor25);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    // Second and last low-order byte; both low-order bytes come before all eight
                    // high-order bytes.
                    ListhData.Add(new ByteData(26, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor26 = new EDIDSubElement("Blue/White: Low Order Bits", ListhData);
                    m_SubElements.Add(SUBColor26);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(27, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    // From here each byte holds one coordinate's high-order bits, ordered red,
                    // green, blue, white with x before y, ending at index 34.
                    EDIDSubElement SUBColor27 = new EDIDSubElement("Red-x: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor27);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(28, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor28 = new EDIDSubElement("Red-y: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor28);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(29, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor29 = new EDIDSubElement("Green-x: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor29);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(30, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor30 = new EDIDSubElement("Green-y: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor30);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(31, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor31 = new EDIDSubElement("Blue-x: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor31);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(32, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor32 = new EDIDSubElement("Blue-y: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor32);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(33, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor33 = new EDIDSubElement("White-x: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor33);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(34, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor34 = new EDIDSubElement("White-y: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor34);
                }
            }
            else
            {
                {
                    /* Create Sub-element for this. */
                    List<ByteData> ListhData = new List<ByteData>();
                    // Offset path: each post-increment moves to the next byte, so the order of
                    // these ten blocks alone decides which index each name gets; reordering them
                    // would swap the labels on the bytes.
                    ListhData.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor31 = new EDIDSubElement("Red/Green: Low Order Bits", ListhData);
                    m_SubElements.Add(SUBColor31);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor32 = new EDIDSubElement("Blue/White: Low Order Bits", ListhData);
                    m_SubElements.Add(SUBColor32);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor33 = new EDIDSubElement("Red-x: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor33);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor34 = new EDIDSubElement("Red-y: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor34);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    // With StartIndex 40 this is index 44, the fifth byte, matching fixed index 29
                    // on the other path.
                    ListhData.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor35 = new EDIDSubElement("Green-x: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor35);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor36 = new EDIDSubElement("Green-y: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor36);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor37 = new EDIDSubElement("Blue-x: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor37);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor38 = new EDIDSubElement("Blue-y: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor38);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    EDIDSubElement SUBColor39 = new EDIDSubElement("White-x: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor39);

                    /* Create Sub-element for this. */
                    ListhData = new List<ByteData>();
                    ListhData.Add(new ByteData(StartIndex++, CommonConstants.mask_1111_1111, BLOCK_TYPE.MainBlock));
                    // The final increment leaves StartIndex at its start plus 10, but the
                    // parameter is a local copy, so the caller does not see where the set ended
                    // and must work out the next element's start itself.
                    EDIDSubElement SUBColor40 = new EDIDSubElement("White-y: High Order Bits", ListhData);
                    m_SubElements.Add(SUBColor40);
                }
            }
        }
    }
}
