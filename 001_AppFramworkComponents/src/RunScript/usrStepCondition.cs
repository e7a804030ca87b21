/*
 * Implements a conditional step block for the script editor canvas: a 72x72 panel that holds an
 * expression in Condition, has two outgoing links (TRUE and FALSE) and may have any number of
 * incoming links. Each new block is registered in the parent's StateOperation routine table under
 * a "STEP" key. SetConnection then places it beside the currently selected step and links that
 * step to it. Links can also be made by clicking in draw-line mode or through the wait timer. Each
 * of these paths picks TRUE or FALSE from whichever output is free, or from a ConditionalDialog
 * answer. At run time Run substitutes %name% tokens with variable values, evaluates the text
 * through ExpressionEval.GetInstance() and hands control to the TRUE or FALSE target.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;


// AppFrameWork
using AppFrameWork;

using ExpressionEvaluation;

namespace RunScript
{
	public class usrStepCondition : CStepControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem conditionToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
		/// <summary>
		/// Drives the delayed linkage in tmrWait_Tick; that handler stops the timer itself once it
		/// has finished or given up.
		/// </summary>
		private System.Windows.Forms.Timer tmrWait;
		private System.Windows.Forms.ToolTip toolTip1;
        /// <summary>
        /// Public because the constructors hand it to the base class as PnlMain; every colour
        /// change for selection, breakpoint and line drawing is applied to this panel.
        /// </summary>
        public System.Windows.Forms.Panel panel1;
        private ToolStripMenuItem executeToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem setBreakpointToolStripMenuItem;
        private ToolStripMenuItem clearBreakpointToolStripMenuItem;

        bool isSelected = false;		
		/// <summary>
		/// Expression text that may contain %name% placeholders; an empty value makes Run stop with
		/// a message instead of evaluating.
		/// </summary>
		string strCondition = string.Empty;

		// Cursor Point Animate

		int intCursorPoint = 20;

		// Designer
		System.ComponentModel.IContainer components=null;

		// 建構元
		public usrStepCondition(Main Parent) : base(Parent)
		{
			// The order matters: createNewState registers the block first, and SetConnection must
			// run while objSelected still points at the previously selected step, because it
			// positions and links from that step. Only afterwards is this block made the
			// selection.
			myParent = Parent;
			InitializeComponent();
			this.PnlMain = this.panel1;

			// Both arguments are ignored by createNewState; the step number comes from the
			// per-routine counter.
			this.createNewState("",0);	// parameter reserved

			this.SetConnection();
			this.myParent.StateOperation.SetDeselect();
			this.myParent.StateOperation.objSelected = this;
			this.Selected();

			// The block keeps its designer size of 75x100, and the placement arithmetic in
			// SetConnection uses that width and height.
			this.CanResize = false;
		}

		// 建構元
		public usrStepCondition(Main Parent,int StateNo,System.Drawing.Point ptLocation) : base(Parent)
		{
			// Rebuilds a block with a known number, registering it as "STEP"+StateNo without
			// advancing dictStepCount.
			myParent = Parent;
			InitializeComponent();
			this.PnlMain = this.panel1;
			this.myParent.StateOperation.dictOverallRoutine[myParent.CurrentStepsName].Add("STEP"+StateNo.ToString(),this);
			this.intState = StateNo ;

			this.SetConnection();
			// Set after SetConnection so the supplied location overrides whatever position
			// SetConnection computed.
			this.Location = ptLocation;
			this.CanResize = false;
		}

		public string Condition
		{
			get
			{
				return strCondition;
			}
			set
			{
				strCondition = value;
			}
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);

			if (myParent.StateOperation.ControlMove)
			{
			} 
		}

		/// <summary>
		/// 刪除指定本元件之所有連按資料
		/// </summary>
		private void OnDispose()
		{
			// Detaches the TRUE output: the target is first told to drop this link from its
			// incoming side, then the link itself is disposed and forgotten.
			if (LinkageOUT_TRUE != null)
			{
				ClearIN(LinkageOUT_TRUE.ControlTo, LinkageOUT_TRUE);
				LinkageOUT_TRUE.Dispose();
				LinkageOUT_TRUE = null;
			}

			if (LinkageOUT_FALSE != null)
			{
				ClearIN(LinkageOUT_FALSE.ControlTo, LinkageOUT_FALSE);
				LinkageOUT_FALSE.Dispose();
				LinkageOUT_FALSE = null;
			}

			// For each incoming link, the source's output is cleared. A source whose type name
			// contains "IfElse" loses only the output of that link's type, unless the type is
			// EITHER, in which case the one-argument overload is used.
			foreach (usrLinkage objLinkageIN in arrLinkageIN)
			{
				if (objLinkageIN.ControlFrom.GetType().FullName.IndexOf("IfElse") != -1 && objLinkageIN.LinkageType != usrLinkage.enumLinkageType.EITHER)
				{
					ClearOUT(objLinkageIN.ControlFrom, objLinkageIN.LinkageType);
				}
				else
				{
					ClearOUT(objLinkageIN.ControlFrom);
				}
				objLinkageIN.Dispose();
			}
			arrLinkageIN.Clear();

			this.DeleteState();
		}

		/// <summary>
		/// 滑鼠正上方動作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pnlTop_MouseEnter(object sender, System.EventArgs e)
		{
			if (this.myParent.StateOperation.WaitLinkage)
			{
			}
			else
			{
			}
		}

		/// <summary>
		/// 滑鼠正上方離開動作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pnlTop_MouseLeave(object sender, System.EventArgs e)
		{
			if(this.myParent.StateOperation.WaitLinkage)
			{
			}
		}


		/// <summary>
		/// 設定動作轉移
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void stateOutToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Attaches the pending StateOperation.Linkage as this block's TRUE output and sets the
			// shared LinkageType to "IN".
			this.myParent.StateOperation.Linkage.ControlFrom = this;
			this.LinkageOUT_TRUE = this.myParent.StateOperation.Linkage;
			
			this.myParent.StateOperation.LinkageType = "IN";
		}

		/// <summary>
		/// 設定動作轉移
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void stateOUTFALSEToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Same as the TRUE variant above, but stores the pending linkage as the FALSE output.
			this.myParent.StateOperation.Linkage.ControlFrom = this;
			this.LinkageOUT_FALSE = this.myParent.StateOperation.Linkage;
			
			this.myParent.StateOperation.LinkageType = "IN";
		}
		private void ClearOUT(object obj)
		{
            // Delegates to StateOperation so the shared link bookkeeping stays in one place.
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

      

       

        /// <summary>
		/// 設定Out Link
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void StateOUT_TRUE_Click(object sender, System.EventArgs e)
		{
			// Starts a new TRUE link from this block: a fresh usrLinkage is created with this
			// block as source and stored as LinkageOUT_TRUE before any target exists, and
			// WaitLinkage is raised so a later click can complete it.
			myParent.StateOperation.WaitLinkage = true;
			myParent.StateOperation.LinkageType = "IN";
		
			myParent.StateOperation.Linkage = new usrLinkage(this.myParent);
			myParent.StateOperation.Linkage.ControlFrom = this;
			myParent.StateOperation.Linkage.LinkageType = usrLinkage.enumLinkageType.TRUE;
			LinkageOUT_TRUE = myParent.StateOperation.Linkage;
			
		}

		/// <summary>
		/// 設定Out Link
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void StateOUT_FALSE_Click(object sender, System.EventArgs e)
		{
			// Same sequence as StateOUT_TRUE_Click, but the link is typed FALSE and stored as
			// LinkageOUT_FALSE.
			myParent.StateOperation.WaitLinkage = true;
			myParent.StateOperation.LinkageType = "IN";
		
			myParent.StateOperation.Linkage = new usrLinkage(this.myParent);
			myParent.StateOperation.Linkage.ControlFrom = this;
			myParent.StateOperation.Linkage.LinkageType = usrLinkage.enumLinkageType.FALSE;
			LinkageOUT_FALSE = myParent.StateOperation.Linkage;
			
		}


		/// <summary>
		/// 產生State的物件清單
		/// </summary>
		/// <param name="stateName"></param>
		private void createNewState(string stateName,int CurrentStateNumber)
		{
			// 放入指定的步驟群組中
			this.myParent.StateOperation.dictOverallRoutine[myParent.CurrentStepsName].Add("STEP"+this.myParent.StateOperation.dictStepCount[myParent.CurrentStepsName].ToString(),this);
			// The key and intState come from the same counter value, which is advanced afterwards.
			// Example: with the counter at 3 the block is stored as "STEP3", intState becomes 3
			// and the counter moves to 4.
			this.intState = this.myParent.StateOperation.dictStepCount[myParent.CurrentStepsName] ;

			// Increase state counter
			this.myParent.StateOperation.dictStepCount[myParent.CurrentStepsName]++;
		
		}

		/// <summary>
		/// 刪除產生State的物件清單
		/// </summary>
		private void DeleteState()
		{
			// Uses the same "STEP"+intState key that createNewState or the numbered constructor
			// added.
			this.myParent.StateOperation.dictOverallRoutine[myParent.CurrentStepsName].Remove("STEP"+this.intState.ToString());

			if (LinkageOUT_TRUE != null)
			{
				this.ObjectOUT_TRUE = null;
			}
            
			if (LinkageOUT_FALSE != null)
			{
				this.ObjectOUT_FALSE = null;
			}

			// Each incoming link is disposed after its source's output has been cleared, and the
			// list is emptied afterwards.
			for (int i = 0;i< this.arrLinkageIn.Count;i++)
			{
				usrLinkage linkage = (usrLinkage)arrLinkageIN[i];
				ClearOUT(linkage.ControlStart);
				linkage.Dispose();
			}
			this.arrLinkageIN.Clear();

			// Keeps StateOperation from holding a selection that points at the removed block.
			if (this.myParent.StateOperation.objSelected == this)
			{
				this.myParent.StateOperation.objSelected = null;
			}
		}

		private void SetConnection()
		{
			// With nothing selected, the block becomes StateOperation.IN and is placed at (30,30);
			// a selected usrStepStop is handled the same way.
			if (this.myParent.StateOperation.objSelected == null)
			{
				this.myParent.StateOperation.IN  = this;					
				this.Location = new Point(30,30);
			}
			else if (this.myParent.StateOperation.objSelected.GetType() == typeof(usrStepStop))
			{
				this.myParent.StateOperation.IN = this;
				this.Location = new Point( 30
					, 30 						
					);			
			}
			else if (this.myParent.StateOperation.GetSelectedOut() == null)
			{
				// The selected step has no output yet, so the new block goes 20 px below it.
				// Example: selected at (100,50) with height 100 gives (100,170).
				System.Windows.Forms.UserControl selectedControl = (System.Windows.Forms.UserControl)this.myParent.StateOperation.objSelected;
				this.Location = new Point( selectedControl.Location.X 
					, selectedControl.Location.Y + selectedControl.Height + 20					
					);							
			
				// A selected condition needs a branch type: OK in ConditionalDialog links the TRUE
				// output, and any other result links FALSE.
				if (this.myParent.StateOperation.objSelected.GetType() == typeof(usrStepCondition))
				{
					ConditionalDialog frmConditional = new ConditionalDialog();

					if (frmConditional.ShowDialog() == DialogResult.OK)
					{
						this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.objSelected,this, usrLinkage.enumLinkageType.TRUE);
					}
					else
					{
						this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.objSelected,this, usrLinkage.enumLinkageType.FALSE);
					}
				}
				else
				{
                    this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.objSelected,this);
				}

			}
			else
			{

				if (this.myParent.StateOperation.objSelected.GetType() == typeof(usrStepCondition))
				{
                    
					// When a selected condition has both outputs in use, only a message is shown;
					// no link is made and the location is left unchanged.
					if (((usrStepCondition)this.myParent.StateOperation.objSelected).LinkageOUT_FALSE != null && ((usrStepCondition)this.myParent.StateOperation.objSelected).LinkageOUT_TRUE !=null)
					{
                        FWAppObj.FWHost.ShowMessage("Conditional output full.\nPlease select other steps for inserting new step.",
                            null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly,
                            true, null, false, ResponseButton.Cancel, 15);
                    }
					else if (((usrStepCondition)this.myParent.StateOperation.objSelected).LinkageOUT_FALSE == null && ((usrStepCondition)this.myParent.StateOperation.objSelected).LinkageOUT_TRUE == null)
					{
						System.Windows.Forms.UserControl selectedControl = (System.Windows.Forms.UserControl)this.myParent.StateOperation.objSelected;
						// Placed 20 px right of the selected step at half its height. Example:
						// selected at (100,50), size 75x100, gives (195,100).
						this.Location = new Point( selectedControl.Location.X + selectedControl.Width + 20
							,  selectedControl.Location.Y + selectedControl.Height/2
							);

						ConditionalDialog frmConditional = new ConditionalDialog();

						if (frmConditional.ShowDialog() == DialogResult.OK)
						{
							this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.objSelected,this, usrLinkage.enumLinkageType.TRUE);
						}
						else
						{
							this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.objSelected,this, usrLinkage.enumLinkageType.FALSE);
						}
					}
					else if (((usrStepCondition)this.myParent.StateOperation.objSelected).LinkageOUT_FALSE == null)
					{
						System.Windows.Forms.UserControl selectedControl = (System.Windows.Forms.UserControl)this.myParent.StateOperation.objSelected;
						this.Location = new Point( selectedControl.Location.X + selectedControl.Width + 20
							,  selectedControl.Location.Y + selectedControl.Height/2
							);

						this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.objSelected,this, usrLinkage.enumLinkageType.FALSE);
					}
					else
					{
						System.Windows.Forms.UserControl selectedControl = (System.Windows.Forms.UserControl)this.myParent.StateOperation.objSelected;
						this.Location = new Point( selectedControl.Location.X + selectedControl.Width + 20
							,  selectedControl.Location.Y + selectedControl.Height/2
							);

						this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.objSelected,this, usrLinkage.enumLinkageType.TRUE);
					}
				}	
				else
				{
                    
					// Inserts the block between the selected step and its current target. Example:
					// with A→B and A selected, A is unlinked, A→new is set, and B becomes this
					// block's TRUE target.
					object oldTarget = this.myParent.StateOperation.GetSelectedOut();

                    
					this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.objSelected, null);

					System.Windows.Forms.UserControl selectedControl = (System.Windows.Forms.UserControl)this.myParent.StateOperation.objSelected;
					this.Location = new Point( selectedControl.Location.X + selectedControl.Width + 20
						, selectedControl.Location.Y + selectedControl.Height/2
						);	
				

					this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.objSelected, this);

					this.objOUT_TRUE = oldTarget;
				}
			}


		}		

		public override void DeSelect()
		{
			// A breakpoint keeps the yellow colour even when deselected; otherwise the panel goes
			// back to white.
			if (Breakpoint)
				panel1.BackColor = Color.Yellow;
			else
				panel1.BackColor = Color.White;
		}
		
		public override void Selected()
		{
			// The breakpoint yellow takes priority over the light grey selection colour.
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

		public void SelectedDrawLine() 
		{
			// Dark grey marks this block as the start of a line being drawn in draw-line mode.
			panel1.BackColor = Color.DimGray;
		}

     

		private void conditionToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// The ToolStripTextBox carries the text in and out of frmInputSimple. An empty result
			// keeps the old condition, so this menu cannot clear it.
			ToolStripTextBox txtCondition = new ToolStripTextBox();
			txtCondition.Text = this.Condition;
			frmInputSimple frm = new frmInputSimple(myParent, txtCondition, frmInputSimple.enumType.Condition);
			frm.ShowDialog();
			if (txtCondition.Text != string.Empty)
			{
				this.Condition = txtCondition.Text;
			}
		}

		private void deleteToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Deletion is allowed only while the parent's mSubroutineAction is NEW, EDIT or NONE;
			// in any other mode the click does nothing.
			if((this.myParent.mSubroutineAction == SubroutineAction.NEW)||(this.myParent.mSubroutineAction == SubroutineAction.EDIT)||(this.myParent.mSubroutineAction == SubroutineAction.NONE))
			{
				this.DeleteState();
				this.Dispose();				
			}

		}

		#region Event Handler

		private void panel1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.BaseMouseMove(sender, e);
		}

		private void panel1_Click(object sender, System.EventArgs e)
		{
			// In draw-line mode the first click picks the source block and branch type, and a
			// second click on another block completes the link.
			if (myParent.StateOperation.DrawLine)
			{
				
				// 取消所有的Selected
				this.myParent.StateOperation.SetDeselect();	
				this.myParent.StateOperation.objSelected = null;

				if (this.myParent.StateOperation.objDrawLineStart == null)
				{
					// With no targets yet the user chooses the branch (OK means TRUE). Otherwise
					// TRUE is used if its target is empty, else FALSE.
					if (ObjectOUT_TRUE == null && ObjectOUT_FALSE == null)
					{
						ConditionalDialog frmConditional = new ConditionalDialog();

						if (frmConditional.ShowDialog() == DialogResult.OK)
						{
							this.myParent.StateOperation.enumDrawLineType = usrLinkage.enumLinkageType.TRUE;
						}
						else
						{
							this.myParent.StateOperation.enumDrawLineType = usrLinkage.enumLinkageType.FALSE;
						}

						this.myParent.StateOperation.objDrawLineStart = this;
						this.SelectedDrawLine();
					}
					else if (ObjectOUT_TRUE == null)
					{
						this.myParent.StateOperation.objDrawLineStart = this;
						this.SelectedDrawLine();

						this.myParent.StateOperation.enumDrawLineType = usrLinkage.enumLinkageType.TRUE;
					}
					else 
					{
						this.myParent.StateOperation.objDrawLineStart = this;
						this.SelectedDrawLine();

						this.myParent.StateOperation.enumDrawLineType = usrLinkage.enumLinkageType.FALSE;
					}

				}
				else if (this.myParent.StateOperation.objDrawLineEnd == null)
				{
					// Completes the link from the stored start block to this one using the branch
					// type chosen on the first click, then leaves draw-line mode. Clicking the
					// start block again does nothing.
					if (myParent.StateOperation.objDrawLineStart != this)
					{
						this.myParent.ClearFollwer();

						myParent.StateOperation.SetDeselectStart();
						this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.objDrawLineStart, this, myParent.StateOperation.enumDrawLineType);
						this.myParent.StateOperation.objDrawLineStart = null;
						this.myParent.StateOperation.DrawLine = false;
					}
					else
					{
						// 禁止自己跟自己連...  
					}
				}
			}
			else
			{
		
				// 取消所有的Selected
				this.myParent.StateOperation.SetDeselect();
		
				// Outside draw-line mode a click simply makes this the single selected block.
				this.myParent.StateOperation.objSelected = this;
				this.Selected();
			}
		}

		#endregion

		private void tmrWait_Tick(object sender, System.EventArgs e)
		{
			// A Linkage wait with no StateOperation.OUT left to link from is abandoned, and the
			// counter is reset to 20.
			if (this.myParent.StateOperation.OUT == null && this.enumWaitType == WaitType.Linkage)
			{
				tmrWait.Enabled = false;				
				intCursorPoint = 20 ;
			}
			else
			{
				// The counter starts at 20 and rises by 10 per tick, so the action fires on the
				// seventh tick, when it equals 90.
				intCursorPoint += 10;
				if (intCursorPoint == 90)
				{
					switch (enumWaitType)
					{
						case WaitType.RightClick:
							break;
						case WaitType.Linkage:
						{
							// Links StateOperation.OUT to this block. A condition source uses the
							// same free-output and dialog rules as SetConnection, and makes no
							// link when both of its outputs are taken.
							if (this.myParent.StateOperation.OUT.GetType() == typeof(usrStepCondition))
							{
								usrStepCondition targetObject = (usrStepCondition)this.myParent.StateOperation.OUT;
								if (targetObject.LinkageOUT_FALSE != null && targetObject.LinkageOUT_TRUE !=null)
								{
								}
								else if (targetObject.LinkageOUT_FALSE == null && targetObject.LinkageOUT_TRUE == null)
								{
									ConditionalDialog frmConditional = new ConditionalDialog();

									if (frmConditional.ShowDialog() == DialogResult.OK)
									{
										this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.OUT,this, usrLinkage.enumLinkageType.TRUE);
									}
									else
									{
										this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.OUT,this, usrLinkage.enumLinkageType.FALSE);
									}
								}
								else if (targetObject.LinkageOUT_FALSE == null)
								{
									this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.OUT,this, usrLinkage.enumLinkageType.FALSE);
								}
								else
								{
									this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.OUT,this, usrLinkage.enumLinkageType.TRUE);
								}
							}	
							else
							{
								this.myParent.StateOperation.SelectedSetOUT(this.myParent.StateOperation.OUT,this);
							}
						}
							break;
					}
				   
					// Reset so the next wait starts counting from 20 again.
					tmrWait.Enabled = false;				
					intCursorPoint = 20 ;
				}
			}
		}

		private void panel1_MouseEnter(object sender, System.EventArgs e)
		{
			// Shows the condition wrapped as an if clause, e.g. "if (%x% > 3)".
			toolTip1.SetToolTip(panel1, "if (" + Condition + ")");
		}


        public override void Run()
        {
            try
            {
                // With no condition the run stops here: a message is shown, the panel is reset to
                // white and no next step is scheduled.
                if (this.Condition == string.Empty)
                {
                    FWAppObj.FWHost.ShowMessage("There's no condition string available. Exit Run State.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.Cancel, 15);
                    panel1.BackColor = Color.White;
                    return;
                }			
			

                ExpressionEval.GetInstance().Expression = CreateIfElse(this.Condition); 

                // The evaluator's result is cast to bool, so an expression that yields another
                // type throws and is reported by the catch below.
                if ((bool)(ExpressionEval.GetInstance().Evaluate()))
                {
                    if (ObjectOUT_TRUE != null)
                    {
                        object NextPoint = ObjectOUT_TRUE;
                        // In single-step mode the next block is only recorded and coloured for the
                        // next step; otherwise StateOperation.RunNext continues with it directly.
                        if (myParent.StateOperation.SingleStep)
                        {
                            myParent.StateOperation.NextToExecute = NextPoint;
                            myParent.StateOperation.Set_StepIn_Color(NextPoint);
                        }
                        else
                        {
                            myParent.StateOperation.RunNext(NextPoint);
                        }
                        this.DeSelect();
                    }
                    else
                    {
                        // A missing TRUE target ends the run here with a message.
                        FWAppObj.FWHost.ShowMessage("InComplete Link, Exit RunTime.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.Cancel, 15);
                    }
                }
                else
                {
                    if (ObjectOUT_FALSE != null)
                    {
                        object NextPoint = ObjectOUT_FALSE;
                        if (myParent.StateOperation.SingleStep)
                        {
                            myParent.StateOperation.NextToExecute = NextPoint;
                            myParent.StateOperation.Set_StepIn_Color(NextPoint);
                        }
                        else
                        {
                            myParent.StateOperation.RunNext(NextPoint);
                        }
                        this.DeSelect();
                    }
                    else
                    {
                        // A missing FALSE target ends the run the same way.
                        FWAppObj.FWHost.ShowMessage("InComplete Link, Exit RunTime.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.Cancel, 15);
                    }
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.ShowMessage(exp.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.Cancel, 15);
            }                                                           
        }


		/// <summary>
		/// Builds the evaluator input by finding %...% tokens in pairs and replacing each one with
		/// the variable's value. An unmatched trailing % is left in the text, and newlines are
		/// removed at the end.
		/// </summary>
		private string CreateIfElse(string _str)
		{
			string tempStr = _str;

			
			int intStart=0;


			System.Collections.ArrayList arrWord=new System.Collections.ArrayList();

			// Scans for the next opening % from intStart and its closing partner. Example:
			// "%a%%b%" yields "%a%" (0 to 2) and then "%b%" from index 3.
			while (tempStr.IndexOf("%",intStart) != -1)
			{
				int intIndex = tempStr.IndexOf("%",intStart);
				int intEndIndex = -1 ;

				intEndIndex = tempStr.IndexOf("%",intIndex + 1);

				if (intEndIndex != -1)
				{
					arrWord.Add(tempStr.Substring(intIndex,intEndIndex - intIndex + 1));
					intStart = intEndIndex + 1;
				}
				else
				{
					break;
				}
			}

			foreach (string CompareStr in arrWord)
			{
				// The lookup name is the token with its percent signs stripped, taken from the
				// current routine's variable table.
				string strconvert = this.myParent.StateOperation.dictOverallVars[this.myParent.CurrentStepsName][CompareStr.Replace("%","")].VarValue ; 
				try
				{
					// Numeric values are normalised through double.Parse with the current culture,
					// e.g. "3.50" becomes "3.5"; non-numeric text is used as is.
					strconvert = double.Parse(strconvert).ToString() ;
				}
				catch (Exception)
				{
				}
				// Replace substitutes every occurrence, so a token collected twice finds nothing
				// to replace the second time.
				tempStr = tempStr.Replace(CompareStr,strconvert);
			}

			

			return tempStr.Replace("\n","");
		}

        private void executeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Test-evaluates the condition and reports True or False. Any exception, including a
            // non-bool result, is swallowed, so nothing is shown.
            try
            {
                ExpressionEval.GetInstance().Expression = CreateIfElse(this.Condition);

                if ((bool)(ExpressionEval.GetInstance().Evaluate()))
                {
                    FWAppObj.FWHost.ShowMessage("True", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.Cancel, 15);
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("False", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.Cancel, 15);
                }
            }
            catch (Exception)
            {
            }
        }

        private void setBreakpointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Breakpoint is the base class flag that the colour methods above check.
            Breakpoint = true;
        }

        private void clearBreakpointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Breakpoint = false;
        }

        #region Component Designer generated code
        protected override void Dispose( bool disposing )
		{
			// The designer container owns the context menu, timer and tooltip, so they are
			// disposed with it before the base class cleans up.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.conditionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.executeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tmrWait = new System.Windows.Forms.Timer(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.setBreakpointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearBreakpointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.label1.ForeColor = System.Drawing.Color.DimGray;
            this.label1.Location = new System.Drawing.Point(4, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(66, 14);
            this.label1.TabIndex = 1;
            this.label1.Text = "Conditional";
            // 
            // panel1
            // 
            this.panel1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.panel1.BackgroundImage = global::AppFramworkComponents.Properties.Resources.PartialChecked;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.ContextMenuStrip = this.contextMenuStrip1;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(72, 72);
            this.panel1.TabIndex = 0;
            this.panel1.Click += new System.EventHandler(this.panel1_Click);
            this.panel1.MouseEnter += new System.EventHandler(this.panel1_MouseEnter);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.conditionToolStripMenuItem,
            this.toolStripSeparator1,
            this.executeToolStripMenuItem,
            this.toolStripSeparator2,
            this.toolStripMenuItem1,
            this.deleteToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(163, 158);
            // 
            // conditionToolStripMenuItem
            // 
            this.conditionToolStripMenuItem.Name = "conditionToolStripMenuItem";
            this.conditionToolStripMenuItem.Size = new System.Drawing.Size(162, 30);
            this.conditionToolStripMenuItem.Text = "Condition";
            this.conditionToolStripMenuItem.Click += new System.EventHandler(this.conditionToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(159, 6);
            // 
            // executeToolStripMenuItem
            // 
            this.executeToolStripMenuItem.Name = "executeToolStripMenuItem";
            this.executeToolStripMenuItem.Size = new System.Drawing.Size(162, 30);
            this.executeToolStripMenuItem.Text = "Execute";
            this.executeToolStripMenuItem.Click += new System.EventHandler(this.executeToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(162, 30);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // tmrWait
            // 
            this.tmrWait.Tick += new System.EventHandler(this.tmrWait_Tick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(159, 6);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.setBreakpointToolStripMenuItem,
            this.clearBreakpointToolStripMenuItem});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(162, 30);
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
            // usrStepCondition
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.Name = "usrStepCondition";
            this.Size = new System.Drawing.Size(75, 100);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
