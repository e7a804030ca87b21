/*
 * Maps low-speed ADC (LSADC) channels between enums, converts raw ADC counts to readings, and
 * routes per-controller real-time stores in the real-time data manager. One group of methods
 * matches channel names across the LSADC_Channel, C2Gen2 and VDPWR enums, splits a configured
 * channel list by ADC 0, 1 and 2, and turns an ADC number plus channel index back into an
 * LSADC_Channel. A second group works on two dictionaries keyed by
 * FWAppObj.FWHost.Controller_Index: ADCRawStore, which holds RTSignalStore objects, and RTData,
 * which holds RTDataViewModel objects. Each dictionary is built by a Reset_ then Add_ pair, and
 * after that its entry is read or written only for the active controller. The accessors return
 * null or false, or do nothing, when the dictionary or the active entry is absent, and they log
 * exceptions instead of throwing. IsLSADCDecodeCompleted links the CC packet list and the LSADC
 * chunk list by comparing their last timestamps.
 */
using AppFrameWork.RealTimeDataModule;
using AppFrameWork.RTDataModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Timers;

namespace AppFrameWork
{
    public partial class GRLRTDataManager
    {
        /// <summary>
        /// Returns the C2Gen2_LSADC_Channel member whose name is exactly equal (ordinal,
        /// case-sensitive) to the string that DeclaredName() returns for the given channel. For
        /// example, if that string is PORTA_CC1_VOLTAGE, the result is
        /// C2Gen2_LSADC_Channel.PORTA_CC1_VOLTAGE. A name with no C2Gen2 member of the same
        /// spelling, or an exception while reading the name, leaves the starting value, so the
        /// result is FREE_CHANNEL_1.
        /// </summary>
        public C2Gen2_LSADC_Channel Convert_LSADC_Channel_To_C2Gen2_LSADC_Channel(LSADC_Channel c2ConfiguredChannel)
        {
            //Get c2gen2 channel.
            C2Gen2_LSADC_Channel channel = C2Gen2_LSADC_Channel.FREE_CHANNEL_1;
            try
            {
                var channelName = c2ConfiguredChannel.DeclaredName();
                // Enum.GetNames returns every member name of the C2Gen2 enum, so the loop compares
                // the channel name against each one in turn and stops at the first exact match.
                var exportChannelNames = Enum.GetNames(typeof(C2Gen2_LSADC_Channel));

                foreach (var exportChannelName in exportChannelNames)
                {
                    if (exportChannelName.Equals(channelName))
                    {
                        // Parse cannot fail here because the string comes from Enum.GetNames for
                        // the same enum type. It only turns the matched name back into its enum
                        // value.
                        channel = (C2Gen2_LSADC_Channel)Enum.Parse(typeof(C2Gen2_LSADC_Channel), exportChannelName);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The method name and the exception text are logged together, and the method still
                // returns channel, which then holds FREE_CHANNEL_1 unless a match was already
                // found.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return channel;
        }

        /// <summary>
        /// Keeps only the configured channels that belong to the fixed ADC 0 set of eight members.
        /// The result follows the order of that fixed set, not the input order, and holds each
        /// member at most once even if the input repeats it. A null input gives an empty list. For
        /// example, input [FREE_CHANNEL_1, PORTA_VBUS_VOLTAGE, PORTA_VBUS_CURRENT] gives
        /// [PORTA_VBUS_VOLTAGE, FREE_CHANNEL_1], because PORTA_VBUS_CURRENT is in the ADC 1 set.
        /// </summary>
        public List<C2Gen2_LSADC_Channel> Get_C2Gen2_LSADC0_Channels(List<C2Gen2_LSADC_Channel> c2Gen2LSADCConfiguredChannels)
        {
            List<C2Gen2_LSADC_Channel> returnC2Gen2_LSADC0_Channels = new List<C2Gen2_LSADC_Channel>();
            try
            {
                if (c2Gen2LSADCConfiguredChannels != null)
                {
                    // ADC 0 carries the Port B currents and the Port A voltages. This method uses
                    // only membership and order in this list; it does not treat a position as an
                    // ADC channel index.
                    List<C2Gen2_LSADC_Channel> c2Gen2_LSADC0_Channels = new List<C2Gen2_LSADC_Channel>()
                                                {
                                                    C2Gen2_LSADC_Channel.PortB_VBUS_CURRENT,
                                                    C2Gen2_LSADC_Channel.PortB_CC2_CURRENT,
                                                    C2Gen2_LSADC_Channel.PortB_CC1_CURRENT,
                                                    C2Gen2_LSADC_Channel.PORTA_VBUS_VOLTAGE,
                                                    C2Gen2_LSADC_Channel.PORTA_CC1_VOLTAGE,
                                                    C2Gen2_LSADC_Channel.PORTA_CC2_VOLTAGE,
                                                    C2Gen2_LSADC_Channel.PORTA_EXT_VBUS_SENSE_VOLTAGE,
                                                    C2Gen2_LSADC_Channel.FREE_CHANNEL_1
                                                };

                    // The loop walks the fixed list and tests whether the input contains each
                    // entry, rather than walking the input. This is what removes duplicates and
                    // fixes the output order. Contains is a linear search, so the cost is eight
                    // times the input length.
                    for (int index = 0; index < c2Gen2_LSADC0_Channels.Count; index++)
                    {
                        if (c2Gen2LSADCConfiguredChannels.Contains(c2Gen2_LSADC0_Channels[index]))
                        {
                            returnC2Gen2_LSADC0_Channels.Add(c2Gen2_LSADC0_Channels[index]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // If an exception occurs, it is logged and the list built so far is still
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            // The result is never null. On an exception it holds whatever was added before the
            // failure.
            return returnC2Gen2_LSADC0_Channels;
        }

        /// <summary>
        /// Method will Get C2 LSADC 0 channels, if the C2 board is configured with VDPWR mode
        /// </summary>
        /// <param name="c2Gen2LSADCConfiguredChannels">C2 configured channels</param>
        /// <returns>C2Gen2 LSADC 0 in VDPWR mode channels</returns>
        public List<C2Gen2_LSADC_Channel> Get_VDPWR_LSADC0_Channels(List<C2Gen2_LSADC_Channel> c2Gen2LSADCConfiguredChannels)
        {
            // A null or empty input returns a new empty list before any work is done, so callers
            // never receive null.
            if (c2Gen2LSADCConfiguredChannels == null || !c2Gen2LSADCConfiguredChannels.Any())
                return new List<C2Gen2_LSADC_Channel>();

            try
            {
                // Channels are matched by member name because VDPWR_LSADC_Channel is a separate
                // enum whose values cannot be compared directly with C2Gen2_LSADC_Channel values.
                // The set covers the Port A voltages from the ADC 0 set and the Port A currents
                // from the ADC 1 set. A HashSet keeps each lookup constant-time.
                var vdpwrLsadcChannelNames = new HashSet<string>
                {
                    VDPWR_LSADC_Channel.PORTA_CC1_CURRENT.ToString(),
                    VDPWR_LSADC_Channel.PORTA_CC1_VOLTAGE.ToString(),
                    VDPWR_LSADC_Channel.PORTA_CC2_CURRENT.ToString(),
                    VDPWR_LSADC_Channel.PORTA_CC2_VOLTAGE.ToString(),
                    VDPWR_LSADC_Channel.PORTA_VBUS_CURRENT.ToString(),
                    VDPWR_LSADC_Channel.PORTA_VBUS_VOLTAGE.ToString(),
                    VDPWR_LSADC_Channel.PORTA_EXT_VBUS_SENSE_VOLTAGE.ToString(),
                };

                // Unlike the LSADC0, LSADC1 and LSADC2 filters, this keeps the input order and
                // keeps duplicates. For example, input [PORTA_VBUS_VOLTAGE, FREE_CHANNEL_1,
                // PORTA_VBUS_VOLTAGE] gives [PORTA_VBUS_VOLTAGE, PORTA_VBUS_VOLTAGE], because
                // FREE_CHANNEL_1 is not in the name set.
                return c2Gen2LSADCConfiguredChannels
                    .Where(channel => vdpwrLsadcChannelNames.Contains(channel.ToString()))
                    .ToList();
            }
            catch (Exception ex)
            {
                // ToList runs the query inside the try block, so a failure returns an empty list
                // rather than a partly built one.
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.STATUS,
                    $"{MethodBase.GetCurrentMethod().Name} failed: {ex}",
                    DebLogIdentifier.NONE);

                return new List<C2Gen2_LSADC_Channel>();
            }
        }

        /// <summary>
        /// Filters the same way as Get_C2Gen2_LSADC0_Channels, but over the ADC 1 set: output
        /// follows the fixed-set order, has no duplicates, and is empty for null input. For
        /// example, input [PortB_CC1_VOLTAGE, PORTA_FUNC_OUT, PortB_VBUS_CURRENT] gives
        /// [PortB_CC1_VOLTAGE, PORTA_FUNC_OUT], because PortB_VBUS_CURRENT belongs to the ADC 0
        /// set.
        /// </summary>
        public List<C2Gen2_LSADC_Channel> Get_C2Gen2_LSADC1_Channels(List<C2Gen2_LSADC_Channel> c2Gen2LSADCConfiguredChannels)
        {
            List<C2Gen2_LSADC_Channel> returnC2Gen2_LSADC1_Channels = new List<C2Gen2_LSADC_Channel>();
            try
            {
                if (c2Gen2LSADCConfiguredChannels != null)
                {
                    // ADC 1 carries the Port A currents and the Port B voltages, the mirror image
                    // of the ADC 0 set. It also holds PORTA_FUNC_OUT as its eighth member.
                    List<C2Gen2_LSADC_Channel> c2Gen2_LSADC1_Channels = new List<C2Gen2_LSADC_Channel>()
                                                {
                                                    C2Gen2_LSADC_Channel.PORTA_VBUS_CURRENT,
                                                    C2Gen2_LSADC_Channel.PORTA_CC1_CURRENT,
                                                    C2Gen2_LSADC_Channel.PORTA_CC2_CURRENT,
                                                    C2Gen2_LSADC_Channel.PortB_VBUS_VOLTAGE,
                                                    C2Gen2_LSADC_Channel.PortB_CC1_VOLTAGE,
                                                    C2Gen2_LSADC_Channel.PortB_CC2_VOLTAGE,
                                                    C2Gen2_LSADC_Channel.PORTB_EXT_VBUS_SENSE_VOLTAGE,
                                                    C2Gen2_LSADC_Channel.PORTA_FUNC_OUT,
                                                };

                    // As in the ADC 0 filter, iterating the fixed list is what gives set order and
                    // one copy of each member.
                    for (int index = 0; index < c2Gen2_LSADC1_Channels.Count; index++)
                    {
                        if (c2Gen2LSADCConfiguredChannels.Contains(c2Gen2_LSADC1_Channels[index]))
                        {
                            returnC2Gen2_LSADC1_Channels.Add(c2Gen2_LSADC1_Channels[index]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            // The result is never null. It is empty for null input and partial only if an
            // exception stops the loop.
            return returnC2Gen2_LSADC1_Channels;
        }

        /// <summary>
        /// Filters the same way as the other two per-ADC filters, but over the ADC 2 set: the D+
        /// and D- lines, the external connector, PORTB_MA_ADC and three free inputs. Of these, only
        /// PORTA_D_PLUS, PORTA_D_MINUS and PORTA_D_PLUS_CURRENT have a same-named entry in the
        /// index table of Get_Channel_For_ADC_2 (indices 0, 1 and 2).
        /// </summary>
        public List<C2Gen2_LSADC_Channel> Get_C2Gen2_LSADC2_Channels(List<C2Gen2_LSADC_Channel> c2Gen2LSADCConfiguredChannels)
        {
            List<C2Gen2_LSADC_Channel> returnC2Gen2_LSADC2_Channels = new List<C2Gen2_LSADC_Channel>();
            try
            {
                if (c2Gen2LSADCConfiguredChannels != null)
                {
                    List<C2Gen2_LSADC_Channel> c2Gen2_LSADC2_Channels = new List<C2Gen2_LSADC_Channel>()
                                                {
                                                    C2Gen2_LSADC_Channel.PORTA_D_PLUS,
                                                    C2Gen2_LSADC_Channel.PORTA_D_MINUS,
                                                    C2Gen2_LSADC_Channel.PORTA_D_PLUS_CURRENT,
                                                    C2Gen2_LSADC_Channel.EXT_CONNECTOR,
                                                    C2Gen2_LSADC_Channel.PORTB_MA_ADC,
                                                    C2Gen2_LSADC_Channel.FREE_ADC_1,
                                                    C2Gen2_LSADC_Channel.FREE_ADC_2,
                                                    C2Gen2_LSADC_Channel.FREE_ADC_3
                                                };

                    for (int index = 0; index < c2Gen2_LSADC2_Channels.Count; index++)
                    {
                        if (c2Gen2LSADCConfiguredChannels.Contains(c2Gen2_LSADC2_Channels[index]))
                        {
                            returnC2Gen2_LSADC2_Channels.Add(c2Gen2_LSADC2_Channels[index]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            // As with the other filters, the result is never null.
            return returnC2Gen2_LSADC2_Channels;
        }
        /// <summary>
        /// Converts a raw ADC count into a reading chosen by channel group. Every formula starts
        /// from adcValue * 0.15625, then some groups subtract an offset, and all divide down by
        /// 1000. Several case labels share one formula, so a new channel must be added to the
        /// matching group's labels; otherwise it falls to the default scale.
        /// </summary>
        public double ConvertADCToActual(LSADC_Channel channel, int adcValue)
        {
            double voltageOrCurrentVal = 0.0;
            try
            {
                switch (channel)
                {
                    case LSADC_Channel.PORTA_VBUS_VOLTAGE:
                    case LSADC_Channel.PortB_VBUS_VOLTAGE:
                    case LSADC_Channel.PORTA_VBUS_VOLTAGE_CUST:
                        // Example: adcValue 32000 gives 32000 * 6 = 192000, times 0.15625 = 30000,
                        // divided by 1000 = 30.0. The multiplication by 6 happens in int
                        // arithmetic before the double factor is applied.
                        voltageOrCurrentVal = (double)(adcValue * 6 * 0.15625 / 1000.0);
                        break;
                    case LSADC_Channel.PORTA_VBUS_CURRENT:
                    case LSADC_Channel.PortB_VBUS_CURRENT:
                        // The offset makes the result signed. adcValue 32000 gives 5000 - 4096 =
                        // 904, divided by 0.5 = 1808, divided by 1000 = 1.808. adcValue 20000
                        // gives 3125 - 4096 = -971, which ends as -1.942.
                        voltageOrCurrentVal = (double)(((adcValue * 0.15625) - 4096.0) / 0.5 / 1000.0);
                        break;
                    case LSADC_Channel.PORTA_CC2_CURRENT:
                    case LSADC_Channel.PORTA_CC1_CURRENT:
                    case LSADC_Channel.PortB_CC2_CURRENT:
                    case LSADC_Channel.PortB_CC1_CURRENT:
                        // Zero falls at a scaled value of 5000. adcValue 32000 gives 0.0, and
                        // adcValue 40000 gives 6250 - 5000 = 1250, which ends as 1.25. Dividing by
                        // 1.0 leaves the value unchanged.
                        voltageOrCurrentVal = (double)(((adcValue * 0.15625) - 5000.0) / 1.0 / 1000.0);
                        break;
                    case LSADC_Channel.PORTA_D_PLUS:
                    case LSADC_Channel.PORTA_D_MINUS:
                        // This is the same plain scale as the default: adcValue 32000 gives 5000 /
                        // 1000 = 5.0.
                        voltageOrCurrentVal = (double)(adcValue * 0.15625 / 1000.0);
                        break;
                    case LSADC_Channel.PORTA_D_PLUS_CURRENT:
                        // An extra division by 100 shrinks the result. adcValue 32000 gives 5000 /
                        // 100 / 1000 = 0.05.
                        voltageOrCurrentVal = (double)(adcValue * 0.15625 / 100.0 / 1000.0);
                        break;
                    default:
                        // Any channel not listed above falls through to the plain scale, including
                        // NONE, the CC voltage channels and the external VBUS sense channels. For
                        // example, adcValue 16000 gives 2500 / 1000 = 2.5.
                        voltageOrCurrentVal = (double)(adcValue * 0.15625 / 1000.0);
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            // The result stays 0.0 only if an exception occurs before a branch assigns a value.
            return voltageOrCurrentVal;
        }

        /// <summary>
        /// Maps a channel index on ADC 0 to its LSADC_Channel. Only indices 0 to 6 are defined; any
        /// other value, including a negative one, gives NONE. For example, 3 gives
        /// PORTA_VBUS_VOLTAGE, 4 gives PORTA_CC2_VOLTAGE and 5 gives PORTA_CC1_VOLTAGE.
        /// </summary>
        public LSADC_Channel Get_Channel_For_ADC_0(int adcChannelNum)
        {
            LSADC_Channel lsadcChannelEnumVal = LSADC_Channel.NONE;
            try
            {
                switch (adcChannelNum)
                {
                    case 0:
                        lsadcChannelEnumVal = LSADC_Channel.PortB_VBUS_CURRENT;
                        break;
                    case 1:
                        lsadcChannelEnumVal = LSADC_Channel.PortB_CC2_CURRENT;
                        break;
                    case 2:
                        lsadcChannelEnumVal = LSADC_Channel.PortB_CC1_CURRENT;
                        break;
                    case 3:
                        lsadcChannelEnumVal = LSADC_Channel.PORTA_VBUS_VOLTAGE;
                        break;
                    case 4:
                        lsadcChannelEnumVal = LSADC_Channel.PORTA_CC2_VOLTAGE;
                        break;
                    case 5:
                        lsadcChannelEnumVal = LSADC_Channel.PORTA_CC1_VOLTAGE;
                        break;
                    case 6:
                        lsadcChannelEnumVal = LSADC_Channel.PORTA_EXT_VBUS_SENSE_VOLTAGE;
                        break;
                    default:
                        lsadcChannelEnumVal = LSADC_Channel.NONE;
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return lsadcChannelEnumVal;
        }

        /// <summary>
        /// Maps a channel index on ADC 1 to its LSADC_Channel. Indices 0 to 7 are defined; index 7,
        /// the only one beyond ADC 0's range, gives PORTA_QC_D_PLUS_CURRENT_FUNC_TEST. For example,
        /// 3 gives PortB_VBUS_VOLTAGE and 8 gives NONE.
        /// </summary>
        public LSADC_Channel Get_Channel_For_ADC_1(int adcChannelNum)
        {
            LSADC_Channel lsadcChannelEnumVal = LSADC_Channel.NONE;
            try
            {
                switch (adcChannelNum)
                {
                    case 0:
                        lsadcChannelEnumVal = LSADC_Channel.PORTA_VBUS_CURRENT;
                        break;
                    case 1:
                        lsadcChannelEnumVal = LSADC_Channel.PORTA_CC2_CURRENT;
                        break;
                    case 2:
                        lsadcChannelEnumVal = LSADC_Channel.PORTA_CC1_CURRENT;
                        break;
                    case 3:
                        lsadcChannelEnumVal = LSADC_Channel.PortB_VBUS_VOLTAGE;
                        break;
                    case 4:
                        lsadcChannelEnumVal = LSADC_Channel.PortB_CC2_VOLTAGE;
                        break;
                    case 5:
                        lsadcChannelEnumVal = LSADC_Channel.PortB_CC1_VOLTAGE;
                        break;
                    case 6:
                        lsadcChannelEnumVal = LSADC_Channel.PORTB_EXT_VBUS_SENSE_VOLTAGE;
                        break;
                    case 7:
                        lsadcChannelEnumVal = LSADC_Channel.PORTA_QC_D_PLUS_CURRENT_FUNC_TEST;
                        break;
                    default:
                        lsadcChannelEnumVal = LSADC_Channel.NONE;
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return lsadcChannelEnumVal;
        }

        /// <summary>
        /// ADC 2 defines only indices 0 to 2, for the D+, D- and D+ current channels. Index 3 or
        /// higher, or any negative index, gives NONE.
        /// </summary>
        public LSADC_Channel Get_Channel_For_ADC_2(int adcChannelNum)
        {
            LSADC_Channel lsadcChannelEnumVal = LSADC_Channel.NONE;
            try
            {
                switch (adcChannelNum)
                {
                    case 0:
                        lsadcChannelEnumVal = LSADC_Channel.PORTA_D_PLUS;
                        break;
                    case 1:
                        lsadcChannelEnumVal = LSADC_Channel.PORTA_D_MINUS;
                        break;
                    case 2:
                        lsadcChannelEnumVal = LSADC_Channel.PORTA_D_PLUS_CURRENT;
                        break;
                    default:
                        lsadcChannelEnumVal = LSADC_Channel.NONE;
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return lsadcChannelEnumVal;
        }

        /// <summary>
        /// Performs a two-level lookup: adcNum selects the per-ADC table and adcChannelNum indexes
        /// into it. For example, (1, 2) gives PORTA_CC1_CURRENT and (0, 2) gives PortB_CC1_CURRENT.
        /// An adcNum outside 0 to 2, such as (3, 0), gives NONE without consulting any table. The
        /// returned channel is the kind of value ConvertADCToActual takes to choose its scaling.
        /// </summary>
        public LSADC_Channel Get_LSADC_Channel(int adcNum, int adcChannelNum)
        {
            LSADC_Channel lsadcChannelEnumVal = LSADC_Channel.NONE;
            try
            {
                switch (adcNum)
                {
                    case 0:
                        lsadcChannelEnumVal = Get_Channel_For_ADC_0(adcChannelNum);                        
                        break;
                    case 1:
                        lsadcChannelEnumVal = Get_Channel_For_ADC_1(adcChannelNum);
                        break;
                    case 2:
                        lsadcChannelEnumVal = Get_Channel_For_ADC_2(adcChannelNum);
                        break;
                    default:
                        lsadcChannelEnumVal = LSADC_Channel.NONE;
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return lsadcChannelEnumVal;
        }

        public void UpdateRTDataChunkOffline(RTDataChunk currChunk)
        {
            // The chunk is appended to the end of AdcDataStore. The last chunk in that list is the
            // one IsLSADCDecodeCompleted reads as the latest LSADC timestamp.
            AdcDataStore.Add(currChunk);
        }

        #region .......  Metrics Logging Datamanager methods  .......
        /// <summary>
        /// Update default Adc raw store data.
        /// </summary>
        public void UpdateDefaultAdcStore()
        {
            // The order matters. Reset_AdcStore makes sure ADCRawStore exists and is empty, and
            // Add_AdcStore does nothing if the dictionary is null. Afterwards the dictionary holds
            // one entry, a new RTSignalStore for the current Controller_Index, and the stores of
            // all other controllers are dropped.
            try
            {
                //Reset Adc raw store model.
                Reset_AdcStore();
                //Add and init with default values.
                Add_AdcStore();
            }
            catch (Exception ex)
            {
                // A failure in either step is logged with the full exception text. The dictionary
                // may then be left cleared but without an entry.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        /// <summary>
        /// Add new adc raw store object.
        /// </summary>
        public void Add_AdcStore()
        {
            // If ADCRawStore is null, this does nothing, so callers run Reset_AdcStore first. An
            // existing entry keeps its RTSignalStore object and only has its raw data reset, so
            // references to that object held elsewhere still point at the live store.
            if (ADCRawStore != null)
            {
                // This check guards Dictionary.Add, which throws ArgumentException when the key
                // already exists.
                if (!ADCRawStore.ContainsKey(FWAppObj.FWHost.Controller_Index))
                {
                    //Add new adc raw store model.
                    ADCRawStore.Add(FWAppObj.FWHost.Controller_Index, new RTSignalStore());
                }
                else
                {
                    //Adc raw data reset for existing Adc raw store model.
                    ADCRawStore[FWAppObj.FWHost.Controller_Index].ResetAdcRawData();
                }
            }
        }

        /// <summary>
        /// Adc raw store data reset.
        /// </summary>
        public void Reset_AdcStore()
        {
            // Clears the entries of every controller, not just the active one. When the dictionary
            // is null it is created instead; this is the only place in this file where ADCRawStore
            // is assigned.
            if (ADCRawStore != null)
            {
                //Adc raw store reset.
                ADCRawStore.Clear();
            }
            else
            {
                ADCRawStore = new Dictionary<int, RTSignalStore>();
            }
        }


        /// <summary>
        /// Update default RT data model.
        /// </summary>
        public void UpdateDefaultRTDataModel()
        {
            // The same two steps as UpdateDefaultAdcStore, applied to RTData. Afterwards RTData
            // holds one new RTDataViewModel for the current Controller_Index, and the models of
            // all other controllers are gone.
            try
            {
                //Reset RT data model.
                Reset_RTDataModel();
                //Add and init with default values.
                Add_RTDataModel();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        /// <summary>
        /// Add new RT data model object.
        /// </summary>
        public void Add_RTDataModel()
        {
            // If RTData is null, this does nothing. An existing entry keeps its RTDataViewModel
            // object and only calls ResetRTData, so the model's identity is preserved.
            if (RTData != null)
            {
                if (!RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                {
                    //Add new RT data model.
                    RTData.Add(FWAppObj.FWHost.Controller_Index, new RTDataViewModel());
                }
                else
                {
                    //RT data reset for existing RT data model.
                    RTData[FWAppObj.FWHost.Controller_Index].ResetRTData();
                }
            }
        }

        /// <summary>
        /// RT data model reset.
        /// </summary>
        public void Reset_RTDataModel()
        {
            // Clears the models of all controllers. When RTData is null it is created instead;
            // this is the only place in this file where RTData is assigned.
            if (RTData != null)
            {
                //RT data reset.
                RTData.Clear();
            }
            else
            {
                RTData = new Dictionary<int, RTDataViewModel>();
            }
        }

        /// <summary>
        /// Get Active controller adc raw data.
        /// </summary>
        /// <returns>Returns adc raw data.</returns>
        public ConcurrentQueue<AdcRawData> GetActiveController_AdcRawData(RTSignalType signalType)
        {
            // The result stays null when ADCRawStore is null, when the active controller has no
            // entry, or when an exception occurs, so callers must check for null before reading
            // the queue.
            ConcurrentQueue<AdcRawData> rtSignalStore = null;

            try
            {
                if (ADCRawStore != null)
                {
                    // Controller_Index is read again for each lookup, so the key checked here is
                    // the one used on the next line only while it does not change in between.
                    if (ADCRawStore.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //Adc raw data from Active controller.
                        rtSignalStore = ADCRawStore[FWAppObj.FWHost.Controller_Index].GetActiveADCRawData(signalType);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return rtSignalStore;
        }

        /// <summary>
        /// Get Active controller cc packet data.
        /// </summary>
        /// <returns>Returns cc packet data.</returns>
        public ConcurrentQueue<CClinePktData> GetActiveController_CCPktData()
        {
            //CC packet from active controller.
            ConcurrentQueue<CClinePktData> rtSignalStore = null;

            // Uses the same guard pattern as GetActiveController_AdcRawData but takes no signal
            // type: the active RTSignalStore returns its CC packet queue, or the result is null
            // when there is no entry.
            try
            {
                if (ADCRawStore != null)
                {
                    if (ADCRawStore.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //CC packet from Active panel.
                        rtSignalStore = ADCRawStore[FWAppObj.FWHost.Controller_Index].GetActiveCCPktData();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return rtSignalStore;
        }

        public void ResetActiveController_AdcRawStore()
        {
            // Unlike Reset_AdcStore, this touches only the active controller's entry and keeps the
            // entry object itself. If there is no entry, it does nothing and does not create one.
            try
            {
                if (ADCRawStore != null)
                {
                    if (ADCRawStore.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //Reset adc raw data for active Controller.
                        ADCRawStore[FWAppObj.FWHost.Controller_Index].ResetAdcRawData();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        /// <summary>
        /// Get Active controller adc data store.
        /// </summary>
        /// <returns>Returns adc data store.</returns>
        public List<RTDataChunk> GetActiveController_AdcDataStore()
        {
            List<RTDataChunk> rtDataChunk = null;

            // Returns null when RTData or the active controller's entry is missing. An entry
            // exists only after UpdateDefaultRTDataModel or Add_RTDataModel has run for the
            // current Controller_Index.
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //Adc data from Active controller.
                        rtDataChunk = RTData[FWAppObj.FWHost.Controller_Index].GetActive_AdcDataStore();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return rtDataChunk;
        }

        public void SetActiveController_AdcDataStore(List<RTDataChunk> adcDatas)
        {
            // A store set for a controller without an entry is silently dropped, so this call only
            // has an effect after the active controller's model has been added.
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //set Adc data for Active controller.
                        RTData[FWAppObj.FWHost.Controller_Index].SetActive_AdcDataStore(adcDatas);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        /// <summary>
        /// Get Active controller cc packet store.
        /// </summary>
        /// <returns>Returns cc packet.</returns>
        public List<CClinePktData> GetActiveController_CCPkts()
        {
            //cc packet list
            List<CClinePktData> ccPktStore = null;

            // Reads the list held by the active RTDataViewModel in RTData, not the ConcurrentQueue
            // that GetActiveController_CCPktData reads from ADCRawStore.
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //CC pkt store from Active panel.
                        ccPktStore = RTData[FWAppObj.FWHost.Controller_Index].GetActive_CCPktStore();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return ccPktStore;
        }

        public RTDataChunk GetActiveController_LssdcData()
        {
            RTDataChunk rtDataChunk = null;

            // Returns a single low-speed ADC chunk, unlike the list returned by
            // GetActiveController_AdcDataStore. The result is null when there is no model for the
            // active controller.
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        rtDataChunk = RTData[FWAppObj.FWHost.Controller_Index].GetActive_LsadcData();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return rtDataChunk;
        }

        public void SetActiveController_LssdcData(RTDataChunk adcData)
        {
            // The setter paired with GetActiveController_LssdcData. It forwards to
            // SetActive_LsadcData on the active model and does nothing if there is no entry.
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        RTData[FWAppObj.FWHost.Controller_Index].SetActive_LsadcData(adcData);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        public void ResetActiveController_RTDataModel()
        {
            // Resets only the active controller's model in place. Other controllers and the
            // dictionary itself are left untouched, in contrast to Reset_RTDataModel.
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //Reset RT data for active Controller.
                        RTData[FWAppObj.FWHost.Controller_Index].ResetRTData();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        public RTDataChunk GetActiveController_HsadcData()
        {
            RTDataChunk rtDataChunk = null;

            // Returns the single high-speed ADC chunk of the active model, or null when RTData or
            // the active entry is missing.
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        rtDataChunk = RTData[FWAppObj.FWHost.Controller_Index].GetActive_HsadcData();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return rtDataChunk;
        }

        public void SetActiveController_HssdcData(RTDataChunk adcData)
        {
            // The setter paired with GetActiveController_HsadcData. It forwards to
            // SetActive_HssdcData on the active model and has no effect without an entry.
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        RTData[FWAppObj.FWHost.Controller_Index].SetActive_HssdcData(adcData);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        public List<RTDataChunk> GetActiveController_QdDataStore()
        {
            List<RTDataChunk> rtDataChunk = null;

            // Returns the QD chunk list of the active model, or null when there is no model for
            // the current Controller_Index.
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //QD data from Active controller.
                        rtDataChunk = RTData[FWAppObj.FWHost.Controller_Index].GetActive_QdDataStore();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return rtDataChunk;
        }

        public void SetActiveController_QdDataStore(List<RTDataChunk> qdDatas)
        {
            // Forwards the QD list to the active model. The call is dropped when the active
            // controller has no entry.
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //set QD data for Active controller.
                        RTData[FWAppObj.FWHost.Controller_Index].SetActive_QdDataStore(qdDatas);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        public List<RTDataChunk> GetActiveController_HsadcDataStore()
        {
            List<RTDataChunk> rtDataChunk = null;

            // Returns the high-speed ADC chunk list, which is kept apart from the low-speed list
            // returned by GetActiveController_AdcDataStore. The result is null when there is no
            // active model.
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //Adc data from Active controller.
                        rtDataChunk = RTData[FWAppObj.FWHost.Controller_Index].GetActive_HsadcDataStore();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return rtDataChunk;
        }

        public void SetActiveController_HsadcDataStore(List<RTDataChunk> HsadcDatas)
        {
            // Forwards to SetActive_hsadcDataStore on the active model and does nothing when there
            // is no entry.
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //set Adc data for Active controller.
                        RTData[FWAppObj.FWHost.Controller_Index].SetActive_hsadcDataStore(HsadcDatas);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        public void Control_ADCTimer(bool enable)
        {
            // Starts or stops the decode timer through its Enabled property. A null timer is left
            // alone, and no exception escapes to the caller.
            try
            {
                if (ADCDataDecodeTimer != null)
                    ADCDataDecodeTimer.Enabled = enable;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
        }

        public bool IsLSADCDecodeCompleted()
        {
            //Prerequisites for LSADC Complete decoding 
            //CC Decode Complete and last LSADC timestamp > last CC timestamp 
            bool returnVal = false;
            try
            {
                // There are three outcomes. If CC decode is not finished, both LSADC flags are
                // cleared and the result is false, so the check starts afresh once CC decode
                // completes. If CC decode is finished and LSADC decode is already flagged
                // complete, the result is false without any comparison. Otherwise the result is
                // true only when both stores are non-empty and the last LSADC chunk's TimeStamp is
                // strictly greater than the last CC packet's StopTick.
                if (IsCompleted_CC_Decode)
                {
                    if (IsCompleted_LSADC_Decode == false)
                    {
                        //Get_LastCCTimeStamp
                        List<CClinePktData> cclinePktStore = CCLinePktStore;
                        if (cclinePktStore != null && cclinePktStore.Count > 0)
                        {
                            // Only the final packet is read, so the StopTick of the last packet in
                            // CCLinePktStore stands for the whole CC store.
                            long LastCCtimeStamp = cclinePktStore[cclinePktStore.Count - 1].StopTick;

                            //Get_Last_LSADC_TimeStamp.
                            List<RTDataChunk> rtDataChunk = AdcDataStore;
                            if (rtDataChunk != null && rtDataChunk.Count > 0)
                            {
                                // Example: a StopTick of 5000 and a TimeStamp of 5001 give true.
                                // Equal values of 5000 and 5000 give false, and an empty CC or
                                // LSADC list also gives false.
                                long lastLSADC_TimeStamp = rtDataChunk[rtDataChunk.Count - 1].TimeStamp;

                                if (lastLSADC_TimeStamp > LastCCtimeStamp)
                                {
                                    // Nothing here sets IsCompleted_LSADC_Decode to true, so
                                    // repeated calls keep returning true while the timestamps
                                    // still compare the same way and that flag stays false.
                                    returnVal = true;
                                }
                            }
                        }

                    }
                }
                else
                {
                    // Clearing IsCompleted_LSADC_Read as well as the decode flag resets both LSADC
                    // states whenever CC decode has not completed.
                    IsCompleted_LSADC_Decode = false;
                    IsCompleted_LSADC_Read = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }


            // The result is also false if an exception occurs; the method name and exception text
            // are logged.
            return returnVal;
        }
        #endregion

        #region .......  Gen 2 Bulk Read Methods ...........
        /// <summary>
        /// Get Active controller Gen2 RawData.
        /// </summary> 
        /// <returns> Returns Gen2 RawData.</returns>
        public List<byte> Get_ActiveController_Gen2RawData()
        {
            // Returns null when RTData or the active controller's entry is missing, so null can
            // mean that there is no model, not only that there is no data.
            List<byte> gen2RawData = null;

            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //Gen2 Raw data from active contoller.
                        gen2RawData = RTData[FWAppObj.FWHost.Controller_Index].Get_Active_Gen2RawData();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return gen2RawData;
        }

        /// <summary>
        /// Set Active controller Gen2 RawData.
        /// </summary>
        public void Set_ActiveController_Gen2RawData(List<byte> rawData)
        {
            try
            {
                //Gen2 Raw data to active contoller.
                if (RTData != null)
                {
                    // The byte list is passed to Add_Gen2RawData_To_ActiveController on the active
                    // model. Nothing happens when the active controller has no entry.
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //Add Gen2 raw data.
                        RTData[FWAppObj.FWHost.Controller_Index].Add_Gen2RawData_To_ActiveController(rawData);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        /// <summary>
        /// Get Active controller Previous Gen2 RawData.
        /// </summary>
        /// <returns>Returns Gen2 RawData.</returns>
        public List<byte> Get_ActiveController_PrevReadRawData()
        {
            List<byte> gen2RawData = null;

            try
            {
                // Reads the previous-read buffer, which is kept separately from
                // Get_ActiveController_Gen2RawData inside the same per-controller RTDataViewModel.
                // The result is null without an entry.
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //Buffer read Raw data from active contoller.
                        gen2RawData = RTData[FWAppObj.FWHost.Controller_Index].Get_Active_PrevReadRawData();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return gen2RawData;
        }

        /// <summary>
        /// Set Active controller Previous Gen2 RawData.
        /// </summary>
        public void Set_ActiveController_PrevReadRawData(List<byte> rawData)
        {
            try
            {
                if (RTData != null)
                {
                    // The setter paired with Get_ActiveController_PrevReadRawData. It forwards the
                    // byte list to Add_PrevReadRawData_To_ActiveController and has no effect
                    // without an entry.
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //Add Buffer read Gen2 raw data.
                        RTData[FWAppObj.FWHost.Controller_Index].Add_PrevReadRawData_To_ActiveController(rawData);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        /// <summary>
        /// Get Active controller previous read rawdata logging status.
        /// </summary> 
        /// <returns> Returns previous read rawdata log status.</returns>
        public bool Get_ActiveController_PrevReadRawData_LogStatus()
        {
            bool isPrevReadDataLogged = false;
            try
            {
                // A missing model or an exception also yields false, so false covers both "not
                // logged" and "no active model".
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //Read previous raw data log status from active contoller.
                        isPrevReadDataLogged = RTData[FWAppObj.FWHost.Controller_Index].Get_Active_PrevRawData_LogStatus();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return isPrevReadDataLogged;
        }

        /// <summary>
        /// Set Active controller previous read rawdata logging status.
        /// </summary>
        /// <param name="isPrevBufferPrinted">Previous read rawdata log status.</param>
        public void Set_ActiveController_PrevReadRawData_LogStatus(bool isPrevBufferPrinted)
        {
            try
            {
                //Set Gen2 previous raw data log status to active contoller.
                if (RTData != null)
                {
                    // Stores the flag on the active model, where
                    // Get_ActiveController_PrevReadRawData_LogStatus reads it back. The flag is
                    // dropped when the active controller has no entry.
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        //Add Gen2 previous raw data log status.
                        RTData[FWAppObj.FWHost.Controller_Index].Set_Active_PrevRawData_LogStatus(isPrevBufferPrinted);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        #endregion
    }
}
