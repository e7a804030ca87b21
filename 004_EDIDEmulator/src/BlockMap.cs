using System.Collections.Generic;
using System.Windows.Forms;

namespace EDIDEmulator
{
	//******************* EDID Verison [1.4] Block Numbers 126 : Block Map *********************//
	class BlockMap : BaseEdidElement, IEdidElement
	{
		/// <summary>
		/// Builds one whole-byte "Block Tag" sub-element for each of 128 consecutive
		/// extension-block bytes, starting at StartIndex, which has no default.
		/// </summary>
		public BlockMap(int StartIndex)
		{
			Name = "BlockMap";
			m_EDID_Struct = EDID_STRUCTURE.NONE;
			m_SubElements = new List<IEdidSubElement>();

			for(int i = 0; i < 128; i++)
			{
				List<ByteData> edidDes = new List<ByteData>();
				edidDes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
				EDIDSubElement extTag = new EDIDSubElement("Block Tag", edidDes, ValueEditOption.VARIABLE, null);
				m_SubElements.Add(extTag);
			}
		} /* End of function : constructor */

	} /* End of class BlockMap */

} /* End of namespace : EDIDEmulator */
