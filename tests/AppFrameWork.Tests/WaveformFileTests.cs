using System.Collections.Generic;
using System.IO;
using AppFrameWork;
using Xunit;

public class WaveformFileTests
{
    static string WriteSquareWave(string name)
    {
        string path = Path.Combine(Path.GetTempPath(), name);
        BRIVATRAWfm w = new BRIVATRAWfm(path, true, BRIVATRAWfmType.AdcWaveForm);
        w.SetStreamProperties(-1, 1000, 1, 0, 12, 0, 0, false, false, 3);
        w.m_WfmHeader.AddCalibrationData(3, 0.5, 2.0, 0);
        foreach (int v in new[] { 0, 0, 10, 10, 0, 0, 10 })
            w.AddPoints(v, -1);
        w.CloseWriteFile();
        return path;
    }

    [Fact]
    public void WrittenWaveformReadsBackCalibrated()
    {
        ISignal r = new BRIVATRAWfm(WriteSquareWave("t1.gwfm"), false, BRIVATRAWfmType.AdcWaveForm);
        Assert.True(r.ReadWaveform());
        Assert.Equal(7, r.RecordLength);
        Assert.Equal(20.5, r.GetSafeData(2));
        Assert.Equal(1000, r.SampleRate);
    }

    [Fact]
    public void EdgeCrossingsFollowHysteresisBand()
    {
        ISignal r = new BRIVATRAWfm(WriteSquareWave("t2.gwfm"), false, BRIVATRAWfmType.AdcWaveForm);
        r.ReadWaveform();
        List<EdgeData> edges = null;
        Assert.True(r.FindEdgeCrossings(0, 6, new Edge(10.5, 1, EdgeType.BOTH), ref edges));
        Assert.Equal(new[] { EdgeType.RISING, EdgeType.FALLING, EdgeType.RISING }, edges.ConvertAll(e => e.Type).ToArray());
        Assert.Equal(1.5, edges[0].EdgeValue);
    }
}
