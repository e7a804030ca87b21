/*
 * Event data holding how many channels are selected.
 */
using System;

namespace EvsaDex.EventArgs
{
    public class ChannelSelectionChangeArgs : System.EventArgs
    {
        public int SelectedChannelsCount { get; set; }
    }
}
