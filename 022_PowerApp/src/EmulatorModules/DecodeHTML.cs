/*
 * Reads a capability report that may be encrypted and extracts table rows into HTML_TableValues
 * lists for a sink or a source. Each Init method loads the file, decrypts it with Decrypt (Base64
 * then TripleDES) and cuts the text into tables with SplitString. It then picks the table holding
 * a marker caption, splits that table into rows and cells, and parses numbers from fixed cell
 * positions. Slicing works on literal tag strings rather than a parsed document. Results go into
 * the shared mTableValues, which is replaced at the start of each call, and any parsing error is
 * logged and yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using HtmlAgilityPack;
using System.IO;
using SelvaDex;

namespace PowerApp.EmulatorModules
{
    public class DecodeHTML
    {
        /// <summary>
        /// Each Init call assigns a new list, so a list returned earlier is not changed by a later
        /// call.
        /// </summary>
        private List<HTML_TableValues> mTableValues = null;
        private const string LICENSE_DN_ENCRIPTION = "YOUR_ENCRYPTION_KEY";

        /// <summary>
        /// Parses the table whose text contains "Sink Cap.". Each row needs at least three cells or
        /// the whole call returns null. Cell 0, such as "5V", gives Voltage_Min 5 (0 when there is
        /// no V), and cells 1 and 2 give maximum voltage and current. Every row gets power 0 and
        /// type FIXED.
        /// </summary>
        public List<HTML_TableValues> InitSinkDecoding(string htmlFilePath)
        {
            try
            {
                mTableValues = new List<HTML_TableValues>();

                string ss = File.ReadAllText(htmlFilePath);
                string DecryptedValue = ss;
                try
                {
                    DecryptedValue = Decrypt(ss, true, LICENSE_DN_ENCRIPTION);
                }
                catch (Exception exce) { }
                string startWord = "<table";
                string endWord = "</table>";
                List<string> splitHTML = SplitString(DecryptedValue, startWord, endWord);
                string sinkCapTable = "";
                // There is no break, so when several tables match the last one wins. When none
                // matches, sinkCapTable stays empty and an empty list is returned.
                foreach (string s in splitHTML)
                {
                    if (s.Contains("Sink Cap."))
                    {
                        sinkCapTable = s;
                    }
                }

                startWord = "<tr>";
                endWord = "</tr>";
                splitHTML = SplitString(sinkCapTable, startWord, endWord);

                startWord = "<td>";
                endWord = "</td>";
                List<List<string>> splitTableData = new List<List<string>>();
                foreach (string s in splitHTML)
                {
                    splitTableData.Add(SplitString(s, startWord, endWord));
                }
                foreach (List<string> ls in splitTableData)
                {
                    // Rows with no <td> cells, such as a header row made of other tags, are
                    // skipped.
                    if (ls.Count > 0)
                    {
                        int Voltage_Min = 0;
                        if (ls[0].Contains("V"))
                            Voltage_Min = Convert.ToInt16(ls[0].Replace("V", ""));

                        double Voltage_Max = Convert.ToDouble(ls[1]);
                        double Ampere_Max = Convert.ToDouble(ls[2]);

                        mTableValues.Add(new HTML_TableValues(Voltage_Min, Voltage_Max, Ampere_Max, 0,PowerSupplyType.FIXED));
                    }
                 }
            }

            catch (Exception ex)
            {
                Logger.WriteLog("DecodeHTML", "InitSinkDecoding(string htmlFilePath)", ex.Message);
                UsbPDHelper.WriteDebugLog("PacketConfiguration : EloadPatternConfiguration() -> ", ex);
                return null;
            }
            return mTableValues;
        }

        /// <summary>
        /// Uses the same table search as InitSourceDecoding, but Decrypt failures are not caught,
        /// so an unencrypted file makes it return null. Every row is parsed one way: token 2 of
        /// cell 0 gives voltage and token 3 gives current, each read as a single number, and cell 1
        /// gives power.
        /// </summary>
        public List<HTML_TableValues> InitSourceDecoding_OLD(string htmlFilePath)
        {
            try
            {
                mTableValues = new List<HTML_TableValues>();
                
                string ss = File.ReadAllText(htmlFilePath);
                string DecryptedValue = Decrypt(ss, true, LICENSE_DN_ENCRIPTION);
                string startWord = "<table";
                string endWord = "</table>";
                List<string> splitHTML = SplitString(DecryptedValue, startWord, endWord);
                string sinkCapTable = "";
                foreach (string s in splitHTML)
                {
                    if (s.Contains("OCP (A)"))
                    {
                        sinkCapTable = s;
                    }
                }

                startWord = "<tr>";
                endWord = "</tr>";
                splitHTML = SplitString(sinkCapTable, startWord, endWord);

                startWord = "<td>";
                endWord = "</td>";
                List<List<string>> splitTableData = new List<List<string>>();
                foreach (string s in splitHTML)
                {
                    splitTableData.Add(SplitString(s, startWord, endWord));
                }

                foreach (List<string> ls in splitTableData)
                {
                    PowerSupplyType type = PowerSupplyType.FIXED;

                    if (ls.Count > 0)
                    {
                        // A cell naming both ends up as SPR_PPS because PPS is checked second; a
                        // cell naming neither stays FIXED.
                        if (ls[0].Contains("Fixed")) type = PowerSupplyType.FIXED;
                        if (ls[0].Contains("PPS"))   type = PowerSupplyType.SPR_PPS;

                        double voltage  = 0;
                        double ampere   = 0;

                        string[] currentPDOS = ls[0].Split();

                        if (currentPDOS.Length > 0)
                        {
                         if (currentPDOS[2].Contains("V"))
                          {
                              currentPDOS[2] = currentPDOS[2].Replace("V", "");
                              voltage = Convert.ToDouble(currentPDOS[2]);
                          }
                          
                          if (currentPDOS[3].Contains("A"))
                          {
                              currentPDOS[3] = currentPDOS[3].Replace("A", "");
                              ampere = Convert.ToDouble(currentPDOS[3]);
                          }                          
                        }

                        double power = Convert.ToDouble(ls[1]);
                        mTableValues.Add(new HTML_TableValues(0, voltage, ampere, power, type));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("DecodeHTML", "InitSourceDecoding_OLD(string htmlFilePath)", ex.Message);
                UsbPDHelper.WriteDebugLog("PacketConfiguration : EloadPatternConfiguration() -> ", ex);
                return null;
            }
            return mTableValues;
        }

        /// <summary>
        /// Parses the table containing "OCP (A)" and falls back to the raw text when decryption
        /// fails. Cell 0 is split on whitespace and read by position. For a fixed row, "1 Fixed 9V
        /// 3A" gives voltage 9 and current 3. For a PPS row, "2 PPS (3.3~11V) 3A" gives minimum
        /// 3.3, maximum 11 and current 3, and uses the six-argument constructor. Cell 1 is the
        /// power in both cases.
        /// </summary>
        public List<HTML_TableValues> InitSourceDecoding(string htmlFilePath)
        {
            try
            {
                mTableValues = new List<HTML_TableValues>();


                string ss = File.ReadAllText(htmlFilePath);
                string DecryptedValue =ss;
                
                try
                {
                    DecryptedValue = Decrypt(ss, true, LICENSE_DN_ENCRIPTION);
                }
                catch(Exception exce) { }
                string startWord = "<table";
                string endWord = "</table>";
                List<string> splitHTML = SplitString(DecryptedValue, startWord, endWord);
                string sinkCapTable = "";
                foreach (string s in splitHTML)
                {
                    if (s.Contains("OCP (A)"))
                    {
                        sinkCapTable = s;
                    }
                }

                startWord = "<tr>";
                endWord = "</tr>";
                splitHTML = SplitString(sinkCapTable, startWord, endWord);

                startWord = "<td>";
                endWord = "</td>";
                List<List<string>> splitTableData = new List<List<string>>();
                foreach (string s in splitHTML)
                {
                    splitTableData.Add(SplitString(s, startWord, endWord));
                }

                foreach (List<string> ls in splitTableData)
                {
                    PowerSupplyType type = PowerSupplyType.FIXED;

                    if (ls.Count > 0)
                    {
                        if (ls[0].Contains("Fixed")) type = PowerSupplyType.FIXED;
                        if (ls[0].Contains("PPS"))   type = PowerSupplyType.SPR_PPS;

                        double voltage  = 0;
                        double min_voltage = 0;
                        double max_voltage = 0;
                        double ampere   = 0;

                        double power = 0;

                        if (type == PowerSupplyType.FIXED)
                        {
                            // Split() with no arguments splits on any whitespace and keeps empty
                            // entries, so doubled spaces shift the token positions read below.
                            string[] currentPDOS = ls[0].Split();

                            if (currentPDOS.Length > 0)
                            {
                                if (currentPDOS[2].Contains("V"))
                                {
                                    currentPDOS[2] = currentPDOS[2].Replace("V", "");
                                    voltage = Convert.ToDouble(currentPDOS[2]);
                                }
                             
                                if (currentPDOS[3].Contains("A"))
                                {
                                    currentPDOS[3] = currentPDOS[3].Replace("A", "");
                                    ampere = Convert.ToDouble(currentPDOS[3]);
                                }
                            }
                            power = Convert.ToDouble(ls[1]);
                            mTableValues.Add(new HTML_TableValues(0, voltage, ampere, power, type));
                        }
                       
                        // type holds a single value, so only one of the two branches runs per row.
                        if (type == PowerSupplyType.SPR_PPS )
                        {
                            string[] ppsPDOS = ls[0].Split();

                            if (ppsPDOS.Length > 0)
                            {
                                if (ppsPDOS[2].Contains("V"))
                                {
                                    ppsPDOS[2] = ppsPDOS[2].Replace("V", "");
                                    ppsPDOS[2] = ppsPDOS[2].Replace("(", "");
                                    ppsPDOS[2] = ppsPDOS[2].Replace(")", "");
                                    // Removing the V and the brackets leaves "3.3~11", which the
                                    // tilde splits into minimum and maximum.
                                    string[] list = ppsPDOS[2].Split('~');
                                    if (list.Length > 0)
                                    {
                                        min_voltage = Convert.ToDouble(list[0]);
                                        max_voltage = Convert.ToDouble(list[1]);
                                    }

                                }
                                
                                if (ppsPDOS[3].Contains("A"))
                                {
                                    ppsPDOS[3] = ppsPDOS[3].Replace("A", "");
                                    ampere = Convert.ToDouble(ppsPDOS[3]);
                                }
                            }
                            power = Convert.ToDouble(ls[1]);
                            mTableValues.Add(new HTML_TableValues(0, min_voltage, max_voltage, ampere, power, type));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("DecodeHTML", "InitSourceDecoding(string htmlFilePath)", ex.Message);
                UsbPDHelper.WriteDebugLog("PacketConfiguration : EloadPatternConfiguration() -> ", ex);
                return null;
            }
            return mTableValues;
        }

        /// <summary>
        /// Cuts out every span from startWord to endWord, pairing the i-th start with the i-th end
        /// by order, and strips the tag strings from each span. Example:
        /// "&lt;td&gt;5V&lt;/td&gt;&lt;td&gt;20&lt;/td&gt;" yields "5V" and "20". "&lt;table" has
        /// no closing bracket, so table spans keep the tag's attributes and "&gt;" at the front,
        /// which the Contains checks tolerate. An empty input returns an empty list.
        /// </summary>
        List<string> SplitString(string fullString, string startWord, string endWord)
        {
            List<string> splitString = new List<string>();
            List<int> startIndices = new List<int>();

            int index = 0;
            while (true)
            {
                index = fullString.IndexOf(startWord, index);
                if (index == -1)
                {
                    break;
                }
                startIndices.Add(index);
                // The search resumes after each match, so overlapping occurrences are not counted.
                index += startWord.Length;
            }

            List<int> endIndices = new List<int>();

            index = 0;
            while (true)
            {
                index = fullString.IndexOf(endWord, index);
                if (index == -1)
                {
                    break;
                }
                endIndices.Add(index);
                index += endWord.Length;
            }

            // Unequal counts show a message box and return null; a caller that then iterates the
            // result throws, and its catch returns null.
            if (startIndices.Count != endIndices.Count)
            {
                MessageBox.Show("Miss match of Table index", "Error Decoding Data", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            for (int i = 0; i < endIndices.Count; i++)
            {
                // The length runs through the end tag so the span includes both tags before they
                // are stripped. For "<td>5V</td>" starting at 0 with the end tag at 6, this is 6 -
                // 0 + 5 = 11.
                int splitLength = endIndices[i] - startIndices[i] + endWord.Length;
                string st = fullString.Substring(startIndices[i], splitLength);
                st = st.Replace(startWord, "");
                st = st.Replace(endWord, "");
                splitString.Add(st);
            }
            return splitString;
        }


        /// <summary>
        /// Mirrors Decrypt. The UTF-8 text is encrypted with TripleDES in ECB mode with PKCS7
        /// padding and returned as Base64. When useHasing is true, the MD5 hash of Key becomes the
        /// 16-byte key; otherwise the key's raw UTF-8 bytes are used.
        /// </summary>
        private string Encrypt(string ToEncrypt, Boolean useHasing, string Key)
        {
            byte[] keyArray;
            byte[] encryptedArray;

            byte[] encoderArray = UTF8Encoding.UTF8.GetBytes(ToEncrypt);
            if (useHasing == true)
            {
                MD5CryptoServiceProvider md5Hashing = new MD5CryptoServiceProvider();
                keyArray = md5Hashing.ComputeHash(UTF8Encoding.UTF8.GetBytes(Key));
                md5Hashing.Clear();
            }
            else
                keyArray = UTF8Encoding.UTF8.GetBytes(Key);
            TripleDESCryptoServiceProvider objectDES = new TripleDESCryptoServiceProvider();

            objectDES.Key = keyArray;
            objectDES.Mode = CipherMode.ECB;
            objectDES.Padding = PaddingMode.PKCS7;
            ICryptoTransform iCryptoTransform = objectDES.CreateEncryptor();
            encryptedArray = iCryptoTransform.TransformFinalBlock(encoderArray, 0, encoderArray.Length);
            objectDES.Clear();

            return Convert.ToBase64String(encryptedArray, 0, encryptedArray.Length);
        }

        /// <summary>
        /// Base64-decodes the text first, so non-Base64 input throws before any key work. With
        /// useHasing, the MD5 of the key's UTF-8 bytes forms the 16-byte TripleDES key, and mode,
        /// padding and key must match Encrypt for the text to come back. Transform errors are
        /// logged and rethrown to the caller.
        /// </summary>
        private string Decrypt(string cypherString, bool useHasing, string key)
        {
            byte[] keyArray;
            byte[] toEncryptArray = Convert.FromBase64String(cypherString);

            if (useHasing == true)
            {
                MD5CryptoServiceProvider md5Hashing = new MD5CryptoServiceProvider();
                keyArray = md5Hashing.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                md5Hashing.Clear();
            }
            else
                keyArray = UTF8Encoding.UTF8.GetBytes(key);
            TripleDESCryptoServiceProvider objectDES = new TripleDESCryptoServiceProvider();

            objectDES.Key = keyArray;
            objectDES.Mode = CipherMode.ECB;
            objectDES.Padding = PaddingMode.PKCS7;
            ICryptoTransform iCryptoTransform = objectDES.CreateDecryptor();
            try
            {
                byte[] result = iCryptoTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                objectDES.Clear();
                return UTF8Encoding.UTF8.GetString(result, 0, result.Length);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("DecodeHTML", "Decrypt(string cypherString, bool useHasing)", ex.Message);
                throw ex;
            }
        }
    }
}
