/*
 * Holds one decoded element placed on an index axis: a start and stop position, a text value or a
 * 10-bit integer value, a de-scrambled value, a direction flag and a colour index. Every
 * constructor funnels into Initialze, which sets all seven fields, so a new element always starts
 * with IsRightDirected true and a de-scrambled value of 0. GetResultTableArray turns an element
 * into one row of five cells for tabular output.
 */
using System.Collections;
#nullable disable
namespace AppFrameWork
{
    public class BusElement : IBusElement
    {
        /// <summary>
        /// The fields are public and are also wrapped by the properties below with no checks, so
        /// writing either form changes the same value.
        /// </summary>
        public int m_DeScrambledValue;
        public string m_Data;
        public int m_10BitValue;
        public double m_StartIndex;
        public double m_StopIndex;
        public bool m_IsRightDirected;
        public byte m_ColorIndex;
        public int Data_DeScrambledValue
        {
            get
            {
                return m_DeScrambledValue;
            }
            set
            {
                m_DeScrambledValue = value;
            }
        }
        public int Data_10BitValue
        {
            get
            {
                return m_10BitValue;
            }
            set
            {
                m_10BitValue = value;
            }
        }
        public byte ColorIndex
        {
            get
            {
                return m_ColorIndex;
            }
            set
            {
                m_ColorIndex = value;
            }
        }

        public bool IsRightDirected
        {
            get
            {
                return m_IsRightDirected;
            }
            set
            {
                m_IsRightDirected = value;
            }
        }

        public double StartIndex
        {
            get
            {
                return m_StartIndex;
            }
            set
            {
                m_StartIndex = value;
            }
        }

        public double StopIndex
        {
            get
            {
                return m_StopIndex;
            }
            set
            {
                m_StopIndex = value;
            }
        }

        public string Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                m_Data = value;
            }
        }

        public BusElement()
        {
            Initialze(0, 0, "", 0, true, 0);
        }

        /// <summary>
        /// The single index becomes the start position; the stop position is left at 0.
        /// </summary>
        public BusElement(double index, string data)
        {
            Initialze(index, 0, data, 0, true, 0);
        }
        public BusElement(double stIndex, double spIndex, string data, byte color)
        {
            Initialze(stIndex, spIndex, data, 0, true, color);
        }

        /// <summary>
        /// The integer form leaves Data as an empty string, while the string forms leave the 10-bit
        /// value at 0.
        /// </summary>
        public BusElement(double stIndex, double spIndex, int data10Bit, byte color)
        {
            Initialze(stIndex, spIndex, "", data10Bit, true, color);
        }

        public BusElement(double stIndex, double spIndex, int i10BitValue)
        {
            Initialze(stIndex, spIndex, "", i10BitValue, true, 0);
        }

        /// <summary>
        /// Cells come out as start, stop, text, direction and colour at positions 0 to 4. The
        /// 10-bit and de-scrambled values are not included, and a derived class may override the
        /// row.
        /// </summary>
        public virtual ArrayList GetResultTableArray()
        {
            ArrayList returnArraylist = new ArrayList();
            returnArraylist.Add(m_StartIndex);
            returnArraylist.Add(m_StopIndex);
            returnArraylist.Add(Data);
            returnArraylist.Add(IsRightDirected);
            returnArraylist.Add(ColorIndex);
            return returnArraylist;
        }

        public void Initialze(double stIndex, double spIndex, string strData, int i10BitValue, bool IsRight, byte color)
        {
            m_Data = strData;
            m_StartIndex = stIndex;
            m_StopIndex = spIndex;
            m_IsRightDirected = IsRight;
            m_ColorIndex = color;
            m_10BitValue = i10BitValue;
            m_DeScrambledValue = 0;
        }
    }
}
