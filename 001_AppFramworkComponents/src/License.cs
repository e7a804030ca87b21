/*
 * Defines license kinds and lock kinds. LicenseLock values are distinct powers of two (1, 2, 4,
 * 8), so they can be combined bitwise.
 */
using System.Management;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Security.Principal;
using System.Windows.Forms;

namespace AppFramworkComponents
{
    public enum LicenseType
    {
        /// <summary>
        /// Explicit values run 0 to 5, with EXPIRED placed between EVAL and the developer kinds.
        /// </summary>
        DEMO = 0,
        EVAL = 1,
        PERM = 2,
        EXPIRED = 3,
        DEMO_DEVELOPER = 4,
        PERM_DEVELOPER = 5
    }

    public enum LicenseLock
    {
        SYSTEM = 1,
        USB = 2,
        INST = 4,
        VOLATILE = 8
    }
}
