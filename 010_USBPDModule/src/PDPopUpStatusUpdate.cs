/*
 * A popup form that reports the progress of the selected tests while a run is going on. At
 * construction it builds a grid with one row per selected entry of ModuleHelper.TestCaseList. Run
 * code then calls UpdateGridPanel to mark a test as running or finished, and each finished test
 * moves the progress bar one step. UpdateDelayTimer runs a countdown that blocks the calling
 * thread. The Pause, Yes and Cancel buttons end that countdown early by setting shared flags,
 * which the caller can read afterwards. Further methods resize the form around the power-testing
 * grid and swap the connection diagram.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Schema;
using Flir.Atlas.Image;
using TestCaseHelper;
using FrameWork = AppFrameWork;
using AppFrameWork;

namespace USB_PDModule
{
    public partial class PDPopUpStatusUpdate : Form
    {
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridclmnTestEnum;
        private DevComponents.DotNetBar.SuperGrid.GridColumn ClmnUpdateEnum;
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridclmnStatus;
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridClmnResult;
        private DevComponents.DotNetBar.SuperGrid.GridRow gridRow1;
        private DevComponents.DotNetBar.SuperGrid.GridRow gridRow2;
        private DevComponents.DotNetBar.SuperGrid.GridRow gridRow3;
        private DevComponents.DotNetBar.SuperGrid.GridRow gridRow4;
        private DevComponents.DotNetBar.SuperGrid.GridRow gridRow5;
        private DevComponents.DotNetBar.SuperGrid.GridRow gridRow6;
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridClmnProgressUpdate;
        private DevComponents.DotNetBar.SuperGrid.GridRow gridRow7;
        private System.Windows.Forms.ImageList progImageList;
        private System.Windows.Forms.Panel panelUpdateTimerImage;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RichTextBox richtextboxstatusupdate;
        private DevComponents.DotNetBar.ButtonX btnYes;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel pnlUpdateTimerImage;
        private System.Windows.Forms.PictureBox pictureBox1;
        private DevComponents.DotNetBar.ButtonX btnCancelTest;
        private System.Windows.Forms.ProgressBar progBarUpdate;
        private System.Windows.Forms.Label lbltimerUpdate;
        private DevComponents.DotNetBar.SuperGrid.SuperGridControl SuperGridUpdateTest;
        private DevComponents.DotNetBar.ButtonX btnStopApp;
        private DevComponents.DotNetBar.ButtonX btnPauseTimer;
        private System.Windows.Forms.Panel pnlTimerUpdate;
        private System.Windows.Forms.Label lblStatusUpdate;
        private System.Windows.Forms.RichTextBox richTxtBoxfailureUpdates;
        private System.Windows.Forms.Panel pnlImageUpdate;
        private System.Windows.Forms.GroupBox grpBoxStatusUpdate;
        /// <summary>
        /// Public so callers can reach this grid directly; initTBTgrid, UpdateTBTGrid and
        /// ClrearTBTGrid only change its size, placement and visibility.
        /// </summary>
        public TBTPwrtestinggrid tbtPwrtestinggrid;
        private System.Windows.Forms.CheckBox chkBoxEnableWavefom;
        private bool ShowLiveUpdates = true;

        private DevComponents.DotNetBar.SuperGrid.GridPanel Gridpanel = null;
        /// <summary>
        /// Counted in tenths of a second, so 30 is 3 seconds. UpdateTimerDelay resets it to delay *
        /// 10 for each countdown.
        /// </summary>
        private int m_Delay = 30;//For 3 Second Delay
        /// <summary>
        /// Set to true once TimerRun has finished, whether the countdown ran out or was closed
        /// early.
        /// </summary>
        public bool IsTimerCompleted = false;//Timer Completed Flag
        public bool IsCancelCliked = false;//Cancel Button Flag
        /// <summary>
        /// Default countdown lengths in seconds, taken from the constructor. UpdateDelayTimer uses
        /// one of them when it is given no delay of its own.
        /// </summary>
        private int BeforeAcq = 0;
        private int AftrAcq = 0;
        /// <summary>
        /// Grid row index found by the last UpdateGridPanel call. All cell writes in that call go
        /// to this row.
        /// </summary>
        private int TestCaseRow = 0;
        private int TotalTestSelected = 0;
        /// <summary>
        /// Percentage added to the progress bar for each finished test, worked out once in
        /// UpdateSelTestCaseRow.
        /// </summary>
        private double indvalue = 0;
        private GroupBox grpBoxDispWaveform;
        private DevComponents.DotNetBar.ButtonX btnShowAdvancedplot;
        /// <summary>
        /// Shared between TimerRun, which polls these flags, and the button handlers and
        /// PauseTimer, which set them. That is how a click reaches a countdown running on another
        /// thread.
        /// </summary>
        private bool IsTimerPaused = false;//Pause Cancel Button Flag
        private bool IsTimerClosed = false;//Close/Cancel/Skip Button Flag
        /// <summary>
        /// Tell the caller how a paused countdown was ended: Yes sets IsYesClick, while the No,
        /// Continue or OK label on the pause button sets IsCloseClick.
        /// </summary>
        public bool IsYesClick = false;//Yes Timer Button
        public bool IsCloseClick = false;//Close Timer Button
        /// <summary>
        /// Name of the test now running, set when UpdateGridPanel starts a test. UpdateStatusLabel
        /// puts it in front of the status text.
        /// </summary>
        private string testName = "";


        /// <summary>
        /// The two arguments are the default countdown lengths in seconds, used before and after
        /// acquisition.
        /// </summary>
        public PDPopUpStatusUpdate(int BefAcqTime, int AftrAcqTime)
        {
            try
            {
                // InitializeComponent must run first, because InitGrid and the lines below use the
                // controls it creates.
                InitializeComponent();    //Initialize Form
                FormClosed += PDPopUpStatusUpdate_FormClosed;
                InitGrid();          //Populate  Grid
                BeforeAcq = BefAcqTime;
                AftrAcq = AftrAcqTime;
                pnlUpdateTimerImage.Visible = false; //disable signal captured image

                // Runs only if the check box starts out checked. InitializeComponent leaves
                // Checked at its default, so timerClick is created only if that changes.
                if(chkBoxEnableWavefom.Checked)
                {
                    timerClick = new System.Windows.Forms.Timer();
                    timerClick.Interval = 80;
                    timerClick.Tick += timerClick_Tick;
                    timerClick.Start();                    
                }
            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "PopUpStatusUpdate->PDPopUpStatusUpdate()-> " + ex.ToString());
            }

        }

        private void PDPopUpStatusUpdate_FormClosed(object sender, FormClosedEventArgs e)
        {
        }
     
        //Initializing Grid
        private void InitGrid()
        {
            try
            {
                // Gridpanel holds the primary grid, which UpdateRow adds rows to. The order
                // matters: columns must exist before UpdateSelTestCaseRow adds rows, because each
                // row's values are matched to columns by position.
                Gridpanel = SuperGridUpdateTest.PrimaryGrid;   //Get Grid Panel

               //Set Visual Styles
                SuperGridUpdateTest.DefaultVisualStyles.CellStyles.Default.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
                // AutoGenerateColumns is turned off so that only the five columns from
                // AddGridColumns exist. The hard-coded indexes used elsewhere (0 enum, 1 name, 2
                // image, 3 status, 4 result) rely on this.
                SuperGridUpdateTest.PrimaryGrid.AutoGenerateColumns = false;
                SuperGridUpdateTest.PrimaryGrid.InitialSelection = DevComponents.DotNetBar.SuperGrid.RelativeSelection.First;
                SuperGridUpdateTest.PrimaryGrid.ColumnHeaderClickBehavior = DevComponents.DotNetBar.SuperGrid.ColumnHeaderClickBehavior.None;
                SuperGridUpdateTest.PrimaryGrid.AllowEdit = false;
                SuperGridUpdateTest.PrimaryGrid.UseAlternateRowStyle = true;
                SuperGridUpdateTest.PrimaryGrid.ShowRowHeaders = false;
                SuperGridUpdateTest.PrimaryGrid.ColumnHeader.RowHeight = 25;
                SuperGridUpdateTest.PrimaryGrid.MultiSelect = true;
                SuperGridUpdateTest.PrimaryGrid.SelectionGranularity = DevComponents.DotNetBar.SuperGrid.SelectionGranularity.Row;
                SuperGridUpdateTest.PrimaryGrid.AllowRowResize = true;
                SuperGridUpdateTest.PrimaryGrid.ColumnAutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
                AddGridColumns();
                UpdateSelTestCaseRow();

                SuperGridUpdateTest.RowClick += SuperGridUpdateTest_RowClick;

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:InitGrid-> " + ex.ToString());
            }
        }

        private void SuperGridUpdateTest_RowClick(object sender, DevComponents.DotNetBar.SuperGrid.GridRowClickEventArgs e)
        {
            try
            {
                // Index 4 is the hidden Result column, which holds the test description. Index 1
                // is the visible test name.
                int iTestReslt = 4;
                int iTestname = 1;

                DevComponents.DotNetBar.SuperGrid.GridRow row = e.GridRow;

                // If the result cell holds null, ToString throws; the catch logs it and the text
                // box stays as it was.
                string TestReslt = row.Cells[iTestReslt].Value.ToString();

                // A non-empty result is shown as "name → result" plus a newline. An empty one
                // clears the text box, because the empty string is passed through.
                if (TestReslt != "")
                {
                    string rowTestName = row.Cells[iTestname].Value.ToString();

                    string str = rowTestName + " → " + TestReslt + "\n";
                    
                    updateResultDesc_Testbox(str);
                }
                else
                {
                    updateResultDesc_Testbox(TestReslt);
                }

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:SuperGridControl1CellValueChanged-> " + ex.ToString());
            }
        }

        private DevComponents.DotNetBar.SuperGrid.GridColumn GetGridColumn(string strCol, int iColWidth, Type editortype, bool IsColumnVisible)
        {
            DevComponents.DotNetBar.SuperGrid.GridColumn grid = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            try
            {
                // The name becomes the tooltip, header text and column name. The width argument is
                // a FillWeight, not pixels: with the Fill auto-size mode set in InitGrid, columns
                // share the width in proportion, so 65 against 10 gives the test name 6.5 times
                // the image column's width.
                grid.ToolTip = strCol;
                grid.HeaderText = strCol;
                grid.FillWeight = iColWidth;
                grid.Name = strCol;
                grid.Visible = true;
                grid.ReadOnly = false;
                grid.CellStyles.Default.Alignment = DevComponents.DotNetBar.SuperGrid.Style.Alignment.MiddleCenter;
                grid.EditorType = editortype;
                
                // Of the five names passed in by AddGridColumns, only "p" contains a lowercase p,
                // so only the image column gets these editor parameters. They match the
                // constructor of MyGridImageEditControlpopup: the image list and its size mode.
                if (strCol.Contains("p"))
                {
                    grid.EditorParams = new object[] { progImageList, DevComponents.DotNetBar.SuperGrid.ImageSizeMode.Autosize };
                }
                // Visible is first set to true and then replaced here, so the argument decides the
                // result. Hidden columns, such as Enum and Result, still hold values that the code
                // can read.
                grid.Visible = IsColumnVisible;

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate : GetGridColumn() -> ", ex);
            }
            return grid;
        }

        private void AddGridColumns()
        {
            try
            {
                // The order of these calls fixes the column indexes that UpdateGridPanel,
                // GetGridCellvalue and the row-click handler use. Changing the order, or putting a
                // column in between, moves those indexes.
                SuperGridUpdateTest.PrimaryGrid.Columns.Add(GetGridColumn("Enum", 1, typeof(DevComponents.DotNetBar.SuperGrid.GridTextBoxXEditControl), false));
                 SuperGridUpdateTest.PrimaryGrid.Columns.Add(GetGridColumn("Test name", 65, typeof(DevComponents.DotNetBar.SuperGrid.GridTextBoxXEditControl), true));
                SuperGridUpdateTest.PrimaryGrid.Columns.Add(GetGridColumn("p", 10, typeof(MyGridImageEditControlpopup), true));
                SuperGridUpdateTest.PrimaryGrid.Columns.Add(GetGridColumn("Status",25,typeof(DevComponents.DotNetBar.SuperGrid.GridTextBoxXEditControl),true));
                SuperGridUpdateTest.PrimaryGrid.Columns.Add(GetGridColumn("Result",9,typeof(DevComponents.DotNetBar.SuperGrid.GridTextBoxXEditControl),false));

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate : AddGridColumns() -> ", ex);

            }
        }

        private void AddNewRow(DevComponents.DotNetBar.SuperGrid.GridPanel panel, object[] obj)
        {
            try
            {
                // The array values fill the cells in column order, so UpdateRow has to build the
                // array in the same order as AddGridColumns.
                DevComponents.DotNetBar.SuperGrid.GridRow grdrow = new DevComponents.DotNetBar.SuperGrid.GridRow(obj);
                panel.Rows.Add(grdrow);
            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:AddNewRow-> " + ex.ToString());
            }
        }

        //update rows in tree
        private void UpdateRow(int testEnum, string strname, enumSelectImage imag, string TestStat, string Result)
        {
            try
            {
                // The order here matches the columns: enum as an int, display name, image key,
                // status text, and description. Row order follows the order of TestCaseList.
                object[] Obj = new object[] { testEnum, strname, colorpicker(imag), TestStat, Result };
                AddNewRow(Gridpanel, Obj);

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:UpdateRow-> " + ex.ToString());
            }

        }

        public object colorpicker(enumSelectImage enm)
        {
            // Gives back the key name of an image in progImageList, not the image itself. For
            // example, TestPass gives the key at index 3. If the value matches none of the four
            // cases, a plain new object is returned, and the image cell shows nothing that is
            // known.
            object _img = new object();
            try
            {
                if (enm == enumSelectImage.Not_Started)
                {
                    _img = (this.progImageList.Images.Keys[0]);
                }
                if (enm == enumSelectImage.ProgressImage)
                {
                    _img = (this.progImageList.Images.Keys[1]);
                }

                if (enm == enumSelectImage.TestFail)
                {
                    _img = (this.progImageList.Images.Keys[2]);
                }

                if (enm == enumSelectImage.TestPass)
                {
                    _img = (this.progImageList.Images.Keys[3]);
                }

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:colorpicker-> " + ex.ToString());
            }
            return _img;
        }

        //update grid cell value
        private void UpdateGridCellValue(object str, int iRowInd, int iColInd)
        {
            // Row indexes past the end are skipped without a message. Writes made from a worker
            // thread are passed to the UI thread with Invoke, so UpdateGridPanel can be called
            // from the test thread.
            try
            {
                if (iRowInd < SuperGridUpdateTest.PrimaryGrid.Rows.Count)
                {
                    if (SuperGridUpdateTest.InvokeRequired)
                        SuperGridUpdateTest.Invoke(new Action(() => ((DevComponents.DotNetBar.SuperGrid.GridRow)SuperGridUpdateTest.PrimaryGrid.Rows[iRowInd]).Cells[iColInd].Value = str));
                    else
                        ((DevComponents.DotNetBar.SuperGrid.GridRow)SuperGridUpdateTest.PrimaryGrid.Rows[iRowInd]).Cells[iColInd].Value = str;
                }

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:UpdateGridCellValue-> " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns null if the row index is past the end, or if the cell value is null (ToString
        /// throws, and the catch leaves FinalVal as null). Unlike UpdateGridCellValue, it reads the
        /// grid from the calling thread without Invoke.
        /// </summary>
        private string GetGridCellvalue(int iRowInd, int iColInd)
        {
            string FinalVal = null; ;
            try
            {

                if (iRowInd < SuperGridUpdateTest.PrimaryGrid.Rows.Count)
                {
                    string strval = "";
                    DevComponents.DotNetBar.SuperGrid.GridRow T1Row = (DevComponents.DotNetBar.SuperGrid.GridRow)SuperGridUpdateTest.PrimaryGrid.Rows[iRowInd];

                    strval = T1Row.Cells[iColInd].Value.ToString();
                    FinalVal = strval;
                }
            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:GetGridCellvalue-> " + ex.ToString());
            }
            return FinalVal;
        }


        //Update sigle line of update text result in a text  box.
        private void updateResultDesc_Testbox(string str)
        {
            try
            {
                // Always goes through Invoke. Control.Invoke runs the delegate directly when the
                // caller is already on the UI thread, so both the row-click handler and worker
                // threads can use it.
                richTxtBoxfailureUpdates.Invoke(new Action(() => richTxtBoxfailureUpdates.Text = str));

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:updateResultDesc_Testbox()-> " + ex.ToString());
            }
        }

        //update selected testcase in array
        private void UpdateSelTestCaseRow()
        {
            try
            {

                // Only entries with IsSelected set get a row, and each one starts as Not_Started
                // with an empty status. The percent per test after the loop uses integer division:
                // 3 tests give 100 / 3 = 33, so the bar reaches 99 before UpdateProgressBar caps
                // it. With no tests selected, the division by zero throws, it is logged, and
                // indvalue stays 0.
                for (int iCounter = 0; iCounter < ModuleHelper.TestCaseList.Count; iCounter++)
                {
                    TestCaseDetails test = ModuleHelper.TestCaseList[iCounter];
                    if (test.IsSelected)
                    {
                        TotalTestSelected++;
                        // TestResultObject.TestDesc fills the hidden Result column. The row-click
                        // handler shows this value.
                        UpdateRow((int)test.TestCaseEnum, test.DisplayName, enumSelectImage.Not_Started, "", test.TestResultObject.TestDesc.ToString());
                    }
                }
                //initial setup for progress bar updates. 
                indvalue = 100 / TotalTestSelected;
            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:updateTestCaseEnum-> " + ex.ToString());
            }
        }


        /// <summary>
        /// Blocks the calling thread until TimerRun returns. First it resets all six flags, so
        /// values left over from the last countdown cannot end this one early. It returns true once
        /// the countdown has ended in any way, and false only if an exception was thrown.
        /// </summary>
        private bool UpdateTimerDelay(int delay = 3, bool IsSignalcap = false, bool IsErrorUP = false)
        {
            bool bRet = false;
            try
            {
                IsTimerCompleted = false;
                IsTimerClosed = false;
                IsTimerPaused = false;
                IsCancelCliked = false;
                IsYesClick = false;
                IsCloseClick = false;
                // Hides the highlight image and shows the Pause and Cancel buttons, which
                // CloseTimer hides again when the countdown ends.
                pnlUpdateTimerImage.Invoke(new Action(() => pnlUpdateTimerImage.Visible = false));

                btnPauseTimer.Invoke(new Action(() => btnPauseTimer.Visible = true));
                btnCancelTest.Invoke(new Action(() => btnCancelTest.Visible = true));

                m_Delay = delay * 10;

                // When a signal capture is asked for, the timer is paused before TimerRun starts.
                // TimerRun then waits until a button click, or another caller of CloseTimer, sets
                // IsTimerClosed.
                if (IsSignalcap)
                    IsSignalCaptured(IsErrorUP);

                TimerRun(delay);
                bRet = true;
            }
            catch (Exception ex)
            {
                bRet = false;
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:UpdateTimerDelay-> " + ex.ToString());
            }
            return bRet;
        }


        private void btnPauseTimer_Click(object sender, EventArgs e)
        {
            try
            {
                // The button's label sets its role. "Pause" pauses the countdown. Any other label
                // ("Continue", "No" or "OK", all set by PauseTimer) sets IsCloseClick and ends the
                // countdown through CloseTimer instead of resuming it.
                if (btnPauseTimer.Text.Contains("Pause"))
                {
                    PauseTimer();
                }
                else
                {
                    IsCloseClick = true;
                    CloseTimer();
                }
            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:btnPauseTimer_Click()-> " + ex.ToString());
            }
        }

        public void PauseTimer(bool IsNoupdate = false, bool IsretryUpdate = false)
        {
            try
            {
                // The label always becomes "Continue" first. IsNoupdate then makes it "No" and
                // shows the Yes button. IsretryUpdate makes it "OK", and since that check comes
                // last, it wins if both are true.
                btnPauseTimer.Invoke(new Action(() => btnPauseTimer.Text = "Continue"));

                if (IsNoupdate)
                {
                    btnPauseTimer.Invoke(new Action(() => btnPauseTimer.Text = "No"));
                    btnYes.Invoke(new Action(() => btnYes.Visible = true));
                }
                if (IsretryUpdate)
                    btnPauseTimer.Invoke(new Action(() => btnPauseTimer.Text = "OK"));
                
                // TimerRun checks this flag after each one-second sleep. A pause can take up to a
                // second to take effect.
                IsTimerPaused = true;

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:PauseTimer()-> " + ex.ToString());
            }
        }

        public void CloseTimer()
        {
            try
            {
                // Puts every countdown control back as it was before UpdateTimerDelay, then sets
                // IsTimerClosed last. This is how both the pause loop and the outer loop in
                // TimerRun know to stop. TimerRun also calls it when the count runs out.
                btnPauseTimer.Invoke(new Action(() => btnPauseTimer.Text = "Pause"));
                lbltimerUpdate.Invoke(new Action(() => lbltimerUpdate.Text = "-"));
                lblStatusUpdate.Invoke(new Action(() => lblStatusUpdate.Text = "-"));
                btnPauseTimer.Invoke(new Action(() => btnPauseTimer.Visible = false));
                btnCancelTest.Invoke(new Action(() => btnCancelTest.Visible = false));
                btnYes.Invoke(new Action(() => btnYes.Visible = false));
                pnlUpdateTimerImage.Invoke(new Action(() => pnlUpdateTimerImage.Visible = false));
                pnlTimerUpdate.Invoke(new Action(() => pnlTimerUpdate.BackgroundImage = null));
                IsTimerClosed = true;
            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:CloseTimer()-> " + ex.ToString());
            }

        }

        public void TimerRun(int TimeSeconds)
        {
            try
            {
                IsTimerClosed = false;

                // Counts down from TimeSeconds to 0 inclusive, sleeping one second before showing
                // each value. For 3 seconds the label shows (3), (2), (1), (0), and the whole wait
                // lasts about 4 seconds. The loop sleeps on the calling thread, and the button
                // handlers that set the flags run on the UI thread, so this has to run on a worker
                // thread for a pause or close to reach it.
                for (int Time = TimeSeconds; Time >= 0; Time--) //Time Loop
                {
                    System.Threading.Thread.Sleep(1000);
                    // After a pause there is no resume: the inner loop polls every 100 ms until
                    // IsTimerClosed is set, and then the outer loop ends as well.
                    if (IsTimerPaused)
                    {
                        while (true)
                        {
                            System.Threading.Thread.Sleep(100);
                            if (IsTimerClosed)
                                break;
                        }

                    }
                    if (IsTimerClosed)
                        break;

                    // The lambda takes Time as it is at this point. Invoke waits for the UI
                    // thread, so the label shows the current count.
                    lbltimerUpdate.Invoke(new Action(() => lbltimerUpdate.Text = "(" + Time.ToString() + ")"));

                }
                // CloseTimer runs even when the loop has already been closed, so the controls are
                // reset in either case before IsTimerCompleted is set.
                CloseTimer();

                IsTimerCompleted = true;

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:TimerRun()-> " + ex.ToString());
            }

        }

        public void UpdateStatusLabel(string strStat)
        {
            try
            {
                // From a worker thread the text is prefixed with the current testName and an
                // arrow. On the UI thread, strStat is written without the prefix. UpdateGridPanel
                // calls this with an empty string when a test starts, so a worker call then shows
                // "name --> ".
                if (lblStatusUpdate.InvokeRequired)
                    lblStatusUpdate.Invoke(new Action(() => lblStatusUpdate.Text = testName + " --> " + strStat));
                else
                    lblStatusUpdate.Text = strStat;

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:UpdateStatus()-> " + ex.ToString());
            }
        }

        private void UpdateProgressBar(double value)
        {
            try
            {
                // The fraction is dropped, and the bar is capped at 100. With a step of 33, a bar
                // at 66 goes to 99; from 99, adding 33 would pass 100, so it is set to exactly
                // 100. The current value is read on the calling thread, and only the write goes
                // through Invoke.
                int increment = (int)value;
                int currentValue = progBarUpdate.Value;
                if (currentValue + increment <= 100)
                    progBarUpdate.Invoke(new Action(() => progBarUpdate.Value = progBarUpdate.Value + increment));
                else
                    progBarUpdate.Invoke(new Action(() => progBarUpdate.Value = 100));

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:UpdateProgressBar-> " + ex.ToString());
            }
        }

        public bool IsSignalCaptured(bool Iserrorupdate)
        {
            bool bRet = false;
            try
            {
                // An error update leaves the pause button reading "OK". Otherwise it reads "No"
                // and the Yes button is shown, so the user answers a question that the caller
                // reads back from IsYesClick or IsCloseClick.
                if (Iserrorupdate)
                    PauseTimer(false, true);
                else
                    PauseTimer(true);
                pnlTimerUpdate.Invoke(new Action(() => pnlTimerUpdate.BackgroundImageLayout = ImageLayout.Zoom));
                pnlTimerUpdate.Invoke(new Action(() => pnlTimerUpdate.BackgroundImage = Properties.Resources.PopupHighlight));
                pnlUpdateTimerImage.Invoke(new Action(() => pnlUpdateTimerImage.Visible = true));
                // Brings a minimized popup back to its normal size so that the highlighted prompt
                // can be seen. bRet is only ever set to false here, so every path returns false.
                this.Invoke(new Action(() => this.WindowState = FormWindowState.Normal));

            }
            catch (Exception ex)
            {
                bRet = false;
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:IsSignalCaptured-> " + ex.ToString());
            }
            return bRet;
        }

        /// <summary>
        /// Writes strStatus to the status label, then runs a blocking countdown. A positive delay
        /// is used as it is. Otherwise the default from the constructor is used: BeforeAcq when
        /// IsBeforeAcq is true, AftrAcq when it is not. For example, a form built with (5, 2) and
        /// called with IsBeforeAcq false and no delay counts down 2 seconds.
        /// </summary>
        public bool UpdateDelayTimer(string strStatus, bool IsBeforeAcq, int delay = 0, bool Issignlacap = false, bool Iserrorup = false)
        {
            bool bRet = false;
            try
            {
                UpdateStatusLabel(strStatus);
                if (IsBeforeAcq)
                {
                    if (delay > 0)
                        bRet = UpdateTimerDelay(delay, Issignlacap, Iserrorup);
                    else
                        bRet = UpdateTimerDelay(BeforeAcq, Issignlacap, Iserrorup);
                }
                else
                {
                    if (delay > 0)
                        bRet = UpdateTimerDelay(delay, Issignlacap, Iserrorup);
                    else
                        bRet = UpdateTimerDelay(AftrAcq, Issignlacap, Iserrorup);
                }

            }
            catch (Exception ex)
            {
                bRet = false;
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:RunDelayTimer-> " + ex.ToString());
            }
            return bRet;
        }

        public void UpdateGridPanel(ComplianceTestEnum Enum, GridUpdateEnum CelltoUpdate, bool IsTestStarting, string TestReslt = "NA", string TestDesc = "")
        {
            try
            {
                string strvalue = "";
                {
                    // Finds the row whose hidden Enum cell equals the enum value. A cell that
                    // cannot be parsed gives j = 0 through TryParse. If no row matches,
                    // TestCaseRow stays 0, so the first row is the one updated.
                    TestCaseRow = 0;
                    int j = 0;
                    for (int i = 0; i < SuperGridUpdateTest.PrimaryGrid.Rows.Count; i++)
                    {
                        strvalue = GetGridCellvalue(i, 0);
                        int.TryParse(strvalue, out j);
                        if (j == (int)Enum)
                        {
                            TestCaseRow = i;
                            break;
                        }
                    }
                    // Update Test Status
                    if (CelltoUpdate == GridUpdateEnum.ResultUpdate ||
                    CelltoUpdate == GridUpdateEnum.EntireRowUpdate)
                    {
                        enumSelectImage enm = enumSelectImage.Not_Started;

                        // The result is upper-cased and trimmed before matching, so "Pass " and
                        // "pass" are both read as PASS. Later checks override earlier ones. A text
                        // with both FAIL and PASS shows as passed, and any text containing "NA"
                        // falls back to Not_Started when the test is not starting.
                        TestReslt = TestReslt.ToUpper().Trim();
                        if (TestReslt.Contains("FAIL"))
                            enm = enumSelectImage.TestFail;

                        if (TestReslt.Contains("PASS") || TestReslt.Contains("WARNING"))
                            enm = enumSelectImage.TestPass;

                        if (TestReslt.Contains("NA") && (!IsTestStarting))
                            enm = enumSelectImage.Not_Started;

                        // A starting test gets the progress image and the status "RUNNING", and
                        // testName is stored so later status updates are prefixed with it. The
                        // progress bar does not move here.
                        if (IsTestStarting)
                        {
                            enm = enumSelectImage.ProgressImage;
                            System.Threading.Thread.Sleep(100);
                            UpdateGridCellValue(colorpicker(enm), TestCaseRow, 2);
                            UpdateGridCellValue("RUNNING", TestCaseRow, 3);
                            //this message will be displayed in popup update window status till test starts
                            testName = Enum.DeclaredName() ;
                            UpdateStatusLabel("");
                        }
                        else
                        {
                            // A finished test gets its status image and the cleaned-up result
                            // text. The summary box shows "name: RESULT", with "->description"
                            // added when TestDesc is not empty.
                            UpdateGridCellValue(colorpicker(enm), TestCaseRow, 2);
                            UpdateGridCellValue(TestReslt, TestCaseRow, 3);
                            if (TestDesc != "")
                                richtextboxstatusupdate.Invoke(new Action(() => richtextboxstatusupdate.Text = Enum.DeclaredName() + ": " + TestReslt + "->" + TestDesc));
                            else
                                richtextboxstatusupdate.Invoke(new Action(() => richtextboxstatusupdate.Text = Enum.DeclaredName() + ": " + TestReslt));

                        }
                        // Only finished tests move the bar, each by the fixed indvalue step from
                        // UpdateSelTestCaseRow. Calling this twice for the same test moves it
                        // twice.
                        if (!IsTestStarting)
                        {
                            UpdateProgressBar(indvalue);
                        }
                    }
                    //update Test Description For Update Grid
                    if (CelltoUpdate == GridUpdateEnum.DescriptionUpdate ||
                        CelltoUpdate == GridUpdateEnum.EntireRowUpdate)
                    {
                        // Writes TestDesc into the hidden Result column, which the row-click
                        // handler then shows. With EntireRowUpdate this runs after the status
                        // update, on the same row.
                        UpdateGridCellValue(TestDesc, TestCaseRow, 4);
                    }
                }

            }


            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:GridPanelUpdate()-> " + ex.ToString());
            }
        }

        public void UpdateImagePanel(updateImagesEnum imageEnum)
        {
            try
            {
                // Any value other than Two_Port_Power_test shows the default connection diagram.
                // Unlike most setters in this class, these assignments are made directly, without
                // Invoke.
                if (imageEnum == updateImagesEnum.Two_Port_Power_test)
                {
                    pnlImageUpdate.BackgroundImageLayout = ImageLayout.Zoom;
                    pnlImageUpdate.BackgroundImage = global::USB_PDModule.Properties.Resources.Two_Port_Power_Testing;
                }
                else
                {
                    pnlImageUpdate.BackgroundImageLayout = ImageLayout.Zoom;
                    pnlImageUpdate.BackgroundImage = global::USB_PDModule.Properties.Resources.PDC2_Connection_Diagram;
                }

            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:ImagePanelUpdate()-> " + ex.ToString());
            }
        }


        private void btnStopApp_Click(object sender, EventArgs e)
        {
            try
            {
                // Sets the framework's stop flag first and then raises its force-stop delegate
                // with true. A null delegate throws, and the exception is logged by the catch
                // below.
                FrameWork.FWAppObj.FWHost.StopRunSequence = true;
                FrameWork.FWAppObj.FWHost.DelegateForceStopEvent.Invoke(true);
            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:btnStopApp_Click()-> " + ex.ToString());
            }

        }


        private void btnSkipTest_Click(object sender, EventArgs e)
        {
            try
            {
                // Sets the cancel flag before CloseTimer, so it is already set when TimerRun sees
                // IsTimerClosed and returns.
                IsCancelCliked = true;
                CloseTimer();
            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:btnSkipTest_Click()-> " + ex.ToString());
            }
        }

        private void btnYes_Click(object sender, EventArgs e)
        {
            try
            {
                // Sets IsYesClick before ending the countdown, which marks a Yes answer to a
                // prompt set up with PauseTimer(true).
                IsYesClick = true;
                CloseTimer();
            }
            catch (Exception ex)
            {
                FrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "USB-PD_Module->PDPopUpStatusUpdate:btnYes_Click()-> " + ex.ToString());
            }
        }
        #region "Controlling Modules for 2PortPower Testing"
        public void initTBTgrid()
        {
            try
            {
                // Enlarges the power grid to 856x460 and makes its group box the same size. It
                // then docks the grid to fill the box, moves it, renames it, shows it, and resizes
                // the form to fit. Each step uses Invoke when called off the UI thread, and short
                // sleeps come between the steps. Any exception is swallowed with no log entry.
                if (tbtPwrtestinggrid.InvokeRequired)
                    tbtPwrtestinggrid.Invoke(new Action(() => tbtPwrtestinggrid.Size = new System.Drawing.Size(856, 460)));
                else
                    tbtPwrtestinggrid.Size = new System.Drawing.Size(856, 460);

                System.Threading.Thread.Sleep(50);
                if (grpBoxStatusUpdate.InvokeRequired)
                    grpBoxStatusUpdate.Invoke(new Action(() => grpBoxStatusUpdate.Size = tbtPwrtestinggrid.Size));
                else
                    grpBoxStatusUpdate.Size = tbtPwrtestinggrid.Size;

                System.Threading.Thread.Sleep(50);
                if (tbtPwrtestinggrid.InvokeRequired)
                    tbtPwrtestinggrid.Invoke(new Action(() => tbtPwrtestinggrid.Dock = DockStyle.Fill));
                else
                    tbtPwrtestinggrid.Dock = DockStyle.Fill;

                System.Threading.Thread.Sleep(50);
                if (tbtPwrtestinggrid.InvokeRequired)
                    tbtPwrtestinggrid.Invoke(new Action(() => tbtPwrtestinggrid.Location = new System.Drawing.Point(3, 16)));
                else
                    tbtPwrtestinggrid.Location = new System.Drawing.Point(3, 16);

                System.Threading.Thread.Sleep(50);
                if (tbtPwrtestinggrid.InvokeRequired)
                    tbtPwrtestinggrid.Invoke(new Action(() => tbtPwrtestinggrid.Name = "Power Capability"));
                else
                    tbtPwrtestinggrid.Name = "Power Capability";

                System.Threading.Thread.Sleep(50);
                if (tbtPwrtestinggrid.InvokeRequired)
                    tbtPwrtestinggrid.Invoke(new Action(() => tbtPwrtestinggrid.Visible = true));
                else
                    tbtPwrtestinggrid.Visible = true;

                System.Threading.Thread.Sleep(50);

                System.Threading.Thread.Sleep(50);
                // PreferredSize is read once the grid is visible, so the form grows to take in the
                // enlarged group box next to the test details.
                if (this.InvokeRequired)
                    this.Invoke(new Action(() => this.Size = this.PreferredSize));
                else
                    this.Size = this.PreferredSize;

                System.Threading.Thread.Sleep(100);

            }
            catch (Exception)
            {

            }
        }

        public void UpdateTBTGrid()
        {
            try
            {
                // Only shows the grid again. Its size and placement stay as initTBTgrid left them.
                if (tbtPwrtestinggrid.InvokeRequired)
                    tbtPwrtestinggrid.Invoke(new Action(() => tbtPwrtestinggrid.Visible = true));
                else
                    tbtPwrtestinggrid.Visible = true;
            }
            catch (Exception)
            {

            }
        }

        public void UpdatedPDOtoGrid(bool simpleversion = false, bool IsCClineflip = false)
        {
            try
            {
            }
            catch (Exception)
            {

            }
        }

        public void ClrearTBTGrid()
        {
            try
            {
                // Hides the grid and then shrinks the form. When _liveMsgsupdate is false, the
                // form takes the size of the test-details group plus 5 by 25. With the designer
                // size of 503x518, that gives 508x543.
                if (tbtPwrtestinggrid.InvokeRequired)
                    tbtPwrtestinggrid.Invoke(new Action(() => tbtPwrtestinggrid.Visible = false));
                else
                    tbtPwrtestinggrid.Visible = false;
                           
                if (_liveMsgsupdate)
                {
                    if (this.InvokeRequired)
                        this.Invoke(new Action(() => this.Size = this.PreferredSize));
                    else
                        this.Size = this.PreferredSize;
                }
                else
                {
                    if (this.InvokeRequired)
                        this.Invoke(new Action(() => this.Size = groupBox1.Size + new System.Drawing.Size(5, 25)));
                    else
                        this.Size = groupBox1.Size + new System.Drawing.Size(5, 25);
                }
            }
            catch (Exception)
            {

            }
        }

        private bool _liveMsgsupdate = false;
        System.Windows.Forms.Timer timerClick;

        private void chkBoxEnableWavefom_CheckedChanged(object sender, EventArgs e)
        {

        }


        private void timerClick_Tick(object sender, EventArgs e)
        {
        }


        #endregion
        #region"display waveform"
        private void btnShowAdvancedplot_Click(object sender, EventArgs e)
        {
           // Unlike the other handlers, this one has no try/catch, so an exception from the plot
           // call reaches the click event.
           ModuleHelper.GRLplot.ShowPlot(null, "", true);
        }
        #endregion


    }

}
