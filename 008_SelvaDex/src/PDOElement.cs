/*
 * Models one decoded field of a power data object: its type, raw parameter value, decoded number,
 * text, bit range and bit count. Each element can hold sub-elements, which GetPDOSub_Element
 * searches by the same rules PDOData uses for its element list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

namespace SelvaDex
{
    public class PDOElement
    {
        /// <summary>
        /// The default values ParamValue 0xffffffff and DecValue -1 differ from the field
        /// initializers (0) and mark the placeholder that lookups return when nothing matches.
        /// Callers can test for those values to spot a miss.
        /// </summary>
        public PDOElement()
        {
            PdoType = PDOEnum.Unknown;
            ParamValue = 0xffffffff;
            DecValue = -1.0;
            Desc = "";
        }
        /// <summary>
        /// This is the only constructor that sets BitIndexRange and NumberOfBits, which is what
        /// range-filtered lookups compare against.
        /// </summary>
        public PDOElement(PDOEnum en, UInt32 paramVal, double devVal = 0.0, string str = "", string strBitIndex = "", int iNumBits = 0)
        {
            PdoType = en;
            ParamValue = paramVal;
            DecValue = devVal;
            Desc = str;
            BitIndexRange = strBitIndex;
            NumberOfBits = iNumBits;
        }
        public PDOEnum PdoType = PDOEnum.Unknown;
        public UInt32 ParamValue = 0x0000;
        public double DecValue = 0.00;
        public string Desc = "";
        public string BitIndexRange = "";
        public int NumberOfBits = 0;

        #region pdosubelement
        public List<PDOElement> SubElementList = new List<PDOElement>();
        /// <summary>
        /// Uses the same first-match and substring rules as PDOData.GetPDOElement, and also returns
        /// a fresh default element (ParamValue 0xffffffff, DecValue -1) instead of null.
        /// </summary>
        public PDOElement GetPDOSub_Element(PDOEnum en, string strIndexRange = "")
        {
            PDOElement pdo = new PDOElement();
            foreach (PDOElement item in SubElementList)
            {
                if (item.PdoType == en)
                {
                    if (strIndexRange == "")
                    {
                        return item;
                    }
                    else
                    {
                        if (item.BitIndexRange.Contains(strIndexRange))
                        {
                            return item;
                        }
                    }
                }
            }
            return pdo;
        }
        #endregion pdosubelement
        /// <summary>
        /// Uses the name of the enum passed in, not PdoType, followed by a space and this element's
        /// BitIndexRange.
        /// </summary>
        public string getBitIndex(PDOEnum en)
        {
            return en.DeclaredName() + " " + BitIndexRange;
        }
        /// <summary>
        /// Produces text such as "{type name} ParVal:5 DecVal:2.5", with the raw value printed in
        /// decimal.
        /// </summary>
        public override string ToString()
        {
            string rtnStr = "";
            rtnStr = string.Format("{0} ParVal:{1} DecVal:{2}", PdoType.DeclaredName(), ParamValue, DecValue);

            return rtnStr;
        }
    }
}
