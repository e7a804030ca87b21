/*
 * Runs the two power-role-swap protocol checks against the device under test, each as a two-phase
 * exchange. Each phase loads capabilities built from the device's VIF model into the tester and
 * arms a PR_Swap data message that is polled forever on CC1 with a TxTimer of 300. It then applies
 * the AUTO_ROLE_REV_CABLE controller setting, waits, collects the captured messages and hands them
 * to Validate_PR_Swap with an expectation read from the VIF. When that validation reports the swap
 * as rejected, the sequence repeats with the tester's power role reversed, and its outcome is
 * attached to testInfo as a named child test. The PC method starts with the tester as source; the
 * CP method starts with it as sink.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestCaseHelper;
using BeltaRex;
using SelvaDex;
using USB_PDModule;

namespace USB_PDModule
{
  public partial class PD2_CTS_Factory_C2
  {
    /// <summary>
    /// Starts with the tester offering source capabilities and expects the device to act on the
    /// PR_Swap as Status_PR_Swap in the VIF says. Only if the swap is reported rejected does a
    /// second phase run with sink capabilities, recorded as child test BMC_PROT_SEQ_SWAP_REJ_2.
    /// </summary>
    public bool ProtocolTest_PT_13_12_9_BMC_PROT_SEQ_PRSWAP_PC(PDTestResult testInfo)
    {
      bool flag = false;
      try
      {
        List<PowerProfile> capabilities = new List<PowerProfile>();
        PowerProfile powerProfile = new PowerProfile(5.0, 0.1, true, PowerSupplyType.Dependent, 0, ProgrammablePowerSupplyType.SPR, 0.0);
        int pdoCount = 0;
        VIFComponentModel componentModelCts1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
        if (componentModelCts1 != null)
        {
          // The tester's source offer is built from the device's own sink PDOs, one profile per
          // qualifying entry, in dictionary enumeration order.
          Dictionary<int, VIFComplexType> sinkPdos = componentModelCts1.SinkPDOs;
          pdoCount = sinkPdos.Count;
          foreach (KeyValuePair<int, VIFComplexType> keyValuePair in sinkPdos)
          {
            PowerSupplyType? nullable = keyValuePair.Value.GetVifElement(USB_PD_Module_C2_Enums.isSinkFixed);
            // Entries whose isSinkFixed value is missing or differs from Dependent are skipped. If
            // none qualify, the offer passed to SetSourceCapabilities is an empty list.
            if (nullable.HasValue && nullable.GetValueOrDefault() == PowerSupplyType.Dependent)
            {
              VIFElementClass vifElement1 = keyValuePair.Value.GetVifElement(USB_PD_Module_C2_Enums.maxVoltageInmV);
              VIFElementClass vifElement2 = keyValuePair.Value.GetVifElement(USB_PD_Module_C2_Enums.maxCurrentInmA);
              // Both the voltage and current elements must exist; each DecodedVal is cast to
              // double and used directly as the profile's two leading values.
              if (vifElement1 != null & vifElement2 != null)
              {
                powerProfile = new PowerProfile((double) vifElement1.DecodedVal, (double) vifElement2.DecodedVal, true, PowerSupplyType.Dependent, 0, ProgrammablePowerSupplyType.SPR, 0.0);
                capabilities.Add(powerProfile);
                if (pdoCount == 0)
                {
                  capabilities.Add(powerProfile);
                  capabilities.Add(new PowerProfile(12.0, 3.0, true, PowerSupplyType.Dependent, 0, ProgrammablePowerSupplyType.SPR, 0.0));
                }
              }
            }
          }
        }
        // The six numeric arguments are passed unchanged from here and are identical in both
        // methods' source phases.
        DevPdCtrl.SetSourceCapabilities(capabilities, 5.0, 0.1, 5.0, 2.0, 5.0, 3.0);
        objHelper.GetMsgCount(1);
        FwMsgGrp config = new FwMsgGrp();
        config.cfgType = FwMsgCfgType.cfgPollForever;
        // The message is configured for SOP with a TxTimer of 300. UpdateHeader then turns it into
        // a PR_Swap data message before it is added to the poll-forever group.
        FwMsgCfg fwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP_TYPE_SOP, false) {
          TxTimer = 300
        };
        fwMsgCfg.UpdateHeader(MsgType.DATA_MSG__PR_SWAP, 1, 0, false);
        config.msgList.Add(fwMsgCfg);
        DevPdCtrl.ConfigGroupMsgs(config, FwMsgGroupCategory.FwMsgGrpCC1Only);
        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.AUTO_ROLE_REV_CABLE);
        // A fixed wait of 5000 gives the device time to answer the swap. Only messages captured
        // within this window can reach m_msgList for validation.
        objHelper.WaitFor(5000);
        GetUpdatedMsgs(0);
        // Both VIF status elements are read once here. The Initiate_PR_Swap result is held back
        // and reused as the expectation for the second phase.
        Status? nullable2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Status_PR_Swap);
        Status? nullable3 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Initiate_PR_Swap);
        bool valueExists1 = ModuleHelper.TryGetVIFElementStatus_New(nullable2, null, USB_PD_Module_C2_Enums.Atlas_Status, true);
        bool valueExists2 = ModuleHelper.TryGetVIFElementStatus_New(nullable3, null, USB_PD_Module_C2_Enums.Atlas_Status, true);
        bool fitToSpec1 = false;
        // The expectation is true only when the lookup succeeded and the element equals Pass; an
        // absent or unreadable element yields false.
        if (valueExists1 && nullable2.GetValueOrDefault() == Status.Pass)
          fitToSpec1 = true;
        bool swapRejected = false;
        // Validate_PR_Swap writes its verdict into testInfo and reports through swapRejected
        // whether the device refused the swap, which decides if the second phase runs.
        Validate_PR_Swap(testInfo, this.m_msgList, fitToSpec1, out swapRejected, -1);
        if (swapRejected)
        {
          PDTestResult test = new PDTestResult("BMC_PROT_SEQ_SWAP_REJ_2", 2);
          List<PowerProfile> capabilities1 = new List<PowerProfile>();
          PowerProfile powerProfile1 = new PowerProfile(5.0, 0.1, false, PowerSupplyType.Dependent, 0, ProgrammablePowerSupplyType.SPR, 0.0);
          VIFComponentModel componentModelCts2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
          if (componentModelCts1 != null)
          {
            Dictionary<int, VIFComplexType> sourcePdos = componentModelCts1.SourcePDOs;
            pdoCount = sourcePdos.Count;
            // In this phase every source PDO whose isFixed element has any value qualifies, not
            // only Dependent ones. maxPowerMw supplies the second profile value, and the profiles
            // are marked false where the first phase used true.
            foreach (KeyValuePair<int, VIFComplexType> keyValuePair in sourcePdos)
            {
              PowerSupplyType? nullable = keyValuePair.Value.GetVifElement(USB_PD_Module_C2_Enums.isFixed);
              if (nullable.HasValue)
              {
                VIFElementClass vifElement3 = keyValuePair.Value.GetVifElement(USB_PD_Module_C2_Enums.maxVoltage);
                VIFElementClass vifElement4 = keyValuePair.Value.GetVifElement(USB_PD_Module_C2_Enums.maxPowerMw);
                if (vifElement3 != null & vifElement4 != null)
                {
                  powerProfile1 = new PowerProfile((double) vifElement3.DecodedVal, (double) vifElement4.DecodedVal, false, PowerSupplyType.Dependent, 0, ProgrammablePowerSupplyType.SPR, 0.0);
                  capabilities1.Add(powerProfile1);
                  if (pdoCount == 0)
                    capabilities1.Add(powerProfile1);
                }
              }
            }
          }
          // The tester now advertises sink capabilities and sends the same PR_Swap configuration
          // again, this time waiting 6000.
          DevPdCtrl.SetSinkCapabilities(capabilities1);
          objHelper.GetMsgCount(1);
          FwMsgGrp config1 = new FwMsgGrp();
          config1.cfgType = FwMsgCfgType.cfgPollForever;
          FwMsgCfg fwMsgCfg1 = new FwMsgCfg(true, true, SOP_TYPE.SOP_TYPE_SOP, false) {
            TxTimer = 300
          };
          fwMsgCfg1.UpdateHeader(MsgType.DATA_MSG__PR_SWAP, 1, 0, false);
          config1.msgList.Add(fwMsgCfg1);
          DevPdCtrl.ConfigGroupMsgs(config1, FwMsgGroupCategory.FwMsgGrpCC1Only);
          DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.AUTO_ROLE_REV_CABLE);
          objHelper.WaitFor(6000);
          GetUpdatedMsgs(0);
          bool fitToSpec2 = false;
          // The second-phase expectation comes from Initiate_PR_Swap, read before the first
          // validation.
          if (valueExists2 && nullable3.GetValueOrDefault() == Status.Pass)
            fitToSpec2 = true;
          Validate_PR_Swap(test, this.m_msgList, fitToSpec2, out swapRejected, -1);
          // The reversed-role result is stored only as a child of testInfo; the first-phase
          // verdict already written there is left as it is.
          testInfo.AddTest(test);
        }
      }
      catch (Exception ex)
      {
        flag = false;
        // Any exception abandons the remaining steps, so the child test may never be added. The
        // error is logged with the method name as prefix.
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MessageBoxAndInUDSAppLogWindow, "ComplianceTest : ProtocolTest_PT_13_12_9_BMC_PROT_SEQ_PRSWAP_PC() -> ", ex);
      }
      return flag;
    }

    /// <summary>
    /// Mirror of the PC check: the tester first advertises sink capabilities, and the reversed
    /// phase acts as source. That phase is recorded as BMC_PROT_SEQ_SWAP_REJ_4 and is inverted
    /// afterwards.
    /// </summary>
    public bool ProtocolTest_PT_13_12_9_BMC_PROT_SEQ_PRSWAP_CP(PDTestResult testInfo)
    {
      bool flag = false;
      try
      {
        List<PowerProfile> capabilities = new List<PowerProfile>();
        PowerProfile powerProfile = new PowerProfile(5.0, 0.1, true, PowerSupplyType.Dependent, 0, ProgrammablePowerSupplyType.SPR, 0.0);
        VIFComponentModel componentModelCts1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
        if (componentModelCts1 != null)
        {
          Dictionary<int, VIFComplexType> sourcePdos = componentModelCts1.SourcePDOs;
          foreach (KeyValuePair<int, VIFComplexType> keyValuePair in sourcePdos)
          {
            PowerSupplyType? nullable = keyValuePair.Value.GetVifElement(USB_PD_Module_C2_Enums.isFixed);
            // Only source PDOs whose isFixed value equals Dependent are used to build the tester's
            // sink capabilities.
            if (nullable.HasValue && nullable.GetValueOrDefault() == PowerSupplyType.Dependent)
            {
              VIFElementClass vifElement1 = keyValuePair.Value.GetVifElement(USB_PD_Module_C2_Enums.maxVoltage);
              VIFElementClass vifElement2 = keyValuePair.Value.GetVifElement(USB_PD_Module_C2_Enums.maxPowerMw);
              if (vifElement1 != null & vifElement2 != null)
              {
                powerProfile = new PowerProfile((double) vifElement1.DecodedVal, (double) vifElement2.DecodedVal, false, PowerSupplyType.Dependent, 0, ProgrammablePowerSupplyType.SPR, 0.0);
                capabilities.Add(powerProfile);
              }
            }
          }
          // With an empty SourcePDOs dictionary the loop adds nothing. The list then gets the
          // untouched default profile (5.0, 0.1, true) followed by a 12.0, 0.5 profile, so the
          // tester still advertises two entries.
          if (sourcePdos.Count == 0)
          {
            capabilities.Add(powerProfile);
            capabilities.Add(new PowerProfile(12.0, 0.5, true, PowerSupplyType.Dependent, 0, ProgrammablePowerSupplyType.SPR, 0.0));
          }
        }
        DevPdCtrl.SetSinkCapabilities(capabilities);
        objHelper.GetMsgCount(1);
        FwMsgGrp config = new FwMsgGrp();
        config.cfgType = FwMsgCfgType.cfgPollForever;
        FwMsgCfg fwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP_TYPE_SOP, false) {
          TxTimer = 300
        };
        fwMsgCfg.UpdateHeader(MsgType.DATA_MSG__PR_SWAP, 1, 0, false);
        config.msgList.Add(fwMsgCfg);
        DevPdCtrl.ConfigGroupMsgs(config, FwMsgGroupCategory.FwMsgGrpCC1Only);
        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.AUTO_ROLE_REV_CABLE);
        // This first phase waits 8000, longer than either phase of the PC check.
        objHelper.WaitFor(8000);
        GetUpdatedMsgs(0);
        Status? nullable2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Status_PR_Swap);
        Status? nullable3 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Initiate_PR_Swap);
        bool valueExists1 = ModuleHelper.TryGetVIFElementStatus_New(nullable2, null, USB_PD_Module_C2_Enums.Atlas_Status, true);
        bool valueExists2 = ModuleHelper.TryGetVIFElementStatus_New(nullable3, null, USB_PD_Module_C2_Enums.Atlas_Status, true);
        bool swapRejected = false;
        bool fitToSpec1 = false;
        // Here the first phase is judged against Initiate_PR_Swap, the reverse of the PC check.
        if (valueExists2 && nullable3.GetValueOrDefault() == Status.Pass)
          fitToSpec1 = true;
        // For EPREnabledHub and EPRDBC device types, the first-phase expectation is forced to
        // false whatever the VIF states.
        if (this.DUTType == USBPDDeviceType.EPREnabledHub || this.DUTType == USBPDDeviceType.EPRDBC)
          fitToSpec1 = false;
        Validate_PR_Swap(testInfo, this.m_msgList, fitToSpec1, out swapRejected, -1);
        if (swapRejected)
        {
          PDTestResult test = new PDTestResult("BMC_PROT_SEQ_SWAP_REJ_4", 2);
          List<PowerProfile> capabilities1 = new List<PowerProfile>();
          PowerProfile powerProfile1 = null;
          VIFComponentModel componentModelCts2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
          if (componentModelCts1 != null)
          {
            Dictionary<int, VIFComplexType> sinkPdos = componentModelCts1.SinkPDOs;
            int count = sinkPdos.Count;
            foreach (KeyValuePair<int, VIFComplexType> keyValuePair in sinkPdos)
            {
              PowerSupplyType? sinkSupplyType = keyValuePair.Value.GetVifElement(USB_PD_Module_C2_Enums.isSinkFixed);
              // Any sink PDO whose isSinkFixed element has a value qualifies. Each becomes a
              // true-flagged Dependent profile built from its voltage and current elements.
              if (sinkSupplyType.HasValue)
              {
                VIFElementClass vifElement1 = keyValuePair.Value.GetVifElement(USB_PD_Module_C2_Enums.maxVoltageInmV);
                VIFElementClass vifElement2 = keyValuePair.Value.GetVifElement(USB_PD_Module_C2_Enums.maxCurrentInmA);
                if (vifElement1 != null & vifElement2 != null)
                {
                  powerProfile1 = new PowerProfile((double) vifElement1.DecodedVal, (double) vifElement2.DecodedVal, true, PowerSupplyType.Dependent, 0, ProgrammablePowerSupplyType.SPR, 0.0);
                  capabilities1.Add(powerProfile1);
                  if (count == 0)
                  {
                    capabilities1.Add(powerProfile1);
                    capabilities1.Add(new PowerProfile(12.0, 3.0, true, PowerSupplyType.Dependent, 0, ProgrammablePowerSupplyType.SPR, 0.0));
                  }
                }
              }
            }
          }
          // The tester switches to the source role with the same six numeric arguments used by the
          // PC check's first phase.
          DevPdCtrl.SetSourceCapabilities(capabilities1, 5.0, 0.1, 5.0, 2.0, 5.0, 3.0);
          objHelper.GetMsgCount(1);
          FwMsgGrp config1 = new FwMsgGrp();
          config1.cfgType = FwMsgCfgType.cfgPollForever;
          FwMsgCfg fwMsgCfg1 = new FwMsgCfg(true, true, SOP_TYPE.SOP_TYPE_SOP, false) {
            TxTimer = 300
          };
          fwMsgCfg1.UpdateHeader(MsgType.DATA_MSG__PR_SWAP, 1, 0, false);
          config1.msgList.Add(fwMsgCfg1);
          DevPdCtrl.ConfigGroupMsgs(config1, FwMsgGroupCategory.FwMsgGrpCC1Only);
          DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.AUTO_ROLE_REV_CABLE);
          objHelper.WaitFor(6000);
          GetUpdatedMsgs(0);
          bool fitToSpec2 = false;
          // The reversed phase is judged against Status_PR_Swap, captured before the first
          // validation.
          if (valueExists1 && nullable2.GetValueOrDefault() == Status.Pass)
            fitToSpec2 = true;
          // The final argument is 4 here, where every other Validate_PR_Swap call in these methods
          // passes -1.
          Validate_PR_Swap(test, this.m_msgList, fitToSpec2, out swapRejected, 4);
          // A PASS in this reversed phase is recorded as ERROR. Results are cleared and a
          // description is added saying the VIF's source-side swap acceptance disagrees with the
          // capture; any other result is kept as is.
          if (test.TestResult == TestResult.PASS)
          {
            test.ResetTestResults();
            test.UpdateTestResult(TestResult.ERROR);
            test.UpdateTestDesc("VIF file Accepts_PR_Swap_as_Source mismatch with respect to Protocol capture.", -1, false);
          }
          testInfo.AddTest(test);
        }
      }
      catch (Exception ex)
      {
        flag = false;
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MessageBoxAndInUDSAppLogWindow, "ComplianceTest : ProtocolTest_PT_13_12_9_BMC_PROT_SEQ_PRSWAP_CP() -> ", ex);
      }
      return flag;
    }
  }
}
