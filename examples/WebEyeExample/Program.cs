// Example for 025 WebEye, which no running program reaches: its managed wrapper opens a player for a stream URL,
// reports frames, failures and the stop, and releases the native player. The native player here is the FFmpeg
// facade stand-in, which never receives a stream, so no frame arrives.
// Usage: WebEyeExample <stream URL>
using System;
using System.Threading;
using WebEye;
using WebEye.FFmpeg.Facade;

class Program
{
    static void Main(string[] args)
    {
        int frames = 0;
        ManagedWrapper player = ManagedWrapper.FromUri(new Uri(args[0]), 5000, 10000, RtspTransport.Tcp, RtspFlags.None);
        player.FrameRecieved += bmp => { frames++; Console.WriteLine("Frame " + bmp.Width + "x" + bmp.Height); };
        player.StreamFailed += error => Console.WriteLine("Stream failed: " + error);
        player.StreamStopped += () => Console.WriteLine("Stream stopped");
        Console.WriteLine("Player for: " + player.Name);
        Thread.Sleep(1000);
        Console.WriteLine("Frames received in 1 s: " + frames);
        player.Stop();
        player.Dispose();
        Console.WriteLine("Player stopped and released");
    }
}
