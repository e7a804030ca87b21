using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// Metadata stored with a trace file (application type, trace file version, test case ...),
    /// saved and read back with the trace through JSONSerializer.
    /// </summary>
    public class TraceFileMetaData
    {
        public Dictionary<MetaDataTyp, object> MetaData { get; set; } = new Dictionary<MetaDataTyp, object>();

        /// <summary>
        /// Stores a value; an existing entry is replaced only when overwrite is true.
        /// </summary>
        public void AddMetaData(MetaDataTyp typ, object value, bool overwrite = true)
        {
            if (!MetaData.ContainsKey(typ) || overwrite)
                MetaData[typ] = value;
        }

        public dynamic GetMetaData(MetaDataTyp typ, out bool isFound)
        {
            isFound = MetaData.TryGetValue(typ, out object value);
            return value;
        }
    }
}
