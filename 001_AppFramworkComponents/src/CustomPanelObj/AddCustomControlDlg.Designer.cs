namespace AppFramworkComponents.CustomPanelObj
{
    partial class AddCustomControlDlg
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
            this.components = new System.ComponentModel.Container();
            this.btnAddControl = new System.Windows.Forms.Button();
            this.comboBoxControType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtControlName = new System.Windows.Forms.TextBox();
            this.txtControlDescription = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lbItems = new System.Windows.Forms.ListBox();
            this.btnAddItem = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnRemoveItem = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxAddItem = new System.Windows.Forms.TextBox();
            this.errorControlName = new System.Windows.Forms.ErrorProvider(this.components);
            this.lblDefaultText = new System.Windows.Forms.Label();
            this.txtDefaultText = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.numericUpDownSize = new System.Windows.Forms.NumericUpDown();
            this.checkBoxAutoSize = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorControlName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSize)).BeginInit();
            this.SuspendLayout();
            // 
            // btnAddControl
            // 
            this.btnAddControl.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnAddControl.Location = new System.Drawing.Point(536, 60);
            this.btnAddControl.Name = "btnAddControl";
            this.btnAddControl.Size = new System.Drawing.Size(88, 45);
            this.btnAddControl.TabIndex = 0;
            this.btnAddControl.Text = "Add Control";
            this.btnAddControl.UseVisualStyleBackColor = true;
            this.btnAddControl.Click += new System.EventHandler(this.btnAddControl_Click);
            // 
            // comboBoxControType
            // 
            this.comboBoxControType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxControType.FormattingEnabled = true;
            this.comboBoxControType.Items.AddRange(new object[] {
            "ComboBox",
            "TextBox",
            "CheckBox",
            "Label",
            "Button"});
            this.comboBoxControType.Location = new System.Drawing.Point(143, 32);
            this.comboBoxControType.Name = "comboBoxControType";
            this.comboBoxControType.Size = new System.Drawing.Size(121, 21);
            this.comboBoxControType.TabIndex = 1;
            this.comboBoxControType.SelectedIndexChanged += new System.EventHandler(this.comboBoxControType_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(59, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Control Type:";
            // 
            // txtControlName
            // 
            this.txtControlName.Location = new System.Drawing.Point(143, 60);
            this.txtControlName.Name = "txtControlName";
            this.txtControlName.Size = new System.Drawing.Size(100, 20);
            this.txtControlName.TabIndex = 3;
            this.txtControlName.TextChanged += new System.EventHandler(this.txtControlName_TextChanged);
            // 
            // txtControlDescription
            // 
            this.txtControlDescription.Location = new System.Drawing.Point(143, 86);
            this.txtControlDescription.Name = "txtControlDescription";
            this.txtControlDescription.Size = new System.Drawing.Size(100, 20);
            this.txtControlDescription.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(55, 63);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Control Name:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(30, 92);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(99, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Control Description:";
            // 
            // lbItems
            // 
            this.lbItems.FormattingEnabled = true;
            this.lbItems.Location = new System.Drawing.Point(249, 18);
            this.lbItems.Name = "lbItems";
            this.lbItems.Size = new System.Drawing.Size(193, 95);
            this.lbItems.TabIndex = 7;
            // 
            // btnAddItem
            // 
            this.btnAddItem.Location = new System.Drawing.Point(155, 18);
            this.btnAddItem.Name = "btnAddItem";
            this.btnAddItem.Size = new System.Drawing.Size(88, 42);
            this.btnAddItem.TabIndex = 8;
            this.btnAddItem.Text = "Add Item";
            this.btnAddItem.UseVisualStyleBackColor = true;
            this.btnAddItem.Click += new System.EventHandler(this.btnAddItem_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnRemoveItem);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.textBoxAddItem);
            this.panel1.Controls.Add(this.btnAddItem);
            this.panel1.Controls.Add(this.lbItems);
            this.panel1.Location = new System.Drawing.Point(39, 169);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(585, 131);
            this.panel1.TabIndex = 9;
            // 
            // btnRemoveItem
            // 
            this.btnRemoveItem.Location = new System.Drawing.Point(155, 66);
            this.btnRemoveItem.Name = "btnRemoveItem";
            this.btnRemoveItem.Size = new System.Drawing.Size(88, 47);
            this.btnRemoveItem.TabIndex = 11;
            this.btnRemoveItem.Text = "Remove Item";
            this.btnRemoveItem.UseVisualStyleBackColor = true;
            this.btnRemoveItem.Click += new System.EventHandler(this.btnRemoveItem_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(20, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Item to Add";
            // 
            // textBoxAddItem
            // 
            this.textBoxAddItem.Location = new System.Drawing.Point(45, 40);
            this.textBoxAddItem.Name = "textBoxAddItem";
            this.textBoxAddItem.Size = new System.Drawing.Size(100, 20);
            this.textBoxAddItem.TabIndex = 9;
            // 
            // errorControlName
            // 
            this.errorControlName.ContainerControl = this;
            // 
            // lblDefaultText
            // 
            this.lblDefaultText.AutoSize = true;
            this.lblDefaultText.Location = new System.Drawing.Point(303, 63);
            this.lblDefaultText.Name = "lblDefaultText";
            this.lblDefaultText.Size = new System.Drawing.Size(68, 13);
            this.lblDefaultText.TabIndex = 10;
            this.lblDefaultText.Text = "Default Text:";
            // 
            // txtDefaultText
            // 
            this.txtDefaultText.Location = new System.Drawing.Point(377, 60);
            this.txtDefaultText.Name = "txtDefaultText";
            this.txtDefaultText.Size = new System.Drawing.Size(133, 20);
            this.txtDefaultText.TabIndex = 11;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(322, 112);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(30, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Size:";
            // 
            // numericUpDownSize
            // 
            this.numericUpDownSize.Location = new System.Drawing.Point(377, 110);
            this.numericUpDownSize.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownSize.Name = "numericUpDownSize";
            this.numericUpDownSize.Size = new System.Drawing.Size(120, 20);
            this.numericUpDownSize.TabIndex = 13;
            this.numericUpDownSize.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // checkBoxAutoSize
            // 
            this.checkBoxAutoSize.AutoSize = true;
            this.checkBoxAutoSize.Checked = true;
            this.checkBoxAutoSize.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAutoSize.Location = new System.Drawing.Point(305, 92);
            this.checkBoxAutoSize.Name = "checkBoxAutoSize";
            this.checkBoxAutoSize.Size = new System.Drawing.Size(66, 17);
            this.checkBoxAutoSize.TabIndex = 14;
            this.checkBoxAutoSize.Text = "Autosize";
            this.checkBoxAutoSize.UseVisualStyleBackColor = true;
            // 
            // AddCustomControlDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(636, 312);
            this.Controls.Add(this.checkBoxAutoSize);
            this.Controls.Add(this.numericUpDownSize);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtDefaultText);
            this.Controls.Add(this.lblDefaultText);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtControlDescription);
            this.Controls.Add(this.txtControlName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxControType);
            this.Controls.Add(this.btnAddControl);
            this.Controls.Add(this.panel1);
            this.Name = "AddCustomControlDlg";
            this.ShowIcon = false;
            this.Text = "Add Custom Control";
            this.Load += new System.EventHandler(this.AddCustomControlDlg_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorControlName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
