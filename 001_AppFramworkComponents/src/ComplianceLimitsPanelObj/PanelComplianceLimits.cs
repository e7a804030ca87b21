/*
 * Shows which tests have conditional compliance limits and lets the user edit and save them. A
 * combo box lists every conditional test in the shared AppFrameWorkHelper.TestTree. Each test that
 * already has conditional iterations gets its own tab page, holding one button per iteration. The
 * override dialog edits the iterations of the selected test, and the tabs are then rebuilt from
 * the tree. Saving writes the whole tree to XML. Initiaize must run first: it fills the combo,
 * initializes the base panel, then builds the tabs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AppFramworkComponents.TestListObj;
using AppFrameWork;
using AppFramworkComponents.Properties;
using AppFramworkComponents.TestConditionsObj;

namespace AppFramworkComponents.ComplianceLimitsPanelObj
{
    public partial class PanelComplianceLimits : BaseBRIVATRAPanel, IAppPanel
    {
        /// <summary>
        /// Holds one tab page per conditional test that has limits. It is added at 0,0 in the
        /// constructor and moved below the combo and buttons by InitializePanel.
        /// </summary>
        private TabControl oTabControl = new TabControl();

        public PanelComplianceLimits()
        {
            InitializeComponent();
            this.AppPanelType = PanelType.LIMITS;
            this.Icon = Resources.Limits;
            this.HostRef = null;
            this.DisplayName = "Compliance Limits";
            this.PanelName = "LIMITS";
            oTabControl.Location = new Point(0, 0);
            this.Controls.Add(oTabControl);
        }

        /// <summary>
        /// InitializePanel runs before the base initialization. An exception or a false result from
        /// either one returns false without building the tabs. CreateComplianceLimitsControls sits
        /// outside the try, so exceptions from it reach the caller.
        /// </summary>
        public Boolean Initiaize(AppFrameWork.Host host)
        {
            try
            {
                InitializePanel();
                if (base.Initiaize(host) == false)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            CreateComplianceLimitsControls();

            return true;
        }

        /// <summary>
        /// The selection is cleared before the tree is queried. If the tree returns null or an
        /// empty list, the method returns early and the earlier combo items stay in place.
        /// Otherwise the combo is refilled with conditional nodes only, and the first one is
        /// selected if there is any.
        /// </summary>
        public void InitializePanel()
        {
            oTabControl.Location = new Point(30, 70);
            oTabControl.Size = new Size(600, 150);
            comboBoxAllTests.SelectedIndex = -1;
            List<TestNode> lNodeNames = AppFrameWorkHelper.TestTree.GetAllTestName(AppFrameWorkHelper.TestTree.Node);
            if (lNodeNames == null)
                return;
            if (lNodeNames.Count == 0)
                return;
            comboBoxAllTests.Items.Clear();
            foreach (TestNode testNode in lNodeNames)
            {
                if (testNode.IsConditional == true)
                {
                    comboBoxAllTests.Items.Add(testNode);
                }
            }
            if (comboBoxAllTests.Items.Count > 0)
                comboBoxAllTests.SelectedIndex = 0;
        }

        #region IAppPanel Interface Members
        IAppPanel IAppPanel.GetUI()
        {
            return this;
        }

        int IAppPanel.Width
        {
            get { return base.Width; }
            set { base.Width = value; }
        }


        int IAppPanel.Height
        {
            get { return base.Height; }
            set { base.Height = value; }
        }

        /// <summary>
        /// Only the combo box is refreshed here; the tab pages are left as they are. Any exception
        /// becomes a false result.
        /// </summary>
        Boolean IAppPanel.UpdateProperties()
        {
            Boolean bRetVal = true;
            try
            {
                InitializePanel();
            }
            catch (Exception )
            {
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Does the same as UpdateProperties: it refreshes the combo only and reports an exception
        /// as false.
        /// </summary>
        Boolean IAppPanel.UpdateUI()
        {
            Boolean bRetVal = true;
            try
            {
                InitializePanel();
            }
            catch (Exception)
            {
                bRetVal = false;
            }
            return bRetVal;
        }
        #endregion

        /// <summary>
        /// Clears and rebuilds every page from the current tree. A page is added only for a
        /// conditional node whose ConditionalLimits holds at least one item. The page Name comes
        /// from the node Tag and its caption from TestNodeName.
        /// </summary>
        private void CreateComplianceLimitsControls()
        {
            oTabControl.TabPages.Clear();
            List<TestNode> lNodeNames = AppFrameWorkHelper.TestTree.GetAllTestName(AppFrameWorkHelper.TestTree.Node);

            if (lNodeNames == null)
                return;

            foreach (TestNode oNode in lNodeNames)
            {
                if (oNode.IsConditional == false)
                    continue;
                if (oNode.ConditionalLimits == null)
                    continue;
                if (oNode.ConditionalLimits.lConditionalItems.Count == 0)
                    continue;
                TabPage oPage = new TabPage();
                oPage.BackColor = Color.White;
                oPage.Name = oNode.Tag;
                oPage.Text = oNode.TestNodeName;
                oPage.Size = new Size(200, 500);
                oTabControl.TabPages.Add(oPage);
                CreateComplianceLimitsButton(oPage, oNode);
            }
        }

        /// <summary>
        /// Button size comes from the widest comma-separated piece and the largest piece count
        /// among the iterations. For example, a longest piece of 10 characters and at most 3 pieces
        /// give a width of max(5+150,50)=155 and a height of max(5+45,30)=50. That allows 600/155=3
        /// buttons per row, so button 4 lands at column 1, row 1, at x=10+165=175 and y=10+60=70.
        /// </summary>
        public void CreateComplianceLimitsButton(TabPage oPage, TestNode oNode)
        {
            ConditionalComplianceLimitsContainer oLimits = oNode.ConditionalLimits;
            if (oLimits == null)
                return;
            if (oLimits.lConditionalItems.Count == 0)
                return;
            int iXStart = 10;
            int iYStart = 10;
            int iHDist = 10;
            int iVDist = 10;
            int iMaxTotalWidth = 600;
            int iMaxOverAllLength = 0;
            int iMaxIterationLength = 0;
            foreach (ConditionIteration oConditionIter in oLimits.lConditionalItems)
            {
                string strConditionIter = oConditionIter.ToString();
                string[] strSubIteration = strConditionIter.Split(new char[] {','});
                if (strSubIteration.Length > iMaxIterationLength)
                {
                    iMaxIterationLength = strSubIteration.Length;
                }

                foreach (string strSubIter in strSubIteration)
                {
                    if (strSubIter.Length > iMaxOverAllLength)
                    {
                        iMaxOverAllLength = strSubIter.Length;
                    }
                }

            }
            int iBtnwidth = Math.Max(5 + (iMaxOverAllLength*15), 50);
            int iBtnHeight = Math.Max(5 + (iMaxIterationLength*15), 30);
            // The floor of 1 keeps the modulo and division below from dividing by zero when a
            // single button is wider than 600.
            int iMaxBtnDisplayedOnRow = Math.Max(iMaxTotalWidth/iBtnwidth, 1);

            for (int i = 0; i < oLimits.lConditionalItems.Count; i++)
            {
                CustComplianceButton btn1 = new CustComplianceButton();
                btn1.Name = "Button" + i.ToString();
                // Each comma becomes a line break, so every piece gets its own line, which matches
                // the height computed from the piece count.
                btn1.Text = oLimits.lConditionalItems[i].ToString().Replace(",", "" + Environment.NewLine + "");

                // The iteration object is kept on the button as well as its text.
                btn1.oConditionIter = oLimits.lConditionalItems[i];

                btn1.Font = new Font(FontFamily.GenericSansSerif, 7.0F);
                oPage.Controls.Add(btn1);
                btn1.Size = new Size(iBtnwidth, iBtnHeight);
                btn1.Location = new Point(iXStart + (i % iMaxBtnDisplayedOnRow) * (iBtnwidth + iHDist),
                    iYStart + (i / iMaxBtnDisplayedOnRow) * (iBtnHeight + iVDist));
                btn1.Visible = true;
            }
        }
        
        /// <summary>
        /// With nothing selected, the method returns before the dialog is shown or the tabs are
        /// rebuilt. Otherwise the tabs are rebuilt whatever the dialog result is.
        /// </summary>
        private void btnOverrideLimits_Click(object sender, EventArgs e)
        {
            ConditionalComplianceLimitsDlg oLimits = new ConditionalComplianceLimitsDlg();
            if (comboBoxAllTests.SelectedIndex == -1)
                return;
            oLimits.TestNode = (TestNode) comboBoxAllTests.Items[comboBoxAllTests.SelectedIndex];
            
            if (oLimits.ShowDialog() == DialogResult.OK)
            {
                if (oLimits.TestNode != null)
                {
                    if (oLimits.TestNode.ConditionalLimits == null)
                    {
                        oLimits.TestNode.ConditionalLimits = new ConditionalComplianceLimitsContainer();
                    }

                    // Each iteration returned by the dialog starts with the test's default
                    // ComplianceLimit. That limit is overwritten by the limit of any existing
                    // iteration whose ToString text matches. If several existing iterations match,
                    // the last one wins.
                    List<ConditionIteration> lCondIter =  oLimits.GetSelectedNode();
                    foreach (ConditionIteration oCondIter in lCondIter)
                    {
                        oCondIter.ComplianceLimit = oLimits.TestNode.ComplianceLimit;
                        if (oLimits.TestNode.ConditionalLimits.lConditionalItems == null)
                        {
                            oLimits.TestNode.ConditionalLimits.lConditionalItems =
                                new List<ConditionIteration>();
                            
                        }
                        //the following will perform a lookup matching the iterations and use existing limits if present
                        foreach (ConditionIteration cOool in oLimits.TestNode.ConditionalLimits.lConditionalItems)
                        {
                            // Null entries in the existing list are skipped rather than compared.
                            if (cOool == null)
                                continue;
                            if (oCondIter.ToString() == cOool.ToString())
                            {
                                oCondIter.ComplianceLimit = cOool.ComplianceLimit;
                            }
                        }

                    }
                    //and here will rebuild the list based on the values on the dialog in case of deleted items
                    oLimits.TestNode.ConditionalLimits.lConditionalItems = lCondIter;

                    
                }
            }
            CreateComplianceLimitsControls();

        }

        /// <summary>
        /// Serializes the entire shared test tree, not just this panel, to TestTree.xml. The file
        /// path is built by joining the app config path with a backslash.
        /// </summary>
        public override void SavePanel()
        {
            XmlEncription x = new XmlEncription();
            x.Serialize(AppFrameWorkHelper.TestTree,
                AppFrameWorkHelper.GetAppConfigPath() + "\\TestTree.xml");

        }

        /// <summary>
        /// The Save button only delegates to SavePanel.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            SavePanel();
        }

    }
}
