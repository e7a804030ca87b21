/*
 * Declares one member, RunOnClick, which hands a string back to its caller.
 */
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Path = System.IO.Path;

namespace AppFramworkComponents.ControlObjects
{
    public interface IFWControlImpl
    {
        string RunOnClick();
    }
}
