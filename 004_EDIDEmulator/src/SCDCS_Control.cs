/*
 * Shows and edits a 256-byte SCDCS register image for an HDMI test device reached through a
 * CypressFx3 object, and drives the device's mode and hot plug lines. The image lives in
 * SCDCSDataBuffer: Read SCDCS fills it over I2C from offset 0, loading a .bin file replaces it,
 * Apply packs the edited controls back into fixed offsets, and Write SCDCS sends 256 bytes to the
 * device. PopulateSCDCSFields decodes the buffer into check boxes and text boxes, in hex or
 * decimal per m_HexDecimalFormat. PopulateGrid lists the same buffer eight bytes per row. The mode
 * and hot plug radio buttons, the read and write buttons and two status labels are built at
 * runtime into static fields, so the static UpdateDeviceStatus can enable or disable them. Edits
 * reach the device only in this order: Apply, then Write SCDCS.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Drawing;

using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace EDIDEmulator
{
    public partial class SCDCS_Control : UserControl
    {
        /// <summary>
        /// for selecting hex and decimal
        /// </summary>
        private bool m_HexDecimalFormat = true;

        /// <summary>
        /// true-> textbox is focused
        /// </summary>
        private bool m_EditControlFocused = false;

        /// <summary>
        /// Register image shared by every path in this class, indexed by SCDCS offset. It starts as
        /// 256 zeros. A device read replaces it with whatever ReadI2C returns, and a file load
        /// replaces it with a new array of the file's length. Apply edits it in place at fixed
        /// offsets, and Write SCDCS sends its first 256 bytes.
        /// </summary>
        byte[] SCDCSDataBuffer = new byte[256];

        /// <summary>
        /// Setter only: switching the format re-renders every field from the current buffer at
        /// once. The text boxes therefore always hold values in the format btnApply_Click will
        /// parse them with. Edits that have not been applied are overwritten by the re-render.
        /// </summary>
        public bool IsHexdecimalFormat
        {
            set
            {
                m_HexDecimalFormat = value;

                PopulateSCDCSFields(SCDCSDataBuffer);
            }
        }

        /// <summary>
        /// Refreshes device mode and hot plug state from the device
        /// </summary>
        public void SCDCSControlRefresh()
        {
            // Acts only when EdidControl.CheckStatus() is true. The mode is reloaded first,
            // because SetDeviceStatus decides whether the hot plug buttons are enabled. The hot
            // plug state reported by m_EDIDControlRef is then re-sent to the device. Any exception
            // is logged, not rethrown.
            try
            {
                if (EdidControl.CheckStatus())
                {
                    GetDeviceMode();

                    // SetHotPlugOn and SetHotPlugOFF send a command to the device, not just a UI
                    // change. A failed command leaves the radio buttons as they were.
                    if (m_EDIDControlRef.GetHotPlugValue())
                    {
                        SetHotPlugOn();
                    }
                    else
                    {
                        SetHotPlugOFF();
                    }
                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("EdidControlRefresh() :" + ex.ToString());
            }
        }

        /// <summary>
        /// These are static so the static UpdateDeviceStatus, EnableButtons and DisableButtons can
        /// reach them without an instance. CreateStaticUIComponents assigns new controls on each
        /// construction, so these fields refer to the controls of the most recently constructed
        /// instance.
        /// </summary>
        public static System.Windows.Forms.Label labelStatus;
        public static System.Windows.Forms.Label labelDeviceMode;
        private static System.Windows.Forms.RadioButton btnHotPlugOn;
        private static System.Windows.Forms.RadioButton btnHotPlugOff;
        private static System.Windows.Forms.RadioButton btnSourceMode;
        private static System.Windows.Forms.RadioButton btnSinkMode;
        private static DevComponents.DotNetBar.ButtonX btnSCDCSReadEDID;
        private static DevComponents.DotNetBar.ButtonX btnSCDCSWriteEDID;

        /// <summary>
        /// Set from the result of SetHotPlugOn. Cleared after a successful Hot Plug Off click and
        /// on every mode button click.
        /// </summary>
        private bool m_HotPlugSet;
        /// <summary>
        /// Owner passed to the constructor. It supplies the CypressFx3 object and the hot plug
        /// state read in the constructor and in SCDCSControlRefresh.
        /// </summary>
        EdidControl m_EDIDControlRef;

        /// <summary>
        /// to control cypressfx3 objects
        /// </summary>
        CypressFx3 m_RefCypress;

        /// <summary>
        /// stores status of device mode set using apps
        /// </summary>
        public Mode m_AppMode;

        /// <summary>
        /// Order matters here. InitializeComponent must run before CreateStaticUIComponents, which
        /// adds the runtime controls into the designer's tabPanStatus, tabHotPlug,
        /// tabSCDCSModeSelect and tabSCDCSread_write. UpdateDeviceStatus("Connected") enables all
        /// six runtime buttons. GetDeviceMode runs after it so that SetDeviceStatus can disable the
        /// hot plug buttons again in sink mode. The final PopulateGrid shows the zero-filled buffer
        /// as 32 rows of 00.
        /// </summary>
        public SCDCS_Control(EdidControl EDIDControlRef)
        {
            m_EDIDControlRef = EDIDControlRef;
            // Taken before InitializeComponent runs. m_RefCypress is the device object used by
            // every hardware call in this class.
            m_RefCypress = EDIDControlRef.m_CypressFx3;

            InitializeComponent();
            CreateStaticUIComponents();


            // Connection is judged by a case-sensitive substring test on CypressFx3.Status. Any
            // status without "connected" goes to the removed branch.
            if (CypressFx3.Status.Contains("connected"))
            {
                UpdateDeviceStatus("Connected");

                GetDeviceMode();

                // show HotPlug
                if (EDIDControlRef.GetHotPlugValue())
                {
                    // Only the radio button is checked here. Setting Checked from code does not
                    // raise Click, so unlike SCDCSControlRefresh no hot plug command is sent.
                    btnHotPlugOn.Checked = true;
                }
                else
                {
                    btnHotPlugOff.Checked = true;
                }

            }
            else
            {
                // "Removed" contains "Remove", so UpdateDeviceStatus disables the six runtime
                // buttons and shows the text in red.
                UpdateDeviceStatus("Removed");
            }

            PopulateGrid();
        }

        /// <summary>
        /// Updates connectivity status between Device and AEP
        /// </summary>
        /// <param name="msg">Message to be disaplyed in Status area</param>
        public static void UpdateDeviceStatus(string msg)
        {
            try
            {
                // Case-sensitive substring test. Any message containing "Remove" disables the six
                // runtime buttons and turns the label red; every other message enables them and
                // turns it green. EnableButtons also enables the hot plug buttons in sink mode,
                // until SetDeviceStatus runs again.
                if (msg.Contains("Remove"))
                {
                    // Device not connected
                    // Disbale buttons
                    DisableButtons();
                    labelStatus.ForeColor = System.Drawing.Color.Red;

                }
                else
                {
                    EnableButtons();
                    labelStatus.ForeColor = System.Drawing.Color.Green;
                }

                // A new 14 pt bold Arial font is built on every call.
                labelStatus.Font = new
                System.Drawing.Font(new System.Drawing.
                FontFamily("Arial"), 14, System.Drawing.FontStyle.Bold);


                labelStatus.Text = msg;
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("UpdateDeviceStatus :" + ex.ToString());
            }
        }

        /// <summary>
        /// Disable buttons once device is removed
        /// </summary>
        public static void DisableButtons()
        {
            // Touches only the six controls built in CreateStaticUIComponents. The designer's
            // fields and the Apply and Cancel buttons are not touched.
            btnHotPlugOff.Enabled = false;
            btnHotPlugOn.Enabled = false;
            btnSinkMode.Enabled = false;
            btnSourceMode.Enabled = false;
            btnSCDCSReadEDID.Enabled = false;
            btnSCDCSWriteEDID.Enabled = false;
        }

        /// <summary>
        /// Enable buttons once device is connected
        /// </summary>
        public static void EnableButtons()
        {
            // Enables all six controls together, including hot plug in sink mode. SetDeviceStatus
            // is what narrows this by mode.
            btnHotPlugOff.Enabled = true;
            btnHotPlugOn.Enabled = true;
            btnSinkMode.Enabled = true;
            btnSourceMode.Enabled = true;
            btnSCDCSReadEDID.Enabled = true;
            btnSCDCSWriteEDID.Enabled = true;
        }

        /// <summary>
        /// Creates static UI ele,ets
        /// </summary>
        private void CreateStaticUIComponents()
        {
            // Hot Plug radio buttons
            btnHotPlugOn = new System.Windows.Forms.RadioButton();
            btnHotPlugOff = new System.Windows.Forms.RadioButton();

            // Mode Select radio buttons
            btnSinkMode = new System.Windows.Forms.RadioButton();
            btnSourceMode = new System.Windows.Forms.RadioButton();

            // Read and Write buttons
            btnSCDCSReadEDID = new DevComponents.DotNetBar.ButtonX();
            btnSCDCSWriteEDID = new DevComponents.DotNetBar.ButtonX();

            // labelStatus and labelDeviceMode are both placed in cell (0, 1) of tabPanStatus,
            // below label1. labelDeviceMode starts hidden, so the status text is what shows in
            // that cell. SetDeviceStatus still keeps labelDeviceMode's text current.
            labelStatus = new System.Windows.Forms.Label();
            labelStatus.AutoSize = true;
            labelStatus.Location = new System.Drawing.Point(0, 0);
            labelStatus.Margin = new Padding(0, 0, 0, 0);
            labelStatus.Name = "labelStatus";
            labelStatus.Size = new System.Drawing.Size(46, 10);
            labelStatus.TextAlign = ContentAlignment.MiddleCenter;
            labelStatus.TabIndex = 0;
            labelStatus.Text = "";
            labelStatus.Dock = DockStyle.Fill;
            tabPanStatus.Controls.Add(labelStatus, 0, 1);

            labelDeviceMode = new Label();
            labelDeviceMode.AutoSize = true;
            labelDeviceMode.Location = new System.Drawing.Point(0, 0);
            labelDeviceMode.Margin = new Padding(0, 0, 0, 0);
            labelDeviceMode.Name = "DeviceMode";
            labelDeviceMode.Size = new System.Drawing.Size(46, 10);
            labelDeviceMode.TabIndex = 0;
            labelDeviceMode.Text = "Deivce Mode : ";
            labelDeviceMode.Dock = DockStyle.Fill;
            labelDeviceMode.ForeColor = Color.Blue;
            labelDeviceMode.Font = new
            System.Drawing.Font(new System.Drawing.
            FontFamily("Arial"), 12, System.Drawing.FontStyle.Bold);
            labelDeviceMode.Visible = false;
            tabPanStatus.Controls.Add(labelDeviceMode, 0, 1);

            // 
            // btnHotPlugOff
            //
            tabHotPlug.Controls.Add(btnHotPlugOn, 0, 0);
            btnHotPlugOff.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            btnHotPlugOff.Dock = DockStyle.Top;
            // Both hot plug buttons start disabled. UpdateDeviceStatus and SetDeviceStatus decide
            // later whether they become usable.
            btnHotPlugOff.Enabled = false;
            btnHotPlugOff.Location = new System.Drawing.Point(121, 3);
            btnHotPlugOff.Name = "btnHotPlugOff";
            btnHotPlugOff.TabIndex = 9;
            btnHotPlugOff.Text = "Hot Plug Off";
            // Click is wired, not CheckedChanged. Code that sets Checked never sends a device
            // command. A user click checks the radio button before the handler runs, even if the
            // command then fails.
            btnHotPlugOff.Click += new System.EventHandler(this.btnHotPlugOff_Click);
            tabHotPlug.Controls.Add(btnHotPlugOff, 1, 0);


            btnHotPlugOn.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            btnHotPlugOn.Dock = DockStyle.Top;
            btnHotPlugOn.Enabled = false;
            btnHotPlugOn.Location = new System.Drawing.Point(3, 3);
            btnHotPlugOn.Name = "btnHotPlugOn";
            btnHotPlugOn.TabIndex = 8;
            btnHotPlugOn.Text = "Hot Plug On";
            btnHotPlugOn.Click += new System.EventHandler(this.btnHotPlugOn_Click);
            // 
            // btnReadEDID
            // 
            btnSCDCSReadEDID.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            btnSCDCSReadEDID.Dock = System.Windows.Forms.DockStyle.Fill;
            btnSCDCSReadEDID.Enabled = false;
            btnSCDCSReadEDID.Location = new System.Drawing.Point(151, 3);
            btnSCDCSReadEDID.Name = "btnReadEDID";
            btnSCDCSReadEDID.TabIndex = 5;
            btnSCDCSReadEDID.Text = "Read SCDCS";
            // Read and Write are ButtonX push buttons, not radio buttons, so they carry no checked
            // state and need no grouping.
            btnSCDCSReadEDID.Click += new System.EventHandler(this.btnReadSCDCS_Click);


            // 
            // btnSourceSelection
            // 
            btnSourceMode.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            btnSourceMode.Dock = System.Windows.Forms.DockStyle.Fill;
            btnSourceMode.Enabled = false;
            btnSourceMode.Location = new System.Drawing.Point(0, 0);
            btnSourceMode.Name = "btnReadEDID";
            btnSourceMode.TabIndex = 5;
            btnSourceMode.Text = "Source Testing";
            btnSourceMode.Click += new System.EventHandler(this.btnSourceSelection_Click);
            // 
            // btnSinkSelection
            // 
            btnSinkMode.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            btnSinkMode.Dock = System.Windows.Forms.DockStyle.Fill;
            btnSinkMode.Enabled = false;
            btnSinkMode.Location = new System.Drawing.Point(0, 0);
            btnSinkMode.Name = "btnReadEDID";
            btnSinkMode.TabIndex = 5;
            btnSinkMode.Text = "Sink Testing";
            btnSinkMode.Click += new System.EventHandler(this.btnSinkMode_Click);
            // 
            // btnWriteEDID
            // 
            btnSCDCSWriteEDID.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            btnSCDCSWriteEDID.Dock = System.Windows.Forms.DockStyle.Fill;
            btnSCDCSWriteEDID.Enabled = false;
            btnSCDCSWriteEDID.Location = new System.Drawing.Point(3, 3);
            btnSCDCSWriteEDID.Name = "btnWriteEDID";
            btnSCDCSWriteEDID.TabIndex = 6;
            btnSCDCSWriteEDID.Text = "Write SCDCS";
            btnSCDCSWriteEDID.Click += new System.EventHandler(this.btnWriteSCDCS_Click);



            // Sink and source share tabSCDCSModeSelect, and the hot plug pair shares tabHotPlug.
            // WinForms treats each pair as one radio group, so checking one button unchecks the
            // other.
            tabSCDCSModeSelect.Controls.Add(btnSinkMode, 0, 0);
            tabSCDCSModeSelect.Controls.Add(btnSourceMode, 0, 1);
            // Write SCDCS sits in column 0, to the left of Read SCDCS in column 1.
            tabSCDCSread_write.Controls.Add(btnSCDCSWriteEDID, 0, 0);
            tabSCDCSread_write.Controls.Add(btnSCDCSReadEDID, 1, 0);

            // Re-adds the hot plug pair to its final cells in tabHotPlug's single column: On in
            // row 0 and Off in row 1. This replaces the column 1 position that Off was given
            // earlier.
            tabHotPlug.Controls.Add(btnHotPlugOn, 0, 0);
            tabHotPlug.Controls.Add(btnHotPlugOff, 0, 1);


        }

        /// <summary>
        /// Set Hot Plug as off
        /// </summary>
        /// <returns></returns>
        public bool SetHotPlugOFF()
        {
            // Returns the device's result, and the Off radio button is checked only on success.
            // Unlike SetHotPlugOn, this method leaves m_HotPlugSet alone; btnHotPlugOff_Click
            // clears it.
            bool SuccessStatus = false;

            SuccessStatus = m_RefCypress.SetHPDOFF(200);
            if (SuccessStatus)
                btnHotPlugOff.Checked = true;

            return SuccessStatus;
        }

        /// <summary>
        /// Set Hot Plug On
        /// </summary>
        /// <returns></returns>
        public bool SetHotPlugOn()
        {
            // The device result goes straight into m_HotPlugSet, so a failed command also clears
            // the field. The On radio button is checked only on success.
            bool SuccessStatus = m_RefCypress.SetHPDOn(10);
            if (SuccessStatus)
                btnHotPlugOn.Checked = true;


            m_HotPlugSet = SuccessStatus;

            return SuccessStatus;
        }

        /// <summary>
        /// m_HotPlugSet is cleared only if the device accepted the Off command.
        /// </summary>
        private void btnHotPlugOff_Click(object sender, EventArgs e)
        {
            bool flag = SetHotPlugOFF();

            if (flag)
            {
                m_HotPlugSet = false;
            }
        }

        /// <summary>
        /// The result is not used here, because SetHotPlugOn has already recorded it in
        /// m_HotPlugSet.
        /// </summary>
        private void btnHotPlugOn_Click(object sender, EventArgs e)
        {
            bool flag = SetHotPlugOn();
        }

        /// <summary>
        /// To read SCDCS data from the device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReadSCDCS_Click(object sender, EventArgs e)
        {
            // Blocks the UI thread for 200 ms before the read starts.
            System.Threading.Thread.Sleep(200);

            bool SuccessFlag = false;
            try
            {

                // When CypressFx3.Connected is false, nothing happens and no message is shown.
                if (CypressFx3.Connected)
                {
                    // for UI data
                    List<byte> Data = new List<byte>();

                    // to read 256 Bytes of SCDCS data
                    int SizeToRead = 256;

                    //for SCDCS - read request offset address
                    ushort ioffset = 0X00;

                    int icounter = 0;

                    try
                    {
                        // Replaces the whole buffer with ReadI2C's result for 256 bytes from
                        // offset 0. Edits applied to the buffer but not yet written are lost.
                        SCDCSDataBuffer = ModuleHelper.
                        ReadI2C(ref m_RefCypress, ioffset, SizeToRead);
                    }
                    catch (Exception ex)
                    {
                        // icounter is never changed from 0. Any read exception therefore shows
                        // "Invalid Address" and returns, and the previous buffer is kept because
                        // the assignment never completed.
                        if (icounter < 1)
                        {
                            ex.ToString();
                            MessageBox.Show("Invalid Address");
                            return;
                        }
                    }


                    //update UI

                    //update Grid
                    if (SCDCSDataBuffer != null)
                    {
                        // Fields are decoded before the grid is rebuilt, and both read the same
                        // new buffer.
                        PopulateSCDCSFields(SCDCSDataBuffer);
                        PopulateGrid();
                    }
                }

            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("Exception in btnReadSCDCS_Click :" + ex.ToString());
            }


        }

        /// <summary>
        /// Populate SCDCS details from byte array
        /// </summary>
        /// <param name="SCDCSDataBuffer">byte data</param>
        private void PopulateSCDCSFields(byte[] SCDCSDataBuffer)
        {
            try
            {
                // Decodes fixed SCDCS offsets into the controls: single bits at 0x10, 0x20, 0x21,
                // 0x30, 0x40 and 0xC0 go to check boxes, and bytes or byte pairs go to text boxes.
                // The parameter hides the field of the same name, and every caller passes that
                // field. An empty array leaves the controls untouched. Indexes run up to 0xFF.
                if (SCDCSDataBuffer.Count() != 0)
                {
                    //update flags
                    //  bits only> 2 : RR_Test , 1: CED_Update, 0: Status_Update
                    int iRetVal;

                    //Bit 2,1,0
                    iRetVal = SCDCSDataBuffer[0x10] & 0x07;
                    //Add RRTest
                    if((iRetVal >>2) == 1)
                    {
                        // Worked example with 0x10 = 0x05, so iRetVal is 5. 5 >> 2 is 1, so
                        // RR_Test is checked. (5 & 2) >> 1 is 0, so CED_Update is cleared. 5 & 1
                        // is 1, so Status_Update is checked. The 0x07 mask makes bit 2 the top
                        // bit, so the shift test sees only that bit.
                        chkBoxRR_Test.Checked = true;                        
                    }
                    else
                    {
                        chkBoxRR_Test.Checked = false;
                    }

                    // add cedupdate
                    if (((iRetVal & 0x02) >> 1) == 1)
                    {
                        chkBoxCED_Update.Checked = true;
                    }
                    else
                    {
                        chkBoxCED_Update.Checked = false;
                    }

                    //add status update
                    if ((iRetVal & 0x01) == 1)
                    {
                        chkBoxStatus_Update.Checked = true;
                    }
                    else
                    {
                        chkBoxStatus_Update.Checked = false;
                    }

                    //Bit 1,0
                    iRetVal = SCDCSDataBuffer[0x20] & 0x03;

                    //for TMDS - Clock ratio
                    if ((iRetVal>>1) == 1)
                    {
                        // 0x20 is masked to bits 1 and 0. Bit 1 drives TMDS_Bit_Clock_Ratio and
                        // bit 0 drives Scrambling_Enable, and btnApply_Click packs them back the
                        // same way.
                        chkBoxTMDS_Bit_Clock_Ratio.Checked = true;
                    }
                    else
                    {
                        chkBoxTMDS_Bit_Clock_Ratio.Checked = false;
                    }

                    //for scambling modeenable
                    if ((iRetVal & 0x01) == 1)
                    {
                        chkBoxScrambling_Enable.Checked = true;
                    }
                    else
                    {
                        chkBoxScrambling_Enable.Checked = false;
                    }

                    //Bit 0
                    iRetVal = SCDCSDataBuffer[0x21] & 0x01;

                    //for scambling modestatus
                    if (iRetVal == 1)
                    {
                        // Only bit 0 of 0x21 is shown. btnApply_Click writes 0x21 back as 0 or 1,
                        // so any other bits in that byte do not survive an Apply.
                        chkBoxScramblingStatus.Checked = true;
                    }
                    else
                    {
                        chkBoxScramblingStatus.Checked = false;
                    }

                    //Bit 0
                    iRetVal = SCDCSDataBuffer[0x30] & 0x01;

                    //for configuration - RRenable
                    if (iRetVal == 1)
                    {
                        // Bit 0 of 0x30. As with 0x21, Apply rewrites the whole byte from this one
                        // check box.
                        chkBoxRR_Enable.Checked = true;
                    }
                    else
                    {
                        chkBoxRR_Enable.Checked = false;
                    }


                    //Bit 3 - 0
                    iRetVal = SCDCSDataBuffer[0x40] & 0x0f;

                    //for status 
                    // clock detected
                    if ((iRetVal & 0x01) == 1)
                    {
                        // The low nibble of 0x40 holds the status: bit 0 is clock detected, and
                        // bits 1 to 3 are channels 0 to 2 locked. With 0x40 = 0x0B,
                        // Clock_Detected, Ch0_Locked and Ch2_Locked are checked and Ch1_Locked is
                        // not.
                        chkBoxClock_Detected.Checked = true;
                    }
                    else
                    {
                        chkBoxClock_Detected.Checked = false;
                    }

                    //Ch0-Locked
                    if (((iRetVal & 0x02)>>1) == 1)
                    {
                        chkBoxCh0_Locked.Checked = true;
                    }
                    else
                    {
                        chkBoxCh0_Locked.Checked = false;
                    }

                    //Ch1-Locked
                    if (((iRetVal & 0x04)>>2) == 1)
                    {
                        chkBoxCh1_Locked.Checked = true;
                    }
                    else
                    {
                        chkBoxCh1_Locked.Checked = false;
                    }

                    //Ch2-Locked
                    if (((iRetVal & 0x08) >>3)== 1)
                    {
                        chkBoxCh2_Locked.Checked = true;
                    }
                    else
                    {
                        chkBoxCh2_Locked.Checked = false;
                    }

                    //for device ID 8 Bytes
                    // device id string
                    List<byte> iDeviceIdString = new List<byte>();
                    for (int iLoop = 0; iLoop < 8; iLoop++)
                    {
                        // The eight bytes from 0xD3 to 0xDA are decoded as ASCII. Zero bytes come
                        // through as NUL characters in the text box, and bytes above 0x7F become
                        // '?'.
                        iDeviceIdString.Add(SCDCSDataBuffer[(0XD3) + iLoop]);
                    }
                    txtBoxDeviceIDString.Text = System.Text.Encoding.ASCII.GetString(iDeviceIdString.ToArray());

                    if (m_HexDecimalFormat)
                    {
                        // In hex mode each byte becomes "0x" plus at least two uppercase hex
                        // digits; for example, 1 gives "0x01".
                        txtBoxSinkVersion.Text = "0x" + SCDCSDataBuffer[0x01].ToString("X").PadLeft(2, '0');
                        txtBoxSourceVersion.Text = "0x" + SCDCSDataBuffer[0x02].ToString("X").PadLeft(2, '0');

                        String strErrorCount = "";

                        // Each error count is two bytes stored low byte first. The high byte
                        // (0x51) is shown first, so 0x51 = 0x01 and 0x50 = 0x2A show as "0x01
                        // 0x2A", the order btnApply_Click splits back.
                        strErrorCount = "0x" + SCDCSDataBuffer[0x51].ToString("X").PadLeft(2, '0') + " ";
                        strErrorCount += "0x" + SCDCSDataBuffer[0x50].ToString("X").PadLeft(2, '0');
                        txtBoxChannelZeroErrorCount.Text = strErrorCount;

                        strErrorCount = "0x" + SCDCSDataBuffer[0x53].ToString("X").PadLeft(2, '0') + " ";
                        strErrorCount += "0x" + SCDCSDataBuffer[0x52].ToString("X").PadLeft(2, '0');
                        txtBoxChannelOneErrorCount.Text = strErrorCount;

                        strErrorCount = "0x" + SCDCSDataBuffer[0x55].ToString("X").PadLeft(2, '0') + " ";
                        strErrorCount += "0x" + SCDCSDataBuffer[0x54].ToString("X").PadLeft(2, '0');
                        txtBoxChannelTwoErrorCount.Text = strErrorCount;

                        txtBoxCharacterErrorCountCheckSum.Text = "0x" + SCDCSDataBuffer[0x56].ToString("X").PadLeft(2, '0');

                        // 0xC0 holds two fields: bit 7 is the test read request flag and bits 6 to
                        // 0 are the delay. With 0xC0 = 0x85 the box is checked and the delay is 5.
                        // The delay text gets no "0x" prefix, so 5 shows as "05"; Apply strips
                        // "0x" anyway, so both forms parse.
                        iRetVal = SCDCSDataBuffer[0xC0];
                        //bit 7
                        if ((iRetVal>>7) == 1)
                        {
                            chkBoxTestReadRequest.Checked = true;
                        }
                        else
                        {
                            chkBoxTestReadRequest.Checked = false;
                        }

                        // TestReadRequestDelay
                        //Bit  : 6 - 0
                        txtBoxReadRequestDelay.Text = (iRetVal & 0x7F).ToString("X").PadLeft(2, '0');

                        // The three OUI bytes are shown in stored order, 0xD0 first, each with its
                        // own prefix.
                        String strManuOUI = "";
                        strManuOUI = "0x" + SCDCSDataBuffer[0xD0].ToString("X").PadLeft(2, '0') + " ";
                        strManuOUI += "0x" + SCDCSDataBuffer[0xD1].ToString("X").PadLeft(2, '0') + " ";
                        strManuOUI += "0x" + SCDCSDataBuffer[0xD2].ToString("X").PadLeft(2, '0');
                        txtBoxManufacturerOUI.Text = strManuOUI;
                        // 0xDB packs two four-bit fields: the high nibble is the hardware major
                        // revision and the low nibble the minor. 0x21 shows as "0x2" and "0x1".
                        // PadLeft(1) has no effect, since a nibble is always one hex digit.
                        txtBoxHardwareMajorRevision.Text = "0x" + ((SCDCSDataBuffer[0xDB]>> 4)).ToString("X").PadLeft(1, '0');
                        txtBoxHardwareMinorRevision.Text = "0x" + ((SCDCSDataBuffer[0xDB] & 0x0F)).ToString("X").PadLeft(1, '0');
                        txtBoxSWMajorVersion.Text = "0x" + SCDCSDataBuffer[0xDC].ToString("X").PadLeft(2, '0');
                        txtBoxSWMinorVersion.Text = "0x" + SCDCSDataBuffer[0xDD].ToString("X").PadLeft(2, '0');
                    }
                    else
                    {
                        // Decimal mode shows plain byte values with no prefix.
                        txtBoxSinkVersion.Text = SCDCSDataBuffer[0x01].ToString();
                        txtBoxSourceVersion.Text = SCDCSDataBuffer[0x02].ToString();

                        int iLoop =0; ;

                        iLoop = 0;
                        // The two bytes are joined into one number, with the high byte 0x51
                        // shifted left 8 bits. For example, 0x01 and 0x2A give 256 + 42 = 298.
                        iLoop = SCDCSDataBuffer[0x51];
                        iLoop = (iLoop << 8 ) | SCDCSDataBuffer[0x50];
                        txtBoxChannelZeroErrorCount.Text = iLoop.ToString();

                        iLoop = 0;
                        iLoop = SCDCSDataBuffer[0x53];
                        iLoop = (iLoop << 8) | SCDCSDataBuffer[0x52];
                        txtBoxChannelOneErrorCount.Text = iLoop.ToString();

                        iLoop = 0;
                        iLoop = SCDCSDataBuffer[0x55];
                        iLoop = (iLoop << 8) | SCDCSDataBuffer[0x54];
                        txtBoxChannelTwoErrorCount.Text = iLoop.ToString();

                        txtBoxCharacterErrorCountCheckSum.Text = SCDCSDataBuffer[0x56].ToString();

                        // Same split as in hex mode, bit 7 for the flag and bits 6 to 0 for the
                        // delay, but the delay is shown in decimal.
                        iRetVal = SCDCSDataBuffer[0xC0];
                        //bit 7
                        if ((iRetVal>>7) == 1)
                        {
                            chkBoxTestReadRequest.Checked = true;
                        }
                        else
                        {
                            chkBoxTestReadRequest.Checked = false;
                        }

                        // TestReadRequestDelay
                        //Bit  : 6 - 0
                        txtBoxReadRequestDelay.Text = (iRetVal &0x7F).ToString();


                        iLoop = 0;
                        // The OUI is joined with 0xD0 as the most significant byte. For example,
                        // 0x01, 0x02 and 0x03 give 0x010203 = 66051.
                        iLoop = SCDCSDataBuffer[0xD0];
                        iLoop = (iLoop << 8) | SCDCSDataBuffer[0xD1];
                        iLoop = (iLoop << 8) | SCDCSDataBuffer[0xD2];
                        txtBoxManufacturerOUI.Text = iLoop.ToString();

                        // Each nibble is shown as a number from 0 to 15.
                        txtBoxHardwareMajorRevision.Text = ((SCDCSDataBuffer[0xDB] >> 4)).ToString();
                        txtBoxHardwareMinorRevision.Text = ((SCDCSDataBuffer[0xDB] & 0x0F)).ToString();
                        txtBoxSWMajorVersion.Text = SCDCSDataBuffer[0xDC].ToString();
                        txtBoxSWMinorVersion.Text = SCDCSDataBuffer[0xDD].ToString();
                    }

                    // Manufacturer Specific, always shown in hex
                    String AddStr = "";
                    // 0xDE to 0xFF is 34 bytes, each written as "0xNN " with a trailing space, in
                    // either format. btnApply_Click strips the prefixes and spaces and reads the
                    // digits back as hex pairs.
                    for (int iLoop = 0xDE; iLoop <= 0xFF; iLoop++)
                    {
                        AddStr += "0x" + SCDCSDataBuffer[iLoop].ToString("X").PadLeft(2, '0') + " ";
                    }
                    txtBoxManufacturerSpecific.Text = AddStr;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including an index past the end of a buffer shorter than 256 bytes,
                // are logged and swallowed. Controls set before the exception keep their new
                // values.
                ModuleHelper.DebugLoggerWrite("Exception in PopulateGrid :" + ex.ToString());
            }
        }

        /// <summary>
        /// To clear SCDCS deatils from UI
        /// </summary>
        private void ClearSCDCSData()
        {
            try
            {
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sends the buffer, not the text boxes: edits reach the device only after Apply has packed
        /// them into SCDCSDataBuffer.
        /// </summary>
        internal void btnWriteSCDCS_Click(object sender, EventArgs e)
        {
            bool SuccessStatus = false;
            try
            {


                if (CypressFx3.Connected)
                {

                    this.Cursor = Cursors.WaitCursor;

                    byte[] Data = new byte[256];
                    int SizeToRead = 256;

                    // Copies the first 256 bytes into a fresh array. A shorter buffer, such as one
                    // from a small loaded file, throws here, and the outer catch logs the
                    // exception.
                    for (int icount = 0; icount < SizeToRead; icount++)
                    {
                        Data[icount] = SCDCSDataBuffer[icount];
                    }

                    ushort ioffset = 0x00;

                    // Writes all 256 bytes from register offset 0 in one call. A false result is
                    // reported to the user in a message box.
                    SuccessStatus = m_RefCypress.WriteI2C(0x04, ioffset, Data, SizeToRead);

                    this.Cursor = Cursors.Default;

                    if (!SuccessStatus)
                        MessageBox.Show("Write SCDCS failed");

                }
                // The cursor is reset on both paths. The log says "Write failed" also when the
                // device was not connected, because SuccessStatus stays false.
                this.Cursor = Cursors.Default;

                ModuleHelper.DebugLoggerWrite(SuccessStatus ? "Write completed" : "Write failed");

            }
            catch (Exception Ex)
            {
                ModuleHelper.DebugLoggerWrite("Exception in btnWriteEDID_Click :" + Ex.ToString());
            }
        }

        private void btnSinkMode_Click(object sender, EventArgs e)
        {
            // m_HotPlugSet is cleared before the mode change, whatever the outcome.
            m_HotPlugSet = false;
            SetToSinkMode();
            // SetToSinkMode already re-reads the mode and sets the radio buttons through
            // GetDeviceMode. This block repeats that from m_AppMode, so the buttons show the mode
            // the device reported, not the one clicked.
            if (m_AppMode == Mode.SinkTestingMode)
            {
                btnSinkMode.Checked = true;
                btnSourceMode.Checked = false;
            }
            else
            {
                btnSinkMode.Checked = false;
                btnSourceMode.Checked = true;
            }
        }

        private void btnSourceSelection_Click(object sender, EventArgs e)
        {
            try
            {
              
                    // Same flow as btnSinkMode_Click, but any exception here is swallowed without
                    // logging.
                    m_HotPlugSet = false;

                    SetToSourceMode();
                    if (m_AppMode == Mode.SinkTestingMode)
                    {
                        btnSinkMode.Checked = true;
                        btnSourceMode.Checked = false;
                    }
                    else
                    {
                        btnSinkMode.Checked = false;
                        btnSourceMode.Checked = true;
                    }
                
            }
            catch (Exception)
            {
            
            }
        }

        /// <summary>
        /// Get Device mode deatils and displays in UI
        /// </summary>
        /// <returns>true - in sink, false - in source</returns>
        public bool GetDeviceMode()
        {
            // m_AppMode is replaced with the mode the device reports. SetDeviceStatus then updates
            // the mode label, the radio buttons and the hot plug enabling from it. The returned
            // flag comes from the out parameter of CypressFx3.GetDeviceMode, separately from
            // m_AppMode.
            bool bDeviceMode;

            // to update app with new device mode
            m_AppMode = m_RefCypress.GetDeviceMode(out bDeviceMode);

            //update device status UI
            SetDeviceStatus();

            return bDeviceMode;
        }

        private void SetDeviceStatus()
        {
            // Any mode other than SinkTestingMode is shown as source testing. Hot plug buttons are
            // enabled only in source mode, which overrides what EnableButtons set.
            if (m_AppMode == Mode.SinkTestingMode)
            {
                labelDeviceMode.Text = "Device Mode: Sink Testing";
                btnSourceMode.Checked = false;
                btnSinkMode.Checked = true;

                btnHotPlugOn.Enabled = false;
                btnHotPlugOff.Enabled = false;
            }
            else
            {
                labelDeviceMode.Text = "Device Mode: Source Testing";
                btnSourceMode.Checked = true;
                btnSinkMode.Checked = false;

                btnHotPlugOn.Enabled = true;
                btnHotPlugOff.Enabled = true;
            }
        }

        internal bool SetToSourceMode()
        {
            bool bDeviceMode;

            // m_AppMode is set from SetSourceMode's return value, then GetDeviceMode overwrites it
            // with a fresh query and refreshes the UI. The returned flag is SetSourceMode's out
            // value, not the re-query's.
            m_AppMode = m_RefCypress.SetSourceMode(out bDeviceMode);

            GetDeviceMode();

            return bDeviceMode;
        }

        internal bool SetToSinkMode()
        {
            bool bDeviceMode;

            // Mirrors SetToSourceMode. The reply to SetSinkMode is replaced at once by a re-query
            // through GetDeviceMode, and SetSinkMode's out flag is what gets returned.
            m_AppMode = m_RefCypress.SetSinkMode(out bDeviceMode);

            GetDeviceMode();

            return bDeviceMode;
        }


        public void PopulateGrid()
        {
            try
            {
                // Rebuilds the byte grid from scratch, eight bytes per row under the designer's
                // columns 0x00 to 0x07. The outer loop has no increment of its own; the inner loop
                // advances iLoop by 8 per row, so 256 bytes give 32 rows.
                ByteInfoGrid.PrimaryGrid.Rows.Clear();

                System.Data.DataTable dt = new System.Data.DataTable();

                List<String> columns = new List<String>();



                for (int iLoop = 0; iLoop < SCDCSDataBuffer.Length; )
                {

                    // The first cell holds the row's start offset in hex, without padding: "0X0",
                    // "0X8" and so on up to "0XF8".
                    DevComponents.DotNetBar.SuperGrid.GridRow newRow = new DevComponents.DotNetBar.SuperGrid.GridRow();

                    //First Column 
                    newRow.Cells.Add(
                        new DevComponents.DotNetBar.SuperGrid.GridCell(
                        "0X" + iLoop.ToString("X")));

                    for (int iLoop2 = 0; iLoop2 < 8; iLoop2++)
                    {
                        DevComponents.DotNetBar.SuperGrid.GridCell dnc_cell;

                        // Grid cells are always two hex digits without a prefix, whatever
                        // m_HexDecimalFormat says.
                        dnc_cell = new DevComponents.DotNetBar.SuperGrid.GridCell(
                        SCDCSDataBuffer[iLoop].ToString("X").PadLeft(2, '0'));

                        newRow.Cells.Add(dnc_cell);
                        iLoop++;
                    }


                    ByteInfoGrid.PrimaryGrid.Rows.Add(newRow);

                }
            }
            catch (Exception ex)
            {
                // If the buffer length is not a multiple of 8, the last row reads past the end.
                // The exception is logged, and the rows already added stay in the grid.
                ModuleHelper.DebugLoggerWrite(ex.ToString());
                ModuleHelper.DebugLoggerWrite("Exception in PopulateGrid " + ex.ToString());
            }
        }

        /// <summary>
        /// Parses every edit control into local bytes first and writes them into SCDCSDataBuffer
        /// only at the end. Any parse exception therefore leaves the buffer untouched and shows
        /// "Invalid value entered". Text is read as hex or decimal per m_HexDecimalFormat, matching
        /// how PopulateSCDCSFields displayed it. Nothing is sent to the device here; Write SCDCS
        /// does that.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                byte iSINK_VER_ADDRESS = 0;
                byte iSOURCE_VER_CONFIGURATION_ADDRESS = 0;

                byte iUPDATE_FLAG_ADDRESS = 0;

                // bit : 1-0
                byte iTMDS_CONFIGURATION_ADDRESS = 0;

                byte iSCRAMBLER_STATUS_ADDRESS = 0;

                byte iCONFIGURATION_ADDRESS = 0;

                byte iSTATUS_FLAGS_ADDRESS = 0;

                //2 Bytes
                byte iCHAR_ERR_CH0_ADDRESS_L = 0;
                byte iCHAR_ERR_CH0_ADDRESS_H = 0;

                byte iCHAR_ERR_CH1_ADDRESS_L = 0;
                byte iCHAR_ERR_CH1_ADDRESS_H = 0;

                byte iCHAR_ERR_CH2_ADDRESS_L = 0;
                byte iCHAR_ERR_CH2_ADDRESS_H = 0;

                byte iCHAR_ERR_DETERMINISTIC_CHECKSUM_ADDRESS = 0;

                byte iTEST_CONFIGURATION_ADDRESS = 0;

                byte iMANUFACTURER_OUI_ADDRESS0 = 0;
                byte iMANUFACTURER_OUI_ADDRESS1 = 0;
                byte iMANUFACTURER_OUI_ADDRESS2 = 0;

                byte iHW_SW_REVISION = 0;

                byte iDEVICE_ID_SW_MAJ_VERSION_ADDRESS = 0;
                byte iDEVICE_ID_SW_MIN_VERSION_ADDRESS = 0;

                byte[] iDeviceIdStrVal = new byte[8];

                byte[] iManufacturerSpecificVal = new byte[34];

                // 1 Byte
                iUPDATE_FLAG_ADDRESS = 0x00;

                // Rebuilds 0x10 from the three check boxes: RR_Test is bit 2, CED_Update bit 1 and
                // Status_Update bit 0. Bits 3 to 7 of the old byte are cleared, so all three
                // checked gives 0x07.
                if (chkBoxRR_Test.Checked)
                    iUPDATE_FLAG_ADDRESS |= 0x04;

                if (chkBoxCED_Update.Checked)
                    iUPDATE_FLAG_ADDRESS |= 0x02;

                if (chkBoxStatus_Update.Checked)
                    iUPDATE_FLAG_ADDRESS |= 0x01;

                // 1 Bytes
                iTMDS_CONFIGURATION_ADDRESS = 0;

                // 0x20: TMDS_Bit_Clock_Ratio sets bit 1 and Scrambling_Enable sets bit 0.
                if (chkBoxTMDS_Bit_Clock_Ratio.Checked)
                    iTMDS_CONFIGURATION_ADDRESS |= 0x02;

                if (chkBoxScrambling_Enable.Checked)
                    iTMDS_CONFIGURATION_ADDRESS |= 0x01;

                // 1 Bytes
                iSCRAMBLER_STATUS_ADDRESS = 0;

                if (chkBoxScramblingStatus.Checked)
                    iSCRAMBLER_STATUS_ADDRESS = 0x01;

                // 1 Bytes
                iCONFIGURATION_ADDRESS = 0;

                if (chkBoxRR_Enable.Checked)
                    iCONFIGURATION_ADDRESS = 0x01;

                // 1 Bytes
                iSTATUS_FLAGS_ADDRESS = 0;

                // 0x40: Ch2 sets bit 3, Ch1 bit 2, Ch0 bit 1 and clock detected bit 0. For
                // example, Clock_Detected, Ch0 and Ch2 checked give 0x0B.
                if (chkBoxCh2_Locked.Checked)
                    iSTATUS_FLAGS_ADDRESS |= 0x08;

                if (chkBoxCh1_Locked.Checked)
                    iSTATUS_FLAGS_ADDRESS |= 0x04;

                if (chkBoxCh0_Locked.Checked)
                    iSTATUS_FLAGS_ADDRESS |= 0x02;

                if (chkBoxClock_Detected.Checked)
                    iSTATUS_FLAGS_ADDRESS |= 0x01;


                //internal use - store ascii to byte variable

                byte iTemp = 0;

                List<byte> DecimalBytes = new List<byte>();
                // The device ID text is ASCII-encoded into the 8-byte array. Shorter text leaves
                // the remaining bytes zero. More than 8 characters throws here, so nothing is
                // applied. Characters outside ASCII become '?'.
                DecimalBytes = Encoding.ASCII.GetBytes(txtBoxDeviceIDString.Text).ToList();

                Int32 j = 0;
                for (int i = 0; i < DecimalBytes.Count; i++, j += 2)
                {
                    iDeviceIdStrVal[i] = DecimalBytes[i];
                }

                // Prefixes and spaces are stripped, and each following pair of hex digits becomes
                // one byte, in order. The 34 bytes shown by PopulateSCDCSFields give 68 digits and
                // round-trip unchanged. Shorter text is first left-padded with zeros to 64 digits.
                string manSpeci = txtBoxManufacturerSpecific.Text.
                    Replace("0x", "").Replace(" ", "").PadLeft(64, '0');


                j = 0;

                //convert Char String to respective hex array
                for (int i = 0; i < manSpeci.Length / 2; i++, j += 2)
                {
                    iManufacturerSpecificVal[i] = Convert.ToByte(manSpeci.Substring(j, 2), 16);
                }

                if (m_HexDecimalFormat)
                {
                    // Hex mode: "0x" is stripped and the rest parsed as base 16. Values over 0xFF
                    // or non-hex text throw, which aborts the whole Apply.
                    iSINK_VER_ADDRESS =
                    Convert.ToByte(txtBoxSinkVersion.Text.Replace("0x", ""), 16);

                    iSOURCE_VER_CONFIGURATION_ADDRESS =
                     Convert.ToByte(txtBoxSourceVersion.Text.Replace("0x", ""), 16);

                    //CharErrorCountChannelZero, shown high byte first

                    manSpeci = txtBoxChannelZeroErrorCount.Text.
                                     Replace("0x", "").Replace(" ", "").PadLeft(4, '0');

                    // The text is stripped and left-padded to four digits: the first two are the
                    // high byte and the last two the low byte. "0x01 0x2A" becomes "012A", giving
                    // H = 0x01 and L = 0x2A, stored at 0x51 and 0x50.
                    iCHAR_ERR_CH0_ADDRESS_L = Convert.ToByte(manSpeci.Substring(2, 2), 16);
                    iCHAR_ERR_CH0_ADDRESS_H = Convert.ToByte(manSpeci.Substring(0, 2), 16);

                    //CharErrorCountChannelOne

                    manSpeci = txtBoxChannelOneErrorCount.Text.
                                     Replace("0x", "").Replace(" ", "").PadLeft(4, '0');

                    iCHAR_ERR_CH1_ADDRESS_L = Convert.ToByte(manSpeci.Substring(2, 2), 16);
                    iCHAR_ERR_CH1_ADDRESS_H = Convert.ToByte(manSpeci.Substring(0, 2), 16);

                    // CharErrorCountChannelTwo

                    manSpeci = txtBoxChannelTwoErrorCount.Text.
                                     Replace("0x", "").Replace(" ", "").PadLeft(4, '0');

                    iCHAR_ERR_CH2_ADDRESS_L = Convert.ToByte(manSpeci.Substring(2, 2), 16);
                    iCHAR_ERR_CH2_ADDRESS_H = Convert.ToByte(manSpeci.Substring(0, 2), 16);

                   iCHAR_ERR_DETERMINISTIC_CHECKSUM_ADDRESS =
                     Convert.ToByte(txtBoxCharacterErrorCountCheckSum.Text.Replace("0x", ""), 16);

                    // Test configuration
                    iTEST_CONFIGURATION_ADDRESS = 0;
                    // Bit 7 comes from the check box, and the delay is ORed into the same byte.
                    // The delay has to stay within 0 to 0x7F, or it would also set bit 7.
                    if (chkBoxTestReadRequest.Checked)
                        iTEST_CONFIGURATION_ADDRESS = (1 << 7);

                    iTemp =
                     Convert.ToByte(txtBoxReadRequestDelay.Text.Replace("0x", ""), 16);
                    iTEST_CONFIGURATION_ADDRESS |= iTemp;

                    // The OUI digits are padded to six, and the first pair goes to 0xD0, matching
                    // the display order.
                    manSpeci = txtBoxManufacturerOUI.Text
                    .Replace("0x", "").Replace(" ", "").PadLeft(6, '0');

                    iMANUFACTURER_OUI_ADDRESS0 =
                     Convert.ToByte(manSpeci.Substring(0, 2), 16);

                    iMANUFACTURER_OUI_ADDRESS1 =
                     Convert.ToByte(manSpeci.Substring(2, 2), 16);

                    iMANUFACTURER_OUI_ADDRESS2 =
                     Convert.ToByte(manSpeci.Substring(4, 2), 16);

                  // The major text is right-padded to two digits, so "0x2" becomes "20" = 0x20,
                  // which lands in the high nibble. The minor value is masked to the low nibble.
                  // Major 2 and minor 1 give 0xDB = 0x21.
                  iHW_SW_REVISION =
                    (Byte)((0xF0 & (Convert.ToByte(txtBoxHardwareMajorRevision.Text.Replace("0x", "").Replace(" ", "").PadRight(2, '0'), 16))) |
                    (0x0F & (Convert.ToByte(txtBoxHardwareMinorRevision.Text.Replace("0x", "").Replace(" ", ""), 16))));
                  iDEVICE_ID_SW_MAJ_VERSION_ADDRESS =
                     Convert.ToByte(txtBoxSWMajorVersion.Text.Replace("0x", "").Replace(" ", ""), 16);
                  iDEVICE_ID_SW_MIN_VERSION_ADDRESS =
                     Convert.ToByte(txtBoxSWMinorVersion.Text.Replace("0x", "").Replace(" ", ""), 16);
                }
                else
                {
                    // Decimal mode: Convert.ToByte with base 10 throws for values above 255 and
                    // for text with a prefix or spaces, which aborts the Apply.
                    iSINK_VER_ADDRESS =
                    Convert.ToByte(txtBoxSinkVersion.Text, 10);

                    iSOURCE_VER_CONFIGURATION_ADDRESS =
                     Convert.ToByte(txtBoxSourceVersion.Text, 10);

                    //CharErrorCountChannelZero
                    int iLoop = 0;
                    // int.TryParse leaves 0 on bad text, so an invalid error count silently
                    // becomes 0 instead of aborting the Apply. BitConverter.GetBytes gives four
                    // bytes in machine order; on little-endian hardware index 0 is the low byte.
                    // So 298 yields L = 0x2A and H = 0x01, and anything above 65535 keeps only its
                    // low 16 bits.
                    int.TryParse(txtBoxChannelZeroErrorCount.Text, out iLoop);
                    byte[] manSpeci2 = BitConverter.GetBytes(iLoop);
                    if (manSpeci2.Length >= 1)
                        iCHAR_ERR_CH0_ADDRESS_L = manSpeci2[0];
                    else
                        iCHAR_ERR_CH0_ADDRESS_L = 0;

                    if (manSpeci2.Length >= 2)
                        iCHAR_ERR_CH0_ADDRESS_H = manSpeci2[1];
                    else
                        iCHAR_ERR_CH0_ADDRESS_H = 0;


                    //CharErrorCountChannelOne 
                    iLoop = 0;
                    int.TryParse(txtBoxChannelOneErrorCount.Text, out iLoop);
                    manSpeci2 = BitConverter.GetBytes(iLoop);

                    if (manSpeci2.Length >= 1)
                        iCHAR_ERR_CH1_ADDRESS_L = manSpeci2[0];
                    else
                        iCHAR_ERR_CH1_ADDRESS_L = 0;

                    if (manSpeci2.Length >= 2)
                        iCHAR_ERR_CH1_ADDRESS_H = manSpeci2[1];
                    else
                        iCHAR_ERR_CH1_ADDRESS_H = 0;

                    //CharErrorCountChannelTwo
                    iLoop = 0;
                    int.TryParse(txtBoxChannelTwoErrorCount.Text, out iLoop);
                    manSpeci2 = BitConverter.GetBytes(iLoop);

                    if (manSpeci2.Length >= 1)
                        iCHAR_ERR_CH2_ADDRESS_L = manSpeci2[0];
                    else
                        iCHAR_ERR_CH2_ADDRESS_L = 0;

                    if (manSpeci2.Length >= 2)
                        iCHAR_ERR_CH2_ADDRESS_H = manSpeci2[1];
                    else
                        iCHAR_ERR_CH2_ADDRESS_H = 0;

                   iCHAR_ERR_DETERMINISTIC_CHECKSUM_ADDRESS =
                     Convert.ToByte(txtBoxCharacterErrorCountCheckSum.Text, 10);

                    // Test configuration
                    iTEST_CONFIGURATION_ADDRESS = 0;
                    // Same bit 7 flag plus delay as in hex mode, with the delay read in decimal.
                    if (chkBoxTestReadRequest.Checked)
                        iTEST_CONFIGURATION_ADDRESS = (1 << 7);

                    iTemp =
                     Convert.ToByte(txtBoxReadRequestDelay.Text, 10);
                    iTEST_CONFIGURATION_ADDRESS |= iTemp;

                    //Manufacturer OUI byte convert, first byte is the most significant
                    iLoop = 0;
                    // The OUI number is split so that byte 2 of the little-endian array, the most
                    // significant of the three, goes to 0xD0. For example, 66051 = 0x010203 gives
                    // 0x01, 0x02 and 0x03. Bad text becomes 0.
                    int.TryParse(txtBoxManufacturerOUI.Text, out iLoop);
                    manSpeci2 = BitConverter.GetBytes(iLoop);

                    if (manSpeci2.Length >= 3)
                        iMANUFACTURER_OUI_ADDRESS0 = manSpeci2[2];
                    else
                        iMANUFACTURER_OUI_ADDRESS0 = 0;

                    if (manSpeci2.Length >= 2)
                        iMANUFACTURER_OUI_ADDRESS1 = manSpeci2[1];
                    else
                        iMANUFACTURER_OUI_ADDRESS1 = 0;

                    if (manSpeci2.Length >= 1)
                        iMANUFACTURER_OUI_ADDRESS2 = manSpeci2[0];
                    else
                        iMANUFACTURER_OUI_ADDRESS2 = 0;

                    // The major value is shifted into the high nibble and the minor masked into
                    // the low one, so 2 and 1 give 0x21. Values above 15 lose their upper bits.
                    iHW_SW_REVISION =
                    (Byte)((0xF0 & (Convert.ToByte(txtBoxHardwareMajorRevision.Text, 10) << 4)) |
                    (0x0F & (Convert.ToByte(txtBoxHardwareMinorRevision.Text, 10))));

                    iDEVICE_ID_SW_MAJ_VERSION_ADDRESS =
                     Convert.ToByte(txtBoxSWMajorVersion.Text, 10);

                    iDEVICE_ID_SW_MIN_VERSION_ADDRESS =
                     Convert.ToByte(txtBoxSWMinorVersion.Text, 10);
                }

                //internal use - update the SCDCS buffer with address and Value
                SCDCSDataBuffer[0x01] = iSINK_VER_ADDRESS;
                // All parsing has succeeded by this point, and from here the fixed offsets read by
                // PopulateSCDCSFields are overwritten. Offsets this method does not assign keep
                // their previous values.
                SCDCSDataBuffer[0x02] = iSOURCE_VER_CONFIGURATION_ADDRESS;

                SCDCSDataBuffer[0x10] = iUPDATE_FLAG_ADDRESS;

                SCDCSDataBuffer[0x20] = iTMDS_CONFIGURATION_ADDRESS;
                SCDCSDataBuffer[0x21] = iSCRAMBLER_STATUS_ADDRESS;
                
                SCDCSDataBuffer[0x30] = iCONFIGURATION_ADDRESS;
                
                SCDCSDataBuffer[0x40] = iSTATUS_FLAGS_ADDRESS;

                SCDCSDataBuffer[0x50] = iCHAR_ERR_CH0_ADDRESS_L;
                SCDCSDataBuffer[0x51] = iCHAR_ERR_CH0_ADDRESS_H;

                SCDCSDataBuffer[0x52] = iCHAR_ERR_CH1_ADDRESS_L;
                SCDCSDataBuffer[0x53] = iCHAR_ERR_CH1_ADDRESS_H;

                SCDCSDataBuffer[0x54] = iCHAR_ERR_CH2_ADDRESS_L;
                SCDCSDataBuffer[0x55] = iCHAR_ERR_CH2_ADDRESS_H;

                SCDCSDataBuffer[0x56] = iCHAR_ERR_DETERMINISTIC_CHECKSUM_ADDRESS;

                SCDCSDataBuffer[0xC0] = iTEST_CONFIGURATION_ADDRESS;

                SCDCSDataBuffer[0xD0] = iMANUFACTURER_OUI_ADDRESS0;
                SCDCSDataBuffer[0xD1] = iMANUFACTURER_OUI_ADDRESS1;
                SCDCSDataBuffer[0xD2] = iMANUFACTURER_OUI_ADDRESS2;

                SCDCSDataBuffer[0xDB] = iHW_SW_REVISION;

                SCDCSDataBuffer[0xDC] = iDEVICE_ID_SW_MAJ_VERSION_ADDRESS;
                SCDCSDataBuffer[0xDD] = iDEVICE_ID_SW_MIN_VERSION_ADDRESS;

                for (int i = 0; i < iDeviceIdStrVal.Length; i++)
                {
                    // The device ID fills 0xD3 to 0xDA and the manufacturer-specific bytes fill
                    // 0xDE to 0xFF. That is 8 and 34 bytes, ending exactly at the last index of a
                    // 256-byte buffer.
                    SCDCSDataBuffer[0xD3 + i] = iDeviceIdStrVal[i];
                }

                for (int i = 0; i < iManufacturerSpecificVal.Length; i++)
                {
                    SCDCSDataBuffer[0xDE + i] = iManufacturerSpecificVal[i];
                }
                
                // Only the grid is refreshed. The fields keep the text as typed rather than a
                // re-rendered form.
                PopulateGrid();
            }
            catch (Exception Ex)
            {
                ModuleHelper.DebugLoggerWrite("Exception in btnApply_Click :" + Ex.ToString());
                MessageBox.Show("Invalid value entered. Nothing was applied.");
            }
        }

        /// <summary>
        /// Discards unapplied edits by re-rendering every field from the buffer. The buffer holds
        /// the result of the last read, load or Apply.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // to reset all the UI controls by populating loaded file buffer
            PopulateSCDCSFields(SCDCSDataBuffer);
        }

        /// <summary>
        /// To save SCDCS data as file
        /// </summary>
        /// <returns></returns>
        internal string SaveSCDCSFile()
        {
            string strDeviceFileName = "";
            try
            {

                // The dialog result is not checked. A cancelled dialog leaves FileName empty,
                // which skips the write and returns an empty string.
                SaveFileDialog spaveFile = new SaveFileDialog();
                spaveFile.AddExtension = true;
                spaveFile.Filter = "Binary (*.bin)|*.bin";
                spaveFile.DefaultExt = ".bin";
                spaveFile.ShowDialog();

                if (spaveFile.FileName != "")
                {
                    strDeviceFileName = spaveFile.FileName;

                    string newFilePath = spaveFile.FileName;

                    // FileMode.Create truncates any existing file. The buffer is written byte by
                    // byte, so the file is exactly as long as the buffer, normally 256 bytes.
                    using (BinaryWriter writer = new BinaryWriter(File.Open(newFilePath, FileMode.Create)))
                    {
                        for (int iLoop = 0; iLoop < SCDCSDataBuffer.Length; iLoop++)
                        {
                            writer.Write(SCDCSDataBuffer[iLoop]);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("Exception in SaveSCDCSFile :" + ex.ToString());
            }
            return strDeviceFileName;
        }

        /// <summary>
        /// To read and fill SCDCS data from file
        /// </summary>
        /// <returns></returns>
        internal string ReadSCDCSFile()
        {
            string returnFileName = "";
            try
            {
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                // Cancelling leaves FileName empty, and File.Exists returns false for it, so
                // nothing is loaded and an empty string is returned.
                openFileDialog1.ShowDialog();

                if (File.Exists(openFileDialog1.FileName))
                {
                    returnFileName = openFileDialog1.FileName;

                    using (BinaryReader reader = new BinaryReader(File.Open(openFileDialog1.FileName, FileMode.Open)))
                    {
                        // The buffer is replaced by one sized to the file, so its length follows
                        // the file rather than staying at 256.
                        SCDCSDataBuffer = new byte[reader.BaseStream.Length];

                        for (int iLoop = 0; iLoop < reader.BaseStream.Length; iLoop++)
                        {
                            SCDCSDataBuffer[iLoop] = reader.ReadByte();
                        }
                    }

                    // The grid is rebuilt first, then the fields, both from the newly loaded
                    // buffer. Nothing is written to the device until Write SCDCS.
                    PopulateGrid();
                    PopulateSCDCSFields(SCDCSDataBuffer);

                }
            }
            catch (Exception ex)
            {
                ModuleHelper.DebugLoggerWrite("Exception in ReadSCDCSFile :" + ex.ToString());
            }

            return returnFileName;
        }

        /// <summary>
        /// Gives the grid focus when the mouse enters a cell
        /// </summary>
        private void ByteInfoGrid_CellMouseEnter(object sender, DevComponents.DotNetBar.SuperGrid.GridCellEventArgs e)
        {
            // Moves focus to the grid each time the pointer enters any of its cells.
            ByteInfoGrid.Focus();
        }

        private void tabSCDCSFields_MouseEnter(object sender, EventArgs e)
        {
            // Moves focus to the auto-scrolling field panel when the pointer enters it, which
            // takes focus away from whichever text box had it.
            tabSCDCSFields.Focus();
        }
    }
}
