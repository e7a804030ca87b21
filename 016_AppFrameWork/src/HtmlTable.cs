using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// HTMLTable for report preparation
    /// Collecting width, border,spaces,padding information and Table data
    /// </summary>
    public class HtmlTable
    {
        /// <summary>Pixel widths callers pass for borders and padding.</summary>
        public enum HTML_Border { NoBorder = 0 }

        /// <summary>
        /// Width is a percentage; border, spacing and padding are in pixels. Empty name and id are
        /// kept as they are.
        /// </summary>
        public HtmlTable(string tablename ="", int width = 100, int border=0, int cellspacing=0,int cellpadding = 2, string tableid = "")
        {
            this.TableHeader = tablename;
            this.TableHeader_Id = tableid;
            this.TableData = new List<HtmlRow>();
            this.Width = width;
            this.Border = border;
            this.Cellspacing = cellspacing;
            this.Cellpadding = cellpadding;
        }
        /// <summary>
        /// In percentage 
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// In pixels
        /// </summary>
        public int Border { get; set; }

        /// <summary>
        /// In pixels
        /// </summary>
        public int Cellspacing { get; set; }

        /// <summary>
        /// In pixels
        /// </summary>
        public int Cellpadding { get; set; }

        /// <summary>
        /// Get or set the html table title
        /// </summary>
        public string TableHeader { get; set; }

        /// <summary>
        /// Get or set the html table title id
        /// </summary>
        public string TableHeader_Id { get; set; }

        /// <summary>
        /// Get or set the HTML table data
        /// </summary>
        public List<HtmlRow> TableData { get; set; }

        /// <summary>
        /// add new line details if nessecory
        /// </summary>
        /// <param name="lstHtmlColumn"></param>
        /// <param name="isHeader"></param>
        public void AddTableRow(List<HtmlColumn> lstHtmlColumn, bool isHeader = false, int linkindex = -1, string linkdatavalue = "null", int linktargetndex = -1, string linktargetvalue = "null", int colspan = -1, bool isTitlePacket = false)
        {
            // The given column list is stored as it is, not copied. The defaults match HtmlRow's
            // own: -1 for no link, no target and column-defined width, and "null" for no link
            // value.
            HtmlRow newrow = new HtmlRow() { HtmlColumn = lstHtmlColumn, IsHeader = isHeader, LinkIndex = linkindex, LinkDataValue = linkdatavalue, TargetIndex = linktargetndex, LinkTargetDataValue = linktargetvalue, ColSpan = colspan, IsTitlePacket = isTitlePacket };

            // Rows are rendered in the order they are added.
            this.TableData.Add(newrow);
        }

    }
}
