/*
 * Default IFWControlImpl whose click handler does nothing and returns an empty string.
 */
using System.Windows.Forms;

namespace AppFramworkComponents.ControlObjects
{
    public class FWControlWrapper: IFWControlImpl
    {

        public virtual string RunOnClick()
        {
            return "";
        }

    }
}
