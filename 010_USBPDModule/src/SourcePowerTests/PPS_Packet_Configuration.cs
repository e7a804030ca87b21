/*
 * Holds the settings for one PPS request packet check: message type, configured voltage and
 * current, PDO index, load percentage and whether load is validated. It also records where the
 * matching CC-line packet was found, which starts unset.
 */
using SelvaDex;

namespace USB_PDModule.SourcePowerTests
{
    public class PPS_Packet_Configuration
    {
        MsgType m_MsgType = MsgType.NONE;
        uint m_ConfiguredVoltage = 0;
        uint m_ConfiguredCurrent = 0;
        int m_PdoIndex = 0;
        int m_CClinePacketIndex = 0;
        bool m_IsPacketFound = false;
        double m_LoadPercentage = 0;
        bool m_ValidateCurrent = false;

        public double LoadPercentage { get => m_LoadPercentage;  }
        /// <summary>
        /// Write-only: setting the index also marks the packet as found, and no shown code clears
        /// that flag again.
        /// </summary>
        public int SetCCLinePacketIndex { set { m_CClinePacketIndex = value; m_IsPacketFound = true; } }
        public int PacketIndex { get => m_CClinePacketIndex;  }
        public bool IsProtocolIndexFound { get => m_IsPacketFound; }
        public bool IsLoadValidationRequried { get => m_ValidateCurrent; }

        /// <summary>
        /// Unlike the other settings, this is a public field and can be changed after construction.
        /// </summary>
        public bool IsVoltageIncrementing = true;

        /// <summary>
        /// Defaults mean a bare call uses an 80% load with load validation on, voltage 0 and PDO
        /// index 0.
        /// </summary>
        public PPS_Packet_Configuration(MsgType msgType, uint current, uint voltage = 0, int pdoIndex = 0, double loadPerc = 0.8,bool validateLoad = true, bool iSVoltageIncrementing = true)
        {
            m_MsgType = msgType;
            m_ConfiguredCurrent = current;
            m_ConfiguredVoltage = voltage;
            m_PdoIndex = pdoIndex;
            m_LoadPercentage = loadPerc;
            m_ValidateCurrent = validateLoad;
            IsVoltageIncrementing = iSVoltageIncrementing;
        }

        public MsgType MsgType => m_MsgType;
        public uint ConfiguredVoltage => m_ConfiguredVoltage;
        public uint ConfiguredCurrent => m_ConfiguredCurrent;
        public int PdoIndex => m_PdoIndex;
    }
}
