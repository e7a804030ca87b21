using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Reflection;
using USB_PDModule;
using BeltaRex;
using BeltaRex.C2Gen2;
using NorveVo;
using static BeltaRex.PD_Helper;

namespace IxneRio
{
    public partial class BrivatraC2Controller
    {
        /// <summary>
        /// Enables or Disables Extended Power Range(EPR) mode on the testing port as a source/provider. All default configuration mismatch alerts are checked internally. User has to ensure that they are not suppressed through external means.
        /// </summary>
        /// <example>
        /// <para>
        /// Command Sample
        /// </para>
        /// <code>
        /// c2.SetEPRMode(true);
        /// </code>
        /// </example>
        /// <param name="enableEPRMode">Enable or Disable EPR mode</param>
        public int SetEPRMode(bool enableEPRMode, ControllerPort port = ControllerPort.PORT_A)
        {
            // The licence check sits outside the try block, so a BrivatraLicenseException reaches the
            // caller instead of being logged and turned into a connection status.
            EnsureLicensed(C2_hardwareLicense.EPR);

            int retVal = 1;

            SetCommPort(port);
            try
            {
                m_C2ControllerC2Gen2.SendEPRMode(enableEPRMode);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }

            // The result reflects only the connection state after the attempt. A failure inside
            // SendEPRMode is logged but never returned.
            retVal = GetConnectionStatus();

            return retVal;
        }

        /// <summary>
        /// Examples of EPR_Source_Capabilities CLASS
        /// </summary>
        /// <example>
        /// <para>
        /// Command Samples
        /// </para>
        /// <code>
        /// c2.Set_EPR_SourceCap_Configuration(new EPR_Source_Capabilities());
        ///c2.Set_EPR_SourceCap_Configuration_Ext_Optional(noOfPdo: 1, PDOSupply_Type: 0, MaxVNominal: 48, IsMaxPowerConfig: true, MaxVOperational: 48, MaxPowerCurrent: 5, MinVOperational: 15);
        /// </code>
        /// </example>
        /// <param name="sourceCapabilityObj">source Capability Obj</param>
        public int Set_EPR_SourceCap_Configuration(SourceCapability sourceCapabilityObj,ControllerPort port = ControllerPort.PORT_A)
        {
            EnsureLicensed(C2_hardwareLicense.EPR);
            SetCommPort(port);
            try
            {
                // The enable flag is always true here, so this method cannot disable the EPR
                // source configuration.
                m_C2ControllerC2Gen2.EPRSourceConfiguration(true, sourceCapabilityObj);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return this.GetConnectionStatus();
        }

        /// <summary>
        /// Configures the test system as an EPR request for PDM mode
        /// </summary>
        /// <example>
        /// <para>
        /// Command Sample
        /// </para>
        /// <code>
        /// c2.Set_EPR_Request_Configuration(rqMsgObj, 1);
        /// </code>
        /// </example>
        /// <param name="requestMessageObj">request Message Obj</param>
        public int Set_EPR_Request_Configuration(RequestMessage requestMessageObj, byte PDONumber, ControllerPort port = ControllerPort.PORT_A)
        {
            EnsureLicensed(C2_hardwareLicense.EPR);

            SetCommPort(port);
            try
            {
                // The selected PDO number and request object are programmed as a
                // REQUEST_PROGRAMMING configuration, with enable set to true.
                m_C2ControllerC2Gen2.EPRRequestMessage(EPRReqConfiguration.REQUEST_PROGRAMMING, true, PDONumber, requestMessageObj);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return this.GetConnectionStatus();
        }

        /// <summary>
        /// Enables or disables EPR SourceOnOnly bit,ErrRecovery through Cable Reset and ErrRecovery through Soft Reset bit,
        /// EPR operational PDO configuration by provider
        /// </summary>
        /// /// <example>
        /// <para>
        /// Command Sample
        /// </para>
        /// <code>
        /// c2.SetEPRActionConfiguration(new EPRConfig(sendSourceOnlyAvl: true, sendErrRecThruCblRst: true, sendErrRecThruSftRst: true, configHwOperational: true, configHwOperationalAlert: true, sleepAfterProgFail: true));
        /// </code>
        /// </example>
        public int SetEPRActionConfiguration(EPRConfig eprConfig, ControllerPort port = ControllerPort.PORT_A)
        {
            EnsureLicensed(C2_hardwareLicense.EPR);
            SetCommPort(port);
            try
            {
                // The configuration is always applied with enable set to true, for the port that
                // SetCommPort selected.
                m_C2ControllerC2Gen2.EPRConfiguration(eprConfig, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name+ex, DebLogIdentifier.NONE);
            }
            return GetConnectionStatus();
        }

        /// <summary>
        /// Custom helper for PDM Mode; extraneously calls SetPDMMode and SetEPRActionConfiguration;
        /// </summary>
        /// <param name="isCCLineFlip">When true, nothing is configured</param>
        public void SetEPRPDMMode(bool isCCLineFlip)
        {
            // The licence is checked before isCCLineFlip is looked at, so even a call that
            // configures nothing needs an EPR licence.
            EnsureLicensed(C2_hardwareLicense.EPR);

            try
            {
                if (!isCCLineFlip)
                {
                    m_C2Controller.SetPDMMode(true);
                    // This nested call checks the licence again and always targets PORT_A.
                    SetEPRActionConfiguration(EPRConfig.configHwEPRStateMC, ControllerPort.PORT_A);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
        }

        public void SendRequestMsgwithMaxCurrent()
        {
            try
            {
                // The request is built from fixed constructor values, with the giveback and
                // capability-mismatch flags taken from the PORT_A module settings.
                Configure_PDC cfgRequestMsg = new Configure_PDC(1, 3.0, 3.0, 5.0);
                cfgRequestMsg.setGivebackflag = USB_PDModule.ModuleHelper.TBT_EnableGivebackflagPortA;
                cfgRequestMsg.setCapMismatchbit = USB_PDModule.ModuleHelper.TBT_EnableCapMismatchPortA;
                // Fixed and variable PDOs are programmed with a maximum and an operating current.
                // APDO (PPS) requests take a voltage and an operating current instead.
                if (!cfgRequestMsg.IsAPDO_Req)
                    m_C2Controller.RequestPacketSetting(USbRegCode.RQ_PGM, cfgRequestMsg.PDOIndex, cfgRequestMsg.MaxCurrent,
                                                    cfgRequestMsg.OperCurrent, cfgRequestMsg.setGivebackflag,
                                        cfgRequestMsg.setCapMismatchbit,
                                        cfgRequestMsg.SetUnchunkedExtnSupp, false,
                                        Request_Cfg_Type.PD_RQHWPGM, true);
                else
                    m_C2Controller.RequestPacketSetting_PPS(USbRegCode.RQ_PGM, cfgRequestMsg.PDOIndex, cfgRequestMsg.dVoltage,
                                                cfgRequestMsg.OperCurrent,
                                               cfgRequestMsg.setCapMismatchbit,
                                               cfgRequestMsg.SetUnchunkedExtnSupp, default(Request_Cfg_Type), true, 1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
        }


        /// <summary>
        /// Examples of EPR_Sink_Capabilities CLASS
        /// </summary>
        /// <example>
        /// <para>
        /// Command Samples
        /// </para>
        /// <code>
        /// c2.Set_EPR_SinkCap_Configuration(new EPR_Sink_Capabilities());
        /// c2.Set_EPR_SinkCap_Configuration_Ext_Optional(FRSsupport: 0, isMaxPowerConfig: true, MaxVNominal: 48, MaxVOperational: 48, MaxPowerCurrent: 5, MinVOperational: 15);
        /// </code>
        /// </example>
        /// <param name="sinkCapabilityObj">Sink Capability Class</param>
        public int Set_EPR_SinkCap_Configuration(SinkCapability sinkCapabilityObj, ControllerPort port = ControllerPort.PORT_A)
        {
            EnsureLicensed(C2_hardwareLicense.EPR);
            SetCommPort(port);
            try
            {
                // The enable flag is always true here, as in Set_EPR_SourceCap_Configuration.
                m_C2ControllerC2Gen2.EPRSinkConfiguration(true, sinkCapabilityObj);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return this.GetConnectionStatus();
        }

        /// <summary>
        /// Configure the tester to send EPR Unchunked request configuration
        /// </summary>
        /// <example>
        /// <para>
        /// Command Sample
        /// </para>
        /// <code>
        /// c2.Set_EPR_Unchunked_Request_Configuration(true);
        /// </code>
        /// </example>
        /// <param name="isUnchunked">true if Unchunked</param>
        /// <returns>Result</returns>
        public bool Set_EPR_Unchunked_Request_Configuration(bool isUnchunked = true)
        {
            // False is returned both when the controller reports failure and when an exception
            // occurs.
            bool result = false;
            try
            {
                result = m_C2Controller.Send_EPR_Unchunked_Request_Configuration(isUnchunked);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return result;
        }

        /// <summary>
        /// Configure the tester to send EPR Mode Exit
        /// </summary>
        /// <example>
        /// <para>
        /// Command Sample
        /// </para>
        /// <code>
        /// c2.Set_EPR_Mode_Exit_Configuration();
        /// </code>
        /// </example>
        /// <returns>Result</returns>
        public bool Set_EPR_Mode_Exit_Configuration()
        {
            bool result = false;
            try
            {
                result = m_C2Controller.Send_EPR_Mode_Exit_Configuration();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return result;
        }

        /// <summary>
        /// Configure the tester to send SOP' Discover Identity
        /// </summary>
        /// <example>
        /// <para>
        /// Command Sample
        /// </para>
        /// <code>
        /// c2.Set_SOP_Prime_DiscovID_Configuration(true);
        /// </code>
        /// </example>
        /// <param name="isSendSOPPrimeDiscId">true to send SOP' Discover Identity</param>
        /// <returns>Result</returns>
        public bool Set_SOP_Prime_DiscovID_Configuration(bool isSendSOPPrimeDiscId)
        {
            bool result = false;
            try
            {
                result = m_C2Controller.Send_SOP_Prime_DiscovID_Configuration(isSendSOPPrimeDiscId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return result;
        }

        /// <summary>
        /// Configure the tester to send EPR PPS Eload Configuration
        /// </summary>
        /// <example>
        /// <para>
        /// Command Sample
        /// </para>
        /// <code>
        /// C2Controller_.Set_EPR_PPS_Eload_Configuration((byte)PPSELOADCFG.ISSUE_SOFT_RESET_AFTER_FIRST_EPR_AMS);
        /// </code>
        /// </example>
        /// <param name="ppsEloadCfg">PPSELOADCFG</param>
        /// <returns>Result</returns>
        public bool Set_EPR_PPS_Eload_Configuration(byte ppsEloadCfg)
        {
            bool result = false;
            try
            {
                // The test flag is set only for the four soft-reset and cable-reset values. NONE
                // and any unknown byte clear it.
                switch (ppsEloadCfg)
                {
                    case (byte)PPSELOADCFG.NONE:
                        result = m_C2Controller.Send_EPR_TestFlag(false);
                        break;
                    case (byte)PPSELOADCFG.ISSUE_SOFT_RESET_AFTER_FIRST_EPR_AMS:
                    case (byte)PPSELOADCFG.ISSUE_SOFT_RESET_AFTER_SECOND_EPR_AMS:
                    case (byte)PPSELOADCFG.ISSUE_CABLE_RESET_AFTER_FIRST_EPR_AMS:
                    case (byte)PPSELOADCFG.ISSUE_CABLE_RESET_AFTER_SECOND_EPR_AMS:
                        result = m_C2Controller.Send_EPR_TestFlag(true);
                        break;
                    default:
                        result = m_C2Controller.Send_EPR_TestFlag(false);
                        break;
                }
                // The method's return value is the result of this call alone, so the outcome of
                // setting the test flag is not reported.
                result = m_C2Controller.Send_EPR_PPS_Eload_Configuration(ppsEloadCfg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return result;
        }

        /// <summary>
        /// Send an EPR message
        /// </summary>
        /// <example>
        /// <para>
        /// Command Sample  
        /// </para>
        /// <code>
        /// C2Controller_.SendEPRRequestMessage(message);
        /// </code>
        /// </example>
        /// <param name="msg">EPR request message</param>
        public int SendEPRRequestMessage(RequestMessage msg, ControllerPort port = ControllerPort.PORT_A, bool isSWConfig = false)
        {
            EnsureLicensed(C2_hardwareLicense.EPR);
            int retVal = 1;
            try
            {
                SetCommPort(port);
                USbRegCode RegCode = USbRegCode.RQ_EXT;
                // The header is built for an EPR_Request from a source role with a data-object
                // count of 2, because the request data object is followed by the copied PDO.
                List<byte> MsgHeader = UsbPDHelper.GetPktHeader(MsgType.EPR_Request, Port_Power_Role.SRC, PD_PORT_Type.USB_C, false, 2, pdSpecRev);
                List<byte> msgBuffer = UsbPDHelper.ConvertUNITtoBYTE(msg.GetByteData());
                List<byte> writeBuffer = new List<byte>();
                // The write buffer is a single leading zero byte, then the two header bytes, then
                // the payload bytes. The leading zero is part of the frame layout that WriteReg
                // receives.
                writeBuffer.Add(0);
                writeBuffer.Add(MsgHeader[0]);
                writeBuffer.Add(MsgHeader[1]);
                writeBuffer.AddRange(msgBuffer);
                // In software-config mode the header and payload are also stored as the EPR
                // request configuration before the same frame is written.
                if(isSWConfig)
                {
                    m_C2Controller.Send_EPR_Request_Configuration(1, false, 1, MsgHeader, msgBuffer);
                }
                // The frame goes to the runtime register code and device address held by this
                // instance, not to the RQ_EXT code held in RegCode.
                m_C2Controller.WriteReg(this.RegCodeRuntime, this.DevAddress, writeBuffer.ToArray(), writeBuffer.Count, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            retVal = GetConnectionStatus();
            return retVal;
        }
        /// <summary>
        /// Sends an EPR Request for the given PDO index of the EPR source capabilities.
        /// </summary>
        /// <example>
        /// <para>
        /// Command Sample
        /// </para>
        /// <code>
        /// C2Controller_.Send_EPRRequest(EPRSrcCap, 0);
        /// </code>
        /// </example>
        /// <param name="EPRSrcCap">PDM Source Capabilities</param>
        /// <param name="pdoIndex">Index of Required PDO</param>
        public bool Send_EPRRequest(PDMessage EPRSrcCap, int pdoIndex)
        {
            EnsureLicensed(C2_hardwareLicense.EPR);
            bool retVal = false;
            try
            {
                // pdoIndex is zero-based, and an out-of-range value throws inside the try
                // block, so the method returns false. The PDO number sent is pdoIndex + 1, so index 0
                // requests PDO 1.
                PDOElement dPS = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.VOLTAGE, "");
                PDOElement MaxCurrent = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.MAX_CURRENT, "");
                PDOElement MaxPower = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.MAX_POWER, "");
                PDOElement OpCurrent = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.MAX_CURRENT, "");
                PDOElement OpPower = EPRSrcCap.PdoList[pdoIndex].GetPDOElement(PDOEnum.OPERATING_POWER, "");

                uint PDONo = (uint)(pdoIndex + 1);

                PowerSupplyType supplyType = UsbPDHelper.GetSupplyType(dPS.ParamValue);
                RequestMessage msg = new RequestMessage(true);
                // Only fixed-supply PDOs are requested. Any other supply type falls through and
                // returns false without sending anything.
                if (supplyType == PowerSupplyType.FixedSupply)
                {
                    // A fixed PDO whose maximum power is below 1.0 is rejected without sending.
                    if (MaxPower.DecValue < 1.0)
                    {
                        return false;
                    }
                    else
                    {
                        msg.AddFixedVariableRequestDataObj(OpCurrent.ParamValue, MaxCurrent.ParamValue, PDONo, false, false, false, false, false, true);
                        // The raw source PDO is appended after the request data object, as an EPR
                        // request carries a copy of the PDO it selects.
                        msg.m_ReqMsgPowerDataObject.Add(EPRSrcCap.PdoList[pdoIndex].PdoRawData);
                        // The connection status returned by SendEPRRequestMessage is discarded.
                        // True here means only that the message was built and handed off.
                        SendEPRRequestMessage(msg, ControllerPort.PORT_A, true);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return retVal;
        }

        public bool SendEPRExitMessage()
        {
            bool retVal = false;
            try
            {
                byte targetaddress = 0x00;
                // This is a fixed byte frame written directly to the RQ_EXT register at address
                // zero, with no port selection and no licence check.
                List<byte> dataBytes = new List<byte>() { 0x00, 0x8a, 0x10, 0x00, 0x00, 0x00, 0x05 };
                retVal = m_C2Controller.WriteReg((byte)USbRegCode.RQ_EXT, targetaddress, dataBytes.ToArray(), dataBytes.Count, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return retVal;
        }

        public int SendEPRModemsg(EPR_Mode_Message msg, ControllerPort port = ControllerPort.PORT_A)
        {
            EnsureLicensed(C2_hardwareLicense.EPR);
            int retVal = 1;
            try
            {
                SetCommPort(port);
                // The EPR_Mode header uses a data-object count of 1 and follows the same zero,
                // header, payload framing as SendEPRRequestMessage.
                List<byte> MsgHeader = UsbPDHelper.GetPktHeader(MsgType.EPR_Mode, Port_Power_Role.SRC, PD_PORT_Type.USB_C, false, 1, pdSpecRev);
                List<byte> msgBuffer = UsbPDHelper.ConvertUNITtoBYTE(msg.GetByteData());
                List<byte> writeBuffer = new List<byte>();
                writeBuffer.Add(0);
                writeBuffer.Add(MsgHeader[0]);
                writeBuffer.Add(MsgHeader[1]);
                writeBuffer.AddRange(msgBuffer);
                m_C2Controller.WriteReg(this.RegCodeRuntime, this.DevAddress, writeBuffer.ToArray(), writeBuffer.Count, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            retVal = GetConnectionStatus();
            return retVal;
        }

        public int SetTesterUnChkExdMsgSupport(int iSupported, bool bClearConfig, bool IsAppCtrl)
        {
            int retVal = 1;
            try
            {
                m_C2Controller.SetTesterUnChkExdMsgSupport(iSupported, bClearConfig, IsAppCtrl);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            finally
            {
                // The status is read in finally, so it is returned even when the controller call
                // throws.
                retVal = GetConnectionStatus();
            }
            return retVal;
        }

        /// <summary>
        /// Check if the connected C2 tester has the hardware license for a product feature.
        /// Returns true when the licence check does not apply (multi-controller VDPWR mode)
        /// and false when the tester has not been initialised.
        /// </summary>
        public bool IsFeatureLicensed(C2_hardwareLicense feature)
        {
            bool result = false;

            try
            {
                // This returns true without consulting licence data in multi-controller VDPWR
                // mode, matching the way EnsureLicensed behaves there.
                if (!IsLicenseCheckApplicable())
                    return true;

                // An uninitialised tester reports "not licensed" rather than throwing, unlike
                // EnsureLicensed.
                if (string.IsNullOrEmpty(this.m_C2SerialNumber))
                    return false;

                // Any exception leaves the result false, so read failures look the same as "not
                // licensed".
                result = UsbPDHelper.LicenseInfo.GetLicenseStatus(feature);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }

            return result;
        }

        /// <summary>
        /// Returns the underlying LicenseType (Valid / Expired / Unlicensed / HardCoded...)
        /// for a C2-test-system product feature. Returns LicenseType.Unlicensed if the
        /// status cannot be read.
        /// </summary>
        public LicenseType GetFeatureLicenseStatus(C2_hardwareLicense feature)
        {
            // Unlicensed is the value returned when the lookup throws.
            LicenseType retVal = LicenseType.Unlicensed;

            try
            {
                retVal = UsbPDHelper.LicenseInfo.GetLicenseMod(feature).licType;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }

            return retVal;
        }

        /// <summary>
        /// True when the licence gate should be enforced, i.e. the tester is not being
        /// driven in multi-controller VDPWR mode.
        ///
        /// Prefers FWAppObj.FWHost.IsMultiControllerMode_VDPWR if the host is set;
        /// otherwise falls back to MultiControllerModeVDPWR.
        /// </summary>
        private static bool IsLicenseCheckApplicable()
        {
            try
            {
                // When a host object exists its flag takes precedence and MultiControllerModeVDPWR
                // is not consulted at all.
                if (FWAppObj.FWHost != null)
                    return !FWAppObj.FWHost.IsMultiControllerMode_VDPWR;

                // This fallback applies only when no host object exists.
                return !MultiControllerModeVDPWR;
            }
            catch (Exception)
            {
                // On any unexpected exception leave the gate fully enforced.
                return true;
            }
        }

        /// <summary>
        /// Resolves the human-readable name of a C2 test-system licence feature for
        /// use in this class's exception messages. In VDPWR read mode the description
        /// of the mapped VDPWR_hardwareLicense value is preferred.
        /// </summary>
        private static string SafeGetFeatureName(C2_hardwareLicense feature)
        {
            try
            {
                // The VDPWR-specific name is used only in VDPWR read mode and only when the
                // feature has an entry in VdpwrLicenseMap. Otherwise the C2 feature's own
                // description is used.
                if (FWAppObj.FWHost != null
                    && FWAppObj.FWHost.AppReadmode == AppRegReadMode.VDPWR)
                {
                    VDPWR_hardwareLicense mapped;
                    if (VdpwrLicenseMap.TryGetValue(feature, out mapped))
                    {
                        return SafeGetEnumDescription(mapped);
                    }
                }
            }
            catch (Exception)
            {
                // Fall through to the Controller-feature description below.
            }

            return SafeGetEnumDescription(feature);
        }

        /// <summary>
        /// Maps a LicenseType to a sentence the throwing code can use directly
        /// (e.g. "No valid licence" / "The licence has expired" / "Invalid licence data").
        /// </summary>
        private static string DescribeLicenseState(LicenseType status)
        {
            string label = SafeGetEnumDescription(status);
            // An empty description falls back to the enum member name.
            if (string.IsNullOrEmpty(label))
            {
                return status.DeclaredName();
            }

            // A label that already mentions a licence, such as "No valid licence", is returned
            // unchanged. Any other label is prefixed with "License " so the sentence still reads
            // correctly.
            if (label.IndexOf("licen", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return label;
            }

            return "License " + label;
        }

        /// <summary>
        /// Safe enum Description lookup - falls back to the enum name string so a
        /// missing [Description] never breaks a message.
        /// </summary>
        internal static string SafeGetEnumDescription(System.Enum value)
        {
            try
            {
                string desc = EnumHelper.GetEnumDescription(value);
                // This never returns an empty string or throws, so licence error messages always
                // contain some name.
                return string.IsNullOrEmpty(desc) ? value.DeclaredName() : desc;
            }
            catch (Exception)
            {
                return value.DeclaredName();
            }
        }

        /// <summary>
        /// Reads the controller's FRAM permanent + runtime license masks and returns
        /// true if the supplied feature bit is currently set. Used by EnsureLicensed
        /// to distinguish the "licence was previously present" path from the "never
        /// licensed" path.
        /// </summary>
        private static bool WasFeatureEverGranted(C2_hardwareLicense feature)
        {
            try
            {
                long permanent = PD_Helper.BoardCaliData.Systemdata.License;
                long runtime = PD_Helper.BoardCaliData.Systemdata.TEMP_LICENSE;
                // The two masks are ORed before testing, so a bit granted in either one counts.
                // The test requires every bit of the feature value to be set, not just one. For
                // example, with permanent 0b0100, runtime 0b0001 and feature 0b0101, the OR is
                // 0b0101 and the result is true.
                return ((permanent | runtime) & (long)feature) == (long)feature;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.APPLICATION,
                    "EnsureLicensed - could not read FRAM licence masks" + ex,
                    DebLogIdentifier.NONE);
                // A failed read of the masks reports "never granted", so EnsureLicensed then
                // refuses with Unlicensed rather than Expired.
                return false;
            }
        }

        /// <summary>
        /// Throws BrivatraLicenseException if the C2 test system associated with this
        /// instance does not hold a currently-enabled licence for the requested
        /// C2 test-system product feature. When IsLicenseCheckApplicable returns
        /// false the call is a no-op.
        /// The thrown exception's reason distinguishes "not initialised", "never
        /// licensed" and "licence expired".
        /// </summary>
        private void EnsureLicensed(
            C2_hardwareLicense feature,
            [System.Runtime.CompilerServices.CallerMemberName] string apiName = "")
        {
            // In multi-controller VDPWR mode the gate does nothing and every licensed API runs
            // unchecked, including on a tester that was never initialised.
            if (!IsLicenseCheckApplicable())
                return;

            string featureName = SafeGetFeatureName(feature);

            // The serial number is checked before the licence lookup. An instance that was never
            // initialised therefore gets the NotInitialized reason instead of a misleading
            // Unlicensed or Expired one.
            if (string.IsNullOrEmpty(m_C2SerialNumber))
            {
                string message = string.Format(
                    "{0} requires the '{1}' licence, but the tester has not been initialised. " +
                    "Call Initialize(<ipAddress>) and confirm it returns 0 before calling {0}.",
                    apiName, featureName);
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.APPLICATION, message, DebLogIdentifier.NONE);
                // The message is written to the debug log before the throw, so a refusal is
                // recorded even when the caller swallows the exception.
                throw new BrivatraLicenseException(
                    feature,
                    featureName,
                    LicenseType.Unlicensed,
                    LicenseRefusalReason.NotInitialized,
                    apiName,
                    message);
            }

            // The only early success path is a positive licence status. Every other outcome
            // reaches the throw below, so callers never continue past a refused licence.
            bool hasLicense = UsbPDHelper.LicenseInfo.GetLicenseStatus(feature);
            if (hasLicense)
                return;

            LicenseType status = GetFeatureLicenseStatus(feature);
            // Expired versus Unlicensed is decided from the stored permanent and runtime masks
            // rather than from the LicenseType. A feature bit still set in either mask while
            // GetLicenseStatus reports no licence is treated as a licence that lapsed. A bit set
            // in neither mask means the feature was never licensed.
            LicenseRefusalReason reason = WasFeatureEverGranted(feature)
                ? LicenseRefusalReason.Expired
                : LicenseRefusalReason.Unlicensed;

            // The message names the calling API through CallerMemberName, so a caller that passes
            // apiName explicitly changes what the user sees. Example: "SetEPRMode requires the 'X'
            // licence. The licence has expired (tester 123)."
            string exceptionMessage = string.Format(
                "{0} requires the '{1}' licence. {2} (tester {3}).",
                apiName, featureName, DescribeLicenseState(status), m_C2SerialNumber);

            FWAppObj.FWHost.WriteToDebugLogger(
                DebugModeType.APPLICATION,
                exceptionMessage,
                DebLogIdentifier.NONE);

            throw new BrivatraLicenseException(feature, featureName, status, reason, apiName, exceptionMessage);
        }

        /// <summary>
        /// Configures the Eload of the Controller
        /// </summary>
        /// <param name="maxCurrentInAmps">max current in amps. Max Range: 0.0 <= maxCurrentInAmps <= 5.0</param>
        /// <param name="eloadChannel">EloadChannel.Channel1/EloadChannel.Channel2</param>
        /// <param name="state">Disable/Enable</param>
        /// <param name="vCONNLoading">Default OFF</param>
        /// <returns></returns>
        public int ConfigureEload(double maxCurrentInAmps, EloadChannel eloadChannel, SwitchState state, VCONNLoading vCONNLoading = VCONNLoading.DISABLE, ControllerPort pORT = ControllerPort.PORT_A)
        {
            // -1 is returned only when an exception occurs before ConfigEload gives a result.
            int retVal = -1;

            try
            {
                this.SetCommPort(pORT);
                int converted_EloadChannel = (int)eloadChannel;
                // On PORT_B the channel number is shifted up by 2, so both ports share one
                // numbering space for load channels.
                if (pORT == ControllerPort.PORT_B)
                    converted_EloadChannel = (int)eloadChannel + 2;
                bool state_inbool = false;
                if (state == SwitchState.Enable)
                    state_inbool = true;
                // The load percentage is always 100, and instant over-current protection is always
                // enabled.
                retVal = m_C2Controller.ConfigEload(converted_EloadChannel, maxCurrentInAmps, state_inbool, 0, false, LoadPecentage: 100, vCONNLoading: vCONNLoading, doInstantOCP: true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return retVal;
        }
        /// <summary>
        /// Configures the Eload of the Controller
        /// </summary>
        /// <param name="maxCurrentInAmps">max current in amps. Max Range: 0.0 <= maxCurrentInAmps <= 5.0</param>
        /// <param name="eloadChannel">EloadChannel.Channel1/EloadChannel.Channel2</param>
        /// <param name="state">Disable/Enable</param>
        /// <param name="vCONNLoading">Default OFF</param>
        /// <returns></returns>
        public int ConfigureEloadinGroup(double maxCurrentInAmps, EloadChannel eloadChannel, SwitchState state, VCONNLoading vCONNLoading = VCONNLoading.DISABLE, ControllerPort pORT = ControllerPort.PORT_A,SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            int retVal = -1;
            try
            {
                // Tester communication is turned off before configuring, so ConfigEload fills
                // m_databuffer_PDC instead of writing to the tester. That buffer is then queued as
                // one message in fwMsgGroup.
                m_C2Controller.IsTesterCommEn = false;
                FwMsgCfg msgCfg = new FwMsgCfg(false, false, sopType, true);
                this.SetCommPort(pORT);
                int converted_EloadChannel = (int)eloadChannel;
                if (pORT == ControllerPort.PORT_B)
                    converted_EloadChannel = (int)eloadChannel + 2;
                bool state_inbool = false;
                if (state == SwitchState.Enable)
                    state_inbool = true;
                retVal = m_C2Controller.ConfigEload(converted_EloadChannel, maxCurrentInAmps, state_inbool, 0, false, LoadPecentage: 100, vCONNLoading: vCONNLoading, doInstantOCP: true);
                // This copies whatever ConfigEload left in the shared buffer, so nothing may run
                // between ConfigEload and this line that would overwrite it.
                msgCfg.MsgHdrPld.AddRange(m_C2Controller.m_databuffer_PDC);
                fwMsgGroup.msgList.Add(msgCfg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return retVal;
        }
        /// <summary>
        /// Sets the load of Controller to some Voltage and Max Current
        /// </summary>
        /// <param name="voltageInVolts">voltage in volts. Default is 0.0</param>
        /// <param name="maxCurrentInAmps">max current in amps. Max Range: 0.0 <= maxCurrentInAmps <= 5.0</param>
        /// <param name="channel">EloadChannel.Channel1/EloadChannel.Channel2</param>
        /// <param name="state">Disable/Enable</param>
        /// <returns></returns>
        public int SetEloadCurrent(
            double voltageInVolts,
            double maxCurrentInAmps,
            SwitchState state,
            EloadChannel channel, ControllerPort port = ControllerPort.PORT_A, bool isEPRModel = false
            )
        {
            int retVal = 1;
            try
            {
                this.SetCommPort(port);
                bool state_inbool = false;
                if (state == SwitchState.Enable)
                    state_inbool = true;
                int eloadConfig = (int)channel;
                // PORT_B uses fixed channel codes 4 and 8 here, rather than the plus-2 offset used
                // by ConfigureEload.
                if (port == ControllerPort.PORT_B)
                {
                    if (channel == EloadChannel.Channel1)
                    {
                        eloadConfig = 4;
                    }
                    else
                    {
                        eloadConfig = 8;
                    }
                }
                // The voltageInVolts argument is not passed on. Only the current, the channel and
                // the state reach ConfigEload.
                m_C2Controller.ConfigEload(eloadConfig, maxCurrentInAmps, state_inbool, 0, false, 100, VCONNLoading.DISABLE, true);
                retVal = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return retVal;
        }

        /// <summary>
        /// Applies the given Load Start_Amps, Stop_Amps, StepCurrent_Milliamps, StepInterval_mSec, LoadMode, VoltageDropMin_mV
        /// </summary>
        /// <param name="LoadStart_Amps">loadStart_Amps</param>
        /// <param name="LoadStop_Amps">loadStop_Amps</param>
        /// <param name="LoadStep_MilliAmps">loadStep_Milliamps</param>
        /// <param name="StepIntervalMilliSec">stepInterval_mSec</param>
        /// <param name="LoadMode">LoadMode</param>
        /// <param name="LoadStopCondition_VoltageDropMin_Volts">VoltageDropMin_mV</param>
        /// <param name="port">Port</param>
        /// <returns></returns>
        public int SetEloadCurrentRange(double LoadStart_Amps, double LoadStop_Amps, int LoadStep_MilliAmps,
            int StepIntervalMilliSec, EloadMode LoadMode, double LoadStopCondition_VoltageDropMin_Volts,
            EloadChannel channel,
            ControllerPort port = ControllerPort.PORT_A)
        {
            int retVal = 1;
            try
            {
                this.SetCommPort(port);
                int eloadConfig = (int)channel;
                if (port == ControllerPort.PORT_B)
                    eloadConfig = (int)channel + 2;
                bool isChannel1 = false;
                if (channel == EloadChannel.Channel2)
                    isChannel1 = true;
                // Amps and volts are scaled to milliamps and millivolts for the controller. For
                // example, 1.5 A becomes 1500 mA and 0.25 V becomes 250 mV.
                double dLoadStart_mA = LoadStart_Amps * 1000;
                double dLoadStop_mA = LoadStop_Amps * 1000;
                double dLoadStopCondition_Voltage_mV = LoadStopCondition_VoltageDropMin_Volts * 1000;

                m_C2Controller.ModerateLoadBeingApplied(dLoadStart_mA, LoadStep_MilliAmps, dLoadStop_mA, dLoadStopCondition_Voltage_mV, StepIntervalMilliSec, LoadMode, 0, isChannel1, 0, 0, 250);
                retVal = GetConnectionStatus();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return retVal;
        }

        public int SetEloadState(EloadChannel channel, SwitchState state, ControllerPort port = ControllerPort.PORT_A)
        {
            int retVal = 1;
            try
            {
                this.SetCommPort(port);
                // A zero voltage and current are passed, so only the on or off state is changed.
                retVal = SetEloadCurrent(0, 0, state, channel, port);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.APPLICATION, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return retVal;
        }

        /// <summary>
        /// Switching ON/OFF the Vbus SSrelay
        /// </summary>
        /// <param name="state"></param>
        public int SetVbusSwitch(SwitchState state)
        {
            return 0;
        }
    }
}
