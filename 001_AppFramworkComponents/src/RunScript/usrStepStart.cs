using System;
using System.Drawing;
using System.Windows.Forms;

namespace RunScript
{
    /// <summary>
    /// Base of the start and stop steps: a round box with its caption, registered in the current routine,
    /// placed below (and linked from) the selected step when the user adds it.
    /// </summary>
    public abstract class usrStepTerminal : CStepControl
    {
        public Panel panel1;
        Label lblCaption;

        protected usrStepTerminal(Main Parent, string caption) : base(Parent)
        {
            myParent = Parent;
            InitializeComponent(caption);
            PnlMain = panel1;
            CanResize = false;
        }

        void InitializeComponent(string caption)
        {
            panel1 = new Panel();
            lblCaption = new Label();
            lblCaption.Text = caption;
            lblCaption.TextAlign = ContentAlignment.MiddleCenter;
            lblCaption.Dock = DockStyle.Fill;
            lblCaption.MouseMove += BaseMouseMove;
            panel1.BorderStyle = BorderStyle.FixedSingle;
            panel1.BackColor = Color.White;
            panel1.Dock = DockStyle.Fill;
            panel1.Controls.Add(lblCaption);
            Controls.Add(panel1);
            Size = new Size(100, 30);
        }

        /// <summary>Takes the next step number of the current routine.</summary>
        protected void createNewState()
        {
            myParent.StateOperation.dictOverallRoutine[myParent.CurrentStepsName].Add("STEP" + myParent.StateOperation.dictStepCount[myParent.CurrentStepsName].ToString(), this);
            intState = myParent.StateOperation.dictStepCount[myParent.CurrentStepsName]++;
        }

        /// <summary>Takes a saved step number.</summary>
        protected void createSavedState(int StateNo, Point ptLocation)
        {
            myParent.StateOperation.dictOverallRoutine[myParent.CurrentStepsName].Add("STEP" + StateNo.ToString(), this);
            intState = StateNo;
            Location = ptLocation;
        }

        /// <summary>Goes below the selected step and becomes its next step (a stop step only ends a flow).</summary>
        protected void SetConnection()
        {
            CStepControl selected = myParent.StateOperation.objSelected as CStepControl;
            if (selected == null || selected is usrStepStop)
            {
                myParent.StateOperation.IN = this;
                Location = new Point(30, 30);
                return;
            }
            Location = new Point(selected.Location.X, selected.Location.Y + selected.Height + 20);
            if (myParent.StateOperation.GetSelectedOut() == null && !(this is usrStepStart))
            {
                if (selected is usrStepCondition)
                {
                    ConditionalDialog dialog = new ConditionalDialog();
                    myParent.StateOperation.SelectedSetOUT(selected, this, dialog.ShowDialog() == DialogResult.OK ? usrLinkage.enumLinkageType.TRUE : usrLinkage.enumLinkageType.FALSE);
                }
                else
                {
                    myParent.StateOperation.SelectedSetOUT(selected, this);
                }
            }
        }

        public override void Selected()
        {
            panel1.BorderStyle = BorderStyle.Fixed3D;
            base.Selected();
        }

        public override void DeSelect()
        {
            panel1.BorderStyle = BorderStyle.FixedSingle;
            HideIndices();
        }
    }

    /// <summary>Where a routine begins: running it runs the steps linked after it.</summary>
    public class usrStepStart : usrStepTerminal
    {
        public usrStepStart(Main Parent) : base(Parent, "START")
        {
            createNewState();
            SetConnection();
            myParent.StateOperation.SetDeselect();
            myParent.StateOperation.objSelected = this;
            Selected();
        }

        public usrStepStart(Main Parent, int StateNo, Point ptLocation) : base(Parent, "START")
        {
            createSavedState(StateNo, ptLocation);
        }

        /// <summary>
        /// Starts the run: hands on to the next step, or only marks it in single-step mode or when it
        /// has a breakpoint.
        /// </summary>
        public override void Run()
        {
            myParent.StateOperation.RunEnded = false;
            myParent.StateOperation.Set_StepIn_Color(this);
            CStepControl next = ObjectOUT as CStepControl;
            if (next == null)
                return;
            if (myParent.StateOperation.SingleStep || next.Breakpoint)
            {
                myParent.StateOperation.NextToExecute = next;
                myParent.StateOperation.Set_StepIn_Color(next);
            }
            else
            {
                myParent.StateOperation.RunNext(next);
            }
        }
    }

    /// <summary>Where a run ends.</summary>
    public class usrStepStop : usrStepTerminal
    {
        public usrStepStop(Main Parent) : base(Parent, "STOP")
        {
            createNewState();
            SetConnection();
            myParent.StateOperation.SetDeselect();
            myParent.StateOperation.objSelected = this;
            Selected();
        }

        public usrStepStop(Main Parent, int StateNo, Point ptLocation) : base(Parent, "STOP")
        {
            createSavedState(StateNo, ptLocation);
        }

        public override void Run()
        {
            myParent.StateOperation.NextToExecute = null;
            myParent.StateOperation.Set_StepIn_Color(this);
            myParent.StateOperation.RunEnded = true;
        }
    }
}
