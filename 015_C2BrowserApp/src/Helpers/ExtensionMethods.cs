/*
 * Clones an object graph by binary-serializing it into memory and deserializing a new copy, so
 * every type in the graph must be serializable.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace C2BrowserApp.Helpers
{
    public static class ExtensionMethods
    {
        public static T DeepCopy<T>(this T self)
        {
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, self);
            // Rewinds the stream, since serializing leaves the position at the end, where
            // deserializing would find no data.
            stream.Seek(0L, SeekOrigin.Begin);
            object obj = formatter.Deserialize(stream);
            stream.Close();
            return (T)obj;
        }
    }
}
