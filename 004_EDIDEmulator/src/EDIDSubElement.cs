/*
 * Represents one named field of an EDID element as a list of ByteData entries plus a display
 * string, an edit mode and an optional label-to-byte option map. UpdateFromSnapMemory rebuilds the
 * display string from the entries, and the main constructor and every Value read call it, so the
 * string follows memory rather than what was last assigned. MfrSubElement overrides that rebuild
 * to decode two bytes into three letters. Each instance takes its TagIndex from the shared static
 * Edid.m_TagIndex counter, so tags follow construction order.
 */
using System;
using System.Collections.Generic;
using DevComponents.DotNetBar.SuperGrid;

namespace EDIDEmulator
{
    public class EDIDSubElement : IEdidSubElement
    {
        protected string m_Value;
        protected ValueEditOption m_ValueEditorType;
        /// <summary>
        /// Null when the main constructor gets no option map; FIXED_LIST mode calls ContainsValue
        /// on it, so FIXED_LIST sub-elements need one.
        /// </summary>
        protected Dictionary<string, byte> m_Options;
        protected int m_TagIndex;
        protected string m_ElementName;
        public List<ByteData> m_Data;

        public List<ByteData> Data
        {
            get
            {
                return m_Data;
            }
        }

        public int TagIndex
        {
            get
            {
                return m_TagIndex;
            }
            set
            {
                m_TagIndex = value;
            }
        }

        /// <summary>
        /// Shares the source's Data list by reference, so both objects see writes to the same
        /// ByteData entries; Options is copied into a new dictionary and a new tag number is taken.
        /// </summary>
        public EDIDSubElement(IEdidSubElement subElement)
        {
            m_TagIndex = Edid.m_TagIndex++;
            m_Value = subElement.Value;
            m_ElementName = subElement.Name;
            m_ValueEditorType = subElement.Type;
            m_Data = subElement.Data;
            m_Options = subElement.Options == null ? null : new Dictionary<string, byte>(subElement.Options);
        }

        /// <summary>
        /// Leaves m_Data null, so Value and UpdateFromSnapMemory throw until
        /// UpdateValue(List&lt;ByteData&gt;) supplies entries.
        /// </summary>
        public EDIDSubElement()
        {
            m_TagIndex = Edid.m_TagIndex++;
            m_Value = "";
            m_ElementName = "";
            m_ValueEditorType = ValueEditOption.VARIABLE;
            m_Options = new Dictionary<string, byte>();
        }

        public EDIDSubElement(string subElementName, List<ByteData> data, ValueEditOption editorType, Dictionary<string, byte> elemetFixedValues = null)
        {
            m_TagIndex = Edid.m_TagIndex++;
            m_ElementName = subElementName;
            m_ValueEditorType = editorType;
            m_Data = data;
            if(elemetFixedValues!=null)
                m_Options = new Dictionary<string, byte>(elemetFixedValues);
            m_Value = "";
            UpdateFromSnapMemory();
        }

        public string Name
        {
            get
            {
                return m_ElementName;
            }
            set
            {
                m_ElementName = value;
            }
        }

        public string Value
        {
            get
            {
                // Rereads memory on each get; in any mode but FIXED_LIST this replaces a string
                // set through the setter or UpdateValue(string).
                UpdateFromSnapMemory();
                return m_Value;
            }
            set
            {
                m_Value = value;
            }
        }

        public Dictionary<string, byte> Options
        {

            get
            {
                return m_Options;
            }
        }

        public ValueEditOption Type
        {
            get
            {
                return m_ValueEditorType;
            }
       }

        public bool UpdateValue(string data)
        {
            try
            {
                m_Value = data;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes data[i] into entry i by position; extra input bytes are ignored, and if data is
        /// shorter the caught index error returns false after the earlier entries were already
        /// written.
        /// </summary>
        public bool UpdateValue(List<byte> data)
        {
            try
            {
                for (int i = 0; i < m_Data.Count; i++)
                {
                    m_Data[i].Data = data[i];
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool UpdateValue(List<ByteData> inpData)
        {
            m_Data = inpData;
            return true;
        }
        
        public virtual bool UpdateFromSnapMemory()
        {
            bool ret = true;
            // FIXED_LIST reads only the first entry and shows its decimal value when that value is
            // one of the option bytes; otherwise the previous string stays.
            if (m_ValueEditorType == ValueEditOption.FIXED_LIST)
            {
                if (m_Data.Count >= 1)
                {
                    m_Data[0].ReadMemory();
                    if (m_Options.ContainsValue(m_Data[0].Data))
                    {
                        m_Value = m_Data[0].Data.ToString();
                    }
                }
            }
            else
            {
                m_Value = "";
                for (int i = 0; i < m_Data.Count; i++)
                {
                    m_Data[i].ReadMemory();
                    // Each byte is prepended, so the string lists entries last to first with a
                    // trailing space: entries 1 and 4 give "04 01 ". Values are decimal, and
                    // PadLeft only affects 0 to 9.
                    m_Value = m_Data[i].Data.ToString().PadLeft(2,'0') + " " + m_Value;
                }
            }
            return ret;
        }
    }

    internal class MfrSubElement : EDIDSubElement,IEdidSubElement
    {
        public MfrSubElement(string subElementName, List<ByteData> data, ValueEditOption editorType, Dictionary<string, byte> elemetFixedValues = null)
            : base(subElementName,data,editorType,elemetFixedValues)
        {
        }

        /// <summary>
        /// This overrides the base method, so the base constructor and the base Value getter
        /// call this version for MfrSubElement instances.
        /// </summary>
        public override bool UpdateFromSnapMemory()
        {
            bool ret = true;
            if(m_ValueEditorType == ValueEditOption.FIXED_LIST)
            {
                if(m_Data.Count >= 1)
                {
                    m_Data[0].ReadMemory();
                    if(m_Options.ContainsValue(m_Data[0].Data))
                    {
                        m_Value = m_Data[0].Data.ToString();
                    }
                }
            }
            else
            {
                m_Value = "";
                // All entries are read, but the decoding uses only the first two, which must
                // exist. Each letter is a 5-bit field added to 'A'-1, so 1 is 'A' and 0 gives '@'.
                // For example, bytes 0x04 and 0x43 give fields 1, 2 and 3, that is "ABC".
                for(int i = 0; i < m_Data.Count; i++)
                {
                    m_Data[i].ReadMemory();
                }
                
                //Update the Manufacturer name
                m_Value += Convert.ToString((char)('A' - 1 + ((m_Data[0].Data >> 2) & 0x1F)));

                // The middle letter straddles both bytes: the low two bits of the first byte
                // become its bits 4 and 3, and the top three bits of the second byte fill bits 2
                // to 0.
                byte dataToAdd = (byte)((m_Data[0].Data & 0x03) << 3);
                dataToAdd = (byte)(dataToAdd | (m_Data[1].Data >> 5));
                m_Value += Convert.ToString((char)('A' - 1 + dataToAdd));

                // last five bits of second byte
                m_Value += Convert.ToString((char)('A' - 1 + (m_Data[1].Data & 0x1F)));
            }
            return ret;
        }
    }

}
