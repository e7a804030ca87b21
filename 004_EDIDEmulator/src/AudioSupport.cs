/*
 * Builds the Audio Support element as a single variable sub-element covering nine consecutive
 * extension-block bytes, starting at the given index.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace EDIDEmulator
{
    class AudioSupport : BaseEdidElement, IEdidElement
    {
        #region Constructor

        public AudioSupport(int StartIndex)
        {
            Name = @"Audio Support";

            m_EDID_Struct = EDID_STRUCTURE.DI_AUDIO_SUPPORT;

            m_SubElements = new List<IEdidSubElement>();
            //Audio descriptor blocks
            List<ByteData> listByteAudioDesc = new List<ByteData>();
            // Post-increment gives each byte its own index, so StartIndex 20 yields bytes 20
            // through 28; the caller's value is unchanged because the int is passed by value.
            for (int i = 0; i < 9; i++)
                listByteAudioDesc.Add(new ByteData((StartIndex++), 0xFF, BLOCK_TYPE.ExtensionBlock));

            var subElement = new EDIDSubElement("Types & Definitions of Audio Supported by the Monitor/Display", listByteAudioDesc, ValueEditOption.VARIABLE);
            m_SubElements.Add(subElement);
        }

        #endregion Constructor
    }
}
