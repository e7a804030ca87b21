/*
 * Builds A4 PDF reports with MigraDocCore and renders them to a file with PdfSharpCore. The
 * constructor creates the document and a first section with fixed margins, font defaults and a
 * scaled content width (A4_WIDTH), and every column width below is derived from that width. The
 * public Add methods append paragraphs and tables to whichever section m_DocSection currently
 * points at. AddHeaderInfo builds the header and footer and remembers them, so StartNewPage can
 * open a new section and apply the same header and footer again. Most failures are logged through
 * the optional host and reported as false, and SaveReportToFile renders everything added so far.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Visitors;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using System;
using System.Collections.Generic;
using System.IO;

namespace AppFrameWork
{
    /// <summary>
    /// Holds one report document that is built up by successive calls, so the order of Add calls is
    /// the order of content in the PDF.
    /// </summary>
    public class ReportModule_PDF
    {
        /// <summary>
        /// The whole MigraDoc document, to which sections are only appended.
        /// </summary>
        private MigraDocCore.DocumentObjectModel.Document m_PdfDoc;
        /// <summary>
        /// Current section that every Add method writes into; StartNewPage replaces it, and earlier
        /// sections keep their content and their own header and footer.
        /// </summary>
        private MigraDocCore.DocumentObjectModel.Section m_DocSection;

        /// <summary>
        /// Returns the section that is current at call time, so a reference taken before
        /// StartNewPage keeps pointing at the earlier section.
        /// </summary>
        public Section ReportSection => m_DocSection;
        private string m_TextFont;

        /// <summary>
        /// Point sizes, defaulted by both constructors to 15, 13, 12 and 11; each Add method reads
        /// them when it runs, so a setter only affects content added after it.
        /// </summary>
        private int m_FontSize_Title;
        private int m_FontSize_SubTitle;
        private int m_FontSize_TableHead;
        private int m_FontSize_Text;
        /// <summary>
        /// Stays null when the parameterless constructor is used, which is why every logging call
        /// checks it first.
        /// </summary>
        private Host m_Host = null;
        /// <summary>
        /// Both constructors overwrite these starting values with scaled widths and heights in
        /// points.
        /// </summary>
        private double A4_WIDTH = XUnit.FromCentimeter(21.0).Point;
        private double A4_HEIGHT = XUnit.FromCentimeter(29.7).Point;

        /// <summary>
        /// Read only by the one-argument Add_SubTitle.
        /// </summary>
        private bool m_bSubTitleUnderLine = true;

        /// <summary>
        /// Changes the stored size without touching content that was already added.
        /// </summary>
        public void SetTitleFontSize(int iSize)
        {
            m_FontSize_Title = iSize;
        }
        public void SetSubTitleFontSize(int iSize)
        {
            m_FontSize_SubTitle = iSize;
        }
        public void SetTableHeaderFontSize(int iSize)
        {
            m_FontSize_TableHead = iSize;
        }
        public void SetTextFontSize(int iSize)
        {
            m_FontSize_Text = iSize;
        }
        public void SetSubTitleUnderLine(bool bUnderLine)
        {
            m_bSubTitleUnderLine = bUnderLine;
        }
        /// <summary>
        /// Applies the shared page setup to one section; StartNewPage calls it for every new
        /// section because a new section does not take these margins from the first one.
        /// </summary>
        private void SetupSectionMargins(Section section)
        {
            if (section == null) return;

            // Same margin setup used for both Portrait and Landscape
            section.PageSetup.Orientation = m_PageOrientation;
            // Orientation comes from m_PageOrientation, so constructors must set that field before
            // calling this method.
            section.PageSetup.PageFormat = PageFormat.A4;

            // Increased top margin for header spacing (3.2 cm)
            section.PageSetup.TopMargin = Unit.FromCentimeter(3.2);

            // Header distance (small gap between header and content)
            section.PageSetup.HeaderDistance = Unit.FromCentimeter(0.8);

            // Footer distance
            section.PageSetup.FooterDistance = Unit.FromCentimeter(0.8);

            // Bottom margin increased for footer to avoid overlap (2.2 cm)
            section.PageSetup.BottomMargin = Unit.FromCentimeter(2.2);

            // Left plus right margin is 3 cm, which leaves 18 cm of a 21 cm portrait page for
            // content, more than the 80 percent (16.8 cm) that A4_WIDTH uses.
            section.PageSetup.LeftMargin = Unit.FromCentimeter(1.5);
            section.PageSetup.RightMargin = Unit.FromCentimeter(1.5);
        }
        /// <summary>
        /// Stores the host for logging, sets up A4 in the given orientation with one ready section,
        /// and derives the content width and height used by every table.
        /// </summary>
        public ReportModule_PDF(Host host,MigraDocCore.DocumentObjectModel.Orientation pageOrientation = Orientation.Portrait)
        {
            m_Host = host;
            // Assigned before SetupSectionMargins runs, because that method reads this field.
            m_PageOrientation = pageOrientation;
            //Initialize PDF Document
            m_PdfDoc = new MigraDocCore.DocumentObjectModel.Document();

            //Setup the Page Size and Orientations
            m_PdfDoc.DefaultPageSetup.Orientation = pageOrientation;
            m_PdfDoc.DefaultPageSetup.PageFormat = PageFormat.A4;
            // Creates the first section so Add methods can be called straight after construction.
            m_DocSection = m_PdfDoc.AddSection();
            SetupSectionMargins(m_DocSection);

            //Setup the Default Fonts
            m_TextFont = "Arial";

            // Default point sizes for the title, subtitle, table heading and body text.
            m_FontSize_Title = 15;
            m_FontSize_SubTitle = 13;
            m_FontSize_TableHead = 12;
            m_FontSize_Text = 11;

            //Since Custom Report Size is Missing, dynamically scale the report size based on page Orientation Choosen
            if (pageOrientation == Orientation.Portrait)
            {
                // Portrait: 21 cm is about 595.28 pt, times 0.8 gives about 476.22 pt wide; 29.7
                // cm is about 841.89 pt, times 0.95 gives about 799.80 pt high.
                A4_WIDTH = XUnit.FromCentimeter(21.0).Point * 0.8;
                A4_HEIGHT = XUnit.FromCentimeter(29.7).Point * 0.95;
            }
            else
            {
                //For Landscape
                A4_WIDTH = XUnit.FromCentimeter(29.7).Point * 0.8;
                // Landscape: width is about 841.89 times 0.8, or 673.51 pt, and height is about
                // 595.28 times 0.8, or 476.22 pt.
                A4_HEIGHT = XUnit.FromCentimeter(21.0).Point * 0.8;
            }
        }


        /// <summary>
        /// Same setup as the host constructor but always portrait and with no host, so exceptions
        /// are caught but not logged.
        /// </summary>
        public ReportModule_PDF()
        {
            m_PageOrientation = Orientation.Portrait;
            //Initialize PDF Document
            m_PdfDoc = new MigraDocCore.DocumentObjectModel.Document();

            //Setup the Page Size and Orientations
            m_PdfDoc.DefaultPageSetup.Orientation = Orientation.Portrait;
            m_PdfDoc.DefaultPageSetup.PageFormat = PageFormat.A4;
            m_DocSection = m_PdfDoc.AddSection();
            SetupSectionMargins(m_DocSection);

            //Setup the Default Fonts
            m_TextFont = "Arial";

            m_FontSize_Title = 15;
            m_FontSize_SubTitle = 13;
            m_FontSize_TableHead = 12;
            m_FontSize_Text = 11;

            // Same portrait values as the other constructor: about 476.22 pt by 799.80 pt.
            A4_WIDTH = XUnit.FromCentimeter(21.0).Point * 0.8;
            A4_HEIGHT = XUnit.FromCentimeter(29.7).Point * 0.95;
        }

        //Add_SubTitle
        public bool Add_SubTitle(string subTitleText)
        {
            // Adds a bold, left-aligned subtitle in the subtitle size; returns false only when an
            // exception was caught and logged.
            bool status = true;

            try
            {
                Paragraph objParaSubTitle = m_DocSection.AddParagraph();
                objParaSubTitle.AddText(subTitleText);
                objParaSubTitle.Format.Font.Name = m_TextFont;
                objParaSubTitle.Format.Font.Size = m_FontSize_SubTitle;
                objParaSubTitle.Format.Font.Bold = true;

                // The underline choice is taken from the flag at call time, so
                // SetSubTitleUnderLine must be called before the subtitles it should affect.
                if (m_bSubTitleUnderLine)
                {
                    objParaSubTitle.Format.Font.Underline = MigraDocCore.DocumentObjectModel.Underline.Single;
                }
                else
                {
                    objParaSubTitle.Format.Font.Underline = MigraDocCore.DocumentObjectModel.Underline.None;
                }
                objParaSubTitle.Format.Alignment = ParagraphAlignment.Left;
            }
            catch (Exception ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : Add_SubTitle() ", ex);
                status = false;
            }
            return status;
        }

        //Add_SubTitle
        public bool Add_SubTitle(string subTitleText, MigraDocCore.DocumentObjectModel.ParagraphFormat format)
        {
            // Adds the text and then gives the paragraph the caller's format instead of the
            // module's font, size and underline settings.
            bool status = true;
            try
            {
                Paragraph objParaSubTitle = m_DocSection.AddParagraph();
                objParaSubTitle.AddText(subTitleText);
                // Replaces the paragraph's whole format with the passed object, so a null or
                // partly filled format decides how the subtitle looks.
                objParaSubTitle.Format = format;
            }
            catch (Exception ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : Add_SubTitle() ", ex);
                status = false;
            }
            return status;
        }

        //Add_ParameterValuePair
        public bool Add_ParameterValuePair(string parameter, string value)
        {
            // A null value returns false before anything is added; the parameter text has no such
            // check.
            if(value == null)
            {
                return false;
            }
            bool status = true;
            try
            {
                // Each pair becomes its own one-row, three-column table, so consecutive calls
                // stack as separate tables.
                MigraDocCore.DocumentObjectModel.Tables.Table objTable = m_DocSection.AddTable();

                objTable.Format.Font.Name = m_TextFont;
                objTable.Format.Font.Size = m_FontSize_Text;
                objTable.TopPadding = 5;
                objTable.BottomPadding = 5;

                //Transparent Border to Fit Exact two columns, the table width will be full size unwanted if table has 2 cells
                objTable.Borders.Color = MigraDocCore.DocumentObjectModel.Colors.Transparent;
                // Borders are hidden so the pair reads as a line of text, not as a grid.
                objTable.Borders.Visible = false;

                // Portrait example: 35, 3 and 60 percent of 476.22 pt give about 166.68, 14.29 and
                // 285.73 pt for label, colon and value.
                objTable.AddColumn(A4_WIDTH * 0.35);
                objTable.AddColumn(A4_WIDTH * 0.03);
                objTable.AddColumn(A4_WIDTH * 0.60);

                MigraDocCore.DocumentObjectModel.Tables.Row objRow = objTable.AddRow();
                // Right-aligned labels end at the colon column, so the colons line up across
                // stacked pairs.
                objRow.Cells[0].Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right;
                Paragraph objPara = objRow.Cells[0].AddParagraph(parameter);
                objPara.Format.Font.Bold = true;
                objPara = objRow.Cells[1].AddParagraph(":");
                objPara.Format.Font.Bold = true;
                objPara = objRow.Cells[2].AddParagraph(value);
            }
            catch (Exception ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : Add_ParameterValuePair() ", ex);
                status = false;
            }
            return status;
        }

        //AddHeaderInfo
        private HeaderInfo m_LastHeaderInfo = null;
        /// <summary>
        /// Defaults to portrait and is overwritten by each constructor before the first margin
        /// setup.
        /// </summary>
        private MigraDocCore.DocumentObjectModel.Orientation m_PageOrientation = Orientation.Portrait;

        public bool AddHeaderInfo(HeaderInfo headerInfo)
        {
            // Stored before it is applied, so StartNewPage reuses it even if this apply fails;
            // passing null clears it and stops later pages from getting a header.
            m_LastHeaderInfo = headerInfo;
            return ApplyHeaderInfoToSection(m_DocSection, headerInfo);
        }

        /// <summary>
        /// Fills the section's primary header and footer from headerInfo; returns false for a null
        /// section or info, or when an exception is logged.
        /// </summary>
        private bool ApplyHeaderInfoToSection(Section section, HeaderInfo headerInfo)
        {
            if (section == null || headerInfo == null) return false;
            bool status = true;
            try
            {
                // Each non-empty image path is passed to the static ReportHtml call before the
                // header is built; the right path is skipped when it equals the left one, so the
                // same path is not passed twice.
                if (!string.IsNullOrEmpty(headerInfo.ImagePathLeft))
                {
                    ReportHtml.SaveBrivatraLogoImage(headerInfo.ImagePathLeft);
                }
                if (!string.IsNullOrEmpty(headerInfo.ImagePathRight) && headerInfo.ImagePathRight != headerInfo.ImagePathLeft)
                {
                    ReportHtml.SaveBrivatraLogoImage(headerInfo.ImagePathRight);
                }

                MigraDocCore.DocumentObjectModel.HeaderFooter objHeader = section.Headers.Primary;
                // Clearing first means applying header info again replaces the header table
                // instead of stacking another one under it.
                objHeader.Elements.Clear();
                Table objTable_Header = objHeader.AddTable();
                CreateHeader(objTable_Header, headerInfo);

                MigraDocCore.DocumentObjectModel.HeaderFooter objFooter = section.Footers.Primary;
                objFooter.Elements.Clear();
                Table objTable_Footer = objFooter.AddTable();
                // FooterText goes into the footer's first line and Date into the line below it.
                CreateFooter(objTable_Footer, headerInfo.FooterText, headerInfo.Date);
            }
            catch (Exception ex)
            {
                if (m_Host != null)
                    m_Host.WriteToDebugLogger(DebugModeType.STATUS, "ReportModule: AddHeaderInfo() ", ex);
                status = false;
            }
            return status;
        }

        //AddEmptyLine()
        public void AddEmptyLine()
        {
            // An empty paragraph adds one line of vertical space at the current position.
            m_DocSection.AddParagraph();
        }

        //AddSavedImages
        public bool AddSavedImages(ReportImage objImage)
        {
            // Adds one single-cell table holding the image title, the image or a placeholder, and
            // the description.
            bool status = true;

            try
            {
                // Blank paragraph that separates the image block from the content above it.
                Paragraph objPara = m_DocSection.AddParagraph();
                Table objTable_Images = m_DocSection.AddTable();
                objTable_Images.Format.Alignment = ParagraphAlignment.Left;
                
                objTable_Images.BottomPadding = 5;

                // One column as wide as the whole content width.
                Column objColumnImage = objTable_Images.AddColumn(A4_WIDTH);

                Row objRowImage = objTable_Images.AddRow();
                objRowImage.BottomPadding = 5;

                objRowImage.Cells[0].Format.Font.Name = m_TextFont;
                objRowImage.Cells[0].Format.Font.Size = m_FontSize_SubTitle;
                objRowImage.Cells[0].Format.Font.Color = Colors.Black;
                objRowImage.Cells[0].Format.Font.Bold = true;
                objRowImage.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                objRowImage.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                objRowImage.Cells[0].AddParagraph(objImage.ImageTitle);
                // The empty paragraph puts a blank line between the title and the image.
                objRowImage.Cells[0].AddParagraph("");

                double doc_width = A4_WIDTH;

                // When the file is missing, the cell shows a gray placeholder line instead of
                // failing.
                if (File.Exists(objImage.ImagePath))
                {
                    Image objGlimmerImage = objRowImage.Cells[0].AddImage(ImageSource.FromFile(objImage.ImagePath));
                    objRowImage.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    objRowImage.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    // Full content width is the default, and it stays in effect when AutoSize is
                    // true.
                    objGlimmerImage.Width = doc_width;
                    // With AutoSize off, the caller's sizes are clamped and written back into
                    // objImage; portrait example: width 600 becomes 476, and height 900 becomes
                    // (int)(799.80 - 150), which is 649.
                    if (!objImage.AutoSize)
                    {
                        if (objImage.ImgWidth > A4_WIDTH)
                        {
                            objImage.ImgWidth = (int)A4_WIDTH;
                        }
                        if (objImage.ImgHeight > A4_HEIGHT)
                        {
                            // Clamps to 150 pt less than the content height, not to the content
                            // height itself.
                            objImage.ImgHeight = (int)(A4_HEIGHT - 150.0);
                        }
                        objGlimmerImage.Width = objImage.ImgWidth;
                        objGlimmerImage.Height = objImage.ImgHeight;
                    }
                }
                else
                {
                    // The font settings below apply to the cell format, so the title paragraph
                    // already added also takes the gray 10 pt style.
                    objRowImage.Cells[0].AddParagraph("");
                    objRowImage.Cells[0].Format.Font.Name = "Arial";
                    objRowImage.Cells[0].Format.Font.Size = 10;
                    objRowImage.Cells[0].Format.Font.Color = Colors.Gray;
                    objRowImage.Cells[0].Format.Font.Bold = true;
                    objRowImage.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    objRowImage.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    objRowImage.Cells[0].AddParagraph(" ------  No Image  ------");
                    objRowImage.Cells[0].AddParagraph("");
                }

                // Blank line and then the description, added whether or not the image was found.
                objRowImage.Cells[0].AddParagraph("");
                objRowImage.Cells[0].AddParagraph(objImage.ImageDescription);
            }
            catch(Exception ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "ReportModule: AddReportedImages() ", ex);
                status = false;
            }
            return status;
        }

        //StartNewPAge
        public void StartNewPage()
        {
            // Starts a new section, which MigraDoc begins on a new page by default.
            try
            {
                //this inner newSection is essential to attach custom header footer
                m_DocSection = m_PdfDoc.AddSection();
                SetupSectionMargins(m_DocSection);
                // The header and footer from the last AddHeaderInfo call are copied onto the new
                // section; without it, later pages would have no header or footer.
                if (m_LastHeaderInfo != null)
                {
                    ApplyHeaderInfoToSection(m_DocSection, m_LastHeaderInfo);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the method gives the caller no success flag.
                if (m_Host != null)
                    m_Host.WriteToDebugLogger(DebugModeType.STATUS, "ReportModule_PDF : StartNewPage() ", ex);
            }
        }

        /// <summary>
        /// Builds a three-column header row split 25, 50 and 25 percent of A4_WIDTH (about 119, 238
        /// and 119 pt in portrait): logo on the left, gray title in the centre, empty on the right.
        /// </summary>
        private void CreateHeader(Table objTable, HeaderInfo headerInfo)
        {
            objTable.Borders.Color = Colors.Transparent;
            // Layout: left logo | title (centered) | right (empty)
            double colLeft = A4_WIDTH * 0.25;
            // These fractions add up to exactly A4_WIDTH, so the header is as wide as the report
            // tables.
            double colCenter = A4_WIDTH * 0.50;
            double colRight = A4_WIDTH * 0.25;

            Column objCol = objTable.AddColumn(colLeft);
            objCol.Format.Alignment = ParagraphAlignment.Left;

            Column objCol1 = objTable.AddColumn(colCenter);
            objCol1.Format.Alignment = ParagraphAlignment.Center;
            objCol1.Format.Font.Name = m_TextFont;

            Column objCol2 = objTable.AddColumn(colRight);
            objCol2.Format.Alignment = ParagraphAlignment.Right;

            Row objRow = objTable.AddRow();
            // Uses the left image, and falls back to the right one when the left path is empty or
            // the file does not exist; with neither available, the left cell stays empty.
            string logoPath = headerInfo.ImagePathLeft;
            if (string.IsNullOrEmpty(logoPath) || !File.Exists(logoPath))
            {
                logoPath = headerInfo.ImagePathRight;
            }
            if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
            {
                Image objGlimmerImage = objRow.Cells[0].AddImage(ImageSource.FromFile(logoPath));
                objRow.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                objRow.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                // Fixed 4.2 cm width with the aspect ratio locked, so the height follows the
                // logo's proportions.
                objGlimmerImage.Width = "4.2cm";
                objGlimmerImage.LockAspectRatio = true;
            }

            Paragraph objPara = objRow.Cells[1].AddParagraph();
            // The title uses the body text size, not the title size.
            MigraDocCore.DocumentObjectModel.Font font = new Font(m_TextFont, m_FontSize_Text);
            font.Bold = true;
            objPara.AddFormattedText(headerInfo.Title, font);
            objPara.Format.Font.Color = Colors.Gray;
            objPara.Format.Alignment = ParagraphAlignment.Center;
            objRow.Cells[1].VerticalAlignment = VerticalAlignment.Center;

            // Gives the right cell a paragraph even though it never holds an image.
            objRow.Cells[2].AddParagraph(""); //In case No images given, make right cell as Empty

            //Header Line Style
            for (int nCellIndex = 0; nCellIndex < 3; nCellIndex++)
            {
                // A 1 pt gray bottom border on all three cells draws one line under the header.
                objRow.Cells[nCellIndex].Borders.Bottom.Visible = true;
                objRow.Cells[nCellIndex].Borders.Bottom.Color = Colors.Gray;
                objRow.Cells[nCellIndex].Borders.Bottom.Width = 1;
                Paragraph objParaEmpty = objRow.Cells[nCellIndex].AddParagraph();
                // A 2 pt empty paragraph adds a little space between the content and that line.
                objParaEmpty.Format.Font = new Font(m_TextFont, 2);
            }
        }

        /// <summary>
        /// Builds a two-column footer, 90 and 10 percent of A4_WIDTH: the footer text and date
        /// centred on the left, the page number on the right, with a gray rule above.
        /// </summary>
        private void CreateFooter(Table objTable, string versionNumber, string date)
        {
            // Column defaults set gray 8 pt Arial for both footer cells.
            Column objColumn = objTable.AddColumn(A4_WIDTH * 0.90);
            objColumn.Borders.Color = Colors.Transparent;
            objColumn.Format.Shading.Color = Colors.Transparent;
            objColumn.Format.Font.Name = "Arial";
            objColumn.Format.Font.Size = 8;
            objColumn.Format.Font.Color = Colors.Gray;

            objColumn = objTable.AddColumn(A4_WIDTH * 0.10);
            objColumn.Borders.Color = Colors.Transparent;
            objColumn.Format.Shading.Color = Colors.Transparent;
            objColumn.Format.Font.Name = "Arial";
            objColumn.Format.Font.Size = 8;
            objColumn.Format.Font.Color = Colors.Gray;

            Row objRow = objTable.AddRow();


            Paragraph objPara = objRow.Cells[0].AddParagraph();
            // A 3 pt empty paragraph keeps the text a little below the top rule.
            objPara.Format.Font = new Font(m_TextFont, 3);

            // The first parameter holds whatever FooterText the header info carried.
            objRow.Cells[0].AddParagraph(versionNumber);
            objRow.Cells[0].Format.Font.Size = 8;
            objRow.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            objRow.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

            objRow.Cells[0].AddParagraph("Date: " + date);
            objRow.Cells[0].Format.Font.Size = 8;
            objRow.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            objRow.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

            objRow.Cells[0].Borders.Top.Visible = true;
            objRow.Cells[0].Borders.Top.Color = Colors.Gray;

            // AddPageField inserts the current page number when the document is rendered, so each
            // page shows its own number.
            Paragraph objPagePara = objRow.Cells[1].AddParagraph("Page:    ");
            objPagePara.AddPageField();

            objRow.Cells[1].Format.Font.Size = 8;
            objRow.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            objRow.Cells[1].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

            objRow.Cells[1].Borders.Top.Visible = true;
            objRow.Cells[1].Borders.Top.Color = Colors.Gray;
        }

        //AddReportTable
        public bool AddReportTable(ReportTable reportTable, bool isColorColumnAdded = false) 
        {
            // Adds an optional underlined heading and then a bordered table; returns false when
            // there are no header columns or when an exception is logged.
            try
            {
                string tableHeader = reportTable.TableHeader;
                List<string> tableHeaderColumns = reportTable.HeaderRow;
                List<List<string>> tableData = reportTable.TableData;
                List<int> columnSize = reportTable.Size;

                // Blank paragraph that separates the table from the content above it.
                m_DocSection.AddParagraph();

                if (reportTable.TableHeadingRequired)
                {
                    Paragraph objPara = m_DocSection.AddParagraph(tableHeader);
                    objPara.Format.Font.Name = m_TextFont;
                    objPara.Format.Font.Size = m_FontSize_TableHead;
                    objPara.Format.Font.Bold = true;
                    objPara.Format.Font.Underline = MigraDocCore.DocumentObjectModel.Underline.Single;
                    objPara.Format.Alignment = ParagraphAlignment.Left;

                    m_DocSection.AddParagraph();
                }

                Table objTable = m_DocSection.AddTable();
                objTable.Borders.Visible = true;
                objTable.Format.Font.Name = m_TextFont;
                objTable.Format.Font.Size = m_FontSize_Text;
                // This check comes after AddTable, so for an empty header list an empty table has
                // already been added to the section.
                if (tableHeaderColumns.Count == 0) return false;

                // Size values are read as percentages of A4_WIDTH.
                double getTotal = 0.0;
                for (int i = 0; i < columnSize.Count; i++)
                {
                    getTotal = getTotal + columnSize[i];
                }

                // Correct the column widths based on the total percentage 
                // of column widths

                bool addFirstColumn = false;
                double valToBeAdded = 0.0; //if column size is less then 100%;
                // Example: sizes 30 and 40 add up to 70, so a spacer of (100 - 70) / 2 = 15
                // percent, about 71.43 pt in portrait, is put in front and the table sits centred;
                // a total of 100 or more adds no spacer.
                if (getTotal < 100.0)
                {
                    addFirstColumn = true;
                    valToBeAdded = (100.0 - getTotal) / 2.0;
                    Column tempColumn = objTable.AddColumn((valToBeAdded * A4_WIDTH) / 100.0);
                    tempColumn.Borders.Top.Visible = false;
                    tempColumn.Borders.Bottom.Visible = false;
                    tempColumn.Borders.Left.Visible = false;
                    tempColumn.Shading.Visible = false;
                }

                // A header without a matching Size entry gets a fallback value, and that value
                // also goes through the percentage formula below.
                for (int i = 0; i < tableHeaderColumns.Count; i++)
                {
                    double columnWidth = A4_WIDTH / tableHeaderColumns.Count;
                    if (i < columnSize.Count)
                    {
                        columnWidth = columnSize[i];
                    }
                    Column objColumn = objTable.AddColumn((columnWidth * A4_WIDTH) / 100.0);
                }

                //Add table Header
                Row objRow = objTable.AddRow();
                // HeadingFormat makes the lavender header row repeat at the top of each page the
                // table spans.
                objRow.HeadingFormat = true;
                objRow.Shading.Color = Colors.Lavender;
                objRow.Shading.Visible = true;
                objRow.Format.Font.Bold = true;

                //HeaderTemplate
                int nColumnCount = 0;
                // Spacer cell is skipped and left unshaded, so the data columns start at index 1.
                if (addFirstColumn)
                {
                    objRow.Cells[nColumnCount].Shading.Visible = false;
                    nColumnCount += 1;
                }
                for (int i = 0; i < tableHeaderColumns.Count; i++, nColumnCount++)
                {
                    objRow.Cells[nColumnCount].AddParagraph(tableHeaderColumns[i]);
                }

                // Each data row becomes one table row; a row with more cells than the table has
                // columns throws, and the method then returns false.
                for (int i = 0; i < tableData.Count; i++)
                {
                    objRow = objTable.AddRow();

                    nColumnCount = 0;
                    if (addFirstColumn) nColumnCount += 1;

                    List<string> tableDataRow = tableData[i];
                    int tableDataRowCount = tableDataRow.Count;
                    Color cColor = Colors.Black;

                    // With the flag set and more than two entries in a row, the last entry is
                    // treated as a marker and not printed; "1" makes the row's default colour red.
                    if (isColorColumnAdded)
                    {
                        if (tableDataRow.Count > 2)
                        {
                            tableDataRowCount = tableDataRow.Count - 1;
                            if (tableDataRow[tableDataRowCount] == "1")
                            {
                                cColor = Colors.Red;
                            }
                        }
                    }
                    // The colour carries forward within the row: for ["A", "PASS", "x"], A is
                    // black, PASS and x are green; a "FAIL" cell turns it red for the cells after
                    // it.
                    for (int j = 0; j < tableDataRowCount; j++, nColumnCount++)
                    {
                        // Null cells are printed as "Invalid", and the caller's list is changed to
                        // match.
                        if (tableDataRow[j] == null)
                        {
                            tableDataRow[j] = "Invalid";
                        }
                        objRow.Cells[nColumnCount].AddParagraph(tableDataRow[j]);
                        if (tableDataRow[j] == "FAIL")
                        {
                            cColor = Colors.Red;
                            objRow.Cells[nColumnCount].Format.Font.Color = cColor;
                        }
                        else if (tableDataRow[j] == "PASS")
                        {
                            cColor = Colors.Green;
                            objRow.Cells[nColumnCount].Format.Font.Color = cColor;
                        }
                        else
                        {
                            objRow.Cells[nColumnCount].Format.Font.Color = cColor;
                        }

                        // The row's font colour ends up as the colour of the last cell processed.
                        objRow.Format.Font.Color = cColor;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "ReportModule : CreateReportTable() ", ex);
                return false;
            }
        }

        //SaveReportToFile
        public bool SaveReportToFile(string fileName)
        {
            try
            {
                // The true argument asks the renderer for Unicode output; rendering covers every
                // section added so far.
                PdfDocumentRenderer pdfRenderer = new PdfDocumentRenderer(true);
                pdfRenderer.Document = m_PdfDoc;
                pdfRenderer.RenderDocument();
                // The file is written only when rendering produced a PdfDocument.
                if (pdfRenderer.PdfDocument != null)
                {
                    // OneColumn tells PDF viewers to show pages as one continuous column.
                    pdfRenderer.PdfDocument.PageLayout = PdfPageLayout.OneColumn;
                    pdfRenderer.PdfDocument.Settings.TrimMargins.Left = 10;
                    pdfRenderer.PdfDocument.Save(fileName);
                }
                return true;
            }
            catch(Exception ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "ReportModulePDF : SaveReportToFile(string fileName)", ex);
                return false;
            }
        }

        /// <summary>
        /// Builds one table from two reports: after each main row it adds a light-blue sub-header
        /// row and then the next unused row of the second table, split into groups of three cells.
        /// </summary>
        public bool AddMultipleReportTable(ReportTable reportTable1,ReportTable reportTable2)
        {
            try
            {
                string tableHeader = reportTable1.TableHeader;
                List<string> tableHeaderColumns = reportTable1.HeaderRow;
                List<List<string>> tableData = reportTable1.TableData;
                List<int> columnSize = reportTable1.Size;

                string tableHeaderSub = reportTable2.TableHeader;
                List<string> tableHeaderSubColumns = reportTable2.HeaderRow;
                List<List<string>> tableDataSub = reportTable2.TableData;
                List<int> columnSizeSub = reportTable2.Size;


                // Heading, blank lines, column widths and the lavender header row are built from
                // reportTable1 only; reportTable2 supplies only sub-headers and sub-data.
                m_DocSection.AddParagraph();

                if (reportTable1.TableHeadingRequired)
                {
                    Paragraph objPara = m_DocSection.AddParagraph(tableHeader);
                    objPara.Format.Font.Name = m_TextFont;
                    objPara.Format.Font.Size = m_FontSize_TableHead;
                    objPara.Format.Font.Bold = true;
                    objPara.Format.Font.Underline = MigraDocCore.DocumentObjectModel.Underline.Single;
                    objPara.Format.Alignment = ParagraphAlignment.Left;

                    m_DocSection.AddParagraph();
                }

                Table objTable = m_DocSection.AddTable();
                objTable.Borders.Visible = true;
                objTable.Format.Font.Name = m_TextFont;
                objTable.Format.Font.Size = m_FontSize_Text;
                if (tableHeaderColumns.Count == 0) return false;

                double getTotal = 0.0;
                for (int i = 0; i < columnSize.Count; i++)
                {
                    getTotal = getTotal + columnSize[i];
                }

                // Correct the column widths based on the total percentage 
                // of column widths

                bool addFirstColumn = false;
                double valToBeAdded = 0.0; //if column size is less then 100%;
                // Here a total of exactly 100 still adds a spacer column, with zero width.
                if (getTotal <= 100.0)
                {
                    addFirstColumn = true;
                    valToBeAdded = (100.0 - getTotal) / 2.0;
                    Column tempColumn = objTable.AddColumn((valToBeAdded * A4_WIDTH) / 100.0);
                    tempColumn.Borders.Top.Visible = false;
                    tempColumn.Borders.Bottom.Visible = false;
                    tempColumn.Borders.Left.Visible = false;
                    tempColumn.Shading.Visible = false;
                }

                for (int i = 0; i < tableHeaderColumns.Count; i++)
                {
                    double columnWidth = A4_WIDTH / tableHeaderColumns.Count;
                    if (i < columnSize.Count)
                    {
                        columnWidth = columnSize[i];
                    }
                    Column objColumn = objTable.AddColumn((columnWidth * A4_WIDTH) / 100.0);
                }

                //Add table Header
                Row objRow = objTable.AddRow();
                objRow.HeadingFormat = true;
                objRow.Shading.Color = Colors.Lavender;
                objRow.Shading.Visible = true;
                objRow.Format.Font.Bold = true;

                //HeaderTemplate
                int nColumnCount = 0, nSubColumnCount = 0;
                // Spacer cell is left unshaded, and the main data starts at index 1.
                if (addFirstColumn)
                {
                    objRow.Cells[nColumnCount].Shading.Visible = false;
                    nColumnCount += 1;
                }
                for (int i = 0; i < tableHeaderColumns.Count; i++, nColumnCount++)
                {
                    objRow.Cells[nColumnCount].AddParagraph(tableHeaderColumns[i]);
                }

                  //add table data, then table sub data in sequential manner
                int nSubTableProcessedRowNum = 0;
                //loop table data rows
                for (int i = 0; i < tableData.Count; i++)
                {
                    // The first data row gets a new row here; later main rows reuse the row added
                    // at the end of the previous pass.
                    if(i==0)
                    {
                        //add row after, table headers are added
                        objRow = objTable.AddRow();                        
                    }

                    //add table row data
                    nColumnCount = 0;
                    if (addFirstColumn) nColumnCount += 1;

                    List<string> tableDataRow = tableData[i];                 
                    // Main rows are printed as they are, with no PASS, FAIL or marker colouring.
                    for (int j = 0; j < tableDataRow.Count; j++, nColumnCount++)
                    {
                        if (tableDataRow[j] == null)
                        {
                            tableDataRow[j] = "Invalid";
                        }
                        objRow.Cells[nColumnCount].AddParagraph(tableDataRow[j]);                       
                    }

                    // Sub-headers start at the third cell, index 2, whatever the main layout is.
                    nSubColumnCount = 2;
                    //add sub table headers
                    objRow = objTable.AddRow();
                    // The row formatting is set only inside this loop, so with no sub-headers the
                    // row stays plain and empty.
                    for (int j=0;j< tableHeaderSubColumns.Count;j++,nSubColumnCount++)
                    {                    
                            //table header formatting
                            objRow.HeadingFormat = true;
                            objRow.Shading.Color = Colors.LightBlue;
                            objRow.Shading.Visible = true;
                            objRow.Format.Font.Bold = true;
                        objRow.Cells[nSubColumnCount].AddParagraph(tableHeaderSubColumns[j]);
                    }


                    //add sub table data rows
                    for (;nSubTableProcessedRowNum< tableDataSub.Count;nSubTableProcessedRowNum++)
                    {
                        //get each row data from table data
                        List<string> tableRowSubData = tableDataSub[nSubTableProcessedRowNum];

                        // Read position within the current sub row; it advances three cells per
                        // table row.
                        int nRowDataLength = 0;
                        //loop each time 3 columns from table data row and increment row data length
                        for (int j = 0; j < tableRowSubData.Count; j++,nSubColumnCount++)
                        {
                            //create table row and increment cell accordingly
                            objRow = objTable.AddRow();
                            // Reset so the three increments below place values in cells 2, 3 and
                            // 4; the table therefore needs at least five columns.
                            nSubColumnCount = 1;
                            // process 3 columns at once, add blank cell for first columnao
                            if (addFirstColumn)
                            {
                                //add blank cell
                                for (int k = 0; k < 3; k++, nRowDataLength++)
                                {
                                    nSubColumnCount++;
                                    // Null sub cells are printed as "Invalid" and replaced in the
                                    // caller's list.
                                    if (tableRowSubData[nRowDataLength] == null)
                                    {
                                        tableRowSubData[nRowDataLength] = "Invalid";
                                    }
                                    objRow.Cells[nSubColumnCount].AddParagraph(tableRowSubData[nRowDataLength]);
                                    
                                }
                            }

                            //following block require, otherwise it will increment j to inner loop! which already increments j
                            if ((tableRowSubData.Count / 3) == (nRowDataLength / 3))
                            {
                                // Stops after the last full group of three: a six-value sub row
                                // gives two table rows, and the check passes when nRowDataLength
                                // reaches 6 (6 / 3 equals 6 / 3).
                                break;
                            }
                        }

                        //table row may have less than equal to 3 column data, loop will exit immediately
                        if (nRowDataLength >= tableRowSubData.Count)
                        {
                            //switch next row of table data
                            nSubTableProcessedRowNum++;
                            // Once the sub row is used up, the counter moves past it and only one
                            // sub row is taken per main row; a sub row whose length is not a
                            // multiple of three reads past its end above, throws, and makes the
                            // method return false.
                            break;
                        }

                    }
                    //add new row at the end of table subrow data rows, otherwise the table will not have any more rows left
                        if (i < (tableData.Count - 1))
                    {
                        // Prepares the row for the next main entry, so no empty row is left after
                        // the last one.
                        objRow = objTable.AddRow();
                    }

                }

                // True once all main rows and their sub rows have been added.
                return true;
                    }
                catch (Exception ex)
                {
                    // Logged with the same text as AddReportTable, so the log does not show which
                    // of the two methods failed.
                    m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "ReportModule : CreateReportTable() ", ex);
                    return false;
                }
        }
    }

}
