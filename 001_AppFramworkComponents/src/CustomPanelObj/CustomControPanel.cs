/*
 * Lets a user build tabbed pages of custom controls, save them to an XML config file, and later
 * run the action bound to a button control. Construction first scans a DLL folder for types that
 * implement IFWControlImpl and then builds the fixed buttons and tab control. Initiaize loads the
 * saved page model and rebuilds the tabs from it. The model (CustomPageContainer) and the tab
 * control are kept in step by hand: a tab's Text is the key GetCustomPage uses to find its model
 * page, so every page edit changes both. Mouse and focus handlers record lastFocusedControl, which
 * Remove and Edit act on, while drag-over and drop move a control using a preview panel.
 */
using System;
using System.Windows.Forms;
using AppFrameWork;
using AppFramworkComponents.CustomPanelObj;
using System.IO;
using System.Collections.Generic;
using AppFramworkComponents.ControlObjects;
using System.Drawing;
using AppFramworkComponents.TestListObj;
using System.Reflection;
using System.Diagnostics;
using System.Threading;

namespace AppFramworkComponents.CustomPanelObj
{
    /// <summary>
    /// The IAppPanel Width and Height members forward to the control's own size. UpdateProperties
    /// and UpdateUI have empty try blocks, so they return true.
    /// </summary>
    public class CustomControPanel : BaseBRIVATRAPanel, IAppPanel
    {
        #region IApp
        private Button btnAddControl;
        private Button btnSave;
        private Button btnUserMode;
        private Button btnRemove;
        private Button btnAddPage;
        private Button btnRemovePage;
        private TabControl tabControlCustomUI;
        private Button btnRight;
        private Button btnLeft;
        private Button btnRename;
        private Button btnEditControl;

        /// <summary>
        /// Read by UpdateControls to choose the AppMode given to each rebuilt control, and flipped
        /// by btnUserMode_Click. The constructor sets it to false, so the field's initial true does
        /// not last past construction.
        /// </summary>
        private bool DeveloperMode = true;



        /// <summary>
        /// Page model that SavePanel writes and LoadTemplate replaces. Its listCustomGUI can be
        /// null, so readers check it before use; each page's listControls can also be null until a
        /// control is added.
        /// </summary>
        public CustomPages CustomPageContainer = new CustomPages();
        /// <summary>
        /// Preview frame shown while a control is dragged. It is made 2 pixels larger than the
        /// dragged control, follows the cursor in OnDragOver and is hidden again on drop.
        /// </summary>
        private Panel mPanelDragDropEffect = new Panel();
        /// <summary>
        /// Its text is rewritten on each drag-over as "X=..,Y=.." from the event's screen
        /// coordinates.
        /// </summary>
        private Label mMouseDragLocation = new Label();
        private string currSelectedControl = "";
        /// <summary>
        /// Set in OnDragOver to the control being dragged. The preview's Paint handler draws this
        /// control, so it must be set before the preview first paints.
        /// </summary>
        private Control oCurrentlyEditingControl = null;
        /// <summary>
        /// Written by the mouse and focus handlers. Remove Control and Edit Control find their
        /// target by matching this control's Name against each model entry's ControlName.
        /// </summary>
        private Control lastFocusedControl = null;
        private System.ComponentModel.IContainer components = null;
        public CustomControPanel()
        {
            // Runs before InitializeComponent, so the shared type list is filled before any
            // control of this panel exists.
            LoadCustomControlModule();
            InitializeComponent();
            mPanelDragDropEffect.BorderStyle = BorderStyle.FixedSingle;
            mPanelDragDropEffect.BackColor = System.Drawing.Color.Transparent;
            mPanelDragDropEffect.Visible = false;
            mPanelDragDropEffect.Name = "TempDragPane";
            mMouseDragLocation.Name = "lblTempMouseDrag";
            mMouseDragLocation.Size = new System.Drawing.Size(100, 10);
            mMouseDragLocation.Location = new System.Drawing.Point(0, 0);
            // ResumeLayout with no argument also performs any layout left pending.
            this.ResumeLayout();
            AppPanelType = PanelType.CUSTOM;
            this.Icon = AppFramworkComponents.Properties.Resources.Properties.ToBitmap();

            this.HostRef = null;
            this.DisplayName = "Setup Configuration";
            this.PanelName = "SETUP";
            // Empties the fresh container, so the panel shows no pages until Initiaize loads the
            // saved template.
            if (this.CustomPageContainer.listCustomGUI != null)
            {
                this.CustomPageContainer.listCustomGUI.Clear();
            }
            // InitializeComponent creates most editing buttons disabled; they are turned on here
            // so pages can be added straight away.
            this.btnAddControl.Enabled = true;
            this.btnEditControl.Enabled = true;
            this.btnRemove.Enabled = true;
            this.btnAddPage.Enabled = true;
            this.btnRemovePage.Enabled = true;
            this.btnRename.Enabled = true;
            this.btnRight.Enabled = true;
            this.btnLeft.Enabled = true;
            // The mode button's label names the mode a click switches to, so "Developer Mode" is
            // shown while DeveloperMode is false.
            DeveloperMode = false;
            this.btnUserMode.Text = "Developer Mode";


        }






        private void LoadCustomControlModule()
        {
            // Clearing the shared list first means a second construction rebuilds the list rather
            // than adding each type again.
            AppFramworkComponents.ControlObjects.ControlObjectMethodCollections.ControlObjectListCollections.Clear();
            // Plug-in DLLs are read from the "TestMethodDll" folder under the application path. If
            // the folder is missing, the list stays empty.
            string strPath = AppFrameWorkHelper.GetAppPath() + "\\TestMethodDll";

            if (Directory.Exists(strPath))
            {
                string[] strDllFiles = Directory.GetFiles(strPath);
                if (strDllFiles != null)
                {
                    foreach (string s in strDllFiles)
                    {
                        // The upper-case compare matches the extension in any case, e.g.
                        // "Pump.dll" and "PUMP.DLL".
                        if (s.ToUpper().EndsWith(".DLL"))
                        {
                            Assembly SampleAssembly;
                            // Assembly.LoadFrom loads the file into the process. An exception from
                            // loading or from GetTypes is not caught here and leaves the
                            // constructor.
                            SampleAssembly = Assembly.LoadFrom(s);
                            Type[] allTypes = SampleAssembly.GetTypes();

                            foreach (Type ss in allTypes)
                            {
                                Type[] allInterfaces = ss.GetInterfaces();

                                foreach (Type ss1 in allInterfaces)
                                {
                                    // GetInterfaces also returns interfaces inherited from base
                                    // types, so a type qualifies even when only its base
                                    // implements IFWControlImpl. A type lists an interface once,
                                    // so each type is added at most once.
                                    if (ss1.Equals(typeof(IFWControlImpl)))
                                    {
                                        AppFramworkComponents.ControlObjects.ControlObjectMethodCollections.ControlObjectListCollections.Add(ss);
                                    }
                                }

                            }


                        }
                    }
                }
            }


        }




        /// <summary>
        /// The order matters: the template must be loaded before UpdateControls rebuilds the tabs
        /// from it, and only then is the host passed to the base.
        /// </summary>
        public bool Initiaize(AppFrameWork.Host host)
        {

            LoadTemplate();
            UpdateControls();
            return base.Initiaize(host);
        }

        /// <summary>
        /// A linear search that returns the first page whose Name equals strName. It returns null
        /// when the list is null or no page matches. Callers pass a tab's Text, so a tab's Text
        /// must equal its page Name.
        /// </summary>
        private CustomGUI GetCustomPage(string strName)
        {
            if (this.CustomPageContainer.listCustomGUI == null)
            {
                return null;
            }
            foreach (CustomGUI oPage in this.CustomPageContainer.listCustomGUI)
            {
                if (oPage.Name == strName)
                {
                    return oPage;
                }
            }
            return null;
        }
        private void btnAddControl_Click(object sender, EventArgs e)
        {

            // SelectedIndex is -1 when the tab control has no pages.
            if (this.tabControlCustomUI.SelectedIndex == -1)
            {
                string strMsg = "Please add a page before adding control.";
                AppFrameWork.FWAppObj.FWHost.ShowMessage(strMsg, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            AddCustomControlDlg oDlg = new AddCustomControlDlg();
            if (oDlg.ShowDialog() == DialogResult.OK)
            {
                SharedControlComponent oControl = new SharedControlComponent();
                // Names are checked against the host's property bag, not only against this page,
                // so a name already held there blocks the add.
                if (AppFrameWork.FWAppObj.FWHost.PropertyBag.IsExists(oDlg.ControlName))
                {
                    string strMesg = "Property with same name \"" + oDlg.ControlName + "\" has already been added.\nControl will not be added.";
                    AppFrameWork.FWAppObj.FWHost.ShowMessage(strMesg, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                oControl.ControlName = oDlg.ControlName;
                // A blank description falls back to the name. For example, name "Volt" with an
                // empty description shows "Volt".
                if (oDlg.ControlDescription.Trim() == "")
                {
                    oDlg.ControlDescription = oDlg.ControlName;
                }
                oControl.ControlText = oDlg.ControlDescription;
                oControl.DefaultText = oDlg.ControlDefaultText;
                oControl.ControlType = oDlg.ControlType;
                oControl.ControlItems = oDlg.Items;

                oControl.AutoSize = oDlg.checkBoxAutoSize.Checked;
                // The numeric box holds a decimal, which is converted through its text. For
                // example, 12 gives "12" and then 12.
                oControl.Size = int.Parse(oDlg.numericUpDownSize.Value.ToString());

                // CreateControl builds the live control. Both mouse events are routed to the
                // MouseDown handler, so a press or a click records it as lastFocusedControl.
                Control oNewControl = oControl.CreateControl();
                oNewControl.MouseClick += new MouseEventHandler(OnUpdateFocus);
                oNewControl.MouseDown += new MouseEventHandler(CustomControPanel_MouseDown);
                oNewControl.MouseClick += new MouseEventHandler(CustomControPanel_MouseDown);
                // For "Button", GetControl is cast to CustFWButton. A double-click opens the event
                // dialog in developer mode, and a single click runs the bound script in user mode.
                if (oControl.ControlType == "Button")
                {
                    ((CustFWButton)oControl.GetControl()).DoubleClickEventHandler = new CustFWButton.DoubleClickEvent(oControl_DoubleClick);
                    ((CustFWButton)oControl.GetControl()).SingleClickEventHandler = new CustFWButton.SingleClickEvent(oControl_ButtonClick);
                    ((CustFWButton)oControl.GetControl()).ClickEventFunctionName = oControl.ClickEventFunctionName;

                }
                // The control is placed on the selected tab first. Its model page is then found by
                // that tab's Text, and listControls is created on the first add.
                tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Controls.Add(oNewControl);
                CustomGUI oPage = GetCustomPage(tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Text);
                if (oPage.listControls == null)
                {
                    oPage.listControls = new List<SharedControlComponent>();
                }
                oPage.listControls.Add(oControl);
            }
        }

        /// <summary>
        /// Works only in developer mode. After OK, the dialog writes its values into the button,
        /// and the function name is copied into the model entry with the same name so SavePanel
        /// persists it.
        /// </summary>
        private void oControl_DoubleClick(object sender)
        {
            CustFWButton oButton = (CustFWButton)sender;
            if (oButton.AppMode == AppMode.Developer)
            {
                DlgControlEvent oDlgControlEvent = new DlgControlEvent();
                oDlgControlEvent.oFWButton = oButton;
                oDlgControlEvent.UpdateFromButton();
                if (oDlgControlEvent.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    oDlgControlEvent.DownloadToButton();
                    // The model page is taken from the selected tab, which is the page holding the
                    // button that was double-clicked.
                    CustomGUI oPage = GetCustomPage(tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Text);

                    foreach (SharedControlComponent oControl in oPage.listControls)
                    {
                        if (oControl.ControlName == oButton.Name)
                        {
                            oControl.ClickEventFunctionName = oButton.ClickEventFunctionName;
                            break;
                        }
                    }
                }
            }
        }
        //Run Script
        private void oControl_ButtonClick(object sender)
        {
            CustFWButton oButton = (CustFWButton)sender;

            if (oButton.AppMode == AppMode.User)
            {
                if (oButton.AppMode == AppMode.User)
                {
                    // The button's ClickEventFunctionName is used as a class name for C# and as a
                    // file base name for Python.
                    string strScriptName = oButton.ClickEventFunctionName;
                    switch (oButton.CodeTestType)
                    {
                        case TestType.CSharp:
                            // Matches the last dot-separated part of each loaded type's full name.
                            // For example, "Lib.Tests.RunPump" matches "RunPump". Every matching
                            // type is created and its RunOnClick is called; the cast throws if a
                            // type is not an FWControlWrapper.
                            foreach (Type ss in AppFramworkComponents.ControlObjects.ControlObjectMethodCollections.ControlObjectListCollections)
                            {
                                string[] strClass = ss.ToString().Split('.');
                                if (strClass.Length != 0)
                                {
                                    if (strClass[strClass.Length - 1].Trim() == strScriptName.Trim())
                                    {
                                        FWControlWrapper cc = (FWControlWrapper)Activator.CreateInstance(ss);
                                        cc.RunOnClick();
                                    }
                                }
                            }
                            break;
                        case TestType.Python:
                            {

                                // By default the interpreter at PythonPath runs the quoted script
                                // "<script dir>\Name.py".
                                ProcessStartInfo start = new ProcessStartInfo();

                                string strPythonExePath = AppFrameWorkHelper.PythonPath;
                                start.FileName = strPythonExePath;

                                start.Arguments = "\"" + AppFrameWorkHelper.GetAppScriptPath() + "\\" + strScriptName + ".py\"";
                                // When the app is in user mode, or the "UserRunMode" property
                                // reads TRUE in any case, "<app>\bin\Name.exe" runs with no
                                // arguments instead. Each branch checks that its own file exists,
                                // shows a message and returns if it is missing.
                                if (AppFrameWork.FWAppObj.AppMode == AppMode.User || AppFrameWorkHelper.GetProperty("UserRunMode").ToUpper() == "TRUE")
                                {
                                    string exeFilePath = AppFrameWorkHelper.GetAppPath() + "\\bin\\" + strScriptName + ".exe";
                                    start.FileName = exeFilePath;
                                    start.Arguments = "";
                                    if (!File.Exists(exeFilePath))
                                    {
                                        AppFrameWork.FWAppObj.FWHost.ShowMessage(exeFilePath + " is not found. Would you like to abort test?", "Error", "OK", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, ResponseButton.OK, 400, 0, "", false, null, false, null);
                                        return;
                                    }
                                }
                                else
                                {
                                    if (!File.Exists(AppFrameWorkHelper.GetAppScriptPath() + "\\" + strScriptName + ".py"))
                                    {
                                        AppFrameWork.FWAppObj.FWHost.ShowMessage(AppFrameWorkHelper.GetAppScriptPath() + "\\" + strScriptName + ".py is not found. Would you like to abort test?", "Error", "OK", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, false, ResponseButton.OK, 400, 0, "", false, null, false, null);
                                        return;

                                    }
                                }

                                // UseShellExecute must be false for the standard output and error
                                // redirects to be allowed.
                                start.UseShellExecute = false;
                                start.RedirectStandardOutput = true;
                                start.RedirectStandardError = true;
                                start.CreateNoWindow = true;
                                start.Verb = "runas";
                                // The interpreter reads the script path in the system's own form.
                                start.Arguments = start.Arguments.Replace('\\', Path.DirectorySeparatorChar);

                                Process process = Process.Start(start);

                                // Asynchronous reads keep both pipes drained so the child cannot
                                // stall on a full buffer. No data handler is attached here, so the
                                // text is discarded.
                                process.BeginOutputReadLine();
                                process.BeginErrorReadLine();
                                // Blocks the UI thread until the script or exe exits.
                                process.WaitForExit();
                                Thread.Sleep(10);
                            }

                            break;
                        // Visual tests take no action on click.
                        case TestType.Visual:
                            break;

                    }



                }
            }




        }
        bool IAppPanel.UpdateProperties()
        {
            bool bRet = true;
            try
            {
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        bool IAppPanel.UpdateUI()
        {
            bool bRet = true;
            try
            {
            }
            catch (Exception)
            {
                bRet = false;
            }


            return bRet;
        }




        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// Stores the dragged string, which is a control name. Setting Effect to Move lets the drag
        /// go on to DragOver and DragDrop.
        /// </summary>
        private void CustomControPanel_DragEnter(object sender, DragEventArgs e)
        {
            string item = (string)e.Data.GetData(typeof(string));
            currSelectedControl = item;
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// With false, the page turns grey while a drag is in progress; with true, it returns to
        /// white. Each control is told via EnableControlDragOverMode and sent to the back, which
        /// keeps the preview panel above them.
        /// </summary>
        private void EnableAllCurrentPageControls(Boolean bEnable)
        {
            if (this.tabControlCustomUI.SelectedIndex == -1)
            {
                return;
            }
            if (bEnable)
            {
                tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].BackColor = System.Drawing.Color.White;
            }
            else
            {
                tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].BackColor = System.Drawing.Color.Gray;
            }
            // Reads listControls without a null check, so the selected page must already hold at
            // least one added control.
            CustomGUI oPage = GetCustomPage(tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Text);

            foreach (SharedControlComponent oControl in oPage.listControls)
            {
                oControl.EnableControlDragOverMode(bEnable);
                oControl.GetControl().SendToBack();
                oControl.GetControl().BackColor = System.Drawing.Color.White;
            }

        }

        /// <summary>
        /// Creates a new instance of the same type through its default constructor. It then copies
        /// every writable public property from o, except Name, which is set to strName.
        /// </summary>
        private Control CloneControl(Control o, string strName)
        {
            Type t = o.GetType();
            PropertyInfo[] propinfos = t.GetProperties();
            // Create an instance of the Specified Type.
            object compinstance = t.InvokeMember("", BindingFlags.CreateInstance, null, o, null);

            // Get public properties and iterate through them
            foreach (PropertyInfo propinfo in propinfos)
            {
                if (propinfo.Name == "Name")
                {
                    propinfo.SetValue(compinstance, strName, null);
                }
                else
                {
                    // Check whether property can be written to
                    if (propinfo.CanWrite)
                    {
                        propinfo.SetValue(compinstance, propinfo.GetValue(o, null), null);
                    }
                }
            }


            return (Control)compinstance;

        }
        /// <summary>
        /// The first drag-over with the preview hidden sets up the drag. It greys the page, finds
        /// the dragged control by name and makes the preview nPlusSize larger, so 100x23 gives
        /// 102x25. A dragged name that matches no control on the current page leaves the page as
        /// it was.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            // With no tab selected there is nowhere to drop, so nothing is tracked.
            if (this.tabControlCustomUI.SelectedIndex == -1)
            {
                return;
            }
            int nPlusSize = 2;
            Control pCurrTabPage = tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex];

            this.mMouseDragLocation.Text = "X=" + drgevent.X.ToString() + ",Y=" + drgevent.Y.ToString();

            if (this.mPanelDragDropEffect.Visible == false)
            {
                // The page is greyed before the search. If no name matches, it is restored and the
                // preview hidden.
                this.EnableAllCurrentPageControls(false);
                mPanelDragDropEffect.Visible = true;
                mPanelDragDropEffect.BringToFront();
                string currSelControl = (string)drgevent.Data.GetData(typeof(string));
                SharedControlComponent oSellectedControl = null;
                CustomGUI oPage = GetCustomPage(tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Text);

                // The loop does not stop at a match, so with duplicate names the last one wins.
                foreach (SharedControlComponent oControl in oPage.listControls)
                {
                    if (oControl.ControlName == currSelControl)
                    {
                        oSellectedControl = oControl;
                        oCurrentlyEditingControl = oControl.GetControl();
                    }
                }
                if (oSellectedControl == null)
                {
                    this.EnableAllCurrentPageControls(true);
                    mPanelDragDropEffect.Visible = false;
                    return;
                }
                mPanelDragDropEffect.Size = new System.Drawing.Size(oSellectedControl.GetControl().Size.Width + nPlusSize, oSellectedControl.GetControl().Height + nPlusSize);
                mPanelDragDropEffect.Paint += new PaintEventHandler(mPanelDragDropEffect_Paint);
            }
            // A control has one parent, so adding the preview to this page's Controls moves it off
            // any page it was on before.
            if (pCurrTabPage.Controls.Contains(this.mPanelDragDropEffect) == false)
            {
                pCurrTabPage.Controls.Add(this.mPanelDragDropEffect);
                mPanelDragDropEffect.Visible = true;
                mPanelDragDropEffect.BackColor = Color.Transparent;
            }

            //position of the form where the user is dragging to with pointtoclient
            Point loc = default(Point);
            // The event's X and Y are screen coordinates, and PointToClient converts them to the
            // page's coordinates. nPlusSize/2 is 1, so a screen point of (500,300) on a page whose
            // origin is at (400,250) puts the preview at (99,49).
            loc = pCurrTabPage.PointToClient(new Point(drgevent.X - nPlusSize / 2, drgevent.Y - nPlusSize / 2));
            this.mPanelDragDropEffect.Location = new Point(loc.X, loc.Y);
            // The base call raises the DragOver event for any other subscribers.
            base.OnDragOver(drgevent);
        }


        /// <summary>
        /// Renders the dragged control into a bitmap of its own size and draws it at the preview's
        /// origin, so the preview looks like the control.
        /// </summary>
        private void mPanelDragDropEffect_Paint(object sender, PaintEventArgs e)
        {
            if (mPanelDragDropEffect.Visible == true)
            {
                Bitmap oControl = new Bitmap(oCurrentlyEditingControl.Size.Width, oCurrentlyEditingControl.Size.Height);
                oCurrentlyEditingControl.DrawToBitmap(oControl, new Rectangle(0, 0, oControl.Width, oControl.Height));
                e.Graphics.DrawImage(oControl, new System.Drawing.Point(0, 0));
            }

        }

        /// <summary>
        /// Only a name matching a control on the current page ends the drag state here. It then
        /// restores the page colours and hides the preview.
        /// </summary>
        private void CustomControPanel_DragDrop(object sender, DragEventArgs e)
        {
            string currSelControl = (string)e.Data.GetData(typeof(string));
            CustomGUI oPage = GetCustomPage(tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Text);

            foreach (SharedControlComponent oControl in oPage.listControls)
            {
                if (oControl.ControlName == currSelControl)
                {

                    // The drop point becomes the control's top-left corner. It is also copied into
                    // ControlPoint so that SavePanel persists the new position and UpdateControls
                    // restores it.
                    Point loc = tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].PointToClient(new Point(e.X, e.Y));

                    oControl.GetControl().Location = loc;
                    oControl.ControlPoint = loc;
                    this.EnableAllCurrentPageControls(true);
                    mPanelDragDropEffect.Visible = false;
                    return;
                }
            }


        }
        /// <summary>
        /// Serialises the whole page container through XmlEncription to
        /// "&lt;config&gt;\CustomPage.xml", the same path LoadTemplate reads.
        /// </summary>
        public override void SavePanel()
        {
            XmlEncription oxmlDocumnet = new XmlEncription();
            oxmlDocumnet.Serialize(this.CustomPageContainer, AppFrameWorkHelper.GetAppConfigPath() + "\\CustomPage.xml");
        }
        /// <summary>
        /// Loads when either the plain file or its .BRIVATRACrypt form exists, and DeSerialize
        /// always gets the plain path. A result that is not CustomPages becomes null through "as".
        /// With neither file the current container stays.
        /// </summary>
        private void LoadTemplate()
        {
            if (File.Exists(AppFrameWorkHelper.GetAppConfigPath() + "\\CustomPage.xml") || File.Exists(AppFrameWorkHelper.GetAppConfigPath() + "\\CustomPage.xml.BRIVATRACrypt"))
            {
                XmlEncription oxmlDocumnet = new XmlEncription();
                this.CustomPageContainer = oxmlDocumnet.DeSerialize(AppFrameWorkHelper.GetAppConfigPath() + "\\CustomPage.xml", typeof(CustomPages)) as CustomPages;
            }

        }
        private void btnSave_Click(object sender, EventArgs e)
        {
            SavePanel();
        }

        /// <summary>
        /// Hides every editing button, including Save and the mode toggle, so they cannot be used
        /// from user mode. Control then passes to the base.
        /// </summary>
        public override void DoUserMode()
        {
            this.DeveloperMode = false;
            this.btnAddControl.Visible = false;
            this.btnRemove.Visible = false;
            this.btnAddPage.Visible = false;
            this.btnRemovePage.Visible = false;
            this.btnRename.Visible = false;
            this.btnRight.Visible = false;
            this.btnLeft.Visible = false;
            this.btnEditControl.Visible = false;
            this.btnSave.Visible = false;
            this.btnUserMode.Visible = false;

            base.DoUserMode();

        }
        /// <summary>
        /// Flips DeveloperMode and sets the label to the mode the next click would select.
        /// </summary>
        private void btnUserMode_Click(object sender, EventArgs e)
        {
            DeveloperMode = !DeveloperMode;
            if (DeveloperMode)
            {
                this.btnUserMode.Text = "User Mode";
            }
            else
            {
                this.btnUserMode.Text = "Developer Mode";
            }
            // bResult is true when there are no pages, either because the list is null or because
            // it is empty. In that case only the buttons change.
            Boolean bResult = false;

            if (CustomPageContainer.listCustomGUI == null)
            {
                bResult = true;
            }

            if (CustomPageContainer.listCustomGUI != null)
            {
                if (CustomPageContainer.listCustomGUI.Count == 0)
                {
                    bResult = true;
                }
            }
            if (bResult)
            {
                if (DeveloperMode)
                {
                    btnAddControl.Enabled = true;
                    btnEditControl.Enabled = true;
                    btnRemove.Enabled = true;
                    btnAddPage.Enabled = true;
                    btnRemovePage.Enabled = true;
                    btnRename.Enabled = true;
                    btnRight.Enabled = true;
                    btnLeft.Enabled = true;
                }
                else
                {
                    btnEditControl.Enabled = false;
                    btnAddControl.Enabled = false;
                    btnRemove.Enabled = false;
                    btnAddPage.Enabled = false;
                    btnRemovePage.Enabled = false;
                    btnRename.Enabled = false;
                    btnRight.Enabled = false;
                    btnLeft.Enabled = false;
                }
                return;
            }

            // The button states are set inside the page loop, but each pass sets the same values,
            // so the result equals setting them once.
            foreach (CustomGUI oPage in CustomPageContainer.listCustomGUI)
            {
                if (DeveloperMode == true)
                {

                    if (oPage.listControls != null)
                    {
                        // Developer mode lets a double-click edit a button's event. The cast to
                        // IFWControls requires every created control to implement it.
                        foreach (SharedControlComponent oControl in oPage.listControls)
                        {
                            ((IFWControls)oControl.GetControl()).AppMode = AppMode.Developer;
                        }
                    }
                    btnEditControl.Enabled = true;
                    btnAddControl.Enabled = true;
                    btnRemove.Enabled = true;
                    btnAddPage.Enabled = true;
                    btnRemovePage.Enabled = true;
                    btnRename.Enabled = true;
                    btnRight.Enabled = true;
                    btnLeft.Enabled = true;
                }
                else
                {
                    // User mode lets a single click run the button's bound script.
                    if (oPage.listControls != null)
                    {
                        foreach (SharedControlComponent oControl in oPage.listControls)
                        {
                            ((IFWControls)oControl.GetControl()).AppMode = AppMode.User;
                        }
                    }
                    btnEditControl.Enabled = false;
                    btnAddControl.Enabled = false;
                    btnRemove.Enabled = false;
                    btnAddPage.Enabled = false;
                    btnRemovePage.Enabled = false;
                    btnRename.Enabled = false;
                    btnRight.Enabled = false;
                    btnLeft.Enabled = false;

                }
            }
        }
        /// <summary>
        /// Rebuilds every tab from the model. It clears the tabs, then adds one tab per page in
        /// list order, named and titled with the page name. Each control is recreated, placed at
        /// its saved ControlPoint and re-hooked to the focus and mouse handlers.
        /// </summary>
        public void UpdateControls()
        {
            // Turning off automatic scaling keeps the fixed sizes below from being rescaled.
            this.AutoScaleMode = AutoScaleMode.None;

            if (this.GetMode() == AppMode.User)
            {
                // In user mode the tab area is widened to 800x220 pixels.
                this.tabControlCustomUI.Size = new System.Drawing.Size(800, 220);
            }
            this.tabControlCustomUI.TabPages.Clear();

            if (CustomPageContainer.listCustomGUI == null)
            {
                return;
            }
            foreach (CustomGUI oPage in CustomPageContainer.listCustomGUI)
            {
                TabPage oPageTab = new TabPage();
                oPageTab.BackColor = System.Drawing.Color.White;
                oPageTab.Name = oPage.Name;
                oPageTab.Text = oPage.Name;
                oPageTab.AutoScroll = true;
                this.tabControlCustomUI.TabPages.Add(oPageTab);
                if (oPage.listControls == null)
                {
                    continue;
                }
                foreach (SharedControlComponent oControl in oPage.listControls)
                {
                    // The last tab is the one just added for this page.
                    this.tabControlCustomUI.TabPages[tabControlCustomUI.TabPages.Count - 1].Controls.Add(oControl.CreateControl());
                    oControl.GetControl().Location = oControl.ControlPoint;
                    // Enter, unlike the MouseClick used in Add Control, also records focus reached
                    // by keyboard.
                    oControl.GetControl().Enter += new EventHandler(OnUpdateFocus);
                    oControl.GetControl().MouseDown += new MouseEventHandler(CustomControPanel_MouseDown);
                    oControl.GetControl().MouseClick += new MouseEventHandler(CustomControPanel_MouseDown);
                    // AppMode is set before UpdateControl so the refreshed control reflects the
                    // current mode.
                    if (DeveloperMode == true)
                    {
                        ((IFWControls)oControl.GetControl()).AppMode = AppMode.Developer;
                    }
                    else
                    {
                        ((IFWControls)oControl.GetControl()).AppMode = AppMode.User;
                    }
                    oControl.UpdateControl();
                }



            }
        }

        /// <summary>
        /// Removes the model entry named like lastFocusedControl, drops its property from the host
        /// bag and takes the control off the tab.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (this.tabControlCustomUI.SelectedIndex == -1)
            {
                return;
            }

            if (this.lastFocusedControl != null)
            {
                CustomGUI oPage = GetCustomPage(tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Text);
                if (oPage.listControls == null)
                {
                    return;
                }
                foreach (SharedControlComponent oControl in oPage.listControls)
                {
                    if (oControl.ControlName == this.lastFocusedControl.Name)
                    {
                        // The method returns right after Remove, so the foreach never moves on
                        // over the changed list.
                        oPage.listControls.Remove(oControl);
                        AppFrameWork.FWAppObj.FWHost.PropertyBag.RemoveProperty(oControl.ControlName);

                        tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Controls.Remove(this.lastFocusedControl);
                        return;

                    }
                }


            }


        }
        /// <summary>
        /// Records the control that is focused or that raised the event; later matches in the list
        /// win. When the panel itself is the sender, only a focused control can match.
        /// </summary>
        private void CustomControPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.tabControlCustomUI.SelectedIndex == -1)
            {
                return;
            }
            CustomGUI oPage = GetCustomPage(tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Text);
            if (oPage == null)
            {
                return;
            }
            if (oPage.listControls == null)
            {
                return;
            }
            foreach (SharedControlComponent oControl in oPage.listControls)
            {

                if (oControl.GetControl().Focused)
                {
                    this.lastFocusedControl = oControl.GetControl();

                }
                if (sender == oControl.GetControl())
                {
                    this.lastFocusedControl = oControl.GetControl();

                }

            }

        }
        /// <summary>
        /// Sets lastFocusedControl to whichever control on the selected page has focus. Entries
        /// that are null, or have no control, are skipped.
        /// </summary>
        private void OnUpdateFocus(object sender, System.EventArgs e)
        {
            CustomGUI oPage = GetCustomPage(tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Text);

            foreach (SharedControlComponent oControl in oPage.listControls)
            {
                if (oControl == null)
                    continue;
                if (oControl.GetControl() == null)
                    continue;
                if (oControl.GetControl().Focused)
                {
                    this.lastFocusedControl = oControl.GetControl();
                }
            }
        }
        /// <summary>
        /// A blank name or one already in use is ignored. The page is added to the model and a
        /// matching tab is appended,
        /// and Add Control is enabled since a page now exists.
        /// </summary>
        private void btnAddPage_Click(object sender, EventArgs e)
        {
            DlgCustomPage oDlg = new DlgCustomPage();
            if (oDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (oDlg.PageName != "" && GetCustomPage(oDlg.PageName) == null)
                {
                    CustomGUI oPage = new CustomGUI();
                    if (this.CustomPageContainer.listCustomGUI == null)
                    {
                        this.CustomPageContainer.listCustomGUI = new List<CustomGUI>();
                    }
                    // The page joins the list before its Name is set. It is the same object, so
                    // the name is visible to lookups once it is assigned.
                    CustomPageContainer.listCustomGUI.Add(oPage);

                    oPage.Name = oDlg.PageName;
                    TabPage oPageTab = new TabPage();
                    oPageTab.BackColor = System.Drawing.Color.White;
                    oPageTab.Name = oPage.Name;
                    oPageTab.Text = oPage.Name;
                    // The tab's Text equals the page Name, which keeps GetCustomPage lookups
                    // working. Unlike tabs made in UpdateControls, this one does not set
                    // AutoScroll.
                    this.tabControlCustomUI.TabPages.Add(oPageTab);
                    btnAddControl.Enabled = true;
                }
            }
        }
        /// <summary>
        /// strName must name an existing page, because a null result from GetCustomPage is
        /// dereferenced. The method frees each control's property name, removes the page from the
        /// model, then clears and removes the first tab whose Text matches.
        /// </summary>
        public void DeletePage(string strName)
        {
            CustomGUI oPage = GetCustomPage(strName);
            if (oPage.listControls != null)
            {
                for (int i = 0; i < oPage.listControls.Count; i++)
                {
                    AppFrameWork.FWAppObj.FWHost.PropertyBag.RemoveProperty(oPage.listControls[i].ControlName);
                }
            }
            CustomPageContainer.listCustomGUI.Remove(oPage);
            for (int j = 0; j < this.tabControlCustomUI.TabPages.Count; j++)
            {
                if (this.tabControlCustomUI.TabPages[j].Text == strName)
                {
                    this.tabControlCustomUI.TabPages[j].Controls.Clear();
                    this.tabControlCustomUI.TabPages.RemoveAt(j);
                    return;
                }
            }
        }
        /// <summary>
        /// Does what DeletePage does, but for the selected tab. The tab's controls are cleared
        /// before the tab is removed.
        /// </summary>
        private void btnRemovePage_Click(object sender, EventArgs e)
        {
            if (this.tabControlCustomUI.SelectedIndex == -1)
            {

                return;
            }
            CustomGUI oPage = GetCustomPage(tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Text);
            if (oPage.listControls != null)
            {
                for (int i = 0; i < oPage.listControls.Count; i++)
                {
                    AppFrameWork.FWAppObj.FWHost.PropertyBag.RemoveProperty(oPage.listControls[i].ControlName);
                }
            }
            CustomPageContainer.listCustomGUI.Remove(oPage);
            this.tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Controls.Clear();
            this.tabControlCustomUI.TabPages.RemoveAt(tabControlCustomUI.SelectedIndex);

        }

        /// <summary>
        /// Moves the selected tab one place left and swaps the model pages the same way, so the
        /// saved order follows the tab order. For example, with tabs A,B,C and C selected, the tabs
        /// become A,C,B, C stays selected, and model indexes 2 and 1 swap.
        /// </summary>
        private void btnLeft_Click(object sender, EventArgs e)
        {
            if (this.tabControlCustomUI.TabPages == null)
            {
                return;
            }
            if (this.tabControlCustomUI.TabPages.Count == 0)
            {
                return;
            }
            if (this.tabControlCustomUI.SelectedIndex == -1)
            {
                return;
            }

            if (this.tabControlCustomUI.SelectedIndex == 0)
            {
                return;
            }
            int selectedIndex = this.tabControlCustomUI.SelectedIndex;
            TabPage oPageTab = this.tabControlCustomUI.TabPages[selectedIndex];
            this.tabControlCustomUI.TabPages.Remove(oPageTab);
            this.tabControlCustomUI.TabPages.Insert(selectedIndex - 1, oPageTab);
            if (selectedIndex - 1 < 0)
            {
                selectedIndex = 0;
            }
            this.tabControlCustomUI.SelectedIndex = selectedIndex - 1;

            if (this.CustomPageContainer != null)
            {
                if (this.CustomPageContainer.listCustomGUI != null)
                {
                    for (int i = 0; i < this.CustomPageContainer.listCustomGUI.Count; i++)
                    {
                        if (this.CustomPageContainer.listCustomGUI[i] != null)
                        {
                            // The moved tab is found in the model by Name. This relies on the
                            // model order matching the tab order before the move.
                            if (this.CustomPageContainer.listCustomGUI[i].Name == this.tabControlCustomUI.SelectedTab.Name)
                            {
                                CustomGUI oPage = this.CustomPageContainer.listCustomGUI[i];
                                this.CustomPageContainer.listCustomGUI[i] = this.CustomPageContainer.listCustomGUI[i - 1];
                                this.CustomPageContainer.listCustomGUI[i - 1] = oPage;
                                break;
                            }
                        }
                    }
                }
            }
            this.Invalidate();
        }

        /// <summary>
        /// Mirror of btnLeft_Click. The last tab cannot move right, and the model page found by
        /// Name swaps with the one after it.
        /// </summary>
        private void btnRight_Click(object sender, EventArgs e)
        {
            if (this.tabControlCustomUI.TabPages == null)
            {
                return;
            }
            if (this.tabControlCustomUI.TabPages.Count == 0)
            {
                return;
            }

            if (this.tabControlCustomUI.SelectedIndex == -1)
            {
                return;
            }

            if (this.tabControlCustomUI.SelectedIndex == this.tabControlCustomUI.TabPages.Count - 1)
            {
                return;
            }
            int selectedIndex = this.tabControlCustomUI.SelectedIndex;
            TabPage oPageTab = this.tabControlCustomUI.TabPages[selectedIndex];
            this.tabControlCustomUI.TabPages.Remove(oPageTab);
            this.tabControlCustomUI.TabPages.Insert(selectedIndex + 1, oPageTab);
            this.tabControlCustomUI.SelectedIndex = selectedIndex + 1;

            if (this.CustomPageContainer != null)
            {
                if (this.CustomPageContainer.listCustomGUI != null)
                {
                    for (int i = 0; i < this.CustomPageContainer.listCustomGUI.Count; i++)
                    {
                        if (this.CustomPageContainer.listCustomGUI[i] != null)
                        {
                            // Index i+1 is in range because the selected tab was not the last one,
                            // assuming the model order matches the tab order.
                            if (this.CustomPageContainer.listCustomGUI[i].Name == this.tabControlCustomUI.SelectedTab.Name)
                            {
                                CustomGUI oPage = this.CustomPageContainer.listCustomGUI[i];
                                this.CustomPageContainer.listCustomGUI[i] = this.CustomPageContainer.listCustomGUI[i + 1];
                                this.CustomPageContainer.listCustomGUI[i + 1] = oPage;
                                break;
                            }
                        }
                    }
                }
            }
            this.Invalidate();
        }

        /// <summary>
        /// Renames the model page and the tab's Text and Name.
        /// </summary>
        private void btnRename_Click(object sender, EventArgs e)
        {
            if (this.tabControlCustomUI.TabPages == null)
            {
                return;
            }
            if (this.tabControlCustomUI.TabPages.Count == 0)
            {
                return;
            }
            if (this.tabControlCustomUI.SelectedIndex == -1)
            {
                return;
            }
            DlgCustomPage oDlg = new DlgCustomPage();
            oDlg.Text = "Rename Page";
            // The old name is kept so the model page can still be found after the dialog returns a
            // new one.
            string strOldPageName = this.tabControlCustomUI.TabPages[this.tabControlCustomUI.SelectedIndex].Text;
            oDlg.PageName = this.tabControlCustomUI.TabPages[this.tabControlCustomUI.SelectedIndex].Text;

            if (oDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                for (int i = 0; i < CustomPageContainer.listCustomGUI.Count; i++)
                {
                    if (this.CustomPageContainer.listCustomGUI[i].Name == strOldPageName)
                    {
                        this.CustomPageContainer.listCustomGUI[i].Name = oDlg.PageName;
                        break;
                    }
                }
                this.tabControlCustomUI.TabPages[this.tabControlCustomUI.SelectedIndex].Text = oDlg.PageName;
                this.tabControlCustomUI.TabPages[this.tabControlCustomUI.SelectedIndex].Name = oDlg.PageName;
            }
        }

        /// <summary>
        /// Opens the control dialog in edit mode for the entry named like lastFocusedControl. On OK
        /// it writes the fields back and calls UpdateControl so the live control shows them.
        /// </summary>
        private void btnEditControl_Click(object sender, EventArgs e)
        {
            if (this.tabControlCustomUI.SelectedIndex == -1)
            {
                return;
            }

            if (this.lastFocusedControl != null)
            {

                CustomGUI oPage = GetCustomPage(tabControlCustomUI.TabPages[tabControlCustomUI.SelectedIndex].Text);
                if (oPage.listControls == null)
                {
                    return;
                }
                foreach (SharedControlComponent oControl in oPage.listControls)
                {
                    if (oControl.ControlName == this.lastFocusedControl.Name)
                    {
                        AddCustomControlDlg oDlg = new AddCustomControlDlg();

                        oDlg.bEdit = true;
                        oDlg.GetControlFromCustomUI(oControl);

                        if (oDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            if (oDlg.ControlDescription.Trim() == "")
                            {
                                oDlg.ControlDescription = oDlg.ControlName;
                            }
                            // When the name changes, the old property is removed from the host bag
                            // so it no longer reserves that name.
                            if (oControl.ControlName != oDlg.ControlName)
                            {
                                if (AppFrameWork.FWAppObj.FWHost.PropertyBag.IsExists(oControl.ControlName))
                                {
                                    AppFrameWork.FWAppObj.FWHost.PropertyBag.RemoveProperty(oControl.ControlName);
                                }
                            }
                            oControl.ControlName = oDlg.ControlName;

                            oControl.ControlText = oDlg.ControlDescription;
                            oControl.DefaultText = oDlg.ControlDefaultText;
                            oControl.ControlType = oDlg.ControlType;
                            oControl.AutoSize = oDlg.checkBoxAutoSize.Checked;
                            oControl.Size = int.Parse(oDlg.numericUpDownSize.Value.ToString());


                            // Items are refreshed only when the entry already has a list; the list
                            // is cleared and then filled from the dialog.
                            if (oControl.ControlItems != null)
                            {
                                oControl.ControlItems.Clear();
                                oControl.ControlItems.AddRange(oDlg.Items);
                            }

                            oControl.UpdateControl();
                        }
                    }
                }


            }
        }
        #endregion
        /// <summary>
        /// Explicit interface members that pass straight through to Control.Width and
        /// Control.Height.
        /// </summary>
        int IAppPanel.Width { get { return this.Width; } set { this.Width = value; } }
        int IAppPanel.Height { get { return this.Height; } set { this.Height = value; } }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the child controls are disposed by
            // the base.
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
            this.btnAddControl = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnUserMode = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAddPage = new System.Windows.Forms.Button();
            this.btnRemovePage = new System.Windows.Forms.Button();
            this.tabControlCustomUI = new System.Windows.Forms.TabControl();
            this.btnRight = new System.Windows.Forms.Button();
            this.btnLeft = new System.Windows.Forms.Button();
            this.btnRename = new System.Windows.Forms.Button();
            this.btnEditControl = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxIncludePanel
            // 
            this.checkBoxIncludePanel.Location = new System.Drawing.Point(20, 225);
            this.checkBoxIncludePanel.Size = new System.Drawing.Size(300, 24);
            this.checkBoxIncludePanel.Text = "Include Panel";
            // 
            // btnAddControl
            // 
            this.btnAddControl.BackColor = System.Drawing.Color.White;
            this.btnAddControl.Enabled = false;
            this.btnAddControl.Location = new System.Drawing.Point(668, 53);
            this.btnAddControl.Name = "btnAddControl";
            this.btnAddControl.Size = new System.Drawing.Size(111, 23);
            this.btnAddControl.TabIndex = 0;
            this.btnAddControl.Text = "Add Control";
            this.btnAddControl.UseVisualStyleBackColor = false;
            this.btnAddControl.Click += new System.EventHandler(this.btnAddControl_Click);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.Color.White;
            this.btnSave.Location = new System.Drawing.Point(668, 148);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(111, 23);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnUserMode
            // 
            this.btnUserMode.BackColor = System.Drawing.Color.White;
            this.btnUserMode.Location = new System.Drawing.Point(668, 172);
            this.btnUserMode.Name = "btnUserMode";
            this.btnUserMode.Size = new System.Drawing.Size(111, 23);
            this.btnUserMode.TabIndex = 2;
            this.btnUserMode.Text = "Developer Mode";
            this.btnUserMode.UseVisualStyleBackColor = false;
            this.btnUserMode.Click += new System.EventHandler(this.btnUserMode_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.BackColor = System.Drawing.Color.White;
            this.btnRemove.Enabled = false;
            this.btnRemove.Location = new System.Drawing.Point(668, 79);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(111, 23);
            this.btnRemove.TabIndex = 3;
            this.btnRemove.Text = "Remove Control";
            this.btnRemove.UseVisualStyleBackColor = false;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnAddPage
            // 
            this.btnAddPage.BackColor = System.Drawing.Color.White;
            this.btnAddPage.Enabled = false;
            this.btnAddPage.Location = new System.Drawing.Point(668, 3);
            this.btnAddPage.Name = "btnAddPage";
            this.btnAddPage.Size = new System.Drawing.Size(111, 23);
            this.btnAddPage.TabIndex = 4;
            this.btnAddPage.Text = "Add Page";
            this.btnAddPage.UseVisualStyleBackColor = false;
            this.btnAddPage.Click += new System.EventHandler(this.btnAddPage_Click);
            // 
            // btnRemovePage
            // 
            this.btnRemovePage.BackColor = System.Drawing.Color.White;
            this.btnRemovePage.Enabled = false;
            this.btnRemovePage.Location = new System.Drawing.Point(668, 28);
            this.btnRemovePage.Name = "btnRemovePage";
            this.btnRemovePage.Size = new System.Drawing.Size(111, 23);
            this.btnRemovePage.TabIndex = 5;
            this.btnRemovePage.Text = "Remove Page";
            this.btnRemovePage.UseVisualStyleBackColor = false;
            this.btnRemovePage.Click += new System.EventHandler(this.btnRemovePage_Click);
            // 
            // tabControlCustomUI
            // 
            this.tabControlCustomUI.Location = new System.Drawing.Point(37, 17);
            this.tabControlCustomUI.Multiline = true;
            this.tabControlCustomUI.Name = "tabControlCustomUI";
            this.tabControlCustomUI.SelectedIndex = 0;
            this.tabControlCustomUI.Size = new System.Drawing.Size(584, 185);
            this.tabControlCustomUI.TabIndex = 6;
            // 
            // btnRight
            // 
            this.btnRight.Location = new System.Drawing.Point(627, 17);
            this.btnRight.Name = "btnRight";
            this.btnRight.Size = new System.Drawing.Size(24, 23);
            this.btnRight.TabIndex = 7;
            this.btnRight.Text = ">";
            this.btnRight.UseVisualStyleBackColor = true;
            this.btnRight.Click += new System.EventHandler(this.btnRight_Click);
            // 
            // btnLeft
            // 
            this.btnLeft.Location = new System.Drawing.Point(7, 17);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.Size = new System.Drawing.Size(24, 23);
            this.btnLeft.TabIndex = 8;
            this.btnLeft.Text = "<";
            this.btnLeft.UseVisualStyleBackColor = true;
            this.btnLeft.Click += new System.EventHandler(this.btnLeft_Click);
            // 
            // btnRename
            // 
            this.btnRename.BackColor = System.Drawing.Color.White;
            this.btnRename.Enabled = false;
            this.btnRename.Location = new System.Drawing.Point(668, 102);
            this.btnRename.Name = "btnRename";
            this.btnRename.Size = new System.Drawing.Size(111, 23);
            this.btnRename.TabIndex = 9;
            this.btnRename.Text = "Rename";
            this.btnRename.UseVisualStyleBackColor = false;
            this.btnRename.Click += new System.EventHandler(this.btnRename_Click);
            // 
            // btnEditControl
            // 
            this.btnEditControl.BackColor = System.Drawing.Color.White;
            this.btnEditControl.Enabled = false;
            this.btnEditControl.Location = new System.Drawing.Point(668, 125);
            this.btnEditControl.Name = "btnEditControl";
            this.btnEditControl.Size = new System.Drawing.Size(111, 23);
            this.btnEditControl.TabIndex = 10;
            this.btnEditControl.Text = "Edit Control";
            this.btnEditControl.UseVisualStyleBackColor = false;
            this.btnEditControl.Click += new System.EventHandler(this.btnEditControl_Click);
            // 
            // CustomControPanel
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.checkBoxIncludePanel);
            this.Controls.Add(this.btnEditControl);
            this.Controls.Add(this.btnRename);
            this.Controls.Add(this.btnLeft);
            this.Controls.Add(this.btnRight);
            this.Controls.Add(this.tabControlCustomUI);
            this.Controls.Add(this.btnRemovePage);
            this.Controls.Add(this.btnAddPage);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnUserMode);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnAddControl);
            this.DoubleBuffered = true;
            this.Name = "CustomControPanel";
            this.Size = new System.Drawing.Size(796, 206);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.CustomControPanel_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.CustomControPanel_DragEnter);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CustomControPanel_MouseDown);
            this.Controls.SetChildIndex(this.btnAddControl, 0);
            this.Controls.SetChildIndex(this.btnSave, 0);
            this.Controls.SetChildIndex(this.btnUserMode, 0);
            this.Controls.SetChildIndex(this.btnRemove, 0);
            this.Controls.SetChildIndex(this.btnAddPage, 0);
            this.Controls.SetChildIndex(this.btnRemovePage, 0);
            this.Controls.SetChildIndex(this.tabControlCustomUI, 0);
            this.Controls.SetChildIndex(this.btnRight, 0);
            this.Controls.SetChildIndex(this.btnLeft, 0);
            this.Controls.SetChildIndex(this.btnRename, 0);
            this.Controls.SetChildIndex(this.btnEditControl, 0);
            this.Controls.SetChildIndex(this.checkBoxIncludePanel, 0);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
