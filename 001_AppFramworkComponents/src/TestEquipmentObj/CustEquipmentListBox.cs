/*
 * List box based on CustFWListBox that also carries one equipment entry and a reference to another
 * list box.
 */
using System.Windows.Forms;
using DevComponents.DotNetBar;
using AppFramworkComponents.ControlObjects;
using AppFramworkComponents.Properties;

namespace AppFramworkComponents.TestEquipmentObj
{
    public class CustEquipmentListBox : CustFWListBox
    {
        public CustFWListBox oLinkListBox;

        public EquipmentInfo Equipment { get; set; }

    }

}
