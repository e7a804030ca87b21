/*
 * A dialog for describing one control: its type, name, description, default text, size, autosize
 * flag and list items. It starts either empty or filled from an existing SharedControlComponent by
 * GetControlFromCustomUI. Every edit of the name re-runs validateText, which checks a naming
 * pattern and existing names in FWAppObj.FWHost.PropertyBag and disables the Add button while the
 * name fails. The Add button carries DialogResult.OK, so its click handler copies the fields into
 * the public properties just before the dialog closes. Callers then read those properties, Items,
 * numericUpDownSize and checkBoxAutoSize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AppFrameWork;

namespace AppFramworkComponents.CustomPanelObj
{
    public partial class AddCustomControlDlg : Form
    {
        private Button btnAddControl;
        private ComboBox comboBoxControType;
        private Label label1;
        private TextBox txtControlName;
        private TextBox txtControlDescription;
        private Label label2;
        private Label label3;
        private ListBox lbItems;
        private Button btnAddItem;
        private Panel panel1;
        private Button btnRemoveItem;
        private Label label4;
        private TextBox textBoxAddItem;
        private ErrorProvider errorControlName;
        private TextBox txtDefaultText;
        private Label lblDefaultText;
        private Label label5;
        public NumericUpDown numericUpDownSize;
        public CheckBox checkBoxAutoSize;

        public AddCustomControlDlg()
        {
            InitializeComponent();
            // Selecting "ComboBox" raises SelectedIndexChanged, which hides the default-text field
            // because the type is not TextBox.
            comboBoxControType.SelectedIndex = 0;
        }

        public string ControlType { get; set; }
        public string ControlName { get; set; }
        public string ControlDescription { get; set; }
        public string ControlDefaultText { get; set; }


        /// <summary>
        /// Holds the same strings as lbItems; the add and remove handlers always change both.
        /// </summary>
        public List<string> Items = new List<string>();
        /// <summary>
        /// When true, validateText accepts an existing property name if it equals ControlName.
        /// </summary>
        public bool bEdit = false;
        public void GetControlFromCustomUI(AppFramworkComponents.ControlObjects.SharedControlComponent oUI)
        {
            // ControlName must be set before txtControlName.Text, because that assignment raises
            // TextChanged and validateText compares against ControlName in edit mode.
            ControlName = oUI.ControlName;
            ControlType = oUI.ControlType;
            txtControlName.Text = oUI.ControlName;
            if (oUI.ControlType.ToUpper() == "TEXTBOX")
            {
                txtDefaultText.Text = oUI.DefaultText;
            }
            else
            {
                txtDefaultText.Text = oUI.ControlText;
            }
            txtControlDescription.Text = oUI.ControlText;
            // IndexOf gives -1 for a type not in the list, leaving nothing selected, so
            // ControlType keeps the value from oUI.
            comboBoxControType.SelectedIndex = comboBoxControType.Items.IndexOf(oUI.ControlType);
            // The value must lie within the designer range 0 to 10000, or NumericUpDown throws.
            numericUpDownSize.Value = oUI.Size;
            checkBoxAutoSize.Checked = oUI.AutoSize;
            if (oUI.ControlItems != null)
            {
                foreach (string s in oUI.ControlItems)
                {
                    lbItems.Items.Add(s);
                    Items.Add(s);
                }
            }
            this.Text = "Edit Control";
            btnAddControl.Text = "OK";

        }
        private void btnAddControl_Click(object sender, EventArgs e)
        {
            // Skipped when nothing is selected, so ControlType keeps any value set earlier.
            if (comboBoxControType.SelectedIndex >= 0)
                ControlType = comboBoxControType.Items[comboBoxControType.SelectedIndex].ToString();
            ControlName = txtControlName.Text;
            ControlDefaultText = txtDefaultText.Text;
            ControlDescription = txtControlDescription.Text;
        }

        private void btnAddItem_Click(object sender, EventArgs e)
        {
            // Empty text is ignored, but duplicate items are accepted.
            if (textBoxAddItem.Text == "")
            {
                return;
            }
            lbItems.Items.Add(textBoxAddItem.Text);
            Items.Add(textBoxAddItem.Text);
        }

        private void btnRemoveItem_Click(object sender, EventArgs e)
        {
            if (lbItems.SelectedIndex == -1)
                return;
            // Reads the selected string before RemoveAt; Remove drops the first equal entry in
            // Items.
            Items.Remove(lbItems.Items[lbItems.SelectedIndex].ToString());
            lbItems.Items.RemoveAt(lbItems.SelectedIndex);
        }

        private bool validateText()
        {
            bool bReturn = true;


            // Accepts a letter followed by letters or digits, such as "Temp1", or that form with
            // underscore groups, such as "Temp_1". A leading digit, a trailing underscore or "__"
            // fails.
            System.Text.RegularExpressions.Regex p = new System.Text.RegularExpressions.Regex(@"((^([a-zA-Z][a-zA-Z0-9]*(_[a-zA-Z0-9]+)+)$))|(^[a-zA-Z]+[a-zA-Z0-9]*$)");

            if (!p.IsMatch(txtControlName.Text))
            {
                errorControlName.SetError(txtControlName, "Config Variable must start with a letter and contain only letters, underscore or numbers. example: Temperature, Temp_1");
                bReturn = false;
                btnAddControl.Enabled = false;
            }
            else
            {
                errorControlName.SetError(txtControlName, "");
                btnAddControl.Enabled = true;
                bReturn = true;
            }
            // In edit mode, keeping the control's original name counts as no conflict and returns
            // early.
            if (FWAppObj.FWHost.PropertyBag.IsExists(txtControlName.Text))
            {
                if (bEdit)
                {
                    if (txtControlName.Text == ControlName)
                    {
                        return true;
                    }
                }
                errorControlName.SetError(txtControlName, "Config Name conflicts with other property name. Please choose a different name.");
                bReturn = false;
                btnAddControl.Enabled = false;

            }
            else
            {
                // The error is cleared only if the pattern passed, so a pattern message is not
                // erased here.
                if (bReturn)
                {
                    errorControlName.SetError(txtControlName, "");
                    btnAddControl.Enabled = true;
                    bReturn = true;
                }
            }

            return bReturn;
        }


        private void txtControlName_TextChanged(object sender, EventArgs e)
        {
            // The result is unused; the effect is the error icon and the Add button state.
            validateText();
        }

        private void comboBoxControType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxControType.SelectedIndex < 0)
                return;
            // ToUpper makes the TextBox match case-insensitive; only TextBox uses default text.
            if (comboBoxControType.Items[comboBoxControType.SelectedIndex].ToString().ToUpper() == "TEXTBOX")
            {
                txtDefaultText.Visible = true;
                lblDefaultText.Visible = true;

            }
            else
            {
                txtDefaultText.Visible = false;
                lblDefaultText.Visible = false;
            }
        }

        private void AddCustomControlDlg_Load(object sender, EventArgs e)
        {
            // Applies the same visibility rule when the dialog first shows, matching the type
            // selected at that time.
            if (comboBoxControType.SelectedIndex < 0)
                return;
            if (comboBoxControType.Items[comboBoxControType.SelectedIndex].ToString().ToUpper() == "TEXTBOX")
            {
                txtDefaultText.Visible = true;
                lblDefaultText.Visible = true;
            }
            else
            {
                txtDefaultText.Visible = false;
                lblDefaultText.Visible = false;
            }
        }
    }
}
