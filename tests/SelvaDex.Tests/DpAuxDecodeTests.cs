using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DPAuxDecoder;
using DPAuxDecoder.Decoder;
using DPAuxDecoder.Models;
using SelvaDex.DPEnum;
using Xunit;
using AppFrameWork;

public class DpAuxDecodeTests
{
    // Raw capture bytes: SYNC, the Manchester-coded bits of the words (MSB first), SYNC.
    static List<byte> Capture(int bitCount, uint word)
    {
        StringBuilder bits = new StringBuilder(Constants.SYNC);
        for (int i = 31; i > 31 - bitCount; i--)
            bits.Append(((word >> i) & 1) == 1 ? "10" : "01");
        bits.Append(Constants.SYNC);
        while (bits.Length % 8 != 0) bits.Append('0');
        string s = bits.ToString();
        return Enumerable.Range(0, s.Length / 8).Select(i => System.Convert.ToByte(s.Substring(i * 8, 8), 2)).ToList();
    }

    [Fact]
    public void NativeReadTransaction_IsDecodedAndWrittenToCsv()
    {
        DecodeEngine engine = new DecodeEngine();
        // Request: native (bit 31), READ, DPCD address 0x00000, length byte 0. Reply: AUX_ACK with one data byte 0x14.
        DPAuxPacket req = engine.DecodePacket(Capture(32, 0x90000000), new DPAuxPacket());
        DPAuxPacket rep = engine.DecodePacket(Capture(16, 0x00140000), new DPAuxPacket());

        Assert.Equal(Enums.TransactionType.NATIVE, req.TransactType);
        Assert.Equal(Enums.AuxCommandType.READ, req.CmdType);
        Assert.Equal(0, req.Address);
        Assert.Equal(Enums.AuxCommandType.AUX_ACK, rep.CmdType);

        Helper.CsvFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Helper.GetHelperObj.WriteToCSV(engine.DPAuxPacketList);
        string csv = Directory.GetFiles(Helper.CsvFolder).Single();
        string[] lines = File.ReadAllLines(csv);
        Assert.StartsWith("Gl Ind,TS,Msg", lines[0]);
        Assert.Equal(2, lines.Length);
        Assert.Contains($"{req.TransactType.DeclaredName()}->{req.CmdType.DeclaredName()}->{rep.CmdType.DeclaredName()},0x90000000", lines[1]);
    }

    // Column of the first cell holding marker; the cells before it hold no quoted text.
    static int Column(string line, string marker) => line.Substring(0, line.IndexOf(marker)).Count(c => c == ',');

    [Fact]
    public void WriteAndReadPayloads_LandInTheirHeaderColumns()
    {
        // A native write (payload from its reply) followed by a native read (payload from the request), both SINK_STATUS.
        DPAuxPacket wrReq = new DPAuxPacket(), wrRep = new DPAuxPacket(), rdReq = new DPAuxPacket(), rdRep = new DPAuxPacket();
        wrReq.UpdateCommandType(Enums.AuxCommandType.WRITE);
        rdReq.UpdateCommandType(Enums.AuxCommandType.READ);
        wrRep.UpdateCommandType(Enums.AuxCommandType.AUX_ACK);
        rdRep.UpdateCommandType(Enums.AuxCommandType.AUX_ACK);
        foreach (DPAuxPacket pkt in new[] { wrRep, rdReq })
        {
            DPCDPayload pld = new DPCDPayload();
            pld.AddMainElement(new DPCDPldMainEle(Enums.DPCDFieldName.SinkStatus, 1, "", 0x205));
            pkt.UpdateFieldInfo(pld);
        }

        Helper.CsvFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Helper.GetHelperObj.WriteToCSV(new List<DPAuxPacket> { wrReq, wrRep, rdReq, rdRep });
        string[] lines = File.ReadAllLines(Directory.GetFiles(Helper.CsvFolder).Single());
        List<string> header = lines[0].Split(',').ToList();
        // The quoted payload cells hold line breaks, so each row starts on the line with its short payload.
        string[] rows = lines.Where(l => l.Contains("SnkSt::")).ToArray();

        Assert.Equal(header.IndexOf("Sh-Wr"), Column(rows[0], "SnkSt::"));
        Assert.Equal(header.IndexOf("Wr"), Column(rows[0], "\""));
        Assert.Equal(header.IndexOf("Sh-Rd"), Column(rows[1], "SnkSt::"));
        Assert.Equal(header.IndexOf("Rd"), Column(rows[1], "\""));
    }

    [Fact]
    public void RequestWithoutData_IsDecodedWithoutThrowing()
    {
        // A fresh packet is a request with no 32-bit words, so its address is never read.
        new DecodeAuxHeader().DecodeHeaderFields(new DPAuxPacket());

        Assert.Equal(0, Helper.GetHelperObj.TransactRef.CurrentAddress);
    }

    [Fact]
    public void CaptureWithoutSync_IsNotDecoded()
    {
        DPAuxPacket pkt = new DecodeEngine().DecodePacket(new List<byte> { 0x55, 0x55, 0x55, 0x55 }, new DPAuxPacket());

        Assert.Empty(pkt.DataChunk32b);
        Assert.Contains(pkt.ErrorDetails, e => e.Description == "Start and stop SYNC is missing");
    }
}
