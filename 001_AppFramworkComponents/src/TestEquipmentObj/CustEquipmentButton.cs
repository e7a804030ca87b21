/*
 * Button that acts on one equipment entry according to its ButtonType. It can edit the entry
 * through a dialog, delete it from the panel's equipment table, connect to the device and show the
 * result as its image, or open an I/O command window. SetButtonProperty must run before the first
 * click, because OnClick uses the equipment, panel and table it stores. Edit and delete refresh
 * the owning panel's list afterwards. The I/O path shares the static FormIOCommand.lCommandForm
 * list with every button, so it reuses a visible window for the same equipment ID instead of
 * opening another.
 */
using AppFramworkComponents.Properties;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AppFramworkComponents.TestEquipmentObj
{
    public class CustEquipmentButton : Button
    {
        public EquipmentInfo EquipmentObj;
        public ButtonType ButtonType;
        private PanelEquipmentSetup PanelEquipment;
        private EquimentTable EquipmentTable;


        /// <summary>
        /// Set the equipment, the button type and the panel of this button
        /// </summary>
        /// <param name="oEquipment"></param>
        /// <param name="oButtonType"></param>
        /// <param name="oPanel"></param>
        public void SetButtonProperty(EquipmentInfo oEquipment, ButtonType oButtonType, PanelEquipmentSetup oPanel)
        {
            this.EquipmentObj = oEquipment;
            this.ButtonType = oButtonType;
            this.PanelEquipment = oPanel;
            // Caches the panel's table when the properties are set, so oPanel must not be null.
            this.EquipmentTable = oPanel.GetEquipmentTable();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            // The type checks are separate ifs rather than else-ifs, but a button holds one
            // ButtonType, so only one branch runs per click.
            if (ButtonType == ButtonType.EditButton)
            {
                
                var dlg = new DlgAddEquipment();
                dlg.InitializeDialogByEquipmentObj(EquipmentObj);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Passing the field by ref lets the dialog write into or replace this button's
                    // EquipmentObj; on Cancel the entry is left unchanged.
                    dlg.UpdateEquipmentObjFromDialog(ref EquipmentObj);
                }

                // The panel list is refreshed whether or not the dialog was confirmed.
                PanelEquipment.UpdateEquipmentList();
            }
            if (ButtonType == ButtonType.DeleteButton)
            {
                EquipmentTable.RemoveEquipment(EquipmentObj);
                PanelEquipment.UpdateEquipmentList();
            }
            if (ButtonType == ButtonType.ConnectButton)
            {
                // The device is looked up by the entry's ID on every click; a failed Connect shows
                // the disconnect image without checking the device.
                var ret = Equipment.GetEquipment(EquipmentObj.ID).Connect();


                if (ret == true)
                {
                    try
                    {
                        // Only a true CheckDevice shows the connect image; an exception here keeps
                        // the previous image and shows an error message instead.
                        var oDevice = Equipment.GetEquipment(EquipmentObj.ID).CheckDevice();
                        if (oDevice == true)
                        {
                            this.Image = AppFramworkComponents.Properties.Resources.btnConnect;
                        }
                        else
                        {
                            this.Image = AppFramworkComponents.Properties.Resources.btnDisconnect;
                        }
                    }
                    catch (Exception)
                    {
                        AppFrameWork.FWAppObj.FWHost.ShowMessage("Error in establising connection with Equipment", "Error", "OK");
                    }
                }
                else
                {
                    this.Image = AppFramworkComponents.Properties.Resources.btnDisconnect;
                }
            }
            if (ButtonType == ButtonType.EquipmentIOButton)
            {
                var strVendor = EquipmentObj.SupportedVendors[0];
                var ID = EquipmentObj.ID;
                // The window list is static and shared by all buttons, and it is created on first
                // use.
                if (FormIOCommand.lCommandForm == null)
                {
                    FormIOCommand.lCommandForm = new List<FormIOCommand>();
                }
                var bFormIFound = false;
                foreach (var EachForm in FormIOCommand.lCommandForm)
                {
                    if (EachForm.EquipmentID == EquipmentObj.ID)
                    {
                        if (EachForm.Visible == true)
                        {
                            EachForm.Activate();
                            bFormIFound = true;
                        }
                        else
                        {
                            // A hidden window for this ID is dropped from the list. The break that
                            // follows ends the loop right after the removal, so the enumerator
                            // never moves over the changed list, and a new window is then opened
                            // below.
                            FormIOCommand.lCommandForm.Remove(EachForm);
                        }
                        break;
                    }
                }
                if (bFormIFound == false)
                {
                    var CommandForm = new FormIOCommand();
                    //Set Equipment Name
                    CommandForm.EquipmentID = EquipmentObj.ID;

                    CommandForm.Show();
                    FormIOCommand.lCommandForm.Add(CommandForm);
                }
            }
        }
    }
}
