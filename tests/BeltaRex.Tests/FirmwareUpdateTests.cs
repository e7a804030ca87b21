using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using C2Tester;
using Xunit;

namespace BeltaRex.Tests
{
    public partial class DriverTests
    {
        /// <summary>The update sequence of FirmwareUpdateManager: a chunk is taken only in boot mode after an erase.</summary>
        [Fact]
        public void FirmwareChunkIsWrittenOnlyAfterBootModeAndErase()
        {
            TesterServer server = StartStandIn();
            PD_Controller controller = new PD_Controller();
            List<byte> chunk = Enumerable.Repeat((byte)0x5A, 256).ToList();
            Assert.False(controller.Firmware_Update(chunk, Firmware_Selection.USB_SIDE_FIRMWARE));
            Assert.Equal(SSBLWriteStatus.Failed, controller.Get_PPS_Eload_Update_Status(Firmware_Selection.USB_SIDE_FIRMWARE));
            Assert.True(controller.Firmware_Program_Selection(Firmware_Selection.USB_SIDE_FIRMWARE, Program_Mode_Selection.BOOT_MODE));
            Assert.Equal(Get_Program_Mode.BOOT_OR_LEGACY_MODE, controller.Get_SSBL_Program_Mode(Check_Program_Mode.USB_SIDE));
            Assert.True(controller.Firmware_Flash_Erase(Firmware_Selection.USB_SIDE_FIRMWARE));
            Assert.True(controller.Firmware_Update(chunk, Firmware_Selection.USB_SIDE_FIRMWARE));
            server.Stop();
        }
    }
}
