/*
 * Converts a TCPIPCommand to and from JSON text using DataContractJsonSerializer and UTF-8. The
 * server deserializes each received request with Deserialize and dispatches on the first Command
 * element, and SerializeCommand produces matching text for a sender.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;

namespace AppFrameWork.TCPIPServer
{
    public class TCPIPCommand
    {
        /// <summary>
        /// Elements are untyped objects, and the server treats the first as the command name.
        /// </summary>
        public List<object> Command;
        public static string SerializeCommand(TCPIPCommand oCommand)
        {
            DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(TCPIPCommand));
            using (MemoryStream ms = new MemoryStream())
            {
                jsonSerializer.WriteObject(ms, oCommand);
                return Encoding.UTF8.GetString(ms.ToArray());

            }
        }
        public static TCPIPCommand Deserialize(string strRecieve)
        {
            DataContractJsonSerializer jsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(TCPIPCommand)); using (MemoryStream ms = new MemoryStream())
            {
                byte[] data = Encoding.UTF8.GetBytes(strRecieve);
                ms.Write(data, 0, data.Length);
                ms.Position = 0;

                // Invalid or truncated JSON makes ReadObject throw rather than return null.
                return jsonSerializer.ReadObject(ms) as TCPIPCommand;

            }

        }
    }
}
