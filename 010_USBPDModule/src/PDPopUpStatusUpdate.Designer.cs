namespace USB_PDModule
{
    partial class PDPopUpStatusUpdate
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDPopUpStatusUpdate));
            this.gridclmnTestEnum = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.ClmnUpdateEnum = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.gridclmnStatus = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.gridClmnResult = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.gridRow1 = new DevComponents.DotNetBar.SuperGrid.GridRow();
            this.gridRow2 = new DevComponents.DotNetBar.SuperGrid.GridRow();
            this.gridRow3 = new DevComponents.DotNetBar.SuperGrid.GridRow();
            this.gridRow4 = new DevComponents.DotNetBar.SuperGrid.GridRow();
            this.gridRow5 = new DevComponents.DotNetBar.SuperGrid.GridRow();
            this.gridRow6 = new DevComponents.DotNetBar.SuperGrid.GridRow();
            this.gridClmnProgressUpdate = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.gridRow7 = new DevComponents.DotNetBar.SuperGrid.GridRow();
            this.progImageList = new System.Windows.Forms.ImageList(this.components);
            this.panelUpdateTimerImage = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnShowAdvancedplot = new DevComponents.DotNetBar.ButtonX();
            this.richtextboxstatusupdate = new System.Windows.Forms.RichTextBox();
            this.btnYes = new DevComponents.DotNetBar.ButtonX();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlUpdateTimerImage = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnCancelTest = new DevComponents.DotNetBar.ButtonX();
            this.progBarUpdate = new System.Windows.Forms.ProgressBar();
            this.lbltimerUpdate = new System.Windows.Forms.Label();
            this.SuperGridUpdateTest = new DevComponents.DotNetBar.SuperGrid.SuperGridControl();
            this.btnStopApp = new DevComponents.DotNetBar.ButtonX();
            this.btnPauseTimer = new DevComponents.DotNetBar.ButtonX();
            this.pnlTimerUpdate = new System.Windows.Forms.Panel();
            this.lblStatusUpdate = new System.Windows.Forms.Label();
            this.richTxtBoxfailureUpdates = new System.Windows.Forms.RichTextBox();
            this.pnlImageUpdate = new System.Windows.Forms.Panel();
            this.grpBoxStatusUpdate = new System.Windows.Forms.GroupBox();
            this.chkBoxEnableWavefom = new System.Windows.Forms.CheckBox();
            this.grpBoxDispWaveform = new System.Windows.Forms.GroupBox();
            this.tbtPwrtestinggrid = new USB_PDModule.TBTPwrtestinggrid();
            this.groupBox1.SuspendLayout();
            this.pnlUpdateTimerImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlTimerUpdate.SuspendLayout();
            this.grpBoxStatusUpdate.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridclmnTestEnum
            // 
            this.gridclmnTestEnum.Name = "Test Enum";
            this.gridclmnTestEnum.ReadOnly = true;
            this.gridclmnTestEnum.Visible = false;
            // 
            // ClmnUpdateEnum
            // 
            this.ClmnUpdateEnum.Name = "Test";
            this.ClmnUpdateEnum.Width = 215;
            // 
            // gridclmnStatus
            // 
            this.gridclmnStatus.Name = "Status";
            this.gridclmnStatus.Width = 45;
            // 
            // gridClmnResult
            // 
            this.gridClmnResult.Name = "result";
            this.gridClmnResult.ReadOnly = true;
            this.gridClmnResult.Visible = false;
            // 
            // gridClmnProgressUpdate
            // 
            this.gridClmnProgressUpdate.EditorType = typeof(DevComponents.DotNetBar.SuperGrid.GridProgressBarXEditControl);
            this.gridClmnProgressUpdate.Name = "P";
            this.gridClmnProgressUpdate.Width = 30;
            // 
            // progImageList
            // 
            this.progImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("progImageList.ImageStream")));
            this.progImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.progImageList.Images.SetKeyName(0, "Not_Started.png");
            this.progImageList.Images.SetKeyName(1, "ProgressImage.png");
            this.progImageList.Images.SetKeyName(2, "ConnectionFail.png");
            this.progImageList.Images.SetKeyName(3, "ConnectionPass.png");
            // 
            // panelUpdateTimerImage
            // 
            this.panelUpdateTimerImage.Location = new System.Drawing.Point(477, 448);
            this.panelUpdateTimerImage.Name = "panelUpdateTimerImage";
            this.panelUpdateTimerImage.Size = new System.Drawing.Size(50, 58);
            this.panelUpdateTimerImage.TabIndex = 9;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnShowAdvancedplot);
            this.groupBox1.Controls.Add(this.richtextboxstatusupdate);
            this.groupBox1.Controls.Add(this.btnYes);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.pnlUpdateTimerImage);
            this.groupBox1.Controls.Add(this.btnCancelTest);
            this.groupBox1.Controls.Add(this.progBarUpdate);
            this.groupBox1.Controls.Add(this.lbltimerUpdate);
            this.groupBox1.Controls.Add(this.SuperGridUpdateTest);
            this.groupBox1.Controls.Add(this.btnStopApp);
            this.groupBox1.Controls.Add(this.btnPauseTimer);
            this.groupBox1.Controls.Add(this.pnlTimerUpdate);
            this.groupBox1.Controls.Add(this.richTxtBoxfailureUpdates);
            this.groupBox1.Controls.Add(this.pnlImageUpdate);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(503, 518);
            this.groupBox1.TabIndex = 16;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Test Details";
            // 
            // btnShowAdvancedplot
            // 
            this.btnShowAdvancedplot.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnShowAdvancedplot.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.btnShowAdvancedplot.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnShowAdvancedplot.Location = new System.Drawing.Point(299, 391);
            this.btnShowAdvancedplot.Margin = new System.Windows.Forms.Padding(2);
            this.btnShowAdvancedplot.Name = "btnShowAdvancedplot";
            this.btnShowAdvancedplot.Size = new System.Drawing.Size(89, 44);
            this.btnShowAdvancedplot.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
            this.btnShowAdvancedplot.TabIndex = 30;
            this.btnShowAdvancedplot.Text = "Show Advanced plot";
            this.btnShowAdvancedplot.Click += new System.EventHandler(this.btnShowAdvancedplot_Click);
            // 
            // richtextboxstatusupdate
            // 
            this.richtextboxstatusupdate.BackColor = System.Drawing.SystemColors.Control;
            this.richtextboxstatusupdate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richtextboxstatusupdate.Location = new System.Drawing.Point(9, 450);
            this.richtextboxstatusupdate.Name = "richtextboxstatusupdate";
            this.richtextboxstatusupdate.Size = new System.Drawing.Size(471, 59);
            this.richtextboxstatusupdate.TabIndex = 29;
            this.richtextboxstatusupdate.Text = "";
            // 
            // btnYes
            // 
            this.btnYes.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnYes.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.btnYes.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnYes.Location = new System.Drawing.Point(61, 394);
            this.btnYes.Margin = new System.Windows.Forms.Padding(2);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(52, 22);
            this.btnYes.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
            this.btnYes.TabIndex = 27;
            this.btnYes.Text = "Yes";
            this.btnYes.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(301, 184);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(108, 14);
            this.label2.TabIndex = 26;
            this.label2.Text = "Selected Test Result:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(334, 2);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 14);
            this.label1.TabIndex = 25;
            this.label1.Text = "Connection Setup:";
            // 
            // pnlUpdateTimerImage
            // 
            this.pnlUpdateTimerImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pnlUpdateTimerImage.Controls.Add(this.pictureBox1);
            this.pnlUpdateTimerImage.Location = new System.Drawing.Point(380, 332);
            this.pnlUpdateTimerImage.Margin = new System.Windows.Forms.Padding(2);
            this.pnlUpdateTimerImage.Name = "pnlUpdateTimerImage";
            this.pnlUpdateTimerImage.Size = new System.Drawing.Size(40, 50);
            this.pnlUpdateTimerImage.TabIndex = 24;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.ImageLocation = "";
            this.pictureBox1.Location = new System.Drawing.Point(2, 2);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(35, 45);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // btnCancelTest
            // 
            this.btnCancelTest.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnCancelTest.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.btnCancelTest.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancelTest.Location = new System.Drawing.Point(188, 394);
            this.btnCancelTest.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancelTest.Name = "btnCancelTest";
            this.btnCancelTest.Size = new System.Drawing.Size(52, 22);
            this.btnCancelTest.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
            this.btnCancelTest.TabIndex = 23;
            this.btnCancelTest.Text = "Cancel";
            this.btnCancelTest.Visible = false;
            // 
            // progBarUpdate
            // 
            this.progBarUpdate.Location = new System.Drawing.Point(9, 290);
            this.progBarUpdate.Margin = new System.Windows.Forms.Padding(2);
            this.progBarUpdate.Name = "progBarUpdate";
            this.progBarUpdate.Size = new System.Drawing.Size(472, 10);
            this.progBarUpdate.TabIndex = 22;
            // 
            // lbltimerUpdate
            // 
            this.lbltimerUpdate.AutoSize = true;
            this.lbltimerUpdate.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbltimerUpdate.Location = new System.Drawing.Point(16, 398);
            this.lbltimerUpdate.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbltimerUpdate.Name = "lbltimerUpdate";
            this.lbltimerUpdate.Size = new System.Drawing.Size(12, 16);
            this.lbltimerUpdate.TabIndex = 16;
            this.lbltimerUpdate.Text = "-";
            // 
            // SuperGridUpdateTest
            // 
            this.SuperGridUpdateTest.FilterExprColors.SysFunction = System.Drawing.Color.DarkRed;
            this.SuperGridUpdateTest.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SuperGridUpdateTest.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.SuperGridUpdateTest.Location = new System.Drawing.Point(6, 15);
            this.SuperGridUpdateTest.Margin = new System.Windows.Forms.Padding(2);
            this.SuperGridUpdateTest.Name = "SuperGridUpdateTest";
            this.SuperGridUpdateTest.Size = new System.Drawing.Size(291, 271);
            this.SuperGridUpdateTest.TabIndex = 21;
            this.SuperGridUpdateTest.Text = "superGridControl1";
            // 
            // btnStopApp
            // 
            this.btnStopApp.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnStopApp.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.btnStopApp.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStopApp.Location = new System.Drawing.Point(392, 391);
            this.btnStopApp.Margin = new System.Windows.Forms.Padding(2);
            this.btnStopApp.Name = "btnStopApp";
            this.btnStopApp.Size = new System.Drawing.Size(89, 44);
            this.btnStopApp.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
            this.btnStopApp.TabIndex = 20;
            this.btnStopApp.Text = "Stop";
            this.btnStopApp.Click += new System.EventHandler(this.btnStopApp_Click);
            // 
            // btnPauseTimer
            // 
            this.btnPauseTimer.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnPauseTimer.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.btnPauseTimer.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPauseTimer.Location = new System.Drawing.Point(118, 394);
            this.btnPauseTimer.Margin = new System.Windows.Forms.Padding(2);
            this.btnPauseTimer.Name = "btnPauseTimer";
            this.btnPauseTimer.Size = new System.Drawing.Size(52, 22);
            this.btnPauseTimer.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
            this.btnPauseTimer.TabIndex = 15;
            this.btnPauseTimer.Text = "Pause";
            this.btnPauseTimer.Visible = false;
            // 
            // pnlTimerUpdate
            // 
            this.pnlTimerUpdate.AutoScroll = true;
            this.pnlTimerUpdate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlTimerUpdate.Controls.Add(this.lblStatusUpdate);
            this.pnlTimerUpdate.Location = new System.Drawing.Point(9, 305);
            this.pnlTimerUpdate.Margin = new System.Windows.Forms.Padding(2);
            this.pnlTimerUpdate.Name = "pnlTimerUpdate";
            this.pnlTimerUpdate.Size = new System.Drawing.Size(472, 86);
            this.pnlTimerUpdate.TabIndex = 18;
            // 
            // lblStatusUpdate
            // 
            this.lblStatusUpdate.AutoSize = true;
            this.lblStatusUpdate.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatusUpdate.Location = new System.Drawing.Point(6, 8);
            this.lblStatusUpdate.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblStatusUpdate.MaximumSize = new System.Drawing.Size(372, 0);
            this.lblStatusUpdate.Name = "lblStatusUpdate";
            this.lblStatusUpdate.Size = new System.Drawing.Size(12, 16);
            this.lblStatusUpdate.TabIndex = 1;
            this.lblStatusUpdate.Text = "-";
            // 
            // richTxtBoxfailureUpdates
            // 
            this.richTxtBoxfailureUpdates.BackColor = System.Drawing.Color.Gainsboro;
            this.richTxtBoxfailureUpdates.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTxtBoxfailureUpdates.Location = new System.Drawing.Point(301, 198);
            this.richTxtBoxfailureUpdates.Margin = new System.Windows.Forms.Padding(2);
            this.richTxtBoxfailureUpdates.Name = "richTxtBoxfailureUpdates";
            this.richTxtBoxfailureUpdates.ReadOnly = true;
            this.richTxtBoxfailureUpdates.Size = new System.Drawing.Size(180, 88);
            this.richTxtBoxfailureUpdates.TabIndex = 19;
            this.richTxtBoxfailureUpdates.Text = "";
            // 
            // pnlImageUpdate
            // 
            this.pnlImageUpdate.BackgroundImage = USB_PDModule.Properties.Resources.PDC2_Connection_Diagram;
            this.pnlImageUpdate.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlImageUpdate.Location = new System.Drawing.Point(301, 15);
            this.pnlImageUpdate.Margin = new System.Windows.Forms.Padding(2);
            this.pnlImageUpdate.Name = "pnlImageUpdate";
            this.pnlImageUpdate.Size = new System.Drawing.Size(179, 166);
            this.pnlImageUpdate.TabIndex = 17;
            // 
            // grpBoxStatusUpdate
            // 
            this.grpBoxStatusUpdate.AutoSize = true;
            this.grpBoxStatusUpdate.Controls.Add(this.tbtPwrtestinggrid);
            this.grpBoxStatusUpdate.Location = new System.Drawing.Point(512, 5);
            this.grpBoxStatusUpdate.Name = "grpBoxStatusUpdate";
            this.grpBoxStatusUpdate.Size = new System.Drawing.Size(499, 464);
            this.grpBoxStatusUpdate.TabIndex = 17;
            this.grpBoxStatusUpdate.TabStop = false;
            this.grpBoxStatusUpdate.Text = "Live Updates";
            // 
            // chkBoxEnableWavefom
            // 
            this.chkBoxEnableWavefom.AutoSize = true;
            this.chkBoxEnableWavefom.Location = new System.Drawing.Point(864, 456);
            this.chkBoxEnableWavefom.Name = "chkBoxEnableWavefom";
            this.chkBoxEnableWavefom.Size = new System.Drawing.Size(139, 18);
            this.chkBoxEnableWavefom.TabIndex = 19;
            this.chkBoxEnableWavefom.Text = "EnableGraphicalDisplay";
            this.chkBoxEnableWavefom.UseVisualStyleBackColor = true;
            this.chkBoxEnableWavefom.Visible = false;
            this.chkBoxEnableWavefom.CheckedChanged += new System.EventHandler(this.chkBoxEnableWavefom_CheckedChanged);
            // 
            // grpBoxDispWaveform
            // 
            this.grpBoxDispWaveform.Location = new System.Drawing.Point(3, 527);
            this.grpBoxDispWaveform.Name = "grpBoxDispWaveform";
            this.grpBoxDispWaveform.Size = new System.Drawing.Size(1000, 220);
            this.grpBoxDispWaveform.TabIndex = 20;
            this.grpBoxDispWaveform.TabStop = false;
            this.grpBoxDispWaveform.Text = "Display Waveform";
            // 
            // tbtPwrtestinggrid
            // 
            this.tbtPwrtestinggrid.AutoScroll = true;
            this.tbtPwrtestinggrid.Location = new System.Drawing.Point(415, 19);
            this.tbtPwrtestinggrid.Name = "tbtPwrtestinggrid";
            this.tbtPwrtestinggrid.Size = new System.Drawing.Size(75, 414);
            this.tbtPwrtestinggrid.TabIndex = 18;
            this.tbtPwrtestinggrid.Visible = false;
            // 
            // PDPopUpStatusUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(512, 540);
            this.Controls.Add(this.chkBoxEnableWavefom);
            this.Controls.Add(this.grpBoxDispWaveform);
            this.Controls.Add(this.grpBoxStatusUpdate);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "PDPopUpStatusUpdate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.pnlUpdateTimerImage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlTimerUpdate.ResumeLayout(false);
            this.pnlTimerUpdate.PerformLayout();
            this.grpBoxStatusUpdate.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private class MyGridImageEditControlpopup : DevComponents.DotNetBar.SuperGrid.GridImageEditControl
        {
            public MyGridImageEditControlpopup(System.Windows.Forms.ImageList imageList, DevComponents.DotNetBar.SuperGrid.ImageSizeMode sizeMode)
            {
                ImageList = imageList;
                ImageSizeMode = sizeMode;
            }
        }
        #endregion
    }
}
