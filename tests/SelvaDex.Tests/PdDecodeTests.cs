using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using SelvaDex.PD_Model;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class PdDecodeTests
{
    // Decodes a message as the capture decoder does: header fields, message type, then the payload.
    static PDMessage Decode(uint header, params uint[] words)
    {
        PDMessage msg = new PDMessage { Header = header, sopType = SOP_TYPE.SOP };
        msg.PdoByteList = UsbPDHelper.ConvertUNITtoBYTE(words.ToList());
        MessageHeader h = UsbPDHelper.UpdateMsgHeader(header);
        msg.msgType = UsbPDHelper.GetPD_MsgType(h.MsgType, h.NoOfDataObj, h.SpecRev, h.Extended);
        PDOData hdr = UsbPDHelper.GetHeaderDetails(header, msg.sopType, msg.msgType);
        msg.PdoList = UsbPDHelper.GetPdoDataListRev3(hdr, msg.sopType, msg.PdoByteList, msg.msgType, msg.IsTesterMsg, msg);
        return msg;
    }

    [Fact]
    public void SourceCapabilities_FixedPdosAreDecoded()
    {
        // Source_Capabilities, 2 objects, Rev 3.0, Source, DFP; 5 V/3 A and 9 V/3 A fixed PDOs.
        PDMessage msg = Decode(0x21A1, 0x0801912C, (180u << 10) | 300);

        Assert.Equal(MsgType.SourceCap, msg.msgType);
        Assert.Equal(2, msg.PdoList.Count);
        Assert.Equal(9.0, msg.PdoList[1].GetPDOElement(PDOEnum.Voltage).DecValue, 3);
        Assert.Equal(3.0, msg.PdoList[1].GetPDOElement(PDOEnum.Max_Current).DecValue, 3);
        Assert.Equal(2, UsbPDHelper.m_DUT_src_capList.Count);
    }

    [Fact]
    public void DiscoverIdentityAck_IdHeaderAndProductVdoAreDecoded()
    {
        // Vendor_Defined, 4 objects: VDM header (PD SID, structured, ACK, Discover Identity),
        // ID header (UFP peripheral, VID 0x1234), cert stat, product VDO (PID 0x5678, bcd 0x0100).
        PDMessage msg = Decode(0x41AF, 0xFF00A041, 0x50001234, 0, 0x56780100);

        Assert.Equal(MsgType.VendorDefined, msg.msgType);
        Assert.True(UsbPDHelper.TryGetPayloadMsgElement(msg.PdoList, PDOEnum.Command, out PDOElement cmd));
        Assert.Equal((uint)VDM_CMD.Discover_Identity, cmd.ParamValue);
        Assert.True(UsbPDHelper.TryGetPayloadMsgElement(msg.PdoList, PDOEnum.Command_Type, out PDOElement type));
        Assert.Equal((uint)VDM_CMD_Type.ACK, type.ParamValue);
        Assert.True(UsbPDHelper.TryGetPayloadMsgElement(msg.PdoList, PDOEnum.USB_Vendor_ID, out PDOElement vid));
        Assert.Equal(0x1234u, vid.ParamValue);
        Assert.True(UsbPDHelper.TryGetPayloadMsgElement(msg.PdoList, PDOEnum.USB_Product_ID, out PDOElement pid));
        Assert.Equal(0x5678u, pid.ParamValue);
    }

    [Fact]
    public void HeaderType_IsReadFromControlDataOrExtendedTable()
    {
        // Type 1 without data objects is GoodCRC, not Source_Capabilities.
        Assert.Equal(MsgType.GoodCRC, UsbPDHelper.GetPD_MsgType(1u, 0u, 2u, 0u));
        // Extended bit set, type 2 = Status; extended header: chunked, chunk 0, data size 7.
        MessageHeader h = UsbPDHelper.UpdateMsgHeader(0x9182);
        Assert.Equal(MsgType.Status, UsbPDHelper.GetPD_MsgType(h.MsgType, h.NoOfDataObj, h.SpecRev, h.Extended));
        PDOData ext = UsbPDHelper.GetExtendedHeaderDetails(0x8007);
        Assert.Equal(1u, ext.GetPDOElement(PDOEnum.Chunked).ParamValue);
        Assert.Equal(7u, ext.GetPDOElement(PDOEnum.DataSize).ParamValue);
    }
}
