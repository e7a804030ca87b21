/*
 * Stands in as a module that does nothing. It has no panels, each ICompModule query returns null,
 * each bool method returns true, and the license state is always permanent. UnLoadProperties and
 * GenerateModuleDocks are empty.
 */
using AppFrameWork;
using System.Collections.Generic;
using System.Drawing;
namespace AppFramworkComponents
{
    public class DummyModule : BaseBRIVATRAModule, ICompModule
    {
        /// <summary>
        /// Panels starts as an empty list rather than null, and PanelCount is 0, so code that loops
        /// over the panels sees nothing.
        /// </summary>
        public DummyModule()
        {
            AppLicenseName = "NO_APP";
            AppDisplayName = "";
            License = LicenseType.PERM;
            PanelCount = 0;
            Panels = new List<IAppPanel>();
            AppVersion = "";
            AppDataFolder = "";
        }

        /// <summary>
        /// Both GetPanel overloads return null for any argument, so callers must check the result.
        /// </summary>
        IAppPanel ICompModule.GetPanel(string name)
        {
            return null;
        }

        IAppPanel ICompModule.GetPanel(PanelType pType)
        {
            return null;
        }

        List<Color> ICompModule.UpdateBusdiagramColor()
        {
            return null;
        }
        bool ICompModule.CheckLicense()
        {
            return true;
        }

        bool ICompModule.WorkerMethod()
        {
            return true;
        }
        bool ICompModule.UnLoad()
        {
            return true;
        }

        bool ICompModule.PrepareExecute()
        {
            return true;
        }
        LicenseType ICompModule.LicenseState()
        {
            return LicenseType.PERM;
        }

        bool ICompModule.UpdateProperties()
        {
            return true;
        }

        bool ICompModule.UpdateUI()
        {
            return true;
        }
        public void UnLoadProperties()
        {
        }

        public void GenerateModuleDocks()
        {
        }
    }
}
