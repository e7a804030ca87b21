using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace AppFrameWork
{
    public class HtmlRow
    {
        public int ColSpan { get; set; }  //  If column to span across. -1 to use width defined in the column.
        public int LinkIndex { get; set; } //  Index of column to hyperlink. -1 for no link.
        public int TargetIndex { get; set; } //  Index to hyperlink with LinkIndex.
        public string ImageLinkLoc { get; set; } 
        public string LinkDataValue { get; set; } //  Value of hyperlink
        public string LinkTargetDataValue { get; set; } //  Value of hyperlink
        public bool IsHeader;
        public HtmlRow()
        {
           
            this.HtmlColumn = new List<HtmlColumn>();
            LinkIndex = -1;
            TargetIndex = -1;
            LinkDataValue = "null";
            LinkTargetDataValue = "null";
            IsHeader = false;
            IsTitlePacket = false;
        }

        /// <summary>
        /// Get or set data for particular Column
        /// </summary>
        public List<HtmlColumn> HtmlColumn { get; set; }
        public bool IsTitlePacket { get; set; } // if waveform title packet and its a link
    }

    /// <summary>
    /// Collect column information for row where IsTitlePacket and LinkDataValue used for link creation
    /// </summary>
    public class HtmlColumn
    {
     
        /// <summary>
        /// If column to be not displayed, set to 0
        /// </summary>
        public int ColumnWidth { get; set; }
      
        /// <summary>
        /// DataDisplayed under particular column
        /// </summary>
        public string ColumnData { get; set; }
        public bool IsColumnColor { get; set; }
        public HorizontalAlign HAlign { get; set; }
        public string ImageLink { get; set; }
        public int ColSpan { get; set; }
        public HtmlColumn(string columndata, int columnwidth = 100, int autospace=0, bool columncolor = false,HorizontalAlign halign = HorizontalAlign.Left,Color backColor = new Color(),int colSpan = 0)
        {

            // A default-constructed Color has Name "0", so this detects that the caller left
            // backColor at its default.
            if(backColor.Name == "0")
            {
                backColor = Color.FromArgb(255, 196, 170, 155);
            }
            string s = columndata;
            
            // Leading spaces are counted as the full length minus the trimmed length. For "  ab",
            // 4 - 2 = 2, giving two "&nbsp". Trim removes both ends, so trailing blanks are
            // counted as well.
            int leadingWhitespaces = s.Length;

            string trimmedstring = columndata.Trim();
            
            int leadingWhitespaces1 = trimmedstring.Length;
            
            int countleadingwhitespaces =leadingWhitespaces- leadingWhitespaces1;
          

            string strSpaces = "";
            if (countleadingwhitespaces > 0)
            {
                // Each counted space becomes one "&nbsp" (written without ";"), so HTML keeps the
                // indentation instead of collapsing it.
                for (int i = 0; i < countleadingwhitespaces; i++)
                    strSpaces += "&nbsp";

            }
     
            if (columndata.Contains("<br />"))
            {
                // A "^" is put after each break and the text is split on it, so each piece keeps
                // its own "<br />". "a<br />b" gives "a<br />" and "b". Text that already holds
                // "^" is split there too.
                string[] lines = columndata.Replace("<br />", "<br />^").Split('^');
                // Every piece, including any text after the last break, is appended, each
                // preceded by autospace "&nbsp"; the empty piece after a closing break adds nothing.
                int pieceCount = lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length;
                for (int colnum = 0; colnum < pieceCount; colnum++)
                {
                    for (int i = 0; i < autospace; i += 1)
                    {
                        strSpaces += "&nbsp";
                    }

                    strSpaces += lines[colnum];
                    
                }
            }
            else
            {
                // Without breaks, autospace "&nbsp" go once in front of the whole text, after any
                // leading-space padding.
                for (int i = 0; i < autospace; i += 1)
                {
                    strSpaces += "&nbsp";
                }
                strSpaces += columndata;
               
            }


            this.HAlign = halign;
            this.ColumnWidth = columnwidth;
            // ColumnData is still unset at this point, so the stored value is just the padding
            // plus the text built above.
            this.ColumnData = ColumnData+strSpaces;
            this.IsColumnColor = columncolor;
            this.ColSpan = colSpan;
       }
    }
}
