/*
 * Builds PDF test reports from the shared result store through one ReportModule_PDF writer held by
 * FWReporter. A normal report runs CreateNewReport to set margins, fonts and the page header, then
 * GenerateResultTable for the summary table, GenerateReport for one section per tested result, and
 * CompleteAndViewReport to save report.pdf and open it. The stress-test path mirrors this with the
 * Stress methods and saves to a file named from the PVT condition. Summary-table column widths
 * come from GetHeaders, which merges sizes from ReportConfig with defaults and scales them to a
 * width budget. The Create methods replace the writer, so they are called first to give each
 * report a fresh writer with its page setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using AppFrameWork;
using AppFrameWork.WebAppModels.Thunderbolt;
using AppFramworkComponents;
using AppFramworkComponents.TestConditionsObj;

namespace AppFramworkComponents.ReportModuleObj
{
    /// <summary>
    /// Column description for the summary table: heading text plus a width in the same units as
    /// FWReporter's 100-unit budget; GetHeaders may shrink Size in place.
    /// </summary>
    public class HeaderItem
    {
        public string Header;
        public int Size;

        public HeaderItem(string strHeader, int iSize)
        {
            Header = strHeader;
            Size = iSize;
        }
    }

    /// <summary>
    /// Holds one report writer at a time, plus the font sizes and margin applied to it when a
    /// report is created; every later call on this instance writes into that writer until the next
    /// Create call replaces it.
    /// </summary>
    public class FWReporter
    {
        /// <summary>
        /// Replaced by CreateNewReport and CreateNewStressReport; this first instance only serves
        /// calls made before either of them.
        /// </summary>
        public ReportModule_PDF objPdfWriter = new ReportModule_PDF();
        /// <summary>
        /// When empty at create time this is filled from the app name and then kept, so later
        /// reports on the same instance reuse it unless it is reset to "".
        /// </summary>
        public string Title = "";
        public string ImagePath = "logoG.png";            // Image in the right of header
        /// <summary>
        /// Point sizes pushed to the writer by the Create methods; the text size is also swapped in
        /// briefly while an image is added, after which the subtitle size is restored.
        /// </summary>
        public int m_iFontSize_Title = 8;
        public int m_iFontSize_SubTitle = 10;
        public int m_iFontSize_TableHead = 10;
        public int m_iFontSize_Text = 8;
        /// <summary>
        /// Top page margin in MigraDoc units; 80 is added when a header image is found, e.g. 60
        /// becomes 140.
        /// </summary>
        public int m_iTopMargin = 60;
        /// <summary>
        /// Budget for the summed column widths in GetHeaders; totals above it are scaled down to
        /// fit.
        /// </summary>
        int m_iMaxPageSize = 100;       // width is 7inch (max)
        MigraDocCore.DocumentObjectModel.ParagraphFormat DefaultParagraph = new MigraDocCore.DocumentObjectModel.ParagraphFormat();

        /// <summary>
        /// Resets DefaultParagraph to plain, not bold, size 10, left aligned; both Create methods
        /// call it first.
        /// </summary>
        public void InitializeStandardText()
        {
            DefaultParagraph.Font.Underline = MigraDocCore.DocumentObjectModel.Underline.None;
            DefaultParagraph.Font.Bold = false;
            DefaultParagraph.Font.Size = 10;
            DefaultParagraph.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
        }

        /// <summary>
        /// Builds the summary-table columns: five fixed columns, then one per configured test
        /// condition, with widths from ReportConfig.ColumnSize where given and defaults otherwise,
        /// scaled so the total stays within m_iMaxPageSize.
        /// </summary>
        public List<HeaderItem> GetHeaders()
        {
            List<HeaderItem> lHeader = new List<HeaderItem>();

            // The value at index 5 is the width of the first condition column, and the last entry
            // in the list is reused for every condition past its end.
            List<int> lSizes = new List<int>() { 5, 30, 15, 10, 10, 12 };       // SNo, ColTestname, ColLimit, ColValue, Results, Any

            // Without a ReportConfig, or with an empty ColumnSize, these defaults are used
            // unchanged.
            if (AppFrameWorkHelper.ReportConfig != null)
            {
              if (!string.IsNullOrEmpty(AppFrameWorkHelper.ReportConfig.ColumnSize))
              {
                // ColumnSize is a semicolon-separated list of integers, e.g. "5;40;15;10;10"
                // replaces the first five defaults.
                string[] arrSize = AppFrameWorkHelper.ReportConfig.ColumnSize.Split(';');

                for (int i = 0; i < arrSize.Length; i++)
                {
                  // Indexes 0 to 4 overwrite defaults, keeping the default when an entry does not
                  // parse; from index 5 on, the list grows with each entry, so each one is
                  // appended at the end, with 12 appended when the entry does not parse.
                  if (lSizes.Count - 1 > i)
                  {
                    try
                    {
                      lSizes[i] = int.Parse(arrSize[i]);
                    }
                    catch (Exception)
                    {
                    }
                  }
                  else
                  {
                    try
                    {
                      lSizes.Add(int.Parse(arrSize[i]));
                    }
                    catch (Exception)
                    {
                      lSizes.Add(12);
                    }
                  }
                }
              }
              
            }
            
            // The fixed columns always take indexes 0 to 4, so these five headers exist even with
            // no configuration.
            lHeader.Add(new HeaderItem("No", lSizes[0]));
            lHeader.Add(new HeaderItem("TestName", lSizes[1]));
            lHeader.Add(new HeaderItem("Limits", lSizes[2]));
            lHeader.Add(new HeaderItem("Value", lSizes[3]));
            lHeader.Add(new HeaderItem("Results", lSizes[4]));

            // Condition columns start at index 5 of the size list and follow the order of
            // TestConditionContainer.lTestConditon; GenerateResultTable walks the same list in the
            // same order when filling condition cells.
            int iTemp = 5;
            foreach (AppFramworkComponents.TestConditionsObj.TestCondition oCondition in AppFrameWorkHelper.TestConditionContainer.lTestConditon)
            {
                if (iTemp < lSizes.Count)
                {
                    lHeader.Add(new HeaderItem(oCondition.Description, lSizes[iTemp]));
                }
                else
                {
                    // The last configured size is used for the remaining fields
                    lHeader.Add(new HeaderItem(oCondition.Description, lSizes[lSizes.Count - 1]));
                }
                iTemp++;
            }

            // Adjust the size of each item in the list so that it will not exceed max. page width allocated
            int iTotal = 0;
            // Example: defaults with three conditions give 5+30+15+10+10 = 70 plus 3×12 = 36, a
            // total of 106.
            foreach (HeaderItem oItem in lHeader)
            {
                iTotal += oItem.Size;
            }

            double dMulFactor = 1;
            // For 106 the factor is 100/106 ≈ 0.943, so 30 becomes 28, 15 becomes 14, 5 becomes 4
            // and each 12 becomes 11. The cast truncates, so the scaled total (97 here) can land
            // below the budget. Totals at or under 100 are left as they are.
            if (iTotal > m_iMaxPageSize)
            {
                dMulFactor = ((double)m_iMaxPageSize) / iTotal;

                foreach (HeaderItem oItem in lHeader)
                {
                    oItem.Size = (int)(oItem.Size * dMulFactor);
                }
            }

            return lHeader;
        }

        /// <summary>
        /// Formats a value with four decimals and an SI prefix taken from the first factor,
        /// scanning from 1e9 down, that the value is at least; a unit, when given, is appended
        /// right after the prefix.
        /// </summary>
        public string ReportValueString(double dValue, double dPrecision, string strUnit)
        {
            try
            {
                List<string> lTagList = new List<string>() { "G", "M", "k", "", "m", "u", "n", "p" };
                List<double> lValues = new List<double>() { 1e9, 1e6, 1e3, 1, 1e-3, 1e-6, 1e-9, 1e-12 };

                // Stays -1 for values below 1e-12, which includes zero and every negative value,
                // so those print without a prefix, e.g. -5 gives "-5.0000".
                int index = -1;
                for (int i = 0; i < lValues.Count; i++)
                {
                    if (dValue >= lValues[i])
                    {
                        index = i;
                        break;
                    }
                }

                // Without a unit the prefix follows a space, e.g. 0.0025 selects index 4 (1e-3)
                // and gives "2.5000 m". For values from 1 up to 1000 the empty tag leaves a
                // trailing space, e.g. 3 gives "3.0000 ".
                if (strUnit == "")
                {
                    if (index == -1)
                    {
                        return dValue.ToString("F4");
                    }
                    else
                    {
                        return (dValue / lValues[index]).ToString("F4") + " " + lTagList[index];
                    }
                }
                else
                {
                    // With a unit the prefix joins it, e.g. 4700 with "Ohm" selects index 2 (1e3)
                    // and gives "4.7000 kOhm"; values with no prefix get a space before the unit.
                    if (index == -1)
                    {
                        return dValue.ToString("F4") + " " + strUnit;
                    }
                    else
                    {
                        return (dValue / lValues[index]).ToString("F4") + " " + lTagList[index] + strUnit;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while formatting falls back to the default double string.
                return dValue.ToString();
            }
        }

        /// <summary>
        /// Writes each general-information group as a subtitle followed by name/description pairs,
        /// then two blank lines. It returns without writing anything when the results, the general
        /// items or their group list is null.
        /// </summary>
        public void GenerateGeneralItemsReport(ReportModule_PDF oPdfWriter)
        {
            if (ResultReport.AllResults == null)
            {
                return;
            }

            if (ResultReport.AllResults.GeneralItems == null)
            {
                return;
            }

            if (ResultReport.AllResults.GeneralItems.ListGeneralGroup == null)
            {
                return;
            }

            foreach (GeneralInfo oGInfo in ResultReport.AllResults.GeneralItems.ListGeneralGroup)
            {
                // Null groups are skipped so a partly filled group list still reports the rest.
                if (oGInfo == null)
                {
                    continue;
                }

                oPdfWriter.AddEmptyLine();
                oPdfWriter.Add_SubTitle(oGInfo.GroupName);

                foreach (GeneralItem oGeneral in oGInfo.ListGeneralItem)
                {
                    if (oGeneral == null)   // Skipping the blank rows
                    {
                        continue;
                    }

                    oPdfWriter.Add_ParameterValuePair(oGeneral.Name, oGeneral.Description);
                }
            }

            // Leave a space
            oPdfWriter.AddEmptyLine();
            oPdfWriter.AddEmptyLine();
        }

        /// <summary>
        /// Writes one section per tested result. Each section has a numbered subtitle, the limits
        /// and the result, then its viewable items grouped by type in the order Value, Text, Image,
        /// Table. A new page follows any section that placed an image.
        /// </summary>
        public void ReportEachItem(ReportModule_PDF oPdfWriter)
        {
            // Counts every result, including untested ones that are skipped, so section numbers
            // can have gaps. The summary table counts only tested results, so once an untested
            // result comes first the two numberings differ.
            int TestNo = 0;
            
            // We show each test item one by one with their Value as text result or an image result or an table result
            List<ReportItemType> lTempReportItems = new List<ReportItemType>() {
                            ReportItemType.Value, 
                            ReportItemType.Text, 
                            ReportItemType.Image, 
                            ReportItemType.Table 
                        };

            if (ResultReport.AllResults.listResults == null)
            {
              return;
            }

            // Results are reported in list order, one section each.
            foreach (ResultsContainer oResult in ResultReport.AllResults.listResults)
            {
                TestNo++;
                string TestTitle = oResult.TestName;
                if (oResult.IsConditional)
                {
                  if (oResult.Condition != null)
                  {
                    // Strips "Any" entries from the condition text so only set variables show,
                    // e.g. a condition string "A,Any,B" becomes "A,B" and the title reads "Name
                    // [A,B]".
                    TestTitle = oResult.TestName + " [" + oResult.Condition.ToString().Replace("Any,", "").Replace(",Any", "").Replace("Any", "") + "]";
                  }
                  else
                  {
                    // Clears the flag on the shared result when no condition exists.
                    // GenerateResultTable reads Condition.lTestVars for conditional results, so if
                    // it runs afterwards it does not meet a null Condition.
                    oResult.IsConditional = false;
                  }
                }

                // Set by any image in this section; the new page is started only after all of the
                // section's items are written.
                bool PageBreakNeeded = false;

                // First General Properties
                if (oResult.Result != ResultValue.Untested)
                {
                    oPdfWriter.AddEmptyLine();
                    oPdfWriter.AddEmptyLine();
                    oPdfWriter.Add_SubTitle(TestNo.ToString() + ". " + TestTitle);
                    oPdfWriter.Add_ParameterValuePair("Test Limits", oResult.Limits.ToString());
                    oPdfWriter.Add_ParameterValuePair("Result", oResult.ReportValueString());

                }
                else
                {
                    // Untested results produce no section, and none of their items are read.
                    continue;    // if result is untested - don't add to report
                }


                // Now the test parameters
                foreach (ReportItemType oReportType in lTempReportItems)
                {
                    foreach (ResultItem oResultItem in oResult.listResultItem)
                    {
                        if (oResultItem.ItemType != oReportType)
                        {
                            continue;
                        }

                        // Items marked not viewable are left out of the PDF.
                        if (!oResultItem.Viewable)
                        {
                            continue;
                        }

                        if (oResultItem.ItemType == ReportItemType.Image)
                        {
                            // Images are resolved in this order: the stored value, used as a path,
                            // if that file exists. Otherwise a bare name with no slash or
                            // backslash is looked up under the report path's Image folder. A value
                            // containing a separator is kept as is.
                            string temPath = oResultItem.Value;
                            if (!File.Exists(oResultItem.Value))
                            {
                                if ((oResultItem.Value.Contains("\\")) || (oResultItem.Value.Contains("/")))
                                {
                                    temPath = oResultItem.Value;
                                }
                                else
                                {
                                    temPath = AppFrameWorkHelper.GetAppReportPath() + "\\Image\\" + oResultItem.Value;
                                }
                            }
                            // A missing file becomes a visible "Image Not Found" line naming the
                            // resolved path, and the item is skipped instead of raising an error.
                            if (!File.Exists(temPath))
                            {
                                oPdfWriter.Add_SubTitle("\t\tImage Not Found: " + temPath);
                                continue;
                            }

                            ReportImage oRImage = new ReportImage();

                            oRImage.ImagePath = temPath;
                            oRImage.ImageTitle = oResultItem.Description;

                            // The writer's subtitle size is set to the text size only for the
                            // AddSavedImages call and restored to m_iFontSize_SubTitle right
                            // after, so later subtitles keep their size.
                            oPdfWriter.SetSubTitleFontSize(m_iFontSize_Text);
                            oPdfWriter.AddSavedImages(oRImage);
                            oPdfWriter.SetSubTitleFontSize(m_iFontSize_SubTitle);
                            
                            PageBreakNeeded = true;
                        }
                        else if (oResultItem.ItemType == ReportItemType.Value)
                        {
                            // Precision falls back to 1 when it is missing or not a number.
                            double dPrecision = 1;
                            try
                            {
                                dPrecision = double.Parse(oResultItem.Precision);
                            }
                            catch (Exception)
                            {
                            }

                            // The stored Value is parsed as a double here without a catch, so a
                            // Value item's text must be numeric.
                            oPdfWriter.Add_ParameterValuePair(oResultItem.Description, ReportValueString(double.Parse(oResultItem.Value), dPrecision, oResultItem.Unit));
                        }
                        else if (oResultItem.ItemType == ReportItemType.Text)
                        {
                            oPdfWriter.Add_ParameterValuePair(oResultItem.Description, oResultItem.Value);
                        }
                        else if (oResultItem.ItemType == ReportItemType.Table)
                        {
                            // Table files resolve the same way as images, but under the report
                            // path's Table folder.
                            string temPath = oResultItem.Value;
                            if (!File.Exists(oResultItem.Value))
                            {
                                if ((oResultItem.Value.Contains("\\")) || (oResultItem.Value.Contains("/")))
                                {
                                    temPath = oResultItem.Value;
                                }
                                else
                                {
                                    temPath = AppFrameWorkHelper.GetAppReportPath() + "\\Table\\" + oResultItem.Value;
                                }
                            }
                            if (!File.Exists(temPath))
                            {
                                oPdfWriter.Add_SubTitle("\tTable Not Found: " + temPath);
                                continue;
                            }

                            ReportTable oRTable = new ReportTable();
                            TablePlot oTablePlot = new TablePlot();

                            oTablePlot.LoadFromStream(temPath);

                            // A heading row is requested only when the table has a main title.
                            if (!string.IsNullOrEmpty(oTablePlot.TableMainTitle))
                            {
                                oRTable.TableHeader = oTablePlot.TableMainTitle;
                                oRTable.TableHeadingRequired = true;
                            }

                            // When row titles exist, a blank-headed first column of width 30 is
                            // added for them, and each row then begins with its title. The
                            // row-title list is indexed by row number, so it needs at least as
                            // many entries as lValues has rows.
                            if (oTablePlot.lRowTitle != null)
                            {
                                if (oTablePlot.lRowTitle.Count != 0)
                                {
                                    oRTable.AddHeader("", 30);
                                }
                            }

                            // The data columns share 100 equally, truncated, e.g. 3 columns give
                            // 33 each; the row-title column's 30 comes on top of that. With no
                            // column titles no header is added, so the width is never used.
                            double dWidth = (oTablePlot.lColumnTitle != null) ? 100.0 / oTablePlot.lColumnTitle.Count : 0;
                            if (oTablePlot.lColumnTitle != null)
                            {
                                for (int iCol = 0; iCol < oTablePlot.lColumnTitle.Count; iCol++)
                                {
                                    oRTable.AddHeader(oTablePlot.lColumnTitle[iCol], (int)dWidth);
                                }
                            }

                            if (oTablePlot.lValues != null)
                            {
                                for (int iRow = 0; iRow < oTablePlot.lValues.Count; iRow++)
                                {
                                    // Cells go in order: row title first when present, then the
                                    // row's values. Rows are passed as built, with no padding to
                                    // the header count.
                                    List<string> lRowCells = new List<string>();

                                    if (oTablePlot.lRowTitle != null && oTablePlot.lRowTitle.Count != 0)
                                    {
                                        lRowCells.Add(oTablePlot.lRowTitle[iRow]);
                                    }

                                    // A null row still adds a row, holding only its row title if
                                    // there is one.
                                    if (oTablePlot.lValues[iRow] != null)
                                    {
                                        for (int iCol = 0; iCol < oTablePlot.lValues[iRow].Count; iCol++)
                                        {
                                            lRowCells.Add(oTablePlot.lValues[iRow][iCol]);
                                        }
                                    }

                                    oRTable.AddTableRow(lRowCells);
                                }
                            }

                            objPdfWriter.AddReportTable(oRTable, false);
                        }
                    }

                }

                // Only sections that placed at least one image are followed by a new page;
                // text-only sections run on.
                if (PageBreakNeeded)
                {
                    oPdfWriter.StartNewPage();
                }
            }
        }

        /// <summary>
        /// Uses the same section layout as ReportEachItem, for one stress run, with two
        /// differences. Untested results still get a numbered subtitle and their items, though
        /// without the limits and result lines. Numeric table cells with long default strings are
        /// shortened to four decimals.
        /// </summary>
        public void ReportEachStressTestResult(StressTestResult oStressResult, ReportModule_PDF oPdfWriter)
        {
            if (oStressResult == null)
            {
                return;
            }

            if (oStressResult.TestResult == null)
            {
                return;
            }
            
            int TestNo = 0;

            // We show each test item one by one with their Value as text result or an image result or an table result
            List<ReportItemType> lTempReportItems = new List<ReportItemType>() {
                            ReportItemType.Value, 
                            ReportItemType.Text, 
                            ReportItemType.Image, 
                            ReportItemType.Table 
                        };

            if (oStressResult.TestResult == null)
            {
                return;
            }

            if (oStressResult.TestResult.listResults == null)
            {
                return;
            }

            foreach (ResultsContainer oResult in oStressResult.TestResult.listResults)
            {
                TestNo++;

                string TestTitle = oResult.TestName;

                // Unlike ReportEachItem, a conditional result without a condition keeps its flag
                // and just uses the plain test name.
                if (oResult.IsConditional && oResult.Condition != null)
                {
                    // The condition text is added only when a condition is set.
                    TestTitle = oResult.TestName + " [" + oResult.Condition.ToString().Replace("Any,", "").Replace(",Any", "").Replace("Any", "") + "]";
                }

                // The subtitle is written before the untested check, so every result in the run is
                // listed and numbered without gaps.
                oPdfWriter.AddEmptyLine();
                oPdfWriter.AddEmptyLine();
                oPdfWriter.Add_SubTitle(TestNo.ToString() + ". " + TestTitle);
                bool PageBreakNeeded = false;

                // First General Properties
                if (oResult.Result != ResultValue.Untested)
                {
                    oPdfWriter.Add_ParameterValuePair("Test Limits", oResult.Limits.ToString());
                    oPdfWriter.Add_ParameterValuePair("Result", oResult.ReportValueString());
                }

                // Now the test parameters
                foreach (ReportItemType oReportType in lTempReportItems)
                {
                    foreach (ResultItem oResultItem in oResult.listResultItem)
                    {
                        if (oResultItem.ItemType != oReportType)
                        {
                            continue;
                        }

                        if (!oResultItem.Viewable)
                        {
                            continue;
                        }

                        if (oResultItem.ItemType == ReportItemType.Image)
                        {
                            string temPath = oResultItem.Value;
                            if (!File.Exists(oResultItem.Value))
                            {
                                if ((oResultItem.Value.Contains("\\")) || (oResultItem.Value.Contains("/")))
                                {
                                    temPath = oResultItem.Value;
                                }
                                else
                                {
                                    temPath = AppFrameWorkHelper.GetAppReportPath() + "\\Image\\" + oResultItem.Value;
                                }
                            }
                            if (!File.Exists(temPath))
                            {
                                oPdfWriter.Add_SubTitle("\t\tImage Not Found: " + temPath);
                                continue;
                            }

                            ReportImage oRImage = new ReportImage();

                            oRImage.ImagePath = temPath;
                            oRImage.ImageTitle = oResultItem.Description;

                            oPdfWriter.SetSubTitleFontSize(m_iFontSize_Text);
                            oPdfWriter.AddSavedImages(oRImage);
                            oPdfWriter.SetSubTitleFontSize(m_iFontSize_SubTitle);

                            PageBreakNeeded = true;
                        }
                        else if (oResultItem.ItemType == ReportItemType.Value)
                        {
                            double dPrecision = 1;
                            try
                            {
                                dPrecision = double.Parse(oResultItem.Precision);
                            }
                            catch (Exception)
                            {
                            }

                            oPdfWriter.Add_ParameterValuePair(oResultItem.Description, ReportValueString(double.Parse(oResultItem.Value), dPrecision, oResultItem.Unit));
                        }
                        else if (oResultItem.ItemType == ReportItemType.Text)
                        {
                            oPdfWriter.Add_ParameterValuePair(oResultItem.Description, oResultItem.Value);
                        }
                        else if (oResultItem.ItemType == ReportItemType.Table)
                        {
                            string temPath = oResultItem.Value;
                            if (!File.Exists(oResultItem.Value))
                            {
                                if ((oResultItem.Value.Contains("\\")) || (oResultItem.Value.Contains("/")))
                                {
                                    temPath = oResultItem.Value;
                                }
                                else
                                {
                                    temPath = AppFrameWorkHelper.GetAppReportPath() + "\\Table\\" + oResultItem.Value;
                                }
                            }
                            if (!File.Exists(temPath))
                            {
                                oPdfWriter.Add_SubTitle("\tTable Not Found: " + temPath);
                                continue;
                            }

                            ReportTable oRTable = new ReportTable();
                            TablePlot oTablePlot = new TablePlot();

                            oTablePlot.LoadFromStream(temPath);

                            if (!string.IsNullOrEmpty(oTablePlot.TableMainTitle))
                            {
                                oRTable.TableHeader = oTablePlot.TableMainTitle;
                                oRTable.TableHeadingRequired = true;
                            }

                            if (oTablePlot.lRowTitle != null)
                            {
                                if (oTablePlot.lRowTitle.Count != 0)
                                {
                                    oRTable.AddHeader("", 30);
                                }
                            }

                            double dWidth = (oTablePlot.lColumnTitle != null) ? 100.0 / oTablePlot.lColumnTitle.Count : 0;
                            if (oTablePlot.lColumnTitle != null)
                            {
                                for (int iCol = 0; iCol < oTablePlot.lColumnTitle.Count; iCol++)
                                {
                                    oRTable.AddHeader(oTablePlot.lColumnTitle[iCol], (int)dWidth);
                                }
                            }

                            if (oTablePlot.lValues != null)
                            {
                                for (int iRow = 0; iRow < oTablePlot.lValues.Count; iRow++)
                                {
                                    List<string> lRowCells = new List<string>();

                                    if (oTablePlot.lRowTitle != null && oTablePlot.lRowTitle.Count != 0)
                                    {
                                        lRowCells.Add(oTablePlot.lRowTitle[iRow]);
                                    }

                                    if (oTablePlot.lValues[iRow] != null)
                                    {
                                        for (int iCol = 0; iCol < oTablePlot.lValues[iRow].Count; iCol++)
                                        {
                                            // Cells that parse as numbers and whose default string
                                            // is longer than 10 characters are rewritten. Other
                                            // cells pass through unchanged, including non-numeric
                                            // text that makes double.Parse throw.
                                            try
                                            {
                                                double dCellValue = double.Parse(oTablePlot.lValues[iRow][iCol]);
                                                string strCellValue = dCellValue.ToString();

                                                // Example without an exponent: 3.14159265358979 has
                                                // 16 characters and becomes "3.1416".
                                                if (strCellValue.Length > 10)
                                                {
                                                    // With an exponent the mantissa is rounded and the
                                                    // exponent kept. For example, "1.23456789012E-07"
                                                    // splits into "1.23456789012", which becomes
                                                    // "1.2346", and "E-07", giving "1.2346E-07".
                                                    if (strCellValue.ToUpper().Contains("E"))
                                                    {
                                                        string strF1 = strCellValue.Substring(0, strCellValue.ToUpper().IndexOf("E"));
                                                        strF1 = double.Parse(strF1).ToString("F4");
                                                        string strF2 = strCellValue.Substring(strCellValue.ToUpper().IndexOf("E"));
                                                        // The rounded text is written back into
                                                        // oTablePlot.lValues before it is copied into the
                                                        // row.
                                                        oTablePlot.lValues[iRow][iCol] = strF1 + strF2;
                                                    }
                                                    else
                                                    {
                                                        oTablePlot.lValues[iRow][iCol] = dCellValue.ToString("F4");
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            { }

                                            lRowCells.Add(oTablePlot.lValues[iRow][iCol]);
                                        }
                                    }

                                    oRTable.AddTableRow(lRowCells);
                                }
                            }

                            objPdfWriter.AddReportTable(oRTable, false);
                        }
                    }

                }

                if (PageBreakNeeded)
                {
                    oPdfWriter.StartNewPage();
                }
            }
        }

        /// <summary>
        /// Starts a fresh report. It resets text defaults, replaces objPdfWriter, sets margins and
        /// font sizes, then adds the header with title, timestamp, footnote and any configured side
        /// images. When the results or their list are null it returns before replacing the writer,
        /// so the previous writer is kept.
        /// </summary>
        public void CreateNewReport()
        {
            InitializeStandardText();

            if (ResultReport.AllResults == null)
            {
                return;
            }

            if (ResultReport.AllResults.listResults == null)
            {
                return;
            }
            
            // Create a report

            objPdfWriter = new ReportModule_PDF();

            // The footer notes 
            objPdfWriter.ReportSection.PageSetup.BottomMargin = new MigraDocCore.DocumentObjectModel.Unit(60);

            objPdfWriter.SetSubTitleUnderLine(false);
            // 60 units by default; raised by 80 further down when a header image is found.
            objPdfWriter.ReportSection.PageSetup.TopMargin = new MigraDocCore.DocumentObjectModel.Unit(m_iTopMargin);

            objPdfWriter.SetTableHeaderFontSize(m_iFontSize_TableHead);
            objPdfWriter.SetTextFontSize(m_iFontSize_Text);
            objPdfWriter.SetTitleFontSize(m_iFontSize_Title);
            objPdfWriter.SetSubTitleFontSize(m_iFontSize_SubTitle);

            // Add a title
            if (Title == "")
            {
              // Only an empty title is replaced, e.g. an app named "X" yields "X Report"; a title
              // set earlier, or left over from an earlier report on this instance, is kept.
              Title = AppFrameWorkHelper.GetAppName() + " Report";
            }

            // The timestamp is set here and again right before AddHeaderInfo, so the header
            // carries the later value.
            HeaderInfo oHeader = new HeaderInfo(Title, true);
            oHeader.Date = DateTime.Now.ToLongDateString() + " : " + DateTime.Now.ToLongTimeString();
      

            if (AppFrameWorkHelper.ReportConfig != null)
            {
                bool bImageRequired = false;

                if (!string.IsNullOrEmpty(AppFrameWorkHelper.ReportConfig.FootNote))
                {
                    oHeader.FooterText = AppFrameWorkHelper.ReportConfig.FootNote;
                }

                if (!string.IsNullOrEmpty(AppFrameWorkHelper.ReportConfig.LeftImage))
                {
                  string strImagePath = AppFrameWorkHelper.ReportConfig.LeftImage;
                  // A path without ':' is taken as a bare name and looked up in the config path's
                  // Image folder; one with a drive colon is used as given. An image file that does
                  // not exist is left out without notice.
                  if (!AppFrameWorkHelper.ReportConfig.LeftImage.Contains(":"))
                  {
                    // only name incompletepath so append AppSetting path with it
                    strImagePath = Path.Combine(AppFrameWorkHelper.GetAppConfigPath(), "Image") + "\\" + strImagePath;
                  }
                  if (File.Exists(strImagePath))
                  {
                    oHeader.ImagePathLeft = strImagePath;
                    oHeader.ImageRequired = true;
                    bImageRequired = true;
                  }
                }

                if (!string.IsNullOrEmpty(AppFrameWorkHelper.ReportConfig.RightImage))
                {
                  string strImagePath = AppFrameWorkHelper.ReportConfig.RightImage;
                  if (!AppFrameWorkHelper.ReportConfig.RightImage.Contains(":"))
                  {
                    // only name incompletepath so append AppSetting path with it
                    strImagePath = Path.Combine(AppFrameWorkHelper.GetAppConfigPath(), "Image") + "\\" + strImagePath;
                  }
                  if (File.Exists(strImagePath))
                  {
                    oHeader.ImagePathRight = strImagePath;
                    oHeader.ImageRequired = true;
                    bImageRequired = true;
                  }
                }

                // Any found image, left or right, moves the top margin to m_iTopMargin + 80, e.g.
                // 140 with the default 60.
                if(bImageRequired)
                {
                    objPdfWriter.ReportSection.PageSetup.TopMargin = new MigraDocCore.DocumentObjectModel.Unit(m_iTopMargin + 80);
                }
            }
            
            oHeader.Date = DateTime.Now.ToLongDateString() + " : " + DateTime.Now.ToLongTimeString();
            objPdfWriter.AddHeaderInfo(oHeader);
        }

        /// <summary>
        /// Does the same setup as CreateNewReport for one stress run; its default title adds the
        /// PVT condition's descriptive string in parentheses. A null run, result or result list
        /// makes it return before the writer is replaced.
        /// </summary>
        public void CreateNewStressReport(StressTestResult oStressResult)
        {
            InitializeStandardText();

            if (oStressResult == null)
            {
                return;
            }

            if (oStressResult.TestResult == null)
            {
                return;
            }

            if (oStressResult.TestResult.listResults == null)
            {
                return;
            }

            // Create a report
            objPdfWriter = new ReportModule_PDF();

            // The footer notes 
            objPdfWriter.ReportSection.PageSetup.BottomMargin = new MigraDocCore.DocumentObjectModel.Unit(60);

            objPdfWriter.SetSubTitleUnderLine(false);
            objPdfWriter.ReportSection.PageSetup.TopMargin = new MigraDocCore.DocumentObjectModel.Unit(m_iTopMargin);

            objPdfWriter.SetTableHeaderFontSize(m_iFontSize_TableHead);
            objPdfWriter.SetTextFontSize(m_iFontSize_Text);
            objPdfWriter.SetTitleFontSize(m_iFontSize_Title);
            objPdfWriter.SetSubTitleFontSize(m_iFontSize_SubTitle);

            // Add a title
            if (Title == "")
            {
                Title = AppFrameWorkHelper.GetAppName() + " Stress Test Report(" + oStressResult.PVTCondition.ToDescriptiveString() + ")";
            }

            HeaderInfo oHeader = new HeaderInfo(Title, true);
            oHeader.Date = DateTime.Now.ToLongDateString() + " : " + DateTime.Now.ToLongTimeString();

            if (AppFrameWorkHelper.ReportConfig != null)
            {
                bool bImageRequired = false;

                if (!string.IsNullOrEmpty(AppFrameWorkHelper.ReportConfig.FootNote))
                {
                    oHeader.FooterText = AppFrameWorkHelper.ReportConfig.FootNote;
                }

                if (!string.IsNullOrEmpty(AppFrameWorkHelper.ReportConfig.LeftImage))
                {
                  string strImagePath = AppFrameWorkHelper.ReportConfig.LeftImage;
                  if (!AppFrameWorkHelper.ReportConfig.LeftImage.Contains(":"))
                  {
                    // only name incompletepath so append AppSetting path with it
                    strImagePath = Path.Combine(AppFrameWorkHelper.GetAppConfigPath(), "Image") + "\\" + strImagePath;
                  }
                  if (File.Exists(strImagePath))
                  {
                    oHeader.ImagePathLeft = strImagePath;
                    oHeader.ImageRequired = true;
                    bImageRequired = true;
                  }
                }

                if (!string.IsNullOrEmpty(AppFrameWorkHelper.ReportConfig.RightImage))
                {
                  string strImagePath = AppFrameWorkHelper.ReportConfig.RightImage;
                  if (!AppFrameWorkHelper.ReportConfig.RightImage.Contains(":"))
                  {
                    // only name incompletepath so append AppSetting path with it
                    strImagePath = Path.Combine(AppFrameWorkHelper.GetAppConfigPath(), "Image") + "\\" + strImagePath;
                  }
                  if (File.Exists(strImagePath))
                  {
                    oHeader.ImagePathRight = strImagePath;
                    oHeader.ImageRequired = true;
                    bImageRequired = true;
                  }
                }

                if (bImageRequired)
                {
                    objPdfWriter.ReportSection.PageSetup.TopMargin = new MigraDocCore.DocumentObjectModel.Unit(m_iTopMargin + 80);
                }
            }

            oHeader.Date = DateTime.Now.ToLongDateString() + " : " + DateTime.Now.ToLongTimeString();
            objPdfWriter.AddHeaderInfo(oHeader);
        }

        /// <summary>
        /// Returns the current writer, which is replaced by each Create call.
        /// </summary>
        public ReportModule_PDF GetPdfWriter()
        {
            return objPdfWriter;
        }

        /// <summary>
        /// Writes the centred bold title followed by the summary table. The table has one row per
        /// tested result with number, name, limits, value with unit, verdict, and one cell per
        /// configured condition.
        /// </summary>
        public void GenerateResultTable()
        {
            // Add additional info to the result PDF : Title of the report
            MigraDocCore.DocumentObjectModel.ParagraphFormat pGeneral = new MigraDocCore.DocumentObjectModel.ParagraphFormat();
            pGeneral.Font.Underline = MigraDocCore.DocumentObjectModel.Underline.None;
            pGeneral.Font.Bold = true;
            // Centred, bold, 12-point format used only for the title line.
            pGeneral.Font.Size = 12;
            pGeneral.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;

            objPdfWriter.AddEmptyLine();
            objPdfWriter.AddEmptyLine();

            objPdfWriter.Add_SubTitle(Title, pGeneral);

            objPdfWriter.AddEmptyLine();
            objPdfWriter.AddEmptyLine();

            ReportTable oTable = new ReportTable();
            List<HeaderItem> lHeaders = GetHeaders();

            foreach (HeaderItem oHeader in lHeaders)
            {
                // One unit is added to every scaled width, e.g. 28 becomes 29, so the table can
                // total slightly above the 100 budget.
                oTable.AddHeader(oHeader.Header, oHeader.Size + 1);
            }

            // Counts only tested results, so rows are numbered 1, 2, 3 without gaps.
            int iCount = 1;

            if (ResultReport.AllResults.listResults != null)
            {
              foreach (ResultsContainer oResult in ResultReport.AllResults.listResults)
              {
                if (oResult.Result == ResultValue.Untested)
                {
                  continue;
                }


                List<string> lRowCells = new List<string>();

                lRowCells.Add(iCount.ToString());
                lRowCells.Add(oResult.TestName);
                lRowCells.Add(oResult.Limits.ToString());

                // Joins value and unit. When the value string ends in a digit or dot, a space goes
                // before the unit; otherwise the unit follows directly so a trailing prefix merges
                // with it. For example, "4.7000" and "V" give "4.7000 V", while "4.7000 m" and "V"
                // give "4.7000 mV". Trim removes the trailing space when the unit is empty.
                System.Text.RegularExpressions.Regex oRx = new System.Text.RegularExpressions.Regex("[.0-9]+");
                lRowCells.Add((oResult.ReportValueString() + ((oRx.IsMatch(oResult.ReportValueString()[oResult.ReportValueString().Length - 1].ToString())) ? (" ") : ("")) + oResult.Limits.Unit).Trim());
                lRowCells.Add(oResult.Result.ToString());

                // Walks the conditions in the same order as GetHeaders, so each cell lands under
                // its header. For a conditional result, the first test variable whose ParentVar
                // equals the condition's tag supplies the cell. Non-conditional results add no
                // condition cells, so their rows end after the verdict.
                foreach (AppFramworkComponents.TestConditionsObj.TestCondition oTestCondition in AppFrameWorkHelper.TestConditionContainer.lTestConditon)
                {
                    if (oResult.IsConditional)
                    {
                        foreach (TestVar oTempVar in oResult.Condition.lTestVars)
                        {
                            if (oTempVar.ParentVar == oTestCondition.ConditionTag)
                            {
                                // An "Any" variable shows as N/A; otherwise a non-empty
                                // ReportField is preferred over the raw Variable text.
                                if (oTempVar.Variable == "Any")
                                {
                                    lRowCells.Add("N/A");
                                }
                                else
                                {
                                    if (oTempVar.ReportField != "")
                                    {
                                        lRowCells.Add(oTempVar.ReportField);
                                    }
                                    else
                                    {
                                        lRowCells.Add(oTempVar.Variable);
                                    }
                                }

                                // Only the first matching variable is used for each condition.
                                break;
                            }
                        }
                    }
                }

                iCount++;
                oTable.AddTableRow(lRowCells);
              }
            }
           
            // Generate Tables
            objPdfWriter.AddReportTable(oTable, false);
        }

        /// <summary>
        /// Stress version of GenerateResultTable. The title and headers are built before the null
        /// checks, so with a null run or result the title is already in the writer while no table
        /// is added.
        /// </summary>
        public void GenerateStressTestResultTable(StressTestResult oStressResult)
        {
            // Add additional info to the result PDF : Title of the report
            MigraDocCore.DocumentObjectModel.ParagraphFormat pGeneral = new MigraDocCore.DocumentObjectModel.ParagraphFormat();
            pGeneral.Font.Underline = MigraDocCore.DocumentObjectModel.Underline.None;
            pGeneral.Font.Bold = true;
            pGeneral.Font.Size = 12;
            pGeneral.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;

            objPdfWriter.AddEmptyLine();
            objPdfWriter.AddEmptyLine();

            objPdfWriter.Add_SubTitle(Title, pGeneral);

            objPdfWriter.AddEmptyLine();
            objPdfWriter.AddEmptyLine();

            ReportTable oTable = new ReportTable();
            List<HeaderItem> lHeaders = GetHeaders();

            foreach (HeaderItem oHeader in lHeaders)
            {
                oTable.AddHeader(oHeader.Header, oHeader.Size + 1);
            }

            int iCount = 1;
            
            if (oStressResult == null)
            {
                return;
            }

            if (oStressResult.TestResult == null)
            {
                return;
            }

            if (oStressResult.TestResult.listResults != null)
            {
                foreach (ResultsContainer oResult in oStressResult.TestResult.listResults)
                {
                    // Untested results are left out of this table even though
                    // ReportEachStressTestResult still lists them as sections.
                    if (oResult.Result == ResultValue.Untested)
                    {
                        continue;
                    }

                    List<string> lRowCells = new List<string>();

                    lRowCells.Add(iCount.ToString());
                    lRowCells.Add(oResult.TestName);
                    lRowCells.Add(oResult.Limits.ToString());

                    System.Text.RegularExpressions.Regex oRx = new System.Text.RegularExpressions.Regex("[.0-9]+");
                    lRowCells.Add((oResult.ReportValueString() + ((oRx.IsMatch(oResult.ReportValueString()[oResult.ReportValueString().Length - 1].ToString())) ? (" ") : ("")) + oResult.Limits.Unit).Trim());
                    lRowCells.Add(oResult.Result.ToString());

                    foreach (AppFramworkComponents.TestConditionsObj.TestCondition oTestCondition in AppFrameWorkHelper.TestConditionContainer.lTestConditon)
                    {
                        if (oResult.IsConditional)
                        {
                            foreach (TestVar oTempVar in oResult.Condition.lTestVars)
                            {
                                if (oTempVar.ParentVar == oTestCondition.ConditionTag)
                                {
                                    if (oTempVar.Variable == "Any")
                                    {
                                        lRowCells.Add("N/A");
                                    }
                                    else
                                    {
                                        if (oTempVar.ReportField != "")
                                        {
                                            lRowCells.Add(oTempVar.ReportField);
                                        }
                                        else
                                        {
                                            lRowCells.Add(oTempVar.Variable);
                                        }
                                    }

                                    break;
                                }
                            }
                        }
                    }

                    iCount++;
                    oTable.AddTableRow(lRowCells);
                }
            }
            
            objPdfWriter.AddReportTable(oTable, false);
        }

        /// <summary>
        /// Writes into objPdfWriter, so it follows CreateNewReport and, when used,
        /// GenerateResultTable; the per-result sections begin on a new page.
        /// </summary>
        public void GenerateReport()
        {
            objPdfWriter.StartNewPage();
            ReportEachItem(objPdfWriter);
        }

        /// <summary>
        /// Stress counterpart of GenerateReport, following CreateNewStressReport on the same
        /// instance.
        /// </summary>
        public void GenerateStressTestReport(StressTestResult oStressTest)
        {
            objPdfWriter.StartNewPage();
            ReportEachStressTestResult(oStressTest, objPdfWriter);
        }

        /// <summary>
        /// Saves the stress report into the report folder under a name built from the PVT
        /// condition, e.g. a condition string "A,B" gives "A__B_report.pdf". Nothing is saved when
        /// the run, its result or the condition is null.
        /// </summary>
        public void CompleteStressTestReport(StressTestResult oStressTest)
        {
            if (oStressTest == null)
            {
                return;
            }

            if (oStressTest.TestResult == null)
            {
                return;
            }

            if (oStressTest.PVTCondition == null)
            {
                return;
            }

            string fileName = AppFrameWorkHelper.GetAppReportPath() + "\\" + oStressTest.PVTCondition.ToString().Replace(",", "__") + "_report.pdf";

            // A save failure, such as the file still being open in a viewer as the message
            // suggests, is reported through FWHost.ShowMessage with an OK button instead of being
            // thrown.
            try
            {
                objPdfWriter.SaveReportToFile(fileName);
            }
            catch (Exception)
            {
                string strMessage = "Error in generating report. Please close the previously generated report and retry.";
                DialogResult answer = AppFrameWork.FWAppObj.FWHost.ShowMessage(strMessage, 
                             @"Error Opening Report", 
                             MessageBoxButtons.OK, MessageBoxIcon.Asterisk, 
                             MessageBoxDefaultButton.Button1, 
                             MessageBoxOptions.DefaultDesktopOnly, 
                             true, null, false, 
                             ResponseButton.NN, 15, false, false);
            }
        }

        /// <summary>
        /// Opens a stress report saved earlier, using the same file name as
        /// CompleteStressTestReport; it does nothing when that file does not exist.
        /// </summary>
        public void ViewStressTestReport(StressTestResult oStressTest)
        {
            if (oStressTest == null)
            {
                return;
            }

            if (oStressTest.TestResult == null)
            {
                return;
            }

            if (oStressTest.PVTCondition == null)
            {
                return;
            }
            
            string fileName = AppFrameWorkHelper.GetAppReportPath() + "\\" + oStressTest.PVTCondition.ToString().Replace(",", "__") + "_report.pdf";

            try
            {
                if (File.Exists(fileName))
                {
                    Process.Start(fileName);
                }
            }
            catch (Exception)
            {
                // Errors while opening show the same message as a failed save.
                string strMessage = "Error in generating report. Please close the previously generated report and retry.";
                DialogResult answer = AppFrameWork.FWAppObj.FWHost.ShowMessage(strMessage, 
                                                                    @"Error Opening Report", 
                                                                    MessageBoxButtons.OK, 
                                                                    MessageBoxIcon.Asterisk, 
                                                                    MessageBoxDefaultButton.Button1, 
                                                                    MessageBoxOptions.DefaultDesktopOnly, 
                                                                    true, null, false, 
                                                                    ResponseButton.NN, 15, 
                                                                    false, false);
            }

        }

        /// <summary>
        /// Saves the normal report as report.pdf in the report folder and opens it. The fixed name
        /// means each run replaces the last file, and a file still held open from before leads to
        /// the error dialog.
        /// </summary>
        public void CompleteAndViewReport()
        {
            string fileName;

            fileName = AppFrameWorkHelper.GetAppReportPath() + "\\report.pdf";

            try
            {
                objPdfWriter.SaveReportToFile(fileName);
                if (File.Exists(fileName))
                {
                    Process.Start(fileName);
                }
            }
            catch (Exception)
            {
                string strMessage = "Error in generating report. Please close the previously generated report and retry.";
                DialogResult answer = AppFrameWork.FWAppObj.FWHost.ShowMessage(strMessage, 
                                                                    @"Error Opening Report", 
                                                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk, 
                                                                    MessageBoxDefaultButton.Button1, 
                                                                    MessageBoxOptions.DefaultDesktopOnly, 
                                                                    true, 
                                                                    null, false, 
                                                                    ResponseButton.NN, 15, 
                                                                    false, false);
            }

        }
    }

    /// <summary>
    /// Holds the settings FWReporter reads: LeftImage and RightImage for the header images,
    /// FootNote for the footer text, and ColumnSize for the summary-table widths.
    /// </summary>
    public class ReportConfig
    {
        public string LeftImage;
        public string RightImage;
        public string FootNote;
        /// <summary>
        /// Semicolon-separated integers, e.g. "5;30;15;10;10;12".
        /// </summary>
        public string ColumnSize;
        public string EncodeKey;
    }
}
