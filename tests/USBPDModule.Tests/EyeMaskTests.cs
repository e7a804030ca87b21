using System.Collections.Generic;
using AppFrameWork;
using USB_PDModule;
using Xunit;

namespace USBPDModule.Tests
{
    public class EyeMaskTests
    {
        private class BufferSignal : BaseSignal
        {
            public BufferSignal(double[] data) { DataChunkBuffer = data; ChunkStartIndex = 0; RecordLength = data.Length; }
            public override bool ReadWaveform() => true;
            public override bool ReadNextChunk() => false;
            public override bool ReadWaveform(long readStartIndex, long readLength) => true;
            public override bool ReadWaveform(long signalIndex) => true;
        }

        // A clean BMC '0' pattern (flat high/low UIs of 100 samples) passes the TX mask; a level
        // sagging to mid-eye in one UI hits the eye-opening polygons.
        [Fact]
        public void TxMaskFlagsOnlyTheSaggingBit()
        {
            const int ui = 100, bits = 12;
            var clean = new double[ui * bits];
            for (int i = 0; i < clean.Length; i++)
                clean[i] = (i / ui) % 2 == 0 ? 1.1 : 0.0;
            var sagging = (double[])clean.Clone();
            for (int i = 5 * ui + 20; i < 5 * ui + 80; i++)
                sagging[i] = 0.55;

            Assert.False(Run(clean, ui, bits).IsMaskViolated);
            EyeDiagramMaker bad = Run(sagging, ui, bits);
            Assert.True(bad.IsMaskViolated);
            Assert.NotNull(bad.DrawEyeDiagramBitMap(100, 150));
        }

        private static EyeDiagramMaker Run(double[] data, int ui, int bits)
        {
            var mask = new BISTEyeMask(true);
            var maker = new EyeDiagramMaker(new BufferSignal(data), ui, 0, data.Length - 1, 0.2, 0.9, mask.MaskmMinVoltage, mask.MaskmMaxVoltage);
            mask.AddTxOneMaskVertexData(maker);
            var uis = new List<EyeUI>();
            for (int b = 1; b < bits - 1; b++)
                uis.Add(new EyeUI(b * ui, (b + 1) * ui));
            maker.PlotEyeDiagram(uis, ui, 1);
            return maker;
        }
    }
}
