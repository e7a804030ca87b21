/*
 * A self-test case that drives the PD controller through detach and re-attach sequences on both
 * ports. Configure first resets and detaches the power port and then the data port, each ending
 * with a sink PDO receive. It then sets the data port and the power port as source. Each helper
 * builds a static message group step by step: it sets the tester's controller configuration,
 * copies the resulting m_databuffer_PDC bytes into a message with 500 ms transmit and receive
 * timers, sends the group, enables GoodCRC, and waits for the group's total time.
 */
using System;
using SelvaDex;
using BeltaRex;
using System.Collections.Generic;
using System.Reflection;
using USB_PDModule;
using TestCaseHelper;

namespace C2BrowserApp.Helpers.Controller_Self_Test.Self_TestCases
{
    public class IEC_Self_Test_PDC_Check : TestCase
    {
        ControllerSelfTestHelper objSelfTstHlper = null;
        /// <summary>
        /// The tester config goes to the base class and is reached afterwards through
        /// ObjCommonConfi.
        /// </summary>
        public IEC_Self_Test_PDC_Check(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            objSelfTstHlper = new ControllerSelfTestHelper();
        }
        /// <summary>
        /// PD_Controller.CommPORT is set before each helper call, because the helpers do not choose
        /// a port themselves. The sequence is: power port detach, data port detach, data port as
        /// source, power port as source.
        /// </summary>
        public override bool Configure()
        {
            bool result = false;

            try
            {

                //Check4-------------------------------------------------
                PD_Controller.CommPORT = CommunicationPORT.PowerPort;
                this.DetachPortSetToSink();
                //Check5-------------------------------------------------
                PD_Controller.CommPORT = CommunicationPORT.DataPort;
                this.DetachPortSetToSink();
                //Check6-------------------------------------------------
                #region DataPort.db111 -> Source

                PD_Controller.CommPORT = CommunicationPORT.DataPort;
                // false leaves out the DetachSink step, so the data-port group holds only the
                // SourceCapSelfTest message.
                this.SetSourceAttachPort(false);
                #endregion
                //Check10-------------------------------------------------
                #region PowerPort.db111 -> Source

                PD_Controller.CommPORT = CommunicationPORT.PowerPort;
                // true puts DetachSink ahead of SourceCapSelfTest, giving a two-message group.
                this.SetSourceAttachPort(true);
                #endregion
            }
            catch (Exception ex)
            {
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
            return result;
        }
        private void SetSourceAttachPort(Boolean setPortSource = true)
        {
            try
            {
                FwMsgGrp msgGrp = new FwMsgGrp();
                msgGrp.cfgType = FwMsgCfgType.STATIC;
                // IsTesterCommEn stays false while the messages are built and is set true just
                // before ConfigGroupMsgs sends the group.
                ObjCommonConfi.objTester.IsTesterCommEn = false;


                if (setPortSource)
                {
                    #region -> Detach

                    FwMsgCfg msgInfo2 = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DetachSink);
                    // AddRange copies whatever the buffer holds at this moment. Each
                    // SetControllerConfiguration must therefore sit directly before its AddRange,
                    // since the next call refills the buffer.
                    msgInfo2.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    msgInfo2.TxTimer = 500;
                    msgInfo2.RxExpTimer = 500;
                    msgGrp.msgList.Add(msgInfo2);

                    #endregion -> Detach
                }


                #region -> Attach

                FwMsgCfg msgInfo1 = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.SourceCapSelfTest);
                msgInfo1.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                msgInfo1.TxTimer = 500;
                msgInfo1.RxExpTimer = 500;
                msgGrp.msgList.Add(msgInfo1);

                #endregion -> Attach

                ObjCommonConfi.objTester.IsTesterCommEn = true;

                // Enable_GoodCRC is configured only after the group has been sent. The wait that
                // follows uses the group's summed transmit and receive time.
                ObjCommonConfi.objTester.ConfigGroupMsgs(msgGrp, FwMsgGroupCategory.IEC_ControllerSelfTest);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Enable_GoodCRC);
                ObjCommonConfi.WaitFor(msgGrp.GetTotalTime_TxRx());


            }
            catch (Exception ex)
            {
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
        }
        /// <summary>
        /// Builds up to four messages in this order: SoftReset, DetachSourceLockESM, DetachSource,
        /// and ReceiveSinkPdo when setSink is true. setSink defaults to true, as both calls from
        /// Configure use.
        /// </summary>
        private void DetachPortSetToSink(Boolean setSink = true)
        {
            try
            {
                FwMsgGrp msgGrp = new FwMsgGrp();
                msgGrp.cfgType = FwMsgCfgType.STATIC;
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                #region -> -> Cold Rest

                FwMsgCfg fwmsgCol = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.SoftReset);
                fwmsgCol.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgCol.TxTimer = 500;
                fwmsgCol.RxExpTimer = 500;
                msgGrp.msgList.Add(fwmsgCol);


                #endregion -> Cold Rest

                #region -> -> Cold Rest

                fwmsgCol = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DetachSourceLockESM);
                fwmsgCol.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                fwmsgCol.TxTimer = 500;
                fwmsgCol.RxExpTimer = 500;
                msgGrp.msgList.Add(fwmsgCol);


                #endregion -> Cold Rest

                #region -> Detach

                FwMsgCfg msgInfo2 = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DetachSource);
                msgInfo2.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                msgInfo2.TxTimer = 500;
                msgInfo2.RxExpTimer = 500;
                msgGrp.msgList.Add(msgInfo2);

                #endregion -> Detach


                if (setSink)
                {
                    #region -> -> Receive sink

                    FwMsgCfg msg = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.ReceiveSinkPdo);
                    msg.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
                    msg.TxTimer = 500;
                    msg.RxExpTimer = 500;
                    msgGrp.msgList.Add(msg);

                    #endregion -> Receive sink
                }

                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.ConfigGroupMsgs(msgGrp, FwMsgGroupCategory.IEC_ControllerSelfTest);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.Enable_GoodCRC);
                ObjCommonConfi.WaitFor(msgGrp.GetTotalTime_TxRx());

            }
            catch (Exception ex)
            {
                objSelfTstHlper.LogException(MethodBase.GetCurrentMethod().Name, ex);
            }
        }
    }
}
