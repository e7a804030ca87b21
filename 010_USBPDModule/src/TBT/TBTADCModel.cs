/*
 * Four unsigned ADC readings for VBUS and VCONN voltage and current, each starting at zero.
 */
using AppFrameWork;
using System;

namespace USB_PDModule.TBT
{
    public class TBTADCModel
    {
        public UInt32 VBUSVoltADC = 0;
        public UInt32 VCONNVoltADC = 0;
        public UInt32 VBUSCurADC = 0;
        public UInt32 VCONNCurADC = 0;
    }
}
