using System.IO;
using System.Text;
using Brivatra.Report.SignLib;
using Brivatra.Report.SignLib.Concrete;
using Brivatra.Report.SignLib.Context;
using PdfSharpCore.Drawing;
using Xunit;

public class ReportSignTests
{
    static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        return folder;
    }

    static void WritePdf(string path, string text)
    {
        using (var doc = new PdfSharpCore.Pdf.PdfDocument())
        {
            var page = doc.AddPage();
            using (var gfx = XGraphics.FromPdfPage(page))
                gfx.DrawLine(XPens.Black, 10, 10, 100 + text.Length, 100);
            doc.Save(path);
        }
    }

    [Fact]
    public void SignedHtmlAndPdfVerifyAndATamperedHtmlIsRefused()
    {
        string folder = NewFolder();
        var strategy = new HMACSignatureStrategy();
        var html = new StringBuilder("<html><head><title>Report</title></head><body>PASS</body></html>");
        new HMACSignIn(strategy).SignReport(new ReportSignParam(html, FileType.HTML));
        string htmlPath = Path.Combine(folder, "report.html");
        File.WriteAllText(htmlPath, html.ToString());
        string pdfPath = Path.Combine(folder, "report.pdf");
        WritePdf(pdfPath, "PASS");
        new HMACSignIn(strategy).SignReport(new ReportSignParam(pdfPath, FileType.PDF));

        var result = new HMACVerifier(strategy).VerifySignatureReports(folder);
        Assert.False(result.IsTampered, result.StatusMessage);
        Assert.Equal(2, result.GeniuneReportCount);

        File.WriteAllText(htmlPath, html.ToString().Replace("PASS", "FAIL"));
        result = new HMACVerifier(strategy).VerifySignatureReports(folder);
        Assert.True(result.IsTampered);
        Assert.Equal(1, result.TamperedReportCount);
    }

    [Fact]
    public void AnUnsignedPdfCountsAsTampered()
    {
        string folder = NewFolder();
        WritePdf(Path.Combine(folder, "plain.pdf"), "x");
        var result = new HMACVerifier(new HMACSignatureStrategy()).VerifySignatureReports(folder);
        Assert.Equal(1, result.TamperedReportCount);
    }

    [Fact]
    public void AnUnsignedJsonCountsAsTampered()
    {
        string folder = NewFolder();
        File.WriteAllText(Path.Combine(folder, "report.json"), "{ \"Result\": \"PASS\" }");
        var result = new HMACVerifier(new HMACSignatureStrategy()).VerifySignatureReports(folder);
        Assert.Equal(1, result.TamperedReportCount);
    }
}
