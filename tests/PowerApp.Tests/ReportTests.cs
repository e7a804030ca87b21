using System;
using System.IO;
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
}
