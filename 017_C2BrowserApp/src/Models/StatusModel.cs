/*
 * Pairs the host application state with the Ethernet connection state, both passed in at
 * construction.
 */
using AppFrameWork;
using System.Web;

namespace C2BrowserApp.Models
{
    public class StatusModel
    {
        public HostState AppState;
        public EthernetConnectionState ConnectionState;
        public StatusModel(HostState appState, EthernetConnectionState connectionState)
        {
            AppState = appState;
            ConnectionState = connectionState;
        }
    }
}
