using System.Collections.Generic;
using AppFrameWork;

namespace C2BrowserApp.Helpers
{
    /// <summary>
    /// Holds one flag per OptionsPanel value, starting empty.
    /// </summary>
    public class OptionPanelSelection
    {
        /// <summary>
        /// Which Build in Test Panel Items exist in Solution.
        /// This information might be requested by client side calls
        /// </summary>
        public Dictionary<OptionsPanel, bool> DictPanelItems = null;

        public OptionPanelSelection()
        {
            // Created here so callers can add entries without a null check.
            DictPanelItems = new Dictionary<OptionsPanel, bool>();
        }
    }
}
