using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppFrameWork;
using PelvoTec;
using PelvoTec.DataPoints;
using Xunit;

namespace NorveVo.Tests
{
    public class TraceTests
    {
        [Fact]
        public void TraceSavedAndLoadedGivesSamePlotPoints()
        {
            string dir = TestHost.Init();
            File.WriteAllBytes(dir + "SignalFiles/mdata.gdat", new byte[0]);
            File.WriteAllBytes(dir + "SignalFiles/pktdata.gpkt", new byte[0]);
            DataStore store = new DataStore { TestApp = true };
            List<ushort> ramp = Enumerable.Range(0, 1000).Select(i => (ushort)(i * 3)).ToList();
            store.AddRawData(3, ramp, 100000, 1000);
            List<BasePoint> before = store.GetDisplaySeries(3, store.MinTime, store.MaxTime, 100);

            Assert.True(store.SaveTrace(dir + "traces", "run1"));
            DataStore loaded = new DataStore { TestApp = true };
            Assert.True(loaded.LoadTrace(dir + "traces/run1.grltrace", out string err, out bool _), err);
            List<BasePoint> after = loaded.GetDisplaySeries(3, loaded.MinTime, loaded.MaxTime, 100);

            Assert.Equal(100, before.Count);
            Assert.Equal(before.Select(p => (p.TimeStampInSeconds, p.Value)), after.Select(p => (p.TimeStampInSeconds, p.Value)));
        }
    }
}
