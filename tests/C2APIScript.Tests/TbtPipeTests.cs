using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using AppFrameWork;
using C2APIScript.TBT_Scripts;
using Newtonsoft.Json;
using USB_PDModule.TBT;
using Xunit;

public class TbtPipeTests
{
    // The host's side of "FourPortPipe" (TBTClassFactory): one TBTObjectService line out, then "Execution done".
    // A device type with no four-port script gets no TBTTestData, and the engine still closes with "exit".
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
