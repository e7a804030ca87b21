/*
 * Describes one control to place on a test panel (type, name, text, items, position and size) and
 * builds or refreshes the matching WinForms control from that description. CreateControl must run
 * first, because it instantiates the control from SupportedControlMap and stores it.
 * UpdateControl, EnableControlDragOverMode and GetControl all work on that stored instance. Both
 * building methods register the control in the host's property bag when ProperyValue is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AppFramworkComponents.ControlObjects
{
    [Serializable]
    public class SharedControlComponent
    {
        /// <summary>
        /// Keys are matched exactly, so ControlType must be spelled as written here. The later
        /// upper-cased checks accept other casings, but this lookup throws KeyNotFoundException for
        /// them. The ComboBox casts rely on CustFWListBox being a ComboBox.
        /// </summary>
        Dictionary<string, Type> SupportedControlMap = new Dictionary<string, Type>() { { "ComboBox", typeof(CustFWListBox) }, { "TextBox", typeof(CustFWTextBox) },
            { "Label", typeof(CustFWLabel) }, { "CheckBox",typeof(CustFWCheckBox ) }, {"Button" ,typeof( CustFWButton  ) } };

       
        public string ControlType;
        public string ControlName;
        public string ControlText;
        public List<string> ControlItems;
        public string ControlInitialState;
        public string ClickEventFunctionName;
        public System.Drawing.Point ControlPoint;
        private Control oControl;
        public bool AutoSize = true;
        /// <summary>
        /// Width in pixels used when AutoSize is false.
        /// </summary>
        public int Size = 50;
        public string ProperyValue = "";
        /// <summary>
        /// Initial text for a TextBox, which takes precedence over ControlText; CreateControl
        /// copies ControlText into it when it is the empty string.
        /// </summary>
        public string DefaultText = "";
        /// <summary>
        /// Only sets Enabled on the created control; calling it before CreateControl throws
        /// NullReferenceException.
        /// </summary>
        public void EnableControlDragOverMode(bool bEnable)
        {
            oControl.Enabled = bEnable;
        
        }

        /// <summary>
        /// Reapplies the description to the existing control without recreating it. Combo items are
        /// cleared and refilled, with the first item selected when any exist.
        /// </summary>
        public void UpdateControl()
        {
            if(oControl.Name != ControlName)
            {
                oControl.Name = ControlName;
            }
            if (ControlType.ToUpper().Trim() == "COMBOBOX")
            {
                ((ComboBox)oControl).Items.Clear();

                ((ComboBox)oControl).Items.AddRange(ControlItems.ToArray());
                if (((ComboBox)oControl).Items.Count > 0)
                {
                    ((ComboBox)oControl).SelectedIndex = 0;
                }
              
            }
            else if (ControlType.ToUpper().Trim() == "TEXTBOX")
            {
                if (string.IsNullOrEmpty(DefaultText))
                {
                    ((TextBox)oControl).Text = ControlText;
                }
                else
                {
                    ((TextBox)oControl).Text = DefaultText;
                }
            }
            else if (ControlType.ToUpper().Trim() == "LABEL")
            {
                ((Label)oControl).Text = ControlText;
            }

            
            if (ControlType.ToUpper().Trim() == "CHECKBOX")
            {
                // Check boxes get 10 pixels per character plus 50; for example, "Enabled" (7
                // characters) gives 120 pixels.
                if(AutoSize)
                    ((CheckBox)oControl).Size = new System.Drawing.Size(((CheckBox)oControl).Text.Length * 10 + 50, oControl.Size.Height);
                else
                    ((CheckBox)oControl).Size = new System.Drawing.Size(Size, oControl.Size.Height);
            }
            else
            {
                // Other controls only grow: the width is the larger of the current width and the
                // text length times the font size. For example, 20 characters at 8.25 points give
                // 165.
                if (AutoSize)
                    oControl.Size = new System.Drawing.Size(Math.Max(oControl.Size.Width, (int)(oControl.Text.Length * oControl.Font.Size)), oControl.Size.Height);
                else
                    oControl.Size = new System.Drawing.Size(Size, oControl.Size.Height);
            }

            if (ProperyValue != "")
            {
                AppFrameWork.FWAppObj.FWHost.PropertyBag.AddProperty(ControlName, new AppFrameWork.AppProperty(ControlName, ProperyValue, AppFrameWork.PropertyType.Field, false, oControl));
            }
        }

        public Control CreateControl()
        {
            // Creates the control from the map, with change events switched off while properties
            // are set and switched back on just before returning.
            oControl = Activator.CreateInstance( SupportedControlMap[ControlType]) as Control;
            ((IFWControls)oControl).RaiseControlChangedEvent = false;
           
            oControl.Name = ControlName;
            if (DefaultText == "")
            {
                DefaultText = ControlText;
            }
            if (ControlType.ToUpper().Trim()  != "TEXTBOX")
            {
                oControl.Text = ControlText;
            }
            else
            {
                oControl.Text = DefaultText;
            }
            oControl.AllowDrop = true;

            if (AutoSize)
                oControl.Size = new System.Drawing.Size(Math.Max(oControl.Size.Width, (int)(oControl.Text.Length * oControl.Font.Size)), oControl.Size.Height);
            else
                oControl.Size = new System.Drawing.Size(Size, oControl.Size.Height);
            

            // ControlItems must be non-null for a ComboBox, since its ToArray is called.
            if (ControlType.ToUpper().Trim() == "COMBOBOX")
            {
                ((ComboBox)oControl).Items.AddRange(ControlItems.ToArray());
                if (((ComboBox)oControl).Items.Count > 0)
                {
                    ((ComboBox)oControl).SelectedIndex = 0;
                }
               
            }

            // Runs after the generic sizing, so the check box formula replaces it.
            if (ControlType.ToUpper().Trim() == "CHECKBOX")
            {
                if(AutoSize)
                    ((CheckBox)oControl).Size = new System.Drawing.Size(oControl.Text.Length * 10 + 50, oControl.Size.Height);
                else
                    ((CheckBox)oControl).Size = new System.Drawing.Size(Size, oControl.Size.Height);
            }
            
            ((IFWControls)oControl).AppMode = AppFrameWork.AppMode.ControlSetupMode_TestPanel;
            oControl.Location = ControlPoint;
            if (ProperyValue != "")
            {
                AppFrameWork.FWAppObj.FWHost.PropertyBag.AddProperty(ControlName, new AppFrameWork.AppProperty(ControlName, ProperyValue, AppFrameWork.PropertyType.Field, false, oControl));
            }
            ((IFWControls)oControl).RaiseControlChangedEvent = true;
            return oControl;
        }


        public Control GetControl()
        {
            return oControl;
        }


    }
}
