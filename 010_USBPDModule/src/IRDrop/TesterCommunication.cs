/*
 * Sends a VCONN voltage setting to the tester as a three-byte configuration register write through
 * its own PD_Controller, after selecting the port in the static PD_Controller.CommPORT.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.IRDrop
{
    class TesterCommunication
    {
        #region Variable declaration
        private readonly PD_Controller mTesterObject;
        #endregion
        #region Constuctor
        public TesterCommunication()
        {
            mTesterObject = new PD_Controller();
        }
        #endregion
        #region spi
        private bool WriteReg( byte[] databuffer)
        {
            return mTesterObject.WriteReg(PD_Controller.DEST_CONFIG, 0, databuffer, databuffer.Length, "");
        }
        public bool SetVCONNVoltage(double dVoltage, ControllerPort pORT = ControllerPort.PORT1)
        {            
            bool bResult =  false;
            SetCommPort(pORT);
            // The first two bytes are fixed. The third is the voltage times 1000, divided by 25
            // and truncated, so 5.0 gives 200 and 5.01 gives 200.4, stored as 200.
            byte[] writebuf = { 0x16, 0x1F, 0 };
           dVoltage *= 1000.0;
            writebuf[2] = (byte)((double)(dVoltage / 25.0));            
            bResult = WriteReg( writebuf);           
            return bResult;
        }

        public void SetCommPort(ControllerPort port = ControllerPort.PORT1)
        {
            // Any port other than PORT2 selects PORT1. This differs from IRDropHelper.SetCommPort,
            // which leaves other ports unchanged.
            PD_Controller.CommPORT = CommunicationPORT.PORT1;
            if (port == ControllerPort.PORT2)
            {
                PD_Controller.CommPORT = CommunicationPORT.PORT2;
            }
        }
        #endregion
    }
}
