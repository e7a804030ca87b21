namespace USB_PDModule.FunctionalTestCases
{
    partial class Cv_Tool_Interface
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Cv_Tool_Interface));
            this.pnlSetupImg = new System.Windows.Forms.Panel();
            this.lblSusDesc = new System.Windows.Forms.Label();
            this.btnYes = new DevComponents.DotNetBar.ButtonX();
            this.btnNo = new DevComponents.DotNetBar.ButtonX();
            this.lblSusPutLnk = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pnlSetupImg
            // 
            this.pnlSetupImg.Location = new System.Drawing.Point(12, 149);
            this.pnlSetupImg.Name = "pnlSetupImg";
            this.pnlSetupImg.Size = new System.Drawing.Size(807, 237);
            this.pnlSetupImg.TabIndex = 33;
            // 
            // lblSusDesc
            // 
            this.lblSusDesc.AutoSize = true;
            this.lblSusDesc.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSusDesc.Location = new System.Drawing.Point(12, 52);
            this.lblSusDesc.Name = "lblSusDesc";
            this.lblSusDesc.Size = new System.Drawing.Size(410, 85);
            this.lblSusDesc.TabIndex = 34;
            this.lblSusDesc.Text = resources.GetString("lblSusDesc.Text");
            // 
            // btnYes
            // 
            this.btnYes.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnYes.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.btnYes.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnYes.Location = new System.Drawing.Point(626, 391);
            this.btnYes.Margin = new System.Windows.Forms.Padding(2);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(80, 30);
            this.btnYes.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnYes.TabIndex = 35;
            this.btnYes.Text = "Yes";
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            // 
            // btnNo
            // 
            this.btnNo.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnNo.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.btnNo.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnNo.Location = new System.Drawing.Point(739, 391);
            this.btnNo.Margin = new System.Windows.Forms.Padding(2);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(80, 30);
            this.btnNo.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnNo.TabIndex = 36;
            this.btnNo.Text = "No";
            this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
            // 
            // lblSusPutLnk
            // 
            this.lblSusPutLnk.AutoSize = true;
            this.lblSusPutLnk.Font = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSusPutLnk.Location = new System.Drawing.Point(304, 9);
            this.lblSusPutLnk.Name = "lblSusPutLnk";
            this.lblSusPutLnk.Size = new System.Drawing.Size(173, 24);
            this.lblSusPutLnk.TabIndex = 37;
            this.lblSusPutLnk.Text = "Suspend PUT link";
            // 
            // Cv_Tool_Interface
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(839, 450);
            this.Controls.Add(this.lblSusPutLnk);
            this.Controls.Add(this.btnNo);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.lblSusDesc);
            this.Controls.Add(this.pnlSetupImg);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Cv_Tool_Interface";
            this.Text = "Operator Instruction";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel pnlSetupImg;
        private System.Windows.Forms.Label lblSusDesc;
        private DevComponents.DotNetBar.ButtonX btnYes;
        private DevComponents.DotNetBar.ButtonX btnNo;
        private System.Windows.Forms.Label lblSusPutLnk;
    }
}
