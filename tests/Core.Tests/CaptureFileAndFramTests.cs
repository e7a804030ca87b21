using System.IO;
using System.Linq;
using AppFrameWork;
using C2UnitTestTool_CapFile;
using FRAMHelper;
using Xunit;

public class CaptureFileAndFramTests
{
    [Fact]
    public void OneFailedFileKeepsTheRunFailedAndIsCounted()
    {
        var run = new CaptureFileStatus();
        run.AddFile(new CaptureFileStatus("a.gcap"));
        run.AddFile(new CaptureFileStatus("b.gcap"));
        run.UpdateFileList(0, TestResult.Failed, "no packets");
        run.UpdateFileList(1, TestResult.Passed, "");

        Assert.Equal(TestResult.Failed, run.CaptFileGenStatus);
        Assert.Equal(1, run.ErrCnt);
        Assert.Equal("no packets", run.FileList[0].ErrDesc);
        Assert.Equal(TestResult.Passed, run.FileList[1].CaptFileGenStatus);
    }

    static string FramCsv(string end) => string.Join("\n",
        "ID,Start,Bytes,Value,Description,Parameter",
        "FRAM_ID,0,2,4660,fram id,0",
        "LENGTH,2,2,16,length,0",
        "BLOCK_START,4,2,1,block,0",
        "SERIAL,6,4,C2AB,serial number,1",
        "END_FRAM,A,2," + end + ",end,1");

    [Fact]
    public void AFramCsvBecomesItsImageAndABrokenTrailerIsLogged()
    {
        if (FWAppObj.FWHost == null)
            FWAppObj.FWHost = new Host();
        string csv = Path.GetTempFileName();
        File.WriteAllText(csv, FramCsv(";;"));
        byte[] image = new FramHelper().ConvertFRAMCSVToBytes(csv).ToArray();

        Assert.Equal(new byte[] { 0x34, 0x12, 16, 0, 1, 0, (byte)'C', (byte)'2', (byte)'A', (byte)'B' }, image.Take(10).ToArray());
        Assert.Equal(";;;;;;", new string(image.Skip(10).Select(b => (char)b).ToArray()));

        File.WriteAllText(csv, FramCsv(";x"));
        Assert.Equal(16, new FramHelper().ConvertFRAMCSVToBytes(csv).Count);
        FWAppObj.FWHost.WaitForDebugLogWriteCompletion();
        Assert.Contains("System Details END is missing 16", File.ReadAllText(FWAppObj.FWHost.DebugFileName));
    }
}
