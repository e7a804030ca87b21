/*
 * Builds a PDF report by appending content to a MigraDocCore document and then rendering it with
 * PdfSharpCore. A caller constructs ReportModule_PDF, optionally changes font sizes, and then
 * calls the Add_ methods. Each Add_ method appends paragraphs or tables to the current section in
 * call order, and StartNewPage moves the current section forward. SaveReportToFile renders
 * everything, so it comes last. HeaderInfo, ReportTable and ReportImage are plain holders that
 * describe a header and footer, a grid of strings with percent column widths, and a captioned
 * image. Where a method has a try block, a caught exception is logged through the host when one is
 * set, and the method returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using System.IO;
using System.Windows.Forms;
using MigraDocCore.DocumentObjectModel.Shapes;
using PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;

namespace AppFramworkComponents
{
    public class ReportModule_PDF
    {
        /// <summary>
        /// Optional logging sink. Every catch block reaches it through ?., so a null host only
        /// suppresses logging.
        /// </summary>
        Host m_Host = null;
        /// <summary>
        /// The one document that holds every section. SaveReportToFile renders all of it.
        /// </summary>
        MigraDocCore.DocumentObjectModel.Document m_PdfDoc;
        /// <summary>
        /// The section that every Add_ method appends to. StartNewPage replaces it, so content
        /// always lands in the most recently created section.
        /// </summary>
        Section m_DocSection;

        /// <summary>
        /// Full A4 sizes in points (about 595.3 by 841.9). The constructors shrink them to the
        /// usable width and height that every layout calculation in this class uses.
        /// </summary>
        double A4_WIDTH = PdfSharpCore.Drawing.XUnit.FromCentimeter(21.0).Point;
        double A4_HEIGHT = PdfSharpCore.Drawing.XUnit.FromCentimeter(29.7).Point;

        /// <summary>
        /// Font sizes are in points, with defaults of 15, 13, 12 and 11. The setters only affect
        /// content added after they are called, because each Add_ method reads these fields while
        /// it builds its paragraphs.
        /// </summary>
        string m_TextFont;
        int m_FontSize_Title;
        int m_FontSize_SubTitle;
        int m_FontSize_TableHead;
        int m_FontSize_Text;

        /// <summary>
        /// Read by the one-argument Add_SubTitle at call time, so toggling it changes only the
        /// subtitles added later.
        /// </summary>
        bool m_bSubTitleUnderLine = true;

        /// <summary>
        /// Exposes the current section so callers can add MigraDoc content directly. After
        /// StartNewPage it returns the new section.
        /// </summary>
        public Section ReportSection => m_DocSection;

        public void SetTitleFontSize(int iSize) { m_FontSize_Title = iSize; }
        public void SetSubTitleFontSize(int iSize) { m_FontSize_SubTitle = iSize; }
        public void SetTableHeaderFontSize(int iSize) { m_FontSize_TableHead = iSize; }
        public void SetTextFontSize(int iSize) { m_FontSize_Text = iSize; }
        public void SetSubTitleUnderLine(bool bUnderLine) { m_bSubTitleUnderLine = bUnderLine; }

        /// <summary>
        /// Runs once before the type is first used. ImageSource.FromFile in AddSavedImages and
        /// CreateHeader needs an implementation registered, and the null check keeps any
        /// implementation already set elsewhere.
        /// </summary>
        static ReportModule_PDF()
        {
            // MigraDocCore reads image files through ImageSharp.
            if (MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl == null)
                MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
        }

        public ReportModule_PDF(AppFrameWork.Host host, MigraDocCore.DocumentObjectModel.Orientation pageOrientation = MigraDocCore.DocumentObjectModel.Orientation.Portrait)
        {
            m_Host = host;
            m_PdfDoc = new MigraDocCore.DocumentObjectModel.Document();
            m_DocSection = m_PdfDoc.AddSection();

            m_TextFont = "Arial";
            m_FontSize_Title = 15;
            m_FontSize_SubTitle = 13;
            m_FontSize_TableHead = 12;
            m_FontSize_Text = 11;

            // Portrait: width is 595.28 × 0.80 ≈ 476.2 pt and height is 841.89 × 0.95 ≈ 799.8 pt.
            if (pageOrientation == MigraDocCore.DocumentObjectModel.Orientation.Portrait)
            {
                A4_WIDTH = A4_WIDTH * 0.80;
                A4_HEIGHT = A4_HEIGHT * 0.95;
            }
            else
            {
                // The orientation is written to the page setup only in this branch.
                m_PdfDoc.DefaultPageSetup.Orientation = pageOrientation;
                // Width comes from the long side: 841.89 × 0.80 ≈ 673.5 pt. The next line then
                // uses this new width, so height becomes 673.5 × 0.80 ≈ 538.8 pt.
                A4_WIDTH = A4_HEIGHT * 0.80;
                A4_HEIGHT = A4_WIDTH * 0.80;
            }
        }

        /// <summary>
        /// Sets the same portrait defaults as the other constructor but leaves m_Host null, so the
        /// catch blocks log nothing.
        /// </summary>
        public ReportModule_PDF()
        {
            m_PdfDoc = new MigraDocCore.DocumentObjectModel.Document();
            m_DocSection = m_PdfDoc.AddSection();
            m_TextFont = "Arial";
            m_FontSize_Title = 15;
            m_FontSize_SubTitle = 13;
            m_FontSize_TableHead = 12;
            m_FontSize_Text = 11;
            // Same portrait scaling as the other constructor, about 476.2 by 799.8 points.
            A4_WIDTH = A4_WIDTH * 0.80;
            A4_HEIGHT = A4_HEIGHT * 0.95;
        }

        public bool Add_SubTitle(string subTitleText)
        {
            bool bRetVal = true;
            try
            {
                // The paragraph goes to the end of the current section, so subtitles keep their
                // call order relative to tables and images.
                Paragraph subTitleSec = m_DocSection.AddParagraph();
                subTitleSec.AddText(subTitleText);

                subTitleSec.Format.Font.Name = m_TextFont;
                subTitleSec.Format.Font.Size = m_FontSize_SubTitle;
                subTitleSec.Format.Font.Bold = true;

                // Underlining follows the flag set by SetSubTitleUnderLine, which defaults to
                // true.
                if (m_bSubTitleUnderLine)
                {
                    subTitleSec.Format.Font.Underline = Underline.Single;
                }
                else
                {
                    subTitleSec.Format.Font.Underline = Underline.None;
                }
                subTitleSec.Format.Alignment = ParagraphAlignment.Left;
            }
            catch (Exception Ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.Error, "Reportmodule_PDF : Add_SubTitle() ", Ex);
                bRetVal = false;
            }

            return bRetVal;
        }

        public bool Add_SubTitle(string subTitleText, ParagraphFormat format)
        {
            bool bRetVal = true;
            try
            {
                Paragraph subTitleSec = m_DocSection.AddParagraph();
                subTitleSec.AddText(subTitleText);
                // Replaces the whole paragraph format with the caller's object, so the module's
                // font name and sizes do not apply to this subtitle.
                subTitleSec.Format = format;
            }
            catch (Exception Ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.Error, "Reportmodule_PDF : Add_SubTitle() ", Ex);
                bRetVal = false;
            }

            return bRetVal;
        }

        public bool Add_ParameterValuePair(string parameter, string value)
        {
            // A null value adds nothing and returns false without logging. The parameter text is
            // not checked.
            if (value == null)
            {
                return false;
            }

            bool bRetVal = true;
            try
            {
                // Each pair becomes its own one-row borderless table, so consecutive calls stack
                // as separate tables rather than rows of one table.
                Table table = m_DocSection.AddTable();

                table.Format.Font.Name = m_TextFont;
                table.Format.Font.Size = m_FontSize_Text;
                table.TopPadding = 5;
                table.BottomPadding = 5;
                table.Borders.Color = Colors.Transparent;
                table.Borders.Visible = false;

                // The columns take 35%, 3% and 60% of the usable width, which in portrait is about
                // 166.7, 14.3 and 285.7 points, leaving 2% unused.
                table.AddColumn(A4_WIDTH * 0.35);
                table.AddColumn(A4_WIDTH * 0.03);
                table.AddColumn(A4_WIDTH * 0.60);

                Row newRow = table.AddRow();
                newRow.Cells[0].Format.Alignment = ParagraphAlignment.Justify;

                Paragraph parameterText = newRow.Cells[0].AddParagraph(parameter);
                parameterText.Format.Font.Bold = true;

                parameterText = (newRow.Cells[1].AddParagraph(":"));
                parameterText.Format.Font.Bold = true;

                parameterText = newRow.Cells[2].AddParagraph(value);
            }
            catch (Exception Ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.Error, "Reportmodule_PDF : Add_ParameterValuePair() ", Ex);
                bRetVal = false;
            }

            return bRetVal;
        }

        public bool AddHeaderInfo(HeaderInfo headerInfo)
        {
            bool bRetVal = true;
            try
            {
                // Header and footer go into the primary slots of the section that is current at
                // call time.
                HeaderFooter objHeader = m_DocSection.Headers.Primary;
                CreateHeader(objHeader.AddTable(), headerInfo);

                HeaderFooter objFooter = m_DocSection.Footers.Primary;
                // FooterText is shown as the footer's first text line and Date after the "Date: "
                // label. ImageRequired is not read.
                CreateFooter(objFooter.AddTable(), headerInfo.FooterText, headerInfo.Date);
            }
            catch (Exception Ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.Error, "ReportModule: AddHeaderInfo() ", Ex);
                bRetVal = false;
            }

            return bRetVal;
        }

        public void AddEmptyLine()
        {
            // An empty paragraph adds one blank line of spacing. There is no try block, so an
            // exception reaches the caller.
            m_DocSection.AddParagraph();
        }

        public bool AddSavedImages(ReportImage objImage)
        {
            bool bRetVal = true;
            try
            {
                // A blank paragraph separates the image block from the content above it.
                Paragraph paragraph = m_DocSection.AddParagraph();

                Table table;
                table = m_DocSection.AddTable();
                table.Format.Alignment = ParagraphAlignment.Left;
                table.BottomPadding = 5;

                // One full-width column whose single cell stacks the title, the image or a
                // placeholder, and the description as paragraphs.
                Column column = table.AddColumn(A4_WIDTH);

                Row newRow = table.AddRow();
                newRow.BottomPadding = 5;
                newRow.Cells[0].Format.Font.Name = m_TextFont;
                newRow.Cells[0].Format.Font.Size = m_FontSize_SubTitle;
                newRow.Cells[0].Format.Font.Color = Colors.Black;
                newRow.Cells[0].Format.Font.Bold = true;
                newRow.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                newRow.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                newRow.Cells[0].AddParagraph(objImage.ImageTitle);
                newRow.Cells[0].AddParagraph("");
                double imageWidth = A4_WIDTH;

                // File.Exists is false for a null path or for the empty default path, so an unset
                // ImagePath shows the placeholder instead of throwing.
                if (File.Exists(objImage.ImagePath) == true)
                {
                    MigraDocCore.DocumentObjectModel.Shapes.Image image = newRow.Cells[0].AddImage(MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.FromFile(objImage.ImagePath));
                    newRow.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    newRow.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    image.Width = imageWidth;

                    // With AutoSize false, the requested size is clamped and written back into the
                    // caller's ReportImage. For example, in portrait ImgWidth 500 becomes
                    // (int)476.2 = 476, and ImgHeight 900 becomes (int)(799.8 − 150) = 649.
                    if (objImage.AutoSize == false)
                    {
                        if (objImage.ImgWidth > A4_WIDTH) objImage.ImgWidth = (int)A4_WIDTH;
                        if (objImage.ImgHeight > A4_HEIGHT) objImage.ImgHeight = (int)(A4_HEIGHT - 150);
                        image.Width = objImage.ImgWidth;
                        image.Height = objImage.ImgHeight;
                    }
                }
                else
                {
                    // Placeholder branch: gray 10-point bold Arial is set on the cell format
                    // around a "No Image" line.
                    newRow.Cells[0].AddParagraph("");
                    newRow.Cells[0].Format.Font.Name = "Arial";
                    newRow.Cells[0].Format.Font.Size = 10;
                    newRow.Cells[0].Format.Font.Color = Colors.Gray;
                    newRow.Cells[0].Format.Font.Bold = true;
                    newRow.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    newRow.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    newRow.Cells[0].AddParagraph(" ------  No Image  ------");
                    newRow.Cells[0].AddParagraph("");
                }

                // A blank line and then the description close the block in both branches.
                newRow.Cells[0].AddParagraph("");
                newRow.Cells[0].AddParagraph(objImage.ImageDescription);
            }
            catch (Exception Ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.Error, "ReportModule: AddReportedImages() ", Ex);
                bRetVal = false;
            }

            return bRetVal;
        }

        public void StartNewPage()
        {
            try
            {
                // A new MigraDoc section starts on a new page by default, and replacing
                // m_DocSection sends all later content there. If this call fails, the old section
                // stays current.
                m_DocSection = m_PdfDoc.AddSection();
            }
            catch (Exception Ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.Error, "ReportModule_PDF : StartNewPage() ", Ex);
            }
        }

        void CreateHeader(Table objTable, HeaderInfo headerInfo)
        {
            objTable.Borders.Color = Colors.Transparent;

            // The side columns each take 20% (about 95.2 pt in portrait), and the middle column
            // takes the remaining 60%, so the three add up to the usable width.
            double columnWidth = A4_WIDTH * 0.2;
            Column column;

            column = objTable.AddColumn(columnWidth);
            column.Format.Alignment = ParagraphAlignment.Left;
            column = objTable.AddColumn(A4_WIDTH - (columnWidth * 2));
            column.Format.Alignment = ParagraphAlignment.Center;
            column.Format.Font.Name = m_TextFont;
            column = objTable.AddColumn(columnWidth);
            column.Format.Alignment = ParagraphAlignment.Right;
            Row row = objTable.AddRow();
            ParagraphFormat objFormat = new ParagraphFormat();

            // A missing or empty path leaves the cell empty. Images are sized 5 points narrower
            // than their column.
            if (File.Exists(headerInfo.ImagePathLeft) == true)
            {
                MigraDocCore.DocumentObjectModel.Shapes.Image image = row.Cells[0].AddImage(MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.FromFile(headerInfo.ImagePathLeft));
                row.Cells[0].VerticalAlignment = VerticalAlignment.Top;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
                image.Width = columnWidth - 5;
            }

            Paragraph paragraph = row.Cells[1].AddParagraph();
            // The title uses the body text size, not the title size, and is drawn in gray.
            paragraph.AddFormattedText(headerInfo.Title, new MigraDocCore.DocumentObjectModel.Font(m_TextFont, m_FontSize_Text));
            paragraph.Format.Font.Color = Colors.Gray;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[1].AddParagraph();

            if (File.Exists(headerInfo.ImagePathRight) == true)
            {
                MigraDocCore.DocumentObjectModel.Shapes.Image image = row.Cells[2].AddImage(MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.FromFile(headerInfo.ImagePathRight));
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[2].VerticalAlignment = VerticalAlignment.Center;
                image.Width = columnWidth - 5;
            }
            // All three cells get a 1-point gray bottom border and a 3-point spacer paragraph,
            // which together draw a rule under the header across the full width.
            for (int i = 0; i < 3; i++)
            {
                row.Cells[i].Borders.Bottom.Visible = true;
                row.Cells[i].Borders.Bottom.Color = Colors.Gray;
                row.Cells[i].Borders.Bottom.Width = 1;

                Paragraph paragraph1 = row.Cells[i].AddParagraph();
                paragraph1.Format.Font = new MigraDocCore.DocumentObjectModel.Font(m_TextFont, 3);
            }
        }

        /// <summary>
        /// The caller passes HeaderInfo.FooterText as versionNumber. A null date still prints
        /// "Date: ", because string concatenation treats null as empty.
        /// </summary>
        void CreateFooter(Table objTable, string versionNumber, string date)
        {
            // The footer is split 90% for the text and 10% for the page number.
            Column column = objTable.AddColumn(A4_WIDTH * 0.9);
            column.Borders.Color = Colors.Transparent;
            column.Format.Shading.Color = Colors.Transparent;
            column.Format.Font.Name = "Arial";
            column.Format.Font.Size = 8;
            column.Format.Font.Color = Colors.Gray;

            column = objTable.AddColumn(A4_WIDTH * 0.1);
            column.Borders.Color = Colors.Transparent;
            column.Format.Shading.Color = Colors.Transparent;
            column.Format.Font.Name = "Arial";
            column.Format.Font.Size = 8;
            column.Format.Font.Color = Colors.Gray;

            Row row = objTable.AddRow();

            // A 3-point empty paragraph pads the text below the top rule.
            Paragraph paragraph1 = row.Cells[0].AddParagraph();
            paragraph1.Format.Font = new MigraDocCore.DocumentObjectModel.Font(m_TextFont, 3);

            row.Cells[0].AddParagraph(versionNumber);
            row.Cells[0].Format.Font.Size = 8;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[0].AddParagraph("Date: " + date);
            row.Cells[0].Format.Font.Size = 8;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;

            // Gray top borders on both cells form a rule above the footer.
            row.Cells[0].Borders.Top.Visible = true;
            row.Cells[0].Borders.Top.Color = Colors.Gray;

            Paragraph par = row.Cells[1].AddParagraph("Page:    ");
            // The renderer fills the page field per page, so each page shows its own number.
            par.AddPageField();
            row.Cells[1].Format.Font.Size = 8;
            row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Center;

            row.Cells[1].Borders.Top.Visible = true;
            row.Cells[1].Borders.Top.Color = Colors.Gray;
        }

        /// <summary>
        /// Appends an optional underlined heading, then a bordered table: one shaded, bold header
        /// row from HeaderRow followed by one row per TableData entry.
        /// </summary>
        public bool AddReportTable(ReportTable reportTable, bool isColorColumnAdded = false)
        {
            try
            {
                string header = reportTable.TableHeader;
                List<string> tableHeaders = reportTable.HeaderRow;
                List<List<string>> tableDataList = reportTable.TableData;
                List<int> columnSizeList = reportTable.Size;

                // A blank paragraph precedes every table.
                m_DocSection.AddParagraph();

                if (reportTable.TableHeadingRequired)
                {
                    Paragraph paragraph = m_DocSection.AddParagraph(header);
                    paragraph.Format.Font.Name = m_TextFont;
                    paragraph.Format.Font.Size = m_FontSize_TableHead;
                    paragraph.Format.Font.Bold = true;
                    paragraph.Format.Font.Underline = Underline.Single;
                    paragraph.Format.Alignment = ParagraphAlignment.Left;

                    m_DocSection.AddParagraph();
                }

                Table table = m_DocSection.AddTable();
                table.Borders.Visible = true;
                table.Format.Font.Name = m_TextFont;
                table.Format.Font.Size = m_FontSize_Text;

                // This check runs after the table has been added, so a false return leaves the
                // heading and an empty table in the section.
                if (tableHeaders.Count == 0) return false;

                double sumArea = 0;
                // Size entries are percentages of the usable width.
                for (int i = 0; i < columnSizeList.Count; i++)
                {
                    sumArea += columnSizeList[i];
                }

                bool isAlignmentNeeded = false;
                double areaLeftForAlignment = 0;                
                // Centering spacer. For example, sizes 30 and 30 add up to 60, so a borderless,
                // unshaded column of (100 − 60) / 2 = 20% (about 95.2 pt in portrait) goes first.
                // A sum of 100 or more adds no spacer.
                if (sumArea < 100)
                {
                    isAlignmentNeeded = true;
                    areaLeftForAlignment = (100 - sumArea) / 2;
                    Column column = table.AddColumn(areaLeftForAlignment * A4_WIDTH / 100);
                    column.Borders.Top.Visible = false;
                    column.Borders.Bottom.Visible = false;
                    column.Borders.Left.Visible = false;
                    column.Shading.Visible = false;
                }

                // One column per header. Each Size percent becomes points through × A4_WIDTH /
                // 100, so 30 gives about 142.9 pt in portrait.
                for (int i = 0; i < tableHeaders.Count; i++)
                {
                    double columnSize = (A4_WIDTH) / tableHeaders.Count;
                    if (i < columnSizeList.Count)
                    {
                        columnSize = columnSizeList[i];
                    }
                    Column column = table.AddColumn(columnSize * A4_WIDTH / 100);
                }

                Row row = table.AddRow();
                // HeadingFormat makes MigraDoc repeat this row at the top of each page the table
                // continues onto.
                row.HeadingFormat = true;
                row.Shading.Color = Colors.Lavender;
                row.Shading.Visible = true;
                row.Format.Font.Bold = true;

                // rowIndex is a cell index. It starts at 1 when the spacer exists, so every row
                // skips the spacer cell.
                int rowIndex = 0;
                if(isAlignmentNeeded)
                {
                    row.Cells[rowIndex].Shading.Visible = false;
                    rowIndex++;
                }    

                for (int i = 0 ; i < tableHeaders.Count; i++, rowIndex++)
                {
                    row.Cells[rowIndex].AddParagraph(tableHeaders[i]);
                }

                for (int eachTableRow = 0; eachTableRow < tableDataList.Count; eachTableRow++)
                {
                    row = table.AddRow();
                    rowIndex = 0;
                    if (isAlignmentNeeded) rowIndex++;

                    List<string> columns = tableDataList[eachTableRow];
                    int numberOfColumns = columns.Count;

                    Color textColor = Colors.Black;

                    // With isColorColumnAdded and more than two entries, the last entry is a flag
                    // and is not printed. A flag of "1" turns the row red, so {"A","B","1"} prints
                    // A and B in red.
                    if (isColorColumnAdded)
                    {
                        if (columns.Count > 2)
                        {
                            numberOfColumns = columns.Count - 1;
                            if (columns[numberOfColumns] == "1")
                            {
                                textColor = Colors.Red;
                            }
                        }
                    }

                    for (int i = 0; i < numberOfColumns; i++, rowIndex++)
                    {
                        // Null entries are replaced in the caller's own list, so the ReportTable
                        // is modified.
                        if(columns[i] == null)
                        {
                            columns[i] = "Invalid";
                        }    
                        row.Cells[rowIndex].AddParagraph(columns[i]);
                        // The font color is set on the row, so all its cells share textColor. A
                        // data row with fewer entries than headers leaves its trailing cells
                        // blank.
                        row.Format.Font.Color = textColor;
                    }
                }
                return true;
            }
            catch (Exception Ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.Error, "ReportModule : CreateReportTable() ", Ex);
                return false;
            }
        }

        public bool SaveReportToFile(string fileName)
        {
            try
            {
                // The true argument requests Unicode text encoding. The whole document is laid out
                // here, so every Add_ call must come before this method.
                PdfDocumentRenderer renderer = new PdfDocumentRenderer(true);
                renderer.Document = m_PdfDoc;
                renderer.RenderDocument();
                // Page layout and the left trim margin are set on the rendered PdfDocument after
                // RenderDocument and before Save.
                renderer.PdfDocument.PageLayout = PdfPageLayout.OneColumn;
                renderer.PdfDocument.Settings.TrimMargins.Left = 10;
                renderer.PdfDocument.Save(fileName);
                return true;
            }
            catch (Exception Ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.Error, "ReportModulePDF : SaveReportToFile(string fileName)", Ex);
                return false;
            }
        }

        /// <summary>
        /// Interleaves two tables in one grid. After each reportTable1 row come a light-blue row of
        /// reportTable2 headers and the matching reportTable2 data. Only reportTable1 supplies the
        /// heading and the column widths.
        /// </summary>
        public bool AddMultipleReportTable(ReportTable reportTable1, ReportTable reportTable2)
        {
            try
            {
                string header = reportTable1.TableHeader;
                List<string> tableHeaders = reportTable1.HeaderRow;
                List<List<string>> tableDataList = reportTable1.TableData;
                List<int> columnSizeList = reportTable1.Size;

                string header1 = reportTable2.TableHeader;
                List<string> tableHeaders1 = reportTable2.HeaderRow;
                List<List<string>> tableDataList1 = reportTable2.TableData;
                List<int> columnSizeList1 = reportTable2.Size;

                m_DocSection.AddParagraph();

                if (reportTable1.TableHeadingRequired)
                {
                    Paragraph paragraph = m_DocSection.AddParagraph(header);
                    paragraph.Format.Font.Name = m_TextFont;
                    paragraph.Format.Font.Size = m_FontSize_TableHead;
                    paragraph.Format.Font.Bold = true;
                    paragraph.Format.Font.Underline = Underline.Single;
                    paragraph.Format.Alignment = ParagraphAlignment.Left;

                    m_DocSection.AddParagraph();
                }

                Table table = m_DocSection.AddTable();
                table.Borders.Visible = true;
                table.Format.Font.Name = m_TextFont;
                table.Format.Font.Size = m_FontSize_Text;

                if (tableHeaders.Count == 0) return false;

                double sumArea = 0;
                for (int i = 0; i < columnSizeList.Count; i++)
                {
                    sumArea += columnSizeList[i];
                }

                bool isAlignmentNeeded = false;
                double areaLeftForAlignment = 0;
                // Here a sum of exactly 100 also adds a spacer, of zero width.
                if (sumArea <= 100)
                {
                    isAlignmentNeeded = true;
                    areaLeftForAlignment = (100 - sumArea) / 2;
                    Column column = table.AddColumn(areaLeftForAlignment * A4_WIDTH / 100);
                    column.Borders.Top.Visible = false;
                    column.Borders.Bottom.Visible = false;
                    column.Borders.Left.Visible = false;
                    column.Shading.Visible = false;
                }

                for (int i = 0; i < tableHeaders.Count; i++)
                {
                    double columnSize = (A4_WIDTH) / tableHeaders.Count;

                    if (i < columnSizeList.Count)
                    {
                        columnSize = columnSizeList[i];
                    }

                    Column column = table.AddColumn(columnSize * A4_WIDTH / 100);
                }

                Row row = table.AddRow();
                row.HeadingFormat = true;
                row.Shading.Color = Colors.Lavender;
                row.Shading.Visible = true;
                row.Format.Font.Bold = true;

                int rowIndex = 0;
                int rowIndex1 = 0;

                if (isAlignmentNeeded)
                {
                    row.Cells[rowIndex].Shading.Visible = false;
                    rowIndex++;
                }

                for (int i = 0; i < tableHeaders.Count; i++, rowIndex++)
                {
                    row.Cells[rowIndex].AddParagraph(tableHeaders[i]);
                }

                int dataListIndex = 0;

                for (int eachTableRow = 0; eachTableRow < tableDataList.Count; eachTableRow++)
                {
                    // Only the first data row adds its own row. Later iterations write into the
                    // row added at the end of the previous iteration.
                    if (eachTableRow == 0)
                    {
                        row = table.AddRow();
                    }

                    rowIndex = 0;

                    if (isAlignmentNeeded) rowIndex++;

                    List<string> columns = tableDataList[eachTableRow];

                    for (int i = 0; i < columns.Count; i++, rowIndex++)
                    {
                        if (columns[i] == null)
                        {
                            columns[i] = "Invalid";
                        }

                        row.Cells[rowIndex].AddParagraph(columns[i]);
                    }

                    // The second table's headers and data start at cell 2 and fill cells 2 to 4,
                    // so the grid needs at least five columns counting the spacer.
                    rowIndex1 = 2;
                    row = table.AddRow();

                    //Second Table Header

                    for (int i = 0; i < tableHeaders1.Count; i++, rowIndex1++)
                    {
                        row.HeadingFormat = true;
                        row.Shading.Color = Colors.LightBlue;
                        row.Shading.Visible = true;
                        row.Format.Font.Bold = true;
                        row.Cells[rowIndex1].AddParagraph(tableHeaders1[i]);
                    }

                    // dataListIndex persists across outer iterations, so the k-th reportTable1 row
                    // pairs with the k-th reportTable2 entry.
                    for (; dataListIndex < tableDataList1.Count; dataListIndex++)
                    {
                        List<string> columns1 = tableDataList1[dataListIndex];
                        int columnCount = 0;

                        // Each reportTable2 entry is split into rows of three cells. With six
                        // values, the first pass writes values 0 to 2 (columnCount 3, and 6/3 ≠
                        // 3/3). The second pass writes values 3 to 5 (columnCount 6, and 6/3 ==
                        // 6/3), then breaks.
                        for (int i = 0; i < columns1.Count; i++, rowIndex1++)
                        {
                            row = table.AddRow();
                            rowIndex1 = 1;

                            // Values are written only when the spacer exists. Otherwise
                            // columnCount stays 0 and the added rows stay empty.
                            if (isAlignmentNeeded)
                            {
                                for (int j = 0; j < 3; j++, columnCount++)
                                {
                                    rowIndex1++;
                                    if (columns1[columnCount] == null)
                                    {
                                        columns1[columnCount] = "Invalid";
                                    }

                                    row.Cells[rowIndex1].AddParagraph(columns1[columnCount]);
                                }
                            }

                            if (columns1.Count / 3 == columnCount / 3)
                            {
                                break;
                            }
                        }

                        // Once the entry is fully written, the index is advanced here because
                        // break skips the loop's own increment, and control returns to the outer
                        // loop.
                        if (!(columnCount < columns1.Count))
                        {
                            dataListIndex++;
                            break;
                        }
                    }

                    // Adds the row the next reportTable1 entry will fill. No row is added after
                    // the last entry.
                    if(eachTableRow < (tableDataList.Count - 1))
                    {
                        row = table.AddRow();
                    }    
                }
                return true;
            }
            catch (Exception Ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.Error, "ReportModule : CreateReportTable() ", Ex);
                return false;
            }
        }

    }

    #region --HeaderInfo--
    /// <summary>
    /// Settings for the page header and footer, read by AddHeaderInfo. The constructor sets the
    /// image paths, footer text and date to empty strings, so unset images are skipped by
    /// File.Exists and the footer prints "Date: " with nothing after it.
    /// </summary>
    public class HeaderInfo
    {
        string m_Title;
        string m_ImagePathLeft;
        string m_ImagePathRight;
        /// <summary>
        /// Stored, but ReportModule_PDF does not read it.
        /// </summary>
        bool m_ImageRequired;

        string m_FooterText;
        string m_Date;

        public string Title { get { return m_Title; } set { m_Title = value; } }
        public string ImagePathLeft { get { return m_ImagePathLeft; } set { m_ImagePathLeft = value; } }
        public string ImagePathRight { get { return m_ImagePathRight; } set { m_ImagePathRight = value; } }
        public bool ImageRequired { get { return m_ImageRequired; } set { m_ImageRequired = value; } }
        public string FooterText { get { return m_FooterText; } set { m_FooterText = value; } }
        public string Date { get { return m_Date; } set { m_Date = value; } }

        public HeaderInfo(string title, bool imageRequired)
        {
            m_Title = title;
            m_ImagePathLeft = "";
            m_ImagePathRight = "";
            m_ImageRequired = imageRequired;
            m_FooterText = "";
            m_Date = "";
        }
    }
    #endregion --HeaderInfo--

    #region --Report Table--
    /// <summary>
    /// A row-major grid of strings, plus header labels and column widths given as percentages of
    /// the usable page width.
    /// </summary>
    public class ReportTable
    {
        string m_TableHeader;
        bool m_TableHeadingRequired;
        List<int> m_Size;
        List<string> m_HeaderRow;
        List<List<string>> m_TableData;
        public string TableHeader {get { return m_TableHeader; } set { m_TableHeader = value; } }
        public bool TableHeadingRequired { get { return m_TableHeadingRequired; } set { m_TableHeadingRequired = value; } }
        public List<int> Size { get { return m_Size; }set { m_Size = value; } }
        public List<string> HeaderRow { get { return m_HeaderRow; } set { m_HeaderRow = value; } }
        public List<List<string>> TableData { get { return m_TableData; } set { m_TableData = value; } }

        public ReportTable()
        {
            m_Size = new List<int>();
            m_HeaderRow = new List<string>();
            m_TableData = new List<List<string>>();
            m_TableHeadingRequired = false;
            m_TableHeader = "";
        }

        /// <summary>
        /// Keeps HeaderRow and Size aligned by index. Sizes that add up to less than 100 make
        /// AddReportTable center the table.
        /// </summary>
        public void AddHeader(string headerString, int size)
        {
            m_HeaderRow.Add(headerString);
            m_Size.Add(size);
        }

        /// <summary>
        /// Stores the list by reference. AddReportTable may overwrite null entries in it with
        /// "Invalid", and with a color column the last entry acts as a flag.
        /// </summary>
        public void AddTableRow(List<string> objRow)
        {
            m_TableData.Add(objRow);
        }
    }
    #endregion --Report Table--

    #region --Report Image--
    /// <summary>
    /// Caption, description, file path and optional fixed size for AddSavedImages. With AutoSize
    /// true, the default, the 100 × 100 size is ignored and the image spans the usable width.
    /// </summary>
    public class ReportImage
    {
        string m_ImageTitle;
        string m_ImageDescription;
        string m_ImagePath;
        int m_Height;
        int m_Width;
        bool m_AutoSize;

        /// <summary>
        /// Sizes are in points. AddSavedImages clamps them in place when AutoSize is false.
        /// </summary>
        public int ImgWidth { get { return m_Width; } set { m_Width = value; } }
        public int ImgHeight { get { return m_Height; } set { m_Height = value; } }
        public bool AutoSize { get { return m_AutoSize; } set { m_AutoSize = value; } }

        public string ImageTitle { get { return m_ImageTitle; } set { m_ImageTitle = value; } }
        public string ImageDescription { get { return m_ImageDescription; } set { m_ImageDescription = value; } }
        public string ImagePath { get { return m_ImagePath; } set { m_ImagePath = value; } }

        public ReportImage()
        {
            m_ImageTitle = "";
            m_ImageDescription = "";
            m_ImagePath = "";
            m_Width = 100;
            m_Height = 100;
            m_AutoSize = true;
        }
    }
    #endregion --Report Image--
}
