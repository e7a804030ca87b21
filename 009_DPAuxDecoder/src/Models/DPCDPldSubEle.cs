/*
 * Immutable record of one decoded bit-field within a DPCD register: its field id, display name,
 * raw value, description, register address and bit range.
 */
using SelvaDex.DPEnum;
using System;

namespace DPAuxDecoder.Models
{
    public class DPCDPldSubEle
    {
        #region Constructor
        public DPCDPldSubEle(Enums.DPCDSubFields field
            ,string fldDispName,int value, string description,int address
            , int stBit, int spBit)
        {
            SubFldName = field;
            Value = value;
            Desc = description;
            Addr = address;
            StBit = stBit;
            EndBit = spBit;
            SubFldDispName = fldDispName;
            // The end bit is listed first; stBit 0 and spBit 3 give "[3:0]b".
            BitRangeDesc = string.Format("[{0}:{1}]b", spBit, stBit);
        }

        /// <summary>
        /// Empty marker that DPCDPayload.GetSubEle returns on a miss. The -1 values let callers
        /// detect absence by testing Value.
        /// </summary>
        public DPCDPldSubEle()
        {
            Value = -1;
            Addr = -1;
            StBit = -1;
            EndBit = -1;
        }
        #endregion

        #region Properties
        public Enums.DPCDSubFields SubFldName { get; private set; } 

        public string SubFldDispName { get; private set; }

        public int Value { get; private set; }

        public string Desc { get; private set; }

        public int Addr { get; private set; }

        public int StBit { get; private set; }

        public int EndBit { get; private set; }

        public string BitRangeDesc { get; private set; }
        #endregion

        #region Object Override
        public override string ToString()
        {
            return String.Format("{0}: {1}", SubFldName, Value);
        }

        #endregion
    }
}
