/*
 * Groups a captured USB-PD message list into atomic message sequences (AMS) and grades each one.
 * ValidateAtomicMessageSequence drives the flow. IsAMSStart picks a starting message,
 * ExpectedMsgSequence lists the allowed alternative sequences, and GetPDMessageSequence walks the
 * capture with GetPDMsg and GetPDMsgResponseFromList to match replies, GoodCRCs and chunks.
 * GetAMSStatus then grades completeness, and SetDUTPortBehavior records the DUT's power, data,
 * VCONN and EPR state into DUTState, keyed by capture index. The reset and swap flags and their
 * indexes persist across calls, so results depend on the order in which sequences are validated.
 * MergeAtomicSequences is a later pass that folds the sequences following an EPR mode entry under
 * that entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule;

namespace NorveVo.AMS_validation
{
    /// <summary>
    /// Represents USB-PD power state machine
    /// </summary>
    public class PDStateMachine
    {       
        /// <summary>
        /// Holds the DUT port behaviour
        /// </summary>
        public DUTPortBehaviour DUTState;
        /// <summary>
        /// Flag is used to turn on and off the packet initiator validation
        /// </summary>
        public bool ValidatePacketInitiator = true;
        /// <summary>
        /// Messages of the capture being validated, for the AMS log
        /// </summary>
        public AMSLogHolder objLogHolder = null;
               
        /// <summary>
        /// Flag is used to store Hard reset, Power role swap status
        /// </summary>
        private bool IsPRSwaporSRPrevAMS = false;
        /// <summary>
        /// Set when a data role swap completes. Together with DRSwapInd, it makes
        /// UpdatePowerNegotiationSeq require a hard reset marker after the swap before recording a
        /// new negotiation. SetDUTPortBehavior clears it once such a marker is seen before a later
        /// AMS ends.
        /// </summary>
        private bool IsDRbitset = false;
        /// <summary>
        /// Set whenever a hard reset AMS is processed, whether complete or not. It pairs with HRInd
        /// in the same way that IsDRbitset pairs with DRSwapInd.
        /// </summary>
        private bool IsHR = false;

        /// <summary>
        /// These hold capture indexes: the GlobalSpIndex of the AMS that set the matching flag.
        /// They are used as lower bounds when searching for later reset markers. A value of 0 means
        /// no index is held, which is why the clearing code checks for values above 0 before
        /// resetting.
        /// </summary>
        private int HRInd = 0;
        private int DRSwapInd = 0;
        /// <summary>
        /// SRPRSwapInd is shared by power role swaps, fast role swaps and soft resets, so whichever
        /// of them came last sets it, and one reset marker after it clears the shared flag.
        /// </summary>
        private int SRPRSwapInd = 0;

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="tstObj">Represents test result object</param>
        public PDStateMachine(PDTestResult tstObj = null)
        {
            // A new instance starts with an empty role history, so GetLastSeq hands back a default
            // PowerDataRoles until the first negotiation is recorded.
            DUTState = new DUTPortBehaviour();
            ValidatePacketInitiator = true;           
            IsPRSwaporSRPrevAMS = false;
            IsDRbitset = false;
            IsHR = false;
            DRSwapInd = 0;
            SRPRSwapInd = 0;
        }

        /// <summary>
        /// Function to Map expected AMS to list of PD messages
        /// </summary>
        /// <param name="msg">Represents PD message</param>
        /// <param name="mslst">Represents list of PD messages</param>
        /// <returns>Returns list of expected AMS sequences</returns>
        public List<ExpectedAMSSequence> ExpectedMsgSequence(PDMessage msg, List<PDMessage> mslst)
        {
            // Every alternative built below starts with the same element, which describes msg
            // itself. Later elements give the message type, sender and secondary type of each
            // expected reply. Sender flags are relative: _testerMsg marks the initiator and
            // !_testerMsg the responder. For example, for a tester SOURCE_CAP, _testerMsg is true,
            // so the first alternative expects REQUEST from the DUT (false), then ACCEPT and
            // PS_RDY from the tester (true).
            List<ExpectedAMSSequence> amsMatchLst = new List<ExpectedAMSSequence>();
            try
            {
                List<AMSElement> eleList = new List<AMSElement>();
                // A null msg yields an empty list, which GetPDMessageSequence treats as "No
                // matching AMS".
                if (msg != null)
                {
                    bool _testerMsg = msg.IsTesterMsg;
                    // Each case adds its alternatives in a fixed order. GetDesiredSequence tries
                    // them in list order, and a later alternative that matches the same reply
                    // replaces an earlier one. Order therefore matters only when two alternatives
                    // expect the same reply at the same position.
                    switch (msg.msgType)
                    {
                        // Power negotiation opened by capabilities. The receiver sends Request,
                        // and the capabilities sender answers with Accept then PS_RDY, or with
                        // Reject, or with Wait. The Accept path is four elements long; the others
                        // are three.
                        case MsgType.SOURCE_CAP:
                            {
                                eleList.Add(new AMSElement(MsgType.SOURCE_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REQUEST, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.PS_RDY, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                // Each alternative starts from a new list rather than clearing the
                                // previous one.
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.SOURCE_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REQUEST, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.SOURCE_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REQUEST, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.WAIT, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // A Request that opens its own AMS expects replies from the other side:
                        // Accept followed by PS_RDY, or Reject, or Wait.
                        case MsgType.REQUEST:
                            {
                                eleList.Add(new AMSElement(MsgType.REQUEST, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.PS_RDY, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                //Alternative sequence
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.REQUEST, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                //Alternative sequence 2
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.REQUEST, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.WAIT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // Data role swap has no PS_RDY step, so every alternative ends at the
                        // first reply. SetDUTPortBehavior later reads element 1, the reply, to
                        // find where the new data role starts.
                        case MsgType.SWAP_DR:
                            {
                                eleList.Add(new AMSElement(MsgType.SWAP_DR, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.SWAP_DR, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.SWAP_DR, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.SWAP_DR, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.WAIT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // VDM elements are built from the command and command type rather than a
                        // message type, so GetPDMsg and GetDesiredSequence compare the VDM fields.
                        // The allowed replies are ACK, NAK or BUSY for the same command,
                        // Not_Supported, or the same command type sent back from the other side.
                        case MsgType.VDM_CMD_INIT:
                            {
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(msg.vdmCmd, msg.vdmCmdType, _testerMsg));
                                eleList.Add(new AMSElement(msg.vdmCmd, VDM_CMD_Type.ACK, !_testerMsg));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(msg.vdmCmd, msg.vdmCmdType, _testerMsg));
                                eleList.Add(new AMSElement(msg.vdmCmd, VDM_CMD_Type.NAK, !_testerMsg));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(msg.vdmCmd, msg.vdmCmdType, _testerMsg));
                                eleList.Add(new AMSElement(msg.vdmCmd, VDM_CMD_Type.BUSY, !_testerMsg));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(msg.vdmCmd, msg.vdmCmdType, _testerMsg));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                //Pkt responsible for GoodCRC missing handling
                                eleList = new List<AMSElement>();
                                // This single-element alternative is what
                                // MapExpectedAMSSeq_OnePlus falls back to when no reply matches,
                                // so an unanswered VDM still yields a result.
                                eleList.Add(new AMSElement(msg.vdmCmd, msg.vdmCmdType, _testerMsg));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                //Alt sequence
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(msg.vdmCmd, msg.vdmCmdType, _testerMsg));
                                eleList.Add(new AMSElement(msg.vdmCmd, msg.vdmCmdType, !_testerMsg));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        case MsgType.SWAP_PR:
                        case MsgType.FR_SWAP:
                            {
                                // Power role swap and fast role swap share one table.
                                // requestMsgtype keeps the actual type, so the first element
                                // matches the message that opened the AMS.
                                MsgType requestMsgtype = msg.msgType;
                                eleList.Add(new AMSElement(requestMsgtype, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                //Accept messages are to handled based on Tester or DUT role swap request initiation
                                bool bflag = true;
                                // bflag decides which side sends the first PS_RDY; the opposite
                                // side sends the second. A tester acting as source that sends the
                                // swap, or a DUT acting as sink that sends it, gives false, so the
                                // DUT's PS_RDY (IsTesterMsg false) is expected first. In every
                                // other role and sender combination, the tester's PS_RDY comes
                                // first.
                                if ((msg.msgPwrRole == Port_Power_Role.PWR_SOURCE & _testerMsg) ||
                                    (!_testerMsg & msg.msgPwrRole == Port_Power_Role.PWR_SINK))
                                    bflag = false;

                                //Accept message to be available in both test scenarios (Tester or DUT role swap request initiation)
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(requestMsgtype, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                // Element 2, the first PS_RDY, is the index SetDUTPortBehavior
                                // uses as the point where the new power role takes effect.
                                eleList.Add(new AMSElement(MsgType.PS_RDY, bflag, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.PS_RDY, !bflag, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                //Not supported response
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(requestMsgtype, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                //Wait response
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(requestMsgtype, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.WAIT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                // Only a fast role swap accepts the request on its own, with no
                                // reply, as a complete alternative.
                                if (requestMsgtype == MsgType.FR_SWAP)
                                {
                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(requestMsgtype, _testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                }
                                break;
                            }
                        // VCONN swap allows the final PS_RDY from either side, so the two Accept
                        // alternatives differ only in who sends PS_RDY. Both are three elements
                        // long, which SetDUTPortBehavior relies on when it reads element 2.
                        case MsgType.DO_VCONN_SWAP:
                            {
                                eleList.Add(new AMSElement(MsgType.DO_VCONN_SWAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.PS_RDY, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DO_VCONN_SWAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.PS_RDY, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DO_VCONN_SWAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DO_VCONN_SWAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.WAIT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DO_VCONN_SWAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // Sink capability query: answered by Sink_Capabilities, Reject or
                        // Not_Supported, each alternative two elements long.
                        case MsgType.GET_SINK_CAP:
                            {
                                eleList.Add(new AMSElement(MsgType.GET_SINK_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.SINK_CAP, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_SINK_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_SINK_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // The first three alternatives follow Get_Source_Cap through the
                        // negotiation it can trigger: the capabilities reply, a Request by the
                        // asker, then Wait, Reject, or Accept and PS_RDY. Later alternatives cover
                        // Not_Supported, Reject, or capabilities with no Request after them. At
                        // five elements, the Accept chain is among the longest built here, within
                        // the six positions MapExpectedAMSSeq_OnePlus can walk.
                        case MsgType.GET_SRC_CAP:
                            {
                                eleList.Add(new AMSElement(MsgType.GET_SRC_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.SOURCE_CAP, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REQUEST, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.WAIT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_SRC_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.SOURCE_CAP, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REQUEST, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_SRC_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.SOURCE_CAP, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REQUEST, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.PS_RDY, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_SRC_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_SRC_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_SRC_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.SOURCE_CAP, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // Soft reset expects Accept or Reject. SetDUTPortBehavior treats a
                        // completed, non-rejected soft reset like a power role swap for the
                        // SRPRSwapInd tracking.
                        case MsgType.DO_SOFTRESET:
                            {
                                eleList.Add(new AMSElement(MsgType.DO_SOFTRESET, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DO_SOFTRESET, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // Hard reset is a single element with no reply, so MapAllAMSElement marks
                        // the AMS matched as soon as the hard reset itself is found.
                        case MsgType.HARD_RESET:
                            {
                                eleList.Add(new AMSElement(MsgType.HARD_RESET, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // BIST alternatives depend on BistType. A BIST type not listed leaves
                        // eleList empty, so the generic single-element fallback below applies.
                        case MsgType.BIST:
                            {
                                switch (msg.BistType)
                                {
                                    case BIST_TYPE.Carrier_Mode:
                                        eleList = new List<AMSElement>();
                                        eleList.Add(new AMSElement(MsgType.BIST, BIST_TYPE.Carrier_Mode, _testerMsg));
                                        // The reply is matched as a BIST with BIST_RESPONSE as its
                                        // secondary type, not by BIST mode.
                                        eleList.Add(new AMSElement(MsgType.BIST, !_testerMsg, MsgTypeSec.BIST_RESPONSE));
                                        amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                        break;
                                    case BIST_TYPE.BIST_Shared_Cap:
                                        eleList = new List<AMSElement>();
                                        eleList.Add(new AMSElement(MsgType.BIST, _testerMsg, MsgTypeSec.NONE));
                                        amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                        break;
                                    case BIST_TYPE.Test_Data:
                                        eleList = new List<AMSElement>();
                                        eleList.Add(new AMSElement(MsgType.BIST, BIST_TYPE.Test_Data, _testerMsg));
                                        eleList.Add(new AMSElement(MsgType.BIST, !_testerMsg, MsgTypeSec.BIST_RESPONSE));
                                        amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                        break;

                                }
                                break;
                            }
                        // Status request: a Status reply, Not_Supported, Reject, or the request
                        // alone with nothing after it.
                        case MsgType.DATA_BATTERY_STATUS:
                            {
                                eleList.Add(new AMSElement(MsgType.DATA_BATTERY_STATUS, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.STATUS, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DATA_BATTERY_STATUS, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DATA_BATTERY_STATUS, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DATA_BATTERY_STATUS, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                break;
                            }
                        // Manufacturer info request: the info reply, Not_Supported, Reject, or the
                        // request alone.
                        case MsgType.GET_MANUFACTURE_INFO:
                            {
                                eleList.Add(new AMSElement(MsgType.GET_MANUFACTURE_INFO, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.MANUFACTURE_INFO, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_MANUFACTURE_INFO, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_MANUFACTURE_INFO, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_MANUFACTURE_INFO, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                break;
                            }
                        // This case and the following query cases up to GET_PPS_STATUS each allow
                        // only the data reply or Not_Supported.
                        case MsgType.GET_SRC_CAP_EXT:
                            {
                                eleList.Add(new AMSElement(MsgType.GET_SRC_CAP_EXT, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.SOURCE_CAP_EXT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_SRC_CAP_EXT, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                break;
                            }
                        case MsgType.GET_SINK_CAP_EXT:
                            {
                                eleList.Add(new AMSElement(MsgType.GET_SINK_CAP_EXT, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.SINK_CAP_EXT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_SINK_CAP_EXT, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                break;
                            }
                        case MsgType.GET_COUNTRY_CODES:
                            {
                                eleList.Add(new AMSElement(MsgType.GET_COUNTRY_CODES, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.COUNTRY_CODES, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_COUNTRY_CODES, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                break;
                            }
                        case MsgType.GET_COUNTRY_INFO:
                            {
                                eleList.Add(new AMSElement(MsgType.GET_COUNTRY_INFO, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.COUNTRY_INFO, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_COUNTRY_INFO, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        case MsgType.GET_BATTERY_STATUS:
                            {
                                eleList.Add(new AMSElement(MsgType.GET_BATTERY_STATUS, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.BATTERY_STATUS, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_BATTERY_STATUS, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        case MsgType.GET_BATTERY_CAP:
                            {
                                eleList.Add(new AMSElement(MsgType.GET_BATTERY_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.BATTERY_CAP, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_BATTERY_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        case MsgType.GET_PPS_STATUS:
                            {
                                eleList.Add(new AMSElement(MsgType.GET_PPS_STATUS, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.PPS_STATUS, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_PPS_STATUS, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                break;
                            }
                        // Security request: a security reply, Not_Supported, or the request alone.
                        case MsgType.SECURITY:
                            {
                                eleList.Add(new AMSElement(MsgType.SECURITY, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.SECURITY_RESPONSE, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.SECURITY, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.SECURITY, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // Extended messages get alternatives only when the Chunked bit in the
                        // header reads 1. For an unchunked one the list stays empty, and the
                        // generic fallback gives a single element.
                        case MsgType.EXTENDED:
                            {
                                PDOElement eleChkd = new PDOElement();
                                PDOData headerData = UsbPDHelper.GetHeaderDetails(msg.Header, msg.sopType, msg.msgType);
                                // GetHeaderDetails decodes the header fields for this SOP and
                                // type, and TryGetHeaderMsgElement pulls the Chunked field out
                                // into eleChkd.
                                UsbPDHelper.TryGetHeaderMsgElement(headerData, PDOEnum.Chunked, out eleChkd);
                                if (eleChkd.ParamValue == 1)
                                {
                                    eleList.Add(new AMSElement(MsgType.EXTENDED, _testerMsg, MsgTypeSec.NONE));
                                    eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EXTENDED, _testerMsg, MsgTypeSec.NONE));
                                    eleList.Add(new AMSElement(MsgType.EXTENDED, !_testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EXTENDED, _testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                }
                                break;
                            }
                        // Alert expects no data reply: the alternatives are Not_Supported or the
                        // alert alone.
                        case MsgType.ALERT:
                            {
                                eleList.Add(new AMSElement(MsgType.ALERT, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.ALERT, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // Cable reset and Ping are single elements with no reply.
                        case MsgType.CABLE_RESET:
                            {
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.CABLE_RESET, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        case MsgType.PING:
                            {
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.PING, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // EPR capabilities mirror SOURCE_CAP. The receiver sends EPR_Request, and
                        // the capabilities sender replies with Accept and PS_RDY, Reject, Wait or
                        // Not_Supported.
                        case MsgType.EPR_SRC_CAP:
                            {
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.EPR_SRC_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.EPR_REQUEST, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.PS_RDY, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.EPR_SRC_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.EPR_REQUEST, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.EPR_SRC_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.EPR_REQUEST, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.WAIT, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.EPR_SRC_CAP, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.EPR_REQUEST, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // An EPR_Request that opens its own AMS expects replies from the other
                        // side: Accept and PS_RDY, Reject, or Wait.
                        case MsgType.EPR_REQUEST:
                            {
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.EPR_REQUEST, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.PS_RDY, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.EPR_REQUEST, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.EPR_REQUEST, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.WAIT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // A firmware update request allows only the matching response as its
                        // reply.
                        case MsgType.FW_UPDATE_REQUEST:
                            {
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.FW_UPDATE_REQUEST, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.FW_UPDATE_RESPONSE, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // EPR_Mode is split by its secondary type. Only Enter expects a reply
                        // (Enter_Ack, Fail or Not_Supported); Success, Fail, Exit and Reserved
                        // stand alone. Any other secondary value adds nothing here, and the
                        // generic fallback then builds one element with secondary type NONE.
                        case MsgType.EPR_MODE:
                            {
                                if ((int)msg.msgTypeSec == (int)MsgTypeSec.ENTER)
                                {
                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE, _testerMsg, MsgTypeSec.ENTER));
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE, !_testerMsg, MsgTypeSec.ENTER_ACK));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE, _testerMsg, MsgTypeSec.ENTER));
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE, !_testerMsg, MsgTypeSec.FAIL));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE, _testerMsg, MsgTypeSec.ENTER));
                                    eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                }
                                else if ((int)msg.msgTypeSec == (int)MsgTypeSec.SUCCESS)
                                {
                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE, _testerMsg, MsgTypeSec.SUCCESS));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                }
                                else if ((int)msg.msgTypeSec == (int)MsgTypeSec.FAIL)
                                {
                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE, _testerMsg, MsgTypeSec.FAIL));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                }
                                else if ((int)msg.msgTypeSec == (int)MsgTypeSec.EXIT)
                                {
                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE, _testerMsg, MsgTypeSec.EXIT));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                }
                                else if ((int)msg.msgTypeSec == (int)MsgTypeSec.RESERVED)
                                {
                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE, _testerMsg, MsgTypeSec.RESERVED));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                }
                                break;
                            }
                        // EPR_MODE_NEW is split by secondary type into EPR source capability
                        // requests, EPR sink capability requests and keep-alive. Other secondary
                        // values fall to the generic fallback.
                        case MsgType.EPR_MODE_NEW:
                            {
                                if ((int)msg.msgTypeSec == (int)MsgTypeSec.EPR_GET_SRC_CAP)
                                {
                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE_NEW, _testerMsg, MsgTypeSec.EPR_GET_SRC_CAP));
                                    eleList.Add(new AMSElement(MsgType.EPR_SRC_CAP, !_testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE_NEW, _testerMsg, MsgTypeSec.EPR_GET_SRC_CAP));
                                    eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE_NEW, _testerMsg, MsgTypeSec.EPR_GET_SRC_CAP));
                                    eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                    // A source capability request may carry straight on into EPR
                                    // negotiation, so full five-element chains ending in Accept
                                    // and PS_RDY, or in Reject, are listed as well.
                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE_NEW, _testerMsg, MsgTypeSec.EPR_GET_SRC_CAP));
                                    eleList.Add(new AMSElement(MsgType.EPR_SRC_CAP, !_testerMsg, MsgTypeSec.NONE));
                                    eleList.Add(new AMSElement(MsgType.EPR_REQUEST, _testerMsg, MsgTypeSec.NONE));
                                    eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                    eleList.Add(new AMSElement(MsgType.PS_RDY, !_testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE_NEW, _testerMsg, MsgTypeSec.EPR_GET_SRC_CAP));
                                    eleList.Add(new AMSElement(MsgType.EPR_SRC_CAP, !_testerMsg, MsgTypeSec.NONE));
                                    eleList.Add(new AMSElement(MsgType.EPR_REQUEST, _testerMsg, MsgTypeSec.NONE));
                                    eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                }
                                else if ((int)msg.msgTypeSec == (int)MsgTypeSec.EPR_GET_SNK_CAP)
                                {
                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE_NEW, _testerMsg, MsgTypeSec.EPR_GET_SNK_CAP));
                                    eleList.Add(new AMSElement(MsgType.EPR_SINK_CAP, !_testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE_NEW, _testerMsg, MsgTypeSec.EPR_GET_SNK_CAP));
                                    eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE_NEW, _testerMsg, MsgTypeSec.EPR_GET_SNK_CAP));
                                    eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                }
                                else if ((int)msg.msgTypeSec == (int)MsgTypeSec.EPR_KEEP_ALIVE)
                                {
                                    eleList = new List<AMSElement>();
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE_NEW, _testerMsg, MsgTypeSec.EPR_KEEP_ALIVE));
                                    eleList.Add(new AMSElement(MsgType.EPR_MODE_NEW, !_testerMsg, MsgTypeSec.EPR_KEEP_ALIVE_ACK));
                                    amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                }
                                break;
                            }
                        // GotoMin is accepted alone, or followed by PS_RDY from the same side that
                        // sent it.
                        case MsgType.DO_GOTOMIN:
                            {
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DO_GOTOMIN, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DO_GOTOMIN, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.PS_RDY, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        case MsgType.GET_SOURCE_INFO:
                            {
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_SOURCE_INFO, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.SOURCE_INFO, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_SOURCE_INFO, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // Get_Revision: a Revision reply, the request alone, or Not_Supported.
                        case MsgType.GET_REVISION:
                            {
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_REVISION, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REVISION, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_REVISION, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.GET_REVISION, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // Data reset allows Not_Supported. It also allows Accept followed by
                        // Data_Reset_Complete from either side, or Accept, PS_RDY and
                        // Data_Reset_Complete with the last two sent by opposite sides.
                        case MsgType.DATA_RESET:
                            {
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DATA_RESET, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DATA_RESET, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.DATA_RESET_COMPLETE, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DATA_RESET, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.DATA_RESET_COMPLETE, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DATA_RESET, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.PS_RDY, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.DATA_RESET_COMPLETE, _testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.DATA_RESET, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.PS_RDY, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.DATA_RESET_COMPLETE, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // Enter_USB: a single reply of Wait, Accept, Reject or Not_Supported.
                        case MsgType.ENTER_USB:
                            {
                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.ENTER_USB, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.WAIT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.ENTER_USB, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.ACCEPT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.ENTER_USB, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.REJECT, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));

                                eleList = new List<AMSElement>();
                                eleList.Add(new AMSElement(MsgType.ENTER_USB, _testerMsg, MsgTypeSec.NONE));
                                eleList.Add(new AMSElement(MsgType.NOT_SUPPORTED, !_testerMsg, MsgTypeSec.NONE));
                                amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                                break;
                            }
                        // Reply-only types build nothing here. The fallback below gives them one
                        // element, so a stray reply still forms its own AMS.
                        case MsgType.ACCEPT:
                        case MsgType.REJECT:
                        case MsgType.PS_RDY:
                        case MsgType.WAIT:
                        case MsgType.SINK_CAP:
                        case MsgType.NOT_SUPPORTED:
                        case MsgType.BATTERY_STATUS:
                        case MsgType.SOURCE_CAP_EXT:
                        case MsgType.STATUS:
                        case MsgType.BATTERY_CAP:
                        case MsgType.MANUFACTURE_INFO:
                        case MsgType.REVISION:
                        case MsgType.FW_UPDATE_RESPONSE:
                        case MsgType.SOURCE_INFO:
                            break;
                        default:
                            break;
                    }
                    //Handling generic scenario for all messages. For ex: if DUT message get Flipped
                    if (eleList.Count == 0)
                    {
                        // Any message that built no alternative above gets one sequence holding
                        // only itself. The returned list is therefore empty only for a null msg,
                        // or when an exception stops the method first.
                        eleList = new List<AMSElement>();
                        eleList.Add(new AMSElement(msg.msgType, _testerMsg, MsgTypeSec.NONE));
                        amsMatchLst.Add(new ExpectedAMSSequence(eleList));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and whatever alternatives were built before the failure are
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "PDStateMachine -> ExpectedMsgSequence " + ex.ToString());
            }
            return amsMatchLst;
        }

        /// <summary>
        /// Function to get AMS Name
        /// </summary>
        /// <param name="msg">Represents PD message</param>
        /// <returns>Returns AMS name</returns>
        public static AMSName GetAMSName(PDMessage msg)
        {
            // Maps the opening message to an AMS name; VDM, EPR_Mode and EPR_MODE_NEW also look at
            // a second field. Reply-only types, FW_UPDATE_REQUEST, and VDM or EPR secondary values
            // not listed stay NONE and are logged. A null msg throws inside the try, is logged,
            // and also returns NONE.
            AMSName amsName = AMSName.NONE;
            try
            {
                switch (msg.msgType)
                {
                    case MsgType.SOURCE_CAP:
                        amsName = AMSName.Power_Negotiation;
                        break;
                    case MsgType.DO_GOTOMIN:
                        amsName = AMSName.GotoMin;
                        break;
                    case MsgType.SWAP_PR:
                        amsName = AMSName.Power_Role_Swap;
                        break;
                    case MsgType.VDM_CMD_INIT:
                        // Only the listed VDM commands have a name; any other command keeps NONE
                        // and triggers the log below.
                        if (msg.vdmCmd == VDM_CMD.DISCOVER_IDENTITY)
                            amsName = AMSName.Discover_Identity;
                        else if (msg.vdmCmd == VDM_CMD.DISCOVER_SVIDS)
                            amsName = AMSName.Discover_SVIDs;
                        else if (msg.vdmCmd == VDM_CMD.DISCOVER_MODES)
                            amsName = AMSName.Discover_Modes;
                        else if (msg.vdmCmd == VDM_CMD.ENTER_MODE)
                            amsName = AMSName.DFP_to_UFP_Enter_Mode;
                        else if (msg.vdmCmd == VDM_CMD.EXIT_MODE)
                            amsName = AMSName.DFP_to_UFP_Exit_Mode;
                        else if (msg.vdmCmd == VDM_CMD.ATTENTION)
                            amsName = AMSName.Attention;
                        else if (msg.vdmCmd == VDM_CMD.DP_CONFIGURE)
                            amsName = AMSName.DpConfigure;
                        else if (msg.vdmCmd == VDM_CMD.DP_STATUS_UPDATE)
                            amsName = AMSName.DpStatusUpdate;
                        else if (msg.vdmCmd == VDM_CMD.UNSTRUCTURED_VDM)
                            amsName = AMSName.UnstructuredVDM;
                        break;
                    case MsgType.DO_SOFTRESET:
                        amsName = AMSName.Soft_Reset;
                        break;
                    case MsgType.HARD_RESET:
                        amsName = AMSName.Hard_Reset;
                        break;
                    case MsgType.DO_VCONN_SWAP:
                        amsName = AMSName.VCONN_Swap;
                        break;
                    case MsgType.SWAP_DR:
                        amsName = AMSName.Data_Role_Swap;
                        break;
                    case MsgType.DATA_BATTERY_STATUS:
                        amsName = AMSName.Getting_Source_Sink_Status;
                        break;
                    case MsgType.GET_SINK_CAP:
                        amsName = AMSName.Get_Sink_Capabilities;
                        break;
                    case MsgType.GET_SRC_CAP:
                        amsName = AMSName.Get_Source_Capabilities;
                        break;
                    case MsgType.GET_COUNTRY_CODES:
                        amsName = AMSName.Country_Codes;
                        break;
                    case MsgType.GET_COUNTRY_INFO:
                        amsName = AMSName.Country_Info;
                        break;
                    case MsgType.GET_BATTERY_CAP:
                        amsName = AMSName.Getting_Battery_Capabilities;
                        break;
                    case MsgType.GET_BATTERY_STATUS:
                        amsName = AMSName.Getting_Battery_Status;
                        break;
                    case MsgType.GET_SRC_CAP_EXT:
                        amsName = AMSName.Getting_Source_Extended_Capabilities;
                        break;
                    case MsgType.GET_MANUFACTURE_INFO:
                        amsName = AMSName.Getting_Manufacturer_Information;
                        break;
                    case MsgType.GET_SINK_CAP_EXT:
                        amsName = AMSName.Getting_Sink_Extended_Capabilities;
                        break;
                    case MsgType.FR_SWAP:
                        amsName = AMSName.Fast_Role_Swap;
                        break;
                    case MsgType.GET_PPS_STATUS:
                        amsName = AMSName.Get_PPS_Status;
                        break;
                    case MsgType.REQUEST:
                        amsName = AMSName.Request;
                        break;
                    // Every extended message maps to Reserved, whatever its contents.
                    case MsgType.EXTENDED:
                        amsName = AMSName.Reserved;
                        break;
                    case MsgType.ALERT:
                        amsName = AMSName.Alert;
                        break;
                    case MsgType.PING:
                        amsName = AMSName.Ping;
                        break;
                    case MsgType.CABLE_RESET:
                        amsName = AMSName.Cable_Reset;
                        break;
                    case MsgType.SECURITY:
                        amsName = AMSName.Security;
                        break;
                    case MsgType.BIST:
                        amsName = AMSName.Built_in_Self_Test_BIST;
                        break;
                    case MsgType.EPR_SRC_CAP:
                        amsName = AMSName.EPR_Source_Capabilities;
                        break;
                    case MsgType.EPR_MODE:
                        {
                            if ((int)msg.msgTypeSec == (int)MsgTypeSec.ENTER)
                                amsName = AMSName.EPR_Mode_Enter;
                            else if ((int)msg.msgTypeSec == (int)MsgTypeSec.SUCCESS)
                                amsName = AMSName.EPR_Mode_Success;
                            else if ((int)msg.msgTypeSec == (int)MsgTypeSec.FAIL)
                                amsName = AMSName.EPR_Mode_Fail;
                            else if ((int)msg.msgTypeSec == (int)MsgTypeSec.EXIT)
                                amsName = AMSName.EPR_Mode_Exit;
                            else if ((int)msg.msgTypeSec == (int)MsgTypeSec.RESERVED)
                                amsName = AMSName.EPR_Mode_Reserved;
                            break;
                        }
                    case MsgType.EPR_REQUEST:
                        amsName = AMSName.EPR_Request;
                        break;
                    case MsgType.EPR_MODE_NEW:
                        {
                            if ((int)msg.msgTypeSec == (int)MsgTypeSec.EPR_GET_SRC_CAP)
                                amsName = AMSName.EPR_Get_Src_Cap;
                            else if ((int)msg.msgTypeSec == (int)MsgTypeSec.EPR_GET_SNK_CAP)
                                amsName = AMSName.EPR_Get_Snk_Cap;
                            else if ((int)msg.msgTypeSec == (int)MsgTypeSec.EPR_KEEP_ALIVE)
                                amsName = AMSName.EPR_KeepAlive;
                            break;
                        }
                    case MsgType.GET_SOURCE_INFO:
                        amsName = AMSName.Get_Source_Info;
                        break;
                    case MsgType.GET_REVISION:
                        amsName = AMSName.Get_Revision;
                        break;
                    case MsgType.DATA_RESET:
                        amsName = AMSName.Data_Reset;
                        break;
                    case MsgType.ENTER_USB:
                        amsName = AMSName.Enter_USB;
                        break;
                    case MsgType.ACCEPT:
                    case MsgType.REJECT:
                    case MsgType.PS_RDY:
                    case MsgType.WAIT:
                    case MsgType.SINK_CAP:
                    case MsgType.NOT_SUPPORTED:
                    case MsgType.BATTERY_STATUS:
                    case MsgType.SOURCE_CAP_EXT:
                    case MsgType.STATUS:
                    case MsgType.BATTERY_CAP:
                    case MsgType.MANUFACTURE_INFO:
                    case MsgType.REVISION:
                    case MsgType.FW_UPDATE_REQUEST:
                    case MsgType.FW_UPDATE_RESPONSE:
                    case MsgType.SOURCE_INFO:
                        break;
                }

                // Response-only types map to NONE and are logged as an error.
                if (amsName == AMSName.NONE)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "AMS generator critical error: AMS name is not updated");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "PDStateMachine -> GetAMSName " + ex.ToString());
            }
            return amsName;
        }

        /// <summary>
        /// Function to get the PD message sequence
        /// </summary>
        /// <param name="amsseq">'In/Out'. Atomic message sequence</param>
        /// <param name="amsSeqLst">List of expected AMS sequences</param>
        /// <param name="mslst">List of PD messages</param>
        /// <param name="firstPDM">PD message</param>
        /// <returns>Returns true or false based on the PD message sequence match with protocol</returns>
        private bool GetPDMessageSequence(ref AtomicMessageSequence amsseq, List<ExpectedAMSSequence> amsSeqLst, List<PDMessage> mslst, PDMessage firstPDM)
        {
            // Matches the opening element in the capture, then hands the rest to MapAllAMSElement.
            // bRet is true only when MapAllAMSElement settles on an alternative. On every path
            // that does not throw, amsseq.UpdateObtainedAMSSeq receives desiredSeq. That is the
            // first alternative when matching stops early, the chosen one otherwise, and a blank
            // one when no alternatives were given.
            bool bRet = false;
            bool binterrupted = false;
            ExpectedAMSSequence desiredSeq = new ExpectedAMSSequence();
            try
            {
                if (amsSeqLst != null && amsSeqLst.Count > 0)
                {
                    ValidateMsgSeq valMsg;
                    int iRetCount = 0;
                    int iFirstIndex = -1;

                    // Every alternative from ExpectedMsgSequence begins with the same element, so
                    // the first alternative's element 0 describes the opening message for all of
                    // them.
                    desiredSeq = amsSeqLst[0];

                    valMsg = new ValidateMsgSeq(desiredSeq.AmsElement[0].ReqMsgType,
                                                        desiredSeq.AmsElement[0].IsTesterMsg, 0, firstPDM.sopType, 0, desiredSeq.AmsElement[0].ReqMsgTypeSec);
                    // VDM openings are searched by command and command type instead, using the VDM
                    // form of ValidateMsgSeq.
                    if (firstPDM.msgType == MsgType.VDM_CMD_INIT)
                    {
                        valMsg = new ValidateMsgSeq(desiredSeq.AmsElement[0].VdmCMD,
                                                        desiredSeq.AmsElement[0].VdmCMDTy, desiredSeq.AmsElement[0].IsTesterMsg, 0, firstPDM.sopType, 0,MsgType.VDM_CMD_INIT);
                    }
                    // ActualGlobalIndex is used directly as a position in mslst. GetPDMsg returns
                    // the last of any back-to-back retries of the opening message. iRetCount holds
                    // the number of copies after the first, and iFirstIndex points at the first
                    // copy.
                    PDMessage msg = GetPDMsg(mslst, valMsg, firstPDM.ActualGlobalIndex, out iRetCount, out iFirstIndex);
                    int mslstInd = -1;

                    if (msg != null)
                    {
                        bool bExtChkd = false; PDMessage LastMessage;

                        // bExtChkd is true only when the match is a chunked extended message that
                        // asks for more chunks; that flag starts the chunk loop in
                        // UpdateChunkDetails.
                        bExtChkd = CheckExtChkdStatus(msg);

                        mslstInd = msg.ActualGlobalIndex;
                        LastMessage = msg;

                        // Chunk collection runs for any opening type except EXTENDED itself. For
                        // other types, LastMessage then ends on the last chunk collected, so reply
                        // matching starts after it.
                        if(LastMessage.msgType!= MsgType.EXTENDED)
                            UpdateChunkDetails(mslst, desiredSeq, valMsg, msg, 0, ref mslstInd, ref bExtChkd, ref LastMessage);
                        // Copies the first match's index, retry count, first-copy index and chunk
                        // details into element 0 of every alternative. Whichever alternative wins
                        // later then already has its opening element filled.
                        UpdateFirstPktToAllAMS(amsSeqLst, iRetCount, iFirstIndex, msg, desiredSeq);

                        MapAllAMSElement(amsseq, amsSeqLst, mslst, ref bRet, ref binterrupted, ref desiredSeq, ref valMsg, LastMessage, ref mslstInd);
                    }
                    else
                    {
                        // No copy of the opening message exists from the start index onward, so
                        // the AMS is UNKNOWN and bRet stays false.
                        amsseq.UpdateAMSStatus(AMSStatus.UNKNOWN);
                        amsseq.UpdateErrorDescription("First packet of sequence is missing");
                    }
                }
                else
                {
                    amsseq.UpdateAMSStatus(AMSStatus.UNKNOWN);
                    amsseq.UpdateErrorDescription("No matching AMS");
                }
                amsseq.UpdateObtainedAMSSeq(desiredSeq);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "PDStateMachine -> GetPDMessageSequence " + ex.ToString());
            }
            return bRet;
        }
        /// <summary>
        /// Function to update chunk details
        /// </summary>
        /// <param name="mslst">List of PD messages</param>
        /// <param name="desiredSeq">Expected AMS sequence</param>
        /// <param name="valMsg">Expected message type</param>
        /// <param name="msgFirst">'In/Out'. Matching PD message</param>
        /// <param name="eleIndex">Represents index</param>
        /// <param name="iLastValidGlbInd">'In/Out'</param>
        /// <param name="IsChkdMsg">'In/Out'. Represents flag</param>
        /// <param name="LastMessage">'In/Out'. PD message. Represents last encountered message</param>
        private void UpdateChunkDetails(List<PDMessage> mslst, ExpectedAMSSequence desiredSeq, ValidateMsgSeq valMsg, PDMessage msgFirst, int eleIndex, ref int iLastValidGlbInd, ref bool IsChkdMsg, ref PDMessage LastMessage)
        {
            // Repeatedly fetches the next message after LastMessage while the last one asked for
            // more chunks. Each message of the same type as msgFirst becomes a ChunkDetails entry
            // on element eleIndex. The loop ends at a message of another type, when none is found,
            // or when a chunk no longer asks for more. iLastValidGlbInd and LastMessage are left
            // on the last chunk.
            try
            {
                int iGcrcMsgIndex = 0;
                int iRetCount = 0;
                {
                    int FirstOccuranceIndex = 0;
                    // IsChkdMsg is cleared before each search and set again only by a chunk that
                    // asks for more, so the loop cannot run past a final chunk.
                    while (IsChkdMsg)
                    {
                        IsChkdMsg = false;
                        // IsPeerResponseExp is true, so after the sender's GoodCRC a message from
                        // the other side is wanted. valMsg's sender flag is flipped after each
                        // chunk, so chunks and chunk requests can alternate sides.
                        PDMessage msg = GetPDMsgResponseFromList(mslst, LastMessage.ActualGlobalIndex + 1, valMsg,
                                                                    out iGcrcMsgIndex, out iRetCount, out FirstOccuranceIndex, true);

                        if (msg != null)
                        {
                            if (msg.msgType == msgFirst.msgType)
                            {
                                ChunkDetails c = new ChunkDetails(msg.ActualGlobalIndex, msg.msgType, msg.msgTypeSec, msg.IsTesterMsg, iRetCount, -1, FirstOccuranceIndex);
                                desiredSeq.AmsElement[eleIndex].AddChunkDetails(c);
                                // The GoodCRC the search passed belongs to whatever came just
                                // before this chunk. That is the element itself when it has no
                                // GoodCRC yet; otherwise it is the previous chunk at count-2,
                                // since this chunk was just added at count-1. Example: an element
                                // with GoodCRCInd 12 and ChunkDetails [c1] gains c2, making count
                                // 2, so the new GoodCRC goes on c1.
                                if (desiredSeq.AmsElement[eleIndex].GoodCRCInd <= 0)
                                {
                                    desiredSeq.AmsElement[eleIndex].UpdateGoodCRCIndex(iGcrcMsgIndex);
                                    
                                }
                                else
                                {
                                    int count = desiredSeq.AmsElement[eleIndex].ChunkDetails.Count;
                                    desiredSeq.AmsElement[eleIndex].ChunkDetails[count - 2].GoodCRCInd = iGcrcMsgIndex;
                                }
                                LastMessage = msg;
                                IsChkdMsg = CheckExtChkdStatus(msg);
                                // Flipping the sender flag makes the next search expect the reply
                                // to this chunk from the other side.
                                valMsg.IstesterMsg = !valMsg.IstesterMsg;
                                iLastValidGlbInd = msg.ActualGlobalIndex;
                            }
                            else
                            {
                                // A message of another type ends the chunk run. A GoodCRC seen
                                // before it still belongs to the last chunk, or to the element
                                // when no chunk was added.
                                if (iGcrcMsgIndex > 0)
                                {
                                    int count = desiredSeq.AmsElement[eleIndex].ChunkDetails.Count;
                                    if (count > 0)
                                        desiredSeq.AmsElement[eleIndex].ChunkDetails[count - 1].GoodCRCInd = iGcrcMsgIndex;
                                    else
                                        desiredSeq.AmsElement[eleIndex].UpdateGoodCRCIndex(iGcrcMsgIndex);
                                }
                                break;
                            }
                        }
                        else
                        {
                            // No further message was found; the same GoodCRC bookkeeping is done
                            // before leaving the loop.
                            if (iGcrcMsgIndex > 0)
                            {
                                int count = desiredSeq.AmsElement[eleIndex].ChunkDetails.Count;
                                if (count > 0)
                                    desiredSeq.AmsElement[eleIndex].ChunkDetails[count - 1].GoodCRCInd = iGcrcMsgIndex;
                                else
                                    desiredSeq.AmsElement[eleIndex].UpdateGoodCRCIndex(iGcrcMsgIndex);
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "PDStateMachine -> UpdateChunkDetails " + ex.ToString());
            }
        }
        /// <summary>
        /// Function to check the extended chunked status of matching packet
        /// </summary>
        /// <param name="msgFirst">PD message</param>
        /// <returns>Returns true or false based on the extended chunked status</returns>
        private bool CheckExtChkdStatus(PDMessage msgFirst)
        {
            // Returns true only when the header's Chunked field and the extended header's
            // ChunkedExtend field are both 1, which is the condition that keeps UpdateChunkDetails
            // looping. Each PdoType check confirms the returned element is the requested field
            // before its value is read. Decode errors are logged and give false.
            bool IsExtChkd = false;
            try
            {
                // CheckExtChkdStatus returns false for EPR_MODE_NEW before reading any header, so
                // such messages never start a chunk run.
                if (msgFirst.msgType == MsgType.EPR_MODE_NEW)
                {
                    return false;
                }
                PDOElement eleChkd = UsbPDHelper.GetHeaderDetails(msgFirst.Header, msgFirst.sopType, msgFirst.msgType).GetPDOElement(PDOEnum.Chunked, "");
                if (eleChkd.PdoType == PDOEnum.Chunked && eleChkd.DecValue == 1)
                {
                    PDOElement eleExtHeaderExtChkd = UsbPDHelper.GetExtendedHeaderDetails(msgFirst.ExtHeader).GetPDOElement(PDOEnum.ChunkedExtend, "");
                    if (eleExtHeaderExtChkd.PdoType == PDOEnum.ChunkedExtend && eleExtHeaderExtChkd.DecValue == 1)
                    {
                        IsExtChkd = true;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "PDStateMachine -> IsExtChkd " + ex.ToString());
            }
            return IsExtChkd;
        }
        /// <summary>
        /// Function to map all atomic message sequences
        /// </summary>
        /// <param name="amsseq">Atomic message sequence</param>
        /// <param name="amsSeqLst">List of expected atomic message sequences</param>
        /// <param name="mslst">List of packet message sequences</param>
        /// <param name="bRet">'In/Out'</param>
        /// <param name="binterrupted">'In/Out'</param>
        /// <param name="desiredSeq">'In/Out'. Expected AMS sequence</param>
        /// <param name="valMsg">'In/Out'. Expected message type</param>
        /// <param name="msgFirst">PD message. First matching PD message</param>
        /// <param name="iLastValidGlbInd">'In/Out'. Last valid message</param>
        private void MapAllAMSElement(AtomicMessageSequence amsseq, List<ExpectedAMSSequence> amsSeqLst, List<PDMessage> mslst,
                                            ref bool bRet, ref bool binterrupted, ref ExpectedAMSSequence desiredSeq,
                                            ref ValidateMsgSeq valMsg, PDMessage msgFirst, ref int iLastValidGlbInd)
        {
            try
            {
                // When at least one alternative has a reply element, MapExpectedAMSSeq_OnePlus
                // matches the replies. When every alternative is single-element, finding the
                // opening message already finishes the AMS, and bRet becomes true.
                var oneEleToplus = amsSeqLst.Find(x => (x.AmsElement.Count > 1));
                if (oneEleToplus != null)
                {
                    MapExpectedAMSSeq_OnePlus(amsseq, amsSeqLst, mslst, ref bRet, ref binterrupted,
                                                                    ref desiredSeq, ref valMsg, msgFirst, ref iLastValidGlbInd);
                }
                else
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "PDStateMachine -> MapAllAMSElement " + ex.ToString());
            }
        }

        /// <summary>
        /// Function to update first packet obtained to all AMS sequences
        /// </summary>
        /// <param name="amsSeqLst">List of expected atomic sequences</param>
        /// <param name="iRetryCount">Represents retry count</param>
        /// <param name="iFirstIndex">Represents index of the first occurrence</param>
        /// <param name="msgFirst">PD message - Matching message</param>
        /// <param name="desiredSeq">Expected AMS sequence</param>
        private void UpdateFirstPktToAllAMS(List<ExpectedAMSSequence> amsSeqLst, int iRetryCount, int iFirstIndex, PDMessage msgFirst, ExpectedAMSSequence desiredSeq)
        {
            try
            {
                // Every alternative built by ExpectedMsgSequence has at least one element, so
                // element 0 exists. Chunk details are copied only when desiredSeq's opening
                // element collected some.
                for (int i = 0; i < amsSeqLst.Count; i++)
                {
                    amsSeqLst[i].AmsElement[0].UpdatePDMessageIndex(msgFirst.ActualGlobalIndex);
                    amsSeqLst[i].AmsElement[0].UpdateRetryCount(iRetryCount);
                    amsSeqLst[i].AmsElement[0].UpdateFirstPDMessageIndex(iFirstIndex);
                    if (desiredSeq != null && desiredSeq.AmsElement.Count > 0 && desiredSeq.AmsElement[0].ChunkDetails.Count > 0)
                    {
                        amsSeqLst[i].AmsElement[0].UpdateChunkDetails(desiredSeq.AmsElement[0].ChunkDetails);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "PDStateMachine -> UpdateFirstPktToAllAMS " + ex.ToString());
            }
        }
        /// <summary>
        /// Function to map the expected atomic message sequence
        /// </summary>
        /// <param name="amsseq">Atomic message sequence</param>
        /// <param name="amsSeqLst">List of expected atomic message sequences</param>
        /// <param name="mslst">List of packet message sequences</param>
        /// <param name="bRet">'In/Out'</param>
        /// <param name="binterrupted">'In/Out'</param>
        /// <param name="desiredSeq">'In/Out'. Expected AMS sequence</param>
        /// <param name="valMsg">'In/Out'. Expected message type</param>
        /// <param name="msgFirst">PD message. First matching PD message</param>
        /// <param name="iLastValidGlbInd">'In/Out'. Last valid message</param>
        private void MapExpectedAMSSeq_OnePlus(AtomicMessageSequence amsseq, List<ExpectedAMSSequence> amsSeqLst, List<PDMessage> mslst,
                                                    ref bool bRet, ref bool binterrupted, ref ExpectedAMSSequence desiredSeq,
                                                    ref ValidateMsgSeq valMsg, PDMessage msgFirst, ref int iLastValidGlbInd)
        {
            try
            {
                // Matches one reply position per pass, from element 1 up to element 5, so at most
                // six elements can be matched. Each pass keeps only the alternatives long enough
                // to have that position, and lets GetDesiredSequence find the reply after
                // LastMessage.
                PDMessage LastMessage = msgFirst;
                for (int requestElementIndex = 1; requestElementIndex < 6; requestElementIndex++)
                {
                    //When AMS is not complete
                    var matchLst = amsSeqLst.FindAll(x => (x.AmsElement.Count > (requestElementIndex)));
                    PDMessage msgLast = GetDesiredSequence(mslst, ref desiredSeq, valMsg, LastMessage, ref iLastValidGlbInd, matchLst, requestElementIndex);

                    if (msgLast != null)
                    {
                        LastMessage = msgLast;
                        // The next search is anchored on the reply just matched. Its type and
                        // sender become the new sender description, so the following reply is
                        // looked for after that message's GoodCRC.
                        valMsg = new ValidateMsgSeq(LastMessage.msgType, LastMessage.IsTesterMsg, 0, SOP_TYPE.SOP_NORMAL, 0, MsgTypeSec.NONE);

                        // ObtainedPDMsgIndex -1 marks an element not yet matched. When no such
                        // element is left in the chosen alternative, the AMS is finished and bRet
                        // becomes true.
                        var ele = desiredSeq.AmsElement.Find(x => (x.ObtainedPDMsgIndex == -1));
                        if (ele == null)
                        {
                            bRet = true;
                            break;
                        }
                    }
                    else
                    {
                        //In case of mismatch, file the result as follow
                        //If the AMS expectation is INTERRUPTIBLE and all included Message & GoodCRCs are matching
                        //    check is there any COLLISION_AVOIDANCE message is sent by any of this AMS included device in immediately next message.
                        //    If yes, this AMS is of type INTERRUPTIBLE else mark this Ams as UNKNOWN

                        //If the AMS expectation is NON-INTERRUPTIBLE and all included Message & GoodCRCs are matching
                        //    pass this AMS once matching satisfied.
                        var amsMatchLst = amsSeqLst.Find(x => (x.AmsElement.Count == 1));
                        // When a single-element alternative exists, a run that matched at most the
                        // opening message falls back to it, while longer partial runs keep the
                        // partly matched alternative. bRet is true either way.
                        if (amsMatchLst != null)
                        {
                            List<AMSElement> ameList = desiredSeq.AmsElement.FindAll(x => (x.ObtainedPDMsgIndex != -1)) ?? new List<AMSElement>();
                            if (ameList.Count <= 1)
                                desiredSeq = amsMatchLst;
                            bRet = true;
                        }
                        else if (amsseq.AMSType == AMSType.INTERRUPTIBLE)
                        {
                            // For an interruptible AMS, the next message after the last match is
                            // validated as a child AMS of this one.
                            binterrupted = AMSInterrupted(amsseq, mslst, iLastValidGlbInd);
                        }
                        else if (amsseq.AMSType == AMSType.NON_INTERRUPTIBLE)
                        {
                            // For a non-interruptible AMS, any alternative whose elements are all
                            // matched is chosen, with the last such one winning. If none
                            // qualifies, bRet stays false.
                            for (int i = 0; i < amsSeqLst.Count; i++)
                            {
                                ExpectedAMSSequence expectedSeq = amsSeqLst[i];
                                List<AMSElement> ameList = expectedSeq.AmsElement.FindAll(x => (x.ObtainedPDMsgIndex == -1)) ?? new List<AMSElement>();
                                if (ameList.Count < 1)
                                {
                                    desiredSeq = expectedSeq;
                                    bRet = true;
                                }
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "Non interruptible AMS is interrupted or capture is incomplete", DebLogIdentifier.AMS);
                        }
                        // Matching stops at the first position that has no reply.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "PDStateMachine -> MapExpectedAMSSeq_OnePlus " + ex.ToString());
            }
        }
        /// <summary>
        /// Function to check whether the AMS is interrupted or not
        /// </summary>
        /// <param name="amsseq">Atomic message sequence</param>
        /// <param name="mslst">List of packet message sequences</param>
        /// <param name="iLastValidGlbInd">Represents last message index</param>
        /// <returns>Returns true or false based on the AMS interrupted status</returns>
        private bool AMSInterrupted(AtomicMessageSequence amsseq, List<PDMessage> mslst, int iLastValidGlbInd)
        {
            // Looks for the first PD message after the last matched one that is not a GoodCRC. If
            // found, it starts a child AMS there by calling ValidateAtomicMessageSequence, so the
            // interrupting sequence is graded and attached under this one. The child can itself be
            // interrupted, which nests these calls. Nothing is done when iLastValidGlbInd is -1 or
            // is the last position in the list.
            bool retVal = true;
            try
            {
                if (iLastValidGlbInd != -1 && iLastValidGlbInd + 1 < mslst.Count)
                {
                    int iCOntinued = mslst.FindIndex(iLastValidGlbInd + 1, x => (x.msgType != MsgType.GOOD_CRC && x.m_MsgCategory == MsgCatagory.PDMESSAGE));
                    if (iCOntinued != -1)
                    {
                        PDMessage msgnext = mslst[iCOntinued];
                        AtomicMessageSequence ams = new AtomicMessageSequence(iLastValidGlbInd + 1, -1, AMSType.UNKNOWN, Port_Power_Role.CABLE);
                        amsseq.AddAMSChild(ams);
                        ValidateAtomicMessageSequence(ref ams, msgnext, mslst);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "AMS interrupted-> " + ex.ToString(), DebLogIdentifier.AMS);
            }
            return retVal;
        }

        /// <summary>
        /// Function to get the desired sequence
        /// </summary>
        /// <param name="mslst">List of packet message sequences</param>
        /// <param name="desiredSeq">'Out'. Expected AMS sequence</param>
        /// <param name="valMsg">Expected message type</param>
        /// <param name="msgFirst">PD message. First matching packet object</param>
        /// <param name="ilastValidGlobalInd">Represents last message index</param>
        /// <param name="seq">List of expected atomic message sequences</param>
        /// <param name="iElementIndex">Represents index</param>
        /// <returns></returns>
        private PDMessage GetDesiredSequence(List<PDMessage> mslst, ref ExpectedAMSSequence desiredSeq, ValidateMsgSeq valMsg, PDMessage msgFirst, ref int ilastValidGlobalInd, List<ExpectedAMSSequence> seq, int iElementIndex)
        {
            // Tries every candidate alternative at position iElementIndex against the message that
            // follows msgFirst. A matching alternative becomes desiredSeq and records the reply's
            // index. The loop does not stop at a match, so a later matching alternative replaces
            // an earlier one. Returns the reply (or the last chunk of a chunked reply), or null
            // when no alternative matched.
            PDMessage msgLast = null;
            try
            {
                for (int j = 0; j < seq.Count; j++)
                {
                    bool bFlipFlag = false;
                    // bFlipFlag tells the search whether the reply comes from a different side
                    // than the previous element. Example: SOURCE_CAP by the tester then REQUEST by
                    // the DUT differ, giving true; ACCEPT then PS_RDY both by the tester give
                    // false. With ValidatePacketInitiator off, it stays false.
                    if (ValidatePacketInitiator)
                        if (seq[j].AmsElement[iElementIndex - 1].IsTesterMsg != seq[j].AmsElement[iElementIndex].IsTesterMsg)
                            bFlipFlag = true;
                    //Update GoodCRC for first message
                    int iGcrcMsgIndex = 0; int iRetCount = 0;
                    // FirstMsgOccuranceindex stays -1 unless the search accepts a reply after a
                    // GoodCRC.
                    int FirstMsgOccuranceindex = -1;
                    // The search is identical for every alternative except for bFlipFlag, so
                    // alternatives with the same sender pattern get the same message back.
                    PDMessage msg = GetPDMsgResponseFromList(mslst, msgFirst.ActualGlobalIndex + 1, valMsg,
                                                                out iGcrcMsgIndex, out iRetCount, out FirstMsgOccuranceindex, bFlipFlag);
                    if (msg != null)
                    {
                        // The GoodCRC passed during this search belongs to the previous element,
                        // or to its last chunk if that element already has a GoodCRC. This runs
                        // for every alternative that got a message, whether its element matches or
                        // not.
                        if (seq[j].AmsElement[iElementIndex - 1].GoodCRCInd <= 0)
                            seq[j].AmsElement[iElementIndex - 1].UpdateGoodCRCIndex(iGcrcMsgIndex);
                        else
                        {
                            if (seq[j].AmsElement[iElementIndex - 1].ChunkDetails.Count > 0)
                            {
                                seq[j].AmsElement[iElementIndex - 1].ChunkDetails.Last().GoodCRCInd = iGcrcMsgIndex;
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "Unexpected error");
                            }
                        }
                        AMSElement amsWaitSeq1 = seq[j].AmsElement[iElementIndex];
                        // The reply must agree in type, secondary type and both VDM fields. The
                        // sender is not compared here because the search already picks the
                        // replying side.
                        if ((msg.msgType == amsWaitSeq1.ReqMsgType) &&
                            (msg.msgTypeSec == amsWaitSeq1.ReqMsgTypeSec) &&
                            (msg.vdmCmd == amsWaitSeq1.VdmCMD) &&
                            (msg.vdmCmdType == amsWaitSeq1.VdmCMDTy))
                        {
                            desiredSeq = seq[j];
                            // Both the last copy (after retries) and the first copy's index are
                            // stored, and the repeat count goes on the expected element.
                            desiredSeq.AmsElement[iElementIndex].UpdatePDMessageIndex(msg.ActualGlobalIndex);
                            desiredSeq.AmsElement[iElementIndex].UpdateFirstPDMessageIndex(FirstMsgOccuranceindex);
                            msgLast = msg;
                            // ilastValidGlobalInd moves to the reply, and later to its last chunk,
                            // so an interruption check starts after it.
                            ilastValidGlobalInd = msg.ActualGlobalIndex;
                            amsWaitSeq1.UpdateRetryCount(iRetCount);

                            bool bExtChkd = false; PDMessage LastMessage;

                            bExtChkd = CheckExtChkdStatus(msg);

                            LastMessage = msg;

                            // Multi-chunk replies other than EXTENDED are followed to their last
                            // chunk, which then becomes msgLast, so the next position is searched
                            // after it.
                            if (LastMessage.msgType != MsgType.EXTENDED)
                            {
                                ValidateMsgSeq valMsg1 = new ValidateMsgSeq(msg.msgType, msg.IsTesterMsg, 0, msg.sopType, 0, msg.msgTypeSec);

                                UpdateChunkDetails(mslst, desiredSeq, valMsg1, msg,
                                                    iElementIndex, ref ilastValidGlobalInd, ref bExtChkd, ref LastMessage);
                            }
                            msgLast = LastMessage;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "PDStateMachine -> GetDesiredSequence " + ex.ToString());
            }
            return msgLast;
        }
        /// <summary>
        /// Function to get the AMS status
        /// </summary>
        /// <param name="ele">Atomic sequence</param>
        /// <param name="msLst">List of packet message sequences</param>
        /// <returns></returns>
        public bool GetAMSStatus(AtomicMessageSequence ele, List<PDMessage> msLst)
        {
            // Grades the AMS according to which expected elements got a capture index. It sets the
            // stop index, checks for the GoodCRC after the last matched element, sets COMPLETE and
            // a secondary status when nothing is missing, and then downgrades to a partial status
            // where needed. Returns true only when every element was matched, even if the status
            // is downgraded afterwards.
            bool boolRetVal = false;
            try
            {
                var expSeq = ele.ExpAMS.AmsElement;
                //Identify if obtained ams is complete
                var eleNotFound = expSeq.Find(x => (x.ObtainedPDMsgIndex == -1));
                // eleNotFound is the first unmatched element and eleFound the last matched one.
                // eleFound drives the stop index and the GoodCRC check; eleNotFound decides which
                // side a missing packet is blamed on.
                var eleFound = expSeq.FindLast(x => (x.ObtainedPDMsgIndex != -1));
                PDMessage goodMsg = null;
                bool bUpdatedGC = false;
                if (eleFound == null)
                {
                    // Nothing matched, so the AMS ends one past its start.
                    ele.UpdateStopIndex(ele.GlobalStIndex + 1);
                }
                else
                {
                    // When the last matched element is chunked, the AMS ends one past the last
                    // chunk, and the GoodCRC check starts from the element's own index.
                    if (eleFound.ChunkDetails != null && eleFound.ChunkDetails.Count > 0)
                    {
                        int count = eleFound.ChunkDetails.Count;
                        int iLastMatchObtainInd = eleFound.ChunkDetails[count - 1].ObtPDMsgIndex + 1;
                        ele.UpdateStopIndex(iLastMatchObtainInd);
                        goodMsg = VerifyGoodCRCresponse(msLst, eleFound.ReqMsgType, eleFound.ObtainedPDMsgIndex,
                                                                            eleFound.IsTesterMsg, out int gCrcInd, out bool GCfound);
                        // A GoodCRC found on a different SOP from the AMS does not count.
                        if (goodMsg != null && goodMsg.sopType == ele.SopType)
                        {
                            bUpdatedGC = true;
                            eleFound.UpdateGoodCRCIndex(goodMsg.ActualGlobalIndex);
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "GC for last valid AMS ele missing", DebLogIdentifier.AMS);
                        }
                    }
                    else
                    {
                        // When the last matched element is unchunked, the AMS ends at that
                        // element, or at its GoodCRC when one is found.
                        ele.UpdateStopIndex(eleFound.ObtainedPDMsgIndex);
                        goodMsg = VerifyGoodCRCresponse(msLst, eleFound.ReqMsgType, eleFound.ObtainedPDMsgIndex,
                                                                            eleFound.IsTesterMsg, out int gCrcInd, out bool GCfound);
                        if (goodMsg != null && goodMsg.sopType == ele.SopType)
                        {
                            bUpdatedGC = true;
                            ele.UpdateStopIndex(goodMsg.ActualGlobalIndex);
                            eleFound.UpdateGoodCRCIndex(goodMsg.ActualGlobalIndex);
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "GC for last valid AMS ele missing", DebLogIdentifier.AMS);
                        }
                    }
                }
                // Every element matched, so the status is COMPLETE, plus secondary flags. A Wait
                // anywhere gives COMPLETE_WAIT. A Reject or Not_Supported in a power role, VCONN
                // or data role swap or a soft reset gives SEQUENCE_REJECTED, as does a Reject in
                // an unnamed AMS. SetDUTPortBehavior checks these before recording swaps.
                if (eleNotFound == null)
                {
                    boolRetVal = true;
                    ele.UpdateAMSStatus(AMSStatus.COMPLETE);
                    if (expSeq.Find(x => (x.ReqMsgType == MsgType.WAIT)) != null)
                        ele.UpdateSecondaryAMSStat(AMSStatus_Secondary.COMPLETE_WAIT);
                    if (((ele.m_AMSName == AMSName.Power_Role_Swap) || (ele.m_AMSName == AMSName.VCONN_Swap) ||
                        (ele.m_AMSName == AMSName.Data_Role_Swap) || (ele.m_AMSName == AMSName.Soft_Reset)) &&
                        ((expSeq.Find(x => (x.ReqMsgType == MsgType.REJECT))) != null ||
                        (expSeq.Find(x => (x.ReqMsgType == MsgType.NOT_SUPPORTED)) != null)))
                        ele.UpdateSecondaryAMSStat(AMSStatus_Secondary.SEQUENCE_REJECTED);
                    if (ele.m_AMSName == AMSName.Fast_Role_Swap)
                    {
                        if (expSeq.Count == 0)
                            ele.UpdateSecondaryAMSStat(AMSStatus_Secondary.SEQUENCE_REJECTED);
                    }
                    if ((ele.m_AMSName == AMSName.NONE ) &&
                        ((expSeq.Find(x => (x.ReqMsgType == MsgType.REJECT))) != null )
                       )
                        ele.UpdateSecondaryAMSStat(AMSStatus_Secondary.SEQUENCE_REJECTED);
                }
                // Hard reset AMS skip the downgrades. For other AMS, a missing GoodCRC after the
                // last matched element is blamed on the side expected to send it, the opposite of
                // the sender, and replaces COMPLETE. An unmatched element is then blamed on its
                // own sender; because it is written last, a missing packet outranks a missing
                // GoodCRC.
                if (ele.m_AMSName != AMSName.Hard_Reset)
                {
                    if (!bUpdatedGC)
                    {
                        if (eleFound != null)
                        {
                            if (eleFound.IsTesterMsg)
                                ele.UpdateAMSStatus(AMSStatus.PARTIAL_DUT_GOODCRC_MISSING);
                            else
                                ele.UpdateAMSStatus(AMSStatus.PARTIAL_TESTER_GOODCRC_MISSING);

                        }
                    }
                    if (eleNotFound != null)
                    {
                        if (eleNotFound.IsTesterMsg)
                        {
                            ele.UpdateAMSStatus(AMSStatus.PARTIAL_TESTER_PACKET_MISSING);

                        }
                        else
                        {
                            ele.UpdateAMSStatus(AMSStatus.PARTIAL_DUT_PACKET_MISSING);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"PDStateMachine -> GetAMSStatus {ex}");
            }
            return boolRetVal;
        }
        /// <summary>
        /// Function to validate the atomic message sequence
        /// </summary>
        /// <param name="amsEle">'In/Out'. Atomic message sequence</param>
        /// <param name="msg">PD message</param>
        /// <param name="mslst">List of message sequences</param>
        public void ValidateAtomicMessageSequence(ref AtomicMessageSequence amsEle, PDMessage msg, List<PDMessage> mslst)
        {
            // Entry point for one AMS starting at msg. If msg cannot open an AMS, amsEle only
            // records the span up to the next message that can, and the method returns. Otherwise
            // the steps run in a fixed order. Type, SOP and initiator come first, then the name
            // (which GetAMSStatus checks), matching, status (which SetDUTPortBehavior reads), role
            // tracking, and finally the started flag, which needs the opening GoodCRC found during
            // matching.
            try
            {
                if (msg != null)
                {
                    int msgStartInd = msg.ActualGlobalIndex;
                    bool bMSGFound = false;
                    bool bIterationComplete = false;
                    AMSType amsFound = AMSType.UNKNOWN;
                    int actMsgsrt = msg.ActualGlobalIndex;
                    // The scan looks at msg, then at the list entries after it, until IsAMSStart
                    // finds a starting type. The break skips the increment, so actMsgsrt holds the
                    // starting message's index.
                    do
                    {
                        amsFound = IsAMSStart(msg);
                        if (amsFound != AMSType.UNKNOWN)
                        {
                            bMSGFound = true;
                            actMsgsrt = msg.ActualGlobalIndex;
                            break;
                        }
                        else
                        {
                            if (actMsgsrt < mslst.Count)
                            {
                                msg = mslst[actMsgsrt];
                                amsFound = IsAMSStart(msg);
                            }
                            else
                                bIterationComplete = true;
                        }
                        actMsgsrt++;
                    } while (!bMSGFound && !bIterationComplete);

                    //Skip un-matching patterns in the beginning of AMS. Bring the pointer to correct message/pattern
                    if (actMsgsrt != msgStartInd)
                    {
                        // Example: msg at 10 cannot start an AMS but the entry at 11 can, so
                        // actMsgsrt ends at 11 and amsEle spans 10 to 10. If nothing in the rest
                        // of the list can start one, the stop index ends at mslst.Count.
                        amsEle.UpdateStartIndex(msgStartInd);
                        amsEle.UpdateStopIndex(actMsgsrt - 1);
                        return;
                    }

                    if (bMSGFound)
                    {
                        amsEle.UpdateAMSType(amsFound);
                        amsEle.UpdateSOPType(msg.sopType);
                        amsEle.UpdateAMSInitiator(msg.IsTesterMsg);

                        // These calls share amsEle and the capture. The expected elements in lst
                        // are filled in place by the matching steps, and the chosen alternative is
                        // then stored on amsEle.
                        List<ExpectedAMSSequence> lst = ExpectedMsgSequence(msg, mslst);
                        AMSName amsName = GetAMSName(msg);
                        amsEle.m_AMSName = amsName;
                        GetPDMessageSequence(ref amsEle, lst, mslst, msg);
                        GetAMSStatus(amsEle, mslst);
                        SetDUTPortBehavior(amsEle, mslst);
                        UpdateAMSstart(amsEle);
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "Valid st-ind to beg AMS is missing", DebLogIdentifier.AMS);
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "AMS St indicator msg is null", DebLogIdentifier.AMS);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"PDStateMachine -> ValidateAtomicMessageSequence {ex}");
            }
        }
        /// <summary>
        /// Function to validate message header
        /// </summary>
        /// <param name="amsEle">Atomic message sequence</param>
        /// <param name="tstObj">Represents test result</param>
        public void ValidateMessageHeader(List<AMSElement> amsEle, PDTestResult tstObj)
        {
            try
            {
                if (amsEle != null)
                {
                    int i = 0;
                    while (i < amsEle.Count)
                    {
                        i++;
                    }
                }
                else
                {
                    tstObj.UpdateTestResult(TestResult.FAIL);
                    tstObj.UpdateTestDesc(UsbPDHelper.m_IncompleteErrDesc, -1, false);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"PDStateMachine -> ValidateMessageHeader {ex}");
            }
        }

        /// <summary>
        /// Function to set the DUT port behavior
        /// </summary>
        /// <param name="ele">Specifies atomic message sequence</param>
        /// <param name="msgLst">Specifies a list of PD messages</param>
        public void SetDUTPortBehavior(AtomicMessageSequence ele, List<PDMessage> msgLst)
        {
            // Turns a graded AMS into a role snapshot stored in DUTState at the capture index
            // where the change takes effect, starting from the last snapshot. A complete
            // SOP_NORMAL AMS may update roles and also maintains the swap and reset flags that
            // gate UpdatePowerNegotiationSeq. Any other AMS is used only for negotiation, hard
            // reset and fast role swap.
            try
            {
                if (ele != null)
                {
                    int Index = 0;
                    PowerDataRoles objRole = null;
                    if (ele.AMSCompletionStatus == AMSStatus.COMPLETE && ele.SopType == SOP_TYPE.SOP_NORMAL)
                    {
                        // objRole is the previous snapshot, or a default one when none exists;
                        // each swap copies its unchanged fields.
                        objRole = GetLastSeq();
                        if(ele.m_AMSName == AMSName.Power_Negotiation || ele.m_AMSName == AMSName.Hard_Reset)
                        {
                            if (ele.m_AMSName == AMSName.Hard_Reset)
                            {
                                IsHR = true;
                                // HRInd is the hard reset AMS's end index, the lower bound for
                                // finding its completion marker later.
                                HRInd = ele.GlobalSpIndex;
                            }
                            // Power negotiations and hard resets go through
                            // UpdatePowerNegotiationSeq, which may record a fresh snapshot at the
                            // Source_Capabilities.
                            Index = UpdatePowerNegotiationSeq(ele, msgLst);
                        }
                        else if (ele.m_AMSName == AMSName.VCONN_Swap)
                        {
                            // Rejected and waited VCONN swaps are excluded, so the chosen
                            // alternative is an Accept path whose element 2 is the PS_RDY. The
                            // snapshot toggles IsVconnSource from that point.
                            if (ele.SecAMSStat != AMSStatus_Secondary.SEQUENCE_REJECTED && ele.SecAMSStat != AMSStatus_Secondary.COMPLETE_WAIT)
                            {
                                Index = ele.ExpAMS.AmsElement[2].FirstObtainedPDMsgIndex;
                                PowerDataRoles objRole1 = new PowerDataRoles();
                                objRole1.UpdatePowerDataRole(objRole.DataRole_DUT, objRole.PowerRole_DUT, !objRole.IsVconnSource, EPR_Contract_Status.Explicit);
                                DUTState.AddDUTPortBehaviourToDict(Index, objRole1);
                            }
                        }
                        else if (ele.m_AMSName == AMSName.Power_Role_Swap)
                        {
                            if (ele.AMSCompletionStatus == AMSStatus.COMPLETE & ele.SecAMSStat != AMSStatus_Secondary.SEQUENCE_REJECTED && ele.SecAMSStat != AMSStatus_Secondary.COMPLETE_WAIT)
                            {
                                // A completed power role swap flips the DUT's power role from its
                                // first PS_RDY. It also sets the flag that makes the next
                                // negotiation require a reset marker before it is recorded.
                                IsPRSwaporSRPrevAMS = true;
                                PowerDataRoles objRole1 = new PowerDataRoles();
                                Port_Power_Role powerRole = Port_Power_Role.PWR_SINK;
                                if (objRole.PowerRole_DUT == Port_Power_Role.PWR_SINK)
                                    powerRole = Port_Power_Role.PWR_SOURCE;
                                Index = ele.ExpAMS.AmsElement[2].FirstObtainedPDMsgIndex;
                                objRole1.UpdatePowerDataRole(objRole.DataRole_DUT, powerRole, objRole.IsVconnSource, EPR_Contract_Status.Explicit);
                                DUTState.AddDUTPortBehaviourToDict(Index, objRole1);
                            }
                        }
                        else if (ele.m_AMSName == AMSName.Data_Role_Swap)
                        {
                            if (ele.AMSCompletionStatus == AMSStatus.COMPLETE && ele.SecAMSStat != AMSStatus_Secondary.SEQUENCE_REJECTED && ele.SecAMSStat != AMSStatus_Secondary.COMPLETE_WAIT)
                            {
                                // The swap's end index is kept so later negotiations and the
                                // clearing checks can search after it.
                                IsDRbitset = true;
                                DRSwapInd = ele.GlobalSpIndex;
                                PowerDataRoles objRole1 = new PowerDataRoles();
                                PD_PORT_Type dataRole = PD_PORT_Type.UFP;
                                if (objRole.DataRole_DUT == PD_PORT_Type.UFP)
                                    dataRole = PD_PORT_Type.DFP;
                                // The new data role is recorded at the next real PD message after
                                // the first copy of the reply, not at the reply itself.
                                Index = ele.ExpAMS.AmsElement[1].FirstObtainedPDMsgIndex;
                                //To validate subsequent hard reset message after DR SWAP
                                PDMessage NextMsg = null;
                                var msg= GetNextPDMessage(msgLst, Index);
                                // With no later PD message, a PDMessage typed HARD_RESET is made,
                                // so the check below skips recording.
                                if (msg == null)
                                {
                                    msg = new PDMessage();
                                    msg.msgType = MsgType.HARD_RESET;
                                }
                                NextMsg = msg;
                               
                                // No snapshot is added when the next message is a hard reset, or
                                // when a hard reset or its start or completion marker lies between
                                // the reply and that message. A hard reset returns the port to its
                                // default data role, so the swapped role would not hold.
                                if(NextMsg.msgType != MsgType.HARD_RESET)
                                {
                                    PDMessage msgnext = msgLst.Find(x => (x.msgType == MsgType.HARD_RESET || x.msgType == MsgType.HARD_RESET_CMPL || x.fsmState_Present == MsgTypeSec.HARD_RESET_START ||
                                    x.fsmState_Present == MsgTypeSec.HARD_RESET_CPLT) && x.ActualGlobalIndex >= Index && x.ActualGlobalIndex < NextMsg.ActualGlobalIndex);
                                    if(msgnext == null)
                                    {
                                        // The EPR contract status carries over from the previous
                                        // snapshot here, whereas the other swaps record Explicit.
                                        objRole1.UpdatePowerDataRole(dataRole, objRole.PowerRole_DUT, objRole.IsVconnSource, objRole.EPRContractStatus);
                                        DUTState.AddDUTPortBehaviourToDict(NextMsg.ActualGlobalIndex, objRole1);
                                    }
                                }
                            }
                        }
                        else if (ele.m_AMSName == AMSName.EPR_Mode_Success)
                        {
                            // EPR mode success and exit change only the contract status, to EPR or
                            // SPR respectively, starting at the opening message.
                            if (ele.AMSCompletionStatus == AMSStatus.COMPLETE && ele.SecAMSStat != AMSStatus_Secondary.SEQUENCE_REJECTED)
                            {
                                PowerDataRoles objRole1 = new PowerDataRoles();
                                EPR_Contract_Status eprContractStatus = EPR_Contract_Status.EPR;
                                Index = ele.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                                objRole1.UpdatePowerDataRole(objRole.DataRole_DUT, objRole.PowerRole_DUT, objRole.IsVconnSource, eprContractStatus);
                                DUTState.AddDUTPortBehaviourToDict(Index, objRole1);
                            }
                        }
                        else if (ele.m_AMSName == AMSName.EPR_Mode_Exit)
                        {
                            if (ele.AMSCompletionStatus == AMSStatus.COMPLETE && ele.SecAMSStat != AMSStatus_Secondary.SEQUENCE_REJECTED)
                            {
                                PowerDataRoles objRole1 = new PowerDataRoles();
                                EPR_Contract_Status eprContractStatus = EPR_Contract_Status.SPR;
                                Index = ele.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                                objRole1.UpdatePowerDataRole(objRole.DataRole_DUT, objRole.PowerRole_DUT, objRole.IsVconnSource, eprContractStatus);
                                DUTState.AddDUTPortBehaviourToDict(Index, objRole1);
                            }
                        }
                        else if (ele.m_AMSName == AMSName.Fast_Role_Swap)
                        {
                            if (ele.AMSCompletionStatus == AMSStatus.COMPLETE && ele.SecAMSStat != AMSStatus_Secondary.SEQUENCE_REJECTED)
                            {
                                // More than two elements in the chosen alternative means the
                                // Accept path, whose element 2 is the first PS_RDY where the power
                                // role flips.
                                if (ele.ExpAMS.AmsElement.Count > 2)
                                {
                                    IsPRSwaporSRPrevAMS = true;
                                    PowerDataRoles objRole1 = new PowerDataRoles();
                                    Port_Power_Role powerRole = Port_Power_Role.PWR_SINK;
                                    if (objRole.PowerRole_DUT == Port_Power_Role.PWR_SINK)
                                        powerRole = Port_Power_Role.PWR_SOURCE;
                                    Index = ele.ExpAMS.AmsElement[2].FirstObtainedPDMsgIndex;
                                    objRole1.UpdatePowerDataRole(objRole.DataRole_DUT, powerRole, objRole.IsVconnSource, EPR_Contract_Status.Explicit);
                                    DUTState.AddDUTPortBehaviourToDict(Index, objRole1);
                                    SRPRSwapInd = ele.GlobalSpIndex;
                                }
                            }
                        }
                        else if (ele.m_AMSName == AMSName.Data_Reset)
                        {
                            // Data reset records VCONN source false for a DFP and true otherwise,
                            // starting from the reply at element 1.
                            if ( ele.SecAMSStat != AMSStatus_Secondary.SEQUENCE_REJECTED && ele.SecAMSStat != AMSStatus_Secondary.COMPLETE_WAIT)
                            {
                                Index = ele.ExpAMS.AmsElement[1].FirstObtainedPDMsgIndex;
                                PowerDataRoles objRole1 = new PowerDataRoles();
                                if (objRole.DataRole_DUT == PD_PORT_Type.DFP)
                                {
                                    objRole1.UpdatePowerDataRole(objRole.DataRole_DUT, objRole.PowerRole_DUT, false, EPR_Contract_Status.Explicit);
                                }
                                else
                                {
                                    objRole1.UpdatePowerDataRole(objRole.DataRole_DUT, objRole.PowerRole_DUT, true, EPR_Contract_Status.Explicit);
                                }

                                DUTState.AddDUTPortBehaviourToDict(Index, objRole1);
                            }
                        }

                        // Completed power role swaps and soft resets refresh SRPRSwapInd. For any
                        // other AMS, each flag is cleared when an EPR exit, hard reset completion
                        // or hard reset state marker sits between the flag's index and this AMS's
                        // end. Example: with SRPRSwapInd 40, a HARD_RESET_CMPL at 60 and an AMS
                        // ending at 90, the flag is cleared and the index reset to 0.
                        if ((ele.m_AMSName == AMSName.Power_Role_Swap || ele.m_AMSName == AMSName.Soft_Reset) &&
                            ele.AMSCompletionStatus == AMSStatus.COMPLETE && ele.SecAMSStat != AMSStatus_Secondary.SEQUENCE_REJECTED && ele.SecAMSStat != AMSStatus_Secondary.COMPLETE_WAIT)
                        {
                            IsPRSwaporSRPrevAMS = true;
                            SRPRSwapInd = ele.GlobalSpIndex;
                        }
                        else
                        {
                            // The search is bounded by the flag's index and this AMS's
                            // GlobalSpIndex, so a marker beyond this AMS does not clear anything
                            // yet.
                            var msgnext = msgLst.Find(x => (x.msgTypeSec == MsgTypeSec.EXIT_FROM_EPR || x.msgType == MsgType.HARD_RESET_CMPL ||
                             x.fsmState_Present == MsgTypeSec.HARD_RESET_START || x.fsmState_Present == MsgTypeSec.HARD_RESET_CPLT)
                            && x.ActualGlobalIndex > SRPRSwapInd && x.ActualGlobalIndex < ele.GlobalSpIndex);
                            if (msgnext != null)
                            {
                                if (SRPRSwapInd > 0)
                                {
                                    IsPRSwaporSRPrevAMS = false;
                                    SRPRSwapInd = 0;
                                }
                            }
                            msgnext = msgLst.Find(x => (x.msgTypeSec == MsgTypeSec.EXIT_FROM_EPR || x.msgType == MsgType.HARD_RESET_CMPL ||
                            x.fsmState_Present == MsgTypeSec.HARD_RESET_START || x.fsmState_Present == MsgTypeSec.HARD_RESET_CPLT)
                            && x.ActualGlobalIndex > DRSwapInd && x.ActualGlobalIndex < ele.GlobalSpIndex);
                            if (msgnext != null)
                            {
                                if (DRSwapInd > 0)
                                {
                                    IsDRbitset = false;
                                    DRSwapInd = 0;
                                }
                            }
                            msgnext = msgLst.Find(x => (x.msgTypeSec == MsgTypeSec.EXIT_FROM_EPR || x.msgType == MsgType.HARD_RESET_CMPL ||
                             x.fsmState_Present == MsgTypeSec.HARD_RESET_START || x.fsmState_Present == MsgTypeSec.HARD_RESET_CPLT)
                            && x.ActualGlobalIndex > HRInd && x.ActualGlobalIndex < ele.GlobalSpIndex);
                            if (msgnext != null)
                            {
                                if (HRInd > 0)
                                {
                                    IsHR = false;
                                    DRSwapInd = 0;
                                    HRInd = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Incomplete or non-SOP_NORMAL AMS: negotiation and hard reset are still
                        // processed, and a fast role swap is handled below.
                        if (ele.m_AMSName == AMSName.Power_Negotiation || ele.m_AMSName == AMSName.Hard_Reset)
                        {
                            if (ele.m_AMSName == AMSName.Hard_Reset)
                            {
                                IsHR = true;
                                HRInd = ele.GlobalSpIndex;
                            }
                            Index = UpdatePowerNegotiationSeq(ele, msgLst);
                        }
                        else if (ele.m_AMSName == AMSName.Fast_Role_Swap)
                        {
                            objRole = GetLastSeq();
                            if (ele.AMSCompletionStatus != AMSStatus.COMPLETE)
                            {
                                //If we don't get full AMS as expected, then simple get the index of src_Cap &update particular variable based on it
                                IsPRSwaporSRPrevAMS = true;
                                PowerDataRoles objRole1 = new PowerDataRoles();
                                Port_Power_Role powerRole = Port_Power_Role.PWR_SINK;
                                if (objRole.PowerRole_DUT == Port_Power_Role.PWR_SINK)
                                    powerRole = Port_Power_Role.PWR_SOURCE;
                                // With the Accept path, the power role flips at the first PS_RDY
                                // when it was matched (index above 0). Otherwise it flips at the
                                // reply, unless the swap was rejected. With a shorter alternative,
                                // only SRPRSwapInd is set, and only when the opening message has
                                // an index above 0.
                                if (ele.ExpAMS.AmsElement.Count > 2)
                                {
                                    Index = ele.ExpAMS.AmsElement[2].FirstObtainedPDMsgIndex;
                                    if (Index > 0)
                                    {
                                        objRole1.UpdatePowerDataRole(objRole.DataRole_DUT, powerRole, objRole.IsVconnSource, EPR_Contract_Status.Explicit);
                                        DUTState.AddDUTPortBehaviourToDict(Index, objRole1);
                                        SRPRSwapInd = ele.GlobalSpIndex;
                                    }
                                    else
                                    {
                                        Index = ele.ExpAMS.AmsElement[1].FirstObtainedPDMsgIndex;
                                        if (Index > 0 && ele.SecAMSStat != AMSStatus_Secondary.SEQUENCE_REJECTED)
                                        {
                                            objRole1.UpdatePowerDataRole(objRole.DataRole_DUT, powerRole, objRole.IsVconnSource, EPR_Contract_Status.Explicit);
                                            DUTState.AddDUTPortBehaviourToDict(Index, objRole1);
                                            SRPRSwapInd = ele.GlobalSpIndex;
                                        }
                                    }
                                }
                                else
                                {
                                    //update FRS
                                    Index = ele.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                                    if (Index > 0)
                                    {
                                        SRPRSwapInd = ele.GlobalSpIndex;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"PDStateMachine -> SetDUTPortBehavior {ex}");
            }
        }
        /// <summary>
        /// Function to update the AMS start/end probe
        /// </summary>
        /// <param name="ele">Atomic message sequence</param>
        public void UpdateAMSstart(AtomicMessageSequence ele)
        {
            // The AMS counts as started only when the opening message's GoodCRC was found. An
            // index of -1 marks it as not started and resets its type to UNKNOWN. An AMS with no
            // expected elements is left unchanged.
            try
            {
                if (ele != null && ele.ExpAMS != null)
                {
                    if (ele.ExpAMS.AmsElement.Count > 0)
                    {
                        //if first message good CRC is missing
                        if (ele.ExpAMS.AmsElement[0].GoodCRCInd == -1)
                        {
                            ele.UpdateAMSstart(false);
                            ele.UpdateAMSType(AMSType.UNKNOWN);
                        }
                        else
                        {
                            ele.UpdateAMSstart(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"{System.Reflection.MethodBase.GetCurrentMethod().Name}-{ex}");
            }
        }

        /// <summary>
        /// Function to update power negotiation sequence
        /// </summary>
        /// <param name="ele">Atomic sequence object</param>
        /// <param name="msgLst">List of message sequences</param>
        /// <returns></returns>
        private int UpdatePowerNegotiationSeq(AtomicMessageSequence ele, List<PDMessage> msgLst)
        {
            // Decides whether a negotiation gives a new snapshot, and returns the
            // Source_Capabilities index (0 when the AMS has no such element). msgnext1 only gates
            // recording: it is the first non-cable PD message after whichever flagged index
            // applies. When any flag is set, a hard reset marker must also lie between that flag's
            // index and the Source_Capabilities.
            int Index = 0;
            try
            {
                PDMessage msgnext1 = null;
                // The flag checks run in this priority order, so when several flags are set, only
                // the first matching branch's search is used.
                if ((IsPRSwaporSRPrevAMS && IsHR))
                {
                    msgnext1 = msgLst.Find(x => x.m_MsgCategory == MsgCatagory.PDMESSAGE && x.msgDataRole != PD_PORT_Type.CABLE
                    && x.msgPwrRole != Port_Power_Role.CABLE
                    && x.ActualGlobalIndex > SRPRSwapInd && x.ActualGlobalIndex > HRInd);
                }
                else
            if (IsPRSwaporSRPrevAMS)
                {
                    msgnext1 = msgLst.Find(x => x.m_MsgCategory == MsgCatagory.PDMESSAGE && x.msgDataRole != PD_PORT_Type.CABLE
                     && x.msgPwrRole != Port_Power_Role.CABLE
                    && x.ActualGlobalIndex > SRPRSwapInd);
                }
                else if (IsDRbitset)
                {
                    msgnext1 = msgLst.Find(x => x.m_MsgCategory == MsgCatagory.PDMESSAGE && x.msgDataRole != PD_PORT_Type.CABLE
                     && x.msgPwrRole != Port_Power_Role.CABLE
                    && x.ActualGlobalIndex > DRSwapInd);
                }
                else if (IsHR)
                {
                    msgnext1 = msgLst.Find(x => x.m_MsgCategory == MsgCatagory.PDMESSAGE && x.msgDataRole != PD_PORT_Type.CABLE
                     && x.msgPwrRole != Port_Power_Role.CABLE
                    && x.ActualGlobalIndex > HRInd);
                }
                else
                {
                    msgnext1 = msgLst.Find(x => x.m_MsgCategory == MsgCatagory.PDMESSAGE && x.msgDataRole != PD_PORT_Type.CABLE
                    && x.msgPwrRole != Port_Power_Role.CABLE);
                }

                // The first SOURCE_CAP element gives the index; its sender also decides the VCONN
                // source in UpdateStateForSrcCap.
                AMSElement ele1 = ele.ExpAMS.AmsElement.Find(x => (x.ReqMsgType == MsgType.SOURCE_CAP));
                if (ele1 != null)
                {
                    Index = ele1.FirstObtainedPDMsgIndex;
                    PowerDataRoles objRole = new PowerDataRoles();
                    if ((IsPRSwaporSRPrevAMS || IsHR || IsDRbitset) && (ele.m_AMSName == AMSName.Power_Negotiation || ele.m_AMSName == AMSName.Hard_Reset))
                    {
                        if (Index > 0)
                        {
                            PDMessage objMsg = null;
                            // Later checks overwrite objMsg, so the last applicable flag decides.
                            // Example: IsHR with HRInd 30, a HARD_RESET_CMPL at 35 and
                            // Source_Capabilities at 55 find a marker, so the snapshot is recorded
                            // at 55.
                            if(IsHR && HRInd>0)
                            {
                                objMsg = msgLst.Find(x => (x.msgType == MsgType.HARD_RESET_CMPL || x.msgType == MsgType.HARD_RESET ||
                                x.fsmState_Present == MsgTypeSec.HARD_RESET_START || x.fsmState_Present == MsgTypeSec.HARD_RESET_CPLT)
                                && x.ActualGlobalIndex >= HRInd && x.ActualGlobalIndex < Index);
                            }
                            if (IsDRbitset && DRSwapInd>0)
                            {
                                // The data-role check replaces the hard-reset result only when the
                                // swap came after the hard reset. Likewise, the power-role check
                                // below needs its index to be after both earlier ones.
                                if (HRInd < DRSwapInd)
                                {
                                    objMsg = msgLst.Find(x => (x.msgType == MsgType.HARD_RESET_CMPL || x.msgType == MsgType.HARD_RESET ||
                                    x.fsmState_Present == MsgTypeSec.HARD_RESET_START || x.fsmState_Present == MsgTypeSec.HARD_RESET_CPLT)
                                    && x.ActualGlobalIndex > DRSwapInd && x.ActualGlobalIndex < Index);
                                }
                            }
                            if (IsPRSwaporSRPrevAMS && SRPRSwapInd>0)
                            {
                                if (HRInd < SRPRSwapInd && DRSwapInd < SRPRSwapInd)
                                {
                                    objMsg = msgLst.Find(x => (x.msgType == MsgType.HARD_RESET_CMPL || x.msgType == MsgType.HARD_RESET ||
                                x.fsmState_Present == MsgTypeSec.HARD_RESET_START || x.fsmState_Present == MsgTypeSec.HARD_RESET_CPLT)
                                    && x.ActualGlobalIndex >= SRPRSwapInd && x.ActualGlobalIndex < Index);
                                }
                            }
                            if (objMsg != null)
                            {
                                if (msgnext1 != null)
                                {
                                    UpdateStateForSrcCap(ele, Index, ele1, objRole);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no flag set, any non-cable PD message in the capture is enough to
                        // record the snapshot.
                        if (msgnext1 != null)
                        {
                            UpdateStateForSrcCap(ele, Index, ele1, objRole);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return Index;
        }
        /// <summary>
        /// Function to update the state
        /// </summary>
        /// <param name="ele">Atomic message sequence object</param>
        /// <param name="Index">Represents index</param>
        /// <param name="eleSourceCap">Atomic message sequence element - source capabilities</param>
        /// <param name="objRole">Represents PowerDataRoles</param>
        private void UpdateStateForSrcCap(AtomicMessageSequence ele, int Index, AMSElement eleSourceCap, PowerDataRoles objRole)
        {
            try
            {
                PD_PORT_Type dataRole = PD_PORT_Type.UFP;
                Port_Power_Role powerRole = Port_Power_Role.PWR_SINK;
                // A negotiation the device initiates makes it a DFP source. Any other negotiation
                // makes it a UFP sink. The VCONN source is the side that sent the source caps.
                if (ele.BIsTesterInit == false)
                {
                    dataRole = PD_PORT_Type.DFP;
                    powerRole = Port_Power_Role.PWR_SOURCE;
                }
                // Every negotiation recorded here starts as SPR; EPR_Mode_Success later records
                // EPR.
                EPR_Contract_Status eprContractStatus = EPR_Contract_Status.SPR;
                objRole.UpdatePowerDataRole(dataRole, powerRole, !eleSourceCap.IsTesterMsg, eprContractStatus);
                // The snapshot is keyed at the Source_Capabilities index passed in.
                DUTState.AddDUTPortBehaviourToDict(Index, objRole);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }

        /// <summary>
        /// Function to get the last sequence
        /// </summary>
        /// <returns>Returns an object of powerDataRoles</returns>
        private PowerDataRoles GetLastSeq()
        {
            // A default PowerDataRoles is returned when nothing is recorded, so the swap handlers
            // can read its fields without a null check.
            PowerDataRoles objRole = new PowerDataRoles();
            try
            {
                if (DUTState.GetDUTDetails.Count > 0)
                {
                    objRole = DUTState.GetDUTDetails.Last().Value;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"PDStateMachine -> GetLastSeq {ex}");
            }
            return objRole;
        }
        
        /// <summary>
        /// Function to get the next PD message
        /// </summary>
        /// <param name="msgLst">List of message sequences</param>
        /// <param name="Index">Represents index</param>
        /// <returns>Returns the next PD message after the given index</returns>
        private PDMessage GetNextPDMessage(List<PDMessage> msgLst, int Index)
        {
            // Returns the first PD message after Index that is not a GoodCRC, NOT_SEEN or
            // HARD_RESET_CMPL entry, or null when none follows.
            PDMessage nextMsg = null;
            try
            {
                nextMsg = msgLst.Find(x => x.ActualGlobalIndex > Index && x.m_MsgCategory == MsgCatagory.PDMESSAGE && x.msgType != MsgType.NOT_SEEN &&
                x.msgType != MsgType.HARD_RESET_CMPL && x.msgType != MsgType.GOOD_CRC);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"PDStateMachine -> GetNextPDMessage {ex}");
            }
            return nextMsg;
        }

         /// <summary>
         /// Function to get the particular packet response from list
         /// </summary>
         /// <param name="msgList">List of message sequences</param>
         /// <param name="iStInd">Represents start index</param>
         /// <param name="msgDetail">Represents validate message sequence object</param>
         /// <param name="iGcrcInd">'Out'. Represents Verify GoodCRC response index</param>
         /// <param name="iRetCnt">'Out'. Represents retry count</param>
         /// <param name="FirstOccuranceIndex">'Out'. Index of the first occurrence in case of retry scenarios</param>
         /// <param name="IsPeerResponseExp">Represents flag whether a response from the peer is expected</param>
         /// <returns>Returns a packet message object</returns>
        public PDMessage GetPDMsgResponseFromList(List<PDMessage> msgList, int iStInd, ValidateMsgSeq msgDetail, out int iGcrcInd, out int iRetCnt, out int FirstOccuranceIndex, bool IsPeerResponseExp = true)
        {
            // Scans forward from iStInd for the reply to the message described by msgDetail. It
            // notes the GoodCRC on the same SOP from the side opposite the sender, returning the
            // last one seen in iGcrcInd. After that GoodCRC, the first message from the replying
            // side is the reply. A reset met first is returned at once. Null is returned when the
            // non-replying side speaks after the GoodCRC, or when a message arrives before any
            // GoodCRC.
            PDMessage objPDResp = null;
            // When retries are enabled, messages from the non-replying side before any GoodCRC are
            // skipped as retransmissions until the third one, which ends the search.
            int maxRetryCount = 3;
            iGcrcInd = -1;
            iRetCnt = 0;
            FirstOccuranceIndex = -1;
            try
            {
                // breakFlag false lets a hard reset search return a message from the replying side
                // that had no GoodCRC before it.
                bool breakFlag = true;
                //if Hardreset, after iGcrcInd it can break
                if (msgDetail.MsgTyp == MsgType.HARD_RESET)
                    breakFlag = false;
                int iRetryCount = 0; bool isRetry = false; bool gcind = false;

                // respParam is the side whose messages are not the reply: the sender when a peer
                // reply is expected, and the other side when the same side is expected to send
                // next.
                bool respParam = msgDetail.IstesterMsg;
                if (!IsPeerResponseExp)
                    respParam = !msgDetail.IstesterMsg;

                for (int i = iStInd; i < msgList.Count; i++)
                {
                    PDMessage objTestMsg1 = msgList[i];
                    // NOT_SEEN, HARD_RESET_CMPL and non-PD entries are skipped.
                    if (objTestMsg1.msgType == MsgType.NOT_SEEN || objTestMsg1.msgType == MsgType.HARD_RESET_CMPL || objTestMsg1.m_MsgCategory != MsgCatagory.PDMESSAGE)
                        continue;

                    // Code is added to update correct SOP type, as per our SOP types
                    if (objTestMsg1.msgType == MsgType.BIST && objTestMsg1.sopType == SOP_TYPE.SOPP)
                    {
                        // The change is written into msgDetail, so it also affects the SOP
                        // comparisons for the rest of this scan.
                        msgDetail.soptype = SOP_TYPE.SOPP;
                    }

                    // With ValidatePacketInitiator off, a GoodCRC from either side counts. The
                    // scan keeps going after a GoodCRC, so a later one overwrites iGcrcInd.
                    if (msgDetail.soptype == objTestMsg1.sopType && objTestMsg1.msgType == MsgType.GOOD_CRC && (objTestMsg1.IsTesterMsg != msgDetail.IstesterMsg || !ValidatePacketInitiator))
                    {
                        gcind = true;
                        iGcrcInd = i;
                    }
                    else if (objTestMsg1.IsTesterMsg == respParam)
                    {
                        // After the GoodCRC, a message from the non-replying side ends the search
                        // with no reply.
                        if (gcind)
                        {
                            break;
                        }
                        // Before any GoodCRC, a message from the non-replying side is treated as a
                        // retransmission when retries are enabled; otherwise the search stops.
                        if (msgDetail.IsMsgRetryEn)
                        {
                            isRetry = true;
                            iRetryCount++;
                            if (iRetryCount >= maxRetryCount)
                                break;
                            else
                                continue;
                        }
                        else
                            break;
                    }
                    else
                    {
                        // A soft or hard reset reached here ends the search and is returned as the
                        // reply.
                        if (objTestMsg1.msgType == MsgType.HARD_RESET || objTestMsg1.msgType == MsgType.DO_SOFTRESET)
                        {
                            objPDResp = objTestMsg1;
                            break;
                        }
                        else if (gcind && objTestMsg1.IsTesterMsg != respParam && msgDetail.soptype == objTestMsg1.sopType)
                        {
                            PDMessage msg = objTestMsg1;
                            int iStCount = 0;
                            int iSkipCount = 0;
                            int iTempSkipCount = 0;
                            for (int j = i + 1; j < msgList.Count; j++)
                            {
                                PDMessage msgnext = msgList[j];
                                if (msgnext.msgType == MsgType.NOT_SEEN || msgnext.msgType == MsgType.HARD_RESET_CMPL ||
                                    msgnext.m_MsgCategory != MsgCatagory.PDMESSAGE)
                                {
                                    iTempSkipCount++;
                                }
                                else if (msg.Equals(msgList[j]))
                                {
                                    iSkipCount += iTempSkipCount;
                                    iTempSkipCount = 0;
                                    iStCount++;
                                }
                                else
                                    break;
                            }
                            // FirstOccuranceIndex is the first copy of the reply, even when a
                            // later copy is returned.
                            FirstOccuranceIndex = i;
                            if (iStCount != 0)
                            {
                                msg = msgList[i + iStCount + iSkipCount];
                                iRetCnt = iStCount;
                            }
                            objPDResp = msg;
                        }
                        else if(!breakFlag)
                        {
                            objPDResp = objTestMsg1;
                            break;
                        }

                        // Any other message from the replying side ends the scan; before a
                        // GoodCRC, this leaves the result null.
                        break;
                    }
                }
                
            }
            catch (Exception ex)
            {
                objPDResp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, "PDStateMachine -> GetPDMsgResponseFromList " + ex.ToString());
            }
            return objPDResp;
         }    

        /// <summary>
        /// Function to get PD message matching with MsgDetail of ValidateMsgSeq object
        /// </summary>
        /// <param name="msgList">List of message sequences</param>
        /// <param name="msgDetail">Represents validate message sequence object</param>
        /// <param name="iStartGlobalIndex">Represents global start index</param>
        /// <param name="iRetryCount">'Out'. Represents retry count</param>
        /// <param name="FirstMsgIndex">'Out'. First packet global index in case of retry scenarios</param>
        /// <param name="bIsFirstOccurance">If getting the first message not last</param>
        /// <returns></returns>
        public PDMessage GetPDMsg(List<PDMessage> msgList, ValidateMsgSeq msgDetail, int iStartGlobalIndex, out int iRetryCount, out int FirstMsgIndex, bool bIsFirstOccurance = false)
        {
            // Finds the first entry at or after iStartGlobalIndex that matches msgDetail's sender
            // and type. For VDM, that means command, command type and both _QC fields; otherwise,
            // message type and secondary type. SOP is not part of the match. Back-to-back equal
            // copies are then counted as retries, the last copy is returned, and FirstMsgIndex
            // points at the first.
            PDMessage objPDMsg = null;
            FirstMsgIndex = -1;
            iRetryCount = 0;
            try
            {
                // For a hard reset, the SOP in msgDetail is set to HARD_RESET before matching.
                if (msgDetail.MsgTyp == MsgType.HARD_RESET)
                    msgDetail.soptype = SOP_TYPE.HARD_RESET;

                // A start index past the end of the list returns null, with -1 and 0 in the
                // outputs.
                if (iStartGlobalIndex < msgList.Count)
                {
                    Predicate<PDMessage> Findsoppacket;

                    if (msgDetail.MsgTyp == MsgType.VDM_CMD_INIT)
                        Findsoppacket = (PDMessage x) => (x.IsTesterMsg == msgDetail.IstesterMsg && x.msgType == msgDetail.MsgTyp && x.vdmCmd == msgDetail.VdmInt && x.vdmCmdType == msgDetail.VdmResp && x.vdmCmd_QC == msgDetail.VdmInt_QC && x.vdmCmdType_QC == msgDetail.VdmResp_QC);
                    else
                        Findsoppacket = (PDMessage x) => (x.IsTesterMsg == msgDetail.IstesterMsg && x.msgType == msgDetail.MsgTyp && x.msgTypeSec == msgDetail.msgTypeSec);

                    int index = msgList.FindIndex(iStartGlobalIndex, Findsoppacket);
                    if (index != -1)
                    {
                        PDMessage obtSoppmsg = msgList[index];
                        objPDMsg = msgList[index];
                        FirstMsgIndex = index;
                        int iStCount = 0; int iStTestCount = 0;
                        for (int i = index + 1; i < msgList.Count; i++)
                        {
                            PDMessage objTestMsg3 = msgList[i];
                            if (!(objTestMsg3.m_MsgCategory == MsgCatagory.PDMESSAGE && objTestMsg3.msgType != MsgType.NOT_SEEN) ||
                                objTestMsg3.msgType == MsgType.HARD_RESET_CMPL)
                            {
                                iStTestCount++;
                                continue;
                            }

                            // Each equal copy moves obtSoppmsg forward, so every comparison is
                            // against the latest copy. Example: a match at 5, a non-PD entry at 6,
                            // an equal copy at 7 and a different message at 8 give iStCount 1 and
                            // iRetryCount 1. Entry 7 is returned, and FirstMsgIndex is 5.
                            if (obtSoppmsg.Equals(msgList[i]))
                            {
                                obtSoppmsg = msgList[i];
                                iStCount += iStTestCount;
                                iStTestCount = 0;
                                iRetryCount++;
                            }
                            else
                                break;
                        }
                        if (iRetryCount != 0)
                        {
                            objPDMsg = msgList[index + iRetryCount + iStCount];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"PDStateMachine -> GetPDMsg() { ex.Message}");
            }

            return objPDMsg;
        }
        /// <summary>
        /// Function to construct expected power delivery message
        /// </summary>
        /// <param name="valMsg">Validate message sequence object</param>
        /// <returns>Returns a PD message object</returns>
        public PDMessage ConstructExpectedPDMessage(ValidateMsgSeq valMsg)
        {
            // Copies type, VDM fields and sender from valMsg into a new PDMessage. A null valMsg
            // gives an empty PDMessage rather than null.
            PDMessage objExp = null;
            try
            {
                objExp = new PDMessage();
                if (valMsg != null)
                {
                    objExp.msgType = valMsg.MsgTyp;
                    objExp.vdmCmd = valMsg.VdmInt;
                    objExp.vdmCmdType = valMsg.VdmResp;
                    objExp.vdmCmd_QC = valMsg.VdmInt_QC;
                    objExp.vdmCmdType_QC = valMsg.VdmResp_QC;
                    objExp.IsTesterMsg = valMsg.IstesterMsg;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"PDStateMachine -> ConstructExpectedPDMessage { ex}");
            }
            return objExp;
        }
       
        /// <summary>
        /// Function to get the PD message response
        /// </summary>
        /// <returns>Returns a PD message</returns>
        public PDMessage GetPDMsgResponse()
        {
            PDMessage msg = null;
            try
            {

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"PDStateMachine -> GetPDMsgResponse { ex}");
            }
            return msg;
        }
        /// <summary>
        /// Function to verify the good CRC response
        /// </summary>
        /// <param name="msgList">List of message sequences</param>
        /// <param name="msgtype">Represents PD message type</param>
        /// <param name="msgInd">Represents Index</param>
        /// <param name="Istestermsg"></param>
        /// <param name="GoodCrcmsgInd">Returns index</param>
        /// <param name="IsGoodCRCfound">Returns true/false based on the GoodCRC found</param>
        /// <param name="skipRetryCheck">Stops when the immediate next packet is of the same type</param>
        /// <returns></returns>
        public static PDMessage VerifyGoodCRCresponse(List<PDMessage> msgList, MsgType msgtype, int msgInd, bool Istestermsg, out int GoodCrcmsgInd, out bool IsGoodCRCfound, bool skipRetryCheck = false)
        {
            // Starting at msgInd, looks for the GoodCRC that follows the message of type msgtype
            // from sender Istestermsg. Back-to-back copies of that message are stepped over, so
            // the GoodCRC after the last copy is found, unless skipRetryCheck stops at the first
            // repeat with null. Any other PD message met first ends the search with null, and so
            // does a soft, hard or cable reset right after the message.
            PDMessage objPDMsg = null;
            GoodCrcmsgInd = -1;
            IsGoodCRCfound = false;
            try
            {
                for (int i = msgInd; i < msgList.Count; i++)
                {
                    if (msgList[i].msgType == msgtype && msgList[i].IsTesterMsg == Istestermsg)
                    {
                        if ((i + 1) < msgList.Count)
                        {
                            // if immediate next packet is same, just break
                            if (msgList[i + 1].msgType == msgtype && skipRetryCheck)
                            {
                                break;
                            }
                            else if (msgList[i + 1].msgType != msgtype && msgList[i + 1].msgType != MsgType.NOT_SEEN && msgList[i + 1].msgType != MsgType.HARD_RESET_CMPL)
                            {
                                PDMessage msg = msgList[i + 1];
                                // Steps over non-PD entries to the next PD message, leaving i just
                                // before it. Example: message at 40, a non-PD entry at 41 and a
                                // GoodCRC at 42 leave i at 41 and set GoodCrcmsgInd to 42.
                                for (int j = i + 1; j < msgList.Count; j++)
                                {
                                    msg = msgList[j];
                                    if (msg.m_MsgCategory == MsgCatagory.PDMESSAGE)
                                    {
                                        break;
                                    }
                                    i = j;
                                }
                                // A reset right after the message ends the search with null.
                                if (msg.msgType == MsgType.DO_SOFTRESET || msg.msgType == MsgType.HARD_RESET ||
                                    msg.msgType == MsgType.CABLE_RESET)
                                {
                                    return null;
                                }
                                else if (msg.msgType == MsgType.GOOD_CRC)
                                {
                                    IsGoodCRCfound = true;
                                    objPDMsg = msg;
                                    // The index is also written into the returned message's
                                    // MsgInd.
                                    objPDMsg.MsgInd = i + 1;
                                    GoodCrcmsgInd = i + 1;
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (msgList[i].m_MsgCategory == MsgCatagory.PDMESSAGE && msgList[i].msgType != MsgType.NOT_SEEN &&
                                            msgList[i].msgType != MsgType.HARD_RESET_CMPL)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objPDMsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TIMEMODE, "Rev3Helper :VerifyGoodCRCresponse()-> ", ex);
            }
            return objPDMsg;
        }

        /// <summary>
        /// Function to check whether the given PD message is of AMS type
        /// </summary>
        /// <param name="msg">PD message</param>
        /// <returns>Returns true or false based on the AMS type check</returns>
        public AMSType IsAMSStart(PDMessage msg)
        {
            // Classifies a message by the description text EnumHelper returns for its type:
            // Interruptible or Non-Interruptible starts an AMS, and anything else gives UNKNOWN.
            // VDM messages not marked Interruptible by type are reclassified by their command
            // type's description. EPR_Mode is reclassified by its secondary type, keeping the
            // type-based result when that description is neither.
            AMSType eventType = AMSType.UNKNOWN;
            try
            {
                string amsName = EnumHelper.GetEnumDescription(msg.msgType);
                if (amsName.Equals("Interruptible"))
                {
                    eventType = AMSType.INTERRUPTIBLE;
                }
                else if (amsName.Equals("Non-Interruptible"))
                {
                    eventType = AMSType.NON_INTERRUPTIBLE;
                }
                if ((eventType == AMSType.UNKNOWN || eventType == AMSType.NON_INTERRUPTIBLE) && msg.msgType == MsgType.VDM_CMD_INIT)
                {
                    amsName = EnumHelper.GetEnumDescription(msg.vdmCmdType);
                    // Resetting to UNKNOWN first means a command type with neither description
                    // gives UNKNOWN, even when the message type said Non-Interruptible.
                    eventType = AMSType.UNKNOWN;
                    if (amsName.Equals("Interruptible"))
                    {
                        eventType = AMSType.INTERRUPTIBLE;
                    }
                    else if (amsName.Equals("Non-Interruptible"))
                        eventType = AMSType.NON_INTERRUPTIBLE;
                }
                //Verifying for the EPR AMS
                if (msg.msgType == MsgType.EPR_MODE)
                {
                    amsName = EnumHelper.GetEnumDescription(msg.msgTypeSec);
                    if (amsName.Equals("Interruptible"))
                    {
                        eventType = AMSType.INTERRUPTIBLE;
                    }
                    else if (amsName.Equals("Non-Interruptible"))
                    {
                        eventType = AMSType.NON_INTERRUPTIBLE;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"PDStateMachine -> IsAMSStart {ex}");
            }
            return eventType;
        }

        /// <summary>
        /// Function to update the test result
        /// </summary>
        /// <param name="btstr">Represents true</param>
        /// <param name="err">Represents error</param>
        /// <param name="tstres">Test result</param>
        /// <param name="cnt">Represents count</param>
        public void UpdateTestResults(bool btstr, string err, PDTestResult tstres, int cnt)
        {
            // A pass stores err, or empty text when err is null. A fail ignores err and stores
            // UsbPDHelper.m_IncompleteErrDesc followed by " - " and cnt.
            try
            {
                if (btstr)
                {
                    tstres.UpdateTestResult(TestResult.PASS);
                    tstres.UpdateTestDesc(err == null ? "" : err, -1, false);
                }
                else
                {
                    tstres.UpdateTestResult(TestResult.FAIL);
                    tstres.UpdateTestDesc($"{UsbPDHelper.m_IncompleteErrDesc} - {cnt}", -1, false);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"PDStateMachine -> UpdateTestResults {ex}");
            }
        }

        /// <summary>
        /// Function to merge the atomic message sequences
        /// </summary>
        /// <param name="amsSeq">List of atomic message sequences</param>
        /// <returns>Returns a list of merged atomic message sequences</returns>
        public List<AtomicMessageSequence> MergeAtomicSequences(List<AtomicMessageSequence> amsSeq)
        {
            // Only EPR_Mode_Enter triggers merging. When none is present, the input list itself is
            // returned. Otherwise each EPR_Mode_Enter absorbs the AMS that follow it as children
            // (UpdateAMSIndex removes them from amsSeq), and the remaining AMS go into a new list
            // renumbered from 0. A null list gives an empty list.
            List<AtomicMessageSequence> newList = new List<AtomicMessageSequence>();
            try
            {
                List<AMSName> ReqMergeSeq = new List<AMSName>();
                ReqMergeSeq.Add(AMSName.EPR_Mode_Enter);

                bool bIsMerged = false;
                int newIndex = 0;
                if (amsSeq != null)
                {
                    for (int i = 0; i < ReqMergeSeq.Count; i++)
                    {
                        // The search only checks for presence; which AMS it finds does not matter.
                        var amsNameElement = amsSeq.Find(x => (x.m_AMSName == ReqMergeSeq[i]));
                        if (amsNameElement != null)
                        {
                            bIsMerged = true;
                            break;
                        }
                    }

                    if (bIsMerged)
                    {
                        // amsSeq shrinks inside this loop as children are removed, so after a
                        // merge, amsIndex + 1 already points at the first AMS that was not
                        // absorbed.
                        for (int amsIndex = 0; amsIndex < amsSeq.Count; amsIndex++)
                        {
                            AtomicMessageSequence ams = amsSeq[amsIndex];
                            if (ReqMergeSeq.Contains(ams.m_AMSName))
                            {
                                List<MergeAMS> expMergeAMS = ExpectedAMSSeq(ams.m_AMSName);
                                UpdateAMSIndex(expMergeAMS, amsIndex, amsSeq);
                            }
                            // Example: with five AMS where the EPR_Mode_Enter at position 1
                            // absorbs the two after it, the result holds three AMS numbered 0, 1
                            // and 2.
                            ams.UpdateAMSIndex(newIndex);
                            newList.Add(ams);
                            newIndex++;
                        }
                    }
                    else
                        return amsSeq;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"{ System.Reflection.MethodBase.GetCurrentMethod().Name}----{ex}");
            }
            return newList;
        }
        
        /// <summary>
        /// Function to get the expected AMS sequence
        /// </summary>
        /// <param name="amsName">Represents ams name enumeration</param>
        /// <returns></returns>
        public List<MergeAMS> ExpectedAMSSeq(AMSName amsName)
        {
            // Gives the ordered template of AMS expected around an EPR mode entry. Entry 0 stands
            // for the parent, and UpdateAMSIndex matches children from entry 1 on. Other names
            // return an empty list, which makes UpdateAMSIndex absorb nothing.
            List<MergeAMS> expMergeAMS = new List<MergeAMS>();
            try
            {
                MergeAMS oexpMergeAMS;
                switch (amsName)
                {
                    case AMSName.EPR_Mode_Enter:
                        {
                            oexpMergeAMS = new MergeAMS(AMSName.EPR_Mode_Enter, AMSStatus.COMPLETE, AMSStatus_Secondary.NOT_SET, true, SOP_TYPE.SOP_NORMAL);
                            expMergeAMS.Add(oexpMergeAMS);
                            oexpMergeAMS = new MergeAMS(AMSName.VCONN_Swap, AMSStatus.COMPLETE, AMSStatus_Secondary.NOT_SET, false, SOP_TYPE.SOP_NORMAL);
                            expMergeAMS.Add(oexpMergeAMS);
                            oexpMergeAMS = new MergeAMS(AMSName.Soft_Reset, AMSStatus.COMPLETE, AMSStatus_Secondary.NOT_SET, false, SOP_TYPE.SOP_CABLE);
                            expMergeAMS.Add(oexpMergeAMS);
                            oexpMergeAMS = new MergeAMS(AMSName.Discover_Identity, AMSStatus.COMPLETE, AMSStatus_Secondary.NOT_SET, false, SOP_TYPE.SOP_CABLE);
                            expMergeAMS.Add(oexpMergeAMS);
                            oexpMergeAMS = new MergeAMS(AMSName.EPR_Mode_Success, AMSStatus.COMPLETE, AMSStatus_Secondary.NOT_SET, false, SOP_TYPE.SOP_NORMAL);
                            expMergeAMS.Add(oexpMergeAMS);
                            oexpMergeAMS = new MergeAMS(AMSName.EPR_Source_Capabilities, AMSStatus.COMPLETE, AMSStatus_Secondary.NOT_SET, true,SOP_TYPE.SOP_NORMAL);
                            expMergeAMS.Add(oexpMergeAMS);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"{ System.Reflection.MethodBase.GetCurrentMethod().Name}----{ex}");
            }
            return expMergeAMS;
        }
        
        /// <summary>
        /// Function to update the atomic message sequence index
        /// </summary>
        /// <param name="expMergeAMS">List of expected merged atomic message sequence objects</param>
        /// <param name="amsIndex">Represents index</param>
        /// <param name="msgSeq">List of atomic message sequences</param>
        /// <returns>Returns an integer representing atomic message sequence index</returns>
        public int UpdateAMSIndex(List<MergeAMS> expMergeAMS, int amsIndex, List<AtomicMessageSequence> msgSeq)
        {
            // Walks the AMS after amsIndex against the template from entry 1. A child that passes
            // Compare with false moves under the parent and is removed from msgSeq, so the next
            // child shifts into seqref. The template moves on only when Compare with true also
            // passes, so one entry can absorb several children. A failing child ends the walk at
            // an entry whose IsMandate is set; otherwise that entry is skipped and the same child
            // is tried against the next.
            int iReturn = amsIndex;
            try
            {
                AtomicMessageSequence parentams = msgSeq[amsIndex];
                int seqref = amsIndex + 1;
                int seqParEle = 1;
                while (seqref < msgSeq.Count && seqParEle < expMergeAMS.Count)
                {
                    var parEle = expMergeAMS[seqParEle];
                    AtomicMessageSequence childams = msgSeq[seqref];
                    if (parEle.Compare(childams, false))
                    {
                        if (parEle.Compare(childams, true))
                            seqParEle++;
                        parentams.AddAMSChild(childams);
                        // The return value is the AmsIndex of the last child absorbed, or amsIndex
                        // when none was.
                        iReturn = childams.AmsIndex;
                        msgSeq.RemoveAt(seqref);
                    }
                    else
                    {
                        if (parEle.IsMandate)
                        {
                            return iReturn;
                        }
                        else
                        {
                            seqParEle++;
                            continue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STRING, $"{ System.Reflection.MethodBase.GetCurrentMethod().Name}----{ex}");
            }
            return iReturn;
        }
    }
}
