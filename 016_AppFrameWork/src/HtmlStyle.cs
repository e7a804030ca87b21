/*
 * Supplies the title and the CSS rules used when building HTML reports. Both are public instance
 * fields set by field initializers, so each new HtmlStyle gets its own values and callers may
 * change them after construction. The title is chosen when the object is created. If
 * FWAppObj.FWHost.AppReadmode equals AppRegReadMode.VDPWR, the host's TestReportHeaderName is
 * used; otherwise a fixed default title is used. A mode change made later does not alter an
 * instance that already exists. The style text holds only rules, and the report writer places it
 * in its page.
 */
namespace AppFrameWork
{
	/// <summary>
	/// Summary description for HtmlStyle.
	/// </summary>
	public class HtmlStyle
	{
        // Sets the report header name, as the VDPWR app needs a different one.
        public string ReportTitle = FWAppObj.FWHost.AppReadmode == AppRegReadMode.VDPWR ? FWAppObj.FWHost.TestReportHeaderName : "BRIVATRA-USB-PD Compliance Test Solution";

        /// <summary>
        /// Bare CSS rules with no enclosing style element, so the page using them has to wrap them
        /// in one; the verbatim string keeps line breaks and indentation, which CSS ignores. Table
        /// rows are striped by position, even rows light grey and odd rows white, and rows with
        /// class arrows get their own dark and blue stripes because the added class makes those
        /// selectors more specific. The bordered-table rules use !important so their 1px grey
        /// borders win over the border: none set on every td and th.
        /// </summary>
        public string styleHTML = @"
                                        .NoHover {
										color: Blue;
										}
                                        P1 {
	                                        PADDING-LEFT: 4pt; FONT-SIZE: 9pt; LINE-HEIGHT: 14pt; COLOR: #1111FF; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif,bold
                                        }
                                        BODY {
	                                        MARGIN: 30px
                                         }
                                        A {
	                                        COLOR: #3366cc; TEXT-DECORATION: underline
                                        }
                                        A:hover  {
	                                        COLOR: #F26522; TEXT-DECORATION: underline
                                        }

                                        H3 {
	                                        FONT-SIZE: 15pt; WIDTH: 100%; COLOR: #F26522; BORDER-BOTTOM: #F26522 0pt solid;text-align:center; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        H1 {
	                                        FONT-SIZE: 13pt; WIDTH: 100%; COLOR: #F26522; BORDER-BOTTOM: #F26522 1pt solid; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        H2 {
	                                        PADDING-LEFT: 4pt; FONT-WEIGHT: bold; FONT-SIZE: 11pt; BORDER-BOTTOM: #F26522 1pt solid; PADDING-BOTTOM: 3pt; WIDTH: 100%; COLOR: #F26522; PADDING-TOP: 3pt; BACKGROUND-REPEAT: no-repeat; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        H4 {
	                                        line-height: 8px;FONT-SIZE: 8pt; WIDTH: 100%; COLOR: #F26522; BORDER-BOTTOM: #F26522 0pt solid;text-align:left; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        P {
	                                        PADDING-LEFT: 4pt; FONT-SIZE: 8pt; LINE-HEIGHT: 14pt; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif;
                                        }
										H4:hover {
	                                       COLOR: #F26522 !important;
                                        }
										TR
										{
										color:#000000 ;
										}

										TR:hover{
										border-color:#0;
										color:#F26522;
										}
                                        LI {
	                                        FONT-SIZE: 8pt; LINE-HEIGHT: 14pt; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        TD {
	                                        FONT-SIZE: 8pt; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif; border: none;
                                        }
                                        INPUT {
	                                        FONT-SIZE: 8pt; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        SELECT {
	                                        FONT-SIZE: 8pt; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        .Text {
	                                        PADDING-LEFT: 4pt; FONT-SIZE: 8pt; LINE-HEIGHT: 14pt; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        .TextFooter {
	                                        FONT-SIZE: 8pt; COLOR: #ffffff; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif; BACKGROUND-COLOR: #2d4a8c
                                        }
                                        A.TextFooter:hover {
	                                        COLOR: #99ccff; BACKGROUND-COLOR: #2d4a8c; TEXT-DECORATION: none
                                        }
                                        .TextLeftMenu {
	                                        COLOR: #3366cc; LINE-HEIGHT: 12pt; BACKGROUND-COLOR: #eeeeee
                                        }
                                        A.TextLeftMenu:hover {
	                                        COLOR: #3366cc; BACKGROUND-COLOR: #eeeeee; TEXT-DECORATION: underline
                                        }
                                        .TextLeftMenuMain {
	                                        FONT-WEIGHT: bold; COLOR: #3366cc; LINE-HEIGHT: 12pt; BACKGROUND-COLOR: #eeeeee
                                        }
                                        A.TextLeftMenuMain:hover {
	                                        COLOR: #3366cc; BACKGROUND-COLOR: #eeeeee; TEXT-DECORATION: underline
                                        }

                                        th
										{
											background-color: #343a40;
											color:white;
                                            text-align:left;
                                            border: none;
										}
										tr:nth-child(even)
										{
											background-color: #e9ecef;
										}
										tr:nth-child(odd)
										{
											background-color: #FFFFFF;
										}

										tr.arrows:nth-child(even)
										{
											background-color: #343a40;
										}
										tr.arrows:nth-child(odd)
										{
											background-color: #0000FF;
										}
										.totable
										{
										border-collapse: collapse;
										width:50%;
										}
										.totable td
										{
										padding:2px;
										border: none;
										}

										.bordered-table
										{
											border-collapse: collapse;
											border: 1px solid #d0d0d0 !important;
										}
										.bordered-table th, .bordered-table td
										{
											border: 1px solid #d0d0d0 !important;
										}
";

        /// <summary>
        /// Does no work of its own: both fields are set by their initializers, which run before
        /// this body, so ReportTitle reads the host state at the moment new HtmlStyle() is called.
        /// </summary>
        public HtmlStyle()
		{
		
		}
	}
}
