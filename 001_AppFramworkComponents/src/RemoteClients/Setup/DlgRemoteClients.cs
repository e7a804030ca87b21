/*
 * Keeps the shared list of remote clients in AppFrameWorkHelper.RemoteClients and lets the user
 * add, edit and remove entries through a list box and a RemoteClientConfig dialog. On load the
 * list is read through XmlEncription from RemoteClientList.xml in the app config folder. Each
 * button handler changes the shared Clients list and then calls UpdateListBox, which rebuilds the
 * list box, restores a selection and writes the whole list back with Save. Edit and Remove find
 * their client by comparing the selected item's text with each client's Name.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace AppFramworkComponents.RemoteClients.Setup
{
    public class DlgRemoteClients : DevComponents.DotNetBar.OfficeForm
    {
        // Fields
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.ListBox listBoxRemoteClient;
        private System.Windows.Forms.Button btnEdit;
        private IContainer components = null;

        // Methods
        public DlgRemoteClients()
        {
            this.InitializeComponent();
        }

        private void btnAdd_Click(object sender, System.EventArgs e)
        {
            RemoteClientConfig config = new RemoteClientConfig();
            // The suggested ID is "RC" plus the current count plus one, raised until it does not
            // repeat an ID that is already used.
            int num = 1;
            // When there is no RemoteClients object or no Clients list, the suggestion stays RC1.
            // The uniqueness loop runs only in the last branch, where IsClientNameUsed can walk a
            // non-null Clients list.
            if (AppFrameWorkHelper.RemoteClients == null)
            {
                num = 1;
            }
            else if (AppFrameWorkHelper.RemoteClients.Clients == null)
            {
                num = 1;
            }
            else
            {
                // For example, with clients RC1 and RC3, num starts at 3. RC3 is taken, so the
                // loop moves on and RC4 is suggested.
                num = AppFrameWorkHelper.RemoteClients.Clients.Count + 1;
                while (IsClientNameUsed("RC" + num.ToString()))
                {
                    num++;
                }
            }
            config.txtID.Text = "RC" + num.ToString();
            // The ID the user typed is stored without another repeat check. On Cancel nothing is
            // added, but the list box is still refreshed and saved.
            if (config.ShowDialog() == DialogResult.OK)
            {
                // Both containers are created only when the user confirms, so an empty setup gets
                // its objects on the first OK.
                if (AppFrameWorkHelper.RemoteClients == null)
                {
                    AppFrameWorkHelper.RemoteClients = new AppFramworkComponents.RemoteClients.Setup.RemoteClients();
                }
                Client item = new Client(config.txtID.Text, config.txtIPAddress.Text, config.txtPortNo.Text);
                item.RedirectMessage = config.chkBoxRedirectMessage.Checked;
                item.WorkingDir = config.txtRemoteWorkDir.Text;
                item.RedirectScriptName = config.txtRemoteScriptPath.Text;
                if (AppFrameWorkHelper.RemoteClients.Clients == null)
                {
                    AppFrameWorkHelper.RemoteClients.Clients = new System.Collections.Generic.List<Client>();
                }
                AppFrameWorkHelper.RemoteClients.Clients.Add(item);
            }
            this.UpdateListBox();
        }

        /// <summary>
        /// Callers must make sure Clients is not null. The match is an exact, case-sensitive
        /// comparison with Name.
        /// </summary>
        private static bool IsClientNameUsed(string name)
        {
            foreach (Client client in AppFrameWorkHelper.RemoteClients.Clients)
            {
                if (client.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        private void btnEdit_Click(object sender, System.EventArgs e)
        {
            Client client = null;
            // With no selection nothing is looked up. The first client whose Name equals the
            // selected item's text is the one edited.
            if (this.listBoxRemoteClient.SelectedIndex >= 0)
            {
                if (AppFrameWorkHelper.RemoteClients != null)
                {
                    if (AppFrameWorkHelper.RemoteClients.Clients != null)
                    {
                        foreach (Client client2 in AppFrameWorkHelper.RemoteClients.Clients)
                        {
                            if (client2.Name == this.listBoxRemoteClient.Items[this.listBoxRemoteClient.SelectedIndex].ToString())
                            {
                                client = client2;
                                break;
                            }
                        }
                    }
                }
                if (client != null)
                {
                    RemoteClientConfig config = new RemoteClientConfig();
                    config.txtID.Text = client.Name;
                    config.txtIPAddress.Text = client.IPAddress;
                    config.txtPortNo.Text = client.PortNo;
                    config.chkBoxRedirectMessage.Checked = client.RedirectMessage;
                    config.txtRemoteWorkDir.Text = client.WorkingDir;
                    config.txtRemoteScriptPath.Text = client.RedirectScriptName;
                    // The fields are written straight onto the Client object held in the list, so
                    // it does not need to be added again. Cancel leaves it unchanged.
                    if (config.ShowDialog() == DialogResult.OK)
                    {
                        client.Name = config.txtID.Text;
                        client.IPAddress = config.txtIPAddress.Text;
                        client.PortNo = config.txtPortNo.Text;
                        client.RedirectMessage = config.chkBoxRedirectMessage.Checked;
                        client.WorkingDir = config.txtRemoteWorkDir.Text;
                        client.RedirectScriptName = config.txtRemoteScriptPath.Text;
                    }
                }
            }
            this.UpdateListBox();
        }

        private void btnRemove_Click(object sender, System.EventArgs e)
        {
            Client item = null;
            if (this.listBoxRemoteClient.SelectedIndex >= 0)
            {
                if (AppFrameWorkHelper.RemoteClients != null)
                {
                    if (AppFrameWorkHelper.RemoteClients.Clients != null)
                    {
                        foreach (Client client2 in AppFrameWorkHelper.RemoteClients.Clients)
                        {
                            if (client2.Name == this.listBoxRemoteClient.Items[this.listBoxRemoteClient.SelectedIndex].ToString())
                            {
                                item = client2;
                                break;
                            }
                        }
                    }
                }
            }
            // Nothing is removed when there is no selection or no Name matches. A found item
            // implies that Clients is non-null here.
            if (item != null)
            {
                AppFrameWorkHelper.RemoteClients.Clients.Remove(item);
            }
            this.UpdateListBox();
        }

        /// <summary>
        /// Rebuilds the list from the shared Clients and puts the selection back by index. All
        /// three buttons and the load path end here, so each of them persists the list.
        /// </summary>
        private void UpdateListBox()
        {
            int selectedIndex = this.listBoxRemoteClient.SelectedIndex;
            this.listBoxRemoteClient.Items.Clear();
            if (AppFrameWorkHelper.RemoteClients != null)
            {
                if (AppFrameWorkHelper.RemoteClients.Clients != null)
                {
                    foreach (Client client in AppFrameWorkHelper.RemoteClients.Clients)
                    {
                        // Contains skips a Client object that is already in the list box, so one
                        // object is never shown twice.
                        if (!this.listBoxRemoteClient.Items.Contains(client))
                        {
                            this.listBoxRemoteClient.Items.Add(client);
                        }
                    }
                }
            }
            // The old index is clamped to the new length. With index 3 selected and one item
            // removed, leaving 3 items, the selection becomes index 2. With no prior selection,
            // the first item is chosen.
            if (selectedIndex > -1)
            {
                if (selectedIndex < this.listBoxRemoteClient.Items.Count)
                {
                    this.listBoxRemoteClient.SelectedIndex = selectedIndex;
                }
                else
                {
                    this.listBoxRemoteClient.SelectedIndex = this.listBoxRemoteClient.Items.Count - 1;
                }
            }
            else if (this.listBoxRemoteClient.Items.Count > 0)
            {
                this.listBoxRemoteClient.SelectedIndex = 0;
            }
            // Saving happens on every refresh, including the one right after loading, so the file
            // is rewritten even when nothing changed.
            this.Save();
        }

        public void Save()
        {
            XmlEncription encription = new XmlEncription();
            // Whatever RemoteClients holds at this point is handed to Serialize, even when no
            // client was ever added.
            encription.Serialize(AppFrameWorkHelper.RemoteClients, AppFrameWorkHelper.GetAppConfigPath() + @"\RemoteClientList.xml");
        }

        private void DlgRemoteClients_Load(object sender, System.EventArgs e)
        {
            // Loading starts if either the plain file or the file with the added suffix exists.
            // Both cases pass the plain path to DeSerialize. When neither exists, the list box
            // stays empty and nothing is saved.
            if (File.Exists(AppFrameWorkHelper.GetAppConfigPath() + @"\RemoteClientList.xml") || File.Exists(AppFrameWorkHelper.GetAppConfigPath() + @"\RemoteClientList.xml.BRIVATRACrypt"))
            {
                XmlEncription encription = new XmlEncription();
                // The cast uses "as", so a result of another type leaves RemoteClients null.
                AppFrameWorkHelper.RemoteClients = encription.DeSerialize(AppFrameWorkHelper.GetAppConfigPath() + @"\RemoteClientList.xml", typeof(RemoteClients)) as AppFramworkComponents.RemoteClients.Setup.RemoteClients;
                this.UpdateListBox();
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Only designer-created components are disposed here. The controls are released by the
            // base Dispose.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the list box on the left and the Add, Edit and Remove buttons in a column to its
        /// right, and wires their Click handlers and the form's Load handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.listBoxRemoteClient = new System.Windows.Forms.ListBox();
            this.btnEdit = new System.Windows.Forms.Button();
            base.SuspendLayout();
            this.btnAdd.Location = new System.Drawing.Point(0x18b, 12);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(109, 66);
            this.btnAdd.TabIndex = 0;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            this.btnRemove.Location = new System.Drawing.Point(0x18b, 0xb7);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(109, 66);
            this.btnRemove.TabIndex = 1;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            this.listBoxRemoteClient.FormattingEnabled = true;
            this.listBoxRemoteClient.Location = new System.Drawing.Point(12, 3);
            this.listBoxRemoteClient.Name = "listBoxRemoteClient";
            this.listBoxRemoteClient.Size = new System.Drawing.Size(0x16e, 251);
            this.listBoxRemoteClient.TabIndex = 2;
            this.btnEdit.Location = new System.Drawing.Point(0x18b, 0x5f);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(109, 66);
            this.btnEdit.TabIndex = 3;
            this.btnEdit.Text = "Edit";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            base.ClientSize = new System.Drawing.Size(0x234, 0x105);
            base.Controls.Add(this.btnEdit);
            base.Controls.Add(this.listBoxRemoteClient);
            base.Controls.Add(this.btnRemove);
            base.Controls.Add(this.btnAdd);
            this.DoubleBuffered = true;
            base.Name = "DlgRemoteClients";
            this.ShowIcon = false;
            this.Text = "Remote Clients";
            base.Load += new System.EventHandler(this.DlgRemoteClients_Load);
            base.ResumeLayout(false);
        }
    }
}
