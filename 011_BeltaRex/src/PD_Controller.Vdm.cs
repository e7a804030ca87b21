using System.Collections.Generic;
using NorveVo;
using SelvaDex;
using AppFrameWork;

namespace BeltaRex
{
    /// <summary>
    /// VDM, SVID and DisplayPort alt mode settings of the tester (responder answers and initiator
    /// sequences). Each is one configuration write D5 00 B1 [item] [args] (CMD_VDM_CONFIG), SVIDs
    /// LE16, VDOs LE32.
    /// </summary>
    public partial class PD_Controller
    {
        const byte CMD_VDM_CONFIG = 0xB1;

        const byte VDM_ENTER_MODE_RESP = 0x01, VDM_SVID_RESP_LIST = 0x02, VDM_SINK_PACKETS = 0x03, VDM_SOURCE_PACKETS = 0x04,
                   VDM_DISCOV_MODE_RESP = 0x05, VDM_TESTER_SINK = 0x06, VDM_TESTER_SINK_DPSW = 0x07, VDM_DP_STATUS_RESP = 0x08,
                   VDM_DISCOV_ID_RESP = 0x09, VDM_DISCOV_MODE_INIT = 0x0A, VDM_DISCOV_SVID_INIT = 0x0B, VDM_DISCOV_ID_INIT = 0x0C,
                   VDM_GENERIC_RESP = 0x0D, VDM_SVID_RESP = 0x0E, VDM_ENTER_MODE_INIT = 0x0F, VDM_DP_CONFIG_INIT = 0x10,
                   VDM_EXIT_MODE_INIT = 0x11, VDM_SINK_PACKETS_ERROR = 0x12, VDM_TESTER_SOURCE = 0x13, VDM_ATTENTION = 0x14;

        bool VdmConfig(string desc, byte item, params byte[] args)
        {
            return ProtocolWrite(DEST_CONFIG, CMD_VDM_CONFIG, desc, item, args);
        }

        static List<byte> Vdos(IEnumerable<uint> vdos)
        {
            List<byte> b = new List<byte>();
            foreach (uint v in vdos)
                b.AddRange(Le32(v));
            return b;
        }

        /// <summary>
        /// DisplayPort Status VDO: bits 0-1 DFP_D/UFP_D connected, 2 power low, 3 enabled,
        /// 4 multi-function preferred, 5 USB configuration request, 6 exit DP mode request,
        /// 7 HPD state, 8 IRQ_HPD. The SVID is not part of the VDO.
        /// </summary>
        public uint GetVdoDpAltModeStatus_Response_UFP(uint svid, uint connected, uint powerLow, uint enabled, uint multiFunction, uint usbConfigRequest,
                                                       uint exitRequest, uint hpdState, uint irqHpd)
        {
            return (connected & 3) | (powerLow & 1) << 2 | (enabled & 1) << 3 | (multiFunction & 1) << 4 | (usbConfigRequest & 1) << 5
                   | (exitRequest & 1) << 6 | (hpdState & 1) << 7 | (irqHpd & 1) << 8;
        }

        /// <summary>B1 08 [SVID] [Status VDO]: the tester's answer to DisplayPort Status.</summary>
        public bool ConfigureDpAltModeStatus_Response_UFP(uint svid, uint statusVdo)
        {
            return VdmConfig("ConfigureDpAltModeStatus_Response_UFP", VDM_DP_STATUS_RESP, Bytes(Le16((int)svid), Le32(statusVdo)).ToArray());
        }

        /// <summary>The same, the Status VDO built from its fields.</summary>
        public bool ConfigureDpAltModeStatus_Response_UFP(uint svid, uint connected, uint powerLow, uint enabled, uint multiFunction, uint usbConfigRequest = 0,
                                                          uint exitRequest = 0, uint hpdState = 0, uint irqHpd = 0)
        {
            return ConfigureDpAltModeStatus_Response_UFP(svid, GetVdoDpAltModeStatus_Response_UFP(svid, connected, powerLow, enabled, multiFunction, usbConfigRequest, exitRequest, hpdState, irqHpd));
        }

        /// <summary>B1 14 [SVID] [Status VDO] [send] [repeat]: the tester sends Attention with this status.</summary>
        public bool ConfigureDpAltModeAttention(uint svid, uint connected, uint powerLow, uint enabled, uint multiFunction, uint usbConfigRequest,
                                                uint exitRequest, uint hpdState, uint irqHpd, bool send, bool repeat)
        {
            uint vdo = GetVdoDpAltModeStatus_Response_UFP(svid, connected, powerLow, enabled, multiFunction, usbConfigRequest, exitRequest, hpdState, irqHpd);
            return VdmConfig("ConfigureDpAltModeAttention", VDM_ATTENTION, Bytes(Le16((int)svid), Le32(vdo), new[] { Flag(send), Flag(repeat) }).ToArray());
        }

        /// <summary>
        /// B1 05 [SVID] [DP Capabilities VDO]: the tester's Discover Modes answer. VDO bits 0-1 port
        /// capability, 2-5 signaling, 6 receptacle, 7 USB 2.0 signaling not used, 8-15 DFP_D pin
        /// assignments, 16-23 UFP_D pin assignments, 30-31 DPAM version.
        /// </summary>
        public bool ConfigureDpAltModeVDM_DiscovMode_Response(uint svid, uint portCapability, uint signaling, uint receptacle_Indication, uint usb2Signaling,
                                                              uint dfp_d_Pin_Assignments, uint ufp_d_Pin_Assignments, uint DPAMVersion)
        {
            uint vdo = (portCapability & 3) | (signaling & 0xF) << 2 | (receptacle_Indication & 1) << 6 | (usb2Signaling & 1) << 7
                       | (dfp_d_Pin_Assignments & 0xFF) << 8 | (ufp_d_Pin_Assignments & 0xFF) << 16 | (DPAMVersion & 3) << 30;
            return VdmConfig("ConfigureDpAltModeVDM_DiscovMode_Response", VDM_DISCOV_MODE_RESP, Bytes(Le16((int)svid), Le32(vdo)).ToArray());
        }

        /// <summary>B1 01 [SVID] [ACK]: the tester's Enter Mode answer (ACK or NAK).</summary>
        public bool ConfigureDpAltModeVDM_Enter_Mode_Resp(uint svid, bool ack = true)
        {
            return VdmConfig("ConfigureDpAltModeVDM_Enter_Mode_Resp", VDM_ENTER_MODE_RESP, Bytes(Le16((int)svid), new[] { Flag(ack) }).ToArray());
        }

        /// <summary>B1 02 [count] [SVID ...]: the SVIDs of the tester's Discover SVIDs answer (as UFP).</summary>
        public bool Configure_SVID_Response_UFP(List<uint> svids)
        {
            List<byte> wBuffer = new List<byte> { (byte)svids.Count };
            foreach (uint svid in svids)
                wBuffer.AddRange(Le16((int)svid));
            return VdmConfig("Configure_SVID_Response_UFP", VDM_SVID_RESP_LIST, wBuffer.ToArray());
        }

        /// <summary>B1 0E [SVID 1..4]: the same with four fixed SVIDs (0 ends the list).</summary>
        public bool ConfigureDpAltModeSVID_Response_UFP(uint svid1, uint svid2, uint svid3, uint svid4)
        {
            return VdmConfig("ConfigureDpAltModeSVID_Response_UFP", VDM_SVID_RESP, Bytes(Le16((int)svid1), Le16((int)svid2), Le16((int)svid3), Le16((int)svid4)).ToArray());
        }

        /// <summary>B1 09 [SOP] [count] [VDO ...]: the tester's Discover Identity answer on this SOP.</summary>
        public bool ConfigureDpAltModeVDM_DiscoverID_Response(SOP_TYPE sopType, List<uint> vdos)
        {
            return VdmConfig("ConfigureDpAltModeVDM_DiscoverID_Response", VDM_DISCOV_ID_RESP, Bytes(new[] { (byte)sopType, (byte)vdos.Count }, Vdos(vdos)).ToArray());
        }

        /// <summary>B1 0D [VDM command] [SOP] [count] [VDO ...]: the tester's answer to this VDM command.</summary>
        public bool Configure_VDM_Response_GENERIC(VDM_CMD vdmCmd, VendorDefinedMessage vdm, SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            List<uint> vdos = vdm.GetByteData();
            return VdmConfig("Configure_VDM_Response_GENERIC :" + vdmCmd.DeclaredName(), VDM_GENERIC_RESP, Bytes(new[] { (byte)vdmCmd, (byte)sopType, (byte)vdos.Count }, Vdos(vdos)).ToArray());
        }

        /// <summary>
        /// B1 03 [eight flags] [SVID count] [repeat count]: the VDM answers of the tester as sink
        /// (flags: SOP enable, repeat on RX, manual mode, auto continue, ...).
        /// </summary>
        public bool ConfigureSink_VDMPackets(bool f1, bool f2 = false, bool f3 = false, bool f4 = false, bool f5 = false, bool f6 = false, bool f7 = false, bool f8 = false,
                                             int svidCount = 0, int repeatCount = 0)
        {
            return VdmConfig("ConfigureSink_VDMPackets", VDM_SINK_PACKETS, Flag(f1), Flag(f2), Flag(f3), Flag(f4), Flag(f5), Flag(f6), Flag(f7), Flag(f8), (byte)svidCount, (byte)repeatCount);
        }

        /// <summary>B1 04 [eight flags] [SVID count] [repeat count]: the same as source.</summary>
        public bool ConfigureSource_VDMPackets(bool f1, bool f2 = false, bool f3 = false, bool f4 = false, bool f5 = false, bool f6 = false, bool f7 = false, bool f8 = false,
                                               int svidCount = 0, int repeatCount = 0)
        {
            return VdmConfig("ConfigureSource_VDMPackets", VDM_SOURCE_PACKETS, Flag(f1), Flag(f2), Flag(f3), Flag(f4), Flag(f5), Flag(f6), Flag(f7), Flag(f8), (byte)svidCount, (byte)repeatCount);
        }

        /// <summary>B1 12: the sink's VDM answers of the error case.</summary>
        public bool ConfigureSink_VDMPackets_ForErrorCase()
        {
            return VdmConfig("ConfigureSink_VDMPackets_ForErrorCase", VDM_SINK_PACKETS_ERROR);
        }

        /// <summary>B1 06 [four flags]: DP alt mode VDM answers of the tester as sink.</summary>
        public bool ConfigureDpAltModeVDM_TesterSinkMode(bool f1, bool f2 = true, bool f3 = true, bool f4 = true)
        {
            return VdmConfig("ConfigureDpAltModeVDM_TesterSinkMode", VDM_TESTER_SINK, Flag(f1), Flag(f2), Flag(f3), Flag(f4));
        }

        /// <summary>B1 07 [four flags]: the same with the DP switch configuration.</summary>
        public bool ConfigureDpAltModeVDM_TesterSinkMode_DPSWConfig(bool f1, bool f2, bool f3, bool f4)
        {
            return VdmConfig("ConfigureDpAltModeVDM_TesterSinkMode_DPSWConfig", VDM_TESTER_SINK_DPSW, Flag(f1), Flag(f2), Flag(f3), Flag(f4));
        }

        /// <summary>B1 13: DP alt mode VDM sequence of the tester as source.</summary>
        public bool ConfigureDpAltModeVDM_TesterSourceMode()
        {
            return VdmConfig("ConfigureDpAltModeVDM_TesterSourceMode", VDM_TESTER_SOURCE);
        }

        /// <summary>B1 0C [on] [option]: the tester starts with Discover Identity.</summary>
        public bool ConfigureDpAltModeVDM_DISCOV_ID_INIT(bool enable, bool option = false)
        {
            return VdmConfig("ConfigureDpAltModeVDM_DISCOV_ID_INIT", VDM_DISCOV_ID_INIT, Flag(enable), Flag(option));
        }

        /// <summary>B1 0B [on] [option]: the tester sends Discover SVIDs.</summary>
        public bool ConfigureDpAltModeVDM_DISCOV_SVID_INIT(bool enable, bool option = false)
        {
            return VdmConfig("ConfigureDpAltModeVDM_DISCOV_SVID_INIT", VDM_DISCOV_SVID_INIT, Flag(enable), Flag(option));
        }

        /// <summary>B1 0A [SVID] [on] [option]: the tester sends Discover Modes for this SVID.</summary>
        public bool Configure_DpAltMode_VDM_DISCOV_MODE_INIT(uint svid, bool enable, bool option = false)
        {
            return VdmConfig("Configure_DpAltMode_VDM_DISCOV_MODE_INIT", VDM_DISCOV_MODE_INIT, Bytes(Le16((int)svid), new[] { Flag(enable), Flag(option) }).ToArray());
        }

        /// <summary>B1 0F [SVID] [mode] [on] [option]: the tester sends Enter Mode.</summary>
        public bool Configure_DpAltMode_VDM_ENTER_MODE_INIT(uint svid, uint mode, bool enable, bool option)
        {
            return VdmConfig("Configure_DpAltMode_VDM_ENTER_MODE_INIT", VDM_ENTER_MODE_INIT, Bytes(Le16((int)svid), new[] { (byte)mode, Flag(enable), Flag(option) }).ToArray());
        }

        /// <summary>B1 11 [SVID] [on] [option]: the tester sends Exit Mode.</summary>
        public bool Configure_DpAltMode_VDM_DISCOV_EXIT_MODE_INIT(uint svid, bool enable, bool option)
        {
            return VdmConfig("Configure_DpAltMode_VDM_DISCOV_EXIT_MODE_INIT", VDM_EXIT_MODE_INIT, Bytes(Le16((int)svid), new[] { Flag(enable), Flag(option) }).ToArray());
        }

        /// <summary>
        /// B1 10 [SVID] [configuration VDO]: the tester sends DisplayPort Configure; VDO bits 0-1
        /// select configuration, 2-5 signaling, 8-15 pin assignment.
        /// </summary>
        public bool Configure_DpAltMode_VDM_DP_CONFIG_INIT(uint svid, uint selectConfiguration, uint signaling, uint pinAssignment)
        {
            uint vdo = (selectConfiguration & 3) | (signaling & 0xF) << 2 | (pinAssignment & 0xFF) << 8;
            return VdmConfig("Configure_DpAltMode_VDM_DP_CONFIG_INIT", VDM_DP_CONFIG_INIT, Bytes(Le16((int)svid), Le32(vdo)).ToArray());
        }
    }
}
