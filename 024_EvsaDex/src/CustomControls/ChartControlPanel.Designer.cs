using EvsaDex.Properties;

namespace EvsaDex.CustomControls
{
    partial class ChartControlPanel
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

        private System.Windows.Forms.TableLayoutPanel tableLayoutTopPanel;
        private CustomTableLayoutPanel tableLayoutWaveformMovePanel;
        private System.Windows.Forms.Button BtnReduceCurrentChartAreas;
        private System.Windows.Forms.Button BtnExpandCurrentChartAreas;
        private System.Windows.Forms.Button BtnMoveDownCurrentChartArea;
        private System.Windows.Forms.Button BtnMoveUpCurrentChartArea;
        private CustomTableLayoutPanel tableLayoutPanelPlayResume;
        private System.Windows.Forms.Button BtnFitCurrentChartArea;
        private CustomTableLayoutPanel customTableLayoutPanel3;
        private CustomTableLayoutPanel tableLayoutZoom;
        private System.Windows.Forms.CheckBox ChkBtnZoom;
        private System.Windows.Forms.CheckBox ChkLiveUpdate;
        private System.Windows.Forms.CheckBox ChkMarker;
        private System.Windows.Forms.CheckBox ChkBtnZoomOut;
        private CustomTableLayoutPanel tableLayoutSaveOpen;
        private System.Windows.Forms.Button BtnPlay;
        private System.Windows.Forms.CheckBox ChkNone;
        private CustomTableLayoutPanel tableLayoutMerge;
        private System.Windows.Forms.Button BtnUnMerge;
        private System.Windows.Forms.Button BtnMerge;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.Button btnSave;
        private CustomTableLayoutPanel tableLayoutPan;
        private System.Windows.Forms.CheckBox ChkPan;
        private DevComponents.DotNetBar.SuperTooltip ControlPanelToolTip;
       
        private CustomTableLayoutPanel customTableLayoutPanel1;
        private System.Windows.Forms.Button btnHoriZoomOut;
        private System.Windows.Forms.Button btnHoriZoomin;
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartControlPanel));
            this.tableLayoutTopPanel = new System.Windows.Forms.TableLayoutPanel();
            this.ChkMarker = new System.Windows.Forms.CheckBox();
            this.ControlPanelToolTip = new DevComponents.DotNetBar.SuperTooltip();
            this.customTableLayoutPanel1 = new EvsaDex.CustomControls.CustomTableLayoutPanel();
            this.btnHoriZoomOut = new System.Windows.Forms.Button();
            this.btnHoriZoomin = new System.Windows.Forms.Button();
            this.tableLayoutZoom = new EvsaDex.CustomControls.CustomTableLayoutPanel();
            this.ChkBtnZoomOut = new System.Windows.Forms.CheckBox();
            this.ChkBtnZoom = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanelPlayResume = new EvsaDex.CustomControls.CustomTableLayoutPanel();
            this.BtnPlay = new System.Windows.Forms.Button();
            this.ChkLiveUpdate = new System.Windows.Forms.CheckBox();
            this.tableLayoutSaveOpen = new EvsaDex.CustomControls.CustomTableLayoutPanel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnLoad = new System.Windows.Forms.Button();
            this.customTableLayoutPanel3 = new EvsaDex.CustomControls.CustomTableLayoutPanel();
            this.BtnFitCurrentChartArea = new System.Windows.Forms.Button();
            this.tableLayoutPan = new EvsaDex.CustomControls.CustomTableLayoutPanel();
            this.ChkPan = new System.Windows.Forms.CheckBox();
            this.ChkNone = new System.Windows.Forms.CheckBox();
            this.tableLayoutWaveformMovePanel = new EvsaDex.CustomControls.CustomTableLayoutPanel();
            this.BtnReduceCurrentChartAreas = new System.Windows.Forms.Button();
            this.BtnExpandCurrentChartAreas = new System.Windows.Forms.Button();
            this.BtnMoveDownCurrentChartArea = new System.Windows.Forms.Button();
            this.BtnMoveUpCurrentChartArea = new System.Windows.Forms.Button();
            this.tableLayoutMerge = new EvsaDex.CustomControls.CustomTableLayoutPanel();
            this.BtnUnMerge = new System.Windows.Forms.Button();
            this.BtnMerge = new System.Windows.Forms.Button();
            this.tableLayoutTopPanel.SuspendLayout();
            this.customTableLayoutPanel1.SuspendLayout();
            this.tableLayoutZoom.SuspendLayout();
            this.tableLayoutPanelPlayResume.SuspendLayout();
            this.tableLayoutSaveOpen.SuspendLayout();
            this.customTableLayoutPanel3.SuspendLayout();
            this.tableLayoutPan.SuspendLayout();
            this.tableLayoutWaveformMovePanel.SuspendLayout();
            this.tableLayoutMerge.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutTopPanel
            // 
            this.tableLayoutTopPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)); 
            this.tableLayoutTopPanel.ColumnCount = 1;
            this.tableLayoutTopPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutTopPanel.Controls.Add(this.customTableLayoutPanel1, 0, 8);
            this.tableLayoutTopPanel.Controls.Add(this.tableLayoutZoom, 0, 4);
            this.tableLayoutTopPanel.Controls.Add(this.tableLayoutPanelPlayResume, 0, 0);
            this.tableLayoutTopPanel.Controls.Add(this.tableLayoutSaveOpen, 0, 1);
            this.tableLayoutTopPanel.Controls.Add(this.customTableLayoutPanel3, 0, 5);
            this.tableLayoutTopPanel.Controls.Add(this.tableLayoutPan, 0, 2);
            this.tableLayoutTopPanel.Controls.Add(this.tableLayoutWaveformMovePanel, 0, 3);
            this.tableLayoutTopPanel.Controls.Add(this.ChkMarker, 0, 6);
            this.tableLayoutTopPanel.Controls.Add(this.tableLayoutMerge, 0, 7);
            this.tableLayoutTopPanel.Location = new System.Drawing.Point(0, 2);
            this.tableLayoutTopPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutTopPanel.Name = "tableLayoutTopPanel";
            this.tableLayoutTopPanel.RowCount = 9;
            this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 73F));
            this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutTopPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutTopPanel.Size = new System.Drawing.Size(79, 370);
            this.tableLayoutTopPanel.TabIndex = 7;
            // 
            // ChkMarker
            // 
            this.ChkMarker.Appearance = System.Windows.Forms.Appearance.Button;
            this.ChkMarker.AutoSize = true;
            this.ChkMarker.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ChkMarker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ChkMarker.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkMarker.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.ChkMarker.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkMarker.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkMarker.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ChkMarker.Font = new System.Drawing.Font("Agency FB", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ChkMarker.ForeColor = System.Drawing.Color.White;
            this.ChkMarker.Image = global::EvsaDex.Properties.Resources.Marker;
            this.ChkMarker.Location = new System.Drawing.Point(3, 264);
            this.ChkMarker.Name = "ChkMarker";
            this.ChkMarker.Size = new System.Drawing.Size(73, 31);
            this.ChkMarker.TabIndex = 19;
            this.ChkMarker.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ChkMarker.UseVisualStyleBackColor = true;
            this.ChkMarker.CheckedChanged += new System.EventHandler(this.ChkMarker_CheckedChanged);
            // 
            // ControlPanelToolTip
            // 
            this.ControlPanelToolTip.DefaultTooltipSettings = new DevComponents.DotNetBar.SuperTooltipInfo("", "", "", null, null, DevComponents.DotNetBar.eTooltipColor.Office2003);
            this.ControlPanelToolTip.LicenseKey = "00000000-0000-0000-0000-000000000000";
            // 
            // customTableLayoutPanel1
            // 
            this.customTableLayoutPanel1.ColumnCount = 2;
            this.customTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.customTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.customTableLayoutPanel1.Controls.Add(this.btnHoriZoomOut, 0, 0);
            this.customTableLayoutPanel1.Controls.Add(this.btnHoriZoomin, 0, 0);
            this.customTableLayoutPanel1.DrawBottom = true;
            this.customTableLayoutPanel1.DrawLeft = true;
            this.customTableLayoutPanel1.DrawRight = true;
            this.customTableLayoutPanel1.DrawTop = true;
            this.customTableLayoutPanel1.Location = new System.Drawing.Point(3, 338);
            this.customTableLayoutPanel1.Name = "customTableLayoutPanel1";
            this.customTableLayoutPanel1.RowCount = 1;
            this.customTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.customTableLayoutPanel1.Size = new System.Drawing.Size(73, 29);
            this.customTableLayoutPanel1.TabIndex = 24;
            this.customTableLayoutPanel1.Visible = false;
            // 
            // btnHoriZoomOut
            // 
            this.btnHoriZoomOut.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnHoriZoomOut.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnHoriZoomOut.FlatAppearance.BorderSize = 0;
            this.btnHoriZoomOut.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.btnHoriZoomOut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnHoriZoomOut.Image = global::EvsaDex.Properties.Resources.horizontalZoomOut_Disable_24;
            this.btnHoriZoomOut.Location = new System.Drawing.Point(39, 3);
            this.btnHoriZoomOut.Name = "btnHoriZoomOut";
            this.btnHoriZoomOut.Size = new System.Drawing.Size(31, 23);
            this.btnHoriZoomOut.TabIndex = 6;
            this.btnHoriZoomOut.Text = "-";
            this.btnHoriZoomOut.UseVisualStyleBackColor = true;
            this.btnHoriZoomOut.Visible = false;
            this.btnHoriZoomOut.Click += new System.EventHandler(this.btnHoriZoomOut_Click);
            // 
            // btnHoriZoomin
            // 
            this.btnHoriZoomin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnHoriZoomin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnHoriZoomin.FlatAppearance.BorderSize = 0;
            this.btnHoriZoomin.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.btnHoriZoomin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnHoriZoomin.Image = global::EvsaDex.Properties.Resources.Horizontalzoomin_Disable_24;
            this.btnHoriZoomin.Location = new System.Drawing.Point(3, 3);
            this.btnHoriZoomin.Name = "btnHoriZoomin";
            this.btnHoriZoomin.Size = new System.Drawing.Size(30, 23);
            this.btnHoriZoomin.TabIndex = 5;
            this.btnHoriZoomin.Text = "-";
            this.btnHoriZoomin.UseVisualStyleBackColor = true;
            this.btnHoriZoomin.Visible = false;
            this.btnHoriZoomin.Click += new System.EventHandler(this.btnHoriZoomin_Click);
            // 
            // tableLayoutZoom
            // 
            this.tableLayoutZoom.ColumnCount = 2;
            this.tableLayoutZoom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutZoom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutZoom.Controls.Add(this.ChkBtnZoomOut, 0, 0);
            this.tableLayoutZoom.Controls.Add(this.ChkBtnZoom, 0, 0);
            this.tableLayoutZoom.DrawBottom = true;
            this.tableLayoutZoom.DrawLeft = true;
            this.tableLayoutZoom.DrawRight = true;
            this.tableLayoutZoom.DrawTop = true;
            this.tableLayoutZoom.Location = new System.Drawing.Point(3, 187);
            this.tableLayoutZoom.Name = "tableLayoutZoom";
            this.tableLayoutZoom.RowCount = 1;
            this.tableLayoutZoom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutZoom.Size = new System.Drawing.Size(68, 27);
            this.tableLayoutZoom.TabIndex = 12;
            // 
            // ChkBtnZoomOut
            // 
            this.ChkBtnZoomOut.Appearance = System.Windows.Forms.Appearance.Button;
            this.ChkBtnZoomOut.AutoCheck = false;
            this.ChkBtnZoomOut.AutoSize = true;
            this.ChkBtnZoomOut.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ChkBtnZoomOut.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ChkBtnZoomOut.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.ChkBtnZoomOut.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.ChkBtnZoomOut.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkBtnZoomOut.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkBtnZoomOut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ChkBtnZoomOut.Font = new System.Drawing.Font("Agency FB", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ChkBtnZoomOut.ForeColor = System.Drawing.Color.White;
            this.ChkBtnZoomOut.Image = global::EvsaDex.Properties.Resources.zoom_out;
            this.ChkBtnZoomOut.Location = new System.Drawing.Point(37, 3);
            this.ChkBtnZoomOut.Name = "ChkBtnZoomOut";
            this.ChkBtnZoomOut.Size = new System.Drawing.Size(28, 21);
            this.ChkBtnZoomOut.TabIndex = 6;
            this.ChkBtnZoomOut.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ChkBtnZoomOut.UseVisualStyleBackColor = true;
            this.ChkBtnZoomOut.CheckedChanged += new System.EventHandler(this.ChkBtnZoomOut_CheckedChanged);
            this.ChkBtnZoomOut.Click += new System.EventHandler(this.ChkBtnZoomOut_Click);
            // 
            // ChkBtnZoom
            // 
            this.ChkBtnZoom.Appearance = System.Windows.Forms.Appearance.Button;
            this.ChkBtnZoom.AutoCheck = false;
            this.ChkBtnZoom.AutoSize = true;
            this.ChkBtnZoom.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ChkBtnZoom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ChkBtnZoom.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.ChkBtnZoom.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.ChkBtnZoom.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkBtnZoom.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkBtnZoom.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ChkBtnZoom.Font = new System.Drawing.Font("Agency FB", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ChkBtnZoom.ForeColor = System.Drawing.Color.White;
            this.ChkBtnZoom.Image = global::EvsaDex.Properties.Resources.zoom_in;
            this.ChkBtnZoom.Location = new System.Drawing.Point(3, 3);
            this.ChkBtnZoom.Name = "ChkBtnZoom";
            this.ChkBtnZoom.Size = new System.Drawing.Size(28, 21);
            this.ChkBtnZoom.TabIndex = 5;
            this.ChkBtnZoom.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ChkBtnZoom.UseVisualStyleBackColor = true;
            this.ChkBtnZoom.Click += new System.EventHandler(this.ChkBtnZoom_Click);
            // 
            // tableLayoutPanelPlayResume
            // 
            this.tableLayoutPanelPlayResume.ColumnCount = 2;
            this.tableLayoutPanelPlayResume.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelPlayResume.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelPlayResume.Controls.Add(this.BtnPlay, 0, 0);
            this.tableLayoutPanelPlayResume.Controls.Add(this.ChkLiveUpdate, 1, 0);
            this.tableLayoutPanelPlayResume.DrawBottom = true;
            this.tableLayoutPanelPlayResume.DrawLeft = true;
            this.tableLayoutPanelPlayResume.DrawRight = true;
            this.tableLayoutPanelPlayResume.DrawTop = true;
            this.tableLayoutPanelPlayResume.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelPlayResume.Name = "tableLayoutPanelPlayResume";
            this.tableLayoutPanelPlayResume.RowCount = 1;
            this.tableLayoutPanelPlayResume.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelPlayResume.Size = new System.Drawing.Size(73, 25);
            this.tableLayoutPanelPlayResume.TabIndex = 13;
            // 
            // BtnPlay
            // 
            this.BtnPlay.AutoSize = true;
            this.BtnPlay.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BtnPlay.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.BtnPlay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BtnPlay.FlatAppearance.BorderSize = 0;
            this.BtnPlay.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnPlay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnPlay.Image = global::EvsaDex.Properties.Resources.play_enabled;
            this.BtnPlay.Location = new System.Drawing.Point(3, 3);
            this.BtnPlay.Name = "BtnPlay";
            this.BtnPlay.Size = new System.Drawing.Size(30, 19);
            this.BtnPlay.TabIndex = 5;
            this.BtnPlay.UseVisualStyleBackColor = true;
            this.BtnPlay.Click += new System.EventHandler(this.BtnPlay_Click);
            // 
            // ChkLiveUpdate
            // 
            this.ChkLiveUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); this.ChkLiveUpdate.Appearance = System.Windows.Forms.Appearance.Button;
            this.ChkLiveUpdate.AutoSize = true;
            this.ChkLiveUpdate.Checked = true;
            this.ChkLiveUpdate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ChkLiveUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ChkLiveUpdate.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkLiveUpdate.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.ChkLiveUpdate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkLiveUpdate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkLiveUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ChkLiveUpdate.Font = new System.Drawing.Font("Agency FB", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ChkLiveUpdate.ForeColor = System.Drawing.Color.White;
            this.ChkLiveUpdate.Image = ((System.Drawing.Image)(resources.GetObject("ChkLiveUpdate.Image")));
            this.ChkLiveUpdate.Location = new System.Drawing.Point(39, 3);
            this.ChkLiveUpdate.Name = "ChkLiveUpdate";
            this.ChkLiveUpdate.Size = new System.Drawing.Size(31, 19);
            this.ChkLiveUpdate.TabIndex = 17;
            this.ChkLiveUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ChkLiveUpdate.UseVisualStyleBackColor = true;
            this.ChkLiveUpdate.CheckedChanged += new System.EventHandler(this.ChkLiveUpdate_CheckedChanged);
            // 
            // tableLayoutSaveOpen
            // 
            this.tableLayoutSaveOpen.ColumnCount = 2;
            this.tableLayoutSaveOpen.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutSaveOpen.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutSaveOpen.Controls.Add(this.btnSave, 0, 0);
            this.tableLayoutSaveOpen.Controls.Add(this.btnLoad, 1, 0);
            this.tableLayoutSaveOpen.DrawBottom = true;
            this.tableLayoutSaveOpen.DrawLeft = true;
            this.tableLayoutSaveOpen.DrawRight = true;
            this.tableLayoutSaveOpen.DrawTop = true;
            this.tableLayoutSaveOpen.Location = new System.Drawing.Point(3, 40);
            this.tableLayoutSaveOpen.Name = "tableLayoutSaveOpen";
            this.tableLayoutSaveOpen.RowCount = 1;
            this.tableLayoutSaveOpen.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutSaveOpen.Size = new System.Drawing.Size(73, 28);
            this.tableLayoutSaveOpen.TabIndex = 22;
            // 
            // btnSave
            // 
            this.btnSave.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSave.BackColor = System.Drawing.Color.Transparent;
            this.btnSave.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnSave.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnSave.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnSave.FlatAppearance.BorderSize = 0;
            this.btnSave.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Blue;
            this.btnSave.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSave.Image = global::EvsaDex.Properties.Resources.Save;
            this.btnSave.Location = new System.Drawing.Point(0, 0);
            this.btnSave.Margin = new System.Windows.Forms.Padding(0);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(36, 28);
            this.btnSave.TabIndex = 0;
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnLoad
            // 
            this.btnLoad.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnLoad.BackColor = System.Drawing.Color.Transparent;
            this.btnLoad.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnLoad.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnLoad.FlatAppearance.BorderSize = 0;
            this.btnLoad.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Blue;
            this.btnLoad.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.btnLoad.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLoad.Image = global::EvsaDex.Properties.Resources.Load;
            this.btnLoad.Location = new System.Drawing.Point(38, 2);
            this.btnLoad.Margin = new System.Windows.Forms.Padding(2);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(33, 24);
            this.btnLoad.TabIndex = 1;
            this.btnLoad.UseVisualStyleBackColor = false;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // customTableLayoutPanel3
            // 
            this.customTableLayoutPanel3.ColumnCount = 1;
            this.customTableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.customTableLayoutPanel3.Controls.Add(this.BtnFitCurrentChartArea, 0, 0);
            this.customTableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.customTableLayoutPanel3.DrawBottom = false;
            this.customTableLayoutPanel3.DrawLeft = false;
            this.customTableLayoutPanel3.DrawRight = false;
            this.customTableLayoutPanel3.DrawTop = false;
            this.customTableLayoutPanel3.Location = new System.Drawing.Point(3, 224);
            this.customTableLayoutPanel3.Name = "customTableLayoutPanel3";
            this.customTableLayoutPanel3.RowCount = 1;
            this.customTableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.customTableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.customTableLayoutPanel3.Size = new System.Drawing.Size(73, 34);
            this.customTableLayoutPanel3.TabIndex = 15;
            // 
            // BtnFitCurrentChartArea
            // 
            this.BtnFitCurrentChartArea.BackColor = System.Drawing.Color.Transparent;
            this.BtnFitCurrentChartArea.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtnFitCurrentChartArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BtnFitCurrentChartArea.FlatAppearance.BorderSize = 0;
            this.BtnFitCurrentChartArea.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnFitCurrentChartArea.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnFitCurrentChartArea.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnFitCurrentChartArea.Image = global::EvsaDex.Properties.Resources.Fit_vertical_24;
            this.BtnFitCurrentChartArea.Location = new System.Drawing.Point(3, 3);
            this.BtnFitCurrentChartArea.Name = "BtnFitCurrentChartArea";
            this.BtnFitCurrentChartArea.Size = new System.Drawing.Size(67, 28);
            this.BtnFitCurrentChartArea.TabIndex = 11;
            this.BtnFitCurrentChartArea.UseVisualStyleBackColor = false;
            this.BtnFitCurrentChartArea.Click += new System.EventHandler(this.BtnFitCurrentChartArea_Click);
            // 
            // tableLayoutPan
            // 
            this.tableLayoutPan.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPan.ColumnCount = 2;
            this.tableLayoutPan.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPan.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPan.Controls.Add(this.ChkPan, 0, 0);
            this.tableLayoutPan.Controls.Add(this.ChkNone, 1, 0);
            this.tableLayoutPan.DrawBottom = true;
            this.tableLayoutPan.DrawLeft = true;
            this.tableLayoutPan.DrawRight = true;
            this.tableLayoutPan.DrawTop = true;
            this.tableLayoutPan.Location = new System.Drawing.Point(2, 76);
            this.tableLayoutPan.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPan.Name = "tableLayoutPan";
            this.tableLayoutPan.RowCount = 1;
            this.tableLayoutPan.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPan.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPan.Size = new System.Drawing.Size(74, 32);
            this.tableLayoutPan.TabIndex = 23;
            // 
            // ChkPan
            // 
            this.ChkPan.Appearance = System.Windows.Forms.Appearance.Button;
            this.ChkPan.AutoCheck = false;
            this.ChkPan.AutoSize = true;
            this.ChkPan.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ChkPan.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ChkPan.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkPan.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.ChkPan.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkPan.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkPan.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ChkPan.Font = new System.Drawing.Font("Agency FB", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ChkPan.ForeColor = System.Drawing.Color.White;
            this.ChkPan.Image = global::EvsaDex.Properties.Resources.hand_filled_24;
            this.ChkPan.Location = new System.Drawing.Point(3, 3);
            this.ChkPan.Name = "ChkPan";
            this.ChkPan.Size = new System.Drawing.Size(31, 26);
            this.ChkPan.TabIndex = 2;
            this.ChkPan.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ChkPan.UseVisualStyleBackColor = true;
            this.ChkPan.Click += new System.EventHandler(this.ChkPan_Click);
            // 
            // ChkNone
            // 
            this.ChkNone.Appearance = System.Windows.Forms.Appearance.Button;
            this.ChkNone.AutoCheck = false;
            this.ChkNone.AutoSize = true;
            this.ChkNone.Checked = true;
            this.ChkNone.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ChkNone.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ChkNone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ChkNone.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkNone.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.ChkNone.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkNone.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ChkNone.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ChkNone.Font = new System.Drawing.Font("Agency FB", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ChkNone.ForeColor = System.Drawing.Color.White;
            this.ChkNone.Image = global::EvsaDex.Properties.Resources.cursor_selected;
            this.ChkNone.Location = new System.Drawing.Point(40, 3);
            this.ChkNone.Name = "ChkNone";
            this.ChkNone.Size = new System.Drawing.Size(31, 26);
            this.ChkNone.TabIndex = 17;
            this.ChkNone.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ChkNone.UseVisualStyleBackColor = true;
            this.ChkNone.Click += new System.EventHandler(this.ChkNone_Click);
            // 
            // tableLayoutWaveformMovePanel
            // 
            this.tableLayoutWaveformMovePanel.ColumnCount = 2;
            this.tableLayoutWaveformMovePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutWaveformMovePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutWaveformMovePanel.Controls.Add(this.BtnReduceCurrentChartAreas, 1, 1);
            this.tableLayoutWaveformMovePanel.Controls.Add(this.BtnExpandCurrentChartAreas, 1, 0);
            this.tableLayoutWaveformMovePanel.Controls.Add(this.BtnMoveDownCurrentChartArea, 0, 1);
            this.tableLayoutWaveformMovePanel.Controls.Add(this.BtnMoveUpCurrentChartArea, 0, 0);
            this.tableLayoutWaveformMovePanel.DrawBottom = true;
            this.tableLayoutWaveformMovePanel.DrawLeft = true;
            this.tableLayoutWaveformMovePanel.DrawRight = true;
            this.tableLayoutWaveformMovePanel.DrawTop = true;
            this.tableLayoutWaveformMovePanel.Location = new System.Drawing.Point(3, 114);
            this.tableLayoutWaveformMovePanel.Name = "tableLayoutWaveformMovePanel";
            this.tableLayoutWaveformMovePanel.RowCount = 2;
            this.tableLayoutWaveformMovePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutWaveformMovePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutWaveformMovePanel.Size = new System.Drawing.Size(73, 67);
            this.tableLayoutWaveformMovePanel.TabIndex = 0;
            // 
            // BtnReduceCurrentChartAreas
            // 
            this.BtnReduceCurrentChartAreas.BackColor = System.Drawing.Color.Transparent;
            this.BtnReduceCurrentChartAreas.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtnReduceCurrentChartAreas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BtnReduceCurrentChartAreas.FlatAppearance.BorderSize = 0;
            this.BtnReduceCurrentChartAreas.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnReduceCurrentChartAreas.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnReduceCurrentChartAreas.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnReduceCurrentChartAreas.Image = global::EvsaDex.Properties.Resources.Compress_Disable_16;
            this.BtnReduceCurrentChartAreas.Location = new System.Drawing.Point(39, 40);
            this.BtnReduceCurrentChartAreas.Name = "BtnReduceCurrentChartAreas";
            this.BtnReduceCurrentChartAreas.Size = new System.Drawing.Size(31, 31);
            this.BtnReduceCurrentChartAreas.TabIndex = 10;
            this.BtnReduceCurrentChartAreas.UseVisualStyleBackColor = false;
            this.BtnReduceCurrentChartAreas.Click += new System.EventHandler(this.BtnReduceCurrentChartAreas_Click);
            // 
            // BtnExpandCurrentChartAreas
            // 
            this.BtnExpandCurrentChartAreas.BackColor = System.Drawing.Color.Transparent;
            this.BtnExpandCurrentChartAreas.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtnExpandCurrentChartAreas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BtnExpandCurrentChartAreas.FlatAppearance.BorderSize = 0;
            this.BtnExpandCurrentChartAreas.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnExpandCurrentChartAreas.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnExpandCurrentChartAreas.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnExpandCurrentChartAreas.Image = global::EvsaDex.Properties.Resources.Expand_Disable_16;
            this.BtnExpandCurrentChartAreas.Location = new System.Drawing.Point(39, 3);
            this.BtnExpandCurrentChartAreas.Name = "BtnExpandCurrentChartAreas";
            this.BtnExpandCurrentChartAreas.Size = new System.Drawing.Size(31, 31);
            this.BtnExpandCurrentChartAreas.TabIndex = 9;
            this.BtnExpandCurrentChartAreas.UseVisualStyleBackColor = false;
            this.BtnExpandCurrentChartAreas.Click += new System.EventHandler(this.BtnExpandCurrentChartAreas_Click);
            // 
            // BtnMoveDownCurrentChartArea
            // 
            this.BtnMoveDownCurrentChartArea.BackColor = System.Drawing.Color.Transparent;
            this.BtnMoveDownCurrentChartArea.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtnMoveDownCurrentChartArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BtnMoveDownCurrentChartArea.FlatAppearance.BorderSize = 0;
            this.BtnMoveDownCurrentChartArea.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnMoveDownCurrentChartArea.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnMoveDownCurrentChartArea.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnMoveDownCurrentChartArea.Image = global::EvsaDex.Properties.Resources.sort_down_Disable_24;
            this.BtnMoveDownCurrentChartArea.Location = new System.Drawing.Point(3, 40);
            this.BtnMoveDownCurrentChartArea.Name = "BtnMoveDownCurrentChartArea";
            this.BtnMoveDownCurrentChartArea.Size = new System.Drawing.Size(30, 31);
            this.BtnMoveDownCurrentChartArea.TabIndex = 10;
            this.BtnMoveDownCurrentChartArea.UseVisualStyleBackColor = false;
            this.BtnMoveDownCurrentChartArea.Click += new System.EventHandler(this.BtnMoveDownCurrentChartArea_Click);
            // 
            // BtnMoveUpCurrentChartArea
            // 
            this.BtnMoveUpCurrentChartArea.BackColor = System.Drawing.Color.Transparent;
            this.BtnMoveUpCurrentChartArea.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtnMoveUpCurrentChartArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BtnMoveUpCurrentChartArea.FlatAppearance.BorderSize = 0;
            this.BtnMoveUpCurrentChartArea.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnMoveUpCurrentChartArea.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnMoveUpCurrentChartArea.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnMoveUpCurrentChartArea.Image = global::EvsaDex.Properties.Resources.sort_up_Disable_24;
            this.BtnMoveUpCurrentChartArea.Location = new System.Drawing.Point(3, 3);
            this.BtnMoveUpCurrentChartArea.Name = "BtnMoveUpCurrentChartArea";
            this.BtnMoveUpCurrentChartArea.Size = new System.Drawing.Size(30, 31);
            this.BtnMoveUpCurrentChartArea.TabIndex = 10;
            this.BtnMoveUpCurrentChartArea.UseVisualStyleBackColor = false;
            this.BtnMoveUpCurrentChartArea.Click += new System.EventHandler(this.BtnMoveUpCurrentChartArea_Click);
            // 
            // tableLayoutMerge
            // 
            this.tableLayoutMerge.ColumnCount = 2;
            this.tableLayoutMerge.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutMerge.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutMerge.Controls.Add(this.BtnUnMerge, 0, 0);
            this.tableLayoutMerge.Controls.Add(this.BtnMerge, 0, 0);
            this.tableLayoutMerge.DrawBottom = true;
            this.tableLayoutMerge.DrawLeft = true;
            this.tableLayoutMerge.DrawRight = true;
            this.tableLayoutMerge.DrawTop = true;
            this.tableLayoutMerge.Location = new System.Drawing.Point(3, 301);
            this.tableLayoutMerge.Name = "tableLayoutMerge";
            this.tableLayoutMerge.RowCount = 1;
            this.tableLayoutMerge.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutMerge.Size = new System.Drawing.Size(73, 29);
            this.tableLayoutMerge.TabIndex = 21;
            // 
            // BtnUnMerge
            // 
            this.BtnUnMerge.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtnUnMerge.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BtnUnMerge.FlatAppearance.BorderSize = 0;
            this.BtnUnMerge.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnUnMerge.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnUnMerge.Image = global::EvsaDex.Properties.Resources.split;
            this.BtnUnMerge.Location = new System.Drawing.Point(39, 3);
            this.BtnUnMerge.Name = "BtnUnMerge";
            this.BtnUnMerge.Size = new System.Drawing.Size(31, 23);
            this.BtnUnMerge.TabIndex = 6;
            this.BtnUnMerge.Text = "-";
            this.BtnUnMerge.UseVisualStyleBackColor = true;
            this.BtnUnMerge.Click += new System.EventHandler(this.BtnUnMerge_Click);
            // 
            // BtnMerge
            // 
            this.BtnMerge.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtnMerge.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BtnMerge.FlatAppearance.BorderSize = 0;
            this.BtnMerge.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.BtnMerge.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BtnMerge.Image = global::EvsaDex.Properties.Resources.Merge;
            this.BtnMerge.Location = new System.Drawing.Point(3, 3);
            this.BtnMerge.Name = "BtnMerge";
            this.BtnMerge.Size = new System.Drawing.Size(30, 23);
            this.BtnMerge.TabIndex = 5;
            this.BtnMerge.Text = "-";
            this.BtnMerge.UseVisualStyleBackColor = true;
            this.BtnMerge.Click += new System.EventHandler(this.BtnMerge_Click);
            //
            // ChartControlPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.Controls.Add(this.tableLayoutTopPanel);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "ChartControlPanel";
            this.Size = new System.Drawing.Size(80, 378);
            this.tableLayoutTopPanel.ResumeLayout(false);
            this.tableLayoutTopPanel.PerformLayout();
            this.customTableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutZoom.ResumeLayout(false);
            this.tableLayoutZoom.PerformLayout();
            this.tableLayoutPanelPlayResume.ResumeLayout(false);
            this.tableLayoutPanelPlayResume.PerformLayout();
            this.tableLayoutSaveOpen.ResumeLayout(false);
            this.customTableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPan.ResumeLayout(false);
            this.tableLayoutPan.PerformLayout();
            this.tableLayoutWaveformMovePanel.ResumeLayout(false);
            this.tableLayoutMerge.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
