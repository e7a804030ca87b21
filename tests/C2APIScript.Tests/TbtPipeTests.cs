using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Pipes;
using C2APIScript.TBT_Scripts;
using Newtonsoft.Json;
using USB_PDModule.TBT;
using System.Threading.Tasks;
using AppFrameWork;
using C2Tester;
using TestCaseHelper;
using USB_PDModule;
using Xunit;

public class TbtPipeTests
{
    static readonly USB_PD_Engine Engine;

    static TbtPipeTests()
    {
        Environment.SetEnvironmentVariable("HOMEDRIVE", "./");
        Engine = new USB_PD_Engine();
        FWAppObj.FWHost.AppDataFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TbtData") + "/";
    }

    /// <summary>A tester stand-in on a loopback port; its address as "ip:port".</summary>
    static string StartTester(TesterState state)
    {
        TesterServer server = new TesterServer(state, 0);
        server.Start();
        return "127.0.0.1:" + server.Port;
    }

    /// <summary>
    /// The Thunderbolt family's dispatcher (TBTClassFactory.ExecuteTBTtests, where the engine goes once the
    /// family's licence check has passed) runs the case selected from the family's list on a four-port
    /// host connected to the first tester (the controller's Thunderbolt calibration entry read from its
    /// FRAM), both testers' Thunderbolt self-calibration set in memory and the setup prompt answered
    /// OK: it starts C2APIScript.exe and sends the run over "FourPortPipe" with the testers at these
    /// addresses; the script's TBTTestData (result and description) comes back into the case, and its
    /// report files into the MOI folder's TBT.2.1 (Report under the data folder), where the case's
    /// report is written (which leaves the description's last line in the case).
    /// </summary>
    static TestCaseDetails RunFourPort(ComplianceTestEnum testCase, string tester1, string tester2)
    {
        Dictionary<int, string> addresses = ModuleHelper.IpAddsStore;
        var selfCalibration = ModuleHelper.TesterEloadInfo;
        int port = BeltaRex.BrivatraEthernetLink_C2.m_TesterPort;
        string moiFolder = ModuleHelper.Current_MOIFolder;
        try
        {
            BeltaRex.BrivatraEthernetLink_C2.m_TesterPort = int.Parse(tester1.Split(':')[1]);
            Engine.InitializeC2HWComm("127.0.0.1");
            ModuleHelper.Current_MOIFolder = FWAppObj.FWHost.AppDataFolder + "Report";
            List<TestCaseDetails> family = new List<TestCaseDetails>();
            ModuleHelper.UpdateTBTMoi_TestList(family);
            TestCaseDetails test = family.Single(t => t.TestCaseEnum == testCase);
            test.IsSelected = true;
            ModuleHelper.TestCaseList = family;
            ModuleHelper.IpAddsStore = new Dictionary<int, string> { { 0, tester1 }, { 1, tester2 } };
            ModuleHelper.TbtDevicetyp = TBTDeviceType.Host;
            ModuleHelper.TbtPortNo = PortCount.Four_Port;
            var calibrated = new BeltaRex.SysData.C2SysData.E_Load.TesterEload { PortAVconn = 0.1, PortAVconnCC1 = 0.1, PortBVconn = 0.1, PortBVconnCC1 = 0.1 };
            ModuleHelper.TesterEloadInfo = new Dictionary<int, BeltaRex.SysData.C2SysData.E_Load.TesterEload> { { 0, calibrated }, { 1, calibrated } };
            TBTClassFactory factory = new TBTClassFactory(SelvaDex.USBPDDeviceType.Provider_Only, Engine.objtesterComm);
            Task run = Task.Run(() => factory.ExecuteTBTtests());
            for (int i = 0; i < 100 && !(FWAppObj.FWHost.UIMessage.IsValid && FWAppObj.FWHost.UIMessage.Message.StartsWith("Please connect")); i++)
                System.Threading.Thread.Sleep(100);
            Assert.True(FWAppObj.FWHost.UIMessage.IsValid);
            FWAppObj.FWHost.UIMessage.IsValid = false;
            FWAppObj.FWHost.UIMessageResponse.ResponseButton = ResponseButton.OK;
            FWAppObj.FWHost.UIMessageResponse.HasResponse = true;
            Assert.True(run.Wait(TimeSpan.FromMinutes(4)));
            return test;
        }
        finally
        {
            ModuleHelper.IpAddsStore = addresses;
            ModuleHelper.TesterEloadInfo = selfCalibration;
            ModuleHelper.TbtDevicetyp = TBTDeviceType.Unknown;
            ModuleHelper.TbtPortNo = PortCount.Unknown;
            ModuleHelper.Current_MOIFolder = moiFolder;
            BeltaRex.PD_Controller.EthernetCommunication.Dispose();
            BeltaRex.BrivatraEthernetLink_C2.m_TesterPort = port;
        }
    }

    /// <summary>
    /// Two testers, each with a provider DUT: the script's EPR steps are refused (the testers hold no EPR
    /// licence), it waits till each tester's capture is decoded (the second's holds its DUT's
    /// Source_Capabilities, the tester set as sink), saves the captures and sends the verdict back.
    /// </summary>
    [Fact]
    public void FourPortRun_TwoTestersWithDuts_ScriptResultComesBackOverThePipe()
    {
        Dut dut = Dut.Parse("provider:5/3,9/3,15/3,20/5");
        string report = Path.Combine(FWAppObj.FWHost.AppDataFolder, "Report", "TBT.2.1");
        if (Directory.Exists(report))
            Directory.Delete(report, true);
        TestCaseDetails test = RunFourPort(ComplianceTestEnum.TBT_4Port_HostPowerCapacity, StartTester(new TesterState { Dut = dut }), StartTester(new TesterState { Dut = dut }));
        Assert.Equal(TestResult.NotDecided, test.TestResultObject.TestResult);
        string capture = Directory.GetFiles(report, "*Ctrl2_Port1_Capture.csv").Single();
        Assert.Contains("SourceCap", File.ReadAllText(capture));
    }

    /// <summary>The same run: the first tester's port 1 capture is saved with its messages, not after they were taken out.</summary>
    [Fact]
    public void FourPortRun_FirstTestersPort1CaptureHoldsItsMessages()
    {
        Dut dut = Dut.Parse("provider:5/3,9/3,15/3,20/5");
        string report = Path.Combine(FWAppObj.FWHost.AppDataFolder, "Report", "TBT.2.1");
        if (Directory.Exists(report))
            Directory.Delete(report, true);
        RunFourPort(ComplianceTestEnum.TBT_4Port_HostPowerCapacity, StartTester(new TesterState { Dut = dut }), StartTester(new TesterState { Dut = dut }));
        string capture = Directory.GetFiles(report, "*Ctrl1_Port1_Capture.csv").Single();
        Assert.Contains("SourceCap", File.ReadAllText(capture));
    }

    /// <summary>
    /// The four-port scripts' set-up: one API object, two testers selected by controller index
    /// (the driver's shared link keeps a connection per index); run is called with the API object.
    /// </summary>
    static void WithTwoTesters(TesterState first, TesterState second, Action<IxneRio.BrivatraC2Controller> run)
    {
        int port = BeltaRex.BrivatraEthernetLink_C2.m_TesterPort;
        string ip = BeltaRex.BrivatraEthernetLink_C2.m_ipAddress, serial0 = ModuleHelper.SerialNoCtrl_0, serial1 = ModuleHelper.SerialNoCtrl_1;
        IxneRio.BrivatraC2Controller api = new IxneRio.BrivatraC2Controller(true);
        try
        {
            api.SetControllerIndex(0);
            Assert.Equal(0, api.Initialize(StartTester(first), 0, true));
            api.SetControllerIndex(1);
            Assert.Equal(0, api.Initialize(StartTester(second), 1, false));
            run(api);
        }
        finally
        {
            api.SetControllerIndex(1);
            BeltaRex.PD_Controller.EthernetCommunication.Dispose();
            api.SetControllerIndex(0);
            BeltaRex.PD_Controller.EthernetCommunication.Dispose();
            BeltaRex.BrivatraEthernetLink_C2.m_TesterPort = port;
            BeltaRex.BrivatraEthernetLink_C2.m_ipAddress = ip;
            ModuleHelper.SerialNoCtrl_0 = serial0;
            ModuleHelper.SerialNoCtrl_1 = serial1;
        }
    }

    /// <summary>Each tester's connect reads its Thunderbolt VCONN calibration (its FRAM's noise calibration block, 1.5 W) into its VCONN offsets.</summary>
    [Fact]
    public void TwoTesters_ConnectReadsEachTestersVconnCalibration()
    {
        var selfCalibration = ModuleHelper.TesterEloadInfo;
        ModuleHelper.TesterEloadInfo = null;
        try
        {
            WithTwoTesters(new TesterState(), new TesterState(), api =>
            {
                Assert.Equal(2, ModuleHelper.TesterEloadInfo.Count);
                foreach (var e in ModuleHelper.TesterEloadInfo.Values)
                    Assert.Equal(new[] { 1.5, 1.5, 1.5, 1.5 }, new[] { e.PortAVconn, e.PortAVconnCC1, e.PortBVconn, e.PortBVconnCC1 });
            });
        }
        finally
        {
            ModuleHelper.TesterEloadInfo = selfCalibration;
        }
    }

    /// <summary>With controller 0 selected again after both Initialize calls, the API's Attach reaches tester 0 only.</summary>
    [Fact]
    public void TwoTesters_AttachReachesTheSelectedControllersTester()
    {
        TesterState first = new TesterState(), second = new TesterState();
        WithTwoTesters(first, second, api =>
        {
            api.SetControllerIndex(0);
            api.Attach(SelvaDex.ControllerPort.Port1);
            for (int i = 0; i < 50 && !first.Attached; i++)
                System.Threading.Thread.Sleep(20);   // the stand-in takes the frame on its own thread
            Assert.True(first.Attached);
            Assert.False(second.Attached);
        });
    }

    /// <summary>
    /// The four-port scripts start a capture on the second controller, then on the first: each
    /// controller's capture is its own, so the second StartCapture turns the first tester's stream on too.
    /// </summary>
    [Fact]
    public void TwoTesters_EachControllersStartCaptureStartsItsTestersStream()
    {
        TesterState first = new TesterState(), second = new TesterState();
        WithTwoTesters(first, second, api =>
        {
            try
            {
                api.SetControllerIndex(1);
                api.StartCapture(null, 100, port: SelvaDex.ControllerPort.Port1);
                api.SetControllerIndex(0);
                api.StartCapture(null, 100, port: SelvaDex.ControllerPort.Port1);
                for (int i = 0; i < 50 && !(first.Streaming && second.Streaming); i++)
                    System.Threading.Thread.Sleep(20);
                Assert.True(second.Streaming);
                Assert.True(first.Streaming);
            }
            finally
            {
                api.StopCapture(1000);
                api.SetControllerIndex(1);
                api.StopCapture(1000);
            }
        });
    }

    /// <summary>
    /// The minimum-PDO check of the four-port run (4_2) reads each port's source capabilities from
    /// its own tester: 5 V / 3 A on the first passes, 5 V / 1.5 A on the second fails and says so.
    /// </summary>
    [Fact]
    public void TwoTesters_MinimumPdoCheckReadsEachTestersSourceCapabilities()
    {
        TesterState second = new TesterState();
        second.SourceCapabilities = new[] { (1u << 26) | (100u << 10) | 150u };   // fixed 5 V, 1.5 A
        PDTestResult result = new PDTestResult("TBT_4_2");
        WithTwoTesters(new TesterState(), second, api =>
        {
            C2APIScript.Helpers.TBT_Validation_Helper helper = new C2APIScript.Helpers.TBT_Validation_Helper(api);
            api.SetControllerIndex(0);
            Assert.True(ModuleHelper.Validate_Thunderbolt_MaxPDO(true, helper.GetPDOCollec(SelvaDex.ControllerPort.Port1, false), null, result, helper.GetTesterDesc(0)));
            api.SetControllerIndex(1);
            Assert.False(ModuleHelper.Validate_Thunderbolt_MaxPDO(true, helper.GetPDOCollec(SelvaDex.ControllerPort.Port1, false), null, result, helper.GetTesterDesc(1)));
        });
        Assert.Equal(TestResult.FAIL, result.TestResult);
        Assert.Equal("Tester 2 Port 1: Target failed to support minimum PDO 5V@3A", result.TestDesc.Trim());
    }

    /// <summary>
    /// The four-port run's per-port verdict: a port whose e-load drew too little (0.5 A of 3 A) stays
    /// Fail_Tester_Load_Not_Applied though its VCONN passes, and a port at 10% load (0.25 A of 0.3 A) passes.
    /// </summary>
    [Fact]
    public void ValidateTheMeasurement_KeepsVbusLoadFailureAndJudgesLoadAgainstAppliedCurrent()
    {
        var iteration = new C2APIScript.ViewModel.Iteration_Data();
        iteration.PortExecutionDatas.Add(new C2APIScript.Model.Port_Execution_Model(0, SelvaDex.ControllerPort.Port1, 1, 5.0, 3.0, 1.5, true)
            { Measured_VBUS_Volt = 5.0, Measured_VBUS_Cur = 0.5, Measured_VCONN_Volt = 5.0, Measured_VCONN_Cur = 0.3 });
        iteration.PortExecutionDatas.Add(new C2APIScript.Model.Port_Execution_Model(0, SelvaDex.ControllerPort.Port2, 1, 5.0, 0.3, 1.5)
            { Measured_VBUS_Volt = 5.0, Measured_VBUS_Cur = 0.25, Measured_VCONN_Volt = 5.0, Measured_VCONN_Cur = 0.3 });
        var validation = new C2APIScript.ViewModel.Port_Validation_Data();
        new C2APIScript.Helpers.TBT_Validation_Helper(null).ValidateTheMeasurement(new List<C2APIScript.ViewModel.Iteration_Data> { iteration }, validation);
        List<PDTestResult> ports = validation.TestDetails.TestResultObject.TestList.Single().TestList;
        Assert.Equal(TestResult.Fail_Tester_Load_Not_Applied, ports[0].TestResult);
        Assert.Equal(TestResult.Pass, ports[1].TestResult);
    }

    /// <summary>The host's side of the pipe in-process: a device type with no four-port script gets no TBTTestData, and the engine still closes with "exit".</summary>
    [Fact]
    public void DeviceTypeWithoutScript_NoResultThenExit()
    {
        using (var server = new NamedPipeServerStream("FourPortPipe"))
        {
            Task engine = Task.Run(() => new TBTExecutionEngine().Execute());
            server.WaitForConnection();
            var writer = new StreamWriter(server);
            var reader = new StreamReader(server);
            writer.WriteLine(JsonConvert.SerializeObject(new TBTObjectService { Tbt_DeviceType = TBTDeviceType.Other }));
            writer.WriteLine("Execution done");
            writer.Flush();
            Assert.Equal("exit", reader.ReadLine());
            Assert.True(engine.Wait(10000));
        }
    }

    /// <summary>The host closes the pipe before it sends a request: the engine sees the pipe's end and returns.</summary>
    [Fact]
    public void HostClosesPipe_EngineReturns()
    {
        Task engine;
        using (var server = new NamedPipeServerStream("FourPortPipe"))
        {
            engine = Task.Run(() => new TBTExecutionEngine().Execute());
            server.WaitForConnection();
        }
        Assert.True(engine.Wait(10000));
    }
}
