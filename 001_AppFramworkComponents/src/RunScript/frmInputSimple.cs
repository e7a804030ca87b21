using System.Drawing;
using System.Windows.Forms;

namespace RunScript
{
    /// <summary>
    /// Asks for the text of an operation ("%A%=%A%+1") or of a condition ("%A% &lt; 3") and writes it into
    /// the given menu item or text box when the user presses OK.
    /// </summary>
    public class frmInputSimple : Form
    {
        public enum enumType { Operation, Condition }

        readonly ToolStripItem m_Item;
        readonly TextBox txtInput;

        public frmInputSimple(Main parent, ToolStripMenuItem item) : this(parent, item, enumType.Operation, false)
        {
        }

        /// <summary>Edits an existing operation; emptying the text lets its owner remove it.</summary>
        public frmInputSimple(Main parent, ToolStripMenuItem item, bool edit) : this(parent, item, enumType.Operation, edit)
        {
        }

        public frmInputSimple(Main parent, ToolStripTextBox item, enumType type) : this(parent, item, type, true)
        {
        }

        frmInputSimple(Main parent, ToolStripItem item, enumType type, bool edit)
        {
            m_Item = item;
            Text = (edit ? "Edit " : "Add ") + (type == enumType.Condition ? "Condition" : "Operation");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(360, 80);
            txtInput = new TextBox { Location = new Point(10, 10), Width = 340, Text = item.Text };
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(190, 45) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(275, 45) };
            btnOK.Click += (s, e) => m_Item.Text = txtInput.Text.Trim();
            Controls.AddRange(new Control[] { txtInput, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }
    }
}
