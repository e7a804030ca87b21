namespace AppFramworkComponents.TestListObj
{
    partial class DlgTestGroupDefiniion
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.TextTestGroup = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ComboBoxAddToGroup = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtTestGroupTag = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtConnectionTag = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.numericPrecedance = new System.Windows.Forms.NumericUpDown();
            this.comboLockState = new System.Windows.Forms.ComboBox();
            this.lblLockState = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericPrecedance)).BeginInit();
            this.SuspendLayout();
            // 
            // TextTestGroup
            // 
            this.TextTestGroup.Location = new System.Drawing.Point(53, 25);
            this.TextTestGroup.Name = "TextTestGroup";
            this.TextTestGroup.Size = new System.Drawing.Size(270, 20);
            this.TextTestGroup.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(53, 316);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(95, 34);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(50, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(119, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "New Test Group Name:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(50, 108);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(45, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Add To:";
            // 
            // ComboBoxAddToGroup
            // 
            this.ComboBoxAddToGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxAddToGroup.FormattingEnabled = true;
            this.ComboBoxAddToGroup.Location = new System.Drawing.Point(53, 133);
            this.ComboBoxAddToGroup.Name = "ComboBoxAddToGroup";
            this.ComboBoxAddToGroup.Size = new System.Drawing.Size(270, 21);
            this.ComboBoxAddToGroup.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(50, 59);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(29, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Tag:";
            // 
            // txtTestGroupTag
            // 
            this.txtTestGroupTag.Location = new System.Drawing.Point(53, 75);
            this.txtTestGroupTag.Name = "txtTestGroupTag";
            this.txtTestGroupTag.Size = new System.Drawing.Size(270, 20);
            this.txtTestGroupTag.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(57, 204);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(86, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "Connection Tag:";
            this.label4.Visible = false;
            // 
            // txtConnectionTag
            // 
            this.txtConnectionTag.Location = new System.Drawing.Point(60, 220);
            this.txtConnectionTag.Name = "txtConnectionTag";
            this.txtConnectionTag.Size = new System.Drawing.Size(275, 20);
            this.txtConnectionTag.TabIndex = 12;
            this.txtConnectionTag.Visible = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(57, 173);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Group Precedance:";
            // 
            // numericPrecedance
            // 
            this.numericPrecedance.Location = new System.Drawing.Point(163, 173);
            this.numericPrecedance.Name = "numericPrecedance";
            this.numericPrecedance.Size = new System.Drawing.Size(120, 20);
            this.numericPrecedance.TabIndex = 14;
            // 
            // comboLockState
            // 
            this.comboLockState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboLockState.FormattingEnabled = true;
            this.comboLockState.Items.AddRange(new object[] {
            "User",
            "Developer",
            "SuperDeveloper"});
            this.comboLockState.Location = new System.Drawing.Point(144, 273);
            this.comboLockState.Name = "comboLockState";
            this.comboLockState.Size = new System.Drawing.Size(121, 21);
            this.comboLockState.TabIndex = 15;
            // 
            // lblLockState
            // 
            this.lblLockState.AutoSize = true;
            this.lblLockState.Location = new System.Drawing.Point(60, 276);
            this.lblLockState.Name = "lblLockState";
            this.lblLockState.Size = new System.Drawing.Size(62, 13);
            this.lblLockState.TabIndex = 16;
            this.lblLockState.Text = "Lock State:";
            // 
            // DlgTestGroupDefiniion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(510, 362);
            this.Controls.Add(this.lblLockState);
            this.Controls.Add(this.comboLockState);
            this.Controls.Add(this.numericPrecedance);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtConnectionTag);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtTestGroupTag);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.ComboBoxAddToGroup);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.TextTestGroup);
            this.Name = "DlgTestGroupDefiniion";
            this.ShowIcon = false;
            this.Text = "Add Test Group";
            ((System.ComponentModel.ISupportInitialize)(this.numericPrecedance)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox TextTestGroup;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox ComboBoxAddToGroup;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtTestGroupTag;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtConnectionTag;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown numericPrecedance;
        private System.Windows.Forms.ComboBox comboLockState;
        private System.Windows.Forms.Label lblLockState;
    }
}
