/*
 * Saves and loads objects with data contract serialization. SerializeData and DeserializeData
 * write and read files through DataContractSerializer, which produces XML. They catch every
 * exception, log it through FWAppObj.FWHost and report failure as false or null. Serialize and
 * Deserialize convert to and from UTF-8 JSON text with DataContractJsonSerializer and let
 * exceptions reach the caller. Both serializers are built from a runtime type, so reading needs
 * the type that was written.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace AppFrameWork
{
	public static class JSONSerializer
	{
        public static bool SerializeData(object serObj, string saveLocation)
        {
            bool bRetVal = true;
            try
            {
                // A null object writes nothing and the method still returns true.
                if (serObj != null)
                {
                    // Path.Combine with a single argument returns that path unchanged.
                    saveLocation = System.IO.Path.Combine(saveLocation);
                    DataContractSerializer jsonFormatter = new DataContractSerializer(serObj.GetType());
                    // For an existing file the old content is cleared (FileMode.Create) and the new
                    // XML replaces it. A later DeserializeData reads the file from its start.
                    FileMode fMode = FileMode.Create;
                    using (FileStream file = File.Open(saveLocation, fMode))
                    {
                        jsonFormatter.WriteObject(file, serObj);
                        file.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "SerializerDeserializer : Serialize(): " + ex, DebLogIdentifier.NONE);
            }
            return bRetVal;
        }


        /// <summary>
        /// Returns null instead of throwing when the file cannot be opened or its content does not
        /// match tObjTy; the exception goes to the debug log.
        /// </summary>
        public static object DeserializeData(string captureFilePath, Type tObjTy)
        {
            object cDataObj = null;
            try
            {
                DataContractSerializer deserializer = new DataContractSerializer(tObjTy);
               
                object obj;
                using (FileStream file = File.Open(captureFilePath, FileMode.Open))
                {
                    obj = deserializer.ReadObject(file);
                }
                if (obj != null)
                    cDataObj = obj;
            }
            catch (Exception ex)
            {
                cDataObj = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "SerializerDeserializer : Deserialize(): " + ex, DebLogIdentifier.NONE);

            }
            return cDataObj;
        }

        /// <summary>
        /// JSON text of the object (DataContractJsonSerializer, as TCPIPCommand writes commands).
        /// </summary>
        public static string Serialize(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // obj must not be null, because its runtime type selects the contract.
                new System.Runtime.Serialization.Json.DataContractJsonSerializer(obj.GetType()).WriteObject(ms, obj);
                return System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static object Deserialize(Type type, string json)
        {
            // UTF-8 here matches the encoding Serialize decodes with.
            using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(json)))
                return new System.Runtime.Serialization.Json.DataContractJsonSerializer(type).ReadObject(ms);
        }
	}
}
