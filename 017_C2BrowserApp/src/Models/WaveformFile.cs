/*
 * Carries a single file path, null until assigned.
 */
using System.Web;

namespace C2BrowserApp.Models
{
    public class WaveformFile
    {
        public string FilePath;
    }
}
