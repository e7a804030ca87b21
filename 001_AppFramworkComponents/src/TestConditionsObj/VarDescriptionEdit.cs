using System.Drawing;
using System.Windows.Forms;

namespace AppFramworkComponents.TestConditionsObj
{
    /// <summary>Edits the description and report field of one condition variable.</summary>
    public class VarDescriptionEdit : Form
    {
        public Label lblVariable;
        public TextBox txtVariable, txtReportField;

        public VarDescriptionEdit()
        {
            Text = "Variable";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(340, 130);
            lblVariable = new Label { Location = new Point(10, 10), AutoSize = true, Font = new Font(Font, FontStyle.Bold) };
            Controls.Add(lblVariable);
            Controls.Add(new Label { Text = "Description", Location = new Point(10, 40), AutoSize = true });
            txtVariable = new TextBox { Location = new Point(110, 37), Width = 220 };
            Controls.Add(new Label { Text = "Report field", Location = new Point(10, 70), AutoSize = true });
            txtReportField = new TextBox { Location = new Point(110, 67), Width = 220 };
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(170, 97) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(255, 97) };
            Controls.AddRange(new Control[] { txtVariable, txtReportField, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }
    }
}
