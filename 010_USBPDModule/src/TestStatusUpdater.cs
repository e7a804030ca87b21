/*
 * Passes status text straight to the host application's status message.
 */
using AppFrameWork;

namespace USB_PDModule
{
    public class TestStatusUpdater
    {
        // Update the status label
        public void UpdateStatusLabel(string str)
        {
            FWAppObj.FWHost.StatusMessage = str;
        }
    }
}
