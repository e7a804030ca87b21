using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using PowerApp;
using Xunit;

// Every report page (ReportForm, ReportGenerator) is ReportHead.html after plotly.js, both read from Dependencies\ beside
// the program: the build copies the head and fetches plotly.js-dist-min (npm) there, and they come along with PowerApp.
public class ReportTests
{
    [Fact]
    public void BuildPlacesTheReportHeadAndPlotlyInDependencies()
    {
        string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dependencies");
        Assert.StartsWith("/**\n* plotly.js v", File.ReadAllText(Path.Combine(dir, "plotly-latest.min.js")));
        string head = File.ReadAllText(Path.Combine(dir, "ReportHead.html"));
        foreach (string called in new[] { "function JsonToTable(", "function ShowDiv(", "function AddToSequencerDiv(", "</head><body>" })
            Assert.Contains(called, head);
    }

    // Saving a port's PD messages as CSV: the batch already flushed to the port's CSV comes first, then the messages
    // still in memory (the port's CSV is put in a temporary folder here, not beside the test host).
    [Fact]
    public void SavedPDMessagesKeepTheFlushedBatch()
    {
        string dir = Path.Combine(Path.GetTempPath(), "PowerAppPDMessages");
        Directory.CreateDirectory(dir);
        var list = new PDMessageList(1, 1); // flushes once it holds more than one message
        typeof(PDMessageList).GetField("CSVPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(list, Path.Combine(dir, "PDMessage.csv"));
        list.RemovePDMessageCSV();
        string[] types = { "Source_Capabilities", "Request", "Accept" };
        foreach (string type in types)
            list.AddPDMessage(new rptPdMsg { PowerRole = "Source", MessageType = type, Description = "" });
        for (int i = 0; i < 50 && (!File.Exists(list.FilePath) || list.WritingToFile); i++)
            Thread.Sleep(100);

        string saved = Path.Combine(dir, "Saved.csv");
        list.ExportToCSVCustomLocation(saved);
        Assert.Equal(types, File.ReadAllLines(saved).Select(line => line.Split(',')[2].Trim('"')));
    }

    // The IV curve's points go into the page's script as JavaScript numbers, whatever the machine's number format.
    [Fact]
    public void IvCurvePlotKeepsDecimalPointsUnderACommaCulture()
    {
        CultureInfo saved = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var iv = new PowerApp.IVCurvePoints();
            iv.SetNewPDO(1);
            iv.TraceService_TraceUpdated(4.95, 1.5);
            Assert.Contains("{x: [1.5],y: [4.95]", iv.GetFinalGraphResultPlot("IvCurve"));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = saved;
        }
    }
}
