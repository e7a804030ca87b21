using System.Collections.Generic;
using SelvaDex;

namespace BeltaRex
{
    /// <summary>
    /// The tester's power role and contract settings that SetControllerConfiguration sends, in the
    /// frame of its other modes (configuration write D5 00 [command] [argument]):
    ///   13 [role]   the tester's power role: 00 sink, 01 source, 02 DRP (the values of
    ///               ControllerConfigEnum Sink, Source and DRP)
    ///   15 01       as sink, the tester answers a provider's Source_Capabilities with a Request
    ///               built from its own Sink_Capabilities (SendProviderRDO)
    ///   15 02       the tester keeps its SOP settings across role changes (SOP_RETAIN)
    ///   15 03       ... and its CC line state (SOP_Retain_CC_State)
    /// </summary>
    public partial class PD_Controller
    {
        const byte CMD_TESTER_ROLE = 0x13, CMD_CONTRACT = 0x15;

        static readonly Dictionary<ControllerConfigEnum, byte[]> ModeCommands = new Dictionary<ControllerConfigEnum, byte[]>
        {
            { ControllerConfigEnum.Sink, new[] { CMD_TESTER_ROLE, (byte)ControllerConfigEnum.Sink } },
            { ControllerConfigEnum.Source, new[] { CMD_TESTER_ROLE, (byte)ControllerConfigEnum.Source } },
            { ControllerConfigEnum.DRP, new[] { CMD_TESTER_ROLE, (byte)ControllerConfigEnum.DRP } },
            { ControllerConfigEnum.SendProviderRDO, new byte[] { CMD_CONTRACT, 0x01 } },
            { ControllerConfigEnum.SOP_RETAIN, new byte[] { CMD_CONTRACT, 0x02 } },
            { ControllerConfigEnum.SOP_Retain_CC_State, new byte[] { CMD_CONTRACT, 0x03 } },
        };

        /// <summary>The command of a role or contract mode, or null for the other modes.</summary>
        static byte[] ModeCommand(ControllerConfigEnum tMode)
        {
            byte[] command;
            return ModeCommands.TryGetValue(tMode, out command) ? command : null;
        }
    }
}
