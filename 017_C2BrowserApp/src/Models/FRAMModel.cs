/*
 * Wraps a single data string that starts empty.
 */
using System.Web;

namespace C2BrowserApp.Models
{
    public class FRAMModel
    {
        public string data = "";
        public FRAMModel()
        {
        }
    }
}
