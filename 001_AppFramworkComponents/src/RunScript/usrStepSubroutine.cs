/*
 * Provides a flowchart block that runs another saved visual script as a subroutine. A constructor
 * registers the block in the parent's StateOperation registry for the current routine under a
 * "STEP<n>" key. SetConnection then links the block to the selected step, placing it below or
 * beside that step, and picks a TRUE or FALSE branch when that step is a condition. At run time
 * Run calls Execute, which either opens the named script in a single-step dialog or loads its XML,
 * runs its start step and passes control on through this block's out link. Clicks, the Delete menu
 * item and the wait timer all read and change the parent's shared selection and line-drawing
 * state.
 */
using AppFrameWork;
using AppFramworkComponents;
using DevComponents.DotNetBar;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

namespace RunScript
{
    /// <summary>
    /// Command holds the name of the script to call; Execute builds the XML file name from it, so
    /// it must match a file in the visualscripts folder.
    /// </summary>
    public class usrStepSubroutine : CStepControl
    {

        #region Declaration Sections

        private static string strAppPath = Application.StartupPath;

        /// <summary>
        /// Only the second constructor sets this to true; the other two constructors leave it
        /// false.
        /// </summary>
        private bool mIsSubroutine = false;

        private ToolStripMenuItem mmUserVariable;

        private ToolStripMenuItem mmFormat;
        private ToolStripSeparator mmSeparator;

        /// <summary>
        /// Tick counter for tmrWait. It starts at 20 and gains 10 per tick, and the timer acts when
        /// it reaches exactly 90, which is the seventh tick after a reset (20, 30, … 90).
        /// </summary>
        private int intCursorPoint = 20;
        private bool isSelected = false;
        private string strVariable = String.Empty;
        private string strIOType = "OUTPUT";
        private string strDescription = String.Empty;
        private string strFormating = String.Empty;
        private string strFormatType = String.Empty;
        private string strCommand = String.Empty;
        private string strDeviceName = String.Empty;

        private string[] arrDeviceName;

        private Font fntText = new Font("Trebuchet MS", 9, FontStyle.Bold);
        private GraphicsPath shpRegion = new GraphicsPath(FillMode.Winding);

        private ToolStripMenuItem mmType;
        private ToolStripMenuItem mmVariable;
        private ToolStripMenuItem mmOutput;
        private ToolStripMenuItem mmQuery;

        private ToolStripMenuItem mmTemp_ForUserDefinedVariable = null;

        private bool blnExecuting = false;
        private bool blnExecuteSuccess = false;

        // this is as reply from specified command
        private string strGPIB = String.Empty;
        private string strErrorMsg = String.Empty;
        private string strVISAIP = String.Empty;
        private string _strReply = String.Empty;

        private Thread thrStart = null;

        #endregion Declaration Sections

        /// <summary>
        /// main state control constructor
        /// Normal
        /// </summary>
        public usrStepSubroutine(Main Parent) : base(Parent)
        {
            myParent = Parent;
            InitializeComponent();

            // Gives the base class the header panel; it must follow InitializeComponent, which
            // creates panel1.
            PnlMain = this.panel1;
            //state object is a subroutine
            createNewState("", 0);
            // SetConnection reads the step that is still selected, so it must run before the
            // selection below is moved to this block.
            SetConnection();
            // Clearing the old highlight before storing this block as objSelected leaves exactly
            // one step highlighted.
            myParent.StateOperation.SetDeselect();
            myParent.StateOperation.objSelected = this;
            Selected();
        }

        /// <summary>
        /// main state control constructor
        /// Subroutine
        /// </summary>
        public usrStepSubroutine(Main Parent, bool isSubroutine) : base(Parent)
        {
            // Unlike the first constructor, this one leaves the current selection and highlight
            // unchanged.
            mIsSubroutine = isSubroutine;
            myParent = Parent;
            InitializeComponent();

            PnlMain = this.panel1;
            //state object is a subroutine
            createNewState("", 0);
            SetConnection();
        }

        /// <summary>
        /// main state control constructor
        /// load xml state
        /// </summary>
        public usrStepSubroutine(Main Parent, int StateNo, Point ptLocation) : base(Parent)
        {
            myParent = Parent;
            InitializeComponent();

            PnlMain = this.panel1;
            //state object is a subroutine
            myParent.StateOperation.dictOverallRoutine[myParent.CurrentStepsName].Add("STEP" + StateNo.ToString(), this);
            // A loaded block reuses its saved number instead of taking one from dictStepCount, so
            // the counter is not advanced here. Dictionary.Add above throws if "STEP<n>" is
            // already registered.
            intState = StateNo;
            SetConnection();
            // Set after SetConnection so that the saved position replaces the one SetConnection
            // computed.
            this.Location = ptLocation;
        }

        #region Properties

        /// <summary>
        /// The setter also writes the label, so the block shows the name of the script it calls.
        /// </summary>
        public string Command
        {
            get { return strCommand; }
            set
            {
                strCommand = value;
                lblName.Text = value;
            }
        }
        public string DeviceName
        {
            get { return strDeviceName; }
            set { strDeviceName = value; }
        }
        public string[] DevicesName
        {
            get { return arrDeviceName; }
            set { arrDeviceName = value; }
        }
        public string FormatType
        {
            get { return strFormatType; }
            set { strFormatType = value; }
        }
        public string Formating
        {
            get { return strFormating; }
            set { strFormating = value; }
        }
        public string Description
        {
            get { return strDescription; }
            set { strDescription = value; }
        }
        public string VariableOut
        {
            get { return strVariable; }
            set { strVariable = value; }
        }
        public string IOType
        {
            get { return strIOType; }
            set { strIOType = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// create a state instance console
        /// </summary>
        private void createNewState(string stateName, int CurrentStateNumber)
        {
            //instance state
            myParent.StateOperation.dictOverallRoutine[myParent.CurrentStepsName].Add("STEP" + myParent.StateOperation.dictStepCount[myParent.CurrentStepsName].ToString(), this);
            // The key and intState both come from the routine's counter, which is then
            // incremented. For example, a counter of 3 gives the key "STEP3" and intState 3, and
            // leaves the counter at 4.
            intState = myParent.StateOperation.dictStepCount[myParent.CurrentStepsName];
            myParent.StateOperation.dictStepCount[myParent.CurrentStepsName]++;
        }

        /// <summary>
        /// delete an instance of the step
        /// </summary>
        private void DeleteState()
        {
            // this add on is not condition
            if (this.LinkageOUT != null)
            {
                // Drops this block's outgoing link before the incoming links are taken apart
                // below.
                this.ObjectOUT = null;
            }

            // For each incoming linkage, the out link on its starting step is cleared and the
            // linkage control is disposed.
            for (int i = 0; i < arrLinkageIn.Count; i++)
            {
                usrLinkage objLinkage;
                objLinkage = (usrLinkage)arrLinkageIN[i];
                this.ClearOUT(objLinkage.ControlStart);
                objLinkage.Dispose();
            }
            // Emptying the list after the loop leaves no references to linkages that were
            // disposed.
            arrLinkageIN.Clear();

            // The key is rebuilt from intState, so it must match the key used at registration.
            // Dictionary.Remove returns false without throwing when the key is missing.
            myParent.StateOperation.dictOverallRoutine[myParent.CurrentStepsName].Remove("STEP" + intState);

            // Stops the parent from keeping a selection that points at a block about to be
            // disposed.
            if (myParent.StateOperation.objSelected == this)
            {
                myParent.StateOperation.objSelected = null;
            }
        }

        /// <summary>
        /// set linkage linkage based on last selected step
        /// </summary>
        private void SetConnection()
        {
            // With nothing selected, this block becomes the entry step (IN) of the routine and is
            // placed at (30,30).
            if (myParent.StateOperation.objSelected == null)
            {
                //this is the starting state object
                myParent.StateOperation.IN = this;
                this.Location = new Point(30, 30);
            }
            else if (myParent.StateOperation.objSelected.GetType() == typeof(usrStepStop))
            {
                // A selected stop step is handled like no selection: this block starts a new entry
                // at (30,30).
                myParent.StateOperation.IN = this;
                this.Location = new Point(30, 30);
            }
            else
            {
                // The selected step has no out link yet, so this block goes directly below it. A
                // step at (30,30) with height 88 puts this block at (30,138).
                if (myParent.StateOperation.GetSelectedOut() == null)
                {
                    System.Windows.Forms.UserControl itmp = (System.Windows.Forms.UserControl)myParent.StateOperation.objSelected;
                    this.Location = new Point(itmp.Location.X, itmp.Location.Y + itmp.Height + 20);

                    // Below a condition step, OK in the dialog links the TRUE branch; any other
                    // result links the FALSE branch.
                    if (myParent.StateOperation.objSelected.GetType() == typeof(usrStepCondition))
                    {
                        ConditionalDialog objCond = new ConditionalDialog();
                        if (objCond.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this, usrLinkage.enumLinkageType.TRUE);
                        }
                        else
                        {
                            myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this, usrLinkage.enumLinkageType.FALSE);
                        }
                    }
                    else
                    {
                        myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this);
                    }
                }
                else
                {
                    if (myParent.StateOperation.objSelected.GetType() == typeof(usrStepCondition))
                    {
                        if (((usrStepCondition)myParent.StateOperation.objSelected).LinkageOUT_FALSE != null &&
                            ((usrStepCondition)myParent.StateOperation.objSelected).LinkageOUT_TRUE != null)
                        {
                            // With both branches of the condition taken, only the message is
                            // shown; this block stays unlinked and its location is not set here.
                            FWAppObj.FWHost.ShowMessage("Conditional output full.\nPlease select other steps for inserting new step.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                        }
                        else if (((usrStepCondition)myParent.StateOperation.objSelected).LinkageOUT_FALSE == null &&
                            ((usrStepCondition)myParent.StateOperation.objSelected).LinkageOUT_TRUE == null)
                        {
                            // Beside the step and offset down by half its height. A step at
                            // (30,30) that is 121 wide and 88 high gives (171,74).
                            System.Windows.Forms.UserControl itmp = (System.Windows.Forms.UserControl)myParent.StateOperation.objSelected;
                            //position the control beside
                            this.Location = new Point(itmp.Location.X + itmp.Width + 20, itmp.Location.Y + (itmp.Height / 2));

                            ConditionalDialog objCond = new ConditionalDialog();
                            if (objCond.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this, usrLinkage.enumLinkageType.TRUE);
                            }
                            else
                            {
                                myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this, usrLinkage.enumLinkageType.FALSE);
                            }
                        }
                        else if (((usrStepCondition)myParent.StateOperation.objSelected).LinkageOUT_FALSE == null)
                        {
                            // TRUE is already taken, so the free FALSE branch is used without
                            // asking.
                            System.Windows.Forms.UserControl itmp = (System.Windows.Forms.UserControl)myParent.StateOperation.objSelected;
                            //position the control beside
                            this.Location = new Point(itmp.Location.X + itmp.Width + 20, itmp.Location.Y + (itmp.Height / 2));
                            myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this, usrLinkage.enumLinkageType.FALSE);
                        }
                        else
                        {
                            // FALSE is already taken, so the free TRUE branch is used without
                            // asking.
                            System.Windows.Forms.UserControl itmp = (System.Windows.Forms.UserControl)myParent.StateOperation.objSelected;
                            //position the control beside
                            this.Location = new Point(itmp.Location.X + itmp.Width + 20, itmp.Location.Y + (itmp.Height / 2));
                            myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this, usrLinkage.enumLinkageType.TRUE);
                        }
                    }
                    else
                    {
                        //existing link to out
                        object objtmp = myParent.StateOperation.GetSelectedOut();
                        // Inserts this block into an existing link: the old target is saved and
                        // the link is cleared, the selected step is linked to this block, and the
                        // old target becomes this block's out. The chain becomes selected → this →
                        // old target.
                        myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, null);

                        System.Windows.Forms.UserControl itmp = (System.Windows.Forms.UserControl)myParent.StateOperation.objSelected;
                        //position the control beside
                        this.Location = new Point(itmp.Location.X + itmp.Width + 20, itmp.Location.Y + (itmp.Height / 2));
                        myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this);
                        this.ObjectOUT = objtmp;
                    }
                }
            }
        }

        /// <summary>
        /// unset current user control (first state, this)
        /// </summary>
        public override void DeSelect()
        {
            // White marks the unselected state; Execute also sets this colour when it finishes.
            pnlBody.BackColor = Color.White;
        }

        /// <summary>
        /// set selected current user control (first state, this)
        /// </summary>
        public override void Selected()
        {
            // Light gray marks the normal selection, and the base class is informed as well.
            pnlBody.BackColor = Color.LightGray;
            base.Selected();
        }

        /// <summary>
        /// set selected current user control (first state, this)
        /// </summary>
        public void SelectedDrawLine()
        {
            // Dark gray marks the block chosen as the start of a line drawn by hand.
            pnlBody.BackColor = Color.DimGray;
        }

        /// <summary>
        /// clear out linkage
        /// </summary>
        private void ClearOUT(object obj)
        {
            // Thin wrapper; StateOperation does the clearing for the given object.
            myParent.StateOperation.ClearOutLinkage(obj);
        }

        /// <summary>
        /// clear out linkage with specify true/false
        /// </summary>
        private void ClearOUT(object obj, usrLinkage.enumLinkageType Type)
        {
            myParent.StateOperation.ClearOutLinkage(obj, Type);
        }

        /// <summary>
        /// clear in linkage based on object type
        /// </summary>
        private void ClearIN(object obj, object objOUT)
        {
            myParent.StateOperation.ClearINLinkage(obj, objOUT);
        }

        /// <summary>
        /// CStateControl override. runs this step
        /// </summary>
        public override void Run()
        {
            try
            {
                // Every exception from running the sub-script is caught here, so a failing
                // sub-script does not stop the caller, and the failure is reported to the user.
                this.Execute(myParent.StateOperation.SingleStep);
            }
            catch (Exception ex)
            {
                // The message names the called script through Command so the user can tell which
                // call failed.
                FWAppObj.FWHost.ShowMessage("Subroutine '" + Command + "' failed.\n" + ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void Execute(bool SingleStep)
        {
            // Nothing runs without an out link; only the body colour is reset at the end.
            if (this.ObjectOUT != null)
            {

                // The next step is read before the sub-script runs, and control passes to it
                // afterwards.
                object objNext = this.ObjectOUT;

                if (SingleStep)
                {
                    // Single-step mode opens the called script in its own Main dialog. The next
                    // step becomes NextToExecute and is highlighted only when that dialog returns
                    // OK; on any other result no next step is set.
                    Main objMain = new Main("", Command, SubroutineAction.RUN_SINGESTEP);

                    if (objMain.ShowDialog() == DialogResult.OK)
                    {
                        myParent.StateOperation.NextToExecute = objNext;
                        myParent.StateOperation.Set_StepIn_Color(objNext);
                    }
                }
                else
                {
                    // For example, a Command of "Init" gives <application
                    // path>\visualscripts\Init.xml.
                    string sPath = AppFrameWorkHelper.GetAppPath() + "\\visualscripts\\" + Command + ".xml";
                    Main objMain = new Main(sPath, "");
                    // The loaded script's "&_Main_&" routine is scanned, and the first
                    // usrStepStart found in dictionary enumeration order is run. If there is none,
                    // nothing runs from the sub-script, but the caller still moves on.
                    foreach (KeyValuePair<string, object> kp in objMain.StateOperation.dictOverallRoutine["&_Main_&"])
                    {
                        if (kp.Value.GetType() == typeof(usrStepStart))
                        {
                            usrStepStart objTemp = (usrStepStart)kp.Value;
                            objTemp.Run();
                            break;
                        }
                    }
                    // The loaded script is disposed once the start step's Run returns, and then
                    // this routine goes on to its own next step through RunNext.
                    objMain.Dispose();
                    myParent.StateOperation.NextToExecute = objNext;
                    myParent.StateOperation.RunNext(objNext);
                }
            }
            // Reached in both modes and also when there is no out link, so the block always leaves
            // Execute shown as unselected.
            pnlBody.BackColor = Color.White;
        }

        /// <summary>
        /// window message
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The base control handles every message first.
            base.WndProc(ref m);

            if (myParent.StateOperation.ControlMove == true)
            {
            }
        }

        #endregion Methods

        #region Events

        /// <summary>
        /// Each tick advances intCursorPoint. At 90 the timer performs the pending wait action and
        /// stops; when a linkage wait has no source step left (OUT is null), it stops at once
        /// without linking.
        /// </summary>
        private void tmrWait_Tick(object sender, EventArgs e)
        {
            //this (tmp) object automatically release from mouse hold when the destination object reach
            if (myParent.StateOperation.OUT == null && enumWaitType == WaitType.Linkage)
            {
                //disable timer, release mouse
                tmrWait.Enabled = false;
                // Resetting to 20 lets the next wait start a fresh count of seven ticks.
                intCursorPoint = 20;
            }
            else
            {
                intCursorPoint = intCursorPoint + 10;
                if (intCursorPoint == 90)
                {
                    switch (enumWaitType)
                    {
                        // A right-click wait has no action; the timer simply stops below.
                        case (WaitType.RightClick):
                            break;
                        case (WaitType.Linkage):
                            //set the object linkage
                            if (myParent.StateOperation.OUT.GetType() == typeof(usrStepCondition))
                            {
                                usrStepCondition tmp = (usrStepCondition)myParent.StateOperation.OUT;
                                // With both branches of the source condition taken, no link is
                                // made, but the timer still stops.
                                if (tmp.LinkageOUT_FALSE != null && tmp.LinkageOUT_TRUE != null)
                                {
                                    //not to do
                                }
                                else if (tmp.LinkageOUT_FALSE == null && tmp.LinkageOUT_TRUE == null)
                                {
                                    // OK links the TRUE branch from the source condition to this
                                    // block; Cancel links the FALSE branch.
                                    if (FWAppObj.FWHost.ShowMessage("Select OK for True Statement.\nCancel for False.", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                                    {
                                        myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.OUT, this, usrLinkage.enumLinkageType.TRUE);
                                    }
                                    else
                                    {
                                        myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.OUT, this, usrLinkage.enumLinkageType.FALSE);
                                    }
                                }
                                else if (tmp.LinkageOUT_FALSE == null)
                                {
                                    // Only the FALSE branch is free, so it is used without asking.
                                    myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.OUT, this, usrLinkage.enumLinkageType.FALSE);
                                }
                                else
                                {
                                    myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.OUT, this, usrLinkage.enumLinkageType.TRUE);
                                }
                            }
                            else
                            {
                                // A source that is not a condition gets a plain link to this
                                // block.
                                myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.OUT, this);
                            }
                            break;
                    }

                    //disable timer, release mouse
                    tmrWait.Enabled = false;
                    // Stopping the timer and resetting the counter happens for both wait types
                    // once 90 is reached.
                    intCursorPoint = 20;
                }
            }
        }

        private void pnlBody_MouseMove(object sender, MouseEventArgs e)
        {
            base.BaseMouseMove(sender, e);
        }

        private void pnlBody_Click(object sender, EventArgs e)
        {
            // In draw-line mode, the first click picks the start of the line and a second click on
            // another step ends it.
            if (myParent.StateOperation.DrawLine)
            {
                //remove other select object
                myParent.StateOperation.SetDeselect();
                // The normal selection is cleared so that only the draw-line highlight is shown.
                myParent.StateOperation.objSelected = null;
                if (myParent.StateOperation.objDrawLineStart == null)
                {
                    //set only without setting an out link
                    if (this.ObjectOUT == null)
                    {
                        myParent.StateOperation.objDrawLineStart = this;
                        SelectedDrawLine();
                    }
                }
                else if (myParent.StateOperation.objDrawLineEnd == null)
                {
                    // Clicking the start block again does nothing. Any other block is linked from
                    // the start using the chosen line type, and draw-line mode then ends.
                    if (myParent.StateOperation.objDrawLineStart != this)
                    {
                        myParent.ClearFollwer();
                        myParent.StateOperation.SetDeselectStart();
                        myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objDrawLineStart, this, myParent.StateOperation.enumDrawLineType);
                        myParent.StateOperation.objDrawLineStart = null;
                        myParent.StateOperation.DrawLine = false;
                    }
                }
            }
            else
            {
                //remove other select object
                myParent.StateOperation.SetDeselect();
                // Outside draw-line mode, a click makes this block the only selected step.
                myParent.StateOperation.objSelected = this;
                Selected();


            }
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Delete works only while the parent's action is NEW, NONE or the default value; in
            // other modes, such as VIEW, the menu item has no effect.
            if ((myParent.mSubroutineAction == SubroutineAction.NEW) || (myParent.mSubroutineAction == default(SubroutineAction)) || (myParent.mSubroutineAction == SubroutineAction.NONE))
            {
                // remove this
                DeleteState();
                // DeleteState runs first, so the registry entry and links are released before the
                // control is disposed.
                this.Dispose();
            }
        }

        private void executeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The Execute menu item always runs the full sub-script, whatever the single-step
            // setting is.
            Execute(false);
        }

        private void viewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the called script by name in VIEW mode; the dialog result is not used.
            Main objMain = new Main("", Command, SubroutineAction.VIEW);
            if (objMain.ShowDialog() == DialogResult.OK)
            {

            }
        }
        #endregion Events


        #region Windows Form Designer generated code
        /// <summary>
        /// Owns the context menu and the wait timer, which are disposed with it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.Timer tmrWait;
        public System.Windows.Forms.Panel pnlBody;
        private System.Windows.Forms.ToolStripMenuItem executeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;

        /// <summary>
        /// Frees the components container when disposing is true; the base class frees the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the block: a title label, a body panel with a dark goldenrod header, and a name
        /// label. The body, header and both labels all route clicks to pnlBody_Click, so a click
        /// anywhere selects the block; the body, header and title also pass mouse moves to the base
        /// class.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlBody = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblName = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.executeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tmrWait = new System.Windows.Forms.Timer(this.components);
            this.pnlBody.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBody
            // 
            this.pnlBody.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.pnlBody.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlBody.ContextMenuStrip = this.contextMenuStrip1;
            this.pnlBody.Controls.Add(this.panel1);
            this.pnlBody.Controls.Add(this.lblName);
            this.pnlBody.Location = new System.Drawing.Point(0, 22);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new System.Drawing.Size(120, 64);
            this.pnlBody.TabIndex = 1;
            this.pnlBody.Click += new System.EventHandler(this.pnlBody_Click);
            this.pnlBody.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnlBody_MouseMove);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.DarkGoldenrod;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.ContextMenuStrip = this.contextMenuStrip1;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(118, 22);
            this.panel1.TabIndex = 3;
            this.panel1.Click += new System.EventHandler(this.pnlBody_Click);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnlBody_MouseMove);
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblName.Location = new System.Drawing.Point(2, 41);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(78, 17);
            this.lblName.TabIndex = 2;
            this.lblName.Text = "Sub Name:";
            this.lblName.Click += new System.EventHandler(this.pnlBody_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblTitle.ForeColor = System.Drawing.Color.DimGray;
            this.lblTitle.Location = new System.Drawing.Point(3, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(70, 14);
            this.lblTitle.TabIndex = 3;
            this.lblTitle.Text = "SubRoutine";
            this.lblTitle.Click += new System.EventHandler(this.pnlBody_Click);
            this.lblTitle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnlBody_MouseMove);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.executeToolStripMenuItem,
            this.toolStripSeparator1,
            this.viewToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(144, 100);
            // 
            // executeToolStripMenuItem
            // 
            this.executeToolStripMenuItem.Name = "executeToolStripMenuItem";
            this.executeToolStripMenuItem.Size = new System.Drawing.Size(143, 30);
            this.executeToolStripMenuItem.Text = "Execute";
            this.executeToolStripMenuItem.Click += new System.EventHandler(this.executeToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(140, 6);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(143, 30);
            this.viewToolStripMenuItem.Text = "View";
            this.viewToolStripMenuItem.Click += new System.EventHandler(this.viewToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(143, 30);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // tmrWait
            // 
            this.tmrWait.Tick += new System.EventHandler(this.tmrWait_Tick);
            // 
            // usrStepSubroutine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pnlBody);
            this.Name = "usrStepSubroutine";
            this.Size = new System.Drawing.Size(121, 88);
            this.pnlBody.ResumeLayout(false);
            this.pnlBody.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
