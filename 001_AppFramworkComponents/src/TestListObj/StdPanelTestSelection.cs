/*
 * Hosts the panel where the test hierarchy is shown and edited: a checkbox tree view mirrors the
 * shared TestTree held by AppFrameWorkHelper, and buttons and a right-click menu add, edit,
 * delete, reorder and regroup its nodes. Edits change the TestNode model and then call
 * UpdateTestTree, which clears and rebuilds the whole view from the model, so the view's structure
 * is never edited in place and each TreeNode.Tag holds the TestNode it shows. Initiaize must run
 * first: it builds the status icon list, loads the tree from the config folder and builds the
 * view; UpdateUI later reloads results and recolours the icons. Check changes flow back to the
 * model through AfterCheck and UpdateProperties, and SavePanel writes the model back to the same
 * XML path. Changes to a node are gated by the developer mode and lock rules in
 * IsNodePrecedanceHigher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using AppFramworkComponents.ReportModuleObj;
using AppFramworkComponents.TestConditionsObj;
using AppFrameWork;

namespace AppFramworkComponents.TestListObj
{
    public class StdPanelTestSelection : BaseBRIVATRAPanel, IAppPanel
    {
        /// <summary>
        /// Default name for the root group built by InitializeTestTree and a folder name in the
        /// path built by UpdateUI; SetModuleName replaces it.
        /// </summary>
        string ModuleName = "Display Port Test";
        private ControlObjects.CustTreeView TestListTreeView;
        private System.Windows.Forms.Button btnLoad;
        private ControlObjects.CustFWCheckBox UserRunMode;
        private System.Windows.Forms.Button btnAddGroup;
        private System.Windows.Forms.Button btnAddTest;
        private System.Windows.Forms.Button btnEditTest;
        private System.Windows.Forms.Button btnRemoveTest;
        private System.Windows.Forms.Button btnMoveUp;
        private System.Windows.Forms.Button btnMoveDown;
        private System.Windows.Forms.Button btnSave;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// One tooltip reused by the right-click handler; each right-click on a test replaces its
        /// text rather than adding another tip.
        /// </summary>
        private ToolTip toolTip = new ToolTip();
        /// <summary>
        /// Set by DoUserMode and read by OnResize, which gives the tree more width once the editing
        /// buttons are hidden.
        /// </summary>
        private bool bUserMode = false;

        /// <summary>
        /// Reads and writes AppFrameWorkHelper.TestTree directly, so the panel has no tree of its
        /// own: the constructor, LoadTree and UpdateTestTree all replace the same shared tree that
        /// other code reads.
        /// </summary>
        public TestTree AllTestTree { get { return AppFrameWorkHelper.TestTree; } set { AppFrameWorkHelper.TestTree = value; } }

        /// <summary>
        /// Decides whether the current user may change oNode. Outside developer mode the answer is
        /// always false, so user mode never edits. In developer mode a matching super developer key
        /// allows everything; otherwise only nodes locked as SuperDeveloper are refused. Example: a
        /// Developer-mode user gets false on a SuperDeveloper-locked node and true on any other
        /// node.
        /// </summary>
        private bool IsNodePrecedanceHigher(TestNode oNode)
        {
            if (GetMode() == AppFrameWork.AppMode.DEVELOPER_MODE)
            {
                if (GetDeveloperHashKey() == SuperDeveloperID)
                {
                    return true;
                }
                if (oNode.LockState == LockState.SuperDeveloper)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only affects later uses of ModuleName; a root node that already exists keeps its old
        /// display name.
        /// </summary>
        public void SetModuleName(string strName)
        {
            ModuleName = strName;
        }

        /// <summary>
        /// Clears any tree left in the shared AppFrameWorkHelper slot, so a new panel starts with
        /// no tree until Initiaize loads one.
        /// </summary>
        public StdPanelTestSelection()
        {
            InitializeComponent();
            
            if (AllTestTree != null)
            {
                AllTestTree = null;
            }

            AppPanelType = PanelType.TEST_SELECTION;
            HostRef = null;
            DisplayName = "Select Tests";
            PanelName = "SELECT";
        }

        /// <summary>
        /// Lays out the tree and buttons only when a framework host exists; buttons keep their Y
        /// positions, and only their X (and, outside the vertical style, their width) changes.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (AppFrameWork.FWAppObj.FWHost != null)
            {

                List<Button> buttonList = new List<Button>() { btnAddGroup, btnAddTest, btnEditTest, btnRemoveTest, btnSave, btnMoveUp, btnMoveDown };
                if (AppFrameWork.FWAppObj.FWHost.FrameworkStyle == AppFrameWork.FrameworkStyle.FULL_VERTICAL)
                {
                    TestListTreeView.Scrollable = true;
                    int tabButtonSpacing = 50;

                    // In the vertical style the tree takes 85% of the panel height, and its width
                    // leaves room for one button column in user mode or two in edit mode, never
                    // below 200 pixels in edit mode. Example: a 798-wide panel in edit mode gives
                    // 798 - 100 = 698.
                    TestListTreeView.Height = (int)(0.85 * this.Height);

                    if (bUserMode == true)
                    {
                        TestListTreeView.Width = this.Size.Width - (tabButtonSpacing);
                    }
                    else
                    {
                        TestListTreeView.Width = this.Size.Width - (2 * tabButtonSpacing);
                        if (TestListTreeView.Width < 200)
                        {
                            TestListTreeView.Width = 200;
                        }
                        checkBoxIncludePanel.Location = new System.Drawing.Point(5, this.Height - 50);
                    }
                    for (int i = 0; i < buttonList.Count; i++)
                    {
                        // Buttons sit 20 pixels right of the tree's right edge; a 698-wide tree at
                        // X 14 puts them at X 732.
                        buttonList[i].Location = new System.Drawing.Point(TestListTreeView.Width + TestListTreeView.Location.X + 20, buttonList[i].Location.Y);
                    }
                }
                else
                {
                    for (int i = 0; i < buttonList.Count; i++)
                    {
                        // Other styles use fixed offsets: buttons become 95 wide at 150 pixels
                        // from the right edge, and the tree is 230 pixels narrower than the panel.
                        // Example: width 798 puts the buttons at X 648 and makes the tree 568
                        // wide.
                        buttonList[i].Size = new Size(95, buttonList[i].Height);
                        buttonList[i].Location = new System.Drawing.Point(this.Width - 150, buttonList[i].Location.Y);
                    }
                    TestListTreeView.Height = (int)(0.9 * this.Height);
                    TestListTreeView.Width = this.Size.Width - (230);
                }
                
            }

            // Runs for every style and even without a host, keeping the checkbox 20 pixels above
            // the bottom edge.
            UserRunMode.Location = new Point(UserRunMode.Location.X, this.Height - 20);
            base.OnResize(e);
        }

        /// <summary>
        /// Hides every editing control and records the mode, so the next OnResize widens the tree
        /// into the freed space.
        /// </summary>
        public override void DoUserMode()
        {
            bUserMode = true;
            btnAddGroup.Visible = false;
            btnAddTest.Visible = false;
            btnEditTest.Visible = false;
            btnLoad.Visible = false;
            btnRemoveTest.Visible = false;
            btnSave.Visible = false;
            UserRunMode.Visible = false;
            btnMoveDown.Visible = false;
            btnMoveUp.Visible = false;
            base.DoUserMode();
        }
        /// <summary>
        /// Copies the image into a new Bitmap and clones only area from it at the same pixel
        /// format; area must lie inside the image or Bitmap.Clone throws.
        /// </summary>
        private static Image CropImage(Image image, Rectangle area)
        {
            Bitmap bmp = new Bitmap(image);
            return bmp.Clone(area, bmp.PixelFormat);
        }
        /// <summary>
        /// Builds a root group whose tag and group name are both "ROOT" and whose display name is
        /// ModuleName, and adds it to the shared tree.
        /// </summary>
        private void InitializeTestTree()
        {
            TestNode oTestNode = new TestNode();
            oTestNode.GroupName = "ROOT";
            oTestNode.TestNodeName = ModuleName;
            oTestNode.Tag = "ROOT";
            oTestNode.IsGroup = true;
            AllTestTree.AddNodeToTree(oTestNode);
        }
        /// <summary>
        /// Reads TestTree.xml from the app config folder, the same file SavePanel writes.
        /// </summary>
        public void LoadTemplate()
        {
            LoadTree(AppFrameWorkHelper.GetAppConfigPath() + "\\TestTree.xml");
        }
        /// <summary>
        /// Prepares the tree view and loads data. Any exception at any step is caught and reported
        /// only as false, and whatever was set up before it stays in place.
        /// </summary>
        public bool Initiaize(AppFrameWork.Host host)
        {

            try
            {
                List<Image> oListOfImage = new List<Image>();
                Image oImage = AppFramworkComponents.Properties.Resources.TestStatsImageList;
                // The resource is a horizontal strip of seven 17-pixel icons; slice i starts at X
                // = i * 17, so slice 3 covers pixels 51 through 67. Their positions in the list
                // become the ImageIndex values 0 to 6 used by AddTreeNode and
                // UpdateResultToTreeNode.
                int iSize = 17;
                for (int i = 0; i < 7; i++)
                {
                    Image oTemp = CropImage(oImage, new Rectangle(i * iSize, 0, iSize, oImage.Height));
                    oListOfImage.Add(oTemp);
                }
                
                // The image list must exist before LoadTemplate and UpdateTestTree assign image
                // indexes. Each slice is as tall as the whole strip, and the ImageList scales it
                // to 17 by 15.
                this.TestListTreeView.ImageList = new System.Windows.Forms.ImageList();

                this.TestListTreeView.ImageList.ImageSize = new System.Drawing.Size(17, 15);
                this.TestListTreeView.ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
                this.TestListTreeView.ImageList.Images.AddRange(oListOfImage.ToArray());

                // Adds a second BeforeCheck handler next to the one wired in InitializeComponent.
                TestListTreeView.BeforeCheck += new TreeViewCancelEventHandler(this.processaAntesCheck);

                // Base initialisation runs before the template loads. UpdateTestTree runs again
                // afterwards, so the view is built even when no file was found and LoadTree did
                // nothing.
                base.Initiaize(host);
                LoadTemplate();
                UpdateTestTree();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Copies check states from the view into the model. Only the top-level view nodes are
        /// visited here; descendants are kept in step as they are checked, through
        /// TestListTreeView_AfterCheck. Any exception becomes a false result.
        /// </summary>
        bool IAppPanel.UpdateProperties()
        {
            bool retrun = true;
            try
            {
                foreach (TreeNode node in this.TestListTreeView.Nodes)
                {
                    // GetNode finds the model node matching the view node's Tag; a null result is
                    // skipped.
                    TestNode oTestNode = this.AllTestTree.GetNode(this.AllTestTree.Node, (TestNode)node.Tag);
                    if (oTestNode != null)
                    {
                        oTestNode.TestSelected = node.Checked;
                    }
                }
            }
            catch (Exception)
            {
                retrun = false;
            }
            return retrun;
        }
        /// <summary>
        /// Reloads pass/fail results from the report XML files, then rebuilds the tree and
        /// recolours every icon. Any exception becomes a false result.
        /// </summary>
        bool IAppPanel.UpdateUI()
        {
            bool retrun = true;
            string path;

            try
            {
                path = AppFrameWorkHelper.GetAppPath() + "\\" + ModuleName + "\\" + "TestTree.xml";
                if (File.Exists (path))
                {
                }
                ReportModuleObj.ResultReport.LoadResultsFromXML();
                ReportModuleObj.ResultReport.LoadStressResultsFromXML();
                // The panel may be refreshed from another thread, and tree view work must run on
                // the thread that owns the control, so Invoke marshals it there and waits.
                // UpdateTestTree must come first because it replaces the nodes that the icon pass
                // walks.
                if (InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() => { UpdateTestTree(); UpdateResultToTreeNode(TestListTreeView.Nodes); }));
                }
                else
                {
                    UpdateTestTree();
                    UpdateResultToTreeNode(TestListTreeView.Nodes);
                }


            }
            catch (Exception)
            {
                retrun = false;
            }
            return retrun;
        }

        /// <summary>
        /// Opens the test dialog and adds its result as a new test. When there is no list of
        /// groups, there is nothing to hold a test, so only an error message is shown.
        /// </summary>
        private void btnAddTest_Click(object sender, EventArgs e)
        {
            List<TestNode> oListOfGroup = AppFrameWorkHelper.TestTree.GetAllGroupsName(AppFrameWorkHelper.TestTree.Node);
            if (oListOfGroup == null)
            {
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Error: You must add a test group before adding a test.");
            }
            else
            {
                DlgTestDefinition oDlg = new DlgTestDefinition();

                // Maps the app mode to the string the dialog takes: outside developer mode it
                // stays "User"; in developer mode a matching super developer key gives
                // "SuperDeveloper", otherwise "Developer". The add group and edit handlers repeat
                // the same mapping.
                string appMode = "User";
                if (GetMode() == AppFrameWork.AppMode.DEVELOPER_MODE)
                {
                    if (GetDeveloperHashKey() == SuperDeveloperID)
                    {
                        appMode = "SuperDeveloper";
                    }
                    else
                    {
                        appMode = "Developer";
                    }
                }
                oDlg.SetMode(appMode);
                oDlg.bEditPress = false;
                // When the selection is a group, the dialog gets it as the preselected target; a
                // selected test passes nothing.
                if (TestListTreeView.SelectedNode != null)
                {
                    if (((TestNode)TestListTreeView.SelectedNode.Tag).IsGroup)
                    {
                        oDlg.oSelectedNode = (TestNode)TestListTreeView.SelectedNode.Tag;
                    }
                }


                oDlg.PanelTestConditions.Enabled = false;
                if (oDlg.ShowDialog() == DialogResult.OK)
                {
                    TestNode oNode = new TestNode();
                    oDlg.DownloadInfoToTestNode(ref oNode);
                    // Tags must be unique across the whole tree: a clash cancels the add and
                    // returns before the refresh. A cancelled dialog still reaches UpdateTestTree.
                    if (AllTestTree.GetNode(AllTestTree.Node, oNode.Tag, "Tag") != null)
                    {
                        AppFrameWork.FWAppObj.FWHost.ShowMessage("Node with same Tag name already existed. Tag must be unique.");
                        return;
                    }
                    AllTestTree.AddNodeToTree(oNode);
                }
                UpdateTestTree();
            }

        }
        /// <summary>
        /// Same flow as adding a test, except the new node is marked as a group before the dialog
        /// fills it, and no selection is passed to the dialog.
        /// </summary>
        private void btnAddGroup_Click(object sender, EventArgs e)
        {
            DlgTestGroupDefiniion oDlg = new DlgTestGroupDefiniion();

            string appMode = "User";
            if (GetMode() == AppFrameWork.AppMode.DEVELOPER_MODE)
            {
                if (GetDeveloperHashKey() == SuperDeveloperID)
                {
                    appMode = "SuperDeveloper";
                }
                else
                {
                    appMode = "Developer";
                }
            }
            oDlg.SetMode(appMode);
            if (oDlg.ShowDialog() == DialogResult.OK)
            {
                TestNode oNode = new TestNode();
                oNode.IsGroup = true;
                oDlg.DownloadInfoToTestNode(ref oNode);
                if (AllTestTree.GetNode(AllTestTree.Node, oNode.Tag, "Tag") != null)
                {
                    AppFrameWork.FWAppObj.FWHost.ShowMessage("Node with same Tag name already existed. Tag must be unique.");
                    return;
                }
                AllTestTree.AddNodeToTree(oNode);
            }
            UpdateTestTree();
        }

        /// <summary>
        /// Walks the view recursively and sets each test's icon from its stored results. Every node
        /// is reset to icon 0 first; groups keep that icon, since only tests enter the result
        /// logic, but their children are still visited.
        /// </summary>
        private void UpdateResultToTreeNode(TreeNodeCollection oTreeNode)
        {
            if (oTreeNode  == null)
            {
                return;
            }
            foreach (TreeNode mainNode in oTreeNode)
            {
                mainNode.ImageIndex = 0;
                mainNode.SelectedImageIndex = 0;

                bool bAnyFail = false;
                bool bAnyPass = false;
                bool bAnyUntested = false;
                TestNode oTestNode = this.AllTestTree.GetNode(this.AllTestTree.Node, (TestNode)mainNode.Tag);
                if (oTestNode.IsGroup == false)
                {
                    if (oTestNode.IsConditional)
                    {
                        // A conditional test has one result per supported condition iteration, and
                        // the icon summarises all of them.
                        List<ConditionIteration> oList = AppFrameWorkHelper.TestConditionContainer.GetSupportedIterationsbyTestNode(oTestNode);
                        foreach (ConditionIteration oConditionInTree in  oList)
                        {
                            // Works on a clone of each iteration. Wherever the test's own
                            // conditions hold "Any" for a variable, the clone's variable with the
                            // same ParentVar is rewritten to "Any", so the lookup matches results
                            // stored under that wildcard. Example: if the test holds Any for
                            // parent P, an iteration with a concrete value for P is looked up with
                            // P = Any.
                            ConditionIteration oTempClone = oConditionInTree.Clone();
                            foreach (ConditionIteration oConditionFromTestNode in oTestNode.TestConditions)
                            {
                                foreach (TestVar oVar in oConditionFromTestNode.lTestVars)
                                {
                                    if (oVar.Variable == "Any")
                                    {
                                        foreach (TestVar oVarTemp in oTempClone.lTestVars)
                                        {
                                            if (oVarTemp.ParentVar == oVar.ParentVar)
                                            {
                                                oVarTemp.Variable = "Any";
                                                oVarTemp.Description = "Any";
                                            }
                                        }
                                    }
                                }
                            }
                            // A missing container or an Untested result marks the iteration as
                            // untested and skips the rest; InfoOnly counts as a pass.
                            ResultsContainer rs = ResultReport.GetResultContainerByTagAndCondition(oTestNode.Tag, oTempClone);
                            if (rs == null)
                            {
                                bAnyUntested = true;
                                continue;
                            }
                            if (rs.Result == ResultValue.Untested)
                            {
                                bAnyUntested = true;
                                continue;
                            }
                            if (rs.Result == ResultValue.Fail)
                            {
                                bAnyFail = true;
                            }
                            else if (rs.Result == ResultValue.Pass)
                            {
                                bAnyPass = true;
                            }
                            else if (rs.Result == ResultValue.InfoOnly)
                            {
                                bAnyPass = true;
                            }
                            
                        }
                        

                    }
                    else
                    {

                        // A plain test has a single result, found by tag. Here any result other
                        // than Untested, Pass or InfoOnly counts as a failure.
                        AppFramworkComponents.ReportModuleObj.ResultsContainer rs = AppFramworkComponents.ReportModuleObj.ResultReport.GetResultContainerByTag(oTestNode.Tag);

                        if (rs == null)
                        {
                            bAnyUntested = true;
                        }
                        else
                        {
                            if (rs.Result == AppFramworkComponents.ReportModuleObj.ResultValue.Untested)
                            {
                                bAnyUntested = true;
                            }
                            else
                            {
                                if (rs.Result == AppFramworkComponents.ReportModuleObj.ResultValue.Pass)
                                {
                                    bAnyPass = true;
                                }
                                else if (rs.Result == AppFramworkComponents.ReportModuleObj.ResultValue.InfoOnly)
                                {
                                    bAnyPass = true;
                                }
                                else
                                {
                                    bAnyFail = true;
                                }
                            }
                        }
                    }

                    // Seven flag combinations map to icon slots: pass only 1, fail only 3, pass
                    // and fail 2, untested only 0, pass and untested 5, fail and untested 6, all
                    // three 4. With no flag set, as for a conditional test with no supported
                    // iterations, no branch matches and the icon stays 0.
                    if (bAnyPass == true && bAnyFail == false && bAnyUntested == false)
                    {
                        mainNode.ImageIndex = 1;
                        mainNode.SelectedImageIndex = 1;
                    }
                    else if (bAnyPass == false && bAnyUntested == false && bAnyFail == true)
                    {
                        mainNode.ImageIndex = 3;
                        mainNode.SelectedImageIndex = 3;
                    }
                    else if (bAnyPass == true && bAnyUntested == false && bAnyFail == true)
                    {
                        mainNode.ImageIndex = 2;
                        mainNode.SelectedImageIndex = 2;
                    }
                    else if (bAnyPass == false && bAnyUntested == true && bAnyFail == false)
                    {
                        mainNode.ImageIndex = 0;
                        mainNode.SelectedImageIndex = 0;
                    }
                    else if (bAnyPass == true && bAnyUntested == true && bAnyFail == false)
                    {
                        mainNode.ImageIndex = 5;
                        mainNode.SelectedImageIndex = 5;
                    }
                    else if (bAnyPass == false && bAnyUntested == true && bAnyFail == true)
                    {
                        mainNode.ImageIndex = 6;
                        mainNode.SelectedImageIndex = 6;
                    }
                    else if (bAnyPass == true && bAnyUntested == true && bAnyFail == true)
                    {
                        mainNode.ImageIndex = 4;
                        mainNode.SelectedImageIndex = 4;
                    }
                    // Repaints only this node's row at once, so icon changes appear while the walk
                    // continues.
                    TestListTreeView.Invalidate(mainNode.Bounds , false);
                    TestListTreeView.Update();

                }


                UpdateResultToTreeNode(mainNode.Nodes);
            }
        }
        /// <summary>
        /// Adds a view node for oNode and, recursively, for its children. A hidden node is skipped
        /// along with its whole subtree. The view node's Tag holds the TestNode itself, which the
        /// rest of the class uses to map the view back to the model.
        /// </summary>
        private void AddTreeNode(TreeNodeCollection oTreeNode, TestNode oNode)
        {
            if (oNode != null)
            {
                if (oNode.Hide == true)
                    return;
                TreeNode mainNode = oTreeNode.Add(oNode.TestNodeName);
                mainNode.Tag = oNode;
                // The check box follows the model's TestSelected and is only set when it differs.
                if (mainNode.Checked != oNode.TestSelected)
                {
                    mainNode.Checked = oNode.TestSelected;
                }
                mainNode.ImageIndex = 0;
                mainNode.SelectedImageIndex = 0;

                // The first icon comes from a lookup by display name: a Pass result shows icon 1
                // and any other result found shows icon 3. When UpdateUI runs,
                // UpdateResultToTreeNode replaces this with the tag- and condition-based summary.
                ResultsContainer oContainer = ResultReport.GetResultContainerByName(oNode.TestNodeName);
                if (oContainer != null)
                {
                    if (oContainer.Result == ResultValue.Pass)
                    {
                        mainNode.ImageIndex = 1;
                        mainNode.SelectedImageIndex = 1;

                    }
                    else
                    {
                        mainNode.ImageIndex = 3;
                        mainNode.SelectedImageIndex = 3;
                    }

                }

                if (oNode.ListTreeNode != null)
                {
                    if (oNode.ListTreeNode.Count > 0)
                    {
                        foreach (TestNode oSubNode in oNode.ListTreeNode)
                        {
                            AddTreeNode(mainNode.Nodes, oSubNode);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Walks the model, not the view, and sets each child's GroupName to its parent's display
        /// name, so the children follow when a group is renamed. Hidden nodes are updated too,
        /// because the view plays no part.
        /// </summary>
        private void RenameNodeBasedOnTestGroup(TestNode oNode)
        {
            if (oNode == null)
                return;
            if (oNode.ListTreeNode == null)
            {
                return;
            }
            if (oNode.ListTreeNode.Count == 0)
            {
                return;
            }
            foreach (TestNode oSubNode in oNode.ListTreeNode)
            {
                oSubNode.GroupName = oNode.TestNodeName;
                RenameNodeBasedOnTestGroup(oSubNode);
            }
        }
        /// <summary>
        /// Rebuilds the view from the model. SuspendLayout and ResumeLayout bracket the rebuild,
        /// and both return paths resume layout.
        /// </summary>
        private void UpdateTestTree()
        {
            {
                this.SuspendLayout();
                
                TestListTreeView.Nodes.Clear();

                TestListTreeView.CheckBoxes = true;
                TestListTreeView.FullRowSelect = true;

                // A missing tree is replaced by a new empty one. A tree without a root node leaves
                // the view empty and returns before the other panels are told.
                if (AllTestTree == null) { AllTestTree = new TestTree(); }
                TestNode oNode = AllTestTree.Node;
                if (oNode==null)
                {
                    this.ResumeLayout();
                    return;
                }
                // A hidden root leaves the view empty, but group names below it are still
                // refreshed.
                if (AllTestTree.Node.Hide == false)
                {
                    

                    AddTreeNode(TestListTreeView.Nodes, AllTestTree.Node);
                }
                RenameNodeBasedOnTestGroup(AllTestTree.Node);
                // Every level is expanded after each rebuild, so collapsed groups open again after
                // any edit.
                TestListTreeView.ExpandAll();
                this.ResumeLayout();
                ((BaseBRIVATRAModule)AppFrameWorkHelper.FWCurrentAppModule).UpdateAllPanels(this);
            }
        }

        /// <summary>
        /// Stamps the tree with the current application and license names, then writes it with
        /// XmlEncription to the config path that LoadTemplate and the Load button read.
        /// </summary>
        public override void SavePanel()
        {
            XmlEncription oXmlSrlz = new XmlEncription();
            AllTestTree.AppName = AppFrameWorkHelper.GetAppName();
            AllTestTree.AppLicenseName = AppFrameWorkHelper.GetAppLicenseName();
            oXmlSrlz.Serialize(AllTestTree, AppFrameWorkHelper.GetAppConfigPath() + "\\TestTree.xml");
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SavePanel();
        }
        private void LoadTree(string strPath)
        {
            // Loading goes ahead if either the plain file or its ".BRIVATRACrypt" counterpart
            // exists. The plain path is passed to DeSerialize in both cases. A null result leaves
            // the shared tree null and the view unchanged.
            if (File.Exists(strPath) == true || File.Exists(strPath + ".BRIVATRACrypt") == true)
            {
                XmlEncription oXmlSrlz = new XmlEncription();
                AppFrameWorkHelper.TestTree = oXmlSrlz.DeSerialize(strPath, typeof(TestTree)) as TestTree;
                if (AppFrameWorkHelper.TestTree != null)
                {
                    UpdateTestTree();
                    // The view is built before ForceAssignTagIfTagNotFound runs. When that call
                    // returns true, SavePanel writes the tree straight back so the assigned tags
                    // reach the file; view nodes hold the same TestNode objects, so they carry the
                    // new tags too.
                    if (AppFrameWorkHelper.TestTree.ForceAssignTagIfTagNotFound(AppFrameWorkHelper.TestTree.Node) == true)
                    {
                        SavePanel();
                    }
                    
                }
            }
        }
        private void btnLoad_Click(object sender, EventArgs e)
        {
            LoadTree(AppFrameWorkHelper.GetAppConfigPath() + "\\TestTree.xml");

        }


        /// <summary>
        /// Deletes the selected node after a permission check. A node with children needs a Yes in
        /// the confirmation, while a node whose child list is empty or null is removed at once. The
        /// view is rebuilt even when nothing was deleted.
        /// </summary>
        private void btnRemoveTest_Click(object sender, EventArgs e)
        {
            bool DeleteConfirmed = false;
            if (TestListTreeView.SelectedNode == null)
            {
                return;
            }
            TestNode oTestNode = AllTestTree.GetNode(AllTestTree.Node, (TestNode)TestListTreeView.SelectedNode.Tag);
            if (IsNodePrecedanceHigher(oTestNode) == false)
            {
                AppFrameWork.FWAppObj.FWHost.ShowMessage("You are not allow to modify this test. Permission required: " + oTestNode.LockState.ToString(), "Permission Denied", "OK");
                return;
            }
            if (oTestNode.ListTreeNode != null)
            {
                if (oTestNode.ListTreeNode.Count > 0)
                {
                    string strTemp = "The item you are about to delete contain test items, would you like to delete all test items associated with it?\nPress 'Yes' to force delete, 'No' to cancel.";
                    DialogResult dr = AppFrameWork.FWAppObj.FWHost.ShowMessage(strTemp, "Delete Test", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                    if (dr == DialogResult.Yes)
                    {
                        DeleteConfirmed = true;
                    }
                }
                else if (oTestNode.ListTreeNode.Count <= 0)
                {
                    DeleteConfirmed = true;
                }

            }
            else
            {
                DeleteConfirmed = true;
            }
            if (DeleteConfirmed)
            {
                AllTestTree.DeleteNode(AllTestTree.Node, (TestNode)TestListTreeView.SelectedNode.Tag);
            }
            UpdateTestTree();
        }
        /// <summary>
        /// Edits the selected node in the group dialog or the test dialog, chosen by IsGroup, and
        /// moves the node when its group tag changes.
        /// </summary>
        private void btnEditTest_Click(object sender, EventArgs e)
        {
            if (TestListTreeView.SelectedNode == null)
            {
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Please Select a tree node to edit.");
                return;
            }
            TestNode oTestNode = AllTestTree.GetNode(AllTestTree.Node, (TestNode)TestListTreeView.SelectedNode.Tag);
            if (IsNodePrecedanceHigher(oTestNode) == false)
            {
                AppFrameWork.FWAppObj.FWHost.ShowMessage("You are not allow to modify this test. Permission required: " + oTestNode.LockState.ToString(), "Permission Denied", "OK");
                return;
            }
            // The group tag from before the edit is kept, so a move to another group can be
            // detected afterwards.
            string strTestTagOld = oTestNode.GroupTag;

            string appMode = "User";
            if (GetMode() == AppFrameWork.AppMode.DEVELOPER_MODE)
            {
                if (GetDeveloperHashKey() == SuperDeveloperID)
                {
                    appMode = "SuperDeveloper";
                }
                else
                {
                    appMode = "Developer";
                }
            }

            if (oTestNode.IsGroup == true)
            {
                DlgTestGroupDefiniion oDlg = new DlgTestGroupDefiniion();
                oDlg.SetMode(appMode);
                oDlg.UpdateInfoFromTestNode(ref oTestNode);

                if (oDlg.ShowDialog() == DialogResult.OK)
                {
                    // The dialog's values go first into a throwaway node so the new tag can be
                    // checked: a clash is only an error when the tag belongs to some other node,
                    // because the edited node always finds itself. Only after that are the values
                    // written into the real node.
                    TestNode oNode = new TestNode();
                    oDlg.DownloadInfoToTestNode(ref oNode);
                    if (AllTestTree.GetNode(AllTestTree.Node, oNode.Tag, "Tag") != null)
                    {
                        if (AllTestTree.GetNode(AllTestTree.Node, oNode.Tag, "Tag") != oTestNode)
                        {
                            AppFrameWork.FWAppObj.FWHost.ShowMessage("Node with same Tag name already existed. Tag must be unique.");
                            return;
                        }
                    }
                    oDlg.DownloadInfoToTestNode(ref oTestNode);
                }

            }
            else
            {
                DlgTestDefinition oDlg = new DlgTestDefinition();
                oDlg.AppMode = appMode;
                oDlg.bEditPress = true;
                oDlg.UploadInfoFromTestNode(ref oTestNode);

                
                if (oDlg.ShowDialog() == DialogResult.OK)
                {
                    // Same two-step tag check as for groups.
                    TestNode oNode = new TestNode();
                    oDlg.DownloadInfoToTestNode(ref oNode);
                    if (AllTestTree.GetNode(AllTestTree.Node, oNode.Tag, "Tag") != null)
                    {
                        if (AllTestTree.GetNode(AllTestTree.Node, oNode.Tag, "Tag") != oTestNode)
                        {
                            AppFrameWork.FWAppObj.FWHost.ShowMessage("Node with same Tag name already existed. Tag must be unique.");
                            return;
                        }
                    }
                    oDlg.DownloadInfoToTestNode(ref oTestNode);
                }
            }
            // Leaves without moving or refreshing unless a lookup by the node's tag returns this
            // very node.
            if (AllTestTree.GetNode(AllTestTree.Node, oTestNode.Tag, "Tag") != oTestNode)
            {
                return;
            }
            // A changed group tag means the node belongs under another group, so it is deleted and
            // added back; the root is never moved this way.
            if (strTestTagOld != oTestNode.GroupTag)
            {
                if (oTestNode != AllTestTree.Node)
                {
                    AllTestTree.DeleteNode(AllTestTree.Node, oTestNode);
                    AllTestTree.AddNodeToTree(oTestNode);
                }
            }
            // A test that is no longer conditional has its condition list and supported-condition
            // list emptied.
            if (oTestNode.IsConditional == false)
            {
                oTestNode.TestConditions.Clear();
                oTestNode.SupportedCondition.Clear();
            }
             UpdateTestTree();
        }

        private void TestListTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
        }
        /// <summary>
        /// Guards the check handler. Setting Checked on children inside it raises AfterCheck again
        /// on the same thread, and because Monitor locks are reentrant those nested calls do not
        /// block.
        /// </summary>
        object thisLock = new object();
        /// <summary>
        /// Writes the new check state to the model and pushes it to every descendant in the view.
        /// Each descendant's own AfterCheck then updates its model node, so checking a group
        /// selects or clears its whole subtree.
        /// </summary>
        private void TestListTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            lock (thisLock)
            {
                TreeNode oTreeNode = e.Node;
                TestNode oTestNode = this.AllTestTree.GetNode(this.AllTestTree.Node, (TestNode)oTreeNode.Tag);
                if (oTestNode != null)
                {
                    oTestNode.TestSelected = oTreeNode.Checked;
                    CheckTreeViewNode(e.Node, e.Node.Checked);
                }
            }
        }
        /// <summary>
        /// Sets isChecked on every descendant, depth first; the Count test only saves a call, since
        /// an empty collection would end the loop anyway.
        /// </summary>
        private void CheckTreeViewNode(TreeNode node, bool isChecked)
        {
            foreach (TreeNode item in node.Nodes)
            {
                item.Checked = isChecked;

                if (item.Nodes.Count > 0)
                {
                    this.CheckTreeViewNode(item, isChecked);
                }
            }
        }
        private void TestListTreeView_DoubleClick(object sender, EventArgs e)
        {
        }

        private void TestListTreeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
        }

        public void processaAntesCheck(object sender, System.ComponentModel.CancelEventArgs e)
        {
            
        }

        /// <summary>
        /// A right-click on a test shows its tag in the tree's tooltip; a right-click on a group
        /// leaves the tooltip as it was.
        /// </summary>
        private void TestListTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeNode oNode = e.Node;

                TestNode oTestNode = this.AllTestTree.GetNode(this.AllTestTree.Node, (TestNode)oNode.Tag);

                if (oTestNode.IsGroup == false)
                {
                    this.toolTip.SetToolTip(this.TestListTreeView, "Test Tag:" + oTestNode.Tag);
                }
            }
        }

        private void btnComplianceLimits_Click(object sender, EventArgs e)
        {
          

        }
     

        /// <summary>
        /// Swaps the selected node with the sibling above it in its parent's child list, then
        /// rebuilds the view and reselects the node. Example: children [A, B, C] with C selected
        /// become [A, C, B]. A node already first stays put, and for a test a message points to
        /// Edit Test, because moving up never crosses into another group.
        /// </summary>
        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            if (TestListTreeView.SelectedNode == null)
            {
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Please select a node to move.");
                return;
            }

            TestNode oTestNode = AllTestTree.GetNode(AllTestTree.Node, (TestNode)TestListTreeView.SelectedNode.Tag);
            // GetGroupNode returns the parent; a node without one cannot be moved.
            TestNode oTestNodeGroup = AllTestTree.GetGroupNode(oTestNode);

            if (oTestNodeGroup == null)
            {
                return;
            }

            if (IsNodePrecedanceHigher(oTestNode) == false)
            {
                AppFrameWork.FWAppObj.FWHost.ShowMessage("You are not allow to modify this test. Permission required: " + oTestNode.LockState.ToString(), "Permission Denied", "OK");
                return;
            }
            if (oTestNodeGroup.ListTreeNode != null)
            {
                for (int i = 0; i < oTestNodeGroup.ListTreeNode.Count; i++)
                {
                    

                    if (oTestNodeGroup.ListTreeNode[i] == oTestNode)
                    {

                        if (i == 0)
                        {
                            if (oTestNode.IsGroup == false)
                            {
                                AppFrameWork.FWAppObj.FWHost.ShowMessage("To move test to a different group. Please use Edit Test.");
                            }
                            TestListTreeView.Focus();
                            return;
                        }
                        TestNode oTemp = oTestNodeGroup.ListTreeNode[i - 1];
                        oTestNodeGroup.ListTreeNode[i - 1] = oTestNodeGroup.ListTreeNode[i ];
                        oTestNodeGroup.ListTreeNode[i ] = oTemp;
                        break;
                    }
                }

            }

            // The rebuild creates new view nodes, so the moved node is found again by its TestNode
            // reference, searching below the first top-level node.
            UpdateTestTree();
            if (TestListTreeView.Nodes != null)
            {
                SelectNodeInTreeView(TestListTreeView.Nodes[0], oTestNode);

            }
        }

        /// <summary>
        /// Mirror of btnMoveUp that swaps with the sibling below. Example: [A, B, C] with A
        /// selected becomes [B, A, C]; a node already last stays put.
        /// </summary>
        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            if (TestListTreeView.SelectedNode == null)
            {
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Please select a node to move.");
                return;
            }
            TestNode oTestNode = AllTestTree.GetNode(AllTestTree.Node, (TestNode)TestListTreeView.SelectedNode.Tag);
            TestNode oTestNodeGroup = AllTestTree.GetGroupNode(oTestNode);

            if (oTestNodeGroup == null)
            {
                return;
            }

            if (IsNodePrecedanceHigher(oTestNode) == false)
            {
                AppFrameWork.FWAppObj.FWHost.ShowMessage("You are not allow to modify this test. Permission required: " + oTestNode.LockState.ToString(), "Permission Denied", "OK");
                return;
            }
            if (oTestNodeGroup.ListTreeNode != null)
            {
                for (int i = 0; i < oTestNodeGroup.ListTreeNode.Count; i++)
                {


                    if (oTestNodeGroup.ListTreeNode[i] == oTestNode)
                    {

                        if (i == (oTestNodeGroup.ListTreeNode.Count-1))
                        {
                            if (oTestNode.IsGroup == false)
                            {
                                AppFrameWork.FWAppObj.FWHost.ShowMessage("To move test to a different group. Please use Edit Test.");
                            }
                            TestListTreeView.Focus();
                            return;
                        }
                        TestNode oTemp = oTestNodeGroup.ListTreeNode[i + 1];
                        oTestNodeGroup.ListTreeNode[i + 1] = oTestNodeGroup.ListTreeNode[i];
                        oTestNodeGroup.ListTreeNode[i] = oTemp;
                        break;
                    }
                }

            }

            UpdateTestTree();
            if (TestListTreeView.Nodes != null)
            {
                SelectNodeInTreeView(TestListTreeView.Nodes[0], oTestNode);

            }
        }

        /// <summary>
        /// Searches depth first below oNode, without comparing oNode itself, for the view node
        /// whose Tag is oSearchNode by reference. The first match is selected and focused, and true
        /// is returned up through every level.
        /// </summary>
        public bool SelectNodeInTreeView(TreeNode oNode, TestNode oSearchNode)
        {
            bool bFound = false;
            if (oNode == null)
            {
                return false;
            }
            foreach (TreeNode item in oNode.Nodes)
            {
                if (item.Tag == oSearchNode)
                {
                    TestListTreeView.SelectedNode = item;
                    TestListTreeView.Focus();
                    bFound = true;
                    break;
                }
                if (SelectNodeInTreeView(item, oSearchNode) == true)
                {
                    return true;
                }
            }

            return bFound;
        }

        private void UserRunMode_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void StdPanelTestSelection_Load(object sender, EventArgs e)
        {

        }

        private void StdPanelTestSelection_MouseClick(object sender, MouseEventArgs e)
        {
           
        }

        /// <summary>
        /// Builds a context menu for the node under the cursor. That node is made the selection
        /// first, so Edit and Delete, which act on the selection, act on it. A click on empty space
        /// shows no menu.
        /// </summary>
        private void TestListTreeView_MouseClick(object sender, MouseEventArgs e)
        {
           
            if (e.Button == MouseButtons.Right)
            {
                ContextMenu m = new ContextMenu();
                TestListTreeView.SelectedNode = TestListTreeView.GetNodeAt(e.X, e.Y);
                if (TestListTreeView.SelectedNode == null)
                {
                    return;
                }
                if (AppFrameWorkHelper.TestTree != null)
                {
                    if (AppFrameWorkHelper.TestTree.Node != null)
                    {
                        // The Move To submenu, added for every node except the root, lists every
                        // group except the node's current parent and the node itself.
                        List < TestNode> oList = AppFrameWorkHelper.TestTree.GetAllGroupsName(AppFrameWorkHelper.TestTree.Node);
                        if (oList != null)
                        {
                            if (TestListTreeView.SelectedNode == null)
                            {
                                return;
                            }
                            TestNode oTempNode = TestListTreeView.SelectedNode.Tag as TestNode;
                            if (oTempNode != null)
                            {
                                // This first entry only shows the node's name and tag and has no
                                // click handler.
                                m.MenuItems.Add(oTempNode.TestNodeName + "(" + oTempNode.Tag + ")");
                                m.MenuItems.Add("-");
                                MenuItem myMenuItemCopyTag = new MenuItem("Copy Tag");
                                myMenuItemCopyTag.Tag = oTempNode;
                                m.MenuItems.Add(myMenuItemCopyTag);
                                myMenuItemCopyTag.Click += myMenuItemCopyTag_Click;
                            }
                            if (oTempNode != AppFrameWorkHelper.TestTree.Node)
                            {
                                TestNode oTempNodeGroup = AppFrameWorkHelper.TestTree.GetGroupNode(oTempNode);
                                MenuItem myMenuItemMoveTo = new MenuItem("Move To >");
                                m.MenuItems.Add(myMenuItemMoveTo);
                                for (int i = 0; i < oList.Count; i++)
                                {
                                    if (TestListTreeView.SelectedNode != null)
                                    {
                                        if (TestListTreeView.SelectedNode.Tag != null)
                                        {
                                            if (oTempNodeGroup != oList[i] && oTempNode != oList[i])
                                            {
                                                {
                                                    MenuItem oTempItem = new MenuItem(oList[i].TestNodeName + "(" + oList[i].Tag + ")");
                                                    oTempItem.Tag = oList[i];
                                                    myMenuItemMoveTo.MenuItems.Add(oTempItem);
                                                    oTempItem.Click += oTempItem_Click;
                                                }

                                            }
                                        }
                                    }


                                }
                            }

                        }
                    }
                }
                MenuItem myMenuItemEdit = new MenuItem("Edit");
                myMenuItemEdit.Click += myMenuItemEdit_Click;
                m.MenuItems.Add(myMenuItemEdit);
                // Delete is offered for every node except the root.
                if (TestListTreeView.SelectedNode.Tag != AppFrameWorkHelper.TestTree.Node)
                {
                    MenuItem myMenuItemDelete = new MenuItem("Delete");
                    m.MenuItems.Add(myMenuItemDelete);
                    myMenuItemDelete.Click += myMenuItemDelete_Click;
                }

                m.Show(this.TestListTreeView, e.Location);
            }
        }

        /// <summary>
        /// Puts the tag of the menu item's node on the clipboard. Any exception, for example when
        /// the clipboard is held by another program, is swallowed, so the action just does nothing.
        /// </summary>
        private void myMenuItemCopyTag_Click(object sender, EventArgs e)
        {
            try
            {
                MenuItem m = (MenuItem)sender;
                if (m != null)
                {
                    Clipboard.SetText(((TestNode)m.Tag).Tag);
                }
            }
            catch (Exception)
            {
            }
            }

        /// <summary>
        /// Reuses the button handler, which acts on the current selection; the menu has already
        /// made the clicked node the selection.
        /// </summary>
        private void myMenuItemDelete_Click(object sender, EventArgs e)
        {
            btnRemoveTest_Click(sender, e);
        }

        /// <summary>
        /// Reuses the button handler on the selection set when the menu was built.
        /// </summary>
        private void myMenuItemEdit_Click(object sender, EventArgs e)
        {
            btnEditTest_Click(sender, e);
        }

        /// <summary>
        /// Moves the selected node under the group stored in the menu item's Tag: after the
        /// permission check the node is deleted, given the target's name and tag as its group
        /// fields, and added back, and then the view is rebuilt.
        /// </summary>
        private void oTempItem_Click(object sender, EventArgs e)
        {
            MenuItem oMenu = sender as MenuItem;
            TestNode oTestNodeGroup = oMenu.Tag as TestNode;
            if (TestListTreeView.SelectedNode != null)
            {
                if (TestListTreeView.SelectedNode.Tag != null)
                {
                    TestNode oTestNode = TestListTreeView.SelectedNode.Tag as TestNode;
                    if (IsNodePrecedanceHigher(oTestNode) == false)
                    {
                        AppFrameWork.FWAppObj.FWHost.ShowMessage("You are not allow to modify this test. Permission required: " + oTestNode.LockState.ToString(), "Permission Denied", "OK");
                        return;
                    }
                    AllTestTree.DeleteNode(AllTestTree.Node, oTestNode);
                    oTestNode.GroupName = oTestNodeGroup.TestNodeName;
                    oTestNode.GroupTag = oTestNodeGroup.Tag;
                    AllTestTree.AddNodeToTree(oTestNode);
                    UpdateTestTree();

                }
            }
        }

        /// <summary>
        /// The designer's component container is disposed only when disposing is true; on finaliser
        /// calls only the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: initial sizes and positions, which OnResize overrides at run time, and
        /// the wiring of tree, button and panel events.
        /// </summary>
        private void InitializeComponent()
        {
            this.TestListTreeView = new AppFramworkComponents.ControlObjects.CustTreeView();
            this.btnLoad = new System.Windows.Forms.Button();
            this.UserRunMode = new AppFramworkComponents.ControlObjects.CustFWCheckBox();
            this.btnAddGroup = new System.Windows.Forms.Button();
            this.btnAddTest = new System.Windows.Forms.Button();
            this.btnEditTest = new System.Windows.Forms.Button();
            this.btnRemoveTest = new System.Windows.Forms.Button();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TestListTreeView
            // 
            this.TestListTreeView.FullRowSelect = true;
            this.TestListTreeView.Location = new System.Drawing.Point(14, 3);
            this.TestListTreeView.Name = "TestListTreeView";
            this.TestListTreeView.Size = new System.Drawing.Size(565, 175);
            this.TestListTreeView.TabIndex = 0;
            this.TestListTreeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.TestListTreeView_BeforeCheck);
            this.TestListTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TestListTreeView_AfterCheck);
            this.TestListTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TestListTreeView_AfterSelect);
            this.TestListTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TestListTreeView_NodeMouseClick);
            this.TestListTreeView.DoubleClick += new System.EventHandler(this.TestListTreeView_DoubleClick);
            this.TestListTreeView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TestListTreeView_MouseClick);
            // 
            // btnLoad
            // 
            this.btnLoad.BackColor = System.Drawing.Color.White;
            this.btnLoad.Location = new System.Drawing.Point(398, 180);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(107, 25);
            this.btnLoad.TabIndex = 5;
            this.btnLoad.Text = "Load";
            this.btnLoad.UseVisualStyleBackColor = false;
            this.btnLoad.Visible = false;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // UserRunMode
            // 
            this.UserRunMode.AppMode = AppFrameWork.AppMode.SUPERDEVELOPER_MODE;
            this.UserRunMode.AutoSize = true;
            this.UserRunMode.DebugOnly = false;
            this.UserRunMode.HintDescription = "";
            this.UserRunMode.HintLabel = "";
            this.UserRunMode.Location = new System.Drawing.Point(14, 188);
            this.UserRunMode.Name = "UserRunMode";
            this.UserRunMode.PropertyName = "";
            this.UserRunMode.RaiseControlChangedEvent = true;
            this.UserRunMode.Size = new System.Drawing.Size(108, 17);
            this.UserRunMode.TabIndex = 9;
            this.UserRunMode.Text = "Force User Mode";
            this.UserRunMode.UseVisualStyleBackColor = true;
            this.UserRunMode.CheckedChanged += new System.EventHandler(this.UserRunMode_CheckedChanged);
            // 
            // btnAddGroup
            // 
            this.btnAddGroup.BackColor = System.Drawing.Color.White;
            this.btnAddGroup.Location = new System.Drawing.Point(621, 3);
            this.btnAddGroup.Name = "btnAddGroup";
            this.btnAddGroup.Size = new System.Drawing.Size(107, 25);
            this.btnAddGroup.TabIndex = 17;
            this.btnAddGroup.Text = "Add Group";
            this.btnAddGroup.UseVisualStyleBackColor = false;
            this.btnAddGroup.Click += new System.EventHandler(this.btnAddGroup_Click);
            // 
            // btnAddTest
            // 
            this.btnAddTest.BackColor = System.Drawing.Color.White;
            this.btnAddTest.Location = new System.Drawing.Point(621, 29);
            this.btnAddTest.Name = "btnAddTest";
            this.btnAddTest.Size = new System.Drawing.Size(107, 25);
            this.btnAddTest.TabIndex = 18;
            this.btnAddTest.Text = "Add Test";
            this.btnAddTest.UseVisualStyleBackColor = false;
            this.btnAddTest.Click += new System.EventHandler(this.btnAddTest_Click);
            // 
            // btnEditTest
            // 
            this.btnEditTest.BackColor = System.Drawing.Color.White;
            this.btnEditTest.Location = new System.Drawing.Point(621, 55);
            this.btnEditTest.Name = "btnEditTest";
            this.btnEditTest.Size = new System.Drawing.Size(107, 26);
            this.btnEditTest.TabIndex = 19;
            this.btnEditTest.Text = "Edit Test";
            this.btnEditTest.UseVisualStyleBackColor = false;
            this.btnEditTest.Click += new System.EventHandler(this.btnEditTest_Click);
            // 
            // btnRemoveTest
            // 
            this.btnRemoveTest.BackColor = System.Drawing.Color.White;
            this.btnRemoveTest.Location = new System.Drawing.Point(621, 81);
            this.btnRemoveTest.Name = "btnRemoveTest";
            this.btnRemoveTest.Size = new System.Drawing.Size(107, 26);
            this.btnRemoveTest.TabIndex = 20;
            this.btnRemoveTest.Text = "Remove Test";
            this.btnRemoveTest.UseVisualStyleBackColor = false;
            this.btnRemoveTest.Click += new System.EventHandler(this.btnRemoveTest_Click);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.BackColor = System.Drawing.Color.White;
            this.btnMoveUp.Location = new System.Drawing.Point(621, 106);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new System.Drawing.Size(107, 26);
            this.btnMoveUp.TabIndex = 21;
            this.btnMoveUp.Text = "Move Up";
            this.btnMoveUp.UseVisualStyleBackColor = false;
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.BackColor = System.Drawing.Color.White;
            this.btnMoveDown.Location = new System.Drawing.Point(622, 131);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new System.Drawing.Size(107, 26);
            this.btnMoveDown.TabIndex = 22;
            this.btnMoveDown.Text = "Move Down";
            this.btnMoveDown.UseVisualStyleBackColor = false;
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.Color.White;
            this.btnSave.Location = new System.Drawing.Point(622, 157);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(107, 26);
            this.btnSave.TabIndex = 23;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // StdPanelTestSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnMoveDown);
            this.Controls.Add(this.btnMoveUp);
            this.Controls.Add(this.btnRemoveTest);
            this.Controls.Add(this.btnEditTest);
            this.Controls.Add(this.btnAddTest);
            this.Controls.Add(this.btnAddGroup);
            this.Controls.Add(this.UserRunMode);
            this.Controls.Add(this.btnLoad);
            this.Controls.Add(this.TestListTreeView);
            this.Name = "StdPanelTestSelection";
            this.Size = new System.Drawing.Size(798, 208);
            this.Load += new System.EventHandler(this.StdPanelTestSelection_Load);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.StdPanelTestSelection_MouseClick);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Explicit IAppPanel size properties forward to the control's own Width and Height.
        /// </summary>
        int IAppPanel.Width { get => Width; set=> Width = value; }
        int IAppPanel.Height { get => Height; set => Height = value; }
    }
}
