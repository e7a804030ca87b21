/*
 * Describes USB devices as a tree of plain string records: USBInfo holds devices, each device
 * holds interfaces and configurations, and each interface holds endpoints. Every list property
 * starts as an empty list, so a fresh object can be walked without null checks unless a caller
 * assigns null. Counts are kept as separate strings beside the lists, and nothing here keeps a
 * count equal to its list's length.
 */
using System;
using System.Collections.Generic;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// One USB device, with identifiers stored as strings exactly as they are set, with no parsing
    /// or format check.
    /// </summary>
    public class Deviceinfo
    {
        public string DeviceKey
        {
            get;
            set;
        }
        /// <summary>
        /// Both child lists are created with the object, so a device with no interfaces or
        /// configurations reports an empty list rather than null.
        /// </summary>
        public List<Interfaceinfo> Interfaces { get; set; } = new List<Interfaceinfo>();
        public List<Configurationinfo> Configurations { get; set; } = new List<Configurationinfo>();
        public string VendorId
        {
            get;
            set;
        }
        public string ProductId
        {
            get;
            set;
        }
        public string DeviceName
        {
            get;
            set;
        }
        public string DeviceId
        {
            get;
            set;
        }
        public string ProductName
        {
            get;
            set;
        }
        public string SerialNumber
        {
            get;
            set;
        }
        public string DeviceProtocol
        {
            get;
            set;
        }
        public string Version
        {
            get;
            set;
        }
        /// <summary>
        /// Set independently of Configurations.Count, so the two may disagree if only one is
        /// filled.
        /// </summary>
        public string Configuration_Count
        {
            get;
            set;
        }
        public string Interface_Count
        {
            get;
            set;
        }
    }
    /// <summary>
    /// One interface of a device; its endpoints hang below it rather than below the device.
    /// </summary>
    public class Interfaceinfo
    {
        public string Class
        {
            get;
            set;
        }
        public string Handle
        {
            get;
            set;
        }
        public string Id
        {
            get;
            set;
        }
        public string InterfaceClass
        {
            get;
            set;
        }
        public string InterfaceProtocol
        {
            get;
            set;
        }
        /// <summary>
        /// Like the device counts, this string is not derived from Endpoints and can differ from
        /// its length.
        /// </summary>
        public string Endpoint_Count
        {
            get;
            set;
        }
        public List<Endpointinfo> Endpoints { get; set; } = new List<Endpointinfo>();
    }
    /// <summary>
    /// One endpoint; every field, including the numeric-looking ones, is kept as text.
    /// </summary>
    public class Endpointinfo
    {
        public string Address
        {
            get;
            set;
        }
        public string Attributes
        {
            get;
            set;
        }
        public string Handle
        {
            get;
            set;
        }
        public string Direction
        {
            get;
            set;
        }
        public string EndpointNumber
        {
            get;
            set;
        }
        public string Interval
        {
            get;
            set;
        }
        public string MaxPacketSize
        {
            get;
            set;
        }
        public string Type
        {
            get;
            set;
        }
    }
    /// <summary>
    /// One device configuration, referenced from Deviceinfo.Configurations.
    /// </summary>
    public class Configurationinfo
    {
        public string MaxPower
        {
            get;
            set;
        }
        public string Handle
        {
            get;
            set;
        }
        public string Id
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Root of the tree, holding the list of devices.
    /// </summary>
    public class USBInfo
    {
        /// <summary>
        /// Stored as a string and not tied to Devices.Count.
        /// </summary>
        public string Device_Count
        {
            get;
            set;
        }
        public List<Deviceinfo> Devices { get; set; } = new List<Deviceinfo>();
    }
}
