// Example for the parts no program reaches: 002's capture-file run status and 020's FRAM CSV converter.
// Usage: SmallPartsExample <FRAM csv file>
using System;
using System.Linq;
using AppFrameWork;
using C2UnitTestTool_CapFile;
using FRAMHelper;

class Program
{
    static void Main(string[] args)
    {
        var run = new CaptureFileStatus("run");
        run.AddFile(new CaptureFileStatus("first.gcap"));
        run.AddFile(new CaptureFileStatus("second.gcap"));
        run.UpdateFileList(0, TestResult.Failed, "no packets");
        run.UpdateFileList(1, TestResult.Passed, "");
        Console.WriteLine("Capture files: " + run.CaptFileGenStatus.DeclaredName() + ", errors " + run.ErrCnt);

        FWAppObj.FWHost = new Host();
        var image = new FramHelper().ConvertFRAMCSVToBytes(args[0]);
        Console.WriteLine("FRAM image: " + image.Count + " bytes: " + string.Join(" ", image.Select(b => b.ToString("X2"))));
        FWAppObj.FWHost.WaitForDebugLogWriteCompletion();
        Console.WriteLine("Debug log: " + FWAppObj.FWHost.DebugFileName);
    }
}
