// Example of the AppFramworkComponents part: a window with the test tree loaded from a test definition file,
// a visual run script run to its end, an I/O command sent to the VISA stand-in instrument, and a PDF report.
using System;
using System.IO;
using System.Windows.Forms;
using AppFramworkComponents;
using AppFramworkComponents.EquipmentLib;
using AppFramworkComponents.TestListObj;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        // The framework host, created as the program creates it, before the components that take it.
        AppFrameWork.FWAppObj.FWHost = new AppFrameWork.Host(string.Empty, false);
        string root = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "AppFramworkComponentsExample");
        AppFrameWorkHelper.FrameworkPath = root;
        AppFrameWorkHelper.AppName = "Example";
        Directory.CreateDirectory(AppFrameWorkHelper.GetAppConfigPath());
        Directory.CreateDirectory(AppFrameWorkHelper.GetAppReportPath());

        // 1. The test definition file, loaded into the test tree of the test selection panel.
        File.WriteAllText(AppFrameWorkHelper.GetAppConfigPath() + "\\TestTree.xml",
            "<?xml version=\"1.0\"?><TestTree><Node><ListTreeNode>" +
            "<TestNode><IsConditional>false</IsConditional><TestNodeName>Source Voltage</TestNodeName><GroupTag>ROOT</GroupTag><Tag>T1</Tag><IsGroup>false</IsGroup></TestNode>" +
            "<TestNode><IsConditional>false</IsConditional><TestNodeName>Sink Current</TestNodeName><GroupTag>ROOT</GroupTag><Tag>T2</Tag><IsGroup>false</IsGroup></TestNode>" +
            "</ListTreeNode><IsConditional>false</IsConditional><TestNodeName>Power Tests</TestNodeName><Tag>ROOT</Tag><IsGroup>true</IsGroup></Node></TestTree>");
        Form window = new Form { Text = "Test selection", Width = 500, Height = 400 };
        StdPanelTestSelection panel = new StdPanelTestSelection { Dock = DockStyle.Fill };
        window.Controls.Add(panel);
        panel.Initiaize(null);
        window.Show();
        Application.DoEvents();
        foreach (TestNode test in AppFrameWorkHelper.TestTree.GetAllTestName(AppFrameWorkHelper.TestTree.Node))
            Console.WriteLine("Test in tree: " + test.TestNodeName);

        // 2. A visual run script: i counts up in a loop until the condition sends it to the stop step.
        string script = Path.Combine(root, "loop.xml");
        File.WriteAllText(script,
            "<SCRIPT><ROUTINE Name=\"&amp;_Main_&amp;\"><VAR Name=\"i\" Type=\"DOUBLE\" Value=\"0\" />" +
            "<STEP No=\"0\" Type=\"START\" OUT=\"1\" /><STEP No=\"1\" Type=\"OPERATION\" OUT=\"2\"><OP>%i%=%i%+1</OP></STEP>" +
            "<STEP No=\"2\" Type=\"CONDITION\" Condition=\"%i% &lt; 3\" TRUE=\"1\" FALSE=\"3\" /><STEP No=\"3\" Type=\"STOP\" /></ROUTINE></SCRIPT>");
        using (RunScript.Main runScript = new RunScript.Main(script, ""))
        {
            runScript.Run();
            Console.WriteLine("Run script ended: " + runScript.StateOperation.RunEnded + ", i = " + runScript.StateOperation.dictOverallVars[RunScript.Main.MainRoutineName]["i"].VarValue);
        }

        // 3. An I/O command to the VISA instrument (the stand-in answers *IDN?). The VISA layer logs through the host.
        GenericVISA instrument = new GenericVISA();
        instrument.SetResourceName(Ivi.Visa.Interop.VisaStandIn.ResourceName);
        Console.WriteLine("Instrument connected: " + instrument.Connect());
        Console.WriteLine("*IDN? -> " + instrument.GetInfo());

        // 4. A PDF report of the tests.
        ReportModule_PDF report = new ReportModule_PDF();
        report.AddHeaderInfo(new HeaderInfo("Example Report", false));
        report.Add_SubTitle("Tests");
        foreach (TestNode test in AppFrameWorkHelper.TestTree.GetAllTestName(AppFrameWorkHelper.TestTree.Node))
            report.Add_ParameterValuePair(test.TestNodeName, "PASS");
        string pdf = Path.Combine(root, "report.pdf");
        report.SaveReportToFile(pdf);
        Console.WriteLine("PDF report: " + pdf + " (" + (File.Exists(pdf) ? new FileInfo(pdf).Length + " bytes" : "not written") + ")");

        window.Close();
        return 0;
    }
}
