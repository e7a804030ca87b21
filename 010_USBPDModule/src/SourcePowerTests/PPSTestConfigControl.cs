/*
 * Builds a scrollable WinForms panel with one PdoConfigControl row per PPS source PDO from the
 * port 1 VIF, each with three suggested voltages and currents. The caller reads the chosen values
 * back as PPS_CL_Configuration objects. PopulateVifDetails must run first: it rebuilds the rows
 * and the running width and height that ControlSize reports, and GetPdoSelectionDetails reads the
 * controls it created.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace USB_PDModule.SourcePowerTests
{
    public class PPSTestConfigControl : UserControl
    {
        public Size ControlSize
        {
            get
            {
                // Adds 45 pixels to the widest row's width; the height is the sum of the label and
                // control heights.
                return new Size(m_TotalWidth + 45, m_TotalHeight);
            }
        }

        private TableLayoutPanel tabLayout;

        private int m_TotalHeight = 0;

        private int m_TotalWidth = 0;

        private List<PdoConfigControl> m_PdoConfigControls = new List<PdoConfigControl>();

        private System.ComponentModel.IContainer components = null;

        public PPSTestConfigControl()
        {
            InitializeComponent();
        }



        public void PopulateVifDetails()
        {
            // Stays null when the VIF has no source PDOs, which leads to the "not loaded" label
            // below.
            List<SOURCE_PDO> Port1_SourcePdo = null;

            if (USB_PDModule.ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO.Count > 0 && USB_PDModule.ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO[0] != null)
                Port1_SourcePdo = USB_PDModule.ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO;
            else if (USB_PDModule.ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO.Count > 0)
                Port1_SourcePdo = USB_PDModule.ModuleHelper.VIFInfo_VIF_Port1.ListSourcePDO;

            // Everything is cleared first, so calling this again rebuilds the rows instead of
            // appending to them.
            m_PdoConfigControls.Clear();
            tabLayout.Controls.Clear();
            tabLayout.RowStyles.Clear();
            tabLayout.RowStyles.Add(new RowStyle());
            m_TotalHeight = 0;
            m_TotalWidth = 0;
            if (Port1_SourcePdo != null && Port1_SourcePdo.Count > 0)
            {
                Label descLabel = new Label();
                descLabel.AutoSize = true;

                tabLayout.Controls.Add(descLabel);
                m_TotalHeight += descLabel.Height;

                for (int i = 0; i < Port1_SourcePdo.Count; i++)
                {
                    //PPS Portocol
                    if (Port1_SourcePdo[i].Supply_Type == SelvaDex.PowerSupplyType.PPS_Supply)
                    {
                        int index = i + 1;
                        double minVoltage = Port1_SourcePdo[i].MinVoltage.DecValue;
                        double maxVoltage = Port1_SourcePdo[i].MaxVoltage.DecValue;
                        double iMax = Port1_SourcePdo[i].MaxCurrent.DecValue;

                        List<double> voltageList = new List<double>();
                        voltageList.Add(minVoltage);
                        // Midpoint voltage: for example, min 3.3 and max 21 give 12.15.
                        voltageList.Add((minVoltage + maxVoltage) / 2.0);
                        voltageList.Add(maxVoltage);

                        List<double> currentList = new List<double>();
                        currentList.Add(1.00);
                        // Midpoint current is half the maximum plus 0.5: a 3 A maximum gives 1.0,
                        // 2.0 and 3.0.
                        currentList.Add(iMax / 2 + 0.5);
                        currentList.Add(iMax);

                        PdoConfigControl cntrl = new PdoConfigControl(index, voltageList, currentList);
                        // Each row is given an absolute height of the control's height plus 50
                        // pixels.
                        tabLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, cntrl.Height + 50));
                        tabLayout.Controls.Add(cntrl);
                        m_PdoConfigControls.Add(cntrl);
                        m_TotalHeight += cntrl.Height;
                        m_TotalWidth = Math.Max(m_TotalWidth, cntrl.Width);
                    }
                }


            }
            else
            {
                Label descLabel = new Label();
                descLabel.Text = "VIF File not loaded!";
                descLabel.AutoSize = true;

                tabLayout.Controls.Add(descLabel);
                m_TotalHeight += descLabel.Height;
                m_TotalWidth = Math.Max(m_TotalWidth, descLabel.Width);
            }
        }

        public List<PPS_CL_Configuration> GetPdoSelectionDetails()
        {
            List<PPS_CL_Configuration> pdoSelectDetails = new List<PPS_CL_Configuration>();

            foreach (PdoConfigControl cntrl in m_PdoConfigControls)
            {
                int pdoIndex;
                List<double> cl1; List<double> cl2; List<double> cl3;

                cntrl.GetPdoSelectionDetails(out pdoIndex, out cl1, out cl2, out cl3);

                // The lists are passed in the order cl2, cl1, cl3, and the 1-based PDO index is
                // converted back to 0-based.
                pdoSelectDetails.Add(new PPS_CL_Configuration(cl2, cl1, cl3, pdoIndex - 1));
            }

            return pdoSelectDetails;
        }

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
            this.tabLayout = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // tabLayout
            // 
            this.tabLayout.AutoScroll = true;
            this.tabLayout.AutoSize = true;
            this.tabLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tabLayout.ColumnCount = 1;
            this.tabLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tabLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabLayout.Location = new System.Drawing.Point(0, 0);
            this.tabLayout.Name = "tabLayout";
            this.tabLayout.RowCount = 1;
            this.tabLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabLayout.Size = new System.Drawing.Size(0, 0);
            this.tabLayout.TabIndex = 0;
            // 
            // PPSTestConfigControl
            // 
            this.AutoScroll = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tabLayout);
            this.Name = "TestConfigControl";
            this.Size = new System.Drawing.Size(0, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
