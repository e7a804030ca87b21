/*
 * Edits one test node's definition (name, group, tag, script kind and run command, parameters,
 * compliance limit, condition settings, connection tag, lock state and informative flag) through
 * the controls built in InitializeComponent. The caller builds the dialog, may call SetMode and
 * set bEditPress or oSelectedNode, and calls UploadInfoFromTestNode to copy an existing node into
 * the controls. While the dialog is open, comboTestLimit_SelectedIndexChanged keeps TestLimitType
 * in step with the limit combo, and the edit buttons open external editors or module GUIs.
 * Clicking OK copies the limit text boxes into UpperLimit, LowerLimit and Unit.
 * DownloadInfoToTestNode then writes the controls and those properties back into a node, so it
 * must be called after OK has been clicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using AppFrameWork;
using AppFramworkComponents.ConnectionDiagramPanelObj;
using AppFramworkComponents.TestConditionsObj;
using AppFramworkComponents.TestListObj;
using AppFramworkComponents.TestImplementation;
namespace AppFramworkComponents.TestListObj
{
    public partial class DlgTestDefinition : Form
    {

        #region member variables for access
        /// <summary>
        /// Set only by comboTestLimit_SelectedIndexChanged; read by DownloadInfoToTestNode as the
        /// limit type of the new ComplianceLimit.
        /// </summary>
        public LimitType TestLimitType
        {
            set;
            get;
        }

        /// <summary>
        /// Filled from txtUpperLimit by btnOK_Click; null until OK has been clicked.
        /// </summary>
        public string UpperLimit
        {
            set;
            get;
        }

        public string LowerLimit
        {
            set;
            get;
        }

        public string Unit
        {
            set;
            get;
        }
        #endregion
        /// <summary>
        /// Captured once when the dialog is built; it supplies the group list and resolves a node's
        /// parent group.
        /// </summary>
        TestTree TestTree = AppFrameWorkHelper.TestTree;
        /// <summary>
        /// The node last passed to UploadInfoFromTestNode; the condition editor and custom modules
        /// work on it directly. It stays null if no node was uploaded.
        /// </summary>
        TestNode m_oNode = null;
        /// <summary>
        /// When false, OnLoad and UploadInfoFromTestNode select oSelectedNode's entry in the group
        /// combo instead of the node's own group.
        /// </summary>
        public bool bEditPress = false;
        public TestNode oSelectedNode = null;
        public string AppMode = "User";

        /// <summary>
        /// Raised only while UploadInfoFromTestNode sets IsTieCondition, so that
        /// IsTieCondition_CheckedChanged does not open the condition editor during loading.
        /// </summary>
        bool bIsInitialize = false;
        public DlgTestDefinition()
        {
            InitializeComponent();
            // Filling the group list also sets the limit combo to index 0, which fires its handler
            // and sets TestLimitType to TrueFalse before any node is loaded.
            initializeTestGroupsItem();
            rbCSharp.Checked = true;
            IsTieCondition.Checked = false;
            btnEditCondition.Enabled = false;
            comboConnectionTag.Items.Clear();
            // "None" is added first, so it stays at index 0 ahead of every tag from the connection
            // diagram; the selection below finds it by text.
            comboConnectionTag.Items.Add("None");
            foreach (ConnectionDescription OD in ConnectionDiagramPanel.ConnectionDiagram.lConnectionDiagram)
            {
                comboConnectionTag.Items.Add(OD.Tag);
            }
            comboConnectionTag.SelectedIndex = comboConnectionTag.Items.IndexOf("None");

            // Index 0 of the designer's list, which is "User".
            comboLockState.SelectedIndex = 0;
        }


        /// <summary>
        /// Rebuilds the lock-state list with the mode itself first, so the closing SelectedIndex =
        /// 0 selects the caller's own level. For example, "Developer" leaves the items Developer
        /// and User with Developer selected. "User" keeps the current list but hides and disables
        /// it, and any other string changes only the selection.
        /// </summary>
        public void SetMode(string strMode)
        {
            AppMode = strMode;
            if (AppMode == "SuperDeveloper")
            {
                comboLockState.Items.Clear();
                comboLockState.Items.Add("SuperDeveloper");
                comboLockState.Items.Add("Developer");
                comboLockState.Items.Add("User");
                comboLockState.Visible = true;
                pnlLockState.Enabled = true;
            }
            else if (AppMode == "Developer")
            {
                comboLockState.Items.Clear();
                comboLockState.Items.Add("Developer");
                comboLockState.Items.Add("User");
                comboLockState.Visible = true;
                pnlLockState.Enabled = true;
            }
            else if (AppMode == "User")
            {
                comboLockState.Visible = false;
                pnlLockState.Enabled = false;
            }
            comboLockState.SelectedIndex = 0;
        }

        public void initializeTestGroupsItem()
        {
            // The combo holds the TestNode objects themselves, shown through their ToString, so
            // TestGroup can cast an item back and IndexOf can find a node. Clearing removes the
            // designer's "Root" entry.
            List<TestNode> LGroup = TestTree.GetAllGroupsName(TestTree.Node);
            ComboBoxAddToGroup.Items.Clear();
            foreach (TestNode I in LGroup)
            {
                ComboBoxAddToGroup.Items.Add(I);
            }
            // With no groups the combo stays empty, and TestGroup then fails because it indexes
            // Items with -1.
            if (ComboBoxAddToGroup.Items.Count > 0)
            {
                ComboBoxAddToGroup.SelectedIndex = 0;
            }

            comboTestLimit.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs when the form is first shown, which is after any UploadInfoFromTestNode call made
        /// before showing it. When adding, IndexOf returns -1 if oSelectedNode is not in the list,
        /// and that clears the group selection.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (bEditPress == false)
            {
                if (oSelectedNode != null)
                {
                    ComboBoxAddToGroup.SelectedIndex = ComboBoxAddToGroup.Items.IndexOf(oSelectedNode);
                }
            }
            if (rbCSharp.Checked)
            {
                btnEditScript.Enabled = false;
                btnEditScriptModule.Enabled = false;
            }
            else
            { btnEditScriptModule.Enabled = true; }
            // Always selects the first module entry, replacing any module choice made before the
            // form was shown.
            cbBoxModule.SelectedIndex = 0;
            base.OnLoad(e);
        }

        #region Member Methods

        public string TestNameToAdd
        {
            // Returns the raw text without trimming; an empty name is passed on as is.
            get { return TextAddTestName.Text; }
        }

        public TestNode TestGroup
        {
            // Throws ArgumentOutOfRangeException when nothing is selected, because SelectedIndex
            // is then -1.
            get { return (TestNode)ComboBoxAddToGroup.Items[ComboBoxAddToGroup.SelectedIndex]; }
        }

        public TestType TestMethodType
        {
            // The radio buttons are checked in order. When none of the first three is checked, the
            // result is Module even if rbLoadModule is unchecked. The constructor checks rbCSharp,
            // so a new dialog reports CSharp.
            get 
            {
                if (rbCSharp.Checked)
                {
                    return TestType.CSharp;
                }
                else if(rbPython.Checked)
                {
                    return TestType.Python;
                }
                else if(rbVisual.Checked)
                {
                    return TestType.Visual;
                }
                else
                {
                    return TestType.Module;
                }
            }
        }

        public String TestImplMethod
        {
            // TextTestImplMethod is an editable combo, so this returns typed text as well as a
            // picked item.
            get { return TextTestImplMethod.Text; }
        }

        /// <summary>
        /// The button's DialogResult closes the dialog after this handler runs. The copied values
        /// are what DownloadInfoToTestNode later stores, not the live text boxes.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            UpperLimit = txtUpperLimit.Text;
            LowerLimit = txtLowerLimit.Text;
            Unit = txtUnit.Text;
        }

        /// <summary>
        /// Copies a node into the controls and remembers it in m_oNode for the condition and module
        /// editors.
        /// </summary>
        public void UploadInfoFromTestNode(ref TestNode oNode)
        {
            m_oNode = oNode;
            TextAddTestName.Text = oNode.TestNodeName;
            if (oNode.ConnectionTag == null)
            {
                // A null connection tag is replaced with "" in the caller's node itself, not only
                // in the dialog.
                oNode.ConnectionTag = "";
            }
            int Pos = comboConnectionTag.Items.IndexOf(oNode.ConnectionTag);
            if (Pos != -1)
            {
                comboConnectionTag.Text = comboConnectionTag.Items[Pos].ToString();
            }
            else
            {
                // A tag that is missing from the diagram list is appended so it can still be
                // shown. An empty tag adds nothing, and the combo keeps "None".
                if (oNode.ConnectionTag != "")
                {
                    comboConnectionTag.Items.Add(oNode.ConnectionTag);
                    comboConnectionTag.Text = oNode.ConnectionTag;
                }
            }

               TestNode oGroup = TestTree.GetGroupNode(oNode);
                // IndexOf gives -1 when the parent group is not listed, and Math.Max turns that
                // into the first group. For example, -1 becomes 0.
                ComboBoxAddToGroup.SelectedIndex = Math.Max(0, ComboBoxAddToGroup.Items.IndexOf(oGroup));
                if (bEditPress == false)
                {
                    if (oSelectedNode != null)
                    {
                        ComboBoxAddToGroup.SelectedIndex = ComboBoxAddToGroup.Items.IndexOf(oSelectedNode);
                    }
                }

                TextParameters.Text = oNode.TestParam;

                ComplianceLimit oLimit = oNode.ComplianceLimit;

                if (oLimit != null)
                {
                    // Each case selects the index of the matching entry in the designer's list (0
                    // is "True or False" and 8 is "Dynamic"). Each selection fires
                    // comboTestLimit_SelectedIndexChanged, which sets TestLimitType and enables
                    // the matching text boxes.
                    switch (oLimit.LimitType)
                    {
                        case LimitType.TrueFalse:
                            comboTestLimit.SelectedIndex = 0;
                            break;

                        case LimitType.LessThan:
                            comboTestLimit.SelectedIndex = 1;
                            break;
                        case LimitType.LessThanEqual:
                            comboTestLimit.SelectedIndex = 2;
                            break;
                        case LimitType.Range:
                            comboTestLimit.SelectedIndex = 3;
                            break;
                        case LimitType.RangeEqual:
                            comboTestLimit.SelectedIndex = 4;
                            break;
                        case LimitType.GreaterThan:
                            comboTestLimit.SelectedIndex = 5;
                            break;
                        case LimitType.GreaterThanEqual:
                            comboTestLimit.SelectedIndex = 6;
                            break;
                        case LimitType.Equal:
                            comboTestLimit.SelectedIndex = 7;
                            break;
                        case LimitType.Dynamic:
                            comboTestLimit.SelectedIndex = 8;
                            break;
                    } // end switch (oLimit.LimitType)

                    txtUpperLimit.Text = oLimit.UpperLimit;

                    // An Equal limit uses the upper box, which the handler relabels "Equal:", so
                    // its value is shown there instead of UpperLimit.
                    if (oLimit.LimitType == LimitType.Equal)
                    { txtUpperLimit.Text = oLimit.EqualLimit; }

                    txtLowerLimit.Text = oLimit.LowerLimit;
                    txtUnit.Text = oLimit.Unit;
                } // end if(oLimit != null)
                else
                {
                    txtUpperLimit.Text = "";
                    txtLowerLimit.Text = "";
                    txtLowerLimit.Text = "";
                    // With no limit, the combo is reset to "True or False", which also disables
                    // both limit boxes through the handler.
                    comboTestLimit.SelectedIndex = 0;
                }

                TextTestTag.Text = oNode.Tag;
                bIsInitialize = true;
                IsTieCondition.Checked = oNode.IsConditional;
                bIsInitialize = false;
                // Checking a radio button fires its CheckedChanged handler, which sets whether
                // btnEditScriptModule is enabled. For a module, IndexOf returns -1 for a name not
                // in cbBoxModule and leaves no module selected.
                switch (oNode.TestType)
                {
                    case TestType.CSharp:
                        rbCSharp.Checked = true;
                        break;

                    case TestType.Python:
                        rbPython.Checked = true;
                        break;
                    case TestType.Visual:
                        rbVisual.Checked = true;
                        break;
                    case TestType.Module:
                        rbLoadModule.Checked = true;
                        cbBoxModule.SelectedIndex = cbBoxModule.Items.IndexOf(oNode.CustomModuleName);
                        break;

                }

                TextTestImplMethod.Text = oNode.RunCommad;

                // PreTest and PostTest share one group box, so checking one clears the other.
                if (oNode.IsPreConditionalTest)
                {
                    PreTest.Checked = true;
                }
                else
                {
                    PostTest.Checked = true;
                }
                chkboxInformative.Checked = oNode.IsInformative;               

                // The lock state is matched by name against the list that SetMode built. For
                // example, after SetMode("Developer") a node locked at SuperDeveloper is not
                // listed, the index becomes -1, and DownloadInfoToTestNode then leaves its
                // LockState unchanged.
                comboLockState.SelectedIndex = comboLockState.Items.IndexOf((oNode.LockState.ToString()));
            

        }

        /// <summary>
        /// Writes the dialog's state into the node. The limit values come from the properties
        /// filled by btnOK_Click, and the condition list is not written here because
        /// btnEditCondition_Click stores it on m_oNode directly.
        /// </summary>
        public void DownloadInfoToTestNode(ref TestNode oNode)
        {
            // Refills the module list with the full type names of the registered types that derive
            // from CustomTestStepModule. This happens even when oNode is null.
            cbBoxModule.Items.Clear();
            List<Type> ls = AppFrameWorkHelper.lCustomStepModule;
            if (ls != null)
            {
                for (int i = 0; i < ls.Count; i++)
                {
                    Type tbase = ls[i];
                    if (tbase.IsSubclassOf(typeof(CustomTestStepModule)))
                    {                       
                        cbBoxModule.Items.Add(tbase.ToString());
                    }
                }
            }
           
            if (oNode == null)
            {
                return;
            }
           
            oNode.IsGroup = false;
            oNode.TestNodeName = TestNameToAdd;
            oNode.GroupName = TestGroup.TestNodeName;
            oNode.GroupTag = TestGroup.Tag;


            oNode.TestParam = TextParameters.Text;
            // A new ComplianceLimit replaces the node's old one, so limit fields the dialog does
            // not edit are not carried over.
            oNode.ComplianceLimit = new ComplianceLimit();
            ComplianceLimit oLimit = oNode.ComplianceLimit;
            oLimit.LimitType = TestLimitType;
            oLimit.UpperLimit = UpperLimit;
            oLimit.LowerLimit = LowerLimit;
            // EqualLimit mirrors UpperLimit because the "=" limit is entered in the upper box.
            oLimit.EqualLimit = UpperLimit;
            oLimit.Unit = Unit;
            oNode.Tag = TextTestTag.Text;
            oNode.TestType = TestMethodType;
            if (oNode.TestType == TestType.Module)
            {
                oNode.CustomModuleName = cbBoxModule.Text;
            }
            oNode.RunCommad = TextTestImplMethod.Text;
            oNode.IsConditional = IsTieCondition.Checked;
            oNode.IsPreConditionalTest = ((PreTest.Checked) ? true : false);
            // Stores the combo text literally, including "None". UploadInfoFromTestNode then finds
            // "None" in the list, so the tag round-trips.
            oNode.ConnectionTag = comboConnectionTag.Text;
            if (comboLockState.SelectedIndex != -1)
            {
                // The item text is parsed as a LockState name, ignoring case. Enum.Parse throws
                // ArgumentException for text that names no member.
                oNode.LockState = (LockState)Enum.Parse(typeof(LockState), comboLockState.Items[comboLockState.SelectedIndex].ToString(), true);
            }
            oNode.IsInformative = chkboxInformative.Checked;
           
        }

        #endregion

        /// <summary>
        /// Maps the selected limit text to TestLimitType and enables only the boxes that limit
        /// uses. "&lt;", "&lt;=" and "=" use the upper box; "&gt;" and "&gt;=" use the lower box;
        /// both range forms use both; "True or False" and "Dynamic" use neither.
        /// </summary>
        private void comboTestLimit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the selection fires this handler with index -1, which must be ignored
            // before Items is indexed.
            if (comboTestLimit.SelectedIndex == -1)
            {
                return;
            }

            // The label is reset on every change, so only the "=" case shows "Equal:".
            lblUpperLimit.Text = "Upper Limit:";

            // The cases match the item text, so renaming an item in the designer leaves
            // TestLimitType unchanged for it.
            switch (comboTestLimit.Items[comboTestLimit.SelectedIndex].ToString())
            {
                case "True or False":
                    TestLimitType = LimitType.TrueFalse;
                    txtLowerLimit.Enabled = false;
                    lblLowerLimit.Enabled = false;
                    txtUpperLimit.Enabled = false;
                    lblUpperLimit.Enabled = false;
                    break;

                case "<":
                    TestLimitType = LimitType.LessThan;
                    txtLowerLimit.Enabled = false;
                    lblLowerLimit.Enabled = false;
                    txtUpperLimit.Enabled = true;
                    lblUpperLimit.Enabled = true;
                    break;

                case "< >":
                    TestLimitType = LimitType.Range;
                    txtLowerLimit.Enabled = true;
                    lblLowerLimit.Enabled = true;
                    txtUpperLimit.Enabled = true;
                    lblUpperLimit.Enabled = true;
                    break;

                case ">":
                    TestLimitType = LimitType.GreaterThan;
                    txtLowerLimit.Enabled = true;
                    lblLowerLimit.Enabled = true;
                    txtUpperLimit.Enabled = false;
                    lblUpperLimit.Enabled = false;
                    break;

                case "<=":
                    TestLimitType = LimitType.LessThanEqual;
                    txtLowerLimit.Enabled = false;
                    lblLowerLimit.Enabled = false;
                    txtUpperLimit.Enabled = true;
                    lblUpperLimit.Enabled = true;
                    break;

                case "=<>=":
                    TestLimitType = LimitType.RangeEqual;
                    txtLowerLimit.Enabled = true;
                    lblLowerLimit.Enabled = true;
                    txtUpperLimit.Enabled = true;
                    lblUpperLimit.Enabled = true;
                    break;

                case ">=":
                    TestLimitType = LimitType.GreaterThanEqual;
                    txtLowerLimit.Enabled = true;
                    lblLowerLimit.Enabled = true;
                    txtUpperLimit.Enabled = false;
                    lblUpperLimit.Enabled = false;
                    break;

                case "=":
                    lblUpperLimit.Text = "Equal:";
                    TestLimitType = LimitType.Equal;
                    txtLowerLimit.Enabled = false;
                    lblLowerLimit.Enabled = false;
                    txtUpperLimit.Enabled = true;
                    lblUpperLimit.Enabled = true;
                    break;

                case "Dynamic":
                    TestLimitType = LimitType.Dynamic;
                    txtLowerLimit.Enabled = false;
                    lblLowerLimit.Enabled = false;
                    txtUpperLimit.Enabled = false;
                    lblUpperLimit.Enabled = false;
                    break;

            } // end switch (comboTestLimit.Items[comboTestLimit.SelectedIndex].ToString())

        }

        /// <summary>
        /// Opens the condition editor on m_oNode. On OK, the new condition list is stored on the
        /// node immediately, whether or not the dialog itself is later confirmed.
        /// </summary>
        private void btnEditCondition_Click(object sender, EventArgs e)
        {
            TestConditionComputationDlg TCCD = new TestConditionComputationDlg();
            TCCD.InitializeControls();
            TCCD.UpdateConditionIteration(m_oNode);
            if (TCCD.ShowDialog() == DialogResult.OK)
            {
                m_oNode.TestConditions = TCCD.GetConditionIterationList();
            }
        }

        /// <summary>
        /// Tying to conditions enables the editor button and disables the pre/post choice, which
        /// applies only to runs without conditions. The editor opens automatically when the user
        /// checks the box, but not when UploadInfoFromTestNode sets it.
        /// </summary>
        private void IsTieCondition_CheckedChanged(object sender, EventArgs e)
        {
            if (IsTieCondition.Checked)
            {
                btnEditCondition.Enabled = true;
            }
            else
            {
                btnEditCondition.Enabled = false;
            }
            pnlNonCondition.Enabled = !(IsTieCondition.Checked);
            if (bIsInitialize == false)
            {
                if (IsTieCondition.Checked == true)
                {
                    btnEditCondition_Click(sender, e);
                }
            }
        }
        private void PostTest_CheckedChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// The handler does not test Checked, so it also runs when rbPython is unchecked.
        /// </summary>
        private void rbPython_CheckedChanged(object sender, EventArgs e)
        {
            btnEditScriptModule.Enabled = true;
        }
        /// <summary>
        /// Opens the Python script named in the run command in IDLE, creating a starter script if
        /// the file is missing. An empty name shows a message and stops.
        /// </summary>
        private void btnEditScript_Click(object sender, EventArgs e)
        {
            if (TextTestImplMethod.Text == "")
            {

                FWAppObj.FWHost.ShowMessage("You must defined a python script to be able to edit", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.OK, 15, false, false, null);
                return;
            }
            // A name without a .py or .pyw ending (any case) gets ".py". For example, "Measure"
            // becomes "<script path>\Measure.py", while "Run.PYW" is kept.
            string strFileName = AppFrameWorkHelper.GetAppScriptPath() + "\\" + TextTestImplMethod.Text;
            if (strFileName.ToUpper().EndsWith(".PY") == false && strFileName.ToUpper().EndsWith(".PYW") == false)
            {
                strFileName = strFileName + ".py";
            }
            // The template is written only for a new file, so an existing script is never
            // overwritten.
            if (File.Exists(strFileName) == false)
            {
                StreamWriter sr = new StreamWriter(strFileName);
                sr.WriteLine("import sys;");
                sr.WriteLine("import FWTCPIPClient;");
                sr.WriteLine("from FWAppObj import *");
                sr.WriteLine("from ResultReport import *");
                sr.WriteLine("from Equipment import *");
                sr.WriteLine();
                sr.WriteLine();
                sr.WriteLine("FWAppObj.UpdateRunStats(\"Start Running Test\\n\")");
                sr.WriteLine("print(FWAppObj.GetCurrentTestName())" + "\n");

                sr.Close();
            }

            // The path is quoted so that spaces survive as one argument. The editor process is
            // started without waiting for it.
            Process p = new Process();
            p.StartInfo.FileName = AppFrameWorkHelper.PythonPath;
            p.StartInfo.Arguments = "-m idlelib.idle " + "\"" + strFileName.Replace('\\', Path.DirectorySeparatorChar) + "\"";
            p.Start();
        }

        private void TextTestTag_TextChanged(object sender, EventArgs e)
        {

        }

        private void DlgTestDefinition_Load(object sender, EventArgs e)
        {

        }

        private void chkboxInformative_CheckedChanged(object sender, EventArgs e)
        {
            // Marking a test informative forces "True or False", which sets TrueFalse and disables
            // both limit boxes. Unchecking the box restores nothing.
            if (chkboxInformative.Checked)
            {
                comboTestLimit.SelectedIndex = 0;
            }
        }

        private void rbVisual_CheckedChanged(object sender, EventArgs e)
        {
            btnEditScriptModule.Enabled = true;
        }
        
        private void rbCSharp_CheckedChanged(object sender, EventArgs e)
        {
            btnEditScriptModule.Enabled = false;
        }

        /// <summary>
        /// Opens the visual script editor on "&lt;app path&gt;\visualscripts\&lt;name&gt;.xml" and
        /// creates the folder first when it is missing. For example, "Step1" becomes
        /// "visualscripts\Step1.xml". The editor is shown without blocking.
        /// </summary>
        private void btnEditVisualScript_Click(object sender, EventArgs e)
        {
            if (TextTestImplMethod.Text == "")
            {
                FWAppObj.FWHost.ShowMessage("You must defined a visual script name to be able to edit", "Error", "OK", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.OK, 400, 0, "", false, null, false, null);
            }
            else
            {
                string strFileName = AppFrameWorkHelper.GetAppPath() + "\\visualscripts\\" + TextTestImplMethod.Text + ".xml";
                if(!(Directory.Exists(AppFrameWorkHelper.GetAppPath()+"\\visualscripts")))
                {
                    Directory.CreateDirectory(AppFrameWorkHelper.GetAppPath()+"\\visualscripts");
                }
                RunScript.Main script = new RunScript.Main(strFileName,"");
                script.Show();

            }
        }

        /// <summary>
        /// All four radio buttons sit in panel1, so at most one branch below runs. The button
        /// routes to the Python, visual or module editor, and for C# it only shows a message.
        /// </summary>
        private void btnEditScriptModule_Click(object sender, EventArgs e)
        {
            if (rbCSharp.Checked)
            {
                FWAppObj.FWHost.ShowMessage("This function is not available for c#.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.OK, 15, false, false, null);

            }
            if (rbPython.Checked)
            {
                btnEditScript_Click(sender, e);
            }
            if (rbVisual.Checked)
            {
                btnEditVisualScript_Click(sender, e);

            }
            // A module needs a test tag, a script name and a selected module before any module is
            // created; the checks run in that order and show one message each.
            if (rbLoadModule.Checked)
            {
                if (string.IsNullOrEmpty(TextTestTag.Text))
                {
                    FWAppObj.FWHost.ShowMessage("Please define a Test Tag", "Error", "OK", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.OK, 400, 0, "", false, null, false, null);
                }
                else if (string.IsNullOrEmpty(TextTestImplMethod.Text))
                {
                    FWAppObj.FWHost.ShowMessage("Please define a Test Script Name", "Error", "OK", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.OK, 400, 0, "", false, null, false, null);
                }
                else
                    if (cbBoxModule.SelectedIndex != -1 && cbBoxModule.Text != "")
                    {
                        List<Type> ls = AppFrameWorkHelper.lCustomStepModule;
                        for (int i = 0; i < ls.Count; i++)
                        {
                            Type tbase = ls[i];
                            if (tbase.IsSubclassOf(typeof(CustomTestStepModule)))
                            {
                                // Matches by substring of the full type name, so the first
                                // registered type whose name contains the combo text is used. The
                                // loop stops after it.
                                if (tbase.ToString().Contains(cbBoxModule.Text))
                                {
                                    // The module is built with a parameterless constructor, and
                                    // CreateObject is called before its tag, script, module name
                                    // and node are set. Its GUI loads only when its license check
                                    // passes.
                                    CustomTestStepModule cm = (CustomTestStepModule)Activator.CreateInstance(tbase);
                                    cm.CreateObject();
                                    cm.TestTag = TextTestTag.Text;
                                    cm.ScriptName = TextTestImplMethod.Text;
                                    cm.ModuleName = cbBoxModule.Text;
                                    cm.oTestNode = m_oNode;
                                    if (cm.ValidateLicense())
                                    {
                                        cm.LoadGUI();
                                    }
                                    else
                                    {
                                        FWAppObj.FWHost.ShowMessage("Please Installed required License to load the module.", "License Error", "OK", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.OK, 400, 0, "", false, null, false, null);
                                    }
                                    break;
                                }
                            }
                        }
                    }

                
            }
        }

        private void rbLoadModule_CheckedChanged(object sender, EventArgs e)
        {
            btnEditScriptModule.Enabled = true;
        }
    }
}
