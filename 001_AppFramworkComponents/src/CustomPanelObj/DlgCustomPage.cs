using System.Drawing;
using System.Windows.Forms;

namespace AppFramworkComponents.CustomPanelObj
{
    /// <summary>Asks for the name of a custom page (new, or renamed).</summary>
    public class DlgCustomPage : Form
    {
        readonly TextBox txtPageName;

        public DlgCustomPage()
        {
            Text = "Add Page";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(300, 80);
            Controls.Add(new Label { Text = "Page name", Location = new Point(10, 13), AutoSize = true });
            txtPageName = new TextBox { Location = new Point(90, 10), Width = 200 };
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 45) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 45) };
            Controls.AddRange(new Control[] { txtPageName, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        public string PageName
        {
            get { return txtPageName.Text.Trim(); }
            set { txtPageName.Text = value; }
        }
    }
}
