/*
 * Dialog for creating or editing a test group node in the shared test tree. The constructor fills
 * the "Add To" combo with every group node found from the tree's root. UpdateInfoFromTestNode
 * copies a node into the controls, and DownloadInfoToTestNode writes the controls back into the
 * node and raises the precedence of its connected groups. Call SetMode before
 * UpdateInfoFromTestNode, because SetMode resets the lock-state selection to its first item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace AppFramworkComponents.TestListObj
{
    public partial class DlgTestGroupDefiniion : Form
    {
        // Instance Variables/Properties
        TestTree TestTree = AppFrameWorkHelper.TestTree;

        /// <summary>
        /// Only the three values tested in SetMode change the lock-state choices.
        /// </summary>
        public String AppMode = ("User");

        // Constructors
        public DlgTestGroupDefiniion()
        {
            InitializeComponent();
            // The group list is read once per dialog instance, so later changes to the tree are
            // not shown.
            InitializeTestGroupItem();
        }

        // External Methods
        public void UpdateInfoFromTestNode(ref TestNode oNode)
        {
            // The lock state becomes the node's value further down. If that value is not offered,
            // IndexOf gives -1 and nothing is selected. For example, in Developer mode a
            // SuperDeveloper node shows no lock state.
            comboLockState.SelectedIndex = 0;
            ComboBoxAddToGroup.Visible = true;
            label2.Visible = true;
            if (oNode != null)
            {

                numericPrecedance.Minimum = 0;
                // The root has no parent group, so the parent picker and its label are hidden.
                if (oNode == TestTree.Node)// incase this is the root node
                {
                    this.TextTestGroup.Text = oNode.TestNodeName;
                    this.ComboBoxAddToGroup.Visible = false;
                    this.label2.Visible = false;
                }
                else
                {
                    this.TextTestGroup.Text = oNode.TestNodeName;
                    // Removes the node from its own parent choices so that a group cannot be
                    // placed under itself. The item stays removed for the rest of this dialog's
                    // life.
                    if (ComboBoxAddToGroup.Items.IndexOf(oNode) != -1)
                    {
                        this.ComboBoxAddToGroup.Items.RemoveAt(ComboBoxAddToGroup.Items.IndexOf(oNode));
                    }
                    int iGroupIndex = 0;
                    TestNode oGroupNode = this.TestTree.GetGroupNode(oNode); // the parent group of this test node
                    if (oGroupNode != null)
                    {
                        iGroupIndex = ComboBoxAddToGroup.Items.IndexOf(oGroupNode);
                    }

                    // If the parent is missing from the list, IndexOf gives -1 and the first entry
                    // is selected instead.
                    this.ComboBoxAddToGroup.SelectedIndex = Math.Max(0, iGroupIndex);
                    if (oGroupNode != null) numericPrecedance.Value = oGroupNode.GroupPrecedance;

                }
                // The node's own precedence replaces the parent's value set above. It must lie
                // between 0 and the control's Maximum, or setting Value throws.
                numericPrecedance.Value = oNode.GroupPrecedance;

            }
            else
            {
                // A new group defaults to the first parent choice and precedence 0.
                ComboBoxAddToGroup.SelectedIndex = 0;
                numericPrecedance.Value = 0;

            }
            if (oNode != null)
            {
                this.txtTestGroupTag.Text = oNode.Tag;
                this.txtConnectionTag.Text = oNode.ConnectionTag;

                comboLockState.SelectedIndex = comboLockState.Items.IndexOf(oNode.LockState.ToString());
            }
        }
        public void DownloadInfoToTestNode(ref TestNode oNode)
        {
            if (oNode != null)
            {
                oNode.TestNodeName = this.TextTestGroup.Text;
                // The name is assigned first, so a node renamed to "Root" keeps its old parent.
                // The parent is also kept when its group is "Root".
                if (oNode.TestNodeName != "Root")
                {
                    if (oNode.GroupName != "Root")
                    {
                        if (ComboBoxAddToGroup.Items.Count>0)
                        {
                            // The node stores the chosen parent's name and tag, not a reference to
                            // the parent.
                            oNode.GroupName = ((TestNode)ComboBoxAddToGroup.Items[ComboBoxAddToGroup.SelectedIndex]).TestNodeName;
                            oNode.GroupTag = ((TestNode)ComboBoxAddToGroup.Items[ComboBoxAddToGroup.SelectedIndex]).Tag;
                        }
                        
                    }

                }
                else
                {

                }
                oNode.Tag = this.txtTestGroupTag.Text;
                oNode.ConnectionTag = this.txtConnectionTag.Text;
                
                oNode.GroupPrecedance = (int)numericPrecedance.Value;

                // look through all groups associated with this node,
                // any group with a lower precedance is raised to the set value
                List<TestNode> colAllConnectedGroups = this.TestTree.GetAllGroupsName(oNode);
                // Example: with precedence set to 5, a connected group at 3 becomes 5 and one at 7
                // stays 7.
                foreach ( TestNode oGroup in colAllConnectedGroups)
                {
                    if (oGroup.GroupPrecedance < numericPrecedance.Value)
                    {
                        oGroup.GroupPrecedance = (int)numericPrecedance.Value;
                    }
                }

                // Skipped when no lock state is selected, so the node keeps its old value. The
                // item text is matched to an enum name, ignoring case.
                if (comboLockState.SelectedIndex >= 0)
                    oNode.LockState = (LockState)Enum.Parse(typeof(LockState), comboLockState.Items[comboLockState.SelectedIndex].ToString(), true);

            }


        }
        public void SetMode(String strAppMode)
        {


            AppMode = strAppMode;
            if (AppMode == "SuperDeveloper")
            {
                comboLockState.Items.Clear();
                comboLockState.Items.Add("SuperDeveloper");
                comboLockState.Items.Add("Developer");
                comboLockState.Items.Add("User");

                comboLockState.Visible = true;
                lblLockState.Visible = true;
            }
            else if (AppMode == "Developer")
            {
                comboLockState.Items.Clear();
                comboLockState.Items.Add("Developer");
                comboLockState.Items.Add("User");

                comboLockState.Visible = true;
                lblLockState.Visible = true;
            }
            else if (AppMode == "User")
            {
                // User mode keeps the existing items and only hides the picker.
                comboLockState.Visible = false;
                lblLockState.Visible = false;


            }

            comboLockState.SelectedIndex = 0;
        }

        // Events
        private void btnOK_Click(object sender, EventArgs e)
        {
        }
        // Implementation
        private void InitializeTestGroupItem()
        {
            // Falls back to an empty tree when the helper holds none.
            if (TestTree == null) { this.TestTree = new TestTree(); }
            List<TestNode> colAllTestGroup = this.TestTree.GetAllGroupsName(this.TestTree.Node);
            if (colAllTestGroup != null)
            {
                ComboBoxAddToGroup.Items.Clear();
                foreach (TestNode oNode in colAllTestGroup)
                {
                    this.ComboBoxAddToGroup.Items.Add(oNode);
                }
            }
            if (ComboBoxAddToGroup.Items.Count > 0) { ComboBoxAddToGroup.SelectedIndex = 0; }
        }
       
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
        }

        public string TestGroupAdded { get { return this.TextTestGroup.Text; } }
        /// <summary>
        /// Returns the displayed text of the selected parent item.
        /// </summary>
        public string TestGroupParent { get { return this.ComboBoxAddToGroup.Text; } }

    }
}
