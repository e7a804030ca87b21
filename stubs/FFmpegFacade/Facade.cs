// Stands in for the native FFmpeg stream player facade (WebEye.FFmpeg.Facade, a native DLL): a player that never
// receives a stream; its calls do nothing.
using System;

namespace WebEye.FFmpeg.Facade
{
    public enum RtspTransport { Undefined, Udp, UdpMulticast, Tcp, Http }

    [Flags]
    public enum RtspFlags { None = 0, FilterSrc = 1, Listen = 2, PreferTcp = 4 }

    /// <summary>The native player object (144 bytes in the native build).</summary>
    public struct Player
    {
        public IntPtr Handle;
    }
}

/// <summary>Native entry points the wrapper calls.</summary>
public static unsafe class Module1
{
    public static void Player_Stop(WebEye.FFmpeg.Facade.Player* player) { }
    public static void Player_Dispose(WebEye.FFmpeg.Facade.Player* player) { }
    public static void Player_Destroy(WebEye.FFmpeg.Facade.Player* player) { }
    public static void delete(void* ptr, ulong size) { }
    public static void unmanaged_CleanUp(void* ptr) { }
}
