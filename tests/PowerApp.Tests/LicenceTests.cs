using System.Collections.Generic;
using AppFrameWork;
using AppFramworkComponents;
using Microsoft.Win32;
using Xunit;

// The tests share the framework host and the licence manager: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Start-up licence read of the desktop program, in the window's order: its module is registered with the
// module manager, the licence manager reads the licence, and a licence that is EXPIRED keeps the Basic tier.
public class LicenceTests
{
    [Fact]
    public void ProLicenceWithTheTrialOverIsExpired()
    {
        if (FWAppObj.FWHost == null)
            FWAppObj.FWHost = new Host("", false);
        const string name = "BRIVATRA_Power_Test_App_PRO";
        var first = new List<ModuleInfo> { new ModuleInfo(name, "", "", "", true) };
        new BRIVATRALicenseManager().Initialize(ref first); // writes the trial values when there are none
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CLASSES\.lak9\OpenWithProgids", true))
            foreach (string value in key.GetValueNames())
                if (value.StartsWith("AppX")) key.DeleteValue(value);

        var minfo = new ModuleInfo(name, "Northwind Power Suite Pro", "", "3.2.100387", true);
        AppFrameWorkHelper.moduleManager.Modules.Add(minfo);
        var mdlist = new List<ModuleInfo> { minfo };
        AppFrameWorkHelper.LicenseManager.Initialize(ref mdlist);
        Assert.Equal((int)LicenseType.EXPIRED, AppFrameWorkHelper.moduleManager.GetLicenseStatus(name));
    }
}
