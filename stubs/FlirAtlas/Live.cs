// Stands in for the FLIR Atlas SDK live classes (Flir.Atlas.Live): discovery finds one "FLIR C2" camera on loopback
// whose thermal camera serves the blank stand-in image.
using System;
using System.Collections.Generic;
using Flir.Atlas.Image;
using Flir.Atlas.Live.Discovery;

namespace Flir.Atlas.Live
{
    public enum ConnectionStatus { Disconnected, Connecting, Connected, Disconnecting }

    public class ConnectionStatusChangedEventArgs : EventArgs
    {
        public ConnectionStatusChangedEventArgs(ConnectionStatus status) { Status = status; }
        public ConnectionStatus Status { get; }
    }
}

namespace Flir.Atlas.Live.Discovery
{
    public enum ImageFormat { FlirFileFormat, Argb, ThermalImage, VideoOverlay }

    public class IpSettings
    {
        public string IpAddress { get; set; }
        public bool IsWireless { get; set; }
    }

    public class CameraDeviceInfo
    {
        public CameraDeviceInfo(string name, string ipAddress, params ImageFormat[] formats)
        {
            Name = name;
            IpAddress = ipAddress;
            StreamingFormats = new List<ImageFormat>(formats);
        }
        public CameraDeviceInfo(CameraDeviceInfo other) : this(other.Name, other.IpAddress, other.StreamingFormats.ToArray())
        {
            SelectedStreamingFormat = other.SelectedStreamingFormat;
        }
        public string Name { get; }
        public string IpAddress { get; }
        public List<ImageFormat> StreamingFormats { get; }
        public ImageFormat SelectedStreamingFormat { get; set; }
        public IpSettings IpSettings => new IpSettings { IpAddress = IpAddress };
        public string SerialNumber => "0";
        public string DeviceIdentifier => Name + "@" + IpAddress;
    }

    public class CameraDeviceInfoEventArgs : EventArgs
    {
        public CameraDeviceInfoEventArgs(CameraDeviceInfo device) { CameraDevice = device; }
        public CameraDeviceInfo CameraDevice { get; }
    }

    public class Discovery : IDisposable
    {
        public event EventHandler<CameraDeviceInfoEventArgs> DeviceFound;
        public event EventHandler<CameraDeviceInfoEventArgs> DeviceLost;
        public event EventHandler<Flir.Atlas.Live.Device.DeviceErrorEventArgs> DeviceError;

        public void Start()
        {
            DeviceFound?.Invoke(this, new CameraDeviceInfoEventArgs(
                new CameraDeviceInfo("FLIR C2", "127.0.0.1", ImageFormat.FlirFileFormat, ImageFormat.Argb)));
        }

        public void Dispose()
        {
            DeviceLost = null;
            DeviceError = null;
            DeviceFound = null;
        }
    }
}

namespace Flir.Atlas.Live.Device
{
    public class DeviceErrorEventArgs : EventArgs
    {
        public DeviceErrorEventArgs(string message) { ErrorMessage = message; }
        public string ErrorMessage { get; }
    }

    public abstract class Camera : IDisposable
    {
        private readonly ImageBase m_Image;
        protected Camera(ImageBase image) { m_Image = image; }
        public event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;
        public bool IsConnected { get; private set; }
        public ImageBase GetImage() => m_Image;
        public void Connect(CameraDeviceInfo device)
        {
            IsConnected = true;
            ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(ConnectionStatus.Connected));
        }
        public void StartGrabbing() { }
        public void Disconnect()
        {
            IsConnected = false;
            ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(ConnectionStatus.Disconnected));
        }
        public void Dispose()
        {
            IsConnected = false;
            ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(ConnectionStatus.Disconnected));
        }
    }

    public class ThermalCamera : Camera { public ThermalCamera() : base(new ThermalImage()) { } }

    public class VideoOverlayCamera : Camera { public VideoOverlayCamera() : base(new ImageBase()) { } }
}
