/*
 * Holds power-source test cases for the PD2_CTS_Factory_C2 class, along with two helpers.
 * ExePowerTestCases walks the shared ModuleHelper.TestCaseList and runs each selected power case,
 * with a start and end log entry around each one. ProtocolTest_12_10_21_PROT_GCRC_UUT checks the
 * gap before each GoodCRC sent by the unit under test against a 25 to 195 microsecond window.
 * Configure_Current builds a message group that loads the E-Load and sends a Request for each
 * percentage of a PDO current. It builds each message by reading the shared
 * DevPdCtrl.m_databuffer_PDC right after the call that fills it.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using AppFrameWork;
using System.Windows.Forms;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        /// <summary>
        /// Returns false only when an exception is caught; timing failures are reported through
        /// secTest rather than through the return value.
        /// </summary>
        public bool ProtocolTest_12_10_21_PROT_GCRC_UUT(List<PDMessage> MsgList, PDSecTest secTest)    
        {
            bool Pass = true;
            try
            {
                uint Upper_NumOfSNK = 0;

                // Reads the PD revision from the VIF model and converts it to a uint only when the
                // status check succeeds, leaving 0 otherwise.
                SpecRevision? SpecRev = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.A_PD_REV);

                bool RevStatus = ModuleHelper.TryGetVIFElementStatus_New(SpecRev, null, USB_PD_Module_C2_Enums.A_PD_REV, true);

                if (RevStatus)
                    Upper_NumOfSNK = (uint)SpecRev.Value;

                for (int i = 0; i < MsgList.Count; i++)
                {
                    PDMessage Msg_I = MsgList[i];

                    // Tester messages are skipped, so only GoodCRC messages sent by the unit under
                    // test are timed.
                    if (Msg_I.IsTesterMsg == true)
                        continue;

                    if (Msg_I.msgType == MsgType.GoodCRC && Msg_I.IsTesterMsg == false)
                    {
                        // The first list entry has no predecessor, so a GoodCRC at index 0 is
                        // never timed.
                        if (i > 0)
                        {
                            PDMessage MsgCRCStart = MsgList[i - 1];
                            // The gap runs from the end of the message just before the GoodCRC to
                            // the start of the GoodCRC. For example, if the previous message stops
                            // at 1.000000 s and the GoodCRC starts at 1.000100 s, the gap is 100
                            // µs, which passes.
                            double dDiffTime       = Msg_I.dStartTime - MsgCRCStart.dStopTime; 

                            // Both bounds are exclusive, so a gap of exactly 25 µs or 195 µs
                            // fails.
                            if (dDiffTime > 0.000025 && dDiffTime < 0.000195)
                            {
                                secTest.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                string msg = ModuleHelper.FormatTime(dDiffTime, Units.Seconds);

                                secTest.UpdateTestResult(TestResult.Failed);
                                // The failure text names the type of the message being
                                // acknowledged and gives the raw start time of the GoodCRC in
                                // seconds.
                                secTest.UpdateTestDesc(MsgList[i - 1].msgType.DeclaredName() + " Message GoodCRC timing error. Measured=" + msg + " (Limit:25us-195us), Start Time of the GoodCRC message: " + MsgList[i].dStartTime.ToString());
                            }
                        }

                    }

                }


            }
            catch (Exception ex)
            {
                Pass = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : ProtocolTest_12_10_21_PROT_GCRC_DUT() -> ", ex);
            }
            return Pass;
        }

        /// <summary>
        /// The list order decides the run order. Each selected entry is matched against six power
        /// test enums, and an entry matching none of them is skipped without any log entry.
        /// </summary>
        public void ExePowerTestCases()
        {
            try
            {
                // EnCustomMode_Evnenor is cleared before the loop, after the loop and in the catch
                // block.
                ModuleHelper.EnCustomMode_Evnenor = false;

                for (int I = 0; I < ModuleHelper.TestCaseList.Count; I++)
                {
                    TestCaseDetails details = ModuleHelper.TestCaseList[I];

                    if (!details.IsSelected)
                        continue;

                    // The stop request is checked before each selected case, so a running case
                    // finishes before the loop returns.
                    if (objHelper.IsuserStopped())
                        return;

                    if (details.TestCaseEnum == ComplianceTestEnum.POWER_SOURCE_POW_SRC_LOAD_P_PC)
                    {
                        objHelper.DebugLogging(details.DisplayName, true, DateTime.Now.ToLongTimeString(), details, false);
                        POWER_SOURCE_POW_SRC_LOAD_P_PC(details);
                        objHelper.DebugLogging(details.DisplayName, false, DateTime.Now.ToLongTimeString(), details, false);
                    }

                    if (details.TestCaseEnum == ComplianceTestEnum.POWER_SOURCE_POW_SRC_LOAD_CP_ACC)
                    {
                        objHelper.DebugLogging(details.DisplayName, true, DateTime.Now.ToLongTimeString(), details, false);
                        POWER_SOURCE_POW_SRC_LOAD_CP_ACC(details);
                        objHelper.DebugLogging(details.DisplayName, false, DateTime.Now.ToLongTimeString(), details, false);
                    }

                    if (details.TestCaseEnum == ComplianceTestEnum.POWER_SOURCE_POW_SRC_TRANS_P_PC)
                    {
                        objHelper.DebugLogging(details.DisplayName, true, DateTime.Now.ToLongTimeString(), details, false);
                        POWER_SOURCE_POW_SRC_TRANS_P_PC(details);
                        objHelper.DebugLogging(details.DisplayName, false, DateTime.Now.ToLongTimeString(), details, false);
                    }

                    if (details.TestCaseEnum == ComplianceTestEnum.POWER_SOURCE_POW_SRC_TRANS_CP_ACC)
                    {
                        objHelper.DebugLogging(details.DisplayName, true, DateTime.Now.ToLongTimeString(), details, false);
                        POWER_SOURCE_POW_SRC_TRANS_CP_ACC(details);
                        objHelper.DebugLogging(details.DisplayName, false, DateTime.Now.ToLongTimeString(), details, false);
                    }

                    if (details.TestCaseEnum == ComplianceTestEnum.POWER_SOURCE_POW_SNK_TRANS_C_CP)
                    {
                        objHelper.DebugLogging(details.DisplayName, true, DateTime.Now.ToLongTimeString(), details, false);
                        POWER_SOURCE_POW_SNK_TRANS_C_CP(details);
                        objHelper.DebugLogging(details.DisplayName, false, DateTime.Now.ToLongTimeString(), details, false);
                    }

                    if (details.TestCaseEnum == ComplianceTestEnum.POWER_SOURCE_POW_SNK_TRANS_PC)
                    {
                        objHelper.DebugLogging(details.DisplayName, true, DateTime.Now.ToLongTimeString(), details, false);
                        POWER_SOURCE_POW_SNK_TRANS_PC(details);
                        objHelper.DebugLogging(details.DisplayName, false, DateTime.Now.ToLongTimeString(), details, false);
                    }

                }
                ModuleHelper.EnCustomMode_Evnenor = false;
            }
            catch (Exception ex)
            {
                ModuleHelper.EnCustomMode_Evnenor = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD2_CTS_Factory_C1-> ExePowerTestCases()" + ex);
            }

            ModuleHelper.EnCustomMode_Evnenor = false;
        }


        /// <summary>
        /// Configure the E-Load to different Current level, in % of Ipsx 
        /// </summary>
        /// <param name="PDOInd"></param>
        /// <param name="IorVlst"></param>
        /// <returns></returns>
        private FwMsgGrp Configure_Current(PsTestSelection PDOInd, List<double> IorVlst)
        {
            // When an exception is caught, the group is replaced by an empty one, so the caller
            // gets no partial sequence.
            FwMsgGrp ItemToSend = new FwMsgGrp();
            // Tester communication is turned off while the messages are built and turned back on
            // in every path that reaches the end.
            DevPdCtrl.IsTesterCommEn = false;
            try
            {

                bool Flag_Overcurrent = false;

                if (ModuleHelper.EnableCapMismatchPortA)
                    Flag_Overcurrent = true;

                // Each percentage adds two messages, an E-Load configuration followed by a
                // Request, so n percentages yield 2n messages in list order.
                for (int i = 0; i < IorVlst.Count; i++)
                {
                    FwMsgCfg Msg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                    double Current_SNK = IorVlst[i];

                    // Sets the load to the given percentage of the PDO current. For example, 50 of
                    // 3 A gives 1.5 A. The call leaves its command bytes in m_databuffer_PDC.
                    DevPdCtrl.ConfigEload(1, PDOInd.Current * (Current_SNK / 100), true, 0, true, 100, VCONNLoading.Negligible, true);

                    Msg.TxTimer = 250;
                    Msg.RxExpTimer = 300;
                    // The buffer is copied into the header and payload list at this point, before
                    // the next DevPdCtrl call overwrites it.
                    Msg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                    ItemToSend.msgList.Add(Msg);
                    Msg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    Msg.UpdateHeader(MsgType.Request, 1, 1, false);
                    Msg.TxTimer = 500;
                    Msg.RxExpTimer = 500;
                    // The object position is PsIndex + 1 because PsIndex counts from zero. The
                    // operating and maximum current both use the same scaled value, and the
                    // EnableCapMismatchPortA setting is passed as the flag argument.
                    DevPdCtrl.RequestPacketSetting(USbRegCode.A_RESPONSE_PACKET_BYTE0, (uint)(PDOInd.PsIndex + 1), PDOInd.Current * (IorVlst[i] / 100),
                        PDOInd.Current * (IorVlst[i] / 100), false, Flag_Overcurrent, true, false, Request_Cfg_Type.NormalPayload, true, false, false, false);
                    byte[] setMsg = DevPdCtrl.m_databuffer_PDC;
                    // Builds the Request data object from the last four buffer bytes, lowest byte
                    // first. For example, final bytes 0x10, 0x20, 0x30, 0x40 give the payload
                    // 0x40302010.
                    uint payload = ((uint)setMsg[setMsg.Length - 1] << 24) | ((uint)setMsg[setMsg.Length - 2] << 16) | ((uint)setMsg[setMsg.Length - 3] << 8) | setMsg[setMsg.Length - 4];
                    Msg.UpdatePayload(new List<uint>() { payload });
                    ItemToSend.msgList.Add(Msg);
                }

                DevPdCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                DevPdCtrl.IsTesterCommEn = true;
                ItemToSend = new FwMsgGrp();

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD2_CTS_Factory_C1 : Configure_Current() -> ", ex);
            }

            DevPdCtrl.IsTesterCommEn = true;

            return ItemToSend;
        }
    }
}
