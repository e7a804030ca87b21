/*
 * Holds one report table, which has a main title, two unit strings, column titles, and row titles
 * that are kept index-paired with rows of string values. WriteToStream saves it as a text file,
 * and LoadFromStream reads the same format back through AddData. The file starts with key=value
 * header lines, then a DATA_SETS=BEGIN line, then one "RowTitle=title,v1,v2" line per row. By
 * default the file lives in a Table folder under the app report path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AppFramworkComponents.ReportModuleObj
{
    public class TablePlot
    {
        public string TableMainTitle = "";
        public string Type = "";
        public string Unit = "";
        public string UnitY = "";
       
        public List<string> lRowTitle = new List<string>();
        public List< string> lColumnTitle = new List<string>();
        public List< List< string >> lValues = new List< List< string >>();

        public void PopulateTableFromCSV()
        {

        }

        /// <summary>
        /// The caller's list object is stored itself, so later changes made through that reference
        /// show up in the table.
        /// </summary>
        public void AddColumnHeader(List<string> lColumnHeader)
        {
            lColumnTitle = lColumnHeader;
        }

        /// <summary>
        /// When strSetting is already a row title, its values are replaced at the same index;
        /// otherwise the values are appended and the title (empty when none is given) is added to
        /// lRowTitle, so lValues[i] pairs with lRowTitle[i].
        /// </summary>
        public void AddData(string strSetting, List<string> lValuesToInsert)
        {
            // Both lists are replaced together, so existing values cannot be left without matching
            // titles.
            if (lRowTitle == null)
            {
                lRowTitle = new List<string>();
                lValues = new List<List<string>>();
            }
            if (!string.IsNullOrEmpty(strSetting))
            {
                if (!lRowTitle.Contains(strSetting))
                {
                    lRowTitle.Add(strSetting);
                    lValues.Add(lValuesToInsert);
                }
                else
                {
                    // IndexOf gives the first matching title, so a repeated title replaces that
                    // row in place instead of adding another. Empty titles never reach this
                    // branch, so each one adds a new row.
                    int nPos = lRowTitle.IndexOf(strSetting);
                    lValues[nPos] = lValuesToInsert;
                }
            }
            else
            {
                lRowTitle.Add("");
                lValues.Add(lValuesToInsert);
            }
        }

        public void LoadFromStream(string strTableFileName)
        {
            StreamReader fConfigFile = null;
            // A bare name such as "Sales" resolves to ReportPath\Table\Sales.csv. A name
            // containing a slash or backslash is used as given.
            string strReportPath = Path.Combine(AppFrameWorkHelper.GetAppReportPath(), "Table");
            string strReportFileName = strReportPath + "\\" + strTableFileName + ".csv";
            if (strTableFileName.Contains("\\") || strTableFileName.Contains("/"))
            {
                strReportFileName = strTableFileName;
            }

            // A doubled extension is trimmed back. "Sales.csv" becomes "Sales.csv.csv", and
            // cutting the last 8 characters and appending ".csv" gives "Sales.csv".
            if (strReportFileName.ToUpper().EndsWith(".CSV.CSV"))
                strReportFileName = strReportFileName.Substring(0,strReportFileName.Length - 8)  + ".csv";
            try
            {
                // A missing file leaves the table as it was and shows no message.
                if (File.Exists(strReportFileName))
                {
                    fConfigFile = new StreamReader(strReportFileName);
                    bool bTableData = false;
                    while (fConfigFile.Peek() != -1)
                    {
                        string strLine = fConfigFile.ReadLine();
                        if (bTableData == false)
                        {
                            // Header keys are trimmed and compared without regard to case, so the
                            // mixed-case keys WriteToStream writes are read back. Lines without
                            // '=' are ignored, and any text after a second '=' is dropped.
                            string [] strTokens = strLine.Split('=');
                            if (strTokens.Length >= 2)
                            { 

                                if (strTokens[0].ToUpper().Trim() == "UNIT")
                                    Unit = strTokens[1].Trim();
                                if (strTokens[0].ToUpper().Trim() == "UNITY")
                                    UnitY = strTokens[1].Trim();
                                if (strTokens[0].ToUpper().Trim() == "MAIN_TITLE")
                                    TableMainTitle = strTokens[1].Trim();
                                if (strTokens[0].ToUpper().Trim() == "COLUMN_TITLE")
                                    lColumnTitle = strTokens[1].Split(',').ToList<string>();
                                if (strTokens[0].ToUpper().Trim() == "DATA_SETS")
                                {
                                    // After BEGIN, every later line is treated as data, because no
                                    // end marker is checked.
                                    if (strTokens[1].ToUpper().Trim() == "BEGIN")
                                        bTableData = true;
                                }

                            }
                        }
                        else
                        {
                            //RowTitle=1, 34354.25, 1423.64
                            string[] strDataSets = strLine.Split(',');
                            // "RowTitle=A,1,2" splits into three fields. The first gives the title
                            // "A" and the rest, "1" and "2", become the values. A blank line has
                            // only one field and gets the message instead.
                            if (strDataSets.Length >= 2)
                            {
                                List<string> lstDataSets = strDataSets.ToList<string>();
                                lstDataSets.RemoveAt(0);       
                                // The second piece of the split on "RowTitle=" is taken. A first
                                // field without that prefix throws here, the catch below shows its
                                // message, and reading stops with the rows loaded so far.
                                AddData(strDataSets[0].Split(new string []{"RowTitle="}, StringSplitOptions.None)[1], lstDataSets);
                            }
                            else
                            {
                                AppFrameWork.FWAppObj.FWHost.ShowMessage("Table Data field less than 2 values. Corrupted data found in" + strReportFileName);
                            }
                        }
                    }
                }

            }
            catch (System.Exception)
            {
                // Any failure keeps whatever header and rows were read before it.
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Error in Creating Table in " + strReportFileName);
            }
            finally
            {
                if (fConfigFile != null)
                    fConfigFile.Close();
            }
        }

        public string WriteToStream(string strTableFileName)
        {
            StreamWriter fConfigFile = null;
            string strReportPath = Path.Combine(AppFrameWorkHelper.GetAppReportPath(), "Table");
            // Only the default Table folder is created. For an explicit path, its folder is not
            // created.
            Directory.CreateDirectory(strReportPath);
            string strReportFileName = strReportPath + "\\" + strTableFileName + ".csv";
                if (strTableFileName.Contains("\\")|| strTableFileName.Contains("/"))
            {
                    strReportFileName = strTableFileName;
                }
            try
            {
                fConfigFile = new StreamWriter(strReportFileName);
                if (!Directory.Exists(strReportPath))
                {
                    Directory.CreateDirectory(strReportPath);
                }


                AppFramworkComponents.DebugConsole.FWDebug.Print("Writing Header\n");
                // The header keys match the ones LoadFromStream looks for. COLUMN_TITLE is written
                // only when there are titles.
                fConfigFile.WriteLine("Unit=" + Unit);
                fConfigFile.WriteLine("UnitY=" + UnitY);
                fConfigFile.WriteLine("Main_Title=" + TableMainTitle);
                if (lColumnTitle != null && lColumnTitle.Count > 0)
                {

                    fConfigFile.Write("COLUMN_TITLE=");
                    for (int nPointData = 0; nPointData < lColumnTitle.Count; nPointData++)
                    {
                        fConfigFile.Write(lColumnTitle[nPointData]);
                        if (nPointData != lColumnTitle.Count - 1)
                            fConfigFile.Write(",");
                    }
                    fConfigFile.WriteLine();

                }
                AppFramworkComponents.DebugConsole.FWDebug.Print("Writing data sets\n");
                fConfigFile.WriteLine("DATA_SETS=BEGIN");
                // Rows with no title, or with an index past the end of lRowTitle, are written with
                // an empty title. A null title is also set to "" in the list itself.
                for (int nSetting = 0; nSetting < lValues.Count; nSetting++)
                {
                    if (lRowTitle != null)
                    {
                        if (lRowTitle.Count > nSetting)
                        {
                            if (lRowTitle[nSetting] == null)
                                lRowTitle[nSetting] = "";
                            fConfigFile.Write("RowTitle=" + lRowTitle[nSetting] + ",");
                        }
                        else
                        {
                            fConfigFile.Write("RowTitle=,");
                        }


                    }
                    // A row with no values is written as "RowTitle=title,". When read back, that
                    // splits into two fields, so it returns as one empty value.
                    for (int nPointData = 0; nPointData < lValues[nSetting].Count; nPointData++)
                    {
                        // Line breaks inside a value are replaced by spaces, so each row stays on
                        // one line.
                        fConfigFile.Write(lValues[nSetting][nPointData].ToString().Replace("\r\n", " "));
                        if (nPointData != lValues[nSetting].Count - 1)
                            fConfigFile.Write(",");
                    }
                    fConfigFile.WriteLine();
                }
                AppFramworkComponents.DebugConsole.FWDebug.Print("Complete writing\n");
            }

            catch (System.Exception)
            {
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Error in Writing Table to file " + strReportFileName);
            }
            finally
            {
                if (fConfigFile != null)
                    fConfigFile.Close();
            }
            // The resolved path is returned even when writing failed and the error message was
            // shown.
            return strReportFileName;
        }

    }
}
