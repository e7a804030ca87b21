/*
 * Holds plain data classes that describe a report's header, tables, images and result columns,
 * together with a static rule table that picks a report title and a keeper that stores result
 * tables by name. `ReportTitleRules.Resolve` scans its rules in declaration order and fills any
 * `<Name>` placeholders in the chosen title through a caller-supplied lookup. `ResultsKeeper` owns
 * one dictionary from table name to `IResultsTable` and forwards row edits, column metadata and
 * file closing to the stored tables. It also holds the `UpdateResult` event and a frame-update
 * delegate that callers raise or clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace AppFrameWork
{
    /// <summary>
    /// Report header settings; the constructor sets every string field to empty rather than null,
    /// so readers can use them without a null check.
    /// </summary>
    public class HeaderInfo
    {
        //private members
        private string m_Title;
        private string m_ImagePathLeft;
        private string m_ImagePathRight;
        private string m_WaterMarkImagePath;
        private bool m_ImageRequired;
        private string m_FooterText;
        private string m_Date;

        #region public properties
        public string Title
        {
            get {return m_Title;}
            set {m_Title = value;}
        }
        public string ImagePathLeft
        {
            get {return m_ImagePathLeft;}
            set {m_ImagePathLeft = value;}
        }
        public string ImagePathRight
        {
            get { return m_ImagePathRight; }
            set { m_ImagePathRight = value; }
        }
        public string WaterMarkImagePath
        {
            get { return m_WaterMarkImagePath; }
            set { m_WaterMarkImagePath = value; }
        }
        public bool ImageRequired
        {
            get {return m_ImageRequired;}
            set {m_ImageRequired = value;}
        }
        public string FooterText
        {
            get {return m_FooterText;}
            set {m_FooterText = value;}
        }
        public string Date
        {
            get {return m_Date;}
            set {m_Date = value;}
        }
        /// <summary>
        /// Only the title and image flag come from the caller; image paths, footer text and date
        /// start as empty strings until they are set through the properties.
        /// </summary>
        public HeaderInfo(string title,bool imageRequired)
        {
            m_Title = title;
            m_ImagePathLeft  = "";
            m_ImagePathRight = "";
            m_WaterMarkImagePath="";
            m_ImageRequired = imageRequired;
            m_FooterText = "";
            m_Date  = "";
        }
       #endregion
    }

    /// <summary>
    /// One report table: optional heading text, a header row with a parallel list of column sizes,
    /// and rows of string cells.
    /// </summary>
    public class ReportTable
    {
        private string m_TableHeader;
        private bool m_TableHeadingRequired;
        /// <summary>
        /// Column sizes, one per header cell, appended alongside `m_HeaderRow` by `AddHeader` so
        /// that `Size[i]` belongs to `HeaderRow[i]`.
        /// </summary>
        private List<int> m_Size;
        private List<string> m_HeaderRow;
        /// <summary>
        /// Table body as a list of rows; each row is a list of cell strings, with no check that its
        /// length matches the header.
        /// </summary>
        private List<List<string>> m_TableData;

        #region public properties
        public string TableHeader
        {
            get{return m_TableHeader;}
            set{ m_TableHeader = value;}
        }
        public bool TableHeadingRequired
        {
            get{return m_TableHeadingRequired;}
            set{m_TableHeadingRequired = value;}
        }
        /// <summary>
        /// Setting `Size` or `HeaderRow` directly replaces the list and can break the index pairing
        /// that `AddHeader` maintains between the two.
        /// </summary>
        public List<int> Size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }
        public List<string> HeaderRow
        {
            get{return m_HeaderRow;}
            set{ m_HeaderRow = value;}
        }
        public List<List<string>> TableData
        {
            get{return m_TableData;}
            set{m_TableData = value;}
        }
        #endregion
        /// <summary>
        /// Starts with empty lists, no heading flag and an empty heading, so `AddHeader` and
        /// `AddTableRow` can be called right away.
        /// </summary>
        public ReportTable()
        {
            m_Size = new List<int>();
            m_HeaderRow = new List<string>();
            m_TableData = new List<List<string>>();
            m_TableHeadingRequired = false;
            m_TableHeader = "";
        }
 
        /// <summary>
        /// Appends the header text and its size together; calling it for each column in order keeps
        /// both lists the same length and aligned.
        /// </summary>
        public void AddHeader(string headerString,int size)
        {
            m_HeaderRow.Add(headerString);
            m_Size.Add(size);
        }
        /// <summary>
        /// Stores the caller's list reference itself, so later changes the caller makes to that
        /// list also show up in the table.
        /// </summary>
        public void AddTableRow(List<string> objRow)
        {
            m_TableData.Add(objRow);
        }
    }

    /// <summary>
    /// One image entry for a report, holding a title, a description, a path and a size.
    /// </summary>
    public class ReportImage
    {
        private string m_ImageTitle;
        private string m_ImageDescription;
        private string m_ImagePath;

        private int m_Height;
        private int m_Width;
        private bool m_AutoSize;

        #region public properties
        public int ImgWidth 
        { 
            get{return m_Width;}
            set{m_Width = value;}
         }
        public int ImgHeight 
        {
            get{return m_Height;}
            set{m_Height = value;}
        }
        public bool AutoSize
        {
            get{return m_AutoSize;}
            set{m_AutoSize = value;}
        }
        public string ImageTitle 
        {
            get{return m_ImageTitle;}
            set{m_ImageTitle = value;}
        }
        public string ImageDescription
        {
             get{ return m_ImageDescription;}
             set{m_ImageDescription = value;}
        }
        public string ImagePath
        {
            get { return m_ImagePath; }
            set { m_ImagePath = value; }
        }
        #endregion

        #region Class constructor

        /// <summary>
        /// Defaults are empty text, a 100 by 100 size and `AutoSize` on.
        /// </summary>
        public ReportImage()
        {
            m_ImageTitle = "";
            m_ImageDescription = "";
            m_ImagePath = "";
            m_Width = 100;
            m_Height = 100;
            m_AutoSize = true;
        }
        #endregion
    }

    /// <summary>
    /// Chooses a report title from the app read mode, certification and MOI by scanning a fixed
    /// rule list, then fills `&lt;Name&gt;` placeholders in the chosen title.
    /// </summary>
    public static class ReportTitleRules
    {
        // PD Functionality rules (MoiCert = All_Cert, PDAppMode = PD_Merged or FUNCTIONAL_TESTS).
        private const string UsbPdPreCertification = "USB Power Delivery Pre-Certification Test Report";

        // IEC Testing titles.
        private static readonly string IecConformance = EnumHelper.GetEnumDescription(MoiCertification.IEC_62680_Conformity) + " Test Report";
        private static readonly string IecSafety = EnumHelper.GetEnumDescription(MoiCertification.IEC_Safety_Testing) + " Test Report";
        private static readonly string UsbPdFunctionality = EnumHelper.GetEnumDescription(MoiCertification.Robustness_Testing) + " Test Report";
        /// <summary>
        /// Declared after the title strings because static field initializers run in textual order;
        /// placed above them, this array would capture null titles. Order matters: `Resolve` takes
        /// the first match. For example, C2Gen2 with `IEC_Safety_Testing` and `PD_Merged` hits the
        /// C2Gen2/`IEC_Safety_Testing`/any-MOI rule before the `PD_Merged` rule and yields the
        /// safety title. A null certification or MOI in a rule matches any value. The VDPWR rules
        /// name a concrete certification, so `All_Cert` there only matches a request that passes
        /// `All_Cert`.
        /// </summary>
        private static readonly ReportTitleRule[] Rules = new[]
        {
            // PD Functionality rules (MoiCert = All_Cert, PDAppMode = PD_Merged or FUNCTIONAL_TESTS).
            new ReportTitleRule(AppRegReadMode.VDPWR,              MoiCertification.All_Cert,
                                                                   PDAppMode.PD_Merged,                        UsbPdPreCertification),
            new ReportTitleRule(AppRegReadMode.VDPWR,              MoiCertification.All_Cert,
                                                                   PDAppMode.FUNCTIONAL_TESTS,                 UsbPdPreCertification),
            // IEC Safety Testing rules (MoiCert = All_Cert, PDAppMode = IEC_TESTS).
            new ReportTitleRule(AppRegReadMode.VDPWR,              MoiCertification.All_Cert,
                                                                   PDAppMode.IEC_TESTS,                        IecSafety),
            // USB PD Functionality rules (MoiCert = All_Cert, PDAppMode = USB_PD_functionality).
            new ReportTitleRule(AppRegReadMode.VDPWR,             MoiCertification.All_Cert,
                                                                   PDAppMode.USB_PD_functionality,             UsbPdFunctionality),
            new ReportTitleRule(AppRegReadMode.VDPWR,              MoiCertification.PD3,
                                                                   PDAppMode.PD_Merged,                        UsbPdPreCertification),
           
            new ReportTitleRule(AppRegReadMode.VDPWR,              MoiCertification.PD3,
                                                                   PDAppMode.FUNCTIONAL_TESTS,                 UsbPdPreCertification),

            
            // IEC Conformity rules (MoiCert = a specific IEC cert, PDAppMode = PD_Merged or FUNCTIONAL_TESTS).
            new ReportTitleRule(AppRegReadMode.VDPWR,              MoiCertification.IEC_62680_Conformity,
                                                                   PDAppMode.PD_Merged,                        IecConformance),
            new ReportTitleRule(AppRegReadMode.VDPWR,              MoiCertification.IEC_62680_Conformity,
                                                                   PDAppMode.FUNCTIONAL_TESTS,                 IecConformance),
            new ReportTitleRule(AppRegReadMode.VDPWR,              MoiCertification.IEC_Safety_Testing,
                                                                   PDAppMode.IEC_TESTS,                        IecSafety),
            new ReportTitleRule(AppRegReadMode.VDPWR,              MoiCertification.Robustness_Testing,
                                                                   PDAppMode.USB_PD_functionality,             UsbPdFunctionality),
            // C2Gen2 rules (MoiCert is Nullable enum, PDAppMode is Nullable enum).
            new ReportTitleRule(AppRegReadMode.C2Gen2,             MoiCertification.IEC_62680_Conformity,
                                                                   null,                                       IecConformance),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             MoiCertification.IEC_Safety_Testing,
                                                                   null,                                       IecSafety),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.PD_Merged,                        "USB-PD 3.2 <PD_Port_Type> Compliance Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.FUNCTIONAL_TESTS,                 "USB-C 2.1 <Type_C_State_Machine> Functional Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.COMMUNICATION_ENGINE_TESTS,       "PD2 Communication Engine Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.DETERMINISTIC_TESTS,              "PD2 Deterministic Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.USB_C_SOURCE_POWER_TEST,          "Source Power Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.COMPLIANCE_TEST_PD3,              "Power Delivery 3.0 Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.QC_LEGACY,                        "Quick Charger 3.0 Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.QC4_TEST,                         "Quick Charge 4 Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.TBT_POWER_TESTING,                "Thunderbolt Power Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.DP_ALT_MODE_TESTS,                "DisplayPort Alternate Mode Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.CHROME_BOOK_TEST,                 "MFG and WWC Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.BC_1_2_TESTS,                     "BC1.2 DCP Sink Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.Custom_OEM_TESTS,                 "Custom OEM Test Report"),
            
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.QC3Plus,                          "Quick Charge 3+ Test Report"),
            new ReportTitleRule(AppRegReadMode.C2Gen2,             null,
                                                                   PDAppMode.IEC_TESTS,                        IecSafety),
        };

        // Matches "<FieldName>" placeholders.
        private static readonly System.Text.RegularExpressions.Regex VifPlaceholder =
            new System.Text.RegularExpressions.Regex(@"<(\w+)>");

        // Resolves the report title for a given app/MOI/cert combination.
        // Falls back to defaultTitle when no rule matches.
        // getVifFieldText: returns the human-readable value for a VIF placeholder name (without < >).
        //                  May be null, in which case all placeholders are removed.
        //                  Placeholders whose value is empty are removed
        //                  and surrounding whitespace is collapsed.
        public static string Resolve(AppRegReadMode app, MoiCertification certification, PDAppMode moi, Func<string, string> getVifFieldText, string defaultTitle)
        {
            // `FirstOrDefault` returns null when no rule matches. Example: VDPWR with `PD3` and
            // `IEC_TESTS` has no rule, so `defaultTitle` comes back unchanged and gets no
            // placeholder filling.
            var rule = Rules.FirstOrDefault(r => r.Matches(app, certification, moi));
            if (rule == null) { return defaultTitle; }
            return FillVifPlaceholders(rule.Title, getVifFieldText);
        }
        
        //Overload that handles multiple MOIs in a single report.
        public static string Resolve(AppRegReadMode app, MoiCertification certification, IEnumerable<PDAppMode> mois, Func<string, string> getVifFieldText, string defaultTitle)
        {
            // A null sequence is treated as empty. Each distinct MOI resolves on its own, and the
            // distinct titles are collected. A MOI that matches no rule contributes `defaultTitle`
            // to that set.
            var resolved = (mois ?? Enumerable.Empty<PDAppMode>()).Distinct().Select(moi => Resolve(app, certification, moi, getVifFieldText, defaultTitle)).Distinct().ToList();
            // Returns a title only when every MOI agrees. Example: VDPWR, `All_Cert`,
            // {`PD_Merged`, `FUNCTIONAL_TESTS`} both give the pre-certification title, so it is
            // returned. Under C2Gen2 with a certification that no certification-specific rule
            // names, the same two MOIs give different titles, so the count is 2 and `defaultTitle`
            // wins. An empty list gives a count of 0, which also returns `defaultTitle`.
            return resolved.Count == 1 ? resolved[0] : defaultTitle;
        }

        // Replaces each <FieldName> token with its resolved value.
        // Empty resolved values are removed; runs of whitespace are collapsed to a single space.
        private static string FillVifPlaceholders(string title, Func<string, string> getVifFieldText)
        {
            // Each `<Name>` match is replaced by the lookup result for the name inside the
            // brackets, trimmed. A null lookup or a null result becomes an empty string, so the
            // placeholder vanishes.
            string filled = VifPlaceholder.Replace(title, match =>
                getVifFieldText?.Invoke(match.Groups[1].Value)?.Trim() ?? string.Empty);

            // Splitting on spaces with empty entries removed, then joining with one space, closes
            // the gap an empty placeholder leaves. Example: "USB-PD 3.2 <PD_Port_Type> Compliance
            // Test Report" with an empty value becomes "USB-PD 3.2 Compliance Test Report". Only
            // space characters are collapsed, and leading or trailing spaces are dropped.
            return string.Join(" ", filled.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Immutable rule row; nullable certification and MOI serve as wildcards when null.
        /// </summary>
        private sealed class ReportTitleRule
        {
            public AppRegReadMode App { get; }
            public MoiCertification? Certification { get; }
            public PDAppMode? Moi { get; }
            public string Title { get; }

            public ReportTitleRule(AppRegReadMode app, MoiCertification? certification, PDAppMode? moi, string title)
            {
                App = app;
                Certification = certification;
                Moi = moi;
                Title = title;
            }

            /// <summary>
            /// Takes concrete request values; the rule's null fields are what make a match broader.
            /// </summary>
            public bool Matches(AppRegReadMode app, MoiCertification certification, PDAppMode moi)
            {
                // The app mode must always equal the rule's app mode. Each nullable field either
                // is null or equals the request value through lifted nullable equality.
                return App == app
                    && (Certification == null || Certification == certification)
                    && (Moi == null || Moi == moi);
            }
        }
    }

    /// <summary>
    /// Describes one results-table column: its identifiers, field type, format, waveform link flag,
    /// index range, visibility, width and filter flag.
    /// </summary>
    public class ResultsColumnMetaData
    {
        //private members
        private string m_Name;
        private string m_DisplayName;
        private ResultsTableField m_Type;
        private string m_FormatString;
        private bool m_IsWfmLinkRequired;
        private double m_StartIndex;
        private double m_StopIndex;
        private bool m_Visible;
        private int m_Width;
        private bool m_IsFilterdColumn;

        #region public properties
        //public
        public string Name
        { 
            get {return m_Name;} 
            set { m_Name =value;}
        }
        public string DisplayName
        { 
            get {return m_DisplayName;} 
            set { m_DisplayName =value;}
        }
        public ResultsTableField Type
        { 
            get
            {
                return m_Type;
            } 
            set 
            { 
                m_Type =value;
            }
        }
        public string FormatString
        { 
            get {return m_FormatString;} 
            set 
            { 
                m_FormatString =value;
            }
        }
        public bool IsWfmLinkRequired
        { 
            get {return m_IsWfmLinkRequired;}
            set { m_IsWfmLinkRequired =value;}
        }
        public double StartIndex
        { 
            get {return m_StartIndex;}
            set
            {
                m_StartIndex =value;
            }
        }
        public double StopIndex 
        { 
            get {return m_StopIndex;}
            set { m_StopIndex =value;}
        }
        public bool Visible
        {
            get { return m_Visible; }
            set { m_Visible = value; }
        }
        public int ColumnWidth
        {
            get { return m_Width; }
            set { m_Width = value; }
        }
        public bool IsFilterdColumn
        {
            get { return m_IsFilterdColumn; }
            set { m_IsFilterdColumn = value; }
        }
        #endregion

        /// <summary>
        /// Defaults to visible, a string type, no waveform link and a width of 300. `FormatString`
        /// stays null, the indexes stay 0 and the filter flag stays false.
        /// </summary>
        public ResultsColumnMetaData()
        {
            m_Name = "";
            m_DisplayName = "";
            m_Visible = true;
            m_IsWfmLinkRequired = false;
            m_Type = ResultsTableField.STRING;
            m_Width = 300;

        }
        /// <summary>
        /// Same as the default width of 300, with the caller's name, display name, visibility, link
        /// flag and type. `FormatString` and the filter flag keep their default values.
        /// </summary>
        public ResultsColumnMetaData(string name,string dispName,bool visible,bool wfmLinkReq,ResultsTableField type)
        {
            m_Name = name;
            m_DisplayName = dispName;
            m_Visible = visible;
            m_IsWfmLinkRequired = wfmLinkReq;
            m_Type = type;
            m_Width = 300;

        }
        public ResultsColumnMetaData(string name, string dispName, bool visible, bool wfmLinkReq, ResultsTableField type,int iWidth)
        {
            m_Name = name;
            m_DisplayName = dispName;
            m_Visible = visible;
            m_IsWfmLinkRequired = wfmLinkReq;
            m_Type = type;
            m_Width = iWidth;

        }
        /// <summary>
        /// The only constructor that sets the filter flag; the others leave it false.
        /// </summary>
        public ResultsColumnMetaData(string name, string dispName, bool visible, bool wfmLinkReq, ResultsTableField type, int iWidth,bool bIsFilteredColumn)
        {
            m_Name = name;
            m_DisplayName = dispName;
            m_Visible = visible;
            m_IsWfmLinkRequired = wfmLinkReq;
            m_Type = type;
            m_Width = iWidth;
            m_IsFilterdColumn = bIsFilteredColumn;
        }
    }

    /// <summary>
    /// This class will act as a storage place holder for
    /// all the kinds result tables generated by the application 
    /// 
    /// </summary>
    public class ResultsKeeper
    {
        /// <summary>
        /// Raised only by `InvokeEventUpdateResult`, with a null sender and null arguments;
        /// `UnRegisterEvent` drops every handler at once.
        /// </summary>
        public event System.EventHandler UpdateResult;
        /// <summary>
        /// Public delegate field that this class only clears in `UnRegisterEvent` and never
        /// invokes.
        /// </summary>
        public DelegateUpdateFrmFromImage objDeleUpdateFrameinfo;
        /// <summary>
        /// Result tables keyed by `IResultsTable.Name`; a name can map to only one table.
        /// </summary>
        private Dictionary<string, IResultsTable> m_ResultsTables;
        /// <summary>
        /// Used only for logging in `AddRow` and `EditRow`; the other methods log through
        /// `FWAppObj.FWHost`.
        /// </summary>
        private Host m_Host;
        public ResultsKeeper(Host host)
        {
            m_Host = host;
            m_ResultsTables = new Dictionary<string, IResultsTable>();
        }

        #region public methods
        public void ClearResults()
        {
            try
            {
                // Drops every table reference without calling `SaveLastChunk` or `CloseFile`, so
                // `CloseResultTablesFile` has nothing left to close if it runs afterwards.
                m_ResultsTables.Clear();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper -> ClearResults", ex);

            }
        }
        /// <summary>
        /// Assigning null to the event from inside the class removes all subscribers in one step,
        /// and the frame delegate is cleared along with it.
        /// </summary>
        public void UnRegisterEvent()
        {
            try
            {
                UpdateResult = null;
                this.objDeleUpdateFrameinfo = null;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper -> UnRegisterEvent", ex);
            }
        }

        /// <summary>
        /// Returns false if raising the event throws, and the exception is logged.
        /// </summary>
        public bool InvokeEventUpdateResult()
        {
            bool bRet = true;
            try
            {
                // With no subscribers the event is null, so `Invoke` throws, and the method
                // returns false. Any exception thrown by a handler also ends up as false, and
                // later handlers are not called.
                UpdateResult.Invoke(null, null);
            }
            catch (Exception ex)
            {
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper -> InvokeEventUpdateResult", ex);                
            }
            return bRet;
        }
        /// <summary>
        /// Returns the result table referenced by the given name
        /// Returns null if not found.
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public IResultsTable GetTable(string tableName)
        {
            // A missing name yields null instead of an exception, but a null name makes
            // `ContainsKey` throw `ArgumentNullException`, which is not caught here.
            if (m_ResultsTables.ContainsKey(tableName))
                return m_ResultsTables[tableName];
            else
                return null;
        }

        /// <summary>
        /// Clear the table referenced by the given name.
        /// </summary>
        /// <param name="tableName"></param>
        public void ClearTable(string tableName)
        {
            // Removes the entry only; the table's file is not saved or closed here.
            if (m_ResultsTables.ContainsKey(tableName))
                m_ResultsTables.Remove(tableName);
           
        }
        /// <summary>
        /// Returns true only if every table saved its last chunk and closed its file.
        /// </summary>
        public bool CloseResultTablesFile() 
        {
            //Before closing, save the last chunk of data
            try
            {
                foreach (KeyValuePair<string, IResultsTable> val in m_ResultsTables)
                {
                    // Saving comes before closing for each table so the final buffered rows reach
                    // the file before it is closed.
                    val.Value.SaveLastChunk();
                    val.Value.CloseFile();
                }
                return true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper -> CloseResultTablesFile", ex);
                // The first failure stops the loop, so tables later in the dictionary stay open.
                // The tables also remain registered in either case.
                return false;
            }
        }
        /// <summary>
        /// This method adds a result table to the result table dictionary
        /// </summary>
        /// <param name="resultTable"></param>
        public void AddTable(IResultsTable resultTable)
        {
            try
            {
                // A table whose name is already registered makes `Dictionary.Add` throw; the error
                // is logged and the existing table is kept. A null table fails on `.Name` and is
                // likewise only logged.
                m_ResultsTables.Add(resultTable.Name, resultTable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper -> AddTable", ex);
            }
        }

        /// <summary>
        /// Load Flashpanel 
        /// </summary>
        /// <param name="tabelname"></param>
        public void LoadFlashPanel(string tabelname)
        {
            try
            {

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsKeeper -> LoadFlashPanel", e);
            }
        }


        /// <summary>
        /// This method adds the row to the result table referenced by the tableName
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="rowData"></param>
        /// <returns></returns>
        public bool AddRow(string tableName,System.Collections.ArrayList rowData)
        {
            try
            {
              
                // An unknown name throws `KeyNotFoundException`, which the catch turns into a
                // false return.
                m_ResultsTables[tableName].AddRowData(rowData);
                return true;
            }
            catch (Exception ex)
            {

                // Logged at STATUS level through the host given to the constructor, unlike the
                // DEBUG logging used elsewhere in this class.
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "ResultsKeeper : AddRow() -> " , ex);
                return false;
            }
         }
 
        public bool EditRow(string tableName, System.Collections.ArrayList rowData,int index)
        {
            try
            {

                // Unknown names and any failure inside `EditRowData` both end in a logged false
                // return.
                m_ResultsTables[tableName].EditRowData(rowData, index);
                return true;
            }
            catch (Exception ex)
            {

                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "ResultsKeeper : EditRow() -> ", ex);
                return false;
            }
        }
        /// <summary>
        /// This method will add the column meta data to the result table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columMdata"></param>
        /// <returns></returns>
        public bool AddTableColumnMetaData(string tableName, ResultsColumnMetaData columMdata)
        {
            if (m_ResultsTables.ContainsKey(tableName))
            {
                // Appends to the table's own column list, so the column order follows the order of
                // these calls.
                m_ResultsTables[tableName].ColumsMetaData.Add(columMdata);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Unlike `AddRow`, this call has no try block. An unknown table name throws
        /// `KeyNotFoundException` to the caller, and the method returns true whenever it returns at
        /// all.
        /// </summary>
        public bool Interchange(string tableName, int index1, int index2) 
        {
            m_ResultsTables[tableName].Interchange(index1, index2);
            return true;
        }
        /// <summary>
        /// Forwards `rowData` to the table's `RemoveAll`; an unknown name throws to the caller
        /// rather than returning false.
        /// </summary>
        public bool RemoveAll(string tableName, System.Collections.ArrayList rowData)
        {
            m_ResultsTables[tableName].RemoveAll(rowData);
            return true;
           
        }

        /// <summary>
        /// Passes both the row data and the index to `RemoveRowData`; the result is always true if
        /// no exception escapes.
        /// </summary>
        public bool RemoveAt(string tableName, System.Collections.ArrayList rowData,int index)
        {
            m_ResultsTables[tableName].RemoveRowData(rowData, index);
            return true;
        }
     
        #endregion
    }
}
