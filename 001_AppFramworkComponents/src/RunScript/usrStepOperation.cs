/*
 * A flowchart step control that keeps a list of assignment operations as extra entries in its
 * context menu and runs them against the current routine's variable table. Each operation's text
 * has the form target=expression. ExecuteOp first replaces %name% references through CreateOp,
 * then either evaluates the result as arithmetic for DOUBLE targets or joins '+'-separated pieces
 * for STRING targets. Run executes the operations and then passes control to the linked next step,
 * pausing on it when single-stepping or when that step has a breakpoint. When a step is created,
 * SetConnection links it to the step selected in the shared StateOperation object; panel clicks
 * and the wait timer can add links later.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;

using AppFrameWork;
using System.Collections.Generic;

namespace RunScript
{
    public class usrStepOperation : CStepControl
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripMenuItem addNewOperationToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private Label lblOperation;
        private string strTitle = "Operation";
        private ToolTip toolTip1;
        /// <summary>
        /// Counter for tmrWait_Tick. It is reset to 20 and raised by 10 on each tick, so the
        /// pending action fires on the seventh tick, when it reaches 90.
        /// </summary>
        private int intCursorPoint=20;
        private ToolStripMenuItem executeToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private Timer tmrWait;
        /// <summary>
        /// Holds the user operations joined with ';' in menu order. The Operation setter rebuilds
        /// it, and it stays empty until the first rebuild.
        /// </summary>
        private string strOperation = string.Empty;
        /// <summary>
        /// The visible body of the step. The base class receives it as PnlMain, and its BackColor
        /// shows the selected, breakpoint and line-drawing states.
        /// </summary>
        public Panel panel1;
        public ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem setBreakpointToolStripMenuItem;
        private ToolStripMenuItem clearBreakpointToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;

        /// <summary>
        /// Creates a brand-new step. It takes the next number from the routine's step counter,
        /// links itself to the currently selected step, and then becomes the selection.
        /// </summary>
        public usrStepOperation(Main Parent)
            : base(Parent)
        {            
            myParent = Parent;

            InitializeComponent();
            PnlMain = panel1;

            createNewState("", 0);

            SetConnection();

            // Making this step the selection means a further new step is placed and linked after
            // this one by SetConnection.
            myParent.StateOperation.SetDeselect();
            myParent.StateOperation.objSelected = this;
            this.Selected();
        }
        /// <summary>
        /// Rebuilds a step with a known number and position. It registers under "STEP" plus StateNo
        /// without advancing the step counter. It still runs SetConnection against the current
        /// selection, then replaces the location chosen there with ptLocation.
        /// </summary>
        public usrStepOperation(Main Parent, int StateNo, System.Drawing.Point ptLocation)
            : base(Parent)
        {
            myParent = Parent;
            InitializeComponent();
            PnlMain = panel1;
            myParent.StateOperation.dictOverallRoutine[myParent.CurrentStepsName].Add("STEP" + StateNo.ToString(), this);
            intState = StateNo;

            SetConnection();
            this.Location = ptLocation;
        }
        /// <summary>
        /// The setter ignores the assigned value and rebuilds both strOperation and the label from
        /// the user-added menu items. Callers pass an empty string only to trigger this refresh.
        /// </summary>
        public string Operation
        {
            set 
            {               
                string joinedOps=string.Empty;
                string strOP=string.Empty;
                foreach (Object obj in contextMenuStrip1.Items)
                {
                    // Only ToolStripMenuItem entries match. Separators are skipped because their
                    // type name does not contain "MenuItem".
                    if (obj.GetType().FullName.IndexOf("MenuItem") != -1)
                    {
                        ToolStripMenuItem tsiItem = (ToolStripMenuItem)obj;
                        // Built-in entries are recognised by their captions; every other menu item
                        // is treated as an operation.
                        if (tsiItem.Text != "Add Operation" && tsiItem.Text != "Delete" && tsiItem.Text != "Execute" && tsiItem.Text != "Debug")
                        {
                            string itemText = tsiItem.Text;
                            // An empty operation ends the rebuild early, leaving strOperation and
                            // the label at their previous values.
                            if (itemText == string.Empty)
                                return;

                            // Example: for items "%a%=1" and "%b%=%a%+2", the label gets
                            // "%a%=1\n%b%=%a%+2\n" and joinedOps gets ";%a%=1;%b%=%a%+2".
                            strOP = strOP + itemText + "\n";
                            joinedOps = joinedOps + ";" + itemText;
                        }
                    }
                }
                strOperation = joinedOps;
                // Drops the leading ';' that the first item adds to joinedOps.
                if(strOperation != string.Empty)
                    strOperation = strOperation.Substring(1);
                lblOperation.Text = strOP;
             
            }
            get { return strOperation; }
        }
       
    
        /// <summary>
        /// Passes every window message on to the base control first.
        /// </summary>
        protected override void  WndProc(ref Message m)
        {
 	        base.WndProc(ref m);
            if (myParent.StateOperation.ControlMove == true)
            {
            }
        }

        private void pnlTop_MouseEnter(object sender, System.EventArgs e)
        {

        }

        private void pnlTop_MouseLeave(object sender, System.EventArgs e)
        {

        }

        #region PRIVATE METHODS
        /// <summary>
        /// Thin wrappers that hand link removal to the shared StateOperation object.
        /// </summary>
        private void ClearOUT(object obj)
        {
            myParent.StateOperation.ClearOutLinkage(obj);
        }
        private void ClearOUT(object obj, usrLinkage.enumLinkageType Type)
        {
            myParent.StateOperation.ClearOutLinkage(obj, Type);
        }
        private void ClearIN(object obj, object objOUT)
        {
            myParent.StateOperation.ClearINLinkage(obj, objOUT);
        }

        private void stateINToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
           
        }

        private void stateOutToolStripMenuItem_Click(object sender, System.EventArgs e)
        {            
        }

        private void StateOUT_Click(object sender, System.EventArgs e)
        {

        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Executes this step's operations, then moves the run forward to the step linked through
        /// ObjectOUT. The run pauses on that step when single-stepping or when it has a breakpoint;
        /// otherwise control goes straight to it through RunNext.
        /// </summary>
        public override void Run()
        {
            try
            {
                ExecuteOp();

                if (ObjectOUT != null)
                {
                    Object nextStep = ObjectOUT;
                    if (myParent.StateOperation.SingleStep == true)
                    {
                        // Pausing records the next step as NextToExecute and colours it, instead
                        // of running it.
                        myParent.StateOperation.NextToExecute = nextStep;
                        myParent.StateOperation.Set_StepIn_Color(nextStep);
                    }
                    else
                    {
                        if (((CStepControl)nextStep).Breakpoint == true)
                        {
                            myParent.StateOperation.NextToExecute = nextStep;
                            myParent.StateOperation.Set_StepIn_Color(nextStep);
                        }
                        else
                        {
                            myParent.StateOperation.RunNext(nextStep);
                        }
                    }
                    
                    this.DeSelect();
                }
                else
                {
                    // A step with no outgoing link ends the run with a message rather than an
                    // exception.
                    FWAppObj.FWHost.ShowMessage("InComplete Link, Exit RunTime.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, 
                        MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.Ok, 15, false, false, null);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from ExecuteOp or from the routing above ends the run here with a
                // message.
                FWAppObj.FWHost.ShowMessage("Error on Processing Operation, Exit RunTime.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.Ok, 15, false, false, null);
            }          
        }
        /// <summary>
        /// Runs each user operation in menu order, so a later operation sees values assigned by an
        /// earlier one. Text before the first '=' names the target variable, with '%' removed; text
        /// after it is the expression. The target's VarType chooses the evaluation: DOUBLE uses
        /// ExpressionEval, STRING uses plain joining, and any other type is left unchanged.
        /// </summary>
        public void ExecuteOp()
        {
            

            foreach (Object obj in contextMenuStrip1.Items)
            {
                string str=string.Empty;
                if (obj.GetType().FullName.IndexOf("MenuItem") != -1)
                {
                    ToolStripMenuItem tsiItem = (ToolStripMenuItem)obj;
                    if (tsiItem.Text != "Add Operation" && tsiItem.Text != "Delete" && tsiItem.Text != "Execute" && tsiItem.Text != "Debug")
                    {
                        string strOP =CreateOp(tsiItem.Text.Substring(tsiItem.Text.IndexOf("=") + 1));
                        // An expression that is empty after substitution stops the whole method,
                        // so the remaining operations do not run.
                        if (strOP == string.Empty)
                        {
                            FWAppObj.FWHost.ShowMessage("There's no Operation string available. Exit Run State.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.Ok, 15, false, false, null);

                            return;
                        }
                        string strVar = tsiItem.Text.Substring(0, tsiItem.Text.IndexOf("=")).Replace("%", "");

                        // Both the type lookup and the later assignment use the routine currently
                        // named by CurrentStepsName.
                        string strVarType = myParent.StateOperation.dictOverallVars[myParent.CurrentStepsName][strVar].VarType;
                        if (strVarType== "DOUBLE")
                        {
                            try
                            {
                                // The expression is set on the instance returned by GetInstance
                                // and then evaluated, and the result is stored in its string form.
                                // Example: with a=3, "%a%*2+1" becomes "3*2+1", and the target
                                // receives the text of 7.
                                ExpressionEvaluation.ExpressionEval.GetInstance().Expression = strOP;
                                str = ExpressionEvaluation.ExpressionEval.GetInstance().Evaluate().ToString();
                                myParent.StateOperation.dictOverallVars[myParent.CurrentStepsName][tsiItem.Text.Substring(0, tsiItem.Text.IndexOf("=")).Replace("%", "")].VarValue = str;
                            }
                            catch (System.Exception Ex)
                            {
                                FWAppObj.FWHost.ShowMessage("Error Executing Operation.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                    MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.Ok, 15, false, false, null);
                            }
                        }
                        else if (strVarType == "STRING")
                        {
                            try
                            {
                                // A string is built by splitting on '+', trimming each piece and
                                // deleting every double quote. Example: "\"Hello\" + \" World\""
                                // splits into "\"Hello\"" and "\" World\"", which become "Hello"
                                // and " World", stored as "Hello World". Spaces inside quotes
                                // survive because trimming happens before the quotes are removed.
                                string[] strArr = strOP.Split('+');
                                string teststr = "";
                                foreach (string s in strArr)
                                {
                                    teststr += s.Trim().Replace("\"", "");
                                }
                                str = teststr;
                                myParent.StateOperation.dictOverallVars[myParent.CurrentStepsName][tsiItem.Text.Substring(0, tsiItem.Text.IndexOf("=")).Replace("%", "")].VarValue = str;
                            }
                            catch (System.Exception Ex)
                            {
                                FWAppObj.FWHost.ShowMessage("Error Executing String Operation. Error: " + Ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                    MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.Ok, 15, false, false, null);
                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces each %name% pair in the expression with that variable's current VarValue from
        /// the current routine. Delimiters are paired from left to right, and an unpaired final '%'
        /// is left in place. Example: "%a%*2+%b%" with a=3 and b=4 collects "%a%" and "%b%" and
        /// returns "3*2+4".
        /// </summary>
        private string CreateOp(string _str)
        {
            string opStr = _str;
            int start = 0;
            System.Collections.ArrayList arrIndex = new System.Collections.ArrayList();

            while (opStr.IndexOf("%", start) != -1)
            {
                int index = opStr.IndexOf("%", start);

                int lastIndex = -1;

                lastIndex = opStr.IndexOf("%", index + 1);
                if (lastIndex != -1)
                {
                    arrIndex.Add(opStr.Substring(index, lastIndex - index + 1));
                    // Scanning resumes after the closing '%', so a closing mark is never reused as
                    // the next opening one.
                    start = lastIndex + 1;
                }
                else
                    break;
            }

            foreach (string str in arrIndex)
            {
                string strVarName = str;
                
                string strVarValue = myParent.StateOperation.dictOverallVars[myParent.CurrentStepsName][str.Replace("%", "")].VarValue;
                // Replace changes every occurrence at once. A name used twice is collected twice,
                // but the second pass finds nothing left to change.
                opStr = opStr.Replace(strVarName, strVarValue);

            }
            return opStr;
        }
        /// <summary>
        /// Registers the step under "STEP" plus the routine's step counter, takes that number, then
        /// advances the counter. Example: with the counter at 3, the key is "STEP3", intState
        /// becomes 3 and the counter moves to 4.
        /// </summary>
        private void createNewState(string stateName, int CurrentStateNumber)
        {
            myParent.StateOperation.dictOverallRoutine[myParent.CurrentStepsName].Add("STEP" + myParent.StateOperation.dictStepCount[myParent.CurrentStepsName].ToString(), this);
            intState = myParent.StateOperation.dictStepCount[myParent.CurrentStepsName]++;  
        }
        /// <summary>
        /// Unlinks the step from both sides before it is disposed. It drops the outgoing link,
        /// clears the outgoing link on each step that points here and disposes those link controls,
        /// then removes the step from the routine and from the selection.
        /// </summary>
        private void DeleteState()
        {
            if (LinkageOUT != null)
            {
                ObjectOUT = null;
            }
            for (int i = 0; i < arrLinkageIn.Count; i++)
            {

                usrLinkage objUsrLinkage = (usrLinkage)arrLinkageIN[i];
                ClearOUT(objUsrLinkage.ControlStart);
                objUsrLinkage.Dispose();
            }
            arrLinkageIN.Clear();
            myParent.StateOperation.dictOverallRoutine[myParent.CurrentStepsName].Remove("STEP" + intState.ToString());
            if (myParent.StateOperation.objSelected == this)
                myParent.StateOperation.objSelected = null;
        }
        /// <summary>
        /// Positions the new step and links it to the current selection. With nothing selected, or
        /// with a stop step selected, the step becomes the routine's entry point IN at (30,30). A
        /// selection with no successor gets this step 20 pixels below it. A selection that already
        /// has a successor gets this step 20 pixels to its right, level with its middle, inserted
        /// into the chain.
        /// </summary>
        private void SetConnection()
        {
            if (myParent.StateOperation.objSelected == null) //first step only
            {
                myParent.StateOperation.IN = this;
                this.Location = new Point(30, 30);
            }
            else if (myParent.StateOperation.objSelected.GetType() == typeof(usrStepStop))
            {
                myParent.StateOperation.IN = this;
                this.Location = new Point(30, 30);
            }
            else
            {                
                if (myParent.StateOperation.GetSelectedOut() == null)
                {
                    UserControl ctrl = (UserControl)myParent.StateOperation.objSelected;

                    // Example: a selected step at (30,30) with height 75 puts this one at
                    // (30,125).
                    this.Location = new Point(ctrl.Location.X, ctrl.Location.Y + ctrl.Height + 20);
                    if (myParent.StateOperation.objSelected.GetType() == typeof(usrStepCondition))
                    {
                        // For a condition step the dialog picks the branch: OK links the TRUE
                        // output, and any other result links the FALSE output.
                        ConditionalDialog dialog = new ConditionalDialog();
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {

                            myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this, usrLinkage.enumLinkageType.TRUE);

                        }
                        else
                            myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this, usrLinkage.enumLinkageType.FALSE);
                    }
                    else
                        myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this);
                }
                else //insert state
                {
                    if (myParent.StateOperation.objSelected.GetType() == typeof(usrStepCondition))
                    {
                        // When both branches are taken there is nowhere to insert, so the step is
                        // left unlinked and is not positioned by this method.
                        if (((usrStepCondition)myParent.StateOperation.objSelected).LinkageOUT_FALSE != null && ((usrStepCondition)myParent.StateOperation.objSelected).LinkageOUT_TRUE != null)
                        {
                            FWAppObj.FWHost.ShowMessage("Conditional output full.\nPlease select other steps for inserting new step.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.Ok, 15, false, false, null);
                            return;
                        }
                        else if (((usrStepCondition)myParent.StateOperation.objSelected).LinkageOUT_FALSE == null && ((usrStepCondition)myParent.StateOperation.objSelected).LinkageOUT_TRUE == null)
                        {
                            UserControl ctrl = (UserControl)myParent.StateOperation.objSelected;
                            this.Location = new Point(ctrl.Location.X + ctrl.Width + 20, ctrl.Location.Y + (ctrl.Height/2));

                            ConditionalDialog dialog = new ConditionalDialog();
                            if (dialog.ShowDialog() == DialogResult.OK)
                            {

                                myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this, usrLinkage.enumLinkageType.TRUE);

                            }
                            else
                                myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this, usrLinkage.enumLinkageType.FALSE);
                        }
                        else if (((usrStepCondition)myParent.StateOperation.objSelected).LinkageOUT_FALSE == null)
                        {
                            // Only the FALSE branch is free here, so it is used without the
                            // dialog; the final branch handles the case where only TRUE is free.
                            UserControl ctrl = (UserControl)myParent.StateOperation.objSelected;
                            this.Location = new Point(ctrl.Location.X + ctrl.Width + 20, ctrl.Location.Y + (ctrl.Height / 2));
                            myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this, usrLinkage.enumLinkageType.FALSE);
                        }
                        else
                        {
                            UserControl ctrl = (UserControl)myParent.StateOperation.objSelected;
                            this.Location = new Point(ctrl.Location.X + ctrl.Width + 20, ctrl.Location.Y + (ctrl.Height / 2));
                            myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this, usrLinkage.enumLinkageType.TRUE);
                        }
                    }
                    else
                    {
                        // Inserts this step between two steps. The old successor is saved, the
                        // selection's link is cleared, the selection is linked to this step, and
                        // this step is linked to the saved successor.
                        Object objTmp = myParent.StateOperation.GetSelectedOut();
                        myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, null);
                        UserControl ctrl = (UserControl)myParent.StateOperation.objSelected;
                        // Example: a selected step at (30,30) sized 164x75 puts this one at
                        // (214,67).
                        this.Location = new Point(ctrl.Location.X + ctrl.Width + 20, ctrl.Location.Y + (ctrl.Height / 2));
                        myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.objSelected, this);
                        ObjectOUT = objTmp;
                    }
                }
            }
        }
        /// <summary>
        /// The breakpoint colour takes precedence over both the selected and the deselected
        /// colours.
        /// </summary>
        public override void DeSelect()
        {
            if (Breakpoint)
                panel1.BackColor = Color.Yellow;
            else
                panel1.BackColor = Color.White;
        }
        public override void Selected()
        {
            if (Breakpoint)
                panel1.BackColor = Color.Yellow;
            else
            panel1.BackColor = Color.LightGray;

            base.Selected();
        }

        public override void HighlightBreakpoint()
        {
            panel1.BackColor = Color.Yellow;

            base.HighlightBreakpoint();
        }
        /// <summary>
        /// Dim grey marks the step chosen as the start of a link while lines are being drawn.
        /// </summary>
        public void SelectedDrawLine()
        {
            panel1.BackColor = Color.DimGray;
        }
        #endregion

        /// <summary>
        /// The dialog fills in the new menu item. If its text is non-empty when the dialog closes,
        /// the item is added, wired to mm_Click for later editing, and the label is refreshed; an
        /// empty text discards the item.
        /// </summary>
        private void addNewOperationToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem tsmiOperation = new ToolStripMenuItem();

            frmInputSimple frmSimple = new frmInputSimple(myParent, tsmiOperation);
            frmSimple.ShowDialog();
            if (tsmiOperation.Text != "")
            {
                contextMenuStrip1.Items.Add(tsmiOperation);
                tsmiOperation.Click += new EventHandler(mm_Click);
                this.Operation = "";
            }
        }
        /// <summary>
        /// Edits an existing operation in the input dialog, and confirming with empty text removes
        /// and disposes the item. The label is rebuilt whether or not the dialog was confirmed.
        /// </summary>
        public void mm_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem mm = (ToolStripMenuItem)sender;

            frmInputSimple frmSimple = new frmInputSimple(myParent, mm, true);
           
            if (frmSimple.ShowDialog() == DialogResult.OK)
            {
                if (mm.Text == "")
                {
                    contextMenuStrip1.Items.Remove(mm);
                    mm.Dispose();
                }
            }
            this.Operation = "";
           
        }

        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            BaseMouseMove(sender, e);
        }

        private void panel1_MouseEnter(object sender, EventArgs e)
        {            
            // The tooltip repeats the label text so the full list of operations can be read.
            toolTip1.SetToolTip(panel1, lblOperation.Text);
          

        }

        private void lblOperation_MouseEnter(object sender, EventArgs e)
        {
            toolTip1.SetToolTip(lblOperation, lblOperation.Text);
        }

        /// <summary>
        /// In line-drawing mode a link is built in two clicks. The first marks a step with no
        /// successor as the start; a click on a different step links the start to it using the
        /// chosen link type and leaves drawing mode. Outside that mode a click simply selects this
        /// step.
        /// </summary>
        private void panel1_Click(object sender, EventArgs e)
        {
            if (myParent.StateOperation.DrawLine == true)
            {
                myParent.StateOperation.SetDeselect();
                myParent.StateOperation.objSelected = null;

                if (myParent.StateOperation.objDrawLineStart == null)
                {
                    // A step that already has a successor cannot start a new link, so the click is
                    // ignored.
                    if (this.ObjectOUT == null)
                    {
                        myParent.StateOperation.objDrawLineStart = this;
                        SelectedDrawLine();
                    }
                }
                else if (myParent.StateOperation.objDrawLineEnd == null)
                {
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
                myParent.StateOperation.SetDeselect();
                myParent.StateOperation.objSelected = this;
                this.Selected();
            }
        }

        /// <summary>
        /// Runs the operations on their own without moving to a next step, and any exception is
        /// discarded.
        /// </summary>
        private void executeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExecuteOp();
            }
            catch (System.Exception ex)
            { }
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Deletion is allowed only when the subroutine action is NEW, EDIT or NONE.
            if (!(myParent.mSubroutineAction != SubroutineAction.NEW && myParent.mSubroutineAction != SubroutineAction.EDIT) ||
                myParent.mSubroutineAction == SubroutineAction.NONE)
            {
                this.DeleteState();
                this.Dispose();
            }
        }

        /// <summary>
        /// Handles delayed linking. Each tick raises intCursorPoint by 10, and when it reaches 90
        /// the pending action for enumWaitType runs and the timer stops. For a Linkage wait, the
        /// step held in StateOperation.OUT is linked to this one, choosing a condition branch the
        /// same way SetConnection does; a condition whose two branches are both taken gets no link.
        /// </summary>
        private void tmrWait_Tick(object sender, EventArgs e)
        {
            
            // If the source step is gone during a Linkage wait, the timer stops at once and the
            // counter is reset.
            if (myParent.StateOperation.OUT == null && enumWaitType == CStepControl.WaitType.Linkage)
            {
                tmrWait.Enabled = false;
                intCursorPoint = 20;
                return;
            }
            intCursorPoint += 10;
            if (intCursorPoint == 90)
            {
                switch (enumWaitType)
                {
                    case CStepControl.WaitType.RightClick:
                        
                        break;
                    case CStepControl.WaitType.Linkage:
                        if (myParent.StateOperation.OUT.GetType() == typeof(usrStepCondition))
                        {
                            usrStepCondition ctrlCondition = (usrStepCondition)myParent.StateOperation.OUT;
                            if (ctrlCondition.LinkageOUT_FALSE != null && ctrlCondition.LinkageOUT_TRUE != null)
                            {
                            }
                            else if (ctrlCondition.LinkageOUT_FALSE == null && ctrlCondition.LinkageOUT_TRUE == null)
                            {
                                ConditionalDialog dialog = new ConditionalDialog();
                                if (dialog.ShowDialog() == DialogResult.OK)
                                {

                                    myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.OUT, this, usrLinkage.enumLinkageType.TRUE);

                                }
                                else
                                    myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.OUT, this, usrLinkage.enumLinkageType.FALSE);
                            }
                            else if (ctrlCondition.LinkageOUT_FALSE == null)
                            {
                                myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.OUT, this, usrLinkage.enumLinkageType.FALSE);
                            }
                            else
                            {
                                myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.OUT, this, usrLinkage.enumLinkageType.TRUE);
                            }
                        }
                        else
                            myParent.StateOperation.SelectedSetOUT(myParent.StateOperation.OUT, this);
                        break;
                }
                // Stopping and resetting here means the next wait starts again from 20.
                tmrWait.Enabled = false;
                intCursorPoint = 20;
            }
        }

       
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the Breakpoint flag changes here; the panel colours come from Selected, DeSelect
        /// and HighlightBreakpoint.
        /// </summary>
        private void setBreakpointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Breakpoint = true;
        }

        private void clearBreakpointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Breakpoint = false;
        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Builds the fixed context menu: Add Operation, a separator, Execute, a separator, Debug
        /// with Set and Clear Breakpoint, Delete, and a final separator. Operations added later are
        /// appended after these, which is why Operation and ExecuteOp skip the fixed entries by
        /// caption.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addNewOperationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.executeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.setBreakpointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearBreakpointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.lblOperation = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tmrWait = new System.Windows.Forms.Timer(this.components);
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.panel1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.ContextMenuStrip = this.contextMenuStrip1;
            this.panel1.Controls.Add(this.lblOperation);
            this.panel1.Location = new System.Drawing.Point(0, 23);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(160, 50);
            this.panel1.TabIndex = 0;
            this.panel1.Click += new System.EventHandler(this.panel1_Click);
            this.panel1.MouseEnter += new System.EventHandler(this.panel1_MouseEnter);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addNewOperationToolStripMenuItem,
            this.toolStripSeparator2,
            this.executeToolStripMenuItem,
            this.toolStripSeparator3,
            this.toolStripMenuItem1,
            this.deleteToolStripMenuItem,
            this.toolStripSeparator1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(204, 164);
            // 
            // addNewOperationToolStripMenuItem
            // 
            this.addNewOperationToolStripMenuItem.Name = "addNewOperationToolStripMenuItem";
            this.addNewOperationToolStripMenuItem.Size = new System.Drawing.Size(203, 30);
            this.addNewOperationToolStripMenuItem.Text = "Add Operation";
            this.addNewOperationToolStripMenuItem.Click += new System.EventHandler(this.addNewOperationToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(200, 6);
            // 
            // executeToolStripMenuItem
            // 
            this.executeToolStripMenuItem.Name = "executeToolStripMenuItem";
            this.executeToolStripMenuItem.Size = new System.Drawing.Size(203, 30);
            this.executeToolStripMenuItem.Text = "Execute";
            this.executeToolStripMenuItem.Click += new System.EventHandler(this.executeToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.setBreakpointToolStripMenuItem,
            this.clearBreakpointToolStripMenuItem});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(203, 30);
            this.toolStripMenuItem1.Text = "Debug";
            // 
            // setBreakpointToolStripMenuItem
            // 
            this.setBreakpointToolStripMenuItem.Name = "setBreakpointToolStripMenuItem";
            this.setBreakpointToolStripMenuItem.Size = new System.Drawing.Size(213, 30);
            this.setBreakpointToolStripMenuItem.Text = "Set Breakpoint";
            this.setBreakpointToolStripMenuItem.Click += new System.EventHandler(this.setBreakpointToolStripMenuItem_Click);
            // 
            // clearBreakpointToolStripMenuItem
            // 
            this.clearBreakpointToolStripMenuItem.Name = "clearBreakpointToolStripMenuItem";
            this.clearBreakpointToolStripMenuItem.Size = new System.Drawing.Size(213, 30);
            this.clearBreakpointToolStripMenuItem.Text = "Clear Breakpoint";
            this.clearBreakpointToolStripMenuItem.Click += new System.EventHandler(this.clearBreakpointToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(203, 30);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(200, 6);
            // 
            // lblOperation
            // 
            this.lblOperation.AutoSize = true;
            this.lblOperation.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblOperation.Location = new System.Drawing.Point(3, 0);
            this.lblOperation.Name = "lblOperation";
            this.lblOperation.Size = new System.Drawing.Size(68, 17);
            this.lblOperation.TabIndex = 0;
            this.lblOperation.Text = "Operation";
            this.lblOperation.MouseEnter += new System.EventHandler(this.lblOperation_MouseEnter);
            this.lblOperation.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label1.ForeColor = System.Drawing.Color.DimGray;
            this.label1.Location = new System.Drawing.Point(4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 14);
            this.label1.TabIndex = 1;
            this.label1.Text = "Operation";
            this.label1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            // 
            // tmrWait
            // 
            this.tmrWait.Tick += new System.EventHandler(this.tmrWait_Tick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(200, 6);
            // 
            // usrStepOperation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.Name = "usrStepOperation";
            this.Size = new System.Drawing.Size(164, 75);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
