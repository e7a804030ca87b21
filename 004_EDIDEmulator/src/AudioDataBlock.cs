using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EDIDEmulator
{
	class AudioDataBlock : BaseEdidElement, IEdidElement
	{
		/// <summary>
		/// Maps four consecutive whole bytes of the extension block, StartIndex to StartIndex+3.
		/// Post-increment makes the first field use StartIndex itself; for example, 10 yields bytes
		/// 10, 11, 12 and 13.
		/// </summary>
		public AudioDataBlock(int StartIndex = 0)
		{
			Name = "Audio Data Block";
			m_EDID_Struct = EDID_STRUCTURE.AUDIO_DATA_BLOCK_8C_90;
			m_SubElements = new List<IEdidSubElement>();

			// Audio Block Tag + Length [Bit4 ~ 0] 
			List<ByteData> ByteData = new List<ByteData>();
			// Every field uses mask 0xFF, so each sub-element edits its entire byte, and the add
			// order matches the byte order.
			ByteData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
			EDIDSubElement edidSubElement = new EDIDSubElement("Start of Audio Data Block", ByteData, ValueEditOption.VARIABLE, null);
			m_SubElements.Add(edidSubElement);

			// Audio Format Code [Bit6 ~ 3] + LPCM MAX CH (in EDID Structure Version 3.0)
			ByteData = new List<ByteData>();
			ByteData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
			edidSubElement = new EDIDSubElement("Audio Format", ByteData, ValueEditOption.VARIABLE, null);
			m_SubElements.Add(edidSubElement);

			// Sample Rates Available 
			ByteData = new List<ByteData>();
			ByteData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
			edidSubElement = new EDIDSubElement("Frequency", ByteData, ValueEditOption.VARIABLE, null);
			m_SubElements.Add(edidSubElement);

			// Max Bit Rate for LPCM [Bit2 ~ 0]
			ByteData = new List<ByteData>();
			ByteData.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
			edidSubElement = new EDIDSubElement("Bit Rate", ByteData, ValueEditOption.VARIABLE, null);
			m_SubElements.Add(edidSubElement);

		} /* End of function : constructor */

	} /* End of AudioDataBlock : public BaseEdidElement, IEdidElement*/
} /* End of namespace : EDIDEmulator */
