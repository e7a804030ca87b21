using System.Collections.Generic;
using AppFrameWork;

namespace DPAUXModule
{
    /// <summary>
    /// Whether a DP AUX packet is a request from the source or a reply from the sink.
    /// </summary>
    public enum CommandDirection
    {
        REQUEST,
        REPLY,
        NONE
    }

    /// <summary>
    /// DPCD registers named by their address.
    /// </summary>
    public enum DPConfigRegisterMapping
    {
        NONE = -1,
        REGIONAL_BACKLIGHT_BASE_14 = 0x0074E
    }

    public static partial class DP_ConfigRegMapping
    {
        /// <summary>
        /// Describes each payload byte of a packet by the DPCD register it lands in (address + byte index)
        /// and returns the register of the first byte.
        /// </summary>
        public static DPConfigRegisterMapping GetDPConfigReg(int regAddress, ref List<BitsDiscription> payloadDetails, List<byte> payload, DPAuxPackets packet, Host host)
        {
            DPConfigRegisterMapping firstReg = DPConfigRegisterMapping.NONE;
            m_Host = host;
            m_RegisterAddress = regAddress;
            m_PayloadDetailsList = payloadDetails;
            m_PayloadList = payload;
            for (m_RegisterStartCount = 0; m_RegisterStartCount < payload.Count; m_RegisterStartCount++)
            {
                m_RegValues = payload[m_RegisterStartCount];
                DPConfigRegisterMapping reg = (DPConfigRegisterMapping)(m_RegisterAddress + m_RegisterStartCount);
                if (reg == DPConfigRegisterMapping.REGIONAL_BACKLIGHT_BASE_14)
                    GET_REGIONAL_BACKLIGHT_BASE_14_REG_DETAILS();
                else
                {
                    reg = DPConfigRegisterMapping.NONE;
                    GET_INVALID_REG_DETAILS();
                }
                if (m_RegisterStartCount == 0)
                    firstReg = reg;
            }
            return firstReg;
        }
    }
}
