/*
 * Base user control for one step in a diagram of linked steps. It keeps the step's incoming links
 * in a list and holds up to three outgoing links: one plain, one TRUE and one FALSE. Each link is
 * a usrLinkage added to the parent's process panel and registered with the parent's
 * StateOperation. Setting an ObjectOUT property builds or tears down a link on both ends,
 * DeleteState unwinds all of this step's links, and InvalidateLinkage repaints them after a move.
 * Selection puts the parent's four corner handles around the step. BaseMouseMove lets Windows drag
 * the control by its caption, then clamps its position, repaints the links and reselects it.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AppFrameWork;
using System.Collections;

namespace RunScript
{
    public class CStepControl : UserControl
    {
        /// <summary>
        /// Win32 non-client left-button-down message and caption hit-test code. Sent together, they
        /// make Windows run its window-move loop for this control (see BaseMouseMove).
        /// </summary>
        protected const int WM_NCLBUTTONDOWN = 0xA1;
        protected const int HT_CAPTION = 0x2;
        const int WM_NCHITTEST = 0x84;
        const int HTCAPTION = 0x2;

        [DllImport("user32.dll")]
        public static extern IntPtr LoadCursorFromFile(string fileName);

        [DllImport("user32.dll")]
        public static extern IntPtr SetCursor(IntPtr cursorHandle);

        [DllImport("user32.dll")]
        public static extern uint DestroyCursor(IntPtr cursorHandle);

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// RightClick is the default; BaseMouseMove switches to Linkage when a drag starts.
        /// </summary>
        public enum WaitType { RightClick = 0, Linkage = 1 };

        public Main myParent;
        bool isBreakpoint = false;
        bool isSelected = false; // this steps was selected
        string strDescription = string.Empty; // additional remarks by the user

        public bool CanDelete = true;
        public bool isLock = false;
        public bool CanResize = true;
        public bool isGrouped = false;
        public string GroupName = "";

        //linkage
        protected ArrayList arrLinkageIN = new ArrayList();
        /// <summary>
        /// Target of the plain outgoing link; it is meant to be set through ObjectOUT so that the
        /// matching usrLinkage is created or disposed with it.
        /// </summary>
        object objOUT = null;

        // for IF
        protected object objOUT_TRUE = null;
        protected object objOUT_FALSE = null;

        private usrLinkage objLinkageOUT = null;

        // for If
        private usrLinkage objLinkageOUT_TRUE = null;
        private usrLinkage objLinkageOUT_FALSE = null;


        //This is the panel of each control to identify the panel it belongs to.
        //we mostly use of comparison in runanyand all selecH.

        private Control ctrlPanel = null;


        /// <summary>
        /// Stays -1 until State is assigned. DeleteState builds this step's dictionary key from it,
        /// e.g. state 3 gives STEP3.
        /// </summary>
        protected int intState = -1; //This will determine the State No. of this steps, pointing towards progress bar.

        public WaitType enumWaitType = WaitType.RightClick;


        /// <summary>
        /// Leaves myParent null, so members that reach the parent need it assigned before use.
        /// </summary>
        public CStepControl()
        {

        }

        public CStepControl(Main Parent)
        {
            this.myParent = Parent;
        }

        // normal runtime operation
        // RUN AND RUN
        public virtual void Run() { }

        /// <summary>
        /// Places handles 1 to 4 on the top-left, top-right, bottom-left and bottom-right corners,
        /// points each at this step and raises it above the step. Any exception is swallowed and
        /// the handles are left as they were.
        /// </summary>
        public virtual void Selected()
        {
            try
            {


                // All four handles are offset by half the first handle's width so each one is
                // centered on its corner. For example, a width of 8 and a step at Left 100, Top 50
                // put handle 1 at (96, 46).
                int intHalf = (myParent.Indice_1.Width) / 2;

                myParent.Indice_1.FocusedControl = this;
                myParent.Indice_1.Location = new Point(this.Left - intHalf, this.Top - intHalf);
                myParent.Indice_1.Visible = true;
                myParent.Indice_1.BringToFront();

                myParent.Indice_2.FocusedControl = this;
                myParent.Indice_2.Location = new Point(this.Right - intHalf, this.Top - intHalf);
                myParent.Indice_2.Visible = true;
                myParent.Indice_2.BringToFront();

                myParent.Indice_3.FocusedControl = this;
                myParent.Indice_3.Location = new Point(this.Left - intHalf, this.Bottom - intHalf);
                myParent.Indice_3.Visible = true;
                myParent.Indice_3.BringToFront();

                myParent.Indice_4.FocusedControl = this;
                myParent.Indice_4.Location = new Point(this.Right - intHalf, this.Bottom - intHalf);
                myParent.Indice_4.Visible = true;
                myParent.Indice_4.BringToFront();


            }
            catch (Exception ex)
            {

            }
        }

        public virtual void DeSelect()
        {

        }

        /// <summary>
        /// Removes the step from the diagram in order: the outgoing link first, then every incoming
        /// link, then the routine dictionary entry, the shared selection and the handles.
        /// </summary>
        protected virtual void DeleteState()
        {
            try
            {
                //first clear the control which this control is pointing to.
                // and clear the ARRALYIN
                if (LinkageOUT != null)
                {
                    // Assigning null runs the ObjectOUT setter, which clears the target's incoming
                    // link and disposes the line. That setter disposes LinkageOUT without a check,
                    // hence the guard above.
                    ObjectOUT = null;
                }

                // Each incoming link is cleared from the matching output of its source step,
                // passing the link's type, and is then disposed. The list is cleared only after
                // the loop, so the indices stay valid while iterating.
                for (int i = 0; i < arrLinkageIn.Count; i++)
                {
                    usrLinkage L = (usrLinkage)arrLinkageIN[i];
                    myParent.StateOperation.ClearOutLinkage(L.ControlStart, L.LinkageType);
                    L.Dispose();
                }

                arrLinkageIn.Clear();

                // Removes this step from the current routine's dictionary, keyed as STEP plus the
                // state number.
                myParent.StateOperation.dictOverallRoutine[myParent.CurrentStepsName].Remove("STEP" + intState.ToString());

                // Drops the shared selection if it still points at the deleted step.
                if (myParent.StateOperation.objSelected == this)
                {
                    myParent.StateOperation.objSelected = null;
                }

                HideIndices();
            }
            catch (Exception ex)
            {
                
                // A failure anywhere above stops the deletion at that point and shows a message
                // box instead of throwing.
                string strMessage = "Error Deleting State";
                FWAppObj.FWHost.ShowMessage(strMessage, AppFramworkComponents.AppFrameWorkHelper.moduleManager.ActiveModule.AppDisplayName, MessageBoxButtons.OK,
                     MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            }
        }

        public virtual void HighlightBreakpoint()
        {

        }

        /// <summary>
        /// Hide and Show toggle all four shared handles; BaseMouseMove hides them while the step is
        /// dragged.
        /// </summary>
        protected void HideIndices()
        {
            myParent.Indice_1.Visible = false;
            myParent.Indice_2.Visible = false;
            myParent.Indice_3.Visible = false;
            myParent.Indice_4.Visible = false;
        }

        protected void ShowIndices()
        {
            myParent.Indice_1.Visible = true;
            myParent.Indice_2.Visible = true;
            myParent.Indice_3.Visible = true;
            myParent.Indice_4.Visible = true;
        }

        /// <summary>
        /// Repaints every incoming and outgoing line so they follow the step after it moves. Any
        /// exception is swallowed.
        /// </summary>
        public void InvalidateLinkage()
        {
            try
            {

                foreach (usrLinkage U in arrLinkageIN)
                {
                    U.InvalidateLinkage();
                }

                if (LinkageOUT != null) LinkageOUT.InvalidateLinkage();

                if (LinkageOUT_TRUE != null) LinkageOUT_TRUE.InvalidateLinkage();

                if (LinkageOUT_FALSE != null) LinkageOUT_FALSE.InvalidateLinkage();

            }
            catch (Exception ex)
            {

            }
        }

        public string Description
        {
            get
            {
                return this.strDescription;
            }
            set
            {
                this.strDescription = value;
            }
        }

        // for comparison onlY
        public System.Windows.Forms.Control PnlMain
        {
            set
            {
                ctrlPanel = value;
            }

            get
            {
                return ctrlPanel;
            }
        }

        /// <summary>
        /// Setting this also runs Selected or DeSelect, even when the value does not change.
        /// </summary>
        public bool StepSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;

                if (isSelected)
                {
                    this.Selected();
                }
                else
                {
                    this.DeSelect();
                }
            }
        }

        /// <summary>
        /// A breakpoint is shown through the selection handles, so setting it calls Selected and
        /// clearing it calls DeSelect.
        /// </summary>
        public bool Breakpoint
        {
            set
            {
                this.isBreakpoint = value;


                if (isBreakpoint)
                {
                    this.Selected();
                }
                else
                {
                    this.DeSelect();
                }

            }

            get
            {
                return this.isBreakpoint;
            }

        }

        /// <summary>
        /// Returns the live list held in arrLinkageIN, so changes made through it change this
        /// step's links.
        /// </summary>
        public ArrayList arrLinkageIn
        {
            get
            {
                return arrLinkageIN;
            }
        }

        /// <summary>
        /// Write-only: each assignment appends, so assigning the same link twice stores it twice.
        /// </summary>
        public usrLinkage LinkageIN
        {

            set
            {
                this.arrLinkageIN.Add(value);
            }

        }

        public usrLinkage LinkageOUT
        {
            get
            {
                return this.objLinkageOUT;

            }

            set
            {
                this.objLinkageOUT = value;

            }
        }

        /// <summary>
        /// Setting a target wires the plain outgoing link on both ends. A new usrLinkage from this
        /// step to the target is registered as the target's input through SetIN, kept as
        /// LinkageOUT, added to pnlProcess so it is drawn, and painted. Setting null reverses this:
        /// the target's input is cleared, the line is disposed and both fields are reset.
        /// </summary>
        public object ObjectOUT
        {

            get { return objOUT; }
            set
            {
                //clear previous

                if (value == null)
                {

                    // LinkageOUT is disposed here without a null check, so null is assigned only
                    // while a link exists, as DeleteState does.
                    myParent.StateOperation.ClearINLinkage(objOUT, LinkageOUT);
                    LinkageOUT.Dispose();
                    this.LinkageOUT = null;

                    objOUT = value;

                }
                else
                {
                    this.objOUT = value;

                    string strStateName = myParent.StateOperation.GetControlName(objOUT);

                    // here we are going to set THE STATE
                    usrLinkage U = new usrLinkage(myParent);
                    U.ControlStart = this;
                    U.ControlEnd = objOUT;

                    myParent.StateOperation.SetIN(objOUT, U);

                    this.LinkageOUT = U;

                    // Adding the link to pnlProcess is what makes the line visible; without it the
                    // link exists only in the data.
                    myParent.pnlProcess.Controls.Add(U);

                    U.InvalidateLinkage();
                }
            }
        }

        public usrLinkage LinkageOUT_TRUE
        {
            get
            {
                return objLinkageOUT_TRUE;

            }

            set
            {
                objLinkageOUT_TRUE = value;

            }
        }

        public usrLinkage LinkageOUT_FALSE
        {
            get
            {
                return objLinkageOUT_FALSE;

            }

            set
            {
                objLinkageOUT_FALSE = value;

            }
        }

        /// <summary>
        /// Same wiring as ObjectOUT, but for the TRUE branch. The link is tagged TRUE, and
        /// DeleteState on the target passes that tag to ClearOutLinkage.
        /// </summary>
        public object ObjectOUT_TRUE
        {

            get { return objOUT_TRUE; }

            set
            {
                if (value == null)
                {
                    myParent.StateOperation.ClearINLinkage(objOUT_TRUE, LinkageOUT_TRUE);

                    // Here the link is checked for null, so clearing an unset TRUE output skips
                    // Dispose.
                    if (LinkageOUT_TRUE != null) LinkageOUT_TRUE.Dispose();
                    LinkageOUT_TRUE = null;

                    this.objOUT_TRUE = value;

                }
                else
                {

                    this.objOUT_TRUE = value; string strStateName = myParent.StateOperation.GetControlName(objOUT_TRUE);

                    // here we are going to set THE STATE
                    usrLinkage U = new usrLinkage(myParent);
                    U.ControlStart = this;
                    U.ControlEnd = objOUT_TRUE;
                    U.LinkageType = usrLinkage.enumLinkageType.TRUE;
                    myParent.StateOperation.SetIN(objOUT_TRUE, U);

                    this.LinkageOUT_TRUE = U;

                    myParent.pnlProcess.Controls.Add(U);

                    U.InvalidateLinkage();
                }



            }
        }

        /// <summary>
        /// Mirror of ObjectOUT_TRUE for the FALSE branch; the new link is tagged FALSE.
        /// </summary>
        public object ObjectOUT_FALSE
        {

            get
            {

                return objOUT_FALSE;

            }

            set
            {


                if (value == null)
                {
                    myParent.StateOperation.ClearINLinkage(objOUT_FALSE, LinkageOUT_FALSE);
                    if (LinkageOUT_FALSE != null) LinkageOUT_FALSE.Dispose();
                    LinkageOUT_FALSE = null;

                    this.objOUT_FALSE = value;

                }
                else
                {
                    this.objOUT_FALSE = value;

                    string strStateName = myParent.StateOperation.GetControlName(objOUT_FALSE);

                    // here we are going to set THE STATE
                    usrLinkage U = new usrLinkage(myParent);
                    U.ControlStart = this;
                    U.ControlEnd = objOUT_FALSE;
                    U.LinkageType = usrLinkage.enumLinkageType.FALSE;
                    myParent.StateOperation.SetIN(objOUT_FALSE, U);

                    this.LinkageOUT_FALSE = U;

                    myParent.pnlProcess.Controls.Add(U);

                    U.InvalidateLinkage();
                }



            }
        }

        public int State
        {
            get
            {
                return this.intState;
            }

            set
            {
                this.intState = value;
            }
        }

        // for Moving
        // SELF MOVING
        public void BaseMouseMove(object sender, MouseEventArgs e)
        {

            // While StateOperation.DrawLine is on, mouse moves are left to line drawing and the
            // step stays put.
            if (myParent.StateOperation.DrawLine)
            {

            }
            else
            {
                // Only a left-button drag moves the step.
                if (e.Button == MouseButtons.Left)
                {

                    this.BringToFront();

                    //the flag of move: the CAPTION now (we change operation from mouse down to mouse move)
                    myParent.StateOperation.ControlMove = true;
                    // These shared flags tell StateOperation which step is moving while the drag
                    // runs.
                    myParent.StateOperation.CurrentMove = this;

                    myParent.StateOperation.IN = this;

                    enumWaitType = WaitType.Linkage;

                    //hide all indices
                    this.HideIndices();

                    // Releasing capture and sending the caption hit makes Windows drag the control
                    // as if by a title bar. SendMessage returns only when the drag ends, so
                    // everything below is cleanup after the move.
                    ReleaseCapture();
                    SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);

                    //show all indices
                    this.ShowIndices();

                    // after the MOVE
                    // reset the flag

                    myParent.StateOperation.ControlMove = false;
                    // Resets the shared move state so later mouse handling does not treat this
                    // step as still moving.
                    myParent.StateOperation.CurrentMove = null;
                    myParent.StateOperation.OUT = null;
                    myParent.StateOperation.IN = null;


                    //ako nagkakaroon ng scrollbar pagkatapos ng linkage, 
                    // giving the error na ang push buckets ay nagiging 0 or nagkkaroon ng minus
                    myParent.StatePanel.AutoScroll = true;
                    myParent.StatePanel.Focus();
                    // The step's position in the scrollable content is its Location plus the
                    // scroll offset read from StatePanel. When a bar is hidden, its offset is
                    // forced to 0 first.
                    int intScrollH = myParent.StatePanel.AutoScrollHPos;
                    int intScrollV = myParent.StatePanel.AutoScrollVPos;

                    if (!myParent.StatePanel.HorizontalScroll.Visible)
                    {
                        myParent.StatePanel.AutoScrollHPos = 0;
                        intScrollH = 0;
                    }

                    if (!myParent.StatePanel.VerticalScroll.Visible)
                    {
                        myParent.StatePanel.AutoScrollVPos = 0;
                        intScrollV = 0;
                    }

                    // Keeps the step from being dropped before the content origin. For example, an
                    // offset of 40 and X of -50 give -10, so X becomes -40; with no scroll bar, X
                    // of -15 becomes 0.
                    if (this.Location.X + intScrollH < 0) this.Location = new Point(-intScrollH, this.Location.Y);
                    if (this.Location.Y + intScrollV < 0) this.Location = new Point(this.Location.X, -intScrollV);
                    //setting the line

                    this.InvalidateLinkage();
                    // Clears any previous selection, makes this step the selected one and redraws
                    // its handles at the new corners.
                    myParent.StateOperation.SetDeselect();
                    myParent.StateOperation.objSelected = this;


                    // very important: to show the INDICE
                    this.Selected();

                }
            }
                
                
             
        }

    }


}
