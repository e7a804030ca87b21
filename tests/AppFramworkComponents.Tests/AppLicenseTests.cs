using System;
using Microsoft.Win32;
using AppFrameWork;
using Xunit;

// The tests share the framework state (host, paths, test tree): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppLicenseTests
{
    const string SecurityKey = @"SOFTWARE\CLASSES\.lak9\OpenWithProgids";

    [Fact]
    public void OnlyOneOfTheTwoRegistryValuesGivesExpired()
    {
        string name = "TestApp" + Guid.NewGuid().ToString("N").Substring(0, 8);
        // First start: neither value exists, the licence starts as DEMO and writes both.
        Assert.Equal(LicenseType.DEMO, new AppLicense("BOARD", name).License);

        // Remove the values under the security key only; the licence key keeps its value.
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SecurityKey, true))
        {
            int removed = 0;
            foreach (string value in key.GetValueNames())
            {
                if (value.StartsWith("AppX")) { key.DeleteValue(value); removed++; }
            }
            Assert.True(removed > 0);
        }

        Assert.Equal(LicenseType.EXPIRED, new AppLicense("BOARD", name).License);
    }
}
