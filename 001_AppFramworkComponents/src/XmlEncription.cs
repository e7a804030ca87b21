/*
 * Persists objects as XML files, optionally scrambled with a repeating character key. Serialize
 * writes an object to XML in memory and passes it to EncryptFileStream, which stores each byte
 * widened to two bytes. DeSerialize picks which file variant to read, runs DecryptFileStream to
 * rebuild the XML bytes, and deserializes them. The flags set through EncriptXml decide whether
 * both directions scramble or copy bytes unchanged, so files must be read with the same setting
 * they were written with.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using AppFrameWork;
using System.Windows.Forms;
using AppFrameWork.WebAppModels.Thunderbolt;

namespace AppFramworkComponents
{
    public class XmlEncription
    {
        bool bDoNotEncrypt = false;
        bool bDoNotDecrypt = false;
        /// <summary>
        /// Setting this changes the encrypt and decrypt flags together; both start false, so a new
        /// instance encrypts by default.
        /// </summary>
        public bool EncriptXml
        {
            get { return !bDoNotDecrypt; }
            set 
            {
                bDoNotDecrypt = !value;
                bDoNotEncrypt = !value; 
            }
        }

        string EncrytionKey = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// Appended to .xml paths when writing encrypted, and probed first when reading.
        /// </summary>
        string Extenstion = ".BRIVATRACrypt";
        public string EncryptFileStream(MemoryStream oStream,string strOutFile)
        {
            FileStream fStream = new FileStream(strOutFile, FileMode.Create);
            oStream.Position = 0;
            BinaryReader reader = new BinaryReader(oStream);
            // The chunk size only limits how much is read per pass; kPointer carries across
            // chunks, so the output does not depend on it.
            int ulEncryptByteSize = 500;
            BinaryWriter writer = new BinaryWriter(fStream);
            if (bDoNotEncrypt)
            {
                // Length bounds the write because GetBuffer can return unused capacity beyond the
                // data.
                fStream.Write(oStream.GetBuffer(), 0, (int)oStream.Length);
                writer.Close();
                writer.Dispose();

                reader.Close();
                reader.Dispose();

                fStream.Close();
                fStream.Dispose();

                return strOutFile;
            }
            int kPointer = 0;
            while (true)
            {
                byte[] fileStreamEncryptBuffer = reader.ReadBytes(ulEncryptByteSize);
                if (fileStreamEncryptBuffer == null)
                {
                    break;
                }
                if (fileStreamEncryptBuffer.Length == 0)
                {
                    break;
                }
                foreach (byte b in fileStreamEncryptBuffer)
                {

                    // Each plain byte is added to the next key character and stored as a 16-bit
                    // value, so the output is twice the input size; e.g. byte 200 with a key
                    // character of code 100 gives 300, written as 0x2C 0x01 on a little-endian
                    // machine.
                    ushort iEncriebByte = (ushort)(b + EncrytionKey[kPointer % EncrytionKey.Length]);
                    kPointer++;
                    byte[] br = BitConverter.GetBytes(iEncriebByte);
                    fStream.Write(br, 0, br.Length);



                }

            }

            writer.Close();
            writer.Dispose();

            reader.Close();
            reader.Dispose();

            fStream.Close();
            fStream.Dispose();

            return strOutFile;
        }
       
        public MemoryStream DecryptFileStream(string strFileName)
        {
            FileStream fStream = File.Open(strFileName, FileMode.Open);
            BinaryReader reader = new BinaryReader(fStream);
            MemoryStream objmSteamEncription = new MemoryStream();
            if (bDoNotDecrypt)
            {
                objmSteamEncription.Write(reader.ReadBytes((int)reader.BaseStream.Length), 0, (int)(reader.BaseStream.Length));
                reader.Close();
                fStream.Close();
                return objmSteamEncription;
            }
            int kPointer = 0;
            while (true)
            {
                byte[] fileStreamEncryptBuffer = reader.ReadBytes(2);
                if (fileStreamEncryptBuffer == null)
                {
                    break;
                }
                if (fileStreamEncryptBuffer.Length == 0)
                {
                    break;
                }
                // A trailing single byte means an odd-length file; reading stops after the
                // message, and the bytes decoded so far are still returned.
                if (!(fileStreamEncryptBuffer.Length == 2))
                {
                    string message = "error in reading file " + strFileName + ". Buffer unmatched";
                    FWAppObj.FWHost.ShowMessage(message, Helpers.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.OK, 15, false, false, null);
                    break;
                }
                // Rebuilds the value low byte first, matching BitConverter on little-endian hosts;
                // kPointer advances once per pair so key positions line up with the writer.
                ushort iencryptbyte = (ushort)((fileStreamEncryptBuffer[1] << 8) + fileStreamEncryptBuffer[0]);
                // The byte cast keeps the difference modulo 256, which restores the original byte;
                // 300 minus 100 gives 200.
                byte iDecryptByte = (byte)(iencryptbyte - EncrytionKey[kPointer % EncrytionKey.Length]);
                objmSteamEncription.WriteByte(iDecryptByte);
                kPointer++;

            }

            reader.Close();
            reader.Dispose();

            fStream.Close();
            fStream.Dispose();

            return objmSteamEncription;
        }

        public void Serialize(object oObject, string strFile)
        {
            string strOutFile = strFile;



            // Only names ending in .xml, in any case, get the extension added; other names are
            // written encrypted or plain under the given path.
            if (strFile.ToUpper().EndsWith(".XML"))
            {
                if (EncriptXml)
                {
                    strOutFile = strFile + Extenstion;
                }

            }

            // A null object writes nothing and leaves any existing file untouched.
            if (oObject == null)
            {
                return;
            }

            XmlSerializer serializer = new XmlSerializer(oObject.GetType());
            MemoryStream memoryStream = new MemoryStream();
            serializer.Serialize(memoryStream, oObject);



            EncryptFileStream(memoryStream, strOutFile);
            memoryStream.Close();
        }

        public object DeSerialize(string strFile,Type oType)
        {
            string SourceFile = strFile;
            Stream oStream = null;

            // This suffix test is case-sensitive, unlike the .xml test below.
            if (SourceFile.EndsWith(Extenstion))
            {
                if (File.Exists(SourceFile))
                {
                    oStream = DecryptFileStream(SourceFile);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // An encrypted sibling wins over a plain .xml file of the same base name.
                if (File.Exists(strFile + Extenstion))//For backward Compatiblity
                {
                    SourceFile = strFile + Extenstion;
                    oStream = DecryptFileStream(SourceFile);
                    
                }
                else if (strFile.ToUpper().EndsWith(".XML"))
                {
                    
                    // A plain .xml file is read as-is whatever the decrypt flag says.
                    if (File.Exists(strFile))
                    {
                        oStream = File.Open(strFile, FileMode.Open);
                    }
                    else
                    {
                        return null;
                    }


                }
                else
                {
                    // For other names, failures while opening or decoding become a null result
                    // instead of an exception.
                    try
                    {
                        if (bDoNotDecrypt)
                        {
                            oStream = File.Open(strFile, FileMode.Open);
                        }
                        else
                        {
                            
                            SourceFile = strFile;
                            oStream = DecryptFileStream(SourceFile);
                        }
                    }
                    catch (Exception)
                    {

                        return null;
                    }


                }
            }


            XmlSerializer serializer = new XmlSerializer(oType);
            // Needed because DecryptFileStream returns its stream positioned at the end; errors
            // from deserializing are not caught and reach the caller.
            oStream.Position = 0;
            object obj = serializer.Deserialize(oStream);
            oStream.Close();
            oStream.Dispose();

            return obj;
        }

    }
}
