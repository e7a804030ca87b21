/*
 * Drives a serial-port instrument with text commands made of three-letter mnemonics, built on
 * StandardSerialPort. Every write goes through Query, and it counts as a success only when the
 * device replies "OK". The IBertScope setters turn Sj, Rj and output level into truncated integers
 * sent as SA1, SA2, RA0 and OLV commands, and the UI and volt variants scale by 100 and 1000
 * first. Presets read the eighteen settings into an ArtekInjectorParam, save it as XML, and replay
 * it later as commands. Also defines GenericVISA, an Equipment whose GetInfo sends the standard
 * identification query.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Xml.Serialization;
using AppFramworkComponents.TestEquipmentObj;
using AppFrameWork;

namespace AppFramworkComponents.EquipmentLib
{
    public class ArtekJitterInjector : StandardSerialPort, IBertScope, IGenericIO
    {
        #region IEquipment
        /// <summary>
        /// The base Query calls Connect, so this override clears TerminationChar before the base
        /// checks it. As a result, no terminator is ever appended to commands for this device.
        /// </summary>
        public override bool Connect()
        {
            TerminationChar = '\0';
            return base.Connect();
        }

        /// <summary>
        /// Routes the command through Query instead of the base write-only path, so the device's
        /// reply can be checked. A failed base read returns "Error" or "", and either one gives
        /// false.
        /// </summary>
        public override bool WriteCmd(string command)
        {
           string strReply =  Query(command);
            if (strReply.ToUpper().Trim() == "OK")
                return true;
            else
                return false;
        }

        /// <summary>
        /// Maps the generic "*IDN?" to the device's "VER" and strips question marks, so "OLV?" goes
        /// out as "OLV". Replace removes every "?" in the string, not just a trailing one.
        /// </summary>
        public override string Query(string query)
        {
            try
            {
                if (query.ToUpper().Trim() == "*IDN?")
                    query = "VER";
                if (query.Trim().EndsWith("?"))
                {
                    query = query.Replace("?", "");
                }
                    
                return base.Query(query);
            }
            catch (Exception ex)
            {
                // The base Query already catches its own exceptions and returns "Error", so this
                // catch only wraps failures in the rewriting above, such as a null query.
                throw new AppFrameworkException("Query Command Error: " + ex.Message);
            }
            
        }

        /// <summary>
        /// Stores the address as given. Connect in StandardSerialPort later upper-cases it and
        /// turns "ASRLn::INSTR" into "COMn".
        /// </summary>
        public override void SetResourceName(string strEquipmentAddress)
        {
            m_ResourceName = strEquipmentAddress;
        }


        #endregion

        #region IBERT
        
        /// <summary>
        /// If Connect fails, nothing is sent and no error is raised. The WriteCmd result is
        /// discarded as well, so a non-"OK" reply also goes unnoticed. WriteCmd's Query calls
        /// Connect again, which rebuilds the port that was just opened here.
        /// </summary>
        public void SetSj(double dSj)
        {
            if (Connect())
            {
                // The cast truncates toward zero, so 12.9 is sent as "SA1 12" and -3.7 as "SA1
                // -3".
                int power = (int)dSj;
                WriteCmd("SA1 " + power.ToString());
            }
        }

        public void SetSj1(double dSj)
        {
            if (Connect())
            {
                int power = (int)dSj;
                WriteCmd("SA2 " + power.ToString());
            }
        }

        public void SetSj2(double dSj)
        {
            if (Connect())
            {
                // This sends "SA2", the same channel as SetSj1.
                int power = (int)dSj;
                WriteCmd("SA2 " + power.ToString());
            }
        }

        /// <summary>
        /// Parses the raw reply with the current culture. The "Error" or "" strings returned after
        /// a failed read make Double.Parse throw FormatException.
        /// </summary>
        public double GetCurrentSj()
        {
            string curSj = Query("SA1");
            return Double.Parse(curSj);
        }

        public double GetCurrentSj2()
        {
            string curSj = Query("SA2");
            return Double.Parse(curSj);
        }

        /// <summary>
        /// Reads "SA3", a mnemonic that no setter or preset here writes.
        /// </summary>
        public double GetCurrentSj3()
        {
            string curSj = Query("SA3");
            return Double.Parse(curSj);
        }

        /// <summary>
        /// Writes RA0, the register GetCurrentRj reads. RA1 is written only by LoadPreset, and RA2
        /// is only ever read.
        /// </summary>
        public void SetRj(double dRj)
        {
            if (Connect())
            {
                int power = (int)dRj;
                WriteCmd("RA0 " + power.ToString());
            }
        }


        public double GetCurrentRj()
        {
            string curRj = Query("RA0");
            return Double.Parse(curRj);
        }

        public double GetCurrentRj1()
        {
            string curRj = Query("RA1");
            return Double.Parse(curRj);
        }

        public double GetCurrentRj2()
        {
            string curRj = Query("RA2");
            return Double.Parse(curRj);
        }

        /// <summary>
        /// Uses the same open-then-write pattern as SetSj. SetOutputLevelInVolt calls it with a
        /// value scaled by 1000.
        /// </summary>
        public void SetOutputLevel(double dLevel)
        {
            if (Connect())
            {
                int amplitude = (int)dLevel;
                WriteCmd("OLV " + amplitude.ToString());
            }
        }
        public double GetCurrentOutputLevel()
        {
            string curOlv = Query("OLV");
            return Double.Parse(curOlv);
        }
        #endregion

        #region Preset Status

        /// <summary>
        /// Reads each of the eighteen settings and stores the reply strings unchanged, including
        /// "Error" when a read fails. It then writes them to
        /// "&lt;GetSavedFilePath()&gt;\&lt;strFile&gt;.config", and FileMode.Create overwrites any
        /// file already there.
        /// </summary>
        public override void SavePreset(string strFile)
        {
            ArtekInjectorParam param = new ArtekInjectorParam();
            //Get all command setting
            param.BTR = Query("BTR");
            param.DEH = Query("DEH");
            param.OLV = Query("OLV");
            param.PAS = Query("PAS");
            param.PRS = Query("PRS");
            param.RA0 = Query("RA0");
            param.RA1 = Query("RA1");
            param.RAG = Query("RAG");
            param.RBW = Query("RBW");
            param.RON = Query("RON");
            param.SA1 = Query("SA1");
            param.SA2 = Query("SA2");
            param.SC1 = Query("SC1");
            param.SC2 = Query("SC2");
            param.SKW = Query("SKW");
            param.SO1 = Query("SO1");
            param.SO2 = Query("SO2");
            param.DCD = Query("DCD");

            //Write to XML File
            XmlSerializer xs = new XmlSerializer(typeof(ArtekInjectorParam));
            FileStream fs = new FileStream(GetSavedFilePath() + "\\" + strFile + ".config", FileMode.Create);
            xs.Serialize(fs, param);
            fs.Close();

        }

        /// <summary>
        /// Opens the file written by SavePreset or DefaultSetup with FileMode.Open, so a missing
        /// file throws FileNotFoundException. Each stored string is sent back as "MNEMONIC value".
        /// </summary>
        public override void LoadPreset(string strFile)
        {
            XmlSerializer xs = new XmlSerializer(typeof(ArtekInjectorParam));
            FileStream fs = new FileStream(GetSavedFilePath() + "\\" + strFile + ".config", FileMode.Open);
            ArtekInjectorParam param = xs.Deserialize(fs) as ArtekInjectorParam;
            fs.Close();

            // Commands go out in this fixed order, one at a time. Each one reopens and closes the
            // port, and the replies are not checked, so a rejected setting does not stop the ones
            // after it.
            WriteCmd("BTR " + param.BTR);
            WriteCmd("DEH " + param.DEH);
            WriteCmd("OLV " + param.OLV);
            WriteCmd("PAS " + param.PAS);
            WriteCmd("PRS " + param.PRS);
            WriteCmd("RA0 " + param.RA0);
            WriteCmd("RA1 " + param.RA1);
            WriteCmd("RAG " + param.RAG);
            WriteCmd("RBW " + param.RBW);
            WriteCmd("RON " + param.RON);
            WriteCmd("SA1 " + param.SA1);
            WriteCmd("SA2 " + param.SA2);
            WriteCmd("SC1 " + param.SC1);
            WriteCmd("SC2 " + param.SC2);
            WriteCmd("SKW " + param.SKW);
            WriteCmd("SO1 " + param.SO1);
            WriteCmd("SO2 " + param.SO2);
            WriteCmd("DCD " + param.DCD);
           
        }

        /// <summary>
        /// Serializes a fresh ArtekInjectorParam to DefaultSetup.config and loads that file
        /// straight back. The device therefore receives the field initializers of
        /// ArtekInjectorParam, and any preset saved under the name "DefaultSetup" is overwritten.
        /// </summary>
        public override void DefaultSetup()
        {
            ArtekInjectorParam param = new ArtekInjectorParam();
            //Write to XML File            
            XmlSerializer xs = new XmlSerializer(typeof(ArtekInjectorParam));
            FileStream fs = new FileStream(GetSavedFilePath() + "\\DefaultSetup.config", FileMode.Create);
            xs.Serialize(fs, param);
            fs.Close();
            LoadPreset("DefaultSetup");
        }

        #endregion


        #region Not Supported
        /// <summary>
        /// In this region most members throw NotImplementedException. SetSj2Frequency,
        /// SetClockCommonModeOffset, TrackEDPattern, TurnOnClock and TurnOnData do nothing, and
        /// GetCurrentClockCommonModeOffset returns 0.0, so callers get an exception for some
        /// features and a silent no-op for others.
        /// </summary>
        public void SetSjFrequency(double dSjFrequency)
        {
            throw new NotImplementedException();
        }
        public void SetSj2Frequency(double dSjFrequency)
        {
        }

        public double GetCurrentSjFrequency()
        {
            throw new NotImplementedException();
        }

        public void SetClockOutputLevel(double dLevel)
        {
            throw new NotImplementedException();
        }        

        public double GetCurrentClockOutputLevel()
        {
            throw new NotImplementedException();
        }

        public void LoadPatternFile(string strFile)
        {
            throw new NotImplementedException();
        }

        public void EnableSSC(bool bEnable)
        {
            throw new NotImplementedException();
        }

        public void InjectError(int iErrorCount)
        {
            throw new NotImplementedException();
        }

        public void SetDataRate(double dDataRate)
        {
            throw new NotImplementedException();
        }

        public double GetDataRate()
        {
            throw new NotImplementedException();
        }

        public void SetExtSj(double dSj)
        {
            throw new NotImplementedException();
        }

        public double GetCurrentExtSj()
        {
            throw new NotImplementedException();
        }


        public void SetSjInterference(double dInterference)
        {
            throw new NotImplementedException();
        }

        public double GetSjInterference()
        {
            throw new NotImplementedException();
        }

        public double GetCurrentSjInterference()
        {
            throw new NotImplementedException();
        }

        public void SetCommonModeOffset(double dOffset)
        {
            throw new NotImplementedException();
        }

        public double GetCurrentCommonModeOffset()
        {
            throw new NotImplementedException();
        }

        public void SetPMSjFrequency(double dSjFrequency)
        {
            throw new NotImplementedException();
        }

        public double GetCurrentPMSjFrequency()
        {
            throw new NotImplementedException();
        }

        public void SetPMSj(double dSjUI)
        {
            throw new NotImplementedException();
        }

        public double GetCurrentPMSj()
        {
            throw new NotImplementedException();
        }

        public double GetCurrentPreShoot()
        {
            throw new NotImplementedException();
        }

        public void SetPreShoot(double dPreshootInPercent)
        {
            throw new NotImplementedException();
        }

        public double GetCurrentDeEmphasis()
        {
            throw new NotImplementedException();
        }

        public void SetDeEmphasis(double deEmpinPercent)
        {
            throw new NotImplementedException();
        }

        public void SetSSCFrequency(double dFrequency)
        {
            throw new NotImplementedException();
        }

        public void SetSSCDeviation(double dPPM)
        {
            throw new NotImplementedException();
        }

        public void SetSSCShape(string strShape)
        {
            throw new NotImplementedException();
        }

        public void SetPPM(double dPPM)
        {
            throw new NotImplementedException();
        }

        public void FinalizeSetting()
        {
            throw new NotImplementedException();
        }

        public void SetClockCommonModeOffset(double dLevel)
        {
        }

        /// <summary>
        /// Ignores its argument and never queries the device.
        /// </summary>
        public double GetCurrentClockCommonModeOffset(double dLevel)
        {
            return 0.0;
        }

        public double GetCurrentPreShootInDB()
        {
            throw new NotImplementedException();
        }

        public void SetPreShootInDB(double dPreshootInDB)
        {
            throw new NotImplementedException();
        }

        public double GetCurrentDeEmphasisInDB()
        {
            throw new NotImplementedException();
        }

        public void SetDeEmphasisInDB(double deEmpinInDB)
        {
            throw new NotImplementedException();
        }


        public void SetSjInterferenceFrequency(double dFrequency)
        {
            throw new NotImplementedException();
        }

        public void TrackEDPattern(bool bTrack)
        {
            
        }

        /// <summary>
        /// Scales by 1000 before the integer truncation, so 0.8 becomes 800 and goes out as "OLV
        /// 800".
        /// </summary>
        public void SetOutputLevelInVolt(double dLevel)
        {
            SetOutputLevel(dLevel * 1000.0);
        }

        /// <summary>
        /// A reply of "800" comes back as 0.8.
        /// </summary>
        public double GetCurrentOutputLevelInVolt()
        {
            return GetCurrentOutputLevel() / 1000.0;
        }

        public void TurnOnClock(bool bOn)
        {
        }

        public void TurnOnData(bool bOn)
        {
        }
        

        /// <summary>
        /// Scales by 100, so 0.257 becomes 25.7 and is truncated by SetSj to "SA1 25". The value
        /// set has a resolution of 0.01.
        /// </summary>
        public void SetSjInUI(double dSj)
        {
            SetSj(dSj * 100.0);
        }

        /// <summary>
        /// The inverse of SetSjInUI: a reply of "25" reads as 0.25.
        /// </summary>
        public double GetCurrentSjInUI()
        {
            return GetCurrentSj() / 100.0;
        }

        public void SetSj2InUI(double dSj)
        {
            // This goes through SetSj2, which sends "SA2", the channel GetCurrentSj2InUI reads.
            SetSj2(dSj * 100.0);
        }

        public double GetCurrentSj2InUI()
        {
            return GetCurrentSj2() / 100.0;
        }

        /// <summary>
        /// Scales by 100 and sends through SetRj, so 0.123 goes out as "RA0 12".
        /// </summary>
        public void SetRjInUI(double dRj)
        {
            SetRj(dRj * 100.0);
        }

        /// <summary>
        /// A reply of "12" from RA0 reads as 0.12.
        /// </summary>
        public double GetCurrentRjInUI()
        {
            return GetCurrentRj() /100.0;
        }
        #endregion
    }

    public class GenericVISA : Equipment, IGenericIO
    {
        /// <summary>
        /// Sends "*idn?" through the Query inherited from Equipment and returns whatever reply
        /// comes back.
        /// </summary>
        public override string GetInfo()
        {
            return Query("*idn?");
        }
    }

}
