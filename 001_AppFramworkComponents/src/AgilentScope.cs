/*
 * Controls an oscilloscope over a VISA session using SCPI-style text commands, for the framework's
 * test sequences. WriteCmd, ReadCmd and Query are the transport layer, and every higher-level
 * method builds a command string and sends it through them. They share the inherited session
 * object m_VisaObject and the flag m_IsConnected, and they connect on demand through Connect. Slow
 * instrument operations finish by polling *OPC? up to TIME_OUT rounds. Channel arguments may be a
 * bare digit, a CHANn name or a MATHn/FUNCn name, and math names are rewritten to FUNC plus their
 * last character. Most failures come back as false, 0 or an empty string, but a failed Query asks
 * the user whether to retry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ivi.Visa.Interop;
using AppFramworkComponents.TestEquipmentObj;
using System.Threading;
using System.IO;
using AppFramworkComponents.DebugConsole;
using System.Management;
using AppFrameWork;
namespace AppFramworkComponents
{
    public class AgilentScope : Equipment, IOscilloscope, IGenericIO
    {
       #region Variable Declaration
       /// <summary>
       /// Counts polling rounds, not seconds. RunSingle, Wait, SaveChannel, SaveSetup and
       /// SaveWaveform give up after this many unsuccessful *OPC? rounds, and each round's length
       /// depends on the method.
       /// </summary>
       private int TIME_OUT = 10;
       /// <summary>
       /// Holds the reason for the last failed GetDataRate call and is read back through
       /// GetErrorString. No other method sets it, and a later success does not clear it.
       /// </summary>
       private string m_ErrorString = "";
       #endregion 

        #region Public Function
        public bool IsConnected
        {
            get { return m_IsConnected; }
        }
        public IOscilloscopeHelper Helper
        {
            get
            {
                return null;
            }
            set
            {
                
            }
        }

        public IOscilloscopeTriggerHelper TriggerHelper
        {
            get
            {
                return null;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// Sends an identification query and returns the raw reply. The reply is an empty string
        /// when the read cannot connect or an exception escapes.
        /// </summary>
        public string GetName()
        {
            String sResponse = "";
            try
            {
                WriteCmd("*idn?\n");
                ReadCmd(ref sResponse);
            }
            catch (Exception )
            {
                sResponse = "";
            }
            return sResponse;
        }
        public string GetSerialNumber()
        {
            String sResponse = "";
            try
            {
                WriteCmd(":SERial?");
                ReadCmd(ref sResponse);
            }
            catch (Exception )
            {
                sResponse = "";
            }
            return sResponse;
        }

        /// <summary>
        /// A string that System.Net.IPAddress.Parse accepts is wrapped as
        /// TCPIP0::&lt;address&gt;::inst0::INSTR. Any other string, such as an already formed VISA
        /// resource string, is stored unchanged, because Parse throws and the flag stays false.
        /// </summary>
        public override void SetResourceName(string strEquipmentAddress)
        {
            bool ipv6 = false;
            try
            {
                System.Net.IPAddress ip = System.Net.IPAddress.Parse(strEquipmentAddress);
                ipv6 = true;

            }
            catch (Exception )
            {

            }

            if (ipv6 == true)
            {
                ResourceName = "TCPIP0::" + strEquipmentAddress + "::inst0::INSTR";
            }
            else
            {
                ResourceName = strEquipmentAddress;
            }
        }


        /// <summary>
        /// Writes the query once, then reads until a reply ends in a newline. It writes the query
        /// again between attempts, and after the last attempt it tries one more clear, write and
        /// read. When every path fails, the session is torn down and the user chooses between
        /// retrying the whole query and stopping the run.
        /// </summary>
        public override string Query(String query)
        {
            try
            {
                String Response = "";
                DebugConsole.FWDebug.Print("Query: " + query.Trim('\n') + "\n");
                // Connect returns straight away when already connected. Its result is not checked
                // here, and any failure surfaces through the write or read below.
                Connect();

                // The session is cleared before each write so that leftover output from an earlier
                // command is not read as the reply to this one.
                m_VisaObject.Clear();
                m_VisaObject.WriteString(query);
                // The number of read attempts comes from the inherited Timeout. For example, 20000
                // gives 4 attempts. A Timeout below 5000 gives 0, so the loop is skipped and an
                // empty string is returned.
                int iRetry = Timeout / 5000;

                string resp = "";
                bool noResponse = false;
                string exptionMessage = "";
                for (int i = 0; i < iRetry; i++)
                {
                    noResponse = false;
                    try
                    {
                        System.Threading.Thread.Sleep(30);
                        Response = m_VisaObject.ReadString();
                    }
                    catch (Exception ex)
                    {
                        noResponse = true;
                        exptionMessage = ex.Message;
                        Response = "";
                    }
                    // Partial reads are added to resp, which is what the method returns, so a
                    // reply split over several reads comes back whole.
                    resp += Response;
                    // A reply counts as complete only when the latest read ends in a newline.
                    // Otherwise the loop goes on to another attempt.
                    if (Response.EndsWith("\n"))
                        break;

                    // Each attempt that misses the newline checks the cancel point, waits 4 s and
                    // writes the query again before the next read. Every extra attempt therefore
                    // costs roughly 4.1 s.
                    AppFrameWorkHelper.SetCheckCancelPoint();
                    System.Threading.Thread.Sleep(4000);
                    m_VisaObject.WriteString(query);
                    System.Threading.Thread.Sleep(100);
                }
                // noResponse reflects only the last attempt, because it is reset at the top of
                // every pass. An earlier exception followed by a normal read does not reach this
                // branch.
                if (noResponse)
                {
                    bool error = false;
                    try
                    {
                        m_VisaObject.Clear();
                        m_VisaObject.WriteString(query);
                        System.Threading.Thread.Sleep(50);
                        Response = m_VisaObject.ReadString();
                        // The single fallback read replaces resp rather than adding to it, so
                        // partial text from the loop is discarded.
                        resp = Response;
                    }
                    catch (Exception)
                    {
                        error = true;
                    }
                    if (error)
                        throw new Exception(exptionMessage);
                }
                // The cancel point is checked once more before the reply is logged and returned,
                // so a user stop requested during the reads takes effect here.
                AppFrameWorkHelper.SetCheckCancelPoint();

                DebugConsole.FWDebug.Print("Response: " + resp.Trim('\n') + "\n");
                return resp;
            }
            catch (Exception)
            {
                // A session that is still open is marked disconnected and closed, so the next
                // Connect opens a fresh one.
                if (m_VisaObject.VI != 0 || m_VisaObject.Sesssion != 0)
                {
                    m_IsConnected = false;
                    m_VisaObject.VI = 0;
                    m_VisaObject.Sesssion = 0;
                    m_VisaObject.Close();
                }

               
                // The prompt defaults to CANCEL. The trailing 400 is passed through to the host's
                // ShowMessage unchanged.
                AppFrameWork.WebUIMessageReply repl = AppFrameWork.FWAppObj.FWHost.ShowMessage("Error: VISA communication is lost. Please Ok to retry, Cancel to exit", "VISA Error", "OKCancel",
                    System.Windows.Forms.MessageBoxButtons.OKCancel,
                      System.Windows.Forms.MessageBoxIcon.Asterisk,
                      System.Windows.Forms.MessageBoxDefaultButton.Button1, false, AppFrameWork.ResponseButton.CANCEL, 400);
                if (repl.ResponseButton == AppFrameWork.ResponseButton.OK)
                {
                    // OK reruns the whole query from the start. A fresh session is opened through
                    // Connect if it was closed above, and another failure shows the prompt again,
                    // with no limit on retries.
                    return Query(query);
                }
                else
                {
                    m_IsConnected = false;
                    m_VisaObject.Close();
                    m_VisaObject.VI = 0;
                    m_VisaObject.Sesssion = 0;

                    // Cancel turns the failure into AppFrameworkUserStopException, which carries
                    // the query text, so callers see a user stop rather than a VISA error.
                    throw new AppFrameworkUserStopException("Error in Query: " + query);

                }
            }

        }

        /// <summary>
        /// Opens the session only when m_IsConnected is false and otherwise reports success without
        /// touching the instrument. A connection counts only when Open returns 0 and the session
        /// handle VI is nonzero. Any exception yields false.
        /// </summary>
        public override bool Connect()
        {
            try
            {

                if (!m_IsConnected)
                {
                    AppFrameWork.FWAppObj.FWHost.StatusMessage = "Connecting the oscilloscope with the resource name -" + m_ResourceName;

                    m_VisaObject.SetTimeOut(5000);
                    // The session timeout is set to 5000 before and after Open, while Open itself
                    // receives the inherited Timeout value.
                    int bRet = m_VisaObject.Open(m_ResourceName, (AppFrameWork.AccessMode)Ivi.Visa.Interop.AccessMode.NO_LOCK, Timeout);

                    if (bRet == 0)
                    {

                        m_VisaObject.SetTimeOut(5000);

                        if (m_VisaObject.VI != 0)
                        {
                            AppFrameWork.FWAppObj.FWHost.StatusMessage = "Connected the oscilloscope with the resource name -" + m_ResourceName;
                            m_IsConnected = true;
                            m_IsConnected = true;
                        }
                        else
                        {
                            AppFrameWork.FWAppObj.FWHost.StatusMessage = "Error -- Could not connect the oscilloscope with the resource name " + m_ResourceName;
                            // After a failed connection the method waits 5 s before returning
                            // false, so callers that retry do not hammer the instrument.
                            Thread.Sleep(5000);
                                              m_IsConnected = false;
                            m_IsConnected = false;
                        }
                    }
                    else
                    {
                       
                        m_IsConnected = false;
                        m_IsConnected = false;
                    }
                    return m_IsConnected;
                }
                else
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
           
        }

        /// <summary>
        /// Closes only when a session handle exists, then clears the handle, the session id and
        /// m_IsConnected. It returns true even when there was nothing to close.
        /// </summary>
        public bool Disconnect()
        {
            try
            {
                if (m_VisaObject.VI != 0)
                {
                    m_VisaObject.Close();
                    m_VisaObject.VI = 0;
                    m_VisaObject.Sesssion = 0;
                    m_IsConnected = false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts continuous acquisition. The result is WriteCmd's return value, which is false
        /// when the instrument could not be reached.
        /// </summary>
        public bool Run()
        {
            bool m_bReturn = true;

            try
            {
                AppFrameWork.FWAppObj.FWHost.StatusMessage = "Oscilloscope acquisition started..";
                m_bReturn = WriteCmd(":RUN");
            }
            catch (Exception)
            {
                m_bReturn = false;
            }
            return m_bReturn;
        }

        /// <summary>
        /// Halts acquisition. The result is WriteCmd's return value, which is false when the
        /// instrument could not be reached.
        /// </summary>
        public bool Stop()
        {
            bool m_bReturn = true;
            try
            {
                AppFrameWork.FWAppObj.FWHost.StatusMessage = "Oscilloscope acquisition is getting stoped..";
                    
                m_bReturn = WriteCmd(":STOP");
            }
            catch (Exception)
            {
                m_bReturn = false;
            }
                return m_bReturn;
        }

        /// <summary>
        /// Clears the display, then reads the instrument's error queue through Query so that any
        /// pending error is consumed. Always returns true.
        /// </summary>
        public bool Clear()
        {
            WriteCmd(":CDIS");
            Query(":SYSTEM:ERR? STR");
            return true;
        }

        /// <summary>
        /// true selects AUTO sweep, which triggers on its own when no trigger event arrives. false
        /// selects TRIGgered sweep, which waits for a real trigger.
        /// </summary>
        public bool SetTriggerMode(bool isAuto)
        {
            if (isAuto)
            {
                WriteCmd(":TRIGger:SWEep AUTO");
            }
            else
            {
                WriteCmd(":TRIGger:SWEep TRIGgered");
            }
            return true;
        }

        /// <summary>
        /// Arms one acquisition without waiting for it. The sequence is clear status, clear
        /// display, stop, then single, with fixed pauses of 100, 100, 300 and 200 ms so the
        /// instrument can settle between commands.
        /// </summary>
        public bool RunSingleWithoutWait()
        {
            WriteCmd("*CLS");
            System.Threading.Thread.Sleep(100);
            WriteCmd(":CDISplay");
            System.Threading.Thread.Sleep(100);

            WriteCmd(":STOP");
            System.Threading.Thread.Sleep(300);
            WriteCmd(":SINGLE");
            System.Threading.Thread.Sleep(200);
            return true;
        }

        /// <summary>
        /// Arms one acquisition and blocks until the instrument reports completion. This is how
        /// AutoSet, GetDataRate and the other capture sequences know the data is ready to measure
        /// or save.
        /// </summary>
        public bool RunSingle()
        {
            
            bool m_bReturn = true;
            try
            {
                // The whole sequence runs only while m_IsConnected is set.
                if (m_IsConnected)
                {
                    AppFrameWork.FWAppObj.FWHost.StatusMessage = "Waiting to complete Oscilloscope acquisition..";

                    WriteCmd("*CLS");
                    System.Threading.Thread.Sleep(100);

                    WriteCmd(":SINGLE");
                    bool m_bComplete = false;
                    int iWait = 0;
                    string sResponse = "";
                    // This polls *OPC? about every 0.6 s, giving up after TIME_OUT (10) non-"1"
                    // replies, roughly 6 s. A timeout returns false.
                    while (!m_bComplete)
                    {
                        System.Threading.Thread.Sleep(500);
                        WriteCmd("*OPC?");
                        ReadCmd(ref sResponse);
                        // Any reply that contains the character 1 counts as complete. When ReadCmd
                        // throws, sResponse keeps its previous value.
                        if (sResponse.Contains("1"))
                        {
                            m_bComplete = true;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(100);
                            iWait++;
                            if (iWait >= TIME_OUT)
                            {
                                m_bReturn = false;
                                break;
                            }
                        }

                    }
                }
            }
            catch (Exception)
            {
                m_bReturn = false;
            }
            return m_bReturn;
        }
        /// <summary>
        /// Queries the identification string and rebuilds it with a comma before every field. For
        /// example, the reply A,B,C becomes ,A,B,C.
        /// </summary>
        public override string  GetInfo()
        {
            string sInfo = "";
            try
            {
                string sBuff = Query("*IDN?");
                string[] arrResp = sBuff.Split(',');
                string strResp = "";
                for(int i=0;i<arrResp.Length;i++)
                {
                    strResp = strResp + "," + arrResp[i];
                }
                sInfo = strResp;
            }
            catch(Exception)
            {
                return sInfo;
            }
            return sInfo;
        }
        /// <summary>
        /// Runs :DIG and then Wait once for each requested acquisition, so each capture finishes
        /// before the next begins. The result of Wait is not checked, and the method returns true.
        /// </summary>
        public bool AcquireWaveform(int iNoAcquisition)
        {
            for (int i = 0; i < iNoAcquisition; i++)
            {
                WriteCmd(":DIG");
                Wait();
            }

            return true;
        }
        public string GetErrorString()
        {
            return m_ErrorString;
        }
        public void SetBandwidth(double dBandwidth)
        {
            WriteCmd(":ACQuire:BANDwidth " + dBandwidth.ToString());
        }
        /// <summary>
        /// SAMPLE_RTIME sets real-time mode only. PEAK_DETECT first sets the bandwidth to AUTO. Any
        /// other AcqMode value sends nothing, and the method returns true.
        /// </summary>
        public bool SetAcqMode(AcqMode mode)
        {
            bool bRet = true;
            try
            {
                //<mode_vert> ::= RTIMe | PDETect | ERESolution | HRESolution | SEGMented

                if (mode == AcqMode.SAMPLE_RTIME)
                    bRet = WriteCmd(":ACQuire:MODE RTIME");
                else if (mode == AcqMode.PEAK_DETECT)
                {
                    bRet = WriteCmd(":ACQuire:BANDwidth AUTO");
                    bRet = WriteCmd(":ACQuire:MODE PDETect");
                }
                else if (mode == AcqMode.HIGH_RES)
                {
                    // HIGH_RES also switches the edge-trigger coupling to HFReject. bRet keeps
                    // only the result of the last write.
                    bRet = WriteCmd(":ACQuire:BANDwidth AUTO");
                    System.Threading.Thread.Sleep(5);

                    bRet = WriteCmd(":ACQuire:MODE HRES");
                    bRet = WriteCmd(":TRIGger:EDGE:COUPling HFReject");
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Sets the acquisition point count. AutoSet, AutoScale, SetAutoHorizontalScale and
        /// SetAutoVerticalScale use this to change and later restore the record length.
        /// </summary>
        public bool SetRecordLength(long recLength)
        {
            bool m_bReturn = true;
            try
            {
                m_bReturn = WriteCmd(":ACQuire:POINts " + recLength.ToString());
            }
            catch (Exception)
            {
                m_bReturn = false;
            }
            return m_bReturn;
        }

        /// <summary>
        /// Returns 0 when the reply cannot be parsed as a whole number, because TryParse writes 0
        /// on failure. Callers such as SetAutoVerticalScale use 0 to mean no value to restore.
        /// </summary>
        public long GetRecordLength()
        {
            long m_bReturn = 0;

            string sResponse = "";
            try
            {
                WriteCmd(":ACQuire:POINts?");
                ReadCmd(ref sResponse);
                long.TryParse(sResponse, out m_bReturn);

            }
            catch (Exception)
            {
                m_bReturn = 0;
            }

            return m_bReturn;
        }
       
        /// <summary>
        /// Sets the reference to the screen center before the position, so the value is interpreted
        /// against the center. Only an exception makes the result false.
        /// </summary>
        public bool SetTriggerPosition(double triggerPos)
        {
            bool m_bReturn = true;
            try
            {
                WriteCmd(":TIMebase:REFerence CENTer");
                WriteCmd(":TIMebase:POSition " + triggerPos.ToString());
            }
            catch (Exception)
            {
                m_bReturn = false;
            }
            return m_bReturn;
        }

        /// <summary>
        /// Returns 0 when the reply cannot be parsed.
        /// </summary>
        public double GetTriggerPosition()
        {
            double m_bReturn = 0;

            string sResponse = "";
            try
            {
                WriteCmd(":TIMebase:POSition?");
                ReadCmd(ref sResponse);
                double.TryParse(sResponse, out m_bReturn);

            }
            catch (Exception)
            {
                m_bReturn = 0;
            }
            return m_bReturn;
        }

        /// <summary>
        /// Writes one command, connecting first when needed, and logs every command to the debug
        /// console. Exceptions are reported through WriteErrorMessage and turned into false, so
        /// callers that ignore the return value carry on silently.
        /// </summary>
        public override bool WriteCmd(String command)
        {
            bool m_bReturn = true;
            try
            {
                DebugConsole.FWDebug.Print("command: " + command + "\n");
                if (m_IsConnected )
                {
                    m_VisaObject.WriteString(command);
                }
                else if (Connect())
                {
                    m_VisaObject.WriteString(command);
                    m_IsConnected = true;
                    m_IsConnected = true;
                }
                else
                {
                    m_bReturn = false;
                }
            }
            catch (Exception ex)
            {
                AppFrameWorkHelper.WriteErrorMessage("Error in write" + ex.Message.ToString());
                m_bReturn = false;
            }
            // The cancel point is checked after every write, whether it succeeded or not. This
            // lets long command sequences stop between steps.
            AppFrameWorkHelper.SetCheckCancelPoint();
            return m_bReturn;
        }

        /// <summary>
        /// Calls Connect on every read. When a session is already open that call returns at once.
        /// The reply is set to an empty string only when connecting fails. After a read exception
        /// the caller's string keeps whatever it held before.
        /// </summary>
        public override bool ReadCmd(ref String response)
        {
            bool m_bReturn = true;
            try
            {
                if (Connect())
                {
                    response = m_VisaObject.ReadString();
                }
                else
                {
                    response = "";
                    m_bReturn = false;
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "Error in Read" + ex.Message.ToString(), AppFrameWork.DebLogIdentifier.Save);
                m_bReturn = false;
            }
            return m_bReturn;
        }

        /// <summary>
        /// Channel is a number, used as CHANNEL&lt;n&gt;. Returns 0 when the reply cannot be
        /// parsed.
        /// </summary>
        public double GetVerticalScalePerDiv(int channelNo)
        {
            double sRet = 0;

            string sResponse = "";
            try
            {
                WriteCmd(":CHANNEL" + channelNo.ToString() + ":SCALE?");
                ReadCmd(ref sResponse);
                double.TryParse(sResponse, out sRet);
            }
            catch (Exception)
            {
                sRet = 0;
            }
            return sRet;
        }
        /// <summary>
        /// Only the channel number and scale are formatted into the command. The local result flag
        /// is never returned to the caller.
        /// </summary>
        public void SetVerticalScalePerDiv(int channelNo, double vertScale)
        {
            bool m_bReturn = true;
            try
            {
                WriteCmd(":CHANNEL" + channelNo.ToString() + ":SCALE " + vertScale.ToString());
            }
            catch (Exception)
            {
                m_bReturn = false;
            }
        }

        /// <summary>
        /// Sets the vertical offset of analog channel n, where n is a number. The string overload
        /// below calls this for CHANn and bare digits.
        /// </summary>
        public void SetOffset(int channelNo, double dOffset)
        {
            WriteCmd(":CHANNEL" + channelNo.ToString() + ":OFFSET " + dOffset.ToString());
        }
        /// <summary>
        /// Unlike the other getters, this uses double.Parse, so an unparsable or empty reply throws
        /// instead of returning 0.
        /// </summary>
        public double GetOffset(int channelNo)
        {
            return double.Parse(Query( ":CHANNEL" + channelNo.ToString() + ":OFFSET?"));
        }

        /// <summary>
        /// Polls *OPC? about every 0.6 s until it sees 1. The host's StopRunSequence flag is
        /// checked before each poll, so a user stop ends the wait with false.
        /// </summary>
        public override bool Wait()
        {
            bool m_bReturn = true;
            int iCounter = 0;
            try
            {
                bool m_bComplete = false;
                string sResponse = "";

                while (!m_bComplete)
                {
                    if (AppFrameWork.FWAppObj.FWHost.StopRunSequence)
                    {
                        m_bReturn = false;
                        break;
                    }
                    WriteCmd("*OPC?");
                    System.Threading.Thread.Sleep(500);
                    ReadCmd(ref sResponse);
                    if (sResponse.Contains("1"))
                    {
                        m_bComplete = true;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(100);
                        // A reply containing 0 means the operation is still running and counts
                        // toward TIME_OUT, so about 10 polls or roughly 6 s. Any other reply,
                        // including an empty one from a failed read, ends the wait with false
                        // straight away.
                        if (sResponse.Contains("0"))
                        {

                            iCounter++;
                            if (iCounter >= TIME_OUT)
                            {
                                m_bReturn = false;
                                break;
                            }
                        }
                        else
                        {
                            m_bReturn = false;
                            break;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                AppFrameWorkHelper.WriteErrorMessage("Error in write : Wait() -> " + ex.Message.ToString());
            }
            return m_bReturn;
        }

        /// <summary>
        /// Runs the instrument's full autoscale, then reads the error queue so that a rejected
        /// autoscale does not leave an error behind. All exceptions are swallowed.
        /// </summary>
        public void AutoSet()
        {
            try
            {
                WriteCmd(":AUTOSCALE");

                Query(":SYSTEM:ERR? STR");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Autoscales one source vertically. The record length is cut to 15000 points for speed and
        /// always restored in the finally block, even when the method throws.
        /// </summary>
        public void AutoSet(string channel)
        {
            long lRecord = this.GetRecordLength();
            try
            {
                this.SetRecordLength(15000);

                string mnemonic = "";
                if (channel.ToUpper().Contains("MATH") || channel.ToUpper().Contains("FUNC"))
                {
                    // A math source such as MATH2 becomes FUNC2. Only the last character is kept,
                    // so the function number must be a single digit.
                    mnemonic = "FUNC" + channel.Substring(channel.Length - 1);
                    WriteCmd(":" + mnemonic + ":VERTICAL:RANGE 6");
                    this.Stop();
                    this.Clear();
                    this.RunSingle();

                    double vmax = double.Parse(Query("MEAS:VMAX? " + mnemonic));
                    double vmin = double.Parse(Query("MEAS:VMIN? " + mnemonic));
                    // The range is set so that the measured swing fills 80% of it. For example,
                    // vmax 1.2 and vmin -0.4 give (1.6)/0.8 = 2.0. The measure-and-rescale pass
                    // runs twice, each time after a fresh single capture, so the second pass works
                    // from a better-scaled trace.
                    double verScale = (vmax - vmin) / 0.8;
                    WriteCmd(":" + mnemonic + ":VERTICAL:RANGE " + verScale.ToString());
                    this.Stop();
                    this.Clear();
                    this.RunSingle();

                    vmax = double.Parse(Query("MEAS:VMAX? " + mnemonic));
                    vmin = double.Parse(Query("MEAS:VMIN? " + mnemonic));
                    verScale = (vmax - vmin) / 0.8;
                    WriteCmd(":" + mnemonic + ":VERTICAL:RANGE " + verScale.ToString());
                    this.Stop();
                    this.Clear();
                    this.RunSingle();
                    return;
                }

                // A name that already contains CHAN, such as CHAN3, is used as it stands. Anything
                // else, such as 3, gets CHAN prepended.
                if (channel.ToUpper().Contains("CHAN"))
                {
                    mnemonic = channel.ToString();
                }
                else
                {
                    mnemonic = "CHAN" + channel;
                }

                WriteCmd(":" + mnemonic + ":DISPLAY ON");
                Stop();
                Clear();
                RunSingle();
               
                    // Vertical autoscale is applied to the channel after one capture. A second
                    // capture then leaves a trace taken with the new scale.
                    WriteCmd(":AUTOSCALE:VERTical " + mnemonic);
                    Query(":SYSTEM:ERR? STR");
                    RunSingle();
            }
            catch (Exception ex)
            {
                // Any failure, including the double.Parse calls above, is replaced by a plain
                // exception with a fixed message. The original exception's details are lost.
                throw new Exception("Error in Autoset");
            }
            finally
            {
                SetRecordLength(lRecord);
            }
        }

        /// <summary>
        /// Displays analog channels 1 to 4. WriteCmd reports failures through its return value,
        /// which is not read here.
        /// </summary>
        public void SwitchOnAllChannel()
        {
            try
            {
                WriteCmd(":CHANnel1:DISPlay ON");
                WriteCmd(":CHANnel2:DISPlay ON");
                WriteCmd(":CHANnel3:DISPlay ON");
                WriteCmd(":CHANnel4:DISPlay ON");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Hides analog channels 1 to 4. WriteCmd reports failures through its return value, which
        /// is not read here.
        /// </summary>
        public void SwitchOffAllChannel()
        {
            try
            {
                WriteCmd(":CHANnel1:DISPlay OFF");
                WriteCmd(":CHANnel2:DISPlay OFF");
                WriteCmd(":CHANnel3:DISPlay OFF");
                WriteCmd(":CHANnel4:DISPlay OFF");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Accepts MATHn/FUNCn, which become :FUNCn, a name containing CHAN, which is sent as
        /// given, or a bare number, which becomes CHANnel&lt;n&gt;. For example, 2 sends
        /// :CHANnel2:DISPLAY ON. Failures are rethrown as AppFrameworkException.
        /// </summary>
        public void SwitchOn(string channel)
        {
            try
            {
                if (channel.ToUpper().Contains("MATH") || channel.ToUpper().Contains("FUNC"))
                {
                    WriteCmd(":FUNC" + channel.Substring(channel.Length - 1) + ":DISPLAY ON");
                }
                else if (channel.ToUpper().Contains("CHAN"))
                {
                    WriteCmd(":" + channel.ToString() + ":DISPLAY ON");
                }
                else
                {
                    WriteCmd(":CHANnel" + channel.ToString() + ":DISPLAY ON");
                }
            }
            catch (Exception ex)
            {
                throw new AppFrameworkException("Error in Switch On");
            }
        }
        /// <summary>
        /// Uses the same name mapping as SwitchOn, but swallows every exception, so callers cannot
        /// tell that a switch-off failed.
        /// </summary>
        public void SwitchOff(string channel)
        {
            try
            {
                if (channel.ToUpper().Contains("MATH") || channel.ToUpper().Contains("FUNC"))
                {
                    WriteCmd(":FUNC" + channel.Substring(channel.Length - 1) + ":DISPlay OFF");
                }
                else if (channel.ToUpper().Contains("CHAN"))
                {
                    WriteCmd(":" + channel.ToString() + ":DISPlay OFF");
                }
                else
                {
                    WriteCmd(":CHANnel" + channel.ToString() + ":DISPlay OFF");
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Expects a bare channel number, because CHANnel is always prepended. Any reply containing
        /// 1 counts as displayed. A failed read gives false.
        /// </summary>
        public bool GetChannelDisplay(string channel)
        {
            bool bRet = false;
            try
            {
                string sResponse = "";
                WriteCmd(":CHANnel" + channel.ToString() + ":DISPlay?");
                ReadCmd(ref sResponse);
                if (sResponse.Contains("1"))
                {
                    bRet = true;
                }
                else
                {
                    bRet = false;
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// Saves every displayed analog channel to the instrument's disk through SaveChannel. The
        /// result turns false only on an exception; the results of the individual saves are not
        /// collected.
        /// </summary>
        public bool SaveAllChannel(string absLocation)
        {

            bool bRet = true;
            try
            {
                // Only analog channels 1 to 4 are checked. Hidden channels and math functions are
                // skipped. Each visible channel is saved under absLocation with its channel
                // number appended.
                for (int i = 1; i <= 4; i++)
                {
                    if (GetChannelDisplay(i.ToString()))
                    {
                        string tempPath = "";
                        SaveChannel(i.ToString(), absLocation + "_CH" + i.ToString(), out tempPath);
                    }
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// Saves one analog channel as a binary waveform file on the instrument's disk and reports
        /// the final path through the out parameter. With generateH5 false, the .bin extension is
        /// always appended to absLocation. The result is false only on an exception or when the
        /// completion poll runs out.
        /// </summary>
        public bool SaveChannel(string channel, string absLocation, out String savedFileAbsLocation)
        {
            bool bRet = true;

            bool generateH5 = false;
            string sResponse = "";
            savedFileAbsLocation = "";
            try
            {
                if (generateH5)
                {
                    savedFileAbsLocation = absLocation + ".h5";
                }
                else
                    savedFileAbsLocation = absLocation + ".bin";

                absLocation = savedFileAbsLocation;

                try
                {
                    // The directory is created on this machine. A failure only logs a warning, and
                    // the save command is still sent.
                    string dirpath = Path.GetDirectoryName(absLocation);
                    if (!Directory.Exists(dirpath))
                    {
                        Directory.CreateDirectory(dirpath);
                    }
                }
                catch (Exception ex)
                {
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Warning, "Could not create directory to save the file :: SaveChannel() ->", ex);
                }

                WriteCmd(":WAVeform:VIEW ALL");
                System.Threading.Thread.Sleep(100);
                AppFrameWork.FWAppObj.FWHost.StatusMessage = "Writing Channel" + channel + " data to hard disk for analysis";
                if (generateH5)
                {
                    WriteCmd(":DISK:SAVE:WAVEFORM CHANNEL" + channel + ",\"" + absLocation + "\",H5,ON; *OPC;");
                }
                else
                {
                    // The save command carries its own *OPC so the instrument can flag completion.
                    // The poll below then asks *OPC? once a second, for at most TIME_OUT rounds,
                    // about 10 s.
                    WriteCmd(":DISK:SAVE:WAVEFORM CHANNEL" + channel + ",\"" + absLocation + "\",BIN,ON; *OPC;");
                }
                System.Threading.Thread.Sleep(1000);
                bool m_bComplete = false;
                int iWait = 0;

                while (!m_bComplete)
                {
                    WriteCmd("*OPC?");
                    ReadCmd(ref sResponse);
                    if (sResponse.Contains("1"))
                    {
                        m_bComplete = true;
                    }

                    System.Threading.Thread.Sleep(1000);
                    iWait++;
                    if (iWait >= TIME_OUT)
                    {
                        bRet = false;
                        break;
                    }
                }
                // This status message is shown even when the poll ran out.
                AppFrameWork.FWAppObj.FWHost.StatusMessage = "Writing Channel" + channel + " data to hard disk is completed";
            }
            catch (Exception)
            {
                AppFrameWork.FWAppObj.FWHost.StatusMessage = "Error in writing Channel" + channel + " data";
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// A bare file name with no slash of either kind is placed in the application's Waveform
        /// data folder with .bin added. A name with a path is used as given, with no extension
        /// added. The path reported by SaveWaveform is returned.
        /// </summary>
        public string SaveWaveformFile(string channel,string strFileName)
        {
            string absLocation = strFileName;
            if (!strFileName.Contains(@"\") && !strFileName.Contains("/"))
            {
                absLocation =AppFrameWorkHelper.GetAppAppDataPath() + "\\Waveform\\" + strFileName + ".bin";
            }
            string savedFileAbsLocation = "";
            SaveWaveform(channel, absLocation, out savedFileAbsLocation);
            return savedFileAbsLocation;
        }

        /// <summary>
        /// Builds the default setup folder from the framework path and the application name. The
        /// result always ends in a backslash.
        /// </summary>
        public override string GetSavedFilePath()
        {
            return AppFrameWorkHelper.GetBRIVATRAFrameworkPath() + @"\Agilent\Setup\" + AppFrameWorkHelper.GetAppName() + @"\";
        }

        /// <summary>
        /// Stores the instrument setup in a .set file. A bare name is placed in GetSavedFilePath's
        /// folder. Completion is polled through *OPC? once a second, for at most TIME_OUT rounds.
        /// </summary>
        public bool SaveSetup(string absLocation)
        {
            bool bRet = true;

            string sResponse = "";
            try
            {
                if (!absLocation.Contains(@"\") && !absLocation.Contains("/"))
                {
                    absLocation = GetSavedFilePath() + "\\" + absLocation + ".set";
                }
                // The extension check only tests whether the trimmed, lower-cased path ends in the
                // letters set. A path that already ends that way, with or without a dot, gets
                // nothing added.
                if (!absLocation.ToLower().Trim().EndsWith("set"))
                {
                    absLocation += ".set";
                }
                WriteCmd(":DISK:SAVE:SETup \"" + absLocation + "\"");
                

                WriteCmd(":DISK:SAVE:SETup \"" + absLocation + "\"");
                bool m_bComplete = false;
                int iWait = 0;


                while (!m_bComplete)
                {
                    WriteCmd("*OPC?");
                    ReadCmd(ref sResponse);
                    if (sResponse.Contains("1"))
                    {
                        m_bComplete = true;
                    }

                    System.Threading.Thread.Sleep(1000);
                    iWait++;
                    if (iWait >= TIME_OUT)
                    {
                        bRet = false;
                        break;
                    }
                }
            }
            catch (Exception )
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Loads a .set file into the instrument, using the same path rules as SaveSetup. It
        /// returns after fixed waits rather than polling, so the result is false only on an
        /// exception.
        /// </summary>
        public bool RecallSetup(string absLocation)
        {
            bool bRet = true;
            string sResponse = "";
            try
            {
                if (!absLocation.Contains(@"\") && !absLocation.Contains("/"))
                {
                    absLocation =GetSavedFilePath() + "\\" + absLocation + ".set";
                }
                if (!absLocation.ToLower().Trim().EndsWith("set"))
                {
                    absLocation += ".set";
                }
                // GetSavedFilePath already ends in a backslash, so a bare name produces a doubled
                // separator. For example, probe becomes <folder>\\probe.set, and this replace
                // collapses it before the path is sent.
                absLocation = absLocation.Replace(@"\\", @"\");

                WriteCmd(":DISK:LOAD \"" + absLocation + "\"");
                System.Threading.Thread.Sleep(500);
               
                // The error queue is read so that a rejected load leaves nothing behind. Its text
                // is not checked.
                Query(":SYSTEM:ERR? STR");
                
                // The 4 s pause gives the instrument time to apply the loaded setup before the
                // next command.
                System.Threading.Thread.Sleep(4000);
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Clears the display, stops acquisition and drains the error queue, then presets the
        /// instrument and drains the queue again. The fixed pauses let the preset finish, since no
        /// completion is polled.
        /// </summary>
        public override void DefaultSetup()
        {
            WriteCmd(":CDIS");
            WriteCmd(":STOP");
            Query(":SYSTEM:ERR? STR");
            System.Threading.Thread.Sleep(500);
            WriteCmd(":SYSTEM:PRESET");

            System.Threading.Thread.Sleep(500);
            Query(":SYSTEM:ERR? STR");

            System.Threading.Thread.Sleep(1500);

        }
        /// <summary>
        /// Measures a signal's data rate from the smallest gap between edge crossings. The method
        /// autoscales the channel, captures about 10000 samples, saves them as SampleDataRate.bin
        /// in the active module's data folder, and reads the file back. On failure m_ErrorString
        /// says which step failed.
        /// </summary>
        public bool GetDataRate(string channel,out double dDataRate)
        {
            bool bRet = true;
            dDataRate = 0.0;
            try
            {
                SwitchOn(channel.ToString());

                AutoSet();
                System.Threading.Thread.Sleep(100);
                //Measure dataRate
                double SampeRate = GetSampleRate();
                // A sample-rate reply of zero, or one that cannot be parsed, falls back to a fixed
                // rate so the timebase below can still be computed.
                if (SampeRate <= 0)
                {
                    SampeRate = 80000000000;//80Gsa
                }
                
                // The scale is 1000 sample intervals per division, so the 10-division screen spans
                // 10000 samples. For example, at 80e9 samples per second, 1/80e9 × 1000 = 1.25e-8
                // per division.
                SetHorizondalScalePerDiv(1 / SampeRate * 10000 / 10);
                System.Threading.Thread.Sleep(100);
                if (RunSingle())
                {
                    string dummyFilePath = "";
                    // SaveChannel appends .bin, so the file checked for existence next is
                    // SampleDataRate.bin.
                    SaveChannel(channel.ToString(), AppFrameWorkHelper.moduleManager.ActiveModule.AppDataFolder + "SampleDataRate", out dummyFilePath);
                    if (!System.IO.File.Exists(AppFrameWorkHelper.moduleManager.ActiveModule.AppDataFolder + "SampleDataRate.bin"))
                    {
                       
                        m_ErrorString = "Waveform file is not saved to measure the data rate.";
                        return false;
                    }
                    AppFrameWork.AgilentBINFormat signal = new AppFrameWork.AgilentBINFormat(AppFrameWorkHelper.moduleManager.ActiveModule.AppDataFolder + "SampleDataRate.bin");
                    signal.ReadWaveform();
                    // The edge definition uses the signal's own high and low values. Crossings of
                    // either direction are collected.
                    AppFrameWork.Edge edge = new AppFrameWork.Edge(50, 10, signal.HighValue, signal.LowValue, AppFrameWork.EdgeType.EITHER);

                    List<AppFrameWork.EdgeData> edgeData = new List<AppFrameWork.EdgeData>();
                    int edgeType = 0;
                    signal.FindEdgeCrossings(1000, edge, ref edgeData, ref edgeType);
                    double dMin = double.MaxValue;
                    // More than 6 crossings are required, so at least 7. With fewer the signal is
                    // reported as invalid and dDataRate stays 0.
                    if (edgeData.Count > 6)
                    {
                        for (int i = 1; i < edgeData.Count; i++)
                        {
                            dMin = Math.Min(dMin, edgeData[i].EdgeValue - edgeData[i - 1].EdgeValue);
                        }
                        // dMin is the smallest spacing between consecutive crossings. For example,
                        // signal.SampleRate 1e-11 and dMin 10 give 1/(1e-10) = 1e10.
                        dDataRate = (1.0 / (signal.SampleRate * dMin));
                    }
                    else
                    {
                        m_ErrorString = "Invalid signal.";
                        bRet = false;
                    }
                }
                else
                {
                    bRet = false;
                    m_ErrorString = "Signal acquisition failed. Please check the signal source";
                    AppFrameWork.FWAppObj.FWHost.StatusMessage = "Signal acquisition failed. Please check the signal source";
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }
         /// <summary>
         /// Follows the same steps as the two-argument overload and leaves the same out value and
         /// m_ErrorString text.
         /// </summary>
         public bool GetDataRate(string channel,int multiplyfactor ,out double dDataRate)
        {
            bool bRet = true;
            dDataRate = 0.0;
            try
            {
                SwitchOn(channel.ToString());

                AutoSet();
                System.Threading.Thread.Sleep(100);
                //Measure dataRate
                double SampeRate = GetSampleRate();
                if (SampeRate <= 0)
                {
                    SampeRate = 80000000000;//80Gsa
                }

                SetHorizondalScalePerDiv(1 / SampeRate * 10000 / 10);
                System.Threading.Thread.Sleep(100);
                if (RunSingle())
                {
                    string dummyFilePath = "";
                    SaveChannel(channel.ToString(), AppFrameWorkHelper.moduleManager.ActiveModule.AppDataFolder + "SampleDataRate", out dummyFilePath);
                    if (!System.IO.File.Exists(AppFrameWorkHelper.moduleManager.ActiveModule.AppDataFolder + "SampleDataRate.bin"))
                    {

                        m_ErrorString = "Waveform file is not saved to measure the data rate.";
                        return false;
                    }
                    AppFrameWork.AgilentBINFormat signal = new AppFrameWork.AgilentBINFormat(AppFrameWorkHelper.moduleManager.ActiveModule.AppDataFolder + "SampleDataRate.bin");
                    signal.ReadWaveform();
                    AppFrameWork.Edge edge = new AppFrameWork.Edge(50, 10, signal.HighValue, signal.LowValue, AppFrameWork.EdgeType.EITHER);

                    List<AppFrameWork.EdgeData> edgeData = new List<AppFrameWork.EdgeData>();
                    int edgeType = 0;
                    signal.FindEdgeCrossings(1000, edge, ref edgeData, ref edgeType);
                    double dMin = double.MaxValue;
                    if (edgeData.Count > 6)
                    {
                        for (int i = 1; i < edgeData.Count; i++)
                        {
                            dMin = Math.Min(dMin, edgeData[i].EdgeValue - edgeData[i - 1].EdgeValue);
                        }
                        dDataRate = (1.0 / (signal.SampleRate * dMin));
                    }
                    else
                    {
                        m_ErrorString = "Invalid signal.";
                        bRet = false;
                    }
                }
                else
                {
                    bRet = false;
                    m_ErrorString = "Signal acquisition failed. Please check the signal source";
                    AppFrameWork.FWAppObj.FWHost.StatusMessage = "Signal acquisition failed. Please check the signal source";
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// Returns the current sample rate, or 0 when the reply cannot be parsed. GetDataRate and
        /// SetAutoVerticalScale treat 0 as no usable value.
        /// </summary>
        public double GetSampleRate()
        {
            double dbRet = 0;

            string sResponse = "";
            try
            {
                WriteCmd(":ACQUIRE:SRATE?");
                ReadCmd(ref sResponse);
                double.TryParse(sResponse, out dbRet);

            }
            catch (Exception)
            {
                dbRet = 0;
            }
            return dbRet;
        }
        /// <summary>
        /// Automatic sample-rate selection is switched off first so the fixed rate is kept. Only
        /// the second write decides the result.
        /// </summary>
        public bool SetSampleRate(double sampleRate)
        {
            bool m_bReturn = true;
            try
            {
                WriteCmd(":ACQuire:SRATE:AUTO 0");
                m_bReturn = WriteCmd(":ACQUIRE:SRATE " + sampleRate.ToString());
            }
            catch (Exception)
            {
                m_bReturn = false;
            }
            return m_bReturn;
        }

        /// <summary>
        /// The Horizondal and Horizontal method pairs send the same timebase commands. The double
        /// overload formats the value with ToString and passes it to the string overload.
        /// </summary>
        public bool SetHorizondalScalePerDiv(double hscale)
        {
            bool bRet = true;
            try
            {
                bRet = SetHorizondalScalePerDiv(hscale.ToString());
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }
        public bool SetHorizondalScalePerDiv(string hscale)
        {
            bool bRet = true;
            try
            {
                bRet = WriteCmd(":TIMEBASE:SCALE " + hscale.ToString());
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// Returns the timebase scale per division, or 0 when the reply cannot be parsed.
        /// GetHorizontalScalePerDiv below sends the same query.
        /// </summary>
        public double GetHorizondalScalePerDiv()
        {
            double m_bReturn = 0;
            string sResponse = "";
            try
            {
                WriteCmd(":TIMEBASE:SCALE?");
                ReadCmd(ref sResponse);
                double.TryParse(sResponse, out m_bReturn);

            }
            catch (Exception)
            {
                m_bReturn = 0;
            }
            return m_bReturn;
        }

        public bool SetHorizontalScalePerDiv(double hscale)
        {
            bool bRet = true;
            try
            {
                bRet = SetHorizontalScalePerDiv(hscale.ToString());
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }
        public bool SetHorizontalScalePerDiv(string hscale)
        {
            bool bRet = true;
            try
            {
                bRet = WriteCmd(":TIMEBASE:SCALE " + hscale.ToString());
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }
        public double GetHorizontalScalePerDiv()
        {
            double m_bReturn = 0;
            string sResponse = "";
            try
            {
                WriteCmd(":TIMEBASE:SCALE?");
                ReadCmd(ref sResponse);
                double.TryParse(sResponse, out m_bReturn);

            }
            catch (Exception)
            {
                m_bReturn = 0;
            }
            return m_bReturn;
        }

        /// <summary>
        /// Repeatedly reads the combined jitter result list until it holds a usable reading, then
        /// returns the field named by JitterType. An unknown type, or any exception such as a reply
        /// that is too short, gives 9.0E+36.
        /// </summary>
        public double GetJitterResult(string JitterType)
        {
            int error_cnt = 0;
            try
            {
                // Each value starts at 9e+37. If no query is made, because ntry is 0, a known type
                // returns this starting value.
                double tj = 9e+37;
                double rj = 9e+37;
                double rjrms = 9e+37;
                double isi = 9e+37;
                double duty = 9e+37;

                double varpi = 9e+37;
                double rjrms1 = 9e+37;
                double buj = 9e+37;
                bool normaldisttosmall = false;


                // Attempts scale with the inherited Timeout. For example, 30000 gives (60)/3 = 20
                // attempts, each waiting 3 s before querying. A Timeout below 1500 gives 0
                // attempts.
                int ntry = (int)((Timeout * 2 / 1000.0) / 3);
                for (int i = 0; i < ntry; i++)
                {
                    System.Threading.Thread.Sleep(3000);
                    string strmeasValue = Query(":MEAS:RJDJ:ALL?");
                    string[] value = strmeasValue.Split(',');
                    // The fields are read by fixed position, so the reply must have at least 23
                    // comma-separated fields or Convert throws.
                    buj = System.Convert.ToDouble(value[13]);//BUJ
                    tj = System.Convert.ToDouble(value[1]); //TJ
                    rj = System.Convert.ToDouble(value[4]); //RJ
                    rjrms = System.Convert.ToDouble(value[7]); //RJ
                    isi = System.Convert.ToDouble(value[22]); //ISI
                    duty = System.Convert.ToDouble(value[16]); //DJ
                    rjrms1 = System.Convert.ToDouble(value[10]); // RJ RMS

                    // A reading is used only when TJ, RJ and the field at position 7 all differ
                    // from the 9.9999895390808896E+37 value the instrument reports.
                    if (tj != 9.9999895390808896E+37
                        && rj != 9.9999895390808896E+37
                        && rjrms != 9.9999895390808896E+37
                        )
                    {
                        // The fields at positions 2, 5, 8, 23 and 26 must also all be zero before
                        // the loop stops early with the current values.
                        if (System.Convert.ToDouble(value[2]) == 0 && 
                            System.Convert.ToDouble(value[5]) == 0
                            && System.Convert.ToDouble(value[8]) == 0 &&
                            System.Convert.ToDouble(value[23]) == 0
                            && System.Convert.ToDouble(value[26]) == 0)
                        {
                            error_cnt = 0;
                            break;
                        }
                    }

                    // Every unaccepted reading counts toward a cap of 40. The loop ends at that
                    // cap or after ntry attempts, whichever comes first, and the values from the
                    // last reading are returned.
                    error_cnt++;
                    if (error_cnt >= 40)
                        break;
                }

                switch (JitterType.ToUpper())
                {
                    case "ISI":
                        return isi;
                        break;
                    case "RJ":
                        return rj;
                        break;
                    // RJRMS returns rjrms (field 7). PJ returns the same field as BUJ.
                    case "RJRMS":
                        return rjrms;
                        break;

                    case "PJ":
                        return buj;
                        break;
                    case "PJRMS":
                        return rjrms1;
                        break;

                    case "DJ":
                        return duty;
                        break;
                    case "TJ":
                        return tj;
                        break;
                    case "BUJ":
                        return buj;
                        break;
                }

                return 9.0E+36;
            }
            catch (Exception ex)
            {


            }
            return 9.0E+36;
        }

        /// <summary>
        /// Jitter names are read through GetJitterResult. Every other name, including PJRMS, which
        /// is missing from this switch, goes to GetMeasurementByStats with the MEAN statistic.
        /// </summary>
        public double GetMeasurement(String strMeasType)
        {
            string sResponse = "";
            try
            {
                DebugConsole.FWDebug.Print("MeasType=" + strMeasType + "\n");
                // The mapped name is used only as a flag that the type is a jitter type.
                // GetJitterResult receives the original strMeasType.
                switch (strMeasType.ToUpper())
                {
                    case "ISI":
                        sResponse = "DDJ";
                        break;
                    case "DJ":
                        sResponse = "DJ";
                        break;
                    case "RJ":
                        sResponse = "RJ";
                        break;
                    case "RJRMS":
                        sResponse = "RJRMS";
                        break;
                    case "PJ":
                        sResponse = "PJ";
                        break;
                    case "TJ":
                        sResponse = "TJ";
                        break;
                    case "BUJ":
                        sResponse = "BUJ";

                        break;
                }
                DebugConsole.FWDebug.Print("MeasType=" + strMeasType + "," + sResponse + "\n");
                if (sResponse != "")
                {
                    double dRes = GetJitterResult(strMeasType);
                    DebugConsole.FWDebug.Print(strMeasType + ":" + dRes.ToString());
                    return dRes;
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
            return GetMeasurementByStats(strMeasType, "MEAN");
        }
        /// <summary>
        /// Finds the first field of the measurement results list that contains strMeasType,
        /// comparing without case. It then returns the field that lies the chosen number of places
        /// after that name.
        /// </summary>
        public double GetMeasurementByStats(String strMeasType, string strStatsType)
        {
            string sRes = Query(":MEAS:RESULTS?");

            string[] arr = sRes.Split(',');

            int index = -1;
            bool breadFound = false;
            foreach(String str in arr)
            {
                index++;
                if(str.ToUpper().IndexOf(strMeasType.ToUpper())!=-1)
                {
                    DebugConsole.FWDebug.Print("Found:" + str);
                    breadFound = true;
                    break;
                    
                }
                else if(str.ToUpper().Replace(" ", "").IndexOf(strMeasType.ToUpper())!=-1)
                {
                      DebugConsole.FWDebug.Print("Found:" + str);
                      breadFound = true;
                      break;
                }

            }
            if(breadFound==false)
            {
                // If the name is not found, 9e37 is returned, the marker for an invalid reading.
                return 9e37;
            }
            // The offset defaults to 1, the current value. For example, if the name is field k,
            // MEAN reads field k+4 and COUNT reads field k+6.
            int statsIndex = 1;

            //Stats
            //1)Current
            //2)Min
            //3)Max
            //4)Mean
            //5) STDDEV
            //6)Count

            switch (strStatsType.ToUpper())
            {
                case "MEAN":
                    statsIndex = 4;
                    break;
                case "MAX":
                    statsIndex = 3;
                    break;
                case "MIN":
                    statsIndex = 2;
                    break;
                case "STDDEV":
                    statsIndex = 5;
                    break;
                case "COUNT":
                    statsIndex = 6;
                    break;
                case "CURRENT":
                    statsIndex = 1;
                    break;
                default:
                    statsIndex = 1;
                    break;
            }
            // Any value above 9e35 is turned into 9e37, the same invalid-reading marker used when
            // the name is not found. Too few fields after the name make the index go out of range
            // and throw.
            if (double.Parse(arr[index + statsIndex] )> 9e35)
                return 9e37;
            return double.Parse(arr[index + statsIndex]);
        }
        /// <summary>
        /// RISE maps to POSitive and FALL to NEGative. Any other slope leaves EITHER. The source is
        /// set before the slope and the level so that all three apply to the same channel.
        /// </summary>
        public bool SetTriggerLevel(int iChannel, double dTriggeLevel, TriggerSlope trgSlope)
        {
            string trg = "EITHER";
            if (trgSlope == TriggerSlope.RISE)
                trg = "POSitive";
            if (trgSlope == TriggerSlope.FALL)
                trg = "NEGative";
            WriteCmd(":TRIGGER:EDGE:SOURCE CHAN" + iChannel.ToString());
            WriteCmd(":TRIGGER:EDGE:SLOPE " + trg);
            WriteCmd(":TRIGGER:LEVEL CHAN" + iChannel.ToString() + "," + dTriggeLevel.ToString());
            return true;
        }
        /// <summary>
        /// Changes only the level of the given channel and leaves the source and slope as they are.
        /// </summary>
        public bool SetTriggerLevel(int iChannel, double dTriggeLevel)
        {
            WriteCmd(":TRIGGER:LEVEL CHAN" + iChannel.ToString() + "," + dTriggeLevel.ToString());
            return true;
        }
        /// <summary>
        /// Math functions have no per-division command here, so the full vertical range is written
        /// as four times the scale. For example, 0.5 per division becomes a range of 2. CHAN or CH
        /// names use their last character as the channel number, and a bare number is parsed whole.
        /// </summary>
        public void SetVerticalScalePerDiv(String channel, double verScale)
        {
            if (channel.ToUpper().Contains("MATH") || channel.ToUpper().Contains("FUNC"))
            {
                if (channel.ToUpper().Contains("MATH"))
                {
                    channel = "FUNC" + channel.Substring(channel.Length - 1);
                }
                WriteCmd(":FUNC" + channel.Substring(channel.Length - 1) + ":VERTICAL:RANGE " + (verScale * 4).ToString());
            }
            else if (channel.ToUpper().Contains("CHAN") || channel.ToUpper().Contains("CH"))
            {
                // Only the last character is parsed, so channel numbers above 9 cannot be given in
                // this form.
                SetVerticalScalePerDiv(int.Parse(channel.Substring(channel.Length - 1)), verScale);
            }
            else
            {
                SetVerticalScalePerDiv(int.Parse(channel), verScale);
            }
        }
        /// <summary>
        /// Reverses the setter's mapping: a math function's range is read back and divided by 4, so
        /// a range of 2 reads as 0.5 per division. An unparsable reply throws from double.Parse.
        /// </summary>
        public double GetVerticalScalePerDiv(String channel)
        {
            if (channel.ToUpper().Contains("MATH") || channel.ToUpper().Contains("FUNC"))
            {
                if (channel.ToUpper().Contains("MATH"))
                {
                    channel = "FUNC" + channel.Substring(channel.Length - 1);
                }
                return double.Parse(Query(":FUNC" + channel.Substring(channel.Length - 1) + ":VERTICAL:RANGE?")) / 4;
            }
            else if (channel.ToUpper().Contains("CHAN") || channel.ToUpper().Contains("CH"))
            {
                return GetVerticalScalePerDiv(int.Parse(channel.Substring(channel.Length - 1)));
            }
            else
            {
                return GetVerticalScalePerDiv(int.Parse(channel));
            }
        }

        /// <summary>
        /// Routes by name like SetVerticalScalePerDiv(String). Math names go to the FUNCn vertical
        /// offset, and channel names and numbers go to the numeric overload.
        /// </summary>
        public void SetOffset(String channel, double dOffset)
        {
            if (channel.ToUpper().Contains("MATH") || channel.ToUpper().Contains("FUNC"))
            {
                if (channel.ToUpper().Contains("MATH"))
                {
                    channel = "FUNC" + channel.Substring(channel.Length - 1);
                }
                // The function offset is passed as given, like the channel offset, so a set
                // followed by a get returns the same value.
                WriteCmd(":FUNC" + channel.Substring(channel.Length - 1) + ":VERTICAL:OFFSET " + dOffset.ToString());
            }
            else if (channel.ToUpper().Contains("CHAN") || channel.ToUpper().Contains("CH"))
            {
                SetOffset(int.Parse(channel.Substring(channel.Length - 1)), dOffset);
            }
            else
            {
                SetOffset(int.Parse(channel), dOffset);
            }
        }
        /// <summary>
        /// Routes by name like SetOffset(String). An unparsable reply throws from double.Parse
        /// instead of returning 0.
        /// </summary>
        public double GetOffset(String channel)
        {
            if (channel.ToUpper().Contains("MATH") || channel.ToUpper().Contains("FUNC"))
            {
                if (channel.ToUpper().Contains("MATH"))
                {
                    channel = "FUNC" + channel.Substring(channel.Length - 1);
                }
                return double.Parse(Query(":FUNC" + channel.Substring(channel.Length - 1) + ":VERTICAL:OFFSET?"));
            }
            else if (channel.ToUpper().Contains("CHAN") || channel.ToUpper().Contains("CH"))
            {
                return GetOffset(int.Parse(channel.Substring(channel.Length - 1)));
            }
            else
            {
                return GetOffset(int.Parse(channel));
            }
           
        }

        public override bool IsScreenshotSupported()
        {
            return true;
        }

        /// <summary>
        /// Asks the instrument for a PNG image, reads the binary reply, and writes it to a file.
        /// The saved path is returned. An empty string is returned when no image bytes arrive.
        /// Errors are shown in a message box instead of being thrown.
        /// </summary>
        public override string CaptureScreenshot(string strFileName)
        {
            DebugConsole.FWDebug.Print("FileName: " + strFileName + "\n");

            // If the filename is invalid return the same filename
            string retVal = "";


            try
            {
                retVal = strFileName;
                string bgColor = "0"; // <bkgd_color> ::= 0 | 1               0 sets  the  background  to  black
                string view = "SCREEN"; //<view_string> ::= SCREen | WINDow | GRATicule
                
                // When the resource points at the local machine, either a loopback address or a
                // name containing LOCAL, only the graticule area is captured rather than the whole
                // screen.
                if (ResourceName.Contains("127.0.0.1") || ResourceName.ToUpper().Contains("LOCAL"))
                {
                   view = "GRAT";
                }

                WriteCmd(":DISPLAY:DATA? PNG," + view);

                // byte array to hold data captured.
                List<byte> bbQry = ReadBinary();
                DebugConsole.FWDebug.Print("Image Data Captured\n");

                if (bbQry == null)
                    return "";
                else
                    if (bbQry.Count == 0)
                        return "";
                // Write all the bytes into the file
                DebugConsole.FWDebug.Print("Creating Image File.\n");
                // A name with no drive colon and no slash goes into the report Image folder. Any
                // other path is kept. In both cases .png is appended unless the name already ends
                // with it.
                if (!strFileName.Contains(":") && !strFileName.Contains("/") && !strFileName.Contains("\\"))
                {
                    retVal = AppFrameWorkHelper.GetAppReportPath() + "\\Image\\" + strFileName;
                }
                if (!retVal.EndsWith(".png"))
                {
                    retVal = retVal + ".png";
                }
                DebugConsole.FWDebug.Print("File path "+ retVal+"\n");
                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(retVal)))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(retVal));
                }
                // FileMode.Create overwrites an existing file of the same name.
                FileStream WriteTo = new FileStream(retVal, FileMode.Create);
                BinaryWriter writer = new BinaryWriter(WriteTo);
                writer.Write(bbQry.ToArray());
                writer.Close();
                WriteTo.Close();

            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Error: Screenshot cannot be captured.\n" + ex.Message,
                            "Screen shots Errors",
                            "OK",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Asterisk,
                            System.Windows.Forms.MessageBoxDefaultButton.Button1, false, AppFrameWork.ResponseButton.NO, 400);
            }
            return retVal;
        }



        /// <summary>
        /// Saves any source, either an analog channel or a math function, as a binary waveform on
        /// the instrument's disk at exactly absLocation. Unlike SaveChannel, no extension is added.
        /// Completion is polled every 1.5 s, for at most TIME_OUT rounds.
        /// </summary>
        public bool SaveWaveform(string wfmSource, string absLocation, out String savedFileAbsLocation)
        {

            string tempWfmSource = wfmSource;

            bool bRet = true;
            string sResponse = "";
            savedFileAbsLocation = absLocation;

            string newWfmSource = "";
            if (wfmSource.ToUpper().Contains("MATH") || wfmSource.ToUpper().Contains("FUNC"))
            {
                newWfmSource = "FUNC" + wfmSource.Substring(wfmSource.Length - 1);
            }
            else if (wfmSource.ToUpper().Contains("CHAN"))
            {
                newWfmSource = "CHAN" + wfmSource.Substring(wfmSource.Length - 1);
            }
            else
            {
                newWfmSource = wfmSource;
            }
            // Any older file at the target is deleted on the instrument first, before the save is
            // attempted.
            WriteCmd(":DISK:DELETE \"" + savedFileAbsLocation + "\"");
            try
            {

                try
                {
                    string dirpath = Path.GetDirectoryName(savedFileAbsLocation);
                    if (!Directory.Exists(dirpath))
                    {
                        Directory.CreateDirectory(dirpath);
                    }
                }
                catch (Exception ex)
                {
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Warning, "Could not create directory to save the file :: SaveChannel() ->", ex);
                }

                WriteCmd(":WAVeform:VIEW ALL");
                System.Threading.Thread.Sleep(100);
                AppFrameWork.FWAppObj.FWHost.StatusMessage = "Writing Channel" + tempWfmSource + " data to hard disk for analysis";

                // A 2 s pause follows the save command before the first completion poll, which is
                // longer than SaveChannel's 1 s pause.
                WriteCmd(":DISK:SAVE:WAVEFORM " + newWfmSource + ",\"" + absLocation + "\",BIN,ON; *OPC;");
                System.Threading.Thread.Sleep(2000);

                bool m_bComplete = false;
                int iWait = 0;

                while (!m_bComplete)
                {
                    WriteCmd("*OPC?");
                    ReadCmd(ref sResponse);
                    if (sResponse.Contains("1"))
                    {
                        m_bComplete = true;
                    }

                    System.Threading.Thread.Sleep(1500);
                    iWait++;
                    if (iWait >= TIME_OUT)
                    {
                        bRet = false;
                        break;
                    }
                }
                AppFrameWork.FWAppObj.FWHost.StatusMessage = "Writing Channel" + tempWfmSource + " data to hard disk is completed";
            }
            catch (Exception)
            {
                AppFrameWork.FWAppObj.FWHost.StatusMessage = "Error in writing Channel" + tempWfmSource + " data";
                bRet = false;
            }

            return true;
        }

        /// <summary>
        /// Sets the horizontal settings from the data rate of the first channel. The sample rate is
        /// five times the data rate, and the record length is the instrument's maximum point count.
        /// Every listed channel is switched on first.
        /// </summary>
        public void AutoScale(String[] channel)
        {
            double dataRate = 0;
            double dSampleRate = 0.0;
            String strSampleRat = "";

            GetDataRate(channel[0], out dataRate);

            double sampleRate = dataRate * 5;
            for (int i = 0; i < channel.Length; i++)
            {
                SwitchOn(channel[i]);
            }

            WriteCmd(":ACQUIRE:SRATE:AUTO OFF");
            SetSampleRate((long)sampleRate);
            WriteCmd(":ACQUIRE:POINTS:MAX?");
            System.Threading.Thread.Sleep(200);
           ReadCmd(ref strSampleRat);

           if (!double.TryParse(strSampleRat, out dSampleRate))
            {
                // If the maximum point count cannot be parsed, 1e8 is used and the raw reply is
                // logged as a warning.
                dSampleRate = 1e8;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Warning, "Return string of Maximum supported recordlength = " + strSampleRat, AppFrameWork.DebLogIdentifier.Save);
            }


            // The screen covers the whole maximum record. For example, a data rate of 2e9 gives a
            // sample rate of 1e10, 1e8 points give a duration of 0.01, and the scale is 0.001 per
            // division.
            double Duration = (1 / sampleRate) * dSampleRate;

            double HScale = Duration / 10;
            SetHorizondalScalePerDiv(HScale);

            WriteCmd(":ACQUIRE:POINTS:AUTO OFF");
            SetRecordLength((long)dSampleRate);
        }

        /// <summary>
        /// Sets the sample rate and the record length that covers duration. IsSetSampleRate true
        /// uses five times dataRate, and false uses dSampleRate. Channels are hidden while the
        /// settings change and all four are shown again afterwards.
        /// </summary>
        public void SetAutoHorizontalScale(double duration, double dataRate, bool IsSetSampleRate,double dSampleRate)
        {
            SwitchOffAllChannel();
            double sampleRate = dataRate * 5;

            if (!IsSetSampleRate)
            {
                SetSampleRate(dSampleRate);
            }
            else
            {
                SetSampleRate(sampleRate);
            }

            // The record length always comes from five times dataRate, even when dSampleRate was
            // applied. For example, a duration of 1e-6 and a data rate of 1e9 give 5000 points.
            long rLength = (long)(duration * sampleRate);
            AppFrameWork.FWAppObj.FWHost.StatusMessage = "Auto Scale in Process. Setting Sample Rate..";

            double HScale = duration / 10;
            AppFrameWork.FWAppObj.FWHost.StatusMessage = "Auto Scale in Process. Setting record length..";
            SetRecordLength(rLength);
            SwitchOnAllChannel();
        }

        /// <summary>
        /// Makes the channel (a number, or MATHn/FUNCn) the source of the waveform transfer; false when
        /// the instrument did not take it.
        /// </summary>
        public bool SetWavefrom(string channel)
        {
            // For example, MATH3 becomes FUNC3, and ch2 or 2 becomes CHANNEL2.
            string mnemonic = (channel.ToUpper().Contains("MATH") || channel.ToUpper().Contains("FUNC"))
                ? "FUNC" + channel.Substring(channel.Length - 1)
                : "CHANNEL" + channel.ToUpper().Replace("CHANNEL", "").Replace("CH", "");
            try
            {
                WriteCmd(":WAVeform:SOURce " + mnemonic);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets one channel's vertical scale from a measured swing while only that channel is
        /// shown. The record length and sample rate are saved at the start and restored at the end
        /// when they were positive. Other channels stay hidden afterwards.
        /// </summary>
        public void SetAutoVerticalScale(string channel)
        {
            AppFrameWork.FWAppObj.FWHost.StatusMessage = "Auto Scale in Process. Setting Vertical Scale..";
            long lRLength =  GetRecordLength();
            double dSampleRate = GetSampleRate();

            SwitchOffAllChannel();
            SwitchOn(channel);
            SetRecordLength(10000);
            double vmax = double.Parse(Query("MEAS:VMAX? " + channel));
            double vmin = double.Parse(Query("MEAS:VMIN? " + channel));

            // The scale is the swing times 1.4, spread over 10 divisions. For example, vmax 1 and
            // vmin -1 give 2 × 1.4 / 10 = 0.28 per division, so the signal fills about 71% of the
            // screen.
            double verScale = (vmax - vmin) * 1.4 / 10.0;
            SetVerticalScalePerDiv(channel, verScale);

            if (lRLength > 0)
                SetRecordLength(lRLength);
            if(dSampleRate>0)
            SetSampleRate(dSampleRate);

           
        }
        /// <summary>
        /// Shows all four analog channels and sets each offset to 0, with a 100 ms pause between
        /// channels.
        /// </summary>
        public void SetAllCursorsMnemonicPositionToCenter()
        {
            SwitchOnAllChannel();
            for (int i = 1; i <= 4; i++)
            {
                SetOffset(i, 0);
                System.Threading.Thread.Sleep(100);
            }
        }
        /// <summary>
        /// Loads the given file path as it is. Unlike RecallSetup, the path is not adjusted, no
        /// extension is added, and there is no wait or error-queue read afterwards.
        /// </summary>
        public void RecallScopeSetup(string filePath)
        {
            WriteCmd(":DISK:LOAD \"" + filePath + "\"");
        }
        /// <summary>
        /// Runs the full autoscale through AutoSet(), which reads the error queue afterwards and
        /// swallows exceptions.
        /// </summary>
        public void ScopeAutoSet()
        {
            AutoSet();
        }
        #endregion 
             #region IOscilloscope Members

        

        public void EdgeTrigger()
        {
        }
        public void SetProbeSetting(string channel)
        {
        }

       
        public void Trigmode(TrigMode mode)
        {
        }

        public void Coupling(int ChannelNo, Coupling Cupling)
        {
        }
        public void ForceTrigger()
        {
        }
        public bool Preset()
        {
            return true;
        }
        #endregion
    }

}
