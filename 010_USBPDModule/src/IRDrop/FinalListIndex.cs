/*
 * Names eleven indexes with implicit values from 0 (VOLTAGE) to 10 (IMP_DIFF), so inserting or
 * reordering members shifts every later value.
 */
using System.Windows.Forms;
using DevComponents.DotNetBar;
using NorveVo;
using BeltaRex;

namespace USB_PDModule.IRDrop
{
    internal enum FinalListIndex
    {
        VOLTAGE,
        SETCURRENT,
        OBCURRENT,
        IRVOLTAGESET,
        IRCURRENTSET,
        PA_CURRENT,
        PB_CURRENT,
        PA_VOLTAGE,
        PB_VOLTAGE,
        PA_PB_VOLTAGE,
        IMP_DIFF
    }

}
