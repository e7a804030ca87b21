/*
 * Names four button roles: delete, edit, connect and equipment IO.
 */
using System.Windows.Forms;

namespace AppFramworkComponents.TestEquipmentObj
{
    public enum ButtonType
    {
        DeleteButton,
        EditButton,
        ConnectButton,
        EquipmentIOButton
    }
}
