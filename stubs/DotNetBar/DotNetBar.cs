// Stands in for DevComponents DotNetBar (DevComponents.DotNetBar2.dll, not served): the called types and members over plain WinForms controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eCornerType { Inherit, Square, Rounded, Diagonal }
    public enum eStyleBorderType { None, Solid, Dash, Dot, DashDot, DashDotDot, Double, Etched }
    public enum eTooltipColor { Default, Office2003, Gray, Blue, Yellow, Green, Red }
    public enum eDotNetBarStyle { OfficeXP, Office2003, VS2005, Office2007, Office2010, Windows7, StyleManagerControlled, Metro, OfficeMobile2014, Office2016 }
    public enum eStyleTextAlignment { Near, Center, Far }
    public enum eColorSchemePart { None, PanelText, PanelBorder, PanelBackground, PanelBackground2 }
    public enum eButtonColor { None, Flat, BlueWithBackground, OrangeWithBackground, Orange, Blue, BlueOrb, Office2007WithBackground, MagentaWithBackground }
    public enum eDockSide { None, Left, Right, Top, Bottom, Document }
    public enum eBarType { Toolbar, StatusBar, MenuBar, DockWindow }
    public enum eLayoutType { Toolbar, TaskList, DockContainer }
    public enum eGrabHandleStyle { None, Single, Double, Office2003, Caption, ResizeHandle, CaptionTaskPane, StripeFlat, Office2003Title }
    public enum eDoubleClickBarBehavior { ToggleDocking, None, Maximize }

    public class SuperTooltipInfo
    {
        public string HeaderText, BodyText, FooterText;
        public Image BodyImage, FooterImage;
        public eTooltipColor Color;
        public SuperTooltipInfo() { }
        public SuperTooltipInfo(string headerText, string footerText, string bodyText, Image bodyImage, Image footerImage, eTooltipColor color)
        { HeaderText = headerText; FooterText = footerText; BodyText = bodyText; BodyImage = bodyImage; FooterImage = footerImage; Color = color; }
    }

    public class SuperTooltip : Component
    {
        readonly ToolTip m_Tip = new ToolTip();
        public SuperTooltip() { }
        public SuperTooltip(IContainer container) { container?.Add(this); }
        public SuperTooltipInfo DefaultTooltipSettings { get; set; }
        public string LicenseKey { get; set; }
        public void SetSuperTooltip(Control control, SuperTooltipInfo info) { m_Tip.SetToolTip(control, info?.BodyText ?? info?.HeaderText); }
    }

    /// <summary>Border/background style of the DotNetBar controls: kept, not drawn.</summary>
    public class ElementStyle
    {
        public string Class { get; set; }
        public eCornerType CornerType { get; set; }
        public eCornerType CornerTypeBottomLeft { get; set; }
        public eCornerType CornerTypeBottomRight { get; set; }
        public eCornerType CornerTypeTopLeft { get; set; }
        public eCornerType CornerTypeTopRight { get; set; }
        public int CornerDiameter { get; set; }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public eColorSchemePart BackColorSchemePart { get; set; }
        public eColorSchemePart BackColor2SchemePart { get; set; }
        public eColorSchemePart BorderColorSchemePart { get; set; }
        public eColorSchemePart TextColorSchemePart { get; set; }
        public int BackColorGradientAngle { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public eStyleBorderType BorderLeft { get; set; }
        public eStyleBorderType BorderRight { get; set; }
        public eStyleBorderType BorderTop { get; set; }
        public int BorderBottomWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public int BorderTopWidth { get; set; }
        public eStyleTextAlignment TextAlignment { get; set; }
        public eStyleTextAlignment TextLineAlignment { get; set; }
    }

    public class ButtonX : Button
    {
        public eButtonColor ColorTable { get; set; }
        public eDotNetBarStyle Style { get; set; }
    }

    public class OfficeForm : Form { }

    public class BarClosingEventArgs : CancelEventArgs { }
    public delegate void DotNetBarManager_BarClosingEventHandler(object sender, BarClosingEventArgs e);

    public class ColorScheme
    {
        public Color BarBackground { get; set; }
        public Color BarBackground2 { get; set; }
        public Color BarCaptionBackground { get; set; }
        public Color BarCaptionBackground2 { get; set; }
        public Color BarCaptionInactiveBackground { get; set; }
        public Color BarCaptionInactiveBackground2 { get; set; }
        public Color BarCaptionInactiveText { get; set; }
        public Color BarCaptionText { get; set; }
        public Color BarDockedBorder { get; set; }
        public Color BarFloatingBorder { get; set; }
        public Color DockSiteBackColor { get; set; }
        public Color DockSiteBackColor2 { get; set; }
    }

    public class BaseItem : Component
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public Size Size { get; set; }
        public Size MinimumSize { get; set; }
        public bool Visible { get; set; } = true;
        public Control Parent { get; internal set; }
        public void Refresh() { Parent?.Refresh(); }
    }

    public class DockContainerItem : BaseItem
    {
        Control m_Control;
        public DockContainerItem() { }
        public DockContainerItem(string name, string text) { Name = name; Text = text; }
        /// <summary>The control shown in the dock window: filled into the bar that holds this item.</summary>
        public Control Control
        {
            get { return m_Control; }
            set { m_Control = value; if (Parent != null && value != null) { value.Dock = DockStyle.Fill; Parent.Controls.Add(value); } }
        }
    }

    public class SubItemsCollection : List<BaseItem>
    {
        readonly Bar m_Owner;
        internal SubItemsCollection(Bar owner) { m_Owner = owner; }
        public new void Add(BaseItem item)
        {
            base.Add(item);
            item.Parent = m_Owner;
            var dc = item as DockContainerItem;
            if (dc != null && dc.Control != null) dc.Control = dc.Control;
        }
    }

    /// <summary>A dock window: a panel with a caption, placed in a dock site of its manager.</summary>
    public class Bar : Panel
    {
        public Bar() { Items = new SubItemsCollection(this); ColorScheme = new ColorScheme(); }
        public Bar(string text) : this() { Text = text; }
        public SubItemsCollection Items { get; }
        public ColorScheme ColorScheme { get; }
        public bool AutoHide { get; set; }
        public int AutoHideAnimationTime { get; set; }
        public bool AutoSyncBarCaption { get; set; }
        public eBarType BarType { get; set; }
        public eLayoutType LayoutType { get; set; }
        public eGrabHandleStyle GrabHandleStyle { get; set; }
        public eDoubleClickBarBehavior DoubleClickBehavior { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public bool CanCustomize { get; set; }
        public bool CanDockBottom { get; set; }
        public bool CanDockDocument { get; set; }
        public bool CanDockLeft { get; set; }
        public bool CanDockRight { get; set; }
        public bool CanDockTab { get; set; }
        public bool CanDockTop { get; set; }
        public bool CanHide { get; set; }
        public bool Stretch { get; set; }
        public bool Docked { get { return DockedSite != null; } }
        public DockSite DockedSite { get; internal set; }
        public event EventHandler BarDock;
        public event EventHandler BarUndock;
        public event EventHandler TabStripStyleChanged;
        public event DotNetBarManager_BarClosingEventHandler Closing;
        public void RecalcSize() { PerformLayout(); }
        public void SetSize(Size size) { Size = size; }
        internal void OnBarDock() { BarDock?.Invoke(this, EventArgs.Empty); }
        internal void OnBarUndock() { BarUndock?.Invoke(this, EventArgs.Empty); }
        internal bool OnClosing() { var e = new BarClosingEventArgs(); Closing?.Invoke(this, e); return e.Cancel; }
    }

    public class DocumentDockUIManager
    {
        readonly DockSite m_Site;
        internal DocumentDockUIManager(DockSite site) { m_Site = site; }
        public void Dock(Bar bar) { m_Site.DockBar(bar); }
        public void Dock(Bar referenceBar, Bar bar, eDockSide side) { m_Site.DockBar(bar); }
        public void SetBarHeight(Bar bar, int height) { bar.Height = height; }
        public void SetBarWidth(Bar bar, int width) { bar.Width = width; }
    }

    /// <summary>A docking area at one side of the host form.</summary>
    public class DockSite : Panel
    {
        public DockSite() { }
        public DockSite(DockStyle dock) { Dock = dock; }
        public DocumentDockUIManager GetDocumentUIManager() { return new DocumentDockUIManager(this); }
        internal void DockBar(Bar bar)
        {
            if (bar.Parent != null) bar.Parent.Controls.Remove(bar);
            bar.Dock = Dock == DockStyle.Fill ? DockStyle.Fill : Dock;
            Controls.Add(bar);
            bar.DockedSite = this;
            bar.OnBarDock();
        }
    }

    public class BarCollection : List<Bar>
    {
        readonly DotNetBarManager m_Owner;
        internal BarCollection(DotNetBarManager owner) { m_Owner = owner; }
        public Bar this[string name] { get { return Find(b => b.Name == name); } }
        public new void Add(Bar bar) { base.Add(bar); }
    }

    /// <summary>Holds the dock windows of a form and their dock sites.</summary>
    public class DotNetBarManager : Component
    {
        Control m_ParentForm;
        public DotNetBarManager() { Bars = new BarCollection(this); }
        public DotNetBarManager(IContainer container) : this() { container?.Add(this); }
        public BarCollection Bars { get; }
        public eDotNetBarStyle Style { get; set; }
        public string LicenseKey { get; set; }
        /// <summary>True while many bars are placed; the layout is applied when it goes back to false.</summary>
        public bool SuspendLayout { get; set; }
        public DockSite FillDockSite { get; set; } = new DockSite(DockStyle.Fill);
        public DockSite LeftDockSite { get; set; } = new DockSite(DockStyle.Left);
        public DockSite RightDockSite { get; set; } = new DockSite(DockStyle.Right);
        public DockSite TopDockSite { get; set; } = new DockSite(DockStyle.Top);
        public DockSite BottomDockSite { get; set; } = new DockSite(DockStyle.Bottom);
        public event DotNetBarManager_BarClosingEventHandler BarClosing;
        public event EventHandler BarTearOff;
        /// <summary>The form whose dock sites this manager fills.</summary>
        public Control ParentForm
        {
            get { return m_ParentForm; }
            set
            {
                m_ParentForm = value;
                if (value != null)
                    foreach (var s in new[] { FillDockSite, LeftDockSite, RightDockSite, TopDockSite, BottomDockSite })
                        if (s.Parent == null) value.Controls.Add(s);
            }
        }
        public void RemoveBar(Bar bar)
        {
            if (bar == null) return;
            Bars.Remove(bar);
            bar.Parent?.Controls.Remove(bar);
            bar.DockedSite = null;
        }
        public void Float(Bar bar, Point location) { Float(bar); bar.Location = location; }
        public void Float(Bar bar)
        {
            if (bar.Parent != null) bar.Parent.Controls.Remove(bar);
            bar.DockedSite = null;
            bar.OnBarUndock();
            BarTearOff?.Invoke(bar, EventArgs.Empty);
        }
        internal bool OnBarClosing(Bar bar) { var e = new BarClosingEventArgs(); BarClosing?.Invoke(bar, e); return e.Cancel; }
    }
}

namespace DevComponents.DotNetBar.Controls
{
    public class CheckBoxX : CheckBox
    {
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public eDotNetBarStyle Style { get; set; }
    }
    public class TextBoxX : TextBox
    {
        public ElementStyle Border { get; } = new ElementStyle();
        public bool PreventEnterBeep { get; set; }
    }
    public class GroupPanel : Panel
    {
        public ElementStyle Style { get; } = new ElementStyle();
        public ElementStyle StyleMouseDown { get; } = new ElementStyle();
        public ElementStyle StyleMouseOver { get; } = new ElementStyle();
        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public Color DisabledBackColor { get; set; }
    }
    public class RichTextBoxEx : RichTextBox
    {
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
    }
}

