/*
 * Holds a single waveform file path, which starts null because no constructor assigns it.
 */
namespace C2BrowserApp.Models
{
#pragma warning disable CS1591

    public class WaveformFile
    {
        public string FilePath;

    }
#pragma warning restore CS1591
}
