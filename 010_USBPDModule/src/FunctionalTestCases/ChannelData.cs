/*
 * A plain value type that pairs a Volt value with a MeasurementTime. Being a struct, it is copied
 * on assignment and both fields default to 0.0.
 */
using Flir.Atlas.Image;
using Drawing = System.Drawing;
using USB_PDModule.IRDrop;
using BeltaRex;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Controls;
using Flir.Atlas.Live;
using Flir.Atlas.Image.Palettes;
using DevComponents.DotNetBar;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// This structure describes a channel data 
    /// </summary>
    internal struct ChannelData
    {
        internal double Volt;
        internal double MeasurementTime;
    }
 }
