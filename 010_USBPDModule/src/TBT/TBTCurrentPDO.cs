/*
 * A plain settable record of a PDO index plus VBUS and VCONN voltage and load values for two
 * ports, A and B.
 */
using AppFrameWork;
using BeltaRex;

namespace USB_PDModule.TBT
{
    public class TBTCurrentPDO
    {
        /// <summary>
        /// It contains no logic: each value is whatever the caller last assigned, and zero
        /// otherwise.
        /// </summary>
        public int PDOIndex 
        {
            get;set;
        }

        public double PortAVBUSVoltage
        {
            get; set;
        }
        public double PortAVBUSLoad
        {
            get; set;
        }
        public double PortAVCONNVoltage
        {
            get;set;
        }
        public double PortAVCONNLoad
        {
            get;set;
        }
        public double PortBVBUSVoltage
        {
            get; set;
        }
        public double PortBVBUSLoad
        {
            get; set;
        }
        public double PortBVCONNVoltage
        {
            get; set;
        }
        public double PortBVCONNLoad
        {
            get; set;
        }

    }
}
