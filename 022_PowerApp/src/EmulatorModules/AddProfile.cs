/*
 * Turns a series of decoded current samples into a compact step profile and passes it to
 * PacketConfiguration, which converts it into byte patterns. CreateCurrentProfile walks the
 * samples and quantises time into steps of MINIMUM_TIME_STEP thousand microsecond ticks and
 * current into steps of MIMIMUM_CURRENT_STEP. For each change large enough to record, it calls
 * WriteCurentProfile, which splits the change into AddProfile records that stay within 63 time
 * steps and 255 current steps. WriteDebugFile echoes every record as a comma-separated line in
 * m_objDebugFile, with running totals that rebuild the profile so it can be compared with the
 * input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using HtmlAgilityPack;
using SelvaDex;
using PelvoTec.DataPoints;

namespace PowerApp.EmulatorModules
{
/// <summary>
/// One profile record. TimeStamp is the step's duration as a count of MINIMUM_TIME_STEP units (at
/// most 63 as written by WriteCurentProfile), CurrentSteps is the number of MIMIMUM_CURRENT_STEP
/// increments (at most 255), and PulseType is 1 for a rising or level step and 0 for a falling one.
/// </summary>
public class AddProfile
    {
        public int TimeStamp { get; set; }
        public int CurrentSteps { get; set; }
        public int PulseType {  get; set; } 
        public AddProfile()
        {
            TimeStamp = 0;
            CurrentSteps = 0;
            PulseType = 0;
        }
        public AddProfile(int timeStamp, int currentSteps, int pulseType)
        {
            TimeStamp = timeStamp;
            CurrentSteps = currentSteps;
            PulseType = pulseType;
        }


    }
    public class CurrentProfile
    {
        /// <summary>
        /// Debug lines from every call are appended here and never cleared in this class, so the
        /// list grows with each profile built by the same instance.
        /// </summary>
        public List<string> m_objDebugFile;

        List<AddProfile> mCurrentProfiles;
        /// <summary>
        /// Gates WriteDebugFile; when false, no debug lines or running totals are kept, but profile
        /// records are still added.
        /// </summary>
        bool m_Debug = true;
        /// <summary>
        /// Running totals of time steps and signed current steps; only the constructor zeroes them,
        /// so they carry over between CreateCurrentProfile calls.
        /// </summary>
        int m_DebugTimeStamp = 0, m_DebugCurrentStep = 0;
        int previousSampleCount = 0;
        long previousTimeStamp = 0;
        double previousCurrent = 0;
        long presentTimeStamp = 0;
        double presentCurrent = 0;
        /// <summary>
        /// Dividing TimeStampInSeconds by this gives whole microsecond ticks, so 0.0125 becomes
        /// 12500.
        /// </summary>
        double CLOCK_TICK_TIME = 0.000001;
        /// <summary>
        /// Elapsed ticks are divided by 1000 and then by this value, so 10500 ticks give 10 and
        /// then 2 steps.
        /// </summary>
        int MINIMUM_TIME_STEP = 4;
        /// <summary>
        /// Size of one current step in the units of BasePoint.Value; smaller changes are not
        /// recorded until they accumulate or the last sample arrives.
        /// </summary>
        double MIMIMUM_CURRENT_STEP = 0.008;
        AddProfile mAddProfile = null;
        PacketConfiguration mPktConfig = null;
        List<byte[]> tempEloaPattrens = null;
        int sampleCount = 0;
        public CurrentProfile()
        {
            m_objDebugFile = new List<string>();
            m_DebugTimeStamp = 0;
            m_DebugCurrentStep = 0;

        }

        /// <summary>
        /// Resets the shared fields, builds the step profile from mDecodedValue and returns
        /// PacketConfiguration's byte patterns. If anything throws, the error is logged and the
        /// empty list created below is returned.
        /// </summary>
        public List<byte[]> CreateCurrentProfile(List<BasePoint> mDecodedValue)
        {
            mCurrentProfiles = new List<AddProfile>();
            mAddProfile = new AddProfile();
            mPktConfig = new PacketConfiguration();
            tempEloaPattrens = new List<byte[]>();
            sampleCount = 0;
            int itr = 0;
            try
            {
                foreach (BasePoint p in mDecodedValue)
                {
                    itr++;
                    presentTimeStamp = ((long)(p.TimeStampInSeconds / CLOCK_TICK_TIME));
                    // The magnitude is used, so the profile follows |Value|, and direction comes
                    // only from comparing magnitudes.
                    presentCurrent = Math.Abs(p.Value);
                    // sampleCount is raised only here, so this branch runs once per call: it
                    // writes the header, seeds the previous values and records a zero-duration,
                    // zero-step rising record.
                    if (sampleCount == 0)
                    {
                        m_objDebugFile.Add("Time, Current, Direction, ,presentTimeStamp , presentCurrent ,  previousCurrent, currentStep , direction , timeStep, DebugTimeStamp , m_DebugCurrentStep, , outputr Time , output Current");
                        sampleCount++;
                        previousTimeStamp = presentTimeStamp;
                        previousCurrent = presentCurrent;
                        WriteCurentProfile(0, 0, previousCurrent, presentCurrent, presentTimeStamp, 0);
                        
                    }
                    else
                    {
                        double absDif = Math.Abs(previousCurrent - presentCurrent);
                        // A change of more than one current step triggers a record, and so does
                        // the final sample whatever its size. Smaller changes leave the reference
                        // untouched, so drift accumulates against it.
                        if ((absDif > MIMIMUM_CURRENT_STEP) || itr == mDecodedValue.Count)
                        {
                            // Elapsed ticks are truncated to whole thousands and then to whole
                            // steps. Below 4000 ticks, noOfSteps is 0 and nothing is recorded or
                            // advanced, so the change waits for a later sample.
                            int timeDiff = ((int)((presentTimeStamp - previousTimeStamp) / 1000));
                            int noOfSteps = timeDiff / MINIMUM_TIME_STEP;
                            if (noOfSteps > 0)
                            {
                                // Example: previous 1.000 and present 1.030 give absDif 0.030 and
                                // 3 whole steps (3.75 truncated).
                                int currentSteps = ((int)(absDif / MIMIMUM_CURRENT_STEP));
                                WriteCurentProfile(currentSteps, noOfSteps, previousCurrent, presentCurrent, presentTimeStamp, (presentTimeStamp - previousTimeStamp));
                                int direction = 1;
                                if (presentCurrent < previousCurrent)
                                {
                                    direction = -1;
                                }
                                // The reference moves by exactly the recorded steps, not to the
                                // sample. In the example it becomes 1.024, so the 0.006 remainder
                                // carries into the next comparison.
                                previousCurrent = (presentCurrent - ((absDif - currentSteps * MIMIMUM_CURRENT_STEP) * direction));
                                previousSampleCount = sampleCount;
                                // The reference time also advances by whole steps only. With 10500
                                // ticks elapsed and 2 steps, it moves forward 8000, and the
                                // remaining 2500 ticks count toward the next record.
                                previousTimeStamp = (presentTimeStamp - ((presentTimeStamp - previousTimeStamp) - (noOfSteps * MINIMUM_TIME_STEP * 1000)));
                            }
                        }
                    }
                }
                tempEloaPattrens = mPktConfig.EloadPatternConfiguration(mCurrentProfiles);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("CurrentProfile", "CreateCurrentProfile(List<BasePoint> mDecodedValue)", ex.Message);
            }
            return tempEloaPattrens;
        }

        /// <summary>
        /// Appends one line per record and keeps running totals. Time steps always add; current
        /// steps add for direction 1 and subtract for 0. The last three columns give the sample
        /// time in thousands of ticks, total steps times 4 converted to seconds, and total current
        /// steps times 0.008. Always returns true.
        /// </summary>
        bool WriteDebugFile(string profileString , long presentTimeStamp, double presentCurrent , double previousCurrent , int currentStep, int direction, int timeStep)
        {
            try
            {
                if (m_Debug)
                {
                    if (direction == 0)
                    { 
                        m_DebugCurrentStep -= currentStep;
                    }
                    else
                    {
                      m_DebugCurrentStep += currentStep;
                    }                 
                    // The -1 replaces 0 only for printing; the running total above already used
                    // the raw value.
                    if (direction == 0)
                    {
                        direction = -1;
                    }
                    m_DebugTimeStamp += timeStep;
                    m_objDebugFile.Add(profileString + ", " + presentTimeStamp.ToString() + ", " + presentCurrent.ToString() + ", " + previousCurrent.ToString() + ", " + currentStep.ToString() + "," + direction.ToString() + ", " + timeStep.ToString() + ", " + m_DebugTimeStamp.ToString() + ", " + m_DebugCurrentStep.ToString() + ", " + (presentTimeStamp / 1000).ToString() + ", " + ((m_DebugTimeStamp * 4.0) / 1000).ToString() + "," + ((m_DebugCurrentStep * 0.008)).ToString());                   
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("CurrentProfile", "CreateCurrentProfile(List<BasePoint> mDecodedValue)", ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Splits one change into records. Surplus time is emitted first as zero-current records of
        /// 63 steps. Surplus current then goes as 255-step records: the first uses the remaining
        /// time steps and later ones use 2. Example: timeSteps 150 and currentCount 600 give
        /// (63,0), (63,0), (24,255), (2,255), (2,90). The final record is always added, even when
        /// both counts are 0.
        /// </summary>
        bool WriteCurentProfile(int currentCount, int timeSteps, double prevCurrent, double presentCurrent, long timeStmap, long duration)
        {
            int  pulseType = 1, maxdataStep = 63, maxdataStep1 = 255;
            try
            {
                
                // Equal magnitudes count as rising, so pulseType stays 1.
                if (presentCurrent < prevCurrent)
                {
                    pulseType = 0;
                }

                string profileString = "";
                if (timeSteps > maxdataStep)
                {
                    do
                    {
                        mCurrentProfiles.Add(new AddProfile(maxdataStep, 0, pulseType));
                        profileString = "{\"CSteps\": " + (0).ToString() + " ,\"StepDur\":\t " + maxdataStep.ToString() + ",\"Dir\": " + pulseType.ToString() + ",\"PCurrt \" :" + ((presentCurrent * 1000)).ToString() + "},";
                        WriteDebugFile(profileString, timeStmap, presentCurrent, prevCurrent, 0, pulseType, maxdataStep);
                        timeSteps -= maxdataStep;
                    } while (timeSteps > maxdataStep);
                }

                if (currentCount > maxdataStep1)
                {
                    while (currentCount > maxdataStep1)
                    {
                        mCurrentProfiles.Add(new AddProfile(timeSteps, maxdataStep1, pulseType));
                        profileString = "{\"CSteps\": " + (maxdataStep1).ToString() + " ,\"StepDur\":\t " + timeSteps.ToString() + ",\"Dir\": " + pulseType.ToString() + ",\"PCurr\" :" + ((presentCurrent * 1000)).ToString() + "},";
                        WriteDebugFile(profileString, timeStmap, presentCurrent, prevCurrent, maxdataStep1, pulseType, timeSteps);
                        timeSteps = 2;
                        currentCount = currentCount - maxdataStep1;
                    }
                }
                mCurrentProfiles.Add(new AddProfile(timeSteps, currentCount, pulseType));
                profileString = "{\"CSteps\": " + (currentCount).ToString() + " ,\"StepDur\":\t " + timeSteps.ToString() + ",\"Dir \": " + pulseType.ToString() + ",\"PCurr \" :" + ((presentCurrent * 1000)).ToString() + "},";
                WriteDebugFile(profileString, timeStmap, presentCurrent, prevCurrent, currentCount, pulseType, timeSteps);                
            }
            catch (Exception ex)
            {
                Logger.WriteLog("CurrentProfile", "WriteCurrentProfile(int currentCount, int timeSteps, double prevCurrent, double presentCurrent, long timeStmap, long duration)", ex.Message);
            }
            return true;
        }
    }
}
