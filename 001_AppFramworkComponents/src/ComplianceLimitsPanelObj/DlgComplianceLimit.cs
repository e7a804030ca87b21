/*
 * Edits one compliance limit: a limit type picked in a combo box, plus upper limit, lower limit
 * and unit text. UploadInfoFromLimitContainter fills the controls from an existing limit. The
 * combo's change handler sets TestLimitType and enables only the boxes that type uses. Clicking OK
 * copies the box texts into properties, and DownloadInfoToLimitContainter writes those properties
 * into a limit. The expected order is upload, ShowDialog, then download after OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AppFramworkComponents.ComplianceLimitsPanelObj
{
    public class DlgComplianceLimit : Form
    {
        private Panel panel3;
        private Label label11;
        private TextBox txtUpperLimit;
        private Label label7;
        private Label lblUpperLimit;
        private TextBox txtLowerLimit;
        private TextBox txtUnit;
        private ComboBox comboTestLimit;
        private Label label5;
        private Label lblLowerLimit;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// Set only by comboTestLimit_SelectedIndexChanged. The constructor's SelectedIndex = 0
        /// fires that handler, so the type starts as TrueFalse.
        /// </summary>
        public TestListObj.LimitType TestLimitType { get; set; }
        /// <summary>
        /// UpperLimit, LowerLimit and Unit are filled only by btnOK_Click, so they stay null when
        /// the dialog is cancelled.
        /// </summary>
        public string UpperLimit { get; set; }
        public string LowerLimit { get; set; }
        public string Unit { get; set; }

        #region Public methods
        public DlgComplianceLimit()
        {
            InitializeComponent();
            comboTestLimit.SelectedIndex = 0;
        }
        /// <summary>
        /// Fills the controls from oLimit. A null limit clears the limit boxes and selects True or
        /// False.
        /// </summary>
        public void UploadInfoFromLimitContainter(TestListObj.ComplianceLimit oLimit)
        {
            if(oLimit==null)
            {
                this.txtUpperLimit.Text = "";
                this.txtLowerLimit.Text = "";
                this.txtLowerLimit.Text = "";
                this.comboTestLimit.SelectedIndex = 0;
                return;
            }
            // These indices follow the combo item order set in InitializeComponent. Setting the
            // index fires the change handler, which updates TestLimitType and the enabled boxes. A
            // type with no case here leaves the previous selection in place.
            switch(oLimit.LimitType)
            {
                case TestListObj.LimitType.TrueFalse:
                    comboTestLimit.SelectedIndex = 0;
                    break;
                case TestListObj.LimitType.LessThan:
                    comboTestLimit.SelectedIndex = 1;
                    break;
                case TestListObj.LimitType.LessThanEqual:
                    comboTestLimit.SelectedIndex = 2;
                    break;
                case TestListObj.LimitType.Range:
                    comboTestLimit.SelectedIndex = 3;
                    break;
                case TestListObj.LimitType.RangeEqual:
                    comboTestLimit.SelectedIndex = 4;
                    break;
                case TestListObj.LimitType.GreaterThan:
                    comboTestLimit.SelectedIndex = 5;
                    break;
                case TestListObj.LimitType.GreaterThanEqual:
                    comboTestLimit.SelectedIndex = 6;
                    break;
                case TestListObj.LimitType.Equal:
                    comboTestLimit.SelectedIndex = 7;
                    break;
                case TestListObj.LimitType.Dynamic:
                    comboTestLimit.SelectedIndex = 8;
                    break;
            }

            this.txtUpperLimit.Text = oLimit.UpperLimit;
            // An Equal limit keeps its value in EqualLimit, which is shown in the upper box; the
            // handler relabels that box Equal:.
            if(oLimit.LimitType== TestListObj.LimitType.Equal)
            {
                this.txtUpperLimit.Text =oLimit.EqualLimit;
            }
            this.txtLowerLimit.Text = oLimit.LowerLimit;
            this.txtUnit.Text = oLimit.Unit;
        }
        /// <summary>
        /// Writes the values captured at OK into oLimit, creating a limit when it is null.
        /// EqualLimit gets the upper-box text because the Equal type edits that box.
        /// </summary>
        public void DownloadInfoToLimitContainter(ref TestListObj.ComplianceLimit oLimit)
        {
            if(oLimit==null)
            {
                oLimit = new TestListObj.ComplianceLimit();
            }
            oLimit.LimitType = this.TestLimitType;
            oLimit.UpperLimit = UpperLimit;
            oLimit.LowerLimit = LowerLimit;
            oLimit.EqualLimit = UpperLimit;
            oLimit.Unit = Unit;

        }
        #endregion

        #region Event Handler Methods
        /// <summary>
        /// Each case matches one combo item string exactly. An item renamed in InitializeComponent
        /// without a matching case here would leave TestLimitType and the enabled boxes unchanged.
        /// </summary>
        private void comboTestLimit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboTestLimit.SelectedIndex == -1)
            {
                return;
            }
            // Reset on every change because only the = case relabels it.
            this.lblUpperLimit.Text = "Upper Limit:";
            switch (comboTestLimit.Items[comboTestLimit.SelectedIndex].ToString())
            {
                case "True or False":
                    TestLimitType = TestListObj.LimitType.TrueFalse;
                    this.txtLowerLimit.Enabled= false;
                    this.lblLowerLimit.Enabled = false;
                    this.txtUpperLimit.Enabled = false;
                    this.lblUpperLimit.Enabled = false;
                    break;
                case "<":
                    TestLimitType = TestListObj.LimitType.LessThan;
                    this.txtLowerLimit.Enabled = false;
                    this.lblLowerLimit.Enabled = false;
                    this.txtUpperLimit.Enabled = true;
                    this.lblUpperLimit.Enabled = true;
                    break;
                case "<=":
                    TestLimitType = TestListObj.LimitType.LessThanEqual;
                    this.txtLowerLimit.Enabled = false;
                    this.lblLowerLimit.Enabled = false;
                    this.txtUpperLimit.Enabled = true;
                    this.lblUpperLimit.Enabled = true;
                    break;
                case "< >":
                    TestLimitType = TestListObj.LimitType.Range;
                    this.txtLowerLimit.Enabled = true;
                    this.lblLowerLimit.Enabled = true;
                    this.txtUpperLimit.Enabled = true;
                    this.lblUpperLimit.Enabled = true;
                    break;
                case "=<>=":
                    TestLimitType = TestListObj.LimitType.RangeEqual;
                    this.txtLowerLimit.Enabled = true;
                    this.lblLowerLimit.Enabled = true;
                    this.txtUpperLimit.Enabled = true;
                    this.lblUpperLimit.Enabled = true;
                    break;
                case ">":
                    TestLimitType = TestListObj.LimitType.GreaterThan;
                    this.txtLowerLimit.Enabled = true;
                    this.lblLowerLimit.Enabled = true;
                    this.txtUpperLimit.Enabled = false;
                    this.lblUpperLimit.Enabled = false;
                    break;
                case ">=":
                    TestLimitType = TestListObj.LimitType.GreaterThanEqual;
                    this.txtLowerLimit.Enabled = true;
                    this.lblLowerLimit.Enabled = true;
                    this.txtUpperLimit.Enabled = false;
                    this.lblUpperLimit.Enabled = false;
                    break;
                case "=":
                    this.lblUpperLimit.Text = "Equal:";
                    TestLimitType = TestListObj.LimitType.Equal;
                    this.txtLowerLimit.Enabled = false;
                    this.lblLowerLimit.Enabled = false;
                    this.txtUpperLimit.Enabled = true;
                    this.lblUpperLimit.Enabled = true;
                    break;
                case "Dynamic":
                    TestLimitType = TestListObj.LimitType.Dynamic;
                    this.txtLowerLimit.Enabled = false;
                    this.lblLowerLimit.Enabled = false;
                    this.txtUpperLimit.Enabled = false;
                    this.lblUpperLimit.Enabled = false;
                    break;
            }
        }
        /// <summary>
        /// Copies text even from disabled boxes, so a value typed before switching type is still
        /// saved. The button's DialogResult of OK closes the form after this handler runs.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            UpperLimit = txtUpperLimit.Text;
            LowerLimit = txtLowerLimit.Text;
            Unit = txtUnit.Text;
        }
        #endregion

        #region Form designer methods
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of comboTestLimit's items must stay in step with the indices in
        /// UploadInfoFromLimitContainter and the strings in the change handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel3 = new System.Windows.Forms.Panel();
            this.label11 = new System.Windows.Forms.Label();
            this.txtUpperLimit = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.lblUpperLimit = new System.Windows.Forms.Label();
            this.txtLowerLimit = new System.Windows.Forms.TextBox();
            this.txtUnit = new System.Windows.Forms.TextBox();
            this.comboTestLimit = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.lblLowerLimit = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this.label11);
            this.panel3.Controls.Add(this.txtUpperLimit);
            this.panel3.Controls.Add(this.label7);
            this.panel3.Controls.Add(this.lblUpperLimit);
            this.panel3.Controls.Add(this.txtLowerLimit);
            this.panel3.Controls.Add(this.txtUnit);
            this.panel3.Controls.Add(this.comboTestLimit);
            this.panel3.Controls.Add(this.label5);
            this.panel3.Controls.Add(this.lblLowerLimit);
            this.panel3.Location = new System.Drawing.Point(38, 12);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(228, 185);
            this.panel3.TabIndex = 30;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label11.Location = new System.Drawing.Point(13, 11);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(72, 13);
            this.label11.TabIndex = 21;
            this.label11.Text = "Test Limits:";
            // 
            // txtUpperLimit
            // 
            this.txtUpperLimit.Location = new System.Drawing.Point(79, 71);
            this.txtUpperLimit.Name = "txtUpperLimit";
            this.txtUpperLimit.Size = new System.Drawing.Size(118, 20);
            this.txtUpperLimit.TabIndex = 15;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(13, 126);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(29, 13);
            this.label7.TabIndex = 20;
            this.label7.Text = "Unit:";
            // 
            // lblUpperLimit
            // 
            this.lblUpperLimit.AutoSize = true;
            this.lblUpperLimit.Location = new System.Drawing.Point(13, 75);
            this.lblUpperLimit.Name = "lblUpperLimit";
            this.lblUpperLimit.Size = new System.Drawing.Size(63, 13);
            this.lblUpperLimit.TabIndex = 16;
            this.lblUpperLimit.Text = "Upper Limit:";
            // 
            // txtLowerLimit
            // 
            this.txtLowerLimit.Location = new System.Drawing.Point(79, 97);
            this.txtLowerLimit.Name = "txtLowerLimit";
            this.txtLowerLimit.Size = new System.Drawing.Size(118, 20);
            this.txtLowerLimit.TabIndex = 17;
            // 
            // txtUnit
            // 
            this.txtUnit.Location = new System.Drawing.Point(79, 123);
            this.txtUnit.Name = "txtUnit";
            this.txtUnit.Size = new System.Drawing.Size(118, 20);
            this.txtUnit.TabIndex = 19;
            // 
            // comboTestLimit
            // 
            this.comboTestLimit.FormattingEnabled = true;
            this.comboTestLimit.Items.AddRange(new object[] {
            "True or False",
            "<",
            "<=",
            "< >",
            "=<>=",
            ">",
            ">=",
            "=",
            "Dynamic"});
            this.comboTestLimit.Location = new System.Drawing.Point(79, 44);
            this.comboTestLimit.Name = "comboTestLimit";
            this.comboTestLimit.Size = new System.Drawing.Size(118, 21);
            this.comboTestLimit.TabIndex = 14;
            this.comboTestLimit.SelectedIndexChanged += new System.EventHandler(this.comboTestLimit_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 47);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(60, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Test Limits:";
            // 
            // lblLowerLimit
            // 
            this.lblLowerLimit.AutoSize = true;
            this.lblLowerLimit.Location = new System.Drawing.Point(13, 104);
            this.lblLowerLimit.Name = "lblLowerLimit";
            this.lblLowerLimit.Size = new System.Drawing.Size(63, 13);
            this.lblLowerLimit.TabIndex = 18;
            this.lblLowerLimit.Text = "Lower Limit:";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(38, 230);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(102, 36);
            this.btnOK.TabIndex = 31;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(164, 230);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(102, 36);
            this.btnCancel.TabIndex = 32;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // DlgComplianceLimit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(310, 295);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.panel3);
            this.Name = "DlgComplianceLimit";
            this.ShowIcon = false;
            this.Text = "Compliance Limits";
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
