/*
 * Event data carrying a marker's position and its MarkerType.
 */
using System;
using  FensaVio;

namespace EvsaDex.EventArgs
{
    public class MarkerEventArgs: System.EventArgs
    {
        public double MarkerPosition { get; set; }
        public MarkerType MarkerType { get; set; }
    }
}
