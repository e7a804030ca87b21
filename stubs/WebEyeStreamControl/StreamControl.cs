// Stands in for the WebEye stream player controls (WebEye.StreamControl.Wpf): no local video devices, a plain empty control.
using System;
using System.Drawing;
using System.Windows.Controls;

namespace WebEye
{
    public class FrameRecievedEventArgs : EventArgs
    {
        public FrameRecievedEventArgs(Bitmap frame) { Frame = frame; }
        public Bitmap Frame { get; }
    }

    public class Stream
    {
        public event EventHandler<FrameRecievedEventArgs> FrameRecieved;
        public static Stream[] GetLocalStreams() { return new Stream[0]; }
        public void Start() { }
        public void Stop() { }
    }
}

namespace WebEye.StreamControl.Wpf
{
    public class StreamControl : UserControl
    {
        public WebEye.Stream Stream { get; set; }
    }
}
