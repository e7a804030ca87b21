/*
 * Shows a label whose Text is registered in the framework host's property bag under the control's
 * Name, both when layout starts and when the handle is created, as long as a host exists. Nothing
 * here writes later Text changes to the bag or reads the bag back, since UpdateControlValue is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;

namespace AppFramworkComponents.ControlObjects
{
    [Serializable()]
    public class CustFWLabel : Label, IFWControls
    {
        ToolTip toolFWControlTip = new ToolTip();
        /// <summary>
        /// Static, so shared by every label; nothing in this class adds to it or reads it.
        /// </summary>
        public static List<CustFWLabel> lLabel = new List<CustFWLabel>();
        public bool RaiseControlChangedEvent { get { return mRaiseControlEvent; } set { mRaiseControlEvent = value; } }
        public AppMode AppMode { get { return m_AppMode; } set { m_AppMode = value; } }
        public string HintLabel { get { return m_strHintLbl; } set { m_strHintLbl = value; } }
        public string HintDescription { get { return m_strHintDescription; } set { m_strHintDescription = value; } }
        public bool DebugOnly { get { return m_bDebug; } set { m_bDebug = value; } }
        public string PropertyName { get { return m_strPropertyName; } set { m_strPropertyName = value; } }
        string m_strHintLbl = "";
        string m_strHintDescription = "";
        bool m_bDebug = false;
        string m_strPropertyName = "";
        AppMode m_AppMode = AppMode.DevTest;
        bool mRaiseControlEvent = true;
        public void PersistSetting() { }
        protected override void InitLayout()
        {
            
            // property binding

            base.InitLayout();
            if (AppFrameWork.FWAppObj.FWHost != null)
                AppFrameWork.FWAppObj.FWHost.PropertyBag.AddProperty(this.Name, new AppProperty(this.Name, this.Text.ToString(), PropertyType.TextProperty, false, this));
            // RaiseControlChangedEvent already starts true, so this and the same step in
            // OnCreateControl keep it true.
            RaiseControlChangedEvent = true;
        }
        protected override void OnCreateControl()
        {
           
            base.OnCreateControl();
            if (AppFrameWork.FWAppObj.FWHost != null)
                AppFrameWork.FWAppObj.FWHost.PropertyBag.AddProperty(this.Name, new AppProperty(this.Name, this.Text.ToString(), PropertyType.TextProperty, false, this));
            RaiseControlChangedEvent = true;

        }
        public void UpdateControlValue(bool initializing)
        {
            
        }

        public void Clear()
        {

        }

        /// <summary>
        /// In PlanDesign mode a mouse press starts a move drag whose data is the Name string,
        /// before normal mouse-down handling runs.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if (AppMode == AppMode.PlanDesign)
            {
                this.DoDragDrop(this.Name, DragDropEffects.Move);
            }
            base.OnMouseDown(mevent);
        }

    }
}
