/*
 * Pairs an IP address string with an active flag, both filled only by the constructor.
 */
using System.Web;

namespace C2BrowserApp.Models
{
    public class C2AddressModel
    {
        public string IPAddress;
        public bool IsActive;

        public C2AddressModel(string ipAddress, bool isActive)
        {
            IPAddress = ipAddress;
            IsActive = isActive;
        }
    }
}
