namespace WebEye
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using WebEye.FFmpeg.Facade;

    public sealed partial class ManagedWrapper
    {
        /// <summary>
        /// Pins the raw frame, error and stop callbacks for the native player; they stay allocated
        /// until ReleasePlayer frees them.
        /// </summary>
        private unsafe ManagedWrapper()
        {
            frameRecievedHandle_ = GCHandle.Alloc(new FramePtrRecievedHandler(RaiseFrameRecievedEvent));
            streamErrorHandle_ = GCHandle.Alloc(new StreamErrorHandler(RaiseStreamFailedEvent));
            streamStoppedHandle_ = GCHandle.Alloc(new StreamStoppedHandler(RaiseStreamStoppedEvent));
        }

        private ManagedWrapper(Uri uri, ValueType connectionTimeout, ValueType streamTimeout, RtspTransport transport, RtspFlags flags)
            : this()
        {
            url_ = uri.ToString();
            connectionTimeout_ = (Int32)connectionTimeout;
            streamTimeout_ = (Int32)streamTimeout;
            transport_ = transport;
            flags_ = flags;
        }

        /// <summary>
        /// The native player hands over each frame as a BMP file in memory: the 'BM' header's
        /// size field (offset 2) gives the length to copy.
        /// </summary>
        private static unsafe Bitmap ToBitmap(Byte* bmpPtr)
        {
            int size = *(Int32*)(bmpPtr + 2);
            byte[] data = new byte[size];
            Marshal.Copy((IntPtr)bmpPtr, data, 0, size);
            // GDI+ reads from the stream for the bitmap's lifetime, so the stream is not disposed here.
            return new Bitmap(new MemoryStream(data));
        }
    }
}
