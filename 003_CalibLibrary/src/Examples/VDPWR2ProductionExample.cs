/*
 * Console demonstrations of VDPWR2ADCDecoderManager, the shared decoder reached through its
 * Instance property. The three working demos load a calibration image with LoadData, then turn raw
 * ADC samples into values with QuickDecode and print each step. CompleteProductionExample also
 * queries readiness, channel details and calibration state; MultiLibraryExample compares three
 * reads of Instance; PerformanceTestExample times 1000 decodes. MigrationGuideExample only prints
 * text. Hardware reads come from two private helpers that return a fixed buffer and a fixed
 * sample.
 */
using System;
using System.Linq;
using CalibLibrary.Common;
using CalibLibrary.Common.Interfaces;

namespace CalibLibrary.Examples
{
    /// <summary>
    /// Production-ready examples showing comprehensive usage patterns
    /// </summary>
    public class VDPWR2ProductionExample
    {
        /// <summary>
        /// Complete example showing VDPWR2.0 calibration workflow
        /// </summary>
        public static void CompleteProductionExample()
        {
            // Runs seven numbered steps in order; decoding only proceeds after LoadData returns
            // true.
            Console.WriteLine("=== VDPWR2.0 Complete Production Example ===");
            
            // Step 1: Initialize the decoder manager (singleton)
            Console.WriteLine("\n1. Application Initialization:");
            // Instance is read again in the other demos, and MultiLibraryExample compares the
            // references from three such reads.
            var decoder = VDPWR2ADCDecoderManager.Instance;
            Console.WriteLine("   ADC Decoder Manager initialized");
            
            // Step 2: Load calibration data from FRAM
            Console.WriteLine("\n2. Load Calibration Data:");
            // The helper returns a new 2048-byte array of zeros, so whether LoadData accepts it
            // depends on the decoder's own checks.
            byte[] framData = ReadFRAMFromHardware();
            // LoadData reports success as a bool; the value is printed before it is checked below.
            bool loadSuccess = decoder.LoadData(framData);
            Console.WriteLine($"   Calibration data loaded: {loadSuccess}");
            
            // Returning here skips every decode below, so nothing is decoded after a failed load.
            if (!loadSuccess)
            {
                Console.WriteLine("   ERROR: Failed to load calibration data");
                return;
            }
            
            // Step 3: Verify system is ready
            Console.WriteLine("\n3. System Verification:");
            // The result is only printed; a false value does not stop the steps that follow.
            bool isReady = decoder.IsReady();
            Console.WriteLine($"   System ready: {isReady}");
            
            // Step 4: Decode single channel measurements
            Console.WriteLine("\n4. Single Channel Measurement:");
            var channel = VDPWR2_BaseBoardChannels.VBUS_VOLTAGE;
            // ReadADCFromHardware returns 1500, so this decodes raw sample 1500 on VBUS_VOLTAGE.
            int rawSample = ReadADCFromHardware();
            double voltage = decoder.QuickDecode(channel, rawSample);
            Console.WriteLine($"   Raw Sample: {rawSample}");
            Console.WriteLine($"   Decoded Voltage: {voltage:F3}V");
            
            // Step 5: Decode multiple channels
            Console.WriteLine("\n5. Multi-Channel Measurement:");
            var channels = new[]
            {
                VDPWR2_BaseBoardChannels.VBUS_VOLTAGE,
                VDPWR2_BaseBoardChannels.VBUS_CURRENT,
                VDPWR2_BaseBoardChannels.HSADC_VBUS_VOLTAGE,
                VDPWR2_BaseBoardChannels.HSADC_VBUS_CURRENT
            };
            
            // Each channel reads its own sample, but since the helper returns 1500 every time, all
            // four channels decode the same raw value.
            foreach (var ch in channels)
            {
                int sample = ReadADCFromHardware();
                double result = decoder.QuickDecode(ch, sample);
                Console.WriteLine($"   {ch}: {result:F3}");
            }
            
            // Step 6: Get channel information
            Console.WriteLine("\n6. Channel Information:");
            // A null result skips the block, so this step then prints only its heading.
            var channelInfo = decoder.GetChannelInfo(channel);
            if (channelInfo != null)
            {
                Console.WriteLine($"   Channel: {channelInfo.Channel}");
                Console.WriteLine($"   Type: {channelInfo.ChannelType}");
                Console.WriteLine($"   ADC Type: {channelInfo.ADCType}");
                Console.WriteLine($"   Calibration Points: {channelInfo.CalibrationPoints}");
                Console.WriteLine($"   Is Calibrated: {channelInfo.IsCalibrated}");
            }
            
            // Step 7: Error handling example
            Console.WriteLine("\n7. Error Handling:");
            bool isCalibrated = decoder.IsChannelCalibrated(channel);
            Console.WriteLine($"   Channel calibrated: {isCalibrated}");
            
            // Try to decode with invalid sample (should return NaN)
            double errorResult = decoder.QuickDecode(channel, -1);
            // A non-NaN result prints nothing here, so this step shows no output when -1 decodes
            // to a number.
            if (double.IsNaN(errorResult))
            {
                Console.WriteLine($"   Invalid input handled correctly (NaN returned)");
            }
            
            Console.WriteLine("\n=== Production Example Complete ===");
        }

        /// <summary>
        /// Example showing multi-library usage
        /// </summary>
        public static void MultiLibraryExample()
        {
            Console.WriteLine("=== Multi-Library Usage Example ===");
            
            // Simulate multiple libraries accessing the same decoder
            Console.WriteLine("\nLibrary A: Data Loading");
            // The three variables mirror separate libraries that each read Instance on their own.
            var decoderA = VDPWR2ADCDecoderManager.Instance;
            byte[] framData = ReadFRAMFromHardware();
            bool loaded = decoderA.LoadData(framData);
            Console.WriteLine($"   Data loaded: {loaded}");
            
            Console.WriteLine("\nLibrary B: Measurement");
            var decoderB = VDPWR2ADCDecoderManager.Instance; // Same instance
            var channel = VDPWR2_BaseBoardChannels.VBUS_VOLTAGE;
            // A literal raw sample of 1500 is decoded here instead of a helper read.
            double voltage = decoderB.QuickDecode(channel, 1500);
            Console.WriteLine($"   Measured voltage: {voltage:F3}V");
            
            Console.WriteLine("\nLibrary C: Analysis");
            var decoderC = VDPWR2ADCDecoderManager.Instance; // Same instance
            bool calibrated = decoderC.IsChannelCalibrated(channel);
            Console.WriteLine($"   Channel calibrated: {calibrated}");
            
            // Verify all references point to same instance
            bool sameInstance = decoderA == decoderB && decoderB == decoderC;
            Console.WriteLine($"\nSingleton verification: {sameInstance}");
            Console.WriteLine("   All libraries share the same decoder instance");
            
            Console.WriteLine("\n=== Multi-Library Example Complete ===");
        }

        /// <summary>
        /// Performance test example
        /// </summary>
        public static void PerformanceTestExample()
        {
            Console.WriteLine("=== Performance Test Example ===");
            
            // The LoadData result is ignored, so the timing runs even when loading fails.
            var decoder = VDPWR2ADCDecoderManager.Instance;
            byte[] framData = ReadFRAMFromHardware();
            decoder.LoadData(framData);
            
            var channel = VDPWR2_BaseBoardChannels.VBUS_VOLTAGE;
            int testSamples = 1000;
            
            Console.WriteLine($"\nTesting {testSamples} decode operations...");
            
            // Performance test
            var startTime = DateTime.UtcNow;
            
            for (int i = 0; i < testSamples; i++)
            {
                // With 1000 samples, i % 2000 equals i, so samples run from 1000 to 1999 and never
                // wrap.
                int sample = 1000 + (i % 2000); // Vary samples
                // The decoded value is discarded; only the time spent in QuickDecode counts here.
                double result = decoder.QuickDecode(channel, sample);
            }
            
            var endTime = DateTime.UtcNow;
            var duration = endTime - startTime;
            // Example: 1000 samples in 0.05 s gives 20000 samples/second; a measured duration of
            // zero makes this infinity.
            var rate = testSamples / duration.TotalSeconds;
            
            Console.WriteLine($"\nPerformance Results:");
            Console.WriteLine($"   Total samples: {testSamples}");
            Console.WriteLine($"   Duration: {duration.TotalMilliseconds:F0}ms");
            Console.WriteLine($"   Throughput: {rate:F0} samples/second");
            // For the same run, 50 ms over 1000 samples prints 0.050 ms per sample.
            Console.WriteLine($"   Average per sample: {duration.TotalMilliseconds / testSamples:F3}ms");
            
            Console.WriteLine("\n=== Performance Test Complete ===");
        }

        /// <summary>
        /// Migration guide example
        /// </summary>
        public static void MigrationGuideExample()
        {
            // Prints text only; it calls nothing on the decoder and loads no data.
            Console.WriteLine("=== Migration Guide Example ===");
            
            Console.WriteLine("\nBEFORE (Existing VdpwrSystemData usage):");
            Console.WriteLine("   var systemData = new VdpwrSystemData();");
            Console.WriteLine("   systemData.LoadSysDataFromFRAM(framData);");
            Console.WriteLine("   double voltage = systemData.DecodeADC(VBUS_VOLTAGE, rawSample);");
            
            Console.WriteLine("\nAFTER (New unified approach):");
            Console.WriteLine("   var manager = VDPWR2ADCDecoderManager.Instance;");
            Console.WriteLine("   manager.LoadData(framData);");
            Console.WriteLine("   double voltage = manager.QuickDecode(VBUS_VOLTAGE, rawSample);");
            
            Console.WriteLine("\nBenefits of Migration:");
            Console.WriteLine("   ✅ Same performance (uses existing VdpwrSystemData internally)");
            Console.WriteLine("   ✅ Same accuracy (uses existing calibration data)");
            Console.WriteLine("   ✅ Multi-library support (singleton across libraries)");
            Console.WriteLine("   ✅ Cleaner API (simplified interface)");
            Console.WriteLine("   ✅ Future-ready (easy migration to microservice)");
            Console.WriteLine("   ✅ Better error handling (returns NaN for errors)");
            
            Console.WriteLine("\nMigration Steps:");
            Console.WriteLine("   1. Replace 'new VdpwrSystemData()' with 'VDPWR2ADCDecoderManager.Instance'");
            Console.WriteLine("   2. Replace 'LoadSysDataFromFRAM()' with 'LoadData()'");
            Console.WriteLine("   3. Replace 'DecodeADC()' with 'QuickDecode()'");
            Console.WriteLine("   4. Update error handling (check for NaN instead of 0)");
            
            Console.WriteLine("\n=== Migration Guide Complete ===");
        }

        // Helper methods for examples
        private static byte[] ReadFRAMFromHardware()
        {
            // Placeholder implementation
            return new byte[2048]; // Sample FRAM data
        }

        /// <summary>
        /// Returns 1500 on every call, so every decode in these demos sees the same raw value
        /// unless a literal is passed.
        /// </summary>
        private static int ReadADCFromHardware()
        {
            // Placeholder implementation
            return 1500; // Sample ADC value
        }
    }
}
