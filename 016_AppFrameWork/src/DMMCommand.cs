/*
 * Drives a digital multimeter over a session opened through BRIVATRAVisaIO, sending text commands
 * and reading replies as strings. Open must run first, because it creates the session object that
 * Close, ConfigureDMM, GetVoltage, GetCurrent and TurnONOFF use. Open treats a session value of 0
 * as success; on failure it asks the user in a message box to retry or cancel. Each write is
 * followed by a fixed 30 ms sleep before the next command or read, and the measurement methods
 * return 0 when the reply cannot be read or parsed.
 */
using System;

namespace AppFrameWork
{
    public class DMMCommand
    {
        // Member Variable
        int m_Session = 0;
        BRIVATRAVisaIO mBRIVATRAVisaIODM;
        /// <summary>
        /// Milliseconds slept after each command write, before the next write or read.
        /// </summary>
        int m_iConfigTimeout = 30;
        public string IOAddress { get; set; } = "";
        int count = 0;
        // Properties
        public bool IsOpen
        {
            get; private set;
        } = false;

        // Constructor
        public DMMCommand() { }

        //Function to open port
        public int Open(string ioAddress)
        {
            mBRIVATRAVisaIODM = new BRIVATRAVisaIO();
            try
            {
                // The first attempt passes 10000 as the open call's timeout; a retry after the
                // user presses OK passes 300000.
                m_Session = mBRIVATRAVisaIODM.Open(ioAddress, AccessMode.NO_LOCK, 10000);
                if (m_Session == 0)
                {
                    IsOpen = true;
                }

                if (m_Session != 0)
                {
                    do
                    {
                        IsOpen = false;
                        // An OK reply retries the open once and leaves the loop whether or not it
                        // succeeds. Cancel closes the session object and returns the non-zero
                        // session value.
                        WebUIMessageReply res = FWAppObj.FWHost.ShowMessage("Digital Multimeter not Connected. Check the connection or click ok to reconnect",
                                       "Important Query", "FR_Swap - Validate",
                                       System.Windows.Forms.MessageBoxButtons.OKCancel,
                                       System.Windows.Forms.MessageBoxIcon.Asterisk,
                                       System.Windows.Forms.MessageBoxDefaultButton.Button1, false,
                                       ResponseButton.Cancel);

                        if (res.ResponseButton == ResponseButton.OK)
                        {
                            count++;
                            m_Session = mBRIVATRAVisaIODM.Open(ioAddress, AccessMode.NO_LOCK, 300000);
                            if (m_Session == 0)
                            {
                                IsOpen = true;
                                return m_Session;
                            }
                            break;
                        }
                        else if (res.ResponseButton == ResponseButton.Cancel)
                        {
                            IsOpen = false;
                            mBRIVATRAVisaIODM.Close();
                            return m_Session;
                        }

                    } while (count <= 5);
                }


               
               
            }
            catch (Exception ex)
            {

                // Any exception marks the port closed and returns -1.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ex.ToString(), DebLogIdentifier.NONE);
                IsOpen = false;
                m_Session = -1;
            }
            return m_Session;
        }

        //Function to close port
        public int Close()
        {
            int returnVal;
            try
            {
               
                // If Open was never called, the session object is null and the call throws, so
                // Close returns -1 after logging.
                returnVal = mBRIVATRAVisaIODM.Close();
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ex.ToString(), DebLogIdentifier.NONE);
                returnVal = -1;
            }
            return returnVal;
        }

        /// <summary>
        /// There is no try/catch here, so an exception from the write reaches the caller, unlike in
        /// the measurement methods.
        /// </summary>
        public int ConfigureDMM()
        {
            //Set DMMM mode
            int returnVal = mBRIVATRAVisaIODM.WriteString("CONFigure:VOLTage:DC \n");
            System.Threading.Thread.Sleep(m_iConfigTimeout);
            return returnVal;
        }

        public double GetVoltage()
        {
            double Voltage = 0;
            try
            {
              
                mBRIVATRAVisaIODM.WriteString("MEAS:VOLT?");
                System.Threading.Thread.Sleep(m_iConfigTimeout);
                // The reply is logged raw before parsing, so a non-numeric reply shows in the log
                // while the method returns 0.
                string voltage = mBRIVATRAVisaIODM.ReadString();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "DMM string value:" + voltage, DebLogIdentifier.NONE);
                double.TryParse(voltage, out Voltage);
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ex.ToString(), DebLogIdentifier.NONE);
            }
            return Voltage;
        }

        public double GetCurrent()
        {
            double Current = 0;
            try
            {

                mBRIVATRAVisaIODM.WriteString("MEAS:CURR?");
                System.Threading.Thread.Sleep(m_iConfigTimeout);
                string Var = mBRIVATRAVisaIODM.ReadString();
                // Unlike GetVoltage, the raw reply is not logged. A failed parse yields 0, which
                // the caller cannot tell apart from a real zero reading.
                double.TryParse(Var, out Current);
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ex.ToString(), DebLogIdentifier.NONE);
            }
            return Current;
        }
        public bool TurnONOFF(bool IsTurnON)
        {
            bool blnSuccess = false;
            try
            {
                
                // Only a true argument sends anything: configure DC voltage, external trigger
                // source, then INIT, each followed by the 30 ms wait. A false argument sends no
                // command.
                if (IsTurnON == true)
                {
                    mBRIVATRAVisaIODM.WriteString("CONFigure:VOLTage:DC \n");
                    System.Threading.Thread.Sleep(m_iConfigTimeout);
                    mBRIVATRAVisaIODM.WriteString("TRIG:SOUR:EXT \n");
                    System.Threading.Thread.Sleep(m_iConfigTimeout);
                    mBRIVATRAVisaIODM.WriteString("INIT");
                    System.Threading.Thread.Sleep(m_iConfigTimeout);
                }
                
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ex.ToString(), DebLogIdentifier.NONE);
            }

            return blnSuccess;
        }
    }
}
