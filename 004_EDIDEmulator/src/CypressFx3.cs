/*
 * Manages one Cypress FX3 USB device through static state shared by every instance, and wraps
 * vendor control transfers on that device's first endpoint. Initialize builds the device list,
 * subscribes the attach and remove handlers, and picks an FX3 with product ID 0x4720. The handlers
 * later rewrite the same device, endpoint, Connected and Status fields and push status text to
 * EdidControl and SCDCS_Control. Every transfer method casts the stored endpoint to a control
 * endpoint, sets request code, value, index and direction, and then calls XferData, so a device
 * must be connected first. The mode and hot-plug reads decode fixed positions of a two-byte reply.
 */
#region

using System;
using CyUSB;
using System.Windows.Forms;

#endregion

namespace EDIDEmulator
{
    public class CypressFx3
    {
        public delegate void USBDeviceAction(string myString);

        /// <summary>
        /// Static, so every instance and both event handlers read and write one shared connection
        /// flag.
        /// </summary>
        public static bool Connected = false;

        public static USBDeviceList m_USBDevices;
        public static CyUSBDevice m_CyUSBDevice;
        /// <summary>
        /// Set from EndPoints[0] on connect and set to null on removal. With it null, the cast in
        /// each transfer method yields null, and the first property assignment throws
        /// NullReferenceException.
        /// </summary>
        private static CyUSBEndPoint m_EndPoint;

        public static String Status;

        /// <summary>
        /// Resets the shared flag and status before probing. Initialize then creates a fresh device
        /// list and subscribes the handlers again each time an instance is constructed.
        /// </summary>
        public CypressFx3()
        {
            Connected = false;
            Status = "Removed";

            Initialize();
        }

        public static bool Initialize()
        {
            bool status = true;

            try
            {
                // Instantiate USBDeviceList.  This will grab all Cypress USB devices attached to the computer. 
                // Hooks device arrival and device removal events. 

                m_USBDevices = new USBDeviceList(CyConst.DEVICES_CYUSB);
                // The handlers are hooked before the scan, so devices that arrive after
                // construction are still handled.
                m_USBDevices.DeviceAttached += usbDevices_DeviceAttached;
                m_USBDevices.DeviceRemoved += usbDevices_DeviceRemoved;

                // Find and hook desired device 
                // The idea is to target a specific peripheral type using
                // known Cypress VID/PID combinations. 
                for (int i = 0; i < m_USBDevices.Count; i++)
                {
                    // Early casting to CyUSBDevice type causes exception on unsupported device types, 
                    // so only cast once type is already known to be supported.  

                    m_CyUSBDevice = m_USBDevices[i] as CyFX3Device;

                    // The scan stops at the first FX3 device whose product ID is 0x4720.
                    if ((m_CyUSBDevice != null) && m_CyUSBDevice.ProductID == 0x4720)
                    {
                        break;
                    }
                }

                if (m_CyUSBDevice != null)
                {
                    Status = m_CyUSBDevice.FriendlyName + " connected.";

                    // This first endpoint is the one every transfer method below uses as its
                    // control endpoint.
                    m_EndPoint = m_CyUSBDevice.EndPoints[0];

                    Connected = true;

                    EdidControl.UpdateDeviceStatus("Connected");
                }
                else
                {
                    Connected = false;
                    m_EndPoint = null;
                }

                return status;
            }
            catch (Exception)
            {
                return status;
            }
        }

        // Device Removal handler
        private static void usbDevices_DeviceRemoved(object sender, EventArgs e)
        {
            // Removal clears the endpoint and the flag but keeps m_CyUSBDevice, so
            // GetUsbDeviceObject still returns the removed device. Both UI controls are notified.
            USBEventArgs usb = e as USBEventArgs;

            Status = usb.FriendlyName + " removed.";

            m_EndPoint = null;
            Connected = false;

            EdidControl.UpdateDeviceStatus("Removed ");
            SCDCS_Control.UpdateDeviceStatus("Removed ");
        }

        // Device Attachment handler
        private static void usbDevices_DeviceAttached(object sender, EventArgs e)
        {
            // Any exception here is swallowed, for example when the cast yields null and
            // EndPointCount throws. Connected and the endpoint then keep their previous values,
            // though Status may already show the new name.
            try
            {
                USBEventArgs usb = e as USBEventArgs;

                Status = usb.Device.FriendlyName + " connected.";

                m_CyUSBDevice = usb.Device as CyUSBDevice;

                // A device with no endpoints is stored but not marked connected.
                if (m_CyUSBDevice.EndPointCount >= 1)
                {
                    m_EndPoint = m_CyUSBDevice.EndPoints[0];

                    Connected = true;

                    SCDCS_Control.UpdateDeviceStatus("Connected ");
                    EdidControl.UpdateDeviceStatus("Connected");
                }
            }
            catch (Exception ) { }
        }

        public bool SCDCS_Send_Command(byte[] data, int numberOfBytesWritten)
        {
            bool status = false;

            CyControlEndPoint cyCtrlEP = m_EndPoint as CyControlEndPoint;
            // Convert.ToInt16 with base 16 accepts the 0x prefix, so these lines set request code
            // 0xBF with value and index 0. Direction 0x00 sends the buffer from host to device.
            cyCtrlEP.ReqCode = Convert.ToByte(Convert.ToInt16("0xBF", 16));
            cyCtrlEP.Value = Convert.ToUInt16(Convert.ToInt16("0x0000", 16));
            cyCtrlEP.Index = Convert.ToUInt16(Convert.ToInt16("0x0000", 16));
            cyCtrlEP.Direction = 0x00;

            status = cyCtrlEP.XferData(ref data, ref numberOfBytesWritten);

            return status;
        }

        public bool SCDCS_Read_Command_Data(ref int numberOfBytesToRead, out byte[] data)
        {
            bool status = false;

            // The buffer is sized from the requested count before any USB traffic, so a negative
            // count throws OverflowException here.
            data = new byte[numberOfBytesToRead];

            CyControlEndPoint cyCtrlEP = m_EndPoint as CyControlEndPoint;
            cyCtrlEP.ReqCode = Convert.ToByte(Convert.ToInt16("0xBE", 16));
            cyCtrlEP.Value = Convert.ToUInt16(Convert.ToInt16("0x0000", 16));
            cyCtrlEP.Index = Convert.ToUInt16(Convert.ToInt16("0x0000", 16));
            // Direction 0x80 marks a device-to-host transfer, so the device fills data.
            cyCtrlEP.Direction = 0x80;

            status = cyCtrlEP.XferData(ref data, ref numberOfBytesToRead); 

            return status;
        }

        public bool WriteI2C(byte devAddress, ushort startAddress, byte[] data, int numberOfBytesWritten)
        {
            bool status = false;

            CyControlEndPoint cyCtrlEP = m_EndPoint as CyControlEndPoint;
            cyCtrlEP.ReqCode = Convert.ToByte(Convert.ToInt16("0xBA", 16));
            // The I2C device address travels in the request value and the register start address
            // in the request index. For example, device 0x50 from address 0x10 gives Value 0x0050
            // and Index 0x0010.
            cyCtrlEP.Value = Convert.ToUInt16(devAddress);
            cyCtrlEP.Index = startAddress;
            cyCtrlEP.Direction = 0x00; 

            status = cyCtrlEP.XferData(ref data, ref numberOfBytesWritten); 
           
            return status;
        }

        public bool ReadI2C(byte devAddress, ushort startAddress, ref int numberOfBytesToRead, out byte[] data)
        {
            bool status = false;

            data = new byte[numberOfBytesToRead];

            //set the values
            CyControlEndPoint cyCtrlEP = m_EndPoint as CyControlEndPoint;
            // Same layout as WriteI2C, but with request 0xBB and device-to-host direction, reading
            // numberOfBytesToRead bytes starting at startAddress.
            cyCtrlEP.ReqCode = Convert.ToByte(Convert.ToInt16("0xBB", 16));
            cyCtrlEP.Value = Convert.ToUInt16(devAddress);
            cyCtrlEP.Index = startAddress;
            cyCtrlEP.Direction = 0x80;

            status = cyCtrlEP.XferData(ref data, ref numberOfBytesToRead); 

            return status;
        }

        public bool SetHPDOn(int duration)
        {
            bool status = false;
            int numBytes = 2;

            CyControlEndPoint cyCtrlEP = m_EndPoint as CyControlEndPoint;
            byte[] data = new byte[numBytes];

            cyCtrlEP.ReqCode = Convert.ToByte(Convert.ToInt16("0xBC", 16));
            // Request 0xBC with value 0x00FF and index 1. SetHPDOFF sends the same request with
            // index 0.
            cyCtrlEP.Value = Convert.ToUInt16(Convert.ToInt16("0x00FF", 16));
            cyCtrlEP.Index = Convert.ToUInt16(Convert.ToInt16("0x0001", 16));
            cyCtrlEP.Direction = 0x80;

            status = cyCtrlEP.XferData(ref data, ref numBytes);

            // The result comes only from the first reply byte, replacing what XferData returned. A
            // reply byte of 1 gives true and any other value gives false.
            if (data[0] == 1)
            {
                status = true;
            }
            else
            {
                status = false;
            }

            return status;
        }

        public bool SetHPDOFF(int duration)
        {
            bool status = false;

            int numBytes = 2;

            CyControlEndPoint cyCtrlEP = m_EndPoint as CyControlEndPoint;
            byte[] data = new byte[numBytes];

            cyCtrlEP.ReqCode = Convert.ToByte(Convert.ToInt16("0xBC", 16));
            cyCtrlEP.Value = Convert.ToUInt16(Convert.ToInt16("0x00FF", 16));
            cyCtrlEP.Index = Convert.ToUInt16(Convert.ToInt16("0x0000", 16));
            cyCtrlEP.Direction = 0x80;

            status = cyCtrlEP.XferData(ref data, ref numBytes);

            // Here success means the first reply byte reads 0.
            if (data[0] == 0)
            {
                status = true;
            }
            else
            {
                status = false;
            }

            return status;
        }

        public Mode GetDeviceMode(out bool DUTConnectionStatus)
        {
            DUTConnectionStatus = false;

            Mode myMode = Mode.SinkTestingMode;
            
            // Failures here, including a null endpoint, are caught. The method then returns
            // SinkTestingMode with DUTConnectionStatus false, whereas SetSourceMode and
            // SetSinkMode let the exception propagate.
            try
            {
                DUTConnectionStatus = false;

                int numBytes = 2;

                CyControlEndPoint cyCtrlEP = m_EndPoint as CyControlEndPoint;

                byte[] data = new byte[numBytes];

                cyCtrlEP.ReqCode = Convert.ToByte(Convert.ToInt16("0xC2", 16));
                cyCtrlEP.Value = Convert.ToUInt16(Convert.ToInt16("0x0000", 16));
                cyCtrlEP.Index = Convert.ToUInt16(Convert.ToInt16("0x0000", 16));
                cyCtrlEP.Direction = 0x80;

                cyCtrlEP.XferData(ref data, ref numBytes);

                // Reply byte 0 selects the mode (1 means SourceTestingMode, anything else
                // SinkTestingMode), and byte 1 sets the connection flag. A reply of {1, 0} gives
                // SourceTestingMode with DUTConnectionStatus false.
                if (data[0] == 1)
                {
                    myMode = Mode.SourceTestingMode;
                }
                else
                {
                    myMode = Mode.SinkTestingMode;
                }

                if (data[1] == 1)
                {
                    DUTConnectionStatus = true;
                }
                else
                {
                    DUTConnectionStatus = false;
                }
            }
            catch (Exception )
            {
            }
            
            return myMode;
        }

        public Mode SetSourceMode(out bool DUTConnectionStatus)
        {
            DUTConnectionStatus = false;

            Mode myMode;

            int numBytes = 2;

            CyControlEndPoint cyCtrlEP = m_EndPoint as CyControlEndPoint;

            byte[] data = new byte[numBytes];
            
            // Request 0xC0. The reply is decoded as in GetDeviceMode, so the returned mode is
            // whatever the device reports.
            cyCtrlEP.ReqCode = Convert.ToByte(Convert.ToInt16("0xC0", 16));
            cyCtrlEP.Value = Convert.ToUInt16(Convert.ToInt16("0x0000", 16));
            cyCtrlEP.Index = Convert.ToUInt16(Convert.ToInt16("0x0000", 16));
            cyCtrlEP.Direction = 0x80;

            cyCtrlEP.XferData(ref data, ref numBytes);

            if (data[0] == 1)
            {
                myMode = Mode.SourceTestingMode;
            }
            else
            {
                myMode = Mode.SinkTestingMode;
            }

            if (data[1] == 1)
            {
                DUTConnectionStatus = true;
            }
            else
            {
                DUTConnectionStatus = false;
            }

            return myMode;
        }

        public Mode SetSinkMode(out bool DUTConnectionStatus)
        {
            DUTConnectionStatus = false;

            Mode myMode;

            int numBytes = 2;

            CyControlEndPoint cyCtrlEP = m_EndPoint as CyControlEndPoint;

            byte[] data = new byte[numBytes];

            // Request 0xC1, with the reply decoded the same way as in SetSourceMode.
            cyCtrlEP.ReqCode = Convert.ToByte(Convert.ToInt16("0xC1", 16));
            cyCtrlEP.Value = Convert.ToUInt16(Convert.ToInt16("0x0000", 16));
            cyCtrlEP.Index = Convert.ToUInt16(Convert.ToInt16("0x0000", 16));
            cyCtrlEP.Direction = 0x80;

            cyCtrlEP.XferData(ref data, ref numBytes);

            if (data[0] == 1)
            {
               myMode = Mode.SourceTestingMode; 
            }
            else
            {
               myMode = Mode.SinkTestingMode;
            }

            if (data[1] == 1)
            {
                DUTConnectionStatus = true;
            }
            else
            {
                DUTConnectionStatus = false;
            }

            return myMode;
        }

        public bool GetHotPlugValue(int duration)
        {
            bool status = false;

            int numBytes = 2;

            CyControlEndPoint cyCtrlEP = m_EndPoint as CyControlEndPoint;

            byte[] data = new byte[numBytes];

            // Request 0xBD with value 0x00FF and index 0. The result is true only when the first
            // reply byte is 1.
            cyCtrlEP.ReqCode = Convert.ToByte(Convert.ToInt16("0xBD", 16));
            cyCtrlEP.Value = Convert.ToUInt16(Convert.ToInt16("0x00FF", 16));
            cyCtrlEP.Index = Convert.ToUInt16(Convert.ToInt16("0x0000", 16));
            cyCtrlEP.Direction = 0x80;

            status = cyCtrlEP.XferData(ref data, ref numBytes);

            if (data[0] == 1)
            {
                status = true;
            }
            else
            {
                status = false;
            }

            return status;
        }

        public CyUSBDevice GetUsbDeviceObject()
        {
            // May be null before any FX3 is found, and it is not cleared on removal.
            return m_CyUSBDevice;
        }

        public USBDeviceList GetUsbDeviceListObject()
        {
            return m_USBDevices;
        }

        public CyUSBEndPoint GetUsbControlEndPoint()
        {
            // Null after a removal or when no device was found.
            return m_EndPoint;
        }
    }
}
