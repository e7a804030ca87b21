/*
 * Finds, decrypts and parses the appconfiguration.bin file into an AppMetadata object. The static
 * fields build up to three candidate paths once, when the class is first used. ReadBinaryFile then
 * picks the first candidate that exists, AES-decrypts its bytes with DecryptData, decodes them as
 * UTF-8 and passes the text to JsonDeserializer. If no candidate exists it throws
 * AppConfigurationException listing the probed paths, while a decryption failure is only logged
 * and becomes a null JSON string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace AppFrameWork
{
    public static class StaticJsonHelper
    {
        /// <summary>
        /// Static initializers run in textual order, so exeDirectory must stay above binFilePath
        /// and pyLibFilePath, which read it.
        /// </summary>
        static string exeDirectory = AppDomain.CurrentDomain.BaseDirectory;
        static string assemblyDirectory = GetAssemblyDirectory();
        static string assemblyBinFilePath = Path.Combine(assemblyDirectory, "appconfiguration.bin");
        static string binFilePath = Path.Combine(exeDirectory, "appconfiguration.bin");
        /// <summary>
        /// May be null when the parent walk fails; FirstExistingFile and DescribeProbedPaths both
        /// skip null or empty entries.
        /// </summary>
        static string pyLibFilePath = GetPythonLibFilePath();

        /// <summary>
        /// Locates the folder that contains the loaded AppFrmWrk assembly. Falls back to the current
        /// app domain base directory if the location cannot be determined (e.g. loaded from a stream).
        /// </summary>
        static string GetAssemblyDirectory()
        {
            // Swallowing errors here keeps the static initializer from failing, which would
            // otherwise make every later use of the class throw TypeInitializationException.
            try
            {
                string loc = typeof(StaticJsonHelper).Assembly.Location;
                if (!string.IsNullOrEmpty(loc))
                {
                    string dir = Path.GetDirectoryName(loc);
                    if (!string.IsNullOrEmpty(dir))
                    {
                        return dir;
                    }
                }
            }
            catch (Exception)
            {
            }
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Probes for the appconfiguration.bin installed alongside the BRIVATRA Python libraries
        /// (two levels up from the EXE folder, under Libraries).
        /// Returns null if the walk runs past the root or the path cannot be built.
        /// </summary>
        static string GetPythonLibFilePath()
        {
            try
            {
                // GetParent returns null at a filesystem root, and each level checks for it so the
                // probe ends with null instead of throwing.
                DirectoryInfo level1 = Directory.GetParent(exeDirectory); // .../BRIVATRA/BRIVATRAApp/<ver>
                if (level1 == null) return null;

                DirectoryInfo level2 = Directory.GetParent(level1.FullName); // .../BRIVATRA/BRIVATRAApp
                if (level2 == null) return null;

                return Path.Combine(level2.FullName, "Libraries", "appconfiguration.bin");
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Reads the application configuration from the first appconfiguration.bin found among:
        /// (1) assembly directory;
        /// (2) base directory — optional override next to the executable;
        /// (3) BRIVATRA/Libraries — sibling of BRIVATRAApp.
        /// </summary>
        public static AppMetadata ReadBinaryFile()
        {
            // FirstExistingFile falls back to the first non-empty candidate even when none exist,
            // so the File.Exists check below is what actually decides. If all candidates are
            // empty, fileName is null and File.Exists(null) is false, so the code throws.
            string fileName = FirstExistingFile(assemblyBinFilePath, binFilePath, pyLibFilePath);
            if (File.Exists(fileName))
            {
                byte[] byteArray = File.ReadAllBytes(fileName);
                byte[] decryptedByteArray = DecryptData(byteArray);
                // A failed decryption gives null here, which is passed on to DeserializeJson
                // unchanged.
                string jsonString = decryptedByteArray == null ? null : System.Text.Encoding.UTF8.GetString(decryptedByteArray);
                JsonDeserializer jsonDeserializer = new JsonDeserializer();
                AppMetadata settings = jsonDeserializer.DeserializeJson(jsonString);
                return settings;
            }
            throw new AppConfigurationException(
                "appconfiguration.bin was not found, so the application configuration could not be read. " +
                "Reinstall the application, or place the file next to the BRIVATRA libraries. Probed: " + DescribeProbedPaths());
        }

        static string DescribeProbedPaths()
        {
            List<string> paths = new List<string>();
            foreach (string p in new[] { assemblyBinFilePath, binFilePath, pyLibFilePath })
            {
                // Removes duplicates. When the assembly sits in the executable's folder,
                // Path.Combine yields the same string whether or not the folder ends in a
                // separator, so that path is listed only once.
                if (!string.IsNullOrEmpty(p) && !paths.Contains(p)) paths.Add(p);
            }
            return string.Join("; ", paths.ToArray());
        }

        /// <summary>
        /// AES-decrypts the appconfiguration.bin payload.
        /// </summary>
        public static byte[] DecryptData(byte[] data)
        {
            try
            {
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = new byte[16];
                    aesAlg.IV = new byte[16];

                    using (MemoryStream mStream = new MemoryStream())
                    {
                        // Disposing the CryptoStream flushes the final block and strips the
                        // padding, which is why ToArray runs only after this using block closes. A
                        // bad key or bad padding throws at that point and is caught below.
                        // MemoryStream.ToArray still works after the stream is closed.
                        using (CryptoStream cStream = new CryptoStream(mStream, aesAlg.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cStream.Write(data, 0, data.Length);
                        }
                        return mStream.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                // The null-conditional call skips logging when no host is set. The label names
                // ReadBinaryFile because that is the caller.
                FWAppObj.FWHost?.WriteToDebugLogger(DebugModeType.DEBUG, "StaticJsonHelper -> ReadBinaryFile", ex);
                return null;
            }
        }

        private static string FirstExistingFile(params string[] candidates)
        {
            string firstProbe = null;
            foreach (string f in candidates)
            {
                if (string.IsNullOrEmpty(f)) continue;
                if (firstProbe == null) firstProbe = f;
                try
                {
                    if (File.Exists(f)) return f;
                }
                catch (Exception) { }
            }
            // Returning a candidate that does not exist, rather than null, still leaves the
            // existence check to the caller.
            return firstProbe;
        }
    }
}
