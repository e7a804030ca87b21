/*
 * One decoded DPCD main field, holding its enum name, value, description and register address,
 * with subfield entries added after construction. ToString gives the field's DeclaredName text,
 * then ": ", then the decimal value, so a value of 10 ends in ": 10".
 */
using System.Collections.Generic;
using SelvaDex.DPEnum;
using AppFrameWork;

namespace DPAuxDecoder.Models
{
    public class DPCDPldMainEle
    {
        public List<DPCDPldSubEle> PldSubElements { get; private set; }

        public DPCDPldMainEle(Enums.DPCDFieldName field, int value, string description, int address)
        {
            MainFldName = field;
            Value = value;
            Desc = description;
            PldSubElements = new List<DPCDPldSubEle>();
            Addr = address;
        }

        public Enums.DPCDFieldName MainFldName { get; private set; }
        public int Value { get; private set; }
        public string Desc { get; private set; }
        public int Addr { get; private set; }

        public void AddDPCDSubField(DPCDPldSubEle subField)
        {
            // Subfields are kept in the order added, with no check for duplicates.
            this.PldSubElements.Add(subField);
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", this.MainFldName.DeclaredName(), this.Value);
        }
    }
}
