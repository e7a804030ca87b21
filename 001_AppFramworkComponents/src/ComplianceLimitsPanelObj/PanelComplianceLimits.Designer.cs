namespace AppFramworkComponents.ComplianceLimitsPanelObj
{
    partial class PanelComplianceLimits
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBoxAllTests = new System.Windows.Forms.ComboBox();
            this.btnOverrideLimits = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboBoxAllTests
            // 
            this.comboBoxAllTests.BackColor = System.Drawing.Color.White;
            this.comboBoxAllTests.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAllTests.FormattingEnabled = true;
            this.comboBoxAllTests.Location = new System.Drawing.Point(56, 14);
            this.comboBoxAllTests.Name = "comboBoxAllTests";
            this.comboBoxAllTests.Size = new System.Drawing.Size(284, 21);
            this.comboBoxAllTests.TabIndex = 0;
            // 
            // btnOverrideLimits
            // 
            this.btnOverrideLimits.BackColor = System.Drawing.Color.White;
            this.btnOverrideLimits.Location = new System.Drawing.Point(412, 12);
            this.btnOverrideLimits.Name = "btnOverrideLimits";
            this.btnOverrideLimits.Size = new System.Drawing.Size(137, 23);
            this.btnOverrideLimits.TabIndex = 1;
            this.btnOverrideLimits.Text = "Add Conditional Limits";
            this.btnOverrideLimits.UseVisualStyleBackColor = false;
            this.btnOverrideLimits.Click += new System.EventHandler(this.btnOverrideLimits_Click);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.Color.White;
            this.btnSave.Location = new System.Drawing.Point(647, 53);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(71, 27);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // PanelComplianceLimits
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnOverrideLimits);
            this.Controls.Add(this.comboBoxAllTests);
            this.Name = "PanelComplianceLimits";
            this.Size = new System.Drawing.Size(798, 208);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox comboBoxAllTests;
        private System.Windows.Forms.Button btnOverrideLimits;
        private System.Windows.Forms.Button btnSave;


    }
}
