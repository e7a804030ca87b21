/*
 * Describes one configurable field, with its value, display text, units, limits, combo-box choices
 * and sub-fields, and can look up an entry by its field key in the shared UsbPDHelper.metaDataEle
 * list.
 */
namespace SelvaDex
{
    public class MetaDataElements
    {


        /// <summary>
        /// Scans every entry without stopping early, so if keys repeat, the last match wins;
        /// returns null when nothing matches. The instance this is called on is never read.
        /// </summary>
        public MetaDataElements GetMetaDataElement(string field)
        {
            MetaDataElements value = null;

            for (int i = 0; i < UsbPDHelper.metaDataEle.Count; i++)
            {
                if (UsbPDHelper.metaDataEle[i].VifFieldEnum == field)
                {
                    value = UsbPDHelper.metaDataEle[i];
                }
            }
            return value;
        }

        #region data_member

        public string VifFieldEnum { get; set; }
        public int VifFieldType { get; set; }
        public string VifFieldValue { get; set; }
        public string DisplayString { get; set; }
        public string Units { get; set; }
        public string MinValue { get; set; }
        public string MaxValue { get; set; }
        public string[] ComboBoxEntries { get; set; }
        public string[] SubFields { get; set; }

        #endregion data_member
    }
}
