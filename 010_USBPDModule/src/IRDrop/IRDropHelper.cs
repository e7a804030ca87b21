/*
 * Drives tester hardware through a PD_Controller and a Gen2 controller built around it. It starts
 * and stops named data captures through the PD_TesterCommCfg given at construction, and sets
 * controller modes, VBUS and VCONN voltages, Eloads, Ra assertion and VCONN switches. Most
 * hardware methods first call SetCommPort, which writes the static PD_Controller.CommPORT, so the
 * port choice stays in effect for later calls. ReadLSADCregisters does not set the port itself.
 * SetVconnVoltage and SetTesterVBUSVoltage pick Gen2 or non-Gen2 controller calls from
 * FWAppObj.FWHost.ApplicationType.
 */
using AppFrameWork;
using BeltaRex;
using BeltaRex.C2Gen2;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Timers;

namespace USB_PDModule.IRDrop
{
    class IRDropHelper
    {
        PD_Controller controller;
        private PD_Controller_C2Gen2 controllerGen2;
        DataStreamService m_C2DataCenter;
        PD_TesterCommCfg objTesterCommCnf;
        /// <summary>
        /// controllerGen2 is built around the same PD_Controller instance that the non-Gen2 calls
        /// use.
        /// </summary>
        public IRDropHelper(PD_TesterCommCfg objtesterComm)
        {
            controller = new PD_Controller();
            controllerGen2 = new PD_Controller_C2Gen2(controller);
            m_C2DataCenter = DataStreamService.getDatastreamerServiceObj(false);
            objTesterCommCnf = objtesterComm;
        }
        /// <summary>
        /// Turns the measurement channels into an LSADC configuration and starts a service named
        /// dataName with all of its channels. A null list falls back to VBUS and CC1_CC2. A
        /// non-empty testName replaces the default name and is also stored as the tester's
        /// m_testID. An empty or null testName leaves m_testID as it was.
        /// </summary>
        public void StartCapture(List<MeasurementChannel> listOfMeasurementChannel, int iSubSamplingCount = 1000, bool isIRDropEnabled = false, string testName = "")
        {
            LSADC_Configuration configChInfo = null;
            if (listOfMeasurementChannel != null)
                configChInfo = GetConfiguredADChannels(listOfMeasurementChannel);
            else {
                List<MeasurementChannel> dMeasCH = new List<MeasurementChannel> { MeasurementChannel.VBUS, MeasurementChannel.CC1_CC2 };
                configChInfo = GetConfiguredADChannels(dMeasCH);
            }

            //start service
            string dataName = "IR Drop Calibration";
            if (!string.IsNullOrEmpty(testName))
            {
                 dataName = testName;
                objTesterCommCnf.m_testID = dataName;
            }
            objTesterCommCnf.Start_Service(dataName,configChInfo.GetAllChannels(),false,false, true );
        }
        /// <summary>
        /// Starts a service with the LSADC channels exactly as passed, without the sorting done by
        /// GetConfiguredADChannels. The naming rules match the other overload, but the default name
        /// differs.
        /// </summary>
        public void StartCapture(List<LSADC_Channel> listOfMeasurementChannel, int iSubSamplingCount = 1000, bool isIRDropEnabled = false , string testName = "")
        {
            //start service
            string dataName = "Additional IR Drop";
            if (!string.IsNullOrEmpty(testName))
            {
                dataName = testName;
                objTesterCommCnf.m_testID = dataName;
            }

            objTesterCommCnf.Start_Service(dataName, listOfMeasurementChannel, false, false, true);
        }
        /// <summary>
        /// Stops the service named CapturName, or IR Drop Calibration when CapturName is empty or
        /// null. That default matches the MeasurementChannel StartCapture overload, not the
        /// LSADC_Channel one. A fresh local TestCaseDetails is passed to Stop_Service, so nothing
        /// written into it reaches the caller.
        /// </summary>
        public void StopCapture( int Timeout = 5000, string CapturName = "")
        {
            string dataName = "IR Drop Calibration";
            if (!string.IsNullOrEmpty(CapturName))
            {
                dataName = CapturName;
            }

            TestCaseHelper.TestCaseDetails  d = new TestCaseHelper.TestCaseDetails();
            objTesterCommCnf.Stop_Service(dataName,true, d);
        }
        /// <summary>
        /// Maps the channel to a hardware channel number and turns the switch state into a bool. It
        /// then configures the load with the remaining controller arguments fixed, waits 100 ms,
        /// and returns the controller's status code.
        /// </summary>
        public int ConfigureEload(double maxCurrentInAmps, EloadChannel eloadChannel, SwitchState state, VCONNLoading vCONNLoading = VCONNLoading.Disable, ControllerPort tester = ControllerPort.PORT1)
        {
            SetCommPort(tester);
            int eloadCHNum = (int)eloadChannel;
            // PORT2 channels are offset by two, so a channel whose enum value is 1 becomes 3 on
            // the second tester.
            if (tester == ControllerPort.PORT2)
                eloadCHNum = (int)eloadChannel+2 ;
            bool state1 = false;
            if (state == SwitchState.ON)
                state1 = true;
            int iSuccess = controller.ConfigEload(eloadCHNum,  maxCurrentInAmps, state1 , 0, false, 100, vCONNLoading, true);
            Wait(100);
            return iSuccess;
        }
        /// <summary>
        /// Configures several loads in one call on the chosen port. It returns 0 when an exception
        /// is caught and logged.
        /// </summary>
        public  int ConfigureEload(bool isEnableEload, List<EloadConfig> eloadConfigs, ControllerPort tester = ControllerPort.PORT1)
        {
            int result = 0;
            try
            {
                SetCommPort(tester);
                result = controller.ConfigEload(isEnableEload,eloadConfigs);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, System.Reflection.MethodInfo.GetCurrentMethod().Name + ex?.ToString());
            }
            return result;
        }
        /// <summary>
        /// Blocks the calling thread until a one-shot timer fires. The timer's Elapsed handler sets
        /// the flag that the loop below spins on.
        /// </summary>
        public void Wait(int waitTimeMilli)
        {

            // System.Timers.Timer rejects an interval of zero or less, so such values are raised
            // to 1 ms.
            if (waitTimeMilli <= 0)
                waitTimeMilli = 1;
            int bContinue = 0;

            System.Timers.Timer t = new System.Timers.Timer(waitTimeMilli);
            // With AutoReset false the timer fires once, which is all the flag needs.
            t.AutoReset = false;

            t.Elapsed += (object s, System.Timers.ElapsedEventArgs args) =>
            {
                bContinue = 1;
            };

            t.Start();
            while (bContinue == 0) { }
        }
        /// <summary>
        /// SRC and SNK each send two configurations: the active state, then the power role.
        /// Observer sends one. Any other mode sends nothing after the port is set.
        /// </summary>
        public void SetControllerMode(ControllerMode mode, ControllerPort port = ControllerPort.PORT1)
        {
            SetCommPort(port);
            if (mode == ControllerMode.SRC)
            {
                controller.SetControllerConfiguration(ControllerConfigEnum.SRCActive);
                controller.SetControllerConfiguration(ControllerConfigEnum.PowerRoleSource);
            }
            else if (mode == ControllerMode.SNK)
            {
                controller.SetControllerConfiguration(ControllerConfigEnum.SNKActive);
                controller.SetControllerConfiguration(ControllerConfigEnum.PowerRoleSink);
            }
            else if (mode == ControllerMode.Observer)
                controller.SetControllerConfiguration(ControllerConfigEnum.ObserverPath);
        }
        public bool SetControllerConfiguration(ControllerConfigEnum configEnum, ControllerPort port = ControllerPort.PORT1)
        {
            SetCommPort(port);
            return controller.SetControllerConfiguration(configEnum);
        }
        /// <summary>
        /// Gen2 applications use the Gen2 VCONN call with isCableIRDrop and the other arguments
        /// zero. Every other application type uses SetVConnVoltage with the voltage alone and
        /// ignores isCableIRDrop.
        /// </summary>
        public bool SetVconnVoltage(double voltage, ControllerPort port = ControllerPort.PORT1, bool isCableIRDrop = true)
        {
            bool bResult = false;
            SetCommPort(port);
           
            if (FWAppObj.FWHost.ApplicationType == AppType.USB_PD_GEN_2)
            {
                bResult = controller.SetTesterVCONNVoltageForGen2(voltage, 0, 0, 0, 0, 0, 0, isCableIRDrop);
            }
            else
            {
                bResult = controller.SetVConnVoltage(voltage);
            }
            return bResult;
        }
        /// <summary>
        /// In the Gen2 call the trigger index moves to the last argument and the first is zero.
        /// Other application types pass it first.
        /// </summary>
        public bool SetTesterVBUSVoltage(int itriggerInd, double dVoltageInV, double dCurrentFoldbackLimit, ControllerPort port = ControllerPort.PORT1)
        {
            SetCommPort(port);
            bool bResult = false;
            if (AppFrameWork.FWAppObj.FWHost.ApplicationType == AppFrameWork.AppType.USB_PD_GEN_2)
            {
                bResult = controller.SetTesterVBUSVoltageForGen2(0, dVoltageInV, dCurrentFoldbackLimit, 0, 0, 0, itriggerInd);
            }
            else
            {
                bResult = controller.SetTesterVBUSVoltage(itriggerInd, dVoltageInV, dCurrentFoldbackLimit);
            }
            return bResult;
        }
        /// <summary>
        /// Detach and Attach each select the port, send one configuration (AcceptReject or Ready),
        /// and return the controller's bool.
        /// </summary>
        public bool Detach(ControllerPort port = ControllerPort.PORT1)
        {
            SetCommPort(port);
            return controller.SetControllerConfiguration(ControllerConfigEnum.AcceptReject);
        }
        public bool Attach(ControllerPort port = ControllerPort.PORT1)
        {
            SetCommPort(port);
            return controller.SetControllerConfiguration(ControllerConfigEnum.Ready);
        }
        /// <summary>
        /// Does not call SetCommPort, so it reads from whichever port the last write to
        /// PD_Controller.CommPORT selected.
        /// </summary>
        public List<LSADC_DataRead> ReadLSADCregisters(List<LSADC_Channel> cfgChannelList)
        {
            return controller.ReadLSADCregisters(cfgChannelList);
        }
        public void SetPDMMode(bool isVDMConfig, bool isEPRTest)
        {
            try
            {
                controller.SetPDMMode(isVDMConfig, isEPRTest);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, System.Reflection.MethodInfo.GetCurrentMethod().Name + ex?.ToString());
            }
        }

        /// <summary>
        /// This and SetVconnPowerSwitch go through the Gen2 controller regardless of application
        /// type.
        /// </summary>
        public bool  SetVconnSenseSwitch(int iChannel,ControllerPort port = ControllerPort.PORT1)
        {
            bool bResult = false;
            SetCommPort(port);

            bResult =  controllerGen2.SetVCONNSenseSwitch(iChannel);
            return bResult;
        }

        public bool SetVconnPowerSwitch(int iChannel, ControllerPort port = ControllerPort.PORT1)
        {
            bool bResult = false;
            SetCommPort(port);

            bResult = controllerGen2.SetVCONNPowerSwitch(iChannel);
           
            return bResult;
        }
        /// <summary>
        /// Sends VCONN voltage and current limits, with one flag per limit saying whether to apply
        /// it. An exception is logged and false is returned.
        /// </summary>
        public bool SetEloadVCONNLimit(uint minVoltLimit, uint maxVoltLimit, uint maxCurLimit, bool isSetMinVolt,bool isSetMaxVolt,bool isSetMaxCur,Error_Clear error_Clear, ControllerPort port = ControllerPort.PORT1)
        {
            bool iResult = false;
            try
            {
                SetCommPort(port);
                iResult = controllerGen2.SetEloadVCONNLimit(minVoltLimit, maxVoltLimit, maxCurLimit, isSetMinVolt, isSetMaxVolt, isSetMaxCur, error_Clear);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, System.Reflection.MethodInfo.GetCurrentMethod().Name + ex?.ToString());
            }
            return iResult;
        }
        /// <summary>
        /// Attaches Ra on CC2 by default, or on CC1 when isRaCC2 is false. Passing false for
        /// enableRa sends RaRemoved instead.
        /// </summary>
        public bool SetRaAssert(bool enableRa, bool isRaCC2 = true, ControllerPort controllerPort = ControllerPort.PORT1)
        {
            bool bResult = false;
            try
            {
                SetCommPort(controllerPort);
                if (enableRa)
                {
                    if (isRaCC2)
                    {
                        controller.SetControllerConfiguration(ControllerConfigEnum.Ra_Attched_CC2);
                    }
                    else
                    {
                        controller.SetControllerConfiguration(ControllerConfigEnum.Ra_Attched_CC1);
                    }
                }
                else
                {
                    controller.SetControllerConfiguration(ControllerConfigEnum.RaRemoved);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LocalLocationConsole, System.Reflection.MethodInfo.GetCurrentMethod().Name + ex?.ToString());
            }

            return bResult;
        }
        /// <summary>
        /// Sorts measurement channels into port A, port B and DP/DM lists. The cast keeps each
        /// enum's numeric value, so it relies on MeasurementChannel and LSADC_Channel sharing
        /// numbers. Channels with no case are skipped, and repeated channels are added again.
        /// </summary>
        private LSADC_Configuration GetConfiguredADChannels(List<MeasurementChannel> listMeasCh)
        {
            LSADC_Configuration configuration = new LSADC_Configuration();

            foreach (MeasurementChannel channel in listMeasCh)
            {
                switch (channel)
                {
                    case MeasurementChannel.VBUS:
                    case MeasurementChannel.ISM_P:
                    case MeasurementChannel.VCONN_2:
                    case MeasurementChannel.CC1:
                    case MeasurementChannel.CC2:
                    case MeasurementChannel.ISM_SRC:
                    configuration.PortA_Channels.Add((LSADC_Channel)channel); break;
                    case MeasurementChannel.ISM_Observer:
                    case MeasurementChannel.CC1_SNK:
                    case MeasurementChannel.CC2_SNK:
                    case MeasurementChannel.VCONN_1:
                    case MeasurementChannel.ISM_SNK:
                    case MeasurementChannel.VBUS_SNK:
                    configuration.PortB_Channels.Add((LSADC_Channel)channel); break;
                    // VBUS_SENSE is the only channel placed in two lists, port B and DP/DM.
                    case MeasurementChannel.VBUS_SENSE:
                    configuration.PortB_Channels.Add((LSADC_Channel)channel);
                    configuration.Dp_Dm_Channels.Add((LSADC_Channel)channel);
                    break;
                    case MeasurementChannel.DP: 
                    case MeasurementChannel.DM: 
                    configuration.Dp_Dm_Channels.Add((LSADC_Channel)channel); break;
                }
            }
            return configuration;
        }

        /// <summary>
        /// Writes the static port selector used by PD_Controller. A port other than PORT1 or PORT2
        /// leaves the previous selection in place.
        /// </summary>
        private void SetCommPort(ControllerPort port)
        {
            if (port == ControllerPort.PORT1)
            {
                PD_Controller.CommPORT = CommunicationPORT.PORT1;
            }
            if (port == ControllerPort.PORT2)
            {
                PD_Controller.CommPORT = CommunicationPORT.PORT2;
            }
        }

    }
}
