/*
 * Holds connection defaults that test scripts read: two controller IP address strings, the cable
 * type (DRP) and the controller port (PORT1), all assigned in the constructor.
 */
using SelvaDex;
using IxneRio;

namespace C2APIScript.Scripts
{
    class ApiHelper
    {
        #region User Variables
        public string ControllerOneIPAddress;
        public string ControllerTwoIPAddress;
        public CableType Cable_Type = CableType.DRP;
        public ControllerPort Controller_Port;
        #endregion

        public ApiHelper()
        {
            ControllerOneIPAddress = "192.168.255.1";
            ControllerTwoIPAddress = "192.168.255.1";
            Cable_Type = CableType.DRP;
            Controller_Port = ControllerPort.PORT1;
        }
    }

}
