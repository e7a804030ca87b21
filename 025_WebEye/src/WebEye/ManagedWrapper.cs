/*
 * Wraps a native player behind a disposable managed class. Native callbacks hand over raw frame
 * pointers, error strings and stop notices, and the private raise methods turn these into a Bitmap
 * or String and pass them to the public events. Dispose tears down the native player and frees any
 * allocated GCHandles.
 */
namespace WebEye
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using WebEye.FFmpeg.Facade;

    /// <summary>
    /// The unsafe pointer delegates are internal, while the public delegates carry the converted
    /// managed values.
    /// </summary>
    internal unsafe delegate void FramePtrRecievedHandler(byte* bmpPtr);
    public delegate void FrameRecievedHandler(Bitmap bmp);
    internal unsafe delegate void StreamErrorHandler(sbyte* error);
    public delegate void StreamFailedHandler(String error);
    public delegate void StreamStoppedHandler();

    public sealed partial class ManagedWrapper : IDisposable
    {
        public event FrameRecievedHandler FrameRecieved;
        public event StreamFailedHandler StreamFailed;
        public event StreamStoppedHandler StreamStopped;

        private ManagedWrapper(String deviceName)
            : this()
        {
            deviceName_ = deviceName;
        }

        public static ManagedWrapper FromUri(Uri uri, ValueType connectionTimeout, ValueType streamTimeout, RtspTransport transport, RtspFlags flags)
        {
            return new ManagedWrapper(uri, connectionTimeout, streamTimeout, transport, flags);
        }

        public String Name
        {
            get
            {
                // The URL wins if it is non-empty, then the device name; with neither set, reading
                // Name throws InvalidOperationException.
                return !String.IsNullOrEmpty(url_) ? url_ :
                    !String.IsNullOrEmpty(deviceName_) ? deviceName_ :
                        throw new InvalidOperationException();
            }
        }

        public unsafe void Stop()
        {
            Module1.Player_Stop(this.playerPtr_);
        }

        private unsafe Player* playerPtr_;
        private FrameRecievedHandler frameRecievedHandler_;
        private GCHandle frameRecievedHandle_;
        private StreamFailedHandler streamFailedHandler_;
        private GCHandle streamErrorHandle_;
        private StreamStoppedHandler streamStoppedHandler_;
        private GCHandle streamStoppedHandle_;
        private String url_;
        private Int32 connectionTimeout_;
        private Int32 streamTimeout_;
        private RtspTransport transport_;
        private RtspFlags flags_;
        private String deviceName_;

        private unsafe void ReleasePlayer()
        {
            Module1.Player_Dispose(playerPtr_);

            Player* player = playerPtr_;
            // The player is destroyed and its memory deleted only when the pointer is non-null.
            if (player != null)
            {
                Module1.Player_Destroy(player);
                Module1.delete(player, 144ul);
            }

            // Each handle is freed only if allocated, because GCHandle.Free on an unallocated
            // handle throws InvalidOperationException.
            if (frameRecievedHandle_.IsAllocated)
            {
                frameRecievedHandle_.Free();
            }

            if (streamErrorHandle_.IsAllocated)
            {
                streamErrorHandle_.Free();
            }

            if (streamStoppedHandle_.IsAllocated)
            {
                streamStoppedHandle_.Free();
            }
        }

        private unsafe void RaiseFrameRecievedEvent(Byte* bmpPtr)
        {
            // The bitmap is built even when no handler is subscribed.
            Bitmap bmp = ToBitmap(bmpPtr);

            // Copying the event to a local before the null check means an unsubscribe on another
            // thread cannot turn the call into a null invocation.
            FrameRecievedHandler handler = this.FrameRecieved;

            if (handler != null)
            {
                handler(bmp);
            }
        }

        private unsafe void RaiseStreamFailedEvent(sbyte* error)
        {
            // The String(sbyte*) constructor reads up to the first zero byte and decodes it with
            // the system's default ANSI code page.
            String msg = new String(error);

            StreamFailedHandler handler = this.StreamFailed;

            if (handler != null)
            {
                handler(msg);
            }
        }

        private void RaiseStreamStoppedEvent()
        {
            StreamStoppedHandler handler = this.StreamStopped;

            if (handler != null)
            {
                handler();
            }
        }

        private void Dispose(bool disposing)
        {
            // Native resources are released only on the disposing path.
            if (disposing)
            {
                ReleasePlayer();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
