/*
 * Plain mutable records that describe a register and its sub-fields. Every string starts empty and
 * the sub-field list starts empty.
 */
using System.Collections.Generic;

namespace DPAuxDecoder.Models
{
    public class RegisterMetaData
    {
        public string FieldName = "";
        public string Address = "";
        public string Description = "";
        public string MainFldNameManip = "";
        public List<SubField> SubFields = new List<SubField>();
        public string DPCDRev = "";
    }

    public class SubField
    {
        public override string ToString()
        {
            // Joins the name, byte description and bit description with a colon and a space.
            return this.SubFieldName + ": " + this.ByteDescription + ": " + this.BitDescription;
        }

        public string SubFieldName = "";
        public string BitDescription = "";
        public int FieldType = 0;
        public int DefaultValue = 0;
        public string Units = "";
        public int MinValue = 0;
        public int MaxValue = 0;
        public string Multipliers = "";
        /// <summary>
        /// The only reference field left null until a caller assigns it.
        /// </summary>
        public Dictionary<string, string> ComboBoxEntries;
        public string ByteDescription = "";
        public string SubFldNameManip = "";
        public string DPCDRev = "";
    }
}
