/*
 * Groups a title row's head text, result text, link values, image location and test result with
 * the list of line details shown beneath it.
 */
using System.Collections.Generic;

namespace AppFrameWork
{
    public class HtmlTitleAndLink
    {
        public string HeadDetailData { get; set; }
        public string HeadResultData { get; set; }
        public string Linkdatavalue { get; set; }
        public string Linktargetvalue { get; set; }
        public string ImageLoc { get; set; }
        public TestResult TestResultDetails { get; set; }
    }
    /// <summary>
    /// Graphical display result of the waveformes 
    /// Given Waveform location and link to display individual waveform details 
    /// </summary>
    public class HtmlDetailResult
    {
        public List<HtmlLineDetail> ListHtmlLineDetail;
        public HtmlDetailResult(HtmlTitleAndLink htmlTitleAndLink, List<HtmlLineDetail> listhtmllinedetail)
        {
            ObjhtmlTitleAndLinkDetail = htmlTitleAndLink;
            ListHtmlLineDetail = new List<HtmlLineDetail>();
            // The caller's list is kept by reference, so later changes made through either side
            // are seen by both; a null argument leaves this field null.
            ListHtmlLineDetail = listhtmllinedetail;
        }
        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public string WaveformLoc { get; set; }
        /// <summary>
        /// Only the constructor sets this, because the setter is private.
        /// </summary>
        public HtmlTitleAndLink ObjhtmlTitleAndLinkDetail { get; private set; }
    }
}
