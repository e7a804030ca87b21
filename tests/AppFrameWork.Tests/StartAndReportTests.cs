using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using AppFrameWork;
using CalibLibrary.SysData.VDPWR2_0.Baseboard;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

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
    public void HostStartsWithDataRootDebugLogAndPropertyFile()
    {
        // appconfiguration.bin as StaticJsonHelper reads it: AES, zero key and IV, over the JSON.
        string json = "{'ApplicationMode':'C2Gen2','ApplicationData':{'C2Gen2':{'AppDataFolder':'C2Gen2\\\\','AppDisplayName':'C2','TempReportPath':'Report\\\\TempReport'}}}";
        string path = Path.Combine(Path.GetDirectoryName(typeof(StaticJsonHelper).Assembly.Location), "appconfiguration.bin");
        using (Aes aes = Aes.Create())
        {
            aes.Key = new byte[16];
            aes.IV = new byte[16];
            byte[] plain = System.Text.Encoding.UTF8.GetBytes(json);
            File.WriteAllBytes(path, aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
        }
        Environment.SetEnvironmentVariable("HOMEDRIVE", "./");
        try
        {
            Host host = FWAppObj.FWHost = new Host();
            Assert.Equal(AppType.C2Gen2, host.ApplicationType);
            host.WriteToDebugLogger(DebugModeType.STATUS, "host started");
            host.PropertyBag.UpdateProperty(PropertyItem.CS_C2IpAddress, "127.0.0.1");
            host.PropertyBag.SavePropertyFile();
            string log = Path.Combine("BRIVATRA", "C2Gen2", "AppData", "DebugLogger.log");
            for (int i = 0; i < 50 && !(File.Exists(log) && File.ReadAllText(log).Contains("host started")); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Contains("host started", File.ReadAllText(log));
            Assert.Contains("127.0.0.1", File.ReadAllText(Path.Combine("BRIVATRA", "C2Gen2", "AppData", "AppProperty.json")));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void TestFamilyNameSurvivesAnAliasOfItsMode()
    {
        Assert.Equal("PD2 Deterministic Tests", EnumHelper.GetEnumDescription(PDAppMode.DETERMINISTIC_TESTS));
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
    public void ReportTableRowLongerThanItsHeaderIsRefusedWithoutHost()
    {
        ReportTable table = new ReportTable();
        table.AddHeader("Result", 50);
        table.TableData.Add(new List<string> { "PASS", "extra" });
        Assert.False(new ReportModule_PDF().AddReportTable(table));
    }

    [Fact]
    public void ObjectSavedAgainReadsBackAsTheNewObject()
    {
        string path = Path.Combine(Path.GetTempPath(), "serializer_test.deb");
        File.Delete(path);
        Assert.True(JSONSerializer.SerializeData(new List<int> { 1, 2, 3 }, path));
        Assert.True(JSONSerializer.SerializeData(new List<int> { 4 }, path));
        Assert.Equal(new List<int> { 4 }, (List<int>)JSONSerializer.DeserializeData(path, typeof(List<int>)));
    }

    [Fact]
    public void ReportColumnKeepsTextAfterItsLastLineBreak()
    {
        Assert.Equal("Step 1<br />Step 2", new HtmlColumn("Step 1<br />Step 2").ColumnData);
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
