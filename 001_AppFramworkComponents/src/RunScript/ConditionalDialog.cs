using System.Drawing;
using System.Windows.Forms;

namespace RunScript
{
    /// <summary>Asks which branch of a condition step a new step goes on: OK for TRUE, Cancel for FALSE.</summary>
    public class ConditionalDialog : Form
    {
        public ConditionalDialog()
        {
            Text = "Condition branch";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(260, 90);
            Label label = new Label { Text = "Link the new step to the condition's branch:", Location = new Point(10, 10), AutoSize = true };
            Button btnTrue = new Button { Text = "TRUE", DialogResult = DialogResult.OK, Location = new Point(40, 45) };
            Button btnFalse = new Button { Text = "FALSE", DialogResult = DialogResult.Cancel, Location = new Point(140, 45) };
            Controls.AddRange(new Control[] { label, btnTrue, btnFalse });
            AcceptButton = btnTrue;
            CancelButton = btnFalse;
        }
    }
}
