/*
 * Runs a Rev 2.0 sink test in one of two modes, chosen by IsFWImple. In tester mode, Configure
 * builds a scripted message group to run after the PD contract, resets the tester fields and then
 * calls the base Configure. In firmware mode, Validate walks each PD mode iteration. For each one
 * it finds a PR_SWAP sequence and a tester Sink_Cap whose sequence did not succeed, then times the
 * Hard_Reset that follows the GoodCRC to a Request. The helper's IgnoreList and the specRev field
 * carry state from the per-mode loop into the timing check.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using System.Collections.Generic;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
	internal class TEST_PD_PROT_SNK_6_SenderResponseTimer_Timeout : USBPD_2_TestCase
	{
		/// <summary>
		/// Set once per mode iteration in ValidationChanges_FirmwareConfig before
		/// Validate_SenderResponseTimer_Timeout reads it, so the timing check uses the current
		/// mode's revision.
		/// </summary>
		private PD_Spec_Revision specRev;
        public override SupportedPDMode m_SupportedPDVersion
        {
            get; set;
        }
        public TEST_PD_PROT_SNK_6_SenderResponseTimer_Timeout(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
			: base(objtstCaseDetails, tstrUtil, valHelper)
		{
            m_SupportedPDVersion = SupportedPDMode.REV2p0;
            // This flag chooses the branch in both Configure and Validate, so the mode is fixed
            // when the test object is constructed.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

		public override bool Configure()
		{
			// Stays false if an exception is thrown; the exception is logged and false is returned
			// rather than rethrown.
			bool flag = false;
			try
			{
				if (IsFWImple)
				{
					// In firmware mode true is returned whatever base.Configure reports.
					flag = true;
					base.Configure();
				}
				else
				{
					// The message group must exist before base.Configure runs, so this call comes
					// first.
					ConstructAfterPDCMessageGroup();

                    TesterFields_Validation testerFieldsval = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerFieldsval);

                    flag = base.Configure();

                }
			}
			catch (System.Exception ex)
			{
				PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
			return flag;
		}

		public override bool ConstructAfterPDCMessageGroup()
		{
            // Initializing the list
            FwMsgGrp _FwMsgGrpLocal = new FwMsgGrp();
            _FwMsgGrpLocal.cfgType = FwMsgCfgType.Complete;

            // Tester communication is off while the group is built and is turned back on at the
            // end of this method. Each m_objPDCtrl call below is followed at once by a copy of
            // m_databuffer_PDC, so that copy has to come before the next call reuses the buffer.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

            FwMsgCfg fwMsgCfgOBJ = new FwMsgCfg(false , true, SOP_TYPE.SOP , true);
            fwMsgCfgOBJ.TxTimer = 5;
            m_ObjConfHelp.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.ON,false,false);
            fwMsgCfgOBJ.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            _FwMsgGrpLocal.msgList.Add(fwMsgCfgOBJ);

            /************ REQUEST NOT TO BE RESPONSIVE ***********/

            FwMsgCfg FwMsgCfgOBJunresp = new FwMsgCfg(false, true, SOP_TYPE.SOP , true);

            // Two consecutive entries target the DisplayPortStatus vendor-defined message: this
            // one through ConfigNotToSendPkt, and the next through a count-based variant with a
            // count of 1.
            m_ObjConfHelp.m_objPDCtrl.ConfigNotToSendPkt(true, MsgType.Data_Vendor_Define, VDM_CMD.DisplayPortStatus,true);
             FwMsgCfgOBJunresp.TxTimer = 2000;
            FwMsgCfgOBJunresp.RxExpTimer = 2000;
            FwMsgCfgOBJunresp.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            _FwMsgGrpLocal.msgList.Add(FwMsgCfgOBJunresp);

            FwMsgCfg FwMsgCfgOBJTouchOne = new FwMsgCfg(false, true, SOP_TYPE.SOP , true);
            m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(1,MsgType.Data_Vendor_Define, VDM_CMD.DisplayPortStatus,true);
            FwMsgCfgOBJTouchOne.TxTimer = 2000;
            FwMsgCfgOBJTouchOne.RxExpTimer = 2000;
            FwMsgCfgOBJTouchOne.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            _FwMsgGrpLocal.msgList.Add(FwMsgCfgOBJTouchOne);

            //Transmitter   -  Disable Sink_Tx OK

            FwMsgCfg FwMsgCfgOBJSinkNo = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // Sink_Tx OK is disabled here and re-enabled after the source capabilities and
            // contract steps, which brackets that part of the sequence.
            m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(false);
            FwMsgCfgOBJSinkNo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            _FwMsgGrpLocal.msgList.Add(FwMsgCfgOBJSinkNo);

            FwMsgCfg FwMsgCfgOBJShowemp = new FwMsgCfg(false, false, SOP_TYPE.SOP , true);
            // The OFF then ON controller configuration entries each get a TxTimer of 500 before
            // the capabilities are sent.
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.OFF);
            FwMsgCfgOBJShowemp.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            FwMsgCfgOBJShowemp.TxTimer = 500;
            _FwMsgGrpLocal.msgList.Add(FwMsgCfgOBJShowemp);


            FwMsgCfg FwMsgCfgOBJCapOn = new FwMsgCfg(false, false, SOP_TYPE.SOP , true);
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ON);
            FwMsgCfgOBJCapOn.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            FwMsgCfgOBJCapOn.TxTimer = 500;
            _FwMsgGrpLocal.msgList.Add(FwMsgCfgOBJCapOn);

            // Send SRC Cap
            FwMsgCfg FwMsgCfgOBJSrc_1 = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
            // The first PDO is forced to a Fixed supply before SetSourceCapabilities encodes the
            // whole Src_PDO list into the buffer.
            m_ObjConfHelp.Src_PDO[0].supplyType = PowerSupplyType.Fixed;
            if (0 == m_ObjConfHelp.m_iDualRolePower)
                m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = false;
            else
                m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = true;
            m_ObjConfHelp.Src_PDO[0].USBSuspendedbitSet = false;
            m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = false;
            m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.Src_PDO, 5f, 0.10, 5f, 2f, 5f, 3f);
            FwMsgCfgOBJSrc_1.TxTimer = 500;
            FwMsgCfgOBJSrc_1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            _FwMsgGrpLocal.msgList.Add(FwMsgCfgOBJSrc_1);

            FwMsgCfg FwMsgCfgOBJWait = new FwMsgCfg(false, false, SOP_TYPE.SOP , true);
            // Returns the controller to its default in-contract configuration. This is the only
            // entry in the group with both an RxExpTimer and a TxTimer of 500.
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.DEFAULT_PORT_PARTNER_IN_PD_CONTRACT);
            FwMsgCfgOBJWait.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            FwMsgCfgOBJWait.RxExpTimer = 500;
            FwMsgCfgOBJWait.TxTimer = 500;
            _FwMsgGrpLocal.msgList.Add(FwMsgCfgOBJWait);

            //Transmitter   -  Enable Sink_Tx OK

            FwMsgCfgOBJSinkNo = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(true);
            FwMsgCfgOBJSinkNo.TxTimer = 1000;
            FwMsgCfgOBJSinkNo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            _FwMsgGrpLocal.msgList.Add(FwMsgCfgOBJSinkNo);

            //Sending Dummy assetion

            FwMsgCfg fwMsgCfgOBJDummyassertion = new FwMsgCfg(false, false, SOP_TYPE.SOP , true);
           
             fwMsgCfgOBJDummyassertion.TxTimer = 2000;
            // This marker is what GetAssertionPacketStSpInd later finds in the captured list, and
            // its index bounds the message scan in validation.
            m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1,1);

            fwMsgCfgOBJDummyassertion.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            _FwMsgGrpLocal.msgList.Add(fwMsgCfgOBJDummyassertion);

            // Storing the group here is the method's only output besides the flag. The same list
            // instance is handed to the config helper.
            m_ObjConfHelp.MessageGroup_AfterPDC = _FwMsgGrpLocal;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
		}

		public override PDTestResult Validate()
		{
			PDTestResult pDTestResult = new PDTestResult("SenderResponseTimer Timeout check","");
			try
			{
				base.Validate();
				// When the common assertion check returns true, the result is returned at once and
				// none of the per-mode checks run.
				if (m_ObjPD2Helper.Check_PC_CP_Assertion(pDTestResult))
				{
					return pDTestResult;
				}
				if (IsFWImple)
				{
					ValidationChanges_FirmwareConfig(pDTestResult);
				}
				else
				{
                    
                }
            }
			catch (System.Exception ex)
			{
				PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
			return pDTestResult;
		}

		private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
		{
            // Added before the mode loop, so it applies to every iteration; each call to Validate
            // appends another entry to the shared IgnoreList.
            ComValIgnMod _tempComValIgnMod = new ComValIgnMod(-1, true, CommonValTypeEn.IgnoreIfTrue_Bist_Message_After_Controller_Ack, false, null, false, AMSName.UNKNOWN,
                MsgType.Data_BIST, VDM_CMD.DisplayPortStatus, VDM_CMD_Type.REQ);

            m_ObjPD2Helper.IgnoreList.Add(_tempComValIgnMod);
            List<AtomicMessageSequence> iSPAmsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
            Dictionary<int, PDModeDetails> _PDModes_PDModeDetails_Dict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
            int stateStIndexOfInterest = 0;
            int stateStSpecificIndexOfInterest = 0;

            int assertionMessageResponseStIndexOfInterest = 0;
			int assertionMessageResponseStSpecIndexOfInterest = 0;
			// Indexes the dictionary by loop counter, which needs keys 0 to Count-1. A missing key
			// throws, and Validate's catch only logs it, leaving the result collected so far.
			for (int iLoop1 = 0; iLoop1 < _PDModes_PDModeDetails_Dict.Count; iLoop1++)
			{
                stateStIndexOfInterest = -1;
                specRev = _PDModes_PDModeDetails_Dict[iLoop1].rev;
                stateStSpecificIndexOfInterest = -1;
                // Two results per mode: this one carries the mode's test condition name and holds
                // _PDTestresult as a child. Both are added to the caller's result at the end of
                // the iteration, even when nothing was checked.
                PDTestResult pDTestResult = new PDTestResult("","");
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iLoop1, out stateStIndexOfInterest, out stateStSpecificIndexOfInterest, iSPAmsList);
                PDTestResult _PDTestresult = new PDTestResult("SenderResponseTimer Timeout", "TEST.PD.PROT.SNK.6#1");
                List<PDMessage> _PDWholeList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // The assertion packet's index is the inclusive upper bound for the Sink_Cap scan
                // below.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iLoop1, out assertionMessageResponseStIndexOfInterest,
					out assertionMessageResponseStSpecIndexOfInterest, _PDWholeList);

                pDTestResult.TestName = _PDModes_PDModeDetails_Dict[iLoop1].TestConditionName;

                CurrentIterationDetails objCurrentIterationDetails = new CurrentIterationDetails(_PDWholeList, 
					assertionMessageResponseStIndexOfInterest, assertionMessageResponseStSpecIndexOfInterest, iSPAmsList, 
					stateStIndexOfInterest, stateStSpecificIndexOfInterest);
                int _TmpCheckID = 1;

                int _tmpStIndex;
                int _tmpSpecIndex;
				// Check ID 1 looks for a PR_SWAP sink-to-DRP sequence. When none is found the mode
				// gets an unchanged child result with no timing check.
				AtomicMessageSequence amsSeq = m_ObjPD2Helper.FindAMSForCheckID(pDTestResult, _TmpCheckID, objCurrentIterationDetails, out _tmpStIndex, out _tmpSpecIndex, AMSName.PR_SWAP_SINK_TO_DRP_ACCEPT_REJECT_WAIT);
				if (amsSeq != null)
				{
					// Scans the whole captured list from the start of the PR_SWAP sequence up to
					// the assertion marker inclusive. Only tester-sent Sink_Cap messages are
					// examined.
					for (int iLoop = amsSeq.GlobalStIndex; iLoop <= assertionMessageResponseStSpecIndexOfInterest; iLoop++)
					{
                        PDMessage pm = objCurrentIterationDetails.msgList[iLoop];
						if (MsgType.Data_Sink_Cap == pm.msgType && true == pm.IsTesterMsg)
						{
							AtomicMessageSequence _responeAMS = LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, pm.ActualGlobalIndex, false);
							// A Sink_Cap whose sequence exists but did not complete successfully
							// triggers the timing check. The scan then stops at the first such
							// message.
							if (_responeAMS != null && AMSStatus.Success != _responeAMS.AMSCompletionStatus)
							{
								// Registers the failed PR_SWAP at that sequence's start index as
								// ignorable, so the common validation does not count it against
								// the test.
								ComValIgnMod _tempComValIgnMod2 = new ComValIgnMod(_responeAMS.GlobalStIndex, true, CommonValTypeEn.PRSwapFailed, SkipCondition.WithOther);
								m_ObjPD2Helper.IgnoreList.Add(_tempComValIgnMod2);
								Validate_SenderResponseTimer_Timeout(objCurrentIterationDetails, amsSeq, _PDTestresult);
								break;
							}
							// Any other tester Sink_Cap, one with no sequence or a successful one,
							// marks the child FAIL, and the scan continues with the next message.
							_PDTestresult.UpdateTestResult(TestResult.FAIL);
							_PDTestresult.UpdateTestDesc("Unexpected sequence, Check the protocol capture and confrim the failure", -1);
                        }
					}
				}
                pDTestResult.AddTest(_PDTestresult);
                testResult.AddTest(pDTestResult);
            }
        }

		private void Validate_SenderResponseTimer_Timeout(CurrentIterationDetails objCurrentIterationDetails, AtomicMessageSequence amsSeq, PDTestResult result)
		{
            try
            {
                bool _flag = false;
                ValidateMsgSeq _validateMsgSeq = new ValidateMsgSeq(MsgType.Data_Request);
                PDMessage _GoodcrcMessage;
                // Element 1 of the PR_SWAP sequence must be a Data_Request. The matched message
                // becomes the anchor for the GoodCRC search.
                _flag = m_ObjPD2Helper.IsAMSElementPresentCheck(amsSeq, 1, result, _validateMsgSeq, out _GoodcrcMessage);
                if (_flag)
                {
                    bool _SearchClosed = false;
                    PDMessage _tempMessage_idx = null;
                    int _idx = 0;
                    // Looks for the GoodCRC answering the anchor message by its type and global
                    // index. Its stop time is the start of the measured interval.
                    _tempMessage_idx = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetails.msgList, _GoodcrcMessage.msgType, _GoodcrcMessage.ActualGlobalIndex, false, out _idx, out _SearchClosed);
                    if (_tempMessage_idx != null)
                    {
                        // The search looks at SOP sequences after amsSeq, and the Hard_Reset must
                        // be element 0 of the sequence found.
                        GetDesiredAMS_Param _tempParam = new GetDesiredAMS_Param(amsSeq.AmsIndex, objCurrentIterationDetails.iSPAmsList, AMSName.SPR_SINK_TO_SINK_REQUEST, SOP_TYPE.SOP);
                        AtomicMessageSequence desiredAms = m_ObjPD2Helper.GetDesiredAMS(_tempParam);
                        _validateMsgSeq = new ValidateMsgSeq(MsgType.Hard_Reset);
                        PDMessage _responseVendorDefine;
                        // A missing Hard_Reset leaves the outcome to IsAMSElementPresentCheck,
                        // which receives result, and no timing is measured.
                        _flag = m_ObjPD2Helper.IsAMSElementPresentCheck(desiredAms, 0, result, _validateMsgSeq, out _responseVendorDefine);
                        if (_flag)
                        {
                            // The Hard_Reset at this global index is registered as ignorable for
                            // the common validation so that only the timer check below judges it.
                            ComValIgnMod _tempComValIgnMod = new ComValIgnMod(_responseVendorDefine.ActualGlobalIndex, false, CommonValTypeEn.DisplayPortStatus, false, null, false, AMSName.PR_SWAP_SINK_TO_DRP_ACCEPT_REJECT_WAIT,
                                                MsgType.Hard_Reset, VDM_CMD.DisplayPortStatus, VDM_CMD_Type.REQ);
                            m_ObjPD2Helper.IgnoreList.Add(_tempComValIgnMod);
                            PDMessage _vendordefinemsg = _responseVendorDefine;
                            // Gap from the end of the GoodCRC to the start of the Hard_Reset,
                            // scaled by PDSpecLimits.Thousand. For example, a stop time of 1.000
                            // and a start time of 1.030 give 0.030 times that factor.
                            double interMessageDuration = (_vendordefinemsg.dStartTime - _tempMessage_idx.dStopTime) * PDSpecLimits.Thousand;
                            // Compares the gap against the limits for specRev, the revision taken
                            // from the current mode iteration.
                            m_ObjPD2Helper.TimerValidationOfHardResetMessage(result, _vendordefinemsg, interMessageDuration, specRev);
                        }
                    }
                    else
                    {
                        // Without a GoodCRC there is no reference time, so the check fails here
                        // and the Hard_Reset is never looked up.
                        result.UpdateTestResult(TestResult.FAIL);
                        result.UpdateTestDesc($"{MsgType.GoodCRC.DeclaredName()} response not found after {_GoodcrcMessage.msgType.DeclaredName()} at protocol index {_GoodcrcMessage.ActualGlobalIndex}");
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged only, so whatever result already holds is what the caller
                // adds to the report.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
