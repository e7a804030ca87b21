using AppFrameWork;
using DevComponents.DotNetBar;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
namespace AppFramworkComponents
{
    /// <summary>
    /// Builds the dockable panels, lays them out relative to a reference panel, and keeps one entry
    /// per panel in the shared "show window" menu. The menu is static, so every instance writes to
    /// the same menu, and it must be set through PassMenuReference before AddDock, ClearDockWindow
    /// or any hide/unhide call touches it.
    /// </summary>
    public class DockManager
    {
        private BRIVATRADockingWindow m_GlobalReferenceBar = null;
        private DotNetBarManager m_dnBarManager = null;
        /// <summary>
        /// One entry per panel added through the long AddDock overload. SetLayoutForBars reads its
        /// size, order, reference and visibility from here. Panels from the short AddDock overload
        /// never appear in this list.
        /// </summary>
        public List<BRIVATRADockingWindow> BarList = new List<BRIVATRADockingWindow>();
        public static ToolStripMenuItem m_unhidemenu;
        /// <summary>
        /// Hide, unhide and menu clicks search this manager's Bars, not m_dnBarManager. Until
        /// PassDotNetManagerReference is called it is a fresh manager with no bars, so those calls
        /// find nothing.
        /// </summary>
        public DotNetBarManager DockContainer = new DotNetBarManager();

        /// <summary>
        /// Return the Dot net bar manager
        /// </summary>
        public DotNetBarManager BarManager
        {
            get { return m_dnBarManager; }
        }

        /// <summary>
        /// Initialize the docking window
        /// </summary>
        /// <param name="manager"></param>
        public void Initialize(DotNetBarManager manager)
        {
            m_dnBarManager = manager;
            m_dnBarManager.Style = eDotNetBarStyle.Metro;
            // A torn-off bar gets a caption grab handle, the same as after docking or unhiding.
            manager.BarTearOff += manager_BarTearOff;
        }

        private void manager_BarTearOff(object sender, EventArgs e)
        {
            try
            {
                ((Bar)sender).GrabHandleStyle = eGrabHandleStyle.Caption;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "DockManager : manager_BarTearOff() -> ", ex);
            }
        }

        /// <summary>
        /// Applies stored minimum sizes, then docks every listed panel in BarIndex order. Each
        /// reference panel docks into the fill site next to the previous reference panel, and the
        /// other panels dock around the latest reference panel. Panels flagged not visible are
        /// hidden after they are placed. Any exception is logged, and then SuspendLayout is set
        /// back to false.
        /// </summary>
        public void SetLayoutForBars()
        {
            BarManager.SuspendLayout = true;
            try
            {
                // Cleared so the first reference panel reached in this pass docks into the empty
                // fill site instead of beside a panel from an earlier pass.
                m_GlobalReferenceBar = null;
                foreach (BRIVATRADockingWindow DockWindow in BarList)
                {
                    // A zero dimension means it was not given. With both zero, no minimum size is
                    // set at all. The bitwise & evaluates both sides, which gives the same result
                    // as && for bools here.
                    if (DockWindow.Height != 0 & DockWindow.Width != 0)
                    {
                        // Items[0] is the DockContainerItem added by AddDock, so every listed bar
                        // must still hold that item first.
                        DockWindow.WindowHandel.MinimumSize = new Size(DockWindow.Width, DockWindow.Height);
                        ((DockContainerItem)DockWindow.WindowHandel.Items[0]).MinimumSize = new Size(DockWindow.Width, DockWindow.Height);
                    }
                    else if (DockWindow.Height != 0)
                    {
                        DockWindow.WindowHandel.MinimumSize = new Size(0, DockWindow.Height);
                        ((DockContainerItem)DockWindow.WindowHandel.Items[0]).MinimumSize = new Size(0, DockWindow.Height);
                    }
                    else if (DockWindow.Width != 0)
                    {
                        DockWindow.WindowHandel.MinimumSize = new Size(DockWindow.Width, 0);
                        ((DockContainerItem)DockWindow.WindowHandel.Items[0]).MinimumSize = new Size(DockWindow.Width, 0);
                    }
                }
                // Panels are placed in BarIndex order because each reference panel anchors the
                // ones after it. OrderBy is stable, so equal indexes keep the order they were
                // added in.
                var ListBars = BarList.OrderBy(i => i.BarIndex);
                foreach (BRIVATRADockingWindow DockWindow in ListBars)
                {
                    if (DockWindow.IsReferenceBar)
                    {
                        if (m_GlobalReferenceBar == null)
                        {
                            m_dnBarManager.FillDockSite.GetDocumentUIManager().Dock(DockWindow.WindowHandel);
                        }
                        else
                            m_dnBarManager.FillDockSite.GetDocumentUIManager().Dock(m_GlobalReferenceBar.WindowHandel, DockWindow.WindowHandel, DockWindow.WindowDockSide);
                        // The latest reference panel becomes the anchor, so several reference
                        // panels chain one after another.
                        m_GlobalReferenceBar = DockWindow;
                    }
                    else
                    {
                        // Before any reference panel is placed, a non-reference panel goes beside
                        // its own reference bar. Without one it goes to the outer site named by
                        // its dock side, and a side that is none of the four floats it.
                        if (m_GlobalReferenceBar == null)
                        {
                            if (DockWindow.ReferenceWindowForDocking != null)
                            {
                                DockWindow.ReferenceWindowForDocking.DockedSite.GetDocumentUIManager().Dock(DockWindow.ReferenceWindowForDocking, DockWindow.WindowHandel, DockWindow.WindowDockSide);
                            }
                            else
                            {
                                if (DockWindow.WindowDockSide == eDockSide.Bottom)
                                    m_dnBarManager.BottomDockSite.GetDocumentUIManager().Dock(DockWindow.WindowHandel);
                                else if (DockWindow.WindowDockSide == eDockSide.Top)
                                    m_dnBarManager.TopDockSite.GetDocumentUIManager().Dock(DockWindow.WindowHandel);
                                else if (DockWindow.WindowDockSide == eDockSide.Left)
                                    m_dnBarManager.LeftDockSite.GetDocumentUIManager().Dock(DockWindow.WindowHandel);
                                else if (DockWindow.WindowDockSide == eDockSide.Right)
                                    m_dnBarManager.RightDockSite.GetDocumentUIManager().Dock(DockWindow.WindowHandel);
                                else
                                    m_dnBarManager.Float(DockWindow.WindowHandel);
                            }
                        }
                        else if (DockWindow.ReferenceWindowForDocking != null)
                        {
                            // Once a reference panel exists, an explicit reference bar is still
                            // docked against within the fill site. Otherwise the panel docks
                            // against the latest reference panel.
                            m_dnBarManager.FillDockSite.GetDocumentUIManager().Dock(DockWindow.ReferenceWindowForDocking, DockWindow.WindowHandel, DockWindow.WindowDockSide);
                        }
                        else
                        {
                            m_dnBarManager.FillDockSite.GetDocumentUIManager().Dock(m_GlobalReferenceBar.WindowHandel, DockWindow.WindowHandel, DockWindow.WindowDockSide);
                        }
                    }
                    DockWindow.WindowHandel.GrabHandleStyle = eGrabHandleStyle.Caption;
                    DockWindow.WindowHandel.RecalcSize();
                    DockWindow.WindowHandel.Refresh();
                    // Hidden only after docking, so the panel keeps its place and can be restored
                    // from the menu.
                    if (!DockWindow.IsVisible)
                        hideform(DockWindow.WindowHandel);
                }
                // A bar named StatusLogger is always docked last at the bottom with a height of
                // 100, whatever BarIndex gave it. It does not need to be in BarList.
                if (BarManager.Bars["StatusLogger"] != null)
                {
                    DevComponents.DotNetBar.Bar Bar1 = BarManager.Bars["StatusLogger"];
                    m_dnBarManager.BottomDockSite.GetDocumentUIManager().Dock(Bar1);
                    Bar1.GrabHandleStyle = eGrabHandleStyle.Office2003Title;
                    m_dnBarManager.BottomDockSite.GetDocumentUIManager().SetBarHeight(Bar1, 100);
                }
                BarManager.SuspendLayout = false;
            }
            catch (Exception ex)
            {
                BarManager.SuspendLayout = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, "SetLayoutForBars " + ex.ToString(), DebLogIdentifier.APP);
            }
        }
        /// <summary>
        /// Adds the specified form to the docking window
        /// </summary>
        /// <param name="barManager">DotNetBarManager Reference</param>
        /// <param name="FormName">Form Name</param>
        /// <param name="DockSide">Docking Position of the Form</param>
        /// <param name="BarIndex">Docking Position Index</param>
        /// <param name="IsReferenceBar">Is Reference Bar for docking</param>
        /// <param name="BarHeight">Height of the Bar</param>
        /// <param name="BarWidth">Width of the Bar</param>
        /// <param name="IsVisible">Show the bar after the phases are loaded</param>
        /// <param name="DockContent">Control to be added to the Dock Window</param>
        /// <param name="ReferenceBar">Docking reference bar</param>
        /// <returns></returns>
        public BRIVATRADockingWindow AddDock(DotNetBarManager barManager, string FormName, eDockSide DockSide, int BarIndex,
                                        bool IsReferenceBar, int BarHeight = 0, int BarWidth = 0, bool IsVisible = true,
                                        Control DockContent = null, DevComponents.DotNetBar.Bar ReferenceBar = null)
        {
            DevComponents.DotNetBar.Bar windowHandle = new DevComponents.DotNetBar.Bar();
            BRIVATRADockingWindow CompBar = new BRIVATRADockingWindow();

            try
            {
                // Replaces the manager used by later layout, float and menu calls with the one
                // passed here.
                m_dnBarManager = barManager;
                // Check if an existing Bar name already exists. This happens when you have to add a sub menu dockable
                if (m_dnBarManager.Bars[FormName] != null)
                {
                    // Any existing bar of the same name is removed, so names stay unique in the
                    // manager. Its BarList entry is removed too. Its menu item is not removed, and the menu
                    // item is reused because AddItemsToUnhideMenu skips duplicate names.
                    BarList.RemoveAll(b => b.WindowHandel == m_dnBarManager.Bars[FormName]);
                    m_dnBarManager.RemoveBar(m_dnBarManager.Bars[FormName]);
                }
                windowHandle.TabStripStyleChanged += windowHandle_TabStripStyleChanged;
                windowHandle.DoubleClick += windowHandle_DoubleClick;
                windowHandle.BarDock += windowHandle_BarDock;
                // Double click toggles docking here, and windowHandle_DoubleClick also floats the
                // bar full screen or re-runs the layout.
                windowHandle.DoubleClickBehavior = eDoubleClickBarBehavior.ToggleDocking;
                windowHandle.Style = eDotNetBarStyle.Metro;
                windowHandle.BarUndock += this.windowHandle_BarUndock;
                windowHandle.AutoSyncBarCaption = true;
                windowHandle.LayoutType = eLayoutType.DockContainer;
                windowHandle.AutoHideAnimationTime = 0;
                windowHandle.Stretch = true;
                windowHandle.CanHide = true;
                // This overrides the Metro style set a few lines above, so the bar ends up with
                // Office2007 style.
                windowHandle.Style = eDotNetBarStyle.Office2007;
                windowHandle.ColorScheme.BarDockedBorder = Color.Maroon;
                windowHandle.ColorScheme.BarFloatingBorder = Color.Maroon;
                windowHandle.ColorScheme.BarBackground = Color.Maroon;
                windowHandle.ColorScheme.BarBackground2 = Color.Maroon;
                windowHandle.ColorScheme.DockSiteBackColor = Color.FromArgb(229, 229, 216);
                windowHandle.ColorScheme.DockSiteBackColor2 = Color.FromArgb(229, 229, 216);
                windowHandle.ColorScheme.BarCaptionBackground = Color.Gray;
                windowHandle.ColorScheme.BarCaptionBackground2 = Color.FromArgb(229, 229, 216);
                windowHandle.ColorScheme.BarCaptionInactiveBackground = Color.FromArgb(229, 229, 216);
                windowHandle.ColorScheme.BarCaptionInactiveBackground2 = Color.FromArgb(229, 229, 216);
                windowHandle.ColorScheme.BarCaptionInactiveText = Color.Maroon;
                windowHandle.ColorScheme.BarCaptionText = Color.Maroon;


                windowHandle.GrabHandleStyle = eGrabHandleStyle.ResizeHandle;
                windowHandle.CanCustomize = true;

                windowHandle.CanDockBottom = true;
                windowHandle.CanDockDocument = true;
                windowHandle.CanDockLeft = true;
                windowHandle.CanDockRight = true;
                windowHandle.CanDockTop = true;
                windowHandle.CanDockTab = true;
                windowHandle.AutoHide = false;
                windowHandle.BarType = eBarType.Toolbar;
                windowHandle.Closing += windowHandle_Closing;
                windowHandle.Name = FormName;
                DevComponents.DotNetBar.DockContainerItem dockContainerItem1 = new DevComponents.DotNetBar.DockContainerItem();
                dockContainerItem1.Text = FormName;
                dockContainerItem1.Name = FormName;
                windowHandle.Name = FormName;
                windowHandle.Items.Add(dockContainerItem1);
                // Only valid after Items.Add, because Parent is null until the item belongs to the
                // bar.
                dockContainerItem1.Size = dockContainerItem1.Parent.Size;
                Panel areaControl1 = new Panel();

                if (DockContent != null)
                {
                    DockContent.Dock = DockStyle.Fill;
                    dockContainerItem1.Control = DockContent;
                }
                else
                    dockContainerItem1.Control = areaControl1;
                barManager.Bars.Add(windowHandle);

                // Store the Height and Width of Bar to take affect after all the phases are loaded
                if (BarHeight != 0 || BarWidth != 0)
                {
                    CompBar.Height = BarHeight;
                    CompBar.Width = BarWidth;
                }
                CompBar.IsVisible = IsVisible;
                CompBar.WindowHandel = windowHandle;

                CompBar.IsReferenceBar = IsReferenceBar;
                CompBar.WindowDockSide = DockSide;
                CompBar.BarIndex = BarIndex;
                CompBar.ReferenceWindowForDocking = ReferenceBar;
                BarList.Add(CompBar);
                AddItemsToUnhideMenu(FormName);
                dockContainerItem1.Control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                // Docked into the fill site at once. SetLayoutForBars later moves the panel to its
                // real place.
                barManager.FillDockSite.GetDocumentUIManager().Dock(windowHandle);
            }
            catch (Exception ex)
            {
                // On failure the half-built entry is still returned. It is in BarList only if the
                // failure came after the add.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, "AddDock " + ex.ToString(), DebLogIdentifier.APP);
            }
            // The returned entry is also held in BarList, so later changes to it affect the next
            // layout.
            return CompBar;

        }

        void windowHandle_TabStripStyleChanged(object sender, EventArgs e)
        {
            ((Bar)sender).GrabHandleStyle = eGrabHandleStyle.Caption;
        }

        private void windowHandle_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                Bar SenderBar = (Bar)sender;
                // A docked bar floats over the whole screen it is on, at (0,0). A floating bar
                // triggers a layout of every panel, which puts it back in its slot.
                if (SenderBar.Docked)
                {
                    this.BarManager.Float(SenderBar);
                    SenderBar.SetSize(Screen.FromControl(SenderBar).Bounds.Size);
                    SenderBar.Location = new Point(0, 0);

                }
                else
                {
                    // Re-runs the layout of every listed panel, not only this one.
                    SetLayoutForBars();
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, "windowHandle_DoubleClick " + ex.ToString(), DebLogIdentifier.APP);
            }
        }

        /// <summary>
        /// Return a control which has been added to any of the dock windows
        /// </summary>
        /// <param name="strBarName">Bar Name to which the control has been added</param>
        /// <param name="strControlName">Control Name</param>
        /// <returns></returns>
        public Control GetControlFromDock(string strBarName, string strControlName)
        {
            Bar SelectedBar = GetBar(strBarName);
            if (SelectedBar == null)
            {
                return null;
            }
            // Searches only the bar's direct child controls. Zero or several matches both give
            // null.
            List<Control> lstCtrl = SelectedBar.Controls.Cast<Control>().Where(ctrl => ctrl.Name == strControlName).ToList();

            if (lstCtrl != null)
            {
                if (lstCtrl.Count == 1)
                {
                    return lstCtrl[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Floats the specified bar
        /// </summary>
        /// <param name="strBarName">Name of The Bar</param>
        /// <param name="initialLocation">Position to float the bar</param>
        public void FloatDock(string strBarName, Point initialLocation)
        {
            // Lookups compare trimmed names ignoring case, but they read the list on
            // AppFrameWorkHelper.DockManager, not on this instance.
            if (BarList == null) return;
            int SelectedIndex = -1;
            for (int count = 0; count < BarList.Count; count++)
            {
                if (AppFrameWorkHelper.DockManager.BarList[count].WindowHandel.Name.ToUpper().Trim() == strBarName.ToUpper().Trim())
                {
                    SelectedIndex = count;
                    break;
                }
            }
            if (SelectedIndex == -1) return;

            // Floats the first bar whose trimmed name matches, ignoring case. An unknown name does
            // nothing.
            AppFrameWorkHelper.DockManager.BarManager.Float(AppFrameWorkHelper.DockManager.BarList[SelectedIndex].WindowHandel, initialLocation);


        }

        /// <summary>
        /// Returns the first bar in BarList whose trimmed name matches ignoring case, or null. Bars
        /// from the short AddDock overload are not found.
        /// </summary>
        public DevComponents.DotNetBar.Bar GetBar(string strBarName)
        {
            if (BarList == null) return null;

            for (int count = 0; count < BarList.Count; count++)
            {
                if (AppFrameWorkHelper.DockManager.BarList[count].WindowHandel.Name.ToUpper().Trim() == strBarName.ToUpper().Trim())
                {
                    return AppFrameWorkHelper.DockManager.BarList[count].WindowHandel;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks wheather a Bar exist
        /// </summary>
        /// <param name="strBarName">Bar to which the control has been added</param>
        /// <returns></returns>
        public bool IsBarExist(string strBarName)
        {
            if (BarList == null) return false;

            for (int count = 0; count < BarList.Count; count++)
            {
                if (AppFrameWorkHelper.DockManager.BarList[count].WindowHandel.Name.ToUpper().Trim() == strBarName.ToUpper().Trim())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Add's a new form as a Dock
        /// </summary>
        /// <param name="barManager">Dot net bar manager, which is the main window of the project</param>
        /// <param name="FormName">Name of the Form which is to be added</param>
        /// <returns></returns>
        public DevComponents.DotNetBar.Bar AddDock(DotNetBarManager barManager, string FormName, Control DockContent = null)
        {
            m_dnBarManager = barManager;
            DevComponents.DotNetBar.Bar windowHandle = new DevComponents.DotNetBar.Bar();
            windowHandle.Style = eDotNetBarStyle.Metro;
            windowHandle.BarDock += windowHandle_BarDock;
            windowHandle.BarUndock += this.windowHandle_BarUndock;
            windowHandle.GrabHandleStyle = eGrabHandleStyle.Caption;
            windowHandle.AutoSyncBarCaption = true;
            windowHandle.LayoutType = eLayoutType.DockContainer;
            windowHandle.AutoHideAnimationTime = 0;
            windowHandle.Stretch = true;
            windowHandle.CanHide = true;
            windowHandle.Style = eDotNetBarStyle.Office2007;
            windowHandle.ColorScheme.BarDockedBorder = Color.Maroon;
            windowHandle.ColorScheme.BarFloatingBorder = Color.Maroon;
            windowHandle.ColorScheme.BarBackground = Color.Maroon;
            windowHandle.ColorScheme.BarBackground2 = Color.Maroon;
            windowHandle.ColorScheme.DockSiteBackColor = Color.FromArgb(229, 229, 216);
            windowHandle.ColorScheme.DockSiteBackColor2 = Color.FromArgb(229, 229, 216);
            windowHandle.ColorScheme.BarCaptionBackground = Color.Gray;
            windowHandle.ColorScheme.BarCaptionBackground2 = Color.FromArgb(229, 229, 216);
            windowHandle.ColorScheme.BarCaptionInactiveBackground = Color.FromArgb(229, 229, 216);
            windowHandle.ColorScheme.BarCaptionInactiveBackground2 = Color.FromArgb(229, 229, 216);
            windowHandle.ColorScheme.BarCaptionInactiveText = Color.Maroon;
            windowHandle.ColorScheme.BarCaptionText = Color.Maroon;


            windowHandle.GrabHandleStyle = eGrabHandleStyle.ResizeHandle;
            windowHandle.CanCustomize = true;

            windowHandle.CanDockBottom = true;
            windowHandle.CanDockDocument = true;
            windowHandle.CanDockLeft = true;
            windowHandle.CanDockRight = true;
            windowHandle.CanDockTop = true;
            windowHandle.CanDockTab = true;
            windowHandle.AutoHide = false;
            windowHandle.BarType = eBarType.Toolbar;
            windowHandle.Closing += windowHandle_Closing;
            windowHandle.Name = FormName;
            DevComponents.DotNetBar.DockContainerItem dockContainerItem1 = new DevComponents.DotNetBar.DockContainerItem();
            dockContainerItem1.Text = FormName;
            dockContainerItem1.Name = FormName;
            windowHandle.Name = FormName;
            windowHandle.Items.Add(dockContainerItem1);
            dockContainerItem1.Size = dockContainerItem1.Parent.Size;
            Panel areaControl1 = new Panel();

            if (DockContent != null)
            {
                // The content is sized to the item and then anchored, instead of Fill docking as
                // in the other overload.
                DockContent.Size = dockContainerItem1.Size;
                dockContainerItem1.Control = DockContent;
            }
            else
                dockContainerItem1.Control = areaControl1;
            barManager.Bars.Add(windowHandle);


            AddItemsToUnhideMenu(FormName);
            dockContainerItem1.Control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            windowHandle.GrabHandleStyle = eGrabHandleStyle.Caption;
            return windowHandle;

        }
        /// <summary>
        /// Bar docking event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void windowHandle_BarDock(object sender, EventArgs e)
        {
            try
            {
                Bar WndBar = (Bar)sender;
                WndBar.GrabHandleStyle = eGrabHandleStyle.Caption;

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Removes all the dock windows
        /// </summary>
        public void ClearDockWindow()
        {
            if (BarManager == null) return;
            if (BarManager.Bars == null) return;
            // Removal changes BarManager.Bars, so the bars are copied first so the removal loop
            // does not skip any.
            List<DevComponents.DotNetBar.Bar> BarsToDelete = new List<DevComponents.DotNetBar.Bar>();
            // First add all the bars to delete to a local list - else we will get an error when deleting them
            for (int count = 0; count < BarManager.Bars.Count; count++)
            {
                BarsToDelete.Add(BarManager.Bars[count]);
            }
            for (int count = 0; count < BarsToDelete.Count; count++)
            {
                BarManager.RemoveBar(BarsToDelete[count]);
                // Menu items are removed by bar name. BarList is cleared after the loop.
                m_unhidemenu.DropDownItems.RemoveByKey(BarsToDelete[count].Name);
            }
            BarList.Clear();
            BarsToDelete = null;

        }
        /// <summary>
        /// Disables a docked window
        /// </summary>
        /// <param name="strBarName"></param>
        public void DisableDockWindow(string strBarName)
        {
            try
            {
                var SelectedBar = this.GetBar(strBarName);
                if (SelectedBar != null)
                {
                    // Find the item in the unhide menu and disable the menu
                    foreach (ToolStripItem item in m_unhidemenu.DropDownItems)
                    {
                        if (item.Name == strBarName)
                        {
                            item.Enabled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, "DisableDockWindow " + ex.ToString(), DebLogIdentifier.APP);
            }
        }
        /// <summary>
        /// Enables a docked window
        /// </summary>
        /// <param name="strBarName"></param>
        public void EnableDockWindow(string strBarName)
        {
            try
            {
                var SelectedBar = this.GetBar(strBarName);
                if (SelectedBar != null)
                {
                    // Find the item in the unhide menu and enable the menu
                    foreach (ToolStripItem item in m_unhidemenu.DropDownItems)
                    {
                        if (item.Name == strBarName)
                        {
                            item.Enabled = true;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, "EnableDockWindow " + ex.ToString(), DebLogIdentifier.APP);
            }
        }
        /// <summary>
        /// Removes an added dock window
        /// </summary>
        /// <param name="DockToRemove"></param>
        public void RemoveDockWindow(DevComponents.DotNetBar.Bar DockToRemove)
        {
            try
            {
                // Removal must run on the bar's UI thread, so calls from other threads are
                // marshalled through Invoke, which blocks until it is done.
                if (DockToRemove.InvokeRequired == true)
                {
                    DockToRemove.Invoke(new MethodInvoker(() =>

                    {
                        BarManager.RemoveBar(DockToRemove);
                        m_unhidemenu.DropDownItems.RemoveByKey(DockToRemove.Name);
                        // Remove from the BarList
                        for (int count = 0; count < BarList.Count; count++)
                        {
                            if (BarList[count].WindowHandel != null)
                            {
                                if (BarList[count].WindowHandel.Name == DockToRemove.Name)
                                {
                                    // Only the first BarList entry with this name is removed. The
                                    // loop breaks at once because removing shifts the indexes.
                                    BarList.Remove(BarList[count]);
                                    break;
                                }
                            }
                        }
                    })
                    );
                }
                else
                {
                    BarManager.RemoveBar(DockToRemove);
                    m_unhidemenu.DropDownItems.RemoveByKey(DockToRemove.Name);
                    // Remove from the BarList
                    for (int count = 0; count < BarList.Count; count++)
                    {
                        if (BarList[count].WindowHandel != null)
                        {
                            if (BarList[count].WindowHandel.Name == DockToRemove.Name)
                            {
                                BarList.Remove(BarList[count]);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, "RemoveDockWindow " + ex.ToString(), DebLogIdentifier.APP);
            }
        }
        /// <summary>
        /// Event is fired when the bar is undocked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void windowHandle_BarUndock(object sender, EventArgs e)
        {
            Bar windowHandle = (Bar)sender;
            // Every undocked bar starts at 330 by 250, whatever size it had while docked.
            windowHandle.Items[0].Size = new Size(330, 250);
            windowHandle.Size = new Size(330, 250);
            windowHandle.RecalcSize();
        }
        /// <summary>
        /// Event is fired when the close button is pressed. We override this and hide the bars instead of closing them
        /// </summary>
        /// <param name="sender">DotNetBarManager reference object</param>
        /// <param name="e">DotNetBarManager event args reference</param>
        public void windowHandle_Closing(object sender, BarClosingEventArgs e)
        {
            // The close is cancelled, so bars are never destroyed by the close button. They are
            // only hidden and can come back from the menu.
            e.Cancel = true;

            // Hide the form now
            this.hideform((Bar)sender);
        }

        public void PassMenuReference(ToolStripMenuItem MenuReference)
        {
            m_unhidemenu = MenuReference;
        }

        /// <summary>
        /// Given the menu item name - diables the menu if found
        /// </summary>
        /// <param name="menuItemName">Name of the menu to be disabled</param>
        public void DisableUnhideMenuItem(string menuItemName)
        {
            // Find the item in the unhide menu and disable the menu
            if (m_unhidemenu.DropDownItems.ContainsKey(menuItemName))
            {
                // Find the item in the unhide menu and disable the menu
                foreach (ToolStripMenuItem item in m_unhidemenu.DropDownItems)
                {
                    if (item.Name == menuItemName)
                    {
                        item.Enabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// Enables the specified unhide menu
        /// </summary>
        /// <param name="menuItemName">Unhide menu to enable</param>
        public void EnableUnhideMenuItem(string menuItemName)
        {
            // Find the item in the unhide menu and enable the menu
            if (m_unhidemenu.DropDownItems.ContainsKey(menuItemName))
            {
                // Find the item in the unhide menu and enable the menu
                foreach (ToolStripMenuItem item in m_unhidemenu.DropDownItems)
                {
                    if (item.Name == menuItemName)
                    {
                        item.Enabled = true;
                    }
                }
            }
        }
        /// <summary>
        /// Passes the reference of the DotNetBarManager
        /// </summary>
        /// <param name="dotNetBarManagerReference"></param>
        public void PassDotNetManagerReference(DotNetBarManager dotNetBarManagerReference)
        {
            DockContainer = dotNetBarManagerReference;
            DockContainer.BarClosing += DockContainer_BarClosing;
        }
        /// <summary>
        /// When the Bar is closed - we cancel the close event, and hide the bars instead
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DockContainer_BarClosing(object sender, BarClosingEventArgs e)
        {
            e.Cancel = true;
            hideform((Bar)sender);
        }
        /// <summary>
        /// Adds items to the unhide menu - called when we add a new dockable window
        /// </summary>
        /// <param name="Name">Name of the dockable window</param>
        public void AddItemsToUnhideMenu(string Name)
        {
            try
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem(Name);
                menuItem.Name = Name;
                // New items start checked, which means the panel is shown. Only the first item for
                // a name is added, so duplicate names share one item.
                menuItem.Checked = true;
                menuItem.Click += new System.EventHandler(obj_Click);

                if (!m_unhidemenu.DropDownItems.ContainsKey(menuItem.Name))
                {
                    m_unhidemenu.DropDownItems.Add(menuItem);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, "AddItemsToUnhideMenu " + ex.ToString(), DebLogIdentifier.APP);
            }
        }
        /// <summary>
        /// Object click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void obj_Click(object sender, EventArgs e)
        {
            try
            {
                // ToolStripItem.ToString returns the item text, and AddItemsToUnhideMenu sets both
                // text and name to the bar name, so the text identifies the bar.
                string strControlName = sender.ToString();
                // The click handler reads Checked as it was before the click, because CheckOnClick
                // is not set and the item is not toggled by the click. Unchecked means hidden, so
                // it is shown, and checked means it is hidden.
                if (((ToolStripMenuItem)sender).Checked == false)
                {// if the object is Not checked then we unhide it 
                    unhide(strControlName);
                }
                // if the object is checked then we hide it
                else
                {
                    foreach (Bar bar in DockContainer.Bars)
                    {
                        string barstring = bar.Name.ToString();
                        if (barstring == strControlName)//if the form object is equal to the form we want to hide 
                            hideform(bar);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, "obj_Click " + ex.ToString(), DebLogIdentifier.APP);
            }
        }
        /// <summary>
        /// Hides a formn from the dock
        /// </summary>
        /// <param name="FormToHide"></param>
        public void hideform(Bar FormToHide)
        {
            try
            {
                // Auto-hide bars are left alone and their menu check is not changed.
                if (!FormToHide.AutoHide)
                {
                    FormToHide.Visible = false;
                    // The item is hidden as well as the bar. Unhide sets both back to visible.
                    FormToHide.Items[0].Visible = false;
                    MenuItemManager(FormToHide.Name, "Uncheck");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, "hideform " + ex.ToString(), DebLogIdentifier.APP);
            }
        }
        /// <summary>
        /// Uses the form name to hide the form from the dock
        /// </summary>
        /// <param name="formname">Name of the form to hide</param>
        public void hideform(string formname)
        {
            // the sender will be bar name as we registered the context menu with the bar name 
            foreach (Bar bar in DockContainer.Bars)
            {
                string barstring = bar.Name.ToString();
                if (bar.Name == formname)
                {
                    try
                    {
                        bar.Items[0].Visible = false;
                        bar.Visible = false;
                        bar.Items[0].Refresh();
                        MenuItemManager(formname, "Uncheck");
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, "hideform " + ex.ToString(), DebLogIdentifier.APP);
                    }
                }
            }
        }
        /// <summary>
        /// Makes a hidden window visible
        /// </summary>
        /// <param name="formname"></param>
        public void unhide(string formname)
        {
            foreach (Bar bar in DockContainer.Bars)
            {
                string barstring = bar.Name.ToString();
                if (bar.Name == formname)
                {
                    try
                    {
                        // Bars with no items are skipped. Items[0] is needed to show the content.
                        if (bar.Items.Count > 0)
                        {
                            bar.Items[0].Visible = true;
                            bar.Visible = true;
                            bar.Items[0].Refresh();
                            bar.Refresh();
                            bar.GrabHandleStyle = eGrabHandleStyle.Caption;
                            MenuItemManager(formname, "Check");
                        }
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, "unhide " + ex.ToString(), DebLogIdentifier.APP);
                    }
                }
            }
        }
        /// <summary>
        /// Checks, unchecks or disabled the specified unhide menu in the menu strip
        /// </summary>
        /// <param name="ItemName">Name of the menu item</param>
        /// <param name="Option">Option - can be Check, Uncheck, Disabel</param>
        public void MenuItemManager(string ItemName, string Option)
        {
            // Option names must match exactly, including "Disabel". Any other value does nothing.
            switch (Option)
            {
                case ("Check"):
                    foreach (ToolStripMenuItem item in m_unhidemenu.DropDownItems)
                    {
                        if (ItemName == item.Name)
                        {
                            item.Checked = true;
                        }
                    }
                    break;

                case ("Uncheck"):
                    foreach (ToolStripMenuItem item in m_unhidemenu.DropDownItems)
                    {
                        if (ItemName == item.Name)
                        {
                            item.Checked = false;
                        }
                    }
                    break;

                case ("Disabel"):
                    foreach (ToolStripMenuItem item in m_unhidemenu.DropDownItems)
                    {
                        if (ItemName == item.Name)
                        {
                            item.Enabled = false;
                        }
                    }
                    break;
            }
        }
    }
}
