/*
 * Holds a selected port number and a port value as strings, both starting empty rather than null.
 */
using System.Web;

namespace C2BrowserApp.Models
{
    public class ComPortStatusModel
    {
        public string CurrentSelectedPortNumber;
        public string ComPortValue;
        public ComPortStatusModel()
        {
            CurrentSelectedPortNumber = "";
            ComPortValue = "";
        }
    }
}
