/*
 * A Windows Forms dialog that edits one test condition group: a group tag, its description and an
 * ordered list of TestVar entries. A caller sets bEdit if needed, loads an existing condition with
 * UpdateDialogFromCondition, shows the dialog, then reads the result back with
 * UpdateConditionFromDialog. While it is open, the user adds, removes, reorders and re-describes
 * variables. validateText runs on load and on each name change, enabling OK and Add only for names
 * that match the naming pattern and do not already exist in the host PropertyBag. listVars and the
 * list box hold the same TestVar objects, and the list box order becomes the saved order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AppFrameWork;

namespace AppFramworkComponents.TestConditionsObj
{
    public class TestConditionDlg : Form
    {
        private TextBox txtConditionGroup;
        private Label label1;
        private ListBox listBoxConditionVars;
        private Panel panel1;
        private Label label2;
        private TextBox txtCondition;
        private Label Description;
        private TextBox txtConditionDescription;
        private Button btnAdd;
        private Label label3;
        private TextBox txtConditionGroupDescription;
        private Button btnOK;
        private Button btnRemove;
        private ErrorProvider errorProviderGroupVar;
        private ErrorProvider errorProviderConditionVar;
        private Button btnDown;
        private Button btnUp;
        private Button btnEdit;

        /// <summary>
        /// Backing store for the variables. After UpdateDialogFromCondition it is the condition's
        /// own list object, so Add and Remove change that list directly. It stays null until a
        /// condition is loaded or the first variable is added.
        /// </summary>
        private List<TestVar> listVars = null;
        /// <summary>
        /// Must be set before UpdateDialogFromCondition. When true, the group tag becomes read-only
        /// and validateText skips the group name checks.
        /// </summary>
        public bool bEdit = false;
        private IContainer components;

        public TestConditionDlg()
        {
            InitializeComponent();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // If either field is empty, the click does nothing and shows no message.
            if (txtCondition.Text == "" || txtConditionDescription.Text == "")
            {
            }
            else
            {
                var oExistingVar = new TestVar();
                oExistingVar.Description = txtConditionDescription.Text;
                oExistingVar.Variable = txtCondition.Text;
                oExistingVar.Selected = true;
                if (listVars != null)
                {
                    foreach (var oVar in listVars)
                    {
                        // A new entry is rejected if either its name or its description equals an
                        // existing one. The == comparison is ordinal and case-sensitive, so "Temp"
                        // and "temp" both pass.
                        if (oVar.Variable == oExistingVar.Variable ||
                            oVar.Description == oExistingVar.Description)
                        {
                            FWAppObj.FWHost.ShowMessage(
                                "Error: Test variable Name and Description must be unique.\nPlease use a different name or a description");
                            return;
                        }
                    }
                }

                // The list is created lazily when no condition was loaded before the first Add.
                if (listVars == null)
                {
                    listVars = new List<TestVar>();
                }

                // The variable is added to both collections so they stay in step; Remove and
                // UpdateConditionFromDialog rely on this.
                listVars.Add(oExistingVar);
                listBoxConditionVars.Items.Add(oExistingVar);
            }
        }

        public void UpdateDialogFromCondition(TestCondition oCondition)
        {
            if (bEdit)
            {
                txtConditionGroup.ReadOnly = true;
                txtConditionGroupDescription.ReadOnly = false;
            }

            txtConditionGroup.Text = oCondition.ConditionTag;
            txtConditionGroupDescription.Text = oCondition.Description;

            listVars = oCondition.lTestVars;
            listBoxConditionVars.Items.Clear();
            foreach (var oVar in listVars)
            {
                listBoxConditionVars.Items.Add(oVar);
            }

            // Re-validates so the buttons reflect the loaded names rather than the empty state
            // seen at construction.
            validateText();
        }

        public void UpdateConditionFromDialog(ref TestCondition oCondition)
        {
            // A null argument yields a new condition, which the caller receives through ref.
            if (oCondition == null)
            {
                oCondition = new TestCondition();
            }

            oCondition.ConditionTag = txtConditionGroup.Text;
            oCondition.Description = txtConditionGroupDescription.Text;
            var listTempVars = new List<TestVar>();
            if (listVars != null)
            {
                // Rebuilds the list in list box order, so Up/Down moves take effect here. Each
                // item's ToString() text is matched against Variable. If listVars is null, the
                // result is empty.
                foreach (TestVar sVar in listBoxConditionVars.Items)
                {
                    var sSelectedVar = sVar.ToString();
                    foreach (var oVar in listVars)
                    {
                        if (oVar.Variable == sSelectedVar)
                        {
                            listTempVars.Add(oVar);
                        }
                    }
                }
            }
            oCondition.lTestVars = listTempVars;

            // Each kept variable is stamped with the group tag as its ParentVar.
            foreach (var oVar in oCondition.lTestVars)
            {
                oVar.ParentVar = oCondition.ConditionTag;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (listBoxConditionVars.SelectedIndex != -1)
            {
                // The text is read before RemoveAt, because removing the item changes
                // SelectedIndex.
                var sSelectedVar = listBoxConditionVars.Items[listBoxConditionVars.SelectedIndex].ToString();
                listBoxConditionVars.Items.RemoveAt(listBoxConditionVars.SelectedIndex);

                if (listVars != null)
                {
                    foreach (var oVar in listVars)
                    {
                        if (oVar.Variable == sSelectedVar)
                        {
                            //remove the var property if one was created
                            if (FWAppObj.FWHost.PropertyBag.IsExists(oVar.Variable))
                            {
                                FWAppObj.FWHost.PropertyBag.RemoveProperty(oVar.Variable);
                            }

                            listVars.Remove(oVar);
                            // Returning right after Remove ends the foreach before its enumerator
                            // advances over the changed list, which would throw
                            // InvalidOperationException.
                            return;
                        }
                    }
                }
            }
        }

        private void txtConditionGroup_TextChanged(object sender, EventArgs e)
        {
            validateText();
        }

        private void txtCondition_TextChanged(object sender, EventArgs e)
        {
            validateText();
        }

        /// <summary>
        /// The pattern accepts a letter followed by letters or digits ("Temp1"), or letter-led runs
        /// joined by single underscores ("Temp_1"). "1Temp", "Temp_" and "Temp__1" fail, as does an
        /// empty string. So on first load, with empty fields, both OK and Add start disabled. The
        /// returned flag is set by the condition-variable checks, which run last.
        /// </summary>
        private bool validateText()
        {
            var bValid = true;


            var oRegEx = new System.Text.RegularExpressions.Regex(
                @"((^([a-zA-Z][a-zA-Z0-9]*(_[a-zA-Z0-9]+)+)$))|(^[a-zA-Z]+[a-zA-Z0-9]*$)");
            // In edit mode the group checks are skipped, so btnOK keeps whatever enabled state it
            // already has.
            if (!bEdit)
            {
                //validate the group name
                if (!oRegEx.IsMatch(txtConditionGroup.Text))
                {
                    errorProviderGroupVar.SetError(txtConditionGroup,
                        "Condition Group Variable must start with a letter and contain only letters, underscore or numbers. example: Temperature, Temp_1");
                    bValid = false;
                    btnOK.Enabled = false;
                }
                else
                {
                    errorProviderGroupVar.SetError(txtConditionGroup, "");
                    btnOK.Enabled = true;
                    bValid = true;
                }

                //check for existing property
                if (FWAppObj.FWHost.PropertyBag.IsExists(txtConditionGroup.Text))
                {
                    errorProviderGroupVar.SetError(txtConditionGroup, "Group Name conflicts with other property name. Please choose a different name.");
                    bValid = false;
                    btnOK.Enabled = false;
                }
                else
                {
                    // The error is cleared only if the pattern check passed, so a pattern error
                    // set just above is not wiped out.
                    if (bValid)
                    {
                        errorProviderGroupVar.SetError(txtConditionGroup, "");
                        btnOK.Enabled = true;
                        bValid = true;
                    }
                }
            }

            //validate Condition Variable name
            if (!oRegEx.IsMatch(txtCondition.Text))
            {
                errorProviderConditionVar.SetError(txtCondition,
                    "Condition Variable must start with a letter and contain only letters, underscore or numbers. example: Temperature, Temp_1");
                bValid = false;
                btnAdd.Enabled = false;
            }
            else
            {
                errorProviderConditionVar.SetError(txtCondition, "");
                btnAdd.Enabled = true;
                bValid = true;
            }

            //check for existing property
            if (FWAppObj.FWHost.PropertyBag.IsExists(txtCondition.Text))
            {
                errorProviderConditionVar.SetError(txtCondition, "Group Name conflicts with other property name. Please choose a different name.");
                bValid = false;
                btnAdd.Enabled = false;
            }
            else
            {
                if (bValid)
                {
                    errorProviderConditionVar.SetError(txtCondition, "");
                    btnAdd.Enabled = true;
                    bValid = true;
                }
            }

            return bValid;
        }

        private void TestConditionDlg_Load(object sender, EventArgs e)
        {
            validateText();
        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            if (listBoxConditionVars.SelectedIndex != -1)
            {
                // Only the list box items are swapped; listVars keeps its order. For example, with
                // [A,B,C] and index 2 selected, the list becomes [A,C,B] and the selection moves
                // to 1.
                if (listBoxConditionVars.SelectedIndex != 0) //not at top of the list
                {
                    var tempVarUp = listBoxConditionVars.Items[listBoxConditionVars.SelectedIndex];
                    listBoxConditionVars.Items[listBoxConditionVars.SelectedIndex] =
                        listBoxConditionVars.Items[listBoxConditionVars.SelectedIndex - 1];
                    listBoxConditionVars.Items[listBoxConditionVars.SelectedIndex - 1] = tempVarUp;
                    // The selection follows the moved item, so repeated clicks keep moving the
                    // same entry.
                    listBoxConditionVars.SelectedIndex = listBoxConditionVars.SelectedIndex - 1;
                }
            }
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            if (listBoxConditionVars.SelectedIndex != -1)
            {
                // A guard for the last row; otherwise index + 1 would be past the end. For [A,B,C]
                // with index 0 selected, the list becomes [B,A,C] and the selection moves to 1.
                if (listBoxConditionVars.SelectedIndex != (listBoxConditionVars.Items.Count - 1)
                ) //not at the bottom of the list
                {
                    var tempVarDown = listBoxConditionVars.Items[listBoxConditionVars.SelectedIndex];
                    listBoxConditionVars.Items[listBoxConditionVars.SelectedIndex] =
                        listBoxConditionVars.Items[listBoxConditionVars.SelectedIndex + 1];
                    listBoxConditionVars.Items[listBoxConditionVars.SelectedIndex + 1] = tempVarDown;
                    listBoxConditionVars.SelectedIndex = listBoxConditionVars.SelectedIndex + 1;
                }
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (listBoxConditionVars.SelectedIndex != -1)
            {
                // List box items are the TestVar objects themselves, so editing this one also
                // changes the same object held in listVars. Nothing changes unless the sub-dialog
                // returns OK.
                var selectedVar = (TestVar)listBoxConditionVars.SelectedItem;
                var frmVarEdit = new VarDescriptionEdit();
                frmVarEdit.lblVariable.Text = selectedVar.Variable;
                frmVarEdit.txtVariable.Text = selectedVar.Description;
                frmVarEdit.txtReportField.Text = selectedVar.ReportField;

                if (frmVarEdit.ShowDialog() == DialogResult.OK)
                {
                    selectedVar.Description = frmVarEdit.txtVariable.Text;
                    selectedVar.ReportField = frmVarEdit.txtReportField.Text;
                }
            }
        }

        /// <summary>
        /// components owns the two ErrorProviders, which are created with it as their container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and wires their events. btnOK has DialogResult.OK,
        /// which closes a modal ShowDialog with OK even though btnOK_Click is empty. The Load
        /// handler runs validateText before the user sees the form.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            txtConditionGroup = new TextBox();
            label1 = new Label();
            listBoxConditionVars = new ListBox();
            panel1 = new Panel();
            Description = new Label();
            txtConditionDescription = new TextBox();
            btnAdd = new Button();
            label2 = new Label();
            txtCondition = new TextBox();
            label3 = new Label();
            txtConditionGroupDescription = new TextBox();
            btnOK = new Button();
            btnRemove = new Button();
            errorProviderGroupVar = new ErrorProvider(components);
            errorProviderConditionVar = new ErrorProvider(components);
            btnUp = new Button();
            btnDown = new Button();
            btnEdit = new Button();
            panel1.SuspendLayout();
            ((ISupportInitialize)errorProviderGroupVar).BeginInit();
            ((ISupportInitialize)errorProviderConditionVar).BeginInit();
            SuspendLayout();
            
            // txtConditionGroup
            txtConditionGroup.Location = new Point(197, 23);
            txtConditionGroup.Name = "txtConditionGroup";
            txtConditionGroup.Size = new Size(140, 20);
            txtConditionGroup.TabIndex = 0;
            txtConditionGroup.TextChanged += txtConditionGroup_TextChanged;
            
            // label1
            label1.AutoSize = true;
            label1.Location = new Point(80, 26);
            label1.Name = "label1";
            label1.Size = new Size(111, 13);
            label1.TabIndex = 1;
            label1.Text = "New Condition Group:";
            
            // listBoxConditionVars
            listBoxConditionVars.FormattingEnabled = true;
            listBoxConditionVars.Location = new Point(274, 87);
            listBoxConditionVars.Name = "listBoxConditionVars";
            listBoxConditionVars.Size = new Size(151, 82);
            listBoxConditionVars.TabIndex = 4;
            
            // panel1
            panel1.BorderStyle = BorderStyle.FixedSingle;
            panel1.Controls.Add(Description);
            panel1.Controls.Add(txtConditionDescription);
            panel1.Controls.Add(btnAdd);
            panel1.Controls.Add(label2);
            panel1.Controls.Add(txtCondition);
            panel1.Location = new Point(12, 87);
            panel1.Name = "panel1";
            panel1.Size = new Size(242, 134);
            panel1.TabIndex = 3;
            
            // Description
            Description.AutoSize = true;
            Description.Location = new Point(18, 38);
            Description.Name = "Description";
            Description.Size = new Size(63, 13);
            Description.TabIndex = 8;
            Description.Text = "Description:";
            
            // txtConditionDescription
            txtConditionDescription.Location = new Point(112, 35);
            txtConditionDescription.Name = "txtConditionDescription";
            txtConditionDescription.Size = new Size(108, 20);
            txtConditionDescription.TabIndex = 3;
            
            // btnAdd
            btnAdd.Location = new Point(70, 71);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new Size(125, 34);
            btnAdd.TabIndex = 5;
            btnAdd.Text = "Add";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += btnAdd_Click;
            
            // label2
            label2.AutoSize = true;
            label2.Location = new Point(18, 12);
            label2.Name = "label2";
            label2.Size = new Size(92, 13);
            label2.TabIndex = 5;
            label2.Text = "Condition To Add:";
            
            // txtCondition
            txtCondition.Location = new Point(112, 9);
            txtCondition.Name = "txtCondition";
            txtCondition.Size = new Size(108, 20);
            txtCondition.TabIndex = 2;
            txtCondition.TextChanged += txtCondition_TextChanged;
            
            // label3
            label3.AutoSize = true;
            label3.Location = new Point(82, 52);
            label3.Name = "label3";
            label3.Size = new Size(63, 13);
            label3.TabIndex = 10;
            label3.Text = "Description:";
            
            // txtConditionGroupDescription
            txtConditionGroupDescription.Location = new Point(197, 49);
            txtConditionGroupDescription.Name = "txtConditionGroupDescription";
            txtConditionGroupDescription.Size = new Size(140, 20);
            txtConditionGroupDescription.TabIndex = 1;
            
            // btnOK
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(158, 227);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(158, 36);
            btnOK.TabIndex = 7;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            
            // btnRemove
            btnRemove.Location = new Point(274, 173);
            btnRemove.Name = "btnRemove";
            btnRemove.Size = new Size(63, 29);
            btnRemove.TabIndex = 6;
            btnRemove.Text = "Remove";
            btnRemove.UseVisualStyleBackColor = true;
            btnRemove.Click += btnRemove_Click;
            
            // errorProviderGroupVar
            errorProviderGroupVar.ContainerControl = this;
            errorProviderConditionVar.ContainerControl = this;
            
            // btnUp
            btnUp.Location = new Point(431, 87);
            btnUp.Name = "btnUp";
            btnUp.Size = new Size(35, 27);
            btnUp.TabIndex = 11;
            btnUp.Text = "∧";
            btnUp.UseVisualStyleBackColor = true;
            btnUp.Click += btnUp_Click;
            
            // btnDown
            btnDown.Location = new Point(431, 142);
            btnDown.Name = "btnDown";
            btnDown.Size = new Size(35, 27);
            btnDown.TabIndex = 12;
            btnDown.Text = "∨";
            btnDown.UseVisualStyleBackColor = true;
            btnDown.Click += btnDown_Click;
            
            // btnEdit
            btnEdit.Location = new Point(362, 175);
            btnEdit.Name = "btnEdit";
            btnEdit.Size = new Size(63, 29);
            btnEdit.TabIndex = 13;
            btnEdit.Text = "Edit Description";
            btnEdit.UseVisualStyleBackColor = true;
            btnEdit.Click += btnEdit_Click;
            
            // TestConditionDlg
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(484, 275);
            Controls.Add(btnEdit);
            Controls.Add(btnDown);
            Controls.Add(btnUp);
            Controls.Add(btnRemove);
            Controls.Add(btnOK);
            Controls.Add(label3);
            Controls.Add(txtConditionGroupDescription);
            Controls.Add(panel1);
            Controls.Add(listBoxConditionVars);
            Controls.Add(label1);
            Controls.Add(txtConditionGroup);
            Name = "TestConditionDlg";
            ShowIcon = false;
            Text = "Test Conditions";
            Load += TestConditionDlg_Load;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((ISupportInitialize)errorProviderGroupVar).EndInit();
            ((ISupportInitialize)errorProviderConditionVar).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
