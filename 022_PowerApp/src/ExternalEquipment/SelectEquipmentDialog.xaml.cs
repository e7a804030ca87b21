/*
 * Modal window that lets the user pick one equipment entry from a combo box and reports the choice
 * through DialogResult and EquipmentIDSelected.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PowerApp.ExternalEquipment
{
    /// <summary>
    /// SelectEquipmentDialog.xaml 的互動邏輯
    /// </summary>
    public partial class SelectEquipmentDialog : Window
    {
        public SelectEquipmentDialog()
        {
            InitializeComponent();
        }

        public string EquipmentIDSelected
        {
            get {
                string strEquipmentItem = cboxEquipmentSelect.SelectedItem as string;
                // Items are strings whose second space-separated word is returned as the ID, e.g.
                // "PD_PWR 3" yields "3".
                string[] arrEquipmentItems = strEquipmentItem.Split(' ');
                return arrEquipmentItems[1];
            }
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return this value.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
