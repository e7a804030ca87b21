/*
 * Drives a pattern generator with jitter injection through SCPI text commands, using the WriteCmd
 * and Query methods inherited from the Equipment base. Most setters convert from the caller's
 * units before sending, for example dividing millivolts by 1000 or scaled jitter by 100, and the
 * matching getters parse the reply with double.Parse and multiply back. Most writes are followed
 * by Wait, which queries the error queue and pauses 300 ms, so a series of settings runs one after
 * another with a delay between them. SetDataRate caches the rate it reads back, and SetPPM offsets
 * the frequency from that cached rate.
 */
using RunScript;

using System;
using System.Linq;
using System.Threading;
using AppFramworkComponents.DebugConsole;

namespace AppFramworkComponents
{
    /// <summary>
    /// Implements IBertScope and IGenericIO on top of the Equipment base; instrument traffic goes
    /// through the inherited WriteCmd and Query.
    /// </summary>
    public class AgilentJBert: AppFramworkComponents.TestEquipmentObj.Equipment, IBertScope, IGenericIO
    {

        #region implement interface
        public override string GetEquipmentTypeName()
        {
            return "AgilentJBert";
        }
        /// <summary>
        /// The setup folder for this equipment type and application; the result ends with a
        /// backslash, so LoadPreset appends a bare file name to it directly.
        /// </summary>
        public override string GetSavedFilePath()
        {
            return AppFrameWorkHelper.GetBRIVATRAFrameworkPath() + "\\Setup\\JBERT\\" + AppFrameWorkHelper.GetAppName()+"\\";
        }
        /// <summary>
        /// dSj is 100 times the level the instrument receives: 50 is sent as 'SOUR8:PER1:LEV 0.5'.
        /// </summary>
        public void SetSj(double dSj)
        {
            WriteCmd("SOUR8:PER1:LEV " + (dSj / 100.0).ToString());
            Wait();
        }

        /// <summary>
        /// Inverse of SetSj: a reply of 0.5 returns 50; double.Parse throws if the reply is not a
        /// number.
        /// </summary>
        public double GetCurrentSj()
        {
           return double.Parse(Query("SOUR8:PER1:LEV?")) * 100.0;
        }

        /// <summary>
        /// Random jitter is switched on first, then its level is set with the same divide-by-100
        /// scaling as SetSj.
        /// </summary>
        public void SetRj(double dRj)
        {

            WriteCmd("SOUR8:RAND 1");
            Wait();

            WriteCmd("SOUR8:RAND:LEVel " + (dRj / 100.0).ToString());            
            Wait();

        }

        
        public double GetCurrentRj()
        {
            return double.Parse(Query("SOUR8:RAND:LEVel?")) * 100.0;
        }

        /// <summary>
        /// These wrappers cancel the scaling: SetSjInUI(0.3) calls SetSj(30), which sends 0.3, so
        /// their argument reaches the instrument unchanged, and the getters divide the scaled
        /// reading back down.
        /// </summary>
        public void SetSjInUI(double dSj)
        {
            SetSj(dSj * 100.0);
        }

        public double GetCurrentSjInUI()
        {
            return GetCurrentSj() / 100.0;
        }

        public void SetSj2InUI(double dSj)
        {
            SetSj2(dSj * 100.0);
        }

        public double GetCurrentSj2InUI()
        {
            return GetCurrentSj2() / 100.0;
        }

        public void SetRjInUI(double dRj)
        {
            SetRj(dRj * 100.0);
        }

        public double GetCurrentRjInUI()
        {
            return (GetCurrentRj() / 100.0);
        }
        /// <summary>
        /// dLevel is in millivolts: 800 is sent as 'SOUR1:VOLT 0.8'; SetOutputLevelInVolt relies on
        /// this by multiplying volts by 1000.
        /// </summary>
        public void SetOutputLevel(double dLevel)
        {          
             WriteCmd("SOUR1:VOLT " + (dLevel / 1000.0).ToString());            
             Wait();
        }
        public double GetCurrentOutputLevel()
        {
         return double.Parse(Query("SOUR1:VOLT?"))*1000.0;
        }

        /// <summary>
        /// The settling step used after writes queries the error queue, discards the reply and
        /// sleeps 300 ms; it always returns true, so callers learn nothing about instrument errors
        /// from it.
        /// </summary>
        public override bool Wait()
        {            
            Query(":SYST:ERR?");
            Thread.Sleep(300);
            return true;
        }
        #endregion

        #region implement interface IBertScope
       
        /// <summary>
        /// The second periodic jitter source, scaled like SetSj.
        /// </summary>
        public void SetSj2(double dSj)
        {

            WriteCmd("SOUR8:PER2:LEV " + (dSj / 100.0).ToString());            
            Wait();


        }

        public double GetCurrentSj2()
        {
            return double.Parse(Query("SOUR8:PER2:LEV?")) * 100.0;

        }

        public void SetSjFrequency(double dSjFrequency)
        {
            WriteCmd("SOUR8:PER1:FREQ " + dSjFrequency.ToString());

            Wait();
        }

        /// <summary>
        /// Unlike SetSjFrequency, this returns without calling Wait, so no error query or delay
        /// follows the write.
        /// </summary>
        public void SetSj2Frequency(double dSjFrequency)
        {
            WriteCmd("SOUR8:PER2:FREQ " + dSjFrequency.ToString());
        }

        public double GetCurrentSjFrequency()
        {
           return double.Parse(Query("SOUR8:PER1:FREQ?"));
        }

        public double GetCurrentSj2Frequency()
        {
           return double.Parse(Query("SOUR8:PER2:FREQ?"));
        }

        /// <summary>
        /// The clock output amplitude is given in millivolts and converted to volts, as in
        /// SetOutputLevel.
        /// </summary>
        public void SetClockOutputLevel(double dLevel)
        {
            WriteCmd("SOURCE2:VOLTAGE:LEVEL:IMMEDIATE:AMPLITUDE " + (dLevel / 1000.0).ToString());
            Wait();
            
        }

        public double GetCurrentClockOutputLevel()
        {
            return double.Parse(Query("SOURCE2:VOLTAGE:LEVEL:IMMEDIATE:AMPLITUDE?"))*1000.0;
        }

        /// <summary>
        /// Resolves strFile to a pattern selection. A name containing a slash or backslash is sent
        /// unchanged as a path. A bare name is first checked for built-in cases: 'PRBS' followed by
        /// an integer, ignoring case and spaces, selects that PRBS pattern, and a name containing
        /// 'ALLZERO' sets the output level to 0 instead of loading anything. Any other bare name is
        /// looked up under the Patterns folder of GetSavedFilePath.
        /// </summary>
        public void LoadPatternFile(string strFile)
        {
            string strFileComplete = strFile;
         
            if(!strFile.Contains("\\")&&!strFile.Contains("/"))
            {               
                strFileComplete = GetSavedFilePath()+"\\Patterns\\"+strFile;
                if(strFile.ToUpper().StartsWith("PRBS"))
                {
                    bool blnValid = true;
                    try
                    {
                        // Only validates that the remainder is an integer; the parsed value is not
                        // used, and the text sent is built separately below.
                        int intCheck = int.Parse(strFile.ToUpper().Replace("PRBS", "").Replace(" ", ""));
                    }
                    catch (System.Exception)
                    {
                        blnValid = false;
                    }
                    if(blnValid)
                    {
                        // For 'prbs 31' this yields '31', so 'SOURce1:PATTern:SELect PRBS31' is
                        // sent.
                        string strTemp =strFile.ToUpper().Replace("PRBS","").Trim() ;
                        WriteCmd("SOURce1:PATTern:SELect PRBS" +strTemp);
                        Wait();
                        return;
                    }
   
                }
                // ALLZERO is emulated by dropping the data output level to 0; no pattern command
                // is sent.
                if (strFile.ToUpper().Contains("ALLZERO"))
                {
                    SetOutputLevel(0);
                    Wait();
                    return;

                }
            }
            // Reached for paths and for bare names that matched neither built-in case; the file
            // name is wrapped in double quotes.
            WriteCmd("SOURce1:PATTern:SELect FILENAME,\"" + strFileComplete + "\"");            
            Wait();
        }

        public void SetPMSjFrequency(double dSjFrequency)
        {
            // The low-frequency SJ is the phase-modulation (SIN) source of the jitter subsystem.
            WriteCmd("SOUR8:SIN:FREQ " + dSjFrequency.ToString());
            Wait();
        }

        public double GetCurrentPMSjFrequency()
        {
            return double.Parse(Query("SOUR8:SIN:FREQ?"));
        }

        /// <summary>
        /// The level is sent without any scaling, unlike SetSj and SetSj2.
        /// </summary>
        public void SetPMSj(double dSjUI)
        {
            WriteCmd("SOUR8:SIN:LEV " + dSjUI.ToString());
            Wait();
        }

        public double GetCurrentPMSj()
        {
            return double.Parse(Query("SOUR8:SIN:LEV?"));
        }

        public void SetExtSj(double dSj)
        {
            // External jitter is switched on before its level is set, like the random jitter.
            WriteCmd("SOUR8:EXT 1");
            Wait();
            WriteCmd("SOUR8:EXT:LEV " + dSj.ToString());
            Wait();
        }

        public double GetCurrentExtSj()
        {
            return double.Parse(Query("SOUR8:EXT:LEV?"));
        }

        public void InjectError(int iErrorCount)
        {
            // One single error is inserted into the generated data per command.
            for (int i = 0; i < iErrorCount; i++)
            {
                WriteCmd("SOUR1:ERR:INS");
            }
            // A single Wait follows the whole batch; a count of 0 or less sends no insert but
            // still waits.
            Wait();
        }

        #endregion

        #region implement abstract class

        /// <summary>
        /// A name without ':' is treated as relative to GetSavedFilePath, and '.btz' is appended
        /// unless the name already ends with it in any case, so 'Base' becomes the setup folder
        /// plus 'Base.btz'.
        /// </summary>
        public override void LoadPreset(string strFile)
        {
            string strFileComplete = strFile;
            if (!strFile.Contains(":"))
            {
                strFileComplete = this.GetSavedFilePath()+strFile;
            }
            if(!strFileComplete.ToUpper().EndsWith(".BTZ"))
            {
                strFileComplete += ".btz";
            }
            WriteCmd("RCL \"" + strFileComplete + "\"");
            // There is a fixed 12 s pause after recalling the setup, before the error query.
            System.Threading.Thread.Sleep(12000);           
            Wait();
            
        }

        public override void DefaultSetup()
        {
            // This is an instrument reset; the 8 s pause comes before the error query.
            WriteCmd("*RST");
            System.Threading.Thread.Sleep(8000);            
            Wait();
        }
        #endregion

        public void EnableSSC(bool bEnable)
        {
            if (bEnable)
            {

                WriteCmd("SOURCE9:SSCLOCKING 1");
                
            }
            else
            {
                WriteCmd("SOURCE9:SSCLOCKING 0");
            }
            Wait();
        }

        /// <summary>
        /// Holds the data rate last read back by SetDataRate; it is 0 until that method runs, and
        /// SetPPM reads it.
        /// </summary>
        private double dCurrentDataRate = 0;
        public void SetDataRate(double dDataRate)
        {
            // The rate command is written three times, each followed by Wait, before the rate is
            // read back.
            for (int i = 0; i < 3;i++ )
            {        
                WriteCmd("SOURce9:FREQuency " + dDataRate.ToString());
                Wait();
               
            }
            // The read-back value, not the requested one, is cached for SetPPM.
            dCurrentDataRate = GetDataRate();
            FWDebug.Print("JBERT Data Rate = " + dCurrentDataRate.ToString());
        }

        public double GetDataRate()
        {

            return double.Parse(Query("SOURce9:FREQuency?"));
        }

        /// <summary>
        /// dInterference is in millivolts; the interference source is switched on before its
        /// voltage is written, with one Wait after both writes.
        /// </summary>
        public void SetSjInterference(double dInterference)
        {
            WriteCmd("PLUGin:J20:SINT 1");
            WriteCmd("PLUGin:J20:SINT:VOLTage " + (dInterference / 1000.0).ToString());
            Wait();
        }

        public double GetCurrentSjInterference()
        {
            return double.Parse(Query("PLUGin:J20:SINT:VOLTage?")) * 1000.0;
           
        }

        /// <summary>
        /// The offset is divided by 100 before sending and the getter multiplies by 100: 25 is sent
        /// as 0.25.
        /// </summary>
        public void SetCommonModeOffset(double dOffset)
        {
            WriteCmd("SOUR1:VOLT:OFFS " + (dOffset / 100.0).ToString());
            Wait();
        }

        public double GetCurrentCommonModeOffset()
        {
           return  double.Parse(Query("SOUR1:VOLT:OFFS?")) * 100.0;
        }

        /// <summary>
        /// Reading first switches the de-emphasis mode to percent, so the reply is in percent and
        /// the instrument stays in percent mode afterwards.
        /// </summary>
        public double GetCurrentPreShoot()
        {
            WriteCmd("OUTPUT1:DEEMPHASIS:MODE PERCENT");
            Wait();
            return (double.Parse(Query("OUTPUT1:DEEMPHASIS:PRECURSOR?")));
        }

        /// <summary>
        /// Enables de-emphasis and selects percent mode before writing the pre-cursor value
        /// unscaled.
        /// </summary>
        public void SetPreShoot(double dPreshootInPercent)
        {

            WriteCmd("OUTPUT1:DEEMPHASIS:ENABLE 1");
            WriteCmd("OUTPUT1:DEEMPHASIS:MODE PERCENT");
            Wait();
            WriteCmd("OUTPUT1:DEEMPHASIS:PRECURSOR " + (dPreshootInPercent).ToString());
            Wait();
            
        }

        public double GetCurrentDeEmphasis()
        {
            WriteCmd("OUTPUT1:DEEMPHASIS:MODE PERCENT");
            Wait();
            return (double.Parse(Query("OUTPUT1:DEEMPHASIS:VALUE?")));
        }

        public void SetDeEmphasis(double deEmpinPercent)
        {
            WriteCmd("OUTPUT1:DEEMPHASIS:ENABLE 1");
            WriteCmd("OUTPUT1:DEEMPHASIS:MODE PERCENT");
            Wait();
            WriteCmd("OUTPUT1:DEEMPHASIS:VALUE " + deEmpinPercent.ToString());
            Wait();
        }

        public void SetSSCFrequency(double dFrequency)
        {
            WriteCmd("SOURCE9:SSCLOCKING:FREQUENCY " + dFrequency.ToString());
            Wait();
        }

        public void SetSSCDeviation(double dPPM)
        {
            WriteCmd("SOURCE9:SSCLOCKING:DEV " + dPPM.ToString());
            Wait();
        }

        /// <summary>
        /// Only names containing 'TRI', in any case, send a command; other shapes are ignored.
        /// </summary>
        public void SetSSCShape(string strShape)
        {
            if(strShape.ToUpper().Contains("TRI"))
            {

                 WriteCmd("SOURCE9:SSCLOCKING:DEV:PROF:TRI");
                 Wait();
            }
        }

        public void SetPPM(double dPPM)
        {
            double dTemp = dCurrentDataRate != 0 ? dCurrentDataRate : this.GetDataRate();
            // The offset is taken from the rate cached by SetDataRate and added to that cached rate;
            // with 8e9 cached and 100 ppm, 800000 is added. If SetDataRate was never called, the
            // cache is 0 and the rate is unchanged.
            double dValue = dTemp + dPPM / 1000000.0 * (dCurrentDataRate);
            WriteCmd("SOURce9:FREQuency " + dValue.ToString());
            Wait();
        }

        public void FinalizeSetting()
        {
            
        }

        /// <summary>
        /// Returns the raw identification string from the standard *idn? query.
        /// </summary>
        public override string GetInfo()
        {
           return  Query("*idn?");
        }

        public void SetClockCommonModeOffset(double dLevel)
        {
            WriteCmd("SOURCE2:VOLTAGE:LEVEL:IMMEDIATE:OFFSET " + (dLevel / 1000.0).ToString());
            Wait();

        }

        public double GetCurrentClockCommonModeOffset(double dLevel)
        {
            return double.Parse(Query("SOURCE2:VOLTAGE:LEVEL:IMMEDIATE:OFFSET?")) * 1000.0;
        }

        /// <summary>
        /// Works like GetCurrentPreShoot but selects dB mode, which leaves the instrument in dB
        /// mode.
        /// </summary>
        public double GetCurrentPreShootInDB()
        {
            WriteCmd("OUTPUT1:DEEMPHASIS:MODE DB");
            Wait();
            return (double.Parse(Query("OUTPUT1:DEEMPHASIS:PRECURSOR? ")));
        }

        /// <summary>
        /// Sends three writes with one Wait at the end, while SetPreShoot also waits after the mode
        /// change.
        /// </summary>
        public void SetPreShootInDB(double dPreshootInDB)
        {
            WriteCmd("OUTPUT1:DEEMPHASIS:ENABLE 1");
            WriteCmd("OUTPUT1:DEEMPHASIS:MODE DB");
            WriteCmd("OUTPUT1:DEEMPHASIS:PRECURSOR " + dPreshootInDB.ToString());
            Wait();
        }

        public double GetCurrentDeEmphasisInDB()
        {
            WriteCmd("OUTPUT1:DEEMPHASIS:MODE DB");
            Wait();
            return (double.Parse(Query("OUTPUT1:DEEMPHASIS:VALUE? ")));
        }

        public void SetDeEmphasisInDB(double deEmpinInDB)
        {
            WriteCmd("OUTPUT1:DEEMPHASIS:ENABLE 1");
            WriteCmd("OUTPUT1:DEEMPHASIS:MODE DB");
            WriteCmd("OUTPUT1:DEEMPHASIS:VALUE " + deEmpinInDB.ToString());
            Wait();
        }

       

        public void SetSjInterferenceFrequency(double dFrequency)
        {
            WriteCmd("PLUGin:J20:SINT:FREQ " + dFrequency.ToString());
            Wait();
        }

        public void TrackEDPattern(bool bTrack)
        {

        }

        /// <summary>
        /// Converts volts to millivolts for SetOutputLevel: 0.8 becomes 800, which is sent as 0.8.
        /// </summary>
        public void SetOutputLevelInVolt(double dLevel)
        {
            SetOutputLevel((dLevel * 1000.0));
        }

        public double GetCurrentOutputLevelInVolt()
        {
            return GetCurrentOutputLevel()/1000.0;
        }

        /// <summary>
        /// Only the off case sends commands, setting the trigger output voltage and offset to 0;
        /// passing true writes nothing.
        /// </summary>
        public void TurnOnClock(bool bOn)
        {
            if (!bOn)
            {
                WriteCmd("SOURce3:TRIGger:VOLTage 0");
                WriteCmd("SOURce3:TRIGger:VOLTage:OFFSet 0");
            }
            
        }

        /// <summary>
        /// Connects or disconnects data output 1 at the instrument; no Wait follows.
        /// </summary>
        public void TurnOnData(bool bOn)
        {
            if(bOn)
            {
                WriteCmd("OUTPut1:CENTral CONNected");
            }
            else
            {
                WriteCmd("OUTPut1:CENTral DISC");
            }
        }
    }
}
