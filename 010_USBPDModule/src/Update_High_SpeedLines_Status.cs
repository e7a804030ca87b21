/*
 * Shows a Windows Forms dialog that asks the operator whether a reference device enumerated over
 * the USB data lines, and records the Yes or No answer on the supplied test result object. The
 * constructor picks the setup picture and prompt text from the role and cease-check flags. A
 * caller that wants the tester kept alive during the wait calls Update_Timeout_Time, which starts
 * a timer that pings the tester on each tick. A button click or closing the form stops and
 * disposes that timer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using AppFrameWork;
using DevComponents.DotNetBar;

namespace USB_PDModule
{
    public class Update_High_SpeedLines_Status : Form
    {
        private System.Timers.Timer m_updateTestTimeOut = null;
        /// <summary>
        /// Timer interval in milliseconds, applied by Update_Timeout_Time: 7000 gives one tester
        /// ping about every seven seconds.
        /// </summary>
        private int iTimeInterval_ms = 7000;
        TestCaseHelper.PDTestResult tstobj = null;
        private bool bIsUFPSet = false;
        private bool bIsCeaseChk = false;
        int iTimeout = 120;    // Functional HS test timeout(s)
        PD_TesterCommCfg objCommConfig = null;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="testObj">Test Result object</param>
        /// <param name="bIsUFPSetup">USB Role</param>
        /// <param name="bIsCeasedCheck">Enumeration checking</param>
        public Update_High_SpeedLines_Status(PD_TesterCommCfg objComCfg, TestCaseHelper.PDTestResult testObj, bool bIsUFPSetup, bool bIsCeasedCheck)
        {
            InitializeComponent();
            tstobj = testObj;
            bIsUFPSet = bIsUFPSetup;
            bIsCeaseChk = bIsCeasedCheck;
            // Created here but not started; nothing ticks until Update_Timeout_Time sets the
            // interval, attaches the handler and starts it.
            m_updateTestTimeOut = new System.Timers.Timer();
            this.objCommConfig = objComCfg;
            Update_UI();
        }

        private void Update_UI()
        {
            try
            {
                if (bIsUFPSet)
                {
                    pnlSetupImg.BackgroundImageLayout = ImageLayout.Zoom;
                    pnlSetupImg.BackgroundImage = Properties.Resources.Functional_HS_Data_UFP_Setup;
                }
                else
                {
                    pnlSetupImg.BackgroundImageLayout = ImageLayout.Zoom;
                    pnlSetupImg.BackgroundImage = Properties.Resources.Functional_HS_Data_DFP_Setup;
                }

                // In cease-check mode the designer prompt, which asks about successful
                // enumeration, is replaced so that Yes now means enumeration stopped.
                if (bIsCeaseChk)
                    lblEnumDesc.Text = "Verify enumeration status in the Reference device using CV tool or in Device manager,\r\n" +
                        "Click Yes if the enumeration is ceased, else Click No\r\n";
            }
            catch (Exception e)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Update_High_SpeedLine_Status-> Update_UI " + e);
            }
        }

        private void btnYes_Click(object sender, EventArgs e)
        {
            try
            {
                tstobj.UpdateTestResult(TestResult.Pass);
                // The timer is stopped before Close so no further ping runs while the dialog is
                // closing; Close also raises FormClosing, which repeats the stop and dispose.
                m_updateTestTimeOut.Stop();
                m_updateTestTimeOut.Dispose();
                Close();
            }
            catch (Exception)
            { }
        }

        private void btnNo_Click(object sender, EventArgs e)
        {
            try
            {
                tstobj.UpdateTestResult(TestResult.Fail);
                // The failure text depends on the mode: in cease-check mode, No means the device
                // is still enumerated rather than failing to enumerate.
                tstobj.UpdateTestDesc(bIsCeaseChk ? "Enumeration not ceased" : "Enumeration failed");
                m_updateTestTimeOut.Stop();
                m_updateTestTimeOut.Dispose();
                Close();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Runs on every close path, including the window's close box. The timer is therefore
        /// stopped even when no answer was given, and in that case the test result is left
        /// unchanged.
        /// </summary>
        private void Update_High_SpeedLines_Status_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                m_updateTestTimeOut.Stop();
                m_updateTestTimeOut.Dispose();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each call attaches another Elapsed handler, so calling this twice makes every tick ping
        /// the tester twice.
        /// </summary>
        public void Update_Timeout_Time()
        {
            try
            {
                m_updateTestTimeOut.Interval = iTimeInterval_ms;
                m_updateTestTimeOut.Elapsed += new System.Timers.ElapsedEventHandler(Update_TestStatus_Label);
                m_updateTestTimeOut.Start();
            }
            catch (Exception e)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Update_High_SpeedLines_Status->Update_Timeout_Time" + e);
            }
        }

        private void Update_TestStatus_Label(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "#Functional debug - Ping tester alive status: " + DateTime.Now.ToString());
                // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread.
                // Exceptions are logged here so that later ticks still run.
                this.objCommConfig.objTester.Ping_Tester_Status();
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Update_High_SpeedLines_Status->Update_TestStatus_Label" + ex);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer components container is released here; the tester-ping timer is
            // stopped and disposed by the button handlers and FormClosing instead.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Update_High_SpeedLines_Status));
            btnYes = new ButtonX();
            btnNo = new ButtonX();
            eDPHighSpeedStatusGrpBox = new DevComponents.DotNetBar.Controls.GroupPanel();
            pnlSetupImg = new Panel();
            lblEnumDesc = new Label();
            lblEnumStatus = new Label();
            lblTstStatusDesc = new Label();
            lblTimingStatus = new Label();
            eDPHighSpeedStatusGrpBox.SuspendLayout();
            SuspendLayout();
            // 
            // Yes button
            // 
            btnYes.AccessibleRole = AccessibleRole.PushButton;
            btnYes.ColorTable = eButtonColor.OrangeWithBackground;
            btnYes.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnYes.Location = new Point(671, 405);
            btnYes.Margin = new Padding(2);
            btnYes.Name = "btnYes";
            btnYes.Size = new System.Drawing.Size(80, 30);
            btnYes.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            btnYes.TabIndex = 21;
            btnYes.Text = "Yes";
            btnYes.Click += new EventHandler(btnYes_Click);
            // 
            // No button
            // 
            btnNo.AccessibleRole = AccessibleRole.PushButton;
            btnNo.ColorTable = eButtonColor.OrangeWithBackground;
            btnNo.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnNo.Location = new Point(778, 405);
            btnNo.Margin = new Padding(2);
            btnNo.Name = "btnNo";
            btnNo.Size = new System.Drawing.Size(80, 30);
            btnNo.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            btnNo.TabIndex = 22;
            btnNo.Text = "No";
            btnNo.Click += new EventHandler(btnNo_Click);
            // 
            // Groupbox Panel
            // 
            eDPHighSpeedStatusGrpBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            eDPHighSpeedStatusGrpBox.CanvasColor = SystemColors.Control;
            eDPHighSpeedStatusGrpBox.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            eDPHighSpeedStatusGrpBox.Controls.Add(pnlSetupImg);
            eDPHighSpeedStatusGrpBox.Controls.Add(lblEnumDesc);
            eDPHighSpeedStatusGrpBox.Controls.Add(btnNo);
            eDPHighSpeedStatusGrpBox.Controls.Add(lblEnumStatus);
            eDPHighSpeedStatusGrpBox.Controls.Add(btnYes);
            eDPHighSpeedStatusGrpBox.Controls.Add(lblTstStatusDesc);
            eDPHighSpeedStatusGrpBox.Controls.Add(lblTimingStatus);
            eDPHighSpeedStatusGrpBox.DisabledBackColor = Color.Empty;
            eDPHighSpeedStatusGrpBox.Font = new Font("Times New Roman", 10F);
            eDPHighSpeedStatusGrpBox.Location = new Point(7, 12);
            eDPHighSpeedStatusGrpBox.Name = "eDPHighSpeedStatusGrpBox";
            eDPHighSpeedStatusGrpBox.Size = new System.Drawing.Size(892, 468);
            // 
            // 
            // 
            eDPHighSpeedStatusGrpBox.Style.BackColor = Color.Transparent;
            eDPHighSpeedStatusGrpBox.Style.BackColor2 = Color.Transparent;
            eDPHighSpeedStatusGrpBox.Style.BackColorGradientAngle = 90;
            eDPHighSpeedStatusGrpBox.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            eDPHighSpeedStatusGrpBox.Style.BorderBottomWidth = 1;
            eDPHighSpeedStatusGrpBox.Style.BorderColor = Color.Maroon;
            eDPHighSpeedStatusGrpBox.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            eDPHighSpeedStatusGrpBox.Style.BorderLeftWidth = 1;
            eDPHighSpeedStatusGrpBox.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            eDPHighSpeedStatusGrpBox.Style.BorderRightWidth = 1;
            eDPHighSpeedStatusGrpBox.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            eDPHighSpeedStatusGrpBox.Style.BorderTopWidth = 1;
            eDPHighSpeedStatusGrpBox.Style.CornerDiameter = 4;
            eDPHighSpeedStatusGrpBox.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            eDPHighSpeedStatusGrpBox.Style.CornerTypeBottomLeft = DevComponents.DotNetBar.eCornerType.Square;
            eDPHighSpeedStatusGrpBox.Style.CornerTypeBottomRight = DevComponents.DotNetBar.eCornerType.Square;
            eDPHighSpeedStatusGrpBox.Style.CornerTypeTopLeft = DevComponents.DotNetBar.eCornerType.Square;
            eDPHighSpeedStatusGrpBox.Style.CornerTypeTopRight = DevComponents.DotNetBar.eCornerType.Square;
            eDPHighSpeedStatusGrpBox.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            eDPHighSpeedStatusGrpBox.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            eDPHighSpeedStatusGrpBox.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            // 
            // 
            // 
            eDPHighSpeedStatusGrpBox.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            eDPHighSpeedStatusGrpBox.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            eDPHighSpeedStatusGrpBox.TabIndex = 26;
            eDPHighSpeedStatusGrpBox.Text = "USB 2.0/3.1 Communication Status";
            // 
            // pnlSetupImg
            // 
            pnlSetupImg.Location = new Point(30, 111);
            pnlSetupImg.Name = "pnlSetupImg";
            pnlSetupImg.Size = new System.Drawing.Size(828, 268);
            pnlSetupImg.TabIndex = 32;
            // 
            // lblEnumDesc
            // 
            lblEnumDesc.AutoSize = true;
            lblEnumDesc.Font = new Font("Arial", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblEnumDesc.Location = new Point(27, 45);
            lblEnumDesc.Name = "lblEnumDesc";
            lblEnumDesc.Size = new System.Drawing.Size(811, 48);
            lblEnumDesc.TabIndex = 31;
            lblEnumDesc.Text = "Verify enumeration status in the Reference device using CV tool or in Device manager\r\nClick Yes if the enumeration is success, else Click No";
            // 
            // lblEnumStatus
            // 
            lblEnumStatus.AutoSize = true;
            lblEnumStatus.Font = new Font("Arial", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblEnumStatus.Location = new Point(313, 12);
            lblEnumStatus.Name = "lblEnumStatus";
            lblEnumStatus.Size = new System.Drawing.Size(190, 24);
            lblEnumStatus.TabIndex = 29;
            lblEnumStatus.Text = "Enumeration status";
            // 
            // lblTstStatusDesc
            // 
            lblTstStatusDesc.AutoSize = true;
            lblTstStatusDesc.Location = new Point(27, 353);
            lblTstStatusDesc.Name = "lblTstStatusDesc";
            lblTstStatusDesc.Size = new System.Drawing.Size(138, 16);
            lblTstStatusDesc.TabIndex = 34;
            lblTstStatusDesc.Text = "Test execution ends in ";
            lblTstStatusDesc.Visible = false;
            // 
            // lblTimingStatus
            // 
            lblTimingStatus.AutoSize = true;
            lblTimingStatus.Location = new Point(165, 353);
            lblTimingStatus.Name = "lblTimingStatus";
            lblTimingStatus.Size = new System.Drawing.Size(13, 16);
            lblTimingStatus.TabIndex = 33;
            lblTimingStatus.Text = "-";
            lblTimingStatus.Visible = false;
            // 
            // Update_High_SpeedLines_Status
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = SystemColors.Control;
            ClientSize = new System.Drawing.Size(911, 492);
            Controls.Add(eDPHighSpeedStatusGrpBox);
            ForeColor = SystemColors.ActiveCaptionText;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "Update_High_SpeedLines_Status";
            Text = "USB-C Functional Test Data Communication Status";
            FormClosing += new FormClosingEventHandler(Update_High_SpeedLines_Status_FormClosing);
            eDPHighSpeedStatusGrpBox.ResumeLayout(false);
            eDPHighSpeedStatusGrpBox.PerformLayout();
            ResumeLayout(false);

        }

        #endregion

        private ButtonX btnYes;
        private ButtonX btnNo;
        private DevComponents.DotNetBar.Controls.GroupPanel eDPHighSpeedStatusGrpBox;
        private Label lblEnumDesc;
        private Label lblEnumStatus;
        private Panel pnlSetupImg;
        private Label lblTimingStatus;
        private Label lblTstStatusDesc;
    }
}
