using System.Drawing;
using System.Windows.Forms;

namespace AppFramworkComponents.RemoteClients.Setup
{
    /// <summary>Edits one remote client: name, IP address, port, message redirection and its script.</summary>
    public class RemoteClientConfig : Form
    {
        public TextBox txtID, txtIPAddress, txtPortNo, txtRemoteWorkDir, txtRemoteScriptPath;
        public CheckBox chkBoxRedirectMessage;

        public RemoteClientConfig()
        {
            Text = "Remote Client";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(380, 230);
            int y = 10;
            txtID = AddRow("ID", ref y);
            txtIPAddress = AddRow("IP Address", ref y);
            txtPortNo = AddRow("Port No", ref y);
            txtRemoteWorkDir = AddRow("Remote Working Folder", ref y);
            txtRemoteScriptPath = AddRow("Remote Script", ref y);
            chkBoxRedirectMessage = new CheckBox { Text = "Redirect messages", Location = new Point(150, y), AutoSize = true };
            Controls.Add(chkBoxRedirectMessage);
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(200, y + 30) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(285, y + 30) };
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        TextBox AddRow(string caption, ref int y)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(10, y + 3), AutoSize = true });
            TextBox box = new TextBox { Location = new Point(150, y), Width = 215 };
            Controls.Add(box);
            y += 30;
            return box;
        }
    }
}
