using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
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

    /// <summary>
    /// The two testers' addresses go to the host's store as "ip:port": the first a tester stand-in on
    /// loopback, the second a loopback port where nothing answers (that tester is switched off).
    /// </summary>
    static void StoreTesterAddresses()
    {
        TesterServer server = new TesterServer(new TesterState(), 0);
        server.Start();
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        ModuleHelper.IpAddsStore = new Dictionary<int, string> { { 0, "127.0.0.1:" + server.Port }, { 1, "127.0.0.1:" + closedPort } };
    }

    static TestCaseDetails RunFourPort()
    {
        TestCaseDetails test = new TestCaseDetails(ComplianceTestEnum.TBT_4Port_HostPowerCapacity, "TBT_4Port_HostPowerCapacity", TestGroup.NONE, new SupportedDevice(), "TBT_2_11");
        ModuleHelper.TbtDevicetyp = TBTDeviceType.Host;
        ModuleHelper.TBT_EloadDuration = 0;
        Engine.objtesterComm.m_testID = "TBT_2_11";
        TBTClassFactory factory = new TBTClassFactory(SelvaDex.USBPDDeviceType.Provider_Only, Engine.objtesterComm);
        // The pipe server the four-port cases run (behind the calibration and setup-image prompts).
        Task run = (Task)typeof(TBTClassFactory).GetMethod("TBT_2_11_Power_Capacity_Host_Or_Device_Four_Port_Test", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(factory, new object[] { test });
        Assert.True(run.Wait(TimeSpan.FromMinutes(3)));
        return test;
    }

    /// <summary>
    /// TBTClassFactory starts C2APIScript.exe and sends the run over "FourPortPipe"; the script finds the
    /// second tester silent, runs no step, and its TBTTestData (result and description) comes back.
    /// </summary>
    [Fact]
    public void FourPortRun_SecondTesterSilent_ScriptResultComesBackOverThePipe()
    {
        StoreTesterAddresses();
        TestCaseDetails test = RunFourPort();
        Assert.Equal(TestResult.NotDecided, test.TestResultObject.TestResult);
        Assert.Equal("[NotDecided] -", test.TestResultObject.TestDesc.Trim());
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
}
