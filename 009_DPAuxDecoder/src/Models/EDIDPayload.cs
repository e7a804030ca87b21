/*
 * Represents one decoded EDID field as a tree node holding its value, description, byte range and
 * display texts. Child fields go in SubFlds; UpdateSubFld appends to them and
 * GetEDIDPayloadDetails lists them.
 */
using System.Collections.Generic;
using SelvaDex.DPEnum;

namespace DPAuxDecoder.Models
{
    public class EDIDPayload
    {
        #region Constructor
        public EDIDPayload(Enums.I2CFieldId field,int value, string description,int address
            ,int stBy,int spBy,string fldNameDisp,string dataDesc, int byteCnt=-1)
        {
            FldName = field;
            Value = value;
            Desc = description;
            Addr = address;
            StAddr = stBy;
            EndAddr = spBy;
            // byteCnt is -1 when the caller leaves it out.
            BytCnt = byteCnt;
            // The end byte is listed first; stBy 8 and spBy 9 give "[9:8]B".
            ByteRangeDesc = string.Format("[{0}:{1}]B", spBy, stBy) ;
            FldNameDisp = fldNameDisp;
            DataDesc = dataDesc;
            // Each node starts with an empty child list, so UpdateSubFld can append right away.
            SubFlds = new List<EDIDPayload>();
        }
        #endregion

        #region Properties
        public Enums.I2CFieldId FldName { get; private set; }

        public int Value { get; private set; }

        public string Desc { get; private set; }

        public int Addr { get; private set; }
        
        public int  StAddr { get; private set; }
        
        public int  EndAddr { get; private set; }
       
        public int BytCnt { get; private set; }

        /// <summary>
        /// Unlike the other properties, SubFlds has a public setter, so a caller can replace the
        /// whole child list.
        /// </summary>
        public List<EDIDPayload> SubFlds { get; set; }

        public string ByteRangeDesc { get;private set;}

        public string FldNameDisp { get; private set; }

        public string DataDesc { get; private set; }
        #endregion

        #region Methods: Add/Update
        public void UpdateSubFld(EDIDPayload fld)
        {
            SubFlds.Add(fld);
        }

        public void UpdateSubFld(List<EDIDPayload> flds)
        {
            SubFlds.AddRange(flds);
        }
        #endregion
    }
}
