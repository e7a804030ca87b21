/*
 * Shows one PDO's three voltage and three current levels as checkboxes, along with three
 * current-step sizes, and reports which ones the user has ticked. The constructor fills the labels
 * from the supplied lists and keeps the lists. The "Run PDO" box ticks or clears every option at
 * once. GetPdoSelectionDetails then reads the boxes back into value lists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace USB_PDModule.SourcePowerTests
{
    public partial class PdoConfigControl : UserControl
    {
        #region data members
        private int m_PdoIndex; /* PDO index of this control's instance */
        /// <summary>
        /// Index 0, 1 and 2 hold the min, mid and max values; these lists are assigned only when
        /// the constructor's count check passes.
        /// </summary>
        private List<double> m_voltage;
        private List<double> m_current;
        #endregion

        #region constructor(s)
        public PdoConfigControl(int PdoIndex, List<double> voltage, List<double> current)
        {
            InitializeComponent();

            // Both lists must hold exactly three entries; otherwise only a debug message is
            // written, and the index, the labels and the stored lists are left as they were.
            if((voltage.Count != 3) || (current.Count != 3))
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Display, "Invalid values passed into PdoConfigControl's contructor");
            }
            else
            {
                // Appends to the designer text, so index 2 turns "PDO#" into "PDO#2".
                MainGrpPanel.Text += PdoIndex.ToString ();
                chkBoxRunPdo.Text += PdoIndex.ToString();
                m_PdoIndex = PdoIndex;
                m_voltage = voltage;
                m_current = current;
                PopulateVoltageData(voltage);
                PopulateCurrentData(current);
            }           
        }
        #endregion

        #region private functions

        private void PopulateVoltageData(List<double> voltage)
        {
            // Uses the default double formatting, so 5 becomes "5 V" and 3.25 becomes "3.25 V".
            chkBoxMinVolt.Text = voltage[0].ToString() + " V";
            chkBoxMidVolt.Text = voltage[1].ToString() + " V";
            chkBoxMaxVolt.Text = voltage[2].ToString() + " V";        
        }

        private void PopulateCurrentData(List<double> current)
        {
            chkBoxMinCrnt.Text = current[0].ToString() + " A";
            chkBoxMidCrnt.Text = current[1].ToString() + " A";
            chkBoxMaxCrnt.Text = current[2].ToString() + " A";       
        }

        /// <summary>
        /// Copies the master state onto all nine option boxes; each box can still be changed on its
        /// own afterwards.
        /// </summary>
        private void chkBoxRunPdo_CheckedChanged(object sender, EventArgs e)
        {
            bool chkBoxRunPdoStatus = ((DevComponents.DotNetBar.Controls.CheckBoxX)sender).Checked;
            chkBoxMinVolt.Checked = chkBoxRunPdoStatus;
            chkBoxMidVolt.Checked = chkBoxRunPdoStatus;
            chkBoxMaxVolt.Checked = chkBoxRunPdoStatus;
            chkBoxMinCrnt.Checked = chkBoxRunPdoStatus;
            chkBoxMidCrnt.Checked = chkBoxRunPdoStatus;
            chkBoxMaxCrnt.Checked = chkBoxRunPdoStatus;
            chkBoxStep50ma.Checked = chkBoxRunPdoStatus;
            chkBoxStep500ma.Checked = chkBoxRunPdoStatus;
            chkBoxStep100ma.Checked = chkBoxRunPdoStatus;
        }

        #endregion

        #region public functions

        /// <summary>
        /// Builds new lists on each call, so a list is empty when none of its boxes are checked.
        /// Values go in min, mid, max order, rounded to three decimals (4.99995 becomes 5). Steps
        /// are in amps, 500 mA first.
        /// </summary>
        public void GetPdoSelectionDetails(out int PdoIndex, out List<double> voltage, out List<double> current, out List<double> currentStep)
        {
            PdoIndex = m_PdoIndex;
            voltage = new List<double>();
            current = new List<double>();
            currentStep = new List<double>();

            if (chkBoxMinVolt.Checked)          voltage.Add(Math.Round(m_voltage[0], 3));
            if (chkBoxMidVolt.Checked)          voltage.Add(Math.Round(m_voltage[1], 3));
            if (chkBoxMaxVolt.Checked)          voltage.Add(Math.Round(m_voltage[2], 3));
            if (chkBoxMinCrnt.Checked)          current.Add(Math.Round(m_current[0], 3));
            if (chkBoxMidCrnt.Checked)          current.Add(Math.Round(m_current[1], 3));
            if (chkBoxMaxCrnt.Checked)          current.Add(Math.Round(m_current[2], 3));
            if (chkBoxStep500ma.Checked)        currentStep.Add(0.5);
            if (chkBoxStep100ma.Checked)        currentStep.Add(0.1);
            if (chkBoxStep50ma.Checked)         currentStep.Add(0.05);
        }

        #endregion
    }
}
