/*
 * Event data carrying an elapsed time in seconds.
 */
using System;

namespace EvsaDex.EventArgs
{
    public class PacketListEventArgs : System.EventArgs
    {
        public double ElapsedTimeInSeconds { get; set; }
    }
}
