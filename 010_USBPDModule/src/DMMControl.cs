/*
 * Drives a VISA-connected multimeter with SCPI text commands. Connect opens the resource and sends
 * an identification query, then the Get methods configure a DC measurement, select an external
 * trigger, send READ? and parse the reply. Every write is followed by a fixed pause of
 * m_iConfigTimeout milliseconds rather than a status check. All methods share the one VISA session
 * made in the constructor, so Connect must succeed before other calls reach the instrument, and
 * each method catches its own exceptions instead of throwing.
 */
using System;

namespace USB_PDModule
{
    public class DMMControl
   {
        /// <summary>
        /// The single VISA session every method uses; it stays null if construction throws, and
        /// later calls then fail inside their own try blocks and only log.
        /// </summary>
        AppFrameWork.BRIVATRAVisaIO m_VisaObj = null;
        /// <summary>
        /// Timeout passed to Open when Connect opens the session.
        /// </summary>
        public int TIME_OUT = 5000;
        /// <summary>
        /// Pause in milliseconds after each write; GetVoltage and GetCurrent each sleep four times,
        /// about 120 ms per reading.
        /// </summary>
        public int m_iConfigTimeout = 30;

        public DMMControl()
        {

            try
            {
                m_VisaObj = new AppFrameWork.BRIVATRAVisaIO();

            }
            catch(Exception ex)
            {

            }

        }


        /// <summary>
        /// Returns true as soon as Open reports 0, whether or not an identification reply arrives,
        /// since the reply only goes to the debug log; a non-zero Open result or an exception gives
        /// false.
        /// </summary>
        public bool Connect(string rscName)
        {
            bool blIsConnected = false;
            string strIDN = "";

            try
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LIVE_MODE, "Eload IDN -> 1"+rscName);
                if (m_VisaObj.Open(rscName, AppFrameWork.AccessMode.NO_LOCK, TIME_OUT) == 0)
                {
                    m_VisaObj.SetTerminationEnabled(true);
                    // *IDN? is the standard identification query, and the 100 ms sleep gives the
                    // instrument time to answer before ReadString.
                    m_VisaObj.WriteString("*idn?\n");
                    System.Threading.Thread.Sleep(100);
                    strIDN = m_VisaObj.ReadString();

                    // An empty reply to the newline-terminated query leads to one more attempt
                    // without the trailing newline.
                    if (strIDN == "")
                    {
                        m_VisaObj.WriteString("*idn?");
                        System.Threading.Thread.Sleep(100);
                        strIDN = m_VisaObj.ReadString();
                    }
                    blIsConnected = true;

                }
                else
                {
                    blIsConnected = false;
                }
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LIVE_MODE, "Eload IDN -> " + strIDN);
            }
            catch(Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LIVE_MODE, "DMM Control -> Connect()->"+ex);
            }
            return blIsConnected;
        }

        /// <summary>
        /// Sends only the DC-voltage configure command, then waits m_iConfigTimeout ms.
        /// </summary>
        public bool ConfigureDMM()
        {
            bool blIsConnected = false;
            try
            {
                m_VisaObj.WriteString("CONFigure:VOLTage:DC \n");

                System.Threading.Thread.Sleep(m_iConfigTimeout);
            }
            catch(Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LIVE_MODE, "DMM Control -> ConfigureDMM()->" + ex);
            }
            return blIsConnected;
        }

        /// <summary>
        /// Reconfigures for DC voltage on every call, sets an external trigger source, then sends
        /// READ? and reads the reply as text.
        /// </summary>
        public double GetVoltage()
        {
            double dbVoltage = 0.0;
            try
            {
                string strVoltage = "";
                m_VisaObj.WriteString("CONFigure:VOLTage:DC \n");
                System.Threading.Thread.Sleep(m_iConfigTimeout);
                m_VisaObj.WriteString("TRIG:SOUR:EXT \n");
                System.Threading.Thread.Sleep(m_iConfigTimeout);
                m_VisaObj.WriteString("READ? \n");
                System.Threading.Thread.Sleep(m_iConfigTimeout);
                strVoltage = m_VisaObj.ReadString();
                System.Threading.Thread.Sleep(m_iConfigTimeout);
                // TryParse uses the current culture, and a reply it cannot parse leaves dbVoltage
                // at 0.0, the same value returned after an exception.
                double.TryParse(strVoltage, out dbVoltage);
            }
            catch (Exception ex)
            {


                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LIVE_MODE, "DMM Control -> GetVoltage()->" + ex);
            }
            return dbVoltage;
        }

        public double GetCurrent()
        {
            double dbCurrent = 0.0;
            try
            {
                string strCurrent = "";
                // CONFigure selects DC current before the trigger source and READ? are sent.
                m_VisaObj.WriteString("CONFigure:CURRent:DC \n");
                System.Threading.Thread.Sleep(m_iConfigTimeout);
                m_VisaObj.WriteString("TRIG:SOUR:EXT \n");
                System.Threading.Thread.Sleep(m_iConfigTimeout);
                m_VisaObj.WriteString("READ? \n");
                System.Threading.Thread.Sleep(m_iConfigTimeout);
                strCurrent = m_VisaObj.ReadString();
                System.Threading.Thread.Sleep(m_iConfigTimeout);
                // A failed parse or a caught exception both return 0.0, so a real zero cannot
                // be told apart from an error.
                double.TryParse(strCurrent, out dbCurrent);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LIVE_MODE, "DMM Control -> GetCurrent()->" + ex);
            }
            return dbCurrent;
        }

        /// <summary>
        /// Only a true argument sends commands, namely DC-voltage configure, external trigger
        /// source and INIT; false sends nothing, and exceptions here are discarded without logging.
        /// </summary>
        public bool TurnONOFF(bool IsTurnON)
        {
            bool blIsConnected = false;
            try
            {
                if (IsTurnON)
                {
                    m_VisaObj.WriteString("CONFigure:VOLTage:DC \n");
                    System.Threading.Thread.Sleep(m_iConfigTimeout);

                    m_VisaObj.WriteString("TRIG:SOUR:EXT \n");
                    System.Threading.Thread.Sleep(m_iConfigTimeout);

                    m_VisaObj.WriteString("INIT");
                    System.Threading.Thread.Sleep(m_iConfigTimeout);
                }
            }
            catch(Exception ex)
            {

            }
            return blIsConnected;
        }

        /// <summary>
        /// Writes strCmd exactly as given, so the caller supplies any terminator, then pauses and
        /// logs it; on an exception the command is logged along with the error.
        /// </summary>
        public bool SendCommand(string strCmd)
        {
            bool blResult = false;
            try
            {
                m_VisaObj.WriteString(strCmd);
                System.Threading.Thread.Sleep(m_iConfigTimeout);
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LIVE_MODE, strCmd);
            }
            catch(Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LIVE_MODE, strCmd);
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LIVE_MODE, "DMM Control -> SendCommand()->" + ex);
            }


            return blResult;
        }



    }
}
