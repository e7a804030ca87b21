using System.Windows.Forms;

namespace EDIDEmulator
{
    partial class SCDCS_Control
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
            this.LayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label26 = new System.Windows.Forms.Label();
            this.ByteInfoGrid = new DevComponents.DotNetBar.SuperGrid.SuperGridControl();
            this.gridColumn1 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.gridColumn2 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.gridColumn3 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.gridColumn4 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.gridColumn5 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.gridColumn6 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.gridColumn7 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.gridColumn8 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.gridColumn9 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.tabSCDCSFields = new System.Windows.Forms.TableLayoutPanel();
            this.txtBoxHardwareMajorRevision = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label24 = new System.Windows.Forms.Label();
            this.txtBoxHardwareMinorRevision = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label23 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.txtBoxCharacterErrorCountCheckSum = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label21 = new System.Windows.Forms.Label();
            this.txtBoxManufacturerSpecific = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label20 = new System.Windows.Forms.Label();
            this.txtBoxSWMinorVersion = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label19 = new System.Windows.Forms.Label();
            this.txtBoxSWMajorVersion = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label18 = new System.Windows.Forms.Label();
            this.txtBoxDeviceIDString = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label17 = new System.Windows.Forms.Label();
            this.txtBoxManufacturerOUI = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.txtBoxReadRequestDelay = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.txtBoxChannelTwoErrorCount = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label11 = new System.Windows.Forms.Label();
            this.txtBoxChannelOneErrorCount = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label10 = new System.Windows.Forms.Label();
            this.txtBoxChannelZeroErrorCount = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label9 = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.chkBoxCh2_Locked = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxCh1_Locked = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxCh0_Locked = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxClock_Detected = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.label8 = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.chkBoxRR_Enable = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.label7 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.chkBoxScramblingStatus = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.label6 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.chkBoxScrambling_Enable = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxTMDS_Bit_Clock_Ratio = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtBoxSourceVersion = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtBoxSinkVersion = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkBoxStatus_Update = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxCED_Update = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxRR_Test = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.chkBoxTestReadRequest = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.panel6 = new System.Windows.Forms.Panel();
            this.btnCancel = new DevComponents.DotNetBar.ButtonX();
            this.btnApply = new DevComponents.DotNetBar.ButtonX();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.grpHotPlug = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.tabHotPlug = new System.Windows.Forms.TableLayoutPanel();
            this.grpSCDCSReadWrite = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.tabSCDCSread_write = new System.Windows.Forms.TableLayoutPanel();
            this.grpModeSelect = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.tabSCDCSModeSelect = new System.Windows.Forms.TableLayoutPanel();
            this.tabPanStatus = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.LayoutPanel.SuspendLayout();
            this.tabSCDCSFields.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel6.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.grpHotPlug.SuspendLayout();
            this.grpSCDCSReadWrite.SuspendLayout();
            this.grpModeSelect.SuspendLayout();
            this.tabPanStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // LayoutPanel
            // 
            this.LayoutPanel.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.OutsetDouble;
            this.LayoutPanel.ColumnCount = 2;
            this.LayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 486F));
            this.LayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 424F));
            this.LayoutPanel.Controls.Add(this.label26, 1, 1);
            this.LayoutPanel.Controls.Add(this.ByteInfoGrid, 1, 2);
            this.LayoutPanel.Controls.Add(this.tabSCDCSFields, 0, 2);
            this.LayoutPanel.Controls.Add(this.tableLayoutPanel1, 1, 0);
            this.LayoutPanel.Controls.Add(this.tabPanStatus, 0, 0);
            this.LayoutPanel.Controls.Add(this.label25, 0, 1);
            this.LayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.LayoutPanel.Name = "LayoutPanel";
            this.LayoutPanel.RowCount = 3;
            this.LayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 82F));
            this.LayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.LayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.LayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.LayoutPanel.Size = new System.Drawing.Size(910, 483);
            this.LayoutPanel.TabIndex = 4;
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label26.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label26.Location = new System.Drawing.Point(495, 88);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(418, 22);
            this.label26.TabIndex = 16;
            this.label26.Text = "Byte Information Grid";
            this.label26.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // ByteInfoGrid
            // 
            this.ByteInfoGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // ByteInfoGrid.PrimaryGrid
            // 
            this.ByteInfoGrid.FilterExprColors.SysFunction = System.Drawing.Color.DarkRed;
            this.ByteInfoGrid.LicenseKey = "YOUR-SUPERGRID-LICENSE-KEY";
            this.ByteInfoGrid.Location = new System.Drawing.Point(492, 113);
            this.ByteInfoGrid.Margin = new System.Windows.Forms.Padding(0);
            this.ByteInfoGrid.Name = "ByteInfoGrid";
            this.ByteInfoGrid.PrimaryGrid.AllowRowInsert = true;
            this.ByteInfoGrid.PrimaryGrid.ColumnHeaderClickBehavior = DevComponents.DotNetBar.SuperGrid.ColumnHeaderClickBehavior.None;
            this.ByteInfoGrid.PrimaryGrid.Columns.Add(this.gridColumn1);
            this.ByteInfoGrid.PrimaryGrid.Columns.Add(this.gridColumn2);
            this.ByteInfoGrid.PrimaryGrid.Columns.Add(this.gridColumn3);
            this.ByteInfoGrid.PrimaryGrid.Columns.Add(this.gridColumn4);
            this.ByteInfoGrid.PrimaryGrid.Columns.Add(this.gridColumn5);
            this.ByteInfoGrid.PrimaryGrid.Columns.Add(this.gridColumn6);
            this.ByteInfoGrid.PrimaryGrid.Columns.Add(this.gridColumn7);
            this.ByteInfoGrid.PrimaryGrid.Columns.Add(this.gridColumn8);
            this.ByteInfoGrid.PrimaryGrid.Columns.Add(this.gridColumn9);
            this.ByteInfoGrid.PrimaryGrid.DefaultVisualStyles.CellStyles.Default.Alignment = DevComponents.DotNetBar.SuperGrid.Style.Alignment.MiddleCenter;
            this.ByteInfoGrid.PrimaryGrid.RowHeaderWidth = 0;
            this.ByteInfoGrid.PrimaryGrid.UseAlternateRowStyle = true;
            this.ByteInfoGrid.Size = new System.Drawing.Size(424, 367);
            this.ByteInfoGrid.TabIndex = 14;
            this.ByteInfoGrid.Text = "superGridControl1";
            this.ByteInfoGrid.CellMouseEnter += new System.EventHandler<DevComponents.DotNetBar.SuperGrid.GridCellEventArgs>(this.ByteInfoGrid_CellMouseEnter);
            // 
            // gridColumn1
            // 
            this.gridColumn1.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            this.gridColumn1.FillWeight = 80;
            this.gridColumn1.Name = "Address";
            // 
            // gridColumn2
            // 
            this.gridColumn2.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            this.gridColumn2.FillWeight = 20;
            this.gridColumn2.Name = "0x00";
            // 
            // gridColumn3
            // 
            this.gridColumn3.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            this.gridColumn3.FillWeight = 20;
            this.gridColumn3.Name = "0x01";
            // 
            // gridColumn4
            // 
            this.gridColumn4.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            this.gridColumn4.FillWeight = 20;
            this.gridColumn4.Name = "0x02";
            // 
            // gridColumn5
            // 
            this.gridColumn5.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            this.gridColumn5.FillWeight = 20;
            this.gridColumn5.Name = "0x03";
            // 
            // gridColumn6
            // 
            this.gridColumn6.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            this.gridColumn6.FillWeight = 20;
            this.gridColumn6.Name = "0x04";
            // 
            // gridColumn7
            // 
            this.gridColumn7.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            this.gridColumn7.FillWeight = 20;
            this.gridColumn7.Name = "0x05";
            // 
            // gridColumn8
            // 
            this.gridColumn8.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            this.gridColumn8.FillWeight = 20;
            this.gridColumn8.Name = "0x06";
            // 
            // gridColumn9
            // 
            this.gridColumn9.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            this.gridColumn9.FillWeight = 20;
            this.gridColumn9.Name = "0x07";
            // 
            // tabSCDCSFields
            // 
            this.tabSCDCSFields.AutoScroll = true;
            this.tabSCDCSFields.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tabSCDCSFields.ColumnCount = 2;
            this.tabSCDCSFields.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.48232F));
            this.tabSCDCSFields.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 49.51768F));
            this.tabSCDCSFields.Controls.Add(this.txtBoxHardwareMajorRevision, 0, 18);
            this.tabSCDCSFields.Controls.Add(this.label24, 0, 18);
            this.tabSCDCSFields.Controls.Add(this.txtBoxHardwareMinorRevision, 1, 19);
            this.tabSCDCSFields.Controls.Add(this.label23, 0, 19);
            this.tabSCDCSFields.Controls.Add(this.label22, 0, 11);
            this.tabSCDCSFields.Controls.Add(this.txtBoxCharacterErrorCountCheckSum, 1, 11);
            this.tabSCDCSFields.Controls.Add(this.label21, 0, 22);
            this.tabSCDCSFields.Controls.Add(this.txtBoxManufacturerSpecific, 1, 22);
            this.tabSCDCSFields.Controls.Add(this.label20, 0, 21);
            this.tabSCDCSFields.Controls.Add(this.txtBoxSWMinorVersion, 1, 21);
            this.tabSCDCSFields.Controls.Add(this.label19, 0, 20);
            this.tabSCDCSFields.Controls.Add(this.txtBoxSWMajorVersion, 1, 20);
            this.tabSCDCSFields.Controls.Add(this.label18, 0, 17);
            this.tabSCDCSFields.Controls.Add(this.txtBoxDeviceIDString, 1, 17);
            this.tabSCDCSFields.Controls.Add(this.label17, 0, 16);
            this.tabSCDCSFields.Controls.Add(this.txtBoxManufacturerOUI, 1, 16);
            this.tabSCDCSFields.Controls.Add(this.label16, 0, 15);
            this.tabSCDCSFields.Controls.Add(this.label15, 0, 14);
            this.tabSCDCSFields.Controls.Add(this.txtBoxReadRequestDelay, 1, 14);
            this.tabSCDCSFields.Controls.Add(this.label14, 0, 13);
            this.tabSCDCSFields.Controls.Add(this.label13, 0, 12);
            this.tabSCDCSFields.Controls.Add(this.label12, 0, 10);
            this.tabSCDCSFields.Controls.Add(this.txtBoxChannelTwoErrorCount, 1, 10);
            this.tabSCDCSFields.Controls.Add(this.label11, 0, 9);
            this.tabSCDCSFields.Controls.Add(this.txtBoxChannelOneErrorCount, 1, 9);
            this.tabSCDCSFields.Controls.Add(this.label10, 0, 8);
            this.tabSCDCSFields.Controls.Add(this.txtBoxChannelZeroErrorCount, 1, 8);
            this.tabSCDCSFields.Controls.Add(this.label9, 0, 7);
            this.tabSCDCSFields.Controls.Add(this.panel5, 1, 6);
            this.tabSCDCSFields.Controls.Add(this.label8, 0, 6);
            this.tabSCDCSFields.Controls.Add(this.panel4, 1, 5);
            this.tabSCDCSFields.Controls.Add(this.label7, 0, 5);
            this.tabSCDCSFields.Controls.Add(this.panel3, 1, 4);
            this.tabSCDCSFields.Controls.Add(this.label6, 0, 4);
            this.tabSCDCSFields.Controls.Add(this.panel2, 1, 3);
            this.tabSCDCSFields.Controls.Add(this.label5, 0, 3);
            this.tabSCDCSFields.Controls.Add(this.label4, 0, 2);
            this.tabSCDCSFields.Controls.Add(this.txtBoxSourceVersion, 1, 1);
            this.tabSCDCSFields.Controls.Add(this.label3, 0, 1);
            this.tabSCDCSFields.Controls.Add(this.label2, 0, 0);
            this.tabSCDCSFields.Controls.Add(this.txtBoxSinkVersion, 1, 0);
            this.tabSCDCSFields.Controls.Add(this.panel1, 1, 2);
            this.tabSCDCSFields.Controls.Add(this.chkBoxTestReadRequest, 1, 13);
            this.tabSCDCSFields.Controls.Add(this.panel6, 1, 24);
            this.tabSCDCSFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabSCDCSFields.Location = new System.Drawing.Point(6, 116);
            this.tabSCDCSFields.Name = "tabSCDCSFields";
            this.tabSCDCSFields.RowCount = 25;
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabSCDCSFields.Size = new System.Drawing.Size(480, 361);
            this.tabSCDCSFields.TabIndex = 13;
            this.tabSCDCSFields.MouseEnter += new System.EventHandler(this.tabSCDCSFields_MouseEnter);
            // 
            // txtBoxHardwareMajorRevision
            // 
            this.txtBoxHardwareMajorRevision.Border.Class = "TextBoxBorder";
            this.txtBoxHardwareMajorRevision.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxHardwareMajorRevision.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxHardwareMajorRevision.Location = new System.Drawing.Point(237, 694);
            this.txtBoxHardwareMajorRevision.Name = "txtBoxHardwareMajorRevision";
            this.txtBoxHardwareMajorRevision.PreventEnterBeep = true;
            this.txtBoxHardwareMajorRevision.Size = new System.Drawing.Size(222, 20);
            this.txtBoxHardwareMajorRevision.TabIndex = 44;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label24.Location = new System.Drawing.Point(4, 691);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(226, 26);
            this.label24.TabIndex = 43;
            this.label24.Text = "Hardware Major Revision";
            this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxHardwareMinorRevision
            // 
            this.txtBoxHardwareMinorRevision.Border.Class = "TextBoxBorder";
            this.txtBoxHardwareMinorRevision.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxHardwareMinorRevision.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxHardwareMinorRevision.Location = new System.Drawing.Point(237, 721);
            this.txtBoxHardwareMinorRevision.Name = "txtBoxHardwareMinorRevision";
            this.txtBoxHardwareMinorRevision.PreventEnterBeep = true;
            this.txtBoxHardwareMinorRevision.Size = new System.Drawing.Size(222, 20);
            this.txtBoxHardwareMinorRevision.TabIndex = 42;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label23.Location = new System.Drawing.Point(4, 718);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(226, 26);
            this.label23.TabIndex = 41;
            this.label23.Text = "Hardware Minor Revision";
            this.label23.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label22.Location = new System.Drawing.Point(4, 530);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(226, 26);
            this.label22.TabIndex = 40;
            this.label22.Text = "Character Error Detection Checksum";
            this.label22.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxCharacterErrorCountCheckSum
            // 
            this.txtBoxCharacterErrorCountCheckSum.Border.Class = "TextBoxBorder";
            this.txtBoxCharacterErrorCountCheckSum.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxCharacterErrorCountCheckSum.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxCharacterErrorCountCheckSum.Location = new System.Drawing.Point(237, 533);
            this.txtBoxCharacterErrorCountCheckSum.Name = "txtBoxCharacterErrorCountCheckSum";
            this.txtBoxCharacterErrorCountCheckSum.PreventEnterBeep = true;
            this.txtBoxCharacterErrorCountCheckSum.Size = new System.Drawing.Size(222, 20);
            this.txtBoxCharacterErrorCountCheckSum.TabIndex = 39;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label21.Location = new System.Drawing.Point(4, 799);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(226, 26);
            this.label21.TabIndex = 38;
            this.label21.Text = "Manufacturer Specific";
            this.label21.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxManufacturerSpecific
            // 
            this.txtBoxManufacturerSpecific.Border.Class = "TextBoxBorder";
            this.txtBoxManufacturerSpecific.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxManufacturerSpecific.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxManufacturerSpecific.Location = new System.Drawing.Point(237, 802);
            this.txtBoxManufacturerSpecific.Name = "txtBoxManufacturerSpecific";
            this.txtBoxManufacturerSpecific.PreventEnterBeep = true;
            this.txtBoxManufacturerSpecific.Size = new System.Drawing.Size(222, 20);
            this.txtBoxManufacturerSpecific.TabIndex = 37;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label20.Location = new System.Drawing.Point(4, 772);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(226, 26);
            this.label20.TabIndex = 36;
            this.label20.Text = "Device ID Software Minor Version";
            this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxSWMinorVersion
            // 
            this.txtBoxSWMinorVersion.Border.Class = "TextBoxBorder";
            this.txtBoxSWMinorVersion.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxSWMinorVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxSWMinorVersion.Location = new System.Drawing.Point(237, 775);
            this.txtBoxSWMinorVersion.Name = "txtBoxSWMinorVersion";
            this.txtBoxSWMinorVersion.PreventEnterBeep = true;
            this.txtBoxSWMinorVersion.Size = new System.Drawing.Size(222, 20);
            this.txtBoxSWMinorVersion.TabIndex = 35;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label19.Location = new System.Drawing.Point(4, 745);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(226, 26);
            this.label19.TabIndex = 33;
            this.label19.Text = "Device ID Software Major Version";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxSWMajorVersion
            // 
            this.txtBoxSWMajorVersion.Border.Class = "TextBoxBorder";
            this.txtBoxSWMajorVersion.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxSWMajorVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxSWMajorVersion.Location = new System.Drawing.Point(237, 748);
            this.txtBoxSWMajorVersion.Name = "txtBoxSWMajorVersion";
            this.txtBoxSWMajorVersion.PreventEnterBeep = true;
            this.txtBoxSWMajorVersion.Size = new System.Drawing.Size(222, 20);
            this.txtBoxSWMajorVersion.TabIndex = 32;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label18.Location = new System.Drawing.Point(4, 664);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(226, 26);
            this.label18.TabIndex = 31;
            this.label18.Text = "Device ID String";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxDeviceIDString
            // 
            this.txtBoxDeviceIDString.Border.Class = "TextBoxBorder";
            this.txtBoxDeviceIDString.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxDeviceIDString.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxDeviceIDString.Location = new System.Drawing.Point(237, 667);
            this.txtBoxDeviceIDString.Name = "txtBoxDeviceIDString";
            this.txtBoxDeviceIDString.PreventEnterBeep = true;
            this.txtBoxDeviceIDString.Size = new System.Drawing.Size(222, 20);
            this.txtBoxDeviceIDString.TabIndex = 30;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label17.Location = new System.Drawing.Point(4, 637);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(226, 26);
            this.label17.TabIndex = 29;
            this.label17.Text = "Manufacturer OUI";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxManufacturerOUI
            // 
            this.txtBoxManufacturerOUI.Border.Class = "TextBoxBorder";
            this.txtBoxManufacturerOUI.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxManufacturerOUI.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxManufacturerOUI.Location = new System.Drawing.Point(237, 640);
            this.txtBoxManufacturerOUI.Name = "txtBoxManufacturerOUI";
            this.txtBoxManufacturerOUI.PreventEnterBeep = true;
            this.txtBoxManufacturerOUI.Size = new System.Drawing.Size(222, 20);
            this.txtBoxManufacturerOUI.TabIndex = 28;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.tabSCDCSFields.SetColumnSpan(this.label16, 2);
            this.label16.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label16.Location = new System.Drawing.Point(4, 621);
            this.label16.MinimumSize = new System.Drawing.Size(35, 0);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(455, 15);
            this.label16.TabIndex = 27;
            this.label16.Text = "Manufacturer Specific";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label15.Location = new System.Drawing.Point(4, 594);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(226, 26);
            this.label15.TabIndex = 26;
            this.label15.Text = "TestRead Request Delay";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxReadRequestDelay
            // 
            this.txtBoxReadRequestDelay.Border.Class = "TextBoxBorder";
            this.txtBoxReadRequestDelay.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxReadRequestDelay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxReadRequestDelay.Location = new System.Drawing.Point(237, 597);
            this.txtBoxReadRequestDelay.Name = "txtBoxReadRequestDelay";
            this.txtBoxReadRequestDelay.PreventEnterBeep = true;
            this.txtBoxReadRequestDelay.Size = new System.Drawing.Size(222, 20);
            this.txtBoxReadRequestDelay.TabIndex = 25;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label14.Location = new System.Drawing.Point(4, 573);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(226, 20);
            this.label14.TabIndex = 24;
            this.label14.Text = "TestRead Request";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.tabSCDCSFields.SetColumnSpan(this.label13, 2);
            this.label13.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(4, 557);
            this.label13.MinimumSize = new System.Drawing.Size(35, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(455, 15);
            this.label13.TabIndex = 22;
            this.label13.Text = "Test Configuration";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label12.Location = new System.Drawing.Point(4, 503);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(226, 26);
            this.label12.TabIndex = 20;
            this.label12.Text = "Channel Two Error Count";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxChannelTwoErrorCount
            // 
            this.txtBoxChannelTwoErrorCount.Border.Class = "TextBoxBorder";
            this.txtBoxChannelTwoErrorCount.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxChannelTwoErrorCount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxChannelTwoErrorCount.Location = new System.Drawing.Point(237, 506);
            this.txtBoxChannelTwoErrorCount.Name = "txtBoxChannelTwoErrorCount";
            this.txtBoxChannelTwoErrorCount.PreventEnterBeep = true;
            this.txtBoxChannelTwoErrorCount.Size = new System.Drawing.Size(222, 20);
            this.txtBoxChannelTwoErrorCount.TabIndex = 19;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label11.Location = new System.Drawing.Point(4, 476);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(226, 26);
            this.label11.TabIndex = 18;
            this.label11.Text = "Channel One Error Count";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxChannelOneErrorCount
            // 
            this.txtBoxChannelOneErrorCount.Border.Class = "TextBoxBorder";
            this.txtBoxChannelOneErrorCount.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxChannelOneErrorCount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxChannelOneErrorCount.Location = new System.Drawing.Point(237, 479);
            this.txtBoxChannelOneErrorCount.Name = "txtBoxChannelOneErrorCount";
            this.txtBoxChannelOneErrorCount.PreventEnterBeep = true;
            this.txtBoxChannelOneErrorCount.Size = new System.Drawing.Size(222, 20);
            this.txtBoxChannelOneErrorCount.TabIndex = 17;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label10.Location = new System.Drawing.Point(4, 449);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(226, 26);
            this.label10.TabIndex = 16;
            this.label10.Text = "Channel Zero Error Count";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxChannelZeroErrorCount
            // 
            this.txtBoxChannelZeroErrorCount.Border.Class = "TextBoxBorder";
            this.txtBoxChannelZeroErrorCount.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxChannelZeroErrorCount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxChannelZeroErrorCount.Location = new System.Drawing.Point(237, 452);
            this.txtBoxChannelZeroErrorCount.Name = "txtBoxChannelZeroErrorCount";
            this.txtBoxChannelZeroErrorCount.PreventEnterBeep = true;
            this.txtBoxChannelZeroErrorCount.Size = new System.Drawing.Size(222, 20);
            this.txtBoxChannelZeroErrorCount.TabIndex = 15;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.tabSCDCSFields.SetColumnSpan(this.label9, 2);
            this.label9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(4, 433);
            this.label9.MinimumSize = new System.Drawing.Size(35, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(455, 15);
            this.label9.TabIndex = 14;
            this.label9.Text = "Character Error Detection";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.chkBoxCh2_Locked);
            this.panel5.Controls.Add(this.chkBoxCh1_Locked);
            this.panel5.Controls.Add(this.chkBoxCh0_Locked);
            this.panel5.Controls.Add(this.chkBoxClock_Detected);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(237, 314);
            this.panel5.MinimumSize = new System.Drawing.Size(0, 115);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(222, 115);
            this.panel5.TabIndex = 13;
            // 
            // chkBoxCh2_Locked
            // 
            this.chkBoxCh2_Locked.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxCh2_Locked.Location = new System.Drawing.Point(6, 88);
            this.chkBoxCh2_Locked.Name = "chkBoxCh2_Locked";
            this.chkBoxCh2_Locked.Size = new System.Drawing.Size(100, 23);
            this.chkBoxCh2_Locked.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.chkBoxCh2_Locked.TabIndex = 3;
            this.chkBoxCh2_Locked.Text = "Ch2_Locked";
            // 
            // chkBoxCh1_Locked
            // 
            this.chkBoxCh1_Locked.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxCh1_Locked.Location = new System.Drawing.Point(6, 59);
            this.chkBoxCh1_Locked.Name = "chkBoxCh1_Locked";
            this.chkBoxCh1_Locked.Size = new System.Drawing.Size(100, 23);
            this.chkBoxCh1_Locked.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.chkBoxCh1_Locked.TabIndex = 2;
            this.chkBoxCh1_Locked.Text = "Ch1_Locked";
            // 
            // chkBoxCh0_Locked
            // 
            this.chkBoxCh0_Locked.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxCh0_Locked.Location = new System.Drawing.Point(6, 31);
            this.chkBoxCh0_Locked.Name = "chkBoxCh0_Locked";
            this.chkBoxCh0_Locked.Size = new System.Drawing.Size(100, 23);
            this.chkBoxCh0_Locked.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.chkBoxCh0_Locked.TabIndex = 1;
            this.chkBoxCh0_Locked.Text = "Ch0_Locked";
            // 
            // chkBoxClock_Detected
            // 
            this.chkBoxClock_Detected.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxClock_Detected.Location = new System.Drawing.Point(6, 4);
            this.chkBoxClock_Detected.Name = "chkBoxClock_Detected";
            this.chkBoxClock_Detected.Size = new System.Drawing.Size(100, 23);
            this.chkBoxClock_Detected.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.chkBoxClock_Detected.TabIndex = 0;
            this.chkBoxClock_Detected.Text = "Clock_Detected";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label8.Location = new System.Drawing.Point(4, 311);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(226, 121);
            this.label8.TabIndex = 12;
            this.label8.Text = "Status Flag";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.chkBoxRR_Enable);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(237, 263);
            this.panel4.MinimumSize = new System.Drawing.Size(0, 25);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(222, 44);
            this.panel4.TabIndex = 11;
            // 
            // chkBoxRR_Enable
            // 
            this.chkBoxRR_Enable.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxRR_Enable.Location = new System.Drawing.Point(6, 1);
            this.chkBoxRR_Enable.Name = "chkBoxRR_Enable";
            this.chkBoxRR_Enable.Size = new System.Drawing.Size(131, 23);
            this.chkBoxRR_Enable.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.chkBoxRR_Enable.TabIndex = 1;
            this.chkBoxRR_Enable.Text = "RR_Enable";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label7.Location = new System.Drawing.Point(4, 260);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(226, 50);
            this.label7.TabIndex = 10;
            this.label7.Text = "Configuration";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.chkBoxScramblingStatus);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(237, 212);
            this.panel3.MinimumSize = new System.Drawing.Size(0, 25);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(222, 44);
            this.panel3.TabIndex = 9;
            // 
            // chkBoxScramblingStatus
            // 
            this.chkBoxScramblingStatus.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxScramblingStatus.Location = new System.Drawing.Point(6, 1);
            this.chkBoxScramblingStatus.Name = "chkBoxScramblingStatus";
            this.chkBoxScramblingStatus.Size = new System.Drawing.Size(131, 23);
            this.chkBoxScramblingStatus.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.chkBoxScramblingStatus.TabIndex = 1;
            this.chkBoxScramblingStatus.Text = "Scrambling_Status";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label6.Location = new System.Drawing.Point(4, 209);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(226, 50);
            this.label6.TabIndex = 8;
            this.label6.Text = "Scrambler Status";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.chkBoxScrambling_Enable);
            this.panel2.Controls.Add(this.chkBoxTMDS_Bit_Clock_Ratio);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(237, 150);
            this.panel2.MinimumSize = new System.Drawing.Size(0, 55);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(222, 55);
            this.panel2.TabIndex = 7;
            // 
            // chkBoxScrambling_Enable
            // 
            this.chkBoxScrambling_Enable.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxScrambling_Enable.Location = new System.Drawing.Point(6, 30);
            this.chkBoxScrambling_Enable.Name = "chkBoxScrambling_Enable";
            this.chkBoxScrambling_Enable.Size = new System.Drawing.Size(131, 23);
            this.chkBoxScrambling_Enable.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.chkBoxScrambling_Enable.TabIndex = 1;
            this.chkBoxScrambling_Enable.Text = "Sceambling_Enable";
            // 
            // chkBoxTMDS_Bit_Clock_Ratio
            // 
            this.chkBoxTMDS_Bit_Clock_Ratio.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxTMDS_Bit_Clock_Ratio.Location = new System.Drawing.Point(6, 3);
            this.chkBoxTMDS_Bit_Clock_Ratio.Name = "chkBoxTMDS_Bit_Clock_Ratio";
            this.chkBoxTMDS_Bit_Clock_Ratio.Size = new System.Drawing.Size(141, 23);
            this.chkBoxTMDS_Bit_Clock_Ratio.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.chkBoxTMDS_Bit_Clock_Ratio.TabIndex = 0;
            this.chkBoxTMDS_Bit_Clock_Ratio.Text = "TMDS_Bit_Clock_Ratio";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Location = new System.Drawing.Point(4, 147);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(226, 61);
            this.label5.TabIndex = 6;
            this.label5.Text = "TMDS Configuration";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.Location = new System.Drawing.Point(4, 55);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(226, 91);
            this.label4.TabIndex = 4;
            this.label4.Text = "Update Flags";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxSourceVersion
            // 
            this.txtBoxSourceVersion.Border.Class = "TextBoxBorder";
            this.txtBoxSourceVersion.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxSourceVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxSourceVersion.Location = new System.Drawing.Point(237, 31);
            this.txtBoxSourceVersion.Name = "txtBoxSourceVersion";
            this.txtBoxSourceVersion.PreventEnterBeep = true;
            this.txtBoxSourceVersion.Size = new System.Drawing.Size(222, 20);
            this.txtBoxSourceVersion.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Location = new System.Drawing.Point(4, 28);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(226, 26);
            this.label3.TabIndex = 2;
            this.label3.Text = "Source Version";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(4, 1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(226, 26);
            this.label2.TabIndex = 0;
            this.label2.Text = "Sink Version";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtBoxSinkVersion
            // 
            this.txtBoxSinkVersion.Border.Class = "TextBoxBorder";
            this.txtBoxSinkVersion.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.txtBoxSinkVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBoxSinkVersion.Location = new System.Drawing.Point(237, 4);
            this.txtBoxSinkVersion.Name = "txtBoxSinkVersion";
            this.txtBoxSinkVersion.PreventEnterBeep = true;
            this.txtBoxSinkVersion.Size = new System.Drawing.Size(222, 20);
            this.txtBoxSinkVersion.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.chkBoxStatus_Update);
            this.panel1.Controls.Add(this.chkBoxCED_Update);
            this.panel1.Controls.Add(this.chkBoxRR_Test);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(237, 58);
            this.panel1.MinimumSize = new System.Drawing.Size(0, 85);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(222, 85);
            this.panel1.TabIndex = 5;
            // 
            // chkBoxStatus_Update
            // 
            this.chkBoxStatus_Update.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxStatus_Update.Location = new System.Drawing.Point(6, 59);
            this.chkBoxStatus_Update.Name = "chkBoxStatus_Update";
            this.chkBoxStatus_Update.Size = new System.Drawing.Size(100, 23);
            this.chkBoxStatus_Update.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.chkBoxStatus_Update.TabIndex = 2;
            this.chkBoxStatus_Update.Text = "Status_Update";
            // 
            // chkBoxCED_Update
            // 
            this.chkBoxCED_Update.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxCED_Update.Location = new System.Drawing.Point(6, 31);
            this.chkBoxCED_Update.Name = "chkBoxCED_Update";
            this.chkBoxCED_Update.Size = new System.Drawing.Size(100, 23);
            this.chkBoxCED_Update.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.chkBoxCED_Update.TabIndex = 1;
            this.chkBoxCED_Update.Text = "CED_Update";
            // 
            // chkBoxRR_Test
            // 
            this.chkBoxRR_Test.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxRR_Test.Location = new System.Drawing.Point(6, 4);
            this.chkBoxRR_Test.Name = "chkBoxRR_Test";
            this.chkBoxRR_Test.Size = new System.Drawing.Size(100, 23);
            this.chkBoxRR_Test.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.chkBoxRR_Test.TabIndex = 0;
            this.chkBoxRR_Test.Text = "RR_Test";
            // 
            // chkBoxTestReadRequest
            // 
            this.chkBoxTestReadRequest.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.chkBoxTestReadRequest.Location = new System.Drawing.Point(237, 576);
            this.chkBoxTestReadRequest.Name = "chkBoxTestReadRequest";
            this.chkBoxTestReadRequest.Size = new System.Drawing.Size(131, 14);
            this.chkBoxTestReadRequest.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.chkBoxTestReadRequest.TabIndex = 23;
            this.chkBoxTestReadRequest.Text = "TestRead Request";
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.btnCancel);
            this.panel6.Controls.Add(this.btnApply);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel6.Location = new System.Drawing.Point(237, 830);
            this.panel6.MaximumSize = new System.Drawing.Size(0, 40);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(222, 40);
            this.panel6.TabIndex = 45;
            // 
            // btnCancel
            // 
            this.btnCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnCancel.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.btnCancel.Location = new System.Drawing.Point(116, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(103, 32);
            this.btnCancel.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnCancel.TabIndex = 47;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnApply
            // 
            this.btnApply.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnApply.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.btnApply.Location = new System.Drawing.Point(3, 3);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(103, 32);
            this.btnApply.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnApply.TabIndex = 46;
            this.btnApply.Text = "Apply";
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.Controls.Add(this.grpHotPlug, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.grpSCDCSReadWrite, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.grpModeSelect, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(492, 3);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(424, 82);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // grpHotPlug
            // 
            this.grpHotPlug.BackColor = System.Drawing.Color.Transparent;
            this.grpHotPlug.CanvasColor = System.Drawing.SystemColors.Control;
            this.grpHotPlug.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.grpHotPlug.Controls.Add(this.tabHotPlug);
            this.grpHotPlug.DisabledBackColor = System.Drawing.Color.Empty;
            this.grpHotPlug.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpHotPlug.Location = new System.Drawing.Point(285, 3);
            this.grpHotPlug.Name = "grpHotPlug";
            this.grpHotPlug.Size = new System.Drawing.Size(136, 76);
            this.grpHotPlug.Style.BackColor = System.Drawing.Color.Transparent;
            this.grpHotPlug.Style.BackColor2 = System.Drawing.Color.Transparent;
            this.grpHotPlug.Style.BackColorGradientAngle = 90;
            this.grpHotPlug.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpHotPlug.Style.BorderBottomWidth = 1;
            this.grpHotPlug.Style.BorderColor = System.Drawing.Color.Maroon;
            this.grpHotPlug.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpHotPlug.Style.BorderLeftWidth = 1;
            this.grpHotPlug.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpHotPlug.Style.BorderRightWidth = 1;
            this.grpHotPlug.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpHotPlug.Style.BorderTopWidth = 1;
            this.grpHotPlug.Style.CornerDiameter = 4;
            this.grpHotPlug.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.grpHotPlug.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.grpHotPlug.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.grpHotPlug.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.grpHotPlug.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.grpHotPlug.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.grpHotPlug.TabIndex = 34;
            this.grpHotPlug.Text = "Hot Plug Options";
            // 
            // tabHotPlug
            // 
            this.tabHotPlug.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.tabHotPlug.ColumnCount = 1;
            this.tabHotPlug.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tabHotPlug.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabHotPlug.Location = new System.Drawing.Point(0, 0);
            this.tabHotPlug.Margin = new System.Windows.Forms.Padding(0);
            this.tabHotPlug.Name = "tabHotPlug";
            this.tabHotPlug.RowCount = 2;
            this.tabHotPlug.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tabHotPlug.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tabHotPlug.Size = new System.Drawing.Size(130, 55);
            this.tabHotPlug.TabIndex = 0;
            // 
            // grpSCDCSReadWrite
            // 
            this.grpSCDCSReadWrite.BackColor = System.Drawing.Color.Transparent;
            this.grpSCDCSReadWrite.CanvasColor = System.Drawing.SystemColors.Control;
            this.grpSCDCSReadWrite.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.grpSCDCSReadWrite.Controls.Add(this.tabSCDCSread_write);
            this.grpSCDCSReadWrite.DisabledBackColor = System.Drawing.Color.Empty;
            this.grpSCDCSReadWrite.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpSCDCSReadWrite.Location = new System.Drawing.Point(144, 3);
            this.grpSCDCSReadWrite.Name = "grpSCDCSReadWrite";
            this.grpSCDCSReadWrite.Size = new System.Drawing.Size(135, 76);
            this.grpSCDCSReadWrite.Style.BackColor = System.Drawing.Color.Transparent;
            this.grpSCDCSReadWrite.Style.BackColor2 = System.Drawing.Color.Transparent;
            this.grpSCDCSReadWrite.Style.BackColorGradientAngle = 90;
            this.grpSCDCSReadWrite.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpSCDCSReadWrite.Style.BorderBottomWidth = 1;
            this.grpSCDCSReadWrite.Style.BorderColor = System.Drawing.Color.Maroon;
            this.grpSCDCSReadWrite.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpSCDCSReadWrite.Style.BorderLeftWidth = 1;
            this.grpSCDCSReadWrite.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpSCDCSReadWrite.Style.BorderRightWidth = 1;
            this.grpSCDCSReadWrite.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpSCDCSReadWrite.Style.BorderTopWidth = 1;
            this.grpSCDCSReadWrite.Style.CornerDiameter = 4;
            this.grpSCDCSReadWrite.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.grpSCDCSReadWrite.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.grpSCDCSReadWrite.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.grpSCDCSReadWrite.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.grpSCDCSReadWrite.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.grpSCDCSReadWrite.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.grpSCDCSReadWrite.TabIndex = 33;
            this.grpSCDCSReadWrite.Text = "SCDCS Read/Write";
            // 
            // tabSCDCSread_write
            // 
            this.tabSCDCSread_write.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.tabSCDCSread_write.ColumnCount = 2;
            this.tabSCDCSread_write.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tabSCDCSread_write.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tabSCDCSread_write.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabSCDCSread_write.Location = new System.Drawing.Point(0, 0);
            this.tabSCDCSread_write.Name = "tabSCDCSread_write";
            this.tabSCDCSread_write.RowCount = 1;
            this.tabSCDCSread_write.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tabSCDCSread_write.Size = new System.Drawing.Size(129, 55);
            this.tabSCDCSread_write.TabIndex = 1;
            // 
            // grpModeSelect
            // 
            this.grpModeSelect.BackColor = System.Drawing.Color.Transparent;
            this.grpModeSelect.CanvasColor = System.Drawing.SystemColors.Control;
            this.grpModeSelect.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.grpModeSelect.Controls.Add(this.tabSCDCSModeSelect);
            this.grpModeSelect.DisabledBackColor = System.Drawing.Color.Empty;
            this.grpModeSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpModeSelect.Location = new System.Drawing.Point(3, 3);
            this.grpModeSelect.Name = "grpModeSelect";
            this.grpModeSelect.Size = new System.Drawing.Size(135, 76);
            this.grpModeSelect.Style.BackColor = System.Drawing.Color.Transparent;
            this.grpModeSelect.Style.BackColor2 = System.Drawing.Color.Transparent;
            this.grpModeSelect.Style.BackColorGradientAngle = 90;
            this.grpModeSelect.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpModeSelect.Style.BorderBottomWidth = 1;
            this.grpModeSelect.Style.BorderColor = System.Drawing.Color.Maroon;
            this.grpModeSelect.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpModeSelect.Style.BorderLeftWidth = 1;
            this.grpModeSelect.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpModeSelect.Style.BorderRightWidth = 1;
            this.grpModeSelect.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.grpModeSelect.Style.BorderTopWidth = 1;
            this.grpModeSelect.Style.CornerDiameter = 4;
            this.grpModeSelect.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.grpModeSelect.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.grpModeSelect.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.grpModeSelect.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.grpModeSelect.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.grpModeSelect.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.grpModeSelect.TabIndex = 32;
            this.grpModeSelect.Text = "Mode Select";
            // 
            // tabSCDCSModeSelect
            // 
            this.tabSCDCSModeSelect.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.tabSCDCSModeSelect.ColumnCount = 1;
            this.tabSCDCSModeSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tabSCDCSModeSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabSCDCSModeSelect.Location = new System.Drawing.Point(0, 0);
            this.tabSCDCSModeSelect.Margin = new System.Windows.Forms.Padding(0);
            this.tabSCDCSModeSelect.Name = "tabSCDCSModeSelect";
            this.tabSCDCSModeSelect.RowCount = 2;
            this.tabSCDCSModeSelect.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tabSCDCSModeSelect.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tabSCDCSModeSelect.Size = new System.Drawing.Size(129, 55);
            this.tabSCDCSModeSelect.TabIndex = 0;
            // 
            // tabPanStatus
            // 
            this.tabPanStatus.ColumnCount = 1;
            this.tabPanStatus.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tabPanStatus.Controls.Add(this.label1, 0, 0);
            this.tabPanStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPanStatus.Location = new System.Drawing.Point(6, 6);
            this.tabPanStatus.Name = "tabPanStatus";
            this.tabPanStatus.RowCount = 2;
            this.tabPanStatus.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tabPanStatus.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 41F));
            this.tabPanStatus.Size = new System.Drawing.Size(480, 76);
            this.tabPanStatus.TabIndex = 11;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(474, 35);
            this.label1.TabIndex = 0;
            this.label1.Text = "HDMI EDID / DDC / SCDCS Controller Status:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label25.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label25.Location = new System.Drawing.Point(6, 88);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(480, 22);
            this.label25.TabIndex = 15;
            this.label25.Text = "SCDCS Fields Details";
            this.label25.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // SCDCS_Control
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.LayoutPanel);
            this.Name = "SCDCS_Control";
            this.Size = new System.Drawing.Size(910, 483);
            this.LayoutPanel.ResumeLayout(false);
            this.LayoutPanel.PerformLayout();
            this.tabSCDCSFields.ResumeLayout(false);
            this.tabSCDCSFields.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.grpHotPlug.ResumeLayout(false);
            this.grpSCDCSReadWrite.ResumeLayout(false);
            this.grpModeSelect.ResumeLayout(false);
            this.tabPanStatus.ResumeLayout(false);
            this.tabPanStatus.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel LayoutPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tabPanStatus;
        private System.Windows.Forms.Label label1;
        private DevComponents.DotNetBar.Controls.GroupPanel grpHotPlug;
        private System.Windows.Forms.TableLayoutPanel tabHotPlug;
        private DevComponents.DotNetBar.Controls.GroupPanel grpSCDCSReadWrite;
        private System.Windows.Forms.TableLayoutPanel tabSCDCSread_write;
        private DevComponents.DotNetBar.Controls.GroupPanel grpModeSelect;
        private System.Windows.Forms.TableLayoutPanel tabSCDCSModeSelect;
        private System.Windows.Forms.TableLayoutPanel tabSCDCSFields;
        private System.Windows.Forms.Label label19;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxSWMajorVersion;
        private System.Windows.Forms.Label label18;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxDeviceIDString;
        private System.Windows.Forms.Label label17;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxManufacturerOUI;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxReadRequestDelay;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxChannelTwoErrorCount;
        private System.Windows.Forms.Label label11;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxChannelOneErrorCount;
        private System.Windows.Forms.Label label10;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxChannelZeroErrorCount;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Panel panel5;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxCh2_Locked;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxCh1_Locked;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxCh0_Locked;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxClock_Detected;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel panel4;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxRR_Enable;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel panel3;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxScramblingStatus;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel panel2;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxScrambling_Enable;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxTMDS_Bit_Clock_Ratio;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxSourceVersion;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxSinkVersion;
        private System.Windows.Forms.Panel panel1;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxStatus_Update;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxCED_Update;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxRR_Test;
        private DevComponents.DotNetBar.Controls.CheckBoxX chkBoxTestReadRequest;
        private DevComponents.DotNetBar.SuperGrid.SuperGridControl ByteInfoGrid;
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn1;
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn2;
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn3;
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn4;
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn5;
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn6;
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn7;
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn8;
        private DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn9;
        private System.Windows.Forms.Panel panel6;
        private DevComponents.DotNetBar.ButtonX btnCancel;
        private DevComponents.DotNetBar.ButtonX btnApply;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label25;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxManufacturerSpecific;
        private System.Windows.Forms.Label label20;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxSWMinorVersion;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxCharacterErrorCountCheckSum;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxHardwareMajorRevision;
        private System.Windows.Forms.Label label24;
        private DevComponents.DotNetBar.Controls.TextBoxX txtBoxHardwareMinorRevision;
        private System.Windows.Forms.Label label23;
    }
}
