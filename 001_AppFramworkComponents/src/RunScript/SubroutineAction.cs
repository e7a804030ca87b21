/*
 * Enumerates subroutine actions, including NONE and a single-step run. Values follow declaration
 * order from 0, so inserting a member shifts all later ones.
 */
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;
using AppFramworkComponents;
using System.Drawing.Imaging;
using Path = System.IO.Path;
using System.CodeDom.Compiler;
using AppFramworkComponents.TestEquipmentObj;

namespace RunScript
{
    public enum SubroutineAction
    {
        EDIT,
        VIEW,
        NEW,
        NONE,
        RUN_SINGESTEP,
        RUN,
        UNPACK
    }
}
