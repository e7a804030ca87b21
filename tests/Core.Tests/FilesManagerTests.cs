using System.IO;
using Brivatra.Core.FilesManager;
using Brivatra.Core.FilesManager.Model;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class FilesManagerTests
{
    [Fact]
    public void AppendedRowsAreNumberedUnderOneHeaderAndSaved()
    {
        var helper = new FileHelper();
        helper.CreateFile(FileType.CSV);
        helper.AppendCSVData(new Gen2LSADCRawData { ChannelIndex = 3, TimeInTicks = 100, ByteCnt = 16 });
        helper.AppendCSVData(new Gen2LSADCRawData { ChannelIndex = 4, TimeInTicks = 200, ByteCnt = 32 });
        string path = Path.GetTempFileName();
        helper.SaveFile(FileType.CSV, path);

        string[] lines = File.ReadAllLines(path);
        Assert.Equal(3, lines.Length);
        Assert.StartsWith(",Channel Index,Time Stamp,Byte Count", lines[0]);
        Assert.StartsWith("0,3,100,16,", lines[1]);
        Assert.StartsWith("1,4,200,32,", lines[2]);
    }
}
