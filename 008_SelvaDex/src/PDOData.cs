/*
 * Groups the decoded elements of one power data object with its description, raw 32-bit word and
 * byte count, and finds elements by type and optional bit range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvaDex
{
    public class PDOData
    {
        public PDOData(string desc = "")
        {
            ElementList = new List<PDOElement>();
            PdoDesc = desc;
            PdoRawData = 0x0000;
            ByteCount = 0x00;
        }
        public List<PDOElement> ElementList = new List<PDOElement>();
        public string PdoDesc = "";
        public UInt32 PdoRawData = 0x0000;
        public int ByteCount = 0x00;

        /// <summary>
        /// Returns the first element of the given type; if strIndexRange is given, the element's
        /// BitIndexRange must also contain it as a substring, so "3" also matches "31:30". When
        /// nothing matches, the result is a new default PDOElement rather than null, with
        /// ParamValue 0xffffffff and DecValue -1.
        /// </summary>
        public PDOElement GetPDOElement(PDOEnum en, string strIndexRange = "")
        {
            PDOElement pdo = new PDOElement();
            foreach (PDOElement item in ElementList)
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
    }
}
