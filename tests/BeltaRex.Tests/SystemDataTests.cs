using System.Collections.Generic;
using System.Text;
using CalibLibrary.C2SysData.C2EPR.Baseboard;
using CalibLibrary.Helper;
using Xunit;

namespace BeltaRex.Tests
{
    public class SystemDataTests
    {
        [Fact]
        public void FramImageWithSystemDetailsBlockIsDecoded()
        {
            // SYSTEM_DETAILS block (80 bytes in BlockCheckList): marker, id 0, FRAM revision, serial,
            // IDN (50), SOM/base/e-load/noise/PPS number and revision, licence and usage words, ';'.
            List<byte> block = new List<byte> { 0x0A, 0x0A, 0x00, 9, 0xD2, 0x04 };
            block.AddRange(Encoding.ASCII.GetBytes("C2 stand-in".PadRight(50, '\0')));
            block.AddRange(new byte[] { 7, 0, 1, 8, 0, 2, 9, 0, 3, 10, 0, 4, 11, 0, 5 });
            block.AddRange(new byte[8]);
            block.Add(0x3B);
            List<byte> image = new List<byte> { 0x0A, 0x0A, 0, 0 };
            image.AddRange(block);
            image[2] = (byte)image.Count;
            HelperModule.ApplicationType = CalibLibrary.AppType.C2Gen2;
            C2SystemData sysData = new C2SystemData();
            sysData.LoadData(image.ToArray());
            Assert.True(sysData.IsDataLoaded);
            Assert.Equal(9, sysData.FRAMRev);
            Assert.Equal(1234, sysData.Systemdata.SysSerialNumber);
            Assert.Equal(10, sysData.Systemdata.NoiceBoard_Number);
            Assert.Equal(0, sysData.Systemdata.License);
        }

        [Fact]
        public async System.Threading.Tasks.Task C2FramImageEndingWithItsLastBlockLoads()
        {
            // C2 layout: header, total length 12, one MANUFACTURING_DETAILS block (marker, id 1, month 6,
            // year 2024, location 1, ';') whose ';' is the image's last byte.
            byte[] image = { 0x0A, 0x0A, 12, 0, 0x0A, 0x0A, 1, 6, 0xE8, 0x07, 1, 0x3B };
            HelperModule.ApplicationType = CalibLibrary.AppType.C2;
            C2SystemData sysData = new C2SystemData();
            var load = System.Threading.Tasks.Task.Run(() => sysData.LoadSysDataFromFRAM(image));
            Assert.Same(load, await System.Threading.Tasks.Task.WhenAny(load, System.Threading.Tasks.Task.Delay(10000)));
            Assert.Equal(new System.DateTime(2024, 6, 1), sysData.Systemdata.Manufacturing_Date);
        }

        [Fact]
        public async System.Threading.Tasks.Task VdpwrFramImageEndingWithItsLastBlockLoads()
        {
            // Header, total length 14, one MANUFACTURING_DETAILS block (marker, id 1, block length 10,
            // month 6, year 2024, location 1, ';') whose ';' is the image's last byte.
            byte[] image = { 0x0A, 0x0A, 14, 0, 0x0A, 0x0A, 1, 10, 0, 6, 0xE8, 0x07, 1, 0x3B };
            var sysData = new CalibLibrary.SysData.VDPWR2_0.Baseboard.VdpwrSystemData();
            var load = System.Threading.Tasks.Task.Run(() => sysData.LoadSysDataFromFRAM(image));
            Assert.Same(load, await System.Threading.Tasks.Task.WhenAny(load, System.Threading.Tasks.Task.Delay(10000)));
            Assert.True(await load);
            Assert.Equal(new System.DateTime(2024, 6, 1), sysData.Systemdata.Manufacturing_Date);
        }

        [Fact]
        public async System.Threading.Tasks.Task VdpwrDecodeWhileTheSameImageReloadsGivesItsCalibratedValue()
        {
            // Header, total length 24, one ADC bank 1 block (marker, id 3, block length 18) holding the VBUS voltage
            // record (bank 1, channel 0, two points, 'V': value 0 at sample 0, value 50 at sample 1000, ';'), then ";;".
            byte[] image = { 0x0A, 0x0A, 24, 0, 0x0A, 0x0A, 3, 18, 0, 1, 0, 2, (byte)'V', 0, 0, 0, 0, 50, 0, 0xE8, 0x03, 0x3B, 0x3B, 0x3B };
            var decoder = new CalibLibrary.SysData.VDPWR2_0.VdpwrADCDecoder(new CalibLibrary.SysData.VDPWR2_0.Baseboard.VdpwrSystemData());
            decoder.LoadData(image);
            double expected = decoder.DecodeADC(CalibLibrary.VDPWR2_BaseBoardChannels.VBUS_VOLTAGE, 500);
            Assert.False(double.IsNaN(expected));
            var reload = System.Threading.Tasks.Task.Run(() => { for (int i = 0; i < 20000; i++) decoder.LoadData(image); });
            int wrong = 0;
            while (!reload.IsCompleted)
                if (!decoder.DecodeADC(CalibLibrary.VDPWR2_BaseBoardChannels.VBUS_VOLTAGE, 500).Equals(expected))
                    wrong++;
            await reload;
            Assert.Equal(0, wrong);
        }
    }
}
