/*
 * Edits one EquipmentInfo: name, ID, address, type, a list of vendors, and a list of library names
 * for each vendor. The working state is EquipmentMap, keyed by vendor name, which
 * OnVendorListChanged keeps in step with listBoxAdded, filling missing vendors with default
 * libraries from Equipment.SupportedEquipmentTable. The flag bVendorListChanged keeps
 * cbVendor_SelectedIndexChanged from refilling the library box while the code rebuilds it itself.
 * A caller constructs the dialog, may call InitializeDialogByEquipmentObj, and after OK reads
 * EquipmentInfoObj, which UpdateEquipmentObjFromDialog fills with parallel lists SupportedVendors
 * and SupportedLib.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

using AppFrameWork;
namespace AppFramworkComponents.TestEquipmentObj
{
    public partial class DlgAddEquipment : Form
    {
        /// <summary>
        /// A removed vendor goes back to the selection list only if its name is in this list; any
        /// other name, such as one typed under Other, is dropped.
        /// </summary>
        public List<string> VendorSupported = new List<string>() { "Tektronix", "Agilent", "Other" };
        /// <summary>
        /// Filled by btnOK_Click; the caller reads it once the dialog has closed.
        /// </summary>
        public EquipmentInfo  EquipmentInfoObj = new EquipmentInfo();
        /// <summary>
        /// Vendor name to the library names chosen for it; btnAddLib_Click and btnRemoveLib_Click
        /// edit these lists in place.
        /// </summary>
        public Dictionary<string, List<string>> EquipmentMap = new Dictionary<string, List<string>>();
        /// <summary>
        /// True while the code rebuilds cbVendor or listBoxAddLib, so the selection handler does
        /// not refill the box a second time.
        /// </summary>
        bool bVendorListChanged = false;
        /// <summary>
        /// Tells OnVendorListChanged to discard EquipmentMap, so defaults are reloaded for the new
        /// type.
        /// </summary>
        bool bEquipmentTypeChanged = false;
        public DlgAddEquipment()
        {
            InitializeComponent();
            // This raises comboType_SelectedIndexChanged; listBoxAdded is still empty, so the
            // rebuild only clears the vendor controls and the map.
            comboType.SelectedIndex = 0;
            PopulateAllAvailableLibraryList();
        }
        /// <summary>
        /// Call before showing the dialog. A type that is not in the combo, such as "PowerMeter",
        /// selects "Other" and goes into txtCustomType.
        /// </summary>
        public void InitializeDialogByEquipmentObj(EquipmentInfo oEquipment)
        {
            txtEquipmentName.Text = oEquipment.Name;
            txtEquipmentID.Text = oEquipment.ID;
            txtAddress.Text = oEquipment.EquipmentAddress;
            if (comboType.Items.IndexOf(oEquipment.EquipmentType) != -1)
            {
                comboType.SelectedIndex =
                    comboType.Items.IndexOf(oEquipment.EquipmentType);
            }
            else
            {
                comboType.SelectedIndex =
                    comboType.Items.IndexOf("Other");
                txtCustomType.Text = oEquipment.EquipmentType;
            }
            if (oEquipment.SupportedVendors != null)
            {
                for (int i = 0; i < oEquipment.SupportedVendors.Count; i++)
                {
                    // "Other" entries never reach listBoxAdded; a listed vendor is taken out of
                    // the selection list so it cannot be added twice.
                    if (oEquipment.SupportedVendors[i] == "Other")
                        continue;
                    listBoxAdded.Items.Add(oEquipment.SupportedVendors[i]);
                    if (listBoxEquipmentSelection.Items.IndexOf(oEquipment.SupportedVendors[i]) != -1)
                        listBoxEquipmentSelection.Items.Remove(oEquipment.SupportedVendors[i]);
                }
            }
            // The map is loaded first, so the rebuild that follows keeps the stored libraries and
            // seeds defaults only for vendors missing from it.
            UpdateSupportedLibControls(oEquipment);
            OnVendorListChanged();
        }


        /// <summary>
        /// Rebuilds EquipmentMap by pairing SupportedVendors[i] with SupportedLib[i]: vendors
        /// [Tektronix, Agilent] with libs [[A], [B, C]] give Tektronix to [A] and Agilent to [B,
        /// C]. A null object, null vendors or an empty SupportedLib changes nothing; unequal counts
        /// show a message and keep the old map. A vendor listed twice makes Dictionary.Add throw.
        /// </summary>
        public void UpdateSupportedLibControls(EquipmentInfo oEquipment)
        {
            if (oEquipment != null)
            {
                if (oEquipment.SupportedVendors != null)
                {
                    if (oEquipment.SupportedLib.Count != 0)
                    {
                        if (oEquipment.SupportedVendors.Count == oEquipment.SupportedLib.Count)
                        {
                            EquipmentMap = new Dictionary<string, List<string>>();
                            for (int i = 0; i < oEquipment.SupportedVendors.Count; i++)
                            {
                                EquipmentMap.Add(oEquipment.SupportedVendors[i], new List<string>());

                                // Each list is copied, so edits in the dialog do not touch the
                                // lists of oEquipment.
                                foreach (string sLib in oEquipment.SupportedLib[i])
                                {
                                    EquipmentMap[oEquipment.SupportedVendors[i]].Add(sLib);
                                }
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Error: vendor list not equal to supported lib list.");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clearing first lets repeated calls run without duplicating entries.
        /// </summary>
        public void PopulateAllAvailableLibraryList()
        {
            listBoxSupportedLib.Items.Clear();
            foreach (string stype in Equipment.EquipmentDictionary.Keys)
            {
                listBoxSupportedLib.Items.Add(stype);
            }
        }
        /// <summary>
        /// SupportedLib is rebuilt to match SupportedVendors index by index: one empty list per
        /// vendor, then each map entry is appended at the index of its vendor. With listBoxAdded
        /// [Tektronix, Agilent] and a map holding only Agilent to [X], the result is [[], [X]]. Map
        /// keys with no matching vendor are dropped, and an empty map leaves SupportedLib as it
        /// was.
        /// </summary>
        public void UpdateEquipmentObjFromDialog(ref EquipmentInfo EquipmentInfoObj)
        {
            EquipmentInfoObj.EquipmentAddress = txtAddress.Text;
            EquipmentInfoObj.ID = txtEquipmentID.Text;
            EquipmentInfoObj.Name = txtEquipmentName.Text;
            EquipmentInfoObj.EquipmentType = comboType.Items[comboType.SelectedIndex].ToString();
            // A blank custom type keeps "Other" as the type; a non-blank one is stored untrimmed.
            if (comboType.Items[comboType.SelectedIndex].ToString() == "Other")
            {
                if (txtCustomType.Text.Trim() != "")
                {
                    EquipmentInfoObj.EquipmentType = txtCustomType.Text;
                }
            }
            if (EquipmentInfoObj.SupportedVendors == null)
            {
                EquipmentInfoObj.SupportedVendors = new List<string>();
            }

            // Vendors come only from listBoxAdded, whatever the object held before.
            EquipmentInfoObj.SupportedVendors.Clear();

            foreach (string s in listBoxAdded.Items)
            {
                EquipmentInfoObj.SupportedVendors.Add(s);
            }

            if (EquipmentMap != null)
            {
                if (EquipmentMap.Count != 0)
                {
                    EquipmentInfoObj.SupportedLib = new List<List<string>>();
                    for (int i = 0; i < EquipmentInfoObj.SupportedVendors.Count; i++)
                    {
                        EquipmentInfoObj.SupportedLib.Add(new List<string>());
                    }
                    foreach (string svendor in EquipmentMap.Keys)
                    {
                        List<string> vendorLib = EquipmentMap[svendor];
                        if (vendorLib != null)
                        {
                            for (int j = 0; j < EquipmentInfoObj.SupportedVendors.Count; j++)
                            {
                                if (EquipmentInfoObj.SupportedVendors[j] == svendor)
                                {
                                    foreach (string slibitem in vendorLib)
                                    {
                                        EquipmentInfoObj.SupportedLib[j].Add(slibitem);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// btnOK also carries DialogResult.OK, so this copy runs as the dialog closes with OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            UpdateEquipmentObjFromDialog(ref EquipmentInfoObj);
        }

        private void DlgAddEquipment_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The "Other" entry takes the trimmed name from txtOtherVendor and stays in the selection
        /// list, so several custom vendors can be added; a blank name shows a message and adds
        /// nothing. A known vendor moves from the selection list into listBoxAdded.
        /// </summary>
        private void btnAddEquipment_Click(object sender, EventArgs e)
        {
            if (listBoxEquipmentSelection.SelectedIndex == -1)
                return;
            if (listBoxEquipmentSelection.Items[listBoxEquipmentSelection.SelectedIndex].ToString() == "Other")
            {
                string sVendorName = txtOtherVendor.Text;
                if (sVendorName.Trim() == "")
                {
                    FWAppObj.FWHost.ShowMessage("Please give a name to vendor to add this item", "Other", "OK");
                    return;
                }
                if (!listBoxAdded.Items.Contains(sVendorName.Trim()))
                    listBoxAdded.Items.Add(sVendorName.Trim());
            }
            else
            {
                if (listBoxAdded.Items.Contains(listBoxEquipmentSelection.Items[listBoxEquipmentSelection.SelectedIndex]))
                    return;
                listBoxAdded.Items.Add(listBoxEquipmentSelection.Items[listBoxEquipmentSelection.SelectedIndex]);
                listBoxEquipmentSelection.Items.Remove(listBoxEquipmentSelection.Items[listBoxEquipmentSelection.SelectedIndex]);
            }

            // Refreshes cbVendor and seeds the default libraries for the vendor just added.
            OnVendorListChanged();
        }

        /// <summary>
        /// Rebuilds cbVendor from listBoxAdded and adds a map entry for each vendor that has none.
        /// Existing entries survive unless the type changed, in which case the whole map is cleared
        /// first. The method ends by selecting the first vendor and listing its libraries.
        /// </summary>
        void OnVendorListChanged()
        {
            // Set before items are cleared and SelectedIndex is set below, so the handler does not
            // refill listBoxAdd while this method fills it.
            bVendorListChanged = true;
            cbVendor.Items.Clear();
            if(bEquipmentTypeChanged)
                EquipmentMap.Clear();
            listBoxAddLib.Items.Clear();

            for (int i = 0; i < listBoxAdded.Items.Count; i++)
            {
                cbVendor.Items.Add(listBoxAdded.Items[i]);

                List<string> defaultLibList = new List<string>();
                // The lookup key is the vendor name joined to the combo text, with Oscilloscope
                // shortened to "Scope": Tektronix with Oscilloscope gives "TektronixScope". Under
                // Other the combo text is used, not txtCustomType.
                string sequipmenttype = comboType.Text;
                if (comboType.Text.ToUpper() == "OSCILLOSCOPE")
                {
                    sequipmenttype = "Scope";
                }
                string reftablename = listBoxAdded.Items[i].ToString() + sequipmenttype;
                if (Equipment.SupportedEquipmentTable.ContainsKey(reftablename))
                {
                    List<string> liblist = Equipment.SupportedEquipmentTable[reftablename];
                    List<string> foundlib = null;
                    // A key present with a null value means the single default library "Standard";
                    // a key that is absent gives an empty list below.
                    if (liblist == null)
                    {
                        foundlib = new List<string>();
                        foundlib.Add("Standard");
                    }
                    else
                    {
                        // Copied so later edits to the map do not change the shared table.
                        foundlib = new List<string>();
                        foreach (string slib in liblist)
                        {
                            foundlib.Add(slib);
                        }
                    }
                    if (!EquipmentMap.ContainsKey(listBoxAdded.Items[i].ToString()))
                    {
                        EquipmentMap.Add(listBoxAdded.Items[i].ToString(), foundlib);
                    }
                }
                else
                {
                    List<string> foundlib = new List<string>();
                    if (!EquipmentMap.ContainsKey(listBoxAdded.Items[i].ToString()))
                    {
                        EquipmentMap.Add(listBoxAdded.Items[i].ToString(), foundlib);
                    }
                }
            }
            if (cbVendor.Items.Count > 0)
            {
                cbVendor.SelectedIndex = 0;
                if (EquipmentMap.ContainsKey(cbVendor.Items[cbVendor.SelectedIndex].ToString()))
                {
                    List<string> sLibList = EquipmentMap[cbVendor.Items[cbVendor.SelectedIndex].ToString()];
                    foreach (string svendor in sLibList)
                    {
                        listBoxAddLib.Items.Add(svendor);
                    }
                }
            }
            bVendorListChanged = false;
            bEquipmentTypeChanged = false;
        }

        /// <summary>
        /// Removes the selected vendor from the map and from listBoxAdded. If its name is already
        /// in the selection list, the map entry is still removed but the vendor stays in
        /// listBoxAdded.
        /// </summary>
        private void btnRemoveEquipment_Click(object sender, EventArgs e)
        {
            if (listBoxAdded.SelectedIndex == -1)
                return;
            string svendor = listBoxAdded.Items[listBoxAdded.SelectedIndex].ToString();
            if (EquipmentMap.ContainsKey(svendor))
            {
                EquipmentMap.Remove(svendor);
            }
            if (!listBoxEquipmentSelection.Items.Contains(listBoxAdded.Items[listBoxAdded.SelectedIndex]))
            {
                if (VendorSupported.Contains(listBoxAdded.Items[listBoxAdded.SelectedIndex].ToString()))
                    listBoxEquipmentSelection.Items.Add(listBoxAdded.Items[listBoxAdded.SelectedIndex]);
                listBoxAdded.Items.Remove(listBoxAdded.Items[listBoxAdded.SelectedIndex]);
            }
            // This removes the vendor from cbVendor only if it is the selected one, because only
            // that name is checked against the map.
            RearrangeAddLibBox();
        }

        private void listBoxAdded_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Shows the libraries of the vendor the user picks; skipped while a rebuild sets the
        /// selection.
        /// </summary>
        private void cbVendor_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (bVendorListChanged)
                return;

            if (cbVendor.Items.Count > 0 && cbVendor.SelectedIndex != -1)
            {
                listBoxAddLib.Items.Clear();

                if (EquipmentMap.ContainsKey(cbVendor.Text))
                {
                    List<string> sLibList = EquipmentMap[cbVendor.Text];
                    if (sLibList != null)
                    {
                        foreach (string svendor in sLibList)
                        {
                            listBoxAddLib.Items.Add(svendor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changing the type replaces every vendor's libraries with the defaults for the new type,
        /// so choices made by hand are lost.
        /// </summary>
        private void comboType_SelectedIndexChanged(object sender, EventArgs e)
        {
            bEquipmentTypeChanged = true;
            OnVendorListChanged();
            bEquipmentTypeChanged = false;
        }

        /// <summary>
        /// Adds the selected library to the current vendor's list; a name already there, or a
        /// vendor with no map entry, changes nothing.
        /// </summary>
        private void btnAddLib_Click(object sender, EventArgs e)
        {
            if (cbVendor.SelectedIndex == -1)
                return;
            if (listBoxSupportedLib.SelectedIndex == -1)
                return;
            string sLib = listBoxSupportedLib.Items[listBoxSupportedLib.SelectedIndex].ToString();
            string svendor = cbVendor.Text;
            if (EquipmentMap.ContainsKey(svendor))
            {
                List<string> vendorLibs = EquipmentMap[svendor];
                if (vendorLibs.IndexOf(sLib) == -1)
                {
                    vendorLibs.Add(sLib);
                }
            }
            RearrangeAddLibBox();
        }

        /// <summary>
        /// Refills listBoxAddLib from the map for the selected vendor. If that vendor has no entry,
        /// it is removed from cbVendor and the first remaining vendor is tried; each call removes
        /// one vendor, so the recursion ends.
        /// </summary>
        public void RearrangeAddLibBox()
        {
            bVendorListChanged = true;
            if (cbVendor.SelectedIndex == -1)
                return;
            listBoxAddLib.Items.Clear();
            string sVendor = cbVendor.Text;
            if (EquipmentMap.ContainsKey(sVendor))
            {
                List<string> vendorLibs = EquipmentMap[sVendor];
                foreach (string s in vendorLibs)
                {
                    listBoxAddLib.Items.Add(s);
                }
            }
            else
            {
                cbVendor.Items.Remove(sVendor);
                if (cbVendor.Items.Count > 0)
                {
                    cbVendor.SelectedIndex = 0;
                    RearrangeAddLibBox();
                }
                else
                {
                    // With no vendors left, both the combo text and the library box are emptied.
                    cbVendor.Text = "";
                    listBoxAddLib.Items.Clear();
                }
            }
            bVendorListChanged = false;
        }

        /// <summary>
        /// Removes the selected library from the current vendor's list in the map, then redraws the
        /// library box from that list.
        /// </summary>
        private void btnRemoveLib_Click(object sender, EventArgs e)
        {
            if (cbVendor.SelectedIndex == -1)
                return;
            if (listBoxAddLib.SelectedIndex == -1)
                return;
            string sLib = listBoxAddLib.Items[listBoxAddLib.SelectedIndex].ToString();
            string svendor = cbVendor.Text;
            if (EquipmentMap.ContainsKey(svendor))
            {
                List<string> vendorLibs = EquipmentMap[svendor];
                if (vendorLibs.IndexOf(sLib) != -1)
                {
                    vendorLibs.Remove(sLib);
                }
            }
            RearrangeAddLibBox();
        }


    }
}
