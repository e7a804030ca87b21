namespace AppFramworkComponents.TestListObj
{
    partial class DlgTestDefinition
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.txtUpperLimit = new System.Windows.Forms.TextBox();
            this.txtUnit = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.lblLowerLimit = new System.Windows.Forms.Label();
            this.comboTestLimit = new System.Windows.Forms.ComboBox();
            this.txtLowerLimit = new System.Windows.Forms.TextBox();
            this.lblUpperLimit = new System.Windows.Forms.Label();
            this.IsTieCondition = new System.Windows.Forms.CheckBox();
            this.btnEditCondition = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.TextParameters = new System.Windows.Forms.TextBox();
            this.rbPython = new System.Windows.Forms.RadioButton();
            this.rbCSharp = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnEditScriptModule = new System.Windows.Forms.Button();
            this.cbBoxModule = new System.Windows.Forms.ComboBox();
            this.rbLoadModule = new System.Windows.Forms.RadioButton();
            this.btnEditVisualScript = new System.Windows.Forms.Button();
            this.rbVisual = new System.Windows.Forms.RadioButton();
            this.comboConnectionTag = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.btnEditScript = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.TextTestTag = new System.Windows.Forms.TextBox();
            this.TextAddTestName = new System.Windows.Forms.TextBox();
            this.ComboBoxAddToGroup = new System.Windows.Forms.ComboBox();
            this.TextTestImplMethod = new System.Windows.Forms.ComboBox();
            this.PanelTestConditions = new System.Windows.Forms.Panel();
            this.pnlNonCondition = new System.Windows.Forms.GroupBox();
            this.PreTest = new System.Windows.Forms.RadioButton();
            this.PostTest = new System.Windows.Forms.RadioButton();
            this.label10 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.chkboxInformative = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.pnlLockState = new System.Windows.Forms.Panel();
            this.comboLockState = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.PanelTestConditions.SuspendLayout();
            this.pnlNonCondition.SuspendLayout();
            this.panel3.SuspendLayout();
            this.pnlLockState.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(173, 486);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(156, 38);
            this.btnOK.TabIndex = 18;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(78, 261);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(0, 13);
            this.label6.TabIndex = 13;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(13, 147);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(29, 13);
            this.label7.TabIndex = 20;
            this.label7.Text = "Unit:";
            // 
            // txtUpperLimit
            // 
            this.txtUpperLimit.Location = new System.Drawing.Point(79, 92);
            this.txtUpperLimit.Name = "txtUpperLimit";
            this.txtUpperLimit.Size = new System.Drawing.Size(118, 20);
            this.txtUpperLimit.TabIndex = 15;
            // 
            // txtUnit
            // 
            this.txtUnit.Location = new System.Drawing.Point(79, 144);
            this.txtUnit.Name = "txtUnit";
            this.txtUnit.Size = new System.Drawing.Size(118, 20);
            this.txtUnit.TabIndex = 19;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 68);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(60, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Test Limits:";
            // 
            // lblLowerLimit
            // 
            this.lblLowerLimit.AutoSize = true;
            this.lblLowerLimit.Location = new System.Drawing.Point(13, 125);
            this.lblLowerLimit.Name = "lblLowerLimit";
            this.lblLowerLimit.Size = new System.Drawing.Size(63, 13);
            this.lblLowerLimit.TabIndex = 18;
            this.lblLowerLimit.Text = "Lower Limit:";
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
            this.comboTestLimit.Location = new System.Drawing.Point(79, 65);
            this.comboTestLimit.Name = "comboTestLimit";
            this.comboTestLimit.Size = new System.Drawing.Size(118, 21);
            this.comboTestLimit.TabIndex = 14;
            this.comboTestLimit.SelectedIndexChanged += new System.EventHandler(this.comboTestLimit_SelectedIndexChanged);
            // 
            // txtLowerLimit
            // 
            this.txtLowerLimit.Location = new System.Drawing.Point(79, 118);
            this.txtLowerLimit.Name = "txtLowerLimit";
            this.txtLowerLimit.Size = new System.Drawing.Size(118, 20);
            this.txtLowerLimit.TabIndex = 17;
            // 
            // lblUpperLimit
            // 
            this.lblUpperLimit.AutoSize = true;
            this.lblUpperLimit.Location = new System.Drawing.Point(13, 96);
            this.lblUpperLimit.Name = "lblUpperLimit";
            this.lblUpperLimit.Size = new System.Drawing.Size(63, 13);
            this.lblUpperLimit.TabIndex = 16;
            this.lblUpperLimit.Text = "Upper Limit:";
            // 
            // IsTieCondition
            // 
            this.IsTieCondition.AutoSize = true;
            this.IsTieCondition.Location = new System.Drawing.Point(16, 40);
            this.IsTieCondition.Name = "IsTieCondition";
            this.IsTieCondition.Size = new System.Drawing.Size(104, 17);
            this.IsTieCondition.TabIndex = 9;
            this.IsTieCondition.Text = "Tie to conditions";
            this.IsTieCondition.UseVisualStyleBackColor = true;
            this.IsTieCondition.CheckedChanged += new System.EventHandler(this.IsTieCondition_CheckedChanged);
            // 
            // btnEditCondition
            // 
            this.btnEditCondition.Location = new System.Drawing.Point(139, 27);
            this.btnEditCondition.Name = "btnEditCondition";
            this.btnEditCondition.Size = new System.Drawing.Size(84, 47);
            this.btnEditCondition.TabIndex = 10;
            this.btnEditCondition.Text = "Edit Conditions";
            this.btnEditCondition.UseVisualStyleBackColor = true;
            this.btnEditCondition.Click += new System.EventHandler(this.btnEditCondition_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(18, 342);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(87, 13);
            this.label8.TabIndex = 24;
            this.label8.Text = "Test Parameters:";
            // 
            // TextParameters
            // 
            this.TextParameters.Location = new System.Drawing.Point(18, 362);
            this.TextParameters.Name = "TextParameters";
            this.TextParameters.Size = new System.Drawing.Size(310, 20);
            this.TextParameters.TabIndex = 8;
            // 
            // rbPython
            // 
            this.rbPython.AutoSize = true;
            this.rbPython.Location = new System.Drawing.Point(87, 168);
            this.rbPython.Name = "rbPython";
            this.rbPython.Size = new System.Drawing.Size(58, 17);
            this.rbPython.TabIndex = 5;
            this.rbPython.TabStop = true;
            this.rbPython.Text = "Python";
            this.rbPython.UseVisualStyleBackColor = true;
            this.rbPython.CheckedChanged += new System.EventHandler(this.rbPython_CheckedChanged);
            // 
            // rbCSharp
            // 
            this.rbCSharp.AutoSize = true;
            this.rbCSharp.Location = new System.Drawing.Point(21, 168);
            this.rbCSharp.Name = "rbCSharp";
            this.rbCSharp.Size = new System.Drawing.Size(39, 17);
            this.rbCSharp.TabIndex = 4;
            this.rbCSharp.TabStop = true;
            this.rbCSharp.Text = "C#";
            this.rbCSharp.UseVisualStyleBackColor = true;
            this.rbCSharp.CheckedChanged += new System.EventHandler(this.rbCSharp_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 293);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Test Script:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Test Name:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(18, 125);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(45, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Add To:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(20, 83);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(29, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Tag:";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.btnEditScriptModule);
            this.panel1.Controls.Add(this.cbBoxModule);
            this.panel1.Controls.Add(this.rbLoadModule);
            this.panel1.Controls.Add(this.btnEditVisualScript);
            this.panel1.Controls.Add(this.rbVisual);
            this.panel1.Controls.Add(this.comboConnectionTag);
            this.panel1.Controls.Add(this.label12);
            this.panel1.Controls.Add(this.btnEditScript);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.TextTestTag);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.TextParameters);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.rbPython);
            this.panel1.Controls.Add(this.TextAddTestName);
            this.panel1.Controls.Add(this.ComboBoxAddToGroup);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.rbCSharp);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.TextTestImplMethod);
            this.panel1.Location = new System.Drawing.Point(8, 26);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(345, 436);
            this.panel1.TabIndex = 27;
            // 
            // btnEditScriptModule
            // 
            this.btnEditScriptModule.Location = new System.Drawing.Point(264, 168);
            this.btnEditScriptModule.Name = "btnEditScriptModule";
            this.btnEditScriptModule.Size = new System.Drawing.Size(67, 23);
            this.btnEditScriptModule.TabIndex = 32;
            this.btnEditScriptModule.Text = "Edit Script";
            this.btnEditScriptModule.UseVisualStyleBackColor = true;
            this.btnEditScriptModule.Click += new System.EventHandler(this.btnEditScriptModule_Click);
            // 
            // cbBoxModule
            // 
            this.cbBoxModule.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxModule.FormattingEnabled = true;
            this.cbBoxModule.ItemHeight = 13;
            this.cbBoxModule.Items.AddRange(new object[] {
            "CalibrationStepModule",
            "StandardMeasurementStepModule"});
            this.cbBoxModule.Location = new System.Drawing.Point(113, 197);
            this.cbBoxModule.Name = "cbBoxModule";
            this.cbBoxModule.Size = new System.Drawing.Size(202, 21);
            this.cbBoxModule.TabIndex = 31;
            // 
            // rbLoadModule
            // 
            this.rbLoadModule.AutoSize = true;
            this.rbLoadModule.Location = new System.Drawing.Point(18, 201);
            this.rbLoadModule.Name = "rbLoadModule";
            this.rbLoadModule.Size = new System.Drawing.Size(87, 17);
            this.rbLoadModule.TabIndex = 30;
            this.rbLoadModule.TabStop = true;
            this.rbLoadModule.Text = "Load Module";
            this.rbLoadModule.UseVisualStyleBackColor = true;
            this.rbLoadModule.CheckedChanged += new System.EventHandler(this.rbLoadModule_CheckedChanged);
            // 
            // btnEditVisualScript
            // 
            this.btnEditVisualScript.Location = new System.Drawing.Point(227, 264);
            this.btnEditVisualScript.Name = "btnEditVisualScript";
            this.btnEditVisualScript.Size = new System.Drawing.Size(67, 23);
            this.btnEditVisualScript.TabIndex = 29;
            this.btnEditVisualScript.Text = "Edit Script";
            this.btnEditVisualScript.UseVisualStyleBackColor = true;
            this.btnEditVisualScript.Visible = false;
            this.btnEditVisualScript.Click += new System.EventHandler(this.btnEditVisualScript_Click);
            // 
            // rbVisual
            // 
            this.rbVisual.AutoSize = true;
            this.rbVisual.Location = new System.Drawing.Point(164, 168);
            this.rbVisual.Name = "rbVisual";
            this.rbVisual.Size = new System.Drawing.Size(53, 17);
            this.rbVisual.TabIndex = 28;
            this.rbVisual.TabStop = true;
            this.rbVisual.Text = "Visual";
            this.rbVisual.UseVisualStyleBackColor = true;
            this.rbVisual.CheckedChanged += new System.EventHandler(this.rbVisual_CheckedChanged);
            // 
            // comboConnectionTag
            // 
            this.comboConnectionTag.FormattingEnabled = true;
            this.comboConnectionTag.Location = new System.Drawing.Point(21, 402);
            this.comboConnectionTag.Name = "comboConnectionTag";
            this.comboConnectionTag.Size = new System.Drawing.Size(258, 21);
            this.comboConnectionTag.TabIndex = 27;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(19, 385);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(86, 13);
            this.label12.TabIndex = 26;
            this.label12.Text = "Connection Tag:";
            // 
            // btnEditScript
            // 
            this.btnEditScript.Location = new System.Drawing.Point(150, 264);
            this.btnEditScript.Name = "btnEditScript";
            this.btnEditScript.Size = new System.Drawing.Size(67, 23);
            this.btnEditScript.TabIndex = 6;
            this.btnEditScript.Text = "Edit Script";
            this.btnEditScript.UseVisualStyleBackColor = true;
            this.btnEditScript.Visible = false;
            this.btnEditScript.Click += new System.EventHandler(this.btnEditScript_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(3, 9);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(90, 13);
            this.label9.TabIndex = 25;
            this.label9.Text = "Test Definition";
            // 
            // TextTestTag
            // 
            this.TextTestTag.Location = new System.Drawing.Point(23, 102);
            this.TextTestTag.Name = "TextTestTag";
            this.TextTestTag.Size = new System.Drawing.Size(136, 20);
            this.TextTestTag.TabIndex = 2;
            this.TextTestTag.TextChanged += new System.EventHandler(this.TextTestTag_TextChanged);
            // 
            // TextAddTestName
            // 
            this.TextAddTestName.Location = new System.Drawing.Point(21, 60);
            this.TextAddTestName.Name = "TextAddTestName";
            this.TextAddTestName.Size = new System.Drawing.Size(308, 20);
            this.TextAddTestName.TabIndex = 1;
            // 
            // ComboBoxAddToGroup
            // 
            this.ComboBoxAddToGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxAddToGroup.FormattingEnabled = true;
            this.ComboBoxAddToGroup.ItemHeight = 13;
            this.ComboBoxAddToGroup.Items.AddRange(new object[] {
            "Root"});
            this.ComboBoxAddToGroup.Location = new System.Drawing.Point(21, 141);
            this.ComboBoxAddToGroup.Name = "ComboBoxAddToGroup";
            this.ComboBoxAddToGroup.Size = new System.Drawing.Size(308, 21);
            this.ComboBoxAddToGroup.TabIndex = 7;
            // 
            // TextTestImplMethod
            // 
            this.TextTestImplMethod.Location = new System.Drawing.Point(20, 318);
            this.TextTestImplMethod.Name = "TextTestImplMethod";
            this.TextTestImplMethod.Size = new System.Drawing.Size(308, 21);
            this.TextTestImplMethod.TabIndex = 7;
            // 
            // PanelTestConditions
            // 
            this.PanelTestConditions.BackColor = System.Drawing.Color.White;
            this.PanelTestConditions.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PanelTestConditions.Controls.Add(this.pnlNonCondition);
            this.PanelTestConditions.Controls.Add(this.label10);
            this.PanelTestConditions.Controls.Add(this.IsTieCondition);
            this.PanelTestConditions.Controls.Add(this.btnEditCondition);
            this.PanelTestConditions.Location = new System.Drawing.Point(346, 26);
            this.PanelTestConditions.Name = "PanelTestConditions";
            this.PanelTestConditions.Size = new System.Drawing.Size(228, 143);
            this.PanelTestConditions.TabIndex = 28;
            // 
            // pnlNonCondition
            // 
            this.pnlNonCondition.Controls.Add(this.PreTest);
            this.pnlNonCondition.Controls.Add(this.PostTest);
            this.pnlNonCondition.Location = new System.Drawing.Point(16, 73);
            this.pnlNonCondition.Name = "pnlNonCondition";
            this.pnlNonCondition.Size = new System.Drawing.Size(159, 62);
            this.pnlNonCondition.TabIndex = 28;
            this.pnlNonCondition.TabStop = false;
            this.pnlNonCondition.Text = "Non-condition run";
            // 
            // PreTest
            // 
            this.PreTest.AutoSize = true;
            this.PreTest.Checked = true;
            this.PreTest.Location = new System.Drawing.Point(16, 25);
            this.PreTest.Name = "PreTest";
            this.PreTest.Size = new System.Drawing.Size(65, 17);
            this.PreTest.TabIndex = 11;
            this.PreTest.TabStop = true;
            this.PreTest.Text = "Pre-Test";
            this.PreTest.UseVisualStyleBackColor = true;
            // 
            // PostTest
            // 
            this.PostTest.AutoSize = true;
            this.PostTest.Location = new System.Drawing.Point(16, 44);
            this.PostTest.Name = "PostTest";
            this.PostTest.Size = new System.Drawing.Size(70, 17);
            this.PostTest.TabIndex = 12;
            this.PostTest.Text = "Post-Test";
            this.PostTest.UseVisualStyleBackColor = true;
            this.PostTest.CheckedChanged += new System.EventHandler(this.PostTest_CheckedChanged);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(3, 9);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(95, 13);
            this.label10.TabIndex = 25;
            this.label10.Text = "Test Conditions";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this.chkboxInformative);
            this.panel3.Controls.Add(this.label11);
            this.panel3.Controls.Add(this.txtUpperLimit);
            this.panel3.Controls.Add(this.label7);
            this.panel3.Controls.Add(this.lblUpperLimit);
            this.panel3.Controls.Add(this.txtLowerLimit);
            this.panel3.Controls.Add(this.txtUnit);
            this.panel3.Controls.Add(this.comboTestLimit);
            this.panel3.Controls.Add(this.label5);
            this.panel3.Controls.Add(this.lblLowerLimit);
            this.panel3.Location = new System.Drawing.Point(346, 168);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(228, 203);
            this.panel3.TabIndex = 29;
            // 
            // chkboxInformative
            // 
            this.chkboxInformative.AutoSize = true;
            this.chkboxInformative.Location = new System.Drawing.Point(16, 38);
            this.chkboxInformative.Name = "chkboxInformative";
            this.chkboxInformative.Size = new System.Drawing.Size(102, 17);
            this.chkboxInformative.TabIndex = 22;
            this.chkboxInformative.Text = "Informative Test";
            this.chkboxInformative.UseVisualStyleBackColor = true;
            this.chkboxInformative.CheckedChanged += new System.EventHandler(this.chkboxInformative_CheckedChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(13, 17);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(72, 13);
            this.label11.TabIndex = 21;
            this.label11.Text = "Test Limits:";
            // 
            // pnlLockState
            // 
            this.pnlLockState.BackColor = System.Drawing.Color.White;
            this.pnlLockState.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlLockState.Controls.Add(this.comboLockState);
            this.pnlLockState.Controls.Add(this.label13);
            this.pnlLockState.Location = new System.Drawing.Point(346, 350);
            this.pnlLockState.Name = "pnlLockState";
            this.pnlLockState.Size = new System.Drawing.Size(228, 112);
            this.pnlLockState.TabIndex = 22;
            // 
            // comboLockState
            // 
            this.comboLockState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboLockState.FormattingEnabled = true;
            this.comboLockState.Items.AddRange(new object[] {
            "User",
            "Developer",
            "SuperDeveloper"});
            this.comboLockState.Location = new System.Drawing.Point(79, 51);
            this.comboLockState.Name = "comboLockState";
            this.comboLockState.Size = new System.Drawing.Size(118, 21);
            this.comboLockState.TabIndex = 15;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(13, 23);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(73, 13);
            this.label13.TabIndex = 0;
            this.label13.Text = "Lock State:";
            // 
            // DlgTestDefinition
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(612, 536);
            this.Controls.Add(this.pnlLockState);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.PanelTestConditions);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.panel1);
            this.Name = "DlgTestDefinition";
            this.ShowIcon = false;
            this.Text = "Test Definition";
            this.Load += new System.EventHandler(this.DlgTestDefinition_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.PanelTestConditions.ResumeLayout(false);
            this.PanelTestConditions.PerformLayout();
            this.pnlNonCondition.ResumeLayout(false);
            this.pnlNonCondition.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.pnlLockState.ResumeLayout(false);
            this.pnlLockState.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ComboBox TextTestImplMethod;
        private System.Windows.Forms.ComboBox ComboBoxAddToGroup;
        private System.Windows.Forms.TextBox TextAddTestName;
        private System.Windows.Forms.TextBox TextTestTag;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboTestLimit;
        private System.Windows.Forms.TextBox txtUpperLimit;
        private System.Windows.Forms.Label lblUpperLimit;
        private System.Windows.Forms.TextBox txtLowerLimit;
        private System.Windows.Forms.Label lblLowerLimit;
        private System.Windows.Forms.TextBox txtUnit;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.RadioButton rbCSharp;
        private System.Windows.Forms.RadioButton rbPython;
        private System.Windows.Forms.Button btnEditCondition;
        private System.Windows.Forms.CheckBox IsTieCondition;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox TextParameters;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        internal System.Windows.Forms.Panel PanelTestConditions;
        private System.Windows.Forms.RadioButton PostTest;
        private System.Windows.Forms.RadioButton PreTest;
        private System.Windows.Forms.GroupBox pnlNonCondition;
        private System.Windows.Forms.Button btnEditScript;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox comboConnectionTag;
        private System.Windows.Forms.Panel pnlLockState;
        private System.Windows.Forms.ComboBox comboLockState;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.CheckBox chkboxInformative;
        private System.Windows.Forms.RadioButton rbVisual;
        private System.Windows.Forms.Button btnEditVisualScript;
        private System.Windows.Forms.ComboBox cbBoxModule;
        private System.Windows.Forms.RadioButton rbLoadModule;
        private System.Windows.Forms.Button btnEditScriptModule;
    }
}
