/*
 * Checks the data block collection of a CEA extension block held in Edid.MainBlockBytes, from a
 * given start index. It reads the offset byte, then walks at most four data block headers, each
 * holding a 3-bit tag and a 5-bit length. Audio, video, vendor-specific and speaker blocks may
 * each appear once, and the video and speaker block lengths must be multiples of 3. The summed
 * lengths must then agree with the offset byte. The result is an integer code, not a message.
 */
using System.Windows.Forms;

namespace EDIDEmulator
{
    class CEABlockValidationClass
    {

        /// <summary>
        /// Returns 0 when valid, 1 for a repeated audio, video, vendor-specific or speaker block, 2
        /// when the lengths do not add up to the offset byte, and 3 for a video or speaker length
        /// not divisible by 3.
        /// </summary>
        public static int ValidateCEABlockData(int BlockStartIndex)
        {


            // Counts every header consumed, one byte each, for the final length sum.
            int duplicateTag = 0;
            int returnvalue = 0;

            // Set once the matching tag has been seen; a second sighting yields code 1.
            bool addDone = false;
            bool gaDone = false;
            bool hdrDone = false;
            bool vsdDone = false;

            byte checkSum = 0;      // Check Sum Value
            byte audioDBlength = 0; // Audio Block Length
            byte videoDBlength = 0; // Video Block Length
            byte vsdDBlength = 0;   // Vendor Specific Block length
            byte spkDBlength = 0;   // Speaker Block length
            int otherDBlength = 0;  // Lengths of the other data blocks

            byte tagandlength = 0;

            //Point to CheckSum
            BlockStartIndex += 2;
            // The byte at offset 2, the DTD offset, is compared later with the summed block
            // lengths. Data block headers start at offset 4.
            checkSum = Edid.MainBlockBytes[BlockStartIndex];
            //Point to Tag and Length
            BlockStartIndex += 2;
            // Equals the block start plus the offset byte, because the +4 and -4 cancel, so the
            // walk stops once the index reaches the first byte after the data blocks.
            int dataBlocksEnd = BlockStartIndex + checkSum - 4;

            //Process Data Blocks
            for (int i = 0; i < 4 && BlockStartIndex < dataBlocksEnd; i++)
            {
                // The masked byte is compared against CEABLOCKTAGS values as they stand, and the
                // low five bits give the payload length.
                tagandlength = (byte)(Edid.MainBlockBytes[BlockStartIndex] & 0xE0);
                switch (tagandlength)
                {

                    case (int)CEABLOCKTAGS.AudioDataBlock:
                        audioDBlength = (byte)(Edid.MainBlockBytes[BlockStartIndex] & 0x1F);
                        // A repeated tag does not advance the index, so the remaining passes
                        // re-read the same header.
                        if (addDone == true)
                        {
                            returnvalue = 1;
                        }
                        else
                        {
                            duplicateTag += 1;
                            BlockStartIndex += audioDBlength + 1;
                            addDone = true;

                        }
                        break;

                    case (int)CEABLOCKTAGS.VideoDataBlock:
                        videoDBlength = (byte)(Edid.MainBlockBytes[BlockStartIndex] & 0x1F);
                        // A length failing this test still advances the index, so the walk
                        // continues and a later error can overwrite code 3.
                        if (videoDBlength % 3 != 0)
                        {
                            returnvalue = 3;
                        }
                        if (gaDone == true)
                        {
                            returnvalue = 1;
                        }
                        else
                        {
                            duplicateTag += 1;
                            BlockStartIndex += videoDBlength + 1;
                            gaDone = true;
                        }
                        break;

                    case (int)CEABLOCKTAGS.VendorandSpecificBlock:
                        vsdDBlength = (byte)(Edid.MainBlockBytes[BlockStartIndex] & 0x1F);

                        if (vsdDone == true)
                        {
                            returnvalue = 1;
                        }
                        else
                        {
                            duplicateTag += 1;
                            BlockStartIndex += vsdDBlength + 1;
                            vsdDone = true;

                        }
                        break;

                    case (int)CEABLOCKTAGS.SpeakerAllocationDataBlock:
                        spkDBlength = (byte)(Edid.MainBlockBytes[BlockStartIndex] & 0x1F);
                        if (spkDBlength % 3 != 0)
                        {
                            returnvalue = 3;
                        }
                        if (hdrDone == true)
                        {
                            returnvalue = 1;
                        }
                        else
                        {
                            duplicateTag += 1;
                            BlockStartIndex += spkDBlength + 1;
                            hdrDone = true;

                        }
                        break;

                    // Unknown tags may repeat freely, and their lengths are pooled.
                    default:
                        otherDBlength += Edid.MainBlockBytes[BlockStartIndex] & 0x1F;
                        duplicateTag += 1;
                        BlockStartIndex += (Edid.MainBlockBytes[BlockStartIndex] & 0x1F) + 1;
                        break;

                }
            }

            // Example: an audio block of length 6 and a video block of length 9 need an offset
            // byte of 6 + 9 + 4 + 2 = 21, where 4 covers the header bytes before the blocks and 2
            // counts the block headers.
            if (returnvalue == 0)
            {
                if (checkSum != (audioDBlength + videoDBlength + vsdDBlength + spkDBlength + otherDBlength + 4) + duplicateTag)
                {
                    returnvalue = 2;
                }
            }
            return returnvalue;
        }
    }
}
