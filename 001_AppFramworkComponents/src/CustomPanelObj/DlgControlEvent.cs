using System;
using System.Drawing;
using System.Windows.Forms;
using AppFramworkComponents.ControlObjects;
using AppFramworkComponents.TestListObj;

namespace AppFramworkComponents.CustomPanelObj
{
    /// <summary>Sets what a custom button runs when clicked: the function name and the kind of code it is.</summary>
    public class DlgControlEvent : Form
    {
        public CustFWButton oFWButton = null;
        readonly TextBox txtFunctionName;
        readonly ComboBox cmbTestType;

        public DlgControlEvent()
        {
            Text = "Control Event";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(340, 110);
            Controls.Add(new Label { Text = "Click function", Location = new Point(10, 13), AutoSize = true });
            txtFunctionName = new TextBox { Location = new Point(110, 10), Width = 220 };
            Controls.Add(new Label { Text = "Code type", Location = new Point(10, 43), AutoSize = true });
            cmbTestType = new ComboBox { Location = new Point(110, 40), Width = 220, DropDownStyle = ComboBoxStyle.DropDownList };
            cmbTestType.Items.AddRange(Enum.GetNames(typeof(TestType)));
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(170, 75) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(255, 75) };
            Controls.AddRange(new Control[] { txtFunctionName, cmbTestType, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>Shows the button's current settings.</summary>
        public void UpdateFromButton()
        {
            txtFunctionName.Text = oFWButton.ClickEventFunctionName;
            cmbTestType.SelectedItem = oFWButton.CodeTestType.ToString();
        }

        /// <summary>Writes the settings back to the button.</summary>
        public void DownloadToButton()
        {
            oFWButton.ClickEventFunctionName = txtFunctionName.Text.Trim();
            if (cmbTestType.SelectedItem != null)
                oFWButton.CodeTestType = (TestType)Enum.Parse(typeof(TestType), cmbTestType.SelectedItem.ToString());
        }
    }
}
