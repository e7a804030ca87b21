using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using AppFrameWork;
using Xunit;

public class Hdf5WaveformTests
{
    const string L = "libhdf5_serial.so.103";
    [DllImport(L)] static extern long H5Fcreate(string name, uint flags, long fcpl, long fapl);
    [DllImport(L)] static extern int H5Fclose(long id);
    [DllImport(L)] static extern long H5Gcreate2(long loc, string name, long lcpl, long gcpl, long gapl);
    [DllImport(L)] static extern long H5Screate_simple(int rank, ulong[] dims, ulong[] maxdims);
    [DllImport(L)] static extern long H5Tcreate(int cls, UIntPtr size);
    [DllImport(L)] static extern long H5Dcreate2(long loc, string name, long type, long space, long lcpl, long dcpl, long dapl);
    [DllImport(L)] static extern int H5Dwrite(long dset, long type, long memSpace, long fileSpace, long xfer, short[] buf);
    [DllImport(L)] static extern long H5Acreate2(long obj, string name, long type, long space, long acpl, long aapl);
    [DllImport(L)] static extern int H5Awrite(long attr, long type, byte[] buf);

    /// <summary>
    /// Writes a Keysight-style waveform file: /FileType/KeysightH5FileType and
    /// /Waveforms/Channel 1 (attributes as text) with the 16-bit codes (as 2-byte opaque values)
    /// in "Channel 1Data".
    /// </summary>
    static string WriteKeysightFile(short[] codes, double yInc, double yOrg, double xInc)
    {
        string path = Path.Combine(Path.GetTempPath(), "wave_test.h5");
        long file = H5Fcreate(path, 2, 0, 0);
        long int16 = H5Tcreate(5, (UIntPtr)2);
        long space = H5Screate_simple(1, new[] { (ulong)codes.Length }, null);
        H5Dcreate2(H5Gcreate2(file, "FileType", 0, 0, 0), "KeysightH5FileType", int16, space, 0, 0, 0);
        long channel = H5Gcreate2(H5Gcreate2(file, "Waveforms", 0, 0, 0), "Channel 1", 0, 0, 0);
        foreach (var a in new[] { Tuple.Create("XInc", xInc), Tuple.Create("YInc", yInc), Tuple.Create("YOrg", yOrg) })
        {
            byte[] text = Encoding.ASCII.GetBytes(a.Item2.ToString("R") + "\0");
            long type = H5Tcreate(3, (UIntPtr)text.Length);
            H5Awrite(H5Acreate2(channel, a.Item1, type, H5Screate_simple(1, new ulong[] { 1 }, null), 0, 0), type, text);
        }
        H5Dwrite(H5Dcreate2(channel, "Channel 1Data", int16, space, 0, 0, 0), int16, 0, 0, 0, codes);
        H5Fclose(file);
        return path;
    }

    [Fact]
    public void KeysightWaveformFileReadsBackScaled()
    {
        string path = WriteKeysightFile(new short[] { 0, 100, -100, 50 }, 0.01, 0.5, 1e-6);
        ISignal signal = new SignalClassFactory().GetSignalObject(path);
        Assert.IsType<KeySightHD5Format>(signal);
        Assert.True(signal.ReadWaveform());
        Assert.Equal(4, signal.RecordLength);
        Assert.Equal(1.5, signal.GetSafeData(1), 6);
        Assert.Equal(-0.5, signal.GetSafeData(2), 6);
        Assert.Equal(1e-6, signal.SampleRate, 12);
    }
}
