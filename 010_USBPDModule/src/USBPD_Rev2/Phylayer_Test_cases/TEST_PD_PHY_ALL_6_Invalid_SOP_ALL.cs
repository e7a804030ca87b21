/*
 * Runs a USB PD physical-layer test in which the tester sends BIST messages framed with invalid
 * SOP orderings, then counts the messages and the DUT's replies in the capture. Configure chooses
 * between two paths. When IsFWImple is set it leaves everything to the base class. Otherwise
 * ConstructAfterPDCMessageGroup fills an FwMsgGrp through Phy6Config or the three
 * Configure_Invalid_SOP_*_Framing builders and stores it in m_ObjConfHelp before base.Configure
 * runs. The iExpectedCnt field is shared: the builder path raises it and both validators compare
 * their counts against whatever value it then holds. On the firmware path, Validate runs one check
 * per PD mode over that mode's slice of the Port A messages.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using TestCaseHelper;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.Phylayer_Test_cases
{
    /// <summary>
    /// Overrides the PreConfigure, Configure and Validate steps of USBPD_2_TestCase and its
    /// ConstructAfterPDCMessageGroup hook.
    /// </summary>
    class TEST_PD_PHY_ALL_6_Invalid_SOP_ALL : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Set from the constructor's valHelper. Both validators call its
        /// objHelper.VerifyGoodCRCresponse to check the reply to the first tester BIST.
        /// </summary>
        private PDValidationHelper PDValidation = null;
        SOP_TYPE sopType = SOP_TYPE.INVALID_SOP_ALL;
        /// <summary>
        /// Least number of counted VDM, BIST or HardReset messages before a validator can report
        /// ManualTest or Passed. It starts at 60, which equals the ten filler copies appended after
        /// each of the six raw messages in a builder block. On a PC DUT each SOP' or SOP''
        /// capability adds 61, so a PC with both needs 60 + 61 + 61 = 182.
        /// </summary>
        int iExpectedCnt = 60;
        public TEST_PD_PHY_ALL_6_Invalid_SOP_ALL(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
          : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3P0;
            PDValidation = valHelper;
            m_ObjConfHelp.m_objPDCtrl.Configure_SOP(true);
            sopType = SOP_TYPE.INVALID_SOP_ALL;
            iExpectedCnt = 60;
            // Read once here. Configure and Validate both branch on it: the true branch leaves
            // message building to the base class and turns on the per-mode firmware validation.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        public override bool PreConfigure()
        {
          
            return base.PreConfigure();
        }

        /// <summary>
        /// Returns false only when an exception is thrown. The return value of base.Configure is
        /// not checked on any path.
        /// </summary>
        public override bool Configure()
        {
            bool result = true;
            try
            {
                if (IsFWImple)
                {
                    result = true;
                    base.Configure();
                }
                else
                {
                    // A PC DUT runs base.Configure twice, first with dVconn_Volt set to Vconn5V_2A
                    // and then with dVconnDisable, so both settings reach the base class in that
                    // order.
                    if (ModuleHelper.DUTType == USBPDDeviceType.PC)
                    {
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.Vconn5V_2A;
                        // Builds the group and stores it in MessageGroup_AfterPDC before the first
                        // base.Configure call.
                        this.ConstructAfterPDCMessageGroup();                        
                        TesterFields_Validation objTestField = new TesterFields_Validation(0, 0, 0);
                        // Tester fields are zeroed through TesterFields_Validation(0, 0, 0) before
                        // base.Configure, the same as on the non-PC path.
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTestField);
                        base.Configure();
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.dVconnDisable;
                        base.Configure();

                    }
                    else
                    {
                        this.ConstructAfterPDCMessageGroup();
                        TesterFields_Validation objTestField = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTestField);
                        base.Configure();
                    }
                
                }
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Configure() -->>" + ex);
            }
            return result;
        }
        /// <summary>
        /// Tester communication is switched off while the Configure_SOP calls fill
        /// m_databuffer_PDC, and switched back on once the group is stored. If an exception occurs,
        /// the switch-back line is skipped and the exception is only logged at Info level.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool result = false;
            try
            {
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp msggrp = new FwMsgGrp();
                // A non-PC DUT gets a single Phy6Config block framed as INVALID_SOP_ALL. This
                // local sopType shadows the field of the same name.
                if (ModuleHelper.DUTType != USBPDDeviceType.PC)
                {
                    SOP_TYPE sopType = SOP_TYPE.INVALID_SOP_ALL;
                    Phy6Config(msggrp, sopType);
                }
                else
                {
                    SOP_TYPE sopType = SOP_TYPE.INVALID_SOP_PRIME;
                    // A PC DUT always gets the base invalid-SOP block, plus one extra block for
                    // each capability that the VIF model reports as YES.
                    Configure_Invalid_SOP_Framing(msggrp, sopType);
                    Status capability = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_P_Capable);
                    if (capability == Status.YES)
                    {
                        sopType = SOP_TYPE.INVALID_SOP_PRIME;
                        Configure_Invalid_SOP_P_Framing(msggrp, sopType);
                        // Each extra block raises the shared threshold by 61. The field is not
                        // reset in this method, so building the group again on the same instance
                        // raises it again.
                        iExpectedCnt += 61;
                    }
                    capability = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_PP_Capable);
                    if (capability == Status.YES)
                    {
                        sopType = SOP_TYPE.INVALID_SOP_PRIME;
                        Configure_Invalid_SOP_PP_Framing(msggrp, sopType);                       
                        iExpectedCnt += 61;
                    }
                }
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                // The group is handed over only after every block has been appended. An exception
                // jumps past this line, so a partly built group is not stored.
                m_ObjConfHelp.MessageGroup_AfterPDC = msggrp;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "TEST_PD_PHY_ALL_6_Invalid_SOP1()->" + ex);
            }
            return result;

        }
        /// <summary>
        /// Appends 67 entries: one leading BIST, then six blocks of one raw message plus ten
        /// fwMsg_2 copies (1 + 6 × 11 = 67). Sixty of those entries are fwMsg_2. Every message uses
        /// the sopType passed in and 200 for both timers.
        /// </summary>
        void Phy6Config(FwMsgGrp msggrp, SOP_TYPE sopType)
        {
            FwMsgCfg fwMsg_1 = new FwMsgCfg(true, false, sopType, false);
            // Seven 32-bit payload words shared by the leading and filler BIST messages. Its
            // Count, 7, is passed to UpdateHeader as well.
            List<uint> hext1002 = new List<uint>() { 0x80000000, 0x00000002, 0x00000003, 0x00000004, 0x00000005, 0x00000006, 0x00000007 };

            fwMsg_1.UpdateHeader(MsgType.BIST, 2, hext1002.Count);
            fwMsg_1.UpdatePayload(hext1002);
            fwMsg_1.RxExpTimer = 200;
            fwMsg_1.TxTimer = 200;
            msggrp.msgList.Add(fwMsg_1);
            // fwMsg_2 is not added here. It is the filler that is appended ten times after each
            // raw message.
            FwMsgCfg fwMsg_2 = new FwMsgCfg(false, false, sopType, false);
            fwMsg_2.UpdateHeader(MsgType.BIST, 2, hext1002.Count);
            fwMsg_2.TxTimer = 200;
            fwMsg_2.RxExpTimer = 200;
            fwMsg_2.UpdatePayload(hext1002);
            long dVal = 540870;
            // In this file, messages built with the last constructor argument true are filled
            // through MsgHdrPld. Those built with false go through UpdateHeader and UpdatePayload.
            FwMsgCfg fwMsg_3 = new FwMsgCfg(false, false, sopType, true);
            // The buffer is copied with ToArray straight after each Configure_SOP(false, value)
            // call, so each raw message takes m_databuffer_PDC as it stands after its own value.
            m_ObjConfHelp.m_objPDCtrl.Configure_SOP(false, dVal);
            fwMsg_3.TxTimer = 200;
            fwMsg_3.RxExpTimer = 200;
            fwMsg_3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
            msggrp.msgList.Add(fwMsg_3);
            for (int i = 0; i < 10; i++)
            {
                msggrp.msgList.Add(fwMsg_2);
            }
            // These five values give the remaining five raw messages; together with the first
            // value that makes six blocks.
            long[] dValArray = new long[] { 548934, 549058, 802897, 803586, 811074 };
            for (int j = 0; j < dValArray.Length; j++)
            {
                // A new FwMsgCfg is created for each value so that its MsgHdrPld starts empty.
                // Reusing one instance would pile the bytes of every AddRange into a single
                // message.
                fwMsg_3 = new FwMsgCfg(false, false, sopType, true);
                m_ObjConfHelp.m_objPDCtrl.Configure_SOP(false, dValArray[j]);
                fwMsg_3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
                msggrp.msgList.Add(fwMsg_3);
                fwMsg_3.TxTimer = 200;
                fwMsg_3.RxExpTimer = 200;
                for (int k = 0; k < 10; k++)
                {
                    msggrp.msgList.Add(fwMsg_2);
                }
            }//After setting invalid SOP, adding atleast few wait periods so as to ensure timer timesout on setting invalid SOP.
        }

        /// <summary>
        /// Uses the same 67-entry layout as Phy6Config, with its own six values. Differences: the
        /// header's second argument is 1; the leading and filler messages use 300 for their timers
        /// while the raw ones use 200; the filler is always INVALID_SOP_ALL, whatever soptype is
        /// passed. An exception is logged at Error level, and whatever was already appended stays
        /// in msggrp.
        /// </summary>
        public void Configure_Invalid_SOP_Framing(FwMsgGrp msggrp, SOP_TYPE soptype)
        {
            try
            {
                FwMsgCfg fwMsg_1 = new FwMsgCfg(true, false, soptype, false);
                List<uint> hext1002 = new List<uint>() { 0x80000000, 0x00000002, 0x00000003, 0x00000004, 0x00000005, 0x00000006, 0x00000007 };

                fwMsg_1.UpdateHeader(MsgType.BIST, 1, hext1002.Count);
                fwMsg_1.UpdatePayload(hext1002);
                fwMsg_1.TxTimer = 300;
                fwMsg_1.RxExpTimer = 300;
                msggrp.msgList.Add(fwMsg_1);
                FwMsgCfg fwMsg_2 = new FwMsgCfg(false, false, SOP_TYPE.INVALID_SOP_ALL, false);
                fwMsg_2.UpdateHeader(MsgType.BIST, 1, hext1002.Count);
                fwMsg_2.TxTimer = 300;
                fwMsg_2.RxExpTimer = 300;
                fwMsg_2.UpdatePayload(hext1002);
                long dVal = 582160;
                FwMsgCfg fwMsg_3 = new FwMsgCfg(false, false, soptype, true);
                m_ObjConfHelp.m_objPDCtrl.Configure_SOP(false, dVal);
                fwMsg_3.TxTimer = 200;
                fwMsg_3.RxExpTimer = 200;
                fwMsg_3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
                msggrp.msgList.Add(fwMsg_3);
                for (int i = 0; i < 10; i++)
                {
                    msggrp.msgList.Add(fwMsg_2);
                }
                long[] dValArray = new long[] { 549393, 549648, 803345, 803600, 811536 };
                for (int j = 0; j < dValArray.Length; j++)
                {
                    fwMsg_3 = new FwMsgCfg(false, false, soptype, true);
                    m_ObjConfHelp.m_objPDCtrl.Configure_SOP(false, dValArray[j]);
                    fwMsg_3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
                    msggrp.msgList.Add(fwMsg_3);
                    fwMsg_3.TxTimer = 200;
                    fwMsg_3.RxExpTimer = 200;
                    for (int k = 0; k < 10; k++)
                    {
                        msggrp.msgList.Add(fwMsg_2);
                    }
                }//After setting invalid SOP, adding atleast few wait periods so as to ensure timer timesout on setting invalid SOP.
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Configure_Invalid_SOP_Framing->() " + ex);
            }
        }
        /// <summary>
        /// Uses the same layout and the same six values as Phy6Config, but sets no timers. Only the
        /// leading message takes soptype; the raw and filler messages are fixed to
        /// INVALID_SOP_PRIME. It appends 67 entries, 60 of them filler.
        /// </summary>
        public void Configure_Invalid_SOP_P_Framing(FwMsgGrp msggrp, SOP_TYPE soptype)
        {
            try
            {
                FwMsgCfg fwMsg_1 = new FwMsgCfg(true, false, soptype, false);
                List<uint> hext1002 = new List<uint>() { 0x80000000, 0x00000002, 0x00000003, 0x00000004, 0x00000005, 0x00000006, 0x00000007 };
                fwMsg_1.UpdateHeader(MsgType.BIST, 1, hext1002.Count);
                fwMsg_1.UpdatePayload(hext1002);
                msggrp.msgList.Add(fwMsg_1);
                FwMsgCfg fwMsg_2 = new FwMsgCfg(false, false, SOP_TYPE.INVALID_SOP_PRIME, false);
                fwMsg_2.UpdateHeader(MsgType.BIST, 1, hext1002.Count);
                fwMsg_2.UpdatePayload(hext1002);
                long dVal = 540870;
                FwMsgCfg fwMsg_3 = new FwMsgCfg(false, false, SOP_TYPE.INVALID_SOP_PRIME, true);
                m_ObjConfHelp.m_objPDCtrl.Configure_SOP(false, dVal);
                fwMsg_3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
                msggrp.msgList.Add(fwMsg_3);
                for (int i = 0; i < 10; i++)
                {
                    msggrp.msgList.Add(fwMsg_2);
                }
                long[] dValArray = new long[] { 548934, 549058, 802897, 803586, 811074 };
                for (int j = 0; j < dValArray.Length; j++)
                {
                    fwMsg_3 = new FwMsgCfg(false, false, SOP_TYPE.INVALID_SOP_PRIME, true);
                    m_ObjConfHelp.m_objPDCtrl.Configure_SOP(false, dValArray[j]);
                    fwMsg_3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
                    msggrp.msgList.Add(fwMsg_3);
                    for (int k = 0; k < 10; k++)
                    {
                        msggrp.msgList.Add(fwMsg_2);
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Configure_Invalid_SOP1_Framing()->" + ex);
            }
        }

        /// <summary>
        /// Has no leading message, so it appends 6 × 11 = 66 entries, 60 of them filler. Every
        /// message is fixed to INVALID_SOP2_P_P_Prime, and the six values are the same as in
        /// Phy6Config.
        /// </summary>
        public void Configure_Invalid_SOP_PP_Framing(FwMsgGrp msggrp, SOP_TYPE soptype)
        {
            try
            {
                List<uint> hext1002 = new List<uint>() { 0x80000000, 0x00000002, 0x00000003, 0x00000004, 0x00000005, 0x00000006, 0x00000007 };

                FwMsgCfg fwMsg_2 = new FwMsgCfg(false, false, SOP_TYPE.INVALID_SOP2_P_P_Prime, false);
                fwMsg_2.UpdateHeader(MsgType.BIST, 1, hext1002.Count);
                fwMsg_2.UpdatePayload(hext1002);

                    long dVal = 540870;
                    FwMsgCfg fwMsg_3 = new FwMsgCfg(false, false, SOP_TYPE.INVALID_SOP2_P_P_Prime, true);
                m_ObjConfHelp.m_objPDCtrl.Configure_SOP(false, dVal);
                    fwMsg_3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
                    msggrp.msgList.Add(fwMsg_3);
                    for (int i = 0; i < 10; i++)
                    {
                        msggrp.msgList.Add(fwMsg_2);
                    }


                    long[] dValArray = new long[] { 548934, 549058, 802897, 803586, 811074 };
                    for (int j = 0; j < dValArray.Length; j++)
                    {
                        fwMsg_3 = new FwMsgCfg(false, false, SOP_TYPE.INVALID_SOP2_P_P_Prime, true);
                    m_ObjConfHelp.m_objPDCtrl.Configure_SOP(false, dValArray[j]);
                        fwMsg_3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC.ToArray());
                        msggrp.msgList.Add(fwMsg_3);
                    for (int k = 0; k < 10; k++)
                        {
                            msggrp.msgList.Add(fwMsg_2);
                        }

                }
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Configure_Invalid_SOP1_Framing()->" + ex);
            }
        }

        /// <summary>
        /// base.Validate runs first on every path. Only the firmware path adds sub-results from
        /// this class. An exception is logged, and the result built so far is still returned.
        /// </summary>
        public override PDTestResult Validate()
        {
           PDTestResult objtestcase = new PDTestResult(TestValidationPriority.TestCase);
           PDTestResult objtestcase1 = new PDTestResult(TestValidationPriority.TestCase);
            try
            {
                base.Validate();
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(objtestcase);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Validate() -->>" + ex);
            }
            return objtestcase;
        }

        /// <summary>
        /// Turns DictPDModeIndex into a list and passes each entry's list position i to
        /// Validate_Invalid_SOP_AllFwCfg. That method uses i to find the mode's AMS and message
        /// ranges and to choose the SOP type. Each sub-result is named from the entry's
        /// TestConditionName and is added even if its check threw.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult ObjtestCase)
        {
            try
            {
                List<KeyValuePair<int, PDModeDetails>> lstKVP = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int i = 0; i < lstKVP.Count; i++)
                {
                    PDTestResult objSubTestCase = new PDTestResult("PD3 Mode", "");
                    objSubTestCase.TestName = lstKVP[i].Value.TestConditionName;
                    Validate_Invalid_SOP_AllFwCfg(i,  objSubTestCase);
                    ObjtestCase.AddTest(objSubTestCase);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Files a sub-result under an "Intermediate Test Result" container with the same TestName.
        /// A new container is created when none matches; otherwise the sub-result goes into the
        /// first match only, so sub-results with equal names share one container.
        /// </summary>
        private static void UpdateTestResult_TestProcRepeat(PDTestResult ObjtestCase, PDTestResult objSubTestCase)
        {
            try
            {
                PDTestResult objresult = new PDTestResult("Intermediate Test Result", "");
                objresult.TestName = objSubTestCase.TestName;

                List<PDTestResult> oListResult = ObjtestCase.TestList.FindAll(x => x.TestName == objSubTestCase.TestName);
                if (oListResult.Count <= 0)
                {
                    objresult.AddTest(objSubTestCase);
                    ObjtestCase.AddTest(objresult);
                }
                else
                {
                    for (int i = 0; i < ObjtestCase.TestList.Count; i++)
                    {
                        if (ObjtestCase.TestList[i].TestName == objSubTestCase.TestName)
                        {
                            ObjtestCase.TestList[i].AddTest(objSubTestCase);
                            break;
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void Validate_Invalid_SOP_AllFwCfg(int i,  PDTestResult objSubTestCase)
        {
            try
            {

                List<AtomicMessageSequence> objAMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> objMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int iStAMSIndex = -1;
                int iSpAMSIndex = -1;
                // Both lists hold the whole Port A capture. These two calls narrow them to
                // iteration i's start and stop indices, and the four indices are then bundled into
                // CurrentIterationDetails.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMSIndex, out iSpAMSIndex, objAMSList);
                int iStMsgList;
                int iSpMsgList;

                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStMsgList, out iSpMsgList, objMsgList);

                CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(objMsgList, iStMsgList, iSpMsgList, objAMSList, iStAMSIndex, iSpAMSIndex);
                PDTestResult objTest1 = new PDTestResult("Check DUT Response", "TEST.PD.PHY.ALL.6#1");
                // Chooses the SOP type used in the GoodCRC check and in the descriptions. It is
                // INVALID_SOP_ALL for a non-PC DUT and INVALID_SOP_PRIME for a PC. When the PC is
                // both SOP' and SOP'' capable, iterations 1 and 3 use INVALID_SOP2_P_P_Prime
                // instead, so such a PC gets PRIME for i = 0 and 2. This check reads DUTType_P1,
                // while Configure reads DUTType.
                SelvaDex.SOP_TYPE sopType = SOP_TYPE.INVALID_SOP_ALL;
                Status sopPCapable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_P_Capable);
                Status sopPPCapable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_PP_Capable);
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.PC)
                {
                    sopType = SOP_TYPE.INVALID_SOP_PRIME;
                    if (sopPCapable == Status.YES && sopPPCapable == Status.YES)
                    {
                        if (i == 1 || i == 3)
                        {
                            sopType = SOP_TYPE.INVALID_SOP2_P_P_Prime;
                        }
                    }
                }
                Validate_Invalid_Specific_SOP_New(objTest1, objCurentIterationDetail, sopType);///TestCase-1
                objSubTestCase.AddTest(objTest1);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Scans the whole list rather than one iteration's range. It finds the first tester-sent
        /// BIST, verifies the GoodCRC reply from that message's ActualGlobalIndex, then counts
        /// every VDM or BIST after it. It always returns true; outcomes are written only into
        /// testObj.
        /// </summary>
        private bool Validate_Invaliad_Specific_SOP(PDTestResult testObj, List<PDMessage> msgList, SOP_TYPE sopType)
        {
            bool result = true;
            try
            {

                // Holds the first BIST sent by the tester, which anchors both the GoodCRC check
                // and the counting.
                PDMessage Goodcrc = null;
                for (int i = 0; i < msgList.Count; i++)
                {
                    if (msgList[i].msgType == MsgType.BIST)
                    {
                        if (msgList[i].IsTesterMsg)
                        {
                            Goodcrc = msgList[i];
                            break;
                        }
                    }

                }
                bool bStatus = false;
                int iActualCnt = 0;
                int iOtherCnt = 0;
                if (Goodcrc != null)
                {
                    // For a PC DUT the SOP type becomes INVALID_SOP_PRIME whatever the caller
                    // passed, and that type is named in every description below.
                    if (ModuleHelper.DUTType == USBPDDeviceType.PC)
                    {
                    sopType = SOP_TYPE.INVALID_SOP_PRIME;
                    }
                    PDMessage PD_Goodcrc_PKT = PDValidation.objHelper.VerifyGoodCRCresponse(testObj, msgList, MsgType.BIST, sopType, 0, true, true, Goodcrc.ActualGlobalIndex);//Validating GoodCRC
                    if (PD_Goodcrc_PKT != null)
                    {
                        // ActualGlobalIndex is used here as a position in msgList, so the
                        // message's global index and its list position must match.
                        for (int i = Goodcrc.ActualGlobalIndex + 1; i < msgList.Count; i++)
                        {
                            if ((msgList[i].msgType == MsgType.VDM) || (msgList[i].msgType == MsgType.BIST))
                            {
                                testObj.MapPacketDetails(msgList[i], testObj, null);
                                iActualCnt++;
                                // The last message has no successor, so the look-ahead for a DUT
                                // GoodCRC is skipped to stay inside the list.
                                if ((i + 1 > msgList.Count - 1))
                                    continue;

                                if ((msgList[i + 1].msgType == MsgType.GoodCRC) && (!msgList[i + 1].IsTesterMsg))
                                {
                                    testObj.MapPacketDetails(msgList[i + 1], testObj, null);
                                    iOtherCnt++;
                                    bStatus = true;
                                }
                            }
                        }
                        // ManualTest is set once enough messages are counted. It becomes Passed
                        // only if at least one counted message was followed by a GoodCRC that the
                        // tester did not send.
                        if (iActualCnt >= iExpectedCnt)
                        {
                            testObj.UpdateTestResult(TestResult.ManualTest);
                            if (bStatus)
                            {
                                testObj.UpdateTestResult(TestResult.Passed);
                                testObj.UpdateTestDesc(string.Format("DUT responded with GoodCRC for {0} bit flip", sopType.DeclaredName()));
                            }
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Failed);
                            testObj.UpdateTestDesc(string.Format("Number of BIST packets with {0} flip is less than 60", sopType.DeclaredName()));

                        }
                    }
                    else
                    {
                        // A null from VerifyGoodCRCresponse is recorded as Passed, with a
                        // description saying the DUT did not send GoodCRC.
                        testObj.UpdateTestResult(TestResult.Passed);
                        testObj.UpdateTestDesc(string.Format("DUT failed to send GoodCRC for BIST with {0}", sopType.DeclaredName()));

                    }

                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Failed);
                    testObj.UpdateTestDesc(string.Format("Tester failed to send BIST with {0}", sopType.DeclaredName()));
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Validate_Invaliad_Specific_SOP() -->>" + ex);
            }
            return result;
        }
        /// <summary>
        /// Range-limited check used on the firmware path. After the GoodCRC check it locates the
        /// FIND_ASSERTION AMS and counts VDM, BIST and HardReset messages from that AMS's
        /// GlobalStIndex through iSpMsgList inclusive. Meanwhile it watches the FSM states of all
        /// other messages for a DUT VDM exchange or a soft-reset entry. It always returns true; the
        /// outcome is stored in testObj.
        /// </summary>
        private bool Validate_Invalid_Specific_SOP_New(PDTestResult testObj, CurrentIterationDetails objCurentIterationDetail, SOP_TYPE sopType)
        {
            bool result = true;
            try
            {

                PDMessage Goodcrc = null;
                // The search starts at this iteration's start index, so a BIST from an earlier
                // mode is not picked up. It runs to the end of the list, not to iSpMsgList.
                for (int i = objCurentIterationDetail.iStMsgList; i < objCurentIterationDetail.msgList.Count; i++)
                {
                    if (objCurentIterationDetail.msgList[i].msgType == MsgType.BIST)
                    {
                        if (objCurentIterationDetail.msgList[i].IsTesterMsg)
                        {
                            Goodcrc = objCurentIterationDetail.msgList[i];
                            break;
                        }
                    }

                }
                bool bStatus = false;
                int iActualCnt = 0;
                int iOtherCnt = 0;
                if (Goodcrc != null)
                {
                    PDMessage PD_Goodcrc_PKT = PDValidation.objHelper.VerifyGoodCRCresponse(testObj, objCurentIterationDetail.msgList, MsgType.BIST, sopType, 0, true, true, Goodcrc.ActualGlobalIndex);//Validating GoodCRC
                    if (PD_Goodcrc_PKT != null)
                    {
                        int legDollarStIndx = 0;
                        int iFindAmsFromIndex = 1;
                        int AMSStep_Index = 0;
                        int AMS_Index = 0;
                        // The AMS search starts at index 1. If no assertion AMS is found, nothing
                        // is counted and iActualCnt stays 0; since iExpectedCnt is at least 60,
                        // the result takes the Failed branch.
                        AtomicMessageSequence _legDollarAMS = m_ObjPD2Helper.FindAMSForCheckID(testObj, iFindAmsFromIndex, objCurentIterationDetail, out AMSStep_Index, out AMS_Index, AMSName.FIND_ASSERTION);

                        bool bDutVDM = false;
                        bool bDutSoftRest = false;
                        string strDutVDM = "";
                        string strDutSoftRest = "";

                        if (_legDollarAMS != null)
                        {
                            legDollarStIndx = _legDollarAMS.GlobalStIndex;
                            bool bTestExitFlag = false;
                            for (int i = legDollarStIndx; i <= objCurentIterationDetail.iSpMsgList; i++)
                            {
                                if ((objCurentIterationDetail.msgList[i].msgType == MsgType.VDM) || (objCurentIterationDetail.msgList[i].msgType == MsgType.BIST) || (objCurentIterationDetail.msgList[i].msgType == MsgType.HardReset))
                                {
                                    // Once a DUT VDM or soft-reset state has been seen, the next
                                    // VDM, BIST or HardReset stops the scan, so messages from that
                                    // point on are not counted.
                                    if (bDutVDM || bDutSoftRest)
                                    {
                                        bTestExitFlag = true;
                                        break;
                                    }
                                    testObj.MapPacketDetails(objCurentIterationDetail.msgList[i], testObj, null);
                                    iActualCnt++;
                                    if ((i + 1 > objCurentIterationDetail.msgList.Count - 1))
                                        continue;

                                    if ((objCurentIterationDetail.msgList[i + 1].msgType == MsgType.GoodCRC) && (!objCurentIterationDetail.msgList[i + 1].IsTesterMsg))
                                    {
                                        testObj.MapPacketDetails(objCurentIterationDetail.msgList[i + 1], testObj, null);
                                        iOtherCnt++;
                                        bStatus = true;
                                    }
                                }
                                else
                                {
                                    // Default FSM state pair for a DUT-sent VDM. SRC and
                                    // SRCRepeater DUTs use the _Tx states instead, and the CBL,
                                    // CBLSink and SRC1 branch keeps the defaults.
                                    MsgTypeSec Fsm_VDM_Present = MsgTypeSec.VDM_Req_Present;
                                    MsgTypeSec Fsm_VDM_Previous = MsgTypeSec.VDM_Ack_Previous;
                                    if (ModuleHelper.DUTType == USBPDDeviceType.CBL || ModuleHelper.DUTType == USBPDDeviceType.CBLSink || ModuleHelper.DUTType == USBPDDeviceType.SRC1)
                                    {
                                        Fsm_VDM_Present = MsgTypeSec.VDM_Req_Present;
                                        Fsm_VDM_Previous = MsgTypeSec.VDM_Ack_Previous;
                                    }
                                    else if (ModuleHelper.DUTType == USBPDDeviceType.SRC || ModuleHelper.DUTType == USBPDDeviceType.SRCRepeater)
                                    {
                                        Fsm_VDM_Present = MsgTypeSec.VDM_req_Tx;
                                        Fsm_VDM_Previous = MsgTypeSec.VDM_ack_Tx;
                                    }
                                    PDMessage currPkt = objCurentIterationDetail.msgList[i];
                                    if (currPkt != null)
                                    {
                                        // Each match overwrites the index string, so only the most
                                        // recent matching index is reported.
                                        if (currPkt.fsmState_Present == Fsm_VDM_Present && currPkt.fsmState_Previous == Fsm_VDM_Previous)
                                        {
                                            bDutVDM = true;
                                            strDutVDM = string.Format("{0},", objCurentIterationDetail.msgList[i].ActualGlobalIndex);
                                        }
                                        else if (currPkt.fsmState_Present == MsgTypeSec.PostPD_PrepIn && (currPkt.fsmState_Previous == MsgTypeSec.VDM_ack_Tx || currPkt.fsmState_Previous == MsgTypeSec.VDM_Ack_Previous))
                                        {
                                            // Entering PostPD_PrepIn from either acknowledge state
                                            // counts as a soft reset.
                                            bDutSoftRest = true;
                                            strDutSoftRest = string.Format("{0},", objCurentIterationDetail.msgList[i].ActualGlobalIndex);
                                        }

                                    }
                                }
                            }
                            if (!bTestExitFlag) // presenting it negative in case of positive false positives
                            {
                                bDutVDM = false;
                                bDutSoftRest = false;
                            }                            
                        }

                        // Example: with iExpectedCnt at 182 and 150 messages counted, the else
                        // branch runs. A surviving soft-reset flag gives Failed, a surviving VDM
                        // flag gives Passed, and neither flag gives Failed.
                        if (iActualCnt >= iExpectedCnt)
                        {
                            testObj.UpdateTestResult(TestResult.ManualTest);
                            if (bStatus)
                            {
                                testObj.UpdateTestResult(TestResult.Passed);
                                testObj.UpdateTestDesc(string.Format("DUT responded with GoodCRC for {0} bit flip", sopType.DeclaredName()));
                            }
                        }
                        else
                        {
                            testObj.UpdateTestDesc(string.Format("Number of BIST packets with {0} flip is less than 60", sopType.DeclaredName()));
                            if (bDutSoftRest)
                            {
                                testObj.UpdateTestResult(TestResult.Failed);
                                testObj.UpdateTestDesc(string.Format("Tester initiated a {0} message during test execution at protocol index {1}", MsgType.SoftReset.DeclaredName(), strDutSoftRest));
                            }
                            else if (bDutVDM)
                            {
                                testObj.UpdateTestResult(TestResult.Passed);
                                testObj.UpdateTestDesc(string.Format("DUT initiated a {0} message during test execution at protocol index {1}", MsgType.SoftReset.DeclaredName(), strDutVDM));
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Failed);
                            }
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Passed);
                        testObj.UpdateTestDesc(string.Format("DUT failed to send GoodCRC for BIST with {0}", sopType.DeclaredName()));

                    }

                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Failed);
                    testObj.UpdateTestDesc(string.Format("Tester failed to send BIST with {0}", sopType.DeclaredName()));
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Validate_Invaliad_Specific_SOP() -->>" + ex);
            }
            return result;

        }
        /// <summary>
        /// Whole-capture counterpart of the per-mode path. It runs Validate_Invaliad_Specific_SOP
        /// on every Port A message with INVALID_SOP_ALL, which becomes INVALID_SOP_PRIME for a PC
        /// DUT, and adds the single check under testObj.
        /// </summary>
        public void Validate_Invalid_SOP_All(PDTestResult testObj, int stIndex, int spIndex)
        {
            try
            {
                PDTestResult objTest1 = new PDTestResult("Check DUT Response", "TEST.PD.PHY.ALL.6#1");
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                Validate_Invaliad_Specific_SOP(objTest1, msgList, SOP_TYPE.INVALID_SOP_ALL);///TestCase-1
                testObj.AddTest(objTest1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Validate_Invalid_SOP_All() " + ex);
            }
        }
    }
}
