/*
 * Shows the shared equipment table as a grid, one row per device, with name, ID, address, type,
 * vendor and library pickers and action buttons. It saves or reloads that table as DeviceList.xml
 * in the app config folder. Initiaize builds the header row, runs the base initialisation and then
 * loads the file. Loading replaces the table held both here and in AppFrameWorkHelper, then
 * rebuilds every row. Picking a vendor refills the linked library picker. In USER mode rows have
 * eight columns, and in PMOD mode edit and delete buttons are added, guarded by the developer key
 * that SavePanel stamps onto entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using Mode = AppFrameWork.AppMode;

namespace AppFramworkComponents.TestEquipmentObj
{
    public partial class PanelEquipmentSetup : BaseBRIVATRAPanel, IAppPanel
    {
        /// <summary>
        /// Returns the table the panel holds now, which after a load is the deserialized instance
        /// rather than the one taken at construction.
        /// </summary>
        public EquimentTable GetEquipmentTable()
        {
            return EquipmentTableList;
        }

        /// <summary>
        /// Starts as the same object AppFrameWorkHelper holds, since EquimentTable is a reference
        /// type, so changes made here are seen through the helper too.
        /// </summary>
        private EquimentTable EquipmentTableList = AppFrameWorkHelper.EquipmentTable;

        private TableLayoutPanel tbLayoutEquipmentList = new TableLayoutPanel();

        /// <summary>
        /// Number of controls per row. PopulateAllEquipments uses it to compute Controls indices,
        /// so it must match how many controls each row really holds. Ten covers six data columns
        /// plus the connect, IO, edit and delete buttons.
        /// </summary>
        private int iColumnCount = 10;
        
        public PanelEquipmentSetup()
        {
            // Field initialisers have already run, so this empties the shared helper table's list
            // before any rows are built.
            if (EquipmentTableList != null)
            {
                if (EquipmentTableList.EquipmentList != null)
                {
                    EquipmentTableList.EquipmentList.Clear();
                }
            }

            InitializeComponent();

            this.AppPanelType = PanelType.INSTRUMENT;
            this.HostRef = null;
            this.DisplayName = "Equipment Setup";
            this.PanelName = "EQUIPMENT";
        }

        /// <summary>
        /// Returns false if building the header or the base initialisation throws or fails, and
        /// then the device file is not loaded. The header is built first so that rows created by
        /// the load have a grid to go into.
        /// </summary>
        public bool Initiaize(AppFrameWork.Host host)
        {
            try
            {
                CreateEquipmentList();

                if (!base.Initiaize(host))
                {
                    return false;
                }
            }
            catch (Exception)
            {               
                return false;
            }

            LoadTemplate(AppFrameWorkHelper.GetAppConfigPath()+"\\DeviceList.xml");

            return true;
        }

        #region IAppPanel Members

        IAppPanel IAppPanel.GetUI()
        {
            return this;
        }

        bool IAppPanel.UpdateProperties()
        {
            // Both interface update methods have empty try blocks, so they always return true.
            bool bRet = true;
            try
            {

            }
            catch (Exception)
            {

                bRet = false;
            }

            return bRet;
        }

        bool IAppPanel.UpdateUI()
        {
            bool bRet = true;
            try
            {

            }
            catch (Exception)
            {

                bRet = false;
            }

            return bRet;
        }

        #endregion

        private void btnAddEquipment_Click(object sender, EventArgs e)
        {
            DlgAddEquipment dlgAEq = new DlgAddEquipment();
            if (dlgAEq.ShowDialog() == DialogResult.OK)
            {
                // An entry the table reports as already present is rejected with a message asking
                // for a unique ID. An accepted entry causes every row to be rebuilt rather than
                // one row to be appended.
                if (!EquipmentTableList.Contains(dlgAEq.EquipmentInfoObj))
                {
                    EquipmentTableList.AddEquipment(dlgAEq.EquipmentInfoObj);
                    PopulateAllEquipments();
                }
                else
                {
                    AppFrameWork.FWAppObj.FWHost.ShowMessage("Item cannot be added. Make sure that Equipment ID is unique", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, AppFrameWork.ResponseButton.OK, 15, false, false, null);
                }
            }
        }

        /// <summary>
        /// Replaces any earlier grid with a fresh TableLayoutPanel that holds only the header row,
        /// so calling this again does not stack tables on the panel.
        /// </summary>
        private void CreateEquipmentList()
        {
            List<string> lHeaderText = new List<string>()
            {
                "Name", "ID","Address","Type","Vendor","Lib","","","",""
            };
            // Pixel widths, one per header. The default set sums to 571.
            List<float> lColumnWidth = new List<float>()
            {
                60f, 60f,100,80,80,100,30,30,30,1
            };

            tbLayoutEquipmentList.AutoScroll = true;
            tbLayoutEquipmentList.Controls.Clear();

            this.Controls.Remove(tbLayoutEquipmentList);
            tbLayoutEquipmentList = new TableLayoutPanel();
            tbLayoutEquipmentList.BackColor = System.Drawing.Color.White;
            tbLayoutEquipmentList.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.Controls.Add(tbLayoutEquipmentList);

            tbLayoutEquipmentList.Location = new System.Drawing.Point(10, 10);
            tbLayoutEquipmentList.AutoScroll = true;
            tbLayoutEquipmentList.Size = new System.Drawing.Size(630, 180);
            tbLayoutEquipmentList.Margin = new Padding(0,0,0,0);
            tbLayoutEquipmentList.Padding = new Padding(0, 0, 0, 0);

            tbLayoutEquipmentList.AutoSize = false;
            tbLayoutEquipmentList.CellBorderStyle = TableLayoutPanelCellBorderStyle.InsetDouble ;

            // Row 0 is the header and sizes to its labels. Equipment rows added later use a fixed
            // height of 40 pixels.
            RowStyle style = new RowStyle();
            style.Height = 100f;
            style.SizeType = SizeType.AutoSize;
            tbLayoutEquipmentList.RowStyles.Add(style);
            #region ---Header Line---
            // In USER mode only the first eight headers and widths are used: Name through Lib plus
            // two unnamed button columns, 600 pixels in all.
            if (GetMode() == Mode.USER)
            {
                iColumnCount = 8;
                lColumnWidth = new List<float>()
                {
                    80f, 80f, 120f, 80f, 80f, 100f, 30f, 30f, 30f, 1f
                };
            }
            for (int iCol = 0; iCol < iColumnCount; iCol++)
            {
                Label label = new Label();
                label.Text = lHeaderText[iCol];
                ColumnStyle clStyle = new ColumnStyle(SizeType.Absolute, lColumnWidth[iCol]);
                tbLayoutEquipmentList.ColumnStyles.Add(clStyle);
                tbLayoutEquipmentList.Controls.Add(label, iCol, 0);
            }
            #endregion
            
            // Rows after the header are appended by PopulateEquipmentList as it places controls.
            tbLayoutEquipmentList.GrowStyle = TableLayoutPanelGrowStyle.AddRows;
        }

        /// <summary>
        /// Hides the save, load and add buttons and sets rows to eight controls. The count is set
        /// after the base call.
        /// </summary>
        public override void DoUserMode()
        {
            this.btnSave.Visible = false;
            this.btnLoad.Visible = false;
            this.btnAddEquipment.Visible = false;

            base.DoUserMode();
            iColumnCount = 8;
        }
        private void PopulateAllEquipments()
        {
            // Removes rows from the bottom up and leaves row 0. The indices assume controls sit in
            // Controls in the order they were added, header first, with each row holding exactly
            // iColumnCount of them. With ten columns and two equipment rows, row 2 removes indices
            // 29 down to 20 and row 1 removes 19 down to 10. Going backwards keeps the lower
            // indices valid while removing.
            for (int iRow = this.tbLayoutEquipmentList.RowStyles.Count - 1; iRow > 0; iRow--)
            {
                if (iRow == 0)
                    continue;

                for (int iCol = iColumnCount - 1; iCol >= 0; iCol--)
                {
                    tbLayoutEquipmentList.Controls.RemoveAt(iRow * iColumnCount + iCol);
                }

                this.tbLayoutEquipmentList.RowStyles.RemoveAt(iRow);
            }

            // The grid is then rebuilt from the table's list, in list order.
            foreach(EquipmentInfo eq in EquipmentTableList.EquipmentList)
            {
                PopulateEquipmentList(eq);
            }
        }

        public void UpdateEquipmentList()
        {
            PopulateAllEquipments();
        }

        private void PopulateEquipmentList(EquipmentInfo oEquipment)
        {         
            // The grid height follows the current app module, less 100 pixels, and is reset each
            // time a row is added.
            tbLayoutEquipmentList.Size = new System.Drawing.Size(tbLayoutEquipmentList.Size.Width, AppFrameWorkHelper.FWCurrentAppModule.GetHeight()-100);
            
            // Taken before this row's style is added, so the header keeps row 0 and the first
            // device goes into row 1.
            int row = tbLayoutEquipmentList.RowStyles.Count;
            if (EquipmentTableList.EquipmentList == null)
                return;
    
            RowStyle style = new RowStyle();
            style.SizeType = SizeType.Absolute;
            style.Height = 40;
            tbLayoutEquipmentList.RowStyles.Add(style);

            Label labelEqName = new Label();
            labelEqName.Location = new System.Drawing.Point(5, 20);
            labelEqName.Text = oEquipment.Name;
            tbLayoutEquipmentList.Controls.Add(labelEqName, 0, row);

            TextBox txtIDBox = new TextBox();
            txtIDBox.Text = oEquipment.ID;
            txtIDBox.Location = new System.Drawing.Point(5, 20);
            txtIDBox.Size = new System.Drawing.Size(500, txtIDBox.Size.Height);
            txtIDBox.ReadOnly = true;
            tbLayoutEquipmentList.Controls.Add(txtIDBox, 1, row);

            // The address is the only editable text cell. Each cell's name is prefixed with the
            // equipment ID, so names differ between rows whose IDs differ.
            ControlObjects.CustFWTextBox addr = new ControlObjects.CustFWTextBox();
            addr.Text = oEquipment.EquipmentAddress;
            addr.Name = oEquipment.ID + "EquipmentAddress";
            addr.Location = new System.Drawing.Point(5, 5);
            tbLayoutEquipmentList.Controls.Add(addr, 2, row);

            ControlObjects.CustFWTextBox Type = new ControlObjects.CustFWTextBox();
            Type.ReadOnly = true;
            Type.Name = oEquipment.ID + "Type";
            Type.Text = oEquipment.EquipmentType;
            Type.Location = new System.Drawing.Point(5, 20);
            tbLayoutEquipmentList.Controls.Add(Type, 3, row);

            // The library picker is created first so the vendor picker can be linked to it before
            // any vendor is selected.
            CustEquipmentListBox listBoxLibs = new CustEquipmentListBox();  
            listBoxLibs.Name = oEquipment.ID + "Lib";
            listBoxLibs.Equipment = oEquipment;
            listBoxLibs.DropDownStyle = ComboBoxStyle.DropDownList;

            CustEquipmentListBox listBoxVendor = new CustEquipmentListBox();
            listBoxVendor.Equipment = oEquipment;
            listBoxVendor.Name = oEquipment.ID + "Vendor";
            listBoxVendor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;

            listBoxVendor.oLinkListBox = listBoxLibs;
            // The handler is attached before SelectedIndex is set to 0, so selecting the first
            // vendor fills the library picker at once. With no vendors, both pickers stay empty.
            listBoxVendor.SelectedIndexChanged += new EventHandler(olistBoxVendors_SelectedIndexChanged);

            /// list of supportive vendors
            if (oEquipment.SupportedVendors != null)
            {
                foreach (string vendor in oEquipment.SupportedVendors)
                {
                    listBoxVendor.Items.Add(vendor);
                }

                if (listBoxVendor.Items.Count > 0)
                {
                    listBoxVendor.SelectedIndex = 0;
                }
            }

            listBoxVendor.Location = new System.Drawing.Point(5, 5);
            tbLayoutEquipmentList.Controls.Add(listBoxVendor, 4, row);

            tbLayoutEquipmentList.Controls.Add(listBoxLibs, 5, row);

            CustEquipmentButton Connectbutton = new CustEquipmentButton();
            Connectbutton.EquipmentObj = oEquipment;
            Connectbutton.Image = global::AppFramworkComponents.Properties.Resources.btnDisconnect; //btnDisconnect;
            Connectbutton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            Connectbutton.SetButtonProperty(oEquipment, ButtonType.ConnectButton, this);
            Connectbutton.Size = new System.Drawing.Size(20, 20);
            tbLayoutEquipmentList.Controls.Add(Connectbutton, 6, row);

            CustEquipmentButton Iobutton = new CustEquipmentButton();
            Iobutton.EquipmentObj = oEquipment;
            Iobutton.Image = global::AppFramworkComponents.Properties.Resources.btnEquipment;
            Iobutton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            Iobutton.SetButtonProperty(oEquipment, ButtonType.EquipmentIOButton, this);
            Iobutton.Size = new System.Drawing.Size(20, 20);
            tbLayoutEquipmentList.Controls.Add(Iobutton, 7, row);


            ////// PMOD MODE
            if (GetMode() == Mode.PMOD)
            {
                #region Make sure that only the super developer can edit the existing instruments
                // Edit and delete appear when the current developer is the super developer, or
                // when the entry's DeveloperKey differs from SuperDeveloperID. Otherwise two blank
                // labels fill columns 8 and 9, so the row still holds ten controls.
                if (GetDeveloperHashKey() == SuperDeveloperID || oEquipment.DeveloperKey != SuperDeveloperID)
                {
                    /////------Edit--------
                    CustEquipmentButton editButton = new CustEquipmentButton();
                    editButton.EquipmentObj = oEquipment;
                    editButton.Image = global::AppFramworkComponents.Properties.Resources.btnEdit;
                    editButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    editButton.Size = new System.Drawing.Size(20, 20);
                    editButton.SetButtonProperty(oEquipment, ButtonType.EditButton, this);
                    tbLayoutEquipmentList.Controls.Add(editButton, 8, row);

                    /////------Delete--------
                    CustEquipmentButton deleteButton = new CustEquipmentButton();
                    deleteButton.EquipmentObj = oEquipment;
                    deleteButton.Image = global::AppFramworkComponents.Properties.Resources.btnDelete;
                    deleteButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    deleteButton.SetButtonProperty(oEquipment, ButtonType.DeleteButton, this);
                    deleteButton.Size = new System.Drawing.Size(20, 20);
                    tbLayoutEquipmentList.Controls.Add(deleteButton, 9, row);
                }
                else
                {
                    Label label = new Label();
                    label.Text = "";
                    Label label1 = new Label();
                    label1.Text = "";
                    tbLayoutEquipmentList.Controls.Add(label, 8, row);
                    tbLayoutEquipmentList.Controls.Add(label1, 9, row);
                }
                #endregion
            }
        }

        private void olistBoxVendors_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Libraries come from the equipment's own SupportedLib, read at the same index as the
            // vendor's place in SupportedVendors. When that list is missing, empty or holds
            // nothing for this vendor, the shared SupportedEquipmentTable is used instead.
            CustEquipmentListBox currBox = (CustEquipmentListBox)sender;

            EquipmentInfo oEquipment = currBox.Equipment;
            string vendorName = currBox.Items[currBox.SelectedIndex].ToString();

            // The linked picker is emptied and shown before the source is chosen, so a previous
            // vendor's libraries never remain.
            currBox.oLinkListBox.Items.Clear();
            currBox.oLinkListBox.Visible = true;

            bool bSupportedLibNull = false;
            if (oEquipment.SupportedLib == null)
            {
                bSupportedLibNull = true;
            }

            if (!bSupportedLibNull)
            {
                if (oEquipment.SupportedLib.Count == 0)
                {
                    bSupportedLibNull = true;
                }
                else
                {
                    int idx = oEquipment.SupportedVendors.IndexOf(vendorName);
                    if (!(oEquipment.SupportedLib[idx].Count > 0))
                    {
                        bSupportedLibNull = true;
                    }
                }
            }

            if (bSupportedLibNull)
            {
                /// use default library
                string systemType = oEquipment.EquipmentType;
                // Any type containing SCOPE, in any letter case, is looked up as Scope, so vendor
                // V1 with type Oscilloscope uses key V1Scope.
                if (oEquipment.EquipmentType.ToUpper().Contains("SCOPE"))
                {
                    systemType = "Scope";
                }

                // When the default table has no entry for the key, the library picker is hidden
                // rather than left empty.
                if (!Equipment.SupportedEquipmentTable.ContainsKey(vendorName + systemType))
                {
                    currBox.oLinkListBox.Visible = false;
                    return;
                }
                else
                {
                    foreach (string lib in Equipment.SupportedEquipmentTable[vendorName + systemType])
                    {
                        currBox.oLinkListBox.Items.Add(lib);
                    }
                }
                currBox.oLinkListBox.SelectedIndex = 0; 
            }
            else
            {
                int idx = oEquipment.SupportedVendors.IndexOf(vendorName);
                List<string> selectedLibs = oEquipment.SupportedLib[idx];

                foreach (string Lib in selectedLibs)
                {
                    currBox.oLinkListBox.Items.Add(Lib);
                }
                currBox.oLinkListBox.SelectedIndex = 0;
            }
        }

        public override void SavePanel()
        {
            XmlEncription xmlEncrypt = new XmlEncription();

            // Saving as the super developer stamps every entry with that key, which in PMOD mode
            // hides edit and delete from other developers. Saving under any other key leaves the
            // stored keys unchanged. The file is written either way.
            if (GetDeveloperHashKey() == SuperDeveloperID)
            {
                if (this.EquipmentTableList != null)
                {
                     if (EquipmentTableList.EquipmentList != null)
                    {
                        for (int idx = 0; idx < EquipmentTableList.EquipmentList.Count; idx++)
                        {
                            EquipmentTableList.EquipmentList[idx].DeveloperKey = SuperDeveloperID;
                        }
                    }
                }
            }
            xmlEncrypt.Serialize(EquipmentTableList, AppFrameWorkHelper.GetAppConfigPath() + "\\DeviceList.xml");
        }
       
        private void btnSave_Click(object sender, EventArgs e)
        {
            SavePanel();
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
           LoadTemplate(AppFrameWorkHelper.GetAppConfigPath()+"\\DeviceList.xml");
        }
        private void LoadTemplate(string strPath)
        {
            // Either the plain file or the one with the ".BRIVATRACrypt" suffix is accepted, and
            // the deserializer is given the base path. If neither exists, nothing changes.
            if (System.IO.File.Exists(strPath) || System.IO.File.Exists(strPath + ".BRIVATRACrypt"))
            {
                XmlEncription xmlEncrypt = new XmlEncription();
                // The loaded table replaces both the panel's reference and the helper's, so
                // GetEquipmentTable and the helper then return the same new object.
                EquipmentTableList = (xmlEncrypt.DeSerialize(strPath, typeof(EquimentTable))) as EquimentTable;
                AppFrameWorkHelper.EquipmentTable = EquipmentTableList;

                // Every row is rebuilt from the loaded list, replacing the rows shown before.
                UpdateEquipmentList();
            }
        }

        private void PanelEquipmentSetup_Load(object sender, EventArgs e)
        {

        }
    }
}
