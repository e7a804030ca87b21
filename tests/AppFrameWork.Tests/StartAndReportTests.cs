using System.Collections.Generic;
using System.IO;
using AppFrameWork;
using AppFramworkComponents;
using CalibLibrary.SysData.VDPWR2_0.Baseboard;
using Xunit;

public class StartAndReportTests
{
    [Fact]
    public void DamagedConfigurationFileIsRefused()
    {
        string path = Path.Combine(Path.GetDirectoryName(typeof(StaticJsonHelper).Assembly.Location), "appconfiguration.bin");
        File.WriteAllBytes(path, new byte[] { 1, 2, 3, 4, 5 });
        try
        {
            Assert.Throws<AppConfigurationException>(() => StaticJsonHelper.ReadBinaryFile());
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void ModuleWithoutLicenceIsRefused()
    {
        List<ModuleInfo> modules = new List<ModuleInfo>();
        BRIVATRALicenseManager manager = new BRIVATRALicenseManager();
        manager.Initialize(ref modules);
        Assert.Equal(-1, manager.GetLicenseStatus("USBPD_TEST"));
    }

    [Fact]
    public void PdfReportIsWritten()
    {
        string path = Path.Combine(Path.GetTempPath(), "report_test.pdf");
        ReportModule_PDF pdf = new ReportModule_PDF();
        pdf.Add_SubTitle("Test Summary");
        pdf.Add_ParameterValuePair("Result", "PASS");
        Assert.True(pdf.SaveReportToFile(path));
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(path), 0, 4));
    }

    [Fact]
    public void FramImageWithBadHeaderOrLengthIsRejected()
    {
        VdpwrSystemData sysData = new VdpwrSystemData();
        Assert.False(sysData.LoadData(new byte[] { 0x0B, 0x0A, 0x06, 0x00, 0, 0 }));
        Assert.False(sysData.LoadData(new byte[] { 0x0A, 0x0A, 0x09, 0x00, 0, 0 }));
        Assert.False(sysData.IsDataLoaded);
    }
}
