/*
 * Builds an HTML report in memory and writes it to a file. The constructor opens a head with a
 * charset meta tag and a style block, then opens the body on an HtmlTextWriter that wraps a
 * StringWriter. Each Add method then appends headings, result lines, images or tables as raw HTML
 * strings, in the order the caller invokes them. CreateHtmlDoc or CreateAPIHtmlDoc should come
 * last, since they copy whatever the StringWriter holds at that moment into the target file.
 * TestResult values choose the text and cell colors, and link and target names let summary lines
 * and table cells point at each other.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web.UI;

using System.Text;
using System.Text.RegularExpressions;
using AppFrameWork;


namespace AppFrameWork
{
    public partial class ReportHtml
    {
        #region Variables and Data Members
        /// <summary>
        /// Accumulates the whole document text, because _writer writes into it. The two Create
        /// methods read its StringBuilder directly, so anything written after they run is not
        /// saved.
        /// </summary>
        public StringWriter _stringWriter;
        public StringWriter _stringWriterBuf2;
        /// <summary>
        /// Every Add method writes through this writer. It is created once in the constructor, so a
        /// ReportHtml instance produces exactly one document.
        /// </summary>
        readonly HtmlTextWriter _writer;
        readonly HtmlStyle _newstyle = new HtmlStyle();

        public List<HtmlDetailResult> ListHtmlDetailResult = new List<HtmlDetailResult>();
        /// <summary>
        /// Static, so it is shared by every instance in the process. The constructor increments it
        /// once per new report.
        /// </summary>
        private static int _expcolindex;
        /// <summary>
        /// Closing markup appended after the title by AddTitleWithBrivatraLogo. It is paired with
        /// _imgaeBrivatra, which supplies the opening part.
        /// </summary>
        private static string _endstring;

        /// <summary>
        /// Opening markup written before the report title. SaveBrivatraLogoImage extracts the
        /// base64 image data embedded in this string.
        /// </summary>
        private static string _imgaeBrivatra;

        /// <summary>
        /// Saves the base64 logo image embedded in the title HTML to a file.
        /// </summary>
        public static void SaveBrivatraLogoImage(string filePath)
        {
            // Every failure is swallowed by the empty catch: a null field, invalid base64 or an
            // I/O error leaves no file and raises nothing to the caller.
            try
            {
                if (string.IsNullOrEmpty(filePath)) return;
                var dir = Path.GetDirectoryName(filePath);
                // Missing parent folders are created first so that WriteAllBytes does not fail. A
                // bare file name yields an empty directory and skips this step.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                int start = _imgaeBrivatra.IndexOf("base64,");
                if (start < 0) return;
                // Skips the seven characters of the "base64," marker so that start points at the
                // first data character. For example, in "...base64,QUJD'..." start lands on Q.
                start += 7;
                int end = _imgaeBrivatra.IndexOf("'", start);
                // The data ends at the next single quote, or at a double quote if there is none.
                // When no terminator is found, or it falls right at start, nothing is written.
                if (end < 0) end = _imgaeBrivatra.IndexOf("\"", start);
                if (end <= start) return;
                string base64 = _imgaeBrivatra.Substring(start, end - start).Trim();
                byte[] bytes = Convert.FromBase64String(base64);
                File.WriteAllBytes(filePath, bytes);
            }
            catch { /* ignore */ }
        }
        #endregion Variables and Data Members

        #region Constructors and Destructors
        public ReportHtml(string FileName)
        {
            // Counts reports built in this process. The static counter is not reset per instance.
            _expcolindex++;
            _stringWriter = new StringWriter();
            _stringWriterBuf2 = new StringWriter();
            _writer = new HtmlTextWriter(_stringWriter);
            // The head holds a UTF-8 meta tag and the stylesheet text from HtmlStyle. Both tags
            // are closed before the body is opened.
            _writer.RenderBeginTag(HtmlTextWriterTag.Head);
            _writer.WriteLine("<meta http-equiv='Content-Type' content='text/html; charset=UTF-8'>");
            _writer.RenderBeginTag(HtmlTextWriterTag.Style);
            _writer.WriteLine(_newstyle.styleHTML);
            _writer.RenderEndTag();
            _writer.RenderEndTag();
            // The body is opened here and stays open. All later Add calls write inside it.
            _writer.RenderBeginTag(HtmlTextWriterTag.Body);
        }
        #endregion Constructors and Destructors

        #region Public Properties
        public string ExpandWord { get; set; }

        public string CollapseWord { get; set; }

        public string DisplayWord { get; set; }
        #endregion Public Properties

        #region Functions
        private void AddLine(string linedata, int autospace = 0, Color textcolor = new Color())
        {
            // Splits the text on newline characters, and each piece is rendered as its own h4
            // line. For example, "a\nb" produces two headings.
            string[] strvalue = Regex.Split(linedata, "\\n");
            if (strvalue.Length > 0)
            {
                foreach (string strtext in strvalue)
                {
                    AddLineData(strtext, autospace, textcolor);
                }
            }
            else
            {
                AddLineData(linedata, autospace, textcolor);
            }
            
        }

        private void AddLineData(string content, int autospace = 0, Color textcolor = new Color())
        {
            // The default parameter is the empty Color, whose Name is "0". That case is replaced
            // by a fixed gray.
            if(textcolor.Name == "0") textcolor = Color.FromArgb(132, 152, 159);
            string colorname = textcolor.Name;

            int actualsize = content.Length;
            string actualText = content.Trim();

            int trimmedSize = actualText.Length;
            // Counts the whitespace removed from both ends. One non-breaking-space entity is added
            // per removed character, and autospace adds more. For example, "  abc" with autospace
            // 2 gives four entities followed by the untrimmed "  abc".
            int spacecount = actualsize - trimmedSize;

            string paddedText = "";
            for (int i = 0; i < spacecount; i++)
                paddedText += "&nbsp";

            for (int i = 0; i < autospace; i++)
                paddedText += "&nbsp";

            // The original, untrimmed content is appended, so the visible indent comes from both
            // the entities and the raw spaces.
            paddedText += content;
            string headingHtml = "<h4 style=\"Color:" + colorname + "\"> " + paddedText + " </h4>";
            _writer.WriteLine(headingHtml);
        }

        public void AddWriteLine(string content)
        {
            _writer.WriteLine(content);
        }

        /// <summary>
        /// Writes the title as an h1 heading and then embeds the image as a PNG data URI at 70%
        /// width between two line breaks. The base64 text is inserted unchanged.
        /// </summary>
        public void AddImage(string title, string base64String)
        {
            AddHeading(title);
            string data = "<img  width=\"70%\"   src=\"data:image/png;base64," + base64String + "\" alt=\"Eye Diagram\" />";
            _writer.WriteLine("<br>");
            _writer.WriteLine(data);
            _writer.WriteLine("<br>");
        }

        public void AddTitleWithBrivatraLogo(string titlestring)
        {
            // Writes the static prefix, the title and the static suffix as one line.
            _writer.WriteLine(_imgaeBrivatra + titlestring+ _endstring);
        }

        private void AddTestSummaryWithLink(HtmlTitleAndLink htmlTitleAndLink)
        {
            string colorname = Color.FromArgb(132, 152, 159).ToString();

            string strData = htmlTitleAndLink.HeadDetailData;
            int actualsize = strData.Length;
            string actualText = htmlTitleAndLink.HeadDetailData.Trim();

            int leftsize = actualText.Length;
            // Same leading and trailing whitespace padding as AddLineData, but without any extra
            // autospace.
            int spacecount = actualsize - leftsize;

            string paddedText = "";
            for (int i = 0; i < spacecount; i++)
                paddedText += "&nbsp";

            paddedText += htmlTitleAndLink.HeadDetailData;

            Color resultcolor = Color.DarkSlateGray;
            // Parses the result text into TestResult to choose its color. PASS and WARNING share
            // green, and any value that matches no case falls back to dark slate gray.
            switch (htmlTitleAndLink.HeadResultData.ToEnum<TestResult>())
            {
                case TestResult.PASS:
                case TestResult.WARNING:
                    resultcolor = Color.Green;
                    break;
                case TestResult.NA:
                    resultcolor = Color.Gray;
                    break;
                case TestResult.INCOMPLETE:
                    resultcolor = Color.Orange;
                    break;
                case TestResult.NOT_EXECUTED:
                    resultcolor = Color.DarkGoldenrod;
                    break;
                case TestResult.FAIL:
                    resultcolor = Color.Red;
                    break;
                default:
                    resultcolor = Color.DarkSlateGray;
                    break;
            }


            string resultdata = " <d style=\"Color:" + resultcolor.Name + ";FONT-SIZE: 9pt;FONT-WEIGHT: bold;\"> " + htmlTitleAndLink.HeadResultData + " </d>";
            // The anchor is named Linkdatavalue and points to #Linktargetvalue. AddTable builds
            // its cell anchors the opposite way, named by the target value and pointing to the
            // link value, so a summary line and a table cell can jump to each other.
            string headingHtml = "<h4 style=\"Color:" + colorname + "\"> <a name= " + htmlTitleAndLink.Linkdatavalue + " href=#" + htmlTitleAndLink.Linktargetvalue + ">" + paddedText + " : </a>" + resultdata + " </h4>";
            _writer.WriteLine(headingHtml);
        }

        public void AddHeading(string content, bool isline = false, Color textcolor = new Color())
        {
            // An omitted color is the empty Color, whose Name is "0", and is replaced by a fixed
            // hex color. Named colors become their name, and others become ARGB hex text.
            if (textcolor.Name == "0") textcolor =ColorTranslator.FromHtml("#F26522");
            string colorname = textcolor.Name;
            string headingHtml;
            // isline selects a smaller h3 heading, and otherwise an h1 heading is written.
            if (isline) {
                headingHtml = "<h3 style=\"Color:"+colorname+"\"> " + content + " </h3>";
            }
            else {
                headingHtml = "<h1 style=\"Color:" + colorname + "\"> " + content + "</h1>";
            }
            _writer.WriteLine(headingHtml);
        }

        public void AddHtmlDetail(string title, List<HtmlDetailResult> lstHtmlDetailResults)
        {
            AddHeading(title);
           
            // For each result, writes one linked summary line and then its detail lines indented
            // by NoOfSpaces. The whole group is preceded by a single h1 title.
            foreach (HtmlDetailResult htmlTitleAndLink in lstHtmlDetailResults)
            {
                AddTestSummaryWithLink(htmlTitleAndLink.ObjhtmlTitleAndLinkDetail);

                if (htmlTitleAndLink.ListHtmlLineDetail.Count > 0)
                {
                    foreach (var htmlLineDetail in htmlTitleAndLink.ListHtmlLineDetail)
                    {
                        var resultstringcolor = Color.DarkSlateGray;
                        string finaldata = "";
                        // NOT_EXECUTED lines show only their text. Every other result gets a
                        // colored " : RESULT" suffix using the declared name.
                        if (htmlLineDetail.TestResultDetails != TestResult.NOT_EXECUTED)
                        {
                            // NA is green here, while the summary line colors NA gray.
                            if (htmlLineDetail.TestResultDetails == TestResult.PASS || htmlLineDetail.TestResultDetails == TestResult.WARNING || htmlLineDetail.TestResultDetails == TestResult.NA )
                            {
                                resultstringcolor = Color.Green;
                            }
                            else if (htmlLineDetail.TestResultDetails == TestResult.FAIL)
                            {
                                resultstringcolor = Color.Red;
                            }
                            else if (htmlLineDetail.TestResultDetails == TestResult.INCOMPLETE)
                            {
                                resultstringcolor = Color.Orange;
                            }
                            else
                            {
                                resultstringcolor = Color.DarkSlateGray;
                            }

                            finaldata = htmlLineDetail.LineDetail + " : <d style=\"Color:" + resultstringcolor.Name + "\"> "
                                + htmlLineDetail.TestResultDetails.DeclaredName() + " </d>";
                            
                        }
                        else
                        {
                            finaldata = htmlLineDetail.LineDetail;
                        }
                        
                       // The line is passed through AddLine, so embedded newlines split into
                       // separate h4 lines, each carrying the same indent.
                       AddLine(finaldata, 
                           htmlLineDetail.NoOfSpaces, Color.DarkSlateGray);
                    }
                }
            }
        }

        public void AddTable(HtmlTable mHtmlTable)
        {
            string tableTag;
            bool headerflag = false;
            if (!string.IsNullOrEmpty(mHtmlTable.TableHeader))
            {
                string tableHeader = mHtmlTable.TableHeader.Trim();
                // The header is compared before any anchor wrapping, ignoring case and surrounding
                // spaces. Only this fixed set of titles gets the bordered-table class.
                if (
                     tableHeader.Equals("AMS Summary", System.StringComparison.OrdinalIgnoreCase) ||
                     tableHeader.Equals("DUT Information", System.StringComparison.OrdinalIgnoreCase) ||
                     tableHeader.Equals("Test Information", System.StringComparison.OrdinalIgnoreCase) 
                     ||
                   tableHeader.Equals("Controller and Instrument Information", System.StringComparison.OrdinalIgnoreCase)   ||
                   tableHeader.Equals("Power Delivery 3.2 Tests Information", System.StringComparison.OrdinalIgnoreCase)   ||
                   tableHeader.Equals("Product Capabilities", System.StringComparison.OrdinalIgnoreCase)  ||
                         tableHeader.Equals("Source Capabilities", System.StringComparison.OrdinalIgnoreCase) 
                         ||
                         tableHeader.Equals("Sink Capabilities", System.StringComparison.OrdinalIgnoreCase) ||
                        tableHeader.Equals("SVIdsList", System.StringComparison.OrdinalIgnoreCase) ||
                        tableHeader.Equals("DUT Max Power", System.StringComparison.OrdinalIgnoreCase)
                    )
                {
                    headerflag = true;
                }
            }
            string styleValue = headerflag ? " class=\"bordered-table\"" : "";
            // A width of 0 means no width attribute and a fixed table layout. Any other value is
            // written as a percentage of the page width.
            if (mHtmlTable.Width == 0)
            {
                tableTag = "<table " + styleValue + " style=\"border-collapse: collapse; table-layout:fixed; \"border='0' cellspacing='" + mHtmlTable.Cellspacing + "'" + " cellpadding='" + mHtmlTable.Cellpadding + "'>";
            }
            else
            {
                tableTag = "<table " + styleValue + " style=\"border-collapse: collapse; \"" + " width='" + mHtmlTable.Width + "%'  border='0' cellspacing='" + mHtmlTable.Cellspacing + "'" + " cellpadding='" + mHtmlTable.Cellpadding + "'>";
            }
            if (mHtmlTable.TableHeader_Id != "")
            {
                // This overwrites the caller's TableHeader, so calling AddTable twice on the same
                // table wraps the header in a second anchor.
                mHtmlTable.TableHeader = "<a style=\"text-decoration: none; color:inherit; \"name= " + mHtmlTable.TableHeader_Id + ">"+ mHtmlTable.TableHeader + "</a> ";
            }
            AddHeading(mHtmlTable.TableHeader);
            _writer.WriteLine(tableTag);
            int count = mHtmlTable.TableData.Count;
            for (int i = 0; i < count; i++)
            {
                HtmlRow htmlRow = mHtmlTable.TableData[i];
                List<HtmlColumn> lstHtmlColumn = mHtmlTable.TableData[i].HtmlColumn;
                int countC = mHtmlTable.TableData[i].HtmlColumn.Count();
                bool headerString = mHtmlTable.TableData[i].IsHeader;
                bool titleString = mHtmlTable.TableData[i].IsTitlePacket;
                _writer.WriteLine("<tr>");
                for (int j = 0; j < countC; j++)
                {
                    string htmlString;
                    string linkDataValue = "";
                    string linkTargetDataValue = "";
                    string colspanType = "";
                    string stylevalue = "";
                    string cellTag = "";
                    int colspanValue = lstHtmlColumn[j].ColSpan;
                    // Title rows get a fixed text and background style on every cell. A colored
                    // result cell then replaces this with its own style.
                    if (titleString)
                        stylevalue = " style=\"color:#000000;background-color:#031B6130;\" ";

                    // Any ColSpan of zero or more is emitted, so only negative values omit the
                    // attribute.
                    if (colspanValue >=0)
                    {
                        colspanType = " colspan=" + colspanValue;
                    }
                    if (headerString) cellTag = "th";
                    else cellTag = "td";
                    if (!lstHtmlColumn[j].IsColumnColor)
                    {
                        // The opening tag is left unfinished inside the width value's quote. Each
                        // branch below appends "'>" to close it, except the image branch.
                        htmlString = "<" + cellTag + stylevalue + colspanType + " align='" + lstHtmlColumn[j].HAlign + "' valign='top'" + " width='" + lstHtmlColumn[j].ColumnWidth;
                    }
                    else
                    {
                        Color backgroundcolor;
                        Color textcolor;
                        // The cell text is matched against the declared result names to pick a
                        // background. Text that matches none gets Transparent and keeps the
                        // earlier style value.
                        if (lstHtmlColumn[j].ColumnData == TestResult.PASS.DeclaredName() || lstHtmlColumn[j].ColumnData == TestResult.NA.DeclaredName())
                        {
                            backgroundcolor = Color.LawnGreen;
                            textcolor = Color.Blue;

                            stylevalue = " style=\"color:" + textcolor + ";background-color:" + backgroundcolor.Name + ";\" ";
                        }
                        else if (lstHtmlColumn[j].ColumnData == TestResult.FAIL.DeclaredName())
                        {
                            backgroundcolor = Color.Red;
                            textcolor = Color.Blue;

                            stylevalue = " style=\"color:" + textcolor + ";background-color:" + backgroundcolor.Name + ";\" ";
                        }
                        else if (lstHtmlColumn[j].ColumnData == TestResult.WARNING.DeclaredName())
                        {
                            backgroundcolor = Color.LightBlue;
                            textcolor = Color.Blue;

                            stylevalue = " style=\"color:" + textcolor + ";background-color:" + backgroundcolor.Name + ";\" ";
                        }
                        else if (lstHtmlColumn[j].ColumnData == TestResult.INCOMPLETE.DeclaredName())
                        {
                            backgroundcolor = Color.Gold;
                            textcolor = Color.Blue;

                            stylevalue = " style=\"color:" + textcolor + ";background-color:" + backgroundcolor.Name + ";\" ";
                        }
                        else if (lstHtmlColumn[j].ColumnData == TestResult.NOT_EXECUTED.DeclaredName())
                        {
                            backgroundcolor = Color.DarkGoldenrod;
                            textcolor = Color.Blue;

                            stylevalue = " style=\"color:" + textcolor + ";background-color:" + backgroundcolor.Name + ";\" ";
                        }
                        else
                        {
                            backgroundcolor = Color.Transparent;
                        }

                        htmlString = "<" + cellTag + " class=\"NoHover\"" + stylevalue + colspanType + " align='" + lstHtmlColumn[j].HAlign + "' valign='top'" + " width='" + lstHtmlColumn[j].ColumnWidth + " bgcolor=" + backgroundcolor.ToString();
                    }

                    // LinkIndex and TargetIndex are one-based column positions. For example,
                    // LinkIndex 2 matches j = 1. When both point at the same column, the cell
                    // becomes a single anchor that is both named and linked.
                    if (htmlRow.LinkIndex >= 0 && htmlRow.TargetIndex >= 0 && htmlRow.LinkIndex - 1 == j && htmlRow.TargetIndex - 1 == j)
                    {
                        // The literal text "null" acts as a marker for no value, leaving the name
                        // or href empty.
                        if(htmlRow.LinkDataValue != "null")
                         linkDataValue = htmlRow.LinkDataValue ;

                        if (htmlRow.LinkTargetDataValue != "null")
                         linkTargetDataValue = htmlRow.LinkTargetDataValue ;

                        string testdata = "<a name="+ linkTargetDataValue  + " href=#"+ linkDataValue  + " >";
                        htmlString = htmlString + "'><p><b>" + testdata + lstHtmlColumn[j].ColumnData + " </a></b></p></" + cellTag + ">";
                    }
                    else if (htmlRow.LinkIndex >= 0 && htmlRow.LinkIndex - 1 == j)
                    {
                        // The "#", the value and the closing ">" of the anchor are all held in
                        // linkDataValue. Without a value, the href attribute runs straight into
                        // the cell text.
                        if (htmlRow.LinkDataValue != "null")
                            linkDataValue = "#" + htmlRow.LinkDataValue + ">";
                        htmlString = htmlString + "'><p><b><a href=" + linkDataValue + lstHtmlColumn[j].ColumnData + " </a></b></p></" + cellTag + ">";
                    }
                    else if (htmlRow.TargetIndex >= 0 && htmlRow.TargetIndex - 1 == j)
                    {
                        if (htmlRow.LinkTargetDataValue != "null")
                            linkTargetDataValue = "<a name=" + htmlRow.LinkTargetDataValue + "></a>";
                        htmlString = htmlString + "'><p><b>" + linkTargetDataValue + lstHtmlColumn[j].ColumnData + "</b></p></" + cellTag + ">";
                    }
                    else if (lstHtmlColumn[j].ImageLink != "" && lstHtmlColumn[j].ImageLink != null)
                    {
                        // When ImageLink is set, ColumnData holds base64 PNG data, and the whole
                        // cell string is replaced by a bare img element without the td or th tag.
                        htmlString = "<img  width=\"70%\"   src=\"data:image/png;base64," + lstHtmlColumn[j].ColumnData + "\" alt=\"Eye Diagram\" />";
                    }
                    else
                    {
                        htmlString = htmlString + "'><p><b>" + lstHtmlColumn[j].ColumnData + "</b></p></" + cellTag + ">";
                    }

                    _writer.WriteLine(htmlString);
                }
                _writer.WriteLine("</tr>");
            }
            _writer.WriteLine("</table>");
        }

        public void CreateHtmlDoc(string fileNameHtml)
        {
            try
            {
                // Writes only when the target file already exists, and then overwrites it. When
                // the file is absent, nothing is written or logged.
                if (File.Exists(fileNameHtml))
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "CreateHtmlDoc -->> New change" ,DebLogIdentifier.NONE );
                    StringBuilder b = _stringWriter.GetStringBuilder();
                    int length = b.Length;
                    // The text is written in two halves that add up to the whole. For example,
                    // length 11 gives Split 5, and the parts cover characters 0 to 4 and 5 to 10.
                    int Split = length / 2;

                    string firstPartString = b.ToString(0, Split);
                    string secondPartString = b.ToString(Split, (length - Split));

                    // StreamWriter replaces the file contents and encodes them as UTF-8, which
                    // matches the meta charset written in the constructor.
                    using (StreamWriter sw = new StreamWriter(fileNameHtml))
                    {
                        sw.Write(firstPartString);
                        sw.Write(secondPartString);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged to the host debug logger with their full exception text and
                // are not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "CreateHtmlDoc -->>"+ ex.ToString(),DebLogIdentifier.NONE );
            }
        }

        /// <summary>
        /// Same output as CreateHtmlDoc, but it creates or overwrites the file whether or not it
        /// already exists. It uses the same log text.
        /// </summary>
        public void CreateAPIHtmlDoc(string fileNameHtml)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "CreateHtmlDoc -->> New change", DebLogIdentifier.NONE);
                StringBuilder b = _stringWriter.GetStringBuilder();
                int length = b.Length;
                int Split = length / 2;

                string firstPartString = b.ToString(0, Split);
                string secondPartString = b.ToString(Split, (length - Split));

                using (StreamWriter sw = new StreamWriter(fileNameHtml))
                {
                    sw.Write(firstPartString);
                    sw.Write(secondPartString);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "CreateHtmlDoc -->>" + ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        #endregion Functions
    }
}
