/*
 * Checks, for each PD mode entry in the capture, whether the DUT is already driving VBUS before
 * the Attach event on port A. PreConfigure lets the test run only for DFP or UFP devices whose VIF
 * has VCONN_PLUG_POWERED set to ON, and marks every other case Test_Not_Applicable. Configure
 * defers to the base class. Validate finds the Attach packet inside each entry's assertion packet
 * range and averages three channels over a short window before it. Only the VBUS average decides
 * the Warning or Pass verdict.
 */
namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    using System;

    using AppFrameWork;
    using TestCaseHelper;

    using USB_PDModule.USBPD_Rev2;
    using SelvaDex;

    internal class TC_11_2_1_VBUS_VCONN_before_Attach_Detection : DPAltModeTestCases
    {
        public TC_11_2_1_VBUS_VCONN_before_Attach_Detection(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper,
            PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        } // constructor
        /// <summary>
        /// Returns false, with no base setup done, whenever the test is not applicable. An
        /// exception is logged and also leaves the result false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bRetVal = false;
            try
            {
                //Get <VIFP1ConfigRd> for the requested elements.
                dynamic ConfigDynamicPortA = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_PLUG_POWERED) ?? Status.NA;
                // The VIF lookup is dynamic and may be null, so the ?? substitutes Status.NA
                // before the conversion. An absent element is therefore treated like any non-ON
                // value and reported as not applicable.
                Status ConfigPortA_VCONN = ConfigDynamicPortA;
                if (ModuleHelper.DUTType == USBPDDeviceType.DFP_Device || ModuleHelper.DUTType == USBPDDeviceType.UFP_Device)
                {
                    if (ConfigPortA_VCONN == Status.ON)
                    {
                        bRetVal = base.PreConfigure();
                    }
                    else
                    {
                        this.ObjTestResults.UpdateTestResult(TestResult.Test_Not_Applicable);
                        this.ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for when {0} set to {1}", USB_PD_Module_C2_Enums.VCONN_PLUG_POWERED.DeclaredName(), ConfigPortA_VCONN.DeclaredName()));
                    }
                }
                else
                {
                    this.ObjTestResults.UpdateTestResult(TestResult.Test_Not_Applicable);
                    this.ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for {0} type: {1}", OriginType.Plug.DeclaredName(), ModuleHelper.DUTType.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed after logging, so the caller sees only the false return
                // value.
                USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        } // override method

        public override bool Configure()
        {
            bool bRetVal = false;
            try
            {
                // Any exception from the base configuration is logged and reported as false, the
                // same as a failed configuration.
                bRetVal = base.Configure();
            }
            catch (Exception ex)
            {
                USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        } // override method

        /// <summary>
        /// Produces one child result per entry in DictPDModeIndex. Exceptions stop the loop, and
        /// the result is returned holding only the entries finished so far.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult objTstResult = new PDTestResult(this.GetType().Name, String.Empty);
            try
            {
                base.Validate();
                //Obtain the pd transaction dictionary from the validation helper
                var dictPdIndex = this.ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // The AMS list and packet list are read again on each pass, so every entry
                // searches the same port A capture, narrowed by its own start and stop indexes.
                for (int iPDIndex = 0; iPDIndex < dictPdIndex.Count; iPDIndex++)
                {
                    var lstAMS = this.ObjTstrUtil.StrmServ.GetAMSList_PortA; var lstPacketList = this.ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    var objChkDFPUFPUSBPortPwrCdPacket = new PDTestResult("VBUS/VCONN before Attach Detection check", string.Empty);
                    //Get the actual AMS start,stop indexes
                    int attachStInd = -1; int attachSpInd = -1;
                    // The AMS indexes are fetched, but only the packet indexes below bound the
                    // Attach search.
                    this.ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iPDIndex, out attachStInd, out attachSpInd, lstAMS);
                    //Get the actual protocol start,stop indexes
                    int packetStInd; int packetSpInd;
                    this.ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDIndex, out packetStInd, out packetSpInd, lstPacketList);
                    // Both bounds are exclusive. Find returns the first Attach whose global index
                    // lies strictly between packetStInd and packetSpInd.
                    var st_pktMsgAttach = lstPacketList.Find(x => x.msgType == MsgType.Attach && x.ActualGlobalIndex > packetStInd && x.ActualGlobalIndex < packetSpInd);
                    if (st_pktMsgAttach == null)
                    {
                        st_pktMsgAttach = new PDMessage();
                        // With no Attach in range, a placeholder message is built whose stop time
                        // comes from a fixed clock-tick lookup. Measurements are then taken
                        // relative to that time instead of a captured Attach.
                        var vClockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, 0, 30, 4, true);
                        var sTStopTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(vClockTick);
                        st_pktMsgAttach.dStopTime = sTStopTime;
                    }
                    // The window starts 0.04 before the Attach stop time and lasts 0.008. For a
                    // stop time of 2.000, the samples cover 1.960 to 1.968, so they lie wholly
                    // before the Attach.
                    double vBus_Offset = 0.04;
                    double vBus_DUTSupplyPower = 0.9;
                    if (st_pktMsgAttach != null)
                    {
                        double iAvgVal = 0; double PeakVal = 0;
                        // PeakVal and iAvgVal are shared out parameters across the three reads, so
                        // only the values from the last call remain in them.
                        double sinkAvgVBUS = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, st_pktMsgAttach.dStopTime - (vBus_Offset), 0.008, out PeakVal, out iAvgVal, true);
                        double sinkAvgVCONN = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)this.ObjCommonConfi.VconnChnl,
                            st_pktMsgAttach.dStopTime - (vBus_Offset), 0.008, out PeakVal, out iAvgVal, true);
                        double sinkAvgCC = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)this.ObjCommonConfi.CclinePDC,
                            st_pktMsgAttach.dStopTime - (vBus_Offset), 0.008, out PeakVal, out iAvgVal, true);
                        // The VCONN and CC averages are only written to this debug line and play
                        // no part in the verdict.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GlobalDebugInfo, $"VbusVolt:{sinkAvgVBUS}v VconnChnl:{sinkAvgVCONN}v and CClineVolt:{sinkAvgCC}v before {st_pktMsgAttach.ActualGlobalIndex}.");
                        // The comparison is strict. For example, 1.2 gives a Warning and 0.9
                        // exactly gives a Pass.
                        if (sinkAvgVBUS > vBus_DUTSupplyPower)
                        {
                            objChkDFPUFPUSBPortPwrCdPacket.UpdateTestResult(TestResult.Warning);
                            objChkDFPUFPUSBPortPwrCdPacket.UpdateTestDesc("DUT supplying power to VBUS before Attach.");
                        }
                        else
                        {
                            objChkDFPUFPUSBPortPwrCdPacket.UpdateTestResult(TestResult.Pass);
                        }

                        // Attaches the Attach packet (real or placeholder) to the check so the
                        // report shows where it was measured.
                        objChkDFPUFPUSBPortPwrCdPacket.MapPacketDetails(st_pktMsgAttach, objChkDFPUFPUSBPortPwrCdPacket);
                    }
                    else
                    {
                        objChkDFPUFPUSBPortPwrCdPacket.UpdateTestResult(TestResult.Fail);
                        objChkDFPUFPUSBPortPwrCdPacket.UpdateTestDesc("Could not capture expected message, verify capture and re-run if required.");
                    }

                    objTstResult.AddTest(objChkDFPUFPUSBPortPwrCdPacket);
                }
            }
            catch (Exception ex)
            {
                USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objTstResult;
        } // override method
    } // class
} // namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
