/*
 * Holds the outcome of applying one configuration index to a named device; the constructor sets
 * only the name and index, so ConfigurationStatus starts false and ErrorDescription starts null
 * until a caller fills them.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.IO.Ports;
using USB_PDModule;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.FunctionalTestCases
{
    public class SetConfigurationresults
    {
        public string DeviceName { get; set; }
        public int ConfigurationIndex { get; set; }
        public Boolean ConfigurationStatus { get; set; }
        public string ErrorDescription { get; set; }

        public SetConfigurationresults(string strDevname, int iCfgInd)
        {
            DeviceName = strDevname;
            ConfigurationIndex = iCfgInd;
        }
    }
}
