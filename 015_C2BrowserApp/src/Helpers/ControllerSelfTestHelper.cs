/*
 * Reads averaged ADC readings from the host's real-time data manager, checks the captured protocol
 * trace for BIST check IDs and a Test_End message, and records the outcomes in a PDTestResult. It
 * also builds grouped configuration messages for the tester controller. Both configuration methods
 * follow the same order: turn tester communication off, set each configuration and copy
 * m_databuffer_PDC into its message, turn communication back on, configure and apply the group,
 * then wait. IntialState runs the detach sequence twice, once on the actual port and once on the
 * ideal port, by switching the static PD_Controller.CommPORT. Most methods catch and log
 * exceptions, so callers get default results instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using USB_PDModule;
using SelvaDex;
using AppFrameWork;
using BeltaRex;
using TestCaseHelper;

namespace C2BrowserApp.Helpers
{
    public class ControllerSelfTestHelper
    {
        /// <summary>
        /// This is the interval argument passed to every RTDataManager.GetAverageValue call in this
        /// class. Changing it affects both GetAverageValue and ValidateVoltageDuringTestEnd.
        /// </summary>
        public double MeasTimeIntervalMs = 0.01;
        public double toleranceCurrentMeasurement = 0.02;
        public double toleranceVoltMeasurementWithoutLoad = 0.02;
        public double tolVoltMeasWithLoad_AlternatePort = 0.05;

        /// <summary>
        /// Method used to calculate the Average according to the measured Time and channelId.
        /// </summary>
        /// <param name="channel">LSADC_Channel</param>
        /// <param name="measuredTime">Double</param>
        /// <param name="msgBoxStr">String</param>
        /// <returns>Double</returns>
        public double GetAverageValue(LSADC_Channel channel, double measuredTime, string msgBoxStr = "")
        {
            // This stays 0 if the host call throws, so a failed read returns 0 just like a genuine
            // zero reading would.
            double returnValue = 0;
            try
            {
                // The value is read before the pop-up is built. If ShowMessage later throws, the
                // catch only logs, and the measured value is still returned.
                returnValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)channel, measuredTime, MeasTimeIntervalMs);

                //pop-up built-in self-test messages
                // Show the message if pop-ups are enabled
                if (ModuleHelper.EnableControllerSelfTestPopUp)
                {
                    var meanString = "Measured value";
                    // Only the empty default falls back to "Measured value". A null label is not
                    // equal to string.Empty, so it is used as the label, and string.Format prints
                    // it as empty text.
                    if (msgBoxStr != string.Empty)
                    {
                        meanString = msgBoxStr;
                    }

                    string unit = "";
                    // The VCONN voltage channels and both ESD_SNK_VBUS channels are shown in
                    // volts.
                    if (channel == LSADC_Channel.LSADC_VCONN1_Voltage || channel == LSADC_Channel.LSADC_VCONN2_Voltage ||
                        channel == LSADC_Channel.ALT_LSADC_VCONN1_Voltage || channel == LSADC_Channel.ALT_LSADC_VCONN2_Voltage || channel == LSADC_Channel.ESD_SNK_VBUS
                        || channel == LSADC_Channel.ALT_ESD_SNK_VBUS)
                    {
                        unit = "V";
                    }
                    else if (channel == LSADC_Channel.LSADC_VCONN1_Current || channel == LSADC_Channel.LSADC_VCONN2_Current || channel == LSADC_Channel.Icc_Post_Series_Resistor
                        || channel == LSADC_Channel.ALT_LSADC_VCONN1_Current || channel == LSADC_Channel.ALT_LSADC_VCONN2_Current || channel == LSADC_Channel.ALT_Icc_Post_Series_Resistor)
                    {
                        unit = "A";
                    }
                    else
                    {
                        // Channels in neither list, for example any other VBUS channel, get no
                        // unit in the pop-up.
                        unit = "";
                    }

                    // The value is rounded to 4 decimals for display only. For example, 0.123456
                    // on LSADC_VCONN1_Current shows as "Measured value at <declared name>: 0.1235
                    // A", while the unrounded value is returned.
                    FWAppObj.FWHost.ShowMessage(string.Format("{0} at {1}: {2} {3}", meanString, channel.DeclaredName(), Math.Round(returnValue, 4), unit),
                        FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly, true);
                }
            }
            catch (Exception e)
            {

                LogException(MethodBase.GetCurrentMethod().Name, e);
            }
            return returnValue;
        }

        /// <summary>
        /// Method to Check the DUT Message BIST is a Check ID returned
        /// </summary>
        /// <param name="msgList_PortA">List of PDMessage</param>
        /// <param name="objTestCase">PDTestResult</param>
        /// <param name="checkID">Int</param>
        /// <returns>PDMessage</returns>
        public PDMessage GetCheckIDAssertion(List<PDMessage> msgList_PortA, PDTestResult objTestCase, int checkID)
        {
            PDMessage objCheckID = null;
            try
            {
                // List.Find returns only the first control BIST message whose msgID equals
                // checkID, so later duplicates are ignored. If the list is null, the exception is
                // caught and null is returned without marking the test failed.
                objCheckID = msgList_PortA.Find(x => x.msgType == MsgType.CTL_Message &&
                            x.msgTypeSec == MsgTypeSec.BIST_Msg && x.msgID == checkID);
                if (objCheckID == null)
                {
                    // A missing assertion fails the test case and adds a description naming the
                    // BIST message type and the check ID. logToPD false keeps that description out
                    // of the PD log.
                    objTestCase.UpdateTestResult(TestResult.Fail);
                    objTestCase.UpdateTestDesc(string.Format("Check the {0} {1} assertion in the protocol trace", MsgTypeSec.BIST_Msg.DeclaredName(), checkID),logToPD:false);
                }
                // Callers get the matching message, or null when none was found.
                return objCheckID;
            }
            catch (Exception e)
            {
                LogException(MethodBase.GetCurrentMethod().Name, e);
            }
            return objCheckID;
        }

        /// <summary>
        /// Log detail exception
        /// </summary>
        /// <param name="methodName">string</param>
        /// <param name="ex">Exception</param>
        public void LogException(string methodName, Exception ex)
        {
            // Formatting the exception with {1} writes its full ToString output, including the
            // stack trace, under the caller's method name. It goes to the primary debug logger at
            // Error level.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", methodName, ex), DebLogIdentifier.Primary);

        }

        /// <summary>
        /// Update measurement details in a test case
        /// </summary>
        /// <param name="ObjTestCase">PDTestResult</param>
        /// <param name="objLSADCChannel">LSADC_Channel</param>
        /// <param name="measuredTime">double</param>
        /// <param name="measuredValue">double</param>
        /// <param name="minValue">double</param>
        /// <param name="maxValue">double</param>
        public void UpdateDesc(PDTestResult ObjTestCase, LSADC_Channel objLSADCChannel, double measuredTime, double measuredValue, double minValue, double maxValue)
        {
            // Every channel starts as Vbus voltage in volts. Current channels change the unit and
            // type. VCONN channels change the name. So Icc_Post_Series_Resistor is reported as
            // "Vbus current", and ESD_SNK_VBUS keeps all three defaults.
            string unit = "V", type = "voltage", name = "Vbus";

            if (objLSADCChannel == LSADC_Channel.LSADC_VCONN1_Current || objLSADCChannel == LSADC_Channel.LSADC_VCONN2_Current
                || objLSADCChannel == LSADC_Channel.ALT_LSADC_VCONN1_Current || objLSADCChannel == LSADC_Channel.ALT_LSADC_VCONN2_Current ||
                objLSADCChannel == LSADC_Channel.Icc_Post_Series_Resistor || objLSADCChannel == LSADC_Channel.ALT_Icc_Post_Series_Resistor)
            {

                unit = "A"; type = "current";
            }

            if (objLSADCChannel == LSADC_Channel.LSADC_VCONN1_Voltage || objLSADCChannel == LSADC_Channel.LSADC_VCONN2_Voltage ||
                    objLSADCChannel == LSADC_Channel.ALT_LSADC_VCONN1_Voltage || objLSADCChannel == LSADC_Channel.ALT_LSADC_VCONN2_Voltage ||
                    objLSADCChannel == LSADC_Channel.LSADC_VCONN1_Current || objLSADCChannel == LSADC_Channel.LSADC_VCONN2_Current ||
                    objLSADCChannel == LSADC_Channel.ALT_LSADC_VCONN1_Current || objLSADCChannel == LSADC_Channel.ALT_LSADC_VCONN2_Current)
            {
                name = "VConn";
            }
            // Example: ALT_LSADC_VCONN2_Current with value 0.123456, time 1.234567, minimum 0.1
            // and maximum 0.2 gives "Measured VConn current in <declared name> 0.1235A at time
            // 1.23457S, Expected [0.1 - 0.2]A". The time is rounded to 5 decimals and the values
            // to 4.
            ObjTestCase.UpdateTestDesc(string.Format("Measured {0} {1} in {2} {3}{4} ", name, type, objLSADCChannel.DeclaredName(), Math.Round(measuredValue, 4), unit) +
                string.Format("at time {0}S, Expected [{1} - {2}]{3}", Math.Round(measuredTime, 5), Math.Round(minValue, 4), Math.Round(maxValue, 4), unit));
            // This links the description to the trace position at the measured time.
            ObjTestCase.MapPacketDetails(measuredTime);
        }


        /// <summary>
        /// Method to Check Voltage during the Test End is less than 2.5V
        /// </summary>
        /// <param name="msgList_PortA">List of PDMessage</param>
        /// <param name="objTestCase">PDTestResult</param>
        /// <param name="dataReadChannel">LSADC_Channel</param>
        public void ValidateVoltageDuringTestEnd(List<PDMessage> msgList_PortA, PDTestResult objTestCase, LSADC_Channel dataReadChannel)
        {
            try
            {
                // Only the first Test_End control message is used. Its stop time anchors the
                // measurement.
                PDMessage testEndMsg = msgList_PortA.Find(x => x.msgType == MsgType.CTL_Message && x.msgTypeSec == MsgTypeSec.Test_End);
                if (testEndMsg != null)
                {
                    // The sample is taken 0.05 after the message's stop time, in the same units as
                    // dStopTime. For example, a stop time of 2.30 is measured at 2.35.
                    double vbusMeasTime = testEndMsg.dStopTime + 0.05;
                    double vbus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)dataReadChannel, vbusMeasTime, MeasTimeIntervalMs);
                    // The comparison is strict, so exactly 2.5 passes. A higher voltage only
                    // raises a Warning, not a Fail, and the unrounded reading is written into the
                    // description.
                    if (vbus > 2.5)
                    {
                        objTestCase.UpdateTestResult(TestResult.Warning);
                        objTestCase.UpdateTestDesc(string.Format("Measure Voltage {0}v during the {1} ", vbus, MsgTypeSec.Test_End.DeclaredName()) +
                                                         string.Format("at the protocol index {0}s", testEndMsg.dStopTime),logToPD:false);
                        // This static flag is only ever set to true here. Nothing in this class
                        // clears it, so whoever reads it must reset it.
                        ModuleHelper.IECUnExpectedBehaviour = true;
                    }
                }
                else
                {
                    // A missing Test_End is treated like a high voltage: a Warning, a description,
                    // and the unexpected-behaviour flag.
                    objTestCase.UpdateTestResult(TestResult.Warning);
                    objTestCase.UpdateTestDesc("Test Case Stop assertion is missing", logToPD: false);
                    ModuleHelper.IECUnExpectedBehaviour = true;
                }
            }
            catch (Exception e)
            {

                LogException(MethodBase.GetCurrentMethod().Name, e);
            }
        }

        /// <summary>
        /// Update port to source port attachment
        /// </summary>
        /// <param name="ObjCommonConfi">PD_TesterCommCfg</param>
        public void SetSourceAttachPort(PD_TesterCommCfg ObjCommonConfi , bool setPortSource = true)
        {
            try
            {
                // The message group collects one FwMsgCfg per configuration step and is sent as a
                // unit after communication is re-enabled.
                FwMsgGrp pd_Msg_grpCfg = new FwMsgGrp();

                //Configuring Cfg messages
                pd_Msg_grpCfg.cfgType = FwMsgCfgType.GetCfg;
                // Communication is turned off while the messages are built. Each
                // SetControllerConfiguration call refills m_databuffer_PDC, and that buffer is
                // copied straight into the next message, so the set call must always come before
                // the AddRange call.
                ObjCommonConfi.objTester.IsTesterCommEn = false;

                if (setPortSource)
                {
                    //5. Cfg to source
                    FwMsgCfg msgCfg5 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    // The source-role message, when requested, comes before the DRP message, so
                    // the group holds either one or two messages.
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.POWER_ROLE_SOURCE);//Source - Yes
                    msgCfg5.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    // Each message gets 500 for both the Tx and Rx-expect timers.
                    // GetTotalTime_TxRx later derives the wait from these values.
                    msgCfg5.TxTimer = 500;
                    msgCfg5.RxExpTimer = 500;
                    pd_Msg_grpCfg.msgList.Add(msgCfg5);
                }


                // The DRP port-type message is added whether or not setPortSource is true.
                FwMsgCfg msgCfg18 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.PORT_TYPE_DRP);//DRP
                msgCfg18.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                msgCfg18.TxTimer = 500;
                msgCfg18.RxExpTimer = 500;
                pd_Msg_grpCfg.msgList.Add(msgCfg18);


                // Communication is re-enabled only after every buffer copy is done. Then the group
                // is configured, APPLY_CFG1 is sent, and the method waits the group's total Tx/Rx
                // time before returning.
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(pd_Msg_grpCfg, FwMsgGroupCategory.None);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.APPLY_CFG1);
                ObjCommonConfi.WaitFor(pd_Msg_grpCfg.GetTotalTime_TxRx());
            }
            catch (Exception e)
            {

                LogException(MethodBase.GetCurrentMethod().Name, e);
            }

        }

        /// <summary>
        /// Update Port detach to sink port
        /// </summary>
        /// <param name="ObjCommonConfi">PD_TesterCommCfg</param>
        public void DetachPortSetToSink(PD_TesterCommCfg ObjCommonConfi, bool setSink = true)
        {
            try
            {
                FwMsgGrp pd_Msg_grpCfg = new FwMsgGrp();

                //Configuring Cfg messages
                pd_Msg_grpCfg.cfgType = FwMsgCfgType.GetCfg;
                ObjCommonConfi.objTester.IsTesterCommEn = false;

                //1. Cfg
                FwMsgCfg msgCfg1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The order is UFP port type, Disable_Power, VCONN_1_EN, and then the sink role if
                // requested. That gives four messages, or three when setSink is false.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.PORT_TYPE_UFP);
                msgCfg1.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                msgCfg1.TxTimer = 500;
                msgCfg1.RxExpTimer = 500;
                pd_Msg_grpCfg.msgList.Add(msgCfg1);

                //2. Cfg
                FwMsgCfg msgCfg2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Disable_Power);
                msgCfg2.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                msgCfg2.TxTimer = 500;
                msgCfg2.RxExpTimer = 500;
                pd_Msg_grpCfg.msgList.Add(msgCfg2);

                //3. Cfg
                FwMsgCfg msgCfg3 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.VCONN_1_EN);
                msgCfg3.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                msgCfg3.TxTimer = 500;
                msgCfg3.RxExpTimer = 500;
                pd_Msg_grpCfg.msgList.Add(msgCfg3);

                if (setSink)
                {
                    //4. Cfg
                    FwMsgCfg msgCfg4 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    // When setSink is false, the group ends with VCONN_1_EN, and no power-role
                    // message is sent.
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.POWER_ROLE_SINK);
                    msgCfg4.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    msgCfg4.TxTimer = 500;
                    msgCfg4.RxExpTimer = 500;
                    pd_Msg_grpCfg.msgList.Add(msgCfg4);
                }


                // As in SetSourceAttachPort, communication comes back on before the group is
                // configured and applied. The wait covers the group's total Tx/Rx time.
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(pd_Msg_grpCfg, FwMsgGroupCategory.None);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.APPLY_CFG1);
                ObjCommonConfi.WaitFor(pd_Msg_grpCfg.GetTotalTime_TxRx());


            }
            catch (Exception e)
            {

                LogException(MethodBase.GetCurrentMethod().Name, e);
            }

        }

        /// <summary>
        /// Method used to Initialize the port and check for available ports with valid message exchange
        /// </summary>
        /// <param name="ObjCommonConfi">PD_TesterCommCfg</param>
        public void IntialState(PD_TesterCommCfg ObjCommonConfi)
        {          
            // PD_Controller.CommPORT is static and decides which port the next configuration
            // reaches. After this method it is left set to the ideal port.
            PD_Controller.CommPORT = ModuleHelper.ActualCommunicationPORT;
            // There is no try block here. DetachPortSetToSink catches its own exceptions, so a
            // failure on the actual port still lets the ideal port be configured.
            DetachPortSetToSink(ObjCommonConfi, true);

            PD_Controller.CommPORT = ModuleHelper.IdealCommunicationPORT;
            DetachPortSetToSink(ObjCommonConfi, true);
        }

        /// <summary>
        /// Method used to fetch the LSADC_Channel and Message List for Vconn voltage
        /// </summary>
        /// <param name="ObjCommonConfi">PD_TesterCommCfg</param>
        /// <param name="VconnChannel">int</param>
        /// <param name="msgListValidate">out param Pd Message List</param>
        /// <param name="LSADCChannel">out param LSADC_Channel</param>
        /// <param name="isVconnCurrent">bool</param>
        public void ChannelData_VconnVoltage(PD_TesterCommCfg ObjCommonConfi, int VconnChannel, out List<PDMessage> msgListValidate,
            out LSADC_Channel LSADCChannel, bool isVconnCurrent = false)
        {
            // The out parameters are assigned before the try block, so they are always set. If an
            // exception occurs, callers receive an empty list and CH_END.
            msgListValidate = new List<PDMessage>();
            LSADCChannel = LSADC_Channel.CH_END;
            try
            {
                // Both port lists are read first. If either streamer is null, the exception leaves
                // the defaults in place, even when only port A would have been used.
                var msgList_PortA = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                var msgList_PortB = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortB.TotalmsgList;

                if (!isVconnCurrent)
                {
                    msgListValidate = msgList_PortA;
                    LSADCChannel = LSADC_Channel.LSADC_VCONN2_Voltage;
                    // Only VconnChannel 1 selects VCONN1. Any other value, such as 0 or 3, selects
                    // VCONN2.
                    if (VconnChannel == 1)
                    {
                        LSADCChannel = LSADC_Channel.LSADC_VCONN1_Voltage;
                    }

                    // When the actual port is not PORT_A, the message list switches to port B
                    // along with the channel.
                    if (ModuleHelper.ActualCommunicationPORT != CommunicationPORT.PORT_A)
                    {
                        LSADCChannel = LSADC_Channel.ALT_LSADC_VCONN2_Voltage;
                        if (VconnChannel == 1)
                        {
                            LSADCChannel = LSADC_Channel.ALT_LSADC_VCONN1_Voltage;
                        }
                        msgListValidate = msgList_PortB;
                    }
                }
                else
                {
                    // The current branch mirrors the voltage branch. For example, VconnChannel 1
                    // with a non-PORT_A actual port gives ALT_LSADC_VCONN1_Current and the port B
                    // message list.
                    msgListValidate = msgList_PortA;
                    LSADCChannel = LSADC_Channel.LSADC_VCONN2_Current;
                    if (VconnChannel == 1)
                    {
                        LSADCChannel = LSADC_Channel.LSADC_VCONN1_Current;
                    }
                    if (ModuleHelper.ActualCommunicationPORT != CommunicationPORT.PORT_A)
                    {
                        LSADCChannel = LSADC_Channel.ALT_LSADC_VCONN2_Current;
                        if (VconnChannel == 1)
                        {
                            LSADCChannel = LSADC_Channel.ALT_LSADC_VCONN1_Current;
                        }
                        msgListValidate = msgList_PortB;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures here are logged at Info level without a logger identifier, unlike
                // LogException, which uses Error and the primary logger.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, e));
            }
        }

        /// <summary>
        /// Method used to fetch the LSADC_Channel and Message List for Vconn Current
        /// </summary>
        /// <param name="ObjCommonConfi">PD_TesterCommCfg</param>
        /// <param name="VconnChannel">Int</param>
        /// <param name="msgListValidate">out param Pd_Message List</param>
        /// <param name="LSADCChannel">out param LSADC_Channel</param>
        /// <param name="isVconnCurrent">Bool</param>
        public void ChannelData_VconnCurrent(PD_TesterCommCfg ObjCommonConfi, int VconnChannel, out List<PDMessage> msgListValidate,
            out LSADC_Channel LSADCChannel, bool isVconnCurrent = false)
        {
            // The body matches ChannelData_VconnVoltage exactly. Because isVconnCurrent defaults
            // to false, calling this without the flag returns a voltage channel, not a current
            // channel.
            msgListValidate = new List<PDMessage>();
            LSADCChannel = LSADC_Channel.CH_END;
            try
            {
                var msgList_PortA = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                var msgList_PortB = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortB.TotalmsgList;

                // Same channel choice as ChannelData_VconnVoltage. Here too, a port other than
                // PORT_A also switches the message list to port B.
                if (!isVconnCurrent)
                {
                    msgListValidate = msgList_PortA;
                    LSADCChannel = LSADC_Channel.LSADC_VCONN2_Voltage;
                    if (VconnChannel == 1)
                    {
                        LSADCChannel = LSADC_Channel.LSADC_VCONN1_Voltage;
                    }

                    if (ModuleHelper.ActualCommunicationPORT != CommunicationPORT.PORT_A)
                    {
                        LSADCChannel = LSADC_Channel.ALT_LSADC_VCONN2_Voltage;
                        if (VconnChannel == 1)
                        {
                            LSADCChannel = LSADC_Channel.ALT_LSADC_VCONN1_Voltage;
                        }
                        msgListValidate = msgList_PortB;
                    }

                }
                else
                {
                    // Passing true selects the VCONN current channels, the same as
                    // ChannelData_VconnVoltage with the flag set.
                    msgListValidate = msgList_PortA;
                    LSADCChannel = LSADC_Channel.LSADC_VCONN2_Current;
                    if (VconnChannel == 1)
                    {
                        LSADCChannel = LSADC_Channel.LSADC_VCONN1_Current;
                    }

                    if (ModuleHelper.ActualCommunicationPORT != CommunicationPORT.PORT_A)
                    {
                        LSADCChannel = LSADC_Channel.ALT_LSADC_VCONN2_Current;
                        if (VconnChannel == 1)
                        {
                            LSADCChannel = LSADC_Channel.ALT_LSADC_VCONN1_Current;
                        }
                        msgListValidate = msgList_PortB;
                    }

                }
            }
            catch (Exception e)
            {
                // This is logged at Info level, the same as the voltage variant, so failures here
                // do not appear as errors.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, e));
            }
        }
    }
}
