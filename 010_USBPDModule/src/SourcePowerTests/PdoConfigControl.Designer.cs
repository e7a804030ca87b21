namespace USB_PDModule.SourcePowerTests
{
    partial class PdoConfigControl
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
            this.MainGrpPanel = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.chkBoxRunPdo = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.groupPanel2 = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.chkBoxMaxVolt = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxMidVolt = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxMinVolt = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.groupPanel3 = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.chkBoxStep50ma = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxStep100ma = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxStep500ma = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.groupPanel4 = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.chkBoxMaxCrnt = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxMidCrnt = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxMinCrnt = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.MainGrpPanel.SuspendLayout();
            this.groupPanel2.SuspendLayout();
            this.groupPanel3.SuspendLayout();
            this.groupPanel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainGrpPanel
            // 
            this.MainGrpPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MainGrpPanel.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.MainGrpPanel.CanvasColor = System.Drawing.SystemColors.Control;
            this.MainGrpPanel.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.MainGrpPanel.Controls.Add(this.chkBoxRunPdo);
            this.MainGrpPanel.Controls.Add(this.groupPanel2);
            this.MainGrpPanel.Controls.Add(this.groupPanel3);
            this.MainGrpPanel.Controls.Add(this.groupPanel4);
            this.MainGrpPanel.DisabledBackColor = System.Drawing.Color.Empty;
            this.MainGrpPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainGrpPanel.Location = new System.Drawing.Point(0, 0);
            this.MainGrpPanel.Name = "MainGrpPanel";
            this.MainGrpPanel.Size = new System.Drawing.Size(337, 152);
            // 
            // 
            // 
            this.MainGrpPanel.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.MainGrpPanel.Style.BackColorGradientAngle = 90;
            this.MainGrpPanel.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.MainGrpPanel.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.MainGrpPanel.Style.BorderBottomWidth = 1;
            this.MainGrpPanel.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.MainGrpPanel.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.MainGrpPanel.Style.BorderLeftWidth = 1;
            this.MainGrpPanel.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.MainGrpPanel.Style.BorderRightWidth = 1;
            this.MainGrpPanel.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.MainGrpPanel.Style.BorderTopWidth = 1;
            this.MainGrpPanel.Style.CornerDiameter = 4;
            this.MainGrpPanel.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.MainGrpPanel.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.MainGrpPanel.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.MainGrpPanel.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            // 
            // 
            // 
            this.MainGrpPanel.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.MainGrpPanel.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.MainGrpPanel.TabIndex = 0;
            this.MainGrpPanel.Text = "PDO#";
            // 
            // chkBoxRunPdo
            // 
            this.chkBoxRunPdo.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.chkBoxRunPdo.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxRunPdo.Location = new System.Drawing.Point(3, -4);
            this.chkBoxRunPdo.Name = "chkBoxRunPdo";
            this.chkBoxRunPdo.Size = new System.Drawing.Size(100, 23);
            this.chkBoxRunPdo.Style = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            this.chkBoxRunPdo.TabIndex = 9;
            this.chkBoxRunPdo.Text = "Run PDO#";
            this.chkBoxRunPdo.CheckedChanged += new System.EventHandler(this.chkBoxRunPdo_CheckedChanged);
            // 
            // groupPanel2
            // 
            this.groupPanel2.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.groupPanel2.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupPanel2.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupPanel2.Controls.Add(this.chkBoxMaxVolt);
            this.groupPanel2.Controls.Add(this.chkBoxMidVolt);
            this.groupPanel2.Controls.Add(this.chkBoxMinVolt);
            this.groupPanel2.DisabledBackColor = System.Drawing.Color.Empty;
            this.groupPanel2.Location = new System.Drawing.Point(114, 19);
            this.groupPanel2.Name = "groupPanel2";
            this.groupPanel2.Size = new System.Drawing.Size(103, 103);
            // 
            // 
            // 
            this.groupPanel2.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.groupPanel2.Style.BackColorGradientAngle = 90;
            this.groupPanel2.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.groupPanel2.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel2.Style.BorderBottomWidth = 1;
            this.groupPanel2.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupPanel2.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel2.Style.BorderLeftWidth = 1;
            this.groupPanel2.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel2.Style.BorderRightWidth = 1;
            this.groupPanel2.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel2.Style.BorderTopWidth = 1;
            this.groupPanel2.Style.CornerDiameter = 4;
            this.groupPanel2.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.groupPanel2.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupPanel2.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupPanel2.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            // 
            // 
            // 
            this.groupPanel2.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.groupPanel2.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPanel2.TabIndex = 8;
            this.groupPanel2.Text = "Voltage";
            // 
            // chkBoxMaxVolt
            // 
            this.chkBoxMaxVolt.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.chkBoxMaxVolt.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxMaxVolt.Location = new System.Drawing.Point(12, 60);
            this.chkBoxMaxVolt.Name = "chkBoxMaxVolt";
            this.chkBoxMaxVolt.Size = new System.Drawing.Size(100, 23);
            this.chkBoxMaxVolt.Style = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            this.chkBoxMaxVolt.TabIndex = 3;
            this.chkBoxMaxVolt.Text = "Max Voltage";
            // 
            // chkBoxMidVolt
            // 
            this.chkBoxMidVolt.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.chkBoxMidVolt.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxMidVolt.Location = new System.Drawing.Point(12, 32);
            this.chkBoxMidVolt.Name = "chkBoxMidVolt";
            this.chkBoxMidVolt.Size = new System.Drawing.Size(100, 23);
            this.chkBoxMidVolt.Style = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            this.chkBoxMidVolt.TabIndex = 2;
            this.chkBoxMidVolt.Text = "Mid Voltage";
            // 
            // chkBoxMinVolt
            // 
            this.chkBoxMinVolt.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.chkBoxMinVolt.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxMinVolt.Location = new System.Drawing.Point(12, 3);
            this.chkBoxMinVolt.Name = "chkBoxMinVolt";
            this.chkBoxMinVolt.Size = new System.Drawing.Size(100, 23);
            this.chkBoxMinVolt.Style = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            this.chkBoxMinVolt.TabIndex = 1;
            this.chkBoxMinVolt.Text = "Min Voltage";
            // 
            // groupPanel3
            // 
            this.groupPanel3.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.groupPanel3.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupPanel3.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupPanel3.Controls.Add(this.chkBoxStep50ma);
            this.groupPanel3.Controls.Add(this.chkBoxStep100ma);
            this.groupPanel3.Controls.Add(this.chkBoxStep500ma);
            this.groupPanel3.DisabledBackColor = System.Drawing.Color.Empty;
            this.groupPanel3.Location = new System.Drawing.Point(225, 19);
            this.groupPanel3.Name = "groupPanel3";
            this.groupPanel3.Size = new System.Drawing.Size(103, 103);
            // 
            // 
            // 
            this.groupPanel3.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.groupPanel3.Style.BackColorGradientAngle = 90;
            this.groupPanel3.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.groupPanel3.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel3.Style.BorderBottomWidth = 1;
            this.groupPanel3.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupPanel3.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel3.Style.BorderLeftWidth = 1;
            this.groupPanel3.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel3.Style.BorderRightWidth = 1;
            this.groupPanel3.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel3.Style.BorderTopWidth = 1;
            this.groupPanel3.Style.CornerDiameter = 4;
            this.groupPanel3.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.groupPanel3.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupPanel3.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupPanel3.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            // 
            // 
            // 
            this.groupPanel3.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.groupPanel3.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPanel3.TabIndex = 7;
            this.groupPanel3.Text = "Current Step Size";
            // 
            // chkBoxStep50ma
            // 
            this.chkBoxStep50ma.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.chkBoxStep50ma.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxStep50ma.Location = new System.Drawing.Point(12, 60);
            this.chkBoxStep50ma.Name = "chkBoxStep50ma";
            this.chkBoxStep50ma.Size = new System.Drawing.Size(100, 23);
            this.chkBoxStep50ma.Style = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            this.chkBoxStep50ma.TabIndex = 3;
            this.chkBoxStep50ma.Text = "50 mA";
            // 
            // chkBoxStep100ma
            // 
            this.chkBoxStep100ma.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.chkBoxStep100ma.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxStep100ma.Location = new System.Drawing.Point(12, 32);
            this.chkBoxStep100ma.Name = "chkBoxStep100ma";
            this.chkBoxStep100ma.Size = new System.Drawing.Size(100, 23);
            this.chkBoxStep100ma.Style = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            this.chkBoxStep100ma.TabIndex = 2;
            this.chkBoxStep100ma.Text = "100 mA";
            // 
            // chkBoxStep500ma
            // 
            this.chkBoxStep500ma.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.chkBoxStep500ma.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxStep500ma.Location = new System.Drawing.Point(12, 3);
            this.chkBoxStep500ma.Name = "chkBoxStep500ma";
            this.chkBoxStep500ma.Size = new System.Drawing.Size(100, 23);
            this.chkBoxStep500ma.Style = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            this.chkBoxStep500ma.TabIndex = 1;
            this.chkBoxStep500ma.Text = "500 mA";
            // 
            // groupPanel4
            // 
            this.groupPanel4.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.groupPanel4.CanvasColor = System.Drawing.SystemColors.Control;
            this.groupPanel4.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.groupPanel4.Controls.Add(this.chkBoxMaxCrnt);
            this.groupPanel4.Controls.Add(this.chkBoxMidCrnt);
            this.groupPanel4.Controls.Add(this.chkBoxMinCrnt);
            this.groupPanel4.DisabledBackColor = System.Drawing.Color.Empty;
            this.groupPanel4.Location = new System.Drawing.Point(3, 19);
            this.groupPanel4.Name = "groupPanel4";
            this.groupPanel4.Size = new System.Drawing.Size(103, 103);
            // 
            // 
            // 
            this.groupPanel4.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.groupPanel4.Style.BackColorGradientAngle = 90;
            this.groupPanel4.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.groupPanel4.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel4.Style.BorderBottomWidth = 1;
            this.groupPanel4.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.groupPanel4.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel4.Style.BorderLeftWidth = 1;
            this.groupPanel4.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel4.Style.BorderRightWidth = 1;
            this.groupPanel4.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.groupPanel4.Style.BorderTopWidth = 1;
            this.groupPanel4.Style.CornerDiameter = 4;
            this.groupPanel4.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.groupPanel4.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.groupPanel4.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.groupPanel4.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            // 
            // 
            // 
            this.groupPanel4.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.groupPanel4.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.groupPanel4.TabIndex = 6;
            this.groupPanel4.Text = "Current";
            // 
            // chkBoxMaxCrnt
            // 
            this.chkBoxMaxCrnt.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.chkBoxMaxCrnt.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxMaxCrnt.Location = new System.Drawing.Point(12, 60);
            this.chkBoxMaxCrnt.Name = "chkBoxMaxCrnt";
            this.chkBoxMaxCrnt.Size = new System.Drawing.Size(100, 23);
            this.chkBoxMaxCrnt.Style = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            this.chkBoxMaxCrnt.TabIndex = 3;
            this.chkBoxMaxCrnt.Text = "Max Current";
            // 
            // chkBoxMidCrnt
            // 
            this.chkBoxMidCrnt.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.chkBoxMidCrnt.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxMidCrnt.Location = new System.Drawing.Point(12, 32);
            this.chkBoxMidCrnt.Name = "chkBoxMidCrnt";
            this.chkBoxMidCrnt.Size = new System.Drawing.Size(100, 23);
            this.chkBoxMidCrnt.Style = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            this.chkBoxMidCrnt.TabIndex = 2;
            this.chkBoxMidCrnt.Text = "Mid Current";
            // 
            // chkBoxMinCrnt
            // 
            this.chkBoxMinCrnt.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.chkBoxMinCrnt.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxMinCrnt.Location = new System.Drawing.Point(12, 3);
            this.chkBoxMinCrnt.Name = "chkBoxMinCrnt";
            this.chkBoxMinCrnt.Size = new System.Drawing.Size(100, 23);
            this.chkBoxMinCrnt.Style = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            this.chkBoxMinCrnt.TabIndex = 1;
            this.chkBoxMinCrnt.Text = "Min Current";
            // 
            // PdoConfigControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.MainGrpPanel);
            this.MinimumSize = new System.Drawing.Size(337, 152);
            this.Name = "PdoConfigControl";
            this.Size = new System.Drawing.Size(337, 152);
            this.MainGrpPanel.ResumeLayout(false);
            this.groupPanel2.ResumeLayout(false);
            this.groupPanel3.ResumeLayout(false);
            this.groupPanel4.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private DevComponents.DotNetBar.Controls.GroupPanel MainGrpPanel;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxRunPdo;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel2;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxMaxVolt;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxMidVolt;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxMinVolt;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel3;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxStep50ma;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxStep100ma;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxStep500ma;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel4;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxMaxCrnt;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxMidCrnt;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxMinCrnt;
    }
}
